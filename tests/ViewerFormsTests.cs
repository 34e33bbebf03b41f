/*
 * Exercises viewer classes directly, without a running viewer. Filter-dialog tree nodes are
 * created and driven by reflection: each is loaded from a filter and built back into one for
 * comparison. The filter stack, bookmark cabinet and external program monitor are used through
 * their public members. The node tests reach edit controls through non-public fields, so renaming
 * those fields or the nested types breaks them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using PELMEDEX.LogViewer;
using Xunit;

// The filter dialog's tree nodes, the filter undo stack, the bookmark cabinet and the monitor of
// outside programs, through the viewer's own classes.
public class ViewerFormsTests
{
    // The node classes are private to FilterConfigDlg; they are reached by name.
    static object NewFilterNode(string typeName, params object[] args)
    {
        // GetNestedType with NonPublic finds the private classes; the args array picks the
        // constructor, and NonPublic in the flags also allows a non-public constructor.
        Type t = typeof(FilterConfigDlg).GetNestedType(typeName, BindingFlags.NonPublic);
        return Activator.CreateInstance(t, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
    }

    static ILogFilter Build(object node)
    {
        // GetMethod without flags finds only public methods, so BuildFilterCriteria and
        // LoadFilterCriteria must stay public on each node class.
        return (ILogFilter)node.GetType().GetMethod("BuildFilterCriteria").Invoke(node, null);
    }

    static void Load(object node, ILogFilter filter)
    {
        node.GetType().GetMethod("LoadFilterCriteria").Invoke(node, new object[] { filter });
    }

    [Fact]
    public void StringMatchNodeRoundTripsStringsAndFlags()
    {
        // Two specs that differ in every field, plus a non-default format flag, so a swap or a
        // dropped value shows up.
        LogFilterOnString filter = new LogFilterOnString();
        StringFilterSpecVector_t strings = new StringFilterSpecVector_t();
        strings.Add(new StringFilterSpec("conn.*lost", LogFilterOnString.EMatchModeFlag.UseRegEx, true));
        strings.Add(new StringFilterSpec("Timeout", LogFilterOnString.EMatchModeFlag.CaseInsensitive, false));
        filter.strings = strings;
        filter.format_flags = LogFilterOnString.EMatchFormatFlag.MatchFunctionName;

        object node = NewFilterNode("TreeNodeStringMatch");
        Load(node, filter);
        LogFilterOnString built = (LogFilterOnString)Build(node);

        StringFilterSpecVector_t got = new StringFilterSpecVector_t();
        // get_strings fills the vector it is given, in the order the specs were added.
        built.get_strings(got);
        Assert.Equal(2, got.Count);
        Assert.Equal("conn.*lost", got[0].searchString);
        Assert.Equal(LogFilterOnString.EMatchModeFlag.UseRegEx, got[0].flags);
        Assert.True(got[0].enabled);
        Assert.Equal("Timeout", got[1].searchString);
        Assert.Equal(LogFilterOnString.EMatchModeFlag.CaseInsensitive, got[1].flags);
        Assert.False(got[1].enabled);
        Assert.Equal(LogFilterOnString.EMatchFormatFlag.MatchFunctionName, built.format_flags);
    }

    [Fact]
    public void ContextAttributeNodeTakesANegativeValue()
    {
        // The cast to object passes the empty array as one constructor argument instead of
        // spreading it as params.
        object node = NewFilterNode("TreeNodeContextAttribute", (object)new BinLogContextAttribute[0]);
        Load(node, new LogFilterOnValueContextAttribute("FuelDelta", new UInt64Vector_t()));
        // Puts "-15" into the edit form's list as if typed, bypassing its input controls.
        object form = node.GetType().GetField("m_editForm").GetValue(node);
        ((ListBox)form.GetType().GetField("listSearchStrings", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).Items.Add("-15");

        UInt64Vector_t values = new UInt64Vector_t();
        ((LogFilterOnValueContextAttribute)Build(node)).get_attribute_values(values);
        // The negative value is stored as its two's-complement bit pattern, 2^64 - 15 =
        // 18446744073709551601.
        Assert.Equal(unchecked((ulong)-15L), values[0]);
    }

    [Fact]
    public void TimestampRangeNodeRoundTripsThroughTheLogCreatorsZone()
    {
        // 2026-12-13 10:00:00.123456789 UTC; the node shows it in a zone 300 minutes off.
        ulong start = Helpers.string_as_timestamp("2026-12-13 10:00:00.123456789", 0);
        ulong stop = Helpers.string_as_timestamp("2026-12-13 11:30:00.000000500", 0);
        // Sequence id 7 on start and 0 on stop, with outside-range mode, so the built filter shows
        // that each of these is carried over.
        LogFilterOnTimeRange filter = new LogFilterOnTimeRange();
        filter.abs_time_start = new MessageTimestamp(start, 7);
        filter.abs_time_stop = new MessageTimestamp(stop, 0);
        filter.mode = LogFilterOnTimeRange.EMode.eFilterModeOutsideRange;

        // Built with the log-local zone option, the 300-minute offset and both instants; the round
        // trip must return the exact UTC values, sub-second digits included, despite the shown
        // offset.
        object node = NewFilterNode("TreeNodeTimestampRange", TimeZoneViewOption.eTimeZoneLogLocal, 300, 60,
            new AbsoluteTime(start), new AbsoluteTime(stop));
        Load(node, filter);
        LogFilterOnTimeRange built = (LogFilterOnTimeRange)Build(node);

        Assert.Equal(LogFilterOnTimeRange.EMode.eFilterModeOutsideRange, built.mode);
        Assert.Equal(start, built.abs_time_start.m_time.m_TimeValue);
        Assert.Equal(7u, built.abs_time_start.m_sequenceId);
        Assert.Equal(stop, built.abs_time_stop.m_time.m_TimeValue);

        // A date-less range shows the log creator's zone as the combo's first entry, and UTC as its last.
        Load(node, new LogFilterOnTimeRange(LogFilterOnTimeRange.EMode.eFilterModeRelativeFromLogLocal, 3600000, 7200000));
        // The same edit form is reused; the relative log-local mode selects combo index 0, and
        // Build maps the chosen index back to a mode.
        object form = node.GetType().GetField("m_editForm").GetValue(node);
        ComboBox zone = (ComboBox)form.GetType().GetField("comboTimeZone", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        Assert.Equal(0, zone.SelectedIndex);
        Assert.Equal(LogFilterOnTimeRange.EMode.eFilterModeRelativeFromLogLocal, ((LogFilterOnTimeRange)Build(node)).mode);
        // Index 2 maps to the UTC relative mode.
        zone.SelectedIndex = 2;
        Assert.Equal(LogFilterOnTimeRange.EMode.eFilterModeRelativeFromUTC, ((LogFilterOnTimeRange)Build(node)).mode);
    }

    [Fact]
    public void FilterStackUndoRedoAndPushDropsTheRedoBranch()
    {
        LogWindowFilterStack stack = new LogWindowFilterStack();
        // Each push records the named, ad-hoc and combined XML as one state.
        stack.push("n1", "a1", "c1");
        stack.push("n2", "a2", "c2");
        stack.push("n2", "a2", "c2");   // the same state again is not a new step
        // Undo goes back to the first state, and the bottom state cannot be undone, so CanUndo is
        // false after one undo.
        stack.undo();
        Assert.Equal("a1", stack.CurrentAdHocXml);
        Assert.False(stack.CanUndo);
        Assert.True(stack.CanRedo);
        stack.redo();
        Assert.Equal("c2", stack.CurrentCombinedXml);

        // Undoing to the first state and then pushing discards the undone n2 state, so redo is
        // gone and undo returns to n1.
        stack.undo();
        stack.push("n3", "a3", "c3");
        Assert.False(stack.CanRedo);
        stack.undo();
        Assert.Equal("n1", stack.CurrentNamedXml);
    }

    static PersistedBookmark Bookmark(ulong time, uint sequence, string label)
    {
        PersistedBookmark pb = new PersistedBookmark();
        pb.set_timestamp(new MessageTimestamp(time, sequence));
        pb.set_message(label);
        return pb;
    }

    [Fact]
    public void BookmarkCabinetKeepsTimestampOrder()
    {
        BookmarkCabinet cabinet = new BookmarkCabinet();
        // Added out of order, including two at time 2000 whose sequence decides their order.
        cabinet.Add(Bookmark(3000, 0, "c"));
        cabinet.Add(Bookmark(1000, 0, "a"));
        cabinet.Add(Bookmark(2000, 1, "b2"));
        cabinet.Add(Bookmark(2000, 0, "b1"));

        List<string> order = new List<string>();
        // Enumeration yields bookmarks sorted by time, then by sequence.
        foreach (PersistedBookmark pb in cabinet)
            order.Add(pb.message());
        Assert.Equal(new[] { "a", "b1", "b2", "c" }, order);
        // is_bookmarked needs both time and sequence to match: 2000 with sequence 2 was never
        // added.
        Assert.True(cabinet.is_bookmarked(new MessageTimestamp(2000, 1)));
        Assert.False(cabinet.is_bookmarked(new MessageTimestamp(2000, 2)));
    }

    [Fact]
    public void ExternalAppMonitorClosesWithOkWhenTheProgramSucceeds()
    {
        using (external_app_monitor dlg = new external_app_monitor())
        {
            // Needs a POSIX shell; the command exits with status 0.
            dlg.AppFileName = "/bin/sh";
            dlg.AppArguments = "-c \"echo snipped\"";
            // With close-on-success set, ShowDialog returns OK by itself once the program ends, so
            // no dialog needs answering.
            dlg.AppCloseOnSuccessExit = true;
            Assert.Equal(DialogResult.OK, dlg.ShowDialog());
        }
    }
}
