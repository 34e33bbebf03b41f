/*
 * Puts the current expressions in a text box, one per line, and lets recent ones be appended from
 * a list. On OK every non-empty line is compiled. Only if all of them compile are they stored in
 * m_expressions and the dialog closed with OK, and get_expressions then copies them into the
 * caller's list. m_expressions stays empty until an OK succeeds, so calling get_expressions after
 * Cancel clears the caller's list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// Edits the regular expressions that colour rows: one expression per line, matched against
    /// the message text (group 1, when present, picks the colour). Recent expressions can be added
    /// from the list below.
    /// </summary>
    public class color_regex_dialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label labelExpressions;
        private System.Windows.Forms.TextBox textExpressions;
        private System.Windows.Forms.Label labelRecent;
        private System.Windows.Forms.ListBox listRecent;
        private System.Windows.Forms.Button buttonAddRecent;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;

        /// <summary>
        /// Always holds the whole set from the last successful OK; it is replaced, never appended
        /// to.
        /// </summary>
        private List<Regex> m_expressions = new List<Regex>();

        public color_regex_dialog()
        {
            InitializeComponent();

            this.buttonAddRecent.Click += new EventHandler(this.buttonAddRecent_Click);
            // A double-click reuses the Add handler, so every selected item is added, not only the
            // one clicked.
            this.listRecent.DoubleClick += new EventHandler(this.buttonAddRecent_Click);
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
        }

        /// <summary>
        /// Regex.ToString gives the pattern alone, so the options are not shown, and OK recompiles
        /// each pattern with the fixed options in buttonOk_Click.
        /// </summary>
        public void set_expressions(List<Regex> expressions)
        {
            List<string> lines = new List<string>();
            foreach (Regex regex in expressions)
                lines.Add(regex.ToString());
            textExpressions.Lines = lines.ToArray();
        }

        public void set_recent_expressions(List<string> recent)
        {
            listRecent.Items.Clear();
            foreach (string expression in recent)
                listRecent.Items.Add(expression);
        }

        /// <summary>
        /// Replaces the content of the caller's list with the expressions accepted by OK.
        /// </summary>
        public void get_expressions(List<Regex> expressions)
        {
            expressions.Clear();
            expressions.AddRange(m_expressions);
        }

        private void buttonAddRecent_Click(object sender, EventArgs e)
        {
            foreach (object item in listRecent.SelectedItems)
            {
                // The lines are rebuilt for each item, so duplicates among the selected items are
                // also skipped. The match is exact and case-sensitive, so "abc" and "ABC" are both
                // kept.
                List<string> lines = new List<string>(textExpressions.Lines);
                if (!lines.Contains(item.ToString()))
                {
                    lines.Add(item.ToString());
                    textExpressions.Lines = lines.ToArray();
                }
            }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            List<Regex> accepted = new List<Regex>();
            foreach (string line in textExpressions.Lines)
            {
                // Only truly empty lines are skipped. A line of spaces is kept and compiles as a
                // pattern that matches spaces.
                if (line.Length == 0)
                    continue;
                try
                {
                    // The same options as "Set row coloring" from the hot-track menu.
                    accepted.Add(new Regex(line, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant));
                }
                catch (ArgumentException x)
                {
                    // The first invalid line stops the loop, leaves the dialog open and keeps the
                    // previous m_expressions, so the user can fix the text and press OK again.
                    MessageBox.Show(this, String.Format("'{0}' is not a valid regular expression:\n\n{1}", line, x.Message), "Color by Regular Expression", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }
            // Assigned only after every line has compiled, so a partial list never reaches
            // get_expressions.
            m_expressions = accepted;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// buttonOk has no DialogResult and the form has no AcceptButton, so the only way to close
        /// with OK is through the checks in buttonOk_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelExpressions = new System.Windows.Forms.Label();
            this.textExpressions = new System.Windows.Forms.TextBox();
            this.labelRecent = new System.Windows.Forms.Label();
            this.listRecent = new System.Windows.Forms.ListBox();
            this.buttonAddRecent = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelExpressions
            // 
            this.labelExpressions.AutoSize = true;
            this.labelExpressions.Location = new System.Drawing.Point(12, 9);
            this.labelExpressions.Name = "labelExpressions";
            this.labelExpressions.TabIndex = 0;
            this.labelExpressions.Text = "&Regular expressions (one per line):";
            // 
            // textExpressions
            // 
            this.textExpressions.AcceptsReturn = true;
            this.textExpressions.Location = new System.Drawing.Point(12, 28);
            this.textExpressions.Multiline = true;
            this.textExpressions.Name = "textExpressions";
            this.textExpressions.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textExpressions.Size = new System.Drawing.Size(436, 110);
            this.textExpressions.TabIndex = 1;
            this.textExpressions.WordWrap = false;
            // 
            // labelRecent
            // 
            this.labelRecent.AutoSize = true;
            this.labelRecent.Location = new System.Drawing.Point(12, 146);
            this.labelRecent.Name = "labelRecent";
            this.labelRecent.TabIndex = 2;
            this.labelRecent.Text = "Re&cently used:";
            // 
            // listRecent
            // 
            this.listRecent.IntegralHeight = false;
            this.listRecent.Location = new System.Drawing.Point(12, 165);
            this.listRecent.Name = "listRecent";
            this.listRecent.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listRecent.Size = new System.Drawing.Size(350, 100);
            this.listRecent.TabIndex = 3;
            // 
            // buttonAddRecent
            // 
            this.buttonAddRecent.Location = new System.Drawing.Point(370, 165);
            this.buttonAddRecent.Name = "buttonAddRecent";
            this.buttonAddRecent.Size = new System.Drawing.Size(78, 26);
            this.buttonAddRecent.TabIndex = 4;
            this.buttonAddRecent.Text = "&Add";
            this.buttonAddRecent.UseVisualStyleBackColor = true;
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(286, 276);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(78, 26);
            this.buttonOk.TabIndex = 5;
            this.buttonOk.Text = "&OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(370, 276);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(78, 26);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // color_regex_dialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(460, 314);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonAddRecent);
            this.Controls.Add(this.listRecent);
            this.Controls.Add(this.labelRecent);
            this.Controls.Add(this.textExpressions);
            this.Controls.Add(this.labelExpressions);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "color_regex_dialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Color Rows by Regular Expression";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
