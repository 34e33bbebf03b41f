/*
 * Wraps a native filter keyed on call levels. It can start empty, from one level or from a
 * UInt32Vector_t, and its levels are later read, replaced, counted or cleared on the native
 * object. Each method passes swigCPtr to the native call, then throws any exception the native
 * side left pending. Dispose deletes the native object only when this wrapper owns it.
 */
using System;
using System.Runtime.InteropServices;

public class LogFilterOnCallLevel : ILogFilter {
  private HandleRef swigCPtr;

  /// <summary>
  /// The base gets the upcast pointer and swigCPtr keeps the derived one. HandleRef keeps this
  /// wrapper from being collected while a native call that uses it is still running.
  /// </summary>
  internal LogFilterOnCallLevel(IntPtr cPtr, bool cMemoryOwn) : base(norsavio_interopPINVOKE.LogFilterOnCallLevel_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LogFilterOnCallLevel obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~LogFilterOnCallLevel() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        // The ownership flag is cleared before the delete and the handle is zeroed after it, so a
        // repeated Dispose or the later finalizer cannot delete the same native object twice.
        if(swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_LogFilterOnCallLevel(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  public LogFilterOnCallLevel() : this(norsavio_interopPINVOKE.new_LogFilterOnCallLevel__SWIG_0(), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public LogFilterOnCallLevel(uint callLevel) : this(norsavio_interopPINVOKE.new_LogFilterOnCallLevel__SWIG_1(callLevel), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public LogFilterOnCallLevel(UInt32Vector_t callLevels) : this(norsavio_interopPINVOKE.new_LogFilterOnCallLevel__SWIG_2(UInt32Vector_t.getCPtr(callLevels)), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The levels come back through a vector the caller passes in rather than through a return value,
  /// so the caller must create that vector first.
  /// </summary>
  public void get_call_levels(UInt32Vector_t callLevels) {
    norsavio_interopPINVOKE.LogFilterOnCallLevel_get_call_levels(swigCPtr, UInt32Vector_t.getCPtr(callLevels));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public void set_call_levels(UInt32Vector_t callLevels) {
    norsavio_interopPINVOKE.LogFilterOnCallLevel_set_call_levels(swigCPtr, UInt32Vector_t.getCPtr(callLevels));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public void clear() {
    norsavio_interopPINVOKE.LogFilterOnCallLevel_clear(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The count is read from the native object on every call, and nothing is cached on the managed
  /// side.
  /// </summary>
  public uint size() {
    uint ret = norsavio_interopPINVOKE.LogFilterOnCallLevel_size(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}
