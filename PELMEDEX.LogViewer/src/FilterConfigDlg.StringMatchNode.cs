/*
 * Builds the edit panels that filter tree nodes show in the filter configuration dialog. One is a
 * string-match panel: a checkable list of search strings, where each row carries a regex flag and
 * a case flag. Another is a base for nodes whose filter is edited as a semicolon-separated text
 * list. Both sit on a shared base panel holding the enable and invert checkboxes. A node copies an
 * existing filter into its panel through LoadFilterCriteria, and the user edits it with buttons,
 * keys, context menus and cell popups. validate then builds trial filter objects so that
 * construction errors come back as a message. The panels keep the tree node's caption, strikeout
 * font and images in step with what the user changes, and row flags live only as the literal
 * subitem texts "Yes" and "No".
 */
using System;
namespace PELMEDEX.LogViewer
{
	/// <summary>
	/// Summary description for FilterConfigDlg.
	/// </summary>
	public partial class FilterConfigDlg : System.Windows.Forms.Form
	{
    #region TreeNodeX

    /// <summary>Tree node to handle string filtration support.</summary>
    private partial class TreeNodeStringMatch : IDisplayTreeNode
    {
      /// <summary>
      /// Edit form for user input of string filtration criteria.
      /// </summary>
      public class EditForm : IDisplayEditBase
      {
        #region Controls created in constructor

        /// <summary>
        /// The enclosing node's LoadFilterCriteria writes to the list and checkboxes directly, so
        /// these fields need at least internal access.
        /// </summary>
        internal System.Windows.Forms.Button buttonAddSearchString;
        internal System.Windows.Forms.Button buttonDelSearchString;
        internal System.Windows.Forms.ListView listSearchStrings1;
        internal System.Windows.Forms.CheckBox checkUseFunctionName;
        internal System.Windows.Forms.CheckBox checkIgnoreInvalidSeq;
        internal System.Windows.Forms.ToolTip addToolTip;
        internal System.Windows.Forms.ToolTip delToolTip;

        #endregion Controls created in constructor

        /// <summary>
        /// Edit form, displayed in the secondary split container of 
        /// the main form, for editing of the string filter properties.
        /// </summary>
        /// <param name="treeNode">Tree node parent.</param>
        public EditForm(IDisplayTreeNode treeNode) : base(treeNode)
        {
          // Column widths depend on the list's final client size, so sizing waits until the window
          // handle exists.
          HandleCreated += EditForm_HandleCreated;

          // Layout is suspended while each child control is positioned relative to the base
          // panel's checkboxes and to one another.
          this.SuspendLayout();
          ClientSize = new System.Drawing.Size(709, 340);
          m_EditFormLabel.Text = "String Match Settings";
          // Supplies the add and delete button images from the FilterConfigDlg resources.
          System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FilterConfigDlg));

