/*
 * A modal dialog that edits one trace level, held in a NumericUpDown limited to 0..100, with a
 * drop-down list of preset levels beside it. The constructor fills the list from two parallel
 * arrays and then hooks the selection handler, which writes the chosen preset through traceLevel.
 * The caller reads traceLevel after ShowDialog; OK and Cancel close the form through their
 * DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PELMEDEX.TraceConfig
{
    /// <summary>
    /// Picks the trace level for the selected topics: a number from 0 to 100, or one of the
    /// named levels the context menu offers, which fills in the number.
    /// </summary>
    public class topic_set_dialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown numericLevel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboNamedLevel;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;

        // The named levels, as the digit keys and the context menu set them.
        private static readonly int[] namedLevels = { 1, 11, 21, 41, 61, 81, 91, 100 };
        /// <summary>
        /// Entry i labels namedLevels[i], so the two arrays must keep the same length and order,
        /// because the list's selected index is used to look up namedLevels.
        /// </summary>
        private static readonly string[] levelNames = { "1) Critical Error", "2) Error", "3) Warning", "4) Status", "5) Notes", "6) Verbose", "Ultra-verbose", "7) All" };

        public topic_set_dialog()
        {
            InitializeComponent();

            for (int i = 0; i < namedLevels.Length; i++)
                comboNamedLevel.Items.Add(String.Format("{0} = {1}", levelNames[i], namedLevels[i]));
            this.comboNamedLevel.SelectedIndexChanged += new System.EventHandler(this.comboNamedLevel_SelectedIndexChanged);
        }

        public int traceLevel
        {
            get { return (int)numericLevel.Value; }
            // Clamps to the control's range, 0 to the Maximum of 100 set below, because assigning
            // an out-of-range Value to a NumericUpDown throws; for example, 150 becomes 100.
            set { numericLevel.Value = Math.Max(numericLevel.Minimum, Math.Min(numericLevel.Maximum, value)); }
        }

        private void comboNamedLevel_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboNamedLevel.SelectedIndex >= 0)
                traceLevel = namedLevels[comboNamedLevel.SelectedIndex];
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.numericLevel = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.comboNamedLevel = new System.Windows.Forms.ComboBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericLevel)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "&Trace level:";
            // 
            // numericLevel
            // 
            this.numericLevel.Location = new System.Drawing.Point(110, 13);
            this.numericLevel.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            this.numericLevel.Name = "numericLevel";
            this.numericLevel.Size = new System.Drawing.Size(60, 20);
            this.numericLevel.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 45);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(70, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "&Named level:";
            // 
            // comboNamedLevel
            // 
            this.comboNamedLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboNamedLevel.Location = new System.Drawing.Point(110, 42);
            this.comboNamedLevel.Name = "comboNamedLevel";
            this.comboNamedLevel.Size = new System.Drawing.Size(170, 21);
            this.comboNamedLevel.TabIndex = 3;
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(112, 80);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(81, 26);
            this.buttonOk.TabIndex = 4;
            this.buttonOk.Text = "&OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(199, 80);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(81, 26);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // topic_set_dialog
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(292, 118);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.comboNamedLevel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.numericLevel);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "topic_set_dialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Set Trace Level";
            ((System.ComponentModel.ISupportInitialize)(this.numericLevel)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
