using System;
using System.Linq;
using QualaTra.Structs;
using csExWB;
using IfacesEnumsStructsClasses;

namespace QualaTra.ValmeDex
{
    /// <summary>
    /// Each step in a script subclasses this. PerformAction returns false after a step has clicked,
    /// navigated or submitted, and true otherwise.
    /// </summary>
    public abstract class BrowserAction
    {
        internal abstract bool PerformAction(HiddenBrowser browser, cEXWB exWB);
    }

    /// <summary>
    /// Actions is a list of high level operations that may be performed on the hidden browser which
    /// wrap lower level operations. For example clicking on a LINK is an Action. There may be ambiguity
    /// in doing Actions eg there may be many anchor elements on the page.., but in daily downloads you would expect
    /// them to be controlled and consistent.
    /// </summary>
    public class BrowserClickLink : BrowserAction
    {
        string anchorText;  bool isExact;
        /// <summary>
        /// isExact selects whole-text matching against AnchorText. When false, a link matches if
        /// its text contains AnchorText.
        /// </summary>
        public BrowserClickLink(string anchorText, bool isExact)
        {
            this.AnchorText = anchorText;
this.isExact = isExact;
        }
        public string AnchorText
        {
            get
            {
                return anchorText;
            }

            set
            {
                anchorText =value;
            }
        }
        internal override bool PerformAction(HiddenBrowser browser, cEXWB exWB)
        {


            // The library click runs first. Only when it finds no link does the element scan below
            // look for a link whose text matches and click it.
            if (exWB.AutomationTask_PerformClickLink(AnchorText))
                return false;

            IfacesEnumsStructsClasses.IHTMLDocument2 doc = exWB.GetActiveDocument();
            // With no active document nothing can be scanned, so the step reports true as if no
            // link matched.
            if (doc == null)
            {
                return true;
            }

            var links = doc.links;

            // Only the first matching link is clicked. Later links with the same text are ignored.
            if (isExact)  //isExact
            {
                foreach (IfacesEnumsStructsClasses.IHTMLElement link in links)
                {
                    if (link != null)
                    {
                        // innerText must equal AnchorText exactly, including case and any
                        // surrounding whitespace.
                        if (link.innerText == AnchorText)
                        {
                            link.click();
                            return false;
                        }
                    }
                }
            }
            else
            {
                foreach (IfacesEnumsStructsClasses.IHTMLElement link in links)
                {
                    if (link != null)
                    {
                        // The null check matters because Contains cannot be called on a missing
                        // innerText.
                        if (link.innerText != null && link.innerText.Contains(AnchorText))
                        {
                            link.click();
                            return false;
                        }
                    }
                }
            }

            // No link matched, so true is returned, the same result as when there is no document.
            return true;
        }
    }

    public class BrowserSetField : BrowserAction // FORM.XXXX.. setting a value in a form field.
    {
        string field;
        string value;
        public BrowserSetField(string fieldname, string value)
        {
            this.Field = fieldname;
            this.Value = value;

        }

        public string Field
        {
            get
            {
                return field;
            }

            set
            {
                field = value;
            }
        }

        public string Value
        {
            get
            {
                return this.value;
            }

            set
            {
                this.value = value;
            }
        }

        /// <summary>
        /// The result of entering data is not checked, so this step always returns true.
        /// </summary>
        internal override bool PerformAction(HiddenBrowser browser, cEXWB exWB)
        {
            exWB.AutomationTask_PerformEnterData(Field, Value);
            return true;
        }
    }


    public class BrowserSleep : BrowserAction
    {
        int milliseconds;
        public BrowserSleep(int milliseconds)
        {
            this.Milliseconds = milliseconds;
        }

        public int Milliseconds
        {
            get
            {
                return milliseconds;
            }
            set
            {
                milliseconds = value;
            }
        }

        internal override bool PerformAction(HiddenBrowser browser, cEXWB exWB)
        {
            // This blocks the calling thread for the whole delay.
            General.pause(Milliseconds);
            return true;
        }
    }

   public class BrowserSubmitForm : BrowserAction
    {
        string formName;
        public BrowserSubmitForm(string formName)
        {
            this.FormName = formName;
        }
        public string FormName
        {
            get
            {
                return formName;
            }
            set
            {
                formName = value;
            }
        }
        internal override bool PerformAction(HiddenBrowser browser, cEXWB exWB)
        {
            // The result is inverted: a successful submit returns false, and a failed submit
            // returns true.
            if (exWB.AutomationTask_PerformSubmitForm(FormName))
            {
                return false ;
            }
            else
            {
                return true;
            }
        }
    }

    public class BrowserVisit : BrowserAction
    {
        string url;
        public BrowserVisit(string url)
        {
            this.URL = url;
        }
        public string URL
        {
            get
            {
                return url;
            }
            set
            {
                url = value;
            }
        }
        /// <summary>
        /// Navigate is only started here and the page load is not awaited, so this step always
        /// returns false.
        /// </summary>
        internal override bool PerformAction(HiddenBrowser browser, cEXWB exWB)
        {
            exWB.Navigate(URL);
            return false;
        }
    }
}
