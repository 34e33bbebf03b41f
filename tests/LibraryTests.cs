using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

// Reading logs through the norsavio_interop proxies, over the sample logs in stubs/samples.
public class LibraryTests
{
    static string Sample(string name)
    {
        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples", name);
    }

    static LogReader Open(string path, LogReaderContext context = null)
    {
        LogReader log = new LogReader(context ?? new LogReaderContext());
        log.open_log(path, new LogProperties());
        return log;
    }

    static ulong Ns(string utc)
    {
        return (ulong)(DateTime.Parse(utc, null, System.Globalization.DateTimeStyles.AdjustToUniversal) - new DateTime(1970, 1, 1)).Ticks * 100;
    }

    static List<LogMessage> Walk(ILogReader reader, bool forward)
    {
        List<LogMessage> seen = new List<LogMessage>();
        LogMessage msg = new LogMessage();
        ReaderControl rc = new ReaderControl();
        for (bool ok = forward ? reader.seek_first(msg, rc) : reader.seek_last(msg, rc); ok; ok = forward ? reader.next(msg, rc) : reader.prev(msg, rc))
        {
            seen.Add(msg);
            msg = new LogMessage();
        }
        return seen;
    }

    static LogMessage Find(ILogReader reader, Predicate<LogMessage> match)
    {
        return Walk(reader, true).Find(match);
    }

    [Fact]
    public void SampleWalksTheSameRecordsBothWays()
    {
        LogReader log = Open(Sample("sample.ininlog"));
        List<LogMessage> forward = Walk(log, true);
        List<LogMessage> backward = Walk(log, false);
        backward.Reverse();

        Assert.Equal(32, forward.Count);
        Assert.Equal(forward.Count, backward.Count);
        for (int i = 0; i < forward.Count; ++i)
            Assert.True(forward[i].equals(backward[i]));
        Assert.Equal(EMsgType.eMsgType_BinLogCtrlMsg, forward[0].msg_type());
        Assert.Equal(EUserMsgSubtype.eUserMsgSubtype_MsgStopTrace, forward[forward.Count - 1].user_msg_type());
    }

    [Fact]
    public void SampleRecordsCarryTheirFields()
    {
        LogReader log = Open(Sample("sample.ininlog"));
        LogMessage warning = Find(log, m => m.msg_type() == EMsgType.USER_MESSAGE && m.user_msg_type() == EUserMsgSubtype.eUserMsgSubtype_Warning);

        Assert.Equal(0x1a2cul, warning.thread_id());
        Assert.Equal(2, warning.call_level());
        Assert.Equal(40, warning.trace_level());
        Assert.Equal(1, warning.trust_level());
        Assert.Equal("Listener::bind", warning.function_name());
        Assert.Equal("//depot/ipserver/listener.cpp#3", norsavio_interop.depot_path_from_file_id(warning.file_name()));
        Assert.Equal(93u, warning.line_number());
        Assert.Equal(1u, warning.timestamp().m_sequenceId);

        TraceTopic topic = new TraceTopic();
        Assert.True(log.topic_for_hash(warning.topic_hash(), topic));
        Assert.Equal("IPServer", topic.subsystem_name());
        Assert.Equal("Network", topic.topic_name());

        ContextAttribValRef id = warning.active_context_attributes[0];
        BinLogContextAttribute attribute = log.context_attribute_for_id(id.attrib_id());
        Assert.Equal("ThisPointer", attribute.name());
        Assert.Equal(EContextAttributeType.CONTEXT_VALUE_VOID_POINTER, attribute.type());
        Assert.Equal(0x7f3a1c00ul, warning.active_context_attribute_values[0].uint64_value());
        Assert.Equal("0x7f3a1c00", norsavio_interop.expand_format_message(attribute.display_format(), warning.active_context_attribute_values[0].ToString()));

        LogMessage nested = Find(log, m => m.msg_type() == EMsgType.USER_MESSAGE && m.log_source_id() == 1);
        BinLogHeader header = log.nested_log_header_for_id(nested.log_source_id());
        Assert.Equal("FILENAME", header.header_entry_at(0).name());
        Assert.Equal("SessionManager.ininlog", header.header_entry_at(0).value());
        Assert.Equal(2u, log.nested_log_count());
        Assert.Equal(1u, log.persisted_bookmark_count());
    }

