using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel.Design;
using System.Security.Permissions;
using System.Threading;
namespace PELMEDEX.LogViewer
{
	/// <summary>
	/// Summary description for LogWindow.
	/// </summary>
	public partial class LogWindow : System.Windows.Forms.Form
	{
		#region Open a Log
		/// <summary>
		/// Runs on a worker thread. Any exception is stored in parms.exception instead of being
		/// thrown, so the caller must check that field after the thread ends.
		/// </summary>
		private void
		OpenLogThread(Object /* OpenLogParams */ data)
		{
			OpenLogParams parms = data as OpenLogParams;
			try
			{
				// One file is read by a plain LogReader. Several files each get their own
				// LogReader, and a MergingLogReader combines them. Either way, m_rawLogFile is set
				// only after opening has succeeded.
				if (m_strFileNamesWithData.Count == 1)
				{
					LogReader log = new LogReader(parms.mainForm.LogContext);

					// This isn't quite kosher, but this will likely be changed out eventually.
					LogProperties props = new LogProperties();
					Helpers.build_open_log_properties(m_strFileNamesWithData[0], props);
					// Inform the reader whether or not to enable dispatch thread seeking and reporting.
					MDIMainForm mdiParentMain = MdiParent as MDIMainForm;
					props.property = new Property("DispatchThreads", mdiParentMain.m_config.mainConfig.EnableDispatchThreadsViewing ? "yes" : "no");
					// Inform the readers on which exec to consider 'root'
					props.property = new Property("ExecPath", System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);

					log.open_log(m_strFileNamesWithData[0].filename, props);
					m_rawLogFile = log;
					// One uuid is recorded per underlying log, so this list holds one entry here
					// and one per file in the merged branch.
					m_LogInternalUuids.Add(DiscoverLogsUuid(log));
				}
				else if (m_strFileNamesWithData.Count > 1)
				{
					m_underlyingMergedSources = new List<LogReader>();
					ILogReaderVector_t sources = new ILogReaderVector_t();
					foreach (FileWithData fwd in m_strFileNamesWithData)
					{
						LogReader log = new LogReader(parms.mainForm.LogContext);
						LogProperties props = new LogProperties();
						Helpers.build_open_log_properties(fwd, props);
						MDIMainForm mdiParentMain = MdiParent as MDIMainForm;
						props.property = new Property("DispatchThreads", mdiParentMain.m_config.mainConfig.EnableDispatchThreadsViewing ? "yes" : "no");
						log.open_log(fwd.filename, props);
						
						sources.Add(log);
						// Each reader is held both in the vector handed to the merger and in
						// m_underlyingMergedSources, so the window can still reach the individual
						// logs.
						m_underlyingMergedSources.Add(log);

						// For merge readers, give a guid for each of the underlying logs.
						m_LogInternalUuids.Add(DiscoverLogsUuid(log));
					}
					MergingLogReader mergedLog = new MergingLogReader();
					mergedLog.sources = sources;
					m_rawLogFile = mergedLog;
				}
				else
				{
					// An empty file list ends up here and is reported through parms.exception like
					// any other failure.
					throw new System.ArgumentNullException("No Filenames to open");
				}
			}
			catch(Exception e)
			{
				parms.exception = e;
			}
		}

