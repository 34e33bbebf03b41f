/*
 * Lets the user leave PELMEDEX_TRACE_ROOT alone, or store a directory in it for the current user
 * or for the whole machine. The constructor prefills the text box from the process environment and
 * wires the handlers. The radio handler enables the path controls only for the two set options. On
 * OK the path is validated through warn_invalid_root_path, then written to the chosen persistent
 * scope and to the running process. The dialog stays open whenever the input is empty, the user
 * backs out of a warning, or the write fails.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace PELMEDEX.TraceConfig
{
    public class set_trace_path_dialog : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RadioButton radioDoNothing;
        private System.Windows.Forms.RadioButton radioSetCurrentUser;
        private System.Windows.Forms.RadioButton radioSetLocalMachine;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textTraceRoot;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;

        public set_trace_path_dialog()
        {
            InitializeComponent();

            // Matches the designer default, where radioDoNothing starts checked, so the path
            // controls stay disabled until a set option is picked.
            textTraceRoot.Enabled = false;
            buttonBrowse.Enabled = false;

            // Set the event handlers manually, because putting them in the 
            // designer code would be too dangerous for the next time someone
            // decides to regenerate the controls.
            this.radioDoNothing.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            this.radioSetCurrentUser.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            this.radioSetLocalMachine.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);

            // Note: at the time this is constructed, the environent may already have been
            // updated from the user's external settings.  (For example, we got the dialog because
            // a previous run of the app found it.)
            string rootPath = System.Environment.GetEnvironmentVariable("PELMEDEX_TRACE_ROOT");
            // Only a non-empty value changes the wording; otherwise the designer's label and radio
            // texts stay as they are.
            if (rootPath != null && rootPath != string.Empty)
            {
                label1.Text = string.Format("The current value of 'PELMEDEX_TRACE_ROOT' is: \n    {0}", rootPath);
                textTraceRoot.Text = rootPath;
                radioDoNothing.Text = "&Leave the variable as it is.";
            } 

        }

        /// <summary>
        /// Shared by all three radios. It fires both for the radio being cleared and for the one
        /// being checked, but the result depends only on the current state, so either order gives
        /// the same outcome.
        /// </summary>
        private void radio_CheckedChanged(object sender, EventArgs e)
        {
            textTraceRoot.Enabled = radioSetLocalMachine.Checked || radioSetCurrentUser.Checked;
            buttonBrowse.Enabled = textTraceRoot.Enabled;
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fb = new FolderBrowserDialog();
            fb.RootFolder = System.Environment.SpecialFolder.MyComputer;
            fb.ShowNewFolderButton = true;
            fb.Description = "Select the directory for the 'PELMEDEX_TRACE_ROOT' environment variable";
            DialogResult res = fb.ShowDialog(this);
            if (res == System.Windows.Forms.DialogResult.OK)
            {
                textTraceRoot.Text = fb.SelectedPath; 
            }

        }
        /// <summary>
        /// Returns true when the caller should stop and false to go ahead. An existing directory
        /// that accepts a test file returns false without asking. A missing directory, an
        /// unwritable one, or any error while testing asks Yes/No with No as the default, and only
        /// Yes returns false. References such as %TEMP% are expanded for the test, but the
        /// unexpanded text is what gets stored.
        /// </summary>
        private bool warn_invalid_root_path(string path)
        {
            try
            {
                // Test that the path is valid
                if (String.IsNullOrEmpty(path))
                    return true;

                string expandedPath = System.Environment.ExpandEnvironmentVariables(path);
                if (!System.IO.Directory.Exists(expandedPath))
                {
                    DialogResult warnRes = MessageBox.Show(this, String.Format("The path '{0}' does not appear to exist.  Are you sure you wish to use this setting?", path), "Invalid Path", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                    return warnRes != DialogResult.Yes;
                }

                // The timestamped name makes a clash with an existing file unlikely, and
                // DeleteOnClose removes the probe as soon as the stream closes, so a passing test
                // leaves no file behind.
                string tempFile = System.IO.Path.Combine(expandedPath, "tmp" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".tmp");
                try
                {
                    System.IO.FileStream tfs = System.IO.File.Create(tempFile, 20, System.IO.FileOptions.DeleteOnClose);
                    tfs.Close();
                    tfs.Dispose();
                    tfs = null;
                }
                catch (Exception)
                {
                    DialogResult warnRes = MessageBox.Show(this, String.Format("The path '{0}' does not appear writable.  Are you sure you wish to use this setting?", path), "Invalid Path", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                    return warnRes != DialogResult.Yes;
                }

                return false;
            }
            catch (Exception)
            {
                DialogResult warnRes = MessageBox.Show(this, String.Format("The path '{0}' could not be tested to see if it's a valid path.  Are you sure you wish to use this setting?", path), "Invalid Path", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                return warnRes != DialogResult.Yes;
            }

        }
        /// <summary>
        /// buttonOk has DialogResult OK in the designer, and the form takes on that result before
        /// this handler runs. Setting None on each early return overrides it, so the dialog stays
        /// open for correction.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            try
            {
                if (radioDoNothing.Checked)
                {
                    DialogResult = DialogResult.OK;
                }
                else if (radioSetCurrentUser.Checked)
                {
                    // An empty path only beeps and keeps the dialog open; the path check runs only
                    // on non-empty text.
                    if (textTraceRoot.Text == String.Empty)
                    {
                        System.Media.SystemSounds.Beep.Play();
                        DialogResult = DialogResult.None;
                        return;
                    }
                    if (warn_invalid_root_path(textTraceRoot.Text))
                    {
                        DialogResult = DialogResult.None;
                        return;
                    }

                    try
                    {
                        // The User target, like Machine below, stores the value for later sessions
                        // but does not change this process's environment. The Process write
                        // follows so that code running now sees the new root.
                        System.Environment.SetEnvironmentVariable("PELMEDEX_TRACE_ROOT", textTraceRoot.Text, System.EnvironmentVariableTarget.User);
                        System.Environment.SetEnvironmentVariable("PELMEDEX_TRACE_ROOT", textTraceRoot.Text, System.EnvironmentVariableTarget.Process);

                    }
                    catch (System.Exception ex)
                    {
                        String msg = "Setting the environment variable failed.  The native error message is:\n" + ex.Message;
                        MessageBox.Show(msg, "PELMEDEX Tracing Configuration", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        DialogResult = DialogResult.None;
                        return;
                    }
                }
                else if (radioSetLocalMachine.Checked)
                {
                    if (textTraceRoot.Text == String.Empty)
                    {
                        System.Media.SystemSounds.Beep.Play();
                        DialogResult = DialogResult.None;
                        return;
                    }
                    if (warn_invalid_root_path(textTraceRoot.Text))
                    {
                        DialogResult = DialogResult.None;
                        return;
                    }
                    try
                    {
                        // Writing the Machine scope can fail without sufficient rights. The
                        // exception is reported and the dialog stays open, so the user can choose
                        // the user scope instead.
                        System.Environment.SetEnvironmentVariable("PELMEDEX_TRACE_ROOT", textTraceRoot.Text, System.EnvironmentVariableTarget.Machine);
                        System.Environment.SetEnvironmentVariable("PELMEDEX_TRACE_ROOT", textTraceRoot.Text, System.EnvironmentVariableTarget.Process);
                    }
                    catch (System.Exception ex)
                    {
                        String msg = "Setting the environment variable failed.  The native error message is:\n" + ex.Message;
                        MessageBox.Show(msg, "PELMEDEX Tracing Configuration", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        DialogResult = DialogResult.None;
                        return;
                    }
                }
                else
                {
                    DialogResult = DialogResult.OK;
                }

            }
            catch (System.Exception)
            {
                // Any other exception while handling OK still closes the dialog with an OK result.
                DialogResult = DialogResult.OK;
            }
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout. label1's text is loaded from the resource file and is
        /// replaced in the constructor when the variable already has a value. AcceptButton and
        /// CancelButton bind Enter and Esc to OK and Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(set_trace_path_dialog));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.radioDoNothing = new System.Windows.Forms.RadioButton();
            this.radioSetCurrentUser = new System.Windows.Forms.RadioButton();
            this.radioSetLocalMachine = new System.Windows.Forms.RadioButton();
            this.label3 = new System.Windows.Forms.Label();
            this.textTraceRoot = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(428, 41);
            this.label1.TabIndex = 0;
            this.label1.Text = resources.GetString("label1.Text");
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 59);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(92, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Would you like to:";
            // 
            // radioDoNothing
            // 
            this.radioDoNothing.AutoSize = true;
            this.radioDoNothing.Checked = true;
            this.radioDoNothing.Location = new System.Drawing.Point(38, 78);
            this.radioDoNothing.Name = "radioDoNothing";
            this.radioDoNothing.Size = new System.Drawing.Size(183, 17);
            this.radioDoNothing.TabIndex = 2;
            this.radioDoNothing.TabStop = true;
            this.radioDoNothing.Text = "&Leave the variable unset for now.";
            this.radioDoNothing.UseVisualStyleBackColor = true;
            // 
            // radioSetCurrentUser
            // 
            this.radioSetCurrentUser.AutoSize = true;
            this.radioSetCurrentUser.Location = new System.Drawing.Point(38, 101);
            this.radioSetCurrentUser.Name = "radioSetCurrentUser";
            this.radioSetCurrentUser.Size = new System.Drawing.Size(366, 17);
            this.radioSetCurrentUser.TabIndex = 4;
            this.radioSetCurrentUser.TabStop = true;
            this.radioSetCurrentUser.Text = "Set the \'PELMEDEX_TRACE_ROOT\' variable in the current &user\'s environment.";
            this.radioSetCurrentUser.UseVisualStyleBackColor = true;
            // 
            // radioSetLocalMachine
            // 
            this.radioSetLocalMachine.AutoSize = true;
            this.radioSetLocalMachine.Location = new System.Drawing.Point(38, 124);
            this.radioSetLocalMachine.Name = "radioSetLocalMachine";
            this.radioSetLocalMachine.Size = new System.Drawing.Size(375, 17);
            this.radioSetLocalMachine.TabIndex = 5;
            this.radioSetLocalMachine.TabStop = true;
            this.radioSetLocalMachine.Text = "Set the \'PELMEDEX_TRACE_ROOT\' variable in the local &machine\'s environment.";
            this.radioSetLocalMachine.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 156);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(93, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Enviroment Value:";
            // 
            // textTraceRoot
            // 
            this.textTraceRoot.Location = new System.Drawing.Point(111, 153);
            this.textTraceRoot.Name = "textTraceRoot";
            this.textTraceRoot.Size = new System.Drawing.Size(305, 20);
            this.textTraceRoot.TabIndex = 7;
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Location = new System.Drawing.Point(418, 152);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(24, 22);
            this.buttonBrowse.TabIndex = 8;
            this.buttonBrowse.Text = "...";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(274, 187);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(81, 26);
            this.buttonOk.TabIndex = 9;
            this.buttonOk.Text = "&OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(361, 187);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(81, 26);
            this.buttonCancel.TabIndex = 10;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // set_trace_path_dialog
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(454, 225);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.textTraceRoot);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.radioSetLocalMachine);
            this.Controls.Add(this.radioSetCurrentUser);
            this.Controls.Add(this.radioDoNothing);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "set_trace_path_dialog";
            this.Text = "PELMEDEX Tracing Configuration";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }

}