          //
          // listSearchStrings
          //
          listSearchStrings1 = new System.Windows.Forms.ListView();
          listSearchStrings1.Name = "listSearchStrings";
          // The list starts 12 pixels under the base panel's invert checkbox and fills the rest of
          // the panel. With ClientSize 709x340, its height is 340 - 9 - Top and its width is 709 -
          // 9 - Left. The four-way anchor keeps it filling the panel on later resizes.
          listSearchStrings1.Top = m_InvertThisFilter.Bottom + 12;
          listSearchStrings1.Left = m_InvertThisFilter.Left;
          listSearchStrings1.Height = ClientSize.Height - 6 - listSearchStrings1.Top - 3;
          listSearchStrings1.Width = ClientSize.Width - 6 - 03 - listSearchStrings1.Left;
          listSearchStrings1.Visible = true;
          listSearchStrings1.View = System.Windows.Forms.View.Details;
          listSearchStrings1.HideSelection = false;
          listSearchStrings1.TabStop = true;
          listSearchStrings1.TabIndex = 14;
          listSearchStrings1.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
          listSearchStrings1.MouseUp += listSearchStrings_MouseUp;
          listSearchStrings1.KeyPress += listSearchStrings_KeyPress;
          listSearchStrings1.KeyUp += listSearchStrings_KeyUp;
          listSearchStrings1.AfterLabelEdit += listSearchStrings1_AfterLabelEdit;
          // Column 0 holds the search text; columns 1 and 2 hold "Yes"/"No" for regex and case
          // sensitivity. Every handler reads these through SubItems[1] and SubItems[2], and
          // post_create_size_columns replaces these starting widths.
          listSearchStrings1.Columns.Add("Strings", 20, System.Windows.Forms.HorizontalAlignment.Left);
          listSearchStrings1.Columns.Add("Regular Expression", 80, System.Windows.Forms.HorizontalAlignment.Left);
          listSearchStrings1.Columns.Add("Case Sensitive", 80, System.Windows.Forms.HorizontalAlignment.Left);
          listSearchStrings1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
          listSearchStrings1.CheckBoxes = true;
          listSearchStrings1.LabelEdit = true;
          // Owner drawing lets DrawSubItem paint a small arrow in the flag columns. The header and
          // column 0 still use default drawing.
          listSearchStrings1.OwnerDraw = true;
          listSearchStrings1.DrawSubItem += listSearchStrings1_DrawSubItem;
          listSearchStrings1.DrawColumnHeader += listSearchStrings1_DrawListViewColumnHeader;
          listSearchStrings1.DrawItem += listSearchStrings1_DrawItem;
          //
          // buttonDelSearchString
          //
          buttonDelSearchString = new System.Windows.Forms.Button();
          buttonDelSearchString.Name = "buttonDelSearchString";
          buttonDelSearchString.Height = 25;
          buttonDelSearchString.Width = 25;
          // The delete button sits 3 pixels above the list, flush with its right edge, and the add
          // button is then placed 3 pixels to the left of it.
          buttonDelSearchString.Top = listSearchStrings1.Top - 3 - buttonDelSearchString.Height;
          buttonDelSearchString.Left = listSearchStrings1.Right - buttonDelSearchString.Width;
          buttonDelSearchString.Visible = true;
          buttonDelSearchString.ImageList = new System.Windows.Forms.ImageList();
          // Cyan is registered as the transparent color of the button image.
          buttonDelSearchString.ImageList.Images.Add((System.Drawing.Image)(resources.GetObject("misc_del.Image")), System.Drawing.Color.Cyan);
          buttonDelSearchString.ImageIndex = 0;
          buttonDelSearchString.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
          buttonDelSearchString.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
          buttonDelSearchString.TabStop = true;
          buttonDelSearchString.TabIndex = 13;
          buttonDelSearchString.UseVisualStyleBackColor = true;
          buttonDelSearchString.Click += buttonDelSearchString_Click;
          //
          // buttonAddSearchString
          //
          buttonAddSearchString = new System.Windows.Forms.Button();
          buttonAddSearchString.Name = "buttonAddSearchString";
          buttonAddSearchString.Width = 25;
          buttonAddSearchString.Height = 25;
          buttonAddSearchString.Top = buttonDelSearchString.Top;
          buttonAddSearchString.Left = buttonDelSearchString.Left - 3 - buttonAddSearchString.Width;
          buttonAddSearchString.Visible = true;
          buttonAddSearchString.ImageList = new System.Windows.Forms.ImageList();
          buttonAddSearchString.ImageList.Images.Add((System.Drawing.Image)(resources.GetObject("misc_add.Image")), System.Drawing.Color.Cyan);
          buttonAddSearchString.ImageIndex = 0;
          buttonAddSearchString.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
          buttonAddSearchString.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
          buttonAddSearchString.TabStop = true;
          buttonAddSearchString.TabIndex = 12;
          buttonAddSearchString.Click += buttonAddSearchString_Click;
          //
          // checkUseFunctionName
          //
          checkUseFunctionName = new System.Windows.Forms.CheckBox();
          checkUseFunctionName.AutoSize = true;
          // The two option checkboxes form a second column to the right of the invert checkbox, on
          // the rows of the enable and invert checkboxes.
          checkUseFunctionName.Left = m_InvertThisFilter.Right + 15;
          checkUseFunctionName.Top = m_EnableThisFilter.Top;
          checkUseFunctionName.Name = "checkUseFunctionName";
          checkUseFunctionName.Size = new System.Drawing.Size(130, 17);
          checkUseFunctionName.TabIndex = 10;
          checkUseFunctionName.Text = "Include &Function Name";
          checkUseFunctionName.UseVisualStyleBackColor = true;
          checkUseFunctionName.Checked = true;
          //
          // checkIgnoreInvalidSeq
          //
          checkIgnoreInvalidSeq = new System.Windows.Forms.CheckBox();
          checkIgnoreInvalidSeq.AutoSize = true;
          checkIgnoreInvalidSeq.Left = checkUseFunctionName.Left;
          checkIgnoreInvalidSeq.Top = m_InvertThisFilter.Top;
          checkIgnoreInvalidSeq.Name = "checkIgnoreInvalidSeq";
          checkIgnoreInvalidSeq.Size = new System.Drawing.Size(130, 17);
          checkIgnoreInvalidSeq.TabIndex = 11;
          checkIgnoreInvalidSeq.Text = "Ignore In&valid Encoding Chars";
          checkIgnoreInvalidSeq.UseVisualStyleBackColor = true;
          checkIgnoreInvalidSeq.Checked = false;
          this.Controls.Add(buttonAddSearchString);
          this.Controls.Add(buttonDelSearchString);
          this.Controls.Add(listSearchStrings1);
          this.Controls.Add(checkUseFunctionName);
          this.Controls.Add(checkIgnoreInvalidSeq);
          this.ResumeLayout(false);
          this.PerformLayout();

