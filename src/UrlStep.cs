using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using QualaTra.DataManipulation;
using QualaTra.Structs;

namespace QualaTra.ValmeDex
{
    /// <summary>
    /// One URL of a downloader. The URL is a template: the value of a query parameter named like a
    /// field is replaced by the field's value (the field is appended when the URL lacks it and the
    /// step does not post), and {StartDate:format} / {EndDate:format} take the request's dates.
    /// </summary>
    [Serializable]
    public class UrlStep
    {
        private static readonly Regex DateMarker = new Regex(@"\{(StartDate|EndDate)(?::([^}]*))?\}", RegexOptions.IgnoreCase);

        [NonSerialized]
        private SimpleJScriptParser m_urlScriptCompiled;
        private string m_scriptText = string.Empty;

        public UrlStep(string url)
        {
            Url = url;
            UrlFields = new List<UrlParamInfo>();
            SymbolField = string.Empty;
            SymbolFields = new List<string>(new string[] { string.Empty, "_TICKERANDNAME_", "_TICKERANDNAME2_", "_TICKERANDNAME3_" });
            ContentType = ContentType.Nothing;
        }

        public string Url { get; set; }
        public List<UrlParamInfo> UrlFields { get; set; }
        public ContentType ContentType { get; set; }
        /// <summary>How the content is read; null for a step with no content type.</summary>
        public AsciiSettings Settings { get; set; }
        public string SymbolField { get; set; }
        public List<string> SymbolFields { get; set; }
        /// <summary>Encoding of the posted fields; null sends the step's fields in the URL.</summary>
        public string EncodingTypeForPostMethod { get; set; }
        /// <summary>Extra request headers, one "Name: value" a line.</summary>
        public string RequestHeaders { get; set; }
        public bool ExecuteURLOnce { get; set; }
        public bool IsSelected { get; set; }
        public ExternalDlls ScriptDlls { get; set; }

        /// <summary>The step's URL script; empty for none.</summary>
        public string ScriptText
        {
            get { return m_scriptText ?? string.Empty; }
            set
            {
                m_scriptText = value;
                m_urlScriptCompiled = null;
            }
        }

        public SimpleJScriptParser URLScriptCompiled
        {
            get
            {
                if (m_urlScriptCompiled == null)
                    m_urlScriptCompiled = URLScriptForm.Parse(ScriptText, ScriptDlls ?? new ExternalDlls());
                return m_urlScriptCompiled;
            }
        }

        public bool IsContainDateField
        {
            get { return GetField(UrlParamInfoType.Date) != null; }
        }

        public bool IsContainTickerField
        {
            get { return GetField(UrlParamInfoType.Symbol) != null; }
        }

        public bool IsContainingStartDate
        {
            get { return ContainsDate("StartDate"); }
        }

        public bool IsContainingEndDate
        {
            get { return ContainsDate("EndDate"); }
        }

        /// <summary>The date the date field holds for the current request, or today.</summary>
        public DateTime GetDateDateField
        {
            get
            {
                UrlParamInfo field = GetField(UrlParamInfoType.Date);
                if (field != null && field.Data is CreateDatesSettings)
                {
                    DateTime date = ((CreateDatesSettings)field.Data).CalculateDateFromName(field.Valeur2);
                    if (date.Year > 1900)
                        return date;
                }
                return DateTime.Today;
            }
        }

        public string GetTickerField
        {
            get
            {
                UrlParamInfo field = GetField(UrlParamInfoType.Symbol);
                return field == null ? string.Empty : field.Valeur2;
            }
        }

        /// <summary>The step's own path: its URL alone.</summary>
        public URLPath GetDefaultDate()
        {
            return new URLPath(Url, string.Empty);
        }

        /// <summary>Resolves the URLs of a script's path against the step's URL.</summary>
        public URLPath PrepareURLPath(URLPath urlPath)
        {
            foreach (LineItemDownload_URLScript item in urlPath.Paths)
            {
                Uri baseUri, absolute;
                if (!Uri.IsWellFormedUriString(item.URL, UriKind.Absolute) && Uri.TryCreate(Url, UriKind.Absolute, out baseUri) && Uri.TryCreate(baseUri, item.URL, out absolute))
                    item.URL = absolute.ToString();
            }
            return urlPath;
        }

        public URLPath GetCompleteUrl(DownloadItemSettings settings, DateTime startDate, DateTime endDate)
        {
            return GetCompleteUrl(settings, GetDefaultDate(), startDate, endDate);
        }

        /// <summary>
        /// Puts the fields' values and the dates into each URL of the path. A line passes its own
        /// copy of the fields (posted when the step posts), as the step's fields are shared by the
        /// lines downloading at the same time; without it the step's current values are used.
        /// </summary>
        public URLPath GetCompleteUrl(DownloadItemSettings settings, URLPath urlPath, DateTime startDate, DateTime endDate, List<UrlParamInfo> fields = null)
        {
            if (settings != null && settings.IsToday)
                startDate = DateTime.Today;
            if (settings != null && settings.UseLastDownloadDate && settings.LastDownloadDate > DateTime.MinValue)
                endDate = settings.LastDownloadDate;
            URLPath complete = new URLPath(urlPath.behavior);
            foreach (LineItemDownload_URLScript item in urlPath.Paths)
            {
                string url = ReplaceDates(item.URL ?? string.Empty, startDate, endDate);
                if (EncodingTypeForPostMethod == null)
                {
                    foreach (UrlParamInfo field in fields ?? UrlFields)
                        url = SetParameter(url, field.Field, field.Valeur2 ?? string.Empty);
                }
                complete.AddURL(url, item.ProgressMessage, item.RefererURL, item.CustomPostFields ?? (EncodingTypeForPostMethod == null ? null : fields));
            }
            return complete;
        }

        private UrlParamInfo GetField(UrlParamInfoType type)
        {
            foreach (UrlParamInfo field in UrlFields)
            {
                if (field.Type == type)
                    return field;
            }
            return null;
        }

        private bool ContainsDate(string name)
        {
            foreach (Match m in DateMarker.Matches(Url ?? string.Empty))
            {
                if (string.Compare(m.Groups[1].Value, name, StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }
            return false;
        }

        private static string ReplaceDates(string url, DateTime startDate, DateTime endDate)
        {
            return DateMarker.Replace(url, m =>
            {
                DateTime date = string.Compare(m.Groups[1].Value, "StartDate", StringComparison.OrdinalIgnoreCase) == 0 ? startDate : endDate;
                string format = m.Groups[2].Success ? m.Groups[2].Value : "yyyy-MM-dd";
                return date.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
            });
        }

        private static string SetParameter(string url, string name, string value)
        {
            if (string.IsNullOrEmpty(name))
                return url;
            string escaped = Uri.EscapeDataString(value);
            Regex parameter = new Regex(@"([?&]" + Regex.Escape(name) + @"=)[^&#]*");
            if (parameter.IsMatch(url))
                return parameter.Replace(url, m => m.Groups[1].Value + escaped, 1);
            return url + (url.Contains("?") ? "&" : "?") + name + "=" + escaped;
        }
    }
}
