using System;
using System.Runtime.InteropServices;

public class LogProperties : IDisposable {
  private HandleRef swigCPtr;
  /// <summary>
  /// This is protected so derived wrappers share one ownership flag. When it is false, Dispose only
  /// drops the pointer and leaves the native object to whoever owns it.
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
          i3trace_dotnet_reader_interopPINVOKE.delete_LogProperties(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      // Finalization is suppressed even when nothing was deleted, so a disposed wrapper never
      // reaches the finalizer.
      GC.SuppressFinalize(this);
    }
  }

  public bool has_property(string name) { bool ret = i3trace_dotnet_reader_interopPINVOKE.LogProperties_has_property(swigCPtr, name); if (i3trace_dotnet_reader_interopPINVOKE.SWIGPendingException.Pending) throw i3trace_dotnet_reader_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  /// <summary>
  /// The returned Property owns its native object and deletes it when disposed, either explicitly
  /// or by its finalizer.
  /// </summary>
  public Property get_property(string name) { Property ret = new Property(i3trace_dotnet_reader_interopPINVOKE.LogProperties_get_property(swigCPtr, name), true); if (i3trace_dotnet_reader_interopPINVOKE.SWIGPendingException.Pending) throw i3trace_dotnet_reader_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public void set_property(Property property) { i3trace_dotnet_reader_interopPINVOKE.LogProperties_set_property(swigCPtr, Property.getCPtr(property)); if (i3trace_dotnet_reader_interopPINVOKE.SWIGPendingException.Pending) throw i3trace_dotnet_reader_interopPINVOKE.SWIGPendingException.Retrieve(); }
  /// <summary>
  /// The returned vector likewise owns its native object.
  /// </summary>
  public PropertyVect_t properties() { PropertyVect_t ret = new PropertyVect_t(i3trace_dotnet_reader_interopPINVOKE.LogProperties_properties(swigCPtr), true); if (i3trace_dotnet_reader_interopPINVOKE.SWIGPendingException.Pending) throw i3trace_dotnet_reader_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }

  public LogProperties() : this(i3trace_dotnet_reader_interopPINVOKE.new_LogProperties(), true) {if (i3trace_dotnet_reader_interopPINVOKE.SWIGPendingException.Pending) throw i3trace_dotnet_reader_interopPINVOKE.SWIGPendingException.Retrieve();}
}
