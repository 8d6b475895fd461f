using System;
using System.Drawing;
using System.Windows.Forms;
using QualaTra.Structs;

namespace QualaTra.ValmeDex
{
    /// <summary>
    /// The manager window: its first tab lists the stored downloaders, and each opened downloader
    /// gets a tab of its own holding its view (DownloadDataForm).
    /// </summary>
    public class DownloadItemsManager : Form
    {
        private TabControl m_Tabs;
        private TabPage m_ListPage;
        private ToolStrip m_ToolStrip;
        private ListView m_List;
        private ImageList m_Images;
        private bool m_Filling;

        public DownloadItemsManager()
        {
            InitializeComponent();
            FillList();
            PlugIn.DownloadItemList.UpdatedItem += new UpdatedItem(OnUpdatedItem);
        }

        public void ViewDownload(ListItemsItem item, bool start)
        {
            bool created;
            ViewDownload(item, start, out created);
        }

        /// <summary>
        /// Shows the item's view, opening a tab for it when there is none (created is then true),
        /// and starts its download when asked and not already running.
        /// </summary>
        public void ViewDownload(ListItemsItem item, bool start, out bool created)
        {
            created = false;
            TabPage page = GetPage(item);
            if (page == null)
            {
                DownloadItem downloadItem = PlugIn.DownloadItemList.GetItem(item);
                if (downloadItem == null)
                    return;
                page = new TabPage(item.Name);
                m_Tabs.TabPages.Add(page);
                SetView(page, item, downloadItem);
                created = true;
            }
            m_Tabs.SelectedTab = page;
            if (start)
                ((DownloadDataForm)page.Tag).StartDownload();
        }

        private static void SetView(TabPage page, ListItemsItem item, DownloadItem downloadItem)
        {
            page.Tag = new DownloadDataForm(item, downloadItem);
            page.Controls.Add((DownloadDataForm)page.Tag);
            ((DownloadDataForm)page.Tag).Show();
        }

        /// <summary>
        /// A stored downloader was saved (by the editor, a host command or the symbols menu): its
        /// open tab, unless it is running, takes the stored item, so that a start runs it as stored
        /// and its end saves no older copy over it.
        /// </summary>
        private void OnUpdatedItem(ListItemsItem item, ItemChange change)
        {
            TabPage page = GetPage(item);
            if (page == null || ((DownloadDataForm)page.Tag).IsRunning)
                return;
            DownloadItem downloadItem = PlugIn.DownloadItemList.GetItem(item);
            if (downloadItem == null)
                return;
            Control old = (Control)page.Tag;
            SetView(page, item, downloadItem);
            page.Controls.Remove(old);
            old.Dispose();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            PlugIn.DownloadItemList.UpdatedItem -= new UpdatedItem(OnUpdatedItem);
            base.OnFormClosed(e);
        }

        /// <summary>
        /// The item's view was closed: the list is shown again and the view's tab goes (in this
        /// order: the tab control fails when its selected tab is removed while it has the focus).
        /// </summary>
        public void SwitchView(ListItemsItem item)
        {
            m_Tabs.SelectedTab = m_ListPage;
            TabPage page = GetPage(item);
            if (page != null)
            {
                m_Tabs.TabPages.Remove(page);
                page.Dispose();
            }
        }

        private TabPage GetPage(ListItemsItem item)
        {
            foreach (TabPage page in m_Tabs.TabPages)
            {
                DownloadDataForm view = page.Tag as DownloadDataForm;
                if (view != null && string.Compare(view.ListItem.Directory, item.Directory, StringComparison.InvariantCultureIgnoreCase) == 0)
                    return page;
            }
            return null;
        }

        /// <summary>
        /// One row per stored downloader; the symbols count, last use and days overdue come from
        /// the item's meta, which a first run writes.
        /// </summary>
        private void FillList()
        {
            m_Filling = true;
            m_List.Items.Clear();
            foreach (ListItemsItem item in PlugIn.DownloadItemList.GetListItems())
            {
                ListViewItem row = new ListViewItem(item.Name, 0);
                row.Tag = item;
                row.Checked = PlugIn.IsAutoDownload(item);
                row.SubItems.Add(item.Category);
                row.SubItems.Add(item.Description);
                ListItemsItemMeta meta = PlugIn.DownloadItemList.GetMeta(item);
                if (meta != null)
                {
                    row.SubItems.Add(meta.GetItem<int>("QuantityOfSymbols").ToString());
                    row.SubItems.Add(meta.GetItem<DateTime>("LastUsed").ToString("g"));
                    row.SubItems.Add(PlugIn.GetNumberDaysSinceLastDownload(meta).ToString());
                }
                m_List.Items.Add(row);
            }
            m_Filling = false;
        }

