/*
 * Holds the data type label and the start/end-date control flag that DownloaderMenu stores for
 * each downloader and reads when building menus and lists.
 */
namespace QualaTra.ValmeDex
{
    public class DownloaderMenuInfo
    {
        /// <summary>
        /// In the shown callers this is "Intraday", "Historical", a lowercased control name, or
        /// empty.
        /// </summary>
        string datatype;
        bool isStartEndDatesControl;

        public DownloaderMenuInfo(string datatype, bool isStartEndDatesControl)
        {
            this.datatype = datatype;
            this.isStartEndDatesControl = isStartEndDatesControl;
        }

        public string Datatype
        {
            get { return datatype; }
            set { datatype = value; }
        }

        public bool IsStartEndDatesControl
        {
            get { return isStartEndDatesControl; }
            set { isStartEndDatesControl = value; }
        }
    }
}
