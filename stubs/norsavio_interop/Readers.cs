// Stand-in part: the log readers (entry points of ILogReader, LogReader, MergingLogReader,
// TimeRangeReader, FilteredReader, CachedSourceReader, CursorSourceReader), ReaderControl,
// LogProperties and LogReaderContext.
//
// A LogReader or MergingLogReader is a root: a list of records in reading order (a merge orders
// its sources' records by timestamp, ties in source order). Every other reader sits on a source
// and decides which of the root's records it passes (TimeRangeReader: inside its range;
// FilteredReader: those its filter's does_match accepts). Each reader keeps its own position, so
// two cursors over one source do not disturb each other. A bookmark names a record, so it holds
// across every reader over the same root. Scans run under the root's lock; they check the
// ReaderControl's cancel flag and report their position to it at each record.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

internal static partial class norsavio_interopPINVOKE {
  internal class NControl {
    internal volatile bool Cancel;
    internal volatile int Percent;
    internal long Time;

    internal void Report(int index, int count, NRecord r) {
      Percent = count <= 1 ? 0 : (int)(index * 100L / (count - 1));
      System.Threading.Interlocked.Exchange(ref Time, (long)r.Time);
    }
  }

  internal class NContext {
    internal readonly Dictionary<string, KeyValuePair<NKeyId, NKey>> Keys = new Dictionary<string, KeyValuePair<NKeyId, NKey>>();
  }

  internal class NReader {
    internal NReader Source;
    internal NRecord Cur;
    internal long TimeOffset;
    internal virtual NRoot Root { get { return Source == null ? null : Source.Root; } }
    internal virtual bool Accept(NRecord r) { return Source != null && Source.Accept(r); }
  }

  internal abstract class NRoot : NReader {
    internal readonly object Lock = new object();
    internal List<NLogFile> Files = new List<NLogFile>();
    internal List<ushort> Bases = new List<ushort>();
    internal List<NRecord> Records = new List<NRecord>();
    private Dictionary<NRecord, int> index;
    internal NContext Context;
    internal LogReaderContext ContextProxy;

    internal override NRoot Root { get { return this; } }
    internal override bool Accept(NRecord r) { return true; }

    /// <summary>
    /// Takes the files' records: one file's as they are, several merged by timestamp.
    /// </summary>
    internal void Build() {
      Bases.Clear();
      ushort next = 0;
      foreach (NLogFile f in Files) {
        Bases.Add(next);
        next += (ushort)(f.Headers.Select(h => (int)h.Id).DefaultIfEmpty(0).Max() + 1);
      }
      if (Files.Count == 1) {
        Records = Files[0].Records;
        index = null;
        return;
      }
      List<NRecord> merged = new List<NRecord>();
      int[] at = new int[Files.Count];
      while (true) {
        int best = -1;
        for (int k = 0; k < Files.Count; ++k) {
          if (at[k] >= Files[k].Records.Count) continue;
          NRecord r = Files[k].Records[at[k]], b = best < 0 ? null : Files[best].Records[at[best]];
          if (b == null || r.Time < b.Time || (r.Time == b.Time && r.Seq < b.Seq)) best = k;
        }
        if (best < 0) break;
        merged.Add(Files[best].Records[at[best]++]);
      }
      Records = merged;
      index = new Dictionary<NRecord, int>();
      for (int i = 0; i < merged.Count; ++i) index[merged[i]] = i;
    }

    internal int IndexOf(NRecord r) {
      if (r == null || r.File == null) return -1;
      if (index == null) return Files.Count == 1 && r.File == Files[0] ? r.Index : -1;
      int i;
      return index.TryGetValue(r, out i) ? i : -1;
    }

    internal ushort SourceId(NRecord r) {
      int k = Files.IndexOf(r.File);
      return (ushort)(r.Source + (k < 0 ? 0 : Bases[k]));
    }

    internal bool Refresh() {
      lock (Lock) {
        int before = Files.Sum(f => f.Records.Count);
        foreach (NLogFile f in Files) f.ReadNew();
        if (Files.Sum(f => f.Records.Count) == before) return false;
        Build();
        return true;
      }
    }

