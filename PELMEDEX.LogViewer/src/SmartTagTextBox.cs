using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// Extended the text box so that it can be drawn with blue, dotted underlines for each item that matches
    /// certain values if the text matches any of the values contained in a managed list of such strings.
    /// For example, if the box contains 25 lines of text and one of those has a specific queue uuid contained
    /// within it then we will render it with a different visual attribute... and may do a tool tip on MouseOver
    /// events.
    /// </summary>
    class SmartTagTextBox : TextBox
    {
        /// <summary>
        /// Copies the tags so later changes to the caller's list do not affect this box; resets the
        /// remembered tooltip so a stale label is not shown for a changed list, then redraws.
        /// </summary>
        public void set_smart_tags(List<KeyValuePair<String,String>> tags)
        {
            m_smartTags.Clear();
            foreach( var tag in tags )
            {
                m_smartTags.Add(new KeyValuePair<string, string>(tag.Key, tag.Value));
            }
            m_toolTipIndex = -1;
            m_toolTip.SetToolTip(this, String.Empty);
            draw_smart_tags();
        }

        //For the control's initial global load
        public SmartTagTextBox()
        {
            this.MouseMove += new MouseEventHandler(SmartTagTextBox_MouseMove);
            this.MouseClick += new MouseEventHandler(SmartTagTextBox_MouseClick);
            this.MouseDown += new MouseEventHandler(SmartTagTextBox_MouseDown);
            this.FontChanged += new EventHandler(SmartTagTextBox_FontChanged);
            m_toolTip = new ToolTip();
            m_toolTip.ShowAlways = true;
            // The character size for the hover bounds test in MouseMove is measured as soon as the
            // handle exists, and again whenever the font changes.
            this.HandleCreated += new EventHandler(SmartTagTextBox_FontChanged);
            // Mono's TextBox comes with its own ContextMenu, which is shown instead of the
            // ContextMenuStrip the main form gives this box.
            this.ContextMenu = null;
        }

        //This is the main entry point for drawing the lines on top of any matches with smart tags
        protected override void WndProc(ref Message m)
        {
            // The underlines are drawn after the base paint on top of the finished text; drawing
            // first would have them painted over.
            base.WndProc(ref m);
            if( m.Msg == WM_PAINT )
            {
                draw_smart_tags();
            }
        }

        private void draw_smart_tags()
        {
            Graphics g = null;
            try
            {
                String s = this.Text;

                if (!String.IsNullOrEmpty(s))
                {
                    StringFormat format = StringFormat.GenericTypographic;
                    format.FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
                    foreach (var kvp in m_smartTags)
                    {
                        int index = -1;
                        var key = kvp.Key;
                        // Ordinal-free IndexOf uses the current culture. Searching from index + 1
                        // finds overlapping matches, so "aaa" with key "aa" is underlined twice.
                        index = s.IndexOf(key);
                        while (index != -1)
                        {
                            // The Graphics is created lazily, only once a match exists, and
                            // disposed below even after an exception.
                            if (g == null)
                            {
                                g = CreateGraphics();
                            }

                            Point pos = GetPositionFromCharIndex(index);
                            CharacterRange[] ranges = { new CharacterRange(0, key.Length) };
                            Region[] regions = new Region[1];
                            format.SetMeasurableCharacterRanges(ranges);
                            // Measures the key alone in a 10000 by 10000 box so it never wraps or
                            // clips; the width gives the underline length from the match's start
                            // point.
                            regions = g.MeasureCharacterRanges(key, this.Font, new RectangleF(0f, 0f, 10000.0f, 10000.0f), format);
                            RectangleF newPos = regions[0].GetBounds(g);

                            // Two lines at 2 pixels apart form the double underline just below the
                            // measured text height.
                            g.DrawLine(Pens.Blue, pos.X, pos.Y + newPos.Height, pos.X + newPos.Width - 1, pos.Y + newPos.Height);
                            g.DrawLine(Pens.Blue, pos.X, pos.Y + newPos.Height+2, pos.X + newPos.Width - 1, pos.Y + newPos.Height+2);
                            index = s.IndexOf(key, index + 1);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }

            if (g != null)
            {
                g.Dispose();
                g = null;
            }
        }

        // A series of event handlers

        void SmartTagTextBox_FontChanged(object sender, EventArgs e)
        {
            //recalculate how much space a single character takes up in this specific font in this specific control
            Graphics g = CreateGraphics();
            // "W" is used as a wide character to size the hover box in MouseMove.
            m_charSize = g.MeasureString("W", this.Font);
            g.Dispose();
        }

        void SmartTagTextBox_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                draw_smart_tags();
            }
            catch (System.Exception)
            {
            }
        }

        void SmartTagTextBox_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                draw_smart_tags();
            }
            catch (System.Exception)
            {
            }
        }

        void SmartTagTextBox_MouseMove(object sender, MouseEventArgs e)
        {
            //first take care of if the mouse is being dragged then make sure
            //that the dotted lines are drawn beneath the text
            try
            {
                // While a button is held, selection drawing can paint over the lines, so they are
                // redrawn on every move.
                if (Control.MouseButtons != 0)
                {
                    draw_smart_tags();
                }
            }
            catch (Exception)
            {
            }

            //now consider normal hovers at a location that contain fixed strings
            try
            {
                //if there's no text in the control or we don't have to worry about smart tags then return
                if (this.Text.Length == 0 ||
                    m_smartTags.Count == 0)
                {
                    return;
                }

                //if the mouse isn't positioned literally over a character then return
                int ltv_toolTipIndex = -1;
                int pos = GetCharIndexFromPosition(e.Location);
                // The char under the mouse is the anchor; each occurrence of it within a name is
                // tried as the offset where the name would start in the text.
                char c1 = this.Text[pos];
                Point pt = GetPositionFromCharIndex(pos);

                // GetCharIndexFromPosition returns the nearest char even past the end of a line,
                // so points more than one char width or height away clear the tooltip.
                if (pt.X + m_charSize.Width < e.Location.X ||
                    pt.Y + m_charSize.Height < e.Location.Y)
                {
                    m_toolTipIndex = -1;
                    m_toolTip.SetToolTip(this, String.Empty);
                    return;
                }

                //search all smart tags to see if this particular char position
                //matches the tag within a single tag's length...  this is
                //an o(n^2)-ish type of function
                int idx, k;
                foreach (var kvp in m_smartTags)
                {
                    // Counts the list position of each tag, so the tooltip is reset only when the
                    // hovered tag changes, which avoids flicker.
                    ltv_toolTipIndex++;
                    var name = kvp.Key;
                    idx = -1;

                    //what index within the name does this character match?  if it doesn't
                    //match a character within the name and we still have data left then consider
                    //the next index value
                    while ((idx = name.IndexOf(c1, idx + 1)) >= 0)
                    {
                        //if the index we're using will not be beyond the buffer's start...
                        //and it'll really match the string characters within the smart tag...
                        //then
                        if (pos - idx >= 0 &&
                            String.Compare(this.Text, pos - idx, name, 0, name.Length) == 0)
                        {
                            //we found a matching string.
                            if (ltv_toolTipIndex != m_toolTipIndex)
                            {
                                m_toolTipIndex = ltv_toolTipIndex;
                                m_toolTip.SetToolTip(this, kvp.Value);
                            }
                            return;
                        }
                    }
                }

                m_toolTipIndex = -1;
                m_toolTip.SetToolTip(this, String.Empty);
            }
            catch (System.Exception)
            {
            }
        }

        private int m_toolTipIndex = -1;
        private ToolTip m_toolTip;
        private SizeF m_charSize;
        List<KeyValuePair<String,String>> m_smartTags = new List<KeyValuePair<string, string>>();
        private const int WM_PAINT = 0x0f;
    }
}
