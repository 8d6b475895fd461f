/*
 * Handler's answer to a browsing error: carry on, halt, or retry.
 */
namespace QualaTra.ValmeDex
{
	public enum ErrorBrowsingResponse
	{
		Continue,
		Stop,
		Retry
	}
}
