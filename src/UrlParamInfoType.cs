/*
 * Kinds of URL parameter; Nothing is last, so the default value is Symbol.
 */
namespace QualaTra.ValmeDex
{
	public enum UrlParamInfoType
	{
		Symbol,
		Date,
		Login,
		Password,
		Custom,
		Nothing
	}
}
