using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QualaTra.DataManipulation;
using QualaTra.ValmeDex;
using QualaTra.ValmeDex.Settings;
using Timer = System.Windows.Forms.Timer;
using Xunit;

namespace ValmeDex.Tests
{
    /// <summary>The content settings wizard of a step, driven through its own buttons.</summary>
    [Collection("Host")]
    public class WizardTests
    {
        private static Button Find(Control parent, string text)
        {
            foreach (Control child in parent.Controls)
            {
                if (child is Button && child.Text == text && child.Visible)
                    return (Button)child;
                Button found = Find(child, text);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(owner);
        }

        private static UrlStep CsvStep(LocalServer server, DownloadItem item)
        {
            server.Add("/prices.csv", "Date;Close\n2024-01-02;10.5\n2024-01-03;11\n");
            UrlStep step = new UrlStep(server.Url + "prices.csv");
            step.ContentType = ContentType.CSV;
            item.UrlSteps.Add(step);
            return step;
        }

        [Fact]
        public void ContentIsDownloadedAndNextEnabled()
        {
            using (LocalServer server = new LocalServer())
            {
                DownloadItem item = new DownloadItem();
                CSV_Settings wizard = new CSV_Settings(item, CsvStep(server, item));
                wizard.Show();
                Button next = Find(wizard, "Next >");
                Assert.False(next.Enabled);
                Assert.True(TestHost.WaitFor(() => next.Enabled));
                Assert.Contains("2024-01-03;11", Field<TextBox>(wizard, "textRawData").Text);
                wizard.Close();
            }
        }

        [Fact]
        public void FinishWritesTheEditedSettingsToTheStep()
        {
            using (LocalServer server = new LocalServer())
            {
                DownloadItem item = new DownloadItem();
                UrlStep step = CsvStep(server, item);
                CSV_Settings wizard = new CSV_Settings(item, step);
                wizard.Show();
                Button next = Find(wizard, "Next >");
                Assert.True(TestHost.WaitFor(() => next.Enabled));
                next.PerformClick();
                ComboBox separator = null;
                foreach (Control c in Field<CsvImport>(wizard, "csvImport").Controls[0].Controls)
                    separator = c as ComboBox ?? separator;
                separator.SelectedItem = "Semicolon";
                next.PerformClick();
                ListView preview = (ListView)Field<CsvOutput>(wizard, "csvOutput").Controls[0];
                Assert.Equal("10.5", preview.Items[1].SubItems[1].Text);
                next.PerformClick();
                Button showGrid = Field<Button>(wizard, "buttonShowGrid");
                Assert.True(TestHost.WaitFor(() => showGrid.Visible));
                Assert.Equal(3, ((PrimaryParserReport)showGrid.Tag).Rows.Count);
                Find(wizard, "Finish").PerformClick();
                Assert.True(wizard.IsDisposed);
                Assert.Equal(ColumnSeparator.Semicolon, step.Settings.Separator);
            }
        }

        [Fact]
        public void FailingUrlShowsOneErrorAndCancelCloses()
        {
            using (LocalServer server = new LocalServer())
            {
                DownloadItem item = new DownloadItem();
                UrlStep step = new UrlStep(server.Url + "missing.csv");
                step.ContentType = ContentType.CSV;
                item.UrlSteps.Add(step);
                CSV_Settings wizard = new CSV_Settings(item, step);
                wizard.Show();
                Label status = Field<Label>(wizard, "labelStatus");
                Assert.True(TestHost.WaitFor(() => status.Text != string.Empty));
                Assert.Equal("Error while fetching : " + server.Url + "missing.csv", status.Text);
                Assert.False(Find(wizard, "Next >").Enabled);
                Find(wizard, "Cancel").PerformClick();
                Assert.True(wizard.IsDisposed);
                Assert.Equal(DialogResult.Cancel, wizard.DialogResult);
            }
        }

        [Fact]
        public void ScriptPathIsPickedByTheUserAndCancelDownloadsNothing()
        {
            using (LocalServer server = new LocalServer())
            {
                server.Add("/b.csv", "b;2\n");
                DownloadItem item = new DownloadItem();
                UrlStep step = new UrlStep(server.Url + "step.csv");
                step.ContentType = ContentType.CSV;
                step.ScriptText = "pathDownload.NewPath().AddURL('" + server.Url + "a.csv', ''); pathDownload.NewPath().AddURL('" + server.Url + "b.csv', '');";
                item.UrlSteps.Add(step);
                foreach (string button in new[] { "OK", "Cancel" })
                {
                    bool answered = false;
                    Timer timer = new Timer();
                    timer.Interval = 50;
                    timer.Tick += (s, e) =>
                    {
                        foreach (Form form in Application.OpenForms)
                        {
                            if (form is SelectURLSettings && !answered)
                            {
                                answered = true;
                                timer.Stop();
                                ((ListBox)form.Controls[0].Controls[0]).SelectedIndex = 1;
                                Find(form, button).PerformClick();
                                return;
                            }
                        }
                    };
                    timer.Start();
                    using (CSV_Settings wizard = new CSV_Settings(item, step))
                    {
                        wizard.Show();
                        Button next = Find(wizard, "Next >");
                        Assert.True(TestHost.WaitFor(() => answered));
                        DateTime end = DateTime.Now.AddSeconds(1);
                        TestHost.WaitFor(() => next.Enabled || button == "Cancel" && DateTime.Now > end);
                        Assert.Equal(button == "OK", next.Enabled);
                    }
                }
                Assert.Equal(new[] { "/b.csv" }, server.Requests.ToArray());
            }
        }
    }
}
