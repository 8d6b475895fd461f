/*
 * Builds throwaway databases through CreateDatabase, whose names carry the class's Run suffix so
 * they don't clash with earlier runs, and opens each window directly in a test. The database
 * picker and the RSS parser control are driven through their named controls and grid cells, then
 * judged by what they give back. The results window runs a downloader saved through
 * PlugInTests.SaveDownloader to its end against a LocalServer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QualaTra.DataManipulation;
using QualaTra.Language;
using QualaTra.ValmeDex;
using Xunit;
using Language = QualaTra.ValmeDex.Language;

namespace ValmeDex.Tests
{
    /// <summary>The RSS settings windows and the other windows of a run: downloaded URLs, results.</summary>
    [Collection("Host")]
    public class RssTests
    {
        /// <summary>
        /// Six lowercase hex characters, fixed for the class; each database name ends with it.
        /// </summary>
        private static readonly string Run = Guid.NewGuid().ToString("N").Substring(0, 6);

        private static void CreateDatabase(string name, params string[] fields)
        {
            // Each field gets the DateTime type whatever its name.
            DatabaseFields database = new DatabaseFields(DatabaseHeader.CreateDatabaseHeader(name, 0));
            foreach (string field in fields)
                database.AddField(field, DatabaseFieldType.DateTime);
            TableDatabase.CreateDatabase(database, true);
        }

        [Fact]
        public void RssDatabaseAcceptsOnlyADatabaseWithTheFiveFields()
        {
            string good = "RssGood" + Run, bad = "RssBad" + Run;
            CreateDatabase(good, "RssItemGuid", "RssNodeName", "Text", "RssItemDate", "TextDate");
            CreateDatabase(bad, "RssItemGuid", "Text");
            // With no database key, OK must not close the window, so DialogResult stays None;
            // CloseMessageBox is registered before the click in case it shows a box.
            using (RssDatabase form = new RssDatabase(new KeyValuePair<string, string>(null, null)))
            {
                form.Show();
                Dialogs.CloseMessageBox();
                Dialogs.Find<Button>(form, "UserOKButton").PerformClick();
                Assert.Equal(DialogResult.None, form.DialogResult);
            }
            // Opened on the database without the five fields, the status box holds the refusal
            // before any click.
            using (RssDatabase form = new RssDatabase(new KeyValuePair<string, string>(bad, null)))
            {
                form.Show();
                string refused = Dialogs.Find<TextBox>(form, "textBoxStatus").Text;
                Dialogs.CloseMessageBox();
                Dialogs.Find<Button>(form, "UserOKButton").PerformClick();
                DialogResult afterRefusal = form.DialogResult;
                // Picking the good database in the list lets the same OK button accept, and
                // Key.Key then carries its name.
                Dialogs.Find<ListBox>(form, "listBox1").SelectedItem = good;
                Dialogs.Find<Button>(form, "UserOKButton").PerformClick();

                Assert.Equal("Database does'not contain valid fields", refused);
                Assert.Equal(DialogResult.None, afterRefusal);
                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Equal(good, form.Key.Key);
            }
        }

        [Fact]
        public void RssParserGivesBackItsNodesItemsAndOptions()
        {
            string database = "RssMap" + Run;
            CreateDatabase(database, "Headline");
            using (Form form = new Form())
            {
                RssParser parser = new RssParser();
                form.Controls.Add(parser);
                RssSettings settings = new RssSettings();
                // Given before the window shows; replaceShown checks that the checkbox took
                // replaceData false.
                settings.replaceData = false;
                settings.multiplyVolumeBy = 3;
                parser.RssSettings = settings;
                form.Show();
                SourceGrid.Grid grid = Dialogs.Find<SourceGrid.Grid>(parser, "grid");
                bool replaceShown = Dialogs.Find<CheckBox>(parser, "replaceDataCheckBox").Checked;

                // Two clicks add two nodes. Row 5 is then edited: column 0 gets a language string,
                // column 2 the database and column 3 the field Headline.
                Dialogs.Find<Button>(parser, "addNodeButton").PerformClick();
                Dialogs.Find<Button>(parser, "addNodeButton").PerformClick();
                GridCells.Edit(grid, 5, 0, Language.Tag(4092));
                GridCells.Edit(grid, 5, 2, database);
                GridCells.Edit(grid, 5, 3, "Headline");
                // The box titled Language.Tag(4101) is answered Yes by a timer registered before
                // the click on row 1, column 4 that shows it.
                Dialogs.When(f => f.Text == Language.Tag(4101), box => Dialogs.Button(box, "Yes").PerformClick());
                GridCells.Click(grid, 1, 4);
                Dialogs.Find<CheckBox>(parser, "removeOldDataCheckBox").Checked = true;
                // Reading RssSettings back gathers the grid and checkboxes: four entries, with the
                // edited row as the RssItem at index 3.
                RssSettings back = parser.RssSettings;

                Assert.False(replaceShown);
                Assert.Equal(4, back.List.Count);
                Assert.Equal(Language.Tag(4087), back.List[0].Name);
                Assert.IsType<RssNode>(back.List[2]);
                RssItem item = Assert.IsType<RssItem>(back.List[3]);
                Assert.Equal(database, item.DbName);
                Assert.Equal("Headline", item.FieldName);
                Assert.True(back.removeOldData);
                // No control for multiplyVolumeBy is touched here, so 3 must survive the round
                // trip.
                Assert.Equal(3, back.multiplyVolumeBy);
            }
        }

        [Fact]
        public void DownloadedUrlsListsEachUrlWithItsTypeIcon()
        {
            // One URL with a content type and one with ContentType.Nothing.
            List<KeyValuePair<ContentType, string>> urls = new List<KeyValuePair<ContentType, string>>();
            urls.Add(new KeyValuePair<ContentType, string>(ContentType.CSV, "http://127.0.0.1/a.csv"));
            urls.Add(new KeyValuePair<ContentType, string>(ContentType.Nothing, "http://127.0.0.1/b"));
            using (DownloadedUrls form = new DownloadedUrls(urls))
            {
                form.Show();
                DataGridView grid = Dialogs.Find<DataGridView>(form, "m_dataGridView");

                Assert.Equal(2, grid.Rows.Count);
                // Column 0 holds the type icon as an Image and column 1 the URL.
                Assert.IsAssignableFrom<Image>(grid.Rows[0].Cells[0].Value);
                Assert.Equal("http://127.0.0.1/b", grid.Rows[1].Cells[1].Value);
            }
        }

        [Fact]
        public void ResultsWindowRunsTheDownloaderToItsEnd()
        {
            using (LocalServer server = new LocalServer())
            {
                // The answer fits SaveDownloader's columns: a yyyy-MM-dd date and a close.
                server.Add("/q?s=RWA" + Run, "2024-01-02,10\n");
                DownloadItem item = PlugInTests.SaveDownloader("Results", server.Url, null, "RWA" + Run);
                using (DownloadWorkerForm form = new DownloadWorkerForm(item))
                {
                    Button finish = Dialogs.Find<Button>(form, "m_BtOK");
                    bool offUiThread = false;
                    // InvokeRequired is true for a change made from another thread; any such
                    // change sets the flag, which must stay false.
                    finish.TextChanged += (s, e) => offUiThread |= finish.InvokeRequired;
                    form.Show();

                    // The finish button's caption turns to OK when the run ends.
                    Assert.True(TestHost.WaitFor(() => finish.Text == "OK"));
                    Assert.False(offUiThread);
                    Assert.Contains("/q?s=RWA" + Run, server.Requests);
                    // label1 is left on the last URL downloaded, preceded by Ids.DownloadingNext.
                    Assert.StartsWith(Ids.DownloadingNext + " " + server.Url + "q?s=RWA" + Run, Dialogs.Find<Label>(form, "label1").Text);
                }
            }
        }
    }
}
