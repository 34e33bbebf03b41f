/*
 * Wraps a native bookmark log filter, so managed code can create it, empty it with clear, and free
 * its native memory through Dispose or the finalizer.
 */
using System;
using System.Runtime.InteropServices;

public class LogFilterOnBookmarks : ILogFilter {
  private HandleRef swigCPtr;

  /// <summary>
  /// The base class receives the pointer converted to its ILogFilter view, while swigCPtr keeps the
  /// original pointer for this class's own native calls.
  /// </summary>
  internal LogFilterOnBookmarks(IntPtr cPtr, bool cMemoryOwn) : base(norsavio_interopPINVOKE.LogFilterOnBookmarks_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LogFilterOnBookmarks obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~LogFilterOnBookmarks() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      // A zero handle means the wrapper is already disposed, so a later call from the finalizer
      // skips the delete.
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_LogFilterOnBookmarks(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  public LogFilterOnBookmarks() : this(norsavio_interopPINVOKE.new_LogFilterOnBookmarks(), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public void clear() {
    norsavio_interopPINVOKE.LogFilterOnBookmarks_clear(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

}
