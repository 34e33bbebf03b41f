/*
 * Wraps a native log filter that holds a set of user message subtypes, built empty, from one
 * subtype, or from a vector of them. Reads and writes of that set pass EUserMsgSubtypeVector_t
 * handles to the native side. Every native call is followed by a check that rethrows any exception
 * left pending there. Disposal deletes the native object only when this wrapper owns it, then
 * disposes the ILogFilter base.
 */
using System;
using System.Runtime.InteropServices;

public class LogFilterOnUserMsgType : ILogFilter {
  private HandleRef swigCPtr;

  internal LogFilterOnUserMsgType(IntPtr cPtr, bool cMemoryOwn) : base(norsavio_interopPINVOKE.LogFilterOnUserMsgType_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LogFilterOnUserMsgType obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~LogFilterOnUserMsgType() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_LogFilterOnUserMsgType(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  public LogFilterOnUserMsgType() : this(norsavio_interopPINVOKE.new_LogFilterOnUserMsgType__SWIG_0(), true) {if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();}
  /// <summary>
  /// The enum crosses the native boundary as its int value.
  /// </summary>
  public LogFilterOnUserMsgType(EUserMsgSubtype type) : this(norsavio_interopPINVOKE.new_LogFilterOnUserMsgType__SWIG_1((int)type), true) {if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();}
  public LogFilterOnUserMsgType(EUserMsgSubtypeVector_t types) : this(norsavio_interopPINVOKE.new_LogFilterOnUserMsgType__SWIG_2(EUserMsgSubtypeVector_t.getCPtr(types)), true) {if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();}
  /// <summary>
  /// Fills the vector the caller supplies rather than returning one; a null vector is passed as a
  /// zero pointer.
  /// </summary>
  public void get_user_msgtypes(EUserMsgSubtypeVector_t types) { norsavio_interopPINVOKE.LogFilterOnUserMsgType_get_user_msgtypes(swigCPtr, EUserMsgSubtypeVector_t.getCPtr(types)); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); }
  /// <summary>
  /// Each read allocates a new vector and fills it through get_user_msgtypes, so two reads return
  /// separate objects.
  /// </summary>
  public EUserMsgSubtypeVector_t user_msgtypes { get { EUserMsgSubtypeVector_t ret = new EUserMsgSubtypeVector_t(); get_user_msgtypes(ret); return ret; } set { norsavio_interopPINVOKE.LogFilterOnUserMsgType_set_user_msgtypes(swigCPtr, EUserMsgSubtypeVector_t.getCPtr(value)); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); } }
  public void clear() { norsavio_interopPINVOKE.LogFilterOnUserMsgType_clear(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); }
  /// <summary>
  /// The count comes back from the native filter as an unsigned 32-bit value.
  /// </summary>
  public uint size() { uint ret = norsavio_interopPINVOKE.LogFilterOnUserMsgType_size(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
}
