/*
 * Wraps a native filter that accepts every message, as a subclass of ILogFilter whose base holds
 * the upcast pointer. Dispose deletes the derived object when this wrapper owns it, then runs
 * base.Dispose.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Filter that matches every message. ILogFilter.create_from_xml returns one for the no-op kind.
/// </summary>
public class LogFilterNoop : ILogFilter {
  private HandleRef swigCPtr;

  internal LogFilterNoop(IntPtr cPtr, bool cMemoryOwn) : base(norsavio_interopPINVOKE.LogFilterNoop_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LogFilterNoop obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~LogFilterNoop() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_LogFilterNoop(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  /// <summary>
  /// The new filter is owned by this wrapper, so disposing it frees the native object.
  /// </summary>
  public LogFilterNoop() : this(norsavio_interopPINVOKE.new_LogFilterNoop(), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

}
