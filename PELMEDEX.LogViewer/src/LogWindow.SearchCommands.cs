using System;
using System.Collections.Generic;
using System.Media;
using System.Windows.Forms;


namespace PELMEDEX.LogViewer
{
	public partial class LogWindow : System.Windows.Forms.Form
	{
		private void toolsAnaylzeDanglingObjects_Click(System.Object sender, EventArgs e)
		{
			try
			{
				// filterXml is read but not passed to the dangling-object window.
				String filterXml = m_filterStringStack1.CurrentCombinedXml;

				// Each analysis window gets its own reader from pseudo_clone_log_reader, and it is
				// added to m_LinkedDanglingObjectWindows before it is shown.
				DanglingObjectWindow danglingWin = new DanglingObjectWindow();
				danglingWin.set_log_title(Helpers.log_file_name_string(m_strFileNamesWithData));
				danglingWin.set_log_reader(this.pseudo_clone_log_reader());
				danglingWin.set_log_time_range_utc(m_tmWholeLogStart, m_tmWholeLogEnd);
				danglingWin.OwnerLogWindow = this;
				m_LinkedDanglingObjectWindows.Add(danglingWin);
				danglingWin.MdiParent = this.MdiParent;
				danglingWin.Show();
			}
			catch (System.Exception x)
			{
				this.ShowStandardException(x, "Cannot analyze dangling objects");
			}

		}

		/// <summary>
		/// Profiling is refused while any filter is in effect; only a filter that parses to
		/// LogFilterNoop is accepted.
		/// </summary>
		private void toolsProfile_Click(System.Object sender, EventArgs e)
		{
			try
			{
				// Gotta be consistent.
				ILogFilter filter = ILogFilter.create_from_xml(m_filterStringStack1.CurrentCombinedXml);
				// A null filter is turned into an exception so that the catch below shows the
				// standard error.
				if (filter == null)
				{
					throw new Exception("An internal error occurred while adjusting your filters");
				}
				if (!(filter is LogFilterNoop))
				{
					MessageBox.Show(
						null,
						string.Format("Log '{0}' currently has filters applied.  Please clear all filters before profiling.", Helpers.log_file_name_string(m_strFileNamesWithData)),
						"Cannot Profile",
						MessageBoxButtons.OK,
						MessageBoxIcon.Error
					);
					return;
				}

				// The profile window is set up the same way as the dangling-object window and is
				// kept in m_LinkedProfileWindows.
				ProfileWindow profilerForm = new ProfileWindow();
				profilerForm.set_log_title(Helpers.log_file_name_string(m_strFileNamesWithData));
				profilerForm.set_log_reader(this.pseudo_clone_log_reader());
				profilerForm.set_log_time_range_utc(m_tmWholeLogStart, m_tmWholeLogEnd);
				profilerForm.OwnerLogWindow = this;
				m_LinkedProfileWindows.Add(profilerForm);
				profilerForm.MdiParent = this.MdiParent;
				profilerForm.Show();
			}
			catch (System.Exception x)
			{
				this.ShowStandardException(x, "Cannot perform profile");
			}
		}

		private void viewMatchingHeader_Click(System.Object sender, EventArgs e)
		{
			try
			{
				if (m_focusedMessage == null)
				{
					SystemSounds.Beep.Play();
					return;
				}

				// The cast assumes this window is a child of MDIMainForm; any other parent throws,
				// and the catch below shows it.
				HeaderViewDialog headerViewDlg = new HeaderViewDialog((this.MdiParent as MDIMainForm).m_config.mainConfig);
				// The header shown is the one for the log source of the focused entry.
				headerViewDlg.set_header(m_rawLogFile, m_focusedMessage.log_source_id());
				headerViewDlg.set_header_zero_times(m_tmWholeLogStart.m_time, m_tmWholeLogEnd.m_time);
				headerViewDlg.ShowDialog(this);
			}
			catch (System.Exception x)
			{
				this.ShowStandardException(x, "An error occurred while searching for the item");
			}
		}

		/// <summary>
		/// Beeps when nothing is focused or the focused entry is not encrypted. An entry that is
		/// already decrypted returns without a beep, since there is nothing to do.
		/// </summary>
		private void enterDecryptionPassphraseForFocusedMessage_Click(System.Object sender, EventArgs e)
		{
			try
			{
				if (m_focusedMessage == null
					|| !(m_focusedMessage.is_encrypted()))
				{
					SystemSounds.Beep.Play();
					return;
				}
				if (m_focusedMessage.is_decrypted())
				{
					return;
				}

				// The passphrase goes through the main form so that every window is told about it,
				// this one included, through OnNewEncryptionPassphraseEntered.
				MDIMainForm mainForm = this.MdiParent as MDIMainForm;
				CryptoKeyInfo keyInfo = mainForm.keyManager.prompt_for_message_key(this, m_focusedMessage);
				// A null keyInfo means the prompt gave no key, so nothing is applied or repainted.
				if (keyInfo != null)
				{
					bool appearsNotToWork = false;
					// The result in appearsNotToWork is not read here.
					mainForm.OnNewEncryptionPassphraseEntered(keyInfo, ref appearsNotToWork);
					// update message detail on down below
					mainForm.updateMessageDetail(this, m_focusedMessage);
					// in case message passphrase's colored based on it
					this.listView1.Invalidate();
				}
			}
			catch (Exception x)
			{
				this.ShowStandardException(x, "An error occurred while configuring decryption info");
			}
		}

