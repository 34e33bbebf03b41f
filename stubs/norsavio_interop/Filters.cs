// Stand-in for the native log filters (part of the managed norsavio_interopPINVOKE, see
// norsavio_interopPINVOKE.cs). A filter handle is a GCHandle to one of the FilterImpl objects below;
// the derived proxies share it with their ILogFilter base (SWIGUpcast returns the same handle), and
// internal_swap_impl swaps the objects behind two handles. Filters read records only through the
// public LogMessage / ILogReader proxies: initialize(reader) keeps the reader for topic names,
// context attribute names, log headers (TZOFFSET) and persisted bookmarks.
// Readers use ILogFilter.initialize(source) and ILogFilter.does_match(context, msg) on the filter
// they are given.
//
// A disabled filter matches every record; AND and OR look only at their enabled sub-filters and
// match everything when none is enabled, NOT of a disabled filter matches everything (the same
// outcome as Helpers.filter_optimize dropping disabled filters).
//
// Filter XML (ILogFilter.to_xml / create_from_xml): one element per filter, named after its proxy
// class, with enabled="true|false"; operators hold their sub-filters as child elements:
//   <LogFilterOperatorAnd enabled="true" label="..."> filters </LogFilterOperatorAnd>  (and ...Or)
//   <LogFilterOperatorNot enabled="true"> filter </LogFilterOperatorNot>
//   <LogFilterNoop/>  <LogFilterOnInException/>  <LogFilterOnBookmarks/>
//   <LogFilterOnString formatFlags="1024"><Spec mode="3" enabled="true">text</Spec>...</LogFilterOnString>
//   <LogFilterOnThreadId|ThisPointer|CallLevel|UserMsgType|FunctionName|TopicName><Value>v</Value>...
//   <LogFilterOnFileAndLine><Location file="f" line="12"/>...</LogFilterOnFileAndLine>
//   <LogFilterOnTopicLevel><Topic name="Subsystem:Topic" level="40"/>...</LogFilterOnTopicLevel>
//   <LogFilterOnTraceLevel level="40"/>  <LogFilterOnTrustLevel level="2"/>
//   <LogFilterOnTimeRange mode="0" start="ns" startSeq="0" stop="ns" stopSeq="0" relStartMs="0" relStopMs="86400000"/>
//   <LogFilterOnStringContextAttribute|ValueContextAttribute name="ThisPointer"><Value>v</Value>...
// Named filters (NamedLogFilters.get_xml_from_filters / get_filters_from_xml):
//   <NamedLogFilters><Property name="n" value="v"/>...
//     <NamedLogFilter name="n"><Property name="n" value="v"/>... filter </NamedLogFilter>...</NamedLogFilters>
// Times are nanoseconds since 1970 UTC; user message types are EUserMsgSubtype values as numbers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;

internal static partial class norsavio_interopPINVOKE {
  internal abstract class FilterImpl {
    internal bool Enabled = true;
    internal ILogReader Reader;

    internal virtual void Initialize(ILogReader reader) { Reader = reader; }
    internal bool DoesMatch(LogMessage msg) { return !Enabled || Match(msg); }
    protected abstract bool Match(LogMessage msg);
    protected virtual void Write(XElement e) {}
    protected virtual void Read(XElement e) {}

    internal XElement ToXml() {
      XElement e = new XElement(GetType().Name.Replace("Impl", ""), new XAttribute("enabled", Enabled));
      Write(e);
      return e;
    }

    // Null for an element that names no filter kind.
    internal static FilterImpl FromXml(XElement e) {
      Type t = typeof(norsavio_interopPINVOKE).GetNestedType(e.Name.LocalName + "Impl", System.Reflection.BindingFlags.NonPublic);
      if(t == null || !typeof(FilterImpl).IsAssignableFrom(t) || t.IsAbstract) return null;
      FilterImpl f = (FilterImpl)Activator.CreateInstance(t, true);
      f.Enabled = (bool?)e.Attribute("enabled") ?? true;
      f.Read(e);
      return f;
    }

    // "Subsystem:Topic" of the record's topic, from the reader's topic list.
    private readonly Dictionary<uint, string> topicNames = new Dictionary<uint, string>();
    protected string TopicName(LogMessage msg) {
      uint hash = msg.topic_hash();
      lock(topicNames) {
        string name;
        if(!topicNames.TryGetValue(hash, out name) && Reader != null) {
          TraceTopic topic = new TraceTopic();
          if(Reader.topic_for_hash(hash, topic)) topicNames[hash] = name = topic.subsystem_name() + ":" + topic.topic_name();
        }
        return name;
      }
    }

