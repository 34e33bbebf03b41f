using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{

    /// <summary>
    /// A dialog box that allows a user to create, delete or edit smart tags.  Smart tags
    /// are Name/Value pairs defined by the user.  They allow a user to associate a human-friendly
    /// value with a uuid, id, extension number, workgroup id, license, or whatnot.  The name part
    /// of the name/value pair is any string defined by the user.  Example names might include:
    /// name of queue, queue id, agent's uuid, sips id, incoming license count, trunk licenses
    /// remaining, etc.  The item values might be strings such as:  inbound, MyQueueUuid, 
    /// ae657f8c917a4c7ea8af211e3927573e, 4123, etc.  Whenever any substring of any log entry matches one of the
    /// item names, then that string is considered a 'smart tag' and has other information
    /// associated with it.  Currently, it is only rendered with a dotted underline and when 
    /// a tool tip is displayed when the user mouses over one, the text from the item value is
    /// displayed, if one is present.
    /// </summary>
    public partial class smart_tag_dialog : Form
    {
        /// <summary>
        /// Wires the link, anchor, load and key handlers after InitializeComponent so the
        /// designer-created controls exist; the link label is re-anchored to bottom-left here
        /// because the designer leaves it at the default top-left anchor, which would let it drift
        /// away from the buttons when the sizable window is resized.
        /// </summary>
        public smart_tag_dialog()
        {
            InitializeComponent();
            linkLabel1.LinkClicked += new LinkLabelLinkClickedEventHandler(linkLabel1_LinkClicked);
            this.linkLabel1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.Load += new EventHandler(OnLoad);
            dataGridView1.KeyDown += new KeyEventHandler(OnKeyDown);
        }

        /// <summary>
        /// Sets the current set of smart tags.  Smart tags are the "name=value" pairs that alert the user to a match... for
        /// example, an item might be "queue UUID=mysalesqueueuuid" or "Trunk Group UUID=myoutboundtg" or "User Uuid=2223u3uidf33".
        /// The whole idea is to put a human label on unintelligeble UUID hexadecimal strings and such.
        /// </summary>
        /// <param name="tags"></param>
        public void set_smart_tags(List<KeyValuePair<string,string>> tags)
        {
            // Replaces every row, so calling this twice does not duplicate tags; rows are filled
            // in list order, which is also the order get_smart_tags returns them.
            DataGridViewRow row;
            dataGridView1.Rows.Clear();

            foreach (var kvp in tags)
            {
                row = dataGridView1.Rows[dataGridView1.Rows.Add()];
                row.Cells["ColName"].Value = kvp.Key;
                row.Cells["ColValue"].Value = kvp.Value;
            }
        }

        /// <summary>
        /// Clears the caller's list and refills it from the grid. Both cells are trimmed, and a row
        /// is kept only if both trimmed strings are non-empty, so the blank new-row line and
        /// half-filled rows are dropped. Duplicate names are kept as separate entries.
        /// </summary>
        public void get_smart_tags(List<KeyValuePair<string,string>> tags)
        {
            tags.Clear();
            string name;
            string value;
            DataGridViewCell cell;
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                name = null;
                value = null;
                cell = row.Cells["ColName"];
                if (cell != null && cell.Value != null)
                {
                    name = cell.Value.ToString().Trim();
                }
                cell = row.Cells["ColValue"];
                if (cell != null && cell.Value != null)
                {
                    value = cell.Value.ToString().Trim();
                }

                //if either the name or the value (or both) are null or zero-length then ignore the
                //whole row.
                if (!String.IsNullOrEmpty(name) && !String.IsNullOrEmpty(value))
                {
                    tags.Add(new KeyValuePair<string, string>(name, value));
                }
            }
        }

        /// <summary>
        /// Used to put user in edit mode on a specific value cell after a specified item has been added after the form
        /// is displayed.  This makes "add one" simpler by putting the user directly into editing the edit... a place
        /// that should be in already so he can type a human friendly label into it.
        /// </summary>
        /// <param name="startingString"></param>
        public void set_starting_tag(String startingString)
        {
            // Only remembered here; OnLoad acts on it, so this must be called before the dialog is
            // shown.
            m_startingTagKey = startingString;
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            StringBuilder buf = new StringBuilder();
            buf.Append("Smart tags are a handy way to differentiate text that is not human-friendly.  For example, if you ");
            buf.Append("had a log were you're getting activity from three users who are identified by Uuids it's difficult to ");
            buf.Append("remember which Uuid is which user.  If you make a smart tag for each of the Uuids and specify the user's ");
            buf.Append("name as the Value then that user's name will appear in a tool tip every time his Uuid is encountered.\n");
            buf.Append("So, when you see a log trace of 'User 342432342343234434 has just called user 3243455564343423422' you can ");
            buf.Append("hover over each of those ugly numbers and be reminded of which user is which.");
            LogWindow.ShowStandardException(buf.ToString());
        }

        // delete the row if delete key is pressed and the focus is not in edit mode
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            //delete:
            if (e.KeyCode == Keys.Delete &&
                e.Alt == false &&
                e.Control == false &&
                e.Shift == false)
            {
                // Removing the uncommitted new row throws, and the exception is swallowed so the
                // key press is ignored.
                try
                {
                    if (dataGridView1.CurrentCell != null &&
                        dataGridView1.CurrentRow != null)
                    {
                        // Delete in the Name column (index 0) removes the whole row, while in the
                        // Value column (index 1) it only blanks the value; that row then fails the
                        // both-non-empty rule in get_smart_tags and is dropped on OK. The indexes
                        // follow column index, not the Name/Value order shown once the user
                        // reorders columns.
                        switch (dataGridView1.CurrentCell.ColumnIndex)
                        {
                            case 0:
                                dataGridView1.Rows.Remove(dataGridView1.CurrentRow);
                                break;

                            case 1:
                                dataGridView1.CurrentCell.Value = "";
                                break;

                            default:
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            //ctrl + return:
            else if (e.KeyCode == Keys.Return &&
                     e.Control == true &&
                     e.Alt == false &&
                     e.Shift == false)
            {
                // Ctrl+Enter accepts the dialog; closing is posted rather than done inside the
                // grid's KeyDown so the grid finishes handling the key first.
                this.BeginInvoke(((EventHandler)((sender1, e1) =>
                {
                    var myform = sender1 as Form;
                    myform.DialogResult = DialogResult.OK;
                    myform.Close();
                })), new object[] {this, new EventArgs()});
            }
        }

        private void OnLoad(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(m_startingTagKey))
            {
                // Posts the edit request with a countdown of 4 so it runs only after later queued
                // messages from showing the form, when the grid's rows and layout are settled.
                this.BeginInvoke(new EventHandler(on_put_starting_cell_in_edit_mode), new object[] { 4, new EventArgs() });
            }
        }

        private void on_put_starting_cell_in_edit_mode(object sender, EventArgs e)
        {
            // The sender slot carries the remaining countdown; each pass reposts with one less
            // until it reaches 0, giving five trips through the message queue in total.
            int iter = (int)sender;
            if (iter >= 1)
            {
                this.BeginInvoke(new EventHandler(on_put_starting_cell_in_edit_mode), new object[] { iter - 1, e });
                return;
            }

            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                // Rows whose Name cell holds null, such as the blank new row, are skipped; only the
                // first row whose name matches exactly is put into edit mode.
                if (row.Cells["ColName"].Value != null &&
                    row.Cells["ColName"].Value.ToString() == m_startingTagKey)
                {
                    dataGridView1.CurrentCell = row.Cells["ColValue"];
                    dataGridView1.BeginEdit(true);
                    break;
                }
            }
            // Cleared so a later Load does not re-enter edit mode.
            m_startingTagKey = null;
        }

        private String m_startingTagKey;
    }

    /// <summary>
    /// Args that can be sent for the new/edit dialog
    /// </summary>
    class SmartTagDlgEventArgs : EventArgs
    {
        public SmartTagDlgEventArgs(String theTagName, bool theRemoveKeyIfCancel)
        {
            tagName = theTagName;
            removeKeyIfCancel = theRemoveKeyIfCancel;
        }

        public String tagName;
        public bool removeKeyIfCancel;
    }
}
