/*
 * Wires a downloader subsystem into the host application. When the host is assigned, it registers
 * menus, an icon shortcut, named plug-in commands and a scripting type, and builds the
 * DownloaderMenu used later to pick fallback downloaders. A downloader is found in the static
 * DownloadItemList, by directory or by category and name, matched ignoring case. It is then either
 * opened in one reused DownloadItemsManager window, or cloned, given its symbol and field values
 * and run behind a DownloadViewPleaseWait. In the optional chart auto-download mode, chart symbols
 * are collected under a lock, and a one-second timer restarted on each chart change sends them as
 * one batch; the completion callback marks them done and refreshes the charts. A persisted list of
 * auto-download items is read 30 seconds after an account loads, and each item is run with its
 * stored settings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QualaTra.Structs;
using QualaTra.Structs.Management;
using QualaTra.Structs.UserControls;
using QualaTra.DataManipulation;
using System.Timers;
using System.ComponentModel;
using System.Threading;
using System.Drawing;
using WeifenLuo.WinFormsUI.Docking;
using QuantShare.Scripting;
using System.Globalization;

namespace QualaTra.ValmeDex
{
    /// <summary>
    /// Chaque DLL dot comporter une classe dérivant de celle ci
    /// </summary>
    public class PlugIn : AbPlugin
    {
        /// <summary>
        /// Starts as the same string the scripting type is registered under in the Host setter; the
        /// Name setter can replace it.
        /// </summary>
        private string name = Tr._(0x6c688a1b);
        /// <summary>
        /// Static, so the static helpers below can reach it; it stays null until the Host setter
        /// runs, and those helpers use it unchecked, so they must only run after the host is
        /// assigned.
        /// </summary>
        private static AbPluginHost host;
        /// <summary>
        /// Downloaders marked for automatic download, matched by Directory ignoring case; null
        /// until an account load, an add or a remove creates it, and persisted by
        /// _WriteAutoDownloads.
        /// </summary>
        private static List<ListItemsItem> m_AutoDownloadItemList;
        /// <summary>
        /// True between BeforeChangingAccount and AfterChangingAccount.
        /// </summary>
        public static bool IsChangingAccount;
        /// <summary>
        /// Holds the most recently constructed PlugIn.
        /// </summary>
        public static PlugIn Instance;
        /// <summary>
        /// The single manager window shared by ShowDownloaderForm and the static start/open
        /// helpers; it is rebuilt once disposed.
        /// </summary>
        private static DownloadItemsManager m_Downloader = null;

        #region Variable auto télécharghement des symboles

        /// <summary>
        /// Read only inside the Host setter, so it must be set before the host is assigned;
        /// changing it later neither adds nor removes the menu entry already built.
        /// </summary>
        private static bool m_HideAutoDownloadFeature = false;

        /// <summary>
        /// Access auto Downloading symbols from chart
        /// </summary>
        public static bool HideAutoDownloadFeature
        {
            get
            {
                return m_HideAutoDownloadFeature;
            }
            set
            {
                m_HideAutoDownloadFeature = value;
            }
        }

        /// <summary>
        /// Gate checked by the public CallSelectedChartChanged override: loaded from DataFile in
        /// the Host setter and flipped by the menu click handler.
        /// </summary>
        private bool m_AutoDownloadSymbolFromChart;
        #endregion

        public PlugIn()
        {
            Instance = this;
        }

        /// <summary>
        /// Every lookup in this class (by directory, by category and name) scans this list's
        /// GetListItems in order and takes the first match.
        /// </summary>
        public static ListItems<DownloadItem> DownloadItemList = ListItems<DownloadItem>.Create(Tr._(0x6c6847fa), Tr._(0x6c684800), Tr._(0x6c684821), 1, global::QualaTra.ValmeDex.ValmeDexResources.Downloader, true, true, false);

        public override AbPluginHost Host
        {
            get
            {
                return host;
            }
            set
            {
                host = value;
                // Entry 5 shares its label with the downloader window title set in
                // ShowDownloaderForm; entry 6 uses the string that ShowWindow compares against to
                // open the external database dialog instead.
                host.RegisterInMenu(this, 5, Tr._(0x6c6866d9), DefinedParentMenuName.Tools, false); 
                host.RegisterInMenu(this, 6, Tr._(0x6c687aff), DefinedParentMenuName.Tools, true);
                //Pas de telechargeurs en continus
                if (m_HideAutoDownloadFeature)
                {
                    // With the feature hidden, the chart mode is forced off and its menu entry is
                    // never created, so the timer handler is never triggered by chart changes.
                    m_AutoDownloadSymbolFromChart = false;
                }
                else
                {
                    // The mode turns on only when the stored value equals the exact string
                    // OnAutoDownloadChart writes when the item is checked; a missing or different
                    // value leaves the field at its default false.
                    string autoDownloadSymbol = DataFile.GetData(Tr._(0x6c684645), false);
                    if (autoDownloadSymbol != null)
                        if (autoDownloadSymbol == Tr._(0x6c684655))
                        {
                            m_AutoDownloadSymbolFromChart = true;
                        }
                    // CheckOnClick lets the item toggle itself, so OnAutoDownloadChart reads the
                    // new Checked state, not the old one.
                    ToolStripMenuItem autoDownloadmenu = new ToolStripMenuItem(Tr._(0x6c684679), ValmeDexResources.DownloadSynchro, new EventHandler(OnAutoDownloadChart));
                    autoDownloadmenu.Checked = m_AutoDownloadSymbolFromChart;
                    autoDownloadmenu.CheckOnClick = true;
                    host.RegisterInMenu(this, 10, new List<ToolStripMenuItem>(new ToolStripMenuItem[] { autoDownloadmenu }), DefinedParentMenuName.Tools, true);
                }

                // Declenchement des raccourcis clavier
                new DownloaderShortCutDefinition(host);

                // The icon shortcut only opens or raises the manager window, without starting any
                // downloader.
                host.RegisterIconShortCutInMenu(this, new IconShortCut(Tr._(0x6c684683), ValmeDexResources.Downloader, new IconShortCutSettings(true), OpenDownloadIconClick));
                //Commandes pour lancer un téléchergeur spécifique
                PluginCommands.AddCommand(Tr._(0x6c6840b2), new StartDownloaderCommandHandler(StartDownloaderCommand));
                //Commandes pour lancer un téléchargeur de symboles spécifique
                PluginCommands.AddCommand(Tr._(0x6c6840ae), new DownloadSymbolsCommandHandler(DownloadSymbolsCommand));
                //Commandes pour avoir les downloader pour télécharger des symboles
                PluginCommands.AddCommand(Tr._(0x6c684170), new GetSymbolsDownloadMenuCommandHandler(GetSymbolsDownloadMenu));

                // DownloadDataDirectly returns DownloadViewPleaseWait while its delegate returns
                // object; the method group still binds because reference return types are
                // covariant.
                PluginCommands.AddCommand(Tr._(0x6c6841cf), new DownloadDataDirectlyHandler(DownloadDataDirectly));
                PluginCommands.AddCommand(Tr._(0x6c6841f0), new UpdateDownloaderHandler(UpdateDownloaderCommand));

                // Both commands take a WaitCallback: the first downloads the selected chart's
                // symbol and calls it on completion, the second stores it as the directory
                // provider GetAutoDownloadDirectory consults.
                PluginCommands.AddCommand(Tr._(0x6c683f58), new WaitCallback(MenuViewDownloaderAutoClick));
                PluginCommands.AddCommand(Tr._(0x6c683f86), new WaitCallback(OnAutoDownloadChart));

                // Lets callers fill a ListItemsItem's Description from the matching stored
                // DownloadItem.
                PluginCommands.AddCommand(Tr._(0x6c683f8d), new WaitCallback(GetDownloadItemDescription));

                // Created but not started here; CallSelectedChartChanged restarts it on each chart
                // change and the Elapsed handler stops it, so it fires once per burst of changes,
                // on a thread-pool thread, which is why the symbol dictionaries are locked.
                m_Chronometre = new System.Timers.Timer(1000);
                m_Chronometre.Elapsed += new ElapsedEventHandler(OnAutoDownloadSymbolFromChart);

                // Registered under the same string that the plug-in's default Name holds.
                MainScriptVariables.AddMainScriptType(Tr._(0x6c688a1b), Tr._(0x6c68416f), typeof(QSDownloader), false);
                MainScriptVariables.AddReferencedType(typeof(QSDownloader), false);
                // Called once, during host assignment, before any download can be started through
                // the commands registered above.
                DownloadContentWorker.UnlockUnsafeHeaderParsing();
                // Every command handler relies on downloaderMenu, so none can be used before the
                // host is set; AfterChangingAccount calls Init again.
                downloaderMenu = new DownloaderMenu(host);
                downloaderMenu.Init();
            }
        }

        public override string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        static DownloaderMenu downloaderMenu;

        /// <summary>
        /// Cette méthode permet de démarrer un téléchargeur.
        /// </summary>
        /// <param name="obj">Un DatabaseHeader, un DownloadItem ou un type de téléchargeur</param>
        public void StartDownloaderCommand(object obj)
        {
            // Dispatches on the argument's runtime type: a DatabaseHeader, a list item, or
            // anything else compared by its ToString text against two request kinds; unmatched
            // text returns silently.
            string directory = string.Empty;

            if (obj is DatabaseHeader)
            {
                DatabaseHeader header = (DatabaseHeader)obj;
                // The list-based association wins; only when it is null or empty is the by-symbol
                // one used, e.g. AssociatedDownloadItem "" with by-symbol "X" gives directory "X".
                if (header.AssociatedDownloadItem == null || header.AssociatedDownloadItem.Length == 0)
                {//On s'occupe du téléchargement par symbol
                    directory = header.AssociatedDownloadItemBySymbol;
                }
                else
                {//Sinon téléchargement par liste de symbol
                    directory = header.AssociatedDownloadItem;
                }
                if (directory != null && directory.Length > 0)
                {
                    // False means no listed downloader has that directory, so the code falls
                    // through to the help downloader chosen from the database name.
                    if (StartDownloader(directory))
                        return;
                }

                DownloaderMenuSpec spec = downloaderMenu.GetHelpDownloader(header.DatabaseName);
                if (spec != null)
                {
                    StartDownloader(spec.Item.Directory);
                }
                else
                {
                    // Reached only when neither the associated directory nor a help downloader can
                    // be found; nothing is started.
                    MessageBox.Show(Tr._(0x6c684002) + System.Environment.NewLine + Tr._(0x6c68403a) + System.Environment.NewLine + System.Environment.NewLine + Tr._(0x6c6849cb) + System.Environment.NewLine + Tr._(0x6c6849df) + System.Environment.NewLine + Tr._(0x6c6849f8) + System.Environment.NewLine + Tr._(0x6c684a16), Tr._(0x6c684a8f), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            else if (obj is ABListItems)
            {
                // A list item is started through its own Directory; if that directory is not in
                // DownloadItemList, StartDownloader returns false and nothing else is tried.
                var downloadItem = (DownloadItem)obj;

                if (downloadItem != null)
                {
                    StartDownloader(downloadItem.Directory);
                }
            }
            else
            {//On essaye un téléchergeur de type INTRADAY ou NEWS
                // Each request kind reads two stored directories from DataFile; the first keeps
                // the default requestType and isIntradayDownloader true, the second overrides
                // both.
                string directoryNews = string.Empty;
                string directoryIntraday = string.Empty;
                string requestType = Tr._(0x6c684149);
                bool isIntradayDownloader = true;
                if (string.Compare(obj.ToString(), Tr._(0x6c6821cc), StringComparison.InvariantCultureIgnoreCase) == 0)
                {//Minimal
                    directoryNews = DataFile.GetData(Tr._(0x6c685c75), true);
                    directoryIntraday = DataFile.GetData(Tr._(0x6c685c4d), true);
                }
                else if (string.Compare(obj.ToString(), Tr._(0x6c68316c), StringComparison.InvariantCultureIgnoreCase) == 0)
                {//Séance
                    directoryNews = DataFile.GetData(Tr._(0x6c685be1), true);
                    directoryIntraday = DataFile.GetData(Tr._(0x6c685bb8), true);
                    requestType = Tr._(0x6c683188);
                    isIntradayDownloader = false;
                }
                else return;

                //On regarde si les périodes déjà utilisé correspondent, si c'est le cas on démarre le téléchargeur directement
                if (directoryNews == null || directoryNews.Length == 0)
                {
                    // The news directory takes precedence; the intraday one is used only when the
                    // news entry is null or empty.
                    directory = directoryIntraday;
                }
                else
                {
                    directory = directoryNews;
                }

                if (directory != null && directory.Length > 0)
                {
                    if (StartDownloader(directory))
                        return;
                }

                //On recherche l'item correspondant au type de téléchargeur demandé
                DownloaderMenuSpec spec = downloaderMenu.GetHelpDownloader(isIntradayDownloader);
                // Help downloader chosen by the request kind alone, used when no stored directory
                // matches a listed downloader.
                if (spec != null)
                {
                    StartDownloader(spec.Item.Directory);
                }
                else
                {
                    // The message is built around requestType, so it names the kind that was asked
                    // for.
                    MessageBox.Show(Tr._(0x6c6831cf) + requestType + Tr._(0x6c6831ed) + System.Environment.NewLine + Tr._(0x6c6831fb), Tr._(0x6c684a8f), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
           

        }

        /// <summary>
        /// Linear, case-insensitive scan; the first item whose Directory matches is opened and
        /// started in the manager, and true is returned whether or not it actually started running.
        /// </summary>
        private bool StartDownloader(string directory)
        {
            foreach (ListItemsItem item in DownloadItemList.GetListItems())
            {
                if (string.Compare(item.Directory, directory, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    StartDownloader(item);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same dispatch as StartDownloaderCommand, but it downloads the given symbols without
        /// opening the manager, behind a visible please-wait window (silent false) and with stored
        /// dates kept (changeTime false); only by-symbol downloaders qualify.
        /// </summary>
        public void DownloadSymbolsCommand(object obj, List<string> symbols, WaitCallback completed, object state)
        {
            string directory = string.Empty;

            if (obj is DatabaseHeader)
            {
                DatabaseHeader header = (DatabaseHeader)obj;
                // Only the by-symbol association is tried here; AssociatedDownloadItem is ignored
                // because it does not take a symbol list.
                if (!string.IsNullOrEmpty(header.AssociatedDownloadItemBySymbol))
                {//On s'occupe du téléchargement par symbol
                    directory = header.AssociatedDownloadItemBySymbol;
                    // DownloadSymbolFromList returns true as soon as the directory is listed, even
                    // if the item fails to load, so the fallback below runs only for unknown
                    // directories.
                    if (DownloadSymbolFromList(directory, symbols, completed, state, false, false ))
                        return;
                }

                DownloaderMenuSpec spec = downloaderMenu.GetHelpDownloader(header.DatabaseName);
                // A help downloader that does not work by symbol cannot take the list, so it falls
                // to the prompt.
                if (spec != null && spec.IsBySymbol)
                {
                    DownloadSymbolFromList(spec.Item.Directory, symbols, completed, state, false, false);
                }
                else
                {
                    // On Yes, the manager is opened for the same header through
                    // StartDownloaderCommand, which drops the symbol list.
                    if (MessageBox.Show(Tr._(0x6c683711) + System.Environment.NewLine + Tr._(0x6c683220), Tr._(0x6c684a8f), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        StartDownloaderCommand(obj);
                    }
                }
            }
            else
            {//On essaye un téléchergeur de type INTRADAY ou NEWS
                // Request kinds are matched by ToString ignoring case, with the same two strings
                // and DataFile entries as StartDownloaderCommand.
                string directoryNews = string.Empty;
                string directoryIntraday = string.Empty;
                string requestType = Tr._(0x6c684149);
                bool isIntradayDownloader = true;

                if (string.Compare(obj.ToString(), Tr._(0x6c6821cc), StringComparison.InvariantCultureIgnoreCase) == 0)
                {//Minimal
                    directoryNews = DataFile.GetData(Tr._(0x6c685c75), true);
                    directoryIntraday = DataFile.GetData(Tr._(0x6c685c4d), true);
                }
                else if (string.Compare(obj.ToString(), Tr._(0x6c68316c), StringComparison.InvariantCultureIgnoreCase) == 0)
                {//Séance
                    directoryNews = DataFile.GetData(Tr._(0x6c685be1), true);
                    directoryIntraday = DataFile.GetData(Tr._(0x6c685bb8), true);
                    requestType = Tr._(0x6c683188);
                    isIntradayDownloader = false;
                }
                else
                    return;

                //On regarde si les périodes déjà utilisé correspondent, si c'est le cas on démarre le téléchargeur directement
                if (!string.IsNullOrEmpty(directoryIntraday))
                {
                    // Only the intraday directory is tried for a symbol download; the news
                    // directory read above plays no part in this method.
                    directory = directoryIntraday;
                    if (DownloadSymbolFromList(directory, symbols, completed, state, false, false))
                        return;
                }

                //On recherche l'item correspondant au type de téléchargeur demandé
                DownloaderMenuSpec spec = downloaderMenu.GetHelpDownloader(isIntradayDownloader);
                // Same rule as for headers: the help downloader must accept symbols, else the user
                // is asked whether to open it instead.
                if (spec != null && spec.IsBySymbol)
                {
                    DownloadSymbolFromList(spec.Item.Directory, symbols, completed, state, false, false);
                }
                else
                {
                    // Yes hands the same request object to StartDownloaderCommand, which opens the
                    // manager rather than downloading the list.
                    if (MessageBox.Show(Tr._(0x6c683708) + requestType + Tr._(0x6c6831ed) + System.Environment.NewLine + Tr._(0x6c683220), Tr._(0x6c684a8f), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        StartDownloaderCommand(obj);
                    }
                }
            }
        }

        /// <summary>
        /// Changes the passed item in place; anything that is not a ListItemsItem, or has no stored
        /// DownloadItem with that category and name, is left untouched.
        /// </summary>
        public void GetDownloadItemDescription(object obj)
        {
            ListItemsItem item = obj as ListItemsItem;
            if (item != null)
            {
                DownloadItem dl = DownloadItemList.GetItem(item.Category, item.Name);
                if (dl != null)
                {
                    item.Description = dl.Description;
                }
            }
        }

        /// <summary>
        /// Only symbols and useManager reach DownloaderMenu; the menu items it returns decide what
        /// happens on click.
        /// </summary>
        public List<ToolStripItem> GetSymbolsDownloadMenu(List<string> symbols, bool useManager, WaitCallback completed, object state)
        {
            return downloaderMenu.GetDownloaderMenu(symbols, useManager);
        }

        /// <summary>
        /// Applies optional overrides to the given item in place and returns the same instance;
        /// each key is checked separately and its value cast to DateTime, bool, string or
        /// List&lt;FilterItem&gt;, so a value of another type throws InvalidCastException.
        /// </summary>
        public ABListItems UpdateDownloaderCommand(ABListItems item, Dictionary<string, object> fields)
        {
            if (item is DownloadItem && fields != null)
            {
                DownloadItem dli = (DownloadItem)item;
                if (fields.ContainsKey(Tr._(0x6c683805)))
                {
                    // These start and end keys are the same strings DownloadDataDirectly looks for
                    // in its field list.
                    dli.Settings.StartDate = (DateTime)fields[Tr._(0x6c683805)];
                }
                if (fields.ContainsKey(Tr._(0x6c68381a)))
                {
                    dli.Settings.EndDate = (DateTime)fields[Tr._(0x6c68381a)];
                }
                if (fields.ContainsKey(Tr._(0x6c68382d)))
                {
                    dli.Settings.IsToday = (bool)fields[Tr._(0x6c68382d)];
                }
                if (fields.ContainsKey(Tr._(0x6c6837fd)))
                {
                    // A non-null symbol is written to every URL step's SymbolField; a null value
                    // leaves the steps as they were.
                    string symbol = (string)fields[Tr._(0x6c6837fd)];
                    if (symbol != null)
                    {
                        foreach (UrlStep us in dli.UrlSteps)
                        {
                            us.SymbolField = symbol;
                        }
                    }
                }
                if (fields.ContainsKey(Tr._(0x6c683842)))
                {
                    // The same filter list instance is assigned to every Symbol-type parameter of
                    // every step.
                    List<FilterItem> filters = (List<FilterItem>)fields[Tr._(0x6c683842)];
                    if (filters != null)
                    {
                        foreach (UrlStep us in dli.UrlSteps)
                        {
                            foreach (UrlParamInfo pi in us.UrlFields)
                            {
                                if (pi.Type == UrlParamInfoType.Symbol)
                                {
                                    pi.Data = filters;
                                }
                            }
                        }
                    }
                }
            }
            return item;
        }

        ///<summary>
        ///Permet le téléchargement directement par DLL, le manager d'ouvre pas mais un fenetre "Please wait" est montré (sauf si silent)
        ///</summary>
        public static DownloadViewPleaseWait DownloadDataDirectly(string itemCategory, string itemName, string[] symbols, bool silent, WaitCallback completed, object state, string[] fields)
        {
            // The item must match both name and category ignoring case; the first such item
            // decides the result, and null is returned when none matches.
            foreach (ListItemsItem item in DownloadItemList.GetListItems())
            {
                if (string.Compare(item.Name, itemName, StringComparison.InvariantCultureIgnoreCase) == 0 && string.Compare(item.Category, itemCategory, StringComparison.InvariantCultureIgnoreCase) == 0)
                {//On a trouver notre item utilisé pour DownloadDataDirectly
                    DownloadItem di = DownloadItemList.GetItem(item);
                    if (di != null)
                    {
                        // The please-wait window exists only when not silent; it is owned by the
                        // main form when there is one, else shown in the taskbar, and a null p is
                        // passed on when silent.
                        PleaseWait p = null;
                        if (!silent)
                        {
                            Form form = host.GetMainForm();
                            p = new PleaseWait();
                            if (form != null)
                            {
                                p.ShowInTaskbar = false;
                                p.Owner = form;
                            }
                            else
                            {
                                p.ShowInTaskbar = true;
                            }

                            p.Show();
                        }

                        // Fields are "key=value" strings with case-insensitive keys where the
                        // first occurrence wins and entries not splitting into exactly two parts
                        // are dropped: {"A=1","a=2","B=x=y","C"} keeps only A=1.
                        Dictionary<string, string> additionalFields = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                        if (fields != null)
                        {
                            foreach (string s in fields)
                            {
                                string[] sp = s.Split(new char[] { '=' });
                                if (sp.Length == 2 && !additionalFields.ContainsKey(sp[0]))
                                {
                                    additionalFields.Add(sp[0], sp[1]);
                                }
                            }
                        }

                        // All parameter edits below go to the object General.GetClone returns, not
                        // to di itself.
                        DownloadItem downloadItem = (DownloadItem)General.GetClone(di);
                        foreach (UrlStep us in downloadItem.UrlSteps)
                        {//Pour chaque urlstep
                            foreach (UrlParamInfo upi in us.UrlFields)
                            {//On check les champs dynamiques
                                // Symbol parameters get one custom-list filter with the passed
                                // symbols, but only when symbols is non-null; otherwise their
                                // stored filters remain.
                                if (upi.Type == UrlParamInfoType.Symbol)
                                {
                                    if (symbols != null)
                                    {
                                        List<FilterItem> fil = new List<FilterItem>();
                                        fil.Add(new FilterItemCustomList(true, new List<string>(symbols)));
                                        upi.Data = fil;
                                    }
                                }
                                else if (upi.Type == UrlParamInfoType.Custom)
                                {
                                    if (additionalFields.ContainsKey(upi.Field))
                                    {
                                        // A Custom parameter's value is split on '|' into a list,
                                        // e.g. "X|Y|Z" becomes ["X","Y","Z"].
                                        string[] champs = additionalFields[upi.Field].Split(new char[] { '|' });
                                        upi.Data = new List<string>(champs);
                                    }
                                }
                                else
                                {
                                    if (additionalFields.ContainsKey(upi.Field))
                                    {
                                        // Any other parameter type takes the raw field value in
                                        // Valeur2.
                                        upi.Valeur2 = additionalFields[upi.Field];
                                    }
                                }
                            }
                        }

                        // Start and end keys are parsed with one exact format in the invariant
                        // culture; a value that does not parse is ignored and the stored date is
                        // kept.
                        DateTime date;
                        foreach (string key in additionalFields.Keys)
                        {
                            if (string.Compare(key, Tr._(0x6c683805), StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                if (DateTime.TryParseExact(additionalFields[key], Tr._(0x6c685ae2), CultureInfo.InvariantCulture, DateTimeStyles.None, out date) == true)
                                {
                                    downloadItem.Settings.StartDate = date;
                                }
                            }
                            else if (string.Compare(key, Tr._(0x6c68381a), StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                if (DateTime.TryParseExact(additionalFields[key], Tr._(0x6c685ae2), CultureInfo.InvariantCulture, DateTimeStyles.None, out date) == true)
                                {
                                    downloadItem.Settings.EndDate = date;
                                }
                            }
                        }

                        // The download starts at once; returning the manager lets callers follow
                        // it, while completed and state are handed to it for the end of the
                        // download.
                        DownloadViewPleaseWait manager = new DownloadViewPleaseWait(p, downloadItem, completed, state);
                        manager.StartDownload();
                        return manager;
                    }
                    else
                    {
                        // The item is listed but could not be loaded; no later items are tried.
                        if (!silent)
                            MessageBox.Show(Tr._(0x6c685afd), Tr._(0x6c684a8f), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return null;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Downloads a symbol list with the downloader whose Directory matches; it returns true
        /// whenever the directory is listed, even if loading fails, and false only for an unknown
        /// directory, which callers use to try their next fallback.
        /// </summary>
        private bool DownloadSymbolFromList(string directory, List<string> symbols, WaitCallback completed, object state, bool silent, bool changeTime)
        {
            foreach (ListItemsItem item in DownloadItemList.GetListItems())
            {
                if (string.Compare(item.Directory, directory, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    DownloadItem di = DownloadItemList.GetItem(item);
                    if (di != null)
                    {
                        PleaseWait p = null;
                        if (!silent)
                        {
                            Form form = host.GetMainForm();
                            p = new PleaseWait();
                            if (form != null)
                            {
                                p.ShowInTaskbar = false;
                                p.Owner = form;
                            }
                            else
                            {
                                p.ShowInTaskbar = true;
                            }

                            p.Show();
                        }
                        DownloadItem downloadItem = (DownloadItem)General.GetClone(di);
                        foreach (UrlStep us in downloadItem.UrlSteps)
                        {//Pour chaque urlstep
                            foreach (UrlParamInfo upi in us.UrlFields)
                            {//On check les champs dynamiques
                                if (upi.Type == UrlParamInfoType.Symbol)
                                {
                                    List<FilterItem> fil = new List<FilterItem>();
                                    // Unlike DownloadDataDirectly, symbols is passed without
                                    // copying and applied to every Symbol parameter even when
                                    // null.
                                    fil.Add(new FilterItemCustomList(true, symbols));
                                    upi.Data = fil;
                                }
                            }
                        }
                        if (changeTime)
                        {
                            // DateTime.Now carries the time of day, so the start point is the
                            // current moment, not midnight.
                            downloadItem.Settings.StartDate = DateTime.Now;
                        }
                        DownloadViewPleaseWait manager = new DownloadViewPleaseWait(p, downloadItem, completed, state);
                        manager.StartDownload();
                    }
                    else
                    {
                        if (!silent)
                            MessageBox.Show(Tr._(0x6c685afd), Tr._(0x6c684a8f), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Click handler of the check menu item; CheckOnClick has already flipped Checked, so it
        /// reflects the state the user just chose.
        /// </summary>
        private void OnAutoDownloadChart(object sender, EventArgs e)
        {
            ToolStripMenuItem menu = sender as ToolStripMenuItem;
            if (menu != null)
            {
                if (menu.Checked == true)
                {
                    m_AutoDownloadSymbolFromChart = true;
                    DataFile.SetData(Tr._(0x6c684645), Tr._(0x6c684655), false);

                    // Queues the symbols of all open charts, but CallSelectedChartChanged returns
                    // early when an external database is set, so nothing is queued in that case.
                    AutoDownloadAllCharts();

                    // On vérifie s'il y a une base de données externe.
                    if (ExternalDatabase.Database == null)
                    {
                        MessageBox.Show(Tr._(0x6c6852d3)
                            + System.Environment.NewLine
                            + Tr._(0x6c685266) + System.Environment.NewLine
                            + System.Environment.NewLine + Tr._(0x6c6851c7), Tr._(0x6c684a8f), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    else
                    {
                        MessageBox.Show(Tr._(0x6c6851b1), Tr._(0x6c684a8f), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                else
                {
                    // m_ListSymbolFromChart serves as the lock for all four symbol dictionaries;
                    // clearing the done-sets makes every symbol eligible again when the mode is
                    // turned back on.
                    lock (m_ListSymbolFromChart)
                    {
                        m_AutoDownloadSymbolsFromChart.Clear();
                        m_AutoDownloadSymbolsFromPriceChart.Clear();
                    }
                    m_AutoDownloadSymbolFromChart = false;
                    // A value other than the one written on enable, so the Host setter leaves the
                    // mode off next time.
                    DataFile.SetData(Tr._(0x6c684645), Tr._(0x6c6847bb), false);
                }
            }
        }

        /// <summary>
        /// Ajoute les symboles de tous les graphiques ouverts au téléchargement automatique.
        /// </summary>
        private void AutoDownloadAllCharts()
        {
            // Charts whose properties come back null are skipped; the private overload is used, so
            // the enable flag is not checked here.
            long[] charts = host.GetAllChartsIds();
            for (int i = 0; i < charts.Length; i++)
            {
                ChartProperties chartProperties = host.GetChartWindowProperties(charts[i]);
                if (chartProperties != null)
                {
                    CallSelectedChartChanged(chartProperties.tickerName, charts[i], chartProperties);
                }
            }
        }

        /// <summary>
        /// Pending historical-chart symbols, keyed by chart id; a later change on the same chart
        /// replaces its entry. The dictionary is also the lock object for the other three.
        /// </summary>
        Dictionary<long, string> m_ListSymbolFromChart = new Dictionary<long, string>();
        
        /// <summary>
        /// Symbols already auto-downloaded for historical charts; only keys matter (values are
        /// always 0), and a present key stops the symbol from being queued again.
        /// </summary>
        Dictionary<string, long> m_AutoDownloadSymbolsFromChart = new Dictionary<string, long>();
        Dictionary<string, long> m_AutoDownloadSymbolsFromPriceChart = new Dictionary<string, long>();

        /// <summary>
        /// Pending price-chart symbols, keyed by chart id, drained by the timer handler like the
        /// historical one.
        /// </summary>
        Dictionary<long, string> m_ListSymbolFromPriceChart = new Dictionary<long, string>();
        /// <summary>
        /// Optional provider set through a plug-in command; GetAutoDownloadDirectory calls it with
        /// {symbol, isHistorical, null} and reads the directory from the third slot.
        /// </summary>
        WaitCallback m_ReScaledSymbolsEvent;

        /// <summary>
        /// Stops the timer first so it does not fire again until the next chart change restarts it.
        /// </summary>
        private void OnAutoDownloadSymbolFromChart(object sender, System.Timers.ElapsedEventArgs e)
        {
            m_Chronometre.Stop();

            // The selected chart's kind decides which pending dictionary is drained; the other
            // keeps its entries until a tick happens while a chart of that kind is selected.
            long chartId = host.GetSelectedChartId();
            ChartProperties chartProperties = host.GetChartWindowProperties(chartId);

            if (chartProperties.isHistorical == true)
            {
                // The directory is resolved before the lock; when none is found, a message is
                // written on the chart and the pending entries stay queued.
                string directory = GetAutoDownloadDirectory(true);
                if (string.IsNullOrEmpty(directory) == false)
                {
                    List<string> symbols;
                    KeyValuePair<bool, Dictionary<long, string>> chartSymbols;

                    lock (m_ListSymbolFromChart)
                    {
                        // Snapshot and clear happen under the lock, so changes arriving during the
                        // download start a new batch; two charts on the same symbol put it twice
                        // in symbols.
                        symbols = new List<string>(m_ListSymbolFromChart.Values);

                        Dictionary<long, string> newsymbols = new Dictionary<long, string>(m_ListSymbolFromChart);
                        chartSymbols = new KeyValuePair<bool, Dictionary<long, string>>(true, newsymbols);
                        m_ListSymbolFromChart.Clear();
                    }

                    if (chartSymbols.Value.Count > 0)
                    {
                        // The selected chart's quote count is stored once and later compared
                        // against every chart in the batch.
                        AutoDownloadSymbolsFromChartState state = new AutoDownloadSymbolsFromChartState(chartSymbols, directory, chartProperties.nbQuotes);
                        // Silent, so no please-wait window appears, and changeTime sets the start
                        // date to the current moment.
                        DownloadSymbolFromList(directory, symbols, new WaitCallback(AutoDownloadSymbolsFromChartCompleted), state, true, true);
                    }
                }
                else
                {
                    host.WriteTextOnChart(chartId, 0, Tr._(0x6c684603) + Environment.NewLine + Tr._(0x6c68466d) + Environment.NewLine + Tr._(0x6c68468d), Color.Blue, -1, true);
                }
            }
            else
            {//Price Chart
                string directory = GetAutoDownloadDirectory(false);
                if (string.IsNullOrEmpty(directory) == false)
                {
                    List<string> symbols;
                    KeyValuePair<bool, Dictionary<long, string>> chartSymbols;

                    lock (m_ListSymbolFromChart)
                    {
                        // Locked on m_ListSymbolFromChart too, because that object guards every
                        // symbol dictionary.
                        symbols = new List<string>(m_ListSymbolFromPriceChart.Values);

                        Dictionary<long, string> newsymbols = new Dictionary<long, string>(m_ListSymbolFromPriceChart);
                        chartSymbols = new KeyValuePair<bool, Dictionary<long, string>>(false, newsymbols);
                        m_ListSymbolFromPriceChart.Clear();
                    }

                    if (chartSymbols.Value.Count > 0)
                    {
                        AutoDownloadSymbolsFromChartState state = new AutoDownloadSymbolsFromChartState(chartSymbols, directory, chartProperties.nbQuotes);
                        DownloadSymbolFromList(directory, symbols, new WaitCallback(AutoDownloadSymbolsFromChartCompleted), state, true, true);
                    }
                }
                else
                {
                    host.WriteTextOnChart(chartId, 0, Tr._(0x6c6844a7) + Environment.NewLine + Tr._(0x6c68466d) + Environment.NewLine + Tr._(0x6c68468d), Color.Blue, -1, true);
                }
            }
        }

        /// <summary>
        /// Registers the directory provider; a later call replaces the earlier one, and anything
        /// other than a WaitCallback is ignored.
        /// </summary>
        private void OnAutoDownloadChart(object obj)
        {
            if (obj is WaitCallback)
            {
                m_ReScaledSymbolsEvent = (WaitCallback)obj;
            }
        }

        /// <summary>
        /// Downloads the selected chart's symbol at once, bypassing the timer queue and the
        /// done-sets, and calls the passed WaitCallback with a null state on completion.
        /// </summary>
        private void MenuViewDownloaderAutoClick(object obj)
        {
            if (obj is WaitCallback)
            {
                long selChartId = host.GetSelectedChartId();
                ChartProperties chartProperties = host.GetChartWindowProperties(selChartId);

                host.WriteTextOnChart(selChartId, 0, Tr._(0x6c683a64), Color.Blue, -1, true);
                if (chartProperties.isHistorical)
                {
                    string directory = GetAutoDownloadDirectory(true);
                    if (string.IsNullOrEmpty(directory) == false)
                    {
                        List<string> symbols = new List<string>();
                        // A chart without a ticker name sends an empty string rather than null.
                        symbols.Add(chartProperties.tickerName ?? string.Empty);

                        // Silent with changeTime true, the same options the timer path uses.
                        DownloadSymbolFromList(directory, symbols, (WaitCallback)obj, null, true, true);
                    }
                    else
                    {
                        host.WriteTextOnChart(selChartId, 0, Tr._(0x6c684603) + Environment.NewLine + Tr._(0x6c68466d) + Environment.NewLine + Tr._(0x6c68468d), Color.Blue, -1, true);
                    }
                }
                else
                {//Temps réel

                    string directory = GetAutoDownloadDirectory(false);
                    if (string.IsNullOrEmpty(directory) == false)
                    {
                        List<string> symbols = new List<string>();
                        symbols.Add(chartProperties.tickerName ?? string.Empty);

                        DownloadSymbolFromList(directory, symbols, (WaitCallback)obj, null, true, true);
                    }
                    else
                    {
                        host.WriteTextOnChart(selChartId, 0, Tr._(0x6c6844a7) + Environment.NewLine + Tr._(0x6c68466d) + Environment.NewLine + Tr._(0x6c68468d), Color.Blue, -1, true);
                    }
                }
            }
        }


        /// <summary>
        /// Renvoi le répertoire sélectionné
        /// </summary>
        /// <param name="onhistorical">true la personne regarde en mode télechargement quotidien</param>
        private string GetAutoDownloadDirectory(bool onhistorical)
        {
            // The array is the provider contract: slot 0 is the selected symbol, slot 1 the kind,
            // slot 2 must be filled with the directory string or left null.
            object[] param = new object[] { host.GetSelectedChartSymbol(), onhistorical, null };
            string directory = string.Empty;
            if (onhistorical == true)
            {
                if (m_ReScaledSymbolsEvent != null)
                {
                    m_ReScaledSymbolsEvent(param);
                    // A provider that puts a non-string object in slot 2 makes this cast throw.
                    directory = (string)param[2];
                }
                else
                {
                    // Without a provider, the stored entry that the commands read as their
                    // intraday directory for the first request kind is used.
                    directory = DataFile.GetData(Tr._(0x6c685c4d), true);
                }

                if (!string.IsNullOrEmpty(directory))
                {
                    return directory;
                }
                else
                {
                    // When nothing is configured, the first downloader DownloaderMenu lists for
                    // this kind is used; an empty list yields null, which callers treat as no
                    // downloader.
                    List<ListItemsItem> list = downloaderMenu.GetDownloaderList(onhistorical, true);
                    if (list.Count > 0)
                    {
                        return list[0].Directory;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            else
            {
                if (m_ReScaledSymbolsEvent != null)
                {
                    m_ReScaledSymbolsEvent(param);
                    directory = (string)param[2];
                }
                else
                {
                    // The price-chart counterpart: the stored intraday directory of the second
                    // request kind.
                    directory = DataFile.GetData(Tr._(0x6c685bb8), true);
                }

                if (!string.IsNullOrEmpty(directory))
                {
                    return directory;
                }
                else
                {
                    List<ListItemsItem> list = downloaderMenu.GetDownloaderList(onhistorical, false);
                    if (list.Count > 0)
                    {
                        return list[0].Directory;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Completion callback of the timer downloads: it marks the batch's symbols as done for
        /// their chart kind, then refreshes each chart of the batch that still shows the same
        /// symbol, ignoring case.
        /// </summary>
        public void AutoDownloadSymbolsFromChartCompleted(object obj)
        {
            if (obj is AutoDownloadSymbolsFromChartState)
            {
                AutoDownloadSymbolsFromChartState state = (AutoDownloadSymbolsFromChartState)obj;
                bool onhistorical = state.Param.Key;
                Dictionary<long, string> values = state.Param.Value;

                lock (m_ListSymbolFromChart)
                {
                    if (onhistorical == true)
                    {
                        foreach (long key in values.Keys)
                        {
                            string symbol = values[key];
                            // Symbols are marked done even when the download brought nothing, so
                            // they are not queued again until the mode is switched off.
                            if (m_AutoDownloadSymbolsFromChart.ContainsKey(symbol) == false)
                                m_AutoDownloadSymbolsFromChart.Add(symbol, 0);
                        }
                    }
                    else
                    {
                        foreach (long key in values.Keys)
                        {
                            string symbol = values[key];
                            if (m_AutoDownloadSymbolsFromPriceChart.ContainsKey(symbol) == false)
                                m_AutoDownloadSymbolsFromPriceChart.Add(symbol, 0);
                        }
                    }
                }

                foreach (long key in values.Keys)
                {
                    string symbol = values[key];
                    ChartProperties chartProperties = host.GetChartWindowProperties(key);
                    if (chartProperties != null && string.Compare(chartProperties.tickerName, symbol, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // Charts whose symbol changed during the download fail the check above and
                        // are left alone.
                        host.UpdateChart(key, symbol);
                        ChartProperties updatedChartProperties = host.GetChartWindowProperties(key);
                        // Price charts, or charts whose properties vanish after the update, get
                        // the short 2000 ms message with no quote count.
                        if (updatedChartProperties == null || onhistorical == false)
                            host.WriteTextOnChart(key, 0, Tr._(0x6c688f98), Color.Blue, 2000, true);
                        else
                        {
                            // New quotes are counted against the count stored at dispatch, e.g.
                            // 100 stored and 130 now gives 30 for the 3000 ms message; 0 or less
                            // gives the longer message naming the downloader.
                            int quotecount = updatedChartProperties.nbQuotes - state.NbQuotes;

                            if (quotecount > 0)
                            {
                                host.WriteTextOnChart(key, 0, Tr._(0x6c688fa6) + quotecount.ToString() + Tr._(0x6c688fcc), Color.Blue, 3000, true);
                            }
                            else
                            {
                                host.WriteTextOnChart(key, 0, Tr._(0x6c689010) + Environment.NewLine + Tr._(0x6c689064) + state.Downloader, Color.Blue, 10000, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ignored while the chart mode is off; otherwise only the ticker name is passed on.
        /// </summary>
        public override void CallSelectedChartChanged(TickerStruct ts, long ChartId, ChartProperties chartProperties)
        {
            if (m_AutoDownloadSymbolFromChart == false)
                return;
            CallSelectedChartChanged(ts.Name, ChartId, chartProperties);
        }

        /// <summary>
        /// Queues a chart's symbol for the next timer batch unless an external database is set or
        /// the symbol is already done for that chart kind.
        /// </summary>
        private void CallSelectedChartChanged(string symbol, long ChartId, ChartProperties chartProperties)
        {
            #region Auto download
            if (ExternalDatabase.Database != null)
            {
                return;
            }

            lock (m_ListSymbolFromChart)
            {
                if (chartProperties.isHistorical)
                {
                    if (m_AutoDownloadSymbolsFromChart.ContainsKey(symbol))
                    {
                        return;
                    }
                    if (m_ListSymbolFromChart.ContainsKey(ChartId) == false)
                        m_ListSymbolFromChart.Add(ChartId, symbol);
                    else
                        m_ListSymbolFromChart[ChartId] = symbol;
                }
                else
                {
                    if (m_AutoDownloadSymbolsFromPriceChart.ContainsKey(symbol))
                    {
                        return;
                    }
                    if (m_ListSymbolFromPriceChart.ContainsKey(ChartId) == false)
                        m_ListSymbolFromPriceChart.Add(ChartId, symbol);
                    else
                        m_ListSymbolFromPriceChart[ChartId] = symbol;
                }
                // Stop then Start resets the one-second countdown, so switches at 0 s and 0.5 s
                // produce one download at about 1.5 s holding both charts.
                host.WriteTextOnChart(ChartId, 0, Tr._(0x6c683b9a) + symbol + Tr._(0x6c684ade), Color.Blue, -1, true);
                m_Chronometre.Stop();
                m_Chronometre.Start();
            }
            #endregion
        }


        /// <summary>
        /// Pour forcer la mise à jour des symboles des graphiques ouverts, lorsque Auto Download est enclenché.
        /// </summary>
        internal static void UpdateListEnabledDownload()
        {
            // Refreshes every chart only when 40 or fewer are open; with 41 or more nothing is
            // refreshed, and charts with no symbol are skipped.
            long[] charts = host.GetAllChartsIds();
            if (charts.Length <= 40)
            {
                foreach (long chartid in charts)
                {
                    string symbol = host.GetChartSymbol(chartid);
                    if (symbol != null)
                    {
                        host.UpdateChart(chartid, symbol, false);
                    }
                }
            }
        }

        /// <summary>
        /// Pour forcer la mise à jour pour les symboles ciblé, lorsque Auto Download est enclenché.
        /// </summary>        
        internal static void UpdateListEnabledDownload(string[] stockSymbols)
        {
            // Upper-cases and sorts the caller's array in place, which BinarySearch needs; e.g.
            // ["msft","aapl"] becomes ["AAPL","MSFT"], and a chart on "Msft" matches.
            int i = 0;
            for (i = 0; i < stockSymbols.Length; i++)
            {
                stockSymbols[i] = stockSymbols[i].ToUpperInvariant();
            }
            Array.Sort(stockSymbols);

            long[] charts = host.GetAllChartsIds();
            // The targeted refresh runs only when 20 or fewer charts are open.
            if (charts.Length <= 20)
            {
                foreach (long chartid in charts)
                {
                    string symbol = host.GetChartSymbol(chartid);
                    if (symbol != null && Array.BinarySearch(stockSymbols, symbol.ToUpperInvariant()) >= 0)
                    {
                        host.UpdateChart(chartid, symbol, false);
                    }
                }
            }
        }

        /// <summary>
        /// Icon shortcut handler: opens or raises the manager window.
        /// </summary>
        public void OpenDownloadIconClick(IconShortCut iconShortCut)
        {
            ShowDownloaderForm();
        }

        public override void BeforeChangingAccount(string accountName)
        {
            IsChangingAccount = true;
        }
        public override void AfterChangingAccount(string accountname)
        {
            IsChangingAccount = false;

            // Menus are rebuilt once the new account is active.
            downloaderMenu.Init(); // MAJ des menus
        }

        public override void LoadingAccountCompleted(string accountname)
        {
            // la liste de liste de prefix
            m_AutoDownloadItemList = new List<ListItemsItem>();

            // The read is delayed 30 seconds on a pool thread, so IsAutoDownload returns false for
            // every item during that window after an account loads. The list is then read, and the
            // marked downloaders run, on the main window's thread, where the list is used.
            System.Threading.ThreadPool.QueueUserWorkItem(delegate (object n) { System.Threading.Thread.Sleep(30000); // bugfix:fait planter le login si on le faisait tout de suite après le login, on attend 30s
                // The items read are each run with their stored settings through
                // DownloadItemsWithDefaultSettings, each showing a please-wait window.
                host.GetMainForm().BeginInvoke(new MethodInvoker(delegate { _ReadAutoDownloads(); foreach (ListItemsItem item in m_AutoDownloadItemList) DownloadItemsWithDefaultSettings(item); }));
            });
            
        }

        /// <summary>
        /// Compared by Directory ignoring case; a null list means nothing is marked yet.
        /// </summary>
        public static bool IsAutoDownload(ListItemsItem item)
        {
            if (m_AutoDownloadItemList != null)
            {
                for (int i = 0; i < m_AutoDownloadItemList.Count; i++)
                {
                    if (string.Compare(m_AutoDownloadItemList[i].Directory, item.Directory, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A directory already present is a no-op and nothing is written; otherwise the item is
        /// appended and the whole list persisted.
        /// </summary>
        public static void AddToAutoDownload(ListItemsItem item)
        {
            if (m_AutoDownloadItemList == null)
            {
                m_AutoDownloadItemList = new List<ListItemsItem>();
            }

            for (int i = 0; i < m_AutoDownloadItemList.Count; i++)
            {
                if (string.Compare(m_AutoDownloadItemList[i].Directory, item.Directory, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return;
                }
            }

            m_AutoDownloadItemList.Add(item);

            _WriteAutoDownloads();
        }

        /// <summary>
        /// Removes only the first entry with that directory and persists; an unknown directory
        /// writes nothing.
        /// </summary>
        public static void RemoveFromAutoDownload(ListItemsItem item)
        {
            if (m_AutoDownloadItemList == null)
            {
                m_AutoDownloadItemList = new List<ListItemsItem>();
            }

            for (int i = 0; i < m_AutoDownloadItemList.Count; i++)
            {
                if (string.Compare(m_AutoDownloadItemList[i].Directory, item.Directory, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    m_AutoDownloadItemList.RemoveAt(i);
                    _WriteAutoDownloads();
                    return;
                }
            }
        }

        /// <summary>
        /// Persists upper-cased directories, each followed by '|', e.g. "abc" and "Def" give
        /// "ABC|DEF|".
        /// </summary>
        static void _WriteAutoDownloads()
        {
            if (m_AutoDownloadItemList == null) m_AutoDownloadItemList = new List<ListItemsItem>();
            string s = string.Empty;
            foreach (ListItemsItem item in m_AutoDownloadItemList)
            {
                s += item.Directory.ToUpperInvariant() + '|';
            }
            DataFile.SetData(Tr._(0x6c683ab6), s, true);
        }

        /// <summary>
        /// Needs m_AutoDownloadItemList non-null, which LoadingAccountCompleted ensures; it adds
        /// each listed downloader whose directory appears in the stored string without writing
        /// back, and stored names with no listed downloader are dropped.
        /// </summary>
        static void _ReadAutoDownloads()
        {
            string s = DataFile.GetData(Tr._(0x6c683ab6), true) ?? string.Empty;

            string[] predownloads = s.Split('|');
            foreach (ListItemsItem lii in DownloadItemList.GetListItems())
                foreach (string predl in predownloads)
                    if (lii.Directory.ToUpperInvariant() == predl.ToUpperInvariant())
                        if (!IsAutoDownload(lii)) // on fait un ajout sans demander l'ecriture
                            m_AutoDownloadItemList.Add(lii);
        }

        /// <summary>
        /// Counts whole days from midnight of the last write to now, then subtracts the refresh
        /// interval: interval 3 with a write 10 days ago gives 10-3+1 = 8; 2 days gives 0; interval
        /// 0 and a write today gives 1.
        /// </summary>
        public static int GetNumberDaysSinceLastDownload(ListItemsItemMeta meta)
        {
            int refreshTime = meta.GetItem<int>(Tr._(0x6c6831b0));
            DateTime lastWriteTime = meta.GetItem<DateTime>(Tr._(0x6c684100));
            lastWriteTime = lastWriteTime.Date;
            int totalDays = (int)(DateTime.Now.Subtract(lastWriteTime).TotalDays);
            if (totalDays >= refreshTime)
            {
                return totalDays - refreshTime + 1;
            }
            return 0;
        }

        /// <summary>
        /// Returns null for every name, so no dockable form is restored through this method.
        /// </summary>
        public override DockContent ShowForm(string persistantString, string windowName)
        {
            return null;
        }

        /// <summary>
        /// Appelé lorsqu'un manager est fermé
        /// </summary>
        /// <param name="e"></param>
        internal static void ManagerClosed(ListItemsItem e)
        {
            // Forwarded only when the manager window exists and is not disposed; otherwise the
            // notice is dropped.
            if (m_Downloader != null && !m_Downloader.IsDisposed)
            {
                m_Downloader.SwitchView(e);
            }
        }

        /// <summary>
        /// Opens the window and shows the item without starting it (second argument false).
        /// </summary>
        public static void OpenDownloader(ListItemsItem item)
        {
            ShowDownloaderForm();

            if (m_Downloader != null && !m_Downloader.IsDisposed)
            {
                m_Downloader.ViewDownload(item, false);
            }
        }

        /// <summary>
        /// Convenience overload that discards whether the downloader is already running.
        /// </summary>
        public static void StartDownloader(ListItemsItem item)
        {
            bool isRunning;
            StartDownloader(item, out isRunning);
        }

        /// <summary>
        /// isRunning stays false when no usable manager window exists; otherwise the manager
        /// decides it while opening and starting the item.
        /// </summary>
        public static void StartDownloader(ListItemsItem item, out bool isRunning)
        {
            isRunning = false;
            ShowDownloaderForm();

            if (m_Downloader != null && !m_Downloader.IsDisposed)
            {
                m_Downloader.ViewDownload(item, true, out isRunning);
            }
        }

        /// <summary>
        /// Keeps a single manager window: it is created on first use or when disposed or disposing,
        /// restored if minimized, and raised on each call.
        /// </summary>
        public static void ShowDownloaderForm()
        {
            if (m_Downloader == null)
            {
                m_Downloader = new DownloadItemsManager();
            }
            else
            {
                if (m_Downloader.IsDisposed || m_Downloader.Disposing)
                {
                    m_Downloader = new DownloadItemsManager();
                }
            }
            m_Downloader.Text = Tr._(0x6c6866d9);

            if (m_Downloader.WindowState == FormWindowState.Minimized)
            {
                m_Downloader.WindowState = FormWindowState.Normal;
            }

            m_Downloader.Show();
            m_Downloader.BringToFront();
        }

        /// <summary>
        /// Only the name matching menu entry 6 opens the modal external database dialog; every
        /// other name opens the downloader window, and null is returned in both cases.
        /// </summary>
        public override DockContent ShowWindow(string windowsName)
        {
            if (windowsName == Tr._(0x6c687aff))
            {
                Metastock.ExternalDatabaseForm frm = new Metastock.ExternalDatabaseForm();
                try
                {
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        if (frm.Database == null)
                        {
                            // With no database picked, an empty string is saved, clearing the
                            // stored choice.
                            TickerManagement.SerializeManager(string.Empty, Tr._(0x6c686aaf), Tr._(0x6c683d95), true, true);
                        }
                        else
                        {
                            TickerManagement.SerializeManager(frm.Database, Tr._(0x6c686aaf), Tr._(0x6c683d95), true, true);
                        }
                        // A non-null database makes CallSelectedChartChanged return early, which
                        // halts chart auto-download queueing.
                        ExternalDatabase.Database = frm.Database;
                        if (ExternalDatabase.Database != null && ExternalDatabase.Database.Database != null)
                        {
                            TickerDataBuilder.InitializeExternalDatabase();
                        }
                    }
                }
                finally
                {
                    // Disposed in finally, so the dialog is released even if saving or
                    // initialising throws.
                    frm.Dispose();
                }
                return null;
            }
            else
            {
                ShowDownloaderForm();
                return null;
            }
        }

        /// <summary>
        /// Opens a chart for each downloaded symbol, so the user sees the data that came in.
        /// </summary>
        internal static void AddDataWindow(string[] categories)
        {
            // One new chart per entry, each opened with the same two fixed strings.
            foreach (string symbol in categories)
                host.AddNewChart(symbol, "GR_", "tmpGraph");
        }

        /// <summary>
        /// Downloads with the downloader's stored settings and symbols, without opening it.
        /// </summary>
        internal static void DownloadItemsWithDefaultSettings(ListItemsItem item)
        {
            // Null symbols and fields keep every stored parameter and date; not silent, so a
            // please-wait window shows, and no completion callback is given.
            DownloadDataDirectly(item.Category, item.Name, null, false, null, null, null);
        }

        /// <summary>
        /// Built in the Host setter; chart changes must not arrive before then, or the restart in
        /// CallSelectedChartChanged meets a null timer.
        /// </summary>
        private System.Timers.Timer m_Chronometre;
        /// <summary>
        /// The delegates below are the signatures the Host setter registers with PluginCommands;
        /// each handler method must match one exactly, apart from return-type covariance.
        /// </summary>
        public delegate void StartDownloaderCommandHandler(object obj);
        public delegate void DownloadSymbolsCommandHandler(object obj, List<string> symbols, WaitCallback completed, object state);
        public delegate List<ToolStripItem> GetSymbolsDownloadMenuCommandHandler(List<string> symbols, bool useManager, WaitCallback completed, object state);
        public delegate object DownloadDataDirectlyHandler(string itemCategory, string itemName, string[] symbols, bool silent, WaitCallback completed, object state, string[] fields);
        public delegate ABListItems UpdateDownloaderHandler(ABListItems item, Dictionary<string, object> fields);
    }
}