		/// <summary>
		/// Turns m_initialTimestamp into a seek-to-time request. Any parse failure is swallowed,
		/// which leaves the current read task unchanged.
		/// </summary>
		private void SetInitialTimestampIfNecessary()
		{
			MessageTimestamp timestamp = null;
			try
			{
				if (   m_initialTimestamp != null
					&& m_initialTimestamp != string.Empty)
				{
					/* The initial timestamp is allowed to be given in any legal format
						* that the user could enter manually.  Therefore, the given string
						* may be a complex timestamp.  to make things easier, we split the
						* given string at the '@' character, into a date portion and a time
						* portion.  We then process each portion independently, combining
						* them later.
						*/
					string initialDate = String.Empty;
					string initialTime = String.Empty;
					// For "D@T", the text before the first '@' goes to massage_day_string and the
					// text after it goes to massage_time_string.
					int index = m_initialTimestamp.IndexOf('@');
					if (index > -1)
					{
						// There is an '@' in the initial timestamp.  This implies that
						// there is both a date and a time in the initial timestamp, so
						// break it at the '@'.
						initialTime = Helpers.massage_time_string(
							m_initialTimestamp.Substring(index + 1));

						initialDate = Helpers.massage_day_string(
							m_initialTimestamp.Substring(0,index));

					}
					else
					{
						// If there is no '@' in the given timestamp, then the
						// timestamp is in one of the legacy formats, containing only
						// a Time portion. So, what we're going to do is generate a
						// blank timestamp, then set the Time portion of the timestamp
						// from the given string.  Finally, we graft on the initial
						// date portion from the first log entry displayed by the log
						// viewer window.
						initialTime = Helpers.massage_time_string(m_initialTimestamp);
						// With no '@', the date comes from the start of the whole log. If that
						// start is not known yet, the date stays empty and no seek is requested.
						if (m_tmWholeLogStart != null)
						{
							string wholeLogStartText = Helpers.timestamp_as_string(this.m_tmWholeLogStart.m_time, this.LogTimeZoneOffset, true);
							// The first 10 characters of the formatted start time are used as the
							// date part. A shorter string leaves the date empty.
							if (wholeLogStartText.Length >= 10)
							{
								initialDate = wholeLogStartText.Substring(0, 10);
							}
						}
					}

					// Both parts must be non-empty. Otherwise timestamp stays null and no seek is
					// scheduled.
					if ((initialDate != String.Empty) && (initialTime != String.Empty))
					{
						string timestampAttempt = String.Format("{0} {1}", initialDate, initialTime);
						timestamp = new MessageTimestamp();
						timestamp.m_time.m_TimeValue = Helpers.string_as_timestamp(timestampAttempt, this.LogTimeZoneOffset);
						// Sequence id 0 means the seek lands on the first entry at that time.
						timestamp.m_sequenceId = 0;
					}

					if (timestamp != null)
					{
						// Create a task (seek to time) and a target time.
						this.m_InterfaceReadThreadTask = LogReaderThreadInfo.ETask.eTaskSeekTime;
						this.m_InterfaceReadThreadTime = new MessageTimestamp(timestamp);
					}
				}
			}
			catch (Exception)
			{
			}
		}
		#endregion
		
		#region Events Handlers (Main Thread follow these w/o Invoke())
		/// <summary>
		/// This accessor and the ones below swap the delegate with a compare-exchange loop. A
		/// handler added or removed from another thread at the same moment is not lost; the loop
		/// retries whenever the field changed between the read and the swap.
		/// </summary>
		private event LogSeekDataReady3Handler /* Nullable */
		m_LogSeekDataReady3
		{
			add
			{
				LogWindow.LogSeekDataReady3Handler /* Nullable */ compare, newI;
				do
				{
					compare = this.m_LogSeekDataReady3Handlers;
					newI = (LogWindow.LogSeekDataReady3Handler) Delegate.Combine(compare, value);
				} while (compare != System.Threading.Interlocked.CompareExchange<LogWindow.LogSeekDataReady3Handler>(ref this.m_LogSeekDataReady3Handlers, newI, compare));
			}
			remove
			{
				LogWindow.LogSeekDataReady3Handler /* Nullable */ compare, newI;
				do
				{
					compare = this.m_LogSeekDataReady3Handlers;
					newI = (LogWindow.LogSeekDataReady3Handler) Delegate.Remove(compare, value);
				} while (compare != System.Threading.Interlocked.CompareExchange<LogWindow.LogSeekDataReady3Handler>(ref this.m_LogSeekDataReady3Handlers, newI, compare));
			}
		}

		private event LogSeekDataBoundsHandler /* Nullable */
		m_LogSeekDataBounds
		{
			add
			{
				LogWindow.LogSeekDataBoundsHandler /* Nullable */ compare, newI;
				do
				{
					compare = this.m_LogSeekDataBoundsHandlers;
					newI = (LogWindow.LogSeekDataBoundsHandler) Delegate.Combine(compare, value);
				} while (compare != System.Threading.Interlocked.CompareExchange<LogWindow.LogSeekDataBoundsHandler>(ref this.m_LogSeekDataBoundsHandlers, newI, compare));
			}
			remove
			{
				LogWindow.LogSeekDataBoundsHandler /* Nullable */ compare, newI;
				do
				{
					compare = this.m_LogSeekDataBoundsHandlers;
					newI = (LogWindow.LogSeekDataBoundsHandler) Delegate.Remove(compare, value);
				} while (compare != System.Threading.Interlocked.CompareExchange<LogWindow.LogSeekDataBoundsHandler>(ref this.m_LogSeekDataBoundsHandlers, newI, compare));
			}
		}

