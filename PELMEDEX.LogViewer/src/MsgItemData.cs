using System;

namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// Per-message render cache hung on LogMessage.item_data(). The text is valid only while
    /// expandedLogMessageSingleLineSchema equals the window's m_itemDataSchemaNum; bumping that
    /// number makes every row render its text again.
    /// </summary>
    internal class MsgItemData
    {
        public string expandedLogMessageSingleLine;
        public UInt64 expandedLogMessageSingleLineSchema;
    }
}
