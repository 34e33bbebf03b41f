/*
 * Wraps a native OR filter that holds a list of sub-filters. Each constructor and the
 * sub_operations setter copy the input, in order, into both m_filters and a native
 * ILogFilterListPtr_t, then send that native list to internal_set_sub_operations. Reads of the
 * sub-filters come from m_filters, so they return the managed instances supplied, while label and
 * size are taken from the native object. clear empties both the managed and the native list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class LogFilterOperatorOr : ILogFilter, ILogFilterContainer {
  private HandleRef swigCPtr;
  /// <summary>
  /// Managed mirror of the native sub-filter list; get_sub_operations and sub_operations read only
  /// this, so it must be updated alongside each native set or clear.
  /// </summary>
  internal IList<ILogFilter> m_filters = new List<ILogFilter>();

  public LogFilterOperatorOr(IList<ILogFilter> subOperations)
    : this() {
    ILogFilterListPtr_t subOperationsList = new ILogFilterListPtr_t();
    foreach(ILogFilter filter in subOperations) {
      m_filters.Add(filter);
      subOperationsList.Add(filter);
    }
    // An empty input sends an empty native list; a null input list throws at the foreach, before
    // the native side is touched.
    internal_set_sub_operations(subOperationsList);
  }

  public LogFilterOperatorOr(ILogFilter[] subfilters)
    : this() {
    ILogFilterListPtr_t subOperationsList = new ILogFilterListPtr_t();
    foreach(ILogFilter filter in subfilters) {
      m_filters.Add(filter);
      subOperationsList.Add(filter);
    }
    internal_set_sub_operations(subOperationsList);
  }

  public LogFilterOperatorOr(ILogFilter subfilter)
    : this() {
    ILogFilterListPtr_t subOperationsList = new ILogFilterListPtr_t();
    subOperationsList.Add(subfilter);
    m_filters.Add(subfilter);
    internal_set_sub_operations(subOperationsList);
  }

  public LogFilterOperatorOr(ILogFilter subfilter1, ILogFilter subfilter2)
    : this() {
    ILogFilterListPtr_t subOperationsList = new ILogFilterListPtr_t();
    subOperationsList.Add(subfilter1);
    subOperationsList.Add(subfilter2);

    m_filters.Add(subfilter1);
    m_filters.Add(subfilter2);

    internal_set_sub_operations(subOperationsList);
  }

  /// <summary>
  /// Replaces the caller's list contents; for example, a list that held one entry, given an OR of
  /// two sub-filters, ends with those two.
  /// </summary>
  public void get_sub_operations(IList<ILogFilter> subOperations) {
    subOperations.Clear();
    foreach(ILogFilter op in m_filters) {
      subOperations.Add(op);
    }
  }

  /// <summary>
  /// Each get returns a new list, so changes to it are not seen by the filter; the setter clears
  /// m_filters and then rebuilds both lists from value.
  /// </summary>
  public IList<ILogFilter> sub_operations { get { IList<ILogFilter> ret = new List<ILogFilter>(); get_sub_operations(ret); return ret; } set {
    m_filters.Clear();
    ILogFilterListPtr_t subOperationsList = new ILogFilterListPtr_t();
    foreach(ILogFilter filter in value) {
      m_filters.Add(filter);
      subOperationsList.Add(filter);
    }
    internal_set_sub_operations(subOperationsList);
  } }

  public void clear() {
    // The managed list is cleared before the native one, so both report no sub-filters afterwards.
    m_filters.Clear();
    internal_clear();
  }

  internal LogFilterOperatorOr(IntPtr cPtr, bool cMemoryOwn)
    : base(norsavio_interopPINVOKE.LogFilterOperatorOr_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LogFilterOperatorOr obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~LogFilterOperatorOr() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_LogFilterOperatorOr(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  public LogFilterOperatorOr()
    : this(norsavio_interopPINVOKE.new_LogFilterOperatorOr(), true) {
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  internal void internal_set_sub_operations(ILogFilterListPtr_t subOperations) {
    norsavio_interopPINVOKE.LogFilterOperatorOr_internal_set_sub_operations(swigCPtr, ILogFilterListPtr_t.getCPtr(subOperations));
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Copies the native sub-filter list into a caller-supplied native list; the public readers use
  /// m_filters rather than this.
  /// </summary>
  internal void internal_get_sub_operations(ILogFilterListPtr_t subOperations) {
    norsavio_interopPINVOKE.LogFilterOperatorOr_internal_get_sub_operations(swigCPtr, ILogFilterListPtr_t.getCPtr(subOperations));
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The label is stored only in the native object and is read and written through it on every
  /// access.
  /// </summary>
  public string label { get {
    string ret = norsavio_interopPINVOKE.LogFilterOperatorOr_get_label(swigCPtr);
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  } set {
    norsavio_interopPINVOKE.LogFilterOperatorOr_set_label(swigCPtr, value);
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  } }

  internal void internal_clear() {
    norsavio_interopPINVOKE.LogFilterOperatorOr_internal_clear(swigCPtr);
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Returns the native list length, which equals the m_filters count while the two are changed
  /// together.
  /// </summary>
  public uint size() {
    uint ret = norsavio_interopPINVOKE.LogFilterOperatorOr_size(swigCPtr);
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }
}
