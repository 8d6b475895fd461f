/*
 * Records a browsing session in an embedded ActiveX web browser as a list of URL steps, and shows
 * the form fields of each POST it sees. Each navigation reported by BeforeNavigate2 puts its URL
 * in the address box, hands any decoded post data and headers to the DetectionController, and adds
 * a row to the top of the steps grid. Row buttons either replay a recorded step in the browser or
 * pass it through the controller back to this form's AddUrlStep. AddUrlStep stores the step in the
 * download item and pushes it to the parent grid. The replayingStep flag is set on replay and
 * cleared on DocumentComplete, so a replayed navigation is not recorded again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using AxSHDocVw;
using QualaTra.Structs;
using System.Security.Permissions;

namespace QualaTra.ValmeDex
{
    /// <summary>
    /// Acts as the IDetectFieldInterface the controller is built with, so the popups the controller
    /// opens are owned by this form and placed over it.
    /// </summary>
    public class Detection : Form, IDetectFieldInterface
    {
        #region Members

        private DetectionController controller;
        private IGridAddUrl myParent;

        /// <summary>
        /// True from a grid-triggered replay until the next DocumentComplete. While it is set,
        /// BeforeNavigate2 still captures post data but adds no grid row.
        /// </summary>
        private bool replayingStep;
        /// <summary>
        /// There is one instance of each, attached to the button cells of every row. Their handlers
        /// therefore find the row from the grid's active position, not from the sender.
        /// </summary>
        private SourceGrid.Cells.Controllers.Button bNavigate;
        private SourceGrid.Cells.Controllers.Button bAdd;

        private System.ComponentModel.IContainer components = null;
        private AxWebBrowser webBrowser1;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private Button btnAdd;
        private TextBox txtURL;
        private Panel panel1;
        private Label label1;
        private Button btnGo;
        private Button btnClose;
        private SourceGrid.Grid grdSteps;

        #endregion Members

        #region Constructors

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public Detection(IGridAddUrl myParent, DownloadItem item)
        {
            InitializeComponent();
            this.myParent = myParent;
            // The controller is created with this form as its parent, so its MyParent, GetBounds
            // and GetForm calls come back to this form.
            controller = new DetectionController(this, item);

            webBrowser1.NewWindow3 += new AxSHDocVw.DWebBrowserEvents2_NewWindow3EventHandler(webBrowser1_NewWindow3);
            webBrowser1.BeforeNavigate2 += new AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2EventHandler(webBrowser1_BeforeNavigate2);
            webBrowser1.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(webBrowser1_DocumentComplete);

            // Column 0 holds the URL and stretches to fill the width. Columns 1 and 2 hold the two
            // row buttons at 60 pixels each, and column 3 is a 20-pixel filler.
            General.InitSourceGrid(grdSteps);
            grdSteps.ColumnsCount = 4;
            grdSteps.Selection.Border = new DevAge.Drawing.RectangleBorder();
            // An alpha of 30 out of 255 gives a faint red wash over the selected row instead of a
            // solid fill.
            grdSteps.Selection.BackColor = Color.FromArgb(30, Color.Red);
            grdSteps.Selection.FocusBackColor = Color.FromArgb(30, Color.Red);
            grdSteps.Selection.EnableMultiSelection = false;
            grdSteps.Columns[0].AutoSizeMode = SourceGrid.AutoSizeMode.EnableAutoSize | SourceGrid.AutoSizeMode.EnableStretch;
            grdSteps.Columns[0].Width = 300;
            grdSteps.Columns[1].AutoSizeMode = SourceGrid.AutoSizeMode.None;
            grdSteps.Columns[1].Width = 60;
            grdSteps.Columns[2].AutoSizeMode = SourceGrid.AutoSizeMode.None;
            grdSteps.Columns[2].Width = 60;
            grdSteps.Columns[3].AutoSizeMode = SourceGrid.AutoSizeMode.None;
            grdSteps.Columns[3].Width = 20;
            grdSteps.AutoStretchColumnsToFitWidth = true;

            // Created once here and shared by all rows that AddGridItem inserts later.
            bNavigate = new SourceGrid.Cells.Controllers.Button();
            bNavigate.Executed += new EventHandler(bNavigate_Executed);

            bAdd = new SourceGrid.Cells.Controllers.Button();
            bAdd.Executed += new EventHandler(bAdd_Executed);
        }

        #endregion Constructors

        #region Properties

        public DetectionController Controller
        {
            get { return controller; }
            set { controller = value; }
        }

        public IGridAddUrl MyParent
        {
            get { return myParent; }
            set { myParent = value; }
        }

        #endregion Properties
        #region Events

        /// <summary>
        /// Ends a replay started by bNavigate_Executed, so later navigations are recorded again.
        /// </summary>
        void webBrowser1_DocumentComplete(object sender, DWebBrowserEvents2_DocumentCompleteEvent e)
        {
            replayingStep = false;
        }

        void bAdd_Executed(object sender, EventArgs e)
        {
            // A negative row means there is no active cell, so nothing is added.
            if (grdSteps.Selection.ActivePosition.Row >= 0)
            {
                // Column 0's Tag holds the UrlStep stored by AddGridItem. controller.MyParent is
                // this form, so the call ends in AddUrlStep.
                UrlStep step = (UrlStep)grdSteps[grdSteps.Selection.ActivePosition.Row, 0].Tag;
                controller.MyParent.AddUrlStep(step);
            }
        }

        void bNavigate_Executed(object sender, EventArgs e)
        {
            if (grdSteps.Selection.ActivePosition.Row >= 0)
            {
                UrlStep step = (UrlStep)grdSteps[grdSteps.Selection.ActivePosition.Row, 0].Tag;
                // Set before navigating so that the BeforeNavigate2 raised by this replay does not
                // add a duplicate row.
                replayingStep = true;
                LoadToWebBrowser(step.Url);
            }
        }

        /// <summary>
        /// Parses the post parameters setup on form.
        /// </summary>
        /// <param name="doc">Document.</param>
        /// <param name="targetUri">Target URI.</param>
        /// <param name="documentUri">Document URI.</param>
        /// <returns>Post parameters.</returns>
        private Dictionary<string, string> ParseHTMLHidden(HtmlDocument doc, Uri targetUri, Uri documentUri)
        {
            Dictionary<string, string> postParams = new Dictionary<string, string>();
            HtmlElementCollection formElements = doc.GetElementsByTagName("form");
            foreach (HtmlElement formElement in formElements)
            {
                // formElement.All covers every descendant element, not only inputs, so any named
                // element inside a form adds its name and value attribute, both escaped with
                // Uri.EscapeDataString.
                foreach (HtmlElement inputElement in formElement.All)
                {
                    string name = inputElement.GetAttribute("name");
                    if (name != string.Empty && !postParams.ContainsKey(name))
                        postParams.Add(Uri.EscapeDataString(name), Uri.EscapeDataString(inputElement.GetAttribute("value")));
                }
            }
            return postParams;
        }


        void webBrowser1_NewWindow3(object sender, DWebBrowserEvents2_NewWindow3Event e)
        {
            // A Yes answer lets the new window open; a No answer cancels it and sends its URL to
            // the embedded browser instead.
            if (MessageBox.Show("Ano = Konkretne navazne okno.\r\nNe = Navigovat puvodni okno.\r\n\r\nOtevrit nove okno?", General.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                e.cancel = true;
                LoadToWebBrowser(e.bstrUrl);
            }
            else
                e.cancel = false;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        private void AddGridItem(UrlStep urlStep)
        {
            // Inserting at row 0 keeps the newest step on top, so rows run from latest to
            // earliest.
            grdSteps.Rows.Insert(0);
            grdSteps[0, 0] = new SourceGrid.Cells.Cell(urlStep.Url);
            grdSteps[0, 0].View.BackColor = Color.Ivory;
            grdSteps[0, 0].Tag = urlStep;
            // The button labelled AddStep gets the bNavigate controller, which replays the step.
            // The button labelled Remove gets bAdd, which hands the step to the parent.
            grdSteps[0, 1] = new SourceGrid.Cells.Button("AddStep");
            grdSteps[0, 1].AddController(bNavigate);
            grdSteps[0, 2] = new SourceGrid.Cells.Button("Remove");
            grdSteps[0, 2].AddController(bAdd);
            grdSteps[0, 3] = new SourceGrid.Cells.Cell(string.Empty);

            grdSteps.Columns.StretchToFit();
        }

        private void webBrowser1_BeforeNavigate2(object sender, DWebBrowserEvents2_BeforeNavigate2Event e)
        {
            // javascript: pseudo-URLs are ignored entirely: the address box is not updated, no
            // post data is captured and no grid row is added.
            if (e.uRL!=null&&!e.uRL.ToString().ToLowerInvariant().StartsWith("javascript:"))
            {
                txtURL.Text = e.uRL.ToString();
                // A failure while decoding or showing the post data is logged, and the step row
                // below is still added.
                try
                {
                    if (e.postData != null)
                    {
                        byte[] postDataBytes = (byte[])e.postData;
                        // Decoded as ASCII, so any byte above 127 becomes a question mark.
                        string postData = Encoding.ASCII.GetString(postDataBytes);

                        // For bodies over 20000 characters, the blocks between dash marker lines
                        // are removed before parsing.
                        if (postData.Length > 20000)
                        {
                            // Example: the lines "a", "-------x", "data", "-----------y", "b" give
                            // "a\r\nb\r\n". A line with seven dashes starts skipping. A line with
                            // eleven also contains seven, so it is skipped itself and then ends
                            // the block.
                            bool start = false;
                            string[] lines = postData.Split('\n');
                            StringBuilder sb = new StringBuilder();
                            for (int i = 0; i < lines.Length; i++)
                            {
                                if (lines[i].Contains("-------"))
                                    start = true;

                                if (!start)
                                    sb.Append(lines[i].TrimEnd('\r') + "\r\n");

                                if (lines[i].Contains("-----------"))
                                    start = false;
                            }
                            postData = sb.ToString();
                        }

                        // A single trailing NUL character (code 0) is stripped so it does not end
                        // up in the last field's value.
                        if (postData.Length > 0 && postData[postData.Length - 1] == 0)
                            postData = postData.Substring(0, postData.Length - 1);

                        controller.AddValues(postData, (string)e.uRL, (string)e.headers);
                    }
                }
                catch (Exception ex)
                {
                    General.WriteLine(LogType.System, LogLevel.Normal, ex.ToString());
                }

                // During a replay the URL is not added to the grid again.
                if (!replayingStep)
                {
                    UrlStep urlStep = new UrlStep(txtURL.Text);
                    AddGridItem(urlStep);
                }
            }
        }

        /// <summary>
        /// Navigates to whatever is typed in the address box.
        /// </summary>
        private void btnGo_Click(object sender, EventArgs e)
        {
            LoadToWebBrowser(txtURL.Text);
        }

        /// <summary>
        /// Errors from the browser control's Navigate are shown in a warning box and logged, and
        /// are not passed on to the caller.
        /// </summary>
        private void LoadToWebBrowser(string url)
        {
            try
            {
                webBrowser1.Navigate(url);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Zadaná URL není platná.", General.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                General.WriteLine(LogType.System, LogLevel.Normal, ex.ToString());
            }
        }
        #endregion Events

        #region IDetectFieldInterface Members

        /// <summary>
        /// Has the same effect as btnAdd_Click, but for a given step: the step is stored in the
        /// download item and shown in the parent's grid.
        /// </summary>
        public void AddUrlStep(UrlStep urlStep)
        {
            controller.Item.UrlSteps.Add(urlStep);
            myParent.GridAddUrl(urlStep);
        }

        /// <summary>
        /// The controller uses this to place its popup at this form's bottom-right corner.
        /// </summary>
        public Rectangle GetBounds()
        {
            return Bounds;
        }

        public Form GetForm()
        {
            return this;
        }

        #endregion IDetectFieldInterface Members

        /// <summary>
        /// Stores the current address box text as a new step without going through the grid.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            UrlStep urlStep = new UrlStep(txtURL.Text);
            controller.Item.UrlSteps.Add(urlStep);
            myParent.GridAddUrl(urlStep);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Layout: a 35-pixel toolbar row holds the address box and buttons, the browser fills the
        /// middle row, and a 130-pixel steps grid sits at the bottom.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Detection));
            webBrowser1 = new AxSHDocVw.AxWebBrowser();
            tableLayoutPanel1 = new TableLayoutPanel();
            tableLayoutPanel2 = new TableLayoutPanel();
            btnClose = new Button();
            btnGo = new Button();
            btnAdd = new Button();
            panel1 = new Panel();
            label1 = new Label();
            txtURL = new TextBox();
            grdSteps = new SourceGrid.Grid();
            ((System.ComponentModel.ISupportInitialize)(webBrowser1)).BeginInit();
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // webBrowser1
            // 
            webBrowser1.Dock = DockStyle.Fill;
            webBrowser1.Enabled = true;
            webBrowser1.Location = new Point(3, 38);
            webBrowser1.OcxState = ((AxHost.State)(resources.GetObject("webBrowser1.OcxState")));
            webBrowser1.Size = new Size(1074, 525);
            webBrowser1.TabIndex = 1;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 0);
            tableLayoutPanel1.Controls.Add(grdSteps, 0, 2);
            tableLayoutPanel1.Controls.Add(webBrowser1, 0, 1);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 3;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 130F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel1.Size = new Size(1080, 696);
            tableLayoutPanel1.TabIndex = 2;
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.ColumnCount = 4;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 71F));
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 96F));
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 55F));
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            tableLayoutPanel2.Controls.Add(btnClose, 3, 0);
            tableLayoutPanel2.Controls.Add(btnGo, 1, 0);
            tableLayoutPanel2.Controls.Add(btnAdd, 2, 0);
            tableLayoutPanel2.Controls.Add(panel1, 0, 0);
            tableLayoutPanel2.Dock = DockStyle.Fill;
            tableLayoutPanel2.Location = new Point(3, 3);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 1;
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.Size = new Size(1074, 29);
            tableLayoutPanel2.TabIndex = 3;
            // 
            // btnClose
            // 
            btnClose.Dock = DockStyle.Fill;
            btnClose.Location = new Point(1022, 3);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(49, 23);
            btnClose.TabIndex = 5;
            btnClose.Text = "Close";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += new EventHandler(btnClose_Click);
            // 
            // btnGo
            // 
            btnGo.Dock = DockStyle.Fill;
            btnGo.Location = new Point(855, 3);
            btnGo.Name = "btnGo";
            btnGo.Size = new Size(65, 23);
            btnGo.TabIndex = 4;
            btnGo.Text = "AddStep";
            btnGo.UseVisualStyleBackColor = true;
            btnGo.Click += new EventHandler(btnGo_Click);
            // 
            // btnAdd
            // 
            btnAdd.Dock = DockStyle.Fill;
            btnAdd.Location = new Point(926, 3);
            btnAdd.Name = "btnAdd";
            btnAdd.Size = new Size(90, 23);
            btnAdd.TabIndex = 0;
            btnAdd.Text = "Add";
            btnAdd.UseVisualStyleBackColor = true;
            btnAdd.Click += new EventHandler(btnAdd_Click);
            // 
            // panel1
            // 
            panel1.Controls.Add(label1);
            panel1.Controls.Add(txtURL);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(3, 3);
            panel1.Name = "panel1";
            panel1.Size = new Size(846, 23);
            panel1.TabIndex = 3;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(6, 4);
            label1.Name = "label1";
            label1.Size = new Size(35, 13);
            label1.TabIndex = 3;
            label1.Text = "URL:";
            // 
            // txtURL
            // 
            txtURL.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtURL.Location = new Point(47, 1);
            txtURL.Name = "txtURL";
            txtURL.Size = new Size(796, 20);
            txtURL.TabIndex = 2;
            // 
            // grdSteps
            // 
            grdSteps.Dock = DockStyle.Fill;
            grdSteps.Location = new Point(3, 569);
            grdSteps.Name = "grdSteps";
            grdSteps.OptimizeMode = SourceGrid.CellOptimizeMode.ForRows;
            grdSteps.SelectionMode = SourceGrid.GridSelectionMode.Row;
            grdSteps.Size = new Size(1074, 124);
            grdSteps.TabIndex = 4;
            grdSteps.TabStop = true;
            grdSteps.ToolTipText = string.Empty;
            // 
            // Detection
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1080, 696);
            Controls.Add(tableLayoutPanel1);
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            Name = "Detection";
            Text = "Detection";
            ((System.ComponentModel.ISupportInitialize)(webBrowser1)).EndInit();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel2.ResumeLayout(false);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
