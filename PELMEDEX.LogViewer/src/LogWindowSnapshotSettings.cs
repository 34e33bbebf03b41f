/*
 * Dialog that lets the user choose which parts of a log window's state go into a snapshot, then
 * copies the snapshot to the clipboard as XML text. capture must run first to fill the snapshot
 * and preset the check boxes. The Copy click then clears each unchecked part in the snapshot and
 * copies what remains, unless nothing was selected.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// Summary description for LogWindowSnapshotSettings.
    /// </summary>
    public class LogWindowSnapshotSettings : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelIntro;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox checkFilter;
        private System.Windows.Forms.CheckBox checkFirstVisible;
        private System.Windows.Forms.CheckBox checkBookmarks;
        private System.Windows.Forms.CheckBox checkSelections;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonCopy;

        /// <summary>
        /// Filled by capture; the Copy handler nulls its unchecked parts in place.
        /// </summary>
        private LogWindowSnapshot m_snapshot = new LogWindowSnapshot();

        public LogWindowSnapshotSettings()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            StringBuilder sb = new StringBuilder();
            sb.Append("Take a snapshot of specific properties of this log window and copy them to the clipboard.  When the snapshot is " );
            sb.Append("pasted into a log window with the same log, all the settings are applied.  When the snapshot is pasted into a log " );
            sb.Append("window of a different log the settings that are sensical are applied.  You can send the snapshot to someone else or " );
            sb.Append("store the snapshot somewhere for later use.");
            this.labelIntro.Text = sb.ToString();

            this.buttonCopy.Click += new EventHandler( buttonCopy_Click );

            // The selections box is hidden and disabled and is never checked in this code, so its
            // bit is cleared on every copy.
            this.checkSelections.Enabled = false;
            this.checkSelections.Visible = false;
        }

        private void buttonCopy_Click( object sender, EventArgs e )
        {
            try
            {
                // 15 sets four bits, one per check box: 1 for the filter, 2 for the first visible
                // line, 4 for the bookmarks and 8 for the selections.
                int applied = 15;

                if (this.checkFilter.Checked == false)
                {
                    applied &= ~1;
                    m_snapshot.filter_named = null;
                    m_snapshot.filter_adhoc = null;
                }
                if (this.checkFirstVisible.Checked == false)
                {
                    applied &= ~2;
                    m_snapshot.first_visible_timestamp = null;
                }
                if (this.checkBookmarks.Checked == false)
                {
                    applied &= ~4;
                    m_snapshot.bookmarks = null;
                }
                if (this.checkSelections.Checked == false)
                {
                    applied &= ~8;
                }

                // Nothing is copied when every bit has been cleared. Example: with only bookmarks
                // checked, 15 & ~1 & ~2 & ~8 = 4, so the snapshot is copied without its filter and
                // position.
                if (applied != 0)
                    Clipboard.SetData( DataFormats.UnicodeText, m_snapshot.to_xml() );
            }
            catch( System.Exception ex )
            {
                // Any error while building or copying the snapshot is reported to the user instead
                // of being thrown.
                LogWindow.ShowStandardException( ex, "An error was caught while processing the snapshot." );
            }
        }

        /// <summary>
        /// A box starts checked only when there is something to include: the position when a first
        /// visible timestamp was captured, and the bookmarks when the list is not empty. The filter
        /// box is always checked.
        /// </summary>
        public void capture( LogWindow logWindow )
        {
            m_snapshot.capture( logWindow );
            checkFirstVisible.Checked = !string.IsNullOrEmpty( m_snapshot.first_visible_timestamp );
            checkFilter.Checked = true;
            checkBookmarks.Checked = m_snapshot.bookmarks != null && m_snapshot.bookmarks.Count > 0;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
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
            this.labelIntro = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.checkFilter = new System.Windows.Forms.CheckBox();
            this.checkFirstVisible = new System.Windows.Forms.CheckBox();
            this.checkBookmarks = new System.Windows.Forms.CheckBox();
            this.checkSelections = new System.Windows.Forms.CheckBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonCopy = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelIntro
            // 
            this.labelIntro.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelIntro.Location = new System.Drawing.Point(12, 9);
            this.labelIntro.Name = "labelIntro";
            this.labelIntro.Size = new System.Drawing.Size(478, 68);
            this.labelIntro.TabIndex = 0;
            this.labelIntro.Text = "Take a snapshot of specific properties of this log ...";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 77);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(221, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Include the following settings in the snapshot:";
            // 
            // checkFilter
            // 
            this.checkFilter.AutoSize = true;
            this.checkFilter.Location = new System.Drawing.Point(12, 104);
            this.checkFilter.Name = "checkFilter";
            this.checkFilter.Size = new System.Drawing.Size(103, 17);
            this.checkFilter.TabIndex = 2;
            this.checkFilter.Text = "The current &filter";
            this.checkFilter.UseVisualStyleBackColor = true;
            // 
            // checkFirstVisible
            // 
            this.checkFirstVisible.AutoSize = true;
            this.checkFirstVisible.Location = new System.Drawing.Point(12, 127);
            this.checkFirstVisible.Name = "checkFirstVisible";
            this.checkFirstVisible.Size = new System.Drawing.Size(184, 17);
            this.checkFirstVisible.TabIndex = 3;
            this.checkFirstVisible.Text = "The position of the first &visible line";
            this.checkFirstVisible.UseVisualStyleBackColor = true;
            // 
            // checkBookmarks
            // 
            this.checkBookmarks.AutoSize = true;
            this.checkBookmarks.Location = new System.Drawing.Point(12, 150);
            this.checkBookmarks.Name = "checkBookmarks";
            this.checkBookmarks.Size = new System.Drawing.Size(100, 17);
            this.checkBookmarks.TabIndex = 4;
            this.checkBookmarks.Text = "The &bookmarks";
            this.checkBookmarks.UseVisualStyleBackColor = true;
            // 
            // checkSelections
            // 
            this.checkSelections.AutoSize = true;
            this.checkSelections.Location = new System.Drawing.Point(12, 173);
            this.checkSelections.Name = "checkSelections";
            this.checkSelections.Size = new System.Drawing.Size(142, 17);
            this.checkSelections.TabIndex = 5;
            this.checkSelections.Text = "The list of &selected items";
            this.checkSelections.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(394, 202);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(96, 30);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonCopy
            // 
            this.buttonCopy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCopy.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonCopy.Location = new System.Drawing.Point(292, 202);
            this.buttonCopy.Name = "buttonCopy";
            this.buttonCopy.Size = new System.Drawing.Size(96, 30);
            this.buttonCopy.TabIndex = 7;
            this.buttonCopy.Text = "C&opy";
            this.buttonCopy.UseVisualStyleBackColor = true;
            // 
            // LogWindowSnapshotSettings
            // 
            this.AcceptButton = this.buttonCopy;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(502, 244);
            this.Controls.Add(this.buttonCopy);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.checkSelections);
            this.Controls.Add(this.checkBookmarks);
            this.Controls.Add(this.checkFirstVisible);
            this.Controls.Add(this.checkFilter);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelIntro);
            this.MinimumSize = new System.Drawing.Size(424, 280);
            this.Name = "LogWindowSnapshotSettings";
            this.Text = "Log Window Snapshot";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
