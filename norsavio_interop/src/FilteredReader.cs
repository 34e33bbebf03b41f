/// <summary>
/// Wraps a native filtered reader and lets callers attach a source reader and a filter for it.
/// Setting source or filter stores the managed object in a field and passes its native handle to
/// native code, so the wrapper stays reachable for as long as this reader is. search_bookmark
/// passes a bookmark, a message, a direction and a reader control to native code and returns its
/// result. Dispose deletes the native object through this class's own handle only when it owns it,
/// then hands over to the base Dispose.
/// </summary>
public class FilteredReader : ILogReader {
  private ILogFilter m_filter;
  private ILogReader m_source;
  /// <summary>
  /// Handle used for calls made as this type. The base class holds its own handle, which comes from
  /// the native upcast in the constructor.
  /// </summary>
  private global::System.Runtime.InteropServices.HandleRef swigCPtr;

  /// <summary>
  /// Holding m_filter keeps the managed wrapper, and with it any native filter it owns, from being
  /// finalized while the native reader still refers to it. Getting returns the last filter set,
  /// not a value read back from native code.
  /// </summary>
  public ILogFilter filter {
    get { return m_filter; }
    set {
      m_filter = value;
      internal_set_filter(value);
    }
  }

  /// <summary>
  /// The base receives the pointer as converted by the native upcast, while this class keeps the
  /// pointer it was given.
  /// </summary>
  internal FilteredReader(global::System.IntPtr cPtr, bool cMemoryOwn) : base(norsavio_interopPINVOKE.FilteredReader_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new global::System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  internal static global::System.Runtime.InteropServices.HandleRef getCPtr(FilteredReader obj) {
    // A null reader maps to a zero handle, and that zero handle is what native code receives.
    return (obj == null) ? new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }

  ~FilteredReader() {
    Dispose();
  }

  public override void Dispose() {
    // The lock and the zeroed handle make repeated calls, including one from the finalizer, reach
    // the delete at most once.
    lock(this) {
      if(swigCPtr.Handle != global::System.IntPtr.Zero) {
        if(swigCMemOwn) {
          // swigCMemOwn is the field inherited from ILogReader. Clearing it here means
          // base.Dispose below sees no ownership and does not delete the same object again through
          // its handle.
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_FilteredReader(swigCPtr);
        }
        swigCPtr = new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero);
      }
      global::System.GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  /// <summary>
  /// Creates a native reader owned by this wrapper. Any error native code records during creation
  /// is rethrown here.
  /// </summary>
  public FilteredReader() : this(norsavio_interopPINVOKE.new_FilteredReader(), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public ILogReader source {
    get { return m_source; }
    set {
      // Kept for the same reason as m_filter. A null value sends a zero handle.
      m_source = value;
      norsavio_interopPINVOKE.FilteredReader_set_source(swigCPtr, ILogReader.getCPtr(value));
      if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    }
  }

  /// <summary>
  /// Only the native side is updated here. m_filter is set by the filter setter, not by this
  /// method.
  /// </summary>
  internal void internal_set_filter(ILogFilter filter) {
    norsavio_interopPINVOKE.FilteredReader_internal_set_filter(swigCPtr, ILogFilter.getCPtr(filter));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public bool search_bookmark(BinLogBookmark bookmark, LogMessage msg, FilteredReader.EScanDirection direction, ReaderControl readerControl) {
    // The direction is sent as its int value, 0 or 1, so every alias of a direction makes the same
    // call.
    bool ret = norsavio_interopPINVOKE.FilteredReader_search_bookmark(swigCPtr, BinLogBookmark.getCPtr(bookmark), LogMessage.getCPtr(msg), (int)direction, ReaderControl.getCPtr(readerControl));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The callers spell each direction several ways; the names of one direction share its value.
  /// </summary>
  public enum EScanDirection : int {
    /// <summary>
    /// Only 0 and 1 occur, so any new alias has to take one of these values.
    /// </summary>
    eScanDirection_Backward = 0,
    BACKWARD = 0, Backward = 0, EFRD_BACKWARD = 0, ScanBackward = 0, eScanBackward = 0, eScanBackwards = 0,
    eSearchUp = 0, scan_backward = 0,
    eScanDirection_Forward = 1,
    FORWARD = 1, Forward = 1, EFRD_FORWARD = 1, ScanForward = 1, eFilterReaderForward = 1, eScanForward = 1,
    eScanForwards = 1, eSearchDown = 1, forward = 1, kForward = 1, kScanDirection_Forwards = 1, scan_forward = 1,
  }

}
