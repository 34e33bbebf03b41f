using System;
using System.Xml;

namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// Compares filter XML texts as documents, so indentation and line breaks between elements do
    /// not make two equal filters look different.
    /// </summary>
    internal static class XmlCompare
    {
        /// <summary>
        /// Null and empty count as the same. Text that does not parse as XML is compared with its
        /// outer white space trimmed.
        /// </summary>
        public static bool is_equal_xml_ignore_white_space(string a, string b)
        {
            if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b))
                return string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b);
            return normalized(a) == normalized(b);
        }

        private static string normalized(string xml)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.PreserveWhitespace = false;
                doc.LoadXml(xml);
                return doc.DocumentElement.OuterXml;
            }
            catch (XmlException)
            {
                return xml.Trim();
            }
        }
    }
}