		private event LogSeekDataEmptyHandler /* Nullable */
		m_LogSeekDataEmpty
		{
			add
			{
				LogWindow.LogSeekDataEmptyHandler /* Nullable */ compare, newI;
				do
				{
					compare = this.m_LogSeekDataEmptyHandlers;
					newI = (LogWindow.LogSeekDataEmptyHandler) Delegate.Combine(compare, value);
				} while (compare != System.Threading.Interlocked.CompareExchange<LogWindow.LogSeekDataEmptyHandler>(ref this.m_LogSeekDataEmptyHandlers, newI, compare));
			}
			remove
			{
				LogWindow.LogSeekDataEmptyHandler /* Nullable */ compare, newI;
				do
				{
					compare = this.m_LogSeekDataEmptyHandlers;
					newI = (LogWindow.LogSeekDataEmptyHandler) Delegate.Remove(compare, value);
				} while (compare != System.Threading.Interlocked.CompareExchange<LogWindow.LogSeekDataEmptyHandler>(ref this.m_LogSeekDataEmptyHandlers, newI, compare));
			}
		}

		private event LogLookupReaderThreadInfoHandler /* Nullable */
		m_LogLookupReaderThreadInfo
		{
			add
			{
				LogWindow.LogLookupReaderThreadInfoHandler /* Nullable */ compare, newI;
				do
				{
					compare = this.m_LogLookupReaderThreadInfoHandlers;
					newI = (LogWindow.LogLookupReaderThreadInfoHandler) Delegate.Combine(compare, value);
				} while (compare != System.Threading.Interlocked.CompareExchange<LogWindow.LogLookupReaderThreadInfoHandler>(ref this.m_LogLookupReaderThreadInfoHandlers, newI, compare));
			}
			remove
			{
				LogWindow.LogLookupReaderThreadInfoHandler /* Nullable */ compare, newI;
				do
				{
					compare = this.m_LogLookupReaderThreadInfoHandlers;
					newI = (LogWindow.LogLookupReaderThreadInfoHandler) Delegate.Remove(compare, value);
				} while (compare != System.Threading.Interlocked.CompareExchange<LogWindow.LogLookupReaderThreadInfoHandler>(ref this.m_LogLookupReaderThreadInfoHandlers, newI, compare));
			}
		}

		private event LogDisplayStringHandler /* Nullable */
		m_LogDisplayString
		{
			add
			{
				LogWindow.LogDisplayStringHandler /* Nullable */ compare, newI;
				do
				{
					compare = this.m_LogDisplayStringHandlers;
					newI = (LogWindow.LogDisplayStringHandler) Delegate.Combine(compare, value);
				} while (compare != System.Threading.Interlocked.CompareExchange<LogWindow.LogDisplayStringHandler>(ref this.m_LogDisplayStringHandlers, newI, compare));
			}
			remove
			{
				LogWindow.LogDisplayStringHandler /* Nullable */ compare, newI;
				do
				{
					compare = this.m_LogDisplayStringHandlers;
					newI = (LogWindow.LogDisplayStringHandler) Delegate.Remove(compare, value);
				} while (compare != System.Threading.Interlocked.CompareExchange<LogWindow.LogDisplayStringHandler>(ref this.m_LogDisplayStringHandlers, newI, compare));
			}
		}

