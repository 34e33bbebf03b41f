// Stand-in part: the .ininlog log file, read as plain text.
//
// Format. The first line is "ININLOG 1". Every further line is one entry; empty lines and lines
// starting with '#' are skipped. Fields are separated by '|'; the last field of an entry may
// itself contain '|'. Times are UTC "yyyy-MM-ddTHH:mm:ss[.fffffffff]Z" (nanoseconds). Records
// sharing a time get sequence numbers 0, 1, ... in file order. <source> is the log source id: 0 is
// the log itself, other ids are nested logs (for instance another process's log embedded in this
// one). Hashes, thread ids and numbers may be written in hex as 0x...
//
//   H|time|source|name|value              header entry of a log source (TZOFFSET in minutes west of
//                                         UTC, TZNAME, FILENAME, UUID, ...); a control record
//   T|time|source|hash|subsystem|topic    declares a topic; a control record
//   A|time|source|id|name|type|display format|description
//                                         declares a context attribute; a control record. type is
//                                         string, string_indirect, enum_name, uuid, labeled_uuid,
//                                         pointer, int8, int16, int32, int64, uint32 or uint64
//   K|category|instance|cipher suite      a crypto key id the log's records use
//   B|time|seq|source|label               a user bookmark persisted with the log
//   M|time|source|type|thread|call level|trace level|trust level|topic hash|file id|line|function|flags|attributes|text
//                                         a user record. type: start, stop, note, warning, error,
//                                         assert, enter, exit, ctor, dtor, create, destroy. flags:
//                                         "x" when raised during exception unwind, else "-".
//                                         attributes: "-" or id=value,id=value,... (the active
//                                         context attributes). In text, \n \t and \\ stand for a
//                                         newline, a tab and a backslash.
//   E|time|source|type|...as M up to attributes...|category|instance|cipher suite|payload
//                                         a user record whose text is encrypted (payload base64,
//                                         see Crypto.cs)
//
// A file without the first line, or that cannot be read, fails to open. A line that does not
// parse becomes a corrupt record holding the line. Lines appended later are read by refresh_log;
// a last line without its newline is left until it is complete.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

internal static partial class norsavio_interopPINVOKE {
  internal const string LogSignature = "ININLOG 1";

  internal class NKeyId {
    internal string Category = string.Empty, Instance = string.Empty;
    internal string Key { get { return Category + "\n" + Instance; } }
  }

  internal class NRecord {
    internal static readonly NRecord Empty = new NRecord();
    internal NLogFile File;
    internal int Index = -1;
    internal EMsgType Type = EMsgType.eMsgType_BinLogCorruptMsg;
    internal ECtrlMsgType Ctrl;
    internal EUserMsgSubtype Subtype;
    internal ulong Time, Thread;
    internal uint Seq, TopicHash, Line;
    internal ushort Source;
    internal byte CallLevel, TraceLevel, TrustLevel;
    internal string FileId = string.Empty, Function = string.Empty, Text = string.Empty;
    internal bool InException;
    internal List<KeyValuePair<byte, string>> Attributes = new List<KeyValuePair<byte, string>>();
    internal NKeyId KeyId;
    internal string Suite, Payload;
  }

  internal class NHeader {
    internal ushort Id;
    internal List<string[]> Entries = new List<string[]>();
  }

  internal class NTopic {
    internal string Subsystem = string.Empty, Name = string.Empty;
    internal uint Hash;
  }

  internal class NAttribute {
    internal bool Valid;
    internal byte Id;
    internal string Name = string.Empty, Description = string.Empty, Format = string.Empty;
    internal EContextAttributeType Type;
  }

  internal class NPersistedBookmark {
    internal ulong Time;
    internal uint Seq;
    internal string Label = string.Empty;
    internal ushort Source;
    internal NPersistedBookmark Copy() { return (NPersistedBookmark)MemberwiseClone(); }
  }

  internal static readonly string[] SubtypeNames = { "start", "stop", "note", "warning", "error", "assert", "enter", "exit", "ctor", "dtor", "create", "destroy" };

  internal static readonly Dictionary<string, EContextAttributeType> AttributeTypeNames = new Dictionary<string, EContextAttributeType> {
    { "string", EContextAttributeType.kString }, { "string_indirect", EContextAttributeType.kStringIndirect },
    { "enum_name", EContextAttributeType.kStringIndirectData }, { "uuid", EContextAttributeType.BIN_LOG_CONTEXT_ATTRIBUTE_UUID },
    { "labeled_uuid", EContextAttributeType.BIN_LOG_CONTEXT_ATTRIBUTE_LABELED_UUID }, { "pointer", EContextAttributeType.BIN_LOG_CONTEXT_ATTRIBUTE_POINTER },
    { "int8", EContextAttributeType.eContextAttrType_Int8 }, { "int16", EContextAttributeType.eContextAttrType_Int16 },
    { "int32", EContextAttributeType.eContextAttrType_Int32 }, { "int64", EContextAttributeType.eContextAttrType_Int64 },
    { "uint32", EContextAttributeType.BIN_LOG_CONTEXT_ATTRIBUTE_UINT32 }, { "uint64", EContextAttributeType.BIN_LOG_CONTEXT_ATTRIBUTE_UINT64 },
  };

