/*
 * These tests drive the CSV content-settings wizard against a local HTTP server by clicking its
 * buttons and reading its private controls, checking what it fetches, previews and writes back to
 * the step. The first test opens the wizard from the download-item editor's grid, and a Windows
 * Forms timer moves through the pages, because the cell click does not return until the wizard has
 * closed. The other tests build the wizard directly. Dialogs.When supplies answers to the dialogs
 * the wizard opens, and TestHost.WaitFor polls until the asynchronous fetches have finished.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QualaTra.DataManipulation;
using QualaTra.ValmeDex;
using QualaTra.ValmeDex.Settings;
using Grid = SourceGrid.Grid;
using Timer = System.Windows.Forms.Timer;
using Xunit;

namespace ValmeDex.Tests
{
    /// <summary>The content settings wizard of a step, driven through its own buttons.</summary>
    [Collection("Host")]
    public class WizardTests
    {
        /// <summary>
        /// Serves a header line and two data rows separated by semicolons, and adds a CSV step for
        /// that URL to the item. Because of the header line, the first test sets skip to 1 and
        /// expects 2 parsed rows.
        /// </summary>
        private static UrlStep CsvStep(LocalServer server, DownloadItem item)
        {
            server.Add("/prices.csv", "Date;Close\n2024-01-02;10.5\n2024-01-03;11\n");
            UrlStep step = new UrlStep(server.Url + "prices.csv");
            step.ContentType = ContentType.CSV;
            item.UrlSteps.Add(step);
            return step;
        }

        [Fact]
        public void EditorOpensTheWizardAndFinishWritesTheSettingsToTheStep()
        {
            TestHost.Start();
            DownloadItem item = new DownloadItem();
            using (LocalServer server = new LocalServer())
            using (UpdateDownloadItem editor = new UpdateDownloadItem(item))
            {
                UrlStep step = CsvStep(server, item);
                string preview = null;
                int page = 0, rows = 0;
                // Each 50 ms tick advances the wizard by at most one page, and does nothing while
                // the wizard or its enabled advance button is missing.
                Timer timer = new Timer();
                timer.Interval = 50;
                timer.Tick += (s, e) =>
                {
                    CSV_Settings wizard = (CSV_Settings)Application.OpenForms["CSV_Settings"];
                    // If there is no "Next >" button, the "Finish" button is used, so the same
                    // click advances through the pages and then completes the wizard.
                    Button next = wizard == null ? null : Dialogs.Button(wizard, "Next >") ?? Dialogs.Button(wizard, "Finish");
                    // On page 3 the tick also waits for buttonShowGrid to become visible, because
                    // its Tag holds the parser report that is read below.
                    if (next == null || !next.Enabled || page == 3 && !Internals.Field<Button>(wizard, "buttonShowGrid").Visible)
                        return;
                    // page counts the clicks already made, so 1 means the second page. The
                    // separator, the lines to skip and the time frame are set there, before the
                    // click that applies them.
                    if (page == 1)
                    {
                        CsvImport import = Internals.Field<CsvImport>(wizard, "csvImport");
                        Internals.Field<ComboBox>(import, "separator").SelectedItem = "Semicolon";
                        Internals.Field<NumericUpDown>(import, "skip").Text = "1";
                        Internals.Field<TextBox>(import, "timeFrame").Text = "5";
                    }
                    if (page == 2)
                        preview = ((ListView)Internals.Field<CsvOutput>(wizard, "csvOutput").Controls[0]).Items[1].SubItems[1].Text;
                    if (page == 3)
                    {
                        // Two rows means the header line was skipped and both data rows were
                        // parsed.
                        rows = ((PrimaryParserReport)Internals.Field<Button>(wizard, "buttonShowGrid").Tag).Rows.Count;
                        // The timer is stopped before the final click so that no tick runs against
                        // the closed wizard.
                        timer.Stop();
                    }
                    // page is incremented before the click, so after the final click it reads 4,
                    // which is the value asserted below.
                    page++;
                    next.PerformClick();
                };
                editor.Show();
                timer.Start();
                Grid grid = Internals.Field<Grid>(editor, "grdUrls");
                // This click opens the wizard and returns only after it closes, so the assertions
                // that follow see the finished settings.
                GridCells.Click(grid, 1, 4);
                Assert.Equal(4, page);
                Assert.Equal("10.5", preview);
                Assert.Equal(2, rows);
                Assert.Equal(ColumnSeparator.Semicolon, step.Settings.Separator);
                Assert.Equal(1, step.Settings.NbLinesToSkip);
                Assert.Equal("5", step.Settings.TimeFrame);
            }
        }

        [Fact]
        public void FailingUrlShowsOneErrorAndCancelCloses()
        {
            using (LocalServer server = new LocalServer())
            {
                DownloadItem item = new DownloadItem();
                // No route is registered for missing.csv, so the wizard's fetch fails.
                UrlStep step = new UrlStep(server.Url + "missing.csv");
                step.ContentType = ContentType.CSV;
                item.UrlSteps.Add(step);
                CSV_Settings wizard = new CSV_Settings(item, step);
                wizard.Show();
                Label status = Internals.Field<Label>(wizard, "labelStatus");
                // The status label is empty until the background fetch reports, so the test waits
                // for any text before comparing it.
                Assert.True(TestHost.WaitFor(() => status.Text != string.Empty));
                Assert.Equal("Error while fetching : " + server.Url + "missing.csv", status.Text);
                Assert.False(Dialogs.Button(wizard, "Next >").Enabled);
                Dialogs.Button(wizard, "Cancel").PerformClick();
                // Cancel must both dispose the form and leave DialogResult.Cancel.
                Assert.True(wizard.IsDisposed);
                Assert.Equal(DialogResult.Cancel, wizard.DialogResult);
            }
        }

        [Fact]
        public void ScriptPathIsPickedByTheUserAndCancelDownloadsNothing()
        {
            using (LocalServer server = new LocalServer())
            {
                // Only b.csv is served. The script's a.csv and the step's own URL are never
                // registered.
                server.Add("/b.csv", "b;2\n");
                DownloadItem item = new DownloadItem();
                UrlStep step = new UrlStep(server.Url + "step.csv");
                step.ContentType = ContentType.CSV;
                // The script builds two download paths, so the wizard asks the user to choose one.
                // The handler picks index 1, the b.csv path.
                step.ScriptText = "pathDownload.NewPath().AddURL('" + server.Url + "a.csv', ''); pathDownload.NewPath().AddURL('" + server.Url + "b.csv', '');";
                item.UrlSteps.Add(step);
                // The loop runs once confirming the choice and once cancelling it. The request log
                // checked at the end shows that only the confirmed round fetched anything.
                foreach (string button in new[] { "OK", "Cancel" })
                {
                    bool answered = false;
                    Dialogs.When(form => form is SelectURLSettings, form =>
                    {
                        answered = true;
                        ((ListBox)form.Controls[0].Controls[0]).SelectedIndex = 1;
                        Dialogs.Button(form, button).PerformClick();
                    });
                    using (CSV_Settings wizard = new CSV_Settings(item, step))
                    {
                        wizard.Show();
                        Button next = Dialogs.Button(wizard, "Next >");
                        Assert.True(TestHost.WaitFor(() => answered));
                        DateTime end = DateTime.Now.AddSeconds(1);
                        // With OK the wait ends when Next becomes enabled. With Cancel, Next stays
                        // disabled, so the wait ends about one second later.
                        TestHost.WaitFor(() => next.Enabled || button == "Cancel" && DateTime.Now > end);
                        Assert.Equal(button == "OK", next.Enabled);
                    }
                }
                // Exactly one request was made: the OK round's fetch of b.csv.
                Assert.Equal(new[] { "/b.csv" }, server.Requests.ToArray());
            }
        }

        [Fact]
        public void ScriptPathWithBrowserActionsIsFetchedThroughTheHiddenBrowser()
        {
            TestHost.Start();
            using (LocalServer server = new LocalServer())
            {
                server.Add("/page", "<html><body><a href='/prices.csv'>prices</a></body></html>");
                server.Add("/prices.csv", "2024-01-02,10\n");
                DownloadItem item = new DownloadItem();
                UrlStep step = new UrlStep(server.Url + "step.csv");
                step.ContentType = ContentType.CSV;
                // The script visits the page and follows the link whose text is "prices", so the
                // raw data must be the CSV behind that link.
                step.ScriptText = "var p = pathDownload.NewPath(); var actions = pathDownload.GetBrowserActions(p); actions.Visit('" + server.Url + "page'); actions.ClickLink('prices', true);";
                item.UrlSteps.Add(step);
                Dialogs.When(form => form is SelectURLSettings, form => Dialogs.Button(form, "OK").PerformClick());
                using (CSV_Settings wizard = new CSV_Settings(item, step))
                {
                    wizard.Show();
                    Button next = Dialogs.Button(wizard, "Next >");
                    Assert.True(TestHost.WaitFor(() => next.Enabled));
                    Assert.Equal("2024-01-02,10", Internals.Field<TextBox>(wizard, "textRawData").Lines[0]);
                }
            }
        }

        [Fact]
        public void RssStepWithoutColumnsGetsTheColumnsOfTheNamedDatabase()
        {
            using (LocalServer server = new LocalServer())
            {
                DownloadItem item = new DownloadItem();
                UrlStep step = new UrlStep(server.Url + "feed.xml");
                step.ContentType = ContentType.RSS;
                step.Settings = new AsciiSettings();
                // With no columns defined, the wizard asks for a database name through the
                // DatabaseName dialog.
                step.Settings.Columns = null;
                item.UrlSteps.Add(step);
                // A GUID in "N" format (32 hex digits, no hyphens) makes the database name unique
                // on every run.
                string name = "News" + Guid.NewGuid().ToString("N");
                Dialogs.When(form => form is DatabaseName, form =>
                {
                    Dialogs.Find<TextBox>(form, "_txtName").Text = name;
                    Dialogs.Button(form, "OK").PerformClick();
                });
                // The wizard is disposed straight after Show, so the columns checked below must
                // have been filled while it was being built or shown.
                using (CSV_Settings wizard = new CSV_Settings(item, step))
                    wizard.Show();
                // The six RSS fields, in this order, must each carry the name that was entered in
                // the dialog.
                Assert.Equal(new[] { "Title", "Link", "Date", "Entry", "Modified", "Issued" }, step.Settings.Columns.ConvertAll(c => c.FieldName));
                Assert.All(step.Settings.Columns, c => Assert.Equal(name, c.DatabaseName));
            }
        }
    }
}
