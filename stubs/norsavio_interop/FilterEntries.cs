// Stand-in for the native library: the entry points of the filter proxies, the named filters, the
// filter vectors, ValueToColorMapper and Uuid, over the objects in Filters.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

internal static partial class norsavio_interopPINVOKE {
  // ---- vectors: the native vector is a List<T> of the proxies' element values ----
  internal static IntPtr new_Vector<T>() { return New(new List<T>()); }
  internal static List<T> Vector_items<T>(HandleRef self) { return Get<List<T>>(self); }
  internal static void delete_Vector(HandleRef self) { Delete(self); }

  // ---- helpers ----
  private static bool Is<T>(HandleRef r) {
    object o = Get<object>(r);
    return o != null && o.GetType() == typeof(T);
  }
  private static List<T> Items<T>(HandleRef vector) { return Get<List<T>>(vector); }
  private static IntPtr NewSet<T, F>(IEnumerable<T> values) where F : SetImpl<T>, new() {
    F f = new F();
    if(values != null) f.Values.AddRange(values);
    return New(f);
  }
  private static void GetSet<T>(HandleRef self, HandleRef vector) {
    List<T> v = Items<T>(vector);
    v.Clear();
    v.AddRange(Get<SetImpl<T>>(self).Values);
  }
  private static void SetSet<T>(HandleRef self, HandleRef vector) { Get<SetImpl<T>>(self).Values = new List<T>(Items<T>(vector)); }
  private static void ClearSet<T>(HandleRef self) { Get<SetImpl<T>>(self).Values.Clear(); }
  private static uint SizeSet<T>(HandleRef self) { return (uint)Get<SetImpl<T>>(self).Values.Count; }
  private static FilterImpl FilterOf(ILogFilter f) { return Get<FilterImpl>(ILogFilter.getCPtr(f)); }
  private static IntPtr NewPlainFilter(FilterImpl f) { return f == null ? IntPtr.Zero : New(f); }

  // The proxy behind a handle: the wrapper that passed it, else a non-owning wrapper over it.
  private static LogMessage MessageOf(HandleRef r) {
    return r.Wrapper as LogMessage ?? (r.Handle == IntPtr.Zero ? null : new LogMessage(r.Handle, false));
  }
  private static ILogReader ReaderOf(HandleRef r) {
    return r.Wrapper as ILogReader ?? (r.Handle == IntPtr.Zero ? null : new ILogReader(r.Handle, false));
  }
  private static MessageTimestamp TimestampOf(HandleRef r) {
    return r.Wrapper as MessageTimestamp ?? new MessageTimestamp(r.Handle, false);
  }
  private static AbsoluteTime AbsoluteTimeOf(HandleRef r) {
    return r.Wrapper as AbsoluteTime ?? new AbsoluteTime(r.Handle, false);
  }
  // A timestamp handed to a proxy that copies and owns it.
  private static IntPtr NewTimestamp(ulong ns, uint seq) { return New(new MessageTimestamp(ns, seq)); }

  // ---- ILogFilter ----
  internal static IntPtr new_ILogFilter() { return New(new LogFilterNoopImpl()); }
  internal static void delete_ILogFilter(HandleRef self) { Delete(self); }
  internal static string ILogFilter_to_xml(HandleRef self) {
    return Call(() => Get<FilterImpl>(self).ToXml().ToString(SaveOptions.DisableFormatting));
  }
  internal static void ILogFilter_internal_swap_impl(HandleRef self, HandleRef rhs) {
    GCHandle a = GCHandle.FromIntPtr(self.Handle), b = GCHandle.FromIntPtr(rhs.Handle);
    object t = a.Target;
    a.Target = b.Target;
    b.Target = t;
  }
  internal static bool ILogFilter_is_enabled(HandleRef self) { return Get<FilterImpl>(self).Enabled; }
  internal static void ILogFilter_set_enabled(HandleRef self, bool enabled) { Get<FilterImpl>(self).Enabled = enabled; }
  internal static void ILogFilter_initialize(HandleRef self, HandleRef logReader) {
    Call(() => Get<FilterImpl>(self).Initialize(ReaderOf(logReader)));
  }
  internal static bool ILogFilter_does_match(HandleRef self, HandleRef readerContext, HandleRef msg) {
    return Call(() => Get<FilterImpl>(self).DoesMatch(MessageOf(msg)));
  }

  // ---- the filter kinds; a derived handle is the same handle as its ILogFilter base ----
  internal static IntPtr LogFilterNoop_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_LogFilterNoop(HandleRef self) { Delete(self); }
  internal static IntPtr new_LogFilterNoop() { return New(new LogFilterNoopImpl()); }

  internal static IntPtr LogFilterOnInException_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_LogFilterOnInException(HandleRef self) { Delete(self); }
  internal static IntPtr new_LogFilterOnInException() { return New(new LogFilterOnInExceptionImpl()); }

