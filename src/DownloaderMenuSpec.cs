/*
 * Records one downloader registered under a help code, together with the URL-symbol flag and the
 * historical flag that GetHelpDownloader(bool) filters on.
 */
using QualaTra.Structs;

namespace QualaTra.ValmeDex
{
    public class DownloaderMenuSpec
    {
        bool isBySymbol;
        /// <summary>
        /// DownloaderMenu sets this to the inverse of the newVersion flag returned by
        /// FieldsControl.GetFields.
        /// </summary>
        bool isHistorical;
        ListItemsItem item;

        public DownloaderMenuSpec(ListItemsItem item, bool isBySymbol, bool isHistorical)
        {
            this.item = item;
            this.isBySymbol = isBySymbol;
            this.isHistorical = isHistorical;
        }

        public bool IsBySymbol
        {
            get { return isBySymbol; }
            set { isBySymbol = value; }
        }

        public bool IsHistorical
        {
            get { return isHistorical; }
            set { isHistorical = value; }
        }

        public ListItemsItem Item
        {
            get { return item; }
            set { item = value; }
        }
    }
}
