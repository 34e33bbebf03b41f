/*
 * Shows the bookmarks of a BookmarkCabinet in a two-column list where the user can rename, remove,
 * copy, select all, import and export them, then tells the caller which bookmark to jump to. The
 * caller assigns bookmarks, which fills the list, and can set approxStartTime before the window
 * handle exists so the closest earlier bookmark is preselected. After the dialog closes, the
 * caller reads DialogResult, bookmarkJumpTarget and BookmarksAreDirty. List rows stay
 * index-aligned with the cabinet, because removal, refills and every lookup by index work on both
 * together. The static read_bookmarks and write_bookmarks hold the XML file format and can be
 * called without the dialog.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.Media;

namespace PELMEDEX.LogViewer
{
    public class show_bookmarks_dialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// The cabinet passed in through bookmarks; removal, renaming and import change this same
        /// object, and row i of listView1 must always describe m_bookmarks[i].
        /// </summary>
        private BookmarkCabinet m_bookmarks;
        /// <summary>
        /// Passed unchanged to Helpers.timestamp_as_string for every timestamp cell, so all rows
        /// use the same display offset.
        /// </summary>
        private int m_EffectiveTimeZoneOffset;
        /// <summary>
        /// Guards listView1_ColumnWidthChanged against re-entry, because setting column 0's width
        /// from inside that handler raises the event again.
        /// </summary>
        private bool m_bInColumnResize;
        /// <summary>
        /// Set while buttonRemoveBookmark_Click deletes rows; each removal can raise
        /// SelectedIndexChanged while the cabinet and the list are briefly out of step, so
        /// update_status_bar must not index the cabinet then.
        /// </summary>
        private bool m_bInItemRemove;
        /// <summary>
        /// Set by removal, label edits and import, and never cleared here; the caller reads it
        /// through BookmarksAreDirty to decide whether to persist.
        /// </summary>
        private bool m_dirty;
        /// <summary>
        /// Read only in OnHandleCreated, so it has effect only if set before the handle is created.
        /// </summary>
        private MessageTimestamp m_approxStartTime;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.Button buttonDone;
        private System.Windows.Forms.Button buttonRemoveBookmark;
        private System.Windows.Forms.Button buttonJump;
        private System.Windows.Forms.Button buttonImport;
        private System.Windows.Forms.Button buttonExport;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;

        public show_bookmarks_dialog(int iEffectiveTimeZoneOffset, TimeZoneViewOption zoneOption)
        {
            InitializeComponent();

            // Must be stored before bookmarks is assigned, because that setter formats every
            // timestamp with it.
            m_EffectiveTimeZoneOffset = iEffectiveTimeZoneOffset;

            // Setup the timestamp header with a short (C)/(L)/(U) postfix for the
            // time zone being displayed, as we are a bit space constrained.

            String strPostfix = String.Empty;
            // Any other option leaves the header without a postfix.
            switch (zoneOption)
            {
                case TimeZoneViewOption.eTimeZoneLogLocal: strPostfix = " (C)"; break;
                case TimeZoneViewOption.eTimeZoneMyLocal: strPostfix = " (L)"; break;
                case TimeZoneViewOption.eTimeZoneUTC: strPostfix = " (U)"; break;
            }

            // Setup the columns for the listview, and size the message column
            // to fill out the display.
            listView1.Columns.Add("Message", 100);
            listView1.Columns.Add("Timestamp" + strPostfix, 150);
            // The message column takes whatever the timestamp column leaves, less a 5-pixel
            // margin; a 621-pixel list gives 621 - 150 - 5 = 466.
            listView1.Columns[0].Width = (listView1.Width - listView1.Columns[1].Width) - 5;
            // Only the display order changes: Columns[0] is still the message, so item.Text is the
            // message and SubItems[1] the timestamp everywhere below.
            listView1.Columns[1].DisplayIndex = 0;
            listView1.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(listView1_ColumnWidthChanged);
            listView1.SelectedIndexChanged += new EventHandler(listView1_SelectedIndexChanged);
            listView1.KeyUp += new KeyEventHandler(listView1_KeyUp);

            // In-place editing changes an item's Text, which is the message column;
            // listView1_AfterLabelEdit carries the new text into the cabinet.
            listView1.LabelEdit = true;
            listView1.AfterLabelEdit += new LabelEditEventHandler(listView1_AfterLabelEdit);
            listView1.MouseDoubleClick += new MouseEventHandler(listView1_MouseDoubleClick);

            // Both start disabled and are enabled by listView1_SelectedIndexChanged once a
            // selection exists.
            buttonRemoveBookmark.Enabled = false;
            buttonJump.Enabled = false;
            buttonRemoveBookmark.Click += new EventHandler(this.buttonRemoveBookmark_Click);
            buttonJump.Click += new EventHandler(this.buttonJump_Click);
            buttonImport.Click += new EventHandler(this.buttonImport_Click);
            buttonExport.Click += new EventHandler(this.buttonExport_Click);

            // Selecting by approxStartTime waits for the handle, after bookmarks has filled the
            // list.
            this.HandleCreated += new EventHandler(OnHandleCreated);
        }

        private void OnHandleCreated(object sender, EventArgs e)
        {
            try
            {
                if (m_approxStartTime != null && listView1.Items.Count > 0)
                {
                    // The caller wants us to try and position the selection
                    // at the last bookmark entry that is not temporally greater
                    // than the message timestamp they gave us.

                    var needsSelecting = -1;
                    foreach (var bookmark in m_bookmarks)
                    {
                        // The loop stops at the first bookmark later than the target, so it finds
                        // the last bookmark not later than the target only when the cabinet is in
                        // ascending time order; for times 10, 20, 30 and target 25 it ends at
                        // index 1.
                        if (bookmark.timestamp().is_greater_than(m_approxStartTime))
                            break;
                        needsSelecting++;
                    }

                    // A target earlier than every bookmark leaves -1, and the first-row selection
                    // made by the bookmarks setter stays.
                    if (needsSelecting >= 0 && needsSelecting < listView1.Items.Count)
                    {
                        // The bookmarks setter already selected row 0, and the list is
                        // multi-select, so row 0 is cleared to leave only one row selected.
                        listView1.Items[0].Selected = false;
                        listView1.Items[needsSelecting].Selected = true;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Write-only; it is consumed once, when the handle is created.
        /// </summary>
        public MessageTimestamp approxStartTime
        {
            set { m_approxStartTime = value; }
        }

        internal BookmarkCabinet bookmarks
        {
            get { return m_bookmarks; }
            set
            {
                m_bookmarks = value;

                // Rebuilds every row from the cabinet in enumeration order, which is what keeps
                // row indices matching cabinet indices.
                listView1.Items.Clear();
                foreach (PersistedBookmark bookmark in m_bookmarks)
                {
                    // Items.Add returns the new item, and the chained SubItems.Add fills the
                    // timestamp column for that same row.
                    listView1.Items.Add(bookmark.message()).
                        SubItems.Add(Helpers.timestamp_as_string(bookmark.timestamp(), m_EffectiveTimeZoneOffset, false));
                }

                // Preselects the first row so the Jump and Remove buttons are usable at once; an
                // empty cabinet leaves nothing selected.
                if (listView1.Items.Count > 0)
                    listView1.Items[0].Selected = true;
            }
        }

        /// <summary>
        /// When the caller gets us non-modal back, and wants to jump
        /// somewhere, they can ask us where to jump.  The caller can
        /// then plop us from the front of the app, and then we'll jump
        /// to the correct location.
        /// </summary>
        public PersistedBookmark bookmarkJumpTarget
        {
            get
            {
                // Returns null with no selection; otherwise the first selected row, looked up in
                // the cabinet at the same index.
                if (listView1.SelectedIndices.Count < 1)
                    return null;

                return m_bookmarks[listView1.SelectedIndices[0]];
            }
        }

        public bool BookmarksAreDirty { get { return m_dirty; } }

        //------------------------------------------------------------
        //------------------------------------------------------------
        //------------------------------------------------------------

        private void buttonJump_Click(object sender, EventArgs e)
        {
            // WinForms applies the button's own designer DialogResult (Cancel) before Click
            // handlers run, so this handler's value wins: None keeps the modal dialog open with a
            // beep, and Yes closes it to signal a jump.
            if (listView1.SelectedItems.Count == 0)
            {
                SystemSounds.Beep.Play();
                DialogResult = DialogResult.None;

                return;
            }

            DialogResult = DialogResult.Yes;
        }

        private void buttonRemoveBookmark_Click(object sender, EventArgs e)
        {
            // Overrides the button's Cancel result so a removal keeps the dialog open.
            DialogResult = DialogResult.None;

            if (listView1.SelectedIndices.Count == 0)
            {
                SystemSounds.Beep.Play();

                return;
            }
            // Suppresses status-bar updates until both collections are back in step.
            m_bInItemRemove = true;

            // In order to properly remove the selected items, we need
            // to remove them from the bottom up, so we're going to sort
            // a list of the indexes selected first.

            var listSelected = new List<int>();
            // The indices are copied out because SelectedIndices changes as rows are removed.
            foreach (int i in listView1.SelectedIndices)
            {
                listSelected.Add(i);
            }

            // Sorted ascending and removed from the end so earlier indices stay valid: with 2 and
            // 5 selected, 5 goes first; removing 2 first would shift the old 5 to 4.
            listSelected.Sort();

            // Captured before removal; with no focused item it falls back to 0.
            var focusedIndex = listView1.FocusedItem == null ? default(int) : listView1.FocusedItem.Index;

            // Now that we have them sorted, we can remove items from the
            // bottom up.

            for (var i = listSelected.Count - 1; i >= 0; i--)
            {
                int iToRemove = listSelected[i];

                // The same index is removed from the cabinet and the list to keep them aligned.
                m_bookmarks.RemoveAt(iToRemove);
                listView1.Items.RemoveAt(iToRemove);
            }

            // Update the focused and selected indices one final time,
            // and we're done.

            if (listView1.Items.Count > 0)
            {
                // If there is still at least one bookmark in the list
                // then we will make sure that the selection goes on the
                // next entries.

                focusedIndex = Math.Min(focusedIndex, listView1.Items.Count - 1);
                // Clamps the old focus position to the rows left: with 4 rows and the focused row
                // 3 removed, Min(3, 2) gives the new last row; if row 1 was removed, the row that
                // followed it now sits at 1.
                focusedIndex = Math.Max(focusedIndex, 0);
                // Every previously selected row was removed, so this becomes the only selection.
                listView1.Items[focusedIndex].Selected = true;
            }

            // Cleared before update_status_bar so that call really recalculates.
            m_bInItemRemove = false;
            update_status_bar();

            m_dirty = true;
        }

        private void listView1_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            // The flag stops the nested event raised by the width change below.
            if (!m_bInColumnResize)
            {
                m_bInColumnResize = true;
                // The count check skips the resize before both columns exist.
                if (listView1.Columns.Count == 2)
                {
                    listView1.Columns[0].Width = (listView1.Width - listView1.Columns[1].Width) - 5;
                }
                m_bInColumnResize = false;
            }
        }

        private void listView1_KeyUp(object sender, KeyEventArgs e)
        {
            // Delete
            if (e.KeyCode == Keys.Delete && buttonRemoveBookmark.Enabled)
            {
                buttonRemoveBookmark_Click(buttonRemoveBookmark, new EventArgs());
                return;
            }

            // Ctrl-C, Ctrl-Insert
            if ((e.KeyCode == Keys.C && e.Control && !e.Shift && !e.Alt) ||
                (e.KeyCode == Keys.Insert && e.Control && !e.Shift && !e.Alt))
            {
                listView1_CopyToClipboard();
                return;
            }

            // Ctrl-A
            if (e.KeyCode == Keys.A && e.Control && !e.Shift && !e.Alt)
            {
                listView1_SelectAll();
                return;
            }

            // F2
            if (e.KeyCode == Keys.F2 && !e.Control && !e.Shift && !e.Alt && listView1.SelectedItems.Count == 1)
            {
                listView1.SelectedItems[0].BeginEdit();
            }
        }

        private void listView1_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            try
            {
                // An out-of-range item index is ignored, so it cannot reach the cabinet indexer.
                if (e == null || e.Item < 0 || e.Item >= listView1.Items.Count)
                {
                    return;
                }

                var newLabel = e.Label;
                // A null Label means the edit was cancelled, and CancelEdit keeps the existing
                // text.
                if (newLabel == null)
                {
                    e.CancelEdit = true;
                    return;
                }

                // An empty label is stored as "(none)". A label of only spaces is not empty at
                // this check, so trimming stores it as an empty message.
                if (String.IsNullOrEmpty(newLabel))
                {
                    newLabel = "(none)";
                }
                else
                {
                    newLabel = newLabel.Trim();
                }

                var bookmark = m_bookmarks[e.Item];
                // An unchanged message returns early and leaves the dirty flag untouched.
                if (bookmark.message() == newLabel)
                {
                    return;
                }

                bookmark.set_message(newLabel);
                m_dirty = true;
            }
            catch (Exception found_exception)
            {
                LogWindow.ShowStandardException(found_exception, "An error occurred while editing the bookmark label");
            }
        }

        void listView1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                // Only a left double-click on an actual row jumps; clicks on blank space do
                // nothing.
                if (e.Button == MouseButtons.Left)
                {
                    var hitResult = listView1.HitTest(e.Location);
                    if (hitResult.Item != null)
                    {
                        // PerformClick reuses the Jump button's Click path, including its
                        // DialogResult handling.
                        this.buttonJump.PerformClick();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void buttonImport_Click(object sender, EventArgs e)
        {
            try
            {

                var openFileDialog1 = new OpenFileDialog();

                openFileDialog1.Filter = "PELMEDEX Bookmark Files (*.ininlog_bkmk)|*.ininlog_bkmk|All Files (*.*)|*.*";
                // Several files can be picked and are merged into the cabinet one after another.
                openFileDialog1.Multiselect = true;

                var dlgRes = openFileDialog1.ShowDialog(this);
                if (dlgRes != DialogResult.OK)
                {
                    return;
                }

                foreach (string filename in openFileDialog1.FileNames)
                {
                    // Each file has its own error handling, so a bad file is reported and the rest
                    // are still read.
                    try
                    {
                        read_bookmarks(filename, m_bookmarks);
                    }
                    catch (Exception found_exception)
                    {
                        LogWindow.ShowStandardException(found_exception, "An error was caught while importing bookmarks.");
                    }
                }

                // Update the UI
                listView1.Items.Clear();
                foreach (PersistedBookmark bookmark in m_bookmarks)
                {
                    listView1.Items.Add(bookmark.message()).
                        SubItems.Add(Helpers.timestamp_as_string(bookmark.timestamp(), m_EffectiveTimeZoneOffset, false));
                }

                if (listView1.Items.Count > 0)
                    listView1.Items[0].Selected = true;
                
                // Set whenever the open dialog returned OK, whether or not any file changed
                // anything.
                m_dirty = true;
            }
            catch (Exception found_exception)
            {
                LogWindow.ShowStandardException(found_exception, "An error was caught while importing bookmarks.");
            }
        }

        private void buttonExport_Click(object sender, EventArgs e)
        {
            try
            {

                var saveFileDialog1 = new SaveFileDialog();

                // With AddExtension and DefaultExt, a name typed without an extension is saved as
                // .ininlog_bkmk.
                saveFileDialog1.AddExtension = true;
                saveFileDialog1.CheckPathExists = true;
                saveFileDialog1.DefaultExt = ".ininlog_bkmk";
                saveFileDialog1.Filter = "PELMEDEX Bookmark Files (*.ininlog_bkmk)|*.ininlog_bkmk|All Files (*.*)|*.*";
                saveFileDialog1.SupportMultiDottedExtensions = true;
                saveFileDialog1.Title = "Export Output File";

                DialogResult dlgRes = saveFileDialog1.ShowDialog(this);
                if (dlgRes != DialogResult.OK)
                {
                    return;
                }

                // Get the filename and send that data to it.
                string strOutputFile = saveFileDialog1.FileName;

                try
                {
                    write_bookmarks(strOutputFile, m_bookmarks);
                }
                catch (UnauthorizedAccessException)
                {
                    LogWindow.ShowStandardException("The bookmark file was not written because you don't have write access to that file or directory.");
                }
                catch (Exception found_exception)
                {
                    if (found_exception.Message.IndexOf("EACCES") > -1)
                    {
                        LogWindow.ShowStandardException("The bookmark file was not written because you don't have write access to that file or directory.");
                    }
                    else
                    {
                        LogWindow.ShowStandardException(found_exception, "An error occurred while writing the bookmark file.");
                    }
                }
            }
            catch (Exception found_exception)
            {
                LogWindow.ShowStandardException(found_exception, "An error was caught while exporting bookmarks.");
            }
        }

        /// <summary>
        /// Adds the bookmarks of a .ininlog_bkmk file to the cabinet (Import Bookmarks; a log's
        /// own file is read by the reader, as its persisted bookmarks).
        /// </summary>
        internal static void read_bookmarks(string filename, BookmarkCabinet bookmarks)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, Load fetches no external resources such as DTDs that the file
            // refers to.
            doc.XmlResolver = null;
            doc.Load(filename);
            // Expects BookmarkData/Bookmark elements, each with Message and Timestamp/Time plus
            // Timestamp/Sequence, as write_bookmarks produces.
            var nodes = doc.SelectNodes("/BookmarkData/Bookmark");
            foreach (XmlNode node in nodes)
            {
                string message = String.Empty;
                MessageTimestamp ts = new MessageTimestamp();
                var messageNode = node.SelectSingleNode("Message");
                // A missing Message element gives an empty message rather than skipping the
                // bookmark.
                if (messageNode != null) { message = messageNode.InnerText; }
                var timeNode = node.SelectSingleNode("Timestamp/Time");
                var seqNode = node.SelectSingleNode("Timestamp/Sequence");
                // A bookmark without both Time and Sequence is skipped.
                if (timeNode != null && seqNode != null)
                {
                    try
                    {
                        // Time parses as UInt64 and Sequence as UInt32; non-numeric, negative or
                        // too-large text throws and is caught below, skipping only that bookmark.
                        ts.m_time.m_TimeValue = Convert.ToUInt64(timeNode.InnerText);
                        ts.m_sequenceId = Convert.ToUInt32(seqNode.InnerText);
                        // A bookmark with the same timestamp already in the cabinet is not
                        // duplicated; only its message is replaced by the imported one.
                        var pb = bookmarks.find_bookmark(ts);
                        if (pb == null)
                        {
                            pb = new PersistedBookmark();
                            pb.set_timestamp(ts);
                            pb.set_message(message);
                            // Imported bookmarks get log source id 0.
                            pb.set_log_source_id(0);
                            bookmarks.Add(pb);
                        }
                        else
                        {
                            pb.set_message(message);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Writes the cabinet as a .ininlog_bkmk file (Export Bookmarks, and the log window writing
        /// its log's bookmark file).
        /// </summary>
        internal static void write_bookmarks(string filename, BookmarkCabinet bookmarks)
        {
            // Builds the layout by hand: WriteRaw newlines and WriteWhitespace indents put each
            // Bookmark on its own lines and Message on its own line, with Time and Sequence
            // together on one Timestamp line.
            XmlWriter writer = XmlWriter.Create(filename);
            writer.WriteRaw("\n");
            writer.WriteStartElement("BookmarkData");
            writer.WriteRaw("\n");

            foreach (PersistedBookmark bookmark in bookmarks)
            {
                writer.WriteWhitespace("  ");
                writer.WriteStartElement("Bookmark");
                writer.WriteRaw("\n");
                writer.WriteWhitespace("    ");
                writer.WriteStartElement("Message");
                // WriteValue escapes the message, so markup characters in it survive a round trip
                // through read_bookmarks.
                writer.WriteValue(bookmark.message());
                writer.WriteEndElement();
                writer.WriteRaw("\n");
                writer.WriteWhitespace("    ");
                writer.WriteStartElement("Timestamp");
                writer.WriteStartElement("Time");
                // Time is written as decimal text, the form Convert.ToUInt64 in read_bookmarks
                // reads back.
                writer.WriteValue(bookmark.timestamp().m_time.m_TimeValue.ToString());
                writer.WriteEndElement();
                writer.WriteStartElement("Sequence");
                writer.WriteValue(bookmark.timestamp().m_sequenceId);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteRaw("\n");
                writer.WriteWhitespace("  ");
                writer.WriteEndElement();
                writer.WriteRaw("\n");
            }

            writer.WriteEndElement();
            // Close writes out the buffered document; an exception before it leaves the writer
            // open.
            writer.Close();
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Remove works on any selection, but Jump needs exactly one row because
            // bookmarkJumpTarget returns only one.
            buttonRemoveBookmark.Enabled = listView1.SelectedItems.Count > 0;
            buttonJump.Enabled = listView1.SelectedItems.Count == 1;

            update_status_bar();
        }

        private void listView1_CopyToClipboard()
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                if (listView1.SelectedItems.Count > 0)
                {
                    // Each line is timestamp, tab, message, CRLF, in the list's display order;
                    // with no selection every row is copied.
                    foreach (ListViewItem item in listView1.SelectedItems)
                    {
                        sb.Append(item.SubItems[1].Text);
                        sb.Append("\t");
                        sb.Append(item.Text);
                        sb.Append("\r\n");
                    }

                }
                else
                {
                    foreach (ListViewItem item in listView1.Items)
                    {
                        sb.Append(item.SubItems[1].Text);
                        sb.Append("\t");
                        sb.Append(item.Text);
                        sb.Append("\r\n");
                    }
                }

                // An empty list leaves the clipboard untouched.
                if (sb.Length > 0)
                {
                    DataObject dto = new DataObject();
                    dto.SetData(DataFormats.UnicodeText, sb.ToString());
                    // Passing true keeps the text on the clipboard after the application exits.
                    Clipboard.SetDataObject(dto, true);
                }
            }
            catch (Exception found_exception)
            {
                LogWindow.ShowStandardException(found_exception, "An exception was caught while copying items to the clipboard.");
            }
        }

        private void listView1_SelectAll()
        {
            try
            {
                foreach (ListViewItem item in listView1.Items)
                {
                    item.Selected = true;
                }
            }
            catch (Exception)
            {
            }
        }

        private void update_status_bar()
        {
            // Skipped during removal because the selection indices may not match the cabinet yet.
            if (m_bInItemRemove)
                return;

            // Zero or one selected bookmark has no range to show.
            if (listView1.SelectedIndices.Count < 2)
            {
                toolStripStatusLabel.Text = "Ready";
                return;
            }

            MessageTimestamp tsSpanStart = null;
            MessageTimestamp tsSpanEnd = null;
            // Finds the earliest and latest selected bookmarks by timestamp comparison, whatever
            // order the selection is in; the span below uses only their time values.
            foreach (int iSelected in listView1.SelectedIndices)
            {
                PersistedBookmark pb = m_bookmarks[iSelected];
                if (tsSpanStart == null || pb.timestamp().is_less_than(tsSpanStart))
                    tsSpanStart = pb.timestamp();
                if (tsSpanEnd == null || pb.timestamp().is_greater_than(tsSpanEnd))
                    tsSpanEnd = pb.timestamp();
            }


            UInt64 uiSpanStart = tsSpanStart.m_time.m_TimeValue;
            UInt64 uiSpanEnd = tsSpanEnd.m_time.m_TimeValue;

            UInt64 uiSpanTime = uiSpanEnd - uiSpanStart;

            // The divisors treat the time difference as nanoseconds: per hour, minute and second.
            int nHours = (int)(uiSpanTime / 3600000000000UL);
            uiSpanTime = uiSpanTime % 3600000000000UL;

            int nMinutes = (int)(uiSpanTime / 60000000000UL);
            uiSpanTime = uiSpanTime % 60000000000UL;

            int nSeconds = (int)(uiSpanTime / 1000000000UL);
            uiSpanTime = uiSpanTime % 1000000000UL;

            int nNanoSeconds = (int)uiSpanTime;
            // The fraction is padded to nine digits and cut to seven when the last two are zero. A
            // span of 3,723,500,000,000 gives 1 h, 2 min, 3 s and 500000000, shown as "Time Range
            // 01:02:03.5000000".
            string nanoSeconds = nNanoSeconds.ToString("D9");
            if (nanoSeconds.EndsWith("00"))
            {
                nanoSeconds = nanoSeconds.Substring(0, 7);
            }

            // D2 sets a minimum of two digits, so spans of 100 hours or more print more hour
            // digits.
            toolStripStatusLabel.Text = String.Format("Time Range {0:D2}:{1:D2}:{2:D2}.{3}", nHours, nMinutes, nSeconds, nanoSeconds);
        }


        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // The form can resize during InitializeComponent, before the constructor adds the
            // columns, so the width is adjusted only once both exist.
            if (listView1.Columns.Count == 2)
            {
                listView1.Columns[0].Width = (listView1.Width - listView1.Columns[1].Width) - 5;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.listView1 = new System.Windows.Forms.ListView();
            this.buttonDone = new System.Windows.Forms.Button();
            this.buttonRemoveBookmark = new System.Windows.Forms.Button();
            this.buttonJump = new System.Windows.Forms.Button();
            this.buttonImport = new System.Windows.Forms.Button();
            this.buttonExport = new System.Windows.Forms.Button();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listView1.FullRowSelect = true;
            this.listView1.Location = new System.Drawing.Point(0, 0);
            this.listView1.MultiSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(621, 184);
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // buttonDone
            // 
            this.buttonDone.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDone.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonDone.Location = new System.Drawing.Point(518, 190);
            this.buttonDone.Name = "buttonDone";
            this.buttonDone.Size = new System.Drawing.Size(90, 29);
            this.buttonDone.TabIndex = 3;
            this.buttonDone.Text = "&Done";
            this.buttonDone.UseVisualStyleBackColor = true;
            // 
            // buttonRemoveBookmark
            // 
            this.buttonRemoveBookmark.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonRemoveBookmark.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonRemoveBookmark.Location = new System.Drawing.Point(12, 190);
            this.buttonRemoveBookmark.Name = "buttonRemoveBookmark";
            this.buttonRemoveBookmark.Size = new System.Drawing.Size(110, 29);
            this.buttonRemoveBookmark.TabIndex = 1;
            this.buttonRemoveBookmark.Text = "&Remove Bookmark";
            this.buttonRemoveBookmark.UseVisualStyleBackColor = true;
            // 
            // buttonJump
            // 
            this.buttonJump.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonJump.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonJump.Location = new System.Drawing.Point(128, 190);
            this.buttonJump.Name = "buttonJump";
            this.buttonJump.Size = new System.Drawing.Size(110, 29);
            this.buttonJump.TabIndex = 2;
            this.buttonJump.Text = "&Jump to Bookmark";
            this.buttonJump.UseVisualStyleBackColor = true;
            // 
            // buttonImport
            // 
            this.buttonImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonImport.Location = new System.Drawing.Point(244, 190);
            this.buttonImport.Name = "buttonImport";
            this.buttonImport.Size = new System.Drawing.Size(110, 29);
            this.buttonImport.TabIndex = 3;
            this.buttonImport.Text = "&Import Bookmarks...";
            this.buttonImport.UseVisualStyleBackColor = true;
            // 
            // buttonExport
            // 
            this.buttonExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonExport.Location = new System.Drawing.Point(360, 190);
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.Size = new System.Drawing.Size(110, 29);
            this.buttonExport.TabIndex = 4;
            this.buttonExport.Text = "E&xport Bookmarks...";
            this.buttonExport.UseVisualStyleBackColor = true;
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel});
            this.statusStrip.Location = new System.Drawing.Point(0, 488);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(968, 22);
            this.statusStrip.TabIndex = 5;
            this.statusStrip.Text = "Status";
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            this.toolStripStatusLabel.Size = new System.Drawing.Size(38, 17);
            this.toolStripStatusLabel.Text = "Ready";
            // 
            // show_bookmarks_dialog
            // 
            this.AcceptButton = this.buttonJump;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonDone;
            this.ClientSize = new System.Drawing.Size(620, 249);
            this.Controls.Add(this.buttonJump);
            this.Controls.Add(this.buttonRemoveBookmark);
            this.Controls.Add(this.buttonImport);
            this.Controls.Add(this.buttonExport);
            this.Controls.Add(this.buttonDone);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.statusStrip);
            this.MinimumSize = new System.Drawing.Size(593, 147);
            this.Name = "show_bookmarks_dialog";
            this.Text = "Bookmarks";
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }

    /// <summary>
    /// Orders two bookmarks by the compare result of their timestamps, for sorting
    /// PersistedBookmark collections in time order.
    /// </summary>
    public class ShowBookmarksComparer : IComparer<PersistedBookmark>
    {
        int IComparer<PersistedBookmark>.Compare(PersistedBookmark x, PersistedBookmark y)
        {
            return x.timestamp().compare(y.timestamp());
        }
    }
}
