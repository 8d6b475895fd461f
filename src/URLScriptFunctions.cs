using System;
using QuantShare.Scripting;

namespace QualaTra.ValmeDex
{
    /// <summary>
    /// What a URL script sees as pathDownload: the line's symbol and dates, and the paths it adds
    /// to the line, which the worker then downloads instead of the step's own URL.
    /// </summary>
    public class URLScriptFunctions
    {
        private readonly LineItemDownload m_line;
        private readonly DateTime m_startDate;
        private readonly DateTime m_endDate;

        public URLScriptFunctions(LineItemDownload line, DateTime startDate, DateTime endDate)
        {
            m_line = line;
            m_startDate = startDate;
            m_endDate = endDate;
        }

        [JScriptFieldDescription("Get the symbol to download")]
        public string Symbol
        {
            get { return m_line.TickerName; }
        }

        [JScriptFieldDescription("Get the start date (the most recent date)")]
        public DateTime StartDate
        {
            get { return m_startDate; }
        }

        [JScriptFieldDescription("Get the end date (the oldest date)")]
        public DateTime EndDate
        {
            get { return m_endDate; }
        }

        [JScriptFieldDescription("Start a new download path")]
        public URLPath NewPath()
        {
            URLPath path = new URLPath();
            m_line.URLPaths.Add(path);
            return path;
        }

        [JScriptFieldDescription("Get the browser actions of a download path", new string[] { "Path" })]
        public BrowserActions GetBrowserActions(URLPath path)
        {
            return path.behavior;
        }
    }
}