		/// <summary>
		/// Narrows a time-range reader to the span the filter tree allows, clamped to the global
		/// time clamp values. Returns true and sets both timestamps only when that span is strictly
		/// inside the whole log on at least one side; returns false and leaves the reader untouched
		/// when the filter covers the whole log.
		/// </summary>
		private bool recalc_time_range_reader(TimeRangeReader timeRangeReader, ILogFilter ilfRoot)
		{
			// Copies are taken so that ComputeTimeRangeOfFilter, which writes through ref, cannot
			// change the whole-log start and end fields.
			MessageTimestamp tmTimeRangeStart = new MessageTimestamp(m_tmWholeLogStart);
			MessageTimestamp tmTimeRangeEnd = new MessageTimestamp(m_tmWholeLogEnd);
			Helpers.ComputeTimeRangeOfFilter(ilfRoot, m_tmGlobalTimeClampLo, m_tmGlobalTimeClampHi, ref tmTimeRangeStart, ref tmTimeRangeEnd);
			if (tmTimeRangeStart.is_greater_than(m_tmWholeLogStart)
				|| tmTimeRangeEnd.is_less_than(m_tmWholeLogEnd))
			{
				// When only the start was narrowed, the end is pushed to REALLY_HIGH_TIME_VALUE
				// instead of the whole-log end, so the reader is not cut off at the end timestamp
				// it saw when the range was computed.
				if(tmTimeRangeEnd.is_equal_to(m_tmWholeLogEnd))
				{
					(tmTimeRangeEnd.m_time).m_TimeValue = REALLY_HIGH_TIME_VALUE;
				}
				timeRangeReader.begin_timestamp = tmTimeRangeStart;
				timeRangeReader.end_timestamp = tmTimeRangeEnd;
				return true;
			}
			return false;
		}

		/// <summary>
		/// A null or empty string, or XML that fails to parse, counts as having no bookmark filter;
		/// a parse exception is swallowed on purpose so callers get a plain false.
		/// </summary>
		private bool filter_contains_bookmark_matcher(String filterXml)
		{
			if (String.IsNullOrEmpty(filterXml))
			{
				return false;
			}
			try
			{
				ILogFilter resultFilter = ILogFilter.create_from_xml(filterXml);
				return this.filter_contains_bookmark_matcher(resultFilter);
			}
			catch (System.Exception)
			{
			}
			return false;
		}
		/// <summary>
		/// Walks the filter tree depth-first and reports whether any enabled bookmark filter can be
		/// reached through enabled NOT, AND or OR nodes. A disabled operator hides its whole
		/// subtree, so a bookmark filter under it does not count. Any other filter type ends that
		/// branch with false.
		/// </summary>
		private bool filter_contains_bookmark_matcher(ILogFilter ilf)
		{
			// Base case.
			if (ilf == null)
			{
				return false;
			}

			// Simple case
			if (ilf is LogFilterOnBookmarks && ilf.is_enabled())
			{
				return true;
			}

			// NOT operator
			if (ilf is LogFilterOperatorNot
				&& ilf.is_enabled())
			{
				if (this.filter_contains_bookmark_matcher((ilf as LogFilterOperatorNot).sub_operation))
				{
					return true;
				}
			}

			// AND operator
			if (ilf is LogFilterOperatorAnd
				&& ilf.is_enabled())
			{
				List<ILogFilter> subOps = new List<ILogFilter>();
				(ilf as LogFilterOperatorAnd).get_sub_operations(subOps);
				foreach (var subOp in subOps)
				{
					if (this.filter_contains_bookmark_matcher(subOp))
					{
						return true;
					}
				}
			}

			// OR operator
			if (ilf is LogFilterOperatorOr
				&& ilf.is_enabled())
			{
				List<ILogFilter> subOps = new List<ILogFilter>();
				(ilf as LogFilterOperatorOr).get_sub_operations(subOps);
				foreach (var subOp in subOps)
				{
					if (this.filter_contains_bookmark_matcher(subOp))
					{
						return true;
					}
				}
			}

			return false;
		}


		/// <summary>
		/// Applies a newly entered key to the loaded entries of this window. The schema number is
		/// bumped and cached keys are dropped even when keyInfo is null, so cached item data is
		/// refreshed in every case. A record of the key that does not decrypt, and any exception,
		/// are reported only through appearsNotToWork; the caller gets no exception.
		/// </summary>
		public void OnNewEncryptionPassphraseEntered(
			CryptoKeyInfo keyInfo,
			ref bool appearsNotToWork)
		{
			try
			{
				// bump the item data schema number so cached item data is refreshed
				this.m_itemDataSchemaNum++;

				// clear cached keys
				this.m_cachedCryptoKeys = null;

				// step 1: see if the key exists.
				if (keyInfo == null)
				{
					// nuthin.
					return;
				}

				// step 2: Apply the key to all the items you have encrypted.
				// NOTE: it is important to enumerate on the items we have loaded, except for the
				// is-decrypted bool flag, ignoring other coloring settings (if color is out of sync,
				// we cant do anything about it anyway).  This is because the exterior forms we sent
				// the "new decryption key" event to (in mainform) will only enumerate over the
				// items we have loaded.  we need to maintain sync with them.
				// enum all messages
				bool bFlag = false;
				// Only m_LoadedEntries is walked, to stay in step with the other windows that
				// receive the same event and also walk only loaded items.
				foreach (LogMessage eachItem in this.m_LoadedEntries)
				{
					// Entries already decrypted are skipped, so calling this twice with the same
					// key does not decrypt an entry a second time.
					if (eachItem.is_encrypted()
						&& (!eachItem.is_decrypted()))
					{
						CryptoKeyId itemKeyId = eachItem.crypto_key_id();
						if (keyInfo.key_id_equals(itemKeyId))
						{
							appearsNotToWork |= !eachItem.decrypt();
							if (this.IsItemVisible(eachItem))
							{
								bFlag = true;
							}
						}
					}
				}

				// only invalidate if the item is visible
				if (bFlag)
				{
					// The list view is repainted once at the end, and only when at least one
					// decrypted entry is visible.
					this.listView1.Invalidate();
				}
			}
			catch (System.Exception)
			{
				appearsNotToWork = true;
			}
		}

