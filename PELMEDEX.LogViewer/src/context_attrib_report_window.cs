/*
 * Builds a report window that lists every value a chosen context attribute takes in a log, with
 * first and last times seen, message, warning and error counts, and optional counts of distinct
 * values of other "related" attributes. A background thread reads the log through m_logReader,
 * gathers per-value AttribData batches and posts them to the UI thread with BeginInvoke.
 * OnNewDataPoint merges each batch into one DataListViewItem row per value, found through
 * m_lviCache. Callers must set the reader, title, attribute definition and owner log window before
 * the handle exists, because OnHandleCreated formats the titles and starts the first scan. Refresh
 * resumes from m_lastBookmarkSeen, while adding a related attribute clears the rows and rescans
 * from the start.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Text.RegularExpressions;
using System.Security.Permissions;

namespace PELMEDEX.LogViewer
{
    public class context_attrib_report_window : System.Windows.Forms.Form
    {
        #region Embedded Custom Sorters
        
        /// <summary>
        /// Tracks which related attributes the user has added, keyed by attribute id, each with a
        /// set of string values. find returns null for an id never added, which the "Add Related"
        /// dropdown uses to hide attributes already shown as columns.
        /// </summary>
        private class RelatedAttributes
        {
            // no entry in dictionary represents unused attribute
            // null entry in dictionary represents empty value set for attribute
            // actual entry in dictionary represents cardinality of value set for attribute
            Dictionary<Byte, HashSet<string>> m_attributesAndValues = new Dictionary<byte, HashSet<string>>();

            // interface designed such that we don't need to keep a verbose key
            // used to lookup the attribute-value context

            public void add_attribute(Byte id)
            {
                // add the identity of the related attribute we care about
                m_attributesAndValues.Add(id, new HashSet<string>());
            }

            /// <summary>
            /// Returns the value set for the id as an opaque handle, or null when add_attribute was
            /// never called for it, because TryGetValue leaves the out variable at its default on a
            /// miss.
            /// </summary>
            public Object find(Byte id)
            {
                // return an identifier for the attribute we are interested in
                HashSet<string> retVal = null;
                // TryGetValue is used instead of the indexer so that an unknown id yields null
                // rather than throwing KeyNotFoundException.
                m_attributesAndValues.TryGetValue(id, out retVal);
                return retVal;
            }

            /// <summary>
            /// Takes the handle returned by find. Duplicate values collapse because the set is a
            /// HashSet, so the stored count is the number of distinct values.
            /// </summary>
            public void add_value(Object attributeEntry, string value)
            {
                // tick the box on this value being used for this attribute
                HashSet<string> hs = attributeEntry as HashSet<string>;
                // A null value is ignored, so it never counts as a distinct value.
                if (value != null)
                {
                    hs.Add(value);
                }
            }

            /// <summary>
            /// Gives the number of distinct values recorded through add_value for the handle
            /// returned by find.
            /// </summary>
            public int count(Object attributeEntry)
            {
                HashSet<string> hs = attributeEntry as HashSet<string>;
                return hs.Count;
            }
        }

        /// <summary>
        /// Aggregate for one attribute value inside a single batch from the worker thread. It is
        /// filled per message in LogWorkerThread and later folded into a DataListViewItem by
        /// increment.
        /// </summary>
        private class AttribData
        {            
            /// <summary>
            /// timestampLo and timestampHi are the earliest and latest message times in this batch,
            /// and bookmarkLo and bookmarkHi are the log positions of those same messages.
            /// </summary>
            public MessageTimestamp timestampLo;
            public MessageTimestamp timestampHi;
            public BinLogBookmark bookmarkLo = null;
            public BinLogBookmark bookmarkHi = null;
            /// <summary>
            /// Each matching message adds one to count, and also one to warningCount or errorCount
            /// when its user message type is a warning or an error.
            /// </summary>
            public ulong count = 0;
            public ulong warningCount = 0;
            public ulong errorCount = 0;
            /// <summary>
            /// The attribute value as text. It is the key used to merge batches into rows and to
            /// look rows up in m_lviCache.
            /// </summary>
            public String value = String.Empty;
            /// <summary>
            /// Index k holds the distinct values, within this batch, of the related attribute whose
            /// id is m_displayableCountColumnToAttributeId[k], shown in list column 6 + k.
            /// </summary>
            public List<List<String>> relatedAttributesValues = new List<List<string>>();
        }

        /// <summary>
        /// One list row per attribute value, holding running totals across all batches. Sub-item 0
        /// is the value, 1 first seen, 2 last seen, 3 count, 4 warnings, 5 errors, and 6 onward the
        /// related-attribute distinct-value counts.
        /// </summary>
        private class DataListViewItem : System.Windows.Forms.ListViewItem
        {
            BinLogBookmark m_earliestBookmark = null;
            BinLogBookmark m_latestBookmark = null;
            /// <summary>
            /// The earliest time starts at a fixed large timestamp and the latest at zero, so a
            /// first batch whose low time is below the one and whose high time is above the other
            /// replaces both.
            /// </summary>
            MessageTimestamp m_earliestTime = new MessageTimestamp((UInt64)2539555200000000000);
            MessageTimestamp m_latestTime = new MessageTimestamp(0);
            UInt64 m_count = 0;
            UInt64 m_warningsCount = 0;
            UInt64 m_errorsCount = 0;
            /// <summary>
            /// Time zone offset used to format the two time columns. new_time_zone rewrites those
            /// cells when it changes.
            /// </summary>
            int m_iEffectiveOffset;
            /// <summary>
            /// Distinct related values over every batch merged so far, indexed like
            /// AttribData.relatedAttributesValues. MyRelatedAttributeSorter reads it directly, and
            /// its counts are what columns 6 onward show.
            /// </summary>
            public List<List<String>> m_relatedAttributesValues = new List<List<String>>();


            /// <summary>
            /// The row's Name and Text are both the value string, so the value sorter and the
            /// filter code can read the value back from Name.
            /// </summary>
            public DataListViewItem(AttribData data, int iEffectiveOffset) 
            {
                m_iEffectiveOffset = iEffectiveOffset;
                Name = data.value;
                Text = data.value;
                // Five empty sub-items are added next to the implicit sub-item 0, so that indices
                // 1 to 5 exist before increment writes into them.
                SubItems.Add(String.Empty);
                SubItems.Add(String.Empty);
                SubItems.Add(String.Empty);
                SubItems.Add(String.Empty);
                SubItems.Add(String.Empty);
                // The first batch goes through the same increment path as later ones, so the
                // totals start at zero and take this batch's figures.
                increment(data);
            }

            /// <summary>
            /// Merges one batch into this row: it adds the counts, unions the related values and
            /// widens the time range. Each changed figure is written straight into its sub-item
            /// text.
            /// </summary>
            public void increment(AttribData data)
            {
                    // Counts are summed across batches. Example: a batch with count 3 merged into
                    // a row at 5 shows 8 in column 3.
                    m_count += data.count;
                    SubItems[3].Text = m_count.ToString();
                    m_warningsCount += data.warningCount;
                    SubItems[4].Text = m_warningsCount.ToString();
                    m_errorsCount += data.errorCount;
                    SubItems[5].Text = m_errorsCount.ToString();

                    // update count of unique values for all related attributes

                    for (int i = 0; i < data.relatedAttributesValues.Count; i++)
                    {
                        // A batch can carry more related lists than this row has seen, when a
                        // column was added after the row was created, so the row's list grows to
                        // match.
                        if (m_relatedAttributesValues.Count <= i)
                        {
                            // we've discovered related attributes our window was not prepared to count, extend our count database
                            m_relatedAttributesValues.Add(new List<String>());
                        }

                            // Sub-items for related columns are created on demand, one past the
                            // six fixed ones, so that index 6 + i exists before it is written.
                            if (SubItems.Count <= 6 + i)
                            {
                                // we've added a column for this related attribute count, the entry doesn't exist yet
                                SubItems.Add(String.Empty);
                            }

                        // Values are unioned, not summed. Example: one batch brings {x, y} and the
                        // next brings {y, z}, so the column shows 3 and not 4.
                        List<String> UniqueValuesForThisAttribute = m_relatedAttributesValues[i];

                        // Null entries are skipped, so they never add to the distinct count.
                        foreach (String relatedValue in data.relatedAttributesValues[i])
                        {
                            if (relatedValue != null)
                            {
                                if (!UniqueValuesForThisAttribute.Contains(relatedValue))
                                {
                                    UniqueValuesForThisAttribute.Add(relatedValue);
                                }
                            }
                        }

                        // The related column shows the size of the accumulated distinct set for
                        // that attribute.
                        SubItems[6 + i].Text = UniqueValuesForThisAttribute.Count.ToString();
                    }

                    // Only a strictly earlier time replaces the first-seen time and bookmark, so
                    // on a tie the row keeps the position it already had.
                    if (data.timestampLo.is_less_than(m_earliestTime))
                    {
                        m_earliestTime = new MessageTimestamp(data.timestampLo);
                        m_earliestBookmark = data.bookmarkLo;
                        SubItems[1].Text = Helpers.timestamp_as_string(m_earliestTime, m_iEffectiveOffset, false);
                    }

                    // Only a strictly later time replaces the last-seen time and bookmark, the
                    // mirror of the earliest-time rule.
                    if (data.timestampHi.is_greater_than(m_latestTime))
                    {
                        m_latestTime = new MessageTimestamp(data.timestampHi);
                        m_latestBookmark = data.bookmarkHi;
                        SubItems[2].Text = Helpers.timestamp_as_string(m_latestTime, m_iEffectiveOffset, false);
                    }
            }

            /// <summary>
            /// Read by MyFirstTimeSorter and by the "jump to first seen" handler.
            /// </summary>
            public MessageTimestamp earliest_time
            {
                get
                {
                    return m_earliestTime;
                }
            }

            public MessageTimestamp latest_time
            {
                get
                {
                    return m_latestTime;
                }
            }

            public BinLogBookmark earliest_bookmark
            {
                get
                {
                    return m_earliestBookmark;
                }
            }

            public BinLogBookmark latest_bookmark
            {
                get
                {
                    return m_latestBookmark;
                }
            }

            public UInt64 count
            {
                get
                {
                    return m_count;
                }
            }
            
            public UInt64 warnings_count
            {
                get
                {
                    return m_warningsCount;
                }
            }

            public UInt64 errors_count
            {
                get
                {
                    return m_errorsCount;
                }
            }

            /// <summary>
            /// Re-renders the two time columns only when the offset actually changes, so calling it
            /// repeatedly with the same zone does no work.
            /// </summary>
            public void new_time_zone(int iEffectiveOffset)
            {
                if (iEffectiveOffset != m_iEffectiveOffset)
                {
                    m_iEffectiveOffset = iEffectiveOffset;
                    SubItems[1].Text = Helpers.timestamp_as_string(m_earliestTime, m_iEffectiveOffset, false);
                    SubItems[2].Text = Helpers.timestamp_as_string(m_latestTime, m_iEffectiveOffset, false);
                }
            }
        }

        /// <summary>
        /// Orders rows by the value text using string.Compare, which is culture-sensitive by
        /// default. The result is negated for descending order.
        /// </summary>
        private class MyValueSorter : System.Collections.IComparer
        {
            bool m_ascending;

            public MyValueSorter(bool Ascending)
            {
                m_ascending = Ascending;
            }

            public bool Ascending
            {
                get
                {
                    return m_ascending;
                }
            }

            //compare two rows in the listview
            int System.Collections.IComparer.Compare(Object x, Object y)
            {
                // get the objects to compare for sorting
                context_attrib_report_window.DataListViewItem lieX = x as context_attrib_report_window.DataListViewItem;
                // Every sorter casts both rows to DataListViewItem, because every row this window
                // adds is of that type.
                context_attrib_report_window.DataListViewItem lieY = y as context_attrib_report_window.DataListViewItem;

                // ok compare them and save the result
                int rv = string.Compare(lieX.Name, lieY.Name);
                // Descending order is produced by negating the ascending result, so equal rows
                // stay at 0 either way.
                if (!m_ascending)
                    rv = -rv;

                return rv;
            }
        }

        /// <summary>
        /// Orders rows by total message count. It uses an explicit three-way comparison of the
        /// unsigned counts, giving -1, 0 or 1.
        /// </summary>
        private class MyCountSorter : System.Collections.IComparer
        {
            bool m_ascending;

            public MyCountSorter(bool Ascending)
            {
                m_ascending = Ascending;
            }

            public bool Ascending
            {
                get
                {
                    return m_ascending;
                }
            }

            //compare two rows in the listview
            int System.Collections.IComparer.Compare(Object x, Object y)
            {
                // get the objects to compare for sorting
                context_attrib_report_window.DataListViewItem lieX = x as context_attrib_report_window.DataListViewItem;
                context_attrib_report_window.DataListViewItem lieY = y as context_attrib_report_window.DataListViewItem;

                // ok compare them and save the result
                int rv;

                // Example: counts 4 and 9 give -1 in ascending order and 1 in descending order.
                if (lieX.count == lieY.count)
                {
                    rv = 0;
                }
                else if (lieX.count < lieY.count)
                {
                    rv = -1;
                }
                else
                {
                    rv = 1;
                }

                if (!m_ascending)
                    rv = -rv;

                return rv;
            }
        }

        private class MyWarningsSorter : System.Collections.IComparer
        {
            bool m_ascending;

            public MyWarningsSorter(bool Ascending)
            {
                m_ascending = Ascending;
            }

            public bool Ascending
            {
                get
                {
                    return m_ascending;
                }
            }

            //compare two rows in the listview
            int System.Collections.IComparer.Compare(Object x, Object y)
            {
                // get the objects to compare for sorting
                context_attrib_report_window.DataListViewItem lieX = x as context_attrib_report_window.DataListViewItem;
                context_attrib_report_window.DataListViewItem lieY = y as context_attrib_report_window.DataListViewItem;

                // ok compare them and save the result
                int rv;

                if (lieX.warnings_count == lieY.warnings_count)
                {
                    rv = 0;
                }
                else if (lieX.warnings_count < lieY.warnings_count)
                {
                    rv = -1;
                }
                else
                {
                    rv = 1;
                }

                if (!m_ascending)
                    rv = -rv;

                return rv;
            }
        }

        private class MyErrorsSorter : System.Collections.IComparer
        {
            bool m_ascending;

            public MyErrorsSorter(bool Ascending)
            {
                m_ascending = Ascending;
            }

            public bool Ascending
            {
                get
                {
                    return m_ascending;
                }
            }

            //compare two rows in the listview
            int System.Collections.IComparer.Compare(Object x, Object y)
            {
                // get the objects to compare for sorting
                context_attrib_report_window.DataListViewItem lieX = x as context_attrib_report_window.DataListViewItem;
                context_attrib_report_window.DataListViewItem lieY = y as context_attrib_report_window.DataListViewItem;

                // ok compare them and save the result
                int rv;

                if (lieX.errors_count == lieY.errors_count)
                {
                    rv = 0;
                }
                else if (lieX.errors_count < lieY.errors_count)
                {
                    rv = -1;
                }
                else
                {
                    rv = 1;
                }

                if (!m_ascending)
                    rv = -rv;

                return rv;
            }
        }

        /// <summary>
        /// Orders rows by how many distinct values they hold for one related attribute column. The
        /// column index is given when the sorter is created, because these columns are added at run
        /// time.
        /// </summary>
        private class MyRelatedAttributeSorter : System.Collections.IComparer
        {
            bool m_ascending;
            int m_sortingColumn;

            public MyRelatedAttributeSorter(bool Ascending, int SortingColumn)
            {
                m_ascending = Ascending;
                m_sortingColumn = SortingColumn;
            }

            public bool Ascending
            {
                get
                {
                    return m_ascending;
                }
            }

            //compare two rows in the listview
            int System.Collections.IComparer.Compare(Object x, Object y)
            {
                // get the objects to compare for sorting
                context_attrib_report_window.DataListViewItem lieX = x as context_attrib_report_window.DataListViewItem;
                context_attrib_report_window.DataListViewItem lieY = y as context_attrib_report_window.DataListViewItem;

                // Related columns begin after the six fixed ones. Example: a click on column 7
                // sorts by related list index 1.
                int attributeColumn = m_sortingColumn - 6;

                // ok compare them and save the result
                int rv;

                // The size of the row's accumulated distinct set is the same number its related
                // column displays.
                if (lieX.m_relatedAttributesValues[attributeColumn].Count == lieY.m_relatedAttributesValues[attributeColumn].Count)
                {
                    rv = 0;
                }
                else if (lieX.m_relatedAttributesValues[attributeColumn].Count < lieY.m_relatedAttributesValues[attributeColumn].Count)
                {
                    rv = -1;
                }
                else
                {
                    rv = 1;
                }

                if (!m_ascending)
                    rv = -rv;

                return rv;
            }
        }

        /// <summary>
        /// Orders rows by first-seen time using MessageTimestamp's is_equal_to and is_less_than.
        /// </summary>
        private class MyFirstTimeSorter : System.Collections.IComparer
        {
            bool m_ascending;

            public MyFirstTimeSorter(bool Ascending)
            {
                m_ascending = Ascending;
            }

            public bool Ascending
            {
                get
                {
                    return m_ascending;
                }
            }

            //compare two rows in the listview
            int System.Collections.IComparer.Compare(Object x, Object y)
            {
                // get the objects to compare for sorting
                context_attrib_report_window.DataListViewItem lieX = x as context_attrib_report_window.DataListViewItem;
                context_attrib_report_window.DataListViewItem lieY = y as context_attrib_report_window.DataListViewItem;

                // ok compare them and save the result
                int rv;

                // Equality is tested first, so equal times give 0 and only then does is_less_than
                // decide the order.
                if (lieX.earliest_time.is_equal_to(lieY.earliest_time))
                    rv = 0;
                else if (lieX.earliest_time.is_less_than(lieY.earliest_time))
                    rv = -1;
                else
                {
                    rv = 1;
                }
                
                if (!m_ascending)
                    rv = -rv;                    
   
                return rv;
             }
        }

        /// <summary>
        /// Orders rows by last-seen time, in the same way as MyFirstTimeSorter.
        /// </summary>
        private class MyLastTimeSorter : System.Collections.IComparer
        {
            bool m_ascending;

            public MyLastTimeSorter(bool Ascending)
            {
                m_ascending = Ascending;
            }

            public bool Ascending
            {
                get
                {
                    return m_ascending;
                }
            }

            //compare two rows in the listview
            int System.Collections.IComparer.Compare(Object x, Object y)
            {
                // get the objects to compare for sorting
                context_attrib_report_window.DataListViewItem lieX = x as context_attrib_report_window.DataListViewItem;
                context_attrib_report_window.DataListViewItem lieY = y as context_attrib_report_window.DataListViewItem;

                // ok compare them and save the result
                int rv;

                // Compares latest_time, the highest timestamp merged into each row.
                if (lieX.latest_time.is_equal_to(lieY.latest_time))
                    rv = 0;
                else if (lieX.latest_time.is_less_than(lieY.latest_time))
                    rv = -1;
                else
                {
                    rv = 1;
                }

                if (!m_ascending)
                    rv = -rv;

                return rv;
            }
        }

        #endregion

        // window members

        private ILogReader m_logReader = null;
        /// <summary>
        /// The attribute whose values are being reported. It must be set through
        /// context_attribute_def before the handle is created, because OnHandleCreated and the
        /// worker thread read its id and description.
        /// </summary>
        private BinLogContextAttribute m_contextAttribute = null;
        /// <summary>
        /// Holds the current worker thread. OnLogThreadExited resets it to null once the thread has
        /// signalled that it has finished.
        /// </summary>
        private System.Threading.Thread m_workThread = null;
        private String m_logTitle = String.Empty;
        /// <summary>
        /// These delegate and event pairs carry results from the worker thread to the UI thread
        /// through BeginInvoke. Handlers are attached in OnHandleCreated.
        /// </summary>
        delegate void NewDataPointHandler(Object sender, List<AttribData> dataPoints);
        private event NewDataPointHandler m_NewDataPoint;
        delegate void LogThreadExitedHandler(Object sender, System.EventArgs e);
        private event LogThreadExitedHandler m_LogThreadExited;
        delegate void InterfaceMessageHandler(Object sender, String Message);
        private event InterfaceMessageHandler m_InterfaceMessage;
        /// <summary>
        /// Shared cancel flag between the UI thread and the reader. cancel_operation stops a read
        /// in progress, and startWorkerThread resets the flag before each new scan.
        /// </summary>
        private ReaderControl m_readerControl = new ReaderControl();
        /// <summary>
        /// Column of the current sort, or -1. listView1_ColumnClick compares against it to decide
        /// whether a click reverses the order.
        /// </summary>
        private int m_iCurrentSortColumn = -1;
        MDIMainForm m_mainForm;
        /// <summary>
        /// The offset actually in use, chosen by NewTimeZoneSetting from the user's zone, the log's
        /// zone or zero for UTC.
        /// </summary>
        private int m_iEffectiveZoneOffset;
        private int m_iMyZoneOffset;
        private int m_iLogZoneOffset;
        private LogWindow m_OwnerLogWindow = null;
        /// <summary>
        /// Attribute id for each related column, in the order the columns were added. Entry k
        /// belongs to list column 6 + k.
        /// </summary>
        private List<int> m_displayableCountColumnToAttributeId = new List<int>();
        // bool to indicate if the thread needs to be restarted (new attributes counted)
        bool m_threadRestartRequested = false;

        ToolStripMenuItem m_contextMenuJumpFirst;
        ToolStripMenuItem m_contextMenuJumpLast;
        ToolStripMenuItem m_contextMenuAddToFilter;
        ToolStripMenuItem m_contextMenuRefresh;
        ToolStripMenuItem m_contextMenuAddRelated;
        /// <summary>
        /// Records which related attributes were already added, so the dropdown can leave them out.
        /// </summary>
        RelatedAttributes m_relatedAttributes = new RelatedAttributes();

        // members supporting the "search" function

        private String m_SearchDlgLastText = String.Empty;
        /// <summary>
        /// Compiled only when the last search used regex mode. is_search_match reads it only in
        /// that mode.
        /// </summary>
        private System.Text.RegularExpressions.Regex m_SearchDlgLastRegex = null;
        LogFilterOnString.EMatchModeFlag m_SearchDlgLastModeFlags = LogFilterOnString.EMatchModeFlag.eMatchModeNone_SearchDefaults;
        LogFilterOnString.EMatchFormatFlag m_SearchDlgLastFormatFlags = LogFilterOnString.EMatchFormatFlag.eMatchFormatNone_SearchDefaults;

        // cached list view items to reduce cost of repeated insertions
        SortedDictionary<string, ListViewItem> m_lviCache = new SortedDictionary<string, ListViewItem>();
        /// <summary>
        /// Bookmark of the last message the worker processed. A refresh resumes after it, and it is
        /// reset to null to rescan from the beginning.
        /// </summary>
        BinLogBookmark m_lastBookmarkSeen = null;
        /// <summary>
        /// Busy from startWorkerThread until OnLogThreadExited sets it back to Idle. Refresh and
        /// the context menu use it to avoid starting a second worker.
        /// </summary>
        EWorkState m_workState = EWorkState.eWorkState_Idle;

       /// <summary>
       /// All context attribute definitions of the log, used to fill the related-attribute dropdown
       /// and to map a menu tag back to a definition.
       /// </summary>
       internal List<BinLogContextAttribute> m_logContextAttributeDefs = new List<BinLogContextAttribute>();

        /// <summary>
        /// Only wires event handlers and stores the attribute definitions. Columns, titles and the
        /// first scan wait until the handle is created.
        /// </summary>
        public context_attrib_report_window(List<BinLogContextAttribute> attributes)
        {
            InitializeComponent();
            this.HandleCreated += new EventHandler(OnHandleCreated);
            this.FormClosed += new FormClosedEventHandler(OnFormClosed);
            this.Deactivate += new EventHandler(OnDeactivate);
            this.Activated += new EventHandler(OnActivated);
            // The toolbar buttons are passed here together with the activate and deactivate
            // handlers that move them onto the parent toolbar and off it again.
            MDIMainForm.SyncToolbarWithActiveChild(this, listView1, jumpFirstToolStripButton, OnActivated, OnDeactivate);

            // add event handlers that aren't done graphically
            refreshReportToolStripMenuItem.Click += new EventHandler(refreshReportToolStripMenuItem_Click);
            addRelatedToolStripMenuItem.Click += new EventHandler(addRelatedToolStripMenuItem_Click);
            addRelatedToolStripMenuItem.DropDownOpening += new EventHandler(addRelatedToolStripMenuItem_DropDownOpening);
            // A "(none)" placeholder is added so the submenu has an item before its first
            // DropDownOpening rebuilds the list.
            addRelatedToolStripMenuItem.DropDownItems.Add(new ToolStripMenuItem("(none)"));
            searchToolStripMenuItem.DropDownOpening += new EventHandler(searchToolStripMenuItem_DropDownOpening);
            searchJumpEarliestToolStripMenuItem.Click += new EventHandler(searchJumpEarliestToolStripMenuItem_Click);
            searchJumpLatestToolStripMenuItem.Click += new EventHandler(searchJumpLatestToolStripMenuItem_Click);
            jumpFirstToolStripButton.Click += new EventHandler(searchJumpEarliestToolStripMenuItem_Click);
            jumpLastToolStripButton.Click += new EventHandler(searchJumpLatestToolStripMenuItem_Click);
            refreshLogToolStripButton.Click += new EventHandler(refreshReportToolStripMenuItem_Click);
            listView1.ColumnClick += new ColumnClickEventHandler(listView1_ColumnClick);
            // The list is kept by reference, not copied.
            m_logContextAttributeDefs = attributes;
        }

        /// <summary>
        /// Runs once the window handle exists. It fills in the titles, builds the fixed six
        /// columns, applies the time zone, hooks the worker events, builds the context menu and
        /// starts the first scan.
        /// </summary>
        private void OnHandleCreated(Object sender, System.EventArgs e)
        {
            // NewTimeZoneSetting reads configuration through m_mainForm, so the form is expected
            // to be an MDI child of an MDIMainForm when its handle is created.
            m_mainForm = this.MdiParent as MDIMainForm;

            // The designer text "Context Attribute {0} Report" is used as a format string here,
            // and the attribute's description fills the placeholder.
            this.Text = String.Format(this.Text, m_contextAttribute.description());

            labelMain.Text = String.Format("Usages of context attribute {0} in {1}:", m_contextAttribute.description(), m_logTitle);

            // Columns 0 to 5 are fixed here. Related attribute columns are appended after them, so
            // every index from 6 upward belongs to a related attribute.
            listView1.Columns.Clear();
            listView1.Columns.Add("Value", 150);
            listView1.Columns.Add("First Seen", 80);
            listView1.Columns.Add("Last Seen", 80);
            listView1.Columns.Add("Count", 60);
            listView1.Columns[3].TextAlign = HorizontalAlignment.Right;
            listView1.Columns.Add("Warnings", 60);
            listView1.Columns[4].TextAlign = HorizontalAlignment.Right;
            listView1.Columns.Add("Errors", 60);
            listView1.Columns[5].TextAlign = HorizontalAlignment.Right;
            listView1.FullRowSelect = true;
            // Called after the columns exist, because it renames columns 1 and 2.
            NewTimeZoneSetting();


            // The handlers are attached before startWorkerThread, so the first BeginInvoke from
            // the worker always has a target.
            m_NewDataPoint += new NewDataPointHandler(OnNewDataPoint);
            m_LogThreadExited += new LogThreadExitedHandler(OnLogThreadExited);
            m_InterfaceMessage += new InterfaceMessageHandler(OnInterfaceMessage);

            // The context menu is created here because it takes images from the resources object
            // that InitializeComponent sets up.
            CreateContextMenu();
            startWorkerThread();
        }

        /// <summary>
        /// Places this window's jump and refresh buttons on the MDI parent's toolbar while the
        /// window is active.
        /// </summary>
        private void OnActivated(Object sender, System.EventArgs e)
        {
            // insert tool strip buttons after last item
            MDIMainForm MDIparent = this.MdiParent as MDIMainForm;

            if (MDIparent != null)
            {
                // Scans from the end for the last separator. Example: items [A, Sep, B, C] stop at
                // index 1, so the buttons go in at 2, 3 and 4, right after the separator.
                int i = MDIparent.toolStrip.Items.Count - 1;
                // The empty loop body only moves i. It stops at index 0 or at the first separator
                // found scanning backward.
                for (; (i > 0) && !(MDIparent.toolStrip.Items[i] is ToolStripSeparator); i--) ;
                // With no separator past index 0, the buttons go in before the last item. Example:
                // [A, B, C] gives i = 2, just before C.
                if (i <= 0)
                {
                    i = MDIparent.toolStrip.Items.Count - 1;
                }
                else
                {
                    // Moves the insertion point to just past the separator that was found.
                    i++;
                }
                jumpFirstToolStripButton.Checked = false;
                jumpLastToolStripButton.Checked = false;
                // The same button instances move onto the MDI toolbar when the form is activated.
                // OnDeactivate removes these instances, as other windows' buttons can bear the
                // same names.
                MDIparent.toolStrip.Items.Insert(i, jumpFirstToolStripButton);
                MDIparent.toolStrip.Items.Insert(i + 1, jumpLastToolStripButton);
                MDIparent.toolStrip.Items.Insert(i + 2, refreshLogToolStripButton);
            }
        }

        /// <summary>
        /// Removes the same three button instances that OnActivated inserted, by reference.
        /// </summary>
        private void OnDeactivate(Object sender, System.EventArgs e)
        {
            // remove the buttons that were inserted after last item
            MDIMainForm MDIparent = (this.MdiParent as MDIMainForm) ;

            if (MDIparent != null)
            {
                MDIparent.toolStrip.Items.Remove(refreshLogToolStripButton);
                MDIparent.toolStrip.Items.Remove(jumpFirstToolStripButton);
                MDIparent.toolStrip.Items.Remove(jumpLastToolStripButton);
            }
        }

        /// <summary>
        /// Builds the list's right-click menu. ContextMenuStrip_Opening sets which of its items are
        /// enabled each time it opens.
        /// </summary>
        private void CreateContextMenu()
        {
            // A new ContextMenuStrip is created each time this runs, and OnHandleCreated calls it
            // once.
            listView1.ContextMenuStrip = new ContextMenuStrip();
            listView1.ContextMenuStrip.Opening += new CancelEventHandler(ContextMenuStrip_Opening);

            m_contextMenuJumpFirst = new ToolStripMenuItem("Jump to &First Seen Time", ((System.Drawing.Image)(resources.GetObject("jumpFirstAttribute.Image"))), new EventHandler(searchJumpEarliestToolStripMenuItem_Click));
            m_contextMenuJumpLast = new ToolStripMenuItem("Jump to &Last Seen Time", ((System.Drawing.Image)(resources.GetObject("jumpLastAttribute.Image"))), new EventHandler(searchJumpLatestToolStripMenuItem_Click));
             m_contextMenuAddToFilter = new ToolStripMenuItem("&Add Context Value To Filter", null, new EventHandler(searchAddValueToFilter_Click));
            m_contextMenuRefresh = new ToolStripMenuItem("&Refresh Display", ((System.Drawing.Image)(resources.GetObject("refreshNowToolStripButton.Image"))), new EventHandler(refreshReportToolStripMenuItem_Click));
             m_contextMenuAddRelated = new ToolStripMenuItem("Add Related Attribute &Count", null, new EventHandler(addRelatedToolStripMenuItem_Click));
            // Cyan is the transparent colour for these resource images, the same as for the
            // designer's menu items.
            m_contextMenuJumpFirst.ImageTransparentColor = System.Drawing.Color.Cyan;
            m_contextMenuJumpLast.ImageTransparentColor = System.Drawing.Color.Cyan;
            m_contextMenuRefresh.ImageTransparentColor = System.Drawing.Color.Cyan;

            // m_contextMenuAddRelated is created above but not added to this menu.
            listView1.ContextMenuStrip.Items.Add(m_contextMenuJumpFirst);
            listView1.ContextMenuStrip.Items.Add(m_contextMenuJumpLast);
            listView1.ContextMenuStrip.Items.Add(m_contextMenuAddToFilter);
            listView1.ContextMenuStrip.Items.Add(m_contextMenuRefresh);
       }

        /// <summary>
        /// Unlinks from the owner log window, cancels any read in progress, then closes and
        /// disposes the reader. Each stage has its own catch, so a failure in the first does not
        /// stop the cleanup.
        /// </summary>
        private void OnFormClosed(Object sender, FormClosedEventArgs e)
        {
            try
            {
                if (m_OwnerLogWindow != null)
                {
                    m_OwnerLogWindow.UnlinkContextAttribReportWindow(this);
                }
            }
            catch (Exception)
            {
                // ok, try to soldier on
            }
            // we must stop the reader in our background thread if one happens to be sitting in a read operation
            m_readerControl.cancel_operation();

            // The reader is closed differently by concrete type: a LogReader only if is_open
            // reports true, a MergingLogReader always. Then Dispose runs and the field is cleared,
            // so a later close does not dispose it twice.
            try
            {
                if (m_logReader != null)
                {
                    if (m_logReader is LogReader)
                    {
                        // terminate any seek operation in progress
                        if ((m_logReader as LogReader).is_open())
                        {
                            (m_logReader as LogReader).close();
                        }
                    }
                    else if (m_logReader is MergingLogReader)
                    {
                            (m_logReader as MergingLogReader).close();
                    }
                    m_logReader.Dispose();
                    m_logReader = null;
                }
            }
            catch (Exception)
            {
                // the log file may have gone away underneath us, just shrug it off.
            }
        }

        /// <summary>
        /// Sets the log name shown in the heading label. It must be called before the handle is
        /// created to appear there.
        /// </summary>
        public void set_log_title(String title)
        {
            m_logTitle = title;
        }

        /// <summary>
        /// Sets the reader the worker thread scans. It must be set before the handle is created,
        /// because OnHandleCreated starts the first scan.
        /// </summary>
        public void set_log_reader(ILogReader reader)
        {
            m_logReader = reader;
        }

        /// <summary>
        /// The attribute being reported on. It must be set before the handle is created.
        /// </summary>
        public BinLogContextAttribute context_attribute_def
        {
            get
            {
                return m_contextAttribute;
            }

            set
            {
                m_contextAttribute = value;
            }
        }

        /// <summary>
        /// Chooses the display offset from the configured time zone option, tags the two time
        /// column headers with L, C or U, and re-renders every row's times.
        /// </summary>
        public void NewTimeZoneSetting()
        {
            // Any option outside the three cases leaves the offset and the headers unchanged, but
            // the rows are still refreshed with the current offset.
            TimeZoneViewOption zoneOption = m_mainForm.Config.mainConfig.TimeZoneOption;
           switch (zoneOption)
            {
                case TimeZoneViewOption.eTimeZoneMyLocal:
                    m_iEffectiveZoneOffset = m_iMyZoneOffset;
                    listView1.Columns[1].Text = "First Seen (L)";
                    listView1.Columns[2].Text = "Last Seen (L)";
                    break;

                case TimeZoneViewOption.eTimeZoneLogLocal:
                    m_iEffectiveZoneOffset = m_iLogZoneOffset;
                    listView1.Columns[1].Text = "First Seen (C)";
                    listView1.Columns[2].Text = "Last Seen (C)";
                    break;

                case TimeZoneViewOption.eTimeZoneUTC:
                    m_iEffectiveZoneOffset = 0;
                    listView1.Columns[1].Text = "First Seen (U)";
                    listView1.Columns[2].Text = "Last Seen (U)";
                    break;
            }

            // DataListViewItem.new_time_zone skips rows already at this offset, so only the rows
            // that change are rewritten.
            foreach (DataListViewItem item in listView1.Items)
            {
                item.new_time_zone(m_iEffectiveZoneOffset);
            }
        }

        /// <summary>
        /// Setting the owner also copies its local and log time zone offsets. Without an owner, the
        /// jump and filter actions stay disabled.
        /// </summary>
        public LogWindow OwnerLogWindow
        {
            get
            {
                return m_OwnerLogWindow;
            }

            set
            {
                m_OwnerLogWindow = value;
                if (m_OwnerLogWindow != null)
                {
                    // The offsets are copied once when the owner is set, so NewTimeZoneSetting
                    // uses these stored values.
                    m_iMyZoneOffset = m_OwnerLogWindow.MyTimeZoneOffset;
                    m_iLogZoneOffset = m_OwnerLogWindow.LogTimeZoneOffset;
                }
            }
        }

        // method that runs in separate thread reading log file & posting messages to parent.
        private void LogWorkerThread() 
        {
            // Scan loop of the worker thread. ArgumentOutOfRangeException serves as the internal
            // stop signal for a failed seek or a cancel, and every exit path ends by posting
            // m_LogThreadExited to the UI thread.
            ILogReader reader = null;
            LogMessage msg;
            try
            {
                reader = m_logReader;
                msg = new LogMessage();
                // With no bookmark the scan starts at the first message. Otherwise it resumes at
                // the last message seen and steps past it, so that message is not counted twice.
                if (m_lastBookmarkSeen == null)
                {
                    if (!reader.seek_first(msg, m_readerControl))
                    {
                        throw new System.ArgumentOutOfRangeException();
                    }
                }
                else
                {
                    // If the saved position can no longer be reached, the user is warned and the
                    // scan ends without reading anything.
                    if (!reader.seek_bookmark(m_lastBookmarkSeen, msg, m_readerControl))
                    {
                        String show = "An internal error occurred while seeking to the more recently seen log position. Some data may not be accurate.";
                        try
                        {
                            this.BeginInvoke(m_InterfaceMessage, new Object[] { this, show });
                        }
                        catch (Exception)
                        {
                        }
                        throw new System.ArgumentOutOfRangeException();
                    }
                    // ok, move next to load the data we last saw!
                    if (!reader.next(msg, m_readerControl))
                    {
                        throw new System.ArgumentOutOfRangeException();
                    }
                }

                // Messages are aggregated here per value and handed to the UI thread in batches
                // rather than one by one.
                List<AttribData> bunchedData = new List<AttribData>();
                // Starting the timer 20 seconds in the past makes the first matching message post
                // its batch at once, so rows appear without waiting two seconds.
                DateTime lastUiInvokeCall = DateTime.Now - TimeSpan.FromSeconds(20);

                do
                {
                    // The bookmark is updated for every message, matching or not, so a refresh
                    // resumes exactly where this scan stopped.
                    m_lastBookmarkSeen = msg.bookmark();

                    ActiveAttributesVect_t attributeIdentifiers = msg.active_context_attributes;
                    ActiveAttributeValuesVect_t attributeValues = msg.active_context_attribute_values;
                    // Identifier and value vectors are walked in parallel up to the shorter
                    // length, so index i pairs an attribute with its value.
                    if (attributeIdentifiers.Count > 0 && attributeValues.Count > 0)
                    {
                        for (int i = 0; i < System.Math.Min(attributeIdentifiers.Count, attributeValues.Count); i++)
                        {
                            ContextAttribValRef attribId = attributeIdentifiers[i];
                            BinLogContextValue attribValue = attributeValues[i];

                           
                            // Only entries for the reported attribute start aggregation. All other
                            // active attributes are read only as possible related values.
                            if (attribId.attrib_id() == m_contextAttribute.id())
                            {
                                // The value's text form is the grouping key. Example: two messages
                                // whose values print as "7" fall into the same AttribData and the
                                // same row.
                                String s = attribValue.ToString();
                                // Walk through our ARRAY of data points, add one for this value.
                                AttribData ad = null;
                                // A linear search over the batch. It stays small, because a new
                                // list starts after every post.
                                foreach (AttribData iter in bunchedData)
                                {
                                    if (iter.value == s)
                                    {
                                        ad = iter;
                                        break;
                                    }
                                }
                                // An existing value adds to its counts and widens its time range.
                                // A new value creates an AttribData whose low and high times are
                                // both this message's time.
                                if (ad != null)
                                {
                                    ad.count++;
                                    // A message counts as either a warning or an error, never
                                    // both, based on user_msg_type.
                                    if (msg.user_msg_type() == EUserMsgSubtype.eUserMsgSubtypeWarning)
                                    {
                                        ad.warningCount++;
                                    }
                                    else if (msg.user_msg_type() == EUserMsgSubtype.eUserMsgSubtypeError)
                                    {
                                        ad.errorCount++;
                                    }
                                    MessageTimestamp ts = msg.timestamp();
                                    // Strict comparisons keep the first message seen at an equal
                                    // time as the bookmark for both ends.
                                    if (ts.is_less_than(ad.timestampLo))
                                    {
                                        ad.timestampLo = new MessageTimestamp(ts);
                                        ad.bookmarkLo = msg.bookmark();
                                    }
                                    if (ts.is_greater_than(ad.timestampHi))
                                    {

                                        ad.timestampHi = new MessageTimestamp(ts);
                                        ad.bookmarkHi = msg.bookmark();
                                    }
                                }
                                else
                                {
                                    // add a new data point for this value
                                    ad = new AttribData();
                                    // Copies of the timestamp are stored, built from
                                    // msg.timestamp() through the MessageTimestamp constructor.
                                    ad.timestampLo = new MessageTimestamp(msg.timestamp());
                                    ad.timestampHi = new MessageTimestamp(msg.timestamp());
                                    ad.value = s;
                                    ad.bookmarkLo = msg.bookmark();
                                    ad.bookmarkHi = msg.bookmark();
                                    ad.count = 1;

                                    // Example: a first message of warning type starts the data
                                    // point with count 1, warningCount 1 and errorCount 0.
                                    ad.warningCount = (msg.user_msg_type() == EUserMsgSubtype.eUserMsgSubtypeWarning)? (UInt64)1:(UInt64)0;  // initialize to appropriate aggregate info
                                    ad.errorCount = (msg.user_msg_type() == EUserMsgSubtype.eUserMsgSubtypeError)? (UInt64)1:(UInt64)0;
                                    bunchedData.Add(ad);
                                }

                                // make sure there is a placeholder for every related attribute being counted
                                while (ad.relatedAttributesValues.Count < m_displayableCountColumnToAttributeId.Count)
                                {
                                    // A placeholder list is added for every related column, so
                                    // indices up to the column count exist even when this message
                                    // has none of those attributes.
                                    ad.relatedAttributesValues.Add(new List<String>());
                                }

                                // ok, add in info about related attribute values by checking all (other)active attributes versus our
                                // list of related attributes

                                for (int j = 0; j < System.Math.Min(attributeIdentifiers.Count, attributeValues.Count); j++)
                                {
                                    // Each active attribute is compared with every related column
                                    // id. A hit stores its value text once per batch, then moves
                                    // on to the next active attribute.
                                    ContextAttribValRef relatedAttribId = attributeIdentifiers[j];
                                    for (int k = 0; k < m_displayableCountColumnToAttributeId.Count; k++)
                                    {   // is our user's related attribute id column found in the active message?
                                        // A related column whose attribute is absent from this
                                        // message keeps its list unchanged, so it adds nothing to
                                        // the distinct count.
                                        if (relatedAttribId.attrib_id() == m_displayableCountColumnToAttributeId[k])
                                        {
                                            // Related values are compared by their text form, the
                                            // same as the main value.
                                            String extraIdentifier = attributeValues[j].ToString();
                                            // already tracked, can break out of loop
                                            if (ad.relatedAttributesValues[k].Contains(extraIdentifier))
                                                break;
                                            // not tracked, add to list of unique values
                                            ad.relatedAttributesValues[k].Add(extraIdentifier);
                                            // Only the first related column with this id receives
                                            // the value.
                                            break;
                                        }
                                    }
                                }

                                // commit this bunch to the UI at most every 2 seconds
                                TimeSpan elapsedWaitTime = DateTime.Now - lastUiInvokeCall;
                                // Batches go out at most every two seconds, so the UI thread does
                                // not receive a BeginInvoke for every message.
                                if (elapsedWaitTime.TotalSeconds >= 2.0)
                                {
                                    // BeginInvoke returns without waiting, so the UI thread may
                                    // read this list later.
                                    this.BeginInvoke(m_NewDataPoint, new Object[] { this, bunchedData });
                                    // The thread starts a fresh list instead of clearing the
                                    // posted one, which the UI thread may still be reading.
                                    bunchedData = new List<AttribData>();
                                    lastUiInvokeCall = DateTime.Now;
                                }
                                // Only the first entry for the reported attribute in a message is
                                // counted, so one message adds at most one to the totals.
                                break;  // not continued  match only one time per message
                            }
                        }
                    }
                    // don't waste time in this thread when we've been canceled by UI thread
                    if (m_readerControl.is_cancel_operation_set())
                    {
                        // The cancel flag is checked once per message. When it is set, the thread
                        // leaves through the same exception path as a failed seek.
                        throw new System.ArgumentOutOfRangeException();
                    }
                }
                while (reader.next(msg, m_readerControl));
                // since we are at end of file, force a last UI invoke conditionally
                if (bunchedData.Count > 0)
                {
                    // Anything gathered since the last post is sent once the reader reports no
                    // more messages. An empty batch is not posted.
                    this.BeginInvoke(m_NewDataPoint, new Object[] { this, bunchedData });
                }
            }
            catch (System.ArgumentOutOfRangeException)
            {
                // allow to shut down
            }
            catch (System.OverflowException)
            {
                // put up a warning too
                try
                {
                    // Posts the out-of-order warning to the UI thread with the two arguments the
                    // delegate takes.
                    this.BeginInvoke(m_InterfaceMessage, new Object[] { this, LogWindow.GetTimeOutOfOrderWarning() });
                }
                catch (System.ObjectDisposedException)
                {
                }
                catch (Exception)
                {
                    // parent window/application is closing
                    // nothing the worker thread can do, shut down
                }
            }
            catch (ObjectDisposedException)
            {
                // ok, window just closed, accept rudeness
            }
            catch (Exception e)
            {
                // Any other failure is shown to the user together with the exception message, and
                // then the thread still signals that it has exited.
                String show = String.Format("{0}\n{1}", "An internal error occurred while processing the log.  Some data may not be accurate.", e.Message);
                try
                {
                    this.BeginInvoke(m_InterfaceMessage, new Object[] { this, show });
                }
                catch (Exception)
                {
                }
            }
            try
            {
                 // Posted on every exit path, so the UI returns to Idle and a requested restart
                 // can begin. A failure here, for example from a closed window, is ignored.
                 this.BeginInvoke(m_LogThreadExited, new Object[] { this, new System.EventArgs()});   
            }
           catch (Exception)
            {
            }     
        }

        /// <summary>
        /// Runs on the UI thread. It merges a batch into the rows, creating a row for each new
        /// value and calling increment for values already shown.
        /// </summary>
        private void OnNewDataPoint(Object sender, List<AttribData> dataPoints)
        {
            try
            {
                // Batches from a scan that was cancelled for a restart are dropped, so stale
                // results do not mix with the fresh scan that follows.
                if (m_threadRestartRequested) return;
                foreach (AttribData dataPoint in dataPoints)
                {
                    ListViewItem item = null;
                    // The cache maps value text to its row, so finding a row does not require a
                    // search through listView1.Items.
                    if (m_lviCache.TryGetValue(dataPoint.value, out item))
                    {
                        ((DataListViewItem)item).increment(dataPoint);
                    }
                    else
                    {
                        // A new row takes the current display offset, so its time columns match
                        // the existing rows.
                        item = listView1.Items.Add(new DataListViewItem(dataPoint, m_iEffectiveZoneOffset));
                        m_lviCache.Add(dataPoint.value, item);
                    }
                }

                // maintain a sorted list if the user sorted it
                if (listView1.ListViewItemSorter != null)
                {
                    // The list is re-sorted after each batch when a sort is active, so rows with
                    // changed counts move to their new place.
                    listView1.Sort();
                }
            }
            catch (Exception)
            {
                LogWindow.ShowStandardException("An internal error occurred while processing the log.  Some data may not be accurate.");
            } 
        }

        /// <summary>
        /// Starts a scan. The cancel flag is cleared first, or the new thread would stop at its
        /// first message, and the restart flag is cleared so its batches are accepted.
        /// </summary>
        private void startWorkerThread()
        {
            m_readerControl.reset_cancel_operation();
            m_threadRestartRequested = false;
            m_workThread = new Thread(this.LogWorkerThread) ;
            m_workThread.Start();
            // Thread.Sleep(0) gives up the rest of this thread's time slice, so the new worker can
            // start running.
            Thread.Sleep(0);
            toolStripStatusLabel.Text = "Working...";
            m_workState = EWorkState.eWorkState_Busy;
        }

        /// <summary>
        /// A refresh runs only while idle. It keeps the existing rows and bookmark, so only
        /// messages after the last one seen are added.
        /// </summary>
        private void refreshReportToolStripMenuItem_Click(Object sender, System.EventArgs e)
        {
            try
            {
                if (m_workState != EWorkState.eWorkState_Idle)
                {
                    // thread already running
                    return;
                }
                // start thread
                startWorkerThread();
            }
            catch (Exception exc)
            {
                LogWindow.ShowStandardException(exc, "An error occurred while refreshing the report");
            }
        }

        /// <summary>
        /// Linear lookup of a definition by id. Returns null when the log defines no such
        /// attribute.
        /// </summary>
        internal BinLogContextAttribute LookupContextAttributeForId(UInt16 id)
        {
            foreach (BinLogContextAttribute attDef in m_logContextAttributeDefs)
            {
                if (attDef.id() == id) return attDef;
            }
            return null;
        }

        /// <summary>
        /// Adds a column counting distinct values of the chosen attribute, then rebuilds the report
        /// from the start of the log, because earlier rows have no data for the new column.
        /// </summary>
        private void addRelatedToolStripMenuItem_Click(Object sender, System.EventArgs e)
        {
            // user has selected one of our submenu items
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            // The id comes from the menu item's Tag, which the dropdown sets to the id as text.
            UInt16 attributeId = Convert.ToUInt16(item.Tag);
            BinLogContextAttribute attDef = LookupContextAttributeForId(attributeId);
            // An id with no definition in the log adds nothing.
            if (attDef != null)
            {
                // visibly add a column for it
                m_relatedAttributes.add_attribute(attDef.id());
                // The new column goes last, so its index is 6 plus its position in
                // m_displayableCountColumnToAttributeId.
                listView1.Columns.Add(attDef.description(), 120);
                listView1.Columns[listView1.Columns.Count - 1].TextAlign = HorizontalAlignment.Right;
                // and remember which attribute this column counts
                m_displayableCountColumnToAttributeId.Add(attDef.id());
                // terminate any worker thread
                m_threadRestartRequested = true;
                // forces create new display list
                m_lviCache.Clear();
                // Rows and the cache are cleared together, so OnNewDataPoint creates fresh rows
                // instead of adding to stale ones.
                listView1.Items.Clear();
                // When idle, the rescan starts at once from the beginning. When busy, the running
                // scan is cancelled, and OnLogThreadExited sees the restart flag and starts again
                // from the beginning.
                if (m_workState == EWorkState.eWorkState_Idle)
                {
                    // no existing worker thread
                    // force from beginning of log
                    m_lastBookmarkSeen = null;
                    startWorkerThread();
                }
                else
                {
                    // terminates current worker, which will start a new worker
                    m_readerControl.cancel_operation();
                }

            }
        }

        /// <summary>
        /// Rebuilds the submenu each time it opens. It lists every defined attribute except the
        /// reported one and those already added, each with its id in Tag.
        /// </summary>
        private void addRelatedToolStripMenuItem_DropDownOpening(Object sender, System.EventArgs e)
        {
            // dropdown is about to be drawn
            try
            {
                // clear previous list of items
                addRelatedToolStripMenuItem.DropDownItems.Clear();

                // A log with no attribute definitions shows a single "(none)" item instead of an
                // empty submenu.
                if (m_logContextAttributeDefs.Count == 0)
                {
                    ToolStripMenuItem item = new ToolStripMenuItem("(none)");
                    addRelatedToolStripMenuItem.DropDownItems.Add(item);
                }
                else
                {
                    // Because already added attributes are left out here, add_attribute is never
                    // offered an id it already holds, which Dictionary.Add would reject.
                    foreach (BinLogContextAttribute attDef in m_logContextAttributeDefs)
                    {
                        // skip the attribute we are already tracking
                        if (attDef.id() != m_contextAttribute.id() && m_relatedAttributes.find(attDef.id()) == null)
                        {
                            // ok, the item in the list of cached attribute names isn't tracking anything currently
                            ToolStripMenuItem item = new ToolStripMenuItem(attDef.description(), null, new EventHandler(addRelatedToolStripMenuItem_Click));
                            // prepare to identify this specific attribute again
                            item.Tag = attDef.id().ToString();
                            // add to menu
                            addRelatedToolStripMenuItem.DropDownItems.Add(item);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // in case of error, just don't show a dropdown
            }
        }

        /// <summary>
        /// Both jump items need exactly one selected row and an owner log window to jump in.
        /// </summary>
        private void searchToolStripMenuItem_DropDownOpening(Object sender, System.EventArgs e)
        {
            bool processed = (listView1.SelectedItems.Count == 1) && (m_OwnerLogWindow != null);
            searchJumpEarliestToolStripMenuItem.Enabled = processed;
            searchJumpLatestToolStripMenuItem.Enabled = processed;
        }

        /// <summary>
        /// Sets the context menu state each time it opens: the jumps need exactly one selection,
        /// the filter item needs at least one, and refresh needs the worker to be idle.
        /// </summary>
        private void ContextMenuStrip_Opening(Object sender, System.ComponentModel.CancelEventArgs e)
        {
            // context menu is about to be drawn, need to immediately determine enabled/disabled state
            try
            {
                if (sender is System.Windows.Forms.ContextMenuStrip)
                {
                    m_contextMenuJumpFirst.Enabled = false;
                    m_contextMenuJumpLast.Enabled = false;
                    m_contextMenuAddToFilter.Enabled = false;
                    m_contextMenuRefresh.Enabled = false;

                    bool processed = (listView1.SelectedItems.Count == 1) && (m_OwnerLogWindow != null);

                    m_contextMenuJumpFirst.Enabled = processed;
                    m_contextMenuJumpLast.Enabled = processed;

                    // Adding to the filter accepts several rows, unlike the jumps, because every
                    // selected value goes into one filter.
                    m_contextMenuAddToFilter.Enabled = (listView1.SelectedItems.Count > 0) && (m_OwnerLogWindow != null);

                    if (m_contextMenuAddToFilter.Enabled)
                    {
                        // Selected values are joined with commas for the label. Example: selecting
                        // "a" and "b" passes "a,b" to Helpers.Ellipsesify with a limit of 80,
                        // under the plural "Values".
                        System.Text.StringBuilder allSelectedNames = new System.Text.StringBuilder();
                        foreach (DataListViewItem item in listView1.SelectedItems)
                        {
                            if (allSelectedNames.Length > 0)
                                allSelectedNames.Append(",");
                            allSelectedNames.Append(item.Name);
                        }
                        m_contextMenuAddToFilter.Text = String.Format("&Add Context Value{0} '{1}' To Filter", listView1.SelectedItems.Count > 1 ? "s" : "", Helpers.Ellipsesify(allSelectedNames.ToString(), true, 80));
                    }
                    else
                    {
                        m_contextMenuAddToFilter.Text = "&Add Context Value To Filter";
                    }

                    // only allow refresh while the worker thread is idle
                    m_contextMenuRefresh.Enabled = (m_workState == EWorkState.eWorkState_Idle);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Jumps the owner log window to the selected row's first-seen time and brings that window
        /// to the front. It does nothing unless exactly one row is selected and an owner exists.
        /// </summary>
        private void searchJumpEarliestToolStripMenuItem_Click(Object sender, System.EventArgs e)
        {
            if (listView1.SelectedItems.Count == 1 && m_OwnerLogWindow != null)
            {
                // The type pattern also guards the cast, so a row of another type is ignored.
                if (listView1.SelectedItems[0] is DataListViewItem selected)
                {

                    // Jump to the earliest time seen
                    MessageTimestamp ts = selected.earliest_time;
                    m_OwnerLogWindow.JumpToTimestamp(ts, true);
                    m_OwnerLogWindow.Activate();
                }
            }
        }

        /// <summary>
        /// Counterpart of the earliest jump, using the row's latest_time.
        /// </summary>
        private void searchJumpLatestToolStripMenuItem_Click(Object sender, System.EventArgs e)
        {
            if (listView1.SelectedItems.Count == 1 && m_OwnerLogWindow != null)
            {
                if (listView1.SelectedItems[0] is DataListViewItem selected)
                {

                    // Jump to the latest time seen
                    MessageTimestamp ts = selected.latest_time;
                    m_OwnerLogWindow.JumpToTimestamp(ts, true);
                    m_OwnerLogWindow.Activate();
                }
            }
        }


        /// <summary>
        /// The backward and forward entry points differ only in the scan direction they pass to the
        /// shared dialog logic.
        /// </summary>
        internal void searchFindValueBackToolStripMenuItem_Click(Object sender, System.EventArgs e)
        {
            searchFindValueCommonToolStripMenuItem_Click(FilteredReader.EScanDirection.eScanDirection_Backward);
        }
        internal void searchFindValueToolStripMenuItem_Click(Object sender, System.EventArgs e)
        {
            searchFindValueCommonToolStripMenuItem_Click(FilteredReader.EScanDirection.eScanDirection_Forward);
        }

        /// <summary>
        /// Shows the find dialog, starting from the last text and flags. An accepted, non-empty
        /// search saves those settings, builds a regex when regex mode is on, and then runs the
        /// same search as "find again".
        /// </summary>
        private void searchFindValueCommonToolStripMenuItem_Click(FilteredReader.EScanDirection direction)
        {
            // prompt user for search String
            try
            {
                FindStringDialog dlg = new FindStringDialog();
                dlg.Icon = this.Icon;
                dlg.Text = "Find Context Attribute Value";
                dlg.SearchText = m_SearchDlgLastText;
                dlg.SearchDirection = direction;
                dlg.filterModeFlags = m_SearchDlgLastModeFlags;
                dlg.filterFormatFlags = m_SearchDlgLastFormatFlags;

                // Options that have no meaning for a list of values are disabled, and "whole word"
                // is relabelled to mean matching the whole value.
                dlg.DisableControls(LogFilterOnString.EMatchFormatFlag.eMatchFormatFlag_IncludeFuncName);
                dlg.DisableControls(LogFilterOnString.EMatchModeFlag.SameThread);
                dlg.UpdateControlText(LogFilterOnString.EMatchFormatFlag.eMatchFormatWholeWord, "match &whole word");

                // Cancelling the dialog, or accepting empty text, leaves every previous search
                // setting unchanged.
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    if ((dlg.SearchText != null) && (dlg.SearchText != String.Empty))
                    {
                        // save options for next search
                        m_SearchDlgLastText = dlg.SearchText;
                        m_SearchDlgLastModeFlags = dlg.filterModeFlags;
                        m_SearchDlgLastFormatFlags = dlg.filterFormatFlags;
                        // regular expression search
                        if (((m_SearchDlgLastModeFlags & LogFilterOnString.EMatchModeFlag.eMatchModeRegex) > 0))
                        {
                            // Compiled trades a slower build for faster repeated matches, and
                            // Singleline lets '.' match newlines inside a value.
                            RegexOptions ro = RegexOptions.Compiled | RegexOptions.Singleline;
                            if ((m_SearchDlgLastModeFlags & LogFilterOnString.EMatchModeFlag.eMatchModeIgnoreCase) > 0)
                            {
                                ro |= RegexOptions.IgnoreCase;
                            }
                            String SearchTextSource = m_SearchDlgLastText;
                            // if match whole word, anchor the expression
                            if ((m_SearchDlgLastFormatFlags & LogFilterOnString.EMatchFormatFlag.eMatchFormatWholeWord) > 0)
                            {
                                // Whole-value regex matching is done by anchoring both ends,
                                // adding only the anchors that are missing. Example: "abc" becomes
                                // "^abc$", and "^abc" gets only "$" added.
                                if (SearchTextSource[0] != '^')
                                {
                                    SearchTextSource = "^" + SearchTextSource;
                                }
                                if (SearchTextSource[SearchTextSource.Length - 1] != '$')
                                {
                                    SearchTextSource = SearchTextSource + "$";
                                }

                            }

                            // An invalid pattern throws here and is reported by the catch below,
                            // and the search does not run.
                            m_SearchDlgLastRegex = new Regex(SearchTextSource, ro);
                        }

                        // The direction the user left in the dialog is used, not the one the
                        // dialog opened with.
                        searchFindAgainCommonToolStripMenuItem_Click(dlg.SearchDirection);
                    }
                }
            }
            catch (Exception exc)
            {
                LogWindow.ShowStandardException(exc, "An error occurred.");
            }
        }

        /// <summary>
        /// Repeats the last search without showing the dialog, forward or backward.
        /// </summary>
        internal void searchFindAgainToolStripMenuItem_Click(Object sender, System.EventArgs e)
        {
            searchFindAgainCommonToolStripMenuItem_Click(FilteredReader.EScanDirection.eScanDirection_Forward);
        }
        internal void searchFindAgainBackToolStripMenuItem_Click(Object sender, System.EventArgs e)
        {
            searchFindAgainCommonToolStripMenuItem_Click(FilteredReader.EScanDirection.eScanDirection_Backward);
        }
        /// <summary>
        /// Searches the rows circularly from the focused row, selecting and focusing the first
        /// match, and beeps when no other row matches.
        /// </summary>
        private void searchFindAgainCommonToolStripMenuItem_Click(FilteredReader.EScanDirection eDirection) 
        {
            try
            {
            // An empty list beeps and returns at once.
            if (listView1.Items.Count == 0)
            {
                System.Media.SystemSounds.Beep.Play();
                return;
            }

            // With no previous search text, the find dialog opens instead of repeating.
            if (m_SearchDlgLastText == String.Empty)
            {
                // should not happen, since user can't get here without invoking the other first
                searchFindValueToolStripMenuItem_Click(this, new EventArgs());
                return;
            }
            
                // With a single row there is no other row to search.
                if (listView1.Items.Count == 1)
                {
                    return;
                }
                // With no focused row the search starts as if row 0 were focused, so row 0 itself
                // is not checked first.
                int currentLine = (listView1.FocusedItem != null) ? listView1.FocusedItem.Index : -1;
                if (currentLine == -1)
                {
                    currentLine = 0;
                }
                int iDirection = (eDirection == FilteredReader.EScanDirection.eScanDirection_Forward)? +1 : -1;


                // Checks every row except the starting one, iNumLines - 1 rows in all.
                for (int iNumLines = listView1.Items.Count, iSeconds = 0; iSeconds < iNumLines - 1; iSeconds++)
                {
                    // Adding iNumLines before the modulo keeps backward indices positive. Example
                    // with 5 rows from row 3: forward checks 4, 0, 1, 2, and backward checks 2, 1,
                    // 0, 4.
                    int iIndexToCheck = (currentLine + (iSeconds * iDirection) + iDirection + iNumLines) % iNumLines;
                    if (is_search_match(iIndexToCheck))
                    {
                        // found the match
                        // highlight only this row
                        foreach (ListViewItem item in listView1.Items)
                        {
                            // Every other row is deselected, so only the match remains selected.
                            item.Selected = ((item.Index == iIndexToCheck));
                        }

                        listView1.FocusedItem = listView1.Items[iIndexToCheck];
                        return;
                    }
                }
                // The beep means no row other than the starting one matched.
                System.Media.SystemSounds.Beep.Play();

            }
            catch (Exception e)
            {
                LogWindow.ShowStandardException(e, "An error occurred.");
            }
        }

        /// <summary>
        /// Tests one row's value text against the last search. Regex mode uses the compiled regex,
        /// whole word uses full equality, and otherwise a substring test is used, with case ignored
        /// when that flag is set.
        /// </summary>
        private bool is_search_match(int indx)
        {   // supports regex, whole value, or substring match
            String ourText = listView1.Items[indx].Text;

            bool is_matched = false;
            // Regex mode relies on the regex built when the dialog was accepted.
            if ((m_SearchDlgLastModeFlags & LogFilterOnString.EMatchModeFlag.eMatchModeRegex) > 0)
            {
                is_matched = m_SearchDlgLastRegex.IsMatch(ourText);
            }
            else
            {
                if ((m_SearchDlgLastFormatFlags & LogFilterOnString.EMatchFormatFlag.eMatchFormatWholeWord) > 0)
                {
                    bool bCaseInsens = ((m_SearchDlgLastModeFlags & LogFilterOnString.EMatchModeFlag.eMatchModeIgnoreCase) > 0);
                    // String.Compare with a bool ignoreCase flag tests equality of the whole
                    // value. Example: "Abc" matches "abc" only when ignore case is set.
                    is_matched = (String.Compare(m_SearchDlgLastText, ourText, bCaseInsens) == 0);
                }
                else
                {
                    StringComparison sc = StringComparison.CurrentCulture ;
                    if ((m_SearchDlgLastModeFlags & LogFilterOnString.EMatchModeFlag.eMatchModeIgnoreCase) > 0)
                    {
                        sc = StringComparison.CurrentCultureIgnoreCase;
                    }
                    // A substring match under current-culture rules. Example: "bc" matches the
                    // value "abcd".
                    is_matched = (ourText.IndexOf(m_SearchDlgLastText, sc) > -1);
                }
            }
            return is_matched;
        }

        /// <summary>
        /// Copies the selected rows, or the focused row when nothing is selected, as tab-separated
        /// text with one line per row, including the related count columns.
        /// </summary>
        internal void copyToolStripMenuItem_Click(Object sender, System.EventArgs e)
        {
            try
            {
                if (listView1.Items.Count == 0)
                {
                    return;
                }
                // With no selection and no focused row there is nothing to copy.
                if (listView1.SelectedIndices.Count == 0 && (listView1.FocusedItem == null || listView1.FocusedItem.Index == -1))
                {
                    return;
                }
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                DataObject dob = new DataObject();
                if (listView1.SelectedIndices.Count > 0)
                {

                    foreach (ListViewItem lvItem in listView1.SelectedItems)
                    {
                        // Each cell is followed by a tab, including the last one, before the line
                        // break.
                        foreach (ListViewItem.ListViewSubItem subItem in lvItem.SubItems)
                        {
                            sb.Append(subItem.Text);
                            sb.Append("\t");
                        }
                        sb.Append(System.Environment.NewLine);
                    }
                }
                else
                {
                    ListViewItem lvItem = listView1.FocusedItem;
                    foreach (ListViewItem.ListViewSubItem subItem in lvItem.SubItems)
                    {
                        sb.Append(subItem.Text);
                        sb.Append("\t");
                    }
                    sb.Append(System.Environment.NewLine);
                }
                // The same text goes in as Unicode text. SetDataObject with true keeps it on the
                // clipboard after the application exits.
                dob.SetData(DataFormats.UnicodeText, true, sb.ToString());
                System.Windows.Forms.Clipboard.SetDataObject(dob, true);
            }
            catch (Exception ex)
            {
                LogWindow.ShowStandardException(ex, "An error occurred while accessing the clipboard.");
            }
        }


        /// <summary>
        /// Adds the selected values to the owner window's filter as one filter on this attribute.
        /// String-typed attributes match their text, and all other types are parsed to unsigned
        /// numbers first.
        /// </summary>
        private void searchAddValueToFilter_Click(Object sender, System.EventArgs e)
        {
            try
            {
                if (listView1.SelectedItems.Count > 0 && m_OwnerLogWindow != null)
                {
                    // We request filtering only on the attribute in question
                    //if the attribute type is a string, we use string based filtering
                    //otherwise, we use value based filtering

                    ILogFilter logFilter = null;
                    // These three attribute types are filtered by string. Every other type falls
                    // to the numeric branch.
                    switch (m_contextAttribute.type())
                    {
                        case EContextAttributeType.eCATypeConvEntryType:  // one of the enums
                        case EContextAttributeType.kStringIndirect:       // literal string
                        case EContextAttributeType.eCATypeString:         // same
                            // The row Name holds the value text, so string filtering uses it
                            // unchanged.
                            StringVector_t attributeValues = new StringVector_t();
                            foreach (DataListViewItem lvi in listView1.SelectedItems)
                            {
                                attributeValues.Add(lvi.Name);
                            }
                            logFilter = new LogFilterOnStringContextAttribute(m_contextAttribute.name(), attributeValues);
                            break;
                        default:
                            UInt64Vector_t attributeValuesUInt = new UInt64Vector_t();
                            foreach (DataListViewItem lvi in listView1.SelectedItems)
                            {
                                try
                                {
                                    // Values that do not parse as UInt64 are skipped, and the
                                    // other selected values are still used.
                                    attributeValuesUInt.Add(Convert.ToUInt64(lvi.Name));
                                }
                                catch (Exception)
                                {
                                }
                            }
                            // If no selected value parses, no filter is created and the owner
                            // window is left unchanged.
                            if (attributeValuesUInt.Count > 0)
                                logFilter = new LogFilterOnValueContextAttribute(m_contextAttribute.name(), attributeValuesUInt);
                            break;
                    }
                    if (logFilter != null)
                    {
                        // The owner window receives the finished filter and applies it itself.
                        m_OwnerLogWindow.add_current_message_to_filter_common(logFilter);
                    }
                }
            }
            catch (Exception exc)
            {
                LogWindow.ShowStandardException(exc, "An error occurred while adjusting the filter");
            }
        }


        /// <summary>
        /// Sorts by the clicked column. Clicking the column already sorted in ascending order
        /// switches to descending, and every other click sorts ascending.
        /// </summary>
        private void listView1_ColumnClick(Object sender, ColumnClickEventArgs e)
        {
            try
            {
                // clicking the current sort column again reverses the order
                bool bAscending = false;
                // Example: the first click on Count sorts ascending, a second click sorts
                // descending, and a third sorts ascending again.
                switch (e.Column) 
                {
                    case 0:
                        // The as-cast is reached only when this same column was the last sorted
                        // one, so the current sorter is of this column's type.
                        bAscending = ((m_iCurrentSortColumn == 0) && (listView1.ListViewItemSorter != null) && ((listView1.ListViewItemSorter as MyValueSorter).Ascending));
                        listView1.ListViewItemSorter = new MyValueSorter(!bAscending);
                        m_iCurrentSortColumn = 0;
                        break;
                    case 1:
                        bAscending = ((m_iCurrentSortColumn == 1) && (listView1.ListViewItemSorter != null) && ((listView1.ListViewItemSorter as MyFirstTimeSorter).Ascending));
                        listView1.ListViewItemSorter = new MyFirstTimeSorter(!bAscending);
                        m_iCurrentSortColumn = 1;
                        break;
                    case 2:
                        bAscending = ((m_iCurrentSortColumn == 2) && (listView1.ListViewItemSorter != null) && ((listView1.ListViewItemSorter as MyLastTimeSorter).Ascending));
                        listView1.ListViewItemSorter = new MyLastTimeSorter(!bAscending);
                        m_iCurrentSortColumn = 2;
                        break;
                    case 3:
                        bAscending = ((m_iCurrentSortColumn == 3) && (listView1.ListViewItemSorter != null) && ((listView1.ListViewItemSorter as MyCountSorter).Ascending));
                        listView1.ListViewItemSorter = new MyCountSorter(!bAscending);
                        m_iCurrentSortColumn = 3;
                        break;
                     case 4:
                        bAscending = ((m_iCurrentSortColumn == 4) && (listView1.ListViewItemSorter != null) && ((listView1.ListViewItemSorter as MyWarningsSorter).Ascending));
                        listView1.ListViewItemSorter = new MyWarningsSorter(!bAscending);
                        m_iCurrentSortColumn = 4;
                        break;
                    case 5:
                        bAscending = ((m_iCurrentSortColumn == 5) && (listView1.ListViewItemSorter != null) && ((listView1.ListViewItemSorter as MyErrorsSorter).Ascending));
                        listView1.ListViewItemSorter = new MyErrorsSorter(!bAscending);
                        m_iCurrentSortColumn = 5;
                        break;
                    // Every column from 6 onward is a related attribute count column, sorted by
                    // its distinct-value count.
                    default:    // related attribute count columns
                        bAscending = ((m_iCurrentSortColumn == e.Column) && (listView1.ListViewItemSorter != null) && ((listView1.ListViewItemSorter as MyRelatedAttributeSorter).Ascending));
                        // Setting ListViewItemSorter makes the ListView sort at once.
                        // OnNewDataPoint re-sorts with it as later batches arrive.
                        listView1.ListViewItemSorter = new MyRelatedAttributeSorter(!bAscending, e.Column);
                        m_iCurrentSortColumn = e.Column;
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs on the UI thread once the worker has finished. It marks the window idle, and if a
        /// related column was added during the scan, it starts a full rescan.
        /// </summary>
        private void OnLogThreadExited(Object sender, System.EventArgs e)
        {
            try
            {
                toolStripStatusLabel.Text = "Done.";

                // Idle is set before any restart, and startWorkerThread sets Busy again.
                m_workState = EWorkState.eWorkState_Idle;

                // cleanup from last invoke of worker thread (thread exited already)
                m_workThread = null;

                // A restart clears the bookmark, so the new scan covers the whole log and fills
                // the new column for every value.
                if (m_threadRestartRequested == true)
                {
                    // restart from the beginning of the log
                    m_lastBookmarkSeen = null;
                    startWorkerThread();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows text posted by the worker thread, such as a seek failure or the out-of-order
        /// warning, in the standard error dialog on the UI thread.
        /// </summary>
        private void OnInterfaceMessage(Object sender, String strMessage)
        {
            LogWindow.ShowStandardException(strMessage);
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when it was created. Disposing also cancels reader
            // control, so a worker blocked in a read stops.
            if (disposing && (components != null))
            {
                    components.Dispose();
            }
            if (disposing)
            {
                m_readerControl.cancel_operation();
            }
            base.Dispose(disposing);
        }

       /// <summary>
       /// Builds the designer controls. The menu strip is hidden, and its items carry MergeAction
       /// and MergeIndex values, which WinForms uses to merge an MDI child's menu into the
       /// parent's. The three toolbar buttons are created here but are not placed on any strip of
       /// this form, because OnActivated puts them on the parent's toolbar.
       /// </summary>
       private void InitializeComponent()
        {
            this.resources = new System.ComponentModel.ComponentResourceManager(typeof(context_attrib_report_window));
            this.labelMain = new System.Windows.Forms.Label();
            this.listView1 = new System.Windows.Forms.ListView();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.refreshReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addRelatedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.searchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.searchJumpEarliestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.searchJumpLatestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.refreshLogToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.jumpFirstToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.jumpLastToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.statusStrip1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // context_attrib_report_window
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(487, 344);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.labelMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "context_attrib_report_window";
            this.Text = "Context Attribute {0} Report";
            // 
            // labelMain
            // 
            this.labelMain.AutoSize = true;
            this.labelMain.Location = new System.Drawing.Point(12, 9);
            this.labelMain.Name = "labelMain";
            this.labelMain.Size = new System.Drawing.Size(182, 13);
            this.labelMain.TabIndex = 0;
            this.labelMain.Text = "Usages of context attribute {0} in {1}:";
            // 
            // listView1
            // 
            this.listView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listView1.Location = new System.Drawing.Point(12, 25);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(463, 285);
            this.listView1.TabIndex = 1;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel});
            this.statusStrip1.Location = new System.Drawing.Point(0, 322);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(487, 22);
            this.statusStrip1.TabIndex = 2;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            this.toolStripStatusLabel.Size = new System.Drawing.Size(38, 17);
            this.toolStripStatusLabel.Text = "Ready";
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewToolStripMenuItem,
            this.searchToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(487, 24);
            this.menuStrip1.TabIndex = 3;
            this.menuStrip1.Text = "menuStrip1";
            this.menuStrip1.Visible = false;
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.refreshReportToolStripMenuItem,
            this.addRelatedToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
            this.viewToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.viewToolStripMenuItem.Text = "&View";
            // 
            // refreshReportToolStripMenuItem
            // 
            this.refreshReportToolStripMenuItem.Name = "refreshReportToolStripMenuItem";
            this.refreshReportToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.refreshReportToolStripMenuItem.Text = "&Refresh Report";
            this.refreshReportToolStripMenuItem.ShortcutKeyDisplayString = "F5";
            this.refreshReportToolStripMenuItem.ShowShortcutKeys = true;
            this.refreshReportToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.refreshReportToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("refreshNowToolStripButton.Image")));
            this.refreshReportToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Cyan;
            this.refreshReportToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.refreshReportToolStripMenuItem.MergeIndex = 8;
            // 
            // addRelatedToolStripMenuItem
            // 
            this.addRelatedToolStripMenuItem.Name = "addRelatedToolStripMenuItem";
            this.addRelatedToolStripMenuItem.Size = new System.Drawing.Size(400, 22);
            this.addRelatedToolStripMenuItem.Text = "&Add Related Attribute Count";
            this.addRelatedToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.addRelatedToolStripMenuItem.MergeIndex = 9;
            // 
            // searchToolStripMenuItem
            // 
            this.searchToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.searchJumpEarliestToolStripMenuItem,
            this.searchJumpLatestToolStripMenuItem});
            this.searchToolStripMenuItem.Name = "searchToolStripMenuItem";
            this.searchToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
            this.searchToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.searchToolStripMenuItem.MergeIndex = 4;
            this.searchToolStripMenuItem.Text = "&Search";
            // 
            // searchJumpEarliestToolStripMenuItem
            // 
            this.searchJumpEarliestToolStripMenuItem.Name = "searchJumpEarliestToolStripMenuItem";
            this.searchJumpEarliestToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.searchJumpEarliestToolStripMenuItem.Text = "Jump to &First Seen Time";
            this.searchJumpEarliestToolStripMenuItem.ShortcutKeyDisplayString = "F4";
            this.searchJumpEarliestToolStripMenuItem.ShowShortcutKeys = true;
            this.searchJumpEarliestToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F4;
            this.searchJumpEarliestToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("jumpFirstAttribute.Image")));
            this.searchJumpEarliestToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Cyan;
            this.searchJumpEarliestToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.searchJumpEarliestToolStripMenuItem.MergeIndex = 0;
            // 
            // searchJumpLatestToolStripMenuItem
            // 
            this.searchJumpLatestToolStripMenuItem.Name = "searchJumpLatestToolStripMenuItem";
            this.searchJumpLatestToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.searchJumpLatestToolStripMenuItem.Text = "Jump to &Last Seen Time";
            this.searchJumpLatestToolStripMenuItem.ShortcutKeyDisplayString = "Shift+F4";
            this.searchJumpLatestToolStripMenuItem.ShowShortcutKeys = true;
            this.searchJumpLatestToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F4 | System.Windows.Forms.Keys.Shift)));
            this.searchJumpLatestToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("jumpLastAttribute.Image")));
            this.searchJumpLatestToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Cyan;
            this.searchJumpLatestToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.searchJumpLatestToolStripMenuItem.MergeIndex = 1;
            // 
            // refreshLogToolStripButton
            // 
            this.refreshLogToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.refreshLogToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("refreshNowToolStripButton.Image")));
            this.refreshLogToolStripButton.ImageTransparentColor = System.Drawing.Color.Cyan;
            this.refreshLogToolStripButton.Name = "refreshLogToolStripButton";
            this.refreshLogToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.refreshLogToolStripButton.Text = "Refresh Display (F5)";
            // 
            // jumpFirstToolStripButton
            // 
            this.jumpFirstToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.jumpFirstToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("jumpFirstAttribute.Image")));
            this.jumpFirstToolStripButton.ImageTransparentColor = System.Drawing.Color.Cyan;
            this.jumpFirstToolStripButton.Name = "jumpFirstToolStripButton";
            this.jumpFirstToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.jumpFirstToolStripButton.Text = "Jump to First Seen Time (F4)";
            // 
            // jumpLastToolStripButton
            // 
            this.jumpLastToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.jumpLastToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("jumpLastAttribute.Image")));
            this.jumpLastToolStripButton.ImageTransparentColor = System.Drawing.Color.Cyan;
            this.jumpLastToolStripButton.Name = "jumpLastToolStripButton";
            this.jumpLastToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.jumpLastToolStripButton.Text = "Jump to Last Seen Time (Shift+F4)";
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region Windows Control Variables

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds the form's resources. CreateContextMenu also takes its item images from this
        /// manager.
        /// </summary>
        private System.ComponentModel.ComponentResourceManager resources;
        private System.Windows.Forms.Label labelMain;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem refreshReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addRelatedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem searchToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem searchJumpEarliestToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem searchJumpLatestToolStripMenuItem;

        /// <summary>
        /// These buttons move to the MDI parent's toolbar while the window is active and are
        /// removed again when it is deactivated.
        /// </summary>
        private System.Windows.Forms.ToolStripButton refreshLogToolStripButton;
        private System.Windows.Forms.ToolStripButton jumpFirstToolStripButton;
        private System.Windows.Forms.ToolStripButton jumpLastToolStripButton;
        
        /// <summary>
        /// Whether a worker scan is running. It guards refresh and chooses between starting a scan
        /// at once and cancelling one for a restart.
        /// </summary>
        private enum EWorkState
        {
            eWorkState_Idle,
            eWorkState_Busy
        };

        #endregion
    }
}
