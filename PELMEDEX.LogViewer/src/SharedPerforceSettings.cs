namespace PELMEDEX.LogViewer
{
    // Summary:
    //     In addition to plain shared settings, holds additional data for perforce. This class is to be treated as thread safe (since it is immutable mostly)
    public class SharedPerforceSettings
    {
        // relates to the context menu of the Log Viewer Tool Window
        public bool s_Perforce_UsePerforce = true;
        /// <summary>
        /// Off by default, unlike s_Perforce_UsePerforce, so a fresh instance enables the plain
        /// client but not the web view.
        /// </summary>
        public bool s_Perforce_UsePerforceWeb = false;

        // relates to the settings dialog where user enters in defaults
        public string s_Perforce_Default_P4USER = string.Empty;
        /// <summary>
        /// All defaults start as empty strings, never null, so a fresh or cloned instance can be
        /// read without null checks.
        /// </summary>
        public string s_Perforce_Default_P4CLIENT = string.Empty;
        public string s_Perforce_Default_P4PORT = string.Empty;
        public string s_Perforce_Default_WEB = string.Empty;

        // return a deep copy of the instance
        public SharedPerforceSettings ThreadSafeClone()
        {
            // Only makes the copy atomic against other callers that also lock this instance; plain
            // field writes elsewhere do not take the lock.
            lock (this)
            {
                // Strings are immutable, so copying the references gives an independent snapshot
                // of every field.
                return new SharedPerforceSettings()
                {
                    s_Perforce_UsePerforce = this.s_Perforce_UsePerforce,
                    s_Perforce_UsePerforceWeb = this.s_Perforce_UsePerforceWeb,
                    s_Perforce_Default_P4USER = this.s_Perforce_Default_P4USER,
                    s_Perforce_Default_P4CLIENT = this.s_Perforce_Default_P4CLIENT,
                    s_Perforce_Default_P4PORT = this.s_Perforce_Default_P4PORT,
                    s_Perforce_Default_WEB = this.s_Perforce_Default_WEB
                };
            }
        }
    }
}
