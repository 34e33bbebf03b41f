/*
 * Wraps a native collection of named properties: lookups go by name, a write-only setter adds or
 * replaces one, and properties() returns them all. Results are handed back as new wrappers that
 * own their native objects. Unlike the filter classes, this is a root wrapper with its own
 * ownership flag and no base to dispose.
 */
using System;
using System.Runtime.InteropServices;

public class LogProperties : IDisposable {
  private HandleRef swigCPtr;
  /// <summary>
  /// True when this wrapper must delete the native object; Dispose clears it before the delete so
  /// the delete happens once.
  /// </summary>
  protected bool swigCMemOwn;

  internal LogProperties(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LogProperties obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~LogProperties() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_LogProperties(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public bool has_property(string name) { bool ret = norsavio_interopPINVOKE.LogProperties_has_property(swigCPtr, name); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  /// <summary>
  /// The returned Property owns its native object, so disposing it is up to the caller.
  /// </summary>
  public Property get_property(string name) { Property ret = new Property(norsavio_interopPINVOKE.LogProperties_get_property(swigCPtr, name), true); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  /// <summary>
  /// Setting adds the property, or replaces the one of the same name.
  /// </summary>
  public Property property { set { norsavio_interopPINVOKE.LogProperties_set_property(swigCPtr, Property.getCPtr(value)); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); } }
  /// <summary>
  /// Likewise returns a vector wrapper that owns its native object, created anew on each call.
  /// </summary>
  public PropertyVect_t properties() { PropertyVect_t ret = new PropertyVect_t(norsavio_interopPINVOKE.LogProperties_properties(swigCPtr), true); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }

  public LogProperties() : this(norsavio_interopPINVOKE.new_LogProperties(), true) {if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();}
}
