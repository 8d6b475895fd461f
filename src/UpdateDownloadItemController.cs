namespace QualaTra.ValmeDex
{
    /// <summary>
    /// Holds the downloader that an UpdateDownloadItem window edits.
    /// </summary>
    public class UpdateDownloadItemController
    {
        public UpdateDownloadItemController(UpdateDownloadItem form, DownloadItem item)
        {
            Item = item;
        }

        public DownloadItem Item { get; private set; }
    }
}
