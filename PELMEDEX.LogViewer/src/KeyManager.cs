/*
 * Keeps the list of crypto keys used to decrypt log messages, lets the user set, clear or unlock
 * them through a list dialog and prompt dialogs, and saves chosen entries in the configuration
 * protected with the Windows data protection API for the current user. KeyManager owns
 * KeystoreItem records, each pairing a CryptoKeyInfo with an optional CryptoKey and the text it
 * was built from. Whenever an item's key is set or dropped, the same key is pushed to or removed
 * from the LogReaderContext, so decryption in the log reader follows the list.
 * key_management_dialog changes keys only through KeyManager's public methods and records which
 * entries the user touched. Persisted entries enter the list only when load_from_config runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Drawing;

namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// Label that draws its text rotated; only the Left, Center or Right part of TextAlign is used,
    /// because StringFormat.Alignment sets position along the single direction the text runs.
    /// </summary>
    public class VerticalLabel : Label
    {
        /// <summary>
        /// base.OnPaint is not called, so this drawing replaces the label's normal text output.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            RectangleF bounds = new RectangleF(0, 0, (float)this.Width, (float)this.Height);
            // NoWrap keeps the rotated text on one line, so overlong text is cut with an ellipsis
            // instead of wrapping.
            StringFormat format = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.DirectionVertical);
            // TopRight, MiddleRight and BottomRight all give Far; the Top, Middle or Bottom part
            // of the value has no effect.
            switch( TextAlign )
            {
                case ContentAlignment.BottomCenter :
                case ContentAlignment.MiddleCenter :
                case ContentAlignment.TopCenter :
                    format.Alignment = StringAlignment.Center;
                    break;
                    
                case ContentAlignment.BottomLeft :
                case ContentAlignment.MiddleLeft :
                case ContentAlignment.TopLeft :
                    format.Alignment = StringAlignment.Near;
                    break;

                case ContentAlignment.BottomRight :
                case ContentAlignment.MiddleRight :
                case ContentAlignment.TopRight :
                    format.Alignment = StringAlignment.Far;
                    break;

                // Any other value leaves StringFormat's default alignment, Near.
                default :
                    break;
            }
            format.Trimming = StringTrimming.EllipsisCharacter;
            e.Graphics.DrawString(Text, Font, new SolidBrush(ForeColor), bounds, format);
        }
    }


    /// <summary>
    /// Dialog listing every entry in the KeyManager's store, with Set and Clear actions and
    /// in-place editing that pass through KeyManager; the entries changed during the session are
    /// collected for the caller.
    /// </summary>
    public class key_management_dialog : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView listBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonSet;
        private System.Windows.Forms.Button buttonClear;
        
        /// <summary>
        /// Each touched entry appears once, matched by CompareTo; show_keymanagement_dialog returns
        /// this list after the dialog closes.
        /// </summary>
        private List<CryptoKeyInfo> m_changedKeys = new List<CryptoKeyInfo>();
        public List<CryptoKeyInfo> changedKeys { get { return m_changedKeys; } }

        
        private KeyManager m_keyManager = null;

        
        /// <summary>
        /// The key manager must already hold its entries, since the rows are filled from it at the
        /// end of construction.
        /// </summary>
        public key_management_dialog(KeyManager keyManager)
        {
            InitializeComponent();
            m_keyManager = keyManager;
            // The key column is added first because ListView label editing only edits an item's
            // own text, which is column 0.
            listBox1.Columns.Add("Key or Passphrase", 280);
            listBox1.Columns.Add("Category", 150);
            listBox1.Columns.Add("Instance", 300);
            listBox1.Columns.Add("Cipher Suite", 100);
            listBox1.Columns.Add("Persisted", 80);
            // Moves the editable key column to the far right on screen while it stays column 0 for
            // editing and SubItems[0].
            listBox1.Columns[0].DisplayIndex = 4;
            listBox1.LabelEdit = true;
            listBox1.FullRowSelect = true;
            listBox1.HideSelection = false;
            listBox1.KeyDown += new KeyEventHandler(listBox1_KeyDown);
            listBox1.AfterLabelEdit += new LabelEditEventHandler(listBox1_AfterLabelEdit);
            listBox1.SelectedIndexChanged += new EventHandler(listBox1_SelectedIndexChanged);
            listBox1.DoubleClick += new EventHandler(listBox1_DoubleClick);
            buttonSet.Click += new EventHandler(buttonSet_Click);
            buttonClear.Click += new EventHandler(buttonClear_Click);
            // Both buttons stay off until a selection exists; listBox1_SelectedIndexChanged turns
            // them on.
            buttonSet.Enabled = false;
            buttonClear.Enabled = false;
            populate_list();
        }


        /// <summary>
        /// Each row gets four extra subitems so SubItems holds indices 0 to 4; without them
        /// update_entry's writes to SubItems[1] to [4] would throw ArgumentOutOfRangeException.
        /// </summary>
        void populate_list()
        {
            listBox1.Items.Clear();
            foreach ( CryptoKeyInfo keyInfo in m_keyManager.keys )
            {
                ListViewItem lvi = listBox1.Items.Add(string.Empty);
                lvi.SubItems.Add(string.Empty);
                lvi.SubItems.Add(string.Empty);
                lvi.SubItems.Add(string.Empty);
                lvi.SubItems.Add(string.Empty);
                update_entry(lvi, keyInfo);
            }
        }

        /// <summary>
        /// Key values are never shown; column 0 gets "[set]", "[needs password]" or empty text for
        /// NotSet and Unknown. listBox1_AfterLabelEdit relies on that text to tell whether a row
        /// has something to clear.
        /// </summary>
        void update_entry(ListViewItem lvi, CryptoKeyInfo keyInfo)
        {
            string keyData = string.Empty;
            switch ( m_keyManager.query_keystate(keyInfo) )
            {
                case KeyManager.Keystate.Set : keyData = "[set]"; break;
                case KeyManager.Keystate.NeedsPassword : keyData = "[needs password]"; break;
            }
            lvi.SubItems[0].Text = keyData;
            lvi.SubItems[1].Text = keyInfo.keyId.category();
            lvi.SubItems[2].Text = keyInfo.keyId.instance();
            lvi.SubItems[3].Text = keyInfo.cipherSuite;
            lvi.SubItems[4].Text = m_keyManager.is_persisted(keyInfo) ? "yes" : "no";
            // Tag holds the CryptoKeyInfo that every button and edit handler reads back to find
            // the entry.
            lvi.Tag = keyInfo;
        }

        void add_to_changed_list(CryptoKeyInfo keyInfo)
        {
            if ( !m_changedKeys.Exists( i => i.CompareTo(keyInfo) == 0 ) )
            {
                m_changedKeys.Add(keyInfo);
            }
        }

        /// <summary>
        /// Delete clears every selected row and Insert acts like Set when exactly one row is
        /// selected; any exception from those actions is dropped so the key press has no further
        /// effect.
        /// </summary>
        void listBox1_KeyDown(object sender, KeyEventArgs e)
        {
            try 
            {
                if ( e.KeyCode == Keys.Delete && listBox1.SelectedItems.Count > 0 )
                {
                    buttonClear_Click(this, new EventArgs());
                }
                else if ( e.KeyCode == Keys.Insert && buttonSet.Enabled )
                {
                    buttonSet_Click(this, new EventArgs());
                }
            }
            catch ( Exception )
            {}
        }

        /// <summary>
        /// Double-click edits only when Set is enabled, i.e. a single row is selected.
        /// </summary>
        void listBox1_DoubleClick(object sender, EventArgs e)
        {
            if ( buttonSet.Enabled )
            {
                buttonSet_Click(this, new EventArgs());
            }
        }

        /// <summary>
        /// Clear can act on several rows at once, Set only on one.
        /// </summary>
        void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            buttonClear.Enabled = listBox1.SelectedItems.Count > 0;
            buttonSet.Enabled = listBox1.SelectedItems.Count == 1;
        }

        /// <summary>
        /// Also called from listBox1_KeyDown; clear_key throws ArgumentException for an entry no
        /// longer in the store.
        /// </summary>
        void buttonClear_Click(object sender, EventArgs e)
        {
            foreach ( ListViewItem lvi in listBox1.SelectedItems )
            {
                CryptoKeyInfo keyInfo = (CryptoKeyInfo)lvi.Tag;
                m_keyManager.clear_key(keyInfo);
                update_entry(lvi, keyInfo);
                add_to_changed_list(keyInfo);
            }
        }

        /// <summary>
        /// edit_key may show password and key dialogs; any exception from them or from the refresh
        /// is shown in a message instead of leaving the handler.
        /// </summary>
        void buttonSet_Click(object sender, EventArgs e)
        {
            try 
            {
                if ( listBox1.SelectedItems.Count == 1 )
                {
                    ListViewItem lvi = listBox1.SelectedItems[0];
                    CryptoKeyInfo keyInfo = (CryptoKeyInfo)lvi.Tag;
                    m_keyManager.edit_key(this, keyInfo);
                    update_entry(lvi, keyInfo);
                    add_to_changed_list(keyInfo);
                }
            }
            catch ( Exception err)
            {
                LogWindow.ShowStandardException(err, "An error occurred while setting the decryption information.");
            }
        }

        /// <summary>
        /// e.Label is null when the user ended editing without changing the text, so nothing is
        /// done.
        /// </summary>
        void listBox1_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            try
            {
                if ( e.Label == null || e.Item < 0 || e.Item >= listBox1.Items.Count )
                {
                    return;
                }
                ListViewItem lvi = listBox1.Items[e.Item];
                string newKeyValue = e.Label == null ? string.Empty : e.Label.Trim();
                CryptoKeyInfo keyInfo = (CryptoKeyInfo)lvi.Tag;

                // lvi.Text is the placeholder from update_entry, so emptying the text of a row
                // showing "[set]" or "[needs password]" clears that key; emptying an already empty
                // row does nothing.
                if ( string.IsNullOrEmpty(newKeyValue) && !string.IsNullOrEmpty(lvi.Text) )
                {
                    m_keyManager.clear_key(keyInfo);
                    update_entry(lvi, keyInfo);
                    add_to_changed_list(keyInfo);
                }
                else if ( !string.IsNullOrEmpty(newKeyValue) )
                {
                    // Leaving the placeholder text as it was, e.g. "[set]", must not be taken as a
                    // new key value.
                    if ( newKeyValue == lvi.Text )
                    {
                        return;
                    }

                    // change_key returns false when the user cancels the private key dialog it may
                    // open.
                    if ( m_keyManager.change_key(this, keyInfo, newKeyValue) )
                    {
                        update_entry(lvi, keyInfo);
                        add_to_changed_list(keyInfo);
                        // The edit is cancelled even on success so the ListView does not replace
                        // the "[set]" text just written by update_entry with the typed key.
                        e.CancelEdit = true;
                    }
                    else
                    {
                        e.CancelEdit = true;
                    }
                }
            }
            catch ( Exception )
            {
                // Any failure puts back the text the row had before editing.
                e.CancelEdit = true;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.listBox1 = new System.Windows.Forms.ListView();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonSet = new System.Windows.Forms.Button();
            this.buttonClear = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listBox1.Location = new System.Drawing.Point(12, 36);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(896, 258);
            this.listBox1.TabIndex = 0;
            this.listBox1.UseCompatibleStateImageBehavior = false;
            this.listBox1.View = System.Windows.Forms.View.Details;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(70, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Current Keys:";
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(818, 300);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(90, 28);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Text = "&Close";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonSet
            // 
            this.buttonSet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSet.Location = new System.Drawing.Point(862, 12);
            this.buttonSet.Name = "buttonSet";
            this.buttonSet.Size = new System.Drawing.Size(46, 21);
            this.buttonSet.TabIndex = 4;
            this.buttonSet.Text = "&Set";
            this.buttonSet.UseVisualStyleBackColor = true;
            // 
            // buttonClear
            // 
            this.buttonClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClear.Location = new System.Drawing.Point(810, 12);
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.Size = new System.Drawing.Size(46, 21);
            this.buttonClear.TabIndex = 3;
            this.buttonClear.Text = "C&lear";
            this.buttonClear.UseVisualStyleBackColor = true;
            // 
            // key_management_dialog
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonOk;
            this.ClientSize = new System.Drawing.Size(920, 340);
            this.Controls.Add(this.buttonClear);
            this.Controls.Add(this.buttonSet);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.listBox1);
            this.MinimumSize = new System.Drawing.Size(306, 207);
            this.Name = "key_management_dialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Key Management";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }

    /// <summary>
    /// Holds the key store and mirrors every key set or removed on an item into the log context, so
    /// the store and the reader's keys change together.
    /// </summary>
    public class KeyManager
    {

        /// <summary>
        /// Receives set_crypto_key and remove_crypto_key for every change to an item's key.
        /// </summary>
        private LogReaderContext m_logContext;

        /// <summary>
        /// Extra entropy passed to both ProtectedData.Protect and Unprotect; values saved with one
        /// set of bytes cannot be unprotected with another.
        /// </summary>
        private static byte[] sm_protectEntropy =
        {
            1, 2, 3, 4, 5, 6, 7, 8, 9
        };


        /// <summary>
        /// Unknown is returned only for entries not in the store; the other three come from
        /// KeystoreItem.keystate.
        /// </summary>
        public enum Keystate
        {
            Unknown,
            NotSet,
            Set,
            NeedsPassword
        }


        public KeyManager(LogReaderContext logContext)
        {
            m_logContext = logContext;
        }

        /// <summary>
        /// Builds a new list on each call, so adding to or removing from it does not change
        /// m_keystore.
        /// </summary>
        public List<CryptoKeyInfo> keys
        {
            get
            {
                List<CryptoKeyInfo> keyList = new List<CryptoKeyInfo>();
                foreach ( KeystoreItem item in m_keystore )
                {
                    keyList.Add(item.keyInfo);
                }
                return keyList;
            }
        }


        public Keystate query_keystate(CryptoKeyInfo keyInfo)
        {
            KeystoreItem item = find_item(keyInfo);
            if ( item == null )
            {
                return Keystate.Unknown;
            }
            return item.keystate;
        }

        public bool is_persisted(CryptoKeyInfo keyInfo)
        {
            KeystoreItem item = find_item(keyInfo);
            return item == null ? false : item.persist;
        }

        /// <summary>
        /// Throws ArgumentException when the entry is not in the store; otherwise removes the key
        /// from the log context and empties the item, dropping its persist flag.
        /// </summary>
        public void clear_key(CryptoKeyInfo keyInfo)
        {
            KeystoreItem item = find_item(keyInfo);
            if ( item == null )
            {
                throw new ArgumentException("Unknown key");
            }
            m_logContext.remove_crypto_key(item.keyInfo.keyId);
            item.clear_key();
        }

        /// <summary>
        /// Returns true when the key was set or cleared and false when the user cancelled the
        /// private key dialog. Empty text clears the key; for an asymmetric cipher in NeedsPassword
        /// state the text is first tried as the password of the stored data, and otherwise, as for
        /// any asymmetric entry, private_key_dialog opens; other ciphers build the key from the
        /// text directly.
        /// </summary>
        public bool change_key(Form owner, CryptoKeyInfo keyInfo, string newKeyValue)
        {
            KeystoreItem item = find_item(keyInfo);
            if ( item == null )
            {
                throw new ArgumentException("Unknown key");
            }

            if ( string.IsNullOrEmpty(newKeyValue) )
            {
                m_logContext.remove_crypto_key(item.keyInfo.keyId);
                item.clear_key();
                return true;
            }

            if ( item.keyInfo.is_asymmetic_cipher() )
            {
                if ( item.keystate == Keystate.NeedsPassword )
                {
                    try
                    {
                        bool needsPassword = true;
                        // needsPassword is passed by ref and read back to learn whether the stored
                        // data was unlocked with the given password.
                        CryptoKey key = CryptoKey.private_key_from_string(keyInfo.cipherSuite, item.keyData, newKeyValue, ref needsPassword);
                        // The unlocked key is accepted only if its instance id equals this entry's
                        // instance, so a key for another instance is not attached here.
                        if ( !needsPassword && key.instance_id_of_private_key() == item.keyInfo.keyId.instance() )
                        {
                            item.set_key(key, item.keyData);
                            m_logContext.set_crypto_key(item.keyInfo.keyId, item.key);
                            return true;
                        }
                    }
                    catch ( Exception )
                    {}
                }
                
                // Reached when no password was needed, the password attempt failed or threw, or
                // the instance did not match; the typed text is given to the dialog as its
                // starting data.
                private_key_dialog dlg = new private_key_dialog();
                dlg.initialize(item.keyInfo, newKeyValue, item.persist, m_logContext, null);
                if ( dlg.ShowDialog(owner) == DialogResult.OK )
                {
                    item.set_key(dlg.key, dlg.keyData);
                    // persist is set after set_key because its setter keeps it false whenever the
                    // item's key data is empty.
                    item.persist = dlg.persist;
                    m_logContext.set_crypto_key(item.keyInfo.keyId, item.key);
                    return true;
                }
                return false;
            }
            else
            {
                // The typed text is kept as the item's key data, which is what save_to_config
                // protects and stores.
                item.set_key(CryptoKey.crypto_key_from_string(keyInfo.keyId, newKeyValue), newKeyValue);
                m_logContext.set_crypto_key(item.keyInfo.keyId, item.key);
                return true;
            }
        }

        /// <summary>
        /// For a locked asymmetric entry, asks for the password again after each wrong one; Cancel
        /// returns with nothing changed, a correct password sets the key and returns without
        /// further dialogs, and a load error leaves the loop for the full key dialog. Entries that
        /// are not locked go straight to prompt_for_key.
        /// </summary>
        public void edit_key(Form owner, CryptoKeyInfo keyInfo)
        {
            KeystoreItem item = find_item(keyInfo);
            if ( item == null )
            {
                throw new ArgumentException("Unknown key");
            }

            while ( item.keyInfo.is_asymmetic_cipher() && item.keystate == Keystate.NeedsPassword )
            {
                private_key_password_dialog pwdDlg = new private_key_password_dialog();
                pwdDlg.initialize(item.keyInfo);
                if ( pwdDlg.ShowDialog(owner) != DialogResult.OK )
                {
                    return;
                }

                string password = pwdDlg.password;
                bool needsPassword = true;
                CryptoKey key = null;
                try 
                {
                    key = CryptoKey.private_key_from_string(item.keyInfo.cipherSuite, item.keyData, password, ref needsPassword);
                }
                catch ( Exception e )
                {
                    MessageBox.Show(string.Format("Invalid/corrupt persisted key.\n\n{0}", e.Message), "Key Manager", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    // The stored key data is kept, so prompt_for_key passes it to
                    // private_key_dialog for the user to replace or fix.
                    break;
                }

                if ( !needsPassword && null != key )
                {
                    item.set_key(key, item.keyData);
                    m_logContext.set_crypto_key(item.keyInfo.keyId, item.key);
                    return;
                }
                MessageBox.Show("Password for private key incorrect!", "Private Key Dialog", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            } // while ( item.keystate == Keystate.NeedsPassword )

            // use regular dialog to edit the crypto info
            prompt_for_key(owner, item, null);
        }

        /// <summary>
        /// Returns the entry whose key decrypted the message, or null if the message needs no
        /// decryption or the user cancels. An entry not yet in the store is added; an existing key
        /// is tried first, locked stored data gets a password prompt, and if these fail the full
        /// key prompt is shown with the message.
        /// </summary>
        public CryptoKeyInfo prompt_for_message_key(Form owner, LogMessage logMessage)
        {
            if ( !logMessage.is_encrypted() || logMessage.is_decrypted() )
            {
                return null;
            }

            CryptoKeyId keyId = logMessage.crypto_key_id();
            string s = keyId.ToString();
            CryptoKeyInfo keyInfo = new CryptoKeyInfo(keyId, logMessage.crypto_cipher_suite());
            KeystoreItem item = find_item(keyInfo);
            if ( item == null )
            {
                item = new KeystoreItem(keyInfo);
                // The new entry stays in the store even if the prompt below is cancelled, so it
                // later shows in the key list as not set.
                m_keystore.Add(item);
            }
            else
            {
                if ( null != item.key )
                {
                    try
                    {
                        m_logContext.set_crypto_key(item.keyInfo.keyId, item.key);
                        if ( logMessage.decrypt() )
                        {
                            return item.keyInfo;
                        }
                    }
                    catch ( Exception )
                    {}
                    // Reached when decrypt returned false or threw; the key is dropped from the
                    // item and the log context before the user is prompted.
                    item.clear_key();
                    m_logContext.remove_crypto_key(item.keyInfo.keyId);
                }
                else if ( !string.IsNullOrEmpty(item.keyData) && item.keyInfo.is_asymmetic_cipher() )
                {
                    // Loops until the password works, the user cancels or loading fails; each
                    // wrong password shows a message and asks again.
                    while ( true )
                    {
                        private_key_password_dialog pwdDlg = new private_key_password_dialog();
                        pwdDlg.initialize(item.keyInfo);
                        if ( pwdDlg.ShowDialog(owner) != DialogResult.OK )
                        {
                            return null;
                        }

                        string password = pwdDlg.password;
                        bool needsPassword = true;
                        CryptoKey key = null;
                        try 
                        {
                            key = CryptoKey.private_key_from_string(item.keyInfo.cipherSuite, item.keyData, password, ref needsPassword);
                        }
                        catch ( Exception e )
                        {
                            MessageBox.Show(string.Format("Invalid/corrupt persisted key.\n\n{0}", e.Message), "Key Manager", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            // Leaves the loop for the full key prompt after the stored data is
                            // cleared below.
                            break;
                        }

                        if ( !needsPassword && null != key )
                        {
                            try
                            {
                                item.set_key(key, item.keyData);
                                m_logContext.set_crypto_key(item.keyInfo.keyId, item.key);
                                if ( logMessage.decrypt() )
                                {
                                    return item.keyInfo;
                                }
                            }
                            catch ( Exception )
                            {}
                            // The password worked but the unlocked key did not decrypt this
                            // message.
                            MessageBox.Show("Invalid persisted private key", "Key Manager", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            break;
                        }
                        MessageBox.Show("Password for private key incorrect!", "Private Key Dialog", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    // Reached only through break after a load error or failed decrypt; the stored
                    // data and persist flag are dropped so the prompt starts empty.
                    item.clear_key();
                }
            }

            if ( prompt_for_key(owner, item, logMessage) )
            {
                return item.keyInfo;
            }

            return null;
        }

        /// <summary>
        /// Picks private_key_dialog for asymmetric ciphers and enter_passphrase_dialog otherwise;
        /// logMessage is null when called from edit_key. Returns true only on OK, after the key is
        /// stored in the item and the log context.
        /// </summary>
        private bool prompt_for_key(Form owner, KeystoreItem item, LogMessage logMessage)
        {
            if ( item.keyInfo.is_asymmetic_cipher() )
            {
                private_key_dialog dlg = new private_key_dialog();
                dlg.initialize(item.keyInfo, item.keyData, item.persist, m_logContext, logMessage);
                if ( dlg.ShowDialog(owner) == DialogResult.OK )
                {
                    item.set_key(dlg.key, dlg.keyData);
                    // persist is assigned after set_key because the setter checks the key data
                    // just stored.
                    item.persist = dlg.persist;
                    m_logContext.set_crypto_key(item.keyInfo.keyId, item.key);
                    return true;
                }
            }
            else
            {
                enter_passphrase_dialog dlg = new enter_passphrase_dialog();
                dlg.initialize(item.keyInfo, item.keyData, item.persist, m_logContext, logMessage);
                if ( dlg.ShowDialog(owner) == DialogResult.OK )
                {
                    string keyData = dlg.keyData;
                    // The passphrase dialog returns only text, so the key is built from it here,
                    // while the private key dialog returns a finished key.
                    CryptoKey key = CryptoKey.crypto_key_from_string(item.keyInfo.keyId, keyData);
                    item.set_key(key, keyData);
                    item.persist = dlg.persist;
                    m_logContext.set_crypto_key(item.keyInfo.keyId, item.key);
                    return true;
                }
            }

            return false;
        }

        /// shows the key management dialog, returns a list of protection keys that were added/modified/removed
        public List<CryptoKeyInfo> show_keymanagement_dialog(Form owner, List<CryptoKeyInfo> knownKeys)
        {
            // Rows come from m_keystore, so the caller's known keys are added first; existing
            // entries are left unchanged.
            update_keylist(knownKeys);
            key_management_dialog dlg = new key_management_dialog(this);
            dlg.ShowDialog(owner);
            return dlg.changedKeys;
        }

        #region KeyInfo Management

        /// <summary>
        /// Adds only entries that find_item does not already match, so repeated calls create no
        /// duplicates.
        /// </summary>
        void update_keylist(List<CryptoKeyInfo> knownKeys)
        {
            foreach ( CryptoKeyInfo knownKey in knownKeys )
            {
                if ( null == find_item(knownKey) )
                {
                    m_keystore.Add(new KeystoreItem(knownKey));
                }
            }
        }

        #endregion

        #region Persistence

        /// <summary>
        /// Keeps the rule that persist is true only while key data is non-empty: the four-argument
        /// constructor, the persist setter, set_key and clear_key all enforce it, and the other
        /// constructors leave persist false.
        /// </summary>
        class KeystoreItem 
        {
            public KeystoreItem(CryptoKeyInfo keyInfo, CryptoKey key, string keyData, bool persist)
            {
                m_keyInfo = keyInfo;
                m_key = key;
                m_keyData = keyData;
                // Example: persist true with empty keyData gives false, since there would be
                // nothing to save.
                m_persist = persist && !string.IsNullOrEmpty(keyData);
            }

            public KeystoreItem(CryptoKeyInfo keyInfo, CryptoKey key, string keyData)
            {
                m_keyInfo = keyInfo;
                m_key = key;
                m_keyData = keyData;
            }

            public KeystoreItem(CryptoKeyInfo keyInfo, string keyData)
            {
                m_keyInfo = keyInfo;
                m_keyData = keyData;
            }

            public KeystoreItem(CryptoKeyInfo keyInfo)
            {
                m_keyInfo = keyInfo;
            }

            CryptoKeyInfo m_keyInfo;
            public CryptoKeyInfo keyInfo { get { return m_keyInfo; } }

            CryptoKey m_key = null;
            public CryptoKey key { get { return m_key; } }

            /// <summary>
            /// Starts as an empty string so a new item reports NotSet.
            /// </summary>
            string m_keyData = "";
            public string keyData { get { return m_keyData; } }

            bool m_persist = false;
            public bool persist 
            { 
                get { return m_persist; }
                set { m_persist = value && !string.IsNullOrEmpty(m_keyData); }
            }

            /// <summary>
            /// Never turns persist on; it only turns it off when the new key data is empty.
            /// </summary>
            public void set_key(CryptoKey key, string keyData)
            {
                m_key = key;
                m_keyData = keyData;
                if ( string.IsNullOrEmpty(m_keyData) )
                {
                    m_persist = false;
                }
            }

            public void clear_key()
            {
                m_key = null;
                m_keyData = string.Empty;
                m_persist = false;
            }

            /// <summary>
            /// Example: no key and empty data gives NotSet; no key but stored data, as with a
            /// password-protected private key loaded from the config, gives NeedsPassword; any key
            /// gives Set whatever the data.
            /// </summary>
            public KeyManager.Keystate keystate
            {
                get
                {
                    if ( null == m_key )
                    {
                        return string.IsNullOrEmpty(m_keyData) ? KeyManager.Keystate.NotSet : KeyManager.Keystate.NeedsPassword;
                    }
                    return KeyManager.Keystate.Set;
                }
            }
        }

        /// <summary>
        /// Lookups scan this list linearly through find_item.
        /// </summary>
        List<KeystoreItem> m_keystore = new List<KeystoreItem>();

        /// <summary>
        /// Returns the first item whose keyInfo compares equal by CompareTo, or null when none
        /// does.
        /// </summary>
        KeystoreItem find_item(CryptoKeyInfo id)
        {
            foreach ( KeystoreItem item in m_keystore )
            {
                if ( id.CompareTo(item.keyInfo) == 0 )
                {
                    return item;
                }
            }
            return null;
        }

        public void load_from_config(Configuration config)
        {
            // A copy is walked, as failed entries are removed from the settings on the way.
            foreach ( KeyValuePair<string, string> kvp in new List<KeyValuePair<string, string>>(config.logWindowConfig.PersistedCryptoKeys) )
            {
                // Entries whose name parses to an empty CryptoKeyInfo are dropped from the
                // settings and skipped.
                CryptoKeyInfo keyInfo = CryptoKeyInfo.from_persistent_string(kvp.Key);
                if ( keyInfo.is_empty() )
                {
                    config.logWindowConfig.PersistedCryptoKeys.Remove(kvp.Key);
                    continue;
                }

                try 
                {
                    // Items whose private key still needs a password come back without a key; they
                    // are stored in NeedsPassword state and not pushed to the log context.
                    KeystoreItem item = item_from_persisted_data(keyInfo, kvp.Value);
                    if ( null != item.key )
                    {
                        m_logContext.set_crypto_key(item.keyInfo.keyId, item.key);
                    }
                    m_keystore.Add(item);
                }
                catch ( Exception )
                {
                    // Any failure in reading, unprotecting or building the key lands here; the
                    // entry is removed from the settings, so it is not tried again on the next
                    // load.
                    string message = string.Format("An exception was caught loading persisted data for category '{0}' and instance '{1}' (cipher='{2}'), from now on it won't be persisted", keyInfo.keyId.category(), keyInfo.keyId.instance(), keyInfo.cipherSuite);
                    System.Windows.Forms.MessageBox.Show(message, "Persist Warning", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    config.logWindowConfig.PersistedCryptoKeys.Remove(kvp.Key);
                }
            }
        }

        /// <summary>
        /// The persisted set is rebuilt from scratch, so entries cleared or no longer flagged
        /// persist vanish from the configuration.
        /// </summary>
        public void save_to_config(Configuration config)
        {
            config.logWindowConfig.PersistedCryptoKeys.Clear();

            foreach ( KeystoreItem item in m_keystore )
            {
                if ( item.persist )
                {
                    string keyName = item.keyInfo.as_persistent_string();
                    // Example path: key data text goes to UTF-8 bytes, is protected for the
                    // current Windows user, then Base64 encoded and wrapped as
                    // <protected>...</protected>; only the same user account can unprotect it.
                    byte[] protectedValue = ProtectedData.Protect(Encoding.UTF8.GetBytes(item.keyData), sm_protectEntropy, DataProtectionScope.CurrentUser);
                    string keyValue = string.Format("<protected>{0}</protected>", Convert.ToBase64String(protectedValue));
                    config.logWindowConfig.PersistedCryptoKeys.Add(keyName, keyValue);
                }
            }
        }

        /// <summary>
        /// Reverses save_to_config and throws on any mismatch, leaving load_from_config to report
        /// and drop the entry. Every item built here is marked persist, as it came from the
        /// configuration.
        /// </summary>
        KeystoreItem item_from_persisted_data(CryptoKeyInfo keyInfo, string persistedData)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver the document loads no external entities or DTDs while parsing the
            // stored value.
            doc.XmlResolver = null;
            doc.LoadXml(persistedData);
            if ( null == doc.DocumentElement || doc.DocumentElement.Name != "protected" )
            {
                throw new Exception("Unknown key format");
            }

            // The element's contents are taken as Base64; anything else makes FromBase64String
            // throw.
            string protectedKeyString = doc.DocumentElement.InnerXml;
            byte[] protectedKey = Convert.FromBase64String(protectedKeyString);
            byte[] rgbKeyData = ProtectedData.Unprotect(protectedKey, sm_protectEntropy, DataProtectionScope.CurrentUser);
            string keyData = Encoding.UTF8.GetString(rgbKeyData);
            if ( keyInfo.is_asymmetic_cipher() )
            {
                bool needsPassword = true;
                // An empty password is tried first, so private keys saved without a password load
                // ready for use without prompting.
                CryptoKey key = CryptoKey.private_key_from_string(keyInfo.cipherSuite, keyData, "", ref needsPassword);
                return needsPassword ? new KeystoreItem(keyInfo, null, keyData, true) : new KeystoreItem(keyInfo, key, keyData, true);
            }
            else
            {
                // Keys for other ciphers are rebuilt from the stored text directly and need no
                // password.
                return new KeystoreItem(keyInfo, CryptoKey.crypto_key_from_string(keyInfo.keyId, keyData), keyData, true);
            }       
        }
        #endregion
    }
}