		/// <summary>
		/// Places one entry delivered by the reader into m_LoadedEntries, at the front or the back,
		/// relative to the bookmark the request was made from.
		/// </summary>
		private void HandleLogEntryAvailable3(
			Object sender,
			LogReaderThreadInfo threadInfo,
			LogMessage Msg)
		{
			if (this.IsDisposed)
			{
				return;			// Prevent possible obscure undefined behavior that occurs in use-after-free that can occur.
			}
			try
			{
				// First, check if this data is relative to our current view.
				// If it is not, toss it out.
				if (threadInfo.uNumberingSchema != m_uCurrentNumberingSchema)
				{
					return;
				}

				// Handle decryption of messages if necessary.
				try
				{
					// Do we need to decrypt this message?
					// NOTE: The Crypto key list might change over time, so not caching the
					// keyed crypto keys on this window seems sort of okay. But caching it
					// does cause the performance to ramp down sharply as user scrolls.
					// A possible way to fix this is to cache a timestamp the point at which
					// this data was computed and ignore the table until that crypto key
					// set changes.
					if (Msg.is_encrypted() && !Msg.is_decrypted())
					{
						// The key list is built once and cached. Keys added to the context later
						// are not seen until m_cachedCryptoKeys is reset to null.
						if (m_cachedCryptoKeys == null)
						{
							LogReaderContext ctxt = (MdiParent as MDIMainForm).LogContext;
							CryptoKeyIdVect_t keyIds = ctxt.keyed_crypto_key_ids;
							m_cachedCryptoKeys = new List<string>();

							foreach (CryptoKeyId kid in keyIds)
							{
								// Keys are compared as "category~!~instance" strings, and the
								// message key at 311 must be formatted the same way to match.
								m_cachedCryptoKeys.Add(string.Format("{0}~!~{1}", kid.category(), kid.instance()));
							}
						}

						if (m_cachedCryptoKeys.Count > 0)
						{
							// decrypt it.
							CryptoKeyId kid = Msg.crypto_key_id();
							string kidAsString = string.Format("{0}~!~{1}", kid.category(), kid.instance());
							foreach (string s in m_cachedCryptoKeys)
							{
								if (s == kidAsString)
								{
									Msg.decrypt();
									break;
								}
							}
						}
					}
				}
				catch (Exception /*e*/)
				{
					// Ignore
				}

				// Any delivered entry ends a pending seek, so the next lookup asks for normal
				// loading instead of seeking again.
				m_InterfaceReadThreadTask = LogReaderThreadInfo.ETask.eTaskNormal;
				m_InterfaceReadThreadTime = null;

				if (m_earliestCacheMsgSeen == null)
				{
					m_earliestCacheMsgSeen = Msg;
				}

				if (m_latestCacheMsgSeen == null)
				{
					m_latestCacheMsgSeen = Msg;
				}

				// The first entry into an empty cache also becomes the first visible row, and the
				// default focus and anchor.
				if (m_LoadedEntries.Count == 0)
				{
					Msg.item_data(new MsgItemData());
					m_LoadedEntries.add_front(Msg);

					m_firstVisibleMsg = Msg;
					if (m_focusedMessage == null)
					{
						m_focusedMessage = Msg;
					}
					if (m_anchoredItem == null)
					{
						m_anchoredItem = m_focusedMessage;
					}

					// Only seek-begin and seek-end results mark a known bound. A seek-time result
					// does not.
					switch(threadInfo.eTask)
					{
					case LogReaderThreadInfo.ETask.eTaskSeekBegin:
						this.SetKnownBeginOfData(m_firstVisibleMsg);
						this.UpdateLogTimestampRange(Msg.timestamp(), true);
						break;
					case LogReaderThreadInfo.ETask.eTaskSeekEnd:
						this.SetKnownEndOfData(m_firstVisibleMsg);
						this.UpdateLogTimestampRange(Msg.timestamp(), false);
						break;
					}

					InvalidateAllItems();
				} else if (threadInfo.referenceIsPrev)
				{
					// referenceIsPrev means this entry follows the reference, so it goes on the
					// back. The latest-seen marker may still advance even when the entry itself is
					// discarded.
					if (m_latestCacheMsgSeen.bookmark().equals(threadInfo.bookmarkReference))
					{
						m_latestCacheMsgSeen = Msg;
					}
					// If the back no longer matches the reference (for example after a purge), the
					// entry no longer fits next to it and is dropped.
					if (!m_LoadedEntries.bookmark_back().equals(threadInfo.bookmarkReference))
					{
						return;
					}

					bool bFollow = false;
					// Follow mode applies only when more than 3 entries are loaded and the single
					// selected, focused item is the last one.
					if (    m_LoadedEntries.Count > 3
						 && m_SelectedItems.Count == 1
						 && m_SelectedItems.Contains(m_LoadedEntries.back())
						 && m_focusedMessage != null
						 && m_focusedMessage.equals(m_SelectedItems[0]))
					{
						// Follow the last item if the user had it selected, and it's within 3 of the end before we add more.
						bFollow = true;
					}

					Msg.item_data(new MsgItemData());
					m_LoadedEntries.add_back(Msg);

					if (bFollow)
					{
						// Resetselection using a timer, since the followup inserts might
						// cause it to lose the selection after it is set.
						m_followLogItem = m_SelectedItems[0].bookmark().clone();
						// The selection is restored later by a timer, because further inserts can
						// clear it first.
						m_followCompletionTimer.Start();
					}

					InvalidateItem(Msg);
					// The offset of 1 also invalidates the row after the new entry.
					InvalidateItem(Msg, 1);
				} else
				{
					if (m_earliestCacheMsgSeen.bookmark().equals(threadInfo.bookmarkReference))
					{
						m_earliestCacheMsgSeen = Msg;
					}
					// This is the front counterpart of the check at 375. An entry whose reference
					// is no longer the front is dropped.
					if (!m_LoadedEntries.bookmark_front().equals(threadInfo.bookmarkReference))
					{
						return;
					}

					bool showLeadingItem = IsShowingLeadingLoadingItem();

					Msg.item_data(new MsgItemData());
					m_LoadedEntries.add_front(Msg);

					if (showLeadingItem)
					{
						// The placeholder row above the data is replaced by the new first entry.
						m_bShowLeadingLoadingRow = false;
						m_firstVisibleMsg = Msg;
						
						// Invalidate the new first item so the display refreshes, since
						// all of the rows are changing.
						InvalidateItem(Msg);
					}
				}

				if (   m_LoadedEntries.knownBOD   != null && Msg.equals(m_LoadedEntries.knownBOD))
				{
					this.UpdateLogTimestampRange(Msg.timestamp(), true);
				}
				if (   m_LoadedEntries.knownEOD   != null && Msg.equals(m_LoadedEntries.knownEOD))
				{
					this.UpdateLogTimestampRange(Msg.timestamp(), false);
				}
				
				// Pruning runs after every insert, which keeps the cache within
				// MAX_SAVED_LOADED_ENTRIES on each side of the interesting range.
				PurgeStaleSavedItems();

				// We just added a data item to to the front of the list; adjust the
				// visible scroll bar thumb accordingly, to indicate a scrollable area
				// above.
				if (Msg.equals(m_firstVisibleMsg))
				{
					// The first visible msg before we added this msg to the display was
					// this msg! So, there's something now going before it and the scroll 
					// bar thumb needs readjusting.
					UpdateScrollThumb();
				}
				
				if (m_focusedMessage != null && Msg.equals(m_focusedMessage))
				{
					MDIMainForm mdiParent = MdiParent as MDIMainForm;
					if (mdiParent != null)
					{
						mdiParent.updateMessageDetail(
							this, Msg);
					}
					this.searchMatchingScopeToolStripButton.Enabled = this.IsValidJumpToMatchingScope();
				}
			} catch (Exception e)
			{
				this.ShowStandardException(
					e,
					"An error occurred while processing a log entry.");
			}
		}

