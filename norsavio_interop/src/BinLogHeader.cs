/*
 * Expose a log's header as an indexed list of name/value entries through two owned-pointer
 * wrappers. A caller asks num_header_entries for the count, then calls header_entry_at for each
 * index from 0 to count-1 and reads name and value from each entry. Both wrappers free their
 * native objects in Dispose only when they own them.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// The header of one nested log: name/value entries such as TZOFFSET, TZNAME, FILENAME and UUID.
/// </summary>
public class BinLogHeader : IDisposable {
  /// <summary>
  /// Zeroed by Dispose; header_entry_at then passes a zero handle.
  /// </summary>
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal BinLogHeader(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(BinLogHeader obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~BinLogHeader() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_BinLogHeader(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// For an empty header this is 0, and no index is in range.
  /// </summary>
  public uint num_header_entries() { uint ret = norsavio_interopPINVOKE.BinLogHeader_num_header_entries(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  /// <summary>
  /// Each call returns a fresh owning wrapper, so a loop over all entries creates one per index;
  /// disposing each one frees it without waiting on finalizers.
  /// </summary>
  public HeaderEntry header_entry_at(uint idx) { HeaderEntry ret = new HeaderEntry(norsavio_interopPINVOKE.BinLogHeader_header_entry_at(swigCPtr, idx), true); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
}

/// <summary>
/// One name/value entry of a BinLogHeader.
/// </summary>
public class HeaderEntry : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal HeaderEntry(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(HeaderEntry obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~HeaderEntry() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_HeaderEntry(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public string name() { string ret = norsavio_interopPINVOKE.HeaderEntry_name(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public string value() { string ret = norsavio_interopPINVOKE.HeaderEntry_value(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
}
