using System;
using System.Runtime.InteropServices;

/// <summary>
/// Passes through only the records of its source whose timestamps lie in [begin_timestamp,
/// end_timestamp].
/// </summary>
public class TimeRangeReader : ILogReader {
  private HandleRef swigCPtr;

  /// <summary>
  /// The base receives the upcast pointer and this class keeps the derived one. Both refer to the
  /// same native reader.
  /// </summary>
  internal TimeRangeReader(IntPtr cPtr, bool cMemoryOwn) : base(norsavio_interopPINVOKE.TimeRangeReader_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(TimeRangeReader obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~TimeRangeReader() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // swigCMemOwn belongs to the base, so clearing it here means base.Dispose sees the
          // reader as no longer owned.
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_TimeRangeReader(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  public TimeRangeReader() : this(norsavio_interopPINVOKE.new_TimeRangeReader(), true) {if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();}

  private ILogReader m_source;

  /// <summary>
  /// m_source keeps the managed source reachable while this reader is.
  /// </summary>
  public ILogReader source {
    get { return m_source; }
    // The field is set before the native call, so if that call throws, source already reports the
    // new value.
    set { m_source = value; norsavio_interopPINVOKE.TimeRangeReader_set_source(swigCPtr, ILogReader.getCPtr(value)); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); }
  }

  public MessageTimestamp begin_timestamp {
    // Each read wraps a new owning MessageTimestamp that the caller must dispose.
    get { MessageTimestamp ret = new MessageTimestamp(norsavio_interopPINVOKE.TimeRangeReader_get_begin_timestamp(swigCPtr), true); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
    // Only the native pointer is passed, and the caller's wrapper stays the owner.
    set { norsavio_interopPINVOKE.TimeRangeReader_set_begin_timestamp(swigCPtr, MessageTimestamp.getCPtr(value)); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); }
  }

  public MessageTimestamp end_timestamp {
    get { MessageTimestamp ret = new MessageTimestamp(norsavio_interopPINVOKE.TimeRangeReader_get_end_timestamp(swigCPtr), true); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
    set { norsavio_interopPINVOKE.TimeRangeReader_set_end_timestamp(swigCPtr, MessageTimestamp.getCPtr(value)); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); }
  }
}
