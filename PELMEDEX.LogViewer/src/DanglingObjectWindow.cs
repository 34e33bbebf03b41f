/*
 * Scans a binary log on a worker thread for constructor and destructor user messages and pairs
 * them by the value of their "ThisPointer" context attribute, so that objects that were built but
 * never torn down, or the reverse, stand out. The worker never touches controls: it posts each
 * find, progress tick and completion through BeginInvoke of the private events, and their handlers
 * update the list on the UI thread. OwnerLogWindow, the log reader and an MDIMainForm parent must
 * all be in place before the window handle is created, because HandleCreated reads the owner's
 * icon, the parent's time-zone setting and starts the scan. A refresh resumes from the last
 * bookmark the worker saw and appends to the existing results. Paired rows are parked in a hidden
 * list unless "show paired" is on.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// State is split by thread: the worker writes only m_lastBookmarkSeen and reads the reader
    /// fields, while the list, tracking dictionary and hidden list are touched only by handlers
    /// that run on the UI thread.
    /// </summary>
    public class DanglingObjectWindow : Form
    {
        /// <summary>
        /// These delegate types let the worker pass typed arguments through Control.BeginInvoke;
        /// the arguments are packed in object arrays, so their order must match these signatures
        /// exactly.
        /// </summary>
        private delegate void InterfaceMessageHandler(object sender, string Message);
        private delegate void TimestampHandler(object sender, MessageTimestamp timestamp);
        private delegate void ConstructDestructHandler(object sender, bool isConstruct, ulong thisPointerValue, MessageTimestamp timestamp);
        private delegate void WorkCompleteHandler(object sender);

        /// <summary>
        /// Busy from the moment a scan thread starts until the WorkComplete handler runs; refresh
        /// is refused and its context entry disabled while busy.
        /// </summary>
        enum EWorkState
        {
	        eWorkState_Idle = 0,
	        eWorkState_Busy = 1
        }
        /// <summary>
        /// Sub-item order matches the four columns the constructor adds: Value, Constructed,
        /// Destructed, Notes.
        /// </summary>
        const int	SUBITEM_VALUE = 0;
        const int	SUBITEM_OPEN = 1;
        const int	SUBITEM_CLOSE = 2;
        const int	SUBITEM_NOTES = 3;
        

        /// <summary>
        /// Shown in a time column when that half of the pair never appeared; the jump commands
        /// compare against this text to decide whether the row's Tag holds a timestamp for that
        /// side.
        /// </summary>
        const string NULL_TIME_DISPLAY = "[null]";

        private LogWindow				m_OwnerLogWindow = null;
        private ILogReader              m_logReader = null;
        private EWorkState				m_workState = EWorkState.eWorkState_Idle;
        /// <summary>
        /// Offset applied when rendering timestamps; NewTimeZoneSetting picks the user's offset,
        /// the log's offset, or zero for UTC.
        /// </summary>
        int								m_iEffectiveZoneOffset;
        int								m_iMyZoneOffset;
        int								m_iLogZoneOffset;
        /// <summary>
        /// Start and end times for the progress percentage; these initial values are overwritten by
        /// set_log_time_range_utc or by the start and stop events from the worker.
        /// </summary>
        AbsoluteTime					m_logBegin = new AbsoluteTime(10);
        AbsoluteTime					m_logEnd = new AbsoluteTime(100);
        /// <summary>
        /// Null means no scan has run yet, so the worker starts at the first message; otherwise it
        /// seeks here and skips this message, which makes a refresh process only newer entries.
        /// </summary>
        BinLogBookmark					m_lastBookmarkSeen = null;
        event    InterfaceMessageHandler        m_InterfaceMessage;
        event    TimestampHandler               m_LogStartTime;
        event    TimestampHandler               m_LogStopTime;
        event    ConstructDestructHandler       m_ObjectConstructDestruct;
        event    TimestampHandler               m_ReportTimestamp;
        event    WorkCompleteHandler            m_WorkComplete;

        /// <summary>
        /// Passed into every reader call; its cancel flag is cleared before each scan, set by
        /// Dispose, and polled by the worker after each message.
        /// </summary>
        ReaderControl                           m_readerControl = new ReaderControl();        
        /// <summary>
        /// Pointer values seen constructed whose destruct has not arrived yet; a destruct removes
        /// the entry, so whatever is left at the end is dangling.
        /// </summary>
        Dictionary<UInt64, ListViewItem>        m_trackingItems = new Dictionary<UInt64, ListViewItem>();
        /// <summary>
        /// Rows with both timestamps, pulled out of the list while paired rows are hidden; kept so
        /// toggling can restore them and time-zone changes still re-render them.
        /// </summary>
        List<ListViewItem> m_invisibleItems = new List<ListViewItem>();
        bool m_showCompleteItems = false;
        #region Context Menu
        ToolStripMenuItem m_contextMenuJumpFirst;
        ToolStripMenuItem m_contextMenuJumpLast;
        ToolStripMenuItem m_contextMenuAddToFilter;
        ToolStripMenuItem m_contextMenuRefresh;
        ToolStripMenuItem m_showMatchedItems;
        #endregion

        #region Sorter
        /// <summary>
        /// Compares rows by the plain text of one sub-item with String.Compare, so numbers and
        /// timestamps sort as text: for example "100" comes before "99" in ascending order.
        /// </summary>
        class MyTextSorter : System.Collections.IComparer
        {
            bool m_ascending;
            int m_index;
            public MyTextSorter(int Index, bool Ascending)
            {
                m_index = Index;
                m_ascending = Ascending;
            }
            public bool Ascending { get { return m_ascending; } }
            public int Index { get { return m_index; } }            
            #region -- Implementation of IComparer Interface --
            /// <summary>
            /// The descending order is the ascending result with its sign flipped; both arguments
            /// are assumed to be ListViewItems.
            /// </summary>
            int System.Collections.IComparer.Compare(Object x, Object y)
            { // [sorts on the specified sub-item]
                ListViewItem item_x = x as ListViewItem;
                ListViewItem item_y = y as ListViewItem;
                int result = System.String.Compare(item_x.SubItems[m_index].Text, item_y.SubItems[m_index].Text);
                if (!m_ascending)
                    result = (result * -1);
                return result;
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// The designer sets the list to List view, so the columns are rebuilt here and the view
        /// switched to Details. Menu items, toolbar buttons and (later) context entries share the
        /// same click handlers, so each command behaves the same wherever it is invoked.
        /// </summary>
        public DanglingObjectWindow()
        {
            InitializeComponent();
            // The scan starts on handle creation because BeginInvoke, which the worker relies on,
            // needs the window handle to exist.
            this.HandleCreated += new EventHandler(DanglingObjectWindow_HandleCreated);
            this.FormClosed += new FormClosedEventHandler(DanglingObjectWindow_FormClosed);
            this.Deactivate += new EventHandler(OnDeactivate);
            this.Activated += new EventHandler(OnActivated);
            MDIMainForm.SyncToolbarWithActiveChild(this, listView1, jumpFirstToolStripButton, OnActivated, OnDeactivate);
            listView1.Columns.Clear();
            listView1.Columns.Add("Value", 80);
            listView1.Columns.Add("Constructed", 80);
            listView1.Columns.Add("Destructed", 80);
            listView1.Columns.Add("Notes", 280);
            listView1.FullRowSelect = true;
            listView1.View = View.Details;
            this.refreshReportToolStripMenuItem.Click += new EventHandler(refreshReportToolStripMenuItem_Click);
            this.searchToolStripMenuItem.DropDownOpening += new EventHandler(searchToolStripMenuItem_DropDownOpening);
            this.searchJumpEarliestToolStripMenuItem.Click += new EventHandler(searchJumpEarliestToolStripMenuItem_Click);
            this.searchJumpLatestToolStripMenuItem.Click += new EventHandler(searchJumpLatestToolStripMenuItem_Click);
            this.showMatchedItemsToolStripMenuItem.Click += new EventHandler(this.showMatchedItemsToolStripMenuItem_Click);
            this.jumpFirstToolStripButton.Click += new EventHandler(searchJumpEarliestToolStripMenuItem_Click);
            this.jumpLastToolStripButton.Click += new EventHandler(searchJumpLatestToolStripMenuItem_Click);
            this.refreshLogToolStripButton.Click += new EventHandler(refreshReportToolStripMenuItem_Click);
            this.showMatchedItemsToolStripButton.Click += new EventHandler(this.showMatchedItemsToolStripMenuItem_Click);
            listView1.ColumnClick += new ColumnClickEventHandler(listView1_ColumnClick);
            // Every private event has one handler wired here, so the worker's BeginInvoke calls
            // always have a target.
            this.m_InterfaceMessage += new InterfaceMessageHandler(DanglingObjectWindow_InterfaceMessage);
            this.m_ObjectConstructDestruct += new ConstructDestructHandler(DanglingObjectWindow_ObjectConstructDestruct);
            this.m_LogStartTime += new TimestampHandler(DanglingObjectWindow_LogStartTime);
            this.m_LogStopTime += new TimestampHandler(DanglingObjectWindow_LogStopTime);
            this.m_ReportTimestamp += new TimestampHandler(DanglingObjectWindow_ReportTimestamp);
            this.m_WorkComplete += new WorkCompleteHandler(DanglingObjectWindow_WorkComplete);
        }

        /// <summary>
        /// A failure anywhere here, such as a null owner window or a parent that is not an
        /// MDIMainForm, stops the scan from starting and is reported through the standard exception
        /// dialog.
        /// </summary>
        void DanglingObjectWindow_HandleCreated(object sender, EventArgs e)
        {
            try
            {
                this.Icon = this.m_OwnerLogWindow.Icon;
                this.CreateContextMenu();
                this.NewTimeZoneSetting();
                // Cleared before the thread starts so a cancel left over from an earlier run does
                // not stop the new scan at once.
                m_readerControl.reset_cancel_operation();
                Thread t = new Thread(LogWorkerThread);
                t.Start();
                // Yields the rest of this time slice so the new thread gets a chance to begin.
                System.Threading.Thread.Sleep(0);
                this.labelAnalyzing.Text = "Analyzing...(0%)";
                m_workState = EWorkState.eWorkState_Busy;
            }
            catch (Exception ex)
            {
                LogWindow.ShowStandardException(ex);
            }
        }

        /// <summary>
        /// Merges this window's four buttons into the MDI parent's toolbar while the window is
        /// active. OnDeactivate takes these instances out again.
        /// </summary>
        void OnActivated(System.Object sender, EventArgs e)
        {
            MDIMainForm form = this.MdiParent as MDIMainForm;
            if (form != null)
            {
                // Finds the last separator and inserts just after it. Example: items [A, Sep, B,
                // C] give index 2, leaving A, Sep, jump first, jump last, refresh, show paired, B,
                // C. With no separator after index 0, the buttons go just before the last item.
                int insertIndex = form.toolStrip.Items.Count - 1;
                while (insertIndex > 0 && !(form.toolStrip.Items[insertIndex] is ToolStripSeparator))
                    --insertIndex;
                if (insertIndex <= 0)
                {
                    insertIndex = form.toolStrip.Items.Count - 1;
                }
                else
                {
                    ++insertIndex;
                }
                // Reset on each activation so the buttons do not keep a pressed look from an
                // earlier click.
                this.jumpFirstToolStripButton.Checked = false;
                this.jumpLastToolStripButton.Checked = false;
                form.toolStrip.Items.Insert(insertIndex, this.jumpFirstToolStripButton);
                form.toolStrip.Items.Insert(insertIndex + 1, this.jumpLastToolStripButton);
                form.toolStrip.Items.Insert(insertIndex + 2, this.refreshLogToolStripButton);
                form.toolStrip.Items.Insert(insertIndex + 3, this.showMatchedItemsToolStripButton);
            }            
        }

        /// <summary>
        /// Removes the same four button instances that OnActivated inserted, so each activation and
        /// deactivation pair leaves the parent toolbar as it was.
        /// </summary>
        void OnDeactivate(System.Object sender, EventArgs e)
        {
            MDIMainForm form = this.MdiParent as MDIMainForm;
            if (form != null)
            {
                form.toolStrip.Items.Remove(this.refreshLogToolStripButton);
                form.toolStrip.Items.Remove(this.jumpFirstToolStripButton);
                form.toolStrip.Items.Remove(this.jumpLastToolStripButton);
                form.toolStrip.Items.Remove(this.showMatchedItemsToolStripButton);
            }
        }

        /// <summary>
        /// Built in HandleCreated, after InitializeComponent has loaded the resource manager whose
        /// images it reuses; each entry calls the same handler as its main-menu or toolbar
        /// counterpart.
        /// </summary>
        private void CreateContextMenu()
        {
            this.listView1.ContextMenuStrip = new ContextMenuStrip();
            this.listView1.ContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(ContextMenuStrip_Opening);
            this.m_contextMenuJumpFirst = new ToolStripMenuItem("Jump to Object &Construction", ((Image)(this.resources.GetObject("jumpFirstAttribute.Image"))), new EventHandler(this.searchJumpEarliestToolStripMenuItem_Click));
            this.m_contextMenuJumpLast = new ToolStripMenuItem("Jump to Object &Destruction", ((Image)(this.resources.GetObject("jumpLastAttribute.Image"))), new EventHandler(this.searchJumpLatestToolStripMenuItem_Click));
            this.m_contextMenuAddToFilter = new ToolStripMenuItem("&Add Context Value To Filter", null, new EventHandler(this.searchAddValueToFilter_Click));
            this.m_contextMenuRefresh = new ToolStripMenuItem("&Refresh Display", ((Image)(this.resources.GetObject("refreshNowToolStripButton.Image"))), new EventHandler(this.refreshReportToolStripMenuItem_Click));
            this.m_showMatchedItems = new ToolStripMenuItem("Show Paired Items", null, new EventHandler(this.showMatchedItemsToolStripMenuItem_Click));
            this.m_contextMenuJumpFirst.ImageTransparentColor = System.Drawing.Color.Cyan;
            this.m_contextMenuJumpLast.ImageTransparentColor = System.Drawing.Color.Cyan;
            this.m_contextMenuRefresh.ImageTransparentColor = System.Drawing.Color.Cyan;
            this.listView1.ContextMenuStrip.Items.Add(m_contextMenuJumpFirst);
            this.listView1.ContextMenuStrip.Items.Add(m_contextMenuJumpLast);
            this.listView1.ContextMenuStrip.Items.Add(m_contextMenuAddToFilter);
            this.listView1.ContextMenuStrip.Items.Add(m_contextMenuRefresh);
            this.listView1.ContextMenuStrip.Items.Add(m_showMatchedItems);
        }

        /// <summary>
        /// Every entry is first reset and then re-enabled from the current selection, so the menu
        /// never shows stale state. Any exception is swallowed so the menu can still open.
        /// </summary>
        void ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (sender is ContextMenuStrip)
                {
                    this.m_contextMenuJumpFirst.Enabled = false;
                    this.m_contextMenuJumpLast.Enabled = false;
                    this.m_contextMenuAddToFilter.Enabled = false;
                    this.m_contextMenuRefresh.Enabled = false;
                    this.m_showMatchedItems.Enabled = true;

                    // A jump needs exactly one selected row and a real time in the matching
                    // column, not empty and not the null marker.
                    if (this.listView1.SelectedItems.Count == 1 && this.m_OwnerLogWindow != null)
                    {
                        ListViewItem item = this.listView1.SelectedItems[0];
                        this.m_contextMenuJumpFirst.Enabled = !string.IsNullOrEmpty(item.SubItems[1].Text) && !string.Equals(item.SubItems[1].Text, NULL_TIME_DISPLAY);
                        this.m_contextMenuJumpLast.Enabled = !string.IsNullOrEmpty(item.SubItems[2].Text) && !string.Equals(item.SubItems[2].Text, NULL_TIME_DISPLAY);
                    }

                    this.m_contextMenuAddToFilter.Enabled = (this.listView1.SelectedItems.Count > 0 && this.m_OwnerLogWindow != null);
                    if (this.m_contextMenuAddToFilter.Enabled)
                    {
                        // Joins the selected values with commas for the caption, e.g. rows "4096"
                        // and "8192" give "&Add Context Values '4096,8192' To Filter"; the text
                        // goes to Helpers.Ellipsesify with a limit of 80.
                        StringBuilder sb = new StringBuilder();
                        foreach (ListViewItem item in listView1.SelectedItems)
                        {
                            if (sb.Length > 0)
                                sb.Append(",");
                            sb.Append(item.SubItems[0].Text);
                        }
                        this.m_contextMenuAddToFilter.Text = string.Format("&Add Context Value{0} '{1}' To Filter", this.listView1.SelectedItems.Count > 1 ? "s" : "",  Helpers.Ellipsesify(sb.ToString(), true, 80));
                    }
                    else
                    {
                        this.m_contextMenuAddToFilter.Text = "&Add Context Value To Filter";
                    }

                    // Refresh is offered only when no scan is running, matching the guard in the
                    // refresh handler.
                    this.m_contextMenuRefresh.Enabled = this.m_workState == EWorkState.eWorkState_Idle;
                    this.m_showMatchedItems.Checked = this.m_showCompleteItems;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Applies the same enable rules as the context menu to the Search menu entries before they
        /// show.
        /// </summary>
        void searchToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            if (this.listView1.SelectedItems.Count == 1 && this.m_OwnerLogWindow != null)
            {
                ListViewItem item = this.listView1.SelectedItems[0];
                this.searchJumpEarliestToolStripMenuItem.Enabled = !string.IsNullOrEmpty(item.SubItems[1].Text) && !string.Equals(item.SubItems[1].Text, NULL_TIME_DISPLAY);
                this.searchJumpLatestToolStripMenuItem.Enabled = !string.IsNullOrEmpty(item.SubItems[2].Text) && !string.Equals(item.SubItems[2].Text, NULL_TIME_DISPLAY);
            }
            else
            {
                this.searchJumpEarliestToolStripMenuItem.Enabled = false;
                this.searchJumpLatestToolStripMenuItem.Enabled = false;
            }
        }

        /// <summary>
        /// Detaches from the owner log window; errors are ignored because the form is already
        /// closing.
        /// </summary>
        void DanglingObjectWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                if (this.m_OwnerLogWindow != null)
                {
                    this.m_OwnerLogWindow.UnlinkDanglingObjectWindow(this);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The row's Tag is a pair whose Key is the construction time; the null-marker check
        /// guarantees the Key is present before it is passed to the owner's jump.
        /// </summary>
        void searchJumpEarliestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.listView1.SelectedItems.Count == 1 && this.m_OwnerLogWindow != null)
            {
                ListViewItem item = this.listView1.SelectedItems[0];
                if (item != null)
                {
                    if (!String.IsNullOrEmpty(item.SubItems[1].Text) && !string.Equals(item.SubItems[1].Text, NULL_TIME_DISPLAY))
                    {
                        MessageTimestamp mt = ((KeyValuePair<MessageTimestamp, MessageTimestamp>) item.Tag).Key;
                        this.m_OwnerLogWindow.JumpToTimestamp(mt, true); 
                        this.m_OwnerLogWindow.Activate();
                    }
                }
            }
        }

        /// <summary>
        /// Same as the construction jump, but uses the pair's Value, the destruction time.
        /// </summary>
        void searchJumpLatestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.listView1.SelectedItems.Count == 1 && this.m_OwnerLogWindow != null)
            {
                ListViewItem item = this.listView1.SelectedItems[0];
                if (item != null)
                {
                    if (!String.IsNullOrEmpty(item.SubItems[2].Text) && !string.Equals(item.SubItems[2].Text, NULL_TIME_DISPLAY))
                    {
                        MessageTimestamp mt = ((KeyValuePair<MessageTimestamp, MessageTimestamp>) item.Tag).Value;
                        this.m_OwnerLogWindow.JumpToTimestamp(mt, true); 
                        this.m_OwnerLogWindow.Activate();
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when idle and only when refresh_log reports success. The new scan resumes
        /// after m_lastBookmarkSeen, so rows and tracked pointers from earlier scans stay and new
        /// results are added to them.
        /// </summary>
        void refreshReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.m_workState != EWorkState.eWorkState_Idle)
                    return;
                if (this.m_logReader != null)
                {
                    if (this.m_logReader.refresh_log())
                    {
                        m_readerControl.reset_cancel_operation();
                        Thread t = new Thread(LogWorkerThread);
                        t.Start();
                        System.Threading.Thread.Sleep(0);
                        this.labelAnalyzing.Text = "Analyzing...";
                        m_workState = EWorkState.eWorkState_Busy;
                    }
                }
            }
            catch (Exception ex)
            {
                LogWindow.ShowStandardException(ex, "An error occurred while refreshing the report");
            }
        }

        void showMatchedItemsToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Hiding removes every row whose Tag has both timestamps; showing appends the
                // parked rows at the end of the list and clears the parked list. The check marks
                // on the menu item and the toolbar button are kept in step with the flag.
                if (this.m_showCompleteItems)
                {
                    this.m_showCompleteItems = false;
                    int idx = 0;
                    // The index advances only when nothing is removed, because RemoveAt shifts the
                    // next row into the same slot. Example: [P paired, Q paired, R open] removes P
                    // and Q at index 0, then steps past R.
                    while(idx < this.listView1.Items.Count)
                    {
                        ListViewItem item = this.listView1.Items[idx];
                        KeyValuePair<MessageTimestamp, MessageTimestamp> times = (KeyValuePair<MessageTimestamp, MessageTimestamp>)item.Tag;
                        if (times.Value != null && times.Key != null)
                        {
                            this.m_invisibleItems.Add(item);
                            this.listView1.Items.RemoveAt(idx);
                        }
                        else
                        {
                            ++idx;
                        }
                    }
                }
                else
                {
                    this.m_showCompleteItems = true;
                    foreach (ListViewItem item in this.m_invisibleItems)
                    {
                        this.listView1.Items.Add(item);
                    }
                    this.m_invisibleItems.Clear();
                }
                this.showMatchedItemsToolStripMenuItem.Checked = this.m_showCompleteItems;
                this.showMatchedItemsToolStripButton.Checked = this.m_showCompleteItems;
            }
            catch (Exception ex)
            {
                LogWindow.ShowStandardException(ex, "An error occurred while refreshing the report");
            }
        }

        /// <summary>
        /// Each click flips the direction of the previous sorter, whichever column it was on; the
        /// first click has no sorter, so it sorts ascending.
        /// </summary>
        void listView1_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            try
            {
                bool ascending = listView1.ListViewItemSorter != null && (listView1.ListViewItemSorter as MyTextSorter).Ascending;
                listView1.ListViewItemSorter = new MyTextSorter(e.Column, !ascending);
                listView1.Sort();   
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each selected Value is parsed as a decimal UInt64; rows whose text does not parse are
        /// skipped, and if none parse no filter is added. The values become a filter on the
        /// "ThisPointer" context attribute.
        /// </summary>
        void searchAddValueToFilter_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (this.listView1.SelectedItems.Count > 0 && this.m_OwnerLogWindow != null)
                {
                    ILogFilter filter = null;
                    UInt64Vector_t values = new UInt64Vector_t();
                    foreach (ListViewItem item in this.listView1.SelectedItems)
                    {
                        try
                        {
                            values.Add(Convert.ToUInt64(item.SubItems[0].Text));
                        }
                        catch (Exception) { }
                    }
                    if (values.Count > 0)
                    {
                        filter = new LogFilterOnValueContextAttribute("ThisPointer", values);
                    }
                    if (filter != null)
                    {
                        this.m_OwnerLogWindow.add_current_message_to_filter_common(filter);
                    }
                }
            }
            catch (Exception ex)
            {
                LogWindow.ShowStandardException(ex, "An error occurred while adjusting the filter");
            }
        }

        /// <summary>
        /// Needs an MDIMainForm parent, because the setting is read from its config. An option
        /// outside the three handled cases leaves the offset and the column captions as they were.
        /// </summary>
        public void NewTimeZoneSetting()
        {
            MDIMainForm parentForm = this.MdiParent as MDIMainForm;
            TimeZoneViewOption option = parentForm.Config.mainConfig.TimeZoneOption;

            switch (option)
            {
                case TimeZoneViewOption.eTimeZoneMyLocal:
                    m_iEffectiveZoneOffset = m_iMyZoneOffset;
                    listView1.Columns[1].Text = "Constructed (L)";
                    listView1.Columns[2].Text = "Destructed (L)";
                    break;

                case TimeZoneViewOption.eTimeZoneLogLocal:
                    m_iEffectiveZoneOffset = m_iLogZoneOffset;
                    listView1.Columns[1].Text = "Constructed (C)";
                    listView1.Columns[2].Text = "Destructed (C)";
                    break;

                case TimeZoneViewOption.eTimeZoneUTC:
                    m_iEffectiveZoneOffset = 0;
                    listView1.Columns[1].Text = "Constructed (U)";
                    listView1.Columns[2].Text = "Destructed (U)";
                    break;
            }

            // Both visible and parked rows are re-rendered from the timestamps stored in their
            // Tags; a null side keeps its marker text.
            foreach (ListViewItem item in listView1.Items)
            {
                KeyValuePair<MessageTimestamp, MessageTimestamp> times = (KeyValuePair<MessageTimestamp, MessageTimestamp>)item.Tag;
                if (times.Key != null)
                {
                    item.SubItems[1].Text = Helpers.timestamp_as_string(times.Key, m_iEffectiveZoneOffset, false);
                }
                if (times.Value != null)
                {
                    item.SubItems[2].Text = Helpers.timestamp_as_string(times.Value, m_iEffectiveZoneOffset, false);
                }
            }
            foreach (ListViewItem item in this.m_invisibleItems)
            {
                KeyValuePair<MessageTimestamp, MessageTimestamp> times = (KeyValuePair<MessageTimestamp, MessageTimestamp>)item.Tag;
                if (times.Key != null)
                {
                    item.SubItems[1].Text = Helpers.timestamp_as_string(times.Key, m_iEffectiveZoneOffset, false);
                }
                if (times.Value != null)
                {
                    item.SubItems[2].Text = Helpers.timestamp_as_string(times.Value, m_iEffectiveZoneOffset, false);
                }
            }
        }

        #region Properties
        /// <summary>
        /// The setter reads the owner's two time-zone offsets at the moment of assignment; they
        /// take effect at the next NewTimeZoneSetting call.
        /// </summary>
        public LogWindow OwnerLogWindow
        {
            get
            {
                return (this.m_OwnerLogWindow);
            }
            set
            {
                this.m_OwnerLogWindow = value;
                if (this.m_OwnerLogWindow != null)
                {
                    this.m_iMyZoneOffset = this.m_OwnerLogWindow.MyTimeZoneOffset;
                    this.m_iLogZoneOffset = this.m_OwnerLogWindow.LogTimeZoneOffset;
                }
            }
        }

        public void set_log_title(string title)
        {
            this.Text = string.Format("Dangling objects in {0}", title);
        }

        public void set_log_reader(ILogReader logReader)
        {
            this.m_logReader = logReader;
        }


        /// <summary>
        /// Copies only the raw time values into the existing begin and end objects used for the
        /// progress percentage.
        /// </summary>
        public void set_log_time_range_utc(MessageTimestamp start, MessageTimestamp end)
        {
            m_logBegin.m_TimeValue = start.m_time.m_TimeValue;
            m_logEnd.m_TimeValue = end.m_time.m_TimeValue;
        }

        #endregion

        #region Event handlers
        void DanglingObjectWindow_InterfaceMessage(object sender, string message)
        {
            LogWindow.ShowStandardException(message);
        }

        /// <summary>
        /// Raised only for a scan that starts from the first message, so the begin time is the
        /// log's first timestamp.
        /// </summary>
        void DanglingObjectWindow_LogStartTime(object sender, MessageTimestamp timestamp)
        {
            m_logBegin.m_TimeValue = timestamp.m_time.m_TimeValue;
            this.labelAnalyzing.Text = "Analysis Running (0%)...";
        }

        /// <summary>
        /// Raised only when the read loop ends normally; cancelled or failed scans skip it.
        /// </summary>
        void DanglingObjectWindow_LogStopTime(object sender, MessageTimestamp timestamp)
        {
            m_logEnd.m_TimeValue = timestamp.m_time.m_TimeValue;
            this.labelAnalyzing.Text = "Analysis Complete.";
        }

        /// <summary>
        /// Progress is the share of the begin-to-end span reached so far. Example: begin 1000, end
        /// 5000, current 3000 gives 2000 / 4000, shown as "Analysis Running (50.0%)...".
        /// </summary>
        void DanglingObjectWindow_ReportTimestamp(object sender, MessageTimestamp timestamp)
        {
            try
            {
                // Calculate completion.
                UInt64 duration = m_logEnd.m_TimeValue - m_logBegin.m_TimeValue;
                UInt64 done = timestamp.m_time.m_TimeValue - m_logBegin.m_TimeValue;
                double percent = ((double)done / (double)duration) * 100;
                this.labelAnalyzing.Text = string.Format("Analysis Running ({0:F1}%)...", percent);
            }
            catch (Exception)
            {
        	}
        }

        /// <summary>
        /// Posted by the worker on every exit path, so the window always returns to idle and
        /// refresh is offered again.
        /// </summary>
        void DanglingObjectWindow_WorkComplete(object sender)
        {
            this.m_workState = EWorkState.eWorkState_Idle;
            this.labelAnalyzing.Text = "Analysis Complete.";
        }

        /// <summary>
        /// Does the pairing on the UI thread. A construct for an untracked pointer adds a row and
        /// starts tracking it. A second construct for a tracked pointer marks the existing row with
        /// a missing destruct and adds no row; the pointer stays tracked and the row keeps its
        /// first construction time. A destruct for a tracked pointer completes the row, stops
        /// tracking it and parks it when paired rows are hidden. A destruct for an untracked
        /// pointer adds a row with a missing construct.
        /// </summary>
        void DanglingObjectWindow_ObjectConstructDestruct(object sender, bool isConstruct, ulong thisPointerValue, MessageTimestamp timestamp)
        {
            try
            {
                if (isConstruct)
                {
                    ListViewItem item;
                    if (this.m_trackingItems.TryGetValue(thisPointerValue, out item) == true)
                    {
                        item.SubItems[2].Text = NULL_TIME_DISPLAY;
                        item.SubItems[3].Text = "Missing destruct entry!";
                    }
                    else
                    {
                        // Adds three empty sub-items so indexes 1 to 3 exist before they are
                        // written; the Tag pair starts with a null destruction side.
                        item = listView1.Items.Add(thisPointerValue.ToString());
                        item.SubItems.Add(String.Empty);
                        item.SubItems.Add(String.Empty);
                        item.SubItems.Add(String.Empty);
                        item.Tag = new KeyValuePair<MessageTimestamp, MessageTimestamp>(new MessageTimestamp(timestamp), null);
                        item.SubItems[1].Text = Helpers.timestamp_as_string(timestamp, m_iEffectiveZoneOffset, false);
                        this.m_trackingItems.Add(thisPointerValue, item);
                    }
                }
                else
                {
                    ListViewItem item;
                    if (this.m_trackingItems.TryGetValue(thisPointerValue, out item) == true)
                    {
                        item.SubItems[2].Text = Helpers.timestamp_as_string(timestamp, m_iEffectiveZoneOffset, false);
                        // A KeyValuePair cannot be changed in place, so a new pair is built
                        // keeping the original construction time.
                        item.Tag = new KeyValuePair<MessageTimestamp, MessageTimestamp>(((KeyValuePair<MessageTimestamp, MessageTimestamp>)item.Tag).Key, new MessageTimestamp(timestamp));
                        this.m_trackingItems.Remove(thisPointerValue);
                        if (!m_showCompleteItems)
                        {
                            this.m_invisibleItems.Add(item);
                            this.listView1.Items.Remove(item);
                        }
                    }
                    else
                    {
                        item = listView1.Items.Add(thisPointerValue.ToString());
                        item.SubItems.Add(String.Empty);
                        item.SubItems.Add(String.Empty);
                        item.SubItems.Add(String.Empty);
                        // The construction side stays null, so the hide toggle treats this row as
                        // unpaired and it always stays visible.
                        item.Tag = new KeyValuePair<MessageTimestamp, MessageTimestamp>(null, new MessageTimestamp(timestamp));
                        item.SubItems[1].Text = NULL_TIME_DISPLAY;
                        item.SubItems[2].Text = Helpers.timestamp_as_string(timestamp, m_iEffectiveZoneOffset, false);
                        item.SubItems[3].Text = "Missing construct entry!";
                    }
                }
            }
            catch (Exception ex)
            {
                LogWindow.ShowStandardException(ex, "Error handing data.");
            }
        }
        #endregion

        #region Thread used to pump data through the system
        /// <summary>
        /// Runs on its own thread and reports only through BeginInvoke. ArgumentOutOfRangeException
        /// is its internal abort signal for seek failures and cancellation and is caught silently.
        /// Every path ends by posting WorkComplete.
        /// </summary>
        void LogWorkerThread()
        {
            ILogReader logReader = null;
            try
            {
                logReader = this.m_logReader;
                LogMessage msg = new LogMessage();
                if (this.m_lastBookmarkSeen == null)
                {
                    if (!logReader.seek_first(msg, this.m_readerControl))
                    {
                        throw new ArgumentOutOfRangeException();
                    }
                    try
                    {
                        // Provide progress.
                        this.BeginInvoke(this.m_LogStartTime, new object[] { this, new MessageTimestamp(msg.timestamp()) });
                    }
                    catch (Exception)
                    {
            	    }
                }
                else
                {
                    // On a refresh, the reader seeks to the saved bookmark and then steps once
                    // with next, so the message already processed is not counted twice.
                    if (!logReader.seek_bookmark(this.m_lastBookmarkSeen, msg, this.m_readerControl))
                    {
                        string strMessage = "An internal error occurred while seeking to the more recently seen log position. Some data may not be accurate.";
                        try
                        {
                            this.BeginInvoke(this.m_InterfaceMessage, new object[] { this, strMessage });
                        }
                        catch (Exception)
                        {
            	        }
                        throw new ArgumentOutOfRangeException();
                    }
                    if (!logReader.next(msg, this.m_readerControl))
                    {
                        throw new ArgumentOutOfRangeException();
                    }
                }

                // Determine which context attribute holds the object pointer (if it exists).
                byte desiredAttrId = 0;
                uint attribCnt = logReader.context_attribute_count();
                for (uint i = 0; i < attribCnt; ++i)
                {
                    BinLogContextAttribute attrib = logReader.context_attribute_at_idx(i);
                    if (attrib == null || !attrib.valid())
                        continue;
                    if (attrib.type() != EContextAttributeType.eContextAttributeType_Id)
                        continue;
                    if (attrib.name() == "ThisPointer")
                        desiredAttrId = attrib.id();
                }

                // --------------------------------------------------
                // Main read loop!
                // --------------------------------------------------
                MessageTimestamp time = new MessageTimestamp(msg.timestamp());
                // Starting the clock 20 seconds back makes the first message trigger a progress
                // report at once.
                DateTime lastReport = System.DateTime.Now - System.TimeSpan.FromSeconds(20);
                do
                {
                    // Saved before the message is handled so a later refresh resumes after the
                    // last message read, even if this scan was cancelled.
                    this.m_lastBookmarkSeen = msg.bookmark();
                    time = new MessageTimestamp(msg.timestamp());

                    if (msg.msg_type() == EMsgType.eMsgType_User)
                    {
                        // Constructor counts as a construct and Destructor as a destruct. That
                        // mapping is the isConstruct flag passed at the BeginInvoke below.
                        if (msg.user_msg_type() == EUserMsgSubtype.eUserMsgSubtype_Destructor ||
                            msg.user_msg_type() == EUserMsgSubtype.eUserMsgSubtype_Constructor)
                        {
                            try
                            {
                                ActiveAttributesVect_t activeContextAttribs = msg.active_context_attributes;
                                ActiveAttributeValuesVect_t activeContextAttribValues = msg.active_context_attribute_values;
                                // The attribute list and the value list run in parallel, so the
                                // index of the matching attribute selects its value.
                                for (int cAttrIdx = 0; cAttrIdx < activeContextAttribs.Count; ++cAttrIdx)
                                {
                                    ContextAttribValRef caRef = activeContextAttribs[cAttrIdx];
                                    if (caRef.attrib_id() == desiredAttrId)
                                    {
                                        if (activeContextAttribs.Count <= cAttrIdx)
                                        {
                                            break;
                                        }
                                        // Found it.
                                        UInt64 thisPointer = activeContextAttribValues[cAttrIdx].uint64_value();
                                        // A zero pointer cannot be tracked, so the message is
                                        // skipped.
                                        if (thisPointer == 0)
                                        {
                                            // If it's NULL, we can't track it.
                                            break;
                                        }
                                        // The construct flag is true only for the Constructor
                                        // subtype, so Destructor messages arrive at the handler as
                                        // destructs.
                                        this.BeginInvoke(this.m_ObjectConstructDestruct, new object[] { this, msg.user_msg_type() == EUserMsgSubtype.eUserMsgSubtype_Constructor, thisPointer, new MessageTimestamp(msg.timestamp()) });
                                        break;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    // Provide progress.
                    if ((System.DateTime.Now - lastReport).TotalSeconds >= 2.0)
                    {
                        try
                        {
                            this.BeginInvoke(this.m_ReportTimestamp, new object[] { this, time });
                        }
                        catch (Exception)
                        {
            	        }
                        lastReport = System.DateTime.Now;
                    }
                    // Checked after each message; throwing here leaves the loop through the silent
                    // catch below.
                    if (this.m_readerControl.is_cancel_operation_set())
                    {
                        throw new ArgumentOutOfRangeException();
                    }
                } while (logReader.next(msg, this.m_readerControl));

                // Notify about progress.
                try
                {
                    // Provide progress.
                    this.BeginInvoke(this.m_LogStopTime, new object[] { this, time });
                }
                catch (Exception)
                {
            	}
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            catch (OverflowException)
            {
                try
                {
                    this.BeginInvoke(this.m_InterfaceMessage, new object[] { this, LogWindow.GetTimeOutOfOrderWarning() });
                }
                catch (ObjectDisposedException)
                {
                    // Window has been closed but the object is still alive being reclaimed.
                }
                catch (Exception)
                {
                }
            }
            catch (ObjectDisposedException)
            {
                // Window has been closed but the object is still alive being reclaimed.
            }
            catch (Exception ex)
            {
                string strMessage = string.Format("{0}\n{1}", "An internal error occurred while processing the log.  Some data may not be accurate.", ex.Message);
                try
                {
                    this.BeginInvoke(this.m_InterfaceMessage, new object[] { this, strMessage });
                }
                catch (Exception)
                {
            	}
            }
            // Posted whatever happened above; if the window is already disposed, BeginInvoke
            // throws and the exception is ignored.
            try
            {
                this.BeginInvoke(this.m_WorkComplete, new object[] { this });
            }
            catch (ObjectDisposedException)
            {
                // Window has been closed but the object is still alive being reclaimed.
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Forms designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Besides freeing the designer components, this sets the cancel flag so a running
            // worker stops at its next check.
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            if (disposing)
            {
                // Cancel any background work.
                this.m_readerControl.cancel_operation();
            }
            base.Dispose( disposing );
        }

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Kept as a field so CreateContextMenu can reuse the same images as the menu and toolbar
        /// items.
        /// </summary>
        private System.ComponentModel.ComponentResourceManager resources;
        private ListView listView1;
        private Label labelAnalyzing;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripMenuItem refreshReportToolStripMenuItem;
        private ToolStripMenuItem showMatchedItemsToolStripMenuItem;
        private ToolStripMenuItem searchToolStripMenuItem;
        private ToolStripMenuItem searchJumpEarliestToolStripMenuItem;
        private ToolStripMenuItem searchJumpLatestToolStripMenuItem;
        private ToolStripButton refreshLogToolStripButton;
        private ToolStripButton jumpFirstToolStripButton;
        private ToolStripButton jumpLastToolStripButton;
        private ToolStripButton showMatchedItemsToolStripButton;



        /// <summary>
        /// The menu strip is hidden; its MergeAction and MergeIndex settings place Refresh and Show
        /// Paired into the parent's View menu and add the Search menu when menus are merged. The
        /// constructor later replaces the List view set here with Details.
        /// </summary>
        private void InitializeComponent()
        {
            this.resources = new System.ComponentModel.ComponentResourceManager(typeof(DanglingObjectWindow));
            this.listView1 = new System.Windows.Forms.ListView();
            this.labelAnalyzing = new System.Windows.Forms.Label();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.refreshReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showMatchedItemsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.searchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.searchJumpEarliestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.searchJumpLatestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.refreshLogToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.jumpFirstToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.jumpLastToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.showMatchedItemsToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listView1.Location = new System.Drawing.Point(12, 25);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(533, 260);
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.List;
            // 
            // labelAnalyzing
            // 
            this.labelAnalyzing.AutoSize = true;
            this.labelAnalyzing.Location = new System.Drawing.Point(9, 9);
            this.labelAnalyzing.Name = "labelAnalyzing";
            this.labelAnalyzing.Size = new System.Drawing.Size(94, 13);
            this.labelAnalyzing.TabIndex = 1;
            this.labelAnalyzing.Text = "Analysis complete.";
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewToolStripMenuItem,
            this.searchToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(487, 24);
            this.menuStrip1.TabIndex = 3;
            this.menuStrip1.Text = "menuStrip1";
            this.menuStrip1.Visible = false;
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.refreshReportToolStripMenuItem,
            this.showMatchedItemsToolStripMenuItem});
            this.viewToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
            this.viewToolStripMenuItem.Text = "&View";
            // 
            // refreshReportToolStripMenuItem
            // 
            this.refreshReportToolStripMenuItem.Image = ((System.Drawing.Image)(this.resources.GetObject("refreshNowToolStripButton.Image")));
            this.refreshReportToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Cyan;
            this.refreshReportToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.refreshReportToolStripMenuItem.MergeIndex = 8;
            this.refreshReportToolStripMenuItem.Name = "refreshReportToolStripMenuItem";
            this.refreshReportToolStripMenuItem.ShortcutKeyDisplayString = "F5";
            this.refreshReportToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.refreshReportToolStripMenuItem.ShowShortcutKeys = true;
            this.refreshReportToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.refreshReportToolStripMenuItem.Text = "&Refresh Report";
            // 
            // showMatchedItemsToolStripMenuItem
            // 
            this.showMatchedItemsToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.showMatchedItemsToolStripMenuItem.MergeIndex = 9;
            this.showMatchedItemsToolStripMenuItem.Name = "showMatchedItemsToolStripMenuItem";
            this.showMatchedItemsToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.showMatchedItemsToolStripMenuItem.Text = "Show &Paired Objects";
            // 
            // searchToolStripMenuItem
            // 
            this.searchToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.searchJumpEarliestToolStripMenuItem,
            this.searchJumpLatestToolStripMenuItem});
            this.searchToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.searchToolStripMenuItem.MergeIndex = 4;
            this.searchToolStripMenuItem.Name = "searchToolStripMenuItem";
            this.searchToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
            this.searchToolStripMenuItem.Text = "&Search";
            // 
            // searchJumpEarliestToolStripMenuItem
            // 
            this.searchJumpEarliestToolStripMenuItem.Image = ((System.Drawing.Image)(this.resources.GetObject("jumpFirstAttribute.Image")));
            this.searchJumpEarliestToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Cyan;
            this.searchJumpEarliestToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.searchJumpEarliestToolStripMenuItem.MergeIndex = 0;
            this.searchJumpEarliestToolStripMenuItem.Name = "searchJumpEarliestToolStripMenuItem";
            this.searchJumpEarliestToolStripMenuItem.ShortcutKeyDisplayString = "F4";
            this.searchJumpEarliestToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F4;
            this.searchJumpEarliestToolStripMenuItem.ShowShortcutKeys = true;
            this.searchJumpEarliestToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.searchJumpEarliestToolStripMenuItem.Text = "Jump to Object &Construction";
            // 
            // searchJumpLatestToolStripMenuItem
            // 
            this.searchJumpLatestToolStripMenuItem.Image = ((System.Drawing.Image)(this.resources.GetObject("jumpLastAttribute.Image")));
            this.searchJumpLatestToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Cyan;
            this.searchJumpLatestToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.searchJumpLatestToolStripMenuItem.MergeIndex = 1;
            this.searchJumpLatestToolStripMenuItem.Name = "searchJumpLatestToolStripMenuItem";
            this.searchJumpLatestToolStripMenuItem.ShortcutKeyDisplayString = "Shift+F4";
            this.searchJumpLatestToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F4 | System.Windows.Forms.Keys.Shift)));
            this.searchJumpLatestToolStripMenuItem.ShowShortcutKeys = true;
            this.searchJumpLatestToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.searchJumpLatestToolStripMenuItem.Text = "Jump to Object &Destruction";
            // 
            // refreshLogToolStripButton
            // 
            this.refreshLogToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.refreshLogToolStripButton.Image = ((System.Drawing.Image)(this.resources.GetObject("refreshNowToolStripButton.Image")));
            this.refreshLogToolStripButton.ImageTransparentColor = System.Drawing.Color.Cyan;
            this.refreshLogToolStripButton.Name = "refreshLogToolStripButton";
            this.refreshLogToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.refreshLogToolStripButton.Text = "Refresh Display (F5)";
            // 
            // jumpFirstToolStripButton
            // 
            this.jumpFirstToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.jumpFirstToolStripButton.Image = ((System.Drawing.Image)(this.resources.GetObject("jumpFirstAttribute.Image")));
            this.jumpFirstToolStripButton.ImageTransparentColor = System.Drawing.Color.Cyan;
            this.jumpFirstToolStripButton.Name = "jumpFirstToolStripButton";
            this.jumpFirstToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.jumpFirstToolStripButton.Text = "Jump to Object Construction (F4)";
            // 
            // jumpLastToolStripButton
            // 
            this.jumpLastToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.jumpLastToolStripButton.Image = ((System.Drawing.Image)(this.resources.GetObject("jumpLastAttribute.Image")));
            this.jumpLastToolStripButton.ImageTransparentColor = System.Drawing.Color.Cyan;
            this.jumpLastToolStripButton.Name = "jumpLastToolStripButton";
            this.jumpLastToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.jumpLastToolStripButton.Text = "Jump to Object Destruction (Shift+F4)";
            // 
            // showMatchedItemsToolStripButton
            // 
            this.showMatchedItemsToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.showMatchedItemsToolStripButton.Image = ((System.Drawing.Image)(this.resources.GetObject("jumpMatching.Image")));
            this.showMatchedItemsToolStripButton.ImageTransparentColor = System.Drawing.Color.Cyan;
            this.showMatchedItemsToolStripButton.Name = "showMatchedItemsToolStripButton";
            this.showMatchedItemsToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.showMatchedItemsToolStripButton.Text = "Show Paired Items";
            // 
            // DanglingObjectWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(557, 297);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.labelAnalyzing);
            this.Controls.Add(this.listView1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "DanglingObjectWindow";
            this.Text = "dangling_object_window";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
