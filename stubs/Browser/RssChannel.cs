// Stand-in for the Raccoom.Xml RSS library (not available): only the channel's items and the
// item members that the plug-in reads.
using System;
using System.Collections.Generic;

namespace Raccoom.Xml
{
    public class RssChannel
    {
        private readonly List<RssItem> m_items = new List<RssItem>();

        public List<RssItem> Items
        {
            get { return m_items; }
        }
    }

    public class RssItem
    {
        public DateTime PubDate { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public string Category { get; private set; }
        public string Link { get; private set; }
    }
}
