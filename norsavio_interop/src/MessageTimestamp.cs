using System;
using System.Runtime.InteropServices;

/// <summary>
/// A record's time plus a sequence number ordering records that share a time. The value lives in
/// the wrapper itself; its handle refers to the wrapper, so native calls read it through getCPtr.
/// A native call returning a timestamp hands over a handle to one, which the wrapper copies.
/// </summary>
public class MessageTimestamp : IDisposable {
  private HandleRef swigCPtr;
  public AbsoluteTime m_time;
  public uint m_sequenceId;

  internal MessageTimestamp(IntPtr cPtr, bool cMemoryOwn) : this() {
    MessageTimestamp other = norsavio_interopPINVOKE.Get<MessageTimestamp>(cPtr);
    if (other != null) {
      m_time.m_TimeValue = other.m_time.m_TimeValue;
      m_sequenceId = other.m_sequenceId;
    }
    if (cMemoryOwn) norsavio_interopPINVOKE.Delete(new HandleRef(null, cPtr));
  }

  internal static HandleRef getCPtr(MessageTimestamp obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~MessageTimestamp() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        norsavio_interopPINVOKE.Delete(swigCPtr);
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public MessageTimestamp() : this(new AbsoluteTime(), 0) {}
  public MessageTimestamp(MessageTimestamp other) : this(other.m_time.m_TimeValue, other.m_sequenceId) {}
  public MessageTimestamp(ulong time) : this(time, 0) {}
  public MessageTimestamp(AbsoluteTime time) : this(time, 0) {}
  public MessageTimestamp(ulong time, uint sequenceId) : this(new AbsoluteTime(time), sequenceId) {}

  public MessageTimestamp(AbsoluteTime time, uint sequenceId) {
    swigCPtr = new HandleRef(this, norsavio_interopPINVOKE.NewWeak(this));
    m_time = new AbsoluteTime(time.m_TimeValue);
    m_sequenceId = sequenceId;
  }

  /// <summary>
  /// Orders by time, then by sequence number.
  /// </summary>
  public int compare(MessageTimestamp o) {
    int c = m_time.m_TimeValue.CompareTo(o.m_time.m_TimeValue);
    return c != 0 ? c : m_sequenceId.CompareTo(o.m_sequenceId);
  }

  public bool is_less_than(MessageTimestamp o) { return compare(o) < 0; }
  public bool is_greater_than(MessageTimestamp o) { return compare(o) > 0; }
  public bool is_equal_to(MessageTimestamp o) { return compare(o) == 0; }
}

/// <summary>
/// A point in time in nanoseconds since 1970-01-01 UTC, held like MessageTimestamp.
/// </summary>
public class AbsoluteTime : IDisposable {
  private HandleRef swigCPtr;
  public ulong m_TimeValue;

  internal AbsoluteTime(IntPtr cPtr, bool cMemoryOwn) : this() {
    AbsoluteTime other = norsavio_interopPINVOKE.Get<AbsoluteTime>(cPtr);
    if (other != null) m_TimeValue = other.m_TimeValue;
    if (cMemoryOwn) norsavio_interopPINVOKE.Delete(new HandleRef(null, cPtr));
  }

  internal static HandleRef getCPtr(AbsoluteTime obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~AbsoluteTime() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        norsavio_interopPINVOKE.Delete(swigCPtr);
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public AbsoluteTime() : this(0) {}

  public AbsoluteTime(ulong time) {
    swigCPtr = new HandleRef(this, norsavio_interopPINVOKE.NewWeak(this));
    m_TimeValue = time;
  }

  /// <summary>
  /// The time as a Windows FILETIME (100 ns units since 1601-01-01 UTC).
  /// </summary>
  public ulong as_filetime_value() { return norsavio_interop.as_filetime_from_nsec(m_TimeValue); }
}

/// <summary>
/// A time difference in nanoseconds, kept by the native reader (ILogReader.get/set_log_time_offset).
/// </summary>
public class RelativeTime : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal RelativeTime(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(RelativeTime obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~RelativeTime() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_RelativeTime(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }
}