  internal static IntPtr LogFilterOnBookmarks_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_LogFilterOnBookmarks(HandleRef self) { Delete(self); }
  internal static IntPtr new_LogFilterOnBookmarks() { return New(new LogFilterOnBookmarksImpl()); }
  internal static void LogFilterOnBookmarks_clear(HandleRef self) { Get<LogFilterOnBookmarksImpl>(self).Forget(); }

  internal static IntPtr LogFilterOnThreadId_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_LogFilterOnThreadId(HandleRef self) { Delete(self); }
  internal static IntPtr new_LogFilterOnThreadId__SWIG_0() { return NewSet<ulong, LogFilterOnThreadIdImpl>(null); }
  internal static IntPtr new_LogFilterOnThreadId__SWIG_1(ulong threadId) { return NewSet<ulong, LogFilterOnThreadIdImpl>(new[] { threadId }); }
  internal static IntPtr new_LogFilterOnThreadId__SWIG_2(HandleRef ids) { return NewSet<ulong, LogFilterOnThreadIdImpl>(Items<ulong>(ids)); }
  internal static void LogFilterOnThreadId_get_thread_ids(HandleRef self, HandleRef ids) { GetSet<ulong>(self, ids); }
  internal static void LogFilterOnThreadId_set_thread_ids(HandleRef self, HandleRef ids) { SetSet<ulong>(self, ids); }
  internal static void LogFilterOnThreadId_clear(HandleRef self) { ClearSet<ulong>(self); }
  internal static uint LogFilterOnThreadId_size(HandleRef self) { return SizeSet<ulong>(self); }

  internal static IntPtr LogFilterOnThisPointer_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_LogFilterOnThisPointer(HandleRef self) { Delete(self); }
  internal static IntPtr new_LogFilterOnThisPointer__SWIG_0() { return NewSet<ulong, LogFilterOnThisPointerImpl>(null); }
  internal static IntPtr new_LogFilterOnThisPointer__SWIG_1(ulong p) { return NewSet<ulong, LogFilterOnThisPointerImpl>(new[] { p }); }
  internal static IntPtr new_LogFilterOnThisPointer__SWIG_2(HandleRef ps) { return NewSet<ulong, LogFilterOnThisPointerImpl>(Items<ulong>(ps)); }
  internal static void LogFilterOnThisPointer_get_this_pointers(HandleRef self, HandleRef ps) { GetSet<ulong>(self, ps); }
  internal static void LogFilterOnThisPointer_set_this_pointers(HandleRef self, HandleRef ps) { SetSet<ulong>(self, ps); }
  internal static void LogFilterOnThisPointer_clear(HandleRef self) { ClearSet<ulong>(self); }
  internal static uint LogFilterOnThisPointer_size(HandleRef self) { return SizeSet<ulong>(self); }

  internal static IntPtr LogFilterOnCallLevel_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_LogFilterOnCallLevel(HandleRef self) { Delete(self); }
  internal static IntPtr new_LogFilterOnCallLevel__SWIG_0() { return NewSet<uint, LogFilterOnCallLevelImpl>(null); }
  internal static IntPtr new_LogFilterOnCallLevel__SWIG_1(uint level) { return NewSet<uint, LogFilterOnCallLevelImpl>(new[] { level }); }
  internal static IntPtr new_LogFilterOnCallLevel__SWIG_2(HandleRef levels) { return NewSet<uint, LogFilterOnCallLevelImpl>(Items<uint>(levels)); }
  internal static void LogFilterOnCallLevel_get_call_levels(HandleRef self, HandleRef levels) { GetSet<uint>(self, levels); }
  internal static void LogFilterOnCallLevel_set_call_levels(HandleRef self, HandleRef levels) { SetSet<uint>(self, levels); }
  internal static void LogFilterOnCallLevel_clear(HandleRef self) { ClearSet<uint>(self); }
  internal static uint LogFilterOnCallLevel_size(HandleRef self) { return SizeSet<uint>(self); }

  internal static IntPtr LogFilterOnFunctionName_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_LogFilterOnFunctionName(HandleRef self) { Delete(self); }
  internal static IntPtr new_LogFilterOnFunctionName__SWIG_0() { return NewSet<string, LogFilterOnFunctionNameImpl>(null); }
  internal static IntPtr new_LogFilterOnFunctionName__SWIG_1(string name) { return NewSet<string, LogFilterOnFunctionNameImpl>(new[] { name }); }
  internal static IntPtr new_LogFilterOnFunctionName__SWIG_2(HandleRef names) { return NewSet<string, LogFilterOnFunctionNameImpl>(Items<string>(names)); }
  internal static void LogFilterOnFunctionName_get_function_names(HandleRef self, HandleRef names) { GetSet<string>(self, names); }
  internal static void LogFilterOnFunctionName_set_function_names(HandleRef self, HandleRef names) { SetSet<string>(self, names); }
  internal static void LogFilterOnFunctionName_clear(HandleRef self) { ClearSet<string>(self); }
  internal static uint LogFilterOnFunctionName_size(HandleRef self) { return SizeSet<string>(self); }

