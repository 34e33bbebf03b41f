/*
 * Defines the filter tree's leaf node types for thread IDs, message types, exception unwind,
 * bookmarks and trace level, each paired with a nested EditForm. Each EditForm adds its own
 * controls below the enable and invert checkboxes it gets from IDisplayEditBase.
 * BuildFilterCriteria turns the form's current state into a matching ILogFilter and wraps it with
 * invert_filter when the invert box is checked. LoadFilterCriteria does the reverse: it fills the
 * form from an existing filter and sets the node's font, state image and include/exclude image.
 * Several edit forms rewrite the owning tree node's Text as the user edits, so the tree shows a
 * short summary of each filter's settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Resources;

namespace PELMEDEX.LogViewer
{
    public partial class FilterConfigDlg : Form
    {
        private abstract partial class TreeNodeSemicolonSeparatedListBase : IDisplayTreeNode
        {
            /// <summary>
            /// Edit panel shared by list-based nodes: a caption and a multiline text box where the
            /// user types items separated by semicolons, with the node caption kept in step with
            /// the text.
            /// </summary>
            public class EditForm : IDisplayEditBase
            {
                #region Windows Form Designer generated code
                internal TextBox textItems;
                internal Label labelItems;
                #endregion

                /// <summary>
                /// The controls are placed relative to the base form's checkboxes, so they always
                /// sit below the invert checkbox whatever size the base layout gives it.
                /// </summary>
                public EditForm(IDisplayTreeNode treeNode)
                    : base(treeNode)
                {
                    #region Windows Form Designer generated code
                    //
                    // labelItems
                    //
                    this.labelItems = new Label();
                    this.labelItems.Name = "labelItems";
                    this.labelItems.Left = m_EnableThisFilter.Left;
                    // The caption sits 10 pixels below the invert checkbox and the text box 30
                    // pixels below it, which leaves room for the 17-pixel caption between them.
                    this.labelItems.Top = m_InvertThisFilter.Bottom + 10;
                    // The width leaves the same margin on both sides; for example, a client width
                    // of 300 with Left 8 gives 300 - 16 = 284.
                    this.labelItems.Width = ClientSize.Width - this.labelItems.Left * 2;
                    this.labelItems.Height = 17;
                    this.labelItems.Visible = true;
                    this.labelItems.Text = "Semi-colon separated list of items to match:";
                    //
                    // anchor this one horizontally
                    //
                    this.labelItems.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                    //
                    // textItems
                    //
                    this.textItems = new TextBox();
                    this.textItems.Name = "textItems";
                    this.textItems.Left = m_EnableThisFilter.Left;
                    this.textItems.Top = m_InvertThisFilter.Bottom + 30;
                    this.textItems.Width = ClientSize.Width - this.textItems.Left * 2;
                    this.textItems.Height = 51;
                    this.textItems.Visible = true;
                    this.textItems.Text = String.Empty;
                    this.textItems.Multiline = true;
                    //
                    // anchor this one horizontally
                    //
                    this.textItems.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                    this.textItems.TabStop = true;
                    this.textItems.TabIndex = 10;
                    // Every edit to the item text immediately rewrites the owning tree node's
                    // caption, so the tree shows the current list without any separate apply step.
                    this.textItems.TextChanged += new EventHandler(textItems_TextChanged);
                    //
                    // Place all the controls in this form
                    //
                    this.Controls.Add(this.labelItems);
                    this.Controls.Add(this.textItems);
                    #endregion

                }

                /// <summary>
                /// Puts the caret straight into the item list, the only input this panel adds.
                /// </summary>
                public override void setFocusToDefaultControl()
                {
                    textItems.Focus();
                }

                private void textItems_TextChanged(Object sender, EventArgs e)
                {
                    StringBuilder strBuilder = new StringBuilder();
                    // The node text may already carry an older summary after a colon, so only the
                    // part before the first colon is kept as the fixed label.
                    int iEndColonToFind = m_treeNode.Text.IndexOf(':');
                    if (iEndColonToFind > -1)
                    {
                        // For example, "Thread ID: 1a;2b" keeps "Thread ID", and the new text is
                        // then appended to that label.
                        strBuilder.Append(m_treeNode.Text.Substring(0, iEndColonToFind));
                    }
                    else
                    {
                        strBuilder.Append(m_treeNode.Text);
                    }
                    // When the box is emptied, no colon is added, so the caption falls back to the
                    // bare label, for example "Thread ID".
                    if (textItems.Text != null && textItems.Text != String.Empty)
                    {
                        strBuilder.Append(": ");
                        strBuilder.Append(textItems.Text);
                    }
                    m_treeNode.Text = strBuilder.ToString();
                }
            }
        }

        /// <summary>
        /// List node that filters on thread IDs. It turns the base class's parsed item strings into
        /// a LogFilterOnThreadId and turns such a filter back into strings.
        /// </summary>
        private class TreeNodeThreadID : TreeNodeSemicolonSeparatedListBase
        {
            public TreeNodeThreadID()
            {
                Text = "Thread ID";
                // The form is found with a type test. If m_editForm is not the list base's
                // EditForm, only the node text is set and the default caption and heading stay in
                // place.
                EditForm form = m_editForm as EditForm;
                if (form != null)
                {
                    form.labelItems.Text = "Semi-colon separated list of Thread IDs to match:";
                    form.m_EditFormLabel.Text = "Thread ID Settings";
                }
            }

            /// <summary>
            /// Every item is parsed as hexadecimal, and the IDs are added in list order. An item
            /// that is not valid hex makes Convert throw, and the exception is not caught here.
            /// </summary>
            public override ILogFilter GetFilterObjectOnTheseItems(List<string> Items)
            {
                UInt64Vector_t vFilterThreadIds = new UInt64Vector_t();
                foreach (String strThreadID in Items)
                {
                    // Base 16 parsing also accepts a leading "0x", so strings produced by
                    // LoadItemsFromThisFilterObject parse back; for example, "0x1a" and "1a" both
                    // give 26.
                    UInt64 ulThreadID = Convert.ToUInt64(strThreadID, 16);
                    vFilterThreadIds.Add(ulThreadID);
                }
                return new LogFilterOnThreadId(vFilterThreadIds);
            }

            /// <summary>
            /// Returns null when the filter is missing or is a different filter type, so callers
            /// can tell that there is nothing to load.
            /// </summary>
            public override String[] LoadItemsFromThisFilterObject(ILogFilter filterCriteria)
            {
                if (filterCriteria == null)
                {
                    return null;
                }
                LogFilterOnThreadId filterOnThreadId = filterCriteria as LogFilterOnThreadId;
                if (filterOnThreadId == null)
                {
                    return null;
                }
                UInt64Vector_t vFilterThreadIds = new UInt64Vector_t();
                // The filter copies its IDs into the empty vector passed in, and the array is then
                // sized from that vector's count.
                filterOnThreadId.get_thread_ids(vFilterThreadIds);
                String[] items = new String[vFilterThreadIds.Count];
                for (int i = 0; i < vFilterThreadIds.Count; i++)
                {
                    // Writes lowercase hex with a "0x" prefix; for example, 4660 becomes "0x1234",
                    // which the hex parse above turns back into 4660.
                    items[i] = "0x" + vFilterThreadIds[i].ToString("x");
                }
                return items;
            }

            /// <summary>
            /// Quietly does nothing when the filter is null or not a thread-ID filter, so a
            /// mismatched filter cannot have its flag changed.
            /// </summary>
            public override void set_enabled(ILogFilter filterCriteria, bool enabled)
            {
                if (filterCriteria == null)
                {
                    return;
                }
                LogFilterOnThreadId filterOnThreadId = filterCriteria as LogFilterOnThreadId;
                if (filterOnThreadId == null)
                {
                    return;
                }
                filterOnThreadId.enabled = enabled;
            }

            /// <summary>
            /// A missing or different-type filter is reported as enabled, so the default state is
            /// checked.
            /// </summary>
            public override bool is_enabled(ILogFilter filterCriteria)
            {
                if (filterCriteria == null)
                {
                    return true;
                }
                LogFilterOnThreadId filterOnThreadId = filterCriteria as LogFilterOnThreadId;
                if (filterOnThreadId == null)
                {
                    return true;
                }
                return filterOnThreadId.is_enabled();
            }
        }

        /// <summary>
        /// Node that filters on user message subtypes, chosen from a multi-select list of the
        /// EUserMsgSubtype values.
        /// </summary>
        private class TreeNodeUserMessageType : IDisplayTreeNode
        {
            public TreeNodeUserMessageType()
            {
                Text = "Message Type";
                m_editForm = new EditForm(this);
            }

            /// <summary>
            /// List row that carries its enum value next to the display text, so selections map
            /// directly to filter subtypes without parsing the text.
            /// </summary>
            private class UserMessageTypeListItem : ListViewItem
            {
                private EUserMsgSubtype m_type;

                public UserMessageTypeListItem(EUserMsgSubtype type, string text, int iImageIndex)
                {
                    m_type = type;
                    Text = text;
                    this.ImageIndex = iImageIndex;
                }

                public EUserMsgSubtype Type
                {
                    get { return m_type; }
                }

                /// <summary>
                /// Returns the enum name rather than the display text, for example "ERRORC" instead
                /// of "Error".
                /// </summary>
                public override string ToString()
                {
                    return m_type.ToString();
                }
            }

            /// <summary>
            /// Returns null only when the edit form is not this node's EditForm. Otherwise it
            /// builds a filter from the selected rows in list order, and with no rows selected the
            /// subtype vector is empty.
            /// </summary>
            public override ILogFilter BuildFilterCriteria()
            {
                ILogFilter filter = null;
                EditForm form = m_editForm as EditForm;
                if (form != null)
                {
                    LogFilterOnUserMsgType filt = new LogFilterOnUserMsgType();
                    filt.enabled = form.m_EnableThisFilter.Checked;
                    EUserMsgSubtypeVector_t userMsgSubtypes = new EUserMsgSubtypeVector_t();
                    // Only the selected rows are collected, so the order of subtypes in the filter
                    // follows the list order, not the order in which they were clicked.
                    foreach (UserMessageTypeListItem item in form.listMessageTypes.Items)
                    {
                        if (item.Selected)
                        {
                            userMsgSubtypes.Add(item.Type);
                        }
                    }
                    filt.user_msgtypes = userMsgSubtypes;
                    filter = filt;

                    // Inverting is done by wrapping the finished filter, so the enabled flag and
                    // subtypes are set on the inner filter first.
                    if (filter != null && form.m_InvertThisFilter.Checked)
                    {
                        filter = invert_filter(filter);
                    }
                }
                return filter;
            }
            /// <summary>
            /// Does nothing unless the filter is a LogFilterOnUserMsgType and the edit form exists,
            /// so a mismatched filter leaves the node as it was.
            /// </summary>
            public override void LoadFilterCriteria(ILogFilter filterCriteria)
            {
                if (filterCriteria == null)
                {
                    return;
                }
                LogFilterOnUserMsgType filt = filterCriteria as LogFilterOnUserMsgType;
                if (filt == null)
                {
                    return;
                }
                EditForm form = m_editForm as EditForm;
                if (form == null)
                {
                    return;
                }
                form.m_EnableThisFilter.Checked = filt.is_enabled();
                if (!form.m_EnableThisFilter.Checked)
                {
                    // Only the disabled case changes NodeFont; an enabled filter keeps whatever
                    // font the node already has.
                    this.NodeFont = GetStrikeoutFont();
                }
                this.StateImageIndex = (form.m_EnableThisFilter.Checked ? STATE_IMAGE_CHECKED : STATE_IMAGE_UNCHECKED);
                // The include/exclude icon is taken from the form's invert checkbox as it
                // currently stands, not from the filter being loaded.
                this.ImageIndex = (form.m_InvertThisFilter.Checked ? IMAGE_EXCLUDE_FILTER : IMAGE_INCLUDE_FILTER);
                this.SelectedImageIndex = this.ImageIndex;
                EUserMsgSubtypeVector_t userMsgSubtypes = new EUserMsgSubtypeVector_t();
                filt.get_user_msgtypes(userMsgSubtypes);
                // Each stored subtype selects the first row with the same enum value, and the
                // inner loop then stops. Rows not named in the filter keep their current
                // selection.
                foreach (EUserMsgSubtype subtype in userMsgSubtypes)
                {
                    foreach (UserMessageTypeListItem item in form.listMessageTypes.Items)
                    {
                        if (item != null && item.Type == subtype)
                        {
                            item.Selected = true;
                            break;
                        }
                    }
                }
                // Rebuilds the caption from the selection that was just restored.
                form.SetNodeText();
            }

            /// <summary>
            /// A selection of any size, including none, is accepted, so this node never blocks the
            /// dialog.
            /// </summary>
            public override bool validate(ref string strCustomMessage)
            {
                return true;
            }

            /// <summary>
            /// Edit panel for the message type node: a single-column list of subtypes with icons
            /// that fills the space below the checkboxes.
            /// </summary>
            public class EditForm : IDisplayEditBase
            {
                #region Windows Form Designer generated code
                internal ListView listMessageTypes;
                internal ImageList imagesMessageTypes;
                #endregion

                public EditForm(IDisplayTreeNode treeNode)
                    : base(treeNode)
                {
                    m_EditFormLabel.Text = "Message Type Settings";
                    #region Windows Form Designer generated code
                    //
                    // listMessageTypes
                    //
                    listMessageTypes = new ListView();
                    listMessageTypes.Name = "listMessageTypes";
                    listMessageTypes.View = View.Details;
                    listMessageTypes.Left = m_EnableThisFilter.Left;
                    listMessageTypes.Top = m_InvertThisFilter.Bottom + 6;
                    // Height and width stretch to 6 pixels short of the client area's bottom and
                    // right edges, and the four-way anchor keeps those margins when the form is
                    // resized.
                    listMessageTypes.Height = this.ClientSize.Height - 6 - listMessageTypes.Top;
                    listMessageTypes.Width = this.ClientSize.Width - 6 - listMessageTypes.Left;
                    listMessageTypes.Visible = true;
                    listMessageTypes.Sorting = System.Windows.Forms.SortOrder.None;
                    listMessageTypes.TabStop = true;
                    listMessageTypes.TabIndex = 10;
                    listMessageTypes.MultiSelect = true;
                    // Keeping the selection visible lets the chosen subtypes stay highlighted
                    // while focus is elsewhere in the dialog.
                    listMessageTypes.HideSelection = false;
                    listMessageTypes.FullRowSelect = true;
                    listMessageTypes.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
                    //
                    // anchor four ways
                    //
                    listMessageTypes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    listMessageTypes.SizeChanged += new EventHandler(listMessageTypes_SizeChanged);
                    //
                    // images
                    //
                    System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LogListView));
                    this.imagesMessageTypes = new System.Windows.Forms.ImageList();
                    this.imagesMessageTypes.ImageSize = new System.Drawing.Size(16, 16);
                    // AddStrip cuts the bitmap into 16x16 images in order, so icon index n is the
                    // n-th square of the strip. The rows below use indices 0 to 8.
                    this.imagesMessageTypes.Images.AddStrip(((Bitmap)(resources.GetObject("imagesMessageTypes.ImageStream"))));
                    // Cyan pixels in the strip are drawn as transparent.
                    this.imagesMessageTypes.TransparentColor = System.Drawing.Color.Cyan;
                    listMessageTypes.SmallImageList = imagesMessageTypes;
                    //
                    // Place all the controls in this form
                    //
                    this.Controls.Add(this.listMessageTypes);

                    // The header is hidden, so this one column is there only to give the rows a
                    // width. It starts at the list's full width and is resized in
                    // listMessageTypes_SizeChanged.
                    listMessageTypes.Columns.Add("MessageType", listMessageTypes.Width);
                    //
                    // make sure these items correspond exactly with the EUserMsgSubtype enum type
                    //
                    listMessageTypes.Items.Add(new UserMessageTypeListItem(EUserMsgSubtype.STARTTRACING, "Start Tracing", 0));
                    listMessageTypes.Items.Add(new UserMessageTypeListItem(EUserMsgSubtype.STOPTRACING, "Stop Tracing", 1));
                    listMessageTypes.Items.Add(new UserMessageTypeListItem(EUserMsgSubtype.NOTE, "Note", 2));
                    listMessageTypes.Items.Add(new UserMessageTypeListItem(EUserMsgSubtype.WARNING, "Warning", 3));
                    // Error and Assert both use icon 4, so from here on the icon indices run one
                    // behind the row positions.
                    listMessageTypes.Items.Add(new UserMessageTypeListItem(EUserMsgSubtype.ERRORC, "Error", 4));
                    listMessageTypes.Items.Add(new UserMessageTypeListItem(EUserMsgSubtype.ASSERT, "Assert", 4));
                    listMessageTypes.Items.Add(new UserMessageTypeListItem(EUserMsgSubtype.ENTERSCOPE, "Enter Scope", 5));
                    listMessageTypes.Items.Add(new UserMessageTypeListItem(EUserMsgSubtype.EXITSCOPE, "Exit Scope", 6));
                    listMessageTypes.Items.Add(new UserMessageTypeListItem(EUserMsgSubtype.OBJECTCREATION, "Object Creation", 7));
                    listMessageTypes.Items.Add(new UserMessageTypeListItem(EUserMsgSubtype.OBJECTDESTRUCTION, "Object Destruction", 8));
                    listMessageTypes.SelectedIndexChanged += new EventHandler(listMessageTypes_SelectedIndexChanged);
                    // Setting the caption when the handle is created makes the tree text match
                    // whatever selection exists once the form is first shown.
                    this.HandleCreated += new EventHandler(EditForm_HandleCreated);
                    #endregion

                }

                /// <summary>
                /// Puts focus on the subtype list, the panel's only input.
                /// </summary>
                public override void setFocusToDefaultControl()
                {
                    listMessageTypes.Focus();
                }

                void EditForm_HandleCreated(object sender, EventArgs e)
                {
                    SetNodeText();
                }

                /// <summary>
                /// Keeps the single column 10 pixels narrower than the list, which leaves room for
                /// the list's border, whenever the anchor resizes it.
                /// </summary>
                void listMessageTypes_SizeChanged(object sender, EventArgs e)
                {
                    if (listMessageTypes.Columns.Count > 0)
                    {
                        listMessageTypes.Columns[0].Width = listMessageTypes.Width - 10;
                    }
                }

                /// <summary>
                /// Any selection change updates the tree caption at once.
                /// </summary>
                void listMessageTypes_SelectedIndexChanged(object sender, EventArgs e)
                {
                    SetNodeText();
                }

                /// <summary>
                /// Builds a caption such as Message Type: "Note", "Warning", from the selected rows
                /// in list order; with nothing selected it is just "Message Type".
                /// </summary>
                internal void SetNodeText()
                {
                    StringBuilder strBuilder = new StringBuilder();
                    strBuilder.Append("Message Type");
                    bool bFirstTime = true;
                    foreach (UserMessageTypeListItem item in listMessageTypes.Items)
                    {
                        if (item.Selected)
                        {
                            // The colon is added only before the first selected row, so an empty
                            // selection leaves the bare label.
                            if (bFirstTime)
                            {
                                strBuilder.Append(": ");
                                bFirstTime = false;
                            }
                            strBuilder.Append(@"""");
                            strBuilder.Append(item.Text);
                            // Each row is quoted and followed by ", ", so the finished caption
                            // ends with that separator.
                            strBuilder.Append(@""", ");
                        }

                    }
                    m_treeNode.Text = strBuilder.ToString();
                }
            }
        }

        /// <summary>
        /// Node with no settings of its own: its filter matches according to
        /// LogFilterOnInException, and only the enable and invert checkboxes apply.
        /// </summary>
        private class TreeNodeInException : IDisplayTreeNode
        {
            public TreeNodeInException()
            {
                Text = "In Exception";
                m_editForm = new EditForm(this);
            }
            /// <summary>
            /// Returns null only when the edit form is not this node's EditForm. Otherwise the new
            /// filter takes the enable checkbox state and is wrapped when invert is checked.
            /// </summary>
            public override ILogFilter BuildFilterCriteria()
            {
                ILogFilter filter = null;
                EditForm form = m_editForm as EditForm;
                if (form != null)
                {
                    filter = new LogFilterOnInException();
                    filter.enabled = form.m_EnableThisFilter.Checked;
                    if (filter != null && form.m_InvertThisFilter.Checked)
                    {
                        filter = invert_filter(filter);
                    }
                }
                return filter;
            }
            /// <summary>
            /// Ignores a null or mismatched filter. Otherwise it copies the enabled flag and
            /// updates the font and icons in the same way as the other nodes.
            /// </summary>
            public override void LoadFilterCriteria(ILogFilter filterCriteria)
            {
                if (filterCriteria == null)
                {
                    return;
                }
                LogFilterOnInException filt = filterCriteria as LogFilterOnInException;
                if (filt == null)
                {
                    return;
                }
                EditForm form = m_editForm as EditForm;
                if (form == null)
                {
                    return;
                }
                form.m_EnableThisFilter.Checked = filt.is_enabled();
                if (!form.m_EnableThisFilter.Checked)
                {
                    this.NodeFont = GetStrikeoutFont();
                }
                this.StateImageIndex = (form.m_EnableThisFilter.Checked ? STATE_IMAGE_CHECKED : STATE_IMAGE_UNCHECKED);
                this.ImageIndex = (form.m_InvertThisFilter.Checked ? IMAGE_EXCLUDE_FILTER : IMAGE_INCLUDE_FILTER);
                this.SelectedImageIndex = this.ImageIndex;
                // The caption is fixed, so loading a filter replaces the constructor's "In
                // Exception" with "In Exception Unwind".
                form.SetNodeText();
            }

            /// <summary>
            /// There is no input that could be invalid, so this always passes.
            /// </summary>
            public override bool validate(ref string strCustomMessage)
            {
                return true;
            }

            /// <summary>
            /// Edit panel that adds nothing beyond the base checkboxes apart from its heading.
            /// </summary>
            public class EditForm : IDisplayEditBase
            {
                public EditForm(IDisplayTreeNode treeNode)
                    : base(treeNode)
                {
                    m_EditFormLabel.Text = "In Exception Unwind";
                }

                /// <summary>
                /// With no fields of its own, the enable checkbox is the first control to focus.
                /// </summary>
                public override void setFocusToDefaultControl()
                {
                    m_EnableThisFilter.Focus();
                }

                internal void SetNodeText()
                {
                    m_treeNode.Text = "In Exception Unwind";
                }
            }
        }

        /// <summary>
        /// Node whose LogFilterOnBookmarks has no parameters; like the exception node, only the
        /// enable and invert flags apply.
        /// </summary>
        private class TreeNodeBookmarks : IDisplayTreeNode
        {
            public TreeNodeBookmarks()
            {
                Text = "Bookmarks";
                m_editForm = new EditForm(this);
            }
            /// <summary>
            /// Returns null only when the edit form is not this node's EditForm; otherwise it
            /// follows the same enable-then-invert order as the other nodes.
            /// </summary>
            public override ILogFilter BuildFilterCriteria()
            {
                ILogFilter filter = null;
                EditForm form = m_editForm as EditForm;
                if (form != null)
                {
                    filter = new LogFilterOnBookmarks();
                    filter.enabled = form.m_EnableThisFilter.Checked;
                    if (filter != null && form.m_InvertThisFilter.Checked)
                    {
                        filter = invert_filter(filter);
                    }
                }
                return filter;
            }
            /// <summary>
            /// Unlike the other nodes, loading does not change the node text, so the caption stays
            /// "Bookmarks".
            /// </summary>
            public override void LoadFilterCriteria(ILogFilter filterCriteria)
            {
                if (filterCriteria == null)
                {
                    return;
                }
                LogFilterOnBookmarks filt = filterCriteria as LogFilterOnBookmarks;
                if (filt == null)
                {
                    return;
                }
                EditForm form = m_editForm as EditForm;
                if (form == null)
                {
                    return;
                }
                form.m_EnableThisFilter.Checked = filt.is_enabled();
                if (!form.m_EnableThisFilter.Checked)
                {
                    this.NodeFont = GetStrikeoutFont();
                }
                this.StateImageIndex = (form.m_EnableThisFilter.Checked ? STATE_IMAGE_CHECKED : STATE_IMAGE_UNCHECKED);
                this.ImageIndex = (form.m_InvertThisFilter.Checked ? IMAGE_EXCLUDE_FILTER : IMAGE_INCLUDE_FILTER);
                this.SelectedImageIndex = this.ImageIndex;
            }

            public override bool validate(ref string strCustomMessage)
            {
                return true;
            }

            /// <summary>
            /// Edit panel that shows only a description of how the bookmark filter combines with
            /// AND and OR parent nodes.
            /// </summary>
            public class EditForm : IDisplayEditBase
            {
                #region Windows Form Designer generated code
                internal Label labelNodeLabel;
                #endregion

                public EditForm(IDisplayTreeNode treeNode)
                    : base(treeNode)
                {
                    m_EditFormLabel.Text = "Match Bookmarks";
                    #region Windows Form Designer generated code
                    this.labelNodeLabel = new Label();
                    this.labelNodeLabel.Name = "labelNodeLabel";
                    this.labelNodeLabel.Left = m_EnableThisFilter.Left;
                    this.labelNodeLabel.Top = m_InvertThisFilter.Bottom + 10;
                    // The description fills the rest of the client area with a 6-pixel margin and
                    // stretches with the form, so the wrapped text stays readable at any size.
                    this.labelNodeLabel.Height = ClientSize.Height - 6 - labelNodeLabel.Top;
                    this.labelNodeLabel.Width = ClientSize.Width - 6 - labelNodeLabel.Left;
                    this.labelNodeLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    this.labelNodeLabel.Visible = true;
                    this.labelNodeLabel.Text = "This filter will match current bookmarks. Use it to include bookmarks in filter results (with an 'OR' parent)" +
                        "or to filter within the bookmark list (with an 'AND' parent).";

                    //
                    // Place all the controls in this form
                    //
                    this.Controls.Add(labelNodeLabel);

                    #endregion
                }

                /// <summary>
                /// The enable checkbox gets focus because the panel has no input of its own.
                /// </summary>
                public override void setFocusToDefaultControl()
                {
                    m_EnableThisFilter.Focus();
                }
            }
        }

        private partial class TreeNodeTraceLevel : IDisplayTreeNode
        {
            /// <summary>
            /// Node that filters on a numeric trace level typed into the edit form's textLevel box.
            /// </summary>
            public TreeNodeTraceLevel()
            {
                Text = "Trace Level";
                m_editForm = new EditForm(this);
            }

            /// <summary>
            /// Returns null when the edit form is not this node's EditForm, and also when the level
            /// text cannot be parsed.
            /// </summary>
            public override ILogFilter BuildFilterCriteria()
            {
                ILogFilter filter = null;
                EditForm form = m_editForm as EditForm;
                if (form != null)
                {
                    LogFilterOnTraceLevel filt = new LogFilterOnTraceLevel();
                    filt.enabled = form.m_EnableThisFilter.Checked;
                    try
                    {
                        // Convert.ToByte accepts decimal 0 to 255, and Math.Min then caps the
                        // level at 100. For example, "150" stores 100, while "300" or "-5"
                        // overflow and "abc" fails to parse.
                        filt.trace_level = Math.Min(Convert.ToByte(form.textLevel.Text), (byte)100);
                    }
                    catch (Exception)
                    {
                        // A parse failure returns null before the invert step, so no filter is
                        // built from bad text.
                        return null;
                    }
                    filter = filt;

                    if (filter != null && form.m_InvertThisFilter.Checked)
                    {
                        filter = invert_filter(filter);
                    }
                }
                return filter;
            }
            /// <summary>
            /// Ignores a null or mismatched filter; otherwise it restores the flags and icons and
            /// then the level text.
            /// </summary>
            public override void LoadFilterCriteria(ILogFilter filterCriteria)
            {
                if (filterCriteria == null)
                {
                    return;
                }
                LogFilterOnTraceLevel filt = filterCriteria as LogFilterOnTraceLevel;
                if (filt == null)
                {
                    return;
                }
                EditForm form = m_editForm as EditForm;
                if (form == null)
                {
                    return;
                }
                form.m_EnableThisFilter.Checked = filt.is_enabled();
                if (!form.m_EnableThisFilter.Checked)
                {
                    this.NodeFont = GetStrikeoutFont();
                }
                this.StateImageIndex = (form.m_EnableThisFilter.Checked ? STATE_IMAGE_CHECKED : STATE_IMAGE_UNCHECKED);
                this.ImageIndex = (form.m_InvertThisFilter.Checked ? IMAGE_EXCLUDE_FILTER : IMAGE_INCLUDE_FILTER);
                this.SelectedImageIndex = this.ImageIndex;
                // The stored byte is written as plain decimal, for example 40 becomes "40", which
                // parses back unchanged in BuildFilterCriteria.
                form.textLevel.Text = filt.trace_level.ToString();
            }

            /// <summary>
            /// Only checks that the text converts to a byte. Values from 101 to 255 pass here and
            /// are capped to 100 in BuildFilterCriteria.
            /// </summary>
            public override bool validate(ref string strCustomMessage)
            {
                bool bValid = true;
                try
                {
                    // If the form is not this node's EditForm, form is null and the access below
                    // throws. The general catch then turns that into an invalid result.
                    EditForm form = m_editForm as EditForm;
                    Convert.ToByte(form.textLevel.Text);
                }
                catch (System.FormatException)
                {
                    bValid = false;
                    // Format errors and all other conversion failures, such as overflow or empty
                    // text, give the same message.
                    strCustomMessage = @"The filter level must be an integer between 0 and 100";
                }
                catch (Exception)
                {
                    bValid = false;
                    strCustomMessage = @"The filter level must be an integer between 0 and 100";
                }
                return bValid;
            }

            public partial class EditForm : IDisplayEditBase
            {
                #region Windows Form Designer generated code
                /// <summary>
                /// Controls of the trace-level panel; textLevel holds the decimal level that
                /// BuildFilterCriteria, LoadFilterCriteria and validate read and write.
                /// </summary>
                internal TextBox textLevel;
                internal Label labelLevel;
                internal RadioButton radioAll;
                internal RadioButton radioVerboseNotes;
                internal RadioButton radioNotes;
                internal RadioButton radioStatus;
                internal RadioButton radioWarning;
                internal RadioButton radioError;
                internal RadioButton radioCriticalError;
                internal System.Windows.Forms.Label labelLevel2;
                internal System.Windows.Forms.TrackBar trackBar;
                #endregion
            }
        }
    }
}
