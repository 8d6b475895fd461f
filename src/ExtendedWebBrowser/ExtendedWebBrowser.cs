/*
 * Subclasses the WinForms WebBrowser to add a settable download manager and a components container
 * that Dispose releases.
 */
#region

using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace QualaTra.ValmeDex.ExtendedWebBrowser
{
    public class ExtendedWebBrowser : WebBrowser
    {
        IContainer components;

        public ExtendedWebBrowser()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stays null until assigned.
        /// </summary>
        public IWebBrowserDownloadManager DownloadManager { get; set; }

        protected override void Dispose(bool disposing)
        {
            // Components are released only on explicit disposal, not during a finalizer pass.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            components = new Container();
        }
    }
}