    internal IEnumerable<NHeader> Headers() {
      return Files.SelectMany((f, k) => f.Headers.Select(h => new NHeader { Id = (ushort)(h.Id + Bases[k]), Entries = h.Entries }));
    }

    internal List<NTopic> Topics() {
      return Files.SelectMany(f => f.Topics).GroupBy(t => t.Hash).Select(g => g.First()).ToList();
    }

    internal List<NAttribute> Attributes() {
      return Files.SelectMany(f => f.Attributes).GroupBy(a => a.Id).Select(g => g.First()).ToList();
    }

    internal List<KeyValuePair<NKeyId, string>> Keys() {
      return Files.SelectMany(f => f.Keys).GroupBy(k => k.Key.Key).Select(g => g.First()).ToList();
    }

    internal List<KeyValuePair<NLogFile, NPersistedBookmark>> Bookmarks() {
      return Files.SelectMany(f => f.Bookmarks.Select(b => new KeyValuePair<NLogFile, NPersistedBookmark>(f, b))).ToList();
    }

    // The file a root-wide log source id belongs to.
    internal int FileOfSource(ushort id) {
      for (int k = Files.Count - 1; k >= 0; --k) if (id >= Bases[k]) return k;
      return -1;
    }
  }

  internal class NLogReader : NRoot {
    internal NProperties Properties;
  }

  internal class NMergingReader : NRoot {
    internal List<NRoot> Sources = new List<NRoot>();
  }

  internal class NTimeRangeReader : NReader {
    internal ulong BeginTime, EndTime = ulong.MaxValue;
    internal uint BeginSeq, EndSeq = uint.MaxValue;
    internal override bool Accept(NRecord r) {
      return base.Accept(r) && (r.Time > BeginTime || (r.Time == BeginTime && r.Seq >= BeginSeq))
        && (r.Time < EndTime || (r.Time == EndTime && r.Seq <= EndSeq));
    }
  }

  internal class NFilteredReader : NReader {
    internal ILogReader SourceProxy;
    internal ILogFilter Filter;
    private LogMessage scratch;

    internal override bool Accept(NRecord r) {
      if (!base.Accept(r)) return false;
      if (Filter == null) return true;
      if (scratch == null) scratch = new LogMessage();
      Fill(LogMessage.getCPtr(scratch), r, Root);
      return Filter.does_match(Root.ContextProxy, scratch);
    }

    internal void Initialize() {
      if (Filter != null && SourceProxy != null) Filter.initialize(SourceProxy);
    }
  }

  internal class NProperties {
    internal List<KeyValuePair<string, string>> Items = new List<KeyValuePair<string, string>>();
  }

  internal static void Fill(HandleRef msg, NRecord r, NRoot root) {
    NMessage m = Get<NMessage>(msg);
    if (m == null) return;
    m.Rec = r;
    m.Root = root;
    m.Plain = null;
  }

  // Moves through the root's records from start in steps of dir (+1/-1) to the first the reader
  // passes.
  private static bool Scan(NReader rd, int start, int dir, HandleRef msg, HandleRef readerControl) {
    NRoot root = rd.Root;
    if (root == null) return false;
    NControl rc = Get<NControl>(readerControl);
    lock (root.Lock) {
      List<NRecord> records = root.Records;
      for (int i = start; i >= 0 && i < records.Count; i += dir) {
        if (rc != null) {
          if (rc.Cancel) return false;
          rc.Report(i, records.Count, records[i]);
        }
        if (rd.Accept(records[i])) {
          rd.Cur = records[i];
          Fill(msg, records[i], root);
          return true;
        }
      }
    }
    return false;
  }

  private static int Position(NReader rd) {
    NRoot root = rd.Root;
    return root == null ? -1 : root.IndexOf(rd.Cur);
  }

  private static NReader NativeReaderOf(HandleRef self) { return Get<NReader>(self); }

