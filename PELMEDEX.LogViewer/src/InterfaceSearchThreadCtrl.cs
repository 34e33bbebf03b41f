/*
 * Runs log searches on one long-lived background thread while the calling thread waits, and shows
 * a cancellable progress dialog if a search lasts more than four seconds. Each do_* method stores
 * its arguments in shared fields, clears the completion event, sets m_DoSearch and blocks.
 * LogSearchingThread wakes, picks the kind of search from which fields are set (a timestamp list,
 * a colour, or neither), writes m_searchResult or m_searchException, and sets m_SearchComplete.
 * The caller then clears the shared fields and rethrows any captured exception, so worker errors
 * surface on the calling thread. Calls must not overlap, since every search shares these fields
 * and events.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace PELMEDEX.LogViewer
{
    /// <summary>This class implements a separate thread to do searches for matching log messages.</summary>
    internal class InterfaceSearchThreadCtrl : System.IDisposable
    {
        /// <summary>
        /// Modal progress dialog for a long search: it reads progress from the shared
        /// ReaderControl, can request cancellation through it, and closes itself once polling sees
        /// the completion event set.
        /// </summary>
        private class DlgImpl : Form
        {
            // required designer variable
            private System.Windows.Forms.Label labelSearchLabel;
            private System.Windows.Forms.ProgressBar progressBar;
            private System.Windows.Forms.Timer m_Timer;
            private Button cancelButton;
            /// <summary>
            /// The same event the worker sets when it is done; the dialog polls it rather than
            /// waiting on it, so the UI thread is not blocked.
            /// </summary>
            private ManualResetEvent m_SearchComplete;
            private ReaderControl m_readerControl;
            /// <summary>
            /// Position in the file, as a percentage, when the dialog opened; progress is shown as
            /// the distance moved from here, in either direction.
            /// </summary>
            private uint m_originalPercent;
            /// <summary>
            /// Passed to timestamp_in_file to build the label text.
            /// </summary>
            private int m_logMinutesOffset;
            private System.ComponentModel.Container components = null;

            public DlgImpl(ManualResetEvent searchCompleteEvent, ReaderControl readerControl, int logMinutesOffset)
            {
                this.InitializeComponent();

                this.m_SearchComplete = searchCompleteEvent;
                this.m_readerControl = readerControl;
                this.m_originalPercent = this.m_readerControl.percentage_in_file();
                this.m_logMinutesOffset = logMinutesOffset;

                this.labelSearchLabel.Text = "Searching...";

                cancelButton.Click += new EventHandler(this.buttonCancel_Click);
                // The polling timer is created only once the window handle exists, so no tick
                // tries to close a window that has no handle.
                this.HandleCreated += new EventHandler(this.DlgImpl_HandleCreated);
            }

            private void DlgImpl_HandleCreated(object sender, EventArgs e)
            {
                this.m_Timer = new System.Windows.Forms.Timer();
                this.m_Timer.Tick += new EventHandler(this.Timer_Tick);
                // Poll every 300 ms.
                this.m_Timer.Interval = 300;
                this.m_Timer.Enabled = true;
                
                this.CenterToParent();
            }

            private void Timer_Tick(object sender, EventArgs e)
            {
                try
                {
                    // A zero timeout makes this a non-blocking check. Once the worker is done, the
                    // timer stops and the dialog closes with OK, which returns control to
                    // ShowDialog in the do_* method.
                    if (this.m_SearchComplete.WaitOne(0, true))
                    {
                        this.m_Timer.Enabled = false;
                        this.DialogResult = DialogResult.OK;
                        this.Close();
                        return;
                    }

                    uint newpercent = this.m_readerControl.percentage_in_file();
                    // No movement yet: show an empty bar on the plain 0 to 100 range.
                    if (newpercent == this.m_originalPercent)
                    {
                        if (this.progressBar.Minimum != 0)
                            this.progressBar.Minimum = 0;
                        if (this.progressBar.Maximum != 100)
                            this.progressBar.Maximum = 100;
                        if (this.progressBar.Value != 0)
                            this.progressBar.Value = 0;
                    }
                    else if (newpercent > this.m_originalPercent)
                    {
                        // Forward progress: the bar spans from the start percentage to 100.
                        // Example: start 40, now 70 gives Minimum 40 and Value 70, so the bar is
                        // half full.
                        if (this.progressBar.Minimum != (int)this.m_originalPercent)
                            this.progressBar.Minimum = (int)(this.m_originalPercent);
                        if (this.progressBar.Maximum != 100)
                            this.progressBar.Maximum = 100;
                        if (this.progressBar.Value != (int)newpercent)
                            this.progressBar.Value = (int)(newpercent);
                    }
                    else
                    {
                        // Backward progress: the bar spans from 0 to the start percentage and
                        // shows the distance travelled. Example: start 40, now 10 gives Maximum 40
                        // and Value 30.
                        if (this.progressBar.Minimum != 0)
                            this.progressBar.Minimum = 0;
                        if (this.progressBar.Maximum != this.m_originalPercent)
                            this.progressBar.Maximum = (int)(this.m_originalPercent);
                        int v = (int)(this.m_originalPercent - newpercent);
                        if (this.progressBar.Value != v)
                            this.progressBar.Value = v;
                    }

                    // Any failure while reading progress is swallowed below, and the next tick
                    // tries again.
                    this.labelSearchLabel.Text = "Searching... " + this.m_readerControl.timestamp_in_file(this.m_logMinutesOffset);
                }
                catch (System.Exception)
                {
                }
            }

            /// <summary>
            /// Cancel only asks the reader to stop and disables the button. DialogResult None keeps
            /// the dialog open until the worker signals completion, so the caller still waits for
            /// the worker to finish.
            /// </summary>
            private void buttonCancel_Click(object sender, EventArgs e)
            {
                this.m_readerControl.cancel_operation();
                cancelButton.Enabled = false;
                this.DialogResult = DialogResult.None;
            }

            /// <summary>Clean up any resources being used.</summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }

                base.Dispose(disposing);
            }

            #region Windows Form Designer generated code
            /// <summary>Required method for Designer support - do not modify the contents of this method with the code editor.</summary>
            private void InitializeComponent()
            {
                this.labelSearchLabel = new System.Windows.Forms.Label();
                this.cancelButton = new System.Windows.Forms.Button();
                this.progressBar = new System.Windows.Forms.ProgressBar();
                this.SuspendLayout();
                // 
                // labelSearchLabel
                // 
                this.labelSearchLabel.Location = new System.Drawing.Point(8, 16);
                this.labelSearchLabel.Name = "label1";
                this.labelSearchLabel.Size = new System.Drawing.Size(278, 23);
                this.labelSearchLabel.TabIndex = 0;
                this.labelSearchLabel.Text = "Loading...";
                // 
                // progressBar
                // 
                this.progressBar.Location = new System.Drawing.Point(10, 45);
                this.progressBar.Name = "progressBar";
                this.progressBar.Size = new System.Drawing.Size(278, 16);
                this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
                // 
                // cancelButton
                // 
                this.cancelButton.Location = new System.Drawing.Point(109, 67);
                this.cancelButton.Name = "cancelButton";
                this.cancelButton.Size = new System.Drawing.Size(80, 29);
                this.cancelButton.TabIndex = 10;
                this.cancelButton.Text = "&Cancel";
                this.cancelButton.Visible = true;
                // 
                // DlgImpl
                // 
                this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
                this.ClientSize = new System.Drawing.Size(298, 104);
                this.CancelButton = this.cancelButton;
                this.Controls.Add(this.labelSearchLabel);
                this.Controls.Add(this.progressBar);
                this.Controls.Add(this.cancelButton);
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.ControlBox = false;
                this.Name = "DlgImpl";
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                this.Text = "Searching...";
                this.ResumeLayout(false);

            }
            #endregion
        }

        /// <summary>
        /// Provides the parent for the progress dialog, the time zone offset for its label, and the
        /// colouring settings the colour search reads.
        /// </summary>
        internal LogWindow m_ownerWindow;
        private Thread m_SearchThread;

        /// <summary>
        /// Set by a do_* method to wake the worker; the worker resets it as soon as it wakes.
        /// </summary>
        internal ManualResetEvent m_DoSearch = new ManualResetEvent(false);
        /// <summary>
        /// Set by the worker after each search, whether it succeeded or failed; the caller resets
        /// it before each request.
        /// </summary>
        internal ManualResetEvent m_SearchComplete = new ManualResetEvent(false);
        /// <summary>
        /// Set by Dispose to end the worker loop.
        /// </summary>
        internal ManualResetEvent m_ExitThread = new ManualResetEvent(false);

        /// <summary>
        /// Shared by the worker, the reader calls and the progress dialog; it carries the cancel
        /// request and the file position the dialog shows.
        /// </summary>
        internal ReaderControl m_readerControl;

        /// <summary>
        /// Filter-evaluation context, used only by the filter-based colour search.
        /// </summary>
        private LogReaderContext m_readerContext;
        private BinLogBookmark m_searchStart;
        private FilteredReader.EScanDirection m_searchDirection;
        private FilteredReader m_searchReader;
        private LogMessage m_searchMessage;
        /// <summary>
        /// Written by the worker and read by the caller after m_SearchComplete is set.
        /// </summary>
        private Boolean m_searchResult;
        /// <summary>
        /// Any exception thrown in the worker, including the one raised on cancel, is stored here
        /// and rethrown by the caller.
        /// </summary>
        private System.Exception m_searchException;
        /// <summary>
        /// When non-null, selects the colour search and holds the colour key to find.
        /// </summary>
        private string m_searchColor;
        private ColumnDef m_searchColorCol;
        /// <summary>
        /// When true, a bookmark search that lands exactly on its start moves one message further.
        /// </summary>
        private bool m_searchNotCurrent = true;
        /// <summary>
        /// When non-null, selects the exact timestamp search, which takes priority over the other
        /// kinds.
        /// </summary>
        private List<MessageTimestamp> m_searchTimes;

        /// <summary>Constructor</summary>
        public InterfaceSearchThreadCtrl(LogWindow ownerWindow)
        {
            m_readerControl = new ReaderControl();

            m_ownerWindow = ownerWindow;
            // The owner's MdiParent must be an MDIMainForm; with any other parent the as-cast
            // yields null and reading LogContext throws.
            m_readerContext = (m_ownerWindow.MdiParent as MDIMainForm).LogContext;
            // One worker thread per instance; its loop ends only when it sees m_ExitThread.
            m_SearchThread = new Thread(new ThreadStart(LogSearchingThread));
            m_SearchThread.Start();
            // Gives up the rest of this time slice so the new thread gets a chance to start
            // running.
            Thread.Sleep(0);
        }

        /// <summary>
        /// Wraps a plain reader in a new FilteredReader that has only its source set, then runs the
        /// same search.
        /// </summary>
        public bool do_search(ILogReader logReader, BinLogBookmark bkmrkStart, LogMessage msgTarget, bool dontMatchCurrentMessage, FilteredReader.EScanDirection eDirection)
        {
            FilteredReader fr = new FilteredReader();
            fr.source = logReader;
            return this.do_search(fr, bkmrkStart, msgTarget, dontMatchCurrentMessage, eDirection);
        }

        /// <summary>
        /// All fields are written before m_DoSearch is set, and the worker reads them only after
        /// waking, so it sees this request's values.
        /// </summary>
        public bool do_search(FilteredReader logReader, BinLogBookmark bkmrkStart, LogMessage msgTarget, bool dontMatchCurrentMessage, FilteredReader.EScanDirection eDirection)
        {
            m_searchResult = false;
            // Reset before signalling; otherwise a completion left over from the previous search
            // would end the wait at once.
            m_SearchComplete.Reset();
            // Clears a cancel left over from a previous search so it does not stop this one.
            m_readerControl.reset_cancel_operation();

            // The start is cloned so the worker works on its own copy; null means start from the
            // first or last message, depending on the direction.
            m_searchStart = bkmrkStart == null ? null : bkmrkStart.clone();
            m_searchDirection = eDirection;
            m_searchReader = logReader;
            m_searchMessage = msgTarget;
            m_searchNotCurrent = dontMatchCurrentMessage;
            m_searchException = null;
            m_searchColor = null;
            m_searchColorCol = null;
            // m_searchTimes and m_searchColor must be null here, or the worker would run one of
            // the other kinds of search.
            m_searchTimes = null;

            m_DoSearch.Set();

            // Waits up to 4 seconds without any UI; only a longer search shows the progress
            // dialog, and ShowDialog blocks here until the worker is done.
            if(!m_SearchComplete.WaitOne(4000, false))
            {
                DlgImpl dlg = new DlgImpl(this.m_SearchComplete, this.m_readerControl, this.m_ownerWindow.LogTimeZoneOffset);
                dlg.ShowDialog(this.m_ownerWindow);
            }

            // Drops the references to the caller's reader and message once the search has ended.
            m_searchReader = null;
            m_searchStart = null;
            m_searchMessage = null;
            m_searchColor = null;
            m_searchColorCol = null;
            m_searchTimes = null;

            // Rethrows the worker's exception on this thread; a cancelled search arrives as
            // ArgumentOutOfRangeException.
            if(m_searchException != null)
                throw m_searchException;

            return m_searchResult;
        }

        public bool do_color_search(ILogReader logReader, BinLogBookmark bkmrkStart, string currentColor, ColumnDef colDef, LogMessage msgTarget, FilteredReader.EScanDirection eDirection)
        {
            FilteredReader fr = new FilteredReader();
            fr.source = logReader;
            return this.do_color_search(fr, bkmrkStart, currentColor, colDef, msgTarget, eDirection);
        }

        /// <summary>
        /// Colour search: steps from the start bookmark until a message's colour key equals
        /// currentColor, and the start message itself is never tested. bkmrkStart is cloned with no
        /// null check, so it must not be null.
        /// </summary>
        public bool do_color_search(FilteredReader logReader, BinLogBookmark bkmrkStart, string currentColor, ColumnDef colDef, LogMessage msgTarget, FilteredReader.EScanDirection eDirection)
        {
            m_searchResult = false;
            m_SearchComplete.Reset();
            m_readerControl.reset_cancel_operation();

            m_searchStart = bkmrkStart.clone();
            m_searchDirection = eDirection;
            m_searchNotCurrent = true;
            m_searchReader = logReader;
            m_searchMessage = msgTarget;
            m_searchException = null;
            m_searchColor = currentColor;
            m_searchColorCol = colDef;
            m_searchTimes = null;

            m_DoSearch.Set();

            // Same 4 second quiet wait, then the progress dialog, as in do_search.
            if(!m_SearchComplete.WaitOne(4000, false))
            {
                DlgImpl dlg = new DlgImpl(this.m_SearchComplete, this.m_readerControl, this.m_ownerWindow.LogTimeZoneOffset);
                dlg.ShowDialog(this.m_ownerWindow);
            }

            m_searchReader = null;
            m_searchStart = null;
            m_searchColor = null;
            m_searchColorCol = null;
            m_searchMessage = null;
            m_searchTimes = null;

            // Worker failures, including cancellation, are rethrown here on the calling thread.
            if(m_searchException != null)
                throw m_searchException;

            return m_searchResult;
        }

        public bool do_exact_timestamp_search(ILogReader logReader, List<MessageTimestamp> possibleTimestamps, LogMessage msgTarget)
        {
            FilteredReader fr = new FilteredReader();
            fr.source = logReader;
            return this.do_exact_timestamp_search(fr, possibleTimestamps, msgTarget);
        }

        /// <summary>
        /// Tries the timestamps in list order and stops at the first one that leads to a message
        /// with exactly that timestamp; msgTarget then holds that message. An empty list returns
        /// false.
        /// </summary>
        public bool do_exact_timestamp_search(FilteredReader logReader, List<MessageTimestamp> possibleTimestamps, LogMessage msgTarget)
        {
            m_searchResult = false;
            m_SearchComplete.Reset();
            m_readerControl.reset_cancel_operation();

            // Only m_searchTimes, the reader and the message matter to the worker for this kind of
            // search; the other fields are set to neutral values.
            m_searchStart = null;
            m_searchDirection = FilteredReader.EScanDirection.eFilterReaderForward;
            m_searchNotCurrent = true;
            m_searchReader = logReader;
            m_searchMessage = msgTarget;
            m_searchException = null;
            m_searchColor = null;
            m_searchColorCol = null;
            m_searchTimes = possibleTimestamps;

            m_DoSearch.Set();

            // Same 4 second quiet wait, then the progress dialog.
            if (!m_SearchComplete.WaitOne(4000, false))
            {
                DlgImpl dlg = new DlgImpl(this.m_SearchComplete, this.m_readerControl, this.m_ownerWindow.LogTimeZoneOffset);
                dlg.ShowDialog(this.m_ownerWindow);
            }

            m_searchReader = null;
            m_searchStart = null;
            m_searchColor = null;
            m_searchColorCol = null;
            m_searchMessage = null;
            m_searchTimes = null;

            if (m_searchException != null)
                throw m_searchException;

            return m_searchResult;
        }

        /// <summary>Dispose method to stop the thread created in the constructor.  Do not call twice</summary>
        public void Dispose()
        {
            // Asks any running search to stop before the exit is requested; the worker checks
            // m_ExitThread only between searches.
            if (m_readerControl != null)
                m_readerControl.cancel_operation();

            // The thread is not joined; it leaves its loop at its next wait.
            m_ExitThread.Set();
            m_SearchThread = null;
        }

        /// <summary>The thread routine which does the accesses to the godel file.</summary>
        private void LogSearchingThread()
        {
            //This string will show in a debugger during multi-treaded debugging
            Thread.CurrentThread.Name = "LogSearchingThread";

            while(true)
            {
                try
                {
                    // WaitAny returns the lowest index among the signalled handles, so a pending
                    // search request is served before an exit request set at the same time; index
                    // 1 means exit.
                    int action = WaitHandle.WaitAny(new WaitHandle[] { m_DoSearch, m_ExitThread });

                    if (action != 0)
                        break;

                    //Do Search
                    m_DoSearch.Reset();
                    m_searchResult = false;

                    // The kind of search is chosen by which fields are set: the timestamp list
                    // first, then a bookmark search when no colour is set, and otherwise a colour
                    // search.
                    if (m_searchTimes != null)
                    {
                        foreach( MessageTimestamp ts in m_searchTimes )
                        {
                            bool result = this.m_searchReader.seek_timestamp( ts, this.m_searchMessage, this.m_readerControl );
                            // A successful seek_timestamp is not enough; the message found must
                            // carry exactly this timestamp, or the next candidate is tried.
                            if( result == true && this.m_searchMessage.timestamp().is_equal_to( ts ) )
                            {
                                this.m_searchResult = true;
                                break;
                            }

                            // Cancellation is reported as an exception, so it leaves through the
                            // catch below and sets m_searchException.
                            if (m_readerControl.is_cancel_operation_set())
                                throw new System.ArgumentOutOfRangeException();
                        }
                    }
                    else if (m_searchColor == null)
                    {
                        if (m_searchStart != null)
                        {
                            Boolean result = m_searchReader.search_bookmark(m_searchStart, m_searchMessage,
                                                                            m_searchDirection, m_readerControl);

                            if (result == true)
                            {
                                // If the search landed exactly on its start and the caller
                                // excluded the current message, take one more step in the search
                                // direction, and succeed only if that step found a message.
                                if (m_searchNotCurrent == true && m_searchMessage.bookmark().equals(m_searchStart) == true)
                                {
                                    if (m_searchDirection == FilteredReader.EScanDirection.eFilterReaderForward)
                                        result = m_searchReader.next(m_searchMessage, m_readerControl);
                                    else
                                        result = m_searchReader.prev(m_searchMessage, m_readerControl);

                                    if (result == true)
                                        m_searchResult = true;
                                }
                                else
                                    m_searchResult = true;
                            }
                        }
                        else
                        {
                            Boolean result;
                            // With no start bookmark, a forward search returns the first message
                            // and a backward search the last.
                            if (m_searchDirection == FilteredReader.EScanDirection.eFilterReaderForward)
                                result = m_searchReader.seek_first(m_searchMessage, m_readerControl);
                            else
                                result = m_searchReader.seek_last(m_searchMessage, m_readerControl);

                            if (result == true)
                                m_searchResult = true;
                        }
                    }
                    else
                    {
                        // Column Color Find
                        bool result;

                        // Seek to the provided starting point
                        result = this.m_searchReader.seek_bookmark(this.m_searchStart, this.m_searchMessage,
                                                                    this.m_readerControl);

                        // The colour key is built the same way as in the owner window.
                        // COLUMN_COLOR_ON_REGEX_INDEX means regex colouring and COLUMN_COLOR_ON_FILTER_INDX means
                        // named-filter colouring; any other value means the text of one column.
                        string msgColor;

                        // Loop through messages until we find a match
                        do
                        {
                            // Check for cancel
                            if (m_readerControl.is_cancel_operation_set())
                                throw new System.ArgumentOutOfRangeException();

                            // Position next or prev
                            if (this.m_searchDirection == FilteredReader.EScanDirection.eFilterReaderForward)
                                result = this.m_searchReader.next(this.m_searchMessage, this.m_readerControl);
                            else
                                result = this.m_searchReader.prev(this.m_searchMessage, this.m_readerControl);

                            // Running out of messages ends the loop with result false, which
                            // leaves m_searchResult false.
                            if (!result)
                                break;

                            // Reset for each message so that a key never carries over from the
                            // previous one.
                            msgColor = string.Empty;

                            // Check color
                            if (m_ownerWindow.m_colToColor == LogWindow.COLUMN_COLOR_ON_REGEX_INDEX)
                            {
                                // The message column is used to render the message text, which the
                                // regex rules are matched against.
                                string strToColor = m_ownerWindow.RenderLogColumnTextForColoring(new ColumnDef((uint)ColumnManagement.EColType.eColType_Message, "Message", "Message", string.Empty, 100, HorizontalAlignment.Left, true), m_searchMessage);

                                // The first regex that matches wins. The key is the rule index,
                                // '@', and then the text of the match's first group; for example,
                                // rule 2 with group 1 "ERR" gives "2@ERR". If no rule matches, the
                                // key stays empty.
                                for (int i = 0; i < m_ownerWindow.m_ColoringRegexs.Count; i++)
                                {
                                    Regex re = m_ownerWindow.m_ColoringRegexs[i] as Regex;
                                    Match match = re.Match(strToColor);

                                    if (match.Success)
                                    {
                                        msgColor = string.Format("{0}@{1}", i.ToString(), match.Result("$1"));
                                        break;
                                    }
                                }
                            }
                            else if( m_ownerWindow.m_colToColor == LogWindow.COLUMN_COLOR_ON_FILTER_INDX )
                            {
                                // Every matching filter appends its name, in list order. Example:
                                // if filters named "A" and "B" both match, the key is "AB"; if
                                // none match, it is the empty string.
                                foreach ( NamedLogFilter item in m_ownerWindow.m_ColoringFilters)
                                {
                                    ILogFilter filter = item.filter;

                                    if (filter != null && filter.does_match(this.m_readerContext, this.m_searchMessage)) 
                                    {
                                        msgColor += item.name();
                                    }
                                }
                            }
                            else
                                msgColor = m_ownerWindow.RenderLogColumnTextForColoring(m_searchColorCol, m_searchMessage);
                        } while (msgColor != m_searchColor);

                        // result is true here only when the loop ended because the colour key
                        // matched.
                        if (result)
                            m_searchResult = true;
                    }
                } 
                catch (Exception e)
                {
                    // Stored for the caller to rethrow; the result is forced to false.
                    m_searchException = e;
                    m_searchResult = false;
                }

                // Set after every search, including failed ones, so the waiting caller is
                // released.
                m_SearchComplete.Set();
            } // while
        }
    }
}
