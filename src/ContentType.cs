/*
 * Kinds of downloaded content; Nothing is value 0, so it is the default.
 */
namespace QualaTra.ValmeDex
{
	public enum ContentType
	{
		Nothing,
		CSV_EXCEL,
		RSS,
		ZIP,
		CSV,
		EXCEL,
		METASTOCK
	}
}
