/*
 * Exercises the log viewer end to end over the sample logs: opening readers, the main window's
 * command line and file drop, early command-line handling, settings persistence, column layouts,
 * the message cache's enumerators and selection tracking. Open and FirstMessages are shared
 * helpers that build a LogReader on a sample and pull its leading messages. WithSettingsFileKept
 * wraps every test that creates a main window or saves settings, so the user's settings file ends
 * as it began. Tests that open windows wait with NavigationTests.Until before asserting, and the
 * collection attribute groups the class with others under "viewer windows".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using PELMEDEX.LogViewer;
using Xunit;

// The viewer's own open path, command line, settings, columns and row caches, over the sample logs
// in stubs/samples.
[Collection("viewer windows")]
public class ViewerTests
{
    /// <summary>
    /// The samples folder is found under the application base directory, not the current directory,
    /// so it does not depend on where the runner starts.
    /// </summary>
    static string SampleDir
    {
        get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples"); }
    }

    /// <summary>
    /// Each call builds a fresh context and default properties, so readers opened by different
    /// tests share nothing.
    /// </summary>
    static LogReader Open(string name)
    {
        LogReader log = new LogReader(new LogReaderContext());
        log.open_log(Path.Combine(SampleDir, name), new LogProperties());
        return log;
    }

    /// <summary>
    /// Walks the reader from seek_first through next until it reports false or count messages are
    /// gathered; with count 4 over a longer log it stops after four, and over a shorter log it
    /// returns all it found.
    /// </summary>
    static List<LogMessage> FirstMessages(ILogReader reader, int count)
    {
        List<LogMessage> seen = new List<LogMessage>();
        LogMessage msg = new LogMessage();
        ReaderControl rc = new ReaderControl();
        for (bool ok = reader.seek_first(msg, rc); ok && seen.Count < count; ok = reader.next(msg, rc))
        {
            seen.Add(msg);
            // A new object is made after each add, so next is never handed a message already
            // stored in the list.
            msg = new LogMessage();
        }
        return seen;
    }

    // The viewer writes its settings file when the main window goes away; the user's own file is
    // put back afterwards.
    static void WithSettingsFileKept(Action action)
    {
        string file = Path.Combine(Helpers.get_preferences_path(), "pelmedex_traceviewer_settings.xml");
        // A null here records that no settings file existed before the action ran.
        byte[] kept = File.Exists(file) ? File.ReadAllBytes(file) : null;
        try
        {
            action();
        }
        finally
        {
            // If a file existed, its bytes are written back; otherwise any file the action created
            // is deleted.
            if (kept != null)
                File.WriteAllBytes(file, kept);
            else if (File.Exists(file))
                File.Delete(file);
        }
    }

    [Fact]
    public void CommandLineOpensMergedLogsAtTheJumpTimeAndShowsRows()
    {
        WithSettingsFileKept(() =>
        {
            // Switches start with '-' or '/', so the logs are given relative to the current folder.
            string oldDir = Environment.CurrentDirectory;
            // The relative "samples/..." arguments resolve against this folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            MDIMainForm main = null;
            try
            {
                main = new MDIMainForm(new string[] {
                    "-m", "samples/sample.ininlog", "samples/missing.ininlog", "--jump", "09:00:00.5", "samples/sample_b.ininlog" });
                main.Show();
                // Assert.Single fails unless exactly one MDI child exists and returns it, showing
                // that all listed logs share one window.
                LogWindow window = (LogWindow)Assert.Single(main.MdiChildren);
                // Rows can be checked only once the window has set its first visible message, so
                // the test waits for that.
                NavigationTests.Until(() => window.m_firstVisibleMsg != null);

                // The missing log is dropped; the other two are merged into one window.
                Assert.Equal(2, window.m_strFileNamesWithData.Count);
                // The --jump value is kept as the text given on the command line.
                Assert.Equal("09:00:00.5", window.InitialTimestamp);
                Assert.NotNull(window.m_firstVisibleMsg);
                // 09:00:00.5 in the log's zone (TZOFFSET 300) is 14:00:00.5 UTC: NetIO::run.
                Assert.Contains("NetIO::run", window.RenderLogColumnTextMessage(window.m_firstVisibleMsg, false));
            }
            finally
            {
                Environment.CurrentDirectory = oldDir;
                // main stays null if the constructor threw, so Close is skipped then.
                if (main != null)
                    main.Close();
            }
        });
    }

    [Fact]
    public void DroppedLogsOpenOneWindowEachAndGoToTheRecentList()
    {
        WithSettingsFileKept(() =>
        {
            // With no arguments no log window opens, so every child counted below comes from the
            // drop.
            MDIMainForm main = new MDIMainForm(new string[0]);
            try
            {
                main.Show();
                string[] files = { Path.Combine(SampleDir, "sample.ininlog"), Path.Combine(SampleDir, "sample_b.ininlog") };
                DataObject data = new DataObject(DataFormats.FileDrop, files);
                // OnDragDrop is protected on Control, so it is called by reflection with a
                // FileDrop payload built as a real drop would carry it.
                typeof(Control).GetMethod("OnDragDrop", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(main, new object[] { new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
                NavigationTests.Until(() => main.MdiChildren.Length == 2);

                Assert.Equal(2, main.MdiChildren.Length);
                foreach (Form child in main.MdiChildren)
                    Assert.Single(((LogWindow)child).m_strFileNamesWithData);
                // The second dropped file is at index 0, so the recent list holds the latest
                // opened file first.
                Assert.Equal(files[1], main.Config.mainConfig.MRUList[0]);
                Assert.Equal(files[0], main.Config.mainConfig.MRUList[1]);
            }
            finally
            {
                main.Close();
            }
        });
    }

    [Fact]
    public void EarlyCommandLineEndsOnlyForHelpOrVersion()
    {
        // A mixed-case --Help among repeated merge switches makes the call return false, so
        // startup is not ended.
        Assert.False(MDIMainForm.ProcessEarlyCommandLine(new string[] { "-m", "--merged", "--Help", "x.ininlog" }));

        // -v shows the version box; a timer closes it, as a user would.
        Timer closer = new Timer();
        // The form timer fires only while messages are pumped, which the modal version box does;
        // after 300 ms every open form is closed.
        closer.Interval = 300;
        closer.Tick += delegate
        {
            // Open forms are copied into a list first, because closing one changes
            // Application.OpenForms during the loop.
            foreach (Form f in new List<Form>(EnumerateOpenForms()))
                f.Close();
        };
        closer.Start();
        try
        {
            // Combined switches in "-mv" still include v, so the call returns true.
            Assert.True(MDIMainForm.ProcessEarlyCommandLine(new string[] { "x.ininlog", "-mv" }));
        }
        finally
        {
            // Stopping the timer keeps it from closing forms of later tests.
            closer.Stop();
        }
    }

    static IEnumerable<Form> EnumerateOpenForms()
    {
        foreach (Form f in Application.OpenForms)
            yield return f;
    }

    [Fact]
    public void SettingsSurviveSaveAndLoad()
    {
        WithSettingsFileKept(() =>
        {
            Configuration cfg = new Configuration();
            cfg.mainConfig.TimeZoneOption = TimeZoneViewOption.eTimeZoneUTC;
            cfg.mainConfig.LastOpenDirectory = "/var/log/pelmedex";
            cfg.mainConfig.MRUList.Add("/var/log/pelmedex/a.ininlog");
            // Column layouts are kept per file extension as XML text.
            cfg.logWindowConfig.ColumnConfigByExt.Add(".ininlog", "<Columns><Column name='Message' width='300'/></Columns>");
            Configuration.Save(cfg);

            Configuration back = Configuration.Load();
            Assert.Equal(TimeZoneViewOption.eTimeZoneUTC, back.mainConfig.TimeZoneOption);
            Assert.Equal("/var/log/pelmedex", back.mainConfig.LastOpenDirectory);
            Assert.Equal(new List<string> { "/var/log/pelmedex/a.ininlog" }, back.mainConfig.MRUList);
            // XML is compared ignoring white space, since the saved text need not match the input
            // byte for byte.
            Assert.True(XmlCompare.is_equal_xml_ignore_white_space("<Columns><Column name='Message' width='300'/></Columns>",
                back.logWindowConfig.ColumnConfigByExt[".ininlog"]));
        });
    }

    [Fact]
    public void ColumnLayoutRoundTripsIncludingContextAttributeColumns()
    {
        LogReader log = Open("sample.ininlog");
        List<BinLogContextAttribute> attributes = new List<BinLogContextAttribute>();
        // The log's context attributes are gathered by index so columns can be matched against
        // them.
        for (uint i = 0; i < log.context_attribute_count(); i++)
            attributes.Add(log.context_attribute_at_idx(i));

        ColumnManagement cols = new ColumnManagement();
        cols.load_from_xml("<Columns><Column name='Icon' width='17'/><Column name='Call Id' width='90'/>"
            + "<Column name='Nowhere' width='50'/><Column name='Message' width='400'/></Columns>", 1);
        cols.initialize_for_log(attributes);

        // The context attribute column is found by its description and shown under it; a column
        // this log lacks is kept but not shown.
        Assert.Equal(4u, cols.num_cols());
        Assert.Equal(3u, cols.num_visible_cols());
        Assert.Equal("Call Id", cols.get_visible_column_at(1).m_name);
        // A context attribute column gets a type number past eColType_LAST; here Call Id gets
        // eColType_LAST + 3.
        Assert.Equal((uint)ColumnManagement.EColType.eColType_LAST + 3, cols.get_visible_column_at(1).m_type);

        // Changing the third visible column's width before saving shows that width is carried
        // through save_to_xml and load_from_xml.
        cols.get_visible_column_at(2).m_width = 250;
        ColumnManagement again = new ColumnManagement();
        again.load_from_xml(cols.save_to_xml(), 1);
        again.initialize_for_log(attributes);
        Assert.Equal("Call Id", again.get_visible_column_at(1).m_name);
        Assert.Equal(250u, again.get_visible_column_at(2).m_width);
        Assert.Equal(3u, again.num_visible_cols());

        // A column name with an apostrophe is saved so that the layout reads back.
        ColumnManagement quoted = new ColumnManagement();
        quoted.load_from_xml("<Columns><Column name=\"Owner's Id\" width='60'/></Columns>", 1);
        quoted.initialize_for_log(attributes);
        // The layout is rewritten as XML and read again, so the apostrophe in the name must
        // survive that quoting.
        quoted.update_xml_representation();
        quoted.initialize_for_log(attributes);
        Assert.Equal("Owner's Id", ((ColumnDef)quoted.col_definitions()[0]).m_name);
    }

    [Fact]
    public void CacheEnumeratesRowsDownwardsAndUpwards()
    {
        List<LogMessage> rows = FirstMessages(Open("sample.ininlog"), 4);
        MessageCache cache = new MessageCache();
        foreach (LogMessage m in rows)
            cache.add_back(m);

        List<LogMessage> down = new List<LogMessage>();
        // The forward enumerator starts at the given message and includes it.
        IEnumerator<LogMessage> it = cache.GetEnumeratorAt(rows[1], FilteredReader.EScanDirection.eScanForward);
        while (it.MoveNext())
            down.Add(it.Current);
        Assert.Equal(new[] { rows[1], rows[2], rows[3] }, down);

        List<LogMessage> up = new List<LogMessage>();
        // Going backwards from rows[2] yields it first, then the earlier rows down to the first.
        it = cache.GetEnumeratorAt(rows[2], FilteredReader.EScanDirection.eScanBackwards);
        while (it.MoveNext())
            up.Add(it.Current);
        Assert.Equal(new[] { rows[2], rows[1], rows[0] }, up);
    }

    [Fact]
    public void SelectionTellsApartMessagesWithEqualTimestamps()
    {
        // The first records of the two samples share time and sequence number, not their bookmark.
        LogMessage a = FirstMessages(Open("sample.ininlog"), 1)[0];
        LogMessage b = FirstMessages(Open("sample_b.ininlog"), 1)[0];
        Assert.True(a.timestamp().is_equal_to(b.timestamp()));

        // The tracker tells the two messages apart although their timestamps are equal; adding a a
        // second time leaves the count at 2.
        SelectionTracker selection = new SelectionTracker();
        selection.Add(a);
        Assert.True(selection.Contains(a));
        Assert.False(selection.Contains(b));
        selection.Add(b);
        selection.Add(a);
        Assert.Equal(2, selection.Count);
        selection.Remove(a);
        Assert.False(selection.Contains(a));
        Assert.True(selection.Contains(b));
    }
}
