// Stand-in part: what a reader hands out — the message a reader fills (LogMessage), bookmarks,
// persisted bookmarks, headers, topics, context attributes and their values, log source kinds —
// and the module's static helpers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

internal static partial class norsavio_interopPINVOKE {
  // The record a LogMessage holds, the root it was read through, and its text once decrypted.
  internal class NMessage {
    internal NRecord Rec = NRecord.Empty;
    internal NRoot Root;
    internal string Plain;
  }

  internal class NBookmark {
    internal NRecord Rec = NRecord.Empty;
  }

  internal class NValue {
    internal string Raw = string.Empty;
    internal EContextAttributeType Type;

    internal ulong Number {
      get {
        try {
          return ParseNumber(Raw);
        }
        catch (Exception) {
          return 0;
        }
      }
    }
  }

  // A handle that lets the object it refers to be collected; for wrappers whose handle refers to
  // themselves (MessageTimestamp, AbsoluteTime).
  internal static IntPtr NewWeak(object o) { return GCHandle.ToIntPtr(GCHandle.Alloc(o, GCHandleType.Weak)); }

  private static NRecord Rec(HandleRef msg) { return Get<NMessage>(msg).Rec; }

  // ---- LogMessage ----
  internal static IntPtr new_LogMessage() { return New(new NMessage()); }
  internal static void delete_LogMessage(HandleRef self) { Delete(self); }

  internal static bool LogMessage_equals(HandleRef self, HandleRef other) {
    NMessage o = Get<NMessage>(other);
    return o != null && o.Rec == Rec(self) && o.Rec.File != null;
  }

  internal static IntPtr LogMessage_timestamp(HandleRef self) { NRecord r = Rec(self); return New(new MessageTimestamp(r.Time, r.Seq)); }
  internal static IntPtr LogMessage_bookmark(HandleRef self) { return New(new NBookmark { Rec = Rec(self) }); }
  internal static IntPtr LogMessage_crypto_key_id(HandleRef self) { NRecord r = Rec(self); return r.KeyId == null ? IntPtr.Zero : New(r.KeyId); }

  internal static IntPtr LogMessage_active_context_attributes(HandleRef self) {
    return New(Rec(self).Attributes.Select(a => new ContextAttribValRef(New(a.Key), true)).ToList());
  }

  // Each value takes the type its log declares for the attribute.
  internal static IntPtr LogMessage_active_context_attribute_values(HandleRef self) {
    NRecord r = Rec(self);
    return New(r.Attributes.Select(a => {
      NAttribute def = r.File == null ? null : r.File.Attributes.FirstOrDefault(x => x.Id == a.Key);
      return new BinLogContextValue(New(new NValue { Raw = a.Value, Type = def == null ? EContextAttributeType.kString : def.Type }), true);
    }).ToList());
  }

  internal static int LogMessage_msg_type(HandleRef self) { return (int)Rec(self).Type; }
  internal static int LogMessage_user_msg_type(HandleRef self) { return (int)Rec(self).Subtype; }
  internal static int LogMessage_ctrl_msg_type(HandleRef self) { return (int)Rec(self).Ctrl; }
  internal static ulong LogMessage_thread_id(HandleRef self) { return Rec(self).Thread; }
  internal static byte LogMessage_call_level(HandleRef self) { return Rec(self).CallLevel; }
  internal static byte LogMessage_trace_level(HandleRef self) { return Rec(self).TraceLevel; }
  internal static byte LogMessage_trust_level(HandleRef self) { return Rec(self).TrustLevel; }
  internal static uint LogMessage_topic_hash(HandleRef self) { return Rec(self).TopicHash; }
  internal static string LogMessage_function_name(HandleRef self) { return Rec(self).Function; }
  internal static string LogMessage_file_name(HandleRef self) { return Rec(self).FileId; }
  internal static uint LogMessage_line_number(HandleRef self) { return Rec(self).Line; }
  internal static bool LogMessage_in_exception_unwind(HandleRef self) { return Rec(self).InException; }
  internal static bool LogMessage_is_encrypted(HandleRef self) { return Rec(self).Payload != null; }
  internal static bool LogMessage_is_decrypted(HandleRef self) { return Get<NMessage>(self).Plain != null; }
  internal static string LogMessage_crypto_cipher_suite(HandleRef self) { return Rec(self).Suite ?? string.Empty; }
  // The encrypted payload as the log holds it (base64); for logsnip, which copies such records as they are.
  internal static string LogMessage_crypto_payload(HandleRef self) { return Rec(self).Payload; }

