/*
 * Provides a page-by-page wizard: pages are panels kept in a list, with one visible at a time.
 * Each move hides the current page, shows the new one and brings it to the front, updates the
 * buttons, and then raises that page's show event. Before leaving by Next, the page is asked first
 * and can refuse through PageEventArgs.Cancel. On the last page, or one marked as a finish page,
 * Next becomes Finish, which closes the hosting form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace QualaTra.ValmeDex.Gui.Wizard
{
    public class PageEventArgs : EventArgs
    {
        /// <summary>Set to true to stay on the page.</summary>
        public bool Cancel { get; set; }
    }

    public delegate void PageEventHandler(object sender, PageEventArgs e);

    /// <summary>One page of a Wizard.</summary>
    public class WizardPage : Panel
    {
        public bool IsFinishPage { get; set; }

        public event EventHandler ShowFromNext;
        public event EventHandler ShowFromBack;
        public event PageEventHandler CloseFromNext;

        internal void OnShowFromNext()
        {
            if (ShowFromNext != null)
                ShowFromNext(this, EventArgs.Empty);
        }

        internal void OnShowFromBack()
        {
            if (ShowFromBack != null)
                ShowFromBack(this, EventArgs.Empty);
        }

        internal bool OnCloseFromNext()
        {
            PageEventArgs e = new PageEventArgs();
            if (CloseFromNext != null)
                CloseFromNext(this, e);
            // All handlers share one PageEventArgs, so the value left by the last handler to run
            // decides. With no handler, the move goes ahead.
            return !e.Cancel;
        }
    }

    /// <summary>
    /// Shows its pages one at a time with Back, Next, Finish and Cancel; Finish and Cancel close
    /// the form with OK and Cancel.
    /// </summary>
    public class Wizard : UserControl
    {
        private readonly List<WizardPage> m_pages = new List<WizardPage>();
        private readonly FlowLayoutPanel m_buttons = new FlowLayoutPanel();
        private readonly Button m_back = new Button();
        private readonly Button m_next = new Button();
        private readonly Button m_cancel = new Button();
        /// <summary>
        /// Holds -1 until OnLoad shows the first page; Next and the button text treat -1 as no
        /// page.
        /// </summary>
        private int m_index = -1;
        /// <summary>
        /// Not reset when the page changes, so a page that turns Next off must turn it back on.
        /// </summary>
        private bool m_nextEnabled = true;

        public Wizard()
        {
            m_buttons.Dock = DockStyle.Bottom;
            // Flows right to left, so Cancel sits at the far right, then Next, then Back.
            m_buttons.FlowDirection = FlowDirection.RightToLeft;
            m_buttons.Height = 34;
            m_cancel.Text = "Cancel";
            m_next.Text = "Next >";
            m_back.Text = "< Back";
            m_buttons.Controls.AddRange(new Control[] { m_cancel, m_next, m_back });
            m_back.Click += (s, e) => ShowPage(m_index - 1, false);
            m_next.Click += (s, e) => Next();
            m_cancel.Click += (s, e) => Close(DialogResult.Cancel);
            Controls.Add(m_buttons);
        }

        public List<WizardPage> Pages
        {
            get { return m_pages; }
        }

        public Color BackgroundColor
        {
            get { return BackColor; }
            set { BackColor = value; }
        }

        public bool NextEnabled
        {
            get { return m_nextEnabled; }
            set
            {
                m_nextEnabled = value;
                UpdateButtons();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            foreach (WizardPage page in m_pages)
                page.Visible = false;
            // With no pages, ShowPage ignores index 0 and the index stays -1, where Next does
            // nothing.
            ShowPage(0, true);
        }

        private void Next()
        {
            if (m_index < 0 || !m_pages[m_index].OnCloseFromNext())
                return;
            if (m_pages[m_index].IsFinishPage || m_index == m_pages.Count - 1)
                Close(DialogResult.OK);
            else
                ShowPage(m_index + 1, true);
        }

        private void ShowPage(int index, bool fromNext)
        {
            // Out-of-range indexes are ignored, so Back on the first page does nothing.
            if (index < 0 || index >= m_pages.Count)
                return;
            if (m_index >= 0)
                m_pages[m_index].Visible = false;
            m_index = index;
            WizardPage page = m_pages[index];
            page.Dock = DockStyle.Fill;
            page.Visible = true;
            page.BringToFront();
            UpdateButtons();
            // Raised after the buttons are updated, so a handler can set NextEnabled and the value
            // holds.
            if (fromNext)
                page.OnShowFromNext();
            else
                page.OnShowFromBack();
        }

        private void UpdateButtons()
        {
            m_back.Enabled = m_index > 0;
            m_next.Enabled = m_nextEnabled;
            m_next.Text = m_index >= 0 && m_index < m_pages.Count && (m_pages[m_index].IsFinishPage || m_index == m_pages.Count - 1) ? "Finish" : "Next >";
        }

        private void Close(DialogResult result)
        {
            Form form = FindForm();
            if (form != null)
            {
                form.DialogResult = result;
                form.Close();
            }
        }
    }
}
