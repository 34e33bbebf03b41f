using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using System.Xml;
using System.Security.Cryptography;

namespace PELMEDEX.TraceConfig
{
	public class MainForm : Form
	{
		private const int IMAGE_EXPAND   = 0;
		private const int IMAGE_COLLAPSE = 1;

		private Font m_boldFont = null;
		private TopicMgr m_topicMgr = new TopicMgr();
		private string[] m_filesToProcessAtStartup = null;
		private TopicItem systemTopic = null;

		public MainForm()
		{
			InitializeComponent();

			m_boldFont = new Font( listTopics.Font, FontStyle.Bold );

			listTopics.Columns.Add("Topic", 200, HorizontalAlignment.Left);
			listTopics.Columns.Add("TraceLevel", 80, HorizontalAlignment.Left);
			listTopics.KeyDown += listTopics_KeyDown;
			listTopics.KeyPress += listTopics_KeyPress;
			listTopics.MouseClick += listTopics_MouseClick;
			listTopics.MultiSelect = true;
			listTopics.DoubleClick += listTopics_DoubleClick;

			refreshConfigurationToolStripMenuItem.Click += refreshConfigurationToolStripMenuItem_Click;
			fileResetToDefaultToolStripMenuItem.Click += fileResetToDefaultToolStripMenuItem_Click;
			exitToolStripMenuItem.Click += exitToolStripMenuItem_Click;
			exportSelectedTopicConfigurationToolStripMenuItem.Click += exportSelectedTopicConfigurationToolStripMenuItem_Click;
			exportTopicConfigurationToolStripMenuItem.Click += exportTopicConfigurationToolStripMenuItem_Click;
			importTopicConfigurationToolStripMenuItem.Click += importTopicConfigurationToolStripMenuItem_Click;
			toolsSetTraceRootToolStripMenuItem.Click += toolsSetTraceRootToolStripMenuItem_Click;
			toolsToolStripMenuItem.DropDownOpening += toolsToolStripMenuItem_DropDownOpening;
			toolsSetTraceLevelStripMenuItem.Click += toolsSetTraceLevelStripMenuItem_Click;
			toolsObfuscationEnableStripMenuItem.Click += toolsObfuscationEnableStripMenuItem_Click;
			toolsObfuscationKeyStripMenuItem.Click += toolsObfuscationKeyStripMenuItem_Click;
			toolsSetDefaultLevelStripMenuItem.Click += toolsSetDefaultLevelStripMenuItem_Click;
			helpAboutToolStripMenuItem.Click += helpAboutToolStripMenuItem_Click;

			this.ContextMenuStrip = new ContextMenuStrip();
			this.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
			this.ContextMenuStrip.Items.Add( "Set &Trace Level...", null, toolsSetTraceLevelStripMenuItem_Click );
			this.ContextMenuStrip.Items.Add( "Reset to &Default Level", null, toolsSetDefaultLevelStripMenuItem_Click );
			this.ContextMenuStrip.Items.Add( new ToolStripSeparator() );

			ToolStripMenuItem item;
			item = new ToolStripMenuItem( "&7) Set Trace Level All", null, ContextMenuSetTraceLevel_Click );
			item.ShortcutKeyDisplayString = "7";
			this.ContextMenuStrip.Items.Add( item );

			item = new ToolStripMenuItem( "Set Trace Level Ultra-verbose", null, ContextMenuSetTraceLevel_Click );
			item.Tag = "ultraverbose";
			this.ContextMenuStrip.Items.Add( item );

			item = new ToolStripMenuItem( "&6) Set Trace Level Verbose", null, ContextMenuSetTraceLevel_Click );
			item.ShortcutKeyDisplayString = "6";
			this.ContextMenuStrip.Items.Add( item );

			item = new ToolStripMenuItem( "&5) Set Trace Level Notes", null, ContextMenuSetTraceLevel_Click );
			item.ShortcutKeyDisplayString = "5";
			this.ContextMenuStrip.Items.Add( item );

			item = new ToolStripMenuItem( "&4) Set Trace Level Status", null, ContextMenuSetTraceLevel_Click );
			item.ShortcutKeyDisplayString = "4";
			this.ContextMenuStrip.Items.Add( item );

			item = new ToolStripMenuItem( "&3) Set Trace Level Warning", null, ContextMenuSetTraceLevel_Click );
			item.ShortcutKeyDisplayString = "3";
			this.ContextMenuStrip.Items.Add( item );

			item = new ToolStripMenuItem( "&2) Set Trace Level Error", null, ContextMenuSetTraceLevel_Click );
			item.ShortcutKeyDisplayString = "2";
			this.ContextMenuStrip.Items.Add( item );

			item = new ToolStripMenuItem( "&1) Set Trace Level Critical Error", null, ContextMenuSetTraceLevel_Click );
			item.ShortcutKeyDisplayString = "1";
			this.ContextMenuStrip.Items.Add( item );

			m_LoadInitialTopics += OnLoadInitialTopics;
			this.HandleCreated += MainForm_HandleCreated;
		}

		public void set_args( string[] Args )
		{
			m_filesToProcessAtStartup = (string[])Args.Clone();
		}

		private void MainForm_HandleCreated( object sender, EventArgs e )
		{
			// Loading is posted with BeginInvoke so that it runs after the handle exists and the
			// form's message loop is processing, which lets the message boxes have an owner.
			this.BeginInvoke( m_LoadInitialTopics, this, new EventArgs() );
		}

