/*
 * Wraps a native log reader that is built from a LogReaderContext and then opens, reports on, and
 * closes a log file. Its own pointer and the upcast one given to the ILogReader base refer to the
 * same native object. Dispose deletes that object only when owned, then disposes the base. A
 * static call lists the registered binary log sources without needing an instance.
 */
using System;
using System.Runtime.InteropServices;

public class LogReader : ILogReader {
  private HandleRef swigCPtr;

  internal LogReader(IntPtr cPtr, bool cMemoryOwn) : base(norsavio_interopPINVOKE.LogReader_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LogReader obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~LogReader() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_LogReader(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  /// <summary>
  /// The context goes across as its native pointer; a null context becomes a zero pointer.
  /// </summary>
  public LogReader(LogReaderContext context) : this(norsavio_interopPINVOKE.new_LogReader(LogReaderContext.getCPtr(context)), true) {if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();}
  /// <summary>
  /// A null properties argument is passed as a zero pointer, as getCPtr does for any null wrapper.
  /// </summary>
  public void open_log(string filename, LogProperties properties) { norsavio_interopPINVOKE.LogReader_open_log(swigCPtr, filename, LogProperties.getCPtr(properties)); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); }
  public void close() { norsavio_interopPINVOKE.LogReader_close(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); }
  public bool is_open() { bool ret = norsavio_interopPINVOKE.LogReader_is_open(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public string filename() { string ret = norsavio_interopPINVOKE.LogReader_filename(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }

  /// <summary>
  /// The returned vector owns its native object and is new on every call.
  /// </summary>
  public static BinLogSourceDefVector_t registered_sources() { BinLogSourceDefVector_t ret = new BinLogSourceDefVector_t(norsavio_interopPINVOKE.LogReader_registered_sources(), true); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
}
