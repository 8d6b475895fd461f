// Stand-in for the IfacesEnumsStructsClasses interop library of the csExWB browser control (COM, not available):
// the page interfaces and enums that the plug-in uses, served by the plain cEXWB stand-in.
using System.Collections;

namespace IfacesEnumsStructsClasses
{
    public interface IHTMLDocument2
    {
        /// <summary>The A elements that have a name attribute.</summary>
        IHTMLElementCollection anchors { get; }

        /// <summary>The A and AREA elements that have an href attribute.</summary>
        IHTMLElementCollection links { get; }

        /// <summary>Every element of the page.</summary>
        IHTMLElementCollection all { get; }
    }

    /// <summary>Enumerates IHTMLElement objects.</summary>
    public interface IHTMLElementCollection : IEnumerable
    {
    }

    public interface IHTMLElement
    {
        /// <summary>Upper-case tag name, e.g. "A".</summary>
        string tagName { get; }

        /// <summary>Text content, entities decoded, white space collapsed and trimmed.</summary>
        string innerText { get; }

        string innerHTML { get; }

        /// <summary>The attribute's value as written, or null when it is absent; the flags are ignored.</summary>
        object getAttribute(string strAttributeName, int lFlags);

        /// <summary>A link navigates to its href; a submit button submits its form; anything else does nothing.</summary>
        void click();
    }

    public enum tagREADYSTATE
    {
        READYSTATE_UNINITIALIZED = 0,
        READYSTATE_LOADING = 1,
        READYSTATE_COMPLETE = 4
    }

    public enum TextSizeWB
    {
        Medium = 2
    }

    public enum DOCHOSTUIDBLCLK
    {
        DEFAULT = 0
    }
}
