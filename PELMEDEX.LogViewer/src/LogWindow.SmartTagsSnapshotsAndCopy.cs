/*
 * Draws the cells of a log list view, finds smart tags and regex matches under the mouse, restores
 * saved view snapshots, and turns log messages into HTML, CSV, RTF or plain text for copying.
 * Message cells are split at '\n', and the pieces are laid out side by side on one line, each
 * piece starting where the previous one's measured width ended. get_smart_tag_for_location walks
 * that same piece layout, so its hit areas line up with what RenderLogColumnMessageString and
 * draw_smart_tags painted. Smart tags come from m_smartTagDictionary (tag text to replacement) and
 * underlined candidates from the regexes in m_smartTagPotentials; m_smartTagDrawnAsInfo switches
 * tags between a replacement info box and a small red corner triangle. Snapshot restore runs in a
 * fixed order (filter, then first visible message, then bookmarks), and the filter step tells the
 * next step whether the loaded rows were already reset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;



namespace PELMEDEX.LogViewer
{
    public partial class LogWindow : Form
    {
        /// <summary>
        /// Draws a plain column cell with TextRenderer in the row's text color: highlight text when
        /// the row is selected and the window holds focus, inactive caption text when it is
        /// selected without focus, and window text otherwise. trimMode picks the TextRenderer
        /// ellipsis or break flag, and align picks the horizontal placement.
        /// </summary>
        private void RenderLogColumnGeneralString(PaintEventArgs e, Font font, Rectangle rcSubItem, string Data, bool bSelected, StringAlignment align, System.Drawing.StringTrimming trimMode) {
            StringFormat psF = new StringFormat(StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap);

            psF.Trimming = trimMode;
            psF.Alignment = align;
            psF.LineAlignment = align;

            Color c = bSelected ?(ContainsFocus ? SystemColors.HighlightText : SystemColors.InactiveCaptionText) : SystemColors.WindowText;

            TextFormatFlags tf = TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.NoPadding;

            // Only EllipsisPath needs extra work. The other listed trim modes each map onto one
            // TextRenderer flag, and trim modes not listed add no flag.
            switch(trimMode) {
            case System.Drawing.StringTrimming.EllipsisCharacter:
                tf |= TextFormatFlags.EndEllipsis;
                break;
            case System.Drawing.StringTrimming.EllipsisPath:
                tf |= TextFormatFlags.PathEllipsis;

                // Draw the meant-to-be-clipped text to the right of the column, clipped, and still with ellipsis.
                // Then we get a path with an initial backslash that can be deleted by hand before we send off the
                // real draw.

                string Data2 = Data.Replace('/', '\\');

                // The current clip is saved so that the trial draw below can be clipped to the
                // cell and the clip restored afterwards.
                RectangleF oldClip = e.Graphics.ClipBounds;

                e.Graphics.SetClip(rcSubItem);

                // The target rectangle starts 7 pixels right of the cell while the clip is the
                // cell itself, so nothing of this trial draw shows. It is run only for the
                // path-ellipsis text it leaves in Data2, with the path already in backslash form.
                TextRenderer.DrawText(e.Graphics, Data2, font, new Rectangle(rcSubItem.Left + rcSubItem.Width + 7, rcSubItem.Top, rcSubItem.Width - 3, rcSubItem.Height), System.Drawing.Color.Red, tf | TextFormatFlags.ModifyString);

                e.Graphics.SetClip(oldClip);

                // All backslashes become slashes, including any that were in Data to begin with.
                Data = Data2.Replace('\\', '/');

                // This adjustment is needed if the ellipsis has to be forced early.
                int iFirst = Data.IndexOf(((char)(0)));

                // A NUL character marks where the shortened text ends, and everything from it on
                // is dropped. With no NUL the text is kept whole.
                if (iFirst > -1) {
                    Data = Data.Substring(0, iFirst);
                }

                // The path has already been shortened in Data, so the final draw swaps path
                // ellipsis for plain end ellipsis.
                tf &= ~TextFormatFlags.PathEllipsis;
                tf |= TextFormatFlags.EndEllipsis;
                break;
            case System.Drawing.StringTrimming.EllipsisWord:
                tf |= TextFormatFlags.WordEllipsis;
                break;
            case System.Drawing.StringTrimming.Word:
                tf |= TextFormatFlags.WordBreak;
                break;
            }

            // Only Center and Far add a flag. Near leaves TextRenderer's default left alignment.
            switch(align) {
            case StringAlignment.Center:
                tf |= TextFormatFlags.HorizontalCenter;
                break;
            case StringAlignment.Far:
                tf |= TextFormatFlags.Right;
                break;
            }
            
            TextRenderer.DrawText(e.Graphics, Data, font, rcSubItem, c, tf);
        }
		
        /// <summary>
        /// Returns the pixel width of the whole of text as laid out in layoutRect with format. The
        /// width comes from the bounds of one character range covering every character, plus 1,
        /// then truncated: a width of 41.6 gives 42, and 41.0 also gives 42. Null or empty text
        /// measures 0 without touching format. Otherwise the range stays set on format, and each
        /// measuring method here sets its own range again before measuring.
        /// </summary>
        private int DoMeasureText(Graphics g, Font font, RectangleF layoutRect, string text, StringFormat format) {
            if (string.IsNullOrEmpty(text)) {
                return 0;
            }

            CharacterRange[] characterRanges = {new CharacterRange(0, text.Length)};

            Region[] regions = new Region[1];

            format.SetMeasurableCharacterRanges(characterRanges);

            regions = g.MeasureCharacterRanges(text, font, layoutRect, format);

            RectangleF r = regions[0].GetBounds(g);

            return (int)(r.Width + 1.0);
        }

        /// <summary>
        /// Finds the first regex match from m_smartTagPotentials whose measured bounds contain
        /// location, and returns its text through hotTrackValue. Regexes are tried in list order,
        /// and within one regex matches are tried in order of position, with all four bound edges
        /// counting as inside. Returns false and leaves hotTrackValue unchanged when nothing is hit
        /// or when matching or measuring throws.
        /// </summary>
        private bool get_hot_track_item_for_location(System.String textString, System.Drawing.Point location, System.Drawing.Graphics g, System.Drawing.Font font, System.Drawing.RectangleF layoutRect, System.Drawing.StringFormat fmt, ref System.String hotTrackValue)
        {
            try {
                foreach (System.Text.RegularExpressions.Regex r in this.m_smartTagPotentials) {
                    int index = 0;

                    while (true) {
                        Match m = r.Match(textString, index);

                        if (!m.Success) {
                            break;
                        }

                        int charindex = m.Index;
                        int charcount = m.Length;

                        System.Drawing.CharacterRange[] characterRanges = new System.Drawing.CharacterRange[1] {new System.Drawing.CharacterRange(charindex, charcount)};

                        System.Drawing.Region[] regions = new System.Drawing.Region[1];

                        fmt.SetMeasurableCharacterRanges(characterRanges);

                        regions = g.MeasureCharacterRanges(textString, font, layoutRect, fmt);

                        System.Drawing.RectangleF r2 = regions[0].GetBounds(g);

                        bool b = ((location.X >= r2.Left) && (location.X <= r2.Right) && (location.Y >= r2.Top) && (location.Y <= r2.Bottom));

                        if (b) {
                            hotTrackValue = m.Value;
                            return true;
                        }

                        // Restarting at charindex + 1 rather than at the match's end lets a match
                        // that starts inside the previous one also be tried.
                        index = (charindex + 1);
                    }
                }
            }
            catch(Exception) {}

            return false;
        }
 
        /// <summary>
        /// Tells whether location's X falls in the column whose header text is exactly "Message".
        /// Header columns are walked left to right, and their widths are summed into columnLeft.
        /// The probe rectangle spans location.Y - 2 to location.Y + 2, so only X decides, and its
        /// right edge is exclusive. Example with widths 20 and 100 and a Message column of 300: X =
        /// 150 misses the first two columns and lands in the third, giving columnLeft = 120,
        /// columnWidth = 300 and true. The walk stops with false once the point falls in another
        /// column or the Message column is passed. columnWidth is written only on success.
        /// </summary>
        private bool is_in_message_column(System.Drawing.Point location, ref int columnLeft, ref int columnWidth)
        {
            columnLeft = 0;
            
            for (int i = 0; i < listView1.m_headerCtrl.Columns.Count; i++) {
                System.Windows.Forms.ColumnHeader h = listView1.m_headerCtrl.Columns[i];

                System.Drawing.Rectangle r = new System.Drawing.Rectangle(columnLeft, location.Y - 2, h.Width, 4);

                if (r.Contains(location)) {
                    if (h.Text != "Message") {
                        break;
                    }

                    columnWidth = r.Width;

                    return true;
                }

                if (h.Text == "Message") {
                    break;
                }

                columnLeft +=r.Width;
            }

            return false;
        }

        /// <summary>
        /// Returns the position, in m_smartTagDictionary's enumeration order, of the first smart
        /// tag whose hit area contains location. Returns -1 if none does or if anything throws. For
        /// each tag the text is split at '\n' and the pieces are laid out side by side, the same
        /// way RenderLogColumnMessageString draws them. A piece is not tested once col has reached
        /// layoutRect.Right.
        /// </summary>
        int get_smart_tag_for_location(PointF location, System.String textString, Graphics g, Font font, RectangleF layoutRect, StringFormat fmt) {
            try {
                int round = -1;

                foreach (KeyValuePair<String, String> kvp in m_smartTagDictionary) {
                    String smartTag = kvp.Key;

                    round++;

                    // col restarts at the left edge for every tag, so each tag walks the full
                    // piece layout.
                    float col = layoutRect.Left;

                    int index = 0;

                    while(textString.Length > index && col < layoutRect.Right) {
                        RectangleF rr = new RectangleF(col, layoutRect.Top, layoutRect.Right - col, layoutRect.Height);

                        int indexnl = textString.IndexOf('\n', index);

                        // A piece that ends at a newline leaves the '\n' out, and the next piece
                        // starts just after it. For "ab\ncd", "ab" is tested at layoutRect.Left
                        // and "cd" at Left plus the measured width of "ab".
                        if (indexnl > -1) {
                            String sub = textString.Substring(index, indexnl - index);

                            if (get_smart_tag_for_location_aux(location, sub, g, font, rr, fmt, smartTag, kvp.Value)) {
                                return round;
                            }

                            col += DoMeasureText(g, font, rr, sub, fmt);

                            index = (indexnl + 1);
                        }
                        else if (index == 0) {
                            if (get_smart_tag_for_location_aux(location, textString, g, font, rr, fmt, smartTag, kvp.Value)) {
                                return round;
                            }

                            col += DoMeasureText(g, font, rr, textString, fmt);

                            index = textString.Length;
                        }
                        else {
                            // Text after the last newline forms the final piece. A trailing '\n'
                            // leaves index equal to the length, so no empty piece is tested.
                            String sub = textString.Substring(index);

                            if (get_smart_tag_for_location_aux(location, sub, g, font, rr, fmt, smartTag, kvp.Value)) {
                                return round;
                            }

                            col += DoMeasureText(g, font, rr, sub, fmt);

                            index = textString.Length;
                        }
                    }
                }
            }
            catch(Exception) {}

            return -1;
        }

        /// <summary>
        /// Tests one piece of message text for a smart tag under the point. In info mode the hit
        /// area is the info box that draw_smart_tags paints (smart_tag_info_box). Otherwise the hit
        /// area is a square at the tag's bottom-right corner matching the red triangle from
        /// draw_smart_tags.
        /// </summary>
        private bool get_smart_tag_for_location_aux(PointF location, System.String textString, Graphics g, Font font, RectangleF layoutRect, StringFormat fmt, System.String smartTag, System.String smartTagRepl) {
            // A point outside this piece's layout rectangle cannot hit any tag in it, so measuring
            // is skipped.
            bool inLayout = ((location.X >= layoutRect.Left) && (location.X <= layoutRect.Right) && (location.Y >= layoutRect.Top) && (location.Y <= layoutRect.Bottom));

            if (inLayout) {
                // Every occurrence of the tag is tried, restarting one character after each start,
                // so overlapping occurrences are included.
                for (int charindex = textString.IndexOf(smartTag); charindex != -1; charindex = textString.IndexOf(smartTag, charindex + 1)) {
                    CharacterRange[] characterRanges = new CharacterRange[1] {new CharacterRange(charindex, smartTag.Length)};

                    Region[] regions = new Region[1];

                    fmt.SetMeasurableCharacterRanges(characterRanges);

                    regions = g.MeasureCharacterRanges(textString, font, layoutRect, fmt);

                    // tagBounds is the box around the tag's characters within this piece's layout.
                    // draw_smart_tags builds the triangle or info box from the same box.
                    RectangleF tagBounds = regions[0].GetBounds(g);

                    if (m_smartTagDrawnAsInfo) {
                        RectangleF box = smart_tag_info_box(g, font, fmt, tagBounds, smartTagRepl);

                        if ((location.X >= box.Left) && (location.X <= box.Right) && (location.Y >= box.Top) && (location.Y <= box.Bottom)) {
                            return true;
                        }
                    }
                    else {
                        int triangleSize = 6;
                        int triangleInset = 1;

                        // With triangleSize = 6 and triangleInset = 1 the accepted area is 10 pixels
                        // wide and 9 tall at the bottom-right of the tag, a bit larger than the
                        // 6-pixel triangle to make it easier to hit.
                        bool inTagCorner = ((location.X >= tagBounds.Right - triangleSize - 4) && (location.X <= tagBounds.Right) && (location.Y >= tagBounds.Bottom - triangleInset - triangleSize - 2) && (location.Y <= tagBounds.Bottom));

                        if (inTagCorner) {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The info box over a tag in info mode, as draw_smart_tags paints it and
        /// get_smart_tag_for_location_aux hit-tests it: the replacement's width, measured within the
        /// tag's bounds, plus 8, and the tag's height.
        /// </summary>
        private RectangleF smart_tag_info_box(Graphics g, Font font, StringFormat fmt, RectangleF tagBounds, System.String replacement) {
            int w = DoMeasureText(g, font, tagBounds, replacement, fmt);
            w += 8;

            float x;
            // When the box is narrower than the tag, it is centred over the tag. For a tag of
            // width 60 at Left 100 and a replacement measuring 32 (so w = 40), x = 100 + 10 = 110.
            // A box as wide as the tag or wider starts at the tag's left edge and runs past its
            // right edge.
            if (w < tagBounds.Width) {
                x = ((tagBounds.Width - ((float)w)) / 2.0f) + tagBounds.Left;
            }
            else {
                x = tagBounds.Left;
            }

            return new RectangleF(x, tagBounds.Top, w, tagBounds.Height);
        }

        /// <summary>
        /// Paints smart tags and regex candidates over text already drawn in layoutRect with fmt.
        /// Each occurrence of every dictionary tag gets either an info box with its replacement
        /// (when m_smartTagDrawnAsInfo is set) or a red corner triangle. After that, each regex
        /// match from m_smartTagPotentials is underlined. An exception stops the rest of the
        /// painting without notice.
        /// </summary>
        void draw_smart_tags(System.String textString, Graphics g, Font font, RectangleF layoutRect, StringFormat fmt, bool useInverseColor) {
            try {
                foreach (KeyValuePair<String, String> kvp in m_smartTagDictionary) {
                    String smartTag = kvp.Key;

                    for (int charindex = textString.IndexOf(smartTag); charindex != -1; charindex = textString.IndexOf(smartTag, charindex + 1)) {
                        CharacterRange[] characterRanges = new CharacterRange[1] {new CharacterRange(charindex, smartTag.Length)};

                        Region[] regions = new Region[1];

                        fmt.SetMeasurableCharacterRanges(characterRanges);

                        regions = g.MeasureCharacterRanges(textString, font, layoutRect, fmt);

                        RectangleF tagBounds = regions[0].GetBounds(g);

                        if (m_smartTagDrawnAsInfo) {
                            // The box comes from smart_tag_info_box, the same rectangle
                            // get_smart_tag_for_location_aux hit-tests, so clicks land where the
                            // box is painted.
                            RectangleF box = smart_tag_info_box(g, font, fmt, tagBounds, kvp.Value);

                            g.FillRectangle(SystemBrushes.Info, box.X, box.Y, box.Width, box.Height);
                            g.DrawRectangle(SystemPens.InfoText, box.X, box.Y, box.Width, box.Height);
                            // The replacement is drawn 2 pixels in from the box's left edge so
                            // that it clears the border. It uses fmt, so fmt's trimming applies
                            // when the text is too wide.
                            g.DrawString(kvp.Value, font, SystemBrushes.InfoText, new RectangleF(box.X + 2.0f, box.Y, box.Width - 2, box.Height), fmt);
                        }
                        else {
                            int triangleSize = 6;
                            int triangleInset = 1;

                            // A right triangle with sides of triangleSize = 6 pixels, lifted
                            // triangleInset = 1 pixel off the bottom of the tag text.
                            g.FillPolygon(Brushes.Red, new PointF[] {new PointF(tagBounds.Right, tagBounds.Bottom - triangleInset), new PointF(tagBounds.Right, tagBounds.Bottom - triangleSize - triangleInset), new PointF(tagBounds.Right - triangleSize, tagBounds.Bottom - triangleInset), new PointF(tagBounds.Right, tagBounds.Bottom - triangleInset)});
                        }
                    }
                }

                // Underlines are drawn after all dictionary tags, so they appear on top of any
                // info box covering the same text.
                foreach (Regex r in this.m_smartTagPotentials) {
                    int index = 0;

                    while (true) {
                        Match m = r.Match(textString, index);

                        if (!m.Success) {
                            break;
                        }

                        int charindex = m.Index;
                        int charcount = m.Length;

                        CharacterRange[] characterRanges = new CharacterRange[1] {new CharacterRange(charindex, charcount)};

                        Region[] regions = new Region[1];

                        fmt.SetMeasurableCharacterRanges(characterRanges);

                        regions = g.MeasureCharacterRanges(textString, font, layoutRect, fmt);

                        RectangleF matchBounds = regions[0].GetBounds(g);

                        Pen p = useInverseColor ? SystemPens.Highlight : SystemPens.HighlightText;
                        // useInverseColor picks the Highlight pen on the bottom edge of the match;
                        // otherwise the HighlightText pen is used one pixel higher. For a match
                        // with Bottom 20, the line lands at y 20 or y 19 respectively.
                        float y = useInverseColor ? matchBounds.Bottom : matchBounds.Bottom - 1;

                        g.DrawLine(p, matchBounds.Left, y, matchBounds.Right, y);

                        // Matches restart one character after each start, the same way
                        // get_hot_track_item_for_location walks them, so both see the same
                        // matches.
                        index = (charindex + 1);
                    }
                }
            }
            catch(Exception) {}
        }
 
        /// <summary>
        /// Builds the format every message-column pass uses for both drawing and measuring. It
        /// starts from a typographic base, which adds no extra padding, and keeps text on one line.
        /// Trailing spaces are counted, so a piece ending in spaces advances col by its full width.
        /// Clipping stays on, and ellipsis trimming applies at the rectangle's right edge. A clone
        /// is edited, so GenericTypographic itself is not modified.
        /// </summary>
        private StringFormat make_message_column_string_format() {
            StringFormat sf = (StringFormat)StringFormat.GenericTypographic.Clone();

            sf.FormatFlags |= (StringFormatFlags.NoWrap);
            sf.FormatFlags |= (StringFormatFlags.MeasureTrailingSpaces);
            sf.FormatFlags &= ~(StringFormatFlags.LineLimit);
            sf.FormatFlags &= ~(StringFormatFlags.NoClip);
            sf.Trimming = (StringTrimming.EllipsisCharacter);

            return sf;
        }

        /// <summary>
        /// Draws a message cell and returns how many pixels wide it came out. Each '\n'-separated
        /// piece is drawn at col and then has its smart tags painted over it. An optional hint
        /// follows the message. With measureOnly set, nothing is drawn, but the same width is
        /// computed. Example: at Left 100, "ab\ncd" with "ab" measuring 15 and "cd" measuring 14
        /// moves col from 100 to 115 to 129 and returns 29.
        /// </summary>
        private int RenderLogColumnMessageString(Graphics graphics, Rectangle rcSubItem, Font font, String messageString, String hintString, bool bSelected, bool measureOnly) {
            // Text past the first 4096 characters is dropped before layout, so it is never drawn
            // or measured.
            if (messageString.Length > 4096) {
                messageString = messageString.Substring(0, 4096);
            }

            StringFormat sf = make_message_column_string_format();

            int col = rcSubItem.Left;

            Brush b = bSelected ? (ContainsFocus ? SystemBrushes.HighlightText : SystemBrushes.InactiveCaptionText) : SystemBrushes.WindowText;

            int index = 0;

            // Layout stops once col reaches the cell's right edge, so later pieces are neither
            // drawn nor counted. Each piece's rectangle shrinks to the space left, and ellipsis
            // trimming cuts a piece that does not fit.
            while (messageString.Length > index && col < rcSubItem.Right) {
                System.Drawing.RectangleF rcMeasureWithMargins = new System.Drawing.RectangleF(col, rcSubItem.Top, rcSubItem.Right - col, rcSubItem.Height);

                int indexnl = messageString.IndexOf('\n', index);

                if (indexnl > -1) {
                    String sub = messageString.Substring(index, indexnl - index);

                    if (!measureOnly) {
                        graphics.DrawString(sub, font, b, rcMeasureWithMargins, sf);
                        // !bSelected becomes useInverseColor, so unselected rows get the
                        // bottom-edge Highlight underline and selected rows get the raised
                        // HighlightText one.
                        draw_smart_tags(sub, graphics, font, rcMeasureWithMargins, sf, !bSelected);
                    }

                    col += DoMeasureText(graphics, font, rcMeasureWithMargins, sub, sf);

                    index = (indexnl + 1);
                }
                else if (index == 0) {
                    if (!measureOnly) {
                        graphics.DrawString(messageString, font, b, rcMeasureWithMargins, sf);
                        draw_smart_tags(messageString, graphics, font, rcMeasureWithMargins, sf, !bSelected);
                    }

                    col += DoMeasureText(graphics, font, rcMeasureWithMargins, messageString, sf);

                    index = messageString.Length;
                }
                else {
                    String sub = messageString.Substring(index);

                    if (!measureOnly) {
                        graphics.DrawString(sub, font, b, rcMeasureWithMargins, sf);
                        draw_smart_tags(sub, graphics, font, rcMeasureWithMargins, sf, !bSelected);
                    }

                    col += DoMeasureText(graphics, font, rcMeasureWithMargins, sub, sf);

                    index = messageString.Length;
                }
            }

            // The hint is placed only if the message left room. Its width is added to col, so the
            // returned width includes it.
            if (!string.IsNullOrEmpty(hintString) && col < rcSubItem.Right) {
                System.Drawing.RectangleF rcMeasureWithMarginsIKY = new System.Drawing.RectangleF(col, rcSubItem.Top, rcSubItem.Right - col, rcSubItem.Height);

                if (!measureOnly) {
                    // On selected rows the hint uses the same color as the message; on unselected
                    // rows it is drawn in dark gray.
                    Brush b2 = bSelected ? (ContainsFocus ? SystemBrushes.HighlightText : SystemBrushes.InactiveCaptionText) : Brushes.DarkGray;
                    graphics.DrawString(hintString, font, b2, rcMeasureWithMarginsIKY, sf);
                }

                col += DoMeasureText(graphics, font, rcMeasureWithMarginsIKY, hintString, sf);
            }

            // col started at rcSubItem.Left, so subtracting Left gives the width alone. An empty
            // message with no hint returns 0.
            return (int)col - (int)rcSubItem.Left;
        }

        /// <summary>
        /// Draws image iImgIndex of the message-type image list at the cell's top-left corner, at
        /// the image's own size. A negative index draws nothing, and bSelected does not change the
        /// output.
        /// </summary>
        void RenderLogColumnGeneralIcon(PaintEventArgs e, Rectangle rcSubItem, int iImgIndex, bool bSelected) {
            if (iImgIndex > -1) {
                e.Graphics.DrawImageUnscaled(listView1.imagesMessageTypes.Images[iImgIndex], rcSubItem);
            }
        }

#region EventHandlers
        /// <summary>
        /// Keeps font-derived state in step with the list view's font. m_iFontHeight caches the new
        /// height, and bookmarkFont is rebuilt as a bold, underlined copy after the previous one is
        /// disposed. Header resizing is queued with BeginInvoke, so it runs on the UI thread after
        /// this handler returns.
        /// </summary>
        private void ListView_FontChanged(object sender, EventArgs e) {
            try {
                m_iFontHeight = (int)listView1.Font.Height;

                if (bookmarkFont != null) {
                    bookmarkFont.Dispose();
                    bookmarkFont = null;
                }
                	
                bookmarkFont = new Font(listView1.Font, FontStyle.Bold | FontStyle.Underline);

                MethodInvoker mi = new MethodInvoker(OnResizeHeaderControl);
                this.BeginInvoke(mi);
            }
            catch(Exception ex) {
                ShowStandardException(ex, "An error occured while changing the font. Some items in the display might show incorrectly.");
            }
        }
 
        /// <summary>
        /// Sets the header control's height to the top of a first item, measured by adding and then
        /// clearing a temporary item. The vertical scroll bar is then placed below the header,
        /// reaching down to the horizontal scroll bar. Without a handle, or when the measured top
        /// is 0, the height falls back to the font height plus IMAGE_USER_CORRUPTMSG.
        /// </summary>
        private void OnResizeHeaderControl() {
            int topHeaderCtrl;

            if (listView1.m_headerCtrl.IsHandleCreated) {
                listView1.m_headerCtrl.Items.Add("temp");
                topHeaderCtrl = listView1.m_headerCtrl.Items[0].Bounds.Top;
                listView1.m_headerCtrl.Items.Clear();
                
                if (topHeaderCtrl == 0) {
                    topHeaderCtrl = listView1.Font.Height + IMAGE_USER_CORRUPTMSG;
                }
            }
            else {
                topHeaderCtrl = listView1.Font.Height + IMAGE_USER_CORRUPTMSG;
            }

            // Make the vertical scroll bar resize correctly.
            listView1.m_headerCtrl.Scrollable = true;
            listView1.m_headerCtrl.Height = topHeaderCtrl;
            listView1.m_headerCtrl.Scrollable = false;

            // Let the list box adjust accordingly.
            listView1.m_vScroll.Top = listView1.m_headerCtrl.Bottom;
            listView1.m_vScroll.Height = listView1.m_hScroll.Top - listView1.m_vScroll.Top;

            // The bitmap helper is run on every column header after the resize, using the header
            // control's window handle.
            foreach (ColumnHeader ch in listView1.m_headerCtrl.Columns) {
                Helpers.column_header_bitmap_hack(listView1.m_headerCtrl.Handle, ch);
            }
        }
 
        /// <summary>
        /// Sizes a column to fit the rows on screen. columnIndex counts only columns used in the
        /// current log, so it is first mapped onto col_definitions. Example: with definitions A
        /// (used), B (unused) and C (used), columnIndex 1 stops at i = 2, which is C. Other columns
        /// get the widest rendered text among up to m_iNumberOfVisibleRows + 1 rows, from the first
        /// visible message onward, plus 12. Nothing happens while m_bInColumnReconfig is set.
        /// </summary>
        internal void ListView_OnColumnAutoSize(int columnIndex) {
            if (m_bInColumnReconfig) {
                return;
            }

            // As a heuristic, look at what is all visible if possible
            // Also when the log is empty, this inhibits crashing  :)
            if (m_firstVisibleMsg == null) {
                return;
            }

            int i;
            int iColDefIndex = -1;

            for (i = 0; i < m_colInfo.col_definitions().Count; i++) {
                ColumnDef cdef = (ColumnDef)m_colInfo.col_definitions()[i];

                if (cdef.m_usedInCurrentLog) {
                    iColDefIndex++;
                }

                if (iColDefIndex == columnIndex) {
                    break;
                }
            }

            ColumnDef m_cdef = (ColumnDef)m_colInfo.col_definitions()[i];

            // Start with zero width, and try to expand it.
            int iMaxWidth = 0;

            // The icon column gets a fixed width of 18 instead of a measured one.
            if (m_cdef.m_type == (uint)ColumnManagement.EColType.eColType_Icon) {
                iMaxWidth = 18;
            }
            else {
                // The enumerator walks loaded entries forward from the first visible message. If
                // it yields nothing, the width stays 0 with no padding.
                IEnumerator<LogMessage> itLm = m_LoadedEntries.GetEnumeratorAt(m_firstVisibleMsg, FilteredReader.EScanDirection.eScanForward);

                if (itLm.MoveNext()) {
                    using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(listView1.Handle)) {
                        // Determine the maximum width of the visible rows and use that as the basis of a width.
                        StringFormat sf = (System.Drawing.StringFormat)StringFormat.GenericTypographic.Clone();
                        sf.FormatFlags |= (StringFormatFlags.NoWrap);
                        sf.FormatFlags |= (StringFormatFlags.MeasureTrailingSpaces);
                        sf.FormatFlags &= ~(StringFormatFlags.NoClip);
                        sf.FormatFlags &= ~(StringFormatFlags.LineLimit);

                        for (i = 0; i <= m_iNumberOfVisibleRows; i++) {
                            LogMessage cccPointer = itLm.Current;

                            String ssToMeasure = RenderLogColumnText(m_cdef, cccPointer);

                            // The 90000-wide layout keeps the text from being clipped or trimmed,
                            // so the full single-line width is measured.
                            int wid = DoMeasureText(graphics, listView1.Font, new System.Drawing.RectangleF(0, 0, 90000, 100), ssToMeasure, sf);

                            iMaxWidth = System.Math.Max(wid, iMaxWidth);

                            if (!itLm.MoveNext()) {
                                break;
                            }
                        }
                    }

                    // Include some small padding.
                    iMaxWidth += 12;
                }
            }

            // The width is set at header position columnIndex, not at definition index i.
            listView1.m_headerCtrl.Columns[columnIndex].Width = iMaxWidth;
            InvalidateAllItems();
            listView1.Focus();
        }
#endregion

#region Internal Methods
        /// <summary>
        /// Restores a saved view. UUIDs match only when the snapshot lists at least one and every
        /// one of them is in m_LogInternalUuids. The filter and bookmarks are restored only on a
        /// match, while the first visible position is restored whenever a timestamp was saved. The
        /// filter goes first and reports through bAppliedFilterAlready whether it already reset the
        /// loaded rows, so the next step does not reset them again. A null snapshot does nothing,
        /// and any exception ends the restore without notice.
        /// </summary>
        private void apply_saved_snapshot(LogWindowSnapshot snapshot) {
            try {
                if (snapshot == null) {
                    return;
                }

                bool bUuidsMatch = false;

                if (snapshot.uuids.Count > 0) {
                    bUuidsMatch = true;

                    foreach (System.String uuid in snapshot.uuids) {
                        if (this.m_LogInternalUuids.Contains(uuid) == false) {
                            bUuidsMatch = false;
                            break;
                        }
                    }
                }

                MessageTimestamp restored_first_visible_timestamp = null;

                if (!string.IsNullOrEmpty(snapshot.first_visible_timestamp)) {
                    restored_first_visible_timestamp = new MessageTimestamp();

                    Helpers.string_as_timestamp(snapshot.first_visible_timestamp, 0, ref restored_first_visible_timestamp);
                }

                bool bAppliedFilterAlready = false;

                Exception ex;

                if (bUuidsMatch) {
                    // The filter is restored only when at least one of the two filter strings is
                    // present. A failure is shown to the user, and the restore carries on with the
                    // first-visible step.
                    if (!string.IsNullOrEmpty(snapshot.filter_named) || !string.IsNullOrEmpty(snapshot.filter_adhoc)) {
                        ex = apply_saved_snapshot_filter(snapshot.filter_named, snapshot.filter_adhoc, restored_first_visible_timestamp, ref bAppliedFilterAlready);

                        if (ex != null) {
                            ShowStandardException(ex, "There was a problem applying the filter specification. The current filter was left unchanged.");
                        }
                    }
                }

                if (restored_first_visible_timestamp != null) {
                    apply_saved_snapshot_first_visible(restored_first_visible_timestamp, bAppliedFilterAlready);
                }

                if (bUuidsMatch && snapshot.bookmarks != null) {
                    apply_saved_snapshot_bookmarks(snapshot.bookmarks);
                }
            }
            catch(Exception) {}
        }
 
        /// <summary>
        /// Applies saved named and ad hoc filter XML. Returns the exception if either filter cannot
        /// be built or pushed onto the undo stack, and null otherwise. If both strings equal the
        /// current filters with white space ignored, nothing changes and appliedFilterAlready stays
        /// false. Otherwise all loaded, selected and focus state is dropped, the reader is told
        /// where to start, and the worker thread is started with the rebuilt filters.
        /// </summary>
        private Exception apply_saved_snapshot_filter(System.String filterNamedXml, System.String filterAdhocXml, MessageTimestamp startingTimestamp, ref bool appliedFilterAlready) {
            System.String namedXmlCurrent = m_filterStringStack1.CurrentNamedXml;
            System.String adhocXmlCurrent = m_filterStringStack1.CurrentAdHocXml;

            if (XmlCompare.is_equal_xml_ignore_white_space(namedXmlCurrent, filterNamedXml) && XmlCompare.is_equal_xml_ignore_white_space(adhocXmlCurrent, filterAdhocXml)) {
                return null;
            }

            ILogFilter new_named = null;
            ILogFilter new_adhoc = null;

            // Both filters are built and pushed before any view state is touched, so a bad
            // specification returns with the view unchanged.
            try {
                new_named = ILogFilter.create_from_xml(filterNamedXml);
                new_adhoc = ILogFilter.create_from_xml(filterAdhocXml);

                PushThisFilterOntoUndoStack(new_named, new_adhoc);
            }
            catch(Exception ex) {
                return ex;
            }

            kill_log_read_thread();

            m_uCurrentNumberingSchema++;

            m_bLogHasNoRows = false;
            m_bShowLeadingLoadingRow = false;
            m_bShowTrailingLoadingRow = false;

            m_LoadedEntries.Clear();

            m_SelectedItems.Clear();

            m_LoadedEntries.knownBOD = null;
            m_LoadedEntries.knownEOD = null;

            // The reading start is chosen in this order: the snapshot's first visible timestamp,
            // else the last focused timestamp, else the beginning of the log.
            if (startingTimestamp != null) {
                m_InterfaceReadThreadTask = LogReaderThreadInfo.ETask.eTaskSeekTime;
                m_InterfaceReadThreadTime = new MessageTimestamp(startingTimestamp);
            }
            else if (m_LastFocusedTimestamp == null) {
                m_InterfaceReadThreadTask = LogReaderThreadInfo.ETask.eTaskSeekBegin;
                m_InterfaceReadThreadTime = null;
            }
            else {
                m_InterfaceReadThreadTask = LogReaderThreadInfo.ETask.eTaskSeekTime;
                m_InterfaceReadThreadTime = new MessageTimestamp(m_LastFocusedTimestamp);
            }

            m_firstVisibleMsg = null;

            m_focusedMessage = null;

            // m_focusedMessage was just cleared, so the anchor is null as well.
            m_anchoredItem = m_focusedMessage;

            UpdateLogTimestampRange(m_tmWholeLogStart, m_tmWholeLogEnd);

            InvalidateAllItems();
            InternalFocusedItemChanged();
            InternalSelectedItemsChanged();

            rebuild_all_filter_objects_and_start_worker_thread();

            // Tells apply_saved_snapshot_first_visible that the rows were just reset and a seek is
            // underway, so it waits for the load instead of resetting again.
            appliedFilterAlready = true;

            return null;
        }
 
        /// <summary>
        /// Makes the loaded message closest to ts the first visible, focused and anchor message. If
        /// ts lies inside the loaded range, that message is used directly. Otherwise the loaded
        /// state is cleared and the worker is woken to seek to ts, unless the filter step already
        /// did this; then a ForceRangeLoad waits for rows near ts. If the wait fails, the view is
        /// left as it is.
        /// </summary>
        private void apply_saved_snapshot_first_visible(MessageTimestamp ts, bool appliedFilterAlready) {
            // If the current filter load wiped us out,
            // we need to cancel the worker thread operation, clear the loaded state,
            // and set workermode to wait for load-to-time requests.
            //
            // This is a little more invasive than is needed to get the desired effect
            // when the UUIDS mismatch, but it prevents the leftover loading rows going away
            // stale, and instead triggers a complete and necessary re-load from the new
            // reference time frame.

            bool wentToGreatTrouble = false;

            // An empty load, or a ts before the first or after the last loaded message, counts as
            // outside the loaded range.
            if (m_LoadedEntries.Count == 0 || ts.is_less_than(m_LoadedEntries.front().timestamp()) || ts.is_greater_than(m_LoadedEntries.back().timestamp())) {
                if (!appliedFilterAlready) {
                    // Cancel any operations that might still be going on ahead of the requested plan.
                    m_workerThreadReaderControl.cancel_operation();

                    m_uCurrentNumberingSchema++; // (needed to ignore old LogReaderThreadInfo objects)

                    m_bLogHasNoRows = false;
                    m_bShowLeadingLoadingRow = false;
                    m_bShowTrailingLoadingRow = false;

                    m_LoadedEntries.Clear();

                    m_SelectedItems.Clear();

                    m_LoadedEntries.knownBOD = null;
                    m_LoadedEntries.knownEOD = null;

                    m_InterfaceReadThreadTask = LogReaderThreadInfo.ETask.eTaskSeekTime;
                    m_InterfaceReadThreadTime = ts;

                    m_firstVisibleMsg = null;

                    m_focusedMessage = null;

                    m_anchoredItem = m_focusedMessage;

                    UpdateLogTimestampRange(m_tmWholeLogStart, m_tmWholeLogEnd);

                    InvalidateAllItems();
                    InternalFocusedItemChanged();
                    InternalSelectedItemsChanged();

                    // The worker is woken only after the task and the time are set, so it picks up
                    // the seek to ts.
                    m_workerThreadWakeUp.Set();
                }

                // The wait runs after either reset, this one or the filter step's. Only a
                // successful wait lets the first visible message be set.
                using (ForceRangeLoad lrr = new ForceRangeLoad(this, new SpecialLogMessageTimeLoaded(new MessageTimestamp(ts)))) {
                    if (lrr.WaitForRangeToLoad()) {
                        wentToGreatTrouble = true;
                    }
                }
            }
            else {
                wentToGreatTrouble = true;
            }

            if (wentToGreatTrouble) {            
                // Now we can set the first visible item.
                LogMessage lm = m_LoadedEntries.find_closest(ts);
                
                // A null result from find_closest leaves the view as it is.
                if (lm != null) {
                    m_firstVisibleMsg = lm;
                    m_focusedMessage = lm;
                    m_anchoredItem = lm;
                    
                    ScrollSeekTopIndex();
                    
                    InvalidateAllItems();
                }
            }
        }
 
        /// <summary>
        /// Replaces the current bookmarks with the snapshot's cabinet as a whole, sets
        /// m_bookmarksDirtyMemory, and repaints so the restored bookmarks show.
        /// </summary>
        private void apply_saved_snapshot_bookmarks(BookmarkCabinet bookmarks) {
            m_userBookmarks = bookmarks;

            m_bookmarksDirtyMemory = true;

            InvalidateAllItems();
        }
 
        /// <summary>
        /// Appends one HTML table row for msg. The row gets a background by type: dark red for
        /// errors and corruption, yellow for warnings, light green for other user messages. Then
        /// one cell is written per non-icon column used in the current log, with that column's
        /// alignment, its width as the cell width, the given font size and face, and the
        /// HTML-escaped column text. The row ends with "&lt;/tr&gt;" and CRLF, and a null msg
        /// appends nothing.
        /// </summary>
        private void CopyItemToStringBuilderHtmlTable(LogMessage msg, StringBuilder sb, int fontSizeInHtmlSize, System.String fontFace) {
            {
                if (msg != null) {
                    if (msg.msg_type() == EMsgType.eMsgUserType) {
                        switch(msg.user_msg_type()) {
                        case EUserMsgSubtype.eUserMsgSubtypeError:
                            sb.Append(@"<tr bgColor='#c10000'>");
                            break;
                        case EUserMsgSubtype.eUserMsgSubtypeWarning:
                            sb.Append(@"<tr bgColor='#ecec00'>");
                            break;
                        default:
                            sb.Append(@"<tr bgColor='#d7ffd7'>");
                            break;
                        }
                    }
                    else if (msg.msg_type() == EMsgType.eMsgCorruption) {
                        sb.Append(@"<tr bgColor='#c10000'>");
                    }

                    foreach (ColumnDef cdef in m_colInfo.col_definitions()) {
                        if ((cdef.m_type != (uint)ColumnManagement.EColType.eColType_Icon) && cdef.m_usedInCurrentLog) {
                            String align;

                            // "left" "center" "right"

                            switch(cdef.m_align) {
                            case HorizontalAlignment.Left:
                            default:
                                align = @"left";
                                break;
                            case HorizontalAlignment.Right:
                                align = @"right";
                                break;
                            case HorizontalAlignment.Center:
                                align = @"center";
                                break;
                            }

                            sb.Append(String.Format(@"<td align='{0}' width='{1}'><font size='{2}' face='{3}'>", align, cdef.m_width, fontSizeInHtmlSize, fontFace));

                            sb.Append(Helpers.escape_html(RenderLogColumnText(cdef, msg, false)));

                            sb.Append(@"</font></td>");
                        }
                            
                    }

                    sb.Append("</tr>\r\n");
                }
            }
        }
 
        /// <summary>
        /// Appends one CSV line for msg: the CSV-escaped text of every column used in the current
        /// log, separated by commas and ending in CRLF. Unlike the HTML, RTF and plain-text forms,
        /// icon columns are not skipped here. A null msg appends nothing.
        /// </summary>
        private void CopyItemToStringBuilderCsvText(LogMessage msg, StringBuilder sb) {
            {
                if (msg != null) {
                    // isFirst puts commas only between fields, so three columns give a,b,c with no
                    // leading or trailing comma.
                    bool isFirst = true;

                    foreach (ColumnDef cdef in m_colInfo.col_definitions()) {
                        if (cdef.m_usedInCurrentLog) {
                            if (!isFirst) {
                                sb.Append(",");
                            }

                            isFirst = false;

                            sb.Append(Helpers.escape_csv(RenderLogColumnText(cdef, msg)));
                        }
                    }

                    sb.Append("\r\n");
                }
            }
        }
 
        /// <summary>
        /// Appends msg's own formatted text without adding a line ending. A null msg appends
        /// nothing.
        /// </summary>
        private void CopyItemToStringBuilderFormatText(LogMessage msg, StringBuilder sb) {
            if (msg != null) {
                sb.Append(msg.format_msg());
            }
        }
 
        /// <summary>
        /// Appends one RTF table row for msg. The row definition (\trowd with a 10-twip gap and
        /// padding) is followed by one cell boundary per non-icon used column. colorIndex selects
        /// the cell background from the document's color table: 3 by default, 4 for warnings, 5 for
        /// errors and corruption. A null msg appends nothing.
        /// </summary>
        private void CopyItemToStringBuilderRichText(LogMessage msg, StringBuilder sb, int fontSizeInPoints) {
            {
                if (msg != null) {
                    int colorIndex = 3;

                    if (msg.msg_type() == EMsgType.eMsgUserType) {
                        switch(msg.user_msg_type()) {
                        case EUserMsgSubtype.eUserMsgSubtypeWarning:
                            colorIndex = 4;
                            break;
                        case EUserMsgSubtype.eUserMsgSubtypeError:
                            colorIndex = 5;
                            break;
                        default:
                            break;
                        }
                    }
                    else if (msg.msg_type() == EMsgType.eMsgCorruption) {
                        colorIndex = 5;
                    }

                    sb.Append("\\trowd\\trgaph10\\trpaddl10\\trpaddr10\\trpaddfl3\\trpaddfr3\r\n");

                    uint xPlace = 0;

                    foreach (ColumnDef cdef in m_colInfo.col_definitions()) {
                        if ((cdef.m_type != (uint)ColumnManagement.EColType.eColType_Icon) && cdef.m_usedInCurrentLog) {
                            // \cellx takes each cell's right edge in twips from the row's left.
                            // Widths are therefore summed in pixels and multiplied by 15, which is
                            // 1440 twips per inch at 96 pixels per inch. Widths of 80 and 120 give
                            // \cellx1200 and \cellx3000.
                            sb.Append(String.Format("\\clcbpat{1}\\cellx{0}", (int)(xPlace + cdef.m_width) * 15, colorIndex));
                            xPlace += cdef.m_width;
                        }
                    }

                    // \cf0 selects the default text color for the cell contents.
                    sb.Append("\\cf0 ");

                    foreach (ColumnDef cdef in m_colInfo.col_definitions()) {
                        if ((cdef.m_type != (uint)ColumnManagement.EColType.eColType_Icon) && cdef.m_usedInCurrentLog) {
                            // \fs counts half-points, so a 9-point size becomes \fs18.
                            // Right-aligned columns also get \qr.
                            sb.Append(String.Format("\\pard\\intbl\\b0\\fs{0}", fontSizeInPoints * 2));

                            if (cdef.m_align == HorizontalAlignment.Right) {
                                sb.Append(@"\qr");
                            }

                            // Force a space character.
                            sb.Append(" ");

                            sb.Append(Helpers.escape_rtf(RenderLogColumnText(cdef, msg, false)));

                            sb.Append("\\cell");
                        }
                    }

                    // \row closes the row opened by \trowd, so each call yields one complete table
                    // row.
                    sb.Append("\\row\r\n");
                }
            }
        }

        /// <summary>
        /// Appends one plain-text line. It starts with a type letter and a space (E for errors, W
        /// for warnings, N for other user messages), or two spaces for all other messages, so the
        /// column text starts at the same place on every line. Then each non-icon used column's
        /// text follows with a space after it, and the line ends in CRLF. A null msg appends
        /// nothing.
        /// </summary>
        private void CopyItemToStringBuilderSimpleText(LogMessage msg, StringBuilder sb) {
            {
                if (msg != null) {
                    if (msg.msg_type() == EMsgType.eMsgUserType) {
                        switch(msg.user_msg_type()) {
                        case EUserMsgSubtype.eUserMsgSubtypeError:
                            sb.Append("E ");
                            break;
                        case EUserMsgSubtype.eUserMsgSubtypeWarning:
                            sb.Append("W ");
                            break;
                        default:
                            sb.Append("N ");
                            break;
                        }
                    }
                    else {
                        sb.Append("  ");
                    }

                    foreach (ColumnDef cdef in m_colInfo.col_definitions()) {
                        if ((cdef.m_type != (uint)ColumnManagement.EColType.eColType_Icon) && cdef.m_usedInCurrentLog) {
                            sb.Append(RenderLogColumnText(cdef, msg, false));
                            sb.Append(" ");
                        }
                    }

                    sb.Append("\r\n");
                }
            }
        }
#endregion
    }

}
