/*
 * Wraps a native filter that selects log entries by function name. It is built empty, from one
 * name, or from a StringVector_t, and the names are later read, replaced, counted or cleared on
 * the native object. After each native call the method throws any exception left pending. Dispose
 * deletes the native object only when this wrapper owns it, and makes later calls a no-op.
 */
using System;
using System.Runtime.InteropServices;

public class LogFilterOnFunctionName : ILogFilter {
  private HandleRef swigCPtr;

  /// <summary>
  /// The base class is given the upcast pointer, while swigCPtr holds the derived pointer passed to
  /// this class's own native functions.
  /// </summary>
  internal LogFilterOnFunctionName(IntPtr cPtr, bool cMemoryOwn) : base(norsavio_interopPINVOKE.LogFilterOnFunctionName_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LogFilterOnFunctionName obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~LogFilterOnFunctionName() {
    Dispose();
  }

  public override void Dispose() {
    // The lock lets only one thread at a time run the check of the handle and the delete, whether
    // it comes from an explicit Dispose or from the finalizer.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_LogFilterOnFunctionName(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  public LogFilterOnFunctionName() : this(norsavio_interopPINVOKE.new_LogFilterOnFunctionName__SWIG_0(), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Builds a filter for a single name; use the StringVector_t overload to start with several
  /// names.
  /// </summary>
  public LogFilterOnFunctionName(string functionName) : this(norsavio_interopPINVOKE.new_LogFilterOnFunctionName__SWIG_1(functionName), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public LogFilterOnFunctionName(StringVector_t functionNames) : this(norsavio_interopPINVOKE.new_LogFilterOnFunctionName__SWIG_2(StringVector_t.getCPtr(functionNames)), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The names are delivered into the caller's vector rather than returned, so the caller creates
  /// it first.
  /// </summary>
  public void get_function_names(StringVector_t functionNames) {
    norsavio_interopPINVOKE.LogFilterOnFunctionName_get_function_names(swigCPtr, StringVector_t.getCPtr(functionNames));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public void set_function_names(StringVector_t functionNames) {
    norsavio_interopPINVOKE.LogFilterOnFunctionName_set_function_names(swigCPtr, StringVector_t.getCPtr(functionNames));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public void clear() {
    norsavio_interopPINVOKE.LogFilterOnFunctionName_clear(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The count comes from the native object on each call, so nothing is cached in the wrapper.
  /// </summary>
  public uint size() {
    uint ret = norsavio_interopPINVOKE.LogFilterOnFunctionName_size(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}
