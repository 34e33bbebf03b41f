using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using Interop = norsavio_interop;

namespace PELMEDEX.LogViewer
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(String[] Args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			try
			{
				//this try/catch can fail for security reasons which we know how to deal with
				if (Interop.trace_path == null)
					;
			}
			catch (TypeInitializationException x)
			{
				// Static initialisation failures arrive wrapped, so the inner exception decides
				// which message to show.
				if (x.InnerException is System.Security.SecurityException)
				{
					LogWindow.ShowStandardException(x, "The tracing interop code appears to have failed for security reasons. It's probable that a caspol.exe "
						+ "setting for this security zone is missing.\n");
				}
				else
				{
					LogWindow.ShowStandardException(x, "The tracing interop code appears to have failed. It's probable that one or more of its "
						+ "dependent libraries is missing.\n");
				}
				return;
			}
			catch (System.Security.SecurityException x)
			{
				LogWindow.ShowStandardException(x, "The tracing interop code appears to have failed for security reasons. It's probable that a caspol.exe "
					+ "setting for this security zone is missing.\n");
				return;
			}
			catch (Exception x)
			{
				LogWindow.ShowStandardException(x, "The tracing interop code appears to have failed. It's probable that one or more of its "
					+ "dependent libraries is missing.\n");
				return;
			}
			// Some options are handled without opening the main window; true means exit now.
			if (MDIMainForm.ProcessEarlyCommandLine(Args))
				return;
			Application.Run(new MDIMainForm(Args));
		}//Main
	} //class Program

	//our own version of the SelectedObjectCollection since the no-caching
	// version for .NET 2.0 is not usable here
	class SelectionTracker : IEnumerable<LogMessage>
	{
		/// <summary>
		/// Orders messages by timestamp only; messages with equal timestamps compare as equal.
		/// </summary>
		class SelectionSorter : IComparer<LogMessage>
		{
			int IComparer<LogMessage>.Compare(LogMessage x, LogMessage y)
			{
				return x.timestamp().compare(y.timestamp());
			} // Compare
		}; // class SelectionSorter

		List<LogMessage> m_selectedMessages;

		public SelectionTracker()
		{
			m_selectedMessages = new List<LogMessage>();
		}

		public void Clear()
		{
			m_selectedMessages.Clear();
		} // Clear

		public void Add(LogMessage msg)
		{
			if (msg == null)
				return;
			int index = BinarySearch(m_selectedMessages, msg.timestamp());
			if (index < 0)
			{
				index = ~index; // ~index is the next largest index
				m_selectedMessages.Insert(index, msg);
			}
			else
			{
				// Equal timestamps alone do not make a duplicate; only a matching bookmark among
				// the neighbours with the same timestamp counts as already added.
				int exactMatch = exact_match_near_index(msg.bookmark(), index);
				if (exactMatch >= 0)
					return; // already added
				// Inserting at the found index keeps the list sorted, since the new message shares
				// its timestamp with the one at that index.
				m_selectedMessages.Insert(index, msg); // bookmark doesn't match
			} // if we moved to a exact direct index match
		} // Add

		public void Remove(LogMessage msg)
		{
			if (msg == null)
				return;
			int index = BinarySearch(m_selectedMessages, msg.timestamp());
			if (index >= 0)
			{
				index = exact_match_near_index(msg.bookmark(), index);
				if (index >= 0)
					m_selectedMessages.RemoveAt(index);
			}
		} // Remove

		public bool Contains(LogMessage msg)
		{
			if (msg == null)
				return false;
			int index = BinarySearch(m_selectedMessages, msg.timestamp());
			if (index >= 0)
				index = exact_match_near_index(msg.bookmark(), index);
			return index >= 0;
		} // Contains

		private static int BinarySearch(List<LogMessage> array, MessageTimestamp value)
		{
			Int32 i = 0;
			Int32 len = array.Count;
			Int32 lo = i;
			// Upper bound is inclusive; an empty list gives -1, so the loop is skipped and ~0 is
			// returned, meaning insert at the front.
			Int32 hi = ((i + len) - 1);
			while (lo <= hi)
			{
				Int32 cmp;
				// Midpoint computed as low plus half the span, so low plus high never has to be
				// summed directly.
				Int32 mid = (lo + ((hi - lo) >> 1));
				try
				{
					cmp = array[mid].timestamp().compare(value);
				}
				catch (Exception ex)
				{
					// Any failure from a timestamp comparison is wrapped so callers see one
					// exception type, with the cause kept as the inner exception.
					throw new InvalidOperationException("InvalidOperation_IComparerFailed", ex);
				}
				if (cmp == 0)
				{
					// With duplicate timestamps this may be any of the equal entries, not the
					// first one.
					return mid;
				}
				if (cmp < 0)
				{
					lo = (mid + 1);
				}
				else
				{
					hi = (mid - 1);
				}
			}
			// if we do find a value exactly like this, we could have duplicates in both forward and backward directions
			// and it's possible we don't find ourselves -- we can find another which has the same key
			// Negative result is the bitwise complement of the insertion point; for example,
			// inserting before index 2 returns ~2 = -3.
			return ~lo;
		} // BinarySearch

		// given the request location, scan for an exact match that has our bookmark
		private int exact_match_near_index(BinLogBookmark bookmark, int approximateIndex)
		{
			// A null bookmark never matches, so Add inserts it and Remove and Contains treat it as
			// absent.
			if (bookmark == null || approximateIndex < 0)
				return -1;
			// Both scans stop as soon as a neighbour's timestamp differs from this one, so only
			// the run of equal timestamps around the index is searched.
			MessageTimestamp stamp = m_selectedMessages[approximateIndex].timestamp();

			// scan backwards
			int currentScan = approximateIndex;
			while (currentScan >= 0)
			{
				if (m_selectedMessages[currentScan].bookmark().equals(bookmark))
					return currentScan;
				--currentScan;
				if (currentScan < 0 || !m_selectedMessages[currentScan].timestamp().is_equal_to(stamp))
					break;
			}
			// scan forwards
			currentScan = approximateIndex + 1;
			while (currentScan < m_selectedMessages.Count && m_selectedMessages[currentScan].timestamp().is_equal_to(stamp))
			{
				if (m_selectedMessages[currentScan].bookmark().equals(bookmark))
					return currentScan;
				++currentScan;
			}
			return -1;
		} // exact_match_near_index

		public bool is_empty()
		{
			return m_selectedMessages.Count == 0;
		} // is_empty

		public int Count
		{
			get { return m_selectedMessages.Count; }
		} // Count

		public LogMessage this[int index]
		{
			get
			{
				return m_selectedMessages[index];
			}
		} // this

		System.Collections.Generic.IEnumerator<LogMessage> System.Collections.Generic.IEnumerable<LogMessage>.GetEnumerator()
		{
			return m_selectedMessages.GetEnumerator();
		} // GetEnumerator

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return m_selectedMessages.GetEnumerator();
		} // GetEnumerator
	} // class SelectionTracker
} // ns lv
