/*
 * Wrap the native forms of context attributes: an attribute a log declares, the id of one
 * attribute active on a record, and that attribute's value on the record. Each class follows the
 * same owned-pointer pattern: Dispose frees the native object only when the wrapper owns it, and
 * the finalizer falls back to Dispose. A caller takes ids and values from a message and reads each
 * value with the accessor that fits the attribute's type(): uint64_value for the numeric kinds,
 * and string_value or ToString for text.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// A context attribute a log declares. An id the log does not declare gives one that is not valid().
/// </summary>
public class BinLogContextAttribute : IDisposable {
  /// <summary>
  /// Zeroed by Dispose; any accessor called after that passes a zero handle to the native side.
  /// </summary>
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal BinLogContextAttribute(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(BinLogContextAttribute obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~BinLogContextAttribute() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        // Only an owning wrapper deletes the native object; a borrowing one just drops the pointer
        // below.
        if (swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_BinLogContextAttribute(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public bool valid() { bool ret = norsavio_interopPINVOKE.BinLogContextAttribute_valid(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public byte id() { byte ret = norsavio_interopPINVOKE.BinLogContextAttribute_id(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public string name() { string ret = norsavio_interopPINVOKE.BinLogContextAttribute_name(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public string description() { string ret = norsavio_interopPINVOKE.BinLogContextAttribute_description(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public string display_format() { string ret = norsavio_interopPINVOKE.BinLogContextAttribute_display_format(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  /// <summary>
  /// The native int is cast without a range check, so a value outside EContextAttributeType comes
  /// through as an unnamed enum value rather than as an error. Several names share each value, so a
  /// switch may list only one name per value.
  /// </summary>
  public EContextAttributeType type() { EContextAttributeType ret = (EContextAttributeType)norsavio_interopPINVOKE.BinLogContextAttribute_type(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
}

/// <summary>
/// The id of one context attribute active on a record.
/// </summary>
public class ContextAttribValRef : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal ContextAttribValRef(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ContextAttribValRef obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ContextAttribValRef() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_ContextAttribValRef(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// A byte, the same width as BinLogContextAttribute.id(); it is the key for finding the
  /// declaration of the attribute whose value sits at the same index.
  /// </summary>
  public byte attrib_id() { byte ret = norsavio_interopPINVOKE.ContextAttribValRef_attrib_id(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
}

/// <summary>
/// The value of one context attribute on a record; ToString gives the text that display
/// formats are expanded with.
/// </summary>
public class BinLogContextValue : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal BinLogContextValue(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(BinLogContextValue obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~BinLogContextValue() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_BinLogContextValue(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// Pick the accessor by the declaring attribute's type(), because each accessor reads the value
  /// as one representation.
  /// </summary>
  public ulong uint64_value() { ulong ret = norsavio_interopPINVOKE.BinLogContextValue_uint64_value(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public string string_value() { string ret = norsavio_interopPINVOKE.BinLogContextValue_string_value(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  /// <summary>
  /// Each call returns a new Uuid wrapper that owns its native object, for the caller to dispose.
  /// </summary>
  public Uuid uuid_value() { Uuid ret = new Uuid(norsavio_interopPINVOKE.BinLogContextValue_uuid_value(swigCPtr), true); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  /// <summary>
  /// Because this overrides object.ToString, string formatting or concatenation of a value calls
  /// into native code and can throw a pending native exception.
  /// </summary>
  public override string ToString() { string ret = norsavio_interopPINVOKE.BinLogContextValue_to_string(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
}
