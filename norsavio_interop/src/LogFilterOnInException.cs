/*
 * Wraps a native exception-related log filter that takes no settings: it can only be created and
 * then released through Dispose or the finalizer.
 */
using System;
using System.Runtime.InteropServices;

public class LogFilterOnInException : ILogFilter {
  private HandleRef swigCPtr;

  internal LogFilterOnInException(IntPtr cPtr, bool cMemoryOwn) : base(norsavio_interopPINVOKE.LogFilterOnInException_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LogFilterOnInException obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~LogFilterOnInException() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_LogFilterOnInException(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  /// <summary>
  /// The wrapper owns the object it creates, so Dispose or the finalizer deletes it, even when the
  /// pending exception is thrown after construction.
  /// </summary>
  public LogFilterOnInException() : this(norsavio_interopPINVOKE.new_LogFilterOnInException(), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

}
