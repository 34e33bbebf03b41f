/*
 * Wraps a native log filter that matches a named context attribute against one or more 64-bit
 * values. The name is a string property. The values travel in UInt64Vector_t objects that the
 * caller supplies, whether reading or writing them. As elsewhere, every native call is checked for
 * a pending native exception, which is rethrown here, and Dispose deletes the native object only
 * when owned before disposing the ILogFilter base.
 */
using System;
using System.Runtime.InteropServices;

public class LogFilterOnValueContextAttribute : ILogFilter {
  private HandleRef swigCPtr;

  internal LogFilterOnValueContextAttribute(IntPtr cPtr, bool cMemoryOwn) : base(norsavio_interopPINVOKE.LogFilterOnValueContextAttribute_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LogFilterOnValueContextAttribute obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~LogFilterOnValueContextAttribute() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_LogFilterOnValueContextAttribute(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  public LogFilterOnValueContextAttribute() : this(norsavio_interopPINVOKE.new_LogFilterOnValueContextAttribute__SWIG_0(), true) {if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();}
  /// <summary>
  /// Single-value form; the vector overload below takes several values for the same attribute name.
  /// </summary>
  public LogFilterOnValueContextAttribute(string attributeName, ulong attributeValue) : this(norsavio_interopPINVOKE.new_LogFilterOnValueContextAttribute__SWIG_1(attributeName, attributeValue), true) {if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();}
  /// <summary>
  /// The vector is passed by its native pointer, so a null vector arrives as a zero pointer.
  /// </summary>
  public LogFilterOnValueContextAttribute(string attributeName, UInt64Vector_t attributeValues) : this(norsavio_interopPINVOKE.new_LogFilterOnValueContextAttribute__SWIG_2(attributeName, UInt64Vector_t.getCPtr(attributeValues)), true) {if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();}
  public string attribute_name { get { string ret = norsavio_interopPINVOKE.LogFilterOnValueContextAttribute_get_attribute_name(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; } set { norsavio_interopPINVOKE.LogFilterOnValueContextAttribute_set_attribute_name(swigCPtr, value); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); } }
  /// <summary>
  /// No values property exists; reading them means creating a UInt64Vector_t and passing it here to
  /// be filled.
  /// </summary>
  public void get_attribute_values(UInt64Vector_t attributeValues) { norsavio_interopPINVOKE.LogFilterOnValueContextAttribute_get_attribute_values(swigCPtr, UInt64Vector_t.getCPtr(attributeValues)); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); }
  /// <summary>
  /// Counterpart of get_attribute_values, taking the values from the given vector by its native
  /// pointer.
  /// </summary>
  public void set_attribute_values(UInt64Vector_t attributeValues) { norsavio_interopPINVOKE.LogFilterOnValueContextAttribute_set_attribute_values(swigCPtr, UInt64Vector_t.getCPtr(attributeValues)); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); }
}
