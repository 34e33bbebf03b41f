/*
 * Converts between the dialog's two filter trees and ILogFilter objects, and lays out the dialog.
 * build_filter_spec asks each top-level node of the named and ad-hoc trees to build its criteria
 * and wraps the results in AND/OR containers. CreateNodeObjectRootLevel and CreateNodeObject go
 * the other way: they map each filter type to a display node, recurse into AND/OR containers, and
 * turn NOT into the wrapped node's invert flag. PerformNodeValidate walks a tree depth-first and
 * throws on the first invalid node. The conversions read shared dialog state such as
 * m_combineNamedFiltersWithAND, m_TraceTopics, m_ContextAttributes and the time-zone fields.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace PELMEDEX.LogViewer
{
    public partial class FilterConfigDlg : System.Windows.Forms.Form
    {
        /// <summary>
        /// Base for every node in the filter trees. Each node owns an edit form and converts both
        /// ways between that form's controls and one ILogFilter.
        /// </summary>
        private abstract class IDisplayTreeNode : TreeNode
        {
            /// <summary>
            /// Edit form whose controls hold this node's settings. CreateNodeObject checks it for
            /// null before setting the invert flag on it.
            /// </summary>
            public IDisplayEditBase m_editForm;
            /// <summary>
            /// Called by build_filter_spec on each top-level node, which adds the result to the
            /// container list without checking for null.
            /// </summary>
            public abstract ILogFilter BuildFilterCriteria();

            /// <summary>
            /// CreateNodeObject calls this on a new node before adding the node to a tree
            /// collection.
            /// </summary>
            public abstract void LoadFilterCriteria(ILogFilter filterCriteria);

            /// <summary>
            /// Used to verify that this node configuration is valid.
            /// </summary>
            /// <param name="strCustomMessage">An optional customized message describing the verdict.</param>
            public abstract bool validate( ref string strCustomMessage );
        }

        private partial class TreeNodeStringMatch : FilterConfigDlg.IDisplayTreeNode
        {
            //
            // Constructor.
            //
            public TreeNodeStringMatch()
            {
                // Caption the node shows in the tree.
                this.Text = "String Match";

                // The edit form gets a reference back to this node; BuildFilterCriteria later
                // reads the form's checkboxes and search list.
                m_editForm = new TreeNodeStringMatch.EditForm(this);
            }

            //
            // Builds a filter criteria object for this filter configuration branch node.
            //
            public override ILogFilter BuildFilterCriteria()
            {
                // Stays null when m_editForm is not a TreeNodeStringMatch.EditForm.
                ILogFilter rtn = null;

                TreeNodeStringMatch.EditForm thisEditForm = m_editForm as TreeNodeStringMatch.EditForm;
                if ( thisEditForm != null )
                {
                    // Starts at zero and each checked box ORs in one bit; with both boxes checked
                    // the result is USE_FUNCTION_NAME | IGNORE_INVALID_SEQUENCES.
                    LogFilterOnString.EMatchFormatFlag formatFlags = 0;

                    if (thisEditForm.checkUseFunctionName.Checked)
                    {
                        formatFlags |= LogFilterOnString.EMatchFormatFlag.USE_FUNCTION_NAME;
                    }

                    if (thisEditForm.checkIgnoreInvalidSeq.Checked)
                    {
                        formatFlags |= LogFilterOnString.EMatchFormatFlag.IGNORE_INVALID_SEQUENCES;
                    }

                    LogFilterOnString filter = new LogFilterOnString();
                    // Copies the enable checkbox into the filter, so a disabled filter is still
                    // built and returned.
                    filter.enabled = thisEditForm.m_EnableThisFilter.Checked;

                    StringFilterSpecVector_t strings = new StringFilterSpecVector_t();
                    // Each row of the search list becomes one StringFilterSpec, in list order;
                    // rows whose text is null or empty are skipped.
                    foreach (ListViewItem m in thisEditForm.listSearchStrings1.Items)
                    {
                        if ((m.Text != null) &&
                            (!m.Text.Equals("")))
                        {
                            // Built from zero per row. A row with Regex "Yes" and Case "No" gets
                            // UseRegexp | CaseInsensitive; a row with "No" and "Yes" gets zero.
                            LogFilterOnString.EMatchModeFlag mode = 0;
                            // Columns are read by fixed index: 1 is the Regex column, 2 is the Case
                            // column; every list item must carry at least three subitems or this
                            // throws.
                            if (m.SubItems[1].Text.Equals("Yes"))
                            {
                                mode |= LogFilterOnString.EMatchModeFlag.eMatchModeFlag_UseRegexp;
                            }
                            // "No" in the third column turns on case-insensitive matching, so this
                            // column is read with the opposite sense to the regex column above
                            // it.
                            if (m.SubItems[2].Text.Equals("No"))
                            {
                                mode |= LogFilterOnString.EMatchModeFlag.eMatchModeFlag_CaseInsensitive;
                            }
                            // The row's own checkbox state is passed as the third argument.
                            StringFilterSpec entry = new StringFilterSpec(m.Text, mode, m.Checked);
                            strings.Add(entry);
                        }
                    }
                    filter.strings = strings;
                    filter.format_flags = formatFlags;
                    rtn = filter;

                    // Inversion is applied only after strings and flags are set, so the filter
                    // that invert_filter receives is complete.
                    if (thisEditForm.m_InvertThisFilter.Checked)
                        rtn = invert_filter(rtn);
                }

            	return rtn;
            }
        }

        /// <summary>
        /// Static, so these are shared by every instance of the dialog.
        /// </summary>
        private static System.Drawing.Font s_strikeoutFont = null;
        private static System.Drawing.Image s_filterExcludeImage = null;
        private static System.Drawing.Image s_filterIncludeImage = null;

        /// <summary>
        /// Hold -1 until assigned a real image index.
        /// </summary>
        public static int IMAGE_INCLUDE_FILTER = -1;
        public static int IMAGE_EXCLUDE_FILTER = -1;

        internal static int STATE_IMAGE_CHECKED = -1;
        internal static int STATE_IMAGE_UNCHECKED = -1;

        /// <summary>
        /// Custom clipboard format name and the value that marks root-level data.
        /// </summary>
        private static string CLIPBOARD_FORMAT_VIEWER_HINT = "LorbeTia_Hint";
        private static string CLIPBOARD_FORMAT_VIEWER_HINT_ROOT_LEVEL = "ROOT_LEVEL";

        /// <summary>
        /// Both outputs are set to null first. The named tree is combined with AND or OR according
        /// to m_combineNamedFiltersWithAND, and the ad-hoc tree always with AND. An empty tree
        /// still yields an empty container rather than null, because sub_operations is simply left
        /// unset.
        /// </summary>
        private void build_filter_spec(out ILogFilter namedFilterObject, out ILogFilter adhocFilterObject)
        {
            namedFilterObject = null;
            adhocFilterObject = null;

            //
            // Parse and build the filter specification.
            //
            ILogFilterContainer filterGroup;
            // The choice made here decides which cast below gives a non-null namedFilterObject.
            if (m_combineNamedFiltersWithAND)
            {
                filterGroup = new LogFilterOperatorAnd();
            }
            else
            {
                filterGroup = new LogFilterOperatorOr();
            }

            if (filterTreeNamed.Nodes.Count > 0)
            {
                List<ILogFilter> sub_operations = new List<ILogFilter>();
                // Only top-level nodes are visited here. Every one must derive from
                // IDisplayTreeNode, because a failed cast gives null and the call on it throws
                // NullReferenceException.
                foreach (TreeNode node in filterTreeNamed.Nodes)
                {
                    sub_operations.Add((node as IDisplayTreeNode).BuildFilterCriteria());
                }

                filterGroup.sub_operations = sub_operations;
            }

            /* Named Filter criteria combined. */
            if (!m_combineNamedFiltersWithAND)
            {
                // The cast matches the type created above, so namedFilterObject is never null at
                // this point.
                namedFilterObject = filterGroup as LogFilterOperatorOr;
            }
            else
            {
                namedFilterObject = filterGroup as LogFilterOperatorAnd;
            }

            // The variable is reused for the ad-hoc tree, which is combined with AND whatever the
            // named-filter setting.
            filterGroup = new LogFilterOperatorAnd();

            if (filterTreeAdHoc.Nodes.Count > 0)
            {
                List<ILogFilter> sub_operations = new List<ILogFilter>();
                foreach (TreeNode node in filterTreeAdHoc.Nodes)
                {
                    sub_operations.Add((node as IDisplayTreeNode).BuildFilterCriteria());
                }

                filterGroup.sub_operations = sub_operations;
            }

            /* Ad-Hoc Filter criteria combined. */
            adhocFilterObject = filterGroup as LogFilterOperatorAnd;
        }

        /// <summary>
        /// Reverses build_filter_spec for one tree. Null or non-container input adds nothing;
        /// otherwise each child of the outer container becomes a top-level node, and the container
        /// itself gets no node.
        /// </summary>
        private void CreateNodeObjectRootLevel(ILogFilter filterCriteria, System.Windows.Forms.TreeNodeCollection Nodes)
        {
            if (filterCriteria == null)
                return;

            if (!(filterCriteria is ILogFilterContainer))
                return;

            // get_sub_operations fills the list that the caller supplies.
            IList<ILogFilter> subops = new List<ILogFilter>();
            (filterCriteria as ILogFilterContainer).get_sub_operations(subops);

            foreach (ILogFilter f in subops)
            {
                CreateNodeObject(f, Nodes);
            }
        }

        /// <summary>
        /// Chooses the node type from the filter's runtime type; a filter matching none of the
        /// branches adds no node. Each leaf branch creates the node, loads the criteria into it,
        /// then appends it to Nodes.
        /// </summary>
        private void CreateNodeObject(ILogFilter filterCriteria, System.Windows.Forms.TreeNodeCollection Nodes)
        {
            if ((filterCriteria == null) || (Nodes == null))
                return;

            if (filterCriteria is LogFilterOnString)
            {
                IDisplayTreeNode thisNode = new TreeNodeStringMatch();
                thisNode.LoadFilterCriteria(filterCriteria);
                Nodes.Add(thisNode);
            }
            else if (filterCriteria is LogFilterOnUserMsgType)
            {
                IDisplayTreeNode thisNode = new TreeNodeUserMessageType();
                thisNode.LoadFilterCriteria(filterCriteria);
                Nodes.Add(thisNode);
            }
            else if (filterCriteria is LogFilterOnInException)
            {
                IDisplayTreeNode thisNode = new TreeNodeInException();
                thisNode.LoadFilterCriteria(filterCriteria);
                Nodes.Add(thisNode);
            }
            else if (filterCriteria is LogFilterOnBookmarks)
            {
                IDisplayTreeNode thisNode = new TreeNodeBookmarks();
                thisNode.LoadFilterCriteria(filterCriteria);
                Nodes.Add(thisNode);
            }
            else if (filterCriteria is LogFilterOnFunctionName)
            {
                IDisplayTreeNode thisNode = new TreeNodeFunctionName();
                thisNode.LoadFilterCriteria(filterCriteria);
                Nodes.Add(thisNode);
            }
            else if (filterCriteria is LogFilterOnTopicName)
            {
                // Topic nodes need the trace-topic table as well as the criteria.
                IDisplayTreeNode thisNode = new TreeNodeTopicName( m_TraceTopics );
                thisNode.LoadFilterCriteria(filterCriteria);
                Nodes.Add(thisNode);
            }
            else if (filterCriteria is LogFilterOnTopicLevel)
            {
                IDisplayTreeNode thisNode = new TreeNodeTopicLevel( m_TraceTopics );
                thisNode.LoadFilterCriteria(filterCriteria);
                Nodes.Add(thisNode);
            }
            else if (filterCriteria is LogFilterOnCallLevel)
            {
                IDisplayTreeNode thisNode = new TreeNodeCallLevel();
                thisNode.LoadFilterCriteria(filterCriteria);
                Nodes.Add(thisNode);
            }
            else if (filterCriteria is LogFilterOnTraceLevel)
            {
                IDisplayTreeNode thisNode = new TreeNodeTraceLevel();
                thisNode.LoadFilterCriteria(filterCriteria);
                Nodes.Add(thisNode);
            }
            else if (filterCriteria is LogFilterOnTrustLevel)
            {
                IDisplayTreeNode thisNode = new TreeNodeTrustLevel();
                thisNode.LoadFilterCriteria(filterCriteria);
                Nodes.Add(thisNode);
            }
            else if (filterCriteria is LogFilterOnThisPointer)
            {
                IDisplayTreeNode thisNode = new TreeNodeThisPointer();
                thisNode.LoadFilterCriteria(filterCriteria);
                Nodes.Add(thisNode);
            }
            else if (filterCriteria is LogFilterOnThreadId)
            {
                IDisplayTreeNode thisNode = new TreeNodeThreadID();
                thisNode.LoadFilterCriteria(filterCriteria);
                Nodes.Add(thisNode);
            }
            else if (filterCriteria is LogFilterOnTimeRange)
            {
                // The timestamp node is given the dialog's time-zone option, both zone offsets and
                // the begin and end timestamps.
                IDisplayTreeNode thisNode = new TreeNodeTimestampRange(
                                            m_timeZoneOption,
                                            m_iCreatorZoneOffset,
                                            m_iLocalZoneOffset,
                                            m_timestampBeginUTC,
                                            m_timestampEndUTC);
                thisNode.LoadFilterCriteria(filterCriteria);
                Nodes.Add(thisNode);
            }
            else if (( filterCriteria is LogFilterOnStringContextAttribute ) ||
                     ( filterCriteria is LogFilterOnValueContextAttribute ))
            {
                // String-valued and value-based context-attribute filters share one node type.
                IDisplayTreeNode thisNode = new TreeNodeContextAttribute(m_ContextAttributes);
                thisNode.LoadFilterCriteria(filterCriteria);
                Nodes.Add(thisNode);
            }
            else if (filterCriteria is LogFilterOnFileAndLine)
            {
                IDisplayTreeNode thisNode = new TreeNodeFilenameAndLine();
                thisNode.LoadFilterCriteria(filterCriteria);
                Nodes.Add(thisNode);
            }
            else if( filterCriteria is LogFilterOperatorAnd )
            {
                // The AND node is added first, then each sub-operation is built recursively into
                // the node's own Nodes, which keeps the nesting of the filter tree.
                IDisplayTreeNode thisNode = new TreeNodeOpAND();
                thisNode.LoadFilterCriteria(filterCriteria);
                Nodes.Add(thisNode);

                LogFilterOperatorAnd r = filterCriteria as LogFilterOperatorAnd;

                IList<ILogFilter> subops = new List<ILogFilter>();
                r.get_sub_operations(subops);

                foreach (ILogFilter f in subops)
                {
                    CreateNodeObject(f, (thisNode as IDisplayTreeNode).Nodes);
                }
            }
            else if( filterCriteria is LogFilterOperatorOr )
            {
                IDisplayTreeNode thisNode = new TreeNodeOpOR();
                thisNode.LoadFilterCriteria(filterCriteria);
                Nodes.Add(thisNode);

                LogFilterOperatorOr r = filterCriteria as LogFilterOperatorOr;

                IList<ILogFilter> subops = new List<ILogFilter>();
                r.get_sub_operations(subops);

                foreach (ILogFilter f in subops)
                {
                    CreateNodeObject(f, (thisNode as IDisplayTreeNode).Nodes);
                }
            }
            else if( filterCriteria is LogFilterOperatorNot )
            {
                // NOT gets no node of its own. The wrapped filter is built into the same
                // collection, and the node just appended is marked as inverted. For example,
                // NOT(string match) at root level gives one String Match node with Invert checked,
                // and BuildFilterCriteria later passes that node's filter through invert_filter.
                LogFilterOperatorNot r = filterCriteria as LogFilterOperatorNot;

                ILogFilter f = r.sub_operation;
                if (f != null)
                {
                    CreateNodeObject(f, Nodes);

                    //
                    // Check to see if necessary to activate inversion flag.  This is
                    // somewhat of a hack - the container object handles the inversion
                    // via nodes, however the UI sometimes needs to add an inversion
                    // node to the tree just to have the UI display with a node.
                    //
                    if (Nodes.Count > 0)
                    {
                        // Takes the last node in the collection, since the recursive call above
                        // appends there.
                        IDisplayTreeNode thisNode = Nodes[Nodes.Count - 1] as IDisplayTreeNode;
                        if ((thisNode != null) && (thisNode.m_editForm != null))
                        {
                            thisNode.m_editForm.m_InvertThisFilter.Checked = true;
                            // Setting Checked does not raise Click, so the click handler is called
                            // directly to make the edit form react as if the user had clicked.
                            thisNode.m_editForm.m_InvertThisFilter_Click(this, new EventArgs());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pre-order walk: a node is checked before its children. The first failure selects the
        /// failing node and throws, so nothing after it is checked; an empty message is replaced by
        /// a generic one.
        /// </summary>
        private void PerformNodeValidate(System.Windows.Forms.TreeNodeCollection nodes)
        {
            if (nodes == null)
            {
                return;
            }

            foreach (TreeNode node in nodes)
            {
                IDisplayTreeNode thisNode = node as IDisplayTreeNode;
                if (thisNode != null)
                {
                    string strMessage = string.Empty;
                    if (!thisNode.validate(ref strMessage) )
                    {
                        if ((strMessage == null) || (strMessage == string.Empty) )
                        {
                            strMessage = "The filter configuration is invalid.";
                        }
                        // Selecting the node before throwing shows the user which filter is at
                        // fault.
                        thisNode.TreeView.SelectedNode = thisNode;
                        throw new Exception(strMessage);
                    }
                }
                // Recurses into the children of every node, including nodes that are not
                // IDisplayTreeNode.
                PerformNodeValidate(node.Nodes);
            }
        }

        /// <summary>
        /// True when node is parent itself or anywhere in its subtree, found by depth-first search.
        /// For a root R with child A that has child B, is_decendant(B, R) checks R, then A, then B,
        /// and returns true.
        /// </summary>
        private bool is_decendant(TreeNode node, TreeNode parent)
        {
            if (node == parent)
                return true;

            foreach (TreeNode child in parent.Nodes)
            {
                if (is_decendant(node, child))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Disposes the designer components only on an explicit dispose, then lets the base form
        /// release its handle.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the menu strip, the two stacked filter trees with caption bars, and the OK,
        /// Cancel and Apply buttons. The Close menu item reuses cancel_Click. Apply has
        /// DialogResult.None, so clicking it leaves the dialog open. Several positions and sizes
        /// are computed from other controls' current Width, Height or Right, so reordering these
        /// assignments changes the layout.
        /// </summary>
        private void InitializeComponent()
        {
			this.resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterConfigDlg));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainerTree = new System.Windows.Forms.SplitContainer();
            this.treePanel1LabelPanel = new System.Windows.Forms.Panel();
            this.treePanel1MinButton = new System.Windows.Forms.Button();
            this.treePanel1MaxButton = new System.Windows.Forms.Button();
            this.treePanel1Label = new System.Windows.Forms.Label();
            this.treePanel1LinkLabel = new System.Windows.Forms.LinkLabel();
            this.filterTreeNamed = new System.Windows.Forms.TreeView();
            this.treePanel2MinButton = new System.Windows.Forms.Button();
            this.treePanel2MaxButton = new System.Windows.Forms.Button();
            this.treePanel2Label = new System.Windows.Forms.Label();
            this.filterTreeAdHoc = new System.Windows.Forms.TreeView();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonApply = new System.Windows.Forms.Button();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.fileExitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileSaveFiltersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileImportFiltersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileExportFiltersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.filePreExitSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.filterMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.filterCreateNamed = new System.Windows.Forms.ToolStripMenuItem();
            this.filterCreateAdhoc = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainerTree.Panel1.SuspendLayout();
            this.splitContainerTree.Panel2.SuspendLayout();
            this.splitContainerTree.SuspendLayout();

            this.SuspendLayout();
            //
            // menuStrip
            //
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.fileMenu,   
            this.filterMenu});
			this.menuStrip.Location = new System.Drawing.Point(0, 0);
			this.menuStrip.Name = "menuStrip";
			this.menuStrip.Size = new System.Drawing.Size(968, 24);
			this.menuStrip.TabIndex = 0;
			this.menuStrip.Text = "MenuStrip";
            //
            // fileMenu
            //
            this.fileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileSaveFiltersToolStripMenuItem,
            this.fileImportFiltersToolStripMenuItem,
            this.fileExportFiltersToolStripMenuItem,
            this.filePreExitSeparator,          
            this.fileExitToolStripMenuItem});
            this.fileMenu.ImageTransparentColor = System.Drawing.SystemColors.ActiveBorder;
            this.fileMenu.Name = "fileMenu";
            this.fileMenu.Size = new System.Drawing.Size(35,20);
            this.fileMenu.Text = "&File";
            //
            // fileSaveFiltersToolStripMenuItem
            //
            this.fileSaveFiltersToolStripMenuItem.Name = "fileSaveFiltersToolStripMenuItem";
            this.fileSaveFiltersToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
            this.fileSaveFiltersToolStripMenuItem.Text = "&Save Filters...";
            this.fileSaveFiltersToolStripMenuItem.Image = ((System.Drawing.Image)(this.resources.GetObject("buttonSaveFilters.Image")));
            //
            // fileImportFiltersToolStripMenuItem
            //
            this.fileImportFiltersToolStripMenuItem.Name = "fileImportFiltersToolStripMenuItem";
            this.fileImportFiltersToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
            this.fileImportFiltersToolStripMenuItem.Text = "&Import Filters...";
            this.fileImportFiltersToolStripMenuItem.Image = ((System.Drawing.Image)(this.resources.GetObject("buttonImportFilters.Image")));
            //
            // fileExportFiltersToolStripMenuItem
            //
            this.fileExportFiltersToolStripMenuItem.Name = "fileExportFiltersToolStripMenuItem";
            this.fileExportFiltersToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
            this.fileExportFiltersToolStripMenuItem.Text = "&Export Filters...";
            //
            // fileExitToolStripMenuItem
            //
            this.fileExitToolStripMenuItem.Name = "fileExitToolStripMenuItem";
            this.fileExitToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
            this.fileExitToolStripMenuItem.Text = "&Close";
            this.fileExitToolStripMenuItem.Click += new System.EventHandler(this.cancel_Click);
            //
            // filterMenu
            //
            this.filterMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.filterCreateNamed,
            this.filterCreateAdhoc});
            this.filterMenu.ImageTransparentColor = System.Drawing.SystemColors.ActiveBorder;
            this.filterMenu.Name = "filterMenu";
            this.filterMenu.Size = new System.Drawing.Size(35,20);
            this.filterMenu.Text = "F&ilter";
            //
            // filterCreateNamed
            //
            this.filterCreateNamed.Name = "filterCreateNamed";
            this.filterCreateNamed.Size = new System.Drawing.Size(151, 22);
            this.filterCreateNamed.Text = "Create &Named Filter";
            //
            // filterCreateAdhoc
            //
            this.filterCreateAdhoc.Name = "filterCreateAdhoc";
            this.filterCreateAdhoc.Size = new System.Drawing.Size(151, 22);
            this.filterCreateAdhoc.Text = "Create &Ad-hoc Filter";
            
            //
            // splitContainer1
            //
			this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(12, 25);
            this.splitContainer1.Name = "splitContainer1";
            //
            // splitContainer1.Panel1
            //
            this.splitContainer1.Panel1.Controls.Add(this.splitContainerTree);

            this.splitContainer1.Size = new System.Drawing.Size(685, 274);
            this.splitContainer1.SplitterDistance = 228;
            this.splitContainer1.TabIndex = 0;
            //
            // splitContainerTree
            //
            this.splitContainerTree.Name = "splitContainerTree";
            this.splitContainerTree.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainerTree.Location = new System.Drawing.Point(0, 0);
            this.splitContainerTree.Size = new System.Drawing.Size(splitContainer1.Panel1.Width, splitContainer1.Panel1.Height-splitContainerTree.Top - 2);
            this.splitContainerTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            //
            //  filterTreeNamed
            //
            this.filterTreeNamed.Location = new System.Drawing.Point(3, 31);
            this.filterTreeNamed.Name = "filterTreeNamed";
            this.filterTreeNamed.Size = new System.Drawing.Size(222, 253);
            this.filterTreeNamed.TabIndex = 0;
            this.filterTreeNamed.HideSelection = false;
            //
            // filterTreeAdHoc
            //
            this.filterTreeAdHoc.Location = new System.Drawing.Point(3, 31);
            this.filterTreeAdHoc.Name = "filterTreeAdHoc";
            this.filterTreeAdHoc.Size = new System.Drawing.Size(222, 253);
            this.filterTreeAdHoc.TabIndex = 0;
            this.filterTreeAdHoc.HideSelection = false;
            //
            // treePanel1MinButton
            //
            this.treePanel1MinButton.Name = "panel1MinButton";
            this.treePanel1MinButton.Image = ((System.Drawing.Image)(this.resources.GetObject("buttonToolwindowMin.Image")));
            this.treePanel1MinButton.Size = new System.Drawing.Size(14, 14);
            this.treePanel1MinButton.TabStop = false;
            this.treePanel1MinButton.BackColor = System.Drawing.SystemColors.Control;
            //
            // treePanel1MaxButton
            //
            this.treePanel1MaxButton.Name = "panel1MaxButton";
            this.treePanel1MaxButton.Image = ((System.Drawing.Image)(this.resources.GetObject("buttonToolwindowMax.Image")));
            this.treePanel1MaxButton.Size = new System.Drawing.Size(14, 14);
            this.treePanel1MaxButton.TabStop = false;
            this.treePanel1MaxButton.BackColor = System.Drawing.SystemColors.Control;
            //
            // treePanel1Label
            //
            this.treePanel1Label.Name = "panel1Label";
            this.treePanel1Label.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.treePanel1Label.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.treePanel1Label.Text = "Saved Filters";
            this.treePanel1Label.AutoSize = true;
            this.treePanel1Label.Location = new System.Drawing.Point(0, 0);
            this.treePanel1Label.BorderStyle = System.Windows.Forms.BorderStyle.None;
            //
            // treePanel1LinkLabel
            //
            this.treePanel1LinkLabel.Name = "panel1LinkLabel";
            this.treePanel1LinkLabel.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.treePanel1LinkLabel.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.treePanel1LinkLabel.Text = " [Combine w/ AND]";
            this.treePanel1LinkLabel.AutoSize = true;
            this.treePanel1LinkLabel.Location = new System.Drawing.Point(this.treePanel1Label.Right, 0);
            this.treePanel1LinkLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            //
            // treePanel1LabelPanel
            //
            this.treePanel1LabelPanel.Name = "panel1LabelPanel";
            this.treePanel1LabelPanel.Size = new System.Drawing.Size(14, this.treePanel1MaxButton.Height+3);
            this.treePanel1LabelPanel.TabStop = false;
            this.treePanel1LabelPanel.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.treePanel1LabelPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.treePanel1LabelPanel.Dock = System.Windows.Forms.DockStyle.Top;
            //
            // Docking for treePanel1MaxButton and treePanel1MinButton
            //
            this.treePanel1MaxButton.Location = new System.Drawing.Point(treePanel1LabelPanel.Width - treePanel1MaxButton.Width, 0);
            this.treePanel1MinButton.Location = new System.Drawing.Point(treePanel1MaxButton.Left - treePanel1MinButton.Width, 0);
            this.treePanel1MinButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.treePanel1MaxButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;

            //
            // Docking for splitContainerTree.Panel1
            //
            this.splitContainerTree.Panel1MinSize = this.treePanel1LabelPanel.Height + 1;
            this.filterTreeNamed.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerTree.Panel1.Controls.Add(this.filterTreeNamed);
            this.treePanel1LabelPanel.Controls.Add(this.treePanel1MinButton);
            this.treePanel1LabelPanel.Controls.Add(this.treePanel1MaxButton);
            this.treePanel1LabelPanel.Controls.Add(this.treePanel1Label);
            this.treePanel1LabelPanel.Controls.Add(this.treePanel1LinkLabel);
            this.treePanel1LabelPanel.Width = 300;
            this.treePanel1LinkLabel.Left = this.treePanel1Label.Right + 2;
            this.treePanel1LinkLabel.Width = this.treePanel1LabelPanel.Width - this.treePanel1LinkLabel.Left - 2;
            this.treePanel1LinkLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.splitContainerTree.Panel1.Controls.Add(this.treePanel1LabelPanel);
            
            //
            // treePanel2MinButton
            //
            this.treePanel2MinButton.Name = "panel2MinButton";
            this.treePanel2MinButton.Image = ((System.Drawing.Image)(this.resources.GetObject("buttonToolwindowMin.Image")));
            this.treePanel2MinButton.Size = new System.Drawing.Size(14, 14);
            this.treePanel2MinButton.TabStop = false;
            this.treePanel2MinButton.BackColor = System.Drawing.SystemColors.Control;
            //
            // treePanel2MaxButton
            //
            this.treePanel2MaxButton.Name = "panel2MaxButton";
            this.treePanel2MaxButton.Image = 
                ((System.Drawing.Image)(this.resources.GetObject("buttonToolwindowMax.Image")));
            this.treePanel2MaxButton.Size = new System.Drawing.Size(14, 14);
            this.treePanel2MaxButton.TabStop = false;
            this.treePanel2MaxButton.BackColor = System.Drawing.SystemColors.Control;
            //
            // treePanel2Label
            //
            this.treePanel2Label.Name = "panel2Label";
            this.treePanel2Label.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.treePanel2Label.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.treePanel2Label.Text = "Ad-Hoc Filters";
            this.treePanel2Label.AutoSize = false;
            this.treePanel2Label.Location = new System.Drawing.Point(0, 0);
            this.treePanel2Label.Size = new System.Drawing.Size(treePanel2MaxButton.Left - 1, this.treePanel2MaxButton.Height+3);
            this.treePanel2Label.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.treePanel2Label.Dock = System.Windows.Forms.DockStyle.Top;
            //
            // Docking for treePanel2MaxButton and treePanel2MinButton
            //
            this.treePanel2MaxButton.Location = new System.Drawing.Point(treePanel2Label.Width - treePanel2MaxButton.Width, 0);
            this.treePanel2MinButton.Location = new System.Drawing.Point(treePanel2MaxButton.Left - treePanel2MinButton.Width, 0);
            this.treePanel2MinButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.treePanel2MaxButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;

            //
            // Docking for splitContainerTree.Panel2
            //
            this.splitContainerTree.Panel2MinSize = this.treePanel2Label.Height + 1;
            this.filterTreeAdHoc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerTree.Panel2.Controls.Add(this.filterTreeAdHoc);
            this.treePanel2Label.Controls.Add(this.treePanel2MinButton);
            this.treePanel2Label.Controls.Add(this.treePanel2MaxButton);
            this.splitContainerTree.Panel2.Controls.Add(this.treePanel2Label);
            
            //
            // buttonOK
            //
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(403, 305);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(94, 29);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "&OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            //
            // buttonCancel
            //
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(503, 305);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(94, 29);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            //
            // buttonApply
            //
            this.buttonApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonApply.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonApply.Location = new System.Drawing.Point(603, 305);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(94, 29);
            this.buttonApply.TabIndex = 3;
            this.buttonApply.Text = "&Apply";
            this.buttonApply.UseVisualStyleBackColor = true;
            //
            // FilterConfigDlg
            //
            this.AcceptButton = this.buttonOK;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(709, 340);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.menuStrip);
            this.Icon = ((System.Drawing.Icon)(this.resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip;
            this.Name = "FilterConfigDlg";
            this.Text = "Filter Configuration";
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.splitContainerTree.Panel1.ResumeLayout(false);
            this.splitContainerTree.Panel2.ResumeLayout(false);
            this.splitContainerTree.ResumeLayout(false);

            this.ResumeLayout(false);
        }

    }
}
