/*
 * Sets up a log-viewer child window and manages its lifetime inside an MDI parent. The constructor
 * copies the file list, sets the time bounds to the widest range, runs the component, rendering
 * and navigation setup, then wires the reader-thread events and every menu and toolbar handler. On
 * activation the window moves its own toolbar buttons onto the parent's shared toolstrip, and on
 * deactivation it takes them off again, matching items by name. If the filter configuration dialog
 * is open, activation points it at this window, retrying through queued calls while the filter
 * stack is still uninitialized. Closing saves column and display settings, stops worker activity,
 * saves bookmarks and detaches linked report windows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// The main Form, which does much of the work within the application,
    /// and which is displayed in the MdiPanel when the application is run.
    /// </summary>
    public partial class LogWindow : System.Windows.Forms.Form
    {
        /// <summary>
        /// Reader settings for the worker thread; the two ManualResetEvents below both start
        /// unsignalled.
        /// </summary>
        private ReaderControl m_workerThreadReaderControl = new ReaderControl();
        private ManualResetEvent m_workerThreadWakeUp = new ManualResetEvent(false);
        private ManualResetEvent m_workerThreadExit = new ManualResetEvent(false);
        /// <summary>
        /// Owned copy of the constructor's file list. It is never empty, because the constructor
        /// rejects an empty array.
        /// </summary>
        internal List<FileWithData> m_strFileNamesWithData = new List<FileWithData>();
        internal List<String> m_LogInternalUuids = new List<string>();	// sorted to line up with m_strFileNamesWithData

        /// <summary>
        /// Filter stack whose current named and ad hoc XML is passed to the filter configuration
        /// dialog. While it reports IsUninitialized, that dialog is not updated.
        /// </summary>
        internal LogWindowFilterStack m_filterStringStack1 = new LogWindowFilterStack();
        /// <summary>
        /// Whole-log bounds. The constructor sets them to time 0 and REALLY_HIGH_TIME_VALUE, both
        /// with sequence id 0.
        /// </summary>
        internal MessageTimestamp m_tmWholeLogStart = new MessageTimestamp();
        internal MessageTimestamp m_tmWholeLogEnd = new MessageTimestamp();
        /// <summary>
        /// Global time clamp. It starts with the same low and high times as the whole-log bounds.
        /// </summary>
        internal AbsoluteTime m_tmGlobalTimeClampLo = new AbsoluteTime();
        internal AbsoluteTime m_tmGlobalTimeClampHi = new AbsoluteTime();

        private UInt32 m_uCurrentNumberingSchema = 3;

        private String m_SearchDlgLastText = String.Empty;

        /// <summary>
        /// Report windows that hold this window as OwnerLogWindow. On closing, each one has that
        /// reference set to null and the lists are cleared.
        /// </summary>
        private List<histogram_window> m_LinkedHistograms = new List<histogram_window>();
        private List<context_attrib_report_window> m_LinkedContextAttrbReports = new List<context_attrib_report_window>();
        private List<DanglingObjectWindow> m_LinkedDanglingObjectWindows = new List<DanglingObjectWindow>();
        private List<ProfileWindow> m_LinkedProfileWindows = new List<ProfileWindow>();


        internal List<Topic> m_logTopics = new List<Topic>();	// vector of unique Topic
        internal List<BinLogContextAttribute> m_logContextAttributeDefs = new List<BinLogContextAttribute>();	// vector of unique BinLogContextAttribute (includes those that are implicit Topics and dont show in HeaderCodes[out subheader fields])

        internal UInt64 m_itemDataSchemaNum = 1;

        internal int m_iNumberOfVisibleRows = 1;
        /// <summary>
        /// Declared as IList but created as a List of SpecialLogMessage.
        /// </summary>
        internal IList<SpecialLogMessage> m_forcedItems = new List<SpecialLogMessage>();
        private MessageTimestamp m_timestampBegin = new MessageTimestamp();
        private MessageTimestamp m_timestampEnd = new MessageTimestamp();
        private int m_vscrollFactor = 1;
        private Point? m_messageTipCell = null;
        private String m_messageTipTextTranslated = String.Empty;
        internal BookmarkCabinet m_userBookmarks = new BookmarkCabinet();
        private String m_initialTimestamp = String.Empty;
        private bool m_bShowFunctionName = true;
        internal Pen m_focusPen = new Pen(SystemColors.WindowText);
        private int m_iFontHeight = 13;
        /// <summary>
        /// Index of the column used for coloring; -1 means none. writeConfigurationChanges saves
        /// the column's name rather than this index, so the setting survives column reordering.
        /// </summary>
        internal int m_colToColor = -1;
        internal SelectionTracker m_SelectedItems = new SelectionTracker();
        /// <summary>
        /// Keyed by a 16-bit code, so there are at most 65536 distinct entries.
        /// </summary>
        private Dictionary<UInt16, String> m_cachedLogHeaderMap = new Dictionary<UInt16, String>();
        internal List<Regex> m_ColoringRegexs = new List<Regex>();
        internal List<NamedLogFilter> m_ColoringFilters = new List<NamedLogFilter>();
        internal List<KeyValuePair<String, String>> m_smartTagDictionary = new List<KeyValuePair<String, String>>();
        internal List<Regex> m_smartTagPotentials = new List<Regex>();
        internal bool m_smartTagDrawnAsInfo = true;

        /// <summary>
        /// Needs at least one file. Each setup step below depends on the one before it, so keep the
        /// order when changing it.
        /// </summary>
        public LogWindow(FileWithData[] strFileNamesWithData)
        {
            // An empty array is rejected with the same exception as null.
            // writeConfigurationChanges depends on this when it reads index 0 in the single-file
            // case.
            if (strFileNamesWithData == null || strFileNamesWithData.Length == 0)
                throw new ArgumentNullException("strFileNames");

            // The elements are copied into this window's own list, so later changes to the
            // caller's array do not affect the window.
            foreach (FileWithData fnwd in strFileNamesWithData)
                m_strFileNamesWithData.Add(fnwd);

            // Starts with the widest possible range, from time 0 to REALLY_HIGH_TIME_VALUE. The
            // global clamp is given the same low and high times.
            m_tmWholeLogStart.m_time.m_TimeValue = 0;
            m_tmWholeLogStart.m_sequenceId = 0;
            m_tmWholeLogEnd.m_time.m_TimeValue = REALLY_HIGH_TIME_VALUE;
            m_tmWholeLogEnd.m_sequenceId = 0;
            m_tmGlobalTimeClampLo.m_TimeValue = m_tmWholeLogStart.m_time.m_TimeValue;
            m_tmGlobalTimeClampHi.m_TimeValue = REALLY_HIGH_TIME_VALUE;

            // The first request to the read thread is a seek to the beginning, with no target
            // time.
            m_InterfaceReadThreadTask = LogReaderThreadInfo.ETask.eTaskSeekBegin;
            m_InterfaceReadThreadTime = null;

            // InitializeComponent must run first, because it creates every menu item and button
            // that is wired below. The flag is set only after rendering and navigation setup have
            // run.
            InitializeComponent();
            InitializeRendering();
            InitializeNavigation();
            m_bInitializeComplete = true;
            CreateHeaderContextMenu();

            // The message cache is created before the reader events are hooked to their handlers.
            m_LoadedEntries = new MessageCache();

            // Routes the reader thread's events (data ready, bounds, empty, thread info and
            // display string) to this window's handlers.
            m_LogSeekDataReady3 += new LogSeekDataReady3Handler(HandleLogEntryAvailable3);
            m_LogSeekDataBounds += new LogSeekDataBoundsHandler(HandleLogSeekDataBounds);
            m_LogSeekDataEmpty += new LogSeekDataEmptyHandler(HandleLogSeekDataEmpty);
            m_LogLookupReaderThreadInfo += new LogLookupReaderThreadInfoHandler(HandleLogLookupReaderThreadInfo);
            m_LogDisplayString += new LogDisplayStringHandler(HandleLogDisplayString);
            this.HandleCreated += new EventHandler(LogWindow_HandleCreated);

            // Several handlers below are shared by a menu item and a toolbar button, so both
            // controls behave the same way. For example, refresh and auto-refresh each have one
            // handler serving both the button and the menu item.
            fileNewWindowToolStripMenuItem.Click += new EventHandler(fileNewWindowToolStripMenuItem_Click);
            fileOpenNextToolStripMenuItem.Click += new EventHandler(fileOpenNextToolStripMenuItem_Click);
            fileOpenLatestToolStripMenuItem.Click += new EventHandler(fileOpenLatestInSeriesToolStripMenuItem_Click);
            fileReplaceNextToolStripMenuItem.Click += new EventHandler(fileReplaceNextToolStripMenuItem_Click);
            fileReplaceLatestToolStripMenuItem.Click += new EventHandler(fileReplaceLatestToolStripMenuItem_Click);
            fileDeleteLogToolStripMenuItem.Click += new EventHandler(fileDeleteLogToolStripMenuItem_Click);
            fileExportToolStripMenuItem.Click += new EventHandler(fileExportToolStripMenuItem_Click);
            manageColumnsToolStripMenuItem.Click += new EventHandler(manageColumnsToolStripMenuItem_Click);
            showFunctionNamesToolStripMenuItem.Click += new EventHandler(showFunctionNamesToolStripMenuItem_Click);
            showContextInDetailToolStripMenuItem.Click += new EventHandler(showContextInDetailToolStripMenuItem_Click);
            viewToolStripMenuItem.DropDownOpening += new EventHandler(viewToolStripMenuItem_DropDownOpening);
            searchToolStripMenuItem.DropDownOpening += new EventHandler(searchToolStripMenuItem_DropDownOpening);
            colorColumnToolStripMenuItem.DropDownOpening += new EventHandler(colorColumnToolStripMenuItem_DropDownOpening);
            showBookmarksToolStripMenuItem.Click += new EventHandler(showBookmarksToolStripMenuItem_Click);
            // These two menu items reuse the toolbar button handlers.
            timeSynchroNowToolStripMenuItem.Click += new EventHandler(timeSynchroNowToolStripButton_Click);
            timeSynchroAllToolStripMenuItem.Click += new EventHandler(timeSynchroAllToolStripButton_Click);
            decryptMessageToolStripMenuItem.Click += new EventHandler(enterDecryptionPassphraseForFocusedMessage_Click);
            manageSmartTagsToolStripMenuItem.Click += new EventHandler(manageSmartTagsToolStripMenuItem_Click);
            manageSmartTagsDrawEmToolStripMenuItem.Click += new EventHandler(manageSmartTagsDrawEmToolStripMenuItem_Click);

            // The Activated and Deactivate handlers are also passed to the parent's sync helper
            // together with the list view and refresh button.
            Activated += new EventHandler(LogWindow_Activated);
            Deactivate += new EventHandler(LogWindow_Deactivate);
            // With maximised log windows Mono leaves out Activated in every switch after the first.
            MDIMainForm.SyncToolbarWithActiveChild(this, listView1, refreshLogToolStripButton, LogWindow_Activated, LogWindow_Deactivate);
            // FormClosing saves settings and stops worker activity before the window goes away.
            FormClosing += new FormClosingEventHandler(LogWindow_FormClosing);

            refreshLogToolStripButton.Click += new EventHandler(refreshLogToolStripButton_Click);
            refreshLogToolStripMenuItem.Click += new EventHandler(refreshLogToolStripButton_Click);
            autoRefreshLogToolStripButton.Click += new EventHandler(autoRefreshLogToolStripButton_Click);
            autoRefreshLogToolStripMenuItem.Click += new EventHandler(autoRefreshLogToolStripButton_Click);
            searchMatchingScopeToolStripButton.Click += new EventHandler(searchMatchingScopeToolStripMenuItem_Click);
            searchTimestampJumpToolStripButton.Click += new EventHandler(searchTimestampJumpToolStripMenuItem_Click);

            filterToolStripMenuItem.DropDownOpening += new EventHandler(filterToolStripMenuItem_DropDownOpening);
            filterToolStripMenuItem.DropDownClosed += new EventHandler(filterToolStripMenuItem_DropDownClosed);
            filterUndoToolStripMenuItem.Click += new EventHandler(filterUndoToolStripMenuItem_Click);
            filterRedoToolStripMenuItem.Click += new EventHandler(filterRedoToolStripMenuItem_Click);
            filterQuickStringToolStripMenuItem.Click += new EventHandler(filterQuickStringToolStripMenuItem_Click);
            filterConfigToolStripMenuItem.Click += new EventHandler(filterConfigToolStripMenuItem_Click);
            filterClearAllToolStripMenuItem.Click += new EventHandler(filterClearAllToolStripMenuItem_Click);
            filterSavedFiltersToolStripMenuItem.DropDownOpening += new EventHandler(filterSavedFiltersToolStripMenuItem_DropDownOpening);
            filterConfigDropDownToolStripButton.Click += new EventHandler(filterConfigDropDownToolStripButton_Click);
            filterConfigDropDownToolStripButton.DropDownOpening += new EventHandler(filterConfigDropDownToolStripButton_DropDownOpening);
            filterUndoToolStripButton.Click += new EventHandler(filterUndoToolStripMenuItem_Click);
            filterRedoToolStripButton.Click += new EventHandler(filterRedoToolStripMenuItem_Click);
            filterClearAllToolStripButton.Click += new EventHandler(filterClearAllToolStripMenuItem_Click);
            // The "add to current" filter item is hidden.
            filterAddToCurrentToolStripMenuItem.Visible = false;

            // All seven trace-level items share one handler, so the handler receives the clicked
            // item as sender.
            filterSetTraceLevelAllToolStripMenuItem.Click += new EventHandler(filterSetTraceLevel_Click);
            filterSetTraceLevelVerboseToolStripMenuItem.Click += new EventHandler(filterSetTraceLevel_Click);
            filterSetTraceLevelNotesToolStripMenuItem.Click += new EventHandler(filterSetTraceLevel_Click);
            filterSetTraceLevelStatusToolStripMenuItem.Click += new EventHandler(filterSetTraceLevel_Click);
            filterSetTraceLevelWarningToolStripMenuItem.Click += new EventHandler(filterSetTraceLevel_Click);
            filterSetTraceLevelErrorToolStripMenuItem.Click += new EventHandler(filterSetTraceLevel_Click);
            filterSetTraceLevelCriticalToolStripMenuItem.Click += new EventHandler(filterSetTraceLevel_Click);

            searchMatchingScopeToolStripMenuItem.Click += new EventHandler(searchMatchingScopeToolStripMenuItem_Click);
            searchTimestampJumpToolStripMenuItem.Click += new EventHandler(searchTimestampJumpToolStripMenuItem_Click);
            searchNextSameThreadToolStripMenuItem.Click += new EventHandler(searchNextSameThreadToolStripMenuItem_Click);
            searchPrevSameThreadToolStripMenuItem.Click += new EventHandler(searchPrevSameThreadToolStripMenuItem_Click);
            searchLastSameThreadToolStripMenuItem.Click += new EventHandler(searchLastSameThreadToolStripMenuItem_Click);
            searchStepOutForwardCallLevelToolStripMenuItem.Click += new EventHandler(searchStepOutForwardCallLevelToolStripMenuItem_Click);
            searchStepOutBackwardCallLevelToolStripMenuItem.Click += new EventHandler(searchStepOutBackwardCallLevelToolStripMenuItem_Click);
            searchStepOverForwardCallLevelToolStripMenuItem.Click += new EventHandler(searchStepOverForwardCallLevelToolStripMenuItem_Click);
            searchStepOverBackwardCallLevelToolStripMenuItem.Click += new EventHandler(searchStepOverBackwardCallLevelToolStripMenuItem_Click);
            searchStepIntoForwardCallLevelToolStripMenuItem.Click += new EventHandler(searchStepIntoForwardCallLevelToolStripMenuItem_Click);
            searchStepIntoBackwardCallLevelToolStripMenuItem.Click += new EventHandler(searchStepIntoBackwardCallLevelToolStripMenuItem_Click);
            searchForwardOnNamedFilterToolStripMenuItem.DropDownOpening += new EventHandler(searchForwardOnNamedFilterToolStripMenuItem_DropDownOpening);
            searchBackwardOnNamedFilterToolStripMenuItem.DropDownOpening += new EventHandler(searchBackwardOnNamedFilterToolStripMenuItem_DropDownOpening);
            searchForwardOnColorFilterToolStripMenuItem.Click += new EventHandler(searchForwardOnColorFilterToolStripMenuItem_Click);
            searchBackwardOnColorFilterToolStripMenuItem.Click += new EventHandler(searchBackwardOnColorFilterToolStripMenuItem_Click);

            // The bookmark toolbar buttons reuse the bookmark handlers from the search menu.
            bookmarkToggleToolStripButton.Click += new EventHandler(searchToggleBookmarkToolStripMenuItem_Click);
            bookmarkJumpNextToolStripButton.Click += new EventHandler(searchNextBookmarkToolStripMenuItem_Click);
            bookmarkJumpPrevToolStripButton.Click += new EventHandler(searchPrevBookmarkToolStripMenuItem_Click);

            copyAsSimpleTextToolStripMenuItem.Click += new EventHandler(copyAsSimpleTextToolStripMenuItem_Click);
            copyAsRichTextToolStripMenuItem.Click += new EventHandler(copyAsRichTextToolStripMenuItem_Click);
            copyAsHtmlToolStripMenuItem.Click += new EventHandler(copyAsHtmlToolStripMenuItem_Click);
            copyAsCsvToolStripMenuItem.Click += new EventHandler(copyAsCsvToolStripMenuItem_Click);
            copyAsFormatTextToolStripMenuItem.Click += new EventHandler(copyAsFormatTextToolStripMenuItem_Click);
            editPasteToolStripMenuItem.Click += new EventHandler(editPasteToolStripMenuItem_Click);

            searchFirstMsgTypeToolStripButton.Click += new EventHandler(searchFirstMsgTypeToolStripButton_Click);
            searchPrevMsgTypeToolStripButton.Click += new EventHandler(searchPrevMsgTypeToolStripButton_Click);
            searchNextMsgTypeToolStripButton.Click += new EventHandler(searchNextMsgTypeToolStripButton_Click);
            searchLastMsgTypeToolStripButton.Click += new EventHandler(searchLastMsgTypeToolStripButton_Click);

            // The global time-range toolbar buttons and the matching filter menu items share the
            // same four handlers.
            buttonGlobalTimeRangeSet.Click += new EventHandler(buttonGlobalTimeRangeSet_Click);
            buttonGlobalTimeRangeSetBegin.Click += new EventHandler(buttonGlobalTimeRangeSetBegin_Click);
            buttonGlobalTimeRangeSetEnd.Click += new EventHandler(buttonGlobalTimeRangeSetEnd_Click);
            buttonGlobalTimeRangeUnset.Click += new EventHandler(buttonGlobalTimeRangeUnset_Click);
            filterGlobalTimeRangeSet.Click += new EventHandler(buttonGlobalTimeRangeSet_Click);
            filterGlobalTimeRangeSetBegin.Click += new EventHandler(buttonGlobalTimeRangeSetBegin_Click);
            filterGlobalTimeRangeSetEnd.Click += new EventHandler(buttonGlobalTimeRangeSetEnd_Click);
            filterGlobalTimeRangeUnset.Click += new EventHandler(buttonGlobalTimeRangeUnset_Click);

            timeSynchroNowToolStripButton.Click += new EventHandler(timeSynchroNowToolStripButton_Click);
            showFunctionNameToolStripButton.Click += new EventHandler(showFunctionNamesToolStripMenuItem_Click);
            showContextInDetailToolStripButton.Click += new EventHandler(showContextInDetailToolStripMenuItem_Click);
            logHeaderToolStripMenuItem.Click += new EventHandler(logHeaderToolStripMenuItem_Click);

            toolsTakeSnapshot.Click += new EventHandler(toolsTakeSnapshot_Click);
            toolsAnaylzeContextAttribs.DropDownOpening += new EventHandler(toolsAnaylzeContextAttribs_DropDownOpening);
            // A "(none)" placeholder gives the submenu an entry before its DropDownOpening handler
            // has filled it.
            toolsAnaylzeContextAttribs.DropDownItems.Add(new ToolStripMenuItem("(none)"));
            toolsAnaylzeDanglingObjects.Click += new EventHandler(toolsAnaylzeDanglingObjects_Click);
            toolsProfile.Click += new EventHandler(toolsProfile_Click);

            // The menu setup helpers run last, after every control has been created and wired.
            SetupSearchOnMsgTypeMenus();
            SetupFilterOnTraceLevelMenus();
            SetupBankAdHocFiltersMenus();
        }

        /// <summary>
        /// Removes this window's 34 toolbar items from the parent toolstrip by name. Every
        /// LogWindow uses the same names, so this also removes the items of whichever log window
        /// put them there. Keep this list in step with LogWindow_Activated: an item inserted there
        /// but missing here would pile up on each activation.
        /// </summary>
        private void LogWindow_Deactivate(object sender, EventArgs e)
        {
            // Without an MDIMainForm parent there is no shared toolstrip to clean up, so nothing
            // is done.
            MDIMainForm parentForm = MdiParent as MDIMainForm;
            if (parentForm != null)
            {
                parentForm.toolStrip.Items.RemoveByKey("refreshLogToolStripButton");
                parentForm.toolStrip.Items.RemoveByKey("autoRefreshLogToolStripButton");
                parentForm.toolStrip.Items.RemoveByKey("searchMatchingScopeToolStripButton");
                parentForm.toolStrip.Items.RemoveByKey("searchTimestampJumpToolStripButton");
                parentForm.toolStrip.Items.RemoveByKey(this.bookmarkToolStripSeparator.Name);
                parentForm.toolStrip.Items.RemoveByKey("bookmarkToggleToolStripButton");
                parentForm.toolStrip.Items.RemoveByKey("bookmarkJumpNextToolStripButton");
                parentForm.toolStrip.Items.RemoveByKey("bookmarkJumpPrevToolStripButton");
                parentForm.toolStrip.Items.RemoveByKey(this.filteringToolStripSeparator.Name);
                parentForm.toolStrip.Items.RemoveByKey(this.filterConfigDropDownToolStripButton.Name);
                parentForm.toolStrip.Items.RemoveByKey(this.filterUndoToolStripButton.Name);
                parentForm.toolStrip.Items.RemoveByKey(this.filterRedoToolStripButton.Name);
                parentForm.toolStrip.Items.RemoveByKey(this.filterClearAllToolStripButton.Name);
                parentForm.toolStrip.Items.RemoveByKey(this.afterFilteringToolStripSeparator.Name);
                parentForm.toolStrip.Items.RemoveByKey(this.searchFirstMsgTypeToolStripButton.Name);
                parentForm.toolStrip.Items.RemoveByKey(this.searchPrevMsgTypeToolStripButton.Name);
                parentForm.toolStrip.Items.RemoveByKey(this.searchMsgTypeToolStripButton.Name);
                parentForm.toolStrip.Items.RemoveByKey(this.searchNextMsgTypeToolStripButton.Name);
                parentForm.toolStrip.Items.RemoveByKey(this.searchLastMsgTypeToolStripButton.Name);
                parentForm.toolStrip.Items.RemoveByKey(this.afterSearchMsgTypeStripSeparator.Name);
                parentForm.toolStrip.Items.RemoveByKey(this.buttonGlobalTimeRangeSet.Name);
                parentForm.toolStrip.Items.RemoveByKey(this.buttonGlobalTimeRangeSetBegin.Name);
                parentForm.toolStrip.Items.RemoveByKey(this.buttonGlobalTimeRangeSetEnd.Name);
                parentForm.toolStrip.Items.RemoveByKey(this.buttonGlobalTimeRangeUnset.Name);
                parentForm.toolStrip.Items.RemoveByKey(this.buttonGlobalTimeRangeSep.Name);
                parentForm.toolStrip.Items.RemoveByKey("timeSynchroNowToolStripButton");
                parentForm.toolStrip.Items.RemoveByKey("showFunctionNameToolStripButton");
                parentForm.toolStrip.Items.RemoveByKey(this.showContextInDetailToolStripButton.Name);
                parentForm.toolStrip.Items.RemoveByKey(this.filterSetTraceLevelToolStripButton.Name);
                parentForm.toolStrip.Items.RemoveByKey(this.buttonBankAdHocPreSep.Name);
                parentForm.toolStrip.Items.RemoveByKey(this.buttonBankAdHoc1ToolStripButton.Name);
                parentForm.toolStrip.Items.RemoveByKey(this.buttonBankAdHoc2ToolStripButton.Name);
                parentForm.toolStrip.Items.RemoveByKey(this.buttonBankAdHoc3ToolStripButton.Name);
                parentForm.toolStrip.Items.RemoveByKey(this.buttonBankAdHocPostSep.Name);

                // Activated sets this label to the elapsed-time string; here it is set back to
                // null.
                SetStatusBarLabel(null);
            }
        }

        /// <summary>
        /// Puts this window's buttons on the parent toolstrip, refreshes the focused-item state,
        /// then brings an open filter configuration dialog in line with this window's filters.
        /// </summary>
        private void LogWindow_Activated(object sender, EventArgs e)
        {
            MDIMainForm parentForm = MdiParent as MDIMainForm;
            if (parentForm != null)
            {
                // Mono doesn't always raise Deactivate on the log window losing the focus either,
                // so the buttons of whichever log window has them come off first.
                LogWindow_Deactivate(sender, e);

                // Scans from the last item down to index 1 for a separator; index 0 is never
                // tested. For example, with [New, Open, Sep, Help] the scan stops at 2 and
                // insertion starts at 3, between Sep and Help. If no separator is found, insertion
                // goes before the last item (index Count-1).
                int lastSeparator = parentForm.toolStrip.Items.Count-1;
                for (; lastSeparator > 0; lastSeparator--)
                {
                    if (parentForm.toolStrip.Items[lastSeparator] is ToolStripSeparator)
                        break;
                }
                if (lastSeparator <= 0)
                    lastSeparator = parentForm.toolStrip.Items.Count - 1;
                else
                    lastSeparator++;

                // All four go in at the same index, so each one pushes the earlier ones right. The
                // final order is timestamp jump, matching scope, auto-refresh, refresh.
                parentForm.toolStrip.Items.Insert(lastSeparator, this.refreshLogToolStripButton);
                parentForm.toolStrip.Items.Insert(lastSeparator, this.autoRefreshLogToolStripButton);
                parentForm.toolStrip.Items.Insert(lastSeparator, this.searchMatchingScopeToolStripButton);
                parentForm.toolStrip.Items.Insert(lastSeparator, this.searchTimestampJumpToolStripButton);

                // lastSeparator + 4 points just past those four buttons. The next 25 items use
                // rising offsets, so they keep the order listed, which puts Prev ahead of Next.
                int insertIndex = lastSeparator + 4;
                // We want to tack items onto the END of the set, so we need to know where the end is.
                parentForm.toolStrip.Items.Insert(insertIndex + 0, this.bookmarkToolStripSeparator);
                parentForm.toolStrip.Items.Insert(insertIndex + 1, this.bookmarkToggleToolStripButton);
                parentForm.toolStrip.Items.Insert(insertIndex + 2, this.bookmarkJumpPrevToolStripButton);
                parentForm.toolStrip.Items.Insert(insertIndex + 3, this.bookmarkJumpNextToolStripButton);
                parentForm.toolStrip.Items.Insert(insertIndex + 4, this.filteringToolStripSeparator);
                parentForm.toolStrip.Items.Insert(insertIndex + 5, this.filterConfigDropDownToolStripButton);
                parentForm.toolStrip.Items.Insert(insertIndex + 6, this.filterUndoToolStripButton);
                parentForm.toolStrip.Items.Insert(insertIndex + 7, this.filterRedoToolStripButton);
                parentForm.toolStrip.Items.Insert(insertIndex + 8, this.filterClearAllToolStripButton);
                parentForm.toolStrip.Items.Insert(insertIndex + 9, this.filterSetTraceLevelToolStripButton);
                parentForm.toolStrip.Items.Insert(insertIndex + 10, this.afterFilteringToolStripSeparator);
                parentForm.toolStrip.Items.Insert(insertIndex + 11, this.searchFirstMsgTypeToolStripButton);
                parentForm.toolStrip.Items.Insert(insertIndex + 12, this.searchPrevMsgTypeToolStripButton);
                parentForm.toolStrip.Items.Insert(insertIndex + 13, this.searchMsgTypeToolStripButton);
                parentForm.toolStrip.Items.Insert(insertIndex + 14, this.searchNextMsgTypeToolStripButton);
                parentForm.toolStrip.Items.Insert(insertIndex + 15, this.searchLastMsgTypeToolStripButton);
                parentForm.toolStrip.Items.Insert(insertIndex + 16, this.afterSearchMsgTypeStripSeparator);
                parentForm.toolStrip.Items.Insert(insertIndex + 17, this.buttonGlobalTimeRangeSet);
                parentForm.toolStrip.Items.Insert(insertIndex + 18, this.buttonGlobalTimeRangeSetBegin);
                parentForm.toolStrip.Items.Insert(insertIndex + 19, this.buttonGlobalTimeRangeSetEnd);
                parentForm.toolStrip.Items.Insert(insertIndex + 20, this.buttonGlobalTimeRangeUnset);
                parentForm.toolStrip.Items.Insert(insertIndex + 21, this.buttonGlobalTimeRangeSep);
                parentForm.toolStrip.Items.Insert(insertIndex + 22, this.timeSynchroNowToolStripButton);
                parentForm.toolStrip.Items.Insert(insertIndex + 23, this.showFunctionNameToolStripButton);
                parentForm.toolStrip.Items.Insert(insertIndex + 24, this.showContextInDetailToolStripButton);

                // Each insert goes before whatever item is currently last. That keeps the five
                // bank items in their listed order, followed by the item that was already last:
                // PreSep, 1, 2, 3, PostSep, last.
                parentForm.toolStrip.Items.Insert(parentForm.toolStrip.Items.Count-1, this.buttonBankAdHocPreSep);
                parentForm.toolStrip.Items.Insert(parentForm.toolStrip.Items.Count-1, this.buttonBankAdHoc1ToolStripButton);
                parentForm.toolStrip.Items.Insert(parentForm.toolStrip.Items.Count-1, this.buttonBankAdHoc2ToolStripButton);
                parentForm.toolStrip.Items.Insert(parentForm.toolStrip.Items.Count-1, this.buttonBankAdHoc3ToolStripButton);
                parentForm.toolStrip.Items.Insert(parentForm.toolStrip.Items.Count - 1, this.buttonBankAdHocPostSep);

                SetStatusBarLabel(GetElapsedTimeString());
            }

            // Runs even when there is no MDI parent.
            InternalFocusedItemChanged();

            // Exceptions here are swallowed, so syncing the dialog can never break activation.
            try
            {
                FilterConfigDlg dlg = parentForm.get_filter_config_dialog(false);
                if (dlg != null && dlg.Visible)
                {
                    // The filter stack is not ready yet, so the update is deferred through the
                    // message queue with a retry budget of 3.
                    if (m_filterStringStack1.IsUninitialized)
                    {
                        WindowsActivatedHelperHandler delWindowsActivatedHelper =
                            new WindowsActivatedHelperHandler(window_activated_helper);
                        BeginInvoke(delWindowsActivatedHelper, 3);
                    }
                    else
                        dlg.set_log_window_owner(
                        this,
                        false,
                        m_filterStringStack1.CurrentNamedXml,
                        m_filterStringStack1.CurrentAdHocXml,
                        new FilterConfigDlg.FilterApplyHandler(filterConfigToolStripMenuItem_OnApply),
                        m_filterConfigStateInfo);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Deferred retry for the filter dialog update. Each call re-checks the dialog and the
        /// filter stack, and queues itself again with index minus one while the stack is still
        /// uninitialized. Starting from 3, the calls run 3, 2, 1, 0, and the fourth shows a warning
        /// instead of queuing again. If the dialog has been closed or hidden in the meantime, the
        /// chain stops quietly.
        /// </summary>
        private void window_activated_helper(int index)
        {
            try
            {
                FilterConfigDlg dlg = (MdiParent as MDIMainForm).get_filter_config_dialog(false);
                if (dlg != null && dlg.Visible)
                {
                    if (m_filterStringStack1.IsUninitialized)
                    {
                        if (index > 0)
                        {
                            WindowsActivatedHelperHandler delWindowsActivatedHelper =
                                new WindowsActivatedHelperHandler(window_activated_helper);
                            BeginInvoke(delWindowsActivatedHelper, (index-1));
                        }
                        else
                            ShowStandardException("Due to an internal framework problem the filter configuration dialog might not be updated.  You should close it and re-open it.");
                    }
                    else
                        dlg.set_log_window_owner(
                        this,
                        false,
                        m_filterStringStack1.CurrentNamedXml,
                        m_filterStringStack1.CurrentAdHocXml,
                        new FilterConfigDlg.FilterApplyHandler(filterConfigToolStripMenuItem_OnApply),
                        m_filterConfigStateInfo);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs the shutdown steps in order and never cancels the close. If any step throws, the
        /// remaining steps are skipped and one error message is shown.
        /// </summary>
        private void LogWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // The closing flag is set first. Unhooking the auto-refresh tick with a new
                // delegate works because a delegate for the same method and target compares equal.
                m_windowClosing = true;
                m_autoRefreshLogTimer.Tick -= new EventHandler(this.autoRefreshLogTimer_Tick);

                // Settings are saved while the window's state is still intact, before the read
                // thread is stopped.
                this.writeConfigurationChanges();
                kill_log_read_thread();
                if (m_interfaceSearchThreadCtrl != null)
                    m_interfaceSearchThreadCtrl.Dispose();
                Thread.Sleep(400);	// this is contrived, but A) it will be killed off anyway as soon as the windows command returns, and B) The reason I wait
                // is because I do some tricks in the worker thread, and I dont want any dead pointer derefs, so I give it a moment to finish.
                flush_memory_bookmarks_to_sources();
                write_bookmark_file();

                // Each linked report window drops its reference to this window before the list is
                // cleared.
                foreach (histogram_window w in m_LinkedHistograms)
                    w.OwnerLogWindow = null;
                m_LinkedHistograms.Clear();

                foreach (context_attrib_report_window w in m_LinkedContextAttrbReports)
                    w.OwnerLogWindow = null;
                m_LinkedContextAttrbReports.Clear();

                foreach (DanglingObjectWindow w in m_LinkedDanglingObjectWindows)
                    w.OwnerLogWindow = null;
                m_LinkedDanglingObjectWindows.Clear();

                foreach (ProfileWindow w in m_LinkedProfileWindows)
                    w.OwnerLogWindow = null;
                m_LinkedProfileWindows.Clear();
            }
            catch (Exception ex)
            {
                this.ShowStandardException(ex, "An error occurred while saving your settings.");
            }
        }
        /// <summary>
        /// Writes the current display and column settings into the parent's configuration. The
        /// column layout is stored twice: as the default, and under a key built from the open
        /// files' extensions. Errors, including a missing parent, are caught and reported.
        /// </summary>
        public void writeConfigurationChanges()
        {
            try
            {
                MDIMainForm parentForm = MdiParent as MDIMainForm;
                parentForm.Config.logWindowConfig.ShowFunctionNames = m_bShowFunctionName;
                parentForm.Config.logWindowConfig.Maximized = (WindowState == FormWindowState.Maximized);
                parentForm.Config.logWindowConfig.DefaultColumnConfig = m_colInfo.save_to_xml();

                String colToColorName = String.Empty;

                if (m_colToColor == COLUMN_COLOR_ON_REGEX_INDEX ||
                    m_colToColor == COLUMN_COLOR_ON_FILTER_INDX)
                {
                    colToColorName = String.Empty;
                }
                // An index above -1 is looked up as a position in the column definitions, and that
                // column's name is stored. An index of -1 keeps the empty name.
                if (m_colToColor > -1)
                {
                    ColumnDef columnDefinition = (ColumnDef)m_colInfo.col_definitions()[m_colToColor];
                    colToColorName = columnDefinition.m_name;
                }
                parentForm.Config.logWindowConfig.ColumnToColor = colToColorName;

                String fileExtsName = String.Empty;
                // The key is the single file's extension, for example ".log". Several files give
                // their extensions in file order, joined by "|", duplicates included: ".log",
                // ".txt" and ".log" give ".log|.txt|.log". A file without an extension adds an
                // empty entry, so "a" followed by "b.log" gives "|.log".
                if (m_strFileNamesWithData.Count == 1)
                {
                    fileExtsName = Path.GetExtension(m_strFileNamesWithData[0].filename);
                }
                else
                {
                    String[] extListString = new String[m_strFileNamesWithData.Count];
                    for (int i = 0; i < m_strFileNamesWithData.Count; i++)
                    {
                        FileWithData fnwd = m_strFileNamesWithData[i];
                        extListString[i] = Path.GetExtension(fnwd.filename);
                    }
                    fileExtsName = String.Join("|", extListString);
                }

                // Removing any existing entry first lets Add replace the layout saved under the
                // same key.
                if (parentForm.Config.logWindowConfig.ColumnConfigByExt.ContainsKey(fileExtsName))
                    parentForm.Config.logWindowConfig.ColumnConfigByExt.Remove(fileExtsName);
                parentForm.Config.logWindowConfig.ColumnConfigByExt.Add(fileExtsName, m_colInfo.save_to_xml());
            }
            catch (Exception ex)
            {
                this.ShowStandardException(ex, "An error occurred while saving your configuration settings.");
            }
        }
    }
}
