#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections;

#endregion

namespace PELMEDEX.LogViewer
{
	/// <summary>
	/// a sorted collection of messages
	/// </summary>
	internal class MessageCache : IEnumerable<LogMessage>
	{
		#region Construction
		
		/// <summary>
		/// construct an empty cache
		/// </summary>
		public MessageCache()
		{
			// Invariant: kept in ascending timestamp order. Equal timestamps are allowed and are
			// told apart only by bookmark.
			m_msgBySort = new List<LogMessage>();
		} // MessageCache ctor()
		
		#endregion
		
		#region Interface
		
		/// <summary>
		/// is the 'msg' contained in this cache?
		/// </summary>
		public bool ContainsKey( LogMessage msg)
		{
			if( msg == null)
				return false;
			
			int idx = BinarySearch( m_msgBySort, msg.timestamp() );
			if( idx >= 0)
				idx = exact_match_near_index( msg.bookmark(), idx );

			return idx >= 0;
		} // bool ContainsKey( LogMessage msg)
		
		/// <summary>
		/// Linear scan, because bookmarks are not the sort key.
		/// </summary>
		public bool ContainsKey( BinLogBookmark bkmrk)
		{
			if( bkmrk == null)
				return false;

			foreach( LogMessage msg in m_msgBySort)
			{
				if( msg.bookmark().equals( bkmrk))
					return true;
			}

			return false;
		} // bool ContainsKey( BinLogBookmark bkmrk)

