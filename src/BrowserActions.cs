using System.Collections.Generic;
using csExWB;

namespace QualaTra.ValmeDex
{
    /// <summary>The browser actions of a download path, run one after another by HiddenBrowser.</summary>
    public class BrowserActions
    {
        public delegate bool BrowserFunction(HiddenBrowser browser, cEXWB exWB);

        internal readonly List<BrowserFunction> bFunctions = new List<BrowserFunction>();

        internal void Add(BrowserAction action)
        {
            bFunctions.Add(action.PerformAction);
        }

        /// <summary>Prepares the browser before HiddenBrowser attaches its handlers.</summary>
        internal void CanProgramChangeLocationURL(cEXWB exWB)
        {
        }
    }
}
