/*
 * Renders tool strip items with the professional renderer, but can first force every item's text
 * to the system window-text color.
 */
using System.Windows.Forms;
using System.Drawing;
namespace PELMEDEX.LogViewer
{
	// hack to work around http://support.microsoft.com/?kbid=919449
	public class LogViewerToolStripRenderer : ToolStripProfessionalRenderer
	{
		protected override void OnRenderItemText( ToolStripItemTextRenderEventArgs e)
		{
			if( m_fixMenuColorBug)
			{
				e.TextColor = SystemColors.WindowText;
			}
			base.OnRenderItemText(e);
		}
		
		public bool FixMenuColorBug
		{
			get {return m_fixMenuColorBug;}
			set { m_fixMenuColorBug = value;}
		}
		
		private bool m_fixMenuColorBug = false;
	}
} // namespace PELMEDEX.LogViewer
