// Stand-in for the csExWB browser control (an ActiveX renderer, not available): fetches and parses pages, no JavaScript.
// Links are followed, forms posted, and a response that is not HTML is saved as a file download.
// Events are raised after the call that caused them has returned, on the UI thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using HtmlAgilityPack;
using IfacesEnumsStructsClasses;

namespace csExWB
{
    public class DocumentCompleteEventArgs : EventArgs
    {
        public string url;
        public bool istoplevel;

        public DocumentCompleteEventArgs(string url, bool istoplevel)
        {
            this.url = url;
            this.istoplevel = istoplevel;
        }
    }

    /// <summary>Download start: the handler sets where the file goes.</summary>
    public class FileDownloadExEventArgs : EventArgs
    {
        public string m_Filename;
        public string m_PathToSave;
        public bool m_SendProgressEvents;
    }

    public class FileDownloadExProgressEventArgs : EventArgs
    {
    }

    public class FileDownloadExEndEventArgs : EventArgs
    {
        public string m_SavedFileNamePath;
    }

    public class FileDownloadExErrorEventArgs : EventArgs
    {
        public string m_URL;
    }

    public class cEXWB : Control
    {
        private readonly CookieContainer m_cookies = new CookieContainer();
        private readonly SynchronizationContext m_context;
        private int m_navigation;
        private HtmlAgilityPack.HtmlDocument m_document;
        private Uri m_documentUri;

        public cEXWB()
        {
            m_context = SynchronizationContext.Current;
            ReadyState = tagREADYSTATE.READYSTATE_UNINITIALIZED;
        }

        public event EventHandler<DocumentCompleteEventArgs> DocumentComplete;
        public event EventHandler<FileDownloadExEventArgs> FileDownloadExStart;
        public event EventHandler<FileDownloadExProgressEventArgs> FileDownloadExProgress;
        public event EventHandler<FileDownloadExEndEventArgs> FileDownloadExEnd;

        /// <summary>Raised when a page or a file cannot be fetched or saved.</summary>
        public event EventHandler<FileDownloadExErrorEventArgs> FileDownloadExError;

        #region Designer properties (inert)
        public bool Border3DEnabled { get; set; }
        public string DocumentSource { get; set; }
        public string DocumentTitle { get; set; }
        public bool DownloadActiveX { get; set; }
        public bool DownloadFrames { get; set; }
        public bool DownloadImages { get; set; }
        public bool DownloadJava { get; set; }
        public bool DownloadScripts { get; set; }
        public bool DownloadSounds { get; set; }
        public bool DownloadVideo { get; set; }
        public string FileDownloadDirectory { get; set; }
        public string LocationUrl { get; set; }
        public object ObjectForScripting { get; set; }
        public bool OffLine { get; set; }
        public bool RegisterAsBrowser { get; set; }
        public bool RegisterAsDropTarget { get; set; }
        public bool RegisterForInternalDragDrop { get; set; }
        public bool ScrollBarsEnabled { get; set; }
        public bool SendSourceOnDocumentCompleteWBEx { get; set; }
        public bool Silent { get; set; }
        public TextSizeWB TextSize { get; set; }
        public bool UseInternalDownloadManager { get; set; }
        public int WBDOCDOWNLOADCTLFLAG { get; set; }
        public DOCHOSTUIDBLCLK WBDOCHOSTUIDBLCLK { get; set; }
        public int WBDOCHOSTUIFLAG { get; set; }
        #endregion

        /// <summary>LOADING while a fetch is under way, COMPLETE once it has ended.</summary>
        public tagREADYSTATE ReadyState { get; private set; }

        /// <summary>Starts loading url; a later navigation supersedes one still loading.</summary>
        public void Navigate(string url)
        {
            Go(PageFetcher.MakeUri(url), null);
        }

        /// <summary>The last loaded page, or null before any page has loaded.</summary>
        public IHTMLDocument2 GetActiveDocument()
        {
            return m_document == null ? null : new Page(this, m_document, m_documentUri);
        }

