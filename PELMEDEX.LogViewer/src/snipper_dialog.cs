/*
 * Dialog that collects a list of log files, an output path and an optional start and stop time,
 * turns them into --from, --to, --out and --log arguments, and runs the snipper executable through
 * external_app_monitor. Callers create it, may feed it files with add_prepopulated_filename and a
 * time span with add_prepopulated_time_range, set SnipperBinary, then show it. The prepopulated
 * span is written into the time fields once the window handle exists. Times marked Local are
 * converted to UTC using the zone offset in effect at that date and time, and every bound passed
 * to the tool ends in Z.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer {
    /// <summary>
    /// Modal form whose Snip button has no DialogResult of its own, so buttonSnip_Click decides
    /// whether the form closes by setting DialogResult, while Cancel closes it directly.
    /// </summary>
    public class snipper_dialog : System.Windows.Forms.Form {
        /// <summary>
        /// Earliest and latest timestamps offered by callers; null means nothing was offered, and
        /// on_handle_created then uses the whole-day default times.
        /// </summary>
        MessageTimestamp m_prepopulatedTimeLo = null; 
        MessageTimestamp m_prepopulatedTimeHi = null;
        System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonSnip;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListBox listLogs;
        private System.Windows.Forms.Button buttonRemoveLog;
        private System.Windows.Forms.Button buttonAddLog;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox textOutput;
        private System.Windows.Forms.Button buttonOutputBrowse;
        private System.Windows.Forms.GroupBox groupTimes;
        private System.Windows.Forms.TextBox textStopTime;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox textStartTime;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox dontRestrictStopTime;
        private System.Windows.Forms.CheckBox dontRestrictStartTime;
        private System.Windows.Forms.DateTimePicker dateStartDay;
        private System.Windows.Forms.DateTimePicker dateStopDay;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ComboBox startRangeMode;
        private System.Windows.Forms.ComboBox stopRangeMode;
        
        /// <summary>
        /// Path of the executable launched by Snip, set through SnipperBinary before the dialog is
        /// shown.
        /// </summary>
        private string m_snipperBinary = string.Empty;

        // minutes west of greenwich in effect at the given local day and time of day
        private static int zone_offset_at(DateTime day, string time) {
            // Starts from midnight of the chosen day; if the time text does not parse, the offset
            // is taken at midnight.
            DateTime local = day.Date;
            TimeSpan tod;
            if (TimeSpan.TryParse(time, out tod)) {
                local = local + tod;
            }
            // Unless the value is marked UTC, ToUniversalTime treats it as local, so the
            // difference is minutes west: in a zone five hours behind UTC, 10:00 local becomes
            // 15:00 UTC and the result is 300, while a zone one hour ahead gives -60.
            return (int) (local.ToUniversalTime() - local).TotalMinutes;
        }

        // minutes west of greenwich in effect at the given timestamp
        private static int zone_offset_of(MessageTimestamp timestamp) {
            // GetUtcOffset is positive east of UTC, so it is negated to match the sign of
            // zone_offset_at; a timestamp taken during daylight time gets the daylight offset, not
            // the current one.
            return (int) -TimeZoneInfo.Local.GetUtcOffset(DateTime.FromFileTimeUtc((long) timestamp.m_time.as_filetime_value())).TotalMinutes;
        }

        // called when our handle is created.  this is a good point to do activities that could fail.  it wasn't
        // a great idea to have put this stuff in the constructor, because if it failed MDI parent got confused
        // and crashed.  our dumb exception handling was clever enough to open a modal dialog using a null parent :)
        void on_handle_created(object sender, EventArgs e) {
            // All fields are filled inside one try, so a failure part way leaves the remaining
            // fields at their designer values; the time fields are filled even while the
            // don't-restrict boxes keep them disabled.
            try {
                // default to local timezone
                startRangeMode.SelectedIndex = 0;
                stopRangeMode.SelectedIndex = 0;

                // populate some default values, do that manually to make sure we do it in culture independent manner
                if (m_prepopulatedTimeLo == null) {
                    textStartTime.Text = "00:00:00.000";
                }
                else {
                    // Formatted with the local offset that applied at that instant, so the fields
                    // show the same wall-clock time that a Local-mode snip converts back to UTC.
                    string start = Helpers.timestamp_as_string(m_prepopulatedTimeLo, zone_offset_of(m_prepopulatedTimeLo), true);
                    // Date and time are split at the first space; if there is none, IndexOf
                    // returns -1, Substring throws and the catch leaves the rest unset.
                    int posOfSpace = start.IndexOf(' ');
                    dateStartDay.Text = start.Substring(0, posOfSpace); // we end up setting the date to the selection board info since there is no function:  timestamp_to_date()
                    // Twelve characters match the width of the 00:00:00.000 default, dropping
                    // anything beyond the time.
                    textStartTime.Text = start.Substring(posOfSpace + 1).Substring(0, 12);
                }
                if (m_prepopulatedTimeHi == null) {
                    textStopTime.Text = "23:59:59.999";
                }
                else {
                    // Same split as the start time, applied to the latest prepopulated timestamp.
                    string stop = Helpers.timestamp_as_string(m_prepopulatedTimeHi, zone_offset_of(m_prepopulatedTimeHi), true);
                    int posOfSpace = stop.IndexOf(' ');
                    dateStopDay.Text = stop.Substring(0, posOfSpace); // we end up setting the date to the selection board info since there is no function:  timestamp_to_date()
                    textStopTime.Text = stop.Substring(posOfSpace + 1).Substring(0, 12);
                }
            }
            catch(System.Exception) {
                // do nothing, also we don't know if a log is open so its possible this routine will fail
            }

        }


        public snipper_dialog() {
            // Runs first because every handler attachment below uses controls it creates.
            InitializeComponent();

            buttonAddLog.Click += new System.EventHandler(buttonAddLog_Click);
            buttonRemoveLog.Click += new System.EventHandler(buttonRemoveLog_Click);
            buttonOutputBrowse.Click += new System.EventHandler(buttonOutputBrowse_Click);

            // Both don't-restrict boxes start checked in the designer, so the time controls start
            // disabled to match.
            startRangeMode.Enabled = false;
            stopRangeMode.Enabled = false;
            dateStartDay.Enabled = false;
            textStartTime.Enabled = false;
            dateStopDay.Enabled = false;
            textStopTime.Enabled = false;

            buttonSnip.Click += new System.EventHandler(buttonSnip_Click);
            // Click fires only for user toggles, so setting Checked from code would leave the
            // enabled state of the time controls unchanged.
            dontRestrictStartTime.Click += new System.EventHandler(dontRestrictStartTime_Click);            
            dontRestrictStopTime.Click += new System.EventHandler(dontRestrictStopTime_Click);
            

            // Prepopulated files and times must be added before the handle is created, since
            // on_handle_created reads the time range only at that point.
            this.HandleCreated += new System.EventHandler(on_handle_created);
        }

        // handlers for the file browser button
        void buttonOutputBrowse_Click(object sender, System.EventArgs e) {
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.AddExtension = true;
            saveFileDialog.CheckPathExists = true;
            // With AddExtension this extension is appended when the typed name has none;
            // SupportMultiDottedExtensions lets names with several dots keep their full extension.
            saveFileDialog.DefaultExt = ".ininlog";
            saveFileDialog.Filter = "PELMEDEX Log Files (*.ininlog)|*.ininlog|All Files (*.*)|*.*";
            saveFileDialog.SupportMultiDottedExtensions = true;
            saveFileDialog.Title = "Snip/Merge Output File";
            DialogResult result = saveFileDialog.ShowDialog(this);
            // Only an OK result copies the path into textOutput; cancelling keeps the previous
            // text.
            if (result == System.Windows.Forms.DialogResult.OK) {
                textOutput.Text = saveFileDialog.FileName;
            }
        }


        // use has elected to not specify a specific ending point (the default state when the dialog is created)
        void dontRestrictStopTime_Click(object sender, System.EventArgs e) {
            // The Click event runs after the box has toggled, so Checked already holds the new
            // state and all three stop controls follow it together.
            dateStopDay.Enabled = !dontRestrictStopTime.Checked;
            textStopTime.Enabled = !dontRestrictStopTime.Checked;
            stopRangeMode.Enabled = !dontRestrictStopTime.Checked;
        }

        // use has elected to not apply a minimum starting point (the default state when the dialog is created)
        void dontRestrictStartTime_Click(object sender, System.EventArgs e) {
            // Mirrors the stop-time handler for the three start controls.
            dateStartDay.Enabled = !dontRestrictStartTime.Checked;
            textStartTime.Enabled = !dontRestrictStartTime.Checked;
            startRangeMode.Enabled = !dontRestrictStartTime.Checked;
        }


        /// <summary>
        /// this is the meat.  this constructs and then executes the snipper command line
        /// </summary>
        void buttonSnip_Click(object sender, System.EventArgs e) {
            // make sure they want to do this
            if (listLogs.Items.Count == 0) {
                // With no logs there is nothing to snip, so the dialog closes as cancelled without
                // any message.
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                return;
            }
            if (textOutput.Text == string.Empty) {
                // An empty output path keeps the dialog open: it beeps, moves focus to the path
                // box and leaves DialogResult at None.
                System.Media.SystemSounds.Beep.Play();
                textOutput.Focus();
                this.DialogResult = System.Windows.Forms.DialogResult.None;
                return;
            }

            try {
                // Each option is appended with its own leading space; when a don't-restrict box is
                // checked its --from or --to is left out, leaving that end of the range open.
                StringBuilder args = new StringBuilder();
                if (!dontRestrictStartTime.Checked) {
                    string startTime = Helpers.massage_time_string(textStartTime.Text);
                    // The picker's custom yyyy-MM-dd format makes its Text the date part, joined
                    // to the massaged time with @.
                    string actualTime = string.Format("{0}@{1}", dateStartDay.Text, startTime);
                    // Index 0 is Local; index 1, Universal(UTC), passes the typed date and time
                    // through unchanged, and the appended Z marks them as UTC.
                    if (startRangeMode.SelectedIndex == 0) {
                        // this is slightly awkward since DateTime get mad if we try to create a date  that
                        // falls into the bit bucket (ex is Local, spring-forward, and creating a date in the missing hour)
                        MessageTimestamp ts = new MessageTimestamp();
                        // Converts the entered local date@time to a timestamp using the offset
                        // in effect at that date and time, then formats it back with a zero offset.
                        // The result is the same instant in UTC, and the tool only receives UTC
                        // values.
                        Helpers.string_as_timestamp(actualTime, zone_offset_at(dateStartDay.Value, startTime), ref ts);
                        actualTime = Helpers.timestamp_as_string(ts.m_time.m_TimeValue, 0, true);
                        // Replaces the character after the ten-character date with @, turning
                        // 2021-03-01 13:00:00.000 into 2021-03-01@13:00:00.000.
                        actualTime = actualTime.Substring(0, 10) + "@" + actualTime.Substring(11);
                    }
                    args.Append(" --from ");
                    args.Append(actualTime);
                    args.Append("Z");
                }
                if (!dontRestrictStopTime.Checked) {
                    // Same steps as the start bound, using the stop controls and --to.
                    string stopTime = Helpers.massage_time_string(textStopTime.Text);
                    string actualTime = string.Format("{0}@{1}", dateStopDay.Text, stopTime);
                    if (stopRangeMode.SelectedIndex == 0) {
                        // this is slightly awkward since DateTime get mad if we try to create a date  that
                        // falls into the bit bucket (ex is Local, spring-forward, and creating a date in the missing hour)
                        MessageTimestamp ts = new MessageTimestamp();
                        Helpers.string_as_timestamp(actualTime, zone_offset_at(dateStopDay.Value, stopTime), ref ts);
                        actualTime = Helpers.timestamp_as_string(ts.m_time.m_TimeValue, 0, true);
                        actualTime = actualTime.Substring(0, 10) + "@" + actualTime.Substring(11);
                    }
                    args.Append(" --to ");
                    args.Append(actualTime);
                    args.Append("Z");
                }
                args.Append(" --out \"");
                // Double quotes are stripped from the path so it cannot end the surrounding quotes
                // early.
                args.Append(textOutput.Text.Replace("\"", string.Empty));
                args.Append("\"");

                // Each listed file becomes its own --log option, in list order, using its
                // decorated name rather than the plain filename.
                foreach (FileWithData filename in listLogs.Items) {
                    args.Append(" --log \"");
                    args.Append(filename.decorated_filename);
                    args.Append("\"");
                }
                {
                    // The monitor runs SnipperBinary with the built arguments, and its result
                    // becomes this form's DialogResult, which closes this dialog unless it is
                    // None.
                    external_app_monitor dlg = new external_app_monitor();
                    dlg.AppTitle = "Snipping...";
                    dlg.AppFileName = m_snipperBinary;
                    dlg.AppArguments = args.ToString();
                    // Owner must be an MDIMainForm; the close-on-success choice is read from its
                    // config and written back after the run, so a change made in the monitor
                    // carries over to later runs.
                    dlg.AppCloseOnSuccessExit = (Owner as MDIMainForm).m_config.mainConfig.CloseExternalAppMonitorOnSuccess;                    
                    this.DialogResult = dlg.ShowDialog();
                    (Owner as MDIMainForm).m_config.mainConfig.CloseExternalAppMonitorOnSuccess = dlg.AppCloseOnSuccessExit;
                }
            }
            catch (Exception ex) {
                // Any failure while building or launching, including a null or other owner,
                // reports the error and closes the dialog as cancelled.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                LogWindow.ShowStandardException(ex, "An error occurred while launching the snipper utility.");
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            }
            // The default cursor is restored on both the success and failure paths.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }


        // event handlers for the add and remove log buttons
        void buttonAddLog_Click(object sender, System.EventArgs e) {
            try {
                // ofd and reset context.
                BinLogSourceDefVector_t reader_defs = LogReader.registered_sources();
                string filters = Helpers.make_file_open_filter_pattern_string(reader_defs, false);
                System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
                dlg.Filter = filters;
                dlg.Multiselect = true;

                // open the file
                DialogResult dr = dlg.ShowDialog(this);
                // Cancelling the picker adds nothing.
                if (dr != System.Windows.Forms.DialogResult.OK) {
                    return;
                }

                // populate a bunch of fullinfo file stems so that we can figure out anything that is incomplete
                List<FileWithData> filenames = new List<FileWithData>();
                foreach (string filename in dlg.FileNames) {
                    filenames.Add(new FileWithData(filename));
                }

                // we may need to update some of the decorated filenames... remember the users interactions
                // so that subsequent invokations of this function can use the previous user choices if possible
                string extension = null;
                // FilterIndex is 1-based and the reader entries are taken to start at the second
                // filter, so FilterIndex 3 maps to reader_defs[1]; the first filter or an index
                // past the list leaves extension null.
                int index = dlg.FilterIndex - 2;  // this is the index into the filter drop down
                if (index >= 0 && index < reader_defs.Count) {
                    extension = reader_defs[index].description();
                }
                // Runs before anything is added, so the list only receives entries whose decorated
                // names have gone through resolution, with this dialog as the owner of any prompt.
                MDIMainForm.resolve_ambiguous_file_names(this, filenames, extension);

                // add all of the selected files to those which we should convert
                foreach (FileWithData filedata in filenames) {
                    listLogs.Items.Add(filedata);
                }
            }
            catch (Exception ex) {
                // Errors are shown rather than rethrown, so the dialog stays open.
                LogWindow.ShowStandardException(ex, "An error occurred while selecting files.");
            }
        }
        void buttonRemoveLog_Click(object sender, System.EventArgs e) {
            // SelectedIndex is -1 when nothing is selected, and then nothing is removed.
            int index = listLogs.SelectedIndex;
            if (index > -1) {
                // delete the row
                listLogs.Items.RemoveAt(index);
                
                // select the next element
                if (listLogs.Items.Count > 0) {
                    // Keeps the selection at the same position, or moves it to the new last item:
                    // removing index 2 of three leaves two items and selects index 1.
                    index = Math.Min(index, listLogs.Items.Count - 1);
                    listLogs.SelectedIndex = index;
                }                
            }
        }


        // an invocation environment has specified its logs, start/stop times
        public void add_prepopulated_filename(FileWithData fileNameWithData) {
            // this list doesn't have hash table storage, so this is O(N^2).  but oh well, the number
            // of files is small so this is probably faster than a hash table on very small input-sizes...
            // also this function is (likely) called by the main thread...
            foreach (FileWithData existing in listLogs.Items) {
                // Compares the plain filename case-insensitively, so the same path in different
                // letter case is added only once; the first match ends the scan.
                if (string.Compare(fileNameWithData.filename, existing.filename, true) == 0) {
                    return;
                }
            }
            listLogs.Items.Add(fileNameWithData);
        }
        public void add_prepopulated_time_range(MessageTimestamp early, MessageTimestamp late) {
            // snap the prepopulated range to the earlest/latest values pased in
            try {
                // Each call can only widen the stored range, the low bound moving earlier and the
                // high bound later, so spans from several logs merge into one that covers them
                // all.
                if (m_prepopulatedTimeLo == null || early.is_less_than(m_prepopulatedTimeLo)) {
                    // Stores a new MessageTimestamp built from the argument rather than keeping
                    // the caller's object.
                    m_prepopulatedTimeLo = new MessageTimestamp(early);
                }
                // The high bound is checked on its own, but it is skipped if the low-bound step
                // throws.
                if (m_prepopulatedTimeHi == null || late.is_greater_than(m_prepopulatedTimeHi)) {
                    m_prepopulatedTimeHi = new MessageTimestamp(late);
                }
            }
            catch (Exception) {
                // we might fail if we passed in some invalid timestamps)
            }
        }

        // expose some properties (remember that we can't keep any state in the configuration dialog because
        // each time the dialog is opened we reset the internal pointers!
        public string SnipperBinary { get { return m_snipperBinary; } set { m_snipperBinary = value; } }
        /// <summary>
        /// Reads the output text box directly rather than a stored copy.
        /// </summary>
        public string SnipperOutput { get { return textOutput.Text; } }
        protected override void Dispose(bool disposing) {
            // Releases the designer container only on explicit disposal; base.Dispose then
            // disposes the form and its child controls.
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonSnip = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.listLogs = new System.Windows.Forms.ListBox();
            this.buttonRemoveLog = new System.Windows.Forms.Button();
            this.buttonAddLog = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.textOutput = new System.Windows.Forms.TextBox();
            this.buttonOutputBrowse = new System.Windows.Forms.Button();
            this.groupTimes = new System.Windows.Forms.GroupBox();
            this.textStopTime = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.textStartTime = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.dontRestrictStopTime = new System.Windows.Forms.CheckBox();
            this.dontRestrictStartTime = new System.Windows.Forms.CheckBox();
            this.dateStartDay = new System.Windows.Forms.DateTimePicker();
            this.dateStopDay = new System.Windows.Forms.DateTimePicker();
            this.startRangeMode = new System.Windows.Forms.ComboBox();
            this.stopRangeMode = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.groupTimes.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(377, 393);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(90, 29);
            this.buttonCancel.TabIndex = 9;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonSnip
            // 
            this.buttonSnip.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSnip.Location = new System.Drawing.Point(281, 393);
            this.buttonSnip.Name = "buttonSnip";
            this.buttonSnip.Size = new System.Drawing.Size(90, 29);
            this.buttonSnip.TabIndex = 8;
            this.buttonSnip.Text = "&Snip";
            this.buttonSnip.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(101, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Logs to snip/merge:";
            // 
            // listLogs
            // 
            this.listLogs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listLogs.FormattingEnabled = true;
            this.listLogs.Location = new System.Drawing.Point(12, 47);
            this.listLogs.Name = "listLogs";
            this.listLogs.Size = new System.Drawing.Size(455, 160);
            this.listLogs.TabIndex = 3;
            // 
            // buttonRemoveLog
            // 
            this.buttonRemoveLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonRemoveLog.Location = new System.Drawing.Point(391, 10);
            this.buttonRemoveLog.Name = "buttonRemoveLog";
            this.buttonRemoveLog.Size = new System.Drawing.Size(76, 29);
            this.buttonRemoveLog.TabIndex = 2;
            this.buttonRemoveLog.Text = "&Remove";
            this.buttonRemoveLog.UseVisualStyleBackColor = true;
            // 
            // buttonAddLog
            // 
            this.buttonAddLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAddLog.Location = new System.Drawing.Point(311, 10);
            this.buttonAddLog.Name = "buttonAddLog";
            this.buttonAddLog.Size = new System.Drawing.Size(76, 29);
            this.buttonAddLog.TabIndex = 1;
            this.buttonAddLog.Text = "&Add";
            this.buttonAddLog.UseVisualStyleBackColor = true;
            // 
            // label6
            // 
            this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(10, 365);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(82, 13);
            this.label6.TabIndex = 5;
            this.label6.Text = "&Destination File:";
            // 
            // textOutput
            // 
            this.textOutput.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textOutput.Location = new System.Drawing.Point(98, 362);
            this.textOutput.Name = "textOutput";
            this.textOutput.Size = new System.Drawing.Size(340, 20);
            this.textOutput.TabIndex = 6;
            // 
            // buttonOutputBrowse
            // 
            this.buttonOutputBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOutputBrowse.Location = new System.Drawing.Point(440, 360);
            this.buttonOutputBrowse.Name = "buttonOutputBrowse";
            this.buttonOutputBrowse.Size = new System.Drawing.Size(28, 23);
            this.buttonOutputBrowse.TabIndex = 7;
            this.buttonOutputBrowse.Text = "...";
            this.buttonOutputBrowse.UseVisualStyleBackColor = true;
            // 
            // groupTimes
            // 
            this.groupTimes.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupTimes.Controls.Add(this.dateStopDay);
            this.groupTimes.Controls.Add(this.dateStartDay);
            this.groupTimes.Controls.Add(this.startRangeMode);
            this.groupTimes.Controls.Add(this.stopRangeMode);
            this.groupTimes.Controls.Add(this.label8);
            this.groupTimes.Controls.Add(this.label9);
            this.groupTimes.Controls.Add(this.textStopTime);
            this.groupTimes.Controls.Add(this.label4);
            this.groupTimes.Controls.Add(this.label5);
            this.groupTimes.Controls.Add(this.textStartTime);
            this.groupTimes.Controls.Add(this.label3);
            this.groupTimes.Controls.Add(this.label2);
            this.groupTimes.Controls.Add(this.dontRestrictStopTime);
            this.groupTimes.Controls.Add(this.dontRestrictStartTime);
            this.groupTimes.Location = new System.Drawing.Point(12, 223);
            this.groupTimes.Name = "groupTimes";
            this.groupTimes.Size = new System.Drawing.Size(455, 125);
            this.groupTimes.TabIndex = 4;
            this.groupTimes.TabStop = false;
            this.groupTimes.Text = "Time Range";
            // 
            // textStopTime
            // 
            this.textStopTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.textStopTime.Location = new System.Drawing.Point(351, 95);
            this.textStopTime.Name = "textStopTime";
            this.textStopTime.Size = new System.Drawing.Size(76, 20);
            this.textStopTime.TabIndex = 14;
            this.textStopTime.Text = "";
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(286, 98);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(58, 13);
            this.label4.TabIndex = 13;
            this.label4.Text = "Stop Time:";
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(286, 72);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(58, 13);
            this.label5.TabIndex = 11;
            this.label5.Text = "Stop Date:";
            // 
            // textStartTime
            // 
            this.textStartTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.textStartTime.Location = new System.Drawing.Point(76, 95);
            this.textStartTime.Name = "textStartTime";
            this.textStartTime.Size = new System.Drawing.Size(76, 20);
            this.textStartTime.TabIndex = 7;
            this.textStartTime.Text = "";
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(11, 98);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(58, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Start Time:";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(11, 72);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(58, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Start Date:";
            // 
            // dontRestrictStopTime
            // 
            this.dontRestrictStopTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.dontRestrictStopTime.AutoSize = true;
            this.dontRestrictStopTime.Checked = true;
            this.dontRestrictStopTime.CheckState = System.Windows.Forms.CheckState.Checked;
            this.dontRestrictStopTime.Location = new System.Drawing.Point(289, 22);
            this.dontRestrictStopTime.Name = "dontRestrictStopTime";
            this.dontRestrictStopTime.Size = new System.Drawing.Size(138, 17);
            this.dontRestrictStopTime.TabIndex = 8;
            this.dontRestrictStopTime.Text = "Don\'t Restrict End Time";
            this.dontRestrictStopTime.UseVisualStyleBackColor = true;
            // 
            // dontRestrictStartTime
            // 
            this.dontRestrictStartTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.dontRestrictStartTime.AutoSize = true;
            this.dontRestrictStartTime.Checked = true;
            this.dontRestrictStartTime.CheckState = System.Windows.Forms.CheckState.Checked;
            this.dontRestrictStartTime.Location = new System.Drawing.Point(15, 22);
            this.dontRestrictStartTime.Name = "dontRestrictStartTime";
            this.dontRestrictStartTime.Size = new System.Drawing.Size(141, 17);
            this.dontRestrictStartTime.TabIndex = 1;
            this.dontRestrictStartTime.Text = "Don\'t Restrict Start Time";
            this.dontRestrictStartTime.UseVisualStyleBackColor = true;
            // 
            // dateStartDay
            // 
            this.dateStartDay.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateStartDay.Location = new System.Drawing.Point(75, 68);
            this.dateStartDay.MaxDate = new System.DateTime(2037, 12, 31, 0, 0, 0, 0);
            this.dateStartDay.MinDate = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
            this.dateStartDay.Name = "dateStartDay";
            this.dateStartDay.Size = new System.Drawing.Size(90, 20);
            this.dateStartDay.TabIndex = 5;
            this.dateStartDay.CustomFormat = "yyyy-MM-dd";
            this.dateStartDay.Format = DateTimePickerFormat.Custom;
            // 
            // dateStopDay
            // 
            this.dateStopDay.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateStopDay.Location = new System.Drawing.Point(351, 68);
            this.dateStopDay.Name = "dateStopDay";
            this.dateStopDay.Size = new System.Drawing.Size(89, 20);
            this.dateStopDay.TabIndex = 12;
            this.dateStopDay.CustomFormat = "yyyy-MM-dd";
            this.dateStopDay.Format = DateTimePickerFormat.Custom;
            // 
            // startRangeMode
            // 
            this.startRangeMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.startRangeMode.Sorted = false;
            this.startRangeMode.Items.AddRange(new object[] {
            "Local",
            "Universal(UTC)"});
            this.startRangeMode.Location = new System.Drawing.Point(75, 41);
            this.startRangeMode.Name = "startRangeMode";
            this.startRangeMode.Size = new System.Drawing.Size(90, 21);
            this.startRangeMode.TabIndex = 3;
            this.startRangeMode.SelectedIndex = 0;
            // 
            // stopRangeMode
            // 
            this.stopRangeMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stopRangeMode.Sorted = false;
            this.stopRangeMode.Items.AddRange(new object[] {
            "Local",
            "Universal(UTC)"});
            this.stopRangeMode.Location = new System.Drawing.Point(351, 41);
            this.stopRangeMode.Name = "stopRangeMode";
            this.stopRangeMode.Size = new System.Drawing.Size(90, 21);
            this.stopRangeMode.TabIndex = 10;
            this.stopRangeMode.SelectedIndex = 0;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(11, 45);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(58, 13);
            this.label8.TabIndex = 2;
            this.label8.Text = "Start TZ:";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(286, 45);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(58, 13);
            this.label9.TabIndex = 9;
            this.label9.Text = "Stop TZ:";
            // 
            // snipper_dialog
            // 
            this.AcceptButton = this.buttonSnip;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(479, 434);
            this.Controls.Add(this.groupTimes);
            this.Controls.Add(this.buttonOutputBrowse);
            this.Controls.Add(this.textOutput);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.buttonAddLog);
            this.Controls.Add(this.buttonRemoveLog);
            this.Controls.Add(this.listLogs);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonSnip);
            this.Controls.Add(this.buttonCancel);
            this.MinimumSize = new System.Drawing.Size(487, 463);
            this.Name = "snipper_dialog";
            this.Text = "Log Snip/Merge Utility";
            this.groupTimes.ResumeLayout(false);
            this.groupTimes.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
