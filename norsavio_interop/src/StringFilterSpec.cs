/// <summary>
/// One search string of a LogFilterOnString with its own match mode and enabled flag. It is plain
/// data, copied in and out of the native filter through StringFilterSpecVector_t.
/// </summary>
public class StringFilterSpec {
  public StringFilterSpec(string searchString, LogFilterOnString.EMatchModeFlag flags, bool enabled) {
    this.searchString = searchString;
    this.flags = flags;
    this.enabled = enabled;
  }

  public string searchString { get; set; }
  public LogFilterOnString.EMatchModeFlag flags { get; set; }
  public bool enabled { get; set; }
}
