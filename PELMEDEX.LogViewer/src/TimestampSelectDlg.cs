/*
 * Lets the user pick a moment between a minimum and a maximum timestamp by dragging a slider or by
 * typing a day and a time, shown in log-creator, local or UTC offset. The chosen value lives in
 * m_TimestampCurrent and m_SequenceCurrent; the slider, the two text boxes and the
 * TimestampCurrent setter each update that value and then rewrite the other controls. Because
 * rewriting a control fires its change event, m_iRefCountedIgnoreChange is raised around each
 * programmatic update, and the text and slider handlers do nothing unless it is zero. The caller
 * reads TimestampCurrent after Jump closes the dialog with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace PELMEDEX.LogViewer
{
    public class TimestampSelectDlg : Form
    {
        /// <summary>
        /// Offsets given by the caller, kept so the zone combo can switch between them;
        /// m_EffectiveZoneOffset is the one used for all formatting and parsing.
        /// </summary>
        private int m_LocalZoneOffset = 0;
        private int m_LogZoneOffset = 0;
        private int m_EffectiveZoneOffset = 0;

        /// <summary>
        /// Defaults that keep the range non-empty until the constructor sets the real bounds.
        /// </summary>
        private ulong m_TimestampMinimum = 0;
        private ulong m_TimestampMaximum = 2;
        private ulong m_TimestampCurrent = 1;
        private uint m_SequenceCurrent;

        /// <summary>
        /// A counter rather than a flag so suppression can nest, e.g. timeZoneMode_Changed raises
        /// it to 1 and the TimestampCurrent setter it calls raises it to 2 and back.
        /// </summary>
        private int m_iRefCountedIgnoreChange = 0;
        #region Auto generated GUI code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TrackBar trackBar1;
        private System.Windows.Forms.Button buttonJump;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.TextBox textTime;
        private System.Windows.Forms.Label labelStart;
        private System.Windows.Forms.Label labelStop;
        private System.Windows.Forms.Label labelStartDay;
        private System.Windows.Forms.Label labelStopDay;
        private System.Windows.Forms.TextBox textDay;
        private System.Windows.Forms.ComboBox comboZoneMode;

        public TimestampSelectDlg(TimeZoneViewOption timeZoneOption, int localZoneOffset, int logZoneOffset, ulong TimestampMinimum, ulong TimestampMaximum)
        {
            InitializeComponent();

            this.buttonCancel.Visible = false;


            // calculate the zone offset as a string
            switch (timeZoneOption)
            {
                // Any option not listed falls through to UTC, an offset of 0.
                case TimeZoneViewOption.eTimeZoneLogLocal: m_EffectiveZoneOffset = logZoneOffset; break;
                case TimeZoneViewOption.eTimeZoneMyLocal: m_EffectiveZoneOffset = localZoneOffset; break;
                default:
                case TimeZoneViewOption.eTimeZoneUTC: m_EffectiveZoneOffset = 0; break;
            }

            m_LocalZoneOffset = localZoneOffset;
            m_LogZoneOffset = logZoneOffset;

            // The handlers are attached before the boxes are filled, which is why the filling
            // below is wrapped in the ignore counter.
            buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            buttonJump.Click += new EventHandler(this.buttonJump_Click);
            trackBar1.Scroll += new EventHandler(this.trackBar1_Scroll);
            textTime.TextChanged += new EventHandler(this.textTime_TextChanged);
            textDay.TextChanged += new EventHandler(this.textDay_TextChanged);

            // scale the track bar
            trackBar1.Minimum = 0;
            // 5000 steps: a slider position is the fraction of the way from minimum to maximum,
            // times 5000.
            trackBar1.Maximum = 5000;

            m_iRefCountedIgnoreChange += 1;
            {

                // set the minimum label
                m_TimestampMinimum = TimestampMinimum;
                // The formatted string is split at its first space into day and time; this needs a
                // space to be present, since IndexOf would return -1 and Substring(0, -1) throws.
                string start_string = Helpers.timestamp_as_string(m_TimestampMinimum, m_EffectiveZoneOffset, true);

                int space_start_string = start_string.IndexOf(' ');

                labelStartDay.Text = start_string.Substring(0, space_start_string);
                textDay.Text = labelStartDay.Text;
                labelStart.Text = start_string.Substring(space_start_string+1);
                textTime.Text = labelStart.Text;

                // set the maximum label
                m_TimestampMaximum = TimestampMaximum;
                // An empty range would make the slider formulas divide by zero, so the maximum is
                // pushed out by 100; min = max = 5000 becomes 5000..5100.
                if (m_TimestampMaximum == m_TimestampMinimum)
                {
                    m_TimestampMaximum += 100;
                }
                string stop_string = Helpers.timestamp_as_string(m_TimestampMaximum, m_EffectiveZoneOffset, true);


                int space_stop_string = stop_string.IndexOf(' ');


                labelStopDay.Text = stop_string.Substring(0, space_stop_string);
                labelStop.Text = stop_string.Substring(space_stop_string+1);


            }
            m_iRefCountedIgnoreChange -= 1;

            // disable the day box if we start and end on the same day
            if (labelStartDay.Text == labelStopDay.Text)
            {
                textDay.Enabled = false;
            }
            // The title suffix and combo index follow the combo's item order: 0 log creator (C), 1
            // local (L), 2 UTC (U).
            switch (timeZoneOption)
            {
                case TimeZoneViewOption.eTimeZoneMyLocal:
                    this.Text = this.Text + " (L)";
                    this.comboZoneMode.SelectedIndex = 1;
                    break;
                case TimeZoneViewOption.eTimeZoneLogLocal:
                    this.Text = this.Text + " (C)";
                    this.comboZoneMode.SelectedIndex = 0;
                    break;
                case TimeZoneViewOption.eTimeZoneUTC:
                    this.Text = this.Text + " (U)";
                    this.comboZoneMode.SelectedIndex = 2;
                    break;
            }

            // Attached only after SelectedIndex is set, so the initial selection does not run
            // timeZoneMode_Changed.
            comboZoneMode.SelectedIndexChanged += new EventHandler(this.timeZoneMode_Changed);

            ShowInTaskbar = false;
        }

        /// <summary>
        /// Switches the effective offset, reformats the range labels and redisplays the current
        /// value in the new zone; the stored timestamps themselves stay the same.
        /// </summary>
        void timeZoneMode_Changed(object sender, EventArgs e)
        {
            switch (this.comboZoneMode.SelectedIndex)
            {
                case 0:
                    this.Text = "Timestamp Selection (C)";
                    m_EffectiveZoneOffset = m_LogZoneOffset;
                    break;
                case 1:
                    this.Text = "Timestamp Selection (L)";
                    m_EffectiveZoneOffset = m_LocalZoneOffset;
                    break;
                case 2:
                    this.Text = "Timestamp Selection (U)";
                    m_EffectiveZoneOffset = 0;
                    break;
            }

            m_iRefCountedIgnoreChange += 1;
            {
                // set the minimum label
                string start_string = Helpers.timestamp_as_string(m_TimestampMinimum, m_EffectiveZoneOffset, true);

                int space_start_string = start_string.IndexOf(' ');

                labelStartDay.Text = start_string.Substring(0, space_start_string);
                labelStart.Text = start_string.Substring(space_start_string + 1);

                // set the maximum label
                string stop_string = Helpers.timestamp_as_string(m_TimestampMaximum, m_EffectiveZoneOffset, true);


                int space_stop_string = stop_string.IndexOf(' ');


                labelStopDay.Text = stop_string.Substring(0, space_stop_string);
                labelStop.Text = stop_string.Substring(space_stop_string + 1);

                // set the contents of the current box
                TimestampCurrent = TimestampCurrent;


            }
            m_iRefCountedIgnoreChange -= 1;

            // disable the day box if we start and end on the same day
            if (labelStartDay.Text == labelStopDay.Text)
            {
                textDay.Enabled = false;
            }
            else
            {
                textDay.Enabled = true;
            }
        }

        /// <summary>
        /// Parses the day box together with the current time box, so an edit to either yields a
        /// full date-time; textTime_TextChanged follows the same steps.
        /// </summary>
        void textDay_TextChanged(object sender, EventArgs e)
        {
            if (m_iRefCountedIgnoreChange == 0)
            {

                // convert the edit box string to a timestamp
                string date_string = Helpers.massage_day_string(textDay.Text);
                string time_string = Helpers.massage_time_string(textTime.Text);

                string final_date_time = String.Format("{0} {1}", date_string, time_string);

                // validate it
                ulong timestamp = Helpers.string_as_timestamp(final_date_time, m_EffectiveZoneOffset);

                // check to see if it's in range
                if ((timestamp >= m_TimestampMinimum) &&
                    (timestamp <= m_TimestampMaximum))
                {
                    // In range: accept the value and take the sequence number typed after the
                    // time.
                    m_TimestampCurrent = timestamp;
                    m_SequenceCurrent = Helpers.massage_time_sequence_number(textTime.Text);
                }
                else
                {
                    // clamp it to the [min,max]
                    timestamp = Math.Min(timestamp, m_TimestampMaximum);
                    timestamp = Math.Max(timestamp, m_TimestampMinimum);

                    // everything is kosher, so get it set
                    m_TimestampCurrent = timestamp;
                    // Out of range, the value is clamped to the nearest bound and the sequence
                    // starts at 0; the text box keeps what was typed, and only the stored value
                    // and the slider move.
                    m_SequenceCurrent = 0;
                }

                // set the slider
                m_iRefCountedIgnoreChange += 1;
                {
                    // Maps the value to the slider: with min 1000, max 3000 and current 1500 the
                    // position is 0.25 * 5000 = 1250; the clamp below keeps rounding inside
                    // 0..5000.
                    int position = (int)(((double)m_TimestampCurrent - m_TimestampMinimum) / ((double)m_TimestampMaximum - m_TimestampMinimum) * (trackBar1.Maximum - trackBar1.Minimum) + trackBar1.Minimum);
                    position = Math.Max(Math.Min(position, trackBar1.Maximum), trackBar1.Minimum);
                    trackBar1.Value = position;

                }
                m_iRefCountedIgnoreChange -= 1;
            }
        }

        void textTime_TextChanged(object sender, EventArgs e)
        {
            if (m_iRefCountedIgnoreChange == 0)
            {

                // convert the edit box string to a timestamp
                string time_string = Helpers.massage_time_string(textTime.Text);
                string date_string = Helpers.massage_day_string(textDay.Text);

                string final_date_time = String.Format("{0} {1}", date_string, time_string);

                // validate it
                ulong timestamp = Helpers.string_as_timestamp(final_date_time, m_EffectiveZoneOffset);

                // check to see if it's in range
                if ((timestamp >= m_TimestampMinimum) &&
                    (timestamp <= m_TimestampMaximum))
                {
                    m_TimestampCurrent = timestamp;
                    m_SequenceCurrent = Helpers.massage_time_sequence_number(textTime.Text);
                }
                else
                {
                    // clamp it to the [min,max]
                    timestamp = Math.Min(timestamp, m_TimestampMaximum);
                    timestamp = Math.Max(timestamp, m_TimestampMinimum);

                    // everything is kosher, so get it set
                    m_TimestampCurrent = timestamp;
                    m_SequenceCurrent = 0;
                }

                // set the slider
                m_iRefCountedIgnoreChange += 1;
                {
                    int position = (int)(((double)m_TimestampCurrent - m_TimestampMinimum) / ((double)m_TimestampMaximum - m_TimestampMinimum) * (trackBar1.Maximum - trackBar1.Minimum) + trackBar1.Minimum);
                    position = Math.Max(Math.Min(position, trackBar1.Maximum), trackBar1.Minimum);
                    trackBar1.Value = position;

                }
                m_iRefCountedIgnoreChange -= 1;
            }
        }

        private void trackBar1_Scroll(object sender, EventArgs e)
        {
            // The inverse of the slider mapping: position 2500 over 1000..3000 gives 1000 + 0.5 *
            // 2000 = 2000, and the clamps keep rounding inside the range.
            if (m_iRefCountedIgnoreChange == 0)
            {
                {
                    // calculate the current timestamp
                    m_TimestampCurrent = (ulong)(((double)trackBar1.Value / (double)trackBar1.Maximum) * (m_TimestampMaximum - m_TimestampMinimum)) + m_TimestampMinimum;

                    // clamp it within the [min, max]
                    m_TimestampCurrent = Math.Max(m_TimestampCurrent, m_TimestampMinimum);
                    m_TimestampCurrent = Math.Min(m_TimestampCurrent, m_TimestampMaximum);

                    // reset the sequence number
                    m_SequenceCurrent = 0;

                    // change the edit boxes
                    string time_string = Helpers.timestamp_as_string(m_TimestampCurrent, m_EffectiveZoneOffset, true);
                    int space_time_string = time_string.IndexOf(' ');

                    // Unlike the setter, no underscore sequence suffix is added to the time box
                    // here.
                    m_iRefCountedIgnoreChange += 1;
                    textDay.Text = time_string.Substring(0, space_time_string);
                    textTime.Text = time_string.Substring(space_time_string + 1);
                    m_iRefCountedIgnoreChange -= 1;
                }
            }
        }

        /// <summary>
        /// Jump is the only path that sets OK; the caller then reads TimestampCurrent.
        /// </summary>
        private void buttonJump_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        public MessageTimestamp TimestampCurrent
        {
            get
            {
                // Builds a new MessageTimestamp from the stored value and sequence each time it is
                // read.
                return new MessageTimestamp(m_TimestampCurrent, m_SequenceCurrent);
            }
            set
            {
                // The incoming time is clamped into the range before display, while its sequence
                // number is kept even when the time is clamped.
                m_SequenceCurrent = value.m_sequenceId;
                m_TimestampCurrent = value.m_time.m_TimeValue;
                m_TimestampCurrent = Math.Max(m_TimestampCurrent, m_TimestampMinimum);
                m_TimestampCurrent = Math.Min(m_TimestampCurrent, m_TimestampMaximum);

                // change the edit boxes
                string time_string = Helpers.timestamp_as_string(m_TimestampCurrent, m_EffectiveZoneOffset, true);
                int space_time_string = time_string.IndexOf(' ');

                m_iRefCountedIgnoreChange += 1;
                textDay.Text = time_string.Substring(0, space_time_string);
                // The time box shows the sequence as an underscore and four digits, e.g. sequence
                // 7 gives "_0007"; the text handlers read it back through
                // massage_time_sequence_number.
                textTime.Text = time_string.Substring(space_time_string + 1) + "_" + m_SequenceCurrent.ToString("0000");


                int position = (int)(((double)m_TimestampCurrent - m_TimestampMinimum) / ((double)m_TimestampMaximum - m_TimestampMinimum) * (trackBar1.Maximum - trackBar1.Minimum) + trackBar1.Minimum);
                position = Math.Max(Math.Min(position, trackBar1.Maximum), trackBar1.Minimum);
                trackBar1.Value = position;
                m_iRefCountedIgnoreChange -= 1;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.trackBar1 = new System.Windows.Forms.TrackBar();
            this.buttonJump = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.textTime = new System.Windows.Forms.TextBox();
            this.labelStart = new System.Windows.Forms.Label();
            this.labelStop = new System.Windows.Forms.Label();
            this.labelStartDay = new System.Windows.Forms.Label();
            this.labelStopDay = new System.Windows.Forms.Label();
            this.textDay = new System.Windows.Forms.TextBox();
            this.comboZoneMode = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
            this.SuspendLayout();
            // 
            // trackBar1
            // 
            this.trackBar1.LargeChange = 40;
            this.trackBar1.Location = new System.Drawing.Point(12, 12);
            this.trackBar1.Name = "trackBar1";
            this.trackBar1.Size = new System.Drawing.Size(302, 45);
            this.trackBar1.TabIndex = 5;
            this.trackBar1.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // buttonJump
            // 
            this.buttonJump.Location = new System.Drawing.Point(242, 116);
            this.buttonJump.Name = "buttonJump";
            this.buttonJump.Size = new System.Drawing.Size(78, 29);
            this.buttonJump.TabIndex = 4;
            this.buttonJump.Text = "Jump";
            this.buttonJump.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(24, 6);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(78, 29);
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.TabIndex = 99;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.Visible = false;
            // 
            // textTime
            // 
            this.textTime.Location = new System.Drawing.Point(109, 86);
            this.textTime.Text = "00:00:00.000";
            this.textTime.Name = "textTime";
            this.textTime.Size = new System.Drawing.Size(109, 20);
            this.textTime.TabIndex = 0;
            // 
            // labelStart
            // 
            this.labelStart.Location = new System.Drawing.Point(12, 86);
            this.labelStart.Name = "labelStart";
            this.labelStart.Size = new System.Drawing.Size(70, 13);
            this.labelStart.TabIndex = 9;
            this.labelStart.Text = "00:00:00.000";
            this.labelStart.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelStop
            // 
            this.labelStop.Location = new System.Drawing.Point(244, 86);
            this.labelStop.Name = "labelStop";
            this.labelStop.Size = new System.Drawing.Size(70, 13);
            this.labelStop.TabIndex = 1;
            this.labelStop.Text = "00:00:00.000";
            this.labelStop.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelStartDay
            // 
            this.labelStartDay.Location = new System.Drawing.Point(12, 64);
            this.labelStartDay.Name = "labelStartDay";
            this.labelStartDay.Size = new System.Drawing.Size(70, 13);
            this.labelStartDay.TabIndex = 6;
            this.labelStartDay.Text = "0000-00-00";
            this.labelStartDay.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelStopDay
            // 
            this.labelStopDay.Location = new System.Drawing.Point(244, 64);
            this.labelStopDay.Name = "labelStopDay";
            this.labelStopDay.Size = new System.Drawing.Size(70, 13);
            this.labelStopDay.TabIndex = 8;
            this.labelStopDay.Text = "0000-00-00";
            this.labelStopDay.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // textDay
            // 
            this.textDay.Location = new System.Drawing.Point(109, 62);
            this.textDay.Text = "0000-00-00";
            this.textDay.Name = "textDay";
            this.textDay.Size = new System.Drawing.Size(109, 20);
            this.textDay.TabIndex = 7;
            // 
            // comboZoneMode
            // 
            this.comboZoneMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboZoneMode.Items.AddRange(new object[] {
            "Log creator time",
            "Local time",
            "Universal time (UTC)",});
            this.comboZoneMode.Location = new System.Drawing.Point(10, 120);
            this.comboZoneMode.Name = "comboZoneMode";
            this.comboZoneMode.Size = new System.Drawing.Size(166, 21);
            this.comboZoneMode.TabIndex = 3;
            this.comboZoneMode.SelectedIndex = 0;
            // 
            // TimestampSelectDlg
            // 
            this.AcceptButton = this.buttonJump;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(326, 154);
            this.Controls.Add(this.textDay);
            this.Controls.Add(this.labelStopDay);
            this.Controls.Add(this.labelStartDay);
            this.Controls.Add(this.labelStop);
            this.Controls.Add(this.labelStart);
            this.Controls.Add(this.textTime);
            this.Controls.Add(this.buttonJump);
            this.Controls.Add(this.comboZoneMode);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.trackBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TimestampSelectDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Timestamp Selection";
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion
    }
}
