/*
 * Wraps a native NOT filter with a single sub-filter. The constructor and the sub_operation setter
 * store the managed filter in m_filter and pass its native pointer to the native object, and the
 * getter returns the stored instance.
 */
using System;
using System.Runtime.InteropServices;

public class LogFilterOperatorNot : ILogFilter {
  /// <summary>
  /// Holds the managed sub-filter so the getter returns the caller's own object and its concrete
  /// type.
  /// </summary>
  internal ILogFilter m_filter;
  private HandleRef swigCPtr;

  public LogFilterOperatorNot(ILogFilter subfilter)
    : this() {
    m_filter = subfilter;
    internal_set_sub_operation(subfilter);
  }

  public ILogFilter sub_operation { get {
    return m_filter;
  } set {
    m_filter = value;
    // m_filter is assigned before the native call, so it already holds the new value if that call
    // throws.
    internal_set_sub_operation(value);
  } }

  internal LogFilterOperatorNot(IntPtr cPtr, bool cMemoryOwn)
    : base(norsavio_interopPINVOKE.LogFilterOperatorNot_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LogFilterOperatorNot obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~LogFilterOperatorNot() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_LogFilterOperatorNot(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  public LogFilterOperatorNot()
    : this(norsavio_interopPINVOKE.new_LogFilterOperatorNot(), true) {
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  internal void internal_set_sub_operation(ILogFilter subOperation) {
    norsavio_interopPINVOKE.LogFilterOperatorNot_internal_set_sub_operation(swigCPtr, ILogFilter.getCPtr(subOperation));
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Wraps the native pointer in a new base-typed ILogFilter marked as owning, so it is not the
  /// instance held in m_filter.
  /// </summary>
  internal ILogFilter internal_get_sub_operation() {
    ILogFilter ret = new ILogFilter(norsavio_interopPINVOKE.LogFilterOperatorNot_internal_get_sub_operation(swigCPtr), true);
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }
}
