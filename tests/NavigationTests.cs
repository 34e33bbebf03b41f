/*
 * Exercises a log window's navigation, search, bookmark, clipboard and HTTP handling by calling
 * its own handlers through reflection, on copies of the sample logs. Viewer copies the samples
 * into a fresh temporary folder, makes it current and opens a main window there. Its Dispose
 * restores the current directory and the settings file, then deletes the folder. Reading, jumping
 * and searching finish asynchronously, so tests poll with Until and UntilFocused, which pump the
 * Windows Forms message queue, and set up answers to modal dialogs beforehand with OnNextDialog.
 * Positions are compared as text in Focused's form, such as "2026-12-01 14:00:00.3000000_0001".
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PELMEDEX.LogViewer;
using Xunit;

// The log window's navigation, search, bookmarks, clipboard, refresh, header, synchronisation and
// HTTP control, run on copies of the sample logs through the window's own handlers.
[Collection("viewer windows")]
public class NavigationTests
{
    /// <summary>
    /// Unlike the flags in FilterViewTests this one has no Static, so Handler and Field reach
    /// instance members only.
    /// </summary>
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    // A main window over copies of the samples in a folder of its own. The code takes arguments
    // starting with '/' for switches, so the logs are named relative to that folder.
    internal sealed class Viewer : IDisposable
    {
        /// <summary>
        /// A new GUID per Viewer, so tests never share copied logs, index files or bookmark files.
        /// </summary>
        internal readonly string Dir = Path.Combine(Path.GetTempPath(), "nav" + Guid.NewGuid().ToString("N"));
        internal MDIMainForm Main;
        internal LogWindow Window;
        readonly string oldDir = Environment.CurrentDirectory;
        readonly string settings = Path.Combine(Helpers.get_preferences_path(), "pelmedex_traceviewer_settings.xml");
        /// <summary>
        /// The settings file's bytes from before the test, or null if it did not exist; Dispose
        /// puts them back or deletes the file.
        /// </summary>
        readonly byte[] kept;

        /// <summary>
        /// prepare runs after the samples are copied and before the folder is made current and the
        /// logs opened, so it can add files for the logs to read; File.Copy here throws if
        /// prepare's file names were already present.
        /// </summary>
        internal Viewer(Action<string> prepare, params string[] logs)
        {
            kept = File.Exists(settings) ? File.ReadAllBytes(settings) : null;
            Directory.CreateDirectory(Dir);
            // Only the files directly in samples are copied, not subfolders.
            foreach (string f in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples")))
                File.Copy(f, Path.Combine(Dir, Path.GetFileName(f)));
            if (prepare != null)
                prepare(Dir);
            Environment.CurrentDirectory = Dir;
            Open(logs);
        }

        internal Viewer(params string[] logs) : this(null, logs) { }

        /// <summary>
        /// Closes any earlier main window first, so one viewer is open at a time. With two logs,
        /// MdiChildren[0] becomes Window, and tests find the other child with Array.Find.
        /// </summary>
        internal void Open(params string[] logs)
        {
            if (Main != null)
                Main.Close();
            Main = new MDIMainForm(logs);
            Main.Show();
            Window = (LogWindow)Main.MdiChildren[0];
            // Waits only for the first visible row, not for the whole log to be read.
            Until(() => Window.m_firstVisibleMsg != null);
        }

        public void Dispose()
        {
            // The current directory is restored before the folder is deleted, so the folder being
            // deleted is no longer the current one.
            Main.Close();
            Environment.CurrentDirectory = oldDir;
            if (kept != null)
                File.WriteAllBytes(settings, kept);
            else if (File.Exists(settings))
                File.Delete(settings);
            // Recursive, so folders made by prepare or by a test go too.
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>
    /// Polls for up to 20 seconds, running DoEvents every 10 ms so that timers, dialogs and work
    /// the viewer posts to this thread can proceed. It then asserts done() once more, so a timeout
    /// fails the test instead of returning quietly.
    /// </summary>
    internal static void Until(Func<bool> done)
    {
        DateTime end = DateTime.Now.AddSeconds(20);
        while (!done() && DateTime.Now < end)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
        Assert.True(done());
    }

    /// <summary>
    /// Finds the overload taking object and EventArgs and calls it with EventArgs.Empty and the
    /// given sender, as a menu click would; it returns the handler's return value.
    /// </summary>
    static object Handler(object target, string name, object sender = null)
    {
        return target.GetType().GetMethod(name, Any, null, new[] { typeof(object), typeof(EventArgs) }, null)
            .Invoke(target, new object[] { sender, EventArgs.Empty });
    }

    static object Field(object target, string name)
    {
        return target.GetType().GetField(name, Any).GetValue(target);
    }

    // Answers the next modal dialog (a message box, the find dialog, ...) once it is up.
    static void OnNextDialog(Action<Form> answer)
    {
        System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 100 };
        t.Tick += (s, e) =>
        {
            foreach (Form f in Application.OpenForms)
                if (f.Modal && f.Visible)
                {
                    t.Stop();
                    answer(f);
                    return;
                }
        };
        t.Start();
    }

    // The focused message's UTC time with its sequence number, as the viewer writes times.
    static string Focused(LogWindow w)
    {
        // Null when nothing is focused, so UntilFocused and Until can keep polling.
        return w.m_focusedMessage == null ? null : Helpers.timestamp_as_string(w.m_focusedMessage.timestamp(), 0, true);
    }

    /// <summary>
    /// Same loop as Until, but its final Assert.Equal reports the time actually focused when it
    /// times out.
    /// </summary>
    static void UntilFocused(LogWindow w, string utcTime)
    {
        DateTime end = DateTime.Now.AddSeconds(20);
        while (Focused(w) != utcTime && DateTime.Now < end)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
        Assert.Equal(utcTime, Focused(w));
    }

    static void Jump(LogWindow w, string utcTime)
    {
        // The first true asks for a UTC time, as the test of JumpToTimestamp shows.
        w.JumpToTimestamp("2026-12-01", utcTime, true, true);
        // A jump can land on a nearby record rather than the exact one, so only the date and the
        // HH:mm:ss part are awaited: "14:00:00.9" waits for any focus starting "2026-12-01
        // 14:00:00".
        Until(() => Focused(w) != null && Focused(w).StartsWith("2026-12-01 " + utcTime.Substring(0, 8)));
    }

    [Fact]
    public void SeriesOpensTheNextNumberThenTheLatestByNumberAndDate()
    {
        using (Viewer v = new Viewer(dir =>
        {
            // A yyyy-MM-dd folder holding app plus numbered copies of the same log makes up the
            // series.
            Directory.CreateDirectory(Path.Combine(dir, "2026-12-01"));
            foreach (string n in new[] { "app", "app_1", "app_2", "app_10" })
                File.Copy(Path.Combine(dir, "sample_b.ininlog"), Path.Combine(dir, "2026-12-01", n + ".ininlog"));
        }, "2026-12-01/app.ininlog"))
        {
            // True when any open child's first file name ends with the given relative path.
            Func<string, bool> shown = name => Array.Exists(v.Main.MdiChildren,
                c => ((LogWindow)c).m_strFileNamesWithData[0].filename.EndsWith(name));
            // true opens the number after the current one, so app gives app_1.
            v.Window.GetType().GetMethod("fileOpenLatestInSeries", Any).Invoke(v.Window, new object[] { true });
            Assert.True(shown("2026-12-01/app_1.ininlog"));
            // Numbers compare as numbers: 10 is later than 2.
            v.Window.GetType().GetMethod("fileOpenLatestInSeries", Any).Invoke(v.Window, new object[] { false });
            Assert.True(shown("2026-12-01/app_10.ininlog"));
            // A later yyyy-MM-dd sibling folder holds a later log still.
            Directory.CreateDirectory(Path.Combine(v.Dir, "2026-12-02"));
            File.Copy(Path.Combine(v.Dir, "sample_b.ininlog"), Path.Combine(v.Dir, "2026-12-02", "app.ininlog"));
            v.Window.GetType().GetMethod("fileOpenLatestInSeries", Any).Invoke(v.Window, new object[] { false });
            Assert.True(shown("2026-12-02/app.ininlog"));
        }
    }

    [Fact]
    public void CloneWindowOpensTheLogWithTheSameFilters()
    {
        using (Viewer v = new Viewer("sample.ininlog"))
        {
            // 0x1b40 is the thread the filter test in FilterViewTests filters on.
            v.Window.set_current_adhoc_filter(new LogFilterOnThreadId(0x1b40));
            Handler(v.Window, "fileNewWindowToolStripMenuItem_Click");
            Until(() => v.Main.MdiChildren.Length == 2);
            LogWindow clone = (LogWindow)Array.Find(v.Main.MdiChildren, c => c != v.Window);
            Assert.Equal(v.Window.m_strFileNamesWithData[0].filename, clone.m_strFileNamesWithData[0].filename);
            // The clone's combined filter XML must equal the original's, so the ad hoc filter is
            // carried over.
            Assert.Equal(v.Window.m_filterStringStack1.CurrentCombinedXml, clone.m_filterStringStack1.CurrentCombinedXml);
        }
    }

    [Fact]
    public void DeleteLogRemovesTheLogWithItsIndexAndBookmarkFiles()
    {
        using (Viewer v = new Viewer("sample_b.ininlog"))
        {
            // Companion index and bookmark files next to the log, so the delete handler has them
            // to remove as well.
            File.WriteAllText("sample_b.ininlog.ininlog_idx", "");
            File.WriteAllText("sample_b.ininlog.ininlog_bkmk", "<BookmarkData/>");
            // Answers the delete confirmation with Yes.
            OnNextDialog(box => box.DialogResult = DialogResult.Yes);
            Handler(v.Window, "fileDeleteLogToolStripMenuItem_Click");
            Assert.False(File.Exists("sample_b.ininlog"));
            Assert.False(File.Exists("sample_b.ininlog.ininlog_idx"));
            Assert.False(File.Exists("sample_b.ininlog.ininlog_bkmk"));
            // The deleted log's window is closed.
            Assert.Empty(v.Main.MdiChildren);
        }
    }

    [Fact]
    public void CopiedRowsReachTheClipboardAndPasteJumpsBackToThem()
    {
        using (Viewer v = new Viewer("sample.ininlog"))
        {
            // The warning row, the second record at 14:00:00.3, hence sequence 0001.
            Jump(v.Window, "14:00:00.3000000_0001");
            v.Window.copyToolStripMenuItem_Click(null, EventArgs.Empty);
            Assert.Contains("Port 8443 busy, retrying", Clipboard.GetText());
            Handler(v.Window, "copyAsRichTextToolStripMenuItem_Click");
            // The rich text copy carries an RTF font table.
            Assert.Contains("{\\fonttbl", (string)Clipboard.GetData(DataFormats.Rtf));
            // Copied as plain text again, so the later paste reads the copied row rather than RTF.
            v.Window.copyToolStripMenuItem_Click(null, EventArgs.Empty);

            // Moved away first, so the paste has somewhere to jump back from.
            Jump(v.Window, "14:00:00.9");
            Handler(v.Window, "editPasteToolStripMenuItem_Click");
            UntilFocused(v.Window, "2026-12-01 14:00:00.3000000_0001");
        }
    }

    [Fact]
    public void PastedTimeTextIsReadInTheLogsZoneWithOrWithoutADate()
    {
        using (Viewer v = new Viewer("sample.ininlog"))
        {
            // The log's zone is UTC-5 (TZOFFSET 300).
            Clipboard.SetText("2026-12-01 09:00:00.650_0");
            Handler(v.Window, "editPasteToolStripMenuItem_Click");
            UntilFocused(v.Window, "2026-12-01 14:00:00.6500000_0000");
            // Surrounding spaces are ignored, and with no date the time is taken on the log's
            // first day.
            Clipboard.SetText(" 09:00:00.550 ");
            Handler(v.Window, "editPasteToolStripMenuItem_Click");
            UntilFocused(v.Window, "2026-12-01 14:00:00.5500000_0000");
            // Shown ten hours east of UTC the log starts on 2026-12-02, the day a time alone takes.
            typeof(LogWindow).GetField("m_EffectiveZoneOffset", Any).SetValue(v.Window, -600);
            Clipboard.SetText("00:00:00.650");
            Handler(v.Window, "editPasteToolStripMenuItem_Click");
            UntilFocused(v.Window, "2026-12-01 14:00:00.6500000_0000");
        }
    }

    [Fact]
    public void SnapshotGoesToTheClipboardAndPastingItBringsBackTheBookmarks()
    {
        using (Viewer v = new Viewer("sample.ininlog"))
        {
            // The snapshot dialog's Copy button puts the snapshot on the clipboard.
            OnNextDialog(dlg => ((Button)Field(dlg, "buttonCopy")).PerformClick());
            Handler(v.Window, "toolsTakeSnapshot_Click");
            string xml = Clipboard.GetText();
            Assert.StartsWith("<pelmedex-log-window-snapshot>", xml);
            // Reading the snapshot back and writing it out gives the same XML.
            Assert.Equal(xml, new LogWindowSnapshot(xml).to_xml());

            // With the bookmarks cleared, the single bookmark after the paste can only come from
            // the snapshot.
            v.Window.m_userBookmarks.Clear();
            Handler(v.Window, "editPasteToolStripMenuItem_Click");
            Until(() => v.Window.m_userBookmarks.Count == 1);
            Assert.Equal("First error", v.Window.m_userBookmarks[0].message());
        }
    }

    [Fact]
    public void TextSearchFindsTheNextMatchAndSearchAgainTheOneAfter()
    {
        using (Viewer v = new Viewer("sample.ininlog"))
        {
            // The find dialog is answered with the search text and OK before the handler shows it.
            OnNextDialog(dlg => { ((FindStringDialog)dlg).SearchText = "closed"; dlg.DialogResult = DialogResult.OK; });
            v.Window.searchForwardToolStripMenuItem_Click(null, EventArgs.Empty);
            UntilFocused(v.Window, "2026-12-01 14:00:00.6500000_0000");
            // Search again goes on from the first match to the next "closed" row.
            v.Window.searchForwardAgainToolStripMenuItem_Click(null, EventArgs.Empty);
            UntilFocused(v.Window, "2026-12-01 14:00:00.7000000_0000");
        }
    }

    [Fact]
    public void DetailPaneSearchSelectsTheMatchInTheText()
    {
        TextBox box = new TextBox { Text = "first line\r\nsecond needle here" };
        // Works on a bare TextBox, with no viewer window needed.
        SimpleTextSearcher searcher = new SimpleTextSearcher(box);
        // The text is upper case and still matches "needle", so this default search ignores case.
        OnNextDialog(dlg => { dlg.GetType().GetProperty("searchText").SetValue(dlg, "NEEDLE"); dlg.DialogResult = DialogResult.OK; });
        Assert.True(searcher.search(FilteredReader.EScanDirection.eScanForward));
        // "first line" is 10 characters, CR LF makes 12, and "second " makes 19, where the
        // 6-character match starts.
        Assert.Equal(19, box.SelectionStart);
        Assert.Equal(6, box.SelectionLength);

        // A regular expression that matches empty text, searched upwards from the start, finds nothing.
        box.Select(0, 0);
        OnNextDialog(dlg => { dlg.GetType().GetProperty("searchText").SetValue(dlg, "x*");
            dlg.GetType().GetProperty("modeFlags").SetValue(dlg, SimpleTextSearcher.SearchFlags.eRegularExpression); dlg.DialogResult = DialogResult.OK; });
        Assert.False(searcher.search(FilteredReader.EScanDirection.eSearchUp));
    }

    [Fact]
    public void ClickingARowWithNoMessageFocusedFocusesIt()
    {
        using (Viewer v = new Viewer("sample.ininlog"))
        {
            LogListView list = (LogListView)Field(v.Window, "listView1");
            // Just under the header, so the click falls on the first row.
            System.Drawing.Point firstRow = new System.Drawing.Point(5, list.m_headerCtrl.Height + 2);
            v.Window.m_focusedMessage = null;
            v.Window.GetType().GetMethod("ListView_MouseClickLeftButton", Any).Invoke(v.Window, new object[] { null, new MouseEventArgs(MouseButtons.Left, 1, firstRow.X, firstRow.Y, 0) });
            Assert.NotNull(Focused(v.Window));

            // The row menu, opened with no message focused, focuses the row under the pointer.
            v.Window.m_focusedMessage = null;
            // Opened at the first row with a fresh, empty menu.
            v.Window.GetType().GetMethod("build_log_window_context_menu", Any).Invoke(v.Window, new object[] { new ContextMenuStrip(), firstRow });
            Assert.NotNull(Focused(v.Window));
        }
    }

    [Fact]
    public void DetailPaneShowsANegativeInt32AttributeSigned()
    {
        // A one-message log whose header defines context attribute 1 as an int32 called Fuel
        // Delta, and whose message gives it the value -15.
        using (Viewer v = new Viewer(dir => File.WriteAllLines(Path.Combine(dir, "fuel.ininlog"), new[] { "ININLOG 1",
            "H|2026-12-01T14:00:00Z|0|TZOFFSET|0", "H|2026-12-01T14:00:00Z|0|UUID|1f1c2a7e-3b4d-4e8f-9a10-5c2d7e8f9a20",
            "A|2026-12-01T14:00:00Z|0|1|FuelDelta|int32|%d|Fuel Delta", "M|2026-12-01T14:00:01Z|0|note|0x10|0|60|0|0|f.cpp|1|fn|-|1=-15|low" }),
            "fuel.ininlog"))
        {
            Jump(v.Window, "14:00:01");
            TextBox detail = (TextBox)Field(v.Main, "textMessageDetail");
            // The detail pane fills after the jump, so the attribute line is awaited.
            Until(() => detail.Text.Contains("Fuel Delta"));
            Assert.Contains("[Context Attribute 'Fuel Delta']: -15", detail.Text);
        }
    }

    [Fact]
    public void ThreadAndScopeJumpsFollowTheFocusedMessage()
    {
        using (Viewer v = new Viewer("sample.ininlog"))
        {
            Jump(v.Window, "14:00:00.3000000_0001");
            // From the warning at 14:00:00.3 the next row of the same thread is at 14:00:00.35.
            Handler(v.Window, "searchNextSameThreadToolStripMenuItem_Click");
            UntilFocused(v.Window, "2026-12-01 14:00:00.3500000_0000");
            // The end of Server::start scope jumps back to its beginning.
            Assert.True((bool)v.Window.GetType().GetMethod("IsValidJumpToMatchingScope", Any).Invoke(v.Window, null));
            Handler(v.Window, "searchMatchingScopeToolStripMenuItem_Click");
            UntilFocused(v.Window, "2026-12-01 14:00:00.2000000_0000");
        }
    }

    [Fact]
    public void MessageTypeSearchFindsTheNextWarning()
    {
        using (Viewer v = new Viewer("sample.ininlog"))
        {
            Jump(v.Window, "14:00:00.3");
            // The Warning entry is found in the forward menu and passed as the sender, the item a
            // click would send.
            ToolStripMenuItem forward = (ToolStripMenuItem)Field(v.Window, "searchForwardOnMsgTypeFilterToolStripMenuItem");
            ToolStripItem warning = null;
            foreach (ToolStripItem item in forward.DropDownItems)
                if (item.Text == "Warning")
                    warning = item;
            Handler(v.Window, "searchOnMsgTypeToolStripMenuItem_Click", warning);
            // From 14:00:00.3 the next warning is the second record at that time.
            UntilFocused(v.Window, "2026-12-01 14:00:00.3000000_0001");
            Handler(v.Window, "searchOnMsgTypeToolStripMenuItem_Click", warning);
            UntilFocused(v.Window, "2026-12-01 14:00:00.6500000_0000");
            // The toolbar's First button searches the chosen type from the top.
            Handler(v.Window, "searchFirstMsgTypeToolStripButton_Click");
            UntilFocused(v.Window, "2026-12-01 14:00:00.3000000_0001");
        }
    }

    [Fact]
    public void NamedFilterAndRowColourSearchesFindTheNextMatchingRow()
    {
        using (Viewer v = new Viewer("sample.ininlog"))
        {
            // A named expression's menu item carries the filter's XML.
            ToolStripMenuItem named = new ToolStripMenuItem("SessionManager") { ShortcutKeyDisplayString = new LogFilterOnThreadId(0xf10).to_xml() };
            v.Window.GetType().GetMethod("searchCommonOnNamedFilterToolStripMenuItem_Click", Any)
                .Invoke(v.Window, new object[] { named, EventArgs.Empty, FilteredReader.EScanDirection.FORWARD });
            UntilFocused(v.Window, "2026-12-01 14:00:00.4500000_0000");

            // Coloured by topic, the next row of the same colour is the next Sessions row.
            v.Window.GetType().GetMethod("RefreshColumnConfig", Any).Invoke(v.Window, new object[] { "Topic" });
            v.Window.GetType().GetMethod("searchCommonOnColorFilterToolStripMenuItem_Click", Any)
                .Invoke(v.Window, new object[] { FilteredReader.EScanDirection.FORWARD });
            UntilFocused(v.Window, "2026-12-01 14:00:00.6500000_0000");
        }
    }

    [Fact]
    public void RowColoringFromAClickedValueMatchesItLiterally()
    {
        using (Viewer v = new Viewer("sample.ininlog"))
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            // The clicked text contains "(", a regular expression metacharacter.
            v.Window.GetType().GetMethod("build_hot_track_context_menu", Any)
                .Invoke(v.Window, new object[] { menu, Point.Empty, "Retry (3", v.Window.m_focusedMessage });
            menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Set row coloring").PerformClick();
            // Exactly one coloring expression is made from the click.
            Regex coloring = Assert.Single((List<Regex>)Field(v.Window, "m_ColoringRegexs"));
            // The "(" is matched as a plain character, so "Retry (3" matches "Retry (3 of 5 left".
            Assert.True(coloring.IsMatch("Retry (3 of 5 left"));
        }
    }

    [Fact]
    public void JumpToTimestampTakesUtcOrTheLogsZoneAndASequenceNumber()
    {
        using (Viewer v = new Viewer("sample.ininlog"))
        {
            // The sequence number picks the second record stamped 14:00:00.3.
            v.Window.JumpToTimestamp("2026-12-01", "14:00:00.3000000_0001", true, true);
            UntilFocused(v.Window, "2026-12-01 14:00:00.3000000_0001");
            // Without a date, the log's first day; without utc, the log's zone.
            v.Window.JumpToTimestamp(null, "09:00:00.7", false, true);
            UntilFocused(v.Window, "2026-12-01 14:00:00.7000000_0000");
        }
    }

    [Fact]
    public void BookmarksToggleAndStepAndComeBackFromTheBookmarkFile()
    {
        using (Viewer v = new Viewer("sample.ininlog"))
        {
            Jump(v.Window, "14:00:00.3000000_0001");
            Handler(v.Window, "searchToggleBookmarkToolStripMenuItem_Click");
            // Moved before the new bookmark, so the next bookmark search lands on it.
            Jump(v.Window, "14:00:00.1");
            Handler(v.Window, "searchNextBookmarkToolStripMenuItem_Click");
            UntilFocused(v.Window, "2026-12-01 14:00:00.3000000_0001");
            // The log's own bookmark comes next.
            Handler(v.Window, "searchNextBookmarkToolStripMenuItem_Click");
            UntilFocused(v.Window, "2026-12-01 14:00:00.6000000_0000");
            // Previous steps back from the log's own bookmark to the toggled one.
            Handler(v.Window, "searchPrevBookmarkToolStripMenuItem_Click");
            UntilFocused(v.Window, "2026-12-01 14:00:00.3000000_0001");

            // Closing writes the bookmark file in the format the bookmarks dialog exports; the log
            // itself is left alone, and opening it again reads the file.
            string log = File.ReadAllText("sample.ininlog");
            v.Window.Close();
            BookmarkCabinet saved = new BookmarkCabinet();
            show_bookmarks_dialog.read_bookmarks("sample.ininlog.ininlog_bkmk", saved);
            // The toggled bookmark and the log's own; saved[1] being "First error" puts them in
            // time order.
            Assert.Equal(2, saved.Count);
            Assert.Equal("First error", saved[1].message());
            Assert.Equal(log, File.ReadAllText("sample.ininlog"));
            v.Open("sample.ininlog");
            // The reopened window reads the bookmark file again.
            Assert.True(v.Window.m_userBookmarks.is_bookmarked(saved[0].timestamp()));
        }
    }

    [Fact]
    public void BookmarksDialogJumpsToTheChosenBookmark()
    {
        using (Viewer v = new Viewer("sample.ininlog"))
        {
            OnNextDialog(dlg =>
            {
                ((ListView)Field(dlg, "listView1")).Items[0].Selected = true;
                // The Yes result is what makes the dialog's caller jump.
                dlg.DialogResult = DialogResult.Yes;
            });
            Handler(v.Window, "showBookmarksToolStripMenuItem_Click");
            UntilFocused(v.Window, "2026-12-01 14:00:00.6000000_0000");
        }
    }

    [Fact]
    public void SwitchingLogWindowsLeavesOneSetOfTheActiveWindowsButtonsOnTheToolbar()
    {
        using (Viewer v = new Viewer("sample.ininlog", "sample_b.ininlog"))
        {
            Until(() => v.Main.MdiChildren.Length == 2);
            LogWindow other = (LogWindow)Array.Find(v.Main.MdiChildren, c => c != v.Window);
            // Maximised, as the settings start them: the case Mono activates without events.
            v.Window.WindowState = FormWindowState.Maximized;
            // Each window is activated in turn and the first once more, so switching back is
            // covered too.
            foreach (LogWindow w in new[] { v.Window, other, v.Window })
            {
                w.Activate();
                // Waits until the active window's refresh button has moved onto the main toolbar,
                // meaning its buttons were merged.
                Until(() => v.Main.ActiveMdiChild == w && ((ToolStripItem)Field(w, "refreshLogToolStripButton")).Owner == v.Main.toolStrip);
                // The main form's own 4 items and the 34 of the active log window.
                Assert.Equal(38, v.Main.toolStrip.Items.Count);
            }
        }
    }

    [Fact]
    public void SynchronizeNowMovesTheOtherWindowsToTheFocusedTime()
    {
        using (Viewer v = new Viewer("sample.ininlog", "sample_b.ininlog"))
        {
            Until(() => v.Main.MdiChildren.Length == 2);
            // "sample_b.ininlog" does not end with "/sample.ininlog", so this finds the other log.
            LogWindow sample = (LogWindow)Array.Find(v.Main.MdiChildren, c => ((LogWindow)c).m_strFileNamesWithData[0].filename.EndsWith("/sample.ininlog"));
            LogWindow other = (LogWindow)Array.Find(v.Main.MdiChildren, c => c != sample);
            Until(() => sample.m_firstVisibleMsg != null && other.m_firstVisibleMsg != null);
            // Focus on sample at 14:00:00.6, the time to synchronise to.
            Jump(sample, "14:00:00.6");
            Handler(sample, "timeSynchroNowToolStripButton_Click");
            // sample_b has no record at 14:00:00.6; its next one follows.
            UntilFocused(other, "2026-12-01 14:00:00.6100000_0000");
        }
    }

    static string Request(Viewer v, string function, string body = null)
    {
        // The listener port is read from the main form, so no fixed port is assumed.
        string url = string.Format("http://localhost:{0}/viewer/{1}", Field(v.Main, "m_httpListenerPort"), function);
        // The request runs on a pool thread while Until keeps pumping this thread's messages, so
        // the test thread is not blocked while the viewer answers; with a body it is sent by
        // UploadString, otherwise by DownloadString.
        Task<string> reply = Task.Run(() =>
        {
            using (WebClient client = new WebClient())
                return body == null ? client.DownloadString(url) : client.UploadString(url, body);
        });
        Until(() => reply.IsCompleted);
        // A failed request surfaces here as an exception from Result.
        return reply.Result;
    }

    [Fact]
    public void HttpControlJumpsFiltersRescansBookmarksAndRefreshes()
    {
        using (Viewer v = new Viewer("sample.ininlog"))
        {
            // date and time with utc=1 name a UTC position.
            Assert.Equal("<HTML><BODY>success</BODY></HTML>", Request(v, "jumpto?date=2026-12-01&time=14:00:00.7&utc=1"));
            UntilFocused(v.Window, "2026-12-01 14:00:00.7000000_0000");

            // The filter's XML goes as the request body and becomes the window's ad hoc filter.
            Assert.Equal("<HTML><BODY>success</BODY></HTML>", Request(v, "setfilter", new LogFilterOnThreadId(0xf10).to_xml()));
            Assert.Contains("LogFilterOnThreadId", v.Window.m_filterStringStack1.CurrentAdHocXml);

            // A bookmark record appended to the log; the rescan then finds it beside the log's
            // own.
            File.AppendAllText("sample.ininlog", "B|2026-12-01T14:00:00.800000000Z|0|0|Shutdown\n");
            Assert.Equal("<HTML><BODY>success</BODY></HTML>", Request(v, "rescanbookmarks"));
            Assert.Equal(2, v.Window.m_userBookmarks.Count);

            // Cleared so the thread 0xf10 filter set above does not hide the appended 0x1a2c row.
            v.Window.set_current_adhoc_filter(new LogFilterNoop());
            File.AppendAllText("sample.ininlog", "M|2026-12-01T14:00:01.000000000Z|0|note|0x1a2c|0|60|0|0x3e8a11c0|main.cpp|140|main|-|-|Appended later\n");
            Assert.Equal("<HTML><BODY>success</BODY></HTML>", Request(v, "refreshlog"));
            v.Window.JumpToTimestamp("2026-12-01", "14:00:01", true, true);
            UntilFocused(v.Window, "2026-12-01 14:00:01.0000000_0000");
            // An unknown function is answered with an HTML message, not an HTTP error.
            Assert.Equal("<HTML><BODY>Unknown function name in URL</BODY></HTML>", Request(v, "nosuchthing"));
        }
    }

    [Fact]
    public void FilterChangesThatFailLeaveTheWindowReadingUnderTheCurrentFilter()
    {
        using (Viewer v = new Viewer("sample.ininlog"))
        {
            LogWindowFilterStack stack = v.Window.m_filterStringStack1;
            // Pushes an entry that is not filter XML, so each change below fails when the filters
            // are combined.
            stack.push("not a filter", "not a filter", stack.CurrentCombinedXml);
            foreach (Action change in new Action[] {
                () => Request(v, "setfilter", new LogFilterOnThreadId(0xf10).to_xml()),
                () => Handler(v.Window, "filterClearAllToolStripMenuItem_Click"),
                () => v.Window.add_current_message_to_filter_common(new LogFilterOnTraceLevel(20)) })
            {
                // Each change stops the reader first; after its error a reader runs again.
                Thread reader = (Thread)Field(v.Window, "m_workerThread");
                string shown = null;
                // Records the error dialog's title and closes it.
                OnNextDialog(dlg => { shown = dlg.Text; dlg.Close(); });
                change();
                Until(() => shown != null);
                Until(() => Field(v.Window, "m_workerThread") != reader && ((Thread)Field(v.Window, "m_workerThread")).IsAlive);
            }
        }
    }

    [Fact]
    public void RescanBookmarksShowsWhatReopeningShowsAfterAnotherViewerWroteThem()
    {
        // sample.ininlog keeps a bookmark in the log itself; sample_b.ininlog has none.
        foreach (string log in new[] { "sample.ininlog", "sample_b.ininlog" })
            using (Viewer v = new Viewer(log))
            {
                // A second main window on the same copy stands in for another viewer.
                MDIMainForm second = new MDIMainForm(new[] { log });
                second.Show();
                LogWindow w = (LogWindow)second.MdiChildren[0];
                Until(() => w.m_firstVisibleMsg != null);
                Jump(w, "14:00:00.3");
                string mark = Focused(w);
                Handler(w, "searchToggleBookmarkToolStripMenuItem_Click");
                // Closing the second viewer writes the bookmark file that the first one then
                // rescans.
                second.Close();

                // Each bookmark as its UTC time and message, joined, so the lists before and after
                // reopening compare as one string.
                Func<string> shown = () => string.Join(",", v.Window.m_userBookmarks.Select(b => Helpers.timestamp_as_string(b.timestamp(), 0, true) + " " + b.message()));
                Assert.Equal("<HTML><BODY>success</BODY></HTML>", Request(v, "rescanbookmarks"));
                string rescanned = shown();
                Assert.Contains(mark, rescanned);
                v.Open(log);
                // Reopening reads the same bookmarks the rescan showed.
                Assert.Equal(shown(), rescanned);
            }
    }

    [Fact]
    public void MergedWindowWritesEachLogItsOwnBookmarks()
    {
        // "-m" opens both logs in one merged window, as the log source numbers below show.
        using (Viewer v = new Viewer("-m", "sample.ininlog", "sample_b.ininlog"))
        {
            // A row of sample.ininlog, then one of sample_b.ininlog (log source 2 in the merge).
            foreach (string t in new[] { "14:00:00.2500000_0000", "14:00:00.6100000_0000" })
            {
                Jump(v.Window, t);
                UntilFocused(v.Window, "2026-12-01 " + t);
                Handler(v.Window, "searchToggleBookmarkToolStripMenuItem_Click");
            }
            // Closing writes the bookmarks, each into its own log's bookmark file.
            v.Window.Close();
            // Reopens with the given command line and lists each bookmark's time of day and log
            // source; Substring(11) drops the date and the space.
            Func<string[], string> shown = logs =>
            {
                v.Open(logs);
                return string.Join(",", v.Window.m_userBookmarks.Select(b => Helpers.timestamp_as_string(b.timestamp(), 0, true).Substring(11) + "@" + b.log_source_id()));
            };
            // Alone, sample.ininlog shows its toggled row and its own bookmark, both as source 0.
            Assert.Equal("14:00:00.2500000_0000@0,14:00:00.6000000_0000@0", shown(new[] { "sample.ininlog" }));
            Assert.Equal("14:00:00.6100000_0000@0", shown(new[] { "sample_b.ininlog" }));
            // Merged, the sample_b.ininlog bookmark is source 2 again.
            Assert.Equal("14:00:00.2500000_0000@0,14:00:00.6000000_0000@0,14:00:00.6100000_0000@2", shown(new[] { "-m", "sample.ininlog", "sample_b.ininlog" }));
        }
    }

    [Fact]
    public void BookmarkFileEntryWithoutItsSequenceIsSkippedAtOpenAndRescan()
    {
        // CloseMessageBoxes closes message boxes and counts them in s_messageBoxes, so a zero
        // below means no error was shown.
        using (ToolsTests.CloseMessageBoxes())
        using (Viewer v = new Viewer(dir => File.WriteAllText(Path.Combine(dir, "sample.ininlog.ininlog_bkmk"), "<BookmarkData>"
            + "<Bookmark><Timestamp><Time>1796133600250000000</Time><Sequence>0</Sequence></Timestamp></Bookmark>"
            + "<Bookmark><Timestamp><Time>1796133600700000000</Time></Timestamp></Bookmark></BookmarkData>"), "sample.ininlog"))
        {
            Assert.Equal("<HTML><BODY>success</BODY></HTML>", Request(v, "rescanbookmarks"));
            // Only the entry with a sequence is kept; the other is skipped without an error.
            Assert.Equal(1796133600250000000UL, v.Window.m_userBookmarks.Single().timestamp().m_time.m_TimeValue);
            Assert.Equal(0, ToolsTests.s_messageBoxes);
        }
    }

    [Fact]
    public void AutoRefreshShowsRecordsAppendedToTheLog()
    {
        using (Viewer v = new Viewer("sample.ininlog"))
        {
            // Moved near the end of the log.
            Jump(v.Window, "14:00:00.9");
            ((System.Windows.Forms.Timer)Field(v.Window, "m_autoRefreshLogTimer")).Interval = 100;
            Handler(v.Window, "autoRefreshLogToolStripButton_Click");
            File.AppendAllText("sample.ininlog", "M|2026-12-01T14:00:01.000000000Z|0|note|0x1a2c|0|60|0|0x3e8a11c0|main.cpp|140|main|-|-|Appended later\n");
            MessageCache rows = (MessageCache)Field(v.Window, "m_LoadedEntries");
            // Waits until the last cached row is the appended one.
            Until(() => rows.back() != null && v.Window.RenderLogColumnTextMessage(rows.back(), false).Contains("Appended later"));
        }
    }

    [Fact]
    public void LogHeaderShowsTheLogsOwnHeaderWithItsTimeRange()
    {
        using (Viewer v = new Viewer("sample.ininlog"))
        {
            // Focused on a record of the nested SessionManager log, the log header is still the log's own.
            Jump(v.Window, "14:00:00.45");
            List<string> entries = new List<string>();
            OnNextDialog(dlg =>
            {
                // Collects name=value pairs from the dialog's list before closing it, so the
                // checks run after the handler returns.
                foreach (ListViewItem item in ((ListView)Field(dlg, "listEntries")).Items)
                    entries.Add(item.Text + "=" + item.SubItems[1].Text);
                dlg.Close();
            });
            Handler(v.Window, "logHeaderToolStripMenuItem_Click");
            Assert.Contains("FILENAME=IPServer.ininlog", entries);
            Assert.Contains("Log end (UTC)=2026-12-01 14:00:00.9000000", entries);
        }
    }
}
