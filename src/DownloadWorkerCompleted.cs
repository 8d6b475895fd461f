/*
 * Callback raised when a download worker ends, saying whether it was stopped.
 */
namespace QualaTra.ValmeDex
{
	public delegate void DownloadWorkerCompleted(bool isStopped);
}
