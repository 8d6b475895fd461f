/*
 * Builds a grid from the fields of a submitted form, one row per field: a Post checkbox that
 * starts checked, the name, an editable value and a kind that starts at Nothing. On Add step, the
 * checked rows become the fields of a new UrlStep for the same URL, carrying whatever Headers
 * holds at that moment. The parent's AddUrlStep receives the step, then the window closes. Cancel
 * closes without calling the parent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QualaTra.Structs;

namespace QualaTra.ValmeDex
{
    /// <summary>
    /// Lists the fields a form posted; the user picks the fields to post and their kind, and a POST
    /// step made of them is handed to the parent.
    /// </summary>
    public class DetectPostFields : Form
    {
        #region Members

        private string url;
        private string headers;
        private IDetectFieldInterface myParent;

        private SourceGrid.Grid grdFields;
        private Panel panel1;
        private Button btnOK;
        private Button btnCancel;

        #endregion Members

        #region Constructors

        public DetectPostFields(Dictionary<string, string> fields, string url, IDetectFieldInterface parent)
        {
            InitializeComponent();
            this.url = url;
            myParent = parent;

            General.InitSourceGrid(grdFields);
            // Row 0 is the header; each field row holds: posted, name, value, kind.
            grdFields.ColumnsCount = 4;
            // One row per field plus the header row; an empty dictionary leaves only the header,
            // and OK then still adds a step with no fields.
            grdFields.RowsCount = fields.Count + 1;
            grdFields.FixedRows = 1;
            grdFields[0, 0] = new SourceGrid.Cells.ColumnHeader("Post");
            grdFields[0, 1] = new SourceGrid.Cells.ColumnHeader("Field");
            grdFields[0, 2] = new SourceGrid.Cells.ColumnHeader("Value");
            grdFields[0, 3] = new SourceGrid.Cells.ColumnHeader("Kind");
            grdFields.Columns[0].AutoSizeMode = SourceGrid.AutoSizeMode.None;
            grdFields.Columns[0].Width = 40;
            grdFields.Columns[1].Width = 120;
            grdFields.Columns[2].Width = 150;
            grdFields.Columns[3].AutoSizeMode = SourceGrid.AutoSizeMode.None;
            grdFields.Columns[3].Width = 90;

            // Rows start at 1 below the header; the dictionary's enumeration order fixes the row
            // order and so the order of the step's fields.
            int i = 1;
            foreach (KeyValuePair<string, string> field in fields)
            {
                grdFields[i, 0] = new SourceGrid.Cells.CheckBox(string.Empty, true);
                grdFields[i, 1] = new SourceGrid.Cells.Cell(field.Key);
                // Giving the cell the string type gives it a string editor, so the value can be
                // changed before it is posted.
                grdFields[i, 2] = new SourceGrid.Cells.Cell(field.Value, typeof(string));
                // The combo box offers every UrlParamInfoType value, and its last argument set to
                // true limits the cell to those values.
                grdFields[i, 3] = new SourceGrid.Cells.Cell(UrlParamInfoType.Nothing, new SourceGrid.Cells.Editors.ComboBox(typeof(UrlParamInfoType), Enum.GetValues(typeof(UrlParamInfoType)), true));
                i++;
            }
            grdFields.AutoStretchColumnsToFitWidth = true;
            grdFields.Columns.StretchToFit();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The request headers of the submission; the step sends them again.
        /// </summary>
        public string Headers
        {
            get { return headers; }
            set { headers = value; }
        }

        #endregion Properties

        #region Events

        private void btnOK_Click(object sender, EventArgs e)
        {
            UrlStep urlStep = new UrlStep(url);
            // An encoding (empty for the default one) makes the step post its fields instead of
            // putting them in the URL.
            urlStep.EncodingTypeForPostMethod = string.Empty;
            // Headers is read only here, so a value set after construction but before the click is
            // the one the step gets.
            urlStep.RequestHeaders = headers;
            for (int i = 1; i < grdFields.RowsCount; i++)
            {
                // Unchecked rows are skipped; with rows a (checked) and b (unchecked), the step
                // gets only a. DisplayText is taken, so the posted name and value are what the
                // grid shows.
                if ((bool)grdFields[i, 0].Value)
                    urlStep.UrlFields.Add(new UrlParamInfo(grdFields[i, 1].DisplayText, grdFields[i, 2].DisplayText, (UrlParamInfoType)grdFields[i, 3].Value));
            }
            // The parent gets the step before Close; it still gets one when no row is checked.
            myParent.AddUrlStep(urlStep);
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion Events

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            grdFields = new SourceGrid.Grid();
            panel1 = new Panel();
            btnOK = new Button();
            btnCancel = new Button();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // grdFields
            // 
            grdFields.Dock = DockStyle.Fill;
            grdFields.Location = new Point(0, 0);
            grdFields.Name = "grdFields";
            grdFields.OptimizeMode = SourceGrid.CellOptimizeMode.ForRows;
            grdFields.SelectionMode = SourceGrid.GridSelectionMode.Cell;
            grdFields.Size = new Size(420, 201);
            grdFields.TabIndex = 0;
            grdFields.TabStop = true;
            grdFields.ToolTipText = string.Empty;
            // 
            // panel1
            // 
            panel1.Controls.Add(btnOK);
            panel1.Controls.Add(btnCancel);
            panel1.Dock = DockStyle.Bottom;
            panel1.Location = new Point(0, 201);
            panel1.Name = "panel1";
            panel1.Size = new Size(420, 35);
            panel1.TabIndex = 1;
            // 
            // btnOK
            // 
            btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnOK.Location = new Point(252, 6);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(80, 23);
            btnOK.TabIndex = 0;
            btnOK.Text = "Add step";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += new EventHandler(btnOK_Click);
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnCancel.Location = new Point(338, 6);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 23);
            btnCancel.TabIndex = 1;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(btnCancel_Click);
            // 
            // DetectPostFields
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(420, 236);
            Controls.Add(grdFields);
            Controls.Add(panel1);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Name = "DetectPostFields";
            ShowInTaskbar = false;
            Text = "Post fields";
            panel1.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