		/// <summary>
		/// is the 'msg' contained in this cache?
		/// </summary>
		public bool ContainsKey( ref LogMessage msg)
		{
			if( msg == null)
				return false;
			
			int idx = BinarySearch( m_msgBySort, msg.timestamp() );
			if( idx >= 0)
			{
				idx = exact_match_near_index( msg.bookmark(), idx );
				if( idx >= 0)
				{
					msg = m_msgBySort[ idx];
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// if there, remove 'msg'
		/// </summary>
		public bool Remove( LogMessage msg)
		{
			if( msg == null)
				return false;
			
			int idx = BinarySearch( m_msgBySort, msg.timestamp() );
			if( idx >= 0)
			{
				idx = exact_match_near_index( msg.bookmark(), idx );
				if( idx >= 0)
				{
					m_msgBySort.RemoveAt( idx);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// remove the msg at the back of the cache (if there is one)
		/// </summary>
		public void remove_back()
		{
			if( m_msgBySort.Count > 0)
				m_msgBySort.RemoveAt( m_msgBySort.Count-1);
		} // void remove_back()

		/// <summary>
		/// remove the msg at the front of the cache (if there is one)
		/// </summary>
		public void remove_front()
		{
			if( m_msgBySort.Count > 0)
				m_msgBySort.RemoveAt( 0);
		} // void remove_front()

		/// <summary>
		/// find where 'msg' is in the cache
		/// NOTE:  can use message timestamp to narrow search, but then have to convert index from cache space to BSP space
		/// </summary>
		public int IndexOf( LogMessage msg)
		{
			if( msg == null)
				return -1;
			
			int idx = BinarySearch( m_msgBySort, msg.timestamp() );
			if( idx < 0)
				return -1;
			
			idx = exact_match_near_index( msg.bookmark(), idx );

			return idx;
		} // int IndexOf( LogMessage msg)

		/// <summary>
		/// how many messages above the msg?
		/// </summary>
		public int count_above( LogMessage msg)
		{
			if( msg == null)
				return -1;
			
			int idx = BinarySearch( m_msgBySort, msg.timestamp() );
			if( idx < 0)
				return -1;

			idx = exact_match_near_index( msg.bookmark(), idx );
			if( idx < 0)
				return -1;

			// Counts later messages, e.g. Count 10 and idx 3 give 6.
			int sz = m_msgBySort.Count - 1;
			return sz - idx;
		} // int count_above( LogMessage msg)

		/// <summary>
		/// how many messages below the msg?
		/// </summary>
		public int count_below( LogMessage msg)
		{
			if( msg == null)
				return -1;
			
			int idx = BinarySearch( m_msgBySort, msg.timestamp() );
			if( idx < 0)
				return -1;

			idx = exact_match_near_index( msg.bookmark(), idx );
			if( idx < 0)
				return -1;
			
			return idx;
		} // int count_below( LogMessage msg)

		/// <summary>
		/// Checks indexes from startIdx to startIdx+distance inclusive, clamped to the list. A
		/// negative distance walks toward the front, e.g. start 5 and distance -3 check 5, 4, 3 and
		/// 2.
		/// </summary>
		public bool find_within_distance( LogMessage start, LogMessage value, int distance)
		{
			if( start == null || value == null)
				return false;
			
			int startIdx = BinarySearch( m_msgBySort, start.timestamp() );
			if( startIdx < 0)
				return false;
			
			startIdx = exact_match_near_index( start.bookmark(), startIdx );
			if( startIdx < 0)
				return false;
			
			if( distance < 0)
			{
				for( int ii=startIdx; ii >= (startIdx + distance) && ii >= 0; --ii)
				{
					if( m_msgBySort[ ii].equals( value))
						return true;
				}
			}
			else
			{
				for( int ii=startIdx; ii <= (startIdx + distance) && ii < m_msgBySort.Count; ++ii)
				{
					if( m_msgBySort[ ii].equals( value))
						return true;
				}
			}
			
			return false;
		} // bool find_within_distance()
		
		/// <summary>
		/// how many messages from start to value?
		/// if value is above start then distance will be NEGATIVE (just like distance of a LogViewer::ListIndex!)
		/// </summary>
		public int distance( LogMessage start, LogMessage value)
		{
			if( start == null || value == null)
				return int.MaxValue;

			if( start.equals( value) )
				return 0;
			
			int startIdx = IndexOf( start );
			if( startIdx < 0)
				return 0;

			int valueIdx = IndexOf( value );
			if( valueIdx < 0)
				return 0;
			
			return valueIdx - startIdx;
		} // int distance()

		/// <summary>
		/// the message at the start of the cache
		/// </summary>
		public LogMessage front()
		{
			if( m_msgBySort.Count == 0)
				return null;
			
			return m_msgBySort[ 0];
		} // LogMessage front()
		
		/// <summary>
		/// the BinLogBookmark for the message at the start of the cache
		/// </summary>
		public BinLogBookmark bookmark_front()
		{
			if( m_msgBySort.Count == 0)
				return null;
			
			return m_msgBySort[ 0].bookmark();
		}

		/// <summary>
		/// the message at the back of the cache
		/// </summary>
		public LogMessage back()
		{
			if( m_msgBySort.Count == 0)
				return null;
			
			return m_msgBySort[ m_msgBySort.Count-1];
		} // LogMessage back()

		/// <summary>
		/// the BinLogBookmark for the message at the back of the cache
		/// </summary>
		public BinLogBookmark bookmark_back()
		{
			if( m_msgBySort.Count == 0)
				return null;
			
			return m_msgBySort[ m_msgBySort.Count - 1].bookmark();
		} // BinLogBookmark bookmark_back()

		/// <summary>
		/// does the cache fully span (edges are inclusive) this time?
		/// for a timestamp identical to one of the edges, is_loaded = true because by construction it is necessarily loaded
		/// </summary>
		public bool is_loaded( MessageTimestamp ts)
		{
			if( m_msgBySort.Count == 0)
				return false;
			
			// check the beginning
			LogMessage msg = m_msgBySort[0];
			if( ts.is_less_than( msg.timestamp() ) )
				return false;

			// check the end
			msg = m_msgBySort[ m_msgBySort.Count-1];
			if( ts.is_greater_than( msg.timestamp() ) )
				return false;
			
			return true;
		} // bool is_loaded()

		/// <summary>
		/// get the closest message in the cache to the given timestamp
		/// - this helps with seeking by timestamp (i.e., go to messages on 2007-04-02)
		/// </summary>
		public LogMessage find_closest( MessageTimestamp ts)
		{
			if( m_msgBySort.Count == 0)
				return null;
			
			int idx = BinarySearch( m_msgBySort, ts );
			if( idx < 0)
				idx = ~idx;
			
			idx = Math.Min( idx, m_msgBySort.Count-1);
			idx = Math.Max( idx, 0);

			return m_msgBySort[ idx];
		} // LogMessage find_closest()
		
		/// <summary>
		/// wrapper on List<LogViewer::LogMessage>::BinarySearch that uses MessageTimestamp::compare as comparison operator
		///// </summary>
		private static int BinarySearch( List<LogMessage> array, MessageTimestamp value) 
		{
			int index = 0;
			int length = array.Count;
			int lo = index;
			int hi = (index + length) - 1;
			while (lo <= hi) {
				int i;
				int mid = lo + ((hi - lo) >> 1);
				try {
					i = array[mid].timestamp().compare( value);
				} 
				catch (Exception exception) {
					// Any comparison failure surfaces as InvalidOperationException, with the
					// original exception kept as the inner one.
					throw new InvalidOperationException("InvalidOperation_IComparerFailed", exception);
				}
				if (i == 0) {
					return mid;
				}
				if (i < 0) {
					lo = mid + 1;
				}
				else {
					hi = mid - 1;
				}
			}
			return ~lo;
		} // int BinarySearch()
		
		/// <summary>
		/// search for exact match on bookmark around the approximate index passed in
		/// </summary>
		private int exact_match_near_index( BinLogBookmark bookmark, int approximateIndex)
		{
			if( bookmark == null || approximateIndex < 0)
				return -1;
			
			MessageTimestamp ts = m_msgBySort[ approximateIndex].timestamp();
			
			// start with a linear search down
			int ii = approximateIndex;
			
			// do/while, so approximateIndex itself is always tested first.
			do 
			{
				if( m_msgBySort[ ii].bookmark().equals( bookmark) )
					return ii;
				
				--ii;
			}
			while( ii >= 0	// don't go off the front
			       && m_msgBySort[ ii].timestamp().is_equal_to( ts));
			
			// if we haven't found it, look linearly up

			ii = approximateIndex+1;
			for( ; 
			    ii < m_msgBySort.Count
			    && m_msgBySort[ ii].timestamp().is_equal_to( ts);
			    ++ii)
			{
				if( m_msgBySort[ ii].bookmark().equals( bookmark) )
					return ii;
				
			}

			
			return -1;
		} // exact_match_near_index()
		
		/// <summary>
		/// add messages to the front of the cache
		/// </summary>
		public void add_front( LogMessage value)
		{
			if( value == null)
				throw new ArgumentNullException( "value");
			
			if( ! ContainsKey( value))
				m_msgBySort.Insert( 0, value);
		} // add_front()
		
		/// <summary>
		/// add messages to the back of the cache
		/// </summary>
		public void add_back( LogMessage value)
		{
			if( value == null)
				throw new ArgumentNullException( "value");
			
			if( ! ContainsKey( value))
				m_msgBySort.Add( value);
		} // add_back()

		/// <summary>
		/// remove all messages
		/// </summary>
		public void Clear()
		{
			m_msgBySort.Clear();
		} // void Clear()
		
		/// <summary>
		/// # of messages in the cache
		/// </summary>
		public int Count { get { return m_msgBySort.Count; } }
		
		/// <summary>
		/// is the collection read only?
		/// </summary>
		public bool IsReadOnly { get { return false; } }
		
		/// <summary>
		/// get an enumerator starting at the message passed in and enumerating in the direction passed in
		/// NOTE: will return a NullEnumerator if message can't be found!
		/// </summary>
		public CacheEnumerator GetEnumeratorAt( LogMessage msg, FilteredReader.EScanDirection direction)
		{
			if( msg == null)
				return new NullEnumerator();

			int idx = BinarySearch( m_msgBySort, msg.timestamp() );
			if( idx < 0)
				return new NullEnumerator();

			idx = exact_match_near_index( msg.bookmark(), idx );
			if( idx < 0)
				return new NullEnumerator();
			
			if( direction == FilteredReader.EScanDirection.forward)
				return new CacheForwardEnumerator( m_msgBySort, idx-1);
			
			return new CacheBackwardEnumerator( m_msgBySort, idx+1);
		} // CacheEnumerator GetEnumeratorAt()
		
		/// <summary>
		/// operator [] on index into cache (in cache space, NOT BinLogSet space!)
		/// </summary>
		public LogMessage this[int index]
		{
			get
			{
				if( index < 0 || index >= m_msgBySort.Count)
				{
					throw new ArgumentOutOfRangeException( "Index is out of range.");
				}
				
				return m_msgBySort[ index];
			}
		} // LogMessage operator[]
		
		/// <summary>
		/// operator [] on BinLogBookmark into cache
		/// </summary>
		public LogMessage this[BinLogBookmark bkmrk]
		{
			get
			{
				if( bkmrk == null)
					return null;
				
				foreach( LogMessage msg in m_msgBySort)
				{
					if( msg.bookmark().equals( bkmrk))
						return msg;
				}
				
				return null;
			}
		} // LogMessage this [BinLogBookmark bkmrk]

		/// <summary>
		/// get an enumerator for this collection
		/// </summary>
		public IEnumerator<LogMessage> GetEnumerator()
		{
			return m_msgBySort.GetEnumerator();
		} // IEnumerator<LogMessage> GetEnumerator()

		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_msgBySort.GetEnumerator();
		} // IEnumerator GetEnumerator()
		
		#endregion
		
		#region Enumerator classes
		
		/// <summary>
		/// forward / backward variant of enumerator really for convencience so
		/// I don't have to write enumeration code 2x (once for each direction)
		/// </summary>
		public interface CacheEnumerator : IEnumerator<LogMessage>
		{
			IEnumerator<LogMessage> GetEnumerator();
		} // interface CacheEnumerator

		/// <summary>
		/// Always empty: MoveNext is always false, and Current throws.
		/// </summary>
		private class NullEnumerator : CacheEnumerator
		{
			public LogMessage Current {
				get {
					throw new Exception("The method or operation is not implemented.");
				}
			}
			
			public void Dispose()
			{
			}
			
			object IEnumerator.Current {
				get {
					throw new Exception("The method or operation is not implemented.");
				}
			}
			
			public bool MoveNext()
			{
				return false;
			}
			
			public void Reset()
			{
			}
			public IEnumerator<LogMessage> GetEnumerator()
			{
				return this;
			}
			
		}
		
		/// <summary>
		/// The index passed in is one before the first element yielded, because MoveNext advances
		/// before reading. Current throws until MoveNext has moved off that index. The enumerator
		/// reads the cache's live list, so changes to the cache during enumeration are seen.
		/// </summary>
		private class CacheForwardEnumerator : CacheEnumerator
		{
			public CacheForwardEnumerator( List<LogMessage> list, int index)
			{
				m_list = list;
				m_firstIndex = index;
				m_index = index;
			} // CacheForwardEnumerator ctor()
			
			public LogMessage Current
			{
				get
				{
					if( m_index == m_firstIndex || m_index >= m_list.Count)
						throw new Exception( "invalid use of enumerator");
					
					return m_list[ m_index];
				}
			}
			
			public void Dispose()
			{
			}
			
			object IEnumerator.Current
			{
				get
				{
					return Current;
				}
			}
			
			public bool MoveNext()
			{
				m_index++;
				return m_index < m_list.Count;
			}
			
			public void Reset()
			{
				m_index = m_firstIndex;
			}
			
			public IEnumerator<LogMessage> GetEnumerator()
			{
				return this;
			}
			
			private List<LogMessage> m_list;
			private int m_index;
			private int m_firstIndex;
		}
		
		/// <summary>
		/// Mirror of the forward enumerator: MoveNext steps down, and enumeration stops below index
		/// 0.
		/// </summary>
		private class CacheBackwardEnumerator : CacheEnumerator
		{
			public CacheBackwardEnumerator( List<LogMessage> list, int index)
			{
				m_list = list;
				m_firstIndex = index;
				m_index = index;
			}
			
			public LogMessage Current
			{
				get
				{
					if( m_index == m_firstIndex || m_index < 0)
						throw new Exception( "invalid use of enumerator");
					
					return m_list[ m_index];
				}
			}
			
			public void Dispose()
			{
			}
			
			object IEnumerator.Current
			{
				get
				{
					return Current;
				}
			}
			
			public bool MoveNext()
			{
				m_index--;
				return m_index >= 0;
			}
			
			public void Reset()
			{
				m_index = m_firstIndex;
			}
			
			public IEnumerator<LogMessage> GetEnumerator()
			{
				return this;
			}
			
			private List<LogMessage> m_list;
			private int m_index;
			private int m_firstIndex;
		}
		
		#endregion
		
		#region Bookmarks
		
		/// <summary>
		/// the knownBOD bookmark, if we've loaded it in our cache
		/// </summary>
		public LogMessage knownBOD { get { return m_knownBOD; } set { m_knownBOD = value; } }

		/// <summary>
		/// the knownEOD bookmark, if we've loaded it in our cache
		/// </summary>
		public LogMessage knownEOD { get { return m_knownEOD; } set { m_knownEOD = value; } }

		/// <summary>
		/// do we know about the oldest known message?
		/// </summary>
		public bool IsLoadedEOD { get { return m_msgBySort.Count > 0 && m_knownEOD != null && ContainsKey( m_knownEOD); } }
		
		/// <summary>
		/// do we know about the newest known message?
		/// </summary>
		public bool IsLoadedBOD { get { return m_msgBySort.Count > 0 && m_knownBOD != null && ContainsKey( m_knownBOD); } }

		#endregion
		
		#region Members
		
		/// <summary>
		/// messages, in sorted order
		/// </summary>
		List<LogMessage> m_msgBySort;
		
		/// <summary>
		/// this is a chunk of messages where we know about the BOD fully
		/// </summary>
		internal LogMessage m_knownBOD;
		
		/// <summary>
		/// this is a chunk of messages where we know about the EOD fully
		/// </summary>
		internal LogMessage m_knownEOD;
		
		#endregion
	} // class MessageCache
}