  internal static ushort LogMessage_log_source_id(HandleRef self) {
    NMessage m = Get<NMessage>(self);
    return m.Root == null ? m.Rec.Source : m.Root.SourceId(m.Rec);
  }

  // The record's text; an encrypted one shows as such until it is decrypted.
  internal static string LogMessage_expand_format_message(HandleRef self) {
    NMessage m = Get<NMessage>(self);
    return m.Rec.Payload == null ? m.Rec.Text : m.Plain ?? string.Format("[encrypted: {0}/{1}]", m.Rec.KeyId.Category, m.Rec.KeyId.Instance);
  }

  // The whole record as one line of text: time_sequence, thread, kind, function and text.
  internal static string LogMessage_format_msg(HandleRef self) {
    NRecord r = Rec(self);
    string kind = r.Type == EMsgType.eMsgType_BinLogUserMsg ? SubtypeNames[(int)r.Subtype] : r.Type == EMsgType.eMsgType_BinLogCtrlMsg ? "control" : "corrupt";
    return string.Format(CultureInfo.InvariantCulture, "{0}_{1:D4} 0x{2:x} {3} {4}{5}{6}", FormatTime(r.Time), r.Seq, r.Thread, kind, r.Function,
      r.Function.Length > 0 ? " : " : string.Empty, LogMessage_expand_format_message(self).Replace("\n", "\\n"));
  }

  // ---- BinLogBookmark, PersistedBookmark ----
  internal static void delete_BinLogBookmark(HandleRef self) { Delete(self); }
  internal static IntPtr BinLogBookmark_clone(HandleRef self) { return New(new NBookmark { Rec = Get<NBookmark>(self).Rec }); }

  internal static bool BinLogBookmark_equals(HandleRef self, HandleRef other) {
    NBookmark o = Get<NBookmark>(other);
    return o != null && o.Rec == Get<NBookmark>(self).Rec;
  }

  internal static IntPtr new_PersistedBookmark() { return New(new NPersistedBookmark()); }
  internal static void delete_PersistedBookmark(HandleRef self) { Delete(self); }
  internal static IntPtr PersistedBookmark_clone(HandleRef self) { return New(Get<NPersistedBookmark>(self).Copy()); }

  internal static IntPtr PersistedBookmark_timestamp(HandleRef self) {
    NPersistedBookmark b = Get<NPersistedBookmark>(self);
    return New(new MessageTimestamp(b.Time, b.Seq));
  }

  internal static void PersistedBookmark_set_timestamp(HandleRef self, HandleRef timestamp) {
    Call(() => {
      NPersistedBookmark b = Get<NPersistedBookmark>(self);
      MessageTimestamp ts = Get<MessageTimestamp>(timestamp);
      b.Time = ts.m_time.m_TimeValue;
      b.Seq = ts.m_sequenceId;
    });
  }

  internal static string PersistedBookmark_message(HandleRef self) { return Get<NPersistedBookmark>(self).Label; }
  internal static void PersistedBookmark_set_message(HandleRef self, string message) { Get<NPersistedBookmark>(self).Label = message ?? string.Empty; }
  internal static ushort PersistedBookmark_log_source_id(HandleRef self) { return Get<NPersistedBookmark>(self).Source; }
  internal static void PersistedBookmark_set_log_source_id(HandleRef self, ushort logSourceId) { Get<NPersistedBookmark>(self).Source = logSourceId; }

  // ---- log metadata ----
  internal static void delete_BinLogHeader(HandleRef self) { Delete(self); }
  internal static uint BinLogHeader_num_header_entries(HandleRef self) { return (uint)Get<NHeader>(self).Entries.Count; }
  internal static IntPtr BinLogHeader_header_entry_at(HandleRef self, uint idx) { return Call(() => New(Get<NHeader>(self).Entries[(int)idx])); }
  internal static void delete_HeaderEntry(HandleRef self) { Delete(self); }
  internal static string HeaderEntry_name(HandleRef self) { return Get<string[]>(self)[0]; }
  internal static string HeaderEntry_value(HandleRef self) { return Get<string[]>(self)[1]; }

  internal static IntPtr new_TraceTopic() { return New(new NTopic()); }
  internal static void delete_TraceTopic(HandleRef self) { Delete(self); }
  internal static string TraceTopic_subsystem_name(HandleRef self) { return Get<NTopic>(self).Subsystem; }
  internal static string TraceTopic_topic_name(HandleRef self) { return Get<NTopic>(self).Name; }
  internal static uint TraceTopic_topic_hash(HandleRef self) { return Get<NTopic>(self).Hash; }

