/*
 * A modal dialog that copies a histogram settings object into its controls and writes the edited
 * values back. loadSettings converts the stored bar width from milliseconds into the selected
 * unit, maps virtualBucketTimeInMs onto a six-step track bar, and turns messages-per-pixel into a
 * pinned message count using a pixel-height hint. saveSettings reverses each conversion and falls
 * back to defaults when text cannot be parsed. When normalization is on, it also rounds the raw
 * start and stop times outward to whole units with NormalizeLowerTime and NormalizeUpperTime.
 * Those two work in nanoseconds. The OK and Cancel buttons only set DialogResult; settings change
 * only when saveSettings is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
    public class histogram_settings : System.Windows.Forms.Form
    {
        private System.Windows.Forms.GroupBox groupHorz;
        private System.Windows.Forms.ComboBox comboHorzUnits;
        private System.Windows.Forms.TextBox textHorzAmount;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupVertical;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textVertPinnedScale;
        private System.Windows.Forms.RadioButton radioVertPinAxis;
        private System.Windows.Forms.RadioButton radioVertAutoScale;

        /// <summary>
        /// Nanoseconds per display unit, so startTimeRaw and stopTimeRaw are handled as nanosecond
        /// values; for example, one minute is 60 × 10^9. Only the two Normalize methods read these.
        /// </summary>
        private ulong NS_IN_ONE_MS = 1000000UL;
        private ulong NS_IN_ONE_SEC = 1000000000UL;
        private ulong NS_IN_ONE_MIN = 60000000000UL;
        private ulong NS_IN_ONE_HR = 3600000000000UL;

        private System.Windows.Forms.CheckBox checkHorzNormalizeUnits;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.GroupBox groupDisplay;
        private System.Windows.Forms.CheckBox checkShowWarnings;
        private System.Windows.Forms.CheckBox checkShowErrors;
        private System.Windows.Forms.CheckBox checkShowNotes;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupDataGranularity;
        private System.Windows.Forms.Label labelDataGranularity;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TrackBar trackBarDataGranularity;
        private System.Windows.Forms.GroupBox groupTitle;
        private System.Windows.Forms.TextBox textHistogramTitle;
        private System.Windows.Forms.Label label4;

        /// <summary>
        /// Pixel height used to convert between messages-per-pixel and the pinned message count. It
        /// stays 400 until loadSettings replaces it. A hint of zero makes saveSettings divide by
        /// zero in double arithmetic, which yields infinity or NaN rather than throwing.
        /// </summary>
        int m_numPixelsInDisplayHint = 400;

        public histogram_settings()
        {
            InitializeComponent();
            // Index 2 is "minutes" in the combo's item list, so that is the unit shown until
            // loadSettings picks one.
            comboHorzUnits.SelectedIndex = 2;

            // Scroll fires on mouse or keyboard moves but not when Value is set in code, so
            // loadSettings writes the label text itself.
            trackBarDataGranularity.Scroll += new EventHandler(trackBarDataGranularity_Scroll);
        }

        /// <summary>
        /// Fills every control from settings and records the pixel hint that saveSettings will use
        /// later; call it before showing the dialog.
        /// </summary>
        public void loadSettings(PELMEDEX.LogViewer.histogram_window.HistogramSettings settings, int numPixelsInDisplayHint)
        {
            m_numPixelsInDisplayHint = numPixelsInDisplayHint;

            // The amount shown is millisecondsPerBar divided by the unit size. A width that is not
            // a whole number of units does not survive a round trip, because saveSettings accepts
            // only whole numbers and otherwise falls back to one hour.
            switch (settings.bucketDisplayUnit)
            {
                case PELMEDEX.LogViewer.histogram_window.HistogramSettings.BucketDisplayUnit.Milliseconds:
                    comboHorzUnits.SelectedIndex = 0;
                    textHorzAmount.Text = (settings.millisecondsPerBar).ToString();
                    break;

                case PELMEDEX.LogViewer.histogram_window.HistogramSettings.BucketDisplayUnit.Seconds:
                    comboHorzUnits.SelectedIndex = 1;
                    textHorzAmount.Text = (settings.millisecondsPerBar / 1000).ToString();
                    break;

                case PELMEDEX.LogViewer.histogram_window.HistogramSettings.BucketDisplayUnit.Minutes:
                    comboHorzUnits.SelectedIndex = 2;
                    textHorzAmount.Text = (settings.millisecondsPerBar / 1000 / 60).ToString();
                    break;

                case PELMEDEX.LogViewer.histogram_window.HistogramSettings.BucketDisplayUnit.Hours:
                // Any unit not listed above is shown as hours.
                default:
                    comboHorzUnits.SelectedIndex = 3;
                    textHorzAmount.Text = (settings.millisecondsPerBar / 1000 / 60 / 60).ToString();
                    break;
            }

            // Forcing this on and hiding it means every saveSettings call after loadSettings
            // rounds the time bounds.
            checkHorzNormalizeUnits.Checked = true;
            checkHorzNormalizeUnits.Visible = false;

            // Each value maps to the smallest step at or above it. For example, 30000 ms lands on
            // step 4 ("1 minute"), and saveSettings then writes back 60000. Anything above 60000
            // becomes "1 hour". These labels must match the tables in
            // trackBarDataGranularity_Scroll and saveSettings.
            if (settings.virtualBucketTimeInMs <= 250)
            {
                trackBarDataGranularity.Value = 0;
                labelDataGranularity.Text = "250 milliseconds";
            }
            else if (settings.virtualBucketTimeInMs <= 500)
            {
                trackBarDataGranularity.Value = 1;
                labelDataGranularity.Text = "500 milliseconds";
            }
            else if (settings.virtualBucketTimeInMs <= 750)
            {
                trackBarDataGranularity.Value = 2;
                labelDataGranularity.Text = "750 milliseconds";
            }
            else if (settings.virtualBucketTimeInMs <= 1000)
            {
                trackBarDataGranularity.Value = 3;
                labelDataGranularity.Text = "1 second";
            }
            else if (settings.virtualBucketTimeInMs <= 60000)
            {
                trackBarDataGranularity.Value = 4;
                labelDataGranularity.Text = "1 minute";
            }
            else
            {
                trackBarDataGranularity.Value = 5;
                labelDataGranularity.Text = "1 hour";
            }

            checkShowErrors.Checked = settings.showErrors;
            checkShowWarnings.Checked = settings.showWarnings;
            checkShowNotes.Checked = settings.showNotes;


            // Pinned count = messages per pixel × pixel hint, and the cast drops any fraction; for
            // example, 2.5 × 400 gives "1000". The box is filled even when auto scale is selected.
            textVertPinnedScale.Text = ((int)(settings.YAxisMessagesPerPixel * m_numPixelsInDisplayHint)).ToString();
            radioVertAutoScale.Checked = settings.YAxisAutoScale;
            radioVertPinAxis.Checked = !settings.YAxisAutoScale;

            textHistogramTitle.Text = settings.windowTitle;
        }

        /// <summary>
        /// Writes the control values into settings, converting the amount to milliseconds, the time
        /// bounds to bar boundaries and the pinned count to messages per pixel.
        /// </summary>
        public void saveSettings(PELMEDEX.LogViewer.histogram_window.HistogramSettings settings)
        {
            long horzAmount = 0;

            // Convert.ToInt64 throws on empty, non-numeric, fractional or out-of-range text, which
            // sends control to the one-hour fallback below.
            try
            {
                horzAmount = Convert.ToInt64(textHorzAmount.Text);
                int unitsSelected = comboHorzUnits.SelectedIndex;
                switch (unitsSelected)
                {
                    case 0:
                        settings.bucketDisplayUnit = PELMEDEX.LogViewer.histogram_window.HistogramSettings.BucketDisplayUnit.Milliseconds;
                        break;

                    case 1:
                        settings.bucketDisplayUnit = PELMEDEX.LogViewer.histogram_window.HistogramSettings.BucketDisplayUnit.Seconds;
                        // The typed amount is converted to milliseconds here; for example, "5"
                        // with minutes selected becomes 5 × 60000 = 300000.
                        horzAmount *= 1000;
                        break;

                    case 2:
                        settings.bucketDisplayUnit = PELMEDEX.LogViewer.histogram_window.HistogramSettings.BucketDisplayUnit.Minutes;
                        horzAmount *= (1000 * 60);
                        break;

                    case 3:
                    // Index 3 and any other index, including -1 when nothing is selected, are
                    // treated as hours.
                    default:
                        settings.bucketDisplayUnit = PELMEDEX.LogViewer.histogram_window.HistogramSettings.BucketDisplayUnit.Hours;
                        horzAmount *= (1000 * 60 * 60);
                        break;
                }
            }
            catch (Exception e)
            {
                // The unit is reset together with the amount so the two stay consistent after a
                // parse failure.
                horzAmount = 3600 * 1000; // 1 hour in ms
                settings.bucketDisplayUnit = PELMEDEX.LogViewer.histogram_window.HistogramSettings.BucketDisplayUnit.Hours;
            }
            settings.millisecondsPerBar = horzAmount;

            settings.normalizeTimeBoundries = checkHorzNormalizeUnits.Checked;

            // Start is rounded down and stop is rounded up to the display unit, so the bar range
            // covers the raw range in whole units. The rounding uses the unit, not the bar width.
            if (settings.normalizeTimeBoundries == true)
            {
                settings.startTimeBar = NormalizeLowerTime(settings.startTimeRaw, settings.bucketDisplayUnit);
                settings.stopTimeBar = NormalizeUpperTime(settings.stopTimeRaw, settings.bucketDisplayUnit);
            }
            else
            {
                settings.startTimeBar = settings.startTimeRaw;
                settings.stopTimeBar = settings.stopTimeRaw;
            }

            // Position of the default label has no effect on matching; any value outside 0–5 gives
            // 1000 ms.
            switch (this.trackBarDataGranularity.Value)
            {
                case 0:
                    settings.virtualBucketTimeInMs = 250;
                    break;

                case 1:
                    settings.virtualBucketTimeInMs = 500;
                    break;

                case 2:
                    settings.virtualBucketTimeInMs = 750;
                    break;

                case 3:
                default:
                    settings.virtualBucketTimeInMs = 1000;
                    break;

                case 4:
                    settings.virtualBucketTimeInMs = 1000 * 60;
                    break;

                case 5:
                    settings.virtualBucketTimeInMs = 1000 * 60 * 60;
                    break;
            }

            settings.showErrors = checkShowErrors.Checked;
            settings.showWarnings = checkShowWarnings.Checked;
            settings.showNotes = checkShowNotes.Checked;

            // If the text is not a valid int, the empty catch leaves this at 1000, giving 1000 /
            // 400 = 2.5 messages per pixel with the default hint.
            int pinnedScaleYAxis = 1000;
            try
            {
                pinnedScaleYAxis = Convert.ToInt32(textVertPinnedScale.Text);
            }
            catch (Exception e)
            {
            }
            settings.YAxisMessagesPerPixel = ((double)pinnedScaleYAxis / (double)(m_numPixelsInDisplayHint));
            // The per-pixel scale is stored even when auto scale is chosen, so the pinned value is
            // kept for later.
            settings.YAxisAutoScale = radioVertAutoScale.Checked;

            settings.windowTitle = textHistogramTitle.Text;
        }

        /// <summary>
        /// Updates the label while the user moves the slider, using the same step-to-text table as
        /// loadSettings.
        /// </summary>
        private void trackBarDataGranularity_Scroll(object sender, EventArgs e)
        {
            switch (this.trackBarDataGranularity.Value)
            {
                case 0:
                    labelDataGranularity.Text = "250 milliseconds";
                    break;

                case 1:
                    labelDataGranularity.Text = "500 milliseconds";
                    break;

                case 2:
                    labelDataGranularity.Text = "750 milliseconds";
                    break;

                case 3:
                default:
                    labelDataGranularity.Text = "1 second";
                    break;


                case 4:
                    labelDataGranularity.Text = "1 minute";
                    break;

                case 5:
                    labelDataGranularity.Text = "1 hour";
                    break;
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(histogram_settings));
            this.groupHorz = new System.Windows.Forms.GroupBox();
            this.checkHorzNormalizeUnits = new System.Windows.Forms.CheckBox();
            this.comboHorzUnits = new System.Windows.Forms.ComboBox();
            this.textHorzAmount = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupVertical = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textVertPinnedScale = new System.Windows.Forms.TextBox();
            this.radioVertPinAxis = new System.Windows.Forms.RadioButton();
            this.radioVertAutoScale = new System.Windows.Forms.RadioButton();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupDisplay = new System.Windows.Forms.GroupBox();
            this.checkShowNotes = new System.Windows.Forms.CheckBox();
            this.checkShowWarnings = new System.Windows.Forms.CheckBox();
            this.checkShowErrors = new System.Windows.Forms.CheckBox();
            this.groupDataGranularity = new System.Windows.Forms.GroupBox();
            this.labelDataGranularity = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.trackBarDataGranularity = new System.Windows.Forms.TrackBar();
            this.groupTitle = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textHistogramTitle = new System.Windows.Forms.TextBox();
            this.groupHorz.SuspendLayout();
            this.groupVertical.SuspendLayout();
            this.groupDisplay.SuspendLayout();
            this.groupDataGranularity.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarDataGranularity)).BeginInit();
            this.groupTitle.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupHorz
            // 
            this.groupHorz.Controls.Add(this.checkHorzNormalizeUnits);
            this.groupHorz.Controls.Add(this.comboHorzUnits);
            this.groupHorz.Controls.Add(this.textHorzAmount);
            this.groupHorz.Controls.Add(this.label1);
            this.groupHorz.Location = new System.Drawing.Point(12, 78);
            this.groupHorz.Name = "groupHorz";
            this.groupHorz.Size = new System.Drawing.Size(347, 85);
            this.groupHorz.TabIndex = 1;
            this.groupHorz.TabStop = false;
            this.groupHorz.Text = "Horizontal Axis";
            // 
            // checkHorzNormalizeUnits
            // 
            this.checkHorzNormalizeUnits.AutoSize = true;
            this.checkHorzNormalizeUnits.Location = new System.Drawing.Point(13, 51);
            this.checkHorzNormalizeUnits.Name = "checkHorzNormalizeUnits";
            this.checkHorzNormalizeUnits.Size = new System.Drawing.Size(230, 17);
            this.checkHorzNormalizeUnits.TabIndex = 3;
            this.checkHorzNormalizeUnits.Text = "Normalize groups to nearest whole time unit";
            this.checkHorzNormalizeUnits.UseVisualStyleBackColor = true;
            // 
            // comboHorzUnits
            // 
            this.comboHorzUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboHorzUnits.FormattingEnabled = true;
            this.comboHorzUnits.Items.AddRange(new object[] {
            "milliseconds",
            "seconds",
            "minutes",
            "hours"});
            this.comboHorzUnits.Location = new System.Drawing.Point(190, 23);
            this.comboHorzUnits.Name = "comboHorzUnits";
            this.comboHorzUnits.Size = new System.Drawing.Size(119, 21);
            this.comboHorzUnits.TabIndex = 2;
            // 
            // textHorzAmount
            // 
            this.textHorzAmount.Location = new System.Drawing.Point(142, 23);
            this.textHorzAmount.Name = "textHorzAmount";
            this.textHorzAmount.Size = new System.Drawing.Size(44, 20);
            this.textHorzAmount.TabIndex = 1;
            this.textHorzAmount.Text = "1";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 26);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(133, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Group message counts by ";
            // 
            // groupVertical
            // 
            this.groupVertical.Controls.Add(this.label2);
            this.groupVertical.Controls.Add(this.textVertPinnedScale);
            this.groupVertical.Controls.Add(this.radioVertPinAxis);
            this.groupVertical.Controls.Add(this.radioVertAutoScale);
            this.groupVertical.Location = new System.Drawing.Point(12, 169);
            this.groupVertical.Name = "groupVertical";
            this.groupVertical.Size = new System.Drawing.Size(347, 80);
            this.groupVertical.TabIndex = 2;
            this.groupVertical.TabStop = false;
            this.groupVertical.Text = "Vertical Axis";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(239, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(54, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "messages";
            // 
            // textVertPinnedScale
            // 
            this.textVertPinnedScale.Location = new System.Drawing.Point(186, 45);
            this.textVertPinnedScale.Name = "textVertPinnedScale";
            this.textVertPinnedScale.Size = new System.Drawing.Size(47, 20);
            this.textVertPinnedScale.TabIndex = 2;
            // 
            // radioVertPinAxis
            // 
            this.radioVertPinAxis.AutoSize = true;
            this.radioVertPinAxis.Location = new System.Drawing.Point(9, 46);
            this.radioVertPinAxis.Name = "radioVertPinAxis";
            this.radioVertPinAxis.Size = new System.Drawing.Size(174, 17);
            this.radioVertPinAxis.TabIndex = 1;
            this.radioVertPinAxis.Text = "Pin the vertical axis maximum to";
            this.radioVertPinAxis.UseVisualStyleBackColor = true;
            // 
            // radioVertAutoScale
            // 
            this.radioVertAutoScale.AutoSize = true;
            this.radioVertAutoScale.Checked = true;
            this.radioVertAutoScale.Location = new System.Drawing.Point(9, 23);
            this.radioVertAutoScale.Name = "radioVertAutoScale";
            this.radioVertAutoScale.Size = new System.Drawing.Size(191, 17);
            this.radioVertAutoScale.TabIndex = 0;
            this.radioVertAutoScale.TabStop = true;
            this.radioVertAutoScale.Text = "Automatically scale the vertical axis";
            this.radioVertAutoScale.UseVisualStyleBackColor = true;
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(198, 409);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(78, 28);
            this.buttonOk.TabIndex = 5;
            this.buttonOk.Text = "&OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(282, 409);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(78, 28);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // groupDisplay
            // 
            this.groupDisplay.Controls.Add(this.checkShowNotes);
            this.groupDisplay.Controls.Add(this.checkShowWarnings);
            this.groupDisplay.Controls.Add(this.checkShowErrors);
            this.groupDisplay.Location = new System.Drawing.Point(12, 255);
            this.groupDisplay.Name = "groupDisplay";
            this.groupDisplay.Size = new System.Drawing.Size(347, 48);
            this.groupDisplay.TabIndex = 3;
            this.groupDisplay.TabStop = false;
            this.groupDisplay.Text = "Display";
            // 
            // checkShowNotes
            // 
            this.checkShowNotes.AutoSize = true;
            this.checkShowNotes.Checked = true;
            this.checkShowNotes.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkShowNotes.Location = new System.Drawing.Point(205, 19);
            this.checkShowNotes.Name = "checkShowNotes";
            this.checkShowNotes.Size = new System.Drawing.Size(84, 17);
            this.checkShowNotes.TabIndex = 2;
            this.checkShowNotes.Text = "Show Notes";
            this.checkShowNotes.UseVisualStyleBackColor = true;
            // 
            // checkShowWarnings
            // 
            this.checkShowWarnings.AutoSize = true;
            this.checkShowWarnings.Checked = true;
            this.checkShowWarnings.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkShowWarnings.Location = new System.Drawing.Point(98, 19);
            this.checkShowWarnings.Name = "checkShowWarnings";
            this.checkShowWarnings.Size = new System.Drawing.Size(101, 17);
            this.checkShowWarnings.TabIndex = 1;
            this.checkShowWarnings.Text = "Show Warnings";
            this.checkShowWarnings.UseVisualStyleBackColor = true;
            // 
            // checkShowErrors
            // 
            this.checkShowErrors.AutoSize = true;
            this.checkShowErrors.Checked = true;
            this.checkShowErrors.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkShowErrors.Location = new System.Drawing.Point(9, 19);
            this.checkShowErrors.Name = "checkShowErrors";
            this.checkShowErrors.Size = new System.Drawing.Size(83, 17);
            this.checkShowErrors.TabIndex = 0;
            this.checkShowErrors.Text = "Show Errors";
            this.checkShowErrors.UseVisualStyleBackColor = true;
            // 
            // groupDataGranularity
            // 
            this.groupDataGranularity.Controls.Add(this.labelDataGranularity);
            this.groupDataGranularity.Controls.Add(this.label3);
            this.groupDataGranularity.Controls.Add(this.trackBarDataGranularity);
            this.groupDataGranularity.Location = new System.Drawing.Point(12, 315);
            this.groupDataGranularity.Name = "groupDataGranularity";
            this.groupDataGranularity.Size = new System.Drawing.Size(347, 84);
            this.groupDataGranularity.TabIndex = 4;
            this.groupDataGranularity.TabStop = false;
            this.groupDataGranularity.Text = "Data Granularity";
            // 
            // labelDataGranularity
            // 
            this.labelDataGranularity.AutoSize = true;
            this.labelDataGranularity.Location = new System.Drawing.Point(165, 0);
            this.labelDataGranularity.Name = "labelDataGranularity";
            this.labelDataGranularity.Size = new System.Drawing.Size(51, 13);
            this.labelDataGranularity.TabIndex = 2;
            this.labelDataGranularity.Text = "1 second";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 19);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(148, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "Compute data points down to:";
            // 
            // trackBarDataGranularity
            // 
            this.trackBarDataGranularity.Location = new System.Drawing.Point(6, 36);
            this.trackBarDataGranularity.Maximum = 5;
            this.trackBarDataGranularity.Name = "trackBarDataGranularity";
            this.trackBarDataGranularity.Size = new System.Drawing.Size(335, 45);
            this.trackBarDataGranularity.TabIndex = 0;
            // 
            // groupTitle
            // 
            this.groupTitle.Controls.Add(this.textHistogramTitle);
            this.groupTitle.Controls.Add(this.label4);
            this.groupTitle.Location = new System.Drawing.Point(12, 12);
            this.groupTitle.Name = "groupTitle";
            this.groupTitle.Size = new System.Drawing.Size(347, 58);
            this.groupTitle.TabIndex = 0;
            this.groupTitle.TabStop = false;
            this.groupTitle.Text = "Histogram Title";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 25);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(30, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Title:";
            // 
            // textHistogramTitle
            // 
            this.textHistogramTitle.Location = new System.Drawing.Point(42, 22);
            this.textHistogramTitle.Name = "textHistogramTitle";
            this.textHistogramTitle.Size = new System.Drawing.Size(290, 20);
            this.textHistogramTitle.TabIndex = 1;
            // 
            // histogram_settings
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(372, 449);
            this.Controls.Add(this.groupTitle);
            this.Controls.Add(this.groupDataGranularity);
            this.Controls.Add(this.groupDisplay);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.groupVertical);
            this.Controls.Add(this.groupHorz);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(327, 211);
            this.Name = "histogram_settings";
            this.Text = "Histogram Settings";
            this.groupHorz.ResumeLayout(false);
            this.groupHorz.PerformLayout();
            this.groupVertical.ResumeLayout(false);
            this.groupVertical.PerformLayout();
            this.groupDisplay.ResumeLayout(false);
            this.groupDisplay.PerformLayout();
            this.groupDataGranularity.ResumeLayout(false);
            this.groupDataGranularity.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarDataGranularity)).EndInit();
            this.groupTitle.ResumeLayout(false);
            this.groupTitle.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Rounds time down to a whole multiple of the unit by integer division and multiplication.
        /// For example, 90 s (90 × 10^9 ns) with Minutes gives 60 × 10^9; unlisted units round to
        /// hours.
        /// </summary>
        ulong NormalizeLowerTime(ulong time, PELMEDEX.LogViewer.histogram_window.HistogramSettings.BucketDisplayUnit boundryUnits)
        {
            ulong roundedTime = time;
            switch (boundryUnits)
            {
                case PELMEDEX.LogViewer.histogram_window.HistogramSettings.BucketDisplayUnit.Milliseconds:
                    {
                        roundedTime = ((time / NS_IN_ONE_MS) * NS_IN_ONE_MS);
                    }
                    break;

                case PELMEDEX.LogViewer.histogram_window.HistogramSettings.BucketDisplayUnit.Seconds:
                    {
                        roundedTime = ((time / NS_IN_ONE_SEC) * NS_IN_ONE_SEC);
                    }
                    break;

                case PELMEDEX.LogViewer.histogram_window.HistogramSettings.BucketDisplayUnit.Minutes:
                    {
                        roundedTime = ((time / NS_IN_ONE_MIN) * NS_IN_ONE_MIN);
                    }
                    break;

                case PELMEDEX.LogViewer.histogram_window.HistogramSettings.BucketDisplayUnit.Hours:
                default:
                    {
                        roundedTime = ((time / NS_IN_ONE_HR) * NS_IN_ONE_HR);
                    }
                    break;
            }

            return (roundedTime);
        }

        /// <summary>
        /// Rounds time up to the next whole multiple of the unit, returning exact multiples
        /// unchanged. For example, 90 s with Minutes becomes 120 s, while 120 s stays 120 s;
        /// unlisted units round to hours.
        /// </summary>
        ulong NormalizeUpperTime(ulong time, PELMEDEX.LogViewer.histogram_window.HistogramSettings.BucketDisplayUnit boundryUnits)
        {
            ulong roundedTime = time;
            switch (boundryUnits)
            {
                case PELMEDEX.LogViewer.histogram_window.HistogramSettings.BucketDisplayUnit.Milliseconds:
                    {
                        if ((time % NS_IN_ONE_MS) == 0)
                        {
                            return (time);
                        }
                        else
                        {
                            roundedTime = (((time / NS_IN_ONE_MS) + 1) * NS_IN_ONE_MS);
                        }
                    }
                    break;

                case PELMEDEX.LogViewer.histogram_window.HistogramSettings.BucketDisplayUnit.Seconds:
                    {
                        if ((time % NS_IN_ONE_SEC) == 0)
                        {
                            return (time);
                        }
                        else
                        {
                            roundedTime = (((time / NS_IN_ONE_SEC) + 1) * NS_IN_ONE_SEC);
                        }
                    }
                    break;

                case PELMEDEX.LogViewer.histogram_window.HistogramSettings.BucketDisplayUnit.Minutes:
                    {
                        if ((time % NS_IN_ONE_MIN) == 0)
                        {
                            return (time);
                        }
                        else
                        {
                            roundedTime = (((time / NS_IN_ONE_MIN) + 1) * NS_IN_ONE_MIN);
                        }
                    }
                    break;

                case PELMEDEX.LogViewer.histogram_window.HistogramSettings.BucketDisplayUnit.Hours:
                default:
                    {
                        if ((time % NS_IN_ONE_HR) == 0)
                        {
                            return (time);
                        }
                        else
                        {
                            roundedTime = (((time / NS_IN_ONE_HR) + 1) * NS_IN_ONE_HR);
                        }
                    }
                    break;
            }

            return (roundedTime);
        }
    }
}
