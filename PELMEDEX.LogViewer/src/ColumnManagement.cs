/*
 * Keeps a log view's column layout as a small XML string of Column elements, each with a name and
 * a width, and turns that string into a list of ColumnDef entries once a log's context attributes
 * are known. load_from_xml stores the string and empties the list. initialize_for_log then parses
 * it, matching each name first against the built-in column table, then against the context
 * attributes' descriptions, and otherwise keeping the name as a placeholder. After the dialog
 * returns OK the list is written back into the stored XML. save_to_xml returns either that rebuilt
 * XML or, if the list is empty, the loaded string unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Security;

namespace PELMEDEX.LogViewer
{
	// * * * * * * * * * * * * * * * * * * * * * * * * * * * * * * * * * * * * * * * * * *
	public class ColumnManagement : ICloneable
	{
		// ***************************************************
		#region BuiltinCol IDs
		public enum EColType : int
		{
			/// <summary>
			/// Built-in ids run from 0 to 15 in declaration order, and two more are fixed at 30 and
			/// 31. Context attribute columns are numbered from eColType_LAST upward, so every
			/// built-in id must stay below 50.
			/// </summary>
			eColType_MsgType = 0,
			eColType_Subsystem,
			eColType_Topic,
			eColType_TraceLevel,
			eColType_Timestamp,
			eColType_CallLevel,
			eColType_ThreadId,
			eColType_InException,
			eColType_FunctionName,
			eColType_Filename,
			eColType_LineNumber,
			eColType_Message,
			eColType_Icon,
			eColType_TrustLevel,
			eColType_EncryptionCxt,
            eColType_Date,

			eColType_LogfileName   = 30,
			eColType_BookmarkText  = 31,

			eColType_LAST          = 50,  // anything below this is reserved for these built-in columns

		} // EColType
		#endregion

		// ***************************************************
		#region BuiltinCol Data
		// use to initialize streaming sys
		static BuiltInColumnData[] sg_BuiltInCols =
		{
			new BuiltInColumnData( EColType.eColType_MsgType,      "Type",         HorizontalAlignment.Left  ),
			new BuiltInColumnData( EColType.eColType_Subsystem,    "Subsystem",    HorizontalAlignment.Left  ),
			new BuiltInColumnData( EColType.eColType_Icon,         "Icon",         HorizontalAlignment.Left  ),
			new BuiltInColumnData( EColType.eColType_Topic,        "Topic",        HorizontalAlignment.Left  ),
			new BuiltInColumnData( EColType.eColType_TraceLevel,   "Level",        HorizontalAlignment.Right ),
			new BuiltInColumnData( EColType.eColType_Timestamp,    "Timestamp",    HorizontalAlignment.Left  ),
			new BuiltInColumnData( EColType.eColType_CallLevel,    "Call Level",   HorizontalAlignment.Right ),
			new BuiltInColumnData( EColType.eColType_ThreadId,     "Thread",       HorizontalAlignment.Right ),
			new BuiltInColumnData( EColType.eColType_InException,  "In Exception", HorizontalAlignment.Left  ),
			new BuiltInColumnData( EColType.eColType_FunctionName, "Function",     HorizontalAlignment.Left  ),
			new BuiltInColumnData( EColType.eColType_Filename,     "Filename",     HorizontalAlignment.Left  ),
			new BuiltInColumnData( EColType.eColType_LineNumber,   "Line #",       HorizontalAlignment.Right ),
			new BuiltInColumnData( EColType.eColType_Message,      "Message",      HorizontalAlignment.Left  ),
			new BuiltInColumnData( EColType.eColType_TrustLevel,   "Trust Level",  HorizontalAlignment.Right ),
			new BuiltInColumnData( EColType.eColType_LogfileName,  "Logfile",      HorizontalAlignment.Left  ),
			new BuiltInColumnData( EColType.eColType_EncryptionCxt,"Encryption Key Id", HorizontalAlignment.Left  ),
			new BuiltInColumnData( EColType.eColType_Date,         "Date",         HorizontalAlignment.Left  ),
			new BuiltInColumnData( EColType.eColType_BookmarkText, "Bookmark Text",HorizontalAlignment.Left  ),
		}; // g_BuiltInCols

		// ======================================================================================
		private string        m_colXMLAtLoadTime;  // if user hits cancel we need to restore what was loaded
		/// <summary>
		/// Holds ColumnDef entries in display order. It is empty between load_from_xml and the next
		/// initialize_for_log, and save_to_xml takes an empty list to mean that the loaded XML
		/// still applies.
		/// </summary>
		private ArrayList     m_displayedColumns;  // 

		// ======================================================================================
		public ColumnManagement()
		{
			m_displayedColumns = new ArrayList();
		} // ColumnManagement

		
		// ======================================================================================
		public object Clone()
		{
			// Expects load_from_xml to have stored a string first, because calling Clone on a null
			// m_colXMLAtLoadTime throws. ArrayList.Clone copies only the list, so the original and
			// the clone share the same entries.
			ColumnManagement newCloneOfMe = new ColumnManagement();
			newCloneOfMe.m_colXMLAtLoadTime = (string) this.m_colXMLAtLoadTime.Clone();
			newCloneOfMe.m_displayedColumns = (ArrayList) this.m_displayedColumns.Clone();
			return newCloneOfMe;
		} // Clone

		// ======================================================================================
		public bool display_column_change_dialog( Form owner, List<BinLogContextAttribute> contextAttributes )
		{
			ColumnChangeDialog dlg = new ColumnChangeDialog();
			// The dialog is given this object rather than a copy. The stored XML is rebuilt only
			// on OK, so a cancel leaves the stored XML as it was loaded.
			dlg.initialize_column_data( this, contextAttributes );
			dlg.Icon = owner.Icon;

			bool res = false;
			if ( dlg.ShowDialog(owner) == DialogResult.OK )
			{
				update_xml_representation();
				res = true;
			}

			return res;
		} // display_column_change_dialog

		// ======================================================================================
		public void load_from_xml( string xml, int configVer )
		{
			// This is what is saved to the config file so we don't need to rebuild every time
			// otherwise we need a way to "tag" user columns that don't appear in the log as unused
			m_colXMLAtLoadTime = xml;
			// Emptying the list makes save_to_xml return the string just stored until
			// initialize_for_log fills the list again.
			m_displayedColumns.Clear();

		} // load_from_xml
		
		// ======================================================================================
		public string save_to_xml()
		{
			// if we didn't override it using the ColumChange dialog then just return what we loaded at configuration
			if ( m_displayedColumns.Count == 0 )
			{
				// Returns null if nothing has been loaded yet.
				return m_colXMLAtLoadTime;
			}

			StringWriter sw = new StringWriter();
			sw.WriteLine("<Columns>");
			foreach ( ColumnDef def in m_displayedColumns )
			{
				// Escape turns quotes, ampersands and angle brackets into entities, so a name
				// containing an apostrophe can't close the single-quoted attribute early. For
				// example, columns Icon/17 and Message/400 produce a Columns line, two Column
				// lines and a closing Columns line.
				sw.WriteLine( " <Column name='{0}' width='{1}'/>", SecurityElement.Escape(def.m_name), def.m_width );
			}
			sw.WriteLine("</Columns>");
			return sw.ToString();
		} // save_to_xml
		// ======================================================================================
		// this is here to save it so later configure won't have to rebuild all the user fields
		public void update_xml_representation()
		{
			m_colXMLAtLoadTime = save_to_xml();
		} // update_xml_representation

		// ======================================================================================
		public void initialize_for_log( List<BinLogContextAttribute> contextAttributes )
		{
			// The stored XML must be non-null here, because StringReader rejects null.
			XmlTextReader reader = new XmlTextReader(new StringReader(m_colXMLAtLoadTime));
			// With no resolver set, external references in the stored XML are not fetched.
			reader.XmlResolver = null;

			m_displayedColumns.Clear();
			while (reader.Read())
			{
				// skip all parts of xml that aren't elements or within the document
				if (reader.NodeType != XmlNodeType.Element || reader.Name != "Column")
				{
					continue;
				}

				string label = reader.GetAttribute("name");
				// A missing width attribute gives null, which Convert turns into 0. Width text
				// that isn't an unsigned number throws and ends the whole parse.
				uint width = Convert.ToUInt32( reader.GetAttribute("width"));

				bool bBuiltIn = false;
				// Names are compared exactly, case included, against the built-in descriptions
				// such as "Thread" or "Line #", and the first match wins. The default layout's
				// Icon, Message, Timestamp, Topic and Thread all resolve here.
				for ( uint i=0; i<sg_BuiltInCols.Length; i++ )
				{
					if ( label == sg_BuiltInCols[i].m_description )
					{
						m_displayedColumns.Add(new ColumnDef(Convert.ToUInt32(sg_BuiltInCols[i].m_type), sg_BuiltInCols[i].m_description, sg_BuiltInCols[i].m_description, 
							string.Empty, width, sg_BuiltInCols[i].m_align, true));

						bBuiltIn = true;
						break;
					}
				}

				// Only names that no built-in claims are looked up among the log's context
				// attributes, by description. A built-in name therefore hides an attribute that
				// has the same description.
				if ( !bBuiltIn )
				{
					for (int i=0; i<contextAttributes.Count; i++ )
					{
						BinLogContextAttribute curAttr = contextAttributes[i];

						if ( label == curAttr.description() )
						{
							m_displayedColumns.Add(context_attribute_col_definition(curAttr, width));
							bBuiltIn = true;
							break;
						}
					} // for ctx-attributes
				} // if !builtIn
				
				// make sure to include those columns that are in the xml but not in the log also
				if ( !bBuiltIn )
				{
					// A name found nowhere is still kept in the list, with id 50 + 1000 = 1050 and
					// false as the last argument, so save_to_xml still writes an entry for it. A
					// name that appears twice in the XML yields two entries.
					m_displayedColumns.Add(new ColumnDef( Convert.ToUInt32(ColumnManagement.EColType.eColType_LAST) + 1000, label, label, "{}",
								width, HorizontalAlignment.Left, false));
				}

			} // while read

			reader.Close();

		} // initialize_for_log

		// ======================================================================================
		public uint num_cols()
		{
			return (uint) m_displayedColumns.Count;
		} // num_cols

		// ======================================================================================
		public uint num_visible_cols()
		{
			// Counts only entries flagged m_usedInCurrentLog, so the result can be smaller than
			// num_cols.
			uint valid = 0;
			foreach ( ColumnDef nextDef in m_displayedColumns )
			{
				if ( nextDef.m_usedInCurrentLog )
				{
					++valid;
				}
			}

			return valid;
		}
	 
		// ======================================================================================
		public ArrayList col_definitions()
		{
			// Returns the live list, not a copy, so adding or removing entries here changes what
			// save_to_xml writes.
			return m_displayedColumns;
		} // col_definitions

		// ======================================================================================
		internal ColumnDef get_visible_column_at( int visibleIndex )
		{
			// iCur counts the visible columns seen so far. With columns A (visible), B (hidden), C
			// (visible) and visibleIndex 1: A sets iCur to 0, B leaves it at 0, and C raises it to
			// 1 and is returned. An index past the last visible column returns null.
			int iCur = -1;
			foreach( ColumnDef nextCol in m_displayedColumns )
			{
				if ( nextCol.m_usedInCurrentLog )
				{
					++iCur;
				}

				if ( iCur == visibleIndex )
				{
					return nextCol;
				}
			}
			
			// probably should assert?
			return null;
		} // get_visible_column_at

		// ======================================================================================
		static public ArrayList builtin_col_definitions()
		{
			// Builds a fresh list of all built-in columns, each 80 wide. The list follows the
			// table's order, not the enum's, so Icon comes third.
			ArrayList defs = new ArrayList();
			for ( uint i=0; i<sg_BuiltInCols.Length; i++ )
			{
				defs.Add(new ColumnDef(Convert.ToUInt32(sg_BuiltInCols[i].m_type), sg_BuiltInCols[i].m_description, sg_BuiltInCols[i].m_description, 
					string.Empty, 80, sg_BuiltInCols[i].m_align, true));
			}

			return defs;
		} // builtin_col_definitions

		// ======================================================================================
		// A context attribute's column, as a log's saved columns and the column dialog both build it.
		static internal ColumnDef context_attribute_col_definition(BinLogContextAttribute curAttr, uint width)
		{
			// Int8 through Int64 attributes are right-aligned like the numeric built-ins, and
			// every other type stays left-aligned.
			HorizontalAlignment align = HorizontalAlignment.Left;

			switch( curAttr.type() )
			{
				case EContextAttributeType.eContextAttrType_Int8:
				case EContextAttributeType.eContextAttrType_Int16:
				case EContextAttributeType.eContextAttrType_Int32:
				case EContextAttributeType.eContextAttrType_Int64:
					align = HorizontalAlignment.Right;
					break;
			}

			// The id is placed above the built-in range, so an attribute with id 3 becomes column
			// 53.
			return new ColumnDef( Convert.ToUInt32(ColumnManagement.EColType.eColType_LAST) + curAttr.id(), curAttr.name(), curAttr.description(), curAttr.display_format(),
				width, align, true);
		} // context_attribute_col_definition

		#endregion


	}; // class ColumnManagement
} // namespace </PELMEDEX.LogViewer>
