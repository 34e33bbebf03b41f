/*
 * A fixed dialog that asks whether to associate '.ininlog' files with this viewer and only reports
 * the choice through DialogResult: OK for Yes (also Enter), Cancel for No (also Escape), and
 * Ignore for the don't-ask-again button.
 */
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
	public class ask_file_assoc : Form
	{
		public ask_file_assoc()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

		} // ctor()

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on explicit disposal, not from a finalizer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );

		} // Dispose()

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.label1 = new System.Windows.Forms.Label();
            this.buttonYes = new System.Windows.Forms.Button();
            this.buttonNo = new System.Windows.Forms.Button();
            this.buttonIgnore = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(554, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "A file extension association for \'.ininlog\' isn\'t set on this machine.  Would yo" +
                "u like to set an association to this viewer?";
            // 
            // buttonYes
            // 
            this.buttonYes.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonYes.Location = new System.Drawing.Point(480, 44);
            this.buttonYes.Name = "buttonYes";
            this.buttonYes.Size = new System.Drawing.Size(80, 26);
            this.buttonYes.TabIndex = 0;
            this.buttonYes.Text = "&Yes";
            this.buttonYes.UseVisualStyleBackColor = true;
            // 
            // buttonNo
            // 
            this.buttonNo.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonNo.Location = new System.Drawing.Point(394, 44);
            this.buttonNo.Name = "buttonNo";
            this.buttonNo.Size = new System.Drawing.Size(80, 26);
            this.buttonNo.TabIndex = 2;
            this.buttonNo.Text = "&No";
            this.buttonNo.UseVisualStyleBackColor = true;
            // 
            // buttonIgnore
            // 
            this.buttonIgnore.DialogResult = System.Windows.Forms.DialogResult.Ignore;
            this.buttonIgnore.Location = new System.Drawing.Point(242, 44);
            this.buttonIgnore.Name = "buttonIgnore";
            this.buttonIgnore.Size = new System.Drawing.Size(146, 26);
            this.buttonIgnore.TabIndex = 1;
            this.buttonIgnore.Text = "No, and don\'t ask me &again";
            this.buttonIgnore.UseVisualStyleBackColor = true;
            // 
            // ask_file_assoc
            // 
            this.AcceptButton = this.buttonYes;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonNo;
            this.ClientSize = new System.Drawing.Size(572, 82);
            this.ControlBox = false;
            this.Controls.Add(this.buttonIgnore);
            this.Controls.Add(this.buttonNo);
            this.Controls.Add(this.buttonYes);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ask_file_assoc";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Set File Association";
            this.ResumeLayout(false);
            this.PerformLayout();

		} // InitializeComponent()

		#endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonYes;
        private System.Windows.Forms.Button buttonNo;
        private System.Windows.Forms.Button buttonIgnore;
        
        private System.ComponentModel.IContainer components;
	} // class ask_file_assoc
}
