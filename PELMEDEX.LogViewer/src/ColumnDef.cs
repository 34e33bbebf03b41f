using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// One column of the log window. Built-in columns use their ColumnManagement.EColType value as
    /// m_type; a context-attribute column uses eColType_LAST plus the attribute id.
    /// </summary>
    internal class ColumnDef
    {
        public uint m_type;
        /// <summary>The attribute's own name for a context-attribute column, else the same as m_name.</summary>
        public string m_attribName;
        /// <summary>The header text, and the name the column is saved and found under.</summary>
        public string m_name;
        public string m_format;
        public uint m_width;
        public HorizontalAlignment m_align;
        public bool m_usedInCurrentLog;

        public ColumnDef(uint type, string attribName, string name, string format, uint width, HorizontalAlignment align, bool usedInCurrentLog)
        {
            m_type = type;
            m_attribName = attribName;
            m_name = name;
            m_format = format;
            m_width = width;
            m_align = align;
            m_usedInCurrentLog = usedInCurrentLog;
        }
    }

    /// <summary>
    /// A built-in column as ColumnManagement knows it: its id, the text it is shown and saved
    /// under, and its alignment.
    /// </summary>
    internal class BuiltInColumnData
    {
        public ColumnManagement.EColType m_type;
        public string m_description;
        public HorizontalAlignment m_align;

        public BuiltInColumnData(ColumnManagement.EColType type, string description, HorizontalAlignment align)
        {
            m_type = type;
            m_description = description;
            m_align = align;
        }
    }
}
