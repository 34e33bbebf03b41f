/// <summary>
/// Static entry points into the native library. Each method calls through norsavio_interopPINVOKE
/// and then checks SWIGPendingException. A native error is only recorded during the call and can be
/// thrown only once control is back in managed code. Without the check, the recorded error would go
/// unthrown after that call.
/// </summary>
public class norsavio_interop {
  /// <summary>
  /// Both strings go to native code with no managed check, so a null formatStr or data is passed on
  /// as a null pointer, and the expanded text comes back as a new managed string.
  /// </summary>
  public static string expand_format_message(string formatStr, string data) {
    string ret = norsavio_interopPINVOKE.expand_format_message(formatStr, data);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Although this is a property, each get makes a fresh native call and nothing is cached, so two
  /// reads mean two round trips. There is no setter.
  /// </summary>
  public static string trace_path {
    get {
      string ret = norsavio_interopPINVOKE.get_trace_path();
      if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }
  }

  /// <summary>
  /// Offered as a method rather than a property like trace_path. It returns whatever string the
  /// native call yields, read anew on every call.
  /// </summary>
  public static string get_trace_preferences_path() {
    string ret = norsavio_interopPINVOKE.get_trace_preferences_path();
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Same get-only pattern as trace_path: the value is fetched from native code on every access and
  /// never stored here.
  /// </summary>
  public static string trace_preferences_default_filters_file {
    get {
      string ret = norsavio_interopPINVOKE.get_trace_preferences_default_filters_file();
      if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }
  }

  /// <summary>
  /// The 64-bit value passes through unchanged in both directions. The managed side does no range
  /// or overflow check, so every edge case is decided by the native conversion.
  /// </summary>
  public static ulong as_filetime_from_nsec(ulong val) {
    ulong ret = norsavio_interopPINVOKE.as_filetime_from_nsec(val);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Paired by name with as_filetime_from_nsec. Nothing here adjusts the value, so any difference
  /// after a round trip through both comes from native code.
  /// </summary>
  public static ulong as_nsec_from_filetime(ulong val) {
    ulong ret = norsavio_interopPINVOKE.as_nsec_from_filetime(val);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// fileid reaches native code untouched, with no trimming or validation, and the path mapping is
  /// decided entirely there.
  /// </summary>
  public static string depot_path_from_file_id(string fileid) {
    string ret = norsavio_interopPINVOKE.depot_path_from_file_id(fileid);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Takes no arguments and returns nothing, so the pending check after the call is the only way a
  /// native failure becomes visible to the caller.
  /// </summary>
  public static void persist_topics() {
    norsavio_interopPINVOKE.persist_topics();
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The cipher name is passed exactly as given, with no trimming or case change on the managed
  /// side, and the native bool is returned as is.
  /// </summary>
  public static bool is_asymmetric_cipher_suite(string cipherName) {
    bool ret = norsavio_interopPINVOKE.is_asymmetric_cipher_suite(cipherName);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The wrapper is built with the owning flag set, the same flag that in Uuid and
  /// ValueToColorMapper makes Dispose delete the native object. It is built before the pending
  /// check runs, so if that check throws, the new wrapper is dropped without being returned.
  /// </summary>
  internal static ILogFilter internal_get_filter_from_xml(string xml) {
    ILogFilter ret = new ILogFilter(norsavio_interopPINVOKE.internal_get_filter_from_xml(xml), true);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The caller keeps ownership of filter, since only its handle from ILogFilter.getCPtr crosses
  /// over. The native bool comes back unchanged, and every predicate down to the operators repeats
  /// this shape.
  /// </summary>
  internal static bool internal_filter_is_match_noop(ILogFilter filter) {
    bool ret = norsavio_interopPINVOKE.internal_filter_is_match_noop(ILogFilter.getCPtr(filter));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  internal static bool internal_filter_is_match_string(ILogFilter filter) {
    bool ret = norsavio_interopPINVOKE.internal_filter_is_match_string(ILogFilter.getCPtr(filter));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  internal static bool internal_filter_is_match_function_name(ILogFilter filter) {
    bool ret = norsavio_interopPINVOKE.internal_filter_is_match_function_name(ILogFilter.getCPtr(filter));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  internal static bool internal_filter_is_match_call_level(ILogFilter filter) {
    bool ret = norsavio_interopPINVOKE.internal_filter_is_match_call_level(ILogFilter.getCPtr(filter));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  internal static bool internal_filter_is_match_thread_id(ILogFilter filter) {
    bool ret = norsavio_interopPINVOKE.internal_filter_is_match_thread_id(ILogFilter.getCPtr(filter));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  internal static bool internal_filter_is_match_trace_level(ILogFilter filter) {
    bool ret = norsavio_interopPINVOKE.internal_filter_is_match_trace_level(ILogFilter.getCPtr(filter));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  internal static bool internal_filter_is_match_trust_level(ILogFilter filter) {
    bool ret = norsavio_interopPINVOKE.internal_filter_is_match_trust_level(ILogFilter.getCPtr(filter));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  internal static bool internal_filter_is_match_topic_name(ILogFilter filter) {
    bool ret = norsavio_interopPINVOKE.internal_filter_is_match_topic_name(ILogFilter.getCPtr(filter));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  internal static bool internal_filter_is_match_topic_level(ILogFilter filter) {
    bool ret = norsavio_interopPINVOKE.internal_filter_is_match_topic_level(ILogFilter.getCPtr(filter));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// As with the other predicates, nothing about the filter is inspected on the managed side; the
  /// answer depends only on what the native call reports for this handle.
  /// </summary>
  internal static bool internal_filter_is_match_file_and_line(ILogFilter filter) {
    bool ret = norsavio_interopPINVOKE.internal_filter_is_match_file_and_line(ILogFilter.getCPtr(filter));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  internal static bool internal_filter_is_match_this_pointer(ILogFilter filter) {
    bool ret = norsavio_interopPINVOKE.internal_filter_is_match_this_pointer(ILogFilter.getCPtr(filter));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  internal static bool internal_filter_is_match_user_msgtype(ILogFilter filter) {
    bool ret = norsavio_interopPINVOKE.internal_filter_is_match_user_msgtype(ILogFilter.getCPtr(filter));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  internal static bool internal_filter_is_match_in_exception(ILogFilter filter) {
    bool ret = norsavio_interopPINVOKE.internal_filter_is_match_in_exception(ILogFilter.getCPtr(filter));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  internal static bool internal_filter_is_match_timestamp_range(ILogFilter filter) {
    bool ret = norsavio_interopPINVOKE.internal_filter_is_match_timestamp_range(ILogFilter.getCPtr(filter));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  internal static bool internal_filter_is_match_string_context_attribute(ILogFilter filter) {
    bool ret = norsavio_interopPINVOKE.internal_filter_is_match_string_context_attribute(ILogFilter.getCPtr(filter));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  internal static bool internal_filter_is_match_value_context_attribute(ILogFilter filter) {
    bool ret = norsavio_interopPINVOKE.internal_filter_is_match_value_context_attribute(ILogFilter.getCPtr(filter));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  internal static bool internal_filter_is_match_bookmarks(ILogFilter filter) {
    bool ret = norsavio_interopPINVOKE.internal_filter_is_match_bookmarks(ILogFilter.getCPtr(filter));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The three operator predicates follow the same handle-then-check sequence as the field
  /// predicates above and take the same single filter argument.
  /// </summary>
  internal static bool internal_filter_is_match_operator_AND(ILogFilter filter) {
    bool ret = norsavio_interopPINVOKE.internal_filter_is_match_operator_AND(ILogFilter.getCPtr(filter));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  internal static bool internal_filter_is_match_operator_OR(ILogFilter filter) {
    bool ret = norsavio_interopPINVOKE.internal_filter_is_match_operator_OR(ILogFilter.getCPtr(filter));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  internal static bool internal_filter_is_match_operator_NOT(ILogFilter filter) {
    bool ret = norsavio_interopPINVOKE.internal_filter_is_match_operator_NOT(ILogFilter.getCPtr(filter));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Only the handle of filters is passed, and the XML text comes back as a new managed string. The
  /// filters object stays with the caller.
  /// </summary>
  internal static string internal_get_xml_from_filters(NamedLogFilters filters) {
    string ret = norsavio_interopPINVOKE.internal_get_xml_from_filters(NamedLogFilters.getCPtr(filters));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Results land in the caller's filters object rather than in a return value, so the caller
  /// supplies the object to fill before calling, and reads it afterwards.
  /// </summary>
  internal static void internal_get_filters_from_xml(string xml, NamedLogFilters filters) {
    norsavio_interopPINVOKE.internal_get_filters_from_xml(xml, NamedLogFilters.getCPtr(filters));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Read once from native code when the class is first initialized, then kept for as long as the
  /// class stays loaded, unlike the properties above, which query on every access.
  /// </summary>
  public readonly static string NORTAREN_THIS_FILE_ID = norsavio_interopPINVOKE.NORTAREN_THIS_FILE_ID_get();
}
