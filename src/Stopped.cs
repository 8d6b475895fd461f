/*
 * Parameterless callback signalling that work has stopped.
 */
namespace QualaTra.ValmeDex
{
	public delegate void Stopped();
}
