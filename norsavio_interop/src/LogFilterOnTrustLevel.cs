/*
 * Wraps a native log filter holding a one-byte trust level; each call goes through
 * norsavio_interopPINVOKE and then rethrows any exception the native side left pending. Wrappers
 * made by the public constructors own their native object and delete it on Dispose or
 * finalization, after which the base ILogFilter is disposed.
 */
using System;
using System.Runtime.InteropServices;

public class LogFilterOnTrustLevel : ILogFilter {
  private HandleRef swigCPtr;

  /// <summary>
  /// The base receives the upcast pointer, while this field keeps the derived one that the calls
  /// below pass.
  /// </summary>
  internal LogFilterOnTrustLevel(IntPtr cPtr, bool cMemoryOwn) : base(norsavio_interopPINVOKE.LogFilterOnTrustLevel_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LogFilterOnTrustLevel obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~LogFilterOnTrustLevel() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // Ownership is cleared before the delete and the handle is zeroed after it, so a later
          // Dispose, such as the finalizer's, skips the native delete.
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_LogFilterOnTrustLevel(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  public LogFilterOnTrustLevel() : this(norsavio_interopPINVOKE.new_LogFilterOnTrustLevel__SWIG_0(), true) {if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();}
  public LogFilterOnTrustLevel(byte trustLevel) : this(norsavio_interopPINVOKE.new_LogFilterOnTrustLevel__SWIG_1(trustLevel), true) {if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();}
  public byte trust_level { get { byte ret = norsavio_interopPINVOKE.LogFilterOnTrustLevel_get_trust_level(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; } set { norsavio_interopPINVOKE.LogFilterOnTrustLevel_set_trust_level(swigCPtr, value); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); } }
}
