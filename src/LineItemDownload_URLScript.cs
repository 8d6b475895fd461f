/*
 * Describes one script-driven download request: a URL, a progress message, a referer, and optional
 * post fields built from parallel arrays of names and values.
 */
using System.Collections.Generic;

namespace QualaTra.ValmeDex
{
  public class LineItemDownload_URLScript
  {
    #region Properties
    private string m_progressMessage;
    private string m_url;
    private List<UrlParamInfo> m_customPostFields;
    private string m_refererURL;
    /// <summary>
    /// A null progress message or referer becomes an empty string, but the URL is stored as given,
    /// even when null.
    /// </summary>
    public LineItemDownload_URLScript(string _url, string _progressMessage, string _refererURL, string[] fields, string[] values)
    {
      m_url = _url;
      m_progressMessage = _progressMessage ?? string.Empty;
      m_refererURL = _refererURL ?? string.Empty;
      // Post fields are built only when both arrays are non-null; otherwise CustomPostFields stays
      // null. The loop follows fields.Length, so a shorter values array throws. Each value fills
      // both Valeur and Valeur2.
      if (fields != null && values != null)
      {
        m_customPostFields = new List<UrlParamInfo>();
        for (int i = 0; i < fields.Length; i++)
        {
          UrlParamInfo param = new UrlParamInfo(fields[i], values[i], UrlParamInfoType.Nothing);
          param.Valeur2 = values[i];
          m_customPostFields.Add(param);
        }
      }
    }
    public string ProgressMessage
    {
      get { return m_progressMessage; }
      set { m_progressMessage = value; }
    }
    public string URL
    {
      get { return m_url; }
      set { m_url = value; }
    }
    public List<UrlParamInfo> CustomPostFields
    {
      get { return m_customPostFields; }
    }
    internal void SetCustomPostFields(List<UrlParamInfo> values)
    {
      m_customPostFields = values;
    }
    public string RefererURL
    {
      get { return m_refererURL; }
      set { m_refererURL = value; }
    }

    #endregion Properties
  }
}