  // ---- ILogReader ----
  internal static void delete_ILogReader(HandleRef self) { Delete(self); }

  internal static bool ILogReader_refresh_log(HandleRef self) {
    return Call(() => { NRoot root = NativeReaderOf(self).Root; return root != null && root.Refresh(); });
  }

  internal static bool ILogReader_seek_first(HandleRef self, HandleRef msg, HandleRef readerControl) {
    return Call(() => Scan(NativeReaderOf(self), 0, 1, msg, readerControl));
  }

  internal static bool ILogReader_seek_last(HandleRef self, HandleRef msg, HandleRef readerControl) {
    return Call(() => {
      NReader rd = NativeReaderOf(self);
      return rd.Root != null && Scan(rd, rd.Root.Records.Count - 1, -1, msg, readerControl);
    });
  }

  internal static bool ILogReader_next(HandleRef self, HandleRef msg, HandleRef readerControl) {
    return Call(() => { NReader rd = NativeReaderOf(self); int i = Position(rd); return i >= 0 && Scan(rd, i + 1, 1, msg, readerControl); });
  }

  internal static bool ILogReader_prev(HandleRef self, HandleRef msg, HandleRef readerControl) {
    return Call(() => { NReader rd = NativeReaderOf(self); int i = Position(rd); return i >= 0 && Scan(rd, i - 1, -1, msg, readerControl); });
  }

  internal static bool ILogReader_bookmark(HandleRef self, HandleRef msg, HandleRef bookmark) {
    return Call(() => {
      NMessage m = Get<NMessage>(msg);
      NBookmark b = Get<NBookmark>(bookmark);
      if (m == null || b == null || m.Rec.File == null) return false;
      b.Rec = m.Rec;
      return true;
    });
  }

  // The first record the reader passes at or after the timestamp, else the last one before it.
  internal static bool ILogReader_seek_timestamp(HandleRef self, HandleRef timestamp, HandleRef msg, HandleRef readerControl) {
    return Call(() => {
      NReader rd = NativeReaderOf(self);
      NRoot root = rd.Root;
      MessageTimestamp ts = Get<MessageTimestamp>(timestamp);
      NControl rc = Get<NControl>(readerControl);
      if (root == null || ts == null) return false;
      int i = 0;
      lock (root.Lock) {
        for (; i < root.Records.Count; ++i) {
          NRecord r = root.Records[i];
          if (rc != null) {
            if (rc.Cancel) return false;
            rc.Report(i, root.Records.Count, r);
          }
          if (r.Time > ts.m_time.m_TimeValue || (r.Time == ts.m_time.m_TimeValue && r.Seq >= ts.m_sequenceId)) break;
        }
        return Scan(rd, i, 1, msg, readerControl) || ((rc == null || !rc.Cancel) && Scan(rd, i - 1, -1, msg, readerControl));
      }
    });
  }

  // Positions the reader at the bookmark's record; true and msg filled when the reader passes it.
  internal static bool ILogReader_seek_bookmark(HandleRef self, HandleRef bookmark, HandleRef msg, HandleRef readerControl) {
    return Call(() => {
      NReader rd = NativeReaderOf(self);
      NBookmark b = Get<NBookmark>(bookmark);
      NRoot root = rd.Root;
      if (root == null || b == null) return false;
      lock (root.Lock) {
        if (root.IndexOf(b.Rec) < 0) return false;
        rd.Cur = b.Rec;
        if (!rd.Accept(b.Rec)) return false;
        Fill(msg, b.Rec, root);
        return true;
      }
    });
  }

  internal static uint ILogReader_nested_log_count(HandleRef self) {
    return Call(() => (uint)NativeReaderOf(self).Root.Headers().Count());
  }

  internal static IntPtr ILogReader_nested_log_header_at_idx(HandleRef self, uint idx) {
    return Call(() => New(NativeReaderOf(self).Root.Headers().ElementAt((int)idx)));
  }