    // The record's value of the context attribute with this name, or null.
    protected BinLogContextValue ContextValue(LogMessage msg, string attributeName) {
      ActiveAttributesVect_t ids = msg.active_context_attributes;
      ActiveAttributeValuesVect_t values = msg.active_context_attribute_values;
      if(ids == null || values == null || Reader == null) return null;
      for(int i = 0; i < ids.Count && i < values.Count; ++i) {
        if(AttributeName(ids[i].attrib_id()) == attributeName) return values[i];
      }
      return null;
    }

    private readonly Dictionary<byte, string> attributeNames = new Dictionary<byte, string>();
    private string AttributeName(byte id) {
      lock(attributeNames) {
        string name;
        if(!attributeNames.TryGetValue(id, out name)) {
          BinLogContextAttribute attribute = Reader.context_attribute_for_id(id);
          if(attribute != null && attribute.valid()) attributeNames[id] = name = attribute.name();
        }
        return name;
      }
    }
  }

  internal abstract class SetImpl<T> : FilterImpl {
    internal List<T> Values = new List<T>();
    protected virtual string Format(T v) { return Convert.ToString(v, CultureInfo.InvariantCulture); }
    protected virtual T Parse(string s) { return (T)Convert.ChangeType(s, typeof(T), CultureInfo.InvariantCulture); }
    protected override void Write(XElement e) { foreach(T v in Values) e.Add(new XElement("Value", Format(v))); }
    protected override void Read(XElement e) { foreach(XElement v in e.Elements("Value")) Values.Add(Parse(v.Value)); }
  }

  internal class LogFilterNoopImpl : FilterImpl {
    protected override bool Match(LogMessage msg) { return true; }
  }

  internal class LogFilterOnInExceptionImpl : FilterImpl {
    protected override bool Match(LogMessage msg) { return msg.in_exception_unwind(); }
  }

  internal class LogFilterOnThreadIdImpl : SetImpl<ulong> {
    protected override bool Match(LogMessage msg) { return Values.Contains(msg.thread_id()); }
  }

  internal class LogFilterOnThisPointerImpl : SetImpl<ulong> {
    protected override bool Match(LogMessage msg) {
      BinLogContextValue v = ContextValue(msg, "ThisPointer");
      return v != null && Values.Contains(v.uint64_value());
    }
  }

  internal class LogFilterOnCallLevelImpl : SetImpl<uint> {
    protected override bool Match(LogMessage msg) { return Values.Contains(msg.call_level()); }
  }

  internal class LogFilterOnFunctionNameImpl : SetImpl<string> {
    protected override bool Match(LogMessage msg) { return Values.Contains(msg.function_name()); }
  }

  internal class LogFilterOnTopicNameImpl : SetImpl<string> {
    protected override bool Match(LogMessage msg) { return Values.Contains(TopicName(msg)); }
  }

  internal class LogFilterOnUserMsgTypeImpl : SetImpl<EUserMsgSubtype> {
    protected override string Format(EUserMsgSubtype v) { return ((int)v).ToString(CultureInfo.InvariantCulture); }
    protected override EUserMsgSubtype Parse(string s) { return (EUserMsgSubtype)int.Parse(s, CultureInfo.InvariantCulture); }
    protected override bool Match(LogMessage msg) {
      return msg.msg_type() == EMsgType.eMsgType_BinLogUserMsg && Values.Contains(msg.user_msg_type());
    }
  }

  internal class LogFilterOnFileAndLineImpl : SetImpl<FileNameAndLine> {
    protected override bool Match(LogMessage msg) {
      return Values.Any(v => v.fileName == msg.file_name() && v.lineNumber == msg.line_number());
    }
    protected override void Write(XElement e) {
      foreach(FileNameAndLine v in Values) e.Add(new XElement("Location", new XAttribute("file", v.fileName), new XAttribute("line", v.lineNumber)));
    }
    protected override void Read(XElement e) {
      foreach(XElement v in e.Elements("Location")) Values.Add(new FileNameAndLine((string)v.Attribute("file"), (uint)v.Attribute("line")));
    }
  }

  // Records of a listed topic at or below that topic's level.
  internal class LogFilterOnTopicLevelImpl : SetImpl<TopicAndLevel> {
    protected override bool Match(LogMessage msg) {
      string topic = TopicName(msg);
      return Values.Any(v => v.topicName == topic && msg.trace_level() <= v.topicLevel);
    }
    protected override void Write(XElement e) {
      foreach(TopicAndLevel v in Values) e.Add(new XElement("Topic", new XAttribute("name", v.topicName), new XAttribute("level", v.topicLevel)));
    }
    protected override void Read(XElement e) {
      foreach(XElement v in e.Elements("Topic")) Values.Add(new TopicAndLevel((string)v.Attribute("name"), (byte)(uint)v.Attribute("level")));
    }
  }

