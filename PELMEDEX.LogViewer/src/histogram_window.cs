/*
 * Counts the user messages of a log into fixed-length time slices and shows them as a zoomable,
 * scrollable bar chart of stacked errors, warnings and notes. Assigning the settings property
 * lines the time range up with the slice size, sizes and clears the slice list, increments a run
 * number and starts a background thread that reads every message once. The thread sends finished
 * slices in batches to the UI thread through BeginInvoke, and the UI thread drops any batch that
 * carries an old run number. The nested BarGraph control merges a group of slices into each bar,
 * maps pixels to bars through the zoom factor and the scroll offset, and handles painting,
 * tooltips and selection. A selected range can be sent to the owning log window as a filter, and a
 * double-click makes the log window jump to a bar's start time.
 */
namespace PELMEDEX.LogViewer
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Media;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Form that owns the slice counts, the worker thread, both axes and the menus, while the
    /// nested BarGraph reads this form's private fields to draw the bars. Nothing is loaded until
    /// the settings property is assigned.
    /// </summary>
    public class histogram_window : System.Windows.Forms.Form
    {
        /// <summary>
        /// Message timestamps and the start and stop times are nanoseconds, and the bar and slice
        /// lengths are milliseconds, so every conversion between them multiplies or divides by this
        /// one million.
        /// </summary>
        private const ulong NS_IN_ONE_MS = 1000000UL;
        private const ulong NS_IN_ONE_HR = 0x34630b8a000L;
        /// <summary>
        /// Bars begin this many pixels from the left edge of the bar graph. BarFromPosition returns
        /// -1 to the left of it, and OnPaint fills this strip with the window colour and draws the
        /// tick marks there.
        /// </summary>
        private const int LEFT_PIXEL_BOUNDRY = 11;
        /// <summary>
        /// Right-hand margin of the bar graph. The width that bars can use is the client width
        /// minus both margins, and the zoom factor multiplies that width.
        /// </summary>
        private const int RIGHT_PIXEL_BOUNDRY = 8;
        /// <summary>
        /// Null until the settings property is assigned. The zoom, split, join and toggle handlers
        /// all read it, and Dispose takes the log reader from it.
        /// </summary>
        private HistogramSettings m_settings;
        /// <summary>
        /// The worker for the current run. The settings setter, the restart item and the settings
        /// dialog create it. It starts at once if the window handle exists, and otherwise
        /// histogram_window_HandleCreated starts it.
        /// </summary>
        private Thread m_WorkThread;
        /// <summary>
        /// Batch of finished slices that the worker builds up. It is handed to the UI thread in a
        /// BeginInvoke call and then replaced with a new list, so the worker never adds to a list
        /// that the UI thread is reading.
        /// </summary>
        private List<NumberedBucketData> m_savedDataList = new List<NumberedBucketData>();
        /// <summary>
        /// Time of the last batch sent. LogWorkerThreadThowBucketToInterface uses it to send a
        /// batch after 1300 ms even when the batch is still small.
        /// </summary>
        private DateTime m_lastTimeInterfaceUpdated = DateTime.Now;
        /// <summary>
        /// These three private events carry worker results onto the UI thread. Each is raised only
        /// through BeginInvoke, and the constructor gives each one a single handler.
        /// </summary>
        private event HistUpdateCounts2Handler m_HistUpdateCounts2;
        private event HistDisplayStringHandler m_HistDisplayString;
        private event HistLoadingFinishedHandler m_HistLoadingFinished;
        /// <summary>
        /// The 30 y-axis labels created by CreateVertialAxisLabels, spaced 40 pixels apart up from
        /// the bottom of the graph.
        /// </summary>
        private List<Control> m_verticalAxisLabels = new List<Control>();
        /// <summary>
        /// One entry per slice of virtualBucketTimeInMs across the start to stop range. Only the UI
        /// thread changes these entries: the worker sends counts, and this_OnHistUpdateCounts
        /// copies them in.
        /// </summary>
        private List<BucketData> m_virtualBuckets = new List<BucketData>();
        /// <summary>
        /// Number of slices merged into one bar. It stays at this very large value until
        /// CalculateNumberOfBuckets, split, join or the settings dialog sets it, and it is never
        /// below 1 after that.
        /// </summary>
        private uint m_numberOfBucketsPerBar = uint.MaxValue - 1;
        /// <summary>
        /// Values the worker reads when it starts. schemaNum is the run number, and it increases
        /// before every start so that batches still queued from an earlier run are recognised and
        /// dropped.
        /// </summary>
        private WorkerThreadParams m_WorkThreadParams = new WorkerThreadParams();
        /// <summary>
        /// 1 means every bar fits the usable width. The zoom buttons step it by 1, and
        /// zoom-to-selection can set a fractional value. The logical width of the chart is the
        /// usable width times this factor.
        /// </summary>
        private double m_zoomFactor = 1;
        /// <summary>
        /// Number of logical pixels scrolled off the left edge. Every bar position subtracts it,
        /// and it is 0 whenever the zoom factor is 1.
        /// </summary>
        private int m_zoomPixelOffset;
        private LogWindow m_OwnerLogWindow;
        /// <summary>
        /// Local and log time-zone offsets, copied from the owner log window when OwnerLogWindow is
        /// set, for use by NewTimeZoneSetting.
        /// </summary>
        private int m_MyTimeZoneOffset;
        private int m_LogTimeZoneOffset;
        /// <summary>
        /// Pool of labels for the time axis. RelabelHorizontalAxis reuses them in order, adds more
        /// when it needs them and hides the ones left over.
        /// </summary>
        private List<Label> m_horzTimeLabels;
        /// <summary>
        /// Starting pixel widths of the time labels for each display unit.
        /// histogram_window_HandleCreated replaces them with widths measured in the form's font.
        /// </summary>
        private int HORZ_LABEL_WIDTH_MSEC = 0x45;
        private int HORZ_LABEL_WIDTH_SEC = 0x2f;
        private int HORZ_LABEL_WIDTH_MIN = 0x20;
        private int HORZ_LABEL_WIDTH_HOUR = 0x20;
        private IContainer components;
        private HScrollBar hScrollBar1;
        private Panel panelMain;
        private VerticalLabel labelYAxis;
        private BarGraph barGraph;
        private Button buttonVertZoomIn;
        private Button buttonVertZoomOut;
        private Button buttonHorzZoomIn;
        private Button buttonHorzZoomOut;
        private PictureBox loadingSpinner;
        private Button buttonSplitBars;
        private Button buttonJoinBars;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripSeparator viewTypeSeparator;
        private ToolStripMenuItem viewNotesToolStripMenuItem;
        private ToolStripMenuItem viewErrorsToolStripMenuItem;
        private ToolStripMenuItem viewWarningsToolStripMenuItem;
        private ToolStripSeparator viewSplitSeparator;
        private ToolStripMenuItem viewSplitBarsToolStripMenuItem;
        private ToolStripMenuItem viewJoinBarsToolStripMenuItem;
        private ToolStripMenuItem histogramToolStripMenuItem;
        private ToolStripMenuItem histogramSettingsToolStripMenuItem;
        private ToolStripMenuItem histogramFitVertAxisToolStripMenuItem;
        private ToolStripSeparator beforeRangeSetSeparator;
        private ToolStripMenuItem histogramAddTimeRangeFilter;
        private ToolStripMenuItem histogramAddTimeRangeTypeFilter;
        private ToolStripSeparator beforeCancelSeparator;
        private ToolStripMenuItem histogramCancelProcessing;
        private ToolStripMenuItem histogramRestartProcessing;

        /// <summary>
        /// Builds the controls and the context menu, then connects every handler. It does not start
        /// any loading, because that only happens once settings are assigned.
        /// </summary>
        public histogram_window()
        {
            this.InitializeComponent();
            // BarGraph reads its owner's fields in OnPaint and in its mouse handlers, so the link
            // back to this form has to be set before anything draws.
            this.barGraph.OwnerHistogram = this;
            this.m_settings = null;
            this.m_horzTimeLabels = new List<Label>();
            // The axis labels are positioned from the bar graph's bounds, so this call needs
            // InitializeComponent to have run first.
            this.CreateVertialAxisLabels();
            // The context menu has to exist before its Opening event is subscribed a few lines
            // below, because ContextMenuStrip is null until this call.
            this.CreateContextMenu();
            this.panelMain.Resize += new EventHandler(this.this_Resize);
            base.FormClosed += new FormClosedEventHandler(this.histogram_window_FormClosed);
            this.ContextMenuStrip.Opening += new CancelEventHandler(this.ContextMenu_Opening);
            // If settings are assigned before the window handle exists, the worker thread is only
            // created. This handler starts it later.
            base.HandleCreated += new EventHandler(this.histogram_window_HandleCreated);
            this.m_HistUpdateCounts2 += new HistUpdateCounts2Handler(this.this_OnHistUpdateCounts2);
            this.m_HistDisplayString += new HistDisplayStringHandler(this.this_OnHistDisplayString);
            this.m_HistLoadingFinished += new HistLoadingFinishedHandler(this.this_OnHistLoadingFinished);
            this.buttonVertZoomIn.Click += new EventHandler(this.buttonVertZoomIn_Click);
            this.buttonVertZoomOut.Click += new EventHandler(this.buttonVertZoomOut_Click);
            this.buttonHorzZoomIn.Click += new EventHandler(this.buttonHorzZoomIn_Click);
            this.buttonHorzZoomOut.Click += new EventHandler(this.buttonHorzZoomOut_Click);
            this.buttonSplitBars.Click += new EventHandler(this.buttonSplitBars_Click);
            this.buttonJoinBars.Click += new EventHandler(this.buttonJoinBars_Click);
            this.hScrollBar1.Scroll += new ScrollEventHandler(this.hScrollBar1_Scroll);
            // The scroll bar is enabled only while zoomed in, and zoom out turns it off again when
            // the factor returns to 1.
            this.hScrollBar1.Enabled = false;
            this.loadingSpinner.Visible = false;
            this.viewToolStripMenuItem.DropDownOpening += new EventHandler(this.viewToolStripMenuItem_DropDownOpening);
            this.viewNotesToolStripMenuItem.Click += new EventHandler(this.contextMenu_OnToggleShowNotes);
            this.viewErrorsToolStripMenuItem.Click += new EventHandler(this.contextMenu_OnToggleShowErrors);
            this.viewWarningsToolStripMenuItem.Click += new EventHandler(this.contextMenu_OnToggleShowWarnings);
            this.histogramSettingsToolStripMenuItem.Click += new EventHandler(this.contextMenu_OnHistogramSettings);
            this.histogramFitVertAxisToolStripMenuItem.Click += new EventHandler(this.contextMenu_OnRecalibrateVerticalAxis);
            this.viewSplitBarsToolStripMenuItem.Click += new EventHandler(this.buttonSplitBars_Click);
            this.viewJoinBarsToolStripMenuItem.Click += new EventHandler(this.buttonJoinBars_Click);
            this.histogramAddTimeRangeFilter.Click += new EventHandler(this.histogramAddTimeRangeFilter_Click);
            this.histogramAddTimeRangeTypeFilter.Click += new EventHandler(this.histogramAddTimeRangeTypeFilter_Click);
            this.histogramCancelProcessing.Click += new EventHandler(this.histogramCancelProcessing_Click);
            this.histogramRestartProcessing.Click += new EventHandler(this.histogramRestartProcessing_Click);
        }

        /// <summary>
        /// When all three types are shown, only the time range is sent. Otherwise the time range is
        /// ANDed with the message subtypes behind each visible group. The groups follow the same
        /// split as the worker: error and assert are errors, warning is a warning, and every other
        /// listed subtype counts as a note.
        /// </summary>
        private void histogramAddTimeRangeTypeFilter_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (this.m_OwnerLogWindow == null)
                {
                    System.Windows.Forms.MessageBox.Show(this, "The owning log window appears to be closed, so the time range filter can't be set there.", "Error setting filter", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }
                else
                {
                    // -1 means no bar. GetSelectionRangeBars sets these two values in ascending
                    // order and returns false when nothing is selected.
                    int barStart = -1;
                    int barStop = -1;
                    if (this.barGraph.GetSelectionRangeBars(ref barStart, ref barStop))
                    {
                        // The stop time is the end of the last selected bar, which is the start of
                        // the bar after it. For example, with 60000 ms bars and bars 2 to 4
                        // selected, the range is start + 120 s up to start + 300 s.
                        ulong startTime = this.barGraph.ComputeStartTimeForBar(barStart);
                        ulong stopTime = this.barGraph.ComputeStopTimeForBar(barStop);
                        var userSelectedTimeRange = new LogFilterOnTimeRange(new AbsoluteTime(startTime), new AbsoluteTime(stopTime));
                        if ((this.m_settings.showNotes && this.m_settings.showErrors) && this.m_settings.showWarnings)
                        {
                            this.m_OwnerLogWindow.add_current_message_to_filter_common(userSelectedTimeRange);
                        }
                        else
                        {
                            var filter = new LogFilterOnUserMsgType();
                            EUserMsgSubtypeVector_t item = new EUserMsgSubtypeVector_t();
                            if (this.m_settings.showErrors)
                            {
                                item.Add(EUserMsgSubtype.E_UserMsgSubTypeError);
                                item.Add(EUserMsgSubtype.eUserMsgSubtype_Assert);
                            }
                            if (this.m_settings.showWarnings)
                            {
                                item.Add(EUserMsgSubtype.E_UserMsgSubTypeWarning);
                            }
                            if (this.m_settings.showNotes)
                            {
                                item.Add(EUserMsgSubtype.eUserMsgSubtype_Note);
                                item.Add(EUserMsgSubtype.eUserMsgSubtype_MsgStartTrace);
                                item.Add(EUserMsgSubtype.eUserMsgSubtype_MsgStopTrace);
                                item.Add(EUserMsgSubtype.eUserMsgSubtype_EnterScope);
                                item.Add(EUserMsgSubtype.eUserMsgSubtype_ExitScope);
                                item.Add(EUserMsgSubtype.eUserMsgSubtype_Constructor);
                                item.Add(EUserMsgSubtype.eUserMsgSubtype_Destructor);
                            }
                            filter.user_msgtypes = item;
                            this.m_OwnerLogWindow.add_current_message_to_filter_common(new LogFilterOperatorAnd(userSelectedTimeRange, filter));
                        }
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(this, "Make a selection before setting a time range filter.", "Error setting filter", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
            }
            catch (Exception exception)
            {
                LogWindow.ShowStandardException(exception, "An error occurred while transferring the time range to the log window.");
            }
        }

        /// <summary>
        /// Sends only the time range of the selected bars to the owner log window, whatever message
        /// types are shown.
        /// </summary>
        private void histogramAddTimeRangeFilter_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (this.m_OwnerLogWindow == null)
                {
                    System.Windows.Forms.MessageBox.Show(this, "The owning log window appears to be closed, so the time range filter can't be set there.", "Error setting filter", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }
                else
                {
                    int barStart = -1;
                    int barStop = -1;
                    if (this.barGraph.GetSelectionRangeBars(ref barStart, ref barStop))
                    {
                        // The start and stop times come from the bar indexes and
                        // millisecondsPerBar, so the range always begins and ends on bar
                        // boundaries.
                        ulong startTime = this.barGraph.ComputeStartTimeForBar(barStart);
                        ulong stopTime = this.barGraph.ComputeStopTimeForBar(barStop);
                        var userSelectedTimeRange = new LogFilterOnTimeRange(new AbsoluteTime(startTime), new AbsoluteTime(stopTime));
                        this.m_OwnerLogWindow.add_current_message_to_filter_common(userSelectedTimeRange);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(this, "Make a selection before setting a time range filter.", "Error setting filter", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
            }
            catch (Exception exception)
            {
                LogWindow.ShowStandardException(exception, "An error occurred while transferring the time range to the log window.");
            }
        }

        /// <summary>
        /// Stops the current worker and leaves the counts loaded so far in place.
        /// </summary>
        private void histogramCancelProcessing_Click(object sender, System.EventArgs e)
        {
            try
            {
                this.cancel_histogram_loading_thread();
            }
            catch (Exception exception)
            {
                LogWindow.ShowStandardException(exception, "An error occurred while processing the cancel request.");
            }
        }

        /// <summary>
        /// Repeats the start sequence of the settings setter with the current settings: stop the
        /// old thread, clear its cancel flag, clear and resize the slices, increment the run
        /// number, and start a new reader thread.
        /// </summary>
        private void histogramRestartProcessing_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The old thread has to be stopped before reset_cancel_operation. Otherwise the
                // cancel request could be cleared before the old thread has seen it.
                this.cancel_histogram_loading_thread();
                this.m_WorkThreadParams.readerControl.reset_cancel_operation();
                // Resets every slice to zero, so the counts of the earlier run are gone before any
                // new batch arrives.
                this.CalculateNumberOfBuckets();
                this.RelabelHorizontalAxis();
                // Batches still queued from the old thread carry the old number, so
                // this_OnHistUpdateCounts and this_OnHistLoadingFinished ignore them.
                this.m_WorkThreadParams.schemaNum++;
                this.m_WorkThreadParams.logReader = this.m_settings.logReader;
                this.m_WorkThreadParams.normalizedStartTime = this.m_settings.startTimeBar;
                this.m_WorkThreadParams.millisecondsPerVirtualBucket = this.m_settings.virtualBucketTimeInMs;
                this.m_WorkThread = new Thread(LogWorkerThread);
                // Without a handle, BeginInvoke from the worker could not reach this form, so the
                // thread is left unstarted for histogram_window_HandleCreated to start.
                if (this.IsHandleCreated)
                {
                    this.m_WorkThread.Start();
                    // Sleep(0) gives up the rest of the time slice so the new thread can begin
                    // running.
                    Thread.Sleep(0);
                }
                this.loadingSpinner.Visible = true;
            }
            catch (Exception exception)
            {
                LogWindow.ShowStandardException(exception, "An error occurred while processing the request.");
            }
        }

        /// <summary>
        /// Sets the shared cancel flag, which the worker checks after every message, and then waits
        /// on the UI thread. It polls up to five times 1 ms apart, then up to ten more times one
        /// second apart, so the longest wait is about ten seconds. The reference is cleared either
        /// way.
        /// </summary>
        private void cancel_histogram_loading_thread()
        {
            if (this.m_WorkThread != null)
            {
                this.m_WorkThreadParams.readerControl.cancel_operation();
                int retriesLeft = 10;
                for (int i = 0; i < 5; i++)
                {
                    if (!this.m_WorkThread.IsAlive)
                    {
                        // The thread has already ended, so the long wait below is skipped.
                        retriesLeft = 0;
                        break;
                    }
                    Thread.Sleep(1);
                }
                while ((retriesLeft > 0) && this.m_WorkThread.IsAlive)
                {
                    retriesLeft--;
                    Thread.Sleep(0x3e8);
                }
                this.m_WorkThread = null;
            }
        }

        /// <summary>
        /// Runs on the worker thread. It reads the log from the start, counts each user message
        /// into the slice its timestamp falls in, and sends each slice once it is finished. The
        /// slice index only moves forward, and every skipped slice is sent as a finished zero.
        /// </summary>
        private void LogWorkerThread()
        {
            // schemaNum is read from the shared parameters once and kept in a local, so every
            // batch and the final message carry this run's number even if a restart changes the
            // shared value.
            int schemaNum = 0;
            try
            {
                schemaNum = this.m_WorkThreadParams.schemaNum;
                ILogReader logReader = this.m_WorkThreadParams.logReader;
                // A null bucket starts a new, empty batch list and restarts the 1300 ms timer.
                this.LogWorkerThreadThowBucketToInterface(-1, -1, null, false);
                LogMessage cur_msg = new LogMessage();
                // When seek_first finds no message, the run reports finished at once.
                // this_OnHistLoadingFinished then marks all the still-zero slices as finished.
                if (!logReader.seek_first(cur_msg, this.m_WorkThreadParams.readerControl))
                {
                    base.BeginInvoke(this.m_HistLoadingFinished, new object[] { this, schemaNum });
                    return;
                }
                else
                {
                    // Start time for the timing line written to the console at the end.
                    DateTime now = DateTime.Now;
                    ulong normalizedStartTime = this.m_WorkThreadParams.normalizedStartTime;
                    int currentBucket = 0;
                    int numWarnings = 0;
                    int numErrors = 0;
                    int numNotes = 0;
                    do
                    {
                        // Only user messages are counted. Messages of other types still pass the
                        // cancel check below.
                        if (cur_msg.msg_type() == EMsgType.E_MsgTypeUser)
                        {
                            ulong timeValue = cur_msg.timestamp().m_time.m_TimeValue;
                            // Slice index = (timestamp − start) / (slice ms × 1,000,000). For
                            // example, with start 0 and 1000 ms slices, a timestamp of
                            // 2,500,000,000 ns is 2500 ms and goes into slice 2. A timestamp
                            // before the start wraps the unsigned subtraction to a huge value,
                            // Convert.ToInt32 throws OverflowException, and the catch below shows
                            // the time-out-of-order warning.
                            int msgBucket = System.Convert.ToInt32((timeValue - normalizedStartTime) / (this.m_WorkThreadParams.millisecondsPerVirtualBucket * NS_IN_ONE_MS));
                            // A smaller index than the current one does not close anything, so
                            // such a message is counted in the current slice.
                            if (msgBucket != currentBucket)
                            {
                                if (msgBucket > currentBucket)
                                {
                                    BucketData finishedBucket = new BucketData
                                    {
                                        numErrors = numErrors,
                                        numWarnings = numWarnings,
                                        numNotes = numNotes,
                                        finalized = true
                                    };
                                    // The slice the worker was filling is complete because a later
                                    // slice has begun. finalized=true is what switches the tooltip
                                    // and colours from loading to final.
                                    this.LogWorkerThreadThowBucketToInterface(schemaNum, currentBucket, finishedBucket, false);
                                    currentBucket++;
                                    numWarnings = 0;
                                    numErrors = 0;
                                    numNotes = 0;
                                    // Slices with no user messages between the old and the new
                                    // index are sent as finished zeros. For example, if the
                                    // current slice is 3 and the message falls in slice 6, slice 3
                                    // is sent with its counts, then slices 4 and 5 with zeros.
                                    while (currentBucket < msgBucket)
                                    {
                                        finishedBucket = new BucketData
                                        {
                                            numErrors = numErrors,
                                            numWarnings = numWarnings,
                                            numNotes = numNotes,
                                            finalized = true
                                        };
                                        this.LogWorkerThreadThowBucketToInterface(schemaNum, currentBucket, finishedBucket, false);
                                        currentBucket++;
                                    }
                                    currentBucket = msgBucket;
                                }
                            }
                            // Errors and asserts count as errors and warnings as warnings. Every
                            // other subtype, including ones not listed here, counts as a note.
                            switch (cur_msg.user_msg_type())
                            {
                                case EUserMsgSubtype.E_UserMsgSubTypeError:
                                case EUserMsgSubtype.eUserMsgSubtype_Assert:
                                    {
                                        numErrors++;
                                        break;
                                    }
                                case EUserMsgSubtype.E_UserMsgSubTypeWarning:
                                    {
                                        numWarnings++;
                                        break;
                                    }
                                default:
                                    {
                                        numNotes++;
                                        break;
                                    }
                            }
                        }
                        // The cancel flag is checked once per message. The exception thrown here
                        // leaves the loop and is caught silently below, and then the finished
                        // message is still sent.
                        if (this.m_WorkThreadParams.readerControl.is_cancel_operation_set())
                        {
                            throw new System.ArgumentOutOfRangeException();
                        }
                    }
                    while (logReader.next(cur_msg, this.m_WorkThreadParams.readerControl));
                    // The last slice is only closed here, after the reader runs out of messages.
                    var lastBucket = new BucketData
                    {
                        numErrors = numErrors,
                        numWarnings = numWarnings,
                        numNotes = numNotes,
                        finalized = true
                    };
                    // forceSendingToInterface sends this batch whatever its size or age. Its slice
                    // index can equal the slice count when the last message lies exactly at the
                    // range's end, and the update handler then adds it to the last slice.
                    this.LogWorkerThreadThowBucketToInterface(schemaNum, currentBucket, lastBucket, true);
                    DateTime finished = DateTime.Now;
                    TimeSpan span = finished - now;
                    System.Console.WriteLine(string.Format("Total seconds to display hist = {0}", span.TotalSeconds));
                }
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            catch (OverflowException)
            {
                // Reached when the slice index does not fit an int, which happens for timestamps
                // before the start. BeginInvoke can throw once the form is closing, and this
                // warning is then simply dropped.
                try
                {
                    base.BeginInvoke(this.m_HistDisplayString, new object[] { this, LogWindow.GetTimeOutOfOrderWarning(), System.Windows.Forms.MessageBoxIcon.Hand, System.Windows.Forms.MessageBoxButtons.OK });
                }
                catch (ObjectDisposedException)
                {
                }
                catch (Exception)
                {
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception exception2)
            {
                // Any other failure is shown to the user with the full exception text, through the
                // UI thread.
                StringBuilder builder = new StringBuilder();
                builder.Append("A fatal exception was caught in the log reading thread. The extended error information is:\r\n");
                builder.Append(exception2.ToString());
                try
                {
                    base.BeginInvoke(this.m_HistDisplayString, new object[] { this, builder.ToString(), System.Windows.Forms.MessageBoxIcon.Hand, System.Windows.Forms.MessageBoxButtons.OK });
                }
                catch (ObjectDisposedException)
                {
                }
                catch (Exception)
                {
                }
            }
            // Every path that leaves the try, except the early return, ends here, so the spinner
            // is hidden and any unfinished slices are marked done. A run that is no longer current
            // has an old number and is ignored.
            try
            {
                base.BeginInvoke(this.m_HistLoadingFinished, new object[] { this, schemaNum });
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Collects numbered slices into a batch on the worker thread. The batch is sent when
        /// forced, when it holds more than 2000 entries, or when 1300 ms have passed since the last
        /// send. A null data argument only starts a new batch.
        /// </summary>
        private void LogWorkerThreadThowBucketToInterface(int schemaNum, int bucketNum, BucketData data, bool forceSendingToInterface)
        {
            if (data == null)
            {
                m_savedDataList = new List<NumberedBucketData>();
                m_lastTimeInterfaceUpdated = DateTime.Now;
            }
            else
            {
                NumberedBucketData item = new NumberedBucketData
                {
                    schemaNum = schemaNum,
                    bucketNum = bucketNum,
                    data = data
                };
                m_savedDataList.Add(item);
                // These limits keep the number of UI-thread updates low on large logs while still
                // redrawing at least every 1.3 seconds during a long read.
                if ((forceSendingToInterface || (m_savedDataList.Count > 0x7d0)) || ((DateTime.Now - m_lastTimeInterfaceUpdated).TotalMilliseconds >= 1300.0))
                {
                    // After BeginInvoke the UI thread reads this list, which is why a new list is
                    // created right after instead of clearing this one.
                    base.BeginInvoke(this.m_HistUpdateCounts2, new object[] { this, m_savedDataList });
                    m_savedDataList = new List<NumberedBucketData>();
                    m_lastTimeInterfaceUpdated = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Besides the designer components, this form closes and disposes the log reader held in
        /// its settings. A LogReader is closed only while it is open, a MergingLogReader is closed
        /// directly, and then any reader is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            if (disposing)
            {
                // Any failure here, including settings never having been assigned, is swallowed so
                // that base.Dispose still runs.
                try
                {
                    if (this.m_settings.logReader != null)
                    {
                        if (this.m_settings.logReader is LogReader)
                        {
                            if ((this.m_settings.logReader as LogReader).is_open())
                            {
                                (this.m_settings.logReader as LogReader).close();
                            }
                        }
                        else if (this.m_settings.logReader is MergingLogReader)
                        {
                            (this.m_settings.logReader as MergingLogReader).close();
                        }
                        this.m_settings.logReader.Dispose();
                        // Clearing the reference stops anything later in this form from using the
                        // disposed reader.
                        this.m_settings.logReader = null;
                    }
                }
                catch (Exception)
                {
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style layout of the panel, buttons, axis label and bar graph. The menu strip is
        /// hidden, and its items carry merge actions and indexes so they can be merged into a
        /// parent form's menu strip.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(histogram_window));
            this.menuStrip1 = new MenuStrip();
            this.hScrollBar1 = new HScrollBar();
            this.panelMain = new Panel();
            this.buttonVertZoomIn = new Button();
            this.buttonVertZoomOut = new Button();
            this.buttonHorzZoomIn = new Button();
            this.buttonHorzZoomOut = new Button();
            this.fileToolStripMenuItem = new ToolStripMenuItem();
            this.viewToolStripMenuItem = new ToolStripMenuItem();
            this.viewTypeSeparator = new ToolStripSeparator();
            this.viewNotesToolStripMenuItem = new ToolStripMenuItem();
            this.viewErrorsToolStripMenuItem = new ToolStripMenuItem();
            this.viewWarningsToolStripMenuItem = new ToolStripMenuItem();
            this.viewSplitSeparator = new ToolStripSeparator();
            this.viewSplitBarsToolStripMenuItem = new ToolStripMenuItem();
            this.viewJoinBarsToolStripMenuItem = new ToolStripMenuItem();
            this.histogramToolStripMenuItem = new ToolStripMenuItem();
            this.histogramSettingsToolStripMenuItem = new ToolStripMenuItem();
            this.histogramFitVertAxisToolStripMenuItem = new ToolStripMenuItem();
            this.beforeRangeSetSeparator = new ToolStripSeparator();
            this.histogramAddTimeRangeFilter = new ToolStripMenuItem();
            this.histogramAddTimeRangeTypeFilter = new ToolStripMenuItem();
            this.beforeCancelSeparator = new ToolStripSeparator();
            this.histogramCancelProcessing = new ToolStripMenuItem();
            this.histogramRestartProcessing = new ToolStripMenuItem();
            this.labelYAxis = new VerticalLabel();
            this.barGraph = new BarGraph();
            this.buttonSplitBars = new Button();
            this.buttonJoinBars = new Button();
            this.loadingSpinner = new PictureBox();

            this.menuStrip1.SuspendLayout();
            this.panelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.loadingSpinner)).BeginInit();
            this.SuspendLayout();
            // 
            // hScrollBar1
            // 
            this.hScrollBar1.Dock = DockStyle.Bottom;
            this.hScrollBar1.Location = new Point(0, 0x189);
            this.hScrollBar1.Name = "hScrollBar1";
            this.hScrollBar1.Size = new Size(0x27e, 13);
            this.hScrollBar1.TabIndex = 3;
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.buttonSplitBars);
            this.panelMain.Controls.Add(this.buttonJoinBars);
            this.panelMain.Controls.Add(this.loadingSpinner);
            this.panelMain.Controls.Add(this.buttonHorzZoomIn);
            this.panelMain.Controls.Add(this.buttonHorzZoomOut);
            this.panelMain.Controls.Add(this.buttonVertZoomIn);
            this.panelMain.Controls.Add(this.buttonVertZoomOut);
            this.panelMain.Controls.Add(this.labelYAxis);
            this.panelMain.Controls.Add(this.barGraph);
            this.panelMain.Controls.Add(this.hScrollBar1);
            this.panelMain.Dock = DockStyle.Fill;
            this.panelMain.Location = new Point(0, 0);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new Size(0x27e, 0x196);
            this.panelMain.TabIndex = 5;
            // 
            // buttonVertZoomIn
            // 
            this.buttonVertZoomIn.Image = ((Image)(resources.GetObject("buttonVertZoomIn.Image")));
            this.buttonVertZoomIn.Location = new Point(3, 6);
            this.buttonVertZoomIn.Name = "buttonVertZoomIn";
            this.buttonVertZoomIn.Size = new Size(0x18, 0x18);
            this.buttonVertZoomIn.TabIndex = 5;
            this.buttonVertZoomIn.UseVisualStyleBackColor = true;
            // 
            // buttonVertZoomOut
            // 
            this.buttonVertZoomOut.Image = ((Image)(resources.GetObject("buttonVertZoomOut.Image")));
            this.buttonVertZoomOut.Location = new Point(3, 0x21);
            this.buttonVertZoomOut.Name = "buttonVertZoomOut";
            this.buttonVertZoomOut.Size = new Size(0x18, 0x18);
            this.buttonVertZoomOut.TabIndex = 6;
            this.buttonVertZoomOut.UseVisualStyleBackColor = true;
            // 
            // buttonHorzZoomIn
            // 
            this.buttonHorzZoomIn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonHorzZoomIn.Image = ((Image)(resources.GetObject("buttonHorzZoomIn.Image")));
            this.buttonHorzZoomIn.Location = new Point(600, 0x170);
            this.buttonHorzZoomIn.Name = "buttonHorzZoomIn";
            this.buttonHorzZoomIn.Size = new Size(0x18, 0x18);
            this.buttonHorzZoomIn.TabIndex = 14;
            this.buttonHorzZoomIn.UseVisualStyleBackColor = true;
            // 
            // buttonHorzZoomOut
            // 
            this.buttonHorzZoomOut.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonHorzZoomOut.Image = ((Image)(resources.GetObject("buttonHorzZoomOut.Image")));
            this.buttonHorzZoomOut.Location = new Point(0x240, 0x170);
            this.buttonHorzZoomOut.Name = "buttonHorzZoomOut";
            this.buttonHorzZoomOut.Size = new Size(0x18, 0x18);
            this.buttonHorzZoomOut.TabIndex = 13;
            this.buttonHorzZoomOut.UseVisualStyleBackColor = true;
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new ToolStripItem[] { this.fileToolStripMenuItem, this.viewToolStripMenuItem, this.histogramToolStripMenuItem });
            this.menuStrip1.Location = new Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new Size(0x2c2, 0x18);
            this.menuStrip1.TabIndex = 2;
            this.menuStrip1.Text = "menuStrip1";
            this.menuStrip1.Visible = false;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.MergeAction = MergeAction.MatchOnly;
            this.fileToolStripMenuItem.MergeIndex = -1;
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new Size(0x29, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.viewTypeSeparator, this.viewNotesToolStripMenuItem, this.viewErrorsToolStripMenuItem, this.viewWarningsToolStripMenuItem, this.viewSplitSeparator, this.viewSplitBarsToolStripMenuItem, this.viewJoinBarsToolStripMenuItem });
            this.viewToolStripMenuItem.MergeAction = MergeAction.MatchOnly;
            this.viewToolStripMenuItem.MergeIndex = -1;
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new Size(0x29, 20);
            this.viewToolStripMenuItem.Text = "&View";
            // 
            // viewTypeSeparator
            // 
            this.viewTypeSeparator.MergeAction = MergeAction.Insert;
            this.viewTypeSeparator.MergeIndex = 300;
            this.viewTypeSeparator.Name = "viewTypeSeparator";
            this.viewTypeSeparator.Size = new Size(6, 0x19);
            // 
            // viewNotesToolStripMenuItem
            // 
            this.viewNotesToolStripMenuItem.MergeAction = MergeAction.Insert;
            this.viewNotesToolStripMenuItem.MergeIndex = 0x12d;
            this.viewNotesToolStripMenuItem.Name = "viewNotesToolStripMenuItem";
            this.viewNotesToolStripMenuItem.Size = new Size(190, 0x16);
            this.viewNotesToolStripMenuItem.Text = "Show &Notes";
            // 
            // viewErrorsToolStripMenuItem
            // 
            this.viewErrorsToolStripMenuItem.MergeAction = MergeAction.Insert;
            this.viewErrorsToolStripMenuItem.MergeIndex = 0x12e;
            this.viewErrorsToolStripMenuItem.Name = "viewErrorsToolStripMenuItem";
            this.viewErrorsToolStripMenuItem.Size = new Size(190, 0x16);
            this.viewErrorsToolStripMenuItem.Text = "Show &Errors";
            // 
            // viewWarningsToolStripMenuItem
            // 
            this.viewWarningsToolStripMenuItem.MergeAction = MergeAction.Insert;
            this.viewWarningsToolStripMenuItem.MergeIndex = 0x12f;
            this.viewWarningsToolStripMenuItem.Name = "viewWarningsToolStripMenuItem";
            this.viewWarningsToolStripMenuItem.Size = new Size(190, 0x16);
            this.viewWarningsToolStripMenuItem.Text = "Show &Warnings";
            // 
            // viewSplitSeparator
            // 
            this.viewSplitSeparator.MergeAction = MergeAction.Insert;
            this.viewSplitSeparator.MergeIndex = 0x130;
            this.viewSplitSeparator.Name = "viewSplitSeparator";
            this.viewSplitSeparator.Size = new Size(6, 0x19);
            // 
            // viewSplitBarsToolStripMenuItem
            // 
            this.viewSplitBarsToolStripMenuItem.MergeAction = MergeAction.Insert;
            this.viewSplitBarsToolStripMenuItem.MergeIndex = 0x131;
            this.viewSplitBarsToolStripMenuItem.Name = "viewSplitBarsToolStripMenuItem";
            this.viewSplitBarsToolStripMenuItem.Size = new Size(190, 0x16);
            this.viewSplitBarsToolStripMenuItem.Text = "S&plit Bars";
            // 
            // viewJoinBarsToolStripMenuItem
            // 
            this.viewJoinBarsToolStripMenuItem.MergeAction = MergeAction.Insert;
            this.viewJoinBarsToolStripMenuItem.MergeIndex = 0x132;
            this.viewJoinBarsToolStripMenuItem.Name = "viewJoinBarsToolStripMenuItem";
            this.viewJoinBarsToolStripMenuItem.Size = new Size(190, 0x16);
            this.viewJoinBarsToolStripMenuItem.Text = "&Join Bars";
            // 
            // histogramToolStripMenuItem
            // 
            this.histogramToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.histogramSettingsToolStripMenuItem, this.histogramFitVertAxisToolStripMenuItem, this.beforeRangeSetSeparator, this.histogramAddTimeRangeFilter, this.histogramAddTimeRangeTypeFilter, this.beforeCancelSeparator, this.histogramCancelProcessing, this.histogramRestartProcessing });
            this.histogramToolStripMenuItem.MergeAction = MergeAction.Insert;
            this.histogramToolStripMenuItem.MergeIndex = 3;
            this.histogramToolStripMenuItem.Name = "histogramToolStripMenuItem";
            this.histogramToolStripMenuItem.Size = new Size(0x29, 20);
            this.histogramToolStripMenuItem.Text = "H&istogram";
            // 
            // histogramSettingsToolStripMenuItem
            // 
            this.histogramSettingsToolStripMenuItem.Name = "histogramSettingsToolStripMenuItem";
            this.histogramSettingsToolStripMenuItem.Size = new Size(190, 0x16);
            this.histogramSettingsToolStripMenuItem.Text = "&Settings...";
            this.histogramSettingsToolStripMenuItem.Image = ((Image)(resources.GetObject("histogram.Image")));
            this.histogramSettingsToolStripMenuItem.ImageTransparentColor = Color.Black;
            // 
            // beforeRangeSetSeparator
            // 
            this.beforeRangeSetSeparator.Name = "beforeRangeSetSeparator";
            this.beforeRangeSetSeparator.Size = new Size(6, 0x19);
            // 
            // histogramAddTimeRangeFilter
            // 
            this.histogramAddTimeRangeFilter.Name = "histogramAddTimeRangeFilter";
            this.histogramAddTimeRangeFilter.Size = new Size(190, 0x16);
            this.histogramAddTimeRangeFilter.Text = "Add &Time Range Filter on Log Window";
            // 
            // histogramAddTimeRangeTypeFilter
            // 
            this.histogramAddTimeRangeTypeFilter.Name = "histogramAddTimeRangeTypeFilter";
            this.histogramAddTimeRangeTypeFilter.Size = new Size(190, 0x16);
            this.histogramAddTimeRangeTypeFilter.Text = "Add Time Range / &Message Type Filter on Log Window";
            // 
            // beforeCancelSeparator
            // 
            this.beforeCancelSeparator.Name = "beforeCancelSeparator";
            this.beforeCancelSeparator.Size = new Size(6, 0x19);
            // 
            // histogramCancelProcessing
            // 
            this.histogramCancelProcessing.Name = "histogramCancelProcessing";
            this.histogramCancelProcessing.Size = new Size(190, 0x16);
            this.histogramCancelProcessing.Text = "&Cancel Histogram Processing";
            // 
            // histogramRestartProcessing
            // 
            this.histogramRestartProcessing.Name = "histogramRestartProcessing";
            this.histogramRestartProcessing.Size = new Size(190, 0x16);
            this.histogramRestartProcessing.Text = "&Restart Histogram Processing";
            // 
            // histogramFitVertAxisToolStripMenuItem
            // 
            this.histogramFitVertAxisToolStripMenuItem.Name = "histogramFitVertAxisToolStripMenuItem";
            this.histogramFitVertAxisToolStripMenuItem.Size = new Size(190, 0x16);
            this.histogramFitVertAxisToolStripMenuItem.Text = "&Fit Vertical Axis Now";
            // 
            // labelYAxis
            // 
            this.labelYAxis.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.labelYAxis.Location = new Point(12, 0x3f);
            this.labelYAxis.Name = "labelYAxis";
            this.labelYAxis.Size = new Size(15, 0x124);
            this.labelYAxis.TabIndex = 4;
            this.labelYAxis.Text = "Message Count";
            this.labelYAxis.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // barGraph
            // 
            this.barGraph.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.barGraph.BackColor = SystemColors.Window;
            this.barGraph.Location = new Point(0x3f, 6);
            this.barGraph.Name = "barGraph";
            this.barGraph.offsetFromUTC = 0;
            this.barGraph.Size = new Size(0x233, 0x166);
            this.barGraph.TabIndex = 0;
            this.barGraph.TabStop = false;
            // 
            // buttonSplitBars
            // 
            this.buttonSplitBars.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonSplitBars.Image = ((Image)(resources.GetObject("buttonSplitBars.Image")));
            this.buttonSplitBars.Location = new Point(0x220, 0x170);
            this.buttonSplitBars.Name = "buttonSplitBars";
            this.buttonSplitBars.Size = new Size(0x18, 0x18);
            this.buttonSplitBars.TabIndex = 10;
            this.buttonSplitBars.UseVisualStyleBackColor = true;
            // 
            // buttonJoinBars
            // 
            this.buttonJoinBars.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonJoinBars.Image = ((Image)(resources.GetObject("buttonJoinBars.Image")));
            this.buttonJoinBars.Location = new Point(520, 0x170);
            this.buttonJoinBars.Name = "buttonJoinBars";
            this.buttonJoinBars.Size = new Size(0x18, 0x18);
            this.buttonJoinBars.TabIndex = 9;
            this.buttonJoinBars.UseVisualStyleBackColor = true;
            // 
            // loadingSpinner
            // 
            this.loadingSpinner.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.loadingSpinner.Image = ((Image)(resources.GetObject("loadingSpinner.Image")));
            this.loadingSpinner.Location = new Point(6, 0x175);
            this.loadingSpinner.Name = "loadingSpinner";
            this.loadingSpinner.Size = new Size(0x10, 0x10);
            this.loadingSpinner.TabIndex = 12;
            this.loadingSpinner.TabStop = false;
            // 
            // histogram_window
            // 
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            this.ClientSize = new Size(0x27e, 0x196);
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new Size(0x1ab, 0xd3);
            base.MainMenuStrip = this.menuStrip1;
            this.Name = "histogram_window";
            this.Text = "PELMEDEX Histogram";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.panelMain.ResumeLayout(false);
            this.panelMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.loadingSpinner)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Copies the current show flags into the View menu's check marks each time it opens,
        /// because the toggle handlers change the flags without touching these items.
        /// </summary>
        internal void viewToolStripMenuItem_DropDownOpening(object sender, System.EventArgs e)
        {
            try
            {
                if (this.m_settings != null)
                {
                    this.viewNotesToolStripMenuItem.Checked = this.m_settings.showNotes;
                    this.viewErrorsToolStripMenuItem.Checked = this.m_settings.showErrors;
                    this.viewWarningsToolStripMenuItem.Checked = this.m_settings.showWarnings;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Labels sit 40 pixels apart, so messagesPerStep is the count between two labels. Zooming
        /// in shrinks it by a quarter and rounds down: to hundreds above 1000, tens above 100,
        /// fives above 10, otherwise whole numbers, never below 1. For example, 120 per step
        /// becomes 90, which is 2.25 messages per pixel.
        /// </summary>
        private void buttonVertZoomIn_Click(object sender, System.EventArgs e)
        {
            try
            {
                double messagesPerStep = this.m_settings.YAxisMessagesPerPixel * 40.0;
                double newMessagesPerStep = messagesPerStep * 0.75;
                if (newMessagesPerStep > 1000.0)
                {
                    newMessagesPerStep = ((int)(newMessagesPerStep / 100.0)) * 100.0;
                }
                else if (newMessagesPerStep > 100.0)
                {
                    newMessagesPerStep = ((int)(newMessagesPerStep / 10.0)) * 10.0;
                }
                else if (newMessagesPerStep > 10.0)
                {
                    newMessagesPerStep = ((int)(newMessagesPerStep / 5.0)) * 5.0;
                }
                else
                {
                    newMessagesPerStep = ((int)(newMessagesPerStep / 1.0)) * 1.0;
                }
                // Below one message per 40 pixels the labels would all read 0, so one message per
                // step is the floor.
                newMessagesPerStep = System.Math.Max(newMessagesPerStep, 1);
                this.m_settings.YAxisMessagesPerPixel = newMessagesPerStep / 40.0;
                this.RelabelVerticalAxis();
                this.barGraph.Invalidate();
            }
            catch (Exception exception)
            {
                LogWindow.ShowStandardException(exception, "An error occurred while zooming the vertical axis.");
            }
        }

        /// <summary>
        /// The reverse of zoom in: the step grows by a third and is rounded up on the same scale.
        /// For example, 90 per step becomes 120, and 7 becomes ceil(9.33) = 10.
        /// </summary>
        private void buttonVertZoomOut_Click(object sender, System.EventArgs e)
        {
            try
            {
                double messagesPerStep = this.m_settings.YAxisMessagesPerPixel * 40.0;
                double newMessagesPerStep = messagesPerStep / 0.75;
                if (newMessagesPerStep > 1000.0)
                {
                    newMessagesPerStep = System.Math.Ceiling(newMessagesPerStep / 100.0) * 100.0;
                }
                else if (newMessagesPerStep > 100.0)
                {
                    newMessagesPerStep = System.Math.Ceiling(newMessagesPerStep / 10.0) * 10.0;
                }
                else if (newMessagesPerStep > 10.0)
                {
                    newMessagesPerStep = System.Math.Ceiling(newMessagesPerStep / 5.0) * 5.0;
                }
                else
                {
                    newMessagesPerStep = System.Math.Ceiling(newMessagesPerStep / 1.0) * 1.0;
                }
                newMessagesPerStep = System.Math.Max(newMessagesPerStep, 1);
                this.m_settings.YAxisMessagesPerPixel = newMessagesPerStep / 40.0;
                this.RelabelVerticalAxis();
                this.barGraph.Invalidate();
            }
            catch (Exception exception)
            {
                LogWindow.ShowStandardException(exception, "An error occurred while zooming the vertical axis.");
            }
        }

        /// <summary>
        /// Each click adds 1 to the zoom factor, so widths go 1×, 2×, 3× and so on. The scroll
        /// bar's Maximum is the logical width minus the client width plus LargeChange, because a
        /// WinForms scroll bar cannot go past Maximum − LargeChange + 1. For example, a 563 px
        /// graph with 544 usable px at 2× gives 1088 − 563 + 50 = 575.
        /// </summary>
        private void buttonHorzZoomIn_Click(object sender, System.EventArgs e)
        {
            try
            {
                this.m_zoomFactor += 1.0;
                this.hScrollBar1.Enabled = true;
                this.hScrollBar1.SmallChange = 10;
                this.hScrollBar1.LargeChange = 50;
                this.hScrollBar1.Minimum = 0;
                this.hScrollBar1.Maximum = (((int)(((this.barGraph.ClientSize.Width - LEFT_PIXEL_BOUNDRY) - RIGHT_PIXEL_BOUNDRY) * this.m_zoomFactor)) - this.barGraph.ClientSize.Width) + this.hScrollBar1.LargeChange;
                // The new bar width has to be computed before relabelling, because
                // RelabelHorizontalAxis places labels with LeftPositionOfBar.
                this.barGraph.OnUpdateNumberOfBuckets();
                this.RelabelHorizontalAxis();
                this.barGraph.Invalidate();
            }
            catch (Exception exception)
            {
                LogWindow.ShowStandardException(exception, "An error occurred while zooming the horizontal axis.");
            }
        }

        /// <summary>
        /// At 1× it only beeps. Otherwise it lowers the factor by 1, recomputes the scroll range
        /// and clamps the thumb to it. Back at 1× it turns scrolling off and sets the offset to 0.
        /// Otherwise it uses the scroll value as the offset when that value is larger than the
        /// current offset.
        /// </summary>
        private void buttonHorzZoomOut_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (this.m_zoomFactor <= 1.0)
                {
                    SystemSounds.Beep.Play();
                }
                else
                {
                    this.m_zoomFactor = System.Math.Max(this.m_zoomFactor - 1.0, 1.0);
                    this.hScrollBar1.Enabled = true;
                    this.hScrollBar1.SmallChange = 10;
                    this.hScrollBar1.LargeChange = 50;
                    this.hScrollBar1.Minimum = 0;
                    this.hScrollBar1.Maximum = (((int)(((this.barGraph.ClientSize.Width - LEFT_PIXEL_BOUNDRY) - RIGHT_PIXEL_BOUNDRY) * this.m_zoomFactor)) - this.barGraph.ClientSize.Width) + this.hScrollBar1.LargeChange;
                    if (this.hScrollBar1.Value > this.hScrollBar1.Maximum)
                    {
                        this.hScrollBar1.Value = this.hScrollBar1.Maximum;
                    }
                    if (this.m_zoomFactor <= 1.0)
                    {
                        this.hScrollBar1.Enabled = false;
                        this.m_zoomPixelOffset = 0;
                    }
                    else if (this.hScrollBar1.Value > this.m_zoomPixelOffset)
                    {
                        this.m_zoomPixelOffset = this.hScrollBar1.Value;
                    }
                    this.barGraph.OnUpdateNumberOfBuckets();
                    this.RelabelHorizontalAxis();
                    this.barGraph.Invalidate();
                }
            }
            catch (Exception exception)
            {
                LogWindow.ShowStandardException(exception, "An error occurred while zooming the horizontal axis.");
            }
        }

        /// <summary>
        /// Halves the bar length, keeps it at least one slice, and rounds it up to a whole number
        /// of slices. For example, with 1000 ms slices, 3000 ms becomes 1500, which rounds up to
        /// 2000, so 2 slices per bar. Only the grouping changes, so the log is not read again.
        /// </summary>
        private void buttonSplitBars_Click(object sender, System.EventArgs e)
        {
            try
            {
                this.m_settings.millisecondsPerBar /= 2L;
                this.m_settings.millisecondsPerBar = System.Math.Max(this.m_settings.millisecondsPerBar, (long)this.m_settings.virtualBucketTimeInMs);
                this.m_settings.millisecondsPerBar = ((long)System.Math.Ceiling(((double)this.m_settings.millisecondsPerBar) / ((double)this.m_settings.virtualBucketTimeInMs))) * ((long)this.m_settings.virtualBucketTimeInMs);
                this.m_numberOfBucketsPerBar = (uint)System.Math.Ceiling(((double)this.m_settings.millisecondsPerBar) / ((double)this.m_settings.virtualBucketTimeInMs));
                this.m_numberOfBucketsPerBar = System.Math.Max(this.m_numberOfBucketsPerBar, 1);
                this.barGraph.OnUpdateNumberOfBuckets();
                // Bar indexes refer to different times after regrouping, so an old selection would
                // cover the wrong range and is dropped.
                this.barGraph.ClearSelection();
                if ((this.m_settings != null) && this.m_settings.YAxisAutoScale)
                {
                    this.contextMenu_OnRecalibrateVerticalAxis(this, new System.EventArgs());
                }
                this.RelabelHorizontalAxis();
                this.barGraph.Invalidate();
            }
            catch (Exception exception)
            {
                LogWindow.ShowStandardException(exception, "An error occurred while adjusting the histogram settings.");
            }
        }

        /// <summary>
        /// Doubles the bar length, then keeps it a whole multiple of the slice length. For example,
        /// 2000 ms becomes 4000 ms with 1000 ms slices, and m_numberOfBucketsPerBar becomes 4.
        /// </summary>
        private void buttonJoinBars_Click(object sender, System.EventArgs e)
        {
            try
            {
                this.m_settings.millisecondsPerBar = this.m_settings.millisecondsPerBar * 2L;
                this.m_settings.millisecondsPerBar = System.Math.Max(this.m_settings.millisecondsPerBar, (long)((int)this.m_settings.virtualBucketTimeInMs));
                this.m_settings.millisecondsPerBar = (int)(System.Math.Ceiling(((double)this.m_settings.millisecondsPerBar) / ((double)this.m_settings.virtualBucketTimeInMs)) * ((double)((int)this.m_settings.virtualBucketTimeInMs)));
                this.m_numberOfBucketsPerBar = (uint)System.Math.Ceiling(((double)this.m_settings.millisecondsPerBar) / ((double)this.m_settings.virtualBucketTimeInMs));
                this.m_numberOfBucketsPerBar = System.Math.Max(this.m_numberOfBucketsPerBar, 1);
                this.barGraph.OnUpdateNumberOfBuckets();
                this.barGraph.ClearSelection();
                if ((this.m_settings != null) && this.m_settings.YAxisAutoScale)
                {
                    this.contextMenu_OnRecalibrateVerticalAxis(this, new System.EventArgs());
                }
                this.RelabelHorizontalAxis();
                this.barGraph.Invalidate();
            }
            catch (Exception exception)
            {
                LogWindow.ShowStandardException(exception, "An error occurred while adjusting the histogram settings.");
            }
        }

        /// <summary>
        /// Takes the scroll position as the pixel offset and redraws both the bars and the time
        /// labels. Events that do not change the position are ignored.
        /// </summary>
        private void hScrollBar1_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
        {
            try
            {
                if (e.NewValue != this.m_zoomPixelOffset)
                {
                    this.m_zoomPixelOffset = e.NewValue;
                    this.barGraph.OnUpdateNumberOfBuckets();
                    this.RelabelHorizontalAxis();
                    this.barGraph.Invalidate();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds the changing part of the context menu each time it opens. It removes every item
        /// between the fixed first item and the first separator, then inserts each new item at
        /// index 1. Each insert pushes the earlier ones down, so the menu shows them in reverse
        /// order with Zoom In first.
        /// </summary>
        private void ContextMenu_Opening(object sender, CancelEventArgs e)
        {
            try
            {
                ToolStrip strip = sender as ToolStrip;
                if (strip != null)
                {
                    // Index 0 holds Histogram Settings, which stays. Removal stops at the
                    // separator that CreateContextMenu placed second.
                    while (strip.Items.Count > 1)
                    {
                        if (strip.Items[1] is ToolStripSeparator)
                        {
                            break;
                        }
                        strip.Items.RemoveAt(1);
                    }
                    if (this.m_settings != null)
                    {
                        this.barGraph.hideToolTip();
                        // The show toggles are found by their text, so these strings have to match
                        // the ones added in CreateContextMenu.
                        foreach (ToolStripItem item in strip.Items)
                        {
                            if (item.Text == "Show Errors")
                            {
                                (item as ToolStripMenuItem).Checked = this.m_settings.showErrors;
                            }
                            else if (item.Text == "Show Warnings")
                            {
                                (item as ToolStripMenuItem).Checked = this.m_settings.showWarnings;
                            }
                            else if (item.Text == "Show Notes")
                            {
                                (item as ToolStripMenuItem).Checked = this.m_settings.showNotes;
                            }
                        }
                    }
                    // A manual fit item is offered only when auto scale is off, since auto scale
                    // already refits after each batch and each change.
                    if ((this.m_settings == null) || !this.m_settings.YAxisAutoScale)
                    {
                        strip.Items.Insert(1, new ToolStripMenuItem("Fit Vertical Axis Now", (Image)null, new System.EventHandler(this.contextMenu_OnRecalibrateVerticalAxis)));
                    }
                    int barStart = -1;
                    int barStop = -1;
                    // The filter and zoom-to-selection items only appear when there is a
                    // selection, which is why their handlers also check for one.
                    if (this.barGraph.GetSelectionRangeBars(ref barStart, ref barStop))
                    {
                        strip.Items.Insert(1, new ToolStripMenuItem("Zoom Horizontal Axis to Selection", (Image)null, new System.EventHandler(this.contextMenu_OnZoomToSelection)));
                        strip.Items.Insert(1, new ToolStripMenuItem("Add Time Range Filter to Log Window", (Image)null, new System.EventHandler(this.histogramAddTimeRangeFilter_Click)));
                        strip.Items.Insert(1, new ToolStripMenuItem("Add Time Range / Message Type Filter on Log Window", (Image)null, new System.EventHandler(this.histogramAddTimeRangeTypeFilter_Click)));
                    }
                    if (this.m_zoomFactor > 1.0)
                    {
                        strip.Items.Insert(1, new ToolStripMenuItem("Zoom Out Horizontal Axis", (Image)null, new System.EventHandler(this.buttonHorzZoomOut_Click)));
                    }
                    strip.Items.Insert(1, new ToolStripMenuItem("Zoom In Horizontal Axis", (Image)null, new System.EventHandler(this.buttonHorzZoomIn_Click)));
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Assigning settings resets the view and starts a new load. The steps run in this order:
        /// set the title, line the time range up with the slices, make the bar length a whole
        /// number of slices, reset zoom and scrolling, stop the old thread, clear and resize the
        /// slices, increment the run number, and start a new worker.
        /// </summary>
        public HistogramSettings settings
        {
            get
            {
                return this.m_settings;
            }
            set
            {
                try
                {
                    this.m_settings = value;
                    // With no window title the caption is "PELMEDEX Histogram - " plus the log
                    // title. Otherwise it is the window title, a dash, then the log title.
                    if ((this.m_settings.windowTitle == null) || (this.m_settings.windowTitle == string.Empty))
                    {
                        this.Text = string.Format("PELMEDEX Histogram - {0}", this.m_settings.logTitle);
                    }
                    else
                    {
                        this.Text = string.Format("{1} - {0}", this.m_settings.logTitle, this.m_settings.windowTitle);
                    }
                    // For example, with 1000 ms slices, a start of 2.3 s and a stop of 5.1 s
                    // become 2 s and 6 s, so every slice covers whole milliseconds of the range.
                    this.NormalizeTimeSettingsToResolutionOfVirtualBucketSize(this.m_settings);
                    this.m_settings.millisecondsPerBar = System.Math.Max(this.m_settings.millisecondsPerBar, (long)this.m_settings.virtualBucketTimeInMs);
                    // Ceil(millisecondsPerBar / slice) × slice. For example, 2500 ms with 1000 ms
                    // slices becomes 3000 ms, because the grouping can only merge whole slices.
                    this.m_settings.millisecondsPerBar = ((long)System.Math.Ceiling(((double)this.m_settings.millisecondsPerBar) / ((double)this.m_settings.virtualBucketTimeInMs))) * ((long)this.m_settings.virtualBucketTimeInMs);
                    this.m_zoomFactor = 1.0;
                    this.m_zoomPixelOffset = 0;
                    this.hScrollBar1.Enabled = false;
                    this.RelabelVerticalAxis();
                    this.barGraph.offsetFromUTC = this.m_settings.offsetFromUTC;
                    this.barGraph.Invalidate();
                    // Update paints right away, so the old chart is cleared before the cancel
                    // below can block the UI thread for up to about ten seconds.
                    this.barGraph.Update();
                    this.cancel_histogram_loading_thread();
                    this.m_WorkThreadParams.readerControl.reset_cancel_operation();
                    this.CalculateNumberOfBuckets();
                    this.RelabelHorizontalAxis();
                    this.m_WorkThreadParams.schemaNum++;
                    this.m_WorkThreadParams.logReader = this.m_settings.logReader;
                    this.m_WorkThreadParams.normalizedStartTime = this.m_settings.startTimeBar;
                    this.m_WorkThreadParams.millisecondsPerVirtualBucket = this.m_settings.virtualBucketTimeInMs;
                    this.m_WorkThread = new Thread(LogWorkerThread);
                    // The same deferred start as the restart handler: without a handle,
                    // histogram_window_HandleCreated starts the thread.
                    if (this.IsHandleCreated)
                    {
                        this.m_WorkThread.Start();
                        Thread.Sleep(0);
                    }
                    this.loadingSpinner.Visible = true;
                }
                catch (Exception exception)
                {
                    LogWindow.ShowStandardException(exception, "An error occurred while setting the histogram dimensions");
                }
            }
        }

        /// <summary>
        /// After the panel is resized, labels that now sit above the graph's top are hidden, and
        /// with auto scale the vertical scale is refitted to the new height.
        /// </summary>
        private void this_Resize(object sender, System.EventArgs e)
        {
            try
            {
                this.AdjustVisibilityVertialAxisLabels();
                if ((this.m_settings != null) && this.m_settings.YAxisAutoScale)
                {
                    this.contextMenu_OnRecalibrateVerticalAxis(this, new System.EventArgs());
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The owner log window is told to drop its reference first. Then the worker is cancelled
        /// so it stops reading the log after the form is gone.
        /// </summary>
        private void histogram_window_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                if (this.m_OwnerLogWindow != null)
                {
                    this.m_OwnerLogWindow.UnlinkHistogramWindow(this);
                }
                this.cancel_histogram_loading_thread();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Once a device context is available, it measures the real pixel widths of the four
        /// time-label formats in the form's font and relabels. Then it starts a worker that was
        /// created before the handle existed.
        /// </summary>
        private void histogram_window_HandleCreated(object sender, System.EventArgs e)
        {
            try
            {
                using (Graphics graphics = Graphics.FromHwnd(base.Handle))
                {
                    this.HORZ_LABEL_WIDTH_MSEC = (int)graphics.MeasureString("00:00:00.000", base.Font).Width;
                    this.HORZ_LABEL_WIDTH_SEC = (int)graphics.MeasureString("00:00:00", base.Font).Width;
                    this.HORZ_LABEL_WIDTH_MIN = (int)graphics.MeasureString("00:00", base.Font).Width;
                    // Hours and minutes both show as HH:MM, so they measure the same string.
                    this.HORZ_LABEL_WIDTH_HOUR = (int)graphics.MeasureString("00:00", base.Font).Width;
                }
                this.RelabelHorizontalAxis();
            }
            catch (Exception)
            {
            }
            try
            {
                // Only an unstarted thread is started here, because calling Start again on a
                // thread that has run throws.
                if ((this.m_WorkThread != null) && (this.m_WorkThread.ThreadState == ThreadState.Unstarted))
                {
                    this.m_WorkThread.Start();
                    Thread.Sleep(0);
                }
            }
            catch (Exception exception)
            {
                LogWindow.ShowStandardException(exception, "Error while creating histogram window");
            }
        }

        /// <summary>
        /// Reads the time-zone choice from the parent form's configuration and stores the matching
        /// offset in the settings and in the bar graph. Any unknown option uses the log's own zone.
        /// If the parent is not that form type, the exception is swallowed and nothing changes.
        /// </summary>
        public void NewTimeZoneSetting()
        {
            try
            {
                TimeZoneViewOption timeZoneOption = ((MDIMainForm)base.MdiParent).Config.mainConfig.TimeZoneOption;
                switch (timeZoneOption)
                {
                    case TimeZoneViewOption.eTimeZoneMyLocal:
                        {
                            this.m_settings.offsetFromUTC = this.m_MyTimeZoneOffset;
                            break;
                        }
                    case TimeZoneViewOption.eTimeZoneLogLocal:
                        {
                            this.m_settings.offsetFromUTC = this.m_LogTimeZoneOffset;
                            break;
                        }
                    case TimeZoneViewOption.eTimeZoneUTC:
                        {
                            this.m_settings.offsetFromUTC = 0;
                            break;
                        }
                    default:
                        {
                            this.m_settings.offsetFromUTC = this.m_LogTimeZoneOffset;
                            break;
                        }
                }
                this.RelabelHorizontalAxis();
                // The bar graph keeps its own copy of the offset for its tooltip times, while the
                // axis labels read the copy in the settings.
                this.barGraph.offsetFromUTC = this.m_settings.offsetFromUTC;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Setting the owner also copies its two time-zone offsets, so later changes to the owner's
        /// offsets are only seen when this property is set again.
        /// </summary>
        public LogWindow OwnerLogWindow
        {
            get
            {
                return this.m_OwnerLogWindow;
            }
            set
            {
                this.m_OwnerLogWindow = value;
                if (this.m_OwnerLogWindow != null)
                {
                    this.m_MyTimeZoneOffset = this.m_OwnerLogWindow.MyTimeZoneOffset;
                    this.m_LogTimeZoneOffset = this.m_OwnerLogWindow.LogTimeZoneOffset;
                }
            }
        }

        /// <summary>
        /// When the bar graph does not exist yet, it reports a fixed fallback of 277 pixels.
        /// </summary>
        public int defaultGraphHeight
        {
            get
            {
                return ((this.barGraph != null) ? this.barGraph.Height : 0x115);
            }
        }

        /// <summary>
        /// Applies one bucket update on the UI thread. Updates whose schema number differs from the
        /// current one come from an older run and are dropped, so a restart never mixes counts from
        /// two runs. A bucket number equal to Count (a record exactly at the range's end) folds
        /// into the last bucket, its counts added to the last bucket's. Anything beyond that is
        /// ignored.
        /// </summary>
        private void this_OnHistUpdateCounts(object sender, int schemaNum, int BucketNum, BucketData data)
        {
            try
            {
                // The run number check is the only thing that keeps counts from a cancelled or
                // replaced run out of the current slices.
                if (schemaNum == this.m_WorkThreadParams.schemaNum)
                {
                    if (BucketNum >= this.m_virtualBuckets.Count)
                    {
                        if (BucketNum != this.m_virtualBuckets.Count)
                        {
                            return;
                        }
                        // For example, with 3600 slices a bucket number of 3600 is folded into
                        // slice 3599, and its counts are added to what that slice already holds
                        // instead of replacing them.
                        BucketNum = this.m_virtualBuckets.Count - 1;
                        data.numErrors += this.m_virtualBuckets[BucketNum].numErrors;
                        data.numWarnings += this.m_virtualBuckets[BucketNum].numWarnings;
                        data.numNotes += this.m_virtualBuckets[BucketNum].numNotes;
                    }
                    // Each slice is sent once per run apart from that folded case, so the counts
                    // are overwritten here rather than added.
                    this.m_virtualBuckets[BucketNum].numErrors = data.numErrors;
                    this.m_virtualBuckets[BucketNum].numWarnings = data.numWarnings;
                    this.m_virtualBuckets[BucketNum].numNotes = data.numNotes;
                    this.m_virtualBuckets[BucketNum].finalized = data.finalized;
                    // A null sender skips this repaint. The batch handler always repaints after
                    // the whole batch anyway.
                    if (sender != null)
                    {
                        this.barGraph.Invalidate();
                    }
                }
            }
            catch (Exception exception)
            {
                LogWindow.ShowStandardException(exception, "An error occurred while processing histogram data.");
            }
        }

        /// <summary>
        /// Runs on the UI thread for each batch. It applies every slice, and then does a single
        /// auto-scale fit and a single repaint for the whole batch rather than one per slice.
        /// </summary>
        private void this_OnHistUpdateCounts2(object sender, List<NumberedBucketData> dataList)
        {
            foreach (var item in dataList)
            {
                this.this_OnHistUpdateCounts(sender, item.schemaNum, item.bucketNum, item.data);
            }
            if ((this.m_settings != null) && this.m_settings.YAxisAutoScale)
            {
                // The sender is null here, and contextMenu_OnRecalibrateVerticalAxis does not look
                // at it.
                this.contextMenu_OnRecalibrateVerticalAxis(null, new System.EventArgs());
            }
            this.barGraph.Invalidate();
        }

        /// <summary>
        /// Shows a message posted by the worker, on the UI thread, with this form as owner.
        /// </summary>
        private void this_OnHistDisplayString(object sender, string message, MessageBoxIcon icon, MessageBoxButtons buttons)
        {
            System.Windows.Forms.MessageBox.Show(this, message, "PELMEDEX Log Histogram", buttons, icon);
        }

        /// <summary>
        /// Ends the current run: it hides the spinner and walks backward from the last slice,
        /// marking each unfinished one finished until it reaches one already finished. Slices after
        /// the last message are never sent, so this is what marks them done. For example, if the
        /// last message was in slice 40 of 100, slices 41 to 99 are marked here.
        /// </summary>
        private void this_OnHistLoadingFinished(object sender, int schemaNum)
        {
            try
            {
                if (schemaNum == this.m_WorkThreadParams.schemaNum)
                {
                    this.loadingSpinner.Visible = false;
                    for (int i = this.m_virtualBuckets.Count - 1; i >= 0; i--)
                    {
                        BucketData data = this.m_virtualBuckets[i];
                        if (data.finalized)
                        {
                            break;
                        }
                        data.finalized = true;
                    }
                    this.barGraph.Invalidate();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fixed part of the context menu. ContextMenu_Opening relies on Histogram Settings being
        /// item 0 and a separator being item 1, and it matches the three Show items by their text.
        /// </summary>
        private void CreateContextMenu()
        {
            this.ContextMenuStrip = new ContextMenuStrip();
            this.ContextMenuStrip.Items.Add("Histogram Settings...", (Image)null, new System.EventHandler(this.contextMenu_OnHistogramSettings));
            this.ContextMenuStrip.Items.Add(new ToolStripSeparator());
            this.ContextMenuStrip.Items.Add("Split Bars", (Image)null, new System.EventHandler(this.buttonSplitBars_Click));
            this.ContextMenuStrip.Items.Add("Join Bars", (Image)null, new System.EventHandler(this.buttonJoinBars_Click));
            this.ContextMenuStrip.Items.Add(new ToolStripSeparator());
            this.ContextMenuStrip.Items.Add("Show Notes", (Image)null, new System.EventHandler(this.contextMenu_OnToggleShowNotes));
            this.ContextMenuStrip.Items.Add("Show Errors", (Image)null, new System.EventHandler(this.contextMenu_OnToggleShowErrors));
            this.ContextMenuStrip.Items.Add("Show Warnings", (Image)null, new System.EventHandler(this.contextMenu_OnToggleShowWarnings));
        }

        /// <summary>
        /// Flips one message type, refits the scale when auto scale is on, and repaints. The counts
        /// are kept for every type, so no reload is needed.
        /// </summary>
        private void contextMenu_OnToggleShowWarnings(object sender, System.EventArgs e)
        {
            this.m_settings.showWarnings = !this.m_settings.showWarnings;
            if ((this.m_settings != null) && this.m_settings.YAxisAutoScale)
            {
                this.contextMenu_OnRecalibrateVerticalAxis(this, new System.EventArgs());
            }
            this.barGraph.Invalidate();
        }

        private void contextMenu_OnToggleShowErrors(object sender, System.EventArgs e)
        {
            this.m_settings.showErrors = !this.m_settings.showErrors;
            if ((this.m_settings != null) && this.m_settings.YAxisAutoScale)
            {
                this.contextMenu_OnRecalibrateVerticalAxis(this, new System.EventArgs());
            }
            this.barGraph.Invalidate();
        }

        private void contextMenu_OnToggleShowNotes(object sender, System.EventArgs e)
        {
            this.m_settings.showNotes = !this.m_settings.showNotes;
            if ((this.m_settings != null) && this.m_settings.YAxisAutoScale)
            {
                this.contextMenu_OnRecalibrateVerticalAxis(this, new System.EventArgs());
            }
            this.barGraph.Invalidate();
        }

        /// <summary>
        /// Picks a zoom factor so the selected bars fill the usable width, then scrolls so the
        /// first selected bar sits at the left margin. For example, with 544 usable px and 4 bars
        /// selected, each bar gets 136 px; 60 bars in total need 8160 px, so the zoom is 15. The
        /// factor is not limited to whole numbers.
        /// </summary>
        private void contextMenu_OnZoomToSelection(object sender, System.EventArgs e)
        {
            try
            {
                int barStart = -1;
                int barStop = -1;
                if (this.barGraph.GetSelectionRangeBars(ref barStart, ref barStop))
                {
                    int selectedBarCount = (barStop - barStart) + 1;
                    int usableWidth = (this.barGraph.ClientSize.Width - LEFT_PIXEL_BOUNDRY) - RIGHT_PIXEL_BOUNDRY;
                    double pixelsPerBar = ((double)usableWidth) / ((double)selectedBarCount);
                    ulong rangeMs = (this.m_settings.stopTimeBar - this.m_settings.startTimeBar) / NS_IN_ONE_MS;
                    // The total bar count comes from the settings range and the bar length, so the
                    // new width matches the bar count that OnUpdateNumberOfBuckets computes.
                    int totalBars = (int)System.Math.Ceiling(((double)rangeMs) / ((double)this.m_settings.millisecondsPerBar));
                    totalBars = System.Math.Max(totalBars, 1);
                    int neededWidth = (int)(pixelsPerBar * ((double)totalBars));
                    this.m_zoomFactor = System.Math.Max(((double)neededWidth) / ((double)usableWidth), 1.0);
                    // The offset is set to 0 before the bar width is recomputed, so the next line
                    // gets the first bar's absolute logical position; that position minus the left
                    // margin becomes the new offset.
                    this.m_zoomPixelOffset = 0;
                    this.barGraph.OnUpdateNumberOfBuckets();
                    int startBarLeft = (LEFT_PIXEL_BOUNDRY + ((int)(barStart * this.barGraph.m_logicalBarWidth))) - this.m_zoomPixelOffset;
                    // For example, with barStart 10 and 136 px bars, the offset is 1360, which
                    // moves bar 10's left edge to the margin.
                    this.m_zoomPixelOffset = startBarLeft - LEFT_PIXEL_BOUNDRY;
                    this.hScrollBar1.Enabled = true;
                    this.hScrollBar1.SmallChange = 10;
                    this.hScrollBar1.LargeChange = 50;
                    this.hScrollBar1.Minimum = 0;
                    this.hScrollBar1.Maximum = (((int)(((this.barGraph.ClientSize.Width - LEFT_PIXEL_BOUNDRY) - RIGHT_PIXEL_BOUNDRY) * this.m_zoomFactor)) - this.barGraph.ClientSize.Width) + this.hScrollBar1.LargeChange;
                    this.hScrollBar1.Value = this.m_zoomPixelOffset;
                    this.RelabelHorizontalAxis();
                    this.barGraph.ClearSelection();
                    this.barGraph.Invalidate();
                }
            }
            catch (Exception exception)
            {
                LogWindow.ShowStandardException(exception, "An error occurred while adjusting the settings.");
            }
        }

        /// <summary>
        /// Opens the settings dialog with a height hint of the graph height rounded down to a
        /// multiple of 40. The edits go into a clone, so cancelling leaves the current settings
        /// unchanged. The log is read again only when the slice length or the time range changes; a
        /// bar length change only regroups the existing slices.
        /// </summary>
        private void contextMenu_OnHistogramSettings(object sender, System.EventArgs e)
        {
            try
            {
                int numPixelsInDisplayHint = (this.barGraph.Height / 40) * 40;
                var dialog = new histogram_settings();
                dialog.loadSettings(this.m_settings, numPixelsInDisplayHint);
                if (dialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    // The clone refers to the same log reader object, so applying it does not open
                    // or close any reader.
                    HistogramSettings settings = this.m_settings.Clone();
                    dialog.saveSettings(settings);
                    this.NormalizeTimeSettingsToResolutionOfVirtualBucketSize(settings);
                    settings.millisecondsPerBar = System.Math.Max(settings.millisecondsPerBar, (long)settings.virtualBucketTimeInMs);
                    settings.millisecondsPerBar = ((long)System.Math.Ceiling(((double)settings.millisecondsPerBar) / ((double)settings.virtualBucketTimeInMs))) * ((long)settings.virtualBucketTimeInMs);
                    // The comparison uses normalized values on both sides, so an edit that rounds
                    // to the same slice boundaries does not trigger a reload.
                    bool reloadNeeded = (((this.m_settings.virtualBucketTimeInMs != settings.virtualBucketTimeInMs) || (this.m_settings.startTimeBar != settings.startTimeBar)) || (this.m_settings.stopTimeBar != settings.stopTimeBar));
                    bool barWidthChanged = this.m_settings.millisecondsPerBar != settings.millisecondsPerBar;
                    this.m_settings = settings;
                    this.RelabelVerticalAxis();
                    this.m_zoomPixelOffset = 0;
                    this.m_zoomFactor = 1.0;
                    this.hScrollBar1.Enabled = false;
                    // Fitting before a reload would measure slices that are about to be cleared,
                    // so the fit only happens when the counts are kept.
                    if (((!reloadNeeded && (this.m_settings != null)) && this.m_settings.YAxisAutoScale))
                    {
                        this.contextMenu_OnRecalibrateVerticalAxis(this, new System.EventArgs());
                    }
                    if (reloadNeeded)
                    {
                        this.cancel_histogram_loading_thread();
                        this.m_WorkThreadParams.readerControl.reset_cancel_operation();
                        this.CalculateNumberOfBuckets();
                        this.RelabelHorizontalAxis();
                        this.m_WorkThreadParams.schemaNum++;
                        this.m_WorkThreadParams.logReader = this.m_settings.logReader;
                        this.m_WorkThreadParams.normalizedStartTime = this.m_settings.startTimeBar;
                        this.m_WorkThreadParams.millisecondsPerVirtualBucket = this.m_settings.virtualBucketTimeInMs;
                        this.m_WorkThread = new Thread(LogWorkerThread);
                        // The dialog was shown over this window, so its handle exists and the
                        // thread can start without the deferred path.
                        this.m_WorkThread.Start();
                        Thread.Sleep(0);
                        this.loadingSpinner.Visible = true;
                    }
                    else if (barWidthChanged)
                    {
                        this.m_numberOfBucketsPerBar = (uint)System.Math.Ceiling(((double)this.m_settings.millisecondsPerBar) / ((double)this.m_settings.virtualBucketTimeInMs));
                        this.m_numberOfBucketsPerBar = System.Math.Max(this.m_numberOfBucketsPerBar, 1);
                        this.barGraph.OnUpdateNumberOfBuckets();
                    }
                    this.barGraph.ClearSelection();
                    this.barGraph.Invalidate();
                }
            }
            catch (Exception exception)
            {
                LogWindow.ShowStandardException(exception, "An error occurred while adjusting the settings.");
            }
        }

        /// <summary>
        /// Adds up the slices of each bar, finds the largest total of the shown types, and sets the
        /// vertical scale so that bar fits. With auto scale on, every bar counts; otherwise only
        /// bars that overlap the visible area. The maximum is raised by 10% with a floor of 9, and
        /// the 40-pixel step is rounded up to tens, or hundreds above 100.
        /// </summary>
        private void contextMenu_OnRecalibrateVerticalAxis(object sender, System.EventArgs e)
        {
            try
            {
                int visibleLeft = LEFT_PIXEL_BOUNDRY;
                int visibleRight = (this.barGraph.ClientSize.Width - LEFT_PIXEL_BOUNDRY) - RIGHT_PIXEL_BOUNDRY;
                int maxBarCount = 0;

                var bucketRecalcCounts = new BucketData();
                int lastBar = -1;
                for (int i = 0; i < this.m_virtualBuckets.Count; i++)
                {
                    int bar = i / ((int)this.m_numberOfBucketsPerBar);
                    int barLeft = (LEFT_PIXEL_BOUNDRY + ((int)(bar * this.barGraph.m_logicalBarWidth))) - this.m_zoomPixelOffset;
                    int barRight = ((LEFT_PIXEL_BOUNDRY + ((int)((bar + 1) * this.barGraph.m_logicalBarWidth))) - 1) - this.m_zoomPixelOffset;
                    // The visibility test is skipped when auto scale is on, so an auto-scaled
                    // chart keeps the same scale while it is scrolled.
                    if (((this.m_settings != null) && this.m_settings.YAxisAutoScale) || ((barRight >= visibleLeft) && (barLeft <= visibleRight)))
                    {
                        // When the index reaches a new bar, the bar accumulated so far is closed.
                        // The first time through it is empty, because lastBar starts at -1.
                        if (bar > lastBar)
                        {
                            int barCount = 0;
                            if (this.m_settings.showErrors)
                            {
                                barCount += bucketRecalcCounts.numErrors;
                            }
                            if (this.m_settings.showWarnings)
                            {
                                barCount += bucketRecalcCounts.numWarnings;
                            }
                            if (this.m_settings.showNotes)
                            {
                                barCount += bucketRecalcCounts.numNotes;
                            }
                            maxBarCount = System.Math.Max(maxBarCount, barCount);
                            bucketRecalcCounts.reset();
                            lastBar = bar;
                        }
                        BucketData bucket = this.m_virtualBuckets[i];
                        bucketRecalcCounts.numNotes += bucket.numNotes;
                        bucketRecalcCounts.numErrors += bucket.numErrors;
                        bucketRecalcCounts.numWarnings += bucket.numWarnings;
                        bucketRecalcCounts.finalized = bucket.finalized;
                    }
                }
                // The last bar is never followed by a new one inside the loop, so it is closed
                // here.
                int lastBarCount = 0;
                if (this.m_settings.showErrors)
                {
                    lastBarCount += bucketRecalcCounts.numErrors;
                }
                if (this.m_settings.showWarnings)
                {
                    lastBarCount += bucketRecalcCounts.numWarnings;
                }
                if (this.m_settings.showNotes)
                {
                    lastBarCount += bucketRecalcCounts.numNotes;
                }
                maxBarCount = System.Math.Max(maxBarCount, lastBarCount);
                // For example, a tallest bar of 500 becomes 550. At 358 px high that is 1.536
                // messages per pixel; the 40-pixel step of 61.45 rounds up to 70, so the scale
                // becomes 1.75.
                maxBarCount = (int)(maxBarCount * 1.1);
                maxBarCount = System.Math.Max(maxBarCount, 9);
                double messagesPerPixel = ((double)maxBarCount) / ((double)this.barGraph.ClientRectangle.Height);
                if ((messagesPerPixel * 40.0) > 100.0)
                {
                    messagesPerPixel = (System.Math.Ceiling((messagesPerPixel * 40.0) / 100.0) * 100.0) / 40.0;
                }
                else
                {
                    messagesPerPixel = (System.Math.Ceiling((messagesPerPixel * 40.0) / 10.0) * 10.0) / 40.0;
                }
                // Labels and the graph are refreshed only when the scale actually changes, so the
                // frequent calls after every batch do not repaint for nothing.
                if (messagesPerPixel != this.m_settings.YAxisMessagesPerPixel)
                {
                    this.m_settings.YAxisMessagesPerPixel = messagesPerPixel;
                    this.RelabelVerticalAxis();
                    this.barGraph.Invalidate();
                }
            }
            catch (Exception exception)
            {
                LogWindow.ShowStandardException(exception, "An error occurred while adjusting the settings.");
            }
        }

        /// <summary>
        /// Creates 30 labels 40 pixels apart, with label i centred on the line i×40 pixels above
        /// the graph's bottom and placed just left of it. They are anchored to the bottom and left
        /// so they move with the graph's bottom edge. Any label above the graph's top is hidden.
        /// </summary>
        private void CreateVertialAxisLabels()
        {
            for (int i = 0; i < 30; i++)
            {
                Label label = new Label
                {
                    Name = "YAxisLabel_" + i.ToString(),
                    Anchor = AnchorStyles.Left | AnchorStyles.Bottom,
                    Size = new Size(0x2d, 15),
                    Location = new Point((this.barGraph.Left - 2) - 0x2d, ((this.barGraph.Bottom - (i * 40)) - (15 / 2))),
                    TabStop = false,
                    Text = i.ToString(),
                    TextAlign = ContentAlignment.MiddleRight
                };
                label.Visible = label.Top >= this.barGraph.Top;
                this.m_verticalAxisLabels.Add(label);
                this.panelMain.Controls.Add(label);
            }
        }

        /// <summary>
        /// After a resize some labels move above or below the graph's top, so visibility is checked
        /// again with the same rule used when they were created.
        /// </summary>
        private void AdjustVisibilityVertialAxisLabels()
        {
            foreach (Control control in this.m_verticalAxisLabels)
            {
                control.Visible = control.Top >= this.barGraph.Top;
            }
        }

        /// <summary>
        /// Keeps the first 12, 8 or 5 characters of the time string, the same lengths as the
        /// strings measured in histogram_window_HandleCreated for each unit. Any other unit keeps
        /// 12.
        /// </summary>
        private string trim_time_to(string timestring, HistogramSettings.BucketDisplayUnit bucketDisplayUnit)
        {
            switch (bucketDisplayUnit)
            {
                case HistogramSettings.BucketDisplayUnit.Milliseconds:
                    {
                        return timestring.Substring(0, 12);
                    }
                case HistogramSettings.BucketDisplayUnit.Seconds:
                    {
                        return timestring.Substring(0, 8);
                    }
                case HistogramSettings.BucketDisplayUnit.Minutes:
                case HistogramSettings.BucketDisplayUnit.Hours:
                    {
                        return timestring.Substring(0, 5);
                    }
            }
            return timestring.Substring(0, 12);
        }

        /// <summary>
        /// Places time labels under the bars, stopping before the join button. When a bar is at
        /// least twice as wide as a label, each bar's left edge gets a label. Otherwise labels are
        /// spaced three label widths apart, and each one moves to the left edge of the bar under
        /// it. Labels come from the reusable pool, and the leftover ones are hidden.
        /// </summary>
        private void RelabelHorizontalAxis()
        {
            try
            {
                int labelsRight = this.buttonJoinBars.Left - 4;
                int bucketDisplayStringWidth;
                switch (this.m_settings.bucketDisplayUnit)
                {
                    case HistogramSettings.BucketDisplayUnit.Milliseconds:
                        {
                            bucketDisplayStringWidth = this.HORZ_LABEL_WIDTH_MSEC;
                            break;
                        }
                    case HistogramSettings.BucketDisplayUnit.Seconds:
                        {
                            bucketDisplayStringWidth = this.HORZ_LABEL_WIDTH_SEC;
                            break;
                        }
                    case HistogramSettings.BucketDisplayUnit.Minutes:
                        {
                            bucketDisplayStringWidth = this.HORZ_LABEL_WIDTH_MIN;
                            break;
                        }
                    case HistogramSettings.BucketDisplayUnit.Hours:
                        {
                            bucketDisplayStringWidth = this.HORZ_LABEL_WIDTH_HOUR;
                            break;
                        }
                    default:
                        {
                            bucketDisplayStringWidth = this.HORZ_LABEL_WIDTH_MSEC;
                            break;
                        }
                }
                int barCount = (int)System.Math.Ceiling(((double)this.m_virtualBuckets.Count) / ((double)this.m_numberOfBucketsPerBar));
                // For example, with 32 px labels a bar must be at least 64 px wide to get its own
                // label; otherwise the spacing is 96 px.
                if ((bucketDisplayStringWidth * 2) <= (int)this.barGraph.m_logicalBarWidth)
                {
                    int index = 0;
                    // When zoomed, labelling starts from the first bar at the left margin rather
                    // than bar 0, which may be scrolled off screen.
                    int bar = (this.m_zoomFactor > 1.0) ? this.barGraph.BarFromPosition(LEFT_PIXEL_BOUNDRY) : 0;
                    while (bar < barCount)
                    {
                        int x = this.barGraph.Left + this.barGraph.LeftPositionOfBar(bar);
                        if ((x + bucketDisplayStringWidth) > labelsRight)
                        {
                            break;
                        }
                        // A bar that starts left of the margin gets no label, and the same pool
                        // label is then used for the next bar.
                        if (x >= (this.barGraph.Left + LEFT_PIXEL_BOUNDRY))
                        {
                            Label label;
                            if (index < this.m_horzTimeLabels.Count)
                            {
                                label = this.m_horzTimeLabels[index];
                                label.Visible = true;
                            }
                            else
                            {
                                label = new Label
                                {
                                    AutoSize = true
                                };
                                this.m_horzTimeLabels.Add(label);
                                this.panelMain.Controls.Add(label);
                            }
                            ulong timestamp = this.barGraph.ComputeStartTimeForBar(bar);
                            // Each label is centred on the bar's left edge by shifting it left by
                            // half the label width.
                            label.Location = new Point(x - (bucketDisplayStringWidth / 2), this.buttonJoinBars.Top + 7);
                            label.Name = "lableTime" + x.ToString();
                            label.Text = this.trim_time_to(Helpers.timestamp_as_string(timestamp, this.m_settings.offsetFromUTC, false), this.m_settings.bucketDisplayUnit);
                            index++;
                        }
                        bar++;
                    }
                    while (index < this.m_horzTimeLabels.Count)
                    {
                        this.m_horzTimeLabels[index].Visible = false;
                        index++;
                    }
                }
                else
                {
                    int index = 0;
                    for (int x = this.barGraph.Left + LEFT_PIXEL_BOUNDRY; (x + bucketDisplayStringWidth) < labelsRight; x += bucketDisplayStringWidth * 3)
                    {
                        Label label;
                        if (index < this.m_horzTimeLabels.Count)
                        {
                            label = this.m_horzTimeLabels[index];
                            label.Visible = true;
                        }
                        else
                        {
                            label = new Label
                            {
                                AutoSize = true
                            };
                            this.m_horzTimeLabels.Add(label);
                            this.panelMain.Controls.Add(label);
                        }
                        // x is moved back to the left edge of the bar under it, so the next label
                        // is three widths to the right of that edge, not of the first guess.
                        int barNum = this.barGraph.BarFromPosition(x - this.barGraph.Left);
                        x = this.barGraph.Left + this.barGraph.LeftPositionOfBar(barNum);
                        if (x >= (this.barGraph.Left + LEFT_PIXEL_BOUNDRY))
                        {
                            ulong barStart = this.barGraph.ComputeStartTimeForBar(barNum);
                            string barStartText = Helpers.timestamp_as_string(barStart, this.m_settings.offsetFromUTC, false);
                            label.Text = this.trim_time_to(barStartText, this.m_settings.bucketDisplayUnit);
                            label.Name = "lableTime" + x.ToString();
                            label.Location = new Point(x - (bucketDisplayStringWidth / 2), this.buttonJoinBars.Top + 7);
                            index++;
                        }
                    }
                    while (index < this.m_horzTimeLabels.Count)
                    {
                        this.m_horzTimeLabels[index].Visible = false;
                        index++;
                    }
                }
            }
            catch (Exception exception)
            {
                LogWindow.ShowStandardException(exception, "An error occurred while labling the horizontal axis.");
            }
        }

        /// <summary>
        /// Label i shows i × 40 × messages per pixel, cut to a whole number. For example, at 2.25
        /// messages per pixel the labels read 0, 90, 180 and so on.
        /// </summary>
        private void RelabelVerticalAxis()
        {
            try
            {
                double messagesPerPixel = this.m_settings.YAxisMessagesPerPixel;
                for (int i = 0; i < this.m_verticalAxisLabels.Count; i++)
                {
                    int labelValue = (int)((i * 40) * messagesPerPixel);
                    this.m_verticalAxisLabels[i].Text = labelValue.ToString();
                }
            }
            catch (Exception exception)
            {
                LogWindow.ShowStandardException(exception, "An error occurred while labling the vertical axis.");
            }
        }

        /// <summary>
        /// Sets the slice count to ceil(range in ms ÷ slice ms), at least 1, reusing the existing
        /// BucketData objects. Then it clears every slice and recomputes slices per bar and the bar
        /// width. For example, one hour with 1000 ms slices gives 3600 slices, and 60000 ms bars
        /// give 60 per bar.
        /// </summary>
        private void CalculateNumberOfBuckets()
        {
            try
            {
                ulong rangeMs = ((this.m_settings.stopTimeBar - this.m_settings.startTimeBar) / NS_IN_ONE_MS);
                int count = (int)System.Math.Ceiling(((double)rangeMs) / ((double)this.m_settings.virtualBucketTimeInMs));
                count = System.Math.Max(count, 1);
                if (this.m_virtualBuckets.Count < count)
                {
                    for (int i = this.m_virtualBuckets.Count; i < count; i++)
                    {
                        this.m_virtualBuckets.Add(new BucketData());
                    }
                }
                else
                {
                    int excessCount = this.m_virtualBuckets.Count - count;
                    this.m_virtualBuckets.RemoveRange(this.m_virtualBuckets.Count - excessCount, excessCount);
                }
                // Every kept slice is cleared too, not only the new ones, so no count from the
                // earlier run is left in place.
                for (int j = 0; j < this.m_virtualBuckets.Count; j++)
                {
                    BucketData data = this.m_virtualBuckets[j];
                    data.reset();
                }
                this.m_numberOfBucketsPerBar = (uint)System.Math.Ceiling(((double)this.m_settings.millisecondsPerBar) / ((double)this.m_settings.virtualBucketTimeInMs));
                this.m_numberOfBucketsPerBar = System.Math.Max(this.m_numberOfBucketsPerBar, 1);
                this.barGraph.OnUpdateNumberOfBuckets();
            }
            catch (Exception exception)
            {
                LogWindow.ShowStandardException(exception, "An error occurred while computing histogram dimensions.");
            }
        }

        /// <summary>
        /// Moves the start down and the stop up to whole multiples of the slice length, so the
        /// range holds a whole number of slices and slice 0 starts exactly at startTimeBar.
        /// </summary>
        private void NormalizeTimeSettingsToResolutionOfVirtualBucketSize(HistogramSettings settings)
        {
            settings.startTimeBar = this.NormalizeLowerTime(settings.startTimeBar, settings.virtualBucketTimeInMs * NS_IN_ONE_MS);
            settings.stopTimeBar = this.NormalizeUpperTime(settings.stopTimeBar, settings.virtualBucketTimeInMs * NS_IN_ONE_MS);
        }

        /// <summary>
        /// Integer division rounds down to a whole multiple. For example, 2.3 s with a 1 s interval
        /// gives 2 s.
        /// </summary>
        private ulong NormalizeLowerTime(ulong time, ulong ns_interval)
        {
            return (time / ns_interval) * ns_interval;
        }

        /// <summary>
        /// Rounds up unless the time is already a whole multiple. For example, 5.1 s gives 6 s and
        /// 6 s stays 6 s.
        /// </summary>
        private ulong NormalizeUpperTime(ulong time, ulong ns_interval)
        {
            if ((time % ns_interval) == 0)
            {
                return time;
            }
            return ((time / ns_interval) + 1) * ns_interval;
        }

        /// <summary>
        /// Control that draws the stacked bars and handles the mouse. It reads its owner's slices,
        /// zoom, offset and settings directly. It paints every pixel itself, double-buffered, so
        /// there is no separate background pass.
        /// </summary>
        private class BarGraph : UserControl
        {
            /// <summary>
            /// Null until OwnerHistogram is set. OnPaint, the hit-testing code and the bar-time
            /// methods all go through it.
            /// </summary>
            private histogram_window m_Owner;
            private IContainer components;
            /// <summary>
            /// Empty gap in pixels to the right of each bar, chosen from the bar width in
            /// OnUpdateNumberOfBuckets.
            /// </summary>
            internal int m_barPadding;
            private int m_offsetFromUTC;
            /// <summary>
            /// True from mouse-down until the mouse is released or capture is lost. While it is
            /// set, the tooltip is not updated and mouse moves extend the selection.
            /// </summary>
            private bool m_SelectionActive;
            private ToolTip m_tip = new ToolTip();
            /// <summary>
            /// The bar whose text is currently loaded into the tooltip. Setting it to -1 forces the
            /// text to be built again on the next move.
            /// </summary>
            private int m_tipBarNum = -1;
            /// <summary>
            /// Pixels per bar across the zoomed logical width. It can be fractional, and each
            /// position is cut to a whole pixel separately.
            /// </summary>
            internal double m_logicalBarWidth = 1;
            /// <summary>
            /// The selection's anchor bar and its moving end bar, which can be in either order. -1
            /// in either one means there is no selection.
            /// </summary>
            private int m_SelectionStartBar = -1;
            private int m_SelectionStopBar = -1;

            /// <summary>
            /// Opaque together with AllPaintingInWmPaint, and an empty OnPaintBackground, leave
            /// OnPaint to draw every pixel, and double buffering hides the intermediate drawing.
            /// The tooltip appears after 500 ms and stays up for 500 seconds.
            /// </summary>
            public BarGraph()
            {
                this.m_Owner = null;
                this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                this.SetStyle(ControlStyles.ResizeRedraw, true);
                this.SetStyle(ControlStyles.Selectable, false);
                this.SetStyle(ControlStyles.UserPaint, true);
                this.SetStyle(ControlStyles.Opaque, true);
                this.InitializeComponent();
                this.m_tip.ShowAlways = true;
                this.m_tip.InitialDelay = 500;
                this.m_tip.ReshowDelay = 1;
                this.m_tip.AutoPopDelay = 0x7a120;
                this.MouseMove += new MouseEventHandler(this.BarGraph_MouseMove);
                this.Resize += new System.EventHandler(this.BarGraph_Resize);
                this.MouseDown += new MouseEventHandler(this.BarGraph_MouseDown);
                this.MouseUp += new MouseEventHandler(this.BarGraph_MouseUp);
                this.MouseDoubleClick += new MouseEventHandler(this.BarGraph_MouseDoubleClick);
                this.MouseCaptureChanged += new System.EventHandler(this.BarGraph_MouseCaptureChanged);
            }

            public void hideToolTip()
            {
                if (this.m_tip != null)
                {
                    this.m_tip.Hide(this);
                }
            }

            /// <summary>
            /// Only resets the indexes. Callers that need the old highlight erased either
            /// invalidate first, as ClearSelectionWithInvalidate does, or repaint afterwards.
            /// </summary>
            public void ClearSelection()
            {
                this.m_SelectionStartBar = -1;
                this.m_SelectionStopBar = -1;
            }

            /// <summary>
            /// The old span is invalidated before the indexes are lost, so the highlight is erased
            /// on the next paint.
            /// </summary>
            private void ClearSelectionWithInvalidate()
            {
                if ((this.m_SelectionStartBar != -1) && (this.m_SelectionStopBar != -1))
                {
                    this.InvalidateBars(this.m_SelectionStartBar, this.m_SelectionStopBar);
                }
                this.ClearSelection();
            }

            /// <summary>
            /// Returns the selection in ascending order whichever way it was dragged, or false when
            /// there is no selection.
            /// </summary>
            public bool GetSelectionRangeBars(ref int Start, ref int End)
            {
                if ((this.m_SelectionStartBar == -1) || (this.m_SelectionStopBar == -1))
                {
                    return false;
                }
                if (this.m_SelectionStartBar <= this.m_SelectionStopBar)
                {
                    Start = this.m_SelectionStartBar;
                    End = this.m_SelectionStopBar;
                }
                else
                {
                    Start = this.m_SelectionStopBar;
                    End = this.m_SelectionStartBar;
                }
                return true;
            }

            /// <summary>
            /// Invalidates the full-height pixel strip covering bars iBarStart to iBarStop, in
            /// either order, using the same left and right formula as OnPaintSingleBar.
            /// </summary>
            private void InvalidateBars(int iBarStart, int iBarStop)
            {
                Rectangle invalidRect;
                if (iBarStart <= iBarStop)
                {
                    int left = (LEFT_PIXEL_BOUNDRY + ((int)(iBarStart * this.m_logicalBarWidth))) - this.m_Owner.m_zoomPixelOffset;
                    int right = ((LEFT_PIXEL_BOUNDRY + ((int)((iBarStop + 1) * this.m_logicalBarWidth))) - 1) - this.m_Owner.m_zoomPixelOffset;
                    invalidRect = new Rectangle(left, 0, (right - left) + 1, base.ClientSize.Height);
                }
                else
                {
                    int left = (LEFT_PIXEL_BOUNDRY + ((int)(iBarStop * this.m_logicalBarWidth))) - this.m_Owner.m_zoomPixelOffset;
                    int right = ((LEFT_PIXEL_BOUNDRY + ((int)((iBarStart + 1) * this.m_logicalBarWidth))) - 1) - this.m_Owner.m_zoomPixelOffset;
                    invalidRect = new Rectangle(left, 0, (right - left) + 1, base.ClientSize.Height);
                }
                base.Invalidate(invalidRect);
            }

            /// <summary>
            /// Recomputes the bar width for the new size, relabels the axis, and when zoomed
            /// recomputes the scroll range. Selection indexes are pixel-based, so the selection is
            /// cleared.
            /// </summary>
            private void BarGraph_Resize(object sender, System.EventArgs e)
            {
                this.OnUpdateNumberOfBuckets();
                if (this.m_Owner != null)
                {
                    this.m_Owner.RelabelHorizontalAxis();
                    if (this.m_Owner.m_zoomFactor > 1.0)
                    {
                        this.m_Owner.hScrollBar1.Maximum = (((int)(((base.ClientSize.Width - LEFT_PIXEL_BOUNDRY) - RIGHT_PIXEL_BOUNDRY) * this.m_Owner.m_zoomFactor)) - base.ClientSize.Width) + this.m_Owner.hScrollBar1.LargeChange;
                    }
                }
                this.ClearSelection();
            }

            /// <summary>
            /// A left click with Shift or Ctrl extends the selection: the anchor is kept, or set to
            /// this bar if there was none, and the end moves to the clicked bar. A plain click
            /// starts a new one-bar selection. A click in a margin gives -1, which leaves no
            /// selection. Capturing the mouse keeps drag moves coming even outside the control.
            /// </summary>
            private void BarGraph_MouseDown(object sender, MouseEventArgs e)
            {
                try
                {
                    if (e.Button == MouseButtons.Left)
                    {
                        bool ctrlHeld = (System.Windows.Forms.Control.ModifierKeys & Keys.Control) != Keys.None;
                        bool shiftHeld = (System.Windows.Forms.Control.ModifierKeys & Keys.Shift) != Keys.None;
                        int clickedBar = this.BarFromPosition(e.Location);
                        if (shiftHeld || ctrlHeld)
                        {
                            if (this.m_SelectionStartBar == -1)
                            {
                                this.m_SelectionStartBar = clickedBar;
                                this.InvalidateBars(clickedBar, clickedBar);
                            }
                            else
                            {
                                // The repaint covers the old range and the clicked bar together,
                                // so a shrinking selection is also erased.
                                int firstBar = System.Math.Min(clickedBar, System.Math.Min(this.m_SelectionStartBar, this.m_SelectionStopBar));
                                int lastBar = System.Math.Max(clickedBar, System.Math.Max(this.m_SelectionStartBar, this.m_SelectionStopBar));
                                this.InvalidateBars(firstBar, lastBar);
                            }
                            this.m_SelectionStopBar = clickedBar;
                            this.m_SelectionActive = true;
                            base.Capture = true;
                            this.m_tip.Hide(this);
                        }
                        else
                        {
                            this.ClearSelectionWithInvalidate();
                            this.m_SelectionActive = true;
                            this.m_SelectionStartBar = clickedBar;
                            this.m_SelectionStopBar = clickedBar;
                            base.Capture = true;
                            this.m_tip.Hide(this);
                            this.InvalidateBars(clickedBar, clickedBar);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// Ends a drag. The selection itself stays in place.
            /// </summary>
            private void BarGraph_MouseUp(object sender, MouseEventArgs e)
            {
                this.m_SelectionActive = false;
            }

            /// <summary>
            /// Capture can be lost without a mouse-up, for example to another window, and the drag
            /// has to end in that case too.
            /// </summary>
            private void BarGraph_MouseCaptureChanged(object sender, System.EventArgs e)
            {
                this.m_SelectionActive = false;
            }

            /// <summary>
            /// Does two jobs. When not dragging, it shows a tooltip for the bar under the pointer
            /// once the pointer is within the drawn stack or within 10 px of the bottom. While
            /// dragging, it moves the selection end to the bar under the pointer and repaints the
            /// old and new spans together.
            /// </summary>
            private void BarGraph_MouseMove(object sender, MouseEventArgs e)
            {
                try
                {
                    int hoveredBar;
                    if (((this.m_tip != null) && this.m_tip.Active) && ((this.m_Owner != null) && !this.m_SelectionActive))
                    {
                        hoveredBar = -1;
                        hoveredBar = this.BarFromPosition(e.Location);
                        if (hoveredBar >= 0)
                        {
                            BucketData data = this.ComputeBucketDataForBar(hoveredBar);
                            bool pointerOnBar = false;
                            // The bottom 10 pixels always count as on the bar, so bars only a few
                            // pixels tall are still easy to hover.
                            if (e.Location.Y > (base.ClientRectangle.Bottom - 10))
                            {
                                pointerOnBar = true;
                            }
                            else
                            {
                                // Matches the stack height drawn by OnPaintSingleBar, except that
                                // the 4-pixel minimum per part is not applied here.
                                int stackHeight = 0;
                                if ((data.numErrors > 0) && this.m_Owner.m_settings.showErrors)
                                {
                                    stackHeight += (int)(data.numErrors / this.m_Owner.m_settings.YAxisMessagesPerPixel);
                                }
                                if ((data.numWarnings > 0) && this.m_Owner.m_settings.showWarnings)
                                {
                                    stackHeight += (int)(data.numWarnings / this.m_Owner.m_settings.YAxisMessagesPerPixel);
                                }
                                if ((data.numNotes > 0) && this.m_Owner.m_settings.showNotes)
                                {
                                    stackHeight += (int)(data.numNotes / this.m_Owner.m_settings.YAxisMessagesPerPixel);
                                }
                                if (e.Location.Y > (base.ClientRectangle.Bottom - stackHeight))
                                {
                                    pointerOnBar = true;
                                }
                            }
                            if (pointerOnBar)
                            {
                                // The tooltip text is built only when the pointer moves to another
                                // bar. OnUpdateNumberOfBuckets sets m_tipBarNum to -1 so that new
                                // counts are picked up.
                                if (hoveredBar != this.m_tipBarNum)
                                {
                                    var tipTitleBuilder = new StringBuilder();
                                    var tipTextBuilder = new StringBuilder();
                                    // The title reads "Bar N [start-stop)": the end time belongs
                                    // to the next bar.
                                    tipTitleBuilder.Append("Bar ");
                                    tipTitleBuilder.Append(hoveredBar);
                                    tipTitleBuilder.Append(" [");
                                    tipTitleBuilder.Append(Helpers.timestamp_as_string(this.ComputeStartTimeForBar(hoveredBar), this.m_offsetFromUTC, false));
                                    tipTitleBuilder.Append("-");
                                    tipTitleBuilder.Append(Helpers.timestamp_as_string(this.ComputeStopTimeForBar(hoveredBar), this.m_offsetFromUTC, false));
                                    tipTitleBuilder.Append(")");
                                    if (data.finalized)
                                    {
                                        tipTextBuilder.Append("Error:\t");
                                        tipTextBuilder.Append(data.numErrors);
                                        tipTextBuilder.Append("\nWarn:\t");
                                        tipTextBuilder.Append(data.numWarnings);
                                        tipTextBuilder.Append("\nNote:\t");
                                        tipTextBuilder.Append(data.numNotes);
                                        tipTextBuilder.Append("\nTotal:\t");
                                        tipTextBuilder.Append((long)((data.numNotes + data.numErrors) + data.numWarnings));
                                    }
                                    else
                                    {
                                        tipTextBuilder.Append("\nError:\t(loading)");
                                        tipTextBuilder.Append("\nWarn:\t(loading)");
                                        tipTextBuilder.Append("\nNote:\t(loading)");
                                        tipTextBuilder.Append("\nTotal:\t(loading)");
                                    }
                                    // When the hovered bar is inside the selection, the
                                    // selection's totals are added below.
                                    string selectionText = this.BuildToolTipTextForSelectionIf(hoveredBar);
                                    if (selectionText != string.Empty)
                                    {
                                        tipTextBuilder.Append("\n\n");
                                        tipTextBuilder.Append(selectionText);
                                    }
                                    this.m_tip.ToolTipTitle = tipTitleBuilder.ToString();
                                    this.m_tip.SetToolTip(this, tipTextBuilder.ToString());
                                    this.m_tipBarNum = hoveredBar;
                                }
                            }
                            else if (this.m_tipBarNum != hoveredBar)
                            {
                                // Above a bar whose text is not loaded, the tooltip is hidden.
                                // Above the bar whose text is loaded, it stays.
                                this.m_tip.Hide(this);
                            }
                        }
                    }
                    if (this.m_SelectionActive)
                    {
                        int oldStopBar = this.m_SelectionStopBar;
                        int newStopBar = this.BarFromPosition(e.Location);
                        // Pointer positions in the margins give -1, and the selection end then
                        // stays where it was.
                        if (newStopBar != -1)
                        {
                            int oldLeft;
                            int oldRight;
                            Rectangle oldSpan;
                            this.m_SelectionStopBar = newStopBar;
                            if (oldStopBar == -1)
                            {
                                oldStopBar = newStopBar;
                            }
                            if (this.m_SelectionStartBar <= oldStopBar)
                            {
                                oldLeft = (LEFT_PIXEL_BOUNDRY + ((int)(this.m_SelectionStartBar * this.m_logicalBarWidth))) - this.m_Owner.m_zoomPixelOffset;
                                oldRight = ((LEFT_PIXEL_BOUNDRY + ((int)((oldStopBar + 1) * this.m_logicalBarWidth))) - 1) - this.m_Owner.m_zoomPixelOffset;
                                oldSpan = new Rectangle(oldLeft, 0, (oldRight - oldLeft) + 1, base.ClientSize.Height);
                            }
                            else
                            {
                                oldLeft = (LEFT_PIXEL_BOUNDRY + ((int)(oldStopBar * this.m_logicalBarWidth))) - this.m_Owner.m_zoomPixelOffset;
                                oldRight = ((LEFT_PIXEL_BOUNDRY + ((int)((this.m_SelectionStartBar + 1) * this.m_logicalBarWidth))) - 1) - this.m_Owner.m_zoomPixelOffset;
                                oldSpan = new Rectangle(oldLeft, 0, (oldRight - oldLeft) + 1, base.ClientSize.Height);
                            }
                            Rectangle newSpan;
                            if (this.m_SelectionStartBar <= this.m_SelectionStopBar)
                            {
                                int left = (LEFT_PIXEL_BOUNDRY + ((int)(this.m_SelectionStartBar * this.m_logicalBarWidth))) - this.m_Owner.m_zoomPixelOffset;
                                int right = ((LEFT_PIXEL_BOUNDRY + ((int)((this.m_SelectionStopBar + 1) * this.m_logicalBarWidth))) - 1) - this.m_Owner.m_zoomPixelOffset;
                                newSpan = new Rectangle(left, 0, (right - left) + 1, base.ClientSize.Height);
                            }
                            else
                            {
                                int left = (LEFT_PIXEL_BOUNDRY + ((int)(this.m_SelectionStopBar * this.m_logicalBarWidth))) - this.m_Owner.m_zoomPixelOffset;
                                int right = ((LEFT_PIXEL_BOUNDRY + ((int)((this.m_SelectionStartBar + 1) * this.m_logicalBarWidth))) - 1) - this.m_Owner.m_zoomPixelOffset;
                                newSpan = new Rectangle(left, 0, (right - left) + 1, base.ClientSize.Height);
                            }
                            // The old and new spans are repainted together, so the same invalidate
                            // works for growing and shrinking selections.
                            Rectangle invalidRect = RectangleUnion(newSpan, oldSpan);
                            base.Invalidate(invalidRect);
                        }
                    }
                }
                catch (System.Exception)
                {
                }
            }

            /// <summary>
            /// Double-clicking a bar makes the owner log window jump to the bar's start time.
            /// Nothing happens in the margins or when there is no owner log window.
            /// </summary>
            private void BarGraph_MouseDoubleClick(object sender, MouseEventArgs e)
            {
                try
                {
                    if ((this.m_Owner != null) && (this.m_Owner.m_OwnerLogWindow != null))
                    {
                        int barNum = this.BarFromPosition(e.Location);
                        if (barNum != -1)
                        {
                            ulong parsedTime = this.ComputeStartTimeForBar(barNum);
                            this.m_Owner.m_OwnerLogWindow.JumpToTimestamp(new MessageTimestamp(new AbsoluteTime(parsedTime)), true);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            internal int BarFromPosition(Point Location)
            {
                return this.BarFromPosition(Location.X);
            }

            /// <summary>
            /// Converts a client x position to a bar index, or -1 in either margin. The scroll
            /// offset is added so scrolled-off bars keep their indexes. For example, x = 111 with
            /// 20 px bars gives 100 / 20 = bar 5, and with a 40 px offset it gives 140 / 20 = bar
            /// 7.
            /// </summary>
            internal int BarFromPosition(int LocationX)
            {
                if (((LocationX < LEFT_PIXEL_BOUNDRY) || (LocationX >= (base.ClientSize.Width - RIGHT_PIXEL_BOUNDRY))))
                {
                    return -1;
                }
                double logicalX = (LocationX - LEFT_PIXEL_BOUNDRY) + this.m_Owner.m_zoomPixelOffset;
                return (int)(logicalX / this.m_logicalBarWidth);
            }

            /// <summary>
            /// The reverse of BarFromPosition. The result is negative or past the right edge for
            /// bars scrolled out of view.
            /// </summary>
            internal int LeftPositionOfBar(int barNum)
            {
                return (LEFT_PIXEL_BOUNDRY + ((int)(barNum * this.m_logicalBarWidth))) - this.m_Owner.m_zoomPixelOffset;
            }

            /// <summary>
            /// Adds up the slices of one bar, from barNum × slices-per-bar up to the next bar's
            /// first slice, limited to the slice count. For example, with 60 per bar, bar 2 covers
            /// slices 120 to 179. finalized is taken from the last slice in that range, and a bar
            /// past the end gives zeros that are not finished.
            /// </summary>
            private BucketData ComputeBucketDataForBar(int barNum)
            {
                var data = new BucketData();
                uint index = ((uint)barNum) * this.m_Owner.m_numberOfBucketsPerBar;
                uint endIndex = System.Math.Min(index + this.m_Owner.m_numberOfBucketsPerBar, (uint)this.m_Owner.m_virtualBuckets.Count);
                for (uint i = index; i < endIndex; i++)
                {
                    BucketData bucket = this.m_Owner.m_virtualBuckets[(int)i];
                    data.numNotes += bucket.numNotes;
                    data.numErrors += bucket.numErrors;
                    data.numWarnings += bucket.numWarnings;
                    data.finalized = bucket.finalized;
                }
                return data;
            }

            /// <summary>
            /// Start time + bar × bar length in ns. For example, bar 3 with 60000 ms bars starts
            /// 180,000,000,000 ns after startTimeBar.
            /// </summary>
            internal ulong ComputeStartTimeForBar(int barNum)
            {
                return this.m_Owner.m_settings.startTimeBar + ((ulong)((long)barNum * (this.m_Owner.m_settings.millisecondsPerBar * 0xf4240L)));
            }

            /// <summary>
            /// Equal to the start time of the next bar, which is why tooltips write the range as
            /// half-open.
            /// </summary>
            internal ulong ComputeStopTimeForBar(int barNum)
            {
                return this.m_Owner.m_settings.startTimeBar + ((ulong)((long)((barNum + 1) * (this.m_Owner.m_settings.millisecondsPerBar * 0xf4240L))));
            }

            /// <summary>
            /// The bounding box of both rectangles, made one pixel wider and one pixel taller at
            /// the right and bottom.
            /// </summary>
            private Rectangle RectangleUnion(Rectangle one, Rectangle two)
            {
                int left = System.Math.Min(one.Left, two.Left);
                int top = System.Math.Min(one.Top, two.Top);
                int right = System.Math.Max(one.Right, two.Right);
                int bottom = System.Math.Max(one.Bottom, two.Bottom);
                return new Rectangle(left, top, (right - left) + 1, (bottom - top) + 1);
            }

            /// <summary>
            /// Returns an empty string when there is no selection or the bar is outside it.
            /// Otherwise it gives the selection's time range, bar numbers and summed counts. If any
            /// selected bar is unfinished, the counts say loading instead, with -1 in totalErrors
            /// marking that case because real totals are never negative.
            /// </summary>
            private string BuildToolTipTextForSelectionIf(int bucketNum)
            {
                try
                {
                    if ((this.m_SelectionStartBar == -1) || (this.m_SelectionStopBar == -1))
                    {
                        return string.Empty;
                    }
                    int firstBar;
                    int lastBar;
                    if (this.m_SelectionStartBar <= this.m_SelectionStopBar)
                    {
                        firstBar = this.m_SelectionStartBar;
                        lastBar = this.m_SelectionStopBar;
                    }
                    else
                    {
                        firstBar = this.m_SelectionStopBar;
                        lastBar = this.m_SelectionStartBar;
                    }
                    if ((bucketNum < firstBar) || (bucketNum > lastBar))
                    {
                        return string.Empty;
                    }
                    var builder = new StringBuilder();
                    builder.Append("Selection: [");
                    builder.Append(Helpers.timestamp_as_string(this.ComputeStartTimeForBar(firstBar), this.m_offsetFromUTC, false));
                    builder.Append("-");
                    builder.Append(Helpers.timestamp_as_string(this.ComputeStopTimeForBar(lastBar), this.m_offsetFromUTC, false));
                    builder.Append(")\n");
                    builder.Append("Bar ");
                    builder.Append((long)firstBar);
                    if (firstBar != lastBar)
                    {
                        builder.Append(" to ");
                        builder.Append((long)lastBar);
                    }
                    builder.Append("\n");
                    int totalErrors = 0;
                    int totalWarnings = 0;
                    int totalNotes = 0;
                    for (int i = firstBar; i <= lastBar; i++)
                    {
                        BucketData data = this.ComputeBucketDataForBar(i);
                        if (!data.finalized)
                        {
                            totalErrors = -1;
                            break;
                        }
                        totalErrors += data.numErrors;
                        totalWarnings += data.numWarnings;
                        totalNotes += data.numNotes;
                    }
                    if (totalErrors > -1)
                    {
                        builder.Append("Error:\t");
                        builder.Append(totalErrors);
                        builder.Append("\nWarn:\t");
                        builder.Append(totalWarnings);
                        builder.Append("\nNote:\t");
                        builder.Append(totalNotes);
                        builder.Append("\nTotal:\t");
                        builder.Append((long)(totalNotes + totalWarnings) + totalErrors);
                    }
                    else
                    {
                        builder.Append("\nError:\t(loading)");
                        builder.Append("\nWarn:\t(loading)");
                        builder.Append("\nNote:\t(loading)");
                        builder.Append("\nTotal:\t(loading)");
                    }
                    return builder.ToString();
                }
                catch (Exception)
                {
                }
                return string.Empty;
            }

            /// <summary>
            /// Set-only link to the owning form. Setting it repaints because drawing depends
            /// entirely on the owner's data.
            /// </summary>
            public histogram_window OwnerHistogram
            {
                set
                {
                    this.m_Owner = value;
                    this.Invalidate();
                }
            }

            /// <summary>
            /// Used only to format tooltip times. NewTimeZoneSetting and the settings setter keep
            /// it equal to the settings' offset.
            /// </summary>
            public int offsetFromUTC
            {
                get
                {
                    return this.m_offsetFromUTC;
                }
                set
                {
                    this.m_offsetFromUTC = value;
                }
            }

            /// <summary>
            /// Bar width = usable width × zoom factor ÷ bar count. The gap shrinks as bars narrow:
            /// 20 px above 70, 10 above 50, 2 above 10, otherwise 0. For example, 544 px with 60
            /// bars gives 9.07 px and no gap, and at 2× it is 18.13 px with a 2 px gap.
            /// </summary>
            public void OnUpdateNumberOfBuckets()
            {
                if (this.m_Owner != null)
                {
                    int usableWidth = (base.ClientRectangle.Width - RIGHT_PIXEL_BOUNDRY) - LEFT_PIXEL_BOUNDRY;
                    int logicalWidth = (int)(usableWidth * this.m_Owner.m_zoomFactor);
                    int barCount = (int)System.Math.Ceiling(((double)this.m_Owner.m_virtualBuckets.Count) / ((double)this.m_Owner.m_numberOfBucketsPerBar));
                    this.m_logicalBarWidth = ((double)logicalWidth) / ((double)barCount);
                    if (this.m_logicalBarWidth > 70.0)
                    {
                        this.m_barPadding = 20;
                    }
                    else if (this.m_logicalBarWidth > 50.0)
                    {
                        this.m_barPadding = 10;
                    }
                    else if (this.m_logicalBarWidth > 10.0)
                    {
                        this.m_barPadding = 2;
                    }
                    else
                    {
                        this.m_barPadding = 0;
                    }
                }
                // Resetting the tooltip bar makes the next hover rebuild its text with the new
                // geometry.
                this.m_tipBarNum = -1;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing && (this.components != null))
                {
                    this.components.Dispose();
                }
                base.Dispose(disposing);
            }

            private void InitializeComponent()
            {
                this.SuspendLayout();
                this.AutoScaleDimensions = new SizeF(6f, 13f);
                this.AutoScaleMode = AutoScaleMode.Font;
                this.Name = "BarGraph";
                this.Size = new Size(0x110, 0xac);
                this.ResumeLayout(false);
            }

            /// <summary>
            /// Left empty on purpose: OnPaint covers the whole client area, and an erase here would
            /// flicker.
            /// </summary>
            protected override void OnPaintBackground(PaintEventArgs e)
            {
            }

            /// <summary>
            /// Paints in layers: the left margin and 20-pixel ticks, the selection band, the right
            /// strip, the bars clipped to the usable area, red arrows showing more content when
            /// scrolled, and the border. Bars are formed by walking the slices in order and closing
            /// a bar each time the index enters the next group.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                try
                {
                    e.Graphics.FillRectangle(SystemBrushes.Window, 0, 0, LEFT_PIXEL_BOUNDRY, base.ClientRectangle.Height);
                    Rectangle clientRectangle = base.ClientRectangle;
                    for (int y = clientRectangle.Bottom; y > clientRectangle.Top; y -= 20)
                    {
                        e.Graphics.DrawLine(SystemPens.WindowText, 0, y, 6, y);
                    }
                    int barCount = (int)System.Math.Ceiling(((double)this.m_Owner.m_virtualBuckets.Count) / ((double)this.m_Owner.m_numberOfBucketsPerBar));
                    int selFirstBar = -1;
                    int selLastBar = -1;
                    if ((this.m_SelectionStartBar != -1) && (this.m_SelectionStopBar != -1))
                    {
                        int selLeft;
                        int selRight;
                        if (this.m_SelectionStartBar <= this.m_SelectionStopBar)
                        {
                            selLeft = (LEFT_PIXEL_BOUNDRY + ((int)(this.m_SelectionStartBar * this.m_logicalBarWidth))) - this.m_Owner.m_zoomPixelOffset;
                            selRight = (((LEFT_PIXEL_BOUNDRY + ((int)((this.m_SelectionStopBar + 1) * this.m_logicalBarWidth))) - 1) - this.m_Owner.m_zoomPixelOffset) - this.m_barPadding;
                            selFirstBar = this.m_SelectionStartBar;
                            selLastBar = this.m_SelectionStopBar;
                        }
                        else
                        {
                            selLeft = (LEFT_PIXEL_BOUNDRY + ((int)(this.m_SelectionStopBar * this.m_logicalBarWidth))) - this.m_Owner.m_zoomPixelOffset;
                            selRight = (((LEFT_PIXEL_BOUNDRY + ((int)((this.m_SelectionStartBar + 1) * this.m_logicalBarWidth))) - 1) - this.m_Owner.m_zoomPixelOffset) - this.m_barPadding;
                            selFirstBar = this.m_SelectionStopBar;
                            selLastBar = this.m_SelectionStartBar;
                        }
                        // The band stops short of the last selected bar's gap. The bars drawn next
                        // paint over its lower part with their own colours.
                        e.Graphics.FillRectangle(SystemBrushes.Highlight, selLeft, 0, selRight - selLeft, clientRectangle.Bottom);
                    }
                    e.Graphics.FillRectangle(SystemBrushes.Window, this.ClientSize.Width - 10, 0, 10, base.ClientRectangle.Height);
                    if ((this.m_Owner != null) && (barCount > 0) && (this.m_Owner.m_settings != null))
                    {
                        RectangleF clipBounds = e.Graphics.ClipBounds;
                        // Bars partly scrolled out of view are drawn in full, so the clip keeps
                        // them out of the margins. The previous clip is restored afterwards.
                        e.Graphics.SetClip(new Rectangle(LEFT_PIXEL_BOUNDRY, 0, (this.ClientSize.Width - LEFT_PIXEL_BOUNDRY) - RIGHT_PIXEL_BOUNDRY, this.ClientSize.Height));
                        BucketData data = new BucketData();
                        uint currentBar = 0;
                        for (int i = 0; i < this.m_Owner.m_virtualBuckets.Count; i++)
                        {
                            uint bucketBar = ((uint)i) / this.m_Owner.m_numberOfBucketsPerBar;
                            if (bucketBar > currentBar)
                            {
                                bool bSelected = (currentBar >= selFirstBar) && (currentBar <= selLastBar);
                                bool rightEdgeOfSelection = currentBar == selLastBar;
                                this.OnPaintSingleBar(e, currentBar, data, bSelected, rightEdgeOfSelection);
                                data.reset();
                                currentBar = bucketBar;
                            }
                            BucketData bucket = this.m_Owner.m_virtualBuckets[i];
                            data.numNotes += bucket.numNotes;
                            data.numErrors += bucket.numErrors;
                            data.numWarnings += bucket.numWarnings;
                            data.finalized = bucket.finalized;
                        }
                        // The last bar is never closed inside the loop, so it is painted here.
                        bool lastBarSelected = (currentBar >= selFirstBar) && (currentBar <= selLastBar);
                        bool lastBarIsSelectionEnd = currentBar == selLastBar;
                        this.OnPaintSingleBar(e, currentBar, data, lastBarSelected, lastBarIsSelectionEnd);
                        e.Graphics.SetClip(clipBounds);
                    }
                    // The red double chevrons show there is more to scroll to: the left one when
                    // the thumb is past the start, and the right one until the thumb reaches its
                    // furthest position, Maximum − LargeChange.
                    if (this.m_Owner.hScrollBar1.Enabled)
                    {
                        if (this.m_Owner.hScrollBar1.Value > this.m_Owner.hScrollBar1.Minimum)
                        {
                            e.Graphics.DrawLine(Pens.Red, 5, base.ClientSize.Height - 5, 2, base.ClientSize.Height - 8);
                            e.Graphics.DrawLine(Pens.Red, 2, base.ClientSize.Height - 8, 5, base.ClientSize.Height - 11);
                            e.Graphics.DrawLine(Pens.Red, 6, base.ClientSize.Height - 5, 3, base.ClientSize.Height - 8);
                            e.Graphics.DrawLine(Pens.Red, 3, base.ClientSize.Height - 8, 6, base.ClientSize.Height - 11);
                            e.Graphics.DrawLine(Pens.Red, 7, base.ClientSize.Height - 5, 4, base.ClientSize.Height - 8);
                            e.Graphics.DrawLine(Pens.Red, 4, base.ClientSize.Height - 8, 7, base.ClientSize.Height - 11);
                        }
                        if (this.m_Owner.hScrollBar1.Value <= (this.m_Owner.hScrollBar1.Maximum - this.m_Owner.hScrollBar1.LargeChange))
                        {
                            e.Graphics.DrawLine(Pens.Red, base.ClientSize.Width - 5, base.ClientSize.Height - 5, base.ClientSize.Width - 2, base.ClientSize.Height - 8);
                            e.Graphics.DrawLine(Pens.Red, base.ClientSize.Width - 2, base.ClientSize.Height - 8, base.ClientSize.Width - 5, base.ClientSize.Height - 11);
                            e.Graphics.DrawLine(Pens.Red, base.ClientSize.Width - 6, base.ClientSize.Height - 5, base.ClientSize.Width - 3, base.ClientSize.Height - 8);
                            e.Graphics.DrawLine(Pens.Red, base.ClientSize.Width - 3, base.ClientSize.Height - 8, base.ClientSize.Width - 6, base.ClientSize.Height - 11);
                            e.Graphics.DrawLine(Pens.Red, base.ClientSize.Width - 7, base.ClientSize.Height - 5, base.ClientSize.Width - 4, base.ClientSize.Height - 8);
                            e.Graphics.DrawLine(Pens.Red, base.ClientSize.Width - 4, base.ClientSize.Height - 8, base.ClientSize.Width - 7, base.ClientSize.Height - 11);
                        }
                    }
                    e.Graphics.DrawRectangle(SystemPens.WindowText, clientRectangle.Left, clientRectangle.Top, clientRectangle.Width - 1, clientRectangle.Height - 1);
                }
                catch (System.Exception)
                {
                }
            }

            /// <summary>
            /// Draws one bar if it overlaps the visible area. Errors are stacked at the bottom,
            /// then warnings, then notes, each at count ÷ messages per pixel with a minimum of 4 px
            /// for any non-zero shown type. Pale colours mark a bar that is still loading or
            /// selected. The space above is filled so the opaque control leaves no old drawing, and
            /// the total of the shown types is printed when the bar is wider than 30 px.
            /// </summary>
            private void OnPaintSingleBar(PaintEventArgs e, uint barNum, BucketData data, bool bSelected, bool RightEdgeOfSelection)
            {
                int barTotal = 0;
                int barLeft = (LEFT_PIXEL_BOUNDRY + ((int)(barNum * this.m_logicalBarWidth))) - this.m_Owner.m_zoomPixelOffset;
                int barRight = ((LEFT_PIXEL_BOUNDRY + ((int)((barNum + 1) * this.m_logicalBarWidth))) - 1) - this.m_Owner.m_zoomPixelOffset;
                if (((barRight >= LEFT_PIXEL_BOUNDRY) && (barLeft <= (base.ClientRectangle.Right - RIGHT_PIXEL_BOUNDRY))))
                {
                    int stackHeight = 0;
                    int width = (barRight - barLeft) - this.m_barPadding;
                    width++;
                    if ((data.numErrors > 0) && this.m_Owner.m_settings.showErrors)
                    {
                        // For example, 90 errors at 2.25 messages per pixel give a 40 px block.
                        int errorsHeight = (int)(data.numErrors / this.m_Owner.m_settings.YAxisMessagesPerPixel);
                        errorsHeight = System.Math.Max(errorsHeight, 4);
                        Color errorsColor = Color.LightPink;
                        if (data.finalized && !bSelected)
                        {
                            errorsColor = Color.Red;
                        }
                        this.OnPaintMy3dBar(e.Graphics, new Rectangle(barLeft, ((base.ClientRectangle.Bottom - stackHeight) - 1) - errorsHeight, width, errorsHeight), errorsColor);
                        stackHeight += errorsHeight;
                        barTotal += data.numErrors;
                    }
                    if ((data.numWarnings > 0) && this.m_Owner.m_settings.showWarnings)
                    {
                        int warningsHeight = (int)(data.numWarnings / this.m_Owner.m_settings.YAxisMessagesPerPixel);
                        warningsHeight = System.Math.Max(warningsHeight, 4);
                        Color warningsColor = Color.LightYellow;
                        if (data.finalized && !bSelected)
                        {
                            warningsColor = Color.DarkGoldenrod;
                        }
                        this.OnPaintMy3dBar(e.Graphics, new Rectangle(barLeft, ((base.ClientRectangle.Bottom - stackHeight) - 1) - warningsHeight, width, warningsHeight), warningsColor);
                        stackHeight += warningsHeight;
                        barTotal += data.numWarnings;
                    }
                    if ((data.numNotes > 0) && this.m_Owner.m_settings.showNotes)
                    {
                        int notesHeight = (int)(data.numNotes / this.m_Owner.m_settings.YAxisMessagesPerPixel);
                        notesHeight = System.Math.Max(notesHeight, 4);
                        Color notesColor = Color.LightGreen;
                        if (data.finalized && !bSelected)
                        {
                            notesColor = Color.Green;
                        }
                        this.OnPaintMy3dBar(e.Graphics, new Rectangle(barLeft, ((base.ClientRectangle.Bottom - stackHeight) - 1) - notesHeight, width, notesHeight), notesColor);
                        stackHeight += notesHeight;
                        barTotal += data.numNotes;
                    }
                    if (stackHeight < base.ClientRectangle.Height)
                    {
                        // The area above the stack is filled with the selection colour or the
                        // window colour, because the control is opaque and older drawing would
                        // otherwise stay visible.
                        e.Graphics.FillRectangle(bSelected ? SystemBrushes.Highlight : SystemBrushes.Window, barLeft, 0, width, base.ClientRectangle.Bottom - stackHeight);
                    }
                    if (this.m_barPadding > 0)
                    {
                        // The gap takes the selection colour except after the last selected bar,
                        // so the selection looks like one continuous band.
                        e.Graphics.FillRectangle((bSelected && !RightEdgeOfSelection) ? SystemBrushes.Highlight : SystemBrushes.Window, barLeft + width, 0, this.m_barPadding, base.ClientRectangle.Height);
                    }
                    if (width > 30)
                    {
                        RectangleF labelRect;
                        Brush brush = null;
                        Pen pen = null;
                        bool labelAtTop = false;
                        // The total goes above the stack when at least 20 px are free and inside
                        // the stack's top when less space is left. When the stack fills the
                        // height, it is drawn at the top with an upward arrow showing the bar goes
                        // past the scale.
                        if (stackHeight < (base.ClientRectangle.Height - 20))
                        {
                            labelRect = new RectangleF((float)barLeft, (float)(((base.ClientRectangle.Bottom - stackHeight) - 3) - 15), (float)width, 15f);
                            brush = data.finalized ? Brushes.Black : Brushes.LightGray;
                            pen = data.finalized ? Pens.Black : Pens.LightGray;
                        }
                        else if (stackHeight < base.ClientRectangle.Height)
                        {
                            labelRect = new RectangleF((float)barLeft, (float)((base.ClientRectangle.Bottom - stackHeight) + 3), (float)width, 15f);
                            brush = data.finalized ? Brushes.White : Brushes.Gray;
                            pen = data.finalized ? Pens.White : Pens.Gray;
                        }
                        else
                        {
                            labelRect = new RectangleF((float)barLeft, (float)(base.ClientRectangle.Top + 3), (float)width, 15f);
                            brush = data.finalized ? Brushes.White : Brushes.Gray;
                            pen = data.finalized ? Pens.White : Pens.Gray;
                            labelAtTop = true;
                        }
                        var format = new StringFormat(StringFormatFlags.NoWrap)
                        {
                            Alignment = StringAlignment.Center
                        };
                        e.Graphics.DrawString(barTotal.ToString(), this.Font, brush, labelRect, format);
                        if (labelAtTop)
                        {
                            float x = (labelRect.Right + labelRect.Left) / 2f;
                            e.Graphics.DrawLine(pen, x, labelRect.Bottom + 2f, x, labelRect.Bottom + 12f);
                            e.Graphics.DrawLine(pen, x, labelRect.Bottom + 2f, x - 3f, labelRect.Bottom + 6f);
                            e.Graphics.DrawLine(pen, x, labelRect.Bottom + 2f, x + 3f, labelRect.Bottom + 6f);
                        }
                    }
                }
            }

            /// <summary>
            /// Rectangles under 8 px in either direction are filled flat. Larger ones get a bevel:
            /// a lighter top-left edge, a dark outer and a darker inner bottom-right edge, then the
            /// face.
            /// </summary>
            private void OnPaintMy3dBar(Graphics graphics, Rectangle rect, Color primaryColor)
            {
                if ((rect.Width < 8) || (rect.Height < 8))
                {
                    using (var brush = new SolidBrush(primaryColor))
                    {
                        graphics.FillRectangle(brush, rect);
                    }
                }
                else
                {
                    using (var highlightPen = new Pen(ControlPaint.Light(primaryColor)))
                    {
                        graphics.DrawLine(highlightPen, rect.Left, rect.Top, rect.Right - 2, rect.Top);
                        graphics.DrawLine(highlightPen, rect.Left, rect.Top, rect.Left, rect.Bottom - 2);
                    }
                    using (var shadowPen = new Pen(ControlPaint.DarkDark(primaryColor)))
                    {
                        graphics.DrawLine(shadowPen, rect.Right, rect.Top, rect.Right, rect.Bottom - 2);
                        graphics.DrawLine(shadowPen, rect.Left, rect.Bottom - 1, rect.Right, rect.Bottom - 1);
                    }
                    using (var innerShadowPen = new Pen(ControlPaint.Dark(primaryColor)))
                    {
                        graphics.DrawLine(innerShadowPen, rect.Right - 2, rect.Top + 1, rect.Right - 2, rect.Bottom - 2);
                        graphics.DrawLine(innerShadowPen, rect.Left + 1, rect.Bottom - 2, rect.Right - 2, rect.Bottom - 2);
                    }
                    using (var faceBrush = new SolidBrush(primaryColor))
                    {
                        graphics.FillRectangle(faceBrush, rect.Left + 1, rect.Top + 1, rect.Width - 3, rect.Height - 2);
                    }
                }
            }
        }

        /// <summary>
        /// Everything that defines one histogram: the time range in ns, the slice and bar lengths
        /// in ms, the vertical scale, the shown types, the time zone, the titles and the log reader
        /// the worker reads.
        /// </summary>
        public class HistogramSettings
        {
            /// <summary>
            /// 60000 ms, one minute per bar by default, which fits the default display unit of
            /// minutes.
            /// </summary>
            public long millisecondsPerBar = 0xea60L;
            public BucketDisplayUnit bucketDisplayUnit = BucketDisplayUnit.Minutes;
            public bool normalizeTimeBoundries = true;
            /// <summary>
            /// 1000 ms slices by default. Bar lengths are always rounded to a multiple of this
            /// value.
            /// </summary>
            public ulong virtualBucketTimeInMs = 0x3e8UL;
            public ulong startTimeRaw;
            public ulong stopTimeRaw;
            /// <summary>
            /// The range that is counted, in ns, lined up with slice boundaries. Bar and label
            /// times are computed from startTimeBar.
            /// </summary>
            public ulong startTimeBar;
            public ulong stopTimeBar;
            public ILogReader logReader;
            public string logTitle;
            public int offsetFromUTC;
            /// <summary>
            /// When true, the scale is refitted after every batch, resize, regroup and type toggle.
            /// </summary>
            public bool YAxisAutoScale;
            public double YAxisMessagesPerPixel = 3.6101083032490973;
            public bool showWarnings = true;
            public bool showErrors = true;
            public bool showNotes = true;
            public string windowTitle = string.Empty;

            /// <summary>
            /// Builds a new settings object from the fields listed below. The log reader field
            /// refers to the same reader object, so the clone does not own a separate reader.
            /// </summary>
            public HistogramSettings Clone()
            {
                return new HistogramSettings
                {
                    millisecondsPerBar = this.millisecondsPerBar,
                    bucketDisplayUnit = this.bucketDisplayUnit,
                    startTimeRaw = this.startTimeRaw,
                    stopTimeRaw = this.stopTimeRaw,
                    startTimeBar = this.startTimeBar,
                    stopTimeBar = this.stopTimeBar,
                    logTitle = this.logTitle,
                    logReader = this.logReader,
                    offsetFromUTC = this.offsetFromUTC,
                    YAxisAutoScale = this.YAxisAutoScale,
                    YAxisMessagesPerPixel = this.YAxisMessagesPerPixel,
                    normalizeTimeBoundries = this.normalizeTimeBoundries,
                    showWarnings = this.showWarnings,
                    showErrors = this.showErrors,
                    showNotes = this.showNotes,
                    windowTitle = this.windowTitle
                };
            }

            /// <summary>
            /// Chooses both the measured label width and how many characters trim_time_to keeps.
            /// </summary>
            public enum BucketDisplayUnit
            {
                Milliseconds,
                Seconds,
                Minutes,
                Hours
            }
        }

        /// <summary>
        /// Values for one worker run. The UI thread sets them before each start, and the worker
        /// copies logReader and schemaNum at its beginning.
        /// </summary>
        private class WorkerThreadParams
        {
            public ILogReader logReader;
            public int schemaNum;
            public ulong normalizedStartTime;
            /// <summary>
            /// One control object serves every run. Cancelling sets its flag, and each start clears
            /// it again.
            /// </summary>
            public ReaderControl readerControl = new ReaderControl();
            public ulong millisecondsPerVirtualBucket = 0x3e8UL;
        }

        /// <summary>
        /// Counts of one slice, or of one bar when used to add slices together. finalized means the
        /// worker has closed the slice, and it controls the loading text and the colours.
        /// </summary>
        private class BucketData
        {
            public int numWarnings;
            public int numErrors;
            public int numNotes;
            public bool finalized;

            /// <summary>
            /// Used both when clearing the slices for a new run and when adding up bars, so
            /// finished is cleared together with the counts.
            /// </summary>
            public void reset()
            {
                this.numWarnings = 0;
                this.numErrors = 0;
                this.numNotes = 0;
                this.finalized = false;
            }
        }

        /// <summary>
        /// A slice tagged with its run number and index, which is the unit the worker sends in a
        /// batch.
        /// </summary>
        private class NumberedBucketData
        {
            public int schemaNum;
            public int bucketNum;
            public BucketData data;
        }

        /// <summary>
        /// Signatures of the three private events the worker raises through BeginInvoke.
        /// </summary>
        private delegate void HistDisplayStringHandler(object sender, string message, MessageBoxIcon icon, MessageBoxButtons buttons);

        private delegate void HistLoadingFinishedHandler(object sender, int schemaNum);

        private delegate void HistUpdateCounts2Handler(object sender, List<NumberedBucketData> dataList);
    }
}
