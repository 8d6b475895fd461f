/*
 * Exposes two script functions that start downloads by a downloader's category and name.
 */
using System;
using QualaTra.Structs;
using QuantShare.Scripting;

namespace QualaTra.ValmeDex
{
    /// <summary>The downloader as scripts see it: start a stored downloader or download symbols.</summary>
    public class QSDownloader
    {
        [JScriptFieldDescription("Open a downloader and start it", new string[] { "Category", "Name" })]
        public static void StartDownloader(string category, string name)
        {
            foreach (ListItemsItem item in PlugIn.DownloadItemList.GetListItems())
            {
                // Both names are compared case-insensitively and every match is started. Two
                // stored items with the same category and name both run, and no match starts
                // nothing.
                if (string.Compare(item.Category, category, StringComparison.InvariantCultureIgnoreCase) == 0 && string.Compare(item.Name, name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    PlugIn.StartDownloader(item);
            }
        }

        [JScriptFieldDescription("Download symbols with a downloader, without opening it", new string[] { "Category", "Name", "Symbols" })]
        public static void DownloadSymbols(string category, string name, string[] symbols)
        {
            // Passes the category, name and symbols straight on, without looking the item up here.
            PlugIn.DownloadDataDirectly(category, name, symbols, true, null, null, null);
        }
    }
}