        private ListItemsItem SelectedItem
        {
            get { return m_List.SelectedItems.Count > 0 ? (ListItemsItem)m_List.SelectedItems[0].Tag : null; }
        }

        /// <summary>
        /// Opens the downloader editor (it saves the item itself); the list is filled again after.
        /// </summary>
        private void EditDownloadItem(DownloadItem item)
        {
            using (UpdateDownloadItem frm = new UpdateDownloadItem(item)) frm.ShowDialog(this);
            FillList();
        }

        private void OnNew(object sender, EventArgs e)
        {
            EditDownloadItem(new DownloadItem());
        }

        private void OnEdit(object sender, EventArgs e)
        {
            if (SelectedItem != null)
                EditDownloadItem(PlugIn.DownloadItemList.GetItem(SelectedItem));
        }

        private void OnOpen(object sender, EventArgs e)
        {
            if (SelectedItem != null)
                ViewDownload(SelectedItem, false);
        }

        private void OnStart(object sender, EventArgs e)
        {
            if (SelectedItem != null)
                ViewDownload(SelectedItem, true);
        }

        private void m_List_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (m_Filling)
                return;
            if (e.Item.Checked)
                PlugIn.AddToAutoDownload((ListItemsItem)e.Item.Tag);
            else
                PlugIn.RemoveFromAutoDownload((ListItemsItem)e.Item.Tag);
        }

        private void m_Tabs_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_Tabs.SelectedTab == m_ListPage)
                FillList();
        }

        private void InitializeComponent()
        {
            this.m_Tabs = new TabControl();
            this.m_ListPage = new TabPage();
            this.m_ToolStrip = new ToolStrip();
            this.m_List = new ListView();
            this.m_Images = new ImageList();
            this.SuspendLayout();
            // 
            // m_ToolStrip
            // 
            this.m_ToolStrip.Name = "m_ToolStrip";
            this.m_ToolStrip.Items.Add(new ToolStripButton("New", null, new EventHandler(this.OnNew), "m_New"));
            this.m_ToolStrip.Items.Add(new ToolStripButton("Edit", null, new EventHandler(this.OnEdit), "m_Edit"));
            this.m_ToolStrip.Items.Add(new ToolStripButton("Open", null, new EventHandler(this.OnOpen), "m_Open"));
            this.m_ToolStrip.Items.Add(new ToolStripButton("Start", ValmeDexResources.Downloader, new EventHandler(this.OnStart), "m_Start"));
            this.m_ToolStrip.Items.Add(new ToolStripSeparator());
            this.m_ToolStrip.Items.Add(new ToolStripLabel("Checked downloaders are downloaded automatically"));
            // 
            // m_List
            // 
            this.m_Images.Images.Add(ValmeDexResources.Downloader);
            this.m_List.Name = "m_List";
            this.m_List.Dock = DockStyle.Fill;
            this.m_List.View = View.Details;
            this.m_List.CheckBoxes = true;
            this.m_List.FullRowSelect = true;
            this.m_List.MultiSelect = false;
            this.m_List.HideSelection = false;
            this.m_List.SmallImageList = this.m_Images;
            this.m_List.Columns.Add("Downloader", 170);
            this.m_List.Columns.Add("Category", 100);
            this.m_List.Columns.Add("Description", 220);
            this.m_List.Columns.Add("Symbols", 60);
            this.m_List.Columns.Add("Last used", 120);
            this.m_List.Columns.Add("Days overdue", 85);
            this.m_List.ItemChecked += new ItemCheckedEventHandler(this.m_List_ItemChecked);
            // 
            // m_ListPage
            // 
            this.m_ListPage.Text = "Downloaders";
            this.m_ListPage.Controls.Add(this.m_List);
            this.m_ListPage.Controls.Add(this.m_ToolStrip);
            // 
            // m_Tabs
            // 
            this.m_Tabs.Name = "m_Tabs";
            this.m_Tabs.Dock = DockStyle.Fill;
            this.m_Tabs.TabPages.Add(this.m_ListPage);
            this.m_Tabs.SelectedIndexChanged += new EventHandler(this.m_Tabs_SelectedIndexChanged);
            // 
            // DownloadItemsManager
            // 
            this.ClientSize = new Size(800, 500);
            this.Controls.Add(this.m_Tabs);
            this.Name = "DownloadItemsManager";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
