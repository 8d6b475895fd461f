/*
 * Holds the fixed display texts of the downloader editor as compile-time constants.
 */
namespace QualaTra.ValmeDex
{
    /// <summary>
    /// The texts of the downloader editor.
    /// </summary>
    public static class StringTable
    {
        /// <summary>
        /// Because these are const, their values are copied into each caller when it is compiled. A
        /// changed text reaches another assembly only once that assembly is rebuilt.
        /// </summary>
        public const string UpdateDownloadItem = "Downloader";
        public const string Urls = "URLs";
        public const string Add = "Add";
        public const string Description = "Description";
        public const string Show = "Show";
        public const string DetectionTest = "Detection";
        public const string DownloadSettings = "Download settings";
        public const string Offsets = "Offsets";
        public const string Help = "Help";
        public const string OK = "OK";
        public const string Cancel = "Cancel";
        /// <summary>
        /// A font family name, not a displayed text.
        /// </summary>
        public const string ToolStripFontName = "Tahoma";

        /// <summary>
        /// Some names differ from their texts: Availability shows "Use" and Selection shows
        /// "Settings". Go by the text when matching what the user sees.
        /// </summary>
        public const string Availability = "Use";
        public const string Url = "URL";
        public const string Parameters = "Parameters";
        public const string Edit = " field(s)";
        public const string ContentType = "Content type";
        public const string Selection = "Settings";
        public const string UrlSettings = "URL settings";
        public const string Symbol = "Symbol field";
        public const string Up = "Up";
        public const string Copy = "Copy";
        public const string Delete = "Delete";

        public const string Attention = "Attention";
        public const string CopyUrlQuestion = "Copy this URL?";
        public const string DeleteUrlQuestion = "Delete this URL?";
    }
}
