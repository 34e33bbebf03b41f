/*
 * Wraps a native filter that matches log entries by file name and line number. It is built empty,
 * from one pair, or from a FileNameAndLineVector_t, and the pairs are then read, replaced, counted
 * or cleared on the native object. Every call hands over swigCPtr and then throws any exception
 * the native side left pending. Dispose frees the native object once, and only if the wrapper owns
 * it.
 */
using System;
using System.Runtime.InteropServices;

public class LogFilterOnFileAndLine : ILogFilter {
  private HandleRef swigCPtr;

  /// <summary>
  /// The upcast pointer goes to ILogFilter, while the original stays in swigCPtr for the
  /// class-specific native calls below.
  /// </summary>
  internal LogFilterOnFileAndLine(IntPtr cPtr, bool cMemoryOwn) : base(norsavio_interopPINVOKE.LogFilterOnFileAndLine_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LogFilterOnFileAndLine obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~LogFilterOnFileAndLine() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      // Even when the handle is already zero, SuppressFinalize and base.Dispose still run on every
      // call.
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_LogFilterOnFileAndLine(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  public LogFilterOnFileAndLine() : this(norsavio_interopPINVOKE.new_LogFilterOnFileAndLine__SWIG_0(), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// If the pending exception is thrown here, the native object was already built by the this(...)
  /// call with ownership set to true. The object's finalizer therefore still runs Dispose and
  /// deletes it.
  /// </summary>
  public LogFilterOnFileAndLine(string fileName, uint lineNumber) : this(norsavio_interopPINVOKE.new_LogFilterOnFileAndLine__SWIG_1(fileName, lineNumber), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public LogFilterOnFileAndLine(FileNameAndLineVector_t fileNameAndLineNumbers) : this(norsavio_interopPINVOKE.new_LogFilterOnFileAndLine__SWIG_2(FileNameAndLineVector_t.getCPtr(fileNameAndLineNumbers)), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The pairs are returned through the vector the caller supplies, not as a return value.
  /// </summary>
  public void get_file_and_lines(FileNameAndLineVector_t functionNames) {
    norsavio_interopPINVOKE.LogFilterOnFileAndLine_get_file_and_lines(swigCPtr, FileNameAndLineVector_t.getCPtr(functionNames));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public void set_file_and_lines(FileNameAndLineVector_t functionNames) {
    norsavio_interopPINVOKE.LogFilterOnFileAndLine_set_file_and_lines(swigCPtr, FileNameAndLineVector_t.getCPtr(functionNames));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public void clear() {
    norsavio_interopPINVOKE.LogFilterOnFileAndLine_clear(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public uint size() {
    uint ret = norsavio_interopPINVOKE.LogFilterOnFileAndLine_size(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}
