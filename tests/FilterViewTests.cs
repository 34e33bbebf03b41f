/*
 * Drives the viewer's filter code through reflection and through real windows, reaching private
 * members with the Any flags and Call and comparing filter trees as XML flattened by Xml. Window
 * tests run inside WithSampleWindow, which opens the sample log and waits until every row is read.
 * When the test ends it puts back the settings and default filters files. Tests that need no
 * window build filters with ILogFilter.create_from_xml and check Helpers.filter_optimize,
 * Helpers.merge_into or the dialog's build_filter_spec directly. Window tests call the same
 * handlers a click would, then poll with NavigationTests.Until, because rows are filtered and
 * delivered after the call returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PELMEDEX.LogViewer;
using Xunit;

// The viewer's filter dialog, filter rewriting, saved filters file, filtering and time zones, over
// the sample log in stubs/samples.
[Collection("viewer windows")]
public class FilterViewTests
{
    /// <summary>
    /// Includes Static as well as instance members, so Call and the GetField lookups below reach
    /// private and static members alike.
    /// </summary>
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// Runs the first method that has the given name and argument count, in the order GetMethods
    /// returns them, so overloads that differ only in parameter types are not told apart; nothing
    /// matching throws MissingMethodException.
    /// </summary>
    static object Call(object target, string name, params object[] args)
    {
        foreach (MethodInfo m in target.GetType().GetMethods(Any))
            if (m.Name == name && m.GetParameters().Length == args.Length)
                return m.Invoke(target, args);
        throw new MissingMethodException(name);
    }

    /// <summary>
    /// Drops carriage returns and line feeds and removes spaces two at a time, so indented to_xml
    /// output can be compared with the single-line literals here; an even run of indentation
    /// vanishes, an odd one leaves one space.
    /// </summary>
    static string Xml(ILogFilter filter)
    {
        return filter.to_xml().Replace("\r", "").Replace("\n", "").Replace("  ", "");
    }

    // Opens the sample in the main window as the command line does and hands both to the action
    // (here and in ToolsTests). The settings file and the default filters file the viewer writes
    // are put back afterwards.
    internal static void WithSampleWindow(Action<MDIMainForm, LogWindow> action)
    {
        // The two files the viewer may write while running; contents holds each one's bytes, or
        // null where it did not exist, so the finally block can either rewrite it or delete it.
        string[] kept = { Path.Combine(Helpers.get_preferences_path(), "pelmedex_traceviewer_settings.xml"), Helpers.get_default_filters_file() };
        byte[][] contents = Array.ConvertAll(kept, f => File.Exists(f) ? File.ReadAllBytes(f) : null);
        string oldDir = Environment.CurrentDirectory;
        // The command line below names the sample relative to the current directory, so the test
        // binary folder, which holds samples/, is made current until the finally block.
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        MDIMainForm main = null;
        try
        {
            main = new MDIMainForm(new string[] { "samples/sample.ininlog" });
            main.Show();
            // Assert.Single fails unless the command line opened exactly one child window.
            LogWindow window = (LogWindow)Assert.Single(main.MdiChildren);
            // All of the sample's rows, not just the first: the reader delivers them one by one.
            NavigationTests.Until(() => window.m_firstVisibleMsg != null && Loaded(window).IsLoadedEOD);
            action(main, window);
        }
        finally
        {
            Environment.CurrentDirectory = oldDir;
            // The action may already have closed the main window itself, as the dialog-bounds test
            // does, so Close is called only on a form not yet disposed.
            if (main != null && !main.IsDisposed)
                main.Close();
            // A file that existed gets its old bytes back; one that only this run created is
            // deleted.
            for (int i = 0; i < kept.Length; i++)
            {
                if (contents[i] != null)
                    File.WriteAllBytes(kept[i], contents[i]);
                else if (File.Exists(kept[i]))
                    File.Delete(kept[i]);
            }
        }
    }

    /// <summary>
    /// The window's private cache of rows read from the log.
    /// </summary>
    static MessageCache Loaded(LogWindow window)
    {
        return (MessageCache)typeof(LogWindow).GetField("m_LoadedEntries", Any).GetValue(window);
    }

    /// <summary>
    /// Walks the cache forward from the first visible message to its end, so rows above that
    /// message are left out of the list.
    /// </summary>
    static List<LogMessage> LoadedRows(LogWindow window)
    {
        List<LogMessage> rows = new List<LogMessage>();
        IEnumerator<LogMessage> it = Loaded(window).GetEnumeratorAt(window.m_firstVisibleMsg, FilteredReader.EScanDirection.eScanForward);
        while (it.MoveNext())
            rows.Add(it.Current);
        return rows;
    }

    [Fact]
    public void FilterDialogRoundTripsTheOtherNodeKindsAndOperators()
    {
        // Every kind but String Match and Timestamp Range (ViewerFormsTests), under an OR, with an
        // AND and a NOT, as the dialog builds them from a saved filter and back.
        string kinds = "<LogFilterOperatorOr enabled=\"false\" label=\"All kinds\">"
            + "<LogFilterOnThreadId enabled=\"true\"><Value>6700</Value></LogFilterOnThreadId>"
            + "<LogFilterOnUserMsgType enabled=\"true\"><Value>3</Value><Value>4</Value></LogFilterOnUserMsgType>"
            + "<LogFilterOnFunctionName enabled=\"true\"><Value>NetIO::run</Value></LogFilterOnFunctionName>"
            + "<LogFilterOnTopicName enabled=\"true\"><Value>SessionManager:Sessions</Value></LogFilterOnTopicName>"
            + "<LogFilterOnTopicLevel enabled=\"true\"><Topic name=\"IPServer:Network\" level=\"40\" /></LogFilterOnTopicLevel>"
            + "<LogFilterOnCallLevel enabled=\"true\"><Value>2</Value></LogFilterOnCallLevel>"
            + "<LogFilterOnTraceLevel enabled=\"true\" level=\"20\" />"
            + "<LogFilterOnThisPointer enabled=\"true\"><Value>2134514688</Value></LogFilterOnThisPointer>"
            + "<LogFilterOnTrustLevel enabled=\"false\" level=\"1\" />"
            + "<LogFilterOnStringContextAttribute enabled=\"true\" name=\"CallId\"><Value>call-0001</Value></LogFilterOnStringContextAttribute>"
            + "<LogFilterOnValueContextAttribute enabled=\"true\" name=\"RetryCount\"><Value>2</Value></LogFilterOnValueContextAttribute>"
            + "<LogFilterOnFileAndLine enabled=\"true\"><Location file=\"sessionmgr.cpp\" line=\"210\" /></LogFilterOnFileAndLine>"
            + "<LogFilterOnBookmarks enabled=\"true\" />"
            + "<LogFilterOperatorAnd enabled=\"true\" label=\"inner\"><LogFilterOnInException enabled=\"true\" /></LogFilterOperatorAnd>"
            + "<LogFilterOperatorNot enabled=\"true\"><LogFilterOperatorAnd enabled=\"true\"><LogFilterOnInException enabled=\"false\" /></LogFilterOperatorAnd></LogFilterOperatorNot>"
            + "</LogFilterOperatorOr>";
        // The OR is wrapped in an outer AND, and build_filter_spec must rebuild exactly this
        // shape, including the disabled root, the labels and the empty bookmarks node.
        string bank = "<LogFilterOperatorAnd enabled=\"true\">" + kinds + "</LogFilterOperatorAnd>";

        // The log is opened only for its context attribute definitions, which the dialog needs for
        // the CallId and RetryCount nodes.
        LogReader log = new LogReader(new LogReaderContext());
        log.open_log(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples", "sample.ininlog"), new LogProperties());
        BinLogContextAttribute[] attributes = new BinLogContextAttribute[log.context_attribute_count()];
        for (uint i = 0; i < attributes.Length; i++)
            attributes[i] = log.context_attribute_at_idx(i);

        using (FilterConfigDlg dlg = new FilterConfigDlg())
        {
            // The dialog's attribute and topic lists are set directly, as no viewer window fills
            // them here.
            typeof(FilterConfigDlg).GetField("m_ContextAttributes", Any).SetValue(dlg, attributes);
            typeof(FilterConfigDlg).GetField("m_TraceTopics", Any).SetValue(dlg, new string[] { "Startup", "Network", "Sessions" });
            TreeView named = (TreeView)typeof(FilterConfigDlg).GetField("filterTreeNamed", Any).GetValue(dlg);
            Call(dlg, "CreateNodeObjectRootLevel", ILogFilter.create_from_xml(bank), named.Nodes);

            object[] built = new object[2];
            // Invoke copies out and ref results back into the argument array, so the filter
            // build_filter_spec produces is read from built[0].
            typeof(FilterConfigDlg).GetMethod("build_filter_spec", Any).Invoke(dlg, built);
            // Both sides go through create_from_xml and Xml, so only the content of the tree is
            // compared, not how to_xml formats it.
            Assert.Equal(Xml(ILogFilter.create_from_xml(bank)), Xml((ILogFilter)built[0]));
        }
    }

    [Fact]
    public void FilterDialogBoundsAreKeptWhenTheViewerCloses()
    {
        WithSampleWindow((main, window) =>
        {
            Call(window, "filterConfigToolStripMenuItem_Click", null, EventArgs.Empty);
            // The dialog opened by the menu handler just above.
            FilterConfigDlg dlg = main.get_filter_config_dialog(false);
            dlg.Left = 123;
            dlg.Top = 77;
            // Closing the viewer is what stores the bounds, so they are read from the config only
            // afterwards.
            main.Close();
            Assert.Equal(123, main.Config.filterCfgConfig.LastLeft);
            Assert.Equal(77, main.Config.filterCfgConfig.LastTop);
        });
    }

    [Fact]
    public void OptimizingDropsDisabledPartsUnwrapsSinglesAndSplicesNestedAnds()
    {
        // Traced: the inner AND is spliced into the outer one, the disabled trace level is
        // dropped, the one-child OR becomes its child, and the NOT over an empty AND is dropped,
        // leaving three leaves under one AND.
        ILogFilter tree = ILogFilter.create_from_xml("<LogFilterOperatorAnd enabled=\"true\">"
            + "<LogFilterOperatorAnd enabled=\"true\"><LogFilterOnThreadId enabled=\"true\"><Value>1</Value></LogFilterOnThreadId>"
            + "<LogFilterOnCallLevel enabled=\"true\"><Value>2</Value></LogFilterOnCallLevel></LogFilterOperatorAnd>"
            + "<LogFilterOnTraceLevel enabled=\"false\" level=\"20\" />"
            + "<LogFilterOperatorOr enabled=\"true\"><LogFilterOnInException enabled=\"true\" /></LogFilterOperatorOr>"
            + "<LogFilterOperatorNot enabled=\"true\"><LogFilterOperatorAnd enabled=\"true\" /></LogFilterOperatorNot>"
            + "</LogFilterOperatorAnd>");

        Assert.Equal("<LogFilterOperatorAnd enabled=\"true\">"
            + "<LogFilterOnThreadId enabled=\"true\"><Value>1</Value></LogFilterOnThreadId>"
            + "<LogFilterOnCallLevel enabled=\"true\"><Value>2</Value></LogFilterOnCallLevel>"
            + "<LogFilterOnInException enabled=\"true\" /></LogFilterOperatorAnd>", Xml(Helpers.filter_optimize(tree)));
        // An OR with nothing left in it optimizes to null, not to an empty node.
        Assert.Null(Helpers.filter_optimize(ILogFilter.create_from_xml("<LogFilterOperatorOr enabled=\"true\" />")));

        // Two ORs under an AND stay two: (a or b) and (c or d).
        string andOfOrs = "<LogFilterOperatorAnd enabled=\"true\">"
            + "<LogFilterOperatorOr enabled=\"true\"><LogFilterOnThreadId enabled=\"true\"><Value>1</Value></LogFilterOnThreadId><LogFilterOnInException enabled=\"true\" /></LogFilterOperatorOr>"
            + "<LogFilterOperatorOr enabled=\"true\"><LogFilterOnCallLevel enabled=\"true\"><Value>2</Value></LogFilterOnCallLevel><LogFilterOnBookmarks enabled=\"true\" /></LogFilterOperatorOr>"
            + "</LogFilterOperatorAnd>";
        // Equal to its own input: neither OR is spliced into the AND.
        Assert.Equal(Xml(ILogFilter.create_from_xml(andOfOrs)), Xml(Helpers.filter_optimize(ILogFilter.create_from_xml(andOfOrs))));
    }

    [Fact]
    public void MergingJoinsTopicsKeepsTheHigherTraceLevelAndRefusesOtherPairs()
    {
        ILogFilter topics = ILogFilter.create_from_xml("<LogFilterOnTopicName enabled=\"true\"><Value>IPServer:Startup</Value></LogFilterOnTopicName>");
        // Values are appended after the existing ones and a value already present is not repeated,
        // so Startup plus Network and Startup gives Startup, Network.
        Assert.True(Helpers.merge_into(topics, ILogFilter.create_from_xml(
            "<LogFilterOnTopicName enabled=\"true\"><Value>IPServer:Network</Value><Value>IPServer:Startup</Value></LogFilterOnTopicName>"), false));
        Assert.Equal("<LogFilterOnTopicName enabled=\"true\"><Value>IPServer:Startup</Value><Value>IPServer:Network</Value></LogFilterOnTopicName>", Xml(topics));

        LogFilterOnTraceLevel level = (LogFilterOnTraceLevel)ILogFilter.create_from_xml("<LogFilterOnTraceLevel enabled=\"true\" level=\"60\" />");
        ILogFilter lower = ILogFilter.create_from_xml("<LogFilterOnTraceLevel enabled=\"true\" level=\"20\" />");
        // With the last argument false the higher level, 60, is kept.
        Assert.True(Helpers.merge_into(level, lower, false));
        Assert.Equal(60, (int)level.trace_level);
        // With it true the lower level, 20, replaces 60.
        Assert.True(Helpers.merge_into(level, lower, true));
        Assert.Equal(20, (int)level.trace_level);

        // A topic filter and a trace level filter are not merged.
        Assert.False(Helpers.merge_into(topics, lower, false));
        // Two thread id filters are refused as well, even though they are the same kind.
        Assert.False(Helpers.merge_into(ILogFilter.create_from_xml("<LogFilterOnThreadId enabled=\"true\"><Value>1</Value></LogFilterOnThreadId>"),
            ILogFilter.create_from_xml("<LogFilterOnThreadId enabled=\"true\"><Value>2</Value></LogFilterOnThreadId>"), false));
    }

    [Fact]
    public void AppliedFilterShowsOnlyTheMatchingSampleRowsAndClearingShowsAllAgain()
    {
        WithSampleWindow((main, window) =>
        {
            // Thread 6976 is 0x1b40, the id the rows are checked against below.
            Call(window, "filterConfigToolStripMenuItem_OnApply", new LogFilterOperatorAnd(),
                ILogFilter.create_from_xml("<LogFilterOperatorAnd enabled=\"true\"><LogFilterOnThreadId enabled=\"true\"><Value>6976</Value></LogFilterOnThreadId></LogFilterOperatorAnd>"));
            // Rows can still be arriving after the first visible one, so the wait includes the read row.
            NavigationTests.Until(() => window.m_firstVisibleMsg != null && window.m_firstVisibleMsg.thread_id() == 0x1b40
                && LoadedRows(window).Exists(m => m.function_name() == "Connection::read"));

            List<LogMessage> rows = LoadedRows(window);
            // Every row from the first visible one onwards belongs to the filtered thread.
            Assert.All(rows, m => Assert.Equal(0x1b40ul, m.thread_id()));
            Assert.Contains(rows, m => m.function_name() == "Connection::read");

            Call(window, "filterClearAllToolStripMenuItem_Click", null, EventArgs.Empty);
            // Rows of another thread, 0x1a2c, reappear once the filter is cleared.
            NavigationTests.Until(() => LoadedRows(window).Exists(m => m.thread_id() == 0x1a2c));
        });
    }

    [Fact]
    public void TimeZoneViewsShowUtcTheLogCreatorsZoneOrThisMachinesZone()
    {
        WithSampleWindow((main, window) =>
        {
            // The first record with a thread is at 14:00:00.1 UTC; the log was written at TZOFFSET 300.
            LogMessage msg = LoadedRows(window).Find(m => m.thread_id() == 0x1a2c);
            Func<string> shown = () => (string)Call(window, "RenderLogColumnTextTimestamp", msg);

            // The choice of zone applies at once, so the same message is rendered again after each
            // switch.
            Call(main, "timeZoneUniversalToolStripMenuItem_Click", null, EventArgs.Empty);
            Assert.StartsWith("14:00:00.1", shown());
            Call(main, "timeZoneLogLocalToolStripMenuItem_Click", null, EventArgs.Empty);
            // TZOFFSET 300 is five hours behind UTC: 14:00:00.1 UTC shows as 09:00:00.1 in the
            // log's zone.
            Assert.StartsWith("09:00:00.1", shown());
            Call(main, "timeZoneMyLocalToolStripMenuItem_Click", null, EventArgs.Empty);
            // The expected value is worked out from this machine's own zone for the same instant,
            // so the test holds on any machine.
            DateTime local = new DateTime(2026, 12, 1, 14, 0, 0, DateTimeKind.Utc).ToLocalTime();
            Assert.StartsWith(local.ToString("HH:mm:ss") + ".1", shown());
            // The last choice is kept in the main configuration.
            Assert.Equal(TimeZoneViewOption.eTimeZoneMyLocal, main.Config.mainConfig.TimeZoneOption);
        });
    }

    [Fact]
    public void ShowFunctionNamesToggleRedrawsRowsAlreadyShown()
    {
        WithSampleWindow((main, window) =>
        {
            LogMessage msg = LoadedRows(window).Find(m => m.function_name() == "Listener::Listener");
            // Compared with the state before the toggle, so the test holds whichever setting the
            // saved configuration starts with.
            bool shownBefore = window.RenderLogColumnTextMessage(msg, true).Contains("Listener::Listener : ");
            Call(window, "showFunctionNamesToolStripMenuItem_Click", null, EventArgs.Empty);
            // The same message object is rendered again without being read anew, so the new
            // setting affects rows already loaded.
            Assert.Equal(!shownBefore, window.RenderLogColumnTextMessage(msg, true).Contains("Listener::Listener : "));
        });
    }

    [Fact]
    public void SavedFiltersFileIsWrittenAndReadBackDisabledUnderTheirLabels()
    {
        WithSampleWindow((main, window) =>
        {
            window.write_saved_filters(ILogFilter.create_from_xml("<LogFilterOperatorOr enabled=\"true\">"
                + "<LogFilterOperatorAnd enabled=\"true\" label=\"Errors\"><LogFilterOnTraceLevel enabled=\"true\" level=\"20\" /></LogFilterOperatorAnd>"
                + "<LogFilterOnInException enabled=\"true\" /></LogFilterOperatorOr>"));
            // Written to the default filters file, which WithSampleWindow puts back when the test
            // ends.
            Assert.True(File.Exists(Helpers.get_default_filters_file()));

            ILogFilter back = (ILogFilter)Call(window, "read_saved_filters");
            // Each child of the root OR comes back disabled; the labelled AND keeps "Errors", and
            // the unlabelled InException node is wrapped in an AND labelled "Unnamed filter".
            Assert.Equal("<LogFilterOperatorOr enabled=\"true\">"
                + "<LogFilterOperatorAnd enabled=\"false\" label=\"Errors\"><LogFilterOnTraceLevel enabled=\"true\" level=\"20\" /></LogFilterOperatorAnd>"
                + "<LogFilterOperatorAnd enabled=\"false\" label=\"Unnamed filter\"><LogFilterOnInException enabled=\"true\" /></LogFilterOperatorAnd>"
                + "</LogFilterOperatorOr>", Xml(back));
        });
    }
}
