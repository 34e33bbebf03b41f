/*
 * Opens the configuration UI only after a TopicMgr can be constructed. If that constructor throws,
 * an error box is shown and Main returns without creating MainForm. On success the command-line
 * arguments go to MainForm before its message loop starts.
 */
using System;
using System.Windows.Forms;
using System.Text;

namespace PELMEDEX.TraceConfig
{
    static class program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] Args)
        {
            try
            {
                TopicMgr topic_mgr = new TopicMgr();
            }
            catch (Exception e)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("The tracing interop code appears to have failed. " +
                         "It's probable that one or more of its dependent libraries is missing.");
                // The full exception text, stack included, is added only when the exception
                // carries a message.
                if (e.Message != null && e.Message != String.Empty)
                {
                    sb.Append("\nThe native error is:\n");
                    sb.Append(e.ToString());
                }
                MessageBox.Show(
                    sb.ToString(),
                    "PELMEDEX Trace Config",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return;
            }
            // Both calls must come before the first window is created, so they sit after the probe
            // and before MainForm is built.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            MainForm form = new MainForm();
            form.set_args(Args);
            Application.Run(form);
        }

    }
}
