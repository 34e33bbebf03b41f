/// <summary>
/// Wraps a native log filter and rebuilds filters read from XML as their matching managed subclass.
/// create_from_xml gets a plain filter from native code. The translation step then tests its native
/// kind, creates an empty wrapper of that kind and calls internal_swap_impl with the parsed filter.
/// For AND, OR and NOT filters, the children are also translated recursively and stored in managed
/// fields. Each instance deletes its native handle on Dispose only when it owns it. initialize
/// takes a reader, and does_match tests a message in a reader context.
/// </summary>
public class ILogFilter : global::System.IDisposable {
    private global::System.Runtime.InteropServices.HandleRef swigCPtr;
    /// <summary>
    /// True when this wrapper must delete the native object. Dispose clears it before deleting, so
    /// a second call skips the delete.
    /// </summary>
    protected bool swigCMemOwn;
    public static ILogFilter create_from_xml(string strXml) {
    // Null and empty XML both give null without calling native code.
    if(strXml == null || strXml == string.Empty) {
      return null;
    }
    // The result has the static type ILogFilter whatever its native kind. The translation gives
    // callers the concrete subclass.
    ILogFilter retVal = norsavio_interop.internal_get_filter_from_xml(strXml);
    return translate_log_filter_objects_to_proper_object_types(retVal);
  }

  /// <summary>
  /// Kinds are tested in a fixed order and the first match wins. Null input, and a filter matching
  /// no leaf kind and no operator, both yield null. Example: for an AND over a string filter and a
  /// NOT of a thread-id filter, the AND wrapper is built and given the parsed AND, and its two
  /// children are translated. Translating the second child translates its single child in turn.
  /// </summary>
  internal static ILogFilter translate_log_filter_objects_to_proper_object_types(ILogFilter ilf) {
    if(ilf == null) {
      return null;
    }

    ILogFilter retVal = null;

    if(norsavio_interop.internal_filter_is_match_string(ilf)) {
      retVal = new LogFilterOnString();
      // internal_swap_impl is called with ilf, and the typed wrapper, not ilf, is what gets
      // returned. The same two steps repeat for every leaf kind below.
      retVal.internal_swap_impl(ilf);
    }
    else if(norsavio_interop.internal_filter_is_match_noop(ilf)) {
      retVal = new LogFilterNoop();
      retVal.internal_swap_impl(ilf);
    }
    else if(norsavio_interop.internal_filter_is_match_function_name(ilf)) {
      retVal = new LogFilterOnFunctionName();
      retVal.internal_swap_impl(ilf);
    }
    else if(norsavio_interop.internal_filter_is_match_call_level(ilf)) {
      retVal = new LogFilterOnCallLevel();
      retVal.internal_swap_impl(ilf);
    }
    else if(norsavio_interop.internal_filter_is_match_thread_id(ilf)) {
      retVal = new LogFilterOnThreadId();
      retVal.internal_swap_impl(ilf);
    }
    else if(norsavio_interop.internal_filter_is_match_trace_level(ilf)) {
      retVal = new LogFilterOnTraceLevel();
      retVal.internal_swap_impl(ilf);
    }
    else if(norsavio_interop.internal_filter_is_match_trust_level(ilf)) {
      retVal = new LogFilterOnTrustLevel();
      retVal.internal_swap_impl(ilf);
    }
    else if(norsavio_interop.internal_filter_is_match_topic_name(ilf)) {
      retVal = new LogFilterOnTopicName();
      retVal.internal_swap_impl(ilf);
    }
    else if(norsavio_interop.internal_filter_is_match_topic_level(ilf)) {
      retVal = new LogFilterOnTopicLevel();
      retVal.internal_swap_impl(ilf);
    }
    else if(norsavio_interop.internal_filter_is_match_file_and_line(ilf)) {
      retVal = new LogFilterOnFileAndLine();
      retVal.internal_swap_impl(ilf);
    }
    else if(norsavio_interop.internal_filter_is_match_this_pointer(ilf)) {
      retVal = new LogFilterOnThisPointer();
      retVal.internal_swap_impl(ilf);
    }
    else if(norsavio_interop.internal_filter_is_match_user_msgtype(ilf)) {
      retVal = new LogFilterOnUserMsgType();
      retVal.internal_swap_impl(ilf);
    }
    else if(norsavio_interop.internal_filter_is_match_in_exception(ilf)) {
      retVal = new LogFilterOnInException();
      retVal.internal_swap_impl(ilf);
    }
    else if(norsavio_interop.internal_filter_is_match_bookmarks(ilf)) {
      retVal = new LogFilterOnBookmarks();
      retVal.internal_swap_impl(ilf);
    }
    else if(norsavio_interop.internal_filter_is_match_timestamp_range(ilf)) {
      retVal = new LogFilterOnTimeRange();
      retVal.internal_swap_impl(ilf);
    }
    else if(norsavio_interop.internal_filter_is_match_string_context_attribute(ilf)) {
      retVal = new LogFilterOnStringContextAttribute();
      retVal.internal_swap_impl(ilf);
    }
    else if(norsavio_interop.internal_filter_is_match_value_context_attribute(ilf)) {
      retVal = new LogFilterOnValueContextAttribute();
      retVal.internal_swap_impl(ilf);
    }
    else {
      // Operators are tested only after every leaf kind has failed to match.
      if(norsavio_interop.internal_filter_is_match_operator_AND(ilf)) {
        LogFilterOperatorAnd and = new LogFilterOperatorAnd();
        and.internal_swap_impl(ilf);
        ILogFilterListPtr_t andChildren = new ILogFilterListPtr_t();
        // Sub-operations are read through the typed wrapper after the swap. Each child is
        // translated and then added to m_filters, even when translation returns null.
        and.internal_get_sub_operations(andChildren);
        if(andChildren.Count > 0) {
          foreach(ILogFilter child in andChildren) {
            ILogFilter translated_child = translate_log_filter_objects_to_proper_object_types(child);
            and.m_filters.Add(translated_child);
          }
        }
        retVal = and;
      }
      else if(norsavio_interop.internal_filter_is_match_operator_OR(ilf)) {
        LogFilterOperatorOr or = new LogFilterOperatorOr();
        or.internal_swap_impl(ilf);
        ILogFilterListPtr_t orChildren = new ILogFilterListPtr_t();
        or.internal_get_sub_operations(orChildren);
        if(orChildren.Count > 0) {
          foreach(ILogFilter child in orChildren) {
            ILogFilter translated_child = translate_log_filter_objects_to_proper_object_types(child);
            or.m_filters.Add(translated_child);
          }
        }
        retVal = or;
      }
      else if(norsavio_interop.internal_filter_is_match_operator_NOT(ilf)) {
        LogFilterOperatorNot not = new LogFilterOperatorNot();
        not.internal_swap_impl(ilf);
        // A NOT has a single child. When native code returns none, m_filter is left as the new
        // wrapper set it.
        ILogFilter child = not.internal_get_sub_operation();
        if(child != null) {
          ILogFilter translated_child = translate_log_filter_objects_to_proper_object_types(child);
          not.m_filter = translated_child;
        }
        retVal = not;
      }
    }

    return retVal;
  }

