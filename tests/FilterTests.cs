using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// The log filters through the norsavio_interop proxies: each kind over the records of the sample log,
// AND / OR / NOT, and XML round trips of filter trees and named filters.
public class FilterTests
{
    // "function:line" of each user record of stubs/samples/sample.ininlog that a FilteredReader
    // with this filter passes.
    static List<string> Matches(ILogFilter filter)
    {
        // The sample log is read from a samples folder under the test output directory, so it must
        // be copied there with the build.
        LogReader log = new LogReader(new LogReaderContext());
        log.open_log(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples", "sample.ininlog"), new LogProperties());
        FilteredReader filtered = new FilteredReader();
        filtered.source = log;
        filtered.filter = filter;
        List<string> hits = new List<string>();
        LogMessage msg = new LogMessage();
        ReaderControl rc = new ReaderControl();
        for (bool ok = filtered.seek_first(msg, rc); ok; ok = filtered.next(msg, rc))
            if (msg.msg_type() == EMsgType.eMsgType_BinLogUserMsg)
                hits.Add(msg.function_name() + ":" + msg.line_number());
        return hits;
    }

    static void AssertMatches(ILogFilter filter, params string[] expected)
    {
        // Assert.Equal compares the sequences in order, so the expected names must follow the
        // order of the records in the log.
        Assert.Equal(expected, Matches(filter));
    }

    static ulong Ns(string utc)
    {
        // Nanoseconds since the Unix epoch, in UTC. AdjustToUniversal keeps a "Z" time from being
        // turned into local time, and a tick is 100 ns, so 1970-01-01T00:00:01Z gives 10,000,000
        // ticks and 1,000,000,000 ns.
        return (ulong)(DateTime.Parse(utc, null, System.Globalization.DateTimeStyles.AdjustToUniversal) - new DateTime(1970, 1, 1)).Ticks * 100;
    }

    [Fact]
    public void RecordFieldFiltersPassOnlyTheirRecords()
    {
        AssertMatches(new LogFilterOnThreadId(0x0f10), "SessionManager::open:210", "SessionManager::close:260");
        AssertMatches(new LogFilterOnCallLevel(0), "main:88", "SessionManager::open:210", "SessionManager::close:260", "main:131");
        AssertMatches(new LogFilterOnFunctionName("Listener::bind"), "Listener::bind:77", "Listener::bind:93");
        AssertMatches(new LogFilterOnFileAndLine("$Id: //depot/ipserver/server.cpp#7 $", 199), "Server::stop:199");
        AssertMatches(new LogFilterOnUserMsgType(EUserMsgSubtype.eUserMsgSubtype_Error), "Connection::read:140", "Server::stop:199");
        AssertMatches(new LogFilterOnInException(), "Connection::read:140");
        AssertMatches(new LogFilterOnBookmarks(), "Connection::read:140");
    }

    [Fact]
    public void LevelFiltersPassRecordsAtOrBelowTheLevel()
    {
        AssertMatches(new LogFilterOnTraceLevel(20), "main:88", "Connection::read:140", "Server::stop:199", "main:131");
        AssertMatches(new LogFilterOnTrustLevel(0), "main:88", "Server::start:120", "Listener::Listener:41", "Server::start:151",
            "NetIO::run:302", "Connection::Connection:35", "Connection::~Connection:47", "NetIO::run:377", "Server::stop:199", "main:131");
    }

    [Fact]
    public void TopicFiltersUseTheTopicNamesOfTheLog()
    {
        AssertMatches(new LogFilterOnTopicName("SessionManager", "Sessions"), "SessionManager::open:210", "SessionManager::close:260");
        AssertMatches(new LogFilterOnTopicLevel("IPServer", "Network", 40), "Listener::bind:93", "Connection::read:140");
    }

    [Fact]
    public void ContextAttributeFiltersMatchTheValueOfTheNamedAttribute()
    {
        AssertMatches(new LogFilterOnStringContextAttribute("CallId", "call-0001"), "SessionManager::open:210",
            "Connection::Connection:35", "Connection::identify:58", "Connection::read:140", "SessionManager::close:260", "Connection::bill:171");
        AssertMatches(new LogFilterOnValueContextAttribute("RetryCount", 2), "Listener::bind:93");
        AssertMatches(new LogFilterOnThisPointer(0x7f3a1c00), "Listener::Listener:41", "Listener::bind:77", "Listener::bind:93");
    }

    [Fact]
    public void StringFilterHonoursCaseRegexFunctionNameAndDisabledStrings()
    {
        // Matching is case-sensitive by default: the lowercase pattern finds one record, while
        // CaseInsensitive finds three.
        AssertMatches(new LogFilterOnString("connection"), "Connection::read:140");
        AssertMatches(new LogFilterOnString("connection", LogFilterOnString.EMatchModeFlag.CaseInsensitive),
            "Connection::Connection:35", "Connection::read:140", "Connection::~Connection:47");
        AssertMatches(new LogFilterOnString("^Session .* closed", LogFilterOnString.EMatchModeFlag.UseRegEx), "SessionManager::close:260");
        AssertMatches(new LogFilterOnString("NetIO::run : ", 0, LogFilterOnString.EMatchFormatFlag.MatchFunctionName), "NetIO::run:302", "NetIO::run:377");
        StringFilterSpecVector_t specs = new StringFilterSpecVector_t();
        // The third argument is the enabled flag, as the round-trip test shows. The disabled
        // "Tracing" spec adds no match, so only "hangup" decides.
        specs.Add(new StringFilterSpec("Tracing", 0, false));
        specs.Add(new StringFilterSpec("hangup", 0, true));
        AssertMatches(new LogFilterOnString(specs), "SessionManager::close:260");
    }

    [Fact]
    public void TimeRangePassesAnAbsoluteRangeOrTheSameHoursEachDay()
    {
        AssertMatches(new LogFilterOnTimeRange(new MessageTimestamp(Ns("2026-12-01T14:00:00.300Z"), 1), new MessageTimestamp(Ns("2026-12-01T14:00:00.450Z"), 0)),
            "Listener::bind:93", "Server::start:151", "SessionManager::open:210");
        // Milliseconds since midnight: from = 50,400,000 + 700 = 50,400,700 (14:00:00.700) and to
        // = 50,400,800 (14:00:00.800). Less 5 × 3,600,000 = 18,000,000, they become 09:00:00.700
        // and 09:00:00.800.
        uint from = 14 * 3600000 + 700, to = from + 100;
        AssertMatches(new LogFilterOnTimeRange(LogFilterOnTimeRange.EMode.eFilterModeRelativeFromUTC, from, to),
            "Connection::~Connection:47", "NetIO::run:377", "Server::stop:199");
        // The log's TZOFFSET is 300 minutes west of UTC: the same records are at 09:00 there.
        AssertMatches(new LogFilterOnTimeRange(LogFilterOnTimeRange.EMode.eFilterModeRelativeFromLogLocal, from - 5 * 3600000, to - 5 * 3600000),
            "Connection::~Connection:47", "NetIO::run:377", "Server::stop:199");
    }

    [Fact]
    public void OperatorsCombineTheirEnabledSubFilters()
    {
        // Error alone passes read:140 and stop:199; the thread condition leaves only the first.
        AssertMatches(new LogFilterOperatorAnd(new LogFilterOnThreadId(0x1b40), new LogFilterOnUserMsgType(EUserMsgSubtype.eUserMsgSubtype_Error)),
            "Connection::read:140");
        AssertMatches(new LogFilterOperatorOr(new LogFilterOnFunctionName("main"), new LogFilterOnInException()), "main:88", "Connection::read:140", "main:131");
        // The result equals that of thread 0x0f10 alone.
        AssertMatches(new LogFilterOperatorNot(new LogFilterOperatorOr(new LogFilterOnThreadId(0x1a2c), new LogFilterOnThreadId(0x1b40))),
            "SessionManager::open:210", "SessionManager::close:260");
        // A disabled sub-filter restricts nothing; a disabled NOT passes everything.
        AssertMatches(new LogFilterOperatorAnd(new LogFilterOnThreadId(0x0f10), new LogFilterOnThreadId(0x1b40) { enabled = false }),
            "SessionManager::open:210", "SessionManager::close:260");
        // Since everything passes, 17 is the count of user records in the sample log.
        Assert.Equal(17, Matches(new LogFilterOperatorNot(new LogFilterOnThreadId(0x0f10)) { enabled = false }).Count);
    }
    static StringVector_t Strings(params string[] values)
    {
        StringVector_t v = new StringVector_t();
        foreach (string s in values)
            v.Add(s);
        return v;
    }

    static UInt64Vector_t Numbers(params ulong[] values)
    {
        UInt64Vector_t v = new UInt64Vector_t();
        foreach (ulong n in values)
            v.Add(n);
        return v;
    }

    // One filter of every kind, under AND / OR / NOT, with labels and a disabled member.
    static ILogFilter EveryKind()
    {
        StringFilterSpecVector_t specs = new StringFilterSpecVector_t();
        specs.Add(new StringFilterSpec("conn.*lost", LogFilterOnString.EMatchModeFlag.UseRegEx, true));
        // Characters that XML must escape check that a search string survives the round trip
        // unchanged.
        specs.Add(new StringFilterSpec("<&\"'>", LogFilterOnString.EMatchModeFlag.CaseInsensitive, false));
        UInt32Vector_t levels = new UInt32Vector_t();
        levels.Add(2);
        EUserMsgSubtypeVector_t types = new EUserMsgSubtypeVector_t();
        types.Add(EUserMsgSubtype.eUserMsgSubtype_Error);
        TopicAndLevelVector_t topicLevels = new TopicAndLevelVector_t();
        topicLevels.Add(new TopicAndLevel("Net:Socket", 40));
        FileNameAndLineVector_t lines = new FileNameAndLineVector_t();
        lines.Add(new FileNameAndLine("src/net.cpp", 12));

        LogFilterOperatorAnd and = new LogFilterOperatorAnd(new List<ILogFilter> {
            new LogFilterOnString(specs, LogFilterOnString.EMatchFormatFlag.MatchFunctionName),
            new LogFilterOnFunctionName(Strings("Conn::open")),
            new LogFilterOnCallLevel(levels),
            new LogFilterOnThreadId(Numbers(0x1a2b)),
            new LogFilterOnThisPointer(Numbers(0xdeadbeef)),
            new LogFilterOnUserMsgType(types),
            new LogFilterOnFileAndLine(lines),
            new LogFilterOnTopicName("Net", "Socket"),
            new LogFilterOnTopicLevel(topicLevels),
            new LogFilterOnTraceLevel(40) { enabled = false },
            new LogFilterOnTrustLevel(3),
            new LogFilterOnInException(),
            new LogFilterOnBookmarks(),
            new LogFilterNoop(),
            new LogFilterOnTimeRange(new MessageTimestamp(1000, 1), new MessageTimestamp(5000, 2)),
            new LogFilterOnTimeRange(LogFilterOnTimeRange.EMode.eFilterModeRelativeFromLogLocal, 3600000, 7200000),
            new LogFilterOnStringContextAttribute("ThreadName", Strings("worker", "main")),
            new LogFilterOnValueContextAttribute("ThisPointer", Numbers(7, 8)),
        });
        and.label = "everything";
        LogFilterOperatorOr or = new LogFilterOperatorOr(new LogFilterOperatorNot(and), new LogFilterOnTraceLevel(20));
        or.label = "outer";
        return or;
    }

    [Fact]
    public void FilterTreeRoundTripsThroughXmlWithItsKindsAndSettings()
    {
        string xml = EveryKind().to_xml();
        ILogFilter back = ILogFilter.create_from_xml(xml);

        // Equal XML after a second write shows that reading loses or reorders nothing, not just
        // that the text parses.
        Assert.Equal(xml, back.to_xml());
        LogFilterOperatorOr or = Assert.IsType<LogFilterOperatorOr>(back);
        Assert.Equal("outer", or.label);
        LogFilterOperatorNot not = Assert.IsType<LogFilterOperatorNot>(or.sub_operations[0]);
        LogFilterOperatorAnd and = Assert.IsType<LogFilterOperatorAnd>(not.sub_operation);
        Assert.Equal("everything", and.label);
        IList<ILogFilter> subs = and.sub_operations;
        Type[] kinds = {
            typeof(LogFilterOnString), typeof(LogFilterOnFunctionName), typeof(LogFilterOnCallLevel),
            typeof(LogFilterOnThreadId), typeof(LogFilterOnThisPointer), typeof(LogFilterOnUserMsgType),
            typeof(LogFilterOnFileAndLine), typeof(LogFilterOnTopicName), typeof(LogFilterOnTopicLevel),
            typeof(LogFilterOnTraceLevel), typeof(LogFilterOnTrustLevel), typeof(LogFilterOnInException),
            typeof(LogFilterOnBookmarks), typeof(LogFilterNoop), typeof(LogFilterOnTimeRange), typeof(LogFilterOnTimeRange),
            typeof(LogFilterOnStringContextAttribute), typeof(LogFilterOnValueContextAttribute) };
        // Sub-filter order is kept, including the two time-range filters at positions 14 and 15.
        Assert.Equal(kinds, subs.Select(f => f.GetType()).ToArray());

        StringFilterSpecVector_t specs = new StringFilterSpecVector_t();
        ((LogFilterOnString)subs[0]).get_strings(specs);
        Assert.Equal("<&\"'>", specs[1].searchString);
        Assert.Equal(LogFilterOnString.EMatchModeFlag.CaseInsensitive, specs[1].flags);
        Assert.False(specs[1].enabled);
        Assert.False(subs[9].is_enabled());
        LogFilterOnTimeRange range = (LogFilterOnTimeRange)subs[14];
        Assert.Equal(5000ul, range.abs_time_stop.m_time.m_TimeValue);
        Assert.Equal(2u, range.abs_time_stop.m_sequenceId);
        LogFilterOnTimeRange daily = (LogFilterOnTimeRange)subs[15];
        // Built with eFilterModeRelativeFromLogLocal, the daily range reads back with mode
        // eMode_DatelessCreatorTime.
        Assert.Equal(LogFilterOnTimeRange.EMode.eMode_DatelessCreatorTime, daily.mode);
        Assert.Equal(7200000u, daily.rel_time_stop_ms);
        Assert.Equal("ThisPointer", ((LogFilterOnValueContextAttribute)subs[17]).attribute_name);
    }

    [Fact]
    public void TextThatIsNoFilterGivesNull()
    {
        Assert.Null(ILogFilter.create_from_xml("not xml at all"));
        // Well-formed XML with another root also gives null rather than an exception.
        Assert.Null(ILogFilter.create_from_xml("<Columns><Column/></Columns>"));
    }

    [Fact]
    public void NamedFiltersRoundTripWithTheirProperties()
    {
        NamedLogFilters filters = new NamedLogFilters();
        NamedLogFilter errors = new NamedLogFilter("Errors", new LogFilterOnTraceLevel(20));
        errors.set_property("color", "red");
        filters.filters = new List<NamedLogFilter> { errors, new NamedLogFilter("Net", new LogFilterOnTopicName("Net", "Socket")) };
        filters.set_property("UseUnion", "Yes");
        string xml = NamedLogFilters.get_xml_from_filters(filters);

        NamedLogFilters back = new NamedLogFilters();
        NamedLogFilters.get_filters_from_xml(xml, back);

        Assert.Equal(xml, NamedLogFilters.get_xml_from_filters(back));
        Assert.Equal("Yes", back.get_property("UseUnion"));
        // A property never set reads as an empty string, not null.
        Assert.Equal("", back.get_property("missing"));
        Assert.Equal(2, back.filters.Count);
        Assert.Equal("Errors", back.filters[0].name());
        Assert.Equal("red", back.filters[0].get_property("color"));
        Assert.Equal(20, Assert.IsType<LogFilterOnTraceLevel>(back.filters[0].filter).trace_level);
        Assert.IsType<LogFilterOnTopicName>(back.filters[1].filter);
    }

    [Fact]
    public void InvalidRegexIsRejectedByTheConstructor()
    {
        Assert.ThrowsAny<ArgumentException>(() => new LogFilterOnString("conn(", LogFilterOnString.EMatchModeFlag.UseRegEx, 0));
        // Without UseRegEx the same text is a plain search string, so constructing it must not
        // throw.
        new LogFilterOnString("conn(", LogFilterOnString.EMatchModeFlag.eMatchModeFlag_Default, 0);
    }
}