		private void OnLoadInitialTopics( object sender, EventArgs e )
		{
			try
			{
				bool quiet = false;

				if ( m_filesToProcessAtStartup != null && m_filesToProcessAtStartup.Length > 0 )
				{
					StringBuilder notFound = new StringBuilder();
					StringBuilder found = new StringBuilder();
					int foundCount = 0;
					foreach ( string f in m_filesToProcessAtStartup )
					{
						// "-quiet" or "/quiet" imports the files without the confirmation message
						// and closes the form. Notice of missing files is still shown.
						if ( string.Equals( f, "-quiet", StringComparison.InvariantCultureIgnoreCase ) || string.Equals( f, "/quiet", StringComparison.InvariantCultureIgnoreCase ) )
						{
							quiet = true;
						}
						else if ( System.IO.File.Exists( f ) )
						{
							import_this_file_nothrow( f );
							found.Append( "\n" );
							found.Append( f );
							foundCount++;
						}
						else
						{
							notFound.Append( "\n" );
							notFound.Append( f );
						}
					}

					if ( notFound.Length > 0 )
					{
						string msg = "The following files from the command line did not exist and could not be processed:" + notFound.ToString();
						MessageBox.Show( this, msg, "PELMEDEX Trace Config", MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
					}

					if ( found.Length > 0 && !quiet )
					{
						string msg;

						if ( foundCount == 1 )
							msg = "The following file was imported:" + found.ToString();
						else
							msg = "The following files were imported:" + found.ToString();

						MessageBox.Show( this, msg, "PELMEDEX Trace Config", MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
					}
				}

				if ( quiet )
				{
					this.Close();
					return;
				}
			}
			catch ( Exception ex )
			{
				ShowStandardException( ex, "An error occurred while processing files from the command line." );
			}

			try
			{
				load_topics(string.Empty);
			}
			catch ( Exception ex )
			{
				ShowStandardException( ex, "An error occurred while loading the trace topics." );
			}
		}

		private event EventHandler m_LoadInitialTopics;


		#region Read/write Configuration

		/// <summary>
		/// Rebuilds the list from the manager's XML and keeps only the topics that match the
		/// filter. Subsystems start out collapsed. The [System]/[System Topic] entry is never
		/// listed and is kept only in systemTopic for the masking settings. A parse error shows a
		/// message and leaves whatever items were built so far.
		/// </summary>
		public void load_topics(string filterText)
		{
			// The filter is lowercased, and so are the subsystem and topic names passed to
			// match_filter_string, which makes matching case-insensitive.
			string filter = filterText.ToLower().Trim();

			listTopics.BeginUpdate();
			listTopics.Items.Clear();

			try
			{
				string topicsXml = m_topicMgr.topics_as_xml;

				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.LoadXml( topicsXml );

				XmlNode node = doc.FirstChild;
				if ( node.Name != "PELMEDEXTraceTopics" )
					throw new Exception( string.Format( "Improperly formatted xml, unexpected root element '{0}'", node.Name ) );

				node = node.FirstChild;

				string lastSubsystem = string.Empty;
				SubsystemItem subsystem = null;

				while ( node != null )
				{
					if ( node.Name == "Topic" )
					{
						string subsys = node.Attributes[ "subsystem" ].Value;
						string topic = node.Attributes[ "name" ].Value;
						// Convert.ToInt16 throws on a missing attribute or a non-number. That
						// aborts the rest of the load, leaving the items built up to that point.
						int traceLevel  = Convert.ToInt16( node.Attributes[ "level" ].Value );
						int initialTraceLevel = Convert.ToInt16( node.Attributes[ "initialLevel" ].Value );


						if ( string.Equals( subsys, "[System]", StringComparison.InvariantCultureIgnoreCase ))
						{
							if ( string.Equals( topic, "[System Topic]", StringComparison.InvariantCultureIgnoreCase ))
							{
								systemTopic = new TopicItem( subsys, topic, traceLevel, initialTraceLevel, node);
								XmlAttribute attr;

								attr = node.Attributes[ "piiObfuscationEnabled" ];
								if (attr != null && attr.Value == "yes")
									systemTopic.extra_attributes[ "piiObfuscationEnabled" ] = "yes";
								else
									systemTopic.extra_attributes[ "piiObfuscationEnabled" ] = "no";

								attr = node.Attributes[ "piiObfuscationKey" ];
								if (attr != null)
									systemTopic.extra_attributes[ "piiObfuscationKey" ] = attr.Value;
							}
						}
						else if ( match_filter_string( filter, subsys.ToLower(), topic.ToLower() ) )
						{
							// An empty subsystem name is shown as "(null)". The ToLower call on
							// the line above would already have thrown if the name were null.
							if ( subsys == null || subsys == string.Empty )
								subsys = "(null)";

							// Consecutive topics of the same subsystem reuse the last item without
							// a lookup. A subsystem that reappears later in the XML is found again
							// through find_subsystem, so each subsystem appears only once.
							if ( lastSubsystem == subsys )
							{
								if ( subsystem != null )
								{
									subsystem.Topics.Add( new TopicItem( subsys, topic, traceLevel, initialTraceLevel, node ) );
									subsystem.update_level_string();
								}
							}
							else
							{
								subsystem = find_subsystem( subsys );
								if ( subsystem != null )
								{
									subsystem.Topics.Add( new TopicItem( subsys, topic, traceLevel, initialTraceLevel, node ) );
									subsystem.update_level_string();
								}
								else
								{
									subsystem = new SubsystemItem( subsys, m_boldFont );
									subsystem.ImageIndex = IMAGE_EXPAND;
									listTopics.Items.Add( subsystem );
									subsystem.Topics.Add( new TopicItem( subsys, topic, traceLevel, initialTraceLevel, node ) );
									subsystem.update_level_string();
								}
								lastSubsystem = subsys;
							}
						}
					}

					node = node.NextSibling;
				}
			}
			catch ( Exception ex )
			{
				MessageBox.Show( this, "There was an intenal error processing the topic xml.  The internal error was: " + ex.Message,
					"PELMEDEX Trace Config", MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
			}

			// sort all the topics by name for each subsystem
			foreach ( ListViewItem item in listTopics.Items )
			{
				SubsystemItem subsystem = item as SubsystemItem;
				if (subsystem != null)
					subsystem.sort_topics();
			}

			// sort all subsystems by name
			listTopics.ListViewItemSorter = new SubsytemSortComparer();
			listTopics.Sort();
			listTopics.ListViewItemSorter = null;


			// if no topics are selected, try to select the first item
			if ( listTopics.SelectedItems.Count == 0 && listTopics.Items.Count > 0 )
				listTopics.Items[0].Selected = true;

			listTopics.EndUpdate();
		}

		/// <summary>
		/// A filter without '/' matches text anywhere in the subsystem or the topic. With '/', the
		/// part before it must occur in the subsystem and the part after it in the topic, and an
		/// empty side matches anything. For example, "sip/" matches every topic of any subsystem
		/// containing "sip", and "/call" matches topics containing "call" in any subsystem.
		/// </summary>
		private bool match_filter_string( string filterString, string subsys, string topic )
		{
			if ( string.IsNullOrEmpty( filterString ) )
				return true;

			int filterStringSeperator = filterString.IndexOf( '/' );

			// match anything from either the subsystem or topic if no '/' is found
			if ( filterStringSeperator == -1 )
				return subsys.Contains( filterString ) || topic.Contains( filterString );

			string subsystemFilter = filterString.Substring( 0, filterStringSeperator ).Trim();
			string topicFilter = filterString.Substring( filterStringSeperator + 1 ).Trim();

			// return results from filtering on the subsystem
			if ( !string.IsNullOrEmpty( subsystemFilter ) && !subsys.Contains( subsystemFilter ) )
				return false;

			// return results from filtering on the topic
			if ( !string.IsNullOrEmpty( topicFilter ) && !topic.Contains( topicFilter ) )
				return false;

			return true;
		}

		/// <summary>
		/// Imports one file into the manager and reports failures in a message box instead of
		/// throwing, so a batch import carries on with the next file. An empty file is skipped
		/// silently.
		/// </summary>
		private void import_this_file_nothrow( string FileName )
		{
			try
			{
				string topicsXml = string.Empty;
				using ( System.IO.StreamReader file = System.IO.File.OpenText( FileName ) )
				{
					topicsXml = file.ReadToEnd();
				}

				if ( topicsXml == string.Empty )
					return;

				// A file whose root is I3TraceLib_TopicConfiguration is rewritten into the
				// PELMEDEXTraceTopics form before the manager sees it.
				translate_old_format_to_new( ref topicsXml );

				m_topicMgr.topics_from_xml = topicsXml;
				norsavio_interop.persist_topics();
			}
			catch   ( System.UnauthorizedAccessException )
			{
				ShowStandardException( string.Format("Access is denied to '{0}' and cannot be imported.", FileName) );
			}
			catch   ( ArgumentException )
			{
				ShowStandardException( string.Format("File '{0}' is an invalid file name and cannot be imported.", FileName) );
			}
			catch   ( System.IO.DirectoryNotFoundException )
			{
				ShowStandardException( string.Format("File '{0}' is not found and cannot be imported.", FileName) );
			}
			catch   ( System.IO.FileNotFoundException )
			{
				ShowStandardException( string.Format("File '{0}' is not found and cannot be imported.", FileName) );
			}
			catch   ( NotSupportedException )
			{
				ShowStandardException( string.Format("File '{0}' is an invalid file name and cannot be imported.", FileName) );
			}
			catch ( Exception ex )
			{
				ShowStandardException( ex, string.Format( "An error occurred while importing file '{0}'.", FileName ) );
			}
		}

		private SubsystemItem find_subsystem( string subsystemName )
		{
			foreach ( ListViewItem item in listTopics.Items )
			{
				SubsystemItem subsys = item as SubsystemItem;
				if ( subsys != null && subsys.name == subsystemName )
					return subsys;
			}

			return null;
		}

		private IList<ListViewItem> copy_selected_subsystems()
		{
			IList<ListViewItem> subsystemList = new List<ListViewItem>();
			foreach ( ListViewItem item in listTopics.SelectedItems )
			{
				if ( item is SubsystemItem )
					subsystemList.Add( item );
			}
			return subsystemList;
		}

		private IList<ListViewItem> copy_all_subsystems()
		{
			IList<ListViewItem> subsystemList = new List<ListViewItem>();
			foreach(ListViewItem item in listTopics.Items)
			{
				if (item is SubsystemItem)
					subsystemList.Add(item);
			}
			return subsystemList;
		}

		#endregion


		#region Menu Handlers

		private void exitToolStripMenuItem_Click( object sender, EventArgs e )
		{
			this.Close();
		}

		private void exportSelectedTopicConfigurationToolStripMenuItem_Click( object sender, EventArgs e )
		{
			try
			{
				StringBuilder xml = new StringBuilder();

				xml.Append( "<PELMEDEXTraceTopics>\n" );

				foreach ( ListViewItem item in listTopics.SelectedItems )
				{
					SubsystemItem subsys = item as SubsystemItem;
					if (subsys != null)
					{
						xml.Append( subsys.xml( false ) );
					}
				}

				xml.Append( "</PELMEDEXTraceTopics>\n" );

				exportTopicCommonConfigurationToolStripMenuItem_Click( xml.ToString() );
			}
			catch ( Exception ex )
			{
				ShowStandardException( ex, "An error occurred while exporting topics." );
			}
		}

		private void exportTopicConfigurationToolStripMenuItem_Click( object sender, EventArgs e )
		{
			try
			{
				StringBuilder xml = new StringBuilder();

				xml.Append( "<PELMEDEXTraceTopics>\n" );

				foreach ( ListViewItem item in listTopics.Items )
				{
					SubsystemItem subsys = item as SubsystemItem;
					if ( subsys != null )
					{
						xml.Append( subsys.xml( false ) );
					}
				}

				xml.Append( "</PELMEDEXTraceTopics>\n" );

				exportTopicCommonConfigurationToolStripMenuItem_Click( xml.ToString() );
			}
			catch ( Exception ex )
			{
				ShowStandardException( ex, "An error occurred while exporting topics." );
			}
		}

		private void exportTopicCommonConfigurationToolStripMenuItem_Click(string xml)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = "PELMEDEX Topic Files (*.inintopic)|*.inintopic|All Files (*.*)|*.*";
			dlg.FilterIndex = 0;
			dlg.OverwritePrompt = true;
			dlg.Title = "Export Topic Settings";

			if ( dlg.ShowDialog( this ) == DialogResult.OK )
			{
				string exportFileName = dlg.FileName;
				using ( System.IO.StreamWriter file = System.IO.File.CreateText( exportFileName ) )
				{
					file.Write( xml );
				}
			}
		}

		private void importTopicConfigurationToolStripMenuItem_Click( object sender, EventArgs e )
		{
			try
			{
				OpenFileDialog dlg = new OpenFileDialog();
				dlg.Filter = "PELMEDEX Topic Files (*.inintopic)|*.inintopic|xIC Topic Files (*.trConfig)|*.trConfig|All Files (*.*)|*.*";
				dlg.FilterIndex = 0;
				dlg.Multiselect = true;
				dlg.Title = "Import Topic Settings";

				if ( dlg.ShowDialog( this ) == DialogResult.OK )
				{
					foreach ( string importFileName in dlg.FileNames )
						import_this_file_nothrow( importFileName );

					load_topics(textFilter.Text);
				}
			}
			catch ( Exception ex )
			{
				ShowStandardException( ex, "An error occurred while importing topics." );
			}
		}

		private void refreshConfigurationToolStripMenuItem_Click( object sender, EventArgs e )
		{
			try
			{
				load_topics(textFilter.Text);
			}
			catch ( Exception ex )
			{
				ShowStandardException( ex, "An error occurred while loading the trace topics." );
			}
		}

		private void fileResetToDefaultToolStripMenuItem_Click( object sender, EventArgs e )
		{
			try
			{
				DialogResult result = MessageBox.Show( this, "Are you sure you want to reset all topics to the default level?",
												"PELMEDEX Trace Config", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 );
				if ( result == DialogResult.Yes )
				{
					this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

					// Topics whose initialLevel is 0 fall back to 60. Every other topic returns to
					// the level it was first loaded with.
					int defaultTraceLevel = 60;
					foreach ( ListViewItem item in listTopics.Items )
					{
						if( item is SubsystemItem )
						{
							SubsystemItem subsys = item as SubsystemItem;
							foreach ( TopicItem topic in subsys.Topics )
							{
								if (topic.initialLevel != 0)
									topic.level = topic.initialLevel;
								else
									topic.level = defaultTraceLevel;
							}

							m_topicMgr.topics_from_xml = subsys.xml();
						}
					}
					norsavio_interop.persist_topics();
					load_topics(textFilter.Text);
				}
			}
			catch ( Exception ex )
			{
				ShowStandardException( ex, "An error occurred while setting the trace topics." );
			}
			finally
			{
				this.Cursor = System.Windows.Forms.Cursors.Default;
			}
		}

		private void toolsSetTraceRootToolStripMenuItem_Click( object sender, EventArgs e )
		{
			try
			{
				set_trace_path_dialog dlg = new set_trace_path_dialog();
				dlg.ShowDialog( this );
			}
			catch ( Exception ex )
			{
				ShowStandardException( ex, "An error occurred while setting the trace root path." );
			}
		}

		private void toolsToolStripMenuItem_DropDownOpening( object sender, EventArgs e )
		{
			try
			{
				toolsSetTraceLevelStripMenuItem.Enabled = listTopics.SelectedItems.Count > 0;
				toolsSetDefaultLevelStripMenuItem.Enabled = listTopics.SelectedItems.Count > 0;
			}
			catch ( Exception )
			{
			}
		}

		private void toolsSetTraceLevelStripMenuItem_Click( object sender, EventArgs e )
		{
			try
			{
				edit_topic();
			}
			catch ( Exception ex )
			{
				ShowStandardException( ex, "An error occurred while setting the trace level." );
			}
		}

		private void toolsObfuscationEnableStripMenuItem_Click( object sender, EventArgs e )
		{
			try
			{
				if (systemTopic != null)
				{
					string strEnabled = "";
					systemTopic.extra_attributes.TryGetValue( "piiObfuscationEnabled", out strEnabled);
					if (strEnabled == "yes")
					{
						DialogResult result = MessageBox.Show( this,
							"Personally Identifiable Data obfuscation is currently enabled\r\nAre you sure you want to disable obfuscation?",
							"PELMEDEX Trace Config", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 );
						if ( result == DialogResult.Yes )
						{
							systemTopic.extra_attributes["piiObfuscationEnabled"] = "no";
							norsavio_interop.persist_topics();
						}
						m_topicMgr.topics_from_xml = systemTopic.xml;
					}
					else
					{
						DialogResult result = MessageBox.Show( this,
							"Personally Identifiable Data obfuscation is currently disabled\r\nAre you sure you want to enable obfuscation?",
							"PELMEDEX Trace Config", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 );
						if ( result == DialogResult.Yes )
						{
							if (System.IO.File.Exists( pii_key_file() ) == false)
							{
								if (update_pii_key() == false)
									return;

								systemTopic.extra_attributes[ "piiObfuscationKeyTimestamp" ] = DateTime.UtcNow.ToString( "yyyy-MM-dd HH:mm:ss.fff" );
							}

							systemTopic.extra_attributes[ "piiObfuscationEnabled" ] = "yes";
							m_topicMgr.topics_from_xml = systemTopic.xml;
							norsavio_interop.persist_topics();
						}
					}
				}
			}
			catch ( Exception ex )
			{
				ShowStandardException( ex, "An error occurred while setting the obfuscation setting." );
			}
		}

		private void toolsObfuscationKeyStripMenuItem_Click( object sender, EventArgs e )
		{
			try
			{
				if (systemTopic != null)
				{
					string strKey = "";
					systemTopic.extra_attributes.TryGetValue( "piiObfuscationKey", out strKey);

					DialogResult result = MessageBox.Show( this,
						"Are you sure you want to generate a new obfuscation key?",
						"PELMEDEX Trace Config", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 );
					if ( result == DialogResult.Yes)
					{
						if ( update_pii_key() )
						{
							systemTopic.extra_attributes[ "piiObfuscationKeyTimestamp" ] = DateTime.UtcNow.ToString( "yyyy-MM-dd HH:mm:ss.fff" );
							m_topicMgr.topics_from_xml = systemTopic.xml;
							norsavio_interop.persist_topics();
						}
					}
				}
			}
			catch ( Exception ex )
			{
				ShowStandardException( ex, "An error occurred while changing the obfuscation key." );
			}
		}

		private void toolsSetDefaultLevelStripMenuItem_Click( object sender, EventArgs e )
		{
			try
			{
				DialogResult result = MessageBox.Show( this, "Are you sure you want to reset the selected topics to the default level?",
												"PELMEDEX Trace Config", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 );
				if ( result == DialogResult.Yes )
				{
					this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

					int defaultTraceLevel = 60;
					foreach ( ListViewItem item in listTopics.SelectedItems )
					{
						if ( item is SubsystemItem )
						{
							SubsystemItem subsys = item as SubsystemItem;
							foreach ( TopicItem topic in subsys.Topics )
							{
								if (topic.initialLevel != 0)
									topic.level = topic.initialLevel;
								else
									topic.level = defaultTraceLevel;
							}

							m_topicMgr.topics_from_xml = subsys.xml();
						}
						else if ( item is TopicItem )
						{
							TopicItem topic = item as TopicItem;

							if (topic.initialLevel != 0)
								topic.level = topic.initialLevel;
							else
								topic.level = defaultTraceLevel;

							m_topicMgr.topics_from_xml = topic.xml;
						}
					}
					norsavio_interop.persist_topics();
					load_topics( textFilter.Text );
				}
			}
			catch ( Exception ex )
			{
				ShowStandardException( ex, "An error occurred while setting the trace topics." );
			}
			finally
			{
				this.Cursor = System.Windows.Forms.Cursors.Default;
			}
		}

		private void helpAboutToolStripMenuItem_Click( object sender, EventArgs e )
		{
			try
			{
				about_dialog.show_about_dialog( this );
			}
			catch ( Exception ex )
			{
				ShowStandardException( ex, "An error occurred while showing the 'About' dialog." );
			}
		}

		void ContextMenuStrip_Opening( object sender, System.ComponentModel.CancelEventArgs e )
		{
			try
			{
				bool enable = ( listTopics.SelectedItems.Count > 0 );

				foreach ( ToolStripItem item in this.ContextMenuStrip.Items )
					item.Enabled = enable;
			}
			catch ( Exception )
			{
			}
		}

		void ContextMenuSetTraceLevel_Click( object sender, EventArgs e )
		{
			try
			{
				ToolStripMenuItem item = sender as ToolStripMenuItem;
				if ( item != null )
				{
					// The ultra-verbose item carries a Tag rather than a shortcut digit. The other
					// items map their digit to the same levels as the number keys in
					// listTopics_KeyPress, so the two must be kept in step.
					int newLevel = 10;

					if ( ( item.Tag as string ) == "ultraverbose" )
						newLevel = 91;
					else
					{
						// The "All" item maps 7 to level 100. Any other digit leaves the handler
						// without changing anything.
						switch ( Convert.ToInt32( item.ShortcutKeyDisplayString ) )
						{
							case 7:
								newLevel = 100;
								break;
							case 6:
								newLevel = 81;
								break;
							case 5:
								newLevel = 61;
								break;
							case 4:
								newLevel = 41;
								break;
							case 3:
								newLevel = 21;
								break;
							case 2:
								newLevel = 11;
								break;
							case 1:
								newLevel = 1;
								break;
							default:
								return;
						}
					}

					update_selected_items_to_level( newLevel );
				}
			}
			catch ( Exception ex )
			{
				ShowStandardException( ex, "An error occurred while setting the trace level" );
			}
		}

		#endregion


		#region context menu handlers

		private void toggle_item( ListViewItem item )
		{
			if ( !( item is SubsystemItem ) )
				return;
		
			SubsystemItem subsystem = item as SubsystemItem;
			if ( subsystem.ImageIndex == IMAGE_EXPAND )
				expand_item( subsystem );
			else
				collapse_item( subsystem );
		}

		private void expand_item( ListViewItem item )
		{
			if ( item == null )
				return;

			if ( !( item is SubsystemItem ) )
				return;

			SubsystemItem subsystem = item as SubsystemItem;

			if ( subsystem.ImageIndex == IMAGE_COLLAPSE )
				return;

			// Inserting at index+1 and advancing keeps the topics in their stored order directly
			// beneath the subsystem row; inserting every topic at the same index would reverse
			// them.
			int index = subsystem.Index;
			foreach ( TopicItem topic in subsystem.Topics )
			{
				listTopics.Items.Insert( index + 1, topic );
				index++;
			}

			subsystem.ImageIndex = IMAGE_COLLAPSE;
		}

		private void collapse_item( ListViewItem item )
		{
			if ( item == null )
				return;

			if ( !( item is SubsystemItem ) )
				return;

			SubsystemItem subsystem = item as SubsystemItem;

			if ( subsystem.ImageIndex == IMAGE_EXPAND )
				return;

			// Each RemoveAt(index + 1) drops the row just below the subsystem. This relies on the
			// expanded topics sitting contiguously beneath it, exactly Topics.Count rows, as
			// expand_item leaves them.
			int index = subsystem.Index;
			for ( int i = 0; i < subsystem.Topics.Count; ++i )
			{
				listTopics.Items.RemoveAt( index + 1 );
			}

			subsystem.ImageIndex = IMAGE_EXPAND;
		}

		/// <summary>
		/// Runs from the bottom up so that moving a topic's selection to its parent subsystem
		/// doesn't disturb rows not yet visited. Collapsing afterwards removes the topic rows, so
		/// their selection has to move off them first.
		/// </summary>
		private void move_selection_to_subsystems()
		{
			for(int i = listTopics.Items.Count - 1; i >= 0; i--)
			{
				if(listTopics.Items[i].Selected
					&& listTopics.Items[i] is TopicItem)
				{
					listTopics.Items[i].Selected = false;
					// The nearest SubsystemItem above an expanded topic row is always its parent,
					// because expand_item inserts topics directly below their subsystem.
					for(int j = i - 1; j >= 0; j--)
					{
						if(listTopics.Items[j] is SubsystemItem)
						{
							listTopics.Items[j].Selected = true;
							break;
						}
					}
				}

				if(listTopics.Items[i].Focused
					&& listTopics.Items[i] is TopicItem)
				{
					for(int j = i - 1; j >= 0; j--)
					{
						if(listTopics.Items[j] is SubsystemItem)
						{
							listTopics.Items[j].Focused = true;
							break;
						}
					}
				}
			}
		}

		#endregion


		#region Event Handlers

		void listTopics_MouseClick( object sender, MouseEventArgs e )
		{
			if ( e.Button == MouseButtons.Left )
			{
				ListViewHitTestInfo info = this.listTopics.HitTest( e.Location );
				if ( ( info.Location & ListViewHitTestLocations.Image ) > 0 )
					toggle_item( info.Item );
			}
		}

		private void listTopics_DoubleClick( object sender, EventArgs e )
		{
			edit_topic();
		}

		private void listTopics_KeyDown( object sender, KeyEventArgs e )
		{
			if ( e.KeyCode == Keys.Escape )
			{
				textFilter.Text = string.Empty;
				e.Handled = true;
			}

			if ( e.KeyCode == Keys.Left )
			{
				move_selection_to_subsystems();
				IList<ListViewItem> selectedSubsystems = copy_selected_subsystems();
				foreach ( ListViewItem item in selectedSubsystems )
					collapse_item( item );
				e.Handled = true;
				return;
			}
			if ( e.KeyCode == Keys.Right )
			{
				IList<ListViewItem> selectedSubsystems = copy_selected_subsystems();
				foreach ( ListViewItem item in selectedSubsystems )
					expand_item( item );
				e.Handled = true;
				return;
			}

			if ( e.KeyCode == Keys.Return )
			{
				edit_topic();
				e.Handled = true;
			}
		}

		private void listTopics_KeyPress( object sender, KeyPressEventArgs e )
		{
			int newLevel = 0;
			switch ( e.KeyChar )
			{
				case '*':	// expand all
					IList<ListViewItem> allSubsystems = copy_all_subsystems();
					foreach ( ListViewItem item in allSubsystems )
						expand_item( item );
					e.Handled = true;
					break;
				case ' ':
					// toggle selected subsystems
					IList<ListViewItem> selectedSubsystems = copy_selected_subsystems();
					foreach ( ListViewItem item in selectedSubsystems )
						toggle_item( item );
					e.Handled = true;
					break;
				case '+':
					// expand selected subsystems
					selectedSubsystems = copy_selected_subsystems();
					foreach ( ListViewItem item in selectedSubsystems )
						expand_item( item );
					e.Handled = true;
					break;
				case '-':
					// collapse selected subsystems
					selectedSubsystems = copy_selected_subsystems();
					foreach ( ListViewItem item in selectedSubsystems )
						collapse_item( item );
					e.Handled = true;
					break;
				case '1':
					newLevel = 1;
					e.Handled = true;
					break;
				case '2':
					newLevel = 11;
					e.Handled = true;
					break;
				case '3':
					newLevel = 21;
					e.Handled = true;
					break;
				case '4':
					newLevel = 41;
					e.Handled = true;
					break;
				case '5':
					newLevel = 61;
					e.Handled = true;
					break;
				case '6':
					newLevel = 81;
					e.Handled = true;
					break;
				case '7':
					newLevel = 100;
					e.Handled = true;
					break;
				default:
					// Any other printable ASCII key typed in the list is appended to the filter
					// box, which then refilters through the timer.
					if ( e.KeyChar >= 32 && e.KeyChar < 127 )
					{
						textFilter.Text += e.KeyChar;
					}

					break;
			}

			if ( newLevel != 0 && listTopics.SelectedItems.Count > 0 )
			{
				update_selected_items_to_level( newLevel );
			}
		}

		/// <summary>
		/// Subsystems are written first and single topics second. A topic that is selected on its
		/// own alongside its subsystem therefore ends with the same level either way, and
		/// persist_topics runs only once, after every change.
		/// </summary>
		private void update_selected_items_to_level( int newLevel )
		{
			// update all subsystems first, if any were selected
			foreach ( ListViewItem selected in listTopics.SelectedItems )
			{
				if ( selected is SubsystemItem )
				{
					SubsystemItem subsystem = selected as SubsystemItem;
					subsystem.level = newLevel;
					m_topicMgr.topics_from_xml = subsystem.xml(); // update internal topic list
				}
			}

			// next, update individual topics, if any were selected
			foreach ( ListViewItem selected in listTopics.SelectedItems )
			{
				if ( selected is TopicItem )
				{
					TopicItem topic = selected as TopicItem;
					// Topics already at the level are skipped, so a topic handled through its
					// selected subsystem isn't sent to the manager a second time.
					if ( topic.level != newLevel )
					{
						topic.level = newLevel;
						m_topicMgr.topics_from_xml = topic.xml; // update internal topic list
					}
				}
			}

			// The level strings are refreshed only after persisting, so the display reflects what
			// was written.
			norsavio_interop.persist_topics();

			// now update topic display
			foreach ( ListViewItem item in listTopics.Items )
			{
				if ( item is SubsystemItem )
				{
					SubsystemItem subsys = item as SubsystemItem;
					subsys.update_level_string();
				}
			}
		}

		/// <summary>
		/// Opens the level dialog preset to the highest level among the selected topics, including
		/// every topic of each selected subsystem, and applies the chosen level to the whole
		/// selection.
		/// </summary>
		private void edit_topic()
		{
			if ( listTopics.SelectedItems.Count == 0 )
				return;

			int traceLevel = 0;
			foreach ( ListViewItem item in listTopics.SelectedItems )
			{
				if ( item is TopicItem )
				{
					TopicItem topic = item as TopicItem;
					if ( topic != null )
					{
						if ( topic.level > traceLevel )
							traceLevel = topic.level;
					}
				}
				else if ( item is SubsystemItem )
				{
					SubsystemItem subsys = item as SubsystemItem;
					if ( subsys != null && subsys.Topics != null )
					{
						foreach ( TopicItem topic in subsys.Topics )
						{
							if ( topic != null && topic.level > traceLevel )
								traceLevel = topic.level;
						}
					}
				}
			}

			topic_set_dialog dlg = new topic_set_dialog();
			dlg.traceLevel = traceLevel;
			if ( dlg.ShowDialog( this ) == DialogResult.OK )
			{
				update_selected_items_to_level( dlg.traceLevel );
			}
		}

		/// <summary>
		/// Each keystroke restarts the 250 ms timer, so the list is reloaded only once typing
		/// pauses.
		/// </summary>
		private void textFilter_TextChanged( object sender, EventArgs e )
		{
			filterTimer.Enabled = true;
		}

		private void filterTimer_Tick( object sender, EventArgs e )
		{
			// The timer is turned off before loading, so the reload runs once per pause rather
			// than on every tick.
			filterTimer.Enabled = false;
			try
			{
				load_topics(textFilter.Text);
			}
			catch ( Exception ex )
			{
				ShowStandardException( ex, "An error occurred while loading the trace topics." );
			}
		}

		private void textFilter_KeyDown( object sender, KeyEventArgs e )
		{
			if ( e.KeyCode == Keys.Escape )
			{
				textFilter.Text = string.Empty;
				e.Handled = true;
			}
		}

		#endregion

		#region Exception handling functions

		internal void ShowStandardException( Exception ex, string strCustomMessage )
		{
			System.Text.StringBuilder message = new System.Text.StringBuilder();
			message.Append( strCustomMessage );

			// The full exception text, including the stack trace, is added only when the exception
			// has a message.
			if ( ex.Message != null && ex.Message != string.Empty )
			{
				message.Append( "\nThe native error is:\n" );
				message.Append( ex.ToString() );
			}

			ShowStandardException( message.ToString() );
		}

		internal void ShowStandardException( string strCustomMessage )
		{
			MessageBox.Show( this, strCustomMessage, "PELMEDEX Trace Config", MessageBoxButtons.OK, MessageBoxIcon.Hand );
		}

		#endregion

		private string pii_key_file()
		{
			return pii_key_root() + "/pelmedex_pii_obfuscation.key";
		}

		private string pii_key_root()
		{
			string topic_root = System.Environment.GetEnvironmentVariable("PELMEDEX_TRACE_PII_OBFUSCATION_ROOT");
			if (topic_root == null || topic_root == String.Empty)
			{
				topic_root = System.Environment.GetEnvironmentVariable("PELMEDEX_TRACE_TOPIC_ROOT");
				if (topic_root == null || topic_root == String.Empty)
					topic_root = System.Environment.GetEnvironmentVariable("PELMEDEX_TRACE_ROOT");
			}

			if (topic_root == null)
				return String.Empty;

			topic_root = topic_root.TrimEnd( '\\' );
			topic_root = topic_root.TrimEnd( '/' );
			
			return topic_root;
		}
		
		/// <summary>
		/// Writes a freshly generated AES key to the key file as one Base64 line. It returns false
		/// without writing when no root folder is configured, and also on any I/O error after
		/// showing that error.
		/// </summary>
		private bool update_pii_key()
		{
			string keyfile = pii_key_file();
			try
			{
				string rootdir = pii_key_root();
				if (rootdir != null && rootdir != String.Empty)
				{
					System.IO.Directory.CreateDirectory( rootdir );
					using (System.IO.StreamWriter file = System.IO.File.CreateText( keyfile ))
					{
						Aes aes = System.Security.Cryptography.Aes.Create();

						string b64 = Convert.ToBase64String( aes.Key, 0, aes.Key.Length, Base64FormattingOptions.None);
						b64 += '\n';
						file.Write( b64 );
						return true;
					}
				}
				return false;
			}
			catch (Exception ex)
			{
				ShowStandardException(ex, "Error writing file " + keyfile);
				return false;
			}
		}
		
		/// <summary>
		/// Converts the older topic file layout in place. Each Topic element's text
		/// "subsystem/topic" becomes a Topic element with subsystem, name, level and initialLevel
		/// attributes. An entry without '/' is dropped. Any XML that isn't in the older format is
		/// left unchanged, and on a parse error the string is left as it was.
		/// </summary>
		private void translate_old_format_to_new( ref string xml )
		{
			try
			{
				if (xml == null || xml == String.Empty)
					return;

				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.LoadXml( xml );

				if ((doc.DocumentElement != null) && (doc.DocumentElement.Name == "I3TraceLib_TopicConfiguration"))
				{
					XmlDocument nd = new XmlDocument();
					XmlElement top = nd.CreateElement( "PELMEDEXTraceTopics" );
					nd.AppendChild( top );

					foreach (XmlElement node in doc.DocumentElement.ChildNodes)
					{
						if ( node == null || node.Name != "Topic" )
							continue;

						int iLevel;
						try
						{
							// Convert.ToByte already limits the value to 0..255, and the clamp
							// then caps it at 100. For example, "150" becomes 100. A value that is
							// unparseable or out of byte range also falls back to 100.
							iLevel = Convert.ToByte( node.Attributes[ "level" ].Value );
							iLevel = Math.Min( iLevel, 100 );
							iLevel = Math.Max( iLevel, 0 );
						}
						catch ( Exception )
						{
							iLevel = 100;
						}

						// first, separate the subsystem and topic first
						try
						{
							string subsystem_name = node.InnerText.Trim();
							string topic_name = string.Empty;

							int n = subsystem_name.IndexOf( '/' );
							if ( n > -1 )
							{
								topic_name = subsystem_name.Substring( n + 1 );
								subsystem_name = subsystem_name.Substring( 0, n );

								XmlElement topic_node = nd.CreateElement( "Topic" );

								XmlAttribute attr_subsystem = nd.CreateAttribute( "subsystem" );
								attr_subsystem.Value = subsystem_name;
								topic_node.Attributes.Append( attr_subsystem );

								XmlAttribute attr_topic = nd.CreateAttribute( "name" );
								attr_topic.Value = topic_name;
								topic_node.Attributes.Append( attr_topic );

								XmlAttribute attr_level = nd.CreateAttribute( "level" );
								attr_level.Value = iLevel.ToString();
								topic_node.Attributes.Append( attr_level );

								XmlAttribute attr_initialLevel = nd.CreateAttribute( "initialLevel" );
								attr_initialLevel.Value = iLevel.ToString();
								topic_node.Attributes.Append( attr_initialLevel );

								top.AppendChild( topic_node );
							}
						}
						catch ( Exception )
						{ }
					}

					xml = nd.OuterXml;
				}
			}
			catch ( Exception )
			{}
		}

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components = null;
		private Panel panelTop;
		private TextBox textFilter;
		private Label label1;
		private System.Windows.Forms.Timer filterTimer;
		private ListView listTopics;
		private ImageList imageList1;
		private MenuStrip menuStrip1;
		private ToolStripMenuItem fileToolStripMenuItem;
		private ToolStripMenuItem importTopicConfigurationToolStripMenuItem;
		private ToolStripMenuItem exportTopicConfigurationToolStripMenuItem;
		private ToolStripMenuItem exportSelectedTopicConfigurationToolStripMenuItem;
		private ToolStripSeparator fileSep1;
		private ToolStripMenuItem fileResetToDefaultToolStripMenuItem;
		private ToolStripSeparator fileSep2;
		private ToolStripMenuItem exitToolStripMenuItem;
		private ToolStripMenuItem viewToolStripMenuItem;
		private ToolStripMenuItem refreshConfigurationToolStripMenuItem;
		private ToolStripMenuItem toolsToolStripMenuItem;
		private ToolStripMenuItem toolsSetTraceLevelStripMenuItem;
		private ToolStripMenuItem toolsObfuscationEnableStripMenuItem;
		private ToolStripMenuItem toolsObfuscationKeyStripMenuItem;
		private ToolStripMenuItem toolsSetDefaultLevelStripMenuItem;
		private ToolStripMenuItem toolsSetTraceRootToolStripMenuItem;
		private ToolStripMenuItem helpToolStripMenuItem;
		private ToolStripMenuItem helpAboutToolStripMenuItem;

		protected override void Dispose( bool disposing )
		{
			if ( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( MainForm ) );
			this.panelTop = new Panel();
			this.textFilter = new TextBox();
			this.label1 = new Label();
			this.filterTimer = new System.Windows.Forms.Timer( this.components );
			this.listTopics = new ListView();
			this.imageList1 = new ImageList( this.components );
			this.menuStrip1 = new MenuStrip();
			this.fileToolStripMenuItem = new ToolStripMenuItem();
			this.importTopicConfigurationToolStripMenuItem = new ToolStripMenuItem();
			this.exportTopicConfigurationToolStripMenuItem = new ToolStripMenuItem();
			this.exportSelectedTopicConfigurationToolStripMenuItem = new ToolStripMenuItem();
			this.fileSep1 = new ToolStripSeparator();
			this.fileResetToDefaultToolStripMenuItem = new ToolStripMenuItem();
			this.fileSep2 = new ToolStripSeparator();
			this.exitToolStripMenuItem = new ToolStripMenuItem();
			this.viewToolStripMenuItem = new ToolStripMenuItem();
			this.refreshConfigurationToolStripMenuItem = new ToolStripMenuItem();
			this.toolsToolStripMenuItem = new ToolStripMenuItem();
			this.toolsSetTraceLevelStripMenuItem = new ToolStripMenuItem();
			this.toolsObfuscationEnableStripMenuItem = new ToolStripMenuItem();
			this.toolsObfuscationKeyStripMenuItem = new ToolStripMenuItem();
			this.toolsSetDefaultLevelStripMenuItem = new ToolStripMenuItem();
			this.toolsSetTraceRootToolStripMenuItem = new ToolStripMenuItem();
			this.helpToolStripMenuItem = new ToolStripMenuItem();
			this.helpAboutToolStripMenuItem = new ToolStripMenuItem();
			this.panelTop.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelTop
			// 
			this.panelTop.BorderStyle = BorderStyle.FixedSingle;
			this.panelTop.Controls.Add( this.textFilter );
			this.panelTop.Controls.Add( this.label1 );
			this.panelTop.Dock = DockStyle.Top;
			this.panelTop.Location = new Point( 0, 24 );
			this.panelTop.Name = "panelTop";
			this.panelTop.Size = new Size( 406, 29 );
			this.panelTop.TabIndex = 0;
			// 
			// textFilter
			// 
			this.textFilter.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textFilter.Location = new Point( 41, 3 );
			this.textFilter.Name = "textFilter";
			this.textFilter.Size = new Size( 356, 20 );
			this.textFilter.TabIndex = 2;
			this.textFilter.TextChanged += new EventHandler( this.textFilter_TextChanged );
			this.textFilter.KeyDown += new KeyEventHandler( this.textFilter_KeyDown );
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new Point( 3, 8 );
			this.label1.Name = "label1";
			this.label1.Size = new Size( 32, 13 );
			this.label1.TabIndex = 1;
			this.label1.Text = "Filter:";
			// 
			// filterTimer
			// 
			this.filterTimer.Interval = 250;
			this.filterTimer.Tick += new EventHandler( this.filterTimer_Tick );
			// 
			// listTopics
			// 
			this.listTopics.Dock = DockStyle.Fill;
			this.listTopics.FullRowSelect = true;
			this.listTopics.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.listTopics.HideSelection = false;
			this.listTopics.Location = new Point( 0, 53 );
			this.listTopics.Name = "listTopics";
			this.listTopics.Size = new Size( 406, 372 );
			this.listTopics.SmallImageList = this.imageList1;
			this.listTopics.TabIndex = 3;
			this.listTopics.UseCompatibleStateImageBehavior = false;
			this.listTopics.View = View.Details;
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = (ImageListStreamer)resources.GetObject( "imageList1.ImageStream" );
			this.imageList1.TransparentColor = Color.Transparent;
			this.imageList1.Images.SetKeyName( 0, "tree_expand.bmp" );
			this.imageList1.Images.SetKeyName( 1, "tree_collapse.bmp" );
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange( new ToolStripItem[] {
				this.fileToolStripMenuItem,
				this.viewToolStripMenuItem,
				this.toolsToolStripMenuItem,
				this.helpToolStripMenuItem } );
			this.menuStrip1.Location = new Point( 0, 0 );
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new Size( 406, 24 );
			this.menuStrip1.TabIndex = 3;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange( new ToolStripItem[] {
				this.importTopicConfigurationToolStripMenuItem,
				this.exportTopicConfigurationToolStripMenuItem,
				this.exportSelectedTopicConfigurationToolStripMenuItem,
				this.fileSep1,
				this.fileResetToDefaultToolStripMenuItem,
				this.fileSep2,
				this.exitToolStripMenuItem } );
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new Size( 35, 20 );
			this.fileToolStripMenuItem.Text = "&File";
			// 
			// importTopicConfigurationToolStripMenuItem
			// 
			this.importTopicConfigurationToolStripMenuItem.Name = "importTopicConfigurationToolStripMenuItem";
			this.importTopicConfigurationToolStripMenuItem.Size = new Size( 269, 22 );
			this.importTopicConfigurationToolStripMenuItem.Text = "&Import Topic Configuration...";
			// 
			// exportTopicConfigurationToolStripMenuItem
			// 
			this.exportTopicConfigurationToolStripMenuItem.Name = "exportTopicConfigurationToolStripMenuItem";
			this.exportTopicConfigurationToolStripMenuItem.Size = new Size( 269, 22 );
			this.exportTopicConfigurationToolStripMenuItem.Text = "&Export All Topic Configurations...";
			// 
			// exportSelectedTopicConfigurationToolStripMenuItem
			// 
			this.exportSelectedTopicConfigurationToolStripMenuItem.Name = "exportSelectedTopicConfigurationToolStripMenuItem";
			this.exportSelectedTopicConfigurationToolStripMenuItem.Size = new Size( 269, 22 );
			this.exportSelectedTopicConfigurationToolStripMenuItem.Text = "Export &Selected Topic Configuration...";
			// 
			// fileSep1
			// 
			this.fileSep1.Name = "fileSep1";
			this.fileSep1.Size = new Size( 6, 25 );
			// 
			// fileResetToDefaultToolStripMenuItem
			// 
			this.fileResetToDefaultToolStripMenuItem.Name = "fileResetToDefaultToolStripMenuItem";
			this.fileResetToDefaultToolStripMenuItem.Size = new Size( 269, 22 );
			this.fileResetToDefaultToolStripMenuItem.Text = "&Reset All to Default Level";
			// 
			// fileSep2
			// 
			this.fileSep2.Name = "fileSep2";
			this.fileSep2.Size = new Size( 6, 25 );
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.Size = new Size( 269, 22 );
			this.exitToolStripMenuItem.Text = "E&xit";
			this.exitToolStripMenuItem.ShortcutKeyDisplayString = "Alt+F4";
			this.exitToolStripMenuItem.ShortcutKeys = Keys.F4 | Keys.Alt;
			this.exitToolStripMenuItem.ShowShortcutKeys = true;
			// 
			// viewToolStripMenuItem
			// 
			this.viewToolStripMenuItem.DropDownItems.AddRange( new ToolStripItem[] {
				this.refreshConfigurationToolStripMenuItem } );
			this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
			this.viewToolStripMenuItem.Size = new Size( 41, 20 );
			this.viewToolStripMenuItem.Text = "&View";
			// 
			// refreshConfigurationToolStripMenuItem
			// 
			this.refreshConfigurationToolStripMenuItem.Name = "refreshConfigurationToolStripMenuItem";
			this.refreshConfigurationToolStripMenuItem.Size = new Size( 191, 22 );
			this.refreshConfigurationToolStripMenuItem.Text = "&Refresh Configuration";
			this.refreshConfigurationToolStripMenuItem.ShortcutKeyDisplayString = "F5";
			this.refreshConfigurationToolStripMenuItem.ShortcutKeys = Keys.F5;
			this.refreshConfigurationToolStripMenuItem.ShowShortcutKeys = true;
			// 
			// toolsToolStripMenuItem
			// 
			this.toolsToolStripMenuItem.DropDownItems.AddRange( new ToolStripItem[] {
				this.toolsSetTraceLevelStripMenuItem,
				this.toolsSetDefaultLevelStripMenuItem,
				this.toolsSetTraceRootToolStripMenuItem,
				this.toolsObfuscationEnableStripMenuItem,
				this.toolsObfuscationKeyStripMenuItem } );
			this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
			this.toolsToolStripMenuItem.Size = new Size( 41, 20 );
			this.toolsToolStripMenuItem.Text = "&Tools";
			// 
			// toolsSetTraceLevelStripMenuItem
			// 
			this.toolsSetTraceLevelStripMenuItem.Name = "toolsSetTraceLevelStripMenuItem";
			this.toolsSetTraceLevelStripMenuItem.Size = new Size( 191, 22 );
			this.toolsSetTraceLevelStripMenuItem.Text = "Set &Trace Level...";
			this.toolsSetTraceLevelStripMenuItem.ShortcutKeyDisplayString = "Ctrl+T";
			this.toolsSetTraceLevelStripMenuItem.ShortcutKeys = Keys.T | Keys.Control;
			this.toolsSetTraceLevelStripMenuItem.ShowShortcutKeys = true;
			// 
			// toolsSetDefaultLevelStripMenuItem
			// 
			this.toolsSetDefaultLevelStripMenuItem.Name = "toolsSetDefaultLevelStripMenuItem";
			this.toolsSetDefaultLevelStripMenuItem.Size = new Size( 191, 22 );
			this.toolsSetDefaultLevelStripMenuItem.Text = "Reset to &Default Level";
			// 
			// toolsSetTraceRootToolStripMenuItem
			// 
			this.toolsSetTraceRootToolStripMenuItem.Name = "toolsSetTraceRootToolStripMenuItem";
			this.toolsSetTraceRootToolStripMenuItem.Size = new Size( 191, 22 );
			this.toolsSetTraceRootToolStripMenuItem.Text = "Set Trace &Root Path...";
			// 
			// toolsObfuscationEnableStripMenuItem
			// 
			this.toolsObfuscationEnableStripMenuItem.Name = "toolsObfuscationEnableStripMenuItem";
			this.toolsObfuscationEnableStripMenuItem.Size = new Size( 191, 22 );
			this.toolsObfuscationEnableStripMenuItem.Text = "Personal Data &Obfuscation...";
			// 
			// toolsObfuscationKeyStripMenuItem
			// 
			this.toolsObfuscationKeyStripMenuItem.Name = "toolsObfuscationKeyStripMenuItem";
			this.toolsObfuscationKeyStripMenuItem.Size = new Size( 191, 22 );
			this.toolsObfuscationKeyStripMenuItem.Text = "New Obfuscation &Key...";
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange( new ToolStripItem[] {
				this.helpAboutToolStripMenuItem } );
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new Size( 41, 20 );
			this.helpToolStripMenuItem.Text = "&Help";
			// 
			// helpAboutToolStripMenuItem
			// 
			this.helpAboutToolStripMenuItem.Name = "helpAboutToolStripMenuItem";
			this.helpAboutToolStripMenuItem.Size = new Size( 191, 22 );
			this.helpAboutToolStripMenuItem.Text = "&About...";
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new SizeF( 6F, 13F );
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size( 406, 425 );
			this.Controls.Add( this.listTopics );
			this.Controls.Add( this.panelTop );
			this.Controls.Add( this.menuStrip1 );
			this.Icon = (Icon)resources.GetObject( "$this.Icon" );
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "MainForm";
			this.Text = "PELMEDEX Tracing Configuration";
			this.panelTop.ResumeLayout( false );
			this.panelTop.PerformLayout();
			this.menuStrip1.ResumeLayout( false );
			this.menuStrip1.PerformLayout();
			this.ResumeLayout( false );
			this.PerformLayout();
		}

		#endregion
	}

	// Sort subsystems BEFORE adding their topics
	// This sort compare assumes that another SubsystemItem will be passed in.
	public class SubsytemSortComparer : IComparer
	{
		public int Compare( object x, object y )
		{
			SubsystemItem itemX = x as SubsystemItem;
			SubsystemItem itemY = y as SubsystemItem;

			// A pair that includes a non-subsystem item compares as equal. Sorting is meant to
			// happen while only subsystem rows are in the list.
			if ( itemX == null || itemY == null )
				return 0;

			return string.Compare( itemX.name, itemY.name, StringComparison.CurrentCultureIgnoreCase );
		}
	}
}
