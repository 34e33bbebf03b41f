/*
 * Wraps a native filter on a named context attribute with one or more string values. It is built
 * empty, from one name and value, or from a name and a StringVector_t of values. The name is read
 * and written through a property, and the values through get and set methods that take a
 * caller-supplied vector. Every native call is followed by a check that throws any exception left
 * pending. Dispose deletes the native object once, and only when this wrapper owns it.
 */
using System;
using System.Runtime.InteropServices;

public class LogFilterOnStringContextAttribute : ILogFilter {
  private HandleRef swigCPtr;

  /// <summary>
  /// The upcast pointer goes to ILogFilter and the derived pointer stays in swigCPtr for the
  /// attribute calls.
  /// </summary>
  internal LogFilterOnStringContextAttribute(IntPtr cPtr, bool cMemoryOwn) : base(norsavio_interopPINVOKE.LogFilterOnStringContextAttribute_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LogFilterOnStringContextAttribute obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~LogFilterOnStringContextAttribute() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        // Clearing ownership before the delete keeps a repeated Dispose or the finalizer from
        // deleting the native object twice.
        if(swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_LogFilterOnStringContextAttribute(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  public LogFilterOnStringContextAttribute() : this(norsavio_interopPINVOKE.new_LogFilterOnStringContextAttribute__SWIG_0(), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public LogFilterOnStringContextAttribute(string attributeName, string attributeValue) : this(norsavio_interopPINVOKE.new_LogFilterOnStringContextAttribute__SWIG_1(attributeName, attributeValue), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Matches one attribute name against several values given in a StringVector_t.
  /// </summary>
  public LogFilterOnStringContextAttribute(string attributeName, StringVector_t attributeValues) : this(norsavio_interopPINVOKE.new_LogFilterOnStringContextAttribute__SWIG_2(attributeName, StringVector_t.getCPtr(attributeValues)), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The name is not stored on the managed side: each get and set goes straight to the native
  /// object and then checks for a pending exception.
  /// </summary>
  public string attribute_name { get {
    string ret = norsavio_interopPINVOKE.LogFilterOnStringContextAttribute_get_attribute_name(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  } set {
    norsavio_interopPINVOKE.LogFilterOnStringContextAttribute_set_attribute_name(swigCPtr, value);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  } }

  /// <summary>
  /// The values are written into the caller's vector rather than returned, so the caller must
  /// create it first.
  /// </summary>
  public void get_attribute_values(StringVector_t attributeValues) {
    norsavio_interopPINVOKE.LogFilterOnStringContextAttribute_get_attribute_values(swigCPtr, StringVector_t.getCPtr(attributeValues));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public void set_attribute_values(StringVector_t attributeValues) {
    norsavio_interopPINVOKE.LogFilterOnStringContextAttribute_set_attribute_values(swigCPtr, StringVector_t.getCPtr(attributeValues));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

}
