// Stand-in for the native trace-reading library behind the norsavio_interop proxies. It is managed C#
// compiled into the same assembly: each "native pointer" is a GCHandle to a managed object, and a
// native error is recorded as a pending exception that the proxies throw after the call.
// The partial class is split by area: readers and log files, filters, crypto, topics.
using System;
using System.Runtime.InteropServices;

internal static partial class norsavio_interopPINVOKE {
  public class SWIGPendingException {
    [ThreadStatic] private static Exception pendingException;

    public static bool Pending { get { return pendingException != null; } }

    public static void Set(Exception e) {
      if (pendingException == null) pendingException = e;
    }

    public static Exception Retrieve() {
      Exception e = pendingException;
      pendingException = null;
      return e;
    }
  }

  // A new handle to a managed object standing for a native one.
  internal static IntPtr New(object o) {
    return o == null ? IntPtr.Zero : GCHandle.ToIntPtr(GCHandle.Alloc(o));
  }

  // The object behind a handle, or null for a zero handle.
  internal static T Get<T>(HandleRef r) where T : class {
    return Get<T>(r.Handle);
  }

  internal static T Get<T>(IntPtr p) where T : class {
    return p == IntPtr.Zero ? null : (T)GCHandle.FromIntPtr(p).Target;
  }

  internal static void Delete(HandleRef r) {
    if (r.Handle != IntPtr.Zero) GCHandle.FromIntPtr(r.Handle).Free();
  }

  // Runs a call the way the native glue does: an exception becomes a pending one.
  internal static T Call<T>(Func<T> f) {
    try { return f(); } catch (Exception e) { SWIGPendingException.Set(e); return default(T); }
  }

  internal static void Call(Action f) {
    try { f(); } catch (Exception e) { SWIGPendingException.Set(e); }
  }
}
