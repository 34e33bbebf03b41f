using System;
using System.Runtime.InteropServices;

/// <summary>
/// A name/value property passed to LogReader.open_log through LogProperties.
/// </summary>
public class Property : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal Property(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(Property obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~Property() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // Ownership is cleared before the delete, so a repeat call cannot delete twice.
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_Property(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// The name and value go to the native constructor, and the wrapper owns the result and deletes
  /// it on Dispose.
  /// </summary>
  public Property(string name, string value) : this(norsavio_interopPINVOKE.new_Property(name, value), true) {if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();}
}

/// <summary>
/// A kind of log the reader opens (LogReader.registered_sources).
/// </summary>
public class BinLogSourceDefinition : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  /// <summary>
  /// When cMemoryOwn is false, Dispose only drops the pointer and leaves the native definition
  /// alone.
  /// </summary>
  internal BinLogSourceDefinition(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(BinLogSourceDefinition obj) {
    // A null definition yields a zero handle rather than throwing.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~BinLogSourceDefinition() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_BinLogSourceDefinition(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public string description() { string ret = norsavio_interopPINVOKE.BinLogSourceDefinition_description(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  /// <summary>
  /// Each call returns a new wrapper that owns its native vector.
  /// </summary>
  public StringVector_t file_extensions() { StringVector_t ret = new StringVector_t(norsavio_interopPINVOKE.BinLogSourceDefinition_file_extensions(swigCPtr), true); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
}