  // Records at or below the level (errors 20, warnings 40, ...).
  internal class LogFilterOnTraceLevelImpl : FilterImpl {
    internal byte Level = 100;
    protected override bool Match(LogMessage msg) { return msg.trace_level() <= Level; }
    protected override void Write(XElement e) { e.Add(new XAttribute("level", Level)); }
    protected override void Read(XElement e) { Level = (byte)(uint)e.Attribute("level"); }
  }

  internal class LogFilterOnTrustLevelImpl : LogFilterOnTraceLevelImpl {
    protected override bool Match(LogMessage msg) { return msg.trust_level() <= Level; }
  }

  internal class LogFilterOnStringContextAttributeImpl : SetImpl<string> {
    internal string Name = string.Empty;
    protected override bool Match(LogMessage msg) {
      BinLogContextValue v = ContextValue(msg, Name);
      return v != null && Values.Contains(v.string_value());
    }
    protected override void Write(XElement e) { e.Add(new XAttribute("name", Name)); base.Write(e); }
    protected override void Read(XElement e) { Name = (string)e.Attribute("name") ?? string.Empty; base.Read(e); }
  }

  internal class LogFilterOnValueContextAttributeImpl : SetImpl<ulong> {
    internal string Name = string.Empty;
    protected override bool Match(LogMessage msg) {
      BinLogContextValue v = ContextValue(msg, Name);
      return v != null && Values.Contains(v.uint64_value());
    }
    protected override void Write(XElement e) { e.Add(new XAttribute("name", Name)); base.Write(e); }
    protected override void Read(XElement e) { Name = (string)e.Attribute("name") ?? string.Empty; base.Read(e); }
  }

  // Records a user bookmarked in the log the filter was initialized with. The bookmarks are read
  // again when their number changes, or after clear().
  internal class LogFilterOnBookmarksImpl : FilterImpl {
    private HashSet<string> marks;
    private uint markCount;
    internal void Forget() { lock(this) marks = null; }
    protected override bool Match(LogMessage msg) {
      if(Reader == null) return false;
      lock(this) {
        uint count = Reader.persisted_bookmark_count();
        if(marks == null || count != markCount) {
          marks = new HashSet<string>();
          for(uint i = 0; i < count; ++i) {
            PersistedBookmark pb = Reader.persisted_bookmark_at_idx(i);
            marks.Add(Key(pb.timestamp(), pb.log_source_id()));
          }
          markCount = count;
        }
        return marks.Contains(Key(msg.timestamp(), msg.log_source_id()));
      }
    }
    private static string Key(MessageTimestamp ts, ushort source) {
      return string.Format("{0}_{1}_{2}", ts.m_time.m_TimeValue, ts.m_sequenceId, source);
    }
  }

  // Absolute: start <= timestamp <= stop, by time then sequence. Dateless modes: the time of day
  // in ms (UTC, the log's TZOFFSET, or this machine's zone) within [relStart, relStop], wrapping
  // past midnight when relStart > relStop.
  internal class LogFilterOnTimeRangeImpl : FilterImpl {
    internal LogFilterOnTimeRange.EMode Mode = LogFilterOnTimeRange.EMode.eMode_Absolute;
    internal ulong Start, Stop = ulong.MaxValue;
    internal uint StartSeq, StopSeq = uint.MaxValue, RelStartMs, RelStopMs = 86400000;

    protected override bool Match(LogMessage msg) {
      MessageTimestamp ts = msg.timestamp();
      ulong ns = ts.m_time.m_TimeValue;
      uint seq = ts.m_sequenceId;
      if(Mode == LogFilterOnTimeRange.EMode.eMode_Absolute) {
        return (ns > Start || (ns == Start && seq >= StartSeq)) && (ns < Stop || (ns == Stop && seq <= StopSeq));
      }
      long ms = (long)(ns / 1000000);
      if(Mode == LogFilterOnTimeRange.EMode.eMode_DatelessLocalTime) {
        DateTime utc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(ms);
        ms += (long)TimeZoneInfo.Local.GetUtcOffset(utc).TotalMilliseconds;
      }
      else if(Mode == LogFilterOnTimeRange.EMode.eMode_DatelessCreatorTime) {
        ms -= LogOffsetMinutes(msg.log_source_id()) * 60000L;
      }
      long tod = ((ms % 86400000) + 86400000) % 86400000;
      return RelStartMs <= RelStopMs ? (tod >= RelStartMs && tod <= RelStopMs) : (tod >= RelStartMs || tod <= RelStopMs);
    }

