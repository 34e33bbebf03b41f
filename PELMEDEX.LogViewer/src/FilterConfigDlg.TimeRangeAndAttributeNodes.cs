/*
 * Provides the edit panels behind two kinds of node in the filter configuration dialog's tree: a
 * timestamp range node and a context attribute node. Each panel builds its controls in code, wires
 * their events and, after each relevant change, rebuilds its node's label through its SetNodeText,
 * so the tree shows a summary of the panel's current state. The context attribute node turns the
 * chosen attribute and the list of entered values into either a string-based or a value-based
 * filter, optionally passed through invert_filter. LoadFilterCriteria runs the other way and fills
 * the panel from an existing filter. The attribute choices come from the BinLogContextAttribute
 * array handed to the node's constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
    public partial class FilterConfigDlg : Form
    {
        private partial class TreeNodeTimestampRange : IDisplayTreeNode
        {
            /// <summary>
            /// Timestamp range panel. An Options group chooses between absolute date/time values
            /// and date-less times and picks a time zone. A Time group holds a start column and an
            /// end column, each with a "don't restrict" checkbox, a day box and a time box. Enabled
            /// state follows one rule throughout: a time box is enabled when its side is
            /// restricted, and a day box only when its side is restricted and absolute mode is
            /// chosen.
            /// </summary>
            public class EditForm : IDisplayEditBase {
                /// <summary>
                /// Checked means that side of the range is open. Both start checked, so a new node
                /// restricts nothing and its four text boxes start disabled.
                /// </summary>
                internal System.Windows.Forms.CheckBox dontRestrictStartTime;
                internal System.Windows.Forms.CheckBox dontRestrictStopTime;
                internal System.Windows.Forms.Label labelStartTime;
                internal System.Windows.Forms.Label labelStopTime;
                internal System.Windows.Forms.TextBox textStartTime;
                internal System.Windows.Forms.TextBox textStopTime;
                internal System.Windows.Forms.TextBox textStartDay;
                internal System.Windows.Forms.TextBox textStopDay;
                internal System.Windows.Forms.GroupBox groupOptions;
                internal System.Windows.Forms.Label labelTimeZone;
                internal System.Windows.Forms.ComboBox comboTimeZone;
                internal System.Windows.Forms.RadioButton radioAbsolute;
                internal System.Windows.Forms.RadioButton radioRelative;
                internal System.Windows.Forms.GroupBox groupTime;

                /// <summary>
                /// Controls are positioned from the base panel's m_EnableThisFilter and
                /// m_InvertThisFilter, and the title is written to m_EditFormLabel. The base
                /// constructor runs before this body, so those controls must exist by the time it
                /// finishes.
                /// </summary>
                public EditForm(IDisplayTreeNode treeNode, TimeZoneViewOption timeZoneOption)
                    : base(treeNode)
                {
                    this.groupOptions = new System.Windows.Forms.GroupBox();
                    this.radioAbsolute = new System.Windows.Forms.RadioButton();
                    this.radioRelative = new System.Windows.Forms.RadioButton();
                    this.labelTimeZone = new System.Windows.Forms.Label();
                    this.comboTimeZone = new System.Windows.Forms.ComboBox();
                    this.groupTime = new System.Windows.Forms.GroupBox();
                    this.dontRestrictStartTime = new System.Windows.Forms.CheckBox();
                    this.labelStartTime = new System.Windows.Forms.Label();
                    this.textStartDay = new System.Windows.Forms.TextBox();
                    this.textStartTime = new System.Windows.Forms.TextBox();
                    this.dontRestrictStopTime = new System.Windows.Forms.CheckBox();
                    this.labelStopTime = new System.Windows.Forms.Label();
                    this.textStopDay = new System.Windows.Forms.TextBox();
                    this.textStopTime = new System.Windows.Forms.TextBox();
                    // Layout is suspended on both groups and on the panel while dozens of
                    // properties are set, then resumed once at the end, so the controls are laid
                    // out once instead of after each change.
                    this.groupOptions.SuspendLayout();
                    this.groupTime.SuspendLayout();
                    this.SuspendLayout();
                    // 
                    // m_EditFormLabel
                    // 
                    this.m_EditFormLabel.Text = "Timestamp Range Settings";
                    // 
                    // groupOptions
                    // 
                    this.groupOptions.Controls.Add(this.radioRelative);
                    this.groupOptions.Controls.Add(this.radioAbsolute);
                    this.groupOptions.Controls.Add(this.comboTimeZone);
                    this.groupOptions.Controls.Add(this.labelTimeZone);
                    // Options sits 20 px below the invert checkbox, left-aligned with the enable
                    // checkbox. The Time group's position and width are computed from this group's
                    // Left, Bottom and Width, so changes here shift it as well.
                    this.groupOptions.Location = new System.Drawing.Point(this.m_EnableThisFilter.Left, this.m_InvertThisFilter.Bottom + 20);
                    this.groupOptions.Name = "groupOptions";
                    this.groupOptions.Size = new System.Drawing.Size(350, 110);
                    this.groupOptions.TabIndex = 10;
                    this.groupOptions.TabStop = false;
                    this.groupOptions.Text = "Options";
                    // 
                    // radioAbsolute
                    // 
                    this.radioAbsolute.AutoSize = true;
                    this.radioAbsolute.Location = new System.Drawing.Point(15, 19);
                    this.radioAbsolute.Name = "radioAbsolute";
                    this.radioAbsolute.Size = new System.Drawing.Size(166, 17);
                    this.radioAbsolute.TabIndex = 0;
                    this.radioAbsolute.TabStop = true;
                    this.radioAbsolute.Text = "Specify an &absolute date/time";
                    this.radioAbsolute.UseVisualStyleBackColor = true;
                    // Absolute mode is the default. Every enabling rule and SetNodeText read
                    // radioAbsolute.Checked, never radioRelative, to pick the mode.
                    this.radioAbsolute.Checked = true;
                    // 
                    // radioRelative
                    // 
                    this.radioRelative.AutoSize = true;
                    this.radioRelative.Location = new System.Drawing.Point(15, 42);
                    this.radioRelative.Name = "radioRelative";
                    this.radioRelative.Size = new System.Drawing.Size(136, 17);
                    this.radioRelative.TabIndex = 1;
                    this.radioRelative.TabStop = true;
                    this.radioRelative.Text = "Specify a &date-less time";
                    this.radioRelative.UseVisualStyleBackColor = true;
                    // 
                    // labelTimeZone
                    // 
                    this.labelTimeZone.AutoSize = true;
                    this.labelTimeZone.Location = new System.Drawing.Point(12, 72);
                    this.labelTimeZone.Name = "labelTimeZone";
                    this.labelTimeZone.Size = new System.Drawing.Size(80, 13);
                    this.labelTimeZone.TabIndex = 2;
                    this.labelTimeZone.Text = "Specify times in";
                    // 
                    // comboTimeZone
                    // 
                    this.comboTimeZone.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                    this.comboTimeZone.FormattingEnabled = true;
                    // The first entry is selected by default. No change handler is attached to
                    // this combo, so picking a zone leaves the node label as it is.
                    this.comboTimeZone.Items.AddRange(new object[] {
                        "Log creator time",
                        "Local time",
                        "Universal time (UTC)"});
                    this.comboTimeZone.Location = new System.Drawing.Point(94, 69);
                    this.comboTimeZone.Name = "comboTimeZone";
                    this.comboTimeZone.Size = new System.Drawing.Size(166, 21);
                    this.comboTimeZone.TabIndex = 3;
                    this.comboTimeZone.SelectedIndex = 0;
                    // 
                    // groupTime
                    // 
                    this.groupTime.Controls.Add(this.dontRestrictStartTime);
                    this.groupTime.Controls.Add(this.labelStartTime);
                    this.groupTime.Controls.Add(this.textStartDay);
                    this.groupTime.Controls.Add(this.textStartTime);
                    this.groupTime.Controls.Add(this.dontRestrictStopTime);
                    this.groupTime.Controls.Add(this.labelStopTime);
                    this.groupTime.Controls.Add(this.textStopDay);
                    this.groupTime.Controls.Add(this.textStopTime);
                    // Options is 110 px high, so the Time group starts 10 px below its bottom and
                    // takes the same 350 px width.
                    this.groupTime.Location = new System.Drawing.Point(this.groupOptions.Left, this.groupOptions.Bottom + 10);
                    this.groupTime.Name = "groupTime";
                    this.groupTime.Size = new System.Drawing.Size(this.groupOptions.Width, 120);
                    this.groupTime.TabIndex = 11;
                    this.groupTime.TabStop = false;
                    this.groupTime.Text = "Time";
                    // 
                    // dontRestrictStartTime
                    // 
                    this.dontRestrictStartTime.Name = "dontRestrictStartTime";
                    // Coordinates are inside groupTime. The start column runs from x 12 to 162
                    // (Left 12 plus Width 150). The end checkbox then sits at 162 + 10 = 172 and
                    // ends at 322, inside the 350 px group.
                    this.dontRestrictStartTime.Left = 12;
                    this.dontRestrictStartTime.Top = 20;
                    this.dontRestrictStartTime.Width = 150;
                    this.dontRestrictStartTime.Height = 17;
                    this.dontRestrictStartTime.Visible = true;
                    this.dontRestrictStartTime.Text = "Don't Restrict &Start Time";
                    this.dontRestrictStartTime.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    this.dontRestrictStartTime.TabIndex = 0;
                    this.dontRestrictStartTime.Checked = true;
                    // Click, not CheckedChanged, is wired. The handler runs on user toggles and
                    // sees the already toggled Checked value. Assigning Checked from code does not
                    // run it, so such code must update the enabled states itself.
                    this.dontRestrictStartTime.Click += new EventHandler(dontRestrictStartTime_Click);
                    // 
                    // labelStartTime
                    // 
                    this.labelStartTime.Name = "labelStartTime";
                    this.labelStartTime.Left = this.dontRestrictStartTime.Left - 4;
                    this.labelStartTime.Top = this.dontRestrictStartTime.Bottom + 3;
                    this.labelStartTime.Width = 80;
                    this.labelStartTime.Height = 17;
                    this.labelStartTime.Visible = true;
                    this.labelStartTime.Text = "Start Time:";
                    this.labelStartTime.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    // 
                    // textStartDay
                    // 
                    this.textStartDay.Name = "textStartDay";
                    // Each column stacks checkbox, label, day box and time box, each 3 px below
                    // the one above. For the start column that puts the checkbox at y 20 to 37,
                    // the label at 40 to 57 and the day box at 60.
                    this.textStartDay.Left = this.dontRestrictStartTime.Left;
                    this.textStartDay.Top = this.labelStartTime.Bottom + 3;
                    this.textStartDay.Width = 79;
                    this.textStartDay.Height = 20;
                    this.textStartDay.TabIndex = 1;
                    this.textStartDay.Enabled = false;
                    this.textStartDay.Text = "0000-00-00";
                    // Text is assigned before this handler is attached, so the placeholder does
                    // not trigger SetNodeText during construction. From here on, each keystroke
                    // refreshes the node label.
                    this.textStartDay.TextChanged += new EventHandler(textStartDay_TextChanged);
                    // 
                    // textStartTime
                    // 
                    this.textStartTime.Name = "textStartTime";
                    this.textStartTime.Left = this.dontRestrictStartTime.Left;
                    this.textStartTime.Top = this.textStartDay.Bottom + 3;
                    this.textStartTime.Width = 79;
                    this.textStartTime.Height = 20;
                    this.textStartTime.TabIndex = 2;
                    this.textStartTime.Enabled = false;
                    this.textStartTime.Text = "00:00:00.000";
                    this.textStartTime.TextChanged += new EventHandler(textStartTime_TextChanged);
                    // 
                    // dontRestrictStopTime
                    // 
                    this.dontRestrictStopTime.Name = "dontRestrictStopTime";
                    this.dontRestrictStopTime.Left = this.dontRestrictStartTime.Right + 10;
                    this.dontRestrictStopTime.Top = this.dontRestrictStartTime.Top;
                    this.dontRestrictStopTime.Width = 150;
                    this.dontRestrictStopTime.Height = 17;
                    this.dontRestrictStopTime.Visible = true;
                    this.dontRestrictStopTime.Text = "Don't Restrict E&nd Time";
                    this.dontRestrictStopTime.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    this.dontRestrictStopTime.TabIndex = 3;
                    this.dontRestrictStopTime.Checked = true;
                    this.dontRestrictStopTime.Click += new EventHandler(dontRestrictStopTime_Click);
                    // 
                    // labelStopTime
                    // 
                    this.labelStopTime.Name = "labelStopTime";
                    this.labelStopTime.Left = this.dontRestrictStopTime.Left - 4;
                    this.labelStopTime.Top = this.dontRestrictStopTime.Bottom + 3;
                    this.labelStopTime.Width = 80;
                    this.labelStopTime.Height = 17;
                    this.labelStopTime.Visible = true;
                    this.labelStopTime.Text = "End Time:";
                    this.labelStopTime.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    // 
                    // textStopDay
                    // 
                    this.textStopDay.Name = "textStopDay";
                    this.textStopDay.Left = this.dontRestrictStopTime.Left;
                    this.textStopDay.Top = this.labelStopTime.Bottom + 3;
                    this.textStopDay.Width = 79;
                    this.textStopDay.Height = 20;
                    this.textStopDay.TabIndex = 4;
                    this.textStopDay.Enabled = false;
                    this.textStopDay.Text = "0000-00-00";
                    this.textStopDay.TextChanged += new EventHandler(textStopDay_TextChanged);
                    // 
                    // textStopTime
                    // 
                    this.textStopTime.Name = "textStopTime";
                    this.textStopTime.Left = this.dontRestrictStopTime.Left;
                    this.textStopTime.Top = this.textStopDay.Bottom + 3;
                    this.textStopTime.Width = 79;
                    this.textStopTime.Height = 20;
                    this.textStopTime.TabIndex = 5;
                    this.textStopTime.Enabled = false;
                    // The default end time is the last millisecond of a day. It pairs with the
                    // 00:00:00.000 start default, so an enabled but unedited range covers a whole
                    // day.
                    this.textStopTime.Text = "23:59:59.999";
                    this.textStopTime.TextChanged += new EventHandler(textStopTime_TextChanged);
                    // 
                    // Controls
                    //
                    this.Controls.Add(this.groupOptions);
                    this.Controls.Add(this.groupTime);
                    this.groupOptions.ResumeLayout(false);
                    this.groupOptions.PerformLayout();
                    this.groupTime.ResumeLayout(false);
                    this.groupTime.PerformLayout();
                    this.ResumeLayout(false);
                    //
                    // radio Time Events
                    //
                    this.radioAbsolute.Click += new EventHandler(radioAbsolute_Click);
                    this.radioRelative.Click += new EventHandler(radioRelative_Click);
                }

                /// <summary>
                /// Focus goes to the start checkbox, the first tab stop of the Time group, rather
                /// than to the Options radios.
                /// </summary>
                public override void setFocusToDefaultControl()
                {
                    this.dontRestrictStartTime.Focus();
                }

                #region CHANGE_EDIT_STATE_EVENTS
                /// <summary>
                /// Recomputes only the start column. Example: unchecking the start box in absolute
                /// mode enables both textStartDay and textStartTime. In date-less mode only
                /// textStartTime is enabled, and the day box stays disabled with its last text.
                /// </summary>
                private void dontRestrictStartTime_Click(object sender, EventArgs e)
                {
                    textStartTime.Enabled = !dontRestrictStartTime.Checked;
                    textStartDay.Enabled = !dontRestrictStartTime.Checked && radioAbsolute.Checked;
                    SetNodeText();
                }

                /// <summary>
                /// Mirror of the start handler for the end column, reading dontRestrictStopTime and
                /// the same radioAbsolute state.
                /// </summary>
                private void dontRestrictStopTime_Click(object sender, EventArgs e)
                {
                    textStopTime.Enabled = !dontRestrictStopTime.Checked;
                    textStopDay.Enabled = !dontRestrictStopTime.Checked && radioAbsolute.Checked;
                    SetNodeText();
                }

                /// <summary>
                /// The four TextChanged handlers only refresh the label; no parsing or range check
                /// happens at this point. The values shown pass through the Helpers massage
                /// functions inside SetNodeText.
                /// </summary>
                private void textStartTime_TextChanged(object sender, EventArgs e)
                {
                    SetNodeText();
                }

                private void textStopTime_TextChanged(object sender, EventArgs e)
                {
                    SetNodeText();
                }

                private void textStopDay_TextChanged(object sender, EventArgs e)
                {
                    SetNodeText();
                }

                private void textStartDay_TextChanged(object sender, EventArgs e)
                {
                    SetNodeText();
                }

                /// <summary>
                /// Same body as radioAbsolute_Click: both recompute all four boxes from the current
                /// checkbox and radio states. After a switch to date-less mode both day boxes are
                /// disabled whatever the checkboxes say, while the time boxes keep following their
                /// checkboxes.
                /// </summary>
                private void radioRelative_Click(object sender, EventArgs e)
                {
                    textStartTime.Enabled = !dontRestrictStartTime.Checked;
                    textStartDay.Enabled = !dontRestrictStartTime.Checked && radioAbsolute.Checked;
                    textStopTime.Enabled = !dontRestrictStopTime.Checked;
                    textStopDay.Enabled = !dontRestrictStopTime.Checked && radioAbsolute.Checked;
                    SetNodeText();
                }

                /// <summary>
                /// Switching back to absolute mode re-enables the day box of each side whose "don't
                /// restrict" box is unchecked.
                /// </summary>
                private void radioAbsolute_Click(object sender, EventArgs e)
                {
                    textStartTime.Enabled = !dontRestrictStartTime.Checked;
                    textStartDay.Enabled = !dontRestrictStartTime.Checked && radioAbsolute.Checked;
                    textStopTime.Enabled = !dontRestrictStopTime.Checked;
                    textStopDay.Enabled = !dontRestrictStopTime.Checked && radioAbsolute.Checked;
                    SetNodeText();
                }

                /// <summary>
                /// Builds the node label from the checkboxes, the mode and the four text boxes. Day
                /// text is shown only in absolute mode. An open side shows as start or end in
                /// absolute mode, and as 00:00:00 or 23:59:59 in date-less mode. Example: absolute
                /// mode with the start open and the end restricted gives "Timestamp Range: [start
                /// to D T]", where D and T are the massaged end day and time. Date-less mode with
                /// only the start restricted gives "Timestamp Range: [T to 23:59:59]".
                /// </summary>
                internal void SetNodeText()
                {
                    StringBuilder text = new StringBuilder();
                    text.Append("Timestamp Range");
                    // With both sides open the label stays the bare "Timestamp Range", with no
                    // colon or brackets.
                    if (!dontRestrictStopTime.Checked || !dontRestrictStartTime.Checked)
                    {
                        // All four texts are read and massaged whenever either side is restricted,
                        // including from disabled boxes. Values for an open side, or for days in
                        // date-less mode, are computed but not appended.
                        string startDayValue = Helpers.massage_day_string(textStartDay.Text);
                        string startTimeValue = Helpers.massage_time_string(textStartTime.Text);
                        string stopDayValue = Helpers.massage_day_string(textStopDay.Text);
                        string stopTimeValue = Helpers.massage_time_string(textStopTime.Text);

                        text.Append(": ");
                        // The start part opens the bracket and always ends with " to ", so the end
                        // part below only has to append its value and close the bracket.
                        if (!dontRestrictStartTime.Checked)
                        {
                            text.Append("[");
                            if (radioAbsolute.Checked)
                            {
                                text.Append(startDayValue);
                                text.Append(" ");
                            }
                            text.Append(startTimeValue);
                            text.Append(" to ");
                        }
                        else if (radioAbsolute.Checked)
                        {
                            // Absolute mode with an open start shows the word start instead of a
                            // date and time.
                            text.Append("[start to ");
                        }
                        else
                        {
                            // Date-less mode with an open start shows midnight as the lower bound.
                            text.Append("[00:00:00 to ");
                        }
                        
                        if (!dontRestrictStopTime.Checked)
                        {
                            if (radioAbsolute.Checked)
                            {
                                text.Append(stopDayValue);
                                text.Append(" ");
                            }
                            text.Append(stopTimeValue);
                            text.Append("]");
                        }
                        else if (radioAbsolute.Checked)
                        {
                            // An open end mirrors the start: end in absolute mode, 23:59:59 in
                            // date-less mode, each closing the bracket.
                            text.Append("end]");
                        }
                        else
                        {
                            text.Append("23:59:59]");
                        }
                    }
                    // Every call overwrites the whole label of the node held in m_treeNode, so the
                    // label never keeps text from an earlier state.
                    m_treeNode.Text = text.ToString();
                }
                #endregion
            }
        }


        private partial class TreeNodeContextAttribute : IDisplayTreeNode
        {
            /// <summary>
            /// Attribute descriptions the node was created with. The edit form adds one combo entry
            /// per element, in array order.
            /// </summary>
            private BinLogContextAttribute[] m_ContextAttributes;
            /// <summary>
            /// The array must not be null, because the edit form enumerates it. Building the edit
            /// form also selects the first attribute, when there is one, which runs the form's
            /// SetNodeText.
            /// </summary>
            public TreeNodeContextAttribute(BinLogContextAttribute[] contextAttributes)
            {
                m_ContextAttributes = contextAttributes;
                Text = "Context Attribute";
                m_editForm = new EditForm(this, m_ContextAttributes);
            }

            /// <summary>
            /// Returns null when m_editForm is not this node's EditForm. String, UUID and labeled
            /// UUID attributes give a string filter built from the list texts unchanged. Every
            /// other type, including an unknown one, gives a value filter built from the parsed
            /// numbers. The filter's enabled flag is copied from the enable checkbox, and inversion
            /// is applied last.
            /// </summary>
            public override ILogFilter BuildFilterCriteria()
            {
                ILogFilter filterCriteria = null;
                EditForm editForm = m_editForm as EditForm;
                if (editForm != null)
                {
                    // When nothing is selected, contextAttributeType reports String and
                    // contextAttributeName an empty string, so an empty combo still yields a
                    // string filter with an empty name.
                    if (editForm.contextAttributeType == EContextAttributeType.BIN_LOG_CONTEXT_ATTRIBUTE_STRING ||
                        editForm.contextAttributeType == EContextAttributeType.BIN_LOG_CONTEXT_ATTRIBUTE_UUID ||
                        editForm.contextAttributeType == EContextAttributeType.BIN_LOG_CONTEXT_ATTRIBUTE_LABELED_UUID)
                    {
                        filterCriteria = new LogFilterOnStringContextAttribute(editForm.contextAttributeName, editForm.contextValuesString) { enabled = editForm.m_EnableThisFilter.Checked };
                    }
                    else
                    {
                        UInt64Vector_t contextValues = new UInt64Vector_t();
                        // Every list entry is parsed as a decimal. A negative value is stored as
                        // its 64-bit two's complement, as signed attribute values are compared.
                        // Text that is not a number, or a too-large value, is skipped.
                        foreach (string s in (editForm).contextValuesString)
                        {
                            UInt64 parsedValue;
                            Int64 signedValue;
                            // Example: "42" is kept here as 42. "-1" fails this parse, reaches the
                            // Int64 branch and is stored as 18446744073709551615. "1e3" and
                            // "18446744073709551616" fail both parses and add nothing, so an
                            // all-invalid list gives a value filter with no values.
                            if (UInt64.TryParse(s, out parsedValue))
                            {
                                contextValues.Add(parsedValue);
                            }
                            else if (Int64.TryParse(s, out signedValue))
                            {
                                contextValues.Add(unchecked((UInt64)signedValue));
                            }
                        }

                        filterCriteria = new LogFilterOnValueContextAttribute(editForm.contextAttributeName, contextValues) { enabled = editForm.m_EnableThisFilter.Checked };
                    }
                    if (filterCriteria == null)
                    {
                        return null;
                    }

                    // The enabled flag is set on the inner filter above, before invert_filter
                    // receives it. The returned filter then replaces filterCriteria.
                    if (editForm.m_InvertThisFilter.Checked)
                    {
                        filterCriteria = invert_filter(filterCriteria);
                    }
                }
                return filterCriteria;
            }

            /// <summary>
            /// Fills the panel from a filter. It returns without change for null, for any filter
            /// that is neither a string nor a value context attribute filter, or when m_editForm is
            /// not an EditForm. Values are appended to whatever the list already holds; the list is
            /// not cleared first.
            /// </summary>
            public override void LoadFilterCriteria(ILogFilter filterCriteria)
            {
                if (filterCriteria == null)
                    return;

                LogFilterOnStringContextAttribute stringFilterCriteria = filterCriteria as LogFilterOnStringContextAttribute;
                LogFilterOnValueContextAttribute valueFilterCriteria = filterCriteria as LogFilterOnValueContextAttribute;
                if (stringFilterCriteria == null && valueFilterCriteria == null)
                    return;

                EditForm editForm = m_editForm as EditForm;
                if (editForm == null)
                    return;

                // The icon follows the invert checkbox as it currently stands; this method never
                // changes that checkbox.
                ImageIndex = editForm.m_InvertThisFilter.Checked ? FilterConfigDlg.IMAGE_EXCLUDE_FILTER : FilterConfigDlg.IMAGE_INCLUDE_FILTER;
                SelectedImageIndex = ImageIndex;

                string name = string.Empty;
                if (stringFilterCriteria != null)
                {
                    StringVector_t stringValues = new StringVector_t();
                    stringFilterCriteria.get_attribute_values(stringValues);
                    // String values are copied verbatim, in the order get_attribute_values fills
                    // the vector.
                    foreach (string value in stringValues)
                    {
                        editForm.listSearchStrings.Items.Add(value);
                    }

                    name = stringFilterCriteria.attribute_name;
                    editForm.m_EnableThisFilter.Checked = stringFilterCriteria.is_enabled();
                }
                else if (valueFilterCriteria != null)
                {
                    UInt64Vector_t UInt64Values = new UInt64Vector_t();
                    valueFilterCriteria.get_attribute_values(UInt64Values);
                    // Values appear as unsigned decimals, so one entered as -1 reloads as
                    // 18446744073709551615. That text passes UInt64.TryParse in
                    // BuildFilterCriteria and gives back the same 64 bits.
                    foreach (UInt64 value in UInt64Values)
                    {
                        editForm.listSearchStrings.Items.Add(value.ToString());
                    }

                    name = valueFilterCriteria.attribute_name;
                    editForm.m_EnableThisFilter.Checked = valueFilterCriteria.is_enabled();
                }

                // A strikeout font is applied only for a disabled filter; loading an enabled
                // filter leaves NodeFont as it was.
                if (!editForm.m_EnableThisFilter.Checked)
                {
                    NodeFont = GetStrikeoutFont();
                }
                StateImageIndex = editForm.m_EnableThisFilter.Checked ? FilterConfigDlg.STATE_IMAGE_CHECKED : FilterConfigDlg.STATE_IMAGE_UNCHECKED;

                // The combo is searched by attribute name and the first match is selected. Because
                // the combo is not sorted, items are checked in the order they were added.
                bool found = false;
                for (int i = 0; i < editForm.comboContextAttribute.Items.Count; i++)
                {
                    EditForm.ContextComboItem contextItem = editForm.comboContextAttribute.Items[i] as EditForm.ContextComboItem;
                    if (contextItem != null && contextItem.Name == name)
                    {
                        found = true;
                        editForm.comboContextAttribute.SelectedIndex = i;
                        break;
                    }
                }

                // An attribute missing from the list gets a new entry whose type comes only from
                // the filter class: String for string filters and UInt64 for value filters. A UUID
                // filter reloaded this way therefore shows as String but still builds a string
                // filter again. A value filter likewise still builds a value filter, so the filter
                // kind survives the round trip.
                if (!found)
                {
                    EContextAttributeType type = stringFilterCriteria != null ? EContextAttributeType.BIN_LOG_CONTEXT_ATTRIBUTE_STRING : EContextAttributeType.BIN_LOG_CONTEXT_ATTRIBUTE_UINT64;
                    int index = editForm.comboContextAttribute.Items.Add(new EditForm.ContextComboItem(name, type));
                    editForm.comboContextAttribute.SelectedIndex = index;
                }
                // Changing SelectedIndex already runs SetNodeText through the combo handler, but
                // only when the index actually changes. This call covers the case where the
                // matching item was already selected, such as index 0 after construction.
                editForm.SetNodeText();
            }

            /// <summary>
            /// Every entry is accepted here; numeric text that does not parse is dropped later in
            /// BuildFilterCriteria. strCustomMessage is left untouched.
            /// </summary>
            public override bool validate(ref string strCustomMessage)
            {
                return true;
            }

            public partial class EditForm : IDisplayEditBase {
                /// <summary>
                /// The list box holds the entered values as text and is the only source for both
                /// contextValuesString and the node label. The combo items are ContextComboItem
                /// objects carrying Name and Type.
                /// </summary>
                internal System.Windows.Forms.Label labelAttributeName;
                internal System.Windows.Forms.ComboBox comboContextAttribute;
                internal AcceptingTextBox textSearchString;
                internal System.Windows.Forms.Label labelSearchString;
                internal System.Windows.Forms.Button buttonAddSearchString;
                internal System.Windows.Forms.Button buttonDelSearchString;
                internal System.Windows.Forms.ListBox listSearchStrings;
                private BinLogContextAttribute[] m_ContextAttributes;
                /// <summary>
                /// Controls here are created one by one just before being configured, and their
                /// positions are chained. Each must exist before the next control that reads its
                /// Bottom or Right.
                /// </summary>
                public EditForm(IDisplayTreeNode treeNode, BinLogContextAttribute[] contextAttributes)
                    : base(treeNode)
                {
                    m_ContextAttributes = contextAttributes;
                    this.SuspendLayout();
                    // ClientSize is set first because the Delete button and the list box are
                    // positioned from it. With width 709, the Delete button's Left is 709 - 6 - 60
                    // = 643.
                    this.ClientSize = new System.Drawing.Size(709, 340);

                    //
                    // m_EditFormLabel
                    //
                    this.m_EditFormLabel.Text = "Context Attribute Settings";

                    //
                    // labelAttributeName
                    //
                    this.labelAttributeName = new System.Windows.Forms.Label();
                    this.labelAttributeName.Name = "labelAttributeName";
                    this.labelAttributeName.Left = m_EnableThisFilter.Left;
                    this.labelAttributeName.Top = m_InvertThisFilter.Bottom + 10;
                    this.labelAttributeName.Width = 170;
                    this.labelAttributeName.Height = 17;
                    this.labelAttributeName.Visible = true;
                    this.labelAttributeName.Text = "Context A&ttribute:";
                    this.labelAttributeName.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    this.labelAttributeName.TabIndex = 10;

                    //
                    // comboContextAttribute
                    //
                    this.comboContextAttribute = new ComboBox();
                    this.comboContextAttribute.Name = "comboContextAttribute";
                    this.comboContextAttribute.Left = m_EnableThisFilter.Left;
                    this.comboContextAttribute.Top = labelAttributeName.Bottom;
                    this.comboContextAttribute.Width = 170;
                    this.comboContextAttribute.DropDownHeight = 150;
                    this.comboContextAttribute.Visible = true;
                    this.comboContextAttribute.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    this.comboContextAttribute.Sorted = false;
                    // DropDownList only allows picking existing entries. Sorted false keeps them
                    // in array order, so LoadFilterCriteria's index search sees that order.
                    this.comboContextAttribute.DropDownStyle = ComboBoxStyle.DropDownList;
                    // The handler is attached before items are added, so selecting the first item
                    // at the end of this constructor updates the search label and node text at
                    // once. It reads labelSearchString and listSearchStrings, which is why the
                    // combo is filled only after every control exists.
                    this.comboContextAttribute.SelectedIndexChanged += new EventHandler(comboContextAttribute_SelectedIndexChanged);
                    this.comboContextAttribute.TabIndex = 11;

                    //
                    // labelSearchString
                    //
                    this.labelSearchString = new System.Windows.Forms.Label();
                    this.labelSearchString.Name = "labelSearchString";
                    this.labelSearchString.Left = m_EnableThisFilter.Left;
                    this.labelSearchString.Top = comboContextAttribute.Bottom + 10;
                    this.labelSearchString.Width = 170;
                    this.labelSearchString.Height = 17;
                    this.labelSearchString.Visible = true;
                    this.labelSearchString.Text = "&Search Item:";
                    this.labelSearchString.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    this.labelSearchString.TabIndex = 12;

                    //
                    // textSearchString
                    //
                    this.textSearchString = new AcceptingTextBox();
                    // Enter in this box is routed to the same code as the Add button.
                    this.textSearchString.EnterPressed += new AcceptingTextBox.OnEnterPressedHandler(textSearchString_EnterPressed);
                    this.textSearchString.Name = "textSearchString";
                    this.textSearchString.Left = m_EnableThisFilter.Left;
                    this.textSearchString.Top = labelSearchString.Bottom;
                    this.textSearchString.Width = labelSearchString.Width;
                    this.textSearchString.Height = 17;
                    this.textSearchString.Visible = true;
                    this.textSearchString.Text = string.Empty;
                    this.textSearchString.Multiline = false;
                    this.textSearchString.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    this.textSearchString.TabStop = true;
                    this.textSearchString.TabIndex = 13;

                    //
                    // buttonAddSearchString
                    //
                    this.buttonAddSearchString = new System.Windows.Forms.Button();
                    this.buttonAddSearchString.Name = "buttonAddSearchString";
                    this.buttonAddSearchString.Width = 60;
                    this.buttonAddSearchString.Top = textSearchString.Bottom + 3;
                    // The Add button's right edge lines up with the text box's right edge, 3 px
                    // below it.
                    this.buttonAddSearchString.Left = textSearchString.Right - buttonAddSearchString.Width;
                    this.buttonAddSearchString.Height = 25;
                    this.buttonAddSearchString.Visible = true;
                    this.buttonAddSearchString.Text = "&Add";
                    this.buttonAddSearchString.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    this.buttonAddSearchString.TabStop = true;
                    this.buttonAddSearchString.TabIndex = 14;
                    this.buttonAddSearchString.Click += new EventHandler(buttonAddSearchString_Click);

                    //
                    // buttonDelSearchString
                    //
                    this.buttonDelSearchString = new System.Windows.Forms.Button();
                    this.buttonDelSearchString.Name = "buttonDelSearchString";
                    this.buttonDelSearchString.Width = 60;
                    // The Delete button sits near the top right corner and is anchored Top and
                    // Right, so it keeps its distance from the right edge when the panel is
                    // resized.
                    this.buttonDelSearchString.Top = this.m_EnableThisFilter.Top + 15;
                    this.buttonDelSearchString.Left = ClientSize.Width - 6 - buttonDelSearchString.Width;
                    this.buttonDelSearchString.Height = 25;
                    this.buttonDelSearchString.Visible = true;
                    this.buttonDelSearchString.Text = "&Delete";
                    this.buttonDelSearchString.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                    this.buttonDelSearchString.TabStop = true;
                    this.buttonDelSearchString.TabIndex = 15;
                    this.buttonDelSearchString.Click += new EventHandler(buttonDelSearchString_Click);

                    //
                    // listSearchStrings
                    //
                    this.listSearchStrings = new ListBox();
                    this.listSearchStrings.Name = "listSearchStrings";
                    this.listSearchStrings.Top = this.buttonDelSearchString.Bottom + 6;
                    this.listSearchStrings.Left = this.textSearchString.Right + 15;
                    // The list fills the space right of the text box, from 6 px under the Delete
                    // button to 6 px from the bottom and right edges. Anchored on all four sides,
                    // it grows and shrinks with the panel. Example: if the text box's Right is R,
                    // the list starts at R + 15 and is 709 - 6 - (R + 15) px wide.
                    this.listSearchStrings.Height = ClientSize.Height - 6 - listSearchStrings.Top;
                    this.listSearchStrings.Width = ClientSize.Width - 6 - listSearchStrings.Left;
                    this.listSearchStrings.Visible = true;
                    this.listSearchStrings.Sorted = false;
                    this.listSearchStrings.TabStop = true;
                    this.listSearchStrings.TabIndex = 16;
                    this.listSearchStrings.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    // Clicking an entry copies its text into the search box, where it can be
                    // edited and added again.
                    this.listSearchStrings.MouseClick += new MouseEventHandler(listSearchStrings_MouseClick);

                    this.Controls.Add(this.labelAttributeName);
                    this.Controls.Add(this.labelSearchString);
                    this.Controls.Add(this.textSearchString);
                    this.Controls.Add(this.buttonAddSearchString);
                    this.Controls.Add(this.buttonDelSearchString);
                    this.Controls.Add(this.listSearchStrings);
                    this.Controls.Add(this.comboContextAttribute);
                    this.ResumeLayout(false);
                    this.PerformLayout();

                    // Each attribute becomes one ContextComboItem. With an empty array nothing is
                    // selected, and the search label keeps its plain text.
                    foreach (BinLogContextAttribute contextAttribute in m_ContextAttributes)
                    {
                        comboContextAttribute.Items.Add(new ContextComboItem(contextAttribute));
                    }
                    if (comboContextAttribute.Items.Count > 0)
                    {
                        comboContextAttribute.SelectedIndex = 0;
                    }
                }

                public override void setFocusToDefaultControl()
                {
                    this.comboContextAttribute.Focus();
                }

                #region CHANGE_EDIT_STATE_EVENTS
                /// <summary>
                /// Shows the selected attribute's type in the search label, for example
                /// "&amp;Search Item: (UInt64 type)"; an enum value not listed shows Unknown. With
                /// no selection the label is left as it was, but the node text is still refreshed.
                /// </summary>
                private void comboContextAttribute_SelectedIndexChanged(object sender, EventArgs e)
                {
                    if (comboContextAttribute.SelectedItem != null)
                    {
                        string stringLabel = "&Search Item: (";
                        switch ((comboContextAttribute.SelectedItem as ContextComboItem).Type)
                        {
                            case EContextAttributeType.BIN_LOG_CONTEXT_ATTRIBUTE_INT32:
                                stringLabel += "Int32";
                                break;
                            case EContextAttributeType.BIN_LOG_CONTEXT_ATTRIBUTE_UINT32:
                                stringLabel += "UInt32";
                                break;
                            case EContextAttributeType.BIN_LOG_CONTEXT_ATTRIBUTE_INT64:
                                stringLabel += "Int64";
                                break;
                            case EContextAttributeType.BIN_LOG_CONTEXT_ATTRIBUTE_UINT64:
                                stringLabel += "UInt64";
                                break;
                            case EContextAttributeType.BIN_LOG_CONTEXT_ATTRIBUTE_POINTER:
                                stringLabel += "Pointer";
                                break;
                            case EContextAttributeType.BIN_LOG_CONTEXT_ATTRIBUTE_STRING:
                                stringLabel += "String";
                                break;
                            case EContextAttributeType.BIN_LOG_CONTEXT_ATTRIBUTE_UUID:
                                stringLabel += "UUID";
                                break;
                            case EContextAttributeType.BIN_LOG_CONTEXT_ATTRIBUTE_LABELED_UUID:
                                stringLabel += "Labeled UUID";
                                break;
                            default:
                                stringLabel += "Unknown";
                                break;
                        }
                        stringLabel += " type)";
                        labelSearchString.Text = stringLabel;
                    }
                    SetNodeText();
                }

                /// <summary>
                /// Does nothing when no entry is selected. After removal the selection stays at the
                /// same position, so repeated Deletes remove consecutive entries. Example: in [a,
                /// b, c], deleting b at index 1 leaves [a, c] with c selected. Deleting c then
                /// leaves [a]; since the count 1 is not above index 1, the last entry, a, is
                /// selected. Deleting the only entry leaves nothing selected.
                /// </summary>
                private void buttonDelSearchString_Click(object sender, EventArgs e)
                {
                    int index = listSearchStrings.SelectedIndex;
                    if (index != -1)
                    {
                        listSearchStrings.Items.RemoveAt(index);
                        if (listSearchStrings.Items.Count > index)
                        {
                            listSearchStrings.SelectedIndex = index;
                        }
                        else if (listSearchStrings.Items.Count > 0)
                        {
                            listSearchStrings.SelectedIndex = listSearchStrings.Items.Count - 1;
                        }
                        this.SetNodeText();
                    }
                }

                /// <summary>
                /// Any non-empty text is appended, including duplicates and whitespace-only text.
                /// The search box keeps its text after adding.
                /// </summary>
                private void buttonAddSearchString_Click(object sender, EventArgs e)
                {
                    if (textSearchString.Text != String.Empty)
                    {
                        listSearchStrings.Items.Add(textSearchString.Text);
                        this.SetNodeText();
                    }
                }

                /// <summary>
                /// Only left clicks are handled. IndexFromPoint returns -1 when the click lands
                /// below the last entry, which leaves the search box unchanged. Any exception
                /// during the copy is caught and discarded.
                /// </summary>
                private void listSearchStrings_MouseClick(object sender, MouseEventArgs e)
                {
                    try
                    {
                        if (e.Button == MouseButtons.Left)
                        {
                            int index = listSearchStrings.IndexFromPoint(e.Location);
                            if (index > -1)
                            {
                                string displayText = this.listSearchStrings.Items[index].ToString();
                                this.textSearchString.Text = displayText;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                /// <summary>
                /// Forwards to the Add handler, so Enter goes through the same empty-text check.
                /// </summary>
                private void textSearchString_EnterPressed(object sender, EventArgs e)
                {
                    buttonAddSearchString_Click(sender, e);
                }

                #endregion
                /// <summary>
                /// Builds "Context Attribute: N=v1, v2, ", where N is the selected item's
                /// ToString() text and the values come in list order. Each value is followed by ",
                /// ", including the last. With an empty list the label is just "Context Attribute",
                /// even when an attribute is selected. With values but no selection, the N= part is
                /// left out.
                /// </summary>
                internal void SetNodeText()
                {
                    StringBuilder text = new StringBuilder();
                    text.Append("Context Attribute");
                    if (listSearchStrings.Items.Count > 0)
                    {
                        text.Append(": ");
                        if (comboContextAttribute.SelectedIndex > -1)
                        {
                            text.Append(comboContextAttribute.SelectedItem.ToString());
                            text.Append("=");
                        }
                        // The foreach casts each entry to string, which holds because this file
                        // only adds strings to the list.
                        foreach (string searchTerm in listSearchStrings.Items)
                        {
                            text.Append(searchTerm);
                            text.Append(", ");
                        }
                    }
                    m_treeNode.Text = text.ToString();
                }

                public partial class AcceptingTextBox : TextBox
                {
                    /// <summary>
                    /// AcceptsReturn lets the box take Enter. The edit form later sets Multiline to
                    /// false, so Enter does not insert a line.
                    /// </summary>
                    public AcceptingTextBox()
                    {
                        this.AcceptsReturn = true;
                    }
                    /// <summary>
                    /// The edit form subscribes textSearchString_EnterPressed to this event to
                    /// treat Enter like the Add button.
                    /// </summary>
                    public delegate void OnEnterPressedHandler(object sender, EventArgs e);
                    public event OnEnterPressedHandler EnterPressed;
                    /// <summary>
                    /// Reporting Return as an input key keeps the key in the text box instead of
                    /// letting the containing form handle it, for example through a default accept
                    /// button.
                    /// </summary>
                    protected override bool IsInputKey(Keys keyData)
                    {
                        if (keyData == Keys.Return)
                        {
                            return true;
                        }
                        return base.IsInputKey(keyData);
                    }
                }

                /// <summary>
                /// Falls back to String when no item is selected, which steers BuildFilterCriteria
                /// to a string filter.
                /// </summary>
                public EContextAttributeType contextAttributeType
                {
                    get
                    {
                        return comboContextAttribute.SelectedItem == null ? EContextAttributeType.BIN_LOG_CONTEXT_ATTRIBUTE_STRING : (comboContextAttribute.SelectedItem as ContextComboItem).Type;
                    }
                }

                /// <summary>
                /// Returns an empty string when no item is selected. Otherwise it returns the Name
                /// of the ContextComboItem, the same field LoadFilterCriteria matches on.
                /// </summary>
                public string contextAttributeName
                {
                    get
                    {
                        return comboContextAttribute.SelectedItem == null ? string.Empty : (comboContextAttribute.SelectedItem as ContextComboItem).Name;
                    }
                }

                /// <summary>
                /// Each read builds a new vector holding every list entry's text in list order.
                /// Changes to the returned vector do not reach the list box.
                /// </summary>
                public StringVector_t contextValuesString
                {
                    get
                    {
                        StringVector_t values = new StringVector_t();
                        for (int i = 0; i < listSearchStrings.Items.Count; ++i)
                        {
                            values.Add(listSearchStrings.Items[i].ToString());
                        }
                        return values;
                    }
                }
            }
        }
    }
}
