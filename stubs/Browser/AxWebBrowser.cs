// Stand-in for AxSHDocVw.AxWebBrowser (the Internet Explorer ActiveX control, not available): fetches pages
// and shows them plainly, no JavaScript: the page's text, its links (clickable) and its forms as labelled
// text boxes with a submit button. Navigation raises BeforeNavigate2, then DocumentComplete once loaded.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using csExWB;
using HtmlAgilityPack;

namespace AxSHDocVw
{
    public delegate void DWebBrowserEvents2_NewWindow3EventHandler(object sender, DWebBrowserEvents2_NewWindow3Event e);

    public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object sender, DWebBrowserEvents2_BeforeNavigate2Event e);

    public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);

    /// <summary>A link with target="_blank" was clicked; cancel keeps it from opening in this control.</summary>
    public class DWebBrowserEvents2_NewWindow3Event
    {
        /// <summary>
        /// The real event also carries ppDisp, dwFlags and bstrUrlContext; this stub fills only
        /// cancel and the address.
        /// </summary>
        public bool cancel;
        public string bstrUrl;

        public DWebBrowserEvents2_NewWindow3Event(bool cancel, string bstrUrl)
        {
            this.cancel = cancel;
            this.bstrUrl = bstrUrl;
        }
    }

    /// <summary>uRL is the address (string), postData the body (byte[] or null), headers extra headers (string or null).</summary>
    public class DWebBrowserEvents2_BeforeNavigate2Event
    {
        public object uRL;
        public object postData;
        public object headers;

        /// <summary>
        /// The real event also has a cancel field that stops the navigation; this one has none, so
        /// a BeforeNavigate2 handler cannot stop the fetch, and the flags and target frame are not
        /// passed either.
        /// </summary>
        public DWebBrowserEvents2_BeforeNavigate2Event(object uRL, object postData, object headers)
        {
            this.uRL = uRL;
            this.postData = postData;
            this.headers = headers;
        }
    }

    /// <summary>
    /// The real event carries the frame object and the loaded URL; this stub gives handlers no
    /// details.
    /// </summary>
    public class DWebBrowserEvents2_DocumentCompleteEvent
    {
    }

    public class AxWebBrowser : FlowLayoutPanel, ISupportInitialize
    {
        private const string FormHeaders = "Content-Type: application/x-www-form-urlencoded\r\n";
        /// <summary>
        /// Cookies are kept per control in this stub, so two instances do not share a session,
        /// unlike Internet Explorer's process-wide cookie store.
        /// </summary>
        private readonly CookieContainer m_cookies = new CookieContainer();
        private readonly SynchronizationContext m_context;
        private int m_navigation;
        private Uri m_uri;

        public AxWebBrowser()
        {
            m_context = SynchronizationContext.Current;
            FlowDirection = FlowDirection.TopDown;
            WrapContents = false;
            AutoScroll = true;
            BackColor = System.Drawing.SystemColors.Window;
        }

        public event DWebBrowserEvents2_NewWindow3EventHandler NewWindow3;
        public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
        public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;

        /// <summary>Inert.</summary>
        public AxHost.State OcxState { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>Throws UriFormatException for an address that cannot be made absolute.</summary>
        public void Navigate(string url)
        {
            Go(PageFetcher.MakeUri(url), null, null);
        }

        /// <summary>URL (string), PostData (byte[] or null) and Headers (string or null) are used; Flags and TargetFrameName are ignored.</summary>
        public void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            try
            {
                Go(PageFetcher.MakeUri(Convert.ToString(URL)), PostData as byte[], Headers as string);
            }
            catch (UriFormatException e)
            {
                Show(e.Message);
            }
        }

        private void Go(Uri uri, byte[] postData, string headers)
        {
            BeforeNavigate2?.Invoke(this, new DWebBrowserEvents2_BeforeNavigate2Event(uri.OriginalString, postData, headers));
            int navigation = ++m_navigation;
            PageFetcher.FetchAsync(this, m_context ?? SynchronizationContext.Current, uri, postData, headers, m_cookies, m_uri,
                delegate (PageResult result) { Loaded(navigation, result); });
        }

        private void Loaded(int navigation, PageResult result)
        {
            if (navigation != m_navigation || IsDisposed)
            {
                return;
            }
            m_uri = result.Uri;
            SuspendLayout();
            if (result.Error != null)
            {
                Show(result.Uri + ": " + result.Error.Message);
            }
            else if (!result.IsHtml)
            {
                Show(result.Text);
            }
            else
            {
                Show(PageFetcher.GetPageText(result.Document));
                foreach (HtmlNode link in result.Document.DocumentNode.Descendants("a").Where(a => a.Attributes["href"] != null))
                {
                    AddLink(link, result.Uri);
                }
                foreach (HtmlNode form in result.Document.DocumentNode.Descendants("form"))
                {
                    AddForm(form, result.Uri);
                }
            }
            ResumeLayout();
            DocumentComplete?.Invoke(this, new DWebBrowserEvents2_DocumentCompleteEvent());
        }

        /// <summary>Clears the view and shows text (the first 20000 characters).</summary>
        private void Show(string text)
        {
            while (Controls.Count > 0)
            {
                Controls[0].Dispose();
            }
            text = text ?? string.Empty;
            Controls.Add(new Label
            {
                AutoSize = true,
                MaximumSize = new System.Drawing.Size(Math.Max(200, ClientSize.Width - 30), 0),
                Text = text.Length > 20000 ? text.Substring(0, 20000) : text
            });
        }

        private void AddLink(HtmlNode node, Uri baseUri)
        {
            Uri target = PageFetcher.Resolve(baseUri, PageFetcher.GetAttribute(node, "href"));
            if (target == null)
            {
                return;
            }
            string text = PageFetcher.GetText(node);
            LinkLabel link = new LinkLabel { AutoSize = true, Text = text.Length > 0 ? text : target.AbsoluteUri };
            bool newWindow = string.Equals(PageFetcher.GetAttribute(node, "target"), "_blank", StringComparison.OrdinalIgnoreCase);
            link.LinkClicked += delegate
            {
                DWebBrowserEvents2_NewWindow3Event e = new DWebBrowserEvents2_NewWindow3Event(false, target.AbsoluteUri);
                if (newWindow)
                {
                    NewWindow3?.Invoke(this, e);
                }
                // A new window is not possible here: unless cancelled, it opens in this control.
                if (!e.cancel)
                {
                    Go(target, null, null);
                }
            };
            Controls.Add(link);
        }

        private void AddForm(HtmlNode form, Uri baseUri)
        {
            GroupBox box = new GroupBox { AutoSize = true, Text = PageFetcher.GetAttribute(form, "name") ?? "Form" };
            TableLayoutPanel table = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Dock = DockStyle.Fill };
            List<FormField> fields = PageFetcher.GetFormFields(form, null);
            Dictionary<FormField, TextBox> boxes = new Dictionary<FormField, TextBox>();
            foreach (FormField field in fields.Where(f => f.Editable))
            {
                table.Controls.Add(new Label { AutoSize = true, Text = field.Name, Anchor = AnchorStyles.Left });
                boxes[field] = new TextBox { Width = 250, Text = field.Value };
                table.Controls.Add(boxes[field]);
            }
            HtmlNode submitter = PageFetcher.FormControls(form).FirstOrDefault(n => n.Name != "select" && n.Name != "textarea"
                && (PageFetcher.GetAttribute(n, "type") ?? (n.Name == "button" ? "submit" : "text")).ToLowerInvariant() == "submit");
            Button submit = new Button { AutoSize = true, Text = submitter == null ? "Submit" : (PageFetcher.GetAttribute(submitter, "value") ?? PageFetcher.GetText(submitter)) };
            submit.Click += delegate
            {
                foreach (KeyValuePair<FormField, TextBox> pair in boxes)
                {
                    pair.Key.Value = pair.Value.Text;
                }
                List<FormField> sent = new List<FormField>(fields);
                string name = submitter == null ? null : PageFetcher.GetAttribute(submitter, "name");
                if (!string.IsNullOrEmpty(name))
                {
                    sent.Add(new FormField { Name = name, Value = PageFetcher.GetAttribute(submitter, "value") ?? string.Empty });
                }
                byte[] postData;
                Uri target = PageFetcher.GetFormTarget(form, baseUri, sent, out postData);
                Go(target, postData, postData == null ? null : FormHeaders);
            };
            table.Controls.Add(submit);
            box.Controls.Add(table);
            Controls.Add(box);
        }
    }
}
