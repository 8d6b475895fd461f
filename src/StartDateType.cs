namespace QualaTra.ValmeDex
{
	/// <summary>
	/// EndDateMinus computes the start by counting back from the end date.
	/// </summary>
	public enum StartDateType
	{
		Custom,
		LastDownloadedDate,
		EndDateMinus
	}
}