        /// <summary>Clicks the first link whose text is linkText; false when there is none.</summary>
        public bool AutomationTask_PerformClickLink(string linkText)
        {
            IHTMLElement link = m_document == null ? null
                : GetActiveDocument().links.Cast<IHTMLElement>().FirstOrDefault(l => l.innerText == linkText);
            if (link == null)
            {
                return false;
            }
            link.click();
            return true;
        }

        /// <summary>Sets the value of the form field with this name (or id); false when there is none.</summary>
        public bool AutomationTask_PerformEnterData(string fieldName, string value)
        {
            HtmlNode field = m_document == null ? null : PageFetcher.FormControls(m_document.DocumentNode)
                .FirstOrDefault(n => PageFetcher.GetAttribute(n, "name") == fieldName || PageFetcher.GetAttribute(n, "id") == fieldName);
            if (field == null)
            {
                return false;
            }
            if (field.Name == "textarea")
            {
                field.InnerHtml = HtmlEntity.Entitize(value ?? string.Empty, true, true);
            }
            else if (field.Name == "select")
            {
                foreach (HtmlNode option in field.Descendants("option"))
                {
                    option.Attributes.Remove("selected");
                    if ((PageFetcher.GetAttribute(option, "value") ?? PageFetcher.GetText(option)) == value)
                    {
                        option.SetAttributeValue("selected", "selected");
                    }
                }
            }
            else
            {
                field.SetAttributeValue("value", HtmlEntity.Entitize(value ?? string.Empty, true, true));
            }
            return true;
        }

        /// <summary>Submits the form with this name (or id; empty for the first form); false when there is none.</summary>
        public bool AutomationTask_PerformSubmitForm(string formName)
        {
            HtmlNode form = m_document == null ? null : PageFetcher.FindForm(m_document, formName);
            if (form == null)
            {
                return false;
            }
            Submit(form, null, m_documentUri);
            return true;
        }

        internal void Submit(HtmlNode form, HtmlNode submitter, Uri baseUri)
        {
            byte[] postData;
            Uri target = PageFetcher.GetFormTarget(form, baseUri, PageFetcher.GetFormFields(form, submitter), out postData);
            Go(target, postData);
        }

        internal void Go(Uri uri, byte[] postData)
        {
            int navigation = ++m_navigation;
            ReadyState = tagREADYSTATE.READYSTATE_LOADING;
            PageFetcher.FetchAsync(this, m_context ?? SynchronizationContext.Current, uri, postData, null, m_cookies, m_documentUri,
                delegate (PageResult result) { Loaded(navigation, result); });
        }

        private void Loaded(int navigation, PageResult result)
        {
            if (navigation != m_navigation || IsDisposed)
            {
                return;
            }
            // The ready state goes straight from LOADING to COMPLETE in this stub, while the
            // Internet Explorer control it imitates also passes through INTERACTIVE as a page is
            // parsed.
            ReadyState = tagREADYSTATE.READYSTATE_COMPLETE;
            if (result.Error != null)
            {
                OnError(result.Uri);
            }
            else if (result.IsHtml)
            {
                m_document = result.Document;
                m_documentUri = result.Uri;
                LocationUrl = result.Uri.AbsoluteUri;
                HtmlNode title = m_document.DocumentNode.Descendants("title").FirstOrDefault();
                DocumentTitle = title == null ? string.Empty : PageFetcher.GetText(title);
                // The top-level flag is always true here because frames are never fetched, whereas
                // the Internet Explorer control also raises DocumentComplete for each frame with
                // the flag false.
                DocumentComplete?.Invoke(this, new DocumentCompleteEventArgs(LocationUrl, true));
            }
            else
            {
                FileDownloadExEventArgs start = new FileDownloadExEventArgs { m_Filename = result.FileName };
                FileDownloadExStart?.Invoke(this, start);
                string path = string.IsNullOrEmpty(start.m_PathToSave) ? Path.Combine(Path.GetTempPath(), result.FileName) : start.m_PathToSave;
                try
                {
                    File.WriteAllBytes(path, result.Body);
                }
                catch (Exception)
                {
                    OnError(result.Uri);
                    return;
                }
                if (start.m_SendProgressEvents)
                {
                    // Progress is raised at most once, after the whole file is written, and
                    // carries no figures, unlike the real download manager, which reports progress
                    // repeatedly with byte counts as data arrives.
                    FileDownloadExProgress?.Invoke(this, new FileDownloadExProgressEventArgs());
                }
                FileDownloadExEnd?.Invoke(this, new FileDownloadExEndEventArgs { m_SavedFileNamePath = path });
            }
        }

