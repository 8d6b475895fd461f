using System;

namespace QualaTra.ValmeDex
{
    /// <summary>
    /// Dates and options of one downloader. StartDate is the recent bound of the request and
    /// EndDate the older one.
    /// </summary>
    [Serializable]
    public class DownloadItemSettings
    {
        public DownloadItemSettings()
        {
            StartDate = DateTime.Today;
            EndDate = DateTime.Today.AddYears(-1);
            IsToday = true;
            DefaultNbThreads = 1;
        }

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsToday { get; set; }
        public bool UseLastDownloadDate { get; set; }
        public bool UseLastSymbolDate { get; set; }
        public DateTime LastDownloadDate { get; set; }
        public string LastSymbolDateDatabaseToUse { get; set; }
        public int DefaultNbThreads { get; set; }
        public bool Replace { get; set; }
        public bool Remove { get; set; }
        public bool ForceDisplayStartAndEndDatesControl { get; set; }
        public bool DoNotRefreshCharts { get; set; }
        public int SendUpdatesEverySeconds { get; set; }
    }
}
