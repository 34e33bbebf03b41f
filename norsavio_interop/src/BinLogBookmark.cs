/*
 * Wrap two native objects, a read position and a stored user bookmark, behind the same
 * handle-and-ownership pattern. Each wrapper keeps the native pointer in a HandleRef, with a flag
 * that says whether it must free that object; Dispose, called directly or from the finalizer,
 * frees it at most once and then zeroes the handle. Every native call is followed by a check of
 * SWIGPendingException, so an error raised on the native side is thrown as a managed exception
 * after the call returns. Accessors that return objects hand back new wrappers that own what they
 * point to.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// A position in a log, from LogMessage.bookmark(), for seek_bookmark and search_bookmark.
/// It stays valid when the message it came from is reused.
/// </summary>
public class BinLogBookmark : IDisposable {
  /// <summary>
  /// HandleRef ties this wrapper to the pointer, so the wrapper cannot be collected while a
  /// P/Invoke call that takes it is running.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// True when this wrapper must delete the native object; a wrapper created with false only
  /// borrows it.
  /// </summary>
  protected bool swigCMemOwn;

  internal BinLogBookmark(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(BinLogBookmark obj) {
    // A null wrapper becomes a zero pointer, which is what the native side receives for a missing
    // argument, as in equals(null).
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~BinLogBookmark() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // The flag is cleared before the delete, so a second Dispose cannot free the same object
          // twice.
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_BinLogBookmark(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      // After an explicit Dispose the finalizer has nothing left to do, so it is taken off the
      // finalization queue.
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// The returned wrapper owns the copy, so the copy outlives this bookmark and must be disposed on
  /// its own.
  /// </summary>
  public BinLogBookmark clone() { BinLogBookmark ret = new BinLogBookmark(norsavio_interopPINVOKE.BinLogBookmark_clone(swigCPtr), true); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public bool equals(BinLogBookmark other) { bool ret = norsavio_interopPINVOKE.BinLogBookmark_equals(swigCPtr, BinLogBookmark.getCPtr(other)); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
}

/// <summary>
/// A user bookmark stored with the log (ILogReader.*persisted_bookmark*).
/// The set_ methods stand beside the getters of the same name, which C# cannot make properties of too.
/// </summary>
public class PersistedBookmark : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal PersistedBookmark(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(PersistedBookmark obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~PersistedBookmark() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_PersistedBookmark(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// Creates a native bookmark owned by this wrapper; the pending-exception check runs only after
  /// the chained constructor has stored the pointer.
  /// </summary>
  public PersistedBookmark() : this(norsavio_interopPINVOKE.new_PersistedBookmark(), true) {if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();}
  public PersistedBookmark clone() { PersistedBookmark ret = new PersistedBookmark(norsavio_interopPINVOKE.PersistedBookmark_clone(swigCPtr), true); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public MessageTimestamp timestamp() { MessageTimestamp ret = new MessageTimestamp(norsavio_interopPINVOKE.PersistedBookmark_timestamp(swigCPtr), true); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public void set_timestamp(MessageTimestamp timestamp) { norsavio_interopPINVOKE.PersistedBookmark_set_timestamp(swigCPtr, MessageTimestamp.getCPtr(timestamp)); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); }
  public string message() { string ret = norsavio_interopPINVOKE.PersistedBookmark_message(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public void set_message(string message) { norsavio_interopPINVOKE.PersistedBookmark_set_message(swigCPtr, message); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); }
  public ushort log_source_id() { ushort ret = norsavio_interopPINVOKE.PersistedBookmark_log_source_id(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public void set_log_source_id(ushort logSourceId) { norsavio_interopPINVOKE.PersistedBookmark_set_log_source_id(swigCPtr, logSourceId); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); }
}
