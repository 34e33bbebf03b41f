/*
 * Paints the log list view by hand and builds the text shown in its cells. ListView_OnPaint walks
 * the loaded entries forward from m_firstVisibleMsg and lays rows out below the header at a fixed
 * pitch of font height plus one pixel. It hands each visible row to RenderLogRow, which picks a
 * background colour and then calls RenderLogColumn for each used column. The RenderLogColumnText*
 * methods turn a LogMessage into the string for one column; painting, colour keys and the
 * RenderLogColumnText switch all share them. InvalidateItem uses the same pitch and row walk, so
 * the area it invalidates lines up with what painting draws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
	public partial class LogWindow : Form
	{
		/// <summary>
		/// Draws up to four kinds of rows from top to bottom: a "no entries" row, or a leading
		/// "Loading..." row, then message rows, then a trailing "Loading..." row. After that it
		/// clears the rest of the client area and the corner square. Each row is drawn only when
		/// its rectangle meets the clip rectangle, but y still advances, so later rows keep their
		/// positions.
		/// </summary>
		internal void ListView_OnPaint(PaintEventArgs e)
		{
			// Returning here skips everything, including the final background fill, so nothing is
			// repainted while the flag is set.
			if (m_lockWindowUpdate)
			{
				// Do nothing, just draw the stuff we need to draw when we need to.
				return;
			}

			// All of the UI class (ListView, Scrollbars, HeaderColumnControl) are bogus and don't fit together.  So we're gonns fit them together WAY LATER, after the user has scrolled around for a little bit.  To avoid having to do the horrible horizontal scroll F5<->F4 dance, we hack in this function to translate the lies our lying
			// scrollbars tell us.  Good Times!
			int HorzScrollHackedAmount = HorzScrollHackValue(listView1.m_hScroll.Value, listView1.m_hScroll);

			// Every row rectangle starts at minus the scroll amount and is widened by the same
			// amount. Its right edge therefore stays at the client width minus the vertical bar.
			// For example, width 800, bar 17 and amount 120 give x = -120 and width 903, so the
			// right edge is 783.
			Rectangle rc;
			// Rows start just under the header control. With a header of 20 and a font height of
			// 13, rows sit at y = 20, 34, 48 and so on.
			int y = listView1.m_headerCtrl.Height;

			// Bottom limit for rows: the top of the horizontal scrollbar. Row drawing stops once y
			// reaches it.
			int MSVertBarTop = listView1.ClientRectangle.Bottom - listView1.m_hScroll.Height;

			// When nothing passes the filter, a single explanatory row is drawn in place of any
			// messages.
			if (m_bLogHasNoRows)
			{
				rc = new Rectangle(-HorzScrollHackedAmount, y, listView1.ClientRectangle.Width - listView1.m_vScroll.Width + HorzScrollHackedAmount, m_iFontHeight);

				if (rc.IntersectsWith(e.ClipRectangle))
				{
					RenderLogRowNoRecords(e, rc);
				}
				
				y += m_iFontHeight + 1;
			}
			else
			{
				// Entries are expected but none are loaded yet, so a single "Loading..." row
				// stands in for the list.
				if (m_LoadedEntries.Count == 0)
				{
					rc = new Rectangle(-HorzScrollHackedAmount, y, listView1.ClientRectangle.Width - listView1.m_vScroll.Width + HorzScrollHackedAmount, m_iFontHeight);
					if (rc.IntersectsWith(e.ClipRectangle))
					{
						RenderLogRowLoading(e, rc);
					}
					y += m_iFontHeight + 1;
				}
				else
				{
					// A leading "Loading..." row takes the first slot. InvalidateItem(LogMessage,
					// int) counts this same slot through its totalOffset.
					if (IsShowingLeadingLoadingItem())
					{
						rc = new Rectangle(-HorzScrollHackedAmount, y, listView1.ClientRectangle.Width - listView1.m_vScroll.Width + HorzScrollHackedAmount, m_iFontHeight);
						if (rc.IntersectsWith(e.ClipRectangle))
						{
							// Any exception from drawing the placeholder is discarded, so the
							// message rows below still get painted.
							try
							{
								RenderLogRowLoading(e, rc);
							}
							catch (Exception)
							{
								// no-op
							}
						}
						y += m_iFontHeight + 1;
					}

					// Holds the bookmark of the last message drawn. The trailing-row check below
					// compares it with the back of the loaded set.
					BinLogBookmark lastBookmark = null;
					IEnumerator<LogMessage> rowEnumerator = m_LoadedEntries.GetEnumeratorAt(m_firstVisibleMsg, FilteredReader.EScanDirection.kScanDirection_Forwards);
					if (rowEnumerator.MoveNext())
					{
						// One more row than m_iNumberOfVisibleRows is allowed, so a partly visible
						// row at the bottom is also drawn.
						for (int i = 0; i < m_iNumberOfVisibleRows + 1; i++)
						{
							// Loop through all the stuffs at the current depth, drawing them.
							LogMessage msg = rowEnumerator.Current;

							// Recorded before the clip test, so it is set even for rows outside
							// the clip rectangle.
							lastBookmark = msg.bookmark();

							// We can draw the normal log row.
							rc = new Rectangle(-HorzScrollHackedAmount, y, listView1.ClientRectangle.Width - listView1.m_vScroll.Width + HorzScrollHackedAmount, m_iFontHeight);
							if (rc.IntersectsWith(e.ClipRectangle))
							{
								RenderLogRow(e, msg, rc);
							}

							// The focus frame is drawn only while this window contains focus. It
							// is drawn whether or not the row met the clip rectangle.
							if (msg.equals(m_focusedMessage) && ContainsFocus)
							{
								// Then we're the focused item, and we need to draw the focus rect
								e.Graphics.DrawRectangle(m_focusPen, rc);
							}

							y += m_iFontHeight + 1;

							// The enumerator advances here, so Current at the top of the next pass
							// is already the next message. The loop ends when the data runs out or
							// the next row would start at or below the scrollbar.
							if ((!rowEnumerator.MoveNext()) || (y >= MSVertBarTop))
							{
								break; // break out of the for.
							}
						}
					}

					// At end when not at end of Log
					if ((m_LoadedEntries.knownEOD == null)
						&& (lastBookmark != null)
					    && (m_LoadedEntries.bookmark_back().equals(lastBookmark))
						&& (y < MSVertBarTop))
					{
						// Reached only when the end of the data is unknown, the last row drawn is
						// the last loaded entry, and space remains. The extra "Loading..." row
						// shows that more rows may follow.
						rc = new Rectangle(-HorzScrollHackedAmount, y, listView1.ClientRectangle.Width - listView1.m_vScroll.Width + HorzScrollHackedAmount, m_iFontHeight);
						if (rc.IntersectsWith(e.ClipRectangle))
						{
							RenderLogRowLoading(e, rc);
						}

						y += m_iFontHeight + 1;
					}
				}
			}

			// Clears from the last row down to the scrollbar top, plus one pixel, with the window
			// colour. Without this, stale pixels from rows that are no longer drawn would stay on
			// screen.
			e.Graphics.FillRectangle(SystemBrushes.Window, 0, y, listView1.ClientSize.Width - listView1.m_vScroll.Width, MSVertBarTop - y + 1);
	
			RenderLittleSquareBetweenScrollBars(e);

		}

		/// <summary>
		/// Invalidates one row slot by its on-screen position, counted from zero just under the
		/// header. With a header of 20, a font height of 13 and index 3, the top is 20 + 3 * 14 =
		/// 62 and the height is 15. That covers the row plus the gap pixel below it.
		/// </summary>
		public void InvalidateItem(int screenIndex)
		{
			Rectangle rcApp = listView1.ClientRectangle;

			int YSubItemTop = rcApp.Top + listView1.m_headerCtrl.Height + (screenIndex) * (this.m_iFontHeight + 1);
			Rectangle rcSubItem = new Rectangle(0, YSubItemTop, rcApp.Width - listView1.m_vScroll.Width, this.m_iFontHeight + 2);
			listView1.Invalidate(rcSubItem);
		}

		/// <summary>
		/// Same as the two-argument overload with no extra offset.
		/// </summary>
		public void InvalidateItem(LogMessage msg)
		{
			InvalidateItem(msg, 0);
		}

		/// <summary>
		/// Finds msg among the rows painted from m_firstVisibleMsg and invalidates its slot. The
		/// slot index is the row's position, plus one when a leading "Loading..." row is shown,
		/// plus offset. Nothing is invalidated when msg is not within the first
		/// m_iNumberOfVisibleRows + 1 rows.
		/// </summary>
		public void InvalidateItem(LogMessage msg, int offset)
		{
			if ((msg == null) || (this.m_firstVisibleMsg == null))
			{
				return;
			}
			else
			{
				// Matches the extra slot that ListView_OnPaint draws for the leading "Loading..."
				// row.
				int totalOffset = (IsShowingLeadingLoadingItem() ? 1 : 0);
				IEnumerator<LogMessage> rowEnumerator = m_LoadedEntries.GetEnumeratorAt(m_firstVisibleMsg, FilteredReader.EScanDirection.kScanDirection_Forwards);
				if (rowEnumerator.MoveNext())
				{
					// Uses the same row bound as the paint loop, so any row that can be painted
					// can also be found here.
					for (int i = 0; i <= m_iNumberOfVisibleRows; i++)
					{
						// we go one past the end
						LogMessage rowMessage = rowEnumerator.Current;

						if (msg.equals(rowMessage))
						{
							InvalidateItem(i + totalOffset + offset);
							return;
						}

						if (!rowEnumerator.MoveNext())
						{
							// off the end, break out
							return;
						}

					}
				}
			}
		}

		/// <summary>
		/// Fills the square where the two scrollbars meet with the control colour. Any exception is
		/// discarded so painting can finish.
		/// </summary>
		private void RenderLittleSquareBetweenScrollBars(PaintEventArgs e)
		{
			try
			{
				Rectangle rc = new Rectangle(listView1.m_vScroll.Left,
				                             listView1.m_hScroll.Top,
				                             listView1.m_vScroll.Width,
				                             listView1.m_hScroll.Height);
	
				if (rc.IntersectsWith(e.ClipRectangle))
				{
					e.Graphics.FillRectangle(SystemBrushes.Control, rc);
				}
			}
			catch (Exception)
			{
				// no-op
			}
		}

		/// <summary>
		/// Paints the background of one message row, then each used column from left to right. The
		/// background is the selection colour for selected rows. Otherwise it comes from
		/// m_valueToColorMapper, keyed by a value that depends on the colouring mode in
		/// m_colToColor.
		/// </summary>
		private void RenderLogRow(PaintEventArgs e, LogMessage msg, Rectangle rcItem)
		{
			// One pixel taller than the row, so the gap between rows is filled with the row
			// colour.
			Rectangle rc = new Rectangle(rcItem.Left, rcItem.Top, rcItem.Width, rcItem.Height + 1);
			bool bInSelectedSrollBack = m_SelectedItems.Contains(msg);
			bool bIsBookmarked = (msg != null) && m_userBookmarks.is_bookmarked(msg.timestamp());
			Color backColor = SystemColors.Window;

			// Makes sure the message has a MsgItemData before any text is built.
			// RenderLogColumnTextMessage caches its output there.
			if (msg.item_data() == null)
			{
				msg.item_data(new MsgItemData());
			}

			if (bInSelectedSrollBack)
			{
				// Selected rows use the highlight colour while the window has focus, and the
				// inactive caption colour otherwise.
				backColor = ContainsFocus
					? SystemColors.Highlight
						: SystemColors.InactiveCaption;
			}
			else if (m_colToColor == COLUMN_COLOR_ON_REGEX_INDEX && msg != null)
			{
				//this takes the message body and gets an index
				string cellValue = RenderLogColumnTextForColoring(new ColumnDef((uint)ColumnManagement.EColType.eColType_Message, "Message", "Message", "", 100, HorizontalAlignment.Left, true), msg);
				// The key is "index@group 1" from the first regex that matches the message text.
				// For example, regex 2 capturing "NET" gives "2@NET". When no regex matches, the
				// key stays empty, and all such rows get the colour the mapper gives to the empty
				// key.
				string key = string.Empty;
				for (int i = 0; i < m_ColoringRegexs.Count; i++)
				{
					Regex r = m_ColoringRegexs[i];
					Match m = r.Match(cellValue);
					if (m.Success == true)
					{
						key = string.Format("{0}@{1}", i.ToString(), m.Result("$1"));
						break;
					}
				}
				uint val = m_valueToColorMapper.get_line_color(key);
				// The mapper's value is ORed with 0xff000000, so the alpha byte is always full and
				// the colour is opaque.
				backColor = Color.FromArgb((int)val | unchecked((int)0xff000000));
			}
			else if (m_colToColor == COLUMN_COLOR_ON_FILTER_INDX && msg != null)
			{
				LogReaderContext ctx = ((MDIMainForm)MdiParent).LogContext;
				// The key joins the names of all matching colouring filters in list order. A row
				// matching filters "Net" and "Disk" gets "NetDisk", so each combination of filters
				// maps to its own colour.
				string key = string.Empty; 
				foreach (NamedLogFilter nfilt in m_ColoringFilters)
				{
					ILogFilter filt = nfilt.filter;
					if (filt != null && filt.does_match(ctx, msg))
					{
						key += nfilt.name();
					}				
				}
				uint val = m_valueToColorMapper.get_line_color(key);
				backColor = Color.FromArgb((int)val | unchecked((int)0xff000000));
			}
			else if (m_colToColor != -1 && msg != null)
			{
				// Plain column mode: m_colToColor indexes the column definitions, and that
				// column's colouring text is the key.
				ColumnDef col = (ColumnDef) m_colInfo.col_definitions()[m_colToColor];
				string stuff = RenderLogColumnTextForColoring(col, msg);
				uint val = m_valueToColorMapper.get_line_color(stuff);
				backColor = Color.FromArgb((int)val | unchecked((int)0xff000000));
			}
			else
			{
				backColor = SystemColors.Window;
			}

			// A new brush is made for each row and disposed in the finally block, even if a column
			// render throws.
			Brush br = new SolidBrush(backColor);

			try
			{
				e.Graphics.FillRectangle(br, rc);

				if (msg != null)
				{
					int offset = 0;
					// Columns not used in the current log are skipped without advancing offset, so
					// later columns move left to close the gap.
					foreach (ColumnDef def in m_colInfo.col_definitions())
					{
						if (def.m_usedInCurrentLog == false)
						{
							continue;
						}
						Rectangle rcSubItem = new Rectangle(rcItem.Left + offset, rcItem.Top, (int)def.m_width,  rcItem.Height);

						// Shrinks each cell by 2 pixels on both sides, which keeps text away from
						// the column borders.
						rcSubItem.Inflate(-2, 0);

						if (rcSubItem.IntersectsWith(e.ClipRectangle))
						{
							RenderLogColumn(e, rcSubItem, def, backColor, bInSelectedSrollBack, bIsBookmarked, msg);
						}

						offset += (int)def.m_width;
					}
				}
			}
			finally
			{
				if (br != null)
				{
					br.Dispose();
				}
			}
		}

		private void RenderLogRowEmpty(PaintEventArgs e, Rectangle rcItem)
		{
			Rectangle rc = new Rectangle(rcItem.Left, rcItem.Top, rcItem.Width, rcItem.Height + 1);
			e.Graphics.FillRectangle(SystemBrushes.Window, rc);
		}

		/// <summary>
		/// Clears the row, then draws the fixed "no entries match" text in the list font, aligned
		/// to the left.
		/// </summary>
		private void RenderLogRowNoRecords(PaintEventArgs e, Rectangle rcItem)
		{
			bool bSelected = false;
			Brush bsh = SystemBrushes.Window;

			// Starts at x = 0 rather than at the scrolled left edge, so the whole visible row
			// width is cleared.
			Rectangle rc = new Rectangle(0, rcItem.Top, rcItem.Right, rcItem.Height + 1);

			if (bSelected)
			{
				e.Graphics.FillRectangle(ContainsFocus ? SystemBrushes.Highlight : SystemBrushes.InactiveCaption, rc);

			}
			else
			{
				e.Graphics.FillRectangle(bsh, rc);
			}

			RenderLogColumnGeneralString(e, listView1.Font, rcItem, "    [No log entries match the current filter]", bSelected, StringAlignment.Near);
		}

		/// <summary>
		/// Clears the row, then draws the "Loading..." placeholder text.
		/// </summary>
		private void RenderLogRowLoading(PaintEventArgs e, Rectangle rcItem)
		{
			bool bSelected = false;
			Brush bsh = SystemBrushes.Window;

			Rectangle rc = new Rectangle(0, rcItem.Top, rcItem.Right, rcItem.Height + 1);

			if (bSelected)
			{
				e.Graphics.FillRectangle(ContainsFocus ? SystemBrushes.Highlight : SystemBrushes.InactiveCaption, rc);
				
			}
			else
			{
				e.Graphics.FillRectangle(bsh, rc);
			}

			RenderLogColumnGeneralString(e, listView1.Font, rcItem, "    Loading...", bSelected, StringAlignment.Near);
		}

		/// <summary>
		/// Builds the key used to colour rows by a column. Timestamps are bucketed into time
		/// intervals. Icon columns use the message-type text. Other columns use their normal
		/// display text.
		/// </summary>
		internal string RenderLogColumnTextForColoring(ColumnDef col, LogMessage msg)
		{
			string txt = string.Empty;
			if (col.m_type == (uint)ColumnManagement.EColType.eColType_Timestamp)
			{
				// Rounds the time down to a whole multiple of NS_IN_ONE_HR. The next line takes
				// what is left within that hour, counted in NS_IN_ONE_MS units.
				ulong minutes_part = (msg.timestamp().m_time.m_TimeValue / NS_IN_ONE_HR) * NS_IN_ONE_HR;
				ulong seconeds_part = ( msg.timestamp().m_time.m_TimeValue - minutes_part ) / NS_IN_ONE_MS;
				// Integer division groups times into buckets of TimeColorInterval units. With a
				// remainder of 125000 units and an interval of 60000, the key is "2", shared by
				// every row in that bucket. The interval must be nonzero, because integer division
				// by zero throws.
				txt = (seconeds_part / ((MDIMainForm)MdiParent).Config.logWindowConfig.TimeColorInterval).ToString();
			}
			else if (col.m_type == (uint)ColumnManagement.EColType.eColType_Icon)
			{
				// A temporary MsgType column, so icon colouring uses the same text as the Type
				// column.
				ColumnDef fake_type_col = new ColumnDef((uint)ColumnManagement.EColType.eColType_MsgType, "Type", "Type", string.Empty, 10, HorizontalAlignment.Left, true);
				txt = RenderLogColumnText(fake_type_col, msg);
			}
			else
			{
				txt = RenderLogColumnText(col, msg);
			}
			return txt;
		}

		private string RenderLogColumnText(ColumnDef col, LogMessage msg)
		{
			return RenderLogColumnText(col, msg, true);
		}

		/// <summary>
		/// Maps a column type to its cell text. Types not listed fall to the context attribute
		/// lookup. translateNewLinesForRendering affects only the Message column.
		/// </summary>
		private string RenderLogColumnText(ColumnDef col, LogMessage msg, bool translateNewLinesForRendering)
		{
			string txt = string.Empty;
			switch ((ColumnManagement.EColType)col.m_type)
			{
			case (ColumnManagement.EColType.eColType_MsgType):
				txt = RenderLogColumnTextMsgType(msg);
				break;
			case (ColumnManagement.EColType.eColType_Subsystem):
				txt = RenderLogColumnTextSubsystem(msg);
				break;
			case (ColumnManagement.EColType.eColType_Topic):
				txt = RenderLogColumnTextTopic(msg);
				break;
			case (ColumnManagement.EColType.eColType_TraceLevel):
				txt = RenderLogColumnTextTraceLevel(msg);
				break;
			case (ColumnManagement.EColType.eColType_Timestamp):
				txt = RenderLogColumnTextTimestamp(msg);
				break;
			case (ColumnManagement.EColType.eColType_CallLevel):
				txt = RenderLogColumnTextCallLevel(msg);
				break;
			case (ColumnManagement.EColType.eColType_ThreadId):
				txt = RenderLogColumnTextThreadId(msg);
				break;
			case (ColumnManagement.EColType.eColType_InException):
				txt = RenderLogColumnTextInException(msg);
				break;
			case (ColumnManagement.EColType.eColType_FunctionName):
				txt = RenderLogColumnTextFunctionName(msg);
				break;
			case (ColumnManagement.EColType.eColType_Filename):
				txt = RenderLogColumnTextFilename(msg);
				break;
			case (ColumnManagement.EColType.eColType_LineNumber):
				txt = RenderLogColumnTextLineNumber(msg);
				break;
			case (ColumnManagement.EColType.eColType_Icon):
				// no-op
				txt = string.Empty;
				break;
			case (ColumnManagement.EColType.eColType_TrustLevel):
				txt = RenderLogColumnTextTrustLevel(msg);
				break;
			case (ColumnManagement.EColType.eColType_EncryptionCxt):
				txt = RenderLogColumnTextEncryptionCxt(msg);
				break;
			case (ColumnManagement.EColType.eColType_Date):
				txt = RenderLogColumnTextDate(msg);
				break;
			case (ColumnManagement.EColType.eColType_LogfileName):
				txt = RenderLogColumnTextLogfile(msg);
				break;
			case (ColumnManagement.EColType.eColType_BookmarkText):
				txt = RenderLogColumnTextBookmarkText(msg);
				break;
			case (ColumnManagement.EColType.eColType_Message):
				// The hint is always joined with a space, so a message without a hint ends in a
				// trailing space.
				txt = (RenderLogColumnTextMessage(msg, translateNewLinesForRendering)
					+ " " + RenderLogColumnTextMessageHint(msg));
				break;
			default:
				txt = RenderLogColumnTextDefault(col, msg);
				break;
			}

			return txt;
		}

		/// <summary>
		/// Draws one cell. Bookmarked rows use bookmarkFont. Most columns go through
		/// RenderLogColumnGeneralString, using the column's HorizontalAlignment converted to a
		/// StringAlignment.
		/// </summary>
		private void RenderLogColumn(PaintEventArgs e, Rectangle rcSubItem, ColumnDef col, Color backColor, bool bSelected, bool bIsBookmarked, LogMessage msg)
		{
			Font fontToUseForText = (bIsBookmarked ? bookmarkFont : listView1.Font);

			switch ((ColumnManagement.EColType)col.m_type)
			{
			case (ColumnManagement.EColType.eColType_MsgType):
				RenderLogColumnGeneralString(e, fontToUseForText, rcSubItem, RenderLogColumnTextMsgType(msg), bSelected, Helpers.horz_align_to_string_align(col.m_align));
				break;
			case (ColumnManagement.EColType.eColType_Subsystem):
				RenderLogColumnGeneralString(e, fontToUseForText, rcSubItem, RenderLogColumnTextSubsystem(msg), bSelected, Helpers.horz_align_to_string_align(col.m_align));
				break;
			case (ColumnManagement.EColType.eColType_Topic):
				RenderLogColumnGeneralString(e, fontToUseForText, rcSubItem, RenderLogColumnTextTopic(msg), bSelected, Helpers.horz_align_to_string_align(col.m_align));
				break;
			case (ColumnManagement.EColType.eColType_TraceLevel):
				RenderLogColumnGeneralString(e, fontToUseForText, rcSubItem, RenderLogColumnTextTraceLevel(msg), bSelected, Helpers.horz_align_to_string_align(col.m_align));
				break;
			case (ColumnManagement.EColType.eColType_Timestamp):
				RenderLogColumnGeneralString(e, fontToUseForText, rcSubItem, RenderLogColumnTextTimestamp(msg), bSelected, Helpers.horz_align_to_string_align(col.m_align));
				break;
			case (ColumnManagement.EColType.eColType_CallLevel):
				RenderLogColumnGeneralString(e, fontToUseForText, rcSubItem, RenderLogColumnTextCallLevel(msg), bSelected, Helpers.horz_align_to_string_align(col.m_align));
				break;
			case (ColumnManagement.EColType.eColType_ThreadId):
				RenderLogColumnGeneralString(e, fontToUseForText, rcSubItem, RenderLogColumnTextThreadId(msg), bSelected, Helpers.horz_align_to_string_align(col.m_align));
				break;
			case (ColumnManagement.EColType.eColType_InException):
				RenderLogColumnGeneralString(e, fontToUseForText, rcSubItem, RenderLogColumnTextInException(msg), bSelected, Helpers.horz_align_to_string_align(col.m_align));
				break;
			case (ColumnManagement.EColType.eColType_FunctionName):
				RenderLogColumnGeneralString(e, fontToUseForText, rcSubItem, RenderLogColumnTextFunctionName(msg), bSelected, Helpers.horz_align_to_string_align(col.m_align));
				break;
			case (ColumnManagement.EColType.eColType_Filename):
				// File paths are trimmed with a path ellipsis, which keeps the end of the path
				// visible in a narrow column.
				RenderLogColumnGeneralString(e, fontToUseForText, rcSubItem, RenderLogColumnTextFilename(msg), bSelected, Helpers.horz_align_to_string_align(col.m_align), StringTrimming.EllipsisPath);
				break;
			case (ColumnManagement.EColType.eColType_LineNumber):
				RenderLogColumnGeneralString(e, fontToUseForText, rcSubItem, RenderLogColumnTextLineNumber(msg), bSelected, Helpers.horz_align_to_string_align(col.m_align));
				break;
			case (ColumnManagement.EColType.eColType_Icon):
				// The icon column draws an image instead of text, using the row's background
				// colour.
				RenderLogColumnTypeIcon(e, rcSubItem, col, backColor, bSelected, msg);
				break;
			case (ColumnManagement.EColType.eColType_TrustLevel):
				RenderLogColumnGeneralString(e, fontToUseForText, rcSubItem, RenderLogColumnTextTrustLevel(msg), bSelected, Helpers.horz_align_to_string_align(col.m_align));
				break;
			case (ColumnManagement.EColType.eColType_EncryptionCxt):
				RenderLogColumnGeneralString(e, fontToUseForText, rcSubItem, RenderLogColumnTextEncryptionCxt(msg), bSelected, Helpers.horz_align_to_string_align(col.m_align));
				break;
			case (ColumnManagement.EColType.eColType_Date):
				RenderLogColumnGeneralString(e, fontToUseForText, rcSubItem, RenderLogColumnTextDate(msg), bSelected, Helpers.horz_align_to_string_align(col.m_align));
				break;
			case (ColumnManagement.EColType.eColType_LogfileName):
				RenderLogColumnGeneralString(e, fontToUseForText, rcSubItem, RenderLogColumnTextLogfile(msg), bSelected, Helpers.horz_align_to_string_align(col.m_align));
				break;
			case (ColumnManagement.EColType.eColType_BookmarkText):
				RenderLogColumnGeneralString(e, fontToUseForText, rcSubItem, RenderLogColumnTextBookmarkText(msg), bSelected, Helpers.horz_align_to_string_align(col.m_align));
				break;
			case (ColumnManagement.EColType.eColType_Message):
				string txt = RenderLogColumnTextMessage(msg, true);
				string thint = RenderLogColumnTextMessageHint(msg);

				// The message column is drawn with its hint passed separately, unlike
				// RenderLogColumnText, which joins them into one string.
				RenderLogColumnMessageString(e.Graphics, rcSubItem, fontToUseForText, txt, thint, bSelected, false);

				break;
			default:
				RenderLogColumnGeneralString(e, fontToUseForText, rcSubItem, RenderLogColumnTextDefault(col, msg), bSelected, Helpers.horz_align_to_string_align(col.m_align));
				break;
			}



		}

		/// <summary>
		/// Returns a display name for the message kind. Any control or user subtype not listed here
		/// gives an empty string.
		/// </summary>
		private string RenderLogColumnTextMsgType(LogMessage msg)
		{
			string type = string.Empty;

			switch (msg.msg_type())
			{
				case (EMsgType.eMsgType_BinLogCtrlMsg):
					switch (msg.ctrl_msg_type())
					{
						case (ECtrlMsgType.eCMTYPE_HEADER_ENTRY):
							type = "Header Entry";
							break;
						case (ECtrlMsgType.eCMTYPE_ADD_TOPIC):
							type = "Topic Def";
							break;
						case (ECtrlMsgType.eCMTYPE_ADD_CONTEXT_ATTRIB):
							type = "Ctx Attrib Def";
							break;
					}
					break;
				case (EMsgType.eMsgType_BinLogCorruptMsg):
					type = "Corrupt Msg";
					break;
				case (EMsgType.eMsgType_BinLogUserMsg):
					switch (msg.user_msg_type())
					{
						case (EUserMsgSubtype.eUserMsgSubtype_MsgStartTrace):
							type = "Start Tracing";
							break;
						case (EUserMsgSubtype.eUserMsgSubtype_MsgStopTrace):
							type = "Stop Tracing";
							break;
						case (EUserMsgSubtype.eUserMsgSubtype_Note):
							type = "Note";
							break;
						case (EUserMsgSubtype.eUserMsgSubtype_Warning):
							type = "Warning";
							break;
						case (EUserMsgSubtype.eUserMsgSubtype_Error):
							type = "Error";
							break;
						case (EUserMsgSubtype.eUserMsgSubtype_Assert):
							type = "Assert";
							break;
						case (EUserMsgSubtype.eUserMsgSubtype_EnterScope):
							type = "Enter Scope";
							break;
						case (EUserMsgSubtype.eUserMsgSubtype_ExitScope):
							type = "Exit Scope";
							break;
						case (EUserMsgSubtype.eUserMsgSubtype_Constructor):
							type = "Construction";
							break;
						case (EUserMsgSubtype.eUserMsgSubtype_Destructor):
							type = "Destruction";
							break;
					}
					break;
			}

			return type;
		}

		/// <summary>
		/// Looks up the message's topic hash in m_logTopics by linear search. Control messages and
		/// unknown hashes give an empty string.
		/// </summary>
		private string RenderLogColumnTextSubsystem(LogMessage msg)
		{
			string subsystem = string.Empty;

			if (msg.msg_type() != EMsgType.eMsgType_BinLogCtrlMsg)
			{
				foreach (Topic topic in m_logTopics)
				{
					if (topic.Hash == msg.topic_hash())
					{
						subsystem = topic.Subsystem;
						break;
					}
				}
			}

			return subsystem;
		}

		private string RenderLogColumnTextTopic(LogMessage msg)
		{
			return RenderLogColumnTextTopic(msg, false);
		}

		/// <summary>
		/// With includeSubsystemName the result is "Subsystem:Topic"; without it, only the topic
		/// name.
		/// </summary>
		private string RenderLogColumnTextTopic(LogMessage msg, bool includeSubsystemName)
		{
			string topicName = string.Empty;

			if (msg.msg_type() != EMsgType.eMsgType_BinLogCtrlMsg)
			{
				foreach (Topic topic in m_logTopics)
				{
					if (topic.Hash == msg.topic_hash())
					{
						topicName = (includeSubsystemName ? topic.Subsystem + ":" + topic.TopicName : topic.TopicName);
						break;
					}
				}
			}

			return topicName;
		}

		private string RenderLogColumnTextTraceLevel(LogMessage msg)
		{
			if (msg.msg_type() != EMsgType.eMsgType_BinLogCtrlMsg)
			{
				int trace_level = msg.trace_level();
				return trace_level.ToString();
			}

			return string.Empty;
		}

		private string RenderLogColumnTextTimestamp(LogMessage msg)
		{
			return Helpers.timestamp_as_string(msg.timestamp(), m_EffectiveZoneOffset, false);
		}

		private string RenderLogColumnTextCallLevel(LogMessage msg)
		{
			if (msg.msg_type() == EMsgType.eMsgType_BinLogCtrlMsg)
			{
				return string.Empty;
			}

			return msg.call_level().ToString();
		}

		private string RenderLogColumnTextTrustLevel(LogMessage msg)
		{
			if (msg.msg_type() == EMsgType.eMsgType_BinLogCtrlMsg)
			{
				return string.Empty;
			}

			int trust_level = msg.trust_level();
			return trust_level.ToString();
		}

		private string RenderLogColumnTextEncryptionCxt(LogMessage msg)
		{
			if (msg.msg_type() != EMsgType.eMsgType_BinLogUserMsg ||
				msg.is_encrypted() == false)
			{
				return string.Empty;
			}

			CryptoKeyId kid = msg.crypto_key_id();

			if (kid == null)
			{
				return string.Empty;
			}

			return System.String.Format("{0}/{1}", kid.category(), kid.instance());
		}

		/// <summary>
		/// Takes the long timestamp string and keeps the text before the first space. If there is
		/// no space, the whole string is returned.
		/// </summary>
		private string RenderLogColumnTextDate(LogMessage msg)
		{
			string date = Helpers.timestamp_as_string(msg.timestamp(), m_EffectiveZoneOffset, true);
			int firstspacepos = date.IndexOf(' ');
			if (firstspacepos > -1)
			{
				date = date.Substring(0, firstspacepos);
			}
			return date;
		}

		/// <summary>
		/// Returns the log file name for a user message's log source, cached per source id. A
		/// source whose header is missing is cached as "[Not available]", and a header without a
		/// FILENAME entry is cached as empty. An exception gives "[Error]" and is not cached, so
		/// the lookup runs again on the next call.
		/// </summary>
		private string RenderLogColumnTextLogfile(LogMessage msg)
		{
			if (msg.msg_type() != EMsgType.eMsgType_BinLogUserMsg)
			{
				return string.Empty;
			}

			try
			{
				ushort id = msg.log_source_id();
				//check the cache to see if we know what the name is.
				if (m_cachedLogHeaderMap.ContainsKey(id))
				{
					return m_cachedLogHeaderMap[id];
				}

				BinLogHeader header = m_rawLogFile.nested_log_header_for_id(id);
				if (header == null)
				{
					m_cachedLogHeaderMap.Add(id, "[Not available]");
					return m_cachedLogHeaderMap[id];
				}
				
				//search backwards for FILENAME
				for (int i = (int)header.num_header_entries() - 1; i >= 0; --i)
				{
					HeaderEntry he = header.header_entry_at((uint)i);
					if ((he != null)
					    && (String.Equals(he.name(), "FILENAME", StringComparison.InvariantCultureIgnoreCase)))
					{
						m_cachedLogHeaderMap.Add(id, he.value());
						return m_cachedLogHeaderMap[id];
					}
				}

				//didn't find, so save it.
				m_cachedLogHeaderMap.Add(id, string.Empty);
				return m_cachedLogHeaderMap[id];
			}
			catch (Exception)
			{
				// no-op

			}
			return "[Error]";
		}

		/// <summary>
		/// Shows the text of the user bookmark stored under this message's timestamp. Non-user
		/// messages and messages without a bookmark give an empty string.
		/// </summary>
		private string RenderLogColumnTextBookmarkText(LogMessage msg)
		{
			if (msg.msg_type() != EMsgType.eMsgType_BinLogUserMsg)
			{
				return string.Empty;
			}
			else
			{
				PersistedBookmark pb = m_userBookmarks.find_bookmark(msg.timestamp());
				if (pb != null)
				{
					return pb.message();
				}
			}
			return string.Empty;
		}

		private string RenderLogColumnTextThreadId(LogMessage msg)
		{
			if (msg.msg_type() != EMsgType.eMsgType_BinLogCtrlMsg)
			{
				// Lowercase hex with a 0x prefix; for example, thread 255 shows as "0xff".
				return System.String.Format("0x{0:x}", msg.thread_id());
			}

			return string.Empty;
		}

		/// <summary>
		/// Shows "X" for non-control messages logged during exception unwinding, and nothing
		/// otherwise.
		/// </summary>
		private string RenderLogColumnTextInException(LogMessage msg)
		{
			if (msg.msg_type() != EMsgType.eMsgType_BinLogCtrlMsg)
			{
				if (msg.in_exception_unwind())
				{
					return "X";
				}
			}

			return string.Empty;
		}

		private string RenderLogColumnTextFunctionName(LogMessage msg)
		{
			if (msg.msg_type() == EMsgType.eMsgType_BinLogCtrlMsg)
			{
				return string.Empty;
			}

			return msg.function_name();
		}

		private string RenderLogColumnTextFilename(LogMessage msg)
		{
			if (msg.msg_type() == EMsgType.eMsgType_BinLogCtrlMsg)
			{
				return string.Empty;
			}

			return norsavio_interop.depot_path_from_file_id(msg.file_name());
		}

		private string RenderLogColumnTextLineNumber(LogMessage msg)
		{
			if (msg.msg_type() == EMsgType.eMsgType_BinLogCtrlMsg)
			{
				return string.Empty;
			}

			return msg.line_number().ToString();
		}

		/// <summary>
		/// Picks an image index from the message kind and subtype. Asserts reuse the error image.
		/// Header entries and unlisted subtypes keep -1, so no icon is drawn and the cell shows
		/// only the row background.
		/// </summary>
		private void RenderLogColumnTypeIcon(PaintEventArgs e, Rectangle rcSubItem, ColumnDef col, Color backColor, bool bSelected, LogMessage msg)
		{
			int iIconToUse = -1;

			switch (msg.msg_type())
			{
				case (EMsgType.eMsgType_BinLogCtrlMsg):
					switch (msg.ctrl_msg_type())
					{
						case (ECtrlMsgType.eCMTYPE_HEADER_ENTRY):
							// no-op
							break;
						case (ECtrlMsgType.eCMTYPE_ADD_TOPIC):
							iIconToUse = IMAGE_CTRL_ADDTOPIC;
							break;
						case (ECtrlMsgType.eCMTYPE_ADD_CONTEXT_ATTRIB):
							// The context attribute definition icon in the image list.
							iIconToUse = IMAGE_CTRL_ADDCONTEXTATTRIB;
							break;
					}
					break;
				case (EMsgType.eMsgType_BinLogCorruptMsg):
					iIconToUse = IMAGE_USER_CORRUPTMSG;
					break;
				case (EMsgType.eMsgType_BinLogUserMsg):
					switch (msg.user_msg_type())
					{
						case (EUserMsgSubtype.eUserMsgSubtype_MsgStartTrace):
							iIconToUse = IMAGE_USER_STARTTRACING;
							break;
						case (EUserMsgSubtype.eUserMsgSubtype_MsgStopTrace):
							iIconToUse = IMAGE_USER_STOPTRACING;
							break;
						case (EUserMsgSubtype.eUserMsgSubtype_Note):
							iIconToUse = IMAGE_USER_NOTE;
							break;
						case (EUserMsgSubtype.eUserMsgSubtype_Warning):
							iIconToUse = IMAGE_USER_WARNING;
							break;
						case (EUserMsgSubtype.eUserMsgSubtype_Error):
							iIconToUse = IMAGE_USER_ERROR;
							break;
						case (EUserMsgSubtype.eUserMsgSubtype_Assert):
							iIconToUse = IMAGE_USER_ERROR;
							break;
						case (EUserMsgSubtype.eUserMsgSubtype_EnterScope):
							iIconToUse = IMAGE_USER_ENTERSCOPE;
							break;
						case (EUserMsgSubtype.eUserMsgSubtype_ExitScope):
							iIconToUse = IMAGE_USER_EXITSCOPE;
							break;
						case (EUserMsgSubtype.eUserMsgSubtype_Constructor):
							iIconToUse = IMAGE_USER_CTOR;
							break;
						case (EUserMsgSubtype.eUserMsgSubtype_Destructor):
							iIconToUse = IMAGE_USER_DTOR;
							break;
					}
					break;
			}

			if (iIconToUse > -1)
			{
				RenderLogColumnGeneralIcon(e, rcSubItem, iIconToUse, bSelected);
			}
		}

		/// <summary>
		/// Builds the Message column text. User messages get indentation, an optional function-name
		/// prefix and the expanded format text. Control and corrupt messages get fixed labels. When
		/// translateNewlines is set, the result is cached in the message's MsgItemData.
		/// </summary>
		internal string RenderLogColumnTextMessage(LogMessage msg, bool translateNewlines)
		{
			if (msg.item_data() == null)
			{
				msg.item_data(new MsgItemData());
			}

			MsgItemData itemData = (msg.item_data() as MsgItemData);

			// The cached text is reused only when it was stored under the current
			// m_itemDataSchemaNum. Changing that number makes every cached line be rebuilt on its
			// next paint.
			if (translateNewlines
				&& (itemData.expandedLogMessageSingleLine != null)
				&& (itemData.expandedLogMessageSingleLineSchema == m_itemDataSchemaNum))
			{
				return itemData.expandedLogMessageSingleLine;
			}

			string formattedMsg = string.Empty;

			switch (msg.msg_type())
			{
				case (EMsgType.eMsgType_BinLogUserMsg):
				{
					System.Text.StringBuilder sb = new System.Text.StringBuilder();
					
					// The call level is capped at 20, giving at most 80 spaces; level 3 gives 12
					// spaces.
					byte call_level = Math.Max(Math.Min(msg.call_level(), (byte)20), (byte)0);
					
					sb.Append(new string(' ', call_level * 4));
					
					// Scope entry and exit messages always show the function name. Other user
					// messages show it only when m_bShowFunctionName is set.
					if (m_bShowFunctionName
					    || (msg.user_msg_type() == EUserMsgSubtype.eUserMsgSubtype_EnterScope)
					    || (msg.user_msg_type() == EUserMsgSubtype.eUserMsgSubtype_ExitScope))
					{
						string func_name = msg.function_name();
						
						if (!String.IsNullOrEmpty(func_name))
						{
							sb.Append(func_name);
							sb.Append(" : ");
						}
					}
					

					
					if (translateNewlines)
					{
						sb.Append(Helpers.replace_newlines_for_rendering(msg.expand_format_message()));
					}
					else
					{
						sb.Append(msg.expand_format_message());
					}
					
					formattedMsg = sb.ToString();
					
					break;
				}
				case (EMsgType.eMsgType_BinLogCtrlMsg):
				{
					switch (msg.ctrl_msg_type())
					{
						case (ECtrlMsgType.eCMTYPE_ADD_CONTEXT_ATTRIB):
							formattedMsg = "[Added Context Attribute]";
							break;
						case (ECtrlMsgType.eCMTYPE_ADD_TOPIC):
						{
							// Stays "*NA*" when no topic in m_logTopics has this message's hash.
							string topicName = "*NA*";
							
							foreach (Topic topic in  m_logTopics)
							{
								if (topic.Hash == msg.topic_hash())
								{
									topicName = topic.Subsystem + ":" + topic.TopicName;
									break;
								}
							}
							
							formattedMsg = "[Added Topic ID: " + topicName + "]";
						}
							break;
						case (ECtrlMsgType.eCMTYPE_HEADER_ENTRY):
							formattedMsg = "[Header Entry]";
							break;
					}
					break;
				}
				case (EMsgType.eMsgType_BinLogCorruptMsg):
				{
					formattedMsg = " *** CORRUPT MESSAGE *** " + "\n" +
						msg.expand_format_message();
					break;
				}
			}

			
			// Only the translated form is cached; the untranslated form is rebuilt on every call.
			if (translateNewlines)
			{
				// We save off the translated string, and only use it if the schema of the items in the bookmark match.
				itemData.expandedLogMessageSingleLine = formattedMsg;
				itemData.expandedLogMessageSingleLineSchema = m_itemDataSchemaNum;
			}


			
			return formattedMsg;
		}

		/// <summary>
		/// Gives extra text for constructor and destructor messages: the object pointer from the
		/// context attributes, in lowercase hex. All other messages get an empty hint.
		/// </summary>
		internal string RenderLogColumnTextMessageHint(LogMessage msg)
		{
			string hint = string.Empty;
			if (msg.msg_type() == EMsgType.eMsgType_BinLogUserMsg)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				switch (msg.user_msg_type())
				{
					case (EUserMsgSubtype.eUserMsgSubtype_Constructor):
						sb.Append("Construct Object ");
						sb.Append(String.Format("0x{0:x}", Helpers.get_this_pointer(m_logContextAttributeDefs, msg)));
						break;
					case (EUserMsgSubtype.eUserMsgSubtype_Destructor):
						sb.Append("Destruct Object ");
						sb.Append(String.Format("0x{0:x}", Helpers.get_this_pointer(m_logContextAttributeDefs, msg)));
						break;
				}
				hint = sb.ToString();
			}


			return hint;
		}

		/// <summary>
		/// Shows the value of a dynamic context-attribute column. It scans the message's active
		/// attributes up to the shorter of the id and value lists. Because there is no break, the
		/// last entry with a matching id sets the result. An unmatched id or an unknown attribute
		/// gives an empty string.
		/// </summary>
		private string RenderLogColumnTextDefault(ColumnDef col, LogMessage msg)
		{
			string s = string.Empty;

			ActiveAttributesVect_t attribIdx = msg.active_context_attributes;
			ActiveAttributeValuesVect_t attribVal = msg.active_context_attribute_values;

			int sizeToCheck = ((attribIdx != null) && (attribVal != null))
				? Math.Min(attribIdx.Count, attribVal.Count)
					: 0;


			for (int ii = 0; ii < sizeToCheck; ++ii)
			{
				ContextAttribValRef entry = attribIdx[ii];
			
				// Dynamic attribute columns are numbered after the static column types, so the
				// column type minus eColType_LAST gives the attribute id.
				if (entry.attrib_id() == (col.m_type - (uint)ColumnManagement.EColType.eColType_LAST))
				{
					BinLogContextAttribute attr = LookupContextAttributeForId(entry.attrib_id());

					if (attr != null)
					{
						// The attribute's display format is applied to the value's string form.
						s = norsavio_interop.expand_format_message(attr.display_format(), attribVal[ii].ToString());
					}
				}
			}

			return s;
		}

		/// <summary>
		/// Overload that trims overlong text with a character ellipsis.
		/// </summary>
		private void RenderLogColumnGeneralString(PaintEventArgs e, Font font, Rectangle rcSubItem, string Data, bool bSelected, StringAlignment align)
		{
			RenderLogColumnGeneralString(e, font, rcSubItem, Data, bSelected, align, StringTrimming.EllipsisCharacter);
		}
	}


}
