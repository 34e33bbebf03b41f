/*
 * Wraps one native UUID object behind a handle so managed code can render it as text and release
 * it on demand. The public constructor asks native code for a new object and takes ownership,
 * while the internal one adopts an existing pointer, owned or not. Dispose, called directly or
 * from the finalizer, deletes an owned object at most once.
 */
using System;
using System.Runtime.InteropServices;

public class Uuid : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal Uuid(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(Uuid obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~Uuid() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // Cleared before the delete so a second Dispose, or the finalizer, skips the delete.
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_Uuid(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public enum EFormat {
    eFormat_Normal, eFormat_Compact, eFormat_IDL
  }

  public string as_string(Uuid.EFormat format) {
    // The enum crosses as its int value: eFormat_Normal is 0, eFormat_Compact 1 and eFormat_IDL 2.
    string ret = norsavio_interopPINVOKE.Uuid_as_string__SWIG_0(swigCPtr, (int)format);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public string as_string() {
    string ret = norsavio_interopPINVOKE.Uuid_as_string__SWIG_1(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Uuid() : this(norsavio_interopPINVOKE.new_Uuid(), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

}
