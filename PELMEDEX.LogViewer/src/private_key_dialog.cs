/*
 * Collects private key text, typed into the box or loaded into it from a file, plus a password,
 * and sets DialogResult to OK only after a candidate key passes every check in buttonOk_Click. The
 * caller must call initialize before showing the dialog, since the label and all checks read the
 * key info, log context and message stored there. On success the parsed key is kept in m_key and
 * read back through key, while keyData and persist expose the box text and the checkbox. When a
 * message is given, the candidate is installed in the log context to test decryption, removed if
 * that fails and left there if it succeeds.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// Takes the private key (pasted or loaded from a file) and its password for an asymmetric
    /// encryption key. OK is accepted only when the key data unlocks with the password, belongs to
    /// the key instance the log names and, when a message is given, decrypts it.
    /// </summary>
    public class private_key_dialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label labelKey;
        private System.Windows.Forms.Label labelKeyData;
        private System.Windows.Forms.TextBox textKeyData;
        private System.Windows.Forms.Button buttonLoad;
        private System.Windows.Forms.Label labelPassword;
        private System.Windows.Forms.TextBox textPassword;
        private System.Windows.Forms.CheckBox checkPersist;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;

        /// <summary>
        /// Key id and cipher suite the entered key must match; set by initialize and read on every
        /// OK.
        /// </summary>
        private CryptoKeyInfo m_keyInfo;
        private LogReaderContext m_logContext;
        /// <summary>
        /// May be null, in which case the decryption test is skipped and the key is accepted after
        /// the instance check.
        /// </summary>
        private LogMessage m_logMessage;
        /// <summary>
        /// Stays null unless buttonOk_Click reaches its end, so key returns null after Cancel.
        /// </summary>
        private CryptoKey m_key;

        public private_key_dialog()
        {
            InitializeComponent();

            this.buttonLoad.Click += new EventHandler(this.buttonLoad_Click);
            // buttonOk has no DialogResult of its own, so the form stays open until this handler
            // sets OK; Cancel closes through its DialogResult and CancelButton.
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
        }

        public void initialize(CryptoKeyInfo keyInfo, string keyData, bool persist, LogReaderContext logContext, LogMessage logMessage)
        {
            m_keyInfo = keyInfo;
            m_logContext = logContext;
            m_logMessage = logMessage;

            labelKey.Text = String.Format("Private key for: {0} / {1}   ({2})", keyInfo.keyId.category(), keyInfo.keyId.instance(), keyInfo.cipherSuite);
            // A null keyData leaves the box empty.
            textKeyData.Text = keyData ?? string.Empty;
            checkPersist.Checked = persist;
        }

        public CryptoKey key
        {
            get { return m_key; }
        }

        public string keyData
        {
            get { return textKeyData.Text; }
        }

        public bool persist
        {
            get { return checkPersist.Checked; }
        }

        private void buttonLoad_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Title = "Load Private Key";
                dlg.Filter = "Key files (*.pem;*.key)|*.pem;*.key|All files (*.*)|*.*";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    try
                    {
                        // Replaces whatever is in the box; if the read fails, the error is shown
                        // and the box keeps its text.
                        textKeyData.Text = File.ReadAllText(dlg.FileName);
                    }
                    catch (Exception x)
                    {
                        MessageBox.Show(this, x.Message, "Load Private Key", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
            }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Starts true, so the key counts as still locked unless the parse call clears it
            // through the ref parameter.
            bool needsPassword = true;
            CryptoKey candidate = null;
            try
            {
                candidate = CryptoKey.private_key_from_string(m_keyInfo.cipherSuite, textKeyData.Text, textPassword.Text, ref needsPassword);
            }
            catch (Exception x)
            {
                // Any exception from parsing is reported and the dialog stays open for another
                // try.
                MessageBox.Show(this, string.Format("Invalid/corrupt private key data.\n\n{0}", x.Message), "Private Key Dialog", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            if (needsPassword || candidate == null)
            {
                // An empty password gives the "needs a password" text, and any other password
                // gives the "incorrect" text; selecting the box lets the next typing replace it.
                MessageBox.Show(this, textPassword.Text.Length == 0 ? "This private key needs a password." : "Password for private key incorrect!", "Private Key Dialog", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                textPassword.Focus();
                textPassword.SelectAll();
                return;
            }
            // The key must belong to the same instance as the key id the log names, whatever the
            // password.
            if (candidate.instance_id_of_private_key() != m_keyInfo.keyId.instance())
            {
                MessageBox.Show(this, "This private key is not the key the log was encrypted for.", "Private Key Dialog", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            if (m_logMessage != null)
            {
                bool decrypted = false;
                try
                {
                    // The candidate is registered in the log context before decrypt is called; an
                    // exception from either call leaves decrypted false and counts as a failed
                    // decryption.
                    m_logContext.set_crypto_key(m_keyInfo.keyId, candidate);
                    decrypted = m_logMessage.decrypt();
                }
                catch (Exception)
                {}
                if (!decrypted)
                {
                    // Removed again so a key that does not decrypt the message does not stay in
                    // the context.
                    m_logContext.remove_crypto_key(m_keyInfo.keyId);
                    MessageBox.Show(this, "This private key does not decrypt the message.", "Private Key Dialog", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
            }
            // The only place m_key is set, after all checks have passed.
            m_key = candidate;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.labelKey = new System.Windows.Forms.Label();
            this.labelKeyData = new System.Windows.Forms.Label();
            this.textKeyData = new System.Windows.Forms.TextBox();
            this.buttonLoad = new System.Windows.Forms.Button();
            this.labelPassword = new System.Windows.Forms.Label();
            this.textPassword = new System.Windows.Forms.TextBox();
            this.checkPersist = new System.Windows.Forms.CheckBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelKey
            // 
            this.labelKey.AutoEllipsis = true;
            this.labelKey.Location = new System.Drawing.Point(12, 12);
            this.labelKey.Name = "labelKey";
            this.labelKey.Size = new System.Drawing.Size(456, 18);
            this.labelKey.TabIndex = 0;
            // 
            // labelKeyData
            // 
            this.labelKeyData.AutoSize = true;
            this.labelKeyData.Location = new System.Drawing.Point(12, 36);
            this.labelKeyData.Name = "labelKeyData";
            this.labelKeyData.TabIndex = 1;
            this.labelKeyData.Text = "Private &key:";
            // 
            // textKeyData
            // 
            this.textKeyData.AcceptsReturn = true;
            this.textKeyData.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8F);
            this.textKeyData.Location = new System.Drawing.Point(12, 54);
            this.textKeyData.Multiline = true;
            this.textKeyData.Name = "textKeyData";
            this.textKeyData.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textKeyData.Size = new System.Drawing.Size(456, 150);
            this.textKeyData.TabIndex = 2;
            // 
            // buttonLoad
            // 
            this.buttonLoad.Location = new System.Drawing.Point(370, 210);
            this.buttonLoad.Name = "buttonLoad";
            this.buttonLoad.Size = new System.Drawing.Size(98, 26);
            this.buttonLoad.TabIndex = 3;
            this.buttonLoad.Text = "&Load File...";
            this.buttonLoad.UseVisualStyleBackColor = true;
            // 
            // labelPassword
            // 
            this.labelPassword.AutoSize = true;
            this.labelPassword.Location = new System.Drawing.Point(12, 246);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.TabIndex = 4;
            this.labelPassword.Text = "&Password:";
            // 
            // textPassword
            // 
            this.textPassword.Location = new System.Drawing.Point(90, 243);
            this.textPassword.Name = "textPassword";
            this.textPassword.Size = new System.Drawing.Size(250, 20);
            this.textPassword.TabIndex = 5;
            this.textPassword.UseSystemPasswordChar = true;
            // 
            // checkPersist
            // 
            this.checkPersist.AutoSize = true;
            this.checkPersist.Location = new System.Drawing.Point(90, 270);
            this.checkPersist.Name = "checkPersist";
            this.checkPersist.TabIndex = 6;
            this.checkPersist.Text = "&Remember this key";
            this.checkPersist.UseVisualStyleBackColor = true;
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(306, 298);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(78, 26);
            this.buttonOk.TabIndex = 7;
            this.buttonOk.Text = "&OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(390, 298);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(78, 26);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // private_key_dialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(480, 336);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.checkPersist);
            this.Controls.Add(this.textPassword);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.buttonLoad);
            this.Controls.Add(this.textKeyData);
            this.Controls.Add(this.labelKeyData);
            this.Controls.Add(this.labelKey);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "private_key_dialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Private Key";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
