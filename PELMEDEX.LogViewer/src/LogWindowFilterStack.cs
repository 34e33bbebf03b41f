/*
 * Keeps a linear undo history of filter settings, each entry a triple of named, ad hoc and
 * combined filter XML, with m_current marking the active entry. push drops every entry after the
 * current one before appending, so an undo followed by a new push discards the redo branch; undo
 * and redo only move m_current.
 */
using System.Collections.Generic;

namespace PELMEDEX.LogViewer
{
    /// <summary>This class impliments the filter history stack. 
    /// It stores a history of filter and adhoc XML strings
    /// and allows the UI to undo to a particular position in
    /// the history</summary>
    internal class LogWindowFilterStack
    {
        private class StackItem
        {
            private string m_named;
            private string m_adhoc;
            private string m_combo;

            public StackItem()
            {
                m_named = string.Empty;
                m_adhoc = string.Empty;
                m_combo = string.Empty;
            }

            /// <summary>
            /// Nulls are stored as empty strings.
            /// </summary>
            public StackItem( string named, string adhoc, string combined )
            {
                m_named = named == null ? string.Empty : named;
                m_adhoc = adhoc == null ? string.Empty : adhoc;
                m_combo = combined == null ? string.Empty : combined;
            }

            public string Named
            {
                get { return m_named;}
            }

            public string Adhoc
            {
                get { return m_adhoc; }
            }

            public string Combined
            {
                get { return m_combo; }
            }

            public bool is_equal( string named, string adhoc, string combined )
            {
                return named == m_named && adhoc == m_adhoc && combined == this.m_combo;
            }
        }

        private List<StackItem> m_stack;
        /// <summary>
        /// Index of the active entry, or -1 before the first push. The Current*Xml properties index
        /// with it, so they must not be read while IsUninitialized is true.
        /// </summary>
        private int m_current;

        public LogWindowFilterStack()
        {
            m_stack = new List<StackItem>();
            m_current = -1;
        }

        /// <summary>
        /// Copies each entry into a new StackItem, so later pushes to either stack do not affect
        /// the other.
        /// </summary>
        public void copy_from( LogWindowFilterStack rhs)
        {
            m_stack = new List<StackItem>();

            foreach( StackItem item in rhs.m_stack )
            {
                m_stack.Add( new StackItem( item.Named, item.Adhoc, item.Combined ) );
            }

            m_current = rhs.m_current;
        }

        public void undo()
        {
            if( !this.CanUndo )
                return;

            --m_current;
        }

        public void redo()
        {
            if( !this.CanRedo )
                return;

            ++m_current;
        }

        public void push( string filterNamedXml, string filterAdHocXml, string filterCombinedXml )
        {
            // Example: entries A, B, C with m_current 0 after two undos. Pushing D removes C and
            // B, which leaves A, D with m_current 1.
            for( int index = m_stack.Count - 1; index > m_current; --index)
            {
                m_stack.RemoveAt( index );
            }

            // A push equal to the top entry adds nothing, but that entry still becomes current.
            if( m_stack.Count == 0 || !m_stack[m_stack.Count-1].is_equal( filterNamedXml, filterAdHocXml, filterCombinedXml ) )
            {
                m_stack.Add( new StackItem( filterNamedXml, filterAdHocXml, filterCombinedXml ) );
            }

            m_current = m_stack.Count - 1;
        }

        public string CurrentNamedXml
        {
            get { return m_stack[m_current].Named; }
        }

        public string CurrentAdHocXml
        {
            get { return m_stack[m_current].Adhoc; }
        }

        public string CurrentCombinedXml
        {
            get { return m_stack[m_current].Combined; }
        }

        /// <summary>
        /// Undo stops at entry 0; it never returns to the uninitialized -1 state.
        /// </summary>
        public bool CanUndo
        {
            get { return m_current > 0; }
        }

        public bool CanRedo
        {
            get { return m_current < m_stack.Count - 1; }
        }

        public bool IsUninitialized
        {
            get { return m_current == -1; }
        }
    }
}
