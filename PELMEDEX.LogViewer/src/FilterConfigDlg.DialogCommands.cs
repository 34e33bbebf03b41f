using System;
using System.Drawing;
using System.Windows.Forms;
using System.Media;

namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// Summary description for FilterConfigDlg.
    /// </summary>
    public partial class FilterConfigDlg : Form
    {
        #region Filter Copy/Paste

        /// <summary>
        /// Paste the current filter into the window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pasteFilterFromClipboard_Click(object sender, EventArgs e)
        {
            try
            {
                // Which TreeView are we adding this node to?
                TreeView treeCtrl = (sender as ToolStripMenuItem).Tag as TreeView;

                // The clipboard must contain text.
                if (!Clipboard.ContainsData(DataFormats.Text)) return;

                // Get the string at least.
                string strXMLFilter = Clipboard.GetData(DataFormats.Text) as string;

                // Try to make a filter object out of it.
                ILogFilter Filter = ILogFilter.create_from_xml(strXMLFilter);
                // create_from_xml returning null is the normal rejection for text that is not a
                // filter. Exceptions are handled by the outer catch.
                if (Filter == null)
                {
                    MessageBox.Show(this, "The data on the clipboard does not appear to be a valid filter object.", "PELMEDEX Log Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Get the selected node.
                TreeNode selectedNode = treeCtrl.SelectedNode;

                // A root-level hint on the clipboard overrides the current selection, so the
                // pasted filter goes to the tree root even while a node is selected.
                if (selectedNode != null && clipboard_has_root_level_hint())
                {
                    // Unfortunately, even though we've just (slightly) verified the clipboard
                    // to contain a valid filter object, we cannot detect if the user wants to
                    // paste the object as root-level, or as a sub-node of the selected node.
                    //
                    // So, we're going to utilize a hackish way of determining the users intent
                    // by setting a hint into the clipboard that can only be set by this
                    // process (embedded as XML comment), and use it to determine what the
                    // user intended -- if they intended root-level insertion, we will force
                    // that now, instead of sub-node insertion.
                    selectedNode = null;
                }

                // Pasting under a selection needs an AND/OR target: either the selected node
                // itself or its parent. A leaf at root level with no operator parent gets an
                // error.
                if (selectedNode != null)
                {
                    // Make sure the processor is somewhere that we can actually insert a filter
                    // node...otherwise, we need to issue an error (as there wouldn't be any
                    // place to insert it!).
                    if (IsOperatorType(selectedNode))
                    {
                        // If the node is an operator, insert the new filter as a sub-node of the
                        // selected node.
                        CreateNodeObject(Filter, selectedNode.Nodes);

                        // Expand parent.
                        selectedNode.Expand();

                        // Make sure the pasted node is selected!
                        treeCtrl.SelectedNode = selectedNode.Nodes[(selectedNode.Nodes.Count - 1)];

                        // Invoke special onSelectRightPaneHandler.
                        if (m_SelectRightPane != null)
                            BeginInvoke(m_SelectRightPane, new object[] { this });
                    }
                    else if (selectedNode.Parent != null && IsOperatorType(selectedNode.Parent))
                    {
                        // If the node is inside an operator, insert the new filter as a sub-node
                        // of the selected node's parent.
                        CreateNodeObject(Filter, selectedNode.Parent.Nodes);

                        // Expand parent.
                        selectedNode.Parent.Expand();

                        // Make sure the pasted node is selected!
                        treeCtrl.SelectedNode = selectedNode.Parent.Nodes[(selectedNode.Parent.Nodes.Count - 1)];

                        // Invoke special onSelectRightPaneHandler.
                        if (m_SelectRightPane != null)
                            BeginInvoke(m_SelectRightPane, new object[] { this });
                    }
                    else
                    {
                        // Invalid insertion location!
                        MessageBox.Show(
                            this,
                            "You must select an appropriate location to paste the new filter, such as an 'AND' or 'OR' node.",
                            "PELMEDEX Log Viewer",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }

                    // Ok now?
                    return;
                }

                // If we get down here, there is no selected node.  This means the insertion location is at the
                // root level (or at least, we're treating it as the root level).  We need to insert the pasted
                // filter as the root-level filter.  In the event that the pasted filter does not have a
                // 'ExpressionOperationContainerBase' at the root, we need to wrap it with a 'logAnd' operator.
                TreeNodeCollection parentCollection = treeCtrl.Nodes;
                // At root level a leaf filter cannot stand alone. Anything that is not a container
                // is wrapped in a new AND node, unless it is a NOT around a container.
                if (!(Filter is ILogFilterContainer))
                {
                    bool wrapWithAnd = true;

                    // Insert an AND operator as the root filter.
                    if ((Filter is LogFilterOperatorNot))
                    {
                        // 'Not' operators don't count as a adequate container, it has to have something
                        // within it for us to consider the filter container suitable to insert at the root
                        // level as-is.
                        ILogFilter subOperation = (Filter as LogFilterOperatorNot).sub_operation;
                        // A NOT with no inner operation cannot be placed at root, so the paste is
                        // dropped without a message.
                        if (subOperation == null)
                        {
                            return;
                        }

                        // A NOT wrapping a container is inserted as-is. A NOT wrapping a leaf
                        // still gets the AND wrapper.
                        if (subOperation is ILogFilterContainer)
                            wrapWithAnd = false;
                    }

                    if (wrapWithAnd)
                    {
                        // Create 'AND' operator, assign labe and create tree node/collection...
                        LogFilterOperatorAnd newOperator = new LogFilterOperatorAnd();
                        // The wrapper's label is set on the filter object before
                        // LoadFilterCriteria, so the new tree node picks up this label.
                        newOperator.label = "(Pasted Filter)";
                        TreeNodeOpAND newNode = new TreeNodeOpAND();
                        newNode.LoadFilterCriteria(newOperator);

                        // Add the new tree node/collection (special case for root node because we can't have
                        // a root node on this treeview).
                        treeCtrl.Nodes.Add(newNode);
                        // From here on, the pasted filter goes inside the wrapper rather than
                        // directly into the tree's root collection.
                        parentCollection = newNode.Nodes;
                    }
                }

                // Create node object...
                CreateNodeObject(Filter, parentCollection);

                // Make sure the pasted node is selected!
                treeCtrl.SelectedNode = parentCollection[parentCollection.Count - 1];

                // Invoke special onSelectRightPaneHandler.
                if (m_SelectRightPane != null)
                    BeginInvoke(m_SelectRightPane, new object[] { this });

                // Selection and the right-pane focus are queued through BeginInvoke, so they run
                // after this handler returns.
                return;
            }
            catch (Exception ex)
            {
                // Parse failures and unexpected clipboard contents come here and are reported with
                // the same message as a null parse result.
                LogWindow.ShowStandardException(ex, "The data on the clipboard does not appear to be a valid filter object.");
            }
        }

        private bool clipboard_has_root_level_hint()
        {
            // Clipboard access can throw, for example when another process holds it open. Any
            // failure here is treated as no hint.
            try
            {
                // First check if the format exists.
                if (Clipboard.ContainsData(CLIPBOARD_FORMAT_VIEWER_HINT))
                {
                    // Got it, stop here!
                    string strHint = Clipboard.GetData(CLIPBOARD_FORMAT_VIEWER_HINT) as string;
                    if (!string.IsNullOrEmpty(strHint))
                    {
                        // The hint counts if the root-level marker appears anywhere in the text. A
                        // missing or empty hint, or any clipboard failure, means no hint, so
                        // normal insertion under the selection applies.
                        return strHint.IndexOf(CLIPBOARD_FORMAT_VIEWER_HINT_ROOT_LEVEL) > -1;
                    }
                }
            }
            catch (Exception) { }

            // Nope!
            return false;
        }

        #endregion

        #region Events

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Might as well store out all the configuration since we made it this far, and the user
                // clicked 'cancel'.
                try
                {
                    // State is captured even on Cancel, so layout and tree contents survive the
                    // next open. Failures here must not block hiding the dialog.
                    if (m_owner != null)
                        m_owner.capture_filter_config_state_info( build_current_state_info() );
                }
                catch (Exception) { }

                //Cancel.. so close without setting changes...
                DialogResult = DialogResult.None;
                // The dialog is hidden rather than closed, so the same instance and its trees are
                // reused the next time it is shown.
                this.Hide();
            }
            catch (Exception) { }
        }

        private void buttonApply_Click(object sender, EventArgs e)
        {
            try
            {
                // Validate nodes.
                PerformNodeValidate(filterTreeNamed.Nodes);
                // Both trees are validated before anything is captured or applied. A validation
                // exception skips both steps and goes to the message box.
                PerformNodeValidate(filterTreeAdHoc.Nodes);

                // Might as well store out all the configuration since we made it this far, and the user
                // clicked 'ok'.
                try
                {
                    if (m_owner != null)
                        m_owner.capture_filter_config_state_info(build_current_state_info());
                }
                catch (Exception) { }

                // Without an apply handler or an owner the filters are only captured, never
                // applied.
                if (m_filterApplyHandler != null && m_owner != null)
                {
                    ILogFilter NamedFilters, AdhocFilters;
                    build_filter_spec(out NamedFilters, out AdhocFilters);

                    // The apply handler runs on the owner's thread through BeginInvoke, so
                    // filtering starts after this click handler returns.
                    m_owner.BeginInvoke(m_filterApplyHandler, new object[] { NamedFilters, AdhocFilters });
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Filter Configuration", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Validate nodes.
                PerformNodeValidate(filterTreeNamed.Nodes);
                // Same validate, capture and apply sequence as Apply, followed by hiding the
                // dialog.
                PerformNodeValidate(filterTreeAdHoc.Nodes);

                // Might as well store out all the configuration since we made it this far, and the user
                // clicked 'ok'.
                try
                {
                    if (m_owner != null)
                        m_owner.capture_filter_config_state_info(build_current_state_info());
                }
                catch (Exception) { }

                if (m_filterApplyHandler != null && m_owner != null)
                {
                    ILogFilter NamedFilters, AdhocFilters;
                    build_filter_spec(out NamedFilters, out AdhocFilters);

                    m_owner.BeginInvoke(m_filterApplyHandler, new object[] { NamedFilters, AdhocFilters });
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Filter Configuration", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // And close...
            try
            {
                // OK hides the dialog even when validation or apply failed, after the error has
                // been shown.
                DialogResult = DialogResult.None;
                this.Hide();
            }
            catch (Exception) { }
        }

        private void disable_root_operations(ILogFilter rootFilter)
        {
            // Only container roots have children to disable. A null or leaf root is left
            // unchanged.
            if (rootFilter == null || !(rootFilter is ILogFilterContainer))
                return;

            System.Collections.Generic.List<ILogFilter> sub_operators = new System.Collections.Generic.List<ILogFilter>();
            (rootFilter as ILogFilterContainer).get_sub_operations(sub_operators);

            // Only the direct children of the root are disabled, not deeper levels. A NOT counts
            // only when it wraps a container, and then both the NOT and its inner container are
            // disabled.
            foreach (ILogFilter subfilter in sub_operators)
            {
                if (subfilter is ILogFilterContainer)
                {
                    (subfilter as ILogFilterContainer).enabled = false;
                }
                else if (subfilter is LogFilterOperatorNot)
                {
                    ILogFilter subsub = (subfilter as LogFilterOperatorNot).sub_operation;
                    if (subsub is ILogFilterContainer)
                    {
                        (subsub as ILogFilterContainer).enabled = false;
                        (subfilter as LogFilterOperatorNot as ILogFilter).enabled = false;
                    }
                }
            }
        }

        public ConfigurationFilterConfig localConfig
        {
            get
            {
                return m_localConfig;
            }
            set
            {
                // The property stores the result of clone(), not the passed object. Layout changes
                // recorded at closing go to that stored instance.
                m_localConfig = value != null ? value.clone() : null;
            }
        }

        static internal Font GetStrikeoutFont()
        {
            return s_strikeoutFont;
        }

        private void FilterConfigDlg_HandleCreated(object sender, EventArgs e)
        {
            try
            {
                // Make sure we have a client to reckon with...
                if (m_localConfig != null)
                {
                    // Size and location...
                    if (m_localConfig.LastLeft != (-1) && m_localConfig.LastTop != (-1))
                    {
                        this.Left = m_localConfig.LastLeft;
                        this.Top = m_localConfig.LastTop;
                    }
                    if (m_localConfig.LastWidth != (-1) && m_localConfig.LastHeight != (-1))
                    {
                        this.Width = m_localConfig.LastWidth;
                        this.Height = m_localConfig.LastHeight;
                    }
                    if (m_localConfig.LastSplitterPos != (-1))
                    {
                        // SplitterDistance can throw when the stored value does not fit the
                        // current size. The catch then skips any remaining restores.
                        splitContainer1.SplitterDistance = m_localConfig.LastSplitterPos;
                    }
                }
            }
            catch (Exception) { }
        }

        private void FilterConfigDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Need this member to save position...
                if (m_localConfig != null)
                {
                    // Bounds and splitter are recorded on every close, including the hide-on-close
                    // path below.
                    m_localConfig.LastLeft = this.Left;
                    m_localConfig.LastTop = this.Top;
                    m_localConfig.LastWidth = this.Width;
                    m_localConfig.LastHeight = this.Height;

                    m_localConfig.LastSplitterPos = splitContainer1.SplitterDistance;
                }

                // Keep the form alive when the user closes it, just hide it...
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    // A user close is cancelled and turned into a hide, so the form survives.
                    // Other close reasons, such as application shutdown, let it close.
                    e.Cancel = true;
                    this.Hide();
                }
            }
            catch (Exception) { }
        }

        private void filterTree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            // The right pane always shows only the edit form of the selected node. It is cleared
            // even when the new node has no edit form.
            splitContainer1.Panel2.Controls.Clear();
            if (e.Node != null)
            {
                IDisplayTreeNode idtn = (e.Node as IDisplayTreeNode);
                if (idtn != null)
                {
                    splitContainer1.Panel2.Controls.Add(idtn.m_editForm);
                    // Focus moves to the pane so keyboard input goes to the edit form just shown.
                    splitContainer1.Panel2.Focus();
                }
            }
        }

        private void filterTree_GotFocus(object sender, System.EventArgs e)
        {
            // Make sure we got the right object type...
            if (!(sender is TreeView)) return;
            TreeNode tn = (sender as TreeView).SelectedNode;
            // Regaining focus re-shows the selected node's editor. This matters when the two trees
            // share the same right pane.
            if (tn == null) return;

            // Clear panel...
            splitContainer1.Panel2.Controls.Clear();

            // Always show current node...
            IDisplayTreeNode idtn = (tn as IDisplayTreeNode);
            if (idtn != null)
            {
                splitContainer1.Panel2.Controls.Add(idtn.m_editForm);
            }
        }

        private void filterTree_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            try
            {
                // Verify...
                if (e.Node == null || (!(e.Node is IDisplayTreeNode)))
                    return;

                // Sync up checkbox data with tree item - do NOT call the form supplied events, as they
                // will be called by the main tree control in the other clicks.
                IDisplayTreeNode idtn = (e.Node as IDisplayTreeNode);
                // The checked state lives in the state image index, not in TreeNode.Checked.
                bool isChecked = (idtn.StateImageIndex == STATE_IMAGE_CHECKED);

                // Save for detecting changes...
                if (idtn.m_editForm.m_EnableThisFilter.Checked == isChecked)
                    return;

                // Apply and issue events...when the checkbox state changes on the
                // EditBase handler, it will check this for us.
                idtn.m_editForm.m_EnableThisFilter.Checked = isChecked;
                // The click handler is called directly, because setting Checked in code does not
                // raise Click.
                idtn.m_editForm.m_EnableThisFilter_Click(idtn.m_editForm.m_EnableThisFilter, new EventArgs());
            }
            catch (Exception) { }

        }

        private void filterTree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Mouse clicked, but hasn't kicked off node selection event yet...we need it to since
            // it changes state, so call to make sure it's kicked off if it's not on the right node...
            TreeView ctrl = sender as TreeView;
            if (e != null && e.Button == MouseButtons.Left)
            {
                TreeViewHitTestInfo hitTestInfo = ctrl.HitTest(e.Location);


                // Clicks on the state image are toggled by hand, and AfterCheck is called directly
                // so the edit form stays in sync.
                if (hitTestInfo.Location == TreeViewHitTestLocations.StateImage && hitTestInfo.Node != null)
                {
                    // Toggle state image...
                    hitTestInfo.Node.StateImageIndex =
                        (hitTestInfo.Node.StateImageIndex == STATE_IMAGE_CHECKED) ?
                        STATE_IMAGE_UNCHECKED :
                        STATE_IMAGE_CHECKED;

                    filterTree_AfterCheck(ctrl, new TreeViewEventArgs(hitTestInfo.Node, TreeViewAction.ByMouse));
                }
            }

            // Force node selection on right mouse-click, allows context menus...
            if (e != null && e.Node != ctrl.SelectedNode && e.Button == MouseButtons.Right)
            {
                ctrl.SelectedNode = e.Node;
            }
        }

        // Sets the focus to the default control...
        private void OnSelectRightPane(object sender)
        {
            if (splitContainer1.Panel2.Controls.Count > 0)
            {
                // Only the first control in the pane is used. The pane holds at most one edit form
                // at a time.
                IDisplayEditBase idtn = (splitContainer1.Panel2.Controls[0] as IDisplayEditBase);
                if (idtn != null)
                {
                    idtn.setFocusToDefaultControl();
                }
            }
        }

        // Calls the post-creation hook of the new pane, if it has one...
        private void OnPaneJustCreated(object sender)
        {
            if (splitContainer1.Panel2.Controls.Count > 0)
            {
                Object test = splitContainer1.Panel2.Controls[0];
                if (test != null)
                {
                    Type t = test.GetType();
                    // Panes are looked up for a public instance method post_user_create. Panes
                    // without one are skipped. The method is invoked with no arguments.
                    System.Reflection.MethodInfo mi =
                        t.GetMethod(
                        "post_user_create",
                        System.Reflection.BindingFlags.Instance |
                        System.Reflection.BindingFlags.Public |
                        System.Reflection.BindingFlags.InvokeMethod);

                    if (mi != null)
                    {
                        mi.Invoke(test, null);
                    }
                }
            }
        }

        private void buttonSaveFilters_Click(object sender, EventArgs e)
        {
            try
            {
                // Saving writes through the owner, so without an owner there is nowhere to save
                // to.
                if (null == m_owner)
                    throw new Exception("Internal error, parent window is not the right type");

                ILogFilter NamedFilters, AdhocFilters;
                build_filter_spec(out NamedFilters, out AdhocFilters);
                // Named filters are written with their root-level children disabled, matching how
                // load_filter_spec disables them on load.
                disable_root_operations(NamedFilters);
                m_owner.write_saved_filters(NamedFilters);

                MessageBox.Show(this, "Your filters have been successfully saved.", "PELMEDEX Log Viewer", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                LogWindow.ShowStandardException(ex, "An error occurred while saving your filters.");
            }
        }

        private void buttonExportFilters_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.AddExtension = true;
                saveFileDialog.CheckPathExists = true;
                saveFileDialog.DefaultExt = ".xml";
                saveFileDialog.Filter = "PELMEDEX Filter Files (*.xml)|*.xml|All Files (*.*)|*.*";
                saveFileDialog.SupportMultiDottedExtensions = true;
                saveFileDialog.Title = "Export Named Filters";

                DialogResult dlgResult = saveFileDialog.ShowDialog(this);
                if (dlgResult != DialogResult.OK)
                    return;

                string strFilename = saveFileDialog.FileName;

                ILogFilter NamedFilters, AdhocFilters;
                build_filter_spec(out NamedFilters, out AdhocFilters);
                disable_root_operations(NamedFilters);
                // Export uses the same disabled form as Save, but writes to the chosen file.
                m_owner.write_saved_filters(NamedFilters, strFilename);

                MessageBox.Show(this, "Your filters have been successfully exported.", "PELMEDEX Log Viewer", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                LogWindow.ShowStandardException(ex, "An error was caught while exporting filters.");
            }
        }

        private void buttonImportFilters_Click(object sender, EventArgs e)
        {
            // get a bead on the number of nodes...
            int iInitialNodeCount = filterTreeNamed.Nodes.Count;

            // Import the filters from file to the parent window...
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "PELMEDEX Filter Files (*.xml)|*.xml|All Files (*.*)|*.*";
                openFileDialog.Multiselect = true;
                DialogResult dlgResult = openFileDialog.ShowDialog(this);
                if (dlgResult == DialogResult.OK)
                {
                    ILogFilter loadedFilter;
                    foreach(string fileName in openFileDialog.FileNames)
                    {
                        // Get the filter...
                        loadedFilter = LogWindow.import_saved_filters(fileName);

                        // Populate it...
                        CreateNodeObjectRootLevel(loadedFilter, filterTreeNamed.Nodes);
                    }

                    // Determine if any of the NEW nodes have the same names as any of the
                    // OLD ones...
                    bool bFound = false;

                    for (int i = iInitialNodeCount; i < filterTreeNamed.Nodes.Count; i++)
                    {
                        string strNew = null;

                        if ( filterTreeNamed.Nodes[i] is TreeNodeOpAND )
                        {
                            strNew = (filterTreeNamed.Nodes[i] as TreeNodeOpAND).get_label();
                        }
                        else if ( filterTreeNamed.Nodes[i] is TreeNodeOpOR )
                        {
                            strNew = (filterTreeNamed.Nodes[i] as TreeNodeOpOR).get_label();
                        }

                        // Only AND/OR root nodes with a non-empty label take part in name
                        // matching. Other nodes are never treated as duplicates.
                        if ( string.IsNullOrEmpty( strNew ) ) continue;
                        
                        for (int j = 0; j < iInitialNodeCount; j++)
                        {
                            string strOld = null;

                            if (filterTreeNamed.Nodes[j] is TreeNodeOpAND)
                            {
                                strOld = (filterTreeNamed.Nodes[j] as TreeNodeOpAND).get_label();
                            }
                            else if (filterTreeNamed.Nodes[j] is TreeNodeOpOR)
                            {
                                strOld = (filterTreeNamed.Nodes[j] as TreeNodeOpOR).get_label();
                            }

                            if ( string.IsNullOrEmpty( strOld ) ) continue;

                            // See if we found a match...
                            if ( strNew == strOld )
                            {
                                bFound = true;
                                break;
                            }
                        }

                        // Does the new filter exist...
                        if ( bFound ) break;
                    }

                    // Give back control if we didn't find the dupe...
                    if ( !bFound ) return;

                    DialogResult dlgResult2 = MessageBox.Show(
                        this,
                        "Some imported filter(s) have the same name as existing filter(s).  Would you like the imported filter(s) to replace the existing one(s)?",
                        "Filter Import",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question);

                    // Declining the prompt keeps both the old and the imported nodes with the same
                    // name.
                    if (dlgResult2 == DialogResult.Yes)
                    {
                        for (int i = iInitialNodeCount; i < filterTreeNamed.Nodes.Count; i++)
                        {
                            string strNew = null;

                            if ( filterTreeNamed.Nodes[i] is TreeNodeOpAND )
                            {
                                strNew = (filterTreeNamed.Nodes[i] as TreeNodeOpAND).get_label();
                            }
                            else if ( filterTreeNamed.Nodes[i] is TreeNodeOpOR )
                            {
                                strNew = (filterTreeNamed.Nodes[i] as TreeNodeOpOR).get_label();
                            }

                            if ( string.IsNullOrEmpty( strNew ) ) continue;
                        
                            for (int j = 0; j < iInitialNodeCount; j++)
                            {
                                string strOld = null;

                                if (filterTreeNamed.Nodes[j] is TreeNodeOpAND)
                                {
                                    strOld = (filterTreeNamed.Nodes[j] as TreeNodeOpAND).get_label();
                                }
                                else if (filterTreeNamed.Nodes[j] is TreeNodeOpOR)
                                {
                                    strOld = (filterTreeNamed.Nodes[j] as TreeNodeOpOR).get_label();
                                }

                                if ( string.IsNullOrEmpty( strOld ) ) continue;

                                // See if we found a match...
                                if ( strNew == strOld )
                                {
                                    // Replace the old node...
                                    filterTreeNamed.Nodes.RemoveAt(j);

                                    // Sync the things up...
                                    i--; iInitialNodeCount--;

                                    // Next!
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogWindow.ShowStandardException(ex, "An error was caught while importing filters.");
            }
        }

        private void addFilter_StringMatch(object sender, EventArgs e)
        {
            add_filter_common(sender, new TreeNodeStringMatch());
        }
        private void addFilter_ThreadID(object sender, EventArgs e)
        {
            add_filter_common(sender, new TreeNodeThreadID());
        }
        private void addFilter_TimestampRange(object sender, EventArgs e)
        {
            // Timestamp filters start from the dialog's current time-zone settings and time range.
            add_filter_common(sender, new TreeNodeTimestampRange(
                 m_timeZoneOption,
                 m_iCreatorZoneOffset,
                 m_iLocalZoneOffset,
                 m_timestampBeginUTC,
                 m_timestampEndUTC));
        }
        private void addFilter_ContextAttribute(object sender, EventArgs e)
        {
            add_filter_common(sender, new TreeNodeContextAttribute(m_ContextAttributes));
        }
        private void addFilter_FilenameAndLine(object sender, EventArgs e)
        {
            add_filter_common(sender, new TreeNodeFilenameAndLine());
        }
        private void addFilter_UserMessageType(object sender, EventArgs e)
        {
            add_filter_common(sender, new TreeNodeUserMessageType());
        }
        private void addFilter_InException(object sender, EventArgs e)
        {
            add_filter_common(sender, new TreeNodeInException());
        }
        private void addFilter_Bookmarks(object sender, EventArgs e)
        {
            add_filter_common(sender, new TreeNodeBookmarks());
        }
        private void addFilter_FunctionName(object sender, EventArgs e)
        {
            add_filter_common(sender, new TreeNodeFunctionName());
        }
        private void addFilter_TopicName(object sender, EventArgs e)
        {
            add_filter_common(sender, new TreeNodeTopicName(m_TraceTopics));
        }
        private void addFilter_TopicLevel(object sender, EventArgs e)
        {
            add_filter_common(sender, new TreeNodeTopicLevel(m_TraceTopics));
        }
        private void addFilter_CallLevel(object sender, EventArgs e)
        {
            add_filter_common(sender, new TreeNodeCallLevel());
        }
        private void addFilter_TraceLevel(object sender, EventArgs e)
        {
            add_filter_common(sender, new TreeNodeTraceLevel());
        }
        private void addFilter_TrustLevel(object sender, EventArgs e)
        {
            add_filter_common(sender, new TreeNodeTrustLevel());
        }
        private void addFilter_ThisPointer(object sender, EventArgs e)
        {
            add_filter_common(sender, new TreeNodeThisPointer());
        }
        private void addFilter_OpAND(object sender, EventArgs e)
        {
            add_filter_common(sender, new TreeNodeOpAND());
        }
        private void addFilter_OpOR(object sender, EventArgs e)
        {
            add_filter_common(sender, new TreeNodeOpOR());
        }
        private void addFilter_RootOpAND(object sender, EventArgs e)
        {
            add_filter_common(sender, new TreeNodeOpAND(), true /* always root element */);
        }
        private void addFilter_RootOpOR(object sender, EventArgs e)
        {
            add_filter_common(sender, new TreeNodeOpOR(), true /* always root element */);
        }
        /// <summary>
        /// The normal add places the node under the selection. The root-level entries pass true to
        /// ignore the selection.
        /// </summary>
        private void add_filter_common(object sender, TreeNode newNode)
        {
            add_filter_common(sender, newNode, false);
        }
        private void add_filter_common(object sender, TreeNode newNode, bool forceRootLevel)
        {
            // Which TreeView are we adding this node to?
            TreeView ctrl = (sender as ToolStripMenuItem).Tag as TreeView;

            // Make sure it's valid
            if (newNode == null || ctrl == null) return;

            // Make sure it's enabled...
            newNode.StateImageIndex = STATE_IMAGE_CHECKED;

            // Get selection...
            TreeNode selectedNode = forceRootLevel ? null : ctrl.SelectedNode;

            // If no selection, make up a new root element...
            if ( selectedNode == null &&
                 !(newNode is TreeNodeOpAND) &&
                 !(newNode is TreeNodeOpOR))
            {
                // Make a default topic 'AND' node...
                TreeNodeOpAND newAND = new TreeNodeOpAND();
                newAND.set_label("(Unnamed)");
                newAND.StateImageIndex = STATE_IMAGE_CHECKED;
                ctrl.Nodes.Add(newAND);
                selectedNode = newAND;
            }

            // This branch is reached only for AND/OR nodes with no selection, or with
            // forceRootLevel set.
            if (selectedNode == null)
            {
                ctrl.Nodes.Add(newNode);
                ctrl.SelectedNode = newNode;

                // Invoke special onSelectRightPaneHandler.
                if (m_SelectRightPane != null)
                    BeginInvoke(m_SelectRightPane, new object[] { this });

                if (m_PaneJustCreated != null)
                    BeginInvoke(m_PaneJustCreated, new object[] { this });
            }
            else if (IsOperatorType(selectedNode))
            {
                selectedNode.Nodes.Add(newNode);
                selectedNode.Expand();
                ctrl.SelectedNode = newNode;

                // Invoke special onSelectRightPaneHandler.
                if (m_SelectRightPane != null)
                    BeginInvoke(m_SelectRightPane, new object[] { this });

                if (m_PaneJustCreated != null)
                    BeginInvoke(m_PaneJustCreated, new object[] { this });
            }
            else if (IsOperatorType(selectedNode.Parent))
            {
                selectedNode.Parent.Nodes.Add(newNode);
                selectedNode.Parent.Expand();
                ctrl.SelectedNode = newNode;

                // Invoke special onSelectRightPaneHandler.
                if (m_SelectRightPane != null)
                    BeginInvoke(m_SelectRightPane, new object[] { this });

                if (m_PaneJustCreated != null)
                    BeginInvoke(m_PaneJustCreated, new object[] { this });
            }
            else
            {
                // No operator at or above the selection means there is no valid place for the
                // node, so the user gets an audible refusal.
                System.Media.SystemSounds.Beep.Play();
            }
        }

        private void swapFilter_OpANDOR(object sender, EventArgs e)
        {
            try
            {
                // Which TreeView are we edit in?
                TreeView ctrl = (sender as ToolStripMenuItem).Tag as TreeView;

                // Make sure selection is good?
                if (ctrl == null || ctrl.SelectedNode == null)
                    return;

                // Get selected node...
                IDisplayTreeNode curNode = (ctrl.SelectedNode as IDisplayTreeNode);
                if (curNode == null)
                    return;

                // OK, now we need to make a replacement node with the same settings, so clone first...
                IDisplayTreeNode newNode = null;
                // The replacement copies the label, the invert flag, the images and the enabled
                // state. Other edit-form settings are not carried over.
                if (curNode is TreeNodeOpAND)
                {
                    TreeNodeOpOR newTreeNodeOpOR = new TreeNodeOpOR();
                    newTreeNodeOpOR.set_label((curNode as TreeNodeOpAND).get_label());
                    newTreeNodeOpOR.m_editForm.m_InvertThisFilter.Checked = curNode.m_editForm.m_InvertThisFilter.Checked;
                    newTreeNodeOpOR.ImageIndex = curNode.ImageIndex;
                    newTreeNodeOpOR.SelectedImageIndex = curNode.SelectedImageIndex;
                    newNode = newTreeNodeOpOR;
                    newNode.StateImageIndex = curNode.StateImageIndex;
                }
                else if (curNode is TreeNodeOpOR)
                {
                    TreeNodeOpAND newTreeNodeOpAND = new TreeNodeOpAND();
                    newTreeNodeOpAND.set_label((curNode as TreeNodeOpOR).get_label());
                    newTreeNodeOpAND.m_editForm.m_InvertThisFilter.Checked = curNode.m_editForm.m_InvertThisFilter.Checked;
                    newTreeNodeOpAND.ImageIndex = curNode.ImageIndex;
                    newTreeNodeOpAND.SelectedImageIndex = curNode.SelectedImageIndex;
                    newNode = newTreeNodeOpAND;
                    newNode.StateImageIndex = curNode.StateImageIndex;
                }
                else
                    return;

                // Replace the node...
                if (curNode.Parent == null)
                {
                    // The new node is inserted at the old node's index, which pushes the old node
                    // one place down. Removing the old node at the end leaves the new one in the
                    // same position.
                    int nodeIndex = curNode.Index;
                    ctrl.Nodes.Insert(nodeIndex, (newNode as TreeNode));
                }
                else
                {
                    int nodeIndex = curNode.Index;
                    curNode.Parent.Nodes.Insert(nodeIndex, (newNode as TreeNode));
                }

                // Copy items from old node to new node...
                IDisplayTreeNode[] oldNodes = new IDisplayTreeNode[curNode.Nodes.Count];
                // The children are snapshotted into an array first, because moving them changes
                // curNode.Nodes while it is being walked.
                for (int i = 0; i < curNode.Nodes.Count; i++)
                    oldNodes[i] = curNode.Nodes[i] as IDisplayTreeNode;
                foreach (IDisplayTreeNode oldNode in oldNodes)
                {
                    curNode.Nodes.Remove(oldNode);
                    newNode.Nodes.Add(oldNode);
                }
                oldNodes = null;

                // Match the nodes...
                if (curNode.IsExpanded)
                    newNode.Expand();

                // Remove the old node...
                if (curNode.Parent == null)
                    ctrl.Nodes.Remove(curNode);
                else
                    curNode.Parent.Nodes.Remove(curNode);
            }
            catch (Exception ex)
            {
                LogWindow.ShowStandardException(ex, "An error occured while adjusting the filters.");
            }
        }

        private bool IsOperatorType(TreeNode Node)
        {
            // A null node is neither type, so this returns false.
            return Node is TreeNodeOpAND || Node as TreeNodeOpOR != null;
        }

        private void buttonDeleteAllFilters_Click(object sender, EventArgs e)
        {
            TreeView ctrl = (sender as ToolStripMenuItem).Tag as TreeView;

            // Nothing to delete...
            if (ctrl.Nodes.Count == 0) return;

            // Prompt...
            if (DialogResult.Yes ==
                MessageBox.Show(
                    "Delete all filters?",
                    "Delete Filters",
                    MessageBoxButtons.YesNo))
            {
                // Delete all sub nodes and data...
                ctrl.Nodes.Clear();
                // The right pane is cleared too, so no edit form of a deleted node stays visible.
                splitContainer1.Panel2.Controls.Clear();
            }
        }

        private void buttonDeleteFilter_Click(object sender, EventArgs e)
        {
            TreeView ctrl = (sender as ToolStripMenuItem).Tag as TreeView;

            // Don't delete nothing...
            if (ctrl.SelectedNode == null) return;

            // Deleting a node also removes its whole subtree, as the prompt tells the user.
            string strConfirmMsg = string.Format("Delete element '{0}' and all of its children?", ctrl.SelectedNode.Text);

            // Prompt...
            if (DialogResult.Yes ==
                MessageBox.Show(
                    strConfirmMsg,
                    "Delete Filter",
                    MessageBoxButtons.YesNo))
            {
                // Delete selected node and children...
                ctrl.SelectedNode.Remove();

                // Clear right panel if empty...
                if (ctrl.Nodes.Count == 0)
                {
                    // With nodes remaining, the tree's selection change refreshes the pane, so it
                    // is cleared here only when the tree becomes empty.
                    splitContainer1.Panel2.Controls.Clear();
                }
            }
        }

        #endregion

        #region Tree Loading

        private void load_filter_spec(string namedFilterXML, string adhocFilterXML)
        {
            try
            {
                // Wipe out old trees...
                filterTreeNamed.Nodes.Clear();
                // Both trees are always cleared, so an empty XML string leaves that tree empty.
                filterTreeAdHoc.Nodes.Clear();

                // Load XML into named tree...
                if (!string.IsNullOrEmpty(namedFilterXML))
                {
                    ILogFilter namedFilter = ILogFilter.create_from_xml(namedFilterXML);
                    CreateNodeObjectRootLevel(namedFilter, filterTreeNamed.Nodes);

                    // Any named root other than an OR, including a leaf or an AND, means named
                    // filters are combined with AND.
                    m_combineNamedFiltersWithAND = !(namedFilter is LogFilterOperatorOr);
                    treePanel1LinkLabel.Text =
                        string.Format(
                        "[Combine w/ {0}]",
                        m_combineNamedFiltersWithAND ? "AND" : "OR");

                    // Make sure all named filters are disabled...
                    disable_root_operations(namedFilter);
                }

                // Load XML into adhoc tree...
                if (!string.IsNullOrEmpty(adhocFilterXML))
                {
                    ILogFilter adHocFilter = ILogFilter.create_from_xml(adhocFilterXML);
                    CreateNodeObjectRootLevel(adHocFilter, filterTreeAdHoc.Nodes);

                    // Detect "Default" nodes, and expand 'em...
                    foreach (IDisplayTreeNode idtn in filterTreeAdHoc.Nodes)
                    {
                        // Only root-level AND/OR nodes labelled "(Default)" are expanded. All
                        // others stay collapsed.
                        if ((idtn is TreeNodeOpAND) && (idtn as TreeNodeOpAND).get_label() == "(Default)")
                            idtn.Expand();
                        else if ((idtn is TreeNodeOpOR) && (idtn as TreeNodeOpOR).get_label() == "(Default)")
                            idtn.Expand();
                    }
                }
            }
            catch (Exception) { }
        }

        #endregion
    }
}
