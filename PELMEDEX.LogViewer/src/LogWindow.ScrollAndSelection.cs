/*
 * Drives the log list's interaction on the form: it builds filter toggle menus, shows cell
 * tooltips, edits the ad-hoc filter from context-menu picks, keeps the selection set, and scrolls
 * a list whose header and scroll bars are separate child controls. Rows are laid out at a fixed
 * pitch of m_iFontHeight + 1 pixels below the header. The top row is m_firstVisibleMsg, read
 * forward through the window of loaded messages in m_LoadedEntries, and m_iNumberOfVisibleRows
 * sets how many rows fit. A filter or time-range change always follows the same order: stop the
 * reader thread, clear the loaded entries, selection and focus, choose a seek target from the last
 * focused timestamp, notify the interface, then rebuild the filters and restart the worker.
 */
#region Headers

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace PELMEDEX.LogViewer
{
    public partial class LogWindow : System.Windows.Forms.Form
    {
        #region Filters

        /// <summary>
        /// Fills the given menu with one entry per labelled filter found at the first level of the
        /// named tree and then of the ad-hoc tree. Each entry's Tag holds the XML pair that would
        /// result from flipping only that filter. Any exception ends the loop quietly, and entries
        /// already added stay in the menu.
        /// </summary>
        private void append_toggled_saved_filters(ToolStripMenuItem tsmi)
        {
            try
            {
                // Both trees are read up front. Each pass below re-parses one of them, edits it,
                // and pairs its serialized form with the other tree's current XML.
                string sCurrent = m_filterStringStack1.CurrentNamedXml;
                string sAdhoc = m_filterStringStack1.CurrentAdHocXml;

                // Each labelled filter is briefly toggled so that the menu item carries the filter
                // set with that filter's enabled state flipped, then the state is restored.
                ILogFilterContainer logExposedCurrentFilterTree = ILogFilter.create_from_xml(sCurrent) as ILogFilterContainer;
                // Parsing can yield null or a non-container root, and in that case the named pass
                // adds no entries.
                if (logExposedCurrentFilterTree != null)
                {
                    List<ILogFilter> subOperations = new List<ILogFilter>();
                    // Only the first level is walked. Labelled filters nested deeper get no menu
                    // entry.
                    logExposedCurrentFilterTree.get_sub_operations(subOperations);
                    for (int index = 0; index < subOperations.Count; index++)
                    {
                        ILogFilter item = subOperations[index];
                        if (item != null)
                        {
                            if (item is ILogFilterContainer)
                            {
                                string label = (item as ILogFilterContainer).label;
                                bool enabled = (item as ILogFilterContainer).is_enabled();
                                if (!string.IsNullOrEmpty(label))
                                {
                                    // The flag is flipped before to_xml() so the Tag captures the
                                    // toggled tree. It is restored right after, so the next
                                    // entry's XML differs from the current set only in its own
                                    // filter.
                                    item.enabled = !enabled;
                                    ToolStripMenuItem tsmi1 = new ToolStripMenuItem(label, null, filterApplySavedFilterCommonToolStripMenuItem_Click);
                                    // The check mark shows the filter's state now, not the state
                                    // that clicking would apply.
                                    tsmi1.Checked = enabled;
                                    tsmi1.Tag = new Helpers.StringPair(logExposedCurrentFilterTree.to_xml(), m_filterStringStack1.CurrentAdHocXml);
                                    tsmi.DropDownItems.Add(tsmi1);
                                    item.enabled = enabled;
                                }
                            }
                            else if (item is LogFilterOperatorNot)
                            {
                                // A Not whose operand is a labelled container is listed under the
                                // operand's label. The operand's flag is toggled, not the Not's,
                                // so the negation stays in place.
                                ILogFilter candidate = (item as LogFilterOperatorNot).sub_operation;
                                if (candidate is ILogFilterContainer)
                                {
                                    string label = (candidate as ILogFilterContainer).label;
                                    bool enabled = (candidate as ILogFilterContainer).is_enabled();
                                    if (!string.IsNullOrEmpty(label))
                                    {
                                        candidate.enabled = !enabled;
                                        ToolStripMenuItem tsmi1 = new ToolStripMenuItem(label, null, filterApplySavedFilterCommonToolStripMenuItem_Click);
                                        tsmi1.Checked = enabled;
                                        tsmi1.Tag = new Helpers.StringPair(logExposedCurrentFilterTree.to_xml(), m_filterStringStack1.CurrentAdHocXml);
                                        tsmi.DropDownItems.Add(tsmi1);
                                        candidate.enabled = enabled;
                                    }
                                }
                            }
                        }
                    }
                }
                // Second pass over the ad-hoc tree, built the same way. Here the named XML is kept
                // as is and the edited ad-hoc tree goes into the pair's second slot.
                logExposedCurrentFilterTree = ILogFilter.create_from_xml(sAdhoc) as ILogFilterContainer;
                if (logExposedCurrentFilterTree != null)
                {
                    List<ILogFilter> subOperations = new List<ILogFilter>();
                    logExposedCurrentFilterTree.get_sub_operations(subOperations);
                    for (int index = 0; index < subOperations.Count; index++)
                    {
                        ILogFilter item = subOperations[index];
                        if (item != null)
                        {
                            if (item is ILogFilterContainer)
                            {
                                string label = (item as ILogFilterContainer).label;
                                bool enabled = (item as ILogFilterContainer).is_enabled();
                                if (!string.IsNullOrEmpty(label))
                                {
                                    item.enabled = !enabled;
                                    ToolStripMenuItem tsmi1 = new ToolStripMenuItem(label, null, filterApplySavedFilterCommonToolStripMenuItem_Click);
                                    tsmi1.Checked = enabled;
                                    // Pair order matches the named pass: named XML first, ad-hoc
                                    // XML second.
                                    tsmi1.Tag = new Helpers.StringPair(m_filterStringStack1.CurrentNamedXml, logExposedCurrentFilterTree.to_xml());
                                    tsmi.DropDownItems.Add(tsmi1);
                                    item.enabled = enabled;
                                }
                            }
                            else if (item is LogFilterOperatorNot)
                            {
                                ILogFilter candidate = (item as LogFilterOperatorNot).sub_operation;
                                if (candidate is ILogFilterContainer)
                                {
                                    string label = (candidate as ILogFilterContainer).label;
                                    bool enabled = (candidate as ILogFilterContainer).is_enabled();
                                    if (!string.IsNullOrEmpty(label))
                                    {
                                        candidate.enabled = !enabled;
                                        ToolStripMenuItem tsmi1 = new ToolStripMenuItem(label, null, filterApplySavedFilterCommonToolStripMenuItem_Click);
                                        tsmi1.Checked = enabled;
                                        tsmi1.Tag = new Helpers.StringPair(m_filterStringStack1.CurrentNamedXml, logExposedCurrentFilterTree.to_xml());
                                        tsmi.DropDownItems.Add(tsmi1);
                                        candidate.enabled = enabled;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception /*tx*/)
            {
            }
        }

        #endregion

        #region ListView allocated objects

        /// <summary>
        /// Turns wheel deltas into row scrolls, using 120 units per detent and the system's
        /// lines-per-notch setting. Events that arrive with a mouse button held are ignored.
        /// </summary>
        private void ListView_MouseWheel(System.Object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == System.Windows.Forms.MouseButtons.None)
                {
                    if (e.Delta != 0)
                    {
                        // Partial deltas from fine-grained wheels build up across events until
                        // they reach a full detent of 120 units.
                        m_mouseWheelDetents += e.Delta;
                        if (m_mouseWheelDetents >= 120 || m_mouseWheelDetents <= -120)
                        {
                            // The sign is flipped because a positive (away-from-user) delta should
                            // scroll toward earlier rows. For example, an accumulated +120 gives
                            // -1 detent; with 3 lines per notch, that is a scroll of -3 rows.
                            int detentsToScroll = m_mouseWheelDetents / -120;
                            // Integer division truncates toward zero, and the leftover is kept for
                            // the next event. For example, -150 scrolls 1 detent down and keeps
                            // -30.
                            m_mouseWheelDetents %= 120;

                            int scroll = detentsToScroll * System.Windows.Forms.SystemInformation.MouseWheelScrollLines;
                            ListView_HandleOnVScrollSequential(scroll);
                        }
                    }
                }
            }
            catch (System.Exception /*tx*/)
            {
            }
        }

        /// <summary>
        /// Double-clicking the list only pulls keyboard focus back to the list.
        /// </summary>
        private void ListView_DoubleClick(System.Object sender, System.EventArgs e)
        {
            listView1.Focus();
        }

        /// <summary>
        /// Limits tooltip text for display. A null or empty input is returned unchanged.
        /// </summary>
        private string AddEllipsesForToolTipText(string input)
        {
            // The tooltip is limited to seven lines, after which an ellipsis is appended.
            // If one of the lines is longer than 1024 characters, a notice is returned
            // instead of the text.
            if (!string.IsNullOrEmpty(input))
            {
                int numNewlines = 0;
                int loopEntry = 0;
                int loopExit;
                // Each pass measures the span from the previous newline position to the next one.
                // At most seven spans are checked, so an overly long line after the seventh is
                // never measured.
                while (numNewlines < 7 && loopEntry != -1)
                {
                    loopExit = input.IndexOf('\n', loopEntry + 1);
                    // When no newline follows, the span runs to the end of the string. For
                    // example, for "abc\ndef" the second pass starts at 3 and gets (7 + 1) - 3 =
                    // 5.
                    int lineLength = (loopExit == -1) ? (input.Length + 1) - loopEntry : loopExit - loopEntry;
                    if (lineLength > 1024)
                    {
                        return "[No tool tip available, a line is too long.  Refer to the text in the message detail window]";
                    }
                    loopEntry = loopExit;
                    numNewlines++;
                }
                // The cut happens only if a seventh newline was actually found; loopEntry is -1
                // when the text ran out first. The substring keeps that newline, so "..." appears
                // on a line of its own after the first seven lines.
                if (numNewlines == 7 && loopEntry > 0)
                {
                    input = input.Substring(0, loopEntry+1) + "...";
                }
            }
            return input;
        }

        /// <summary>
        /// Every move re-evaluates the tooltip and cursor. Any failure is swallowed so that mouse
        /// tracking keeps working.
        /// </summary>
        private void ListView_MouseMove(System.Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                SetToolTipIfNeeded();
            }
            catch (System.Exception /*tx*/)
            {
            }
        }

        // Handle the discernment of the tooltip that should be shown and also handle
        // performing the text translation for the listview.
        private void SetToolTipIfNeeded()
        {
            // The scope object covers the whole method. defuse() is called on only one path, after
            // the hand cursor is set over a hot-track item, so that the cursor stays once the
            // scope ends.
            using (Helpers.ScopedSetCursorBackToDefault sscbtd = new Helpers.ScopedSetCursorBackToDefault(listView1))
            {
                if (m_LoadedEntries.Count == 0)
                {
                    return;
                }

                System.Drawing.Point screenLocation = listView1.PointToClient(Control.MousePosition);
                // Row under the pointer at the fixed row pitch. For example, with a 20 px header,
                // 13 px font and Y = 62, the row is (62 - 20) / 14 = 3.
                int row = ((screenLocation.Y - listView1.m_headerCtrl.Height) / (m_iFontHeight + 1));
                // A leading "loading" row takes up the first slot, so message rows start one slot
                // lower.
                if (IsShowingLeadingLoadingItem())
                {
                    --row;
                }
                if (row < 0)
                {
                    return;
                }
                // Clamps the row to the last visible row so that pointers in the bottom margin map
                // to it.
                row = Math.Min(row, m_iNumberOfVisibleRows - 1);
                LogMessage rowInfo = null;
                // Walks forward from the top visible message. If fewer messages remain than the
                // row index, the pointer is below the data and the method returns.
                IEnumerator<LogMessage> it = m_LoadedEntries.GetEnumeratorAt(m_firstVisibleMsg, FilteredReader.EScanDirection.eScanForward);
                if (it.MoveNext())
                {
                    int index = 0;
                    LogMessage current = it.Current;
                    for (index = 0; index < row; index++)
                    {
                        if (!it.MoveNext())
                        {
                            break;
                        }
                        current = it.Current;
                    }
                    if (index == row)
                    {
                        rowInfo = current;
                    }
                    else
                    {
                        return;
                    }
                }

                // Match the location to a column
                int iCurrentXVal = 0;
                int colArrayIndex = -1;
                foreach (ColumnHeader col in listView1.m_headerCtrl.Columns)
                {
                    // Finds the first column whose scrolled right edge reaches the pointer. For
                    // example, with widths 100 and 200, a scroll of 50 and X = 120: column 0 ends
                    // at 50 and column 1 ends at 250, so column 1 matches. iCurrentXVal is left at
                    // that column's unscrolled left edge.
                    if ((iCurrentXVal + col.Width - listView1.m_hScroll.Value) >= screenLocation.X)
                    {
                        colArrayIndex = col.Index;
                        break;
                    }
                    iCurrentXVal += col.Width;
                }
                if (colArrayIndex == -1)
                {
                    return;
                }

                // Match the array index against the order of the columns actually being used.
                ColumnDef columnDef = null;
                {
                    // Header columns exist only for definitions with m_usedInCurrentLog set, so
                    // the nth used definition matches header column n.
                    int usedColumnIndex = -1;
                    foreach (ColumnDef colIt in m_colInfo.col_definitions())
                    {
                        if (colIt.m_usedInCurrentLog)
                        {
                            ++usedColumnIndex;
                            if (usedColumnIndex == colArrayIndex)
                            {
                                columnDef = colIt;
                                break;
                            }
                        }
                    }
                }
                if (columnDef == null)
                {
                    return;
                }

                // Perform the necessary setting of the tooltip behaviors.
                System.Drawing.Point modelTipPoint = new System.Drawing.Point();

                // Only the message column does a finer hit test. It looks first for a smart tag
                // under the pointer and otherwise for a hot-track item, rendering the text with
                // the same font and layout the row is painted with.
                if (columnDef.m_type == (uint)ColumnManagement.EColType.eColType_Message)
                {
                    Font currentFont = m_userBookmarks.is_bookmarked(rowInfo.timestamp()) ? bookmarkFont : listView1.Font;
                    using (Graphics graphics = Graphics.FromHwnd(listView1.Handle))
                    {
                        StringFormat strFormat = make_message_column_string_format();
                        string sSource = RenderLogColumnTextMessage(rowInfo, true);
                        // Layout box of the cell: the column's left edge plus 2 px padding, the
                        // row's top below the header, and the column width minus 4 px.
                        RectangleF layoutBounds = new RectangleF(((float)iCurrentXVal) + 2, (float)(listView1.ClientRectangle.Top + listView1.m_headerCtrl.Height + (row * (m_iFontHeight + 1))), ((float)(listView1.m_headerCtrl.Columns[colArrayIndex].Width - 4)), m_iFontHeight);
                        PointF locationToFind = new PointF((float)screenLocation.X, (float)screenLocation.Y);
                        int itemIndex = get_smart_tag_for_location(locationToFind, sSource, graphics, currentFont, layoutBounds, strFormat);
                        if (itemIndex > -1)
                        {
                            // -100000 is a sentinel X that marks a smart-tag hit, with Y holding
                            // the tag's index. No real row can have that value, so the pair never
                            // matches an ordinary (row, column) cell.
                            modelTipPoint = new System.Drawing.Point(-100000, itemIndex);
                        }
                        else
                        {
                            string resultLine = null;
                            bool result = get_hot_track_item_for_location(sSource, screenLocation, graphics, currentFont, layoutBounds, strFormat, ref resultLine);

                            if (result)
                            {
                                listView1.Cursor = Cursors.Hand;
                                sscbtd.defuse();
                            }
                        }
                    }
                }
                // Without a smart-tag hit, the tip key is the (row, column) cell. Cell (0, 0) is
                // also "empty", which simply yields the same point again.
                if (modelTipPoint.IsEmpty)
                {
                    modelTipPoint = new System.Drawing.Point(row, colArrayIndex);
                }
                // The tooltip is rebuilt only when the pointer enters a different cell or tag.
                // This keeps mouse moves within one cell from resetting and re-showing the tip.
                if (!(m_messageTipCell.HasValue && modelTipPoint.X == m_messageTipCell.Value.X && modelTipPoint.Y == m_messageTipCell.Value.Y))
                {
                    m_messageTipCell = modelTipPoint;
                    m_messageTip.Hide(listView1);

                    string tip = string.Empty;
                    string tmpTextTranslate = string.Empty;
                    if (modelTipPoint.X == -100000)
                    {
                        // For a smart tag, a space of 0 lets the popup check below always show the
                        // tag's text.
                        tip = m_smartTagDictionary[modelTipPoint.Y].Value;
                        tmpTextTranslate = tip;
                        m_messageTipSpace = 0;
                    }
                    else
                    {
                        // The displayed tip is the untranslated text, trimmed and cut to seven
                        // lines. The fit test instead uses the translated text flattened to one
                        // line, measured against the column width.
                        tip = AddEllipsesForToolTipText(RenderLogColumnText(columnDef, rowInfo, false).Trim());
                        tmpTextTranslate = RenderLogColumnText(columnDef, rowInfo, true).Replace("\r\n", " ").Replace('\n', ' ');
                        m_messageTipSpace = listView1.m_headerCtrl.Columns[colArrayIndex].Width;
                    }
                    m_messageTip.SetToolTip(listView1, tip);
                    m_messageTipTextTranslated = tmpTextTranslate;
                }
            }
        }

        /// <summary>
        /// Suppresses the tooltip when there is nothing to show, or when the flattened text fits
        /// within m_messageTipSpace. In that case the cell already shows the full text.
        /// </summary>
        private void m_messageTip_Popup(System.Object sender, System.Windows.Forms.PopupEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(m_messageTipTextTranslated))
                {
                    e.Cancel = true;
                    return;
                }
                using (Graphics graphics = Graphics.FromHwnd(this.Handle))
                {
                    StringFormat strFormat = new StringFormat(StringFormatFlags.NoWrap);
                    // Width of the text as a single unwrapped line. For example, 180 px against a
                    // 200 px column cancels the popup, while 240 px lets it show.
                    int lineSpace = (int)graphics.MeasureString(m_messageTipTextTranslated, listView1.Font, new Point(0, 0), strFormat).Width;
                    if (lineSpace <= m_messageTipSpace)
                    {
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception /*ex*/)
            {
            }
        }

        #endregion

        #region Context menu

        // This function determines if the query item is in between the start and end
        // timestamps passed in.
        private bool IndexIsInRange(LogMessage query, LogMessage rangeStart, LogMessage rangeStop)
        {
            // Both distances are measured from the query message by the loaded-entry collection,
            // so the result depends only on their signs.
            int rangeStartDistance = m_LoadedEntries.distance(query, rangeStart);
            int rangeStopDistance = m_LoadedEntries.distance(query, rangeStop);

            // In range when the two distances have different signs, meaning the query lies between
            // the two ends in either order. A distance of zero counts as non-negative. For
            // example, -3 and +2 gives true, while +1 and +4 gives false.
            return !((rangeStartDistance < 0) == (rangeStopDistance < 0));
        }

        /// <summary>
        /// Menu handler. It does nothing unless the sender is an AddFilterMenuItem that carries
        /// filter criteria.
        /// </summary>
        private void AddCurrentMessageToFilter(System.Object sender, EventArgs e)
        {
            AddFilterMenuItem amfi = sender as AddFilterMenuItem;
            if (amfi != null && amfi.filterCriteria != null)
            {
                add_current_message_to_filter_common(amfi.filterCriteria);
            }
        }

        /// <summary>
        /// Convenience overload: uses the default merge behaviour and tries merging.
        /// </summary>
        internal void add_current_message_to_filter_common(ILogFilter ifc)
        {
            add_current_message_to_filter_common(ifc, false);
        }

        /// <summary>
        /// Adds the given filter to the ad-hoc filter set under the entry labelled
        /// DEFAULT_FILTER_NAME, creating or reshaping that entry if needed. It then records the
        /// result for undo and reloads the log from the last focused position.
        /// </summary>
        internal void add_current_message_to_filter_common(ILogFilter ifc, bool useAlternateMergeBehavior, bool attemptMerging = true)
        {
            try
            {
                // The reader thread is stopped first because the loaded entries, selection and
                // seek fields it uses are reset below.
                kill_log_read_thread();

                ILogFilter filter = ILogFilter.create_from_xml(m_filterStringStack1.CurrentAdHocXml);
                // The ad-hoc root must be a container, since new filters are attached beneath it.
                // Otherwise the exception goes to the handler at the end, which reports it and
                // restarts the worker.
                if (null == filter || !(filter is ILogFilterContainer))
                {
                    Debug.Assert(false);
                    throw new Exception("Internal filter structure is corrupt");
                }
                ILogFilterContainer container = filter as ILogFilterContainer;
                List<ILogFilter> first_level = new List<ILogFilter>();
                container.get_sub_operations(first_level);
                ILogFilterContainer potentialIntegrationPointFilter = null;
                // fix defunct filter settings.
                foreach (ILogFilter it in first_level)
                {
                    if (it != null)
                    {
                        // A labelled And at the top level is used as is. Its children are combined
                        // with And.
                        if (it is LogFilterOperatorAnd && (it as LogFilterOperatorAnd).label == DEFAULT_FILTER_NAME)
                        {
                            potentialIntegrationPointFilter = it as ILogFilterContainer;
                            break;
                        }
                        else if (it is LogFilterOperatorOr && (it as LogFilterOperatorOr).label == DEFAULT_FILTER_NAME)
                        {
                            // The default Or filter is wrapped into a default And filter.
                            first_level.Remove(it);
                            (it as LogFilterOperatorOr).label = string.Empty;
                            LogFilterOperatorAnd andFilter = new LogFilterOperatorAnd(it);
                            andFilter.label = DEFAULT_FILTER_NAME;
                            first_level.Add(andFilter);
                            container.sub_operations = first_level;
                            potentialIntegrationPointFilter = andFilter;
                            break;
                        }
                        else if (it is LogFilterOperatorNot)
                        {
                            ILogFilter candidate = (it as LogFilterOperatorNot).sub_operation;
                            if (candidate != null)
                            {
                                // A labelled And under a Not. If the incoming filter is Not(x),
                                // then x is placed in an Or that wraps the old And inside the Not.
                                // By De Morgan's law, Not(Or(And(a, b), x)) equals Not(And(a, b))
                                // And Not(x), so the negated filter is still combined with And.
                                if (candidate is LogFilterOperatorAnd && (candidate as LogFilterOperatorAnd).label == DEFAULT_FILTER_NAME)
                                {
                                    // Not + And is special cased: the Not of the incoming filter is dropped
                                    // and the inner operation is wrapped into an Or that becomes the
                                    // integration point.
                                    if (ifc is LogFilterOperatorNot)
                                    {
                                        ILogFilter sourceSubOp = (ifc as LogFilterOperatorNot).sub_operation;
                                        if (null == sourceSubOp)
                                        {
                                            Debug.Assert(false);
                                            return;
                                        }
                                        ifc = sourceSubOp;
                                        LogFilterOperatorOr orFilter = new LogFilterOperatorOr(candidate);
                                        orFilter.label = DEFAULT_FILTER_NAME;
                                        (candidate as LogFilterOperatorAnd).label = string.Empty;
                                        ((LogFilterOperatorNot)it).sub_operation = orFilter;
                                        potentialIntegrationPointFilter = orFilter;
                                        break;
                                    }
                                    else
                                    {
                                        // The default And filter is moved to the upper level for consistency with filters that are
                                        // not attempting to get integrated into an existing filter.
                                        first_level.Remove(it);
                                        LogFilterOperatorAnd andFilter = new LogFilterOperatorAnd(it);
                                        andFilter.label = DEFAULT_FILTER_NAME;
                                        (candidate as LogFilterOperatorAnd).label = string.Empty;
                                        first_level.Add(andFilter);
                                        container.sub_operations = first_level;
                                        potentialIntegrationPointFilter = andFilter;
                                        break;
                                    }
                                }
                                else if (candidate is LogFilterOperatorOr && (candidate as LogFilterOperatorOr).label == DEFAULT_FILTER_NAME)
                                {
                                    // Not + Or is special cased: the Not of the incoming filter is dropped
                                    // and the inner Or becomes the integration point.
                                    if (ifc is LogFilterOperatorNot)
                                    {
                                        ILogFilter sourceSubOp = (ifc as LogFilterOperatorNot).sub_operation;
                                        if (null == sourceSubOp)
                                        {
                                            Debug.Assert(false);
                                            return;
                                        }
                                        ifc = sourceSubOp;
                                        potentialIntegrationPointFilter = (candidate as LogFilterOperatorOr);
                                        break;
                                    }
                                    else
                                    {
                                        // The default And filter is moved to the upper level for consistency with filters that are
                                        // not attempting to get integrated into an existing filter.
                                        first_level.Remove(it);
                                        LogFilterOperatorAnd andFilter = new LogFilterOperatorAnd(it);
                                        andFilter.label = DEFAULT_FILTER_NAME;
                                        (candidate as LogFilterOperatorOr).label = string.Empty;
                                        first_level.Add(andFilter);
                                        container.sub_operations = first_level;
                                        potentialIntegrationPointFilter = andFilter;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                // No usable labelled entry was found, so an empty labelled And is appended at the
                // top level to receive the new filter.
                if (null == potentialIntegrationPointFilter)
                {
                    // Create and label a filter for us to play with if we couldn't find one that is employed
                    // by the user.
                    LogFilterOperatorAnd andFilter = new LogFilterOperatorAnd();
                    andFilter.label = DEFAULT_FILTER_NAME;
                    first_level.Add(andFilter);
                    container.sub_operations = first_level;
                    potentialIntegrationPointFilter = andFilter;
                }
                // Tack the filter parameter onto our integration point, either fully enabled in the filter
                // set or mixed with the current settings.
                List<ILogFilter> secondLevel = new List<ILogFilter>();
                potentialIntegrationPointFilter.get_sub_operations(secondLevel);
                // If the integration point was switched off, all its existing children are
                // disabled before it is switched on. The only active child is then the one that
                // gets added or merged below.
                if (!(potentialIntegrationPointFilter.is_enabled()))
                {
                    foreach (ILogFilter each in secondLevel)
                    {
                        each.enabled = false;
                    }
                    potentialIntegrationPointFilter.enabled = true;
                }
                bool added = false;
                if (attemptMerging)
                {
                    // The first child that accepts the merge is enabled and the search stops. If
                    // no child accepts, or merging is skipped, the filter is appended as a new
                    // child.
                    foreach (ILogFilter fit in secondLevel)
                    {
                        if (Helpers.merge_into(fit, ifc, useAlternateMergeBehavior))
                        {
                            fit.enabled = true;
                            added = true;
                            break;
                        }
                    }
                }
                if (!added)
                {
                    secondLevel.Add(ifc);
                    potentialIntegrationPointFilter.sub_operations = secondLevel;
                }

                // The root was edited in place through container and the integration point, so its
                // XML is the new ad-hoc set. It is pushed along with the unchanged named set.
                PushThisFilterOntoUndoStack(m_filterStringStack1.CurrentNamedXml, filter.to_xml());
                ILogFilter builtFilter = ILogFilter.create_from_xml(m_filterStringStack1.CurrentCombinedXml);

                // From here on, the same reset sequence as the global time-range change runs. The
                // loaded window, selection and known begin/end markers are cleared so that the
                // reader rebuilds them under the new filter.
                m_uCurrentNumberingSchema += 1;
                m_bLogHasNoRows = false;
                m_bShowLeadingLoadingRow = false;
                m_bShowTrailingLoadingRow = false;
                m_LoadedEntries.Clear();
                m_SelectedItems.Clear();
                m_LoadedEntries.knownBOD = null;
                m_LoadedEntries.knownEOD = null;
                // Seek to last known position
                if (null == m_LastFocusedTimestamp)
                {
                    // This causes a bottom focus, top of the window seek.
                    m_InterfaceReadThreadTask = LogReaderThreadInfo.ETask.eTaskSeekBegin;
                    m_InterfaceReadThreadTime = null;
                }
                else
                {
                    m_InterfaceReadThreadTask = LogReaderThreadInfo.ETask.eTaskSeekTime;
                    m_InterfaceReadThreadTime = new MessageTimestamp(m_LastFocusedTimestamp);
                }
                m_firstVisibleMsg = null;
                m_focusedMessage = null;
                // The anchor is set from m_focusedMessage, which was just set to null, so both end
                // up null.
                m_anchoredItem = m_focusedMessage;
                UpdateLogTimestampRange(m_tmWholeLogStart, m_tmWholeLogEnd);

                // Invalidate all items in case this is a view selection change.
                InvalidateAllItems();

                // Ensure that the interface has knowledge that all selections became deselected
                // and the focused item has been transferred to 'null'
                InternalFocusedItemChanged();
                // Notifications are sent after the state is cleared so that listeners see no focus
                // and no selection. The worker restart comes last, once every field it reads is
                // set.
                InternalSelectedItemsChanged();
                rebuild_all_filter_objects_and_start_worker_thread();
            }
            catch (Exception tx)
            {
                ShowStandardException(tx, "An exception occured while modifying the current filter.");
                // The reader was stopped at the start, so it is restarted even after a failure to
                // keep the view loading.
                rebuild_all_filter_objects_and_start_worker_thread();
            }
        }

        /// <summary>
        /// Applies a low/high time clamp taken from the clicked menu item's Tag, then reloads the
        /// view only when at least one limit was given.
        /// </summary>
        private void SetGlobalTimeRangeLimits(System.Object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
                // The Tag has the form "low|high" with decimal time values, and either side may be
                // empty. For example, "1000|" sets only the low clamp to 1000.
                string limits = tsmi.Tag as string;
                // Split the string into two components.  '|' is the delimeter, it is guaranteed to exist.
                int index = limits.IndexOf('|');
                string lowlimit = limits.Substring(0, index);
                string hilimit = limits.Substring(index + 1);

                // If one or the other is empty, that limit is left unchanged.
                if (lowlimit != string.Empty || hilimit != string.Empty)
                {
                    if (lowlimit != string.Empty)
                    {
                        // Convert.ToUInt64 throws on text that is not a number. That exception
                        // reaches the handler below before any reload has started.
                        ulong llimit = System.Convert.ToUInt64(lowlimit);
                        m_tmGlobalTimeClampLo.m_TimeValue = llimit;
                    }

                    if (hilimit != string.Empty)
                    {
                        ulong hlimit = System.Convert.ToUInt64(hilimit);
                        m_tmGlobalTimeClampHi.m_TimeValue = hlimit;
                    }

                    // This follows the same reset-and-reload order as the filter change: stop the
                    // reader, clear state, choose the seek target, notify, restart.
                    kill_log_read_thread();

                    m_uCurrentNumberingSchema += 1;
                    m_bLogHasNoRows = false;
                    m_bShowLeadingLoadingRow = false;
                    m_bShowTrailingLoadingRow = false;
                    m_LoadedEntries.Clear();
                    m_SelectedItems.Clear();
                    m_LoadedEntries.knownBOD = null;
                    m_LoadedEntries.knownEOD = null;
                    // Seek to last known position
                    if (null == m_LastFocusedTimestamp)
                    {
                        // This causes a bottom focus, top of the window seek.
                        m_InterfaceReadThreadTask = LogReaderThreadInfo.ETask.eTaskSeekBegin;
                        m_InterfaceReadThreadTime = null;
                    }
                    else
                    {
                        m_InterfaceReadThreadTask = LogReaderThreadInfo.ETask.eTaskSeekTime;
                        m_InterfaceReadThreadTime = new MessageTimestamp(m_LastFocusedTimestamp);
                    }
                    m_firstVisibleMsg = null;
                    m_focusedMessage = null;
                    m_anchoredItem = m_focusedMessage;
                    UpdateLogTimestampRange(m_tmWholeLogStart, m_tmWholeLogEnd);

                    // Invalidate all items in case this is a view selection change.
                    InvalidateAllItems();

                    // Ensure that the interface has knowledge that all selections became deselected
                    // and the focused item has been transferred to 'null'
                    InternalFocusedItemChanged();
                    InternalSelectedItemsChanged();
                    rebuild_all_filter_objects_and_start_worker_thread();
                }

                bool loClear = m_tmGlobalTimeClampLo.m_TimeValue == m_tmWholeLogStart.m_time.m_TimeValue;
                // Operator precedence makes this !(loClear && high == REALLY_HIGH_TIME_VALUE). The
                // unset button is enabled unless both clamps are at their defaults, and this is
                // updated even when no limit changed.
                buttonGlobalTimeRangeUnset.Enabled = loClear && m_tmGlobalTimeClampHi.m_TimeValue == REALLY_HIGH_TIME_VALUE ? false : true;
            }
            catch (Exception tx)
            {
                ShowStandardException(tx, "An error occured while modifying the global time range.");
            }

        }
        #endregion

        #region Selection handling

        /// <summary>
        /// Adds the item to the selection set if it is non-null and not already present. It returns
        /// whether the set changed and repaints the row first only when FLAG_INVALIDATE is set.
        /// </summary>
        internal bool InternalSelectItem(LogMessage item, InvalidateFlags flags)
        {
            bool changed = false;
            if (null != item && !m_SelectedItems.Contains(item))
            {
                if ((flags & InvalidateFlags.FLAG_INVALIDATE) > 0)
                {
                    InvalidateItem(item);
                }
                m_SelectedItems.Add(item);
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Mirror of InternalSelectItem: removes only a non-null item that is present, returns
        /// whether the set changed, and invalidates when asked.
        /// </summary>
        internal bool InternalClearSelectedItem(LogMessage item, InvalidateFlags flags)
        {
            bool changed = false;
            if (null != item && m_SelectedItems.Contains(item))
            {
                if ((flags & InvalidateFlags.FLAG_INVALIDATE) > 0)
                {
                    InvalidateItem(item);
                }
                m_SelectedItems.Remove(item);
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Clears the whole selection but repaints only the selected rows currently on screen.
        /// Off-screen selections are dropped without invalidation.
        /// </summary>
        internal void InternalClearSelectedItemsWithInvalidate()
        {
            if (!m_SelectedItems.is_empty())
            {
                int formOffset = IsShowingLeadingLoadingItem() ? 1 : 0;
                IEnumerator<LogMessage> it = m_LoadedEntries.GetEnumeratorAt(m_firstVisibleMsg, FilteredReader.EScanDirection.eScanForward);
                if (it.MoveNext())
                {
                    // The loop covers m_iNumberOfVisibleRows + 1 rows starting at the top message.
                    // It stops early if the loaded entries run out.
                    for (int i = 0; i <= m_iNumberOfVisibleRows; i++)
                    {
                        LogMessage curItem = it.Current;
                        if (m_SelectedItems.Contains(curItem))
                        {
                            // Rows are invalidated by screen slot, shifted one down when the
                            // leading loading row is shown.
                            InvalidateItem(i + formOffset);
                        }
                        if (!it.MoveNext())
                        {
                            break;
                        }
                    }
                }
                m_SelectedItems.Clear();
            }
        }

        #endregion

        #region Scroll handling

        // This function updates the scroll thumb in the manner required at runtime by the interface.
        internal void UpdateScrollThumb()
        {
            // Sets the thumb from the top visible message, or else from the first loaded entry. If
            // nothing is loaded, the thumb is left unchanged.
            if (m_firstVisibleMsg != null)
            {
                UpdateScrollThumb(m_firstVisibleMsg.timestamp());
            }
            else if (m_LoadedEntries.Count > 0)
            {
                UpdateScrollThumb(m_LoadedEntries.front().timestamp());
            }
        }

        // This function updates the scroll thumb in the manner required at runtime by the interface.
        private void UpdateScrollThumb(MessageTimestamp timestamp)
        {
            // The thumb is the elapsed time since the log start, in milliseconds, divided by
            // m_vscrollFactor. For example, 5000 ms with a factor of 10 gives 500.
            // ListView_HandleOnVScrollThumbTrack applies the inverse mapping.
            int iNewThumb = (int)((timestamp.m_time.m_TimeValue - m_timestampBegin.m_time.m_TimeValue) / NS_IN_ONE_MS / (ulong)m_vscrollFactor);
            iNewThumb = Math.Min(iNewThumb, listView1.m_vScroll.Maximum);
            iNewThumb = Math.Max(iNewThumb, listView1.m_vScroll.Minimum);
            // The scroll bar value is written only when it differs.
            if (iNewThumb != listView1.m_vScroll.Value)
            {
                listView1.m_vScroll.Value = iNewThumb;
            }
        }

        /// <summary>
        /// Lays out the header and both scroll bars inside the list's client area, recomputes how
        /// many rows fit, and updates the horizontal scroll range.
        /// </summary>
        internal void ListView_OnResize(EventArgs e)
        {
            try
            {
                int iPreviousNumberOfVisibleRows = m_iNumberOfVisibleRows;
                System.Drawing.Rectangle rcClientArea = listView1.ClientRectangle;
                // The header is widened by the current horizontal offset so that its right edge
                // still reaches the client edge while it is shifted left.
                listView1.m_headerCtrl.Width = rcClientArea.Width + HorzScrollHackValue(listView1.m_hScroll.Value, listView1.m_hScroll);
                listView1.m_vScroll.Left = rcClientArea.Right - listView1.m_vScroll.Width;
                listView1.m_vScroll.Top = rcClientArea.Top + listView1.m_headerCtrl.Height;
                listView1.m_vScroll.Height = rcClientArea.Bottom - rcClientArea.Top - listView1.m_headerCtrl.Bottom - listView1.m_hScroll.Height;
                listView1.m_hScroll.Left = 0;
                listView1.m_hScroll.Top = rcClientArea.Bottom - listView1.m_hScroll.Height;
                listView1.m_hScroll.Width = rcClientArea.Width - listView1.m_vScroll.Width;
                // Rows that fit between the header and the horizontal bar. For example, with
                // height 400, header 20, bar 17 and font 13: 363 / 14 = 25 rows.
                m_iNumberOfVisibleRows = (rcClientArea.Height - listView1.m_headerCtrl.Height - listView1.m_hScroll.Height) / (m_iFontHeight + 1);

                // This value must be greater than '0' so that the interface will continue to function.
                m_iNumberOfVisibleRows = Math.Max(m_iNumberOfVisibleRows, 1);

                // Only growth after initialization triggers a seek. The new bottom rows then need
                // entries loaded, whereas shrinking just shows fewer rows.
                if (m_iNumberOfVisibleRows > iPreviousNumberOfVisibleRows && m_bInitializeComplete)
                {
                    try
                    {
                        ScrollSeekTopIndex();
                    }
                    catch (System.Exception /*tx*/)
                    {
                    }
                }

                InvalidateAllItems();

                // Update the horizontal scroll limits
                if (m_colInfo != null)
                {
                    int totalWidthOfAllVisibleColumns = 0;
                    foreach (ColumnDef colIt in m_colInfo.col_definitions())
                    {
                        if (colIt.m_usedInCurrentLog)
                        {
                            totalWidthOfAllVisibleColumns += (int)colIt.m_width;
                        }
                    }

                    // The horizontal range comes from the summed widths of the columns used in
                    // this log. If it changes, the value is clamped into the new range and the
                    // header is repositioned through the horizontal scroll handler.
                    int newScrollMax = HorzScrollMax(totalWidthOfAllVisibleColumns);
                    if (newScrollMax != listView1.m_hScroll.Maximum)
                    {
                        listView1.m_hScroll.Maximum = newScrollMax;
                        listView1.m_hScroll.Value = Math.Min(listView1.m_hScroll.Value, listView1.m_hScroll.Maximum);

                        ListView_HandleOnHScroll(listView1, new ScrollEventArgs(ScrollEventType.SmallIncrement, listView1.m_hScroll.Value));
                    }
                }
            }
            catch (System.Exception /*tx*/)
            {
            }
        }

        /// <summary>
        /// Moves the header left by the scrolled amount and widens it to match, then repaints the
        /// header and all rows at once so they stay aligned. For example, an offset of 50 in a 600
        /// px client gives Left = -50 and Width = 650.
        /// </summary>
        internal void ListView_HandleOnHScroll(System.Object sender, ScrollEventArgs e)
        {
            try
            {
                // Because of z-ordering issues in the toplevel control handler objects,
                // we have to force repainting of the points.
                listView1.m_headerCtrl.Left = -HorzScrollHackValue(listView1.m_hScroll.Value, listView1.m_hScroll);
                listView1.m_headerCtrl.Width = (listView1.ClientRectangle.Width) - (listView1.m_headerCtrl.Left);
                listView1.m_headerCtrl.Update();
                InvalidateAllItems();
                listView1.Update();
            }
            catch (System.Exception /*tx*/)
            {
            }
        }

        /// <summary>
        /// Sends vertical scroll events to their handlers. While a thumb drag tip is open, only
        /// ThumbTrack and EndScroll are acted on.
        /// </summary>
        private void ListView_HandleOnVScroll(System.Object sender, System.Windows.Forms.ScrollEventArgs e)
        {
            try
            {
                if (e.Type == ScrollEventType.ThumbTrack)
                {
                    ListView_HandleOnVScrollThumbTrack(e);
                }
                else if (e.Type == ScrollEventType.EndScroll && m_scrollTip != null)
                {
                    m_scrollTip.Hide(listView1.m_vScroll);
                    m_scrollTip = null;
                    ListView_HandleOnVScrollEndScroll(e);
                }
                else if (null == m_scrollTip)
                {
                    switch (e.Type)
                    {
                        case ScrollEventType.First:
                        case ScrollEventType.Last:
                            ListView_HandleOnVScrollFirstLast(e);
                            break;

                        case ScrollEventType.LargeDecrement:
                        case ScrollEventType.LargeIncrement:
                            {
                                // One page is the visible rows minus one, so one row overlaps,
                                // with a minimum of 1. For example, 25 visible rows page by 24.
                                int parameter = (((e.Type == ScrollEventType.LargeIncrement) ? 1 : (-1)) * Math.Max(m_iNumberOfVisibleRows - 1, 1));
                                ListView_HandleOnVScrollSequential(parameter);
                                // Writing back the bar's current value keeps the scroll bar on the
                                // position this code set, instead of the value it computed itself.
                                e.NewValue = listView1.m_vScroll.Value;
                            }
                            break;

                        case ScrollEventType.SmallIncrement:
                        case ScrollEventType.SmallDecrement:
                            {
                                int parameter = (e.Type == ScrollEventType.SmallIncrement) ? 1 : (-1);
                                ListView_HandleOnVScrollSequential(parameter);
                                e.NewValue = listView1.m_vScroll.Value;
                            }
                            break;

                        case ScrollEventType.EndScroll:
                            break;
                    }
                }
            }
            catch (System.Exception /*tx*/)
            {
            }
        }

        /// <summary>
        /// While the thumb is dragged, shows the timestamp the thumb points at together with a
        /// time-zone letter.
        /// </summary>
        private void ListView_HandleOnVScrollThumbTrack(System.Windows.Forms.ScrollEventArgs e)
        {
            if (m_scrollTip == null)
            {
                m_scrollTip = new System.Windows.Forms.ToolTip();
                m_scrollTipPos.X = listView1.m_vScroll.Width;
                // The tip position is fixed when the drag starts: just right of the bar's left
                // edge, at a height in proportion to the thumb. For example, value 250 in a range
                // of 1000 on a 400 px bar is placed 100 px below the bar's top.
                m_scrollTipPos.Y = listView1.m_vScroll.Top + (int)(((float)listView1.m_vScroll.Value / (float)(listView1.m_vScroll.Maximum - listView1.m_vScroll.Minimum)) * listView1.m_vScroll.Height);
            }
            // Day-aware formatting is used when the log spans more than 25 hours.
            bool bUseDayTimes = ((m_timestampEnd.m_time.m_TimeValue - m_timestampBegin.m_time.m_TimeValue) / NS_IN_ONE_HR) > (24 + 1);
            // Inverse of UpdateScrollThumb: the thumb value times m_vscrollFactor gives
            // milliseconds after the log start, which are converted back to time units.
            ulong timestamp = m_timestampBegin.m_time.m_TimeValue + ((ulong)e.NewValue * NS_IN_ONE_MS * (ulong)m_vscrollFactor);
            string sTimestamp = Helpers.timestamp_as_string(timestamp, m_EffectiveZoneOffset, bUseDayTimes);
            string sZoneDesignator;
            // The letter follows the view option: L for the user's local time, C for the log's
            // local time, U for UTC, and ? for any other value.
            switch (TimeZoneOption)
            {
                case TimeZoneViewOption.eTimeZoneMyLocal:
                    {
                        sZoneDesignator = "L";
                    }
                    break;

                case TimeZoneViewOption.eTimeZoneLogLocal:
                    {
                        sZoneDesignator = "C";
                    }
                    break;

                case TimeZoneViewOption.eTimeZoneUTC:
                    {
                        sZoneDesignator = "U";
                    }
                    break;

                default:
                    {
                        sZoneDesignator = "?";
                    }
                    break;
            }
            string scrollTipText = string.Format("{0} ({1})", sTimestamp, sZoneDesignator);
            m_scrollTip.Show(scrollTipText, listView1.m_vScroll, m_scrollTipPos);
        }

        private void ListView_HandleOnVScrollFirstLast(System.Windows.Forms.ScrollEventArgs e)
        {
        }

        // This function scrolls the entries sequentially either 'up' or 'down'
        // this function is used in the m_vScroll OnScroll handler.
        internal void ListView_HandleOnVScrollSequential(int iScrollAmount)
        {
            // A zero count, or no loaded entries, leaves the view unchanged.
            if (0 == iScrollAmount || 0 == m_LoadedEntries.Count)
            {
                return;
            }

            LogMessage destinationTimestamp = m_firstVisibleMsg;
            IEnumerator<LogMessage> it = m_LoadedEntries.GetEnumeratorAt(destinationTimestamp, iScrollAmount < 0 ? FilteredReader.EScanDirection.eScanBackwards : FilteredReader.EScanDirection.eScanForward);
            // The first MoveNext positions the enumerator at the start message. Each later one
            // advances by one row and stops early at the end of the loaded entries.
            it.MoveNext();
            iScrollAmount = Math.Abs(iScrollAmount);
            for (int i = 0; i < iScrollAmount; i++)
            {
                if (!it.MoveNext())
                {
                    break;
                }
                destinationTimestamp = it.Current;
            }

            // We may have a transient known BOD iff we did not have leading/loading.
            if (destinationTimestamp.equals(m_firstVisibleMsg))
            {
                if (!IsShowingLeadingLoadingItem())
                {
                    m_bShowLeadingLoadingRow = true;
                    // This transient display state needs to be refreshed.
                    if (IsShowingLeadingLoadingItem())
                    {
                        InvalidateAllItems();
                    }
                }
            }
            else
            {
                // The new top message is stored first because ScrollSeekTopIndex works from it.
                // Its failures are ignored so that the repaint still happens.
                m_firstVisibleMsg = destinationTimestamp;
                try
                {
                    ScrollSeekTopIndex();
                }
                catch (System.Exception /*tx*/)
                {
                }
                InvalidateAllItems();
            }
        }

        #endregion
    }
}
