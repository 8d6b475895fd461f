// Stand-in for the Raccoom.Xml RSS library (not available): reads the items of an RSS 2.0 channel with System.Xml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Raccoom.Xml
{
    public class RssChannel
    {
        private static readonly string[] Zones = { "GMT", "+0000", "UT", "+0000", "Z", "+0000", "EST", "-0500", "EDT", "-0400",
            "CST", "-0600", "CDT", "-0500", "MST", "-0700", "MDT", "-0600", "PST", "-0800", "PDT", "-0700" };

        private readonly List<RssItem> m_items = new List<RssItem>();

        /// <summary>Loads the feed at uri (http or file) and reads its /rss/channel/item elements.</summary>
        public RssChannel(Uri uri)
        {
            XmlDocument document = new XmlDocument();
            document.Load(uri.AbsoluteUri);
            foreach (XmlElement item in document.SelectNodes("/rss/channel/item"))
            {
                m_items.Add(new RssItem(ParseDate(Child(item, "pubDate")), Child(item, "title"), Child(item, "description"),
                    Child(item, "category"), Child(item, "link")));
            }
        }

        public List<RssItem> Items
        {
            get { return m_items; }
        }

        private static string Child(XmlElement item, string name)
        {
            XmlElement child = item[name];
            return child == null ? null : child.InnerText;
        }

        /// <summary>An RFC 822 date in UTC; DateTime.MinValue when missing or unreadable.</summary>
        private static DateTime ParseDate(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return DateTime.MinValue;
            }
            string date = text.Trim();
            for (int i = 0; i < Zones.Length; i += 2)
            {
                if (date.EndsWith(" " + Zones[i], StringComparison.Ordinal))
                {
                    date = date.Substring(0, date.Length - Zones[i].Length) + Zones[i + 1];
                    break;
                }
            }
            DateTimeOffset parsed;
            return DateTimeOffset.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out parsed)
                ? parsed.UtcDateTime : DateTime.MinValue;
        }
    }

    public class RssItem
    {
        public RssItem(DateTime pubDate, string title, string description, string category, string link)
        {
            PubDate = pubDate;
            Title = title;
            Description = description;
            Category = category;
            Link = link;
        }

        public DateTime PubDate { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public string Category { get; private set; }
        public string Link { get; private set; }
    }
}
