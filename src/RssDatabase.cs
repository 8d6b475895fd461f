/*
 * Shows a fixed-size dialog in which the user picks a database for feed data and confirms it. The
 * caller passes a name pair to the constructor; loading fills the list from TableDatabase and
 * reselects the pair's key, which runs the selection handler. That handler calls
 * IsDatabaseCanContainsRssFields and records the outcome in m_Cancel, which Save reads before
 * storing the chosen name and the name box text into Key and closing with OK. The management
 * button opens a DatabaseName dialog and reloads the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using QualaTra.DataManipulation;

namespace QualaTra.ValmeDex
{
    public class RssDatabase : Form
    {
        /// <summary>
        /// Key holds the chosen database name and Value the text from the name box; callers read it
        /// back through Key after the dialog closes.
        /// </summary>
        KeyValuePair<string, string> m_key;
        /// <summary>
        /// True while the current selection, none at first, has not passed the field check; set by
        /// the selection handler and read when saving.
        /// </summary>
        private bool m_Cancel = true;
        private IContainer components;
        private ListBox listBox1;
        private Label label1;
        private Button UserOKButton;
        private Button UserCancelButton;
        private Button btDatabase;
        private TextBox textBoxStatus;
        private TextBox textBoxDbName;
        private Label label2;
        private GroupBox groupBox1;
        private GroupBox groupBox2;

        public RssDatabase(KeyValuePair<string, string> key)
        {
            InitializeComponent();
            m_key = key;
        }

        public KeyValuePair<string, string> Key
        {
            get { return m_key; }
            set { m_key = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            listBox1.Items.Clear();

            listBox1.Items.AddRange(TableDatabase.GetDatabases().ToArray());
            // After Clear nothing is selected, so selecting the stored name changes the index and
            // runs the field check.
            listBox1.SelectedItem = m_key.Key;
            // A null Value keeps the name box's designer default.
            if (m_key.Value != null)
            {
                textBoxDbName.Text = m_key.Value;
            }
        }

        private void UserCancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void UserOKButton_Click(object sender, EventArgs e)
        {
            // Blocks saving while no database is selected or the one last selected failed the
            // field check.
            if (m_Cancel)
            {
                MessageBox.Show("Invalid Database. Please select valid database", "Database", MessageBoxButtons.OK
                                , MessageBoxIcon.Exclamation);
                return;
            }

            // The name box is read only, so Value is the loaded or default text.
            m_key = new KeyValuePair<string, string>((string)listBox1.SelectedItem, textBoxDbName.Text);
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Succeeds only when the header lookup returns non-null, there are exactly five fields
        /// whose names match the listed order ignoring case, and each field has type DateTime;
        /// error is empty only on success.
        /// </summary>
        public static bool IsDatabaseCanContainsRssFields(string databaseName, out string error, out DatabaseHeader header)
        {
            header = TableDatabase.GetDatabaseHeader(databaseName);
            if (header != null)
            {
                List<DatabaseFieldInfo> fields = TableDatabase.GetFields(databaseName);
                if (fields.Count == 5)
                {
                    if (string.Compare(fields[0].Name, "RssItemGuid", true) != 0
                        || string.Compare(fields[1].Name, "RssNodeName", true) != 0
                        || string.Compare(fields[2].Name, "Text", true) != 0
                        || string.Compare(fields[3].Name, "RssItemDate", true) != 0
                        || string.Compare(fields[4].Name, "TextDate", true) != 0)
                    {
                        error = "Database does'not contain valid fields";
                        return false;
                    }

                    for (int i = 0; i < fields.Count; i++)
                    {
                        if (fields[i].DatabaseFieldType != DatabaseFieldType.DateTime)
                        {
                            error = "Database does'not contain valid field type";
                            return false;
                        }
                    }

                    error = string.Empty;
                    return true;
                }

                error = "Database does'not contain valid fields";
                return false;
            }

            error = "Database " + databaseName + "does not defined";
            return false;
        }


        private void btDatabase_Click(object sender, EventArgs e)
        {
            // The using block disposes the management dialog whether or not it returns OK.
            using (DatabaseName databaseName = new DatabaseName())
            {
                if (databaseName.ShowDialog() == DialogResult.OK)
                {
                    // The selection is saved before Clear, which drops it; reselecting reruns the
                    // field check against the refreshed list.
                    string itemName = (string)listBox1.SelectedItem;
                    listBox1.Items.Clear();
                    listBox1.Items.AddRange(TableDatabase.GetDatabases().ToArray());
                    listBox1.SelectedItem = itemName;
                }
            }
        }


        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reset first so that every early return below leaves Save blocked.
            m_Cancel = true;
            if (listBox1.SelectedItem == null)
            {
                textBoxStatus.Text = "Select valid database";
                return;
            }
            string databaseName = (string)listBox1.SelectedItem;

            string error;
            DatabaseHeader header;
            if (!IsDatabaseCanContainsRssFields(databaseName, out error, out header))
            {
                textBoxStatus.Text = error;
                return;
            }

            textBoxStatus.Text = "You can used this database " + databaseName;
            m_Cancel = false;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RssDatabase));
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.UserOKButton = new System.Windows.Forms.Button();
            this.UserCancelButton = new System.Windows.Forms.Button();
            this.btDatabase = new System.Windows.Forms.Button();
            this.textBoxStatus = new System.Windows.Forms.TextBox();
            this.textBoxDbName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(9, 43);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(153, 134);
            this.listBox1.TabIndex = 0;
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.Color.DimGray;
            this.label1.Location = new System.Drawing.Point(9, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(153, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Select Database for Rss stuff";
            // 
            // UserOKButton
            // 
            this.UserOKButton.Location = new System.Drawing.Point(325, 365);
            this.UserOKButton.Name = "UserOKButton";
            this.UserOKButton.Size = new System.Drawing.Size(75, 23);
            this.UserOKButton.TabIndex = 2;
            this.UserOKButton.Text = "Save";
            this.UserOKButton.UseVisualStyleBackColor = true;
            this.UserOKButton.Click += new System.EventHandler(this.UserOKButton_Click);
            // 
            // UserCancelButton
            // 
            this.UserCancelButton.Location = new System.Drawing.Point(406, 365);
            this.UserCancelButton.Name = "UserCancelButton";
            this.UserCancelButton.Size = new System.Drawing.Size(75, 23);
            this.UserCancelButton.TabIndex = 3;
            this.UserCancelButton.Text = "Cancel";
            this.UserCancelButton.UseVisualStyleBackColor = true;
            this.UserCancelButton.Click += new System.EventHandler(this.UserCancelButton_Click);
            // 
            // btDatabase
            // 
            this.btDatabase.Location = new System.Drawing.Point(9, 179);
            this.btDatabase.Name = "btDatabase";
            this.btDatabase.Size = new System.Drawing.Size(153, 23);
            this.btDatabase.TabIndex = 4;
            this.btDatabase.Text = "Database management";
            this.btDatabase.UseVisualStyleBackColor = true;
            this.btDatabase.Click += new System.EventHandler(this.btDatabase_Click);
            // 
            // textBoxStatus
            // 
            this.textBoxStatus.BackColor = System.Drawing.Color.White;
            this.textBoxStatus.ForeColor = System.Drawing.Color.DimGray;
            this.textBoxStatus.Location = new System.Drawing.Point(179, 43);
            this.textBoxStatus.Multiline = true;
            this.textBoxStatus.Name = "textBoxStatus";
            this.textBoxStatus.ReadOnly = true;
            this.textBoxStatus.Size = new System.Drawing.Size(275, 159);
            this.textBoxStatus.TabIndex = 5;
            // 
            // textBoxDbName
            // 
            this.textBoxDbName.BackColor = System.Drawing.Color.White;
            this.textBoxDbName.ForeColor = System.Drawing.Color.DimGray;
            this.textBoxDbName.Location = new System.Drawing.Point(8, 90);
            this.textBoxDbName.Name = "textBoxDbName";
            this.textBoxDbName.ReadOnly = true;
            this.textBoxDbName.Size = new System.Drawing.Size(446, 20);
            this.textBoxDbName.TabIndex = 6;
            this.textBoxDbName.Text = "RssDb";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ForeColor = System.Drawing.Color.DimGray;
            this.label2.Location = new System.Drawing.Point(6, 34);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(303, 39);
            this.label2.TabIndex = 7;
            this.label2.Text = "Change database name is not supported\r\nIf you would like to do it with it, you ca" +
    "n remove it from database files\r\nand start new";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.textBoxDbName);
            this.groupBox1.Location = new System.Drawing.Point(12, 227);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(469, 130);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Analyze";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.listBox1);
            this.groupBox2.Controls.Add(this.btDatabase);
            this.groupBox2.Controls.Add(this.textBoxStatus);
            this.groupBox2.Location = new System.Drawing.Point(12, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(469, 209);
            this.groupBox2.TabIndex = 9;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Database";
            // 
            // RssDatabase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ClientSize = new System.Drawing.Size(495, 398);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.UserCancelButton);
            this.Controls.Add(this.UserOKButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RssDatabase";
            this.Text = "Configuration";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
