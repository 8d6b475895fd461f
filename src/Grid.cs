/*
 * Holds the state for a grid of URL steps: the step list, a URL date string, a
 * MissingDownloadManager, and an IGridAddUrl receiver for new steps.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using QualaTra.ValmeDex;

namespace QualaTra.ValmeDex
{
    public class Grid
    {
        #region private properties

        private List<UrlStep> _urlSteps;
        private string _urlDate;
        private MissingDownloadManager _missingDownloadManager;
        private IGridAddUrl _iGridAddUrl;
        #endregion

    }
}
