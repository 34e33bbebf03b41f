using System.Collections.Generic;

/// <summary>
/// The operators that hold a list of sub-operations (LogFilterOperatorAnd and LogFilterOperatorOr),
/// with the label the viewer shows for a named filter.
/// </summary>
public interface ILogFilterContainer {
  string label { get; set; }
  bool enabled { get; set; }
  bool is_enabled();
  string to_xml();
  void get_sub_operations(IList<ILogFilter> subOperations);
  IList<ILogFilter> sub_operations { get; set; }
}