		/// <summary>
		/// Called from the reader thread to learn what to fetch next. It always fills in eTask and
		/// uNumberingSchema, and sets the bookmark only when an entry is wanted.
		/// </summary>
		private void HandleLogLookupReaderThreadInfo(
			Object sender,
			LogReaderThreadInfo info)
		{
			// Voodoo monkey handling to avoid KernelBase crashes on shutdown of some Win10 boxes.
			// - Force return noop during app shutdown.
			if (this.m_windowClosing)
			{
				// While the window is closing, the answer is always a noop.
				info.uNumberingSchema = this.m_uCurrentNumberingSchema;
				info.eTask      = LogReaderThreadInfo.ETask.eTaskNoop;
				return;
			}

			switch(m_InterfaceReadThreadTask)
			{
				case LogReaderThreadInfo.ETask.eTaskNoop:
				{
					info.eTask      = LogReaderThreadInfo.ETask.eTaskNoop;
					info.uNumberingSchema = this.m_uCurrentNumberingSchema;
					return;
				}
				case LogReaderThreadInfo.ETask.eTaskSeekBegin:
				case LogReaderThreadInfo.ETask.eTaskSeekEnd:
				{
					info.eTask = m_InterfaceReadThreadTask;
					info.uNumberingSchema = this.m_uCurrentNumberingSchema;
					info.timeTaskTime = null;
					return;
				}
				case LogReaderThreadInfo.ETask.eTaskSeekTime:
				{
					info.eTask      = LogReaderThreadInfo.ETask.eTaskSeekTime;
					info.timeTaskTime = this.m_InterfaceReadThreadTime;
					info.uNumberingSchema = this.m_uCurrentNumberingSchema;
					
					return;
				}
				case LogReaderThreadInfo.ETask.eTaskNormal:
				{
					info.eTask      = LogReaderThreadInfo.ETask.eTaskNormal;
					info.uNumberingSchema = this.m_uCurrentNumberingSchema;

					// First, check if we have too few forced items, and set up the pattern to load them.
					bool loadingForcedItem = false;
					// Forced items come first. The first one that lacks a neighbouring entry
					// decides the load direction.
					foreach(SpecialLogMessage m in this.m_forcedItems)
					{
						if (m.needs_leading_entry(m_LoadedEntries))
						{
							info.bookmarkReference = m_LoadedEntries.bookmark_front().clone();
							info.referenceIsPrev = false;
							loadingForcedItem = true;
							break;
						}
						if (m.needs_trailing_entry(m_LoadedEntries))
						{
							info.bookmarkReference = m_LoadedEntries.bookmark_back().clone();
							info.referenceIsPrev = true;
							loadingForcedItem = true;
							break;
						}
					}

					if (loadingForcedItem)
					{
						break;
					}

					// Check if the view has any trailing space at the end of the log. This will only
					// happen at log startup, or if the user nav's during a refresh, or if the refresh
					// has no ending timestamp (the .dat has an erroneous end item).
					// So, if the user has some empty area, start loading entries above the first
					// visible item, until the loaded set is exhausted.
					if (m_LoadedEntries.knownEOD == null)
					{
						// When the end is unknown and fewer entries lie above the top row than the
						// rows shown, entries are loaded after the back.
						int indexOfMessageAtTop     = m_LoadedEntries.count_above(m_firstVisibleMsg);
						
						if (indexOfMessageAtTop < this.m_iNumberOfVisibleRows)
						{
							// not enough items above the top to fill the visible space,
							// so the scroll must be scrolled to the end of the list
							info.bookmarkReference = m_LoadedEntries.bookmark_back().clone();
							info.referenceIsPrev = true;
							return;
						}
					}

					// When the start is unknown and the top row is the first cached entry, the
					// entry before it is loaded.
					if (m_LoadedEntries.knownBOD == null)
					{
						// Check if we need to load a new item at the banging front
						if (m_LoadedEntries.front().equals(this.m_firstVisibleMsg))
						{
							info.bookmarkReference = m_LoadedEntries.bookmark_front().clone();
							info.referenceIsPrev = false;
							return;
						}
					}

					LogMessage interestingLo = null;
					LogMessage interestingHi = null;

					compute_interesting_cache_item_range(out interestingLo, out interestingHi);

					// behindSize counts entries after the interesting range; aheadSize counts
					// entries before it. A null bound gives 0.
					int behindSize = ((interestingHi == null) ? 0 : (m_LoadedEntries.distance(interestingHi, this.m_LoadedEntries.back())));
					int aheadSize  = ((interestingLo == null) ? 0 : (m_LoadedEntries.distance(m_LoadedEntries.front(), interestingLo)));

					// Both sides are full or have reached a bound. Only a caching reader keeps
					// loading, filling toward the earliest and latest entries seen until they
					// match the known bounds.
					if ((aheadSize >= MAX_SAVED_LOADED_ENTRIES) || (this.m_LoadedEntries.IsLoadedBOD))
					{
						if ((behindSize >= MAX_SAVED_LOADED_ENTRIES) || (this.m_LoadedEntries.IsLoadedEOD))
						{
							if (m_cachingReaderActive)
							{
								if ((m_LoadedEntries.knownBOD == null) ||
									(!m_LoadedEntries.knownBOD.bookmark().equals(m_earliestCacheMsgSeen.bookmark())))
								{
									info.eTask      = LogReaderThreadInfo.ETask.eTaskNormal;
									info.uNumberingSchema = this.m_uCurrentNumberingSchema;
									info.bookmarkReference = m_earliestCacheMsgSeen.bookmark().clone();
									info.referenceIsPrev = false;
								} else if (   (m_LoadedEntries.knownEOD == null)
								           || (!m_LoadedEntries.knownEOD.bookmark().equals(m_latestCacheMsgSeen.bookmark())))
								{
									info.eTask      = LogReaderThreadInfo.ETask.eTaskNormal;
									info.uNumberingSchema = this.m_uCurrentNumberingSchema;
									info.bookmarkReference = m_latestCacheMsgSeen.bookmark().clone();
									info.referenceIsPrev = true;
								} else
								{
									info.eTask      = LogReaderThreadInfo.ETask.eTaskNoop;
								}
							} else
							{
								info.eTask      = LogReaderThreadInfo.ETask.eTaskNoop;
							}
							return;
						}
					}

					bool favorAheadSide = true;
					if (aheadSize >= MAX_SAVED_LOADED_ENTRIES)
					{
						favorAheadSide = true;
					} else if (behindSize >= MAX_SAVED_LOADED_ENTRIES)
					{
						favorAheadSide = false;
					} else 
					{
						if (this.m_LoadedEntries.IsLoadedBOD)
						{
							favorAheadSide = true;
						} else if (m_LoadedEntries.IsLoadedEOD)
						{
							favorAheadSide = false;
						} else
						{
							// Both numbers below MAX insert distance, so figure out which
							// 'side' needs to expand (minimizing distance between start and
							// end of visible data), and favor that side.
							int minSideSizeA = aheadSize / 10;
							int minSideSizeB = behindSize / 10;
							favorAheadSide = (   minSideSizeB <= minSideSizeA);
						}
					}
					if (favorAheadSide)
					{
						info.eTask      = LogReaderThreadInfo.ETask.eTaskNormal;
						info.uNumberingSchema = this.m_uCurrentNumberingSchema;

						// Favouring the ahead side loads the entry after the back. The other
						// branch loads the entry before the front.
						info.bookmarkReference = m_LoadedEntries.bookmark_back().clone();

						info.referenceIsPrev = true;
					} else
					{
						info.eTask      = LogReaderThreadInfo.ETask.eTaskNormal;
						info.uNumberingSchema = this.m_uCurrentNumberingSchema;

						info.bookmarkReference = m_LoadedEntries.bookmark_front().clone();

						info.referenceIsPrev = false;
					}
					return;
				}
				default:
				{
					info.eTask      = LogReaderThreadInfo.ETask.eTaskNoop;
					info.uNumberingSchema = this.m_uCurrentNumberingSchema;
					return;
				}
			}
		}

