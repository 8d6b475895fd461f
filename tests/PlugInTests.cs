/*
 * Runs plug-in entry points on the shared test host against a LocalServer and judges each one by
 * the paths the server recorded. SaveDownloader stores a CSV downloader whose one step asks the
 * server for q?s= plus a symbol. Every test builds its names and symbols from the class's Run
 * suffix, so saved items and requests from other runs or tests don't match. Tests that change a
 * stored setting or the auto-download list put it back in a finally block, since the host and its
 * app folder serve the whole collection.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using QualaTra;
using QualaTra.DataManipulation;
using QualaTra.Structs;
using QualaTra.ValmeDex;
using Xunit;

namespace ValmeDex.Tests
{
    [Collection("Host")]
    public class PlugInTests
    {
        /// <summary>
        /// Six uppercase hex characters, fixed for the class and appended to item names and
        /// symbols. The server records every path, so the suffix keeps one test's requests apart
        /// from another's.
        /// </summary>
        private static readonly string Run = Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();

        /// <summary>A downloader of quotes by symbol ("q?s=SYMBOL"), daily or, with a time frame, intraday.</summary>
        internal static DownloadItem SaveDownloader(string name, string url, string timeFrame, string storedSymbol)
        {
            DownloadItem item = new DownloadItem();
            item.Category = "PlugInTests";
            item.Name = name + Run;
            UrlStep step = new UrlStep(url + "q?s=X");
            // The s field has the type Symbol, and the tests find each download as a request for
            // /q?s= followed by the symbol used.
            UrlParamInfo symbol = new UrlParamInfo("s", string.Empty, UrlParamInfoType.Symbol);
            // The field's list holds storedSymbol alone. Tests pass "-" where the symbol comes
            // from a chart, the menu or a script call. They pass a real symbol where the
            // downloader fetches on its own, as in the shortcut and auto-download tests.
            symbol.Data = new List<FilterItem>(new FilterItem[] { new FilterItemCustomList(true, new List<string>(new string[] { storedSymbol })) });
            step.UrlFields.Add(symbol);
            step.ContentType = ContentType.CSV;
            step.Settings = new AsciiSettings();
            // A null time frame gives a downloader listed as "Historical" in the symbols menu; "1"
            // gives one listed as "Intraday".
            step.Settings.TimeFrame = timeFrame;
            // Column 0 is read as a yyyy-MM-dd date and column 1 as the close, matching answers
            // such as "2024-01-02,10".
            step.Settings.Columns.Add(new ColumnSettings("help://quotes", "Date", "yyyy-MM-dd", DatabaseFieldType.DateTime, 0));
            step.Settings.Columns.Add(new ColumnSettings("help://quotes", "Close", string.Empty, DatabaseFieldType.Float, 1));
            item.UrlSteps.Add(step);
            PlugIn.DownloadItemList.SaveItem(item);
            return item;
        }

        /// <summary>
        /// Asks the plug-in for the symbols menu for these symbols and casts the answer to its item
        /// list; tests pick entries by the downloader-name prefix of their text.
        /// </summary>
        private static List<ToolStripItem> SymbolsMenu(params string[] symbols)
        {
            return (List<ToolStripItem>)PluginCommands.Call(Tr._(0x6c684170), new List<string>(symbols), false, null, null);
        }

        [Fact]
        public void CheckedToolsItemDownloadsTheSelectedChartSymbol()
        {
            AbPluginHost host = TestHost.Start();
            using (LocalServer server = new LocalServer())
            {
                DownloadItem daily = SaveDownloader("Daily", server.Url, null, "-");
                // No setting names it: the intraday chart takes the downloader listed as intraday.
                DownloadItem intraday = SaveDownloader("Intraday", server.Url, "1", "-");
                Assert.Contains(SymbolsMenu("ACI" + Run), i => i.Text.StartsWith(intraday.Name + " - Intraday"));
                // The old value is kept so the finally block can restore it; the setting is then
                // pointed at the daily downloader's folder.
                string before = DataFile.GetData(Tr._(0x6c685c4d), true);
                DataFile.SetData(Tr._(0x6c685c4d), daily.Directory, true);
                string symbol = "ACD" + Run;
                // The first chart, added with true, is served by the downloader in the setting;
                // the second, added with false, is expected to use the intraday downloader.
                long chart = host.AddChart(symbol, true);
                long intradayChart = host.AddChart("ACI" + Run, false);
                ToolStripMenuItem check = TestHost.Tools(Tr._(0x6c684679));
                // Registered before the click, so a message box shown by the click is closed from
                // a timer.
                Dialogs.CloseMessageBox();
                // Clicked once here and once more in finally, which undoes it for later tests.
                check.PerformClick();
                try
                {
                    // Selecting the chart while the item is on starts its download; the chart's
                    // Updates counter shows when data arrived.
                    host.SelectChart(chart);

                    Assert.True(TestHost.WaitFor(() => host.Charts[chart].Updates > 0));
                    Assert.Contains("/q?s=" + symbol, server.Requests);
                    lock (host.Charts[chart].Texts)
                    {
                        Assert.Contains(host.Charts[chart].Texts, t => t.Contains(symbol));
                        // One text must end with the daily downloader's folder, showing that the
                        // downloader named in the setting was used.
                        Assert.Contains(host.Charts[chart].Texts, t => t.EndsWith(daily.Directory));
                    }

                    host.SelectChart(intradayChart);
                    Assert.True(TestHost.WaitFor(() => host.Charts[intradayChart].Updates > 0));
                    Assert.Contains("/q?s=ACI" + Run, server.Requests);
                }
                finally
                {
                    check.PerformClick();
                    DataFile.SetData(Tr._(0x6c685c4d), before, true);
                }
            }
        }

        [Fact]
        public void ViewCommandDownloadsTheSelectedIntradayChart()
        {
            AbPluginHost host = TestHost.Start();
            using (LocalServer server = new LocalServer())
            {
                DownloadItem intraday = SaveDownloader("Intraday", server.Url, "1", "-");
                string before = DataFile.GetData(Tr._(0x6c685bb8), true);
                DataFile.SetData(Tr._(0x6c685bb8), intraday.Directory, true);
                string symbol = "VCI" + Run;
                // The command acts on SelectedChartId, so the new chart is made the selected one
                // before the call.
                host.SelectedChartId = host.AddChart(symbol, false);
                bool done = false;
                try
                {
                    // The WaitCallback runs when the download ends.
                    PluginCommands.Call(Tr._(0x6c683f58), new WaitCallback(s => done = true));

                    Assert.True(TestHost.WaitFor(() => done));
                    Assert.Contains("/q?s=" + symbol, server.Requests);
                }
                finally
                {
                    DataFile.SetData(Tr._(0x6c685bb8), before, true);
                }
            }
        }

        [Fact]
        public void SymbolsMenuDownloadsBothSymbolsOnEachClick()
        {
            AbPluginHost host = TestHost.Start();
            using (LocalServer server = new LocalServer())
            {
                DownloadItem item = SaveDownloader("Menu", server.Url, null, "-");
                ToolStripItem entry = SymbolsMenu("SMA" + Run, "SMB" + Run).Find(i => i.Text.StartsWith(item.Name + " - Historical"));

                // Two rounds check that a second click repeats the work: after click n there are n
                // SMB charts and exactly n requests per symbol.
                for (int click = 1; click <= 2; click++)
                {
                    entry.PerformClick();

                    // The request counts are compared as exact numbers once the charts appear, so
                    // a doubled request would fail.
                    Assert.True(TestHost.WaitFor(() => Array.FindAll(host.GetAllChartsIds(), id => host.GetChartSymbol(id) == "SMB" + Run).Length == click));
                    Assert.Equal(click, server.Requests.FindAll(r => r == "/q?s=SMA" + Run).Count);
                    Assert.Equal(click, server.Requests.FindAll(r => r == "/q?s=SMB" + Run).Count);
                }
            }
        }

        [Fact]
        public void DownloaderShortcutShowsItsInformationAndRunsItsMenu()
        {
            TestHost.Start();
            using (LocalServer server = new LocalServer())
            {
                DownloadItem item = SaveDownloader("Shortcut", server.Url, null, "SCA" + Run);
                IDDElement type = WidgetManagement.ShortCuts.Find(s => s.GetTypeName() == "DownloaderShortcut");
                // Creating the shortcut shows a "Load" window modally, so this answer is
                // registered first; it selects the item's folder in the list and accepts.
                Dialogs.When(f => f.Text == "Load", f =>
                {
                    ListBox list = (ListBox)f.Controls[0];
                    list.SelectedIndex = list.Items.IndexOf(item.Directory);
                    f.AcceptButton.PerformClick();
                });
                ShortCutWidget widget = (ShortCutWidget)type.OnCreateShortCut(false);
                ListItemsItemMeta meta = new ListItemsItemMeta();
                // One symbol and a last use of now give the information text asserted below.
                meta.SetItem("QuantityOfSymbols", 1);
                meta.SetItem("LastUsed", DateTime.Now);
                PlugIn.DownloadItemList.SetMeta(item.GetListItem(), meta);

                Assert.Equal("#symbols: 1, Last used: Today", type.OnRequestInformation(widget));

                List<MenuItemWidget> menu = type.OnRequestMenuItems(widget);
                // The first menu entry opens the downloads manager; the third runs the downloader,
                // which asks for its stored symbol.
                menu[0].Click(widget, EventArgs.Empty);
                Assert.Contains(Dialogs.OpenForms(), f => f is DownloadItemsManager);
                menu[2].Click(widget, EventArgs.Empty);
                Assert.True(TestHost.WaitFor(() => server.Requests.Contains("/q?s=SCA" + Run)));
            }
        }

        [Fact]
        public void MarkedDownloadersRunAfterTheAccountLoads()
        {
            TestHost.Start();
            using (LocalServer server = new LocalServer())
            {
                DownloadItem item = SaveDownloader("Auto", server.Url, null, "AUA" + Run);
                // Marks the item for download after an account loads; finally removes the mark so
                // later account loads in the collection don't run it.
                PlugIn.AddToAutoDownload(item.GetListItem());
                try
                {
                    PlugIn.Instance.LoadingAccountCompleted("test");
                    PlugIn.Instance.AfterChangingAccount("test");

                    // The auto-download may take longer than the default wait, so this wait allows
                    // 45 seconds.
                    Assert.True(TestHost.WaitFor(() => server.Requests.Contains("/q?s=AUA" + Run), 45));
                    // Asked once the rebuilt menu has indexed the downloaders: the menu reads its
                    // index while a rebuild still fills it from a pool thread.
                    Assert.True(TestHost.WaitFor(() => SymbolsMenu("AUB").Exists(i => i.Text.StartsWith(item.Name))));
                }
                finally
                {
                    PlugIn.RemoveFromAutoDownload(item.GetListItem());
                }
            }
        }

        [Fact]
        public void ScriptDownloaderDownloadsASymbol()
        {
            TestHost.Start();
            using (LocalServer server = new LocalServer())
            {
                DownloadItem item = SaveDownloader("Script", server.Url, null, "-");

                // The request for the QSA symbol shows the symbol given here is the one
                // downloaded, not the stored "-".
                QSDownloader.DownloadSymbols(item.Category, item.Name, new string[] { "QSA" + Run });

                Assert.True(TestHost.WaitFor(() => server.Requests.Contains("/q?s=QSA" + Run)));
            }
        }
    }
}