  internal static IntPtr LogFilterOnTopicName_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_LogFilterOnTopicName(HandleRef self) { Delete(self); }
  internal static IntPtr new_LogFilterOnTopicName__SWIG_0() { return NewSet<string, LogFilterOnTopicNameImpl>(null); }
  internal static IntPtr new_LogFilterOnTopicName__SWIG_1(string subsystem, string topic) { return NewSet<string, LogFilterOnTopicNameImpl>(new[] { subsystem + ":" + topic }); }
  internal static IntPtr new_LogFilterOnTopicName__SWIG_2(HandleRef names) { return NewSet<string, LogFilterOnTopicNameImpl>(Items<string>(names)); }
  internal static void LogFilterOnTopicName_get_topic_names(HandleRef self, HandleRef names) { GetSet<string>(self, names); }
  internal static void LogFilterOnTopicName_set_topic_names(HandleRef self, HandleRef names) { SetSet<string>(self, names); }
  internal static void LogFilterOnTopicName_clear(HandleRef self) { ClearSet<string>(self); }
  internal static uint LogFilterOnTopicName_size(HandleRef self) { return SizeSet<string>(self); }

  internal static IntPtr LogFilterOnTopicLevel_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_LogFilterOnTopicLevel(HandleRef self) { Delete(self); }
  internal static IntPtr new_LogFilterOnTopicLevel__SWIG_0() { return NewSet<TopicAndLevel, LogFilterOnTopicLevelImpl>(null); }
  internal static IntPtr new_LogFilterOnTopicLevel__SWIG_1(string subsystem, string topic, byte level) {
    return NewSet<TopicAndLevel, LogFilterOnTopicLevelImpl>(new[] { new TopicAndLevel(subsystem + ":" + topic, level) });
  }
  internal static IntPtr new_LogFilterOnTopicLevel__SWIG_2(string topic, byte level) {
    return NewSet<TopicAndLevel, LogFilterOnTopicLevelImpl>(new[] { new TopicAndLevel(topic, level) });
  }
  internal static IntPtr new_LogFilterOnTopicLevel__SWIG_3(HandleRef levels) { return NewSet<TopicAndLevel, LogFilterOnTopicLevelImpl>(Items<TopicAndLevel>(levels)); }
  internal static void LogFilterOnTopicLevel_get_topic_levels(HandleRef self, HandleRef levels) { GetSet<TopicAndLevel>(self, levels); }
  internal static void LogFilterOnTopicLevel_set_topic_levels(HandleRef self, HandleRef levels) { SetSet<TopicAndLevel>(self, levels); }
  internal static void LogFilterOnTopicLevel_clear(HandleRef self) { ClearSet<TopicAndLevel>(self); }
  internal static uint LogFilterOnTopicLevel_size(HandleRef self) { return SizeSet<TopicAndLevel>(self); }

  internal static IntPtr LogFilterOnFileAndLine_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_LogFilterOnFileAndLine(HandleRef self) { Delete(self); }
  internal static IntPtr new_LogFilterOnFileAndLine__SWIG_0() { return NewSet<FileNameAndLine, LogFilterOnFileAndLineImpl>(null); }
  internal static IntPtr new_LogFilterOnFileAndLine__SWIG_1(string file, uint line) {
    return NewSet<FileNameAndLine, LogFilterOnFileAndLineImpl>(new[] { new FileNameAndLine(file, line) });
  }
  internal static IntPtr new_LogFilterOnFileAndLine__SWIG_2(HandleRef lines) { return NewSet<FileNameAndLine, LogFilterOnFileAndLineImpl>(Items<FileNameAndLine>(lines)); }
  internal static void LogFilterOnFileAndLine_get_file_and_lines(HandleRef self, HandleRef lines) { GetSet<FileNameAndLine>(self, lines); }
  internal static void LogFilterOnFileAndLine_set_file_and_lines(HandleRef self, HandleRef lines) { SetSet<FileNameAndLine>(self, lines); }
  internal static void LogFilterOnFileAndLine_clear(HandleRef self) { ClearSet<FileNameAndLine>(self); }
  internal static uint LogFilterOnFileAndLine_size(HandleRef self) { return SizeSet<FileNameAndLine>(self); }

  internal static IntPtr LogFilterOnUserMsgType_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_LogFilterOnUserMsgType(HandleRef self) { Delete(self); }
  internal static IntPtr new_LogFilterOnUserMsgType__SWIG_0() { return NewSet<EUserMsgSubtype, LogFilterOnUserMsgTypeImpl>(null); }
  internal static IntPtr new_LogFilterOnUserMsgType__SWIG_1(int type) { return NewSet<EUserMsgSubtype, LogFilterOnUserMsgTypeImpl>(new[] { (EUserMsgSubtype)type }); }
  internal static IntPtr new_LogFilterOnUserMsgType__SWIG_2(HandleRef types) { return NewSet<EUserMsgSubtype, LogFilterOnUserMsgTypeImpl>(Items<EUserMsgSubtype>(types)); }
  internal static void LogFilterOnUserMsgType_get_user_msgtypes(HandleRef self, HandleRef types) { GetSet<EUserMsgSubtype>(self, types); }
  internal static void LogFilterOnUserMsgType_set_user_msgtypes(HandleRef self, HandleRef types) { SetSet<EUserMsgSubtype>(self, types); }
  internal static void LogFilterOnUserMsgType_clear(HandleRef self) { ClearSet<EUserMsgSubtype>(self); }
  internal static uint LogFilterOnUserMsgType_size(HandleRef self) { return SizeSet<EUserMsgSubtype>(self); }

