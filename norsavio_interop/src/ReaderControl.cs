using System;
using System.Runtime.InteropServices;

/// <summary>
/// One per reading thread, passed to every seek, step and search. cancel_operation may be
/// called from any thread: a scan running with this control returns early, and every scan with it
/// returns false until reset_cancel_operation. The scan reports its progress here.
/// </summary>
public class ReaderControl : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal ReaderControl(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ReaderControl obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ReaderControl() {
    Dispose();
  }

  public virtual void Dispose() {
    // The lock keeps an explicit Dispose and the finalizer from deleting at the same time.
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // Ownership is cleared before the delete, so a repeat call cannot delete twice.
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_ReaderControl(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// This creates and owns the native control, which is deleted on Dispose.
  /// </summary>
  public ReaderControl() : this(norsavio_interopPINVOKE.new_ReaderControl(), true) {if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();}
  public void cancel_operation() { norsavio_interopPINVOKE.ReaderControl_cancel_operation(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); }
  /// <summary>
  /// Clears the flag set by cancel_operation so the control can be used for new scans.
  /// </summary>
  public void reset_cancel_operation() { norsavio_interopPINVOKE.ReaderControl_reset_cancel_operation(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); }
  public bool is_cancel_operation_set() { bool ret = norsavio_interopPINVOKE.ReaderControl_is_cancel_operation_set(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public uint percentage_in_file() { uint ret = norsavio_interopPINVOKE.ReaderControl_percentage_in_file(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  /// <summary>
  /// minutesOffset goes to the native call unchanged, and the string is built there.
  /// </summary>
  public string timestamp_in_file(int minutesOffset) { string ret = norsavio_interopPINVOKE.ReaderControl_timestamp_in_file(swigCPtr, minutesOffset); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
}
