/*
 * Runs downloads whose step scripts drive a hidden browser against a LocalServer serving one page
 * with one link to a CSV. The first test goes through the plug-in's direct download and reads the
 * parsed rows from ParserClass.Imported. The second wires DownloadContentWorker's events itself,
 * to see that a link that cannot be found is reported and that the next step still runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QualaTra.DataManipulation;
using QualaTra.ValmeDex;
using Xunit;

namespace ValmeDex.Tests
{
    [Collection("Host")]
    public class HiddenBrowserTests
    {
        /// <summary>
        /// The page's only link text is "prices", so a ClickLink with any other text finds nothing.
        /// </summary>
        private const string Page = "<html><body><a href='/prices.csv'>prices</a></body></html>";

        /// <summary>A CSV step whose script gives its path the browser actions.</summary>
        private static UrlStep BrowserStep(string symbol, LocalServer server, string linkText)
        {
            UrlStep step = new UrlStep(server.Url + "page");
            step.ContentType = ContentType.CSV;
            step.Settings = new AsciiSettings();
            step.SymbolField = symbol;
            // The script visits the page and clicks the link with the given text; true is passed
            // as ClickLink's second argument.
            step.ScriptText = "var path = pathDownload.NewPath(); var actions = pathDownload.GetBrowserActions(path);"
                + " actions.Visit('" + server.Url + "page'); actions.ClickLink('" + linkText + "', true);";
            return step;
        }

        [Fact]
        public void StepScriptDownloadsTheClickedCsvThroughTheHiddenBrowser()
        {
            TestHost.Start();
            using (LocalServer server = new LocalServer())
            {
                server.Add("/page", Page);
                server.Add("/prices.csv", "2024-01-02,10\n2024-01-03,11\n");
                DownloadItem item = new DownloadItem { Category = "HiddenBrowser", Name = "Prices" };
                item.UrlSteps.Add(BrowserStep("HBQ1", server, "prices"));
                PlugIn.DownloadItemList.SaveItem(item);

                bool done = false;
                // Only the completion callback is given; it sets the flag that WaitFor polls.
                PlugIn.DownloadDataDirectly("HiddenBrowser", "Prices", null, true, state => done = true, null, null);

                Assert.True(TestHost.WaitFor(() => done));
                ImportedContent imported;
                // The list is locked while it is read because the download fills it from other
                // threads.
                lock (ParserClass.Imported)
                    imported = ParserClass.Imported.Single(c => c.Symbol == "HBQ1");
                // Rows[1] is the second CSV line split at its comma.
                Assert.Equal(new[] { "2024-01-03", "11" }, imported.Rows[1]);
                // The link is clicked once.
                lock (server.Requests)
                    Assert.Single(server.Requests, "/prices.csv");
            }
        }

        [Fact]
        public void MissingLinkTextReportsTheNavigationErrorAndTheRunGoesOn()
        {
            TestHost.Start();
            using (LocalServer server = new LocalServer())
            {
                server.Add("/page", Page);
                server.Add("/prices.csv", "2024-01-02,20\n");
                DownloadItem item = new DownloadItem();
                // "volumes" is not on the page, so this step fails and the "prices" step after it
                // must still run.
                item.UrlSteps.Add(BrowserStep("HBQ2", server, "volumes"));
                item.UrlSteps.Add(BrowserStep("HBQ3", server, "prices"));

                List<string> messages = new List<string>();
                Dictionary<string, string> contents = new Dictionary<string, string>();
                bool done = false;
                DownloadContentWorker worker = new DownloadContentWorker();
                worker.BrowsingPageInfo += (step, message, tag) => { lock (messages) messages.Add(step.SymbolField + ": " + message); };
                worker.BrowsingPageComplete += (step, content, url, ticker, date, progress, message, isLast, tag) => { lock (contents) contents[ticker] = content; };
                // Answering Continue makes the worker go on to the next step instead of ending the
                // run.
                worker.ErrorBrowsingPage += (step, message, url, tag, retry) => ErrorBrowsingResponse.Continue;
                // The wait ends whether the worker finishes or stops.
                worker.SendEnd += () => done = true;
                worker.Stopped += () => done = true;
                worker.Init(item, null);
                worker.Start(DownloadContentWorker.GetAllDownloadItems(item));

                Assert.True(TestHost.WaitFor(() => done));
                Assert.Contains("HBQ2: Navigation error", messages);
                // The failed step still reports completion, with empty content.
                Assert.Equal(string.Empty, contents["HBQ2"]);
                Assert.Equal("2024-01-02,20\n", contents["HBQ3"]);
            }
        }
    }
}
