/*
 * Hosts a read-only source pane that shows a file, selects a requested line and shows the caret's
 * line in its title label. Requests enter through LoadNewFile on the UI thread: plain disk paths
 * are resolved right there, while depot-style paths are handed to one worker thread through the
 * shared file, version, line and state fields, which are guarded by one lock and woken by a
 * ManualResetEvent. For each request the worker tries, in order, a workspace copy reported by p4
 * fstat, a per-revision file in a local cache folder, and a fresh download with p4 print or over
 * HTTP into that cache. Every result is posted back with BeginInvoke to
 * source_view_PerforceFileAvailable, which drops results for anything but the current file and
 * version. A request can instead ask for the found file to be opened with its associated program,
 * and then no text is shown in the pane.
 */
namespace PELMEDEX.LogViewer
{
    using System;
    using System.IO;
    using System.ComponentModel;
    using System.Drawing;
    using System.Collections.Specialized;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows.Forms;
    using System.Text.RegularExpressions;
    using System.Text;

    /// <summary>
    /// The control starts its worker thread in the constructor; the worker's loop ends when
    /// Dispose(true) sets the abort state and signals the event, when the state holds a value
    /// outside the enum, or when the loop throws.
    /// </summary>
    public class source_view : System.Windows.Forms.Control
    {
        /// <summary>
        /// Static, so every source_view reads the same settings object; the worker takes a
        /// ThreadSafeClone of it for each request rather than reading it while the UI thread may be
        /// changing it.
        /// </summary>
        public static SharedPerforceSettings    s_PerforceSettings  = new SharedPerforceSettings();
        /// <summary>
        /// Lock object for the request fields shared by the UI thread and the worker (file,
        /// version, state and the pending line). new String allocates a fresh, non-interned
        /// instance, so each control gets its own lock rather than one shared through a string
        /// literal.
        /// </summary>
        private        string                   m_fileFetchMutexObject = new String('m', 5);
        /// <summary>
        /// Together with m_currentVersion this names the request in progress; an empty name means
        /// clear the pane, and results for any other name or version are ignored.
        /// </summary>
        private        string                   m_currentFile = String.Empty;
        /// <summary>
        /// -1 means no revision was given, either at construction or after a file spec without a
        /// "#number" suffix.
        /// </summary>
        private        int                      m_currentVersion = -1;
        private        Thread                   m_WorkThread;
        /// <summary>
        /// Starts at Noop; LoadNewFile sets FetchingFile, the UI-side result handler sets
        /// FileLoaded or LoadError, and Dispose sets AbortThread so the worker leaves its loop.
        /// </summary>
        private        FileLoadState            m_currentState = FileLoadState.FileLoadStateNoop;
        /// <summary>
        /// Manual reset, so it stays signalled until the worker resets it inside the lock; a Set
        /// made under the lock during a long fetch is therefore kept, and the worker runs its loop
        /// again for the newer request.
        /// </summary>
        private        ManualResetEvent         m_fileLoaderEvent  = new ManualResetEvent(false);
        /// <summary>
        /// The line to select once text is shown; it can be replaced while a fetch is still pending
        /// and is applied when the result arrives.
        /// </summary>
        private        uint                     m_currentLine = 0;
        /// <summary>
        /// True only while the pane holds the text of a real file, not an error message or an empty
        /// pane; it decides whether the title shows the "(Ln n)" suffix.
        /// </summary>
        private        bool                     m_controlShowingRealSourceFile = false;
        private        SimpleTextSearcher       m_simpleSearcher;
        private        const string             m_appTitle = "PELMEDEX Log Viewer";
        /// <summary>
        /// Static and shared by all instances; each p4 run replaces both builders before starting
        /// the process, and the data-received handlers append to whichever builders are current.
        /// </summary>
        private static StringBuilder            sg_PerforceOutputStringBuilder = null;
        private static StringBuilder            sg_PerforceErrorStringBuilder = null;
        /// <summary>
        /// Set per request by LoadNewFile; when true the found file is launched with Process.Start
        /// instead of being posted to the pane, and the plain cache name is used in place of the
        /// ".num" one.
        /// </summary>
        private        bool                     m_fetchingFileForShellExecute = false;
        /// <summary>
        /// Matches "//depot/path#rev" anywhere in the text, because it is not anchored: group 1 is
        /// the letters after "//", group 2 the path up to the first '#', group 3 the digits.
        /// "//depot/a/b.cpp#7" gives "depot", "a/b.cpp" and "7".
        /// </summary>
        private static Regex                    fileSpecRegex = new Regex(@"//([a-zA-Z]+)/([^#]+)#(\d+)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant);
        /// <summary>
        /// The same shape without the revision; it is used only to decide whether a name goes to
        /// the worker, so "//depot/x.cpp" matches and "C:\src\x.cpp" does not.
        /// </summary>
        private static Regex                    fileSpecNoVersionRegex = new Regex(@"//([a-zA-Z]+)/([^#]+)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant);
        /// <summary>
        /// Anchored at both ends, unlike the two patterns above; WithoutDepot uses it to decide
        /// whether the leading "//" can be removed.
        /// </summary>
        private static Regex                    streamRegex = new Regex(@"^//([a-zA-Z]+)/(.*)$", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant);
        /// <summary>
        /// Raised through BeginInvoke so that its handler runs on the UI thread. Its arguments are
        /// the requested name, the version, the local file to read (empty on error or clear) and an
        /// error text (empty on success).
        /// </summary>
        private event  PerforceFileAvailableHandler m_PerforceFileAvailable;
        /// <summary>
        /// Used only by the worker's outer catch, to report on the UI thread that the loading loop
        /// has stopped.
        /// </summary>
        private event  SourceViewDisplayStringHandler m_SourceViewDisplayString;
        /// <summary>
        /// No directory is given, so the process launch search has to be able to find p4.exe, for
        /// example on PATH.
        /// </summary>
        private const  string                   PERFORCE_EXECUTABLE_NAME = "p4.exe";
        private        System.Windows.Forms.Label labelTitleBar;
        private        System.Windows.Forms.TextBox textSource;
        private enum FileLoadState
        {
            FileLoadStateFetchingFile,
            FileLoadStateFileLoaded,
            FileLoadStateLoadError,
            FileLoadStateNoop,
            FileLoadStateAbortThread,
        };

        private delegate void PerforceFileAvailableHandler( Object sender, string fileName, int version, string localFileName, string strErrorString );
        private delegate void SourceViewDisplayStringHandler( Object sender, string message, MessageBoxIcon icon, MessageBoxButtons buttons );

        // ----------------------------------------------------------------------
        public source_view()
        {
            // Must run before the handlers below are attached, because textSource is created here.
            InitializeComponent();

            textSource.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textSource_KeyUp);
            textSource.MouseUp += new MouseEventHandler(this.textSource_MouseUp);

            // The control subscribes to its own events; the worker and
            // FindRawFileOnDiskAndPostResult raise them only through BeginInvoke.
            m_PerforceFileAvailable += new PerforceFileAvailableHandler(source_view_PerforceFileAvailable);
            m_SourceViewDisplayString += new SourceViewDisplayStringHandler(source_view_DisplayString);
            // The searcher works directly on textSource and is driven by the four search menu
            // handlers below.
            m_simpleSearcher = new SimpleTextSearcher( textSource );

            // IsBackground is not set, so this is a foreground thread; the Dispose path is what
            // wakes it with the abort state so that it exits.
            m_WorkThread = new Thread(PerforceWorkerThread);
            m_WorkThread.Start();
            // Sleep(0) gives up the rest of the current time slice to other ready threads.
            Thread.Sleep(0);
        }
        // ----------------------------------------------------------------------
        public void       LoadNewFile( string filename, int version, uint lineNumber, bool forShellExecute = false )
        {
            // Records a new request or updates the line of the current one. For the same file and
            // version (and not a shell-execute request) nothing is fetched again: a loaded file
            // jumps at once, a fetch in progress just keeps the new line for when its text
            // arrives, and a failed load is left as it is.
            try
            {
                lock (m_fileFetchMutexObject)
                {
                    if (filename == m_currentFile && version == m_currentVersion && !forShellExecute )
                    {
                        if ( m_currentState == FileLoadState.FileLoadStateFileLoaded )
                        {
                            m_currentLine = lineNumber;
                            JumpToLineNumber( m_currentLine );
                        }
                        else if (m_currentState == FileLoadState.FileLoadStateFetchingFile)
                        {
                            m_currentLine = lineNumber;
                        }
                        else if ( m_currentState == FileLoadState.FileLoadStateLoadError )
                        {
                            // an attempt at transient error support, don't do a full fetch just because they clicked again
                        }
                    }
                    else
                    {
                        // A new request replaces every field, so any result still on its way for
                        // the previous file fails both IsStillInterested in the worker and the
                        // name and version check in the UI handler.
                        m_currentFile  = filename;
                        m_currentVersion = version;
                        m_currentLine  = lineNumber;
                        m_currentState = FileLoadState.FileLoadStateFetchingFile;
                        m_fetchingFileForShellExecute = forShellExecute;

                        // Empty names (clear the pane) and depot-style names go to the worker;
                        // every other name is treated as a disk path and resolved here on the UI
                        // thread.
                        if ( m_currentFile == String.Empty || LooksLikePerforceFormat( m_currentFile ) )
                        {
                            m_fileLoaderEvent.Set();
                        }
                        else
                        {
                            // Runs inside the lock on the UI thread; it posts its result with
                            // BeginInvoke, so the handler runs later from the message loop rather
                            // than inside this call.
                            FindRawFileOnDiskAndPostResult( filename, version );
                            // Clears any wake-up still pending from an earlier depot request,
                            // because the worker has nothing to fetch for a disk path; the state
                            // stays FetchingFile until the posted result arrives.
                            m_fileLoaderEvent.Reset();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the lookup or from posting is reported here rather than
                // thrown to the caller.
                LogWindow.ShowStandardException(
                    ex,
                    "An error was caught while loading the source file");
            }
        }
        // ----------------------------------------------------------------------
        public void       LoadNewFile( string filename_plus_version, uint lineNumber, bool forShellExecute = false )
        {
            // Splits a "//depot/path#rev" spec into name and revision before calling the main
            // overload.
            try
            {
                // "//depot/a/b.cpp#7" gives depotFile "//depot/a/b.cpp" and revision 7. Because
                // the match is not anchored, any text before the "//" is dropped.
                Match match = fileSpecRegex.Match( filename_plus_version );

                if (match.Success)
                {
                    string depotFile     = "//" + match.Result("$1") + "/" + match.Result("$2");
                    // A revision too large for an int makes Convert.ToInt32 throw
                    // OverflowException, which the catch below reports.
                    int    revisionToken = Convert.ToInt32( match.Result("$3") );

                    LoadNewFile(depotFile, revisionToken, lineNumber, forShellExecute);
                }
                else
                {
                    // No "#rev" part, so the whole string is passed on with version -1; this
                    // covers both disk paths and depot paths given without a revision.
                    LoadNewFile( filename_plus_version, -1, lineNumber, forShellExecute );
                }
            }
            catch (Exception ex)
            {
                LogWindow.ShowStandardException(
                    ex,
                    "An error was caught while loading the source file");
            }
        }

        // ----------------------------------------------------------------------
        public void CopyToClipboard()
        {
            textSource.Copy();
        }
        // ----------------------------------------------------------------------
        public void SelectAll()
        {
            textSource.SelectAll();
        }
        // ------------------------------------------------------
        internal void searchForwardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            searchCommonToolStripMenuItem( FilteredReader.EScanDirection.scan_forward );
        }
        // ------------------------------------------------------
        internal void searchBackwardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            searchCommonToolStripMenuItem( FilteredReader.EScanDirection.scan_backward );
        }
        // ------------------------------------------------------
        internal void searchForwardAgainToolStripMenuItem_Click(object sender, EventArgs e)
        {
            searchCommonAgainToolStripMenuItem_Click( FilteredReader.EScanDirection.scan_forward );
        }
        // ------------------------------------------------------
        internal void searchBackwardAgainToolStripMenuItem_Click(object sender, EventArgs e)
        {
            searchCommonAgainToolStripMenuItem_Click( FilteredReader.EScanDirection.scan_backward );
        }
        // ------------------------------------------------------
        private void searchCommonToolStripMenuItem( FilteredReader.EScanDirection direction )
        {
            try
            {
                // Searches textSource from its current selection in the given direction; any
                // exception is shown through LogWindow rather than escaping the menu handler.
                m_simpleSearcher.search( direction );
            }
            catch (Exception ex)
            {
                LogWindow.ShowStandardException(
                    ex,
                    "Catching exception while searching in the source view window.");
            }
        }
        // ------------------------------------------------------
        private void searchCommonAgainToolStripMenuItem_Click( FilteredReader.EScanDirection direction )
        {
            try
            {
                // Repeats the searcher's last search in the given direction, with the same error
                // handling as a fresh search.
                m_simpleSearcher.search_again( direction );
            }
            catch (Exception ex)
            {
                LogWindow.ShowStandardException(
                    ex,
                    "Catching exception while searching in the source view window.");
            }
        }
        // ----------------------------------------------------------------------
        private bool LooksLikePerforceFormat( string fileName )
        {
            // Only the shape "//letters/..." is checked, anywhere in the string; the depot is not
            // looked up, and any exception yields false.
            bool success = false;

            try
            {
                Match match = fileSpecNoVersionRegex.Match( fileName );

                if (match.Success)
                {
                    success = true;
                }
            }
            catch (Exception)
            {
            }

            return success;
        }
        // ----------------------------------------------------------------------
        private void ShellExecuteFile( string filename )
        {
            try
            {
                // Process.Start with only a path hands the file to the system to open; failures
                // are shown as a message box and are not rethrown.
                System.Diagnostics.Process.Start( filename );
            }
            catch (Exception ex)
            {
                MessageBox.Show( ex.Message, m_appTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
                return;
            }
        }
        // ----------------------------------------------------------------------
        private void FindRawFileOnDiskAndPostResult( string filename, int versionToFetch )
        {
            // Resolves a disk path on the UI thread: first the path as given, then the same path,
            // minus its drive and leading separator, under each configured legacy search folder in
            // order. The first existing file is either launched or posted as the local file, and
            // if none is found an error is shown or posted instead.
            string errorString = String.Empty;
            try
            {
                if ( File.Exists( filename ) )
                {
                    // A shell-execute request opens the file and posts nothing, so the pane keeps
                    // whatever it was showing.
                    if ( m_fetchingFileForShellExecute )
                    {
                        ShellExecuteFile( filename );
                    }
                    else
                    {
                        if (m_PerforceFileAvailable != null)
                        {
                            // The requested name is also passed as the local file, so the UI
                            // handler's name check passes and it reads the file straight from this
                            // path.
                            BeginInvoke(m_PerforceFileAvailable, new object[]{this, filename, versionToFetch, filename, string.Empty});
                        }
                    }
                    // Returns before the error handling at the end, which is reached only when no
                    // candidate exists or an exception was caught.
                    return;
                }
                else
                {
                    // OK. Now we're trying to see if it's in a registered legacy directory.
                    MDIMainForm theForm = (MDIMainForm) Application.OpenForms["MDIMainForm"];

                    // As a safety measure, do this only if we *know* we can get to the
                    // parent form.
                    if (theForm != null)
                    {
                        // Builds the relative tail to try under each legacy folder. "D:\src\a.cpp"
                        // loses "D:" and then the leading backslash, leaving "src\a.cpp"; a name
                        // without a drive only loses a leading separator.
                        string suffix = filename;

                        if (filename.Length >= 2)
                        {
                            if (filename[1] == ':')
                            {
                                if ( (filename[0] >= 'a' && filename[0] <= 'z') ||
                                     (filename[0] >= 'A' && filename[0] <= 'Z'))
                                {
                                    suffix = filename.Substring(2);  // shift out the "C:" prefix.
                                }
                            }
                        }

                        if (suffix.Length > 0)
                        {
                            if (suffix[0] == '\\' || suffix[0] == '/')
                            {
                                suffix = suffix.Substring(1);  // shift out the "\" prefix.
                            }
                        }

                        // Take a look, in order, at each of the legacy search drives.
                        foreach (string pathString in theForm.m_config.perforceConfig.legacySearchPaths)
                        {
                            // With a legacy folder "E:\legacy" and the tail "src\a.cpp", the
                            // candidate becomes "E:\legacy\src\a.cpp".
                            string lookInPath = pathString;

                            // Normalize the directory so that it ends in a backslash. The
                            // Directory.Exists() method is fairly flexible about this,
                            // but we're going to be much more parsimonious here.
                            if (lookInPath.Length > 0 &&
                                 lookInPath[lookInPath.Length - 1] != '\\' &&
                                 lookInPath[lookInPath.Length - 1] != '/')
                            {
                                // DirectorySeparatorChar is a backslash on Windows; an empty
                                // folder string is left empty, so Path.Combine returns the tail
                                // alone.
                                lookInPath += System.IO.Path.DirectorySeparatorChar;
                            }

                            // Splice together the existing path and the suffix
                            string combinedPath = System.IO.Path.Combine(lookInPath, suffix);

                            // Does the file exist?
                            if (File.Exists(combinedPath))
                            {
                                if (m_fetchingFileForShellExecute)
                                {
                                    ShellExecuteFile( combinedPath );
                                }
                                else
                                {
                                    if (m_PerforceFileAvailable != null)
                                    {
                                        // The original name is posted as the requested name, so it
                                        // matches m_currentFile, while combinedPath is the file
                                        // that is actually read.
                                        BeginInvoke(m_PerforceFileAvailable, new object[]{this, filename, versionToFetch, combinedPath, string.Empty});
                                    }
                                }
                                return;
                            }
                        }
                    }
                }

                // Also reached when MDIMainForm is not open, because then no legacy folder is
                // tried.
                errorString = String.Format("File '{0}' not found.", filename);
            }
            catch (Exception ex)
            {
                errorString = "An internal error occurred;" + Environment.NewLine + ex.Message;
            }

            // The error goes to a message box for shell-execute requests and to the pane
            // otherwise; failures while posting, such as on a disposed control, are swallowed.
            if (errorString != String.Empty)
            {
                try
                {
                    if ( m_fetchingFileForShellExecute )
                    {
                        MessageBox.Show( errorString, m_appTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
                    }
                    else
                    {
                        if (m_PerforceFileAvailable != null)
                        {
                            BeginInvoke(m_PerforceFileAvailable, new object[]{this, filename, versionToFetch, string.Empty, errorString});
                        }
                    }
                }
                catch (ObjectDisposedException)
                {
                }
                catch (Exception)
                {
                }
            }
        }


        #region INITIALIZE: Init Code
        // ----------------------------------------------------------------------

        private void InitializeComponent()
        {
            this.labelTitleBar = new System.Windows.Forms.Label();
            this.textSource = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            //
            // labelTitleBar
            //
            this.labelTitleBar.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.labelTitleBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelTitleBar.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.labelTitleBar.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.labelTitleBar.Location = new System.Drawing.Point(0, 0);
            this.labelTitleBar.Name = "labelTitleBar";
            this.labelTitleBar.Size = new System.Drawing.Size(292, 16);
            this.labelTitleBar.TabIndex = 0;
            this.labelTitleBar.Text = "Source View";
            //
            // textSource
            //
            this.textSource.BackColor = System.Drawing.SystemColors.Window;
            this.textSource.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textSource.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textSource.HideSelection = false;
            this.textSource.Location = new System.Drawing.Point(0, 17);
            this.textSource.Multiline = true;
            this.textSource.Name = "textSource";
            this.textSource.ReadOnly = true;
            this.textSource.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textSource.Size = new System.Drawing.Size(292, 254);
            this.textSource.TabIndex = 1;
            this.textSource.WordWrap = false;
            //
            // source_view
            //
            this.Controls.Add(this.textSource);
            this.Controls.Add(this.labelTitleBar);
            this.Size = new System.Drawing.Size(292, 271);
            this.Text = "source_view";

            this.ResumeLayout( false );
            this.PerformLayout();
        }
        // ----------------------------------------------------------------------
        #endregion


        #region DISPOSE: Dispose Code
        // ----------------------------------------------------------------------
        protected override void Dispose( bool disposing )
        {
            // Under the lock, clears the request and sets the abort state before waking the
            // worker, so the worker sees AbortThread as soon as it takes the lock, and any late
            // result no longer matches the cleared file and version.
            if ( disposing )
            {
                lock (m_fileFetchMutexObject)
                {
                    m_currentFile = String.Empty;
                    m_currentVersion = -1;
                    m_currentState = FileLoadState.FileLoadStateAbortThread;
                    m_fileLoaderEvent.Set();
                }
            }

            // Called for both disposing and finalizer paths; only the disposing path stops the
            // worker.
            base.Dispose (disposing);
        }
        // ----------------------------------------------------------------------
        private void source_view_DisplayString( Object sender, string message, MessageBoxIcon icon, MessageBoxButtons buttons )
        {
            // Shows the message owned by this control; a disposed control is ignored, and any
            // other failure is passed to LogWindow with the message included.
            try
            {
                MessageBox.Show( this, message, m_appTitle, buttons, icon );
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception ex)
            {
                LogWindow.ShowStandardException(
                    ex,
                    String.Format( "The source view window wanted to display a string, but an error was caught.  The string is \n{0}", message));
            }
        }
        // ----------------------------------------------------------------------
        #endregion


        #region BETWEEN THREADS: PerforceFileAvailable
        // ----------------------------------------------------------------------
        private void source_view_PerforceFileAvailable( Object sender, string fileName, int version, string localFileName, string strErrorString )
        {
            // Runs on the UI thread for every posted result. A result is used only if its name and
            // version still match the current request; otherwise it belongs to an older request
            // and is dropped without changing anything.
            bool needLoadFileCalls = false;

            try
            {
                lock (m_fileFetchMutexObject)
                {
                    if (fileName == m_currentFile && version == m_currentVersion)
                    {
                        // A non-empty error text takes priority: the pane shows the error and the
                        // title loses its line suffix.
                        if (strErrorString != String.Empty)
                        {
                            m_currentState = FileLoadState.FileLoadStateLoadError;
                            textSource.Text = strErrorString;
                            m_controlShowingRealSourceFile = false;
                            labelTitleBar.Text = "Source View";
                        }
                        else
                        {
                            // The state is set inside the lock, but the file reading and control
                            // updates below run outside it, so the worker is not held up while the
                            // text box is filled.
                            m_currentState = FileLoadState.FileLoadStateFileLoaded;
                            needLoadFileCalls = true;
                        }
                    }
                }

                if (needLoadFileCalls)
                {
                    // An empty name is the clear request posted by the worker for LoadNewFile with
                    // an empty file name.
                    if ( fileName == null || fileName == String.Empty )
                    {
                        textSource.Text     = String.Empty;
                        m_controlShowingRealSourceFile = false;
                        labelTitleBar.Text = "Source View";
                    }
                    else
                    {
                        // The order matters: the text must be in place before JumpToLineNumber
                        // computes character indexes, and the flag is set before the last title
                        // update so that "(Ln n)" appears, since the update inside
                        // JumpToLineNumber still sees the flag as false.
                        LoadFileIntoSourceWindow( localFileName );
                        JumpToLineNumber( m_currentLine );
                        m_controlShowingRealSourceFile = true;
                        UpdateTitleBarCursorPosition();
                    }
                }
            }
            catch (Exception ex)
            {
                // For example a read failure in LoadFileIntoSourceWindow; the error text replaces
                // the pane contents, although the state has already been set to FileLoaded.
                textSource.Text = "An error occurred while loading the source file.  Details are:" + Environment.NewLine + ex.Message;
                m_controlShowingRealSourceFile = false;
                labelTitleBar.Text = "Source View";
            }
        }
        // ----------------------------------------------------------------------
        private void textSource_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                // Keeps the "(Ln n)" title in step with clicks; errors are ignored so mouse input
                // never raises a dialog.
                UpdateTitleBarCursorPosition();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Updates the titlbar to display the which line the selection is at.
        /// </summary>
        private void UpdateTitleBarCursorPosition()
        {
            // GetLineFromCharIndex is zero-based, so the caret on the first line shows "Ln 1";
            // after JumpToLineNumber(3) the selection starts at line index 2 and the title shows
            // "Ln 3".
            if (m_controlShowingRealSourceFile)
            {
                int currentLineStart = textSource.GetLineFromCharIndex(textSource.SelectionStart);
                labelTitleBar.Text = String.Format("Source View (Ln {0})", currentLineStart + 1);
            }
            else
            {
                labelTitleBar.Text = "Source View";
            }
        }

        #endregion
 
        #region THREAD FUNCTION
        // ----------------------------------------------------------------------
        private void PerforceWorkerThread()
        {
            // Serves one request per wake-up. It copies the request under the lock, then does all
            // slow work outside it, checking IsStillInterested after each step so that a request
            // replaced by a newer LoadNewFile is dropped. The order of sources is: the workspace
            // file from p4 fstat, the revision cache, then a download into the cache.
            try
            {
                while (true)
                {
                        // WaitOne without a timeout returns only when the event is signalled, and
                        // returns true when it does.
                        bool success = m_fileLoaderEvent.WaitOne();
                        if (!success)
                        {
                            throw new Exception("Failed to wait on the file loaded event");
                        }

                        string strFileToFetch = String.Empty;
                        int    versionToFetch = -1;

                        lock (m_fileFetchMutexObject)
                        {
                            // Reset happens inside the lock, so a Set from LoadNewFile can only
                            // come before this point, and is then read below, or after it, and
                            // then wakes the next pass.
                            m_fileLoaderEvent.Reset();

                            // Set only by Dispose; leaving the loop ends the thread.
                            if (m_currentState == FileLoadState.FileLoadStateAbortThread)
                            {
                                break;
                            }
                            else if (m_currentState == FileLoadState.FileLoadStateFetchingFile)
                            {
                                // Copies the request so the rest of the pass can run without
                                // holding the lock.
                                strFileToFetch = m_currentFile;
                                versionToFetch = m_currentVersion;

                                // and just fall down to the fetch stage
                            }
                            else if (m_currentState == FileLoadState.FileLoadStateFileLoaded)
                            {
                                // Nothing to fetch; the loop goes back to waiting. The same holds
                                // for LoadError and Noop below.
                                continue;
                            }
                            else if (m_currentState == FileLoadState.FileLoadStateLoadError)
                            {
                                continue;
                            }
                            else if (m_currentState == FileLoadState.FileLoadStateNoop)
                            {
                                // there's nothing to do. We're probably exiting the app.
                                continue;
                            }
                            else
                            {
                                // Reached only for a value outside the enum, which ends the
                                // thread.
                                break;
                            }
                        }

                        // Anything after this comment! does not have the lock in case we are switching which
                        // file we're loading we don't want to block the UI thread while doing IO

                        // if we're loading an empty string, it means "clear" the window
                        if (strFileToFetch == null || strFileToFetch == String.Empty)
                        {
                            // A clear request is posted only for display requests; a shell-execute
                            // request for an empty name does nothing.
                            if (m_PerforceFileAvailable != null)
                            {
                                if (!m_fetchingFileForShellExecute)
                                {
                                    BeginInvoke(m_PerforceFileAvailable, new object[]{this, strFileToFetch, versionToFetch, string.Empty, string.Empty});
                                }
                            }
                            continue;
                        }

                        // Get a safe copy of the perforce settings for this thread.  Don't
                        // contend with the UI thread for access.
                        SharedPerforceSettings localPerforceSettings = s_PerforceSettings.ThreadSafeClone();

                        // Checked before any process is started, in case a newer LoadNewFile
                        // arrived while this thread was waking up.
                        if (IsStillInterested(strFileToFetch, versionToFetch) == false)
                        {
                            continue;
                        }

                        // p4 mode needs both server and user; the web mode, used only when p4 mode
                        // is off, needs its base address. With neither mode on, the pass
                        // continues, finds no workspace file, and can show only a file already in
                        // the cache.
                        if (localPerforceSettings.s_Perforce_UsePerforce &&
                                (String.IsNullOrEmpty(localPerforceSettings.s_Perforce_Default_P4PORT) ||
                                 String.IsNullOrEmpty(localPerforceSettings.s_Perforce_Default_P4USER)))
                        {
                            string msg = "Unable to retrieve file.  Set perforce variables under 'Tools | Options' menu.";

                            if (m_fetchingFileForShellExecute)
                            {
                                // For a shell-execute request the message is shown directly from
                                // this thread and nothing is posted to the pane.
                                MessageBox.Show( msg, m_appTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
                            }
                            else if (m_PerforceFileAvailable != null)
                            {
                                BeginInvoke(m_PerforceFileAvailable, new object[]{this, strFileToFetch, versionToFetch, string.Empty, msg});
                            }
                            continue;
                        }
                        else if (!localPerforceSettings.s_Perforce_UsePerforce &&
                                localPerforceSettings.s_Perforce_UsePerforceWeb &&
                                String.IsNullOrEmpty(localPerforceSettings.s_Perforce_Default_WEB))
                        {
                            string msg = "Unable to retrieve file.  Set perforce variables under 'Tools | Options' menu.";

                            if (m_fetchingFileForShellExecute)
                            {
                                MessageBox.Show( msg, m_appTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
                            }
                            else if (m_PerforceFileAvailable != null)
                            {
                                BeginInvoke(m_PerforceFileAvailable, new object[]{this, strFileToFetch, versionToFetch, string.Empty, msg});
                            }
                            continue;
                        }

                        // Returns an empty string unless p4 mode is on, a client is set, and the
                        // workspace holds exactly the requested revision.
                        string strReturnCacheFileName  = FindFileMappedLocally( strFileToFetch, versionToFetch, localPerforceSettings );

                        // The fstat call can take up to its timeout, so the request is checked
                        // again before its result is used.
                        if (IsStillInterested(strFileToFetch, versionToFetch) == false)
                        {
                            continue;
                        }

                        if (strReturnCacheFileName != String.Empty)
                        {
                            if ( m_fetchingFileForShellExecute )
                            {
                                // The workspace file itself is opened; it is not copied into the
                                // cache.
                                ShellExecuteFile( strReturnCacheFileName );
                            }
                            else
                            {
                                // For display, the workspace file is passed through
                                // ReformatLocallyMappedFile, which gives the ".num" cache copy, or
                                // the workspace path if that step fails.
                                strReturnCacheFileName = ReformatLocallyMappedFile( strFileToFetch, versionToFetch, strReturnCacheFileName );

                                if (m_PerforceFileAvailable != null)
                                {
                                    BeginInvoke(m_PerforceFileAvailable, new object[]{this, strFileToFetch, versionToFetch, strReturnCacheFileName, string.Empty});
                                }
                            }
                        }
                        else
                        {
                            // Shell-execute requests look for the plain cache name and display
                            // requests for the ".num" name, because hasLineNumbers is the inverse
                            // of m_fetchingFileForShellExecute.
                            strReturnCacheFileName = FindFileFullyCached(strFileToFetch, versionToFetch, !m_fetchingFileForShellExecute);

                            if (strReturnCacheFileName != String.Empty)
                            {
                                if ( m_fetchingFileForShellExecute )
                                {
                                    ShellExecuteFile( strReturnCacheFileName );
                                }
                                else if (m_PerforceFileAvailable != null)
                                {
                                    BeginInvoke(m_PerforceFileAvailable, new object[]{this, strFileToFetch, versionToFetch, strReturnCacheFileName, string.Empty});
                                }
                            }
                            else
                            {
                                // Checked once more before a download, which is the slowest step.
                                if (IsStillInterested(strFileToFetch, versionToFetch) == false)
                                {
                                    continue;
                                }

                                string strFetchError;

                                // p4 mode takes priority; otherwise the HTTP path runs, and it
                                // returns its disabled message when web mode is also off.
                                if (localPerforceSettings.s_Perforce_UsePerforce)
                                {
                                    strFetchError = FetchThisFileToLocalCacheWithP4( strFileToFetch, versionToFetch, localPerforceSettings );
                                }
                                else
                                {
                                    strFetchError = FetchThisFileToLocalCacheWithHttp( strFileToFetch, versionToFetch, localPerforceSettings );
                                }

                                // The download has finished, but if the request changed meanwhile
                                // its result is not posted; the cached files stay for later
                                // requests.
                                if (IsStillInterested(strFileToFetch, versionToFetch) == false)
                                {
                                    continue;
                                }

                                // A successful fetch writes both cache names, so the name matching
                                // this request's kind is rebuilt here. On failure
                                // strReturnCacheFileName is still the empty string from
                                // FindFileFullyCached.
                                if (strFetchError == string.Empty)
                                {
                                    strReturnCacheFileName = CreateFileNameForCache(strFileToFetch, versionToFetch, !m_fetchingFileForShellExecute);
                                }

                                if ( m_fetchingFileForShellExecute )
                                {
                                    ShellExecuteFile( strReturnCacheFileName );
                                }
                                else if (m_PerforceFileAvailable != null)
                                {
                                    BeginInvoke(m_PerforceFileAvailable, new object[]{this, strFileToFetch, versionToFetch, strReturnCacheFileName, strFetchError});
                                }
                            }
                        }
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception ex)
            {
                try
                {
                    // Reached only when an exception escapes the loop, so the worker has ended and
                    // later requests for depot paths are no longer served.
                    BeginInvoke(m_SourceViewDisplayString, new object[]{this, "The source file loading thread caught an exception. Source file loading might be disabled.  The specific error was \n" + ex.Message, MessageBoxIcon.Exclamation, MessageBoxButtons.OK});
                }
                catch (ObjectDisposedException)
                {
                }
                catch (Exception)
                {
                }
            }
        }
        // ----------------------------------------------------------------------
        #endregion


        #region POST ACTIONS: Jump to Line
        // ----------------------------------------------------------------------
        private void JumpToLineNumber( uint lineNumber )
        {
            // Selects line lineNumber, counted from 1: for lineNumber 3 it selects from the first
            // character of line index 2 to the first character of index 3.
            // GetFirstCharIndexFromLine returns -1 past the last line, and the Math.Max calls turn
            // that into 0.
            int  previousLineStart  = Math.Max( this.textSource.GetFirstCharIndexFromLine( Math.Max( (int)lineNumber-1, 0 ) ), 0 );
            int  currentLineStart   = Math.Max( this.textSource.GetFirstCharIndexFromLine( Math.Max( (int)lineNumber,   0 ) ), 0 );

            // Edge cases traced: lineNumber 0 gives start 0 and length 0, so the caret sits at the
            // top; on the last line the second index is clamped to 0, so the length is 0 and the
            // caret sits at that line's start; beyond the text both are 0.
            this.textSource.Select( previousLineStart, Math.Max( currentLineStart - previousLineStart, 0 ) );
            // Scrolls the selection into view; HideSelection is false, so the highlight stays
            // visible without focus.
            this.textSource.ScrollToCaret();
            // Shows the new line in the title, but only once m_controlShowingRealSourceFile is
            // true.
            UpdateTitleBarCursorPosition();
        }
        // ----------------------------------------------------------------------
        #endregion


        #region SUB THREAD UTIL: Create file name for cache
        // ----------------------------------------------------------------------
        private string CreateFileNameForCache( string filename, int version, bool hasLineNumbers )
        {
            // "//depot/a/b.cpp" with version 7 and hasLineNumbers gives extension ".cpp", and
            // ChangeExtension turns the name into "//depot/a/b.rev7.num.cpp"; without
            // hasLineNumbers it becomes "//depot/a/b.rev7.cpp".
            string extension = System.IO.Path.GetExtension(filename);
            filename = System.IO.Path.ChangeExtension(filename, ".rev" + version.ToString() + (hasLineNumbers ? ".num" : string.Empty) + extension);
            // WithoutDepot strips the leading "//", so the depot path becomes a relative path
            // under the cache folder. The example above ends up as
            // <trace_path>\PelmedexTraceViewerPerforceFileCache\depot\a\b.rev7.num.cpp.
            return Helpers.to_native_path_separators( System.IO.Path.Combine( System.IO.Path.Combine( norsavio_interop.trace_path, "PelmedexTraceViewerPerforceFileCache"), WithoutDepot( filename ) ) );
        }
        // ----------------------------------------------------------------------
        private string FindFileFullyCached( string strFileToFetch, int versionToFetch, bool hasLineNumbers )
        {
            // Only a file's existence is checked; a file that is present is used for that revision
            // without comparing it to the depot.
            string strCacheFileName = CreateFileNameForCache( strFileToFetch, versionToFetch, hasLineNumbers );

            if (!File.Exists( strCacheFileName ) )
            {
                return String.Empty;
            }

            return strCacheFileName;
        }
        // ----------------------------------------------------------------------
        #endregion


        #region SUB THREAD UTIL: is still interested?
        // ----------------------------------------------------------------------
        private bool IsStillInterested( string strFileToFetch, int versionToFetch )
        {
            // True only while this exact file and version is still being fetched; a newer request,
            // Dispose or a result that already arrived all make it false.
            bool stillInterested = false;

            lock (m_fileFetchMutexObject)
            {
                if (m_currentState == FileLoadState.FileLoadStateFetchingFile &&
                    strFileToFetch == m_currentFile &&
                    versionToFetch == m_currentVersion )
                {
                    stillInterested = true;
                }
            }

            return stillInterested;
        }
        // ----------------------------------------------------------------------
        #endregion


        #region SUB THREAD UTIL: Fetch file to local cache
        // ----------------------------------------------------------------------
        private string FetchThisFileToLocalCacheWithP4( string strFileToFetch, int versionToFetch, SharedPerforceSettings localPerforceSettings )
        {
            // Runs p4 print for the revision into a temporary file, then stores it under the plain
            // cache name and lets Helpers.unix_to_dos write the ".num" name from it. It returns an
            // empty string on success or error text that includes the p4 variables, and it deletes
            // the temporary file in every case.
            string strError      = "Unknown exception while loading file";
            string strTempPerforceDownloadFileName = String.Empty;

            try
            {
                if ( !localPerforceSettings.s_Perforce_UsePerforce )
                {
                    strError = "(Perforce usage is disabled.)";
                    return strError;
                }

                // The temporary name is made inside the cache folder, from the current time.
                strTempPerforceDownloadFileName = GetTempPerforceDownloadFileName();

                System.Diagnostics.Process perforceFile = new System.Diagnostics.Process();
                perforceFile.StartInfo.UseShellExecute = false;
                perforceFile.StartInfo.RedirectStandardOutput = true;
                perforceFile.StartInfo.RedirectStandardError = true;
                perforceFile.StartInfo.CreateNoWindow = true;
                perforceFile.StartInfo.FileName = PERFORCE_EXECUTABLE_NAME;
                // Port and user go on the command line here, not in the environment. For
                // "//depot/a.cpp" and version 7 the request is for "//depot/a.cpp#7"; -q drops
                // p4's header line from the printed file and -o writes the content to the
                // temporary file.
                perforceFile.StartInfo.Arguments = String.Format(@"-p {2} -u {3} print -q -o {0} {1}",
                        QuoteArgument( strTempPerforceDownloadFileName ),
                        QuoteArgument( strFileToFetch + "#" + versionToFetch.ToString() ),
                        QuoteArgument( localPerforceSettings.s_Perforce_Default_P4PORT ),
                        QuoteArgument( localPerforceSettings.s_Perforce_Default_P4USER ) );
                // Writes the full argument line, server and user included, to the console.
                Console.WriteLine(String.Format("P4 command is 'p4 {0}'", perforceFile.StartInfo.Arguments));

                // Fresh builders for this run, so the error text below contains only this
                // process's output.
                sg_PerforceOutputStringBuilder = new StringBuilder();
                sg_PerforceErrorStringBuilder = new StringBuilder();

                perforceFile.OutputDataReceived += new System.Diagnostics.DataReceivedEventHandler( PerforceOutputDataReceived );
                perforceFile.ErrorDataReceived += new System.Diagnostics.DataReceivedEventHandler( PerforceErrorDataReceived );
                perforceFile.Start();

                // Asynchronous reading is started after Start, as Process requires, so that full
                // output and error pipes cannot block p4 while this thread waits.
                perforceFile.BeginOutputReadLine();
                perforceFile.BeginErrorReadLine();

                // Waits up to 45000 ms; HasExited false afterwards means p4 was still running when
                // the wait ended, which is reported as a timeout.
                perforceFile.WaitForExit(45000);

                bool copyToRevisionCache = false;
                if (perforceFile.HasExited)
                {
                    // Success is judged only by the temporary file existing, not by the exit code.
                    if (File.Exists(strTempPerforceDownloadFileName))
                    {
                        copyToRevisionCache = true;
                    }
                    else
                    {
                        string strPerforceErrorString = sg_PerforceErrorStringBuilder.ToString();

                        strError = String.Format("Error loading file. The extended error information is :{1}{0}{1}{2}", strPerforceErrorString, Environment.NewLine, GetPerforceVariables(localPerforceSettings) );
                    }
                }
                else
                {
                    strError = String.Format("The timeout expired before the file could be loaded.{0}{1}", Environment.NewLine, GetPerforceVariables(localPerforceSettings) );
                }

                perforceFile.Close();

                if (copyToRevisionCache)
                {
                    try
                    {
                        string strCacheFileName       = CreateFileNameForCache(strFileToFetch, versionToFetch, false);
                        string strCacheFileNameWithNumbers = CreateFileNameForCache(strFileToFetch, versionToFetch, true);
                        // Everything before the last slash or backslash of the cache name is its
                        // folder, created here when missing.
                        string strDirectoryForCachedFiles = strCacheFileName.Substring(0, strCacheFileName.LastIndexOfAny( new char[] { '\\', '/' } ) );

                        if ( !Directory.Exists( strDirectoryForCachedFiles ) )
                        {
                            Directory.CreateDirectory( strDirectoryForCachedFiles );
                        }

                        // File.Move coammnd is probably more efficient, but I don't trust the result.
                        File.Copy( strTempPerforceDownloadFileName, strCacheFileName, true );
                        // The plain copy is the input and the ".num" name the output, so both
                        // cache names exist once this succeeds.
                        Helpers.unix_to_dos(strCacheFileName, strCacheFileNameWithNumbers, true);

                        // Cleared only after both cache files are written.
                        strError = string.Empty;
                    }
                    catch (Exception ex)
                    {
                        strError = "A local disk error was caught. " + ex.Message;
                    }
                }
            }
            catch (Exception ex)
            {
                strError = String.Format("Exception caught while loading file. The extended error information is :{1}{0}{1}{2}", ex.ToString(), Environment.NewLine, GetPerforceVariables(localPerforceSettings) );
            }

            try
            {
                // File.Delete fails on a read-only file, so that attribute is removed first; XOR
                // clears the bit here because it was just checked to be set. Cleanup errors are
                // ignored.
                if (File.Exists(strTempPerforceDownloadFileName))
                {
                    System.IO.FileAttributes attrib = File.GetAttributes(strTempPerforceDownloadFileName);

                    if ( (attrib & System.IO.FileAttributes.ReadOnly) > 0 )
                    {
                        File.SetAttributes(strTempPerforceDownloadFileName, attrib ^ System.IO.FileAttributes.ReadOnly);
                    }

                    File.Delete(strTempPerforceDownloadFileName);
                }
            }
            catch (Exception)
            {
            }

            return strError;
        }
        // ----------------------------------------------------------------------
        private string FetchThisFileToLocalCacheWithHttp( string strFileToFetch, int versionToFetch, SharedPerforceSettings localPerforceSettings )
        {
            // Downloads the revision over HTTP into a temporary file, then fills both cache names
            // as the p4 path does; it returns an empty string on success or error text.
            string strError      = "Unknown exception while loading file";
            string strTempPerforceDownloadFileName = String.Empty;

            try
            {
                if ( !localPerforceSettings.s_Perforce_UsePerforceWeb )
                {
                    strError = "(Perforce usage is disabled.)";
                    return strError;
                }

                strTempPerforceDownloadFileName = GetTempPerforceDownloadFileName();

                // The temporary file lives in the cache folder, which may not exist yet, so its
                // folder is created before the download.
                string strDirectoryForCachedFiles = strTempPerforceDownloadFileName.Substring(0, strTempPerforceDownloadFileName.LastIndexOfAny( new char[] { '\\', '/' } ) );

                if ( !Directory.Exists( strDirectoryForCachedFiles ) )
                {
                    Directory.CreateDirectory( strDirectoryForCachedFiles );
                }

                // A slash is added if missing, then the depot path is appended to the base
                // address.
                string downloadUrlBase = localPerforceSettings.s_Perforce_Default_WEB;
                if (!downloadUrlBase.EndsWith("/"))
                {
                    downloadUrlBase += @"/";
                }
                downloadUrlBase += strFileToFetch;

                System.Net.WebClient webClient = new System.Net.WebClient();
                
                // A query string is required for automatically retrieving the correct revision
                webClient.QueryString = new System.Collections.Specialized.NameValueCollection();
                webClient.QueryString.Add("rev1", versionToFetch.ToString());
                // UseDefaultCredentials sends the current Windows user's credentials, and a null
                // Proxy makes the request go out without a proxy.
                webClient.UseDefaultCredentials = true;
                webClient.Proxy           = null;
                // Throws on HTTP or network failures; the outer catch turns that into error text,
                // and the cleanup below still removes any partial file.
                webClient.DownloadFile( downloadUrlBase, strTempPerforceDownloadFileName );
 
                try
                {
                    // Same cache step as in the p4 path: the plain name is copied from the
                    // download and the ".num" name is made from it.
                    string strCacheFileName       = CreateFileNameForCache(strFileToFetch, versionToFetch, false);
                    string strCacheFileNameWithNumbers = CreateFileNameForCache(strFileToFetch, versionToFetch, true);
                    string strDirectoryForCachedFilesInCache = strCacheFileName.Substring(0, strCacheFileName.LastIndexOfAny( new char[] { '\\', '/' } ) );

                    if ( !Directory.Exists( strDirectoryForCachedFilesInCache ) )
                    {
                        Directory.CreateDirectory( strDirectoryForCachedFilesInCache );
                    }

                    // File.Move coammnd is probably more efficient, but I don't trust the result.
                    File.Copy( strTempPerforceDownloadFileName, strCacheFileName, true );
                    Helpers.unix_to_dos(strCacheFileName, strCacheFileNameWithNumbers, true);

                    strError = string.Empty;
                }
                catch (Exception ex)
                {
                    strError = "A local disk error was caught. " + ex.Message;
                }
            }
            catch (Exception ex)
            {
                // Also reached when the address cannot be built, for example when the web base
                // setting is null.
                strError = String.Format("Exception caught while loading file. The extended error information is :{1}{0}{1}{2}", ex.ToString(), Environment.NewLine, GetPerforceVariables(localPerforceSettings) );
            }

            try
            {
                // The same read-only clearing and deletion as in the p4 path; cleanup errors are
                // ignored.
                if (File.Exists(strTempPerforceDownloadFileName))
                {
                    System.IO.FileAttributes attrib = File.GetAttributes(strTempPerforceDownloadFileName);

                    if ( (attrib & System.IO.FileAttributes.ReadOnly) > 0 )
                    {
                        File.SetAttributes(strTempPerforceDownloadFileName, attrib ^ System.IO.FileAttributes.ReadOnly);
                    }

                    File.Delete(strTempPerforceDownloadFileName);
                }
            }
            catch (Exception)
            {
            }

            return strError;
        }
        // ----------------------------------------------------------------------
        private string ReformatLocallyMappedFile( string strFileToFetch, int versionToFetch, string localMappedFile )
        {
            // Gives the display a ".num" copy of a workspace file under the cache name for that
            // revision, regenerating it only when the workspace file is newer. Any exception, or a
            // missing workspace file, returns the workspace path itself, which is then shown as it
            // is.
            try
            {
                if (!File.Exists(localMappedFile))
                {
                    return localMappedFile;
                }

                // The ".num" name is used because this is called only for display requests.
                string strCacheFileName = CreateFileNameForCache(strFileToFetch, versionToFetch, true);
                string strDirectoryForCachedFiles = strCacheFileName.Substring(0, strCacheFileName.LastIndexOfAny( new char[] { '\\', '/' } ) );

                if ( !Directory.Exists( strDirectoryForCachedFiles ) )
                {
                    Directory.CreateDirectory( strDirectoryForCachedFiles );
                }

                // Note: if the file is already there, we assume we don't need to "fetch" it.
                if (File.Exists(strCacheFileName))
                {
                    // A cache copy written at or after the workspace file's last change is reused;
                    // an older one is removed and made again.
                    if (File.GetLastWriteTime( strCacheFileName ) >= File.GetLastWriteTime( localMappedFile ))
                    {
                        return strCacheFileName;
                    }
                    
                    System.IO.FileAttributes attrib = File.GetAttributes(strCacheFileName);

                    if ( (attrib & System.IO.FileAttributes.ReadOnly) > 0 )
                    {
                        File.SetAttributes(strCacheFileName, attrib ^ System.IO.FileAttributes.ReadOnly);
                    }

                    File.Delete(strCacheFileName);
                }

                // Written from the workspace file straight to the ".num" name; no plain cache copy
                // is made on this path.
                Helpers.unix_to_dos( localMappedFile, strCacheFileName, true );

                return strCacheFileName;
            }
            catch (Exception)
            {
            }

            return localMappedFile;
        }
        // ----------------------------------------------------------------------
        private void UpdateEnvironmentVariable(StringDictionary stringDictionary, string name, string value)
        {
            // StringDictionary.Add throws when the key already exists, as it can for variables
            // inherited from this process, so the old entry is removed first.
            if (stringDictionary.ContainsKey(name))
            {
                stringDictionary.Remove(name);
            }

            stringDictionary.Add(name, value);
        }
        // ----------------------------------------------------------------------
        private string FindFileMappedLocally( string depotFile, int version, SharedPerforceSettings localPerforceSettings )
        {
            // Asks p4 fstat whether the client workspace holds the requested revision, and returns
            // the workspace path only when the file is mapped, its have revision equals the
            // requested version, a client path is reported, and nothing was written to standard
            // error.
            string localFileName = string.Empty;

            try
            {
                // Without p4 mode or a client there is no workspace to look in, so the caller goes
                // on to the cache.
                if ( !localPerforceSettings.s_Perforce_UsePerforce )
                {
                    return string.Empty;
                }

                if (string.IsNullOrEmpty(localPerforceSettings.s_Perforce_Default_P4CLIENT))
                {
                    return string.Empty;
                }

                System.Diagnostics.Process perforceFile = new System.Diagnostics.Process();
                perforceFile.StartInfo.UseShellExecute = false;
                perforceFile.StartInfo.RedirectStandardOutput = true;
                perforceFile.StartInfo.RedirectStandardError = true;
                perforceFile.StartInfo.CreateNoWindow = true;
                perforceFile.StartInfo.FileName = PERFORCE_EXECUTABLE_NAME;
                // -ztag makes fstat print one "... name value" line per field, which the parsing
                // below relies on.
                perforceFile.StartInfo.Arguments = String.Format(" -ztag fstat {0}", QuoteArgument( depotFile ));

                // Set environment variables for the process
                UpdateEnvironmentVariable(perforceFile.StartInfo.EnvironmentVariables, "P4PORT", localPerforceSettings.s_Perforce_Default_P4PORT);
                // Port, user and client reach p4 through its environment, replacing any values
                // inherited from this process.
                UpdateEnvironmentVariable(perforceFile.StartInfo.EnvironmentVariables, "P4USER", localPerforceSettings.s_Perforce_Default_P4USER);
                UpdateEnvironmentVariable(perforceFile.StartInfo.EnvironmentVariables, "P4CLIENT", localPerforceSettings.s_Perforce_Default_P4CLIENT);

                // Fresh builders, so only this run's output is parsed.
                sg_PerforceOutputStringBuilder = new StringBuilder();
                sg_PerforceErrorStringBuilder = new StringBuilder();

                perforceFile.OutputDataReceived += new System.Diagnostics.DataReceivedEventHandler( PerforceOutputDataReceived );
                perforceFile.ErrorDataReceived += new System.Diagnostics.DataReceivedEventHandler( PerforceErrorDataReceived );
                perforceFile.Start();

                perforceFile.BeginOutputReadLine();
                perforceFile.BeginErrorReadLine();

                // Up to 45000 ms; if p4 is still running, nothing is parsed and the empty result
                // sends the worker on to the cache.
                perforceFile.WaitForExit(45000);

                if (perforceFile.HasExited)
                {
                    // Any non-blank error text, such as a file not in the client view, means no
                    // workspace file is used.
                    string strPerforceErrorString = sg_PerforceErrorStringBuilder.ToString().Trim();

                    if (strPerforceErrorString == "")
                    {
                        string strPerforceOutputString = sg_PerforceOutputStringBuilder.ToString();
                        // The handlers end each line with Environment.NewLine, so splitting on
                        // '\n' leaves a trailing '\r' on each line; empty entries are dropped.
                        string[] lines = strPerforceOutputString.Split( new char[]{ '\n' }, StringSplitOptions.RemoveEmptyEntries );

                        string clientFileString = string.Empty;
                        bool   isMapped = false;
                        bool   haveMatchingVersion = false;

                        foreach (string line in lines)
                        {
                            // "... isMapped" is exactly 12 characters; the field's presence alone
                            // counts as mapped.
                            if (line.Length >= 12 && line.Substring(0,12) == "... isMapped")
                            {
                                isMapped = true;
                            }
                            else if (line.Length > 11 && line.Substring(0,11) == "... haveRev")
                            {
                                try
                                {
                                    // "... haveRev " is 12 characters, so the number starts at
                                    // index 12; the trailing '\r' counts as white space that
                                    // Convert.ToInt32 accepts, and a value that cannot be parsed
                                    // is ignored.
                                    int haveRev = Convert.ToInt32(line.Substring(12));

                                    if ( haveRev == version)
                                    {
                                        haveMatchingVersion = true;
                                    }
                                }
                                catch (Exception) { }
                            }
                            else if (line.Length > 14 && line.Substring(0,14) == "... clientFile")
                            {
                                // "... clientFile" is 14 characters plus one space, so the path
                                // starts at index 15.
                                clientFileString = line.Substring(15);
                            }
                        }

                        if (isMapped)
                        {
                            if (haveMatchingVersion)
                            {
                                if (clientFileString.Length > 0)
                                {
                                    // Trimming removes the '\r' left by the split, as well as
                                    // spaces and tabs.
                                    localFileName = clientFileString.Trim( new char[]{ '\r', ' ', '\t' } );
                                }
                            }
                        }
                    }
                }
            
                // Any exception in the call or parsing leaves the result empty, so the caller
                // falls back to the cache.
                perforceFile.Close();
            }
            catch (Exception)
            {
            }

            return localFileName;
        }
        // ----------------------------------------------------------------------
        private static string QuoteArgument( string value )
        {
            // Quotes one command-line argument: embedded double quotes are removed, and trailing
            // backslashes are doubled so they do not escape the closing quote. null gives an empty
            // pair of quotes.
            string text = (value ?? String.Empty).Replace("\"", String.Empty);

            int trailingBackslashes = 0;
            // Counts backslashes from the end; "C:\cache\" has one.
            while (trailingBackslashes < text.Length && text[text.Length - 1 - trailingBackslashes] == '\\')
            {
                trailingBackslashes++;
            }

            // "C:\cache\" becomes "C:\cache\\" inside quotes, which the receiving program reads
            // back as C:\cache\ ; 'a"b' becomes "ab".
            return "\"" + text + new String('\\', trailingBackslashes) + "\"";
        }
        // ----------------------------------------------------------------------
        private void PerforceOutputDataReceived( object sender, DataReceivedEventArgs e )
        {
            // Appends each standard output line with a new line; Process raises these events on
            // its own threads while the worker waits.
            sg_PerforceOutputStringBuilder.Append( e.Data );
            sg_PerforceOutputStringBuilder.Append( Environment.NewLine );
        }
        // ----------------------------------------------------------------------
        private void PerforceErrorDataReceived( object sender, DataReceivedEventArgs e )
        {
            // Collects standard error the same way; p4 print and fstat read it to decide whether
            // the call failed.
            sg_PerforceErrorStringBuilder.Append( e.Data );
            sg_PerforceErrorStringBuilder.Append( Environment.NewLine );
        }
        // ----------------------------------------------------------------------
        private static string WithoutDepot(string strDepotFile)
        {
            // Path.Combine returns the second part alone when it is rooted, and "//depot/..." is
            // rooted, so the leading "//" is dropped to keep the result inside the cache folder.
            Match match = streamRegex.Match( strDepotFile );

            if (match.Success)
            {
                // "//depot/a/b.cpp" becomes "depot/a/b.cpp"; names that do not match the anchored
                // pattern are returned unchanged.
                return strDepotFile.Substring( 2 );
            }

            return strDepotFile;
        }
        // ----------------------------------------------------------------------
        private static string GetTempPerforceDownloadFileName()
        {
            // The name is the current time to the millisecond, "tmp" plus 17 digits plus ".tmp",
            // under the cache folder; two calls within the same millisecond get the same name.
            return Helpers.to_native_path_separators( System.IO.Path.Combine( System.IO.Path.Combine( norsavio_interop.trace_path, "PelmedexTraceViewerPerforceFileCache"), "tmp" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".tmp" ) );
        }
        // ----------------------------------------------------------------------
        private string GetPerforceVariables( SharedPerforceSettings localPerforceSettings )
        {
            // Used only in error text, so the user can see which server, user and client the
            // failed fetch used.
            StringBuilder s = new StringBuilder();

            s.Append("$P4PORT=");
            s.Append(localPerforceSettings.s_Perforce_Default_P4PORT);
            s.Append(Environment.NewLine);
            s.Append("$P4USER=");
            s.Append(localPerforceSettings.s_Perforce_Default_P4USER);
            s.Append(Environment.NewLine);
            s.Append("$P4CLIENT=");
            s.Append(localPerforceSettings.s_Perforce_Default_P4CLIENT);
            s.Append(Environment.NewLine);

            return s.ToString();
        }
        // ----------------------------------------------------------------------
        #endregion


        #region LOAD FILE FROM CACHE
        // ----------------------------------------------------------------------
        private void LoadFileIntoSourceWindow( string strCacheFileName )
        {
            // A missing file leaves the pane as it was; the caller still selects the line and
            // marks the pane as showing a file.
            if (File.Exists(strCacheFileName))
            {
                // FileShare.Read lets other readers keep the file open while it is read;
                // StreamReader detects the encoding from a byte order mark and otherwise reads it
                // as UTF-8.
                FileStream fileStream = new FileStream(strCacheFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                TextReader reader = new StreamReader(fileStream);

                textSource.Text = reader.ReadToEnd();

                // Closing the FileStream releases the file handle; the reader is not used after
                // ReadToEnd.
                fileStream.Close();
            }
        }
        // ----------------------------------------------------------------------
        #endregion

        private void textSource_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Keeps the title's line number in step with caret moves from the keyboard; any
                // error is ignored.
                UpdateTitleBarCursorPosition();
            }
            catch (Exception)
            {
            }
        }
    }
}
