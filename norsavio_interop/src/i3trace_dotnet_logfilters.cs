/*
 * Wraps native log filters so .NET code can select trace messages by thisPointer value, thread id,
 * time range, topic level, topic name or trace level. Each class keeps its own handle to the
 * native object and hands an upcast pointer to its ILogFilter base, so one native object is
 * reached both as its concrete type and as a filter. Every call passes the handle to the
 * norsavio_interopPINVOKE layer and then checks for a pending native exception, rethrowing it as a
 * managed one before any result is returned. Native memory is deleted once, by Dispose or the
 * finalizer, and only while the inherited ownership flag is set; the public constructors always
 * set it. Lists move in and out through vector wrappers that the caller supplies.
 */
using System;
using System.Runtime.InteropServices;

public class LogFilterOnThisPointer : ILogFilter {
  /// <summary>
  /// Native pointer to this object as LogFilterOnThisPointer; HandleRef keeps the wrapper reachable
  /// during each native call, so the object is not collected mid-call. It is zeroed by Dispose,
  /// after which calls pass a null pointer.
  /// </summary>
  private HandleRef swigCPtr;

  /// <summary>
  /// The base receives the pointer converted to its ILogFilter view, while this class keeps the
  /// pointer as passed; cMemoryOwn decides whether Dispose deletes the native object. Wrappers
  /// built here with false only borrow an object that native code owns.
  /// </summary>
  internal LogFilterOnThisPointer(IntPtr cPtr, bool cMemoryOwn) : base(norsavio_interopPINVOKE.LogFilterOnThisPointer_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LogFilterOnThisPointer obj) {
    // A null wrapper maps to a zero handle, so native functions receive a null pointer instead of
    // this throwing.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~LogFilterOnThisPointer() {
    // Reaches the same path as an explicit Dispose; because Dispose clears the ownership flag
    // first, a finalizer that runs after an explicit Dispose does not delete twice.
    Dispose();
  }