		/// <summary>
		/// Adds each key id found in the raw log to knownKeys unless an entry that compares equal
		/// is already there, so repeated calls do not add duplicates. A failure partway stops the
		/// scan silently and keeps the keys added so far.
		/// </summary>
		public void discover_crypto_keys(IList<CryptoKeyInfo> knownKeys)
		{
			try
			{
				uint uKeyCount = m_rawLogFile.crypto_key_id_count();
				// An empty key table gives zero passes, and the list is left unchanged.
				for (uint nThisKey = 0; nThisKey < uKeyCount; nThisKey++)
				{
					CryptoKeyId thisKeyId = m_rawLogFile.crypto_key_id_at_idx(nThisKey);
					String thisKeyCipherSuite = m_rawLogFile.crypto_cipher_suite_of_key_id(thisKeyId);
					CryptoKeyInfo keyInfo = new CryptoKeyInfo(thisKeyId, thisKeyCipherSuite);

					bool bFlag = false;

					// don't add it if it's already in the list
					foreach (CryptoKeyInfo knownKeyOutrarelyUseful in knownKeys)
					{
						if (knownKeyOutrarelyUseful.CompareTo(keyInfo) == 0)
						{
							bFlag = true;
							break;
						}
					}
					if (!bFlag)
					{
						knownKeys.Add(keyInfo);
					}
				}
			}
			catch (System.Exception)
			{
				// Eh?
			}
		}


		/// <summary>
		/// Jumps from a scope-opening entry to its partner and back: method begin and end match on
		/// thread, function and call level; object construct and destruct match on the this
		/// pointer; topic message create and destroy match on subtype alone. Openers search forward
		/// and closers search backward.
		/// </summary>
		private void searchMatchingScopeToolStripMenuItem_Click(System.Object sender, EventArgs e)
		{
			FilteredReader.EScanDirection eScanDir = FilteredReader.EScanDirection.EFRD_BACKWARD;
			ILogFilter ilfSearch = null;

			// 5-23-2011: Yes, contextZONE messages are allowed to be encrypted, so we need to make sure
			// we search them too.  And don't think we need to frob the decrypted flag on this message
			// either, as the message header from a previous decryption should still exist.

			try
			{
				if (m_focusedMessage == null)
				{
					return;
				}
				// Entries that are not user messages fall through the switch, leave ilfSearch null
				// and return silently below, with no beep.
				switch ((m_focusedMessage).msg_type())
				{
					case EMsgType.USER_MESSAGE:
						switch ((m_focusedMessage).user_msg_type())
						{
							case EUserMsgSubtype.METHOD_BEGIN:
								eScanDir = FilteredReader.EScanDirection.EFRD_FORWARD;
								ilfSearch = new LogFilterOperatorAnd(new ILogFilter[] 
                        {
                            new LogFilterOnUserMsgType(EUserMsgSubtype.METHOD_END),
                            new LogFilterOnThreadId(m_focusedMessage.thread_id()),
                            new LogFilterOnFunctionName(m_focusedMessage.function_name()),
                            new LogFilterOnCallLevel(m_focusedMessage.call_level())
                        }
								);
								break;
							case EUserMsgSubtype.METHOD_END:
								eScanDir = FilteredReader.EScanDirection.EFRD_BACKWARD;
								ilfSearch = new LogFilterOperatorAnd(new ILogFilter[] 
                        {
                            new LogFilterOnUserMsgType(EUserMsgSubtype.METHOD_BEGIN),
                            new LogFilterOnThreadId(m_focusedMessage.thread_id()),
                            new LogFilterOnFunctionName(m_focusedMessage.function_name()),
                            new LogFilterOnCallLevel(m_focusedMessage.call_level())
                        }
								);
								break;
							case EUserMsgSubtype.OBJECT_CONSTRUCT:
								eScanDir = FilteredReader.EScanDirection.EFRD_FORWARD;
								ilfSearch = new LogFilterOperatorAnd(new ILogFilter[] 
                        {
                            new LogFilterOnUserMsgType(EUserMsgSubtype.OBJECT_DESTRUCT),
                            new LogFilterOnThisPointer(Helpers.get_this_pointer(m_logContextAttributeDefs, m_focusedMessage))
                        }
								);
								break;
							case EUserMsgSubtype.OBJECT_DESTRUCT:
								eScanDir = FilteredReader.EScanDirection.EFRD_BACKWARD;
								ilfSearch = new LogFilterOperatorAnd(new ILogFilter[] 
                        {
                            new LogFilterOnUserMsgType(EUserMsgSubtype.OBJECT_CONSTRUCT),
                            new LogFilterOnThisPointer(Helpers.get_this_pointer(m_logContextAttributeDefs, m_focusedMessage))
                        }
								);
								break;
							case EUserMsgSubtype.TOPIC_MESSAGE_CREATE:
								eScanDir = FilteredReader.EScanDirection.EFRD_FORWARD;
								ilfSearch = new LogFilterOnUserMsgType(EUserMsgSubtype.TOPIC_MESSAGE_DESTROY);
								break;
							case EUserMsgSubtype.TOPIC_MESSAGE_DESTROY:
								eScanDir = FilteredReader.EScanDirection.EFRD_BACKWARD;
								ilfSearch = new LogFilterOnUserMsgType(EUserMsgSubtype.TOPIC_MESSAGE_CREATE);
								break;
							// A user message of any other subtype beeps and returns.
							default:
								SystemSounds.Beep.Play();
								return;
						}
						break;
				}

				if (ilfSearch == null)
				{
					// this takes care of messages that are not user messages
					return;
				}

				FilteredReader fr = new FilteredReader();
				fr.source = m_interfaceLogCursor;
				fr.filter = ilfSearch;

				// The numbering schema is recorded before the search. The old entry is reselected
				// only when the schema is unchanged, since a schema change means the saved entry
				// may no longer match the cache.
				UInt32 entryCacheSchemaNum = m_uCurrentNumberingSchema;
				LogMessage beforeChangeItem = (m_focusedMessage == null) ? null : m_focusedMessage;
				if (searchInInterfaceThread(fr, null, true, eScanDir)
					&& (entryCacheSchemaNum == m_uCurrentNumberingSchema))
				{
					// message search occured without losing our current item.
					// note: its not as much "if the search occured", just "if we still have our current item"
					if (beforeChangeItem != null)
					{
						this.InternalSelectItem((LogMessage)(beforeChangeItem), LogWindow.InvalidateFlags.FLAG_INVALIDATE);
						this.InternalSelectedItemsChanged();
					}
				}
			}
			catch (System.Exception x)
			{
				this.ShowStandardException(x, "An error occurred while searching for the item");
			}
		}


