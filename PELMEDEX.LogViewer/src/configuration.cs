/*
 * Holds the viewer's persistent settings in four sections and moves them to and from one XML file
 * under the preferences path with XmlSerializer. Load returns a default Configuration when the
 * file is missing or when any read or parse step throws. Save writes the whole object back and
 * ignores failures. Each section sets its defaults in its public constructor, which XmlSerializer
 * also runs, so values absent from the file keep those defaults. clone copies section by section
 * so settings can be edited on a copy, and SerializableDictionary gives string-to-string maps an
 * item/key/value XML form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace PELMEDEX.LogViewer
{
    // ========================================================================================
    // XML SERIALIZATION:
    // When serializing a class via XmlSerializer, it may requires some default construction.
    // while I would have preferred to have a single constructor, I was unable to
    // find way to properly "initialize" the class using some private stuff
    // so I just relayed the construction...
    // ========================================================================================

    // ==================================================================================
    [Serializable]
    [XmlRoot("pelmedex-log-config")]
    public class Configuration
    {
        // ==================================================================================
        // XMLELEMENT SECTIONS OF THE DOCUMENT
        [XmlElement("main-config")]
        public ConfigurationMain mainConfig;

        /// <summary>
        /// These element names are the keys in the saved file. If one is renamed, an existing
        /// file's section under the old name is passed over on load and that section keeps its
        /// constructor defaults.
        /// </summary>
        [XmlElement("log-window-config")]
        public ConfigurationLogWindow logWindowConfig;

        [XmlElement("perforce-config")]
        public ConfigurationPerforce perforceConfig;

        [XmlElement("filtercfg-config")]
        public ConfigurationFilterConfig filterCfgConfig;

        // ==================================================================================
        public Configuration()
        {
            // XmlSerializer needs this public parameterless constructor and runs it before
            // reading. As a result, a section missing from the file is a fully defaulted object
            // rather than null.
            mainConfig = new ConfigurationMain();
            logWindowConfig = new ConfigurationLogWindow();
            perforceConfig = new ConfigurationPerforce();
            filterCfgConfig = new ConfigurationFilterConfig();
        } // Configuration (ctor)
        // ==================================================================================
        private Configuration(bool bCreateSubObjects)
        {
            // Only clone passes false here, because it assigns all four sections right away and
            // building their defaults first would be wasted work.
            if (bCreateSubObjects)
            {
                mainConfig = new ConfigurationMain();
                logWindowConfig = new ConfigurationLogWindow();
                perforceConfig = new ConfigurationPerforce();
                filterCfgConfig = new ConfigurationFilterConfig();
            }
            else
            {
                mainConfig = null;
                logWindowConfig = null;
                perforceConfig = null;
                filterCfgConfig = null;
            }
        } // Configuration (ctor)

        // ==================================================================================
        // STATIC METHODS
        // ==================================================================================

        // ==================================================================================
        private static string m_FileName
        = Path.Combine(Helpers.get_preferences_path(), "pelmedex_traceviewer_settings.xml");

        // ==================================================================================
        // loads the config from the preferences file
        public static Configuration Load()
        {
            // if doesn't exist return default!
            if (!File.Exists(m_FileName))
            {
                // With no file yet, defaults are returned without reading the disk. Save is what
                // creates the file.
                return new Configuration();
            }

            Configuration cfg = null;
            StreamReader reader = null;
            try
            {
                // Create an instance of the XmlSerializer specifying type and namespace.
                XmlSerializer serializer = new XmlSerializer(typeof(Configuration));

                // A new serializer is built on every call. The two handlers wired below are empty,
                // so elements or attributes the classes don't declare are passed over without
                // effect.
                reader = new StreamReader(m_FileName);
                serializer.UnknownNode += new XmlNodeEventHandler(serializer_UnknownNode);
                serializer.UnknownAttribute += new XmlAttributeEventHandler(serializer_UnknownAttribute);

                // Any exception leaves cfg null, such as malformed XML, an enum attribute whose
                // text matches no TimeZoneViewOption member, or a negative number in an unsigned
                // field. The whole file is then discarded, not just the bad value.
                cfg = (Configuration)serializer.Deserialize(reader);

            }
            catch (Exception)
            {
                // doesn't exist or isn't valid.. don't blow up because user can modify it, save it uses the model
                // so it should be open to changes if we have something invalid assume I set it up wrong and correct it :)
            }
            finally
            {
                // The reader is closed on every path, including a failed deserialize.
                if (reader != null)
                    reader.Close();
            }

            // if unable to read config from file use a default one.. this could leave 'holes'
            // so the user could be fooled if they modify and save.. they may not get everything..
            // however, I decided to keep the xml document open for editing so this is as good as it gets
            if (cfg == null)
            {
                cfg = new Configuration();
            }

            return cfg;
        } // Load

        // ==================================================================================
        // save it
        public static void Save(Configuration cfg)
        {
            // A null argument is ignored rather than writing an empty file.
            if (cfg == null)
            {
                return;
            }

            // For writing our data ...
            StreamWriter writer = null;
            try
            {
                // StreamWriter replaces the contents of any existing file. If the preferences
                // folder doesn't exist, the constructor throws and the catch below swallows it, so
                // the caller gets no sign that the save failed.
                writer = new StreamWriter(m_FileName);
                XmlSerializer serializer = new XmlSerializer(typeof(Configuration));

                // write it back out..
                serializer.Serialize(writer, cfg);
            }
            catch (Exception)
            {
                // fail silently also when user makes a mistake just overwrite with the defaults.. since we dont
                // have the full features of xsd they everything has to be in the model until it's fully functional
                // sometimes they could break it on edit but I chose this route so they can see everything
            }
            finally
            {
                // Close flushes the writer, so it is wrapped on its own to keep an error from
                // escaping the finally block.
                try
                {
                    if (writer != null)
                        writer.Close();
                }
                catch (Exception)
                {
                    //critical section, should never be here.
                }
            }
        } // Save

        // ==================================================================================
        static void serializer_UnknownNode(Object sender, XmlNodeEventArgs e)
        { } // serializer_UnknownNode

        // ==================================================================================
        static void serializer_UnknownAttribute(Object sender, XmlAttributeEventArgs e)
        { } // serializer_UnknownAttribute

        // ==================================================================================
        public Configuration clone()
        {
            // Each section's clone copies its lists and dictionaries entry by entry, so editing
            // the copy leaves this object's settings untouched. All four sections must be non-null
            // here.
            Configuration retVal = new Configuration(false);
            retVal.mainConfig = mainConfig.clone();
            retVal.logWindowConfig = logWindowConfig.clone();
            retVal.perforceConfig = perforceConfig.clone();
            retVal.filterCfgConfig = filterCfgConfig.clone();
            return retVal;
        } // clone

    } // class Configuration

    // ==================================================================================
    // MAIN CONFIG
    // ==================================================================================
    [Serializable]
    public class ConfigurationMain
    {

        /// <summary>
        /// These fields are saved as attributes of the main-config element, under the XmlAttribute
        /// strings rather than the field names.
        /// </summary>
        [XmlAttribute("maximized")]
        public bool Maximized;

        [XmlAttribute("last-directory")]
        public string LastOpenDirectory;

        [XmlAttribute("open-to-log-end")]
        public bool OpenToLogEnd;

        /// <summary>
        /// The constructor sets the window position to -1 and the size to 976 by 539. The splitter
        /// and header dialog fields also start at -1.
        /// </summary>
        [XmlAttribute("main-window-top")]
        public int MainWindowTop;
        [XmlAttribute("main-window-left")]
        public int MainWindowLeft;
        [XmlAttribute("main-window-width")]
        public int MainWindowWidth;
        [XmlAttribute("main-window-height")]
        public int MainWindowHeight;

        [XmlAttribute("main-window-msg-detail-pos")]
        public int MainWindowMessageDetailSplitterPos;
        [XmlAttribute("main-window-source-pos")]
        public int MainWindowSourceSplitterPos;

        [XmlAttribute("time-zone-option")]
        public TimeZoneViewOption TimeZoneOption;

        [XmlAttribute("msg-detail-font-name")]
        public string MessageDetailFontFamilyName;
        [XmlAttribute("msg-detail-font-size")]
        public float MessageDetailFontSize;
        [XmlAttribute("msg-detail-word-wrap")]
        public bool MessageDetailWordWrap;

        [XmlAttribute("fix-menu-color-bug")]
        public bool HackMenuColorBug;

        [XmlAttribute("source-view")]
        public bool ShowSourceView;

        [XmlAttribute("header-dlg-top")]
        public int HeaderDlgTop;
        [XmlAttribute("header-dlg-left")]
        public int HeaderDlgLeft;
        [XmlAttribute("header-dlg-width")]
        public int HeaderDlgWidth;
        [XmlAttribute("header-dlg-height")]
        public int HeaderDlgHeight;
        [XmlAttribute("header-dlg-split-pos")]
        public int HeaderDlgSplitPos;
        [XmlAttribute("header-dlg-col1")]
        public int HeaderDlgColumn1;
        [XmlAttribute("header-dlg-col2")]
        public int HeaderDlgColumn2;

        [XmlAttribute("file-mru-size")]
        public int MRUSize;
        /// <summary>
        /// Saved as a file-mru-items element with one file-mru-item child per entry. MRUSize is a
        /// separate number, and nothing in this class trims the list to that size.
        /// </summary>
        [XmlArray("file-mru-items")]
        [XmlArrayItem("file-mru-item")]
        public List<string> MRUList = new List<string>();

        [XmlAttribute("dont-ask-file-assoc")]
        public bool DontAskAboutFileAssoc;

        [XmlAttribute("close-external-app-on-success")]
        public bool CloseExternalAppMonitorOnSuccess;

        [XmlAttribute("enable-dispatch-threads-viewing")]
        public bool EnableDispatchThreadsViewing;

        /// <summary>
        /// Every field gets its default here. XmlSerializer runs this constructor first and then
        /// overwrites only the values the file contains.
        /// </summary>
        public ConfigurationMain()
        {
            Maximized = false;
            // The starting folder is norsavio_interop.trace_path with its separators converted by
            // Helpers.to_native_path_separators.
            LastOpenDirectory = Helpers.to_native_path_separators(norsavio_interop.trace_path);
            OpenToLogEnd = false;
            MainWindowTop = -1;
            MainWindowLeft = -1;
            MainWindowWidth = 976;
            MainWindowHeight = 539;
            MainWindowMessageDetailSplitterPos = -1;
            MainWindowSourceSplitterPos = -1;

            // it won't catch a bad enum, so assume local if messed up
            TimeZoneOption = TimeZoneViewOption.eTimeZoneLogLocal;

            MessageDetailFontFamilyName = string.Empty;
            MessageDetailFontSize = 9.0f;
            MessageDetailWordWrap = true;
            HackMenuColorBug = false;

            // source context menu
            ShowSourceView = false;
            
            // mru
            MRUSize = 6;
            MRUList.Clear();


            HeaderDlgTop = -1;
            HeaderDlgLeft = -1;
            HeaderDlgWidth = -1;
            HeaderDlgHeight = -1;
            HeaderDlgSplitPos = -1;
            HeaderDlgColumn1 = -1;
            HeaderDlgColumn2 = -1;


            // If true do not ask about file asso
            DontAskAboutFileAssoc = false;

            // close external monitor app on success
            CloseExternalAppMonitorOnSuccess = false;
                
                // Dispatch threads viewing is experimental, so disable it by default
            EnableDispatchThreadsViewing = false;
        }

        public ConfigurationMain clone()
        {
            // Starts from a defaulted object and copies each field across. A field added to the
            // class must also be added here, or the clone quietly keeps that field's default.
            ConfigurationMain retVal = new ConfigurationMain();
            retVal.Maximized = Maximized;
            retVal.LastOpenDirectory = LastOpenDirectory;
            retVal.OpenToLogEnd = OpenToLogEnd;
            retVal.MainWindowTop = MainWindowTop;
            retVal.MainWindowLeft = MainWindowLeft;
            retVal.MainWindowWidth = MainWindowWidth;
            retVal.MainWindowHeight = MainWindowHeight;
            retVal.MainWindowMessageDetailSplitterPos = MainWindowMessageDetailSplitterPos;
            retVal.MainWindowSourceSplitterPos = MainWindowSourceSplitterPos;
            retVal.TimeZoneOption = TimeZoneOption;
            retVal.MessageDetailFontFamilyName = MessageDetailFontFamilyName;
            retVal.MessageDetailFontSize = MessageDetailFontSize;
            retVal.MessageDetailWordWrap = MessageDetailWordWrap;
            retVal.HackMenuColorBug = HackMenuColorBug;
            retVal.ShowSourceView = ShowSourceView;
            retVal.HeaderDlgTop = HeaderDlgTop;
            retVal.HeaderDlgLeft = HeaderDlgLeft;
            retVal.HeaderDlgWidth = HeaderDlgWidth;
            retVal.HeaderDlgHeight = HeaderDlgHeight;
            retVal.HeaderDlgSplitPos = HeaderDlgSplitPos;
            retVal.HeaderDlgColumn1 = HeaderDlgColumn1;
            retVal.HeaderDlgColumn2 = HeaderDlgColumn2;
            retVal.MRUSize = MRUSize;

            retVal.DontAskAboutFileAssoc = DontAskAboutFileAssoc;

            retVal.CloseExternalAppMonitorOnSuccess = CloseExternalAppMonitorOnSuccess;

            retVal.EnableDispatchThreadsViewing = EnableDispatchThreadsViewing;


            // The list is rebuilt entry by entry so the clone holds a separate list object. The
            // strings themselves are immutable and can be shared.
            retVal.MRUList.Clear();
            foreach (string mruItem in MRUList)
            {
                retVal.MRUList.Add(mruItem);
            }

            return retVal;
        }

    } // class ConfigurationMain

    // ==================================================================================
    // LOG WINDOW CONFIG
    // ==================================================================================
    [Serializable]
    public class ConfigurationLogWindow
        {

            /// <summary>
            /// These fields are saved as attributes of log-window-config. The exceptions are the
            /// two dictionaries and the regex list, which become child elements.
            /// </summary>
            [XmlAttribute("show-function-names")]
            public bool ShowFunctionNames;

            [XmlAttribute("show-context-in-detail")]
            public bool ShowContextInDetail;

            [XmlAttribute("maximized")]
            public bool Maximized;

            /// <summary>
            /// Holds layout XML in the same Columns/Column form that ColumnManagement parses.
            /// Because it is an attribute, XmlSerializer escapes its angle brackets when saving.
            /// </summary>
            [XmlAttribute("column-config")]
            public string DefaultColumnConfig;

            /// <summary>
            /// Written and read through SerializableDictionary's own WriteXml and ReadXml, inside a
            /// column-config-by-ext element.
            /// </summary>
            [XmlElement("column-config-by-ext")]
            public SerializableDictionary ColumnConfigByExt = new SerializableDictionary();

            [XmlAttribute("column-to-color")]
            public string ColumnToColor;

            [XmlAttribute("font-family")]
            public string FontFamilyName;
            [XmlAttribute("font-size")]
            public float FontSize;

            [XmlAttribute("time-coloring-interval")]
            public ulong TimeColorInterval;
            [XmlAttribute("time-coloring-resolution")]
            public int TimeColorResolution;


            [XmlAttribute("auto-refresh-interval")]
            public int AutoRefreshInterval;


            [XmlAttribute("find-dlg-icase")]
            public bool FindDlgICase;

            [XmlAttribute("find-dlg-regexp")]
            public bool FindDlgRegExp;

            [XmlAttribute("find-dlg-ignore-invalid-seq")]
            public bool FindDlgIgnoreInvalidSeq;


            [XmlAttribute("send-time-limits-to-global")]
            public bool SendTimeLimitsToGlobalFilter;

            [XmlAttribute("hist-default-by-time")]
            public bool HistogramDefaultIsTime;

            [XmlAttribute("hist-default-time-ms")]
            public ulong HistogramDefaultTime;

            [XmlAttribute("hist-default-by-time-units")]
            public int HistogramDefaultTimeUnits;

            /// <summary>
            /// This field is unsigned, so a negative value in the file makes the whole Load fall
            /// back to defaults.
            /// </summary>
            [XmlAttribute("hist-default-bucket-num")]
            public uint HistogramDefaultNum;

            [XmlArray("recent-coloring-regexess")]
            [XmlArrayItem("recent-coloring-regex")]
            public List<string> RecentColoringRegexExpressions = new List<string>();

            /// <summary>
            /// Uses the same item/key/value form as ColumnConfigByExt, inside a crypto-keys
            /// element.
            /// </summary>
            [XmlElement("crypto-keys")]
            public SerializableDictionary PersistedCryptoKeys = new SerializableDictionary();

            public ConfigurationLogWindow()
            {
                ShowFunctionNames = true;
                ShowContextInDetail = true;
                Maximized = true;
                // Each name here matches a built-in column description in ColumnManagement
                // ("Thread" is the description of eColType_ThreadId), so all five resolve as
                // built-ins. The widths must parse as unsigned integers.
                DefaultColumnConfig = "<Columns>" +
                                   "\r\n                               <Column name='Icon' width='17'/>" +
                                   "\r\n                               <Column name='Message' width='400'/>" +
                                   "\r\n                               <Column name='Timestamp' width='130'/>" +
                                   "\r\n                               <Column name='Topic' width='100'/>                               " +
                                   "\r\n                               <Column name='Thread' width='100'/>                               " +
                                   "\r\n                             </Columns>";
                ColumnConfigByExt.Clear();
                ColumnToColor = string.Empty;

                FontFamilyName = string.Empty;
                FontSize = 9.0f;

                TimeColorInterval = 60000;
                TimeColorResolution = 2;
                AutoRefreshInterval = 5;

                FindDlgICase = false;
                FindDlgRegExp = false;
                FindDlgIgnoreInvalidSeq = false;

                SendTimeLimitsToGlobalFilter = false;
                HistogramDefaultIsTime = false;
                HistogramDefaultTime = 600000; // 10 minutes
                HistogramDefaultTimeUnits = 2; // upgrade ability: minutes
                HistogramDefaultNum = 10;

                RecentColoringRegexExpressions.Clear();

                PersistedCryptoKeys.Clear();
            }

            public ConfigurationLogWindow clone()
            {
                // As in ConfigurationMain.clone, every field must be copied explicitly. The two
                // dictionaries and the list are rebuilt entry by entry so the copy owns its own
                // collections.
                ConfigurationLogWindow retVal = new ConfigurationLogWindow();
                retVal.ShowFunctionNames = ShowFunctionNames;
                retVal.ShowContextInDetail = ShowContextInDetail;
                retVal.Maximized = Maximized;
                retVal.DefaultColumnConfig = DefaultColumnConfig;
                retVal.ColumnToColor = ColumnToColor;
                retVal.FontFamilyName = FontFamilyName;
                retVal.FontSize = FontSize;
                retVal.TimeColorInterval = TimeColorInterval;
                retVal.TimeColorResolution = TimeColorResolution;
                retVal.AutoRefreshInterval = AutoRefreshInterval;
                retVal.FindDlgICase = FindDlgICase;
                retVal.FindDlgRegExp = FindDlgRegExp;
                retVal.FindDlgIgnoreInvalidSeq = FindDlgIgnoreInvalidSeq;

                retVal.SendTimeLimitsToGlobalFilter = SendTimeLimitsToGlobalFilter;
                retVal.HistogramDefaultIsTime = HistogramDefaultIsTime;
                retVal.HistogramDefaultTime = HistogramDefaultTime;
                retVal.HistogramDefaultTimeUnits = HistogramDefaultTimeUnits;
                retVal.HistogramDefaultNum = HistogramDefaultNum;

                retVal.ColumnConfigByExt.Clear();
                foreach (KeyValuePair<string, string> nextMapping in ColumnConfigByExt)
                {
                    // Add can't meet a duplicate here because the source keys are already unique.
                    retVal.ColumnConfigByExt.Add(nextMapping.Key, nextMapping.Value);
                }

                retVal.RecentColoringRegexExpressions.Clear();
                foreach (string regexStr in RecentColoringRegexExpressions)
                {
                    retVal.RecentColoringRegexExpressions.Add(regexStr);
                }

                retVal.PersistedCryptoKeys.Clear();
                foreach (KeyValuePair<string, string> nextMapping in PersistedCryptoKeys)
                {
                    retVal.PersistedCryptoKeys.Add(nextMapping.Key, nextMapping.Value);
                }

                return retVal;
            }
        } // class ConfigurationLogWindow


    // ==================================================================================
    // PERFORCE CONFIG        
    // ==================================================================================
    [Serializable]
    public class ConfigurationPerforce
        {

            /// <summary>
            /// These fields are saved as attributes of perforce-config. legacySearchPaths becomes a
            /// legacy-search-paths element with one legacy-search-path child per entry.
            /// </summary>
            [XmlAttribute("use-perforce")]
            public bool UsePerforce;

            [XmlAttribute("use-perforce-web")]
            public bool UsePerforceWeb;

            [XmlAttribute("default-P4USER")]
            public string default_P4USER;

            [XmlAttribute("default-P4CLIENT")]
            public string default_P4CLIENT;

            [XmlAttribute("default-P4PORT")]
            public string default_P4PORT;

            [XmlAttribute("default-WEB")]
            public string default_WEB;

            [XmlArray("legacy-search-paths")]
            [XmlArrayItem("legacy-search-path")]
            public List<string> legacySearchPaths = new List<string>();

            /// <summary>
            /// Defaults: UsePerforce on, web off, user and client empty, and fixed strings for the
            /// port and web entries.
            /// </summary>
            public ConfigurationPerforce()
            {
                UsePerforce = true;
                UsePerforceWeb = false;
                default_P4USER = string.Empty;
                default_P4CLIENT = string.Empty;
                default_P4PORT = "perforce:1666";
                default_WEB = "http://perforce:8080/";
                legacySearchPaths.Clear();
            }

            public ConfigurationPerforce clone()
            {
                // Copies each field and rebuilds the path list so the clone has its own list.
                ConfigurationPerforce retVal = new ConfigurationPerforce();
                retVal.UsePerforce = UsePerforce;
                retVal.UsePerforceWeb = UsePerforceWeb;
                retVal.default_P4USER = default_P4USER;
                retVal.default_P4CLIENT = default_P4CLIENT;
                retVal.default_P4PORT = default_P4PORT;
                retVal.default_WEB = default_WEB;

                retVal.legacySearchPaths.Clear();
                foreach (string pathStr in legacySearchPaths)
                {
                    retVal.legacySearchPaths.Add(pathStr);
                }

                return retVal;
            }

        } // class ConfigurationPerforce


    // ==================================================================================
    // FILTERCFG CONFIG
    // ==================================================================================
    [Serializable]
    public class ConfigurationFilterConfig
        {

            /// <summary>
            /// These are attributes of filtercfg-config, and the constructor sets all five to -1.
            /// </summary>
            [XmlAttribute("last-top")]
            public int LastTop;
            [XmlAttribute("last-left")]
            public int LastLeft;
            [XmlAttribute("last-width")]
            public int LastWidth;
            [XmlAttribute("last-height")]
            public int LastHeight;
            [XmlAttribute("last-splitter-pos")]
            public int LastSplitterPos;

            public ConfigurationFilterConfig()
            {
                LastTop = -1;
                LastLeft = -1;
                LastWidth = -1;
                LastHeight = -1;
                LastSplitterPos = -1;
            }

            /// <summary>
            /// Plain value copies are enough here, since this section holds no collections.
            /// </summary>
            public ConfigurationFilterConfig clone()
            {
                ConfigurationFilterConfig retVal = new ConfigurationFilterConfig();
                retVal.LastTop = LastTop;
                retVal.LastLeft = LastLeft;
                retVal.LastWidth = LastWidth;
                retVal.LastHeight = LastHeight;
                retVal.LastSplitterPos = LastSplitterPos;
                return retVal;
            }

        } // class ConfigurationFilterConfig

    // ==================================================================================
    // SERIALIZABLE DICTIONARY
    //      http  :// www.codeproject.com/KB/cs/SerializableDictionary.aspx
    // ==================================================================================
    // A generic serializable dictionary for use under .NET 2.0
    [XmlRoot("dictionary")]
    public class SerializableDictionary : Dictionary<string, string>, IXmlSerializable
    {

        /// <summary>
        /// Returning null is the usual IXmlSerializable answer when no schema is supplied.
        /// </summary>
        public System.Xml.Schema.XmlSchema GetSchema()
        { return (null); }

        /// <summary>
        /// Called with the reader on the wrapper element, such as column-config-by-ext. It must
        /// consume everything through that element's end tag so the serializer resumes at the next
        /// sibling. The expected content is a series of item elements, each holding a key element
        /// and a value element.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            bool wasEmpty = reader.IsEmptyElement;
            // Consumes the wrapper's start tag. For a self-closing wrapper that is the whole
            // element, so the method returns with the map unchanged.
            reader.Read();

            if (wasEmpty)
                return;

            // Loops until the wrapper's end tag, and each pass consumes one complete item.
            while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");
                reader.ReadStartElement("key");
                // After ReadStartElement the reader sits on the key's text, so Value is that text.
                // Skip then moves past it to the key's end tag.
                string key = reader.Value;
                reader.Skip();
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                // ReadOuterXml returns the markup of the node inside value and moves past it,
                // matching WriteXml, which writes the value raw.
                string value = reader.ReadOuterXml();
                reader.ReadEndElement();

                // An entry with an empty key, or with a key already read, is dropped instead of
                // making Add throw, so the first occurrence wins.
                if (!string.IsNullOrEmpty(key) && !this.ContainsKey(key))
                    this.Add(key, value);

                reader.ReadEndElement();
                // MoveToContent skips whitespace between items so the EndElement test sees the
                // next real node.
                reader.MoveToContent();
            }
            // Consumes the wrapper's end tag.
            reader.ReadEndElement();
        }

        /// <summary>
        /// The serializer has already written the wrapper element, so only the item children are
        /// emitted here, in the dictionary's enumeration order.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            foreach (string key in this.Keys)
            {
                writer.WriteStartElement("item");

                writer.WriteStartElement("key");
                // WriteValue writes the key as escaped text.
                writer.WriteValue(key);
                writer.WriteEndElement();

                writer.WriteStartElement("value");
                string val = this[key];
                // WriteRaw inserts the value as it is, without escaping, which is why ReadXml
                // reads it back with ReadOuterXml.
                writer.WriteRaw(val);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }

    } // class SerializableDictionary 
}