  // A source the log does not have gives a header without entries.
  internal static IntPtr ILogReader_nested_log_header_for_id(HandleRef self, ushort logSourceId) {
    return Call(() => New(NativeReaderOf(self).Root.Headers().FirstOrDefault(h => h.Id == logSourceId) ?? new NHeader { Id = logSourceId }));
  }

  internal static uint ILogReader_topic_count(HandleRef self) {
    return Call(() => (uint)NativeReaderOf(self).Root.Topics().Count);
  }

  private static bool FillTopic(NTopic t, HandleRef topic) {
    NTopic target = Get<NTopic>(topic);
    if (t == null || target == null) return false;
    target.Subsystem = t.Subsystem;
    target.Name = t.Name;
    target.Hash = t.Hash;
    return true;
  }

  internal static bool ILogReader_topic_at_idx(HandleRef self, uint idx, HandleRef topic) {
    return Call(() => FillTopic(NativeReaderOf(self).Root.Topics().ElementAtOrDefault((int)idx), topic));
  }

  internal static bool ILogReader_topic_for_hash(HandleRef self, uint topicHash, HandleRef topic) {
    return Call(() => FillTopic(NativeReaderOf(self).Root.Topics().FirstOrDefault(t => t.Hash == topicHash), topic));
  }

  internal static uint ILogReader_context_attribute_count(HandleRef self) {
    return Call(() => (uint)NativeReaderOf(self).Root.Attributes().Count);
  }

  internal static IntPtr ILogReader_context_attribute_at_idx(HandleRef self, uint idx) {
    return Call(() => New(NativeReaderOf(self).Root.Attributes().ElementAtOrDefault((int)idx) ?? new NAttribute()));
  }

  // An id the log does not declare gives an attribute that is not valid.
  internal static IntPtr ILogReader_context_attribute_for_id(HandleRef self, byte ctxId) {
    return Call(() => New(NativeReaderOf(self).Root.Attributes().FirstOrDefault(a => a.Id == ctxId) ?? new NAttribute { Id = ctxId }));
  }

  internal static uint ILogReader_crypto_key_id_count(HandleRef self) {
    return Call(() => (uint)NativeReaderOf(self).Root.Keys().Count);
  }

  internal static IntPtr ILogReader_crypto_key_id_at_idx(HandleRef self, uint idx) {
    return Call(() => New(NativeReaderOf(self).Root.Keys()[(int)idx].Key));
  }

  internal static string ILogReader_crypto_cipher_suite_of_key_id(HandleRef self, HandleRef keyId) {
    return Call(() => {
      NKeyId id = Get<NKeyId>(keyId);
      return NativeReaderOf(self).Root.Keys().Where(k => id != null && k.Key.Key == id.Key).Select(k => k.Value).FirstOrDefault();
    });
  }

  internal static IntPtr ILogReader_get_log_time_offset(HandleRef self) {
    return Call(() => New(new long[] { NativeReaderOf(self).TimeOffset }));
  }

  internal static void ILogReader_set_log_time_offset(HandleRef self, HandleRef offset) {
    Call(() => { long[] o = Get<long[]>(offset); NativeReaderOf(self).TimeOffset = o == null ? 0 : o[0]; });
  }

  internal static void delete_RelativeTime(HandleRef self) { Delete(self); }

  internal static void ILogReader_clear_persisted_bookmarks(HandleRef self) {
    Call(() => { foreach (NLogFile f in NativeReaderOf(self).Root.Files) f.Bookmarks.Clear(); });
  }

  internal static bool ILogReader_refresh_persisted_bookmarks(HandleRef self) {
    return Call(() => NativeReaderOf(self).Root.Files.Select(f => f.ReloadBookmarks()).ToList().Any(b => b));
  }

  internal static void ILogReader_save_persisted_bookmarks(HandleRef self) {
    Call(() => { foreach (NLogFile f in NativeReaderOf(self).Root.Files) f.SaveBookmarks(); });
  }

  internal static uint ILogReader_persisted_bookmark_count(HandleRef self) {
    return Call(() => (uint)NativeReaderOf(self).Root.Bookmarks().Count);
  }