  internal static bool IsTextAttribute(EContextAttributeType t) {
    return t == EContextAttributeType.kString || t == EContextAttributeType.kStringIndirect || t == EContextAttributeType.kStringIndirectData
      || t == EContextAttributeType.BIN_LOG_CONTEXT_ATTRIBUTE_UUID || t == EContextAttributeType.BIN_LOG_CONTEXT_ATTRIBUTE_LABELED_UUID;
  }

  internal static ulong ParseNumber(string s) {
    s = s.Trim();
    return s.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
      ? ulong.Parse(s.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
      : (ulong)long.Parse(s, CultureInfo.InvariantCulture);
  }

  internal static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

  internal static ulong ParseTime(string s) {
    string[] parts = s.Trim().TrimEnd('Z').Split('.');
    DateTime t = DateTime.ParseExact(parts[0], "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
    ulong ns = (ulong)(t - Epoch).Ticks * 100;
    if (parts.Length > 1) ns += ulong.Parse(parts[1].PadRight(9, '0').Substring(0, 9), CultureInfo.InvariantCulture);
    return ns;
  }

  internal static string FormatTime(ulong ns) {
    return Epoch.AddTicks((long)(ns / 100)).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "." + (ns % 1000000000).ToString("D9") + "Z";
  }

  internal static string Unescape(string s) {
    StringBuilder sb = new StringBuilder(s.Length);
    for (int i = 0; i < s.Length; ++i) {
      if (s[i] == '\\' && i + 1 < s.Length) {
        char c = s[++i];
        sb.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c);
      }
      else sb.Append(s[i]);
    }
    return sb.ToString();
  }

  /// <summary>
  /// One opened .ininlog file: its records and what it declares.
  /// </summary>
  internal class NLogFile {
    internal string Path;
    internal List<NRecord> Records = new List<NRecord>();
    internal List<NHeader> Headers = new List<NHeader>();
    internal List<NTopic> Topics = new List<NTopic>();
    internal List<NAttribute> Attributes = new List<NAttribute>();
    internal List<KeyValuePair<NKeyId, string>> Keys = new List<KeyValuePair<NKeyId, string>>();
    internal List<NPersistedBookmark> Bookmarks = new List<NPersistedBookmark>();
    private long offset;

    internal NLogFile(string path) {
      Path = path;
      if (!ReadNew()) throw new InvalidDataException(string.Format("'{0}' is not a log file", path));
    }

    /// <summary>
    /// Reads the complete lines added since the last read; false when the file lacks the first line.
    /// </summary>
    internal bool ReadNew() {
      byte[] bytes;
      using (FileStream fs = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)) {
        fs.Seek(offset, SeekOrigin.Begin);
        bytes = new byte[fs.Length - offset];
        int n = 0;
        while (n < bytes.Length) {
          int r = fs.Read(bytes, n, bytes.Length - n);
          if (r <= 0) break;
          n += r;
        }
      }
      int end = Array.LastIndexOf(bytes, (byte)'\n') + 1;
      if (end == 0 && offset != 0) return true;
      string[] lines = Encoding.UTF8.GetString(bytes, 0, end > 0 ? end : bytes.Length).Split('\n');
      int first = 0;
      if (offset == 0) {
        if (lines[0].TrimStart('\uFEFF').TrimEnd('\r') != LogSignature) return false;
        first = 1;
      }
      for (int i = first; i < lines.Length; ++i) {
        string line = lines[i].TrimEnd('\r');
        if (line.Length == 0 || line.StartsWith("#")) continue;
        try {
          ReadLine(line);
        }
        catch (Exception) {
          NRecord last = Records.LastOrDefault();
          Add(new NRecord { Type = EMsgType.eMsgType_BinLogCorruptMsg, Time = last == null ? 0 : last.Time, Text = line });
        }
      }
      offset += end;
      return true;
    }

    private void Add(NRecord r) {
      NRecord last = Records.LastOrDefault();
      r.File = this;
      r.Index = Records.Count;
      r.Seq = (last != null && last.Time == r.Time) ? last.Seq + 1 : 0;
      Records.Add(r);
    }

    private NRecord Control(ECtrlMsgType ctrl, string time, string source, string text) {
      return new NRecord { Type = EMsgType.eMsgType_BinLogCtrlMsg, Ctrl = ctrl, Time = ParseTime(time), Source = (ushort)ParseNumber(source), Text = text };
    }

    private void ReadLine(string line) {
      string[] f = line.Split(new[] { '|' }, line[0] == 'M' ? 15 : line[0] == 'E' ? 18 : line[0] == 'A' ? 8 : line[0] == 'T' ? 6 : 5);
      switch (f[0]) {
      case "H": {
        NRecord r = Control(ECtrlMsgType.eCMTYPE_HEADER_ENTRY, f[1], f[2], f[3] + "=" + f[4]);
        NHeader h = Headers.FirstOrDefault(x => x.Id == r.Source);
        if (h == null) Headers.Add(h = new NHeader { Id = r.Source });
        h.Entries.Add(new[] { f[3], f[4] });
        Add(r);
        break;
      }
      case "T": {
        NRecord r = Control(ECtrlMsgType.eCMTYPE_ADD_TOPIC, f[1], f[2], f[4] + ":" + f[5]);
        r.TopicHash = (uint)ParseNumber(f[3]);
        Topics.RemoveAll(t => t.Hash == r.TopicHash);
        Topics.Add(new NTopic { Hash = r.TopicHash, Subsystem = f[4], Name = f[5] });
        Add(r);
        break;
      }
      case "A": {
        NAttribute a = new NAttribute { Valid = true, Id = (byte)ParseNumber(f[3]), Name = f[4], Type = AttributeTypeNames[f[5]], Format = f[6], Description = f[7] };
        NRecord r = Control(ECtrlMsgType.eCMTYPE_ADD_CONTEXT_ATTRIB, f[1], f[2], a.Name);
        Attributes.RemoveAll(x => x.Id == a.Id);
        Attributes.Add(a);
        Add(r);
        break;
      }
      case "K":
        if (f.Length != 4) throw new FormatException();
        Keys.Add(new KeyValuePair<NKeyId, string>(new NKeyId { Category = f[1], Instance = f[2] }, f[3]));
        break;
      case "B":
        Bookmarks.Add(new NPersistedBookmark { Time = ParseTime(f[1]), Seq = (uint)ParseNumber(f[2]), Source = (ushort)ParseNumber(f[3]), Label = f[4] });
        break;
      case "M":
      case "E": {
        if (f.Length != (f[0] == "M" ? 15 : 18)) throw new FormatException();
        int subtype = Array.IndexOf(SubtypeNames, f[3]);
        if (subtype < 0) throw new FormatException();
        NRecord r = new NRecord {
          Type = EMsgType.eMsgType_BinLogUserMsg, Subtype = (EUserMsgSubtype)subtype, Time = ParseTime(f[1]), Source = (ushort)ParseNumber(f[2]),
          Thread = ParseNumber(f[4]), CallLevel = (byte)ParseNumber(f[5]), TraceLevel = (byte)ParseNumber(f[6]), TrustLevel = (byte)ParseNumber(f[7]),
          TopicHash = (uint)ParseNumber(f[8]), FileId = f[9], Line = (uint)ParseNumber(f[10]), Function = f[11], InException = f[12] == "x",
        };
        if (f[13] != "-") {
          foreach (string a in f[13].Split(',')) {
            int eq = a.IndexOf('=');
            r.Attributes.Add(new KeyValuePair<byte, string>((byte)ParseNumber(a.Substring(0, eq)), a.Substring(eq + 1)));
          }
        }
        if (f[0] == "M") r.Text = Unescape(f[14]);
        else {
          r.KeyId = new NKeyId { Category = f[14], Instance = f[15] };
          r.Suite = f[16];
          r.Payload = f[17];
          Convert.FromBase64String(r.Payload);
        }
        Add(r);
        break;
      }
      default:
        throw new FormatException();
      }
    }

    /// <summary>
    /// Writes the persisted bookmarks back: the file's B lines are replaced by the current ones.
    /// </summary>
    internal void SaveBookmarks() {
      List<string> lines = File.ReadAllLines(Path).Where(l => !l.StartsWith("B|")).ToList();
      lines.AddRange(Bookmarks.Select(b => string.Format(CultureInfo.InvariantCulture, "B|{0}|{1}|{2}|{3}", FormatTime(b.Time), b.Seq, b.Source, b.Label)));
      File.WriteAllText(Path, string.Join("\n", lines) + "\n");
      offset = new FileInfo(Path).Length;
    }

    /// <summary>
    /// Reads the persisted bookmarks from disk again: the log's .ininlog_bkmk file (the viewer's
    /// BookmarkData XML) where it exists, else its B lines. True when they differ from those held.
    /// As Import Bookmarks does, an entry without its Time and Sequence, or whose values don't
    /// parse, is skipped.
    /// </summary>
    internal bool ReloadBookmarks() {
      string bkmk = Path + ".ininlog_bkmk";
      List<NPersistedBookmark> fresh = !File.Exists(bkmk) ? new NLogFile(Path).Bookmarks : XDocument.Load(bkmk).Root.Elements("Bookmark").Select(b => { try { return new NPersistedBookmark {
        Time = (ulong)b.Element("Timestamp").Element("Time"), Seq = (uint)b.Element("Timestamp").Element("Sequence"), Label = (string)b.Element("Message") ?? string.Empty }; }
        catch (Exception) { return null; } }).Where(b => b != null).ToList();
      Func<NPersistedBookmark, string> key = b => string.Join("|", b.Time, b.Seq, b.Source, b.Label);
      bool changed = !new HashSet<string>(fresh.Select(key)).SetEquals(Bookmarks.Select(key));
      Bookmarks = fresh;
      return changed;
    }
  }
}