          //
          // context menu
          //
          listSearchStrings1.ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
          listSearchStrings1.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
          var contextItem = listSearchStrings1.ContextMenuStrip.Items.Add("Use &Regular Expression", null, toggleUseRegEx_Click) as System.Windows.Forms.ToolStripMenuItem;
          contextItem.ShowShortcutKeys = true;
          // ShortcutKeyDisplayString only labels the menu entry; the keys themselves are acted on
          // by listSearchStrings_KeyPress and listSearchStrings_KeyUp.
          contextItem.ShortcutKeyDisplayString = "R";
          contextItem = listSearchStrings1.ContextMenuStrip.Items.Add("Use &Case-sensitive Comparison", null, toggleUseCase_Click) as System.Windows.Forms.ToolStripMenuItem;
          contextItem.ShowShortcutKeys = true;
          contextItem.ShortcutKeyDisplayString = "C";
          contextItem = listSearchStrings1.ContextMenuStrip.Items.Add("&Delete", null, deleteThisItem_Click) as System.Windows.Forms.ToolStripMenuItem;
          contextItem.ShowShortcutKeys = true;
          contextItem.ShortcutKeyDisplayString = "Del";
          listSearchStrings1.ContextMenuStrip.Items.Add(new System.Windows.Forms.ToolStripSeparator());
          contextItem = listSearchStrings1.ContextMenuStrip.Items.Add("&Add Item", null, buttonAddSearchString_Click) as System.Windows.Forms.ToolStripMenuItem;
          contextItem.ShowShortcutKeys = true;
          contextItem.ShortcutKeyDisplayString = "Shift+Ins";

          addToolTip = new System.Windows.Forms.ToolTip();
          addToolTip.SetToolTip(buttonAddSearchString, "Add New Filter String");
          delToolTip = new System.Windows.Forms.ToolTip();
          delToolTip.SetToolTip(buttonDelSearchString, "Delete Filter String");
        } /* constructor */

        /// <summary>
        /// Runs as the list's context menu opens and decides whether the row commands apply. It
        /// stores the row under the mouse in the Tag of each row command, so their click handlers
        /// know which row to change. Over empty space it disables those commands and clears their
        /// check marks, leaving only Add Item usable.
        /// </summary>
        private void ContextMenuStrip_Opening(Object sender, System.ComponentModel.CancelEventArgs e)
        {
          if(!(sender is System.Windows.Forms.ContextMenuStrip))
            return;
          var menu = sender as System.Windows.Forms.ContextMenuStrip;
          // Control.MousePosition is in screen coordinates, so it is converted to the list's
          // client coordinates before hit-testing.
          var hitTest = listSearchStrings1.HitTest(listSearchStrings1.PointToClient(System.Windows.Forms.Control.MousePosition));
          if(hitTest.Item == null) // no item in the list was clicked, just disable the menu items then
          {
            menu.Items[0].Enabled = false;
            menu.Items[1].Enabled = false;
            menu.Items[2].Enabled = false;
            (menu.Items[0] as System.Windows.Forms.ToolStripMenuItem).Checked = false;
            (menu.Items[1] as System.Windows.Forms.ToolStripMenuItem).Checked = false;
            return;
          }
          menu.Items[0].Enabled = true;
          menu.Items[1].Enabled = true;
          menu.Items[2].Enabled = true;
          // The Tag is the only link from a menu click back to its row; toggleUseRegEx_Click,
          // toggleUseCase_Click and deleteThisItem_Click read it.
          menu.Items[0].Tag = hitTest.Item;
          menu.Items[1].Tag = hitTest.Item;
          menu.Items[2].Tag = hitTest.Item;
          (menu.Items[0] as System.Windows.Forms.ToolStripMenuItem).Checked = hitTest.Item.SubItems[1].Text == "Yes";
          (menu.Items[1] as System.Windows.Forms.ToolStripMenuItem).Checked = hitTest.Item.SubItems[2].Text == "Yes";
        }

        private void EditForm_HandleCreated(Object sender, EventArgs e)
        {
          // BeginInvoke queues the column sizing behind the handle creation that is still under
          // way, so the list's client width is settled when it runs.
          BeginInvoke(new System.Windows.Forms.MethodInvoker(post_create_size_columns));
        }

        public override void setFocusToDefaultControl()
        {
          listSearchStrings1.Focus();
        }

        /// <summary>
        /// Starts a fresh empty row in label-edit mode, exactly as the add button does.
        /// </summary>
        public void post_user_create()
        { // for "new" items, because user clicked "+"
          buttonAddSearchString_Click(buttonAddSearchString, new EventArgs());
        }

        /// <summary>
        /// Removes only the row the context menu was opened on, as stored in the menu item's Tag by
        /// ContextMenuStrip_Opening, whatever else is selected.
        /// </summary>
        private void deleteThisItem_Click(Object sender, EventArgs e)
        {
          if(sender is System.Windows.Forms.ToolStripMenuItem) // it better be...
          {
            System.Windows.Forms.ToolStripMenuItem menu = sender as System.Windows.Forms.ToolStripMenuItem;
            System.Windows.Forms.ListViewItem item = menu.Tag as System.Windows.Forms.ListViewItem;
            listSearchStrings1.Items.Remove(item);
          }
        }