		/// <summary>
		/// Trims the cache so that at most MAX_SAVED_LOADED_ENTRIES remain beyond each end of the
		/// interesting range. Errors are swallowed.
		/// </summary>
		private void
		PurgeStaleSavedItems()
		{
			try
			{
				if (m_LoadedEntries.Count == 0)
				{
					return;
				}

				LogMessage interestingLo = null;
				LogMessage interestingHi = null;

				compute_interesting_cache_item_range(out interestingLo, out interestingHi);

				int behindSize = ((interestingHi == null) ? 0 : (m_LoadedEntries.distance(interestingHi, this.m_LoadedEntries.back())));
				int aheadSize  = ((interestingLo == null) ? 0 : (m_LoadedEntries.distance(m_LoadedEntries.front(), interestingLo)));
				int maxAhead = MAX_SAVED_LOADED_ENTRIES;
				int maxBehind = MAX_SAVED_LOADED_ENTRIES;

				// Prune items back to within the reasonable size constraints
				if (behindSize > maxBehind)
				{
					// The excess count is removed. If behindSize is 5 over the limit, five entries
					// are removed from the back.
					for(int i = behindSize - maxBehind; i > 0; i--)
					{
						this.m_LoadedEntries.remove_back();
					}
					behindSize = ((interestingHi == null) ? 0 : (m_LoadedEntries.distance(interestingHi,this.m_LoadedEntries.back())));
				}
				if (aheadSize > maxAhead)
				{
					for(int i = aheadSize - maxAhead; i > 0; i--)
					{
						m_LoadedEntries.remove_front();
					}
					aheadSize = ((interestingLo == null) ? 0 : (m_LoadedEntries.distance(m_LoadedEntries.front(),interestingLo)));
				}
			} catch(Exception e)
			{
				// ignore e; attempt graceful shutdown if this is on the re-entrancy occasion Kernelbase regularly crashes.
			}
		}