    [Fact]
    public void SeekTimestampFindsTheNearestRecord()
    {
        LogReader log = Open(Sample("sample.ininlog"));
        LogMessage msg = new LogMessage();

        Assert.True(log.seek_timestamp(new MessageTimestamp(Ns("2026-12-01T14:00:00.599Z"), 0), msg, new ReaderControl()));
        Assert.Equal(Ns("2026-12-01T14:00:00.600Z"), msg.timestamp().m_time.m_TimeValue);
        Assert.Equal(EUserMsgSubtype.eUserMsgSubtype_Error, msg.user_msg_type());

        Assert.True(log.seek_timestamp(new MessageTimestamp(Ns("2026-12-02T00:00:00Z"), 0), msg, new ReaderControl()));
        Assert.Equal(EUserMsgSubtype.eUserMsgSubtype_MsgStopTrace, msg.user_msg_type());
    }

    [Fact]
    public void SeekBookmarkReturnsToTheRecord()
    {
        LogReader log = Open(Sample("sample.ininlog"));
        ReaderControl rc = new ReaderControl();
        LogMessage msg = new LogMessage();
        log.seek_timestamp(new MessageTimestamp(Ns("2026-12-01T14:00:00.3Z"), 1), msg, rc);
        BinLogBookmark mark = msg.bookmark().clone();
        string text = msg.expand_format_message();

        log.seek_last(msg, rc);
        Assert.False(msg.bookmark().equals(mark));
        Assert.True(log.seek_bookmark(mark, msg, rc));
        Assert.Equal(text, msg.expand_format_message());
        Assert.True(log.next(msg, rc));
        Assert.Equal(EUserMsgSubtype.eUserMsgSubtype_ExitScope, msg.user_msg_type());
    }

    [Fact]
    public void MergingReaderOrdersBothLogsByTime()
    {
        LogReaderContext context = new LogReaderContext();
        ILogReaderVector_t sources = new ILogReaderVector_t();
        sources.Add(Open(Sample("sample.ininlog"), context));
        sources.Add(Open(Sample("sample_b.ininlog"), context));
        MergingLogReader merged = new MergingLogReader();
        merged.sources = sources;

        List<LogMessage> all = Walk(merged, true);
        Assert.Equal(32 + 10, all.Count);
        for (int i = 1; i < all.Count; ++i)
            Assert.False(all[i].timestamp().is_less_than(all[i - 1].timestamp()));
        LogMessage media = all.Find(m => m.function_name() == "Media::jitter");
        Assert.Equal("MediaServer.ininlog", merged.nested_log_header_for_id(media.log_source_id()).header_entry_at(0).value());
    }

    [Fact]
    public void TimeRangeReaderPassesOnlyItsRange()
    {
        TimeRangeReader range = new TimeRangeReader();
        range.source = Open(Sample("sample.ininlog"));
        range.begin_timestamp = new MessageTimestamp(Ns("2026-12-01T14:00:00.3Z"), 0);
        range.end_timestamp = new MessageTimestamp(Ns("2026-12-01T14:00:00.6Z"), UInt32.MaxValue);

        List<LogMessage> inside = Walk(range, true);
        Assert.Equal(Ns("2026-12-01T14:00:00.3Z"), inside[0].timestamp().m_time.m_TimeValue);
        Assert.Equal(Ns("2026-12-01T14:00:00.6Z"), inside[inside.Count - 1].timestamp().m_time.m_TimeValue);
        Assert.Equal(inside.Count, Walk(range, false).Count);
    }

    [Fact]
    public void FilteredReaderSearchesFromABookmarkBothWays()
    {
        FilteredReader errors = new FilteredReader();
        errors.source = Open(Sample("sample.ininlog"));
        errors.filter = new LogFilterOnUserMsgType(EUserMsgSubtype.eUserMsgSubtype_Error);
        ReaderControl rc = new ReaderControl();
        LogMessage msg = new LogMessage();
        Assert.True(errors.seek_first(msg, rc));
        BinLogBookmark first = msg.bookmark();

        Assert.True(errors.search_bookmark(first, msg, FilteredReader.EScanDirection.FORWARD, rc));
        Assert.True(msg.bookmark().equals(first));
        Assert.True(errors.next(msg, rc));
        Assert.Equal("Server::stop", msg.function_name());
        Assert.False(errors.next(msg, rc));
        Assert.True(errors.search_bookmark(msg.bookmark(), msg, FilteredReader.EScanDirection.BACKWARD, rc));
        Assert.Equal("Server::stop", msg.function_name());
        Assert.True(errors.prev(msg, rc));
        Assert.True(msg.bookmark().equals(first));
    }

