/*
 * Holds a filename plus an optional extra string, and converts the pair to and from one decorated
 * string of the form extra?filename. decorated_filename builds that string, from_string splits it
 * at the first '?', and clone copies both parts. Every constructor and setter turns null into an
 * empty string, so neither field is ever null.
 */
using System;

namespace PELMEDEX.LogViewer
{
	/// <summary>
	/// decorated filename handling for e.g. interaction logs (with session id attached)
	/// unfortunately encoding this into string as //session_id?filename.ininlog doesn't work for some reason
	
	/// </summary>
	public class FileWithData
	{
		public FileWithData( )
		{
			m_filename = string.Empty;
			m_extraData = string.Empty;
		}
		
		public FileWithData( string filename )
		{
            m_filename = (filename == null) ? string.Empty : filename;
			m_extraData = string.Empty;
		}
		
		public FileWithData( string filename, string extraData )
		{
            m_filename = (filename == null) ? string.Empty : filename;
            m_extraData = (extraData == null) ? string.Empty : extraData;
		}
		
		public string filename { get { return m_filename; } set {m_filename = (value == null) ? string.Empty : value;} }
		public string extraData {get { return m_extraData; } set {m_extraData = (value == null) ? string.Empty : value;} }
		public string decorated_filename {
			get {
                if (!string.IsNullOrEmpty(m_extraData))
				{
					// For extraData "42" and filename "a.ininlog" this gives "42?a.ininlog"; with
					// no extra data the plain filename comes back unchanged.
					return string.Format("{0}?{1}", m_extraData, m_filename);
				}
				
				return m_filename;
			}
		}
		
		public FileWithData clone()
		{
			return new FileWithData(m_filename, m_extraData);
		}
		
		public static FileWithData from_string( string decoratedFilename)
		{
			if( string.IsNullOrEmpty( decoratedFilename) )
				return new FileWithData();
			
			int q_idx = decoratedFilename.IndexOf( '?');
			if( q_idx == -1)
				return new FileWithData(decoratedFilename);
			
			// Text before the first '?' becomes extraData and the rest becomes the filename, so
			// "42?a?b" gives extra "42" and filename "a?b".
			return new FileWithData( decoratedFilename.Substring( q_idx + 1), decoratedFilename.Substring( 0, q_idx));
		}
		
		public override string ToString()
		{
			return filename;
		}
		
		private string m_filename;
		private string m_extraData;
	} // class FileWithData
} // namespace PELMEDEX.LogViewer
