namespace QualaTra.ValmeDex
{
    /// <summary>Keeps the downloads a grid is missing; nothing reads it yet.</summary>
    public class MissingDownloadManager
    {
    }
}
