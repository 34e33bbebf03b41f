namespace PELMEDEX.LogViewer
{
    // Thrown when the thread's task is to start processing a queue of work
    // of what, unknown to it, may be zero length
    internal class WorkerThreadNoWorkException : System.Exception {}

    /// <summary>Information available to the log reader thread about the messages it is returning.  What do you need to know?</summary>
    public class LogReaderThreadInfo
    {
        /// <summary>The action needed to build the message being returned to the UI thread.</summary>
        public enum ETask
        {
            /// <summary>Find the first message in the log file.</summary>
            eTaskSeekBegin,
            /// <summary>Find the last message in the log file.</summary>
            eTaskSeekEnd,
            /// <summary>Find a message with a distinct timestamp and uNumber in the log file.</summary>
            eTaskSeekTime,
            /// <summary>Give me the next or previous message, I'm not sure which.</summary>
            eTaskNormal,
            /// <summary>Just return any initialized message, you don't even need to return one</summary>
            eTaskNoop,
        };

        /// <summary>
        /// ETask selects which of the fields below are meaningful. timeTaskTime and
        /// uNumberingSchema are used only for eTaskSeekTime.
        /// </summary>
        public ETask eTask;
        public MessageTimestamp timeTaskTime;
        public uint uNumberingSchema;
        /// <summary>
        /// Defaults to true, meaning bookmarkReference points at the previous message and not at
        /// the requested one, unless the reader says otherwise.
        /// </summary>
        public bool referenceIsPrev = true;
        /// <summary>
        /// The bookmark used to get to this point in the file.  it could be an exact match for the 
        /// requested message or the previous message.
        /// </summary>
        public BinLogBookmark bookmarkReference;

        public LogReaderThreadInfo()
        {
        }
    }
}
