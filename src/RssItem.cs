/*
 * Defines two entry types built on AbRssItem, which receives the name: RssItem also carries text
 * plus a database name and a field name, while RssNode adds nothing of its own.
 */
namespace QualaTra.ValmeDex
{
    public class RssItem : AbRssItem
    {
        string m_text;
        string m_dbName;
        string m_fieldName;

        public RssItem(string name, string text)
            : base(name)
        {
            m_text = text;
            // Both names start empty rather than null until a caller sets them.
            m_dbName = string.Empty;
            m_fieldName = string.Empty;
        }

        public string Text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public string DbName
        {
            get { return m_dbName; }
            set { m_dbName = value; }
        }

        public string FieldName
        {
            get { return m_fieldName; }
            set { m_fieldName = value; }
        }
    }

    public class RssNode : AbRssItem
    {

        public RssNode(string name) : base(name) { }
    }
}