    // TZOFFSET of the record's log: minutes to subtract from UTC, as the viewer reads it.
    private int LogOffsetMinutes(ushort source) {
      BinLogHeader header = Reader == null ? null : Reader.nested_log_header_for_id(source);
      for(uint i = 0; header != null && i < header.num_header_entries(); ++i) {
        HeaderEntry entry = header.header_entry_at(i);
        int offset;
        if(string.Equals(entry.name(), "TZOFFSET", StringComparison.OrdinalIgnoreCase) && int.TryParse(entry.value(), out offset)) return offset;
      }
      return 0;
    }

    protected override void Write(XElement e) {
      e.Add(new XAttribute("mode", (int)Mode), new XAttribute("start", Start), new XAttribute("startSeq", StartSeq),
            new XAttribute("stop", Stop), new XAttribute("stopSeq", StopSeq),
            new XAttribute("relStartMs", RelStartMs), new XAttribute("relStopMs", RelStopMs));
    }
    protected override void Read(XElement e) {
      Mode = (LogFilterOnTimeRange.EMode)(int)e.Attribute("mode");
      Start = (ulong)e.Attribute("start"); StartSeq = (uint)e.Attribute("startSeq");
      Stop = (ulong)e.Attribute("stop"); StopSeq = (uint)e.Attribute("stopSeq");
      RelStartMs = (uint)e.Attribute("relStartMs"); RelStopMs = (uint)e.Attribute("relStopMs");
    }
  }

  // Any enabled search string found in the formatted text ("function : text" with
  // IncludeFuncName). Mode bits per string: UseRegexp, CaseInsensitive; other bits are ignored.
  // With IgnoreInvalidSeq a record whose text does not expand is matched on its raw format text.
  internal class LogFilterOnStringImpl : FilterImpl {
    internal List<StringFilterSpec> Specs = new List<StringFilterSpec>();
    internal int FormatFlags;
    private List<Regex> regexes = new List<Regex>();

    internal void SetSpecs(IEnumerable<StringFilterSpec> specs) {
      List<StringFilterSpec> copy = specs.Select(s => new StringFilterSpec(s.searchString ?? string.Empty, s.flags, s.enabled)).ToList();
      // A bad pattern throws here, before anything is replaced.
      List<Regex> compiled = copy.Select(s => (s.flags & LogFilterOnString.EMatchModeFlag.eMatchModeFlag_UseRegexp) == 0 ? null
        : new Regex(s.searchString, (s.flags & LogFilterOnString.EMatchModeFlag.eMatchModeFlag_CaseInsensitive) != 0 ? RegexOptions.IgnoreCase : RegexOptions.None)).ToList();
      Specs = copy;
      regexes = compiled;
    }

    protected override bool Match(LogMessage msg) {
      if(!Specs.Any(s => s.enabled)) return true;
      string text;
      try {
        text = msg.expand_format_message();
      }
      catch(Exception) {
        if((FormatFlags & 0x800) == 0) return false;
        text = msg.format_msg();
      }
      if((FormatFlags & 0x400) != 0 && !string.IsNullOrEmpty(msg.function_name())) text = msg.function_name() + " : " + text;
      text = text ?? string.Empty;
      for(int i = 0; i < Specs.Count; ++i) {
        StringFilterSpec s = Specs[i];
        if(!s.enabled) continue;
        if(regexes[i] != null ? regexes[i].IsMatch(text)
           : text.IndexOf(s.searchString, (s.flags & LogFilterOnString.EMatchModeFlag.eMatchModeFlag_CaseInsensitive) != 0 ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) >= 0) return true;
      }
      return false;
    }

    protected override void Write(XElement e) {
      e.Add(new XAttribute("formatFlags", FormatFlags));
      foreach(StringFilterSpec s in Specs) e.Add(new XElement("Spec", new XAttribute("mode", (int)s.flags), new XAttribute("enabled", s.enabled), s.searchString));
    }
    protected override void Read(XElement e) {
      FormatFlags = (int?)e.Attribute("formatFlags") ?? 0;
      SetSpecs(e.Elements("Spec").Select(s => new StringFilterSpec(s.Value, (LogFilterOnString.EMatchModeFlag)(int)s.Attribute("mode"), (bool?)s.Attribute("enabled") ?? true)));
    }
  }

