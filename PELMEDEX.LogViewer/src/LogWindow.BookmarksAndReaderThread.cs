using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Media;
using System.Threading;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
    public partial class LogWindow : Form
    {
        private const ulong NS_IN_ONE_DAY = NS_IN_ONE_HR * 24;

        /// <summary>
        /// Backing fields of the reader events declared in LogWindow.OpeningAndReaderEvents.cs
        /// (m_LogSeekDataReady3 ... m_LogDisplayString); the reader thread raises them through
        /// BeginInvoke/Invoke.
        /// </summary>
        private LogSeekDataReady3Handler m_LogSeekDataReady3Handlers;
        private LogSeekDataBoundsHandler m_LogSeekDataBoundsHandlers;
        private LogSeekDataEmptyHandler m_LogSeekDataEmptyHandlers;
        private LogLookupReaderThreadInfoHandler m_LogLookupReaderThreadInfoHandlers;
        private LogDisplayStringHandler m_LogDisplayStringHandlers;

        /// <summary>
        /// Visible index of the header column the header context menu was opened over, -1 when
        /// it was opened beside the columns.
        /// </summary>
        private int m_headerMenuColumnIndex = -1;

        #region Standard messages
        public static void ShowStandardException(Exception ex)
        {
            ShowStandardException(ex, "An unexpected error occurred.");
        }

        public static void ShowStandardException(Exception ex, string strCustomMessage)
        {
            System.Text.StringBuilder message = new System.Text.StringBuilder();
            message.Append(strCustomMessage);

            // The full exception text, including the stack trace, is added only when the exception
            // has a message.
            if (ex != null && ex.Message != null && ex.Message != string.Empty)
            {
                message.Append("\nThe native error is:\n");
                message.Append(ex.ToString());
            }

            ShowStandardException(message.ToString());
        }

        public static void ShowStandardException(string strCustomMessage)
        {
            MessageBox.Show(strCustomMessage, "PELMEDEX Log Viewer", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        public static string GetTimeOutOfOrderWarning()
        {
            return "The timestamps in this log are not in order, so the search could not be completed. "
                + "Searches and jumps by time need the messages of a log to be in time order.";
        }
        #endregion

        #region Reader thread
        /// <summary>
        /// The background reader loop. It sleeps until woken, asks the GUI thread what to read
        /// (HandleLogLookupReaderThreadInfo, synchronously), reads it on its own cursor, and posts
        /// the result back: an entry (HandleLogEntryAvailable3), a reached bound
        /// (HandleLogSeekDataBounds) or an empty log (HandleLogSeekDataEmpty). It ends when the
        /// exit event is set or the window is gone.
        /// </summary>
        private void LogReadingThread(object p)
        {
            WorkerThreadThreadParams parms = (WorkerThreadThreadParams)p;
            ILogReader reader = parms.logReader;
            ReaderControl readerControl = parms.readerControl;

            //This string will show in a debugger during multi-treaded debugging
            Thread.CurrentThread.Name = "LogReadingThread";
            Thread.CurrentThread.IsBackground = true;

            while (true)
            {
                // Index 1 (exit) wins only when no wake-up is pending, the same as the search thread.
                if (WaitHandle.WaitAny(new WaitHandle[] { parms.hWakeUp, parms.hExitThread }) != 0)
                    break;
                if (parms.hExitThread.WaitOne(0))
                    break;

                // Reset before asking, so a wake-up set while the work is looked up is not lost.
                parms.hWakeUp.Reset();
                readerControl.reset_cancel_operation();

                LogReaderThreadInfo info = new LogReaderThreadInfo();
                try
                {
                    Invoke(m_LogLookupReaderThreadInfoHandlers, new object[] { this, info });
                }
                catch (Exception)
                {
                    // The window is closing or the request could not be built: wait for the next
                    // wake-up, or stop when the window is gone.
                    if (IsDisposed || !IsHandleCreated)
                        break;
                    continue;
                }

                if (info.eTask == LogReaderThreadInfo.ETask.eTaskNoop)
                    continue;

                try
                {
                    LogMessage msg = new LogMessage();
                    bool found;
                    switch (info.eTask)
                    {
                        case LogReaderThreadInfo.ETask.eTaskSeekBegin:
                            found = reader.seek_first(msg, readerControl);
                            break;
                        case LogReaderThreadInfo.ETask.eTaskSeekEnd:
                            found = reader.seek_last(msg, readerControl);
                            break;
                        case LogReaderThreadInfo.ETask.eTaskSeekTime:
                            // A time past the last message lands on the last message.
                            found = reader.seek_timestamp(info.timeTaskTime, msg, readerControl)
                                || reader.seek_last(msg, readerControl);
                            break;
                        default:
                            // Step from the reference to its neighbour: referenceIsPrev means the
                            // wanted entry follows the reference.
                            found = reader.seek_bookmark(info.bookmarkReference, msg, readerControl)
                                && (info.referenceIsPrev ? reader.next(msg, readerControl) : reader.prev(msg, readerControl));
                            break;
                    }

                    // A cancelled read says nothing about the log; the GUI has new work waiting.
                    if (readerControl.is_cancel_operation_set())
                    {
                        parms.hWakeUp.Set();
                        continue;
                    }

                    if (found)
                        BeginInvoke(m_LogSeekDataReady3Handlers, new object[] { this, info, msg });
                    else if (info.eTask == LogReaderThreadInfo.ETask.eTaskNormal)
                        BeginInvoke(m_LogSeekDataBoundsHandlers, new object[] { this, info });
                    else
                        BeginInvoke(m_LogSeekDataEmptyHandlers, new object[] { this, info.uNumberingSchema });

                    // Keep reading until the GUI answers with a noop.
                    parms.hWakeUp.Set();
                }
                catch (Exception ex)
                {
                    if (IsDisposed || !IsHandleCreated || parms.hExitThread.WaitOne(0))
                        break;
                    // Reported once; the thread then sleeps until the GUI wakes it again.
                    try
                    {
                        BeginInvoke(m_LogDisplayStringHandlers, new object[] { this, "An error occurred while reading the log:\n" + ex.Message,
                            MessageBoxIcon.Error, MessageBoxButtons.OK });
                    }
                    catch (Exception)
                    {
                        break;
                    }
                }
            }
        }

        private void SetKnownBeginOfData(LogMessage msg)
        {
            m_LoadedEntries.knownBOD = msg;
        }

        private void SetKnownBeginOfData(BinLogBookmark bookmark)
        {
            m_LoadedEntries.knownBOD = m_LoadedEntries[bookmark];
        }

        private void SetKnownEndOfData(LogMessage msg)
        {
            m_LoadedEntries.knownEOD = msg;
        }

        private void SetKnownEndOfData(BinLogBookmark bookmark)
        {
            m_LoadedEntries.knownEOD = m_LoadedEntries[bookmark];
        }

        /// <summary>
        /// The "Loading..." row above the data is shown only while the start of the log is not
        /// loaded.
        /// </summary>
        private bool IsShowingLeadingLoadingItem()
        {
            return m_bShowLeadingLoadingRow && !m_LoadedEntries.IsLoadedBOD;
        }

        private bool IsShowingTrailingLoadingItem()
        {
            return m_bShowTrailingLoadingRow && !m_LoadedEntries.IsLoadedEOD;
        }
        #endregion

        #region Time range and scrolling
        /// <summary>
        /// Sets the span the vertical scroll bar stands for. One scroll unit is m_vscrollFactor
        /// milliseconds, chosen so the range fits an int.
        /// </summary>
        private void UpdateLogTimestampRange(MessageTimestamp begin, MessageTimestamp end)
        {
            m_timestampBegin = new MessageTimestamp(begin);
            m_timestampEnd = new MessageTimestamp(end);
            UpdateVScrollRange();
        }

        private void UpdateLogTimestampRange(MessageTimestamp timestamp, bool isBegin)
        {
            if (isBegin)
                m_timestampBegin = new MessageTimestamp(timestamp);
            else
                m_timestampEnd = new MessageTimestamp(timestamp);
            UpdateVScrollRange();
        }

        private void UpdateVScrollRange()
        {
            ulong spanMs = 0;
            if (m_timestampEnd.m_time.m_TimeValue > m_timestampBegin.m_time.m_TimeValue)
                spanMs = (m_timestampEnd.m_time.m_TimeValue - m_timestampBegin.m_time.m_TimeValue) / NS_IN_ONE_MS;
            const ulong maxUnits = int.MaxValue / 2;
            m_vscrollFactor = (int)(spanMs / maxUnits) + 1;
            listView1.m_vScroll.Minimum = 0;
            listView1.m_vScroll.Maximum = (int)(spanMs / (ulong)m_vscrollFactor) + 2;
            UpdateScrollThumb();
        }

        /// <summary>
        /// The end of a thumb drag seeks to the time the thumb stands for.
        /// </summary>
        private void ListView_HandleOnVScrollEndScroll(ScrollEventArgs e)
        {
            ulong timestamp = m_timestampBegin.m_time.m_TimeValue + ((ulong)listView1.m_vScroll.Value * NS_IN_ONE_MS * (ulong)m_vscrollFactor);
            ScrollSeekTimestamp(new MessageTimestamp(timestamp));
        }

        /// <summary>
        /// The pixel offset of the rows and header for a horizontal scroll value. A value set from
        /// code may go up to Maximum, past the last position a user can scroll to; it is clamped
        /// to that last position.
        /// </summary>
        private int HorzScrollHackValue(int value, HScrollBar bar)
        {
            int lastPosition = Math.Max(bar.Maximum - bar.LargeChange + 1, 0);
            return Math.Max(Math.Min(value, lastPosition), 0);
        }

        /// <summary>
        /// The horizontal scroll maximum for columns of the given total width: one page is the
        /// width of the row area.
        /// </summary>
        private int HorzScrollMax(int totalVisibleColumnWidth)
        {
            int pageWidth = Math.Max(listView1.ClientRectangle.Width - listView1.m_vScroll.Width, 1);
            listView1.m_hScroll.LargeChange = pageWidth;
            listView1.m_hScroll.SmallChange = Math.Max(m_iFontHeight, 1);
            return Math.Max(totalVisibleColumnWidth, pageWidth) - 1;
        }
        #endregion

        #region Rendering and columns
        /// <summary>
        /// Row height, bookmark font, colour mapper and column set for the list; the list's font
        /// changes are followed from here on.
        /// </summary>
        private void InitializeRendering()
        {
            m_iFontHeight = listView1.Font.Height;
            bookmarkFont = new Font(listView1.Font, FontStyle.Bold | FontStyle.Underline);
            m_valueToColorMapper = new ValueToColorMapper();
            m_colInfo = new ColumnManagement();
            listView1.FontChanged += new EventHandler(ListView_FontChanged);
            listView1.m_headerCtrl.ColumnWidthChanged += new ColumnWidthChangedEventHandler(ListView_HeaderColumnWidthChanged);
        }

        /// <summary>
        /// Rebuilds the header from the columns used in this log, rebuilds the "color by column"
        /// menu, and colours by the column (or mode) named coloringName again.
        /// </summary>
        private void RefreshColumnConfig(string coloringName)
        {
            m_bInColumnReconfig = true;
            try
            {
                listView1.m_headerCtrl.Columns.Clear();
                colorColumnToolStripMenuItem.DropDownItems.Clear();
                colorColumnToolStripMenuItem.DropDownItems.Add(COLUMN_COLOR_NONE_NAME, null, new EventHandler(colorColumnToolStripMenuSubItem_Click));
                m_colToColor = -1;
                ArrayList defs = m_colInfo.col_definitions();
                for (int i = 0; i < defs.Count; i++)
                {
                    ColumnDef def = (ColumnDef)defs[i];
                    if (!def.m_usedInCurrentLog)
                        continue;
                    ColumnHeader header = listView1.m_headerCtrl.Columns.Add(def.m_name, (int)def.m_width, def.m_align);
                    colorColumnToolStripMenuItem.DropDownItems.Add(def.m_name, null, new EventHandler(colorColumnToolStripMenuSubItem_Click));
                    if (def.m_name == coloringName)
                    {
                        m_colToColor = i;
                        header.ImageIndex = listView1.COLUMN_HEADER_IMAGE_COLORED;
                    }
                }
                colorColumnToolStripMenuItem.DropDownItems.Add(COLUMN_COLOR_ON_REGEX_NAME, null, new EventHandler(colorColumnToolStripMenuSubItem_Click));
                colorColumnToolStripMenuItem.DropDownItems.Add(COLUMN_COLOR_ON_FILTER_NAME, null, new EventHandler(colorColumnToolStripMenuSubItem_Click));
                if (coloringName == COLUMN_COLOR_ON_REGEX_NAME)
                    m_colToColor = COLUMN_COLOR_ON_REGEX_INDEX;
                else if (coloringName == COLUMN_COLOR_ON_FILTER_NAME)
                    m_colToColor = COLUMN_COLOR_ON_FILTER_INDX;
                m_valueToColorMapper.reset_color_tables();
            }
            finally
            {
                m_bInColumnReconfig = false;
            }
            ListView_OnResize(EventArgs.Empty);
            InvalidateAllItems();
        }

        /// <summary>
        /// The name of the current colouring, as RefreshColumnConfig takes it.
        /// </summary>
        private string current_coloring_name()
        {
            if (m_colToColor > -1)
                return (m_colInfo.col_definitions()[m_colToColor] as ColumnDef).m_name;
            if (m_colToColor == COLUMN_COLOR_ON_REGEX_INDEX)
                return COLUMN_COLOR_ON_REGEX_NAME;
            if (m_colToColor == COLUMN_COLOR_ON_FILTER_INDX)
                return COLUMN_COLOR_ON_FILTER_NAME;
            return string.Empty;
        }

        /// <summary>
        /// A divider dragged in the header sets the width the rows are drawn with.
        /// </summary>
        private void ListView_HeaderColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            if (m_bInColumnReconfig)
                return;
            ColumnDef def = m_colInfo.get_visible_column_at(e.ColumnIndex);
            if (def != null)
            {
                def.m_width = (uint)Math.Max(listView1.m_headerCtrl.Columns[e.ColumnIndex].Width, 0);
                ListView_OnResize(EventArgs.Empty);
                InvalidateAllItems();
            }
        }

        /// <summary>
        /// The header keeps its own order; the move is applied to the column definitions after the
        /// event, and the header is then rebuilt from them.
        /// </summary>
        private void ListView_HeaderColumnReordered(object sender, ColumnReorderedEventArgs e)
        {
            e.Cancel = true;
            BeginInvoke(new HeaderColumnReorderdHandler(move_column), new object[] { e.OldDisplayIndex, e.NewDisplayIndex });
        }

        private void move_column(int oldIndex, int newIndex)
        {
            try
            {
                string coloringName = current_coloring_name();
                ArrayList defs = m_colInfo.col_definitions();
                ColumnDef moved = m_colInfo.get_visible_column_at(oldIndex);
                ColumnDef target = m_colInfo.get_visible_column_at(newIndex);
                if (moved == null || target == null || moved == target)
                    return;
                defs.Remove(moved);
                int targetPos = defs.IndexOf(target);
                defs.Insert(newIndex > oldIndex ? targetPos + 1 : targetPos, moved);
                m_colInfo.update_xml_representation();
                RefreshColumnConfig(coloringName);
            }
            catch (Exception ex)
            {
                ShowStandardException(ex, "An internal error occurred while changing the column configuration.");
            }
        }

        private void ListView_HeaderColumnClick(object sender, ColumnClickEventArgs e)
        {
            listView1.Focus();
        }

        private void HeaderContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            m_headerMenuColumnIndex = -1;
            Point pt = listView1.m_headerCtrl.PointToClient(Cursor.Position);
            int left = 0;
            foreach (ColumnHeader header in listView1.m_headerCtrl.Columns)
            {
                if (pt.X >= left && pt.X < left + header.Width)
                {
                    m_headerMenuColumnIndex = header.Index;
                    break;
                }
                left += header.Width;
            }
            listView1.m_headerCtrl.ContextMenuStrip.Items["deleteColumn"].Enabled = m_headerMenuColumnIndex >= 0;
        }

        private void deleteSelectedColumn_Click(object sender, EventArgs e)
        {
            try
            {
                ColumnDef def = m_colInfo.get_visible_column_at(m_headerMenuColumnIndex);
                if (def == null)
                    return;
                // A coloured column that goes away leaves the rows uncoloured.
                string coloringName = current_coloring_name();
                m_colInfo.col_definitions().Remove(def);
                m_colInfo.update_xml_representation();
                RefreshColumnConfig(coloringName);
            }
            catch (Exception ex)
            {
                ShowStandardException(ex, "An internal error occurred while changing the column configuration.");
            }
        }

        /// <summary>
        /// Applies settings changed in the Options dialog or the message detail pane: list font,
        /// refresh interval, time colouring and the context attributes in the message detail.
        /// </summary>
        public void newConfigAvailable(Configuration oldConfig, Configuration newConfig)
        {
            try
            {
                ConfigurationLogWindow oldCfg = oldConfig.logWindowConfig;
                ConfigurationLogWindow newCfg = newConfig.logWindowConfig;
                if (!string.IsNullOrEmpty(newCfg.FontFamilyName)
                    && (newCfg.FontFamilyName != oldCfg.FontFamilyName || newCfg.FontSize != oldCfg.FontSize))
                {
                    listView1.Font = new Font(newCfg.FontFamilyName, newCfg.FontSize);
                    ListView_OnResize(EventArgs.Empty);
                }
                if (m_autoRefreshLogTimer != null && newCfg.AutoRefreshInterval > 0)
                    m_autoRefreshLogTimer.Interval = newCfg.AutoRefreshInterval * 1000;
                if (newCfg.TimeColorInterval != oldCfg.TimeColorInterval)
                    m_valueToColorMapper.reset_color_tables();
                showContextInDetailToolStripMenuItem.Checked = newCfg.ShowContextInDetail;
                showContextInDetailToolStripButton.Checked = newCfg.ShowContextInDetail;
                InternalFocusedItemChanged();
                InvalidateAllItems();
            }
            catch (Exception ex)
            {
                ShowStandardException(ex, "An error occurred while applying the new settings.");
            }
        }
        #endregion

        #region Time zone
        public TimeZoneViewOption TimeZoneOption
        {
            get { return (MdiParent as MDIMainForm).Config.mainConfig.TimeZoneOption; }
        }

        /// <summary>
        /// Takes the zone chosen in the main window (my local, the log's, or UTC) for the times
        /// shown and redraws the rows.
        /// </summary>
        public void NewTimeZoneSetting()
        {
            switch (TimeZoneOption)
            {
                case TimeZoneViewOption.eTimeZoneMyLocal:
                    m_EffectiveZoneOffset = m_MyTimeZoneOffset;
                    break;
                case TimeZoneViewOption.eTimeZoneLogLocal:
                    m_EffectiveZoneOffset = m_LogTimeZoneOffset;
                    break;
                case TimeZoneViewOption.eTimeZoneUTC:
                    m_EffectiveZoneOffset = 0;
                    break;
            }
            InvalidateAllItems();
        }

        public AbsoluteTime TimestampMinimum
        {
            get { return m_tmWholeLogStart.m_time; }
        }

        public AbsoluteTime TimestampMaximum
        {
            get { return m_tmWholeLogEnd.m_time; }
        }
        #endregion

        #region Lookups
        public string[] GetTraceTopics()
        {
            string[] topics = new string[m_logTopics.Count];
            for (int i = 0; i < m_logTopics.Count; i++)
                topics[i] = m_logTopics[i].TopicName;
            return topics;
        }

        internal BinLogContextAttribute LookupContextAttributeForId(UInt16 id)
        {
            foreach (BinLogContextAttribute attDef in m_logContextAttributeDefs)
            {
                if (attDef.id() == id) return attDef;
            }
            return null;
        }

        /// <summary>
        /// True when the focused message opens or closes a scope that "Jump to Matching Scope"
        /// can search the partner of.
        /// </summary>
        private bool IsValidJumpToMatchingScope()
        {
            if (m_focusedMessage == null || m_focusedMessage.msg_type() != EMsgType.USER_MESSAGE)
                return false;
            switch (m_focusedMessage.user_msg_type())
            {
                case EUserMsgSubtype.METHOD_BEGIN:
                case EUserMsgSubtype.METHOD_END:
                case EUserMsgSubtype.OBJECT_CONSTRUCT:
                case EUserMsgSubtype.OBJECT_DESTRUCT:
                case EUserMsgSubtype.TOPIC_MESSAGE_CREATE:
                case EUserMsgSubtype.TOPIC_MESSAGE_DESTROY:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The status bar text: the time between the first and last selected messages, or the
        /// whole log's time range when fewer than two are selected.
        /// </summary>
        private string GetElapsedTimeString()
        {
            bool total = m_SelectedItems.Count < 2;
            ulong from = total ? m_tmWholeLogStart.m_time.m_TimeValue : m_SelectedItems[0].timestamp().m_time.m_TimeValue;
            ulong to = total ? m_tmWholeLogEnd.m_time.m_TimeValue : m_SelectedItems[m_SelectedItems.Count - 1].timestamp().m_time.m_TimeValue;
            return (total ? "Total Log Time Range " : "Elapsed Time ") + span_as_string(to > from ? to - from : 0);
        }
        #endregion

        #region Jumps and bookmarks
        /// <summary>
        /// Moves the view to the message nearest ts, loading around it if needed; with
        /// selectTarget that message also becomes the only selected one.
        /// </summary>
        public void JumpToTimestamp(MessageTimestamp ts, bool selectTarget)
        {
            apply_saved_snapshot_first_visible(ts, false);
            if (selectTarget && m_focusedMessage != null)
            {
                InternalClearSelectedItemsWithInvalidate();
                InternalSelectItem(m_focusedMessage, InvalidateFlags.FLAG_INVALIDATE);
                InternalFocusedItemChanged();
                InternalSelectedItemsChanged();
            }
        }

        /// <summary>
        /// The same for a date and time as text (the HTTP jump request); the time is in UTC or in
        /// the zone shown. Without a date the log's first day is used. A sequence number after the
        /// time ("_N", as Synchronize All App Instances sends it) picks that message of the time.
        /// </summary>
        public void JumpToTimestamp(string date, string time, bool isUtc, bool selectTarget)
        {
            int offset = isUtc ? 0 : m_EffectiveZoneOffset;
            string day = string.IsNullOrEmpty(date)
                ? Helpers.timestamp_as_string(m_tmWholeLogStart.m_time, offset, true).Substring(0, 10)
                : Helpers.massage_day_string(date);
            string timeOfDay = string.IsNullOrEmpty(time) ? "00:00:00.000" : Helpers.massage_time_string(time);
            if (!string.IsNullOrEmpty(time) && time.IndexOf('_') > -1)
                timeOfDay += time.Substring(time.IndexOf('_'));
            MessageTimestamp ts = new MessageTimestamp();
            Helpers.string_as_timestamp(string.Format("{0} {1}", day, timeOfDay), offset, ref ts);
            JumpToTimestamp(ts, selectTarget);
        }

        private void searchToggleBookmarkToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (m_focusedMessage == null)
            {
                SystemSounds.Beep.Play();
                return;
            }
            MessageTimestamp ts = m_focusedMessage.timestamp();
            PersistedBookmark pb = m_userBookmarks.find_bookmark(ts);
            if (pb != null)
            {
                m_userBookmarks.Remove(pb);
            }
            else
            {
                pb = new PersistedBookmark();
                pb.set_timestamp(new MessageTimestamp(ts));
                pb.set_message(string.Empty);
                pb.set_log_source_id(m_focusedMessage.log_source_id());
                m_userBookmarks.Add(pb);
            }
            m_bookmarksDirtyMemory = true;
            InvalidateItem(m_focusedMessage);
        }

        private void searchNextBookmarkToolStripMenuItem_Click(object sender, EventArgs e)
        {
            jump_to_next_bookmark(FilteredReader.EScanDirection.EFRD_FORWARD);
        }

        private void searchPrevBookmarkToolStripMenuItem_Click(object sender, EventArgs e)
        {
            jump_to_next_bookmark(FilteredReader.EScanDirection.EFRD_BACKWARD);
        }

        private void jump_to_next_bookmark(FilteredReader.EScanDirection direction)
        {
            try
            {
                MessageTimestamp from = (m_focusedMessage != null) ? m_focusedMessage.timestamp() : m_tmWholeLogStart;
                List<MessageTimestamp> marks = new List<MessageTimestamp>();
                m_userBookmarks.get_bookmarks_after(from, direction, marks);
                if (marks.Count == 0)
                {
                    SystemSounds.Beep.Play();
                    return;
                }
                JumpToTimestamp(marks[0], true);
            }
            catch (Exception ex)
            {
                ShowStandardException(ex, "An error occurred while jumping to the bookmark.");
            }
        }

        /// <summary>
        /// Loads the window's bookmarks from those the reader reads from disk for its logs: each
        /// log's .ininlog_bkmk file (the format the bookmarks dialog imports and exports) where it
        /// exists, else the bookmarks kept in the log itself. rescan_bookmarks reads the same.
        /// </summary>
        private void read_bookmark_file()
        {
            try
            {
                m_userBookmarks.Clear();
                m_rawLogFile.refresh_persisted_bookmarks();
                add_persisted_bookmarks(m_rawLogFile, m_userBookmarks);
                m_bookmarksDirtyMemory = false;
                m_bookmarksDirtyDisk = false;
                InvalidateAllItems();
            }
            catch (Exception ex)
            {
                ShowStandardException(ex, "An error occurred while reading the bookmarks.");
            }
        }

        /// <summary>
        /// Adds the bookmarks a reader keeps for its logs to the cabinet.
        /// </summary>
        private static void add_persisted_bookmarks(ILogReader log, BookmarkCabinet bookmarks)
        {
            uint uBookmarkCount = log.persisted_bookmark_count();
            for (uint i = 0; i < uBookmarkCount; ++i)
            {
                bookmarks.Add(log.persisted_bookmark_at_idx(i));
            }
        }

        /// <summary>
        /// Hands bookmarks changed in the window to the reader, which keeps them for the log.
        /// </summary>
        private void flush_memory_bookmarks_to_sources()
        {
            if (!m_bookmarksDirtyMemory || m_rawLogFile == null)
                return;
            m_rawLogFile.clear_persisted_bookmarks();
            foreach (PersistedBookmark pb in m_userBookmarks)
            {
                m_rawLogFile.add_persisted_bookmark(pb);
            }
            m_bookmarksDirtyMemory = false;
            m_bookmarksDirtyDisk = true;
        }

        /// <summary>
        /// Writes the .ininlog_bkmk file of each of the window's logs with that log's own bookmarks:
        /// those its reader keeps, where flush_memory_bookmarks_to_sources put each bookmark by its
        /// log source.
        /// </summary>
        private void write_bookmark_file()
        {
            if (!m_bookmarksDirtyDisk)
                return;
            try
            {
                for (int i = 0; i < m_strFileNamesWithData.Count; i++)
                {
                    ILogReader log = (m_underlyingMergedSources == null) ? m_rawLogFile : m_underlyingMergedSources[i];
                    BookmarkCabinet own = new BookmarkCabinet();
                    add_persisted_bookmarks(log, own);
                    show_bookmarks_dialog.write_bookmarks(m_strFileNamesWithData[i].filename + ".ininlog_bkmk", own);
                }
                m_bookmarksDirtyDisk = false;
            }
            catch (Exception ex)
            {
                ShowStandardException(ex, "An error occurred while writing the bookmark file.");
            }
        }
        #endregion

        #region Menu and timer handlers
        private void refreshLogToolStripButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_rawLogFile.refresh_log())
                {
                    do_post_refresh_tasks();
                    // The reader thread sleeps once it has reached the old end; it is woken to
                    // read past it.
                    ScrollSeekTopIndex();
                }
            }
            catch (Exception ex)
            {
                ShowStandardException(ex, "An error occurred while refreshing the log.");
            }
        }

        private void autoRefreshLogToolStripButton_Click(object sender, EventArgs e)
        {
            m_autoRefreshLogTimer.Enabled = !m_autoRefreshLogTimer.Enabled;
            autoRefreshLogToolStripButton.Checked = m_autoRefreshLogTimer.Enabled;
            autoRefreshLogToolStripMenuItem.Checked = m_autoRefreshLogTimer.Enabled;
        }

        private void autoRefreshLogTimer_Tick(object sender, EventArgs e)
        {
            refreshLogToolStripButton_Click(sender, e);
        }

        /// <summary>
        /// After the log grew under a selected last row, the selection and focus move on to the
        /// new last row, unless the user has moved the focus meanwhile.
        /// </summary>
        private void followLogTimer_CompleteFollow(object sender, EventArgs e)
        {
            m_followCompletionTimer.Stop();
            LogMessage last = m_LoadedEntries.back();
            if (m_windowClosing || last == null || m_followLogItem == null || m_focusedMessage == null
                || !m_focusedMessage.bookmark().equals(m_followLogItem))
                return;
            InternalClearSelectedItemsWithInvalidate();
            InternalSelectItem(last, InvalidateFlags.FLAG_INVALIDATE);
            InvalidateItem(m_focusedMessage);
            m_focusedMessage = last;
            m_anchoredItem = last;
            EnsureItemVisible(last);
            InvalidateItem(last);
            InternalFocusedItemChanged();
            InternalSelectedItemsChanged();
        }

        /// <summary>
        /// The header of the log itself (log source 0), whichever message is focused; "View Header
        /// for Message" shows the header of the focused message's source.
        /// </summary>
        private void logHeaderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                HeaderViewDialog headerViewDlg = new HeaderViewDialog((this.MdiParent as MDIMainForm).m_config.mainConfig);
                headerViewDlg.set_header(m_rawLogFile, 0);
                headerViewDlg.set_header_zero_times(m_tmWholeLogStart.m_time, m_tmWholeLogEnd.m_time);
                headerViewDlg.ShowDialog(this);
            }
            catch (Exception ex)
            {
                ShowStandardException(ex, "An error occurred while showing the log header.");
            }
        }

        private void toolsTakeSnapshot_Click(object sender, EventArgs e)
        {
            LogWindowSnapshotSettings dlg = new LogWindowSnapshotSettings();
            dlg.Icon = Icon;
            dlg.capture(this);
            dlg.ShowDialog(this);
        }

        /// <summary>
        /// Opens the smart tag editor with the given text as a new tag, and redraws the rows with
        /// the edited tags.
        /// </summary>
        public void add_smart_tag(string value)
        {
            smart_tag_dialog dlg = new smart_tag_dialog();
            dlg.Icon = Icon;
            // The starting tag only puts an existing row into edit mode, so a new value gets its
            // row (with an empty label) here.
            List<KeyValuePair<string, string>> tags = new List<KeyValuePair<string, string>>(m_smartTagDictionary);
            if (!string.IsNullOrEmpty(value) && !tags.Exists(kvp => kvp.Key == value))
            {
                tags.Add(new KeyValuePair<string, string>(value, string.Empty));
            }
            dlg.set_smart_tags(tags);
            dlg.set_starting_tag(value);
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                dlg.get_smart_tags(m_smartTagDictionary);
                // The tagged values are the hot-track values of the list (underlined, clickable).
                m_smartTagPotentials.Clear();
                foreach (KeyValuePair<string, string> kvp in m_smartTagDictionary)
                {
                    m_smartTagPotentials.Add(new System.Text.RegularExpressions.Regex(System.Text.RegularExpressions.Regex.Escape(kvp.Key)));
                }
                InvalidateAllItems();
                InternalFocusedItemChanged();
            }
        }

        private void manageSmartTagsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            add_smart_tag(null);
        }

        private void manageSmartTagsDrawEmToolStripMenuItem_Click(object sender, EventArgs e)
        {
            m_smartTagDrawnAsInfo = !m_smartTagDrawnAsInfo;
            InvalidateAllItems();
        }
        #endregion
    }

    /// <summary>
    /// Lets the window's own code call the static ShowStandardException through "this.".
    /// </summary>
    internal static class LogWindowExtensions
    {
        internal static void ShowStandardException(this LogWindow window, Exception ex, string strCustomMessage)
        {
            LogWindow.ShowStandardException(ex, strCustomMessage);
        }
    }
}
