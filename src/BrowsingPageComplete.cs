/*
 * Callback raised after a page is fetched, carrying content, ticker, date, progress and last-URL
 * flag.
 */
namespace QualaTra.ValmeDex
{
	public delegate void BrowsingPageComplete(UrlStep urlStep, string content, string completeUrl, string currentTicker, System.DateTime currentDate, double progress, string progressMessage, bool isLastURL, object tag);
}
