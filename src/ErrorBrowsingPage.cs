/*
 * Error callback whose ErrorBrowsingResponse return lets the handler choose continue, stop or
 * retry.
 */
namespace QualaTra.ValmeDex
{
	public delegate ErrorBrowsingResponse ErrorBrowsingPage(UrlStep urlStep, string message, string completeUrl, object tag, bool tryAgain);
}
