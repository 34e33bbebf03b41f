/*
 * Fills the list from zone_info, one row per entry in the same order, selects the first row and
 * reports the chosen row's offset through SelectionOffset. OK is enabled only while a row is
 * selected, and double-clicking a selected row also accepts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// Asks which creator's time zone to use when merged logs were written in different zones.
    /// Each entry of zone_info is { TZOFFSET, TZNAME, FILENAME } from one log header; the offset is
    /// in minutes, as the header has it.
    /// </summary>
    public class time_zone_picker : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label labelPrompt;
        private System.Windows.Forms.ListView listZones;
        private System.Windows.Forms.ColumnHeader columnOffset;
        private System.Windows.Forms.ColumnHeader columnZone;
        private System.Windows.Forms.ColumnHeader columnFile;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;

        /// <summary>
        /// Row indices in listZones match indices in this list, which SelectionOffset relies on to
        /// map a selected row back to its entry.
        /// </summary>
        private List<string[]> m_zoneInfo = new List<string[]>();

        public time_zone_picker()
        {
            InitializeComponent();

            this.listZones.DoubleClick += new EventHandler(this.listZones_DoubleClick);
            this.listZones.SelectedIndexChanged += new EventHandler(this.listZones_SelectedIndexChanged);
        }

        public List<string[]> zone_info
        {
            set
            {
                m_zoneInfo = value;
                listZones.Items.Clear();
                foreach (string[] zone in m_zoneInfo)
                {
                    // The offset text becomes the first column; a null zone or file name shows as
                    // empty.
                    ListViewItem item = new ListViewItem(zone[0]);
                    item.SubItems.Add(zone[1] ?? string.Empty);
                    item.SubItems.Add(zone[2] ?? string.Empty);
                    listZones.Items.Add(item);
                }
                // Preselecting the first row keeps OK enabled and makes the first zone the default
                // answer.
                if (listZones.Items.Count > 0)
                    listZones.Items[0].Selected = true;
            }
        }

        /// <summary>
        /// The offset in minutes of the zone picked.
        /// </summary>
        public int SelectionOffset
        {
            get
            {
                // With no selection the first entry is used; with an empty zone_info there is no
                // entry 0 and the indexer throws.
                int index = (listZones.SelectedIndices.Count > 0) ? listZones.SelectedIndices[0] : 0;
                // Parses the stored text, e.g. "-300" gives -300; text that is not a number throws
                // FormatException.
                return Convert.ToInt32(m_zoneInfo[index][0]);
            }
        }

        private void listZones_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clicking empty space clears the selection, which disables OK until a row is chosen
            // again.
            buttonOk.Enabled = listZones.SelectedIndices.Count > 0;
        }

        private void listZones_DoubleClick(object sender, EventArgs e)
        {
            if (listZones.SelectedIndices.Count > 0)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void InitializeComponent()
        {
            this.labelPrompt = new System.Windows.Forms.Label();
            this.listZones = new System.Windows.Forms.ListView();
            this.columnOffset = new System.Windows.Forms.ColumnHeader();
            this.columnZone = new System.Windows.Forms.ColumnHeader();
            this.columnFile = new System.Windows.Forms.ColumnHeader();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelPrompt
            // 
            this.labelPrompt.Location = new System.Drawing.Point(12, 9);
            this.labelPrompt.Name = "labelPrompt";
            this.labelPrompt.Size = new System.Drawing.Size(496, 30);
            this.labelPrompt.TabIndex = 0;
            this.labelPrompt.Text = "The merged logs were written in different time zones. Pick the zone to show as the log creator's time zone:";
            // 
            // listZones
            // 
            this.listZones.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.listZones.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.columnOffset, this.columnZone, this.columnFile });
            this.listZones.FullRowSelect = true;
            this.listZones.HideSelection = false;
            this.listZones.Location = new System.Drawing.Point(12, 42);
            this.listZones.MultiSelect = false;
            this.listZones.Name = "listZones";
            this.listZones.Size = new System.Drawing.Size(496, 150);
            this.listZones.TabIndex = 1;
            this.listZones.View = System.Windows.Forms.View.Details;
            this.columnOffset.Text = "Offset (min)";
            this.columnOffset.Width = 80;
            this.columnZone.Text = "Time Zone";
            this.columnZone.Width = 160;
            this.columnFile.Text = "Log File";
            this.columnFile.Width = 250;
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(346, 202);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(78, 26);
            this.buttonOk.TabIndex = 2;
            this.buttonOk.Text = "&OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(430, 202);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(78, 26);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // time_zone_picker
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(520, 240);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.listZones);
            this.Controls.Add(this.labelPrompt);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "time_zone_picker";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Choose Log Time Zone";
            this.ResumeLayout(false);
        }
    }
}
