namespace QualaTra.ValmeDex.ExtendedWebBrowser
{
    /// <summary>What handles the files an ExtendedWebBrowser downloads.</summary>
    public interface IWebBrowserDownloadManager
    {
    }
}
