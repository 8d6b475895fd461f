/*
 * Callback raised when a page request begins, including whether it is a retry.
 */
namespace QualaTra.ValmeDex
{
	public delegate void BrowsingPageStarted(UrlStep urlStep, string url, bool isRetry, object tag);
}
