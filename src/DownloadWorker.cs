/*
 * Runs a download of a DownloadItem's line items through a DownloadContentWorker and turns the
 * worker's events into view updates, parsing and a completion event. Download stores the view and
 * item, wires the handlers and then starts the worker. Those handlers read m_View and
 * m_DownloadItem, so Download must run before any worker event arrives. Each completed page goes
 * through the static GetParsedContent and ParseContent pair, and failing symbols collect in a
 * sorted list. The worker's end or stop raises Completed with a flag, while AssociateDownloader is
 * a separate static step that links the item to tables and data files from its field actions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using QualaTra.Structs;
using QualaTra.DataManipulation;
using QualaTra.ValmeDex;
using QualaTra.Synchronization;

namespace QualaTra.ValmeDex
{
	/// <summary>
	/// Summary description for DownloadWorker.
	/// </summary>
	public class DownloadWorker
	{
        /// <summary>
        /// Handlers for Completed, raised with false when the worker ends and with true when it
        /// stops.
        /// </summary>
        private DownloadWorkerCompleted m_Completed 		    = null;
        /// <summary>
        /// Set by Download and read by every event handler; it stays null until Download runs.
        /// </summary>
        private IDownloadView           m_View                  = null;
        private DownloadItem            m_DownloadItem          = null;
        private DownloadContentWorker   m_ContentWorker         = null;
        /// <summary>
        /// Passed into each ParseContent call, and notified by oScript_BrowsingPageInfo on info,
        /// end and stop events.
        /// </summary>
        private NotificationClass       m_DownloadNotification = new NotificationClass();
        /// <summary>
        /// Kept sorted and free of duplicates by oScript_ErrorBrowsingPage, so BinarySearch on it
        /// stays valid.
        /// </summary>
        private List<string>            m_errorSymbols          = new List<string>();
	
		public DownloadWorker()
		{

		}

        /// <summary>
        /// Explicit accessors over m_Completed; both raisers test it for null before calling it.
        /// </summary>
        public event DownloadWorkerCompleted Completed
        {
            add    { m_Completed += value; }
            remove { m_Completed -= value; }
        }

        /// <summary>
        /// Returns the field itself, so callers see symbols that are added while the download is
        /// still running.
        /// </summary>
        public List<string> ErrorSymbols
        {
            get { return this.m_errorSymbols; }
        }

        /// <summary>
        /// Must be called before any worker event, because the handlers read the view and item
        /// stored here. Handlers are attached before Init and Start.
        /// </summary>
        internal void Download(IDownloadView view, DownloadItem item)
        {
            this.m_View = view;
            this.m_DownloadItem = item;

            List<LineItemDownload> filesToDL = view.GetLineItemDownloads();
            // Each line item's Tag becomes its ticker name; oScript_ErrorBrowsingPage records a
            // tag only when that tag is a string.
            for (int i = 0; i < filesToDL.Count; i++)
                filesToDL[i].Tag = filesToDL[i].TickerName;

            // Need to set download execution date(s) to now
            item.LastDownloadExecutionDate = DateTime.Now;

            // Creates a new worker on each call, and Stop acts only on the latest one.
            this.m_ContentWorker = new DownloadContentWorker();
            
            // The lambdas drop the worker's arguments: an info event only fires the notification,
            // and a page start passes its URL with empty content.
            this.m_ContentWorker.BrowsingPageInfo      += (urlStep, message, tag) => oScript_BrowsingPageInfo();
            this.m_ContentWorker.BrowsingPageStarted   += (urlStep, url, isRetry, tag) => oScript_BrowsingPageStarted(url, string.Empty);
            this.m_ContentWorker.BrowsingPageComplete  += new BrowsingPageComplete(oScript_BrowsingPageComplete);
            this.m_ContentWorker.ErrorBrowsingPage     += new ErrorBrowsingPage    (oScript_ErrorBrowsingPage);
            this.m_ContentWorker.SendEnd               += new SendEnd              (Result_SendEnd);
            // Errors reach oScript_SendError with a null step and tag and with false for all
            // retries failed, so the URL and error text are not kept.
            this.m_ContentWorker.SendError             += (url, error) => oScript_SendError(null, url, false, null);
            this.m_ContentWorker.Stopped               += new Stopped              (Result_SendStopped);
            
            this.m_ContentWorker.Init(item, null);

            // Any value below one becomes one, so a setting of 0 still runs a single thread, while
            // a setting of 4 stays 4.
            this.m_ContentWorker.MaximumDownloadThread = Math.Max(1, item.Settings.DefaultNbThreads);
            this.m_ContentWorker.Start(filesToDL);

            view.UpdateStatus(null, "Please wait...", 0, false);
        }

        private void oScript_BrowsingPageInfo()
        {
            this.m_DownloadNotification.Notify();
        }

		/// <summary>
		/// Does nothing until Download has created a worker.
		/// </summary>
		public void Stop()
		{
            if (this.m_ContentWorker != null)
                this.m_ContentWorker._StopDownload();
		}

        /// <summary>
        /// Reports the stop as an error at 0 percent with the error flag set, fires the
        /// notification, then raises Completed with true.
        /// </summary>
        private void Result_SendStopped()
        {
            this.m_View.UpdateStatus(null, "Error occurred...", 0, true);

            this.oScript_BrowsingPageInfo();

            if (this.m_Completed != null)
                this.m_Completed(true);
        }

        /// <summary>
        /// On a normal end the status goes to 100 percent, the notification fires, and Completed is
        /// raised with false.
        /// </summary>
        private void Result_SendEnd()
        {
            this.m_View.UpdateStatus(null, "Download complete", 100, false);

            this.oScript_BrowsingPageInfo();

            if (this.m_Completed != null)
                this.m_Completed(false);
        }

        private void oScript_BrowsingPageStarted(string url, string content)
        {
        }

        /// <summary>
        /// Records the failing symbol and always returns Continue, so the worker carries on.
        /// Inserting at the complement of the BinarySearch result keeps the list sorted: with AAA
        /// and CCC present, BBB gives ~1 and is inserted at index 1. A symbol already present gives
        /// a non-negative index and is skipped.
        /// </summary>
        private ErrorBrowsingResponse oScript_ErrorBrowsingPage(UrlStep urlStep, string message, string completeUrl, object tag, bool tryAgain)
        {
            if (tag is string)
            {
                string symbol = (string)tag;
                int id = this.m_errorSymbols.BinarySearch(symbol);
                if (id < 0)
                    this.m_errorSymbols.Insert(~id, symbol);
            }

            return ErrorBrowsingResponse.Continue;
        }

        /// <summary>
        /// Shows the symbol and, when the worker supplies a wait message, the waiting text. It then
        /// parses the page with the stored item and the shared notification, and the error list
        /// that comes back is discarded here.
        /// </summary>
        private void oScript_BrowsingPageComplete(UrlStep urlStep, string content, string completeUrl, string symbol, DateTime currentDate, double percentage, string progressMessage, bool isLastURL, object tag)
        {
            // View transformations
            if (string.IsNullOrEmpty(progressMessage))
                this.m_View.UpdateStatus(null, "Downloading " + symbol, percentage, false);
            else
                this.m_View.UpdateStatus(null, "Downloading " + symbol + " Waiting " + progressMessage + " second/s...", percentage, false);

            
            // Code to manipulate and export the data
            ParseContent(urlStep, content, this.m_DownloadItem, this.m_DownloadNotification, completeUrl, symbol, currentDate);
        }

        private void oScript_SendError(UrlStep urlStep, string downUrl, bool allRetryHaveFailed, object tag)
        {
            // Nothing to do for the moment
        }


        /// <summary>
        /// Pre-parses and then parses one page, returning an empty list when the step's ContentType
        /// is Nothing. When the pre-parse logged errors and the step settings do not allow
        /// continuing, those errors are returned and the full parse is skipped. Otherwise the
        /// result comes from ParserClass.Parse.
        /// </summary>
        public static List<string> ParseContent(UrlStep urlStep, string content, DownloadItem item, NotificationClass notificationClass, string completeUrl, string symbol, DateTime currentDate)
        {
            List<string> logErrors = new List<string>();

            PrimaryParserReport parserReport = GetParsedContent(urlStep, content, item, completeUrl, symbol, currentDate);
            if (parserReport == null) return logErrors;

            AsciiSettings content_settings = urlStep.Settings;
            ParserClass parser = new ParserClass(content_settings);

            if (parserReport.LogErrors.Count > 0 && !content_settings.ContinueEvenIfThereIsErrors)
            {
                logErrors = parserReport.LogErrors;
            }
            else
            {
                logErrors = parser.Parse(parserReport, null, ref notificationClass);
            }

            return logErrors;
        }

        /// <summary>
        /// Makes the same choice as the other overload but for a report that is already pre-parsed,
        /// so report must not be null here.
        /// </summary>
        public static List<string> ParseContent(UrlStep urlStep, PrimaryParserReport report, NotificationClass notificationClass)
        {
            List<string> logErrors = new List<string>();

            AsciiSettings content_settings = urlStep.Settings;
            ParserClass parser = new ParserClass(content_settings);

            if (report.LogErrors.Count > 0 && !content_settings.ContinueEvenIfThereIsErrors)
            {
                logErrors = report.LogErrors;
            }
            else
            {
                logErrors = parser.Parse(report, null, ref notificationClass);
            }

            return logErrors;
        }

        /// <summary>
        /// Returns null for ContentType.Nothing, so callers must check the result. Otherwise it
        /// copies the item's Replace and Remove choices into the step's settings before building
        /// the parser. It then pre-parses the page as a single file for this symbol and date.
        /// </summary>
        public static PrimaryParserReport GetParsedContent(UrlStep urlStep, string content, DownloadItem item, string completeUrl, string symbol, DateTime currentDate)
        {
            
            if(urlStep.ContentType != ContentType.Nothing)
            {
                AsciiSettings content_settings = urlStep.Settings;
                content_settings.ReplaceData = item.Settings.Replace;
                content_settings.RemoveOldData = item.Settings.Remove;
                ParserClass parser = new ParserClass(content_settings);

                List<FileParserDetails> fileDetails = new List<FileParserDetails>();
                // The content is split on '\n' only, so CRLF text leaves a trailing '\r' on each
                // line.
                fileDetails.Add(new FileParserDetails(symbol, currentDate, completeUrl, content.Split('\n')));
                PrimaryParserReport parserReport = parser.PreParse(fileDetails, long.MaxValue);
                return parserReport;
            }
            return null;
        }

        /// <summary>
        /// Links the item to each table named by FieldsControl.GetFields. Table names are trimmed and
        /// upper-cased before comparing. Only actions other than the three database-conflict modes
        /// count: the CSV filter action sets addCsvExcelFilter, and any other action marks the
        /// table for export.
        /// </summary>
        public static void AssociateDownloader(DownloadItem item)
        {
            bool hasCsvFile;
            DatabaseHeader databaseHeader;

            bool hasIntradayFilesToExport;
            string tableName;
            bool addCsvExcelFilter;
            bool hasTimeFrame;

            Dictionary<string, List<string>> lists = FieldsControl.GetFields(item, out hasTimeFrame);
            hasCsvFile = item.HasCsvFile();

            // Both flags are reset for each table, so one table's actions never carry over into
            // the next.
            foreach (string databaseName in lists.Keys)
            {
                tableName = databaseName.Trim().ToUpperInvariant();
                List<string> actions = lists[databaseName];

                hasIntradayFilesToExport = false;
                addCsvExcelFilter = false;
                foreach (string action in actions)
                {
                    // The three database-conflict actions are ignored; each comparison trims the
                    // action and ignores case.
                    if (string.Compare(action.Trim(), "Remove old data and import data in database", StringComparison.InvariantCultureIgnoreCase) != 0 &&
                        string.Compare(action.Trim(), "Replace conflict in database using new data", StringComparison.InvariantCultureIgnoreCase) != 0 &&
                        string.Compare(action.Trim(), "Skip conflict in database", StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        if (string.Compare(action.Trim(), "Add CSV " + QualaTra.Language.Ids.ExcelConverterTitle + " Filter", StringComparison.InvariantCultureIgnoreCase) == 0)
                            addCsvExcelFilter = true;
                        else
                            hasIntradayFilesToExport = true;
                    }
                }
                
                if(hasIntradayFilesToExport)
                {
                    // The quotes table gets a DataFile flag only when some URL step contains a
                    // start or end date, or when the settings force the date controls.
                    if (tableName == QualaTra.Language.Ids.DownloadQuotes.ToUpperInvariant())
                    {
                        bool hasDates = false;
                        foreach (UrlStep step in item.UrlSteps)
                        {
                            if (item.Settings.ForceDisplayStartAndEndDatesControl || step.IsContainingStartDate || step.IsContainingEndDate)
                            {
                                hasDates = true;
                                break;
                            }
                        }
                        if (hasDates)
                        {
                            // The order of the tests sets at most one flag, and an existing CSV
                            // file wins over the filter action. Example: with no time frame, no
                            // CSV file and a filter action, AZDICTAD is set; with a time frame and
                            // neither a CSV file nor a filter action, nothing is set.
                            if (hasTimeFrame)
                            {
                                if (hasCsvFile)
                                {
                                    DataFile.SetData(DataFile.AZDINEXF, item.Directory, true);
                                }
                                else if (addCsvExcelFilter)
                                {
                                    DataFile.SetData(DataFile.AZDICAF, item.Directory, true);
                                }
                            }
                            else if (hasCsvFile)
                            {
                                DataFile.SetData(DataFile.AZDINODA, item.Directory, true);
                            }
                            else if (addCsvExcelFilter)
                            {
                                DataFile.SetData(DataFile.AZDICTAD, item.Directory, true);
                            }
                        }
                    }
                    else
                    {
                        // Other tables get the item's directory only when a header exists for the
                        // upper-cased name. The CSV-file case and the filter case write to
                        // different header properties.
                        databaseHeader = TableDatabase.GetDatabaseHeader(tableName);
                        if (databaseHeader != null)
                        {
                            if (hasCsvFile)
                            {
                                databaseHeader.AssociatedDownloadItemBySymbol = item.Directory;
                            }
                            else if (addCsvExcelFilter)
                            {
                                databaseHeader.AssociatedDownloadItem = item.Directory;
                            }
                        }
                    }
                }
            }
        }
    }
}
