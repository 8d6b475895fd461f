// Shared part of the browser stand-ins for csExWB.cEXWB and AxSHDocVw.AxWebBrowser (ActiveX renderers, not available):
// fetches a page with HttpWebRequest on a pool thread, parses it with HtmlAgilityPack and reads forms. No JavaScript.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using HtmlAgilityPack;

namespace csExWB
{
    /// <summary>The outcome of one fetch: an HTML page, other content (a file), or an error.</summary>
    internal sealed class PageResult
    {
        public Uri Uri;
        public bool IsHtml;
        public byte[] Body;
        public string Text;
        public string FileName;
        public HtmlAgilityPack.HtmlDocument Document;
        public Exception Error;
    }

    /// <summary>One name/value pair a form submits; Editable marks the fields typed into.</summary>
    internal sealed class FormField
    {
        public string Name;
        public string Value;
        public bool Editable;
    }

    internal static class PageFetcher
    {
        private static readonly string[] TextInputs = { "text", "password", "email", "search", "number", "tel", "url", "date" };

        /// <summary>An absolute address; one without a scheme gets "http://". Throws UriFormatException.</summary>
        public static Uri MakeUri(string url)
        {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return uri;
            }
            return new Uri("http://" + url);
        }

        /// <summary>
        /// Fetches on a pool thread and calls done afterwards on the given context (the UI thread),
        /// else through the owner's BeginInvoke, else on the pool thread.
        /// </summary>
        public static void FetchAsync(Control owner, SynchronizationContext context, Uri uri, byte[] postData, string headers, CookieContainer cookies, Uri referer, Action<PageResult> done)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                PageResult result = Fetch(uri, postData, headers, cookies, referer);
                if (context != null)
                {
                    context.Post(delegate { done(result); }, null);
                }
                else if (owner.IsHandleCreated)
                {
                    owner.BeginInvoke(done, result);
                }
                else
                {
                    done(result);
                }
            });
        }

        private static PageResult Fetch(Uri uri, byte[] postData, string headers, CookieContainer cookies, Uri referer)
        {
            PageResult result = new PageResult { Uri = uri };
            try
            {
                string contentType = "text/html";
                string disposition = null;
                if (uri.Scheme == "about")
                {
                    result.Body = new byte[0];
                }
                else
                {
                    WebRequest request = WebRequest.Create(uri);
                    HttpWebRequest http = request as HttpWebRequest;
                    if (http != null)
                    {
                        http.CookieContainer = cookies;
                        // A fixed generic User-Agent is sent rather than the string Internet
                        // Explorer identifies with, so servers that vary pages by browser may
                        // answer differently.
                        http.UserAgent = "Mozilla/5.0 (compatible)";
                        if (referer != null && referer.Scheme.StartsWith("http"))
                        {
                            http.Referer = referer.AbsoluteUri;
                        }
                    }
                    AddHeaders(request, headers);
                    if (postData != null)
                    {
                        request.Method = "POST";
                        if (string.IsNullOrEmpty(request.ContentType))
                        {
                            request.ContentType = "application/x-www-form-urlencoded";
                        }
                        using (Stream stream = request.GetRequestStream())
                        {
                            stream.Write(postData, 0, postData.Length);
                        }
                    }
                    // A 4xx or 5xx status makes GetResponse throw WebException, so the caller gets
                    // Error and shows its message instead of the server's error page, which a
                    // browser would render.
                    using (WebResponse response = request.GetResponse())
                    using (MemoryStream body = new MemoryStream())
                    {
                        response.GetResponseStream().CopyTo(body);
                        result.Body = body.ToArray();
                        result.Uri = response.ResponseUri;
                        disposition = response.Headers["Content-Disposition"];
                        contentType = http != null ? (response.ContentType ?? string.Empty)
                            : (Regex.IsMatch(uri.AbsolutePath, @"\.html?$", RegexOptions.IgnoreCase) ? "text/html" : string.Empty);
                        // Without a Content-Type the body is sniffed, as browsers do: markup is a page.
                        if (contentType.Length == 0 && Encoding.UTF8.GetString(result.Body).TrimStart().StartsWith("<"))
                        {
                            contentType = "text/html";
                        }
                    }
                }
                result.IsHtml = contentType.IndexOf("html", StringComparison.OrdinalIgnoreCase) >= 0
                    && (disposition == null || disposition.IndexOf("attachment", StringComparison.OrdinalIgnoreCase) < 0);
                // Only the Content-Type charset picks the decoding, with UTF-8 otherwise; unlike a
                // browser, a charset declared in a meta tag of the page is not read.
                result.Text = GetEncoding(contentType).GetString(result.Body);
                result.FileName = GetFileName(disposition, result.Uri);
                if (result.IsHtml)
                {
                    result.Document = new HtmlAgilityPack.HtmlDocument();
                    result.Document.LoadHtml(result.Text);
                }
            }
            catch (Exception e)
            {
                result.Error = e;
            }
            return result;
        }

        /// <summary>Headers given as "Name: value" lines.</summary>
        private static void AddHeaders(WebRequest request, string headers)
        {
            foreach (string line in (headers ?? string.Empty).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = line.IndexOf(':');
                if (colon <= 0)
                {
                    continue;
                }
                string name = line.Substring(0, colon).Trim();
                string value = line.Substring(colon + 1).Trim();
                if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    request.ContentType = value;
                }
                else
                {
                    try
                    {
                        request.Headers[name] = value;
                    }
                    catch (ArgumentException)
                    {
                        // A header the request sets itself (e.g. Referer) is skipped.
                    }
                }
            }
        }

        private static Encoding GetEncoding(string contentType)
        {
            Match charset = Regex.Match(contentType, @"charset\s*=\s*""?([\w\-]+)", RegexOptions.IgnoreCase);
            try
            {
                return charset.Success ? Encoding.GetEncoding(charset.Groups[1].Value) : Encoding.UTF8;
            }
            catch (ArgumentException)
            {
                return Encoding.UTF8;
            }
        }

        private static string GetFileName(string disposition, Uri uri)
        {
            Match name = Regex.Match(disposition ?? string.Empty, @"filename\*?\s*=\s*(?:UTF-8'')?""?([^"";]+)", RegexOptions.IgnoreCase);
            string fileName = name.Success ? Uri.UnescapeDataString(name.Groups[1].Value.Trim()) : Path.GetFileName(uri.LocalPath);
            fileName = string.Join("_", fileName.Split(Path.GetInvalidFileNameChars()));
            return fileName.Length > 0 ? fileName : "download";
        }

        /// <summary>Text with entities decoded and white space collapsed, like a rendered element.</summary>
        public static string GetText(HtmlNode node)
        {
            return Regex.Replace(HtmlEntity.DeEntitize(node.InnerText), @"\s+", " ").Trim();
        }

        public static string GetAttribute(HtmlNode node, string name)
        {
            HtmlAttribute attribute = node.Attributes[name];
            return attribute == null ? null : HtmlEntity.DeEntitize(attribute.Value);
        }

        /// <summary>The address an href points to, or null for script links and bad addresses.</summary>
        public static Uri Resolve(Uri baseUri, string href)
        {
            Uri uri;
            if (href == null || href.Trim().StartsWith("javascript:", StringComparison.OrdinalIgnoreCase)
                || !Uri.TryCreate(baseUri, href.Trim(), out uri))
            {
                return null;
            }
            return uri;
        }

        /// <summary>The page's visible text, one line per text run.</summary>
        public static string GetPageText(HtmlAgilityPack.HtmlDocument document)
        {
            StringBuilder text = new StringBuilder();
            foreach (HtmlNode node in document.DocumentNode.Descendants().Where(n => n.NodeType == HtmlNodeType.Text))
            {
                if (node.Ancestors().Any(a => a.Name == "script" || a.Name == "style" || a.Name == "head" || a.Name == "select" || a.Name == "textarea"))
                {
                    continue;
                }
                string line = Regex.Replace(HtmlEntity.DeEntitize(node.InnerText), @"\s+", " ").Trim();
                if (line.Length > 0)
                {
                    text.AppendLine(line);
                }
            }
            return text.ToString();
        }

        /// <summary>The form with this name or id; an empty name gives the first form.</summary>
        public static HtmlNode FindForm(HtmlAgilityPack.HtmlDocument document, string name)
        {
            return document.DocumentNode.Descendants("form").FirstOrDefault(f => string.IsNullOrEmpty(name)
                || GetAttribute(f, "name") == name || GetAttribute(f, "id") == name);
        }

        /// <summary>The input, select, textarea and button elements under root.</summary>
        public static IEnumerable<HtmlNode> FormControls(HtmlNode root)
        {
            return root.Descendants().Where(n => n.Name == "input" || n.Name == "select" || n.Name == "textarea" || n.Name == "button");
        }

        /// <summary>The pairs a form submits, as HTML does: checked boxes only, the pressed button only.</summary>
        public static List<FormField> GetFormFields(HtmlNode form, HtmlNode submitter)
        {
            List<FormField> fields = new List<FormField>();
            foreach (HtmlNode control in FormControls(form))
            {
                string name = GetAttribute(control, "name");
                if (string.IsNullOrEmpty(name) || control.Attributes["disabled"] != null)
                {
                    continue;
                }
                string type = (GetAttribute(control, "type") ?? (control.Name == "button" ? "submit" : "text")).ToLowerInvariant();
                string value = GetAttribute(control, "value");
                if (control.Name == "textarea")
                {
                    fields.Add(new FormField { Name = name, Value = HtmlEntity.DeEntitize(control.InnerText), Editable = true });
                }
                else if (control.Name == "select")
                {
                    List<HtmlNode> options = control.Descendants("option").ToList();
                    // Only one option is sent, the first marked selected or else the first; a
                    // browser sends every selected option of a multiple select.
                    HtmlNode selected = options.FirstOrDefault(o => o.Attributes["selected"] != null) ?? options.FirstOrDefault();
                    if (selected != null)
                    {
                        fields.Add(new FormField { Name = name, Value = GetAttribute(selected, "value") ?? GetText(selected), Editable = true });
                    }
                }
                else if (type == "checkbox" || type == "radio")
                {
                    if (control.Attributes["checked"] != null)
                    {
                        fields.Add(new FormField { Name = name, Value = value ?? "on" });
                    }
                }
                else if (type == "submit" || type == "image" || type == "button" || type == "reset")
                {
                    // An image submitter is sent here as name=value, while a browser sends the
                    // click point as name.x and name.y.
                    if (control == submitter)
                    {
                        fields.Add(new FormField { Name = name, Value = value ?? string.Empty });
                    }
                }
                else if (type != "file")
                {
                    // File inputs skip this branch and are left out entirely, whereas a browser
                    // submitting an URL-encoded form sends the name with an empty value when no
                    // file is chosen.
                    fields.Add(new FormField { Name = name, Value = value ?? string.Empty, Editable = TextInputs.Contains(type) });
                }
            }
            return fields;
        }

        /// <summary>Where a form goes: post data is set for method="post", otherwise the fields make the query.</summary>
        public static Uri GetFormTarget(HtmlNode form, Uri baseUri, IEnumerable<FormField> fields, out byte[] postData)
        {
            // The body is URL-encoded whatever the form's enctype says, so a multipart/form-data
            // form is sent in a different format than a browser would use.
            string encoded = string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Name) + "=" + WebUtility.UrlEncode(f.Value)));
            string action = GetAttribute(form, "action");
            Uri target = Resolve(baseUri, string.IsNullOrEmpty(action) ? baseUri.AbsoluteUri : action) ?? baseUri;
            if (string.Equals(GetAttribute(form, "method"), "post", StringComparison.OrdinalIgnoreCase))
            {
                postData = Encoding.UTF8.GetBytes(encoded);
                return target;
            }
            postData = null;
            return new UriBuilder(target) { Query = encoded }.Uri;
        }
    }
}
