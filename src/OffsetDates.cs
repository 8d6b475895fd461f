using System;
using System.Drawing;
using System.Windows.Forms;

namespace QualaTra.ValmeDex
{
    /// <summary>
    /// Sets the start date (the recent bound) and the end date (the older one) of a downloader as
    /// a number of days before today. A start of 0 days is today.
    /// </summary>
    public class OffsetDates : Form
    {
        readonly DownloadItemSettings m_settings;
        readonly NumericUpDown m_start = new NumericUpDown();
        readonly NumericUpDown m_end = new NumericUpDown();

        public OffsetDates(DownloadItemSettings settings)
        {
            m_settings = settings;
            DialogLayout.SetFixedDialog(this, "Offsets", new Size(330, 100));
            StartPosition = FormStartPosition.CenterParent;

            AddOffset("Start date: days before today", 10, m_start, settings.IsToday ? DateTime.Today : settings.StartDate);
            AddOffset("End date: days before today", 38, m_end, settings.EndDate);

            AcceptButton = DialogLayout.AddButton(this, "OK", 164, 68, 75, OnOK);
            Button cancel = DialogLayout.AddButton(this, "Cancel", 245, 68, 75, null);
            cancel.DialogResult = DialogResult.Cancel;
            CancelButton = cancel;
        }

        void AddOffset(string text, int y, NumericUpDown days, DateTime date)
        {
            DialogLayout.AddLabel(this, text, 8, y + 3, 220);
            days.SetBounds(240, y, 80, 20);
            days.Maximum = 36500;
            days.Value = Math.Min(days.Maximum, Math.Max(0, (DateTime.Today - date.Date).Days));
            Controls.Add(days);
            // Under Mono a click moves no focus from one number box to the other.
            foreach (Control part in days.Controls)
                part.MouseDown += delegate { days.Focus(); };
        }

        /// <summary>
        /// Read from the text: under Mono a number typed in a box stays unparsed until Enter or the
        /// arrows, also when another control is clicked next.
        /// </summary>
        internal static int Days(NumericUpDown days)
        {
            decimal value;
            return decimal.TryParse(days.Text, out value) ? (int)value : (int)days.Value;
        }

        void OnOK(object sender, EventArgs e)
        {
            m_settings.StartDate = DateTime.Today.AddDays(-Days(m_start));
            m_settings.EndDate = DateTime.Today.AddDays(-Days(m_end));
            m_settings.IsToday = Days(m_start) == 0;
            DialogResult = DialogResult.OK;
        }
    }
}
