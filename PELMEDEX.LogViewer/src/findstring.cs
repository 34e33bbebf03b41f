/*
 * Two modal WinForms dialogs: one that collects search text, a scan direction and match options
 * for the log viewer, and a plain single-line text prompt. Callers set SearchText, SearchDirection
 * and the flag properties before showing the find dialog, may disable or relabel options, and read
 * the same properties back after it returns OK. The find dialog's checkboxes map onto
 * LogFilterOnString flag enums. On OK it tests any regular expression by building a
 * LogFilterOnString from it. It also records non-empty text in a static history that every later
 * instance loads into its combo box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
	public class FindStringDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelSearchLabel;
		private System.Windows.Forms.ComboBox comboSearchString;
		private System.Windows.Forms.GroupBox groupDirection;
		private System.Windows.Forms.RadioButton radioDirectionBackward;
		private System.Windows.Forms.RadioButton radioDirectionForward;
		private System.Windows.Forms.GroupBox groupOptions;
		private System.Windows.Forms.CheckBox checkSameThread;
		private System.Windows.Forms.CheckBox checkRegExpression;
		private System.Windows.Forms.CheckBox checkMatchCase;
		private System.Windows.Forms.CheckBox checkIncludeFunctionName;
		private System.Windows.Forms.CheckBox checkIgnoreInvalidSeq;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Most recent first, with no duplicates and at most 40 entries, shared by all instances.
		/// It changes only on a successful OK, and each dialog copies it into its combo box once,
		/// at construction.
		/// </summary>
		private static List< string > s_pastSearchStrings = new List< string >();

		public FindStringDialog()
		{
			InitializeComponent();

			foreach( string s in s_pastSearchStrings )
				comboSearchString.Items.Add( s );
		}

		public string SearchText
		{
			get
			{
				return comboSearchString.Text;
			}
			set
			{
				comboSearchString.Text = value;
			}
		}

		public FilteredReader.EScanDirection SearchDirection
		{
			get
			{
				return ( radioDirectionBackward.Checked ? FilteredReader.EScanDirection.Backward : FilteredReader.EScanDirection.Forward );
			}
			set
			{
				// A value that is neither Backward nor Forward leaves both buttons unchecked, and
				// the getter then reports Forward.
				radioDirectionBackward.Checked = ( value == FilteredReader.EScanDirection.Backward );
				radioDirectionForward.Checked = ( value == FilteredReader.EScanDirection.Forward );
			}
		}

		public LogFilterOnString.EMatchModeFlag filterModeFlags
		{
			get
			{
				LogFilterOnString.EMatchModeFlag filterFlags = 0;
				if( checkSameThread.Checked )
					filterFlags |= LogFilterOnString.EMatchModeFlag.SameThread;
				if( checkRegExpression.Checked )
					filterFlags |= LogFilterOnString.EMatchModeFlag.UseRegEx;
				// Case sensitivity is inverted here: IgnoreCase is set when "match case" is
				// unchecked. With every box unchecked, the result is IgnoreCase alone.
				if( !checkMatchCase.Checked )
					filterFlags |= LogFilterOnString.EMatchModeFlag.IgnoreCase;

				return filterFlags;
			}
			set
			{
				checkRegExpression.Checked = ( ( value & LogFilterOnString.EMatchModeFlag.UseRegEx ) > 0 );
				// This mirrors the getter's inversion: an absent IgnoreCase bit checks "match
				// case".
				checkMatchCase.Checked = ( ( value & LogFilterOnString.EMatchModeFlag.IgnoreCase ) == 0 );
				checkSameThread.Checked = ( ( value & LogFilterOnString.EMatchModeFlag.SameThread ) > 0 );
			}
		}


		public LogFilterOnString.EMatchFormatFlag filterFormatFlags
		{
			get
			{
				LogFilterOnString.EMatchFormatFlag filterFlags = 0;

				if( checkIncludeFunctionName.Checked )
					filterFlags |= LogFilterOnString.EMatchFormatFlag.MatchFunctionName;
				if( checkIgnoreInvalidSeq.Checked )
					filterFlags |= LogFilterOnString.EMatchFormatFlag.IgnoreInvalidSeq;

				return filterFlags;
			}
			set
			{
				checkIncludeFunctionName.Checked = ( ( value & LogFilterOnString.EMatchFormatFlag.MatchFunctionName ) > 0 );
				checkIgnoreInvalidSeq.Checked = ( ( value & LogFilterOnString.EMatchFormatFlag.IgnoreInvalidSeq ) > 0 );
			}
		}


		/// <summary>
		/// Once both buttons are unchecked and disabled, SearchDirection always returns Forward.
		/// </summary>
		public void DisableDirectionControls()
		{
			radioDirectionBackward.Checked = false;
			radioDirectionForward.Checked = false;
			radioDirectionBackward.Enabled = false;
			radioDirectionForward.Enabled = false;
		}


		/// <summary>
		/// Only the flags named here are acted on. Clearing the check as well as disabling the box
		/// keeps the filterFormatFlags getter from reporting a disabled option.
		/// </summary>
		public void DisableControls( LogFilterOnString.EMatchFormatFlag controls )
		{
			if( ( controls & LogFilterOnString.EMatchFormatFlag.IgnoreInvalidSeq ) > 0 )
			{
				checkIgnoreInvalidSeq.Checked = false;
				checkIgnoreInvalidSeq.Enabled = false;
			}
			if( ( controls & LogFilterOnString.EMatchFormatFlag.MatchFunctionName ) > 0 )
			{
				checkIncludeFunctionName.Checked = false;
				checkIncludeFunctionName.Enabled = false;
			}
		}


		/// <summary>
		/// Only SameThread can be disabled. Its check is cleared so filterModeFlags never includes
		/// it.
		/// </summary>
		public void DisableControls( LogFilterOnString.EMatchModeFlag controls )
		{
			if( ( controls & LogFilterOnString.EMatchModeFlag.SameThread ) > 0 )
			{
				checkSameThread.Checked = false;
				checkSameThread.Enabled = false;
			}
		}


		/// <summary>
		/// One text can be applied to both checkboxes if both flags are passed.
		/// </summary>
		public void UpdateControlText( LogFilterOnString.EMatchFormatFlag control, string text )
		{
			if( (control & LogFilterOnString.EMatchFormatFlag.IgnoreInvalidSeq) > 0 )
				checkIgnoreInvalidSeq.Text = text;
			if( (control & LogFilterOnString.EMatchFormatFlag.MatchFunctionName) > 0 )
				checkIncludeFunctionName.Text = text;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Forward starts checked, so a new dialog searches forward unless SearchDirection is set.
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
			this.checkSameThread = new System.Windows.Forms.CheckBox();
			this.checkMatchCase = new System.Windows.Forms.CheckBox();
			this.checkIncludeFunctionName = new System.Windows.Forms.CheckBox();
			this.checkIgnoreInvalidSeq = new System.Windows.Forms.CheckBox();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.groupDirection.SuspendLayout();
			this.groupOptions.SuspendLayout();
			this.SuspendLayout();
			//
			// labelSearchLabel
			//
			this.labelSearchLabel.Location = new System.Drawing.Point(12, 13);
			this.labelSearchLabel.Name = "labelSearchLabel";
			this.labelSearchLabel.Size = new System.Drawing.Size(69, 16);
			this.labelSearchLabel.TabIndex = 0;
			this.labelSearchLabel.Text = "&Text to Find:";
			//
			// comboSearchString
			//
			this.comboSearchString.Location = new System.Drawing.Point(87, 9);
			this.comboSearchString.Name = "comboSearchString";
			this.comboSearchString.Size = new System.Drawing.Size(352, 20);
			this.comboSearchString.DropDownHeight = 150;
			this.comboSearchString.Sorted = false;
			this.comboSearchString.DropDownStyle = ComboBoxStyle.DropDown;
			this.comboSearchString.TabIndex = 1;
			this.comboSearchString.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			//
			// groupDirection
			//
			this.groupDirection.Controls.Add(this.radioDirectionBackward);
			this.groupDirection.Controls.Add(this.radioDirectionForward);
			this.groupDirection.Location = new System.Drawing.Point(15, 52);
			this.groupDirection.Name = "groupDirection";
			this.groupDirection.Size = new System.Drawing.Size(104, 74);
			this.groupDirection.TabIndex = 2;
			this.groupDirection.TabStop = false;
			this.groupDirection.Text = "Search Direction";
			//
			// radioDirectionForward
			//
			this.radioDirectionForward.AutoSize = true;
			this.radioDirectionForward.Checked = true;
			this.radioDirectionForward.Location = new System.Drawing.Point(14, 19);
			this.radioDirectionForward.Name = "radioDirectionForward";
			this.radioDirectionForward.Size = new System.Drawing.Size(63, 17);
			this.radioDirectionForward.TabIndex = 0;
			this.radioDirectionForward.TabStop = true;
			this.radioDirectionForward.Text = "F&orward";
			this.radioDirectionForward.UseVisualStyleBackColor = true;
			//
			// radioDirectionBackward
			//
			this.radioDirectionBackward.AutoSize = true;
			this.radioDirectionBackward.Location = new System.Drawing.Point(14, 42);
			this.radioDirectionBackward.Name = "radioDirectionBackward";
			this.radioDirectionBackward.Size = new System.Drawing.Size(73, 17);
			this.radioDirectionBackward.TabIndex = 1;
			this.radioDirectionBackward.Text = "&Backward";
			this.radioDirectionBackward.UseVisualStyleBackColor = true;
			//
			// groupOptions
			//
			this.groupOptions.Controls.Add(this.checkIncludeFunctionName);
			this.groupOptions.Controls.Add(this.checkMatchCase);
			this.groupOptions.Controls.Add(this.checkSameThread);
			this.groupOptions.Controls.Add(this.checkRegExpression);
			this.groupOptions.Controls.Add(this.checkIgnoreInvalidSeq);
			this.groupOptions.Location = new System.Drawing.Point(132, 52);
			this.groupOptions.Name = "groupOptions";
			this.groupOptions.Size = new System.Drawing.Size(307, 93);
			this.groupOptions.TabIndex = 3;
			this.groupOptions.TabStop = false;
			this.groupOptions.Text = "Options";
			//
			// checkRegExpression
			//
			this.checkRegExpression.AutoSize = true;
			this.checkRegExpression.Location = new System.Drawing.Point(12, 17);
			this.checkRegExpression.Name = "checkRegExpression";
			this.checkRegExpression.Size = new System.Drawing.Size(136, 17);
			this.checkRegExpression.TabIndex = 0;
			this.checkRegExpression.Text = "use &regular expressions";
			this.checkRegExpression.UseVisualStyleBackColor = true;
			//
			// checkSameThread
			//
			this.checkSameThread.AutoSize = true;
			this.checkSameThread.Location = new System.Drawing.Point(12, 40);
			this.checkSameThread.Name = "checkSameThread";
			this.checkSameThread.Size = new System.Drawing.Size(138, 17);
			this.checkSameThread.TabIndex = 1;
			this.checkSameThread.Text = "search in current t&hread";
			this.checkSameThread.UseVisualStyleBackColor = true;
			//
			// checkMatchCase
			//
			this.checkMatchCase.AutoSize = true;
			this.checkMatchCase.Location = new System.Drawing.Point(173, 17);
			this.checkMatchCase.Name = "checkMatchCase";
			this.checkMatchCase.Size = new System.Drawing.Size(81, 17);
			this.checkMatchCase.TabIndex = 2;
			this.checkMatchCase.Text = "match &case";
			this.checkMatchCase.UseVisualStyleBackColor = true;
			//
			// checkIncludeFunctionName
			//
			this.checkIncludeFunctionName.AutoSize = true;
			this.checkIncludeFunctionName.Location = new System.Drawing.Point(173, 40);
			this.checkIncludeFunctionName.Name = "checkIncludeFunctionName";
			this.checkIncludeFunctionName.Size = new System.Drawing.Size(130, 17);
			this.checkIncludeFunctionName.TabIndex = 3;
			this.checkIncludeFunctionName.Text = "include &function name";
			this.checkIncludeFunctionName.UseVisualStyleBackColor = true;
			//
			// checkIgnoreInvalidSeq
			//
			this.checkIgnoreInvalidSeq.AutoSize = true;
			this.checkIgnoreInvalidSeq.Location = new System.Drawing.Point(12, 63);
			this.checkIgnoreInvalidSeq.Name = "checkIgnoreInvalidSeq";
			this.checkIgnoreInvalidSeq.Size = new System.Drawing.Size(130, 17);
			this.checkIgnoreInvalidSeq.TabIndex = 4;
			this.checkIgnoreInvalidSeq.Text = "ignore in&valid encoding characters";
			this.checkIgnoreInvalidSeq.UseVisualStyleBackColor = true;
			//
			// buttonOk
			//
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Location = new System.Drawing.Point(259, 155);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(87, 28);
			this.buttonOk.TabIndex = 4;
			this.buttonOk.Text = "OK";
			this.buttonOk.UseVisualStyleBackColor = true;
			this.buttonOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			//
			// buttonCancel
			//
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(352, 155);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(87, 28);
			this.buttonCancel.TabIndex = 5;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			//
			// FindStringDlg
			//
			this.AcceptButton = this.buttonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(451, 192);
			this.MinimumSize = new System.Drawing.Size(459, 212);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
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

		private void buttonOk_Click(object sender, System.EventArgs e)
		{
			// buttonOk carries DialogResult.OK, so this reset keeps the form open when validation
			// throws, letting the user correct the text.
			DialogResult = DialogResult.None;
			try
			{
				char[] regExChars = new char[] { '.', '[', '{', '(', ')', '\\', '*', '+', '?', '|', '^', '$', ']', '}' };
				// Regex mode is switched off when the text has none of these metacharacters. For
				// example, "timeout" is then matched literally and the regex checkbox is
				// unchecked.
				if( ( this.filterModeFlags & LogFilterOnString.EMatchModeFlag.UseRegEx ) > 0 && comboSearchString.Text.IndexOfAny( regExChars ) == -1 )
					checkRegExpression.Checked = false;

				// The filter is built only for its constructor's validation; the object is
				// discarded. A malformed pattern throws, and the catch below reports it.
				if( ( this.filterModeFlags & LogFilterOnString.EMatchModeFlag.UseRegEx ) > 0 && comboSearchString.Text != null && comboSearchString.Text != string.Empty )
					new LogFilterOnString( comboSearchString.Text, filterModeFlags, filterFormatFlags ); // just testing to make sure this won't blow up...
				if( comboSearchString.Text != null && comboSearchString.Text != string.Empty )
				{
					// Removing first and reinserting at index 0 moves a repeated search to the top
					// instead of duplicating it.
					s_pastSearchStrings.Remove( comboSearchString.Text );
					s_pastSearchStrings.Insert( 0, comboSearchString.Text );
					// Trims the oldest entries from the end so the history stays at 40.
					while( s_pastSearchStrings.Count > 40 )
						s_pastSearchStrings.RemoveAt( s_pastSearchStrings.Count - 1 );
				}

				DialogResult = DialogResult.OK;
				Close();
			}
			catch( Exception ex )
			{
				// The dialog stays open with DialogResult.None, so nothing is added to the
				// history.
				LogWindow.ShowStandardException( "The regular expression you specified is improperly formatted.\n\n" + ex.Message );
			}
		}

	}

	/// <summary>
	/// The controls are public so callers can change the prompt and read textInputString directly.
	/// OK and Cancel close the dialog only through their DialogResult values, with no validation.
	/// </summary>
	public class InputStringDialog : System.Windows.Forms.Form
	{
		public System.Windows.Forms.Label labelInputLabel;
		public System.Windows.Forms.TextBox textInputString;
		public System.Windows.Forms.Button buttonOk;
		public System.Windows.Forms.Button buttonCancel;
		private System.ComponentModel.Container components = null;

		public InputStringDialog()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Button tops come from the text box's Bottom, and the client height from the OK button's
		/// Bottom, so the form height follows the text box.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelInputLabel = new System.Windows.Forms.Label();
			this.textInputString = new System.Windows.Forms.TextBox();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// labelInputLabel
			//
			this.labelInputLabel.Location = new System.Drawing.Point(12, 9);
			this.labelInputLabel.Name = "labelInputLabel";
			this.labelInputLabel.Size = new System.Drawing.Size(69, 16);
			this.labelInputLabel.TabIndex = 0;
			this.labelInputLabel.Text = "Text to Find:";
			//
			// textInputString
			//
			this.textInputString.Location = new System.Drawing.Point(87, 9);
			this.textInputString.Name = "textInputString";
			this.textInputString.Size = new System.Drawing.Size(352, 20);
			this.textInputString.TabIndex = 1;
			//
			// buttonOk
			//
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Location = new System.Drawing.Point(259, this.textInputString.Bottom + 6);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(87, 28);
			this.buttonOk.TabIndex = 3;
			this.buttonOk.Text = "OK";
			this.buttonOk.UseVisualStyleBackColor = true;
			//
			// buttonCancel
			//
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(352, buttonOk.Top);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(87, 28);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			//
			// InputStringDlg
			//
			this.AcceptButton = this.buttonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(451, this.buttonOk.Bottom + 6);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.textInputString);
			this.Controls.Add(this.labelInputLabel);
			this.Name = "InputStringDlg";
			this.Text = "Selection";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
