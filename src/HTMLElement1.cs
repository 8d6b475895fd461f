/*
 * Exposes an HTML element to scripts through its tag name, inner text, inner HTML, attribute reads
 * and clicks. Each member forwards straight to the element interface that was passed to the
 * constructor.
 */
using System;
using QuantShare.Scripting;

namespace QualaTra.ValmeDex
{
  public class HTMLElement1
  {

    private readonly IfacesEnumsStructsClasses.IHTMLElement m_element;

    internal HTMLElement1(IfacesEnumsStructsClasses.IHTMLElement element)
    {
      m_element = element;
    }

    [JScriptFieldDescription("Get the tag name")]
    public string TagName
    {
      get
      {
        return m_element.tagName;
      }
    }

    [JScriptFieldDescription("Get the inner text")]
    public string InnerText
    {
      get
      {
        return m_element.innerText;
      }
    }

    [JScriptFieldDescription("Get the inner html")]
    public string InnerHTML
    {
      get
      {
        return m_element.innerHTML;
      }
    }

    /// <summary>
    /// Any failure is logged under "Scan's Browsing" and returned as an empty string, so callers
    /// can't tell a failed read from an empty attribute. A non-string result also lands here,
    /// because the cast throws InvalidCastException.
    /// </summary>
    [JScriptFieldDescription("Get an attribute value", "attribute name")]
    public string GetAttribute(string attributeName)
    {
      try
      {
        return (string)m_element.getAttribute(attributeName, 2);
      }
      catch (UnauthorizedAccessException)
      {
        ErrorsLog.AddError("Scan's Browsing", "Cannot get value");
        return string.Empty;
      }
      catch (Exception e)
      {
        QualaTra.Structs.General.WriteLine(QualaTra.Structs.LogType.Others, QualaTra.Structs.LogLevel.Normal, e.ToString());
        ErrorsLog.AddError("Scan's Browsing", "Cannot get value");
        return string.Empty;
      }
    }

    [JScriptFieldDescription("Click on the element")]
    public void Click()
    {
      // Unlike GetAttribute, this catches nothing, so errors from the click reach the caller.
      m_element.click();
    }
  }
}
