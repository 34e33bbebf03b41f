namespace PELMEDEX.LogViewer
{
    partial class debug_cache_stats
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.label1 = new System.Windows.Forms.Label();
            this.labelTotalItems = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.labelFirstItem = new System.Windows.Forms.Label();
            this.labelLastItem = new System.Windows.Forms.Label();
            this.labelLastInteresting = new System.Windows.Forms.Label();
            this.labelLeadingItems = new System.Windows.Forms.Label();
            this.labelTrailingItems = new System.Windows.Forms.Label();
            this.radioDec = new System.Windows.Forms.RadioButton();
            this.radioHex = new System.Windows.Forms.RadioButton();
            this.label7 = new System.Windows.Forms.Label();
            this.labelFirstInteresting = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 47);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(69, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Cache Items:";
            // 
            // labelTotalItems
            // 
            this.labelTotalItems.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelTotalItems.Location = new System.Drawing.Point(89, 47);
            this.labelTotalItems.Name = "labelTotalItems";
            this.labelTotalItems.Size = new System.Drawing.Size(145, 15);
            this.labelTotalItems.TabIndex = 1;
            this.labelTotalItems.Text = "0";
            this.labelTotalItems.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 66);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(63, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Cache First:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 85);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(64, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Cache Last:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(240, 47);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(68, 13);
            this.label4.TabIndex = 4;
            this.label4.Text = "Last Interest:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(240, 66);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(76, 13);
            this.label5.TabIndex = 5;
            this.label5.Text = "Leading Items:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(240, 85);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(72, 13);
            this.label6.TabIndex = 6;
            this.label6.Text = "Trailing Items:";
            // 
            // labelFirstItem
            // 
            this.labelFirstItem.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelFirstItem.Location = new System.Drawing.Point(89, 66);
            this.labelFirstItem.Name = "labelFirstItem";
            this.labelFirstItem.Size = new System.Drawing.Size(145, 15);
            this.labelFirstItem.TabIndex = 7;
            this.labelFirstItem.Text = "0";
            this.labelFirstItem.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelLastItem
            // 
            this.labelLastItem.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelLastItem.Location = new System.Drawing.Point(89, 85);
            this.labelLastItem.Name = "labelLastItem";
            this.labelLastItem.Size = new System.Drawing.Size(145, 15);
            this.labelLastItem.TabIndex = 8;
            this.labelLastItem.Text = "0";
            this.labelLastItem.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelLastInteresting
            // 
            this.labelLastInteresting.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelLastInteresting.Location = new System.Drawing.Point(321, 47);
            this.labelLastInteresting.Name = "labelLastInteresting";
            this.labelLastInteresting.Size = new System.Drawing.Size(145, 15);
            this.labelLastInteresting.TabIndex = 9;
            this.labelLastInteresting.Text = "0";
            this.labelLastInteresting.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelLeadingItems
            // 
            this.labelLeadingItems.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelLeadingItems.Location = new System.Drawing.Point(321, 66);
            this.labelLeadingItems.Name = "labelLeadingItems";
            this.labelLeadingItems.Size = new System.Drawing.Size(145, 15);
            this.labelLeadingItems.TabIndex = 10;
            this.labelLeadingItems.Text = "0";
            this.labelLeadingItems.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelTrailingItems
            // 
            this.labelTrailingItems.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelTrailingItems.Location = new System.Drawing.Point(321, 85);
            this.labelTrailingItems.Name = "labelTrailingItems";
            this.labelTrailingItems.Size = new System.Drawing.Size(145, 15);
            this.labelTrailingItems.TabIndex = 11;
            this.labelTrailingItems.Text = "0";
            this.labelTrailingItems.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // radioDec
            // 
            this.radioDec.AutoSize = true;
            this.radioDec.Checked = true;
            this.radioDec.Location = new System.Drawing.Point(12, 12);
            this.radioDec.Name = "radioDec";
            this.radioDec.Size = new System.Drawing.Size(45, 17);
            this.radioDec.TabIndex = 12;
            this.radioDec.TabStop = true;
            this.radioDec.Text = "Dec";
            this.radioDec.UseVisualStyleBackColor = true;
            // 
            // radioHex
            // 
            this.radioHex.AutoSize = true;
            this.radioHex.Location = new System.Drawing.Point(63, 12);
            this.radioHex.Name = "radioHex";
            this.radioHex.Size = new System.Drawing.Size(44, 17);
            this.radioHex.TabIndex = 13;
            this.radioHex.TabStop = true;
            this.radioHex.Text = "Hex";
            this.radioHex.UseVisualStyleBackColor = true;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(240, 28);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(67, 13);
            this.label7.TabIndex = 14;
            this.label7.Text = "First Interest:";
            // 
            // labelFirstInteresting
            // 
            this.labelFirstInteresting.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelFirstInteresting.Location = new System.Drawing.Point(321, 27);
            this.labelFirstInteresting.Name = "labelFirstInteresting";
            this.labelFirstInteresting.Size = new System.Drawing.Size(145, 15);
            this.labelFirstInteresting.TabIndex = 15;
            this.labelFirstInteresting.Text = "0";
            this.labelFirstInteresting.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // debug_cache_stats
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(481, 121);
            this.Controls.Add(this.labelFirstInteresting);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.radioHex);
            this.Controls.Add(this.radioDec);
            this.Controls.Add(this.labelTrailingItems);
            this.Controls.Add(this.labelLeadingItems);
            this.Controls.Add(this.labelLastInteresting);
            this.Controls.Add(this.labelLastItem);
            this.Controls.Add(this.labelFirstItem);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.labelTotalItems);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "debug_cache_stats";
            this.Text = "debug_cache_stats";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelTotalItems;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label labelFirstItem;
        private System.Windows.Forms.Label labelLastItem;
        private System.Windows.Forms.Label labelLastInteresting;
        private System.Windows.Forms.Label labelLeadingItems;
        private System.Windows.Forms.Label labelTrailingItems;
        private System.Windows.Forms.Label labelFirstInteresting;
        private System.Windows.Forms.RadioButton radioDec;
        private System.Windows.Forms.RadioButton radioHex;
    }
}
