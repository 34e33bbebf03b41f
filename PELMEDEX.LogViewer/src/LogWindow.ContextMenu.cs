/*
 * Rebuilds the log view's right-click menu for one click position, filling the given
 * ContextMenuStrip from scratch. It turns the click's Y coordinate into a visible row, walks the
 * loaded entries from the first visible message to find the message under the cursor, and updates
 * selection, focus and anchor before reading them. It then collects the unique thread ids, topics,
 * functions, file/line pairs and context attribute values of the selected user messages, and turns
 * them into add and exclude filter items plus time-limit items. Search items for the focused
 * message follow, then the utility, histogram and copy items, with separators between the groups.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.Xml.Serialization;

using Microsoft.Win32;

using Timer_t = System.Threading.Timer;

#pragma warning disable 1591  // disable warning CS1591: Missing XML comment for publicly visible type or member

namespace PELMEDEX.LogViewer
{
    public partial class LogWindow : Form
    {
        /// <summary>
        /// Fills menu for a click at e. The clicked row decides the selection, and the selection
        /// and the focused message then decide which items appear. Y is measured so that the list
        /// header's height must be subtracted first.
        /// </summary>
        void build_log_window_context_menu(ContextMenuStrip menu, Point e)
        {
            // Clearing first means each opening starts from an empty menu, so items from an
            // earlier opening never pile up.
            menu.Items.Clear();

            // see if the mouse is over the top of 1 of the messages, sets this to null if it isn't over one
            int row = (e.Y - listView1.m_headerCtrl.Height) / (m_iFontHeight + 1);
            // A leading loading row takes up the first visible slot without being a message, so
            // the index moves up by one; in the example above, row 3 becomes 2.
            if (IsShowingLeadingLoadingItem())
            {
                row--;
            }

            // Clicks at or above the first message row can give a negative index, and they are
            // treated as the first row.
            if (row < 0)
            {
                row = 0;
            }

            // Clicks below the last visible row are pinned to that row's index. If fewer messages
            // than that are loaded, the walk below runs out and no message counts as clicked.
            row = Math.Min(row, m_iNumberOfVisibleRows - 1);

            // Stays null when there is no first visible message, which sends control to the
            // deselect-all branch.
            LogMessage clickedOn = null;
            if (m_firstVisibleMsg != null)
            {
                // This default survives only if the enumerator yields nothing at all; otherwise
                // the walk below overwrites it.
                clickedOn = m_firstVisibleMsg;
                // Forward enumeration from the first visible message follows display order, so the
                // n-th entry reached lines up with the n-th row on screen.
                var enumerator = m_LoadedEntries.GetEnumeratorAt(m_firstVisibleMsg, FilteredReader.EScanDirection.kForward);
                if (enumerator.MoveNext())
                {
                    // len counts the steps taken past the first visible message. It is declared
                    // outside the loop so it can still be checked after the loop ends early.
                    int len = 0;
                    LogMessage current = enumerator.Current;
                    // Example: row 2 needs two more MoveNext calls. If the entries run out after
                    // one, len stops at 1 and the click counts as being on no message.
                    for (len = 0; len < row; ++len)
                    {
                        if (!enumerator.MoveNext())
                            break;

                        current = enumerator.Current;
                    }

                    // len equals row only when the walk reached the target row; a short walk means
                    // the click fell below the last loaded entry.
                    if (len == row)
                    {
                        clickedOn = current;
                    }
                    else
                    {
                        clickedOn = null;
                    }
                }
            }

            if (clickedOn != null)
            {
                // Records whether selection or focus changed, so the list is repainted once at the
                // end instead of after each change.
                bool bSelectionChanged = false;

                // if the clicked on item isn't selected, de-select all selected items and select it
                if (false == m_SelectedItems.Contains(clickedOn))
                {
                    // Right-clicking an unselected message replaces the whole selection with that
                    // message. Right-clicking inside an existing selection keeps it, so the filter
                    // items below cover every selected message.
                    m_SelectedItems.Clear();
                    // Repainting is left to the single InvalidateAllItems call further down.
                    InternalSelectItem(clickedOn, InvalidateFlags.FLAG_NO_INVALIDATE);

                    InternalSelectedItemsChanged();

                    bSelectionChanged = true;
                }

                // if the clicked on item isn't focuses, make it so
                if (m_focusedMessage == null || false == m_focusedMessage.equals(clickedOn))
                {
                    m_focusedMessage = clickedOn;
                    m_anchoredItem = m_focusedMessage;
                    InternalFocusedItemChanged();

                    bSelectionChanged = true;
                }

                if (bSelectionChanged)
                {
                    // Update right after invalidating paints straight away instead of waiting for
                    // a later paint message.
                    InvalidateAllItems(); // so that the clicked on item gets the selection hilight
                    Update(); // so that the clicked on item gets the selection hilight
                }
            }
            else
            {
                // deselect all selected items
                m_SelectedItems.Clear();

                // A click on no message leaves nothing selected, but focus and anchor are left as
                // they were. The search items further down can therefore still appear for a
                // message focused earlier.
                InternalSelectedItemsChanged();

                InvalidateAllItems(); // so that the deselected items will have the hilight removed
                Update(); // so that the deselected items will have the hilight removed
            }

            // Null when the window has no MDI parent of this type; the time items then use this
            // window's filter instead of the global one.
            var mdiParent = (MdiParent as MDIMainForm);

            // Filter and time items are built only from a non-empty selection. With nothing
            // selected, the menu starts with the search or utility groups.
            if (false == m_SelectedItems.is_empty())
            {
                // coalesce info about selected messages
                UInt64Vector_t uniqThreadIDs = new UInt64Vector_t();
                // Each category keeps two things: a unique list, which becomes the filter
                // criteria, and a comma-joined string, which becomes the menu text.
                StringBuilder threadIDsSB = new StringBuilder();
                StringVector_t uniqTopicNames = new StringVector_t();
                StringBuilder topicsSB = new StringBuilder();
                StringVector_t uniqFuncNames = new StringVector_t();
                StringBuilder fnsSB = new StringBuilder();
                FileNameAndLineVector_t uniqFileNamesAndLines = new FileNameAndLineVector_t();
                StringBuilder fileNamesAndLinesSB = new StringBuilder();
                // These four dictionaries are keyed by the context attribute id cut to 16 bits.
                // They hold the attribute's name, its unique rendered values, its unique numeric
                // values and its comma-joined display text.
                var uniqCtxtAttribNames = new Dictionary<System.UInt16, string>();
                var uniqCtxtAttribValues = new Dictionary<System.UInt16, StringVector_t>();
                var uniqCtxtAttribNumericValues = new Dictionary<System.UInt16, UInt64Vector_t>();
                var ctxtAttribValuesSB = new Dictionary<System.UInt16, StringBuilder>();
                // Selected items are visited in m_SelectedItems order, so each comma-joined list
                // shows values in the order they were first met.
                foreach (LogMessage msg in m_SelectedItems)
                {
                    // Only user messages feed the filter lists. Null entries and other message
                    // types are skipped.
                    if (msg != null && msg.msg_type() == EMsgType.eMsgType_BinLogUserMsg)
                    {
                        // thread id
                        if (msg.thread_id() != 0 && !uniqThreadIDs.Contains(msg.thread_id()))
                        {
                            // Thread id 0 never enters the list. The raw ids go to the filter,
                            // while the text uses the rendered column form. Example: messages on
                            // threads 5, 5 and 9 give two ids and two comma-separated entries.
                            uniqThreadIDs.Add(msg.thread_id());
                            if (threadIDsSB.Length > 0)
                                threadIDsSB.Append(",");
                            // The comma goes in before every entry except the first, so the text
                            // never starts or ends with a comma.
                            threadIDsSB.Append(RenderLogColumnTextThreadId(msg));
                        }

                        // topic name
                        string str = RenderLogColumnTextTopic(msg, true);
                        // The topic is rendered with the extra true argument, and that rendered
                        // string is both what gets matched and what gets shown.
                        if (str != null && string.Empty != str && !uniqTopicNames.Contains(str))
                        {
                            uniqTopicNames.Add(str);
                            if (topicsSB.Length > 0)
                                topicsSB.Append(",");
                            topicsSB.Append(str);
                        }

                        // function name
                        str = msg.function_name();
                        if (str != null && string.Empty != str && !uniqFuncNames.Contains(str))
                        {
                            uniqFuncNames.Add(str);
                            if (fnsSB.Length > 0)
                                fnsSB.Append(",");
                            fnsSB.Append(str);
                        }

                        // file name and line number
                        str = msg.file_name();
                        // A pair is recorded only when the message has a non-empty file name; a
                        // line number on its own is ignored.
                        if (str != null && string.Empty != str)
                        {
                            FileNameAndLine fl = new FileNameAndLine(msg.file_name(), msg.line_number());
                            bool found = false;
                            foreach (FileNameAndLine kvp in uniqFileNamesAndLines)
                            {
                                if (kvp.fileName == fl.fileName && kvp.lineNumber == fl.lineNumber)
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                uniqFileNamesAndLines.Add(fl);
                                if (fileNamesAndLinesSB.Length > 0)
                                    fileNamesAndLinesSB.Append(",");
                                // Only the display text undecorates the path and shortens it with
                                // a limit of 25; the filter keeps the full name taken from the
                                // message.
                                fileNamesAndLinesSB.Append(string.Format("{0}:{1}", Helpers.EllipsesifyPath(Helpers.UndecoratePath(msg.file_name()), 25), msg.line_number()));
                            }
                        }

                        // context attributes.  each attribute - value pair merge into unique collections, per attribute name
                        ActiveAttributesVect_t attribIDs = msg.active_context_attributes;
                        ActiveAttributeValuesVect_t attribVals = msg.active_context_attribute_values;
                        // IDs and values are parallel lists matched by index. Only the length of
                        // the shorter list is walked, and a null list means nothing is walked.
                        int aaCount = attribIDs != null && attribVals != null ? Math.Min(attribVals.Count, attribIDs.Count) : 0;
                        for (int i = 0; i < aaCount; ++i)
                        {
                            var attrVal = attribIDs[i];
                            if (attrVal != null)
                            {
                                // Entries whose id has no known definition are skipped, so they
                                // never reach the dictionaries.
                                BinLogContextAttribute attrDef = LookupContextAttributeForId(attrVal.attrib_id());
                                if (attrDef != null)
                                {
                                    // A temporary column definition, with id eColType_LAST plus the attribute
                                    // id, is built only to render this attribute's value as
                                    // display text. Attributes that render to null or empty text
                                    // are skipped.
                                    string val = RenderLogColumnTextDefault(new ColumnDef((uint)ColumnManagement.EColType.eColType_LAST + attrDef.id(), attrDef.name(), attrDef.description(), attrDef.display_format(), 100, HorizontalAlignment.Left, true), msg);
                                    if (val != null && val != string.Empty)
                                    {
                                        // unify the attribute value and the string type/format version
                                        UInt64 value64 = 0;
                                        // For the three string kinds, value64 stays 0, so their
                                        // numeric list only ever holds 0 and their filter uses the
                                        // text values. Every other kind stores the 64-bit value
                                        // found at the same index.
                                        if (attrDef.type() != EContextAttributeType.kString && attrDef.type() != EContextAttributeType.kStringIndirect &&
                                            attrDef.type() != EContextAttributeType.kStringIndirectData)
                                        {
                                            value64 = attribVals[i].uint64_value();
                                        }

                                        // All four dictionaries get an entry together the first
                                        // time an id is seen, which keeps the indexing below from
                                        // throwing KeyNotFoundException. Entries are added only
                                        // here, so testing one dictionary stands for all four.
                                        if (false == ctxtAttribValuesSB.ContainsKey(((ushort)(attrDef.id()))))
                                        {
                                            uniqCtxtAttribNames.Add(((ushort)(attrDef.id())), attrDef.name());
                                            ctxtAttribValuesSB.Add(((ushort)(attrDef.id())), new StringBuilder());
                                            uniqCtxtAttribValues.Add(((ushort)(attrDef.id())), new StringVector_t());
                                            uniqCtxtAttribNumericValues.Add(((ushort)(attrDef.id())), new UInt64Vector_t());
                                        }

                                        // Text and numeric values are deduplicated separately. Two
                                        // numbers that render to the same text show once in the
                                        // menu but stay two values in the numeric list.
                                        if (false == uniqCtxtAttribValues[((ushort)(attrDef.id()))].Contains(val))
                                        {
                                            uniqCtxtAttribValues[((ushort)(attrDef.id()))].Add(val);
                                            if (ctxtAttribValuesSB[((ushort)(attrDef.id()))].Length > 0)
                                                ctxtAttribValuesSB[((ushort)(attrDef.id()))].Append(",");
                                            ctxtAttribValuesSB[((ushort)(attrDef.id()))].Append(val);
                                        }

                                        // The numeric check runs even when the text was a
                                        // duplicate, so no numeric value is lost.
                                        if (false == uniqCtxtAttribNumericValues[((ushort)(attrDef.id()))].Contains(value64))
                                        {
                                            uniqCtxtAttribNumericValues[((ushort)(attrDef.id()))].Add(value64);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // build the sub menu
                ToolStripMenuItem filterMenu = new ToolStripMenuItem("Exclude from Current Filter");
                {
                    // thread filter
                    if (uniqThreadIDs.Count > 0)
                    {
                        // For each category, the Add item goes straight onto the main menu, while
                        // its negated twin goes into the Exclude submenu. Both carry their
                        // criteria in filterCriteria and share the AddCurrentMessageToFilter
                        // handler.
                        AddFilterMenuItem adt = new AddFilterMenuItem();
                        adt.filterCriteria = new LogFilterOnThreadId(uniqThreadIDs);
                        // The plural "s" appears only for more than one value, and the joined list
                        // is shortened with a limit of 80. Example: ids 5 and 9 give "Add Thread
                        // IDs" followed by both rendered ids, separated by a comma.
                        adt.Text = string.Format("Add &Thread ID{0} '{1}' to Current Filter", (uniqThreadIDs.Count > 1 ? "s" : ""), Helpers.Ellipsesify(threadIDsSB.ToString(), true, 80));
                        adt.Click += new EventHandler(AddCurrentMessageToFilter);
                        adt.Image = (Image)resources.GetObject("threads.Image");
                        adt.ImageTransparentColor = Color.Cyan;
                        menu.Items.Add(adt);

                        adt = new AddFilterMenuItem();
                        // Wrapping the same criteria in LogFilterOperatorNot turns a match into
                        // its negation, which is what makes this the exclude form.
                        adt.filterCriteria = new LogFilterOperatorNot(new LogFilterOnThreadId(uniqThreadIDs));
                        adt.Text = string.Format("Exclude &Thread ID{0} '{1}' from Current Filter", (uniqThreadIDs.Count > 1 ? "s" : ""), Helpers.Ellipsesify(threadIDsSB.ToString(), true, 80));
                        adt.Click += new EventHandler(AddCurrentMessageToFilter);
                        adt.Image = (Image)resources.GetObject("threads.Image");
                        adt.ImageTransparentColor = Color.Cyan;
                        filterMenu.DropDownItems.Add(adt);		// to the new filter menu
                    }

                    // topic filter
                    if (uniqTopicNames.Count > 0)
                    {
                        AddFilterMenuItem adt = new AddFilterMenuItem();
                        // The criteria holds the rendered topic strings collected above, so
                        // matching uses the same text the user sees.
                        adt.filterCriteria = new LogFilterOnTopicName(uniqTopicNames);
                        adt.Text = string.Format("Add T&opic{0} '{1}' to Current Filter", (uniqTopicNames.Count > 1 ? "s" : ""), Helpers.Ellipsesify(topicsSB.ToString(), true, 80));
                        adt.Click += new EventHandler(AddCurrentMessageToFilter);
                        adt.Image = (Image)resources.GetObject("topic.Image");
                        adt.ImageTransparentColor = Color.Cyan;
                        menu.Items.Add(adt);

                        adt = new AddFilterMenuItem();
                        adt.filterCriteria = new LogFilterOperatorNot(new LogFilterOnTopicName(uniqTopicNames));
                        adt.Text = string.Format("Exclude T&opic{0} '{1}' from Current Filter", (uniqTopicNames.Count > 1 ? "s" : ""), Helpers.Ellipsesify(topicsSB.ToString(), true, 80));
                        adt.Click += new EventHandler(AddCurrentMessageToFilter);
                        adt.Image = (Image)resources.GetObject("topic.Image");
                        adt.ImageTransparentColor = Color.Cyan;
                        filterMenu.DropDownItems.Add(adt);		// to the new filter menu
                    }

                    // function filter
                    if (uniqFuncNames.Count > 0)
                    {
                        AddFilterMenuItem adt = new AddFilterMenuItem();
                        // Function names are matched exactly as stored on each message, without
                        // any rendering.
                        adt.filterCriteria = new LogFilterOnFunctionName(uniqFuncNames);
                        adt.Text = string.Format("Add F&unction{0} '{1}' to Current Filter", (uniqFuncNames.Count > 1 ? "s" : ""), Helpers.Ellipsesify(fnsSB.ToString(), true, 80));
                        adt.Image = (Image)resources.GetObject("function.Image");
                        adt.ImageTransparentColor = Color.White;
                        adt.Click += new EventHandler(AddCurrentMessageToFilter);
                        menu.Items.Add(adt);

                        adt = new AddFilterMenuItem();
                        adt.filterCriteria = new LogFilterOperatorNot(new LogFilterOnFunctionName(uniqFuncNames));
                        adt.Text = string.Format("Exclude F&unction{0} '{1}' from Current Filter", (uniqFuncNames.Count > 1 ? "s" : ""), Helpers.Ellipsesify(fnsSB.ToString(), true, 80));
                        adt.Click += new EventHandler(AddCurrentMessageToFilter);
                        adt.Image = (Image)resources.GetObject("function.Image");
                        adt.ImageTransparentColor = Color.White;
                        filterMenu.DropDownItems.Add(adt);		// to the new filter menu
                    }

                    // file and line filter
                    if (uniqFileNamesAndLines.Count > 0)
                    {
                        AddFilterMenuItem adt = new AddFilterMenuItem();
                        // The criteria gets full file names with their line numbers; only the menu
                        // text shows the shortened paths.
                        adt.filterCriteria = new LogFilterOnFileAndLine(uniqFileNamesAndLines);
                        adt.Text = string.Format("Add Filename and Line{0} '{1}' to Current Filter", (uniqFileNamesAndLines.Count > 1 ? "s" : ""), Helpers.Ellipsesify(fileNamesAndLinesSB.ToString(), true, 80));
                        adt.Image = (Image)resources.GetObject("file_and_line.Image");
                        adt.ImageTransparentColor = Color.Cyan;
                        adt.Click += new EventHandler(AddCurrentMessageToFilter);
                        menu.Items.Add(adt);

                        adt = new AddFilterMenuItem();
                        adt.filterCriteria = new LogFilterOperatorNot(new LogFilterOnFileAndLine(uniqFileNamesAndLines));
                        adt.Text = string.Format("Exclude Filename and Line{0} '{1}' from Current Filter", (uniqFileNamesAndLines.Count > 1 ? "s" : ""), Helpers.Ellipsesify(fileNamesAndLinesSB.ToString(), true, 80));
                        adt.Click += new EventHandler(AddCurrentMessageToFilter);
                        adt.Image = (Image)resources.GetObject("file_and_line.Image");
                        adt.ImageTransparentColor = Color.Cyan;
                        filterMenu.DropDownItems.Add(adt);		// to the new filter menu
                    }

                    // time range filter
                    var fromMsg = m_SelectedItems[0];
                    var fromTimestamp = fromMsg.timestamp();
                    var toMsg = m_SelectedItems[m_SelectedItems.Count - 1];
                    var toTimestamp = toMsg.timestamp();

                    // just a from-time
                    if (fromTimestamp != null)
                    {
                        // The configuration flag decides where time limits go: the global range
                        // filter through SetGlobalTimeRangeLimits, or this window's filter through
                        // a LogFilterOnTimeRange criteria. Without an MDI parent, the local form
                        // is always used.
                        if (mdiParent != null && mdiParent.Config.logWindowConfig.SendTimeLimitsToGlobalFilter)
                        {
                            var fromTime = fromTimestamp.m_time;
                            var mi = new ToolStripMenuItem();
                            // The Tag packs the limits as start, bar, end, with one side left
                            // empty for an open bound; a start value of 1000 gives "1000|". The
                            // Tag is the only limit data these global items carry.
                            mi.Tag = string.Format("{0}|", fromTime.m_TimeValue);
                            mi.Text = string.Format("Add Start Time '{0}' to Global Range Filter", (Helpers.timestamp_as_string(fromTime, m_EffectiveZoneOffset, false)));
                            mi.Image = (Image)resources.GetObject("time_range_open.Image");
                            mi.ImageTransparentColor = Color.Cyan;
                            mi.Click += new EventHandler(SetGlobalTimeRangeLimits);
                            menu.Items.Add(mi);
                        }
                        else
                        {
                            var tmpFromTimestamp = fromTimestamp;
                            // The local start-time filter is a range from the selected timestamp
                            // up to a fixed constant end timestamp.
                            var tmpToTimestamp = new MessageTimestamp(2539555200000000000, 0);
                            var adt = new AddFilterMenuItem();
                            adt.filterCriteria = new LogFilterOnTimeRange(tmpFromTimestamp, tmpToTimestamp);
                            adt.Text = string.Format("Add Start Time '{0}' to Current Filter", (Helpers.timestamp_as_string(tmpFromTimestamp, m_EffectiveZoneOffset, false)));
                            adt.Image = (Image)resources.GetObject("time_range_open.Image");
                            adt.ImageTransparentColor = Color.Cyan;
                            adt.Click += new EventHandler(AddCurrentMessageToFilter);
                            menu.Items.Add(adt);
                        }
                    }

                    // just an end-time
                    if (toTimestamp != null)
                    {
                        if (mdiParent != null && mdiParent.Config.logWindowConfig.SendTimeLimitsToGlobalFilter)
                        {
                            var toTime = toTimestamp.m_time;
                            var mi = new ToolStripMenuItem();
                            // The same packing, with the start left empty; an end value of 2000
                            // gives "|2000".
                            mi.Tag = string.Format("|{0}", toTime.m_TimeValue);
                            mi.Text = string.Format("Add End Time '{0}' to Global Range Filter", (Helpers.timestamp_as_string(toTime, m_EffectiveZoneOffset, false)));
                            mi.Image = (Image)resources.GetObject("time_range_close.Image");
                            mi.ImageTransparentColor = Color.Cyan;
                            mi.Click += new EventHandler(SetGlobalTimeRangeLimits);
                            menu.Items.Add(mi);
                        }
                        else
                        {
                            // The local end-time filter's range starts at MessageTimestamp(0, 0),
                            // so only its upper bound limits it.
                            var tmpFromTimestamp = new MessageTimestamp(0, 0);
                            var tmpToTimestamp = toTimestamp;
                            var adt = new AddFilterMenuItem();
                            adt.filterCriteria = new LogFilterOnTimeRange(tmpFromTimestamp, tmpToTimestamp);
                            adt.Text = string.Format("Add End Time '{0}' to Current Filter", (Helpers.timestamp_as_string(tmpToTimestamp, m_EffectiveZoneOffset, false)));
                            adt.Image = (Image)resources.GetObject("time_range_close.Image");
                            adt.ImageTransparentColor = Color.Cyan;
                            adt.Click += new EventHandler(AddCurrentMessageToFilter);
                            menu.Items.Add(adt);
                        }
                    }

                    // a selected time range
                    if (fromTimestamp != null && toTimestamp != null && m_SelectedItems.Count > 1)
                    {
                        // A range is offered only when more than one message is selected, so its
                        // start and end come from different messages.
                        if (mdiParent != null && mdiParent.Config.logWindowConfig.SendTimeLimitsToGlobalFilter)
                        {
                            var fromTime = fromTimestamp.m_time;
                            var toTime = toTimestamp.m_time;
                            var mi = new ToolStripMenuItem();
                            // Example: a start of 1000 and an end of 2000 give the Tag
                            // "1000|2000".
                            mi.Tag = string.Format("{0}|{1}", fromTime.m_TimeValue, toTime.m_TimeValue);
                            mi.Text = string.Format("Add Time Range '{0}' to '{1}' to Global Range Filter", (Helpers.timestamp_as_string(fromTime, m_EffectiveZoneOffset, false)), Helpers.timestamp_as_string(toTime, m_EffectiveZoneOffset, false));
                            mi.Image = (Image)resources.GetObject("time_range.Image");
                            mi.ImageTransparentColor = Color.Cyan;
                            mi.Click += new EventHandler(SetGlobalTimeRangeLimits);
                            menu.Items.Add(mi);
                        }
                        else
                        {
                            var tmpFromTimestamp = fromTimestamp;
                            var tmpToTimestamp = toTimestamp;
                            var adt = new AddFilterMenuItem();
                            adt.filterCriteria = new LogFilterOnTimeRange(tmpFromTimestamp, tmpToTimestamp);
                            adt.Text = string.Format("Add Time Range '{0}' to '{1}' to Current Filter", (Helpers.timestamp_as_string(tmpFromTimestamp, m_EffectiveZoneOffset, false)), (Helpers.timestamp_as_string(tmpToTimestamp, m_EffectiveZoneOffset, false)));
                            adt.Image = (Image)resources.GetObject("time_range.Image");
                            adt.ImageTransparentColor = Color.Cyan;
                            adt.Click += new EventHandler(AddCurrentMessageToFilter);
                            menu.Items.Add(adt);
                        }
                    }

                    // context attributes
                    foreach (System.UInt16 t in uniqCtxtAttribValues.Keys)
                    {
                        // Ids reach this loop only after a definition was found for them during
                        // gathering; the same lookup is repeated here to read the type.
                        var attrDef = LookupContextAttributeForId(t);
                        AddFilterMenuItem adt = new AddFilterMenuItem();
                        // The three string kinds filter on the unique rendered texts. Every other
                        // kind filters on the unique numeric values, while its menu text still
                        // shows the rendered texts.
                        if (attrDef.type() == EContextAttributeType.kString || attrDef.type() == EContextAttributeType.kStringIndirect ||
                            attrDef.type() == EContextAttributeType.kStringIndirectData)
                        {
                            adt.filterCriteria = new LogFilterOnStringContextAttribute(uniqCtxtAttribNames[t], uniqCtxtAttribValues[t]);
                            adt.Text = string.Format("Add Context Attribute \"{0}\" Value{1} '{2}' to Current Filter", uniqCtxtAttribNames[t], (uniqCtxtAttribValues[t].Count > 1 ? "s" : ""), Helpers.Ellipsesify(ctxtAttribValuesSB[t].ToString(), true, 80));
                        }
                        else
                        {
                            adt.filterCriteria = new LogFilterOnValueContextAttribute(uniqCtxtAttribNames[t], uniqCtxtAttribNumericValues[t]);
                            // The plural suffix follows the numeric list's count for value kinds
                            // and the text list's count for string kinds.
                            adt.Text = string.Format("Add Context Attribute \"{0}\" Value{1} '{2}' to Current Filter", uniqCtxtAttribNames[t], (uniqCtxtAttribNumericValues[t].Count > 1 ? "s" : ""), Helpers.Ellipsesify(ctxtAttribValuesSB[t].ToString(), true, 80));
                        }
                        adt.Image = (Image)resources.GetObject("context_attribute.Image");
                        adt.ImageTransparentColor = Color.Cyan;
                        adt.Click += new EventHandler(AddCurrentMessageToFilter);
                        menu.Items.Add(adt);

                        adt = new AddFilterMenuItem();
                        if (attrDef.type() == EContextAttributeType.kString || attrDef.type() == EContextAttributeType.kStringIndirect ||
                            attrDef.type() == EContextAttributeType.kStringIndirectData)
                        {
                            // The exclude item reuses the same name and value lists, wrapped in
                            // LogFilterOperatorNot.
                            adt.filterCriteria = new LogFilterOperatorNot(new LogFilterOnStringContextAttribute(uniqCtxtAttribNames[t], uniqCtxtAttribValues[t]));
                            adt.Text = string.Format("Exclude Context Attribute \"{0}\" Value{1} '{2}' to Current Filter", uniqCtxtAttribNames[t], (uniqCtxtAttribValues[t].Count > 1 ? "s" : ""), Helpers.Ellipsesify(ctxtAttribValuesSB[t].ToString(), true, 80));
                        }
                        else
                        {
                            adt.filterCriteria = new LogFilterOperatorNot(new LogFilterOnValueContextAttribute(uniqCtxtAttribNames[t], uniqCtxtAttribNumericValues[t]));
                            adt.Text = string.Format("Exclude Context Attribute \"{0}\" Value{1} '{2}' to Current Filter", uniqCtxtAttribNames[t], (uniqCtxtAttribNumericValues[t].Count > 1 ? "s" : ""), Helpers.Ellipsesify(ctxtAttribValuesSB[t].ToString(), true, 80));
                        }
                        adt.Image = (Image)resources.GetObject("context_attribute.Image");
                        adt.ImageTransparentColor = Color.Cyan;
                        adt.Click += new EventHandler(AddCurrentMessageToFilter);
                        // The exclude items go into the submenu, and the add items above go onto
                        // the main menu, in whatever order the dictionary enumerates its keys.
                        filterMenu.DropDownItems.Add(adt);
                    }

                    // The Exclude submenu is added only when it has entries. It is added after all
                    // Add items, so it comes last in the filter group.
                    if (filterMenu.DropDownItems.Count > 0)
                        menu.Items.Add(filterMenu);
                } // end new filter menu
            }

            // A separator is added only when something came before it, so the menu never starts
            // with one.
            if (menu.Items.Count > 0)
                menu.Items.Add(new ToolStripSeparator());

            // new, delete, search menus
            {
                ToolStripMenuItem tsi;

                // search-1
                if (m_focusedMessage != null)
                {
                    // The search group depends on the focused message, not on the selection. After
                    // a click on no message, an earlier focus can still bring it in.
                    LogMessage msg = m_focusedMessage;

                    // step out of the call-level menu item
                    if (msg.call_level() > 0)
                    {
                        // Offered only for positive call levels, and the level is shown in the
                        // text, for example "Jump Out of Call Level 2".
                        tsi = new ToolStripMenuItem(string.Format("Jump Out of Call &Level {0}", msg.call_level()), (Image)resources.GetObject("callstack.Image"), new EventHandler(searchStepOutForwardCallLevelToolStripMenuItem_Click));
                        tsi.ImageTransparentColor = Color.Cyan;
                        menu.Items.Add(tsi);
                    }

                    // jump to matching scope menu item
                    if (searchMatchingScopeToolStripButton.Enabled)
                    {
                        // Follows the toolbar button's enabled state, so the menu offers this jump
                        // exactly when the toolbar does.
                        tsi = new ToolStripMenuItem("Jump to Matching Scope", (Image)resources.GetObject("searchMatchingScopeToolStripButton.Image"), new EventHandler(searchMatchingScopeToolStripMenuItem_Click));
                        tsi.ImageTransparentColor = Color.Cyan;
                        menu.Items.Add(tsi);
                    }

                    tsi = new ToolStripMenuItem("View &Header for Message", null, new EventHandler(viewMatchingHeader_Click));
                    menu.Items.Add(tsi);

                    // Offered only for a message that is encrypted and not yet decrypted.
                    if (msg.is_encrypted() && !msg.is_decrypted())
                    {
                        tsi = new ToolStripMenuItem("Decrypt Message", (Image)resources.GetObject("unlocked.Image"), new EventHandler(enterDecryptionPassphraseForFocusedMessage_Click));
                        tsi.ImageTransparentColor = Color.Cyan;
                        menu.Items.Add(tsi);
                    }

                    tsi = new ToolStripMenuItem("Toggle Bookmarks", (Image)resources.GetObject("bookmarkToggleToolStripButton.Image"), new EventHandler(searchToggleBookmarkToolStripMenuItem_Click));
                    // This image uses pure green as its transparent colour, unlike the cyan used
                    // by most of the other items.
                    tsi.ImageTransparentColor = Color.FromArgb(255, 0, 255, 0);
                    menu.Items.Add(tsi);

                    // create the sub menus
                    var searchBwdSubMenu = new ToolStripMenuItem("Search Backward");
                    var searchFwdSubMenu = new ToolStripMenuItem("Search Forward");

                    // search-2
                    UInt64 workingPtr = Helpers.get_this_pointer(m_logContextAttributeDefs, msg);
                    if (workingPtr > 0)
                    {
                        // Shown in lowercase hex, for example 0x1f00. The backward submenu gets
                        // the construction search and the forward submenu gets the destruction
                        // search.
                        tsi = new ToolStripMenuItem(string.Format("For Object '0x{0:x}' Construction", workingPtr), null, new EventHandler(searchBackwardObjectConstructionToolStripMenuItem_Click));
                        searchBwdSubMenu.DropDownItems.Add(tsi);
                        tsi = new ToolStripMenuItem(string.Format("For Object '0x{0:x}' Destruction", workingPtr), null, new EventHandler(searchForwardObjectDestructionToolStripMenuItem_Click));
                        searchFwdSubMenu.DropDownItems.Add(tsi);
                    }

                    // Thread id 0 adds no thread search items, the same rule the thread filter
                    // follows above.
                    if (msg.thread_id() > 0)
                    {
                        tsi = new ToolStripMenuItem(string.Format("Previous Thread ID '0x{0:x}'", msg.thread_id()), (Image)resources.GetObject("threads.Image"), new EventHandler(searchPrevSameThreadToolStripMenuItem_Click));
                        tsi.ImageTransparentColor = Color.Cyan;
                        searchBwdSubMenu.DropDownItems.Add(tsi);
                        tsi = new ToolStripMenuItem(string.Format("Next Thread ID '0x{0:x}'", msg.thread_id()), (Image)resources.GetObject("threads.Image"), new EventHandler(searchNextSameThreadToolStripMenuItem_Click));
                        tsi.ImageTransparentColor = Color.Cyan;
                        searchFwdSubMenu.DropDownItems.Add(tsi);
                    }

                    // Rendered with the one-argument form here, unlike the two-argument call used
                    // in the filter group.
                    string topicName = RenderLogColumnTextTopic(msg);
                    if (!string.IsNullOrEmpty(topicName))
                    {
                        tsi = new ToolStripMenuItem(string.Format("Previous Topic '{0}'", topicName), (Image)resources.GetObject("topic.Image"), new EventHandler(searchPrevSameTopicToolStripMenuItem_Click));
                        tsi.ImageTransparentColor = Color.Cyan;
                        searchBwdSubMenu.DropDownItems.Add(tsi);
                        tsi = new ToolStripMenuItem(string.Format("Next Topic '{0}'", topicName), (Image)resources.GetObject("topic.Image"), new EventHandler(searchNextSameTopicToolStripMenuItem_Click));
                        tsi.ImageTransparentColor = Color.Cyan;
                        searchFwdSubMenu.DropDownItems.Add(tsi);
                    }

                    string methodName = msg.function_name();
                    if (!string.IsNullOrEmpty(methodName))
                    {
                        tsi = new ToolStripMenuItem(string.Format("Previous Function '{0}'", methodName), (Image)resources.GetObject("function.Image"), new EventHandler(searchPrevSameFunctionToolStripMenuItem_Click));
                        tsi.ImageTransparentColor = Color.Cyan;
                        searchBwdSubMenu.DropDownItems.Add(tsi);
                        tsi = new ToolStripMenuItem(string.Format("Next Function '{0}'", methodName), (Image)resources.GetObject("function.Image"), new EventHandler(searchNextSameFunctionToolStripMenuItem_Click));
                        tsi.ImageTransparentColor = Color.Cyan;
                        searchFwdSubMenu.DropDownItems.Add(tsi);
                    }

                    // Unlike the filter group, the full file name is shown here rather than a
                    // shortened path.
                    if (!string.IsNullOrEmpty(msg.file_name()))
                    {
                        tsi = new ToolStripMenuItem(string.Format("Previous File and Line '{0}:{1}'", msg.file_name(), msg.line_number()), (Image)resources.GetObject("file_and_line.Image"), new EventHandler(searchPrevSameFileLineToolStripMenuItem_Click));
                        tsi.ImageTransparentColor = Color.Cyan;
                        searchBwdSubMenu.DropDownItems.Add(tsi);
                        tsi = new ToolStripMenuItem(string.Format("Next File and Line '{0}:{1}'", msg.file_name(), msg.line_number()), (Image)resources.GetObject("file_and_line.Image"), new EventHandler(searchNextSameFileLineToolStripMenuItem_Click));
                        tsi.ImageTransparentColor = Color.Cyan;
                        searchFwdSubMenu.DropDownItems.Add(tsi);
                    }

                    // context attributes
                    // The ordered lists of context attribute IDs and the matching values for this message
                    var attribIDs = msg.active_context_attributes;
                    var attribVals = msg.active_context_attribute_values;
                    // The same index pairing as in the gathering loop: only the length of the
                    // shorter list is walked.
                    int aaCount = attribIDs != null && attribVals != null ? Math.Min(attribVals.Count, attribIDs.Count) : 0;
                    for (int i = 0; i < aaCount; ++i)
                    {
                        var attrVal = attribIDs[i];
                        if (attrVal != null)
                        {
                            // Specific context attribute definition for the attribute id specific to the log file we're about to parse
                            BinLogContextAttribute attrDef = LookupContextAttributeForId(attrVal.attrib_id());
                            if (attrDef != null)
                            {
                                var attribVal = attribVals[i];
                                if (attribVal != null)
                                {
                                    // Both items store the attribute id in Tag. The label uses the
                                    // definition's description rather than its name, and the
                                    // value's ToString.
                                    tsi = new ToolStripMenuItem(string.Format("Previous Context Attribute '{0}' Value '{1}'", attrDef.description(), attribVal.ToString()), (Image)resources.GetObject("context_attribute.Image"), new EventHandler(searchPrevSameContextAttributeToolStripMenuItem_Click));
                                    tsi.ImageTransparentColor = Color.Cyan;
                                    tsi.Tag = attrVal.attrib_id();
                                    searchBwdSubMenu.DropDownItems.Add(tsi);
                                    tsi = new ToolStripMenuItem(string.Format("Next Context Attribute '{0}' Value '{1}'", attrDef.description(), attribVal.ToString()), (Image)resources.GetObject("context_attribute.Image"), new EventHandler(searchNextSameContextAttributeToolStripMenuItem_Click));
                                    tsi.ImageTransparentColor = Color.Cyan;
                                    tsi.Tag = attrVal.attrib_id();
                                    searchFwdSubMenu.DropDownItems.Add(tsi);
                                }
                            }
                        }
                    }

                    // Each search submenu is added only when it has at least one entry.
                    if (searchBwdSubMenu.DropDownItems.Count > 0)
                        menu.Items.Add(searchBwdSubMenu);

                    if (searchFwdSubMenu.DropDownItems.Count > 0)
                        menu.Items.Add(searchFwdSubMenu);

                    // Added whenever there is a focused message, closing the search group even if
                    // both submenus stayed empty.
                    menu.Items.Add(new ToolStripSeparator());
                }

                // Utilities
                {
                    // The utility items are added on every opening, whatever the selection or
                    // focus.
                    tsi = new ToolStripMenuItem("&Refresh Log", (Image)resources.GetObject("refreshLogToolStripButton.Image"), new EventHandler(refreshLogToolStripButton_Click));
                    tsi.ImageTransparentColor = Color.Cyan;
                    menu.Items.Add(tsi);
                    tsi = new ToolStripMenuItem("&Filter Configuration...", (Image)resources.GetObject("filter.Image"), new EventHandler(filterConfigToolStripMenuItem_Click));
                    tsi.ImageTransparentColor = Color.Cyan;
                    menu.Items.Add(tsi);
                    tsi = new ToolStripMenuItem("Clear &All Filters", (Image)resources.GetObject("filterClearAllToolStripMenuItem.Image"), new EventHandler(filterClearAllToolStripMenuItem_Click));
                    tsi.ImageTransparentColor = Color.Cyan;
                    menu.Items.Add(tsi);

                    // activate filter menu item
                    tsi = new ToolStripMenuItem("Activate Filters");
                    // append_toggled_saved_filters fills this submenu, and it is shown only when
                    // that leaves at least one entry.
                    append_toggled_saved_filters(tsi);
                    if (tsi.DropDownItems.Count > 0)
                        menu.Items.Add(tsi);

                    menu.Items.Add(new ToolStripSeparator());

                    // histogram items
                    {
                        // Adding with text and an image returns a ToolStripItem, so the cast gives
                        // the ToolStripMenuItem whose DropDownItems are needed.
                        var histMenu = menu.Items.Add("Histogram Options", (Image)resources.GetObject("histogram.Image")) as ToolStripMenuItem;
                        histMenu.ImageTransparentColor = Color.Black;

                        tsi = histMenu.DropDownItems.Add("New &Histogram Window...", null, new EventHandler(histogramNewWindow)) as ToolStripMenuItem;
                        // The update item depends on how many histograms are linked. None adds no
                        // item, one gives "Update Histogram Window", and more than one gives
                        // "Update Latest Histogram Window"; both use the same handler.
                        if (m_LinkedHistograms.Count == 1)
                        {
                            tsi = histMenu.DropDownItems.Add("&Update Histogram Window", null, new EventHandler(histogramUpdateLatestWindow)) as ToolStripMenuItem;
                        }
                        else if (m_LinkedHistograms.Count > 1)
                        {
                            tsi = histMenu.DropDownItems.Add("&Update Latest Histogram Window", null, new EventHandler(histogramUpdateLatestWindow)) as ToolStripMenuItem;
                        }
                    }

                    menu.Items.Add(new ToolStripSeparator());

                    {
                        menu.Items.Add("Take &Log Snapshot...", null, new EventHandler(toolsTakeSnapshot_Click));
                        // The selection checked here is the one set at the top of this method, so
                        // right-clicking empty space leaves out Copy As.
                        if (false == m_SelectedItems.is_empty())
                        {
                            var tsi2 = new ToolStripMenuItem("Copy As");
                            menu.Items.Add(tsi2);

                            // Each format has its own handler, and all of them are offered only
                            // while something is selected.
                            tsi2.DropDownItems.Add(new ToolStripMenuItem("&Simple Text", null, new EventHandler(copyAsSimpleTextToolStripMenuItem_Click)));
                            tsi2.DropDownItems.Add(new ToolStripMenuItem("&Rich Text", null, new EventHandler(copyAsRichTextToolStripMenuItem_Click)));
                            tsi2.DropDownItems.Add(new ToolStripMenuItem("&HTML Table", null, new EventHandler(copyAsHtmlToolStripMenuItem_Click)));
                            tsi2.DropDownItems.Add(new ToolStripMenuItem("&CSV Text", null, new EventHandler(copyAsCsvToolStripMenuItem_Click)));
                            tsi2.DropDownItems.Add(new ToolStripMenuItem("&Format in Simple Text", null, new EventHandler(copyAsFormatTextToolStripMenuItem_Click)));
                        }
                        // Added last and unconditionally, so every opening ends with the font
                        // item.
                        menu.Items.Add("Choose Fo&nt...", null, new EventHandler(chooseLogWindowFont_Click));
                    }
                }
            }
        }
    }
}

#pragma warning restore 1591  // reenable warning CS1591: Missing XML comment for publicly visible type or member
