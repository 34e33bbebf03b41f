/*
 * Builds the filter tree nodes used by the filter configuration dialog for topic-level,
 * call-level, 'this' pointer, AND and OR filters, where a node keeps its settings in an edit form.
 * BuildFilterCriteria reads a node's edit form into an ILogFilter, and for AND and OR nodes it
 * recurses into the child nodes. LoadFilterCriteria goes the other way, copying a filter object
 * into the form and into the node's icons and font. Edits in the forms rewrite the owning node's
 * caption, so the tree shows the current settings. The call-level and this-pointer nodes only
 * convert between item strings and filter objects, and leave the list editing to their shared
 * base. Two small data classes hold tree expansion state and a display string paired with hidden
 * data.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;
using System.Collections;
using System.Text;

#endregion

namespace PELMEDEX.LogViewer
{
    public partial class FilterConfigDlg : Form
    {
        private partial class TreeNodeTopicLevel : IDisplayTreeNode
        {
            /// <summary>
            /// The topic names become one list row each. They must be stored before EditForm is
            /// created, because EditForm's constructor reads m_TraceTopics back through the tree
            /// node to fill its list.
            /// </summary>
            public TreeNodeTopicLevel(string[] TraceTopics)
            {
                m_TraceTopics = TraceTopics;
                Text = "Topic Level";
                m_editForm = new EditForm(this);
            }

            /// <summary>
            /// Turns the active rows of the edit form's list into one LogFilterOnTopicLevel. Column
            /// 0 holds the level, column 1 the topic name and column 2 the "Yes"/"No" active flag.
            /// The filter is wrapped by invert_filter when the invert box is checked. Returns null
            /// if the edit form is not this node's EditForm type.
            /// </summary>
            public override ILogFilter BuildFilterCriteria()
            {
                ILogFilter result = null;
                if (m_editForm is EditForm)
                {
                    EditForm editForm = m_editForm as EditForm;

                    LogFilterOnTopicLevel itemToAdd = new LogFilterOnTopicLevel();
                    itemToAdd.enabled = editForm.m_EnableThisFilter.Checked;
                    TopicAndLevelVector_t topicLevels = new TopicAndLevelVector_t();
                    foreach (ListViewItem item in editForm.listSelectedTopics.Items)
                    {
                        // A level that does not parse as an int, or overflows it, throws here, and
                        // the catch skips that row. The other rows are still added.
                        try
                        {
                            int level = Convert.ToInt32(item.Text);
                            // Only rows flagged "Yes" become filter entries. Levels are clamped to
                            // 0..100 before the byte cast, so "150" is stored as 100 and "-5" as
                            // 0, and the cast never wraps.
                            if (item.SubItems[2].Text == "Yes") // Is active?
                                topicLevels.Add(new TopicAndLevel(item.SubItems[1].Text, (byte)Math.Min(Math.Max(0, level), 100)));
                        }
                        catch (Exception) { }
                    }
                    itemToAdd.topic_levels = topicLevels;
                    result = itemToAdd;

                    if (result != null && editForm.m_InvertThisFilter.Checked)
                    {
                        // Create the operator
                        result = FilterConfigDlg.invert_filter(result);
                    }
                }
                return result;
            }

            /// <summary>
            /// Does nothing if the filter is null, is not a topic-level filter, or the edit form
            /// has the wrong type. Otherwise it first resets every row, then marks the topics found
            /// in the filter, so topics missing from the filter end up at level 0 and inactive.
            /// </summary>
            public override void LoadFilterCriteria(ILogFilter filterCriteria)
            {
                if (filterCriteria == null)
                    return;
                LogFilterOnTopicLevel target = filterCriteria as LogFilterOnTopicLevel;
                if (target == null)
                    return;

                EditForm editForm = m_editForm as EditForm;
                if (editForm == null)
                    return;

                // A disabled filter gets a strikeout font and the unchecked state image. The
                // include or exclude icon follows the form's invert box as it currently stands.
                editForm.m_EnableThisFilter.Checked = target.is_enabled();
                if (!editForm.m_EnableThisFilter.Checked)
                    this.NodeFont = GetStrikeoutFont();
                this.StateImageIndex = editForm.m_EnableThisFilter.Checked ? FilterConfigDlg.STATE_IMAGE_CHECKED : FilterConfigDlg.STATE_IMAGE_UNCHECKED;
                ImageIndex = editForm.m_InvertThisFilter.Checked ? FilterConfigDlg.IMAGE_EXCLUDE_FILTER : FilterConfigDlg.IMAGE_INCLUDE_FILTER;
                SelectedImageIndex = ImageIndex;

                // Clear out any checkboxes set in case the list doesn't already exit
                foreach (ListViewItem item in editForm.listSelectedTopics.Items)
                {
                    // SubItems[0] is the item's own text, which is the Level column.
                    item.SubItems[0].Text = "0"; // Level
                    item.SubItems[2].Text = "No"; // Active
                }

                TopicAndLevelVector_t topicLevels = new TopicAndLevelVector_t();
                target.get_topic_levels(topicLevels);

                // Transfer the topic levels to the edit form
                foreach (TopicAndLevel topicAndLevel in topicLevels)
                {
                    // Topics are matched by exact, case-sensitive comparison with column 1. The
                    // first match wins.
                    bool found = false;
                    foreach (ListViewItem item in editForm.listSelectedTopics.Items)
                        if (item.SubItems[1].Text == topicAndLevel.topicName)
                        {
                            // The lower clamp has no effect on a byte. The upper one caps stored
                            // values above 100, for example 200 becomes 100.
                            byte level = (byte)Math.Min(Math.Max(topicAndLevel.topicLevel, (byte)0), (byte)100);
                            item.Text = level.ToString(); // Level
                            item.SubItems[2].Text = "Yes"; // Active
                            found = true;
                            break;
                        }
                    if (!found)
                    {
                        // A topic in the filter but not in the dialog's topic list is appended as
                        // a new active row. Its active subitem gets the name "Active" so that
                        // list_MouseClick can still toggle it.
                        ListViewItem item;
                        byte level = (byte)Math.Min(Math.Max(topicAndLevel.topicLevel, (byte)0), (byte)100);
                        item = editForm.listSelectedTopics.Items.Add(level.ToString()); // Level
                        item.SubItems.Add(topicAndLevel.topicName); // Topic Name
                        item.SubItems.Add("Yes").Name = "Active"; // Active
                    }
                }

                // Rebuilds the node caption from the rows just loaded.
                editForm.SetNodeText();
            }

            /// <summary>
            /// The topic-level node accepts any state, because BuildFilterCriteria already skips
            /// unparsable rows and clamps levels.
            /// </summary>
            public override bool validate(ref string strCustomMessage)
            {
                return true;
            }

            /// <summary>
            /// Orders list rows by topic name (column 1), ignoring case, so the list stays
            /// alphabetical whatever the levels are.
            /// </summary>
            private class MySorter : System.Collections.IComparer
            {
                int IComparer.Compare(Object x, Object y)
                {
                    string xString = (x as ListViewItem).SubItems[1].Text;
                    string yString = (y as ListViewItem).SubItems[1].Text;

                    // Compare without case sensitive.
                    return String.Compare(xString, yString, true);
                }
            }

            /// <summary>
            /// The edit panel for a topic-level node: a list with one row per topic, holding an
            /// editable level and a clickable active checkbox, plus a button that sets every level
            /// at once. Every change re-runs SetNodeText so the tree node shows the active topics.
            /// </summary>
            public class EditForm : IDisplayEditBase
            {
                public EditForm(IDisplayTreeNode treeNode) : base(treeNode)
                {
                    // Layout is suspended while the controls are created and positioned relative
                    // to each other, then resumed once they are all added.
                    SuspendLayout();

                    m_EditFormLabel.Text = "Topic Level Settings";

                    labelSelectedTopics = new Label();
                    labelSelectedTopics.Name = "labelSelectedTopics";
                    labelSelectedTopics.Left = m_EnableThisFilter.Left;
                    // The topic controls are stacked below the base form's enable and invert
                    // checkboxes.
                    labelSelectedTopics.Top = m_InvertThisFilter.Bottom + 6;
                    labelSelectedTopics.Width = 170;
                    labelSelectedTopics.Height = 17;
                    labelSelectedTopics.Visible = true;
                    labelSelectedTopics.Text = "&Topic Levels:";
                    labelSelectedTopics.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    labelSelectedTopics.TabIndex = 10;

                    buttonChangeAll = new Button();
                    buttonChangeAll.Name = "buttonChangeAll";
                    buttonChangeAll.Width = 140;
                    // The button sits 6 pixels above the label's top and 15 pixels to its right,
                    // roughly lining up with the label text.
                    buttonChangeAll.Top = labelSelectedTopics.Top - 6;
                    buttonChangeAll.Left = labelSelectedTopics.Right + 15;
                    buttonChangeAll.Height = 25;
                    buttonChangeAll.Visible = true;
                    buttonChangeAll.Text = "Change &All Topics to:";
                    buttonChangeAll.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    buttonChangeAll.TabStop = true;
                    buttonChangeAll.TabIndex = 11;
                    buttonChangeAll.Click += new EventHandler(buttonChangeAll_Click);

                    listSelectedTopics = new ListView();
                    listSelectedTopics.Name = "listSelectedTopics";
                    listSelectedTopics.View = View.Details;
                    listSelectedTopics.Left = labelSelectedTopics.Left;
                    listSelectedTopics.Top = labelSelectedTopics.Bottom + 3;
                    // The list fills the rest of the client area with a 6-pixel margin. Its
                    // four-way anchor keeps it stretching when the form is resized.
                    listSelectedTopics.Height = ClientSize.Height - 6 - listSelectedTopics.Top;
                    listSelectedTopics.Width = ClientSize.Width - listSelectedTopics.Left - 6;
                    listSelectedTopics.Visible = true;
                    listSelectedTopics.Sorting = SortOrder.Ascending;
                    listSelectedTopics.ListViewItemSorter = new MySorter();
                    listSelectedTopics.TabStop = true;
                    listSelectedTopics.TabIndex = 12;
                    listSelectedTopics.MultiSelect = true;
                    listSelectedTopics.HideSelection = false;
                    listSelectedTopics.FullRowSelect = true;
                    listSelectedTopics.HeaderStyle = ColumnHeaderStyle.Nonclickable;
                    listSelectedTopics.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    listSelectedTopics.Columns.Add("Level", 70);
                    listSelectedTopics.Columns.Add("Topic", 350);
                    listSelectedTopics.Columns.Add("Active", 43);
                    // Only the on-screen column order changes. The SubItems indices used
                    // throughout stay Level=0, Topic=1, Active=2.
                    listSelectedTopics.Columns[0].DisplayIndex = 1; // Move the digits to the right of the column
                    listSelectedTopics.Columns[2].DisplayIndex = 0; // Put the Active column before the Level column

                    // Label editing in a details view edits item.Text, which here is the Level
                    // column. list_AfterLabelEdit validates the new value.
                    listSelectedTopics.LabelEdit = true;
                    // With OwnerDraw on, the header, item and subitem draw handlers below are all
                    // needed, or parts of the list are not painted.
                    listSelectedTopics.OwnerDraw = true;
                    listSelectedTopics.DrawSubItem += new DrawListViewSubItemEventHandler(list_DrawSubItem);
                    listSelectedTopics.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(list_DrawListViewColumnHeader);
                    listSelectedTopics.DrawItem += new DrawListViewItemEventHandler(list_DrawItem);
                    listSelectedTopics.MouseClick += new MouseEventHandler(list_MouseClick);

                    this.Controls.Add(labelSelectedTopics);
                    this.Controls.Add(listSelectedTopics);
                    this.Controls.Add(buttonChangeAll);

                    ResumeLayout(false);
                    PerformLayout();

                    // The checkbox images come from FilterConfigDlg's resources, with cyan as the
                    // transparent colour. Add returns the image index, so checked is 0 and
                    // unchecked is 1. list_DrawSubItem relies on that by using positions 0 and 1
                    // directly.
                    System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FilterConfigDlg));
                    checkingImageList = new ImageList();
                    STATE_IMAGE_CHECKED = checkingImageList.Images.Add((Image)resources.GetObject("filter_checked.Image"), Color.Cyan);
                    STATE_IMAGE_UNCHECKED = checkingImageList.Images.Add((Image)resources.GetObject("filter_unchecked.Image"), Color.Cyan);
                    // SetNodeText runs once the form's window exists.
                    HandleCreated += new EventHandler(EditForm_HandleCreated);

                    // Every topic starts at level "0" and inactive. The active subitem is given
                    // the name "Active", which list_MouseClick uses to recognise clicks on that
                    // column.
                    foreach (string Name in (m_treeNode as TreeNodeTopicLevel).m_TraceTopics)
                    {
                        ListViewItem item;
                        item = listSelectedTopics.Items.Add("0"); // Level
                        item.SubItems.Add(Name);
                        item.SubItems.Add("No").Name = "Active"; // Active
                    }

                    listSelectedTopics.AfterLabelEdit += new LabelEditEventHandler(list_AfterLabelEdit);
                }

                public override void setFocusToDefaultControl()
                {
                    listSelectedTopics.Focus();
                }

                private void EditForm_HandleCreated(object sender, EventArgs e)
                {
                    SetNodeText();
                }

                /// <summary>
                /// Owner drawing is only wanted for the Active cells, so headers use the default
                /// drawing.
                /// </summary>
                private void list_DrawListViewColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
                {
                    // Actually draw the header
                    e.DrawDefault = true;
                }

                /// <summary>
                /// Draws the row background only when the item has some state, such as selected or
                /// focused, so selection highlighting still shows. The cells themselves are drawn
                /// by list_DrawSubItem.
                /// </summary>
                private void list_DrawItem(object sender, DrawListViewItemEventArgs e)
                {
                    if (e.State != 0)
                        e.DrawBackground();
                }

                /// <summary>
                /// A left click on an Active cell flips it between "Yes" and "No". Clicks elsewhere
                /// are ignored here, and level editing goes through label edit instead.
                /// </summary>
                private void list_MouseClick(object sender, MouseEventArgs e)
                {
                    if (e.Button == MouseButtons.Left)
                    {
                        ListViewHitTestInfo info = listSelectedTopics.HitTest(e.Location);
                        if (info.Item != null && info.SubItem != null && info.SubItem.Name == "Active") // The active subitem?
                        {
                            info.SubItem.Text = info.SubItem.Text == "No" ? "Yes" : "No";
                            // The caption update is posted with BeginInvoke, so it runs after this
                            // click event has finished.
                            BeginInvoke(new MethodInvoker(SetNodeText));
                        }
                    }
                }

                /// <summary>
                /// Every column except Active is drawn as plain text. The Active column is drawn as
                /// a checkbox image centred in the cell.
                /// </summary>
                private void list_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
                {
                    // Check to see if there here is room.  

                    if ((e.ColumnIndex != 2) || (e.Bounds.Width < 20))
                    {
                        // An Active cell narrower than 20 pixels also falls back to text, because
                        // there is no room for the image.
                        e.DrawDefault = true;
                        return;
                    }
                    else
                    {
                        e.DrawBackground();
                        int index = (e.SubItem.Text == "Yes") ? 0 : 1;
                        Rectangle rect = e.Bounds;
                        // Centres the image horizontally. For example, with bounds from 100 to 143
                        // and a 16-pixel-wide image, left is 121 - 8 = 113. The image is drawn 2
                        // pixels below the cell top.
                        int left = (e.Bounds.Left + e.Bounds.Right) / 2 - checkingImageList.ImageSize.Width / 2;
                        e.Graphics.DrawImage(checkingImageList.Images[index], new Point(left, e.Bounds.Top + 2));
                        return;
                    }
                }

                /// <summary>
                /// Accepts a new level only if it is a whole number from 0 to 100. Anything else
                /// cancels the edit and keeps the old text: "50" is accepted, while "101", "-1" and
                /// "abc" are rejected.
                /// </summary>
                private void list_AfterLabelEdit(object sender, LabelEditEventArgs e)
                {
                    try
                    {
                        // A null label means the user left the edit without changing anything, so
                        // there is nothing to check.
                        if (e.Label == null)
                            return;

                        int level = 0;
                        try
                        {
                            level = Convert.ToInt32(e.Label);
                            if (level < 0 || level > 100)
                                e.CancelEdit = true;
                        }
                        catch (Exception)
                        {
                            e.CancelEdit = true;
                        }

                        // During AfterLabelEdit the item still holds its old text, and the new
                        // label is applied after the event returns. So SetNodeText is posted with
                        // BeginInvoke to read the new level.
                        if (!e.CancelEdit)
                            BeginInvoke(new MethodInvoker(SetNodeText));
                    }
                    catch (Exception)
                    {
                    }
                }

                /// <summary>
                /// Builds a fresh popup menu on each click. Each entry carries its level in Tag:
                /// All=100, Verbose Notes=99, Notes=80, Status=60, Warning=40, Error=20, Critical
                /// Error=10, None=0. The digit after each &amp; gives the entry its keyboard
                /// mnemonic.
                /// </summary>
                private void buttonChangeAll_Click(object sender, EventArgs e)
                {
                    try
                    {
                        ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
                        ToolStripItem item;

                        item = contextMenuStrip.Items.Add("&7) All", null, new EventHandler(changeAllTo_Click)); ;
                        item.Tag = 100;
                        item = contextMenuStrip.Items.Add("&6) Verbose Notes", null, new EventHandler(changeAllTo_Click)); ;
                        item.Tag = 99;
                        item = contextMenuStrip.Items.Add("&5) Notes", null, new EventHandler(changeAllTo_Click)); ;
                        item.Tag = 80;
                        item = contextMenuStrip.Items.Add("&4) Status", null, new EventHandler(changeAllTo_Click)); ;
                        item.Tag = 60;
                        item = contextMenuStrip.Items.Add("&3) Warning", null, new EventHandler(changeAllTo_Click)); ;
                        item.Tag = 40;
                        item = contextMenuStrip.Items.Add("&2) Error", null, new EventHandler(changeAllTo_Click)); ;
                        item.Tag = 20;
                        item = contextMenuStrip.Items.Add("&1) Critical Error", null, new EventHandler(changeAllTo_Click)); ;
                        item.Tag = 10;
                        item = contextMenuStrip.Items.Add("&0) None", null, new EventHandler(changeAllTo_Click)); ;
                        item.Tag = 0;

                        Rectangle rect = new Rectangle(buttonChangeAll.Left, buttonChangeAll.Top, buttonChangeAll.Width, buttonChangeAll.Height);
                        // The menu opens just below the button's bottom-left corner, in the
                        // coordinates of the button's parent.
                        contextMenuStrip.Show(buttonChangeAll.Parent, new Point(rect.Left, rect.Bottom));
                    }
                    catch (Exception)
                    {
                    }
                }

                /// <summary>
                /// Copies the chosen entry's Tag level into the Level column of every row. Active
                /// flags are left as they were.
                /// </summary>
                private void changeAllTo_Click(object sender, EventArgs e)
                {
                    try
                    {
                        ToolStripItem menuItem = sender as ToolStripItem;
                        byte level = Convert.ToByte(menuItem.Tag);

                        foreach (ListViewItem item in listSelectedTopics.Items)
                            item.Text = level.ToString();
                    }
                    catch (Exception)
                    {
                    }
                }

                /// <summary>
                /// Rebuilds the tree node caption from the active rows. Two active rows, A at 40
                /// and B at 80, give "Topic Levels: A[40], B[80], " in list order, keeping the
                /// trailing separator. With no active rows the caption stays "Topic Level".
                /// </summary>
                internal void SetNodeText()
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Topic Level");

                    // Get the number of Level/Topic levels
                    int nLevelsCount = 0;
                    // The first pass only needs to tell zero, one or several apart, so it stops
                    // counting at two. A row whose level does not parse is not counted, matching
                    // the second pass.
                    foreach (ListViewItem item in listSelectedTopics.Items)
                    {
                        try
                        {
                            if (item.SubItems[2].Text == "Yes") // Active?
                            {
                                Convert.ToInt32(item.Text);
                                if (++nLevelsCount > 1)
                                    break;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    switch (nLevelsCount)
                    {
                        case 0:
                            break;
                        case 1:
                            sb.Append(": ");
                            break;
                        default:
                            sb.Append("s: ");
                            break;
                    }

                    // The second pass appends "name[level], " for each active row with a parsable
                    // level. Rows that throw are skipped.
                    foreach (ListViewItem item in listSelectedTopics.Items)
                    {
                        try
                        {
                            if (item.SubItems[2].Text == "Yes") // Active?
                            {
                                Convert.ToInt32(item.Text);
                                sb.Append(item.SubItems[1].Text);
                                sb.Append("[");
                                sb.Append(item.Text);
                                sb.Append("], ");
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    m_treeNode.Text = sb.ToString();
                }

                /// <summary>
                /// The rows of this list are the source and target of BuildFilterCriteria and
                /// LoadFilterCriteria, which is why it is internal.
                /// </summary>
                internal ListView listSelectedTopics;
                internal Label labelSelectedTopics;
                internal Button buttonChangeAll;
                /// <summary>
                /// Holds the checked and unchecked images used to paint the Active column.
                /// </summary>
                private ImageList checkingImageList;
                private int STATE_IMAGE_CHECKED = 1;
                private int STATE_IMAGE_UNCHECKED = -1;
            }
        }

        /// <summary>
        /// A node for filtering on function call levels. The semicolon-separated text editing is
        /// done by the base class. This class only relabels the base form and converts between item
        /// strings and LogFilterOnCallLevel.
        /// </summary>
        class TreeNodeCallLevel : TreeNodeSemicolonSeparatedListBase
        {
            public TreeNodeCallLevel() : base()
            {
                Text = "Call Level";

                // The relabelling is skipped if the base created some other form type.
                TreeNodeSemicolonSeparatedListBase.EditForm editForm = m_editForm as TreeNodeSemicolonSeparatedListBase.EditForm;
                if (editForm != null)
                {
                    editForm.labelItems.Text = "Semi-colon separated list of function call levels to match:";
                    editForm.m_EditFormLabel.Text = "Call Level Settings";
                }
            }

            /// <summary>
            /// Parses each item as a decimal UInt32. Nothing is caught here, so "-1"
            /// (OverflowException) or "abc" (FormatException) is thrown out of this method.
            /// </summary>
            public override ILogFilter GetFilterObjectOnTheseItems(System.Collections.Generic.List<string> Items)
            {
                UInt32Vector_t callLevels = new UInt32Vector_t();
                foreach (string item in Items)
                {
                    UInt32 callLevel = Convert.ToUInt32(item);
                    callLevels.Add(callLevel);
                }

                return new LogFilterOnCallLevel(callLevels);
            }

            /// <summary>
            /// Returns null when the filter is missing or is not a call-level filter. Otherwise it
            /// returns the levels as decimal strings, in the order the filter gives them.
            /// </summary>
            public override string[] LoadItemsFromThisFilterObject(ILogFilter filterCriteria)
            {
                if (filterCriteria == null)
                    return null;
                LogFilterOnCallLevel target = filterCriteria as LogFilterOnCallLevel;
                if (target == null)
                    return null;

                UInt32Vector_t callLevels = new UInt32Vector_t();
                target.get_call_levels(callLevels);

                string[] result = new string[callLevels.Count];
                for (int i = 0; i < callLevels.Count; ++i)
                    result[i] = callLevels[i].ToString();
                return result;
            }

            /// <summary>
            /// Does nothing when the filter is not a call-level filter.
            /// </summary>
            public override void set_enabled(ILogFilter filterCriteria, bool enabled)
            {
                if (filterCriteria == null)
                    return;
                LogFilterOnCallLevel target = filterCriteria as LogFilterOnCallLevel;
                if (target == null)
                    return;

                target.enabled = enabled;
            }

            /// <summary>
            /// Filters of any other type, and null, are reported as enabled.
            /// </summary>
            public override bool is_enabled(ILogFilter filterCriteria)
            {
                if (filterCriteria == null)
                    return true;
                LogFilterOnCallLevel target = filterCriteria as LogFilterOnCallLevel;
                if (target == null)
                    return true;
                return target.is_enabled();
            }
        }

        /// <summary>
        /// A node for filtering on 'this' pointer values, which are edited as hexadecimal strings
        /// in the shared semicolon-separated list form.
        /// </summary>
        class TreeNodeThisPointer : TreeNodeSemicolonSeparatedListBase
        {
            public TreeNodeThisPointer()
                : base()
            {
                Text = "this Pointer";

                TreeNodeSemicolonSeparatedListBase.EditForm editForm = m_editForm as TreeNodeSemicolonSeparatedListBase.EditForm;
                if (editForm != null)
                {
                    editForm.labelItems.Text = "Semi-colon separated list of 'this' pointers to match:";
                    editForm.m_EditFormLabel.Text = "'this' Pointer Settings";
                }
            }

            /// <summary>
            /// Parses each item as base 16, where Convert accepts an optional "0x" prefix. So
            /// "0x1A2B" and "1a2b" both become 6699. Unparsable or too large items throw out of
            /// this method.
            /// </summary>
            public override ILogFilter GetFilterObjectOnTheseItems(System.Collections.Generic.List<string> Items)
            {
                UInt64Vector_t thisPointers = new UInt64Vector_t();
                foreach (string item in Items)
                {
                    UInt64 thisPointer = Convert.ToUInt64(item, 16);
                    thisPointers.Add(thisPointer);
                }

                return new LogFilterOnThisPointer(thisPointers);
            }

            /// <summary>
            /// Formats each pointer as "0x" followed by lowercase hex with no padding, for example
            /// 6699 becomes "0x1a2b". GetFilterObjectOnTheseItems can parse that text back.
            /// </summary>
            public override string[] LoadItemsFromThisFilterObject(ILogFilter filterCriteria)
            {
                if (filterCriteria == null)
                    return null;
                LogFilterOnThisPointer target = filterCriteria as LogFilterOnThisPointer;
                if (target == null)
                    return null;

                UInt64Vector_t thisPointers = new UInt64Vector_t();
                target.get_this_pointers(thisPointers);

                string[] result = new string[thisPointers.Count];
                for (int i = 0; i < thisPointers.Count; ++i)
                    result[i] = string.Format("0x{0}", thisPointers[i].ToString("x"));
                return result;
            }

            /// <summary>
            /// Does nothing when the filter is not a this-pointer filter.
            /// </summary>
            public override void set_enabled(ILogFilter filterCriteria, bool enabled)
            {
                if (filterCriteria == null)
                    return;
                LogFilterOnThisPointer target = filterCriteria as LogFilterOnThisPointer;
                if (target == null)
                    return;

                target.enabled = enabled;
            }

            /// <summary>
            /// As with call levels, null and other filter types are reported as enabled.
            /// </summary>
            public override bool is_enabled(ILogFilter filterCriteria)
            {
                if (filterCriteria == null)
                    return true;
                LogFilterOnThisPointer target = filterCriteria as LogFilterOnThisPointer;
                if (target == null)
                    return true;
                return target.is_enabled();
            }
        }

        /// <summary>
        /// An AND operator node whose child tree nodes are its operands. It adds an editable label
        /// that is stored in the filter and shown in the node caption.
        /// </summary>
        class TreeNodeOpAND : IDisplayTreeNode
        {
            public TreeNodeOpAND()
            {
                Text = "AND";
                m_editForm = new EditForm(this);
            }

            /// <summary>
            /// Builds each child's filter recursively, in tree order. Children that are not
            /// IDisplayTreeNode, or that return null, are left out, so an AND with no usable
            /// children gets an empty operand list.
            /// </summary>
            public override ILogFilter BuildFilterCriteria()
            {
                ILogFilter result = null;
                if (m_editForm is EditForm)
                {
                    EditForm editForm = m_editForm as EditForm;

                    LogFilterOperatorAnd filter = new LogFilterOperatorAnd();
                    filter.enabled = editForm.m_EnableThisFilter.Checked;
                    System.Collections.Generic.IList<ILogFilter> subOperations = new System.Collections.Generic.List<ILogFilter>();
                    foreach (TreeNode node in Nodes)
                    {
                        IDisplayTreeNode displayNode = node as IDisplayTreeNode;
                        if (displayNode != null)
                        {
                            ILogFilter subFilter = displayNode.BuildFilterCriteria();
                            if (subFilter != null)
                                subOperations.Add(subFilter);
                        }
                    }
                    filter.sub_operations = subOperations;
                    filter.label = editForm.textNodeLabel.Text;
                    result = filter;

                    if (result != null && editForm.m_InvertThisFilter.Checked)
                    {
                        // Create the operator
                        result = FilterConfigDlg.invert_filter(result);
                    }
                }
                return result;
            }

            /// <summary>
            /// Loads only this node's enabled state, icons and label. Child nodes are not created
            /// here and sub_operations is not read.
            /// </summary>
            public override void LoadFilterCriteria(ILogFilter filterCriteria)
            {
                EditForm editForm = m_editForm as EditForm;
                if (editForm == null)
                    return;
                LogFilterOperatorAnd andFilter = filterCriteria as LogFilterOperatorAnd;
                if (andFilter == null)
                    return;

                editForm.m_EnableThisFilter.Checked = andFilter.is_enabled();
                if (!editForm.m_EnableThisFilter.Checked)
                    this.NodeFont = GetStrikeoutFont();
                StateImageIndex = editForm.m_EnableThisFilter.Checked ? FilterConfigDlg.STATE_IMAGE_CHECKED : FilterConfigDlg.STATE_IMAGE_UNCHECKED;
                ImageIndex = editForm.m_InvertThisFilter.Checked ? FilterConfigDlg.IMAGE_EXCLUDE_FILTER : FilterConfigDlg.IMAGE_INCLUDE_FILTER;
                SelectedImageIndex = ImageIndex;
                // Setting the text fires textNodeLabel_TextChanged, which also updates the node
                // caption.
                editForm.textNodeLabel.Text = andFilter.label;
            }

            public string get_label()
            {
                return (m_editForm as EditForm).textNodeLabel.Text;
            }

            /// <summary>
            /// Writing the label also rewrites the node caption through the TextChanged handler.
            /// </summary>
            public void set_label(string text)
            {
                (m_editForm as EditForm).textNodeLabel.Text = text;
            }

            /// <summary>
            /// An AND node places no conditions of its own, so it always validates.
            /// </summary>
            public override bool validate(ref string strCustomMessage)
            {
                return true;
            }

            /// <summary>
            /// Adds a "Label:" text box below the base form's checkboxes. Each change to it
            /// rewrites the AND node's caption.
            /// </summary>
            public class EditForm : IDisplayEditBase
            {
                public EditForm(IDisplayTreeNode treeNode) : base(treeNode)
                {
                    m_EditFormLabel.Text = "AND Operation";

                    labelNodeLabel = new Label();
                    labelNodeLabel.Name = "labelNodeLabel";
                    labelNodeLabel.Left = m_EnableThisFilter.Left;
                    labelNodeLabel.Top = m_InvertThisFilter.Bottom + 10;
                    labelNodeLabel.Width = 40;
                    labelNodeLabel.Height = 17;
                    labelNodeLabel.Visible = true;
                    labelNodeLabel.Text = "Label:";

                    textNodeLabel = new TextBox();
                    textNodeLabel.Name = "textNodeLabel";
                    textNodeLabel.Top = labelNodeLabel.Top - 2;
                    textNodeLabel.Left = labelNodeLabel.Right + 6;
                    // The width leaves a right margin equal to the label's left margin, and the
                    // right anchor keeps that margin when the form is resized.
                    textNodeLabel.Width = ClientSize.Width - textNodeLabel.Left - labelNodeLabel.Left;
                    textNodeLabel.Visible = true;
                    textNodeLabel.Text = string.Empty;
                    textNodeLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                    textNodeLabel.TabStop = true;
                    textNodeLabel.TabIndex = 10;
                    textNodeLabel.TextChanged += new EventHandler(textNodeLabel_TextChanged);

                    Controls.Add(labelNodeLabel);
                    Controls.Add(textNodeLabel);
                }

                public override void setFocusToDefaultControl()
                {
                    textNodeLabel.Focus();
                }

                /// <summary>
                /// An empty label gives the caption "AND", and the label "errors" gives "AND:
                /// errors".
                /// </summary>
                private void textNodeLabel_TextChanged(object sender, EventArgs e)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("AND");
                    if (textNodeLabel.Text != string.Empty)
                    {
                        sb.Append(": ");
                        sb.Append(textNodeLabel.Text);
                    }

                    m_treeNode.Text = sb.ToString();
                }
                internal TextBox textNodeLabel;
                internal Label labelNodeLabel;
            }
        }

        /// <summary>
        /// An OR operator node built the same way as TreeNodeOpAND. It differs only in the filter
        /// type it creates and reads back, and in the caption prefix.
        /// </summary>
        class TreeNodeOpOR : IDisplayTreeNode
        {
            public TreeNodeOpOR()
            {
                Text = "OR";
                m_editForm = new EditForm(this);
            }

            /// <summary>
            /// Child filters are gathered recursively in tree order. Non-display children and null
            /// results are dropped before the list is handed to the OR filter.
            /// </summary>
            public override ILogFilter BuildFilterCriteria()
            {
                ILogFilter result = null;
                if (m_editForm is EditForm)
                {
                    EditForm editForm = m_editForm as EditForm;

                    LogFilterOperatorOr filter = new LogFilterOperatorOr();
                    filter.enabled = editForm.m_EnableThisFilter.Checked;
                    System.Collections.Generic.IList<ILogFilter> subOperations = new System.Collections.Generic.List<ILogFilter>();
                    foreach (TreeNode node in Nodes)
                    {
                        IDisplayTreeNode displayNode = node as IDisplayTreeNode;
                        if (displayNode != null)
                        {
                            ILogFilter subFilter = displayNode.BuildFilterCriteria();
                            if (subFilter != null)
                                subOperations.Add(subFilter);
                        }
                    }
                    filter.sub_operations = subOperations;
                    filter.label = editForm.textNodeLabel.Text;
                    result = filter;

                    if (result != null && editForm.m_InvertThisFilter.Checked)
                    {
                        // Create the operator
                        result = FilterConfigDlg.invert_filter(result);
                    }
                }
                return result;
            }

            /// <summary>
            /// Copies the enabled state, icons and label from an OR filter. Any other filter type,
            /// or a mismatched edit form, leaves the node unchanged.
            /// </summary>
            public override void LoadFilterCriteria(ILogFilter filterCriteria)
            {
                EditForm editForm = m_editForm as EditForm;
                if (editForm == null)
                    return;
                LogFilterOperatorOr orFilter = filterCriteria as LogFilterOperatorOr;
                if (orFilter == null)
                    return;

                editForm.m_EnableThisFilter.Checked = orFilter.is_enabled();
                if (!editForm.m_EnableThisFilter.Checked)
                    this.NodeFont = GetStrikeoutFont();
                StateImageIndex = editForm.m_EnableThisFilter.Checked ? FilterConfigDlg.STATE_IMAGE_CHECKED : FilterConfigDlg.STATE_IMAGE_UNCHECKED;
                ImageIndex = editForm.m_InvertThisFilter.Checked ? FilterConfigDlg.IMAGE_EXCLUDE_FILTER : FilterConfigDlg.IMAGE_INCLUDE_FILTER;
                SelectedImageIndex = ImageIndex;
                // Assigning the label fires TextChanged, which refreshes the "OR: ..." caption.
                editForm.textNodeLabel.Text = orFilter.label;
            }

            public string get_label()
            {
                return (m_editForm as EditForm).textNodeLabel.Text;
            }

            /// <summary>
            /// Through the TextChanged handler, this also rewrites the node caption.
            /// </summary>
            public void set_label(string text)
            {
                (m_editForm as EditForm).textNodeLabel.Text = text;
            }

            /// <summary>
            /// Always valid, as with the AND node.
            /// </summary>
            public override bool validate(ref string strCustomMessage)
            {
                return true;
            }

            /// <summary>
            /// The same label layout as the AND edit form, with "OR" as the caption prefix.
            /// </summary>
            public class EditForm : IDisplayEditBase
            {
                public EditForm(IDisplayTreeNode treeNode) : base(treeNode)
                {
                    m_EditFormLabel.Text = "OR Operation";

                    labelNodeLabel = new Label();
                    labelNodeLabel.Name = "labelNodeLabel";
                    labelNodeLabel.Left = m_EnableThisFilter.Left;
                    labelNodeLabel.Top = m_InvertThisFilter.Bottom + 10;
                    labelNodeLabel.Width = 40;
                    labelNodeLabel.Height = 17;
                    labelNodeLabel.Visible = true;
                    labelNodeLabel.Text = "Label:";

                    textNodeLabel = new TextBox();
                    textNodeLabel.Name = "textNodeLabel";
                    textNodeLabel.Top = labelNodeLabel.Top - 2;
                    textNodeLabel.Left = labelNodeLabel.Right + 6;
                    textNodeLabel.Width = ClientSize.Width - textNodeLabel.Left - labelNodeLabel.Left;
                    textNodeLabel.Visible = true;
                    textNodeLabel.Text = string.Empty;
                    textNodeLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                    textNodeLabel.TabStop = true;
                    textNodeLabel.TabIndex = 10;
                    textNodeLabel.TextChanged += new EventHandler(textNodeLabel_TextChanged);

                    Controls.Add(labelNodeLabel);
                    Controls.Add(textNodeLabel);
                }

                public override void setFocusToDefaultControl()
                {
                    textNodeLabel.Focus();
                }

                /// <summary>
                /// An empty label gives "OR", and the label "net" gives "OR: net".
                /// </summary>
                private void textNodeLabel_TextChanged(object sender, EventArgs e)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("OR");
                    if (textNodeLabel.Text != string.Empty)
                    {
                        sb.Append(": ");
                        sb.Append(textNodeLabel.Text);
                    }

                    m_treeNode.Text = sb.ToString();
                }
                internal TextBox textNodeLabel;
                internal Label labelNodeLabel;
            }
        }
        
        /// <summary>
        /// Records which tree nodes are expanded, as two separate lists of ExpandedInfo trees.
        /// </summary>
        public class StateInfo
        {
            public List<ExpandedInfo> m_adHocExpandedState = new List<ExpandedInfo>();
            public List<ExpandedInfo> m_namedExpandedState = new List<ExpandedInfo>();

            /// <summary>
            /// One node's entry: its tag, whether it is expanded, and the entries of its children,
            /// nested to any depth.
            /// </summary>
            public class ExpandedInfo
            {
                public ExpandedInfo() { }
                public string tag;
                public bool expanded;
                public List<ExpandedInfo> children = new List<ExpandedInfo>();
            }
        }

        /// <summary>
        /// Pairs a visible string with a hidden one. List and combo box controls display ToString
        /// by default, so Item is shown while Data travels with the entry.
        /// </summary>
        private class ItemWithData
        {
            public ItemWithData() { }
            public ItemWithData(string item, string data)
            {
                Item = item;
                Data = data;
            }

            public override string ToString()
            {
                return Item;
            }
            /// <summary>
            /// Both fields start as empty strings rather than null, so a default-constructed
            /// instance displays an empty string.
            /// </summary>
            public string Item = string.Empty;
            public string Data = string.Empty;
        }
    }
}
