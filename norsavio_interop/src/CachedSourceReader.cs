/*
 * Wraps a native reader that derives from ILogReader and reads through another reader given as its
 * source. The base class gets the upcast pointer while this class keeps the derived one, and
 * Dispose frees the derived object before handing over to base.Dispose.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// A caching layer over its source; it reads what its source reads.
/// </summary>
public class CachedSourceReader : ILogReader {
  private HandleRef swigCPtr;

  internal CachedSourceReader(IntPtr cPtr, bool cMemoryOwn) : base(norsavio_interopPINVOKE.CachedSourceReader_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(CachedSourceReader obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~CachedSourceReader() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        // swigCMemOwn is inherited from ILogReader and is already false by the time base.Dispose
        // runs.
        if (swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_CachedSourceReader(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  public CachedSourceReader() : this(norsavio_interopPINVOKE.new_CachedSourceReader(), true) {if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();}

  private ILogReader m_source;

  /// <summary>
  /// m_source keeps the managed source reachable while this reader is.
  /// </summary>
  public ILogReader source {
    get { return m_source; }
    // The managed reference is stored before the native call, so it is set even if the call then
    // throws; a null value reaches the native side as a zero pointer.
    set { m_source = value; norsavio_interopPINVOKE.CachedSourceReader_set_source(swigCPtr, ILogReader.getCPtr(value)); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); }
  }
}
