using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Base of the std::vector wrappers. The native vector behind the handle is a list of T, filled
/// and read by the native calls the vector is passed to through getCPtr.
/// </summary>
public class SwigVector<T> : IDisposable, IEnumerable<T> {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  /// <summary>
  /// When cMemoryOwn is false, Dispose drops the pointer and leaves the native vector alone.
  /// </summary>
  internal SwigVector(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(SwigVector<T> obj) {
    // A null vector yields a zero handle rather than throwing.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~SwigVector() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          // Ownership is cleared before the delete, so a repeat call cannot delete the vector
          // twice.
          swigCMemOwn = false;
          // One native delete serves every element type.
          norsavio_interopPINVOKE.delete_Vector(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// The list is fetched from the native side on every access and never cached, so each member
  /// below makes its own call.
  /// </summary>
  private List<T> items { get { return norsavio_interopPINVOKE.Vector_items<T>(swigCPtr); } }

  public void Add(T x) { items.Add(x); }
  public int Count { get { return items.Count; } }
  /// <summary>
  /// Out-of-range indexes throw ArgumentOutOfRangeException from List&lt;T&gt;.
  /// </summary>
  public T this[int index] { get { return items[index]; } set { items[index] = value; } }
  /// <summary>
  /// This uses EqualityComparer&lt;T&gt;.Default, so wrapper elements match by reference unless T
  /// overrides Equals.
  /// </summary>
  public bool Contains(T x) { return items.Contains(x); }
  /// <summary>
  /// This empties the list only, and since Clear is not Dispose, the native vector itself stays.
  /// </summary>
  public void Clear() { items.Clear(); }
  public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
  IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}

public class StringVector_t : SwigVector<string> {
  internal StringVector_t(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {}
  public StringVector_t() : this(norsavio_interopPINVOKE.new_Vector<string>(), true) {}
}

public class UInt64Vector_t : SwigVector<ulong> {
  internal UInt64Vector_t(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {}
  public UInt64Vector_t() : this(norsavio_interopPINVOKE.new_Vector<ulong>(), true) {}
}

public class UInt32Vector_t : SwigVector<uint> {
  internal UInt32Vector_t(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {}
  public UInt32Vector_t() : this(norsavio_interopPINVOKE.new_Vector<uint>(), true) {}
}

public class EUserMsgSubtypeVector_t : SwigVector<EUserMsgSubtype> {
  internal EUserMsgSubtypeVector_t(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {}
  public EUserMsgSubtypeVector_t() : this(norsavio_interopPINVOKE.new_Vector<EUserMsgSubtype>(), true) {}
}

public class FileNameAndLineVector_t : SwigVector<FileNameAndLine> {
  internal FileNameAndLineVector_t(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {}
  public FileNameAndLineVector_t() : this(norsavio_interopPINVOKE.new_Vector<FileNameAndLine>(), true) {}
}

public class StringFilterSpecVector_t : SwigVector<StringFilterSpec> {
  internal StringFilterSpecVector_t(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {}
  public StringFilterSpecVector_t() : this(norsavio_interopPINVOKE.new_Vector<StringFilterSpec>(), true) {}
}

public class TopicAndLevelVector_t : SwigVector<TopicAndLevel> {
  internal TopicAndLevelVector_t(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {}
  public TopicAndLevelVector_t() : this(norsavio_interopPINVOKE.new_Vector<TopicAndLevel>(), true) {}
}

/// <summary>
/// Filter pointers. Elements the native side adds come back as plain ILogFilter wrappers, which
/// ILogFilter.translate_log_filter_objects_to_proper_object_types re-types.
/// </summary>
public class ILogFilterListPtr_t : SwigVector<ILogFilter> {
  internal ILogFilterListPtr_t(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {}
  public ILogFilterListPtr_t() : this(norsavio_interopPINVOKE.new_Vector<ILogFilter>(), true) {}
}

public class NamedLogFilterList_t : SwigVector<NamedLogFilter> {
  internal NamedLogFilterList_t(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {}
  public NamedLogFilterList_t() : this(norsavio_interopPINVOKE.new_Vector<NamedLogFilter>(), true) {}
}
