using System;

namespace PELMEDEX.LogViewer
{
	public partial class FilterConfigDlg : System.Windows.Forms.Form
	{
		/// <summary>
		/// Called on the owning log window when the user presses OK or Apply, with the saved
		/// (named) filters and the ad-hoc filters.
		/// </summary>
		public delegate void FilterApplyHandler(ILogFilter namedFilters, ILogFilter adhocFilters);

		/// <summary>
		/// Raised (through BeginInvoke) when a tree node's edit form should be shown in the right pane.
		/// </summary>
		private delegate void SelectRightPaneHandler(object sender);
	}
}