  /// <summary>
  /// The ownership flag comes from the caller: true means Dispose deletes the native object.
  /// </summary>
  internal ILogFilter(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new global::System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  internal static global::System.Runtime.InteropServices.HandleRef getCPtr(ILogFilter obj) {
  // A null filter becomes a zero handle for native code.
  return (obj == null) ? new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }

  ~ILogFilter() {
    Dispose();
  }

  /// <summary>
  /// Virtual so that subclasses can release their own handles first. This base version calls no
  /// further Dispose.
  /// </summary>
  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != global::System.IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_ILogFilter(swigCPtr);
        }
        swigCPtr = new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero);
      }
      global::System.GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// Creates a native filter owned by this wrapper.
  /// </summary>
  public ILogFilter() : this(norsavio_interopPINVOKE.new_ILogFilter(), true) {
    // Every native call is followed by this check, which rethrows any error native code recorded
    // during the call as a managed exception.
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }
  public string to_xml() {
    string ret = norsavio_interopPINVOKE.ILogFilter_to_xml(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Only the handles of this and rhs are passed, and a null rhs sends a zero handle.
  /// </summary>
  internal void internal_swap_impl(ILogFilter rhs) {
    norsavio_interopPINVOKE.ILogFilter_internal_swap_impl(swigCPtr, ILogFilter.getCPtr(rhs));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public bool is_enabled() {
    bool ret = norsavio_interopPINVOKE.ILogFilter_is_enabled(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The enabled property has no backing field, so every get and set goes to native code.
  /// </summary>
  public bool enabled { get { return is_enabled(); } set {
    norsavio_interopPINVOKE.ILogFilter_set_enabled(swigCPtr, value);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  } }

  public void initialize(ILogReader logReader) {
    norsavio_interopPINVOKE.ILogFilter_initialize(swigCPtr, ILogReader.getCPtr(logReader));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Both arguments are sent as native handles, and the bool comes straight from native code.
  /// </summary>
  public bool does_match(LogReaderContext readerContext, LogMessage msg) {
    bool ret = norsavio_interopPINVOKE.ILogFilter_does_match(swigCPtr, LogReaderContext.getCPtr(readerContext), LogMessage.getCPtr(msg));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}
