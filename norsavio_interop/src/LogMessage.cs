/*
 * Wraps one native log record together with a managed-only slot for caller data. A reader fills
 * the native record, and the accessors then read its kind, source location, thread, levels, topic,
 * text and context attributes, each through a native call followed by the pending-exception check.
 * Accessors that return objects (timestamp, bookmark, key id, attribute lists) build a new wrapper
 * that owns its native object on every call, which the caller should dispose. For encrypted
 * records, is_encrypted tells whether a record is encrypted, decrypt attempts to decrypt it, and
 * is_decrypted reports the outcome.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// One trace record. The caller creates it empty and a reader fills it (seek_first, next, ...);
/// callers reuse one instance in loops and copy what they keep. item_data is a managed slot that
/// stays with this wrapper for the caller's own use.
/// </summary>
public class LogMessage : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;
  /// <summary>
  /// Held only on the managed side and never passed to native code, so it survives refills by a
  /// reader, but a new wrapper around the same native record starts with null.
  /// </summary>
  private object m_itemData;

  /// <summary>
  /// Lets other wrappers wrap an existing native record, either owning it or only borrowing it.
  /// </summary>
  internal LogMessage(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LogMessage obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// A record that was never disposed is freed when the finalizer runs Dispose.
  /// </summary>
  ~LogMessage() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // Clearing the flag before the delete keeps the record from being freed twice if Dispose
          // runs again.
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_LogMessage(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// The wrapper owns the native record, so disposing the message frees what readers fill.
  /// </summary>
  public LogMessage() : this(norsavio_interopPINVOKE.new_LogMessage(), true) {if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();}

  /// <summary>
  /// The getter and setter share a name as overloads; nothing here clears the slot when a reader
  /// refills the record.
  /// </summary>
  public object item_data() { return m_itemData; }
  public void item_data(object data) { m_itemData = data; }

  /// <summary>
  /// True when both hold the same record.
  /// </summary>
  public bool equals(LogMessage other) { bool ret = norsavio_interopPINVOKE.LogMessage_equals(swigCPtr, LogMessage.getCPtr(other)); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  /// <summary>
  /// The returned timestamp and bookmark are copies that stay valid when this message is reused.
  /// </summary>
  public MessageTimestamp timestamp() { MessageTimestamp ret = new MessageTimestamp(norsavio_interopPINVOKE.LogMessage_timestamp(swigCPtr), true); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  /// <summary>
  /// Each call returns a new owning bookmark. Compare two bookmarks with BinLogBookmark.equals, not
  /// with ==, which compares the wrapper references.
  /// </summary>
  public BinLogBookmark bookmark() { BinLogBookmark ret = new BinLogBookmark(norsavio_interopPINVOKE.LogMessage_bookmark(swigCPtr), true); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  /// <summary>
  /// Null when the record is not encrypted.
  /// </summary>
  public CryptoKeyId crypto_key_id() { IntPtr cPtr = norsavio_interopPINVOKE.LogMessage_crypto_key_id(swigCPtr); CryptoKeyId ret = (cPtr == IntPtr.Zero) ? null : new CryptoKeyId(cPtr, true); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  /// <summary>
  /// The ids of the context attributes active on this record; the values list runs parallel.
  /// </summary>
  public ActiveAttributesVect_t active_context_attributes { get { ActiveAttributesVect_t ret = new ActiveAttributesVect_t(norsavio_interopPINVOKE.LogMessage_active_context_attributes(swigCPtr), true); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; } }
  /// <summary>
  /// Each get makes a native call and returns a new owning vector wrapper, so reading this property
  /// in a loop condition allocates on every pass.
  /// </summary>
  public ActiveAttributeValuesVect_t active_context_attribute_values { get { ActiveAttributeValuesVect_t ret = new ActiveAttributeValuesVect_t(norsavio_interopPINVOKE.LogMessage_active_context_attribute_values(swigCPtr), true); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; } }
  /// <summary>
  /// The native value is cast without a range check, and several names share each value, so a
  /// switch may use only one name per value.
  /// </summary>
  public EMsgType msg_type() { EMsgType ret = (EMsgType)norsavio_interopPINVOKE.LogMessage_msg_type(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public EUserMsgSubtype user_msg_type() { EUserMsgSubtype ret = (EUserMsgSubtype)norsavio_interopPINVOKE.LogMessage_user_msg_type(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public ECtrlMsgType ctrl_msg_type() { ECtrlMsgType ret = (ECtrlMsgType)norsavio_interopPINVOKE.LogMessage_ctrl_msg_type(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public ulong thread_id() { ulong ret = norsavio_interopPINVOKE.LogMessage_thread_id(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public byte call_level() { byte ret = norsavio_interopPINVOKE.LogMessage_call_level(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public byte trace_level() { byte ret = norsavio_interopPINVOKE.LogMessage_trace_level(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public byte trust_level() { byte ret = norsavio_interopPINVOKE.LogMessage_trust_level(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public uint topic_hash() { uint ret = norsavio_interopPINVOKE.LogMessage_topic_hash(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public string function_name() { string ret = norsavio_interopPINVOKE.LogMessage_function_name(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public string file_name() { string ret = norsavio_interopPINVOKE.LogMessage_file_name(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public uint line_number() { uint ret = norsavio_interopPINVOKE.LogMessage_line_number(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public bool in_exception_unwind() { bool ret = norsavio_interopPINVOKE.LogMessage_in_exception_unwind(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public string expand_format_message() { string ret = norsavio_interopPINVOKE.LogMessage_expand_format_message(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public string format_msg() { string ret = norsavio_interopPINVOKE.LogMessage_format_msg(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public ushort log_source_id() { ushort ret = norsavio_interopPINVOKE.LogMessage_log_source_id(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public bool is_encrypted() { bool ret = norsavio_interopPINVOKE.LogMessage_is_encrypted(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public bool is_decrypted() { bool ret = norsavio_interopPINVOKE.LogMessage_is_decrypted(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  /// <summary>
  /// The pending-exception check still runs after the native call, so a native failure can throw
  /// here instead of returning false.
  /// </summary>
  public bool decrypt() { bool ret = norsavio_interopPINVOKE.LogMessage_decrypt(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
  public string crypto_cipher_suite() { string ret = norsavio_interopPINVOKE.LogMessage_crypto_cipher_suite(swigCPtr); if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve(); return ret; }
}
