/*
 * Drives the recorder window Detection and its replay window DetectionTest against pages served by
 * LocalServer. EditorGrid stands in for the editor and keeps each step the recorder hands it, so
 * tests can compare it with the DownloadItem's own steps. OpenAt shows a recorder, types the
 * address and presses Go. Tests then poll with TestHost.WaitFor, because the page loads while
 * window messages run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AxSHDocVw;
using QualaTra.ValmeDex;
using Xunit;

namespace ValmeDex.Tests
{
    [Collection("Host")]
    public class RecorderTests
    {
        /// <summary>The editor's side: the steps the recorder adds to its grid.</summary>
        private class EditorGrid : IGridAddUrl
        {
            /// <summary>
            /// Kept in arrival order; tests use Single to require exactly one step.
            /// </summary>
            public readonly List<UrlStep> Added = new List<UrlStep>();

            public void GridAddUrl(UrlStep urlStep)
            {
                Added.Add(urlStep);
            }
        }

        /// <summary>
        /// Returns the window it was given so the caller can hold it in a using block.
        /// </summary>
        private static Detection OpenAt(Detection detection, string url)
        {
            detection.Show();
            Dialogs.Find<TextBox>(detection, "txtURL").Text = url;
            Dialogs.Find<Button>(detection, "btnGo").PerformClick();
            return detection;
        }

        [Fact]
        public void GoRecordsThePageAndAddPutsItInTheEditor()
        {
            using (LocalServer server = new LocalServer())
            {
                server.Add("/quotes", "<html><body>Quotes</body></html>");
                EditorGrid editor = new EditorGrid();
                DownloadItem item = new DownloadItem();
                using (Detection detection = OpenAt(new Detection(editor, item), server.Url + "quotes"))
                {
                    // The page loads asynchronously, so the test polls the window's controls until
                    // one shows the page text.
                    Assert.True(TestHost.WaitFor(() => Dialogs.All(detection).Any(c => c.Text.Contains("Quotes"))));
                    // Cell 0,0 of the steps grid holds the address of the recorded page.
                    Assert.Equal(server.Url + "quotes", Dialogs.Find<SourceGrid.Grid>(detection, "grdSteps")[0, 0].DisplayText);

                    // Add hands the step to the editor and also stores it in the DownloadItem;
                    // both hold the same object.
                    Dialogs.Find<Button>(detection, "btnAdd").PerformClick();

                    Assert.Equal(server.Url + "quotes", editor.Added.Single().Url);
                    Assert.Same(editor.Added[0], item.UrlSteps.Single());
                }
            }
        }

        [Fact]
        public void SubmittedFormFieldChosenAsSymbolMakesAPostStep()
        {
            using (LocalServer server = new LocalServer())
            {
                // A post form with two fields; its action /quote is the page the step should end
                // up on.
                server.Add("/form", "<html><body><form method='post' action='/quote'><input name='sym' value='AAA'>"
                    + "<input name='from' value='2024'><input type='submit' value='Get'></form></body></html>");
                server.Add("/quote", "<html><body>AAA 10</body></html>");
                EditorGrid editor = new EditorGrid();
                using (Detection detection = OpenAt(new Detection(editor, new DownloadItem()), server.Url + "form"))
                {
                    // The form's submit button appears among the window's controls as a Button
                    // captioned Get; clicking it opens the post-field picker as an owned form.
                    Assert.True(TestHost.WaitFor(() => Dialogs.All(detection).Any(c => c is Button && c.Text == "Get")));
                    ((Button)Dialogs.All(detection).First(c => c is Button && c.Text == "Get")).PerformClick();

                    DetectPostFields picker = detection.OwnedForms.OfType<DetectPostFields>().Single();
                    SourceGrid.Grid fields = Dialogs.Find<SourceGrid.Grid>(picker, "grdFields");
                    // Column 1 of rows 1 and 2 holds the field names in form order.
                    Assert.Equal(new[] { "sym", "from" }, new[] { fields[1, 1].DisplayText, fields[2, 1].DisplayText });
                    // Column 3 holds the field's type; giving sym the type Symbol is what the step
                    // must keep.
                    fields[1, 3].Value = UrlParamInfoType.Symbol;
                    Dialogs.Find<Button>(picker, "btnOK").PerformClick();

                    UrlStep step = editor.Added.Single();
                    Assert.Equal(server.Url + "quote", step.Url);
                    Assert.NotNull(step.EncodingTypeForPostMethod);
                    // The step keeps field, value and type together: sym with value AAA, typed
                    // Symbol. EncodingTypeForPostMethod is only checked for being set.
                    Assert.Equal("sym AAA Symbol", step.UrlFields[0].Field + " " + step.UrlFields[0].Valeur + " " + step.UrlFields[0].Type);
                }
            }
        }

        [Fact]
        public void ReplayAsksAfterEachPageAndStopsOnCancel()
        {
            using (LocalServer server = new LocalServer())
            {
                DownloadItem item = new DownloadItem();
                foreach (string page in new[] { "one", "two", "three" })
                {
                    server.Add("/" + page, "<html><body>" + page + "</body></html>");
                    // Three steps, one per page, replayed in order.
                    item.UrlSteps.Add(new UrlStep(server.Url + page));
                }
                // The first question is answered OK, the second Cancel; each time the pages asked
                // for so far are noted.
                List<string> asked = new List<string>();
                // A Windows Forms timer, so its ticks run on the test's thread, both while
                // TestHost.WaitFor pumps messages and inside the message box's modal loop.
                Timer answer = new Timer { Interval = 50 };
                answer.Tick += delegate
                {
                    // Matched by type name, since the box's type isn't referenced here.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                    if (box != null)
                    {
                        // The server thread adds to Requests under the same lock.
                        lock (server.Requests)
                            asked.Add(string.Join(" ", server.Requests));
                        // The first box gets OK, so the replay goes on to /two; the second gets
                        // Cancel, so /three must never be requested.
                        box.DialogResult = asked.Count == 1 ? DialogResult.OK : DialogResult.Cancel;
                    }
                };
                answer.Start();
                using (DetectionTest replay = new DetectionTest(item))
                {
                    replay.Show();
                    TestHost.WaitFor(() => asked.Count == 2);
                    // Waits one more second after the second answer, giving a replay that failed
                    // to stop time to request /three.
                    DateTime end = DateTime.Now.AddSeconds(1);
                    TestHost.WaitFor(() => DateTime.Now > end);
                }
                // Disposed after the window, so no tick answers a box once the test is over.
                answer.Dispose();
                Assert.Equal(new[] { "/one", "/one /two" }, asked);
                Assert.DoesNotContain("/three", server.Requests);
            }
        }
    }
}