		private void searchNextSameThreadToolStripMenuItem_Click(System.Object sender, EventArgs e)
		{
			searchCommonSameThreadToolStripMenuItem_Click(FilteredReader.EScanDirection.EFRD_FORWARD);
		}


		private void searchPrevSameThreadToolStripMenuItem_Click(System.Object sender, EventArgs e)
		{
			searchCommonSameThreadToolStripMenuItem_Click(FilteredReader.EScanDirection.EFRD_BACKWARD);
		}


		/// <summary>
		/// Shared by the next-thread and previous-thread commands and by step-into. It searches for
		/// the nearest entry with the same thread id. Only the header thread id is compared, so
		/// encrypted entries match as well.
		/// </summary>
		private void searchCommonSameThreadToolStripMenuItem_Click(FilteredReader.EScanDirection eDirection)
		{
			// 5-23-2011: note that we don't need to worry about the encrypted bit, because we only filter
			// on the thread - which is stored in the header

			try
			{
				// need to copy current message
				if (m_focusedMessage == null)
				{
					SystemSounds.Beep.Play();
					return;
				}

				LogMessage currentMessageCopy = m_focusedMessage;
				if (currentMessageCopy.msg_type() != EMsgType.USER_MESSAGE)
				{
					SystemSounds.Beep.Play();
					return;
				}

				// Setup search reader only on explicit search activation - don't freaking
				// preallocate that shizniz any time someone's got the effin log open, 
				// or you could glean search parameters jus down reader activity

				// construct a filter for this
				ILogFilter searchFilter = new LogFilterOnThreadId(currentMessageCopy.thread_id());
				if (searchFilter == null)
				{
					// this shouldnt be possible, i dont think, but...
					return;
				}
				// The search reader is built only when a search is run, and it replaces whatever
				// reader the last search left in m_interfaceSearchReader.
				m_interfaceSearchReader = new FilteredReader();
				m_interfaceSearchReader.source = m_interfaceLogCursor;
				m_interfaceSearchReader.filter = searchFilter;

				// execute the search
				if (!(this.searchInInterfaceThread(m_interfaceSearchReader, null, true, eDirection)))
				{
					// no messageboxes for searching; just beep
					SystemSounds.Beep.Play();
				}
			}
			catch (System.Exception x)
			{
				this.ShowStandardException(x, "An error occurred while searching for the item");
			}
		}


		/// <summary>
		/// Finds the last entry of the focused thread. It first finds a bookmark at the end of the
		/// log, then searches backward from there for that thread. Searching from the explicit
		/// bookmark instead of the current position is why the third argument is false.
		/// </summary>
		private void searchLastSameThreadToolStripMenuItem_Click(System.Object sender, EventArgs e)
		{
			try
			{
				if (m_bLogHasNoRows)
				{
					return;
				}
				if (m_focusedMessage == null)
				{
					SystemSounds.Beep.Play();
					return;
				}

				// em, well, first things first:
				// 5-23-2011: Note that since we're just searching from eof backwards on the thread
				// id for the first instance, we don't need to worry about the encrypted bit of the header.
				// all we needs is the first instance of the thread with the bookmark.
				UInt64 thrdId = 0;

				// copy message
				LogMessage currentMessageCopy = m_focusedMessage;
				if (currentMessageCopy.msg_type() != EMsgType.USER_MESSAGE)
				{
					SystemSounds.Beep.Play();
					return;
				}

				thrdId = currentMessageCopy.thread_id();

				// construct a filter for this
				BinLogBookmark endBmk = null;
				// When the loaded entries already reach the end of data, their last bookmark is
				// used. Otherwise a backward search with no filter finds the true last entry, and
				// its bookmark is cloned so it is not tied to that temporary message.
				if (this.m_LoadedEntries.IsLoadedEOD)
				{
					endBmk = this.m_LoadedEntries.bookmark_back();
				}
				else
				{
					LogMessage lastEntry = new LogMessage();
					if (this.m_interfaceSearchThreadCtrl.do_search(this.m_interfaceLogCursor, null, lastEntry, false, FilteredReader.EScanDirection.EFRD_BACKWARD))
					{
						endBmk = lastEntry.bookmark().clone();
					}
				}
				// Returns without a beep when no end position can be found, for example when the
				// log is empty.
				if (endBmk == null)
				{
					return;
				}
				ILogFilter srFilter = new LogFilterOnThreadId(thrdId);
				FilteredReader fr = new FilteredReader();
				fr.source = this.m_interfaceLogCursor;
				fr.filter = srFilter;

				if (!this.searchInInterfaceThread(fr, endBmk, false, FilteredReader.EScanDirection.EFRD_BACKWARD))
				{
					SystemSounds.Beep.Play();
				}
			}
			catch (System.Exception x)
			{
				this.ShowStandardException(x, "An error occurred while seeking");
			}
		}