    [Fact]
    public void RefreshPicksUpAppendedRecords()
    {
        string path = Path.GetTempFileName();
        File.Copy(Sample("sample_b.ininlog"), path, true);
        LogReader log = Open(path);
        Assert.False(log.refresh_log());

        File.AppendAllText(path, "M|2026-12-01T14:00:01Z|0|note|0x2200|0|60|0|0x7a000001|media.cpp|50|Media::close|-|-|Audio stream closed\n");
        Assert.True(log.refresh_log());
        LogMessage msg = new LogMessage();
        Assert.True(log.seek_last(msg, new ReaderControl()));
        Assert.Equal("Audio stream closed", msg.expand_format_message());
        File.Delete(path);
    }

    [Fact]
    public void DecryptNeedsTheRightKey()
    {
        LogReaderContext context = new LogReaderContext();
        LogReader log = Open(Sample("sample.ininlog"), context);
        LogMessage sym = Find(log, m => m.is_encrypted() && !norsavio_interop.is_asymmetric_cipher_suite(m.crypto_cipher_suite()));
        LogMessage asym = Find(log, m => m.is_encrypted() && norsavio_interop.is_asymmetric_cipher_suite(m.crypto_cipher_suite()));

        Assert.False(sym.decrypt());
        context.set_crypto_key(sym.crypto_key_id(), CryptoKey.crypto_key_from_string(sym.crypto_key_id(), "wrong passphrase"));
        Assert.False(sym.decrypt());
        context.set_crypto_key(sym.crypto_key_id(), CryptoKey.crypto_key_from_string(sym.crypto_key_id(), "sample passphrase"));
        Assert.True(sym.decrypt());
        Assert.Contains("555-0142", sym.expand_format_message());

        string keyText = File.ReadAllText(Sample("sample_private_key.txt"));
        bool needsPassword = false;
        Assert.Null(CryptoKey.private_key_from_string("RSA2048", keyText, "wrong password", ref needsPassword));
        Assert.True(needsPassword);
        CryptoKey key = CryptoKey.private_key_from_string("RSA2048", keyText, "sample password", ref needsPassword);
        Assert.False(needsPassword);
        Assert.Equal(asym.crypto_key_id().instance(), key.instance_id_of_private_key());
        context.set_crypto_key(asym.crypto_key_id(), key);
        Assert.True(asym.decrypt());
        Assert.Contains("4000-1234", asym.expand_format_message());
    }

    [Fact]
    public void CorruptPrivateKeyThrows()
    {
        bool needsPassword = false;
        Assert.ThrowsAny<Exception>(() => CryptoKey.private_key_from_string("RSA2048", "-----BEGIN ININ RSA PRIVATE KEY-----\n%%%\n-----END ININ RSA PRIVATE KEY-----", "", ref needsPassword));
    }

    [Fact]
    public void CancelStopsAScan()
    {
        LogReader log = Open(Sample("sample.ininlog"));
        ReaderControl rc = new ReaderControl();
        LogMessage msg = new LogMessage();
        rc.cancel_operation();
        Assert.True(rc.is_cancel_operation_set());
        Assert.False(log.seek_timestamp(new MessageTimestamp(Ns("2026-12-01T14:00:00.8Z"), 0), msg, rc));

        rc.reset_cancel_operation();
        Assert.True(log.seek_timestamp(new MessageTimestamp(Ns("2026-12-01T14:00:00.8Z"), 0), msg, rc));
        Assert.True(rc.percentage_in_file() > 80);
        Assert.Equal("2026-12-01 09:00:00.800", rc.timestamp_in_file(300));
    }

    [Fact]
    public void MalformedFileRaises()
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "this is not a log\n");
        LogReader log = new LogReader(new LogReaderContext());
        Assert.ThrowsAny<Exception>(() => log.open_log(path, new LogProperties()));
        Assert.False(log.is_open());
        File.Delete(path);
    }

    [Fact]
    public void FileTimeConversionsAreInverse()
    {
        ulong ns = Ns("2026-12-01T14:00:00.1234567Z");
        Assert.Equal(DateTime.Parse("2026-12-01T14:00:00.1234567Z").ToUniversalTime(), DateTime.FromFileTimeUtc((long)new AbsoluteTime(ns).as_filetime_value()));
        Assert.Equal(ns, norsavio_interop.as_nsec_from_filetime(new AbsoluteTime(ns).as_filetime_value()));
    }
}
