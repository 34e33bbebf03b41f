/*
 * Turns keyboard input on the log list into scrolling, focus and selection changes, and also wires
 * the list view's focus, mouse, header, scroll-bar and tooltip events during setup.
 * ListView_OnKeyDown sends each handled key to a per-key method. Down, Up, Page Down, Page Up and
 * End first make sure the focused message is in m_LoadedEntries, and with Shift the anchor too; if
 * not, they seek to it as a bookmark and block on a ForceRangeLoad. They then walk m_LoadedEntries
 * with enumerators to find the new first visible row and focus. All of them share
 * m_firstVisibleMsg, m_focusedMessage, m_anchoredItem, m_SelectedItems, the leading and trailing
 * loading-row flags and m_iNumberOfVisibleRows, and they follow changes with row invalidation and
 * the focus or selection changed notifications.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace PELMEDEX.LogViewer
{
    public partial class LogWindow : Form
    {

        #region Navigation

        /// <summary>
        /// Sets the starting scroll range and attaches every list view, header, scroll bar, tooltip
        /// and menu handler; since each subscription uses +=, running this more than once would
        /// attach each handler again and make it fire twice per event.
        /// </summary>
        private void InitializeNavigation()
        {
            // Begin and end timestamps start 1000 time units apart with sequence ids of zero, and
            // the vertical scroll range below is derived from that gap.
            m_timestampBegin.m_time.m_TimeValue = 1000;
            m_timestampBegin.m_sequenceId = 0;
            m_timestampEnd.m_time.m_TimeValue = 2000;
            m_timestampEnd.m_sequenceId = 0;
            listView1.m_vScroll.Minimum = 0;
            // The maximum is the begin-to-end span divided by NS_IN_ONE_MS with integer
            // truncation, plus two, so the range is never empty even when the span is smaller than
            // one NS_IN_ONE_MS unit.
            listView1.m_vScroll.Maximum = (int)((m_timestampEnd.m_time.m_TimeValue - m_timestampBegin.m_time.m_TimeValue) / NS_IN_ONE_MS) + 2;
            m_vscrollFactor = 1;

            // events

            // focus events

            listView1.GotFocus += ListView_GotFocus;
            // Focus handlers are paired so the list can react both to gaining and to losing
            // keyboard focus.
            listView1.LostFocus += ListView_LostFocus;

            // mouse events

            listView1.MouseWheel += ListView_MouseWheel;

            // Click, double-click and move handlers are attached separately from the wheel handler
            // above, so each mouse action has its own entry point.
            listView1.MouseClick += ListView_MouseClick;

            listView1.DoubleClick += ListView_DoubleClick;

            listView1.MouseMove += ListView_MouseMove;

            // header

            listView1.m_headerCtrl.AllowColumnReorder = true;
            // Column reordering is enabled on the header control before its reorder handler is
            // attached, so the user can drag columns and the view hears about the new order.
            listView1.m_headerCtrl.ColumnReordered += ListView_HeaderColumnReordered;
            listView1.m_headerCtrl.ColumnClick += ListView_HeaderColumnClick;

            // The list view's own vertical and horizontal scroll bars route to the handlers that
            // the Left and Right keys also call directly.
            listView1.m_vScroll.Scroll += ListView_HandleOnVScroll;
            listView1.m_hScroll.Scroll += ListView_HandleOnHScroll;

            // The scroll tip starts empty and its position starts at the origin; only the message
            // tooltip is created here.
            m_scrollTip = null;
            m_scrollTipPos = new Point();

            // ShowAlways lets the message tooltip appear even when the form is not the active
            // window.
            m_messageTip = new ToolTip();
            m_messageTip.ShowAlways = true;
            m_messageTip.Popup += m_messageTip_Popup;
            // Registering the list view with empty text binds the tooltip to that control, so the
            // Popup handler above can run for it later.
            m_messageTip.SetToolTip(listView1 as Control, String.Empty);

            // The bookmark toggle, next and previous menu items share this setup with the key
            // handlers because bookmarks are also how a focused message is found again once it has
            // left the loaded entries.
            searchToggleBookmarkToolStripMenuItem.Click += searchToggleBookmarkToolStripMenuItem_Click;
            searchNextBookmarkToolStripMenuItem.Click += searchNextBookmarkToolStripMenuItem_Click;
            searchPrevBookmarkToolStripMenuItem.Click += searchPrevBookmarkToolStripMenuItem_Click;

            // A context menu that already exists is reused but emptied, and a missing one is
            // created; either way the Opening handler is then attached to it.
            if (ContextMenuStrip == null)
            {
                ContextMenuStrip = new ContextMenuStrip();
            }
            else
            {
                ContextMenuStrip.Items.Clear();
            }
            ContextMenuStrip.Opening += LogWindowContextMenuStrip_Opening;
        }

        /// <summary>
        /// The setter turns null into an empty string, so the getter never returns null.
        /// </summary>
        public string InitialTimestamp
        {
            get { return m_initialTimestamp; }
            set { m_initialTimestamp = value != null ? value : string.Empty; }
        }

        #endregion

        #region Keyboard events

        /// <summary>
        /// Sends each recognised key to its handler and ignores every other key; the result is
        /// false on every path, including after a swallowed exception.
        /// </summary>
        internal bool ListView_OnKeyDown(KeyEventArgs e)
        {
            // fail silently
            // we don't have the error wiring needed to throw something meaning full to the upper level
            try
            {
                switch (e.KeyCode)
                {
                    case Keys.Down:
                        ListView_OnKeyDownDown(e);
                        break;
                    case Keys.Up:
                        ListView_OnKeyDownUp(e);
                        break;
                    // Keys.Next is the Page Down key and Keys.Prior is the Page Up key.
                    case Keys.Next:
                        ListView_OnKeyDownPageDown(e);
                        break;
                    case Keys.Prior:
                        ListView_OnKeyDownPageUp(e);
                        break;
                    case Keys.Home:
                        ListView_OnKeyDownHome(e);
                        break;
                    case Keys.End:
                        ListView_OnKeyDownEnd(e);
                        break;
                    case Keys.Space:
                        ListView_OnKeyDownSpace(e);
                        break;
                    case Keys.Right:
                        ListView_OnKeyDownRight(e);
                        break;
                    case Keys.Left:
                        ListView_OnKeyDownLeft(e);
                        break;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Moves the focus one row down. It scrolls the page by one row when the focus is on the
        /// bottom row, and then updates the selection according to Shift and Ctrl.
        /// </summary>
        private void ListView_OnKeyDownDown(KeyEventArgs e)
        {
            // With no loaded entries there is nothing to focus, select or scroll.
            if (m_LoadedEntries.Count == 0)
            {
                // nothing left to do
                return;
            }

            bool bControl = (0 != (e.Modifiers & Keys.Control));
            bool bShift = (0 != (e.Modifiers & Keys.Shift));

            // Extra loading is needed when the focused message, or the anchor when Shift extends
            // the selection, is no longer among the loaded entries.
            bool forceNarrowContext =
                ((false == m_LoadedEntries.ContainsKey(m_focusedMessage))
                    || (bShift && (false == m_LoadedEntries.ContainsKey(m_anchoredItem))));
            if (forceNarrowContext)
            {
                // seek to the bookmark if necessary
                if (false == m_LoadedEntries.ContainsKey(m_focusedMessage))
                {
                    try
                    {
                        // Seeking may throw, and the error is dropped; the range load below still
                        // runs and decides whether the key proceeds.
                        ScrollSeekBookmark(m_focusedMessage);
                    }
                    catch (System.Exception)
                    {
                    }
                }

                // load the minimum context we need to continue on
                using (ForceRangeLoad loader = new ForceRangeLoad(
                    this,
                    new SpecialLogMessageRelativeLoaded(m_focusedMessage, 0),
                    new SpecialLogMessageRelativeLoaded(m_focusedMessage, 1),
                    bShift ? new SpecialLogMessageRelativeLoaded(m_anchoredItem, 0) : null))
                {
                    // The range covers the focused message and the one after it, plus the anchor
                    // when Shift is held; if that range cannot be loaded, the key press is
                    // abandoned with nothing changed.
                    if (false == loader.WaitForRangeToLoad())
                    {
                        return;
                    }
                }
            }



            // The focused row is brought into view first, so the bottom-row test that follows
            // compares positions inside the current page.
            EnsureItemVisible(m_focusedMessage);
            // distance(a, b) counts rows from a forward to b. A result of m_iNumberOfVisibleRows -
            // 1 means the focus sits on the last visible row; for example, with 20 visible rows
            // and the first visible row at 100, a focus at 119 triggers the scroll.
            if (m_LoadedEntries.distance(m_firstVisibleMsg, m_focusedMessage) == (m_iNumberOfVisibleRows - 1))
            {
                // the selection will be going below the bottom of the page
                // move the page down one
                LogMessage newFirstVisibleMsg = m_firstVisibleMsg;
                {
                    // The enumerator's first MoveNext returns the start item itself, so only a
                    // second successful MoveNext reaches the next row.
                    var iter = m_LoadedEntries.GetEnumeratorAt(newFirstVisibleMsg, FilteredReader.EScanDirection.FORWARD);
                    if (iter.MoveNext() && iter.MoveNext())
                    {
                        // in effect, we are using a std::deque, but
                        // it would be lovely to use std::list
                        // for the prev() & next() features.
                        // so we fudge on the iterator
                        // incrementing when reading
                        // and decrementing when writing
                        newFirstVisibleMsg = iter.Current;
                    }
                }

                // When a next row existed, the page has moved. The trailing loading row is
                // dropped, the scroll bar is re-synced to the new top, and every row is repainted
                // because all of their positions shift.
                if (false == newFirstVisibleMsg.equals(m_firstVisibleMsg))
                {
                    m_firstVisibleMsg = newFirstVisibleMsg;
                    // Scroll re-sync errors are swallowed so that the repaint and the selection
                    // update below still happen.
                    m_bShowTrailingLoadingRow = false;
                    try
                    {
                        ScrollSeekTopIndex();
                    }
                    catch (System.Exception)
                    {
                    }
                    InvalidateAllItems();
                }
                else if (false == IsShowingTrailingLoadingItem())
                {
                    // we wait for one more message to see if any more data is to come
                    m_bShowTrailingLoadingRow = true;

                    // ugh, logically speaking since the loading 
                    // row is a fake, it technically doesn't 
                    // effect the size of
                    // the view at all and the m_firstVisibleMsg
                    // isn't actually going to move
                    // so technically this call shouldn't actually
                    // be needed but effectively we do
                    // visibly move the loading row down
                    if (IsShowingTrailingLoadingItem())
                    {
                        InvalidateAllItems();
                    }
                }
            }

            {
                // newSelItem stays on the focused message when no next row is loaded, so the focus
                // does not move at the end of the data.
                LogMessage newSelItem = m_focusedMessage;
                {
                    var iter = m_LoadedEntries.GetEnumeratorAt(newSelItem, FilteredReader.EScanDirection.FORWARD);
                    // Again the first MoveNext yields the focused item itself and the second
                    // yields the row below it.
                    if (iter.MoveNext() && iter.MoveNext())
                    {
                        newSelItem = iter.Current;
                    }
                    bool selItemChanged = false;
                    bool setAnchor = true;
                    // Shift extends or shrinks the range from the anchor. Plain Down replaces the
                    // selection with the new row. Ctrl alone moves only the focus and leaves the
                    // selection unchanged.
                    if (bShift)
                    {
                        // A negative distance means the focus is above the anchor, so moving down
                        // shrinks the range; the row being left is unselected before the new row
                        // is selected.
                        if (m_LoadedEntries.distance(m_anchoredItem, m_focusedMessage) < 0)
                        {
                            InternalClearSelectedItem(m_focusedMessage, InvalidateFlags.FLAG_INVALIDATE);
                        }
                        InternalSelectItem(newSelItem, InvalidateFlags.FLAG_INVALIDATE);
                        selItemChanged = true;
                        setAnchor = false;
                    }
                    else if (false == bControl)
                    {
                        // Plain Down clears every selected row, repainting each one, so that only
                        // the new row ends up selected.
                        InternalClearSelectedItemsWithInvalidate();
                        InternalSelectItem(newSelItem, InvalidateFlags.FLAG_INVALIDATE);
                        selItemChanged = true;
                    }
                    // The old and new focus rows are both invalidated so that the focus mark is
                    // erased from one and drawn on the other.
                    if (false == newSelItem.equals(m_focusedMessage))
                    {
                        InvalidateItem(m_focusedMessage);
                        m_focusedMessage = newSelItem;
                        // The anchor follows the focus unless Shift is held, so the next Shift
                        // move extends from this row.
                        if (setAnchor)
                        {
                            m_anchoredItem = m_focusedMessage;
                        }
                        InvalidateItem(m_focusedMessage);
                        InternalFocusedItemChanged();
                    }
                    // The selection-changed notification is raised whenever Shift or plain
                    // navigation touched the selection, even when the focus could not move.
                    if (selItemChanged)
                    {
                        InternalSelectedItemsChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the Down handler: it moves the focus one row up, scrolls when the focus is on
        /// the first visible row, and updates the selection the same way.
        /// </summary>
        private void ListView_OnKeyDownUp(KeyEventArgs e)
        {
            if (m_LoadedEntries.Count == 0)
            {
                // nothing left to do
                return;
            }

            bool bControl = (0 != (e.Modifiers & Keys.Control));
            bool bShift = (0 != (e.Modifiers & Keys.Shift));

            bool forceNarrowContext =
                ((false == m_LoadedEntries.ContainsKey(m_focusedMessage))
                    || (bShift && (false == m_LoadedEntries.ContainsKey(m_anchoredItem))));
            if (forceNarrowContext)
            {
                // seek to the bookmark if necessary
                if (false == m_LoadedEntries.ContainsKey(m_focusedMessage))
                {
                    try
                    {
                        ScrollSeekBookmark(m_focusedMessage);
                    }
                    catch (System.Exception)
                    {
                    }
                }

                // load the minimum context we need to continue on
                using (ForceRangeLoad loader = new ForceRangeLoad(
                    this,
                    new SpecialLogMessageRelativeLoaded(m_focusedMessage, -1),
                    new SpecialLogMessageRelativeLoaded(m_focusedMessage, 0),
                    bShift ? new SpecialLogMessageRelativeLoaded(m_anchoredItem, 0) : null))
                {
                    if (false == loader.WaitForRangeToLoad())
                    {
                        return;
                    }
                }
            }


            EnsureItemVisible(m_focusedMessage);
            // Scrolling up is needed only when the focus is already the top visible row.
            if (m_focusedMessage.equals(m_firstVisibleMsg))
            {
                // the selection will be going above the top of the page
                // move the page up one
                LogMessage newFirstVisibleMsg = m_firstVisibleMsg;
                {
                    var iter = m_LoadedEntries.GetEnumeratorAt(
                        newFirstVisibleMsg, FilteredReader.EScanDirection.BACKWARD);
                    // With a backward enumerator the first MoveNext yields the start item and the
                    // second yields the row above it.
                    if (iter.MoveNext() && iter.MoveNext())
                    {
                        // in effect, we are using a std::deque, but
                        // it would be lovely to use std::list
                        // for the prev() & next() features.
                        // so we fudge on the iterator
                        // incrementing when reading
                        // and decrementing when writing
                        newFirstVisibleMsg = iter.Current;
                    }
                }

                // A row above existed, so the page moves up one row, the scroll bar is re-synced
                // and every row is repainted.
                if (false == newFirstVisibleMsg.equals(m_firstVisibleMsg))
                {
                    m_firstVisibleMsg = newFirstVisibleMsg;
                    m_bShowTrailingLoadingRow = false;
                    try
                    {
                        ScrollSeekTopIndex();
                    }
                    catch (System.Exception)
                    {
                    }
                    InvalidateAllItems();
                }
                else if (false == IsShowingLeadingLoadingItem())
                {
                    // we wait for one more message to see if any more data is to come
                    m_bShowLeadingLoadingRow = true;

                    // ugh, logically speaking since the loading 
                    // row is a fake, it technically doesn't 
                    // effect the size of
                    // the view at all and the m_firstVisibleMsg
                    // isn't actually going to move
                    // so technically this call shouldn't actually
                    // be needed but effectively we do
                    // visibly move the loading row up
                    if (IsShowingLeadingLoadingItem())
                    {
                        InvalidateAllItems();
                    }
                }
            }

            {
                LogMessage newSelItem = m_focusedMessage;
                {
                    var iter = m_LoadedEntries.GetEnumeratorAt(newSelItem, FilteredReader.EScanDirection.BACKWARD);
                    // If nothing above is loaded, newSelItem stays on the focused message.
                    if (iter.MoveNext() && iter.MoveNext())
                    {
                        newSelItem = iter.Current;
                    }
                    bool selItemChanged = false;
                    bool setAnchor = true;
                    if (bShift)
                    {
                        // Here the operands are swapped compared with Down: a negative distance
                        // from focus to anchor means the focus is below the anchor, so moving up
                        // shrinks the range and the row being left is unselected.
                        if (m_LoadedEntries.distance(m_focusedMessage, m_anchoredItem) < 0)
                        {
                            InternalClearSelectedItem(m_focusedMessage, InvalidateFlags.FLAG_INVALIDATE);
                        }
                        InternalSelectItem(newSelItem, InvalidateFlags.FLAG_INVALIDATE);
                        selItemChanged = true;
                        setAnchor = false;
                    }
                    else if (false == bControl)
                    {
                        InternalClearSelectedItemsWithInvalidate();
                        InternalSelectItem(newSelItem, InvalidateFlags.FLAG_INVALIDATE);
                        selItemChanged = true;
                    }
                    // Focus, anchor and repaint handling are the same as in Down.
                    if (false == newSelItem.equals(m_focusedMessage))
                    {
                        InvalidateItem(m_focusedMessage);
                        m_focusedMessage = newSelItem;
                        if (setAnchor)
                        {
                            m_anchoredItem = m_focusedMessage;
                        }
                        InvalidateItem(m_focusedMessage);
                        InternalFocusedItemChanged();
                    }
                    if (selItemChanged)
                    {
                        InternalSelectedItemsChanged();
                    }
                }
            }
        }
        /// <summary>
        /// Scrolls right by one SmallChange, clamped at Maximum; for example, with Value 90,
        /// SmallChange 5 and Maximum 92 the new value is 92, and a further press at 92 does
        /// nothing.
        /// </summary>
        private void ListView_OnKeyDownRight(KeyEventArgs e)
        {
            int newHScrollVal = Math.Min(
                listView1.m_hScroll.Value + listView1.m_hScroll.SmallChange, listView1.m_hScroll.Maximum);
            if (newHScrollVal != listView1.m_hScroll.Value)
            {
                listView1.m_hScroll.Value = newHScrollVal;
                // The scroll handler is invoked directly with the new value so that the view
                // follows the scroll bar.
                ListView_HandleOnHScroll(listView1, new ScrollEventArgs(ScrollEventType.SmallIncrement, listView1.m_hScroll.Value));
            }
        }

        /// <summary>
        /// Scrolls left by one SmallChange, clamped at Minimum, and takes no action when the value
        /// is already at Minimum.
        /// </summary>
        private void ListView_OnKeyDownLeft(KeyEventArgs e)
        {
            int newHScrollVal = Math.Max(
                listView1.m_hScroll.Value - listView1.m_hScroll.SmallChange, listView1.m_hScroll.Minimum);
            if (newHScrollVal != listView1.m_hScroll.Value)
            {
                listView1.m_hScroll.Value = newHScrollVal;
                ListView_HandleOnHScroll(listView1, new ScrollEventArgs(ScrollEventType.SmallIncrement, listView1.m_hScroll.Value));
            }
        }

        /// <summary>
        /// Moves both the first visible row and the focus forward by one page, stopping early at
        /// the end of the loaded entries, and then applies the selection and repaints everything
        /// once.
        /// </summary>
        private void ListView_OnKeyDownPageDown(KeyEventArgs e)
        {
            if (m_LoadedEntries.Count == 0)
            {
                // nothing left to do
                return;
            }

            bool bControl = (0 != (e.Modifiers & Keys.Control));
            bool bShift = (0 != (e.Modifiers & Keys.Shift));

            // The load covers the focused message and the row after it, plus the anchor when Shift
            // is held.
            bool forceNarrowContext =
                ((false == m_LoadedEntries.ContainsKey(m_focusedMessage))
                    || (bShift && (false == m_LoadedEntries.ContainsKey(m_anchoredItem))));
            if (forceNarrowContext)
            {
                // seek to the bookmark if necessary
                if (false == m_LoadedEntries.ContainsKey(m_focusedMessage))
                {
                    try
                    {
                        ScrollSeekBookmark(m_focusedMessage);
                    }
                    catch (System.Exception)
                    {
                    }
                }

                // load the minimum context we need to continue on
                using (ForceRangeLoad loader = new ForceRangeLoad(
                    this,
                    new SpecialLogMessageRelativeLoaded(m_focusedMessage, 0),
                    new SpecialLogMessageRelativeLoaded(m_focusedMessage, 1),
                    bShift ? new SpecialLogMessageRelativeLoaded(m_anchoredItem, 0) : null))
                {
                    if (false == loader.WaitForRangeToLoad())
                    {
                        return;
                    }
                }
            }

            EnsureItemVisible(m_focusedMessage);
            {
                LogMessage newSelItem = m_focusedMessage;
                {
                    LogMessage newFirstVisibleMsg = m_firstVisibleMsg;
                    {
                        // The unconditional first MoveNext consumes the start item, so each loop
                        // pass then advances one real row, for at most m_iNumberOfVisibleRows
                        // passes.
                        var iterFV = m_LoadedEntries.GetEnumeratorAt(newFirstVisibleMsg, FilteredReader.EScanDirection.FORWARD);
                        iterFV.MoveNext();
                        // For example, with 20 visible rows, the first visible row at 100 and the
                        // focus at 105, a fully loaded stretch gives a new first visible row of
                        // 120 and a new focus of 125; if loading ends at 110, both stop at 110.
                        for (int scroll = 0; scroll < m_iNumberOfVisibleRows; ++scroll)
                        {
                            if (false == iterFV.MoveNext())
                            {
                                break;
                            }
                            newFirstVisibleMsg = iterFV.Current;
                        }

                        var iterSI = m_LoadedEntries.GetEnumeratorAt(newSelItem, FilteredReader.EScanDirection.FORWARD);
                        iterSI.MoveNext();
                        for (int scroll = 0; scroll < m_iNumberOfVisibleRows; ++scroll)
                        {
                            if (false == iterSI.MoveNext())
                            {
                                break;
                            }
                            newSelItem = iterSI.Current;
                        }
                    }

                    bool selItemChanged = false;
                    bool setAnchor = true;
                    // Shift walks from the old focus to the new one. Rows above the anchor are
                    // unselected unless they are the target, and all others are selected; with
                    // anchor 110, focus 105 and target 125, rows 105 to 109 are cleared and 110 to
                    // 125 are selected.
                    if (bShift)
                    {
                        var iter = m_LoadedEntries.GetEnumeratorAt(m_focusedMessage, FilteredReader.EScanDirection.FORWARD);
                        // The walk stops at newSelItem. Per-row invalidation is skipped because
                        // every row is repainted once at the end.
                        while (iter.MoveNext())
                        {
                            LogMessage curItem = iter.Current;
                            if ((m_LoadedEntries.distance(m_anchoredItem, curItem) < 0)
                                && (false == curItem.equals(newSelItem)))
                            {
                                InternalClearSelectedItem(curItem, InvalidateFlags.FLAG_NO_INVALIDATE);
                            }
                            else
                            {
                                InternalSelectItem(curItem, InvalidateFlags.FLAG_NO_INVALIDATE);
                            }
                            selItemChanged = true;
                            if (curItem.equals(newSelItem))
                            {
                                break;
                            }
                        }
                        setAnchor = false;
                    }
                    else if (false == bControl)
                    {
                        // The set is cleared directly, without per-row repaint, since the closing
                        // InvalidateAllItems covers every row.
                        m_SelectedItems.Clear();
                        InternalSelectItem(newSelItem, InvalidateFlags.FLAG_NO_INVALIDATE);
                        selItemChanged = true;
                    }

                    // A moved first visible row means the page really scrolled, so the scroll bar
                    // is re-synced.
                    if (false == m_firstVisibleMsg.equals(newFirstVisibleMsg))
                    {
                        // the anchor is moving
                        m_firstVisibleMsg = newFirstVisibleMsg;
                        try
                        {
                            ScrollSeekTopIndex();
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                    else
                    {
                        // When the top row could not advance, the end of the loaded data was
                        // reached, so the trailing loading row is shown while more data is
                        // awaited.
                        m_bShowTrailingLoadingRow = true;
                    }

                    // Focus notification fires only if the focus actually moved; the anchor
                    // follows it unless Shift is held.
                    bool selItemMatches = m_focusedMessage.equals(newSelItem);
                    if (false == selItemMatches)
                    {
                        m_focusedMessage = newSelItem;
                        if (setAnchor)
                        {
                            m_anchoredItem = m_focusedMessage;
                        }
                        InternalFocusedItemChanged();
                    }
                    if (selItemChanged)
                    {
                        InternalSelectedItemsChanged();
                    }
                    // A single full repaint shows the new page, focus and selection together.
                    InvalidateAllItems();
                }
            }
        }

        /// <summary>
        /// Mirrors Page Down: it moves the first visible row and the focus back by one page,
        /// stopping at the start of the loaded entries.
        /// </summary>
        private void ListView_OnKeyDownPageUp(KeyEventArgs e)
        {
            if (m_LoadedEntries.Count == 0)
            {
                // nothing left to do
                return;
            }

            bool bControl = (0 != (e.Modifiers & Keys.Control));
            bool bShift = (0 != (e.Modifiers & Keys.Shift));

            // The load reaches m_iNumberOfVisibleRows - 1 rows above the focus, which is a full
            // page ending at the focus, plus the anchor under Shift.
            bool forceNarrowContext =
                ((false == m_LoadedEntries.ContainsKey(m_focusedMessage))
                    || (bShift && (false == m_LoadedEntries.ContainsKey(m_anchoredItem))));
            if (forceNarrowContext)
            {
                // seek to the bookmark if necessary
                if (false == m_LoadedEntries.ContainsKey(m_focusedMessage))
                {
                    try
                    {
                        ScrollSeekBookmark(m_focusedMessage);
                    }
                    catch (System.Exception)
                    {
                    }
                }

                // load the minimum context we need to continue on
                using (ForceRangeLoad loader = new ForceRangeLoad(
                    this,
                    new SpecialLogMessageRelativeLoaded(m_focusedMessage, -(m_iNumberOfVisibleRows - 1)),
                    new SpecialLogMessageRelativeLoaded(m_focusedMessage, 0),
                    bShift ? new SpecialLogMessageRelativeLoaded(m_anchoredItem, 0) : null))
                {
                    if (false == loader.WaitForRangeToLoad())
                    {
                        return;
                    }
                }
            }


            EnsureItemVisible(m_focusedMessage);
            {
                LogMessage newSelItem = m_focusedMessage; ;
                {
                    LogMessage newFirstVisibleMsg = m_firstVisibleMsg;
                    {
                        // The first MoveNext consumes the start item, so up to
                        // m_iNumberOfVisibleRows further steps move one row earlier each; for
                        // example, with 20 rows the first visible row 120 becomes 100.
                        var iterFV = m_LoadedEntries.GetEnumeratorAt(newFirstVisibleMsg, FilteredReader.EScanDirection.BACKWARD);
                        iterFV.MoveNext();
                        for (int scroll = 0; scroll < m_iNumberOfVisibleRows; ++scroll)
                        {
                            if (false == iterFV.MoveNext())
                            {
                                break;
                            }
                            newFirstVisibleMsg = iterFV.Current;
                        }

                        // The focus steps back by the same page count, so its position on the page
                        // is kept unless the start of the data cuts the move short.
                        var iterSI = m_LoadedEntries.GetEnumeratorAt(newSelItem, FilteredReader.EScanDirection.BACKWARD);
                        iterSI.MoveNext();
                        for (int scroll = 0; scroll < m_iNumberOfVisibleRows; ++scroll)
                        {
                            if (false == iterSI.MoveNext())
                            {
                                break;
                            }
                            newSelItem = iterSI.Current;
                        }

                        bool selItemChanged = false;
                        bool setAnchor = true;
                        // Going backward, rows below the anchor are unselected unless they are the
                        // target, and every other row from the old focus up to the target is
                        // selected.
                        if (bShift)
                        {
                            for (var iter = m_LoadedEntries.GetEnumeratorAt(m_focusedMessage, FilteredReader.EScanDirection.BACKWARD);
                                iter.MoveNext();)
                            {
                                LogMessage curItem = iter.Current;
                                // A negative distance from curItem to the anchor means curItem
                                // lies below the anchor.
                                if ((m_LoadedEntries.distance(curItem, m_anchoredItem) < 0)
                                    && (false == curItem.equals(newSelItem)))
                                {
                                    InternalClearSelectedItem(curItem, InvalidateFlags.FLAG_NO_INVALIDATE);
                                }
                                else
                                {
                                    InternalSelectItem(curItem, InvalidateFlags.FLAG_NO_INVALIDATE);
                                }
                                selItemChanged = true;
                                if (curItem.equals(newSelItem))
                                {
                                    break;
                                }
                            }
                            setAnchor = false;
                        }
                        else if (false == bControl)
                        {
                            // Clearing without per-row repaint is enough here because every row is
                            // invalidated at the end.
                            m_SelectedItems.Clear();
                            InternalSelectItem(newSelItem, InvalidateFlags.FLAG_NO_INVALIDATE);
                            selItemChanged = true;
                        }

                        if (false == m_firstVisibleMsg.equals(newFirstVisibleMsg))
                        {
                            // the anchor is moving
                            m_firstVisibleMsg = newFirstVisibleMsg;
                            try
                            {
                                ScrollSeekTopIndex();
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                        else
                        {
                            // When the top row could not move back, the start of the loaded data
                            // was reached and the leading loading row is shown.
                            m_bShowLeadingLoadingRow = true;
                        }

                        bool selItemMatches = m_focusedMessage.equals(newSelItem);
                        if (false == selItemMatches)
                        {
                            m_focusedMessage = newSelItem;
                            if (setAnchor)
                            {
                                m_anchoredItem = m_focusedMessage;
                            }
                            InternalFocusedItemChanged();
                        }
                        if (selItemChanged)
                        {
                            InternalSelectedItemsChanged();
                        }
                        // One full repaint shows the moved page and the updated focus and
                        // selection.
                        InvalidateAllItems();
                    }
                }
            }
        }

        /// <summary>
        /// Handles three forms of End. Ctrl+Shift extends the selection to the last loaded row
        /// after loading to end of data. Ctrl alone jumps to the end, or reseeks when the end has
        /// not been reached. Plain or Shift End moves the focus to the bottom row of the current
        /// page.
        /// </summary>
        private void ListView_OnKeyDownEnd(KeyEventArgs e)
        {
            if (m_LoadedEntries.Count == 0)
            {
                // nothing left to do
                return;
            }

            bool bControl = (0 != (e.Modifiers & Keys.Control));
            bool bShift = (0 != (e.Modifiers & Keys.Shift));

            // Inside this branch Shift is already known to be held.
            if (bControl && bShift)
            {
                // explicit intended user request:
                // go to the end of file, restore our selection to
                // the bottom of the file
                // if the file has not finished loading, wait until
                // the loading is complete and attempt
                // to contextualize the load.
                // if the file contextualizing fails,
                // restore our selection
                // to the bottom of whatever the reader has returned
                // to us

                bool forceNarrowContext =
                    ((false == m_LoadedEntries.ContainsKey(m_focusedMessage))
                        || (bShift && (false == m_LoadedEntries.ContainsKey(m_anchoredItem)))
                        || (false == m_LoadedEntries.IsLoadedEOD));
                if (forceNarrowContext)
                {
                    // seek to the bookmark if necessary
                    if (false == m_LoadedEntries.ContainsKey(m_focusedMessage))
                    {
                        try
                        {
                            ScrollSeekBookmark(m_focusedMessage);
                        }
                        catch (System.Exception)
                        {
                        }
                    }

                    // load the minimum context we need to continue on
                    using (ForceRangeLoad loader = new ForceRangeLoad(
                        this,
                        new SpecialLogMessageRelativeLoaded(m_focusedMessage, 0),
                        new SpecialLogMessageEndLoaded(),
                        bShift ? new SpecialLogMessageRelativeLoaded(m_anchoredItem, 0) : null))
                    {
                        if (false == loader.WaitForRangeToLoad())
                        {
                            return;
                        }
                    }
                }


                // back() is the last loaded row. It is brought into view, and if it already has
                // the focus there is nothing to extend.
                EnsureItemVisible(m_LoadedEntries.back());
                if (m_LoadedEntries.back().equals(m_focusedMessage))
                {
                    // nothing left to do
                    return;
                }

                {
                    // The walk runs from the focus to the last loaded row without an early exit.
                    // Rows above the anchor are unselected, except the final row, and the rest are
                    // selected, each repainted as it changes.
                    var iter = m_LoadedEntries.GetEnumeratorAt(m_focusedMessage, FilteredReader.EScanDirection.FORWARD);
                    while (iter.MoveNext())
                    {
                        LogMessage curItem = iter.Current;
                        if ((m_LoadedEntries.distance(m_anchoredItem, curItem) < 0)
                            && (false == curItem.equals(m_LoadedEntries.back())))
                        {
                            InternalClearSelectedItem(curItem, InvalidateFlags.FLAG_INVALIDATE);
                        }
                        else
                        {
                            InternalSelectItem(curItem, InvalidateFlags.FLAG_INVALIDATE);
                        }
                    }
                    InternalSelectedItemsChanged();
                }

                // The old focus row is repainted before the focus moves to the last row, and the
                // new focus row after.
                InvalidateItem(m_focusedMessage);
                m_focusedMessage = m_LoadedEntries.back();
                InvalidateItem(m_focusedMessage);
                InternalFocusedItemChanged();
            }
            else if (bControl)
            {
                // hit end and display as much as possible bottom aligned
                // single selection.
                // if the file is not fully loaded, go until possible and then
                // scroll to the end
                if (m_LoadedEntries.IsLoadedEOD)
                {
                    if (false == IsItemVisible(m_LoadedEntries.back()))
                    {
                        LogMessage newFirstVisibleMsg = m_LoadedEntries.back();
                        var iter = m_LoadedEntries.GetEnumeratorAt(newFirstVisibleMsg, FilteredReader.EScanDirection.BACKWARD);
                        // The first MoveNext returns back() itself and the loop makes
                        // m_iNumberOfVisibleRows steps in all, so the new top is
                        // m_iNumberOfVisibleRows - 1 rows above the end; with 20 rows and the last
                        // row at 999, rows 980 to 999 are shown.
                        for (int scroll = (m_iNumberOfVisibleRows - 1); iter.MoveNext() && (scroll >= 0); --scroll)
                        {
                            newFirstVisibleMsg = iter.Current;
                        }

                        m_firstVisibleMsg = newFirstVisibleMsg;
                        try
                        {
                            ScrollSeekTopIndex();
                        }
                        catch (System.Exception)
                        {
                        }

                        // Only the focus and the anchor move to the last row in this branch; the
                        // selected set is left as it was.
                        m_focusedMessage = m_LoadedEntries.back();
                        m_anchoredItem = m_focusedMessage;
                        InvalidateAllItems();
                    }
                    else
                    {
                        // When the last row is already visible, no scrolling is needed, and only
                        // the old and new focus rows are repainted.
                        InvalidateItem(m_focusedMessage);
                        m_focusedMessage = m_LoadedEntries.back();
                        m_anchoredItem = m_focusedMessage;
                        InvalidateItem(m_focusedMessage);
                    }
                    InternalFocusedItemChanged();
                    InvalidateAllItems();
                }
                else
                {
                    // EOD not found, scroll to the bottom
                    // of what we've got
                    m_firstVisibleMsg = null;
                    m_focusedMessage = null;
                    m_anchoredItem = null;
                    try
                    {
                        ScrollSeekBounds(false);
                    }
                    catch (System.Exception)
                    {
                    }

                    InternalFocusedItemChanged();
                    InvalidateAllItems();
                }
            }
            else
            {
                // hit end and display as much as possible bottom aligned
                // single selection.

                bool forceNarrowContext =
                    ((false == m_LoadedEntries.ContainsKey(m_focusedMessage))
                        || (bShift && (false == m_LoadedEntries.ContainsKey(m_anchoredItem))));
                if (forceNarrowContext)
                {
                    // seek to the bookmark if necessary
                    if (false == m_LoadedEntries.ContainsKey(m_focusedMessage))
                    {
                        try
                        {
                            ScrollSeekBookmark(m_focusedMessage);
                        }
                        catch (System.Exception)
                        {
                        }
                    }

                    // load the minimum context we need to continue on
                    using (ForceRangeLoad loader = new ForceRangeLoad(
                        this,
                        new SpecialLogMessageRelativeLoaded(m_focusedMessage, 0),
                        new SpecialLogMessageRelativeLoaded(m_focusedMessage, m_iNumberOfVisibleRows - 1),
                        bShift ? new SpecialLogMessageRelativeLoaded(m_anchoredItem, 0) : null))
                    {
                        if (false == loader.WaitForRangeToLoad())
                        {
                            return;
                        }
                    }
                }


                EnsureItemVisible(m_focusedMessage);
                {
                    LogMessage newSelItem = m_focusedMessage;
                    {
                        // dist is the focus's row within the page, minus one while the leading
                        // loading row is shown, then clamped to 0 through m_iNumberOfVisibleRows -
                        // 1.
                        int dist = m_LoadedEntries.distance(m_firstVisibleMsg, newSelItem);
                        if (IsShowingLeadingLoadingItem())
                        {
                            --dist;
                        }
                        dist = Math.Max(dist, 0);
                        dist = Math.Min(dist, m_iNumberOfVisibleRows - 1);

                        var iterSI = m_LoadedEntries.GetEnumeratorAt(newSelItem, FilteredReader.EScanDirection.FORWARD);
                        iterSI.MoveNext();
                        // The focus advances m_iNumberOfVisibleRows - dist - 1 rows to reach the
                        // page's bottom line; with 20 rows, the first visible row at 100 and the
                        // focus at 105, dist is 5 and the focus moves 14 rows to 119.
                        for (int scroll = 0; scroll < (m_iNumberOfVisibleRows - dist - 1); ++scroll)
                        {
                            if (false == iterSI.MoveNext())
                            {
                                break;
                            }
                            newSelItem = iterSI.Current;
                        }

                        bool setAnchor = true;
                        // Shift applies the same anchor rule as Page Down over the rows from the
                        // old focus to the new one, repainting each row as it changes.
                        if (bShift)
                        {
                            var iter = m_LoadedEntries.GetEnumeratorAt(m_focusedMessage, FilteredReader.EScanDirection.FORWARD);
                            while (iter.MoveNext())
                            {
                                LogMessage curItem = iter.Current;
                                if ((m_LoadedEntries.distance(m_anchoredItem, curItem) < 0)
                                    && (false == curItem.equals(newSelItem)))
                                {
                                    InternalClearSelectedItem(curItem, InvalidateFlags.FLAG_INVALIDATE);
                                }
                                else
                                {
                                    InternalSelectItem(curItem, InvalidateFlags.FLAG_INVALIDATE);
                                }
                                if (curItem.equals(newSelItem))
                                {
                                    break;
                                }
                            }
                            setAnchor = false;
                        }
                        else
                        {
                            // Without Shift the selection becomes just the new row. Ctrl was ruled
                            // out earlier, so this is plain End.
                            InternalClearSelectedItemsWithInvalidate();
                            InternalSelectItem(newSelItem, InvalidateFlags.FLAG_INVALIDATE);
                        }
                        // The selection notification fires even when the focus is already on the
                        // bottom row, just before the early return.
                        InternalSelectedItemsChanged();
                        if (newSelItem.equals(m_focusedMessage))
                        {
                            // nothing left to do
                            return;
                        }

                        // Both the old and new focus rows are repainted, and the anchor follows
                        // the focus unless Shift is held.
                        InvalidateItem(m_focusedMessage);
                        m_focusedMessage = newSelItem;
                        if (setAnchor)
                        {
                            m_anchoredItem = m_focusedMessage;
                        }
                        InvalidateItem(m_focusedMessage);
                        InternalFocusedItemChanged();
                    }
                }
            }
        }
        #endregion

    }
}
