/*
 * Builds the log window's search, trace-level and stored-filter menus, works out the local and the
 * log's time-zone offsets and the log UUIDs, saves and loads filter banks as XML, and opens a log
 * on a worker thread while keeping the UI responsive. The menu setup methods give each menu's
 * items one shared click handler and put the data a click needs in the item's Tag or in the item
 * itself. The time-zone methods write m_MyTimeZoneOffset and m_LogTimeZoneOffset, and
 * DiscoverLogsTimeZone falls back to the first of these, so DiscoverMyTimeZone has to run before
 * it. read_saved_filters and write_saved_filters go through import_saved_filters and
 * NamedLogFilters XML, so labels and the AND/OR choice survive a save and reload. Opening a log
 * ends by seeking m_rawLogFile to its last and then its first message.
 */
namespace PELMEDEX.LogViewer
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Text;
	using System.Windows.Forms;
    using System.Drawing;
    using System.Threading;

	public partial class LogWindow : System.Windows.Forms.Form
	{
		/// <summary>
		/// Fills three menus for each of nine user message subtypes, in the order listed: one
		/// forward and one backward search item in the two search-on-type submenus, and one plain
		/// item in searchMsgTypeToolStripDropDown. The search items are
		/// SearchMsgTypeToolStripMenuItem objects that carry their subtype and scan direction. The
		/// plain item's Tag is the subtype's enum name as a string, so its click handler receives a
		/// string, not the enum value. All items of one kind share one click handler.
		/// </summary>
		private void SetupSearchOnMsgTypeMenus()
		{
			// An exception from any Add or image lookup stops the remaining items from being
			// added. Items already added stay in the menus, and nothing is reported.
			try
			{
				searchForwardOnMsgTypeFilterToolStripMenuItem.DropDownItems.Add(new SearchMsgTypeToolStripMenuItem("Start Tracing", listView1.imagesMessageTypes.Images[IMAGE_USER_STARTTRACING], new System.EventHandler(this.searchOnMsgTypeToolStripMenuItem_Click), EUserMsgSubtype.eUserMsgSubtype_MsgStartTrace, FilteredReader.EScanDirection.ScanForward));
				searchBackwardOnMsgTypeFilterToolStripMenuItem.DropDownItems.Add(new SearchMsgTypeToolStripMenuItem("Start Tracing", listView1.imagesMessageTypes.Images[IMAGE_USER_STARTTRACING], new System.EventHandler(this.searchOnMsgTypeToolStripMenuItem_Click), EUserMsgSubtype.eUserMsgSubtype_MsgStartTrace, FilteredReader.EScanDirection.ScanBackward));
                // Add returns the new item's index, which is used to reach the item again and set
                // its Tag.
                int addedItemIndex = this.searchMsgTypeToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("Start Tracing", listView1.imagesMessageTypes.Images[IMAGE_USER_STARTTRACING], new System.EventHandler(this.searchOnMsgTypeSetTypeToolStripMenuItem_Click)));
                this.searchMsgTypeToolStripDropDown.Items[addedItemIndex].Tag = EUserMsgSubtype.eUserMsgSubtype_MsgStartTrace.ToString();

				searchForwardOnMsgTypeFilterToolStripMenuItem.DropDownItems.Add(new SearchMsgTypeToolStripMenuItem("Stop Tracing", listView1.imagesMessageTypes.Images[IMAGE_USER_STOPTRACING], new System.EventHandler(this.searchOnMsgTypeToolStripMenuItem_Click), EUserMsgSubtype.eUserMsgSubtype_MsgStopTrace, FilteredReader.EScanDirection.ScanForward));
				searchBackwardOnMsgTypeFilterToolStripMenuItem.DropDownItems.Add(new SearchMsgTypeToolStripMenuItem("Stop Tracing", listView1.imagesMessageTypes.Images[IMAGE_USER_STOPTRACING], new System.EventHandler(this.searchOnMsgTypeToolStripMenuItem_Click), EUserMsgSubtype.eUserMsgSubtype_MsgStopTrace, FilteredReader.EScanDirection.ScanBackward));
                addedItemIndex = this.searchMsgTypeToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("Stop Tracing", listView1.imagesMessageTypes.Images[IMAGE_USER_STOPTRACING], new System.EventHandler(this.searchOnMsgTypeSetTypeToolStripMenuItem_Click)));
                this.searchMsgTypeToolStripDropDown.Items[addedItemIndex].Tag = EUserMsgSubtype.eUserMsgSubtype_MsgStopTrace.ToString();

				searchForwardOnMsgTypeFilterToolStripMenuItem.DropDownItems.Add(new SearchMsgTypeToolStripMenuItem("Note", listView1.imagesMessageTypes.Images[IMAGE_USER_NOTE], new System.EventHandler(this.searchOnMsgTypeToolStripMenuItem_Click), EUserMsgSubtype.eUserMsgSubtype_Note, FilteredReader.EScanDirection.ScanForward));
				searchBackwardOnMsgTypeFilterToolStripMenuItem.DropDownItems.Add(new SearchMsgTypeToolStripMenuItem("Note", listView1.imagesMessageTypes.Images[IMAGE_USER_NOTE], new System.EventHandler(this.searchOnMsgTypeToolStripMenuItem_Click), EUserMsgSubtype.eUserMsgSubtype_Note, FilteredReader.EScanDirection.ScanBackward));
                addedItemIndex = this.searchMsgTypeToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("Note", listView1.imagesMessageTypes.Images[IMAGE_USER_NOTE], new System.EventHandler(this.searchOnMsgTypeSetTypeToolStripMenuItem_Click)));
                this.searchMsgTypeToolStripDropDown.Items[addedItemIndex].Tag = EUserMsgSubtype.eUserMsgSubtype_Note.ToString();

				searchForwardOnMsgTypeFilterToolStripMenuItem.DropDownItems.Add(new SearchMsgTypeToolStripMenuItem("Warning", listView1.imagesMessageTypes.Images[IMAGE_USER_WARNING], new System.EventHandler(this.searchOnMsgTypeToolStripMenuItem_Click), EUserMsgSubtype.eUserMsgSubtype_Warning, FilteredReader.EScanDirection.ScanForward));
				searchBackwardOnMsgTypeFilterToolStripMenuItem.DropDownItems.Add(new SearchMsgTypeToolStripMenuItem("Warning", listView1.imagesMessageTypes.Images[IMAGE_USER_WARNING], new System.EventHandler(this.searchOnMsgTypeToolStripMenuItem_Click), EUserMsgSubtype.eUserMsgSubtype_Warning, FilteredReader.EScanDirection.ScanBackward));
                addedItemIndex = this.searchMsgTypeToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("Warning", listView1.imagesMessageTypes.Images[IMAGE_USER_WARNING], new System.EventHandler(this.searchOnMsgTypeSetTypeToolStripMenuItem_Click)));
                this.searchMsgTypeToolStripDropDown.Items[addedItemIndex].Tag = EUserMsgSubtype.eUserMsgSubtype_Warning.ToString();

				// The extra true argument is passed only for Error; the toolbar button below uses
				// the same image, IMAGE_USER_ERROR.
				searchForwardOnMsgTypeFilterToolStripMenuItem.DropDownItems.Add(new SearchMsgTypeToolStripMenuItem("Error", listView1.imagesMessageTypes.Images[IMAGE_USER_ERROR], new System.EventHandler(this.searchOnMsgTypeToolStripMenuItem_Click), EUserMsgSubtype.eUserMsgSubtype_Error, FilteredReader.EScanDirection.ScanForward, true));
				searchBackwardOnMsgTypeFilterToolStripMenuItem.DropDownItems.Add(new SearchMsgTypeToolStripMenuItem("Error", listView1.imagesMessageTypes.Images[IMAGE_USER_ERROR], new System.EventHandler(this.searchOnMsgTypeToolStripMenuItem_Click), EUserMsgSubtype.eUserMsgSubtype_Error, FilteredReader.EScanDirection.ScanBackward, true));
                addedItemIndex = this.searchMsgTypeToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("Error", listView1.imagesMessageTypes.Images[IMAGE_USER_ERROR], new System.EventHandler(this.searchOnMsgTypeSetTypeToolStripMenuItem_Click)));
                this.searchMsgTypeToolStripDropDown.Items[addedItemIndex].Tag = EUserMsgSubtype.eUserMsgSubtype_Error.ToString();

                searchForwardOnMsgTypeFilterToolStripMenuItem.DropDownItems.Add(new SearchMsgTypeToolStripMenuItem("Enter Scope", listView1.imagesMessageTypes.Images[IMAGE_USER_ENTERSCOPE], new System.EventHandler(this.searchOnMsgTypeToolStripMenuItem_Click), EUserMsgSubtype.eUserMsgSubtype_EnterScope, FilteredReader.EScanDirection.ScanForward));
				searchBackwardOnMsgTypeFilterToolStripMenuItem.DropDownItems.Add(new SearchMsgTypeToolStripMenuItem("Enter Scope", listView1.imagesMessageTypes.Images[IMAGE_USER_ENTERSCOPE], new System.EventHandler(this.searchOnMsgTypeToolStripMenuItem_Click), EUserMsgSubtype.eUserMsgSubtype_EnterScope, FilteredReader.EScanDirection.ScanBackward));
                addedItemIndex = this.searchMsgTypeToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("Enter Scope", listView1.imagesMessageTypes.Images[IMAGE_USER_ENTERSCOPE], new System.EventHandler(this.searchOnMsgTypeSetTypeToolStripMenuItem_Click)));
                this.searchMsgTypeToolStripDropDown.Items[addedItemIndex].Tag = EUserMsgSubtype.eUserMsgSubtype_EnterScope.ToString();
                
				searchForwardOnMsgTypeFilterToolStripMenuItem.DropDownItems.Add(new SearchMsgTypeToolStripMenuItem("Exit Scope", listView1.imagesMessageTypes.Images[IMAGE_USER_EXITSCOPE], new System.EventHandler(this.searchOnMsgTypeToolStripMenuItem_Click), EUserMsgSubtype.eUserMsgSubtype_ExitScope, FilteredReader.EScanDirection.ScanForward));
				searchBackwardOnMsgTypeFilterToolStripMenuItem.DropDownItems.Add(new SearchMsgTypeToolStripMenuItem("Exit Scope", listView1.imagesMessageTypes.Images[IMAGE_USER_EXITSCOPE], new System.EventHandler(this.searchOnMsgTypeToolStripMenuItem_Click), EUserMsgSubtype.eUserMsgSubtype_ExitScope, FilteredReader.EScanDirection.ScanBackward));
                addedItemIndex = this.searchMsgTypeToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("Exit Scope", listView1.imagesMessageTypes.Images[IMAGE_USER_EXITSCOPE], new System.EventHandler(this.searchOnMsgTypeSetTypeToolStripMenuItem_Click)));
                this.searchMsgTypeToolStripDropDown.Items[addedItemIndex].Tag = EUserMsgSubtype.eUserMsgSubtype_ExitScope.ToString();
                
				searchForwardOnMsgTypeFilterToolStripMenuItem.DropDownItems.Add(new SearchMsgTypeToolStripMenuItem("Object Construction", listView1.imagesMessageTypes.Images[IMAGE_USER_CTOR], new System.EventHandler(this.searchOnMsgTypeToolStripMenuItem_Click), EUserMsgSubtype.eUserMsgSubtype_Constructor, FilteredReader.EScanDirection.ScanForward));
				searchBackwardOnMsgTypeFilterToolStripMenuItem.DropDownItems.Add(new SearchMsgTypeToolStripMenuItem("Object Construction", listView1.imagesMessageTypes.Images[IMAGE_USER_CTOR], new System.EventHandler(this.searchOnMsgTypeToolStripMenuItem_Click), EUserMsgSubtype.eUserMsgSubtype_Constructor, FilteredReader.EScanDirection.ScanBackward));
                addedItemIndex = this.searchMsgTypeToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("Object Construction", listView1.imagesMessageTypes.Images[IMAGE_USER_CTOR], new System.EventHandler(this.searchOnMsgTypeSetTypeToolStripMenuItem_Click)));
                this.searchMsgTypeToolStripDropDown.Items[addedItemIndex].Tag = EUserMsgSubtype.eUserMsgSubtype_Constructor.ToString();

				searchForwardOnMsgTypeFilterToolStripMenuItem.DropDownItems.Add(new SearchMsgTypeToolStripMenuItem("Object Destruction", listView1.imagesMessageTypes.Images[IMAGE_USER_DTOR], new System.EventHandler(this.searchOnMsgTypeToolStripMenuItem_Click), EUserMsgSubtype.eUserMsgSubtype_Destructor, FilteredReader.EScanDirection.ScanForward));
				searchBackwardOnMsgTypeFilterToolStripMenuItem.DropDownItems.Add(new SearchMsgTypeToolStripMenuItem("Object Destruction", listView1.imagesMessageTypes.Images[IMAGE_USER_DTOR], new System.EventHandler(this.searchOnMsgTypeToolStripMenuItem_Click), EUserMsgSubtype.eUserMsgSubtype_Destructor, FilteredReader.EScanDirection.ScanBackward));
                addedItemIndex = this.searchMsgTypeToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("Object Destruction", listView1.imagesMessageTypes.Images[IMAGE_USER_DTOR], new System.EventHandler(this.searchOnMsgTypeSetTypeToolStripMenuItem_Click)));
                this.searchMsgTypeToolStripDropDown.Items[addedItemIndex].Tag = EUserMsgSubtype.eUserMsgSubtype_Destructor.ToString();
                
                this.searchMsgTypeToolStripButton.Image = listView1.imagesMessageTypes.Images[IMAGE_USER_ERROR]; 

			}   
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Adds seven trace-level choices to one drop-down, all wired to filterSetTraceLevel_Click.
		/// Each Tag is a boxed int, from 100 for All down to 10 for Critical Error, so the handler
		/// must unbox an int. The items appear in that descending order.
		/// </summary>
		private void SetupFilterOnTraceLevelMenus()
		{
			try
			{
				int addedItemIndex = this.filterSetTraceLevelToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("All", null, new System.EventHandler(this.filterSetTraceLevel_Click)));
                this.filterSetTraceLevelToolStripDropDown.Items[addedItemIndex].Tag = 100;
                addedItemIndex = this.filterSetTraceLevelToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("Verbose Notes", null, new System.EventHandler(this.filterSetTraceLevel_Click)));
                this.filterSetTraceLevelToolStripDropDown.Items[addedItemIndex].Tag = 99;
                addedItemIndex = this.filterSetTraceLevelToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("Notes", null, new System.EventHandler(this.filterSetTraceLevel_Click)));
                this.filterSetTraceLevelToolStripDropDown.Items[addedItemIndex].Tag = 80;
                addedItemIndex = this.filterSetTraceLevelToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("Status", null, new System.EventHandler(this.filterSetTraceLevel_Click)));
                this.filterSetTraceLevelToolStripDropDown.Items[addedItemIndex].Tag = 60;
                addedItemIndex = this.filterSetTraceLevelToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("Warning", null, new System.EventHandler(this.filterSetTraceLevel_Click)));
                this.filterSetTraceLevelToolStripDropDown.Items[addedItemIndex].Tag = 40;
                addedItemIndex = this.filterSetTraceLevelToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("Error", null, new System.EventHandler(this.filterSetTraceLevel_Click)));
                this.filterSetTraceLevelToolStripDropDown.Items[addedItemIndex].Tag = 20;
                addedItemIndex = this.filterSetTraceLevelToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("Critical Error", null, new System.EventHandler(this.filterSetTraceLevel_Click)));
                this.filterSetTraceLevelToolStripDropDown.Items[addedItemIndex].Tag = 10;
            }
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Gives each of the three stored-filter bank buttons the same three actions (store, apply,
		/// clear) and the same Opening handler. Because the handlers are shared across banks, the
		/// bank number set afterwards in each item's Tag (1, 2 or 3) is what tells a handler which
		/// bank was clicked.
		/// </summary>
		private void SetupBankAdHocFiltersMenus()
		{
			try
			{
				buttonBankAdHoc1ToolStripDropDown.Opening += new System.ComponentModel.CancelEventHandler(bankAdHoc_Opening);
                // The ampersands mark each item's access key: F, T and C.
                buttonBankAdHoc1ToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("Store the Current &Filter Here", null, new System.EventHandler(this.bankAdHoc_BankIt)));
                buttonBankAdHoc1ToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("Apply &this Stored Filter", null, new System.EventHandler(this.bankAdHoc_SetIt)));
                buttonBankAdHoc1ToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("&Clear this Stored Filter", null, new System.EventHandler(this.bankAdHoc_ClearIt)));

				buttonBankAdHoc2ToolStripDropDown.Opening += new System.ComponentModel.CancelEventHandler(bankAdHoc_Opening);
                buttonBankAdHoc2ToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("Store the Current &Filter Here", null, new System.EventHandler(this.bankAdHoc_BankIt)));
                buttonBankAdHoc2ToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("Apply &this Stored Filter", null, new System.EventHandler(this.bankAdHoc_SetIt)));
                buttonBankAdHoc2ToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("&Clear this Stored Filter", null, new System.EventHandler(this.bankAdHoc_ClearIt)));

				buttonBankAdHoc3ToolStripDropDown.Opening += new System.ComponentModel.CancelEventHandler(bankAdHoc_Opening);
                buttonBankAdHoc3ToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("Store the Current &Filter Here", null, new System.EventHandler(this.bankAdHoc_BankIt)));
                buttonBankAdHoc3ToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("Apply &this Stored Filter", null, new System.EventHandler(this.bankAdHoc_SetIt)));
                buttonBankAdHoc3ToolStripDropDown.Items.Add(new System.Windows.Forms.ToolStripMenuItem("&Clear this Stored Filter", null, new System.EventHandler(this.bankAdHoc_ClearIt)));
                
                // Tags are set by walking each drop-down after all three items are in it. Each
                // foreach casts every item to ToolStripMenuItem, so a separator or other item type
                // added to these drop-downs before this point would throw here. Items added after
                // this method get no bank number.
                foreach (System.Windows.Forms.ToolStripMenuItem bankMenuItem in buttonBankAdHoc1ToolStripDropDown.Items)
				{
					bankMenuItem.Tag = 1;
				}
				foreach (System.Windows.Forms.ToolStripMenuItem bankMenuItem in buttonBankAdHoc2ToolStripDropDown.Items)
				{
					bankMenuItem.Tag = 2;
				}
				foreach (System.Windows.Forms.ToolStripMenuItem bankMenuItem in buttonBankAdHoc3ToolStripDropDown.Items)
				{
					bankMenuItem.Tag = 3;
				}
			}  
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Passes the text to the MDI parent's status bar. When the window has no parent, or the
		/// parent is another form type, the text is dropped.
		/// </summary>
		internal void SetStatusBarLabel(string strText)
		{
			if(MdiParent is MDIMainForm)
			{
				((MDIMainForm) MdiParent).SetStatusBarLabel(strText);
			}
		}

		/// <summary>
		/// Stores the local offset in minutes as UTC minus local time. A machine two hours ahead of
		/// UTC gets -120; one five hours behind gets 300.
		/// </summary>
		private void DiscoverMyTimeZone()
		{
			DateTime dtNow = DateTime.Now;
			try
			{
				// Both times come from the single dtNow reading, so the difference is the zone
				// offset alone, with no clock movement between two Now calls.
				DateTime utc = TimeZone.CurrentTimeZone.ToUniversalTime(dtNow);
				System.TimeSpan ts = utc - dtNow;
				m_MyTimeZoneOffset = (int) ts.TotalMinutes;
			}
			catch(Exception e)
			{
				// On failure the message is shown and m_MyTimeZoneOffset keeps whatever value it
				// had before.
				ShowStandardException(e, "An error occurred while looking up the local time zone.  The local zone will be set to GMT.");
			}
		}

		/// <summary>
		/// Sets m_LogTimeZoneOffset from the TZOFFSET header entries of every nested log. For each
		/// log it gathers TZOFFSET, TZNAME and FILENAME into a three-slot array. One usable offset,
		/// or several identical ones, are taken directly; differing offsets make the user pick one
		/// in time_zone_picker. Any failure falls back to m_MyTimeZoneOffset, including having no
		/// usable entries or an offset that Convert.ToInt32 cannot parse.
		/// </summary>
		private void DiscoverLogsTimeZone()
		{
			try
			{
				uint iLogsInNest = m_rawLogFile.nested_log_count();

				if(iLogsInNest < 1)
				{
					throw new System.Exception("Log has no header, can't discover time zone");
				}

				System.Collections.Generic.List<string[]> zoneInfo = new System.Collections.Generic.List<string[]>();

				for(uint iLogIndex = 0; iLogIndex < iLogsInNest; iLogIndex++)
				{
					// Slots are fixed: 0 is the offset, 1 the zone name and 2 the file name.
					// time_zone_picker receives these arrays through zone_info.
					string[] strZoneSet = new string[3];

					BinLogHeader loghdr = m_rawLogFile.nested_log_header_at_idx(iLogIndex);
					 
					uint iNumHeaderEntries = loghdr.num_header_entries();
					for(uint i = 0; (long) i < iNumHeaderEntries; i ++)
					{
						HeaderEntry entry = loghdr.header_entry_at(i);
						string strEntryName = entry.name();

						switch(strEntryName)
						{
							case "TZOFFSET":
								strZoneSet[0] = entry.value();
								break;
							case "TZNAME":
								strZoneSet[1] = entry.value();
								break;
							case "FILENAME":
								strZoneSet[2] = entry.value();
								break;
						}
					}
					// Logs with a missing or empty offset are left out. A nest of three logs where
					// only one has TZOFFSET therefore counts as the single-zone case.
					if(strZoneSet[0] != null && strZoneSet[0] != string.Empty)
					{
						zoneInfo.Add(strZoneSet);
					}
			
				}
		 
				if(zoneInfo.Count == 1)
				{
					m_LogTimeZoneOffset = Convert.ToInt32((zoneInfo[0])[0]); 
				}
				else if(zoneInfo.Count > 1)
				{
					bool all_logs_have_same_zone = true;
					for(int i = 1; i < zoneInfo.Count; i++)
					{
						// The raw header strings are compared neighbour to neighbour. Since string
						// equality is transitive, one pass shows whether every entry matches.
						if(zoneInfo[i][0] != zoneInfo[i - 1][0])
						{
							all_logs_have_same_zone = false;
							break;
						}
					}

					if(all_logs_have_same_zone)
					{
						m_LogTimeZoneOffset = Convert.ToInt32((zoneInfo[0])[0]); 
					}
					else
					{
						// The first log's offset is in effect while the dialog is open; both
						// dialog outcomes below replace it.
						m_LogTimeZoneOffset = Convert.ToInt32((zoneInfo[0])[0]); 
 
						time_zone_picker dia = new time_zone_picker();
						dia.zone_info = zoneInfo;
						DialogResult res = dia.ShowDialog();
						if(res == DialogResult.OK)
						{
							m_LogTimeZoneOffset = dia.SelectionOffset;
						}
						else
						{
							// Cancelling the dialog selects the viewer machine's own offset, not
							// the first log's.
							m_LogTimeZoneOffset = m_MyTimeZoneOffset; //default it since they did not choose
						} 
													
						// BeginInvoke queues the header resize to run from the message loop after
						// this method returns, not during it.
						this.BeginInvoke(new MethodInvoker(OnResizeHeaderControl));
					}
				}
				else
				{
					// Reached when nested logs exist but none has a non-empty TZOFFSET; the catch
					// below then uses the local offset.
					throw new System.Exception("No time zone entries in log headers");
				}
			}
			catch(Exception e)
			{
				ShowStandardException(e, "An error occurred while looking up the log's time zone.  The current local time zone will be used instead.");
				// if any of those bombed out, we will set it to our time zone 
				m_LogTimeZoneOffset = m_MyTimeZoneOffset;
			}
		}

		/// <summary>
		/// Checks m_LogInternalUuids against m_strFileNamesWithData position by position. A UUID
		/// that is present but empty gives one message naming that file. If the lists differ in
		/// length, the UUID list is trimmed from the end or padded with empty strings to match, and
		/// one general message follows. For example, three files and one UUID leave that UUID plus
		/// two empty strings. Padded entries get no per-file message, because the per-file loop has
		/// already run.
		/// </summary>
		private void ReportOnLogsUuid()
		{
			try
			{
				for(int i = 0; i < m_strFileNamesWithData.Count; i++)
				{
					string log_name = m_strFileNamesWithData[i].filename;
					// The Count check keeps the index in range when there are fewer UUIDs than
					// files.
					if(m_LogInternalUuids.Count > i && m_LogInternalUuids[i] == string.Empty)
					{
						ShowStandardException(string.Format("There was a problem loading a Uuid from log '{0}'.  Bookmarks and other features might not persist properly.", log_name));
					}
				}

				if(m_strFileNamesWithData.Count != m_LogInternalUuids.Count)
				{
					while(m_LogInternalUuids.Count > m_strFileNamesWithData.Count)
					{
						m_LogInternalUuids.RemoveAt(m_LogInternalUuids.Count - 1);
					}
					while(m_LogInternalUuids.Count < m_strFileNamesWithData.Count)
					{
						m_LogInternalUuids.Add(string.Empty);
					}

					// Throwing here leads to the general message in the catch. By then the two
					// lists are already equal in length.
					throw new System.Exception();
				}
			}
			catch(System.Exception e)
			{
				ShowStandardException(e, "There was a problem loading a Uuid from a log.  Bookmarks and other features might not persist properly.");
			}
		}

		/// <summary>
		/// Returns the value of the first UUID entry in the header of nested log 0; later nested
		/// logs are not read. No nested logs, no UUID entry, or any exception all give an empty
		/// string, which is the value ReportOnLogsUuid reports as a failed load. A UUID entry with
		/// an empty value gives the same result.
		/// </summary>
		private static string DiscoverLogsUuid(LogReader log)
		{
			try
			{
				uint iLogsInNest = ((ILogReader) log).nested_log_count();
				if(iLogsInNest < 1)
					throw new System.Exception("Log has no header, can't discover log's uuid");

				string str_log_uuid = string.Empty;
				bool found_a_uuid = false;
				{
					BinLogHeader loghdr = ((ILogReader) log).nested_log_header_at_idx(0);
					uint iNumHeaderEntries = loghdr.num_header_entries();
					for(uint i = 0; (long) i < iNumHeaderEntries; i ++)
					{
						HeaderEntry entry = loghdr.header_entry_at(i);
						if(entry.name() == "UUID")
						{
							found_a_uuid = true;
							str_log_uuid = entry.value();
							break;
						}
					}
				}
				if(!found_a_uuid)
					throw new System.Exception("");

				return str_log_uuid;
			}
			catch(System.Exception)
			{
			}

			return string.Empty;
		}

		/// <summary>
		/// The local machine's offset in minutes, computed by DiscoverMyTimeZone as UTC minus local
		/// time.
		/// </summary>
		public int MyTimeZoneOffset{ get{ return m_MyTimeZoneOffset;}}
		/// <summary>
		/// The offset used for the log: parsed from a TZOFFSET header, chosen in time_zone_picker,
		/// or copied from MyTimeZoneOffset when those fail.
		/// </summary>
		public int LogTimeZoneOffset	{	get{	return m_LogTimeZoneOffset;	}}
		/// <summary>
		/// Loads the default filters file into a filter bank. A missing file gives an empty AND
		/// container with no message. A file that fails to read or parse shows an error and also
		/// gives an empty AND container, so the result is never null.
		/// </summary>
		private ILogFilter read_saved_filters()
		{
			try
			{
				string strFileName = Helpers.get_default_filters_file();
				if(!System.IO.File.Exists(strFileName))
				{
					return new LogFilterOperatorAnd();
				}
				return import_saved_filters(strFileName);
			}
			catch(Exception e)
			{
				ShowStandardException(e, "An error occurred while reading the saved filters file.  Some saved filters may not be available.");
			}
			return new LogFilterOperatorAnd();
		}

		/// <summary>
		/// Saves to the default filters file; the overload below replaces a null name with
		/// Helpers.get_default_filters_file.
		/// </summary>
		internal void write_saved_filters(ILogFilter filterTree)
		{
			write_saved_filters(filterTree, null);
		}

		/// <summary>
		/// Serializes the top-level bank as NamedLogFilters XML and overwrites the target file. The
		/// bank must be a container. Each direct sub-operation is saved under its label, or under
		/// the label of the container inside a NOT, or else as "Unnamed filter". Whether the bank
		/// is an OR is stored as the union property "Yes" or "No", and import_saved_filters reads
		/// it back to rebuild the same operator.
		/// </summary>
		internal void write_saved_filters(ILogFilter filterTree, string fileName)
		{
			System.Collections.Generic.IList<NamedLogFilter > strAllFilters = new System.Collections.Generic.List<NamedLogFilter >();
			System.Text.StringBuilder filter = new System.Text.StringBuilder();

			if(!(filterTree is ILogFilterContainer))
			{
				throw new System.Exception("Filter tree is corrupt");
			}
			ILogFilterContainer bankContainer = filterTree as ILogFilterContainer;
			System.Collections.Generic.List<ILogFilter> lstFilters = new System.Collections.Generic.List<ILogFilter>();
			bankContainer.get_sub_operations(lstFilters);
			foreach(ILogFilter curFilter in lstFilters)
			{
				string strName = "Unnamed filter";
				if(curFilter is ILogFilterContainer)
				{
					strName = (curFilter as ILogFilterContainer).label;
				}
				else if(curFilter is LogFilterOperatorNot)
				{
					ILogFilter subOp = (curFilter as LogFilterOperatorNot).sub_operation;
					if(subOp == null)
					{
						// A NOT with no sub-operation is left out of the file;
						// import_saved_filters skips such entries too.
						continue;
					}
					if(subOp is ILogFilterContainer)
					{
						strName = (subOp as ILogFilterContainer).label;
					}
				}
				strAllFilters.Add(new NamedLogFilter(strName, curFilter));
			}
					
			NamedLogFilters named_filters = new NamedLogFilters();
			named_filters.filters = strAllFilters;
			named_filters.set_property(LogWindow.FILTER_PROP_USE_UNION, bankContainer is LogFilterOperatorOr ? "Yes" : "No");
			// The XML is built before the file is opened, so a serialization error leaves an
			// existing file untouched.
			string strXML = NamedLogFilters.get_xml_from_filters(named_filters);

			System.IO.StreamWriter s = null; 
			try
			{
				if(string.IsNullOrEmpty(fileName))
				{
					fileName = Helpers.get_default_filters_file();
				}
				// StreamWriter(path) creates the file or replaces its contents. The finally block
				// closes it whether or not Write fails, and any exception still reaches the
				// caller.
				s = new System.IO.StreamWriter(fileName);
				s.Write(strXML);                  
			}
			catch(Exception)
			{
				throw;
			}
			finally
			{
				if(s != null)
				{
					s.Close();
				}
			}
		}
        
		/// <summary>
		/// Reads a whole NamedLogFilters XML file and rebuilds a filter bank from it. Every entry
		/// is made to carry its name as a container label. A container gets the label directly, and
		/// a NOT gets it on its inner container. A bare filter, inside a NOT or not, is wrapped in
		/// a labelled AND. File read errors reach the caller after the reader is closed.
		/// </summary>
		internal static ILogFilter import_saved_filters(string filename)
		{
			string strXML = string.Empty;
			System.IO.StreamReader s = null; 
			try
			{
				s = new System.IO.StreamReader(filename);
				strXML =  s.ReadToEnd();
			}
			catch(Exception)
			{
				throw;
			}
			finally
			{
				if(s != null)
				{
					s.Close();
				}
			}

			NamedLogFilters filters = new NamedLogFilters();
			NamedLogFilters.get_filters_from_xml(strXML, filters);

			System.Collections.Generic.IList<NamedLogFilter> strAllFilters = filters.filters;
			System.Collections.Generic.List<ILogFilter> curBank = new System.Collections.Generic.List<ILogFilter>();
			foreach(NamedLogFilter namedLogFilter in strAllFilters)
			{
				string strType = namedLogFilter.name();
				// An empty name becomes a placeholder, so every bank entry has some label.
				if(strType == string.Empty)
				{
					strType = "Unnamed Filter";
				}
				ILogFilter curFilter = namedLogFilter.filter;
				if(curFilter != null)
				{
					if(curFilter is ILogFilterContainer)
					{
						(curFilter as ILogFilterContainer).label = strType;
					}
					else if(curFilter is LogFilterOperatorNot)
					{
						ILogFilter subOp = (curFilter as LogFilterOperatorNot).sub_operation;
						if(subOp == null)
						{
							continue;
						}
						if(subOp is ILogFilterContainer)
						{
							(subOp as ILogFilterContainer).label = strType;
						}
						else
						{
							// The inner filter is wrapped in a labelled AND. A later
							// write_saved_filters then finds the label through the NOT, which it
							// expects to hold a container.
							LogFilterOperatorAnd newAnd = new LogFilterOperatorAnd(subOp);
							newAnd.label = strType;
							(curFilter as LogFilterOperatorNot).sub_operation = newAnd;
						}
					}
					else
					{
                        curFilter = new LogFilterOperatorAnd(curFilter) { label = strType }; 
					}
					// enabled is set to false on every loaded entry, including the wrappers
					// created above.
					curFilter.enabled = false;
					curBank.Add(curFilter);
				}
			}

			// The union flag is compared ignoring case. For example, "yes" gives an OR bank. "No",
			// null or any other value gives AND.
			if(string.Equals(filters.get_property(LogWindow.FILTER_PROP_USE_UNION), "Yes", System.StringComparison.InvariantCultureIgnoreCase))
			{
				return new LogFilterOperatorOr(curBank);
			}
			else
			{
				return new LogFilterOperatorAnd(curBank);
			}
		}
		 
		/// <summary>
		/// Builds a new CursorSourceReader and sets its source to the source of the window's
		/// current cursor. The caller gets a separate reader object, and no log is opened here.
		/// </summary>
		internal ILogReader pseudo_clone_log_reader()
		{
			CursorSourceReader pseudo_clone = new CursorSourceReader();
			pseudo_clone.source = m_interfaceLogCursor.source;
			 
			return pseudo_clone; 
		}

		/// <summary>
		/// Runs OpenLogThread on a worker thread while this thread keeps pumping UI messages. If
		/// the worker is still busy after three seconds, a progress dialog shows the file names
		/// until it ends. An exception left in olp is reported and gives false. Otherwise the
		/// method seeks to the last and then the first message; any seek failure shows a message
		/// box and gives false.
		/// </summary>
		public bool OpenTheLogFileWithFeedback()
		{
			Thread open_log_thread = new Thread(new ParameterizedThreadStart(OpenLogThread));

			OpenLogParams olp = new OpenLogParams();
			olp.mainForm = MdiParent as MDIMainForm;

			open_log_thread.Start(olp);
			// Sleep(0) gives up the rest of this time slice, so the worker can get started before
			// the wait loop.
			Thread.Sleep(0);

			// An open that finishes within these three seconds never shows the progress dialog.
			DateTime patience = DateTime.Now.AddSeconds(3);
			while(open_log_thread.IsAlive && DateTime.Now < patience)
			{
				// DoEvents keeps the window painting and responding while the UI thread waits for
				// the worker.
				System.Windows.Forms.Application.DoEvents();
			}

			string strFilesForDisplay = Helpers.log_file_name_string(m_strFileNamesWithData);

			if(open_log_thread.IsAlive)
			{
				// Update repaints the window before the progress dialog appears.
				this.Update();

				using(progress_dialog prog = new progress_dialog())
				{
					string trailer = string.Empty;
					using(Graphics g = Graphics.FromHwnd(prog.Handle))
					{
						// The space left for the names is the label width, minus the width of the
						// message text around them, minus IMAGE_CTRL_ADDTOPIC as extra margin.
						int availableWidth = prog.labelMessage.Width - (int) g.MeasureString("Opening log '' and reading index file...", prog.Font).Width - IMAGE_CTRL_ADDTOPIC;

						// Leading characters are dropped one at a time until the names fit, and
						// the message then starts with "...". A long path list keeps its
						// right-hand end.
						while(strFilesForDisplay.Length > 0 && (g.MeasureString(strFilesForDisplay, prog.Font).Width) > availableWidth)
						{
							strFilesForDisplay = strFilesForDisplay.Substring(1);
							trailer = "...";
						} 
					}
					prog.labelMessage.Text = string.Format("Opening log '{0}' and reading index file...", trailer + strFilesForDisplay);
					prog.Show();
					while(open_log_thread.IsAlive)
					{
						System.Windows.Forms.Application.DoEvents();
					}
					prog.Close();
				}
			}

			// If the progress dialog was shown, strFilesForDisplay here is the shortened form,
			// without the "..." prefix.
			if(olp.exception != null)
			{
				ShowStandardException(olp.exception, string.Format("An error occurred while opening file '{0}'.", strFilesForDisplay));
				return false;
			}

			bool did_load = true;                   
			try
			{
				LogMessage dummyMsg = new LogMessage();
				ReaderControl results = new ReaderControl();
				// Seeking to the last and then the first message checks that seeks work on the
				// opened log. The last call is seek_first; dummyMsg and results receive output
				// that is not read afterwards.
				m_rawLogFile.seek_last(dummyMsg, results);
				m_rawLogFile.seek_first(dummyMsg, results);
			}
			catch(System.ApplicationException ae)
			{
				// The error text is searched for this marker to tell an index file failure apart
				// from other seek errors.
				if(ae.Message.IndexOf("error.i3trace.idx.failure") > -1)
				{
					MessageBox.Show(null, string.Format("Log '{0}' was opened but the index file could not be created or opened.", Helpers.log_file_name_string(m_strFileNamesWithData)), "Log open failure", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					MessageBox.Show(null, string.Format("Log '{0}' was opened but seek operations fail.  The native error text is:\n{1}", Helpers.log_file_name_string(m_strFileNamesWithData), ae.Message), "Log open failure", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				did_load = false;
			}
			catch(System.Exception e)
			{
				MessageBox.Show(null, string.Format("Log '{0}' was opened but seek operations fail.  The native error text is:\n{1}", Helpers.log_file_name_string(m_strFileNamesWithData), e.Message), "Log open failure", MessageBoxButtons.OK, MessageBoxIcon.Error);
				did_load = false;
			}
			return did_load;


		}
	}
}
