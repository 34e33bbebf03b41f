/// <summary>
/// Wraps a native log reader and forwards each operation to it through its handle. The operations
/// cover refreshing the log, moving between messages and bookmarks, and reading nested log headers,
/// topics, context attributes, crypto key ids, a time offset and persisted bookmarks. The
/// navigation methods take a caller's LogMessage and ReaderControl and return native code's bool.
/// Methods that return wrapper objects build a new wrapper with its ownership flag set. After every
/// native call, any error that native code recorded is rethrown before a result is returned.
/// </summary>
public class ILogReader : global::System.IDisposable {
    /// <summary>
    /// Zero once Dispose has run. From then on, getCPtr gives native code a zero handle for this
    /// reader.
    /// </summary>
    private global::System.Runtime.InteropServices.HandleRef swigCPtr;
    /// <summary>
    /// Shared with FilteredReader, whose Dispose clears it after deleting through its own handle.
    /// This class's Dispose then only zeroes the handle and does not delete the object a second
    /// time.
    /// </summary>
    protected bool swigCMemOwn;

  /// <summary>
  /// True means this wrapper deletes the native object on Dispose, while false leaves the object to
  /// its native owner.
  /// </summary>
  internal ILogReader(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new global::System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null reader maps to a zero handle, which is also what a disposed reader gives.
  /// </summary>
  internal static global::System.Runtime.InteropServices.HandleRef getCPtr(ILogReader obj) {
    return (obj == null) ? new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }

  ~ILogReader() {
    Dispose();
  }

  public virtual void Dispose() {
    // The lock and the zeroed handle make the delete run at most once, whether Dispose is called
    // directly or from the finalizer.
    lock(this) {
      if(swigCPtr.Handle != global::System.IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_ILogReader(swigCPtr);
        }
        swigCPtr = new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero);
      }
      global::System.GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// The bool comes from native code unchanged. No state is kept on this side.
  /// </summary>
  public bool refresh_log() {
    bool ret = norsavio_interopPINVOKE.ILogReader_refresh_log(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// msg and readerControl are sent as native handles, and a null argument becomes a zero handle.
  /// The same holds for every navigation method below.
  /// </summary>
  public bool seek_first(LogMessage msg, ReaderControl readerControl) {
    bool ret = norsavio_interopPINVOKE.ILogReader_seek_first(swigCPtr, LogMessage.getCPtr(msg), ReaderControl.getCPtr(readerControl));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool seek_last(LogMessage msg, ReaderControl readerControl) {
    bool ret = norsavio_interopPINVOKE.ILogReader_seek_last(swigCPtr, LogMessage.getCPtr(msg), ReaderControl.getCPtr(readerControl));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// prev and next share a signature and differ only in the native entry point they call.
  /// </summary>
  public bool prev(LogMessage msg, ReaderControl readerControl) {
    bool ret = norsavio_interopPINVOKE.ILogReader_prev(swigCPtr, LogMessage.getCPtr(msg), ReaderControl.getCPtr(readerControl));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool next(LogMessage msg, ReaderControl readerControl) {
    bool ret = norsavio_interopPINVOKE.ILogReader_next(swigCPtr, LogMessage.getCPtr(msg), ReaderControl.getCPtr(readerControl));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The argument order differs from seek_bookmark: the message comes first, then the bookmark.
  /// </summary>
  public bool bookmark(LogMessage msg, BinLogBookmark bookmark) {
    bool ret = norsavio_interopPINVOKE.ILogReader_bookmark(swigCPtr, LogMessage.getCPtr(msg), BinLogBookmark.getCPtr(bookmark));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The timestamp, message and control are all sent as handles, in that order.
  /// </summary>
  public bool seek_timestamp(MessageTimestamp timestamp, LogMessage msg, ReaderControl readerControl) {
    bool ret = norsavio_interopPINVOKE.ILogReader_seek_timestamp(swigCPtr, MessageTimestamp.getCPtr(timestamp), LogMessage.getCPtr(msg), ReaderControl.getCPtr(readerControl));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Takes the bookmark first. FilteredReader.search_bookmark adds a scan direction to the same
  /// arguments.
  /// </summary>
  public bool seek_bookmark(BinLogBookmark bookmark, LogMessage msg, ReaderControl readerControl) {
    bool ret = norsavio_interopPINVOKE.ILogReader_seek_bookmark(swigCPtr, BinLogBookmark.getCPtr(bookmark), LogMessage.getCPtr(msg), ReaderControl.getCPtr(readerControl));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Each count pairs with the methods that take an index. No index is checked on this side, so a
  /// bad index is handled, if at all, by native code.
  /// </summary>
  public uint nested_log_count() {
    uint ret = norsavio_interopPINVOKE.ILogReader_nested_log_count(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public BinLogHeader nested_log_header_at_idx(uint idx) {
    // The new header wrapper is created with its ownership flag set, so its own Dispose deals with
    // the native value.
    BinLogHeader ret = new BinLogHeader(norsavio_interopPINVOKE.ILogReader_nested_log_header_at_idx(swigCPtr, idx), true);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Looks up by a 16-bit log source id instead of by position.
  /// </summary>
  public BinLogHeader nested_log_header_for_id(ushort logSourceId) {
    BinLogHeader ret = new BinLogHeader(norsavio_interopPINVOKE.ILogReader_nested_log_header_for_id(swigCPtr, logSourceId), true);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public uint topic_count() {
    uint ret = norsavio_interopPINVOKE.ILogReader_topic_count(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Writes into the caller's TraceTopic through its handle instead of returning a new wrapper, and
  /// returns native code's bool.
  /// </summary>
  public bool topic_at_idx(uint idx, TraceTopic topic) {
    bool ret = norsavio_interopPINVOKE.ILogReader_topic_at_idx(swigCPtr, idx, TraceTopic.getCPtr(topic));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Same pattern as topic_at_idx, with a 32-bit hash as the key.
  /// </summary>
  public bool topic_for_hash(uint topicHash, TraceTopic topic) {
		bool ret = norsavio_interopPINVOKE.ILogReader_topic_for_hash(swigCPtr, topicHash, TraceTopic.getCPtr(topic));
		if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public uint context_attribute_count() {
    uint ret = norsavio_interopPINVOKE.ILogReader_context_attribute_count(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Returns a new owning wrapper even when the index is out of range; what native code returns
  /// then is up to native code.
  /// </summary>
  public BinLogContextAttribute context_attribute_at_idx(uint idx) {
    BinLogContextAttribute ret = new BinLogContextAttribute(norsavio_interopPINVOKE.ILogReader_context_attribute_at_idx(swigCPtr, idx), true);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Looks up by an 8-bit context id.
  /// </summary>
  public BinLogContextAttribute context_attribute_for_id(byte ctxId) {
    BinLogContextAttribute ret = new BinLogContextAttribute(norsavio_interopPINVOKE.ILogReader_context_attribute_for_id(swigCPtr, ctxId), true);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public uint crypto_key_id_count() {
    uint ret = norsavio_interopPINVOKE.ILogReader_crypto_key_id_count(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The returned key id wrapper is created with its ownership flag set.
  /// </summary>
  public CryptoKeyId crypto_key_id_at_idx(uint idx) {
    CryptoKeyId ret = new CryptoKeyId(norsavio_interopPINVOKE.ILogReader_crypto_key_id_at_idx(swigCPtr, idx), true);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The key id is sent as a handle, and the string result is returned as native code gives it.
  /// </summary>
  public string crypto_cipher_suite_of_key_id(CryptoKeyId keyId) {
    string ret = norsavio_interopPINVOKE.ILogReader_crypto_cipher_suite_of_key_id(swigCPtr, CryptoKeyId.getCPtr(keyId));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Each call returns a new RelativeTime wrapper with its ownership flag set.
  /// </summary>
  public RelativeTime get_log_time_offset() {
    RelativeTime ret = new RelativeTime(norsavio_interopPINVOKE.ILogReader_get_log_time_offset(swigCPtr), true);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The offset is sent as a handle, and nothing is kept on this side.
  /// </summary>
  public void set_log_time_offset(RelativeTime offset) {
    norsavio_interopPINVOKE.ILogReader_set_log_time_offset(swigCPtr, RelativeTime.getCPtr(offset));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Like every persisted bookmark method below, this forwards to native code, which holds the
  /// list.
  /// </summary>
  public void clear_persisted_bookmarks() {
    norsavio_interopPINVOKE.ILogReader_clear_persisted_bookmarks(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The bool comes from native code unchanged.
  /// </summary>
  public bool refresh_persisted_bookmarks() {
    bool ret = norsavio_interopPINVOKE.ILogReader_refresh_persisted_bookmarks(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Persisting is a separate call from add, remove and clear.
  /// </summary>
  public void save_persisted_bookmarks() {
    norsavio_interopPINVOKE.ILogReader_save_persisted_bookmarks(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Pairs with persisted_bookmark_at_idx for walking the list.
  /// </summary>
  public uint persisted_bookmark_count() {
    uint ret = norsavio_interopPINVOKE.ILogReader_persisted_bookmark_count(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Returns a new wrapper with its ownership flag set for the bookmark at idx.
  /// </summary>
  public PersistedBookmark persisted_bookmark_at_idx(uint idx) {
    PersistedBookmark ret = new PersistedBookmark(norsavio_interopPINVOKE.ILogReader_persisted_bookmark_at_idx(swigCPtr, idx), true);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The bookmark is sent by handle, and the bool comes from native code.
  /// </summary>
  public bool remove_persisted_bookmark(PersistedBookmark bookmark) {
    bool ret = norsavio_interopPINVOKE.ILogReader_remove_persisted_bookmark(swigCPtr, PersistedBookmark.getCPtr(bookmark));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The bookmark is sent by handle, and no result comes back.
  /// </summary>
  public void add_persisted_bookmark(PersistedBookmark bookmark) {
    norsavio_interopPINVOKE.ILogReader_add_persisted_bookmark(swigCPtr, PersistedBookmark.getCPtr(bookmark));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

}
