using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer{
    partial class LogWindow
    {
        /// <summary>
        /// For copying to the clipboard
        /// registers the HTML clipboard
        /// format.
        /// </summary>
        private static uint HTML_CLIPBARD_FORMAT = RegisterClipboardFormatA("HTML Format");

        /// <summary>
        /// For copying to the clipboard
        /// registers the log-viewer
        /// custom time target format.
        /// </summary>
        private static uint TIMEJUMP_CLIPBARD_FORMAT = RegisterClipboardFormatA("PELMEDEX Log Viewer Time Target");

        /// <summary>
        /// Definition of message stream bookmarks.
        /// </summary>
        internal abstract class SpecialLogMessage
        {
            public abstract bool is_loaded(MessageCache loadedEntries);
            public abstract bool needs_leading_entry(MessageCache loadedEntries);
            public abstract bool needs_trailing_entry(MessageCache loadedEntries);
        }

        /// <summary>
        /// An object that has been forced
        /// load relative to some anchor.
        /// </summary>
        internal class SpecialLogMessageRelativeLoaded : SpecialLogMessage
        {
            int m_relativeOffest;
            LogMessage m_relativeMsg;
            public SpecialLogMessageRelativeLoaded(LogMessage relativeMessage, int relativeOffset = 0)
            {
                // construct from an anchor message and an optional offset around it.
                m_relativeMsg = relativeMessage;
                m_relativeOffest = relativeOffset;
            }
            public override bool is_loaded(MessageCache loadedItems)
            {
                // just the relative message, only need to check inclusion.
                if (m_relativeOffest == 0)
                    return loadedItems.ContainsKey(m_relativeMsg);

                // for -less: check if we've loaded the beginning of the log, or
                // enough stuff below the anchor
                if (m_relativeOffest < 0)
                {
                    if (loadedItems.IsLoadedBOD)
                        return true;
                    int nBelow = loadedItems.count_below(m_relativeMsg);
                    return nBelow >= -m_relativeOffest;
                }

                // for +more: check if we've loaded the end of the log, or
                // enough stuff above the anchor.
                else
                {
                    if (loadedItems.IsLoadedEOD)
                        return true;
                    int nAbove = loadedItems.count_above(m_relativeMsg);
                    return nAbove >= m_relativeOffest;
                }
            }

            /// <summary>
            /// Determines if we need to load below the current block to satisy our
            /// bookmarking contract.
            /// </summary>
            /// <param name="loadedEntries">the currently loaded cache</param>
            public override bool needs_leading_entry(MessageCache loadedEntries)
            {
                if (!loadedEntries.ContainsKey(m_relativeMsg))
                {
                    // anchor is below what we have loaded
                    MessageTimestamp startOfLoaded = loadedEntries.front().timestamp();

                    // doesn't matter if we have load on either side of anchor, all that
                    // matters is that we need to walk forward into the loaded space to 
                    // see [possibly] relative messages.
                    return !startOfLoaded.is_less_than(m_relativeMsg.timestamp());
                }
                else if (m_relativeOffest < 0)
                {
                    // +less N, beyond the end of what's loaded?
                    if (loadedEntries.IsLoadedBOD)
                        return false;

                    // need to make sure that we can count back enough messages.
                    int nBelow = loadedEntries.count_below(m_relativeMsg);
                    return nBelow < -m_relativeOffest;
                }
                return false;
            }

            /// <summary>
            /// Determines if we need to load after the current block to satisy our
            /// bookmarking contract.
            /// </summary>
            /// <param name="loadedEntries">the currently loaded cache</param>
            public override bool needs_trailing_entry(MessageCache loadedEntries)
            {
                if (!loadedEntries.ContainsKey(m_relativeMsg))
                {
                    // anchor is beyond the upper sie of what we have loaded
                    MessageTimestamp endOfLoaded = loadedEntries.back().timestamp();

                    // doesn't matter if we have load on either side of anchor, all that
                    // matters is that we need to walk forward into the loaded space to 
                    // see [possibly] relative messages.
                    return !endOfLoaded.is_greater_than(m_relativeMsg.timestamp());
                }
                else if (m_relativeOffest > 0)
                {
                    // +less N, beyond the end of what's loaded?
                    if (loadedEntries.IsLoadedEOD)
                        return false;

                    // need to make sure that we can count back enough messages.
                    int nAbove = loadedEntries.count_above(m_relativeMsg);
                    return nAbove < m_relativeOffest;
                }
                return false;
            }
            public override string ToString()
            {
                return string.Format("relative: {0} {1}",
                    m_relativeMsg.expand_format_message(),
                    (m_relativeOffest == 0)?string.Empty : m_relativeOffest.ToString()
                    );
            }
        };
        
        /// <summary>
        /// Special case bookmark object for "load to the end of the log only".
        /// </summary>
        internal class SpecialLogMessageEndLoaded : SpecialLogMessage
        {
            public override bool is_loaded(MessageCache loadedItems)
            {
                return loadedItems.IsLoadedEOD;
            }
            /// <summary>
            /// Reports if loading from the beginning of the log is required; for this
            /// type of bookmark object, the answer is never.
            /// </summary>
            public override bool needs_leading_entry(MessageCache loadedEntries)
            {
                return false;
            }
            public override bool needs_trailing_entry(MessageCache loadedEntries)
            {
                return !loadedEntries.IsLoadedEOD;
            }
            public override string ToString()
            {
                return "end-of-log";
            }
        };

        /// <summary>
        /// Special case bookmark object for load to the beginning of the log only.
        /// </summary>
        internal class SpecialLogMessageBeginLoaded : SpecialLogMessage
        {
            public override bool is_loaded(MessageCache loadedItems)
            {
                return loadedItems.IsLoadedBOD;
            }
            public override bool needs_leading_entry(MessageCache loadedEntries)
            {
                return !loadedEntries.IsLoadedBOD;
            }
            public override bool needs_trailing_entry(MessageCache loadedEntries)
            {
                return false;
            }
            public override string ToString()
            {
                return "begin-of-log";
            }
        };
        
        /// <summary>
        /// Ensures that a particular timestamp is loaded
        /// in the log viewer.
        /// </summary>
        internal class SpecialLogMessageTimeLoaded : SpecialLogMessage
        {
            MessageTimestamp m_timestamp;
            public SpecialLogMessageTimeLoaded(MessageTimestamp timestamp)
            {
                m_timestamp = timestamp;
            }
            public override bool is_loaded(MessageCache loadedItems)
            {
                return (!needs_leading_entry(loadedItems)) &&
                    (!needs_trailing_entry(loadedItems));
            }
            public override bool needs_leading_entry(MessageCache loadedEntries)
            {
                // if nothing is loaded, just say yes
                if (loadedEntries.Count == 0)
                    return true;

                // if we've already loaded all the way to the bottom
                // we're done
                if (loadedEntries.IsLoadedBOD)
                    return false;

                // otherwise, need to make sure we've loaded to a point
                // below where our target is.
                if (m_timestamp.is_less_than(loadedEntries.front().timestamp()))
                    return true;
                return false;
            }
            public override bool needs_trailing_entry(MessageCache loadedEntries)
            {
                // if nothing is loaded, just say yes
                if (loadedEntries.Count == 0)
                    return true;

                // if we've already loaded all the way to end, we're done
                if (loadedEntries.IsLoadedEOD)
                    return false;

                // otherwise, need to make sure we've loaded to a point
                // beyond where our target is.
                if (m_timestamp.is_greater_than(loadedEntries.back().timestamp()))
                    return true;
                return false;
            }
            public override string ToString()
            {
                return string.Format("timestamp: {0}", Helpers.timestamp_as_string(m_timestamp, 0, true));
            }
        };



        [System.Flags]
        private enum CopyClipboardFlags
        {
            TypeSimple = 0x1,
            TypeRich = 0x2,
            TypeHTML = 0x4,
            TypeCSV = 0x8,
            TypeTimeTarget = 0x10,
            TypeFormatText = 0x20
        }

        private void CopySelectedItemsToClipboard(CopyClipboardFlags flags)
        {
            if (m_SelectedItems.is_empty())
                return;
            Exception copyException = null;
            for (int n = 0; n < 3; ++n)
            {
                try
                {
                    DataObject data = new DataObject();
                    if((int)(flags & CopyClipboardFlags.TypeSimple) > 0)
                        CopySelectedItemsToClipboardInFormat(data, CopyClipboardFlags.TypeSimple);
                    if((int)(flags & CopyClipboardFlags.TypeRich) >  0)
                        CopySelectedItemsToClipboardInFormat(data, CopyClipboardFlags.TypeRich);
                    if((int)(flags & CopyClipboardFlags.TypeHTML) >  0)
                        CopySelectedItemsToClipboardInFormat(data, CopyClipboardFlags.TypeHTML);
                    if((int)(flags & CopyClipboardFlags.TypeCSV) >  0)
                        CopySelectedItemsToClipboardInFormat(data, CopyClipboardFlags.TypeCSV);
                    if ((int)(flags & CopyClipboardFlags.TypeFormatText) > 0)
                        CopySelectedItemsToClipboardInFormat(data, CopyClipboardFlags.TypeFormatText);
                    CopySelectedItemsToClipboardInFormat(data, CopyClipboardFlags.TypeTimeTarget);
                    if (data.GetDataPresent(DataFormats.Html))
                        HackedSetClipboardData(data);
                    else
                        Clipboard.SetDataObject(data, true);
                }
                catch (Exception ex)
                {
                    copyException = ex;
                    // ignore and try again
                    continue;
                }
                return;
            }
            if (copyException != null)
                ShowStandardException(copyException, "There was a problem accessing the clipboard.");

        }

        private void HackedSetClipboardData(DataObject data)
        {
            if (OpenClipboard(Handle))
            {
                EmptyClipboard();
                foreach (string f in data.GetFormats())
                {
                    byte[] rawbytes = null;
                    uint clipFormat = 0;
                    if (f == DataFormats.Text)
                    {
                        rawbytes = System.Text.Encoding.ASCII.GetBytes(data.GetData(f) as string);
                        clipFormat = 1;
                    }
                    else if (f == DataFormats.UnicodeText)
                    {
                        rawbytes = System.Text.Encoding.Unicode.GetBytes(data.GetData(f) as string);
                        clipFormat = CF_UNICODETEXT; 
                    }
                    else if (f == DataFormats.Html)
                    {
                        rawbytes = System.Text.Encoding.UTF8.GetBytes(data.GetData(f) as string);
                        clipFormat = HTML_CLIPBARD_FORMAT;
                    }
                    else if (f == ClipBoardDataFormat_TimestampJumpTarget)
                    {
                        rawbytes = System.Text.Encoding.Unicode.GetBytes(
                            data.GetData(f) as string);
                        clipFormat = TIMEJUMP_CLIPBARD_FORMAT;
                    }
                    if (rawbytes != null)
                    {
                        // this required for setting to the clipboard
                        IntPtr hGlobal = GlobalAlloc(GMEM_MOVEABLE, rawbytes.Length + 2);/*+2 to null term the result*/
                        if (hGlobal != IntPtr.Zero)
                        {
                            IntPtr ptr = GlobalLock(hGlobal);
                            System.Runtime.InteropServices.Marshal.Copy(rawbytes, 0, ptr, rawbytes.Length);
                            System.Runtime.InteropServices.Marshal.WriteByte(ptr, rawbytes.Length, 0);
                            System.Runtime.InteropServices.Marshal.WriteByte(ptr, rawbytes.Length + 1, 0);
                            GlobalUnlock(hGlobal);
                            SetClipboardData(clipFormat, hGlobal);
                        }
                    }
                }

                
                CloseClipboard();
            }
        }

        private void CopySelectedItemsToClipboardInFormat(DataObject data, CopyClipboardFlags format)
        {
            StringBuilder sb = new StringBuilder();
            if (format == CopyClipboardFlags.TypeRich)
            {
                // header of rtf
                int fontSize = (int)this.listView1.Font.SizeInPoints;
                sb.Append(@"{\rtf1\ansi\ansicpg1252\deff0\deflang1033\deflangfe1033" + "\r\n");
                sb.Append(generate_rtf_font_table(listView1.Font));
                sb.Append(@"{\colortbl ;\red255\green255\blue255;\red235\green234\blue219;\red215\green255\blue215;\red236\green236\blue0;\red193\green0\blue0;}" + "\r\n");
                sb.Append(@"\uc1");

                // create an extra header to identify source and context for pasting.
                sb.Append(string.Format(@"\pard\qc\f0\fs{0} Snippet from ", fontSize * 2));
                sb.Append(Helpers.escape_rtf(Helpers.log_file_name_string(m_strFileNamesWithData)));
                sb.Append(@" \par" + "\r\n");

                // create a single row table [for column header emulation]
                sb.Append(@"\trowd\trgaph10\trpaddl10\trpaddr10\trpaddfl3\trpaddfr3" + "\r\n");
                {
                    uint totalWidth = 0;
                    foreach (ColumnDef c in m_colInfo.col_definitions())
                    {
                        if ((c.m_type != (uint)ColumnManagement.EColType.eColType_Icon) && c.m_usedInCurrentLog)
                        {
                            sb.Append(string.Format(@"\clcbpat2\cellx{0}", (totalWidth + c.m_width) * 15));
                            totalWidth += c.m_width;
                        }
                    }
                }
                sb.Append(@"\pard\intbl\qc\b");

                // fill in with column headers
                foreach (ColumnDef c in m_colInfo.col_definitions())
                {
                    if ((c.m_type != (uint)ColumnManagement.EColType.eColType_Icon) && c.m_usedInCurrentLog)
                    {
                        string strHdrName = c.m_name;
                        
                        // special case for timestamp column, we'll display our effective
                        // time zone next to it.
                        if(c.m_type == (uint)ColumnManagement.EColType.eColType_Timestamp)
                            strHdrName = strHdrName + " "+ displayable_utc_offset(m_EffectiveZoneOffset);

                        sb.Append(string.Format(@"\fs{1} {0}\cell ", strHdrName, fontSize * 2));
                    }
                }
                sb.Append(@"\row" + "\r\n");


                // dump all the selected stuff as raw rich text next
                foreach (LogMessage msg in m_SelectedItems)
                {
                    CopyItemToStringBuilderRichText(msg, sb, fontSize);
                }

                // trailer of rtf
                sb.Append(@"\pard\bgdkfdiag\cfpat2\shading55295\par" + "\r\n");
                sb.Append("\r\n}");
                

                data.SetData(DataFormats.Rtf, true, sb.ToString());
                return;
            } // end of rtf stuff
            else if (format == CopyClipboardFlags.TypeHTML)
            {
                // html clipboard format needs a bunch of stuff on front
                // 81 is exactly the size of all the header stuff preceeding the fragment.
                // don't change this
                int htmlFontSize = font_points_to_html_size((int)this.listView1.Font.SizeInPoints);
                sb.Append("Version:0.9\r\n");
                sb.Append("StartHTML:-1\r\n");
                sb.Append("EndHTML:-1\r\n");
                sb.Append("StartFragment:81\r\n");
                sb.Append("EndFragment:0000000000\r\n");
                sb.Append("<!--StartFragment-->\r\n");

                // build the preamble, legitimate html, excluding the header crap
                sb.Append("<html><head><title>Snippet from ");
                sb.Append(Helpers.escape_html(Helpers.log_file_name_string(m_strFileNamesWithData)));
                sb.Append("</title>\r\n");
                sb.Append("<meta name='GENERATOR' content='text/html; charset=UTF-16'>\r\n</head>\r\n");
                sb.Append("<body>\r\n<table border='0' cellspacing='1' cellpadding='1' bgColor='#ece9d8'>\r\n<caption>Snippet from ");
                sb.Append(Helpers.escape_html(Helpers.log_file_name_string(m_strFileNamesWithData)));
                sb.Append("</caption>\r\n");

                // column headers first
                sb.Append("<tr bgColor='#ebeadb'>");
                foreach (ColumnDef c in m_colInfo.col_definitions())
                {
                    if ((c.m_type != (uint)ColumnManagement.EColType.eColType_Icon) && c.m_usedInCurrentLog)
                    {
                        string strHdrName = c.m_name;
                        if(c.m_type == (uint)ColumnManagement.EColType.eColType_Timestamp)
                            strHdrName = strHdrName + " "+ displayable_utc_offset(m_EffectiveZoneOffset);
                        sb.Append(string.Format("<th align='center'><font size='{1}' face='{2}'>{0}</font></th>", strHdrName, htmlFontSize, listView1.Font.Name.ToLowerInvariant()));
                    }
                }
                sb.Append("</tr>");

                // now do html stuff.
                foreach (LogMessage msg in m_SelectedItems)
                {
                    CopyItemToStringBuilderHtmlTable(msg, sb, htmlFontSize, listView1.Font.Name.ToLowerInvariant());
                }

                // build trailing
                sb.Append("\r\n\t\t</table><br/>\r\n\t</body>\r\n</html>\r\n");
                sb.Append("<!--EndFragment-->\r\n");

                // now go back and fix up the ending offset (in utf-8 bytes)..
                sb.Replace("0000000000", (System.Text.Encoding.UTF8.GetByteCount(sb.ToString()) - 20).ToString("0000000000"), 69, 15);

                data.SetData(DataFormats.Html, true, sb.ToString());
                return;
            } // end of html stuff
            else if (format == CopyClipboardFlags.TypeSimple)
            {
                foreach (LogMessage msg in m_SelectedItems)
                {
                    CopyItemToStringBuilderSimpleText(msg, sb);
                }
                data.SetData(DataFormats.UnicodeText, true, sb.ToString());
                return;
            } // end of simple text stuff
            else if (format == CopyClipboardFlags.TypeCSV)
            {
                bool bFirstHdr = true;
                foreach (ColumnDef c in m_colInfo.col_definitions())
                {
                    if (c.m_usedInCurrentLog)
                    {
                        if (!bFirstHdr)
                            sb.Append(",");
                        bFirstHdr = false;
                        string strHdrName = c.m_name;
                        if(c.m_type == (uint)ColumnManagement.EColType.eColType_Timestamp)
                            strHdrName = strHdrName + " "+ displayable_utc_offset(m_EffectiveZoneOffset);
                        sb.Append(strHdrName);
                    }
                }
                sb.Append("\r\n");
                foreach (LogMessage msg in m_SelectedItems)
                {
                    CopyItemToStringBuilderCsvText(msg, sb);
                }
                data.SetData(DataFormats.UnicodeText, true, sb.ToString());
                return;
            } // end of csv stuff
            else if (format == CopyClipboardFlags.TypeFormatText)
            {
                bool bFirst = true;
                foreach(LogMessage msg in m_SelectedItems)
                {
                    if(!bFirst)
                        sb.Append("\r\n");
                    bFirst = false;
                    CopyItemToStringBuilderFormatText(msg, sb);
                }
                data.SetData(DataFormats.UnicodeText, true, sb.ToString());

            }
            else if ((format == CopyClipboardFlags.TypeTimeTarget) &&
                     (m_SelectedItems.Count > 0))
            {
                // put into appropriate text format..
                MessageTimestamp t = m_SelectedItems[0].timestamp();
                sb.Append(Helpers.timestamp_as_string(t, 0, true));
                data.SetData(ClipBoardDataFormat_TimestampJumpTarget, false, sb.ToString());
            }
        }

        /// <summary>
        /// Maps a font size in points onto the html font size scale (1-7).
        /// </summary>
        private int font_points_to_html_size(int fontSizeInPoints)
        {
            if (fontSizeInPoints <= 8)
                return 1;
            if (fontSizeInPoints <= 9)
                return 2;
            if (fontSizeInPoints <= 10)
                return 3;
            if (fontSizeInPoints <= 12)
                return 4;
            if (fontSizeInPoints <= 16)
                return 5;
            if (fontSizeInPoints <= 28)
                return 6;
            return 7;
        }

        /// <summary>
        /// Formats a zone offset (minutes behind utc) for display in a column header.
        /// </summary>
        private string displayable_utc_offset(int offset)
        {
            if (offset == 0)
                return "(UTC)";
            if (offset >= 0)
            {
                TimeSpan behind = new TimeSpan(0, offset, 0);
                return string.Format("(UTC-{0}:{1})", behind.Hours.ToString("D2"), behind.Minutes.ToString("D2"));
            }
            TimeSpan ahead = new TimeSpan(0, -offset, 0);
            return string.Format("(UTC+{0}:{1})", ahead.Hours.ToString("D2"), ahead.Minutes.ToString("D2"));
        }

        /// <summary>
        /// Builds the rtf font table for the given font, using the
        /// pitch and family reported by the font's outline metrics.
        /// </summary>
        private string generate_rtf_font_table(Font font)
        {
            string strFamily, strPitch, strName, strCharset;
            byte pitchAndFamily = 0;
            using (Graphics g = Graphics.FromHwnd(listView1.Handle))
            {
                IntPtr hdc = g.GetHdc();
                IntPtr hFont = font.ToHfont();
                IntPtr hOldFont = SelectObject(hdc, hFont);
                int cbSize = GetOutlineTextMetrics(hdc, 0, IntPtr.Zero);
                if (cbSize > 0)
                {
                    IntPtr pMetrics = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(cbSize);
                    System.Runtime.InteropServices.Marshal.WriteInt32(pMetrics, cbSize);
                    cbSize = GetOutlineTextMetrics(hdc, cbSize, pMetrics);
                    if (cbSize != 0)
                    {
                        TEXTMETRIC_PLUS_CB metrics = (TEXTMETRIC_PLUS_CB)System.Runtime.InteropServices.Marshal.PtrToStructure(pMetrics, typeof(TEXTMETRIC_PLUS_CB));
                        pitchAndFamily = metrics.tmPitchAndFamily;
                    }
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pMetrics);
                }
                SelectObject(hdc, hOldFont);
                DeleteObject(hFont);
                g.ReleaseHdc();
            }

            // font family lives in the high nibble
            switch (pitchAndFamily & 0xF0)
            {
                case 0x10:
                    strFamily = @"\froman";
                    break;
                case 0x20:
                    strFamily = @"\fswiss";
                    break;
                case 0x30:
                    strFamily = @"\fmodern";
                    break;
                case 0x40:
                    strFamily = @"\fscript";
                    break;
                case 0x50:
                    strFamily = @"\fdecor";
                    break;
                default:
                    strFamily = string.Empty;
                    break;
            }

            // low bit set means a variable pitch font
            if ((pitchAndFamily & 0x01) > 0)
                strPitch = @"\fprq2";
            else
                strPitch = @"\fprq1";

            strName = string.Format(" {0};", font.Name);
            strCharset = string.Format(@"\fcharset{0}", font.GdiCharSet);

            StringBuilder sb = new StringBuilder();
            sb.Append(@"{\fonttbl{\f0");
            sb.Append(strFamily);
            sb.Append(strPitch);
            sb.Append(strCharset);
            sb.Append(strName);
            sb.Append("}}\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// Suspends or resumes repainting of the window; on resume
        /// the window and list are repainted.
        /// </summary>
        private void LockWindowUpdate(bool lockIt)
        {
            m_lockWindowUpdate = lockIt;
            if (!m_lockWindowUpdate)
            {
                this.Invalidate();
                listView1.Invalidate();
                this.Update();
            }
        }

        private delegate void ApplySavedSnapshotHandler(LogWindowSnapshot snapshot);

        private delegate void LogLookupReaderThreadInfoHandler(object sender, LogReaderThreadInfo info);
        private delegate void LogDisplayStringHandler(object sender, string message, MessageBoxIcon icon, MessageBoxButtons buttons);
        private delegate void WindowsActivatedHelperHandler(int index);

        private delegate void LogSeekDataEmptyHandler(object sender, uint uNumberingSchema);

        private delegate void LogSeekDataReady3Handler(
                                    object sender,
                                    LogReaderThreadInfo threadInfo,
                                    LogMessage Msg);

        private delegate void LogSeekDataBoundsHandler(
                                    object sender,
                                    LogReaderThreadInfo threadInfo);

        private class OpenLogParams
        {
            public MDIMainForm mainForm = null;
            public Exception exception = null;
        }


        private delegate void HeaderColumnReorderdHandler(int oldIndex, int newIndex);

        private class WorkerThreadThreadParams
        {
            public ILogReader logReader;
            public System.Threading.ManualResetEvent hWakeUp, hExitThread;
            public ReaderControl readerControl;
        }

        /// <summary>
        /// structure used to returned outline text, contains textmetrics
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public struct TEXTMETRIC_PLUS_CB
        {
            public int cb;
            //have to duplicate TEXTMETRIC struc
            public int tmHeight;
            public int tmAscent;
            public int tmDescent;
            public int tmInternalLeading;
            public int tmExternalLeading;
            public int tmAveCharWidth;
            public int tmMaxCharWidth;
            public int tmWeight;
            public int tmOverhang;
            public int tmDigitizedAspectX;
            public int tmDigitizedAspectY;
            public char tmFirstChar;
            public char tmLastChar;
            public char tmDefaultChar;
            public char tmBreakChar;
            public byte tmItalic;
            public byte tmUnderlined;
            public byte tmStruckOut;
            public byte tmPitchAndFamily;
            public byte tmCharSet;
        }

        [System.Flags]
        internal enum InvalidateFlags
        {
            /// <summary>
            /// none
            /// </summary>
            FLAG_NO_INVALIDATE = 0,
            /// <summary>
            /// invalidate
            /// </summary>
            FLAG_INVALIDATE = 0x1,
        };

        internal class AddFilterMenuItem : ToolStripMenuItem
        {
            public ILogFilter filterCriteria;
        }

        private class SearchMsgTypeToolStripMenuItem : ToolStripMenuItem
        {
            public EUserMsgSubtype m_msgType;
            public FilteredReader.EScanDirection m_direction;

            /// <summary>
            /// Creates the thing!
            /// </summary>
            /// <param name="text">text to display on item</param>
            /// <param name="image">the image to draw in an edit region</param>
            /// <param name="onClick">the event handler to attach to click</param>
            public SearchMsgTypeToolStripMenuItem(string text, Image image, EventHandler onClick, EUserMsgSubtype msgType, FilteredReader.EScanDirection direction)
                : base(text, image, onClick)
            {
                m_msgType = msgType;
                m_direction = direction;
                ImageTransparentColor = Color.Cyan;
                this.Name = msgType.ToString();
            }
            /// <summary>
            /// Creates the thing!
            /// </summary>
            /// <param name="text">text to display on item</param>
            /// <param name="image">the image to draw in an edit region</param>
            /// <param name="onClick">the event handler to attach to click</param>
            public SearchMsgTypeToolStripMenuItem(string text, Image image, EventHandler onClick, EUserMsgSubtype msgType, FilteredReader.EScanDirection direction, bool checkOn)
                : base(text, image, onClick)
            {
                m_msgType = msgType;
                m_direction = direction;
                ImageTransparentColor = Color.Cyan;
                this.Name = msgType.ToString();
                Checked = checkOn;
            }
        };

        internal class ForceRangeLoad : IDisposable
        {
            LogWindow m_ownerWindow;
            public ForceRangeLoad(LogWindow ownerWindow, SpecialLogMessage firstBookmark)
                : this(ownerWindow, firstBookmark, null, null)
            {
            }
            public ForceRangeLoad(LogWindow ownerWindow,
                                  SpecialLogMessage firstBookmark,
                                  SpecialLogMessage secondBookmark)
                : this(ownerWindow, firstBookmark, secondBookmark, null)
            {
            }
            public ForceRangeLoad(LogWindow ownerWindow,
                                  SpecialLogMessage firstBookmark,
                                  SpecialLogMessage secondBookmark,
                                  SpecialLogMessage thirdBookmark)
            {
                m_ownerWindow = ownerWindow;
                if (firstBookmark != null)
                    m_ownerWindow.m_forcedItems.Add(firstBookmark);
                if (secondBookmark != null)
                    m_ownerWindow.m_forcedItems.Add(secondBookmark);
                if (thirdBookmark != null)
                    m_ownerWindow.m_forcedItems.Add(thirdBookmark);

                // wake up the background thread if its asleep
                m_ownerWindow.m_workerThreadWakeUp.Set();
            }
            public bool WaitForRangeToLoad()
            {
                range_wait_dialog rw = new range_wait_dialog();
                rw.set_cache(m_ownerWindow.m_LoadedEntries);
                rw.set_range(m_ownerWindow.m_forcedItems);
                DialogResult dr = rw.ShowDialog(m_ownerWindow);
                return dr == DialogResult.OK;
            }
            public void Dispose()
            {
                // release the lock
                m_ownerWindow.m_forcedItems.Clear();
            }
        };
    }
}
