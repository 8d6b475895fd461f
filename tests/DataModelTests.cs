/*
 * Checks how a downloader's URL fields expand into download lines, and how a downloader survives
 * cloning and storage. MakeItem builds one step whose three fields give 2 × 2 × 1 = 4
 * combinations. The tests count those lines and fetch them from a local server, collapse them to
 * one line with ExecuteURLOnce, or save a clone through PlugIn.DownloadItemList and read it back.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using QualaTra.Structs;
using QualaTra.ValmeDex;
using Xunit;

namespace ValmeDex.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection run one after another, so this class does not run in
    /// parallel with other "Host" tests that share the started host and its stored downloaders.
    /// </summary>
    [Collection("Host")]
    public class DataModelTests
    {
        /// <summary>A step "q?s=&c=&d=" with a symbol field (two symbols), a custom field (two values) and a one-day date field.</summary>
        private static DownloadItem MakeItem(string baseUrl)
        {
            UrlStep step = new UrlStep(baseUrl + "q?s=&c=&d=");
            UrlParamInfo symbol = new UrlParamInfo("s", string.Empty, UrlParamInfoType.Symbol);
            symbol.Data = new List<FilterItem> { new FilterItemCustomList(true, new List<string> { "DMA", "DMB" }) };
            UrlParamInfo custom = new UrlParamInfo("c", string.Empty, UrlParamInfoType.Custom);
            custom.Data = new List<string> { "x", "y" };
            UrlParamInfo date = new UrlParamInfo("d", string.Empty, UrlParamInfoType.Date);
            // Start and end are the same day, so the date field yields the single name 20240105.
            date.Data = new CreateDatesSettings { StartDate = new DateTime(2024, 1, 5), EndDate = new DateTime(2024, 1, 5), Format = "YYYYMMDD" };
            step.UrlFields.AddRange(new[] { symbol, custom, date });
            DownloadItem item = new DownloadItem();
            item.Category = "DataModelTests";
            // A fresh GUID in the name keeps each call's item apart in the shared store.
            item.Name = "Expand" + Guid.NewGuid().ToString("N");
            item.UrlSteps.Add(step);
            return item;
        }

        [Fact]
        public void EachCombinationOfFieldValuesIsOneRequest()
        {
            using (LocalServer server = new LocalServer())
            {
                DownloadItem item = MakeItem(server.Url);
                // With four threads the requests can reach the server in any order, which is why
                // they are sorted before comparing.
                item.Settings.DefaultNbThreads = 4;
                Assert.Equal(4, DownloadContentWorker.GetAllDownloadItems(item).Count);

                ManualResetEvent done = new ManualResetEvent(false);
                // The end callback sets the event, and the test then allows 20 seconds for the
                // whole run.
                new DownloadViewPleaseWait(null, item, state => done.Set(), null).StartDownload();
                Assert.True(done.WaitOne(20000));

                // Every symbol is paired with every custom value, and each pair carries the one
                // date.
                string[] expected = { "/q?s=DMA&c=x&d=20240105", "/q?s=DMA&c=y&d=20240105", "/q?s=DMB&c=x&d=20240105", "/q?s=DMB&c=y&d=20240105" };
                List<string> requests = new List<string>(server.Requests);
                requests.Sort(StringComparer.Ordinal);
                Assert.Equal(expected, requests);
            }
        }

        [Fact]
        public void ExecuteURLOnceGivesOneLineWithTheFirstValues()
        {
            DownloadItem item = MakeItem("http://127.0.0.1/");
            // With ExecuteURLOnce only one line is made, holding the first value of each field:
            // DMA, x and the date.
            item.UrlSteps[0].ExecuteURLOnce = true;

            LineItemDownload line = Assert.Single(DownloadContentWorker.GetAllDownloadItems(item));
            Assert.Equal(new[] { "DMA", "x", "20240105" }, line.Values);
        }

        [Fact]
        public void ClonedItemIsStoredAndReadBackWhole()
        {
            TestHost.Start();
            DownloadItem item = MakeItem("http://127.0.0.1/");
            item.Settings.DefaultNbThreads = 3;
            item.UrlSteps[0].ScriptText = "pathDownload.NewPath();";
            DownloadItem clone = (DownloadItem)General.GetClone(item);
            Assert.NotNull(clone.ScriptLock);

            // The clone is saved and then read back under the original's category and name, which
            // it shares.
            PlugIn.DownloadItemList.SaveItem(clone);
            DownloadItem back = PlugIn.DownloadItemList.GetItem(item.Category, item.Name);

            Assert.Equal(3, back.Settings.DefaultNbThreads);
            UrlStep step = Assert.Single(back.UrlSteps);
            Assert.Equal("pathDownload.NewPath();", step.ScriptText);
            // Reading back parses the step's script again, so more than its text is kept.
            Assert.True(step.URLScriptCompiled.IsParsed());
            Assert.Equal(new[] { "s", "c", "d" }, step.UrlFields.ConvertAll(f => f.Field));
            // GetElements turns the stored field data back into values: the symbol list gives both
            // symbols, and the one-day date setting gives one formatted date.
            Assert.Equal(new[] { "DMA", "DMB" }, step.UrlFields[0].GetElements(step));
            Assert.Equal(new[] { "20240105" }, step.UrlFields[2].GetElements(step));
        }
    }
}
