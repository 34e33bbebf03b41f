/*
 * Starts a program without a window, streams its standard output and error lines into a read-only
 * box, and maps how it ends onto the dialog result. Set AppFileName, AppArguments and optionally
 * AppTitle and AppCloseOnSuccessExit before showing, because the start happens in the Shown
 * handler. Reader and exit events arrive on other threads and reach the UI thread through post.
 * m_process doubles as the running flag: it is cleared on exit, on a failed start or when closing
 * kills the program. m_result holds what FormClosing copies into DialogResult.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// Runs an outside program (the snipper) with its arguments and shows what it writes. The
    /// dialog result is OK when the program exits with 0, Abort when it fails or cannot start and
    /// Cancel when the user stops it; with AppCloseOnSuccessExit the dialog closes by itself after
    /// a successful run.
    /// </summary>
    public class external_app_monitor : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label labelCommand;
        private System.Windows.Forms.TextBox textOutput;
        private System.Windows.Forms.CheckBox checkCloseOnSuccess;
        private System.Windows.Forms.Button buttonClose;

        private string m_appFileName;
        private string m_appArguments;
        private Process m_process;
        /// <summary>
        /// Starts as Cancel, so a close with no other outcome reports Cancel.
        /// </summary>
        private DialogResult m_result = DialogResult.Cancel;

        public external_app_monitor()
        {
            InitializeComponent();

            this.Shown += new EventHandler(this.external_app_monitor_Shown);
            this.FormClosing += new FormClosingEventHandler(this.external_app_monitor_FormClosing);
            this.buttonClose.Click += new EventHandler(this.buttonClose_Click);
        }

        public string AppTitle
        {
            set { this.Text = value; }
        }

        public string AppFileName
        {
            set { m_appFileName = value; }
        }

        public string AppArguments
        {
            set { m_appArguments = value; }
        }

        public bool AppCloseOnSuccessExit
        {
            get { return checkCloseOnSuccess.Checked; }
            set { checkCloseOnSuccess.Checked = value; }
        }

        private void external_app_monitor_Shown(object sender, EventArgs e)
        {
            // Set before the start so the command is visible even when starting fails.
            labelCommand.Text = String.Format("{0} {1}", m_appFileName, m_appArguments);
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo(m_appFileName, m_appArguments);
                // Redirecting the streams requires UseShellExecute to be false.
                psi.UseShellExecute = false;
                psi.CreateNoWindow = true;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardError = true;

                m_process = new Process();
                m_process.StartInfo = psi;
                // Without EnableRaisingEvents the Exited event is not raised.
                m_process.EnableRaisingEvents = true;
                m_process.OutputDataReceived += new DataReceivedEventHandler(this.process_DataReceived);
                m_process.ErrorDataReceived += new DataReceivedEventHandler(this.process_DataReceived);
                m_process.Exited += new EventHandler(this.process_Exited);
                m_process.Start();
                // The asynchronous reads can begin only after Start; each line then arrives
                // through process_DataReceived.
                m_process.BeginOutputReadLine();
                m_process.BeginErrorReadLine();
            }
            catch (Exception x)
            {
                // With no process, closing has nothing to kill and the dialog ends with Abort.
                m_process = null;
                m_result = DialogResult.Abort;
                append_line(String.Format("Could not start '{0}': {1}", m_appFileName, x.Message));
                buttonClose.Text = "&Close";
            }
        }

        private void process_DataReceived(object sender, DataReceivedEventArgs e)
        {
            // A null Data marks the end of a stream and is not printed.
            if (e.Data != null)
                post(new Action<string>(append_line), e.Data);
        }

        private void process_Exited(object sender, EventArgs e)
        {
            // Waiting once more lets the asynchronous readers post their last lines before the
            // end is reported.
            Process process = sender as Process;
            process.WaitForExit();
            post(new Action<int>(on_process_exited), process.ExitCode);
        }

        /// <summary>
        /// Hands a reader-thread event to the dialog's thread; once the dialog is gone there is
        /// nobody left to tell.
        /// </summary>
        private void post(Delegate method, object arg)
        {
            try
            {
                // BeginInvoke returns at once, so reader threads never wait on the UI; it throws
                // InvalidOperationException once the window handle is gone.
                this.BeginInvoke(method, arg);
            }
            catch (InvalidOperationException)
            {}
        }

        private void on_process_exited(int exitCode)
        {
            // m_process is already null when closing killed the program, so a late exit report
            // leaves the Cancel result alone.
            if (m_process == null)
                return;
            m_process = null;
            // Example: exit code 0 gives OK and 2 gives Abort; only 0 with the tick set closes the
            // dialog by itself.
            m_result = (exitCode == 0) ? DialogResult.OK : DialogResult.Abort;
            append_line(String.Format("--- finished with exit code {0} ---", exitCode));
            buttonClose.Text = "&Close";
            if (exitCode == 0 && checkCloseOnSuccess.Checked)
            {
                // Close runs FormClosing, which finds m_process null and copies m_result into
                // DialogResult again.
                this.DialogResult = m_result;
                this.Close();
            }
        }

        private void append_line(string line)
        {
            textOutput.AppendText(line + Environment.NewLine);
        }

        /// <summary>
        /// While the program runs the button stops it (Cancel); afterwards it closes with the
        /// program's result.
        /// </summary>
        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void external_app_monitor_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_process != null)
            {
                try
                {
                    // Kill throws if the program has already ended; that is ignored, and the
                    // result still becomes Cancel.
                    m_process.Kill();
                }
                catch (Exception)
                {}
                m_process = null;
                m_result = DialogResult.Cancel;
            }
            // Each way of closing (the button, Escape through CancelButton, the title bar,
            // auto-close) passes here, so the dialog result comes from m_result.
            this.DialogResult = m_result;
        }

        private void InitializeComponent()
        {
            this.labelCommand = new System.Windows.Forms.Label();
            this.textOutput = new System.Windows.Forms.TextBox();
            this.checkCloseOnSuccess = new System.Windows.Forms.CheckBox();
            this.buttonClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelCommand
            // 
            this.labelCommand.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.labelCommand.AutoEllipsis = true;
            this.labelCommand.Location = new System.Drawing.Point(12, 9);
            this.labelCommand.Name = "labelCommand";
            this.labelCommand.Size = new System.Drawing.Size(536, 18);
            this.labelCommand.TabIndex = 0;
            // 
            // textOutput
            // 
            this.textOutput.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textOutput.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8F);
            this.textOutput.Location = new System.Drawing.Point(12, 30);
            this.textOutput.Multiline = true;
            this.textOutput.Name = "textOutput";
            this.textOutput.ReadOnly = true;
            this.textOutput.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textOutput.Size = new System.Drawing.Size(536, 230);
            this.textOutput.TabIndex = 1;
            this.textOutput.WordWrap = false;
            // 
            // checkCloseOnSuccess
            // 
            this.checkCloseOnSuccess.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkCloseOnSuccess.AutoSize = true;
            this.checkCloseOnSuccess.Location = new System.Drawing.Point(12, 272);
            this.checkCloseOnSuccess.Name = "checkCloseOnSuccess";
            this.checkCloseOnSuccess.TabIndex = 2;
            this.checkCloseOnSuccess.Text = "Close this window when the program &succeeds";
            this.checkCloseOnSuccess.UseVisualStyleBackColor = true;
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.Location = new System.Drawing.Point(470, 268);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(78, 26);
            this.buttonClose.TabIndex = 3;
            this.buttonClose.Text = "&Stop";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // external_app_monitor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(560, 306);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.checkCloseOnSuccess);
            this.Controls.Add(this.textOutput);
            this.Controls.Add(this.labelCommand);
            this.MinimizeBox = false;
            this.Name = "external_app_monitor";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "External Program";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
