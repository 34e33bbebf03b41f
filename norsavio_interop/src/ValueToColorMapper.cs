/*
 * Wraps one native mapper that turns a string value into a uint line color, with the same
 * ownership rules as Uuid: the public constructor creates and owns the native object, and Dispose
 * deletes it once. reset_color_tables and get_line_color both act through swigCPtr, so after
 * Dispose they pass a zero handle.
 */
using System;
using System.Runtime.InteropServices;

public class ValueToColorMapper : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal ValueToColorMapper(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ValueToColorMapper obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ValueToColorMapper() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_ValueToColorMapper(swigCPtr);
        }
        // Zeroed even when the object isn't owned, so a borrowed pointer is dropped without being
        // deleted and later calls see no handle.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public void reset_color_tables() {
    norsavio_interopPINVOKE.ValueToColorMapper_reset_color_tables(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public uint get_line_color(string val) {
    uint ret = norsavio_interopPINVOKE.ValueToColorMapper_get_line_color(swigCPtr, val);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public ValueToColorMapper() : this(norsavio_interopPINVOKE.new_ValueToColorMapper(), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

}
