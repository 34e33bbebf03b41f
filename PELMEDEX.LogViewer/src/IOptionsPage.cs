namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// A tab of the Options dialog: LoadConfig fills the controls from the configuration and
    /// SaveConfig writes them back.
    /// </summary>
    public interface IOptionsPage
    {
        void LoadConfig(Configuration cfg);
        void SaveConfig(Configuration cfg);
    }

    /// <summary>
    /// Unit of the time-colouring interval, as stored in TimeColorResolution and shown in the
    /// Misc page's unit combo (same order).
    /// </summary>
    public enum ColoringResolution
    {
        Millisecond = 0,
        Second = 1,
        Minute = 2,
        Hour = 3,
    }
}
