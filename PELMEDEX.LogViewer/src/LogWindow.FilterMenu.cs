using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.IO;

namespace PELMEDEX.LogViewer
{
    public partial class LogWindow : System.Windows.Forms.Form
    {
        /// <summary>
        /// Handles the Export command from the file menu
        /// </summary>
        /// <param name="sender">standard</param>
        /// <param name="e">standard</param>
        private void fileExportToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Find the snipper binary in our path
                string sSnipperPath = Helpers.get_snipper_exe();
                // Nothing is prompted or deleted when the snipper cannot be found.
                if (string.IsNullOrEmpty(sSnipperPath))
                {
                    ShowStandardException("Failed to locate the snipper binary in your executable path");
                    return;
                }

                // Create a save file dialog
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.AddExtension = true;
                dlg.CheckPathExists = true;
                dlg.DefaultExt = ".ininlog";
                dlg.Filter = "PELMEDEX Log Files (*.ininlog)|*.ininlog|All Files (*.*)|*.*";
                dlg.SupportMultiDottedExtensions = true;
                dlg.Title = "Export Output File";
                DialogResult dlgres = dlg.ShowDialog(this);
                if (dlgres != DialogResult.OK)
                    return;

                // Get the name of the export log file to create
                string sExportOutputFile = dlg.FileName;

                // Delete any existing files with that name
                try
                {
                    // The output, index and bookmark files are cleared one at a time, each in its
                    // own try, so a failure on one does not stop the others or the export.
                    if (File.Exists(sExportOutputFile))
                        File.Delete(sExportOutputFile);
                }
                catch (Exception) { /* whatever */ }

                // Delete any existing files with that name
                try
                {
                    if (File.Exists(sExportOutputFile + ".ininlog_idx"))
                        File.Delete(sExportOutputFile + ".ininlog_idx");
                }
                catch (Exception) { /* whatever */ }

                // Delete any existing files with that name
                try
                {
                    if (File.Exists(sExportOutputFile + ".ininlog_bkmk"))
                        File.Delete(sExportOutputFile + ".ininlog_bkmk");
                }
                catch (Exception) { /* whatever */ }

                // Write the current filter spec to a temporary file
                string sTempFilterFile = Path.GetTempFileName();
                ILogFilter filterNow = ILogFilter.create_from_xml(m_filterStringStack1.CurrentCombinedXml);
                #region save the elaborate time filter
                // The export only gets a time-range filter when the global clamp actually narrows
                // the whole-log span; an unclamped view exports with the stacked filter alone.
                if ((m_tmGlobalTimeClampLo.m_TimeValue > m_tmWholeLogStart.m_time.m_TimeValue) ||
                    (m_tmGlobalTimeClampHi.m_TimeValue < m_tmWholeLogEnd.m_time.m_TimeValue))
                {
                    // The low bound uses sub-value 0 and the high bound 0xffffffff so every
                    // message sharing the clamp's exact time value falls inside the range at both
                    // ends.
                    LogFilterOnTimeRange timeRange = new LogFilterOnTimeRange(
                        new MessageTimestamp(m_tmGlobalTimeClampLo, 0),
                        new MessageTimestamp(m_tmGlobalTimeClampHi, 0xffffffff));
                    // A null combined filter means no filtering, so the time range becomes the
                    // whole export filter by itself.
                    if (filterNow == null)
                        filterNow = timeRange;
                    else if (!(filterNow is LogFilterOperatorAnd))
                    {
                        // Wrapping a non-AND filter in a new AND keeps its meaning and adds the
                        // time range as a second condition.
                        ILogFilter and = new LogFilterOperatorAnd(filterNow, timeRange);
                        filterNow = and;
                    }
                    else
                    {
                        // An existing AND is extended in place rather than nested, so the exported
                        // spec stays one flat conjunction; this mutates the object parsed from the
                        // stack XML, not the stack itself.
                        LogFilterOperatorAnd and = (filterNow as LogFilterOperatorAnd);
                        List<ILogFilter> filtList = new List<ILogFilter>();
                        and.get_sub_operations(filtList);
                        filtList.Add(timeRange);
                        and.sub_operations = filtList;
                    }
                }
                #endregion
                 
                // The snipper receives a single named filter, "exportFilter", and the --filter
                // argument below must use the same name.
                NamedLogFilters filtSpecForTempFile = new NamedLogFilters();
                IList<NamedLogFilter> lnf = new List<NamedLogFilter>();
                lnf.Add(new NamedLogFilter("exportFilter", filterNow));
                filtSpecForTempFile.filters = lnf;
                // We never want a union filter in this use-case, regardless of what's in the view.
                filtSpecForTempFile.set_property(FILTER_PROP_USE_UNION, "No");

