/*
 * Plain holder for a topic's subsystem name, topic name and hash; both constructors put empty
 * strings in place of missing names, so neither name starts out null.
 */
using System;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
    public class Topic
    {
        public Topic()
        {
            Subsystem = String.Empty;
            TopicName = String.Empty;
        }

        public Topic(string subsystem, string topicName, uint hash)
        {
            Subsystem = subsystem == null ? String.Empty : subsystem;
            TopicName = topicName == null ? String.Empty : topicName;
            Hash = hash;
        }

        public uint Hash;
        public string Subsystem;
        public string TopicName;
    }
}
