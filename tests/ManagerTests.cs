/*
 * Checks the downloader manager window that the host's Tools menu and toolbar open, the list of
 * stored downloaders it shows, and the download views it opens in tabs. Store saves a downloader
 * with one CSV step whose symbol field is filled from a list, and registers a route on the
 * LocalServer for each of its symbols. Manager finds the one open manager, and View returns the
 * download view kept in the Tag of its selected tab. The constructor closes any manager still
 * open, so each test starts without one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QualaTra;
using QualaTra.DataManipulation;
using QualaTra.Structs;
using QualaTra.ValmeDex;
using Xunit;

namespace ValmeDex.Tests
{
    /// <summary>The start through the host's Tools menu and toolbar, and the manager window.</summary>
    [Collection("Host")]
    public class ManagerTests
    {
        /// <summary>
        /// The field initializer runs for each test instance, so the host is started before the
        /// constructor looks for a manager.
        /// </summary>
        private readonly AbPluginHost host = TestHost.Start();

        public ManagerTests()
        {
            DownloadItemsManager manager = Manager();
            if (manager != null)
                manager.Close();
        }

        [Fact]
        public void ToolsItemAndIconOpenOneManager()
        {
            Assert.NotNull(TestHost.Tools(Tr._(0x6c687aff)));
            Assert.NotNull(TestHost.Tools(Tr._(0x6c684679)));

            // The first click opens a visible manager.
            TestHost.Tools(Tr._(0x6c6866d9)).PerformClick();
            DownloadItemsManager first = Manager();
            Assert.True(first.Visible);
            // The toolbar icon is found by its text; clicking it while a manager is open is
            // expected to bring up the same instance.
            host.ToolBar.Items.Cast<ToolStripItem>().Single(i => i.Text == Tr._(0x6c684683)).PerformClick();
            Assert.Same(first, Manager());

            first.Close();
            TestHost.Tools(Tr._(0x6c6866d9)).PerformClick();
            // Once the first one is closed, the menu opens a new manager.
            Assert.NotSame(first, Manager());
            Assert.True(Manager().Visible);
        }

        [Fact]
        public void StoredDownloaderIsListedAndMarkedForAutoDownload()
        {
            DownloadItem item = Store(null, "LA1");
            ListItemsItemMeta meta = new ListItemsItemMeta();
            // These meta values show up in the list: the symbol count in column 3 and the keyed
            // value 3 in column 5.
            meta.SetItem("QuantityOfSymbols", 12);
            meta.SetItem(Tr._(0x6c6831b0), 3);
            meta.SetItem(Tr._(0x6c684100), DateTime.Today.AddDays(-5));
            PlugIn.DownloadItemList.SetMeta(item.GetListItem(), meta);

            PlugIn.ShowDownloaderForm();
            ListViewItem row = Dialogs.Find<ListView>(Manager(), "m_List").Items.Cast<ListViewItem>().Single(r => r.Text == item.Name);
            Assert.Equal(new[] { item.Description, "12" }, new[] { row.SubItems[2].Text, row.SubItems[3].Text });
            Assert.Equal("3", row.SubItems[5].Text);

            // Checking the row sets auto download; it is unchecked afterwards so later tests do
            // not inherit it.
            row.Checked = true;
            Assert.True(PlugIn.IsAutoDownload(item.GetListItem()));
            row.Checked = false;
        }

        [Fact]
        public void StartFromTheViewDownloadsAndEnds()
        {
            using (LocalServer server = new LocalServer())
            {
                DownloadItem item = Store(server, "VA1", "VB1");
                // The value is stored before the run so the last check can show that the run keeps
                // the downloader's settings.
                item.Settings.SendUpdatesEverySeconds = 90;
                PlugIn.DownloadItemList.SaveItem(item);
                PlugIn.OpenDownloader(item.GetListItem());
                DownloadDataForm view = View();
                Assert.True(Dialogs.Find<StartEndDate>(view, "m_Dates").Visible);

                Dialogs.Find<Button>(view, "m_Start").PerformClick();
                // The Start button comes back on when the run ends.
                Assert.True(TestHost.WaitFor(() => Dialogs.Find<Button>(view, "m_Start").Enabled));
                Assert.Equal("Download complete", Dialogs.Find<Label>(view, "m_Status").Text);
                // One request for each of the two symbols.
                Assert.Equal(2, server.Requests.Count);
                ListItemsItemMeta meta = PlugIn.DownloadItemList.GetMeta(item.GetListItem());
                Assert.Equal(2, meta.GetItem<int>("QuantityOfSymbols"));
                Assert.Equal(DateTime.Today, meta.GetItem<DateTime>("LastUsed").Date);
                Assert.Equal(90, PlugIn.DownloadItemList.GetItem(item.GetListItem()).Settings.SendUpdatesEverySeconds);

                Dialogs.Find<Button>(view, "m_Close").Select();
                Dialogs.Find<Button>(view, "m_Close").PerformClick();
                Assert.True(view.IsDisposed);
                // Closing the view removes its tab, leaving one.
                Assert.Equal(1, Dialogs.Find<TabControl>(Manager(), "m_Tabs").TabCount);
            }
        }

        [Fact]
        public void LastDownloadDateOfANeverRunDownloaderCanBeChosen()
        {
            DownloadItem item = Store(null, "ND1");
            PlugIn.OpenDownloader(item.GetListItem());
            // Turning on the last download date is expected to disable the end date picker.
            Dialogs.Find<CheckBox>(View(), "useLastDownloadDate").Checked = true;
            Assert.False(Dialogs.Find<DateTimePicker>(View(), "endDate").Enabled);
        }

        [Fact]
        public void StopEndsALongRun()
        {
            using (LocalServer server = new LocalServer())
            {
                // A hundred symbols make the run long enough to stop partway through.
                DownloadItem item = Store(server, Enumerable.Range(0, 100).Select(i => "S" + i).ToArray());
                PlugIn.OpenDownloader(item.GetListItem());
                DownloadDataForm view = View();
                Dialogs.Find<Button>(view, "m_Start").PerformClick();
                Assert.True(TestHost.WaitFor(() => server.Requests.Count > 0));

                Dialogs.Find<Button>(view, "m_Stop").PerformClick();
                Assert.True(TestHost.WaitFor(() => Dialogs.Find<Button>(view, "m_Start").Enabled));
                // Stop ended the run before every symbol was requested.
                Assert.True(server.Requests.Count < 100);
            }
        }

        [Fact]
        public void AStartAfterAnEditRunsTheStoredDownloaderAndKeepsIt()
        {
            using (LocalServer server = new LocalServer())
            {
                DownloadItem item = Store(server, "EA1");
                // StartDownloader opens the downloader's view and starts a run.
                PlugIn.StartDownloader(item.GetListItem());
                Assert.True(TestHost.WaitFor(() => server.Requests.Count == 1 && Dialogs.Find<Button>(View(), "m_Start").Enabled));

                DownloadItem edited = PlugIn.DownloadItemList.GetItem(item.GetListItem());
                server.Add("/q.csv?s=EB1&to=" + DateTime.Today.ToString("yyyyMMdd"), "2024-01-02,1.5\n");
                // The edited copy asks for EB1 in place of EA1, and the server was given a route
                // for EB1 first.
                edited.UrlSteps[0].UrlFields[0].Data = new List<FilterItem> { new FilterItemCustomList(true, new List<string> { "EB1" }) };
                PlugIn.DownloadItemList.UpdateItem(edited);
                PlugIn.StartDownloader(item.GetListItem());
                // The second start adds a second tab.
                Assert.Equal(2, Dialogs.Find<TabControl>(Manager(), "m_Tabs").TabCount);

                Assert.True(TestHost.WaitFor(() => server.Requests.Count == 2 && Dialogs.Find<Button>(View(), "m_Start").Enabled));
                // The second run requests EB1, so it used the edited copy from the list.
                Assert.StartsWith("/q.csv?s=EB1", server.Requests[1]);
                Assert.Equal(new[] { "EB1" }, PlugIn.DownloadItemList.GetItem(item.GetListItem()).UrlSteps[0].UrlFields[0].GetElements(null));
            }
        }

        [Fact]
        public void StartDownloaderCommandFindsTheDownloaderOfADatabaseAndOfAPeriod()
        {
            using (LocalServer server = new LocalServer())
            {
                DownloadItem byDatabase = Store(server, "HA1");
                DatabaseHeader header = new DatabaseHeader();
                header.AssociatedDownloadItem = byDatabase.Directory;
                // The command is given a header that names the downloader, and must open that
                // downloader's view.
                PluginCommands.Call(Tr._(0x6c6840b2), header);
                Assert.Equal(byDatabase.Directory, View().ListItem.Directory);

                DownloadItem byPeriod = Store(server, "PA1");
                DataFile.SetData(Tr._(0x6c685c4d), byPeriod.Directory, true);
                PluginCommands.Call(Tr._(0x6c6840b2), Tr._(0x6c6821cc));
                // The period setting is reset right after the call so later tests do not inherit
                // it.
                DataFile.SetData(Tr._(0x6c685c4d), null, true);
                Assert.Equal(byPeriod.Directory, View().ListItem.Directory);
                Assert.True(TestHost.WaitFor(() => server.Requests.Count == 2 && Dialogs.Find<Button>(View(), "m_Start").Enabled));

                // With no downloader set for the period, the one listed as intraday is taken.
                PlugInTests.SaveDownloader("Daily", server.Url, null, "-");
                PlugInTests.SaveDownloader("Intraday", server.Url, "1", "-");
                PluginCommands.Call(Tr._(0x6c6840b2), Tr._(0x6c6821cc));
                Assert.NotNull(PlugIn.DownloadItemList.GetItem(View().ListItem).UrlSteps[0].Settings.TimeFrame);
            }
        }

        /// <summary>
        /// Stores a downloader of a CSV of dates and closes for each symbol, up to today, that the
        /// server (when given) serves.
        /// </summary>
        private static DownloadItem Store(LocalServer server, params string[] symbols)
        {
            // The base URL is still well-formed when no server is given.
            string url = (server == null ? "http://127.0.0.1:9/" : server.Url) + "q.csv?s=";
            foreach (string symbol in symbols)
                if (server != null)
                    server.Add("/q.csv?s=" + symbol + "&to=" + DateTime.Today.ToString("yyyyMMdd"), "2024-01-02,1.5\n");
            DownloadItem item = new DownloadItem();
            item.Category = "Manager";
            item.Name = "D" + Guid.NewGuid().ToString("N");
            item.Description = "Closes of " + string.Join(" ", symbols);
            // For symbol VA1, the field "s" and the date give "/q.csv?s=VA1&to=" followed by the
            // date in yyyyMMdd form, which is the route added above.
            UrlStep step = new UrlStep(url + "&to={StartDate:yyyyMMdd}");
            step.ContentType = ContentType.CSV;
            step.Settings = new AsciiSettings();
            // Column 0 is read as the date and column 1 as the close, matching the
            // "2024-01-02,1.5" rows served.
            step.Settings.Columns.Add(new ColumnSettings("", "Date", "", DatabaseFieldType.DateTime, 0));
            step.Settings.Columns.Add(new ColumnSettings("", "Close", "", DatabaseFieldType.Float, 1));
            UrlParamInfo field = new UrlParamInfo("s", "", UrlParamInfoType.Symbol);
            field.Data = new List<FilterItem> { new FilterItemCustomList(true, new List<string>(symbols)) };
            step.UrlFields.Add(field);
            item.UrlSteps.Add(step);
            PlugIn.DownloadItemList.SaveItem(item);
            return item;
        }

        private static DownloadItemsManager Manager()
        {
            // Returns null when no manager is open; SingleOrDefault throws if two are open.
            return Application.OpenForms.OfType<DownloadItemsManager>().SingleOrDefault();
        }

        private static DownloadDataForm View()
        {
            // Each tab's Tag holds its download view.
            return (DownloadDataForm)Dialogs.Find<TabControl>(Manager(), "m_Tabs").SelectedTab.Tag;
        }
    }
}
