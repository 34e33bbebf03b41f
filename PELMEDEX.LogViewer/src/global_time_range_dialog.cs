/*
 * Lets the user narrow the visible time span of a log with an optional start bound and an optional
 * end bound. initialize picks a zone offset from the view option, prints the whole log range, and
 * pre-fills each box with the current clamp or, when that end is unrestricted, the log's own
 * bound. OK parses the ticked boxes with the same offset, checks their order and only then stores
 * the new clamp. The caller reads it through global_time_clamp_lo and global_time_clamp_hi. Cancel
 * leaves the values initialize received.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// Edits the global time clamp of a log window. Times are shown and typed in the window's time
    /// zone view ("yyyy-MM-dd HH:mm:ss.fffffff"); an unticked end means "not restricted", which is
    /// the start of the log for the low end and LogWindow.REALLY_HIGH_TIME_VALUE for the high end.
    /// </summary>
    public class global_time_range_dialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label labelRange;
        private System.Windows.Forms.CheckBox checkStart;
        private System.Windows.Forms.TextBox textStart;
        private System.Windows.Forms.CheckBox checkStop;
        private System.Windows.Forms.TextBox textStop;
        private System.Windows.Forms.Label labelZone;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;

        /// <summary>
        /// Kept because an unticked start stores the log start as the low clamp.
        /// </summary>
        private ulong m_wholeLogStart;
        private ulong m_clampLo;
        private ulong m_clampHi;
        /// <summary>
        /// The same offset is used for display and for parsing on OK, so text typed in the shown
        /// zone converts back consistently.
        /// </summary>
        private int m_EffectiveZoneOffset;

        public global_time_range_dialog()
        {
            InitializeComponent();

            this.checkStart.CheckedChanged += new EventHandler(this.check_CheckedChanged);
            this.checkStop.CheckedChanged += new EventHandler(this.check_CheckedChanged);
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
        }

        public void initialize(ulong wholeLogStart, ulong wholeLogEnd, ulong clampLo, ulong clampHi, TimeZoneViewOption timeZoneOption, int logZoneOffset, int localZoneOffset)
        {
            m_wholeLogStart = wholeLogStart;
            m_clampLo = clampLo;
            m_clampHi = clampHi;

            string zoneTag;
            switch (timeZoneOption)
            {
                case TimeZoneViewOption.eTimeZoneLogLocal: m_EffectiveZoneOffset = logZoneOffset; zoneTag = "log creator's time zone (C)"; break;
                case TimeZoneViewOption.eTimeZoneMyLocal: m_EffectiveZoneOffset = localZoneOffset; zoneTag = "my local time zone (L)"; break;
                // Any other view option uses offset 0.
                default: m_EffectiveZoneOffset = 0; zoneTag = "UTC (U)"; break;
            }
            labelZone.Text = "Times are in the " + zoneTag + ".";
            labelRange.Text = String.Format("Log range: {0}  -  {1}",
                Helpers.timestamp_as_string(wholeLogStart, m_EffectiveZoneOffset, true),
                Helpers.timestamp_as_string(wholeLogEnd, m_EffectiveZoneOffset, true));

            // A low clamp at or before the log start counts as unrestricted, so the start box is
            // unticked.
            checkStart.Checked = clampLo > wholeLogStart;
            textStart.Text = Helpers.timestamp_as_string(checkStart.Checked ? clampLo : wholeLogStart, m_EffectiveZoneOffset, true);
            checkStop.Checked = clampHi != LogWindow.REALLY_HIGH_TIME_VALUE;
            // An unticked end still shows the log's last time, ready to edit if the user ticks it.
            textStop.Text = Helpers.timestamp_as_string(checkStop.Checked ? clampHi : wholeLogEnd, m_EffectiveZoneOffset, true);
            // Called directly because setting Checked raises CheckedChanged only when the value
            // changes; an unchanged unticked box would otherwise stay enabled from the designer.
            check_CheckedChanged(this, EventArgs.Empty);
        }

        public ulong global_time_clamp_lo()
        {
            return m_clampLo;
        }

        public ulong global_time_clamp_hi()
        {
            return m_clampHi;
        }

        private void check_CheckedChanged(object sender, EventArgs e)
        {
            textStart.Enabled = checkStart.Checked;
            textStop.Enabled = checkStop.Checked;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            ulong lo = m_wholeLogStart;
            ulong hi = LogWindow.REALLY_HIGH_TIME_VALUE;
            if (checkStart.Checked)
            {
                lo = Helpers.string_as_timestamp(textStart.Text.Trim(), m_EffectiveZoneOffset);
                // A result of 0 is how unparseable text is detected here.
                if (lo == 0)
                {
                    reject(textStart, "The start time is not a valid time (yyyy-MM-dd HH:mm:ss.fffffff).");
                    return;
                }
            }
            if (checkStop.Checked)
            {
                hi = Helpers.string_as_timestamp(textStop.Text.Trim(), m_EffectiveZoneOffset);
                if (hi == 0)
                {
                    reject(textStop, "The end time is not a valid time (yyyy-MM-dd HH:mm:ss.fffffff).");
                    return;
                }
            }
            // Equal bounds pass. An unticked end is REALLY_HIGH_TIME_VALUE and is compared like
            // any other value.
            if (lo > hi)
            {
                reject(textStop, "The end time is before the start time.");
                return;
            }
            // The clamps change only after every check passes, so a rejected OK keeps the earlier
            // values.
            m_clampLo = lo;
            m_clampHi = hi;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void reject(TextBox box, string message)
        {
            MessageBox.Show(this, message, "Global Time Range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            box.Focus();
            box.SelectAll();
        }

        private void InitializeComponent()
        {
            this.labelRange = new System.Windows.Forms.Label();
            this.checkStart = new System.Windows.Forms.CheckBox();
            this.textStart = new System.Windows.Forms.TextBox();
            this.checkStop = new System.Windows.Forms.CheckBox();
            this.textStop = new System.Windows.Forms.TextBox();
            this.labelZone = new System.Windows.Forms.Label();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelRange
            // 
            this.labelRange.AutoSize = true;
            this.labelRange.Location = new System.Drawing.Point(12, 12);
            this.labelRange.Name = "labelRange";
            this.labelRange.TabIndex = 0;
            // 
            // checkStart
            // 
            this.checkStart.AutoSize = true;
            this.checkStart.Location = new System.Drawing.Point(12, 42);
            this.checkStart.Name = "checkStart";
            this.checkStart.TabIndex = 1;
            this.checkStart.Text = "Hide entries &before:";
            this.checkStart.UseVisualStyleBackColor = true;
            // 
            // textStart
            // 
            this.textStart.Location = new System.Drawing.Point(170, 40);
            this.textStart.Name = "textStart";
            this.textStart.Size = new System.Drawing.Size(230, 20);
            this.textStart.TabIndex = 2;
            // 
            // checkStop
            // 
            this.checkStop.AutoSize = true;
            this.checkStop.Location = new System.Drawing.Point(12, 72);
            this.checkStop.Name = "checkStop";
            this.checkStop.TabIndex = 3;
            this.checkStop.Text = "Hide entries &after:";
            this.checkStop.UseVisualStyleBackColor = true;
            // 
            // textStop
            // 
            this.textStop.Location = new System.Drawing.Point(170, 70);
            this.textStop.Name = "textStop";
            this.textStop.Size = new System.Drawing.Size(230, 20);
            this.textStop.TabIndex = 4;
            // 
            // labelZone
            // 
            this.labelZone.AutoSize = true;
            this.labelZone.Location = new System.Drawing.Point(12, 102);
            this.labelZone.Name = "labelZone";
            this.labelZone.TabIndex = 5;
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(238, 130);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(78, 26);
            this.buttonOk.TabIndex = 6;
            this.buttonOk.Text = "&OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(322, 130);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(78, 26);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // global_time_range_dialog
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(412, 168);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.labelZone);
            this.Controls.Add(this.textStop);
            this.Controls.Add(this.checkStop);
            this.Controls.Add(this.textStart);
            this.Controls.Add(this.checkStart);
            this.Controls.Add(this.labelRange);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "global_time_range_dialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Global Time Range Filter";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