  internal static IntPtr LogFilterOnStringContextAttribute_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_LogFilterOnStringContextAttribute(HandleRef self) { Delete(self); }
  internal static IntPtr new_LogFilterOnStringContextAttribute__SWIG_0() { return New(new LogFilterOnStringContextAttributeImpl()); }
  internal static IntPtr new_LogFilterOnStringContextAttribute__SWIG_1(string name, string value) {
    return New(new LogFilterOnStringContextAttributeImpl { Name = name, Values = new List<string> { value } });
  }
  internal static IntPtr new_LogFilterOnStringContextAttribute__SWIG_2(string name, HandleRef values) {
    return New(new LogFilterOnStringContextAttributeImpl { Name = name, Values = new List<string>(Items<string>(values)) });
  }
  internal static string LogFilterOnStringContextAttribute_get_attribute_name(HandleRef self) { return Get<LogFilterOnStringContextAttributeImpl>(self).Name; }
  internal static void LogFilterOnStringContextAttribute_set_attribute_name(HandleRef self, string name) { Get<LogFilterOnStringContextAttributeImpl>(self).Name = name; }
  internal static void LogFilterOnStringContextAttribute_get_attribute_values(HandleRef self, HandleRef values) { GetSet<string>(self, values); }
  internal static void LogFilterOnStringContextAttribute_set_attribute_values(HandleRef self, HandleRef values) { SetSet<string>(self, values); }

  internal static IntPtr LogFilterOnValueContextAttribute_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_LogFilterOnValueContextAttribute(HandleRef self) { Delete(self); }
  internal static IntPtr new_LogFilterOnValueContextAttribute__SWIG_0() { return New(new LogFilterOnValueContextAttributeImpl()); }
  internal static IntPtr new_LogFilterOnValueContextAttribute__SWIG_1(string name, ulong value) {
    return New(new LogFilterOnValueContextAttributeImpl { Name = name, Values = new List<ulong> { value } });
  }
  internal static IntPtr new_LogFilterOnValueContextAttribute__SWIG_2(string name, HandleRef values) {
    return New(new LogFilterOnValueContextAttributeImpl { Name = name, Values = new List<ulong>(Items<ulong>(values)) });
  }
  internal static string LogFilterOnValueContextAttribute_get_attribute_name(HandleRef self) { return Get<LogFilterOnValueContextAttributeImpl>(self).Name; }
  internal static void LogFilterOnValueContextAttribute_set_attribute_name(HandleRef self, string name) { Get<LogFilterOnValueContextAttributeImpl>(self).Name = name; }
  internal static void LogFilterOnValueContextAttribute_get_attribute_values(HandleRef self, HandleRef values) { GetSet<ulong>(self, values); }
  internal static void LogFilterOnValueContextAttribute_set_attribute_values(HandleRef self, HandleRef values) { SetSet<ulong>(self, values); }

  internal static IntPtr LogFilterOnTraceLevel_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_LogFilterOnTraceLevel(HandleRef self) { Delete(self); }
  internal static IntPtr new_LogFilterOnTraceLevel__SWIG_0() { return New(new LogFilterOnTraceLevelImpl()); }
  internal static IntPtr new_LogFilterOnTraceLevel__SWIG_1(byte level) { return New(new LogFilterOnTraceLevelImpl { Level = level }); }
  internal static byte LogFilterOnTraceLevel_get_trace_level(HandleRef self) { return Get<LogFilterOnTraceLevelImpl>(self).Level; }
  internal static void LogFilterOnTraceLevel_set_trace_level(HandleRef self, byte level) { Get<LogFilterOnTraceLevelImpl>(self).Level = level; }

  internal static IntPtr LogFilterOnTrustLevel_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_LogFilterOnTrustLevel(HandleRef self) { Delete(self); }
  internal static IntPtr new_LogFilterOnTrustLevel__SWIG_0() { return New(new LogFilterOnTrustLevelImpl()); }
  internal static IntPtr new_LogFilterOnTrustLevel__SWIG_1(byte level) { return New(new LogFilterOnTrustLevelImpl { Level = level }); }
  internal static byte LogFilterOnTrustLevel_get_trust_level(HandleRef self) { return Get<LogFilterOnTrustLevelImpl>(self).Level; }
  internal static void LogFilterOnTrustLevel_set_trust_level(HandleRef self, byte level) { Get<LogFilterOnTrustLevelImpl>(self).Level = level; }

