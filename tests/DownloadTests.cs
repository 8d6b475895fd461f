/*
 * Runs downloaders end to end against a LocalServer. Store saves a downloader whose steps take the
 * symbol as "s", PluginCommands.Call starts it through commands looked up with Tr._, and the rows
 * the parser imports are read back per symbol from ParserClass.Imported. Each test waits on an end
 * callback, a ManualResetEvent or TestHost.WaitFor, then compares request paths, HTTP methods and
 * imported rows. The tests cover field values passed in the call, a symbol the server has no page
 * for, ZIP, RSS and Excel content, script-built URL paths and a step whose script fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
    public class DownloadTests
    {
        /// <summary>
        /// The command name is looked up once and shared by most tests in this class.
        /// </summary>
        private static readonly string DownloadDataDirectly = Tr._(0x6c6841cf);

        /// <summary>Stores a downloader whose steps take the symbol as "s" and are read as CSV.</summary>
        private static DownloadItem Store(params UrlStep[] steps)
        {
            // The host is started before the plugin's downloader list is used to store the item.
            TestHost.Start();
            DownloadItem item = new DownloadItem();
            item.Category = "DownloadTests";
            item.Name = Guid.NewGuid().ToString("N");
            item.Description = "Prices by symbol";
            foreach (UrlStep step in steps)
            {
                UrlParamInfo symbol = new UrlParamInfo("s", string.Empty, UrlParamInfoType.Symbol);
                // An empty filter list leaves the symbols to the ones each call passes in.
                symbol.Data = new List<FilterItem>();
                step.UrlFields.Add(symbol);
                // Only steps left without a content type become CSV, so steps built as ZIP, RSS or
                // EXCEL keep their own type.
                if (step.ContentType == ContentType.Nothing)
                    step.ContentType = ContentType.CSV;
                step.Settings = new AsciiSettings();
                item.UrlSteps.Add(step);
            }
            // The item is saved before it is returned, so a test that changes it afterwards must
            // save it again, as the custom-field test does.
            PlugIn.DownloadItemList.SaveItem(item);
            return item;
        }

        private static List<string> ImportedRows(string symbol)
        {
            // The shared list is read under a lock on itself. Each row's cells are joined with
            // commas, so a date cell and a price cell come back as "2024-01-02,10".
            lock (ParserClass.Imported)
                return ParserClass.Imported.Where(c => c.Symbol == symbol).SelectMany(c => c.Rows).Select(r => string.Join(",", r)).ToList();
        }

        [Fact]
        public void DownloadDataDirectlyImportsEachSymbolAndClosesThePleaseWait()
        {
            using (LocalServer server = new LocalServer())
            {
                server.Add("/p?s=DDA", "2024-01-02,10");
                server.Add("/p?s=DDB", "2024-01-02,20");
                DownloadItem item = Store(new UrlStep(server.Url + "p?s="));
                int completed = 0;

                // Both symbols run in one call, and the end callback counts how often it fires.
                PluginCommands.Call(DownloadDataDirectly, item.Category, item.Name, new[] { "DDA", "DDB" }, false, new WaitCallback(s => Interlocked.Increment(ref completed)), null, null);

                // The wait ends only when the callback has fired and no PleaseWait form is still
                // open.
                Assert.True(TestHost.WaitFor(() => completed == 1 && !Application.OpenForms.OfType<PleaseWait>().Any()));
                Assert.Equal(new[] { "2024-01-02,10" }, ImportedRows("DDA"));
                Assert.Equal(new[] { "2024-01-02,20" }, ImportedRows("DDB"));
                // Each symbol is fetched with a single GET.
                Assert.Equal(new[] { "GET", "GET" }, server.Methods);
                // The pause gives a second end callback time to show up, and the count must still
                // be one.
                Thread.Sleep(500);
                Assert.Equal(1, completed);
            }
        }

        [Fact]
        public void FieldsGivenToDownloadDataDirectlySetCustomValuesAndOtherFields()
        {
            using (LocalServer server = new LocalServer())
            {
                DownloadItem item = Store(new UrlStep(server.Url + "p?s=&k=&t="));
                // The "k" and "t" fields are added after Store, so the item is saved again before
                // the call reads it.
                item.UrlSteps[0].UrlFields.Add(new UrlParamInfo("k", string.Empty, UrlParamInfoType.Custom));
                item.UrlSteps[0].UrlFields.Add(new UrlParamInfo("t", string.Empty, UrlParamInfoType.Nothing));
                PlugIn.DownloadItemList.SaveItem(item);
                ManualResetEvent done = new ManualResetEvent(false);

                // "k=u|v" gives the custom field two values and "t=z" fills the plain field, so
                // one symbol makes two requests.
                PluginCommands.Call(DownloadDataDirectly, item.Category, item.Name, new[] { "FDA" }, true, new WaitCallback(s => done.Set()), null, new[] { "k=u|v", "t=z" });

                Assert.True(done.WaitOne(20000));
                // The requests are compared in order here, without sorting.
                Assert.Equal(new[] { "/p?s=FDA&k=u&t=z", "/p?s=FDA&k=v&t=z" }, server.Requests);
            }
        }

        [Fact]
        public void SymbolAnswered404IsReportedAndTheRunEnds()
        {
            using (LocalServer server = new LocalServer())
            {
                // Only NFA is given a page, so NFB is requested but gets none.
                server.Add("/p?s=NFA", "2024-01-02,10");
                DownloadItem item = Store(new UrlStep(server.Url + "p?s="));
                ManualResetEvent done = new ManualResetEvent(false);

                // The call returns the running DownloadViewPleaseWait, whose worker records the
                // symbols that failed.
                DownloadViewPleaseWait run = (DownloadViewPleaseWait)PluginCommands.Call(DownloadDataDirectly, item.Category, item.Name, new[] { "NFA", "NFB" }, true, new WaitCallback(s => done.Set()), null, null);

                Assert.True(done.WaitOne(20000));
                // NFB alone is listed as failed, while NFA's row is still imported.
                Assert.Equal(new[] { "NFB" }, run.Worker.ErrorSymbols);
                Assert.Single(ImportedRows("NFA"));
            }
        }

        /// <summary>
        /// The arguments alternate entry name and entry text. An odd count reads past the end at i
        /// + 1 and throws.
        /// </summary>
        private static byte[] Zip(params string[] namesAndTexts)
        {
            MemoryStream zip = new MemoryStream();
            using (Ionic.Zip.ZipFile file = new Ionic.Zip.ZipFile())
            {
                for (int i = 0; i < namesAndTexts.Length; i += 2)
                    file.AddEntry(namesAndTexts[i], namesAndTexts[i + 1]);
                file.Save(zip);
            }
            // ToArray copies the whole stream, whatever its position after Save.
            return zip.ToArray();
        }

        [Fact]
        public void ZipRssAndExcelContentsAreImported()
        {
            using (LocalServer server = new LocalServer())
            {
                server.Pages["/z?s=ZRA"] = Zip("ZRA.csv", "2024-01-03,30");
                server.Add("/r?s=ZRA", "<rss><channel><title>News</title><item><title>Up</title><pubDate>Tue, 02 Jan 2024 15:04:05 GMT</pubDate><link>http://127.0.0.1/n</link></item></channel></rss>");
                // ns holds the SpreadsheetML and relationships namespaces that both the workbook
                // and the sheet parts need.
                const string ns = "xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"";
                // A minimal workbook: one sheet S whose first row has the inline text 2024-01-04
                // in A1 and the number 40 in B1.
                byte[] xlsx = Zip(
                    "xl/workbook.xml", "<workbook " + ns + "><sheets><sheet name=\"S\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>",
                    "xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>",
                    "xl/worksheets/sheet1.xml", "<worksheet " + ns + "><sheetData><row r=\"1\"><c r=\"A1\" t=\"inlineStr\"><is><t>2024-01-04</t></is></c><c r=\"B1\"><v>40</v></c></row></sheetData></worksheet>");
                server.Pages["/x?s=ZRA"] = xlsx;
                // The same xlsx bytes are also served to the CSV_EXCEL step, under an Excel MIME
                // type.
                server.Pages["/c?s=ZRA"] = xlsx;
                server.Types["/c?s=ZRA"] = "application/vnd.ms-excel";
                // Four steps, one per content type, all fetched for the symbol ZRA.
                DownloadItem item = Store(new UrlStep(server.Url + "z?s=") { ContentType = ContentType.ZIP }, new UrlStep(server.Url + "r?s=") { ContentType = ContentType.RSS }, new UrlStep(server.Url + "x?s=") { ContentType = ContentType.EXCEL }, new UrlStep(server.Url + "c?s=") { ContentType = ContentType.CSV_EXCEL });
                ManualResetEvent done = new ManualResetEvent(false);

                PluginCommands.Call(DownloadDataDirectly, item.Category, item.Name, new[] { "ZRA" }, true, new WaitCallback(s => done.Set()), null, null);

                Assert.True(done.WaitOne(20000));
                // The rows come one per step, in step order. First the zipped CSV row, then the
                // RSS item with its date written as 2024/1/2 15:4:5 and two empty cells before the
                // link, then the sheet row twice.
                Assert.Equal(new[] { "2024-01-03,30", "2024/1/2 15:4:5,Up,,,http://127.0.0.1/n", "2024-01-04,40", "2024-01-04,40" }, ImportedRows("ZRA"));
            }
        }

        [Fact]
        public void UnknownDownloaderGivesNull()
        {
            TestHost.Start();
            // A downloader name that is not in the store makes the call return null.
            Assert.Null(PluginCommands.Call(DownloadDataDirectly, "DownloadTests", "no such downloader", new[] { "X" }, true, null, null, null));
        }

        [Fact]
        public void DownloadSymbolsCommandUsesTheDatabasesBySymbolDownloader()
        {
            using (LocalServer server = new LocalServer())
            {
                server.Add("/p?s=DSA", "2024-01-04,40");
                DownloadItem item = Store(new UrlStep(server.Url + "p?s="));
                DatabaseHeader header = DatabaseHeader.CreateDatabaseHeader("Prices", 0);
                // The header points at the stored downloader by its Directory, so the command is
                // given the header and the symbols rather than a downloader name.
                header.AssociatedDownloadItemBySymbol = item.Directory;
                int completed = 0;

                PluginCommands.Call(Tr._(0x6c6840ae), header, new List<string> { "DSA" }, new WaitCallback(s => Interlocked.Increment(ref completed)), null);

                Assert.True(TestHost.WaitFor(() => completed == 1));
                Assert.Equal(new[] { "2024-01-04,40" }, ImportedRows("DSA"));
            }
        }

        [Fact]
        public void UpdateDownloaderSetsDatesAndSymbolsAndDescriptionIsRead()
        {
            DownloadItem item = Store(new UrlStep("http://127.0.0.1/p?s="));
            Dictionary<string, object> fields = new Dictionary<string, object>();
            // The three values are a date, a flag and a symbol filter, and the assertions find
            // them in Settings.StartDate, Settings.IsToday and the expanded ticker lines.
            fields[Tr._(0x6c683805)] = new DateTime(2024, 2, 1);
            fields[Tr._(0x6c68382d)] = false;
            fields[Tr._(0x6c683842)] = new List<FilterItem> { new FilterItemCustomList(true, new List<string> { "UDA", "UDB" }) };

            // The first command returns the updated item. The second fills the listed entry's
            // Description from the stored item, which holds the text Store set.
            DownloadItem updated = (DownloadItem)PluginCommands.Call(Tr._(0x6c6841f0), item, fields);
            ListItemsItem listed = new ListItemsItem(item.Category, item.Name, null);
            PluginCommands.Call(Tr._(0x6c683f8d), listed);

            Assert.Equal(new DateTime(2024, 2, 1), updated.Settings.StartDate);
            Assert.False(updated.Settings.IsToday);
            Assert.Equal(new[] { "UDA", "UDB" }, DownloadContentWorker.GetAllDownloadItems(updated).Select(l => l.TickerName));
            Assert.Equal("Prices by symbol", listed.Description);
        }

        [Fact]
        public void ScriptPathsAreFetchedAndTheLastUrlIsImported()
        {
            using (LocalServer server = new LocalServer())
            {
                foreach (string symbol in new[] { "SPA", "SPB" })
                {
                    server.Add("/a?s=" + symbol, "login");
                    server.Add("/b?s=" + symbol, "2024-01-05," + symbol);
                }
                UrlStep step = new UrlStep(server.Url + "p?s=");
                // The script builds a path of two URLs per symbol, so the step's own "p?s="
                // address is never requested. Only the last URL's content is imported, not the
                // "login" page.
                step.ScriptText = "var element = HTMLElement1;\nvar p = pathDownload.NewPath();\np.AddURL('a?s=' + pathDownload.Symbol, 'Login');\np.AddURL('b?s=' + pathDownload.Symbol, 'Prices');";
                DownloadItem item = Store(step);
                ManualResetEvent done = new ManualResetEvent(false);

                PluginCommands.Call(DownloadDataDirectly, item.Category, item.Name, new[] { "SPA", "SPB" }, true, new WaitCallback(s => done.Set()), null, null);

                Assert.True(done.WaitOne(20000));
                // Each symbol fetches "a" then "b", and SPA finishes before SPB starts.
                Assert.Equal(new[] { "/a?s=SPA", "/b?s=SPA", "/a?s=SPB", "/b?s=SPB" }, server.Requests);
                Assert.Equal(new[] { "2024-01-05,SPA" }, ImportedRows("SPA"));
                Assert.Equal(new[] { "2024-01-05,SPB" }, ImportedRows("SPB"));
            }
        }

        [Fact]
        public void ScriptErrorMarksItsLineAndOtherLinesDownload()
        {
            using (LocalServer server = new LocalServer())
            {
                server.Add("/ok.csv", "2024-01-06,60");
                UrlStep bad = new UrlStep(server.Url + "e?s=");
                // "var p = ;" does not parse, so the line for this step fails.
                bad.ScriptText = "var p = ;";
                DownloadItem item = Store(bad);
                // The failing step takes SEA from its own filter, because this test drives the
                // worker directly and passes no symbols.
                item.UrlSteps[0].UrlFields[0].Data = new List<FilterItem> { new FilterItemCustomList(true, new List<string> { "SEA" }) };
                item.UrlSteps.Add(new UrlStep(server.Url + "ok.csv"));
                // A date pattern that cannot be formatted fails its line outside the download.
                item.UrlSteps.Add(new UrlStep(server.Url + "d?from={StartDate:%}"));
                // The lines are built before Init and handed to Start, and the test waits on
                // SendEnd.
                List<LineItemDownload> lines = DownloadContentWorker.GetAllDownloadItems(item);
                DownloadContentWorker worker = new DownloadContentWorker();
                ManualResetEvent done = new ManualResetEvent(false);
                worker.SendEnd += () => done.Set();
                worker.Init(item, null);

                worker.Start(lines);

                Assert.True(done.WaitOne(20000));
                // The bad line's Error begins "Error in formula", and of the three steps only
                // /ok.csv reaches the server.
                Assert.StartsWith("Error in formula", lines[0].Error);
                Assert.Equal(new[] { "/ok.csv" }, server.Requests);
            }
        }
    }
}