  internal abstract class ContainerImpl : FilterImpl {
    internal List<FilterImpl> Subs = new List<FilterImpl>();
    internal string Label = string.Empty;
    internal override void Initialize(ILogReader reader) {
      base.Initialize(reader);
      foreach(FilterImpl f in Subs) f.Initialize(reader);
    }
    protected override void Write(XElement e) {
      if(!string.IsNullOrEmpty(Label)) e.Add(new XAttribute("label", Label));
      foreach(FilterImpl f in Subs) e.Add(f.ToXml());
    }
    protected override void Read(XElement e) {
      Label = (string)e.Attribute("label") ?? string.Empty;
      Subs = e.Elements().Select(FilterImpl.FromXml).Where(f => f != null).ToList();
    }
  }

  internal class LogFilterOperatorAndImpl : ContainerImpl {
    protected override bool Match(LogMessage msg) { return Subs.All(f => !f.Enabled || f.DoesMatch(msg)); }
  }

  internal class LogFilterOperatorOrImpl : ContainerImpl {
    protected override bool Match(LogMessage msg) {
      return !Subs.Any(f => f.Enabled) || Subs.Any(f => f.Enabled && f.DoesMatch(msg));
    }
  }

  internal class LogFilterOperatorNotImpl : FilterImpl {
    internal FilterImpl Sub;
    internal override void Initialize(ILogReader reader) {
      base.Initialize(reader);
      if(Sub != null) Sub.Initialize(reader);
    }
    protected override bool Match(LogMessage msg) { return Sub == null || !Sub.Enabled || !Sub.DoesMatch(msg); }
    protected override void Write(XElement e) { if(Sub != null) e.Add(Sub.ToXml()); }
    protected override void Read(XElement e) { Sub = e.Elements().Select(FilterImpl.FromXml).FirstOrDefault(f => f != null); }
  }

  internal class NamedLogFilterImpl {
    internal string Name = string.Empty;
    internal FilterImpl Filter;
    internal PropertiesImpl Properties = new PropertiesImpl();
  }

  internal class NamedLogFiltersImpl {
    internal List<NamedLogFilterImpl> Filters = new List<NamedLogFilterImpl>();
    internal PropertiesImpl Properties = new PropertiesImpl();
  }

  // Name/value pairs in the order first set; get of a missing name gives "".
  internal class PropertiesImpl : List<KeyValuePair<string, string>> {
    internal string Get(string name) { return this.Where(p => p.Key == name).Select(p => p.Value).FirstOrDefault() ?? string.Empty; }
    internal void Set(string name, string value) {
      int i = FindIndex(p => p.Key == name);
      if(i < 0) Add(new KeyValuePair<string, string>(name, value));
      else this[i] = new KeyValuePair<string, string>(name, value);
    }
    internal void Write(XElement e) { foreach(KeyValuePair<string, string> p in this) e.Add(new XElement("Property", new XAttribute("name", p.Key), new XAttribute("value", p.Value ?? string.Empty))); }
    internal void Read(XElement e) { foreach(XElement p in e.Elements("Property")) Set((string)p.Attribute("name"), (string)p.Attribute("value")); }
  }

  // Colours handed out in the order keys are first seen: well-spread light hues that keep text
  // readable. The empty key (nothing to colour by) is white.
  internal class ValueToColorMapperImpl {
    internal Dictionary<string, uint> Colors = new Dictionary<string, uint>();
    internal uint ColorFor(string key) {
      lock(Colors) {
        uint rgb;
        if(string.IsNullOrEmpty(key)) return 0xFFFFFF;
        if(!Colors.TryGetValue(key, out rgb)) Colors[key] = rgb = Pastel(Colors.Count);
        return rgb;
      }
    }
    private static uint Pastel(int n) {
      double h = (n * 0.618033988749895) % 1.0 * 6, f = h - Math.Floor(h);
      double[] rgb;
      switch((int)h) {
        case 0: rgb = new[] { 1, f, 0 }; break;
        case 1: rgb = new[] { 1 - f, 1, 0 }; break;
        case 2: rgb = new[] { 0, 1, f }; break;
        case 3: rgb = new[] { 0, 1 - f, 1 }; break;
        case 4: rgb = new[] { f, 0, 1 }; break;
        default: rgb = new[] { 1, 0, 1 - f }; break;
      }
      uint c = 0;
      foreach(double v in rgb) c = (c << 8) | (uint)(180 + v * 70);
      return c;
    }
  }
}
