/*
 * Shared static helpers for the log viewer. They convert log timestamps to display text and parse
 * user-typed dates and times back, clean up and shorten strings and paths, and escape text for
 * RTF, CSV, HTML and XML output. They also find log, preference and executable locations on disk,
 * set the Windows file association and column-header images through native calls, and simplify and
 * merge filter trees. The class keeps no mutable state; apart from the registry and file system,
 * the only shared data are constants and two compiled regular expressions. The parsers and
 * formatters are built as pairs, so text written by timestamp_as_string can be read back by
 * string_as_timestamp with the same UTC offset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Reflection;
using Microsoft.Win32;

namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// A holder for static methods, constants and small nested helper types; nothing in it needs an
    /// instance.
    /// </summary>
    class Helpers
    {
        /// <summary>
        /// A disposable guard meant for a using block: the constructor leaves the cursor alone, and
        /// Dispose sets the control's cursor back to Cursors.Default unless defuse was called
        /// first.
        /// </summary>
        internal class ScopedSetCursorBackToDefault : IDisposable
        {
            /// <summary>
            /// Keeps the control and arms the guard; the caller sets the busy cursor itself before
            /// or after creating the guard.
            /// </summary>
            public ScopedSetCursorBackToDefault(Control control)
            {
                m_control = control;
                m_fused = true;
            }

            /// <summary>
            /// Disarms the guard, so that disposal leaves whatever cursor the control has at that
            /// moment.
            /// </summary>
            public void defuse()
            {
                m_fused = false;
            }

            /// <summary>
            /// Runs at the end of the using block, including when an exception leaves it, so an
            /// armed guard restores the default cursor on every exit path.
            /// </summary>
            public void Dispose()
            {
                if (m_fused)
                {
                    m_control.Cursor = Cursors.Default;
                }
            }

            private Control m_control = null;
            private bool m_fused = false;
        }

        /// <summary>
        /// A plain mutable pair of strings; both parts are null after the default constructor.
        /// </summary>
        internal class StringPair
        {
            public StringPair()
            {
                m_first = null;
                m_second = null;
            }

            public StringPair(string first, string second)
            {
                m_first = first;
                m_second = second;
            }

            public string First
            {
                get { return m_first; }
                set { m_first = value; }
            }

            public string Second
            {
                get { return m_second; }
                set { m_second = value; }
            }

            private string m_first = null;
            private string m_second = null;
        };

        /// <summary>
        /// Column budget per line for WrapWords. The limit there is multiplied by the current line
        /// number and compared with the whole accumulated text, not with the current line alone.
        /// </summary>
        const int m_maxWidth = 80;

        /// <summary>
        /// Upper and lower bounds for raw m_TimeValue values. The minimum of zero is also the value
        /// the timestamp parsers below return when parsing fails.
        /// </summary>
        internal const ulong I3_MAX_TIME_VALUE = 2539555200000000000UL;
        internal const ulong I3_MIN_TIME_VALUE = 0UL;

        /// <summary>
        /// Native shell routine that shortens a path to at most cchMax characters by putting an
        /// ellipsis in place of the middle directories; EllipsesifyPath calls it only on Win32NT.
        /// </summary>
        [DllImport("shlwapi.dll", CharSet=CharSet.Auto)]
        static extern bool PathCompactPathEx(StringBuilder pszOut, string pszSrc, int cchMax, int dwFlags);

        #region Interop

        #region BringWindowToTop

        /// <summary>
        /// Native call reached only through BestEffortBringWindowToTop, which guards it by platform
        /// and swallows failures.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "BringWindowToTop")]
        static extern bool InteropBringWindowToTop(IntPtr hWnd);

        #endregion BringWindowToTop

        #endregion Interop

        internal static string make_decorated_module_version_part(char separator)
        {
            try
            {
                System.Reflection.Assembly uiAssembly = System.Reflection.Assembly.GetAssembly(typeof(Helpers));
                System.Diagnostics.FileVersionInfo versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(uiAssembly.Location);
                if (versionInfo == null)
                {
                    return String.Format("?{0}?", separator);
                }
                System.Version version = new System.Version(versionInfo.FileVersion);
                return String.Format("{0}{1}{2}", version.Major, separator, version.Minor);
            }
            catch (System.Exception)
            {
                return String.Format("?{0}?", separator);
            }
        }

        /// <summary>
        /// Adds the version part to a module name, so "foo" with file version 4.2 becomes
        /// "foo-w32r-4-2.dll". The exe variant below differs only in the extension and is what
        /// get_snipper_exe searches for.
        /// </summary>
        internal static string make_decorated_module_library_name(string moduleName)
        {
            return String.Format("{0}-w32r-{1}.dll", moduleName, make_decorated_module_version_part('-'));
        }

        internal static string make_decorated_module_exe_name(string moduleName)
        {
            return String.Format("{0}-w32r-{1}.exe", moduleName, make_decorated_module_version_part('-'));
        }

        // STATIC CONVENIENCE METHODS:
        internal static string timestamp_as_string(ulong timevalue, int iOffsetFromUTC, bool bIncludeDay)
        {
            // Wraps the raw value in an AbsoluteTime so that both overloads share one formatting
            // path.
            AbsoluteTime tmp = new AbsoluteTime();
            tmp.m_TimeValue = timevalue;
            return timestamp_as_string(tmp, iOffsetFromUTC, bIncludeDay);
        }

        /// <summary>
        /// Formats a time as local wall-clock text with a nanosecond-style fraction. The seconds
        /// come from the FILETIME conversion shifted by -iOffsetFromUTC minutes, and the fraction
        /// is the low nine decimal digits of m_TimeValue. string_as_timestamp adds the same offset
        /// back, so the two functions round-trip.
        /// </summary>
        internal static string timestamp_as_string(AbsoluteTime timestamp, int iOffsetFromUTC, bool bIncludeDay)
        {
            string strFinalResult = String.Empty;
            System.DateTime baseDateTime = System.DateTime.FromFileTimeUtc((long)timestamp.as_filetime_value());
            // The trailing '.' is a literal in a custom DateTime format, so the fraction appended
            // below follows it directly.
            string format = bIncludeDay ? "yyyy-MM-dd HH:mm:ss." : "HH:mm:ss.";
            strFinalResult = baseDateTime.AddMinutes(-(double)iOffsetFromUTC).ToString(format);

            // Left-pads the sub-second remainder to exactly nine digits: a remainder of 5 becomes
            // "000000005", and 123456700 stays "123456700".
            ulong remainder = timestamp.m_TimeValue % 1000000000ul;
            String sTimePost = String.Format("000000000{0}", remainder);
            sTimePost = sTimePost.Substring(sTimePost.Length - 9);
            // Drops one pair of trailing zeros only, so "123456700" becomes "1234567" and a zero
            // remainder prints as "0000000"; the fraction is never shorter than seven digits.
            if (sTimePost.EndsWith("00"))
                sTimePost = sTimePost.Substring(0, sTimePost.Length - 2);

            return strFinalResult + sTimePost;
        }

        /// <summary>
        /// Appends the sequence id after an underscore, padded to at least four digits, so id 7
        /// prints as "..._0007". The ref overload of string_as_timestamp splits on that underscore
        /// to parse it back.
        /// </summary>
        internal static string timestamp_as_string(MessageTimestamp timestamp, int iOffsetFromUTC, bool bIncludeDay)
        {
            return String.Format("{0}_{1:D4}",
                timestamp_as_string(timestamp.m_time, iOffsetFromUTC, bIncludeDay),
                timestamp.m_sequenceId
                );
        }

        /// <summary>
        /// Parses "yyyy-MM-dd HH:mm:ss.fffffffff"-style text back to a raw time value, treating the
        /// text as local time at iOffsetFromUTC. The text must split into exactly seven numeric
        /// parts on any of : . space - @ and pass the range checks. Any other input, including an
        /// exception from conversion or from DateTime for a day such as Feb 31, returns 0.
        /// </summary>
        internal static ulong string_as_timestamp(string str, int iOffsetFromUTC)
        {
            try
            {
                // For example, "2020-03-04 05:06:07.123" splits into 2020, 03, 04, 05, 06, 07 and
                // 123.
                string[] split = str.Split(new char[] { ':', '.', ' ', '-', '@' });
                if (split.Length == 7)
                {
                    int[] iVals = new int[7];
                    iVals[0] = Convert.ToInt32(split[0]);
                    iVals[1] = Convert.ToInt32(split[1]);
                    iVals[2] = Convert.ToInt32(split[2]);
                    iVals[3] = Convert.ToInt32(split[3]);
                    iVals[4] = Convert.ToInt32(split[4]);
                    iVals[5] = Convert.ToInt32(split[5]);
                    iVals[6] = Convert.ToInt32(split[6]);

                    // Sanity check the results:
                    if (iVals[0] >= 1900 && iVals[0] <= 3038 &&
                        iVals[1] >= 1 && iVals[1] <= 12 &&
                        iVals[2] >= 1 && iVals[2] <= 31 &&
                        iVals[3] >= 0 && iVals[3] <= 23 &&
                        iVals[4] >= 0 && iVals[4] <= 59 &&
                        iVals[5] >= 0 && iVals[5] <= 59 &&
                        iVals[6] >= 0 && iVals[6] <= 999999999)
                    {
                        // Milliseconds are left at zero; the fraction is added at full nine-digit
                        // precision after the FILETIME conversion.
                        System.DateTime tmpDateTime = new DateTime(iVals[0], iVals[1], iVals[2], iVals[3], iVals[4], iVals[5], 0, DateTimeKind.Utc);
                        // Adding the offset is the inverse of the subtraction in
                        // timestamp_as_string, which turns the local text back into UTC.
                        tmpDateTime = tmpDateTime.AddMinutes(iOffsetFromUTC);
                        long fileTimeUTC = tmpDateTime.ToFileTimeUtc();
                        ulong time = norsavio_interop.as_nsec_from_filetime((ulong)fileTimeUTC);
                        // Pads the fraction on the right to nine digits, so ".123" means 123000000
                        // and not 123: the fraction digits are read as a decimal part, not as a
                        // count.
                        String fracPart = String.Format("{0}000000000", split[6]).Substring(0, 9);
                        time += Convert.ToUInt64(fracPart);
                        return time;
                    }
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Parses text written by the MessageTimestamp overload of timestamp_as_string. Everything
        /// after the first '_' is the sequence id, and text without an underscore gets id 0. If the
        /// id can't be parsed, both fields are zeroed. If the time part alone fails, the sequence
        /// id is kept and the time is 0, because the inner parser returns 0 rather than throwing.
        /// </summary>
        internal static void string_as_timestamp(string str, int iOffsetFromUTC, ref MessageTimestamp timeOut)
        {
            try
            {
                // parse the sequence Id off the end
                uint seqId = 0;
                string processString = str;
                int underscoreIndex = str.IndexOf('_');
                if (underscoreIndex > -1)
                {
                    seqId = Convert.ToUInt32(str.Substring(underscoreIndex + 1));
                    processString = str.Substring(0, underscoreIndex);
                }
                timeOut.m_sequenceId = seqId;

                timeOut.m_time.m_TimeValue = string_as_timestamp(processString, iOffsetFromUTC);
            }
            catch (Exception)
            {
                timeOut.m_sequenceId = 0;
                timeOut.m_time.m_TimeValue = 0;
            }
        }

        /// <summary>
        /// Flattens text to one line by turning each '\n' into a space, for single-line rendering.
        /// Any '\r' is left in place. The first IndexOf lets text without newlines come back
        /// unchanged without allocating a builder.
        /// </summary>
        internal static string replace_newlines_for_rendering(String input)
        {
            int index = input.IndexOf('\n');
            if (index == -1)
            {
                return input;
            }

            StringBuilder output = new StringBuilder();
            int iBasePos = 0;
            for (; ; )
            {
                if (index == -1)
                {
                    output.Append(input.Substring(iBasePos));
                    break;
                }
                output.Append(input.Substring(iBasePos, index - iBasePos));
                output.Append(" ");
                iBasePos = index + 1;
                // Limits the work on very long multi-line text: once a newline past position 4096
                // has been consumed, the rest is cut and "..." appended. The check runs only after
                // a newline, so a single long line with no newline is returned whole.
                if (iBasePos > 4096)
                {
                    output.Append("...");
                    break;
                }
                index = input.IndexOf('\n', iBasePos);
            }
            return output.ToString();
        }

        internal static string WrapWords(string actualText)
        {
            string[] s = actualText.Split(' ');
            string currentString = string.Empty;
            int lineno = 1;
            foreach (string str in s)
            {
                //Keep appending words to the currentString till it reaches
                //the maximum allowa ble width      
                if (currentString.Length + str.Length > m_maxWidth * lineno)
                {
                    //If the width goes beyond the maxWidth set
                    //the current line to last word encountered
                    //and append the next text to the new lines
                    currentString = currentString + "\n" + str;
                    lineno++;
                }
                else
                {
                    currentString = currentString + ' ' + str;
                }
            }
            return currentString.Trim();
        }

        /// <summary>
        /// Copies a file while converting bare LF line ends to CRLF and leaving existing CRLF pairs
        /// alone, optionally prefixing each line with "N:". The file is read in 512-byte chunks,
        /// and each chunk is scanned for LF bytes. For example, "a\nb" becomes "1:a\r\n2:b" when
        /// numbering is on. A final line without an LF still gets its prefix, and a trailing LF
        /// leaves a dangling prefix after it.
        /// </summary>
        internal static void unix_to_dos(string sourceFile, string targetFile, bool insertLineNumbers)
        {
            using (BinaryReader br = new BinaryReader(new FileStream(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                using (BinaryWriter bw = new BinaryWriter(new FileStream(targetFile, FileMode.Create, FileAccess.Write, FileShare.None)))
                {
                    int iLineNumber = 1;
                    if (insertLineNumbers)
                    {
                        bw.Write(System.Text.Encoding.ASCII.GetBytes(iLineNumber.ToString() + ":"));
                    }
                    for (; ; )
                    {
                        // ReadBytes returns an empty array at end of stream, which ends the copy.
                        byte[] tmpRead = br.ReadBytes(512);
                        if (tmpRead == null || tmpRead.Length == 0)
                        {
                            break;
                        }
                        int iBasePos = 0;
                        while (iBasePos < tmpRead.Length)
                        {
                            int lfIndex = Array.IndexOf(tmpRead, (byte)'\n', iBasePos);
                            if (lfIndex == -1)
                            {
                                // hard exit, write everything out of there.
                                if (tmpRead[tmpRead.Length - 1] == '\r')
                                {
                                    bw.Write(tmpRead, iBasePos, tmpRead.Length - iBasePos - 1);
                                }
                                else
                                {
                                    bw.Write(tmpRead, iBasePos, tmpRead.Length - iBasePos);
                                }
                                iBasePos = tmpRead.Length;
                                break;
                            }

                            // An LF at the current position has no preceding byte in this chunk to
                            // check, so CRLF is written outright. This handles blank lines and an
                            // LF at the start of a chunk.
                            if (lfIndex == iBasePos)
                            {
                                // empty line
                                bw.Write('\r');
                                bw.Write('\n');
                                ++iBasePos;
                                ++iLineNumber;
                                if (insertLineNumbers)
                                {
                                    bw.Write(System.Text.Encoding.ASCII.GetBytes(iLineNumber.ToString() + ":"));
                                }

                                continue;
                            }

                            // The counter is raised before the newline is written, so the prefix
                            // written after the newline labels the line that follows.
                            if (insertLineNumbers)
                            {
                                ++iLineNumber;
                            }

                            bw.Write(tmpRead, iBasePos, lfIndex - iBasePos);

                            // hack off the '\r' as neep, we'll just put it back
                            if (tmpRead[lfIndex - 1] != '\r')
                            {
                                bw.Write('\r');
                            }
                            bw.Write('\n');

                            iBasePos = lfIndex + 1;

                            if (insertLineNumbers)
                            {
                                bw.Write(System.Text.Encoding.ASCII.GetBytes(iLineNumber.ToString() + ":"));
                            }
                        }
                    }
                    bw.Close();
                }
                br.Close();
            }
        }

        /// <summary>
        /// Finds the value of the context attribute named "ThisPointer" of void-pointer type in a
        /// message's active attributes, or returns 0. The message holds parallel lists of attribute
        /// references and values. Each reference's id is looked up by linear search in
        /// contextAttributes to get its name and type. The work is proportional to active
        /// attributes times known attributes.
        /// </summary>
        internal static ulong get_this_pointer(System.Collections.Generic.List<BinLogContextAttribute> contextAttributes, LogMessage msg)
        {
            if (msg == null || contextAttributes == null)
                return 0;

            ActiveAttributesVect_t attribs = msg.active_context_attributes;
            ActiveAttributeValuesVect_t vals = msg.active_context_attribute_values;
            if (attribs != null && vals != null)
            {
                // The shorter of the two parallel lists sets the bound, so a length mismatch can't
                // index past either one.
                int iCountMin = System.Math.Min(attribs.Count, vals.Count);
                for (int i = 0; i < iCountMin; ++i)
                {
                    ContextAttribValRef attrib = attribs[i];
                    // by linear search, find attrib with matching id
                    BinLogContextAttribute bestMatch = null;
                    foreach (BinLogContextAttribute attrRecord in contextAttributes)
                    {
                        if (attrRecord.id() == attrib.attrib_id())
                        {
                            bestMatch = attrRecord;
                            break;
                        }
                    }

                    if (bestMatch != null)
                    {
                        // "ThisPointer", (uint64)
                        if (bestMatch.type() == EContextAttributeType.CONTEXT_VALUE_VOID_POINTER &&
                            bestMatch.name() == "ThisPointer")
                        {
                            BinLogContextValue val = vals[i];
                            // A null value ends the search, and the method returns 0 even if a
                            // later entry would match.
                            if (val == null)
                                break;
                            return val.uint64_value();
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Same search as get_this_pointer, but for a string-typed attribute named "ThreadName". It
        /// returns String.Empty when the message, the attribute list, a match or its value is
        /// missing.
        /// </summary>
        internal static string get_thread_name(System.Collections.Generic.List<BinLogContextAttribute> contextAttributes, LogMessage msg)
        {
            if( msg == null || contextAttributes == null )
                return String.Empty;

            ActiveAttributesVect_t attribs = msg.active_context_attributes;
            ActiveAttributeValuesVect_t vals = msg.active_context_attribute_values;
            if (attribs != null && vals != null)
            {
                // Checks in debug builds that the lists are parallel; release builds rely on the
                // Min bound below.
                System.Diagnostics.Debug.Assert(attribs.Count == vals.Count);
                int iCountMin = System.Math.Min(attribs.Count, vals.Count);
                for (int i = 0; i < iCountMin; ++i)
                {
                    ContextAttribValRef attrib = attribs[i];
                    // by linear search, find attrib with matching id
                    BinLogContextAttribute bestMatch = null;
                    foreach (BinLogContextAttribute attrRecord in contextAttributes)
                    {
                        if (attrRecord.id() == attrib.attrib_id())
                        {
                            bestMatch = attrRecord;
                            break;
                        }
                    }

                    if (bestMatch != null)
                    {
                        // "ThreadName", (string)
                        if (bestMatch.type() == EContextAttributeType.CONTEXT_VALUE_STD_STRING &&
                            bestMatch.name() == "ThreadName")
                        {
                            BinLogContextValue val = vals[i];
                            if(val == null)
                                break;
                            return val.string_value();
                        }
                    }
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// Rounds value up to the next multiple of boundry: RoundUp(13, 8) is 16 and RoundUp(16, 8)
        /// stays 16. A boundry of zero throws DivideByZeroException from the % operator.
        /// </summary>
        internal static int RoundUp(int value, int boundry)
        {
            if (value % boundry == 0)
                return value;
            return ((value / boundry) + 1) * boundry;
        }

        /// <summary>
        /// Matches a keyword-expanded "$Id: &lt;path&gt;#&lt;rev&gt; $" string and captures the
        /// path. The greedy capture backtracks to the last '#'.
        /// </summary>
        static Regex s_PerforceFormatRegExp1 = new Regex(@"^\s*\$\s*Id\s*:\s*(.*)\s*#\s*\d+\s*\$\s*$", RegexOptions.Singleline | RegexOptions.Compiled);
        /// <summary>
        /// Fallback for "$Id: &lt;text&gt; $" with no revision. The greedy capture can keep spaces
        /// that came before the closing '$'.
        /// </summary>
        static Regex s_PerforceFormatRegExp2 = new Regex(@"^\s*\$\s*Id\s*:\s*(.*)\s*\$\s*$", RegexOptions.Singleline | RegexOptions.Compiled);
        
        /// <summary>
        /// Removes the keyword wrapper from a source path if one is present. The form with a
        /// revision number is tried first, because the second pattern would also match it and keep
        /// "#rev" in the result. Null, empty and plain strings come back unchanged.
        /// </summary>
        internal static string UndecoratePath(string str)
        {
            if (str == null || str == String.Empty)
                return str;

            Match m = s_PerforceFormatRegExp1.Match(str);
            if (m.Success)
                return m.Result("$1");

            m = s_PerforceFormatRegExp2.Match(str);
            if (m.Success)
                return m.Result("$1");

            return str;
        }

        /// <summary>
        /// Shortens text to NumCharsToKeep characters plus "...". For example, "abcdef" with 3
        /// gives "abc..." when the ellipsis goes on the right, and "...def" when it goes on the
        /// left. Strings already short enough, and null, are returned as they are.
        /// </summary>
        internal static string Ellipsesify(String str, bool EllipsesOnRight, uint NumCharsToKeep)
        {
            if (str == null || str.Length <= NumCharsToKeep)
                return str;
            if (!EllipsesOnRight)
                return "..." + str.Substring(str.Length - (int)NumCharsToKeep);
            return str.Substring(0, (int)NumCharsToKeep) + "...";
        }

        /// <summary>
        /// Shortens a path for display. It tries the native shell routine first on Win32NT, and if
        /// that isn't used or fails it keeps the file name and as much of the leading path as fits.
        /// Null or already short paths are returned unchanged.
        /// </summary>
        internal static string EllipsesifyPath(String str, uint NumCharsToKeep)
        {
            if (str == null || str.Length <= NumCharsToKeep)
                return str;

            try
            {
                if (System.Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    StringBuilder buffer = new StringBuilder();
                    // The native call writes into the builder's buffer, so it must already hold
                    // NumCharsToKeep characters.
                    buffer.EnsureCapacity((int)NumCharsToKeep);
                    bool ret = PathCompactPathEx(buffer, str, (int)NumCharsToKeep, 0);
                    if (ret)
                        return buffer.ToString();
                }
            }
            catch(System.Exception)
            { }

            // fallback in case it's not Windows, not found, or somehow we screw up something here...
            int lastSlash = str.LastIndexOfAny(new char[] { '/', '\\' });
            if (lastSlash == -1)
            {
                return "..." + str.Substring(str.Length - (int)NumCharsToKeep);
            }
            // When the file name alone is longer than the budget, only its last NumCharsToKeep
            // characters are kept.
            if (str.Length - lastSlash > NumCharsToKeep)
            {
                return "..." + str.Substring(str.Length - (int)NumCharsToKeep);
            }
            return str.Substring(0, ((int)NumCharsToKeep - (str.Length - lastSlash))) + "..." + str.Substring(lastSlash);
        }

        /// <summary>
        /// Turns every LF into CRLF without doubling existing pairs. "a\r\nb\nc" becomes
        /// "a\r\r\nb\r\nc" after the first Replace, and then "a\r\nb\r\nc" after the second. A null
        /// argument throws.
        /// </summary>
        internal static String to_windows_newlines(String strSourceString)
        {
            return strSourceString.Replace("\n", "\r\n").Replace("\r\r\n", "\r\n");
        }

        /// <summary>
        /// Returns the viewer's preferences folder under the roaming application-data directory and
        /// tries to create both levels of it. The path is returned even if creation fails, so
        /// callers may still find the folder missing.
        /// </summary>
        internal static String get_preferences_path()
        {
            string prefsPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
                String.Format("Contoso Systems{0}pelmedex_log_viewer", Path.DirectorySeparatorChar));
            try
            {
                string dirName = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Contoso Systems");
                if (!System.IO.Directory.Exists(dirName))
                    System.IO.Directory.CreateDirectory(dirName);
                dirName = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
                    String.Format("Contoso Systems{0}pelmedex_log_viewer", Path.DirectorySeparatorChar));
                if (!System.IO.Directory.Exists(dirName))
                    System.IO.Directory.CreateDirectory(dirName);
            }
            catch(System.Exception)
            {
            }

            return prefsPath;
        }

        /// <summary>
        /// Takes the default filters file path from norsavio_interop with its separators fixed, and
        /// makes sure its parent folder exists. Any error is ignored and the path is returned
        /// anyway.
        /// </summary>
        internal static String get_default_filters_file()
        {
            string filterFile = to_native_path_separators(norsavio_interop.trace_preferences_default_filters_file);
            try
            {
                string dirName = Path.GetDirectoryName(filterFile);
                if (!System.IO.Directory.Exists(dirName))
                    System.IO.Directory.CreateDirectory(dirName);
            }
            catch (System.Exception)
            {
            }
            return filterFile;
        }

        /// <summary>
        /// Compares two "yyyy-MM-dd" folder names by turning each into yyyymmdd as a number;
        /// "2020-03-04" becomes 20200304. If either name doesn't match the pattern, it returns
        /// false, so such a name never counts as later.
        /// </summary>
        private static bool dir_is_later(String one, String two)
        {
            Regex r = new Regex(@"^([0-9][0-9][0-9][0-9])-([0-9][0-9])-([0-9][0-9])$",
                RegexOptions.Singleline | RegexOptions.Compiled);
            ulong nonce = 0;
            ulong nonce2 = 0;

            Match m = r.Match(one);
            if (m.Success)
            {
                nonce = Convert.ToUInt64(m.Result("$1")) * 10000 + Convert.ToUInt64(m.Result("$2")) * 100 + Convert.ToUInt64(m.Result("$3"));
                m = r.Match(two);
                if (m.Success)
                {
                    nonce2 = Convert.ToUInt64(m.Result("$1")) * 10000 + Convert.ToUInt64(m.Result("$2")) * 100 + Convert.ToUInt64(m.Result("$3"));
                    return (nonce > nonce2);
                }
            }
            return false;
        }


        /// <summary>
        /// Picks the log folder for today under norsavio_interop.trace_path. If that folder doesn't
        /// exist, it takes the latest dated folder before today, then the trace root itself, and
        /// finally String.Empty. Errors such as a missing trace root also give String.Empty.
        /// </summary>
        internal static String todays_log_directory()
        {
            string dir = String.Empty;
            try
            {
                string today = System.DateTime.Today.ToString("yyyy-MM-dd");
                dir = to_native_path_separators(Path.Combine(norsavio_interop.trace_path, today));
                if (!Directory.Exists(dir))
                {
                    // if it doesn't exist, try and find the latest dir 
                    string[] dirs = Directory.GetDirectories(Path.GetDirectoryName(dir), "????-??-??", SearchOption.TopDirectoryOnly);
                    dir = String.Empty;
                    string bestCandidate = String.Empty;
                    foreach (string d in dirs)
                    {
                        string leaf = Path.GetFileName(d);
                        // The first folder returned seeds the choice without the before-today
                        // check. A later one replaces it only if it is later and still before
                        // today. For example, with today 2020-03-04 and folders 2020-03-01 and
                        // 2020-03-03, the choice is 2020-03-03.
                        if (bestCandidate == String.Empty || (dir_is_later(leaf, bestCandidate) && dir_is_later(today, leaf)))
                        {
                            bestCandidate = leaf;
                        }
                    }
                    if (bestCandidate != String.Empty)
                    {
                        dir = to_native_path_separators(Path.Combine(norsavio_interop.trace_path, bestCandidate));
                    }
                    else
                    {
                        dir = to_native_path_separators(norsavio_interop.trace_path);
                        if (!Directory.Exists(dir))
                            dir = String.Empty;
                    }
                }
            }
            catch (System.Exception)
            {
                dir = String.Empty;
            }
            return dir;
        }

        /// <summary>
        /// Rewrites both kinds of slash to the platform's separator; null and empty paths pass
        /// through unchanged.
        /// </summary>
        internal static String to_native_path_separators(String path)
        {
            if (path != null && path != String.Empty)
            {
                if (System.IO.Path.DirectorySeparatorChar == '\\')
                {
                    path = path.Replace('/', '\\');
                }
                else if (System.IO.Path.DirectorySeparatorChar == '/')
                {
                    path = path.Replace('\\', '/');
                }
            }
            return path;
        }

        /// <summary>
        /// Given the last folder opened, looks for a sibling folder named for today's date and
        /// prefers it. For example, after opening ...\logs\2020-03-01, the next open starts in
        /// ...\logs\&lt;today&gt; if that exists. Otherwise, or on any error, the original folder
        /// is returned; null or empty input gives String.Empty.
        /// </summary>
        internal static String massage_last_open_directory(String lastDirectory)
        {
            string explorerDir = lastDirectory;
            try
            {
                if (lastDirectory == null || lastDirectory == String.Empty)
                    return String.Empty;

                DirectoryInfo dir = Directory.GetParent(lastDirectory);
                if (dir != null)
                {
                    string today = System.DateTime.Today.ToString("yyyy-MM-dd");
                    string todayDir = System.IO.Path.Combine(dir.FullName, today);
                    if (Directory.Exists(todayDir))
                    {
                        explorerDir = todayDir;
                    }
                }
            }
            catch (System.Exception)
            { }
            return explorerDir;
        }

        /// <summary>
        /// Joins file names with commas and no spaces, for example "a.log,b.log". A single file
        /// returns its name as it is, and an empty list returns String.Empty.
        /// </summary>
        internal static String log_file_name_string(List<FileWithData> strFileNamesWithData)
        {
            if (strFileNamesWithData.Count == 0)
            {
                return String.Empty;
            }
            else if (strFileNamesWithData.Count == 1)
            {
                return strFileNamesWithData[0].filename;
            }
            StringBuilder sb = new StringBuilder();
            foreach (FileWithData file in strFileNamesWithData)
            {
                if (sb.Length > 0)
                    sb.Append(",");
                sb.Append(file.filename);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Narrows the whole-log range in place. First it clamps the range to the global limits,
        /// then to the tightest enabled INCLUDE time-range filters that can be reached through
        /// enabled AND nodes. Sequence id 0 on the low side and UInt32.MaxValue on the high side
        /// make each bound include every message at that instant. If the recursion throws, the
        /// clamped values from the first step remain.
        /// </summary>
        internal static void ComputeTimeRangeOfFilter(ILogFilter ifcRoot, AbsoluteTime tmGlobalTimeClampLo, AbsoluteTime tmGlobalTimeClampHi, ref MessageTimestamp wholeLogLo, ref MessageTimestamp wholeLogHi)
        {
            if (tmGlobalTimeClampLo.m_TimeValue > wholeLogLo.m_time.m_TimeValue)
            {
                wholeLogLo.m_time.m_TimeValue = tmGlobalTimeClampLo.m_TimeValue;
                wholeLogLo.m_sequenceId = 0;
            }
            if (tmGlobalTimeClampHi.m_TimeValue < wholeLogHi.m_time.m_TimeValue)
            {
                wholeLogHi.m_time.m_TimeValue = tmGlobalTimeClampHi.m_TimeValue;
                wholeLogHi.m_sequenceId = UInt32.MaxValue;
            }

            MessageTimestamp begin = new MessageTimestamp(tmGlobalTimeClampLo, 0);
            MessageTimestamp end = new MessageTimestamp(tmGlobalTimeClampHi, UInt32.MaxValue);

            try
            {
                // run recursion here until we determine a range
                RecursiveFindFilterTimeRanges(ifcRoot, ref begin, ref end);
                // and save that fixup back into the whole log outputs..
                if (begin.is_greater_than(wholeLogLo))
                    wholeLogLo = begin;
                if (end.is_less_than(wholeLogHi))
                    wholeLogHi = end;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Walks the filter tree, raising beginTime to a filter's start and lowering endTime to its
        /// stop. Only AND children are visited, so a time range under an OR, under a NOT, or under
        /// a disabled AND does not narrow the result.
        /// </summary>
        private static void RecursiveFindFilterTimeRanges(ILogFilter ifcRoot, ref MessageTimestamp beginTime, ref MessageTimestamp endTime)
        {
            if (ifcRoot == null)
                return;

            // only consider processing filter on time range
            if (ifcRoot is LogFilterOnTimeRange)
            {
                LogFilterOnTimeRange ontr = ifcRoot as LogFilterOnTimeRange;
                if (ontr.mode == LogFilterOnTimeRange.EMode.INCLUDE && ontr.is_enabled())
                {
                    MessageTimestamp mtStart = ontr.abs_time_start;
                    MessageTimestamp mtStop = ontr.abs_time_stop;
                    if (mtStart.is_greater_than(beginTime)) beginTime = mtStart;
                    if (mtStop.is_less_than(endTime)) endTime = mtStop;
                }
            }
            if (ifcRoot is LogFilterOperatorAnd)
            {
                LogFilterOperatorAnd op = ifcRoot as LogFilterOperatorAnd;
                if (op.is_enabled())
                {
                    IList<ILogFilter> subOps = new List<ILogFilter>();
                    op.get_sub_operations(subOps);
                    foreach (ILogFilter subop in subOps)
                    {
                        RecursiveFindFilterTimeRanges(subop, ref beginTime, ref endTime);
                    }
                }
            }
        }

        /// <summary>
        /// Asks Windows to raise the window. The result is ignored, and other platforms or a
        /// failing native call are silently skipped.
        /// </summary>
        internal static void BestEffortBringWindowToTop(IntPtr handle)
        {
            try
            {
                if (System.Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    InteropBringWindowToTop(handle);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Registers the .ininlog extension with this executable under HKEY_CLASSES_ROOT. The key's
        /// default value names the file type, which is created as "ininlog_auto_file" if absent.
        /// The type gets a description only if it has none, and its shell\open\command is always
        /// overwritten with the quoted executable path and "%1". Any failure, such as missing write
        /// access to the registry, is shown in a message box and not rethrown.
        /// </summary>
        internal static void Win32SetExtensionAssoc()
        {
            try
            {
                if (System.Environment.OSVersion.Platform != PlatformID.Win32NT)
                    throw new System.Exception("This function is available on Windows platform only");

                RegistryKey rk1;
                String userOpenCommand = null;

                rk1 = Registry.ClassesRoot.CreateSubKey(".ininlog", RegistryKeyPermissionCheck.ReadWriteSubTree);
                // An existing type name is reused, so an extension already bound to another type
                // has that type's open command replaced.
                userOpenCommand = rk1.GetValue(null, null) as string;
                if (userOpenCommand == null || userOpenCommand == String.Empty)
                {
                    rk1.SetValue(null, "ininlog_auto_file");
                    // Reads the value back to confirm the write took effect before using it as a
                    // key name.
                    userOpenCommand = rk1.GetValue(null, null) as string;
                }
                if (userOpenCommand == null || userOpenCommand == String.Empty)
                {
                    throw new System.Exception("The extension association could not be created.");
                }

                rk1 = Registry.ClassesRoot.CreateSubKey(userOpenCommand, RegistryKeyPermissionCheck.ReadWriteSubTree);
                string mydescription = rk1.GetValue(null, null) as string;
                if (mydescription == null || mydescription == String.Empty)
                {
                    rk1.SetValue(null, "PELMEDEX Log File");
                }

                rk1 = rk1.CreateSubKey("shell", RegistryKeyPermissionCheck.ReadWriteSubTree);
                rk1 = rk1.CreateSubKey("open", RegistryKeyPermissionCheck.ReadWriteSubTree);
                rk1 = rk1.CreateSubKey("command", RegistryKeyPermissionCheck.ReadWriteSubTree);
                string commandString = String.Format("\"{0}\" \"%1\"", Assembly.GetExecutingAssembly().Location);

                rk1.SetValue(null, commandString);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("The file association could not be set.  The internal error is " + ex.Message, "Set File Extension Association", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Read-only counterpart of Win32SetExtensionAssoc: follows .ininlog to its type name and
        /// returns that type's open command. It returns String.Empty off Windows, when a key or
        /// value is missing, or on any error.
        /// </summary>
        internal static String Win32LookupExtensionAssoc()
        {
            string commandString = String.Empty;

            try
            {
                if (System.Environment.OSVersion.Platform != PlatformID.Win32NT)
                    return commandString;

                RegistryKey rk1;
                String userOpenCommand = null;

                rk1 = Registry.ClassesRoot.OpenSubKey(".ininlog");
                if (rk1 != null)
                {
                    string openCommand = rk1.GetValue(null, null) as string;
                    if (openCommand != null && openCommand.Length > 0)
                    {
                        userOpenCommand = openCommand;
                    }
                }
                if (userOpenCommand == null || userOpenCommand == String.Empty)
                    return commandString;

                rk1 = Registry.ClassesRoot.OpenSubKey(String.Format(@"{0}\shell\open\command", userOpenCommand));
                if (rk1 != null)
                {
                    string openCommand = rk1.GetValue(null, null) as string;
                    if (openCommand != null && openCommand.Length > 0)
                    {
                        commandString = openCommand;
                    }
                }
            }
            catch (System.Exception)
            {
                commandString = String.Empty;
            }

            return commandString;
        }

        /// <summary>
        /// Puts a backslash before \ . [ { ( ) + ^ $ in the input. The backslash is replaced first,
        /// so the backslashes added by later replacements aren't doubled; "a.b" becomes "a\.b".
        /// Other characters pass through unchanged.
        /// </summary>
        internal static String escape_file_regex(String input)
        {
            String output = input;

            output = output.Replace(@"\", @"\\");
            output = output.Replace(@".", @"\.");
            output = output.Replace(@"[", @"\[");
            output = output.Replace(@"{", @"\{");
            output = output.Replace(@"(", @"\(");
            output = output.Replace(@")", @"\)");
            output = output.Replace(@"+", @"\+");
            output = output.Replace(@"^", @"\^");
            output = output.Replace(@"$", @"\$");

            return output;
        }

        internal static String escape_rtf(String input)
        {
            StringBuilder output = new StringBuilder();
            for (int i = 0; i < input.Length; ++i)
            {
                char ch = input[i];
                if (ch == '\\')
                {
                    output.Append("\\\\");
                    continue;
                }
                if (ch == '{')
                {
                    output.Append("\\{");
                    continue;
                }
                if (ch == '}')
                {
                    output.Append("\\}");
                    continue;
                }
                if (ch == '\r')
                    continue;
                if (ch == '\n')
                {
                    output.Append("\\par ");
                    continue;
                }
                if (ch >= ' ' && ch <= '\u007f')
                {
                    output.Append(ch);
                    continue;
                }

                //16-bit unicode value
                output.Append(String.Format("\\u{0}\\'63", (BitConverter.ToInt16(BitConverter.GetBytes(ch), 0).ToString())));
            }

            return output.ToString();
        }

        /// <summary>
        /// Quotes a CSV field only when it holds a comma or a double quote; inner quotes are
        /// doubled. For example, He said "hi", ok becomes "He said ""hi"", ok". Other text is
        /// returned unchanged.
        /// </summary>
        internal static String escape_csv(String input)
        {
            if (input.IndexOfAny(new char[] { ',', '\"' }) == -1)
                return input;

            String output = input.Replace("\"", "\"\"");

            output = String.Format("\"{0}\"", output);
            return output;
        }

        internal static String escape_html(String input)
        {
            string output = input;

            // these must be fixed up first
            output = output.Replace("&", "&amp;");
            output = output.Replace("<", "&lt;");
            output = output.Replace(">", "&gt;");
            output = output.Replace("\"", "&quot;");
            // LF is turned into <br> before CR is removed, so a CRLF pair yields exactly one <br>.
            output = output.Replace("\n", "<br>");
            output = output.Replace("\r", "");

            return output;
        }

        /// <summary>
        /// Escapes only &amp;, &lt; and &gt;, which suits element text; double quotes are left as
        /// they are, so the result isn't fit for a double-quoted attribute value.
        /// </summary>
        internal static String escape_xml_text(String input)
        {
            string output = input;

            // these must be fixed up first
            output = output.Replace("&", "&amp;");
            output = output.Replace("<", "&lt;");
            output = output.Replace(">", "&gt;");
            return output;
        }

        /// <summary>
        /// Maps a WinForms column alignment to the GDI+ string alignment used when drawing text. An
        /// unexpected value trips Debug.Fail in debug builds and falls back to Near.
        /// </summary>
        internal static StringAlignment horz_align_to_string_align(HorizontalAlignment align)
        {
            switch (align)
            {
                case HorizontalAlignment.Left:
                    return StringAlignment.Near;
                case HorizontalAlignment.Center:
                    return StringAlignment.Center;
                case HorizontalAlignment.Right:
                    return StringAlignment.Far;
                default:
                    System.Diagnostics.Debug.Fail("Bad alignment value");
                    break;
            }
            return StringAlignment.Near;
        }

        /// <summary>
        /// Builds a file-dialog filter: an "All Supported Types" entry with every distinct
        /// extension, one entry per source, then "All Files". Entries are description/pattern pairs
        /// split by the separator. With a single source "Text" having .txt and .log, the result is
        /// "All Supported Types (*.txt, *.log)|*.txt;*.log|Text (*.txt, *.log)|*.txt;*.log|All
        /// Files (*.*)|*.*". Extensions are used as given after a '*', so ".txt" yields "*.txt".
        /// </summary>
        internal static String make_file_open_filter_pattern_string(BinLogSourceDefVector_t sources, bool windowsStyle)
        {
            // NUL separators and a double NUL at the end form the native Win32 filter format; '|'
            // is the format the WinForms FileDialog.Filter property expects.
            char separator = windowsStyle ? '\0' : '|';
            StringBuilder output = new StringBuilder();

            int count;
            // make the "All Supported Types" listing

            List<string> extList = new List<string>();
            // Collate the extensions now...
            foreach (BinLogSourceDefinition iter in sources)
            {
                foreach (string s in iter.file_extensions())
                {
                    String t = String.Format("*{0}", s);
                    // Duplicate extensions across sources are dropped only in the combined entry;
                    // each source's own entry lists all of its extensions.
                    if (!extList.Contains(t))
                        extList.Add(t);
                }
            }
            
            output.Append("All Supported Types (");
            count = 0;
            foreach(string ext in extList)
            {
                if (count > 0)
                {
                    output.Append(", ");
                }
                output.Append(ext);
                ++count;
            }
            output.AppendFormat("){0}", separator);
            count = 0;
            foreach(string ext in extList)
            {
                if (count > 0)
                {
                    output.Append(";");
                }
                output.Append(ext);
                ++count;
            }
            output.Append(separator);

            // Then the others
            foreach (BinLogSourceDefinition iter in sources)
            {
                output.Append(iter.description());
                output.Append(" (");
                count = 0;
                foreach (string s in iter.file_extensions())
                {
                    if (count > 0)
                    {
                        output.Append(", ");
                    }
                    output.AppendFormat("*{0}", s);
                    ++count;
                }
                output.AppendFormat("){0}", separator);

                count = 0;
                foreach (string s in iter.file_extensions())
                {
                    if (count > 0)
                    {
                        output.Append(";");
                    }
                    output.AppendFormat("*{0}", s);
                    ++count;
                }
                output.Append(separator);
            }

            // then "All Files"
            output.AppendFormat("All Files (*.*){0}*.*", separator);

            // And for Windows terminate with silly extra NULL
            if (windowsStyle)
            {
                output.AppendFormat("{0}{0}", separator);
            }
            return output.ToString();
        }

        /// <summary>
        /// Adds the "evt-type" property from the file's extra data when the file has a .evt
        /// extension, compared case-insensitively. Files with other extensions or with no extra
        /// data leave the properties untouched.
        /// </summary>
        internal static void build_open_log_properties(FileWithData fileWithData, LogProperties properties)
        {
            // Comet files need a special property
            if (!String.IsNullOrEmpty(fileWithData.extraData))
            {
                if (String.Compare(Path.GetExtension(fileWithData.filename), ".evt", true) == 0)
                {
                    if (fileWithData.extraData != null && fileWithData.extraData != String.Empty)
                    {
                        properties.property = new Property("evt-type", fileWithData.extraData);
                    }
                }
            }
        }

        /// <summary>
        /// Normalizes a partly typed date into "yyyy-MM-dd", filling missing parts with 01 and
        /// clamping each number to its range. For example, "2020/3" becomes "2020-03-01", and "85"
        /// becomes "1900-01-01" because the year is clamped to 1900-3000. Empty text, or text that
        /// doesn't start with a digit, gives "1990-01-01".
        /// </summary>
        internal static String massage_day_string(String dayText)
        {
            if (dayText == String.Empty)
                return "1990-01-01";

            StringBuilder newString = new StringBuilder();

            // Might have a digit immediately
            Regex r = new Regex(@"^(\d+)", RegexOptions.Singleline);
            Match m = r.Match(dayText);
            if (m.Success)
            {
                // take as many digits as you can get
                String numDigits = String.Format("{0:0000}", convert_with_minmax(m.Result("$1"), 1900, 3000));
                newString.Append(numDigits);

                r = new Regex(@"^\d+[-/](\d+)", RegexOptions.Singleline);
                m = r.Match(dayText);
                if (m.Success)
                {
                    String numDigits2 = String.Format("{0:00}", convert_with_minmax(m.Result("$1"), 1, 12));
                    newString.Append("-");
                    newString.Append(numDigits2);
                    r = new Regex(@"^\d+[-/]\d+[-/](\d+)", RegexOptions.Singleline);
                    m = r.Match(dayText);
                    if (m.Success)
                    {
                        String numDigits3 = String.Format("{0:00}", convert_with_minmax(m.Result("$1"), 1, 31));
                        newString.Append("-");
                        newString.Append(numDigits3);
                    }
                    else
                    {
                        newString.Append("-01");
                    }
                }
                else
                {
                    newString.Append("-01-01");
                }
            }
            else
            {
                newString.Append("1990-01-01");
            }
            return newString.ToString();
        }

        /// <summary>
        /// Normalizes a typed time into "HH:mm:ss.fff" or longer. Each number is clamped to its
        /// range, missing parts are zero-filled, and leading and trailing white space is ignored.
        /// Empty or non-numeric input gives "00:00:00.000". Input made only of digits is taken in
        /// pairs; input with colons is parsed field by field.
        /// </summary>
        internal static String massage_time_string(String timeText)
        {
            timeText = timeText.Trim();
            if (timeText == String.Empty)
                return "00:00:00.000";

            StringBuilder newString = new StringBuilder();

            // Might have a digit immediately
            Regex rThreeTupleSequential = new Regex(@"^(\d+)$", RegexOptions.Singleline);
            Match mThreeTupleSeqn = rThreeTupleSequential.Match(timeText);
            if (mThreeTupleSeqn.Success)
            {
                string timeDigits = mThreeTupleSeqn.Result("$1");
                string timePart = String.Empty;

                // Reads the next two digits, padding a lone digit on the right, so "1234" gives
                // hour 12, minute 34 and second "00".
                timePart = (((timeDigits.Length >= 2) ? timeDigits.Substring(0, 2) : timeDigits) + "00").Substring(0, 2);
                timeDigits = (timeDigits.Length > 2) ? timeDigits.Substring(2) : String.Empty;
                String convertedHour = String.Format("{0:00}", convert_with_minmax(timePart, 0, 23));
                newString.Append(convertedHour);

                timePart = (((timeDigits.Length >= 2) ? timeDigits.Substring(0, 2) : timeDigits) + "00").Substring(0, 2);
                timeDigits = (timeDigits.Length > 2) ? timeDigits.Substring(2) : String.Empty;
                String convertedMinute = String.Format("{0:00}", convert_with_minmax(timePart, 0, 59));
                newString.Append(":");
                newString.Append(convertedMinute);

                timePart = (((timeDigits.Length >= 2) ? timeDigits.Substring(0, 2) : timeDigits) + "00").Substring(0, 2);
                timeDigits = (timeDigits.Length > 2) ? timeDigits.Substring(2) : String.Empty;
                String convertedSecond = String.Format("{0:00}", convert_with_minmax(timePart, 0, 59));
                newString.Append(":");
                newString.Append(convertedSecond);

                // Leftover digits become the fraction, padded to at least three digits and cut at
                // nine. "1234" gives "12:34:00.000", and "123456789" gives "12:34:56.789000".
                timeDigits = timeDigits + "000";
                if (timeDigits.Length > 9)
                    timeDigits = timeDigits.Substring(0, 9);

                newString.Append(".");
                newString.Append(timeDigits);
            }
            else
            {
                Regex r = new Regex(@"^(\d+)", RegexOptions.Singleline);
                Match m = r.Match(timeText);
                if (m.Success)
                {
                    // take as many digits as you can get
                    String numDigits = String.Format("{0:00}", convert_with_minmax(m.Result("$1"), 0, 23));
                    newString.Append(numDigits);

                    r = new Regex(@"^\d+:(\d+)", RegexOptions.Singleline);
                    m = r.Match(timeText);
                    if (m.Success)
                    {
                        String numDigits2 = String.Format("{0:00}", convert_with_minmax(m.Result("$1"), 0, 59));
                        newString.Append(":");
                        newString.Append(numDigits2);
                        r = new Regex(@"^\d+:\d+:(\d+)", RegexOptions.Singleline);
                        m = r.Match(timeText);
                        if (m.Success)
                        {
                            String numDigits3 = String.Format("{0:00}", convert_with_minmax(m.Result("$1"), 0, 59));
                            newString.Append(":");
                            newString.Append(numDigits3);
                            r = new Regex(@"^\d+:\d+:\d+\.(\d+)", RegexOptions.Singleline);
                            m = r.Match(timeText);
                            if (m.Success)
                            {
                                // Pads the fraction to nine digits, cuts it there and trims
                                // trailing zeros; lengths 0 to 2 are then refilled to three
                                // digits. ".45" becomes ".450", and ".123456" keeps all six
                                // digits, since no case pads past three.
                                String numDigits4 = String.Format("{0}000000000", m.Result("$1")).Substring(0, 9).TrimEnd(new char[] { '0' });
                                newString.Append(".");
                                switch (numDigits4.Length)
                                {
                                    case 0:
                                        numDigits4 = "000";
                                        break;
                                    case 1:
                                        numDigits4 = numDigits4 + "00";
                                        break;
                                    case 2:
                                        numDigits4 = numDigits4 + "0";
                                        break;
                                    case 3:
                                        break;
                                }
                                newString.Append(numDigits4);
                            }
                            else
                            {
                                newString.Append(".000");
                            }
                        }
                        else
                        {
                            newString.Append(":00.000");
                        }
                    }
                    else
                    {
                        newString.Append(":00:00.000");
                    }
                }
                else
                {
                    newString.Append("00:00:00.000");
                }
            }
            return newString.ToString();
        }

        /// <summary>
        /// Reads the sequence id after '_' in "H:m:s.f_N" text, so "12:34:56.789_0042" gives 42.
        /// Text without a fraction or without an id, or an id that overflows a UInt32, gives 0.
        /// </summary>
        internal static UInt32 massage_time_sequence_number(String timeText)
        {
            Regex r = new Regex(@"^\d+:\d+:\d+\.\d+_(\d+)", RegexOptions.Singleline);
            Match m = r.Match(timeText);
            if(m.Success)
            {
                String numDigits = m.Result("$1");
                try
                {
                    return Convert.ToUInt32(numDigits);
                }
                catch (Exception)
                {
                    //squelch
                }
            }
            return 0;
        }

        /// <summary>
        /// Parses text and clamps it to [min, max]. If parsing fails, for example on overflow for
        /// "99999999999", it returns max, not min.
        /// </summary>
        private static int convert_with_minmax(String text, int min, int max)
        {
            try
            {
                int val = Convert.ToInt32(text);
                val = Math.Min(val, max);
                val = Math.Max(val, min);
                return val;
            }
            catch (Exception)
            { }
            return max;
        }

        /// <summary>
        /// Looks for the versioned logsnip executable, first in this assembly's folder and then in
        /// each ';'-separated PATH entry in order. It returns the first full path that exists, or
        /// String.Empty.
        /// </summary>
        internal static String get_snipper_exe()
        {
            try
            {
                List<String> pathsToCheck = new List<String>();
                pathsToCheck.Add(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));
                string envPath = System.Environment.GetEnvironmentVariable("PATH");
                char pathSep = ';';
                foreach (string s in envPath.Split(pathSep))
                {
                    string trimmed = s.Trim();
                    if( !String.IsNullOrEmpty(trimmed) )
                        pathsToCheck.Add(trimmed);
                }

                foreach (String s in pathsToCheck)
                {
                    string final = Path.Combine(s, make_decorated_module_exe_name("logsnip"));
                    if (File.Exists(final))
                    {
                        return final;
                    }
                }
            }
            catch (System.Exception)
            { }
            return String.Empty;
        }

        /// <summary>
        /// Same search order as get_snipper_exe, but for a given file name; the first match wins,
        /// so a copy next to the viewer takes priority over copies on PATH.
        /// </summary>
        internal static String get_exe_in_path(string executableName)
        {
            try
            {
                List<String> pathsToCheck = new List<String>();
                pathsToCheck.Add(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));
                string envPath = System.Environment.GetEnvironmentVariable("PATH");
                char pathSep = ';';
                foreach (string s in envPath.Split(pathSep))
                {
                    string trimmed = s.Trim();
                    if (!String.IsNullOrEmpty(trimmed))
                        pathsToCheck.Add(trimmed);
                }

                foreach (String s in pathsToCheck)
                {
                    string final = Path.Combine(s, executableName);
                    if (File.Exists(final))
                    {
                        return final;
                    }
                }
            }
            catch (System.Exception)
            { }
            return String.Empty;
        }

        /// <summary>
        /// Native declarations for list-view column headers. HDITEM's field order and sequential
        /// layout must match the native header item structure, because SendMessage passes it to the
        /// control by reference.
        /// </summary>
        internal class Win32
        {
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
            public struct HDITEM
            {
                public Int32 mask;
                public Int32 cxy;
                public String pszText;
                public IntPtr hbm;
                public Int32 cchTextMax;
                public Int32 fmt;
                public Int32 lParam;
                public Int32 iImage;
                public Int32 iOrder;
                internal uint type;
                internal IntPtr pvFilter;
            };

            public const Int32 HDI_FORMAT = 0x0004;
            public const Int32 HDI_IMAGE = 0x0020;

            public const Int32 HDF_LEFT = 0x0000;
            public const Int32 HDF_RIGHT = 0x0001;
            public const Int32 HDF_CENTER = 0x0002;
            public const Int32 HDF_IMAGE = 0x0800;
            public const Int32 HDF_BITMAP_ON_RIGHT = 0x1000;
            public const Int32 HDF_STRING = 0x4000;

            public const Int32 LVM_FIRST = 0x1000;
            public const Int32 LVM_GETHEADER = (LVM_FIRST + 31);
            public const Int32 HDM_FIRST = 0x1200;
            public const Int32 HDM_SETIMAGELIST = (HDM_FIRST + 8);
            public const Int32 HDM_SETITEM = (HDM_FIRST + 12);

            [DllImport("user32.dll")]
            public static extern Int32 SendMessage(IntPtr hWnd, UInt32 Msg, Int32 wParam, Int32 lParam);

            [DllImport("user32.dll")]
            public static extern Int32 SendMessage(IntPtr Handle, Int32 msg, Int32 wParam, ref HDITEM lParam);
        };

        /// <summary>
        /// Shows the column's image next to its header text by sending HDM_SETITEM to the list
        /// view's header control, which is fetched with LVM_GETHEADER. HDI_FORMAT replaces the
        /// item's whole format word, so the string flag, the image flag and the column's alignment
        /// must all be set again here. The result of the send is not checked.
        /// </summary>
        internal static void column_header_bitmap_hack(IntPtr listViewHandle, ColumnHeader header)
        {
            Win32.HDITEM hdItem;
            hdItem = new Win32.HDITEM();
            hdItem.mask = Win32.HDI_FORMAT | Win32.HDI_IMAGE;
            hdItem.fmt = Win32.HDF_STRING | Win32.HDF_IMAGE;
            // must do this bit of nonsense to mimic the other "gbitfield" members that seem to be absent
            if (header.TextAlign == HorizontalAlignment.Left)
            {
                hdItem.fmt |= Win32.HDF_LEFT;
            }
            else if (header.TextAlign == HorizontalAlignment.Center)
            {
                hdItem.fmt |= Win32.HDF_CENTER;
            }
            else
            {
                hdItem.fmt |= Win32.HDF_RIGHT;
            }
            hdItem.fmt |= Win32.HDF_BITMAP_ON_RIGHT;
            hdItem.iImage = header.ImageIndex;
            IntPtr hHeader = (IntPtr)Win32.SendMessage(listViewHandle, (UInt32)Win32.LVM_GETHEADER, 0, 0);
            int result = Win32.SendMessage(hHeader, Win32.HDM_SETITEM, header.Index, ref hdItem);
        }

        /// <summary>
        /// Returns a simplified copy of a filter tree, or null when nothing enabled remains.
        /// Disabled or empty nodes are dropped, and single-child containers are replaced by their
        /// child. Nested OR nodes are merged and same-type children are lifted into their parent,
        /// so OR(a, OR(b,c), OR(d,e)) becomes OR(a,b,c,d,e). Containers are rebuilt as new objects
        /// carrying the old label, while a NOT node is updated in place and returned.
        /// </summary>
        internal static ILogFilter filter_optimize(ILogFilter source)
        {
            if(source == null)
                return null;

            if(!source.is_enabled())
                return null;

            if (source is ILogFilterContainer)
            {
                ILogFilterContainer sourceUpCast = source as ILogFilterContainer;
                List<ILogFilter> subOps = new List<ILogFilter>();
                sourceUpCast.get_sub_operations(subOps);
                if (subOps.Count < 1)
                    return null;
                List<ILogFilter> newSubOps = new List<ILogFilter>();
                int andCount = 0, orCount = 0;
                foreach (ILogFilter op in subOps)
                {
                    ILogFilter newOp = filter_optimize(op);

                    if (newOp != null)
                    {
                        newSubOps.Add(newOp);

                        // The counts look at optimized children, so an inner OR left with one
                        // child has already been unwrapped and isn't counted.
                        if (newOp is LogFilterOperatorAnd)
                            andCount++;
                        else if (newOp is LogFilterOperatorOr)
                            orCount++;
                    }
                }
                if (newSubOps.Count < 1)
                    return null;

                // Merging happens before the single-child check, so two OR children that merge
                // into one can then be returned directly.
                if ((source is LogFilterOperatorOr) && orCount > 1)
                {
                    filter_optimize_combine_container(newSubOps, typeof(LogFilterOperatorOr));
                }
                if (newSubOps.Count == 1)
                    return newSubOps[0];

                if ((source is LogFilterOperatorAnd) && andCount > 0)
                {
                    filter_optimize_assume_container(newSubOps, typeof(LogFilterOperatorAnd));
                }
                else if ((source is LogFilterOperatorOr) && orCount > 0)
                {
                    filter_optimize_assume_container(newSubOps, typeof(LogFilterOperatorOr));
                }

                // The rebuilt node is an AND when source is an AND and an OR otherwise.
                ILogFilterContainer newTOp = (source is LogFilterOperatorAnd) ?
                    new LogFilterOperatorAnd(newSubOps) as ILogFilterContainer :
                    new LogFilterOperatorOr(newSubOps) as ILogFilterContainer;
                newTOp.label = sourceUpCast.label;

                return newTOp as ILogFilter;
            }

            if (source is LogFilterOperatorNot)
            {
                LogFilterOperatorNot notUpCast = source as LogFilterOperatorNot;
                ILogFilter newOp = filter_optimize(notUpCast.sub_operation);
                if (newOp == null)
                    return null;
                notUpCast.sub_operation = newOp;
                return notUpCast;
            }

            return source;
        }

        // given a set of logical sub-components which are contained by ORs
        // combine all the ORs into a single, containing OR
        private static void filter_optimize_combine_container(List<ILogFilter> ops, Type containerType)
        {
            // The first op of exactly containerType collects the sub-operations of every later
            // one, and those later ops are removed. Type equality is exact, so subclasses aren't
            // merged. The index is stepped back after a removal, so the element that moved into
            // the slot is still examined.
            ILogFilter save = null;
            for (int i = 0; i < ops.Count; ++i)
            {
                ILogFilter op = ops[i];
                if (op.GetType().Equals(containerType))
                {
                    if (save == null)
                    {
                        save = op;
                        continue;
                    }
                    List<ILogFilter> subOps = new List<ILogFilter>();
                    List<ILogFilter> sOps = new List<ILogFilter>();
                    (save as ILogFilterContainer).get_sub_operations(subOps);
                    (op as ILogFilterContainer).get_sub_operations(sOps);
                    foreach(ILogFilter so in sOps)
                    {
                        subOps.Add(so);
                    }
                    (save as ILogFilterContainer).sub_operations = subOps;
                    ops.RemoveAt(i);
                    --i;
                }
            }
        }

        // given a set of logical sub-components which are contained by ANDs
        // does both of those subcomponents imply that both of those subcomponents are simply ANDed together...
        private static void filter_optimize_assume_container(List<ILogFilter> ops, Type containerType)
        {
            // Replaces each op of exactly containerType with its sub-operations, spliced in at its
            // position. For example, [a, AND(b,c), d] becomes [a, b, c, d]. The index ends on the
            // last inserted child, so the loop resumes after the spliced children and doesn't
            // examine them again.
            for (int i = 0; i < ops.Count; ++i)
            {
                ILogFilter op = ops[i];
                if (op.GetType().Equals(containerType))
                {
                    List<ILogFilter> subOps = new List<ILogFilter>();
                    (op as ILogFilterContainer).get_sub_operations(subOps);
                    ops.RemoveAt(i);
                    --i;
                    foreach( ILogFilter so in subOps)
                    {
                        ops.Insert(i + 1, so);
                        ++i;
                    }
                }
            }
        }

        // Merge attempts to take atoms in source and apply them to tarket in such a
        // way as to not change the logical behavior to one or the other of them
        // The overall 'flavor' of the target is supposed to be preserved.
        // The return value is true if the merge could be reasonably (semantically)
        // performed.  The value of useAlternateMergeBehavior affects how some meerge
        // operations are performed.  It is used when executing filters from the
        // command line, or use of the "?:" feature
        internal static bool merge_into(ILogFilter target, ILogFilter source, bool useAlternateMergeBehavior)
        {
            // Dispatches on the concrete types of both filters and returns the matching helper's
            // result. A null argument, two different filter kinds, or a kind not listed here
            // returns false and leaves target unchanged.
            if (target == null || source == null)
                return false;

            if (target is LogFilterNoop && source is LogFilterNoop)
                return merge_into_noop(target as LogFilterNoop, source as LogFilterNoop);
            if (target is LogFilterOnString && source is LogFilterOnString)
                return merge_into_string(target as LogFilterOnString, source as LogFilterOnString);
            if (target is LogFilterOnUserMsgType && source is LogFilterOnUserMsgType)
                return merge_into_user_msgtype(target as LogFilterOnUserMsgType, source as LogFilterOnUserMsgType);
            if (target is LogFilterOnInException && source is LogFilterOnInException)
                return merge_into_in_exception(target as LogFilterOnInException, source as LogFilterOnInException);
            if (target is LogFilterOnFunctionName && source is LogFilterOnFunctionName)
                return merge_into_function_name(target as LogFilterOnFunctionName, source as LogFilterOnFunctionName);
            if (target is LogFilterOnCallLevel && source is LogFilterOnCallLevel)
                return merge_into_call_level(target as LogFilterOnCallLevel, source as LogFilterOnCallLevel);
            if (target is LogFilterOnThisPointer && source is LogFilterOnThisPointer)
                return merge_into_this_pointer(target as LogFilterOnThisPointer, source as LogFilterOnThisPointer);
            if (target is LogFilterOnThreadId && source is LogFilterOnThreadId)
                return merge_into_thread_id(target as LogFilterOnThreadId, source as LogFilterOnThreadId);
            if (target is LogFilterOnTopicName && source is LogFilterOnTopicName)
                return merge_into_topic_name(target as LogFilterOnTopicName, source as LogFilterOnTopicName);
            if (target is LogFilterOnTopicLevel && source is LogFilterOnTopicLevel)
                return merge_into_topic_level(target as LogFilterOnTopicLevel, source as LogFilterOnTopicLevel);
            if (target is LogFilterOnTraceLevel && source is LogFilterOnTraceLevel)
                return merge_into_trace_level(target as LogFilterOnTraceLevel, source as LogFilterOnTraceLevel, useAlternateMergeBehavior);
            if (target is LogFilterOnTrustLevel && source is LogFilterOnTrustLevel)
                return merge_into_trust_level(target as LogFilterOnTrustLevel, source as LogFilterOnTrustLevel);
            if (target is LogFilterOnTimeRange && source is LogFilterOnTimeRange)
                return merge_into_time_range(target as LogFilterOnTimeRange, source as LogFilterOnTimeRange);
            if (target is LogFilterOnStringContextAttribute && source is LogFilterOnStringContextAttribute)
                return merge_into_context_string(target as LogFilterOnStringContextAttribute, source as LogFilterOnStringContextAttribute);
            if (target is LogFilterOnValueContextAttribute && source is LogFilterOnValueContextAttribute)
                return merge_into_context_value(target as LogFilterOnValueContextAttribute, source as LogFilterOnValueContextAttribute);
            if (target is LogFilterOnFileAndLine && source is LogFilterOnFileAndLine)
                return merge_into_file_line(target as LogFilterOnFileAndLine, source as LogFilterOnFileAndLine);

            // This is subtle and potentially dangerous.  If someone draws a bookmark and then modifies any of the filters
            // there may be use cases where the added bookmark filter vanishes without the Toolbar tooltip updating
            if (target is LogFilterOnBookmarks && source is LogFilterOnBookmarks)
                return merge_into_bookmarks(target as LogFilterOnBookmarks, source as LogFilterOnBookmarks);

            if (target is LogFilterOperatorAnd && source is LogFilterOperatorAnd)
                return merge_into_op_and(target as LogFilterOperatorAnd, source as LogFilterOperatorAnd);
            if (target is LogFilterOperatorOr && source is LogFilterOperatorOr)
                return merge_into_op_or(target as LogFilterOperatorOr, source as LogFilterOperatorOr);
            if (target is LogFilterOperatorNot && source is LogFilterOperatorNot)
                return merge_into_op_not(target as LogFilterOperatorNot, source as LogFilterOperatorNot, useAlternateMergeBehavior);

            return false;
        }

        private static bool merge_into_noop(LogFilterNoop target, LogFilterNoop source)
        {
            // A no-op filter carries only its enabled state, so merging copies that state and
            // always succeeds.
            target.enabled = source.is_enabled();
            return true;
        }

        private static bool merge_into_string(LogFilterOnString target, LogFilterOnString source)
        {
            // Merging is refused unless both filters use the same format flags and the same
            // enabled state, so that the joined list means the same thing for every entry.
            if (target.format_flags != source.format_flags)
                return false;
            if (target.is_enabled() != source.is_enabled())
                return false;

            // append sequences from source
            StringFilterSpecVector_t dest = new StringFilterSpecVector_t();
            target.get_strings(dest);
            StringFilterSpecVector_t sourceStrings = new StringFilterSpecVector_t();
            source.get_strings(sourceStrings);
            foreach (StringFilterSpec spec in sourceStrings)
            {
                // Appends copies of the source specs, so target doesn't share spec objects with
                // source; duplicate search strings are kept.
                dest.Add(new StringFilterSpec(spec.searchString, spec.flags, spec.enabled));
            }
            target.strings = dest;
            return true;
        }

        private static bool merge_into_user_msgtype(LogFilterOnUserMsgType target, LogFilterOnUserMsgType source)
        {
            return false;
        }

        private static bool merge_into_in_exception(LogFilterOnInException target, LogFilterOnInException source)
        {
            target.enabled = source.is_enabled();
            return true;
        }

        private static bool merge_into_function_name(LogFilterOnFunctionName target, LogFilterOnFunctionName source)
        {
            return false;
        }

        private static bool merge_into_call_level(LogFilterOnCallLevel target, LogFilterOnCallLevel source)
        {
            return false;
        }

        private static bool merge_into_this_pointer(LogFilterOnThisPointer target, LogFilterOnThisPointer source)
        {
            return false;
        }

        private static bool merge_into_thread_id(LogFilterOnThreadId target, LogFilterOnThreadId source)
        {
            return false;
        }

        private static bool merge_into_topic_name(LogFilterOnTopicName target, LogFilterOnTopicName source)
        {
            // Refuses to merge filters whose enabled states differ; otherwise it adds each source
            // topic not already present, keeping target's order first.
            if (target.is_enabled() != source.is_enabled())
                return false;

            StringVector_t dest = new StringVector_t();
            StringVector_t newList = new StringVector_t();

            target.get_topic_names(dest);
            source.get_topic_names(newList);
            foreach (string result in newList)
            {
                if (!dest.Contains(result))
                    dest.Add(result);
            }
            target.topic_names = dest;
            return true;
        }

        private static bool merge_into_topic_level(LogFilterOnTopicLevel target, LogFilterOnTopicLevel source)
        {
            return false;
        }

        /// <summary>
        /// With the alternate behavior the source level replaces the target's. Otherwise the higher
        /// level wins: a target at 3 merged with 5 becomes 5, and a target at 5 merged with 3 stays
        /// 5. In both cases the enabled state is taken from source.
        /// </summary>
        private static bool merge_into_trace_level(LogFilterOnTraceLevel target, LogFilterOnTraceLevel source, bool useAlternateMergeBehavior)
        {
            if (useAlternateMergeBehavior)
            {
                target.trace_level = source.trace_level;
            }
            else
            {
                if (source.trace_level > target.trace_level)
                    target.trace_level = source.trace_level;
            }
            target.enabled = source.is_enabled();
            return true;
        }

        private static bool merge_into_trust_level(LogFilterOnTrustLevel target, LogFilterOnTrustLevel source)
        {
            return false;
        }

        private static bool merge_into_time_range(LogFilterOnTimeRange target, LogFilterOnTimeRange source)
        {
            return false;
        }

        private static bool merge_into_context_string(LogFilterOnStringContextAttribute target, LogFilterOnStringContextAttribute source)
        {
            return false;
        }

        private static bool merge_into_context_value(LogFilterOnValueContextAttribute target, LogFilterOnValueContextAttribute source)
        {
            return false;
        }

        private static bool merge_into_file_line(LogFilterOnFileAndLine target, LogFilterOnFileAndLine source)
        {
            return false;
        }

        private static bool merge_into_bookmarks(LogFilterOnBookmarks target, LogFilterOnBookmarks source)
        {
            // Only the enabled state is copied; the target's own bookmark data is left as it is.
            target.enabled = source.is_enabled();
            return true;
        }

        private static bool merge_into_op_and(LogFilterOperatorAnd target, LogFilterOperatorAnd source)
        {
            return false;
        }

        private static bool merge_into_op_or(LogFilterOperatorOr target, LogFilterOperatorOr source)
        {
            return false;
        }

        /// <summary>
        /// Requires matching enabled states and two non-null inner filters, then merges the inner
        /// filters through merge_into. A NOT merge succeeds only when its children can be merged.
        /// </summary>
        private static bool merge_into_op_not(LogFilterOperatorNot target, LogFilterOperatorNot source, bool useAlternateMergeBehavior)
        {
            if (target.is_enabled() != source.is_enabled())
                return false;

            ILogFilter sourceOp = source.sub_operation;
            ILogFilter targetOp = target.sub_operation;

            if (sourceOp != null && targetOp != null)
            {
                return merge_into(targetOp, sourceOp, useAlternateMergeBehavior);
            }

            return false;
         }
    }
}