  internal static void delete_BinLogContextAttribute(HandleRef self) { Delete(self); }
  internal static bool BinLogContextAttribute_valid(HandleRef self) { return Get<NAttribute>(self).Valid; }
  internal static byte BinLogContextAttribute_id(HandleRef self) { return Get<NAttribute>(self).Id; }
  internal static string BinLogContextAttribute_name(HandleRef self) { return Get<NAttribute>(self).Name; }
  internal static string BinLogContextAttribute_description(HandleRef self) { return Get<NAttribute>(self).Description; }
  internal static string BinLogContextAttribute_display_format(HandleRef self) { return Get<NAttribute>(self).Format; }
  internal static int BinLogContextAttribute_type(HandleRef self) { return (int)Get<NAttribute>(self).Type; }

  internal static void delete_ContextAttribValRef(HandleRef self) { Delete(self); }
  internal static byte ContextAttribValRef_attrib_id(HandleRef self) { return (byte)Get<object>(self); }

  internal static void delete_BinLogContextValue(HandleRef self) { Delete(self); }
  internal static ulong BinLogContextValue_uint64_value(HandleRef self) { return Get<NValue>(self).Number; }
  internal static string BinLogContextValue_string_value(HandleRef self) { return Get<NValue>(self).Raw; }

  internal static IntPtr BinLogContextValue_uuid_value(HandleRef self) {
    Guid g;
    return New(Guid.TryParse(Get<NValue>(self).Raw, out g) ? g : Guid.Empty);
  }

  // Text kinds as they are, numbers in decimal: int8 to int64 signed, the others unsigned.
  internal static string BinLogContextValue_to_string(HandleRef self) {
    NValue v = Get<NValue>(self);
    bool signed = v.Type >= EContextAttributeType.eContextAttrType_Int8 && v.Type <= EContextAttributeType.eContextAttrType_Int64;
    return IsTextAttribute(v.Type) ? v.Raw : signed ? ((long)v.Number).ToString(CultureInfo.InvariantCulture) : v.Number.ToString(CultureInfo.InvariantCulture);
  }

  internal static void delete_BinLogSourceDefinition(HandleRef self) { Delete(self); }
  internal static string BinLogSourceDefinition_description(HandleRef self) { return ((KeyValuePair<string, string[]>)Get<object>(self)).Key; }

  internal static IntPtr BinLogSourceDefinition_file_extensions(HandleRef self) {
    return New(new List<string>(((KeyValuePair<string, string[]>)Get<object>(self)).Value));
  }

  // ---- module statics ----
  private static readonly Regex formatSpec = new Regex(@"%(-?)(0?)(\d*)(?:ll|l|h|I64)?([sdiuxXp%])");

  // Each conversion of a printf-style format takes the value: %s as text, %d %i %u as a decimal
  // number, %x %X %p in hex. A value that is no number is put in as text.
  internal static string expand_format_message(string formatStr, string data) {
    return Call(() => {
      if (string.IsNullOrEmpty(formatStr)) return data;
      return formatSpec.Replace(formatStr, m => {
        char conv = m.Groups[4].Value[0];
        if (conv == '%') return "%";
        string text = data ?? string.Empty;
        ulong n = 0;
        bool isNumber = conv != 's' && ulong.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out n);
        if (isNumber) {
          text = conv == 'x' ? n.ToString("x") : conv == 'X' ? n.ToString("X") : conv == 'p' ? "0x" + n.ToString("x") : text;
        }
        int width = m.Groups[3].Value.Length > 0 ? int.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture) : 0;
        return m.Groups[1].Value == "-" ? text.PadRight(width) : text.PadLeft(width, m.Groups[2].Value == "0" && isNumber ? '0' : ' ');
      });
    });
  }

  private const ulong FileTimeOf1970 = 116444736000000000UL;

  internal static ulong as_filetime_from_nsec(ulong val) { return val / 100 + FileTimeOf1970; }
  internal static ulong as_nsec_from_filetime(ulong val) { return val < FileTimeOf1970 ? 0 : (val - FileTimeOf1970) * 100; }

  private static readonly Regex fileIdKeyword = new Regex(@"^\s*\$Id:\s*(.*?)\s*\$\s*$");

  // A file id is the source file's "$Id: //depot/path/file#rev $" keyword, or already a path.
  internal static string depot_path_from_file_id(string fileid) {
    Match m = fileIdKeyword.Match(fileid ?? string.Empty);
    return m.Success ? m.Groups[1].Value : fileid ?? string.Empty;
  }

  internal static string NORTAREN_THIS_FILE_ID_get() { return "$Id: //depot/stubs/norsavio_interop/Records.cs#1 $"; }
}
