/*
 * Represents one subsystem as a list-view row that owns its topic rows, with the name in the first
 * column and a summary of its topics' levels in the second. Setting level pushes the value into
 * every topic and then rebuilds the summary. sort_topics orders the list by name, ignoring case.
 * xml joins each topic's Topic element, optionally wrapped in the PELMEDEXTraceTopics root.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace PELMEDEX.TraceConfig
{
    /// <summary>
    /// Defines a class that represents a tracing subsystem and its topics.
    /// </summary>
    class SubsystemItem : ListViewItem
    {
        private string m_name = String.Empty;

        public List<TopicItem> Topics;

        public SubsystemItem(string name, System.Drawing.Font font)
        {
            m_name = name;
            Text = ToString();
            Topics = new List<TopicItem>();
            Font = font;

            // Needs for our hacked column display.
            this.SubItems.Add(String.Empty);

        }
        
        public string name
        {
            set
            {
                m_name = value;
                Text = ToString();
            }
            get
            {
                return m_name;
            }
        }

        /// <summary>
        /// Write-only. Each topic's own setter refreshes that topic's column, and then the
        /// subsystem summary is rebuilt from the new values.
        /// </summary>
        public int level
        {
            set
            {
                foreach (TopicItem topic in this.Topics)
                {
                    topic.level = value;
                }

                update_level_string();
            }
        }

        public string xml()
        {
            return xml(true);
        }
        /// <summary>
        /// Emits one Topic element per topic; with includeHeaderElement false the caller supplies
        /// the root element, so several subsystems can share one document.
        /// </summary>
        public string xml(bool includeHeaderElement)
        {
            StringBuilder sb = new StringBuilder();
            if (includeHeaderElement)
            {
                sb.Append("<PELMEDEXTraceTopics>\n");
            }

            foreach (TopicItem topic in this.Topics)
            {
                sb.Append(topic.topic_element);
            }

            if (includeHeaderElement)
            {
                sb.AppendLine("</PELMEDEXTraceTopics>");
            } 

            return sb.ToString();
        }

        /// <summary>
        /// Returns the traceable subsystem name of this instance.
        /// </summary>
        /// <returns>The traceable subsystem name of this instance, as a String</returns>
        public override string ToString()
        {
            return m_name;
        }
        public void sort_topics()
        {
            Topics.Sort(new TopicSortComparer());
        }
        /// <summary>
        /// Writes the second column: the shared level when all non-null topics agree, otherwise the
        /// range. For example, topics at 20, 60 and 40 give "20 to 60", and topics all at 40 give
        /// "40". With no topics the column stays empty, and any exception leaves it as far as it
        /// got.
        /// </summary>
        public void update_level_string()
        {
            String levelString = null;
            try
            {
                // Cleared first so that an empty topic list shows nothing rather than a stale
                // summary.
                this.SubItems[1].Text = String.Empty;
                
                int numTopics = Topics.Count;

                if (numTopics > 0)
                {
                    int lowestTopicLevel = int.MaxValue;
                    int highestTopicLevel = int.MinValue;
                    foreach (TopicItem topic in this.Topics)
                    {
                        if (topic != null)
                        {
                            lowestTopicLevel = Math.Min(lowestTopicLevel, topic.level);
                            highestTopicLevel = Math.Max(highestTopicLevel, topic.level);
                        }
                    }

                    if (lowestTopicLevel != highestTopicLevel)
                    {
                        levelString = String.Format("{0:d} to {1:d}", lowestTopicLevel, highestTopicLevel);
                    }
                    else
                    {
                        levelString = lowestTopicLevel.ToString();
                    }

                    SubItems[1].Text = levelString;
                }
            }
            catch (Exception) { }
        }

    }
}
