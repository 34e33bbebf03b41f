/// <summary>
/// One source location of a LogFilterOnFileAndLine: the record's file id and line number.
/// </summary>
public class FileNameAndLine {
  public FileNameAndLine() : this(string.Empty, 0) {
  }

  public FileNameAndLine(string fileName, uint lineNumber) {
    this.fileName = fileName;
    this.lineNumber = lineNumber;
  }

  public string fileName { get; set; }
  public uint lineNumber { get; set; }
}
