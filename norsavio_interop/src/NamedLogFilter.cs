/*
 * Wraps a native named filter that holds a name, string properties, and at most one root filter.
 * The root filter goes to the native side as a one-element list, or as an empty list for null,
 * while m_filter keeps the managed object that the filter getter returns. NamedLogFilters reads
 * that native list back after parsing XML and replaces m_filter with the result.
 */
using System;
using System.Runtime.InteropServices;

public class NamedLogFilter : IDisposable {
  /// <summary>
  /// Managed root filter returned by the getter; the native side holds its own list and is not
  /// queried for reads.
  /// </summary>
  internal ILogFilter m_filter;
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public NamedLogFilter(string name, ILogFilter filter)
    : this() {
    ILogFilterListPtr_t subOperationsList = new ILogFilterListPtr_t();
    if(filter != null) {
      subOperationsList.Add(filter);
      m_filter = filter;
    }
    internal_set_filter(subOperationsList);
    set_name(name);
  }

  public ILogFilter filter { get {
    return m_filter;
  } set {
    ILogFilterListPtr_t subOperationsList = new ILogFilterListPtr_t();
    if(value != null) {
      subOperationsList.Add(value);
    }
    // The native set happens before m_filter is stored, so a throwing native call leaves the old
    // managed filter in place.
    internal_set_filter(subOperationsList);
    m_filter = value;
  } }

  public void clear() {
    // Unlike the filter setter, this clears the managed field before the native call.
    m_filter = null;
    internal_clear();
  }

  /// <summary>
  /// Used by the public constructor and by native code that hands back existing objects; cMemoryOwn
  /// decides whether Dispose deletes the native object.
  /// </summary>
  internal NamedLogFilter(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(NamedLogFilter obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~NamedLogFilter() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_NamedLogFilter(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public NamedLogFilter()
    : this(norsavio_interopPINVOKE.new_NamedLogFilter(), true) {
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public string name() {
    string ret = norsavio_interopPINVOKE.NamedLogFilter_name(swigCPtr);
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void set_name(string name) {
    norsavio_interopPINVOKE.NamedLogFilter_set_name(swigCPtr, name);
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Fills a native list with the root filter held natively; after XML parsing, this is the only
  /// way its filter is reached.
  /// </summary>
  internal void internal_get_filter(ILogFilterListPtr_t filter) {
    norsavio_interopPINVOKE.NamedLogFilter_internal_get_filter(swigCPtr, ILogFilterListPtr_t.getCPtr(filter));
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  internal void internal_set_filter(ILogFilterListPtr_t filter) {
    norsavio_interopPINVOKE.NamedLogFilter_internal_set_filter(swigCPtr, ILogFilterListPtr_t.getCPtr(filter));
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Properties are name/value strings kept only in the native object.
  /// </summary>
  public string get_property(string name) {
    string ret = norsavio_interopPINVOKE.NamedLogFilter_get_property(swigCPtr, name);
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void set_property(string name, string value) {
    norsavio_interopPINVOKE.NamedLogFilter_set_property(swigCPtr, name, value);
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  internal void internal_clear() {
    norsavio_interopPINVOKE.NamedLogFilter_internal_clear(swigCPtr);
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }
}
