/*
 * Edits an RssSettings object in a grid plus a set of option controls. The RssSettings setter
 * copies the scalar options into the check boxes and number box and then builds one grid row per
 * entry of the settings list. Grid row r (r ≥ 1) always mirrors List[r - 1], because row 0 is the
 * header. Cell edit handlers write changes straight into the item held in that row's type cell
 * Tag, and the getter copies the controls back before returning. The setter must run before the
 * getter or any grid handler, since both use m_settings.
 */
using QualaTra.DataManipulation;
using SourceGrid;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Editors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QualaTra.ValmeDex
{
    /// <summary>
    /// Node rows carry only a name, while item rows also carry a database and a field; both kinds
    /// share the AbRssItem base stored in each row.
    /// </summary>
    public class RssParser : UserControl
    {
        /// <summary>
        /// Shared view for every type cell in column 0. The constructor replaces this instance with
        /// a tinted one.
        /// </summary>
        SourceGrid.Cells.Views.Cell m_typeCellView = new SourceGrid.Cells.Views.Cell();
        /// <summary>
        /// Shared view for the database and field combo cells; the constructor replaces it as well.
        /// </summary>
        SourceGrid.Cells.Views.Cell m_comboBoxView = new SourceGrid.Cells.Views.Cell();
        /// <summary>
        /// The settings being edited. Grid edits change its list and list items in place, so the
        /// caller's object sees them at once.
        /// </summary>
        RssSettings m_settings;

        /// <summary>
        /// Each controller is a single instance added to the same column of every row. Because of
        /// that, the handlers find their row from the grid's active position rather than from the
        /// sender.
        /// </summary>
        SourceGrid.Cells.Controllers.CustomEvents m_onTypeCellEditEnded;
        SourceGrid.Cells.Controllers.CustomEvents m_onDatabaseEditEnded;
        SourceGrid.Cells.Controllers.CustomEvents m_onFieldEditEnded;
        SourceGrid.Cells.Controllers.CustomEvents m_onNodeNameEditEnded;
        SourceGrid.Cells.Controllers.CustomEvents m_onDelete;

        System.ComponentModel.IContainer components = null;
        SourceGrid.Grid grid;
        System.Windows.Forms.Button addNodeButton;
        System.Windows.Forms.CheckBox disableAssociateCheckBox;
        System.Windows.Forms.Label multiplyVolumeLabel;
        System.Windows.Forms.NumericUpDown multiplyVolumeUpDown;
        System.Windows.Forms.CheckBox addAutoSymbolCheckBox;
        System.Windows.Forms.CheckBox replaceDataCheckBox;
        System.Windows.Forms.CheckBox removeOldDataCheckBox;
        System.Windows.Forms.GroupBox associateGroupBox;
        System.Windows.Forms.Label indexLabel;
        System.Windows.Forms.ComboBox indexComboBox;
        System.Windows.Forms.Label industryLabel;
        System.Windows.Forms.ComboBox industryComboBox;
        System.Windows.Forms.Label marketLabel;
        System.Windows.Forms.ComboBox marketComboBox;
        System.Windows.Forms.Label groupLabel;
        System.Windows.Forms.ComboBox groupComboBox;

        public RssParser()
        {
            InitializeComponent();

            m_typeCellView = new SourceGrid.Cells.Views.Cell();
            m_typeCellView.BackColor = Color.MistyRose;

            m_comboBoxView = new SourceGrid.Cells.Views.Cell();
            m_comboBoxView.BackColor = Color.WhiteSmoke;

            m_onTypeCellEditEnded = new CustomEvents();
            m_onTypeCellEditEnded.EditEnded += new EventHandler(onTypeCellEditEnded);

            m_onDatabaseEditEnded = new CustomEvents();
            m_onDatabaseEditEnded.EditEnded += new EventHandler(onDatabaseEditEnded);

            m_onFieldEditEnded = new CustomEvents();
            m_onFieldEditEnded.EditEnded += new EventHandler(onFieldEditEnded);

            m_onNodeNameEditEnded = new CustomEvents();
            m_onNodeNameEditEnded.EditEnded += new EventHandler(onNodeNameEditEnded);

            m_onDelete = new CustomEvents();
            m_onDelete.Click += new EventHandler(onDelete);
        }

        /// <summary>
        /// The getter returns the same object held in m_settings, not a copy, after overwriting its
        /// five scalar options from the controls.
        /// </summary>
        public RssSettings RssSettings
        {
            get
            {
                m_settings.multiplyVolumeBy = (int)multiplyVolumeUpDown.Value;
                m_settings.removeOldData = removeOldDataCheckBox.Checked;
                m_settings.addAutoSymbol = addAutoSymbolCheckBox.Checked;
                m_settings.disableAssociateSymbolTo = disableAssociateCheckBox.Checked;
                m_settings.replaceData = replaceDataCheckBox.Checked;
                return m_settings;
            }
            set
            {
                m_settings = value;
                // NumericUpDown throws if the value lies outside its range, which is 0 to 10000
                // here.
                multiplyVolumeUpDown.Value = m_settings.multiplyVolumeBy;
                removeOldDataCheckBox.Checked = m_settings.removeOldData;
                addAutoSymbolCheckBox.Checked = m_settings.addAutoSymbol;
                disableAssociateCheckBox.Checked = m_settings.disableAssociateSymbolTo;
                replaceDataCheckBox.Checked = m_settings.replaceData;
                InitializeGrid();
            }
        }

        /// <summary>
        /// Row 0 is the header, so it is ignored. Removing grid row r together with List[r - 1]
        /// keeps rows and list aligned; for example, deleting row 3 removes List[2].
        /// </summary>
        void onDelete(object sender, EventArgs e)
        {
            if (grid.Selection.ActivePosition.Row <= 0)
                return;

            int row = grid.Selection.ActivePosition.Row;
            if (MessageBox.Show(Language.Tag(4100), Language.Tag(4101), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                grid.Rows.Remove(row);
                m_settings.List.RemoveAt(row - 1);
            }
        }

        /// <summary>
        /// Only item rows have a field cell, so the Tag in column 0 can be cast to RssItem here.
        /// </summary>
        void onFieldEditEnded(object sender, EventArgs e)
        {
            if (grid.Selection.ActivePosition.Row <= 0)
                return;

            int row = grid.Selection.ActivePosition.Row;
            RssItem rssItem = (RssItem)grid[row, 0].Tag;
            rssItem.FieldName = (string)grid[row, 3].Value;
        }

        /// <summary>
        /// The field combo's choices are fixed when its cell is created. After a database change,
        /// column 3 is rebuilt with that database's fields, and the old FieldName is kept as the
        /// cell value.
        /// </summary>
        void onDatabaseEditEnded(object sender, EventArgs e)
        {
            if (grid.Selection.ActivePosition.Row <= 0)
                return;

            int row = grid.Selection.ActivePosition.Row;
            RssItem rssItem = (RssItem)grid[row, 0].Tag;
            rssItem.DbName = (string)grid[row, 2].Value;

            grid[row, 3] = new SourceGrid.Cells.Cell(rssItem.FieldName, new SourceGrid.Cells.Editors.ComboBox(typeof(string), CreateFieldsComboItems(rssItem.DbName), true));
            grid[row, 3].View = m_comboBoxView;
            grid[row, 3].AddController(m_onFieldEditEnded);

        }

        /// <summary>
        /// Both row kinds have a name cell, so the Tag is read through the common base type.
        /// </summary>
        void onNodeNameEditEnded(object sender, EventArgs e)
        {
            if (grid.Selection.ActivePosition.Row <= 0)
                return;

            int row = grid.Selection.ActivePosition.Row;
            AbRssItem rssItem = (AbRssItem)grid[row, 0].Tag;
            rssItem.Name = (string)grid[row, 1].Value;

        }

        /// <summary>
        /// Nothing changes if the chosen label matches the label for the current item's kind.
        /// </summary>
        void onTypeCellEditEnded(object sender, EventArgs e)
        {
            if (grid.Selection.ActivePosition.Row <= 0)
                return;

            int rowToEdit = grid.Selection.ActivePosition.Row;
            AbRssItem rssItem = (AbRssItem)grid[rowToEdit, 0].Tag;

            string strType = (string)grid[rowToEdit, 0].Value;
            string strTestType = rssItem is RssNode ? Language.Tag(4093) : Language.Tag(4092);
            if (strTestType != strType)
            {
                // Changing the type swaps the row for a fresh empty item of the other kind, so the
                // old name and fields are lost; the settings list takes the new item.
                grid.Rows.Remove(rowToEdit);
                // AddRow inserts at the same index, so the replacement row takes the old row's
                // place; its Tag then overwrites slot rowToEdit - 1 in the list.
                if (strType == Language.Tag(4093))
                    AddRow(rowToEdit, new RssNode(string.Empty));
                else
                    AddRow(rowToEdit, new RssItem(string.Empty, string.Empty));
                m_settings.List[rowToEdit - 1] = (AbRssItem)grid[rowToEdit, 0].Tag;
            }

        }

        /// <summary>
        /// Sets up five columns in order: type, name, database, field and a narrow delete-icon
        /// column. There is one fixed header row and single-row selection. Entries are appended in
        /// list order, so List[i] lands in row i + 1.
        /// </summary>
        void InitializeGrid()
        {
            grid.ColumnsCount = 5;
            grid.FixedRows = 1;
            grid.SelectionMode = SourceGrid.GridSelectionMode.Row;
            grid.Selection.Border = new DevAge.Drawing.RectangleBorder(new DevAge.Drawing.BorderLine(Color.LightGray, 1));
            grid.Selection.EnableMultiSelection = false;
            // An alpha of 20 gives a faint translucent blue highlight over the selected row.
            grid.Selection.BackColor = Color.FromArgb(20, Color.Blue);
            grid.Selection.FocusBackColor = Color.FromArgb(20, Color.Blue);

            grid[0, 0] = new SourceGrid.Cells.ColumnHeader(Language.Tag(4102));
            grid.Columns[0].Width = 50;
            grid[0, 1] = new SourceGrid.Cells.ColumnHeader(Language.Tag(4097));
            grid.Columns[1].Width = 100;
            grid[0, 2] = new SourceGrid.Cells.ColumnHeader(Language.Tag(4106));
            grid.Columns[2].Width = 100;
            grid[0, 3] = new SourceGrid.Cells.ColumnHeader(Language.Tag(4098));
            grid.Columns[3].Width = 100;
            grid[0, 4] = new SourceGrid.Cells.ColumnHeader(Language.Tag(4096));
            grid.Columns[4].Width = 22;

            for (int i = 0; i < m_settings.List.Count; i++)
            {
                AddRow(grid.Rows.Count, m_settings.List[i]);
            }
        }

        /// <summary>
        /// A null item is skipped before any row is inserted. Column 0 holds both the kind label
        /// and, in its Tag, the item itself; every edit handler relies on that Tag.
        /// </summary>
        void AddRow(int rowIndex, AbRssItem rssItem)
        {
            if (rssItem == null)
                return;

            grid.Rows.Insert(rowIndex);
            List<string> typeList = new List<string>();
            typeList.Add(Language.Tag(4093));
            typeList.Add(Language.Tag(4092));
            string strType = rssItem is RssNode ? Language.Tag(4093) : Language.Tag(4092);
            grid[rowIndex, 0] = new SourceGrid.Cells.Cell(strType, new SourceGrid.Cells.Editors.ComboBox(typeof(string), typeList, true));
            grid[rowIndex, 0].View = m_typeCellView;
            grid[rowIndex, 0].AddController(m_onTypeCellEditEnded);

            grid[rowIndex, 0].Tag = rssItem;
            grid[rowIndex, 1] = new SourceGrid.Cells.Cell(rssItem.Name, typeof(string));
            grid[rowIndex, 1].AddController(m_onNodeNameEditEnded);

            // The delete cell is not editable, so no edit ends there; a click on it triggers
            // onDelete.
            grid[rowIndex, 4] = new SourceGrid.Cells.Cell(Images.DeleteIcon());
            grid[rowIndex, 4].Editor.EditableMode = SourceGrid.EditableMode.None;
            grid[rowIndex, 4].AddController(m_onDelete);

            // Node rows have no database or field cells. The name cell spans columns 1 to 3
            // instead, and only the type, name and delete cells get controllers.
            if (rssItem is RssNode)
            {
                grid[rowIndex, 1].ColumnSpan = 3;
                return;
            }

            RssItem item = (RssItem)rssItem;
            List<string> dbList = new List<string>();
            // The first database choice is a localized entry whose field list comes from fixed
            // tags in CreateFieldsComboItems rather than from a database.
            dbList.Add(Language.Tag(4105));
            dbList.AddRange(TableDatabase.GetDatabases());

            // The database choices are the special entry followed by the names returned by
            // TableDatabase.GetDatabases.
            grid[rowIndex, 2] = new SourceGrid.Cells.Cell(item.DbName, new SourceGrid.Cells.Editors.ComboBox(typeof(string), dbList, true));
            grid[rowIndex, 2].View = m_comboBoxView;
            grid[rowIndex, 2].AddController(m_onDatabaseEditEnded);

            grid[rowIndex, 3] = new SourceGrid.Cells.Cell(item.FieldName, new SourceGrid.Cells.Editors.ComboBox(typeof(string), CreateFieldsComboItems(item.DbName), true));
            grid[rowIndex, 3].View = m_comboBoxView;
            grid[rowIndex, 3].AddController(m_onFieldEditEnded);
        }

        /// <summary>
        /// Builds the field choices for a database name: a fixed list of eight localized entries
        /// for the special entry, otherwise the Name of each field that TableDatabase.GetFields
        /// returns for that database.
        /// </summary>
        List<string> CreateFieldsComboItems(string database)
        {
            if (database == Language.Tag(4105))
            {
                List<string> items = new List<string>();
                items.Add(Language.Tag(4099));
                items.Add(Language.Tag(4100));
                items.Add(Language.Tag(4101));
                items.Add(Language.Tag(4102));
                items.Add(Language.Tag(4103));
                items.Add(Language.Tag(4098));
                items.Add(Language.Tag(4096));
                items.Add(Language.Tag(4097));
                return items;
            }

            List<string> list = new List<string>();

            foreach (var field in TableDatabase.GetFields(database))
                list.Add(field.Name);

            return list;
        }

        /// <summary>
        /// Appends an empty node to both the list and the end of the grid, keeping row r paired
        /// with List[r - 1].
        /// </summary>
        private void addNewNode(Object sender, EventArgs e)
        {
            RssNode node = new RssNode(string.Empty);
            m_settings.List.Add(node);
            AddRow(grid.Rows.Count, node);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The Cell selection mode set here is replaced by Row mode in InitializeGrid. The Add node
        /// button is wired to addNewNode.
        /// </summary>
        private void InitializeComponent()
        {
            this.grid = new SourceGrid.Grid();
            this.addNodeButton = new System.Windows.Forms.Button();
            this.disableAssociateCheckBox = new System.Windows.Forms.CheckBox();
            this.multiplyVolumeLabel = new System.Windows.Forms.Label();
            this.multiplyVolumeUpDown = new System.Windows.Forms.NumericUpDown();
            this.addAutoSymbolCheckBox = new System.Windows.Forms.CheckBox();
            this.replaceDataCheckBox = new System.Windows.Forms.CheckBox();
            this.removeOldDataCheckBox = new System.Windows.Forms.CheckBox();
            this.associateGroupBox = new System.Windows.Forms.GroupBox();
            this.indexLabel = new System.Windows.Forms.Label();
            this.indexComboBox = new System.Windows.Forms.ComboBox();
            this.industryLabel = new System.Windows.Forms.Label();
            this.industryComboBox = new System.Windows.Forms.ComboBox();
            this.marketLabel = new System.Windows.Forms.Label();
            this.marketComboBox = new System.Windows.Forms.ComboBox();
            this.groupLabel = new System.Windows.Forms.Label();
            this.groupComboBox = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.multiplyVolumeUpDown)).BeginInit();
            this.associateGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // grid
            // 
            this.grid.Location = new System.Drawing.Point(48, 33);
            this.grid.Name = "grid";
            this.grid.OptimizeMode = SourceGrid.CellOptimizeMode.ForRows;
            this.grid.SelectionMode = SourceGrid.GridSelectionMode.Cell;
            this.grid.Size = new System.Drawing.Size(338, 289);
            this.grid.TabIndex = 0;
            this.grid.TabStop = true;
            this.grid.ToolTipText = string.Empty;
            // 
            // addNodeButton
            // 
            this.addNodeButton.Location = new System.Drawing.Point(295, 335);
            this.addNodeButton.Name = "addNodeButton";
            this.addNodeButton.Size = new System.Drawing.Size(75, 23);
            this.addNodeButton.TabIndex = 1;
            this.addNodeButton.Text = "Add node";
            this.addNodeButton.UseVisualStyleBackColor = true;
            this.addNodeButton.Click += new System.EventHandler(this.addNewNode);
            // 
            // disableAssociateCheckBox
            // 
            this.disableAssociateCheckBox.AutoSize = true;
            this.disableAssociateCheckBox.Location = new System.Drawing.Point(568, 108);
            this.disableAssociateCheckBox.Name = "disableAssociateCheckBox";
            this.disableAssociateCheckBox.Size = new System.Drawing.Size(209, 17);
            this.disableAssociateCheckBox.TabIndex = 50;
            this.disableAssociateCheckBox.Text = "Do not associate symbols to categories";
            this.disableAssociateCheckBox.UseVisualStyleBackColor = true;
            // 
            // multiplyVolumeLabel
            // 
            this.multiplyVolumeLabel.AutoSize = true;
            this.multiplyVolumeLabel.Location = new System.Drawing.Point(585, 150);
            this.multiplyVolumeLabel.Name = "multiplyVolumeLabel";
            this.multiplyVolumeLabel.Size = new System.Drawing.Size(99, 13);
            this.multiplyVolumeLabel.TabIndex = 49;
            this.multiplyVolumeLabel.Text = "Multiply volume by:";
            // 
            // multiplyVolumeUpDown
            // 
            this.multiplyVolumeUpDown.Location = new System.Drawing.Point(690, 148);
            this.multiplyVolumeUpDown.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.multiplyVolumeUpDown.Name = "multiplyVolumeUpDown";
            this.multiplyVolumeUpDown.Size = new System.Drawing.Size(50, 20);
            this.multiplyVolumeUpDown.TabIndex = 48;
            // 
            // addAutoSymbolCheckBox
            // 
            this.addAutoSymbolCheckBox.AutoSize = true;
            this.addAutoSymbolCheckBox.Location = new System.Drawing.Point(568, 59);
            this.addAutoSymbolCheckBox.Name = "addAutoSymbolCheckBox";
            this.addAutoSymbolCheckBox.Size = new System.Drawing.Size(201, 17);
            this.addAutoSymbolCheckBox.TabIndex = 47;
            this.addAutoSymbolCheckBox.Text = "Add new symbols automatically";
            this.addAutoSymbolCheckBox.UseVisualStyleBackColor = true;
            // 
            // replaceDataCheckBox
            // 
            this.replaceDataCheckBox.AutoSize = true;
            this.replaceDataCheckBox.Location = new System.Drawing.Point(568, 85);
            this.replaceDataCheckBox.Name = "replaceDataCheckBox";
            this.replaceDataCheckBox.Size = new System.Drawing.Size(150, 17);
            this.replaceDataCheckBox.TabIndex = 46;
            this.replaceDataCheckBox.Text = "Replace existing data";
            this.replaceDataCheckBox.UseVisualStyleBackColor = true;
            // 
            // removeOldDataCheckBox
            // 
            this.removeOldDataCheckBox.AutoSize = true;
            this.removeOldDataCheckBox.Location = new System.Drawing.Point(568, 33);
            this.removeOldDataCheckBox.Name = "removeOldDataCheckBox";
            this.removeOldDataCheckBox.Size = new System.Drawing.Size(172, 17);
            this.removeOldDataCheckBox.TabIndex = 45;
            this.removeOldDataCheckBox.Text = "Remove old data";
            this.removeOldDataCheckBox.UseVisualStyleBackColor = true;
            // 
            // associateGroupBox
            // 
            this.associateGroupBox.BackColor = System.Drawing.Color.Transparent;
            this.associateGroupBox.Controls.Add(this.indexLabel);
            this.associateGroupBox.Controls.Add(this.indexComboBox);
            this.associateGroupBox.Controls.Add(this.industryLabel);
            this.associateGroupBox.Controls.Add(this.industryComboBox);
            this.associateGroupBox.Controls.Add(this.marketLabel);
            this.associateGroupBox.Controls.Add(this.marketComboBox);
            this.associateGroupBox.Controls.Add(this.groupLabel);
            this.associateGroupBox.Controls.Add(this.groupComboBox);
            this.associateGroupBox.Location = new System.Drawing.Point(485, 222);
            this.associateGroupBox.Name = "associateGroupBox";
            this.associateGroupBox.Size = new System.Drawing.Size(255, 123);
            this.associateGroupBox.TabIndex = 51;
            this.associateGroupBox.TabStop = false;
            this.associateGroupBox.Text = "Associate symbols to";
            // 
            // indexLabel
            // 
            this.indexLabel.AutoSize = true;
            this.indexLabel.Location = new System.Drawing.Point(16, 101);
            this.indexLabel.Name = "indexLabel";
            this.indexLabel.Size = new System.Drawing.Size(39, 13);
            this.indexLabel.TabIndex = 38;
            this.indexLabel.Text = "Index:";
            // 
            // indexComboBox
            // 
            this.indexComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.indexComboBox.FormattingEnabled = true;
            this.indexComboBox.Location = new System.Drawing.Point(79, 98);
            this.indexComboBox.Name = "indexComboBox";
            this.indexComboBox.Size = new System.Drawing.Size(145, 21);
            this.indexComboBox.TabIndex = 37;
            // 
            // industryLabel
            // 
            this.industryLabel.AutoSize = true;
            this.industryLabel.Location = new System.Drawing.Point(16, 74);
            this.industryLabel.Name = "industryLabel";
            this.industryLabel.Size = new System.Drawing.Size(50, 13);
            this.industryLabel.TabIndex = 36;
            this.industryLabel.Text = "Industry:";
            // 
            // industryComboBox
            // 
            this.industryComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.industryComboBox.FormattingEnabled = true;
            this.industryComboBox.Location = new System.Drawing.Point(79, 71);
            this.industryComboBox.Name = "industryComboBox";
            this.industryComboBox.Size = new System.Drawing.Size(145, 21);
            this.industryComboBox.TabIndex = 35;
            // 
            // marketLabel
            // 
            this.marketLabel.AutoSize = true;
            this.marketLabel.Location = new System.Drawing.Point(17, 47);
            this.marketLabel.Name = "marketLabel";
            this.marketLabel.Size = new System.Drawing.Size(46, 13);
            this.marketLabel.TabIndex = 34;
            this.marketLabel.Text = "Market:";
            // 
            // marketComboBox
            // 
            this.marketComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.marketComboBox.FormattingEnabled = true;
            this.marketComboBox.Location = new System.Drawing.Point(80, 44);
            this.marketComboBox.Name = "marketComboBox";
            this.marketComboBox.Size = new System.Drawing.Size(144, 21);
            this.marketComboBox.TabIndex = 33;
            // 
            // groupLabel
            // 
            this.groupLabel.AutoSize = true;
            this.groupLabel.Location = new System.Drawing.Point(17, 20);
            this.groupLabel.Name = "groupLabel";
            this.groupLabel.Size = new System.Drawing.Size(42, 13);
            this.groupLabel.TabIndex = 32;
            this.groupLabel.Text = "Group:";
            // 
            // groupComboBox
            // 
            this.groupComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.groupComboBox.FormattingEnabled = true;
            this.groupComboBox.Location = new System.Drawing.Point(80, 17);
            this.groupComboBox.Name = "groupComboBox";
            this.groupComboBox.Size = new System.Drawing.Size(144, 21);
            this.groupComboBox.TabIndex = 31;
            // 
            // RssParser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.associateGroupBox);
            this.Controls.Add(this.disableAssociateCheckBox);
            this.Controls.Add(this.multiplyVolumeLabel);
            this.Controls.Add(this.multiplyVolumeUpDown);
            this.Controls.Add(this.addAutoSymbolCheckBox);
            this.Controls.Add(this.replaceDataCheckBox);
            this.Controls.Add(this.removeOldDataCheckBox);
            this.Controls.Add(this.addNodeButton);
            this.Controls.Add(this.grid);
            this.Name = "RssParser";
            this.Size = new System.Drawing.Size(827, 416);
            ((System.ComponentModel.ISupportInitialize)(this.multiplyVolumeUpDown)).EndInit();
            this.associateGroupBox.ResumeLayout(false);
            this.associateGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    /// <summary>
    /// Holds the options edited by RssParser. The field initializers give the defaults: volume
    /// multiplier 1, keep old data, add symbols automatically, associate symbols, replace data, and
    /// empty association targets.
    /// </summary>
    public class RssSettings
    {
        /// <summary>
        /// RssParser shows this in a number box limited to 0 to 10000.
        /// </summary>
        public int multiplyVolumeBy = 1;
        public bool removeOldData = false;
        public bool addAutoSymbol = true;
        public bool disableAssociateSymbolTo = false;
        public bool replaceData = true;
        public string associateToGroup = string.Empty;
        public string associateToMarket = string.Empty;
        public string associateToIndustry = string.Empty;
        public string associateToIndex = string.Empty;
        /// <summary>
        /// Ordered list of entries. RssParser keeps it index-aligned with its grid rows.
        /// </summary>
        List<AbRssItem> m_list;

        /// <summary>
        /// A new instance starts with three localized node entries.
        /// </summary>
        public RssSettings()
        {
            m_list = new List<AbRssItem>();
            m_list.Add(new RssNode(Language.Tag(4086)));
            m_list.Add(new RssNode(Language.Tag(4087)));
            m_list.Add(new RssNode(Language.Tag(4089)));
        }

        /// <summary>
        /// Replacing the list after it has been handed to RssParser has no effect on the grid until
        /// the settings are assigned to the control again.
        /// </summary>
        public List<AbRssItem> List
        {
            get { return m_list; }
            set { m_list = value; }
        }
    }
}
