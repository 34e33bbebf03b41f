using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELMEDEX.Stubs;
using Xunit;

// The snip/merge and export jobs through logsnip (stubs/logsnip), run with the options the viewer
// passes, over the sample logs in stubs/samples; the output is read back through the library.
public class SnipTests
{
    static string Sample(string name)
    {
        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples", name);
    }

    // The user records of a log, encrypted ones included.
    static List<LogMessage> Records(string path)
    {
        // The reader fills the message it is given, so a new one is handed over after each record
        // is kept; otherwise every list entry would be one object.
        LogReader log = new LogReader(new LogReaderContext());
        log.open_log(path, new LogProperties());
        List<LogMessage> records = new List<LogMessage>();
        LogMessage msg = new LogMessage();
        ReaderControl rc = new ReaderControl();
        for (bool ok = log.seek_first(msg, rc); ok; ok = log.next(msg, rc))
        {
            if (msg.msg_type() == EMsgType.eMsgType_BinLogUserMsg)
            {
                records.Add(msg);
                msg = new LogMessage();
            }
        }
        return records;
    }

    static string Key(LogMessage msg)
    {
        // Function and line identify a record whatever its timestamp.
        return msg.function_name() + ":" + msg.line_number();
    }

    static ulong Ns(string utc)
    {
        // Ticks are 100 ns, so ticks × 100 is nanoseconds since 1970; one second is 1,000,000,000.
        // AdjustToUniversal keeps a "Z" time in UTC.
        return (ulong)(DateTime.Parse(utc, null, System.Globalization.DateTimeStyles.AdjustToUniversal) - new DateTime(1970, 1, 1)).Ticks * 100;
    }

    static string Snip(params string[] args)
    {
        string output = Path.GetTempFileName();
        // logsnip exits with 0 on success and 1 on failure.
        Assert.Equal(0, LogSnip.Main(new[] { "--out", output }.Concat(args).ToArray()));
        return output;
    }

    [Fact]
    public void SnipKeepsExactlyTheRecordsInsideTheTimeRange()
    {
        string output = Snip("--from", "2026-12-01@14:00:00.300Z", "--to", "2026-12-01@14:00:00.6Z", "--log", Sample("sample.ininlog"));
        // Both ends are inclusive: the two records at .300 and the one at .600 are kept, and so is
        // the encrypted one at .560.
        ulong from = Ns("2026-12-01T14:00:00.300Z"), to = Ns("2026-12-01T14:00:00.600Z");
        List<string> expected = Records(Sample("sample.ininlog"))
            .Where(m => m.timestamp().m_time.m_TimeValue >= from && m.timestamp().m_time.m_TimeValue <= to).Select(Key).ToList();

        // Eight records fall in the range, ends included.
        Assert.Equal(8, expected.Count);
        Assert.Equal(expected, Records(output).Select(Key).ToList());
        File.Delete(output);
    }

    [Fact]
    public void MergeOfTwoSamplesIsInTimestampOrder()
    {
        string output = Snip("--log", Sample("sample.ininlog"), "--log", Sample("sample_b.ininlog"));
        List<ulong> times = Records(output).Select(m => m.timestamp().m_time.m_TimeValue).ToList();

        Assert.Equal(Records(Sample("sample.ininlog")).Count + Records(Sample("sample_b.ininlog")).Count, times.Count);
        // Sorting the output's times must not change their order.
        Assert.Equal(times.OrderBy(t => t).ToList(), times);
        Assert.Contains(Records(output), m => m.function_name() == "Media::jitter");
        File.Delete(output);
    }

    [Fact]
    public void ExportWithAFilterKeepsOnlyMatchingRecords()
    {
        // The filter file as the viewer's export writes it: one named filter, "exportFilter".
        string filterFile = Path.GetTempFileName();
        NamedLogFilters filters = new NamedLogFilters();
        filters.filters = new List<NamedLogFilter> { new NamedLogFilter("exportFilter", new LogFilterOnFunctionName("Listener::bind")) };
        // With a single filter, union or not gives the same selection.
        filters.set_property("UseUnion", "No");
        File.WriteAllText(filterFile, NamedLogFilters.get_xml_from_filters(filters));

        string output = Snip("--filter", "exportFilter", "--filter_file", filterFile, "--log", Sample("sample.ininlog"));

        Assert.Equal(new[] { "Listener::bind:77", "Listener::bind:93" }, Records(output).Select(Key));
        File.Delete(output);
        File.Delete(filterFile);
    }

    [Fact]
    public void SnipFailsOnAMissingInput()
    {
        // A new name, so no file exists there before the run.
        string output = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ininlog");

        Assert.Equal(1, LogSnip.Main(new[] { "--out", output, "--log", Sample("no_such.ininlog") }));
        Assert.False(File.Exists(output));
    }
}