        /// <summary>
        /// Removes every selected row, then selects the row now at the lowest removed position.
        /// Example: five rows with rows 1 and 3 selected. selectNewIndex starts at 4. Removing 1
        /// lowers it to 1; old row 3 is now at 2, and removing it leaves 1. Row 1 (formerly 2) of
        /// the three left is selected. The node caption is then rebuilt.
        /// </summary>
        private void buttonDelSearchString_Click(Object sender, EventArgs e)
        {
          if(listSearchStrings1.SelectedIndices.Count > 0)
          {
            int selectNewIndex = listSearchStrings1.Items.Count - 1;
            // Index 0 of SelectedIndices is reread each pass because every removal shifts the
            // later indices and shrinks the selection.
            while(listSearchStrings1.SelectedIndices.Count > 0)
            {
              int i = listSearchStrings1.SelectedIndices[0];
              if(i != -1)
              {
                listSearchStrings1.Items.RemoveAt(i);
                selectNewIndex = Math.Min(i, selectNewIndex);
              }
            }
            if(listSearchStrings1.Items.Count > 0)
            {
              // Clamps when the removed rows were at the end. For example, deleting the last of
              // three rows leaves selectNewIndex 2, which becomes 1, the new last row.
              selectNewIndex = Math.Min(listSearchStrings1.Items.Count - 1, selectNewIndex);
              listSearchStrings1.Items[selectNewIndex].Selected = true;
            }
            SetNodeText();
          }
        }

        /// <summary>
        /// Clears the selection so only the new row ends up selected. The new row has empty text
        /// and both flags "No", which validate reads as a plain, case-insensitive match. It starts
        /// checked and in label-edit mode.
        /// </summary>
        private void buttonAddSearchString_Click(Object sender, EventArgs e)
        {
          listSearchStrings1.SelectedIndices.Clear();
          System.Windows.Forms.ListViewItem item = listSearchStrings1.Items.Add(string.Empty);
          // The names "Regex" and "Case" are what listSearchStrings_MouseUp tests to decide that a
          // click landed on a flag cell.
          item.SubItems.Add("No").Name = "Regex";
          item.SubItems.Add("No").Name = "Case";
          item.Selected = true;
          item.Checked = true;
          item.BeginEdit();
        }

        /// <summary>
        /// Rebuilds the tree node caption from the non-empty row texts, each quoted and followed by
        /// a comma and space. Example: rows "err", "" and "warn" give: String Match: "err", "warn",
        /// with the separator kept after the last entry. An empty list gives just "String Match".
        /// </summary>
        internal void SetNodeText()
        {
          System.Text.StringBuilder sb = new System.Text.StringBuilder();
          sb.Append("String Match");
          if(listSearchStrings1.Items.Count > 0)
          {
            sb.Append(": ");
            foreach(System.Windows.Forms.ListViewItem item in listSearchStrings1.Items)
            {
              if(!string.IsNullOrEmpty(item.Text))
              {
                sb.Append("\"");
                sb.Append(item.Text);
                sb.Append("\", ");
              }
            }
          }
          m_treeNode.Text = sb.ToString();
        } /* SetNodeText */

        private void post_create_size_columns()
        {
          // Column 0 takes the width the two fixed 80-pixel flag columns leave over; a 700-pixel
          // client width gives 700 - 2 - 160 = 538.
          listSearchStrings1.Columns[0].Width = listSearchStrings1.ClientSize.Width - 2 - 80 - 80;
          listSearchStrings1.Columns[1].Width = 80;
          listSearchStrings1.Columns[2].Width = 80;
        }

        private void listSearchStrings1_DrawListViewColumnHeader(Object sender, System.Windows.Forms.DrawListViewColumnHeaderEventArgs e)
        {
          e.DrawDefault = true;
        }

        private void listSearchStrings1_DrawItem(Object sender, System.Windows.Forms.DrawListViewItemEventArgs e)
        {
          // Paints the row background only when the item has some state flag set. Row text and
          // checkboxes come from DrawSubItem, which leaves column 0 to default drawing.
          if(e.State != 0)
          {
            e.DrawBackground();
          }
        }

        private void listSearchStrings1_DrawSubItem(Object sender, System.Windows.Forms.DrawListViewSubItemEventArgs e)
        { // for Regex & Case column(s)
          // Column 0, and any flag column narrower than 20 pixels, is drawn by default, so the
          // arrow never crowds text in a narrow cell.
          if(e.ColumnIndex == 0 || e.Bounds.Width < 20)
          {
            e.DrawDefault = true;
            return;
          }
          // draw text on the left
          e.DrawText();
          // The arrow is a downward triangle 7 pixels wide and 4 tall, centred vertically. Its
          // points are (Right-17, mid-2), (Right-10, mid-2) and (Right-14, mid+2). It marks the
          // cell as clickable for the Yes/No popup.
          int top = (e.Bounds.Top + e.Bounds.Bottom) / 2;
          int i = 10; // space from the right edge
          e.Graphics.FillPolygon(System.Drawing.SystemBrushes.ControlText, new System.Drawing.Point[] 
                                  {
                                    new System.Drawing.Point(e.Bounds.Right - i - 7     , top - 2), 
                                    new System.Drawing.Point(e.Bounds.Right - i         , top - 2), 
                                    new System.Drawing.Point(e.Bounds.Right - i - 4     , top + 2),
                                  });
        }

