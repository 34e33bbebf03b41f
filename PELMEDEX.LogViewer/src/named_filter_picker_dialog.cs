/*
 * Builds a tick list of labelled filters from two filter XML strings and returns the ticked ones.
 * set_expressions gathers candidates from the named tree, then the ad-hoc tree, into m_candidates
 * and adds list items in the same order. A list index is therefore also an index into
 * m_candidates. Items start ticked when their label matches a name in the current selection, and
 * get_expressions copies the candidates at the ticked indices into the caller's list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// Picks the labelled filters (from the saved and the ad-hoc filter trees) whose matches colour
    /// the rows. A label under a NOT is offered as well, as the filter menus do.
    /// </summary>
    public class named_filter_picker_dialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label labelPrompt;
        private System.Windows.Forms.CheckedListBox listFilters;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;

        private List<NamedLogFilter> m_candidates = new List<NamedLogFilter>();

        public named_filter_picker_dialog()
        {
            InitializeComponent();
        }

        public void set_expressions(string namedFilterXml, string adhocFilterXml, List<NamedLogFilter> current)
        {
            // Matching is by name only, so each candidate whose name appears in current is ticked,
            // including several with the same label.
            List<string> currentNames = new List<string>();
            foreach (NamedLogFilter filter in current)
                currentNames.Add(filter.name());

            m_candidates.Clear();
            listFilters.Items.Clear();
            add_labelled_filters(namedFilterXml);
            add_labelled_filters(adhocFilterXml);
            foreach (NamedLogFilter candidate in m_candidates)
                listFilters.Items.Add(candidate.name(), currentNames.Contains(candidate.name()));
        }

        /// <summary>
        /// Replaces the content of the caller's list with the filters ticked.
        /// </summary>
        public void get_expressions(List<NamedLogFilter> filters)
        {
            filters.Clear();
            foreach (int index in listFilters.CheckedIndices)
                filters.Add(m_candidates[index]);
        }

        private void add_labelled_filters(string filterXml)
        {
            // A null or empty string, or XML whose root is not a container, adds nothing.
            if (string.IsNullOrEmpty(filterXml))
                return;
            ILogFilterContainer root = ILogFilter.create_from_xml(filterXml) as ILogFilterContainer;
            if (root == null)
                return;

            // Only the root's direct sub-operations are examined, with one NOT layer unwrapped.
            List<ILogFilter> subOperations = new List<ILogFilter>();
            root.get_sub_operations(subOperations);
            foreach (ILogFilter item in subOperations)
            {
                ILogFilter candidate = item;
                if (candidate is LogFilterOperatorNot)
                    candidate = (candidate as LogFilterOperatorNot).sub_operation;

                ILogFilterContainer container = candidate as ILogFilterContainer;
                // Plain filters and unlabelled containers are skipped.
                if (container == null || string.IsNullOrEmpty(container.label))
                    continue;

                // A copy of the whole item (with its NOT), switched on, so colouring works even
                // while the filter itself is turned off in the view.
                ILogFilter copy = ILogFilter.create_from_xml(item.to_xml());
                copy.enabled = true;
                // Under a NOT, the inner filter is switched on as well as the NOT itself.
                if (copy is LogFilterOperatorNot)
                    (copy as LogFilterOperatorNot).sub_operation.enabled = true;
                m_candidates.Add(new NamedLogFilter(container.label, copy));
            }
        }

        private void InitializeComponent()
        {
            this.labelPrompt = new System.Windows.Forms.Label();
            this.listFilters = new System.Windows.Forms.CheckedListBox();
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
            this.labelPrompt.Text = "Color the rows matching these &named filters:";
            // 
            // listFilters
            // 
            this.listFilters.CheckOnClick = true;
            this.listFilters.IntegralHeight = false;
            this.listFilters.Location = new System.Drawing.Point(12, 28);
            this.listFilters.Name = "listFilters";
            this.listFilters.Size = new System.Drawing.Size(336, 160);
            this.listFilters.TabIndex = 1;
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(186, 198);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(78, 26);
            this.buttonOk.TabIndex = 2;
            this.buttonOk.Text = "&OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(270, 198);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(78, 26);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // named_filter_picker_dialog
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(360, 236);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.listFilters);
            this.Controls.Add(this.labelPrompt);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "named_filter_picker_dialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Color Rows by Named Filter";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
