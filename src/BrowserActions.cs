/*
 * Collects the browser steps of a download path in the order its methods are called: each public
 * method wraps its arguments in a BrowserAction and appends that action's PerformAction to
 * bFunctions. Adding a step runs nothing; it only queues it. The JScriptFieldDescription
 * attributes give each method and its parameters a label for scripts.
 */
using System.Collections.Generic;
using csExWB;
using QuantShare.Scripting;

namespace QualaTra.ValmeDex
{
    /// <summary>The browser actions of a download path, run one after another by HiddenBrowser.</summary>
    public class BrowserActions
    {
        /// <summary>
        /// The signature of a queued step; binding PerformAction to it keeps each action object,
        /// with its arguments, alive in the list.
        /// </summary>
        public delegate bool BrowserFunction(HiddenBrowser browser, cEXWB exWB);

        /// <summary>
        /// Keeps the steps in call order and keeps duplicates, so two Visit calls queue two visits.
        /// </summary>
        internal readonly List<BrowserFunction> bFunctions = new List<BrowserFunction>();

        internal void Add(BrowserAction action)
        {
            // Binds the method to this action instance, so the arguments given to the public
            // method travel with the step.
            bFunctions.Add(action.PerformAction);
        }

        [JScriptFieldDescription("Open a page", new string[] { "URL" })]
        public void Visit(string url)
        {
            Add(new BrowserVisit(url));
        }

        [JScriptFieldDescription("Click the link that has this text", new string[] { "Link text", "Whole text only" })]
        public void ClickLink(string linkText, bool isExact)
        {
            Add(new BrowserClickLink(linkText, isExact));
        }

        [JScriptFieldDescription("Set the value of a form field", new string[] { "Field name", "Value" })]
        public void SetField(string fieldName, string value)
        {
            Add(new BrowserSetField(fieldName, value));
        }

        [JScriptFieldDescription("Submit a form", new string[] { "Form name" })]
        public void SubmitForm(string formName)
        {
            Add(new BrowserSubmitForm(formName));
        }

        [JScriptFieldDescription("Wait before the next action", new string[] { "Milliseconds" })]
        public void Sleep(int milliseconds)
        {
            // Queues a pause as its own step; the caller is not blocked now.
            Add(new BrowserSleep(milliseconds));
        }

        /// <summary>Prepares the browser before HiddenBrowser attaches its handlers.</summary>
        internal void CanProgramChangeLocationURL(cEXWB exWB)
        {
        }
    }
}
