using System;
using System.Runtime.InteropServices;

/// <summary>
/// Combines several opened logs into one stream ordered by timestamp. Records with equal
/// timestamps come in the order of the sources.
/// </summary>
public class MergingLogReader : ILogReader {
  private HandleRef swigCPtr;

  internal MergingLogReader(IntPtr cPtr, bool cMemoryOwn) : base(norsavio_interopPINVOKE.MergingLogReader_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(MergingLogReader obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~MergingLogReader() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_MergingLogReader(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  public MergingLogReader() : this(norsavio_interopPINVOKE.new_MergingLogReader(), true) {if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();}

  private ILogReaderVector_t m_sources;

  /// <summary>
  /// m_sources keeps the managed sources reachable while this reader is.
  /// </summary>
  public ILogReaderVector_t sources {
    get { return m_sources; }
    set { m_sources = value; norsavio_interopPINVOKE.MergingLogReader_set_sources(swigCPtr, ILogReaderVector_t.getCPtr(value)); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); }
  }

  public void close() { norsavio_interopPINVOKE.MergingLogReader_close(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); }
}
