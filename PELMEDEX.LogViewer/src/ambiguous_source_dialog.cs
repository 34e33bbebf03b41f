/*
 * Lets the user pick one entry from a list of source names. The caller fills the list with
 * set_selection_list, may preselect an entry through selection_index, sets the file name to show,
 * and then reads selection_index after ShowDialog. Double-clicking an item accepts it just as OK
 * does.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// Asks which kind of source a file is when its name does not tell (an .evt file could be any
    /// of the event logs). selection_index is the position in the list given to set_selection_list.
    /// </summary>
    public class ambiguous_source_dialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label labelPrompt;
        private System.Windows.Forms.Label labelFileName;
        private System.Windows.Forms.ListBox listSources;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;

        public ambiguous_source_dialog()
        {
            InitializeComponent();

            this.listSources.DoubleClick += new EventHandler(this.listSources_DoubleClick);
        }

        /// <summary>
        /// Clearing first means a second call replaces the list rather than appending to it, and it
        /// also drops any earlier selection, so set selection_index after this call.
        /// </summary>
        public void set_selection_list(string[] selections)
        {
            listSources.Items.Clear();
            listSources.Items.AddRange(selections);
        }

        /// <summary>
        /// Reads -1 when nothing is selected, which can happen because OK closes without checking.
        /// Setting a value outside -1 to Count-1 makes the ListBox throw.
        /// </summary>
        public int selection_index
        {
            get { return listSources.SelectedIndex; }
            set { listSources.SelectedIndex = value; }
        }

        public string ambiguous_file_name
        {
            set { labelFileName.Text = value; }
        }

        private void listSources_DoubleClick(object sender, EventArgs e)
        {
            // A double-click on empty space with nothing selected leaves the dialog open.
            if (listSources.SelectedIndex > -1)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void InitializeComponent()
        {
            this.labelPrompt = new System.Windows.Forms.Label();
            this.labelFileName = new System.Windows.Forms.Label();
            this.listSources = new System.Windows.Forms.ListBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelPrompt
            // 
            this.labelPrompt.AutoSize = true;
            this.labelPrompt.Location = new System.Drawing.Point(12, 9);
            this.labelPrompt.Name = "labelPrompt";
            this.labelPrompt.TabIndex = 0;
            this.labelPrompt.Text = "What kind of log is this file?";
            // 
            // labelFileName
            // 
            this.labelFileName.AutoEllipsis = true;
            this.labelFileName.Location = new System.Drawing.Point(12, 28);
            this.labelFileName.Name = "labelFileName";
            this.labelFileName.Size = new System.Drawing.Size(336, 18);
            this.labelFileName.TabIndex = 1;
            // 
            // listSources
            // 
            this.listSources.IntegralHeight = false;
            this.listSources.Location = new System.Drawing.Point(12, 50);
            this.listSources.Name = "listSources";
            this.listSources.Size = new System.Drawing.Size(336, 80);
            this.listSources.TabIndex = 2;
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(186, 140);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(78, 26);
            this.buttonOk.TabIndex = 3;
            this.buttonOk.Text = "&OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(270, 140);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(78, 26);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // ambiguous_source_dialog
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(360, 178);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.listSources);
            this.Controls.Add(this.labelFileName);
            this.Controls.Add(this.labelPrompt);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ambiguous_source_dialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Log Type";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
