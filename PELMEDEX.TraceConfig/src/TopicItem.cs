/*
 * Models one trace topic as an indented list-view row whose second column shows its level with a
 * severity label, and writes it back out as a Topic XML element. Attributes of the source node
 * other than subsystem, name, level and initialLevel are kept in a dictionary so they are written
 * back with the element. Those four values come from the constructor arguments instead.
 * TopicSortComparer orders topics by name ignoring case, which is what SubsystemItem.sort_topics
 * uses.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Collections.Generic;
using System.Security;

namespace PELMEDEX.TraceConfig
{
    class TopicItem : ListViewItem
    {
        private string m_subsystem;
        private string m_name;
        private int m_level;
        private int m_initialLevel;
        private Dictionary<string, string> m_extraAttributes;

        public TopicItem(string subsystem, string name, int level, int initialLevel, XmlNode xmlNode)
        {
            m_subsystem = subsystem;
            m_name = name;
            m_level = level;
            m_initialLevel = initialLevel;
            Text = ToString();
            // Indented one level so that topics appear nested under their subsystem row.
            IndentCount = 1;

            // Needs for our hacked column display.
            SubItems.Add(levelString);
            try
            {
                // Created before xmlNode is touched, so if the node is null or reading fails,
                // topic_element still finds a dictionary, only empty or partly filled.
                m_extraAttributes = new Dictionary<string, string>();
                int numAttrs = xmlNode.Attributes.Count;
                for (int i = 0; i < numAttrs; i++)
                {
                    string attrName = xmlNode.Attributes[i].Name;
                    string attrValue = xmlNode.Attributes[i].Value;

                    if ( attrName != "subsystem" && attrName != "name" && attrName != "level" && attrName != "initialLevel")
                    {
                        m_extraAttributes.Add(attrName, attrValue);
                    }


                }
            }
            catch (Exception) { }

        }

        public string subsystem
        {
            set { m_subsystem = value; }
            get { return m_subsystem; }
        }
        public string name
        {
            set
            {
                m_name = value;
                Text = ToString();
            }
            get { return m_name; }
        }
        public int level
        {
            set
            {
                m_level = value;
                this.SubItems[1].Text = levelString;
            }
            get { return m_level; }
        }
        public int initialLevel
        {
            set { m_initialLevel = value; }
            get { return m_initialLevel; }
        }

        /// <summary>
        /// Bands are checked from the lowest upper bound upward and the first match wins. For
        /// example, 35 passes 10 and 20 and stops at 40, giving "35  [Warning]". Any level above 99
        /// shows All, and anything at or below 10, negatives included, shows Critical Error.
        /// </summary>
        public string levelString
        {
            get
            {
                string description = null;

                if (level <= 10)
                {
                    description = "Critical Error";
                }
                else if (level <= 20)
                {
                    description = "Error";
                }
                else if (level <= 40)
                {
                    description = "Warning";
                }
                else if (level <= 60)
                {
                    description = "Status";
                }
                else if (level <= 80)
                {
                    description = "Notes";
                }
                else if (level <= 90)
                {
                    description = "Verbose Notes";
                }
                else if (level <= 99)
                {
                    description = "Ultra-verbose";
                }
                else
                {
                    description = "All";
                }

                return String.Format("{0}  [{1}]", level, description);
            }
        }
        /// <summary>
        /// This topic's Topic element on a line of its own, with its text values XML-escaped. Both
        /// xml and SubsystemItem.xml write it.
        /// </summary>
        internal string topic_element
        {
            get
            {
                // Subsystem, name and extra-attribute values go through SecurityElement.Escape so
                // quotes, ampersands and angle brackets stay valid inside the double-quoted
                // attributes; the level numbers need no escaping.
                StringBuilder sb = new StringBuilder(" <Topic ");
                sb.Append(String.Format("subsystem=\"{0}\"", SecurityElement.Escape(subsystem)));
                sb.Append(String.Format(" name=\"{0}\"", SecurityElement.Escape(name)));
                sb.Append(String.Format(" level=\"{0}\"", level));
                sb.Append(String.Format(" initialLevel=\"{0}\"", initialLevel));

                foreach (KeyValuePair<string, string> kvp in m_extraAttributes)
                {
                    sb.Append(String.Format(" {0}=\"{1}\"", kvp.Key, SecurityElement.Escape(kvp.Value)));
                }

                // AppendLine ends each element with a newline, so topics joined by
                // SubsystemItem.xml each sit on their own line.
                sb.AppendLine("/>");

                return sb.ToString();
            }
        }
        /// <summary>
        /// A complete single-topic document.
        /// </summary>
        public string xml
        {
            get
            {
                StringBuilder sb = new StringBuilder("<PELMEDEXTraceTopics>\n");
                sb.Append(topic_element);

                sb.AppendLine("</PELMEDEXTraceTopics>");

                return sb.ToString();
            }
        }
        public Dictionary<string, string> extra_attributes
        {
            get
            {
                return m_extraAttributes;
            }
        }

        public override string ToString()
        {
            return name;
        }


    }

    class TopicSortComparer : System.Collections.Generic.IComparer<TopicItem>
    {
        public int Compare(TopicItem x, TopicItem y)
        {
            // Passing true makes the comparison case-insensitive, so "alpha" sorts before "Beta".
            return System.String.Compare(x.name, y.name, true);
        }
    }


}
