namespace QualaTra.ValmeDex
{
}
