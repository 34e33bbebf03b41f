// Stand-in part: the trace root, the preferences paths and the trace topic registry.
//
// trace_path is the environment variable PELMEDEX_TRACE_ROOT, or ~/pelmedex_trace when it is unset.
// Preferences live in <trace_path>/preferences, the viewer's default filters in default_filters.xml there.
// The topic registry is the file <trace_path>/pelmedex_trace_topics.xml: root PELMEDEXTraceTopics, one Topic
// element per topic with subsystem, name, level, initialLevel and any further attributes (the PII settings
// of [System]/[System Topic], for one). Each new TopicMgr reads the file into the one registry the process
// keeps; topics_from_xml merges into that registry and persist_topics writes it back.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using Microsoft.Win32;

internal static partial class norsavio_interopPINVOKE {
  private const string TraceRootVariable = "PELMEDEX_TRACE_ROOT";
  private static bool userTraceRootTaken;

  internal static string get_trace_path() {
    return Call(() => trace_root());
  }

  internal static string get_trace_preferences_path() {
    return Call(() => Path.Combine(trace_root(), "preferences"));
  }

  internal static string get_trace_preferences_default_filters_file() {
    return Call(() => Path.Combine(Path.Combine(trace_root(), "preferences"), "default_filters.xml"));
  }

  private static string trace_root() {
    if (!userTraceRootTaken) {
      userTraceRootTaken = true;
      take_user_trace_root();
    }
    string root = Environment.GetEnvironmentVariable(TraceRootVariable);
    if (string.IsNullOrEmpty(root))
      root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "pelmedex_trace");
    return root;
  }

  // Off Windows, Mono's Environment.SetEnvironmentVariable(..., EnvironmentVariableTarget.User) returns without
  // storing anything, so TraceConfig's "Set Trace Root Path" for the user would end with the run. The stand-in
  // keeps the value where Windows does, in HKCU\Environment (Mono's registry under ~/.mono/registry): a process
  // started without PELMEDEX_TRACE_ROOT takes it from there, as Windows hands a new process the user's variables,
  // and a value the process set for itself (the dialog sets the process variable too) is stored there at exit.
  private static void take_user_trace_root() {
    string started = Environment.GetEnvironmentVariable(TraceRootVariable);
    if (string.IsNullOrEmpty(started))
      using (RegistryKey env = Registry.CurrentUser.OpenSubKey("Environment"))
        if (env != null) Environment.SetEnvironmentVariable(TraceRootVariable, env.GetValue(TraceRootVariable) as string);
    AppDomain.CurrentDomain.ProcessExit += delegate {
      string now = Environment.GetEnvironmentVariable(TraceRootVariable);
      if (!string.IsNullOrEmpty(now) && now != started)
        using (RegistryKey env = Registry.CurrentUser.CreateSubKey("Environment"))
          env.SetValue(TraceRootVariable, now);
    };
  }

  private static string topic_registry_file() {
    return Path.Combine(trace_root(), "pelmedex_trace_topics.xml");
  }

  // The process's one topic registry; every TopicMgr handle points at it.
  private class TopicRegistry {
    private XmlDocument doc;

    internal void load() {
      doc = new XmlDocument();
      doc.XmlResolver = null;
      string file = topic_registry_file();
      if (File.Exists(file))
        doc.Load(file);
      else
        doc.AppendChild(doc.CreateElement("PELMEDEXTraceTopics"));
    }

    internal void save() {
      if (doc == null) return;
      string file = topic_registry_file();
      Directory.CreateDirectory(Path.GetDirectoryName(file));
      doc.Save(file);
    }

    internal string as_xml() {
      return doc.DocumentElement.OuterXml;
    }

    // A topic already known takes every attribute given except initialLevel, which stays its default; a new
    // topic is added as given, with initialLevel = level when it has none.
    internal void merge(string xml) {
      XmlDocument update = new XmlDocument();
      update.XmlResolver = null;
      update.LoadXml(xml);
      if (update.DocumentElement.Name != "PELMEDEXTraceTopics")
        throw new FormatException(string.Format("Improperly formatted topic xml, unexpected root element '{0}'", update.DocumentElement.Name));
      foreach (XmlElement topic in update.DocumentElement.GetElementsByTagName("Topic"))
        if (!topic.HasAttribute("subsystem") || !topic.HasAttribute("name") || !topic.HasAttribute("level"))
          throw new FormatException("A Topic element needs the attributes subsystem, name and level: " + topic.OuterXml);

      foreach (XmlElement topic in update.DocumentElement.GetElementsByTagName("Topic")) {
        XmlElement known = find(topic.GetAttribute("subsystem"), topic.GetAttribute("name"));
        if (known == null) {
          known = (XmlElement)doc.DocumentElement.AppendChild(doc.ImportNode(topic, false));
          if (!known.HasAttribute("initialLevel")) known.SetAttribute("initialLevel", known.GetAttribute("level"));
          continue;
        }
        foreach (XmlAttribute attr in topic.Attributes)
          if (attr.Name != "initialLevel" || !known.HasAttribute("initialLevel"))
            known.SetAttribute(attr.Name, attr.Value);
      }
    }

    private XmlElement find(string subsystem, string name) {
      foreach (XmlNode node in doc.DocumentElement.ChildNodes) {
        XmlElement topic = node as XmlElement;
        if (topic != null && topic.Name == "Topic" && topic.GetAttribute("subsystem") == subsystem && topic.GetAttribute("name") == name)
          return topic;
      }
      return null;
    }
  }

  private static readonly TopicRegistry topicRegistry = new TopicRegistry();

  internal static IntPtr new_TopicMgr() {
    return Call(() => { lock (topicRegistry) topicRegistry.load(); return New(topicRegistry); });
  }

  internal static void delete_TopicMgr(HandleRef self) {
    Delete(self);
  }

  internal static string TopicMgr_topics_as_xml_get(HandleRef self) {
    return Call(() => { lock (topicRegistry) return Get<TopicRegistry>(self).as_xml(); });
  }

  internal static void TopicMgr_topics_from_xml_set(HandleRef self, string xml) {
    Call(() => { lock (topicRegistry) Get<TopicRegistry>(self).merge(xml); });
  }

  internal static void persist_topics() {
    Call(() => { lock (topicRegistry) topicRegistry.save(); });
  }
}
