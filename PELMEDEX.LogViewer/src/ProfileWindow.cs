/*
 * Shows a per-function timing profile of a log. A background thread reads every record from the
 * log reader, pairs enter-scope and exit-scope user messages on each thread into durations, and
 * adds them up into one report entry per function name. The worker reaches the UI only through
 * BeginInvoke on the private events wired in the constructor, so progress, errors, start and stop
 * times and completion are all handled on the UI thread. On completion the list view is filled
 * from m_ProfileReport. Column sorting, a context menu and a toolbar button then let the user jump
 * the owner log window to where a function's longest run began. OwnerLogWindow and the log reader
 * must be set before the window handle is created, because handle creation starts the worker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
    public partial class ProfileWindow : Form
    {
        /// <summary>
        /// Wires the designer controls, builds the thirteen report columns and subscribes the
        /// handlers to the private events. The worker thread is not started here but in
        /// ProfileWindow_HandleCreated, so its BeginInvoke calls have a window handle to post to.
        /// </summary>
        public ProfileWindow()
        {
            InitializeComponent();

            // Event handlers
            this.HandleCreated += new EventHandler(ProfileWindow_HandleCreated);
            this.FormClosed    += new FormClosedEventHandler(ProfileWindow_FormClosed);
            this.Deactivate    += new EventHandler(OnDeactivate);
            this.Activated     += new EventHandler(OnActivated);
            MDIMainForm.SyncToolbarWithActiveChild(this, listView1, jumpToolStripButton, OnActivated, OnDeactivate);
            // Mono's RevertMerge leaves the main menu marked as merged after a merge that moved no
            // item, as this hidden menu's empty View does, and then merges no log window's menu.
            menuStrip1.AllowMerge = false;

            // Add the columns to the profile report
            listView1.Columns.Clear();
            // Column order must match the SUBITEM_ constants, the order in which
            // ProfileWindow_WorkComplete appends subitems, and the index checks in MyTextSorter.
            // Moving a column here without changing all three misplaces data and sorting.
            listView1.Columns.Add("Function", 300);
            listView1.Columns.Add("Times Exec", 80);
            listView1.Columns.Add("Avg Exec Time", 100);
            listView1.Columns.Add("Shortest Exec Time", 100);
            listView1.Columns.Add("Longest Exec Time", 100);
            listView1.Columns.Add("Longest Exec TimeStamp", 150);
            listView1.Columns.Add("Longest/Avg Ratio",100);
            listView1.Columns.Add("[0...1 ms)", 100);
            listView1.Columns.Add("[1...16 ms)", 100);
            listView1.Columns.Add("[16...100 ms)", 100);
            listView1.Columns.Add("[100 ms...1 sec)", 100);
            listView1.Columns.Add("[1 sec...1 min)",100);
            listView1.Columns.Add("[1 min and above]",100);

            // Don't look at this, it isn't important.
            listView1.FullRowSelect = true;
            // Details view is what shows the column headers added above; the designer leaves the
            // list in List view.
            listView1.View = View.Details;

            // Set up event handlers
            listView1.ColumnClick               += listView1_ColumnClick;
            // Set up event handlers
            this.jumpToolStripButton.Click      += searchJumpToolStripMenuItem_Click;

            // These events are raised only through BeginInvoke from LogWorkerThread, so each
            // handler runs on the UI thread and may touch controls directly.
            m_InterfaceMessage                  += ProfileWindow_InterfaceMessage;
            m_LogStartTime                      += ProfileWindow_LogStartTime;
            m_LogStopTime                       += ProfileWindow_LogStopTime;
            m_ReportTimestamp                   += ProfileWindow_ReportTimestamp;
            m_WorkComplete                      += ProfileWindow_WorkComplete;
        }

        private void ProfileWindow_HandleCreated(object sender, EventArgs e)
        {
            try
            {
                // Reads the owner's icon, so OwnerLogWindow must already be set. If it is not set,
                // the throw lands in the catch below and the worker thread is never started.
                Icon = m_OwnerLogWindow.Icon;
                // Create the right-click menu and all associated event handlers
                CreateContextMenu();

                // Clears the cancel flag before the worker starts, because Dispose sets it and the
                // worker stops at the first record where it is set.
                m_readerControl.reset_cancel_operation();
                // A plain Thread is a foreground thread, so it runs until the log is fully read,
                // an error occurs or it sees the cancel flag.
                Thread workerThread = new Thread(LogWorkerThread);
                workerThread.Start();

                Thread.Sleep(0);
                labelAnalyzing.Text = "Analyzing...(0%)";
                // Setting Busy after Start still comes before ProfileWindow_WorkComplete sets
                // Idle. That handler is queued to this same UI thread and cannot run until this
                // handler returns.
                m_workState = EWorkState.eWorkState_Busy;
            }
            catch (Exception unhandledException)
            {
                LogWindow.ShowStandardException(unhandledException);
            }
        }

        /// <summary>
        /// Puts this window's jump button on the MDI parent's toolbar, just after the last
        /// separator, each time the window is activated. OnDeactivate takes it off again.
        /// </summary>
        private void OnActivated(object sender, EventArgs e)
        {
            if (MdiParent is MDIMainForm)
            {
                MDIMainForm mainForm = MdiParent as MDIMainForm;
                int index            = mainForm.toolStrip.Items.Count - 1;
                // Scans back from the end for a separator, e.g. items [A, Sep, B, C]: index 3 and
                // 2 fail, index 1 is the separator, and the button is inserted at 2, between Sep
                // and B.
                while ((index > 0 && !(mainForm.toolStrip.Items[index] is ToolStripSeparator)))
                {
                    index--;
                }

                // If no separator is found past position 0, the button goes before the last
                // toolbar item instead, e.g. four plain items give index 3.
                if (index <= 0)
                {
                    index = mainForm.toolStrip.Items.Count - 1;
                }
                else
                {
                    index++;
                }

                this.jumpToolStripButton.Checked = false;
                this.jumpToolStripButton.Checked = false;
                mainForm.toolStrip.Items.Insert(index, this.jumpToolStripButton);
            }
        }

        private void OnDeactivate(object sender, EventArgs e)
        {
            if (MdiParent is MDIMainForm)
            {
                var parent = MdiParent as MDIMainForm;
                // Removal is of the instance, so it undoes the insert made in OnActivated each
                // time the window loses focus.
                parent.toolStrip.Items.Remove(this.jumpToolStripButton);
            }
        }

        private void CreateContextMenu()
        {
            // Builds a new strip whose single jump item shares its click handler with the toolbar
            // button.
            listView1.ContextMenuStrip                    = new ContextMenuStrip();
            listView1.ContextMenuStrip.Opening           += ContextMenuStrip_Opening;

            // Create the jump menu item
            m_contextMenuJump                             = new ToolStripMenuItem("Jump to Longest Scope Enter", ((System.Drawing.Image)(resources.GetObject("jumpFirstAttribute.Image"))), new System.EventHandler(searchJumpToolStripMenuItem_Click));
            listView1.ContextMenuStrip.Items.Add(m_contextMenuJump);
        }

        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            try
            {
                if (sender is ContextMenuStrip)
                {
                    m_contextMenuJump.Enabled = false;

                    // Enabled only for a single selected row, an owner window and a non-empty
                    // longest-timestamp cell (index 5, SUBITEM_LONGEST_TIMESTAMP). Any exception,
                    // such as a row with fewer subitems, leaves the item disabled.
                    if (listView1.SelectedItems.Count == 1 && m_OwnerLogWindow != null)
                    {
                        ListViewItem selectedItem = listView1.SelectedItems[0];
                        // 5 is the magic number...
                        m_contextMenuJump.Enabled = !String.IsNullOrEmpty(selectedItem.SubItems[5].Text);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary> 
        /// Responds to the jump menu event for the context menu, it 
        /// enables the user to jump to a selected function enter scope
        /// which is loggged.
        /// </summary>
        private void searchJumpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count == 1 && m_OwnerLogWindow != null)
            {
                ListViewItem currentItem = listView1.SelectedItems[0];
                if (currentItem != null)
                {
                    // Tag holds a copy of the longest run's enter-scope timestamp, set in
                    // ProfileWindow_WorkComplete, so the jump lands where that run began.
                    var time = (MessageTimestamp)currentItem.Tag;
                    m_OwnerLogWindow.JumpToTimestamp(time, true);
                    m_OwnerLogWindow.Activate();
                }
            }
        }

        private void ProfileWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Destroy the data structures
            try
            {
                // Tell the owner window this profile window is just leaving
                if (m_OwnerLogWindow != null)
                {
                    // Lets the owner drop this window from its links. Any exception is swallowed
                    // so that closing always completes.
                    m_OwnerLogWindow.UnlinkProfileWindow(this);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Responds to the mouse click event on the column header of 
        /// the list view, it sorts ths list ascending or descending.       
        /// </summary>
        private void listView1_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            try
            {
                // The direction flips on every header click, whatever column was clicked. With no
                // sorter yet, ascending starts false and becomes true, so the first click sorts
                // ascending. A parse failure inside MyTextSorter during Sort is swallowed by the
                // catch below.
                bool ascending = ((listView1.ListViewItemSorter != null) && (listView1.ListViewItemSorter as MyTextSorter).Ascending);
                ascending = !ascending;

                listView1.ListViewItemSorter = new MyTextSorter(e.Column,ascending);
                listView1.Sort();
            }
            catch (Exception) { }
        }

        #region Properties
        public LogWindow OwnerLogWindow
        {
            get { return m_OwnerLogWindow; }
            set
            {
                m_OwnerLogWindow = value;
                if (m_OwnerLogWindow != null)
                {
                    // Caches the owner's time zone offset, which ProfileWindow_WorkComplete passes
                    // when formatting the longest-timestamp column. Until an owner is set, the
                    // offset stays 0.
                    m_iLogZoneOffset = m_OwnerLogWindow.LogTimeZoneOffset;
                }
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Window title as a parameter.
        /// </summary>
        /// <param name="title">The title to show</param>
        public void set_log_title(String title)
        {
            // E.g. the title "app.log" gives the caption "Profile app.log".
            Text = String.Format("Profile {0}", title);
        }

        /// <summary>
        /// Log reader containing the profile data as the parameter.
        /// </summary>
        public void set_log_reader(ILogReader logReader)
        {
            // LogWorkerThread copies this field once when it starts, so a reader set after the
            // window handle exists is not seen by a run already under way. A null reader throws in
            // the worker, and its general catch reports the error.
            m_logReader = logReader;
        }

        /// <summary>
        /// Only to dump data in this time range
        /// We support an explicitly visible range
        /// that is specified in GMT
        /// </summary>
        /// <param name="start">Start time</param>
        /// <param name="end">End time</param>
        public void set_log_time_range_utc(MessageTimestamp start, MessageTimestamp end)
        {
            // Copies the raw time values into the existing m_logBegin and m_logEnd objects rather
            // than replacing them. These bounds drive the progress percentage. On a first run,
            // ProfileWindow_LogStartTime later overwrites the begin value.
            m_logBegin.m_TimeValue = start.m_time.m_TimeValue;
            m_logEnd.m_TimeValue = end.m_time.m_TimeValue;
        }
        #endregion

        #region Profile event handlers
        /// <summary>
        /// Respond to an exception being thrown from the logging worker thread
        /// </summary>
        /// <param name="sender">Object raising the event.</param>
        /// <param name="message">Message that needs to be shown</param>
        private void ProfileWindow_InterfaceMessage(object sender, String message)
        {
            LogWindow.ShowStandardException(message);
        }

        /// <summary>
        /// Reports that the log is truly starting to log
        /// </summary>
        /// <param name="sender">Object raising the event.</param>
        /// <param name="timestamp">Timestamp of the log start event</param>
        private void ProfileWindow_LogStartTime(object sender, MessageTimestamp timestamp)
        {
            // Progress is measured from the first record read, replacing any begin value set by
            // set_log_time_range_utc.
            m_logBegin.m_TimeValue = timestamp.m_time.m_TimeValue;
            labelAnalyzing.Text = "Analysis Running (0%)...";
        }

        private void ProfileWindow_LogStopTime(object sender, MessageTimestamp timestamp)
        {
            // The end value becomes the last record's time only after the whole log has been read.
            // While the run is under way, the percentage uses the end value from
            // set_log_time_range_utc or the initial one.
            m_logEnd.m_TimeValue = timestamp.m_time.m_TimeValue;
            labelAnalyzing.Text = "Analysis Complete.";
        }

        private void ProfileWindow_ReportTimestamp(object sender, MessageTimestamp timestamp)
        {
            try
            {
                // Worked example: begin 1000, end 5000 and report time 3000 give 2000 / 4000 * 100
                // = 50.0, shown as "Analysis Running (50.0%)...". Any exception is swallowed, so a
                // progress update never disturbs the UI.
                ulong logLength = (m_logEnd.m_TimeValue - m_logBegin.m_TimeValue);
                ulong position  = (timestamp.m_time.m_TimeValue - m_logBegin.m_TimeValue);

                double percentComplete = (position / (double)logLength) * 100;
                labelAnalyzing.Text = String.Format("Analysis Running ({0:F1}%)...", percentComplete);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs on the UI thread after the worker has finished, failed or been cancelled. It turns
        /// each report entry into one list row and then empties m_ProfileReport, so the same
        /// entries are never listed twice.
        /// </summary>
        private void ProfileWindow_WorkComplete(object sender)
        {
            m_workState = EWorkState.eWorkState_Idle;
            labelAnalyzing.Text = "Analysis Complete.";

            // Format the data into the visual lists
            var spanFormat = new TimeSpanIntervalFormat();
            var dtObj      = new LogTimeFormat();
            foreach (var profileItem in m_ProfileReport)
            {
                // Column 0 is the item text itself; the subitems that follow are appended in
                // SUBITEM_ order.
                ListViewItem profileEntry = listView1.Items.Add(profileItem.Value.m_FunctionName);
                profileEntry.SubItems.Add(profileItem.Value.m_TimesExecuted.ToString());   
                profileEntry.SubItems.Add(String.Format(spanFormat, "{0}", profileItem.Value.m_AverageExecution));
                profileEntry.SubItems.Add(String.Format(spanFormat, "{0}", profileItem.Value.m_ShortestExecution));
                profileEntry.SubItems.Add(String.Format(spanFormat, "{0}", profileItem.Value.m_LongestExecution));
                profileEntry.SubItems.Add(Helpers.timestamp_as_string(profileItem.Value.m_LongestExecutionTimestamp, m_iLogZoneOffset, false));
                // Longest-to-average ratio, e.g. a longest run of 300 ticks over an average of 100
                // gives "3.00". The average can round to 0, e.g. a total of 1 tick over 3 runs. In
                // that case a non-zero longest run shows the fixed "1000000.00", and a zero
                // longest run shows "1.00".
                if (profileItem.Value.m_AverageExecution.Ticks == 0 && profileItem.Value.m_LongestExecution.Ticks != 0)
                {
                    profileEntry.SubItems.Add("1000000.00");
                }
                else if (profileItem.Value.m_AverageExecution.Ticks == 0)
                {
                    profileEntry.SubItems.Add("1.00");
                }
                else
                {
                    profileEntry.SubItems.Add(((float)profileItem.Value.m_LongestExecution.Ticks /(float)profileItem.Value.m_AverageExecution.Ticks).ToString("F2"));
                }
                profileEntry.SubItems.Add(profileItem.Value.m_LessThanOnemilliSecBucket.ToString());
                profileEntry.SubItems.Add(profileItem.Value.m_LessThanSixteenmillliSecBucket.ToString());
                profileEntry.SubItems.Add(profileItem.Value.m_LessThanOneHundredmilliSecBucket.ToString());
                profileEntry.SubItems.Add(profileItem.Value.m_LessThanOneSecBucket.ToString());
                profileEntry.SubItems.Add(profileItem.Value.m_LessThanOneMinuteBucket.ToString());
                profileEntry.SubItems.Add(profileItem.Value.m_MoreThanOneMinuteBucket.ToString());
                // Stores a copy of the longest run's enter timestamp for
                // searchJumpToolStripMenuItem_Click and the context menu's jump item.
                profileEntry.Tag = new MessageTimestamp(profileItem.Value.m_LongestExecutionTimestamp);
            }

            m_ProfileReport.Clear();
        }
        #endregion

        #region Profile implementation
        /// <summary>
        /// Logging thread worker function
        /// </summary>
        private void LogWorkerThread()
        {
            // Positions the reader, walks every record pairing scope enters and exits, then
            // aggregates and posts the results. ArgumentOutOfRangeException is the stop signal for
            // both seek failure and cancellation. On that path processProfileEntries and the
            // stop-time event are skipped, but m_WorkComplete is still posted at the end.
            ILogReader logReader = null; // keeps resharper happy

            try
            {
                logReader = m_logReader;

                // We need this object to store the bookmark record result from the log file.
                var lastRecord = new LogMessage();

                // With no bookmark, the run starts at the first record and reports its time as the
                // log start. With a bookmark from an earlier run, it resumes after that record, so
                // only new records reach the pairing state in m_ScopeStacks, which persists
                // between runs.
                if (m_lastBookmarkSeen == null)
                {
                    // try to seek the first message in the log
                    if (!logReader.seek_first(lastRecord, m_readerControl))
                    {
                        throw new ArgumentOutOfRangeException();
                    }

                    // Stream through the log and callback for profile updates
                    try
                    {
                        // BeginInvoke needs the window handle, which exists because this thread is
                        // started from HandleCreated. A failure to post is ignored.
                        BeginInvoke(m_LogStartTime, new object[] { this, new MessageTimestamp(lastRecord.timestamp()) });
                    }
                    catch (Exception) { }
                }
                else
                {
                    // seek the next record of the log after the last one seen
                    if (!logReader.seek_bookmark(m_lastBookmarkSeen, lastRecord, m_readerControl))
                    {
                        String errorMessage = "An internal error occurred while seeking to the more recently seen log position. Some data may not be accurate.";
                        // callback to the UI thread
                        try { BeginInvoke(m_InterfaceMessage, new object[] { this, errorMessage }); }
                        catch (Exception) { }
                        throw new ArgumentOutOfRangeException();
                    }
                    // Steps past the bookmarked record, which the earlier run already counted.
                    if (!logReader.next(lastRecord, m_readerControl))
                    {
                        throw new ArgumentOutOfRangeException();
                    }
                }

                // We wont timeout no matter what for this, so no progress bar closing mechanism
                var lastProgressUpdate = DateTime.Now - TimeSpan.FromSeconds(20);
                // Declared outside the loop so that after the loop it holds the last record's
                // time, which is sent as the log stop time.
                MessageTimestamp time;
                do
                {
                    // bookmark the last record seen
                    m_lastBookmarkSeen = lastRecord.bookmark();
                    time = new MessageTimestamp(lastRecord.timestamp());

                    // Collect scope and thread entries and append them to their respective
                    // profile lists
                    if (lastRecord.msg_type() == EMsgType.eMsg_User)
                    {
                        if (lastRecord.user_msg_type() == EUserMsgSubtype.eUserMsg_EnterScope)
                        {
                            try
                            {
                                // Each call has its own catch, so a bad record, such as an exit on
                                // a thread with no open scope, drops only that record.
                                addScopeEnter(lastRecord.function_name(), lastRecord.thread_id(),
                                                                          lastRecord.timestamp());
                            }
                            catch (Exception) { }
                        }
                        else if (lastRecord.user_msg_type() == EUserMsgSubtype.eUserMsg_ExitScope)
                        {
                            try
                            {
                                addScopeExit(lastRecord.function_name(), lastRecord.thread_id(),
                                                                         lastRecord.timestamp());
                            }
                            catch (Exception) { }
                        }
                    }

                    // Only send out the progress update if 2 seconds have passed since the last update                
                    if ((DateTime.Now - lastProgressUpdate).TotalSeconds >= 2)
                    {
                        // callback to the UI thread, don't care if the window is closed waiting for this.
                        try { BeginInvoke(m_ReportTimestamp, new object[] { this, time }); }
                        catch (Exception) { }
                        // The start value 20 seconds in the past makes the very first record send
                        // an update. After that, updates go out at most once every 2 seconds.
                        lastProgressUpdate = DateTime.Now;
                    }
                                        
                    // stop!
                    if (m_readerControl.is_cancel_operation_set())
                    {
                        // Cancellation through the shared reader control ends the run via the
                        // ArgumentOutOfRangeException catch, skipping aggregation and the
                        // stop-time event.
                        throw new ArgumentOutOfRangeException();
                    }

                } while (logReader.next(lastRecord, m_readerControl));

                // Send report out to the parent log window object
                processProfileEntries();

                // Tell the profile window that the log has no more data.
                // (the user can still bookmark to it later).
                // callback to the UI thread
                try { BeginInvoke(m_LogStopTime, new object[] { this, time }); }
                catch (Exception) { }
            }
            catch (ArgumentOutOfRangeException) { } // catch all of seek operations: out of range = can't seek.
            catch (OverflowException)
            {
                // Encountered a negative value from log engine.
                try { BeginInvoke(m_InterfaceMessage, new object[] { this, LogWindow.GetTimeOutOfOrderWarning() }); }
                catch (ObjectDisposedException) { } // UI thread closed
                catch (Exception) { }
            }
            catch (ObjectDisposedException) { }  // UI thread closed
            catch (Exception unhandledException)
            {
                // Every other exception is reported to the UI with its message. Whatever was
                // aggregated before the failure is still listed on completion.
                String errorMessage = String.Format("{0}\n{1}", "An internal error occurred while processing the log.  Some data may not be accurate.", unhandledException.Message);

                // callback to the UI thread
                try { BeginInvoke(m_InterfaceMessage, new object[] { this, errorMessage }); }
                catch (Exception) { }
            }

            // send UI thread the event (async in case window handle is being destroyed while we call)
            // The handlers in the UI thread MUST never be talking to the logging thread
            try { BeginInvoke(m_WorkComplete, new object[] { this }); }
            catch (ObjectDisposedException) { }
            catch (Exception) { }
        }

        /// <summary>
        /// One open scope on a thread's stack: the function name and the enter timestamp that
        /// addScopeExit subtracts from the exit time.
        /// </summary>
        private class ScopeStackEntry
        {
            public String m_FunctionName;
            public UInt64 m_ThreadId; // implicitly stored in the key map.
            public MessageTimestamp m_TimeStamp;
        }

        /// <summary>
        /// One matched enter and exit pair, holding its duration and enter timestamp, waiting in
        /// m_ProfileEntries to be aggregated.
        /// </summary>
        private class ScopeProfileEntry
        {
            public String m_FunctionName;
            public UInt64 m_ThreadId;
            public TimeSpan m_Duration;
            public MessageTimestamp m_TimeStamp;
        }

        /// <summary>
        /// Running totals for one function name across all threads, updated by
        /// processProfileEntries and read by ProfileWindow_WorkComplete.
        /// </summary>
        private class FunctionProfileReportEntry
        {
            public FunctionProfileReportEntry(String functionName)
            {
                m_FunctionName = functionName;
                m_TimesExecuted = 0;
            }

            public String m_FunctionName;
            public TimeSpan m_TotalExecutionTime;
            public TimeSpan m_AverageExecution;
            public TimeSpan m_ShortestExecution;
            public TimeSpan m_LongestExecution;
            public MessageTimestamp m_LongestExecutionTimestamp;
            public Int64 m_TimesExecuted;

            /// <summary>
            /// Run counts per duration bucket, in the same order as the six bucket columns.
            /// </summary>
            public Int64 m_LessThanOnemilliSecBucket;
            public Int64 m_LessThanSixteenmillliSecBucket;
            public Int64 m_LessThanOneHundredmilliSecBucket;
            public Int64 m_LessThanOneSecBucket;
            public Int64 m_LessThanOneMinuteBucket;
            public Int64 m_MoreThanOneMinuteBucket;
        }

        /// <summary>
        /// Pushes an open scope onto its thread's stack, creating the stack on first use, so nested
        /// scopes on one thread close in reverse order.
        /// </summary>
        private void addScopeEnter(String functionName, UInt64 threadId, MessageTimestamp time)
        {
            var scopeStackEntry = new ScopeStackEntry();

            scopeStackEntry.m_FunctionName = functionName;
            scopeStackEntry.m_ThreadId     = threadId;
            scopeStackEntry.m_TimeStamp    = new MessageTimestamp(time);

            if (!m_ScopeStacks.ContainsKey(threadId))
            {
                m_ScopeStacks.Add(threadId, new Stack<ScopeStackEntry>());
            }
            m_ScopeStacks[threadId].Push(scopeStackEntry);
        }

        /// <summary>
        /// Closes the innermost open scope on the thread. The Count check rules out only the case
        /// of no stacks at all. An exit on a thread with no stack, or with an empty stack, throws,
        /// and LogWorkerThread's per-call catch drops it.
        /// </summary>
        private void addScopeExit(String functionName, UInt64 threadId, MessageTimestamp time)
        {
            // ignore any exit scopes with no enters
            if (m_ScopeStacks.Count > 0)
            {
                ScopeStackEntry scopeEntry = m_ScopeStacks[threadId].Pop();
                // A popped entry whose name differs from the exit is discarded without producing a
                // profile entry, so neither that enter nor this exit is counted.
                if (scopeEntry != null && functionName.Equals(scopeEntry.m_FunctionName))
                {
                    var scopeProfile = new ScopeProfileEntry();
                    scopeProfile.m_FunctionName = functionName;
                    scopeProfile.m_ThreadId     = threadId;
                    // The raw time difference is divided by 100 to get TimeSpan ticks, e.g. a
                    // difference of 5,000,000 becomes 50,000 ticks, which TimeSpan reads as 5 ms.
                    scopeProfile.m_Duration     = new TimeSpan((long)((time.m_time.m_TimeValue - scopeEntry.m_TimeStamp.m_time.m_TimeValue) / 100));
                    scopeProfile.m_TimeStamp    = new MessageTimestamp(scopeEntry.m_TimeStamp);

                    m_ProfileEntries.Push(scopeProfile);
                }
            }
        }

        /// <summary>
        /// Drains m_ProfileEntries into m_ProfileReport, one report entry per function name.
        /// Entries come off the stack in reverse exit order, latest exit first.
        /// </summary>
        private void processProfileEntries()
        {
            while (m_ProfileEntries.Count > 0)
            {
                // Pop the entrie from the stack
                var profileEntry = m_ProfileEntries.Pop();

                // Check to see if the dictionary has an item for this stack entry,
                // if it doesnt add it. otherwise just update the reporting details.
                FunctionProfileReportEntry reportEntry;
                if (!m_ProfileReport.ContainsKey(profileEntry.m_FunctionName))
                {
                    reportEntry = new FunctionProfileReportEntry(profileEntry.m_FunctionName);
                    m_ProfileReport.Add(profileEntry.m_FunctionName, reportEntry);
                }
                else
                {
                    reportEntry = m_ProfileReport[profileEntry.m_FunctionName];
                }

                reportEntry.m_TimesExecuted++;
                reportEntry.m_TotalExecutionTime += profileEntry.m_Duration;
                // The average is total ticks over run count, rounded with Math.Round, e.g. 30
                // ticks over 4 runs is 7.5, which rounds to 8.
                reportEntry.m_AverageExecution = new TimeSpan((long)Math.Round(reportEntry.m_TotalExecutionTime.Ticks * (1 / (double)reportEntry.m_TimesExecuted)));

                // Fill in the buckets
                if (profileEntry.m_Duration.Minutes >= 1)
                {
                    // The buckets test the Minutes, Seconds and Milliseconds components in turn,
                    // largest first. E.g. 250 ms has Seconds 0 and Milliseconds 250, so it lands
                    // in [100 ms...1 sec); 2.5 s has Seconds 2, so it lands in [1 sec...1 min).
                    reportEntry.m_MoreThanOneMinuteBucket++;
                }
                else if (profileEntry.m_Duration.Seconds >= 1)
                {
                    reportEntry.m_LessThanOneMinuteBucket++;
                }
                else if (profileEntry.m_Duration.Milliseconds >= 100)
                {
                    reportEntry.m_LessThanOneSecBucket++;
                }
                else if (profileEntry.m_Duration.Milliseconds >= 16)
                {
                    reportEntry.m_LessThanOneHundredmilliSecBucket++;
                }
                else if (profileEntry.m_Duration.Milliseconds >= 1)
                {
                    reportEntry.m_LessThanSixteenmillliSecBucket++;
                }
                else
                {
                    reportEntry.m_LessThanOnemilliSecBucket++;
                }


                // If this is the first execution all of these are the same.
                if (reportEntry.m_TimesExecuted == 1)
                {
                    // The first run seeds the shortest and longest values and the timestamp,
                    // because the TimeSpan defaults of zero would otherwise win every shortest
                    // comparison.
                    reportEntry.m_ShortestExecution = profileEntry.m_Duration;
                    reportEntry.m_LongestExecution  = profileEntry.m_Duration;
                    reportEntry.m_LongestExecutionTimestamp = new MessageTimestamp(profileEntry.m_TimeStamp);
                }
                else
                {
                    // Otherwise we need to actually check to see if these have changed

                    // ShortestExecution
                    if (profileEntry.m_Duration < reportEntry.m_ShortestExecution)
                    {
                        reportEntry.m_ShortestExecution = profileEntry.m_Duration;
                    }

                    // LongestExecution and timestamp
                    // Report the later timestamp if there are a couple that have the same duration.
                    if (profileEntry.m_Duration > reportEntry.m_LongestExecution)
                    {
                        // Strict > keeps the first entry processed among equal durations. Because
                        // the stack is drained latest exit first, that entry is the later run.
                        reportEntry.m_LongestExecution = profileEntry.m_Duration;
                        reportEntry.m_LongestExecutionTimestamp = new MessageTimestamp(profileEntry.m_TimeStamp);
                    }
                }
            }
        }

        #endregion

        #region Custom formatter for timespans

        /// <summary>
        /// Formats a TimeSpan in the largest unit whose total exceeds 1, to three decimals.
        /// String.Format sends {0} here because GetFormat returns this object when asked for an
        /// ICustomFormatter.
        /// </summary>
        public class TimeSpanIntervalFormat : IFormatProvider, ICustomFormatter
        {
            public Object GetFormat(Type formatType)
            {
                if (formatType == typeof(ICustomFormatter))
                    return this;

                return null;
            }

            // We can select a small set of ranges to compare against here, but this
            // should generally be done in the most logical order, lower time ranges
            // first.
            public string Format(string fmt, Object arg, IFormatProvider formatProvider)
            {
                // Examples: 90 s gives "1.500 mins". Exactly 1 s does not exceed 1 in seconds, so
                // it gives "1000.000 ms". 5 ticks gives "500 ns". MyTextSorter relies on these
                // unit suffixes.
                var ts = (TimeSpan)arg;
                string results;

                if (ts.TotalHours > 1)
                {
                    results = ts.TotalHours.ToString("F3");
                    results += " hours";
                    return results;
                }

                if (ts.TotalMinutes > 1)
                {
                    results = ts.TotalMinutes.ToString("F3");
                    results += " mins";
                    return results;
                }

                if (ts.TotalSeconds > 1)
                {
                    results = ts.TotalSeconds.ToString("F3");
                    results += " secs";
                    return results;
                }

                if (ts.TotalMilliseconds > 1)
                {
                    results = ts.TotalMilliseconds.ToString("F3");
                    results += " ms";
                    return results;
                }

                // nanoseconds
                double ns = (ts.Ticks * (100.0d));
                // The ns text ends in none of ms, secs, mins or hours, so MyTextSorter ranks it
                // below all of them.
                results = ns.ToString();
                results += " ns";
                return results;
            }
        }

        /// <summary>
        /// Formats a MessageTimestamp as its string form with the first 11 characters removed. A
        /// string shorter than 11 characters makes Substring throw.
        /// </summary>
        public class LogTimeFormat : IFormatProvider, ICustomFormatter
        {
            public Object GetFormat(Type formatType)
            {
                if (formatType == typeof(ICustomFormatter))
                    return this;

                return null;
            }

            public string Format(string fmt, Object arg, IFormatProvider formatProvider)
            {
                var ts = (MessageTimestamp)arg;
                string results;
                results = ts.ToString();
                results = results.Substring(11);
                return results;
            }
        }
        #endregion

        #region Columns sorting classes
        /// <summary>
        /// Compares two rows by the text of one column, with a parse rule chosen from the column
        /// index: integers for the count and bucket columns, doubles for the ratio, unit-aware
        /// parsing for the three time columns, and a plain string compare for the function name and
        /// the timestamp. Descending order simply negates the result.
        /// </summary>
        private class MyTextSorter : System.Collections.IComparer
        {
            private bool m_ascending;
            public MyTextSorter(int Index, bool Ascending)
            {
                m_index = Index;
                m_ascending = Ascending;
            }

            public bool Ascending { get { return m_ascending; } }
            private int m_index;
            public int Index { get { return m_index; } }

            int System.Collections.IComparer.Compare(object x, object y)
            {
                ListViewItem left = x as ListViewItem;
                ListViewItem right = y as ListViewItem;

                int result = 0;

                // do comparison here, set result
                if (m_index == 1 || 
                    m_index == 7 ||
                    m_index == 8 ||
                    m_index == 9 ||
                    m_index == 10 ||
                    m_index == 11 ||
                    m_index == 12)
                {
                    // The sign of the difference gives the order, e.g. "3" against "7" gives -4.
                    result = (Convert.ToInt32(left.SubItems[m_index].Text) - Convert.ToInt32(right.SubItems[m_index].Text));
                }
                else if (m_index == 6)
                {
                    result = Convert.ToDouble(left.SubItems[m_index].Text).CompareTo(Convert.ToDouble(right.SubItems[m_index].Text));
                }
                else if (m_index == 4 || m_index == 3 || m_index == 2)
                {
                    String s1 = left.SubItems[m_index].Text;
                    String s2 = right.SubItems[m_index].Text;

                    int s1Result = 0;
                    int s2Result = 0;
                    // Unit rank is ns (no match, 0), then ms, secs, mins and hours, matching the
                    // unit TimeSpanIntervalFormat picks as durations grow. A differing rank
                    // decides the order before any number is parsed.
                    if (s1.EndsWith("ms"))
                    {
                        s1Result = 1;
                    }
                    else if (s1.EndsWith("secs"))
                    {
                        s1Result = 2;
                    }
                    else if (s1.EndsWith("mins"))
                    {
                        s1Result = 3;
                    }
                    else if(s1.EndsWith("hours"))
                    {
                        s1Result = 4;
                    }

                    if (s2.EndsWith("ms"))
                    {
                        s2Result = 1;
                    }
                    else if (s2.EndsWith("secs"))
                    {
                        s2Result = 2;
                    }
                    else if (s2.EndsWith("mins"))
                    {
                        s2Result = 3;
                    }
                    else if (s2.EndsWith("hours"))
                    {
                        s2Result = 4;
                    }


                    if (s1Result != s2Result)
                    {
                        result = (s1Result - s2Result);
                    }
                    else
                    {   // take the substring to just before the unit
                        // Same unit, so the number before the first space is compared. Text and
                        // parsing both use the current culture, so the decimal separator stays
                        // consistent.
                        var s1_time = Convert.ToDouble(s1.Substring(0, s1.IndexOf(" ")));
                        var s2_time = Convert.ToDouble(s2.Substring(0, s2.IndexOf(" ")));

                        if (s1_time >= s2_time)
                        {
                            result = 1;
                        }
                        else
                        {
                            result = -1;
                        }
                    }
                }
                else
                {
                    // Covers column 0, the function name, and column 5, the timestamp text, using
                    // a culture-aware string compare.
                    result = String.Compare(left.SubItems[m_index].Text, right.SubItems[m_index].Text);
                }

                if (!m_ascending)
                {
                    result *= -1;
                }

                return result;
            }
        }

        #endregion
        #region Private Member variables
        private LogWindow m_OwnerLogWindow;
        private ILogReader m_logReader;
        private EWorkState m_workState;
        private int m_iLogZoneOffset;
        /// <summary>
        /// The last record the worker looked at, updated on every record. It decides whether a
        /// later run seeks to the first record or resumes after this one.
        /// </summary>
        private BinLogBookmark m_lastBookmarkSeen;
        private ToolStripMenuItem m_contextMenuJump;
        /// <summary>
        /// Shared by the UI thread and the worker. Dispose sets its cancel flag, the worker checks
        /// it on each record, and it is passed into every reader call.
        /// </summary>
        private ReaderControl m_readerControl = new ReaderControl();
        /// <summary>
        /// Bounds for the progress percentage. These starting values are replaced by
        /// set_log_time_range_utc and by the log start and stop handlers.
        /// </summary>
        private AbsoluteTime m_logBegin = new AbsoluteTime(10ul);
        private AbsoluteTime m_logEnd = new AbsoluteTime(100ul);
        private Dictionary<UInt64, ListViewItem> m_trackingItems = new Dictionary<UInt64, ListViewItem>();
        private List<ListViewItem> m_invisibleItems = new List<ListViewItem>();
        /// <summary>
        /// Open scopes per thread id, pushed by addScopeEnter and popped by addScopeExit. Unmatched
        /// enters stay here from run to run.
        /// </summary>
        private Dictionary<UInt64, Stack<ScopeStackEntry>> m_ScopeStacks = new Dictionary<UInt64, Stack<ScopeStackEntry>>();
        private Stack<ScopeProfileEntry> m_ProfileEntries = new Stack<ScopeProfileEntry>();
        /// <summary>
        /// Per-function aggregates keyed by name. They are filled on the worker thread before
        /// m_WorkComplete is posted, then read and cleared on the UI thread.
        /// </summary>
        private Dictionary<String, FunctionProfileReportEntry> m_ProfileReport = new Dictionary<String, FunctionProfileReportEntry>();
        #endregion
    }
}
