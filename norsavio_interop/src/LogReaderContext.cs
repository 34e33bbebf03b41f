/*
 * Wraps a native context for log readers that holds crypto keys by key id. Keys are added or
 * removed one at a time, with the native result returned as a bool. The key ids held can be read
 * back as a vector. Like LogProperties, it owns its native object directly and deletes it in
 * Dispose or finalization.
 */
using System;
using System.Runtime.InteropServices;

public class LogReaderContext : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal LogReaderContext(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LogReaderContext obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~LogReaderContext() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_LogReaderContext(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public LogReaderContext() : this(norsavio_interopPINVOKE.new_LogReaderContext(), true) {if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();}
  /// <summary>
  /// The key id and key are passed by native pointer, so null wrappers arrive as zero pointers.
  /// </summary>
  public bool set_crypto_key(CryptoKeyId keyId, CryptoKey key) { bool ret = norsavio_interopPINVOKE.LogReaderContext_set_crypto_key(swigCPtr, CryptoKeyId.getCPtr(keyId), CryptoKey.getCPtr(key)); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public bool remove_crypto_key(CryptoKeyId keyId) { bool ret = norsavio_interopPINVOKE.LogReaderContext_remove_crypto_key(swigCPtr, CryptoKeyId.getCPtr(keyId)); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  /// <summary>
  /// Each read returns a new owning vector wrapper.
  /// </summary>
  public CryptoKeyIdVect_t keyed_crypto_key_ids { get { CryptoKeyIdVect_t ret = new CryptoKeyIdVect_t(norsavio_interopPINVOKE.LogReaderContext_get_keyed_crypto_key_ids(swigCPtr), true); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; } }

}
