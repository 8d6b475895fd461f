/*
 * Parameterless callback signalling the end of a send.
 */
namespace QualaTra.ValmeDex
{
	public delegate void SendEnd();
}
