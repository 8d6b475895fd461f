/*
 * Builds context-menu entries for downloaders by sorting each saved downloader into one of three
 * dictionaries, based on its URL steps and field controls, and also keeps a list of help-code
 * specs per control name. Init queues a scan that runs CheckDownloader on every listed item. The
 * list's update and rename events rerun Deleted and then CheckDownloader, so an item never keeps
 * entries from its earlier shape. GetDownloaderMenu turns the dictionaries into ToolStrip items
 * whose Tag and DropDown.Tag carry what downloaderMenu_Click needs. With that, the click either
 * opens the downloader with the chosen categories as its symbol filter, or downloads directly and
 * then opens a data window.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using QualaTra.Structs;

namespace QualaTra.ValmeDex
{
    /// <summary>
    /// Indexes configured downloaders for context menus, keyed by list item. Call Init before any
    /// other member: only GetDownloaderMenu tolerates the dictionaries still being null. The members
    /// that read or change the dictionaries are synchronized, since the scan fills them from a
    /// pool thread.
    /// </summary>
    public class DownloaderMenu
    {
        AbPluginHost Host;
        Dictionary<ListItemsItem, DownloaderMenuInfo> dicDownloader;
        Dictionary<ListItemsItem, DownloaderMenuInfo> dicDownloaderQuotes;
        /// <summary>
        /// Items without a Symbol URL field, filed under each distinct lowercased step SymbolField
        /// that does not start with "="; one item can sit under several codes. Lookup ignores case.
        /// </summary>
        Dictionary<string, Dictionary<ListItemsItem, DownloaderMenuInfo>> dicDownloaderSymbol;
        /// <summary>
        /// Per trimmed, lowercased control name, the specs appended by CheckDownloader for items
        /// with exactly one field control, in scan order. The lists are not deduplicated, so
        /// re-checking an item relies on Deleted running first.
        /// </summary>
        Dictionary<string, List<DownloaderMenuSpec>> dicDownloaderHelpCodes;

        public DownloaderMenu(AbPluginHost host)
        {
            Host = host;
        }

        void ItemRenamed(ListItemsItem before, ListItemsItem after)
        {
            // Drops every entry stored under the old key, then indexes the item again under the
            // key it has now.
            Deleted(before);
            CheckDownloader(PlugIn.DownloadItemList.GetItem(after));
        }

        void UpdatedDownloader(ListItemsItem item, ItemChange change)
        {
            // Removing first matters because CheckDownloader only adds or overwrites. If the item
            // moved to another dictionary or symbol code, its old entry would stay, and its
            // help-code spec would be appended a second time.
            Deleted(item);
            CheckDownloader(PlugIn.DownloadItemList.GetItem(item));
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        void Deleted(ListItemsItem item)
        {
            // Requires Init to have run; every dictionary is dereferenced without a null check.
            dicDownloader.Remove(item);
            dicDownloaderQuotes.Remove(item);
            // Only the inner dictionaries change here, so enumerating the outer key collection is
            // not disturbed. Codes left empty stay in place.
            foreach (string key in dicDownloaderSymbol.Keys)
            {
                dicDownloaderSymbol[key].Remove(item);
            }
            try
            {
                foreach (List<DownloaderMenuSpec> specs in dicDownloaderHelpCodes.Values)
                {
                    // Matches are collected first and removed in a second pass, so removal never
                    // shifts the indexes the scan is still walking. Emptied lists stay in the
                    // dictionary, which GetHelpDownloader handles by checking Count.
                    List<DownloaderMenuSpec> specsToDelete = new List<DownloaderMenuSpec>();
                    for (int i = 0; i < specs.Count; i++)
                    {
                        if (specs[i].Item == item)
                        {
                            specsToDelete.Add(specs[i]);
                        }
                    }
                    for (int i = 0; i < specsToDelete.Count; i++)
                    {
                        specs.Remove(specsToDelete[i]);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from the help-code pass is logged, not rethrown; the other
                // dictionaries have already been cleaned by then.
                General.WriteLine(LogType.Error, LogLevel.Information, ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal DownloaderMenuSpec GetHelpDownloader(string datatype)
        {
            // Returns the earliest registered spec for the control name, matched
            // case-insensitively but not trimmed. Returns null when there is none or when Deleted
            // has emptied its list.
            if (dicDownloaderHelpCodes.ContainsKey(datatype) && dicDownloaderHelpCodes[datatype].Count > 0)
            {
                return dicDownloaderHelpCodes[datatype][0];
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal List<ListItemsItem> GetDownloaderList(bool historical, bool symbolControls)
        {
            List<ListItemsItem> list = new List<ListItemsItem>();
            // Only dicDownloader is read, and CheckDownloader limits its Datatype values to
            // "Historical" and "Intraday". Example: historical true with symbolControls true
            // returns only Historical entries whose IsStartEndDatesControl flag is set.
            foreach (ListItemsItem key in dicDownloader.Keys)
            {
                DownloaderMenuInfo info = dicDownloader[key];
                // IsStartEndDatesControl here holds the isTimeFrameControl result computed in
                // CheckDownloader, not the TimeFrame test.
                if (symbolControls && info.IsStartEndDatesControl == false) continue;
                string dataType = info.Datatype;
                if (historical && dataType == "Historical")
                {
                    list.Add(key);
                }
                else if (!historical && dataType == "Intraday")
                {
                    list.Add(key);
                }
            }
            return list;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal DownloaderMenuSpec GetHelpDownloader(bool intraday)
        {
            if (dicDownloaderHelpCodes.ContainsKey("help://quotes"))
            {
                List<DownloaderMenuSpec> helpQuotes = dicDownloaderHelpCodes["help://quotes"];
                for (int i = 0; i < helpQuotes.Count; i++)
                {
                    if (helpQuotes[i].IsHistorical != intraday)
                    {
                        return helpQuotes[i];
                    }
                }
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal List<ToolStripItem> GetDownloaderMenu(List<string> categories, bool symbolControl)
        {
            // The same array instance goes into every item's Tag.
            string[] strDownloaderCategory = categories.ToArray();
            List<ToolStripItem> result = new List<ToolStripItem>();

            List<ToolStripItem> menuDownloadersCategory = new List<ToolStripItem>();
            if (dicDownloader != null)
            {
                menuDownloadersCategory = GetDownloaderMenu(strDownloaderCategory, dicDownloader, symbolControl);
            }

            List<ToolStripItem> menuDownloadersQuotes = new List<ToolStripItem>();
            if (dicDownloaderQuotes != null)
            {
                menuDownloadersQuotes = GetDownloaderMenu(strDownloaderCategory, dicDownloaderQuotes, symbolControl);
            }

            List<ToolStripItem> menuDownloadersSymbol = new List<ToolStripItem>();
            // Symbol-code downloaders are offered only for a single category, because that
            // category name is the code that is looked up.
            if (categories.Count == 1)
            {
                if (dicDownloaderSymbol != null)
                {
                    if (dicDownloaderSymbol.ContainsKey(categories[0]))
                    {
                        menuDownloadersSymbol =
                            GetDownloaderMenu(strDownloaderCategory, dicDownloaderSymbol[categories[0]],
                                              symbolControl);
                    }
                }
            }

            // Disabled items act as section captions. "Downloaders" heads the first group whenever
            // it has entries. Each later caption appears only when both the group before it and
            // the group after it are non-empty, so with no category entries the quotes group gets
            // no caption.
            if (menuDownloadersCategory.Count > 0)
            {
                ToolStripMenuItem menu = new ToolStripMenuItem("Downloaders");
                menu.Enabled = false;
                result.Add(menu);
            }
            result.AddRange(menuDownloadersCategory);

            if (menuDownloadersCategory.Count > 0 && menuDownloadersQuotes.Count > 0)
            {
                ToolStripMenuItem menu = new ToolStripMenuItem("Download options");
                menu.Enabled = false;
                result.Add(menu);
            }
            result.AddRange(menuDownloadersQuotes);

            if (menuDownloadersQuotes.Count > 0 && menuDownloadersSymbol.Count > 0)
            {
                ToolStripMenuItem menu = new ToolStripMenuItem("Quote provider: Symbol is in url");
                menu.Enabled = false;
                result.Add(menu);
            }
            result.AddRange(menuDownloadersSymbol);

            return result;
        }

        /// <summary>
        /// Builds one item per entry, in dictionary enumeration order. Tag carries the key plus the
        /// categories. DropDown.Tag carries the symbol-control flag, because Tag is already taken;
        /// downloaderMenu_Click casts it back to bool.
        /// </summary>
        List<ToolStripItem> GetDownloaderMenu(string[] categories,
                                              Dictionary<ListItemsItem, DownloaderMenuInfo> dictionary,
                                              bool isSymbolControl)
        {
            List<ToolStripItem> menu = new List<ToolStripItem>();


            foreach (KeyValuePair<ListItemsItem, DownloaderMenuInfo> item in dictionary)
            {
                string displayName = item.Key.Name;
                // Example: a 45-character name becomes its first 38 characters plus "..", 40 in
                // all; a Datatype of "Historical" then yields "<name> - Historical data."
                if (displayName.Length > 40)
                {
                    displayName = displayName.Substring(0, 38) + "..";
                }
                // Datatype is empty when the downloader does not have exactly one field control,
                // and then the suffix is skipped; the final period is always added.
                if (item.Value.Datatype.Length > 0)
                {
                    displayName = displayName + " - " + item.Value.Datatype + " data";
                }
                displayName += ".";
                ToolStripMenuItem downloaderMenu = new ToolStripMenuItem(displayName, null,
                                                                         new System.EventHandler(downloaderMenu_Click));
                downloaderMenu.Tag =
                    new System.Collections.Generic.KeyValuePair<ListItemsItem, string[]>(item.Key, categories);
                downloaderMenu.DropDown.Tag = isSymbolControl;
                menu.Add(downloaderMenu);
            }
            return menu;
        }

        void downloaderMenu_Click(object sender, System.EventArgs e)
        {
            ListItemsItem item;

            // The sender must be an item built by the private GetDownloaderMenu, because both Tag
            // casts assume that layout.
            ToolStripMenuItem menu = (ToolStripMenuItem)sender;
            KeyValuePair<ListItemsItem, string[]> tag = (KeyValuePair<ListItemsItem, string[]>)menu.Tag;
            item = tag.Key;

            //Settings
            if ((bool)menu.DropDown.Tag == true)
            {
                DownloadItem downloader = PlugIn.DownloadItemList.GetItem(item);
                if (downloader != null)
                {
                    // One filter instance is shared by every Symbol field, holding its own
                    // copy of the categories.
                    FilterItem filter = new FilterItemCustomList(true, new List<string>(tag.Value));
                    // Every Symbol field in every step is overwritten, replacing whatever filters
                    // it held before.
                    foreach (UrlStep step in downloader.UrlSteps)
                    {
                        {
                            foreach (UrlParamInfo urlInfo in step.UrlFields)
                            {
                                if (urlInfo.Type == UrlParamInfoType.Symbol)
                                {
                                    //Set symbol
                                    urlInfo.Data = new List<FilterItem>(new FilterItem[] { filter });
                                }
                            }
                        }
                    }
                    PlugIn.DownloadItemList.SaveItem(downloader);
                    bool created;
                    // created reports whether a new tab was opened; the message is shown only in
                    // that case.
                    PlugIn.StartDownloader(item, out created);
                    if (created)
                    {
                        MessageBox.Show("A new tab with Settings is opened.", "QualaTra", MessageBoxButtons.OK,
                                        MessageBoxIcon.Information);
                    }
                }
            }
            else
            {
                //Directly
                string[] symbols = new string[1] {"Downloader_Data_" + System.DateTime.Now.Date.ToString("yyyyMMdd")};
                // Otherwise the download starts at once with the categories and a single generated
                // name, "Downloader_Data_" plus the current date as yyyyMMdd. The menu item and
                // the categories go along as callback state.
                PlugIn.DownloadDataDirectly(item.Category, item.Name, tag.Value, false,
                                            new System.Threading.WaitCallback(downloaderMenu_RanWhenDownloaded),
                                            new KeyValuePair<ToolStripMenuItem, string[]>(menu, tag.Value),
                                            symbols);
            }
        }

        void downloaderMenu_RanWhenDownloaded(object state)
        {
            // Called through the WaitCallback given to DownloadDataDirectly. The state is the pair
            // built in downloaderMenu_Click, and only its categories are used, to open a data
            // window.
            KeyValuePair<ToolStripMenuItem, string[]> clicked = (KeyValuePair<ToolStripMenuItem, string[]>)state;
            string[] categories = clicked.Value;
            PlugIn.AddDataWindow(categories);
        }

        public void Init()
        {
            // The dictionaries must exist before the events are wired and the scan is queued,
            // because both paths write to them.
            dicDownloader = new Dictionary<ListItemsItem, DownloaderMenuInfo>();
            dicDownloaderQuotes = new Dictionary<ListItemsItem, DownloaderMenuInfo>();
            dicDownloaderSymbol = new Dictionary<string, Dictionary<ListItemsItem, DownloaderMenuInfo>>(System.StringComparer
                                                                                                               .
                                                                                                               InvariantCultureIgnoreCase);
            dicDownloaderHelpCodes = new Dictionary<string, List<DownloaderMenuSpec>>(System.StringComparer.
                                                                                                               InvariantCultureIgnoreCase);

            //Subscribe actions
            PlugIn.DownloadItemList.UpdatedItem += new UpdatedItem(UpdatedDownloader);
            PlugIn.DownloadItemList.RenamedItem += new RenamedItem(ItemRenamed);

            // The scan runs on a pool thread, so Init returns before indexing finishes, and menus
            // built right after it may be incomplete.
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(CheckDownloaders));
        }

        void CheckDownloaders(object state)
        {
            // This method is not synchronized itself; each CheckDownloader call takes the lock
            // separately, so menu requests can interleave with the scan. Null results from GetItem
            // are ignored by CheckDownloader.
            foreach (ListItemsItem item in ValmeDex.PlugIn.DownloadItemList.GetListItems())
            {
                CheckDownloader(PlugIn.DownloadItemList.GetItem(item));
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void CheckDownloader(DownloadItem item)
        {
            if (item == null) return;
            ListItemsItem key = item.GetListItem();
            string strCategory = string.Empty;
            DownloaderMenuInfo infoDownloader;
            bool categoryIsSymbol = false;

            List<string> codeControls = new List<string>();
            Dictionary<string, List<string>> dicFieldValues = FieldsControl.GetFields(item, out bool newVersion);
            //Any symbols in the URL
            bool symbolsInUrl = false;

            bool isStartEndDatesControl = false;

            // Steps are read in order up to the first step that has a Symbol URL field; later
            // steps add neither codes nor flags.
            foreach (UrlStep step in item.UrlSteps)
            {
                if (step.SymbolField != null)
                {
                    // Codes starting with "=" are skipped; the rest are lowercased and each is
                    // kept once.
                    if (!step.SymbolField.StartsWith("="))
                    {
                        string symbol = step.SymbolField.ToLowerInvariant();
                        if (!codeControls.Contains(symbol))
                        {
                            codeControls.Add(symbol);
                        }
                    }
                }

                foreach (UrlParamInfo info in step.UrlFields)
                {
                    // Only the first Symbol field of a step counts. The start/end-date flag
                    // needs that step's Settings.TimeFrame to be present.
                    if (info.Type == UrlParamInfoType.Symbol)
                    {
                        //Check if symbol is in URL
                        symbolsInUrl = true;

                        //Timeframe control is missing if not
                        if (step.Settings == null || step.Settings.TimeFrame == null) break;

                        //Is timeframe control
                        isStartEndDatesControl = true;
                        break;
                    }
                }

                if (symbolsInUrl) break;
            }

            //Reference by itemlist
            key = item.GetListItem();

            // Category and help code are set only when the downloader has exactly one field
            // control. With none or several, strCategory stays empty and no spec is added. The
            // loop body always breaks, so it runs once.
            if (dicFieldValues.Count == 1)
            {
                foreach (string controlName in dicFieldValues.Keys)
                {
                    string categoryControl = controlName.Trim().ToLowerInvariant();
                    if (categoryControl == "help://quotes")
                    {
                        categoryIsSymbol = true;
                        if (isStartEndDatesControl) strCategory = "Intraday";
                        else strCategory = "Historical";
                    }
                    else
                    {
                        //Reference by datatype
                        strCategory = categoryControl;
                    }
                    if (dicDownloaderHelpCodes.ContainsKey(categoryControl))
                    {
                        // IsHistorical receives the inverse of the newVersion flag from
                        // FieldsControl.GetFields, not the Intraday/Historical choice above.
                        dicDownloaderHelpCodes[categoryControl].Add(new DownloaderMenuSpec(item.GetListItem(),
                                                                                            symbolsInUrl,
                                                                                            !newVersion));
                        break;
                    }
                    else
                    {
                        List<DownloaderMenuSpec> codes = new List<DownloaderMenuSpec>();
                        codes.Add(new DownloaderMenuSpec(item.GetListItem(), symbolsInUrl, !newVersion));
                        dicDownloaderHelpCodes.Add(categoryControl, codes);
                        break;
                    }
                }
            }

            bool isTimeFrameControl = false;
            // True when the item forces the start/end-date control or any step holds a start or
            // end date; with no steps it stays false even when forced.
            foreach (UrlStep step in item.UrlSteps)
            {
                if (item.Settings.ForceDisplayStartAndEndDatesControl || step.IsContainingStartDate ||
                    step.IsContainingEndDate)
                {
                    isTimeFrameControl = true;
                    break;
                }
            }
            infoDownloader = new DownloaderMenuInfo(strCategory, isTimeFrameControl);

            if (symbolsInUrl)
            {
                if (categoryIsSymbol)
                {
                    if (dicDownloader.ContainsKey(key))
                    {
                        dicDownloader[key] = infoDownloader;
                    }
                    else
                    {
                        dicDownloader.Add(key, infoDownloader);
                    }
                }
                else
                {
                    if (dicDownloaderQuotes.ContainsKey(key))
                    {
                        dicDownloaderQuotes[key] = infoDownloader;
                    }
                    else
                    {
                        dicDownloaderQuotes.Add(key, infoDownloader);
                    }
                }
            }
            else
            {
                // Downloaders with neither a Symbol URL field nor any codes are not indexed
                // anywhere.
                if (codeControls.Count > 0)
                {
                    foreach (string code in codeControls)
                    {
                        if (dicDownloaderSymbol.ContainsKey(code))
                        {
                            if (dicDownloaderSymbol[code].ContainsKey(key))
                            {
                                dicDownloaderSymbol[code][key] = infoDownloader;
                            }
                            else
                            {
                                dicDownloaderSymbol[code].Add(key, infoDownloader);
                            }
                        }
                        else
                        {
                            var infos = new Dictionary<ListItemsItem, DownloaderMenuInfo>();
                            infos.Add(key, infoDownloader);
                            dicDownloaderSymbol.Add(code, infos);
                        }
                    }
                }
            }
        }
    }
}