		private void searchNextSameTopicToolStripMenuItem_Click(System.Object sender, EventArgs e)
		{
			searchCommonSameTopicToolStripMenuItem_Click(FilteredReader.EScanDirection.EFRD_FORWARD);
		}


		private void searchPrevSameTopicToolStripMenuItem_Click(System.Object sender, EventArgs e)
		{
			searchCommonSameTopicToolStripMenuItem_Click(FilteredReader.EScanDirection.EFRD_BACKWARD);
		}
		/// <summary>
		/// The topic and subsystem text come from the rendered columns, so the match uses what the
		/// user sees. Both must be non-empty or the command beeps.
		/// </summary>
		private void searchCommonSameTopicToolStripMenuItem_Click(FilteredReader.EScanDirection eDirection)
		{
			try
			{
				// need to copy current message
				if (m_focusedMessage == null)
				{
					SystemSounds.Beep.Play();
					return;
				}

				LogMessage currentMessageCopy = m_focusedMessage;
				if (currentMessageCopy.msg_type() != EMsgType.USER_MESSAGE)
				{
					SystemSounds.Beep.Play();
					return;
				}

				// Setup search reader only on explicit search activation - don't freaking
				// preallocate that shizniz any time someone's got the effin log open, 
				// or you could glean search parameters jus down reader activity

				// do the search
				String topicKeyStr = RenderLogColumnTextTopic(currentMessageCopy);
				String subsysKeyStr = RenderLogColumnTextSubsystem(currentMessageCopy);
				if (String.IsNullOrEmpty(topicKeyStr) || String.IsNullOrEmpty(subsysKeyStr))
				{
					SystemSounds.Beep.Play();
					return;
				}

				ILogFilter searchFilter = new LogFilterOnTopicName(subsysKeyStr, topicKeyStr);
				if (searchFilter == null)
				{
					// this shouldnt be possible, i dont think, but...
					return;
				}
				m_interfaceSearchReader = new FilteredReader();
				m_interfaceSearchReader.source = m_interfaceLogCursor;
				m_interfaceSearchReader.filter = searchFilter;

				// execute the search
				if (!this.searchInInterfaceThread(m_interfaceSearchReader, null, true, eDirection))
				{
					// "i didn't find it" messages are bad for searching.  at the lowest we 
					// want a sound
					SystemSounds.Beep.Play();
				}
			}
			catch (System.Exception x)
			{
				this.ShowStandardException(x, "An error occurred while searching for the item");
			}
		}

		private void searchNextSameFunctionToolStripMenuItem_Click(System.Object sender, EventArgs e)
		{
			this.searchCommonSameFunctionToolStripMenuItem_Click(FilteredReader.EScanDirection.EFRD_FORWARD);
		}


		private void searchPrevSameFunctionToolStripMenuItem_Click(System.Object sender, EventArgs e)
		{
			this.searchCommonSameFunctionToolStripMenuItem_Click(FilteredReader.EScanDirection.EFRD_BACKWARD);
		}
		private void searchCommonSameFunctionToolStripMenuItem_Click(FilteredReader.EScanDirection eDirection)
		{
			// 5-23-2011: pretty sure this shouldnt need encryption action...

			try
			{
				// need to copy current message
				if (m_focusedMessage == null)
				{
					SystemSounds.Beep.Play();
					return;
				}

				// Setup search reader only on explicit search activation - don't freaking
				// preallocate that shizniz any time someone's got the effin log open, 
				// or you could glean search parameters jus down reader activity

				// construct a filter for this
				// first we'll copy the message (aids with ptr consistency)
				LogMessage currentMessageCopy = m_focusedMessage;
				if (currentMessageCopy.msg_type() != EMsgType.USER_MESSAGE)
				{
					SystemSounds.Beep.Play();
					return;
				}
				// then we'll snag the function name associated, and if we dont 
				// have a function name no point in searching for it!
				String fnCopy = currentMessageCopy.function_name();
				if (String.IsNullOrEmpty(fnCopy))
				{
					// no function name
					SystemSounds.Beep.Play();
					return;
				}

				ILogFilter searchFilter = new LogFilterOnFunctionName(fnCopy);
				if (searchFilter == null)
				{
					// this shouldnt be possible, i dont think, but...
					return;
				}
				m_interfaceSearchReader = new FilteredReader();
				m_interfaceSearchReader.source = m_interfaceLogCursor;
				m_interfaceSearchReader.filter = searchFilter;

				// execute the search
				if (!this.searchInInterfaceThread(m_interfaceSearchReader, null, true, eDirection))
				{
					// "i didn't find it" messages are bad for searching.  at the lowest we 
					// want a sound
					SystemSounds.Beep.Play();
				}
			}
			catch (System.Exception x)
			{
				this.ShowStandardException(x, "An error occurred while searching for the item");
			}
		}


		private void searchNextSameFileLineToolStripMenuItem_Click(System.Object sender, EventArgs e)
		{
			searchCommonSameFileLineToolStripMenuItem_Click(FilteredReader.EScanDirection.EFRD_FORWARD);
		}


