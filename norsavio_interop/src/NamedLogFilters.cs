/*
 * Wraps a native collection of named filters plus a set of string properties, and converts that
 * collection to and from XML. The filters setter sends a native NamedLogFilterList_t and then
 * adopts the given managed list. get_filters_from_xml parses into a temporary collection, reads
 * its native list back, rebuilds each entry's managed filter, then assigns the result and copies
 * every property across by index. Properties are kept only on the native side.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class NamedLogFilters : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;
  /// <summary>
  /// Managed list returned by filters; after the setter runs, it is the caller's list object itself
  /// and not a copy.
  /// </summary>
  internal IList<NamedLogFilter> m_filters = new List<NamedLogFilter>();

  /// <summary>
  /// The getter hands out the live list, so adding to it changes this object's view without
  /// updating the native list.
  /// </summary>
  public IList<NamedLogFilter> filters { get {
    return m_filters;
  } set {
    NamedLogFilterList_t filtersList = new NamedLogFilterList_t();
    foreach(NamedLogFilter op in value) {
      filtersList.Add(op);
    }
    // The native list is set before the reference is adopted, so a throwing native call leaves
    // m_filters unchanged.
    internal_set_filters(filtersList);
    m_filters = value;
  } }


  public void clear() {
    // Clears the list object in place, which also empties a list the caller earlier assigned to
    // filters.
    m_filters.Clear();
    internal_clear();
  }

  public static String get_xml_from_filters(NamedLogFilters filters) {
    return norsavio_interop.internal_get_xml_from_filters(filters);
  }

  public static void get_filters_from_xml(String xml, NamedLogFilters filters) {
    // The target is cleared first, so a null or empty string leaves it with no filters and returns
    // without parsing.
    filters.clear();
    if(xml == null || xml == String.Empty) {
      return;
    }
    // Parsing goes into a separate collection; only its filters and properties are copied, so the
    // target's own native state is rebuilt through the setter.
    NamedLogFilters temp_filters = new NamedLogFilters();
    norsavio_interop.internal_get_filters_from_xml(xml, temp_filters);
    NamedLogFilterList_t temp_filter_list = new NamedLogFilterList_t();
    temp_filters.internal_get_filters(temp_filter_list);
    IList<NamedLogFilter> net_filter_list = new List<NamedLogFilter>();
    // Null entries from the native list are dropped; non-null entries are kept even when they have
    // no filter.
    foreach(NamedLogFilter op in temp_filter_list) {
      if(op != null) {
        ILogFilterListPtr_t ops = new ILogFilterListPtr_t();
        op.internal_get_filter(ops);
        if(ops.Count > 0) {
          // Only the first element is used, matching the one-element list NamedLogFilter sends for
          // its root filter.
          ILogFilter ilf = ops[0];
          if(ilf != null) {
            op.m_filter = ILogFilter.translate_log_filter_objects_to_proper_object_types(ilf);
          }
        }
        net_filter_list.Add(op);
      }
    }
    // Going through the setter sends the rebuilt list to the target's native object as well as
    // storing it.
    filters.filters = net_filter_list;

    // The count is read once, then the properties are read at indices 0 to count minus one; with 2
    // properties, indices 0 and 1 are copied.
    for(int keys = temp_filters.get_property_count(), counter = 0; counter < keys; ++counter) {
      String name = temp_filters.get_property_name_at(counter);
      String value = temp_filters.get_property_value_at(counter);
      filters.set_property(name, value);
    }
  }

  internal NamedLogFilters(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(NamedLogFilters obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~NamedLogFilters() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          norsavio_interopPINVOKE.delete_NamedLogFilters(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public NamedLogFilters()
    : this(norsavio_interopPINVOKE.new_NamedLogFilters(), true) {
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  internal void internal_get_filters(NamedLogFilterList_t filters) {
    norsavio_interopPINVOKE.NamedLogFilters_internal_get_filters(swigCPtr, NamedLogFilterList_t.getCPtr(filters));
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  internal void internal_set_filters(NamedLogFilterList_t filters) {
    norsavio_interopPINVOKE.NamedLogFilters_internal_set_filters(swigCPtr, NamedLogFilterList_t.getCPtr(filters));
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  internal void internal_clear() {
    norsavio_interopPINVOKE.NamedLogFilters_internal_clear(swigCPtr);
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public string get_property(string name) {
    string ret = norsavio_interopPINVOKE.NamedLogFilters_get_property(swigCPtr, name);
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void set_property(string name, string value) {
    norsavio_interopPINVOKE.NamedLogFilters_set_property(swigCPtr, name, value);
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
  }

  public int get_property_count() {
    int ret = norsavio_interopPINVOKE.NamedLogFilters_get_property_count(swigCPtr);
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public string get_property_name_at(int index) {
    string ret = norsavio_interopPINVOKE.NamedLogFilters_get_property_name_at(swigCPtr, index);
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public string get_property_value_at(int index) {
    string ret = norsavio_interopPINVOKE.NamedLogFilters_get_property_value_at(swigCPtr, index);
    if(norsavio_interopPINVOKE.SWIGPendingException.Pending) throw norsavio_interopPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }
}