  // The bookmark with its log source id as the root numbers it.
  internal static IntPtr ILogReader_persisted_bookmark_at_idx(HandleRef self, uint idx) {
    return Call(() => {
      NRoot root = NativeReaderOf(self).Root;
      KeyValuePair<NLogFile, NPersistedBookmark> b = root.Bookmarks()[(int)idx];
      NPersistedBookmark copy = b.Value.Copy();
      copy.Source += root.Bases[root.Files.IndexOf(b.Key)];
      return New(copy);
    });
  }

  internal static bool ILogReader_remove_persisted_bookmark(HandleRef self, HandleRef bookmark) {
    return Call(() => {
      NRoot root = NativeReaderOf(self).Root;
      NPersistedBookmark b = Get<NPersistedBookmark>(bookmark);
      int k = root.FileOfSource(b.Source);
      return k >= 0 && root.Files[k].Bookmarks.RemoveAll(x => x.Time == b.Time && x.Seq == b.Seq && x.Source + root.Bases[k] == b.Source) > 0;
    });
  }

  internal static void ILogReader_add_persisted_bookmark(HandleRef self, HandleRef bookmark) {
    Call(() => {
      NRoot root = NativeReaderOf(self).Root;
      NPersistedBookmark b = Get<NPersistedBookmark>(bookmark).Copy();
      int k = Math.Max(0, root.FileOfSource(b.Source));
      b.Source -= root.Bases[k];
      root.Files[k].Bookmarks.Add(b);
    });
  }

  // ---- LogReader ----
  internal static IntPtr LogReader_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_LogReader(HandleRef self) { Delete(self); }

  internal static IntPtr new_LogReader(HandleRef context) {
    return New(new NLogReader { Context = Get<NContext>(context), ContextProxy = context.Wrapper as LogReaderContext });
  }

  internal static void LogReader_open_log(HandleRef self, string filename, HandleRef properties) {
    Call(() => {
      NLogReader rd = Get<NLogReader>(self);
      NProperties props = Get<NProperties>(properties);
      NLogFile file = new NLogFile(filename);
      lock (rd.Lock) {
        rd.Properties = props;
        rd.Files = new List<NLogFile> { file };
        rd.Build();
        rd.Cur = null;
      }
    });
  }

  internal static void LogReader_close(HandleRef self) {
    Call(() => {
      NLogReader rd = Get<NLogReader>(self);
      lock (rd.Lock) {
        rd.Files = new List<NLogFile>();
        rd.Build();
        rd.Cur = null;
      }
    });
  }

  internal static bool LogReader_is_open(HandleRef self) { return Get<NLogReader>(self).Files.Count > 0; }

  internal static string LogReader_filename(HandleRef self) {
    return Get<NLogReader>(self).Files.Select(f => f.Path).FirstOrDefault() ?? string.Empty;
  }

  internal static IntPtr LogReader_registered_sources() {
    return New(new List<BinLogSourceDefinition> {
      new BinLogSourceDefinition(New(new KeyValuePair<string, string[]>("PELMEDEX Trace Log", new[] { ".ininlog" })), true)
    });
  }

  // ---- MergingLogReader ----
  internal static IntPtr MergingLogReader_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_MergingLogReader(HandleRef self) { Delete(self); }
  internal static IntPtr new_MergingLogReader() { return New(new NMergingReader()); }

  internal static void MergingLogReader_set_sources(HandleRef self, HandleRef sources) {
    Call(() => {
      NMergingReader rd = Get<NMergingReader>(self);
      List<ILogReader> readers = Get<List<ILogReader>>(sources) ?? new List<ILogReader>();
      lock (rd.Lock) {
        rd.Sources = readers.Select(r => Get<NReader>(ILogReader.getCPtr(r)).Root).ToList();
        rd.Files = rd.Sources.SelectMany(s => s.Files).ToList();
        rd.Context = rd.Sources.Select(s => s.Context).FirstOrDefault(c => c != null);
        rd.ContextProxy = rd.Sources.Select(s => s.ContextProxy).FirstOrDefault(c => c != null);
        rd.Build();
        rd.Cur = null;
      }
    });
  }