		private void searchPrevSameFileLineToolStripMenuItem_Click(System.Object sender, EventArgs e)
		{
			searchCommonSameFileLineToolStripMenuItem_Click(FilteredReader.EScanDirection.EFRD_BACKWARD);
		}
		private void searchCommonSameFileLineToolStripMenuItem_Click(FilteredReader.EScanDirection eDirection)
		{
			try
			{
				// need to copy current message
				if (m_focusedMessage == null)
				{
					SystemSounds.Beep.Play();
					return;
				}

				LogMessage currentMessageCopy = m_focusedMessage;
				if (currentMessageCopy.msg_type() != EMsgType.USER_MESSAGE)
				{
					SystemSounds.Beep.Play();
					return;
				}

				// Setup search reader only on explicit search activation - don't freaking
				// preallocate that shizniz any time someone's got the effin log open, 
				// or you could glean search parameters jus down reader activity

				// construct a filter for this
				// then we'll snag the filename associated, and if we dont 
				// have a filename no point in searching for line numbers!
				String fnCopy = currentMessageCopy.file_name();
				if (String.IsNullOrEmpty(fnCopy))
				{
					// no filename
					SystemSounds.Beep.Play();
					return;
				}

				ILogFilter searchFilter = new LogFilterOnFileAndLine(fnCopy, currentMessageCopy.line_number());
				if (searchFilter == null)
				{
					// this shouldnt be possible, i dont think, but...
					return;
				}
				m_interfaceSearchReader = new FilteredReader();
				m_interfaceSearchReader.source = m_interfaceLogCursor;
				m_interfaceSearchReader.filter = searchFilter;

				// execute the search
				if (!this.searchInInterfaceThread(m_interfaceSearchReader, null, true, eDirection))
				{
					// "i didn't find it" messages are bad for searching.  at the lowest we 
					// want a sound
					SystemSounds.Beep.Play();
				}
			}
			catch (System.Exception x)
			{
				this.ShowStandardException(x, "An error occurred while searching for the item");
			}
		}

		private void searchNextSameContextAttributeToolStripMenuItem_Click(System.Object sender, EventArgs e)
		{
			// The menu item Tag must hold a boxed Byte attribute id; any other Tag makes the
			// unboxing cast throw before the try below.
			searchCommonSameContextAttributeToolStripMenuItem_Click((Byte)(sender as ToolStripMenuItem).Tag, FilteredReader.EScanDirection.EFRD_FORWARD);
		}
		private void searchPrevSameContextAttributeToolStripMenuItem_Click(System.Object sender, EventArgs e)
		{
			searchCommonSameContextAttributeToolStripMenuItem_Click((Byte)(sender as ToolStripMenuItem).Tag, FilteredReader.EScanDirection.EFRD_BACKWARD);
		}
		private void searchCommonSameContextAttributeToolStripMenuItem_Click(byte attribId, FilteredReader.EScanDirection eDirection)
		{
			try
			{
				// Meta checks
				if (m_focusedMessage == null)
				{
					SystemSounds.Beep.Play();
					return;
				}

				LogMessage currentMessageCopy = m_focusedMessage;
				if (currentMessageCopy.msg_type() != EMsgType.USER_MESSAGE)
				{
					SystemSounds.Beep.Play();
					return;
				}

				BinLogContextAttribute attribObj = this.LookupContextAttributeForId(attribId);
				if (attribObj == null)
				{
					SystemSounds.Beep.Play();
					return;
				}
				// search message
				// pull that attrib's data out of this message
				BinLogContextValue targAttribDataObj = null;
				ActiveAttributesVect_t attribRefVect = currentMessageCopy.active_context_attributes;
				ActiveAttributeValuesVect_t attribDataVect = currentMessageCopy.active_context_attribute_values;
				// The ids and the values are parallel lists matched by index. Only the common
				// prefix is walked, so a length mismatch cannot index out of range; missing lists
				// give a count of zero.
				int nMinAttribCount = (null != attribRefVect && null != attribDataVect) ? Math.Min(attribDataVect.Count, attribRefVect.Count) : 0;
				for (int zai = 0; zai < nMinAttribCount; zai++)
				{
					ContextAttribValRef effRef = attribRefVect[zai];
					if (null == effRef)
					{
						continue; // the upstream never should've added a null attrib to 
						// this vector in the first place
					}
					BinLogContextValue thisAttribData = attribDataVect[zai];
					if (null == thisAttribData)
					{ // the upstream never should've added a null attrib data to this 
						// vector in the first place
						continue;
					}

					if (attribId != effRef.attrib_id())
					{
						continue;
					}

					targAttribDataObj = thisAttribData;
					break;
				}
				if (null == targAttribDataObj) // no bueno, to find the one attrib we need for filtering
				{
					SystemSounds.Beep.Play();
					return;
				}


				ILogFilter fltrTargetAttribData = null;
				// STRING and UUID attributes are both matched by their string form, and every
				// other type is matched by its 64-bit value.
				if (attribObj.type() == EContextAttributeType.STRING)
				{
					fltrTargetAttribData = new LogFilterOnStringContextAttribute(attribObj.name(), targAttribDataObj.string_value());
				}
				else if (attribObj.type() == EContextAttributeType.BIN_LOG_CONTEXT_ATTRIBUTE_UUID)
				{
					// The result of uuid_value is discarded; the filter uses string_value.
					targAttribDataObj.uuid_value();
					fltrTargetAttribData = new LogFilterOnStringContextAttribute(attribObj.name(), targAttribDataObj.string_value());
				}
				else
				{
					fltrTargetAttribData = new LogFilterOnValueContextAttribute(attribObj.name(), targAttribDataObj.uint64_value());
				}

				if (null == fltrTargetAttribData)
				{
					return;
				}


				// Setup search reader only on explicit search activation - don't freaking
				// preallocate that shizniz any time someone's got opens an empty log file, 
				// or you could glean search parameters jus down reader activity

				m_interfaceSearchReader = new FilteredReader();
				m_interfaceSearchReader.source = m_interfaceLogCursor;
				m_interfaceSearchReader.filter = fltrTargetAttribData;

				// execute the search
				if (!this.searchInInterfaceThread(m_interfaceSearchReader, null, true, eDirection))
				{
					// "i didn't find it" messages are bad for searching.  at the lowest we 
					// want a sound
					SystemSounds.Beep.Play();
				}
			}
			catch (System.Exception x)
			{
				this.ShowStandardException(x, "An error occurred while searching for the item");
			}
		}


