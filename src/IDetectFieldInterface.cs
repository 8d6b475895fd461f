/*
 * Contract for a host that accepts URL steps and exposes its bounds and form.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QualaTra.ValmeDex
{
	public interface IDetectFieldInterface
	{
		void AddUrlStep(UrlStep urlStep);

		Rectangle GetBounds();

		Form GetForm();
	}
}
