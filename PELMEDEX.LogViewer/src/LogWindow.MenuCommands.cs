/*
 * Implements the log window's menu commands. Drop-down "Opening" handlers sync check marks and
 * enabled states from the window's fields just before a menu shows. Click handlers cover several
 * areas: toggling display options, the bookmarks dialog, quick string filters, creating and
 * refreshing histogram child windows, changing the font, clipboard copy and paste-to-jump, cloning
 * the window, opening the next or latest log of a numbered file series, and deleting the shown log
 * files. Most handlers catch every exception and report it through ShowStandardException, so a
 * failing command shows a message instead of ending the program. Linked child windows are kept in
 * lists on this window; the series and delete commands read and change the file list
 * m_strFileNamesWithData.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.Security;
using System.Text.RegularExpressions;

namespace PELMEDEX.LogViewer
{
    public partial class LogWindow : Form
    {
        #region Menu-driven operations
        /// <summary>
        /// Builds the right-click menu for the list header with two items, "Manage Columns..." and
        /// "Delete Column", and hooks its Opening event. Any exception during setup is swallowed,
        /// so the header is then left without a working menu.
        /// </summary>
        private void CreateHeaderContextMenu()
        {
            try
            {
                listView1.m_headerCtrl.ContextMenuStrip = new ContextMenuStrip();
                // Item order matters: the delete entry must be added second, because it is looked
                // up by index 1 just below.
                listView1.m_headerCtrl.ContextMenuStrip.Items.Add(
                    new ToolStripMenuItem(
                        "Manage &Columns...", null,
                        new EventHandler(manageColumnsToolStripMenuItem_Click)));
                listView1.m_headerCtrl.ContextMenuStrip.Items.Add(
                    new ToolStripMenuItem(
                        "&Delete Column", null,
                        new EventHandler(deleteSelectedColumn_Click)));
                // We need to give the menu item a name so we can identify it later
                // when the mouse is over a column and we need to enable it.
                listView1.m_headerCtrl.ContextMenuStrip.Items[1].Name = "deleteColumn";

                // The Opening handler runs each time the menu is about to show, so enabling per
                // column happens then rather than here.
                listView1.m_headerCtrl.ContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(
                    HeaderContextMenuStrip_Opening);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Refreshes the View menu from the current state each time it drops down, so check marks
        /// never go stale after the same setting changes through a toolbar button or another path.
        /// </summary>
        internal void viewToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            showFunctionNamesToolStripMenuItem.Checked = m_bShowFunctionName;
            autoRefreshLogToolStripMenuItem.Checked = m_autoRefreshLogTimer.Enabled;
            // Time synchronization needs at least one other LogWindow among the MDI parent's
            // children. With only this window open, the count is 1 and the item is disabled.
            timeSynchroNowToolStripMenuItem.Enabled =
                (MdiParent as MDIMainForm).CountOfChildrenByType(typeof(LogWindow)) > 1;
            manageSmartTagsDrawEmToolStripMenuItem.Checked = m_smartTagDrawnAsInfo;
            // Decrypt starts disabled and is enabled only for a focused message that is encrypted
            // but not yet decrypted. If either check throws, the item stays disabled.
            bool enDec = false;
            try
            {
                if( (m_focusedMessage != null)&&
                    m_focusedMessage.is_encrypted()&&
                    !m_focusedMessage.is_decrypted())
                {
                    enDec = true;
                }
            }
            catch (Exception) { }

            decryptMessageToolStripMenuItem.Enabled = enDec;
        }

        private void searchToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            searchMatchingScopeToolStripMenuItem.Enabled = IsValidJumpToMatchingScope();
        }

        /// <summary>
        /// Checks the one entry in the "color column" submenu that matches m_colToColor, so the
        /// submenu shows which column drives row coloring.
        /// </summary>
        private void colorColumnToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            try
            {
                // m_colToColor uses special index constants for "color by regex" and "color by
                // filter". Any other value of 0 or more is an index into the column definitions,
                // and a remaining negative value falls back to the "none" name.
                string colIndexName = COLUMN_COLOR_NONE_NAME;
                if (m_colToColor == COLUMN_COLOR_ON_REGEX_INDEX)
                {
                    colIndexName = COLUMN_COLOR_ON_REGEX_NAME;
                }
                else if (m_colToColor == COLUMN_COLOR_ON_FILTER_INDX)
                {
                    colIndexName = COLUMN_COLOR_ON_FILTER_NAME;
                }
                else if (m_colToColor > -1)
                {
                    // Indexes col_definitions() directly. An index past the end throws, which the
                    // catch below swallows, leaving the check marks unchanged.
                    colIndexName = (m_colInfo.col_definitions()[m_colToColor] as ColumnDef).m_name;
                }
                // Entries are matched by their visible Text, so a submenu item is checked only if
                // its text equals the chosen name exactly. Separators and other non-menu items are
                // skipped by the null test.
                for (int iItemIndex = 0, iItemCount = colorColumnToolStripMenuItem.DropDownItems.Count;
                    iItemIndex < iItemCount;
                    iItemIndex++)
                {
                    ToolStripMenuItem menuItem =
                        colorColumnToolStripMenuItem.DropDownItems[iItemIndex] as ToolStripMenuItem;
                    if (menuItem != null)
                    {
                        menuItem.Checked = menuItem.Text == colIndexName;
                    }
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Toggles whether function names are shown and keeps the toolbar button's checked state in
        /// step with the menu.
        /// </summary>
        private void showFunctionNamesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            m_bShowFunctionName = !m_bShowFunctionName;
            showFunctionNameToolStripButton.Checked = m_bShowFunctionName;
            // The rows' cached text carries the function names, so it is built again.
            m_itemDataSchemaNum++;
            // Repaints every row so the change shows at once, using the bumped schema number to
            // rebuild the cached text.
            InvalidateAllItems();
        }

        /// <summary>
        /// The detail-context preference belongs to the main form, so the click is forwarded to the
        /// MDI parent's handler with the same sender and arguments.
        /// </summary>
        private void showContextInDetailToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                MDIMainForm mainForm = MdiParent as MDIMainForm;
                mainForm.messageDetailShowContext_Click(sender, e);
            }
            catch (Exception exc)
            {
                ShowStandardException(exc, "Error changing preferences.");
            }
        }

        /// <summary>
        /// Opens the bookmarks dialog. It starts near the first selected row's time when one
        /// exists; otherwise approxStartTime is null.
        /// </summary>
        private void showBookmarksToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                MessageTimestamp nearbyTargetTime = null;
                if (m_SelectedItems.Count > 0)
                {
                    // A new MessageTimestamp is built from the selected item's timestamp rather
                    // than passing that object itself into the dialog.
                    nearbyTargetTime =
                        new MessageTimestamp(m_SelectedItems[0].timestamp());
                }
                show_bookmarks_dialog showBmkForm =
                        new show_bookmarks_dialog(m_EffectiveZoneOffset, TimeZoneOption);
                showBmkForm.bookmarks = m_userBookmarks;
                showBmkForm.approxStartTime = nearbyTargetTime;
                showBmkForm.Icon = Icon;
                DialogResult result = showBmkForm.ShowDialog();
                // The dialog edits m_userBookmarks directly. This flag only records that the
                // in-memory bookmarks changed, and the rows are repainted so bookmark marks
                // update.
                if (showBmkForm.BookmarksAreDirty)
                {
                    m_bookmarksDirtyMemory = true;
                    InvalidateAllItems();
                }
                // DialogResult.Yes means the user chose a bookmark to jump to. A target without a
                // timestamp is ignored, and the jump is only done after the dirty handling above
                // has run.
                if (result == DialogResult.Yes)
                {
                    PersistedBookmark jumpTarget = showBmkForm.bookmarkJumpTarget;
                    if (jumpTarget != null && jumpTarget.timestamp() != null)
                    {
                        JumpToTimestamp(jumpTarget.timestamp(), true);
                    }
                }
            }
            catch (Exception exc)
            {
                ShowStandardException(exc, "Catching exception while showing the bookmarks dialog.");
            }
        }

        /// <summary>
        /// Adds a filter that matches SearchText as a regex against each message's formatted
        /// output. A null or empty string adds nothing.
        /// </summary>
        public void AddQuickStringFilter(string SearchText)
        {
            try
            {
                if (string.IsNullOrEmpty(SearchText))
                {
                    return;
                }
                // The match options mirror what is on screen. Function names are included only
                // while they are shown, so the regex sees the same text the user reads.
                LogFilterOnString.EMatchFormatFlag options =
                    LogFilterOnString.EMatchFormatFlag.ETextOptions_None;
                if (m_bShowFunctionName)
                {
                    options |= LogFilterOnString.EMatchFormatFlag.ETextOptions_IncludeFunctionNames;
                }
                // The "always include parent namespace" option is carried over from the last
                // search dialog's flags. For example, if those flags held that bit, the expression
                // is non-zero, and the new filter gets it too.
                if ((m_SearchDlgLastFormatFlags &
                    LogFilterOnString.EMatchFormatFlag.ETextOptions_AlwaysIncludeParentNamespace) > 0)
                {
                    options |= LogFilterOnString.EMatchFormatFlag.ETextOptions_AlwaysIncludeParentNamespace;
                }
                ILogFilter filter =
                    new LogFilterOnString(
                        SearchText,
                        LogFilterOnString.EMatchModeFlag.EMatchMode_FormattedOutputRegex,
                        options);
                // Both false flags are passed unchanged to the shared filter-adding routine used
                // by the other filter commands.
                add_current_message_to_filter_common(filter, false, false);
            }
            catch (Exception exc)
            {
                ShowStandardException(exc, "An error occurred while adjusting the filter.");
            }
        }

        /// <summary>
        /// Removes a histogram window from this log's linked list so it is no longer counted,
        /// refreshed or closed along with this window.
        /// </summary>
        public void UnlinkHistogramWindow(histogram_window win)
        {
            m_LinkedHistograms.Remove(win);
        }
        /// <summary>
        /// Builds default histogram settings from the whole log's time range and the saved
        /// configuration. It shows the settings dialog and, if the user confirms, opens a linked
        /// histogram child window.
        /// </summary>
        private void histogramNewWindow(object sender, EventArgs e)
        {
            try
            {
                histogram_window.HistogramSettings startupSettings =
                    new histogram_window.HistogramSettings();

                startupSettings.startTimeRaw = m_tmWholeLogStart.m_time.m_TimeValue;
                startupSettings.stopTimeRaw = m_tmWholeLogEnd.m_time.m_TimeValue;
                // The histogram gets its own reader from pseudo_clone_log_reader, so it can read
                // the log apart from this window's reader.
                startupSettings.logReader = pseudo_clone_log_reader();
                startupSettings.logTitle =
                    Helpers.log_file_name_string(this.m_strFileNamesWithData);
                startupSettings.offsetFromUTC = m_EffectiveZoneOffset;
                MDIMainForm mainForm = MdiParent as MDIMainForm;

                // Many magic constants throughout this section.
                UInt64 entireLogRange =
                    m_tmWholeLogEnd.m_time.m_TimeValue - m_tmWholeLogStart.m_time.m_TimeValue;
                // With a time default configured, units 0 to 3 select milliseconds, seconds,
                // minutes or hours as the display unit, and each copies the configured time as
                // milliseconds per bar. Any other unit value falls back to 5 minutes (300000 ms)
                // per bar shown in minutes.
                if (mainForm.m_config.logWindowConfig.HistogramDefaultIsTime)
                {
                    switch (mainForm.m_config.logWindowConfig.HistogramDefaultTimeUnits)
                    {
                        case 0:
                            startupSettings.millisecondsPerBar =
                                (long)mainForm.m_config.logWindowConfig.HistogramDefaultTime;
                            startupSettings.bucketDisplayUnit =
                                histogram_window.HistogramSettings.BucketDisplayUnit.Milliseconds;
                            break;
                        case 1:
                            startupSettings.millisecondsPerBar =
                                (long)mainForm.m_config.logWindowConfig.HistogramDefaultTime;
                            startupSettings.bucketDisplayUnit =
                                histogram_window.HistogramSettings.BucketDisplayUnit.Seconds;
                            break;
                        case 2:
                            startupSettings.millisecondsPerBar =
                                (long)mainForm.m_config.logWindowConfig.HistogramDefaultTime;
                            startupSettings.bucketDisplayUnit =
                                histogram_window.HistogramSettings.BucketDisplayUnit.Minutes;
                            break;
                        case 3:
                            startupSettings.millisecondsPerBar =
                                (long)mainForm.m_config.logWindowConfig.HistogramDefaultTime;
                            startupSettings.bucketDisplayUnit =
                                histogram_window.HistogramSettings.BucketDisplayUnit.Hours;
                            break;
                        default:
                            startupSettings.millisecondsPerBar = 5 * 60 * 1000;
                            startupSettings.bucketDisplayUnit =
                                histogram_window.HistogramSettings.BucketDisplayUnit.Minutes;
                            break;
                    }
                }
                else
                {
                    // Otherwise the bar width comes from a wanted bar count, forced to at least 1
                    // so the division below cannot divide by zero.
                    uint preferredNumberOfBars =
                        System.Math.Max(mainForm.m_config.logWindowConfig.HistogramDefaultNum, (uint)1);
                    // For example, a 10-hour log with 100 bars gives 36,000,000 ms / 100 = 360,000
                    // ms per bar. That is more than 3 minutes (180,000 ms) but not more than 3
                    // hours, so it is shown in minutes.
                    startupSettings.millisecondsPerBar =
                        (long)(entireLogRange / NS_IN_ONE_MS / preferredNumberOfBars);
                    // Unit thresholds are tested from largest to smallest: over 3 hours shows
                    // hours, over 3 minutes shows minutes, over 1 second shows seconds, and
                    // anything else shows milliseconds.
                    if (startupSettings.millisecondsPerBar > 3 * 3600 * 1000)
                    {
                        startupSettings.bucketDisplayUnit =
                                histogram_window.HistogramSettings.BucketDisplayUnit.Hours;
                    }
                    else if (startupSettings.millisecondsPerBar > 3 * 60 * 1000)
                    {
                        startupSettings.bucketDisplayUnit =
                                histogram_window.HistogramSettings.BucketDisplayUnit.Minutes;
                    }
                    else if (startupSettings.millisecondsPerBar > 1 * 1000)
                    {
                        startupSettings.bucketDisplayUnit =
                                histogram_window.HistogramSettings.BucketDisplayUnit.Seconds;
                    }
                    else
                    {
                        startupSettings.bucketDisplayUnit =
                                histogram_window.HistogramSettings.BucketDisplayUnit.Milliseconds;
                    }
                }

                // Let's try to decide the virtual bucket loosely looking at the magnitude
                // of the log being opened.
                if (entireLogRange > (ulong)5 * 24 * 3600 * 1000 * NS_IN_ONE_MS)
                {
                    // Logs longer than 5 days get a one-hour virtual bucket. Logs longer than 36
                    // hours but not over 5 days get one minute. Shorter logs keep whatever
                    // virtualBucketTimeInMs the new settings object started with.
                    startupSettings.virtualBucketTimeInMs = 3600 * 1000;
                }
                else if (entireLogRange > (ulong)36 * 3600 * 1000 * NS_IN_ONE_MS)
                {
                    startupSettings.virtualBucketTimeInMs = 60 * 1000;
                }

                // Titles are numbered from the count of linked histograms, so the first becomes
                // "Histogram 1". Numbers can repeat after one is unlinked.
                startupSettings.windowTitle =
                    "Histogram " + (this.m_LinkedHistograms.Count + 1);
                histogram_window window = new histogram_window();
                // Integer division rounds the default height down to a multiple of 40. For
                // example, 250 becomes 240, and 1000 / 240 gives about 4.17 messages per pixel on
                // the Y axis.
                int graphHeight = window.defaultGraphHeight / 40 * 40;
                startupSettings.YAxisMessagesPerPixel = 1000.0 / graphHeight;

                histogram_settings dlg = new histogram_settings();
                dlg.loadSettings(startupSettings, graphHeight);
                // The window object already exists, but it is only linked, parented and shown if
                // the user presses OK. Cancelling simply returns.
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                // The dialog writes its values back into startupSettings before they are given to
                // the window.
                dlg.saveSettings(startupSettings);
                window.settings = startupSettings;
                // The window is added to m_LinkedHistograms before it is shown, which also makes
                // it the target of the update command below.
                m_LinkedHistograms.Add(window);
                window.OwnerLogWindow = this;
                window.MdiParent = this.MdiParent;
                window.Show();
            }
            catch (Exception exc)
            {
                ShowStandardException(exc, "An error occurred while opening the histogram.");
            }
        }

        /// <summary>
        /// Refreshes the most recently added histogram by giving it a fresh reader. With no linked
        /// histograms it does nothing.
        /// </summary>
        private void histogramUpdateLatestWindow(object sender, EventArgs e)
        {
            try
            {
                if (m_LinkedHistograms.Count < 1)
                {
                    return;
                }

                histogram_window window =
                    m_LinkedHistograms[m_LinkedHistograms.Count - 1] as histogram_window;
                histogram_window.HistogramSettings currSettings =
                    new histogram_window.HistogramSettings();
                // The settings are cloned, or created new if the window has none, and only the
                // clone's reader is replaced. The window's existing settings object is never
                // changed in place, and the property is assigned a new object.
                if (window.settings != null)
                {
                    currSettings = window.settings.Clone();
                }
                currSettings.logReader = pseudo_clone_log_reader();
                window.settings = currSettings;
            }
            catch (Exception exc)
            {
                ShowStandardException(exc, "An error occurred while updating the histogram.");
            }
        }
        /// <summary>
        /// Lets the user pick a font for the list, then recomputes how many rows fit and stores the
        /// choice in the configuration.
        /// </summary>
        private void chooseLogWindowFont_Click(object sender, EventArgs e)
        {
            try
            {

                FontDialog fontDialog = new FontDialog();
                fontDialog.FontMustExist = true;
                fontDialog.ShowApply = false;
                fontDialog.ShowColor = false;
                fontDialog.ShowEffects = false;
                fontDialog.ShowHelp = false;

                // The dialog starts on the list's current font.
                fontDialog.Font = listView1.Font;

                // Any result other than Cancel applies the font.
                if (fontDialog.ShowDialog() != DialogResult.Cancel)
                {
                    listView1.Font = fontDialog.Font;
                    // Rows that fit are the client height minus the header and horizontal scroll
                    // bar, divided by the row pitch of font height plus one pixel. For example,
                    // (600 - 20 - 17) / (15 + 1) = 35 rows.
                    m_iNumberOfVisibleRows =
                        (listView1.ClientRectangle.Height - listView1.m_headerCtrl.Height - listView1.m_hScroll.Height) /
                        (m_iFontHeight + 1);
                    // Clamped to at least 1, so a window too short for a whole row still counts
                    // one visible row.
                    m_iNumberOfVisibleRows =
                        System.Math.Max(m_iNumberOfVisibleRows, 1);
                    // Scrolling back to the top index is only tried once initialization is
                    // complete. A failure there is ignored, so the font change still goes through.
                    if (m_bInitializeComplete)
                    {
                        try
                        {
                            ScrollSeekTopIndex();
                        }
                        catch (Exception) { }
                    }
                    InvalidateAllItems();
                    try
                    {
                        // Saving to the configuration is done separately. If it fails, the font
                        // stays applied on screen and only a warning is shown.
                        ConfigurationLogWindow config =
                            (MdiParent as MDIMainForm).Config.logWindowConfig;
                        config.FontFamilyName = fontDialog.Font.Name;
                        config.FontSize = fontDialog.Font.Size;
                    }
                    catch (Exception exc)
                    {
                        ShowStandardException(exc,
                            "The new font was set but could not be save to the permanent configuration.");
                    }
                }

            }
            catch (Exception exc)
            {
                ShowStandardException(exc, "An error occurred while changing the display font.");
            }

        }

        #region "Edit -> Copy..."
        /// <summary>
        /// The default Copy command puts both plain text and HTML on the clipboard in one
        /// operation; the handlers below each copy a single format.
        /// </summary>
        public void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CopySelectedItemsToClipboard(
                CopyClipboardFlags.TypeSimple | CopyClipboardFlags.TypeHTML);
        }

        private void copyAsSimpleTextToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CopySelectedItemsToClipboard(CopyClipboardFlags.TypeSimple);
        }
        private void copyAsRichTextToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CopySelectedItemsToClipboard(CopyClipboardFlags.TypeRich);
        }
        private void copyAsHtmlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CopySelectedItemsToClipboard(CopyClipboardFlags.TypeHTML);
        }
        private void copyAsCsvToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CopySelectedItemsToClipboard(CopyClipboardFlags.TypeCSV);
        }
        private void copyAsFormatTextToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CopySelectedItemsToClipboard(CopyClipboardFlags.TypeFormatText);
        }
        #endregion "Edit -> Copy..."

        /// <summary>
        /// Select All routes through the list view's own select-all logic and reports any failure.
        /// </summary>
        internal void editSelectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ListView_OnSelectAll();
            }
            catch (Exception exc)
            {
                ShowStandardException(exc, "An error occurred while selecting rows.");
            }
        }

        /// <summary>
        /// Pastes to navigate. A timestamp jump target on the clipboard is tried first. Otherwise
        /// clipboard text is tried as a saved window snapshot, then as a full date-and-time, then
        /// as a time only. The first form that works decides the action, and text that matches none
        /// of them is ignored.
        /// </summary>
        private void editPasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (Clipboard.ContainsData(ClipBoardDataFormat_TimestampJumpTarget))
                {
                    //check for time jump target first
                    string targetString = string.Empty;
                    // The custom format may come back as a string or as a MemoryStream. Both cases
                    // are reduced to one trimmed string.
                    object outData =
                        Clipboard.GetData(ClipBoardDataFormat_TimestampJumpTarget);
                    if (outData != null && outData is string)
                    {
                        targetString = (outData as string).Trim();
                    }
                    else if ((outData != null) && (outData is MemoryStream))
                    {
                        // Stream data is read whole and decoded as UTF-16 (Encoding.Unicode), and
                        // trailing NUL characters are removed.
                        long theLen = (outData as MemoryStream).Length;

                        byte[] data = new byte[theLen];
                        (outData as MemoryStream).Read(data, 0, (int)theLen);

                        targetString =
                            Encoding.Unicode.GetString(data).Trim().TrimEnd(
                                new char[] { '\0' });
                    }
                    if (!string.IsNullOrEmpty(targetString))
                    {
                        // Only text before the first tilde is kept as the timestamp. For example,
                        // "<time>~2" becomes "<time>".
                        int endOfIntegerLogNumber = targetString.IndexOf('~');
                        if (endOfIntegerLogNumber > -1)
                        {
                            // In specific situations of multiple log files in the same
                            // window, the clipboard data stream is supposed to be pre-
                            // mangled to include an integer value on the end that was the
                            // original log number, so that we do not _necessarily_ jump
                            // to the timestamp as indicated by the log position in the
                            // current window, but rather to one of the logs in the window.
                            // This is handled inside of the message_log_reader by its not
                            // populating an exact tilde in the jumptarget stream.
                            targetString = targetString.Substring(0, endOfIntegerLogNumber).
                                                Trim();
                        }
                        // This target is parsed with a zone offset of 0, while the text forms
                        // below use the window's effective offset.
                        MessageTimestamp jumpTime = new MessageTimestamp();
                        Helpers.string_as_timestamp(targetString, 0, ref jumpTime);
                        JumpToTimestamp(jumpTime, true); // real ns in timestamp, don't
                        //synchronize screen
                    }
                }
                else if (Clipboard.ContainsText())
                {
                    // Text is first offered as a saved snapshot. If the snapshot constructor
                    // throws, the text is not a snapshot and parsing falls through to the
                    // timestamp forms.
                    string targetString = Clipboard.GetText();
                    try
                    {
                        LogWindowSnapshot snapshot =
                            new LogWindowSnapshot(targetString);
                        ApplySavedSnapshotHandler applySnapshotCb =
                            new ApplySavedSnapshotHandler(apply_saved_snapshot);
                        // The snapshot is applied later through BeginInvoke, so it runs after this
                        // click handler has returned. The handler then returns at once, so
                        // snapshot text is never also treated as a time.
                        BeginInvoke(applySnapshotCb, new object[] { snapshot });
                        return;
                    }
                    catch (Exception) { }
                    // All three patterns ignore case, use culture-invariant matching and allow
                    // surrounding whitespace.
                    const RegexOptions regexFlags = System.Text.RegularExpressions.RegexOptions.Compiled |
                                                    System.Text.RegularExpressions.RegexOptions.IgnoreCase |
                                                    System.Text.RegularExpressions.RegexOptions.Singleline |
                                                    System.Text.RegularExpressions.RegexOptions.CultureInvariant;
                    MessageTimestamp recognizedTimestamp = null;
                    if (null == recognizedTimestamp)
                    {
                        // Matches a four-digit year, month and day, whitespace, then
                        // hours:minutes:seconds with 3 to 9 fraction digits and a required
                        // underscore plus number, with nothing else on the line.
                        Regex fullDateAndTimeRegex =
                            new Regex(
                                "^\\s*\\d\\d\\d\\d-\\d\\d-\\d\\d\\s+\\d\\d:\\d\\d:\\d\\d\\.\\d{3,9}_\\d+\\s*$",
                                regexFlags);
                        Match fullDateAndTimeRegex_match = fullDateAndTimeRegex.Match(targetString);
                        if (fullDateAndTimeRegex_match.Success)
                        {
                            targetString = targetString.Trim();
                            // Splits at the first whitespace character and trims both halves. This
                            // joins date and time with exactly one space, so a tab or several
                            // spaces between them become one space before parsing.
                            int iFindWhitespace = targetString.IndexOfAny(new char[] { ' ', '\t', '\r', '\n' });
                            if (iFindWhitespace > -1)
                            {
                                targetString = targetString.Substring(0, iFindWhitespace).Trim(new char[] { ' ', '\t', '\r', '\n' })
                                    + " " + targetString.Substring(iFindWhitespace).Trim(new char[] { ' ', '\t', '\r', '\n' });
                            }
                            recognizedTimestamp = new MessageTimestamp();
                            Helpers.string_as_timestamp(targetString, m_EffectiveZoneOffset, ref recognizedTimestamp);
                        }
                    }
                    if (null == recognizedTimestamp)
                    {
                        // This accepts a time with no date, such as "12:34:56" or
                        // "12:34:56.123_2". The date of the log's first message in the shown zone
                        // is prefixed, so the jump lands on the log's first day.
                        Regex timeOnlyWithOptionalLogNumberRegex =
                            new Regex(
                            "^\\s*\\d\\d:\\d\\d:\\d\\d(\\.\\d{3,9})?(_\\d+)?\\s*$",
                                regexFlags);
                        Match timeOnlyWithOptionalLogNumberRegex_match = timeOnlyWithOptionalLogNumberRegex.Match(targetString);
                        if (timeOnlyWithOptionalLogNumberRegex_match.Success)
                        {
                            // Builds a full string by taking the first 10 characters of the log
                            // start time in the shown zone, adding a space, then the time as
                            // reshaped by massage_time_string. The 10 characters are used as the
                            // date part.
                            targetString = Helpers.timestamp_as_string(m_tmWholeLogStart.m_time, m_EffectiveZoneOffset, true).Substring(0, 10) +
                                                " " + Helpers.massage_time_string(targetString.Trim());
                            recognizedTimestamp = new MessageTimestamp();
                            Helpers.string_as_timestamp(targetString, m_EffectiveZoneOffset, ref recognizedTimestamp);
                        }
                    }
                    // If neither pattern matched, recognizedTimestamp is still null and nothing
                    // happens.
                    if (null != recognizedTimestamp)
                    {
                        JumpToTimestamp(recognizedTimestamp, true); // real ns in timestamp, don't synchronize screen
                    }
                }
            }
            catch (Exception exc)
            {
                ShowStandardException(exc, "An error occurred while accessing the clipboard.");
            }
        }


        /// <summary>
        /// Opens a second window on the same files. Pending configuration changes are written
        /// first, so the new window starts from them.
        /// </summary>
        private void fileNewWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                writeConfigurationChanges();
                LogWindow logWindow =
                    new LogWindow(m_strFileNamesWithData.ToArray());
                logWindow.MdiParent = MdiParent;
                // The filter stack is copied only after the files open. If opening fails, the
                // unshown window is disposed instead.
                if (logWindow.OpenTheLogFileWithFeedback())
                {
                    logWindow.m_filterStringStack1.copy_from(m_filterStringStack1);
                    logWindow.Show();
                    logWindow.WindowState = FormWindowState.Normal;
                }
                else
                {
                    logWindow.Dispose();
                }
            }
            catch (Exception exc)
            {
                ShowStandardException(exc,
                    "An error occurred while cloning the current log window.");
            }
        }

        private void fileOpenNextToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileOpenLatestInSeries(true);
        }

        private void fileOpenLatestInSeriesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileOpenLatestInSeries(false);
        }
        /// <summary>
        /// Finds the next or the latest log in each file's numbered series and, if any file name
        /// changed, opens those files in a new window. Returns true only when a new window was
        /// attempted; it returns false when nothing changed, a file is missing or an error occurs.
        /// </summary>
        private bool fileOpenLatestInSeries(bool getNext)
        {
            try
            {
                // Works on clones, so m_strFileNamesWithData keeps the current names. The clones
                // are edited and later compared against it.
                FileWithData[] originals = new FileWithData[m_strFileNamesWithData.Count];
                for (int i = 0; i < m_strFileNamesWithData.Count; i++)
                {
                    originals[i] = m_strFileNamesWithData[i].clone();
                }

                foreach (FileWithData winfile in originals)
                {
                    // The extension comparison is exact and case-sensitive, so only files ending
                    // in ".ininlog" take part. Other files pass through unchanged.
                    if (System.IO.Path.GetExtension(winfile.filename) != ".ininlog")
                    {
                        continue;
                    }
                    // Conforming to the appropriate glob for these series names is the string_safe_paths
                    // feature, which attempts to make a more human-readable, non-random number of the
                    // bottom-level path that is subject to conflictless autoincrement.
                    System.Text.RegularExpressions.RegexOptions regexFlags =
                                System.Text.RegularExpressions.RegexOptions.Compiled |
                                System.Text.RegularExpressions.RegexOptions.IgnoreCase |
                                System.Text.RegularExpressions.RegexOptions.Singleline |
                                System.Text.RegularExpressions.RegexOptions.CultureInvariant;
                    System.Text.RegularExpressions.Regex noNumberThereLogRegex =
                        new System.Text.RegularExpressions.Regex(@"^(.*)\.ininlog$",
                        regexFlags);
                    System.Text.RegularExpressions.Regex numberedLogRegex =
                        new System.Text.RegularExpressions.Regex(@"^(.*)_(\d+)\.ininlog$",
                        regexFlags);

                    string basePathThisLog = string.Empty;
                    int currentLogNum = 0;
                    System.Text.RegularExpressions.Match eachMatch =
                        numberedLogRegex.Match(winfile.filename);
                    // A name such as "base_7.ininlog" gives base "base" and number 7. A name such
                    // as "base.ininlog" gives base "base" and number 0. If neither matches, the
                    // file is skipped.
                    if (eachMatch.Success)
                    {
                        basePathThisLog = eachMatch.Result("$1");
                        currentLogNum = Convert.ToInt32(eachMatch.Result("$2"));
                    }
                    else
                    {
                        eachMatch = noNumberThereLogRegex.Match(winfile.filename);
                        if (eachMatch.Success)
                        {
                            basePathThisLog = eachMatch.Result("$1");
                        }
                    }
                    if (basePathThisLog == string.Empty)
                    {
                        continue;
                    }
                    // The patterns are rebuilt from the escaped full base path, so only files of
                    // this exact series match.
                    noNumberThereLogRegex =
                        new System.Text.RegularExpressions.Regex(
                            string.Format("^{0}.ininlog$", Helpers.escape_file_regex(
                                                           basePathThisLog)),
                            regexFlags);
                    numberedLogRegex =
                        new System.Text.RegularExpressions.Regex(
                            string.Format("^{0}_(\\d+).ininlog$", Helpers.escape_file_regex(
                                                           basePathThisLog)),
                            regexFlags);
                    // Looks only in the current file's folder for files named base_*.ininlog.
                    string[] lookInHere =
                        System.IO.Directory.GetFiles(
                            System.IO.Path.GetDirectoryName(basePathThisLog),
                            System.IO.Path.GetFileName(basePathThisLog) + "_*.ininlog");
                    // For "next" the search starts at the current number. For "latest" it starts
                    // at 0 and keeps the highest number seen, so directory listing order does not
                    // matter there.
                    int currentLatestNum = getNext ? currentLogNum : 0;
                    string currentLatestLogEntry = winfile.filename;
                    bool foundSkipNumberForNext = false;
                    foreach (string eachExistingPath in lookInHere)
                    {
                        try
                        {
                            eachMatch = numberedLogRegex.Match(eachExistingPath);
                            if (eachMatch.Success)
                            {
                                int discoveredNum =
                                    Convert.ToInt32(eachMatch.Result("$1"));
                                if (getNext)
                                {
                                    // For "next" only exactly the current number plus one is
                                    // accepted. For example, from 7, "_8" is taken at once. If
                                    // only "_10" exists, the gap flag is set and no file is taken.
                                    if (discoveredNum == currentLogNum + 1)
                                    {
                                        currentLatestLogEntry = eachExistingPath;
                                        currentLatestNum = discoveredNum;
                                        break;
                                    }
                                    else if (discoveredNum > currentLogNum + 1)
                                    {
                                        foundSkipNumberForNext = true;
                                    }
                                }
                                else if (discoveredNum > currentLatestNum)
                                {
                                    currentLatestLogEntry = eachExistingPath;
                                    currentLatestNum = discoveredNum;
                                }
                            }
                        }
                        catch (Exception) { }
                    }
                    // If nothing better was found, this writes back the same name.
                    winfile.filename = currentLatestLogEntry;
                    // Dated sibling folders are searched in two cases: always for "latest", and
                    // for "next" only when no +1 file was found and no higher number exists in
                    // this folder. A gap in the numbers keeps "next" from moving on to another
                    // folder.
                    if (!getNext || currentLatestNum == currentLogNum && !foundSkipNumberForNext)
                    {
                        // We have either already found the latest entry in this directory, or there
                        // is no following number file available to be used as the "next".  If we are
                        // only trying to get the latest, then we are going to take these latest files,
                        // but if we are just getting the next in the series, we are going to look
                        // elsewhere first.
                        try
                        {
                            string getDirName = System.IO.Path.GetDirectoryName(basePathThisLog);
                            // The series' folder must be named as a four-digit year, two-digit
                            // month and two-digit day. For any other folder name, no further
                            // folders are searched.
                            Regex safePathRegex =
                                new System.Text.RegularExpressions.Regex(@"^(\d\d\d\d)-(\d\d)-(\d\d)$",
                                    regexFlags);
                            eachMatch =
                                safePathRegex.Match(
                                    System.IO.Path.GetFileName(getDirName));
                            if (eachMatch.Success)
                            {
                                int currentDateY = Convert.ToInt32(eachMatch.Result("$1"));
                                int currentDateM = Convert.ToInt32(eachMatch.Result("$2"));
                                int currentDateD = Convert.ToInt32(eachMatch.Result("$3"));
                                // we have to loop over the whole directory even if our next is
                                // on the first level, because we are not assuming that they
                                // are sorted.
                                List<string> laterDates = new List<string>();
                                foreach (string eachDir in
                                            System.IO.Directory.GetDirectories(
                                                System.IO.Path.GetDirectoryName(getDirName),
                                                "????-??-??"))
                                {
                                    eachMatch =
                                        safePathRegex.Match(
                                            System.IO.Path.GetFileName(eachDir));
                                    if (eachMatch.Success)
                                    {
                                        int eY = Convert.ToInt32(eachMatch.Result("$1"));
                                        int eM = Convert.ToInt32(eachMatch.Result("$2"));
                                        int eD = Convert.ToInt32(eachMatch.Result("$3"));
                                        // Compares year, then month, then day, and keeps only
                                        // folders dated strictly after the current one.
                                        if (eY > currentDateY || (
                                            eY == currentDateY && (
                                            eM > currentDateM || (
                                            eM == currentDateM && eD > currentDateD))))
                                        {
                                            laterDates.Add(eachDir);
                                        }
                                    }
                                }
                                // Names are zero-padded, so an ordinal string sort puts the later
                                // folders in date order, earliest first.
                                laterDates.Sort();
                                foreach (string eachDir in laterDates)
                                {
                                    lookInHere =
                                        System.IO.Directory.GetFiles(eachDir,
                                            System.IO.Path.GetFileName(basePathThisLog) +
                                            "*.ininlog");
                                    // we know that if this log number is 1 from here, the autoincrement
                                    // safe path series outrank the current path series.
                                    noNumberThereLogRegex =
                                        new System.Text.RegularExpressions.Regex(
                                            string.Format("^{0}.ininlog$",
                                                Helpers.escape_file_regex(
                                                System.IO.Path.Combine(eachDir,
                                                    System.IO.Path.GetFileName(basePathThisLog)))),
                                            regexFlags);
                                    numberedLogRegex =
                                        new System.Text.RegularExpressions.Regex(
                                            string.Format("^{0}_(\\d+).ininlog$",
                                                Helpers.escape_file_regex(
                                                    System.IO.Path.Combine(eachDir,
                                                    System.IO.Path.GetFileName(basePathThisLog)))),
                                            regexFlags);
                                    int matchingNum = -1;
                                    string likelyPath = winfile.filename;
                                    foreach (string atPath in lookInHere)
                                    {
                                        try
                                        {
                                            // For "next" only the unnumbered file in the first
                                            // later folder counts, as the first file in a fresh
                                            // folder.
                                            if (getNext)
                                            {
                                                eachMatch = noNumberThereLogRegex.Match(atPath);
                                                if (!eachMatch.Success)
                                                {
                                                    continue;
                                                }
                                                likelyPath = atPath;
                                                matchingNum = 0;
                                                // it's possible that we _don't_ want to break immediately,
                                                // but since there can't be two unnumbered log paths in the
                                                // same dir (it would be the same one...), we can exit this
                                                // inner loop since we found the lowest number.
                                                break;
                                            }
                                            else
                                            {
                                                eachMatch = numberedLogRegex.Match(atPath);
                                                if (!eachMatch.Success)
                                                {
                                                    eachMatch =
                                                        noNumberThereLogRegex.Match(atPath);
                                                    if (eachMatch.Success)
                                                    {
                                                        // For "latest" an unnumbered file counts as number
                                                        // 0. That beats the starting -1 but never beats a
                                                        // numbered file already found.
                                                        int conceivableLogNum = 0;
                                                        if (conceivableLogNum > matchingNum)
                                                        {
                                                            likelyPath = atPath;
                                                            matchingNum = conceivableLogNum;
                                                        }
                                                    }
                                                    continue;
                                                }
                                                int possibleNum =
                                                    Convert.ToInt32(eachMatch.Result("$1"));
                                                if (possibleNum > matchingNum)
                                                {
                                                    likelyPath = atPath;
                                                    matchingNum = possibleNum;
                                                }
                                            }
                                        }
                                        catch (Exception) { }
                                    }
                                    // A match overwrites the file name. For "latest" each later
                                    // folder that has a match replaces the previous one, so the
                                    // newest dated folder wins.
                                    if (matchingNum > -1)
                                    {
                                        winfile.filename = likelyPath;
                                    }
                                    if (getNext)
                                    {
                                        // For "next" only the earliest later folder is looked at,
                                        // whether or not it held a match.
                                        break; // do not continue to another path if needed
                                    }
                                }
                            }
                        }
                        catch (Exception) { }
                    }
                }
                bool dataIdentical = true;
                // Compares clone names with the current names. If none changed, there is no next
                // or later file, so no window opens.
                for (int i = 0, j = System.Math.Min(originals.Length,
                                    m_strFileNamesWithData.Count);
                    i < j; i++)
                {
                    if (originals[i].filename != m_strFileNamesWithData[i].filename)
                    {
                        dataIdentical = false;
                        break;
                    }
                }
                if (dataIdentical)
                {
                    return false;
                }
                foreach (FileWithData fNameAndZone in originals)
                {
                    // Every target file must exist. The first missing one stops the command with a
                    // message box.
                    if (!System.IO.File.Exists(fNameAndZone.filename))
                    {
                        System.Windows.Forms.MessageBox.Show(this,
                            string.Format("Cannot open files because {0} does not exist", fNameAndZone.filename),
                            "File Open", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        return false;
                    }
                }
                writeConfigurationChanges();
                // The new window gets the cloned entries, which keep each file's other data and
                // carry only the changed names.
                LogWindow logWindow = new LogWindow(originals);
                logWindow.MdiParent = MdiParent;
                // The filter stack is copied only when the files open. On failure the new window
                // is disposed, but this method still returns true.
                if (logWindow.OpenTheLogFileWithFeedback())
                {
                    logWindow.m_filterStringStack1.copy_from(m_filterStringStack1);
                    logWindow.Show();
                }
                else
                {
                    logWindow.Dispose();
                }
            }
            catch (Exception exc)
            {
                ShowStandardException(exc,
                    "An error occurred while finding the latest log in this series.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens the next log in the series and closes this window only if a new window was
        /// actually opened.
        /// </summary>
        private void fileReplaceNextToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (fileOpenLatestInSeries(true))
            {
                try
                {
                    Close();
                }
                catch (Exception exc)
                {
                    ShowStandardException(exc,
                        "An error occurred while closing the old window.");
                }
            }
        }

        /// <summary>
        /// Same as the replace-next command, but moves to the latest log in the series.
        /// </summary>
        private void fileReplaceLatestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (fileOpenLatestInSeries(false))
            {
                try
                {
                    Close();
                }
                catch (Exception exc)
                {
                    ShowStandardException(exc,
                        "An error occurred while closing the old window.");
                }
            }
        }


        /// <summary>
        /// After a Yes/No confirmation, closes every linked child window and this window, then
        /// deletes each shown log file along with its ".ininlog_idx" and ".ininlog_bkmk" files.
        /// </summary>
        private void fileDeleteLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string confirmDeleteString;
            if (m_strFileNamesWithData.Count == 1)
            {
                confirmDeleteString =
                    "Are you sure you want to delete log '" +
                        m_strFileNamesWithData[0].filename + "'?";
            }
            else
            {
                confirmDeleteString =
                    "Are you sure you want to delete the " +
                        m_strFileNamesWithData.Count + " log files?";
            }
            try
            {
                if (DialogResult.Yes !=
                    MessageBox.Show(this, confirmDeleteString,
                        "PELMEDEX Log Viewer",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Stop))
                {
                    return;
                }
                // Nothing in these loops removes list entries. Each loop therefore ends only when
                // closing or disposing the child takes it out of its list, as
                // UnlinkHistogramWindow does for histograms.
                while (m_LinkedHistograms.Count > 0)
                {
                    histogram_window HistWindow = m_LinkedHistograms[m_LinkedHistograms.Count - 1] as histogram_window;
                    HistWindow.Close();
                    if (!HistWindow.IsDisposed)
                    {
                        HistWindow.Dispose();
                    }
                }
                while (m_LinkedContextAttrbReports.Count > 0)
                {
                    context_attrib_report_window ContextAttrbWindow = m_LinkedContextAttrbReports[m_LinkedContextAttrbReports.Count - 1] as context_attrib_report_window;
                    ContextAttrbWindow.Close();
                    if (!ContextAttrbWindow.IsDisposed)
                    {
                        ContextAttrbWindow.Dispose();
                    }
                }
                while (m_LinkedDanglingObjectWindows.Count > 0)
                {
                    DanglingObjectWindow DanglingWindow = m_LinkedDanglingObjectWindows[m_LinkedDanglingObjectWindows.Count - 1] as DanglingObjectWindow;
                    DanglingWindow.Close();
                    if (!DanglingWindow.IsDisposed)
                    {
                        DanglingWindow.Dispose();
                    }
                }
                while (m_LinkedProfileWindows.Count > 0)
                {
                    ProfileWindow ProfileWindow = m_LinkedProfileWindows[m_LinkedProfileWindows.Count - 1] as ProfileWindow;
                    ProfileWindow.Close();
                    if (!ProfileWindow.IsDisposed)
                    {
                        ProfileWindow.Dispose();
                    }
                }
                // This window is closed, detached from the MDI parent and disposed before any file
                // is deleted. The loop below still uses the file list held in this object.
                Close();
                MdiParent = null;
                if (!IsDisposed)
                {
                    Dispose();
                }
                // Each file is deleted on its own. A failure is reported for that file only, and
                // the loop moves on to the rest.
                foreach (FileWithData filenameWithTimeZone in m_strFileNamesWithData)
                {
                    try
                    {
                        System.IO.File.Delete(filenameWithTimeZone.filename);
                    }
                    catch (UnauthorizedAccessException UACException)
                    {
                        ShowStandardException(UACException, "An error occurred while deleting '" +
                            filenameWithTimeZone.filename + "'.");
                    }
                    catch (System.IO.IOException)
                    {
                        // An IOException is reported as the file being used by another process,
                        // without the exception details.
                        ShowStandardException("The log '" + filenameWithTimeZone.filename + "' cannot be deleted because it is currently in use by another process.");
                    }
                    catch (Exception exc)
                    {
                        ShowStandardException(exc, "An error occurred while deleting log '" +
                            filenameWithTimeZone.filename + "'.");
                    }

                    try
                    {
                        // The companion index and bookmark files are named by appending a suffix
                        // to the full log file name. Errors while deleting them are silently
                        // ignored.
                        if (System.IO.File.Exists(filenameWithTimeZone.filename + ".ininlog_idx"))
                        {
                            System.IO.File.Delete(filenameWithTimeZone.filename + ".ininlog_idx");
                        }
                    }
                    catch (Exception) { }
                    try
                    {
                        if (System.IO.File.Exists(filenameWithTimeZone.filename + ".ininlog_bkmk"))
                        {
                            System.IO.File.Delete(filenameWithTimeZone.filename + ".ininlog_bkmk");
                        }
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception exc)
            {
                ShowStandardException(exc,
                    "An error occurred while deleting the current log file.");
            }
        }

        #endregion Menu-driven operations
    }
}
