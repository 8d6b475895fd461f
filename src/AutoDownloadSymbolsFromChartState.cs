using System.Collections.Generic;

namespace QualaTra.ValmeDex
{
    /// <summary>
    /// What an automatic chart download carries to its completion: whether the charts are
    /// historical with their ids and symbols, the downloader's directory and the chart's quote count.
    /// </summary>
    public class AutoDownloadSymbolsFromChartState
    {
        public AutoDownloadSymbolsFromChartState(KeyValuePair<bool, Dictionary<long, string>> param, string downloader, int nbQuotes)
        {
            Param = param;
            Downloader = downloader;
            NbQuotes = nbQuotes;
        }

        public KeyValuePair<bool, Dictionary<long, string>> Param { get; private set; }
        public string Downloader { get; private set; }
        public int NbQuotes { get; private set; }
    }
}
