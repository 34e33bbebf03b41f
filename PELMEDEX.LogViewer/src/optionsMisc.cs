/*
 * Builds the Misc tab of an options dialog and moves its settings between the controls and a
 * Configuration object. The constructor lays out the controls and fills both unit combo boxes with
 * milliseconds, seconds, minutes and hours, in that order. It wires the extension-association
 * button only on Win32NT platforms. LoadConfig turns stored millisecond values into a number plus
 * a unit index, and SaveConfig reverses that by multiplying the typed number by the chosen unit's
 * factor. Every parse in SaveConfig sits in its own try block, so bad text leaves that stored
 * value as it was instead of throwing.
 */
#region Using directives

using System;
using System.Windows.Forms;

#endregion

namespace PELMEDEX.LogViewer
{ // namespace begin

    /// <summary>
    /// Being a TabPage, this is placed inside a TabControl; the combo item order set up in the
    /// constructor is what both config methods rely on when they map indexes to units.
    /// </summary>
    public class optionsMisc : TabPage, IOptionsPage
    { // class begin

        #region Form designer stuff

        /// <summary>
        /// Never assigned in the shown code, so it stays null and Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Unit picker for the time coloring interval; its index 0 to 3 maps to the
        /// ColoringResolution cases in LoadConfig and SaveConfig.
        /// </summary>
        private ComboBox comboTimeColoringInterval;
        private Label labelTimeColoring;
        private TextBox textTimeColoringInterval;
        private Label labelRefreshTimer;
        private TextBox textRefreshTimer;
        private CheckBox checkboxMenuColorHack;
        private Label labelMRU;
        private TextBox textMRUsize;
        private Label labelSetExtAssoc;
        private Label labelCurentExtAssoc;
        private Button buttonSetExtAssoc;
        private CheckBox checkboxSendTimeLimitsToGlobal;
        private CheckBox checkCloseExternalAppOnSuccess;
        private Label labelHistogramBucket;
        /// <summary>
        /// Only one of the two radio buttons is checked at a time; SaveConfig records just whether
        /// the time button is the checked one.
        /// </summary>
        private RadioButton radioHistogramBucketNum;
        private RadioButton radioHistogramBucketTime;
        private TextBox textHistogramBucketNum;
        private TextBox textHistogramBucketTime;
        /// <summary>
        /// Unit picker for the histogram bucket time, using the same index-to-unit mapping as the
        /// coloring combo.
        /// </summary>
        private ComboBox comboHistogramBucketTimeUnits;
        private CheckBox checkEnableDispatchThreadsViewing;


        /// <summary>
        /// Releases the components container when disposing managed resources, then lets TabPage
        /// dispose the page and its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        { // method begin
            if (disposing && (components != null))
            {
                components.Dispose();
            } // if

            base.Dispose(disposing);
        } // method end


