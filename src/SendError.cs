/*
 * Callback reporting a send failure with its URL and error text.
 */
namespace QualaTra.ValmeDex
{
	public delegate void SendError(string url, string error);
}
