/*
 * Contract for a receiver that adds a UrlStep to a grid.
 */
namespace QualaTra.ValmeDex
{
	public interface IGridAddUrl
	{
		void GridAddUrl(UrlStep urlStep);
	}
}
