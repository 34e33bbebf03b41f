/*
 * Gives a WinForms TextBox find and find-again. search opens a modal dialog filled with the last
 * text, flags and history, saves what the user accepts, then passes control to search_again.
 * search_again scans from the caret, then selects and scrolls to the match, or beeps. The searcher
 * instance keeps the text and flags between calls, so find-again reuses them. When OK is pressed,
 * the dialog changes the shared history list in place. It refuses to close on a malformed regular
 * expression.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Media;
using System.Text.RegularExpressions;


namespace PELMEDEX.LogViewer
{
    public class SimpleTextSearcher
    {
        /// <summary>
        /// Last accepted search text. Empty means no search has been made yet, so search_again
        /// falls back to opening the dialog.
        /// </summary>
        private string m_searchLastText = string.Empty;
        /// <summary>
        /// Starts as eNone, so the first dialog offers a plain, case-insensitive search.
        /// </summary>
        private SearchFlags m_searchLastFlags;
        /// <summary>
        /// Passed by reference to each dialog, which reorders and trims it itself, so the history
        /// outlives every dialog.
        /// </summary>
        private List<string> m_searchPastStrings = new List<string>();

        private TextBox m_textBox;

        /// <summary>
        /// Bit values so both options can combine, e.g. eCaseSensitive | eRegularExpression gives
        /// 3.
        /// </summary>
        [Flags]
        public enum SearchFlags
        {
            eNone          = 0,
            eCaseSensitive = 1,
            eRegularExpression = 2
        }
        
        public SimpleTextSearcher(TextBox linkedTextBox)
        {
            m_textBox = linkedTextBox;
        }

        // search the textBox given a direction normally specified from an event handler
        public bool search(FilteredReader.EScanDirection direction)
        {
            // Bring up a custom find dialog to launch the search.
            SearchFindStringDialog dlg = new SearchFindStringDialog();
            // Filling the dialog with the previous state means reopening it shows the last text,
            // flags and direction.
            dlg.searchDirection = direction;
            dlg.searchText = m_searchLastText;
            dlg.modeFlags = m_searchLastFlags;
            dlg.pastStrings = m_searchPastStrings;
            
            // The following code steps up the tree of parent controls to find the form which is running.
            // This is done so the dialog (the found string dialog is used solely by this) will match in icon display to the main window.
            for (Control c = m_textBox.Parent; c != null; c = c.Parent)
            {
                if (c is System.Windows.Forms.Form)
                {
                    System.Windows.Forms.Form parentForm = c as System.Windows.Forms.Form;
                    // A form without an icon is skipped and the walk goes on to its parent. If no
                    // form has an icon, the dialog keeps its default.
                    if (parentForm.Icon != null)
                    {
                        dlg.Icon = parentForm.Icon;
                        break;
                    }
                }
            }

            // Cancel leaves all stored state as it was and returns false.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // The direction picked in the dialog replaces the caller's for this search only;
                // it is not stored.
                direction = dlg.searchDirection;
                m_searchLastText = dlg.searchText;
                m_searchLastFlags = dlg.modeFlags;

                // If the search string is valid, start the search with the new values.
                if (!String.IsNullOrEmpty(m_searchLastText))
                {
                    // The recursion ends here: search calls search_again only with non-empty text,
                    // and search_again calls back only when the text is empty.
                    return search_again(direction);
                }
            }

            // Also reached when the user accepts an empty string. The stored text is then empty,
            // so the next find-again reopens the dialog.
            return false;
        }

        /// <summary>
        /// Finds the stored text from the caret in the given direction. It selects the match and
        /// returns true, or beeps and returns false.
        /// </summary>
        public bool search_again(FilteredReader.EScanDirection direction)
        {
            // If 'find' has not been called, this is houses so everything works.
            if (String.IsNullOrEmpty(m_searchLastText))
            {
                return search(direction);
            }

            string text = m_textBox.Text;
            // After a hit the selection starts at the match, so the next search begins on it. The
            // index == start checks below step past it.
            var start = Math.Max(m_textBox.SelectionStart, 0);
            var index = -1;
            int length = 0;

            // Is the user is regex mode?
            if ((m_searchLastFlags & SearchFlags.eRegularExpression) != 0)
            {
                // Case-insensitive unless eCaseSensitive is set. RightToLeft makes Match scan
                // backward for upward searches.
                System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;

                if ((m_searchLastFlags & SearchFlags.eCaseSensitive) == 0)
                {
                    options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
                }

                if (direction == FilteredReader.EScanDirection.eSearchUp)
                {
                    options |= System.Text.RegularExpressions.RegexOptions.RightToLeft;
                }

                // A new Regex is built on every call from the stored pattern and the options
                // chosen above.
                var regExp = new System.Text.RegularExpressions.Regex(m_searchLastText, options);

                System.Text.RegularExpressions.Match m = regExp.Match(text, start);
                if (m.Success)
                {
                    index = m.Index;
                    length = m.Length;

                    // We don't want to find the same selection twice.
                    if (index != -1 && index == start)
                    {
                        // A downward retry moves one character on. An upward retry moves back by
                        // the length of the pattern string, not the match.
                        var regexIncrement = direction == FilteredReader.EScanDirection.eSearchUp ? -m_searchLastText.Length : 1;
                        
                        index = -1;
                        // A retry start outside the text, such as a backward search at 0, means
                        // there is nothing further to search, so the result is "not found".
                        var retryStart = start + regexIncrement;
                        // Example: a backward search with start 0 and pattern "ab" gives
                        // retryStart -2, so Match.Empty is used and the result is not found.
                        m = (retryStart >= 0 && retryStart <= text.Length) ? regExp.Match(text, retryStart) : System.Text.RegularExpressions.Match.Empty;
                        if (m.Success)
                        {
                            index = m.Index;
                            length = m.Length;
                        }
                    }
                }

            }
            else
            {
                // Plain mode always selects exactly as many characters as the search text has.
                length = m_searchLastText.Length;
                var compareType = StringComparison.CurrentCultureIgnoreCase;

                if ((m_searchLastFlags & SearchFlags.eCaseSensitive) != 0)
                {
                    compareType = StringComparison.CurrentCulture;
                }

                if (direction == FilteredReader.EScanDirection.eSearchDown)
                {
                    // Example: text "abab", search "ab", caret at 0. IndexOf returns 0, which
                    // equals start, so the retry starts at 2 and finds index 2.
                    index = text.IndexOf(m_searchLastText, start, compareType);

                    // We don't want to find the same selection twice.
                    if (index != -1 && index == start)
                    {
                        index = text.IndexOf(m_searchLastText, start + m_searchLastText.Length, compareType);
                    }
                }
                else
                {
                    index = text.LastIndexOf(m_searchLastText, start, compareType);
                    // We don't want to find the same selection twice.
                    if (index != -1 && index == start)
                    {
                        // At start 0 nothing lies before the caret, so the result is not found.
                        // Otherwise the backward search restarts one character earlier.
                        index = start > 0 ? text.LastIndexOf(m_searchLastText, start - 1, compareType) : -1;
                    }
                }
            }

            // The string was not found, beep to let the user know.
            if (index == -1)
            {
                SystemSounds.Beep.Play();
                return false;
            }

            // Select the found text.
            m_textBox.SelectionStart = index;
            // Selecting and scrolling leave the caret at the match, which is where the next
            // search_again begins.
            m_textBox.SelectionLength = length;
            m_textBox.ScrollToCaret();

            return true;
        }

        // This class uses a Dialog class.
        private class SearchFindStringDialog : Form
        {
            private Label labelSearchLabel;
            private ComboBox comboSearchString;

            private GroupBox groupDirection;
            private RadioButton radioDirectionBackward;
            private RadioButton radioDirectionForward;

            private GroupBox groupOptions;
            private CheckBox checkRegExpression;
            private CheckBox checkMatchCase;

            private Button buttonOk;
            private Button buttonCancel;

            /// <summary>
            /// Holds the caller's list itself, so edits made in buttonOk_Click are seen by the
            /// searcher.
            /// </summary>
            private IList<string> pastSearchStringsRef = null;

            private System.ComponentModel.Container components = null;

            public SearchFindStringDialog()
            {
                InitializeComponent();
            }

            public string searchText
            {
                get { return comboSearchString.Text; }
                set { comboSearchString.Text = value; }
            }

            public FilteredReader.EScanDirection searchDirection
            {
                // Anything other than Backward being checked reads as eSearchDown.
                get { return (radioDirectionBackward.Checked == false ? FilteredReader.EScanDirection.eSearchDown : FilteredReader.EScanDirection.eSearchUp); }
                set
                {
                    radioDirectionBackward.Checked = (value == FilteredReader.EScanDirection.eSearchUp);
                    radioDirectionForward.Checked = (value == FilteredReader.EScanDirection.eSearchDown);
                }
            }

            public SearchFlags modeFlags
            {
                get
                {
                    SearchFlags retval = SearchFlags.eNone;

                    if (checkRegExpression.Checked == true)
                    {
                        retval |= SearchFlags.eRegularExpression;
                    }

                    if (checkMatchCase.Checked == true)
                    {
                        retval |= SearchFlags.eCaseSensitive;
                    }

                    return retval;
                }
                set
                {
                    // Maps the two check boxes to and from the SearchFlags bits.
                    checkRegExpression.Checked = ((value & SearchFlags.eRegularExpression) > 0);
                    checkMatchCase.Checked = ((value & SearchFlags.eCaseSensitive) > 0);
                }
            }

            public IList<string> pastStrings
            {
                set
                {
                    pastSearchStringsRef = value;
                    // Items are rebuilt in list order, so the most recent string comes first.
                    comboSearchString.Items.Clear();
                    if (pastSearchStringsRef != null)
                    {
                        foreach (string s in pastSearchStringsRef)
                        {
                            comboSearchString.Items.Add(s);
                        }
                    }
                }
            }
            
            protected override void Dispose(bool disposing)
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }

            /// <summary>
            /// Forward is checked by default. AcceptButton and CancelButton make Enter and Esc act
            /// as OK and Cancel.
            /// </summary>
            private void InitializeComponent()
            {
                this.labelSearchLabel = new System.Windows.Forms.Label();
                this.comboSearchString = new System.Windows.Forms.ComboBox();
                this.groupDirection = new System.Windows.Forms.GroupBox();
                this.radioDirectionForward = new System.Windows.Forms.RadioButton();
                this.radioDirectionBackward = new System.Windows.Forms.RadioButton();
                this.groupOptions = new System.Windows.Forms.GroupBox();
                this.checkRegExpression = new System.Windows.Forms.CheckBox();
                this.checkMatchCase = new System.Windows.Forms.CheckBox();
                this.buttonOk = new System.Windows.Forms.Button();
                this.buttonCancel = new System.Windows.Forms.Button();
                this.groupDirection.SuspendLayout();
                this.groupOptions.SuspendLayout();
                this.SuspendLayout();

                this.labelSearchLabel.Location = new System.Drawing.Point(12, 13);
                this.labelSearchLabel.Name = "labelSearchLabel";
                this.labelSearchLabel.Size = new System.Drawing.Size(69, 16);
                this.labelSearchLabel.TabIndex = 0;
                this.labelSearchLabel.Text = "&Text to Find:";

                this.comboSearchString.Name = "comboSearchString";
                this.comboSearchString.Location = new System.Drawing.Point(87, 9);
                this.comboSearchString.Size = new System.Drawing.Size(352, 20);
                this.comboSearchString.DropDownHeight = 150;
                this.comboSearchString.Sorted = false;
                this.comboSearchString.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
                this.comboSearchString.TabIndex = 1;
                this.comboSearchString.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));

                this.groupDirection.Controls.Add(this.radioDirectionBackward);
                this.groupDirection.Controls.Add(this.radioDirectionForward);
                this.groupDirection.Location = new System.Drawing.Point(15, 52);
                this.groupDirection.Name = "groupDirection";
                this.groupDirection.Size = new System.Drawing.Size(104, 74);
                this.groupDirection.TabIndex = 2;
                this.groupDirection.TabStop = false;
                this.groupDirection.Text = "Search Direction";

                this.radioDirectionForward.AutoSize = true;
                this.radioDirectionForward.Checked = true;
                this.radioDirectionForward.Location = new System.Drawing.Point(14, 19);
                this.radioDirectionForward.Name = "radioDirectionForward";
                this.radioDirectionForward.Size = new System.Drawing.Size(63, 17);
                this.radioDirectionForward.TabIndex = 0;
                this.radioDirectionForward.TabStop = true;
                this.radioDirectionForward.Text = "F&orward";
                this.radioDirectionForward.UseVisualStyleBackColor = true;

                this.radioDirectionBackward.AutoSize = true;
                this.radioDirectionBackward.Location = new System.Drawing.Point(14, 42);
                this.radioDirectionBackward.Name = "radioDirectionBackward";
                this.radioDirectionBackward.Size = new System.Drawing.Size(73, 17);
                this.radioDirectionBackward.TabIndex = 1;
                this.radioDirectionBackward.Text = "&Backward";
                this.radioDirectionBackward.UseVisualStyleBackColor = true;

                this.groupOptions.Controls.Add(this.checkMatchCase);
                this.groupOptions.Controls.Add(this.checkRegExpression);
                this.groupOptions.Location = new System.Drawing.Point(132, 52);
                this.groupOptions.Name = "groupOptions";
                this.groupOptions.Size = new System.Drawing.Size(307, 74);
                this.groupOptions.TabIndex = 3;
                this.groupOptions.TabStop = false;
                this.groupOptions.Text = "Options";

                this.checkRegExpression.AutoSize = true;
                this.checkRegExpression.Location = new System.Drawing.Point(12, 17);
                this.checkRegExpression.Name = "checkRegExpression";
                this.checkRegExpression.Size = new System.Drawing.Size(136, 17);
                this.checkRegExpression.TabIndex = 0;
                this.checkRegExpression.Text = "use &regular expressions";
                this.checkRegExpression.UseVisualStyleBackColor = true;

                this.checkMatchCase.AutoSize = true;
                this.checkMatchCase.Location = new System.Drawing.Point(173, 17);
                this.checkMatchCase.Name = "checkMatchCase";
                this.checkMatchCase.Size = new System.Drawing.Size(81, 17);
                this.checkMatchCase.TabIndex = 2;
                this.checkMatchCase.Text = "&match case";
                this.checkMatchCase.UseVisualStyleBackColor = true;

                this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.buttonOk.Location = new System.Drawing.Point(259, 135);
                this.buttonOk.Name = "buttonOk";
                this.buttonOk.Size = new System.Drawing.Size(87, 28);
                this.buttonOk.TabIndex = 4;
                this.buttonOk.Text = "&OK";
                this.buttonOk.UseVisualStyleBackColor = true;
                this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
                this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));

                this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.buttonCancel.Location = new System.Drawing.Point(352, 135);
                this.buttonCancel.Name = "buttonCancel";
                this.buttonCancel.Size = new System.Drawing.Size(87, 28);
                this.buttonCancel.TabIndex = 5;
                this.buttonCancel.Text = "&Cancel";
                this.buttonCancel.UseVisualStyleBackColor = true;
                this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));

                this.AcceptButton = this.buttonOk;
                this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
                this.CancelButton = this.buttonCancel;
                this.ClientSize = new System.Drawing.Size(451, 172);
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                this.MinimumSize = new System.Drawing.Size(459, 212);
                this.Controls.Add(this.buttonCancel);
                this.Controls.Add(this.buttonOk);
                this.Controls.Add(this.groupOptions);
                this.Controls.Add(this.groupDirection);
                this.Controls.Add(this.comboSearchString);
                this.Controls.Add(this.labelSearchLabel);
                this.Name = "FindStringDlg";
                this.Text = "Find Text";
                this.groupDirection.ResumeLayout(false);
                this.groupDirection.PerformLayout();
                this.groupOptions.ResumeLayout(false);
                this.groupOptions.PerformLayout();
                this.ResumeLayout(false);
                this.PerformLayout();
            }

            private void buttonOk_Click(object sender, EventArgs e)
            {
                // buttonOk carries DialogResult OK, which would close the form on click. Resetting
                // it to None first keeps the dialog open if a check below throws.
                DialogResult = System.Windows.Forms.DialogResult.None;

                try
                {

                    // Check the Regex validity.
                    if (checkRegExpression.Checked == true && String.IsNullOrEmpty(comboSearchString.Text) == false)
                    {
                        // Built only so a malformed pattern throws here. It leaves out the
                        // IgnoreCase and RightToLeft options the real search adds.
                        var tempRegex = new System.Text.RegularExpressions.Regex(comboSearchString.Text);
                    }

                    if (pastSearchStringsRef != null && comboSearchString.Text != null && comboSearchString.Text != string.Empty)
                    {
                        // Removing and then inserting at 0 moves a repeated string to the front
                        // instead of adding a duplicate.
                        pastSearchStringsRef.Remove(comboSearchString.Text);
                        pastSearchStringsRef.Insert(0, comboSearchString.Text);
                        // History is capped at 40 entries, and the oldest entries are dropped from
                        // the end.
                        while (pastSearchStringsRef.Count > 40)
                        {
                            pastSearchStringsRef.RemoveAt(pastSearchStringsRef.Count - 1);
                        }
                    }

                    // Set the dialog result to OK so the outer code knows the user selected ok.
                    this.DialogResult = System.Windows.Forms.DialogResult.OK;
                    this.Close();
                }
                catch (Exception ex)
                {
                    // Any exception in the try, not only a regex parse error, shows this message
                    // and keeps the dialog open.
                    LogWindow.ShowStandardException("The regular expression you specified is improperly formatted.\n\n" + ex.Message);
                }
            }
        }
    }
}
