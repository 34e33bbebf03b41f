/*
 * Builds the editors and tree nodes for three kinds of log filter in the filter configuration
 * dialog: trace level, trust level and timestamp range. The trust and timestamp nodes create their
 * own edit form and keep it in m_editForm. On each form the controls are cross-linked, so typing a
 * number, dragging a trackbar or picking a preset stay in step, and the text box's change handler
 * rewrites the node's label. BuildFilterCriteria reads a form into a LogFilterOnTrustLevel or
 * LogFilterOnTimeRange, wrapped by invert_filter when the invert box is checked.
 * LoadFilterCriteria writes a stored filter back into the form, and validate reports whether the
 * current input can be accepted.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace PELMEDEX.LogViewer
{
	/// <summary>
	/// Summary description for FilterConfigurationDialog.
	/// </summary>
	public partial class FilterConfigDlg : System.Windows.Forms.Form
	{
		#region other filter edit controls
		/// <summary>
		/// This derrived class models the tree nodes which configure trace level.
		/// </summary>
		private partial class TreeNodeTraceLevel : IDisplayTreeNode
		{
			public partial class EditForm : IDisplayEditBase
			{
				/// <summary>
				/// Lays out the trace-level editor below the base form's enable and invert
				/// checkboxes: a heading, seven preset radio buttons stacked 3 pixels apart, a
				/// numeric text box, and a vertical 0–100 trackbar beside the radio column. The
				/// handlers below keep these in step, and textLevel_TextChanged is the one place
				/// that writes the tree node's label.
				/// </summary>
				public EditForm(IDisplayTreeNode treeNode) : base (treeNode)
				{
					m_EditFormLabel.Text = "Trace Level Settings";
					
					//
					// Label
					//
					labelLevel = new Label();
					labelLevel.Name = "labelLevel";
					labelLevel.Left = m_EnableThisFilter.Left;
					// Each position chains off the bottom or right edge of an earlier control, so
					// moving or resizing one shifts everything placed after it.
					labelLevel.Top = m_InvertThisFilter.Bottom + 10;
					labelLevel.Width = 180;
					labelLevel.Height = 17;
					labelLevel.Visible = true;
					labelLevel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
					labelLevel.Text = "Global Trace Level:";
					
					//
					// radioAll
					//
					radioAll = new RadioButton();
					radioAll.Name = "radioAll";
					radioAll.Left = m_InvertThisFilter.Left + 15;
					radioAll.Top = labelLevel.Bottom + 10;
					radioAll.Width = 140;
					radioAll.Height = 17;
					radioAll.Visible = true;
					radioAll.Anchor = AnchorStyles.Top | AnchorStyles.Left;
					// All starts checked to match the initial text "100" and the trackbar starting
					// at its Maximum.
					radioAll.Checked = true;
					// The ampersand marks the next digit as the mnemonic key, which gives each
					// preset a numeric shortcut from 7 (All) down to 1 (Critical Error).
					radioAll.Text = "&7) All";
					radioAll.Click += new EventHandler(radioAll_Click);
					radioAll.TabStop = true;
					radioAll.TabIndex = 10;
					
					//
					// radioVerboseNotes
					//
					radioVerboseNotes = new RadioButton();
					radioVerboseNotes.Name = "radioVerboseNotes";
					radioVerboseNotes.Left = radioAll.Left;
					radioVerboseNotes.Top = radioAll.Bottom + 3;
					radioVerboseNotes.Width = radioAll.Width;
					radioVerboseNotes.Height = 17;
					radioVerboseNotes.Visible = true;
					radioVerboseNotes.Anchor = AnchorStyles.Top | AnchorStyles.Left;
					radioVerboseNotes.Text = "&6) Verbose Notes";
					radioVerboseNotes.Click += new EventHandler(radioVerboseNotes_Click);
					radioVerboseNotes.TabStop = true;
					radioVerboseNotes.TabIndex = 11;
					
					//
					// radioNotes
					//
					radioNotes = new RadioButton();
					radioNotes.Name = "radioVerbose";
					radioNotes.Left = radioAll.Left;
					radioNotes.Top = radioVerboseNotes.Bottom + 3;
					radioNotes.Width = radioAll.Width;
					radioNotes.Height = 17;
					radioNotes.Visible = true;
					radioNotes.Anchor = AnchorStyles.Top | AnchorStyles.Left;
					radioNotes.Text = "&5) Notes";
					radioNotes.Click += new EventHandler(radioNotes_Click);
					radioNotes.TabStop = true;
					radioNotes.TabIndex = 12;
					
					//
					// radioStatus
					//
					radioStatus = new RadioButton();
					radioStatus.Name = "radioStatus";
					radioStatus.Left = radioAll.Left;
					radioStatus.Top = radioNotes.Bottom + 3;
					radioStatus.Width = radioAll.Width;
					radioStatus.Height = 17;
					radioStatus.Visible = true;
					radioStatus.Anchor = AnchorStyles.Top | AnchorStyles.Left;
					radioStatus.Text = "&4) Status";
					radioStatus.Click += new EventHandler(radioStatus_Click);
					radioStatus.TabStop = true;
					radioStatus.TabIndex = 13;

					//
					// radioWarning
					//
					radioWarning = new RadioButton();
					radioWarning.Name = "radioWarning";
					radioWarning.Left = radioAll.Left;
					radioWarning.Top = radioStatus.Bottom + 3;
					radioWarning.Width = radioAll.Width;
					radioWarning.Height = 17;
					radioWarning.Visible = true;
					radioWarning.Anchor = AnchorStyles.Top | AnchorStyles.Left;
					radioWarning.Text = "&3) Warning";
					radioWarning.Click += new EventHandler(radioWarning_Click);
					radioWarning.TabStop = true;
					radioWarning.TabIndex = 14;

					//
					// radioError
					//
					radioError = new RadioButton();
					radioError.Name = "radioError";
					radioError.Left = radioAll.Left;
					radioError.Top = radioWarning.Bottom + 3;
					radioError.Width = radioAll.Width;
					radioError.Height = 17;
					radioError.Visible = true;
					radioError.Anchor = AnchorStyles.Top | AnchorStyles.Left;
					radioError.Text = "&2) Error";
					radioError.Click += new EventHandler(radioError_Click);
					radioError.TabStop = true;
					radioError.TabIndex = 15;

					//
					// radioCriticalError
					//
					radioCriticalError = new RadioButton();
					radioCriticalError.Name = "radioCriticalError";
					radioCriticalError.Left = radioAll.Left;
					radioCriticalError.Top = radioError.Bottom + 3;
					radioCriticalError.Width = radioAll.Width;
					radioCriticalError.Height = 17;
					radioCriticalError.Visible = true;
					radioCriticalError.Anchor = AnchorStyles.Top | AnchorStyles.Left;
					radioCriticalError.Text = "&1) Critical Error";
					radioCriticalError.Click += new EventHandler(radioCriticalError_Click);
					radioCriticalError.TabStop = true;
					radioCriticalError.TabIndex = 16;

					//
					// labelLevel2
					//
					labelLevel2 = new Label();
					labelLevel2.Name = "labelLevel2";
					labelLevel2.Left = radioCriticalError.Left;
					labelLevel2.Top = radioCriticalError.Bottom + 10;
					labelLevel2.Width = 80;
					labelLevel2.Height = 17;
					labelLevel2.Visible = true;
					labelLevel2.Anchor = AnchorStyles.Top | AnchorStyles.Left;
					labelLevel2.Text = "Trace &Level:";

					//
					// textLevel
					//
					textLevel = new TextBox();
					textLevel.Name = "textLevel";
					textLevel.Left = labelLevel2.Right + 3;
					textLevel.Top = labelLevel2.Top;
					textLevel.Width = 50;
					textLevel.Height = 17;
					textLevel.Visible = true;
					// The TextChanged handler is attached below this line, so setting the default
					// here does not run textLevel_TextChanged or update the node label yet.
					textLevel.Text = "100";
					textLevel.Multiline = false;
					textLevel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
					textLevel.TabStop = true;
					textLevel.TabIndex = 18;
					textLevel.TextChanged += new EventHandler(textLevel_TextChanged);

					//
					// trackbar
					//
					trackBar = new TrackBar();
					trackBar.Name = "trackBar";
					trackBar.Orientation = Orientation.Vertical;
					trackBar.Top = radioAll.Top - 10;
					trackBar.Left = radioAll.Right + 1;
					// The height spans from the first to the last radio button plus 20 pixels,
					// which pairs with the Top offset of -10 to leave 10 pixels at each end.
					trackBar.Height = radioCriticalError.Bottom - radioAll.Top + 20;
					trackBar.Width = 34;
					trackBar.TabIndex = 19;
					trackBar.TickStyle = TickStyle.BottomRight;
					// A tick every 10 units gives 11 marks across the 0–100 range.
					trackBar.TickFrequency = 10;
					trackBar.SmallChange = 1;
					trackBar.LargeChange = 10;
					trackBar.Minimum = 0;
					trackBar.Maximum = 100;
					trackBar.Value = trackBar.Maximum;
					trackBar.Anchor = AnchorStyles.Top | AnchorStyles.Left;
					trackBar.Scroll += new EventHandler(trackBar_Scroll);

					//
					// Add controls
					//
					this.Controls.Add(labelLevel);
					this.Controls.Add(radioAll);
					this.Controls.Add(radioVerboseNotes);
					this.Controls.Add(radioNotes);
					this.Controls.Add(radioStatus);

					this.Controls.Add(radioWarning);
					this.Controls.Add(radioError);
					this.Controls.Add(radioCriticalError);
					this.Controls.Add(labelLevel2);
					this.Controls.Add(textLevel);

					this.Controls.Add(trackBar);

				}

				/// <summary>
				/// Overrides the base hook for initial focus, so the trace editor opens on the All
				/// preset.
				/// </summary>
				public override void setFocusToDefaultControl()
				{
					radioAll.Focus();
				}

				/// <summary>
				/// Turns typed text into a level and pushes it to the trackbar and radios.
				/// Convert.ToInt16 throws on empty, non-numeric or out-of-Int16 text such as "abc"
				/// or "40000". The catch then beeps and leaves the node label as it was. Values
				/// that do parse are clamped to 0–100, so "150" moves the trackbar to 100.
				/// </summary>
				private void textLevel_TextChanged (object sender, EventArgs e)
				{
					try 
					{
						int iLevel = System.Convert.ToInt16(textLevel.Text);
						iLevel = Math.Min(iLevel, 100);
						iLevel = Math.Max(iLevel, 0);

						if (trackBar.Value != iLevel)
						{
							trackBar.Value = iLevel;
							// Reuses the Scroll handler to rewrite the text with the clamped value
							// and to check the matching radio. If that rewrite raises TextChanged
							// again, the value now equals trackBar.Value. The nested call
							// therefore skips this block and only refreshes the label, which ends
							// the recursion.
							trackBar_Scroll(null, new EventArgs());
						}

						// Runs after any clamping, so the label shows the text as it now stands,
						// e.g. "Trace Level: 100" once "150" has been rewritten.
						SetNodeText();
					}
					catch (Exception)
					{
						System.Media.SystemSounds.Beep.Play();
					}
				
				}
				
				/// <summary>
				/// Echoes the trackbar value into the text box and checks the radio whose band
				/// contains it. Each band includes its upper end: 0–10 Critical Error, 11–20 Error,
				/// 21–40 Warning, 41–60 Status, 61–80 Notes, 81–99 Verbose Notes, and 100 All. For
				/// example, 35 checks Warning. Checking one radio clears the others because they
				/// share this form as their container.
				/// </summary>
				private void trackBar_Scroll (object sender, EventArgs e)
				{
					textLevel.Text = trackBar.Value.ToString();

					if (trackBar.Value <= 10) { radioCriticalError.Checked = true; return; }
					if (trackBar.Value <= 20) { radioError.Checked = true; return; }
					if (trackBar.Value <= 40) { radioWarning.Checked = true; return; }
					if (trackBar.Value <= 60) { radioStatus.Checked = true; return; }
					if (trackBar.Value <= 80) { radioNotes.Checked = true; return; }
					if (trackBar.Value <= 99) { radioVerboseNotes.Checked = true; return; }
					// With Maximum at 100, this branch is reached only for exactly 100.
					if (trackBar.Value > 99) { radioAll.Checked = true; return; }
				}
				
				/// <summary>
				/// Each preset first writes its band's top value into the text box. The resulting
				/// TextChanged moves the trackbar if needed and updates the label, so the
				/// trackBar.Value assignment that follows normally finds the value already set.
				/// </summary>
				private void radioAll_Click (object sender, EventArgs e)
				{
					textLevel.Text = "100";
					trackBar.Value = 100;
				}
				private void radioVerboseNotes_Click (object sender, EventArgs e)
				{
					textLevel.Text = "99";
					trackBar.Value = 99;
				}
				private void radioNotes_Click (object sender, EventArgs e)
				{
					textLevel.Text = "80";
					trackBar.Value = 80;
				}
				private void radioStatus_Click (object sender, EventArgs e)
				{
					textLevel.Text = "60";
					trackBar.Value = 60;
				}
				private void radioWarning_Click (object sender, EventArgs e)
				{
					textLevel.Text = "40";
					trackBar.Value = 40;
				}
				private void radioError_Click (object sender, EventArgs e)
				{
					textLevel.Text = "20";
					trackBar.Value = 20;
				}
				private void radioCriticalError_Click (object sender, EventArgs e)
				{
					textLevel.Text = "10";
					trackBar.Value = 10;
				}
				
				/// <summary>
				/// The label is "Trace Level" alone when the box is empty, and otherwise "Trace
				/// Level: " plus the raw text, e.g. "Trace Level: 60". The only caller reaches this
				/// after a successful parse, so from there the text is never empty.
				/// </summary>
				private void SetNodeText()
				{
					StringBuilder sb = new StringBuilder();
					sb.Append("Trace Level");

					if (textLevel.Text != null && textLevel.Text != String.Empty)
					{
						sb.Append(": ");
						sb.Append(textLevel.Text);
					}
					
					m_treeNode.Text = sb.ToString();
				}
			
				
			}
			

		} // end of class TreeNodeTraceLevel




		/// <summary>
		/// This derrived class models the tree nodes which configure trust level.
		/// </summary>
		private class TreeNodeTrustLevel : IDisplayTreeNode
		{
			
			/// <summary>
			/// Turns the editor state into a LogFilterOnTrustLevel. Returns null when m_editForm is
			/// not this class's EditForm, or when the text is not a byte 0–255 (e.g. "300" or
			/// "abc"). Otherwise it copies the enable checkbox and the level, then wraps the filter
			/// with invert_filter when the invert box is checked.
			/// </summary>
			override public ILogFilter BuildFilterCriteria()
			{
				ILogFilter retval = null;
				EditForm editFrm = m_editForm as EditForm;
				if (editFrm != null)
				{
					LogFilterOnTrustLevel filter = new LogFilterOnTrustLevel();
					filter.enabled = editFrm.m_EnableThisFilter.Checked;
					try
					{
						byte newLevel = System.Convert.ToByte(editFrm.textLevel.Text);
						filter.trust_level = newLevel;
					}
					catch (Exception)
					{
						// A bad level discards the whole filter, including its enable state;
						// validate reports the same inputs as errors.
						return null;
					}
				
					retval = filter;

					if (retval != null)
					{
						if (editFrm.m_InvertThisFilter.Checked)
							retval = invert_filter(retval);
					}
				}
				
				return retval;

			}
			
			
			/// <summary>
			/// Writes a stored trust filter into the editor. A null input, a filter of another
			/// type, or an edit form of another class leave everything untouched.
			/// </summary>
			override public void LoadFilterCriteria(ILogFilter filterCriteria)
			{
				if (filterCriteria == null)
					return;
				LogFilterOnTrustLevel filter = filterCriteria as LogFilterOnTrustLevel;
				if (filter == null)
					return;

				EditForm editFrm = m_editForm as EditForm;
				if (editFrm == null)
					return;

				// A disabled filter gets the strikeout font; an enabled one keeps whatever font
				// the node already has.
				editFrm.m_EnableThisFilter.Checked = filter.is_enabled();
				if (editFrm.m_EnableThisFilter.Checked == false)
					this.NodeFont = GetStrikeoutFont();
				
				StateImageIndex = (editFrm.m_EnableThisFilter.Checked)?STATE_IMAGE_CHECKED :STATE_IMAGE_UNCHECKED;

				// The include/exclude icon follows the invert checkbox as it currently stands;
				// this method never sets that checkbox.
				ImageIndex = (editFrm.m_InvertThisFilter.Checked)?IMAGE_EXCLUDE_FILTER : IMAGE_INCLUDE_FILTER;
				SelectedImageIndex = ImageIndex;
				// When this changes the text, textLevel_TextChanged runs, which moves the trackbar
				// and rewrites the node label to "Trust Level: n".
				editFrm.textLevel.Text = filter.trust_level.ToString();
			}
			

			/// <summary>
			/// Accepts the level only if Convert.ToByte succeeds, i.e. whole numbers from 0 to 255.
			/// Both catches set the same message, so a FormatException ("12a") and an
			/// OverflowException ("256") are reported alike. A NullReferenceException from a
			/// non-EditForm m_editForm gives the same message.
			/// </summary>
			override public bool validate(ref string strCustomMessage)
			{
				bool retval = true;

				try
				{
					EditForm editFrm = m_editForm as EditForm;
					System.Convert.ToByte(editFrm.textLevel.Text);
				}
				catch(System.FormatException)
				{
					retval = false;
					strCustomMessage = "The trust level must be an integer between 0 and 255";
				}
				catch(System.Exception)
				{
					retval = false;
					strCustomMessage = "The trust level must be an integer between 0 and 255";
				}

				return retval;
			}
			public class EditForm : IDisplayEditBase
			{
				/// <summary>
				/// These are internal so the enclosing node's BuildFilterCriteria,
				/// LoadFilterCriteria and validate can read and set the level.
				/// </summary>
				internal System.Windows.Forms.TextBox textLevel;
				internal System.Windows.Forms.Label labelLevel;
				internal System.Windows.Forms.TrackBar trackBar;  
			
				/// <summary>
				/// Lays out a label, a text box defaulting to "255", and a vertical 0–255 trackbar
				/// to the right of the box, all below the base form's enable and invert checkboxes.
				/// </summary>
				public EditForm(IDisplayTreeNode treeNode) : base (treeNode)
				{
					m_EditFormLabel.Text = "Trust Level Settings";

					//
					// Label
					//
					labelLevel = new Label();
					labelLevel.Name = "labelLevel";
					labelLevel.Left = m_EnableThisFilter.Left;
					labelLevel.Top = m_InvertThisFilter.Bottom + 10;
					labelLevel.Width = 100;
					labelLevel.Height = 17;
					labelLevel.Visible = true;
					labelLevel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
					labelLevel.Text = "Trust &Level:";

					//
					// TextBox
					//
					textLevel = new TextBox();
					textLevel.Name = "textLevel";
					textLevel.Left = labelLevel.Right + 3;
					textLevel.Top = labelLevel.Top;
					textLevel.Width = 50;
					textLevel.Height = 17;
					textLevel.Visible = true;
					textLevel.Text = "255";
					textLevel.Multiline = false;
					textLevel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
					textLevel.TabStop = true;
					textLevel.TabIndex = 10;
					// The handler is attached after the default text is set, so building the form
					// does not run it.
					textLevel.TextChanged += new EventHandler(textLevel_TextChanged);
					//
					// Trackbar
					//
					trackBar = new TrackBar();
					trackBar.Name = "trackBar";
					trackBar.Orientation = Orientation.Vertical;
					trackBar.Top = textLevel.Top - 10;
					trackBar.Left = textLevel.Right + 1;
					trackBar.Height = 100;
					trackBar.Width = 34;
					trackBar.TabIndex = 11;
					trackBar.TickStyle = TickStyle.BottomRight;
					// A tick every 50 units gives marks at 0, 50, …, 250 across the 0–255 range.
					trackBar.TickFrequency = 50;
					trackBar.SmallChange = 1;
					trackBar.LargeChange = 10;
					trackBar.Minimum = 0;
					trackBar.Maximum = 255;
					trackBar.Value = trackBar.Maximum;
					trackBar.Anchor = AnchorStyles.Top | AnchorStyles.Left;
					trackBar.Scroll += new EventHandler(trackBar_Scroll);


					//
					// Add controls
					//
					this.Controls.Add(labelLevel);
					this.Controls.Add(textLevel);
					this.Controls.Add(trackBar);
				}
				
				/// <summary>
				/// Focus goes straight to the number box, since this editor has no presets.
				/// </summary>
				public override void setFocusToDefaultControl()
				{
					textLevel.Focus();
				}

				/// <summary>
				/// Uses the same parse, clamp and sync scheme as the trace editor, but clamps to
				/// 0–255: "-5" becomes 0, "999" becomes 255, and non-numeric or out-of-Int16 text
				/// just beeps. The nested TextChanged caused by the rewrite stops, because the
				/// second pass finds trackBar.Value already equal.
				/// </summary>
				private void textLevel_TextChanged (object sender, EventArgs e)
				{
					try 
					{
						int iLevel = System.Convert.ToInt16(textLevel.Text);
						iLevel = Math.Min(iLevel, 255);
						iLevel = Math.Max(iLevel, 0);

						if (trackBar.Value != iLevel)
						{
							trackBar.Value = iLevel;
							trackBar_Scroll(null, new EventArgs());
						}

						SetNodeText();
					}
					catch (Exception)
					{
						System.Media.SystemSounds.Beep.Play();
					}
				
				}

				/// <summary>
				/// Only echoes the value; the resulting TextChanged is what updates the node label.
				/// </summary>
				private void trackBar_Scroll (object sender, EventArgs e)
				{
					textLevel.Text = trackBar.Value.ToString();
				}

				/// <summary>
				/// The label is "Trust Level" alone for empty text, and otherwise "Trust Level: "
				/// plus the text, e.g. "Trust Level: 255".
				/// </summary>
				private void SetNodeText()
				{
					StringBuilder sb = new StringBuilder();
					sb.Append("Trust Level");

					if (textLevel.Text != null && textLevel.Text != String.Empty)
					{
						sb.Append(": ");
						sb.Append(textLevel.Text);
					}
					
					m_treeNode.Text = sb.ToString();
				}

			}
			
			/// <summary>
			/// Each node builds its own editor here, and the methods above reach it through
			/// m_editForm.
			/// </summary>
			public TreeNodeTrustLevel () : base()
			{
				Text = "Trust Level";
				m_editForm = new EditForm(this);
			}
		}// end of class TreeNodeTrustLevel




		#endregion


		#region time range edit controls
		/// <summary>
		/// This derrived class models the tree nodes which configure timestamp ranges.
		/// </summary>
		private partial class TreeNodeTimestampRange : IDisplayTreeNode
		{




			/// <summary>
			/// Offset used when the combo or view option selects the log creator's zone; it is
			/// passed unchanged to the Helpers time routines.
			/// </summary>
			private int m_iCreatorOffset;
			/// <summary>
			/// Offset used for the my-local choice, passed to Helpers in the same way.
			/// </summary>
			private int m_iLocalOffset;
			/// <summary>
			/// The view option given at construction. LoadFilterCriteria uses it, not the combo, to
			/// choose the offset for absolute times.
			/// </summary>
			private TimeZoneViewOption m_timeZoneOption = TimeZoneViewOption.eTimeZoneUTC;
			/// <summary>
			/// Stores the zone settings, creates the editor and prefills it with the default range.
			/// Combo index 0 means log-local, 1 my-local and 2 UTC, the same mapping
			/// BuildFilterCriteria reads back. An option outside these three cases leaves the combo
			/// untouched and the offset at zero.
			/// </summary>
			public TreeNodeTimestampRange (TimeZoneViewOption timeZoneOption,
				int iCreatorZoneOffset,
				int iLocalZoneOffset,
				AbsoluteTime defaultTimeMinimumUTC,
				AbsoluteTime defaultTimeMaximumUTC) : base()
			{
				m_timeZoneOption = timeZoneOption;
				m_iCreatorOffset = iCreatorZoneOffset;
				m_iLocalOffset = iLocalZoneOffset;

				Text = "Timestamp Range";


				m_editForm = new EditForm(this, m_timeZoneOption);


				EditForm editFrm = m_editForm as EditForm;

				// apply the default values provided for initializing the form.
				int iTimeZoneOffset = 0;
				switch (m_timeZoneOption)
				{
					case TimeZoneViewOption.eTimeZoneLogLocal:
						editFrm.comboTimeZone.SelectedIndex = 0;
						iTimeZoneOffset = m_iCreatorOffset; // creator's time offset
						break;

					case TimeZoneViewOption.eTimeZoneMyLocal:
						editFrm.comboTimeZone.SelectedIndex = 1;
						iTimeZoneOffset = m_iLocalOffset;
						break;

					case TimeZoneViewOption.eTimeZoneUTC:
						editFrm.comboTimeZone.SelectedIndex = 2;
						iTimeZoneOffset = 0; // no offset
						break;
				}

				// The defaults arrive in UTC and are formatted with the chosen zone's offset, so
				// the boxes show times in the zone the combo names.
				string strDefaultStartTime = Helpers.timestamp_as_string (defaultTimeMinimumUTC, iTimeZoneOffset, true);
				string strDefaultStopTime = Helpers.timestamp_as_string (defaultTimeMaximumUTC, iTimeZoneOffset, true);

				// The formatted string is split at its first space into a day part and a time
				// part. This relies on timestamp_as_string putting a space there, since an IndexOf
				// result of -1 would make Substring(0, -1) throw.
				int iSpacePos = strDefaultStartTime.IndexOf (' ');
				editFrm.textStartTime.Text = strDefaultStartTime.Substring(iSpacePos + 1);
				editFrm.textStartDay.Text = strDefaultStartTime.Substring(0, iSpacePos);

				iSpacePos = strDefaultStopTime.IndexOf (' ');
				editFrm.textStopTime.Text = strDefaultStopTime.Substring(iSpacePos + 1);
				editFrm.textStopDay.Text = strDefaultStopTime.Substring(0, iSpacePos);

			}
			
			/// <summary>
			/// Builds a LogFilterOnTimeRange in one of two modes. Absolute mode turns the day and
			/// time boxes into timestamps in the selected zone and stores eFilterModeOutsideRange.
			/// Relative mode keeps only times of day in milliseconds and records the zone in the
			/// mode. Either filter is wrapped by invert_filter when the invert box is checked.
			/// Returns null only when m_editForm is not this class's EditForm.
			/// </summary>
			override public ILogFilter BuildFilterCriteria()
			{
				ILogFilter retval = null;
				EditForm editFrm = m_editForm as EditForm;
				if (editFrm != null)
				{
					LogFilterOnTimeRange filter = new LogFilterOnTimeRange();
					filter.enabled = editFrm.m_EnableThisFilter.Checked;
				
					if (editFrm.radioAbsolute.Checked == true)
					{
						int iTimeZoneOffset = 0;
						// Index 0 is log-local, 1 my-local and 2 UTC; no selection (-1) or any
						// other index falls back to the creator offset.
						switch (editFrm.comboTimeZone.SelectedIndex)
						{
							case 0:
								iTimeZoneOffset = m_iCreatorOffset;
								break;
							case 1:
								iTimeZoneOffset = m_iLocalOffset;
								break;
							case 2:
								iTimeZoneOffset = 0; // no offset
								break;
							default:
								iTimeZoneOffset = m_iCreatorOffset;
								break;
						}
						
						// The defaults span the whole range: a start of 0 and a fixed end value.
						// LoadFilterCriteria compares against these exact values to tick the
						// "don't restrict" boxes again, so both places must stay in agreement.
						MessageTimestamp filterStartTime = new MessageTimestamp(0, 0);
						MessageTimestamp filterEndTime = new MessageTimestamp(
							2539555200000000000ul, 0);

						// set filter start
						if (editFrm.dontRestrictStartTime.Checked == false)
						{
							string strDay =
								Helpers.massage_day_string
								(editFrm.textStartDay.Text);
							string strTime =
								Helpers.massage_time_string
								(editFrm.textStartTime.Text);
							// Day and time are rejoined with a single space, the layout the
							// constructor and LoadFilterCriteria split apart.
							string strFullTime = string.Format ("{0} {1}", strDay, strTime);

							filterStartTime.m_time.m_TimeValue = Helpers.string_as_timestamp (strFullTime, iTimeZoneOffset);
							// The sequence id is read from the raw time text rather than from
							// strTime.
							filterStartTime.m_sequenceId = Helpers.massage_time_sequence_number(editFrm.textStartTime.Text);
						}
	
						// set filter end
						if (editFrm.dontRestrictStopTime.Checked == false)
						{
							string strDay =
								Helpers.massage_day_string
								(editFrm.textStopDay.Text);
							string strTime =
								Helpers.massage_time_string
								(editFrm.textStopTime.Text);
							string strFullTime = string.Format ("{0} {1}", strDay, strTime);

							filterEndTime.m_time.m_TimeValue = Helpers.string_as_timestamp (strFullTime, iTimeZoneOffset);
							filterEndTime.m_sequenceId = Helpers.massage_time_sequence_number(editFrm.textStopTime.Text);
						}
						
						filter.abs_time_start = filterStartTime;
						filter.abs_time_stop = filterEndTime;

						// LoadFilterCriteria recognises an absolute filter by this mode, and
						// reloads any other mode as relative.
						filter.mode = LogFilterOnTimeRange.EMode.eFilterModeOutsideRange;
					}
					else
					{
						// time range is relative
						switch(editFrm.comboTimeZone.SelectedIndex)
						{
							// Uses the same index mapping as absolute mode, but no selection falls
							// back to UTC here rather than to the creator offset.
							case 0:
								filter.mode = LogFilterOnTimeRange.EMode.eFilterModeRelativeFromLogLocal;
								break;
							case 1:
								filter.mode = LogFilterOnTimeRange.EMode.eFilterModeRelativeFromMyLocal;
								break;
							case 2:
								filter.mode = LogFilterOnTimeRange.EMode.eFilterModeRelativeFromUTC;
								break;
							default:
								filter.mode = LogFilterOnTimeRange.EMode.eFilterModeRelativeFromUTC;
								break;
						}
						
						// The defaults cover the full day, 0 to 86,400,000 ms, and are kept
						// whenever a bound is unrestricted or its text does not parse.
						uint iStart = 0;
						uint iEnd = (24 * 60 * 60 * 1000); // 24 hours expressed in milliseconds

						string strStart = string.Empty;
						string strEnd = string.Empty;

						if (editFrm.dontRestrictStartTime.Checked == false)
							strStart = Helpers.massage_time_string(editFrm.textStartTime.Text);
						if (editFrm.dontRestrictStopTime.Checked == false)
							strEnd = Helpers.massage_time_string(editFrm.textStopTime.Text);

						// parse into millisecond value
						try
						{
							// Matches hh:mm:ss.fff at the start of the text, and the fraction
							// digits are added as a whole number of milliseconds. For example,
							// "01:30:15.250" gives 1·3,600,000 + 30·60,000 + 15·1,000 + 250 =
							// 5,415,250 ms. The empty string of an unrestricted bound does not
							// match, so iStart stays 0.
							Regex r = new Regex ("^(\\d+):(\\d+):(\\d+)\\.(\\d+)", RegexOptions.Singleline);
							Match m = r.Match (strStart);
							if (m.Success == true)
							{
								iStart = Convert.ToUInt32(m.Result("$1")) * 1000 * 60 * 60
									+ Convert.ToUInt32(m.Result("$2")) * 1000 * 60
									+ Convert.ToUInt32(m.Result("$3")) * 1000
									+ Convert.ToUInt32(m.Result("$4"));
							}
						}
						catch (Exception)
						{
							// do nothing
						}

						try
						{
							// The same pattern applies to the stop bound; a ToUInt32 failure here
							// leaves iEnd at the full-day default instead of discarding the
							// filter.
							Regex r = new Regex ("^(\\d+):(\\d+):(\\d+)\\.(\\d+)", RegexOptions.Singleline);
							Match m = r.Match (strEnd);
							if (m.Success == true)
							{
								iEnd = Convert.ToUInt32(m.Result("$1")) * 1000 * 60 * 60
									+ Convert.ToUInt32(m.Result("$2")) * 1000 * 60
									+ Convert.ToUInt32(m.Result("$3")) * 1000
									+ Convert.ToUInt32(m.Result("$4"));
							}
						}
						catch (Exception)
						{
							// do nothing
						}
						
						// These times carry no day and no offset; the zone is kept only in the
						// mode.
						filter.rel_time_start_ms = iStart;
						filter.rel_time_stop_ms = iEnd;
					}
				
					retval = filter;

					if (retval != null)
					{
						if (editFrm.m_InvertThisFilter.Checked)
							retval = invert_filter(retval);
					}
				}
				
				return retval;

			}

		
			/// <summary>
			/// Writes a stored time filter into the editor. A null input, a filter of another type,
			/// or an edit form of another class are ignored. Absolute filters are shown as day and
			/// time in the node's view zone, and relative ones as times of day with the combo taken
			/// from the mode. The node label is refreshed last.
			/// </summary>
			override public void LoadFilterCriteria(ILogFilter filterCriteria)
			{
				if (filterCriteria == null)
					return;
				LogFilterOnTimeRange filter = filterCriteria as LogFilterOnTimeRange;
				if (filter == null)
					return;

				EditForm editFrm = m_editForm as EditForm;
				if (editFrm == null)
					return;

				editFrm.m_EnableThisFilter.Checked = filter.is_enabled();
				if (editFrm.m_EnableThisFilter.Checked == false)
					this.NodeFont = GetStrikeoutFont();
				
				StateImageIndex = (editFrm.m_EnableThisFilter.Checked)?STATE_IMAGE_CHECKED :STATE_IMAGE_UNCHECKED;

				// As in the trust node, the icon follows the invert checkbox's current state.
				ImageIndex = (editFrm.m_InvertThisFilter.Checked)?IMAGE_EXCLUDE_FILTER : IMAGE_INCLUDE_FILTER;
				SelectedImageIndex = ImageIndex;

				LogFilterOnTimeRange.EMode mode = filter.mode;
				if (mode == LogFilterOnTimeRange.EMode.eFilterModeOutsideRange)
				{
					// we're using absolute times here
					editFrm.radioAbsolute.Checked = true;

					// determine which range-restriction/time zone controls to enable
					MessageTimestamp filterStartTime = filter.abs_time_start;
					MessageTimestamp filterEndTime = filter.abs_time_stop;
					int iTimeZoneOffset = 0;
					// Absolute times are formatted with the offset of the view option given at
					// construction; this branch leaves the combo box unchanged.
					switch (m_timeZoneOption)
					{
						case TimeZoneViewOption.eTimeZoneLogLocal:
							iTimeZoneOffset = m_iCreatorOffset;
							break;
						case TimeZoneViewOption.eTimeZoneMyLocal:
							iTimeZoneOffset = m_iLocalOffset;
							break;
						case TimeZoneViewOption.eTimeZoneUTC:
							iTimeZoneOffset = 0; // no offset
							break;
						default:
							iTimeZoneOffset = m_iCreatorOffset;
							break;
					}

					// A start of exactly 0, or an end equal to BuildFilterCriteria's fixed end
					// value, marks that bound as unrestricted. Its text boxes are disabled and
					// their text is left as it was.
					editFrm.dontRestrictStartTime.Checked = (filterStartTime.m_time.m_TimeValue == 0);
					editFrm.dontRestrictStopTime.Checked = (filterEndTime.m_time.m_TimeValue == 2539555200000000000ul);

					editFrm.textStartTime.Enabled = !editFrm.dontRestrictStartTime.Checked;
					editFrm.textStartDay.Enabled = !editFrm.dontRestrictStartTime.Checked;
					editFrm.textStopTime.Enabled = !editFrm.dontRestrictStopTime.Checked;
					editFrm.textStopDay.Enabled = !editFrm.dontRestrictStopTime.Checked;

					if (editFrm.dontRestrictStartTime.Checked == false)
					{
						// The string is split at the first space, as in the constructor.
						string strStartTime = Helpers.timestamp_as_string(filterStartTime, iTimeZoneOffset, true);
						int iSpacePos = strStartTime.IndexOf(' ');

						editFrm.textStartTime.Text = strStartTime.Substring(iSpacePos + 1);
						editFrm.textStartDay.Text = strStartTime.Substring(0, iSpacePos);
					}

					if (editFrm.dontRestrictStopTime.Checked == false)
					{
						string strStopTime = Helpers.timestamp_as_string(filterEndTime, iTimeZoneOffset, true);
						int iSpacePos = strStopTime.IndexOf(' ');

						editFrm.textStopTime.Text = strStopTime.Substring(iSpacePos + 1);
						editFrm.textStopDay.Text = strStopTime.Substring(0, iSpacePos);
					}
				}
				else
				{
					// Relative filters have no day, so both day boxes are disabled.
					editFrm.radioRelative.Checked = true;
					editFrm.textStartDay.Enabled = false;
					editFrm.textStopDay.Enabled = false;

					uint iStart = filter.rel_time_start_ms;
					uint iStop = filter.rel_time_stop_ms;

					// A start of 0, or a stop at or beyond 86,400,000 ms, counts as unrestricted,
					// matching BuildFilterCriteria's defaults. The checkboxes are then derived
					// from these Enabled flags.
					editFrm.textStartTime.Enabled = (iStart != 0);
					editFrm.textStopTime.Enabled = (iStop < (24 * 60 * 60 * 1000));

					editFrm.dontRestrictStartTime.Checked = !(editFrm.textStartTime.Enabled);
					editFrm.dontRestrictStopTime.Checked = !(editFrm.textStopTime.Enabled);
  
					// it's msec; let's re-construct to pretty string
					uint iHours;
					uint iMinutes;
					uint iSeconds;
					uint iMilliseconds;
					// Breaks the start into units by repeated division. For example, 5,415,250 ms
					// gives 1 h with 1,815,250 left, then 30 min with 15,250 left, then 15 s,
					// leaving 250 ms; this is shown as "01:30:15.250". An unrestricted start of 0
					// shows "00:00:00.000".
					uint iRemainder = iStart;
					iHours = iRemainder / (60 * 60 * 1000);
					iRemainder = iRemainder - (iHours * (60 * 60 * 1000));
					iMinutes = iRemainder / (60 * 1000);
					iRemainder = iRemainder - (iMinutes * (60 * 1000));
					iSeconds = iRemainder / 1000;
					iRemainder = iRemainder - (iSeconds * 1000);

					iMilliseconds = iRemainder;
					// UI-controlled format is hh:mm:ss.fff
					editFrm.textStartTime.Text = string.Format ("{0:00}:{1:00}:{2:00}.{3:000}",
						iHours, iMinutes, iSeconds, iMilliseconds);
					
					
					if (editFrm.textStopTime.Enabled == true)
					{
						iRemainder = iStop;
						iHours = iRemainder / (60 * 60 * 1000);
						iRemainder = iRemainder - (iHours * (60 * 60 * 1000));
						iMinutes = iRemainder / (60 * 1000);
						iRemainder = iRemainder - (iMinutes * (60 * 1000));
						iSeconds = iRemainder / 1000;
						iRemainder = iRemainder - (iSeconds * 1000);

						iMilliseconds = iRemainder;
						// UI-controlled format is hh:mm:ss.fff
						editFrm.textStopTime.Text = string.Format ("{0:00}:{1:00}:{2:00}.{3:000}",
							iHours, iMinutes, iSeconds, iMilliseconds);
					}
					else
					{
						// An unrestricted stop shows the last millisecond of the day instead of
						// formatting 86,400,000 as "24:00:00.000".
						editFrm.textStopTime.Text = "23:59:59.999";
					}

					// set the combo box
					switch (mode)
					{
						// The combo is set from the mode, and any mode other than the two local
						// ones selects UTC.
						case LogFilterOnTimeRange.EMode.eFilterModeRelativeFromMyLocal:
							editFrm.comboTimeZone.SelectedIndex = 1;
							break;
						case LogFilterOnTimeRange.EMode.eFilterModeRelativeFromLogLocal:
							editFrm.comboTimeZone.SelectedIndex = 0;
							break;
						case LogFilterOnTimeRange.EMode.eFilterModeRelativeFromUTC:
						default:
							editFrm.comboTimeZone.SelectedIndex = 2;
							break;
					}
				}
				
				// Called last so the edit form's SetNodeText sees every field loaded above.
				editFrm.SetNodeText();

			}
		


			/// <summary>
			/// Accepts every form state; relative times that fail to parse fall back to the
			/// full-day defaults in BuildFilterCriteria.
			/// </summary>
			override public bool validate(ref string strCustomMessage)
			{
				return true;
			}
		}




		#endregion
	}// end of class FilterConfigurationDialog
}// end of namespace PELMEDEX.LogViewer
