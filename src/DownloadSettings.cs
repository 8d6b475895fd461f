using System;
using System.Drawing;
using System.Windows.Forms;

namespace QualaTra.ValmeDex
{
    /// <summary>
    /// The dates and options of a downloader and the fields it fills. The controls write to the
    /// item's settings as they change.
    /// </summary>
    public class DownloadSettings : Form
    {
        public DownloadSettings(DownloadItem item)
        {
            Text = "Download settings";
            ClientSize = new Size(560, 520);
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;

            StartEndDate dates = new StartEndDate(item);
            dates.Dock = DockStyle.Top;
            ControlSettings options = new ControlSettings();
            options.Dock = DockStyle.Top;
            options.Height = 80;
            FieldsControl fields = new FieldsControl();
            fields.Dock = DockStyle.Fill;
            Button ok = new Button();
            ok.Text = "OK";
            ok.Dock = DockStyle.Bottom;
            ok.DialogResult = DialogResult.OK;
            Controls.AddRange(new Control[] { fields, options, dates, ok });
            AcceptButton = ok;

            dates.SetControlData();
            options.LoadData(item);
            fields.LoadData(item);
        }
    }
}