		/// <summary>
		/// Gives the span that pruning must keep: the visible rows widened to cover the selection
		/// ends, the focus and the anchor.
		/// </summary>
		private void
		compute_interesting_cache_item_range(
			out LogMessage /* Nullable */ interestingLo,
			out LogMessage /* Nullable */ interestingHi)
		{
			// If we have ANY imp items, do not prune anything because
			// we don't know what geometry they may appear in.

			if (this.m_forcedItems.Count > 0)
			{
				interestingLo = null;
				interestingHi = null;
				return;
			}
			interestingLo = m_firstVisibleMsg;
			// The index is clamped to the last entry, so a short cache still yields a valid upper
			// bound.
			interestingHi = this.m_LoadedEntries[Math.Min(
				m_LoadedEntries.IndexOf(this.m_firstVisibleMsg) + m_iNumberOfVisibleRows, m_LoadedEntries.Count - 1)];

			if (!m_SelectedItems.is_empty())
			{
				LogMessage logItemSelectedHi = m_SelectedItems[0];
				LogMessage logItemSelectedLo = m_SelectedItems[m_SelectedItems.Count - 1];

				expand_range_by(ref interestingLo, ref interestingHi, logItemSelectedHi);
				expand_range_by(ref interestingLo, ref interestingHi, logItemSelectedLo);
			}

			expand_range_by(ref interestingLo, ref interestingHi, m_focusedMessage);
			expand_range_by(ref interestingLo, ref interestingHi, m_anchoredItem);
		}

		private void
		expand_range_by(
			ref LogMessage interestingLo,
			ref LogMessage interestingHi,
			LogMessage item)
		{
			if (item != null)
			{
				if ((interestingLo != null) && (item.timestamp().compare(interestingLo.timestamp()) < 0))
				{
					// An item that lies outside the range and is not cached sets the bound to
					// null, which makes that side's size 0.
					interestingLo = (m_LoadedEntries.ContainsKey(item) ? item : null);
				}
				if ((interestingHi != null) && (item.timestamp().compare(interestingHi.timestamp()) > 0))
				{
					interestingHi = (m_LoadedEntries.ContainsKey(item) ? item : null);
				}
			}
		}

