/*
 * Handles the Home key, select-all, the space toggle and mouse clicks for a list view that shows a
 * window of log entries loaded from a larger log. These handlers share four pieces of selection
 * state: m_focusedMessage, m_anchoredItem, m_SelectedItems and m_firstVisibleMsg. Each handler
 * changes that state, calls InternalSelectedItemsChanged and InternalFocusedItemChanged, and then
 * invalidates the rows it touched. When an entry a command needs lies outside m_LoadedEntries, the
 * handler seeks toward it and blocks on a ForceRangeLoad, and it drops the command if the wait
 * returns false. A left click extends a range with Shift, toggles a row with Ctrl, opens a value
 * menu on a hot-track hit in the message column, or otherwise selects just the clicked row.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections;

using System.Collections.Generic;



namespace PELMEDEX.LogViewer
{
	//-----------------------------------------------------------------------
	public partial class LogWindow : Form
	{
		#region Commands

		//-----------------------------------------------------------------------
		private void ListView_OnKeyDownHome( KeyEventArgs e )
		{
			// With no loaded entries there is nothing to focus or select, so the key is ignored.
			if( m_LoadedEntries.Count == 0 )
				return;

			// Modifiers come from the key event here, while the mouse handler reads
			// Control.ModifierKeys when it runs.
			bool control = (e.Modifiers & Keys.Control) != 0;
			bool shift = (e.Modifiers & Keys.Shift) != 0;

			//-------------------
			//	MOVE CURRENT SELECTION TO TOP OF LOG

			if( control && shift )
			{
				// Shift is always set in this branch. The load is needed unless the focus, the
				// anchor and the beginning of data (IsLoadedBOD) are all inside the loaded window.
				if( !m_LoadedEntries.ContainsKey( m_focusedMessage ) ||
					(shift && !m_LoadedEntries.ContainsKey( m_anchoredItem )) ||
					!m_LoadedEntries.IsLoadedBOD )
				{
					// Seeking to an unloaded focus first centres the forced load on it. Seek
					// exceptions are swallowed so the load is still attempted.
					if( !m_LoadedEntries.ContainsKey( m_focusedMessage ) )
					{
						try {
							ScrollSeekBookmark( m_focusedMessage );
						} catch( Exception )
						{ }
					}

					// Requests a range from the beginning of data through the focus and the
					// anchor. If the wait returns false, the command ends with the selection
					// untouched.
					using( ForceRangeLoad request = new ForceRangeLoad( this, new SpecialLogMessageBeginLoaded(), new SpecialLogMessageRelativeLoaded(m_focusedMessage), shift ? (SpecialLogMessage)new SpecialLogMessageRelativeLoaded( m_anchoredItem ) : null ))
					{
						if( !request.WaitForRangeToLoad() )
							return;
					}
				}

				// Beginning of data is loaded at this point, so front() is the log's first entry.
				EnsureItemVisible( m_LoadedEntries.front() );

				if( m_LoadedEntries.front().equals( m_focusedMessage ) )
					return;

				//	Select through where we are

				IEnumerator<LogMessage> selectIter = m_LoadedEntries.GetEnumeratorAt( m_focusedMessage, FilteredReader.EScanDirection.BACKWARD );
				// distance(a, b) is negative when b comes before a. Walking up from the focus,
				// rows below the anchor are cleared and rows from the anchor up are selected. For
				// example, with the anchor at 5 and the focus at 8, rows 8, 7 and 6 are cleared
				// and rows 5 down to 0 are selected.
				while( selectIter.MoveNext() )
				{
					LogMessage i = selectIter.Current;

					if( m_LoadedEntries.distance( i, m_anchoredItem ) < 0 &&
						!i.equals( m_LoadedEntries.front() ) )
						InternalClearSelectedItem( i, InvalidateFlags.FLAG_INVALIDATE );
					else
						InternalSelectItem( i, InvalidateFlags.FLAG_INVALIDATE );
				}

				// Listeners are notified once, after the whole walk rather than per row.
				InternalSelectedItemsChanged();

				//	Invalidate where we were.

				InvalidateItem( m_focusedMessage );

				//	Make sure we move at minimum 1 away from here

				m_focusedMessage = m_LoadedEntries.front();

				//	Invalidate where we are now.

				InvalidateItem( m_focusedMessage );
				// The anchor is left as it was, so a later Shift command still extends from it.
				InternalFocusedItemChanged();
			}
			//-------------------
			//	MOVE CURRENT SELECTION TO TOP OF LOG AND ALIGN

			else if( control )
			{
				// Only when the beginning of data is loaded can the top row be focused directly.
				if( m_LoadedEntries.IsLoadedBOD )
				{
					if( !IsItemVisible( m_LoadedEntries.front() ) )
					{
						// If the top row is off screen, it becomes the first visible row and the
						// scroll position is realigned to it.
						m_firstVisibleMsg = m_LoadedEntries.front();

						try {
							ScrollSeekTopIndex();
						} catch( Exception )
						{ }

						// Focus and anchor collapse onto the top row. m_SelectedItems is not
						// cleared on this path.
						m_focusedMessage = m_firstVisibleMsg;
						m_anchoredItem = m_focusedMessage;
						InvalidateAllItems();
					}
					else
					{
						InvalidateItem( m_focusedMessage );
						m_focusedMessage = m_LoadedEntries.front();
						m_anchoredItem = m_focusedMessage;
						InvalidateItem( m_focusedMessage );
					}

					InternalFocusedItemChanged();
					InvalidateAllItems();
				}
				else
				{
					// Focus, anchor and first visible row are nulled before the seek, so none of
					// them points into the previous loaded window.
					m_firstVisibleMsg = null;
					m_focusedMessage = null;
					m_anchoredItem = null;

					try {
						ScrollSeekBounds(true);
					} catch( Exception )
					{ }

					InternalFocusedItemChanged();
					InvalidateAllItems();
				}
			}
			//-------------------
			//	MOVE CURRENT SELECTION TO TOP OF VIEW

			else
			{
				// Plain Home or Shift+Home moves the focus to the top row of the current page,
				// which needs the focus (and the anchor when Shift is held) to be loaded.
				if( !m_LoadedEntries.ContainsKey( m_focusedMessage ) ||
					(shift && !m_LoadedEntries.ContainsKey( m_anchoredItem )) )
				{
					if( !m_LoadedEntries.ContainsKey(m_focusedMessage) )
					{
						try {
							ScrollSeekBookmark( m_focusedMessage );
						} catch( Exception )
						{ }
					}

					using( ForceRangeLoad request = new ForceRangeLoad( this, new SpecialLogMessageRelativeLoaded( m_focusedMessage ), shift ? new SpecialLogMessageRelativeLoaded( m_anchoredItem ) : null ) )
					{
						if( !request.WaitForRangeToLoad() )
							return;
					}
				}
				
				// Scrolling the focus into view keeps its distance from the first visible row
				// within one page.
				EnsureItemVisible( m_focusedMessage );

				LogMessage nuFocused	= (LogMessage)m_focusedMessage;	// Select what is focused in first

				// This is how many rows the focus sits below the first visible row, which is the
				// number of steps to walk up.
				int distance		= m_LoadedEntries.distance(m_firstVisibleMsg,nuFocused);

				// Start select within valid frame range
				if( IsShowingLeadingLoadingItem() )
					++distance;

				// The step count is clamped to the page. With 20 visible rows, 25 becomes 19 and
				// -2 becomes 0.
				distance	= Math.Max(distance,0);
				distance	= Math.Min(distance,(m_iNumberOfVisibleRows-1) );

				IEnumerator<LogMessage> iter = m_LoadedEntries.GetEnumeratorAt( nuFocused, FilteredReader.EScanDirection.BACKWARD );
				// The first MoveNext lands on the focus itself. Each later step moves one row up,
				// and the walk stops early at the start of the loaded entries.
				iter.MoveNext();
				for( int i=0; i < distance; ++i )
				{
					if( !iter.MoveNext() )
						break;
					nuFocused = (LogMessage)iter.Current;
				}

				//	CONTINUENTLY SELECT

				bool anchor = true;

				// Shift walks from the old focus up to the new one, clearing rows below the anchor
				// and selecting the rest. The anchor stays where it was.
				if( shift )
				{
					IEnumerator<LogMessage> rangeIter = m_LoadedEntries.GetEnumeratorAt( m_focusedMessage, FilteredReader.EScanDirection.BACKWARD );
					while( rangeIter.MoveNext() )
					{
						LogMessage entry = rangeIter.Current;

						if( m_LoadedEntries.distance( entry, m_anchoredItem ) < 0 &&
							!entry.equals( nuFocused ) )
							InternalClearSelectedItem( entry, InvalidateFlags.FLAG_INVALIDATE );
						else
							InternalSelectItem( entry, InvalidateFlags.FLAG_INVALIDATE );

						if( entry.equals( nuFocused ) )
							break;
					}
					anchor = false;
				}
				else
				{
					// Traditional methods, clear selections, then select one result.
					InternalClearSelectedItemsWithInvalidate();
					InternalSelectItem( nuFocused, InvalidateFlags.FLAG_INVALIDATE );
				}

				// Notification happens before the early return below, so it runs even when the
				// focus does not move.
				InternalSelectedItemsChanged();

				//	SCROLL ONE

				// Exit if there is no change
				if( nuFocused.equals( m_focusedMessage ) )
					return;

				// Unfocus the old focused
				InvalidateItem( m_focusedMessage );

				// Set new focus
				m_focusedMessage = nuFocused;
				
				// Reset new focus' anchor
				if( anchor )
					m_anchoredItem = m_focusedMessage;

				// Reinvalidate
				InvalidateItem( m_focusedMessage );
				InternalFocusedItemChanged();
			}
		}

		//-----------------------------------------------------------------------
		private void ListView_OnSelectAll()
		{
			// Select-all needs every entry loaded, so a load from beginning to end of data is
			// forced when either end is missing.
			if( m_LoadedEntries.Count == 0 )
				return;

			if( !m_LoadedEntries.IsLoadedEOD || !m_LoadedEntries.IsLoadedBOD )
			{
				using( ForceRangeLoad request = new ForceRangeLoad( this, new SpecialLogMessageBeginLoaded(), new SpecialLogMessageEndLoaded() ) )
				{
					if( !request.WaitForRangeToLoad() )
						return;
				}
			}

			// Rows are selected without invalidating each one, and the single InvalidateAllItems
			// below repaints them together.
			foreach( LogMessage msg in m_LoadedEntries )
				InternalSelectItem( msg, InvalidateFlags.FLAG_NO_INVALIDATE );

			InternalSelectedItemsChanged();
			m_anchoredItem = m_focusedMessage;
			InvalidateAllItems();
		}

		internal void InvalidateAllItems()
		{
			// Only the row area is repainted: the client rectangle minus the header at the top and
			// the scroll bars on the right and bottom. For example, an 800x600 client with a 20 px
			// header and 17 px scroll bars gives (0, 20, 783, 563).
			var l = listView1.ClientRectangle;

			var r = new Rectangle( l.Left,
									l.Top + listView1.m_headerCtrl.Height,
									l.Width - listView1.m_vScroll.Width,
									l.Height - listView1.m_headerCtrl.Height - listView1.m_hScroll.Height);

			listView1.Invalidate( r );
		}

		//-----------------------------------------------------------------------
		public void EnsureItemVisible( LogMessage msg )
		{
			if( msg == null )
				return;

			// Scrolling happens only when both the target and the first visible row are loaded.
			// Otherwise the call does nothing.
			if( m_LoadedEntries.ContainsKey( msg ) &&
				m_LoadedEntries.ContainsKey( m_firstVisibleMsg ) )
			{
				// A negative distance scrolls up by that many rows. A distance past the page
				// scrolls down just far enough to put the entry on the last row: with 20 rows and
				// a distance of 25, it scrolls 6 and the entry ends up at row 19.
				int postFirstVis = m_LoadedEntries.distance( m_firstVisibleMsg, msg );

				if( postFirstVis < 0 )
				{
					ListView_HandleOnVScrollSequential( postFirstVis );
				}
				else
				{
					if( postFirstVis >= m_iNumberOfVisibleRows )
					{
						ListView_HandleOnVScrollSequential( postFirstVis - m_iNumberOfVisibleRows + 1 );
					}
				}
			}
		}

		//-----------------------------------------------------------------------
		public bool IsItemVisible( LogMessage msg )
		{
			if( msg == null )
				return false;

			if( m_firstVisibleMsg == null )
				return false;

			if( m_firstVisibleMsg.equals( msg ) )
				return true;

			// An entry counts as visible when it is within m_iNumberOfVisibleRows - 1 steps
			// forward of the first visible row.
			return m_LoadedEntries.find_within_distance( m_firstVisibleMsg, msg, m_iNumberOfVisibleRows - 1	);
		}

		//-----------------------------------------------------------------------
		//	FOCUS

		private void ListView_GotFocus( object sender, EventArgs e )
		{
			//	Redraw self and selected items so we pick up the gray selects.

			InvalidateItem(m_focusedMessage);

			// Only selected entries among up to m_iNumberOfVisibleRows + 1 rows from the first
			// visible row are repainted, so their selection colour follows the focus change.
			IEnumerator<LogMessage> iter = m_LoadedEntries.GetEnumeratorAt( m_firstVisibleMsg, FilteredReader.EScanDirection.FORWARD );
			if( iter.MoveNext() )
			{
				for( Int32 i = 0; i <= m_iNumberOfVisibleRows; ++i )
				{
					LogMessage item = (LogMessage)iter.Current;

					if( m_SelectedItems.Contains( item ) )
						InvalidateItem( item );

					if(!iter.MoveNext())
						break;
				}
			}
		}

		//-----------------------------------------------------------------------
		private void ListView_LostFocus(object sender, System.EventArgs e)
		{
			//	Redraw self and selected items so we pick up the gray selects.

			InvalidateItem(m_focusedMessage);

			// Same repaint walk as on gaining focus, this time so the selection colour follows the
			// loss of focus.
			IEnumerator<LogMessage> iter = m_LoadedEntries.GetEnumeratorAt( m_firstVisibleMsg, FilteredReader.EScanDirection.FORWARD );
			if( iter.MoveNext() )
			{
				for( Int32 i = 0; i <= m_iNumberOfVisibleRows; ++i )
				{
					LogMessage item = (LogMessage)iter.Current;

					if( m_SelectedItems.Contains( item ) )
						InvalidateItem( item );

					if( !iter.MoveNext() )
						break;
				}
			}
		}
		//-----------------------------------------------------------------------
		private void ListView_MouseClick(object sender, MouseEventArgs e)
		{
			// Exceptions from click handling are shown through ShowStandardException rather than
			// leaving the handler.
			try
			{
				//	Receiving the focus will invalidate, as our ownership of appropriate
				//	colors for painting particular selections are transitory.

				listView1.Focus();

				if(e.Button == System.Windows.Forms.MouseButtons.Left)
					ListView_MouseClickLeftButton(sender, e);
			}
			catch( Exception ex )
			{
				ShowStandardException( ex, "An error was caught in the mouse click handler" );
			}
		}

		//-----------------------------------------------------------------------
		private void ListView_MouseClickLeftButton(object sender, MouseEventArgs e)
		{
			if( m_LoadedEntries.Count == 0 )
				return;

			// Ctrl toggles a single row and Shift extends a range. Both are read from the keyboard
			// state at the moment the click is handled.
			bool hotTrack = (Control.ModifierKeys & Keys.Control) != 0;
			bool anchor = (Control.ModifierKeys & Keys.Shift) != 0;

			// Each row is font height + 1 px tall below the header. With a 20 px header and a 13
			// px font, Y = 62 gives 42 / 14 = row 3.
			int indexShift = (e.Y - listView1.m_headerCtrl.Height) / (m_iFontHeight + 1);

			// Account for insertion of Loading...
			if( IsShowingLeadingLoadingItem() )
				--indexShift;

			// Clicks on the header, or on a leading Loading row, are ignored.
			if( indexShift < 0 )
				return;

			indexShift = Math.Min( indexShift, m_iNumberOfVisibleRows - 1 );

			// The clicked item falls back to the current focus if no entry is found at the first
			// visible row.
			LogMessage item = m_focusedMessage;

			IEnumerator<LogMessage> iter = m_LoadedEntries.GetEnumeratorAt( m_firstVisibleMsg, FilteredReader.EScanDirection.FORWARD );
			if( iter.MoveNext() )
			{
				int indexItr = 0;
				LogMessage msg = (LogMessage)iter.Current;
				for( ; indexItr < indexShift; ++indexItr )
				{
					if(!iter.MoveNext())
						break;

					msg = (LogMessage)iter.Current;
				}

				// If fewer entries exist than the clicked row index, the click was below the last
				// entry and is ignored.
				if( indexItr == indexShift )
				{
					item = msg;
				}
				else
				{
					return;
				}
			}

			//-------------------
			//	SHIFT SELECT - SELECT IN RANGE

			bool doAnchor = true;

			if( anchor )
			{
				if( !m_LoadedEntries.ContainsKey( m_focusedMessage ) ||
					!m_LoadedEntries.ContainsKey( item ) ||
					!m_LoadedEntries.ContainsKey( m_anchoredItem ) )
				{
					// Focus, clicked item and anchor must all be loaded before the range walk
					// below.
					using( ForceRangeLoad wfullload = new ForceRangeLoad( this, new SpecialLogMessageRelativeLoaded(m_focusedMessage), new SpecialLogMessageRelativeLoaded(item), new SpecialLogMessageRelativeLoaded(m_anchoredItem) ) )
					{
						if( !wfullload.WaitForRangeToLoad() )
							return;
					}
				}

				// Going backward?
				bool backward = m_LoadedEntries.distance( m_focusedMessage, item ) < 0;

				IEnumerator<LogMessage> rangeIter = m_LoadedEntries.GetEnumeratorAt( m_focusedMessage, backward ? FilteredReader.EScanDirection.BACKWARD : FilteredReader.EScanDirection.FORWARD );
				while( rangeIter.MoveNext() )
				{
					LogMessage i = rangeIter.Current;

					// Rows between the anchor and the clicked item are selected and other rows on
					// the path are cleared. The walk ends at the clicked item.
					if( i.equals( item ) ||
						i.equals(m_anchoredItem) ||
						IndexIsInRange(i, m_anchoredItem, item))
						InternalSelectItem(i, InvalidateFlags.FLAG_INVALIDATE);
					else
						InternalClearSelectedItem(i, InvalidateFlags.FLAG_INVALIDATE);

					if( i.equals( item ) )
						break;
				}

				doAnchor = false;
			}

			//-------------------
			//	CONTROL-CLICK, JUST HIT TARGET (OR CLEAR TARGET)

			else if( hotTrack )
			{
				// Ctrl-click changes m_SelectedItems directly, and only for loaded items.
				if( m_LoadedEntries.ContainsKey( item ) )
				{
					if( m_SelectedItems.Contains( item ) )
						m_SelectedItems.Remove(item);
					else
						m_SelectedItems.Add(item);

					InvalidateItem(item);
				}
			}
			//-------------------------
			// DETERMINE HOT-TRACK RELATIONSHIP

			else
			{
				int relativeToColumn = 0;
				int columnLength = 0;

				// A plain click first checks whether it landed on a hot-track value inside the
				// message column.
				bool inMessageColumn = is_in_message_column( e.Location, ref relativeToColumn, ref columnLength );

				bool hitHotTrack = false;
				string hotTrackValue = null;

				if( inMessageColumn )
				{
					// Bookmarked rows are measured with the bookmark font, so the hit test matches
					// how the text is drawn.
					Font targetFont = m_userBookmarks.is_bookmarked( item.timestamp() )
						? bookmarkFont
						: listView1.Font;

					using( Graphics hitTest = Graphics.FromHwnd( listView1.Handle ) )
					{
						StringFormat stringFormat = make_message_column_string_format();

						String value = RenderLogColumnTextMessage( item, true );

						// The hit area is the clicked row inside the column, inset by 2 px on each
						// side.
						RectangleF clickArea = new RectangleF(
								relativeToColumn + 2,
							    listView1.ClientRectangle.Top + listView1.m_headerCtrl.Height + indexShift * (m_iFontHeight + 1),
								columnLength - 4,
								m_iFontHeight);

						hitHotTrack = get_hot_track_item_for_location(
								value,
								e.Location,
								hitTest,
								targetFont,
								clickArea,
								stringFormat,
								ref hotTrackValue );
					}
				}

				// A hit opens the value menu and returns, so selection and focus stay unchanged.
				if(hitHotTrack)
				{
					ContextMenuStrip contextMenu = new ContextMenuStrip();
					build_hot_track_context_menu( contextMenu, e.Location, hotTrackValue, item );
					contextMenu.Show( listView1, new Point( e.X, e.Y ) );

					return;
				}
				else
				{
					InternalClearSelectedItemsWithInvalidate();
					InternalSelectItem( item, InvalidateFlags.FLAG_INVALIDATE );
				}
			}

			InternalSelectedItemsChanged();

			// This comparison treats a null focus as different from any non-null item.
			if( m_focusedMessage == null ? item != null : !m_focusedMessage.equals( item ) )
			{
				// Unfocus the old focused
				InvalidateItem( m_focusedMessage );

				// Set new focus
				m_focusedMessage = item;
			
				// Reset new focus' anchor
				if( doAnchor )
					m_anchoredItem = m_focusedMessage;

				// Reinvalidate
				InvalidateItem( m_focusedMessage );
				InternalFocusedItemChanged();
			}
		}

		//-----------------------------------------------------------------------
		private void ListView_MouseClickRightButton(object sender, MouseEventArgs e)
		{
			// The log window menu is rebuilt for the click point before it is shown.
			build_log_window_context_menu( this.ContextMenuStrip, e.Location );
			this.ContextMenuStrip.Show(listView1, new Point(e.X, e.Y));
		}

		private void LogWindowContextMenuStrip_Opening( object sender, CancelEventArgs e )
		{
			// The Opening event carries no location, so the current mouse position is converted to
			// list coordinates.
			Point rightClickLoc = listView1.PointToClient( Control.MousePosition );

			build_log_window_context_menu( this.ContextMenuStrip, rightClickLoc );
		}

		//-----------------------------------------------------------------------
		private void ListView_OnKeyDownSpace( KeyEventArgs e )
		{
			if( m_LoadedEntries.Count == 0 )
				return;

			if( m_focusedMessage != null )
			{
				// Space toggles only the focused row's membership in the selection. The anchor is
				// not changed.
				if( m_SelectedItems.Contains( m_focusedMessage ) )
					m_SelectedItems.Remove(m_focusedMessage);
				else
					m_SelectedItems.Add(m_focusedMessage);

				InvalidateItem(m_focusedMessage);
				InternalSelectedItemsChanged();
			}
		}

		//-----------------------------------------------------------------------
		private void build_hot_track_context_menu( ContextMenuStrip menu,
																Point e,
																String
																hotTrackValue,
																LogMessage msg )
		{
			// Existing items are cleared, so the menu holds only entries for this value.
			menu.Items.Clear();

			//	Header

			ToolStripItem menuHeader = new ToolStripMenuItem(
																hotTrackValue);

			// A disabled first item shows the clicked value as a header.
			menuHeader.Enabled = false;
			menu.Items.Add(menuHeader);
			menu.Items.Add(new ToolStripSeparator());

			//	Add String Filter

			menu.Items.Add("Add a &String filter", null, delegate
			{
				AddQuickStringFilter(hotTrackValue);
			});

			//	Copy to Clipboard

			menu.Items.Add("Copy to &Clipboard", null, delegate
			{
				Clipboard.SetText(hotTrackValue);
			});

			//	Associate Smart Tag

			menu.Items.Add("Associate Smart &Tag ...", null, delegate
			{
				add_smart_tag(hotTrackValue);
			});

			//	Set row coloring

			menu.Items.Add("Set row coloring", null, delegate
			{
				m_ColoringRegexs.Clear();
				// Row colouring keeps just one pattern, the clicked value escaped into a regular
				// expression, so regex characters in it match themselves.
				m_ColoringRegexs.Add(new Regex(Regex.Escape(hotTrackValue),
											   RegexOptions.IgnoreCase |
											   RegexOptions.Compiled |
											   RegexOptions.Singleline |
											   RegexOptions.CultureInvariant));

				// The new pattern is merged into the recent colouring expressions kept in the main
				// form's configuration.
				massage_into_mru_list(
					m_ColoringRegexs,
					(this.MdiParent as MDIMainForm).m_config.logWindowConfig.RecentColoringRegexExpressions);

				// Colour tables are reset and the colouring column is switched to the regex index
				// before repainting.
				m_valueToColorMapper.reset_color_tables();
				m_colToColor = COLUMN_COLOR_ON_REGEX_INDEX;
				InvalidateAllItems();
			});

			//	Find as text ...

			menu.Items.Add("Find as text ...", null, delegate( object sender, EventArgs args )
			{
				// The search starts forward from the clicked row, using the value as the search
				// text.
				m_SearchDlgLastText = hotTrackValue;
				m_focusedMessage = msg;
				InternalFocusedItemChanged();
				searchCommonToolStripMenuItem_Click(sender, new EventArgs(), FilteredReader.EScanDirection.FORWARD);
			});

			// Context Attribute Fiter

			try
			{
				// The submenu gets one filter item per string-type context attribute and is added
				// only if it has any. Exceptions while building it are swallowed, so the earlier
				// items still appear.
				ToolStripMenuItem contextAttributeMenuItem = new ToolStripMenuItem( "Add as Context Attribute filter" );

				foreach( BinLogContextAttribute attribute in m_logContextAttributeDefs )
				{
					if( attribute.type() == EContextAttributeType.ECAT_STRING )
					{
						AddFilterMenuItem menuItem = new AddFilterMenuItem();
						menuItem.filterCriteria = new LogFilterOnStringContextAttribute( attribute.name(), hotTrackValue );
						menuItem.Text = attribute.name();
						menuItem.Click += new EventHandler( AddCurrentMessageToFilter );
						contextAttributeMenuItem.DropDownItems.Add( menuItem );
					}
				}

				if( contextAttributeMenuItem.DropDownItems.Count > 0 )
					menu.Items.Add( contextAttributeMenuItem );
			}
			catch( Exception )
			{}
		}

		#endregion
	}
}
