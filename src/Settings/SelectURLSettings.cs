/*
 * Dialog that lists the given URLPath entries, with the first one preselected. OK stores the
 * selected entry in SelectedPath, while Cancel clears it. Callers read SelectedPath after the
 * dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QualaTra.ValmeDex.Settings
{
    public partial class SelectURLSettings : Form
    {
        URLPath m_selectedPath;

        public SelectURLSettings(List<URLPath> list)
        {
            InitializeComponent();
            foreach (URLPath item in list)
            {
                m_list.Items.Add(item);
            }
            if (m_list.Items.Count > 0)
                m_list.SelectedIndex = 0;
        }

        public URLPath SelectedPath
        {
            get { return m_selectedPath; }
            set { m_selectedPath = value; }
        }

        void onOKClick(object sender, EventArgs e)
        {
            SelectedPath = null;
            // A null result is left in place if nothing is selected.
            if (m_list.SelectedItem is URLPath)
                SelectedPath = (URLPath)m_list.SelectedItem;

            Close();
        }

        void onCancelClick(object sender, EventArgs e)
        {
            SelectedPath = null;
            Close();
        }
    }
}
