namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// Which zone the timestamps are shown in. The member names are written to the settings file
    /// (ConfigurationMain.TimeZoneOption), so they must not be renamed.
    /// </summary>
    public enum TimeZoneViewOption
    {
        /// <summary>Coordinated universal time, offset 0 ("U").</summary>
        eTimeZoneUTC,
        /// <summary>The zone the log was written in, from its TZOFFSET header ("C").</summary>
        eTimeZoneLogLocal,
        /// <summary>The zone of this machine ("L").</summary>
        eTimeZoneMyLocal,
    }
}