        /// <summary>
        /// During this event the edited text is not yet stored in the item, so SetNodeText is
        /// queued with BeginInvoke to read the committed text. A null Label means the edit was
        /// cancelled, and the caption is left as is.
        /// </summary>
        private void listSearchStrings1_AfterLabelEdit(Object sender, System.Windows.Forms.LabelEditEventArgs e)
        {
          if(e == null || e.Label == null)
          { // canceled edit
            return;
          }
          BeginInvoke(new System.Windows.Forms.MethodInvoker(SetNodeText));
        }

        /// <summary>
        /// Shift+Insert adds a row. Delete with no modifier removes the selected rows; Delete
        /// combined with any modifier key is ignored here.
        /// </summary>
        private void listSearchStrings_KeyUp(Object sender, System.Windows.Forms.KeyEventArgs e)
        {
          if(e.Shift && e.KeyCode == System.Windows.Forms.Keys.Insert)
          { // new item
            buttonAddSearchString_Click(buttonAddSearchString, new EventArgs());
            e.Handled = true;
            return;
          }
          if(e.Modifiers == System.Windows.Forms.Keys.None && e.KeyCode == System.Windows.Forms.Keys.Delete)
          {
            buttonDelSearchString_Click(buttonDelSearchString, new EventArgs());
          }
        }

        private void listSearchStrings_KeyPress(Object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
          if(listSearchStrings1.SelectedItems.Count > 0)
          {
            switch(e.KeyChar)
            {
            case 'R':
            case 'r':
              foreach(System.Windows.Forms.ListViewItem item in listSearchStrings1.SelectedItems)
              {
                item.SubItems[1].Text = item.SubItems[1].Text == "Yes" ? "No" : "Yes"; // Regex
              }
              e.Handled = true;
              break;
            case 'C':
            case 'I':
            case 'c':
            case 'i':
              foreach(System.Windows.Forms.ListViewItem item in listSearchStrings1.SelectedItems)
              {
                item.SubItems[2].Text = item.SubItems[2].Text == "Yes" ? "No" : "Yes"; // Case
              }
              e.Handled = true;
              break;
            }
          }
        } /* listSearchStrings_KeyPress */

        /// <summary>
        /// A left click on a flag cell opens a Yes/No popup just below that cell, with the cell's
        /// current value checked. Both menu items carry the clicked subitem in their Tag. Cells in
        /// column 0 have no "Regex"/"Case" name, so they get no popup.
        /// </summary>
        private void listSearchStrings_MouseUp(Object sender, System.Windows.Forms.MouseEventArgs e)
        {
          if(e.Button == System.Windows.Forms.MouseButtons.Left)
          { // show hot spot
            System.Windows.Forms.ListViewHitTestInfo hitInfo = listSearchStrings1.HitTest(e.Location);
            if(hitInfo.Item != null)
            {
              if(hitInfo.SubItem.Name == "Regex" || hitInfo.SubItem.Name == "Case")
              {
                System.Windows.Forms.ContextMenuStrip cxMenu = new System.Windows.Forms.ContextMenuStrip();
                System.Windows.Forms.ToolStripMenuItem yesMenuItem = cxMenu.Items.Add("&Yes", null, toggleToYes_Click) as System.Windows.Forms.ToolStripMenuItem;
                yesMenuItem.Checked = hitInfo.SubItem.Text == "Yes";
                yesMenuItem.Tag = hitInfo.SubItem;
                System.Windows.Forms.ToolStripMenuItem noMenuItem = cxMenu.Items.Add("&No", null, toggleToNo_Click) as System.Windows.Forms.ToolStripMenuItem;
                noMenuItem.Checked = hitInfo.SubItem.Text == "No";
                noMenuItem.Tag = hitInfo.SubItem;
                cxMenu.Show(listSearchStrings1, hitInfo.SubItem.Bounds.X, hitInfo.SubItem.Bounds.Bottom);
              }
            }
          } // only left clicks for hot spot
        } /* listSearchStrings_MouseUp */

        private void toggleToYes_Click(Object sender, EventArgs e)
        {
          // The subitem arrives through the Tag set in listSearchStrings_MouseUp.
          System.Windows.Forms.ToolStripMenuItem mnuItem = sender as System.Windows.Forms.ToolStripMenuItem;
          System.Windows.Forms.ListViewItem.ListViewSubItem subItem = mnuItem.Tag as System.Windows.Forms.ListViewItem.ListViewSubItem;
          subItem.Text = "Yes";
        } /* toggleToYes_Click */

        private void toggleToNo_Click(Object sender, EventArgs e)
        {
          System.Windows.Forms.ToolStripMenuItem mnuItem = sender as System.Windows.Forms.ToolStripMenuItem;
          System.Windows.Forms.ListViewItem.ListViewSubItem subItem = mnuItem.Tag as System.Windows.Forms.ListViewItem.ListViewSubItem;
          subItem.Text = "No";
        } /* toggleToNo_Click */

