/*
 * Copies Perforce options between a Configuration object and the controls of a settings tab.
 * LoadConfig turns the UsePerforce and UsePerforceWeb flags into one combo index (0 Disabled, 1
 * Client, 2 Web), then fills the text boxes and the joined legacy paths. SaveConfig reverses each
 * step. Changing the index runs on_new_perforce_mode, which shows that mode's group box and moves
 * the legacy paths box up under it.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace PELMEDEX.LogViewer
{
    public class optionsPerforce : TabPage, IOptionsPage
    {
        private IContainer components;        

        private Label labelPerforceMode;
        private ComboBox comboPerforceMode;
        private GroupBox groupBoxDefault;
        private Label labelDefaultPort;
        private Label labelDefaultClient;
        private Label labelDefaultUser;
        private TextBox textDefaultClient;
        private TextBox textDefaultUser;
        private TextBox textDefaultPort;
        private GroupBox groupBoxWebDefault;
        private Label labelWebDefaultPrefix;
        private TextBox textWebDefaultPrefix;
        private GroupBox groupBoxLegacyPaths;
        private Label labelLegacyLabel;
        private TextBox textLegacySearchPaths;

        /// <summary>
        /// groupBoxDefault and groupBoxWebDefault share the location (10, 37), and the web box
        /// starts hidden, so they overlap and only the mode handler decides which one shows.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelPerforceMode = new System.Windows.Forms.Label();
            this.comboPerforceMode = new System.Windows.Forms.ComboBox();
            this.groupBoxDefault = new System.Windows.Forms.GroupBox();
            this.labelDefaultPort = new System.Windows.Forms.Label();
            this.labelDefaultClient = new System.Windows.Forms.Label();
            this.labelDefaultUser = new System.Windows.Forms.Label();
            this.textDefaultPort = new System.Windows.Forms.TextBox();
            this.textDefaultUser = new System.Windows.Forms.TextBox();
            this.textDefaultClient = new System.Windows.Forms.TextBox();
            this.groupBoxWebDefault = new System.Windows.Forms.GroupBox();
            this.labelWebDefaultPrefix = new System.Windows.Forms.Label();
            this.textWebDefaultPrefix = new System.Windows.Forms.TextBox();
            this.groupBoxLegacyPaths = new System.Windows.Forms.GroupBox();
            this.labelLegacyLabel = new System.Windows.Forms.Label();
            this.textLegacySearchPaths = new System.Windows.Forms.TextBox();
            this.groupBoxDefault.SuspendLayout();
            this.groupBoxWebDefault.SuspendLayout();
            this.groupBoxLegacyPaths.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelPerforceMode
            // 
            this.labelPerforceMode.AutoSize = true;
            this.labelPerforceMode.Location = new System.Drawing.Point(10, 10);
            this.labelPerforceMode.Name = "labelPerforceMode";
            this.labelPerforceMode.Size = new System.Drawing.Size(316, 13);
            this.labelPerforceMode.Text = "Perforce Mode:";
            // 
            // comboPerforceMode
            // 
            this.comboPerforceMode.Name = "comboPerforceMode";
            this.comboPerforceMode.DropDownHeight = 100;
            this.comboPerforceMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboPerforceMode.FormattingEnabled = true;
            this.comboPerforceMode.IntegralHeight = false;
            this.comboPerforceMode.Left = 100;
            this.comboPerforceMode.Top = this.labelPerforceMode.Top - 3;
            this.comboPerforceMode.Name = "comboPerforceMode";
            this.comboPerforceMode.Size = new System.Drawing.Size(156, 21);
            this.comboPerforceMode.Sorted = false;
            this.comboPerforceMode.TabIndex = 0;
            // 
            // groupBoxDefault
            // 
            this.groupBoxDefault.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.groupBoxDefault.Controls.Add(this.textDefaultClient);
            this.groupBoxDefault.Controls.Add(this.textDefaultUser);
            this.groupBoxDefault.Controls.Add(this.textDefaultPort);
            this.groupBoxDefault.Controls.Add(this.labelDefaultPort);
            this.groupBoxDefault.Controls.Add(this.labelDefaultClient);
            this.groupBoxDefault.Controls.Add(this.labelDefaultUser);
            this.groupBoxDefault.Location = new System.Drawing.Point(10, 37);
            this.groupBoxDefault.Name = "groupBoxDefault";
            this.groupBoxDefault.Size = new System.Drawing.Size(635, 117);
            this.groupBoxDefault.TabIndex = 10;
            this.groupBoxDefault.TabStop = false;
            this.groupBoxDefault.Text = "Default Perforce Server";
            // 
            // labelDefaultPort
            // 
            this.labelDefaultPort.AutoSize = true;
            this.labelDefaultPort.Location = new System.Drawing.Point(6, 30);
            this.labelDefaultPort.Name = "labelDefaultPort";
            this.labelDefaultPort.Size = new System.Drawing.Size(56, 13);
            this.labelDefaultPort.TabIndex = 11;
            this.labelDefaultPort.Text = "$P4PORT";
            // 
            // textDefaultPort
            // 
            this.textDefaultPort.Location = new System.Drawing.Point(81, 27);
            this.textDefaultPort.Name = "textDefaultPort";
            this.textDefaultPort.Size = new System.Drawing.Size(189, 20);
            this.textDefaultPort.TabIndex = 12;
            // 
            // labelDefaultUser
            // 
            this.labelDefaultUser.AutoSize = true;
            this.labelDefaultUser.Location = new System.Drawing.Point(6, 56);
            this.labelDefaultUser.Name = "labelDefaultUser";
            this.labelDefaultUser.Size = new System.Drawing.Size(56, 13);
            this.labelDefaultUser.TabIndex = 13;
            this.labelDefaultUser.Text = "$P4USER";
            // 
            // textDefaultUser
            // 
            this.textDefaultUser.Location = new System.Drawing.Point(81, 53);
            this.textDefaultUser.Name = "textDefaultUser";
            this.textDefaultUser.Size = new System.Drawing.Size(189, 20);
            this.textDefaultUser.TabIndex = 14;
            // 
            // labelDefaultClient
            // 
            this.labelDefaultClient.AutoSize = true;
            this.labelDefaultClient.Location = new System.Drawing.Point(6, 82);
            this.labelDefaultClient.Name = "labelDefaultClient";
            this.labelDefaultClient.Size = new System.Drawing.Size(64, 13);
            this.labelDefaultClient.TabIndex = 15;
            this.labelDefaultClient.Text = "$P4CLIENT";
            // 
            // textDefaultClient
            // 
            this.textDefaultClient.Location = new System.Drawing.Point(81, 79);
            this.textDefaultClient.Name = "textDefaultClient";
            this.textDefaultClient.Size = new System.Drawing.Size(189, 20);
            this.textDefaultClient.TabIndex = 16;
            // 
            // groupBoxWebDefault
            // 
            this.groupBoxWebDefault.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.groupBoxWebDefault.Controls.Add(this.labelWebDefaultPrefix);
            this.groupBoxWebDefault.Controls.Add(this.textWebDefaultPrefix);
            this.groupBoxWebDefault.Location = new System.Drawing.Point(10, 37);
            this.groupBoxWebDefault.Name = "groupBoxWebDefault";
            this.groupBoxWebDefault.Size = new System.Drawing.Size(635, 54);
            this.groupBoxWebDefault.TabIndex = 2;
            this.groupBoxWebDefault.TabStop = false;
            this.groupBoxWebDefault.Text = "Perforce Default Web Settings";
            this.groupBoxWebDefault.Visible = false;
            // 
            // labelWebDefaultPrefix
            // 
            this.labelWebDefaultPrefix.AutoSize = true;
            this.labelWebDefaultPrefix.Location = new System.Drawing.Point(6, 22);
            this.labelWebDefaultPrefix.Name = "labelWebDefaultPrefix";
            this.labelWebDefaultPrefix.Size = new System.Drawing.Size(64, 13);
            this.labelWebDefaultPrefix.TabIndex = 4;
            this.labelWebDefaultPrefix.Text = "URL:";
            // 
            // textWebDefaultPrefix
            // 
            this.textWebDefaultPrefix.Location = new System.Drawing.Point(61, 19);
            this.textWebDefaultPrefix.Name = "textWebDefaultPrefix";
            this.textWebDefaultPrefix.Size = new System.Drawing.Size(230, 20);
            this.textWebDefaultPrefix.TabIndex = 5;
            // 
            // groupBoxLegacyPaths
            // 
            this.groupBoxLegacyPaths.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.groupBoxLegacyPaths.Controls.Add(this.labelLegacyLabel);
            this.groupBoxLegacyPaths.Controls.Add(this.textLegacySearchPaths);
            this.groupBoxLegacyPaths.Location = new System.Drawing.Point(10, 310);
            this.groupBoxLegacyPaths.Name = "groupBoxLegacyPaths";
            this.groupBoxLegacyPaths.Size = new System.Drawing.Size(635, 65);
            this.groupBoxLegacyPaths.TabIndex = 17;
            this.groupBoxLegacyPaths.TabStop = false;
            this.groupBoxLegacyPaths.Text = "Legacy Search Drives";
            // 
            // labelLegacyLabel
            // 
            this.labelLegacyLabel.AutoSize = true;
            this.labelLegacyLabel.Location = new System.Drawing.Point(6, 22);
            this.labelLegacyLabel.Name = "labelLegacyLabel";
            this.labelLegacyLabel.Size = new System.Drawing.Size(316, 13);
            this.labelLegacyLabel.TabIndex = 18;
            this.labelLegacyLabel.Text = "Semi-colon list of search paths (typically only search drives are necessary):";
            // 
            // textLegacySearchPaths
            // 
            this.textLegacySearchPaths.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.textLegacySearchPaths.Location = new System.Drawing.Point(8, 39);
            this.textLegacySearchPaths.Name = "textLegacySearchPaths";
            this.textLegacySearchPaths.Size = new System.Drawing.Size(619, 20);
            this.textLegacySearchPaths.TabIndex = 19;
            // 
            // optionsPerforce
            // 
            this.ClientSize = new System.Drawing.Size(706, 469);
            this.Controls.Add(this.labelPerforceMode);
            this.Controls.Add(this.comboPerforceMode);
            this.Controls.Add(this.groupBoxDefault);
            this.Controls.Add(this.groupBoxWebDefault);
            this.Controls.Add(this.groupBoxLegacyPaths);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "optionsPerforce";
            this.Text = "Perforce";
            this.groupBoxDefault.ResumeLayout(false);
            this.groupBoxDefault.PerformLayout();
            this.groupBoxWebDefault.ResumeLayout(false);
            this.groupBoxWebDefault.PerformLayout();
            this.groupBoxLegacyPaths.ResumeLayout(false);
            this.groupBoxLegacyPaths.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Starts at 1 to match the designer layout, where the default server box is visible and
        /// the web box is hidden, so selecting index 1 first changes no visibility.
        /// </summary>
        private int m_currentPerforceMode = 1;

        public optionsPerforce()
        {
            InitializeComponent();

            m_currentPerforceMode = 1;
            
            // The item order fixes what each index means in LoadConfig, SaveConfig and the
            // handler's switch, so reordering items needs all three changed.
            comboPerforceMode.Items.Clear();
            comboPerforceMode.Items.Add("Disabled");
            comboPerforceMode.Items.Add("Perforce Client");
            comboPerforceMode.Items.Add("Perforce Web");

            comboPerforceMode.SelectedIndexChanged += new EventHandler(on_new_perforce_mode);
        }        

        public void LoadConfig(Configuration cfg)
        {
            // UsePerforce is checked first, so if both flags are true, Client mode wins and the
            // web flag is cleared on the next save.
            if (cfg.perforceConfig.UsePerforce)
            {
                comboPerforceMode.SelectedIndex = 1;                
            }
            else if (cfg.perforceConfig.UsePerforceWeb)
            {
                comboPerforceMode.SelectedIndex = 2;                
            }
            else
            {
                comboPerforceMode.SelectedIndex = 0;                
            }

            textDefaultPort.Text = cfg.perforceConfig.default_P4PORT;
            textDefaultUser.Text = cfg.perforceConfig.default_P4USER;
            textDefaultClient.Text = cfg.perforceConfig.default_P4CLIENT;
            textWebDefaultPrefix.Text = cfg.perforceConfig.default_WEB;

            // Joins entries with "; ", so ["C:\", "D:\"] becomes "C:\; D:\", and an empty list
            // leaves the box empty.
            StringBuilder sb = new StringBuilder();
            foreach (string temp in cfg.perforceConfig.legacySearchPaths)
            {
                if (sb.Length > 0)
                {
                    sb.Append("; ");
                }

                sb.Append(temp);
            }

            textLegacySearchPaths.Text = sb.ToString();
        }

        public void SaveConfig(Configuration cfg)
        {
            // An index of -1, with nothing selected, falls to the else branch and clears both
            // flags.
            if (comboPerforceMode.SelectedIndex == 2)
            {
                cfg.perforceConfig.UsePerforce = false;
                cfg.perforceConfig.UsePerforceWeb = true;
            }
            else if (comboPerforceMode.SelectedIndex == 1)
            {
                cfg.perforceConfig.UsePerforce = true;
                cfg.perforceConfig.UsePerforceWeb = false;
            }
            else
            {
                cfg.perforceConfig.UsePerforce = false;
                cfg.perforceConfig.UsePerforceWeb = false;
            }

            cfg.perforceConfig.default_P4PORT = textDefaultPort.Text;
            cfg.perforceConfig.default_P4USER = textDefaultUser.Text;
            cfg.perforceConfig.default_P4CLIENT = textDefaultClient.Text;
            cfg.perforceConfig.default_WEB = textWebDefaultPrefix.Text;

            cfg.perforceConfig.legacySearchPaths.Clear();
            // RemoveEmptyEntries drops only zero-length pieces, so "C:\; ;D:\" gives "C:\", " "
            // and "D:\", and the middle piece is stored as an empty string after Trim.
            string[] searchPaths = textLegacySearchPaths.Text.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string temp in searchPaths)
            {
                cfg.perforceConfig.legacySearchPaths.Add(temp.Trim());
            }
        }

        private void on_new_perforce_mode(object sender, EventArgs e)
        {
            int newMode = comboPerforceMode.SelectedIndex;
            if (newMode == m_currentPerforceMode)
            {
                return;
            }

            m_currentPerforceMode = newMode;

            // An index outside 0–2 matches no case, so the layout stays as it was, yet
            // m_currentPerforceMode still takes the new value.
            switch (m_currentPerforceMode)
            {
                case 0:
                    {
                        groupBoxDefault.Visible = false;
                        groupBoxWebDefault.Visible = false;
                        // With both upper boxes hidden, the legacy box moves up to 37, where they
                        // would start.
                        groupBoxLegacyPaths.Top = 37;
                    }
                    break;
                case 1:
                    {
                        groupBoxDefault.Visible = true;
                        groupBoxWebDefault.Visible = false;
                        // 162 is 37, plus 117 for the default box's height, plus 8 for spacing.
                        groupBoxLegacyPaths.Top = 162;
                    }
                    break;
                case 2:
                    {
                        groupBoxDefault.Visible = false;
                        groupBoxWebDefault.Visible = true;
                        // 99 is 37, plus 54 for the web box's height, plus 8 for spacing.
                        groupBoxLegacyPaths.Top = 99;
                    }
                    break;
            }
        }
    }
}
