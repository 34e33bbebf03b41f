/*
 * Holds the shared state of the log viewer window: constants, the reader objects that supply log
 * messages, a bounded message cache, display and bookmark flags, and the menu and toolbar
 * controls. It also declares Win32 imports for the clipboard and for GDI font metrics. The raw
 * reader, the interface cursor and the search reader are separate fields, and the cursor must
 * always read from the same source as the raw reader. A background thread, two UI-thread timers,
 * and a set of handler delegates kept as fields sit beside this data, so the methods of the class
 * share all of it through these members.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Text;   //for StringBuilder
using System.Security.Cryptography;


namespace PELMEDEX.LogViewer
{
    public partial class LogWindow : Form
    {
        //This constant determines our maximum size for the m_loadedEntries cache.
        //  This cache automatically prepopulates itself after searches.
        //  On the upside, this makes the non-filtered-display case so fast!
        //  On the downside, too high a size could make us run out of memory.
        private const int MAX_SAVED_LOADED_ENTRIES = 500;

        internal const ulong REALLY_HIGH_TIME_VALUE = 8863084066665136127UL;

        /// <summary>
        /// Name of a custom clipboard format for timestamp jump targets; the producing and
        /// consuming sides must use this exact string to recognise each other's data.
        /// </summary>
        internal const string ClipBoardDataFormat_TimestampJumpTarget = "PELMEDEX Log Viewer Time Target";
        /// <summary>
        /// The parentheses set this name apart from ordinary filter names; changing the text
        /// changes which saved filter is treated as the default.
        /// </summary>
        internal const String DEFAULT_FILTER_NAME = "(Default)";
        /// <summary>
        /// Property key string; renaming it stops previously stored filters from being read back
        /// with this setting.
        /// </summary>
        internal const String FILTER_PROP_USE_UNION = "combine-with-union";

        //One nanosecond represents one BillionthInterval (1,000,000,000ths) of a second.
        private const UInt64 NS_IN_ONE_MS = 1000 * 1000;
        /// <summary>
        /// Because NS_IN_ONE_MS is UInt64, the whole product is computed in 64 bits: 1,000,000 ×
        /// 1000 × 60 × 60 = 3,600,000,000,000 ns per hour. This is far too large for a 32-bit int
        /// but well within ulong range.
        /// </summary>
        private const UInt64 NS_IN_ONE_HR = NS_IN_ONE_MS * 1000 * 60 * 60;

        /// <summary>
        /// The IMAGE_ constants are twelve consecutive values from 0 to 11, one per message or
        /// control kind. Each value must stay unique, and a new kind needs the next free number.
        /// </summary>
        internal const int IMAGE_USER_STARTTRACING = 0;
        internal const int IMAGE_USER_STOPTRACING = 1;
        internal const int IMAGE_USER_NOTE = 2;
        internal const int IMAGE_USER_WARNING = 3;
        internal const int IMAGE_USER_ERROR = 4;
        internal const int IMAGE_USER_ENTERSCOPE = 5;
        internal const int IMAGE_USER_EXITSCOPE = 6;
        internal const int IMAGE_USER_CTOR = 7;
        internal const int IMAGE_USER_DTOR = 8;
        internal const int IMAGE_CTRL_ADDCONTEXTATTRIB = 9;
        internal const int IMAGE_CTRL_ADDTOPIC = 10;
        internal const int IMAGE_USER_CORRUPTMSG = 11;

        /// <summary>
        /// Display name of the entry that turns column colouring off.
        /// </summary>
        internal const string COLUMN_COLOR_NONE_NAME = "None";
        /// <summary>
        /// The two special colour modes use negative sentinels (-999 and -998). These can never
        /// equal each other or any zero-or-positive index, so they must stay negative and distinct.
        /// </summary>
        internal const int COLUMN_COLOR_ON_REGEX_INDEX = -999;
        internal const string COLUMN_COLOR_ON_REGEX_NAME = "By Regular Expression";
        internal const int COLUMN_COLOR_ON_FILTER_INDX = -998;
        internal const string COLUMN_COLOR_ON_FILTER_NAME = "By Named Filter";

        /// <summary>
        /// Background thread the window uses for reading work; it runs alongside the UI thread,
        /// which owns all controls.
        /// </summary>
        Thread m_workerThread;
        /// <summary>
        /// Reader for the opened log or logs; m_interfaceLogCursor must be rebuilt whenever this is
        /// replaced.
        /// </summary>
        ILogReader m_rawLogFile;
        //RULE - the CursorSourceReader instance in LogWindow.m_InterfaceLogCursor
        //      MUST ALWAYS HAVE THE SAME SOURCE as LogWindow.m_rawLogFile.
        CursorSourceReader m_interfaceLogCursor;
        /// <summary>
        /// Reader used for searches, kept apart from the display cursor so a search does not move
        /// the displayed position.
        /// </summary>
        FilteredReader m_interfaceSearchReader;

        /// <summary>
        /// When caching is active, these two messages record the earliest and latest messages seen
        /// by the cache, giving the time span currently held.
        /// </summary>
        bool m_cachingReaderActive;
        LogMessage m_earliestCacheMsgSeen;
        LogMessage m_latestCacheMsgSeen;

        /// <summary>
        /// Set once the window starts closing, so that later work can tell the window is shutting
        /// down.
        /// </summary>
        bool m_windowClosing;

        /// <summary>
        /// Task and target timestamp handed to the interface read thread; they are kept together so
        /// the thread sees a matching pair.
        /// </summary>
        LogReaderThreadInfo.ETask m_InterfaceReadThreadTask;
        MessageTimestamp m_InterfaceReadThreadTime;
        /// <summary>
        /// Timestamp of the last focused row, kept separately from the task time above.
        /// </summary>
        MessageTimestamp m_LastFocusedTimestamp;

        /// <summary>
        /// A System.Windows.Forms.Timer raises Tick on the UI thread, so its handler can touch the
        /// controls directly.
        /// </summary>
        System.Windows.Forms.Timer m_autoRefreshLogTimer;


        //The message cache for what is currently loaded.
        MessageCache m_LoadedEntries;


        //If the m_interfaceLogCursor is pointing at a MergingReader, then
        //the underlying LogReader objects will be in there.  We use the contents of
        //the list only for detecting duplicates as we refresh.  In our use of this list
        //we avoid having to query MergingReader about its contents.  For that reason, we only
        //add to this list.  We never remove from it, because all logs we open remain open
        //for the duration of the LogWindow instance.
        List<LogReader> m_underlyingMergedSources;

        //The timezone in effect for the current log file.
        int m_LogTimeZoneOffset;

        //The bias between UTC and what the local computer declares UTC-relative timezone is explicitly.
        int m_MyTimeZoneOffset;

        //The index into the list of tz's we believe is correct.
        int m_EffectiveZoneOffset;
        /// <summary>
        /// Control object for the interface search thread.
        /// </summary>
        InterfaceSearchThreadCtrl m_interfaceSearchThreadCtrl;

        /// <summary>
        /// Column layout and settings; m_bInColumnReconfig is raised while these are being changed.
        /// </summary>
        ColumnManagement m_colInfo;

        bool m_bInColumnReconfig;

        /// <summary>
        /// Stays false until the form has finished setting up, so event handlers fired during setup
        /// can tell it is still in progress.
        /// </summary>
        internal bool m_bInitializeComplete;

        /// <summary>
        /// Match mode and format flags from the last use of the search dialog.
        /// </summary>
        LogFilterOnString.EMatchModeFlag m_SearchDlgLastModeFlags;
        LogFilterOnString.EMatchFormatFlag m_SearchDlgLastFormatFlags;

        /// <summary>
        /// Keys already supplied during this window's lifetime, kept in memory.
        /// </summary>
        IList<string> m_cachedCryptoKeys;
        // this is the last bookmark that has been followed to. not necessarily the current bookmark
        BinLogBookmark m_followLogItem;
        /// <summary>
        /// Timer tied to following a bookmark; m_followLogItem holds the last bookmark followed.
        /// </summary>
        System.Windows.Forms.Timer m_followCompletionTimer;

        /// <summary>
        /// Checked and unchecked images.
        /// </summary>
        Image m_imageChecked;
        Image m_imageUnchecked;

        /// <summary>
        /// State of the filter configuration dialog, kept on the window so it lasts between
        /// openings of the dialog.
        /// </summary>
        FilterConfigDlg.StateInfo m_filterConfigStateInfo;

        /// <summary>
        /// These handler delegates are stored in fields, so the same instances remain referenced
        /// for as long as the window exists.
        /// </summary>
        LogSeekDataReady3Handler m_seekDataReady3Handler;
        LogSeekDataBoundsHandler m_seekDataBoundsHandler;
        LogSeekDataEmptyHandler m_seekDataEmptyHandler;
        LogLookupReaderThreadInfoHandler m_lookupReaderThreadInfoHandler;
        LogDisplayStringHandler m_displayStringHandler;

        /// <summary>
        /// Standard WinForms container for components that are disposed along with the form; the
        /// resource manager supplies localized resources to the controls.
        /// </summary>
        internal System.ComponentModel.IContainer components;
        internal System.ComponentModel.ComponentResourceManager resources;

        /// <summary>
        /// Main list of log rows.
        /// </summary>
        private LogListView listView1;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem fileNewWindowToolStripMenuItem;
        private ToolStripMenuItem fileOpenNextToolStripMenuItem;
        private ToolStripMenuItem fileOpenLatestToolStripMenuItem;
        private ToolStripMenuItem fileReplaceNextToolStripMenuItem;
        private ToolStripMenuItem fileReplaceLatestToolStripMenuItem;
        private ToolStripMenuItem fileDeleteLogToolStripMenuItem;
        private ToolStripMenuItem fileExportToolStripMenuItem;
        private ToolStripMenuItem editToolStripMenuItem;
        private ToolStripMenuItem copyAsToolStripMenuItem;
        private ToolStripMenuItem copyAsSimpleTextToolStripMenuItem;
        private ToolStripMenuItem copyAsRichTextToolStripMenuItem;
        private ToolStripMenuItem copyAsHtmlToolStripMenuItem;
        private ToolStripMenuItem copyAsCsvToolStripMenuItem;
        private ToolStripMenuItem copyAsFormatTextToolStripMenuItem;
        private ToolStripMenuItem editPasteToolStripMenuItem;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripMenuItem timeJitterToolStripMenuItem;
        private ToolStripMenuItem logHeaderToolStripMenuItem;
        private ToolStripMenuItem showFunctionNamesToolStripMenuItem;
        private ToolStripMenuItem showContextInDetailToolStripMenuItem;
        private ToolStripMenuItem manageColumnsToolStripMenuItem;
        private ToolStripMenuItem refreshLogToolStripMenuItem;
        private ToolStripMenuItem autoRefreshLogToolStripMenuItem;
        private ToolStripMenuItem showBookmarksToolStripMenuItem;
        internal ToolStripMenuItem colorColumnToolStripMenuItem;
        private ToolStripMenuItem filterToolStripMenuItem;
        private ToolStripMenuItem filterUndoToolStripMenuItem;
        private ToolStripMenuItem filterRedoToolStripMenuItem;
        private ToolStripSeparator filterSeparator90;
        /// <summary>
        /// Global time range commands appear both as menu items and as toolbar buttons, so both
        /// sets must be enabled and disabled together.
        /// </summary>
        private ToolStripMenuItem filterGlobalTimeRangeSet;
        private ToolStripMenuItem filterGlobalTimeRangeSetBegin;
        private ToolStripMenuItem filterGlobalTimeRangeSetEnd;
        private ToolStripMenuItem filterGlobalTimeRangeUnset;
        private ToolStripSeparator filterSeparator91;
        private ToolStripMenuItem filterQuickStringToolStripMenuItem;
        private ToolStripMenuItem filterAddToCurrentToolStripMenuItem;
        private ToolStripMenuItem filterSetTraceLevelToolStripMenuItem;
        private ToolStripMenuItem filterSetTraceLevelAllToolStripMenuItem;
        private ToolStripMenuItem filterSetTraceLevelVerboseToolStripMenuItem;
        private ToolStripMenuItem filterSetTraceLevelNotesToolStripMenuItem;
        private ToolStripMenuItem filterSetTraceLevelStatusToolStripMenuItem;
        private ToolStripMenuItem filterSetTraceLevelWarningToolStripMenuItem;
        private ToolStripMenuItem filterSetTraceLevelErrorToolStripMenuItem;
        private ToolStripMenuItem filterSetTraceLevelCriticalToolStripMenuItem;
        private ToolStripMenuItem filterConfigToolStripMenuItem;
        private ToolStripMenuItem filterClearAllToolStripMenuItem;
        private ToolStripMenuItem filterSavedFiltersToolStripMenuItem;
        private ToolStripMenuItem searchToolStripMenuItem;
        private ToolStripMenuItem searchForwardOnNamedFilterToolStripMenuItem;
        private ToolStripMenuItem searchBackwardOnNamedFilterToolStripMenuItem;
        private ToolStripMenuItem searchForwardOnMsgTypeFilterToolStripMenuItem;
        private ToolStripMenuItem searchBackwardOnMsgTypeFilterToolStripMenuItem;
        private ToolStripMenuItem searchForwardOnColorFilterToolStripMenuItem;
        private ToolStripMenuItem searchBackwardOnColorFilterToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator80;
        private ToolStripMenuItem searchMatchingScopeToolStripMenuItem;
        private ToolStripMenuItem searchTimestampJumpToolStripMenuItem;
        private ToolStripMenuItem searchNextSameThreadToolStripMenuItem;
        private ToolStripMenuItem searchPrevSameThreadToolStripMenuItem;
        private ToolStripMenuItem searchLastSameThreadToolStripMenuItem;
        private ToolStripMenuItem searchStepOutForwardCallLevelToolStripMenuItem;
        private ToolStripMenuItem searchStepOutBackwardCallLevelToolStripMenuItem;
        private ToolStripMenuItem searchStepOverForwardCallLevelToolStripMenuItem;
        private ToolStripMenuItem searchStepOverBackwardCallLevelToolStripMenuItem;
        private ToolStripMenuItem searchStepIntoForwardCallLevelToolStripMenuItem;
        private ToolStripMenuItem searchStepIntoBackwardCallLevelToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator82;
        private ToolStripMenuItem searchToggleBookmarkToolStripMenuItem;
        private ToolStripMenuItem searchNextBookmarkToolStripMenuItem;
        private ToolStripMenuItem searchPrevBookmarkToolStripMenuItem;
        /// <summary>
        /// Toolbar buttons that mirror menu commands declared above; the two must stay in step.
        /// </summary>
        private ToolStripButton searchMatchingScopeToolStripButton;
        private ToolStripButton searchTimestampJumpToolStripButton;
        private ToolStripButton refreshLogToolStripButton;
        private ToolStripButton autoRefreshLogToolStripButton;
        private ToolStripSeparator bookmarkToolStripSeparator;
        private ToolStripButton bookmarkToggleToolStripButton;
        private ToolStripButton bookmarkJumpNextToolStripButton;
        private ToolStripButton bookmarkJumpPrevToolStripButton;
        private ToolStripSeparator filteringToolStripSeparator;
        /// <summary>
        /// Each drop-down button is paired with a ToolStripDropDown that supplies its items.
        /// </summary>
        private ToolStripDropDownButton filterConfigDropDownToolStripButton;
        private ToolStripDropDown filterConfigDropDown;
        private ToolStripButton filterUndoToolStripButton;
        private ToolStripButton filterRedoToolStripButton;
        private ToolStripButton filterClearAllToolStripButton;
        private ToolStripSeparator afterFilteringToolStripSeparator;
        private ToolStripButton searchFirstMsgTypeToolStripButton;
        private ToolStripButton searchPrevMsgTypeToolStripButton;
        private ToolStripDropDownButton searchMsgTypeToolStripButton;
        private ToolStripDropDown searchMsgTypeToolStripDropDown;
        private ToolStripButton searchNextMsgTypeToolStripButton;
        private ToolStripButton searchLastMsgTypeToolStripButton;
        private ToolStripSeparator afterSearchMsgTypeStripSeparator;
        private ToolStripButton timeSynchroNowToolStripButton;
        private ToolStripMenuItem timeSynchroNowToolStripMenuItem;
        private ToolStripMenuItem timeSynchroAllToolStripMenuItem;
        private ToolStripMenuItem decryptMessageToolStripMenuItem;
        private ToolStripMenuItem manageSmartTagsToolStripMenuItem;
        private ToolStripMenuItem manageSmartTagsDrawEmToolStripMenuItem;
        private ToolStripButton showFunctionNameToolStripButton;
        private ToolStripButton showContextInDetailToolStripButton;
        private ToolStripDropDownButton filterSetTraceLevelToolStripButton;
        private ToolStripDropDown filterSetTraceLevelToolStripDropDown;
        private ToolStripMenuItem toolsMenu;
        private ToolStripMenuItem toolsAnaylzeContextAttribs;
        private ToolStripMenuItem toolsAnaylzeDanglingObjects;
        private ToolStripMenuItem toolsProfile;
        private ToolStripMenuItem toolsTakeSnapshot;
        private ToolStripSeparator buttonBankAdHocPreSep;
        /// <summary>
        /// Three drop-down buttons in a bank, each with its own drop-down, placed between
        /// separators.
        /// </summary>
        private ToolStripDropDownButton buttonBankAdHoc1ToolStripButton;
        private ToolStripDropDown buttonBankAdHoc1ToolStripDropDown;
        private ToolStripDropDownButton buttonBankAdHoc2ToolStripButton;
        private ToolStripDropDown buttonBankAdHoc2ToolStripDropDown;
        private ToolStripDropDownButton buttonBankAdHoc3ToolStripButton;
        private ToolStripDropDown buttonBankAdHoc3ToolStripDropDown;
        private ToolStripSeparator buttonBankAdHocPostSep;
        private ToolStripButton buttonGlobalTimeRangeSet;
        private ToolStripButton buttonGlobalTimeRangeSetBegin;
        private ToolStripButton buttonGlobalTimeRangeSetEnd;
        private ToolStripButton buttonGlobalTimeRangeUnset;
        private ToolStripSeparator buttonGlobalTimeRangeSep;

        /// <summary>
        /// These flags describe the list's current display state: an empty log, and placeholder
        /// loading rows at the top or bottom while more messages are fetched.
        /// </summary>
        internal bool m_bLogHasNoRows;
        internal bool m_bShowLeadingLoadingRow;
        internal bool m_bShowTrailingLoadingRow;
        /// <summary>
        /// First visible message, anchor of the selection range, and focused message; they can
        /// point at different messages.
        /// </summary>
        internal LogMessage m_firstVisibleMsg;
        internal LogMessage m_anchoredItem;
        internal LogMessage m_focusedMessage;

        /// <summary>
        /// Tooltip shown while scrolling, together with its position, kept apart from the
        /// per-message tooltip.
        /// </summary>
        private ToolTip m_scrollTip;
        private Point m_scrollTipPos;
        private ToolTip m_messageTip;

        /// <summary>
        /// Spacing value used with the message tooltip.
        /// </summary>
        private int m_messageTipSpace;

        /// <summary>
        /// Separate dirty flags, so bookmarks can be out of date on disk and in memory
        /// independently.
        /// </summary>
        private bool m_bookmarksDirtyDisk;
        private bool m_bookmarksDirtyMemory;

        //********        -----------        *************************


        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool OpenClipboard(IntPtr hWndNewOwner);


        /// <summary>
        /// Win32 clipboard calls: the clipboard must be opened before EmptyClipboard or
        /// SetClipboardData, and closed afterwards, or other programs cannot use it.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool CloseClipboard();


        /// <summary>
        /// Emptying the clipboard removes all existing formats and makes the opener the clipboard
        /// owner.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool EmptyClipboard();


        /// <summary>
        /// ANSI form of RegisterClipboardFormat. Registering the same name returns the same format
        /// ID in every process, and a return of zero means failure.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern uint RegisterClipboardFormatA(string lpszFormat);


        /// <summary>
        /// GlobalLock returns a pointer into a moveable global block; it must be balanced by
        /// GlobalUnlock before the handle is passed to SetClipboardData.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr GlobalLock(IntPtr hMem);


        /// <summary>
        /// GlobalUnlock decrements the lock count on the block.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr GlobalUnlock(IntPtr hMem);


        /// <summary>
        /// Allocates the global block whose handle is given to the clipboard; a return of zero
        /// means failure.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr GlobalAlloc(uint uFlags, int dwBytes);


        /// <summary>
        /// SetClipboardData requires memory allocated with this moveable flag.
        /// </summary>
        const uint GMEM_MOVEABLE = 0x0002;


        /// <summary>
        /// Standard Win32 clipboard format IDs: 1 is ANSI text and 13 is UTF-16 text.
        /// </summary>
        const uint CF_TEXT = 1, CF_UNICODETEXT = 13;


        /// <summary>
        /// After a successful call the system owns the memory handle, so the caller must not free
        /// it.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetClipboardData(uint uFormat, IntPtr hMem);

        /// <summary>
        /// SelectObject returns the object previously selected into the device context; that object
        /// should be selected back before the new one is deleted.
        /// </summary>
        [DllImport("gdi32")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        /// <summary>
        /// DeleteObject frees a GDI object handle and must not be called on an object still
        /// selected into a device context.
        /// </summary>
        [DllImport("gdi32")]
        public static extern bool DeleteObject(IntPtr objectHandle);

        /// <summary>
        /// GetOutlineTextMetrics with a zero size and a null buffer returns the byte count needed,
        /// so it is called twice: once to size the buffer and once to fill it.
        /// </summary>
        [DllImport("gdi32", CharSet = CharSet.Ansi)]
        public static extern int GetOutlineTextMetrics(IntPtr hdc, int cbData, IntPtr lpOtm);

        /// <summary>
        /// Running count of mouse wheel detents.
        /// </summary>
        private int m_mouseWheelDetents;

        /// <summary>
        /// Maps values to colours for column colouring.
        /// </summary>
        internal ValueToColorMapper m_valueToColorMapper;

        /// <summary>
        /// Font used when drawing bookmarks.
        /// </summary>
        private Font bookmarkFont;

        /// <summary>
        /// Flag for locking window updates.
        /// </summary>
        private bool m_lockWindowUpdate;

        //********        -----------        *************************

    }
}