        private void OnError(Uri uri)
        {
            FileDownloadExError?.Invoke(this, new FileDownloadExErrorEventArgs { m_URL = uri.AbsoluteUri });
        }

        private sealed class Page : IHTMLDocument2
        {
            private readonly cEXWB m_owner;
            private readonly HtmlAgilityPack.HtmlDocument m_document;
            private readonly Uri m_uri;

            public Page(cEXWB owner, HtmlAgilityPack.HtmlDocument document, Uri uri)
            {
                m_owner = owner;
                m_document = document;
                m_uri = uri;
            }

            public IHTMLElementCollection anchors
            {
                get { return Select(n => n.Name == "a" && n.Attributes["name"] != null); }
            }

            public IHTMLElementCollection links
            {
                get { return Select(n => (n.Name == "a" || n.Name == "area") && n.Attributes["href"] != null); }
            }

            public IHTMLElementCollection all
            {
                get { return Select(n => n.NodeType == HtmlNodeType.Element); }
            }

            private IHTMLElementCollection Select(Func<HtmlNode, bool> filter)
            {
                return new Elements(m_document.DocumentNode.Descendants().Where(filter)
                    .Select(n => (IHTMLElement)new Element(m_owner, n, m_uri)).ToList());
            }
        }

        /// <summary>
        /// This collection offers only enumeration, over a list fixed when it is built, while
        /// MSHTML element collections also give length and item and follow later changes to the
        /// page.
        /// </summary>
        private sealed class Elements : IHTMLElementCollection
        {
            private readonly List<IHTMLElement> m_items;

            public Elements(List<IHTMLElement> items)
            {
                m_items = items;
            }

            public IEnumerator GetEnumerator()
            {
                return m_items.GetEnumerator();
            }
        }

        private sealed class Element : IHTMLElement
        {
            private readonly cEXWB m_owner;
            private readonly HtmlNode m_node;
            private readonly Uri m_uri;

            public Element(cEXWB owner, HtmlNode node, Uri uri)
            {
                m_owner = owner;
                m_node = node;
                m_uri = uri;
            }

            public string tagName
            {
                get { return m_node.Name.ToUpperInvariant(); }
            }

            public string innerText
            {
                get { return PageFetcher.GetText(m_node); }
            }

            public string innerHTML
            {
                get { return m_node.InnerHtml; }
            }

            /// <summary>
            /// lFlags is ignored in this stub, whereas in MSHTML it chooses case sensitivity and
            /// how the value is returned.
            /// </summary>
            public object getAttribute(string strAttributeName, int lFlags)
            {
                return PageFetcher.GetAttribute(m_node, strAttributeName);
            }

            /// <summary>
            /// Only links and submit or image buttons inside a form do anything here, while a
            /// browser click also runs onclick handlers and toggles check boxes and radio buttons.
            /// </summary>
            public void click()
            {
                string type = (PageFetcher.GetAttribute(m_node, "type") ?? (m_node.Name == "button" ? "submit" : string.Empty)).ToLowerInvariant();
                HtmlNode form = m_node.Ancestors("form").FirstOrDefault();
                if (m_node.Name == "a" || m_node.Name == "area")
                {
                    Uri target = PageFetcher.Resolve(m_uri, PageFetcher.GetAttribute(m_node, "href"));
                    if (target != null)
                    {
                        m_owner.Go(target, null);
                    }
                }
                else if ((m_node.Name == "input" || m_node.Name == "button") && (type == "submit" || type == "image") && form != null)
                {
                    m_owner.Submit(form, m_node, m_uri);
                }
            }
        }
    }
}
