/*
 * Downloads the pages or files described by a DownloadItem's URL steps and reports each result
 * through events. GetAllDownloadItems first expands each step's symbol, date and custom fields
 * into LineItemDownload lines. After Init has set the item, Start(list) hands those lines to a
 * background thread. That thread runs METASTOCK steps inline and feeds the other lines to
 * thread-pool workers, keeping at most MaximumDownloadThread of them in flight. Each worker runs
 * the step's URL script, then GetContent fetches every path from a local file, FTP, HTTP GET or
 * POST, or a hidden browser, and turns ZIP, Excel, RSS, MetaStock or plain text into
 * GetContentContainer items raised through BrowsingPageComplete. The lock _lk guards the in-flight
 * counter, the progress counter, the list of running lines and the cookies shared by all HTTP
 * requests, and ErrorBrowsingPage's answer decides whether a failed fetch continues, stops or
 * retries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

using System.Text;
using System.Threading;
using System.Windows.Forms;

using System.Text.RegularExpressions;
using Ionic.Zip;

using QualaTra.Structs;
using QualaTra.Intraday.Symbols;
using System.Xml;
using Raccoom.Xml;
using System.IO.Compression;
using QualaTra.DataManipulation;

using System.Reflection;
using QualaTra.Intraday.Storage;
using QualaTra.Intraday.QuoteStructs;

namespace QualaTra.ValmeDex
{
    /// <summary>
    /// Set of events used to return information about the download progress
    /// </summary>

    public partial class DownloadContentWorker
    {
        // Member variables
        private CookieCollection _cookies = new CookieCollection();

        /// <summary>
        /// Occurs before downloading each page.
        /// </summary>
        public event BrowsingPageInfo BrowsingPageInfo;

        /// <summary>
        /// Occurs when a page is downloaded.
        /// </summary>
        public event BrowsingPageComplete BrowsingPageComplete;

        /// <summary>
        /// Occurs when an error is encountered while downloading a page.
        /// </summary>
        public event ErrorBrowsingPage ErrorBrowsingPage;

        /// <summary>
        /// Occurs when attempting to download a page.
        /// </summary>
        public event BrowsingPageStarted BrowsingPageStarted;

        /// <summary>
        /// Occurs when the downloading is stopped.
        /// </summary>
        public event Stopped Stopped;

        /// <summary>
        /// Occurs when there is an error.
        /// </summary>
        public event SendError SendError;

        /// <summary>
        /// Occurs when the downloading is complete.
        /// </summary>
        public event SendEnd SendEnd;

        // Member variables
        DownloadItem _item = null;
        /// <summary>
        /// Progress numerator. Start(object) adds one for each METASTOCK step that succeeds, and
        /// GetContentThread adds one for each line whose paths all succeeded, both under _lk.
        /// GetContent divides it by _count to get the percentage it reports, so 3 finished units
        /// out of 12 report 25.
        /// </summary>
        double _compteur = 0.0;
        /// <summary>
        /// Progress denominator set by Start(object): the number of lines passed in, plus one for
        /// each METASTOCK step of the item. Those steps are fetched once each and produce no lines,
        /// so they need their own units. For example, 10 lines and 2 METASTOCK steps give 12.
        /// </summary>
        int _count = 0;
        /// <summary>
        /// When set by Init, Start(object) queues only the lines of this step (METASTOCK steps
        /// still run). The first successful GetContent for this step calls _StopDownload, so such a
        /// run ends after one successful fetch. When null, every step is processed.
        /// </summary>
        UrlStep _urlStepToLookFor = null;
        /// <summary>
        /// Time of day recorded by Init; within this class it is only read and written through
        /// StartTime.
        /// </summary>
        TimeSpan _startTime = new TimeSpan();
        /// <summary>
        /// Set to the same time of day as _startTime by Init; within this class it is only read and
        /// written through LastNotificationUpdate.
        /// </summary>
        TimeSpan _lastNotificationUpdate = new TimeSpan();
        /// <summary>
        /// Checked by the dispatch loop in Start(object) before each line is queued. While true,
        /// that loop sleeps in 500 ms steps, but lines already handed to the thread pool keep
        /// running.
        /// </summary>
        bool _isPaused = false;

        /// <summary>
        /// Stop request. It is set by _StopDownload and cleared again by Start(list). The dispatch
        /// loop, both ending loops of Start(object) and GetContent before each path all check it,
        /// so a stop takes effect between requests, not in the middle of one.
        /// </summary>
        bool _isToClose = false;

        /// <summary>
        /// True until the private GetContent overload runs for the first time. Until then the wait
        /// between requests is skipped, and web exceptions are logged only while it is still true.
        /// Nothing in this class sets it back to true, so only the very first request of the
        /// instance skips the wait.
        /// </summary>
        bool _firstURL = true;
        /// <summary>
        /// Lock shared by the dispatch thread and all pool workers for _currentThread, _compteur,
        /// _listDown and _cookies.
        /// </summary>
        object _lk = new object();
        /// <summary>
        /// Number of lines dispatched and not yet finished. The dispatch loop increments it before
        /// queuing a line, and GetContentThread decrements it in its finally block.
        /// HasThreadAvailable compares it against _maximumDownloadThread.
        /// </summary>
        int _currentThread = 0;
        /// <summary>
        /// Background thread running Start(object); a new one is created on every Start(list) call.
        /// </summary>
        Thread _th;

        /// <summary>
        /// Properties
        /// </summary>
        /// <summary>
        /// Gets the DownloadItem property.
        /// </summary>
        public DownloadItem Item
        {
            get { return _item; }
        }

        /// <summary>
        /// Gets the Compteur property.
        /// </summary>
        public double Compteur
        {
            get { return _compteur; }
        }

        /// <summary>
        /// Gets the Count property.
        /// </summary>
        public int Count
        {
            get { return _count; }
        }

        /// <summary>
        /// Gets the UrlStepToLookFor property.
        /// </summary>
        public UrlStep UrlStepToLookFor
        {
            get { return _urlStepToLookFor; }
        }

        /// <summary>
        /// Gets or sets the StartTime property.
        /// </summary>
        public TimeSpan StartTime
        {
            get { return _startTime; }
            // Overwrites the value Init records; nothing else in this class reads it.
            set { _startTime = value; }
        }

        /// <summary>
        /// Gets or sets the LastNotificationUpdate property.
        /// </summary>
        public TimeSpan LastNotificationUpdate
        {
            get { return _lastNotificationUpdate; }
            // Overwrites the value Init records; nothing else in this class reads it.
            set { _lastNotificationUpdate = value; }
        }


        /// <summary>
        /// Upper bound on lines downloading at the same time; the default of 1 makes lines run one
        /// after another.
        /// </summary>
        int _maximumDownloadThread = 1;
        public int MaximumDownloadThread
        {
            get { return _maximumDownloadThread; }
            // Clamped to the range 1 to 20, so 0 becomes 1 and 50 becomes 20.
            set { _maximumDownloadThread = Math.Max(1, Math.Min(20, value)); }
        }
        /// <summary>
        /// Initializes a new instance of the DownloadContentWorker class.
        /// </summary>
        public DownloadContentWorker()
        {
        }

        /// <summary>
        /// Initializes the DownloadItem that contains all informations
        /// </summary>
        /// <param name="item"></param>
        public void Init(DownloadItem item, UrlStep urlStepToLookFor)
        {
            // Must run before Start, because Start(object), GetContent and GetContentThread all
            // read _item and _urlStepToLookFor.
            _item = item;
            _urlStepToLookFor = urlStepToLookFor;
            _item.UpdateIfNeeded();


            // TimeOfDay holds only the clock time, so the value does not carry the date.
            _startTime = DateTime.Now.TimeOfDay;
            _lastNotificationUpdate = _startTime;
        }

        #region CallEvents
        /// <summary>
        /// Fire BrowsingPageInfo if exist
        /// </summary>
        /// <param name="urlStep"></param>
        /// <param name="message"></param>
        /// <param name="tag"></param>
        public void CallBrowsingPageInfo(UrlStep urlStep, string message, Object tag)
        {
            // Events with no subscriber are skipped. These Call* wrappers let the rest of the
            // class raise events without repeating the null check.
            if (BrowsingPageInfo != null)
                BrowsingPageInfo(urlStep, message, tag);
        }

        /// <summary>
        /// Fire BrowsingPageStarted if exist
        /// </summary>
        /// <param name="urlStep"></param>
        /// <param name="url"></param>
        /// <param name="isRetry"></param>
        /// <param name="tag"></param>
        public void CallBrowsingPageStarted(UrlStep urlStep, string url, bool isRetry, Object tag)
        {
            // isRetry is true when GetContent is being re-entered after the error handler answered
            // Retry.
            if (BrowsingPageStarted != null)
                BrowsingPageStarted(urlStep, url, isRetry, tag);
        }

        /// <summary>
        /// Fire BrowsingPageComplete if exist
        /// </summary>
        /// <param name="urlStep"></param>
        /// <param name="content"></param>
        /// <param name="completeUrl"></param>
        /// <param name="currentTicker"></param>
        /// <param name="currentDate"></param>
        /// <param name="progress"></param>
        /// <param name="progressMessage"></param>
        /// <param name="isLastURL"></param>
        /// <param name="tag"></param>
        public void CallBrowsingPageComplete(UrlStep urlStep, String content, String completeUrl, String currentTicker, DateTime currentDate, double progress, string progressMessage, bool isLastURL, Object tag)
        {
            // progress is a percentage computed in GetContent from _compteur and _count, and
            // isLastURL is true only for the final container of a line's final path.
            if (BrowsingPageComplete != null)
                BrowsingPageComplete(urlStep, content, completeUrl, currentTicker, currentDate, progress, progressMessage, isLastURL, tag);
        }

        /// <summary>
        /// Fire CallBrowsingError if exist
        /// </summary>
        /// <param name="urlStep"></param>
        /// <param name="message"></param>
        /// <param name="completeUrl"></param>
        /// <param name="tag"></param>
        public void CallBrowsingError(UrlStep urlStep, string message, string completeUrl, object tag, bool tryAgain)
        {
            // tryAgain tells the subscriber whether retrying looks useful. Any value the handler
            // returns is discarded here; GetContent calls the event directly when it needs that
            // answer.
            if (ErrorBrowsingPage != null)
                ErrorBrowsingPage(urlStep, message, completeUrl, tag, tryAgain);
        }
        #endregion

        /// <summary>
        /// Get Download Items
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static List<LineItemDownload> GetAllDownloadItems(DownloadItem item)
        {
            // Holds the ticker name for the current step; it is reset for every step.
            string tickerName;
            List<LineItemDownload> list = new List<LineItemDownload>();
            // Counts produced lines plus skipped METASTOCK steps across all steps; the total is
            // not returned.
            int executeFromNumber = 0;
            foreach (UrlStep step in item.UrlSteps)
            {
                tickerName = string.Empty;
                // A non-blank SymbolField that is not one of the three _TICKERANDNAME markers is
                // used as a fixed ticker name. Otherwise the name stays empty, and GetItems puts
                // each symbol in its place when the step has a Symbol field.
                if (step.SymbolField.Trim() != string.Empty && step.SymbolField != "_TICKERANDNAME_"
                    && step.SymbolField != "_TICKERANDNAME2_" && step.SymbolField != "_TICKERANDNAME3_")
                    tickerName = step.SymbolField;
                // Starts the recursion at field 0, so every combination of the step's field values
                // is appended to the same list.
                GetItems(ref list, item, step, tickerName, 0, ref executeFromNumber);
            }
            return list;
        }

        /// <summary>
        /// Builds the cross product of a step's Symbol, Date and Custom field values by recursion.
        /// Each call handles the field at index, writes each of its values into Valeur2 and
        /// recurses with the next index. When index passes the last field, the current Valeur2
        /// values are recorded as one line. For example, symbols A and B with dates d1, d2 and d3
        /// give six lines in the order A-d1, A-d2, A-d3, B-d1, B-d2, B-d3.
        /// </summary>
        private static void GetItems(ref List<LineItemDownload> list, DownloadItem item, UrlStep urlStep, string tickerName, int index, ref int executeFromNumber)
        {
            if (!(urlStep.ExecuteURLOnce))
            {
                // Once the list holds more than 100000 lines, further branches return without
                // adding anything, which cuts the expansion short.
                if (list.Count > 100000)
                    return;

                //For Example : META
                if (urlStep.ContentType == ContentType.METASTOCK)
                {
                    // METASTOCK steps yield no lines. Start(object) downloads them as a whole and
                    // counts them separately in _count.
                    executeFromNumber++;
                    return;
                }

                // Every branch of the body returns on its first pass, so the loop only handles the
                // field at index, and its condition serves as the test for having passed the last
                // field.
                for (int i = index; i < urlStep.UrlFields.Count; i++)
                {
                    if (urlStep.UrlFields[i].Type == UrlParamInfoType.Symbol)
                    {
                        // The index is advanced before recursing so the nested call starts at the
                        // next field.
                        index++;
                        foreach (string symbol in urlStep.UrlFields[i].GetElements(urlStep))
                        {
                            string s = symbol;
                            // The value written into the URL depends on SymbolField. For the three
                            // markers it is the ticker's Name1, Name2 or Name3, otherwise the
                            // ticker's Name. The raw symbol is used instead when the ticker is
                            // unknown, its Name is null, or the chosen name is null or blank.
                            TickerStruct ticker = TickerManagement.GetTicker(symbol);
                            if (ticker != null && ticker.Name != null)
                            {
                                if (urlStep.SymbolField == "_TICKERANDNAME_")
                                    s = ticker.Name1;
                                else if (urlStep.SymbolField == "_TICKERANDNAME2_")
                                    s = ticker.Name2;
                                else if (urlStep.SymbolField == "_TICKERANDNAME3_")
                                    s = ticker.Name3;
                                else
                                    s = ticker.Name;
                                s = s ?? string.Empty;
                                if (s.Trim() == string.Empty)
                                    s = symbol;
                            }
                            else
                                s = symbol;
                            // Valeur2 lives on the step's shared UrlParamInfo and is overwritten
                            // by each iteration. A line captures the values only when it is
                            // created, so after the loop the field is left holding the last
                            // symbol's value.
                            urlStep.UrlFields[i].Valeur2 = s;
                            // The raw symbol, not the display name s, is passed on as the ticker
                            // name of the resulting lines.
                            GetItems(ref list, item, urlStep, symbol, index, ref executeFromNumber);

                        }
                        return;
                    }
                    if (urlStep.UrlFields[i].Type == UrlParamInfoType.Date)
                    {
                        index++;
                        CreateDatesSettings dateSettings = (CreateDatesSettings)urlStep.UrlFields[i].Data;
                        foreach (string s in urlStep.UrlFields[i].GetElements(urlStep))
                        {
                            // Each date element in turn becomes the field's value for the nested
                            // expansion.
                            urlStep.UrlFields[i].Valeur2 = s;
                            GetItems(ref list, item, urlStep, tickerName, index, ref executeFromNumber);
                        }
                        return;
                    }
                    if (urlStep.UrlFields[i].Type == UrlParamInfoType.Custom)
                    {
                        index++;
                        foreach (string content in urlStep.UrlFields[i].GetElements(urlStep))
                        {
                            // Custom field elements are expanded the same way as dates.
                            urlStep.UrlFields[i].Valeur2 = content;
                            GetItems(ref list, item, urlStep, tickerName, index, ref executeFromNumber);
                        }
                        return;
                    }

                    // User Field
                    index++;
                    GetItems(ref list, item, urlStep, tickerName, index, ref executeFromNumber);
                    return;
                }
                // Reaching this point means every field has been visited, so the Valeur2 values
                // now describe one complete line.
                executeFromNumber++;
                // Get all Fields
                List<String> allFields = new List<String>();
                // Copies the values into a new list, so later overwrites of Valeur2 do not change
                // this line.
                foreach (UrlParamInfo field in urlStep.UrlFields)
                    allFields.Add(field.Valeur2);
                LineItemDownload lineItem = new LineItemDownload(urlStep, tickerName, allFields, urlStep.GetDefaultDate());
                list.Add(lineItem);
            }
            else
            {
                // Le 22/02/2013 ---------------------------
                if (urlStep.ContentType != ContentType.METASTOCK)
                {
                    // For a step fetched only once, a single line is built from the first element
                    // of each field, or from the field's Valeur when the field yields no elements.
                    // A METASTOCK step in this mode adds nothing and is not counted.
                    List<String> allFields = new List<String>();
                    List<string> liste;
                    foreach (UrlParamInfo field in urlStep.UrlFields)
                    {
                        liste = field.GetElements(urlStep);
                        if (liste.Count > 0)
                            allFields.Add(liste[0]);
                        else
                            allFields.Add(field.Valeur);
                    }
                    LineItemDownload lineItem = new LineItemDownload(urlStep, tickerName, allFields, urlStep.GetDefaultDate());
                    list.Add(lineItem);
                }
                // Le 22/02/2013 ---------------------------
            }
        }

        #region Threading stuffs
        /// <summary>
        /// Start the download threading service
        /// </summary>
        public void Start(List<LineItemDownload> list)
        {
            // The flags are reset under the lock before the worker thread exists, so a previous
            // stop request does not end the new run.
            lock (_lk)
            {
                _isToClose = false;
                _currentThread = 0;
            }

            // GetContentThread only reports a line whose Error is non-empty and does not download
            // it, so errors from an earlier run are cleared here to let those lines download
            // again.
            foreach (LineItemDownload li in list)
            {
                li.Error = string.Empty;
                li.NbErrors = 0;
            }

            // A fresh list of running lines is created before the thread starts, because the pool
            // workers add to it and the ending loop reads it.
            _listDown = new List<LineItemDownload>();
            // ParameterizedThreadStart binds to the Start(object) overload, which receives the
            // list as its argument.
            _th = new Thread(new ParameterizedThreadStart(Start));
            // As a background thread it does not keep the process alive when the application
            // exits.
            _th.IsBackground = true;
            _th.Start(list);
        }

        /// <summary>
        /// Pauses the service.
        /// </summary>
        /// <param name="id"></param>
        public void Pause(long id)
        {
            // A single flag covers the whole worker; the dispatch loop waits on it between lines.
            _isPaused = true;
        }

        /// <summary>
        /// Resumes the service.
        /// </summary>
        /// <param name="id"></param>
        public void Resume(long id)
        {
            // Clearing the flag lets the dispatch loop's 500 ms polling go on to the next line.
            _isPaused = false;
        }

        /// <summary>
        /// Determines whether the service is paused.
        /// </summary>
        /// <param name="id"></param>
        /// <returns>
        /// <c>true</c> if the service is paused; otherwise, <c>false</c>.
        /// </returns>
        public bool IsPaused(long id)
        {
            return _isPaused;
        }

        /// <summary>
        /// Runs on _th. It computes the progress total, walks the steps in order and dispatches the
        /// lines. It then waits either for all lines to finish, raising SendEnd, or, after a stop,
        /// for the running lines to drain, raising Stopped.
        /// </summary>
        public void Start(object o)
        {
            List<LineItemDownload> download = (List<LineItemDownload>)o;
            _compteur = 0;
            // Starts from the line count; the loop below adds one unit for each METASTOCK step.
            _count = download.Count;

            foreach (UrlStep urlStep in _item.UrlSteps)
            {
                if (urlStep.ContentType == ContentType.METASTOCK)
                    _count++;
            }


            // Referer handed to later lines. Only a METASTOCK step updates it, to that step's Url,
            // so lines of later steps are sent with the Url of the last METASTOCK step before
            // them.
            string prevUrl = string.Empty;
            foreach (UrlStep step in _item.UrlSteps)
            {
                if (step.ContentType == ContentType.METASTOCK)
                {
                    // METASTOCK steps are fetched synchronously on this thread over the item's
                    // start and end dates. A failure breaks out of the step loop, so no later step
                    // is processed at all.
                    URLPath urlPathStep = step.GetCompleteUrl(_item.Settings, _item.Settings.StartDate, _item.Settings.EndDate);
                    if (!GetContent(step, prevUrl, null, urlPathStep, "", step.GetDateDateField, false, true, false))
                        break;
                    // Counts the METASTOCK step as one finished progress unit.
                    lock (_lk) { _compteur++; }
                    prevUrl = step.Url;
                }
                else
                {
                    // If the user ask to update only one urlstep
                    if (_urlStepToLookFor == null || _urlStepToLookFor == step)
                    {
                        // Lines are matched to the current step by reference, so each step scans
                        // the whole list.
                        foreach (LineItemDownload li in download)
                        {
                            if (li.UrlStep == step)
                            {
                                // GetItems left the shared fields holding the last values it
                                // expanded. This loop puts back the line's own recorded Symbol,
                                // Date and Custom values, which Values holds at the same positions
                                // as UrlFields, before the line is queued.
                                for (int j = 0; j < li.UrlStep.UrlFields.Count; j++)
                                {
                                    UrlParamInfoType fieldType = li.UrlStep.UrlFields[j].Type;
                                    if (fieldType == UrlParamInfoType.Symbol ||
                                        fieldType == UrlParamInfoType.Date ||
                                        fieldType == UrlParamInfoType.Custom)
                                        li.UrlStep.UrlFields[j].Valeur2 = li.Values[j];
                                }
                                li.DefaultDate = li.UrlStep.GetDateDateField;
                                // The slot is counted before queuing, so HasThreadAvailable sees
                                // it as taken at once, even before the pool starts the work.
                                lock (_lk)
                                {
                                    _currentThread++;
                                }
                                // A stop request ends the dispatch of the current step's lines.
                                if (_isToClose)
                                    break;

                                if (_isPaused)
                                {
                                    // The paused message is sent once, then the loop polls every
                                    // 500 ms until Resume clears the flag.
                                    CallBrowsingPageInfo(li.UrlStep, "Paused...", li.Tag);
                                    while (_isPaused)
                                    {
                                        Thread.Sleep(500);
                                    }
                                }

                                // The line carries the referer that GetContent falls back on when
                                // a path has none of its own.
                                li.RefererURL = prevUrl;
                                // GetContentThread runs the line on a pool thread and frees its
                                // slot when done.
                                ThreadPool.QueueUserWorkItem(new WaitCallback(GetContentThread), li);
                                // A short pause between queued lines spaces out their start.
                                Thread.Sleep(100);
                                // Blocks until fewer than MaximumDownloadThread lines are running.
                                // With a maximum of 3 and 3 running, dispatch resumes only after
                                // one of them decrements _currentThread.
                                while (!HasThreadAvailable())
                                    Thread.Sleep(500);
                            }
                        }
                    }
                }
            }

            // Ending
            bool isFinished = false;
            // Waits, polling every 500 ms, for every dispatched line to finish. A stop request,
            // including the one GetContent makes for _urlStepToLookFor, ends this wait early,
            // leaving isFinished false unless the count was already zero.
            do
            {
                lock (_lk) { if (_currentThread == 0) { isFinished = true; break; } }
                Thread.Sleep(500);
            } while (!_isToClose);

            // After a stop, waits in 1 second steps until no line is still running and then raises
            // Stopped instead of SendEnd. When isFinished is already true this loop is skipped.
            while (!isFinished)
            {
                int count = 0;
                lock (_lk)
                {
                    count = _listDown.Count;
                }
                if (count == 0)
                {
                    Stopped();
                    return;
                }
                Thread.Sleep(1000);

            }
            // Reached only when every dispatched line finished before a stop was observed.
            SendEnd();
        }

        /// <summary>
        /// Reads the counter under the lock because pool workers change it concurrently.
        /// </summary>
        private bool HasThreadAvailable()
        {
            lock (_lk)
            {
                if (_currentThread < _maximumDownloadThread)
                    return true;
                return false;
            }
        }

        internal void _StopDownload()
        {
            // Sets the flag only; a request already in progress completes, and the flag is seen at
            // the next check in GetContent or Start(object).
            _isToClose = true;
        }

        /// <summary>
        /// Lines currently being handled by pool workers. Each worker adds and removes its own line
        /// under _lk, and the ending loop of Start(object) waits for the list to empty after a
        /// stop.
        /// </summary>
        List<LineItemDownload> _listDown = null;
        /// <summary>
        /// Pool-thread body for one line. It registers the line as running, works out the ticker's
        /// last stored date and runs the step's URL script. It then fetches either the default URL
        /// or every path the script produced. The line counts as finished in _compteur only when
        /// all of these succeeded.
        /// </summary>
        void GetContentThread(object o)
        {
            LineItemDownload li = (LineItemDownload)o;
            // Registering first lets the stop path in Start(object) wait for this line.
            lock (_lk)
            { 
                _listDown.Add(li);
            }
            try
            {

                // A line that already carries an error is only reported and is not downloaded.
                if (li.Error != string.Empty)
                {
                    CallBrowsingPageInfo(li.UrlStep, li.Error, li.Tag);
                }
                else
                {
                    // allSucceeded turns false when a path fails. Progress advances only
                    // when every path succeeded.
                    bool allSucceeded = true;
                    // Either the ticker's last stored date or the settings' end date, used as the
                    // end of the range that the script and the URL are built with.
                    DateTime tickerDate = GetContent_GetLastDateOfTicker(li.TickerName);

                    // Cleared so that only the paths produced by this run of the script are
                    // fetched.
                    li.URLPaths.Clear();
                    string erreur;

                    // After the call, a non-empty erreur means failure, and the number of entries
                    // in li.URLPaths decides between the default URL and the listed paths.
                    URLScriptForm.Execute(_item, li, _item.Settings.StartDate, tickerDate, li.UrlStep.URLScriptCompiled, out erreur);

                    if (erreur != string.Empty)
                    {
                        // The message stays on the line until the next Start(list) clears it.
                        li.Error = "Error in formula" + Environment.NewLine + erreur;
                        CallBrowsingPageInfo(li.UrlStep, li.Error, li.Tag);
                    }
                    else
                    {
                        // No script paths: one URL is built from the line's own URLPath, fetched
                        // as a single, final, non-progress request.
                        if (li.URLPaths.Count == 0)
                        {
                            URLPath urlPath = li.UrlStep.GetCompleteUrl(_item.Settings, li.URLPath, _item.Settings.StartDate, tickerDate, li.ParamInfoCopy);
                            if (!GetContent(li.UrlStep, li.RefererURL, li.Tag, urlPath, li.TickerName, li.DefaultDate, false, true, false))
                                allSucceeded = false;
                        }
                        else
                        {
                            int i = 0;
                            // With 3 paths, isProgress is true and the final-URL flag is false,
                            // false, then true, so only the last path can report isLastURL.
                            bool isProgress = li.URLPaths.Count > 1;
                            foreach (URLPath scriptPath in li.URLPaths)
                            {
                                URLPath urlPath = li.UrlStep.GetCompleteUrl(_item.Settings, scriptPath, _item.Settings.StartDate, tickerDate, li.ParamInfoCopy);
                                // PrepareURLPath is applied only to script-generated paths, not to
                                // the default URL above.
                                urlPath = li.UrlStep.PrepareURLPath(urlPath);
                                if (!GetContent(li.UrlStep, li.RefererURL, li.Tag, urlPath, li.TickerName, li.DefaultDate, isProgress, (i == li.URLPaths.Count - 1), false))
                                    allSucceeded = false;
                                i++;
                            }
                        }
                        if (allSucceeded)
                            lock (_lk) { _compteur++; }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and the line is not counted as finished; the finally
                // block still frees its slot.
                General.WriteLine(LogType.Always, LogLevel.Error, e.ToString());
            }
            finally
            {
                // Decrement is clamped at zero. It sits in the finally, so an exception that
                // escapes still frees this slot for the first ending loop in Start.
                lock (_lk)
                {
                    // Removing the line and freeing the slot happen under the same lock, so the
                    // ending loops in Start(object) see both together.
                    _listDown.Remove(li);
                    _currentThread = Math.Max(0, _currentThread - 1);
                }
            }
        }
        #endregion

        #region Download Content

        /// <summary>
        /// Unescapes the url.
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string Unescape(string url)
        {
            // Decodes percent escapes, so %20 becomes a space.
            return Uri.UnescapeDataString(url);
        }

        /// <summary>
        /// Returns the last date stored for a ticker, or the settings' EndDate when
        /// UseLastSymbolDate is off, the name is empty, the ticker is unknown, no storage name is
        /// set, or the storage holds no data. A table database header is tried first. Otherwise the
        /// storage name selects the intraday store, the tick store, or the ticker's own historical
        /// data. In each case the last element is taken as the latest date.
        /// </summary>
        internal DateTime GetContent_GetLastDateOfTicker(string tickerName)
        {
            // Missing settings are replaced by defaults so the reads below, and later reads of
            // _item.Settings, find an object.
            if (_item.Settings == null)
                _item.Settings = new DownloadItemSettings();
            DateTime tickerDate = _item.Settings.EndDate;
            if (_item.Settings.UseLastSymbolDate && tickerName != string.Empty && TickerManagement.IsTickerExist(tickerName))
            {
                string storageType = _item.Settings.LastSymbolDateDatabaseToUse;
                if (storageType != null)
                {
                    DatabaseHeader databaseHeader = TableDatabase.GetDatabaseHeader(storageType);
                    if (databaseHeader != null)
                    {
                        // The last date read from the table database for this ticker is used.
                        List<DateTime> d = TableDatabase.ReadDatesFromDatabase(TableDatabase.OpenConnection(databaseHeader), storageType, tickerName);
                        if (d != null && d.Count > 0)
                            tickerDate = d[d.Count - 1];
                    }
                    else
                    {
                        // Intraday database
                        if (string.Compare(storageType, "Intraday Database", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            // The intraday branch returns the last quote's date directly; an empty
                            // result falls through to EndDate.
                            IntradayDatabaseStorage.IntradayReadSettings readSettings = new IntradayDatabaseStorage.IntradayReadSettings(1, true, false);
                            QuoteStructIntraday quotes = IntradayDatabaseStorage.ReadIntradayData(tickerName, 18000, DateTime.MinValue, DateTime.MaxValue, readSettings);
                            if (quotes != null && quotes.date.Length > 0)
                                return quotes.date[quotes.date.Length - 1];
                        }
                        else if (string.Compare(storageType, "Tick Database", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            // The tick branch returns the last tick's date directly, reading the
                            // whole range from DateTime.MinValue to DateTime.MaxValue.
                            List<TickData> ticks = TickDatabaseStorage.ReadTickData(tickerName, DateTime.MinValue, DateTime.MaxValue,
                                false, true, 0, 1).List;
                            if (ticks != null && ticks.Count > 0)
                                return ticks[ticks.Count - 1].Date;
                        }
                        else
                        {
                            // Any other storage name loads the ticker's historical series and uses
                            // its last date, if any.
                            AbTickerData tickerData = TickerDataBuilder.Create(TickerManagement.GetTicker(tickerName));
                            if (tickerData != null)
                            {
                                tickerData.ImportHistoricalData();
                                DateTime[] dates = tickerData.GetTVectorDate();
                                if (dates.Length > 0)
                                    tickerDate = dates[dates.Length - 1];
                            }
                        }
                    }
                }
            }
            return tickerDate;
        }

        /// <summary>
        /// Fetches every path of one URLPath and raises BrowsingPageComplete for each resulting
        /// container. It returns true on success or when the error handler answers Continue. It
        /// returns false when a stop was requested, the handler answers Stop or gives another
        /// answer, or the hidden browser failed. A Retry answer re-enters this method with isRetry
        /// set.
        /// </summary>
        internal bool GetContent(UrlStep urlStep, string refererURL, object tag, URLPath urlPathStep, string currentTicker, DateTime currentDate, bool isProgress, bool bIsLastURL, bool isRetry)
        {
            if (_isToClose)
                return false;
            try
            {
                List<GetContentContainer> lstContainer = new List<GetContentContainer>();
                // Paths with browser actions go through a hidden browser created on the main
                // form's UI thread, because the browser control must live on that thread.
                if (urlPathStep.behavior.bFunctions.Count > 0)
                {
                    HiddenBrowser browser = null;
                    try
                    {
                        // The hidden browser is created on the main form's thread, so without a
                        // main form nothing can be fetched this way.
                        Form form = PlugIn.Instance.Host.GetMainForm();
                        if (form != null)
                        {
                            // Invoke blocks until the browser is created, shown and has started
                            // its first action on the UI thread.
                            form.Invoke(new MethodInvoker(
                                () =>
                                {
                                    browser = new HiddenBrowser(urlPathStep.behavior, this, urlStep, tag);
                                    browser.Show();
                                    browser.NextAction();
                                }
                                ));

                            // Polls once a second; after 121 polls t exceeds 120 seconds and the
                            // browser is closed through the UI thread, so one browser session
                            // lasts about two minutes at most.
                            TimeSpan t = TimeSpan.Zero;
                            while (!browser.IsClosed)
                            {
                                Thread.Sleep(1000);
                                t = t.Add(new TimeSpan(0, 0, 1));
                                if (t.TotalSeconds > 120)
                                {
                                    form.Invoke(new MethodInvoker(browser.Close));
                                    break;
                                }
                            }
                            // Each entry's Key is either a file path or the content itself, as its
                            // Value flag says, and GetContentFile turns it into containers.
                            if (browser.FilePaths.Count > 0)
                            {
                                for (int i = 0; i < browser.FilePaths.Count; i++)
                                    lstContainer.AddRange(GetContentFile(browser.FilePaths[i].Key, browser.FilePaths[i].Value, urlStep, "Downloaded file", tag));
                            }
                            else
                                lstContainer.Add(new GetContentContainer(string.Empty, string.Empty, "Empty"));
                        }
                        else
                            General.WriteLine(LogType.Always, LogLevel.Error, "Main form is null. Impossible to download (need to wait until the main form is loaded before trying to download a page as the page will be loaded in the main form as a hidden browser.");
                    }
                    catch (Exception ex)
                    {
                        General.WriteLine(LogType.Always, LogLevel.Error, ex.ToString());
                        string s = string.Empty;
                        // The first downloaded file, if any, is reported as the URL of the
                        // failure. The handler's answer is not used here, and the method returns
                        // false.
                        if (browser != null && browser.FilePaths != null)
                            s = browser.FilePaths.Count > 0 ? browser.FilePaths[0].Key : string.Empty;
                        if (browser != null)
                            ErrorBrowsingPage(urlStep, ex.Message, s, tag, false);
                        else
                            ErrorBrowsingPage(urlStep, ex.Message, string.Empty, tag, false);
                        return false;
                    }
                }
                else
                {
                    string prevUrl = string.Empty;

                    // Paths are fetched in order, with the stop flag checked before each one.
                    for (int i = 0; i < urlPathStep.Paths.Count; i++)
                    {
                        // Check if we need to squit the downloading thread
                        if (_isToClose)
                            return false;

                        string url = urlPathStep.Paths[i].URL;
                        // Clearing here means only the containers of the last path in the loop
                        // reach the completion events below.
                        lstContainer.Clear();
                        CallBrowsingPageStarted(urlStep, url, isRetry, tag);

                        // Referer priority: the path's own RefererURL, then the caller's
                        // refererURL, then the previous path's URL. With no caller referer and
                        // none on the paths, the first path is sent without one and the second
                        // gets the first path's URL.
                        string refererUrl = refererURL;
                        if (string.IsNullOrEmpty(refererURL))
                            refererUrl = prevUrl;

                        if (!string.IsNullOrEmpty(urlPathStep.Paths[i].RefererURL))
                            refererUrl = urlPathStep.Paths[i].RefererURL;

                        prevUrl = url;

                        // The path's ProgressMessage fills the inner overload's currentTicker
                        // parameter, so it is the text shown in the wait and info messages and
                        // stored with RSS containers.
                        lstContainer.AddRange(GetContent(url, urlPathStep.Paths[i].CustomPostFields, refererUrl, urlStep, urlPathStep.Paths[i].ProgressMessage, tag));
                    }
                }

                int j = 0;
                foreach (GetContentContainer container in lstContainer)
                {
                    // Only the last container of the last path, for the caller's final URL, is
                    // marked as the last URL.
                    bool isLastURL = bIsLastURL && j == lstContainer.Count - 1;
                    CallBrowsingPageComplete(urlStep, container.Content, container.URLFileName, currentTicker, currentDate,
                        ((_compteur / _count) * 100), container.ProgressMessage, isLastURL, tag);

                    j++;
                }

                // Both branches return true; a match also stops the whole run after this one
                // successful fetch.
                if (urlStep == _urlStepToLookFor)
                {
                    _StopDownload();
                    return true;
                }
                return true;
            }
            catch (Exception ex)
            {
                if (ex is WebException || ex is IOException)
                {
                    // Decide if we retry
                    bool tryAgain = false;
                    // For a WebException the error text is the status name, otherwise the
                    // exception message.
                    string error = ex is WebException ? ((WebException)ex).Status.ToString() : ex.Message;
                    if (_firstURL)
                        General.WriteLine(LogType.Always, LogLevel.Error, "WEBEXCEPTION| " + ex.Message);
                    // Protocol errors get friendlier text. Only a progress request on its final
                    // URL is flagged as worth retrying; a single request or an intermediate path
                    // only suggests connecting.
                    if (ex is WebException && ((WebException)ex).Status == WebExceptionStatus.ProtocolError)
                    {
                        if (!isProgress)
                            error = "You might need to connect";
                        else
                        {
                            if (bIsLastURL)
                            {
                                error = "Error downloading URL! You may need to connect or the URL is invalid.";
                                tryAgain = true;
                            }
                            else
                            {
                                error = "You might need to connect";
                            }
                        }
                    }

                    // The subscriber's answer decides the result. Continue counts this fetch as a
                    // success, Stop and any other answer make it a failure, and Retry repeats the
                    // whole URLPath with isRetry true, as many times as the handler keeps
                    // answering Retry.
                    ErrorBrowsingResponse answer = ErrorBrowsingPage(urlStep, error, urlPathStep.Paths[0].URL, tag, tryAgain);
                    {
                        if (answer == ErrorBrowsingResponse.Continue)
                            return true;
                        if (answer == ErrorBrowsingResponse.Stop)
                            return false;
                        if (answer == ErrorBrowsingResponse.Retry)
                            return GetContent(urlStep, refererURL, tag, urlPathStep, currentTicker, currentDate, isProgress, bIsLastURL, true);
                        return false;
                    }
                }
                else
                {
                    // Other exceptions are logged in full and reported as an unknown error without
                    // a retry hint.
                    General.WriteLine(LogType.Always, LogLevel.Error, ex.ToString());

                    ErrorBrowsingResponse answer = ErrorBrowsingPage(urlStep, "Unknown Error", urlPathStep.Paths[0].URL, tag, false);
                    if (answer == ErrorBrowsingResponse.Continue)
                        return true;
                    if (answer == ErrorBrowsingResponse.Stop)
                        return false;
                    if (answer == ErrorBrowsingResponse.Retry)
                        return GetContent(urlStep, refererURL, tag, urlPathStep, currentTicker, currentDate, isProgress, bIsLastURL, true);
                    return false;
                }
            }
        }

        /// <summary>
        /// Uses reflection on System.Net's internal configuration section to turn on unsafe header
        /// parsing for the whole process. It returns true only when the internal type, its Section
        /// property and its useUnsafeHeaderParsing field were all found and the field was set.
        /// </summary>
        internal static bool UnlockUnsafeHeaderParsing()
        {
            Assembly httpRuntime = Assembly.GetAssembly(typeof(System.Net.Configuration.SettingsSection));
            if (httpRuntime != null)
            {
                Type configContainerType = httpRuntime.GetType("System.Net.Configuration.SettingsSectionInternal");
                if (configContainerType != null)
                {
                    object configContainer = configContainerType.InvokeMember("Section",
                        BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.GetProperty,
                        null, null, new object[] { });
                    if (configContainer != null)
                    {
                        FieldInfo useUnsafeHeaderParsing = configContainerType.GetField("useUnsafeHeaderParsing", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (useUnsafeHeaderParsing != null)
                        {
                            useUnsafeHeaderParsing.SetValue(configContainer, true);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Converts a MetaStock directory into text, with one container per symbol that has rows,
        /// first the end-of-day symbols, then the intraday ones. Each row becomes a line of ticker,
        /// day, open, high, low, close, volume and open interest joined by the step's separator,
        /// using the invariant culture so decimals use a dot. A NaN volume or open interest is
        /// written as 0, so with a ';' separator a row reads like
        /// XYZ;&lt;day&gt;;10.5;11;10;10.75;1200;0.
        /// </summary>
        public static List<GetContentContainer> GetContentFromMetastock(string directory, UrlStep urlStep)
        {
            List<GetContentContainer> lstContainer = new List<GetContentContainer>();
            string separator = ParserClass.GetSeparator(urlStep.Settings);

            MetaStockReader metaStockReader = new MetaStockReader();
            metaStockReader.AddPath(directory);

            foreach (string tickerCode in metaStockReader.Storage.Eod.Keys)
            {
                MetaStockTable table = metaStockReader.ReadSymbolEOD(tickerCode);
                // Symbols that cannot be read or have no rows yield no container.
                if (table != null)
                {
                    if (table.Count > 0)
                    {
                        StringBuilder sb = new StringBuilder();
                        for (int i = 0; i < table.Count; i++)
                        {
                            MetaStockRow row = table[i];
                            string line = tickerCode
                                + separator + row.Day.ToString(System.Globalization.CultureInfo.InvariantCulture)
                                + separator + row.Open.ToString(System.Globalization.CultureInfo.InvariantCulture)
                                + separator + row.High.ToString(System.Globalization.CultureInfo.InvariantCulture)
                                + separator + row.Low.ToString(System.Globalization.CultureInfo.InvariantCulture)
                                + separator + row.Close.ToString(System.Globalization.CultureInfo.InvariantCulture)
                                + separator + (double.IsNaN(row.Volume) ? 0 : row.Volume).ToString(System.Globalization.CultureInfo.InvariantCulture)
                                + separator + (double.IsNaN(row.OpenInterest) ? 0 : row.OpenInterest).ToString(System.Globalization.CultureInfo.InvariantCulture);
                            sb.AppendLine(line);
                        }

                        lstContainer.Add(new GetContentContainer(sb.ToString(), "Downloaded File. " + tickerCode, "Downloaded file to " + tickerCode + ".str"));
                    }
                }
            }
            // Intraday symbols are written with the same column layout as the end-of-day ones.
            foreach (string tickerCode in metaStockReader.Storage.Intraday.Keys)
            {
                int dayStart = int.MaxValue;
                MetaStockTable table = metaStockReader.ReadSymbolIntraday(tickerCode, ref dayStart);
                if (table != null)
                {
                    if (table.Count > 0)
                    {
                        StringBuilder sb = new StringBuilder();
                        for (int i = 0; i < table.Count; i++)
                        {
                            MetaStockRow row = table[i];
                            string line = tickerCode
                                + separator + row.Day.ToString(System.Globalization.CultureInfo.InvariantCulture)
                                + separator + row.Open.ToString(System.Globalization.CultureInfo.InvariantCulture)
                                + separator + row.High.ToString(System.Globalization.CultureInfo.InvariantCulture)
                                + separator + row.Low.ToString(System.Globalization.CultureInfo.InvariantCulture)
                                + separator + row.Close.ToString(System.Globalization.CultureInfo.InvariantCulture)
                                + separator + (double.IsNaN(row.Volume) ? 0 : row.Volume).ToString(System.Globalization.CultureInfo.InvariantCulture)
                                + separator + (double.IsNaN(row.OpenInterest) ? 0 : row.OpenInterest).ToString(System.Globalization.CultureInfo.InvariantCulture);
                            sb.AppendLine(line);
                        }

                        lstContainer.Add(new GetContentContainer(sb.ToString(), "Downloaded File. " + tickerCode, "Downloaded file to " + tickerCode + ".str"));
                    }
                }
            }
            return lstContainer;
        }

        /// <summary>
        /// Holds the five fixed RSS columns of one item, each empty until a matching field is
        /// found.
        /// </summary>
        public class RSSItem_
        {
            public string date = string.Empty; // From pubDate
            public string title = string.Empty;
            public string description = string.Empty;
            public string category = string.Empty;
            public string link = string.Empty;
        }
        /// <summary>
        /// Turns an RSS stream into separator-joined lines, one per item. The date, title,
        /// description, category and link come first, then any other fields of the item, each
        /// preceded by a separator. Every value except the date goes through GetValue, so the
        /// separator, tags and newlines are removed. The last line gets no trailing newline.
        /// </summary>
        public static string GetContentFromRss(Stream stream, UrlStep urlStep)
        {
            List<Dictionary<string, string>> list = ReadRssItems(stream);

            string separator = ParserClass.GetSeparator(urlStep.Settings);

            StringBuilder sb = new StringBuilder();
            RSSItem_ item;
            Dictionary<string, string> dic;
            string content;

            for (int j = 0; j < list.Count; j++)
            {
                dic = list[j];
                item = new RSSItem_();

                content = string.Empty;
                foreach (string field in dic.Keys)
                {
                    // ReadRssItems stores names in lower case, so "pubDate" is lowered before
                    // comparing.
                    if (field == "pubDate".ToLowerInvariant())
                    {
                        try
                        {
                            DateTime d = Rfc822DateTime.FromString(dic["pubDate".ToLowerInvariant()]);
                            // The parsed date is written without zero padding, as year/month/day
                            // hour:minute:second, so month 3 and minute 5 appear as 3 and 5.
                            item.date = d.Year.ToString() + "/" + d.Month.ToString() + "/" + d.Day.ToString() + " " + d.Hour.ToString() + ":" + d.Minute.ToString() + ":" + d.Second.ToString();
                        }
                        catch
                        {
                            // An unparseable date is kept as its raw text.
                            item.date = dic["pubDate".ToLowerInvariant()];
                        }
                    }
                    else if (field == "title".ToLowerInvariant())
                        item.title = dic["title".ToLowerInvariant()];
                    else if (field == "description".ToLowerInvariant())
                        item.description = dic["description".ToLowerInvariant()];
                    else if (field == "category".ToLowerInvariant())
                        item.category = dic["category".ToLowerInvariant()];
                    else if (field == "link".ToLowerInvariant())
                        item.link = dic["link".ToLowerInvariant()];
                    else
                        content += separator + GetValue(dic[field], separator);

                }

                content = item.date
                    + separator + GetValue(item.title, separator)
                    + separator + GetValue(item.description, separator)
                    + separator + GetValue(item.category, separator)
                    + separator + GetValue(item.link, separator)
                    + content;

                if (j == list.Count - 1)
                    sb.Append(content);
                else
                    sb.AppendLine(content);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Streams the XML and collects one dictionary per item element, keyed by lower-cased
        /// element names, prefixes included. Elements before the first item are ignored, and any
        /// element after an item opens is added to the latest item. Repeated names are numbered:
        /// three category elements give category, category.1 and category.2, because the base
        /// name's counter grows and each new key gets its own counter.
        /// </summary>
        public static List<Dictionary<string, string>> ReadRssItems(Stream stream)
        {
            Dictionary<string, string> item = null;
            Dictionary<string, int> fieldsNumber = new Dictionary<string, int>();
            List<Dictionary<string, string>> items = new List<Dictionary<string, string>>();

            using (XmlReader reader = XmlReader.Create(stream))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        string fullName = reader.Name.Trim().ToLowerInvariant();
                        if (fullName == "item")
                        {
                            // Opening a new item stores the previous one, even when it is empty.
                            if (item != null)
                                items.Add(item);
                            item = new Dictionary<string, string>();
                            fieldsNumber = new Dictionary<string, int>();
                        }
                        else if (item != null)
                        {
                            // Advances to the child text node. An element with no text yields the
                            // next node's value, which may be empty; an empty element such as
                            // <category/> is not read past and gives its own empty value.
                            if (!reader.IsEmptyElement)
                                reader.Read();
                            if (fieldsNumber.ContainsKey(fullName))
                            {
                                fieldsNumber[(fullName)]++;
                                fullName = fullName + "." + fieldsNumber[(fullName)];
                            }

                            if (!item.ContainsKey(fullName))
                            {
                                item.Add(fullName, reader.Value);
                                fieldsNumber.Add(fullName, 0);
                            }
                        }
                    }
                }
                // The last item is added only when it holds at least one field.
                if (item != null && item.Count > 0)
                    items.Add(item);
            }

            return items;
        }

        /// <summary>
        /// Content is read accordingly to URL
        /// </summary>
        /// <param name="urlPath">Url Or Path</param>
        /// <param name="postFields"></param>
        /// <param name="refererURL"></param>
        /// <param name="urlStep"></param>
        /// <param name="currentTicker"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        private List<GetContentContainer> GetContent(string urlPath, List<UrlParamInfo> postFields, string refererURL, UrlStep urlStep, string currentTicker, Object tag)
        {
            // Protocol 1 covers both http and https because only the "http" prefix is checked; 2
            // is FTP, and anything else is treated as a local path.
            int protocol = 0;
            if (urlPath.ToLower().StartsWith("http"))
                protocol = 1;
            else if (urlPath.ToLower().StartsWith("ftp://"))
                protocol = 2;

            List<GetContentContainer> lstContainer = new List<GetContentContainer>();

            // The delay is skipped for the first request of the instance; "@0" is sent as literal
            // text.
            if (_item.NumberOfSecondsToWaitBetweenRequests > 0 && !_firstURL)
            {
                if (currentTicker != string.Empty)
                {
                    // Send a message about the download of the page
                    CallBrowsingPageInfo(urlStep, currentTicker + ": wait @0 seconds", tag);
                }
                else
                {
                    // Send a message about the download of the page
                    CallBrowsingPageInfo(urlStep, "Wait @0 seconds", tag);
                }
                if (_item.NumberOfSecondsToWaitBetweenRequests > 0)
                    System.Threading.Thread.Sleep(_item.NumberOfSecondsToWaitBetweenRequests * 1000);
            }
            if (currentTicker != string.Empty)
            {
                // Send a message about the download of the page
                CallBrowsingPageInfo(urlStep, currentTicker, tag);
            }
            else
            {
                CallBrowsingPageInfo(urlStep, "Downloaded file", tag);
            }

            // From here on, every request waits the configured delay.
            _firstURL = false;

            Stream strm = null;
            WebResponse response = null;
            try
            {
                // File
                if (protocol == 0)
                {
                    // A METASTOCK step whose path is an existing directory is read as a MetaStock
                    // database and returns early. Otherwise the path is opened as a file.
                    if (urlStep.ContentType == ContentType.METASTOCK)
                    {
                        string directory = urlPath;
                        if (Directory.Exists(directory))
                        {
                            return GetContentFromMetastock(directory, urlStep);
                        }
                    }
                    strm = new FileStream(urlPath, FileMode.Open, FileAccess.Read);
                }
                else
                {
                    if (protocol == 2)
                    {
                        // FTP downloads use ASCII transfer, no keep-alive and a timeout of
                        // 6,000,000 ms, which is 100 minutes.
                        FtpWebRequest req = (FtpWebRequest)WebRequest.Create(urlPath);
                        req.Timeout = 6000000;

                        req.KeepAlive = false;
                        req.Method = WebRequestMethods.Ftp.DownloadFile;
                        req.UseBinary = false;
                        // A proxy is used when the item has a proxy list and the chosen entry is
                        // not "No Proxy".
                        if (_item.Proxies != null && _item.Proxy != "No Proxy")
                        {
                            req.Proxy = new WebProxy(_item.Proxy);
                        }
                        response = req.GetResponse();
                    }
                    else
                    {
                        // Run before the request is created, so the URI is parsed with the
                        // adjusted http and https parsers.
                        UriParserFixer(urlPath);
                        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(urlPath);

                        // A fixed user agent is sent unless the step's request headers set one,
                        // since RequestHeadersSetter runs afterwards and overwrites UserAgent.
                        req.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 6.1; Trident/4.0; .NET CLR 1.1.4322; EvlaRia; QualaTrar; http://www.veltelin.com)";
                        // Delete cookies from previous download
                        req.CookieContainer = new CookieContainer();
                        // Each request gets a new container seeded from the shared cookies, read
                        // under the lock because other lines may be merging cookies at the same
                        // time.
                        lock (_lk)
                        {
                            if (_cookies != null && _cookies.Count > 0)
                                req.CookieContainer.Add(_cookies);
                        }

                        // Specify where we come from before downloading CSV file
                        if (!string.IsNullOrEmpty(refererURL))
                        {
                            try
                            {
                                // A referer value the request rejects is logged and the request
                                // goes on without it.
                                req.Referer = refererURL;
                            }
                            catch (Exception ex)
                            {
                                General.WriteLine(LogType.Always, LogLevel.Error, ex.ToString());
                            }
                        }
                        // Same 100-minute timeout as FTP; redirects are followed automatically.
                        req.Timeout = 6000000;
                        req.AllowAutoRedirect = true;

                        // With no POST encoding and no POST fields, the request is a plain GET.
                        if (urlStep.EncodingTypeForPostMethod == null && postFields == null)
                        {

                            req.Method = "GET";
                            RequestHeadersSetter(req, urlStep, Encoding.UTF8);
                        }
                        else
                        {
                            // Default
                            string encodingPost = "iso-8859-1";
                            // POST encoding defaults to ISO-8859-1 when the step's encoding name
                            // is null or blank; an unknown name throws inside GetEncoding and
                            // leaves UTF-8 in place.
                            if (urlStep.EncodingTypeForPostMethod != null)
                                encodingPost = urlStep.EncodingTypeForPostMethod.Trim() == string.Empty ? "iso-8859-1" : urlStep.EncodingTypeForPostMethod;
                            System.Text.Encoding enco = Encoding.UTF8;
                            try
                            {
                                enco = System.Text.Encoding.GetEncoding(encodingPost) ?? Encoding.UTF8;
                            }
                            catch (Exception)
                            {
                            }
                            req.Method = "POST";
                            RequestHeadersSetter(req, urlStep, enco);

                            // Fields given with the path take precedence; otherwise the step's own
                            // URL fields form the body.
                            List<UrlParamInfo> list = postFields;
                            if (postFields == null)
                                list = urlStep.UrlFields;

                            string value = string.Empty;
                            // Values are joined with &; symbols, dates, custom values, logins and
                            // passwords are URL-encoded, while a plain field's value (as recorded,
                            // already encoded) goes as it stands. A blank field name sends the value
                            // alone.
                            foreach (UrlParamInfo field in list)
                            {
                                if (field.Field.Trim().Length == 0)
                                    value = value + field.Valeur2 + "&";
                                else
                                    value = value + field.Field + "=" + (field.Type == UrlParamInfoType.Nothing ? field.Valeur2 : System.Web.HttpUtility.UrlEncode(field.Valeur2, enco)) + "&";
                            }
                            // With fields a (plain, 1) and b (symbol, "x y"), the body becomes
                            // a=1&b=x+y once the trailing & is removed, since UrlEncode writes a
                            // space as +.
                            if (value.EndsWith("&"))
                                value = value.Substring(0, value.Length - 1);
                            // The body is encoded with the same encoding used for the
                            // URL-encoding, and ContentLength is set before the request stream is
                            // opened.
                            byte[] requestBytes = enco.GetBytes(value);
                            req.ContentLength = requestBytes.Length;

                            Stream os = req.GetRequestStream();
                            os.Write(requestBytes, 0, requestBytes.Length);
                            os.Close();
                        }

                        if (_item.Proxies != null && _item.Proxy != "No Proxy")
                        {
                            req.Proxy = new WebProxy(_item.Proxy);
                        }
                        // HTTP error statuses surface here as a WebException with status
                        // ProtocolError, which the calling GetContent turns into the connect
                        // messages.
                        response = req.GetResponse();
                        HttpWebResponse httpResponse = (HttpWebResponse)response;

                        // Forcing the path to "/" lets these cookies be sent to every path of the
                        // host on later requests.
                        foreach (Cookie theCookie in httpResponse.Cookies)
                            theCookie.Path = "/";

                        // The cookies are shared by the lines downloading at the same time.
                        lock (_lk)
                        {
                            // Merges by name. A known name has its value replaced, an unknown one
                            // is appended afterwards, so cookie "sid" from a response updates the
                            // stored "sid" while a new "lang" is added.
                            if (httpResponse.Cookies.Count > 0)
                            {
                                if (_cookies == null)
                                    _cookies = httpResponse.Cookies;
                                else
                                {
                                    List<Cookie> newCookies = new List<Cookie>();
                                    foreach (Cookie responseCookie in httpResponse.Cookies)
                                    {
                                        bool isBreak = false;
                                        foreach (Cookie knownCookie in _cookies)
                                        {
                                            if (knownCookie.Name == responseCookie.Name)
                                            {
                                                knownCookie.Value = responseCookie.Value;
                                                isBreak = true;
                                                break;
                                            }
                                        }
                                        if (!isBreak)
                                            newCookies.Add(responseCookie);
                                    }
                                    foreach (Cookie cookie in newCookies)
                                        _cookies.Add(cookie);

                                }
                            }
                        }
                    }
                }

                string contentType = string.Empty;
                // RSS is parsed directly from the response, or the local file, and returns early.
                // Parse errors become the content text rather than an exception.
                if (urlStep.ContentType == ContentType.RSS)
                {
                    try
                    {
                        // RSS uses the response stream for HTTP and FTP, or the file stream for a
                        // local path. It returns a single container and never reaches
                        // ReceiveProcess.
                        string s = GetContentFromRss(response == null ? strm : response.GetResponseStream(), urlStep);
                        lstContainer.Add(new GetContentContainer(s, urlPath, currentTicker));
                        return lstContainer;
                    }
                    catch (WebException exc)
                    {
                        // Read or parse failures become the container's content instead of
                        // propagating to the caller's retry logic.
                        lstContainer.Add(new GetContentContainer(exc.Message, urlPath, currentTicker));
                        return lstContainer;
                    }
                    catch (Exception ex)
                    {
                        lstContainer.Add(new GetContentContainer("Error in XML file" + ex.Message, urlPath, currentTicker));
                        return lstContainer;
                    }

                }

                if (protocol != 0)
                {
                    if (protocol == 2)
                    {
                        if (urlPath.ToLowerInvariant().EndsWith(".xls"))
                            contentType = "csv";
                        strm = response.GetResponseStream();
                    }
                    else
                    {
                        // The lower-cased HTTP content type lets ReceiveProcess detect Excel
                        // responses for CSV_EXCEL steps.
                        contentType = response.ContentType.ToLowerInvariant();
                        strm = response.GetResponseStream();
                    }
                }

                // Local files reach here with an empty content type.
                return ReceiveProcess(urlPath, urlStep, currentTicker, contentType, strm, lstContainer);
            }
            finally
            {
                // Closing errors of type NotSupportedException are ignored so they do not replace
                // the method's result or exception.
                try
                {
                    if (response != null)
                        response.Close();

                    if (strm != null)
                        strm.Close();
                }
                catch (NotSupportedException) { }
            }
        }

        /// <summary>
        /// This method need to be called because of an error: URI have unsafe characters
        /// Ex: http://chart.stockscharts.com/basicchart.php?symb=$ind.cycle&cmd=R&e_x=1&e_p={Date}&e_v=0&e_y=0&e_a=L&p=W&b=5&f=s16&i=p35&x=80&y=0&a=n253996541&e=.csv
        /// Ex: http://finance.yahoo.com/d/quotes.csv?s={TICKERLIST}&f=sl1d1t1c1ohgv&e=.csv&a=34
        /// </summary>
        /// <param name="url"></param>
        void UriParserFixer(string url)
        {
            // Acts only on URLs ending in "/" or containing "$". Through reflection it clears one
            // bit in the flags of the process-wide http and https URI parsers, which affects every
            // URI parsed afterwards in the process. Any reflection failure is silently ignored.
            if (url != null)
            {
                url = url.Trim();
                if (url.EndsWith("/") || url.Contains("$"))
                {
                    try
                    {
                        FieldInfo fieldInfo;
                        MethodInfo methodInfo = typeof (UriParser).GetMethod("GetSyntax",
                                                                             BindingFlags.Static | BindingFlags.NonPublic);
                        fieldInfo = typeof (UriParser).GetField("m_Flags",
                                                                BindingFlags.Instance | BindingFlags.NonPublic);
                        if (methodInfo != null && fieldInfo != null)
                        {
                            foreach (string part in new string[] {"http", "https"})
                            {
                                var scheme = (UriParser) methodInfo.Invoke(null, new object[] {part});
                                if (scheme != null)
                                {
                                    int flagsValue = (int) fieldInfo.GetValue(scheme);

                                    // Clear the parsing flag
                                    if ((flagsValue & 0x1000000) != 0)
                                    {
                                        fieldInfo.SetValue(scheme, flagsValue & ~(0x1000000));
                                    }
                                }
                                
                            }
                            
                        }
                    }
                    catch
                    {
                        // Do nothing
                    }
                }
            }
        }

        /// <summary>
        /// Get the content of the file or of the given text
        /// </summary>
        /// <param name="fileName">Path of the file, or the content itself</param>
        /// <param name="isPath">true for path</param>
        /// <param name="step"></param>
        /// <param name="refererURL"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        private List<GetContentContainer> GetContentFile(string fileName, bool isPath, UrlStep step, string refererURL, Object tag)
        {
            List<GetContentContainer> lstContainer = new List<GetContentContainer>();


            if (_item.NumberOfSecondsToWaitBetweenRequests > 0 && !_firstURL)
            {
                if (refererURL != string.Empty)
                {
                    // Send a message about the download of the page
                    CallBrowsingPageInfo(step, refererURL + ": wait @0 seconds", tag);
                }
                else
                {
                    // Send a message about the download of the page
                    CallBrowsingPageInfo(step, "Wait @0 seconds", tag);
                }
                if (_item.NumberOfSecondsToWaitBetweenRequests > 0)
                    System.Threading.Thread.Sleep(_item.NumberOfSecondsToWaitBetweenRequests * 1000);
            }
            if (refererURL != string.Empty)
            {
                // Send a message about the download of the page
                CallBrowsingPageInfo(step, refererURL, tag);
            }
            else
            {
                CallBrowsingPageInfo(step, "Downloaded file", tag);
            }

            if (isPath)
            {
                // A path that does not exist produces no container at all.
                if (System.IO.File.Exists(fileName))
                {
                    using (FileStream str = new FileStream(fileName, FileMode.Open))
                    {
                        ReceiveProcess(fileName, step, refererURL, string.Empty, str, lstContainer);
                    }
                }
            }
            else
            {
                // Text content is encoded with the system default encoding and parsed as if it had
                // been downloaded.
                Stream str = new MemoryStream(System.Text.Encoding.Default.GetBytes(fileName));
                ReceiveProcess("Downloaded File", step, refererURL, string.Empty, str, lstContainer);
            }

            System.Threading.Thread.Sleep(1000);
            return lstContainer;
        }


        /// <summary>
        /// Returns content from receiving the url
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="step"></param>
        /// <param name="refererURL"></param>
        /// <param name="contentType"></param>
        /// <param name="strm"></param>
        /// <param name="lstContainer"></param>
        /// <returns></returns>
        private List<GetContentContainer> ReceiveProcess(string fileName, UrlStep step, string refererURL, string contentType, Stream strm, List<GetContentContainer> lstContainer)
        {
            string content = string.Empty;
            // Check if the file is an excel file
            bool isExcelFile = false;
            // EXCEL steps are always converted. CSV_EXCEL steps are converted only when the HTTP
            // content type names Excel or octet-stream, so local files and FTP downloads of such
            // steps are read as text.
            if (step.ContentType == ContentType.EXCEL)
                isExcelFile = true;
            else if (step.ContentType == ContentType.CSV_EXCEL && (contentType.StartsWith("application/vnd.ms-excel") || contentType.Contains("application/octet-stream")))
                isExcelFile = true;

            // ZIP file
            if (step.ContentType == ContentType.ZIP)
            {
                // Read ZIP file
                byte[] buffer = ReadFullStream(strm);
                try
                {
                    using (Ionic.Zip.ZipFile zipfile = Ionic.Zip.ZipFile.Read(new MemoryStream(buffer)))
                    {
                        // Each file entry is decoded with the system default encoding plus a
                        // trailing newline. A single-entry archive keeps the source name;
                        // otherwise each container is named after its entry.
                        foreach (ZipEntry zipfileentry in zipfile)
                        {
                            if (!zipfileentry.IsDirectory)
                            {
                                string entryContent = string.Empty;
                                byte[] entryBuffer = ReadFullStream(zipfileentry.OpenReader());
                                entryContent += Encoding.Default.GetString(entryBuffer);
                                entryContent += Environment.NewLine;

                                lstContainer.Add(new GetContentContainer(entryContent, zipfile.Count == 1 ? fileName : zipfileentry.FileName, refererURL));
                            }
                        }
                        // An archive with no file entries falls through to the single, empty
                        // container added at the end.
                        if (lstContainer.Count > 0)
                            return lstContainer;
                    }
                }
                catch (Exception)
                {
                    // Old method
                    try
                    {

                        // Data that the ZIP reader rejects is tried as a gzip stream; if that also
                        // fails, the error text becomes the content.
                        int offset = 0;
                        using (MemoryStream stream = new MemoryStream(buffer, offset, buffer.Length - offset))
                        {
                            stream.Position = 0;
                            using (GZipStream compressStream = new GZipStream(stream, CompressionMode.Decompress))
                            {
                                byte[] clientData = ReadFullStream(compressStream);

                                string txt = Encoding.Default.GetString(clientData);
                                lstContainer.Add(new GetContentContainer(txt, fileName, refererURL));
                                return lstContainer;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        General.WriteLine(LogType.Always, LogLevel.Error, ex.ToString());
                        content = "Error while reading ZIP file";
                    }
                }
            }
            else if (isExcelFile)
            {
                // CONVERT EXCEL to CSV
                if (!Directory.Exists(TickerManagement.GetAppPath() + "Temp//"))
                    Directory.CreateDirectory(TickerManagement.GetAppPath() + "Temp//");

                // The .xls file and the output folder read DateTime.Now.Ticks separately, so their
                // suffixes can differ.
                string file = TickerManagement.GetAppPath() + "Temp//" + "EXENT" + DateTime.Now.Ticks.ToString() + ".xls";
                string folder = TickerManagement.GetAppPath() + "Temp//" + "EXENT" + DateTime.Now.Ticks.ToString();

                byte[] buffer = ReadFullStream(strm);
                File.WriteAllBytes(file, buffer);

                // Each pair's Value becomes a container's content, and its Key is appended to the
                // file name after a colon.
                List<KeyValuePair<string, string>> csvFiles = ApplicationConversion.ConvertExcelToCSV(file, folder);

                if (csvFiles == null || csvFiles.Count == 0)
                {
                    // When nothing was converted, the raw text of the saved file is used as
                    // content; if the file is missing, SendError is raised and the content stays
                    // empty.
                    if (File.Exists(file))
                        content = File.ReadAllText(file);
                    else
                        SendError(fileName, "Impossible to convert Excel file!");
                    try
                    {
                        // Temporary files are removed on a best-effort basis; failures are
                        // ignored.
                        File.Delete(file);
                        Directory.Delete(folder, true);
                    }
                    catch { }
                }
                else
                {
                    foreach (KeyValuePair<string, string> pair in csvFiles)
                        lstContainer.Add(new GetContentContainer(pair.Value, fileName + ":" + pair.Key, refererURL));
                    try
                    {
                        File.Delete(file);
                        Directory.Delete(folder, true);
                    }
                    catch { }
                    return lstContainer;
                }
            }
            else
            {
                // Read all	File
                using (StreamReader receiveStream = new StreamReader(strm))
                {
                    content = receiveStream.ReadToEnd();
                }
            }
            lstContainer.Add(new GetContentContainer(content, fileName, refererURL));

            return lstContainer;
        }

        /// <summary>
        /// Applies the step's header lines, one per '\n', each split at its first colon with name
        /// and value trimmed, so a trailing '\r' disappears. Content-Type, Accept, Referer and
        /// User-Agent go to their properties and skip the generic add. Keep-Alive set to yes turns
        /// on keep-alive. Cookie values are merged into the container, and any other header, Cookie
        /// and other Keep-Alive values included, is added as is. Content-Length is never added. A
        /// line that throws is logged and skipped.
        /// </summary>
        void RequestHeadersSetter(HttpWebRequest request, UrlStep urlStep, System.Text.Encoding enco)
        {
            if (urlStep.RequestHeaders != null)
            {
                string[] headers = urlStep.RequestHeaders.Split('\n');
                string header, val;
                int pos;
                string lowerHeader;
                int posIndicator;
                
                foreach (string h in headers)
                {
                    pos = h.IndexOf(':');
                    if (pos >= 0)
                    {
                        try
                        {
                            header = h.Substring(0, pos).Trim();
                            val = h.Substring(pos + 1).Trim();
                            lowerHeader = header.ToLowerInvariant();
                            switch (lowerHeader)
                            {
                                case "content-type": request.ContentType = val; continue;
                                case "accept": request.Accept = val; continue;
                                case "referer": request.Referer = val; continue;
                                case "user-agent": request.UserAgent = val; continue;
                                case "keep-alive":
                                    if (val.ToLowerInvariant() == "yes")
                                    {
                                        request.KeepAlive = true;
                                        continue;
                                    }
                                    break;
                                case "cookie":
                                    string[] cookies = val.Split(';');
                                    foreach (string cook in cookies)
                                    {
                                        // The last '=' splits name and value, so "a=b=c" yields
                                        // the name "a=b" and the value "c".
                                        posIndicator = cook.LastIndexOf('=');
                                        if (posIndicator >= 0)
                                        {
                                            string cookName = cook.Substring(0, posIndicator).Trim();
                                            string cookValue = cook.Substring(posIndicator + 1).Trim();

                                            bool found = false;
                                            // A cookie already held for this URI gets its value
                                            // replaced. Otherwise a new one is added for the host
                                            // with path "/", with name and value URL-encoded in
                                            // the request's encoding.
                                            foreach (Cookie c in request.CookieContainer.GetCookies(request.RequestUri))
                                            {
                                                if (c.Name == cookName)
                                                {
                                                    c.Value = cookValue;
                                                    found = true;
                                                    break;
                                                }
                                            }

                                            if (!found)
                                            {
                                                try
                                                {
                                                    var c = new Cookie(System.Web.HttpUtility.UrlEncode(cookName, enco), System.Web.HttpUtility.UrlEncode(cookValue, enco), "/", request.RequestUri.Host);
                                                    request.CookieContainer.Add(c);
                                                }
                                                catch (Exception)
                                                {
                                                    // Do nothing
                                                }
                                            }
                                        }
                                    }
                                    break;
                            }
                            if (string.Compare(header, "Content-Length", StringComparison.InvariantCultureIgnoreCase) != 0)
                                request.Headers.Add(header, val);
                        }
                        catch (Exception ex)
                        {
                            General.WriteLine(LogType.Always, LogLevel.Error, h);
                            General.WriteLine(LogType.Always, LogLevel.Error, ex.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads a page line by line and returns a value from the first line containing "var inputs
        /// = new Array(". The value starts seven characters after that line's first apostrophe and
        /// ends at the next apostrophe, so x('123456value') yields value. It returns an empty
        /// string when no line matches.
        /// </summary>
        static string GetUrlParameter(string url)
        {
            WebClient _webClient = new WebClient();
            string line;
            using (Stream _stream = _webClient.OpenRead(url))
            {
                using (StreamReader sr = new StreamReader(_stream))
                {
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (line.IndexOf("var inputs = new Array(") != -1)
                        {
                            sr.Close();
                            _stream.Close();
                            int debut = line.IndexOf("'") + 7;

                            int fin = line.IndexOf("'", debut) - debut;
                            return line.Substring(debut, fin);
                        }
                    }
                    sr.Close();
                    _stream.Close();
                }
            }
            return string.Empty;
        }
        #endregion

        #region Utils
        /// <summary>
        /// Reads the stream in 1024-byte chunks until Read returns 0 and returns every byte
        /// received.
        /// </summary>
        byte[] ReadFullStream(Stream strm)
        {
            int dataReceived = 0;
            using (MemoryStream ms = new MemoryStream())
            {
                byte[] arrBuffer = new byte[1024];
                int nBytesRead;
                do
                {
                    nBytesRead = strm.Read(arrBuffer, 0, arrBuffer.Length);
                    ms.Write(arrBuffer, 0, nBytesRead);
                    dataReceived += nBytesRead;
                } while (nBytesRead > 0);

                return ms.ToArray();
            }
        }

        /// <summary>
        /// Copies the stream in 1024-byte chunks into a file at path, creating it or overwriting an
        /// existing one.
        /// </summary>
        private void ReadFullStream(Stream strm, string path)
        {
            int dataReceived = 0;
            using (Stream str = File.Create(path))
            {
                byte[] arrBuffer = new byte[1024];
                int nBytesRead;
                do
                {
                    nBytesRead = strm.Read(arrBuffer, 0, arrBuffer.Length);
                    str.Write(arrBuffer, 0, nBytesRead);
                    dataReceived += nBytesRead;
                } while (nBytesRead > 0);
            }
        }


        /// <summary>
        /// Formats the items of an already parsed RSS channel with the same five columns as the
        /// stream overload. The date comes straight from PubDate without zero padding, and no extra
        /// fields are added.
        /// </summary>
        public static string GetContentFromRss(RssChannel channel, UrlStep urlStep)
        {
            string content = string.Empty;
            StringBuilder result = new StringBuilder();
            for (int j = 0; j < channel.Items.Count; j++)
            {
                content = channel.Items[j].PubDate.Year.ToString() + "/"
                    + channel.Items[j].PubDate.Month.ToString() + "/"
                    + channel.Items[j].PubDate.Day.ToString() + " "
                    + channel.Items[j].PubDate.Hour.ToString() + ":"
                    + channel.Items[j].PubDate.Minute.ToString() + ":"
                    + channel.Items[j].PubDate.Second.ToString();
                string separator = ParserClass.GetSeparator(urlStep.Settings);

                string temp = content
                    + separator + GetValue(channel.Items[j].Title, separator)
                    + separator + GetValue(channel.Items[j].Description, separator)
                    + separator + GetValue(channel.Items[j].Category, separator)
                    + separator + GetValue(channel.Items[j].Link, separator);

                if (j == channel.Items.Count - 1)
                    result.Append(temp);
                else
                    result.AppendLine(temp);
            }
            return result.ToString();
        }

        /// <summary>
        /// Cleans one column value. Null becomes empty and every separator becomes a space so the
        /// value cannot split the line. Tags are removed, so "&lt;b&gt;Up&lt;/b&gt; 5%" becomes "Up
        /// 5%". Environment.NewLine and the sequence "&amp;amp&amp;#59" each become a space.
        /// </summary>
        private static string GetValue(string value, string separator)
        {
            if (value == null)
                return string.Empty;
            value = value.Replace(separator, " ");
            value = Regex.Replace(value, "<[^>]*>", string.Empty);
            value = value.Replace(Environment.NewLine, " ").Replace("&amp&#59", " ");
            return value;
        }
        #endregion
    }
}
