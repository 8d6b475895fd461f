/*
 * Shows one downloader and drives its runs. The constructor brings the item up to date, then fills
 * the dates, settings and fields controls. Start makes a DownloadWorker and hands it this view.
 * UpdateStatus, CloseForm and the completion handler post their work to the window's thread
 * through OnView. On completion, EndDownload lists the failed symbols, saves the item, updates its
 * meta and refreshes the charts. A non-null m_Worker marks a run in progress and is checked by
 * StartDownload, Stop and Dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QualaTra.Structs;

namespace QualaTra.ValmeDex
{
    /// <summary>
    /// The view of one downloader, held in a tab of the manager: its dates, settings and fields,
    /// and its run (status, progress, Stop, and the symbols that failed). Closing it tells the
    /// manager through PlugIn.ManagerClosed.
    /// </summary>
    public class DownloadDataForm : Form, IDownloadView
    {
        private ListItemsItem m_ListItem;
        private DownloadItem m_Item;
        private DownloadWorker m_Worker;
        /// <summary>
        /// Set by GetLineItemDownloads and read by EndDownload to count the run's symbols; empty
        /// until the worker asks for it.
        /// </summary>
        private List<LineItemDownload> m_Lines = new List<LineItemDownload>();

        private Label m_Description;
        private StartEndDate m_Dates;
        private ControlSettings m_Settings;
        private FieldsControl m_Fields;
        private Panel m_RunPanel;
        private Label m_Status;
        private ProgressBar m_Progress;
        private Button m_Start;
        private Button m_Stop;
        private Button m_Close;
        private TextBox m_Errors;

        public DownloadDataForm(ListItemsItem listItem, DownloadItem item)
        {
            m_ListItem = listItem;
            m_Item = item;
            // Runs before InitializeComponent, which builds m_Dates from m_Item, and before
            // Settings and UrlSteps are read below.
            m_Item.UpdateIfNeeded();
            InitializeComponent();

            m_Description.Text = item.Description;
            // The dates are shown when a step asks for them or the settings force them.
            bool hasDates = item.Settings.ForceDisplayStartAndEndDatesControl;
            // With the setting off and two steps, only the second holding an end date, hasDates
            // turns true at the second step.
            foreach (UrlStep step in item.UrlSteps)
                hasDates = hasDates || step.IsContainingStartDate || step.IsContainingEndDate;
            m_Dates.Visible = hasDates;
            m_Dates.SetControlData();
            m_Settings.LoadData(item);
            m_Fields.LoadData(item);
        }

        public ListItemsItem ListItem
        {
            get { return m_ListItem; }
        }

        /// <summary>
        /// True from StartDownload until EndDownload clears m_Worker.
        /// </summary>
        internal bool IsRunning
        {
            get { return m_Worker != null; }
        }

        /// <summary>Starts a run unless one is running.</summary>
        internal void StartDownload()
        {
            // A second click or call during a run does nothing.
            if (m_Worker != null)
                return;
            m_Worker = new DownloadWorker();
            // Subscribed before Download is called, so a completion raised during that call still
            // reaches OnCompleted.
            m_Worker.Completed += new DownloadWorkerCompleted(OnCompleted);
            m_Errors.Text = string.Empty;
            m_Start.Enabled = false;
            m_Stop.Enabled = true;
            m_Worker.Download(this, m_Item);
        }

        public void UpdateStatus(DownloadDataForm downloadDataForm, string status, double progress, bool isStopped)
        {
            OnView(delegate
            {
                m_Status.Text = status;
                // Progress is truncated, then clamped to 0..100: 104.7 shows 100, and -3 shows 0.
                m_Progress.Value = Math.Max(0, Math.Min(100, (int)progress));
            });
        }

        public void CloseForm(DownloadDataForm downloadDataForm)
        {
            OnView(new MethodInvoker(Close));
        }

        public List<LineItemDownload> GetLineItemDownloads()
        {
            // Replaced on each call, so EndDownload counts the lines from the last call.
            m_Lines = DownloadContentWorker.GetAllDownloadItems(m_Item);
            return m_Lines;
        }

        private void OnCompleted(bool isStopped)
        {
            OnView(delegate { EndDownload(isStopped); });
        }

        /// <summary>
        /// The end of a run, stopped or not: the failed symbols are listed, the item is saved, its
        /// meta gets the symbols count and the time of use, and the charts are refreshed unless the
        /// item says not to. Only a run that was not stopped moves the last download date.
        /// </summary>
        private void EndDownload(bool isStopped)
        {
            List<string> symbols = new List<string>();
            foreach (LineItemDownload line in m_Lines)
            {
                // Empty names and repeats are skipped: lines for AAA, AAA, an empty name and BBB
                // give two symbols.
                if (!string.IsNullOrEmpty(line.TickerName) && !symbols.Contains(line.TickerName))
                    symbols.Add(line.TickerName);
            }
            // Read before m_Worker is cleared below.
            if (m_Worker.ErrorSymbols.Count > 0)
                m_Errors.Text = "Symbols with errors: " + string.Join(", ", m_Worker.ErrorSymbols.ToArray());
            m_Start.Enabled = true;
            m_Stop.Enabled = false;

            if (!isStopped)
                m_Item.Settings.LastDownloadDate = m_Item.Settings.IsToday ? DateTime.Today : m_Item.Settings.StartDate;
            // Still running while it saves, so that the manager does not reload this view.
            PlugIn.DownloadItemList.SaveItem(m_Item);
            // Cleared only after the save, so IsRunning turns false from here on.
            m_Worker = null;
            // A list item with no meta yet gets a new one.
            ListItemsItemMeta meta = PlugIn.DownloadItemList.GetMeta(m_ListItem) ?? new ListItemsItemMeta();
            meta.SetItem("QuantityOfSymbols", symbols.Count);
            meta.SetItem("LastUsed", DateTime.Now);
            meta.SetItem(Tr._(0x6c684100), DateTime.Now);
            // A downloader is due daily until the host's list says otherwise.
            if (meta.GetItem<int>(Tr._(0x6c6831b0)) == 0)
                meta.SetItem(Tr._(0x6c6831b0), 1);
            PlugIn.DownloadItemList.SetMeta(m_ListItem, meta);

            if (!m_Item.Settings.DoNotRefreshCharts)
            {
                // When the run yielded symbols, only those are passed; otherwise the call without
                // symbols is made.
                if (symbols.Count > 0)
                    PlugIn.UpdateListEnabledDownload(symbols.ToArray());
                else
                    PlugIn.UpdateListEnabledDownload();
            }
        }

        /// <summary>Runs on the window's thread; the worker reports from its own threads.</summary>
        private void OnView(MethodInvoker action)
        {
            // A disposed view, or one without a handle, drops the update, since BeginInvoke needs
            // a handle; BeginInvoke does not wait, so the worker's thread goes on at once.
            if (!IsDisposed && IsHandleCreated)
                BeginInvoke(action);
        }

        private void m_Start_Click(object sender, EventArgs e)
        {
            StartDownload();
        }

        private void m_Stop_Click(object sender, EventArgs e)
        {
            if (m_Worker != null)
                m_Worker.Stop();
            // Disabled at once; Start is enabled again only when the worker reports completion.
            m_Stop.Enabled = false;
        }

        private void m_Close_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            // Called after the base handling, so the Closed handlers have already run.
            PlugIn.ManagerClosed(m_ListItem);
        }

        /// <summary>A run still going when the view goes is stopped.</summary>
        protected override void Dispose(bool disposing)
        {
            // Without a run in progress there is nothing to stop.
            if (m_Worker != null)
                m_Worker.Stop();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_Description = new Label();
            this.m_Dates = new StartEndDate(this.m_Item);
            this.m_Settings = new ControlSettings();
            this.m_Fields = new FieldsControl();
            this.m_RunPanel = new Panel();
            this.m_Status = new Label();
            this.m_Progress = new ProgressBar();
            this.m_Start = new Button();
            this.m_Stop = new Button();
            this.m_Close = new Button();
            this.m_Errors = new TextBox();
            this.m_RunPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_Description
            // 
            this.m_Description.Dock = DockStyle.Top;
            this.m_Description.Name = "m_Description";
            this.m_Description.Padding = new Padding(6, 6, 6, 0);
            this.m_Description.Size = new Size(760, 28);
            // 
            // m_Dates
            // 
            this.m_Dates.Dock = DockStyle.Top;
            this.m_Dates.Name = "m_Dates";
            this.m_Dates.Size = new Size(760, 112);
            // 
            // m_Settings
            // 
            this.m_Settings.Dock = DockStyle.Top;
            this.m_Settings.Name = "m_Settings";
            this.m_Settings.Size = new Size(760, 70);
            // 
            // m_Fields
            // 
            this.m_Fields.Dock = DockStyle.Fill;
            this.m_Fields.Name = "m_Fields";
            // 
            // m_Status
            // 
            this.m_Status.Location = new Point(9, 8);
            this.m_Status.Name = "m_Status";
            this.m_Status.Size = new Size(500, 16);
            this.m_Status.Text = "Ready";
            // 
            // m_Progress
            // 
            this.m_Progress.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.m_Progress.Location = new Point(12, 28);
            this.m_Progress.Name = "m_Progress";
            this.m_Progress.Size = new Size(497, 23);
            // 
            // m_Start
            // 
            this.m_Start.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.m_Start.Location = new Point(518, 28);
            this.m_Start.Name = "m_Start";
            this.m_Start.Size = new Size(75, 23);
            this.m_Start.Text = "Start";
            this.m_Start.Click += new EventHandler(this.m_Start_Click);
            // 
            // m_Stop
            // 
            this.m_Stop.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.m_Stop.Enabled = false;
            this.m_Stop.Location = new Point(599, 28);
            this.m_Stop.Name = "m_Stop";
            this.m_Stop.Size = new Size(75, 23);
            this.m_Stop.Text = "Stop";
            this.m_Stop.Click += new EventHandler(this.m_Stop_Click);
            // 
            // m_Close
            // 
            this.m_Close.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.m_Close.Location = new Point(680, 28);
            this.m_Close.Name = "m_Close";
            this.m_Close.Size = new Size(75, 23);
            this.m_Close.Text = "Close";
            this.m_Close.Click += new EventHandler(this.m_Close_Click);
            // 
            // m_Errors
            // 
            this.m_Errors.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.m_Errors.Location = new Point(12, 57);
            this.m_Errors.Multiline = true;
            this.m_Errors.Name = "m_Errors";
            this.m_Errors.ReadOnly = true;
            this.m_Errors.Size = new Size(743, 40);
            // 
            // m_RunPanel
            // 
            this.m_RunPanel.Controls.Add(this.m_Status);
            this.m_RunPanel.Controls.Add(this.m_Progress);
            this.m_RunPanel.Controls.Add(this.m_Start);
            this.m_RunPanel.Controls.Add(this.m_Stop);
            this.m_RunPanel.Controls.Add(this.m_Close);
            this.m_RunPanel.Controls.Add(this.m_Errors);
            this.m_RunPanel.Dock = DockStyle.Bottom;
            this.m_RunPanel.Name = "m_RunPanel";
            this.m_RunPanel.Size = new Size(760, 104);
            // 
            // DownloadDataForm: held in a tab of the manager
            // 
            this.ClientSize = new Size(760, 440);
            this.Controls.Add(this.m_Fields);
            this.Controls.Add(this.m_Settings);
            this.Controls.Add(this.m_Dates);
            this.Controls.Add(this.m_RunPanel);
            this.Controls.Add(this.m_Description);
            this.Dock = DockStyle.Fill;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "DownloadDataForm";
            this.TopLevel = false;
            this.m_RunPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
