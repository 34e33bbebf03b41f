/*
 * Shows the running program's name, file version and company, all read at construction from the
 * executing assembly and the Application properties. show_about_dialog creates the dialog, shows
 * it modally over the owner and disposes it when it closes.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;

namespace PELMEDEX
{
    /// <summary>
    /// Help > About of both programs (the viewer and TraceConfig compile this one file): the program's
    /// name, file version and company, as the assembly carries them.
    /// </summary>
    public class about_dialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label labelProduct;
        private System.Windows.Forms.Label labelVersion;
        private System.Windows.Forms.Label labelCompany;
        private System.Windows.Forms.Button buttonOk;

        public about_dialog()
        {
            InitializeComponent();

            // The file version, as the --version switch (EchoVersion) shows it.
            labelVersion.Text = String.Format("Version {0}", FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion);
            labelCompany.Text = Application.CompanyName;
            labelProduct.Text = Application.ProductName;
            Text = "About " + Application.ProductName;
        }

        public static void show_about_dialog(Form owner)
        {
            using (about_dialog dlg = new about_dialog())
            {
                // owner must not be null, because its Icon is read before the dialog is shown.
                dlg.Icon = owner.Icon;
                dlg.ShowDialog(owner);
            }
        }

        /// <summary>
        /// buttonOk is both AcceptButton and CancelButton, so Enter and Esc each close the dialog
        /// with OK.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelProduct = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.labelCompany = new System.Windows.Forms.Label();
            this.buttonOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelProduct
            // 
            this.labelProduct.AutoSize = true;
            this.labelProduct.Font = new System.Drawing.Font(this.Font, System.Drawing.FontStyle.Bold);
            this.labelProduct.Location = new System.Drawing.Point(12, 12);
            this.labelProduct.Name = "labelProduct";
            this.labelProduct.TabIndex = 0;
            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new System.Drawing.Point(12, 36);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.TabIndex = 1;
            // 
            // labelCompany
            // 
            this.labelCompany.AutoSize = true;
            this.labelCompany.Location = new System.Drawing.Point(12, 56);
            this.labelCompany.Name = "labelCompany";
            this.labelCompany.TabIndex = 2;
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(199, 84);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(81, 26);
            this.buttonOk.TabIndex = 3;
            this.buttonOk.Text = "&OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // about_dialog
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonOk;
            this.ClientSize = new System.Drawing.Size(292, 122);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.labelCompany);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.labelProduct);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "about_dialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