        private void toggleUseRegEx_Click(Object sender, EventArgs e)
        {
          System.Windows.Forms.ToolStripMenuItem mnuItem = sender as System.Windows.Forms.ToolStripMenuItem;
          System.Windows.Forms.ListViewItem item = mnuItem.Tag as System.Windows.Forms.ListViewItem;
          // "No" becomes "Yes"; any other text becomes "No".
          item.SubItems[1].Text = item.SubItems[1].Text == "No" ? "Yes" : "No";
        } /* toggleUseRegEx_Click */

        private void toggleUseCase_Click(Object sender, EventArgs e)
        {
          System.Windows.Forms.ToolStripMenuItem mnuItem = sender as System.Windows.Forms.ToolStripMenuItem;
          System.Windows.Forms.ListViewItem item = mnuItem.Tag as System.Windows.Forms.ListViewItem;
          item.SubItems[2].Text = item.SubItems[2].Text == "No" ? "Yes" : "No";
        } /* toggleUseCase_Click */

        /// <summary>
        /// Checks only rows with text and with the regex flag on, whether or not the row is
        /// checked. Each such pattern is tried by constructing a LogFilterOnString with it. The
        /// first constructor exception ends the loop, returns false and puts that pattern and the
        /// exception text into strCustomMessage. With no regex rows, the result is true and the
        /// message is left untouched.
        /// </summary>
        public bool validate(ref string strCustomMessage)
        {
          bool blnOperationValid = true;
          string regExString = string.Empty;
          try
          {
            foreach(System.Windows.Forms.ListViewItem item in listSearchStrings1.Items)
            {
              if(!string.IsNullOrEmpty(item.Text))
              {
                // The flags come from the subitem texts: Regex "Yes" sets UseRegEx, and Case "No"
                // sets CaseInsensitive. LoadFilterCriteria applies the same mapping in reverse.
                LogFilterOnString.EMatchModeFlag mode = 0;
                if(item.SubItems[1].Text == "Yes")
                  mode |= LogFilterOnString.EMatchModeFlag.UseRegEx;
                if(item.SubItems[2].Text == "No")
                  mode |= LogFilterOnString.EMatchModeFlag.CaseInsensitive;
                if((mode & LogFilterOnString.EMatchModeFlag.UseRegEx) > 0)
                {
                  // The pattern is recorded before the constructor runs, so the catch block can
                  // name it in the message.
                  regExString = string.Empty;
                  regExString = item.Text;
                  LogFilterOnString test = new LogFilterOnString(regExString, mode, 0);
                }
              }
            }
          }
          catch(Exception ex)
          {
            blnOperationValid = false;
            // An empty recorded pattern is shown as "<null>" in the message.
            if(regExString == null || regExString == string.Empty)
              regExString = "<null>";
            strCustomMessage = string.Format("The string match filter definition is not complete. The regular expression \"{0}\" is illegal.\nThe extended error information is:\n{1}", regExString, ex.Message);
          }
          return blnOperationValid;
        } /* validate */
      } /* EditForm */ // ----------------------------------------------------------------------------

