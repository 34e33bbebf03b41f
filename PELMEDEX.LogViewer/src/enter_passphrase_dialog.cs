/*
 * Collects the passphrase for one crypto key and, when a log message is supplied, proves it before
 * accepting. initialize must run before the form is shown: it fills the key label, pre-fills the
 * text box and sets the persist tick. On OK the typed text is turned into a key and installed in
 * the reader context, and the message is asked to decrypt. A failure removes that key again and
 * keeps the dialog open. After an OK result the caller reads keyData and persist.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// Asks for the passphrase of a symmetric encryption key. When a message is given, OK is only
    /// accepted once the passphrase decrypts it.
    /// </summary>
    public class enter_passphrase_dialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label labelKey;
        private System.Windows.Forms.Label labelPassphrase;
        private System.Windows.Forms.TextBox textPassphrase;
        private System.Windows.Forms.CheckBox checkShow;
        private System.Windows.Forms.CheckBox checkPersist;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;

        /// <summary>
        /// Set only by initialize; the OK handler reads m_keyInfo and m_logContext only when
        /// m_logMessage is not null.
        /// </summary>
        private CryptoKeyInfo m_keyInfo;
        private LogReaderContext m_logContext;
        private LogMessage m_logMessage;

        public enter_passphrase_dialog()
        {
            InitializeComponent();

            // Cancel needs no handler, since its DialogResult and the form's CancelButton already
            // close the dialog.
            this.checkShow.CheckedChanged += new EventHandler(this.checkShow_CheckedChanged);
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
        }

        public void initialize(CryptoKeyInfo keyInfo, string keyData, bool persist, LogReaderContext logContext, LogMessage logMessage)
        {
            m_keyInfo = keyInfo;
            m_logContext = logContext;
            m_logMessage = logMessage;

            labelKey.Text = String.Format("Key: {0} / {1}   ({2})", keyInfo.keyId.category(), keyInfo.keyId.instance(), keyInfo.cipherSuite);
            // A null keyData leaves the box empty.
            textPassphrase.Text = keyData ?? string.Empty;
            checkPersist.Checked = persist;
        }

        public string keyData
        {
            get { return textPassphrase.Text; }
        }

        public bool persist
        {
            get { return checkPersist.Checked; }
        }

        private void checkShow_CheckedChanged(object sender, EventArgs e)
        {
            textPassphrase.UseSystemPasswordChar = !checkShow.Checked;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            if (textPassphrase.Text.Length == 0)
            {
                MessageBox.Show(this, "Enter the passphrase.", "Decryption Passphrase", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (m_logMessage != null)
            {
                bool decrypted = false;
                try
                {
                    // The key is placed in the shared context before decrypt is called, and
                    // decrypt itself is given no key.
                    m_logContext.set_crypto_key(m_keyInfo.keyId, CryptoKey.crypto_key_from_string(m_keyInfo.keyId, textPassphrase.Text));
                    decrypted = m_logMessage.decrypt();
                }
                catch (Exception)
                {}
                // An exception while building the key or decrypting counts the same as a false
                // result.
                if (!decrypted)
                {
                    // Taking the key out again keeps the rejected passphrase out of the context
                    // while the user retries.
                    m_logContext.remove_crypto_key(m_keyInfo.keyId);
                    MessageBox.Show(this, "This passphrase does not decrypt the message.", "Decryption Passphrase", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    textPassphrase.Focus();
                    textPassphrase.SelectAll();
                    return;
                }
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.labelKey = new System.Windows.Forms.Label();
            this.labelPassphrase = new System.Windows.Forms.Label();
            this.textPassphrase = new System.Windows.Forms.TextBox();
            this.checkShow = new System.Windows.Forms.CheckBox();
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
            this.labelKey.Size = new System.Drawing.Size(376, 18);
            this.labelKey.TabIndex = 0;
            // 
            // labelPassphrase
            // 
            this.labelPassphrase.AutoSize = true;
            this.labelPassphrase.Location = new System.Drawing.Point(12, 40);
            this.labelPassphrase.Name = "labelPassphrase";
            this.labelPassphrase.TabIndex = 1;
            this.labelPassphrase.Text = "&Passphrase:";
            // 
            // textPassphrase
            // 
            this.textPassphrase.Location = new System.Drawing.Point(90, 37);
            this.textPassphrase.Name = "textPassphrase";
            this.textPassphrase.Size = new System.Drawing.Size(298, 20);
            this.textPassphrase.TabIndex = 2;
            this.textPassphrase.UseSystemPasswordChar = true;
            // 
            // checkShow
            // 
            this.checkShow.AutoSize = true;
            this.checkShow.Location = new System.Drawing.Point(90, 64);
            this.checkShow.Name = "checkShow";
            this.checkShow.TabIndex = 3;
            this.checkShow.Text = "&Show passphrase";
            this.checkShow.UseVisualStyleBackColor = true;
            // 
            // checkPersist
            // 
            this.checkPersist.AutoSize = true;
            this.checkPersist.Location = new System.Drawing.Point(90, 86);
            this.checkPersist.Name = "checkPersist";
            this.checkPersist.TabIndex = 4;
            this.checkPersist.Text = "&Remember this key";
            this.checkPersist.UseVisualStyleBackColor = true;
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(226, 114);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(78, 26);
            this.buttonOk.TabIndex = 5;
            this.buttonOk.Text = "&OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(310, 114);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(78, 26);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // enter_passphrase_dialog
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(400, 152);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.checkPersist);
            this.Controls.Add(this.checkShow);
            this.Controls.Add(this.textPassphrase);
            this.Controls.Add(this.labelPassphrase);
            this.Controls.Add(this.labelKey);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "enter_passphrase_dialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Decryption Passphrase";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
