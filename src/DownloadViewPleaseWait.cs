/*
 * Runs one downloader through a DownloadWorker and reports its progress on a please-wait window
 * instead of a manager tab. The worker is started with this object as its view. Status updates are
 * posted to the window's thread. When the worker signals completion, the window is closed and the
 * caller's callback gets the state passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using QualaTra.Structs;

namespace QualaTra.ValmeDex
{
    /// <summary>
    /// Runs a downloader without the manager: the status goes to the host's please-wait window
    /// (when there is one), which closes at the end; then completed(state) is called once.
    /// </summary>
    public class DownloadViewPleaseWait : IDownloadView
    {
        private readonly PleaseWait m_PleaseWait;
        private readonly DownloadItem m_Item;
        private readonly WaitCallback m_Completed;
        private readonly object m_State;
        private readonly DownloadWorker m_Worker = new DownloadWorker();
        /// <summary>
        /// Stays 0 until the first completion and is then set to 1 atomically, so closing the
        /// window and calling back happen once even if Completed is raised again or from several
        /// threads.
        /// </summary>
        private int m_IsCompleted;

        public DownloadViewPleaseWait(PleaseWait pleaseWait, DownloadItem item, WaitCallback completed, object state)
        {
            m_PleaseWait = pleaseWait;
            m_Item = item;
            m_Completed = completed;
            m_State = state;
            m_Worker.Completed += new DownloadWorkerCompleted(OnCompleted);
        }

        public DownloadWorker Worker
        {
            get { return m_Worker; }
        }

        public void StartDownload()
        {
            m_Worker.Download(this, m_Item);
        }

        public void UpdateStatus(DownloadDataForm downloadDataForm, string status, double progress, bool isStopped)
        {
            // Progress is truncated, not rounded: 42.9 shows as 42%.
            OnPleaseWait(() => m_PleaseWait.Message = status + " " + ((int)progress).ToString() + "%");
        }

        public void CloseForm(DownloadDataForm downloadDataForm)
        {
            OnPleaseWait(() => m_PleaseWait.Close());
        }

        public List<LineItemDownload> GetLineItemDownloads()
        {
            return DownloadContentWorker.GetAllDownloadItems(m_Item);
        }

        private void OnCompleted(bool isStopped)
        {
            if (Interlocked.Exchange(ref m_IsCompleted, 1) == 1)
                return;
            CloseForm(null);
            if (m_Completed != null)
                m_Completed(m_State);
        }

        private void OnPleaseWait(MethodInvoker action)
        {
            // The update is dropped when there is no window, when it is disposed, or when its
            // handle is not created yet. BeginInvoke queues the action on the window's thread
            // without waiting for it.
            if (m_PleaseWait != null && !m_PleaseWait.IsDisposed && m_PleaseWait.IsHandleCreated)
                m_PleaseWait.BeginInvoke(action);
        }
    }
}