		private void searchBackwardObjectConstructionToolStripMenuItem_Click(System.Object sender, EventArgs e)
		{
			try
			{
				if (m_focusedMessage == null)
				{
					SystemSounds.Beep.Play();
					return;
				}
				LogMessage currentMessage = m_focusedMessage;
				if (currentMessage.msg_type() != EMsgType.USER_MESSAGE)
				{
					SystemSounds.Beep.Play();
					return;
				}

				UInt64 pointerVal = Helpers.get_this_pointer(this.m_logContextAttributeDefs, currentMessage);
				// A this pointer of zero means the entry has no object to trace, so the command
				// beeps.
				if (pointerVal == 0)
				{
					SystemSounds.Beep.Play();
					return;
				}

				ILogFilter searchFilter = new LogFilterOperatorAnd(
					new LogFilterOnUserMsgType(EUserMsgSubtype.OBJECT_CONSTRUCT),
					new LogFilterOnThisPointer(pointerVal)
				);
				if (searchFilter == null)
				{
					// this shouldnt be possible, i dont think, but...
					return;
				}
				m_interfaceSearchReader = new FilteredReader();
				m_interfaceSearchReader.source = m_interfaceLogCursor;
				m_interfaceSearchReader.filter = searchFilter;
				// since we're just seeking to the start of the range, we dont really
				// need to worry about a running view timestamp constraint - really
				// all we're doing is making user access more expedient.
				if (!this.searchInInterfaceThread(m_interfaceSearchReader, null, false, FilteredReader.EScanDirection.EFRD_BACKWARD))
				{
					// "i didn't find it" messages are bad for searching.  at the lowest we 
					// want a sound
					SystemSounds.Beep.Play();
				}
			}
			catch (System.Exception x)
			{
				this.ShowStandardException(x, "An error occurred while searching for the item");
			}
		}

		private void searchForwardObjectDestructionToolStripMenuItem_Click(System.Object sender, EventArgs e)
		{
			try
			{
				if (m_focusedMessage == null)
				{
					SystemSounds.Beep.Play();
					return;
				}
				LogMessage currentMessage = m_focusedMessage;
				if (currentMessage.msg_type() != EMsgType.USER_MESSAGE)
				{
					SystemSounds.Beep.Play();
					return;
				}

				UInt64 pointerVal = Helpers.get_this_pointer(this.m_logContextAttributeDefs, currentMessage);
				if (pointerVal == 0)
				{
					SystemSounds.Beep.Play();
					return;
				}

				ILogFilter searchFilter = new LogFilterOperatorAnd(
					new LogFilterOnUserMsgType(EUserMsgSubtype.OBJECT_DESTRUCT),
					new LogFilterOnThisPointer(pointerVal)
				);
				if (searchFilter == null)
				{
					// this shouldnt be possible, i dont think, but...
					return;
				}
				m_interfaceSearchReader = new FilteredReader();
				m_interfaceSearchReader.source = m_interfaceLogCursor;
				m_interfaceSearchReader.filter = searchFilter;
				// since the destruct action can occur after the log has closed, we don't
				// want to be constrained by the timestamp zone we are currently viewing.
				if (!this.searchInInterfaceThread(m_interfaceSearchReader, null, false, FilteredReader.EScanDirection.EFRD_FORWARD))
				{
					// "i didn't find it" messages are bad for searching.  at the lowest we 
					// want a sound
					SystemSounds.Beep.Play();
				}
			}
			catch (System.Exception x)
			{
				this.ShowStandardException(x, "An error occurred while searching for the item");
			}
		}

		private void searchStepOverForwardCallLevelToolStripMenuItem_Click(System.Object sender, EventArgs e)
		{
			searchStepOverCommonCallLevelToolStripMenuItem_Click(FilteredReader.EScanDirection.EFRD_FORWARD);
		}

		private void searchStepOverBackwardCallLevelToolStripMenuItem_Click(System.Object sender, EventArgs e)
		{
			searchStepOverCommonCallLevelToolStripMenuItem_Click(FilteredReader.EScanDirection.EFRD_BACKWARD);
		}
		/// <summary>
		/// Step over: the nearest entry on the same thread whose call level is at or above the
		/// current nesting, levels 0 through the current one. This skips entries that are deeper in
		/// nested calls. For example, at level 2 the filter accepts levels 0, 1 and 2.
		/// </summary>
		private void searchStepOverCommonCallLevelToolStripMenuItem_Click(FilteredReader.EScanDirection eDirection)
		{
			try
			{
				if (m_focusedMessage == null)
				{
					SystemSounds.Beep.Play();
					return;
				}
				LogMessage currentMessage = m_focusedMessage;
				if (currentMessage.msg_type() != EMsgType.USER_MESSAGE)
				{
					SystemSounds.Beep.Play();
					return;
				}

				UInt32Vector_t callLevelSet = new UInt32Vector_t();
				for (uint iii = 0; iii <= currentMessage.call_level(); iii++)
				{
					callLevelSet.Add(iii);
				}

				ILogFilter searchFilter = new LogFilterOperatorAnd(
					new LogFilterOnCallLevel(callLevelSet),
					new LogFilterOnThreadId(currentMessage.thread_id())
				);
				this.searchJumpCommonCallLevelToolStripMenuItem_Click(searchFilter, eDirection);
			}
			catch (System.Exception x)
			{
				this.ShowStandardException(x, "An error occurred while searching for the item");
			}
		}

