/*
 * Handles the log window's toolbar and menu commands for filters, searches, the global time range
 * and context attribute reports. Filter changes go through PushThisFilterOntoUndoStack, which
 * pushes the named, ad hoc and combined XML onto m_filterStringStack1. They then stop the reader
 * thread, reset the loaded entries, selection and focus, and restart the worker around the last
 * focused timestamp. Searches build a FilteredReader into m_interfaceSearchReader and pass through
 * searchCommonAgainToolStripMenuItem_Click into searchInInterfaceThread, which either moves focus
 * within the loaded entries or replaces them with the single match and wakes the worker. Time
 * range commands put their limits as a "lo|hi" string in a throwaway menu item's Tag and hand it
 * to SetGlobalTimeRangeLimits.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace PELMEDEX.LogViewer
{
	public partial class LogWindow : System.Windows.Forms.Form
	{
        #region Toolstrip Filter Handlers

        /// <summary>
        /// Disables every sub-filter of the current named filter and replaces the ad hoc filter
        /// with an empty AND. It then reloads the log from the last focused time.
        /// </summary>
        private void filterClearAllToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The reader thread is stopped before the filter stack and loaded entries change,
                // so the worker never reads while they are rebuilt. Both the success path and the
                // catch restart it.
                kill_log_read_thread();

                // Parses the current named filter XML. A null result is turned into an exception
                // so the catch reports it and still restarts the worker.
                ILogFilter filter = ILogFilter.create_from_xml(m_filterStringStack1.CurrentNamedXml);
                if (filter == null)
                    throw new Exception("An internal error occurred while adjusting your filters");

                // Only a container has sub-operations. Each one is switched off rather than
                // removed, so the named filters stay in the XML and can be enabled again. A filter
                // that is not a container is pushed unchanged.
                if (filter is ILogFilterContainer)
                {
                    List<ILogFilter> subOperations = new List<ILogFilter>();
                    (filter as ILogFilterContainer).get_sub_operations(subOperations);
                    foreach (ILogFilter operation in subOperations)
                    {
                        operation.enabled = false;
                    }
                }

                // Pushes the disabled named filter with a new empty AND as the ad hoc part.
                // PushThisFilterOntoUndoStack optimizes both and builds the combined XML from
                // them.
                PushThisFilterOntoUndoStack(filter, new LogFilterOperatorAnd());

                // Bumping the numbering schema marks message numbering from the previous filter as
                // stale before the loaded entries are cleared.
                m_uCurrentNumberingSchema++;
                m_LoadedEntries.Clear();
                m_SelectedItems.Clear();
                // Clearing the known beginning and end of data makes them be found again under the
                // new filter, since the messages at either end may now be filtered out.
                m_LoadedEntries.knownBOD = null;
                m_LoadedEntries.knownEOD = null;
                // Chooses where the worker starts reading. With no focused timestamp it seeks to
                // the beginning; otherwise it seeks to that time, so the view reopens near the
                // message the user was on.
                if (m_LastFocusedTimestamp == null)
                {
                    // the editor doesn't know when the log started,
                    // but it does know when the global filter starts
                    m_InterfaceReadThreadTask = LogReaderThreadInfo.ETask.eTaskSeekBegin;
                    m_InterfaceReadThreadTime = null;
                }
                else
                {
                    m_InterfaceReadThreadTask = LogReaderThreadInfo.ETask.eTaskSeekTime;
                    m_InterfaceReadThreadTime = new MessageTimestamp(m_LastFocusedTimestamp);
                }
                // Focus, first visible row and anchor are dropped because the messages they
                // pointed to belonged to the cleared entries.
                m_firstVisibleMsg = null;
                m_focusedMessage = null;
                m_anchoredItem = m_focusedMessage;
                // The range update and invalidations repaint the emptied list and notify focus and
                // selection listeners before the worker is restarted.
                UpdateLogTimestampRange(m_tmWholeLogStart, m_tmWholeLogEnd);
                InvalidateAllItems();
                InternalFocusedItemChanged();
                InternalSelectedItemsChanged();
                // The no-rows and loading-row flags are reset so the list shows neither an
                // empty-log state nor leftover loading rows while the worker refills it.
                m_bLogHasNoRows = false;
                m_bShowLeadingLoadingRow = false;
                m_bShowTrailingLoadingRow = false;
                rebuild_all_filter_objects_and_start_worker_thread();
            }
            catch (Exception x)
            {
                // The worker was stopped at the top of the try, so it is restarted here too even
                // though the filter change failed.
                ShowStandardException(x, "An error occurred while changing the filter.");
                rebuild_all_filter_objects_and_start_worker_thread();
            }
        }

        /// <summary>
        /// Maps the clicked trace level menu item to a level and adds it as a trace level filter
        /// through add_current_message_to_filter_common.
        /// </summary>
        private void filterSetTraceLevel_Click(object sender, System.EventArgs e)
        {
            try
            {
                byte tracelevel;

                // Levels run from 100 for all messages down to 10 for critical errors; a lower
                // number keeps fewer, more severe messages. Other menu items carry their level in
                // Tag, which must convert to a byte.
                if (sender == filterSetTraceLevelAllToolStripMenuItem)
                    tracelevel = 100;
                else if (sender == filterSetTraceLevelVerboseToolStripMenuItem)
                    tracelevel = 99;
                else if (sender == filterSetTraceLevelNotesToolStripMenuItem)
                    tracelevel = 80;
                else if (sender == filterSetTraceLevelStatusToolStripMenuItem)
                    tracelevel = 60;
                else if (sender == filterSetTraceLevelWarningToolStripMenuItem)
                    tracelevel = 40;
                else if (sender == filterSetTraceLevelErrorToolStripMenuItem)
                    tracelevel = 20;
                else if (sender == filterSetTraceLevelCriticalToolStripMenuItem)
                    tracelevel = 10;
                else
                    tracelevel = Convert.ToByte((sender as System.Windows.Forms.ToolStripMenuItem).Tag);

                add_current_message_to_filter_common(new LogFilterOnTraceLevel(tracelevel), true, true);
            }
            catch (Exception x)
            {
                ShowStandardException(x, "An error occurred while setting the trace level filter");
            }
        }

        /// <summary>
        /// Enables every item after the first in an ad hoc bank's drop-down only when that
        /// drop-down's Tag holds a stored StringPair. Item 0 keeps its state, and any error is
        /// ignored so the menu still opens.
        /// </summary>
        private void bankAdHoc_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                ToolStripDropDown sourceMenu = sender as ToolStripDropDown;
                for (int i = 1; i < sourceMenu.Items.Count; i++)
                {
                    sourceMenu.Items[i].Enabled = sourceMenu.Tag != null && sourceMenu.Tag is Helpers.StringPair;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stores the current named and ad hoc filter XML as one pair in the Tag of bank 1, 2 or 3,
        /// chosen by the clicked item's integer Tag, and marks that bank's button as full.
        /// </summary>
        private void bankAdHoc_BankIt(object sender, System.EventArgs e)
        {
            try
            {
                Helpers.StringPair filters =
                    new Helpers.StringPair(
                        m_filterStringStack1.CurrentNamedXml,
                        m_filterStringStack1.CurrentAdHocXml);

                // The Tag must be a boxed int; any other type throws and is reported by the catch.
                // A value outside 1 to 3 matches no case and changes nothing.
                switch ((int)(sender as ToolStripMenuItem).Tag)
                {
                    case 1:
                        buttonBankAdHoc1ToolStripButton.Text = @"Stored Filter 1 (Full)";
                        buttonBankAdHoc1ToolStripButton.Image = resources.GetObject("briefcase_document.Image") as System.Drawing.Image;
                        // The pair lives in the drop-down's Tag, which bankAdHoc_Opening and
                        // bankAdHoc_SetIt read.
                        buttonBankAdHoc1ToolStripDropDown.Tag = filters;
                        break;

                    case 2:
                        buttonBankAdHoc2ToolStripButton.Text = @"Stored Filter 2 (Full)";
                        buttonBankAdHoc2ToolStripButton.Image = resources.GetObject("briefcase_document.Image") as System.Drawing.Image;
                        buttonBankAdHoc2ToolStripDropDown.Tag = filters;
                        break;

                    case 3:
                        buttonBankAdHoc3ToolStripButton.Text = @"Stored Filter 3 (Full)";
                        buttonBankAdHoc3ToolStripButton.Image = resources.GetObject("briefcase_document.Image") as System.Drawing.Image;
                        buttonBankAdHoc3ToolStripDropDown.Tag = filters;
                        break;
                }
            }
            catch (Exception x)
            {
                ShowStandardException(x, "An error occurred while operating on the filter");
            }
        }

        /// <summary>
        /// Empties bank 1, 2 or 3, chosen by the clicked item's integer Tag. The drop-down Tag goes
        /// back to null, which disables its items on the next opening.
        /// </summary>
        private void bankAdHoc_ClearIt(object sender, System.EventArgs e)
        {
            try
            {
                switch ((int)(sender as ToolStripMenuItem).Tag)
                {
                    case 1:
                        buttonBankAdHoc1ToolStripButton.Text = @"Stored Filter 1 (Empty)";
                        buttonBankAdHoc1ToolStripButton.Image = resources.GetObject("briefcase_empty.Image") as System.Drawing.Image;
                        buttonBankAdHoc1ToolStripDropDown.Tag = null;
                        break;

                    case 2:
                        buttonBankAdHoc2ToolStripButton.Text = @"Stored Filter 2 (Empty)";
                        buttonBankAdHoc2ToolStripButton.Image = resources.GetObject("briefcase_empty.Image") as System.Drawing.Image;
                        buttonBankAdHoc2ToolStripDropDown.Tag = null;
                        break;

                    case 3:
                        buttonBankAdHoc3ToolStripButton.Text = @"Stored Filter 3 (Empty)";
                        buttonBankAdHoc3ToolStripButton.Image = resources.GetObject("briefcase_empty.Image") as System.Drawing.Image;
                        buttonBankAdHoc3ToolStripDropDown.Tag = null;
                        break;
                }
            }
            catch (Exception x)
            {
                ShowStandardException(x, "An error occurred while operating on the filter");
            }
        }

        /// <summary>
        /// Applies the filter pair stored in the bank whose drop-down owns the clicked item.
        /// </summary>
        private void bankAdHoc_SetIt(object sender, System.EventArgs e)
        {
            try
            {
                ToolStripMenuItem senderMenuItem = sender as ToolStripMenuItem;
                // The item's Owner is the drop-down that carries the stored pair in its Tag.
                ToolStrip senderWidget = senderMenuItem.Owner as ToolStrip;
                Helpers.StringPair pair = senderWidget.Tag as Helpers.StringPair;

                // An empty bank only beeps, and no filter is changed.
                if (pair == null)
                {
                    System.Media.SystemSounds.Beep.Play();
                    return;
                }

                // A temporary menu item carries the pair in its Tag, because
                // filterApplySavedFilterCommonToolStripMenuItem_Click reads the pair from its
                // sender.
                ToolStripMenuItem menuItem = new ToolStripMenuItem();
                menuItem.Tag = pair;

                filterApplySavedFilterCommonToolStripMenuItem_Click(menuItem, new EventArgs());
            }
            catch (Exception x)
            {
                ShowStandardException(x, "An error occurred while operating on the filter");
            }
        }

        #endregion // Toolstrip Filter Handlers

        #region Toolstrip Seek Handlers

        /// <summary>
        /// Searches for the clicked item's message type from the focused message, skipping that
        /// message itself.
        /// </summary>
        private void searchOnMsgTypeToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            searchOnMsgTypeToolStripMenuItem_Click(sender, null, true);
        }
		/// <summary>
		/// Makes the given message type the current one in both the forward and backward lists. It
		/// then searches for that type in the item's own direction, from startItem, or from the
		/// focused message when startItem is null.
		/// </summary>
		private void searchOnMsgTypeToolStripMenuItem_Click(object sender, BinLogBookmark startItem, bool dontMatchCurrentMessage)
		{
            try
            {
                SearchMsgTypeToolStripMenuItem amSearch = sender as SearchMsgTypeToolStripMenuItem;

                // Only a SearchMsgTypeToolStripMenuItem carries a message type and direction, so
                // any other sender is reported as an error.
                if (amSearch == null)
                    throw new Exception("sender is not an expected type");

                // Both lists are unchecked and then the item with the same Name is checked in
                // each, which keeps the forward and backward choices in step. A name missing from
                // either list throws and is reported.
                foreach (ToolStripMenuItem item in searchForwardOnMsgTypeFilterToolStripMenuItem.DropDownItems)
                    item.Checked = false;
                foreach (ToolStripMenuItem item2 in searchBackwardOnMsgTypeFilterToolStripMenuItem.DropDownItems)
                    item2.Checked = false;

                (searchForwardOnMsgTypeFilterToolStripMenuItem.DropDownItems[amSearch.Name] as ToolStripMenuItem).Checked = true;
                (searchBackwardOnMsgTypeFilterToolStripMenuItem.DropDownItems[amSearch.Name] as ToolStripMenuItem).Checked = true;
                searchMsgTypeToolStripButton.Image = amSearch.Image;

                // With no rows, the chosen type and button image are still updated, but no search
                // runs.
                if (m_bLogHasNoRows)
                    return;

                // A new search reader over the interface cursor replaces any previous search, so
                // later search-again commands repeat this message type search.
                m_interfaceSearchReader = new FilteredReader();
                m_interfaceSearchReader.source = m_interfaceLogCursor;
                {
                    ILogFilter[] filter_pair = new ILogFilter[1];
                    filter_pair[0] = new LogFilterOnUserMsgType(amSearch.m_msgType);
                    m_interfaceSearchReader.filter = filter_pair[0];
                }
                // The direction comes from the clicked item, so an item taken from the backward
                // list searches backward.
                searchCommonAgainToolStripMenuItem_Click(sender, startItem, dontMatchCurrentMessage, amSearch.m_direction);
            }
            catch (Exception x)
            {
                ShowStandardException(x, "An error occurred while searching for the message type.");
            }
		}

        /// <summary>
        /// Finds the first message of the chosen type in the whole log by starting at the log's
        /// first message.
        /// </summary>
        private void searchFirstMsgTypeToolStripButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (m_bLogHasNoRows)
                    return;

                BinLogBookmark starting_bookmark = null;
                // When the loaded entries reach the beginning of data, their front bookmark is the
                // first message. Otherwise an unfiltered forward scan of the interface cursor with
                // no start bookmark finds it.
                if (m_LoadedEntries.IsLoadedBOD)
                {
                    starting_bookmark = m_LoadedEntries.bookmark_front();
                }
                else
                {
                    LogMessage found_it = new LogMessage();
                    if (m_interfaceSearchThreadCtrl.do_search(
                            m_interfaceLogCursor,
                            null,
                            found_it,
                            false,
                            FilteredReader.EScanDirection.eScanForward))
                    {
                        starting_bookmark = found_it.bookmark().clone();
                    }
                }
                
                // If no first message was found, nothing is searched.
                if (starting_bookmark == null)
                    return;

                // Passing false lets the first message itself match, so a log that opens with the
                // chosen type stops there instead of at the type's second occurrence.
                searchNextMsgTypeToolStripButton_Click(starting_bookmark, false);
            }
            catch (Exception x)
            {
                ShowStandardException(x, "An error occurred while seeking");
            }
        }

        /// <summary>
        /// Searches backward for the checked message type from the focused message, skipping that
        /// message.
        /// </summary>
        private void searchPrevMsgTypeToolStripButton_Click(object sender, System.EventArgs e)
        {
            searchPrevMsgTypeToolStripButton_Click(null, true);
        }
        /// <summary>
        /// Uses the checked item of the backward list. When no item is checked, the command does
        /// nothing.
        /// </summary>
        private void searchPrevMsgTypeToolStripButton_Click(BinLogBookmark startItem, bool dontMatchCurrentMessage)
        {
            try
            {
                ToolStripMenuItem chosenMenu = null;
                foreach (ToolStripMenuItem menu in searchBackwardOnMsgTypeFilterToolStripMenuItem.DropDownItems)
                {
                    if (menu.Checked)
                    {
                        chosenMenu = menu;
                        break;
                    }
                }
                if (chosenMenu == null)
                    return;

                searchOnMsgTypeToolStripMenuItem_Click(chosenMenu, startItem, dontMatchCurrentMessage);
            }
            catch (Exception x)
            {
                ShowStandardException(x, "An error occurred while seeking");
            }
        }

        /// <summary>
        /// Selects a message type for later searches without searching. The clicked item's Tag
        /// names the matching item in the forward list, whose check and image are then mirrored in
        /// both lists. Errors, such as a name that is not in the list, are ignored.
        /// </summary>
        private void searchOnMsgTypeSetTypeToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                ToolStripMenuItem sourceMenu = sender as ToolStripMenuItem;

                ToolStripMenuItem selectedItem = searchForwardOnMsgTypeFilterToolStripMenuItem.DropDownItems[sourceMenu.Tag as string] as ToolStripMenuItem;

                foreach (ToolStripMenuItem item in searchForwardOnMsgTypeFilterToolStripMenuItem.DropDownItems)
                    item.Checked = false;
                foreach (ToolStripMenuItem item2 in searchBackwardOnMsgTypeFilterToolStripMenuItem.DropDownItems)
                    item2.Checked = false;

                (searchForwardOnMsgTypeFilterToolStripMenuItem.DropDownItems[selectedItem.Name] as ToolStripMenuItem).Checked = true;
                (searchBackwardOnMsgTypeFilterToolStripMenuItem.DropDownItems[selectedItem.Name] as ToolStripMenuItem).Checked = true;
                searchMsgTypeToolStripButton.Image = selectedItem.Image;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Searches forward for the checked message type from the focused message, skipping that
        /// message.
        /// </summary>
        private void searchNextMsgTypeToolStripButton_Click(object sender, System.EventArgs e)
        {
            searchNextMsgTypeToolStripButton_Click(null, true);
        }
        /// <summary>
        /// Same as the backward version, but reads the checked item of the forward list, so the
        /// search runs in that item's direction.
        /// </summary>
        private void searchNextMsgTypeToolStripButton_Click(BinLogBookmark startItem, bool dontMatchCurrentMessage)
        {
            try
            {
                ToolStripMenuItem chosenMenu = null;
                foreach (ToolStripMenuItem menu in searchForwardOnMsgTypeFilterToolStripMenuItem.DropDownItems)
                {
                    if (menu.Checked)
                    {
                        chosenMenu = menu;
                        break;
                    }
                }
                if (chosenMenu == null)
                    return;

                searchOnMsgTypeToolStripMenuItem_Click(chosenMenu, startItem, dontMatchCurrentMessage);
            }
            catch (Exception x)
            {
                ShowStandardException(x, "An error occurred while seeking");
            }
        }

        /// <summary>
        /// Mirror of searchFirstMsgTypeToolStripButton_Click from the end. It starts at the last
        /// message and searches backward, with that message allowed to match.
        /// </summary>
        private void searchLastMsgTypeToolStripButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (m_bLogHasNoRows)
                    return;

                BinLogBookmark starting_bookmark = null;
                // With the end of data loaded, the back bookmark is the last message. Otherwise an
                // unfiltered backward scan with no start bookmark finds it.
                if (m_LoadedEntries.IsLoadedEOD)
                {
                    starting_bookmark = m_LoadedEntries.bookmark_back();
                }
                else
                {
                    LogMessage found_it = new LogMessage();
                    if (m_interfaceSearchThreadCtrl.do_search(
                            m_interfaceLogCursor,
                            null,
                            found_it,
                            false,
                            FilteredReader.EScanDirection.eScanBackward))
                    {
                        starting_bookmark = found_it.bookmark().clone();
                    }
                }
                
                if (starting_bookmark == null)
                    return;

                searchPrevMsgTypeToolStripButton_Click(starting_bookmark, false);
            }
            catch (Exception x)
            {
                ShowStandardException(x, "An error occurred while seeking");
            }
        }

		internal void searchForwardToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
            searchCommonToolStripMenuItem_Click(sender, e, FilteredReader.EScanDirection.eScanForward);
		}
		internal void searchBackwardToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
            searchCommonToolStripMenuItem_Click(sender, e, FilteredReader.EScanDirection.eScanBackward);
		}
		/// <summary>
		/// Shows the find dialog, prefilled from the last search. On OK with non-empty text, it
		/// builds a string filter into m_interfaceSearchReader and searches from the focused
		/// message, skipping it. The dialog may change the direction passed in.
		/// </summary>
		private void searchCommonToolStripMenuItem_Click(object sender, System.EventArgs e, FilteredReader.EScanDirection eDirection)
		{
			try
			{
                if (m_bLogHasNoRows)
                    return;

                // Thread id 0 stands for no focused message. It disables the restrict-to-thread
                // option and keeps the thread filter from being added.
                UInt64 uCurrentThreadId = 0;
                if (m_focusedMessage != null)
                    uCurrentThreadId = m_focusedMessage.thread_id();
                FindStringDialog frmDlg = new FindStringDialog();
                frmDlg.Icon = this.Icon;

                frmDlg.SearchDirection = eDirection;
                frmDlg.SearchText = m_SearchDlgLastText;
                frmDlg.filterModeFlags = m_SearchDlgLastModeFlags;
                // Format flags start from the function name setting and carry over only the
                // ignore-sequence-errors flag from the last search; the other last format flags
                // are not restored.
                frmDlg.filterFormatFlags = m_bShowFunctionName ? LogFilterOnString.EMatchFormatFlag.SEARCH_VS_FUNCTION_NAME_TAG : 0;
                if ((LogFilterOnString.EMatchFormatFlag.HARDCODED__IGNORE_SEQUENCE_ERRORS & m_SearchDlgLastFormatFlags) > 0)
                    frmDlg.filterFormatFlags |= LogFilterOnString.EMatchFormatFlag.HARDCODED__IGNORE_SEQUENCE_ERRORS;
                if (uCurrentThreadId == 0)
                    frmDlg.DisableControls(LogFilterOnString.EMatchModeFlag.HARDCODED__RESTRICT_TO_THREAD);

                // Cancel or empty text leaves the previous search reader and the saved settings as
                // they were.
                if (frmDlg.ShowDialog() == DialogResult.OK
                    && frmDlg.SearchText != null && frmDlg.SearchText != String.Empty)
                {
                    eDirection = frmDlg.SearchDirection;
                    m_SearchDlgLastText = frmDlg.SearchText;
                    m_SearchDlgLastModeFlags = frmDlg.filterModeFlags;
                    m_SearchDlgLastFormatFlags = frmDlg.filterFormatFlags;

                    // Saves the case, regex and ignore-sequence choices to the main form's
                    // configuration. Any failure here, including a parent that is not an
                    // MDIMainForm, is ignored so the search still runs.
                    try {
                        (MdiParent as MDIMainForm).Config.logWindowConfig.FindDlgICase = (LogFilterOnString.EMatchModeFlag.IGNORE_TAG_CASE & m_SearchDlgLastModeFlags) > 0;
                        (MdiParent as MDIMainForm).Config.logWindowConfig.FindDlgRegExp = (LogFilterOnString.EMatchModeFlag.PATTERN_IS_REGEX_TAG & m_SearchDlgLastModeFlags) > 0;
                        (MdiParent as MDIMainForm).Config.logWindowConfig.FindDlgIgnoreInvalidSeq = (LogFilterOnString.EMatchFormatFlag.HARDCODED__IGNORE_SEQUENCE_ERRORS & m_SearchDlgLastFormatFlags) > 0;
                    }
                    catch (Exception)
                    { }

                    m_interfaceSearchReader = new FilteredReader();
                    m_interfaceSearchReader.source = m_interfaceLogCursor;

                    ILogFilter new_filter = null;
                    // Restricting to a thread needs both the flag and a focused message; the
                    // string filter is then ANDed with a thread id filter. Example: with the flag
                    // set and the focused message on thread 42, only messages from thread 42 that
                    // contain the text match.
                    if ((LogFilterOnString.EMatchModeFlag.HARDCODED__RESTRICT_TO_THREAD & m_SearchDlgLastModeFlags) > 0
                        && uCurrentThreadId > 0)
                    {
                        new_filter = new LogFilterOperatorAnd(
                                        new LogFilterOnString(frmDlg.SearchText, frmDlg.filterModeFlags, frmDlg.filterFormatFlags),
                                        new LogFilterOnThreadId(uCurrentThreadId));
                    }
                    else
                    {
                        new_filter = new LogFilterOnString(frmDlg.SearchText, frmDlg.filterModeFlags, frmDlg.filterFormatFlags);
                    }

                    m_interfaceSearchReader.filter = new_filter;
                    // A null start makes searchInInterfaceThread begin at the focused message, and
                    // true skips that message so the search moves on from it.
                    searchCommonAgainToolStripMenuItem_Click(sender, null, true, eDirection);
                }
			}
            catch (Exception x)
			{
                ShowStandardException(x, "An exception was caught while setting up the search operation");
			}
		}

        internal void searchForwardAgainToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
            searchCommonAgainToolStripMenuItem_Click(sender, null, true, FilteredReader.EScanDirection.eScanForward);
		}
        internal void searchBackwardAgainToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
            searchCommonAgainToolStripMenuItem_Click(sender, null, true, FilteredReader.EScanDirection.eScanBackward);
		}
        /// <summary>
        /// Repeats the search held in m_interfaceSearchReader in the given direction. When no
        /// search has been set up yet, it opens the find dialog instead, which comes back here once
        /// a reader exists.
        /// </summary>
        private void searchCommonAgainToolStripMenuItem_Click(object sender, BinLogBookmark startItem, bool dontMatchCurrentMessage, FilteredReader.EScanDirection eDirection)
		{
            if (m_bLogHasNoRows)
                return;

			if (m_interfaceSearchReader == null)
			{
				searchCommonToolStripMenuItem_Click(sender, new EventArgs(), eDirection);
				return;
			}
            searchInInterfaceThread(m_interfaceSearchReader, startItem, dontMatchCurrentMessage, eDirection);
		}

        #endregion // Toolstrip Seek Handlers

        #region Toolstrip Global Time Range Handlers

        /// <summary>
        /// Lets the user pick both global time limits in a dialog and applies them through
        /// SetGlobalTimeRangeLimits.
        /// </summary>
        private void buttonGlobalTimeRangeSet_Click(object sender, System.EventArgs e)
        {
            try
            {
                global_time_range_dialog new_dlg = new global_time_range_dialog();
                // The dialog gets the whole-log range, the current clamps and the time zone
                // settings, so it can show both the bounds and the present choice.
                new_dlg.initialize(
                    m_tmWholeLogStart.m_time.m_TimeValue,
                    m_tmWholeLogEnd.m_time.m_TimeValue,
                    m_tmGlobalTimeClampLo.m_TimeValue,
                    m_tmGlobalTimeClampHi.m_TimeValue,
                    TimeZoneOption,
                    LogTimeZoneOffset,
                    MyTimeZoneOffset);
                // The dialog icon is built from a bitmap with cyan made transparent. Any failure
                // only leaves the default icon.
                try
                {
                    System.Drawing.Bitmap icon_bm = resources.GetObject("time_range.Image") as System.Drawing.Bitmap;
                    icon_bm.MakeTransparent(Color.Cyan);
                    IntPtr hIcon = icon_bm.GetHicon();
                    Icon the_ICO = Icon.FromHandle(hIcon);
                    new_dlg.Icon = the_ICO;
                }
                catch (Exception) { }

                if (DialogResult.OK == new_dlg.ShowDialog())
                {
                    // SetGlobalTimeRangeLimits takes its limits from its sender's Tag as "lo|hi",
                    // so a throwaway menu item carries them. For example, limits 1000 and 2000
                    // give the Tag "1000|2000".
                    ToolStripMenuItem asMenu = new ToolStripMenuItem();
                    asMenu.Tag = String.Format("{0}|{1}", new_dlg.global_time_clamp_lo(), new_dlg.global_time_clamp_hi());
                    asMenu.Text = "Dummy tool strip item";
                    SetGlobalTimeRangeLimits(asMenu, new EventArgs());
                }
            }
            catch (Exception x)
            {
                ShowStandardException(x, "An error occurred while adjusting the time range filter.");
            }
        }

        /// <summary>
        /// Sets the low limit to the timestamp of the first selected message. With nothing
        /// selected, it only beeps.
        /// </summary>
        private void buttonGlobalTimeRangeSetBegin_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (m_SelectedItems.Count == 0)
                {
                    System.Media.SystemSounds.Beep.Play();
                    return;
                }
                
                MessageTimestamp lo_stamp = m_SelectedItems[0].timestamp();
                ToolStripMenuItem asMenu = new ToolStripMenuItem();
                // Only the low side is filled, as in "1000|"; the empty high side is left for
                // SetGlobalTimeRangeLimits to handle.
                asMenu.Tag = String.Format("{0}|", lo_stamp.m_time.m_TimeValue);
                asMenu.Text = "Dummy tool strip item";
                SetGlobalTimeRangeLimits(asMenu, new EventArgs());
            }
            catch (Exception x)
            {
                ShowStandardException(x, "An error occurred while adjusting the time range filter.");
            }
        }

        /// <summary>
        /// Sets the high limit to the timestamp of the last selected message. With nothing
        /// selected, it only beeps.
        /// </summary>
        private void buttonGlobalTimeRangeSetEnd_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (m_SelectedItems.Count == 0)
                {
                    System.Media.SystemSounds.Beep.Play();
                    return;
                }
                
                MessageTimestamp hi_stamp = m_SelectedItems[m_SelectedItems.Count - 1].timestamp();
                ToolStripMenuItem asMenu = new ToolStripMenuItem();
                // Only the high side is filled, as in "|2000"; the empty low side is left for
                // SetGlobalTimeRangeLimits to handle.
                asMenu.Tag = String.Format("|{0}", hi_stamp.m_time.m_TimeValue);
                asMenu.Text = "Dummy tool strip item";
                SetGlobalTimeRangeLimits(asMenu, new EventArgs());
            }
            catch (Exception x)
            {
                ShowStandardException(x, "An error occurred while adjusting the time range filter.");
            }
        }

        /// <summary>
        /// Removes the clamp by setting the range from the whole-log start to
        /// REALLY_HIGH_TIME_VALUE.
        /// </summary>
        private void buttonGlobalTimeRangeUnset_Click(object sender, System.EventArgs e)
        {
            try
            {
                ToolStripMenuItem asMenu = new ToolStripMenuItem();
                asMenu.Tag = String.Format("{0}|{1}", m_tmWholeLogStart.m_time.m_TimeValue, REALLY_HIGH_TIME_VALUE);
                asMenu.Text = "Dummy tool strip item";
                SetGlobalTimeRangeLimits(asMenu, new EventArgs());
            }
            catch (Exception x)
            {
                ShowStandardException(x, "An error occurred while adjusting the time range filter.");
            }
        }

        #endregion // Toolstrip Global Time Range Handlers

        #region Toolstrip Filter Handlers

        /// <summary>
        /// Rebuilds the saved filters list each time it opens, so it matches the current toggled
        /// saved filters. An empty list shows a "(none)" entry, and errors are ignored so the menu
        /// still opens.
        /// </summary>
        private void filterSavedFiltersToolStripMenuItem_DropDownOpening(object sender, System.EventArgs e)
        {
            try
            {
                filterSavedFiltersToolStripMenuItem.DropDownItems.Clear();
                append_toggled_saved_filters(filterSavedFiltersToolStripMenuItem);
                if (filterSavedFiltersToolStripMenuItem.DropDownItems.Count == 0)
                    filterSavedFiltersToolStripMenuItem.DropDownItems.Add("(none)");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Applies a filter pair from the sender's Tag, where First is the named filter XML and
        /// Second is the ad hoc XML. It then reloads the log from the last focused time.
        /// </summary>
        private void filterApplySavedFilterCommonToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                ToolStripMenuItem theMenu = sender as ToolStripMenuItem;
                // A sender without a StringPair Tag is reported through the outer catch before
                // anything changes.
                if (theMenu == null || theMenu.Tag == null || !(theMenu.Tag is Helpers.StringPair))
                    throw new ArgumentNullException("The menu item data is not a string pair, which is unexpected at this time");

                // Pushing parses both XML strings, and parsing the resulting combined XML checks
                // it. A failure in either is reported and returns before the reader thread is
                // stopped.
                try
                {
                    Helpers.StringPair filterPair = theMenu.Tag as Helpers.StringPair;
                    PushThisFilterOntoUndoStack(filterPair.First, filterPair.Second);
                    ILogFilter discard = ILogFilter.create_from_xml(m_filterStringStack1.CurrentCombinedXml);
                }
                catch (Exception x)
                {
                    ShowStandardException(
                        x,
                        "There was a problem creating the filter object for your new filter specification. The current filter was left unchanged.");
                    return;
                }

                // From here the reset matches filterClearAllToolStripMenuItem_Click. The worker
                // stops, numbering is bumped, the loaded entries, selection and known ends are
                // cleared, and reading restarts at the beginning or at the last focused time.
                kill_log_read_thread();

                m_uCurrentNumberingSchema++;
                m_bLogHasNoRows = false;
                m_bShowLeadingLoadingRow = false;
                m_bShowTrailingLoadingRow = false;
                m_LoadedEntries.Clear();
                m_SelectedItems.Clear();
                m_LoadedEntries.knownBOD = null;
                m_LoadedEntries.knownEOD = null;
                if (m_LastFocusedTimestamp == null)
                {
                    // the editor doesn't know when the log started,
                    // but it does know when the global filter starts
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
                InvalidateAllItems();
                InternalFocusedItemChanged();
                InternalSelectedItemsChanged();
                // Called only after all the state above is reset, so the restarted worker sees the
                // cleared entries and the chosen seek task.
                rebuild_all_filter_objects_and_start_worker_thread();
            }
            catch (Exception x)
            {
                ShowStandardException(x, "An error occurred setting your saved filter");
            }
        }

        #endregion // Toolstrip Filter Handlers

        #region Search Dialog Stuff

        // returns true if the match was within the reader's predicate
        private bool searchInInterfaceThread(FilteredReader reader, BinLogBookmark searchStart, bool dontMatchCurrentMessage, FilteredReader.EScanDirection eDirection)
        {
            // Runs the search on the interface thread and shows the match. The result is true once
            // a match is shown, whether it was already loaded or the view was reloaded around it.
            // It stays false when there are no rows, no reader, no match or an error.
            bool foundItInLoadedNow = false;
            try
            {
                if (m_bLogHasNoRows)
                    return false;
                if (reader == null)
                    return false;
                // The wait cursor and the two Update calls repaint the windows before the blocking
                // search. Every exception is caught, so the cursor is reset at the end on every
                // path past this point.
                Cursor.Current = Cursors.WaitCursor;

                MDIMainForm mdi_main = MdiParent as MDIMainForm;
                if (mdi_main != null)
                    mdi_main.Update();
                this.Update();

                LogMessage itFound = new LogMessage();
                // The search starts at the given bookmark, or else at a clone of the focused
                // message's bookmark, or else with null.
                BinLogBookmark searchStartBookmark = searchStart;
                if (searchStartBookmark == null && m_focusedMessage != null)
                    searchStartBookmark = m_focusedMessage.bookmark().clone();
                // No match sets the status label and throws ArgumentOutOfRangeException, which the
                // catch turns into a beep.
                if (!m_interfaceSearchThreadCtrl.do_search(reader, searchStartBookmark, itFound, dontMatchCurrentMessage, eDirection))
                {
                    SetStatusBarLabel("Match not found");
                    throw new ArgumentOutOfRangeException();
                }

                // A match already among the loaded entries only moves focus, anchor and selection
                // to it and scrolls it into view. The loaded range stays as it is.
                if (m_LoadedEntries.ContainsKey(ref itFound))
                {
                    foundItInLoadedNow = true;
                    if (m_focusedMessage != null)
                        InvalidateItem(m_focusedMessage);
                    m_focusedMessage = itFound;
                    m_anchoredItem = m_focusedMessage;
                    InternalFocusedItemChanged();
                    InternalClearSelectedItemsWithInvalidate();
                    InternalSelectItem(itFound, InvalidateFlags.FLAG_INVALIDATE);
                    EnsureItemVisible(itFound);
                    InternalSelectedItemsChanged();
                }

                // A match outside the loaded range replaces the whole range with just that
                // message. Cancelling the worker first stops it adding rows to the range being
                // replaced, and the bumped numbering schema marks the older numbering as stale.
                if (!foundItInLoadedNow)
                {
                    // NOTE: because we aborted the search, we must replace the worker's loaded range with
                    // only the item found item
                    m_workerThreadReaderControl.cancel_operation();
                    m_uCurrentNumberingSchema++;
                    foundItInLoadedNow = true;
                    m_firstVisibleMsg = itFound;
                    m_LoadedEntries.Clear();
                    // The found message gets fresh MsgItemData before it becomes the only loaded
                    // entry.
                    itFound.item_data(new MsgItemData());
                    m_LoadedEntries.add_front(itFound);
                    m_bLogHasNoRows = false;
                    m_bShowLeadingLoadingRow = false;
                    m_bShowTrailingLoadingRow = false;
                    m_focusedMessage = itFound;
                    m_anchoredItem = m_focusedMessage;
                    m_SelectedItems.Clear();
                    // Selection uses FLAG_NO_INVALIDATE because InvalidateAllItems repaints
                    // everything right after.
                    InternalSelectItem(m_firstVisibleMsg, InvalidateFlags.FLAG_NO_INVALIDATE);
                    InvalidateAllItems();
                    InternalSelectedItemsChanged();
                    InternalFocusedItemChanged();
                    // and post a worker command to request more items
                    m_InterfaceReadThreadTask = LogReaderThreadInfo.ETask.eTaskNormal;
                    m_InterfaceReadThreadTime = null;
                    // Setting the wake-up event lets the worker pick up the normal task set just
                    // above and load rows around the match.
                    m_workerThreadWakeUp.Set();
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                System.Media.SystemSounds.Beep.Play();
            }
            catch (OverflowException)
            {
                // An OverflowException is treated as messages with out-of-order times, so the user
                // gets a beep and the warning from GetTimeOutOfOrderWarning.
                System.Media.SystemSounds.Beep.Play();
                ShowStandardException(GetTimeOutOfOrderWarning());
            }
            catch (ApplicationException x)
            {
                // An error message that mentions utf, in any case, is taken as an invalid utf-8
                // sequence, and the user is pointed at the search dialog's ignore-sequence option.
                // Other application errors get the standard report.
                if (x.Message.IndexOf("utf", StringComparison.InvariantCultureIgnoreCase) > -1)
                {
                    MessageBox.Show(
                        "The log reading caught an exception while operating on an invalid utf-8 sequence.  You should consider checking the "
                        + " appropriate box in the search dialog to ignore invalid sequences (and also fix the subsystem that created the message).",
                        "PELMEDEX Log Viewer",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
                else {
                    ShowStandardException(x, "An exception was caught while searching for the item");
                }
            }
            catch (Exception x)
            {
                ShowStandardException(x, "An exception was caught while searching for the item");
            }

            Cursor.Current = Cursors.Default;
            return foundItInLoadedNow;
        }

        #endregion // Search Dialog Stuff

        #region Undo Filter Change Stuff

        /// <summary>
        /// Records a new filter state on m_filterStringStack1: the named and ad hoc XML as given,
        /// plus one combined filter built from both.
        /// </summary>
        private void PushThisFilterOntoUndoStack(ILogFilter namedFilters, ILogFilter adhocFilters)
        {
            // The raw XML is taken before optimizing, so the stack keeps both filters as given
            // even if optimizing changes or removes them.
            String namedFiltersRaw = namedFilters.to_xml();
            String adhocFiltersRaw = adhocFilters.to_xml();

            // Whether each side is an OR is read before optimizing, since optimizing may change
            // the filter or turn it into null.
            bool namedIsOperatorOr = namedFilters is LogFilterOperatorOr;
            bool adhocIsOperatorOr = adhocFilters is LogFilterOperatorOr;

            // filter_optimize may return null, which the branches below treat as no filter on that
            // side.
            namedFilters = Helpers.filter_optimize(namedFilters);
            adhocFilters = Helpers.filter_optimize(adhocFilters);

            string combinedFilter;

            // How the sides combine: with neither side, a no-op filter; with one side, that side
            // alone; with two ORs, an OR of both; with any other pair, an AND of both. Example: a
            // named OR with an ad hoc AND gives the AND of the two.
            if (namedFilters == null && adhocFilters == null)
            {
                combinedFilter = (new LogFilterNoop()).to_xml();
            }
            else if (namedFilters == null)
            {
                combinedFilter = adhocFilters.to_xml();
            }
            else if (adhocFilters == null)
            {
                combinedFilter = namedFilters.to_xml();
            }
            else if (namedIsOperatorOr && adhocIsOperatorOr)
            {
                combinedFilter = Helpers.filter_optimize(new LogFilterOperatorOr(namedFilters, adhocFilters)).to_xml();
            }
            else
            {
                combinedFilter = Helpers.filter_optimize(new LogFilterOperatorAnd(namedFilters, adhocFilters)).to_xml();
            }

            // The raw named and ad hoc XML are pushed together with the combined XML built from
            // their optimized forms.
            m_filterStringStack1.push(namedFiltersRaw, adhocFiltersRaw, combinedFilter);
        }
        /// <summary>
        /// Parses both XML strings and pushes them. A parse that throws or returns null ends in an
        /// exception that reaches the caller, which
        /// filterApplySavedFilterCommonToolStripMenuItem_Click relies on to leave early.
        /// </summary>
        private void PushThisFilterOntoUndoStack(String namedFilterXml, String adhocFilterXml)
        {
            PushThisFilterOntoUndoStack(
                ILogFilter.create_from_xml(namedFilterXml),
                ILogFilter.create_from_xml(adhocFilterXml));
        }
        #endregion // Undo Filter Change Stuff

        #region Context Attribute Reporting Stuff

        /// <summary>
        /// Rebuilds the analyze menu on each opening with one item per context attribute
        /// definition. Each item's Tag is the attribute id as a string, read back by
        /// toolsAnaylzeContextAttribItems_Click. With no definitions it shows a "(none)" item, and
        /// errors are ignored.
        /// </summary>
        private void toolsAnaylzeContextAttribs_DropDownOpening(object sender, System.EventArgs e)
        {
            try
            {
                toolsAnaylzeContextAttribs.DropDownItems.Clear();

                if (m_logContextAttributeDefs.Count == 0)
                {
                    ToolStripMenuItem none_menu = new ToolStripMenuItem("(none)");
                    toolsAnaylzeContextAttribs.DropDownItems.Add(none_menu);
                }
                else
                {
                    foreach (BinLogContextAttribute attrib in m_logContextAttributeDefs)
                    {
                        ToolStripMenuItem attrib_menu = new ToolStripMenuItem(
                            attrib.description(),
                            null,
                            this.toolsAnaylzeContextAttribItems_Click);
                        attrib_menu.Tag = attrib.id().ToString();
                        toolsAnaylzeContextAttribs.DropDownItems.Add(attrib_menu);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion // Context Attribute Reporting Stuff

        #region Delinked Windows Cleanup

        /// <summary>
        /// Drops a closed report window from the list that is searched to find an already open
        /// report for the same attribute.
        /// </summary>
        public void UnlinkContextAttribReportWindow(context_attrib_report_window win)
        {
            m_LinkedContextAttrbReports.Remove(win);
        }

        /// <summary>
        /// Drops the window from m_LinkedDanglingObjectWindows so this log window no longer tracks
        /// it.
        /// </summary>
        public void UnlinkDanglingObjectWindow(DanglingObjectWindow win)
        {
            m_LinkedDanglingObjectWindows.Remove(win);
        }

        /// <summary>
        /// Drops the window from m_LinkedProfileWindows so this log window no longer tracks it.
        /// </summary>
        public void UnlinkProfileWindow(ProfileWindow win)
        {
            m_LinkedProfileWindows.Remove(win);
        }

        #endregion // Delinked Windows Cleanup

        // top toolstrip, "analyze" button, context attributes

        private void toolsAnaylzeContextAttribItems_Click(object sender, System.EventArgs e)
        {
            // Opens the context attribute report for the clicked attribute, or brings an open
            // report for the same id to the front. The Tag string is converted back to a UInt16
            // id.
            try
            {
                ToolStripMenuItem theMenu = sender as ToolStripMenuItem;
                UInt16 attrib_id = Convert.ToUInt16(theMenu.Tag);
                BinLogContextAttribute attrib_def = LookupContextAttributeForId(attrib_id);

                bool build_new_window = true;
                // Allows at most one report per attribute id. The first linked window with that id
                // is activated, and no new one is built.
                foreach (context_attrib_report_window win in m_LinkedContextAttrbReports)
                {
                    if (win.context_attribute_def != null && win.context_attribute_def.id() == attrib_def.id())
                    {
                        win.Activate();
                        build_new_window = false;
                        break;
                    }
                }
                if (build_new_window)
                {
                    String combinedXml = m_filterStringStack1.CurrentCombinedXml;
                    context_attrib_report_window win =
                        new context_attrib_report_window(m_logContextAttributeDefs);
                    win.set_log_title(Helpers.log_file_name_string(m_strFileNamesWithData));
                    // The new window gets its own reader from pseudo_clone_log_reader.
                    // OwnerLogWindow and the list entry tie it to this log window, and
                    // UnlinkContextAttribReportWindow removes that entry.
                    win.set_log_reader(pseudo_clone_log_reader());
                    win.context_attribute_def = attrib_def;
                    win.OwnerLogWindow = this;
                    m_LinkedContextAttrbReports.Add(win);
                    win.MdiParent = MdiParent;
                    win.Show();
                }
            }
            catch (Exception x)
            {
                ShowStandardException(x, "An error occurred while launching the context attribute report.");
            }
        }
	}
}
