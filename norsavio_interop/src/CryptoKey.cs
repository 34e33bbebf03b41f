/*
 * Wrap native key identities and decryption keys. A CryptoKeyId names a key by category and
 * instance; crypto_key_from_string builds a key for such an id from text. private_key_from_string
 * parses key data with an optional password and reports through its ref argument when a password
 * is needed. Both classes free their native objects in Dispose only when they own them.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Identity of a key: a category and an instance.
/// </summary>
public class CryptoKeyId : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal CryptoKeyId(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(CryptoKeyId obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~CryptoKeyId() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        // Wrappers that LogMessage.crypto_key_id returns are created as owners, so disposing them
        // frees their native id.
        if (swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_CryptoKeyId(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// The new wrapper owns the native id and frees it on Dispose.
  /// </summary>
  public CryptoKeyId(string category, string instance) : this(norsavio_interopPINVOKE.new_CryptoKeyId(category, instance), true) {if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();}
  public string category() { string ret = norsavio_interopPINVOKE.CryptoKeyId_category(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public string instance() { string ret = norsavio_interopPINVOKE.CryptoKeyId_instance(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
}

/// <summary>
/// A key that decrypts records: a symmetric key made from a passphrase, or a private key.
/// </summary>
public class CryptoKey : IDisposable {
  /// <summary>
  /// Zeroed by Dispose; the static factories never read it.
  /// </summary>
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal CryptoKey(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(CryptoKey obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~CryptoKey() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_CryptoKey(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public string instance_id_of_private_key() { string ret = norsavio_interopPINVOKE.CryptoKey_instance_id_of_private_key(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  /// <summary>
  /// keyId is passed by pointer, so a null id reaches the native side as a zero pointer; the
  /// returned wrapper owns the new key.
  /// </summary>
  public static CryptoKey crypto_key_from_string(CryptoKeyId keyId, string keyText) { CryptoKey ret = new CryptoKey(norsavio_interopPINVOKE.CryptoKey_crypto_key_from_string(CryptoKeyId.getCPtr(keyId), keyText), true); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  /// <summary>
  /// needsPassword comes back true, and the result null, when the password does not unlock the
  /// key. Data that is no private key throws.
  /// </summary>
  public static CryptoKey private_key_from_string(string cipherSuite, string keyData, string password, ref bool needsPassword) { IntPtr cPtr = norsavio_interopPINVOKE.CryptoKey_private_key_from_string(cipherSuite, keyData, password, ref needsPassword); CryptoKey ret = (cPtr == IntPtr.Zero) ? null : new CryptoKey(cPtr, true); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
}