  // Closes the merge and the logs it reads.
  internal static void MergingLogReader_close(HandleRef self) {
    Call(() => {
      NMergingReader rd = Get<NMergingReader>(self);
      lock (rd.Lock) {
        foreach (NRoot s in rd.Sources) {
          lock (s.Lock) {
            s.Files = new List<NLogFile>();
            s.Build();
          }
        }
        rd.Sources.Clear();
        rd.Files = new List<NLogFile>();
        rd.Build();
        rd.Cur = null;
      }
    });
  }

  // ---- TimeRangeReader ----
  internal static IntPtr TimeRangeReader_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_TimeRangeReader(HandleRef self) { Delete(self); }
  internal static IntPtr new_TimeRangeReader() { return New(new NTimeRangeReader()); }
  internal static void TimeRangeReader_set_source(HandleRef self, HandleRef source) { Get<NReader>(self).Source = Get<NReader>(source); }

  internal static IntPtr TimeRangeReader_get_begin_timestamp(HandleRef self) {
    NTimeRangeReader rd = Get<NTimeRangeReader>(self);
    return New(new MessageTimestamp(rd.BeginTime, rd.BeginSeq));
  }

  internal static IntPtr TimeRangeReader_get_end_timestamp(HandleRef self) {
    NTimeRangeReader rd = Get<NTimeRangeReader>(self);
    return New(new MessageTimestamp(rd.EndTime, rd.EndSeq));
  }

  internal static void TimeRangeReader_set_begin_timestamp(HandleRef self, HandleRef timestamp) {
    Call(() => {
      NTimeRangeReader rd = Get<NTimeRangeReader>(self);
      MessageTimestamp ts = Get<MessageTimestamp>(timestamp);
      rd.BeginTime = ts.m_time.m_TimeValue;
      rd.BeginSeq = ts.m_sequenceId;
    });
  }

  internal static void TimeRangeReader_set_end_timestamp(HandleRef self, HandleRef timestamp) {
    Call(() => {
      NTimeRangeReader rd = Get<NTimeRangeReader>(self);
      MessageTimestamp ts = Get<MessageTimestamp>(timestamp);
      rd.EndTime = ts.m_time.m_TimeValue;
      rd.EndSeq = ts.m_sequenceId;
    });
  }

  // ---- CachedSourceReader, CursorSourceReader ----
  internal static IntPtr CachedSourceReader_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_CachedSourceReader(HandleRef self) { Delete(self); }
  internal static IntPtr new_CachedSourceReader() { return New(new NReader()); }
  internal static void CachedSourceReader_set_source(HandleRef self, HandleRef source) { Get<NReader>(self).Source = Get<NReader>(source); }

  internal static IntPtr CursorSourceReader_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_CursorSourceReader(HandleRef self) { Delete(self); }
  internal static IntPtr new_CursorSourceReader() { return New(new NReader()); }
  internal static void CursorSourceReader_internal_set_source(HandleRef self, HandleRef source) { Get<NReader>(self).Source = Get<NReader>(source); }

  // ---- FilteredReader ----
  internal static IntPtr FilteredReader_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_FilteredReader(HandleRef self) { Delete(self); }
  internal static IntPtr new_FilteredReader() { return New(new NFilteredReader()); }

  internal static void FilteredReader_set_source(HandleRef self, HandleRef source) {
    Call(() => {
      NFilteredReader rd = Get<NFilteredReader>(self);
      rd.Source = Get<NReader>(source);
      rd.SourceProxy = source.Wrapper as ILogReader;
      rd.Initialize();
    });
  }

  internal static void FilteredReader_internal_set_filter(HandleRef self, HandleRef filter) {
    Call(() => {
      NFilteredReader rd = Get<NFilteredReader>(self);
      rd.Filter = filter.Wrapper as ILogFilter;
      rd.Initialize();
    });
  }

