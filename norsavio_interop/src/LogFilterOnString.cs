/*
 * Wraps a native text-search log filter. It is built from one search string, a StringVector_t or a
 * StringFilterSpecVector_t, with optional mode and format bit flags. Both enums are cast to int
 * for the native calls and cast back when read, and the format_flags and strings properties read
 * and write the native object on every access. Each native call is followed by a check that throws
 * any exception the native side left pending. Dispose deletes the native object once, and only
 * when this wrapper owns it.
 */
using System;
using System.Runtime.InteropServices;

public class LogFilterOnString : ILogFilter {
  private HandleRef swigCPtr;

  /// <summary>
  /// The base gets the upcast pointer, and swigCPtr keeps the derived one used by every call in
  /// this class.
  /// </summary>
  internal LogFilterOnString(IntPtr cPtr, bool cMemoryOwn) : base(norsavio_interopPINVOKE.LogFilterOnString_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LogFilterOnString obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~LogFilterOnString() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      // Ownership is cleared before the delete and the handle zeroed after it, so the finalizer or
      // a second Dispose never deletes the object again.
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_LogFilterOnString(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  /// <summary>
  /// Members are bits combined with |, and many aliases share a value, so Enum.GetName or ToString
  /// may return any alias for 0x400. Without a Flags attribute, a combination such as 0x400 | 0x800
  /// = 0xC00 matches no member and prints as 3072.
  /// </summary>
  public enum EMatchFormatFlag {
    eMatchFormatFlag_Default = 0x00,
    eMatchFormatFlag_IncludeFuncName = 0x400,
    eMatchFormatFlag_IgnoreInvalidSeq = 0x800,
    // The viewer's names for the same bits. In the context attribute report's find dialog the
    // invalid-sequence box is "whole word".
    // AlwaysIncludeParentNamespace is a bit of its own, which the native filter ignores.
    ETextOptions_None = 0x00, eMatchFormatNever = 0x00, eMatchFormatNone_SearchDefaults = 0x00,
    ETextOptions_IncludeFunctionNames = 0x400, MatchFunctionName = 0x400, SEARCH_VS_FUNCTION_NAME_TAG = 0x400,
    USE_FUNCTION_NAME = 0x400, eMatchFormatShowFuncName = 0x400,
    IgnoreInvalidSeq = 0x800, IGNORE_INVALID_SEQ = 0x800, IGNORE_INVALID_SEQUENCES = 0x800,
    HARDCODED__IGNORE_SEQUENCE_ERRORS = 0x800, eMatchFormatIgnoreSeq = 0x800, eMatchFormatWholeWord = 0x800,
    ETextOptions_AlwaysIncludeParentNamespace = 0x1000
  }

  /// <summary>
  /// Combine bits with |: UseRegEx | CaseInsensitive gives 0x03, which reaches the native side as
  /// 3. Because no member equals 3, ToString prints the number rather than a name.
  /// </summary>
  public enum EMatchModeFlag {
    eMatchModeFlag_Default = 0x00,
    eMatchModeFlag_UseRegexp = 0x01,
    eMatchModeFlag_CaseInsensitive = 0x02,
    // The viewer's names for the same bits. SameThread is the viewer's own bit, which the native
    // filter ignores; the context attribute report and the quick filter disable its box in the find
    // dialog.
    eMatchModeNone_SearchDefaults = 0x00,
    UseRegEx = 0x01, EREGEXP = 0x01, PATTERN_IS_REGEX_TAG = 0x01, eMatchModeRegExp = 0x01, eMatchModeRegex = 0x01,
    EMatchMode_FormattedOutputRegex = 0x01,
    CaseInsensitive = 0x02, IgnoreCase = 0x02, ICASE = 0x02, IGNORE_TAG_CASE = 0x02, eMatchModeIgnoreCase = 0x02,
    SameThread = 0x04, HARDCODED__RESTRICT_TO_THREAD = 0x04
  }

  public LogFilterOnString() : this(norsavio_interopPINVOKE.new_LogFilterOnString__SWIG_0(), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Both flag values are cast to int as they are, so any extra bits, such as 0x04 or 0x1000, pass
  /// through unchanged to the native filter.
  /// </summary>
  public LogFilterOnString(string searchString, LogFilterOnString.EMatchModeFlag modeFlags, LogFilterOnString.EMatchFormatFlag formatFlags) : this(norsavio_interopPINVOKE.new_LogFilterOnString__SWIG_1(searchString, (int)modeFlags, (int)formatFlags), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public LogFilterOnString(string searchString, LogFilterOnString.EMatchModeFlag modeFlags) : this(norsavio_interopPINVOKE.new_LogFilterOnString__SWIG_2(searchString, (int)modeFlags), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public LogFilterOnString(string searchString) : this(norsavio_interopPINVOKE.new_LogFilterOnString__SWIG_3(searchString), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The vector overloads take format flags but no mode flags argument.
  /// </summary>
  public LogFilterOnString(StringVector_t searchStrings, LogFilterOnString.EMatchFormatFlag formatFlags) : this(norsavio_interopPINVOKE.new_LogFilterOnString__SWIG_4(StringVector_t.getCPtr(searchStrings), (int)formatFlags), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public LogFilterOnString(StringVector_t searchStrings) : this(norsavio_interopPINVOKE.new_LogFilterOnString__SWIG_5(StringVector_t.getCPtr(searchStrings)), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public LogFilterOnString(StringFilterSpecVector_t searchStrings, LogFilterOnString.EMatchFormatFlag formatFlags) : this(norsavio_interopPINVOKE.new_LogFilterOnString__SWIG_6(StringFilterSpecVector_t.getCPtr(searchStrings), (int)formatFlags), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public LogFilterOnString(StringFilterSpecVector_t searchStrings) : this(norsavio_interopPINVOKE.new_LogFilterOnString__SWIG_7(StringFilterSpecVector_t.getCPtr(searchStrings)), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The native int is cast straight back to the enum, so bits that no member names survive a round
  /// trip.
  /// </summary>
  public LogFilterOnString.EMatchFormatFlag format_flags { get {
    LogFilterOnString.EMatchFormatFlag ret = (LogFilterOnString.EMatchFormatFlag)norsavio_interopPINVOKE.LogFilterOnString_get_format_flags(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  } set {
    norsavio_interopPINVOKE.LogFilterOnString_set_format_flags(swigCPtr, (int)value);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  } }

  public void get_strings(StringFilterSpecVector_t strings) {
    norsavio_interopPINVOKE.LogFilterOnString_get_strings(swigCPtr, StringFilterSpecVector_t.getCPtr(strings));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Each read allocates a new StringFilterSpecVector_t and fills it through get_strings, so every
  /// access costs a native call and returns a separate object.
  /// </summary>
  public StringFilterSpecVector_t strings { get { StringFilterSpecVector_t ret = new StringFilterSpecVector_t(); get_strings(ret); return ret; } set {
    norsavio_interopPINVOKE.LogFilterOnString_set_strings(swigCPtr, StringFilterSpecVector_t.getCPtr(value));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  } }

  public void clear() {
    norsavio_interopPINVOKE.LogFilterOnString_clear(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public uint size() {
    uint ret = norsavio_interopPINVOKE.LogFilterOnString_size(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}
