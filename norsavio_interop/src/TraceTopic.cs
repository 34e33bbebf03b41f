using System;
using System.Runtime.InteropServices;

/// <summary>
/// A topic a log declares, filled by ILogReader.topic_at_idx / topic_for_hash.
/// </summary>
public class TraceTopic : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal TraceTopic(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(TraceTopic obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~TraceTopic() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_TraceTopic(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// Creates an owned native topic to hand to the reader calls that fill it. Dispose or the
  /// finalizer deletes it.
  /// </summary>
  public TraceTopic() : this(norsavio_interopPINVOKE.new_TraceTopic(), true) {if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();}
  /// <summary>
  /// Each accessor crosses to native code on every call, and no value is cached on the managed
  /// side.
  /// </summary>
  public string subsystem_name() { string ret = norsavio_interopPINVOKE.TraceTopic_subsystem_name(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public string topic_name() { string ret = norsavio_interopPINVOKE.TraceTopic_topic_name(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  /// <summary>
  /// Returned as an unsigned 32-bit value, from 0 to 4,294,967,295.
  /// </summary>
  public uint topic_hash() { uint ret = norsavio_interopPINVOKE.TraceTopic_topic_hash(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
}
