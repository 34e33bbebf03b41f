/*
 * A dialog for editing two trees of log filters, a named tree and an ad hoc tree, on behalf of one
 * LogWindow at a time. The constructor gives both trees the same context-menu entries, mirrored in
 * the main Filter menu, plus shared image lists and the same drag-drop, keyboard and button
 * handlers. set_log_window_owner binds the dialog to a window. It first saves the previous owner's
 * node-expansion state, then copies the new owner's time and topic settings, and reloads the
 * filter XML before reapplying saved expansion. Expansion state is stored as a tree of node texts
 * and matched by text on restore. Drag-drop moves nodes under operator nodes, and copy puts a
 * filter's XML on the clipboard.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Threading;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Media;

namespace PELMEDEX.LogViewer
{
	public partial class FilterConfigDlg : System.Windows.Forms.Form
	{
		/// <summary>
		/// Copied from the owner's LogTimeZoneOffset whenever the owner changes; m_iLocalZoneOffset
		/// below comes from MyTimeZoneOffset the same way.
		/// </summary>
		private int m_iCreatorZoneOffset;
		private int m_iLocalZoneOffset;
		/// <summary>
		/// Holds a cloned array, so replacing entries here does not change the array the owner
		/// returned.
		/// </summary>
		private string[] m_TraceTopics;
        /// <summary>
        /// Rebuilt element by element from the owner's m_logContextAttributeDefs on each owner
        /// change, sized to that list's Count.
        /// </summary>
        private BinLogContextAttribute[] m_ContextAttributes;

        /// <summary>
        /// Each of these private events gets exactly one subscriber in the constructor,
        /// OnSelectRightPane or OnPaneJustCreated.
        /// </summary>
        private event SelectRightPaneHandler m_SelectRightPane;
        private event SelectRightPaneHandler m_PaneJustCreated;

		private ConfigurationFilterConfig m_localConfig;

		/// <summary>
		/// Null until the first set_log_window_owner call; comparing against it decides whether
		/// settings and filters are reloaded.
		/// </summary>
		private LogWindow m_owner;
		/// <summary>
		/// Replaced only when the owner changes, so a call for the same owner keeps the earlier
		/// handler.
		/// </summary>
		private FilterApplyHandler m_filterApplyHandler;

		/// <summary>
		/// These starting values are overwritten by the owner's TimestampMinimum and
		/// TimestampMaximum once an owner is set.
		/// </summary>
		private AbsoluteTime m_timestampBeginUTC = new AbsoluteTime(1180029586284005100);
		private AbsoluteTime m_timestampEndUTC   = new AbsoluteTime(1180029600548534500);

		/// <summary>
		/// Stays UTC until an owner's TimeZoneOption is copied in.
		/// </summary>
		private TimeZoneViewOption m_timeZoneOption = TimeZoneViewOption.eTimeZoneUTC;

		/// <summary>
		/// Set on KeyDown of Ctrl+C or Ctrl+V and cleared on the matching KeyUp; while set,
		/// filterTree_KeyPress swallows the character the chord produces so the tree never handles
		/// it.
		/// </summary>
		private bool m_bEatKeys = false;

		/// <summary>
		/// Flipped by clicking treePanel1LinkLabel, whose text then shows the current mode, for
		/// example "[Combine w/ OR]" after one click from the default.
		/// </summary>
		private bool m_combineNamedFiltersWithAND = true;

		#region Controls shit

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Read in the constructor after InitializeComponent for the include/exclude and
		/// checked/unchecked images, so it must be non-null by then.
		/// </summary>
		private System.ComponentModel.ComponentResourceManager resources;
		/// <summary>
		/// Panel2 of this splitter is emptied whenever filters are reloaded for an owner.
		/// </summary>
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonApply;
		/// <summary>
		/// The tree panel buttons move this splitter to one end or the other by setting
		/// SplitterDistance to 0 or 8000.
		/// </summary>
		private System.Windows.Forms.SplitContainer splitContainerTree;
		private System.Windows.Forms.Button treePanel1MinButton;
		private System.Windows.Forms.Button treePanel1MaxButton;
		private System.Windows.Forms.Panel treePanel1LabelPanel;
		private System.Windows.Forms.Label treePanel1Label;
		private System.Windows.Forms.Label treePanel1LinkLabel;
		private System.Windows.Forms.TreeView filterTreeNamed;
		private System.Windows.Forms.Button treePanel2MinButton;
		private System.Windows.Forms.Button treePanel2MaxButton;
		private System.Windows.Forms.Label treePanel2Label;
		private System.Windows.Forms.TreeView filterTreeAdHoc;
		private System.Windows.Forms.MenuStrip menuStrip;
		private System.Windows.Forms.ToolStripMenuItem fileMenu;
		private System.Windows.Forms.ToolStripMenuItem fileSaveFiltersToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem fileImportFiltersToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem fileExportFiltersToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator filePreExitSeparator;
		private System.Windows.Forms.ToolStripMenuItem fileExitToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem filterMenu;
		private System.Windows.Forms.ToolStripMenuItem filterCreateNamed;
		private System.Windows.Forms.ToolStripMenuItem filterCreateAdhoc;

		#endregion

		public FilterConfigDlg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Set after InitializeComponent so these borders replace whatever the designer
            // assigned.
            splitContainer1.Panel2.BorderStyle = BorderStyle.Fixed3D;
            splitContainer1.BorderStyle = BorderStyle.Fixed3D;
            filterTreeNamed.BorderStyle = BorderStyle.Fixed3D;

			// Both trees share one AfterSelect and one GotFocus handler, so those handlers must
			// work from the sender rather than assume a tree.
			this.filterTreeNamed.AfterSelect += new TreeViewEventHandler(this.filterTree_AfterSelect);
			this.filterTreeAdHoc.AfterSelect += new TreeViewEventHandler(this.filterTree_AfterSelect);

			this.filterTreeNamed.GotFocus += new System.EventHandler(this.filterTree_GotFocus);
			this.filterTreeAdHoc.GotFocus += new System.EventHandler(this.filterTree_GotFocus);

			// Build Filter Tree Context Menus
			TreeView[] treeViews = new TreeView[] { this.filterTreeNamed, this.filterTreeAdHoc };
			// Paired by index with treeViews: index 0 is the named tree with filterCreateNamed,
			// index 1 the ad hoc tree with filterCreateAdhoc; the loop bound of 2 matches both
			// arrays.
			ToolStripMenuItem[] topLevelMenuItems = new ToolStripMenuItem[] { this.filterCreateNamed, this.filterCreateAdhoc };
			for (int i = 0; i < 2; i++)
			{
				TreeView treeView = treeViews[i];
				ToolStripMenuItem topLevelMenuItem = topLevelMenuItems[i];

				// An existing strip is reused but cleared, so entries are never added twice to the
				// same menu.
				if (treeView.ContextMenuStrip == null)
					treeView.ContextMenuStrip = new ContextMenuStrip();
				else
					treeView.ContextMenuStrip.Items.Clear();

				{ this.create_context_and_main_menu("&String Match", new System.EventHandler(this.addFilter_StringMatch), treeView, treeView.ContextMenuStrip.Items, topLevelMenuItem.DropDownItems); }
				{ this.create_context_and_main_menu("Thread &ID", new System.EventHandler(this.addFilter_ThreadID), treeView, treeView.ContextMenuStrip.Items, topLevelMenuItem.DropDownItems); }
				{ this.create_context_and_main_menu("Message T&ype", new System.EventHandler(this.addFilter_UserMessageType), treeView, treeView.ContextMenuStrip.Items, topLevelMenuItem.DropDownItems); }
				{ this.create_context_and_main_menu("&Function Name", new System.EventHandler(this.addFilter_FunctionName), treeView, treeView.ContextMenuStrip.Items, topLevelMenuItem.DropDownItems); }
				{ this.create_context_and_main_menu("&Topic Name", new System.EventHandler(this.addFilter_TopicName), treeView, treeView.ContextMenuStrip.Items, topLevelMenuItem.DropDownItems); }
				{ this.create_context_and_main_menu("T&opic/Level", new System.EventHandler(this.addFilter_TopicLevel), treeView, treeView.ContextMenuStrip.Items, topLevelMenuItem.DropDownItems); }
				{ this.create_context_and_main_menu("&Call Level", new System.EventHandler(this.addFilter_CallLevel), treeView, treeView.ContextMenuStrip.Items, topLevelMenuItem.DropDownItems); }
				{ this.create_context_and_main_menu("Trace &Level", new System.EventHandler(this.addFilter_TraceLevel), treeView, treeView.ContextMenuStrip.Items, topLevelMenuItem.DropDownItems); }
				{ this.create_context_and_main_menu("this &Pointer", new System.EventHandler(this.addFilter_ThisPointer), treeView, treeView.ContextMenuStrip.Items, topLevelMenuItem.DropDownItems); }
				{ this.create_context_and_main_menu("Tr&ust Level", new System.EventHandler(this.addFilter_TrustLevel), treeView, treeView.ContextMenuStrip.Items, topLevelMenuItem.DropDownItems); }
                { this.create_context_and_main_menu("Ti&mestamp Range", new System.EventHandler(this.addFilter_TimestampRange), treeView, treeView.ContextMenuStrip.Items, topLevelMenuItem.DropDownItems); }
                { this.create_context_and_main_menu("Context &Attribute", new System.EventHandler(this.addFilter_ContextAttribute), treeView, treeView.ContextMenuStrip.Items, topLevelMenuItem.DropDownItems); }
                { this.create_context_and_main_menu("Fil&ename/Line", new System.EventHandler(this.addFilter_FilenameAndLine), treeView, treeView.ContextMenuStrip.Items, topLevelMenuItem.DropDownItems); }
                { this.create_context_and_main_menu("Boo&kmarks", new System.EventHandler(this.addFilter_Bookmarks), treeView, treeView.ContextMenuStrip.Items, topLevelMenuItem.DropDownItems); }
                { this.create_context_and_main_menu("In E&xception Unwind", new System.EventHandler(this.addFilter_InException), treeView, treeView.ContextMenuStrip.Items, topLevelMenuItem.DropDownItems); }
                { this.create_context_and_main_menu("AN&D Operation", new System.EventHandler(this.addFilter_OpAND), treeView, treeView.ContextMenuStrip.Items, topLevelMenuItem.DropDownItems); }
				{ this.create_context_and_main_menu("O&R Operation", new System.EventHandler(this.addFilter_OpOR), treeView, treeView.ContextMenuStrip.Items, topLevelMenuItem.DropDownItems); }
                
				// The separator is added to both menus so the context menu and the main menu keep
				// the same layout up to the root-level entries.
				treeView.ContextMenuStrip.Items.Add (new ToolStripSeparator ());
				topLevelMenuItem.DropDownItems.Add (new ToolStripSeparator ());
				{ this.create_context_and_main_menu("Root Level AND", new System.EventHandler(this.addFilter_RootOpAND), treeView, treeView.ContextMenuStrip.Items, topLevelMenuItem.DropDownItems); }
				{ this.create_context_and_main_menu("Root Level OR", new System.EventHandler(this.addFilter_RootOpOR), treeView, treeView.ContextMenuStrip.Items, topLevelMenuItem.DropDownItems); }
				
                // From here on, entries go only into the context menu. Their Tag holds the tree so
                // the handler knows which one to act on; keyboard shortcuts imitate this with a
                // throwaway ToolStripMenuItem.
                treeView.ContextMenuStrip.Items.Add ("Swap AND/OR Filter", null, new EventHandler (this.swapFilter_OpANDOR)).Tag = treeView;

				treeView.ContextMenuStrip.Items.Add(new ToolStripSeparator ());
                treeView.ContextMenuStrip.Items.Add ("Delete Filter", null, new EventHandler (this.buttonDeleteFilter_Click)).Tag = treeView;
				treeView.ContextMenuStrip.Items.Add ("Delete All Filters", null, new EventHandler (this.buttonDeleteAllFilters_Click)).Tag = treeView;
				treeView.ContextMenuStrip.Items.Add ("Copy Filter to Clip&board", null, new EventHandler (this.copyFilterToClipboard_Click)).Tag = treeView;
				treeView.ContextMenuStrip.Items.Add ("Paste Filter from Clipboard", null, new EventHandler (this.pasteFilterFromClipboard_Click)).Tag = treeView;
            }

			// These images are static, loaded on the first construction and shared by every later
			// dialog.
			if (s_filterExcludeImage == null)
				s_filterExcludeImage = (System.Drawing.Image)(resources.GetObject("filterExclude.Image"));
			if (s_filterIncludeImage == null)
				s_filterIncludeImage = (System.Drawing.Image)(resources.GetObject("filterInclude.Image"));

			// Each dialog gets a fresh list, so adding include then exclude always yields indices
			// 0 and 1; writing those into the statics again on every construction therefore gives
			// the same values.
			this.filterTreeNamed.ImageList = new ImageList ();
			FilterConfigDlg.IMAGE_INCLUDE_FILTER = this.filterTreeNamed.ImageList.Images.Add (s_filterIncludeImage, Color.Cyan);
			FilterConfigDlg.IMAGE_EXCLUDE_FILTER = this.filterTreeNamed.ImageList.Images.Add (s_filterExcludeImage, Color.Cyan);
			// The ad hoc tree shares the named tree's list, so the same static indices are valid
			// in both.
			this.filterTreeAdHoc.ImageList = this.filterTreeNamed.ImageList;

			{ this.HandleCreated += new System.EventHandler(this.FilterConfigDlg_HandleCreated); }
			{ this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FilterConfigDlg_FormClosing); }
			{ this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click); }
			{ this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click); }
			{ this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click); }
            { this.m_SelectRightPane += new SelectRightPaneHandler(OnSelectRightPane); }
            { this.m_PaneJustCreated += new SelectRightPaneHandler(OnPaneJustCreated); }

			{
				// The named and ad hoc trees receive identical drag-drop and key handlers, which
				// lets nodes move between them.
				this.filterTreeNamed.AllowDrop = true;
				this.filterTreeNamed.ItemDrag += new ItemDragEventHandler(filterTree_ItemDrag);
				this.filterTreeNamed.DragEnter += new DragEventHandler(filterTree_DragEnter);
				this.filterTreeNamed.DragDrop += new DragEventHandler(filterTree_DragDrop);
				this.filterTreeNamed.KeyUp += new KeyEventHandler(filterTree_KeyUp);
				this.filterTreeNamed.KeyDown += new KeyEventHandler(filterTree_KeyDown);
				this.filterTreeNamed.KeyPress += new KeyPressEventHandler(filterTree_KeyPress);
			}

			{
				this.filterTreeAdHoc.AllowDrop = true;
				this.filterTreeAdHoc.ItemDrag += new ItemDragEventHandler(filterTree_ItemDrag);
				this.filterTreeAdHoc.DragEnter += new DragEventHandler(filterTree_DragEnter);
				this.filterTreeAdHoc.DragDrop += new DragEventHandler(filterTree_DragDrop);
				this.filterTreeAdHoc.KeyUp += new KeyEventHandler(filterTree_KeyUp);
				this.filterTreeAdHoc.KeyDown += new KeyEventHandler(filterTree_KeyDown);
				this.filterTreeAdHoc.KeyPress += new KeyPressEventHandler(filterTree_KeyPress);
			}

			// Node clicks on both trees go to one handler.
			this.filterTreeNamed.NodeMouseClick += new TreeNodeMouseClickEventHandler(filterTree_NodeMouseClick);
			this.filterTreeAdHoc.NodeMouseClick += new TreeNodeMouseClickEventHandler(filterTree_NodeMouseClick);

			// Built the same way as the filter images: checked gets index 0 and unchecked index 1
			// in each fresh state list.
			this.filterTreeNamed.StateImageList = new ImageList ();
			FilterConfigDlg.STATE_IMAGE_CHECKED = this.filterTreeNamed.StateImageList.Images.Add ((System.Drawing.Image)resources.GetObject ("filter_checked.Image"), Color.Cyan);
			FilterConfigDlg.STATE_IMAGE_UNCHECKED = this.filterTreeNamed.StateImageList.Images.Add ((System.Drawing.Image)resources.GetObject ("filter_unchecked.Image"), Color.Cyan);
			this.filterTreeAdHoc.StateImageList = this.filterTreeNamed.StateImageList;

			// The strikeout font is created once and shared; if creation throws, the exception is
			// ignored and the static stays null.
			try
			{
				if (s_strikeoutFont==null)
					s_strikeoutFont = new Font (this.Font, System.Drawing.FontStyle.Strikeout);
			}
			catch (System.Exception)
			{
			}

			// Panel 1 Max and panel 2 Min both set SplitterDistance to 8000, and panel 1 Min and
			// panel 2 Max both set it to 0.
			this.treePanel1MaxButton.Click += new System.EventHandler(this.treePanel1MaxButton_Click);
			this.treePanel1MinButton.Click += new System.EventHandler(this.treePanel1MinButton_Click);
			this.treePanel2MaxButton.Click += new System.EventHandler(this.treePanel2MaxButton_Click);
			this.treePanel2MinButton.Click += new System.EventHandler(this.treePanel2MinButton_Click);
			this.treePanel1LinkLabel.Click += new System.EventHandler(this.treePanel1LinkLabel_Click);
			this.fileImportFiltersToolStripMenuItem.Click += new System.EventHandler(this.buttonImportFilters_Click);
			this.fileExportFiltersToolStripMenuItem.Click += new System.EventHandler(this.buttonExportFilters_Click);
			this.fileSaveFiltersToolStripMenuItem.Click += new System.EventHandler(this.buttonSaveFilters_Click);
		}

		/// <summary>
		/// Binds the dialog to a log window and, when needed, reloads both trees from the two XML
		/// strings. A repeat call for the same owner without forceFilterUpdate only brings the
		/// dialog to the front.
		/// </summary>
		public void set_log_window_owner (LogWindow owner, bool forceFilterUpdate, string namedFilterXML, string adhocFilterXML, FilterApplyHandler applyHandler, StateInfo stateInfo)
		{
			bool isDifferentOwner = (this.m_owner != owner);
			{
				// The old owner's expansion state is captured before any field is overwritten,
				// because build_current_state_info reads the trees as they still stand.
				if (isDifferentOwner && this.m_owner != null)
				{
					this.m_owner.capture_filter_config_state_info (build_current_state_info ());
				}
			}

			if (isDifferentOwner)
			{
				this.m_owner = owner;

				// All time-zone, timestamp, topic and context-attribute settings come from the
				// owner and are refreshed only when the owner changes.
				this.m_timestampBeginUTC = this.m_owner.TimestampMinimum;
				this.m_timestampEndUTC   = this.m_owner.TimestampMaximum;
				this.m_timeZoneOption    = this.m_owner.TimeZoneOption;
				this.m_iCreatorZoneOffset = this.m_owner.LogTimeZoneOffset;
				this.m_iLocalZoneOffset   = this.m_owner.MyTimeZoneOffset;
				this.m_TraceTopics = (string[])this.m_owner.GetTraceTopics ().Clone ();
                this.m_ContextAttributes = new BinLogContextAttribute[this.m_owner.m_logContextAttributeDefs.Count];
                for (int i = 0; i < this.m_ContextAttributes.Length; i++)
                {
                    BinLogContextAttribute contextAttributeDef = this.m_owner.m_logContextAttributeDefs[i];
                    this.m_ContextAttributes[i] = contextAttributeDef;
                }
				// The title names the owner's files through Helpers.log_file_name_string.
				this.Text = string.Format ("Filter Configuration - {0}", Helpers.log_file_name_string (this.m_owner.m_strFileNamesWithData));

                this.m_filterApplyHandler = applyHandler;
			}

			// The right pane is cleared before loading, and state is applied after it, because
			// expansion can only be restored onto nodes that load_filter_spec has just created.
			if (isDifferentOwner || forceFilterUpdate)
			{
				splitContainer1.Panel2.Controls.Clear ();

				this.load_filter_spec (namedFilterXML, adhocFilterXML);

				this.apply_initial_state_info (stateInfo);
			}

			// Runs on every call, including repeat calls for the same owner.
			this.BringToFront ();
			this.Focus ();
		}

		/// <summary>
		/// Pushes the trees' current expansion state to the owner; it does nothing while no owner
		/// is set.
		/// </summary>
		public void capture_state_info ()
		{
			if (this.m_owner != null)
			{
				this.m_owner.capture_filter_config_state_info (build_current_state_info ());
			}
		}

		/// <summary>
		/// A null stateInfo leaves the trees expanded however loading left them; any exception
		/// during restore is swallowed.
		/// </summary>
		private void apply_initial_state_info (StateInfo stateInfo)
		{
			try
			{
				if (stateInfo == null)
					return;

				apply_initial_state_info_expanded (stateInfo.m_namedExpandedState, this.filterTreeNamed.Nodes);
				apply_initial_state_info_expanded (stateInfo.m_adHocExpandedState, this.filterTreeAdHoc.Nodes);
			} catch (System.Exception) {}
		}

		/// <summary>
		/// Matches saved entries to nodes by Text and recurses into children. Only the first
		/// sibling with an equal text is used: with two root nodes both titled "A", only the first
		/// receives the saved state. Saved entries with no match are ignored.
		/// </summary>
		private void apply_initial_state_info_expanded (List<StateInfo.ExpandedInfo> expandedInfos, TreeNodeCollection nodes)
		{
			foreach (StateInfo.ExpandedInfo info in expandedInfos)
			{
				foreach (TreeNode node in nodes)
				{
					if (node.Text == info.tag)
					{
						if (info.expanded)
							node.Expand ();
						else
							node.Collapse ();
						apply_initial_state_info_expanded (info.children, node.Nodes);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Records the expansion state of both trees top-down. If anything throws, the catch
		/// returns whatever was collected up to that point.
		/// </summary>
		private StateInfo build_current_state_info ()
		{
			StateInfo stateInfo = new StateInfo ();
			try
			{
				stateInfo.m_adHocExpandedState.Clear ();
				foreach (TreeNode node in this.filterTreeAdHoc.Nodes)
				{
					StateInfo.ExpandedInfo info = new StateInfo.ExpandedInfo ();
					info.tag = node.Text;
					info.expanded = node.IsExpanded;

                    build_current_state_info_expanded (info, node.Nodes);

					stateInfo.m_adHocExpandedState.Add (info);
				}

				stateInfo.m_namedExpandedState.Clear ();
				foreach (TreeNode node in this.filterTreeNamed.Nodes)
				{
					StateInfo.ExpandedInfo info = new StateInfo.ExpandedInfo ();
					info.tag = node.Text;
					info.expanded = node.IsExpanded;

                    build_current_state_info_expanded (info, node.Nodes);

					stateInfo.m_namedExpandedState.Add (info);
				}

				dump_state_info ("adhoc", stateInfo.m_adHocExpandedState, 0);
				dump_state_info ("named", stateInfo.m_namedExpandedState, 0);
			} catch (System.Exception) {}
			return stateInfo;
		}

		/// <summary>
		/// Recurses to the full depth of the tree, so the saved structure mirrors the node
		/// hierarchy that apply_initial_state_info_expanded walks on restore.
		/// </summary>
		private void build_current_state_info_expanded (StateInfo.ExpandedInfo expandedInfo, TreeNodeCollection nodes)
		{
			foreach (TreeNode childNode in nodes)
			{
				StateInfo.ExpandedInfo childInfo = new StateInfo.ExpandedInfo ();
				childInfo.tag = childNode.Text;
				childInfo.expanded = childNode.IsExpanded;
				this.build_current_state_info_expanded (childInfo, childNode.Nodes);
				expandedInfo.children.Add (childInfo);
			}
		}

		private void dump_state_info (string type, List<StateInfo.ExpandedInfo> expandedInfos, int level)
		{
			foreach (StateInfo.ExpandedInfo info in expandedInfos)
			{
				for (int i = 0; i < level; i++)
				{
				}
				this.dump_state_info (type, info.children, level + 1);
			}
		}

		/// <summary>
		/// Adds one entry with the same label and handler to both collections, tagging each with
		/// the tree it acts on.
		/// </summary>
		private void create_context_and_main_menu (string name, EventHandler handler, TreeView treeView, ToolStripItemCollection contextItems, ToolStripItemCollection menuItems)
		{
			contextItems.Add (name, null, handler).Tag = treeView;
			menuItems.Add (name, null, handler).Tag = treeView;
		}

		/// <summary>
		/// Wraps the filter in a NOT operator and copies its enabled flag, so a disabled filter
		/// stays disabled once inverted. A null source gives null.
		/// </summary>
		internal static ILogFilter invert_filter (ILogFilter source)
		{
			if (source == null)
				return null;

			LogFilterOperatorNot filter = new LogFilterOperatorNot(source);
			filter.enabled = source.is_enabled ();
			return filter;
		}

		/// <summary>
		/// Goes through buttonCancel so the same Click handler runs as for the button.
		/// </summary>
		private void cancel_Click(object sender, System.EventArgs e)
		{
			this.buttonCancel.PerformClick ();
		}

		private void treePanel1MinButton_Click(object sender, System.EventArgs e)
		{
			this.splitContainerTree.SplitterDistance = 0;
		}

		private void treePanel1MaxButton_Click(object sender, System.EventArgs e)
		{
			this.splitContainerTree.SplitterDistance = 8000;
		}

		private void treePanel2MinButton_Click(object sender, System.EventArgs e)
		{
			this.splitContainerTree.SplitterDistance = 8000;
		}

		private void treePanel2MaxButton_Click(object sender, System.EventArgs e)
		{
			this.splitContainerTree.SplitterDistance = 0;
		}

		private void treePanel1LinkLabel_Click(object sender, System.EventArgs e)
		{
			this.m_combineNamedFiltersWithAND = !this.m_combineNamedFiltersWithAND;
			this.treePanel1LinkLabel.Text = string.Format ("[Combine w/ {0}]", this.m_combineNamedFiltersWithAND ? "AND" : "OR");
		}

        #region Tree Drag-n-Drop

        /// <summary>
        /// Starts a Move drag with the TreeNode itself as data. The drop handlers locate it through
        /// a data format that names a type, which they resolve with Type.GetType.
        /// </summary>
        private void filterTree_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			try
			{
				if (e.Item is TreeNode)
				{
					(sender as TreeView).DoDragDrop(e.Item, DragDropEffects.Move);
				}
			}
			catch (System.Exception x)
			{
				LogWindow.ShowStandardException(x, "Exception caught while dragging tree item.");
			}
		}

		/// <summary>
		/// Allows Move only if some format names a type deriving from IDisplayTreeNode. Otherwise
		/// Effect stays at its default, and any exception simply leaves the drag refused.
		/// </summary>
		private void filterTree_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			try
			{
				string[] foramts = e.Data.GetFormats ();
				foreach (string format in foramts)
				{
					Type t = Type.GetType (format);
					if (t != null && t.IsSubclassOf (typeof (IDisplayTreeNode)))
					{
						e.Effect = DragDropEffects.Move;
						return;
					}
				}
			}
			catch (System.Exception)
			{
				return;
			}
		}

		/// <summary>
		/// Moves the dragged node according to where it lands. Dropping on an operator puts it
		/// under that operator. Dropping on a leaf whose parent is an operator makes it that leaf's
		/// sibling. Dropping on empty space wraps a non-operator in a new AND node, while an
		/// operator goes straight to the root.
		/// </summary>
		private void filterTree_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			try
			{
				string sourceModel = string.Empty;

				string[] foramts = e.Data.GetFormats ();
				foreach (string format in foramts)
				{
					Type t = Type.GetType (format);
					if (t != null && t.IsSubclassOf (typeof (IDisplayTreeNode)))
					{
						sourceModel = format;
						break;
					}
				}

				if (sourceModel != string.Empty && e.Data.GetDataPresent (sourceModel))
				{
					IDisplayTreeNode node = e.Data.GetData (sourceModel) as IDisplayTreeNode;
					if (node != null)
					{
						// Only nodes from these two trees are accepted, but a node may move from
						// one tree to the other.
						if (node.TreeView == this.filterTreeAdHoc || node.TreeView == this.filterTreeNamed)
						{
							Console.WriteLine (string.Format ("Drop at {0},{1} on {2}", e.X, e.Y, (sender as TreeView).Name));

							// The drop point arrives in screen coordinates and must be converted
							// before HitTest.
							Point point = (sender as TreeView).PointToClient (new Point (e.X, e.Y));
							TreeNode target = (sender as TreeView).HitTest (point).Node;
							// Dropping a node onto itself does nothing.
							if (node != target)
							{
								if (target != null)
								{
									// Within one tree, a target that is_decendant relates to the
									// dragged node is refused with a beep, so an operator cannot
									// be moved beneath its own subtree.
									if (node.TreeView == target.TreeView && is_decendant (target, node))
									{
										SystemSounds.Beep.Play ();
									}
									else if (IsOperatorType (target))
									{
										// move node under target
										node.Remove ();
										// Remove must come first so the node is detached before it
										// is added elsewhere.
										target.Nodes.Add (node);
										target.Expand ();
									}
									else if (target.Parent != null && IsOperatorType (target.Parent))
									{
										// move node under the target's operator
										node.Remove ();
										target.Parent.Nodes.Add (node);
										target.Parent.Expand ();
									}
									else
									{
										// A leaf target with no operator parent has nowhere to
										// receive the node, so the drop is refused with a beep.
										SystemSounds.Beep.Play ();
									}
								}
								else if (!(node is TreeNodeOpAND) && !(node is TreeNodeOpOR))
								{
									// A leaf dropped on empty space gets a new AND wrapper
									// labelled "(Dropped Filter)" at the root, and the leaf is
									// then moved into it.
									LogFilterOperatorAnd filter = new LogFilterOperatorAnd ();
									filter.label = "(Dropped Filter)";
									TreeNodeOpAND newNode = new TreeNodeOpAND ();
									newNode.LoadFilterCriteria (filter);
									(sender as TreeView).Nodes.Add (newNode); // root level nodes cannot be non-operator
									target = newNode;

									// move node under target
									node.Remove ();
									target.Nodes.Add (node);
									target.Expand ();
								}
								else
								{
									// move node directly to root level
									node.Remove ();
									(sender as TreeView).Nodes.Add (node);
								}
							}
						}
					}
				}
			}
			catch (System.Exception x)
			{
				LogWindow.ShowStandardException(x, "Exception caught while dropping a tree item.");
			}
		}

		/// <summary>
		/// Marks Ctrl+C and Ctrl+V as handled on key down; the copy or paste itself runs on key up.
		/// </summary>
		private void filterTree_KeyDown (object sender, KeyEventArgs e)
		{
			if (e.Control && e.KeyCode == System.Windows.Forms.Keys.C)
			{
				this.m_bEatKeys = true;
				e.Handled = true;
			}
			else if (e.Control && e.KeyCode == System.Windows.Forms.Keys.V)
			{
				this.m_bEatKeys = true;
				e.Handled = true;
			}
		}

		/// <summary>
		/// Builds a menu item tagged with the tree so the context-menu handlers can be reused.
		/// Delete removes the selected filter, and Shift+Delete removes all filters.
		/// </summary>
		private void filterTree_KeyUp (object sender, KeyEventArgs e)
		{
			if (e.Control && e.KeyCode == System.Windows.Forms.Keys.C)
			{
				this.m_bEatKeys = false;
				this.copyFilterToClipboard_Click (new ToolStripMenuItem () { Tag = sender }, new EventArgs ()); e.Handled = true;
			}
			else if (e.Control && e.KeyCode == System.Windows.Forms.Keys.V)
			{
				this.m_bEatKeys = false;
				this.pasteFilterFromClipboard_Click (new ToolStripMenuItem () { Tag = sender }, new EventArgs ()); e.Handled = true;
			}
			else if (e.KeyCode == System.Windows.Forms.Keys.Delete)
			{
				if (e.Shift)
					this.buttonDeleteAllFilters_Click (new ToolStripMenuItem() { Tag = sender }, new EventArgs ());
				else
					this.buttonDeleteFilter_Click (new ToolStripMenuItem() { Tag = sender }, new EventArgs ());
			}
		}

		private void filterTree_KeyPress (object sender, KeyPressEventArgs e)
		{
			if (this.m_bEatKeys)
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Copies the selected filter's XML, with Windows newlines, to the clipboard. With no
		/// selection or no built criteria, an empty string is still placed as text.
		/// </summary>
		private void copyFilterToClipboard_Click (object sender, System.EventArgs e)
		{
			try
			{
				TreeView treeView = (sender as ToolStripMenuItem).Tag as TreeView;
				string filterXml = string.Empty;
				if (treeView.SelectedNode != null)
				{
					IDisplayTreeNode node = treeView.SelectedNode as IDisplayTreeNode;
					ILogFilter filterCriteria = node.BuildFilterCriteria ();
					if (filterCriteria != null)
					{
						filterXml = Helpers.to_windows_newlines (filterCriteria.to_xml ());
					}
				}

				DataObject dataObject = new DataObject ();
				// The root-level hint is added only for a node without a parent, so a later paste
				// can tell root filters apart. The text is stored with autoConvert true, and the
				// data object is kept on the clipboard after the application exits.
				if (treeView.SelectedNode != null && treeView.SelectedNode.Parent == null)
					dataObject.SetData (FilterConfigDlg.CLIPBOARD_FORMAT_VIEWER_HINT, false, FilterConfigDlg.CLIPBOARD_FORMAT_VIEWER_HINT_ROOT_LEVEL);
				dataObject.SetData (DataFormats.Text, true, filterXml);
				Clipboard.SetDataObject (dataObject, true);
			}
			catch (System.Exception x)
			{
				LogWindow.ShowStandardException(x, "An error occurred while copying to the clipboard.");
			}
		}

        #endregion
	}
}
