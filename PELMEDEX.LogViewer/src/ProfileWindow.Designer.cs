using System;

namespace PELMEDEX.LogViewer
{
    // Really simple addition to the designer file, that
    // really poorly supports other enumerations via
    // this mechanism
    partial class ProfileWindow
    {
        /// <summary>
        ///   Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private const int SUBITEM_FUNCTION                 = 0;
        private const int SUBITEM_TIMES_CALLED             = 1;
        private const int SUBITEM_AVERAGE_TIME             = 2;
        private const int SUBITEM_SHORTEST_TIME            = 3;
        private const int SUBITEM_LONGEST_TIME             = 4;
        private const int SUBITEM_LONGEST_TIMESTAMP        = 5;
        private const int SUBITEM_LONGEST_AVG_RATIO        = 6;
        private const int SUBITEM_LESS_THAN_ONE_MS         = 7;
        private const int SUBITEM_LESS_THAN_SIXTEEN_MS     = 8;
        private const int SUBITEM_LESS_THAN_ONE_HUNDRED_MS = 9;
        private const int SUBITEM_LESS_THAN_ONE_SEC        = 10;
        private const int SUBITEM_LESS_THAN_ONE_MIN        = 11;
        private const int SUBITEM_GREATER_THAN_ONE_MIN     = 12;

        #region Events
        private delegate void ConstructDestructHandler(object sender, bool isConstruct, UInt64 thisPointerValue, MessageTimestamp timestamp);

        private delegate void InterfaceMessageHandler(object sender, String Message);
        private event InterfaceMessageHandler m_InterfaceMessage;

        private delegate void TimestampHandler(object sender, MessageTimestamp timestamp);
        private event TimestampHandler m_LogStartTime;
        private event TimestampHandler m_LogStopTime;
        private event TimestampHandler m_ReportTimestamp;

        private delegate void WorkCompleteHandler(object sender);
        private event WorkCompleteHandler m_WorkComplete;
        #endregion
        private enum EWorkState { eWorkState_Idle, eWorkState_Busy };

        /// <summary>
        ///   Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        ///   true if managed resources should be
        ///   disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing) 
        {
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

        #region Designer generated code

        /// <summary>
        ///   Required method for Designer support - do not modify
        ///   the contents of this method with the editor.
        /// </summary>
        private void InitializeComponent() 
        {
            this.resources = new System.ComponentModel.ComponentResourceManager(typeof(ProfileWindow));
            this.listView1 = new System.Windows.Forms.ListView();
            this.labelAnalyzing = new System.Windows.Forms.Label();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.jumpToolStripButton = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listView1.Location = new System.Drawing.Point(12, 25);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(533, 260);
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.List;
            this.listView1.Scrollable = true;
            // 
            // labelAnalyzing
            // 
            this.labelAnalyzing.AutoSize = true;
            this.labelAnalyzing.Location = new System.Drawing.Point(9, 9);
            this.labelAnalyzing.Name = "labelAnalyzing";
            this.labelAnalyzing.Size = new System.Drawing.Size(94, 13);
            this.labelAnalyzing.TabIndex = 1;
            this.labelAnalyzing.Text = "Analysis complete.";
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(487, 24);
            this.menuStrip1.TabIndex = 3;
            this.menuStrip1.Text = "menuStrip1";
            this.menuStrip1.Visible = false;
            // 
            // jumpToolStripButton
            // 
            this.jumpToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.jumpToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("jumpFirstAttribute.Image")));
            this.jumpToolStripButton.ImageTransparentColor = System.Drawing.Color.Cyan;
            this.jumpToolStripButton.Name = "jumpToolStripButton";
            this.jumpToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.jumpToolStripButton.Text = "Jump to Longest Scope Enter(F4)";
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
            this.viewToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.viewToolStripMenuItem.Text = "&View";
            // 
            // ProfileWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(557, 297);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.labelAnalyzing);
            this.Controls.Add(this.listView1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "ProfileWindow";
            this.Text = "profile_window";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.ComponentModel.ComponentResourceManager resources;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.Label labelAnalyzing;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem jumpToolStripButton;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
    }
}
