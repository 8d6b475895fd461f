/*
 * Replays a download item's recorded URL steps in an embedded browser, one page at a time, and
 * asks after each page load whether to go on. OnLoad queues StartNavigation on a thread-pool
 * thread, which calls NavigateNext. NavigateNext sends the navigation to the UI thread, and each
 * DocumentComplete the user confirms calls NavigateNext again. A step can expand into several
 * URLs, which are walked through with currentStepIndex, nextUrlIndex and the cached urls before
 * the step index moves on. Cancelling the prompt sets stop, and no further page is requested.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AxSHDocVw;
using QualaTra.Structs;
using System.Threading;
using System.Security.Permissions;

namespace QualaTra.ValmeDex
{
    public class DetectionTest : Form
    {
        #region Members
        private DownloadItem downloadItem;
        private bool stop;
        /// <summary>
        /// A value of -1 means the next call expands the step at currentStepIndex. From 1 upward it
        /// is the index in urls.Paths of the next URL to load.
        /// </summary>
        private int nextUrlIndex = -1;
        private int currentStepIndex;
        private URLPath urls;
        /// <summary>
        /// Set while the Continue? prompt is open, so DocumentComplete events that arrive meanwhile
        /// are ignored.
        /// </summary>
        private bool navigateBusy;

        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private Button btnClose;
        private Panel panel1;
        private Label label1;
        private TextBox txtURL;
        private AxWebBrowser webBrowser1;
        #endregion Members

        #region Constructors
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public DetectionTest(DownloadItem item)
        {
            InitializeComponent();
            this.downloadItem = item;
        }
        #endregion Constructors

        #region Properties

        public DownloadItem DownloadItem
        {
            get { return this.downloadItem; }
            set { this.downloadItem = value; }
        }

        #endregion Properties

        #region Events

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            webBrowser1.DocumentComplete += new DWebBrowserEvents2_DocumentCompleteEventHandler(webBrowser1_DocumentComplete);
            webBrowser1.NewWindow3 += new DWebBrowserEvents2_NewWindow3EventHandler(webBrowser1_NewWindow3);

            // Runs off the UI thread, so NavigateNext must use Invoke to reach the browser.
            System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(StartNavigation));
        }

        private void webBrowser1_NewWindow3(object sender, DWebBrowserEvents2_NewWindow3Event e)
        {
            // Pages that would open a new window are loaded in this form's browser instead.
            e.cancel = true;
            LoadToWebBrowser(e.bstrUrl);
        }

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

        void webBrowser1_DocumentComplete(object sender, DWebBrowserEvents2_DocumentCompleteEvent e)
        {
            // A modal message box runs its own message loop, so more DocumentComplete events can
            // arrive while it is shown; those return here.
            if (navigateBusy)
                return;

            navigateBusy = true;
            if (MessageBox.Show("Continue?", General.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.Cancel)
            {
                navigateBusy = false;
                stop = true;
                return;
            }
            navigateBusy = false;

            NavigateNext();
        }

        /// <summary>
        /// Runs on a thread-pool thread. An item with no steps never navigates.
        /// </summary>
        private void StartNavigation(object state)
        {
            if (downloadItem.UrlSteps.Count > 0)
                NavigateNext();
        }

        /// <summary>
        /// Example for a step that expands to three URLs: the first call loads path 0 and sets
        /// nextUrlIndex to 1, and the next two calls load paths 1 and 2. The fourth call finds
        /// index 3 out of range, resets to -1, advances the step and recurses into the next step.
        /// </summary>
        private void NavigateNext()
        {
            // All steps are done once currentStepIndex passes the last UrlStep.
            if (currentStepIndex >= downloadItem.UrlSteps.Count)
                return;

            string src = string.Empty;
            if (nextUrlIndex >= 1)
            {
                if (nextUrlIndex < urls.Paths.Count)
                {
                    src = urls.Paths[nextUrlIndex].URL;
                    nextUrlIndex++;
                }
                else
                {
                    nextUrlIndex = -1;
                    currentStepIndex++;
                    NavigateNext();
                    return;
                }
            }
            else
            {
                UrlStep urlStep = downloadItem.UrlSteps[currentStepIndex];
                
                urls = urlStep.GetCompleteUrl(downloadItem.Settings, downloadItem.Settings.StartDate, downloadItem.Settings.EndDate);

                // A step with no URLs ends the replay here, since no page load follows to call
                // NavigateNext again.
                if (urls.Paths.Count == 0)
                    return;
               
                src = urls.Paths[0].URL;
                // A single-URL step advances at once. Otherwise the remaining paths are served
                // from nextUrlIndex.
                if (urls.Paths.Count > 1)
                    nextUrlIndex = 1;
                else
                    currentStepIndex++;
            }

            // Checked after the indexes move, so a stopped run has already advanced past the URL
            // it skips.
            if (stop)
                return;

            object url = src;
            object flags = null;
            object targetFrameName = null;
            object postData = null;
            object headers = null;

            // The form may have been closed while the previous page loaded or while the
            // thread-pool call was running.
            if (this.IsDisposed)
                return;

            try
            {
                // When started from the thread pool, the call is sent to the UI thread and the
                // address box is not updated. When called from DocumentComplete, it runs directly
                // and shows the URL.
                if (this.InvokeRequired)
                    this.Invoke(new MethodInvoker(delegate { this.webBrowser1.Navigate2(ref url, ref flags, ref targetFrameName, ref postData, ref headers); }));
                else
                {
                    txtURL.Text = src;
                    this.webBrowser1.Navigate2(ref url, ref flags, ref targetFrameName, ref postData, ref headers);
                }

            }
            catch (ArgumentException ex)
            {
                // Argument errors are logged at detail level. An InvalidOperationException is
                // ignored; with no page load following it, the run goes no further.
                General.WriteLine(LogType.System, LogLevel.Detail, ex.ToString());
            }
            catch (InvalidOperationException)
            {
            }
        }



        void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion Events

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DetectionTest));
            tableLayoutPanel1 = new TableLayoutPanel();
            tableLayoutPanel2 = new TableLayoutPanel();
            btnClose = new Button();
            panel1 = new Panel();
            label1 = new Label();
            txtURL = new TextBox();
            webBrowser1 = new AxSHDocVw.AxWebBrowser();
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(webBrowser1)).BeginInit();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 0);
            tableLayoutPanel1.Controls.Add(webBrowser1, 0, 1);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(987, 519);
            tableLayoutPanel1.TabIndex = 3;
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.ColumnCount = 2;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 55F));
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            tableLayoutPanel2.Controls.Add(btnClose, 1, 0);
            tableLayoutPanel2.Controls.Add(panel1, 0, 0);
            tableLayoutPanel2.Dock = DockStyle.Fill;
            tableLayoutPanel2.Location = new Point(3, 3);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 1;
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.Size = new Size(981, 29);
            tableLayoutPanel2.TabIndex = 3;
            // 
            // btnClose
            // 
            btnClose.Dock = DockStyle.Fill;
            btnClose.Location = new Point(929, 3);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(49, 23);
            btnClose.TabIndex = 5;
            btnClose.Text = "Close";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += new EventHandler(btnClose_Click);
            // 
            // panel1
            // 
            panel1.Controls.Add(label1);
            panel1.Controls.Add(txtURL);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(3, 3);
            panel1.Name = "panel1";
            panel1.Size = new Size(920, 23);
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
            txtURL.ReadOnly = true;
            txtURL.Size = new Size(870, 20);
            txtURL.TabIndex = 2;
            // 
            // webBrowser1
            // 
            webBrowser1.Dock = DockStyle.Fill;
            webBrowser1.Enabled = true;
            webBrowser1.Location = new Point(3, 38);
            webBrowser1.OcxState = ((AxHost.State)(resources.GetObject("webBrowser1.OcxState")));
            webBrowser1.Size = new Size(981, 478);
            webBrowser1.TabIndex = 1;
            // 
            // DetectionTest
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(987, 519);
            Controls.Add(tableLayoutPanel1);
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            Name = "DetectionTest";
            Text = "DetectionTest";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel2.ResumeLayout(false);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(webBrowser1)).EndInit();
            ResumeLayout(false);
        }

        #endregion
    }
}
