namespace QualaTra.ValmeDex
{
	/// <summary>
	/// TodayMinus means the end date is computed relative to today instead of fixed.
	/// </summary>
	public enum EndDateType
	{
		Custom,
		TodayMinus
	}
}
