/*
 * Checks whether every item in m_range reports itself loaded from m_cache, first when the dialog
 * is shown and then every 100 ms through timerPoll, and closes with OK once all do. Both set_cache
 * and set_range must be called before showing, because the first check runs in the Shown handler.
 * If everything is already loaded then, the dialog closes at once and the timer never starts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// Shown while the reader thread loads the rows a selection needs. It closes with OK once every
    /// forced item is in the cache, or with Cancel when the user gives up.
    /// </summary>
    public class range_wait_dialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label labelMessage;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Timer timerPoll;

        private MessageCache m_cache;
        private IList<LogWindow.SpecialLogMessage> m_range;

        public range_wait_dialog()
        {
            InitializeComponent();

            this.timerPoll.Tick += new EventHandler(this.timerPoll_Tick);
            this.Shown += new EventHandler(this.range_wait_dialog_Shown);
        }

        internal void set_cache(MessageCache cache)
        {
            m_cache = cache;
        }

        internal void set_range(IList<LogWindow.SpecialLogMessage> range)
        {
            m_range = range;
        }

        private bool is_range_loaded()
        {
            // An empty range returns true, so the dialog closes with OK on its first check.
            foreach (LogWindow.SpecialLogMessage item in m_range)
            {
                if (!item.is_loaded(m_cache))
                    return false;
            }
            return true;
        }

        private void range_wait_dialog_Shown(object sender, EventArgs e)
        {
            timerPoll_Tick(sender, e);
            // DialogResult still None means the first check did not close the form, so polling is
            // needed.
            if (this.DialogResult == DialogResult.None)
                timerPoll.Start();
        }

        /// <summary>
        /// The cache is filled on the UI thread by the reader thread's posted results, which this
        /// modal loop keeps dispatching; the timer only looks whether they have all arrived.
        /// </summary>
        private void timerPoll_Tick(object sender, EventArgs e)
        {
            if (is_range_loaded())
            {
                timerPoll.Stop();
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Stops polling however the form closes, including through Cancel, so no tick runs on
            // a closed form.
            timerPoll.Stop();
            base.OnFormClosed(e);
        }

        private void InitializeComponent()
        {
            this.labelMessage = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.timerPoll = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            // 
            // labelMessage
            // 
            this.labelMessage.Location = new System.Drawing.Point(12, 12);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(336, 20);
            this.labelMessage.TabIndex = 0;
            this.labelMessage.Text = "Loading the selected range of log entries...";
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(12, 38);
            this.progressBar.MarqueeAnimationSpeed = 50;
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(336, 18);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 1;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(270, 66);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(78, 26);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // timerPoll
            // 
            this.timerPoll.Interval = 100;
            // 
            // range_wait_dialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(360, 104);
            this.ControlBox = false;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.labelMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "range_wait_dialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Please Wait";
            this.ResumeLayout(false);
        }
    }
}