                // The XML is written out and the writer closed before the snipper starts, so the
                // tool reads a complete file.
                string sFilterSpecXml = NamedLogFilters.get_xml_from_filters(filtSpecForTempFile);
                using (StreamWriter writer = new StreamWriter(sTempFilterFile))
                {
                    writer.Write(sFilterSpecXml);
                }

                // Braindead snipper can't handle an empty COMBINED filter, so we need to pass it
                // a filter specification explicitly and get whatever we're passing in-sync with the
                // filter that lays on top of this.  Groan.

                // Pump snipper the filter spec
                StringBuilder sArgs = new StringBuilder();
                // Every path is wrapped in quotes so paths containing spaces reach the snipper as
                // single arguments.
                sArgs.Append(" --out \"");
                sArgs.Append(sExportOutputFile);
                sArgs.Append("\"");
                sArgs.Append(" --filter exportFilter");
                sArgs.Append(" --filter_file \"");
                sArgs.Append(sTempFilterFile);
                sArgs.Append("\"");

                // Pump it the list of input files
                foreach (FileWithData FWD in m_strFileNamesWithData)
                {
                    // Each loaded file is passed with its own --log switch; the decorated name is
                    // used rather than the plain file name.
                    sArgs.Append(" --log \"");
                    sArgs.Append(FWD.decorated_filename);
                    sArgs.Append("\"");
                }
                {
                    // The monitor dialog is modal, so the temporary filter file is deleted only
                    // after the snipper has finished with it.
                    external_app_monitor exMonitorDlg = new external_app_monitor();
                    exMonitorDlg.AppTitle = "Exporting...";
                    exMonitorDlg.AppFileName = sSnipperPath;
                    exMonitorDlg.AppArguments = sArgs.ToString();
                    // The user's "close on success" choice is read from and written back to the
                    // main configuration, so the checkbox persists between exports.
                    exMonitorDlg.AppCloseOnSuccessExit = (this.MdiParent as MDIMainForm).m_config.mainConfig.CloseExternalAppMonitorOnSuccess;
                    exMonitorDlg.ShowDialog();
                    (this.MdiParent as MDIMainForm).m_config.mainConfig.CloseExternalAppMonitorOnSuccess = exMonitorDlg.AppCloseOnSuccessExit;

                    // delete temporary file
                    if (File.Exists(sTempFilterFile))
                        File.Delete(sTempFilterFile);
                }
            }
            catch (Exception ex)
            {
                ShowStandardException(ex, "An error occurred while exporting.");
            }
        }


        private void manageColumnsToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Get cell coloring current state
                string sColoringState = string.Empty;
                // Non-negative values are real column indexes; the regex and filter coloring modes
                // use their own sentinel indexes, and these are mapped back to menu names so the
                // column dialog can restore the choice.
                if (m_colToColor > -1)
                    sColoringState = (m_colInfo.col_definitions()[m_colToColor] as ColumnDef).m_name;
                else if (m_colToColor == COLUMN_COLOR_ON_REGEX_INDEX)
                    sColoringState = COLUMN_COLOR_ON_REGEX_NAME;
                else if (m_colToColor == COLUMN_COLOR_ON_FILTER_INDX)
                    sColoringState = COLUMN_COLOR_ON_FILTER_NAME;

                // Window updates are locked across the dialog and the refresh so the list does not
                // repaint halfway through; an exception skips the unlock.
                LockWindowUpdate(true);
                if (m_colInfo.display_column_change_dialog(this, m_logContextAttributeDefs) == true)
                    RefreshColumnConfig(sColoringState);
                LockWindowUpdate(false);
            }
            catch (Exception ex)
            {
                ShowStandardException(ex, "An internal error occurred while changing the column configuration.");
            }
        }
        internal void colorColumnToolStripMenuSubItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Turn any and all image indicators off
                foreach (ColumnHeader hdr in listView1.m_headerCtrl.Columns)
                {
                    hdr.ImageIndex = -1;
                    Helpers.column_header_bitmap_hack(listView1.m_headerCtrl.Handle, hdr);
                }

                ToolStripDropDownItem item = sender as ToolStripDropDownItem;
                if (item != null)
                {
                    int iIdx = -1;
                    // The menu item text decides the coloring mode; cancelling either dialog
                    // returns before the color tables or the coloring index are touched.
                    if (item.Text == COLUMN_COLOR_ON_REGEX_NAME)
                    {
                        iIdx = COLUMN_COLOR_ON_REGEX_INDEX;
                        List<string> MRU = (this.MdiParent as MDIMainForm).m_config.logWindowConfig.RecentColoringRegexExpressions;
                        color_regex_dialog dlg = new color_regex_dialog();
                        dlg.set_expressions(m_ColoringRegexs);
                        dlg.set_recent_expressions(MRU);
                        if (dlg.ShowDialog(this) == DialogResult.OK)
                        {
                            dlg.get_expressions(m_ColoringRegexs);
                            // The regexes just accepted are moved to the front of the recent list.
                            massage_into_mru_list(m_ColoringRegexs, MRU);
                        }
                        else
                            return;
                    }
                    else if (item.Text == COLUMN_COLOR_ON_FILTER_NAME)
                    {
                        iIdx = COLUMN_COLOR_ON_FILTER_INDX;
                        named_filter_picker_dialog dlg = new named_filter_picker_dialog();
                        dlg.set_expressions(m_filterStringStack1.CurrentNamedXml, m_filterStringStack1.CurrentAdHocXml, m_ColoringFilters);
                        if (dlg.ShowDialog(this) == DialogResult.OK)
                        {
                            dlg.get_expressions(m_ColoringFilters);

                            // Tweak for running on a loading log...
                            // We need to forward any of our new filters onto the log cursor because it might start reading pretty early
                            foreach (NamedLogFilter namedFilter in m_ColoringFilters)
                            {
                                // New coloring filters are initialized against the log cursor
                                // right away, because a log still loading may read rows before the
                                // next full rebuild.
                                ILogFilter iLogFilt = namedFilter.filter;
                                if (iLogFilt != null)
                                {
                                    iLogFilt.initialize(m_interfaceLogCursor);
                                }
                            }
                        }
                        else
                            return;
                    }
                    else if (item.Text != COLUMN_COLOR_NONE_NAME)
                    {
                        // iVisibleIdx counts only columns used in the current log, because the
                        // header control holds only those; j indexes the full definition list.
                        int iVisibleIdx = -1;
                        for (int j = 0; j < m_colInfo.col_definitions().Count; j++)
                        {
                            ColumnDef def1 = m_colInfo.col_definitions()[j] as ColumnDef;
                            if (def1.m_usedInCurrentLog)
                                iVisibleIdx++;

                            if (def1.m_name == item.Text)
                            {
                                iIdx = j;
                                // Put a goofy image indicator up to indicate the current colored column
                                listView1.m_headerCtrl.Columns[iVisibleIdx].ImageIndex = listView1.COLUMN_HEADER_IMAGE_COLORED;
                                Helpers.column_header_bitmap_hack(listView1.m_headerCtrl.Handle, listView1.m_headerCtrl.Columns[iVisibleIdx]);
                                break;
                            }
                        }
                    }
                    // redraw any cells in the column that currently has selective row filters applied
                    m_valueToColorMapper.reset_color_tables();
                    m_colToColor = iIdx;

                    InvalidateAllItems();
                }
            }
            catch (Exception)
            {
                /* Don't let this propagate */
            }
        }

        /// <summary>
        /// Moves the active regexes to the front of the recent list in their current order, without
        /// duplicates, then trims the list. For example, with active [a, b] and recent [b, c, d],
        /// the result is [a, b, c, d].
        /// </summary>
        private void massage_into_mru_list(List<Regex> activeRegexes, List<string> mruRegexList)
        {
            // Remove these values, if they exist already, so we can add them again...
            foreach (Regex regex in activeRegexes)
                mruRegexList.Remove(regex.ToString());
            // Add the regular expressions, inserting them at the front of the list in reverse order...
            for (int i = activeRegexes.Count - 1; i >= 0; i--)
                mruRegexList.Insert(0, activeRegexes[i].ToString());
            // Clip the list to our maximum size...
            while (mruRegexList.Count > IMAGE_CTRL_ADDTOPIC)
                mruRegexList.RemoveAt(mruRegexList.Count - 1);
        }
        private void filterToolStripMenuItem_DropDownOpening(object sender, System.EventArgs e)
        {
            try
            {
                // Undo and redo are shown as enabled only while the menu is open; on close they
                // are turned back on so their shortcut keys still reach the click handlers, which
                // beep when there is nothing to do.
                filterUndoToolStripMenuItem.Enabled = m_filterStringStack1.CanUndo;
                filterRedoToolStripMenuItem.Enabled = m_filterStringStack1.CanRedo;

                // The menu's time-range items follow the enabled state of the matching toolbar
                // buttons.
                filterGlobalTimeRangeSetBegin.Enabled = buttonGlobalTimeRangeSetBegin.Enabled;
                filterGlobalTimeRangeSetEnd.Enabled = buttonGlobalTimeRangeSetEnd.Enabled;
                filterGlobalTimeRangeUnset.Enabled = buttonGlobalTimeRangeUnset.Enabled;
            }
            catch (Exception)
            {
            }
        }
        private void filterToolStripMenuItem_DropDownClosed(object sender, System.EventArgs e)
        {
            try
            {
                filterUndoToolStripMenuItem.Enabled = true;
                filterRedoToolStripMenuItem.Enabled = true;
            }
            catch (Exception)
            {
            }
        }
        private void filterUndoToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (!m_filterStringStack1.CanUndo)
                {
                    System.Media.SystemSounds.Beep.Play();
                }
                else
                {
                    // Change filter and pop stack
                    try
                    {
                        // The new combined XML is parsed only as a test; if it throws, the stack
                        // has already moved but the reader thread and view have not been reset.
                        m_filterStringStack1.undo();
                        ILogFilter test = ILogFilter.create_from_xml(m_filterStringStack1.CurrentCombinedXml);
                    }
                    catch (Exception exc)
                    {
                        ShowStandardException(exc, "There was a problem creating the filter object for your new filter specification.  The current filter was left unchanged");
                        return;
                    }
                    // The reader thread is stopped before the shared view state below is cleared
                    // and rebuilt.
                    kill_log_read_thread();

                    // Increment our numbering schema marker
                    m_uCurrentNumberingSchema++;
                    m_bLogHasNoRows = false;
                    m_bShowLeadingLoadingRow = false;
                    m_bShowTrailingLoadingRow = false;
                    m_LoadedEntries.Clear();
                    m_SelectedItems.Clear();
                    m_LoadedEntries.knownBOD = null;
                    m_LoadedEntries.knownEOD = null;
                    // The new view seeks to the last focused time, so the user stays near the same
                    // place; with no focused time it starts from the beginning.
                    if (m_LastFocusedTimestamp == null)
                    {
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
                    // The anchor is cleared together with focus, since both referred to rows under
                    // the old filter.
                    m_anchoredItem = m_focusedMessage;
                    UpdateLogTimestampRange(m_tmWholeLogStart, m_tmWholeLogEnd);
                    InvalidateAllItems();
                    InternalFocusedItemChanged();
                    InternalSelectedItemsChanged();

                    // The worker thread is restarted last, after every field it reads has been
                    // reset.
                    rebuild_all_filter_objects_and_start_worker_thread();
                }
            }
            catch (Exception ex)
            {
                ShowStandardException(ex, "An error occurred while changing the filter.");
            }
        }
        private void filterRedoToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (!m_filterStringStack1.CanRedo)
                {
                    System.Media.SystemSounds.Beep.Play();
                }
                else
                {
                    // Change filter and pop stack
                    try
                    {
                        // The same reset sequence as undo follows, only stepping the stack
                        // forward.
                        m_filterStringStack1.redo();
                        ILogFilter test = ILogFilter.create_from_xml(m_filterStringStack1.CurrentCombinedXml);
                    }
                    catch (Exception exc)
                    {
                        ShowStandardException(exc, "There was a problem creating the filter object for your new filter specification.  The current filter was left unchanged");
                        return;
                    }
                    kill_log_read_thread();

                    // Increment our numbering schema marker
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

                    rebuild_all_filter_objects_and_start_worker_thread();
                }
            }
            catch (Exception ex)
            {
                ShowStandardException(ex, "An error occurred while changing the filter.");
            }

        }
        private void filterQuickStringToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Visit the search dialog to query the user for a new search...
                FindStringDialog dlg = new FindStringDialog();
                dlg.Text = "Quick String Filter";
                dlg.Icon = this.Icon;
                dlg.DisableDirectionControls();
                dlg.SearchText = m_SearchDlgLastText;
                dlg.filterModeFlags = m_SearchDlgLastModeFlags;
                // The same-thread box is disabled: a quick filter is not tied to the current thread.
                dlg.DisableControls(LogFilterOnString.EMatchModeFlag.SameThread);
                dlg.filterFormatFlags = (m_bShowFunctionName != false) ? LogFilterOnString.EMatchFormatFlag.eMatchFormatShowFuncName : LogFilterOnString.EMatchFormatFlag.eMatchFormatNever;
                // The ignore-sequence choice carries over from the last run, while the
                // function-name format follows the current column setting.
                if ((m_SearchDlgLastFormatFlags & LogFilterOnString.EMatchFormatFlag.eMatchFormatIgnoreSeq) > 0)
                    dlg.filterFormatFlags |= LogFilterOnString.EMatchFormatFlag.eMatchFormatIgnoreSeq;
                // Empty or null search text is treated as a cancel, and the filter stays
                // unchanged.
                if (dlg.ShowDialog(this) == DialogResult.OK && dlg.SearchText != null && dlg.SearchText != string.Empty)
                {
                    // Stash new search specification...
                    m_SearchDlgLastText = dlg.SearchText;
                    m_SearchDlgLastModeFlags = dlg.filterModeFlags;
                    m_SearchDlgLastFormatFlags = dlg.filterFormatFlags;
                    // Saving the search options to the main configuration is best effort; a
                    // failure does not block the filter.
                    try
                    {
                        (this.MdiParent as MDIMainForm).Config.logWindowConfig.FindDlgICase = ((m_SearchDlgLastModeFlags & LogFilterOnString.EMatchModeFlag.eMatchModeIgnoreCase) > 0);
                        (this.MdiParent as MDIMainForm).Config.logWindowConfig.FindDlgRegExp = ((m_SearchDlgLastModeFlags & LogFilterOnString.EMatchModeFlag.eMatchModeRegExp) > 0);
                        (this.MdiParent as MDIMainForm).Config.logWindowConfig.FindDlgIgnoreInvalidSeq = ((m_SearchDlgLastFormatFlags & LogFilterOnString.EMatchFormatFlag.eMatchFormatIgnoreSeq) > 0);
                    }
                    catch (Exception) { }

                    // The quick filter is built from the dialog's live values, which were also
                    // saved above for the next run.
                    ILogFilter filter = new LogFilterOnString(dlg.SearchText, dlg.filterModeFlags, dlg.filterFormatFlags);
                    add_current_message_to_filter_common(filter, false, false);
                }
            }
            catch (Exception ex)
            {
                ShowStandardException(ex, "An error occurred while changing the filter.");
            }
        }

        private void filterConfigDropDownToolStripButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                // LOGIC: If a click on the button actually landed up on its dropdown arrow, then don't do the
                // default config button click handler.
                MDIMainForm mdiWin = this.MdiParent as MDIMainForm;
                if (mdiWin == null)
                    return;
                Point ptCursor = Control.MousePosition;
                ptCursor = mdiWin.toolStrip.PointToClient(ptCursor);
                // Clicks within 13 pixels of the button's right edge count as the drop-down arrow;
                // this threshold must match the one in the DropDownOpening handler.
                int iXDiff = filterConfigDropDownToolStripButton.Bounds.Right - ptCursor.X;
                if (iXDiff < 13)
                    return;
                else
                    // There's this annoying "press" that looks frozen on the button here...  Post a HideDropDown to the
                    // button to see if we can clear that.
                    filterConfigDropDownToolStripButton.HideDropDown();
            }
            catch (Exception)
            {
            }

            // Display the default dialog box
            filterConfigToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// Opening drop-down.  Need to update list of named filters.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void filterConfigDropDownToolStripButton_DropDownOpening(object sender, System.EventArgs e)
        {
            try
            {
                // The menu is cleared before the arrow check, so a click on the button body leaves
                // it empty and no stale list appears.
                filterConfigDropDown.Items.Clear();

                // Only fill the menu when the click landed on the drop-down arrow
                MDIMainForm mdiWin = this.MdiParent as MDIMainForm;
                if (mdiWin == null)
                    return;
                Point ptCursor = Control.MousePosition;
                ptCursor = mdiWin.toolStrip.PointToClient(ptCursor);
                int iXDiff = filterConfigDropDownToolStripButton.Bounds.Right - ptCursor.X;
                if (iXDiff >= 13)
                    return;

                // Get the checked/unchecked images if necessary
                if (m_imageChecked == null)
                {
                    System.Resources.ResourceManager rm = new System.Resources.ResourceManager(typeof(FilterConfigDlg));
                    m_imageChecked = ((System.Drawing.Image)(rm.GetObject("filter_checked.Image")));
                    m_imageUnchecked = ((System.Drawing.Image)(rm.GetObject("filter_unchecked.Image")));
                }

                // Get the current saved filters
                string sNamedXml = m_filterStringStack1.CurrentNamedXml;
                string sAdhocXml = m_filterStringStack1.CurrentAdHocXml;

                // Parse XML to menu items
                bool bFoundItems = false;
                #region Add named named filters to the menu

                // Anything that does not parse to a container, including a null result, simply
                // adds no named items.
                ILogFilterContainer Named = ILogFilter.create_from_xml(sNamedXml) as ILogFilterContainer;
                if (Named != null)
                {
                    List<ILogFilter> filtList = new List<ILogFilter>();
                    Named.get_sub_operations(filtList);
                    for (int i = 0; i < filtList.Count; i++)
                    {
                        ILogFilter iLogFilt = filtList[i];
                        if (iLogFilt != null)
                        {
                            if (iLogFilt is ILogFilterContainer)
                            {
                                // When a filter container is the child of a named filter container, the
                                // only thing that will ever act as the ILF holder of the named filter is
                                // the filter itself.
                                string name = (iLogFilt as ILogFilterContainer).label;
                                bool enabled = (iLogFilt as ILogFilterContainer).is_enabled();
                                if (!string.IsNullOrEmpty(name))
                                {
                                    // The enabled flag is inverted while the tag XML is built, so
                                    // the stored spec is the toggled state the item applies when
                                    // clicked, then put back so the live filter is unchanged. The
                                    // same pattern repeats in every branch below.
                                    iLogFilt.enabled = !enabled;
                                    ToolStripMenuItem item = new ToolStripMenuItem(name,
                                        enabled ? m_imageChecked : m_imageUnchecked,
                                        new System.EventHandler(this.filterApplySavedFilterCommonToolStripMenuItem_Click));
                                    item.Checked = enabled;
                                    item.ImageTransparentColor = Color.Cyan;
                                    // The tag pairs the toggled named XML with the unchanged
                                    // ad-hoc XML; ad-hoc items below pair the other way round.
                                    item.Tag = new Helpers.StringPair(Named.to_xml(), sAdhocXml);
                                    filterConfigDropDown.Items.Add(item);
                                    bFoundItems = true;
                                    iLogFilt.enabled = enabled;
                                }
                            }
                            else if (iLogFilt is LogFilterOperatorNot)
                            {
                                // When a filter under a not is being managed by a named filter container, the
                                // label gets put in the parent (as you can't set properties on a not operation,
                                // sadly, but you can get at them...)
                                ILogFilter lf = (iLogFilt as LogFilterOperatorNot).sub_operation;
                                if (lf is ILogFilterContainer)
                                {
                                    // When a filter container is the child of a named filter container, the
                                    // only thing that will ever act as the ILF holder of the named filter is
                                    // the filter itself.
                                    string name = (lf as ILogFilterContainer).label;
                                    bool enabled = (lf as ILogFilterContainer).is_enabled();
                                    if (!string.IsNullOrEmpty(name))
                                    {
                                        lf.enabled = !enabled;
                                        ToolStripMenuItem item = new ToolStripMenuItem(name,
                                            enabled ? m_imageChecked : m_imageUnchecked,
                                            new System.EventHandler(this.filterApplySavedFilterCommonToolStripMenuItem_Click));
                                        item.Checked = enabled;
                                        item.ImageTransparentColor = Color.Cyan;
                                        item.Tag = new Helpers.StringPair(Named.to_xml(), sAdhocXml);
                                        filterConfigDropDown.Items.Add(item);
                                        bFoundItems = true;
                                        lf.enabled = enabled;
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                #region Add ad-hoc/history named filters to the menu
                // IMPORTANT:  Since it used to be possible to save AdHoc filters, they may still
                //              be kicking around out there.  We'll only list them if they're
                //              named (which implies that they're a save AdHoc filter) and we'll
                //              tag the item as an adhoc filter, which we'll use to allow the
                //              context menu in the list view to know that this is a special
                //              filter that can be restored to the current filter only.
                //              
                //              IT IS BOGUS and should never be retagged.
                ILogFilterContainer Adhoc = ILogFilter.create_from_xml(sAdhocXml) as ILogFilterContainer;
                if (Adhoc != null)
                {
                    List<ILogFilter> filtList = new List<ILogFilter>();
                    Adhoc.get_sub_operations(filtList);
                    for (int i = 0; i < filtList.Count; i++)
                    {
                        ILogFilter iLogFilt = filtList[i];
                        if (iLogFilt != null)
                        {
                            if (iLogFilt is ILogFilterContainer)
                            {
                                string name = (iLogFilt as ILogFilterContainer).label;
                                bool enabled = (iLogFilt as ILogFilterContainer).is_enabled();
                                if (!string.IsNullOrEmpty(name))
                                {
                                    // NAMED adhoc filters...
                                    iLogFilt.enabled = !enabled;
                                    ToolStripMenuItem item = new ToolStripMenuItem(name,
                                        enabled ? m_imageChecked : m_imageUnchecked,
                                        new System.EventHandler(this.filterApplySavedFilterCommonToolStripMenuItem_Click));
                                    item.Checked = enabled;
                                    item.ImageTransparentColor = Color.Cyan;
                                    item.Tag = new Helpers.StringPair(sNamedXml, Adhoc.to_xml());
                                    filterConfigDropDown.Items.Add(item);
                                    bFoundItems = true;
                                    iLogFilt.enabled = enabled;
                                }
                            }
                            else if (iLogFilt is LogFilterOperatorNot)
                            {
                                // When a filter under a not is being managed by a named filter container, the
                                // label gets put in the parent (as you can't set properties on a not operation,
                                // sadly, but you can get at them...)
                                ILogFilter lf = (iLogFilt as LogFilterOperatorNot).sub_operation;
                                if (lf is ILogFilterContainer)
                                {
                                    // When a filter container is the child of a named filter container, the
                                    // only thing that will ever act as the ILF holder of the named filter is
                                    // the filter itself.
                                    string name = (lf as ILogFilterContainer).label;
                                    bool enabled = (lf as ILogFilterContainer).is_enabled();
                                    if (!string.IsNullOrEmpty(name))
                                    {
                                        // NAMED adhoc filters, negated...
                                        lf.enabled = !enabled;
                                        ToolStripMenuItem item = new ToolStripMenuItem(name,
                                            enabled ? m_imageChecked : m_imageUnchecked,
                                            new System.EventHandler(this.filterApplySavedFilterCommonToolStripMenuItem_Click));
                                        item.Checked = enabled;
                                        item.ImageTransparentColor = Color.Cyan;
                                        item.Tag = new Helpers.StringPair(sNamedXml, Adhoc.to_xml());
                                        filterConfigDropDown.Items.Add(item);
                                        bFoundItems = true;
                                        lf.enabled = enabled;
                                    }
                                }
                            }
                        }
                    }
                }

                #endregion
                // The placeholder has no click handler, so choosing it does nothing.
                if (bFoundItems == false)
                    filterConfigDropDown.Items.Add("(no named filters)");
            }
            catch (Exception)
            {
            }
        }
        public void set_current_adhoc_filter(ILogFilter ilf)
        {
            try
            {
                // The reader thread stops before the filters change; if an exception occurs later,
                // it is restarted on the current filter.
                kill_log_read_thread();
                // We need to modify our existing filter to include the specified filter along with the named filters only
                // If the adhoc filter includes named filters, we need to throw those away, otherwise we'll end up repopping those
                // filters again.  No need to be rude, however.
                ILogFilter namedFilter = ILogFilter.create_from_xml(m_filterStringStack1.CurrentNamedXml);
                // A named or ad-hoc spec that does not parse is treated as an internal error, and
                // the filter stack is left untouched.
                if (namedFilter == null)
                    throw new Exception("An internal error occurred while adjusting your filters");
                if (namedFilter is ILogFilterContainer)
                {
                    // Hack all of the filters to be OFF
                    List<ILogFilter> namedFilters = new List<ILogFilter>();
                    (namedFilter as ILogFilterContainer).get_sub_operations(namedFilters);
                    // The named filters are kept but all switched off, so only the new ad-hoc
                    // filter affects the view.
                    foreach (ILogFilter filt in namedFilters)
                        filt.enabled = false;
                }

                ILogFilter adhoc = ILogFilter.create_from_xml(m_filterStringStack1.CurrentAdHocXml);
                if (adhoc == null)
                    throw new Exception("An internal error occurred while adjusting your filters");
                if (adhoc is ILogFilterContainer)
                {
                    List<ILogFilter> adhocFilters = new List<ILogFilter>();
                    (adhoc as ILogFilterContainer).get_sub_operations(adhocFilters);

                    // Hack all of the filters to be OFF
                    foreach (ILogFilter filt in adhocFilters)
                        filt.enabled = false;

                    if (ilf is ILogFilterContainer)
                    {
                        adhocFilters.Add(ilf);
                    }
                    else
                    {
                        // A filter that is not a container is wrapped in a labelled AND, because
                        // menu entries and toggling depend on a container with a label.
                        LogFilterOperatorAnd andOp = new LogFilterOperatorAnd(ilf);
                        andOp.label = "(remoted)";
                        adhocFilters.Add(andOp);
                    }

                    (adhoc as ILogFilterContainer).sub_operations = adhocFilters;
                }

                // The combined result is pushed so this change can be undone like any other.
                PushThisFilterOntoUndoStack(namedFilter, adhoc);
                // Increment our numbering schema marker
                m_uCurrentNumberingSchema++;
                m_LoadedEntries.Clear();
                m_SelectedItems.Clear();
                m_LoadedEntries.knownBOD = null;
                m_LoadedEntries.knownEOD = null;
                if (m_LastFocusedTimestamp == null)
                {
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
                m_bLogHasNoRows = false;
                m_bShowLeadingLoadingRow = false;
                m_bShowTrailingLoadingRow = false;
                rebuild_all_filter_objects_and_start_worker_thread();
            }
            catch (Exception ex)
            {
                ShowStandardException(ex, "An error occurred while changing the filter.");
                rebuild_all_filter_objects_and_start_worker_thread();
            }
        }
        public void refresh_log()
        {
            // Reuses the toolbar button's click handler, so both routes run the same refresh code.
            refreshLogToolStripButton.PerformClick();
        }


        public void rescan_bookmarks()
        {
            try
            {
                bool bRebuildFilters = false;

                // A successful reload from disk replaces the in-memory copy; local bookmark
                // changes are read back only when nothing new came from disk.
                if (m_rawLogFile.refresh_persisted_bookmarks())
                {
                    m_bookmarksDirtyDisk = false;
                    bRebuildFilters = true;

                    // Scan user bookmarks and save off a COPY of them
                    m_userBookmarks.Clear();
                    // The bookmarks are copied one by one into the user list, which was cleared
                    // first so none are listed twice.
                    add_persisted_bookmarks(m_rawLogFile, m_userBookmarks);

                    // Force redraw (without cache)
                    InvalidateAllItems();
                }
                else if (m_bookmarksDirtyMemory)
                {
                    read_bookmark_file();
                    bRebuildFilters = true;
                }

                // See if any bookmark filters exist in the current filter, and warn if they do...
                if(bRebuildFilters && filter_contains_bookmark_matcher(m_filterStringStack1.CurrentCombinedXml))
                    MessageBox.Show(this, "The bookmarks have been refreshed and your current filter includes bookmark matches.  Consider refreshing your search.", "Bookmarks Refreshed",MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                ShowStandardException(ex, "An error occurred while rescanning bookmarks.");
            }
        }
        
        internal void capture_filter_config_state_info(FilterConfigDlg.StateInfo stateInfo)
        {
            m_filterConfigStateInfo = stateInfo;
        }

        private void filterConfigToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Get a top-level filter dialog
                FilterConfigDlg dlgFilter = (this.MdiParent as MDIMainForm).get_filter_config_dialog(true);
                if (dlgFilter == null)
                    throw new Exception("The filter configuration dialog could not be opened.");

                // Show a configuration dialog...
                dlgFilter.set_log_window_owner(this, false, m_filterStringStack1.CurrentNamedXml, m_filterStringStack1.CurrentAdHocXml,
                    new FilterConfigDlg.FilterApplyHandler(this.filterConfigToolStripMenuItem_OnApply), m_filterConfigStateInfo);
            }
            catch (Exception ex)
            {
                ShowStandardException(ex, "An error occurred while showing the filter configuration dialog.");
            }
        }
        private void filterConfigToolStripMenuItem_OnApply(ILogFilter namedFilterObject, ILogFilter adhocFilterObject)
        {
            try
            {
                kill_log_read_thread();
                try
                {
                    // When the push fails, the reader thread is restarted on the old filter, so
                    // the view keeps working unchanged.
                    PushThisFilterOntoUndoStack(namedFilterObject, adhocFilterObject);
                }
                catch (Exception exc)
                {
                    ShowStandardException(exc, "There was a problem creating the filter object for your new filter specification.  The current filter was left unchanged");
                    rebuild_all_filter_objects_and_start_worker_thread();
                    return;
                }

                // Increment our numbering schema marker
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

                // Rebuilding and restarting the worker comes only after all view state has been
                // reset for the new filter.
                rebuild_all_filter_objects_and_start_worker_thread();
            }
            catch (Exception exc)
            {
                ShowStandardException(exc, "There was a problem creating the filter object for your new filter specification.  Consider reverting or changing the filter.");
            }
        }

        
    }
    
}