  internal static IntPtr LogFilterOnTimeRange_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_LogFilterOnTimeRange(HandleRef self) { Delete(self); }
  internal static IntPtr new_LogFilterOnTimeRange__SWIG_0() { return New(new LogFilterOnTimeRangeImpl()); }
  internal static IntPtr new_LogFilterOnTimeRange__SWIG_1(HandleRef start, HandleRef stop) {
    return New(new LogFilterOnTimeRangeImpl { Start = AbsoluteTimeOf(start).m_TimeValue, Stop = AbsoluteTimeOf(stop).m_TimeValue });
  }
  internal static IntPtr new_LogFilterOnTimeRange__SWIG_2(HandleRef start, HandleRef stop) {
    LogFilterOnTimeRangeImpl f = new LogFilterOnTimeRangeImpl();
    LogFilterOnTimeRange_set_abs_time_start(start, f);
    LogFilterOnTimeRange_set_abs_time_stop(stop, f);
    return New(f);
  }
  internal static IntPtr new_LogFilterOnTimeRange__SWIG_3(int mode, uint startMs, uint stopMs) {
    return New(new LogFilterOnTimeRangeImpl { Mode = (LogFilterOnTimeRange.EMode)mode, RelStartMs = startMs, RelStopMs = stopMs });
  }
  internal static int LogFilterOnTimeRange_get_mode(HandleRef self) { return (int)Get<LogFilterOnTimeRangeImpl>(self).Mode; }
  internal static void LogFilterOnTimeRange_set_mode(HandleRef self, int mode) { Get<LogFilterOnTimeRangeImpl>(self).Mode = (LogFilterOnTimeRange.EMode)mode; }
  internal static IntPtr LogFilterOnTimeRange_get_abs_time_start(HandleRef self) {
    LogFilterOnTimeRangeImpl f = Get<LogFilterOnTimeRangeImpl>(self);
    return NewTimestamp(f.Start, f.StartSeq);
  }
  internal static IntPtr LogFilterOnTimeRange_get_abs_time_stop(HandleRef self) {
    LogFilterOnTimeRangeImpl f = Get<LogFilterOnTimeRangeImpl>(self);
    return NewTimestamp(f.Stop, f.StopSeq);
  }
  internal static void LogFilterOnTimeRange_set_abs_time_start(HandleRef self, HandleRef time) { LogFilterOnTimeRange_set_abs_time_start(time, Get<LogFilterOnTimeRangeImpl>(self)); }
  internal static void LogFilterOnTimeRange_set_abs_time_stop(HandleRef self, HandleRef time) { LogFilterOnTimeRange_set_abs_time_stop(time, Get<LogFilterOnTimeRangeImpl>(self)); }
  private static void LogFilterOnTimeRange_set_abs_time_start(HandleRef time, LogFilterOnTimeRangeImpl f) {
    MessageTimestamp ts = TimestampOf(time);
    f.Start = ts.m_time.m_TimeValue;
    f.StartSeq = ts.m_sequenceId;
  }
  private static void LogFilterOnTimeRange_set_abs_time_stop(HandleRef time, LogFilterOnTimeRangeImpl f) {
    MessageTimestamp ts = TimestampOf(time);
    f.Stop = ts.m_time.m_TimeValue;
    f.StopSeq = ts.m_sequenceId;
  }
  internal static uint LogFilterOnTimeRange_get_rel_time_start_ms(HandleRef self) { return Get<LogFilterOnTimeRangeImpl>(self).RelStartMs; }
  internal static uint LogFilterOnTimeRange_get_rel_time_stop_ms(HandleRef self) { return Get<LogFilterOnTimeRangeImpl>(self).RelStopMs; }
  internal static void LogFilterOnTimeRange_set_rel_time_start_ms(HandleRef self, uint ms) { Get<LogFilterOnTimeRangeImpl>(self).RelStartMs = ms; }
  internal static void LogFilterOnTimeRange_set_rel_time_stop_ms(HandleRef self, uint ms) { Get<LogFilterOnTimeRangeImpl>(self).RelStopMs = ms; }

