/*
 * Wraps a native reader object through P/Invoke and pairs its native handle with a managed
 * reference to the reader it reads from. Setting source stores the managed object first and then
 * passes that object's native pointer to the native side. Dispose deletes the native object only
 * when this wrapper owns it, and then hands off to the base class.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// A reader pointed at another ILogReader. m_source keeps the managed source, so source returns
/// the same instance and that source stays reachable while this reader is.
/// </summary>
public class CursorSourceReader : ILogReader {
  private ILogReader m_source;
  private HandleRef swigCPtr;

  public ILogReader source {
    get { return m_source; }
    set {
      // m_source is assigned before the native call, so if internal_set_source throws, the getter
      // already returns the new value.
      m_source = value;
      internal_set_source(value);
    }
  }

  internal CursorSourceReader(IntPtr cPtr, bool cMemoryOwn)
    : base(norsavio_interopPINVOKE.CursorSourceReader_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(CursorSourceReader obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~CursorSourceReader() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_CursorSourceReader(swigCPtr);
        }
        // Zeroing the handle makes any later Dispose, such as the one from the finalizer, skip the
        // native delete.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  public CursorSourceReader()
    : this(norsavio_interopPINVOKE.new_CursorSourceReader(), true) {
    // A failure inside the native constructor is raised here as a managed exception, after the
    // wrapper has been built.
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  internal void internal_set_source(ILogReader newSource) {
    norsavio_interopPINVOKE.CursorSourceReader_internal_set_source(swigCPtr, ILogReader.getCPtr(newSource));
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }
}
