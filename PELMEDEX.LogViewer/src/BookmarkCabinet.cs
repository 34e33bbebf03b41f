/*
 * Keeps persisted bookmarks in a list ordered by message timestamp, so lookups and range scans can
 * use binary search instead of walking every entry. Add puts each bookmark at its sorted place and
 * drops one whose timestamp is already present. find_bookmark, is_bookmarked and
 * get_bookmarks_after each build a throwaway bookmark that holds only the wanted timestamp and
 * search with it. Remove, RemoveAt and the indexer work on the list directly, and only Add
 * inserts, so the sort order depends on every entry arriving through Add.
 */
using System.Collections.Generic;

namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// This class is responsible for holding the PersistedBookmarks in a sorted collection based on MessageTimestamp
    /// </summary>
    internal class BookmarkCabinet : IEnumerable<PersistedBookmark>
    {
        /// <summary>
        /// Sorted ascending by timestamp, with at most one entry per timestamp, because Add is the
        /// only method that inserts.
        /// </summary>
        List<PersistedBookmark> m_marks = new List<PersistedBookmark>();
        /// <summary>
        /// Orders bookmarks only by comparing their timestamps; every BinarySearch in this class
        /// passes a new instance of it.
        /// </summary>
        private class PersistedBookmarkTimestampComparer : IComparer<PersistedBookmark>
        {
            int IComparer<PersistedBookmark>.Compare(PersistedBookmark x, PersistedBookmark y)
            {
                return x.timestamp().compare(y.timestamp());
            }
        }

        public void Remove(PersistedBookmark pb)
        {
            this.m_marks.Remove(pb);
        }

        public void RemoveAt(int index)
        {
            this.m_marks.RemoveAt(index);
        }

        public void Add( PersistedBookmark pb )
        {
            // An empty list needs no search; the first bookmark goes straight in.
            if( m_marks.Count == 0 )
            {
                m_marks.Add( pb );
                return;
            }

            // A non-negative index means a bookmark with an equal timestamp already exists, so the
            // new one is dropped; otherwise the result is the bitwise complement of the insertion
            // point.
            int index = m_marks.BinarySearch( pb, new PersistedBookmarkTimestampComparer() );

            if( index >= 0 )
                return;

            // Example: with timestamps 10, 20, 30 and a new one of 25, BinarySearch returns ~2,
            // and complementing it gives 2, so the new bookmark goes between 20 and 30.
            index = ~index;

            m_marks.Insert( index, pb );
        }

        public int Count
        {
            get
            {
                return m_marks.Count;
            }
        }

        public PersistedBookmark this[int index]
        {
            get { return m_marks[index]; }
        }

        public bool is_bookmarked( MessageTimestamp ts )
        {
            return find_bookmark( ts ) != null;
        }

        public PersistedBookmark find_bookmark( MessageTimestamp ts )
        {
            if( m_marks.Count == 0 )
                return null;

            // The probe carries only the timestamp, because the comparer looks at nothing else.
            PersistedBookmark pb = new PersistedBookmark();
            pb.set_timestamp(ts);
            int index = m_marks.BinarySearch( pb, new PersistedBookmarkTimestampComparer() );

            if( index < 0 )
                return null;

            return m_marks[index];
            
        }

        /// <summary>
        /// Fills the caller's list with copies of the timestamps strictly after (forward) or
        /// strictly before (backward) startingTime, nearest first; any earlier contents are
        /// cleared, and the list stays empty when there are no bookmarks.
        /// </summary>
        public void get_bookmarks_after( MessageTimestamp startingTime, FilteredReader.EScanDirection direction, List<MessageTimestamp> matchingTimestamps )
        {
            matchingTimestamps.Clear();

            if( m_marks.Count == 0 )
                return;

            PersistedBookmark pb = new PersistedBookmark();
            pb.set_timestamp(startingTime);
            int index = this.m_marks.BinarySearch( pb, new PersistedBookmarkTimestampComparer() );

            if (direction == FilteredReader . EScanDirection .eFilterReaderForward )
            {
                // Example: marks at 10, 20, 30. Going forward from 20, the exact hit at index 1
                // steps to 2 and yields 30; going forward from 15, the result ~1 becomes 1 and
                // yields 20, then 30.
                if( index < 0 )
                    index = ~index;
                else
                    ++index;

                while( index < this.m_marks.Count )
                {
                    matchingTimestamps.Add(new MessageTimestamp(  this.m_marks[index].timestamp() ));
                    ++index;
                }
            }
            else
            {
                // Going backward, a miss starts at the insertion point minus one, which is the
                // last bookmark earlier than startingTime. Example: from 15, ~1 gives index 0 and
                // yields 10; an exact hit on 20 also starts at 10.
                if (index < 0)
                    index = ~index -1;
                else
                    --index;

                while( index >= 0 )
                {
                    matchingTimestamps.Add( new MessageTimestamp( this.m_marks[index].timestamp() ) );
                    --index;
                }
            }
        }

        public void Clear()
        {
            m_marks.Clear();
        }

        #region IEnumerable<PersistedBookmark> Members

        System.Collections.Generic.IEnumerator<PersistedBookmark> System.Collections.Generic.IEnumerable<PersistedBookmark>.GetEnumerator()
        {
            return m_marks.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_marks.GetEnumerator();
        }

        #endregion
    }
}