  internal static IntPtr LogFilterOnString_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_LogFilterOnString(HandleRef self) { Delete(self); }
  internal static IntPtr new_LogFilterOnString__SWIG_0() { return New(new LogFilterOnStringImpl()); }
  internal static IntPtr new_LogFilterOnString__SWIG_1(string s, int mode, int format) {
    return NewString(new[] { new StringFilterSpec(s, (LogFilterOnString.EMatchModeFlag)mode, true) }, format);
  }
  internal static IntPtr new_LogFilterOnString__SWIG_2(string s, int mode) { return new_LogFilterOnString__SWIG_1(s, mode, 0); }
  internal static IntPtr new_LogFilterOnString__SWIG_3(string s) { return new_LogFilterOnString__SWIG_1(s, 0, 0); }
  internal static IntPtr new_LogFilterOnString__SWIG_4(HandleRef strings, int format) {
    return NewString(Items<string>(strings).Select(s => new StringFilterSpec(s, 0, true)), format);
  }
  internal static IntPtr new_LogFilterOnString__SWIG_5(HandleRef strings) { return new_LogFilterOnString__SWIG_4(strings, 0); }
  internal static IntPtr new_LogFilterOnString__SWIG_6(HandleRef specs, int format) { return NewString(Items<StringFilterSpec>(specs), format); }
  internal static IntPtr new_LogFilterOnString__SWIG_7(HandleRef specs) { return NewString(Items<StringFilterSpec>(specs), 0); }
  // An invalid regular expression becomes the constructor's exception.
  private static IntPtr NewString(IEnumerable<StringFilterSpec> specs, int format) {
    return Call(() => {
      LogFilterOnStringImpl f = new LogFilterOnStringImpl { FormatFlags = format };
      f.SetSpecs(specs);
      return New(f);
    });
  }
  internal static int LogFilterOnString_get_format_flags(HandleRef self) { return Get<LogFilterOnStringImpl>(self).FormatFlags; }
  internal static void LogFilterOnString_set_format_flags(HandleRef self, int flags) { Get<LogFilterOnStringImpl>(self).FormatFlags = flags; }
  internal static void LogFilterOnString_get_strings(HandleRef self, HandleRef specs) {
    List<StringFilterSpec> v = Items<StringFilterSpec>(specs);
    v.Clear();
    v.AddRange(Get<LogFilterOnStringImpl>(self).Specs.Select(s => new StringFilterSpec(s.searchString, s.flags, s.enabled)));
  }
  internal static void LogFilterOnString_set_strings(HandleRef self, HandleRef specs) {
    Call(() => Get<LogFilterOnStringImpl>(self).SetSpecs(Items<StringFilterSpec>(specs)));
  }
  internal static void LogFilterOnString_clear(HandleRef self) { Get<LogFilterOnStringImpl>(self).SetSpecs(new StringFilterSpec[0]); }
  internal static uint LogFilterOnString_size(HandleRef self) { return (uint)Get<LogFilterOnStringImpl>(self).Specs.Count; }

  // ---- operators ----
  private static void SetSubs(HandleRef self, HandleRef list) {
    ContainerImpl c = Get<ContainerImpl>(self);
    c.Subs = Items<ILogFilter>(list).Select(FilterOf).Where(f => f != null).ToList();
    if(c.Reader != null) c.Initialize(c.Reader);
  }
  private static void GetSubs(HandleRef self, HandleRef list) {
    List<ILogFilter> v = Items<ILogFilter>(list);
    v.Clear();
    v.AddRange(Get<ContainerImpl>(self).Subs.Select(f => new ILogFilter(New(f), true)));
  }

  internal static IntPtr LogFilterOperatorAnd_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_LogFilterOperatorAnd(HandleRef self) { Delete(self); }
  internal static IntPtr new_LogFilterOperatorAnd() { return New(new LogFilterOperatorAndImpl()); }
  internal static void LogFilterOperatorAnd_internal_set_sub_operations(HandleRef self, HandleRef list) { SetSubs(self, list); }
  internal static void LogFilterOperatorAnd_internal_get_sub_operations(HandleRef self, HandleRef list) { GetSubs(self, list); }
  internal static string LogFilterOperatorAnd_get_label(HandleRef self) { return Get<ContainerImpl>(self).Label; }
  internal static void LogFilterOperatorAnd_set_label(HandleRef self, string label) { Get<ContainerImpl>(self).Label = label ?? string.Empty; }
  internal static void LogFilterOperatorAnd_internal_clear(HandleRef self) { Get<ContainerImpl>(self).Subs.Clear(); }
  internal static uint LogFilterOperatorAnd_size(HandleRef self) { return (uint)Get<ContainerImpl>(self).Subs.Count; }

  internal static IntPtr LogFilterOperatorOr_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_LogFilterOperatorOr(HandleRef self) { Delete(self); }
  internal static IntPtr new_LogFilterOperatorOr() { return New(new LogFilterOperatorOrImpl()); }
  internal static void LogFilterOperatorOr_internal_set_sub_operations(HandleRef self, HandleRef list) { SetSubs(self, list); }
  internal static void LogFilterOperatorOr_internal_get_sub_operations(HandleRef self, HandleRef list) { GetSubs(self, list); }
  internal static string LogFilterOperatorOr_get_label(HandleRef self) { return Get<ContainerImpl>(self).Label; }
  internal static void LogFilterOperatorOr_set_label(HandleRef self, string label) { Get<ContainerImpl>(self).Label = label ?? string.Empty; }
  internal static void LogFilterOperatorOr_internal_clear(HandleRef self) { Get<ContainerImpl>(self).Subs.Clear(); }
  internal static uint LogFilterOperatorOr_size(HandleRef self) { return (uint)Get<ContainerImpl>(self).Subs.Count; }

