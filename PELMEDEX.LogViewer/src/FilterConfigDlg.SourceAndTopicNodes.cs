/*
 * Provides nested tree-node classes for the filter dialog. Each class pairs a node in the filter
 * tree with an edit panel and converts between that panel's controls and an ILogFilter.
 * BuildFilterCriteria reads the panel into a filter, copies the enable checkbox into it, and
 * passes it through invert_filter when the invert checkbox is ticked. LoadFilterCriteria does the
 * reverse, and also sets the node's font and icons. After every add, delete or label edit, each
 * panel's SetNodeText rewrites the owning node's caption from its current list. The topic node is
 * built with the array of known trace topics and splits them between a selected list and an
 * all-topics list.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;


namespace PELMEDEX.LogViewer
{
	public partial class FilterConfigDlg : Form
	{
		#region TreeNode classes

		/// <summary>
		/// TreeNode for context type filtering. (An example of such a type is "Line number"
		/// </summary>
		partial class TreeNodeContextAttribute : IDisplayTreeNode
		{
			public partial class EditForm : IDisplayEditBase
			{
				public partial class AcceptingTextBox : TextBox
				{

					/// <summary>
					/// Return is consumed here and reported through EnterPressed, and it never
					/// reaches base.OnKeyDown. So KeyDown subscribers never see a plain Enter,
					/// while every other key follows the normal TextBox path.
					/// </summary>
					protected override void	OnKeyDown(KeyEventArgs e)
					{
						// KeyData includes modifier flags, so this matches only an unmodified
						// Enter. Shift+Enter or Ctrl+Enter has a different KeyData and goes to the
						// else branch.
						if (e.KeyData == Keys.Return)
						{
							//this gets rid of the ding that normally happens when you hit enter in a textbox
							e.SuppressKeyPress = true;

							// With no handler attached, Enter is still swallowed silently and
							// nothing else happens.
							if (EnterPressed != null)
							{
								EnterPressed(this, new EventArgs());
							}
						}
						else
						{
							// Raises the ordinary KeyDown event for all keys other than a plain
							// Return.
							base.OnKeyDown(e);
						}
					}
				} // end class EditForm.AcceptingTextBox

				/// <summary>
				/// Custom class for placing into the ComboBox on the search panel
				/// </summary>
				internal class ContextComboItem 
				{ 
					/// <summary>
					/// Copies description, name and type out of the attribute once, so the combo
					/// item keeps no reference to the attribute.
					/// </summary>
					public ContextComboItem(BinLogContextAttribute contextAttrib)
					{
						m_description = contextAttrib.description();
						m_name = contextAttrib.name();
						m_type = contextAttrib.type();
					}

					/// <summary>
					/// For items without a separate description, the name is also used as the
					/// display text.
					/// </summary>
					public ContextComboItem(string name, EContextAttributeType type)
					{
						m_description = name;
						m_name = name;
						m_type = type;
					}

					/// <summary>
					/// A ComboBox with no DisplayMember shows each item's ToString, so the
					/// description is what appears in the list, while Name and Type are read back
					/// from the selected item.
					/// </summary>
					public override string ToString()
					{ 
						return m_description; 
					}

					public EContextAttributeType Type
					{
						get { return m_type; }
					}

					public string Name
					{
						get { return m_name; }
					}

					/// <summary>
					/// These defaults are overwritten by both constructors. They only describe a
					/// field's value before the constructor body runs.
					/// </summary>
					private string m_description = string.Empty;
					private string m_name = string.Empty;
					private EContextAttributeType m_type = EContextAttributeType.contexttype_invalid;
				} // end internal class ContextComboItem 
			} // end EditForm class
		} // End of TreeNodeContextAttribute class

		/// <summary>
		/// TreeNode for filtering on source file name and byLineNumber
		/// </summary>
		class TreeNodeFilenameAndLine : IDisplayTreeNode
		{
			/// <summary>
			/// Edit panel for the filename/line node. It keeps a ListBox of file:line entries that
			/// the user builds with the two text boxes and the Add and Delete buttons.
			/// </summary>
			public class EditForm : IDisplayEditBase
			{
				public EditForm(IDisplayTreeNode treeNode)
					: base(treeNode)
				{
					// Every control's position is computed from controls placed before it, so
					// creation order matters. Layout stays suspended until all controls are added.
					SuspendLayout();
					this.ClientSize = new System.Drawing.Size(709, 340);

					m_EditFormLabel.Text = "Filename/Line Settings";
					
					this.labelFileName = new System.Windows.Forms.Label();
					this.labelFileName.Name = "labelFileName";
					// Positions start below the enable and invert checkboxes provided by
					// IDisplayEditBase, with a 10-pixel gap.
					this.labelFileName.Left = this.m_EnableThisFilter.Left;
					this.labelFileName.Top = this.m_InvertThisFilter.Bottom + 10;
					this.labelFileName.Width = 175;
					this.labelFileName.Height = 17;
					this.labelFileName.Visible = true;
					this.labelFileName.Text = "&File Name:";
					this.labelFileName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
					this.labelFileName.TabIndex = 10;

					this.textFileName = new System.Windows.Forms.TextBox();
					this.textFileName.Name = "textFileName";
					this.textFileName.Left = this.m_EnableThisFilter.Left;
					this.textFileName.Top = this.labelFileName.Bottom + 3;
					this.textFileName.Width = this.labelFileName.Width;
					this.textFileName.Height = 17;
					this.textFileName.Visible = true;
					this.textFileName.Text = string.Empty;
					this.textFileName.Multiline = false;
					this.textFileName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
					this.textFileName.TabStop = true;
					this.textFileName.TabIndex = 11;

					this.labelLineNumber = new System.Windows.Forms.Label();
					this.labelLineNumber.Name = "labelLineNumber";
					this.labelLineNumber.Left = this.labelFileName.Left;
					this.labelLineNumber.Top = this.textFileName.Bottom + 10;
					this.labelLineNumber.Width = 175;
					this.labelLineNumber.Height = 17;
					this.labelLineNumber.Visible = true;
					// The text "zero means any line" matches buttonAdd_Click, which stores 0
					// whenever the line box cannot be parsed.
					this.labelLineNumber.Text = "&Line Number:(zero means any line)";
					this.labelLineNumber.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
					this.labelLineNumber.TabIndex = 12;

					this.textLineNumber = new System.Windows.Forms.TextBox();
					this.textLineNumber.Name = "textLineNumber";
					this.textLineNumber.Left = this.labelLineNumber.Left;
					this.textLineNumber.Top = this.labelLineNumber.Bottom + 3;
					this.textLineNumber.Width = this.labelFileName.Width;
					this.textLineNumber.Height = 17;
					this.textLineNumber.Visible = true;
					this.textLineNumber.Text = string.Empty;
					this.textLineNumber.Multiline = false;
					this.textLineNumber.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
					this.textLineNumber.TabStop = true;
					this.textLineNumber.TabIndex = 13;

					this.buttonAdd = new System.Windows.Forms.Button();
					this.buttonAdd.Name = "buttonAdd";
					this.buttonAdd.Width = 60;
					this.buttonAdd.Top = this.textLineNumber.Bottom + 6;
					// Right-aligns Add under the line-number box. That box is 175 wide, so the
					// 60-wide button starts 115 pixels to the right of its left edge.
					this.buttonAdd.Left = this.textLineNumber.Right - this.buttonAdd.Width;
					this.buttonAdd.Height = 25;
					this.buttonAdd.Visible = true;
					this.buttonAdd.Text = "&Add";
					this.buttonAdd.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
					this.buttonAdd.TabStop = true;
					this.buttonAdd.TabIndex = 14;
					this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);

					this.buttonDel = new System.Windows.Forms.Button();
					this.buttonDel.Name = "buttonDel";
					this.buttonDel.Width = 60;
					this.buttonDel.Top = this.m_EnableThisFilter.Top;
					// Measured from the 709-wide client area: 709 - 6 - 60 = 643. Right anchoring
					// keeps the button at that distance from the right edge when the form resizes.
					this.buttonDel.Left = this.ClientSize.Width - 6 - this.buttonDel.Width;
					this.buttonDel.Height = 25;
					this.buttonDel.Visible = true;
					this.buttonDel.Text = "&Delete";
					this.buttonDel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
					this.buttonDel.TabStop = true;
					this.buttonDel.TabIndex = 15;
					this.buttonDel.Click += new System.EventHandler(this.buttonDel_Click);

					this.listFileNames = new System.Windows.Forms.ListBox();
					this.listFileNames.Name = "listFileNames";
					this.listFileNames.Top = buttonDel.Bottom + 6;
					this.listFileNames.Left = this.textFileName.Right + 15;
					// Fills from below Delete down to 9 pixels above the bottom of the client
					// area, and spans from right of the text boxes to Delete's right edge.
					this.listFileNames.Height = ClientSize.Height - 6 - listFileNames.Top - 3;
					this.listFileNames.Width = this.buttonDel.Right - listFileNames.Left;
					this.listFileNames.Visible = true;
					this.listFileNames.Sorted = false;
					this.listFileNames.TabStop = true;
					this.listFileNames.TabIndex = 16;
					this.listFileNames.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
					// A left click copies an entry back into the text boxes. It does not edit that
					// entry in place; pressing Add creates a new one.
					this.listFileNames.MouseClick += new System.Windows.Forms.MouseEventHandler(listFileNames_MouseClick);

					this.Controls.Add(this.labelFileName);
					this.Controls.Add(this.textFileName);
					this.Controls.Add(this.labelLineNumber);
					this.Controls.Add(this.textLineNumber);
					this.Controls.Add(this.buttonAdd);
					this.Controls.Add(this.buttonDel);
					this.Controls.Add(this.listFileNames);
					this.ResumeLayout(false);
					this.PerformLayout();
				}

				/// <summary>
				/// Called when the panel is shown, so typing starts in the file-name box.
				/// </summary>
				public override void setFocusToDefaultControl()
				{
					this.textFileName.Focus();
				}

				/// <summary>
				/// Removes the selected entry, then keeps a nearby item selected so repeated
				/// deletes work without clicking again.
				/// </summary>
				private void buttonDel_Click(Object sender, EventArgs e)
				{
					int SelectedIndex = listFileNames.SelectedIndex;
					if (SelectedIndex != -1)
					{
						listFileNames.Items.RemoveAt(SelectedIndex);
						// Example with 3 items: deleting index 0 leaves 2, so index 0 (the next
						// item) is selected. Deleting index 2 leaves 2, so the last item, index 1,
						// is selected.
						if (listFileNames.Items.Count > SelectedIndex)
						{
							listFileNames.SelectedIndex = SelectedIndex;
						}
						else if (listFileNames.Items.Count > 0)
						{
							listFileNames.SelectedIndex = listFileNames.Items.Count - 1;
						}
						// The node caption is rebuilt only when something was actually removed.
						SetNodeText();
					}
				}

				/// <summary>
				/// Does nothing while the file-name box is empty. Otherwise it appends one entry
				/// and clears both boxes for the next one.
				/// </summary>
				private void buttonAdd_Click(Object sender, EventArgs e)
				{
					if (textFileName.Text != string.Empty)
					{
						uint lineNumber = 0;
						try
						{
							// Convert.ToUInt32 throws on empty text, non-digits, negative numbers
							// and values above 4294967295. For example, "", "abc" and "-5" all
							// fall through to 0, meaning any line.
							lineNumber = Convert.ToUInt32(textLineNumber.Text);
						}
						catch (Exception)
						{
							lineNumber = 0;
						}
						// Sorted is false, so entries stay in the order added. An identical file
						// and line can be added more than once.
						listFileNames.Items.Add(new FilenameAndLineDisplay(textFileName.Text, lineNumber));
						SetNodeText();

						// Selects the first entry once the list has items and nothing is selected,
						// so Delete has a target.
						if (listFileNames.Items.Count == 1 || listFileNames.SelectedIndex == -1)
						{
							listFileNames.SelectedIndex = 0;
						}

						textFileName.Text = string.Empty;
						textLineNumber.Text = string.Empty;
					}
				}

				/// <summary>
				/// Exceptions from hit-testing or conversion are swallowed, so a stray click never
				/// escapes to the caller.
				/// </summary>
				private void listFileNames_MouseClick(Object sender, MouseEventArgs e)
				{
					try
					{
						if (e.Button == System.Windows.Forms.MouseButtons.Left)
						{
							// IndexFromPoint returns -1 (ListBox.NoMatches) when the click lands
							// below the last item.
							int index = listFileNames.IndexFromPoint(e.Location);
							if (index > -1)
							{
								// The as-cast yields null for any item of another type, which is
								// then ignored.
								FilenameAndLineDisplay filenameAndLineDisplay = listFileNames.Items[index] as FilenameAndLineDisplay;
								if (filenameAndLineDisplay != null)
								{
									textFileName.Text = filenameAndLineDisplay.fileName;
									textLineNumber.Text = filenameAndLineDisplay.lineNumber.ToString();
								}
							}
						}
					}
					catch (Exception)
					{
					}
				}

				/// <summary>
				/// Rebuilds the node caption from all entries. For entries a.cpp/10 and b.cpp/0 it
				/// produces: Filename/Line: "a.cpp:10", "b.cpp:0", and with an empty list just
				/// Filename/Line.
				/// </summary>
				internal void SetNodeText()
				{
					StringBuilder sb = new StringBuilder();
					sb.Append("Filename/Line");
					if (this.listFileNames.Items.Count > 0)
					{
						sb.Append(": ");
						foreach (FilenameAndLineDisplay filenameAndLineDisplay in this.listFileNames.Items)
						{
							sb.Append("\"");
							sb.Append(filenameAndLineDisplay.ToString());
							sb.Append("\", ");
						} 
					}
					m_treeNode.Text = sb.ToString();
				}

				/// <summary>
				/// List item type whose ToString controls what the ListBox shows, while keeping the
				/// fileName and lineNumber members inherited from FileNameAndLine.
				/// </summary>
				public class FilenameAndLineDisplay : FileNameAndLine
				{
					public FilenameAndLineDisplay()
					{
					}

					public FilenameAndLineDisplay(string p_fileName, uint p_lineNumber)
						: base(p_fileName, p_lineNumber)
					{
					}

					public override string ToString()
					{
						// Produces "name:line", for example main.cpp:42. A line of 0 shows as
						// main.cpp:0.
						return string.Format("{0}:{1}", base.fileName, base.lineNumber);
					}
				}

				internal Label labelFileName;
				internal TextBox textFileName;
				internal Label labelLineNumber;
				internal TextBox textLineNumber;
				internal Button buttonAdd;
				internal Button buttonDel;
				internal ListBox listFileNames;
			} // End of EditForm class

			/// <summary>
			/// The caption matches what SetNodeText writes when the list is empty.
			/// </summary>
			public TreeNodeFilenameAndLine()
			{
				this.Text = "Filename/Line";
				m_editForm = new TreeNodeFilenameAndLine.EditForm(this);
			}

			/// <summary>
			/// Returns a LogFilterOnFileAndLine object that is based on what is currently selected in the control.
			/// </summary>
			/// <returns>a LogFilterOnFileAndLine object corresponding to what the user has selected in the control</returns>
			public override ILogFilter BuildFilterCriteria()
			{
				// Stays null when the list is empty, so a node with no entries yields no filter at
				// all.
				ILogFilter filter = null;
				EditForm editForm = m_editForm as EditForm;
				if (editForm != null && editForm.listFileNames.Items.Count > 0)
				{
					FileNameAndLineVector_t fileNamesAndLine = new FileNameAndLineVector_t();
					foreach (EditForm.FilenameAndLineDisplay filenameAndLineDisplay in editForm.listFileNames.Items)
					{
						// Copies into plain FileNameAndLine objects, so the vector holds base-type
						// entries rather than the display subclass.
						fileNamesAndLine.Add(new FileNameAndLine(filenameAndLineDisplay.fileName, filenameAndLineDisplay.lineNumber));
					}
					filter = new LogFilterOnFileAndLine(fileNamesAndLine);
					if (filter != null)
					{
						// The enable flag is set on the inner filter before any inversion wraps
						// it.
						filter.enabled = editForm.m_EnableThisFilter.Checked;

						if (editForm.m_InvertThisFilter.Checked)
						{
							// When invert is ticked, the returned object is whatever invert_filter
							// produces, not the LogFilterOnFileAndLine itself.
							filter = FilterConfigDlg.invert_filter(filter);
						}
					}
				}
		   
				return filter;
			} // end BuildFilterCriteria()

			/// <summary>
			/// Fills the panel from an existing filter. It returns without change for null input, a
			/// filter of another type, or an edit form that is not this node's EditForm.
			/// </summary>
			public override void LoadFilterCriteria(ILogFilter filterCriteria)
			{
				if (filterCriteria == null)
				{
					return;
				}

				LogFilterOnFileAndLine logFilterOnFileAndLine = filterCriteria as LogFilterOnFileAndLine;
				if (logFilterOnFileAndLine == null)
				{
					return;
				}

				EditForm editForm = m_editForm as EditForm;
				if (editForm == null)
				{
					return;
				}

				editForm.m_EnableThisFilter.Checked = logFilterOnFileAndLine.is_enabled();

				if (editForm.m_EnableThisFilter.Checked == false)
				{
					// The strikeout font is applied only for a disabled filter. An enabled one
					// leaves NodeFont as it was.
					NodeFont = FilterConfigDlg.GetStrikeoutFont();
				} 

				StateImageIndex = editForm.m_EnableThisFilter.Checked ? FilterConfigDlg.STATE_IMAGE_CHECKED : FilterConfigDlg.STATE_IMAGE_UNCHECKED;
				// The include/exclude icon follows the invert checkbox as it currently stands.
				// That checkbox is not read from the filter here.
				ImageIndex = editForm.m_InvertThisFilter.Checked ? FilterConfigDlg.IMAGE_EXCLUDE_FILTER : FilterConfigDlg.IMAGE_INCLUDE_FILTER;
				SelectedImageIndex = ImageIndex;

				FileNameAndLineVector_t fileNamesAndLine = new FileNameAndLineVector_t();
				// get_file_and_lines fills the vector passed in, rather than returning a new one.
				logFilterOnFileAndLine.get_file_and_lines(fileNamesAndLine);
				foreach (FileNameAndLine fileNameAndLine in fileNamesAndLine)
				{
					// Entries are appended to whatever the list already holds, in the order the
					// filter returns them.
					editForm.listFileNames.Items.Add(new EditForm.FilenameAndLineDisplay(fileNameAndLine.fileName, fileNameAndLine.lineNumber));
				}
				if (editForm.listFileNames.Items.Count > 0)
				{
					editForm.listFileNames.SelectedIndex = 0;
				}

				// Refreshes the caption so the tree shows the loaded entries without opening the
				// panel.
				editForm.SetNodeText();
			} // end LoadFilterCriteria

			/// <summary>
			/// No need to validate anything in this case.  return true;
			/// </summary>
			public override bool validate(ref string strCustomMessage) { return true; }

		} //*** TreeNodeFilenameAndLine

		/// <summary>
		/// TreeNode for filtering on Function Name
		/// </summary>
		class TreeNodeFunctionName : TreeNodeSemicolonSeparatedListBase
		{
			/// <summary>
			/// The edit form comes from TreeNodeSemicolonSeparatedListBase. If it is not that
			/// base's EditForm type, the labels keep their default text.
			/// </summary>
			public TreeNodeFunctionName()
			{
				this.Text = "Function Name";
				TreeNodeSemicolonSeparatedListBase.EditForm editForm = m_editForm as TreeNodeSemicolonSeparatedListBase.EditForm;
				if (editForm != null)
				{
					editForm.labelItems.Text = "Semi-colon separated list of function names to match:";
					editForm.m_EditFormLabel.Text = "Function Name Settings";
				}
			} 

			/// <summary>
			/// Converts the parsed items into a LogFilterOnFunctionName, keeping their order. An
			/// empty list still produces a filter, just one with no names.
			/// </summary>
			public override ILogFilter GetFilterObjectOnTheseItems(List<string> Items)
			{
				StringVector_t functionNames = new StringVector_t();
				foreach (string item in Items)
				{
					functionNames.Add(item);
				}
				return new LogFilterOnFunctionName(functionNames);
			}

			/// <summary>
			/// Returns null for null input or a filter of another type. Otherwise it returns an
			/// array copy of the filter's function names.
			/// </summary>
			public override string[] LoadItemsFromThisFilterObject(ILogFilter filterCriteria)
			{
				if (filterCriteria == null)
				{
					return null;
				}

				LogFilterOnFunctionName logFilterOnFunctionName = filterCriteria as LogFilterOnFunctionName;
				if (logFilterOnFunctionName == null)
				{
					return null;
				}

				StringVector_t functionNames = new StringVector_t();
				logFilterOnFunctionName.get_function_names(functionNames);
				// The array is sized from the vector's Count, so an empty vector gives an empty
				// array rather than null.
				string[] itemList = new string[functionNames.Count];
				for (int i = 0; i < functionNames.Count; i++)
				{
					itemList[i] = functionNames[i];
				}

				return itemList;
			}

			/// <summary>
			/// Silently ignores null input and filters that are not LogFilterOnFunctionName.
			/// </summary>
			public override void set_enabled(ILogFilter filterCriteria, bool enabled)
			{
				if (filterCriteria == null)
				{
					return;
				}

				LogFilterOnFunctionName logFilterOnFunctionName = filterCriteria as LogFilterOnFunctionName;
				if (logFilterOnFunctionName == null)
				{
					return;
				}

				logFilterOnFunctionName.enabled = enabled;
			}

			/// <summary>
			/// Reports enabled (true) when there is no filter or it is of another type. Only a
			/// LogFilterOnFunctionName can report false.
			/// </summary>
			public override bool is_enabled(ILogFilter filterCriteria)
			{
				if (filterCriteria == null)
				{
					return true;
				}

				LogFilterOnFunctionName logFilterOnFunctionName = filterCriteria as LogFilterOnFunctionName;
				if (logFilterOnFunctionName == null)
				{
					return true;
				}

				return logFilterOnFunctionName.is_enabled();
			}
		} // End of TreeNodeFunctionName

		/// <summary>
		/// TreeNode for filtering on Topic Name
		/// </summary>
		class TreeNodeTopicName : IDisplayTreeNode
		{
			/// <summary>
			/// Full list of known trace topic names. Both the EditForm constructor and
			/// LoadFilterCriteria read it to fill the all-topics list.
			/// </summary>
			internal string[] m_TraceTopics;
			/// <summary>
			/// The array must be stored before the EditForm is created, because the EditForm
			/// constructor reads it through its tree node. A null array would make that
			/// constructor's foreach throw.
			/// </summary>
			public TreeNodeTopicName(string[] TraceTopics)
			{
				m_TraceTopics = TraceTopics;
				this.Text = "Topic Name";
				m_editForm = new TreeNodeTopicName.EditForm(this);
			}

			/// <summary>
			/// Returns a LogFilterOnTopicName object that is based on what is currently selected in the control.
			/// </summary>
			/// <returns>a LogFilterOnTopicName object corresponding to what the user has selected in the control</returns>
			public override ILogFilter BuildFilterCriteria()
			{
				// Unlike the filename/line node, this builds a filter whenever the edit form
				// exists, even if no topics are selected.
				ILogFilter filter = null;
				EditForm editForm = m_editForm as EditForm;
				if (editForm != null)
				{
					LogFilterOnTopicName logFilterOnTopicName = new LogFilterOnTopicName();
					logFilterOnTopicName.enabled = editForm.m_EnableThisFilter.Checked;

					StringVector_t topicNames = new StringVector_t();
					foreach (ListViewItem item in editForm.listSelectedTopics.Items)
					{
						// Uses each item's current text, including names typed or changed through
						// label editing, such as wildcard entries.
						topicNames.Add(item.Text);
					} 

					logFilterOnTopicName.topic_names = topicNames;
					filter = logFilterOnTopicName;

					// The enable flag was set before inversion, so any wrapper from invert_filter
					// encloses an already-configured filter.
					if (filter != null && editForm.m_InvertThisFilter.Checked)
					{
						filter = FilterConfigDlg.invert_filter(filter);
					}
				} 

				return filter;			
			} // end of BuildFilterCriteria

			/// <summary>
			/// Same early-return rules as the other nodes: null input, a non-topic filter, or a
			/// foreign edit form leaves the panel untouched.
			/// </summary>
			public override void LoadFilterCriteria(ILogFilter filterCriteria)
			{
				if (filterCriteria == null)
				{
					return;
				}

				LogFilterOnTopicName logFilterOnTopicName = filterCriteria as LogFilterOnTopicName;
				if (logFilterOnTopicName == null)
				{
					return;
				}
		
				EditForm editForm = m_editForm as EditForm;
				if (editForm == null)
				{
					return;
				}

				editForm.m_EnableThisFilter.Checked = logFilterOnTopicName.is_enabled();

				if (editForm.m_EnableThisFilter.Checked == false)
				{
					NodeFont = FilterConfigDlg.GetStrikeoutFont();
				}

				StateImageIndex = editForm.m_EnableThisFilter.Checked ? FilterConfigDlg.STATE_IMAGE_CHECKED : FilterConfigDlg.STATE_IMAGE_UNCHECKED;
				ImageIndex = editForm.m_InvertThisFilter.Checked ? FilterConfigDlg.IMAGE_EXCLUDE_FILTER : FilterConfigDlg.IMAGE_INCLUDE_FILTER;
				SelectedImageIndex = ImageIndex;

				// Both lists are cleared first, so a reload replaces what the constructor or an
				// earlier load put there.
				editForm.listSelectedTopics.Items.Clear();
                editForm.listAllTopics.Items.Clear();

                StringVector_t topicNames = new StringVector_t();
				logFilterOnTopicName.get_topic_names(topicNames);
				foreach (string topicName in topicNames)
				{
					editForm.listSelectedTopics.Items.Add(topicName);
				}

				bool itemIsInTheSelectedItems = false;
				// Adds each known topic to the all-topics list unless the selected list holds
				// exactly the same text. Example: known {A, B, C} and filter {B, X*} give selected
				// {B, X*} and all {A, C}.
				foreach (string topic in this.m_TraceTopics)
				{
					itemIsInTheSelectedItems = false; 
					foreach (ListViewItem item in editForm.listSelectedTopics.Items)
					{
						if (item.Text == topic)
						{
							itemIsInTheSelectedItems = true;
							break;
						}
					}
					if (itemIsInTheSelectedItems == false)
					{
						editForm.listAllTopics.Items.Add(topic);
					}
				}

				// Refreshes the caption from the loaded selection.
				editForm.SetNodeText();
			} // end LoadFilterCriteria

			/// <summary>
			/// No need to validate anything in this case.
			/// </summary>
			/// <returns>true (always)</returns>
			public override bool validate(ref string strCustomMessage) { return true; }

			public class EditForm : IDisplayEditBase
			{
				/// <summary>
				/// Builds the topic panel: a selected list on top, Add/Del buttons beneath it, and
				/// the all-topics list filling the rest.
				/// </summary>
				public EditForm(IDisplayTreeNode treeNode)
					: base(treeNode)
			{
				SuspendLayout();

				m_EditFormLabel.Text = "Topic Settings";

				this.labelSelectedTopics = new System.Windows.Forms.Label();
				this.labelSelectedTopics.AutoSize = true;
				this.labelSelectedTopics.Name = "labelSelectedTopics";
				this.labelSelectedTopics.Left = this.m_EnableThisFilter.Left;
				this.labelSelectedTopics.Top = this.m_InvertThisFilter.Bottom + 6;
				this.labelSelectedTopics.Width = 170;
				this.labelSelectedTopics.Height = 17;
				this.labelSelectedTopics.Visible = true;
				this.labelSelectedTopics.Text = "&Selected Topics: (use '*' to wildcard the subsystem name)";
				this.labelSelectedTopics.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
				this.labelSelectedTopics.TabIndex = 10;

				this.listSelectedTopics = new System.Windows.Forms.ListView();
				this.listSelectedTopics.Name = "listSelectedTopics";
				this.listSelectedTopics.View = System.Windows.Forms.View.Details;
				this.listSelectedTopics.Left = this.labelSelectedTopics.Left;
				this.listSelectedTopics.Top = this.labelSelectedTopics.Bottom + 3;
                this.listSelectedTopics.Height = 85;
				// Stretches to 6 pixels short of the client area's right edge. Right anchoring
				// keeps that gap on resize.
				this.listSelectedTopics.Width = ClientSize.Width - this.listSelectedTopics.Left - 6;
				this.listSelectedTopics.Visible = true;
				// Ascending sort means indices follow alphabetical order, and new items land at
				// their sorted position rather than at the end.
				this.listSelectedTopics.Sorting = System.Windows.Forms.SortOrder.Ascending;
				this.listSelectedTopics.TabStop = true;
				this.listSelectedTopics.TabIndex = 11;
				this.listSelectedTopics.MultiSelect = true;
                this.listSelectedTopics.HideSelection = false;  
				this.listSelectedTopics.FullRowSelect = true;
				this.listSelectedTopics.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
				this.listSelectedTopics.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
				// Both lists share one handler that keeps their single column as wide as the
				// control.
				this.listSelectedTopics.SizeChanged += new System.EventHandler(this.list_SizeChanged);
				this.listSelectedTopics.DoubleClick += new System.EventHandler(this.listSelectedTopics_DoubleClick);

                //*** Allowing label edit for the TreeNodeTopicName control
				this.listSelectedTopics.LabelEdit = true;                                                                                   //*** add label editing feature         
                this.listSelectedTopics.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(listSelectedTopics_AfterLabelEdit);//*** for the list on the right.

				// A single header-less column sized to the list, so each topic occupies a full
				// row.
				this.listSelectedTopics.Columns.Add("Topics", listSelectedTopics.Width);

				this.buttonAdd = new System.Windows.Forms.Button();
				this.buttonAdd.Name = "buttonAdd";
				this.buttonAdd.Width = 60;
				this.buttonAdd.Top = this.listSelectedTopics.Bottom + 3;
				// Add sits at a fixed x of 150, and Del is placed 6 pixels to its right.
				this.buttonAdd.Left = 150;
				this.buttonAdd.Height = 25;
				this.buttonAdd.Visible = true;
				this.buttonAdd.Text = "&Add";
				this.buttonAdd.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
				this.buttonAdd.TabStop = true;
				this.buttonAdd.TabIndex = 12;
				this.buttonAdd.Click += new System.EventHandler(this.buttonAddTopic_Click);

				this.buttonDel = new System.Windows.Forms.Button();
				this.buttonDel.Name = "buttonDel";
				this.buttonDel.Width = 60;
				this.buttonDel.Top = this.buttonAdd.Top;
				this.buttonDel.Left = this.buttonAdd.Right + 6;
				this.buttonDel.Height = 25;
				this.buttonDel.Visible = true;
				this.buttonDel.Text = "&Del";
				this.buttonDel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
				this.buttonDel.TabStop = true;
				this.buttonDel.TabIndex = 13;
				this.buttonDel.Click += new System.EventHandler(this.buttonDelTopic_Click);

				this.labelAllTopics = new System.Windows.Forms.Label();
				this.labelAllTopics.Name = "labelAllTopics";
				this.labelAllTopics.Width = 100;
				this.labelAllTopics.Height = 17;
				this.labelAllTopics.Left = this.labelSelectedTopics.Left;
				// Works out to buttonDel.Bottom - 17. The 17-high label therefore ends level with
				// the buttons' bottom edge, 3 pixels above the all-topics list.
				this.labelAllTopics.Top = this.buttonDel.Bottom + 3 - this.labelAllTopics.Height - 3;
				this.labelAllTopics.Visible = true;
				this.labelAllTopics.Text = "A&ll Topics:";
				this.labelAllTopics.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
				this.labelAllTopics.TabIndex = 14;

				this.listAllTopics = new System.Windows.Forms.ListView();
				this.listAllTopics.Name = "listAllTopics";
				this.listAllTopics.View = System.Windows.Forms.View.Details;
				this.listAllTopics.Left = this.listSelectedTopics.Left;
				this.listAllTopics.Top = this.buttonDel.Bottom + 3;
				// Fills the rest of the client area down to a 6-pixel bottom margin. The all-sides
				// anchor lets this list absorb any form resizing.
				this.listAllTopics.Height = this.ClientSize.Height - 6 - this.listAllTopics.Top;
				this.listAllTopics.Width = ClientSize.Width - 6 - this.listAllTopics.Left;
				this.listAllTopics.Visible = true;
				this.listAllTopics.Sorting = System.Windows.Forms.SortOrder.Ascending;
				this.listAllTopics.TabStop = true;
				this.listAllTopics.TabIndex = 15;
				this.listAllTopics.MultiSelect = true;
                this.listAllTopics.HideSelection = false;           
				this.listAllTopics.FullRowSelect = true;
				this.listAllTopics.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
				this.listAllTopics.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
				this.listAllTopics.SizeChanged += new System.EventHandler(this.list_SizeChanged);
				this.listAllTopics.DoubleClick += new System.EventHandler(this.listAllTopics_DoubleClick);

				this.listAllTopics.Columns.Add("Topics", listAllTopics.Width);

				this.Controls.Add(this.labelSelectedTopics);
                this.Controls.Add(this.listSelectedTopics);
                this.Controls.Add(this.buttonAdd);
                this.Controls.Add(this.buttonDel);
                this.Controls.Add(this.labelAllTopics);
				this.Controls.Add(this.listAllTopics);
				this.ResumeLayout(false);
				this.PerformLayout();

				// Starts with every known topic in the all-topics list. LoadFilterCriteria later
				// clears and rebuilds both lists.
				foreach (string element in ((TreeNodeTopicName)m_treeNode).m_TraceTopics)
				{
					listAllTopics.Items.Add(element);
				}

			if (this.listSelectedTopics.ContextMenuStrip == null)
				{
					this.listSelectedTopics.ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
				}

				// The Opening handler addresses menu items by position 0, 1 and 2, so Insert,
				// Delete and Edit must be added in exactly this order.
				this.listSelectedTopics.ContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.selectedTopics_ContextMenuStrip_Opening);

				ToolStripMenuItem itemInsert = (ToolStripMenuItem)this.listSelectedTopics.ContextMenuStrip.Items.Add("&Insert", null, new System.EventHandler(this.selectedTopics_Insert));
                itemInsert.ShowShortcutKeys = true;
                // ShortcutKeyDisplayString only shows the key text in the menu. The Ins, Del and
                // Space keys actually work through the KeyUp handler.
                itemInsert.ShortcutKeyDisplayString = "Ins";
				ToolStripMenuItem itemDelete = (ToolStripMenuItem)this.listSelectedTopics.ContextMenuStrip.Items.Add("&Delete", null, new System.EventHandler(this.selectedTopics_Delete));
                itemDelete.ShowShortcutKeys = true;
                itemDelete.ShortcutKeyDisplayString = "Del";
                ToolStripMenuItem itemEdit = (ToolStripMenuItem)this.listSelectedTopics.ContextMenuStrip.Items.Add("&Edit", null, new System.EventHandler(this.selectedTopics_Edit));
                itemEdit.ShowShortcutKeys = true;
                itemEdit.ShortcutKeyDisplayString = "Space";
				this.listSelectedTopics.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listSelectedTopics_KeyUp);

				// The caption is refreshed once the panel's window handle exists.
				this.HandleCreated += new System.EventHandler(EditForm_HandleCreated);
				} // End of EditForm constructor

				/// <summary>
				/// Focus starts in the all-topics list, ready for selecting and pressing Add.
				/// </summary>
				public override void setFocusToDefaultControl()
				{
					this.listAllTopics.Focus();
				}

				private void EditForm_HandleCreated(object sender, EventArgs e)
				{
					SetNodeText(); 
				}

				/// <summary>
				/// Keeps the column 10 pixels narrower than the list.
				/// </summary>
				private void list_SizeChanged(object sender, EventArgs e)
				{
					ListView resizedControl = sender as ListView;                                                                                                                      
					if (resizedControl != null && resizedControl.Columns.Count > 0)
					{
						resizedControl.Columns[0].Width = resizedControl.Width - 10;
					}
				}

				/// <summary>
				/// Moves every selected item from the all-topics list to the selected list. Because
				/// each removal shrinks SelectedIndices, the loop always takes the first remaining
				/// selected index until none are left.
				/// </summary>
				private void buttonAddTopic_Click(System.Object sender, System.EventArgs e)
				{
					int index = -1;
					while (this.listAllTopics.SelectedIndices.Count > 0)
					{
						index = listAllTopics.SelectedIndices[0];
						this.listSelectedTopics.Items.Add(this.listAllTopics.Items[index].Text);
						this.listAllTopics.Items.RemoveAt(index);
					}
					// Clamps the last removed position to the shrunk list. Example: in [A,B,C,D]
					// with B and D selected, B moves, then D moves from index 2. The list becomes
					// [A,C], min(2,1) = 1, so C gets selected. With nothing selected, index stays
					// -1 and nothing is selected.
					index = System.Math.Min(index, this.listAllTopics.Items.Count - 1);
					if (index > -1)
					{
						this.listAllTopics.Items[index].Selected = true;
					}

					SetNodeText();
				} // End of buttonAddTopic_Click(System.Object sender, System.EventArgs e)

				private void buttonDelTopic_Click(System.Object sender, System.EventArgs e)
				{
					int index = -1;
					while (this.listSelectedTopics.SelectedIndices.Count > 0)
					{
						index = this.listSelectedTopics.SelectedIndices[0];
						// Removed topics always go back to the all-topics list, including typed
						// names such as wildcards that were never among the known trace topics.
						this.listAllTopics.Items.Add(this.listSelectedTopics.Items[index].Text);
						this.listSelectedTopics.Items.RemoveAt(index);
					}
					index = System.Math.Min(index, this.listSelectedTopics.Items.Count - 1);
					if (index > -1)
					{
						this.listSelectedTopics.Items[index].Selected = true;
					}

					SetNodeText();
				} // End of buttonDelTopic_Click(System.Object sender, System.EventArgs e)

				/// <summary>
				/// Double-clicking a selected topic removes it, the same as pressing Del.
				/// </summary>
				private void listSelectedTopics_DoubleClick(System.Object sender, System.EventArgs e)
				{
					buttonDelTopic_Click(sender, new System.EventArgs());
				} // End of listSelectedTopics_DoubleClick(System.Object sender, System.EventArgs e)

                //*** Label editing feature for the TreeNodeTopicName control just for the 
                //***                                                                  list on the right.
				private void listSelectedTopics_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
				{
					//*** need the text in the item to be updated before calling SetNodeText().                  //*** then call the SetNodeText() method 
					//*** doing this will allow us to update the tree node (the node that is listed on the left   //*** using BeginInvoke awaits until this 
					//*** side of the form) so that we have the most recent text when we update the parent's      //*** function returns and this event to 
					//*** text string.                                                                            //*** resume.
					this.BeginInvoke((MethodInvoker)(SetNodeText));   
				} // End of listSelectedTopics_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)

				/// <summary>
				/// Double-clicking a topic in the all-topics list adds it, the same as pressing
				/// Add.
				/// </summary>
				private void listAllTopics_DoubleClick(System.Object sender, System.EventArgs e)
				{
					buttonAddTopic_Click(sender, new System.EventArgs());          
				} // End of listAllTopics_DoubleClick(System.Object sender, System.EventArgs e)

				/// <summary>
				/// Delete and Edit are enabled only with exactly one selected item. The Delete key
				/// and the Del button still handle several selected items at once.
				/// </summary>
				private void selectedTopics_ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
				{
					System.Windows.Forms.ContextMenuStrip cms = sender as System.Windows.Forms.ContextMenuStrip;

					cms.Items[0].Enabled = true;	//insert always enabled
					cms.Items[1].Enabled = this.listSelectedTopics.SelectedItems.Count == 1;	//Delete
					cms.Items[2].Enabled = this.listSelectedTopics.SelectedItems.Count == 1;	//Edit
				}

				/// <summary>
				/// Handled on key release. Delete passes the Del button as sender so the same
				/// move-back logic runs.
				/// </summary>
				private void listSelectedTopics_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
				{
					if (e.KeyCode == System.Windows.Forms.Keys.Insert)
					{
						this.selectedTopics_Insert(sender, e);
					}
					else if (e.KeyCode == System.Windows.Forms.Keys.Delete)
					{
						this.buttonDelTopic_Click(this.buttonDel, new System.EventArgs());
					}
					else if (e.KeyCode == System.Windows.Forms.Keys.Space)
					{
						this.selectedTopics_Edit(sender, e);
					}
				}

				/// <summary>
				/// Clears the selection, adds an empty item and opens its label editor. LabelEdit
				/// is enabled in the constructor, which BeginEdit needs.
				/// </summary>
				private void selectedTopics_Insert(object sender, System.EventArgs e)
				{
                    System.Windows.Forms.ListViewItem selectedTopicsListViewItem = null;

					this.listSelectedTopics.SelectedItems.Clear();
					// With ascending sorting, the empty text sorts ahead of every named topic, so
					// the new item appears at the top.
					selectedTopicsListViewItem = this.listSelectedTopics.Items.Add("");
					selectedTopicsListViewItem.BeginEdit();
				}

				/// <summary>
				/// Edits only when exactly one item is selected, matching the menu's enable rule.
				/// </summary>
				private void selectedTopics_Edit(object sender, System.EventArgs e)
				{
					if (this.listSelectedTopics.SelectedItems.Count == 1)
					{
						this.listSelectedTopics.SelectedItems[0].BeginEdit();
					}
				}

				/// <summary>
				/// Checks the single-selection rule again, in case the handler runs without the
				/// menu's enable state.
				/// </summary>
				private void selectedTopics_Delete(object sender, System.EventArgs e)
				{
					if (this.listSelectedTopics.SelectedItems.Count == 1)
					{
						this.buttonDelTopic_Click(this.buttonDel, new System.EventArgs());
					}
				}

				/// <summary>
				/// Writes Topic for no items, Topic: for one, and Topics: for several, then each
				/// name in quotes. Example: two items A and B give Topics: "A", "B",
				/// </summary>
				internal void SetNodeText()
				{ 
					StringBuilder sb = new StringBuilder();
					sb.Append("Topic");
					switch (listSelectedTopics.Items.Count)
					{
						case 1:
							sb.Append(": ");
							break;
						case 0:  // Do nothing!
							break;
						default:
							sb.Append("s: ");
							break;
					}
					foreach (ListViewItem item in this.listSelectedTopics.Items)
					{
						sb.Append("\"");
						sb.Append(item.Text);
						sb.Append("\", ");
					} 
					m_treeNode.Text = sb.ToString();
				} // End of SetNodeText()

				/// <summary>
				/// These controls are internal so TreeNodeTopicName can fill and read both lists
				/// directly.
				/// </summary>
				internal ListView listAllTopics;
				internal ListView listSelectedTopics;
				internal Label labelSelectedTopics;
				internal Label labelAllTopics;
				internal Button buttonAdd;
				internal Button buttonDel;
			} //*** EditForm class

		} // End of TreeNodeTopicName class

		/// <summary>
		/// TreeNode for filtering on Topic @ Level
		/// </summary>
		partial class TreeNodeTopicLevel : IDisplayTreeNode
		{
			/// <summary>
			/// Same type as TreeNodeTopicName.m_TraceTopics. Being internal, it can be read by
			/// other code within the dialog.
			/// </summary>
			internal string[] m_TraceTopics;
		} // End of class TreeNodeTopicLevel : IDisplayTreeNode
		#endregion //*** End of TreeNode classes
	} // end of FilterConfigDlg class
}