        /// <summary>
        /// Creates and places every control. Placement is chained: most controls take Left or Top
        /// from the Right or Bottom of a control placed earlier, so these assignments must stay in
        /// this order, and moving one block shifts everything positioned from it. SuspendLayout,
        /// then ResumeLayout(false) followed by PerformLayout, holds layout work until all controls
        /// have been added.
        /// </summary>
        private void InitializeComponent()
        { // method begin
            this.comboTimeColoringInterval = new ComboBox();
            this.labelTimeColoring = new Label();
            this.textTimeColoringInterval = new TextBox();

            this.labelRefreshTimer = new Label();
            this.textRefreshTimer = new TextBox();

            this.checkboxMenuColorHack = new CheckBox();

            this.labelMRU = new Label();
            this.textMRUsize = new TextBox();

            this.labelSetExtAssoc = new Label();
            this.labelCurentExtAssoc = new Label();
            this.buttonSetExtAssoc = new Button();

            this.checkboxSendTimeLimitsToGlobal = new CheckBox();
            this.checkCloseExternalAppOnSuccess = new CheckBox();

            this.labelHistogramBucket = new Label();
            this.radioHistogramBucketNum = new RadioButton();
            this.radioHistogramBucketTime = new RadioButton();
            this.textHistogramBucketNum = new TextBox();
            this.textHistogramBucketTime = new TextBox();
            this.comboHistogramBucketTimeUnits = new ComboBox();

            this.checkEnableDispatchThreadsViewing = new CheckBox();

            this.SuspendLayout();

            //////////////////////////////// Time coloring

            this.labelTimeColoring.AutoSize = true;
            this.labelTimeColoring.Location = new System.Drawing.Point(12, 9);
            this.labelTimeColoring.Name = "labelTimeColoring";
            this.labelTimeColoring.Size = new System.Drawing.Size(210, 13);
            this.labelTimeColoring.TabIndex = 0;
            this.labelTimeColoring.Text = "When coloring by time change colors every";

            this.textTimeColoringInterval.Name = "textTimeColoringInterval";
            this.textTimeColoringInterval.Left = labelTimeColoring.Right + 3;
            this.textTimeColoringInterval.Top = this.labelTimeColoring.Top;
            this.textTimeColoringInterval.Width = 70;
            this.textTimeColoringInterval.Height = 21;
            this.textTimeColoringInterval.Visible = true;
            this.textTimeColoringInterval.Text = "1";
            this.textTimeColoringInterval.Multiline = false;
            this.textTimeColoringInterval.Anchor =
                System.Windows.Forms.AnchorStyles.Top |
                System.Windows.Forms.AnchorStyles.Left;
            this.textTimeColoringInterval.TabStop = true;
            this.textTimeColoringInterval.TabIndex = 1;

            this.comboTimeColoringInterval.DropDownHeight = 100;
            this.comboTimeColoringInterval.DropDownStyle =
                System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboTimeColoringInterval.FormattingEnabled = true;
            this.comboTimeColoringInterval.IntegralHeight = false;
            this.comboTimeColoringInterval.Left = textTimeColoringInterval.Right + 3;
            this.comboTimeColoringInterval.Top = this.textTimeColoringInterval.Top;
            this.comboTimeColoringInterval.Name = "comboTimeColoringInterval";
            this.comboTimeColoringInterval.Size = new System.Drawing.Size(156, 21);
            this.comboTimeColoringInterval.Sorted = false;
            this.comboTimeColoringInterval.TabIndex = 2;

            //////////////////////////////// Automatic refresh

            this.labelRefreshTimer.AutoSize = true;
            this.labelRefreshTimer.Location = new System.Drawing.Point(12, 40);
            this.labelRefreshTimer.Name = "labelRefreshTimer";
            this.labelRefreshTimer.Size = new System.Drawing.Size(210, 13);
            this.labelRefreshTimer.TabIndex = 3;
            this.labelRefreshTimer.Text = "Automatic log refresh interval (seconds):";

            this.textRefreshTimer.Name = "textRefreshTimer";
            this.textRefreshTimer.Left = labelRefreshTimer.Right + 3;
            this.textRefreshTimer.Top = labelRefreshTimer.Top;
            this.textRefreshTimer.Width = 70;
            this.textRefreshTimer.Height = 17;
            this.textRefreshTimer.Visible = true;
            this.textRefreshTimer.Text = "5";
            this.textRefreshTimer.Multiline = false;
            this.textRefreshTimer.Anchor =
                System.Windows.Forms.AnchorStyles.Top |
                System.Windows.Forms.AnchorStyles.Left;
            this.textRefreshTimer.TabStop = true;
            this.textRefreshTimer.TabIndex = 4;

            //////////////////////////////// Dumb little fix

            this.checkboxMenuColorHack.Name = "checkboxMenuColorHack";
            this.checkboxMenuColorHack.Left = labelRefreshTimer.Left;
            this.checkboxMenuColorHack.Top = this.textRefreshTimer.Bottom + 8;
            this.checkboxMenuColorHack.Width = 227; // check box + text
            this.checkboxMenuColorHack.Height = 17;
            this.checkboxMenuColorHack.Visible = true;
            this.checkboxMenuColorHack.Text = "Apply bug fix for system menu coloring";
            this.checkboxMenuColorHack.Anchor =
                System.Windows.Forms.AnchorStyles.Top |
                System.Windows.Forms.AnchorStyles.Left;
            this.checkboxMenuColorHack.TabIndex = 5;
            this.checkboxMenuColorHack.Checked = false;
            this.checkboxMenuColorHack.CheckAlign =
                System.Drawing.ContentAlignment.TopRight;

            //////////////////////////////// MRU size

            this.labelMRU.AutoSize = true;
            this.labelMRU.Left = labelRefreshTimer.Left;
            this.labelMRU.Top = checkboxMenuColorHack.Bottom + 12;
            this.labelMRU.Width = 210;
            this.labelMRU.Height = 17;
            this.labelMRU.Name = "labelMRU";
            this.labelMRU.TabIndex = 6;
            this.labelMRU.Text = "Size of File menu MRU list:";

            this.textMRUsize.Name = "textMRUsize";
            this.textMRUsize.Left = labelMRU.Right + 3;
            this.textMRUsize.Top = labelMRU.Top - 2;
            this.textMRUsize.Width = 70;
            this.textMRUsize.Height = 17;
            this.textMRUsize.Visible = true;
            this.textMRUsize.Text = "10";
            this.textMRUsize.Multiline = false;
            this.textMRUsize.Anchor =
                System.Windows.Forms.AnchorStyles.Top |
                System.Windows.Forms.AnchorStyles.Left;
            this.textMRUsize.TabStop = true;
            this.textMRUsize.TabIndex = 7;

            //////////////////////////////// Extension association

            this.labelSetExtAssoc.AutoSize = true;
            this.labelSetExtAssoc.Left = labelRefreshTimer.Left;
            this.labelSetExtAssoc.Top = textMRUsize.Bottom + 8;
            this.labelSetExtAssoc.Width = 210;
            this.labelSetExtAssoc.Height = 17;
            this.labelSetExtAssoc.Name = "labelSetExtAssoc";
            this.labelSetExtAssoc.TabIndex = 8;
            this.labelSetExtAssoc.Text = "Set the .ininlog extension association";

            this.buttonSetExtAssoc.Top = labelSetExtAssoc.Top - 2;
            this.buttonSetExtAssoc.Left = textMRUsize.Left;
            this.buttonSetExtAssoc.Name = "buttonSetExtAssoc";
            this.buttonSetExtAssoc.Size = new System.Drawing.Size(70, 23);
            this.buttonSetExtAssoc.TabIndex = 10;
            this.buttonSetExtAssoc.Text = "Set";

            this.labelCurentExtAssoc.AutoSize = true;
            this.labelCurentExtAssoc.Left = buttonSetExtAssoc.Right + 5;
            this.labelCurentExtAssoc.Top = labelSetExtAssoc.Top + 2;
            this.labelCurentExtAssoc.Width = 420 - labelCurentExtAssoc.Left;
            this.labelCurentExtAssoc.Height = 17;
            this.labelCurentExtAssoc.Name = "labelCurentExtAssoc";
            this.labelCurentExtAssoc.TabIndex = 9;
            this.labelCurentExtAssoc.Text = "(Currently unset)";

            //////////////////////////////// Send Time limits to global filter

            this.checkboxSendTimeLimitsToGlobal.Name =
                "checkboxSendTimeLimitsToGlobal";
            this.checkboxSendTimeLimitsToGlobal.Left = labelRefreshTimer.Left;
            this.checkboxSendTimeLimitsToGlobal.Top = this.buttonSetExtAssoc.Bottom + 8;
            this.checkboxSendTimeLimitsToGlobal.Width = 227; // check box + text
            this.checkboxSendTimeLimitsToGlobal.Height = 17;
            this.checkboxSendTimeLimitsToGlobal.Visible = true;
            this.checkboxSendTimeLimitsToGlobal.Text =
                "Set Time Limits to &Global Range";
            this.checkboxSendTimeLimitsToGlobal.Anchor =
                System.Windows.Forms.AnchorStyles.Top |
                System.Windows.Forms.AnchorStyles.Left;
            this.checkboxSendTimeLimitsToGlobal.TabIndex = 10;
            this.checkboxSendTimeLimitsToGlobal.Checked = false;
            this.checkboxSendTimeLimitsToGlobal.CheckAlign =
                System.Drawing.ContentAlignment.TopRight;

            this.checkCloseExternalAppOnSuccess.Name =
                "checkCloseExternalAppOnSuccess";
            this.checkCloseExternalAppOnSuccess.Left = labelRefreshTimer.Left;
            this.checkCloseExternalAppOnSuccess.Top = this.checkboxSendTimeLimitsToGlobal.Bottom + 8;
            this.checkCloseExternalAppOnSuccess.Width = 227; // check box + text
            this.checkCloseExternalAppOnSuccess.Height = 17;
            this.checkCloseExternalAppOnSuccess.Visible = true;
            this.checkCloseExternalAppOnSuccess.Text =
                "Close &Snipper Monitor on Successful Snip";
            this.checkCloseExternalAppOnSuccess.Anchor =
                System.Windows.Forms.AnchorStyles.Top |
                System.Windows.Forms.AnchorStyles.Left;
            this.checkCloseExternalAppOnSuccess.TabIndex = 11;
            this.checkCloseExternalAppOnSuccess.Checked = false;
            this.checkCloseExternalAppOnSuccess.CheckAlign =
                System.Drawing.ContentAlignment.TopRight;

            //////////////////////////////// Histogram bucket size

            this.labelHistogramBucket.AutoSize = true;
            this.labelHistogramBucket.Left = checkCloseExternalAppOnSuccess.Left;
            this.labelHistogramBucket.Top = checkCloseExternalAppOnSuccess.Bottom + 10;
            this.labelHistogramBucket.Name = "labelHistogramBucket";
            this.labelHistogramBucket.TabIndex = 12;
            this.labelHistogramBucket.Text = "When starting a new histogram default bucket size to:";

            this.radioHistogramBucketNum.Name = "radioHistogramBucketNum";
            this.radioHistogramBucketNum.Left = labelHistogramBucket.Left + 35;
            this.radioHistogramBucketNum.Top = labelHistogramBucket.Bottom + 3;
            this.radioHistogramBucketNum.Width = 200;
            this.radioHistogramBucketNum.Checked = true;
            this.radioHistogramBucketNum.Text = "approximate number of &buckets:";
            this.radioHistogramBucketNum.TabStop = true;
            this.radioHistogramBucketNum.TabIndex = 13;

            this.textHistogramBucketNum.Name = "textHistogramBucketNum";
            this.textHistogramBucketNum.Left = radioHistogramBucketNum.Right + 3;
            this.textHistogramBucketNum.Top = radioHistogramBucketNum.Top;
            this.textHistogramBucketNum.Width = 70;
            this.textHistogramBucketNum.Height = 21;
            this.textHistogramBucketNum.Text = "10";
            this.textHistogramBucketNum.Multiline = false;
            this.textHistogramBucketNum.TabStop = true;
            this.textHistogramBucketNum.TabIndex = 14;

            this.radioHistogramBucketTime.Name = "radioHistogramBucketTime";
            this.radioHistogramBucketTime.Left = labelHistogramBucket.Left + 35;
            this.radioHistogramBucketTime.Top = radioHistogramBucketNum.Bottom + 3;
            this.radioHistogramBucketTime.Width = 200;
            this.radioHistogramBucketTime.Checked = false;
            this.radioHistogramBucketTime.Text = "approximate &time:";
            this.radioHistogramBucketTime.TabStop = true;
            this.radioHistogramBucketTime.TabIndex = 15;

            this.textHistogramBucketTime.Name = "textHistogramBucketTime";
            this.textHistogramBucketTime.Left = radioHistogramBucketTime.Right + 3;
            this.textHistogramBucketTime.Top = radioHistogramBucketTime.Top;
            this.textHistogramBucketTime.Width = 70;
            this.textHistogramBucketTime.Height = 21;
            this.textHistogramBucketTime.Text = "10";
            this.textHistogramBucketTime.Multiline = false;
            this.textHistogramBucketTime.TabStop = true;
            this.textHistogramBucketTime.TabIndex = 14;

            this.comboHistogramBucketTimeUnits.DropDownHeight = 100;
            this.comboHistogramBucketTimeUnits.DropDownStyle =
                System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboHistogramBucketTimeUnits.FormattingEnabled = true;
            this.comboHistogramBucketTimeUnits.IntegralHeight = false;
            this.comboHistogramBucketTimeUnits.Left = this.textHistogramBucketTime.Right + 6;
            this.comboHistogramBucketTimeUnits.Top = this.textHistogramBucketTime.Top;
            this.comboHistogramBucketTimeUnits.Name = "comboHistogramBucketTimeUnits";
            this.comboHistogramBucketTimeUnits.Size = new System.Drawing.Size(156, 21);
            this.comboHistogramBucketTimeUnits.Sorted = false;
            this.comboHistogramBucketTimeUnits.TabIndex = 15;

            this.checkEnableDispatchThreadsViewing.Name =
                "checkEnableDispatchThreadsViewing";
            this.checkEnableDispatchThreadsViewing.Left = labelRefreshTimer.Left;
            this.checkEnableDispatchThreadsViewing.Top = this.radioHistogramBucketTime.Bottom + 8;
            this.checkEnableDispatchThreadsViewing.Width = 227; // check box + text
            this.checkEnableDispatchThreadsViewing.Height = 17;
            this.checkEnableDispatchThreadsViewing.Visible = true;
            this.checkEnableDispatchThreadsViewing.Text =
                "Enable Dispatch Threads viewing";
            this.checkEnableDispatchThreadsViewing.Anchor =
                System.Windows.Forms.AnchorStyles.Top |
                System.Windows.Forms.AnchorStyles.Left;
            this.checkEnableDispatchThreadsViewing.TabIndex = 16;
            this.checkEnableDispatchThreadsViewing.Checked = false;
            this.checkEnableDispatchThreadsViewing.CheckAlign =
                System.Drawing.ContentAlignment.TopRight;

            //////////////////////////////// Miscellaneous form stuff

            this.ClientSize = new System.Drawing.Size(425, 403);

            // Add controls
            this.Controls.Add(this.comboTimeColoringInterval);
            this.Controls.Add(this.labelTimeColoring);
            this.Controls.Add(this.textTimeColoringInterval);

            this.Controls.Add(this.labelRefreshTimer);
            this.Controls.Add(this.textRefreshTimer);

            this.Controls.Add(this.checkboxMenuColorHack);

            this.Controls.Add(this.labelMRU);
            this.Controls.Add(this.textMRUsize);

            this.Controls.Add(this.labelSetExtAssoc);
            this.Controls.Add(this.labelCurentExtAssoc);
            this.Controls.Add(this.buttonSetExtAssoc);

            this.Controls.Add(this.checkboxSendTimeLimitsToGlobal);
            this.Controls.Add(this.checkCloseExternalAppOnSuccess);

            this.Controls.Add(this.labelHistogramBucket);
            this.Controls.Add(this.radioHistogramBucketNum);
            this.Controls.Add(this.radioHistogramBucketTime);
            this.Controls.Add(this.textHistogramBucketNum);
            this.Controls.Add(this.textHistogramBucketTime);
            this.Controls.Add(this.comboHistogramBucketTimeUnits);

            this.Controls.Add(this.checkEnableDispatchThreadsViewing);

            this.Font = new System.Drawing.Font(
                "Microsoft Sans Serif",
                8F,
                System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point,
                ((byte)(0)));
            this.Name = "optionsMisc";
            this.Text = "Misc";
            this.ResumeLayout(false);
            this.PerformLayout();
        } // method end

