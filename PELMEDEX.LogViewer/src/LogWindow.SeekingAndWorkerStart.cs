/*
 * Moves a log window's view. It searches forward or backward for the next message with the same
 * coloring value as the focused one, or for messages matching a labeled part of the current
 * filter. It also syncs other windows and processes to the focused time, and seeks to the start,
 * the end, a time or a bookmark. Most seeks follow one order: increment m_uCurrentNumberingSchema,
 * cancel the worker's read, clear m_LoadedEntries, set m_InterfaceReadThreadTask and
 * m_InterfaceReadThreadTime, then signal m_workerThreadWakeUp so the background reader refills the
 * cache. On handle creation the window reads its configuration, finds the log's time extent,
 * topics, attributes and columns, and sets the initial filter. It then builds the reader chain and
 * starts the worker thread.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using System.Net;
using System.Security.Cryptography;
using System.Windows.Forms.VisualStyles;

namespace PELMEDEX.LogViewer
{
	public partial class LogWindow : System.Windows.Forms.Form
	{
        /// <summary>
        /// Finds the next message, in the given direction, whose coloring value equals the focused
        /// message's. The focus must be a binary-log user message. The value depends on the mode:
        /// in regex mode it is the index of the first matching regex plus its first capture group;
        /// in filter mode it is the names of all matching coloring filters joined together;
        /// otherwise it is the rendered text of the coloring column. The loaded cache is scanned
        /// first, and the disk search runs only if the cache cannot settle the answer.
        /// </summary>
        private void searchCommonOnColorFilterToolStripMenuItem_Click(FilteredReader.EScanDirection direction)
        {
            try
            {
                // A value of -1 means no column is chosen for coloring, so there is no value to
                // compare and the search beeps and stops.
                if (m_colToColor == -1)
                {
                    System.Media.SystemSounds.Beep.Play();
                    return;
                }

                if (m_focusedMessage == null)
                {
                    // there is no starting point
                    System.Media.SystemSounds.Beep.Play();
                    return;
                }

                LogMessage startPoint = m_focusedMessage;
                // Only binary-log user messages can start this search; any other message type
                // beeps.
                if (startPoint.msg_type() != EMsgType.eMsgType_BinLogUserMsg)
                {
                    System.Media.SystemSounds.Beep.Play();
                    return;
                }

                // colDef stays null in regex and filter modes and is passed as null to
                // do_color_search in those modes.
                ColumnDef colDef = null;
                string strWhatToLookFor = string.Empty;

                if (m_colToColor == COLUMN_COLOR_ON_REGEX_INDEX)
                {
                    // Regex mode always renders the Message column, whatever columns are shown, so
                    // a ColumnDef for it is built on the spot.
                    string strMsgPayload = RenderLogColumnTextForColoring(new ColumnDef((uint)ColumnManagement.EColType.eColType_Message, "Message", "Message", string.Empty, 100, HorizontalAlignment.Left, true), startPoint);
                    for (int k = 0; k < m_ColoringRegexs.Count; k++)
                    {
                        Regex regex = m_ColoringRegexs[k];
                        Match regexmatch = regex.Match(strMsgPayload);
                        if (regexmatch.Success)
                        {
                            // The key joins the regex index and capture group 1. For example,
                            // regex 2 capturing "42" gives "2@42", and the same capture from regex
                            // 0 gives "0@42", so the two do not match. If no regex matches, the
                            // key stays empty, and the search looks for the next message where no
                            // regex matches either.
                            strWhatToLookFor = string.Format("{0}@{1}", k.ToString(), regexmatch.Result("$1"));
                            break;
                        }
                    }
                }
                else if (m_colToColor == COLUMN_COLOR_ON_FILTER_INDX)
                {
                    LogReaderContext ctx = (MdiParent as MDIMainForm).LogContext;

                    foreach (NamedLogFilter pt in m_ColoringFilters)
                    {
                        ILogFilter filter = pt.filter;
                        if ((filter != null) && filter.does_match(ctx, startPoint))
                        {
                            // Names are appended in m_ColoringFilters order with no separator, so
                            // the key stands for the whole set of matching filters. A message that
                            // matches none gives an empty key.
                            strWhatToLookFor += pt.name();
                        }
                    }
                }
                else
                {
                    // Any other m_colToColor value is an index into the window's column
                    // definitions, and that column's rendered text is the key.
                    colDef = (ColumnDef)m_colInfo.col_definitions()[m_colToColor];
                    strWhatToLookFor = RenderLogColumnTextForColoring(colDef, startPoint);
                }


                // The cached scan is possible only when the focused message is in the cache;
                // otherwise control goes straight to the disk search below.
                if (m_LoadedEntries.ContainsKey(m_focusedMessage))
                {
                    MessageCache.CacheEnumerator it = m_LoadedEntries.GetEnumeratorAt(m_focusedMessage, direction);
                    // The enumerator is advanced twice before its first candidate is read, so the
                    // entry it starts at is skipped. If it cannot advance twice, the cached scan
                    // is skipped and only the end-of-data check below applies.
                    if (it != null && it.MoveNext() && it.MoveNext())
                    {
                        do
                        {
                            LogMessage candidate = it.Current;
                            string strCandidateValue = string.Empty;

                            // Each candidate's key is built exactly as the start key was built
                            // above; the two blocks must be changed together or equal values will
                            // stop comparing equal.
                            if (m_colToColor == COLUMN_COLOR_ON_REGEX_INDEX)
                            {
                                string strMsgPayload = RenderLogColumnTextForColoring(new ColumnDef((uint)ColumnManagement.EColType.eColType_Message, "Message", "Message", string.Empty, 100, HorizontalAlignment.Left, true), candidate);
                                for (int k = 0; k < m_ColoringRegexs.Count; k++)
                                {
                                    Regex regex = m_ColoringRegexs[k];
                                    Match regexmatch = regex.Match(strMsgPayload);
                                    if (regexmatch.Success)
                                    {
                                        strCandidateValue = string.Format("{0}@{1}", k.ToString(), regexmatch.Result("$1"));
                                        break;
                                    }
                                }
                            }
                            else if (m_colToColor == COLUMN_COLOR_ON_FILTER_INDX)
                            {
                                LogReaderContext ctx = (MdiParent as MDIMainForm).LogContext;

                                foreach (NamedLogFilter pt in m_ColoringFilters)
                                {
                                    ILogFilter filter = pt.filter;
                                    if ((filter != null) && filter.does_match(ctx, candidate))
                                    {
                                        strCandidateValue += pt.name();
                                    }
                                }
                            }
                            else
                            {
                                strCandidateValue = RenderLogColumnTextForColoring(colDef, candidate);
                            }

                            // Plain string equality. In filter mode the same filters must match;
                            // in column mode the rendered text must be identical.
                            if (strCandidateValue == strWhatToLookFor)
                            {
                                // On a match within the cache, focus and anchor move to the
                                // candidate and the selection is replaced by that single message.
                                m_focusedMessage = candidate;
                                m_anchoredItem = m_focusedMessage;
                                InternalFocusedItemChanged();
                                InternalClearSelectedItemsWithInvalidate();

                                // A visible item only needs repainting. Otherwise the selection is
                                // made without invalidation and EnsureItemVisible scrolls the
                                // list, which repaints anyway.
                                if (IsItemVisible(m_focusedMessage))
                                {
                                    InternalSelectItem(m_focusedMessage, InvalidateFlags.FLAG_INVALIDATE);
                                }
                                else
                                {
                                    InternalSelectItem(m_focusedMessage, InvalidateFlags.FLAG_NO_INVALIDATE);
                                    EnsureItemVisible(m_focusedMessage);
                                }

                                InternalSelectedItemsChanged();
                                return;
                            }
                        }
                        while (it.MoveNext());
                    }

                    // If the cache already reaches the end of data (forward) or the beginning
                    // (backward), nothing lies beyond it, so the search ends here without touching
                    // the disk.
                    if ((direction == FilteredReader.EScanDirection.FORWARD && m_LoadedEntries.IsLoadedEOD) ||
                        (direction == FilteredReader.EScanDirection.BACKWARD && m_LoadedEntries.IsLoadedBOD))
                    {
                        SetStatusBarLabel("Match not found");
                        System.Media.SystemSounds.Beep.Play();
                        return;
                    }
                }

                // Filled by do_color_search with the found message on success; it becomes the only
                // entry of the rebuilt cache.
                LogMessage pNewTopTrue = new LogMessage();
                try
                {
                    // A forward search starts from the cache's last bookmark and a backward one
                    // from its first, so the disk scan carries on from where the cached scan
                    // stopped.
                    var pBmBegin = (direction == FilteredReader.EScanDirection.FORWARD) ? (m_LoadedEntries.bookmark_back()) : (m_LoadedEntries.bookmark_front());

                    if (m_interfaceSearchThreadCtrl.do_color_search(m_interfaceLogCursor, pBmBegin,
                        /*search value*/strWhatToLookFor, /*column info*/colDef,
                        pNewTopTrue, direction) == false)
                    {
                        SetStatusBarLabel("Match not found");
                        System.Media.SystemSounds.Beep.Play();
                        return;
                    }
                    else
                    {
                        // The schema is incremented and the worker cancelled before the cache is
                        // cleared, so the window's view is reset around the found message.
                        m_uCurrentNumberingSchema++;
                        m_workerThreadReaderControl.cancel_operation();

                        m_firstVisibleMsg = pNewTopTrue;
                        // The cache is rebuilt with only the found message. It becomes the first
                        // visible, focused, anchored and sole selected item, with no loading rows
                        // shown, until the worker fills in around it.
                        m_LoadedEntries.Clear();
                        // Item data is attached before the message is added to the cache.
                        pNewTopTrue.item_data(new MsgItemData());
                        m_LoadedEntries.add_front(pNewTopTrue);
                        m_bLogHasNoRows = false;
                        m_bShowLeadingLoadingRow = false;
                        m_bShowTrailingLoadingRow = false;
                        m_focusedMessage = pNewTopTrue;
                        m_anchoredItem = m_focusedMessage;
                        m_SelectedItems.Clear();
                        InternalSelectItem(m_firstVisibleMsg, InvalidateFlags.FLAG_NO_INVALIDATE);
                        InvalidateAllItems();
                        InternalSelectedItemsChanged();
                        InternalFocusedItemChanged();

                        // eTaskNormal with no time tells the worker to resume normal loading
                        // around the new cache entry instead of seeking; the wake-up event starts
                        // it.
                        m_InterfaceReadThreadTask = LogReaderThreadInfo.ETask.eTaskNormal;
                        m_InterfaceReadThreadTime = null;
                        m_workerThreadWakeUp.Set();
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    // ArgumentOutOfRangeException from the search is reported as an aborted
                    // search.
                    SetStatusBarLabel("Search aborted!");
                    System.Media.SystemSounds.Beep.Play();
                }
                catch (OverflowException)
                {
                    System.Media.SystemSounds.Beep.Play();
                    // OverflowException from the search is reported with the window's
                    // time-out-of-order warning.
                    ShowStandardException(GetTimeOutOfOrderWarning());
                }
                catch (Exception)
                {
                    // Any other failure during the disk search only sets a status message; the
                    // outer catch below handles failures before that point.
                    SetStatusBarLabel("Search error!");
                    System.Media.SystemSounds.Beep.Play();
                }
            }
            catch (Exception ex)
            {
                ShowStandardException(ex, "An error occurred while searching by message color.");
            }
        }

        /// <summary>
        /// Jumps every other log window in the same MDI parent to the focused message's timestamp.
        /// It does nothing when the log has no rows or nothing is focused.
        /// </summary>
        private void timeSynchroNowToolStripButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_bLogHasNoRows)
                {
                    return;
                }

                if (m_focusedMessage == null)
                {
                    return;
                }

                // The timestamp is taken once from the focused message and the same object is
                // passed to every window.
                MessageTimestamp lhsRounded = new MessageTimestamp(m_focusedMessage.timestamp());

                foreach (Form fm in MdiParent.MdiChildren)
                {
                    // !!! do not assume other log windows to be log windows
                    LogWindow lw = fm as LogWindow;
                    // The `as` cast skips MDI children that are not log windows, and comparing
                    // handles skips this window itself.
                    if ((lw != null) && ((lw.Handle != IntPtr.Zero) && (lw.Handle != this.Handle)))
                    {
                        lw.JumpToTimestamp(lhsRounded, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ShowStandardException(ex, "Error while synchronizing logs.");
            }
        }

        /// <summary>
        /// Syncs log viewer processes other than this one to the focused timestamp. For each such
        /// process it asks the main window for a port, then sends an HTTP GET to a jump endpoint on
        /// localhost at that port. Each process is handled in its own try block, so one failure
        /// does not stop the rest.
        /// </summary>
        private void timeSynchroAllToolStripButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_focusedMessage == null)
                {
                    System.Media.SystemSounds.Beep.Play();
                    return;
                }
                // The current process's handle is read once and compared against each enumerated
                // process to skip this instance.
                var thisHandle = Process.GetCurrentProcess().Handle;
                // look for the other log viewer processes...
                foreach (Process proc in Process.GetProcesses())
                {
                    try
                    {
                        if (proc == null)
                            continue;

                        if (proc.Handle == thisHandle)
                            continue;

                        // Only processes whose name contains one of two fixed substrings are
                        // contacted; all others are skipped.
                        if (proc.ProcessName.IndexOf("lorbetia") == -1 &&
                            proc.ProcessName.IndexOf("ININLO~") == -1)
                            continue;

                        var procHandle = proc.MainWindowHandle;

                        // find out which port the service is listening on...
                        uint servicePort = ExtensibleDialogs.NativeMethods.SendMessage(procHandle, 1101u, 0u, 0u);
                        if (servicePort < 1)
                            continue;

                        // setup a URL for the other log viewer
                        var tstr = Helpers.timestamp_as_string(m_focusedMessage.timestamp(), /*seg2*/0, /*want_utc*/true);
                        var timeAfterFirstSpace = "";
                        var firstSpaceIndex = tstr.IndexOf(' ');
                        if (firstSpaceIndex == -1)
                            continue;

                        timeAfterFirstSpace = tstr.Substring(firstSpaceIndex + 1);
                        tstr = tstr.Substring(0, firstSpaceIndex);

                        // The query carries date, time and utc=1 to the viewer's jumpto endpoint
                        // on the reported port.
                        var logJumpUrl = string.Format("http://localhost:{0}/viewer/jumpto?date={1}&time={2}&utc=1",
                                                       servicePort, tstr, timeAfterFirstSpace);

                        // GET it without blocking (fire-n-forget)
                        var client = new WebClient { UseDefaultCredentials = true };
                        // DownloadStringAsync returns at once and the response is never read, so
                        // the loop does not wait on any process.
                        client.DownloadStringAsync(new Uri(logJumpUrl));
                    }
                    catch (Exception)
                    {
                        // don't bother user. If one single log cannot "time-sync", so what??
                    }
                }

            }
            catch (Exception ex)
            {
                ShowStandardException(ex, "Error while synchronizing logs.");
            }
        }

        /// <summary>
        /// Forward wrapper: fills the named-filter submenu so that its items search forward.
        /// </summary>
        private void searchForwardOnNamedFilterToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            searchCommonOnNamedFilterToolStripMenuItem_DropDownOpening(sender, e, FilteredReader.EScanDirection.FORWARD);
        }

        /// <summary>
        /// Backward wrapper: fills the named-filter submenu so that its items search backward.
        /// </summary>
        private void searchBackwardOnNamedFilterToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            searchCommonOnNamedFilterToolStripMenuItem_DropDownOpening(sender, e, FilteredReader.EScanDirection.BACKWARD);
        }

        /// <summary>
        /// Rebuilds the submenu each time it opens. It adds one item for each labeled container
        /// sub-operation of the named and ad-hoc filters, or for each NOT wrapped around such a
        /// container. The item's ShortcutKeyDisplayString holds that sub-operation's XML, which the
        /// click handler rebuilds into a filter; ShowShortcutKeys is false so the XML is never
        /// shown.
        /// </summary>
        private void searchCommonOnNamedFilterToolStripMenuItem_DropDownOpening(object sender, EventArgs e, FilteredReader.EScanDirection direction)
        {
            try
            {
                ToolStripMenuItem parent = sender as ToolStripMenuItem;
                if (parent == null)
                {
                    return;
                }
                // Items from the previous opening are removed so the list always matches the
                // current filters.
                parent.DropDownItems.Clear();

                bool bItemsPopulated = false;

                // for each filter present (the named filter and the ad-hoc filter (in that order))...
                foreach (string xml in new string[2] { m_filterStringStack1.CurrentNamedXml, m_filterStringStack1.CurrentAdHocXml })
                {
                    // An XML string that does not produce a container contributes no items; the
                    // other string is still examined.
                    ILogFilterContainer logContainer = ILogFilter.create_from_xml(xml) as ILogFilterContainer;
                    if (logContainer == null)
                    {
                        continue;
                    }

                    // ... for each sub_operation...
                    List<ILogFilter> listOfSubOperations = new List<ILogFilter>();
                    // get_sub_operations fills the list that is passed in; only direct
                    // sub-operations are examined, not deeper nesting.
                    logContainer.get_sub_operations(listOfSubOperations);
                    foreach (ILogFilter sub_op in listOfSubOperations)
                    {
                        // ... if the sub_operation is a log-filter container with a label on it that is not empty...
                        if (sub_op is ILogFilterContainer)
                        {
                            string nfLabel = ((ILogFilterContainer)sub_op).label;
                            if (!string.IsNullOrEmpty(nfLabel))
                            {
                                // ... show it as one of the choices...
                                sub_op.enabled = true;
                                ToolStripMenuItem child = new ToolStripMenuItem(nfLabel);
                                // The serialized filter rides on the menu item so the click
                                // handler needs no other lookup.
                                child.ShortcutKeyDisplayString = sub_op.to_xml();
                                child.ShowShortcutKeys = false;
                                if (direction == FilteredReader.EScanDirection.FORWARD)
                                {
                                    // The click handler matches the direction of the submenu being
                                    // filled.
                                    child.Click += new EventHandler(this.searchForwardOnNamedFilterToolStripMenuItem_Click);
                                }
                                else
                                {
                                    child.Click += new EventHandler(this.searchBackwardOnNamedFilterToolStripMenuItem_Click);
                                }
                                parent.DropDownItems.Add(child);
                                bItemsPopulated = true;
                            }
                        }
                            // ... or if it is a "not" operation...
                        else if (sub_op is LogFilterOperatorNot)
                        {
                            // .... then if the "not" operation's sub operation is also a "log filter container with label"...
                            ILogFilter plfc = ((LogFilterOperatorNot)sub_op).sub_operation;
                            if (plfc != null)
                            {
                                if (plfc is ILogFilterContainer)
                                {
                                    string nfLabel = ((ILogFilterContainer)plfc).label;
                                    if (!string.IsNullOrEmpty(nfLabel))
                                    {
                                        // ... status is exact opposite...
                                        sub_op.enabled = true;
                                        plfc.enabled = true;
                                        ToolStripMenuItem child = new ToolStripMenuItem(nfLabel);
                                        child.ShortcutKeyDisplayString = sub_op.to_xml();
                                        child.ShowShortcutKeys = false;
                                        if (direction == FilteredReader.EScanDirection.FORWARD)
                                        {
                                            child.Click += new EventHandler(this.searchForwardOnNamedFilterToolStripMenuItem_Click);
                                        }
                                        else
                                        {
                                            child.Click += new EventHandler(this.searchBackwardOnNamedFilterToolStripMenuItem_Click);
                                        }
                                        parent.DropDownItems.Add(child);
                                        bItemsPopulated = true;
                                    }
                                }
                            }
                        }
                    }
                }

                // With no labeled filters a single disabled "(none)" item is shown, so the submenu
                // never opens empty.
                if (bItemsPopulated == false)
                {
                    ToolStripItem child = parent.DropDownItems.Add("(none)");
                    child.Enabled = false;
                }
            }
            catch (Exception)
            {
                // do not report synchronous error
            }
        }

        /// <summary>
        /// Forward wrapper for a named-filter item's click.
        /// </summary>
        private void searchForwardOnNamedFilterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            searchCommonOnNamedFilterToolStripMenuItem_Click(sender, e, FilteredReader.EScanDirection.FORWARD);
        }

        /// <summary>
        /// Backward wrapper for a named-filter item's click.
        /// </summary>
        private void searchBackwardOnNamedFilterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            searchCommonOnNamedFilterToolStripMenuItem_Click(sender, e, FilteredReader.EScanDirection.BACKWARD);
        }

        /// <summary>
        /// Rebuilds the filter stored in the clicked item's ShortcutKeyDisplayString and optimizes
        /// it. It installs the filter in a new FilteredReader over the GUI cursor, then hands off
        /// to the "search again" handler with the reuse flag set, so that handler searches with
        /// this reader.
        /// </summary>
        private void searchCommonOnNamedFilterToolStripMenuItem_Click(object sender, EventArgs e, FilteredReader.EScanDirection direction)
        {
            try
            {
                if (m_bLogHasNoRows)
                {
                    System.Media.SystemSounds.Beep.Play();
                    return;
                }

                // check the parameter
                ToolStripMenuItem pMenu = sender as ToolStripMenuItem;
                if (pMenu == null)
                {
                    System.Media.SystemSounds.Beep.Play();
                    return;
                }

                // restore the filter and start a search
                ILogFilter filter = Helpers.filter_optimize(ILogFilter.create_from_xml(pMenu.ShortcutKeyDisplayString));
                if (filter == null)
                {
                    System.Media.SystemSounds.Beep.Play();
                    return;
                }

                // set up the search reader.
                m_interfaceSearchReader = new FilteredReader();
                // The search reader reads from the GUI cursor, so it sees the same filtered,
                // time-bounded chain as the list.
                m_interfaceSearchReader.source = m_interfaceLogCursor;
                m_interfaceSearchReader.filter = filter;

                searchCommonAgainToolStripMenuItem_Click(sender, null, true/*reuse regex/filter in searchDialog*/, direction);
            }
            catch (Exception ex)
            {
                ShowStandardException(ex, "An error occurred while setting the new filter");
            }
        }

        /// <summary>
        /// Must be called after every change of m_focusedMessage. It updates the MDI parent's
        /// detail pane and records the focus time in m_LastFocusedTimestamp. A null focus clears
        /// the pane but leaves the last recorded time unchanged. The matching-scope button is
        /// re-evaluated in all cases.
        /// </summary>
        internal void InternalFocusedItemChanged()
        {
            MDIMainForm mainForm = MdiParent as MDIMainForm;
            if (mainForm != null)
            {
                if (m_focusedMessage == null)
                {
                    mainForm.updateMessageDetail(this, null);
                }
                else
                {
                    mainForm.updateMessageDetail(this, m_focusedMessage);
                    m_LastFocusedTimestamp = new MessageTimestamp(m_focusedMessage.timestamp());
                }
            }

            searchMatchingScopeToolStripButton.Enabled = IsValidJumpToMatchingScope();
        }

        /// <summary>
        /// Must be called after every change of m_SelectedItems. The status bar shows the
        /// elapsed-time text, and the global time range begin/end buttons are enabled only while at
        /// least one item is selected.
        /// </summary>
        internal void InternalSelectedItemsChanged()
        {
            MDIMainForm mainForm = MdiParent as MDIMainForm;
            if (mainForm != null)
            {
                SetStatusBarLabel(GetElapsedTimeString());
            }

            buttonGlobalTimeRangeSetBegin.Enabled = (m_SelectedItems.Count > 0);
            buttonGlobalTimeRangeSetEnd.Enabled = (m_SelectedItems.Count > 0);
        }

        /// <summary>
        /// Seeks to the start (bBegin true) or the end of the log. The cache is cleared and the
        /// worker is told to perform the seek; the thumb moves at once to the whole-log start or
        /// end rather than waiting for the worker.
        /// </summary>
        internal void ScrollSeekBounds(bool bBegin)
        {
            if (m_bLogHasNoRows)
            {
                return;
            }

            // The worker's current read is cancelled before the cache is cleared, so its
            // in-progress result is not added on top of the new seek.
            m_workerThreadReaderControl.cancel_operation();

            m_uCurrentNumberingSchema++;
            m_LoadedEntries.Clear();
            if (bBegin)
            {
                m_InterfaceReadThreadTask = LogReaderThreadInfo.ETask.eTaskSeekBegin;
                m_InterfaceReadThreadTime = null;
            }
            else
            {
                m_InterfaceReadThreadTask = LogReaderThreadInfo.ETask.eTaskSeekEnd;
                m_InterfaceReadThreadTime = null;
            }
            m_workerThreadWakeUp.Set();
            UpdateScrollThumb(bBegin ? m_tmWholeLogStart : m_tmWholeLogEnd);
        }

        /// <summary>
        /// Seeks to a timestamp through the worker: the cache and first visible message are
        /// cleared, and eTaskSeekTime carries its own MessageTimestamp built from Time.
        /// </summary>
        internal void ScrollSeekTimestamp(MessageTimestamp Time)
        {
            if (m_bLogHasNoRows)
            {
                return;
            }

            m_uCurrentNumberingSchema++;
            m_workerThreadReaderControl.cancel_operation();

            m_LoadedEntries.Clear();
            m_firstVisibleMsg = null;

            m_InterfaceReadThreadTask = LogReaderThreadInfo.ETask.eTaskSeekTime;
            m_InterfaceReadThreadTime = new MessageTimestamp(Time);
            m_workerThreadWakeUp.Set();
            // i *could* delay this until the seek operation was actually performed, which is "nice-to-have" to support "fidelity"
            // between the thumb and the list box, but they could never be identical anyway so don't bother fixing this
            UpdateScrollThumb(Time);
        }

        /// <summary>
        /// If the message is already cached, the list only scrolls to it; otherwise the seek goes
        /// by its bookmark.
        /// </summary>
        internal void ScrollSeekBookmark(LogMessage targetMsg)
        {
            if (m_bLogHasNoRows)
            {
                return;
            }

            // do we already have that message in the cache?
            if (m_LoadedEntries.ContainsKey(targetMsg))
            {
                EnsureItemVisible(targetMsg);
                return;
            }

            ScrollSeekBookmark(targetMsg.bookmark());
        }

        /// <summary>
        /// Bookmark seek. A cached bookmark only scrolls. Otherwise the seek runs at once on the
        /// GUI cursor, and the found message seeds the emptied cache. The worker then resumes
        /// normal loading around it.
        /// </summary>
        internal void ScrollSeekBookmark(BinLogBookmark targetBkmrk)
        {
            if (m_LoadedEntries.ContainsKey(targetBkmrk))
            {
                LogMessage targetMsg = m_LoadedEntries[targetBkmrk];
                EnsureItemVisible(targetMsg);
                return;
            }

            m_uCurrentNumberingSchema++;
            m_workerThreadReaderControl.cancel_operation();

            LogMessage pTrueMsg = new LogMessage();
            // seek_bookmark fills pTrueMsg; on failure the method returns with the cache as it
            // was.
            bool bOK = ((ILogReader)m_interfaceLogCursor).seek_bookmark(targetBkmrk, pTrueMsg, new ReaderControl());
            if (bOK == false)
            {
                return;
            }

            m_LoadedEntries.Clear();
            m_firstVisibleMsg = null;
            // This info describes pTrueMsg as if the worker had delivered it for a time seek under
            // the current schema. HandleLogEntryAvailable3 can then place it in the empty cache by
            // the same path as worker results.
            LogReaderThreadInfo pfcImaginary = new LogReaderThreadInfo();
            pfcImaginary.bookmarkReference = null;
            pfcImaginary.uNumberingSchema = m_uCurrentNumberingSchema;
            pfcImaginary.eTask = LogReaderThreadInfo.ETask.eTaskSeekTime;
            pfcImaginary.timeTaskTime = null;
            HandleLogEntryAvailable3(this, pfcImaginary, pTrueMsg);

            // Once seeded, the worker is woken for normal loading rather than a seek, so it fills
            // the rows around the found message.
            m_InterfaceReadThreadTask = LogReaderThreadInfo.ETask.eTaskNormal;
            m_InterfaceReadThreadTime = null;
            m_workerThreadWakeUp.Set();
        }

        /// <summary>
        /// Wakes the worker without clearing the cache and refreshes the thumb from the current
        /// position.
        /// </summary>
        internal void ScrollSeekTopIndex()
        {
            if (m_bLogHasNoRows)
            {
                return;
            }

            m_workerThreadWakeUp.Set();
            UpdateScrollThumb();
        }

        /// <summary>
        /// Runs once the window handle exists. It applies saved settings, finds the log's extent,
        /// topics and attributes, loads column and filter settings, then builds the reader chain
        /// and starts the worker. A failure in the main block marks the log as having no rows and
        /// returns before any worker is started.
        /// </summary>
        private void LogWindow_HandleCreated(object sender, EventArgs e)
        {
            try
            {
                MDIMainForm mainParent = MdiParent as MDIMainForm;
                // Window settings are applied only when the parent is the main MDI form.
                if (mainParent != null)
                {
                    m_bShowFunctionName = mainParent.Config.logWindowConfig.ShowFunctionNames;
                    showFunctionNameToolStripButton.Checked = m_bShowFunctionName;
                    showContextInDetailToolStripMenuItem.Checked = mainParent.Config.logWindowConfig.ShowContextInDetail;
                    showContextInDetailToolStripButton.Checked = mainParent.Config.logWindowConfig.ShowContextInDetail;
                    if (mainParent.Config.logWindowConfig.Maximized == true)
                        WindowState = FormWindowState.Maximized;
                    // Find-dialog flags are added with OR to the stored flags; a setting that is
                    // off leaves any flag already present in place.
                    if (mainParent.Config.logWindowConfig.FindDlgICase)
                        m_SearchDlgLastModeFlags |= LogFilterOnString.EMatchModeFlag.ICASE;
                    if (mainParent.Config.logWindowConfig.FindDlgRegExp)
                        m_SearchDlgLastModeFlags |= LogFilterOnString.EMatchModeFlag.EREGEXP;
                    if (mainParent.Config.logWindowConfig.FindDlgIgnoreInvalidSeq)
                        m_SearchDlgLastFormatFlags |= LogFilterOnString.EMatchFormatFlag.IGNORE_INVALID_SEQ;
                }

                // set log window item font from values are in xml-configuration.
                try
                {
                    ConfigurationLogWindow nConfigutation = mainParent.Config.logWindowConfig;

                    // A configured font family sets the list font and triggers a resize at once;
                    // with none set, the header resize is queued to run later on the UI thread.
                    if (nConfigutation.FontFamilyName != null && nConfigutation.FontFamilyName != string.Empty)
                    {
                        listView1.Font = new Font(nConfigutation.FontFamilyName, nConfigutation.FontSize);
                        ListView_OnResize(new System.EventArgs());
                    }
                    else
                    {
                        MethodInvoker minvoker = new MethodInvoker(OnResizeHeaderControl);
                        BeginInvoke(minvoker);
                    }
                }
                catch (Exception ex)
                {
                    ShowStandardException(ex, "An error occurred setting the log window font; you will see the default font.");
                }

                Text = string.Format("PELMEDEX Log - {0}", Helpers.log_file_name_string(m_strFileNamesWithData));
    
                // The local time zone and the log's time zone are both found before
                // NewTimeZoneSetting applies them.
                DiscoverMyTimeZone();
                DiscoverLogsTimeZone();
                NewTimeZoneSetting();
                ReportOnLogsUuid();

                read_bookmark_file();

                // The search thread control is created here, after the handle exists, and is used
                // by the color and filter searches.
                m_interfaceSearchThreadCtrl = new InterfaceSearchThreadCtrl(this);

                try
                {
                    // The high clamp starts at a very large value, so before any range is set it
                    // does not cut off late entries.
                    m_tmGlobalTimeClampHi.m_TimeValue = REALLY_HIGH_TIME_VALUE;

                    LogMessage candidate = new LogMessage();
                    ReaderControl pfcUseless = new ReaderControl();
                    if (m_rawLogFile.seek_first(candidate, pfcUseless) == false)
                    {
                        throw new System.Exception("Failed to seek to the first log entry");
                    }
                    // The end is set to start plus one day as a fallback in case seek_last fails.
                    // The low clamp starts at the first entry.
                    m_tmWholeLogStart = new MessageTimestamp(candidate.timestamp());
                    m_tmWholeLogEnd.m_time.m_TimeValue = m_tmWholeLogStart.m_time.m_TimeValue + NS_IN_ONE_DAY;
                    m_tmWholeLogEnd.m_sequenceId = 0;

                    m_tmGlobalTimeClampLo.m_TimeValue = m_tmWholeLogStart.m_time.m_TimeValue;

                    if (m_rawLogFile.seek_last(candidate, pfcUseless) == false)
                    {
                        throw new System.Exception("Failed to seek to the last log entry");
                    }
                    m_tmWholeLogEnd = new MessageTimestamp(candidate.timestamp());
                    // If the last entry is earlier than the first (timestamps out of order), the
                    // end becomes start plus one day with sequence 0, so end is never below start
                    // once both seeks succeed. For example, first at T and last at T-5 gives an
                    // end of T+NS_IN_ONE_DAY.
                    if (m_tmWholeLogEnd.is_less_than(m_tmWholeLogStart))
                    {
                        m_tmWholeLogEnd.m_time.m_TimeValue = m_tmWholeLogStart.m_time.m_TimeValue + NS_IN_ONE_DAY;
                        m_tmWholeLogEnd.m_sequenceId = 0;
                    }
                    // The raw file is moved back to its first entry after the extent scan.
                    m_rawLogFile.seek_first(candidate, pfcUseless);
                }
                catch (Exception exNonFatal)
                {
                    // Extent failures only warn. Setup continues with whatever start and end
                    // values were assigned before the failure.
                    ShowStandardException(exNonFatal,
                        string.Format("The log file '{0}' was opened but the seek operations to discover the timestamp extents failed.",
                                        Helpers.log_file_name_string(m_strFileNamesWithData)));
                }

                // update the thumb
                UpdateLogTimestampRange(m_tmWholeLogStart, m_tmWholeLogEnd);

                // set the initial timestamp if needed
                SetInitialTimestampIfNecessary();

                // get the list of topics
                m_logTopics.Clear();
                // Topic indexes run from 0 to count-1. An index whose topic_at_idx call fails is
                // skipped, so m_logTopics can hold fewer than count topics.
                uint count = m_rawLogFile.topic_count();
                for (uint x = 0; x < count; x++)
                {
                    TraceTopic ptr = new TraceTopic();
                    if (m_rawLogFile.topic_at_idx(x, ptr))
                    {
                        m_logTopics.Add(new Topic(ptr.subsystem_name(), ptr.topic_name(), ptr.topic_hash()));
                    }

                }

                // get the list of context attributes
                m_logContextAttributeDefs.Clear();
                // Context attributes that are not valid are skipped.
                count = m_rawLogFile.context_attribute_count();
                for (uint x = 0; x < count; x++)
                {
                    BinLogContextAttribute candidate = m_rawLogFile.context_attribute_at_idx(x);
                    if (candidate.valid())
                    {
                        m_logContextAttributeDefs.Add(candidate);
                    }
                }

                // set the default column config as it exists on disk
                if (mainParent != null)
                {
                    // The column layout is looked up by file extension. One file uses its own
                    // extension. Several files use all their extensions joined by "|" in file
                    // order, so a.x and b.y give ".x|.y". A missing or empty entry falls back to
                    // DefaultColumnConfig.
                    string columnConfig = string.Empty;

                    string strWholeKey;
                    if (m_strFileNamesWithData.Count == 1)
                    {
                        strWholeKey = Path.GetExtension(m_strFileNamesWithData[0].filename);
                    }
                    else
                    {
                        string[] strSubKeys = new string[m_strFileNamesWithData.Count];
                        for (int x = 0; x < m_strFileNamesWithData.Count; x++)
                        {
                            FileWithData strParam = m_strFileNamesWithData[x];
                            strSubKeys[x] = Path.GetExtension(strParam.filename);
                        }
                        strWholeKey = string.Join("|", strSubKeys);
                    }

                    if (mainParent.Config.logWindowConfig.ColumnConfigByExt.ContainsKey(strWholeKey))
                    {
                        columnConfig = mainParent.Config.logWindowConfig.ColumnConfigByExt[strWholeKey];
                    }

                    if (string.IsNullOrEmpty(columnConfig))
                    {
                        columnConfig = mainParent.Config.logWindowConfig.DefaultColumnConfig;
                    }

                    m_colInfo.load_from_xml(columnConfig, 1);
                }

                // Columns are adjusted to the log's context attributes after the layout is loaded;
                // the configured coloring column is then applied.
                m_colInfo.initialize_for_log(m_logContextAttributeDefs);
                RefreshColumnConfig(mainParent.Config.logWindowConfig.ColumnToColor);

                // Created disabled; the configured interval is multiplied by 1000, so a setting of
                // 5 gives 5000 ms.
                m_autoRefreshLogTimer = new System.Windows.Forms.Timer();
                m_autoRefreshLogTimer.Enabled = false;
                m_autoRefreshLogTimer.Interval = mainParent.Config.logWindowConfig.AutoRefreshInterval * 1000;
                m_autoRefreshLogTimer.Tick += new EventHandler(this.autoRefreshLogTimer_Tick);
            }
            catch (Exception ex)
            {
                // On failure the title is marked, and m_bLogHasNoRows makes the seek methods above
                // return at once. No worker thread is started because the method returns here.
                this.ShowStandardException(ex, string.Format("The log file '{0}' could not be opened successfully.", Helpers.log_file_name_string(m_strFileNamesWithData)));
                Text = string.Format("PELMEDEX Log - {0} (Failed to open log)", Helpers.log_file_name_string(m_strFileNamesWithData));
                m_bLogHasNoRows = true; // don't allow threads to interfere
                return;
            }

            // Follow-completion timer, 650 ms, created disabled.
            m_followCompletionTimer = new System.Windows.Forms.Timer();
            m_followCompletionTimer.Enabled = false;
            m_followCompletionTimer.Interval = 650;
            m_followCompletionTimer.Tick += new EventHandler(this.followLogTimer_CompleteFollow);

            // application log raises file opened event
            if (MdiParent != null && MdiParent is MDIMainForm)
            {
                // Each opened file is added to the MDI parent's recently used list.
                foreach (FileWithData aFilenameStr in m_strFileNamesWithData)
                    (MdiParent as MDIMainForm).add_to_mru_list(aFilenameStr);
            }

            try
            {
                // The initial filter is set only when the filter stack is still empty: saved
                // filters are read and pushed with an empty AND.
                if (m_filterStringStack1.IsUninitialized == true)
                {
                    ILogFilter flt = read_saved_filters();

                    // set the undo apply 
                    PushThisFilterOntoUndoStack(flt, new LogFilterOperatorAnd());
                }
            }
            catch (Exception ex)
            {
                // masked failures... set the undo path to empty...
                this.ShowStandardException(ex, "An error occurred while setting the initial filter. The log is showing as unfiltered now.");
                // If reading the saved filters fails and the stack is still empty, two empty ANDs
                // are pushed, so the log opens unfiltered.
                if (m_filterStringStack1.IsUninitialized == true)
                {
                    PushThisFilterOntoUndoStack(new LogFilterOperatorAnd(), new LogFilterOperatorAnd());
                }
            }

            // The reader chain and worker are built after the filter stack is set, because the
            // chain is built from the stack's combined XML.
            rebuild_all_filter_objects_and_start_worker_thread();
            // The total span is written to the status bar later, via the message queue.
            BeginInvoke(new MethodInvoker(set_total_span_in_status_bar));
        }

        // +++ not reentrant, must be called while we already hold the GUI lock
        // +++ not reentrant, must be called while we already hold the GUI lock
        // +++ not reentrant, must be called while we already hold the GUI lock
        private void rebuild_all_filter_objects_and_start_worker_thread()
        {
            // assume the "GUI-thread lock" is already held as a reentrancy safeguard
            m_interfaceSearchReader = null;

            // invalidate on the reference messages beyond which we've cached
            m_earliestCacheMsgSeen = null;
            // The first and last cached-message references are cleared so nothing from the
            // previous chain is kept as a limit of the cache.
            m_latestCacheMsgSeen = null;

            // invalidate all the memory-only bookmark cookies
            flush_memory_bookmarks_to_sources();

            // create some sort of filter...
            ILogFilter pPrimaryFilter = ILogFilter.create_from_xml(m_filterStringStack1.CurrentCombinedXml);
            // Builds the chain: raw file, then a TimeRangeReader if the filter has time bounds,
            // then a FilteredReader. With a real filter, a CachedSourceReader follows. Two
            // separate CursorSourceReaders sit on top: m_interfaceLogCursor for the GUI thread and
            // cachingReader for the worker.
            ILogReader cachingReader = null;

            // always re-create the cursor object for now (so we don't have to reset it on that other thread just to use the same object...
            if (pPrimaryFilter == null || pPrimaryFilter is LogFilterNoop)
            {
                // the window needs a queue object, but we don't need a cache or any filter
                var outerSource = (ILogReader)m_rawLogFile;

                // check for time bound filter
                TimeRangeReader newTimeRangeReaderT = new TimeRangeReader();
                // A time-range reader is added only when recalc_time_range_reader returns true; it
                // reads directly from the raw file.
                if (recalc_time_range_reader(newTimeRangeReaderT, pPrimaryFilter))
                {
                    newTimeRangeReaderT.source = m_rawLogFile;
                    outerSource = newTimeRangeReaderT;
                }

                // With no filter, the FilteredReader is given no filter and no cache is added.
                var do_not_cache_reader = new FilteredReader();
                do_not_cache_reader.source = outerSource;

                m_interfaceLogCursor = new CursorSourceReader
                {
                    source = do_not_cache_reader
                };

                // The worker gets its own cursor on the same source, so the GUI cursor and the
                // worker cursor keep separate positions.
                cachingReader = new CursorSourceReader
                {
                    source = do_not_cache_reader
                };

                // With no filter there is nothing to clear, so the Clear All filter menu item and
                // button are disabled below.
                m_cachingReaderActive = false;
            }
            else
            {
                // build the cursor object...
                var outerSource = (ILogReader)m_rawLogFile;

                // check for time bound filter
                TimeRangeReader newTimeRangeReader = new TimeRangeReader();
                if (recalc_time_range_reader(newTimeRangeReader, pPrimaryFilter))
                {
                    newTimeRangeReader.source = m_rawLogFile;
                    outerSource = newTimeRangeReader;
                }


                var pFilteredReader = new FilteredReader();
                pFilteredReader.source = outerSource;
                pFilteredReader.filter = pPrimaryFilter;

                // there is a filter, so we need to use cache
                var pCachedSource = new CachedSourceReader();
                // With a filter, both cursors share one CachedSourceReader over the filtered
                // reader.
                pCachedSource.source = pFilteredReader;

                m_interfaceLogCursor = new CursorSourceReader
                {
                    source = pCachedSource
                };
                cachingReader = new CursorSourceReader
                {
                    source = pCachedSource
                };

                m_cachingReaderActive = true;
            }

            // Clear All is enabled only when a filter is active.
            filterClearAllToolStripMenuItem.Enabled = m_cachingReaderActive;
            filterClearAllToolStripButton.Enabled = m_cachingReaderActive;

            // pass the cursored log file interface down to any registered filters that want to cache find-results...
            foreach (NamedLogFilter ptrCandidate in m_ColoringFilters)
            {
                // Each coloring filter is given the new GUI cursor, so any results it stores come
                // from the current chain.
                ILogFilter candidate = ptrCandidate.filter;
                if (candidate != null)
                {
                    candidate.initialize(m_interfaceLogCursor);
                }
            }

            try
            {
                // An open filter configuration dialog is rebound to this window with the current
                // named and ad-hoc XML. Failures here are ignored so they cannot stop the worker
                // from starting.
                FilterConfigDlg pFilterConfigDlg = (MdiParent as MDIMainForm).get_filter_config_dialog(false);
                if (pFilterConfigDlg != null)
                {
                    pFilterConfigDlg.capture_state_info();
                    pFilterConfigDlg.set_log_window_owner(this, true,
                        m_filterStringStack1.CurrentNamedXml,
                        m_filterStringStack1.CurrentAdHocXml,
                        filterConfigToolStripMenuItem_OnApply,
                        m_filterConfigStateInfo);
                }
            }
            catch (Exception)
            {
                // don't report
            }

            // start the worker thread to seek on its own interface
            m_workerThreadReaderControl = new ReaderControl();
            // New events are made for each worker. The exit event starts unsignaled; the wake-up
            // event starts signaled, so the worker reads as soon as it runs.
            m_workerThreadExit = new ManualResetEvent(false);
            m_workerThreadWakeUp = new ManualResetEvent(true);
            {
                var pThreadRunInfo = new WorkerThreadThreadParams();
                pThreadRunInfo.readerControl = m_workerThreadReaderControl;
                pThreadRunInfo.hExitThread = m_workerThreadExit;
                pThreadRunInfo.hWakeUp = m_workerThreadWakeUp;
                pThreadRunInfo.logReader = cachingReader;

                // The worker receives its reader control, both events and its own cursor in the
                // params object. Sleep(0) gives up the rest of the time slice.
                m_workerThread = new Thread((LogReadingThread));
                m_workerThread.Start(pThreadRunInfo);
                Thread.Sleep(0);
            }
        }

        /// <summary>
        /// Asks the worker to stop by setting the exit event and cancelling its current read; it
        /// does not wait for the thread to end. Exceptions are ignored.
        /// </summary>
        private void kill_log_read_thread()
        {
            try
            {
                if (m_workerThread != null)
                {
                    m_workerThreadExit.Set();
                    m_workerThreadReaderControl.cancel_operation();
                }
            }
            catch (Exception)
            {
            }
        }

        private void set_total_span_in_status_bar()
        {
            // this can happen with an empty log
            try
            {
                // Span in nanoseconds as an unsigned difference of end minus start; any exception
                // just leaves the status bar unchanged.
                ulong candidate = m_tmWholeLogEnd.m_time.m_TimeValue - m_tmWholeLogStart.m_time.m_TimeValue;
                SetStatusBarLabel("Total Log Time Range " + span_as_string(candidate));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Formats a nanosecond span as hours:minutes:seconds.fraction. Hours are not folded into
        /// days.
        /// </summary>
        private static string span_as_string(ulong candidate)
        {
            int numHours = (int)(candidate / NS_IN_ONE_HR);
            candidate = candidate % NS_IN_ONE_HR;

            // 60000000000 ns is one minute and 1000000000 ns is one second; each step keeps only
            // the remainder for the next.
            int numMins = (int)(candidate / (ulong)60000000000L);
            candidate = candidate % (ulong)60000000000L;

            int numSecs = (int)(candidate / (ulong)1000000000L);
            candidate = candidate % (ulong)1000000000L;

            int numNanos = (int)candidate;
            // The nanoseconds are left-padded to 9 digits. If the last two digits are zeros,
            // exactly those two are dropped, giving 7 digits; otherwise all 9 stay. For example, 1
            // hour plus a remainder of 123500000000 ns gives 2 min, 3 s and nanos 500000000,
            // formatted as "01:02:03.5000000".
            string nanosStr = "000000000" + numNanos.ToString();
            nanosStr = nanosStr.Substring(nanosStr.Length - 9);
            if (nanosStr.EndsWith("00"))
                nanosStr = nanosStr.Substring(0, 7);

            return string.Format("{0}:{1}:{2}.{3}",
                numHours.ToString("D2"), numMins.ToString("D2"), numSecs.ToString("D2"), nanosStr);
        }
	}
}