		/// <summary>
		/// Step into is the same as next or previous entry on the same thread, since the entry
		/// after a call on that thread is the first one inside it.
		/// </summary>
		private void searchStepIntoForwardCallLevelToolStripMenuItem_Click(System.Object sender, EventArgs e)
		{
			this.searchCommonSameThreadToolStripMenuItem_Click(FilteredReader.EScanDirection.EFRD_FORWARD);
		}
		private void searchStepIntoBackwardCallLevelToolStripMenuItem_Click(System.Object sender, EventArgs e)
		{
			this.searchCommonSameThreadToolStripMenuItem_Click(FilteredReader.EScanDirection.EFRD_BACKWARD);
		}

		private void searchStepOutBackwardCallLevelToolStripMenuItem_Click(System.Object sender, EventArgs e)
		{
			this.searchStepOutCommonCallLevelToolStripMenuItem_Click(FilteredReader.EScanDirection.EFRD_BACKWARD);
		}
		private void searchStepOutForwardCallLevelToolStripMenuItem_Click(System.Object sender, EventArgs e)
		{
			this.searchStepOutCommonCallLevelToolStripMenuItem_Click(FilteredReader.EScanDirection.EFRD_FORWARD);
		}
		private void searchStepOutCommonCallLevelToolStripMenuItem_Click(FilteredReader.EScanDirection eDirection)
		{
			try
			{
				if (m_focusedMessage == null)
				{
					SystemSounds.Beep.Play();
					return;
				}
				LogMessage currentMessage = m_focusedMessage;
				if (currentMessage.msg_type() != EMsgType.USER_MESSAGE)
				{
					SystemSounds.Beep.Play();
					return;
				}
				// At level 0 there is no outer frame, and subtracting 1 from a level of zero would
				// not give a valid level, so the command beeps.
				if (currentMessage.call_level() < 1)
				{
					// if the current call is at 0, then
					// dont return a match of 0, because that'll be the same as the current message ;)
					SystemSounds.Beep.Play();
					return;
				}

				// Step out: the nearest entry on the same thread exactly one level up, for example
				// level 3 looks for level 2.
				ILogFilter searchFilter = new LogFilterOperatorAnd(
					new LogFilterOnCallLevel(currentMessage.call_level() - 1u),
					new LogFilterOnThreadId(currentMessage.thread_id())
				);
				this.searchJumpCommonCallLevelToolStripMenuItem_Click(searchFilter, eDirection);
			}
			catch (System.Exception x)
			{
				this.ShowStandardException(x, "An error occurred while searching for the item");
			}
		}

		/// <summary>
		/// The shared call-level search uses a local reader, so it does not replace
		/// m_interfaceSearchReader.
		/// </summary>
		private void searchJumpCommonCallLevelToolStripMenuItem_Click(ILogFilter ptrFilterObject, FilteredReader.EScanDirection eDirection)
		{
			if (null == ptrFilterObject)
			{
				return;
			}

			// Setup search reader only on explicit search activation - don't freaking
			// preallocate that shizniz any time someone's got opens an empty log file, 
			// or you could glean search parameters jus down reader activity

			FilteredReader fr = new FilteredReader();
			fr.source = m_interfaceLogCursor;
			fr.filter = ptrFilterObject;

			// execute the search
			if (!this.searchInInterfaceThread(fr, null, true, eDirection))
			{
				// "i didn't find it" messages are bad for searching.  at the lowest we 
				// want a sound
				SystemSounds.Beep.Play();
			}
		}

		private void searchTimestampJumpToolStripMenuItem_Click(System.Object sender, EventArgs e)
		{
			TimestampSelectDlg tsDlg = new TimestampSelectDlg(
				this.TimeZoneOption,
				m_MyTimeZoneOffset,
				m_LogTimeZoneOffset,
				m_timestampBegin.m_time.m_TimeValue,
				m_timestampEnd.m_time.m_TimeValue
			);
			// With no focused entry, the dialog starts at the whole-log start.
			MessageTimestamp timestampCurrent = null;
			if (null != m_focusedMessage)
			{
				timestampCurrent = m_focusedMessage.timestamp();
			}
			else
			{
				// it's not like we cant have a timestamp like that.  if the current user doesnt
				// have an index selection the low value found is a good default
				timestampCurrent = new MessageTimestamp(m_tmWholeLogStart);
			}
			tsDlg.TimestampCurrent = timestampCurrent;

			if (DialogResult.OK == tsDlg.ShowDialog(this))
			{
				// The empty-log check comes after the dialog, so the dialog still opens on an
				// empty log but the jump is skipped.
				if (m_bLogHasNoRows)
				{
					return;
				}
				// jump to the specified item
				MessageTimestamp goodGoshGolly = tsDlg.TimestampCurrent;
				this.JumpToTimestamp(goodGoshGolly, true);
			}
		}


		private void searchForwardOnColorFilterToolStripMenuItem_Click(System.Object sender, EventArgs e)
		{
			this.searchCommonOnColorFilterToolStripMenuItem_Click(FilteredReader.EScanDirection.EFRD_FORWARD);
		}
		private void searchBackwardOnColorFilterToolStripMenuItem_Click(System.Object sender, EventArgs e)
		{
			this.searchCommonOnColorFilterToolStripMenuItem_Click(FilteredReader.EScanDirection.EFRD_BACKWARD);
		}

	}
}