        #endregion

        #region Constructor stuff


        public optionsMisc()
        { // constructor begin
            // Must run first, because it creates the combo boxes and labels used below; without it
            // they would be null.
            InitializeComponent();

            // The order milliseconds, seconds, minutes, hours is what indexes 0 to 3 mean in
            // LoadConfig and SaveConfig, so inserting or reordering an item changes which unit
            // gets saved.
            comboTimeColoringInterval.Items.Add(new ComboTimeFactor("milliseconds", 1));
            comboTimeColoringInterval.Items.Add(new ComboTimeFactor("seconds", 1000));
            comboTimeColoringInterval.Items.Add(new ComboTimeFactor("minutes", 60 * 1000));
            comboTimeColoringInterval.Items.Add(new ComboTimeFactor("hours", 60 * 60 * 1000));
            // Index 2 selects minutes as the starting unit until LoadConfig overrides it; the
            // items above must already be present or setting the index throws.
            comboTimeColoringInterval.SelectedIndex = 2;

            comboHistogramBucketTimeUnits.Items.Add(new ComboTimeFactor("milliseconds", 1));
            comboHistogramBucketTimeUnits.Items.Add(new ComboTimeFactor("seconds", 1000));
            comboHistogramBucketTimeUnits.Items.Add(new ComboTimeFactor("minutes", 60 * 1000));
            comboHistogramBucketTimeUnits.Items.Add(new ComboTimeFactor("hours", 60 * 60 * 1000));
            comboHistogramBucketTimeUnits.SelectedIndex = 2;

            // Looking up and setting the association go through Win32 helpers, so they are offered
            // only when the platform is Win32NT.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            { // if begin
                string curextassoc = Helpers.Win32LookupExtensionAssoc();

                // Tell user about extension association
                if (curextassoc == null || curextassoc == string.Empty)
                {
                    // Null and empty results are treated alike, so the label then reads (Currently
                    // unset).
                    curextassoc = "unset";
                } // if

                labelCurentExtAssoc.Text = string.Format("(Currently {0})", curextassoc);

                // The handler is attached only in this branch, so on other platforms the button is
                // both disabled and unwired.
                buttonSetExtAssoc.Click += new EventHandler(buttonSetExtAssoc_Click);
            } // if
            else
            { // else
                labelCurentExtAssoc.Text = "(Available on Windows only)";
                buttonSetExtAssoc.Enabled = false;
            } // else
        } // constructor end


        #endregion

        #region Config stuff

        /// <summary>
        /// Shows stored values in the controls. Intervals are kept in milliseconds and divided by
        /// the unit's factor with integer division. For example, a stored 120000 ms with Minute
        /// resolution shows as 2 with minutes selected, while 90000 ms shows as 1.
        /// </summary>
        public void LoadConfig(Configuration cfg)
        { // method begin
            // time coloring limits
            switch (cfg.logWindowConfig.TimeColorResolution)
            {
                case (int)ColoringResolution.Millisecond:
                    this.textTimeColoringInterval.Text =
                        cfg.logWindowConfig.TimeColorInterval.ToString();
                    this.comboTimeColoringInterval.SelectedIndex = 0;
                    break;
                case (int)ColoringResolution.Second:
                    this.textTimeColoringInterval.Text =
                        (cfg.logWindowConfig.TimeColorInterval / 1000).ToString();
                    this.comboTimeColoringInterval.SelectedIndex = 1;
                    break;
                case (int)ColoringResolution.Minute:
                    this.textTimeColoringInterval.Text =
                        (cfg.logWindowConfig.TimeColorInterval / (60 * 1000)).ToString();
                    this.comboTimeColoringInterval.SelectedIndex = 2;
                    break;
                case (int)ColoringResolution.Hour:
                    this.textTimeColoringInterval.Text =
                        (cfg.logWindowConfig.TimeColorInterval / (60 * 60 * 1000)).ToString();
                    this.comboTimeColoringInterval.SelectedIndex = 3;
                    break;
                // An unrecognised resolution value selects the minutes entry.
                default:
                    this.textTimeColoringInterval.Text = (60 * 1000).ToString();
                    this.comboTimeColoringInterval.SelectedIndex = 2;
                    break;
            } // switch

            // Refresh timer
            this.textRefreshTimer.Text = cfg.logWindowConfig.AutoRefreshInterval.ToString();

            // Menu color dumb ass BUG!
            this.checkboxMenuColorHack.Checked = cfg.mainConfig.HackMenuColorBug;

            // MRU size
            this.textMRUsize.Text = cfg.mainConfig.MRUSize.ToString();

            // Send time limits to filter
            this.checkboxSendTimeLimitsToGlobal.Checked =
                cfg.logWindowConfig.SendTimeLimitsToGlobalFilter;

            // Close Snipper Monitor on Successful snip
            this.checkCloseExternalAppOnSuccess.Checked =
                cfg.mainConfig.CloseExternalAppMonitorOnSuccess;

            // Histogram default
            this.radioHistogramBucketTime.Checked =
                cfg.logWindowConfig.HistogramDefaultIsTime;
            // Set after the time button from the same flag, so exactly one of the two ends up
            // checked whatever the stored value.
            this.radioHistogramBucketNum.Checked =
                !cfg.logWindowConfig.HistogramDefaultIsTime;
            this.textHistogramBucketNum.Text =
                cfg.logWindowConfig.HistogramDefaultNum.ToString();
            // Same scheme as the coloring interval, written as chained divisions; for example,
            // 7200000 ms with Hour units becomes 7200000/1000/60/60 = 2.
            switch (cfg.logWindowConfig.HistogramDefaultTimeUnits)
            {
                case (int)ColoringResolution.Millisecond:
                    this.textHistogramBucketTime.Text =
                        cfg.logWindowConfig.HistogramDefaultTime.ToString();
                    this.comboHistogramBucketTimeUnits.SelectedIndex = 0;
                    break;
                case (int)ColoringResolution.Second:
                    this.textHistogramBucketTime.Text =
                        (cfg.logWindowConfig.HistogramDefaultTime / 1000).ToString();
                    this.comboHistogramBucketTimeUnits.SelectedIndex = 1;
                    break;
                case (int)ColoringResolution.Minute:
                    this.textHistogramBucketTime.Text =
                        (cfg.logWindowConfig.HistogramDefaultTime / 1000 / 60).ToString();
                    this.comboHistogramBucketTimeUnits.SelectedIndex = 2;
                    break;
                case (int)ColoringResolution.Hour:
                    this.textHistogramBucketTime.Text =
                        (cfg.logWindowConfig.HistogramDefaultTime / 1000 / 60 / 60).ToString();
                    this.comboHistogramBucketTimeUnits.SelectedIndex = 3;
                    break;
                // An unrecognised unit value shows 10 with minutes selected.
                default:
                    this.textHistogramBucketTime.Text = (10).ToString();
                    this.comboHistogramBucketTimeUnits.SelectedIndex = 2;
                    break;
            } // switch

            // Dispatch threads viewing
            this.checkEnableDispatchThreadsViewing.Checked = cfg.mainConfig.EnableDispatchThreadsViewing;
        } // method end


        /// <summary>
        /// Writes the controls back into cfg, the reverse of LoadConfig. The typed number is
        /// multiplied by the selected unit's factor and stored in milliseconds, together with the
        /// matching ColoringResolution. Each numeric field is parsed in its own try block. Text
        /// that is empty, not a number, or negative for an unsigned target throws; the exception is
        /// swallowed and that one setting keeps its old value while the rest are still saved.
        /// </summary>
        public void SaveConfig(Configuration cfg)
        { // method begin
            // time coloring limits
            try
            {
                // The case numbers must match the item order added in the constructor; with no
                // selection (-1), the default case leaves both interval and resolution untouched.
                switch (this.comboTimeColoringInterval.SelectedIndex)
                {
                    case 0: // milliseconds
                        cfg.logWindowConfig.TimeColorInterval =
                            Convert.ToUInt64(this.textTimeColoringInterval.Text);
                        cfg.logWindowConfig.TimeColorResolution =
                            (int)ColoringResolution.Millisecond;
                        break;
                    case 1: // seconds
                        cfg.logWindowConfig.TimeColorInterval =
                            Convert.ToUInt64(this.textTimeColoringInterval.Text) * 1000;
                        cfg.logWindowConfig.TimeColorResolution =
                            (int)ColoringResolution.Second;
                        break;
                    case 2: // minutes
                        // For example, text 2 with minutes gives 2*60*1000 = 120000 ms, which
                        // LoadConfig later shows again as 2 minutes.
                        cfg.logWindowConfig.TimeColorInterval =
                            Convert.ToUInt64(this.textTimeColoringInterval.Text) * 60 * 1000;
                        cfg.logWindowConfig.TimeColorResolution =
                            (int)ColoringResolution.Minute;
                        break;
                    case 3: // hours
                        cfg.logWindowConfig.TimeColorInterval =
                            Convert.ToUInt64(this.textTimeColoringInterval.Text) * 60 * 60 * 1000;
                        cfg.logWindowConfig.TimeColorResolution =
                            (int)ColoringResolution.Hour;
                        break;
                    default: // give up!
                        break;
                } // switch
            }
            catch (Exception)
            { // catch begin
                // Do nothing
            } // catch end

            // Refresh timer
            try
            {
                // Stored as the whole number typed, which the label gives in seconds; if parsing
                // fails, the previous interval stays.
                cfg.logWindowConfig.AutoRefreshInterval = Convert.ToInt32(this.textRefreshTimer.Text);
            }
            catch (Exception)
            { // catch
                // Do nothing
            } // catch

            // Menu color dumb ass BUG!
            cfg.mainConfig.HackMenuColorBug = this.checkboxMenuColorHack.Checked;

            // MRU size
            try
            {
                // The parsed value is clamped to 3..30, so 50 becomes 30 and 1, 0 or a negative
                // number becomes 3. If parsing throws, the clamp lines are skipped and MRUSize
                // keeps its old value.
                cfg.mainConfig.MRUSize = Convert.ToInt32(this.textMRUsize.Text);
                // Keep the size reasonable
                cfg.mainConfig.MRUSize =
                    Math.Min(cfg.mainConfig.MRUSize, 30);
                cfg.mainConfig.MRUSize =
                    Math.Max(cfg.mainConfig.MRUSize, 3);
            }
            catch (Exception)
            { // catch
                // Do nothing
            } // catch

            // Send time limits to filter
            cfg.logWindowConfig.SendTimeLimitsToGlobalFilter =
                this.checkboxSendTimeLimitsToGlobal.Checked;

            // Close Snipper Monitor on Successful snip
            cfg.mainConfig.CloseExternalAppMonitorOnSuccess =
                this.checkCloseExternalAppOnSuccess.Checked;

            // Histogram default bucket
            cfg.logWindowConfig.HistogramDefaultIsTime =
                this.radioHistogramBucketTime.Checked;
            // The radio flag only chooses which default applies; the count and the time are both
            // saved below either way.
            try
            {
                // Parsed in a separate try block from the time, so one bad field does not stop the
                // other from being saved.
                cfg.logWindowConfig.HistogramDefaultNum =
                    Convert.ToUInt32(this.textHistogramBucketNum.Text);
            }
            catch (Exception)
            { // catch begin
                // Do nothing
            } // catch end
            try
            {
                // Same mapping as the coloring interval; for example, 10 with seconds stores 10000
                // ms with Second units.
                switch (this.comboHistogramBucketTimeUnits.SelectedIndex)
                {
                    case 0: // milliseconds
                        cfg.logWindowConfig.HistogramDefaultTime =
                            Convert.ToUInt64(this.textHistogramBucketTime.Text);
                        cfg.logWindowConfig.HistogramDefaultTimeUnits =
                            (int)ColoringResolution.Millisecond;
                        break;
                    case 1: // seconds
                        cfg.logWindowConfig.HistogramDefaultTime =
                            Convert.ToUInt64(this.textHistogramBucketTime.Text) * 1000;
                        cfg.logWindowConfig.HistogramDefaultTimeUnits =
                            (int)ColoringResolution.Second;
                        break;
                    case 2: // minutes
                        cfg.logWindowConfig.HistogramDefaultTime =
                            Convert.ToUInt64(this.textHistogramBucketTime.Text) * 1000 * 60;
                        cfg.logWindowConfig.HistogramDefaultTimeUnits =
                            (int)ColoringResolution.Minute;
                        break;
                    case 3: // hours
                        cfg.logWindowConfig.HistogramDefaultTime =
                            Convert.ToUInt64(this.textHistogramBucketTime.Text) * 1000 * 60 * 60;
                        cfg.logWindowConfig.HistogramDefaultTimeUnits =
                            (int)ColoringResolution.Hour;
                        break;
                    default: // give up!
                        break;
                } // switch
            }
            catch (Exception)
            { // catch begin
                // Do nothing
            } // catch end

            // Dispatch threads viewing
            cfg.mainConfig.EnableDispatchThreadsViewing = this.checkEnableDispatchThreadsViewing.Checked;
        } // method end


        #endregion

        #region utility

        /// <summary>
        /// Combo item pairing a display name with a millisecond factor (1, 1000, 60000 or 3600000
        /// as added in the constructor); the combo shows ToString, so m_display is the visible
        /// text.
        /// </summary>
        private class ComboTimeFactor
        { // class begin
            private string m_display;
            private long m_adjustment;

            public ComboTimeFactor(string Display, long TimeAdjustment)
            { // constructor begin
                this.m_display = Display;
                this.m_adjustment = TimeAdjustment;
            } // constructor end

            public override string ToString()
            { // method begin
                return this.m_display;
            } // method end

            /// <summary>
            /// Milliseconds per unit, for example 60000 for the minutes item.
            /// </summary>
            public long TimeAdjustment
            { // property begin
                get
                { // get begin
                    return this.m_adjustment;
                } // get end
            } // property end
        } // class end


        #endregion

        #region Event handlers

        /// <summary>
        /// Runs only on Win32NT, where the constructor attached it. After setting the association,
        /// it looks it up again, so the label shows what the system now reports instead of assuming
        /// the set worked.
        /// </summary>
        private void buttonSetExtAssoc_Click(object sender, EventArgs e)
        { // method begin
            string curextassoc;

            Helpers.Win32SetExtensionAssoc();

            // Tell user about new association
            curextassoc = Helpers.Win32LookupExtensionAssoc();
            // As in the constructor, a null or empty lookup result is shown as unset.
            if (curextassoc == null || curextassoc == string.Empty)
            {
                curextassoc = "unset";
            } // if

            labelCurentExtAssoc.Text = string.Format("(Currently {0})", curextassoc);
        } // method end


        #endregion
    } // class end
} // namespace end
