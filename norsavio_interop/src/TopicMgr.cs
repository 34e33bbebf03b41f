using System;
using System.Runtime.InteropServices;

/// <summary>
/// The machine's trace topic registry. Constructing one opens the registry kept under the trace
/// root; every TopicMgr shares that one registry. topics_from_xml merges into it in memory, and
/// norsavio_interop.persist_topics() writes it back.
/// </summary>
public class TopicMgr : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal TopicMgr(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(TopicMgr obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~TopicMgr() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_TopicMgr(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// The whole registry: root PELMEDEXTraceTopics, one Topic element per topic with subsystem,
  /// name, level, initialLevel and any further attributes.
  /// </summary>
  public string topics_as_xml {
    get {
      string ret = norsavio_interopPINVOKE.TopicMgr_topics_as_xml_get(swigCPtr);
      if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }
  }

  /// <summary>
  /// Merges a document of the same form (one topic, a subsystem or a whole file) into the
  /// registry. Saving is a separate call to norsavio_interop.persist_topics().
  /// </summary>
  public string topics_from_xml {
    set {
      norsavio_interopPINVOKE.TopicMgr_topics_from_xml_set(swigCPtr, value);
      if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    }
  }

  public TopicMgr() : this(norsavio_interopPINVOKE.new_TopicMgr(), true) {
    if (norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

}
