/*
 * Callback that passes an informational message about a URL step.
 */
namespace QualaTra.ValmeDex
{
	public delegate void BrowsingPageInfo(UrlStep urlStep, string message, object tag);
}