  internal static IntPtr LogFilterOperatorNot_SWIGUpcast(IntPtr p) { return p; }
  internal static void delete_LogFilterOperatorNot(HandleRef self) { Delete(self); }
  internal static IntPtr new_LogFilterOperatorNot() { return New(new LogFilterOperatorNotImpl()); }
  internal static void LogFilterOperatorNot_internal_set_sub_operation(HandleRef self, HandleRef sub) {
    LogFilterOperatorNotImpl f = Get<LogFilterOperatorNotImpl>(self);
    f.Sub = Get<FilterImpl>(sub);
    if(f.Reader != null) f.Initialize(f.Reader);
  }
  internal static IntPtr LogFilterOperatorNot_internal_get_sub_operation(HandleRef self) { return NewPlainFilter(Get<LogFilterOperatorNotImpl>(self).Sub); }

  // ---- kind probes and XML ----
  internal static bool internal_filter_is_match_noop(HandleRef f) { return Is<LogFilterNoopImpl>(f); }
  internal static bool internal_filter_is_match_string(HandleRef f) { return Is<LogFilterOnStringImpl>(f); }
  internal static bool internal_filter_is_match_function_name(HandleRef f) { return Is<LogFilterOnFunctionNameImpl>(f); }
  internal static bool internal_filter_is_match_call_level(HandleRef f) { return Is<LogFilterOnCallLevelImpl>(f); }
  internal static bool internal_filter_is_match_thread_id(HandleRef f) { return Is<LogFilterOnThreadIdImpl>(f); }
  internal static bool internal_filter_is_match_trace_level(HandleRef f) { return Is<LogFilterOnTraceLevelImpl>(f); }
  internal static bool internal_filter_is_match_trust_level(HandleRef f) { return Is<LogFilterOnTrustLevelImpl>(f); }
  internal static bool internal_filter_is_match_topic_name(HandleRef f) { return Is<LogFilterOnTopicNameImpl>(f); }
  internal static bool internal_filter_is_match_topic_level(HandleRef f) { return Is<LogFilterOnTopicLevelImpl>(f); }
  internal static bool internal_filter_is_match_file_and_line(HandleRef f) { return Is<LogFilterOnFileAndLineImpl>(f); }
  internal static bool internal_filter_is_match_this_pointer(HandleRef f) { return Is<LogFilterOnThisPointerImpl>(f); }
  internal static bool internal_filter_is_match_user_msgtype(HandleRef f) { return Is<LogFilterOnUserMsgTypeImpl>(f); }
  internal static bool internal_filter_is_match_in_exception(HandleRef f) { return Is<LogFilterOnInExceptionImpl>(f); }
  internal static bool internal_filter_is_match_timestamp_range(HandleRef f) { return Is<LogFilterOnTimeRangeImpl>(f); }
  internal static bool internal_filter_is_match_string_context_attribute(HandleRef f) { return Is<LogFilterOnStringContextAttributeImpl>(f); }
  internal static bool internal_filter_is_match_value_context_attribute(HandleRef f) { return Is<LogFilterOnValueContextAttributeImpl>(f); }
  internal static bool internal_filter_is_match_bookmarks(HandleRef f) { return Is<LogFilterOnBookmarksImpl>(f); }
  internal static bool internal_filter_is_match_operator_AND(HandleRef f) { return Is<LogFilterOperatorAndImpl>(f); }
  internal static bool internal_filter_is_match_operator_OR(HandleRef f) { return Is<LogFilterOperatorOrImpl>(f); }
  internal static bool internal_filter_is_match_operator_NOT(HandleRef f) { return Is<LogFilterOperatorNotImpl>(f); }

  // Text that is not a filter gives a null filter, which create_from_xml returns as null.
  internal static IntPtr internal_get_filter_from_xml(string xml) {
    return Call(() => {
      XElement e;
      try {
        e = XElement.Parse(xml);
      }
      catch(System.Xml.XmlException) {
        return IntPtr.Zero;
      }
      return NewPlainFilter(FilterImpl.FromXml(e));
    });
  }

  internal static string internal_get_xml_from_filters(HandleRef filters) {
    return Call(() => {
      NamedLogFiltersImpl all = Get<NamedLogFiltersImpl>(filters);
      XElement root = new XElement("NamedLogFilters");
      all.Properties.Write(root);
      foreach(NamedLogFilterImpl n in all.Filters) {
        XElement e = new XElement("NamedLogFilter", new XAttribute("name", n.Name));
        n.Properties.Write(e);
        if(n.Filter != null) e.Add(n.Filter.ToXml());
        root.Add(e);
      }
      return root.ToString();
    });
  }

  internal static void internal_get_filters_from_xml(string xml, HandleRef filters) {
    Call(() => {
      NamedLogFiltersImpl all = Get<NamedLogFiltersImpl>(filters);
      XElement root = XElement.Parse(xml);
      all.Properties.Read(root);
      foreach(XElement e in root.Elements("NamedLogFilter")) {
        NamedLogFilterImpl n = new NamedLogFilterImpl { Name = (string)e.Attribute("name") ?? string.Empty };
        n.Properties.Read(e);
        n.Filter = e.Elements().Where(c => c.Name != "Property").Select(FilterImpl.FromXml).FirstOrDefault(f => f != null);
        all.Filters.Add(n);
      }
    });
  }

