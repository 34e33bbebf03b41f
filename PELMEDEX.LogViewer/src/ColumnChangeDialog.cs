using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// View > Manage Columns: picks the shown columns (built-ins and the log's context attributes),
    /// their order and width. It works on a copy and writes it into the live column list of the
    /// ColumnManagement on OK; columns kept from the configuration but absent from this log stay in
    /// the list (marked as such) so they are not lost.
    /// </summary>
    public class ColumnChangeDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label labelAvailable;
        private System.Windows.Forms.ListBox listAvailable;
        private System.Windows.Forms.Label labelShown;
        private System.Windows.Forms.ListBox listShown;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.Button buttonUp;
        private System.Windows.Forms.Button buttonDown;
        private System.Windows.Forms.Label labelWidth;
        private System.Windows.Forms.NumericUpDown numericWidth;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;

        private ColumnManagement m_columns;

        /// <summary>
        /// Shows a column by its name; columns not present in the current log are marked.
        /// </summary>
        private class ColumnItem
        {
            public ColumnDef def;
            public uint width;
            /// <summary>
            /// The width is read once here. Edits change only this copy until OK writes it into
            /// def.
            /// </summary>
            public ColumnItem(ColumnDef columnDef) { def = columnDef; width = columnDef.m_width; }
            public override string ToString()
            {
                // The suffix is for display only. def.m_name keeps the plain name that gets saved.
                return def.m_usedInCurrentLog ? def.m_name : def.m_name + " (not in this log)";
            }
        }

        public ColumnChangeDialog()
        {
            InitializeComponent();

            this.buttonAdd.Click += new EventHandler(this.buttonAdd_Click);
            // Double-clicking runs the same handler as the button, so it acts on the whole
            // selection, not only the clicked row.
            this.listAvailable.DoubleClick += new EventHandler(this.buttonAdd_Click);
            this.buttonRemove.Click += new EventHandler(this.buttonRemove_Click);
            this.listShown.DoubleClick += new EventHandler(this.buttonRemove_Click);
            this.buttonUp.Click += new EventHandler(this.buttonUp_Click);
            this.buttonDown.Click += new EventHandler(this.buttonDown_Click);
            this.listShown.SelectedIndexChanged += new EventHandler(this.listShown_SelectedIndexChanged);
            this.numericWidth.ValueChanged += new EventHandler(this.numericWidth_ValueChanged);
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
        }

        public void initialize_column_data(ColumnManagement columns, List<BinLogContextAttribute> contextAttributes)
        {
            m_columns = columns;

            List<string> shownNames = new List<string>();
            foreach (ColumnDef def in columns.col_definitions())
            {
                // Widths are edited in the items, so a cancelled dialog leaves the live definitions untouched.
                listShown.Items.Add(new ColumnItem(def));
                shownNames.Add(def.m_name);
            }

            // Columns already shown are left out by name, so a built-in is not offered in both
            // lists.
            foreach (ColumnDef def in ColumnManagement.builtin_col_definitions())
            {
                if (!shownNames.Contains(def.m_name))
                    listAvailable.Items.Add(new ColumnItem(def));
            }
            foreach (BinLogContextAttribute attr in contextAttributes)
            {
                // Offered attribute columns start at width 80, the same default the built-ins get.
                ColumnDef def = ColumnManagement.context_attribute_col_definition(attr, 80);
                if (!shownNames.Contains(def.m_name))
                    listAvailable.Items.Add(new ColumnItem(def));
            }
            // Runs the handler once so that the width box starts disabled while nothing is
            // selected.
            listShown_SelectedIndexChanged(this, EventArgs.Empty);
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            // The selection is copied first, because removing items while enumerating
            // SelectedItems would change that collection during the loop.
            List<object> moved = new List<object>();
            foreach (object item in listAvailable.SelectedItems)
                moved.Add(item);
            foreach (object item in moved)
            {
                listAvailable.Items.Remove(item);
                listShown.Items.Add(item);
            }
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            List<object> moved = new List<object>();
            foreach (object item in listShown.SelectedItems)
                moved.Add(item);
            foreach (object item in moved)
            {
                listShown.Items.Remove(item);
                // A column that is not in this log is dropped instead of returned to Available.
                // After OK it is gone from the saved configuration.
                if ((item as ColumnItem).def.m_usedInCurrentLog)
                    listAvailable.Items.Add(item);
            }
        }

        private void move_selected(int step)
        {
            int index = listShown.SelectedIndex;
            int target = index + step;
            // Moving needs exactly one selected item and a target inside the list. For example, Up
            // on the top row gives target -1 and only beeps.
            if (index < 0 || listShown.SelectedIndices.Count != 1 || target < 0 || target >= listShown.Items.Count)
            {
                System.Media.SystemSounds.Beep.Play();
                return;
            }
            object item = listShown.Items[index];
            listShown.Items.RemoveAt(index);
            listShown.Items.Insert(target, item);
            // Reselecting keeps the moved item selected for repeated clicks and refreshes the
            // width box.
            listShown.SelectedIndex = target;
        }

        private void buttonUp_Click(object sender, EventArgs e)
        {
            move_selected(-1);
        }

        private void buttonDown_Click(object sender, EventArgs e)
        {
            move_selected(1);
        }

        private void listShown_SelectedIndexChanged(object sender, EventArgs e)
        {
            ColumnItem item = listShown.SelectedItem as ColumnItem;
            numericWidth.Enabled = (item != null);
            if (item != null)
                numericWidth.Value = Math.Min(numericWidth.Maximum, item.width);
        }

        private void numericWidth_ValueChanged(object sender, EventArgs e)
        {
            ColumnItem item = listShown.SelectedItem as ColumnItem;
            if (item != null)
                item.width = (uint)numericWidth.Value;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // This is the ColumnManagement's live list, not a copy. It is rebuilt in Shown order,
            // so columns left in Available are dropped. Widths go into the ColumnDef objects
            // themselves, which a Clone of the ColumnManagement shares.
            ArrayList live = m_columns.col_definitions();
            live.Clear();
            foreach (ColumnItem item in listShown.Items)
            {
                item.def.m_width = item.width;
                live.Add(item.def);
            }
            // OK sets DialogResult here because this button, unlike Cancel, has no DialogResult of
            // its own.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.labelAvailable = new System.Windows.Forms.Label();
            this.listAvailable = new System.Windows.Forms.ListBox();
            this.labelShown = new System.Windows.Forms.Label();
            this.listShown = new System.Windows.Forms.ListBox();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.buttonUp = new System.Windows.Forms.Button();
            this.buttonDown = new System.Windows.Forms.Button();
            this.labelWidth = new System.Windows.Forms.Label();
            this.numericWidth = new System.Windows.Forms.NumericUpDown();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericWidth)).BeginInit();
            this.SuspendLayout();
            // 
            // labelAvailable
            // 
            this.labelAvailable.AutoSize = true;
            this.labelAvailable.Location = new System.Drawing.Point(12, 9);
            this.labelAvailable.Name = "labelAvailable";
            this.labelAvailable.TabIndex = 0;
            this.labelAvailable.Text = "A&vailable columns:";
            // 
            // listAvailable
            // 
            this.listAvailable.IntegralHeight = false;
            this.listAvailable.Location = new System.Drawing.Point(12, 28);
            this.listAvailable.Name = "listAvailable";
            this.listAvailable.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listAvailable.Size = new System.Drawing.Size(200, 260);
            this.listAvailable.TabIndex = 1;
            // 
            // buttonAdd
            // 
            this.buttonAdd.Location = new System.Drawing.Point(222, 100);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(86, 26);
            this.buttonAdd.TabIndex = 2;
            this.buttonAdd.Text = "&Add >";
            this.buttonAdd.UseVisualStyleBackColor = true;
            // 
            // buttonRemove
            // 
            this.buttonRemove.Location = new System.Drawing.Point(222, 132);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(86, 26);
            this.buttonRemove.TabIndex = 3;
            this.buttonRemove.Text = "< &Remove";
            this.buttonRemove.UseVisualStyleBackColor = true;
            // 
            // labelShown
            // 
            this.labelShown.AutoSize = true;
            this.labelShown.Location = new System.Drawing.Point(318, 9);
            this.labelShown.Name = "labelShown";
            this.labelShown.TabIndex = 4;
            this.labelShown.Text = "&Shown columns, in order:";
            // 
            // listShown
            // 
            this.listShown.IntegralHeight = false;
            this.listShown.Location = new System.Drawing.Point(318, 28);
            this.listShown.Name = "listShown";
            this.listShown.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listShown.Size = new System.Drawing.Size(200, 260);
            this.listShown.TabIndex = 5;
            // 
            // buttonUp
            // 
            this.buttonUp.Location = new System.Drawing.Point(528, 100);
            this.buttonUp.Name = "buttonUp";
            this.buttonUp.Size = new System.Drawing.Size(86, 26);
            this.buttonUp.TabIndex = 6;
            this.buttonUp.Text = "Move &Up";
            this.buttonUp.UseVisualStyleBackColor = true;
            // 
            // buttonDown
            // 
            this.buttonDown.Location = new System.Drawing.Point(528, 132);
            this.buttonDown.Name = "buttonDown";
            this.buttonDown.Size = new System.Drawing.Size(86, 26);
            this.buttonDown.TabIndex = 7;
            this.buttonDown.Text = "Move &Down";
            this.buttonDown.UseVisualStyleBackColor = true;
            // 
            // labelWidth
            // 
            this.labelWidth.AutoSize = true;
            this.labelWidth.Location = new System.Drawing.Point(318, 298);
            this.labelWidth.Name = "labelWidth";
            this.labelWidth.TabIndex = 8;
            this.labelWidth.Text = "&Width:";
            // 
            // numericWidth
            // 
            this.numericWidth.Location = new System.Drawing.Point(368, 296);
            this.numericWidth.Maximum = new decimal(new int[] { 4000, 0, 0, 0 });
            this.numericWidth.Name = "numericWidth";
            this.numericWidth.Size = new System.Drawing.Size(80, 20);
            this.numericWidth.TabIndex = 9;
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(444, 330);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(78, 26);
            this.buttonOk.TabIndex = 10;
            this.buttonOk.Text = "&OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(528, 330);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(86, 26);
            this.buttonCancel.TabIndex = 11;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // ColumnChangeDialog
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(626, 368);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.numericWidth);
            this.Controls.Add(this.labelWidth);
            this.Controls.Add(this.buttonDown);
            this.Controls.Add(this.buttonUp);
            this.Controls.Add(this.listShown);
            this.Controls.Add(this.labelShown);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.listAvailable);
            this.Controls.Add(this.labelAvailable);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ColumnChangeDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Manage Columns";
            ((System.ComponentModel.ISupportInitialize)(this.numericWidth)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
