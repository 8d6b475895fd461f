/*
 * Drives the downloader editor form the way a user would, then checks the DownloadItem it edited
 * or the copy in the stored list. Each test hands its actions to Edit, which runs them from the
 * form's Shown event. They therefore run inside ShowDialog's message loop and must end by pressing
 * OK or Cancel. Dialogs.When is armed before any click that opens a modal box, because that click
 * does not return until the box closes. Grid cells are addressed as row and column: row 0 holds
 * the headers and row 1 onward holds the steps, in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QualaTra.Structs;
using QualaTra.ValmeDex;
using Grid = SourceGrid.Grid;
using Xunit;

namespace ValmeDex.Tests
{
    /// <summary>
    /// The downloader editor as a user drives it: its grid cells, buttons and dialogs.
    /// </summary>
    [Collection("Host")]
    public class EditorTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the host is started before each one; the
        /// shared "Host" collection keeps these tests from running in parallel with others that use
        /// it.
        /// </summary>
        public EditorTests()
        {
            TestHost.Start();
        }

        [Fact]
        public void GridEditsReachTheItem()
        {
            DownloadItem item = new DownloadItem();
            // The edits go straight into this item: the test expects them on it even though the
            // form closes with Cancel.
            Edit(item, (form, grid) =>
            {
                // Each press adds one grid row and one step, so the two presses give rows 1 and 2
                // and two UrlSteps.
                Press(form, "toolStripSignalAddUrl");
                Press(form, "toolStripSignalAddUrl");
                GridCells.Edit(grid, 1, 1, "http://127.0.0.1/a?s=X");
                // Choosing CSV as the content type is expected to give the step its Settings and
                // to turn column 4 of the row into a button.
                GridCells.Edit(grid, 1, 3, "CSV");
                GridCells.Edit(grid, 1, 6, "_TICKERANDNAME_");
                // Clicking column 0 of row 1 is expected to mark the first step as selected.
                GridCells.Click(grid, 1, 0);
                Assert.IsType<SourceGrid.Cells.Button>(grid[1, 4]);
                Press(form, "btnCancel");
            });

            // Only row 1 was filled in, so the second step stays at its defaults.
            Assert.Equal(2, item.UrlSteps.Count);
            UrlStep step = item.UrlSteps[0];
            Assert.Equal("http://127.0.0.1/a?s=X", step.Url);
            Assert.Equal(ContentType.CSV, step.ContentType);
            Assert.NotNull(step.Settings);
            Assert.Equal("_TICKERANDNAME_", step.SymbolField);
            Assert.True(step.IsSelected);
        }

        [Fact]
        public void ActionColumnsDoWhatTheirHeadersSay()
        {
            DownloadItem item = new DownloadItem();
            item.UrlSteps.Add(new UrlStep("a"));
            item.UrlSteps.Add(new UrlStep("b"));
            Edit(item, (form, grid) =>
            {
                // Columns 7 to 9 are the per-row action buttons.
                Assert.Equal(new[] { "Up", "Copy", "Delete" }, new[] { grid[0, 7].DisplayText, grid[0, 8].DisplayText, grid[0, 9].DisplayText });
                // Up on row 2 moves "b" above "a", so the list becomes b, a.
                GridCells.Click(grid, 2, 7);
                Assert.Equal(new[] { "b", "a" }, Urls(item));
                // Copy asks for confirmation in a box titled Attention; the handler is armed first
                // and answers Yes.
                Dialogs.When(f => f.Text == StringTable.Attention, box => Dialogs.Button(box, "Yes").PerformClick());
                GridCells.Click(grid, 1, 8);
                // The copy of row 1, which is "b", is inserted beside it, giving b, b, a.
                Assert.Equal(new[] { "b", "b", "a" }, Urls(item));
                // The copy must be a separate object, so later edits to one step do not change the
                // other.
                Assert.NotSame(item.UrlSteps[0], item.UrlSteps[1]);
                // This step is kept so the next check can show that Delete on row 1 removed this
                // very step.
                UrlStep copy = item.UrlSteps[0];
                Dialogs.When(f => f.Text == StringTable.Attention, box => Dialogs.Button(box, "Yes").PerformClick());
                GridCells.Click(grid, 1, 9);
                Assert.Equal(new[] { "b", "a" }, Urls(item));
                Assert.DoesNotContain(copy, item.UrlSteps);
                // One header row and two step rows remain.
                Assert.Equal(3, grid.RowsCount);
                Press(form, "btnCancel");
            });
        }

        [Fact]
        public void OkStoresTheNewDownloaderUnderTheNameAskedOnce()
        {
            // A unique name keeps this run from colliding with downloaders stored by earlier runs.
            string name = "editor-" + Guid.NewGuid().ToString("N");
            DownloadItem item = new DownloadItem();
            int asked = 0;
            Edit(item, (form, grid) =>
            {
                Press(form, "toolStripSignalAddUrl");
                GridCells.Edit(grid, 1, 1, "http://127.0.0.1/first");
                // Saving a new downloader asks for its name; the handler counts each ask and types
                // the name.
                Dialogs.When(f => f.Text == "Save as", box => { asked++; Dialogs.All(box).OfType<TextBox>().First().Text = name; Dialogs.Button(box, "OK").PerformClick(); });
                Press(form, "btnOK");
            });
            // This handler is armed outside Edit to catch any second name prompt while the
            // now-stored item is edited again; it is disposed once that edit ends.
            Timer second = Dialogs.When(f => f.Text == "Save as", box => { asked++; Dialogs.Button(box, "OK").PerformClick(); });
            Edit(item, (form, grid) => Press(form, "btnOK"));
            second.Dispose();

            Assert.Equal(1, asked);
            // Both the category and the name are used for the lookup; the new item has an empty
            // category.
            Assert.Equal("http://127.0.0.1/first", PlugIn.DownloadItemList.GetItem("", name).UrlSteps[0].Url);
        }

        [Fact]
        public void CancelLeavesTheStoredDownloaderAsItWas()
        {
            DownloadItem item = new DownloadItem();
            item.Name = "editor-" + Guid.NewGuid().ToString("N");
            // The empty category matches the "" used below to look the item up.
            item.Category = string.Empty;
            item.UrlSteps.Add(new UrlStep("http://127.0.0.1/kept"));
            PlugIn.DownloadItemList.SaveItem(item);

            // The form gets the item loaded from the list, so the check below shows that Cancel
            // leaves the stored copy unchanged.
            Edit(PlugIn.DownloadItemList.GetItem("", item.Name), (form, grid) =>
            {
                GridCells.Edit(grid, 1, 1, "http://127.0.0.1/changed");
                Press(form, "btnCancel");
            });

            Assert.Equal("http://127.0.0.1/kept", PlugIn.DownloadItemList.GetItem("", item.Name).UrlSteps[0].Url);
        }

        [Fact]
        public void FieldEditorResultIsWrittenToTheStep()
        {
            DownloadItem item = new DownloadItem();
            item.UrlSteps.Add(new UrlStep("http://127.0.0.1/a"));
            Edit(item, (form, grid) =>
            {
                // Column 2 opens the field editor without blocking, so the click returns and the
                // editor is found among the open forms.
                GridCells.Click(grid, 1, 2);
                DetectPostFieldsEditor editor = Dialogs.OpenForms().OfType<DetectPostFieldsEditor>().First();
                // Each Add starts a new field, which the following lines fill in through the
                // editor's controls.
                Dialogs.Button(editor, "Add").PerformClick();
                Internals.Field<TextBox>(editor, "m_name").Text = "s";
                Internals.Field<ComboBox>(editor, "m_type").SelectedItem = "Symbol";
                Internals.Field<TextBox>(editor, "m_values").Text = "AAA\r\nBBB";
                Dialogs.Button(editor, "Add").PerformClick();
                Internals.Field<TextBox>(editor, "m_name").Text = "d";
                Internals.Field<ComboBox>(editor, "m_type").SelectedItem = "Date";
                // The date settings are applied through a nested control; Apply must be pressed so
                // the offset of 3 reaches the field.
                CreateDates dates = Internals.Field<CreateDates>(editor, "m_dates");
                Internals.Field<RadioButton>(dates, "m_radioEndDateMinus").Checked = true;
                Internals.Field<NumericUpDown>(dates, "m_numOffset").Text = "3";
                Internals.Field<Button>(dates, "m_btnApply").PerformClick();
                Dialogs.Button(editor, "OK").PerformClick();
                // After OK, the cell shows the step's field count, here "2 field(s)".
                Assert.Equal("2 field(s)", grid[1, 2].DisplayText);
                Press(form, "btnCancel");
            });

            List<UrlParamInfo> fields = item.UrlSteps[0].UrlFields;
            Assert.Equal(new[] { "s", "d" }, fields.ConvertAll(f => f.Field));
            Assert.Equal(new[] { "AAA", "BBB" }, fields[0].GetElements(item.UrlSteps[0]));
            // A Symbol field keeps its values as a filter list, and a Date field keeps them as
            // date settings.
            Assert.IsType<List<FilterItem>>(fields[0].Data);
            Assert.Equal(UrlParamInfoType.Date, fields[1].Type);
            Assert.IsType<CreateDatesSettings>(fields[1].Data);
            // The test expects the date settings chosen above to produce four elements.
            Assert.Equal(4, fields[1].GetElements(item.UrlSteps[0]).Count);
        }

        [Fact]
        public void FieldEditorCancelKeepsTheStepFields()
        {
            DownloadItem item = new DownloadItem();
            item.UrlSteps.Add(new UrlStep("http://127.0.0.1/a"));
            item.UrlSteps[0].UrlFields.Add(new UrlParamInfo("s", "X", UrlParamInfoType.Nothing));
            Edit(item, (form, grid) =>
            {
                GridCells.Click(grid, 1, 2);
                // Cancel in the field editor must leave the field added before the edit.
                Dialogs.Button(Dialogs.OpenForms().OfType<DetectPostFieldsEditor>().First(), "Cancel").PerformClick();
                // The cell still counts the single original field.
                Assert.Equal("1 field(s)", grid[1, 2].DisplayText);
                Press(form, "btnCancel");
            });

            Assert.Equal("s", item.UrlSteps[0].UrlFields[0].Field);
        }

        [Fact]
        public void TwoOpenFieldEditorsEachWriteTheirOwnStep()
        {
            DownloadItem item = new DownloadItem();
            item.UrlSteps.Add(new UrlStep("http://127.0.0.1/a"));
            item.UrlSteps.Add(new UrlStep("http://127.0.0.1/b"));
            Edit(item, (form, grid) =>
            {
                GridCells.Click(grid, 1, 2);
                // Single shows that exactly one editor is open after the first click.
                DetectPostFieldsEditor first = Dialogs.OpenForms().OfType<DetectPostFieldsEditor>().Single();
                GridCells.Click(grid, 2, 2);
                // A second editor opens for row 2 while the first is still open.
                DetectPostFieldsEditor second = Dialogs.OpenForms().OfType<DetectPostFieldsEditor>().Single(f => f != first);
                Dialogs.Button(first, "Add").PerformClick();
                // The first editor's OK writes one empty field to step 1 only; the second editor's
                // Cancel leaves step 2 with none.
                Dialogs.Button(first, "OK").PerformClick();
                Dialogs.Button(second, "Cancel").PerformClick();
                Assert.Equal(new[] { "1 field(s)", "0 field(s)" }, new[] { grid[1, 2].DisplayText, grid[2, 2].DisplayText });
                Press(form, "btnCancel");
            });

            Assert.Single(item.UrlSteps[0].UrlFields);
            Assert.Empty(item.UrlSteps[1].UrlFields);
        }

        [Fact]
        public void UrlScriptIsCheckedAndSavedWithTheStep()
        {
            // The script adds two URLs per symbol; a copy with an unfinished AddURL call appended
            // is checked first to see a parse failure.
            const string script = "var p = pathDownload.NewPath();\r\np.AddURL('http://127.0.0.1/one?s=' + pathDownload.Symbol, 'one');\r\np.AddURL('http://127.0.0.1/two?s=' + pathDownload.Symbol, 'two');";
            DownloadItem item = new DownloadItem();
            item.UrlSteps.Add(new UrlStep("http://127.0.0.1/a"));
            List<string> checks = new List<string>();
            Edit(item, (form, grid) =>
            {
                // Clicking column 5 opens the URL settings box; its handler in turn arms the one
                // for the script form before pressing "URL script...".
                Dialogs.When(f => f.Text == "URL settings", settings =>
                {
                    Dialogs.When(f => f.Text == "Download Path", scriptForm =>
                    {
                        ((URLScriptForm)scriptForm).ScriptText = script + "\r\np.AddURL(";
                        // The broken script is checked first, so checks[0] is the failure and
                        // checks[1] the success.
                        CheckScript(scriptForm, checks);
                        ((URLScriptForm)scriptForm).ScriptText = script;
                        CheckScript(scriptForm, checks);
                        Dialogs.Button(scriptForm, "OK").PerformClick();
                    });
                    Dialogs.Button(settings, "URL script...").PerformClick();
                    // OK in the settings box is what carries the script back to the step.
                    Dialogs.Button(settings, "OK").PerformClick();
                });
                GridCells.Click(grid, 1, 5);
                Press(form, "btnCancel");
            });

            Assert.StartsWith("Parsing Fails", checks[0]);
            Assert.Equal("Parse Succeeds", checks[1]);
            UrlStep step = item.UrlSteps[0];
            Assert.Equal(script, step.ScriptText);
            // The step holds the parsed script as well as its text.
            Assert.True(step.URLScriptCompiled.IsParsed());
        }

        [Fact]
        public void ScriptSavedAsANameIsLoadedBack()
        {
            string name = "script-" + Guid.NewGuid().ToString("N");
            // The script form is used on its own here, with no downloader behind it.
            using (URLScriptForm form = new URLScriptForm("var a = 1;", null))
            {
                form.Shown += delegate
                {
                    Dialogs.When(f => f.Text == "Save as", box => { Dialogs.All(box).OfType<TextBox>().First().Text = name; Dialogs.Button(box, "OK").PerformClick(); });
                    // Saves "var a = 1;" under the unique name.
                    Dialogs.Button(form, "Save Script As").PerformClick();
                    // The text is changed so that a successful load can be told apart from no
                    // load.
                    form.ScriptText = "var b = 2;";
                    Dialogs.When(f => f.Text == "Load", box =>
                    {
                        ListBox list = Dialogs.All(box).OfType<ListBox>().First();
                        // Stored scripts are listed with a leading backslash before their names.
                        list.SelectedIndex = list.FindStringExact("\\" + name);
                        Dialogs.Button(box, "OK").PerformClick();
                    });
                    Dialogs.Button(form, "Load Script").PerformClick();
                    Dialogs.Button(form, "OK").PerformClick();
                };
                form.ShowDialog();
                // The loaded script replaced "var b = 2;", so the saved text is back.
                Assert.Equal("var a = 1;", form.ScriptText);
            }
        }

        static void CheckScript(Form scriptForm, List<string> checks)
        {
            // The result text is read from the message box's field before OK closes it.
            Dialogs.When(f => f.Text == "Check", box => { checks.Add(Internals.Field<string>(box, "msgbox_text")); Dialogs.Button(box, "OK").PerformClick(); });
            Dialogs.Button(scriptForm, "Check").PerformClick();
        }

        static string[] Urls(DownloadItem item)
        {
            return item.UrlSteps.ConvertAll(s => s.Url).ToArray();
        }

        /// <summary>
        /// Opens the editor as the manager does (modal) and runs the user's actions once it shows;
        /// the actions end with OK or Cancel.
        /// </summary>
        static void Edit(DownloadItem item, Action<UpdateDownloadItem, Grid> actions)
        {
            // An exception thrown inside the Shown handler would escape into the dialog's message
            // loop, so it is kept here and rethrown after the form is disposed.
            Exception failure = null;
            using (UpdateDownloadItem form = new UpdateDownloadItem(item))
            {
                form.Shown += delegate
                {
                    try
                    {
                        actions(form, Internals.Field<Grid>(form, "grdUrls"));
                    }
                    catch (Exception e)
                    {
                        failure = e;
                        // Pressing Cancel closes the dialog so ShowDialog returns even when the
                        // actions fail partway.
                        Press(form, "btnCancel");
                    }
                };
                form.ShowDialog();
            }
            if (failure != null)
                throw new Exception(failure.Message, failure);
        }

        static void Press(Form form, string name)
        {
            // Controls are found by their field names; toolbar entries are ToolStripButtons, and
            // anything else is cast to Button, so a control of any other type makes the cast
            // throw.
            object control = Internals.Field<object>(form, name);
            if (control is ToolStripButton)
                ((ToolStripButton)control).PerformClick();
            else
                ((Button)control).PerformClick();
        }
    }
}