  // ---- named filters ----
  internal static IntPtr new_NamedLogFilter() { return New(new NamedLogFilterImpl()); }
  internal static void delete_NamedLogFilter(HandleRef self) { Delete(self); }
  internal static string NamedLogFilter_name(HandleRef self) { return Get<NamedLogFilterImpl>(self).Name; }
  internal static void NamedLogFilter_set_name(HandleRef self, string name) { Get<NamedLogFilterImpl>(self).Name = name ?? string.Empty; }
  internal static void NamedLogFilter_internal_get_filter(HandleRef self, HandleRef list) {
    List<ILogFilter> v = Items<ILogFilter>(list);
    v.Clear();
    FilterImpl f = Get<NamedLogFilterImpl>(self).Filter;
    if(f != null) v.Add(new ILogFilter(New(f), true));
  }
  internal static void NamedLogFilter_internal_set_filter(HandleRef self, HandleRef list) {
    Get<NamedLogFilterImpl>(self).Filter = Items<ILogFilter>(list).Select(FilterOf).FirstOrDefault(f => f != null);
  }
  internal static string NamedLogFilter_get_property(HandleRef self, string name) { return Get<NamedLogFilterImpl>(self).Properties.Get(name); }
  internal static void NamedLogFilter_set_property(HandleRef self, string name, string value) { Get<NamedLogFilterImpl>(self).Properties.Set(name, value); }
  internal static void NamedLogFilter_internal_clear(HandleRef self) {
    NamedLogFilterImpl n = Get<NamedLogFilterImpl>(self);
    n.Name = string.Empty;
    n.Filter = null;
    n.Properties.Clear();
  }

  internal static IntPtr new_NamedLogFilters() { return New(new NamedLogFiltersImpl()); }
  internal static void delete_NamedLogFilters(HandleRef self) { Delete(self); }
  internal static void NamedLogFilters_internal_get_filters(HandleRef self, HandleRef list) {
    List<NamedLogFilter> v = Items<NamedLogFilter>(list);
    v.Clear();
    v.AddRange(Get<NamedLogFiltersImpl>(self).Filters.Select(n => new NamedLogFilter(New(n), true)));
  }
  internal static void NamedLogFilters_internal_set_filters(HandleRef self, HandleRef list) {
    Get<NamedLogFiltersImpl>(self).Filters = Items<NamedLogFilter>(list).Select(n => Get<NamedLogFilterImpl>(NamedLogFilter.getCPtr(n))).Where(n => n != null).ToList();
  }
  internal static void NamedLogFilters_internal_clear(HandleRef self) {
    NamedLogFiltersImpl all = Get<NamedLogFiltersImpl>(self);
    all.Filters.Clear();
    all.Properties.Clear();
  }
  internal static string NamedLogFilters_get_property(HandleRef self, string name) { return Get<NamedLogFiltersImpl>(self).Properties.Get(name); }
  internal static void NamedLogFilters_set_property(HandleRef self, string name, string value) { Get<NamedLogFiltersImpl>(self).Properties.Set(name, value); }
  internal static int NamedLogFilters_get_property_count(HandleRef self) { return Get<NamedLogFiltersImpl>(self).Properties.Count; }
  internal static string NamedLogFilters_get_property_name_at(HandleRef self, int index) { return Get<NamedLogFiltersImpl>(self).Properties[index].Key; }
  internal static string NamedLogFilters_get_property_value_at(HandleRef self, int index) { return Get<NamedLogFiltersImpl>(self).Properties[index].Value; }

  // ---- ValueToColorMapper and Uuid ----
  internal static IntPtr new_ValueToColorMapper() { return New(new ValueToColorMapperImpl()); }
  internal static void delete_ValueToColorMapper(HandleRef self) { Delete(self); }
  internal static void ValueToColorMapper_reset_color_tables(HandleRef self) {
    ValueToColorMapperImpl m = Get<ValueToColorMapperImpl>(self);
    lock(m.Colors) m.Colors.Clear();
  }
  internal static uint ValueToColorMapper_get_line_color(HandleRef self, string value) { return Get<ValueToColorMapperImpl>(self).ColorFor(value); }

  // A new Uuid is a freshly generated one. Formats: Normal "xxxxxxxx-xxxx-...", Compact without
  // dashes, IDL in braces.
  internal static IntPtr new_Uuid() { return New(Guid.NewGuid()); }
  internal static void delete_Uuid(HandleRef self) { Delete(self); }
  internal static string Uuid_as_string__SWIG_0(HandleRef self, int format) {
    return ((Guid)GCHandle.FromIntPtr(self.Handle).Target).ToString(format == 1 ? "N" : format == 2 ? "B" : "D");
  }
  internal static string Uuid_as_string__SWIG_1(HandleRef self) { return Uuid_as_string__SWIG_0(self, 0); }
}