      /// <summary>
      /// Copies a saved string filter into the panel and the node's appearance. It returns without
      /// change when the filter is null, is not a LogFilterOnString, or the node has no EditForm.
      /// The icon follows the invert checkbox's current state, which this method does not set.
      /// </summary>
      public override void LoadFilterCriteria(ILogFilter filterCriteria)
      {
        if(filterCriteria == null)
          return;
        LogFilterOnString filter = filterCriteria as LogFilterOnString;
        if(filter == null)
          return;
        EditForm eForm = m_editForm as EditForm;
        if(eForm == null)
          return;
        eForm.m_EnableThisFilter.Checked = filterCriteria.is_enabled();
        if(!eForm.m_EnableThisFilter.Checked)
          NodeFont = GetStrikeoutFont();
        StateImageIndex = eForm.m_EnableThisFilter.Checked ? STATE_IMAGE_CHECKED : STATE_IMAGE_UNCHECKED;
        ImageIndex = eForm.m_InvertThisFilter.Checked ? IMAGE_EXCLUDE_FILTER : IMAGE_INCLUDE_FILTER;
        SelectedImageIndex = ImageIndex; // show checkmarks
        // Rows are appended to whatever the list already holds, and empty search strings are
        // skipped. CaseInsensitive maps back to "No" in the Case column, so a flag pair
        // round-trips through validate's mapping.
        StringFilterSpecVector_t v = new StringFilterSpecVector_t();
        filter.get_strings(v);
        foreach(StringFilterSpec sss in v)
        {
          if(!string.IsNullOrEmpty(sss.searchString))
          {
            System.Windows.Forms.ListViewItem item = eForm.listSearchStrings1.Items.Add(sss.searchString);
            string regexItem = (sss.flags & LogFilterOnString.EMatchModeFlag.UseRegEx) > 0 ? "Yes" : "No";
            string caseItem = (sss.flags & LogFilterOnString.EMatchModeFlag.CaseInsensitive) > 0 ? "No" : "Yes";
            item.SubItems.Add(regexItem).Name = "Regex";
            item.SubItems.Add(caseItem).Name = "Case";
            item.Checked = sss.enabled;
          }
        }
        // Selects the first row when the list has any rows. The block below then restores the two
        // format checkboxes from format_flags and rebuilds the caption.
        if(eForm.listSearchStrings1.Items.Count > 0)
          eForm.listSearchStrings1.Items[0].Selected = true;
        {
          LogFilterOnString.EMatchFormatFlag fFlags = filter.format_flags;
          eForm.checkUseFunctionName.Checked = (fFlags & LogFilterOnString.EMatchFormatFlag.eMatchFormatFlag_IncludeFuncName) > 0;
          eForm.checkIgnoreInvalidSeq.Checked = (fFlags & LogFilterOnString.EMatchFormatFlag.IgnoreInvalidSeq) > 0;
          eForm.SetNodeText();
        }
      } /* LoadFilterCriteria */
      public override bool validate(ref string strCustomMessage)
      {
        // Gives false when the node has no string-match EditForm, and otherwise the panel's own
        // result and message.
        return m_editForm != null && (m_editForm as EditForm) != null ? (m_editForm as EditForm).validate(ref strCustomMessage) : false;
      }

    } /* class TreeNodeStringMatch */

    private abstract partial class TreeNodeSemicolonSeparatedListBase : IDisplayTreeNode
    {
      /// <summary>
      /// Every list-based node starts captioned "[Unknown]", with its edit panel created
      /// immediately; the panel's textItems box holds the items.
      /// </summary>
      public TreeNodeSemicolonSeparatedListBase()
      {
        Text = "[Unknown]";
        m_editForm = new EditForm(this);
      }
      public abstract ILogFilter GetFilterObjectOnTheseItems(System.Collections.Generic.List<string> Items);
      /// <summary>
      /// Splits the text on ';', trims each piece and drops empty ones, so " a; ;b " yields ["a",
      /// "b"]. The derived class turns the items into a filter. The enable flag is then applied,
      /// and a non-null filter is wrapped by invert_filter when the invert box is checked. The
      /// result is null when there is no EditForm.
      /// </summary>
      public override ILogFilter BuildFilterCriteria()
      {
        ILogFilter filter = null;
        EditForm eform = m_editForm as EditForm;
        if(eform != null)
        {
          System.Collections.Generic.List<string> items = new System.Collections.Generic.List<string>();
          foreach(string itm in eform.textItems.Text.Split(';'))
          {
            string trimmed = itm.Trim();
            if(trimmed != string.Empty)
              items.Add(trimmed);
          }
          filter = GetFilterObjectOnTheseItems(items);
          set_enabled(filter, eform.m_EnableThisFilter.Checked);
          if(filter != null && eform.m_InvertThisFilter.Checked)
            filter = invert_filter(filter);
        }
        return filter;
      }
      public abstract string[] LoadItemsFromThisFilterObject(ILogFilter filterCriteria);
      public abstract void set_enabled(ILogFilter filterCriteria, bool enabled);
      public abstract bool is_enabled(ILogFilter filterCriteria);
      /// <summary>
      /// Joins the derived class's items with "; ". ["a", "b"] becomes "a; b", which
      /// BuildFilterCriteria splits back into the same list; an item that itself contains ';' would
      /// come back as two items. A null item array leaves the text box unchanged.
      /// </summary>
      public override void LoadFilterCriteria(ILogFilter filterCriteria)
      {
        if(filterCriteria == null)
          return;
        EditForm eForm = m_editForm as EditForm;
        if(eForm == null)
          return;
        eForm.m_EnableThisFilter.Checked = is_enabled(filterCriteria);
        if(!eForm.m_EnableThisFilter.Checked)
          NodeFont = GetStrikeoutFont();
        StateImageIndex = eForm.m_EnableThisFilter.Checked ? STATE_IMAGE_CHECKED : STATE_IMAGE_UNCHECKED;
        ImageIndex = eForm.m_InvertThisFilter.Checked ? IMAGE_EXCLUDE_FILTER : IMAGE_INCLUDE_FILTER;
        SelectedImageIndex = ImageIndex; // show checkmarks
        string[] items = LoadItemsFromThisFilterObject(filterCriteria);
        if(items != null)
        {
          System.Text.StringBuilder textList = new System.Text.StringBuilder();
          foreach(var itm in items)
          {
            if(textList.Length > 0)
              textList.Append("; ");
            textList.Append(itm);
          }
          eForm.textItems.Text = textList.ToString();
        }
      } /* LoadFilterCriteria */
      /// <summary>
      /// Parses the text exactly as BuildFilterCriteria does and builds a trial filter only to see
      /// whether the derived class throws. Any exception gives false with its message. A node
      /// without an EditForm counts as valid.
      /// </summary>
      public override bool validate(ref string strCustomMessage)
      {
        bool blnOperationValid = true;
        try
        {
          EditForm eForm = m_editForm as EditForm;
          if(eForm != null)
          {
            System.Collections.Generic.List<string> items = new System.Collections.Generic.List<string>();
            foreach(string itm in eForm.textItems.Text.Split(';'))
            {
              string trimmed = itm.Trim();
              if(trimmed != string.Empty)
                items.Add(trimmed);
            }
            ILogFilter test = GetFilterObjectOnTheseItems(items);
          }
        }
        catch(Exception ex)
        {
          blnOperationValid = false;
          strCustomMessage = string.Format("The semi-colon separated list is improperly formatted or contains some invalid items. The native exception is:\n{0}", ex.Message);
        }
        return blnOperationValid;
      }
    } // TreeNodeSemicolonSeparatedListBase
    /// <summary>
    /// Base of the edit panels. It fills its container and holds a caption label, an enable
    /// checkbox that starts checked, and an invert checkbox. Derived panels lay themselves out
    /// below m_InvertThisFilter, and its click handlers push checkbox changes onto m_treeNode's
    /// font and images.
    /// </summary>
    private abstract class IDisplayEditBase : System.Windows.Forms.Control
    {
      internal System.Windows.Forms.Label m_EditFormLabel;
      internal System.Windows.Forms.CheckBox m_EnableThisFilter;
      internal System.Windows.Forms.CheckBox m_InvertThisFilter;
      internal IDisplayTreeNode m_treeNode;
      public abstract void setFocusToDefaultControl();
      public IDisplayEditBase(IDisplayTreeNode treeNode)
      {
        this.Dock = System.Windows.Forms.DockStyle.Fill;
        this.Visible = true;
        m_treeNode = treeNode;
        BackColor = System.Drawing.SystemColors.Control; // avoid menu / title bar
        // create controls
        m_EditFormLabel = new System.Windows.Forms.Label();
        m_EditFormLabel.Name = "m_EditFormLabel";
        m_EditFormLabel.Left = 6;
        m_EditFormLabel.Top = 6;
        m_EditFormLabel.Width = 170;
        m_EditFormLabel.Height = 17;
        m_EditFormLabel.Visible = true;
        m_EditFormLabel.Text = "Filter Configuration";
        m_EditFormLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
        //
        // m_EnableThisFilter
        //
        m_EnableThisFilter = new System.Windows.Forms.CheckBox();
        m_EnableThisFilter.Name = "m_EnableThisFilter";
        // The enable checkbox is at (6, 30), and the invert checkbox goes 6 pixels below its
        // bottom: 30 + 17 + 6 = 53.
        m_EnableThisFilter.Location = new System.Drawing.Point(6, 30);
        m_EnableThisFilter.Visible = true;
        m_EnableThisFilter.Size = new System.Drawing.Size(140, 17);
        m_EnableThisFilter.Text = "&Enable This Filter";
        m_EnableThisFilter.Checked = true;
        m_EnableThisFilter.TabStop = true;
        m_EnableThisFilter.TabIndex = 0;
        //
        // m_InvertThisFilter
        //
        m_InvertThisFilter = new System.Windows.Forms.CheckBox();
        m_InvertThisFilter.Name = "m_InvertThisFilter";
        m_InvertThisFilter.Location = new System.Drawing.Point(m_EnableThisFilter.Left, m_EnableThisFilter.Bottom + 6);
        m_InvertThisFilter.Visible = true;
        m_InvertThisFilter.Size = new System.Drawing.Size(196, 17);
        m_InvertThisFilter.Text = "&Invert This Filter (Exclude Matches)";
        m_InvertThisFilter.TabStop = true;
        m_InvertThisFilter.TabIndex = 1;

        this.Controls.Add(m_EditFormLabel);
        this.Controls.Add(m_EnableThisFilter);
        this.Controls.Add(m_InvertThisFilter);
        m_EnableThisFilter.Click += m_EnableThisFilter_Click;
        m_InvertThisFilter.Click += m_InvertThisFilter_Click;
      }

      /// <summary>
      /// By the time Click is raised, Checked already holds the new value. A disabled filter gets
      /// the strikeout font; a null font falls back to the tree's font. The state image is
      /// rewritten only when it disagrees with the checkbox.
      /// </summary>
      internal void m_EnableThisFilter_Click(Object sender, EventArgs e)
      {
        if(m_treeNode == null)
          return;
        m_treeNode.NodeFont = m_EnableThisFilter.Checked ? null : GetStrikeoutFont();
        // The two equality operators evaluate left to right: whether the state image is "checked"
        // is compared with the checkbox.
        if(m_treeNode.StateImageIndex == STATE_IMAGE_CHECKED != m_EnableThisFilter.Checked)
        {
          m_treeNode.StateImageIndex = m_EnableThisFilter.Checked ? STATE_IMAGE_CHECKED : STATE_IMAGE_UNCHECKED;
        }
      }
      internal void m_InvertThisFilter_Click(Object sender, EventArgs e)
      {
        // The include and exclude icons swap with the invert box. SelectedImageIndex is kept
        // equal, so selecting the node does not change its icon.
        m_treeNode.ImageIndex = m_InvertThisFilter.Checked ? IMAGE_EXCLUDE_FILTER : IMAGE_INCLUDE_FILTER;
        m_treeNode.SelectedImageIndex = m_treeNode.ImageIndex;
      }
    } // IDisplayEditBase
    #endregion TreeNodeX
  }
}
