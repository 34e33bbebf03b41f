/*
 * Shows the option pages in a tab control and hands one Configuration to every page that
 * implements IOptionsPage, both to load it and to save it. OK and Cancel close the dialog only
 * through their DialogResult values, so nothing is saved unless the caller calls SaveConfig.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// Tools > Options: a tab control holding the option pages; loading and saving go to every page.
    /// </summary>
    public class OptionsDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TabControl tabControl;
        private optionsMisc optionsMisc;
        private optionsPerforce optionsPerforce;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;

        public OptionsDialog()
        {
            InitializeComponent();
        }

        public void LoadConfig(Configuration cfg)
        {
            foreach (TabPage page in tabControl.TabPages)
            {
                // The as-cast skips any tab page that does not implement IOptionsPage, so plain
                // pages can sit in the tab control without breaking loading.
                IOptionsPage optionsPage = page as IOptionsPage;
                if (optionsPage != null)
                    optionsPage.LoadConfig(cfg);
            }
        }

        /// <summary>
        /// Pages write into cfg in tab order, so if two pages set the same value, the later tab
        /// wins.
        /// </summary>
        public void SaveConfig(Configuration cfg)
        {
            foreach (TabPage page in tabControl.TabPages)
            {
                IOptionsPage optionsPage = page as IOptionsPage;
                if (optionsPage != null)
                    optionsPage.SaveConfig(cfg);
            }
        }

        /// <summary>
        /// The order in which the pages are added to tabControl sets both the visible tab order and
        /// the order in which LoadConfig and SaveConfig visit them.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl = new System.Windows.Forms.TabControl();
            this.optionsMisc = new optionsMisc();
            this.optionsPerforce = new optionsPerforce();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.tabControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.optionsMisc);
            this.tabControl.Controls.Add(this.optionsPerforce);
            this.tabControl.Location = new System.Drawing.Point(8, 8);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(714, 496);
            this.tabControl.TabIndex = 0;
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(560, 512);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(78, 26);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Text = "&OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(644, 512);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(78, 26);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // OptionsDialog
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(730, 548);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.tabControl);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionsDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Options";
            this.tabControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