  public override void Dispose() {
    // The lock serializes an explicit Dispose with the finalizer or another thread, so the
    // check-and-delete below runs for one caller only.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          // The flag is cleared before the native delete, so even if the delete call fails the
          // object is never deleted a second time.
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_LogFilterOnThisPointer(swigCPtr);
        }
        // Zeroing the handle makes any later Dispose skip the delete block entirely.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      // Runs after this class has cleared its own handle, leaving the base to deal with the upcast
      // handle it was given.
      base.Dispose();
    }
  }

  /// <summary>
  /// Passes true, so this wrapper owns the new native object. If a pending exception is rethrown
  /// here the instance never reaches the caller, and the native object is left for the finalizer to
  /// delete.
  /// </summary>
  public LogFilterOnThisPointer() : this(norsavio_interopPINVOKE.new_LogFilterOnThisPointer__SWIG_0(), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Builds a filter holding one thisPointer value.
  /// </summary>
  public LogFilterOnThisPointer(ulong thisPointer) : this(norsavio_interopPINVOKE.new_LogFilterOnThisPointer__SWIG_1(thisPointer), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Builds a filter from every value in the given vector; the vector itself stays owned by the
  /// caller.
  /// </summary>
  public LogFilterOnThisPointer(UInt64Vector_t thisPointers) : this(norsavio_interopPINVOKE.new_LogFilterOnThisPointer__SWIG_2(UInt64Vector_t.getCPtr(thisPointers)), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Fills the caller-supplied vector instead of returning one, so the caller owns and disposes the
  /// result.
  /// </summary>
  public void get_this_pointers(UInt64Vector_t pointers) {
    norsavio_interopPINVOKE.LogFilterOnThisPointer_get_this_pointers(swigCPtr, UInt64Vector_t.getCPtr(pointers));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Replaces the filter's values with those in the vector; only the vector's native pointer is
  /// passed.
  /// </summary>
  public void set_this_pointers(UInt64Vector_t pointers) {
    norsavio_interopPINVOKE.LogFilterOnThisPointer_set_this_pointers(swigCPtr, UInt64Vector_t.getCPtr(pointers));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Empties the native value list; size() afterwards reads from the same native object.
  /// </summary>
  public void clear() {
    norsavio_interopPINVOKE.LogFilterOnThisPointer_clear(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Count of values held natively, as a uint; an empty filter gives 0.
  /// </summary>
  public uint size() {
    uint ret = norsavio_interopPINVOKE.LogFilterOnThisPointer_size(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}
public class LogFilterOnThreadId : ILogFilter {
  /// <summary>
  /// Same handle and ownership rules as in LogFilterOnThisPointer, for the thread-id filter's
  /// native object.
  /// </summary>
  private HandleRef swigCPtr;

  internal LogFilterOnThreadId(IntPtr cPtr, bool cMemoryOwn) : base(norsavio_interopPINVOKE.LogFilterOnThreadId_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LogFilterOnThreadId obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~LogFilterOnThreadId() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_LogFilterOnThreadId(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  /// <summary>
  /// Owning constructor with no thread ids; any native error is rethrown before the caller gets the
  /// object.
  /// </summary>
  public LogFilterOnThreadId() : this(norsavio_interopPINVOKE.new_LogFilterOnThreadId__SWIG_0(), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Builds a filter for a single thread id given as a 64-bit value.
  /// </summary>
  public LogFilterOnThreadId(ulong threadId) : this(norsavio_interopPINVOKE.new_LogFilterOnThreadId__SWIG_1(threadId), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Builds a filter from all ids in the vector, passed by native pointer; the vector remains the
  /// caller's.
  /// </summary>
  public LogFilterOnThreadId(UInt64Vector_t threadIds) : this(norsavio_interopPINVOKE.new_LogFilterOnThreadId__SWIG_2(UInt64Vector_t.getCPtr(threadIds)), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Writes the filter's ids into the caller's vector; the caller keeps ownership of it.
  /// </summary>
  public void get_thread_ids(UInt64Vector_t threadIds) {
    norsavio_interopPINVOKE.LogFilterOnThreadId_get_thread_ids(swigCPtr, UInt64Vector_t.getCPtr(threadIds));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Replaces the filter's ids with those in the given vector.
  /// </summary>
  public void set_thread_ids(UInt64Vector_t threadIds) {
    norsavio_interopPINVOKE.LogFilterOnThreadId_set_thread_ids(swigCPtr, UInt64Vector_t.getCPtr(threadIds));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public void clear() {
    norsavio_interopPINVOKE.LogFilterOnThreadId_clear(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public uint size() {
    uint ret = norsavio_interopPINVOKE.LogFilterOnThreadId_size(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}
public class LogFilterOnTimeRange : ILogFilter {
  /// <summary>
  /// Handle to the native time-range filter, cleared by Dispose under the same rules as the other
  /// filters.
  /// </summary>
  private HandleRef swigCPtr;

  internal LogFilterOnTimeRange(IntPtr cPtr, bool cMemoryOwn) : base(norsavio_interopPINVOKE.LogFilterOnTimeRange_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LogFilterOnTimeRange obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~LogFilterOnTimeRange() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_LogFilterOnTimeRange(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  /// <summary>
  /// Owning constructor with no range given.
  /// </summary>
  public LogFilterOnTimeRange() : this(norsavio_interopPINVOKE.new_LogFilterOnTimeRange__SWIG_0(), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Range from two AbsoluteTime values, each passed by native pointer; a null argument becomes a
  /// zero pointer through getCPtr.
  /// </summary>
  public LogFilterOnTimeRange(AbsoluteTime timeStart, AbsoluteTime timeStop) : this(norsavio_interopPINVOKE.new_LogFilterOnTimeRange__SWIG_1(AbsoluteTime.getCPtr(timeStart), AbsoluteTime.getCPtr(timeStop)), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Same as the AbsoluteTime form, but with two MessageTimestamp values.
  /// </summary>
  public LogFilterOnTimeRange(MessageTimestamp timeStart, MessageTimestamp timeStop) : this(norsavio_interopPINVOKE.new_LogFilterOnTimeRange__SWIG_2(MessageTimestamp.getCPtr(timeStart), MessageTimestamp.getCPtr(timeStop)), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The mode is cast to int for the native call; for example EMode.eMode_DatelessLocalTime goes
  /// across as 3. A uint millisecond value can reach 4,294,967,295, about 49.7 days.
  /// </summary>
  public LogFilterOnTimeRange(LogFilterOnTimeRange.EMode mode, uint timeStartMs, uint timeStopMs) : this(norsavio_interopPINVOKE.new_LogFilterOnTimeRange__SWIG_3((int)mode, timeStartMs, timeStopMs), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public LogFilterOnTimeRange.EMode mode { get {
    // The native int is cast back to EMode without a range check, so a value outside 0 to 3 still
    // yields an EMode holding that number.
    LogFilterOnTimeRange.EMode ret = (LogFilterOnTimeRange.EMode)norsavio_interopPINVOKE.LogFilterOnTimeRange_get_mode(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  } set {
    norsavio_interopPINVOKE.LogFilterOnTimeRange_set_mode(swigCPtr, (int)value);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  } }

  public MessageTimestamp abs_time_start { get {
    // Passes true, so each read creates a new wrapper that owns the returned native object;
    // dispose it when done.
    MessageTimestamp ret = new MessageTimestamp(norsavio_interopPINVOKE.LogFilterOnTimeRange_get_abs_time_start(swigCPtr), true);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  } set {
    // Only the native pointer of value is passed in, and the caller's wrapper remains the owner.
    norsavio_interopPINVOKE.LogFilterOnTimeRange_set_abs_time_start(swigCPtr, MessageTimestamp.getCPtr(value));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  } }

  public MessageTimestamp abs_time_stop { get {
    // As with abs_time_start, every read yields a separately owned wrapper.
    MessageTimestamp ret = new MessageTimestamp(norsavio_interopPINVOKE.LogFilterOnTimeRange_get_abs_time_stop(swigCPtr), true);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  } set {
    // Only the value's native pointer is passed; the caller keeps the wrapper.
    norsavio_interopPINVOKE.LogFilterOnTimeRange_set_abs_time_stop(swigCPtr, MessageTimestamp.getCPtr(value));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  } }

  public uint rel_time_start_ms { get {
    // Relative start in milliseconds, read straight from the native object as a uint.
    uint ret = norsavio_interopPINVOKE.LogFilterOnTimeRange_get_rel_time_start_ms(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  } set {
    // Writes the relative start; as a uint it cannot be negative.
    norsavio_interopPINVOKE.LogFilterOnTimeRange_set_rel_time_start_ms(swigCPtr, value);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  } }

  public uint rel_time_stop_ms { get {
    uint ret = norsavio_interopPINVOKE.LogFilterOnTimeRange_get_rel_time_stop_ms(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  } set {
    // Writes the relative stop in milliseconds; the setter does not compare it with the start.
    norsavio_interopPINVOKE.LogFilterOnTimeRange_set_rel_time_stop_ms(swigCPtr, value);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  } }

  /// <summary>
  /// The first four names take 0 to 3 in order, and the native side receives these numbers as ints.
  /// </summary>
  public enum EMode {
    eMode_Absolute,
    eMode_DatelessUniveralTime,
    eMode_DatelessCreatorTime,
    eMode_DatelessLocalTime,
    // The viewer's names: the absolute range is stored under eFilterModeOutsideRange.
    eFilterModeOutsideRange = eMode_Absolute, INCLUDE = eMode_Absolute,
    /// <summary>
    /// Aliases share values with the first four names, so comparisons treat them as equal; INCLUDE
    /// and eMode_Absolute are both 0. Calling ToString on such a value may give any of the names
    /// that share it.
    /// </summary>
    eFilterModeRelativeFromUTC = eMode_DatelessUniveralTime,
    eFilterModeRelativeFromLogLocal = eMode_DatelessCreatorTime,
    eFilterModeRelativeFromMyLocal = eMode_DatelessLocalTime
  }

}
public class LogFilterOnTopicLevel : ILogFilter {
  /// <summary>
  /// Handle to the native topic-level filter; same ownership and disposal rules as the other filter
  /// wrappers.
  /// </summary>
  private HandleRef swigCPtr;

  internal LogFilterOnTopicLevel(IntPtr cPtr, bool cMemoryOwn) : base(norsavio_interopPINVOKE.LogFilterOnTopicLevel_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LogFilterOnTopicLevel obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~LogFilterOnTopicLevel() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_LogFilterOnTopicLevel(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  public LogFilterOnTopicLevel() : this(norsavio_interopPINVOKE.new_LogFilterOnTopicLevel__SWIG_0(), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Level is a byte, limited to 0 to 255; the two names are passed as separate strings.
  /// </summary>
  public LogFilterOnTopicLevel(string subsystemName, string topicName, byte topicLevel) : this(norsavio_interopPINVOKE.new_LogFilterOnTopicLevel__SWIG_1(subsystemName, topicName, topicLevel), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Takes one combined subsystem-and-topic string in place of the two separate names.
  /// </summary>
  public LogFilterOnTopicLevel(string subsystemTopicName, byte topicLevel) : this(norsavio_interopPINVOKE.new_LogFilterOnTopicLevel__SWIG_2(subsystemTopicName, topicLevel), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Builds the filter from every entry in the vector, which stays owned by the caller.
  /// </summary>
  public LogFilterOnTopicLevel(TopicAndLevelVector_t subsystemTopicLevels) : this(norsavio_interopPINVOKE.new_LogFilterOnTopicLevel__SWIG_3(TopicAndLevelVector_t.getCPtr(subsystemTopicLevels)), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public void get_topic_levels(TopicAndLevelVector_t subsystemTopicLevels) {
    norsavio_interopPINVOKE.LogFilterOnTopicLevel_get_topic_levels(swigCPtr, TopicAndLevelVector_t.getCPtr(subsystemTopicLevels));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Each read allocates a new vector and fills it through get_topic_levels, so reading in a loop
  /// allocates every time; the setter passes only the given vector's native pointer.
  /// </summary>
  public TopicAndLevelVector_t topic_levels { get { TopicAndLevelVector_t ret = new TopicAndLevelVector_t(); get_topic_levels(ret); return ret; } set {
    norsavio_interopPINVOKE.LogFilterOnTopicLevel_set_topic_levels(swigCPtr, TopicAndLevelVector_t.getCPtr(value));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  } }

  public void clear() {
    // Empties the native list of topic levels; size() then reports the new count.
    norsavio_interopPINVOKE.LogFilterOnTopicLevel_clear(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public uint size() {
    uint ret = norsavio_interopPINVOKE.LogFilterOnTopicLevel_size(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}
public class LogFilterOnTopicName : ILogFilter {
  /// <summary>
  /// Handle to the native topic-name filter, managed like the other filters' handles.
  /// </summary>
  private HandleRef swigCPtr;

  internal LogFilterOnTopicName(IntPtr cPtr, bool cMemoryOwn) : base(norsavio_interopPINVOKE.LogFilterOnTopicName_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LogFilterOnTopicName obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~LogFilterOnTopicName() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_LogFilterOnTopicName(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  public LogFilterOnTopicName() : this(norsavio_interopPINVOKE.new_LogFilterOnTopicName__SWIG_0(), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Builds a filter matching one topic within one subsystem.
  /// </summary>
  public LogFilterOnTopicName(string subsystemName, string topicName) : this(norsavio_interopPINVOKE.new_LogFilterOnTopicName__SWIG_1(subsystemName, topicName), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Builds the filter from all names in the vector; the caller still owns the vector.
  /// </summary>
  public LogFilterOnTopicName(StringVector_t subsystemTopicNames) : this(norsavio_interopPINVOKE.new_LogFilterOnTopicName__SWIG_2(StringVector_t.getCPtr(subsystemTopicNames)), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public void get_topic_names(StringVector_t subsystemTopicNames) {
    norsavio_interopPINVOKE.LogFilterOnTopicName_get_topic_names(swigCPtr, StringVector_t.getCPtr(subsystemTopicNames));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Each read creates a new StringVector_t and fills it through get_topic_names; assigning passes
  /// only the vector's native pointer.
  /// </summary>
  public StringVector_t topic_names { get { StringVector_t ret = new StringVector_t(); get_topic_names(ret); return ret; } set {
    norsavio_interopPINVOKE.LogFilterOnTopicName_set_topic_names(swigCPtr, StringVector_t.getCPtr(value));
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  } }

  public void clear() {
    norsavio_interopPINVOKE.LogFilterOnTopicName_clear(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Number of names held natively as a uint; 0 after clear().
  /// </summary>
  public uint size() {
    uint ret = norsavio_interopPINVOKE.LogFilterOnTopicName_size(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}
public class LogFilterOnTraceLevel : ILogFilter {
  /// <summary>
  /// Handle to the native trace-level filter, managed like the other filters' handles.
  /// </summary>
  private HandleRef swigCPtr;

  internal LogFilterOnTraceLevel(IntPtr cPtr, bool cMemoryOwn) : base(norsavio_interopPINVOKE.LogFilterOnTraceLevel_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LogFilterOnTraceLevel obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~LogFilterOnTraceLevel() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_LogFilterOnTraceLevel(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  public LogFilterOnTraceLevel() : this(norsavio_interopPINVOKE.new_LogFilterOnTraceLevel__SWIG_0(), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Single byte level, so values run from 0 to 255.
  /// </summary>
  public LogFilterOnTraceLevel(byte traceLevel) : this(norsavio_interopPINVOKE.new_LogFilterOnTraceLevel__SWIG_1(traceLevel), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public byte trace_level { get {
    // Reads the level from the native object on every access rather than from a managed copy.
    byte ret = norsavio_interopPINVOKE.LogFilterOnTraceLevel_get_trace_level(swigCPtr);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  } set {
    norsavio_interopPINVOKE.LogFilterOnTraceLevel_set_trace_level(swigCPtr, value);
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  } }

}
