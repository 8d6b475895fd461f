/*
 * Holds the state for downloading one line of a URL step: the step itself, a ticker name,
 * per-field values and a URL path. It also has mutable slots for the referer, the last downloaded
 * URL, a tag, a default date, extra paths, and error text with an error count.
 */
using System;
using System.Collections.Generic;

namespace QualaTra.ValmeDex
{
  public class LineItemDownload
  {
    #region Properties
    private UrlStep m_urlStep;
    private List<UrlParamInfo> m_paramInfoCopy;
    private List<string> m_values;
    private string m_refererURL = string.Empty;
    private URLPath m_urlPath;
    private string m_lastDownloadedURL = string.Empty;
    private object m_tag;
    private string m_tickerName;
    private DateTime m_defaultDate;
    /// <summary>
    /// Starts as an empty list, separate from the single URLPath given to the constructor.
    /// </summary>
    private List<QualaTra.ValmeDex.URLPath> m_urlPaths = new List<QualaTra.ValmeDex.URLPath>();
    private string m_error = string.Empty;
    private int m_nbErrors;
    /// <summary>
    /// Copies each of the step's UrlFields into a new UrlParamInfo and sets its Valeur2 to the
    /// value at the same index. values needs at least as many entries as UrlFields, or indexing
    /// throws; extra entries are ignored. For example, fields [A,B] with values ["x","y","z"] give
    /// A→"x" and B→"y".
    /// </summary>
    public LineItemDownload(UrlStep urlStep, string tickerName, List<string> values, URLPath _urlPath)
    {
      m_urlStep = urlStep;
      m_paramInfoCopy = new List<UrlParamInfo>();
      for (int i = 0; i < m_urlStep.UrlFields.Count; i++)
      {
        UrlParamInfo urlParam = m_urlStep.UrlFields[i];
        UrlParamInfo urlParamInfo = new UrlParamInfo(urlParam.Field, urlParam.Valeur, urlParam.Type);
        urlParamInfo.Valeur2 = values[i];
        m_paramInfoCopy.Add(urlParamInfo);
      }
      m_tickerName = tickerName;
      // The caller's list is stored as-is, so later edits to it show through Values, while
      // ParamInfoCopy keeps the values copied at construction.
      m_values = values;
      m_urlPath = _urlPath;
    }
    public UrlStep UrlStep
    {
      get { return m_urlStep; }
      set { m_urlStep = value; }
    }
    public List<UrlParamInfo> ParamInfoCopy
    {
      get { return m_paramInfoCopy; }
    }
    public List<string> Values
    {
      get { return m_values; }
      set { m_values = value; }
    }
    public string RefererURL
    {
      get { return m_refererURL; }
      set { m_refererURL = value; }
    }
    public URLPath URLPath
    {
      get { return m_urlPath; }
    }
    public string LastDownloadedURL
    {
      get { return m_lastDownloadedURL; }
      set { m_lastDownloadedURL = value; }
    }
    public object Tag
    {
      get { return m_tag; }
      set { m_tag = value; }
    }
    public string TickerName
    {
      get { return m_tickerName; }
      set { m_tickerName = value; }
    }
    public DateTime DefaultDate
    {
      get { return m_defaultDate; }
      set { m_defaultDate = value; }
    }
    public List<URLPath> URLPaths
    {
      get { return m_urlPaths; }
      set { m_urlPaths = value; }
    }
    public string Error
    {
      get { return m_error; }
      set { m_error = value; }
    }
    public int NbErrors
    {
      get { return m_nbErrors; }
      set { m_nbErrors = value; }
    }
    #endregion Properties
  }
}