		/// <summary>
		/// referenceIsPrev marks an end-bound result; otherwise the result is a begin bound. With
		/// nothing loaded, the log is flagged as having no rows.
		/// </summary>
		private void HandleLogSeekDataBounds(
			Object sender,
			LogReaderThreadInfo threadInfo)
		{
			if (this.IsDisposed)
			{
				return;			// Prevent possible obscure undefined behavior that occurs in use-after-free that can occur.
			}

			try
			{
				bool isEnd = threadInfo.referenceIsPrev;
				uint uNumberingSchema = threadInfo.uNumberingSchema;
				if (uNumberingSchema != m_uCurrentNumberingSchema)
				{
					return;
				}
				if (m_LoadedEntries.Count == 0)
				{
					m_bLogHasNoRows = true;
				} else if (isEnd)
				{
					this.SetKnownEndOfData(threadInfo.bookmarkReference);
					this.UpdateLogTimestampRange(m_LoadedEntries.knownEOD.timestamp(), false);
				} else
				{
					this.SetKnownBeginOfData(threadInfo.bookmarkReference);
					this.UpdateLogTimestampRange(m_LoadedEntries.knownBOD.timestamp(), true);
				}
				this.InvalidateAllItems();
			} catch (Exception e)
			{
				this.ShowStandardException(
					e,
					"An error occurred while seeking to the log bounds.");
			}
		}

		private void HandleLogSeekDataEmpty(
			Object sender,
			uint uNumberingSchema)
		{
			if (this.IsDisposed)
			{
				return;			// Prevent possible obscure undefined behavior that occurs in use-after-free that can occur.
			}

			try
			{
				if (uNumberingSchema != m_uCurrentNumberingSchema)
				{
					return;
				}
				m_bLogHasNoRows = true;

				// An empty log stops all reading by switching the task to noop.
				m_InterfaceReadThreadTask = LogReaderThreadInfo.ETask.eTaskNoop;
				m_InterfaceReadThreadTime = null;

				InvalidateAllItems();
			} catch (Exception e)
			{
				this.ShowStandardException(
					e,
					"An error occurred while seeking to the log bounds.");
			}
		}

		private void HandleLogDisplayString(Object sender, string message,
			MessageBoxIcon icon, MessageBoxButtons buttons)
		{
			MessageBox.Show(message, "PELMEDEX Log Viewer", buttons, icon);
		}
		#endregion
		#region Refresh Logic
		/// <summary>
		/// Reloads topics and context attributes, then seeks to the last entry for the end time,
		/// then reopens loading past the old end.
		/// </summary>
		private void do_post_refresh_tasks()
		{
			// First, get an updated set of topic counts
			try
			{
				m_logTopics.Clear();
				uint max = m_rawLogFile.topic_count();
				TraceTopic tt;

				for (uint i = 0; i < max; i++)
				{
					tt = new TraceTopic();
					// Indexes that return false are skipped, so m_logTopics can hold fewer than
					// topic_count entries.
					bool found = m_rawLogFile.topic_at_idx(i,tt);

					if (found)
					{
						m_logTopics.Add(new Topic(tt.subsystem_name(), tt.topic_name(), tt.topic_hash()));
					}
				}

				// Do the same for context attributes.
				m_logContextAttributeDefs.Clear();
				max = m_rawLogFile.context_attribute_count();

				for (uint i = 0; i < max; i++)
				{
					BinLogContextAttribute ca = m_rawLogFile.context_attribute_at_idx(i);
					if (ca.valid())
					{
						m_logContextAttributeDefs.Add(ca);
					}
				}

				try
				{
					// Finally, do another seek of the end to get a better timestamp for the log end, 
					// if it had an ending timestamp in it..
					LogMessage seekMessage = new LogMessage();
					ReaderControl seekControl = new ReaderControl();
					// A failure here is reported on its own, and the rest of the refresh still
					// runs.
					bool seekDone = m_rawLogFile.seek_last(seekMessage, seekControl);
					if (seekDone)
					{
						m_tmWholeLogEnd = new MessageTimestamp(seekMessage.timestamp());
						UpdateLogTimestampRange(m_tmWholeLogEnd, false);
					}
				}
				catch(Exception exc)
				{
					ShowStandardException(exc, "The log was refreshed but the seek operation to discover the ending timestamp failed.");
				}

				m_bLogHasNoRows = false;

				// This will force the next seek to be allowed to happen.
				m_LoadedEntries.knownEOD = null;

				if (m_LoadedEntries.Count == 0)
				{
					InvalidateAllItems();
				}
				else
				{
					// Wake up the last item to cause a read attempt just past it, if there are items.
					InvalidateItem(m_LoadedEntries.back(), 1);
				}
			}
			catch (Exception e)
			{
				ShowStandardException(e, "An error occurred while refreshing the log.");
			}
		}

		#endregion
	}
}
