/*
 * Turns a log window's state into a small XML document and back: the open logs, the timestamp of
 * the first visible message, the named and ad hoc filters, and the user bookmarks. capture copies
 * that state out of a LogWindow, to_xml writes it as text, and from_xml or the string constructor
 * reads it back into the same fields. Each of the three load paths calls clear first, so no
 * earlier state carries over. The uuid and name lists are kept in step by index, and to_xml
 * depends on that pairing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace PELMEDEX.LogViewer
{
    // Data from the Log window that we may want to snapshot and reinstate
    internal class LogWindowSnapshot
    {
        //  XML for serialization/deserialization
        private const string XML_ROOT_ELEMENT = "pelmedex-log-window-snapshot";
        private const string XML_FIRST_VISIBLE = "first-visible";
        private const string XML_TIMESTAMP = "timestamp";
        private const string XML_BOOKMARKS = "bookmarks";
        private const string XML_BOOKMARK = "bookmark";
        private const string XML_FILTER_NAMED = "filter-named";
        private const string XML_FILTER_ADHOC = "filter-adhoc";
        private const string XML_LOGS = "logs";
        private const string XML_LOG = "log";

        /// <summary>
        /// Null when absent, so to_xml omits the first-visible element; an empty value is treated
        /// the same way.
        /// </summary>
        private string m_timestampFirstVisible;
        /// <summary>
        /// Holds an XML fragment, not plain text: to_xml appends it unescaped and from_xml reads it
        /// back with InnerXml.
        /// </summary>
        private string m_filterNamed;
        private string m_filterAdhoc;
        /// <summary>
        /// Null means no bookmarks element is written; an empty cabinet still writes an empty
        /// bookmarks element.
        /// </summary>
        private BookmarkCabinet m_bookmarks;
        /// <summary>
        /// Parallel to m_logUuids: entry i of each list describes the same log.
        /// </summary>
        private List<string> m_logNames = new List<string>();
        private List<string> m_logUuids = new List<string>();

        public LogWindowSnapshot()
        {
        }

        /// <summary>
        /// Throws if the text is not well-formed XML or its root is not the snapshot element.
        /// </summary>
        public LogWindowSnapshot(string xml)
        {
            from_xml(xml);
        }

        public string to_xml()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append(String.Format("<{0}>\r\n", XML_ROOT_ELEMENT));

            //  logs
            if (m_logNames.Count > 0)
            {
                builder.Append(String.Format("  <{0}>\r\n", XML_LOGS));
                // Loops over the name count and indexes the uuid list by the same i, so m_logUuids
                // needs at least as many entries as m_logNames; with two names and one uuid, i = 1
                // throws.
                for (int i = 0; i < m_logNames.Count; ++i)
                {
                    builder.Append(String.Format("    <{0} uuid=\"{1}\">{2}</{0}>\r\n", XML_LOG, Helpers.escape_xml_text(m_logUuids[i]), Helpers.escape_xml_text(m_logNames[i])));
                }
                builder.Append(String.Format("  </{0}>\r\n", XML_LOGS));
            }

            // first visible message
            if (!String.IsNullOrEmpty(m_timestampFirstVisible))
            {
                builder.Append(String.Format("  <{0}>\r\n", XML_FIRST_VISIBLE));
                // The timestamp is written without escaping, because it comes from
                // Helpers.timestamp_as_string or the property setter.
                builder.Append(String.Format("    <{0}>{1}</{0}>\r\n", XML_TIMESTAMP, m_timestampFirstVisible));
                builder.Append(String.Format("  </{0}>\r\n", XML_FIRST_VISIBLE));
            }

            // named/stored filter
            if (!String.IsNullOrEmpty(m_filterNamed))
            {
                builder.Append(String.Format("  <{0}>\r\n", XML_FILTER_NAMED));
                // The filter is inserted as raw markup, so it must already be valid XML for the
                // document to load again.
                builder.Append(m_filterNamed);
                builder.Append("\r\n");
                builder.Append(String.Format("  </{0}>\r\n", XML_FILTER_NAMED));
            }

            // ad hoc filter
            if (!String.IsNullOrEmpty(m_filterAdhoc))
            {
                builder.Append(String.Format("  <{0}>\r\n", XML_FILTER_ADHOC));
                builder.Append(m_filterAdhoc);
                builder.Append("\r\n");
                builder.Append(String.Format("  </{0}>\r\n", XML_FILTER_ADHOC));
            }

            // user bookmarks
            if ( m_bookmarks != null )
            {
                builder.Append(String.Format("  <{0}>\r\n", XML_BOOKMARKS));
                foreach (PersistedBookmark bk in m_bookmarks)
                {
                    // Placeholders {3} and {2} are out of order on purpose: {2} is the escaped
                    // message text and {3} is the time attribute.
                    builder.Append(String.Format("    <{0} id=\"{1}\" time=\"{3}\">{2}</{0}>\r\n",
                        XML_BOOKMARK,
                        bk.log_source_id(),
                        Helpers.escape_xml_text(bk.message()),
                        Helpers.timestamp_as_string(bk.timestamp(), 0, true)));
                }
                builder.Append(String.Format("  </{0}>\r\n", XML_BOOKMARKS));
            }

            builder.Append(String.Format("</{0}>\r\n", XML_ROOT_ELEMENT));

            return builder.ToString();
        }

        public void from_xml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // A null resolver stops LoadXml from fetching any external resources the document
            // refers to.
            doc.XmlResolver = null;
            doc.LoadXml(xml);

            // This check runs before clear, so a document that fails to parse or has the wrong
            // root leaves the current contents untouched.
            if (doc.DocumentElement == null || doc.DocumentElement.Name != XML_ROOT_ELEMENT )
            {
                throw new Exception("Not a snapshot document");
            }

            clear();

            // logs
            XmlNodeList logNodes = doc.DocumentElement.SelectNodes(String.Format("{0}/{1}", XML_LOGS, XML_LOG));
            if (logNodes != null)
            {
                foreach (XmlNode node in logNodes)
                {
                    if (node != null)
                    {
                        // A log without a uuid attribute still gets an empty-string entry, which
                        // keeps the two lists the same length.
                        string uuidStr = String.Empty;
                        if (node.Attributes["uuid"] != null)
                        {
                            uuidStr = node.Attributes["uuid"].Value;
                        }
                        var name = node.InnerText.Trim();

                        m_logUuids.Add(uuidStr);
                        m_logNames.Add(name);
                    }
                }
            }

            XmlNode timestampNode = doc.DocumentElement.SelectSingleNode(String.Format("{0}/{1}", XML_FIRST_VISIBLE, XML_TIMESTAMP));
            if (timestampNode != null)
            {
                m_timestampFirstVisible = timestampNode.InnerText.Trim();
            }

            XmlNode filterNode = doc.DocumentElement.SelectSingleNode(XML_FILTER_NAMED);
            if (filterNode != null)
            {
                // InnerXml rather than InnerText brings back the nested filter markup exactly as
                // to_xml inserted it.
                m_filterNamed = filterNode.InnerXml.Trim();
            }

            filterNode = doc.DocumentElement.SelectSingleNode(XML_FILTER_ADHOC);
            if (filterNode != null)
            {
                m_filterAdhoc = filterNode.InnerXml.Trim();
            }

            XmlNode bookmarkNode = doc.DocumentElement.SelectSingleNode(XML_BOOKMARKS);
            if (bookmarkNode != null)
            {
                m_bookmarks = new BookmarkCabinet();

                // Walks every child node of the bookmarks element. Any failure inside one
                // iteration drops only that bookmark.
                foreach (XmlNode node in bookmarkNode)
                {
                    try
                    {
                        var bk = new PersistedBookmark();
                        bk.set_message(node.InnerText.Trim());

                        XmlAttribute sourceAttr = node.Attributes["id"];
                        if (sourceAttr != null)
                        {
                            // Convert.ToByte limits ids to 0–255: "7" becomes 7, while "300"
                            // throws OverflowException and that bookmark is skipped.
                            bk.set_log_source_id((ushort)Convert.ToByte(sourceAttr.Value));
                        }

                        XmlAttribute timestampAttr = node.Attributes["time"];

                        // A bookmark is kept only if it has a time attribute; without one it is
                        // silently left out.
                        if (timestampAttr != null)
                        {
                            MessageTimestamp tm = new MessageTimestamp();
                            Helpers.string_as_timestamp(timestampAttr.Value, 0, ref tm);
                            bk.set_timestamp(tm);

                            m_bookmarks.Add(bk);
                        }
                    }
                    catch (Exception)
                    {
                        // ignore -- just one bookmark dropped
                    }
                }
            }
        }

        /// <summary>
        /// Resets everything to the empty state, where to_xml writes only the root element.
        /// </summary>
        public void clear()
        {
            m_logNames.Clear();
            m_logUuids.Clear();
            m_timestampFirstVisible = null;
            m_filterNamed = null;
            m_filterAdhoc = null;
            m_bookmarks = null;
        }

        /// <summary>
        /// Uuids and file names are copied from two separate window collections, so to_xml works
        /// only if both have the same count. Any exception is swallowed after clear has run, which
        /// can leave a partly filled snapshot.
        /// </summary>
        public void capture(LogWindow logWindow)
        {
            try
            {
                clear();

                foreach (string uuid in logWindow.m_LogInternalUuids)
                {
                    m_logUuids.Add(uuid);
                }

                foreach (FileWithData file in logWindow.m_strFileNamesWithData)
                {
                    m_logNames.Add(file.filename);
                }

                if (logWindow.m_firstVisibleMsg != null)
                {
                    m_timestampFirstVisible = Helpers.timestamp_as_string(logWindow.m_firstVisibleMsg.timestamp(), 0, true);
                }

                m_filterNamed = logWindow.m_filterStringStack1.CurrentNamedXml;
                m_filterAdhoc = logWindow.m_filterStringStack1.CurrentAdHocXml;

                m_bookmarks = new BookmarkCabinet();
                foreach (PersistedBookmark bk in logWindow.m_userBookmarks)
                {
                    // Each bookmark is cloned, so later edits in the window do not change the
                    // snapshot.
                    m_bookmarks.Add(bk.clone());
                }
            }
            catch (Exception)
            {
                // ignore
            }
        }

        /// <summary>
        /// The setters store empty strings as null, so "set but empty" and "absent" look the same
        /// to to_xml.
        /// </summary>
        public string first_visible_timestamp { get { return m_timestampFirstVisible; } set { m_timestampFirstVisible = (String.IsNullOrEmpty(value) ? null : value); } }
        public string filter_named { get { return m_filterNamed; } set { m_filterNamed = (String.IsNullOrEmpty(value) ? null : value); } }
        public string filter_adhoc { get { return m_filterAdhoc; } set { m_filterAdhoc = (String.IsNullOrEmpty(value) ? null : value); } }

        /// <summary>
        /// These return the live lists. Callers that add to one list must add to the other as well
        /// to keep the index pairing.
        /// </summary>
        public List<string> uuids { get { return m_logUuids; } }
        public List<string> filenames { get { return m_logNames; } }
        public BookmarkCabinet bookmarks { get { return m_bookmarks; } set { m_bookmarks = value; } }
    }
}