  // The first record from the bookmark's (itself included) in the direction that the reader passes.
  internal static bool FilteredReader_search_bookmark(HandleRef self, HandleRef bookmark, HandleRef msg, int direction, HandleRef readerControl) {
    return Call(() => {
      NReader rd = NativeReaderOf(self);
      NBookmark b = Get<NBookmark>(bookmark);
      int i = (rd.Root == null || b == null) ? -1 : rd.Root.IndexOf(b.Rec);
      return i >= 0 && Scan(rd, i, direction == (int)FilteredReader.EScanDirection.eScanDirection_Forward ? 1 : -1, msg, readerControl);
    });
  }

  // ---- ReaderControl ----
  internal static IntPtr new_ReaderControl() { return New(new NControl()); }
  internal static void delete_ReaderControl(HandleRef self) { Delete(self); }
  internal static void ReaderControl_cancel_operation(HandleRef self) { Get<NControl>(self).Cancel = true; }
  internal static void ReaderControl_reset_cancel_operation(HandleRef self) { Get<NControl>(self).Cancel = false; }
  internal static bool ReaderControl_is_cancel_operation_set(HandleRef self) { return Get<NControl>(self).Cancel; }
  internal static uint ReaderControl_percentage_in_file(HandleRef self) { return (uint)Get<NControl>(self).Percent; }

  // The time of the record the scan is at, shifted by minutesOffset west of UTC.
  internal static string ReaderControl_timestamp_in_file(HandleRef self, int minutesOffset) {
    long ns = System.Threading.Interlocked.Read(ref Get<NControl>(self).Time);
    return Epoch.AddTicks(ns / 100).AddMinutes(-minutesOffset).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
  }

  // ---- LogProperties ----
  internal static IntPtr new_LogProperties() { return New(new NProperties()); }
  internal static void delete_LogProperties(HandleRef self) { Delete(self); }

  internal static bool LogProperties_has_property(HandleRef self, string name) {
    return Get<NProperties>(self).Items.Any(p => p.Key == name);
  }

  internal static IntPtr LogProperties_get_property(HandleRef self, string name) {
    return Call(() => New(Get<NProperties>(self).Items.First(p => p.Key == name)));
  }

  internal static void LogProperties_set_property(HandleRef self, HandleRef property) {
    Call(() => {
      NProperties props = Get<NProperties>(self);
      KeyValuePair<string, string> p = (KeyValuePair<string, string>)Get<object>(property);
      props.Items.RemoveAll(x => x.Key == p.Key);
      props.Items.Add(p);
    });
  }

  internal static IntPtr LogProperties_properties(HandleRef self) {
    return New(Get<NProperties>(self).Items.Select(p => new Property(New(p), true)).ToList());
  }

  internal static IntPtr new_Property(string name, string value) { return New(new KeyValuePair<string, string>(name, value)); }
  internal static void delete_Property(HandleRef self) { Delete(self); }

  // ---- LogReaderContext ----
  internal static IntPtr new_LogReaderContext() { return New(new NContext()); }
  internal static void delete_LogReaderContext(HandleRef self) { Delete(self); }

  internal static bool LogReaderContext_set_crypto_key(HandleRef self, HandleRef keyId, HandleRef key) {
    return Call(() => {
      NContext c = Get<NContext>(self);
      NKeyId id = Get<NKeyId>(keyId);
      lock (c.Keys) c.Keys[id.Key] = new KeyValuePair<NKeyId, NKey>(id, Get<NKey>(key));
      return true;
    });
  }

  internal static bool LogReaderContext_remove_crypto_key(HandleRef self, HandleRef keyId) {
    return Call(() => {
      NContext c = Get<NContext>(self);
      lock (c.Keys) return c.Keys.Remove(Get<NKeyId>(keyId).Key);
    });
  }

  internal static IntPtr LogReaderContext_get_keyed_crypto_key_ids(HandleRef self) {
    NContext c = Get<NContext>(self);
    lock (c.Keys) return New(c.Keys.Values.Select(k => new CryptoKeyId(New(k.Key), true)).ToList());
  }
}
