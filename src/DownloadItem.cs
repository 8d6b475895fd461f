using System;
using System.Collections.Generic;
using QualaTra.Structs;

namespace QualaTra.ValmeDex
{
    /// <summary>
    /// A downloader: its URL steps and settings, stored in the host's list of downloaders.
    /// </summary>
    [Serializable]
    public class DownloadItem : ABListItems
    {
        [NonSerialized]
        private object m_scriptLock;

        public DownloadItem()
        {
            UrlSteps = new List<UrlStep>();
            Settings = new DownloadItemSettings();
            Proxy = "No Proxy";
        }

        public List<UrlStep> UrlSteps { get; set; }
        public DownloadItemSettings Settings { get; set; }
        public int NumberOfSecondsToWaitBetweenRequests { get; set; }
        public List<string> Proxies { get; set; }
        public string Proxy { get; set; }
        public DateTime LastDownloadExecutionDate { get; set; }

        /// <summary>Serialises the runs of the steps' scripts; made again after a clone.</summary>
        public object ScriptLock
        {
            get
            {
                if (m_scriptLock == null)
                    System.Threading.Interlocked.CompareExchange(ref m_scriptLock, new object(), null);
                return m_scriptLock;
            }
        }

        /// <summary>Gives an item stored by an older version the parts it lacks.</summary>
        public void UpdateIfNeeded()
        {
            if (UrlSteps == null)
                UrlSteps = new List<UrlStep>();
            if (Settings == null)
                Settings = new DownloadItemSettings();
            foreach (UrlStep step in UrlSteps)
            {
                if (step.UrlFields == null)
                    step.UrlFields = new List<UrlParamInfo>();
            }
        }

        public bool HasCsvFile()
        {
            foreach (UrlStep step in UrlSteps)
            {
                if (step.ContentType == ContentType.CSV || step.ContentType == ContentType.CSV_EXCEL)
                    return true;
            }
            return false;
        }
    }
}
