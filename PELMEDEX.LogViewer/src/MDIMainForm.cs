/*
 * Hosts the log viewer's MDI main window. It loads the persisted Configuration, opens log files
 * from the command line, the open dialogs, drag and drop, the recent-files list and the snip tool
 * into LogWindow children, and in Dispose writes window placement, splitter positions, keys and
 * configuration back. Edit and search commands go to whichever of the source view, the message
 * detail box or the active child holds the focus, and time-zone and option changes are pushed to
 * every child. A child reports its focused message through updateMessageDetail, which stores the
 * formatted text under a lock and starts a 100 ms timer; the timer's tick copies that text into
 * the detail box and source view. Once the window handle exists, a local HttpListener on the first
 * free port from 9000 to 9019 takes /viewer/ requests, and their handlers are marshalled to the UI
 * thread with BeginInvoke to act on the active LogWindow.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Reflection;
using System.Security.Permissions;

using ExtensibleDialogs;

namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// The MDI container for every log, histogram and report window. Children reach shared state
    /// through the Config, LogContext and keyManager properties and call back into
    /// updateMessageDetail, SetStatusBarLabel and add_to_mru_list.
    /// </summary>
    public class MDIMainForm : Form
    {
        // MainForm Vars/Utils
        public Configuration m_config;
        /// <summary>
        /// Shown by SetStatusBarLabel instead of a null or empty status string, and only while the
        /// progress bar is hidden.
        /// </summary>
        private const String DEFAULT_STATUS_READY_STRING = "Ready";
        /// <summary>
        /// Appended by updateView_MessageDetails after truncating long detail text;
        /// textMessageDetail_Click looks for it at the end of the box to restore the full text. It
        /// is 42 characters long: three CRLF pairs, the 34-character marker and a final CRLF.
        /// </summary>
        const string MESSAGE_DETAIL_TEXT_MORE_AVAILABLE = "\r\n\r\n\r\n<<<more...click here to expand.>>>\r\n";
        /// <summary>
        /// The last text handed to SetStatusBarLabel; it is kept even while the progress bar hides
        /// the label.
        /// </summary>
        private string m_strSavedStatusText;
        /// <summary>
        /// Guards the five saved-detail fields below, which updateMessageDetail writes as a set and
        /// updateView_MessageDetails copies out as a set, so the label, text, tags, file and line
        /// always come from the same message.
        /// </summary>
        private Object lockMessageDetail = new Object();
        /// <summary>
        /// Full, untruncated detail text; textMessageDetail_Click puts it back after the truncated
        /// view was shown.
        /// </summary>
        private string m_strSavedMessageDetailText = String.Empty;
        private string m_strSavedMessageDetailLabel = "Message Detail";
        /// <summary>
        /// Source file of the focused message; empty when none. It feeds the source view, the
        /// label's context menu and the clipboard copy item.
        /// </summary>
        private string m_strSavedMessageDetailFilename = String.Empty;
        private List<KeyValuePair<string, string>> m_smtSavedMessageDetailTags = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Source line paired with the saved file name; 0 when no message is selected.
        /// </summary>
        private uint m_uuuSavedMessageDetailLineNo = 0;
        /// <summary>
        /// True until OpenFile gets an OK from the open dialog; while true, the start directory is
        /// passed through Helpers.massage_last_open_directory instead of being used as stored.
        /// </summary>
        private Boolean m_firstOpenDialogUse = true;

        /// <summary>
        /// The process-wide ToolStripManager.Renderer found at construction; Dispose puts it back.
        /// </summary>
        private ToolStripRenderer m_previousToolStripManager;
        private LogViewerToolStripRenderer m_privateToolStripManager;

        /// <summary>
        /// Defers the detail update: updateMessageDetail starts it, and its first tick stops it and
        /// paints the latest saved values, so a burst of selection changes costs one repaint.
        /// </summary>
        private System.Windows.Forms.Timer m_timerMessageDetailUpdate;
        /// <summary>
        /// Signature used with BeginInvoke so that dropped files are opened after the drop event
        /// has returned.
        /// </summary>
        private delegate void DroppedFilesHandler(Object sender, String[] files);
        /// <summary>
        /// Null whenever the source view is hidden; it is created in the constructor or in
        /// SourceViewToolStripMenuItem_Click and sits in Panel1 of the split container named
        /// "splitContainer1".
        /// </summary>
        private source_view sourceViewWindow;
        /// <summary>
        /// A separate instance that is never placed on the form;
        /// openSourceFileToolStripMenuItem_Click uses it to open the current source file, and
        /// Dispose disposes it explicitly.
        /// </summary>
        private source_view sourceViewForShellExecute = new source_view();
        private SimpleTextSearcher textMessageDetailSimpleSearcher;
        /// <summary>
        /// Process id of the last launched trace-config program; 0 means none is known and forces a
        /// fresh launch or a file-exists check.
        /// </summary>
        private int m_savedTraceConfigProcId = 0;
        /// <summary>
        /// Last bounds seen in the Normal state; Dispose saves these instead of the current bounds,
        /// so a window closed while minimized keeps its restored size. The -1 values are replaced
        /// in HandleCreated before they can be saved.
        /// </summary>
        private Rectangle m_lastRestoredPosition = new Rectangle(-1, -1, -1, -1);
        /// <summary>
        /// Executable name matched against a running process's main module path and joined with
        /// this assembly's directory to launch or probe for the program.
        /// </summary>
        private String m_appTraceConfig = Helpers.make_decorated_module_exe_name("inintraceconfig");

        LogReaderContext m_logContext;
        KeyManager m_keyManager;

        /// <summary>
        /// Starts as a bare file name; locate_help_file replaces it with a full path when one of
        /// its candidate files exists beside the executable.
        /// </summary>
        String HELPFILE_NAME = "lorbetia.chm";

        /// <summary>
        /// Hooked and posted with BeginInvoke from HandleCreated, so the association dialog opens
        /// after the handle-creation event has returned.
        /// </summary>
        private event EventHandler m_AskAboutAssocAtStartup;

        //HTTP handling
        private delegate void ViewerHttpHandler(HttpListenerRequest request, HttpListenerResponse response);
        /// <summary>
        /// Invoked through BeginInvoke by MDIMainForm_DragDrop; its only subscriber is
        /// MDIMainForm_HandleDroppedFiles.
        /// </summary>
        private event DroppedFilesHandler m_handleDroppedFiles;
        /// <summary>
        /// Stays null when HttpListener is unsupported or no port in the range could be bound; the
        /// async callbacks and FormClosed test for null.
        /// </summary>
        private HttpListener m_httpListener = null;
        /// <summary>
        /// -1 until a listener starts; DefWndProc hands this value back to a caller that sends the
        /// matching window message.
        /// </summary>
        private int m_httpListenerPort = -1;

        /// <summary>
        /// Created on demand by get_filter_config_dialog and kept alive after being hidden;
        /// FormClosed copies its local configuration back before dropping it.
        /// </summary>
        FilterConfigDlg m_filterConfigDlg = null;

        /// <summary>
        /// The order of steps matters: designer controls must exist before fonts, menus and the
        /// split container are set up, and the configuration must be loaded before anything reads
        /// m_config. Files named on the command line are opened last, once menus and the detail
        /// timer are ready.
        /// </summary>
        public MDIMainForm(String[] Args)
        {
            //needed for the designer
            InitializeComponent();

            //need to create an instance of the ToolStripManager, but also need to preserve the original
            m_privateToolStripManager = new LogViewerToolStripRenderer();
            // Saved before the swap so that Dispose can restore the renderer that was active
            // before this form existed.
            m_previousToolStripManager = ToolStripManager.Renderer;
            ToolStripManager.Renderer = m_privateToolStripManager;

            //event to handle dropped/recieved files
            m_handleDroppedFiles += new DroppedFilesHandler(MDIMainForm_HandleDroppedFiles);

            //create a new SimpleTextSearcher instance
            textMessageDetailSimpleSearcher = new SimpleTextSearcher(textMessageDetail);
            
            //make sure we can find our help file
            locate_help_file();

            // Load Configuration
            m_config = Configuration.Load();
            // The reader context is created before the key manager because the key manager is
            // built from it; keys themselves are loaded later in HandleCreated.
            m_logContext = new LogReaderContext();
            m_keyManager = new KeyManager(m_logContext);

            // Set Main Window Position
            try
            {
                // Each configuration step sits in its own try so that a bad value only skips that
                // step instead of aborting construction.
                if (m_config.mainConfig.Maximized == true)
                    this.WindowState = FormWindowState.Maximized;
            }
            catch (Exception) { }

            // Set the Message Detail Font
            ConfigurationMain mainConfig;

            try
            {
                mainConfig = m_config.mainConfig;
                // The font is only replaced when a family name is stored; otherwise the designer
                // font stays, and the stored size is used only together with a name.
                if ((mainConfig.MessageDetailFontFamilyName != null) && (mainConfig.MessageDetailFontFamilyName != String.Empty))
                    this.textMessageDetail.Font = new Font(mainConfig.MessageDetailFontFamilyName, mainConfig.MessageDetailFontSize);
                this.textMessageDetail.WordWrap = mainConfig.MessageDetailWordWrap;
            }
            catch (Exception e)
            {
                // Reported but not rethrown; word wrap is set on the same path, so a font failure
                // also leaves the designer's word-wrap value.
                LogWindow.ShowStandardException(e, "The message detail font could not be set; you will see the default font.");
            }

            try
            {
                // The source view is built here rather than in the designer: the detail label and
                // text box move out of panelBottom into Panel2 of a new horizontal split
                // container, and the source view fills Panel1.
                if (m_config.mainConfig.ShowSourceView == true)
                {
                    //instantiate/create the source view window on the fly and insert it into the designer's bottom panel
                    //therefore, it is programmatically cretated and added not done directly in the form designer
                    //note: code for this is also in sourceViewToolStripMenuItem_Click
                    sourceViewWindow = new source_view();
                    sourceViewWindow.Dock = DockStyle.Fill;
                    System.Windows.Forms.SplitContainer _splitContainer = new System.Windows.Forms.SplitContainer();
                    // HandleCreated and Dispose find the container with Controls.Find by this
                    // exact name, so renaming it would break saving and restoring the inner
                    // splitter position.
                    _splitContainer.Name = "splitContainer1";
                    _splitContainer.Orientation = Orientation.Horizontal;
                    // Initial size and splitter distance only; Dock Fill then sizes the container
                    // to panelBottom, and HandleCreated may overwrite the distance with the saved
                    // value.
                    _splitContainer.Size = new System.Drawing.Size(292, 271);
                    _splitContainer.SplitterDistance = 97;
                    _splitContainer.TabIndex = 400;
                    _splitContainer.Dock = DockStyle.Fill;
                    // RemoveByKey looks up the designer controls by their Name, so they are
                    // detached from panelBottom before being re-parented into Panel2.
                    this.panelBottom.Controls.RemoveByKey(textMessageDetail.Name);
                    this.panelBottom.Controls.RemoveByKey(labelMessageDetail.Name);
                    _splitContainer.Panel1.Controls.Add(sourceViewWindow);
                    _splitContainer.Panel2.Controls.Add(textMessageDetail);
                    _splitContainer.Panel2.Controls.Add(labelMessageDetail);
                    this.panelBottom.Controls.Add(_splitContainer);
                }
            }
            catch (Exception e)
            {
                LogWindow.ShowStandardException(e, "The source view could not be loaded.");
            }

            // The settings object is static and shared by every source_view, so writes happen
            // under a lock on it; optionsToolStripMenuItem_Click repeats the same copy after the
            // options change.
            lock (source_view.s_PerforceSettings)
            {
                //Source view perforce settings
                source_view.s_PerforceSettings.s_Perforce_UsePerforce = m_config.perforceConfig.UsePerforce;
                source_view.s_PerforceSettings.s_Perforce_UsePerforceWeb = m_config.perforceConfig.UsePerforceWeb;
                source_view.s_PerforceSettings.s_Perforce_Default_P4USER = m_config.perforceConfig.default_P4USER;
                source_view.s_PerforceSettings.s_Perforce_Default_P4CLIENT = m_config.perforceConfig.default_P4CLIENT;
                source_view.s_PerforceSettings.s_Perforce_Default_P4PORT = m_config.perforceConfig.default_P4PORT;
                source_view.s_PerforceSettings.s_Perforce_Default_WEB = m_config.perforceConfig.default_WEB;
            }

            //Set checkbox for source view
            sourceViewToolStripMenuItem.Checked = m_config.mainConfig.ShowSourceView;

            // Created disabled with a 100 ms interval; only updateMessageDetail starts it, and its
            // tick handler stops it again.
            m_timerMessageDetailUpdate = new System.Windows.Forms.Timer();
            m_timerMessageDetailUpdate.Enabled = false;
            m_timerMessageDetailUpdate.Interval = 100;
            m_timerMessageDetailUpdate.Tick += new EventHandler(m_timerMessageDetailUpdate_Tick);

            // Save status bar label.
            m_strSavedStatusText = toolStripStatusLabel.Text;

            // Init progress bar.
            toolStripProgressBar.Style = ProgressBarStyle.Blocks;
            // The progress bar starts hidden, which lets SetStatusBarLabel show status text until
            // something else makes the bar visible.
            toolStripProgressBar.Value = toolStripProgressBar.Minimum;
            toolStripProgressBar.Visible = false;

            // event handlers
            viewMenu.DropDownOpening += new EventHandler(viewMenu_DropDownOpening);
            fileMenu.DropDownOpening += new EventHandler(fileMenu_DropDownOpening);
            closeToolStripMenuItem.Click += new EventHandler(closeToolStripMenuItem_Click);
            snipperToolStripMenuItem.Click += new EventHandler(snipperToolStripMenuItem_Click);
            copyToolStripMenuItem.Click += new EventHandler(copyToolStripMenuItem_Click);
            editSelectAllToolStripMenuItem.Click += new EventHandler(editSelectAllToolStripMenuItem_Click);
            searchForwardToolStripMenuItem.Click += new EventHandler(searchForwardToolStripMenuItem_Click);
            searchBackwardToolStripMenuItem.Click += new EventHandler(searchBackwardToolStripMenuItem_Click);
            searchForwardAgainToolStripMenuItem.Click += new EventHandler(searchForwardAgainToolStripMenuItem_Click);
            searchBackwardAgainToolStripMenuItem.Click += new EventHandler(searchBackwardAgainToolStripMenuItem_Click);
            optionsToolStripMenuItem.Click += new EventHandler(optionsToolStripMenuItem_Click);
            keyManagementToolStripMenuItem.Click += new EventHandler(keyManagementToolStripMenuItem_Click);
            timeZoneToolStripMenuItem.DropDownOpening += new EventHandler(timeZoneToolStripMenuItem_DropDownOpening);
            timeZoneMyLocalToolStripMenuItem.Click += new EventHandler(timeZoneMyLocalToolStripMenuItem_Click);
            timeZoneLogLocalToolStripMenuItem.Click += new EventHandler(timeZoneLogLocalToolStripMenuItem_Click);
            timeZoneUniversalToolStripMenuItem.Click += new EventHandler(timeZoneUniversalToolStripMenuItem_Click);
            timeZoneCycleToolStripMenuItem.Click += new EventHandler(timeZoneCycleToolStripMenuItem_Click);
            // An existing context menu is emptied instead of replaced, so the items below are the
            // only ones either way.
            if (textMessageDetail.ContextMenuStrip == null)
                textMessageDetail.ContextMenuStrip = new ContextMenuStrip();
            else
                textMessageDetail.ContextMenuStrip.Items.Clear();
            // messageDetailContextMenuStrip_Opening finds these items by substrings of their text,
            // so changing a caption can change which item gets checked or enabled.
            textMessageDetail.ContextMenuStrip.Items.Add(new ToolStripMenuItem("Choose Fo&nt...",null,new EventHandler(chooseFontMessageDetail_Click)));
            textMessageDetail.ContextMenuStrip.Items.Add(new ToolStripMenuItem("Word &Wrap", null, new EventHandler(wordWrapToolStripMenuItem_Click)));
            textMessageDetail.ContextMenuStrip.Items.Add(new ToolStripMenuItem("Quick &Selection Filter", null, new EventHandler(messageDetailQuickFilter_Click)));
            textMessageDetail.ContextMenuStrip.Items.Add(new ToolStripMenuItem("Show Context Attributes in Message &Detail", null, new EventHandler(messageDetailShowContext_Click)));
            textMessageDetail.ContextMenuStrip.Items.Add(new ToolStripMenuItem("&Copy Text to Clipboard", null, new EventHandler(copyToolStripMenuItem_Click)));
            textMessageDetail.ContextMenuStrip.Items.Add(new ToolStripMenuItem("Add Smart &Tag for Selection", null, new EventHandler(messageDetailSmartTag_Click)));
            // The Opening handler refreshes check marks and enabled states each time the menu is
            // about to show.
            textMessageDetail.ContextMenuStrip.Opening += new CancelEventHandler(messageDetailContextMenuStrip_Opening);
            showSourceViewToolStripButton.Click += new EventHandler(SourceViewToolStripButton_Click);
            showSourceViewToolStripButton.Checked = m_config.mainConfig.ShowSourceView;
            // Placeholder so the Reopen item shows as a submenu before its first opening;
            // reopenToolStripMenuItem_DropDownOpening rebuilds the list every time.
            reopenToolStripMenuItem.DropDownItems.Add(new ToolStripMenuItem("(none)"));
            reopenToolStripMenuItem.DropDownOpening += new EventHandler(reopenToolStripMenuItem_DropDownOpening);
            
            // Copies the option to the renderer once here; optionsToolStripMenuItem_Click keeps it
            // in sync later.
            m_privateToolStripManager.FixMenuColorBug = m_config.mainConfig.HackMenuColorBug;

            // Runs inside the constructor, so log windows named on the command line are created
            // before the handle exists and before HandleCreated restores the saved placement.
            ProcessCommandLine(Args);

            // DnD Events
            this.AllowDrop = true;
            // DragEnter sets the Copy effect for file drops; without it DragDrop would not fire
            // for files.
            this.DragEnter += new DragEventHandler(MDIMainForm_DragEnter);
            this.DragDrop += new DragEventHandler(MDIMainForm_DragDrop);
            // Placement, splitter restore, the HTTP listener and key loading wait for the window
            // handle; see MDIMainForm_HandleCreated.
            this.HandleCreated += new EventHandler(MDIMainForm_HandleCreated);
            // FormClosed stops the listener and recovers the filter dialog's settings before
            // Dispose saves the configuration.
            this.FormClosed += new FormClosedEventHandler(MDIMainForm_FormClosed);

            aboutToolStripMenuItem.Click += new EventHandler(aboutToolStripMenuItem_Click);
            traceConfigToolStripMenuItem.Click += new EventHandler(traceConfigToolStripMenuItem_Click);
            toolsMenu.DropDownOpening += new EventHandler(toolsMenu_DropDownOpening);

            contentsToolStripMenuItem.Click += new EventHandler(contentsToolStripMenuItem_Click);
            indexToolStripMenuItem.Click += new EventHandler(indexToolStripMenuItem_Click);
            searchToolStripMenuItem.Click += new EventHandler(searchToolStripMenuItem_Click);
            helpToolStripButton.Click += new EventHandler(contentsToolStripMenuItem_Click);

            // Keeps splitter1 from leaving the upper MDI area too small when the window shrinks.
            this.Resize += new EventHandler(MDIMainForm_Resize);
        }

        /// <summary>
        /// Restores the saved placement, splitter positions and startup prompts once the handle
        /// exists; any exception ends the remaining setup silently, so steps after a failing one,
        /// such as starting the listener or loading keys, are skipped.
        /// </summary>
        void MDIMainForm_HandleCreated(object sender, EventArgs e)
        {
            try
            {
                // -1 in either coordinate means no placement was ever saved; the current bounds
                // are then kept as the restored bounds.
                if (m_config.mainConfig.MainWindowTop != -1 && m_config.mainConfig.MainWindowLeft != -1)
                {
                    // Size is applied before position; the Rectangle keeps the saved order left,
                    // top, width, height.
                    m_lastRestoredPosition = new Rectangle(m_config.mainConfig.MainWindowLeft, m_config.mainConfig.MainWindowTop, m_config.mainConfig.MainWindowWidth, m_config.mainConfig.MainWindowHeight);
                    //what width and height is calculating sometime that is incorrect
                    this.Width = m_lastRestoredPosition.Width;
                    this.Height = m_lastRestoredPosition.Height;
                    this.Left = m_lastRestoredPosition.Left;
                    this.Top = m_lastRestoredPosition.Top;
                }
                else
                {
                    //sometimes this event is re-enterant
                    m_lastRestoredPosition = new Rectangle(this.Left, this.Top, this.Width, this.Height);
                }

                // Maximizing after the bounds are set leaves the saved Normal bounds in place for
                // a later restore.
                if (m_config.mainConfig.Maximized == true)
                    this.WindowState = FormWindowState.Maximized;

                // The two stored splitter values mirror what Dispose writes: with the source view,
                // splitter1 takes the source splitter position and the inner container takes the
                // detail position; without it, splitter1 takes the detail position.
                if (m_config.mainConfig.ShowSourceView == true)
                {
                    if (m_config.mainConfig.MainWindowSourceSplitterPos != -1 && m_config.mainConfig.MainWindowMessageDetailSplitterPos != -1)
                    {
                        splitter1.SplitPosition = m_config.mainConfig.MainWindowSourceSplitterPos;
                        
                        //find the split container on the panelBottom
                        Control[] _splitter = panelBottom.Controls.Find("splitContainer1", false);
                        // Controls.Find searches panelBottom only (not its children) and expects
                        // exactly one container named "splitContainer1"; with none found, the
                        // inner distance keeps its default.
                        if (_splitter.Length == 1)
                        {
                            System.Windows.Forms.SplitContainer _splitContainer = _splitter[0] as System.Windows.Forms.SplitContainer;
                            _splitContainer.SplitterDistance = m_config.mainConfig.MainWindowMessageDetailSplitterPos;
                        }
                    }
                }
                else
                {
                    // Without the source view only splitter1 exists, so the detail value is the
                    // only one to restore.
                    if (m_config.mainConfig.MainWindowMessageDetailSplitterPos != -1)
                    {
                        splitter1.SplitPosition = m_config.mainConfig.MainWindowMessageDetailSplitterPos;
                    }
                }

                // Add file association query to the app events
                if (Environment.OSVersion.Platform == PlatformID.Win32NT && !m_config.mainConfig.DontAskAboutFileAssoc)
                {
                    // A null or empty association result is taken to mean the extension is not
                    // registered, and only then is the prompt queued.
                    string Ext = Helpers.Win32LookupExtensionAssoc();
                    if (Ext == null || Ext == String.Empty)
                    {
                        m_AskAboutAssocAtStartup += new EventHandler(OnAskAboutAssocAtStartup);
                        // Posted rather than called so the dialog opens after the handle-creation
                        // event finishes.
                        this.BeginInvoke(m_AskAboutAssocAtStartup, new object[] { this, new EventArgs() });
                    }
                }

                // Forms events
                this.SizeChanged += new EventHandler(MDIMainForm_NewSizeOrPos);
                this.LocationChanged += new EventHandler(MDIMainForm_NewSizeOrPos);

                // Create HTTP listener
                if (HttpListener.IsSupported)
                {
                    // Tries twenty ports, 9000 through 9019, and keeps the first that starts; for
                    // example, if 9000 and 9001 are taken, the listener ends up on 9002.
                    for (int port = 9000; port < (9000 + 20); port++)
                    {
                        try
                        {
                            // A fresh listener per attempt, because one whose Start threw is not
                            // reused.
                            m_httpListener = new HttpListener();
                            m_httpListener.Prefixes.Clear();
                            m_httpListener.Prefixes.Add(String.Format("http://localhost:{0}/viewer/", port));
                            m_httpListener.Start();
                            m_httpListenerPort = port; // we have to remember this as we can't access it later
                            break; // success. bail out of loop
                        }
                        catch (Exception)
                        {
                            // Reset so that, when every port fails, m_httpListener ends null and
                            // no context request is issued.
                            m_httpListener = null;
                        }
                    }

                    if (m_httpListener != null)
                    {
                        // Only one request is outstanding at a time; on_http_context_available
                        // issues the next one when it is done.
                        m_httpListener.BeginGetContext(new AsyncCallback(on_http_context_available), m_httpListener);
                    }
                }

                // Keys stored in the configuration are handed to the key manager here; Dispose
                // writes them back with save_to_config.
                m_keyManager.load_from_config(m_config);

                // Lets a click on the truncation marker in the detail box restore the full text.
                textMessageDetail.MouseClick += this.textMessageDetail_Click;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Stops the listener and pulls the filter dialog's settings into m_config; Dispose runs
        /// after this and saves m_config, so the copied filter settings reach the saved file.
        /// </summary>
        void MDIMainForm_FormClosed(object sender, EventArgs e)
        {
            try
            {
                // Closing the listener makes the pending BeginGetContext complete; its callback's
                // EndGetContext then throws, which that callback catches.
                if (m_httpListener != null && m_httpListener.IsListening)
                    m_httpListener.Close();
            }
            catch (Exception) { }

            //order of operations here is important, we hold onto the filter config dialog until the end
            try
            {
                if (null != m_filterConfigDlg)
                {
                    // The dialog records its bounds while closing, so it is closed before they
                    // are taken.
                    m_filterConfigDlg.Close();
                    // A clone is stored so that later changes to the dialog's object do not change
                    // the saved configuration.
                    if (null != m_filterConfigDlg.localConfig)
                        m_config.filterCfgConfig = m_filterConfigDlg.localConfig.clone();
                    m_filterConfigDlg = null;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Keeps the upper MDI area at least MinimumSize.Height plus MinExtra high by pushing
        /// splitter1 down when the usable height shrinks.
        /// </summary>
        private void MDIMainForm_Resize(object sender, EventArgs e)
        {
            try
            {
                // Skipped while minimized, when the client height is tiny and would move the
                // splitter to a meaningless spot.
                if (this.IsHandleCreated && this.WindowState != FormWindowState.Minimized)
                {
                    // Usable height is the client height minus every visible strip; for example,
                    // 510 minus a 22 status strip, 24 menu and 25 tool strip leaves 439.
                    int clientHeight;

                    clientHeight = this.ClientSize.Height;

                    if (this.statusStrip.Visible)
                        clientHeight -= this.statusStrip.Height;

                    if (this.menuStrip.Visible)
                        clientHeight -= this.menuStrip.Height;

                    if (this.toolStrip.Visible)
                        clientHeight -= this.toolStrip.Height;

                    // Heights of 20 or less are ignored so that a nearly collapsed window does not
                    // drive the splitter to a negative position.
                    if (clientHeight > 20)
                    {
                        // With MinimumSize.Height 0, MinExtra 25, height 439 and SplitPosition
                        // 430, the gap 9 is below 20, so SplitPosition becomes 439 - 25 = 414; the
                        // 5-pixel slack leaves gaps of 20 to 24 alone.
                        if ((clientHeight - splitter1.SplitPosition) < (splitter1.MinimumSize.Height + splitter1.MinExtra - 5))
                            splitter1.SplitPosition = clientHeight - (splitter1.MinimumSize.Height + splitter1.MinExtra);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only file drops are handled, and opening is posted with BeginInvoke so that the drop
        /// returns before any file is opened or any dialog appears.
        /// </summary>
        void MDIMainForm_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                    this.BeginInvoke(m_handleDroppedFiles, new object[] { this, files });
                }
            }
            catch (Exception)
            {
                // A drop that cannot be read only beeps.
                System.Media.SystemSounds.Beep.Play();
            }
        }

        /// <summary>
        /// Opens each dropped file in its own LogWindow; a failure on one file is reported and the
        /// loop goes on with the next.
        /// </summary>
        void MDIMainForm_HandleDroppedFiles(Object sender, String[] files)
        {
            try
            {
                List<FileWithData> fileNamesWithData;
                LogWindow _newLogWindow;

                foreach (string _file in files)
                {
                    try
                    {
                        // Set Last Open Directory (before opening the file).
                        m_config.mainConfig.LastOpenDirectory = Path.GetDirectoryName(_file);
                        this.flushConfigurationSettings();

                        fileNamesWithData = new List<FileWithData>();
                        // from_string parses the dropped path the same way MRU entries are parsed,
                        // so it can carry extra data as well as the file name.
                        fileNamesWithData.Add(FileWithData.from_string(_file));

                        //resolve any AccessToken.log style ambiguity
                        MDIMainForm.resolve_ambiguous_file_names(this, fileNamesWithData, null);

                        // The window is parented before opening so that OpenTheLogFileWithFeedback
                        // runs as an MDI child; a false result disposes it instead of showing an
                        // empty window.
                        _newLogWindow = new LogWindow(fileNamesWithData.ToArray());
                        _newLogWindow.MdiParent = this;
                        // If the log file failed to open then close it.
                        if (_newLogWindow.OpenTheLogFileWithFeedback() == true)
                            _newLogWindow.Show();
                        else
                            _newLogWindow.Dispose();
                    }
                    catch (Exception e)
                    {
                        LogWindow.ShowStandardException(e, String.Format("An error occurred while opening file '{0}'.", _file) );
                    }
                }
            }
            catch (Exception e)
            {
                LogWindow.ShowStandardException(e, "An error occurred while opening the dropped file.");
            }
        }

        /// <summary>
        /// Accepts only file drops; for any other data the effect stays at its default, so no drop
        /// takes place.
        /// </summary>
        void MDIMainForm_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                    e.Effect = DragDropEffects.Copy;
            }
            catch (Exception) { }
        }



        /// <summary>
        /// Records bounds only in the Normal state; minimized and maximized bounds are not what the
        /// user wants restored, so Dispose saves the last Normal bounds.
        /// </summary>
        void MDIMainForm_NewSizeOrPos(object sender, EventArgs e)
        {
            try
            {
                switch (this.WindowState)
                {
                    case FormWindowState.Normal:
                        m_lastRestoredPosition = new Rectangle(this.Left, this.Top, this.Width, this.Height);
                        break;
                    case FormWindowState.Minimized: // do not update since the user maintained the last postion when minimized!
                        break;
                    case FormWindowState.Maximized: // do not update since the user is not controlling the position & size while maximized
                        break;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns the single shared filter dialog. With createAndShowIfNeeded false it never
        /// creates one and can return null; with true it creates and shows the dialog owned by this
        /// form, or makes a hidden one visible again.
        /// </summary>
        internal FilterConfigDlg get_filter_config_dialog(bool createAndShowIfNeeded)
        {
            if (null != m_filterConfigDlg)
            {
                if (createAndShowIfNeeded && !m_filterConfigDlg.Visible)
                    m_filterConfigDlg.Visible = true;

                return m_filterConfigDlg;
            }

            if (createAndShowIfNeeded)
            {
                m_filterConfigDlg = new FilterConfigDlg();
                // The dialog gets the configuration's own filter object; FormClosed later stores a
                // clone of whatever the dialog holds.
                m_filterConfigDlg.localConfig = m_config.filterCfgConfig;
                m_filterConfigDlg.Show(this);
            }

            return m_filterConfigDlg;
        }

        /// <summary>
        /// Answers one private window message with the HTTP listener port, so another process with
        /// this window's handle can learn it; the value is -1 when no listener started.
        /// </summary>
        protected override void DefWndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == 0x044D)
            {
                m.Result = new IntPtr(m_httpListenerPort);
                return;
            }

            base.DefWndProc(ref m);
        }

        /// <summary>
        /// Runs on a thread-pool thread for each request. It parses the function name after
        /// /viewer/ and posts the matching handler to the UI thread, which writes the response;
        /// unknown or missing names are answered here directly.
        /// </summary>
        private void on_http_context_available(IAsyncResult res)
        {
            try
            {
                HttpListener listener = res.AsyncState as HttpListener;
                // EndGetContext throws once the listener is closed; the catch below swallows it
                // and the finally block's attempt to re-arm fails quietly.
                HttpListenerContext context = listener.EndGetContext(res);

                HttpListenerRequest request = context.Request;
                HttpListenerResponse response = context.Response;

                RegexOptions pattern_options = RegexOptions.IgnoreCase | RegexOptions.Compiled | 
                                               RegexOptions.Singleline | RegexOptions.CultureInvariant;

                // Captures the path segment after /viewer/; for /viewer/jumpto it yields "jumpto",
                // and for /viewer/ it yields an empty name that falls through to the
                // unknown-function reply.
                Regex isMethodJmpPattern = new Regex(@"/viewer/([^/]*)", pattern_options);

                Match methodNamePatternMatch = isMethodJmpPattern.Match(request.Url.AbsolutePath);

                if (!methodNamePatternMatch.Success)
                {
                    // These replies are written on the listener thread because they touch no form
                    // state.
                    string responseString = "<HTML><BODY>No function available in URL</BODY></HTML>";
                    byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
                    response.ContentType = "text/html";
                    response.ContentLength64 = buffer.Length;
                    System.IO.Stream output = response.OutputStream;
                    output.Write(buffer, 0, buffer.Length);
                    output.Close();
                    return;
                }

                // Compared without regard to case, so /viewer/JumpTo selects the same handler as
                // /viewer/jumpto.
                string funcName = methodNamePatternMatch.Result("$1");

                if (string.Equals(funcName, "jumpto", StringComparison.InvariantCultureIgnoreCase))
                {
                    ViewerHttpHandler jumpto_handler = new ViewerHttpHandler(on_http_method_jumpto);
                    // The response object is handed to the UI thread, and the handler there writes
                    // and closes it; returning here does not close it.
                    this.BeginInvoke(jumpto_handler, new object[] { request, response });
                    return;
                }
                else if (string.Equals(funcName, "setfilter", StringComparison.InvariantCultureIgnoreCase))
                {
                    ViewerHttpHandler setfilter_handler = new ViewerHttpHandler(on_http_method_setfilter);
                    this.BeginInvoke(setfilter_handler, new object[] { request, response });
                    return;
                }
                else if (string.Equals(funcName, "rescanbookmarks", StringComparison.InvariantCultureIgnoreCase))
                {
                    ViewerHttpHandler rescanbookmarks_handler = new ViewerHttpHandler(on_http_method_rescanbookmarks);
                    this.BeginInvoke(rescanbookmarks_handler, new object[] { request, response });
                    return;
                }
                else if (string.Equals(funcName, "refreshlog", StringComparison.InvariantCultureIgnoreCase))
                {
                    ViewerHttpHandler refreshlog_handler = new ViewerHttpHandler(on_http_method_refreshlog);
                    this.BeginInvoke(refreshlog_handler, new object[] { request, response });
                    return;
                }
                else
                {
                    string responseString = "<HTML><BODY>Unknown function name in URL</BODY></HTML>";
                    byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
                    response.ContentType = "text/html";
                    response.ContentLength64 = buffer.Length;
                    System.IO.Stream output = response.OutputStream;
                    output.Write(buffer, 0, buffer.Length);
                    output.Close();
                    return;
                }
            }
            catch (Exception) { }
            finally
            {
                // The finally block re-arms even after the returns above, so each finished request
                // queues the next one; on a closed listener BeginGetContext throws and that
                // exception is ignored.
                if (null != m_httpListener)
                {
                    try
                    {
                        m_httpListener.BeginGetContext(new AsyncCallback(this.on_http_context_available), m_httpListener);
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// UI-thread handler for /viewer/rescanbookmarks; it acts only when the active MDI child is
        /// a LogWindow and replies with a short HTML status.
        /// </summary>
        private void on_http_method_rescanbookmarks(HttpListenerRequest request, HttpListenerResponse response)
        {
            string result = "Unknown result";

            if (null == this.ActiveMdiChild)
                result = "Cannot rescan, no active window";
            else if (this.ActiveMdiChild is LogWindow)
            {
                (this.ActiveMdiChild as LogWindow).rescan_bookmarks();
                result = "success";
            }
            else
                result = "Cannot rescan, active window is not a log window type";

            string responseString = string.Format("<HTML><BODY>{0}</BODY></HTML>", result);
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
            response.ContentType = "text/html";
            response.ContentLength64 = buffer.Length;
            System.IO.Stream output = response.OutputStream;
            output.Write(buffer, 0, buffer.Length);
            output.Close();
        }

        /// <summary>
        /// UI-thread handler for /viewer/refreshlog; it asks the active LogWindow to refresh and
        /// reports the outcome as HTML.
        /// </summary>
        private void on_http_method_refreshlog(HttpListenerRequest request, HttpListenerResponse response)
        {
            string result = "Unknown result";

            if (null == this.ActiveMdiChild)
                result = "Cannot refresh, no active window";
            else if (this.ActiveMdiChild is LogWindow)
            {
                (this.ActiveMdiChild as LogWindow).refresh_log();
                result = "success";
            }
            else
                result = "Cannot rescan, active window is not a log window type";

            string responseString = string.Format("<HTML><BODY>{0}</BODY></HTML>", result);
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
            response.ContentType = "text/html";
            response.ContentLength64 = buffer.Length;
            System.IO.Stream output = response.OutputStream;
            output.Write(buffer, 0, buffer.Length);
            output.Close();
        }

        /// <summary>
        /// UI-thread handler for /viewer/jumpto. It needs at least one of the date and time query
        /// values, passes both through as strings, and treats the utc value as UTC time only for 1,
        /// true or yes.
        /// </summary>
        private void on_http_method_jumpto(HttpListenerRequest request, HttpListenerResponse response)
        {
            string result = "Unknown result";

            if (null == this.ActiveMdiChild)
                result = "Cannot jump, no active window";
            else if (this.ActiveMdiChild is LogWindow)
            {
                string timestamp = request.QueryString.Get("time");
                string date = request.QueryString.Get("date");
                // Either value alone is enough; only both missing or empty is refused.
                if (string.IsNullOrEmpty(timestamp) && string.IsNullOrEmpty(date))
                    result = "Both 'time' and 'date' cannot be empty in the query parameters of the URL";
                else
                {
                    // A missing utc parameter counts as "0", meaning not UTC; for example
                    // ?time=12:00&utc=YES sets isUTC, and utc=2 does not.
                    string asutc = request.QueryString.Get("utc");
                    if (null == asutc)
                        asutc = "0";
                    bool isUTC = (asutc == "1")
                                    || string.Equals(asutc, "true", StringComparison.InvariantCultureIgnoreCase)
                                    || string.Equals(asutc, "yes", StringComparison.InvariantCultureIgnoreCase);
                    (this.ActiveMdiChild as LogWindow).JumpToTimestamp(date, timestamp, isUTC, true);
                    result = "success";
                }
            }
            else
                result = "Cannot jump, active window is not a log window type";

            string responseString = string.Format("<HTML><BODY>{0}</BODY></HTML>", result);
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
            response.ContentType = "text/html";
            response.ContentLength64 = buffer.Length;
            System.IO.Stream output = response.OutputStream;
            output.Write(buffer, 0, buffer.Length);
            output.Close();
        }

        /// <summary>
        /// UI-thread handler for /viewer/setfilter; the request body is the filter as XML and
        /// becomes the active LogWindow's ad hoc filter.
        /// </summary>
        private void on_http_method_setfilter(HttpListenerRequest request, HttpListenerResponse response)
        {
            string result = "Unknown result";

            if (null == this.ActiveMdiChild)
                result = "Cannot set a filer, no active window";
            else if (this.ActiveMdiChild is LogWindow)
            {
                StringBuilder filter_data = new StringBuilder();

                // Reads the whole body in 1024-byte blocks until Read returns 0, decoding each
                // block as UTF-8 and appending it.
                System.IO.Stream input = request.InputStream;
                byte[] data = new byte[1024];
                int read = input.Read(data, 0, 1024);
                while (read > 0)
                {
                    filter_data.Append(System.Text.Encoding.UTF8.GetString(data, 0, read));
                    read = input.Read(data, 0, 1024);
                }

                ILogFilter newfilter = null;
                try
                {
                    // A parse exception and a null result are handled the same way, as a parse
                    // error reply.
                    newfilter = ILogFilter.create_from_xml(filter_data.ToString());
                }
                catch (Exception) { }

                if (null == newfilter)
                    result = "Parse error handing filter data";
                else
                {
                    (this.ActiveMdiChild as LogWindow).set_current_adhoc_filter(newfilter);
                    result = "success";
                }
            }
            else
                result = "Cannot set a filer, active window is not a log window type";

            string responseString = string.Format("<HTML><BODY>{0}</BODY></HTML>", result);
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
            response.ContentType = "text/html";
            response.ContentLength64 = buffer.Length;
            System.IO.Stream output = response.OutputStream;
            output.Write(buffer, 0, buffer.Length);
            output.Close();
        }

        /// <summary>
        /// Sets HELPFILE_NAME to the first existing help file beside the executable, trying
        /// version-specific names first; with none found, the bare default name stays.
        /// </summary>
        private void locate_help_file()
        {
            Assembly assy = Assembly.GetExecutingAssembly();
            string directory = Path.GetDirectoryName(assy.Location);             //directory of our executable
            string basename = Path.GetFileNameWithoutExtension(assy.Location);

            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(assy.Location);
            
            // For file version 3.1 and an executable base name of viewer the order is
            // Log_Viewer_Help-3-1.chm, Log_Viewer_Help.chm, viewer-3-1.chm, viewer.chm, then the
            // default name.
            string[] optionalHelpFileNames = new string[] { string.Format("{2}-{0}-{1}.chm", versionInfo.FileMajorPart, versionInfo.FileMinorPart, "Log_Viewer_Help"),
                                                            string.Format("{0}.chm", "Log_Viewer_Help"),
                                                            string.Format("{2}-{0}-{1}.chm", versionInfo.FileMajorPart, versionInfo.FileMinorPart, basename),
                                                            string.Format("{0}.chm", basename),
                                                            HELPFILE_NAME };

            foreach (string filename in optionalHelpFileNames)
            {
                try
                {
                    // Each candidate is checked in the executable's directory; a failing check is
                    // ignored and the next name is tried.
                    if (File.Exists(Path.Combine(directory, filename)))
                    {
                        HELPFILE_NAME = Path.Combine(directory, filename);
                        break;
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // On a disposing call this saves the window state, splitter positions and keys, writes
            // the configuration to disk, restores the global renderer and frees the timer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                // Normal and Minimized both save the last Normal bounds from
                // m_lastRestoredPosition; a maximized window saves only the flag, keeping the
                // earlier Normal bounds in the configuration.
                switch (this.WindowState)
                {
                    case FormWindowState.Normal:
                    case FormWindowState.Minimized:
                        this.m_config.mainConfig.Maximized = false;
                        this.m_config.mainConfig.MainWindowWidth = m_lastRestoredPosition.Width;
                        this.m_config.mainConfig.MainWindowHeight = m_lastRestoredPosition.Height;
                        this.m_config.mainConfig.MainWindowLeft = m_lastRestoredPosition.Left;
                        this.m_config.mainConfig.MainWindowTop = m_lastRestoredPosition.Top;
                        break;
                    case FormWindowState.Maximized:
                        this.m_config.mainConfig.Maximized = true;
                        break;
                    default:
                        this.m_config.mainConfig.Maximized = true;
                        break;
                }

                //need to call because 'this' instance is leaked out to windows shell context menus
                this.sourceViewForShellExecute.Dispose();

                // Mirrors HandleCreated: with the source view, splitter1 is stored as the source
                // splitter and the inner container's distance as the detail splitter; without it,
                // splitter1 is stored as the detail splitter.
                if (m_config.mainConfig.ShowSourceView == true)
                {
                    m_config.mainConfig.MainWindowSourceSplitterPos = splitter1.SplitPosition;

                    //find the split container on the panelBottom
                    Control[] _splitter = this.panelBottom.Controls.Find("splitContainer1", false);
                    // The inner value is saved only when exactly one container named
                    // "splitContainer1" sits directly in panelBottom.
                    if (_splitter.Length == 1)
                    {
                        System.Windows.Forms.SplitContainer _splitContainer = _splitter[0] as System.Windows.Forms.SplitContainer;
                        this.m_config.mainConfig.MainWindowMessageDetailSplitterPos = _splitContainer.SplitterDistance;
                    }
                }
                else
                {
                    m_config.mainConfig.MainWindowMessageDetailSplitterPos = splitter1.SplitPosition;
                }

                // Keys go into m_config before the save below, so they are written in the same
                // file.
                this.m_keyManager.save_to_config(this.m_config);

                // This save also carries the filter settings that FormClosed copied in and every
                // option changed during the session.
                Configuration.Save(m_config);

                // Putting the earlier renderer back keeps the global ToolStripManager from holding
                // this form's renderer after it is gone.
                ToolStripManager.Renderer = m_previousToolStripManager;
                m_previousToolStripManager = null;
                m_privateToolStripManager = null;

                // Disposed and nulled last because updateMessageDetail and the tick handler use
                // this timer.
                m_timerMessageDetailUpdate.Dispose();
                m_timerMessageDetailUpdate = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Steps through the three time-zone settings in the order MyLocal, LogLocal, UTC, then
        /// back to MyLocal; an unknown value also goes to MyLocal.
        /// </summary>
        private void timeZoneCycleToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            switch (m_config.mainConfig.TimeZoneOption)
            {
                case TimeZoneViewOption.eTimeZoneMyLocal:
                    this.timeZoneLogLocalToolStripMenuItem_Click(sender, e);
                    return;
                case TimeZoneViewOption.eTimeZoneLogLocal:
                    this.timeZoneUniversalToolStripMenuItem_Click(sender, e);
                    return;
                case TimeZoneViewOption.eTimeZoneUTC:
                default:
                    this.timeZoneMyLocalToolStripMenuItem_Click(sender, e);
                    break;
            }
        }

        /// <summary>
        /// Setting the value that is already active does nothing; otherwise the option changes and
        /// every child kind that shows timestamps is told to redraw.
        /// </summary>
        private void timeZoneMyLocalToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            if (m_config.mainConfig.TimeZoneOption != TimeZoneViewOption.eTimeZoneMyLocal)
            {
                m_config.mainConfig.TimeZoneOption = TimeZoneViewOption.eTimeZoneMyLocal;

                // Force repaint of message list.
                foreach (Form childForm in this.MdiChildren)
                {
                    if (childForm is LogWindow)
                        (childForm as LogWindow).NewTimeZoneSetting();
                    // Must come before context_attrib_report_window check since histogram_window derives from it.
                    else if (childForm is histogram_window)
                        (childForm as histogram_window).NewTimeZoneSetting();
                    else if (childForm is context_attrib_report_window)
                        (childForm as context_attrib_report_window).NewTimeZoneSetting();
                    else if (childForm is DanglingObjectWindow)
                        (childForm as DanglingObjectWindow).NewTimeZoneSetting();
                }
            }
        }

        /// <summary>
        /// Same pattern as the MyLocal handler, for the log creator's time zone.
        /// </summary>
        private void timeZoneLogLocalToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            if (m_config.mainConfig.TimeZoneOption != TimeZoneViewOption.eTimeZoneLogLocal)
            {
                m_config.mainConfig.TimeZoneOption = TimeZoneViewOption.eTimeZoneLogLocal;

                // Force repaint of message list.
                foreach (Form childForm in this.MdiChildren)
                {
                    if (childForm is LogWindow)
                        (childForm as LogWindow).NewTimeZoneSetting();
                    // Must come before context_attrib_report_window check since histogram_window derives from it.
                    else if (childForm is histogram_window)
                        (childForm as histogram_window).NewTimeZoneSetting();
                    else if (childForm is context_attrib_report_window)
                        (childForm as context_attrib_report_window).NewTimeZoneSetting();
                    else if (childForm is DanglingObjectWindow)
                        (childForm as DanglingObjectWindow).NewTimeZoneSetting();
                }
            }
        }

        /// <summary>
        /// Same pattern as the MyLocal handler, for UTC.
        /// </summary>
        private void timeZoneUniversalToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            if (m_config.mainConfig.TimeZoneOption != TimeZoneViewOption.eTimeZoneUTC)
            {
                m_config.mainConfig.TimeZoneOption = TimeZoneViewOption.eTimeZoneUTC;

                // Force repaint of message list.
                foreach (Form childForm in this.MdiChildren)
                {
                    if (childForm is LogWindow)
                        (childForm as LogWindow).NewTimeZoneSetting();
                    // Must come before context_attrib_report_window check since histogram_window derives from it.
                    else if (childForm is histogram_window)
                        (childForm as histogram_window).NewTimeZoneSetting();
                    else if (childForm is context_attrib_report_window)
                        (childForm as context_attrib_report_window).NewTimeZoneSetting();
                    else if (childForm is DanglingObjectWindow)
                        (childForm as DanglingObjectWindow).NewTimeZoneSetting();
                }
            }
        }

        /// <summary>
        /// Clears all three checks and then checks the one for the current option, so exactly one
        /// is checked for the three known values.
        /// </summary>
        private void timeZoneToolStripMenuItem_DropDownOpening(Object sender, EventArgs e)
        {
            this.timeZoneMyLocalToolStripMenuItem.Checked = false;
            this.timeZoneLogLocalToolStripMenuItem.Checked = false;
            this.timeZoneUniversalToolStripMenuItem.Checked = false;

            switch (m_config.mainConfig.TimeZoneOption)
            {
                case TimeZoneViewOption.eTimeZoneLogLocal:
                    this.timeZoneLogLocalToolStripMenuItem.Checked = true;
                    break;
                case TimeZoneViewOption.eTimeZoneMyLocal:
                    this.timeZoneMyLocalToolStripMenuItem.Checked = true;
                    break;
                case TimeZoneViewOption.eTimeZoneUTC:
                    this.timeZoneUniversalToolStripMenuItem.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// Works on a snapshot: the old configuration is cloned before the dialog writes into
        /// m_config, so children can compare old and new values in newConfigAvailable.
        /// </summary>
        private void optionsToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            OptionsDialog dlg = new OptionsDialog();

            dlg.Icon = this.Icon;
            dlg.LoadConfig(m_config);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Cloned only after OK; a cancelled dialog leaves m_config untouched.
                Configuration saveOldConfig = m_config.clone();
                dlg.SaveConfig(m_config);

                // Tell all MDI children about the new configuration.
                foreach (Form childForm in this.MdiChildren)
                    if (childForm is LogWindow)
                        (childForm as LogWindow).newConfigAvailable(saveOldConfig, m_config);

                // Source view settings
                // Reload the current file in the source view, if
                // one is being shown.  Reload it using the new
                // settings.
                lock (source_view.s_PerforceSettings)
                {
                    //Source view perforce settings
                    source_view.s_PerforceSettings.s_Perforce_UsePerforce = m_config.perforceConfig.UsePerforce;
                    source_view.s_PerforceSettings.s_Perforce_UsePerforceWeb = m_config.perforceConfig.UsePerforceWeb;
                    source_view.s_PerforceSettings.s_Perforce_Default_P4USER = m_config.perforceConfig.default_P4USER;
                    source_view.s_PerforceSettings.s_Perforce_Default_P4CLIENT = m_config.perforceConfig.default_P4CLIENT;
                    source_view.s_PerforceSettings.s_Perforce_Default_P4PORT = m_config.perforceConfig.default_P4PORT;
                    source_view.s_PerforceSettings.s_Perforce_Default_WEB = m_config.perforceConfig.default_WEB;
                }

                // Loading an empty name first and then the saved file and line makes the source
                // view reload the current file under the new settings.
                if (null != this.sourceViewWindow)
                {
                    this.sourceViewWindow.LoadNewFile(String.Empty, 0, false);
                    this.sourceViewWindow.LoadNewFile(m_strSavedMessageDetailFilename, m_uuuSavedMessageDetailLineNo, false);
                }

                // A smaller MRU size trims the oldest entries at once; a size of 0 or less leaves
                // the list as it is.
                if (m_config.mainConfig.MRUSize > 0)
                {
                    while (m_config.mainConfig.MRUList.Count > m_config.mainConfig.MRUSize)
                        m_config.mainConfig.MRUList.RemoveAt(m_config.mainConfig.MRUList.Count - 1);
                }

                // Hack to fix Office 2007 + Vista color bug.
                if (m_privateToolStripManager.FixMenuColorBug != m_config.mainConfig.HackMenuColorBug)
                {
                    m_privateToolStripManager.FixMenuColorBug = m_config.mainConfig.HackMenuColorBug;
                    this.menuStrip.Invalidate();
                }
            }
        }

        /// <summary>
        /// Collects keys the open logs have discovered, shows the key dialog, then passes each
        /// newly entered key to every LogWindow and lists the keys that seemed not to decrypt.
        /// </summary>
        private void keyManagementToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            try
            {
                List< CryptoKeyInfo > newKeysSinceLastKeyList = new List< CryptoKeyInfo >();

                //put together all the new keys found since last time
                foreach (Form childForm in this.MdiChildren)
                {
                    if (childForm is LogWindow)
                    {
                        LogWindow childLogWindow = childForm as LogWindow;
                        if (null != childLogWindow)
                            childLogWindow.discover_crypto_keys(newKeysSinceLastKeyList);
                    }
                }

                // Returns the keys the user added in the dialog; an empty list skips all
                // re-rendering.
                List< CryptoKeyInfo > whatWasAdded = this.m_keyManager.show_keymanagement_dialog(this, newKeysSinceLastKeyList);

                if (whatWasAdded.Count > 0)
                {
                    StringBuilder badKeysEntered = new StringBuilder();

                    //re-render all logs
                    foreach (CryptoKeyInfo infoForAKeyJustEntered in whatWasAdded)
                    {
                        // Reset for each key, so the failure flag set by children applies to that
                        // key alone.
                        bool appearedFailedToWork = false;
                        this.OnNewEncryptionPassphraseEntered(infoForAKeyJustEntered, ref appearedFailedToWork);

                        if (appearedFailedToWork)
                        {
                            // Failed keys are listed as category/instance, one per line, in the
                            // error message box.
                            badKeysEntered.Append(infoForAKeyJustEntered.keyId.category());
                            badKeysEntered.Append("/");
                            badKeysEntered.Append(infoForAKeyJustEntered.keyId.instance());
                            badKeysEntered.Append(Environment.NewLine);
                        }
                    }

                    // After new keys, the active log recomputes its focused item, so the detail
                    // pane can show newly decrypted text.
                    if (null != this.ActiveMdiChild && this.ActiveMdiChild is LogWindow)
                    {
                        LogWindow childLog = this.ActiveMdiChild as LogWindow;
                        childLog.InternalFocusedItemChanged();
                    }

                    if (badKeysEntered.Length>0)
                    {
                        string msg = String.Format("The following keys were entered and appeared to fail decrypting some messages.\n{0}", badKeysEntered.ToString());
                        MessageBox.Show(this, msg, "Failed Decryption", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception exc)
            {
                LogWindow.ShowStandardException(exc, "An error occurred while using the key management dialog.");
            }
        }

        /// <summary>
        /// Applies a font picked in the font dialog to the detail box and stores its name and size
        /// in the configuration for the next start.
        /// </summary>
        private void chooseFontMessageDetail_Click(Object sender, EventArgs e)
        {
            try
            {
                FontDialog dlg = new FontDialog();
                ConfigurationMain configMain;

                dlg.FontMustExist = true;
                dlg.ShowApply = false;
                dlg.ShowColor = false;
                dlg.ShowEffects = false;
                dlg.ShowHelp = false;
                dlg.Font = this.textMessageDetail.Font;

                // Any result other than Cancel is accepted as a choice.
                if (dlg.ShowDialog() != DialogResult.Cancel)
                {
                    this.textMessageDetail.Font = dlg.Font;

                    try
                    {
                        // Save to config.
                        configMain = this.m_config.mainConfig;
                        configMain.MessageDetailFontFamilyName = dlg.Font.Name;
                        configMain.MessageDetailFontSize = dlg.Font.Size;
                    }
                    catch (Exception exc)
                    {
                        LogWindow.ShowStandardException(exc, "The new font was set but could not be save to the permanent configuration.");
                    }
                }
            }
            catch (Exception exc)
            {
                LogWindow.ShowStandardException(exc, "An error occurred while changing the display font.");
            }
        }

        /// <summary>
        /// Toggles word wrap in the detail box and stores the new state; if storing fails, the box
        /// keeps the new state anyway.
        /// </summary>
        private void wordWrapToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            this.textMessageDetail.WordWrap = !this.textMessageDetail.WordWrap;
            try
            {
                ConfigurationMain configMain = this.m_config.mainConfig;
                configMain.MessageDetailWordWrap = this.textMessageDetail.WordWrap;
            }
            catch (Exception exc)
            {
                LogWindow.ShowStandardException(exc, "The word wrap setting was changed in this window but could not be saved to the permanent configuration.");
            }
        }

        /// <summary>
        /// Needs both a non-empty selection in the detail box and an active LogWindow; otherwise it
        /// does nothing.
        /// </summary>
        private void messageDetailSmartTag_Click(Object sender, EventArgs e)
        {
            try
            {
                if (this.textMessageDetail.SelectionLength > 0)
                    if (this.ActiveMdiChild is LogWindow)
                        (this.ActiveMdiChild as LogWindow).add_smart_tag(this.textMessageDetail.SelectedText);
            }
            catch (Exception exc)
            {
                LogWindow.ShowStandardException(exc, "And error was caught making the smart tag.");
            }
        }

        /// <summary>
        /// Same conditions as the smart-tag item; the selected text goes to the active log's quick
        /// string filter.
        /// </summary>
        private void messageDetailQuickFilter_Click(Object sender, EventArgs e)
        {
            try
            {
                if (this.textMessageDetail.SelectionLength > 0)
                    if (this.ActiveMdiChild is LogWindow)
                        (this.ActiveMdiChild as LogWindow).AddQuickStringFilter(this.textMessageDetail.SelectedText);
            }
            catch (Exception exc)
            {
                LogWindow.ShowStandardException(exc, "An error occurred while adjusting the filter.");
            }
        }

        /// <summary>
        /// Toggles whether context attributes and smart-tag values are appended to the detail text,
        /// then gives every LogWindow the old and new configuration so it can redraw.
        /// </summary>
        internal void messageDetailShowContext_Click(Object sender, EventArgs e)
        {
            try
            {
                Configuration savedConfig = m_config.clone();
                m_config.logWindowConfig.ShowContextInDetail = !m_config.logWindowConfig.ShowContextInDetail;

                // Force repaint of message list.
                foreach (Form childForm in this.MdiChildren)
                    if (childForm is LogWindow)
                        (childForm as LogWindow).newConfigAvailable(savedConfig, m_config);
            }
            catch (Exception exc)
            {
                LogWindow.ShowStandardException(exc, "An error occurred while changing preferences.");
            }
        }

        /// <summary>
        /// Finds the items by caption substrings, tried in order: "Word &amp;Wrap" matches wrap;
        /// "Quick &amp;Selection Filter" matches quick before it could match selection; "...Message
        /// &amp;Detail" matches detail; "Add Smart &amp;Tag for Selection" matches selection; the
        /// font and copy items match none and are left as they are.
        /// </summary>
        private void messageDetailContextMenuStrip_Opening(Object sender, EventArgs e)
        {
            foreach (ToolStripMenuItem menuItem in this.textMessageDetail.ContextMenuStrip.Items)
            {
                if (menuItem.Text.IndexOf("wrap", StringComparison.InvariantCultureIgnoreCase) != -1)
                    menuItem.Checked = this.textMessageDetail.WordWrap;
                else if (menuItem.Text.IndexOf("quick", StringComparison.InvariantCultureIgnoreCase) != -1)
                    menuItem.Enabled = (this.textMessageDetail.SelectionLength > 0) && (this.ActiveMdiChild is LogWindow);
                else if (menuItem.Text.IndexOf("detail", StringComparison.InvariantCultureIgnoreCase) != -1)
                    menuItem.Checked = this.m_config.logWindowConfig.ShowContextInDetail;
                else if (menuItem.Text.IndexOf("selection", StringComparison.InvariantCultureIgnoreCase) != -1)
                    menuItem.Enabled = (this.textMessageDetail.SelectionLength > 0) && (this.ActiveMdiChild is LogWindow);
            }
        }

        /// <summary>
        /// Closes only the active child; fileMenu_DropDownOpening disables this item when there is
        /// none.
        /// </summary>
        private void closeToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            if (this.ActiveMdiChild != null)
                this.ActiveMdiChild.Close();
        }

        /// <summary>
        /// Runs the snip utility with every open log's files and time ranges preloaded, and opens
        /// the resulting file in a new LogWindow when the dialog ends with Yes or OK.
        /// </summary>
        private void snipperToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            try
            {
                String _snipperBinary = Helpers.get_snipper_exe();
                // An empty path means the utility was not found; the user is told and nothing else
                // happens.
                if (_snipperBinary == String.Empty)
                {
                    String _MesageString = "Unable to locate the log snipper utility.  The log snipper utility (logsnip-w32r-1-2.exe or similar) must be in the same path as this viewer.";
                    System.Windows.Forms.MessageBox.Show(this, _MesageString, "PELMEDEX Log Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                snipper_dialog _snipperDialog = new snipper_dialog();
                _snipperDialog.Icon = this.Icon;
                _snipperDialog.SnipperBinary = _snipperBinary;

                // Each LogWindow contributes all of its files and its whole-log start and end
                // times, so the dialog starts from every open log at once.
                foreach (Form childForm in this.MdiChildren)
                {
                    if (childForm is LogWindow)
                    {
                        LogWindow _logWindow = childForm as LogWindow;

                        foreach (FileWithData filename in _logWindow.m_strFileNamesWithData)
                            _snipperDialog.add_prepopulated_filename(filename);

                        _snipperDialog.add_prepopulated_time_range(_logWindow.m_tmWholeLogStart, _logWindow.m_tmWholeLogEnd);
                    }
                }

                DialogResult _Result = _snipperDialog.ShowDialog(this);

                if (_Result == DialogResult.Yes || _Result == DialogResult.OK)
                {
                    String _filenameToOpen;

                    _filenameToOpen = _snipperDialog.SnipperOutput;

                    // The output is opened only if it exists on disk; a missing output is skipped
                    // without a message.
                    if (File.Exists(_filenameToOpen))
                    {
                        // Write out any pending changes to configuration.
                        this.flushConfigurationSettings();

                        try
                        {
                            // Set Last Open Directory (before opening the file).
                            m_config.mainConfig.LastOpenDirectory = Path.GetDirectoryName(_filenameToOpen);

                            LogWindow _newLogWindow = new LogWindow(new FileWithData[] { new FileWithData(_filenameToOpen) });
                            _newLogWindow.MdiParent = this;
                            // If the log file failed to open then close it.
                            if (_newLogWindow.OpenTheLogFileWithFeedback() == true)
                                _newLogWindow.Show();
                            else
                                _newLogWindow.Dispose();
                        }
                        catch (Exception exc)
                        {
                            LogWindow.ShowStandardException(exc, String.Format("An error occurred while opening file '{0}'.", _filenameToOpen));
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                LogWindow.ShowStandardException(exc, "An error occurred while launching the snipper utility.");
            }
        }

        /// <summary>
        /// Copy goes to the first match of: a visible, focused source view; a focused detail box;
        /// an active LogWindow; an active context_attrib_report_window or any type derived from it;
        /// otherwise the detail box.
        /// </summary>
        private void copyToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            if ((this.sourceViewWindow != null) && this.sourceViewWindow.Visible && this.sourceViewWindow.ContainsFocus)
                this.sourceViewWindow.CopyToClipboard();
            else if (this.textMessageDetail.ContainsFocus)
                this.textMessageDetail.Copy();
            else if (this.ActiveMdiChild != null && this.ActiveMdiChild is LogWindow)
            {
                LogWindow childWindow = this.ActiveMdiChild as LogWindow;
                if (null != childWindow)
                    childWindow.copyToolStripMenuItem_Click(sender, e);
            }
            else if (this.ActiveMdiChild != null && this.ActiveMdiChild is context_attrib_report_window)
            {
                context_attrib_report_window childWindow = this.ActiveMdiChild as context_attrib_report_window;
                if (null != childWindow)
                    childWindow.copyToolStripMenuItem_Click(sender, e);
            }
            else
                this.textMessageDetail.Copy();
        }

        /// <summary>
        /// Same order as copy, but with no report-window case and no fallback, so with other
        /// windows active Select All does nothing.
        /// </summary>
        private void editSelectAllToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            if ((this.sourceViewWindow != null) && this.sourceViewWindow.Visible && this.sourceViewWindow.ContainsFocus)
                this.sourceViewWindow.SelectAll();
            else if (this.textMessageDetail.ContainsFocus)
                this.textMessageDetail.SelectAll();
            else if (this.ActiveMdiChild != null && this.ActiveMdiChild is LogWindow)
            {
                LogWindow childWindow = this.ActiveMdiChild as LogWindow;
                if (null != childWindow)
                    childWindow.editSelectAllToolStripMenuItem_Click(sender, e);
            }
        }

        /// <summary>
        /// Search routing uses the same order as copy; report windows get their find-value
        /// handlers, and the detail box is the fallback.
        /// </summary>
        private void searchForwardToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            if ((this.sourceViewWindow != null) && this.sourceViewWindow.Visible && this.sourceViewWindow.ContainsFocus)
                this.sourceViewWindow.searchForwardToolStripMenuItem_Click(sender, e);
            else if (this.textMessageDetail.ContainsFocus)
                this.textMessageDetail_searchForwardToolStripMenuItem_Click(sender, e);
            else if (this.ActiveMdiChild != null && this.ActiveMdiChild is LogWindow)
            {
                LogWindow childWindow = this.ActiveMdiChild as LogWindow;
                if (null != childWindow)
                    childWindow.searchForwardToolStripMenuItem_Click(sender, e);
            }
            else if (this.ActiveMdiChild != null && this.ActiveMdiChild is context_attrib_report_window)
            {
                context_attrib_report_window childWindow = this.ActiveMdiChild as context_attrib_report_window;
                if (null != childWindow)
                    childWindow.searchFindValueToolStripMenuItem_Click(sender, e);
            }
            else
                this.textMessageDetail_searchForwardToolStripMenuItem_Click(sender, e);
        }

        private void searchBackwardToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            if ((this.sourceViewWindow != null) && this.sourceViewWindow.Visible && this.sourceViewWindow.ContainsFocus)
                this.sourceViewWindow.searchBackwardToolStripMenuItem_Click(sender, e);
            else if (this.textMessageDetail.ContainsFocus)
                this.textMessageDetail_searchBackwardToolStripMenuItem_Click(sender, e);
            else if (this.ActiveMdiChild != null && this.ActiveMdiChild is LogWindow)
            {
                LogWindow childWindow = this.ActiveMdiChild as LogWindow;
                if (null != childWindow)
                    childWindow.searchBackwardToolStripMenuItem_Click(sender, e);
            }
            else if (this.ActiveMdiChild != null && this.ActiveMdiChild is context_attrib_report_window)
            {
                context_attrib_report_window childWindow = this.ActiveMdiChild as context_attrib_report_window;
                if (null != childWindow)
                    childWindow.searchFindValueBackToolStripMenuItem_Click(sender, e);
            }
            else
                this.textMessageDetail_searchBackwardToolStripMenuItem_Click(sender, e);
        }

        private void searchForwardAgainToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            if ((this.sourceViewWindow != null) && this.sourceViewWindow.Visible && this.sourceViewWindow.ContainsFocus)
                this.sourceViewWindow.searchForwardAgainToolStripMenuItem_Click(sender, e);
            else if (this.textMessageDetail.ContainsFocus)
                this.textMessageDetail_searchForwardAgainToolStripMenuItem_Click(sender, e);
            else if (this.ActiveMdiChild != null && this.ActiveMdiChild is LogWindow)
            {
                LogWindow childWindow = this.ActiveMdiChild as LogWindow;
                if (null != childWindow)
                    childWindow.searchForwardAgainToolStripMenuItem_Click(sender, e);
            }
            else if (this.ActiveMdiChild != null && this.ActiveMdiChild is context_attrib_report_window)
            {
                context_attrib_report_window childWindow = this.ActiveMdiChild as context_attrib_report_window;
                if (null != childWindow)
                    childWindow.searchFindAgainToolStripMenuItem_Click(sender, e);
            }
            else
                this.textMessageDetail_searchForwardAgainToolStripMenuItem_Click(sender, e);
        }

        private void searchBackwardAgainToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            if ((this.sourceViewWindow != null) && this.sourceViewWindow.Visible && this.sourceViewWindow.ContainsFocus)
                this.sourceViewWindow.searchBackwardAgainToolStripMenuItem_Click(sender, e);
            else if (this.textMessageDetail.ContainsFocus)
                this.textMessageDetail_searchBackwardAgainToolStripMenuItem_Click(sender, e);
            else if (this.ActiveMdiChild != null && this.ActiveMdiChild is LogWindow)
            {
                LogWindow childWindow = this.ActiveMdiChild as LogWindow;
                if (null != childWindow)
                    childWindow.searchBackwardAgainToolStripMenuItem_Click(sender, e);
            }
            else if (this.ActiveMdiChild != null && this.ActiveMdiChild is context_attrib_report_window)
            {
                context_attrib_report_window childWindow = this.ActiveMdiChild as context_attrib_report_window;
                if (null != childWindow)
                    childWindow.searchFindAgainBackToolStripMenuItem_Click(sender, e);
            }
            else
                this.textMessageDetail_searchBackwardAgainToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// The four detail-box search entries differ only in direction and in new-search versus
        /// search-again; all of them end in textMessageDetailSimpleSearcher.
        /// </summary>
        private void textMessageDetail_searchForwardToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            this.textMessageDetail_searchCommonToolStripMenuItem_Click(FilteredReader.EScanDirection.eScanForwards);
        }

        private void textMessageDetail_searchBackwardToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            this.textMessageDetail_searchCommonToolStripMenuItem_Click(FilteredReader.EScanDirection.eScanBackwards);
        }

        private void textMessageDetail_searchForwardAgainToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            this.textMessageDetail_searchCommonAgainToolStripMenuItem_Click(FilteredReader.EScanDirection.eScanForwards);
        }

        private void textMessageDetail_searchBackwardAgainToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            this.textMessageDetail_searchCommonAgainToolStripMenuItem_Click(FilteredReader.EScanDirection.eScanBackwards);
        }

        /// <summary>
        /// Search failures in the detail box are shown to the user instead of escaping the menu
        /// handler.
        /// </summary>
        private void textMessageDetail_searchCommonToolStripMenuItem_Click(FilteredReader.EScanDirection direction)
        {
            try
            {
                this.textMessageDetailSimpleSearcher.search(direction);
            }
            catch (Exception e)
            {
                LogWindow.ShowStandardException(e, "Catching exception while searching in the message detail window.");
            }
        }

        private void textMessageDetail_searchCommonAgainToolStripMenuItem_Click(FilteredReader.EScanDirection direction)
        {
            try
            {
                this.textMessageDetailSimpleSearcher.search_again(direction);
            }
            catch (Exception e)
            {
                LogWindow.ShowStandardException(e, "Catching exception while searching in the message detail window.");
            }
        }

        /// <summary>
        /// A click on or after the first character of the marker restores the full text: with 8192
        /// kept characters plus the 42-character marker, any index from 8192 on qualifies, as long
        /// as the text still ends with the marker.
        /// </summary>
        private void textMessageDetail_Click(Object sender, MouseEventArgs e)
        {
            int charIndex = this.textMessageDetail.GetCharIndexFromPosition(e.Location);
            int textLen = this.textMessageDetail.Text.Length;

            if (charIndex >= textLen - MESSAGE_DETAIL_TEXT_MORE_AVAILABLE.Length
             && this.textMessageDetail.Text.EndsWith(MESSAGE_DETAIL_TEXT_MORE_AVAILABLE))
            {
                // Restore original text
                this.textMessageDetail.Text = m_strSavedMessageDetailText;
            }
        }

        /// <summary>
        /// Close is enabled only while some MDI child is active.
        /// </summary>
        private void fileMenu_DropDownOpening(Object sender, EventArgs e)
        {
            // "Close" available only if we have at least one child.
            bool bClose = (this.ActiveMdiChild != null) ? true : false;
            this.closeToolStripMenuItem.Enabled = bClose;
        }

        /// <summary>
        /// Lets the active log or histogram window update the View menu before it shows; other
        /// child types leave it as is.
        /// </summary>
        private void viewMenu_DropDownOpening(Object sender, EventArgs e)
        {
            if (null != this.ActiveMdiChild)
            {
                if (this.ActiveMdiChild is LogWindow)
                    (this.ActiveMdiChild as LogWindow).viewToolStripMenuItem_DropDownOpening(sender, e);
                else if (this.ActiveMdiChild is histogram_window)
                    (this.ActiveMdiChild as histogram_window).viewToolStripMenuItem_DropDownOpening(sender, e);
            }
        }

        /// <summary>
        /// All three help commands check the file first, so a missing help file produces the
        /// standard error message instead of a help-system failure.
        /// </summary>
        private void contentsToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            try
            {
                if (!File.Exists(this.HELPFILE_NAME))
                    throw new Exception("Help file not found.");

                Help.ShowHelp(this, HELPFILE_NAME, HelpNavigator.TableOfContents);
            }
            catch (Exception exc)
            {
                LogWindow.ShowStandardException(exc, "An error case caught showing the help file.");
            }
        }

        private void indexToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            try
            {
                if (!File.Exists(this.HELPFILE_NAME))
                    throw new Exception("Help file not found.");

                Help.ShowHelpIndex(this, HELPFILE_NAME);
            }
            catch (Exception exc)
            {
                LogWindow.ShowStandardException(exc, "An error case caught showing the help file.");
            }
        }

        private void searchToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            try
            {
                if (!File.Exists(this.HELPFILE_NAME))
                    throw new Exception("Help file not found.");

                // Opens the help file's search page with an empty search term.
                Help.ShowHelp(this, HELPFILE_NAME, HelpNavigator.Find, String.Empty);
            }
            catch (Exception exc)
            {
                LogWindow.ShowStandardException(exc, "An error case caught showing the help file.");
            }
        }

        /// <summary>
        /// Launches an external .chm viewer found on the path, trying the name without and then
        /// with the .exe extension, and passes the help path in quotes so spaces survive.
        /// </summary>
        private void openHelpWithExternalViewer_Click(Object sender, EventArgs e)
        {
            try
            {
                if (!File.Exists(this.HELPFILE_NAME))
                    throw new Exception("Help file not found.");

                string whereToFindIt = Helpers.get_exe_in_path("xchm");

                if (whereToFindIt == String.Empty)
                    whereToFindIt = Helpers.get_exe_in_path("xchm.exe");

                if (whereToFindIt == String.Empty)
                {
                    string message = "A suitable .chm help viewer was not found in your $PATH. To view help you can install the 'xCHM' viewer from http://xchm.sourceforge.net/ on your system.";
                    MessageBox.Show(this, message, "Missing .chm Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    Process.Start(whereToFindIt, "\"" + HELPFILE_NAME + "\"");
                }

            }
            catch (Exception exc)
            {
                LogWindow.ShowStandardException(exc, "An error case caught showing the help file.");
            }
        }

        /// <summary>
        /// Shows the platform's open dialog and opens the choice either as one window per file or
        /// as a single merged window.
        /// </summary>
        private void OpenFile(Object sender, EventArgs e)
        {
            try
            {
                List< FileWithData > fileNamesWithData = new List< FileWithData >();
                bool allows_open_as_merged_reader = true;

                // Write out any pending changes to configuration.
                this.flushConfigurationSettings();

                // Get files.
                if (this.PlatformSpecificFileOpen(fileNamesWithData, out allows_open_as_merged_reader ) == DialogResult.OK)
                {
                    this.m_firstOpenDialogUse = false;
                    // Separate windows are used when merging is off or fewer than two files were
                    // chosen; for example, three files with merging on give one merged window, and
                    // one file always gives one plain window.
                    if (!allows_open_as_merged_reader || fileNamesWithData.Count < 2)
                    {
                        foreach ( FileWithData _file in fileNamesWithData )
                        {
                            try
                            {
                                // Set Last Open Directory (before opening the file).
                                m_config.mainConfig.LastOpenDirectory = Path.GetDirectoryName(_file.filename);

                                LogWindow _newLogWindow = new LogWindow( new FileWithData[] { _file } );
                                _newLogWindow.MdiParent = this;
                                // If the log file failed to open then close it.
                                if (_newLogWindow.OpenTheLogFileWithFeedback() == true)
                                    _newLogWindow.Show();
                                else
                                    _newLogWindow.Dispose();
                            }
                            catch (Exception exc)
                            {
                                LogWindow.ShowStandardException(exc, String.Format("An error occurred while opening file '{0}'.", _file.filename));
                            }
                        }
                    }
                    else
                    {

                        try
                        {
                            // For a merged open the last directory is taken from the first file
                            // only.
                            if (fileNamesWithData.Count > 0)
                                m_config.mainConfig.LastOpenDirectory = Path.GetDirectoryName(fileNamesWithData[0].filename);

                            LogWindow _newLogWindow = new LogWindow(fileNamesWithData.ToArray());
                            _newLogWindow.MdiParent = this;
                            // If the log file failed to open then close it.
                            if (_newLogWindow.OpenTheLogFileWithFeedback() == true)
                                _newLogWindow.Show();
                            else
                                _newLogWindow.Dispose();
                        }
                        catch (Exception exc)
                        {
                            LogWindow.ShowStandardException(exc, String.Format("An error occurred while opening file '{0}'.", Helpers.log_file_name_string(fileNamesWithData)));
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                LogWindow.ShowStandardException(exc, "An error occurred while opening a log file.");
            }
        }

        /// <summary>
        /// Closes the main form, which runs FormClosed and Dispose and saves the configuration,
        /// then ends the message loop.
        /// </summary>
        private void ExitToolsStripMenuItem_Click(Object sender, EventArgs e)
        {
            Close();
            Application.Exit();
        }

        /// <summary>
        /// The menu item has CheckOnClick, so its Checked state is already toggled when this runs
        /// and directly drives visibility.
        /// </summary>
        private void ToolBarToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            this.toolStrip.Visible = this.toolBarToolStripMenuItem.Checked;
        }

        private void StatusBarToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            this.statusStrip.Visible = this.statusBarToolStripMenuItem.Checked;
        }

        /// <summary>
        /// The button has CheckOnClick too; the menu item is flipped here and the menu handler then
        /// makes config, menu and button agree.
        /// </summary>
        private void SourceViewToolStripButton_Click(Object sender, EventArgs e)
        {
            this.sourceViewToolStripMenuItem.Checked = !this.sourceViewToolStripMenuItem.Checked;
            this.SourceViewToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// Adds or removes the source view at run time by re-parenting the detail label and text
        /// box, and stores the choice in the configuration.
        /// </summary>
        private void SourceViewToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            try
            {
                // The menu item's Checked state is the source of truth; the two comparisons below
                // pull the toolbar button into line without setting an unchanged value.
                this.m_config.mainConfig.ShowSourceView = this.sourceViewToolStripMenuItem.Checked;

                if (this.showSourceViewToolStripButton.Checked != this.m_config.mainConfig.ShowSourceView)
                    this.showSourceViewToolStripButton.Checked = this.m_config.mainConfig.ShowSourceView;

                if (this.sourceViewToolStripMenuItem.Checked != this.m_config.mainConfig.ShowSourceView)
                    this.sourceViewToolStripMenuItem.Checked = this.m_config.mainConfig.ShowSourceView;

                if (m_config.mainConfig.ShowSourceView == true)
                {
                    //instantiate/create the source view window on the fly and insert it into the designer's bottom panel
                    //therefore, it is programmatically cretated and added not done directly in the form designer
                    //note: code for this is also in the constructor
                    sourceViewWindow = new source_view();
                    sourceViewWindow.Dock = DockStyle.Fill;
                    System.Windows.Forms.SplitContainer _splitContainer = new System.Windows.Forms.SplitContainer();
                    _splitContainer.Name = "splitContainer1";
                    _splitContainer.Orientation = Orientation.Horizontal;
                    _splitContainer.Size = new System.Drawing.Size(292, 271);
                    _splitContainer.SplitterDistance = 97;
                    _splitContainer.TabIndex = 400;
                    _splitContainer.Dock = DockStyle.Fill;
                    this.panelBottom.Controls.RemoveByKey(textMessageDetail.Name);
                    this.panelBottom.Controls.RemoveByKey(labelMessageDetail.Name);
                    _splitContainer.Panel1.Controls.Add(sourceViewWindow);
                    _splitContainer.Panel2.Controls.Add(textMessageDetail);
                    _splitContainer.Panel2.Controls.Add(labelMessageDetail);
                    this.panelBottom.Controls.Add(_splitContainer);
                }
                else
                {
                    //notice clear is used to remove the splitter as well
                    this.panelBottom.Controls.Clear();
                    this.panelBottom.Controls.Add(textMessageDetail);
                    this.panelBottom.Controls.Add(labelMessageDetail);
                    sourceViewWindow.Dispose();
                    sourceViewWindow = null;
                }
            }
            catch (Exception) { }
        }
        
        private void CascadeToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            this.LayoutMdi(MdiLayout.Cascade);
        }

        private void TileVerticleToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            this.LayoutMdi(MdiLayout.TileVertical);
        }

        private void TileHorizontalToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            this.LayoutMdi(MdiLayout.TileHorizontal);
        }

        private void ArrangeIconsToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            this.LayoutMdi(MdiLayout.ArrangeIcons);
        }

        private void CloseAllToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            foreach (Form childForm in this.MdiChildren)
                childForm.Close();
        }

        /// <summary>
        /// Compares against the active child read on each pass, so every other window is closed
        /// while the active one stays open.
        /// </summary>
        private void CloseOthersToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            foreach (Form childForm in this.MdiChildren)
            {
                if (childForm != this.ActiveMdiChild)
                    childForm.Close();
            }
        }

        private void aboutToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            about_dialog.show_about_dialog(this);
        }

        /// <summary>
        /// Brings an already running trace-config program to the front when the saved process id
        /// still belongs to it; otherwise launches a new one from the executable's directory.
        /// </summary>
        private void traceConfigToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            try
            {
                try
                {
                    // GetProcessById throws for an id that is no longer running; the catch then
                    // falls through to launching a new instance.
                    if (0 != m_savedTraceConfigProcId && Environment.OSVersion.Platform == PlatformID.Win32NT)
                    {
                        Process tc = Process.GetProcessById(m_savedTraceConfigProcId);
                        if (null != tc)
                        {
                            ProcessModule tcModule = tc.MainModule;
                            // The module path must contain the program's name, so a recycled
                            // process id owned by another program is not mistaken for it.
                            if (null != tcModule && -1 != tcModule.FileName.IndexOf(m_appTraceConfig))
                            {
                                Helpers.BestEffortBringWindowToTop(tc.MainWindowHandle);
                                return; // If an instance already exists, early-out.  Do not launch second instance.
                            }
                        }
                    }
                }
                catch (Exception /*swallow*/ ) { }

                //launch as associated program
                m_savedTraceConfigProcId = 0;
                string pathToTrace = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), m_appTraceConfig);
                Process tcProc = Process.Start(pathToTrace);
                // A null result from Process.Start leaves the id at 0, so the next click launches
                // again.
                m_savedTraceConfigProcId = (null != tcProc) ? tcProc.Id : 0;
            }
            catch (Exception exc)
            {
                LogWindow.ShowStandardException(exc, "An error occurred while launching the trace config");
            }
        }

        /// <summary>
        /// Enables the trace-config item when a known instance is running or its executable exists
        /// beside this program.
        /// </summary>
        private void toolsMenu_DropDownOpening(Object sender, EventArgs e)
        {
            bool installStatus = true;

            try
            {
                bool definitelyInstalled = false;

                try
                {
                    if (0 != m_savedTraceConfigProcId && Environment.OSVersion.Platform == PlatformID.Win32NT)
                    {
                        Process tc = Process.GetProcessById(m_savedTraceConfigProcId);
                        if (null != tc)
                        {
                            ProcessModule tcModule = tc.MainModule;
                            if (null != tcModule && -1 != tcModule.FileName.IndexOf(m_appTraceConfig))
                            {
                                installStatus = true;
                                definitelyInstalled = true;
                            }
                        }
                    }
                }
                catch (Exception /*swallow*/)
                {
                    // Any failure while checking the saved process clears the id, so later checks
                    // fall back to the file test.
                    m_savedTraceConfigProcId = 0; // reset to force a lookup
                }

                if (!definitelyInstalled)
                {
                    string pathToTrace = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), m_appTraceConfig);
                    if (!File.Exists(pathToTrace))
                        installStatus = false;
                }
            }
            catch (Exception) { }

            this.traceConfigToolStripMenuItem.Enabled = installStatus;
        }

        public Configuration Config
        {
            get { return m_config; }
        }

        public LogReaderContext LogContext
        {
            get { return m_logContext; }
        }

        public KeyManager keyManager
        {
            get { return m_keyManager; }
        }

        /// <summary>
        /// Counts children whose type is t or derives from it; for example, asking for
        /// context_attrib_report_window also counts histogram_window children.
        /// </summary>
        public int CountOfChildrenByType(Type t)
        {
            int appearances = 0;
            foreach (Form childForm in this.MdiChildren)
            {
                Type childT = childForm.GetType();
                if (childT.Equals(t) || childT.IsSubclassOf(t))
                    ++appearances;
            }

            return appearances;
        }

        private void m_timerMessageDetailUpdate_Tick(Object sender, EventArgs e)
        {
            this.updateView_MessageDetails();
        }

        /// <summary>
        /// Stops the timer first, so one burst of updates causes one repaint; it copies the saved
        /// fields under the lock and then updates the controls outside it.
        /// </summary>
        private void updateView_MessageDetails()
		{
            m_timerMessageDetailUpdate.Stop();

            // Save to locals.
            String updateText;
            String updateLabelText;
            List< KeyValuePair< String, String > > updateTagLinks = new List< KeyValuePair< string, string > >();
            String updateFilenameString;
            UInt32 updateLinenoString;

            lock (this.lockMessageDetail)
            {
                updateText = this.m_strSavedMessageDetailText;
                updateLabelText = this.m_strSavedMessageDetailLabel;
                updateTagLinks.AddRange(this.m_smtSavedMessageDetailTags);
                updateFilenameString = this.m_strSavedMessageDetailFilename;
                updateLinenoString = this.m_uuuSavedMessageDetailLineNo;
            }

            // Limits what the text box receives: a 10000-character message shows its first 8192
            // characters plus the marker, while the full text stays saved for
            // textMessageDetail_Click.
            const int kMaxMessageDetailSize = 8192;
            if (updateText.Length > kMaxMessageDetailSize)
            {
                updateText = updateText.Substring(0, kMaxMessageDetailSize);
                updateText += MESSAGE_DETAIL_TEXT_MORE_AVAILABLE;
            }

            this.textMessageDetail.Text = updateText;
            this.labelMessageDetail.Text = updateLabelText;
            this.textMessageDetail.set_smart_tags(updateTagLinks);

            // The source view reloads for the message's file and line only while it exists, that
            // is, while it is shown.
            if (null != this.sourceViewWindow)
            {
                this.sourceViewWindow.LoadNewFile(updateFilenameString, updateLinenoString, false);
            }
        }

        /// <summary>
        /// Save the string.
        /// We do not want to update immediately, because doing so may interrupt the
        /// user doing drag-select on the message list.
        /// </summary>
        public void updateMessageDetail(LogWindow sender, LogMessage msg)
        {
            // Calls from a LogWindow that is not the active child are ignored; a null sender, or
            // no active child, is always accepted.
            if ((null != sender) && (null != this.ActiveMdiChild) && (sender != this.ActiveMdiChild))
                return;

            // A null message resets the label, text, file, line and tags to their empty state and
            // still starts the timer, so the pane is cleared on the next tick.
            if( null == msg )
            {
                lock (this.lockMessageDetail)
                {
                    this.m_strSavedMessageDetailLabel = "Message Detail";
                    this.m_strSavedMessageDetailText = String.Empty;
                    this.m_strSavedMessageDetailFilename = String.Empty;
                    this.m_uuuSavedMessageDetailLineNo = 0;
                    this.m_smtSavedMessageDetailTags.Clear();
                }
            }
            else
            {
                string formattedSpewText = String.Empty;
                List< KeyValuePair< String, String > > smartTagLinks = new List<KeyValuePair<string, string>>();
                // With a sender, the text is the rendered message column plus optional context
                // attributes and smart-tag values; without one, the message formats itself.
                if (null != sender)
                {
                    StringBuilder generateText = new StringBuilder();
                    generateText.Append(sender.RenderLogColumnTextMessage(msg, false).TrimStart());

                    if (this.m_config.logWindowConfig.ShowContextInDetail)
                    {
                        try
                        {
                            // Use iteration to build a list of active attributes.
                            // Use the existence of an attribute id to signal the
                            // existence of valid context attributes.  There might be
                            // valid context attributes even if the return count is zero.
                            ActiveAttributesVect_t activeAttributesVect = msg.active_context_attributes;
                            ActiveAttributeValuesVect_t activeAttributeValuesVect = msg.active_context_attribute_values;
                            // Uses the shorter of the two parallel lists, so a mismatch drops the
                            // unmatched tail; null for either list means no attributes.
                            int attribEtcCount = (activeAttributesVect != null && activeAttributeValuesVect != null ? Math.Min(activeAttributesVect.Count, activeAttributeValuesVect.Count) : 0);
                            if (attribEtcCount > 0)
                                generateText.Append("\r\n");
                            for (int i = 0; i < attribEtcCount; i++)
                            {
                                ContextAttribValRef active_attr_id = activeAttributesVect[i];
                                BinLogContextValue attr_value = activeAttributeValuesVect[i];

                                // Attribute ids the sender cannot resolve are skipped, and each
                                // resolved one is formatted with its own display format.
                                BinLogContextAttribute whatsThis = sender.LookupContextAttributeForId(active_attr_id.attrib_id());
                                if (null != whatsThis)
                                {
                                    string formatted_context_val = norsavio_interop.expand_format_message(whatsThis.display_format(), attr_value.ToString());
                                    generateText.Append(String.Format("\r\n[Context Attribute '{0}']: ", whatsThis.description()));
                                    generateText.Append(formatted_context_val);
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            generateText.Append("Error reading context attributes!  Msg=");
                            generateText.Append(exc.Message);
                        }
                    }

                    // Every smart-tag key found anywhere in the built text is kept as a link; its
                    // value is appended to the text only when context display is on.
                    if (generateText.Length > 0 && sender.m_smartTagDictionary.Count > 0)
                    {
                        string scanText = generateText.ToString();
                        foreach (KeyValuePair<string, string> kvp in sender.m_smartTagDictionary)
                        {
                            if (scanText.IndexOf(kvp.Key) != -1)
                            {
                                smartTagLinks.Add(new KeyValuePair<string, string>(kvp.Key, kvp.Value));

                                if (this.m_config.logWindowConfig.ShowContextInDetail)
                                {
                                    generateText.Append(String.Format("\r\n[Smart Tag '{0}']: ", kvp.Key));
                                    generateText.Append(kvp.Value);
                                }
                            }
                        }
                    }

                    formattedSpewText = generateText.ToString();
                }
                else
                    formattedSpewText = msg.expand_format_message();                
                // Line breaks are converted to Windows form so the multiline text box shows them
                // as separate lines.
                formattedSpewText = Helpers.to_windows_newlines(formattedSpewText);

                // All five fields are set inside one lock so the tick handler never sees text from
                // one message with the label of another.
                lock (this.lockMessageDetail)
                {
                    this.m_strSavedMessageDetailLabel = String.Format("Message Detail ({0}:{1})", msg.file_name(), msg.line_number());
                    this.m_strSavedMessageDetailFilename = msg.file_name();
                    this.m_uuuSavedMessageDetailLineNo = msg.line_number();
                    this.m_smtSavedMessageDetailTags.Clear();
                    this.m_smtSavedMessageDetailTags.AddRange(smartTagLinks);
                    this.m_strSavedMessageDetailText = formattedSpewText;
                }
            }

            m_timerMessageDetailUpdate.Start();
        }

        /// <summary>
        /// Accepts seek-state changes and does nothing with them.
        /// </summary>
        public void updateSeekIndicator(bool bSeekActive)
        {
        }

        /// <summary>
        /// Moves the entry to the top of the recent-files list, removing earlier copies without
        /// regard to case; for example, [b, A, c] plus a gives [a, b, c], and an MRU size of 2
        /// trims that to [a, b].
        /// </summary>
        public void add_to_mru_list(FileWithData fileNameWithData)
        {
            try
            {
                // Remove any existing entries for this file.
                for (int i = 0; i < m_config.mainConfig.MRUList.Count; i++)
                {
                    String row = m_config.mainConfig.MRUList[i];
                    if (String.Compare(row, fileNameWithData.decorated_filename, true) == 0)
                    {
                        m_config.mainConfig.MRUList.RemoveAt(i);
                        // Decrementing after RemoveAt makes the loop look at the item that moved
                        // into slot i.
                        i--;
                    }
                }

                // Add it in to the MRU list at the beginning.
                m_config.mainConfig.MRUList.Insert(0, fileNameWithData.decorated_filename);

                // Expunge entries that are past the maximum size.
                if (m_config.mainConfig.MRUSize > 0)
                {
                    while (m_config.mainConfig.MRUList.Count > m_config.mainConfig.MRUSize)
                        m_config.mainConfig.MRUList.RemoveAt(m_config.mainConfig.MRUList.Count - 1);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Rebuilds the Reopen submenu from the configuration each time it opens, so edits made by
        /// other handlers show up at once.
        /// </summary>
        private void reopenToolStripMenuItem_DropDownOpening(Object sender, EventArgs e)
        {
            try
            {
                reopenToolStripMenuItem.DropDownItems.Clear();

                if (m_config.mainConfig.MRUList.Count == 0)
                    reopenToolStripMenuItem.DropDownItems.Add("(none)");
                else
                {
                    for (int i = 0; i < m_config.mainConfig.MRUList.Count; i++)
                    {
                        FileWithData fileNameWithExtraData = FileWithData.from_string(m_config.mainConfig.MRUList[i]);
                        ToolStripMenuItem mruItem = new ToolStripMenuItem();
                        mruItem.Click += new EventHandler(reopenThisLog_Click);
                        // The first nine entries get the mnemonics 1 to 9, and from the tenth on
                        // the letters A, B, C and so on: index 9 gives A and index 10 gives B.
                        mruItem.Text = String.Format("&{0} {1}", i < 9 ? (i + 1).ToString() : ((char)('A' + (i - 9))).ToString(), fileNameWithExtraData.filename);     // C# int(32) to char.
                        mruItem.ShortcutKeyDisplayString = fileNameWithExtraData.filename;      // Use this to hold the actual path.
                        // The entry's extra data rides in Tag, and reopenThisLog_Click rebuilds
                        // the FileWithData from both properties.
                        mruItem.Tag = fileNameWithExtraData.extraData;
                        mruItem.ShowShortcutKeys = false;
                        reopenToolStripMenuItem.DropDownItems.Add(mruItem);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Reopens a recent file, or offers to remove its entry when the file no longer exists; No
        /// and Cancel both keep the entry.
        /// </summary>
        private void reopenThisLog_Click(Object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem _Item = (sender as ToolStripMenuItem);
                // The plain path is read back from ShortcutKeyDisplayString, where the menu
                // builder put it; a missing path is treated as an error.
                if (_Item == null || _Item.ShortcutKeyDisplayString == null || _Item.ShortcutKeyDisplayString == String.Empty)
                    throw new ArgumentNullException("The menu item data is null, which is unexpected at this time");

                FileWithData fileNameWithExtraData = new FileWithData(_Item.ShortcutKeyDisplayString, _Item.Tag as string);

                if (File.Exists(fileNameWithExtraData.filename))
                {
                    // Set Last Open Directory (before opening the file).
                    m_config.mainConfig.LastOpenDirectory = Path.GetDirectoryName(fileNameWithExtraData.filename);

                    LogWindow _newLogWindow = new LogWindow( new FileWithData[] { fileNameWithExtraData } );
                    _newLogWindow.MdiParent = this;
                    // If the log file failed to open then close it.
                    if (_newLogWindow.OpenTheLogFileWithFeedback() == true)
                        _newLogWindow.Show();
                    else
                        _newLogWindow.Dispose();
                }
                else
                {
                    String _MessageString = String.Format("File '{0}' does not exist. Would you like to remove it from the MRU list?", fileNameWithExtraData.filename);
                    DialogResult _Result = MessageBox.Show(this, _MessageString, "PELMEDEX Log Viewer", MessageBoxButtons.YesNoCancel,
                                                              MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    if (_Result == DialogResult.Yes)
                    {
                        //search from top to bottom for all occurences of the full path name
                        try
                        {
                            int mruRow = 0;
                            // Scans the whole list and removes every exact match of the decorated
                            // name; the index only advances when nothing was removed.
                            while (mruRow < m_config.mainConfig.MRUList.Count)
                            {
                                if (m_config.mainConfig.MRUList[mruRow] == fileNameWithExtraData.decorated_filename)
                                    m_config.mainConfig.MRUList.RemoveAt(mruRow);
                                else
                                    ++mruRow;
                            }
                        }
                        catch (Exception) { }
                    }
                }
            }
            catch (Exception exc)
            {
                LogWindow.ShowStandardException(exc);
            }
        }

        /// <summary>
        /// The text is always remembered, but it is only written to the label while the progress
        /// bar is hidden; null or empty text shows "Ready".
        /// </summary>
        public void SetStatusBarLabel(String strText)
        {
            m_strSavedStatusText = strText;

            if (toolStripProgressBar.Visible == false)
                toolStripStatusLabel.Text = ((m_strSavedStatusText == null) || (m_strSavedStatusText == String.Empty)) ? DEFAULT_STATUS_READY_STRING : m_strSavedStatusText;
        }

        /// <summary>
        /// Passes the key to every LogWindow with the same flag by reference, so any single child
        /// can mark the key as seemingly not working.
        /// </summary>
        public void OnNewEncryptionPassphraseEntered(CryptoKeyInfo keyInfo, ref bool appearsNotToWork)
        {
            //go through each application window reader and tell it about the new key
            foreach (Form childForm in this.MdiChildren)
            {
                if (childForm is LogWindow)
                {
                    LogWindow childLogWindow = childForm as LogWindow;
                    if (null != childLogWindow)
                        childLogWindow.OnNewEncryptionPassphraseEntered(keyInfo, ref appearsNotToWork);
                }
            }
        }

        /// <summary>
        /// Has the active LogWindow write its pending settings into the configuration; other child
        /// types and no active child leave it alone.
        /// </summary>
        private void flushConfigurationSettings()
        {
            try
            {
                if (this.ActiveMdiChild != null)
                {
                    LogWindow childWindow = this.ActiveMdiChild as LogWindow;

                    if (childWindow != null)
                        childWindow.writeConfigurationChanges();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Shows the usage text in a message box; it is shown before the main window exists.
        /// </summary>
        private static void EchoUsage()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append("PELMEDEX Log Viewer usage:");
            strBuilder.Append(Environment.NewLine);
            strBuilder.Append("lorbetia.exe [options] [files]");
            strBuilder.Append(Environment.NewLine);
            strBuilder.Append("     -h, --help      This usage message");
            strBuilder.Append(Environment.NewLine);
            strBuilder.Append("     -m, --merged    Open multiple files in a single merged reader");
            strBuilder.Append(Environment.NewLine);
            strBuilder.Append("     -v, --version   Show version info and exit");
            strBuilder.Append(Environment.NewLine);

            MessageBox.Show(strBuilder.ToString(), "PELMEDEX Log Viewer Usage", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Shows the file version and the executable's last-write time as the build time.
        /// </summary>
        private static void EchoVersion()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append("PELMEDEX Log Viewer version: ");
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            strBuilder.Append(info.FileVersion);
            strBuilder.Append(" [built ");
            strBuilder.Append(File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location).ToString());
            strBuilder.Append("]");
            strBuilder.Append(Environment.NewLine);

            MessageBox.Show(strBuilder.ToString(), "PELMEDEX Log Viewer Version", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Keeps an MDI child's buttons on the toolbar exactly while it is the active child. Mono
        /// raises no Activated for an MDI child that still has a focused control from before
        /// (focusing it makes the child the main form's ActiveControl, which Mono's MdiClient takes
        /// for "already active"), nor always Deactivate, nor any Deactivate for a child that is
        /// closed. The child's list gains or loses the focus in each switch, so once the switch is
        /// over the child's own handlers put its buttons on or take them off, as the given button
        /// shows them to be; a closed child takes them off.
        /// </summary>
        internal static void SyncToolbarWithActiveChild(Form child, Control list, ToolStripItem button, EventHandler activated, EventHandler deactivate)
        {
            // Does nothing without an MDIMainForm parent, or when the toolbar already matches the
            // wanted state, judged by whether the given button currently belongs to the main tool
            // strip.
            Action<bool> sync = delegate(bool active)
            {
                MDIMainForm parentForm = child.MdiParent as MDIMainForm;
                if (parentForm == null || active == (button.Owner == parentForm.toolStrip))
                    return;
                if (active)
                    activated(child, EventArgs.Empty);
                else
                    deactivate(child, EventArgs.Empty);
            };
            EventHandler focusChanged = delegate
            {
                // Posted with BeginInvoke so the check runs after the focus switch has finished
                // and ActiveMdiChild names the new active child.
                child.BeginInvoke(new MethodInvoker(delegate { sync(child.MdiParent != null && child.MdiParent.ActiveMdiChild == child); }));
            };
            list.GotFocus += focusChanged;
            list.LostFocus += focusChanged;
            // A closing child always goes through the inactive path, so its buttons leave the main
            // toolbar.
            child.FormClosed += delegate { sync(false); };
        }

        /// <summary>
        /// Scan and act on basic usage options only before we create the main Windows UI
        /// </summary>
        /// <param name="Args">command line arguments</param>
        /// <returns>True iff we early return from the UI because we handled the early options</returns>
        internal static bool ProcessEarlyCommandLine(String[] Args)
        {
            // Handles only help and version switches; it returns true when either was seen, and
            // merged switches are accepted here and ignored.
            try
            {
                // Look at switches.
                if (Args == null || Args.Length == 0)
                    return false;

                Boolean earlyReturnFromUI = false;

                foreach (String strToken in Args)
                {
                    if (strToken == null || strToken.Length <= 0)
                        continue;

                    // -- switches start with '/' under windows or "--" under UN*X.
                    if (strToken[0] == '/' || strToken[0] == '-')
                    {
                        // A double-dash token is compared whole and case-sensitively, so --version
                        // works and --Version is ignored.
                        if (strToken.Length > 1 && strToken[0] == '-' && strToken[1] == '-')
                        {
                            // Multiple-Files-As-Merged-LogReader
                            if (String.Compare(strToken.Substring(2), "merged") == 0)
                            { }

                            else if (String.Compare(strToken.Substring(2), "version") == 0)
                            {
                                MDIMainForm.EchoVersion();
                                earlyReturnFromUI = true;
                            }
                            else if (String.Compare(strToken.Substring(2), "help") == 0)
                            {
                                MDIMainForm.EchoUsage();
                                earlyReturnFromUI = true;
                            }
                        }
                        else
                        {
                            // A single '/' or '-' token is read letter by letter, so -hv shows
                            // both the usage and the version, and unknown letters are skipped.
                            String earlyExitArgs = strToken.Substring(1);
                            for (int j = 0; j < earlyExitArgs.Length; j++)
                            {
                                char chr = earlyExitArgs[j];
                                switch (chr)
                                {
                                    case 'm': // Multiple-Files-As-Merged-LogReader
                                        {
                                            break;
                                        }
                                    case 'h':
                                        {
                                            MDIMainForm.EchoUsage();
                                            earlyReturnFromUI = true;
                                            break;
                                        }
                                    case 'v':
                                        {
                                            MDIMainForm.EchoVersion();
                                            earlyReturnFromUI = true;
                                            break;
                                        }
                                }
                            }
                        }
                    }
                }

                return earlyReturnFromUI;
            }
            catch (System.Exception exc)
            {
                LogWindow.ShowStandardException(exc, "An error occurred while processing command line parameters.");
            }

            // Reached only after an exception; startup then goes on to the normal UI.
            return false;
        }

        /// <summary>
        /// Sorts arguments into switches and file names, keeps only files that exist, and opens
        /// them as separate windows or one merged window, each given the --jump time as its initial
        /// timestamp.
        /// </summary>
        private void ProcessCommandLine(String[] Args)
        {
            try
            {
                // Look at switches.
                if (Args == null || Args.Length == 0)
                    return;

                String strTimeJumpTo = String.Empty;
                Boolean bFilesAsMerged = false;
                List< FileWithData > fileNamesWithData = new List<FileWithData>();

                int iTokenCount = 0;
                for (iTokenCount = 0; iTokenCount < Args.Length; iTokenCount++)
                {
                    String strToken = Args[iTokenCount];
                    if (strToken == null)
                        continue;

                    if (strToken.Length > 0)
                    {
                        // -- switches start with '/' under windows or "--" under UN*X.
                        if (strToken[0] == '/' || strToken[0] == '-')
                        {
                            // Long switches: --merged is compared case-sensitively and --jump
                            // without regard to case; --jump consumes the next argument as the
                            // time to jump to.
                            if (strToken.Length > 1 && strToken[0] == '-' && strToken[1] == '-')
                            {
                                // Multiple-Files-As-Merged-LogReader
                                if (String.Compare(strToken.Substring(2), "merged") == 0)
                                    bFilesAsMerged = true;

                                // Jump to time option.
                                if (String.Compare(strToken.Substring(2), "jump", true) == 0)
                                {
                                    // A trailing --jump with nothing after it is ignored and the
                                    // jump time stays empty.
                                    if (iTokenCount + 1 < Args.Length)      // Avoid running past the end of the Arg list
                                    {
                                        iTokenCount++;
                                        strTimeJumpTo = Args[iTokenCount];
                                    }
                                }
                            }
                            else
                            {
                                String shortSwitches = strToken.Substring(1);
                                for (int j = 0; j < shortSwitches.Length; j++)
                                {
                                    char chr = shortSwitches[j];
                                    switch (chr)
                                    {
                                        case 'm': // Multiple-Files-As-Merged-LogReader
                                            bFilesAsMerged = true;
                                            break;
                                    }
                                }
                            }

                            // Every switch token, known or not, is skipped here instead of being
                            // treated as a file name.
                            continue; // goto next token
                        }
                    }

                    // Make sure this is an existing log file name, or ignore it, and
                    // don't cause a file-not-found message.
                    if (strToken != null && strToken.Length > 0)
                    {
                        FileWithData fileNameWithData = FileWithData.from_string(strToken);
                        // Relative names are made absolute against the current directory before
                        // the existence check; names of missing files are dropped without a
                        // message.
                        fileNameWithData.filename = Path.GetFullPath(fileNameWithData.filename);
                        if (File.Exists(fileNameWithData.filename) == true)
                            fileNamesWithData.Add(fileNameWithData);
                    }
                }

                // Command-line .evt files have no type hint, so an ambiguous one leads to the
                // selection dialog.
                resolve_ambiguous_file_names(this, fileNamesWithData, null);

                // One file, or merging off, gives one window per file; for example, -m a.log b.log
                // gives one merged window, and a.log b.log without -m gives two.
                if (fileNamesWithData.Count == 1 || !bFilesAsMerged)
                {
                    foreach (FileWithData fileNameWithData in fileNamesWithData)
                    {
                        try
                        {
                        // Set Last Open Directory (before opening the file).
                        m_config.mainConfig.LastOpenDirectory = Path.GetDirectoryName(fileNameWithData.filename);
                    }
                        catch (Exception) { }

                    try
                    {
                            LogWindow _newLogWindow = new LogWindow(new FileWithData[] { fileNameWithData });
                            _newLogWindow.InitialTimestamp = strTimeJumpTo;
                            _newLogWindow.MdiParent = this;
                            // If the log file failed to open then close it.
                            if (_newLogWindow.OpenTheLogFileWithFeedback() == true)
                                _newLogWindow.Show();
                            else
                                _newLogWindow.Dispose();
                    }
                    catch (Exception exc)
                    {
                            LogWindow.ShowStandardException(exc, String.Format("An error occurred while opening file '{0}'.", fileNameWithData.filename));
                        }
                    }
                }
                else if (fileNamesWithData.Count > 1)
                {
                    foreach (FileWithData fileNameWithData in fileNamesWithData)
                    {
                        try
                        {
                        // Set Last Open Directory (before opening the file).
                        m_config.mainConfig.LastOpenDirectory = Path.GetDirectoryName(fileNameWithData.filename);
                    }
                        catch (Exception) { }
                    }

                    try
                    {
                    LogWindow _newLogWindow = new LogWindow(fileNamesWithData.ToArray());
                    _newLogWindow.InitialTimestamp = strTimeJumpTo;
                    _newLogWindow.MdiParent = this;
                    // If the log file failed to open then close it.
                        if (_newLogWindow.OpenTheLogFileWithFeedback() == true)
                            _newLogWindow.Show();
                        else
                            _newLogWindow.Dispose();
                    }
                    catch (Exception exc)
                    {
                        LogWindow.ShowStandardException(exc, String.Format("An error occurred while opening file '{0}'.", Helpers.log_file_name_string(fileNamesWithData)));
                    }
                }
            }
            catch (Exception exc)
            {
                LogWindow.ShowStandardException(exc, "An error occurred while processing command line parameters.");
            }
        }

        /// <summary>
        /// Runs the association prompt: OK or Yes registers the association, Ignore stores that the
        /// prompt should not return, and No or any other result leaves everything unchanged.
        /// </summary>
        void OnAskAboutAssocAtStartup(Object sender, EventArgs e)
        {
            try
            {
                ask_file_assoc frm = new ask_file_assoc();

                DialogResult rs = frm.ShowDialog(this);
                switch (rs)
                {
                    case DialogResult.OK:
                    case DialogResult.Yes:
                            Helpers.Win32SetExtensionAssoc();
                        break;
                    case DialogResult.Ignore:
                        m_config.mainConfig.DontAskAboutFileAssoc = true;
                        break;
                    case DialogResult.No:
                        break;
                }
            }
            catch (Exception exc)
            {
                LogWindow.ShowStandardException(exc, "An error occurred while setting the file association.");
            }
        }

        /// <summary>
        /// Win32NT gets the extensible dialog with its merge option; every other platform gets the
        /// standard dialog, which always reports merging as allowed.
        /// </summary>
        private DialogResult PlatformSpecificFileOpen(List< FileWithData > fileNamesWithData, out bool openMultipleFilesAsMerged)
        {
            PlatformID _OSPlatform = Environment.OSVersion.Platform;
            if (_OSPlatform == PlatformID.Win32NT)
                return PlatformSpecificFileOpenWinXP(fileNamesWithData, out openMultipleFilesAsMerged);
            return PlatformSpecificFileOpenDefault(fileNamesWithData, out openMultipleFilesAsMerged);        // Win98 or Mac or UN*X etc...
        }
        
        /// <summary>
        /// Returns OK with the chosen files, a source type hint from the chosen filter and the
        /// dialog's merge choice; on cancel the list is left untouched.
        /// </summary>
        private DialogResult PlatformSpecificFileOpenWinXP(List< FileWithData > fileNamesWithData, out bool openMultipleFilesAsMerged)
        {
            openMultipleFilesAsMerged = true;

            //look for 'smart' config setting for default:
            string lastDir;
            // Only the first use per session passes the stored directory through
            // massage_last_open_directory; later uses take it as stored.
            if (m_firstOpenDialogUse)
                lastDir = Helpers.massage_last_open_directory(m_config.mainConfig.LastOpenDirectory);
            else
                lastDir = m_config.mainConfig.LastOpenDirectory;

            //buildup filter pattern string
            BinLogSourceDefVector_t plugins = LogReader.registered_sources();
            string allTypesPattern = Helpers.make_file_open_filter_pattern_string(plugins, true);

            //EXTENSIBLE DIALOG
            ExtensibleDialogs.OpenFileDialog extDlg = new ExtensibleDialogs.OpenFileDialog(lastDir, "ininlog", "", allTypesPattern, Helpers.todays_log_directory());
            bool result = extDlg.Show(this);
            if (result)
            {
                fileNamesWithData.Clear();
                foreach (string pathname in extDlg.SelectedPaths)
                    fileNamesWithData.Add(new FileWithData(pathname.Trim()));

                string selectedSourceType = null;
                // FilterIndex is 1-based and the arithmetic treats the first entry as not tied to
                // a plugin: index 2 maps to plugins[0], index 3 to plugins[1], and index 1 gives
                // -1, meaning no source type.
                int index_of_source_type = extDlg.FilterIndex - 2;
                if (index_of_source_type >= 0 && index_of_source_type < plugins.Count)
                {
                    selectedSourceType = plugins[index_of_source_type].description();
                }

                MDIMainForm.resolve_ambiguous_file_names(this, fileNamesWithData, selectedSourceType);
                openMultipleFilesAsMerged = extDlg.OpenMultipleFilesInMergeReader;
                return DialogResult.OK;
            }

            // Cancel still sets the out value, and callers only read it after OK.
            openMultipleFilesAsMerged = true;
            return DialogResult.Cancel;
        }

        /// <summary>
        /// Same contract as the Win32NT path, using the standard multi-select dialog; FileNames are
        /// trimmed before being wrapped.
        /// </summary>
        private DialogResult PlatformSpecificFileOpenDefault(List< FileWithData > fileNamesWithData, out bool openMultipleFilesAsMerged)
        {
            openMultipleFilesAsMerged = true;

            // Filter by system plugins
            BinLogSourceDefVector_t systemPlugins = LogReader.registered_sources();
            string _Filter = Helpers.make_file_open_filter_pattern_string(systemPlugins, false);

            //OPENFILEDIALOG
            System.Windows.Forms.OpenFileDialog openFile = new System.Windows.Forms.OpenFileDialog();
            openFile.InitialDirectory = m_config.mainConfig.LastOpenDirectory;
            openFile.Filter = _Filter;
            openFile.Multiselect = true;

            // Overrides the start directory set just above for the first use only.
            if (m_firstOpenDialogUse)
                openFile.InitialDirectory = Helpers.massage_last_open_directory(m_config.mainConfig.LastOpenDirectory);

            DialogResult _Result = openFile.ShowDialog(this);
            if (_Result == DialogResult.OK)
            {
                fileNamesWithData.Clear();
                foreach (String _FilePath in openFile.FileNames)
                    fileNamesWithData.Add(new FileWithData(_FilePath.Trim()));

                string selectedSourceType = null;
                // Uses the same filter-index mapping as the Win32NT path.
                int index_of_source_type = openFile.FilterIndex - 2;
                if (index_of_source_type >= 0 && index_of_source_type < systemPlugins.Count)
                {
                    selectedSourceType = systemPlugins[index_of_source_type].description();
                }

                MDIMainForm.resolve_ambiguous_file_names(this, fileNamesWithData, selectedSourceType);
            }

            return _Result;
        }

        /// <summary>
        /// fix this problem: we don't know which type of .evt file we're opening, if the user specifies a .evt file
        ///    so we check the selected 'types' to substitute the exact type for the file.
        /// </summary>
        internal static void resolve_ambiguous_file_names(Form parentForm, List<FileWithData> fileNamesWithData, string selectedSourceType)
        {
            // Gives every .evt entry with empty extraData a log kind: first from the selected
            // source type, then from a selection dialog, and otherwise Application; other files
            // and entries that already carry data are left alone.
            for (int clickedRow=0; clickedRow < fileNamesWithData.Count; ++clickedRow)
            {
                FileWithData nameData = fileNamesWithData[clickedRow];
                string extension = Path.GetExtension(nameData.filename);
                // The extension check ignores case, so .EVT and .evt are treated alike.
                if (0 == String.Compare(extension, ".evt", true) && string.IsNullOrEmpty(nameData.extraData))
                {
                    string extraData = null;

                    //try to select system or application log based on incoming plugins <types>
                    if (!string.IsNullOrEmpty(selectedSourceType))
                    {
                        //face it: the most common type we are probing for is the 'default' evt log type...
                        int evtLogFoundIndex = selectedSourceType.IndexOf("event", System.StringComparison.InvariantCultureIgnoreCase);
                        if (evtLogFoundIndex > -1)
                        {
                            // "log" must occur at or after the "event" match; for "System Event
                            // Log", "event" is found and then "log", and the Application, System,
                            // Security order picks System.
                            int logFoundIndex = selectedSourceType.IndexOf("log", evtLogFoundIndex, System.StringComparison.InvariantCultureIgnoreCase);

                            if (logFoundIndex > -1)         // Must find Event Log, then "log", sequentially to succeed.
                            {
                                //heuristic: try to infer which kind of .evt file we are opening based on the 'type' of log requested (selected by user)
                                if (selectedSourceType.IndexOf("Application", System.StringComparison.InvariantCultureIgnoreCase) > -1)
                                    extraData = "Application";
                                else if (selectedSourceType.IndexOf("System", System.StringComparison.InvariantCultureIgnoreCase) > -1)
                                    extraData = "System";
                                else if (selectedSourceType.IndexOf("Security", System.StringComparison.InvariantCultureIgnoreCase) > -1)
                                    extraData = "Security";
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(extraData))
                    {
                        //goal: need to ask what type of .evt file they intend to open (Application, System, etc...)
                        ambiguous_source_dialog ambiguousSourceDlg = new ambiguous_source_dialog();
                        ambiguousSourceDlg.Icon = parentForm.Icon;
                        // The dialog order is Application, Security, System, unlike the inference
                        // order above, so the index switch below maps 1 to Security and 2 to
                        // System.
                        ambiguousSourceDlg.set_selection_list(new string[] { "Application Event Log", 
                                                                            "Security Event Log",
                                                                            "System Event Log" });
                        ambiguousSourceDlg.selection_index = 0;
                        ambiguousSourceDlg.ambiguous_file_name = nameData.filename;
                        if (ambiguousSourceDlg.ShowDialog(parentForm) == DialogResult.OK)
                        {
                            switch (ambiguousSourceDlg.selection_index)
                            {
                                case 0:
                                    extraData = "Application";
                                    break;
                                case 1:
                                    extraData = "Security";
                                    break;
                                case 2:
                                    extraData = "System";
                                    break;
                            }
                        }
                    }

                    // A cancelled dialog or an unmatched index falls back to Application.
                    if (string.IsNullOrEmpty(extraData))
                    {
                        extraData = "Application";
                    }

                    nameData.extraData = extraData;
                }
            }
        }

        /// <summary>
        /// Passes 0 as the line and true as the third argument, unlike the embedded source view,
        /// which always passes false.
        /// </summary>
        private void openSourceFileToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            sourceViewForShellExecute.LoadNewFile(m_strSavedMessageDetailFilename, 0, true);
        }

        private void copySourceFilePathToClipboardToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            // Copies whatever file name was last saved, which is empty when no message is
            // selected.
            System.Windows.Forms.Clipboard.SetText(this.m_strSavedMessageDetailFilename);
        }

        private void copyMessageTextToClipboardToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            System.Windows.Forms.Clipboard.SetText(this.textMessageDetail.Text);
        }

        /// <summary>
        /// The label's menu opens only on a right-click and only while a source file name is saved
        /// for the current message.
        /// </summary>
        private void labelMessageDetail_MouseClick(Object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (m_strSavedMessageDetailFilename.Length > 0)
                    contextMenuStripMessageDetail.Show(this.labelMessageDetail, e.Location);
            }
        }

        #region DesignerCode

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileMenu;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reopenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem snipperToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editMenu;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editSelectAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator searchPreSeparator;
        private System.Windows.Forms.ToolStripMenuItem searchForwardToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem searchBackwardToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem searchForwardAgainToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem searchBackwardAgainToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewMenu;
        private System.Windows.Forms.ToolStripMenuItem toolBarToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem statusBarToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sourceViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem timeZoneToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem timeZoneMyLocalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem timeZoneLogLocalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem timeZoneUniversalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem timeZoneCycleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolsMenu;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem keyManagementToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem traceConfigToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem windowsMenu;
        private System.Windows.Forms.ToolStripMenuItem cascadeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tileVerticalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tileHorizontalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeOthersToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem arrangeIconsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpMenu;
        private System.Windows.Forms.ToolStripMenuItem contentsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem indexToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem searchToolStripMenuItem;
        /// <summary>
        /// Internal so that SyncToolbarWithActiveChild can test whether a child's button currently
        /// belongs to this tool strip.
        /// </summary>
        internal System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton openToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton showSourceViewToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripButton helpToolStripButton;
        private System.Windows.Forms.ToolTip ToolTip;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        /// <summary>
        /// Bottom-docked splitter between the MDI area and panelBottom; its SplitPosition is saved
        /// and restored as the source or detail splitter, depending on whether the source view is
        /// shown.
        /// </summary>
        private System.Windows.Forms.Splitter splitter1;
        /// <summary>
        /// Holds the detail label and text box directly, or the split container that wraps them
        /// with the source view.
        /// </summary>
        private System.Windows.Forms.Panel panelBottom;
        private System.Windows.Forms.Label labelMessageDetail;
        /// <summary>
        /// Read-only multiline box showing the detail text; its smart tags come from
        /// updateView_MessageDetails.
        /// </summary>
        private SmartTagTextBox textMessageDetail;
        /// <summary>
        /// Shown by labelMessageDetail_MouseClick for right-clicks on the detail label; its items
        /// use the saved source file name and the box's text.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip contextMenuStripMessageDetail;
        private System.Windows.Forms.ToolStripMenuItem openSourceFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copySourceFilePathToClipboardToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyMessageTextToClipboardToolStripMenuItem;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MDIMainForm));
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reopenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.snipperToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editSelectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.searchPreSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.searchForwardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.searchBackwardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.searchForwardAgainToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.searchBackwardAgainToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.editMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolBarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusBarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sourceViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timeZoneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timeZoneMyLocalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timeZoneLogLocalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timeZoneUniversalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timeZoneCycleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.keyManagementToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.traceConfigToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.windowsMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.cascadeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tileVerticalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tileHorizontalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeOthersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.arrangeIconsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.contentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.indexToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.searchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.openToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.showSourceViewToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.helpToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.labelMessageDetail = new System.Windows.Forms.Label();
            this.textMessageDetail = new PELMEDEX.LogViewer.SmartTagTextBox();
            this.contextMenuStripMessageDetail = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.openSourceFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copySourceFilePathToClipboardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyMessageTextToClipboardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.contextMenuStripMessageDetail.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileMenu,
            this.editMenu,
            this.viewMenu,
            this.toolsMenu,
            this.windowsMenu,
            this.helpMenu});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.MdiWindowListItem = this.windowsMenu;
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(968, 24);
            this.menuStrip.TabIndex = 0;
            this.menuStrip.Text = "MenuStrip";
            // 
            // fileMenu
            // 
            this.fileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.reopenToolStripMenuItem,
            this.closeToolStripMenuItem,
            this.snipperToolStripMenuItem,
            this.toolStripSeparator4,
            this.exitToolStripMenuItem});
            this.fileMenu.ImageTransparentColor = System.Drawing.SystemColors.ActiveBorder;
            this.fileMenu.Name = "fileMenu";
            this.fileMenu.Size = new System.Drawing.Size(35, 20);
            this.fileMenu.MergeAction = System.Windows.Forms.MergeAction.Append;
            this.fileMenu.MergeIndex = 1;
            this.fileMenu.Text = "&File";
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("openToolStripMenuItem.Image")));
            this.openToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Black;
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.openToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
            this.openToolStripMenuItem.Text = "&Open";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.OpenFile);
            this.openToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Append;
            this.openToolStripMenuItem.MergeIndex = 3;
            // 
            // reopenToolStripMenuItem
            // 
            this.reopenToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("openToolStripMenuItem.Image")));
            this.reopenToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Black;
            this.reopenToolStripMenuItem.Name = "reopenToolStripMenuItem";
            this.reopenToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
            this.reopenToolStripMenuItem.Text = "&Reopen";
            this.reopenToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Append;
            this.reopenToolStripMenuItem.MergeIndex = 4;
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Black;
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
            this.closeToolStripMenuItem.Text = "&Close";
            this.closeToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Append;
            this.closeToolStripMenuItem.MergeIndex = 6;
            // 
            // snipperToolStripMenuItem
            // 
            this.snipperToolStripMenuItem.Name = "snipperToolStripMenuItem";
            this.snipperToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
            this.snipperToolStripMenuItem.Text = "&Snip/Merge Log File(s)...";
            this.snipperToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Append;
            this.snipperToolStripMenuItem.MergeIndex = 7;
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(148, 6);
            this.toolStripSeparator4.MergeAction = System.Windows.Forms.MergeAction.Append;
            this.toolStripSeparator4.MergeIndex = 9;
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.ExitToolsStripMenuItem_Click);
            this.exitToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Append;
            this.exitToolStripMenuItem.MergeIndex = 11;
            // 
            // editMenu
            // 
            this.editMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem,
            this.editSelectAllToolStripMenuItem,
            this.searchPreSeparator,
            this.searchForwardToolStripMenuItem,
            this.searchBackwardToolStripMenuItem,
            this.searchForwardAgainToolStripMenuItem,
            this.searchBackwardAgainToolStripMenuItem});
            this.editMenu.Name = "editMenu";
            this.editMenu.Size = new System.Drawing.Size(41, 20);
            this.editMenu.Text = "&Edit";
            this.editMenu.MergeAction = System.Windows.Forms.MergeAction.Append;
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Append;
            this.copyToolStripMenuItem.MergeIndex = 0;
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.copyToolStripMenuItem.Text = "&Copy";
            this.copyToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+C";
            this.copyToolStripMenuItem.ShowShortcutKeys = true;
            this.copyToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C;
            // 
            // editSelectAllToolStripMenuItem
            // 
            this.editSelectAllToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.editSelectAllToolStripMenuItem.MergeIndex = 2;
            this.editSelectAllToolStripMenuItem.Name = "editSelectAllToolStripMenuItem";
            this.editSelectAllToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.editSelectAllToolStripMenuItem.Text = "Select &All";
            this.editSelectAllToolStripMenuItem.ShowShortcutKeys = true;
            this.editSelectAllToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+A";
            this.editSelectAllToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A;
            // 
            // searchPreSeparator
            // 
            this.searchPreSeparator.Name = "searchPreSeparator";
            this.searchPreSeparator.Size = new System.Drawing.Size(148, 6);
            this.searchPreSeparator.MergeAction = System.Windows.Forms.MergeAction.Append;
            this.searchPreSeparator.MergeIndex = 3;
            // 
            // searchForwardToolStripMenuItem
            // 
            this.searchForwardToolStripMenuItem.Name = "searchForwardToolStripMenuItem";
            this.searchForwardToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.searchForwardToolStripMenuItem.Text = "Search &Forward...";
            this.searchForwardToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+F";
            this.searchForwardToolStripMenuItem.ShowShortcutKeys = true;
            this.searchForwardToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F | System.Windows.Forms.Keys.Control;
            this.searchForwardToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Append;
            this.searchForwardToolStripMenuItem.MergeIndex = 4;
            // 
            // searchBackwardToolStripMenuItem
            // 
            this.searchBackwardToolStripMenuItem.Name = "searchBackwardToolStripMenuItem";
            this.searchBackwardToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.searchBackwardToolStripMenuItem.Text = "Search &Backward...";
            this.searchBackwardToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+Shift+F";
            this.searchBackwardToolStripMenuItem.ShowShortcutKeys = true;
            this.searchBackwardToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F | System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Control;
            this.searchBackwardToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Append;
            this.searchBackwardToolStripMenuItem.MergeIndex = 5;
            // 
            // searchForwardAgainToolStripMenuItem
            // 
            this.searchForwardAgainToolStripMenuItem.Name = "searchForwardAgainToolStripMenuItem";
            this.searchForwardAgainToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.searchForwardAgainToolStripMenuItem.Text = "Search Forward Again";
            this.searchForwardAgainToolStripMenuItem.ShortcutKeyDisplayString = "F3";
            this.searchForwardAgainToolStripMenuItem.ShowShortcutKeys = true;
            this.searchForwardAgainToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F3;
            this.searchForwardAgainToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Append;
            this.searchForwardAgainToolStripMenuItem.MergeIndex = 6;
            // 
            // searchBackwardAgainToolStripMenuItem
            // 
            this.searchBackwardAgainToolStripMenuItem.Name = "searchBackwardAgainToolStripMenuItem";
            this.searchBackwardAgainToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.searchBackwardAgainToolStripMenuItem.Text = "Search Backward Again";
            this.searchBackwardAgainToolStripMenuItem.ShortcutKeyDisplayString = "Shift+F3";
            this.searchBackwardAgainToolStripMenuItem.ShowShortcutKeys = true;
            this.searchBackwardAgainToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F3 | System.Windows.Forms.Keys.Shift;
            this.searchBackwardAgainToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Append;
            this.searchBackwardAgainToolStripMenuItem.MergeIndex = 7;
            // 
            // viewMenu
            // 
            this.viewMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolBarToolStripMenuItem,
            this.statusBarToolStripMenuItem,
            this.sourceViewToolStripMenuItem,
            this.timeZoneToolStripMenuItem});
            this.viewMenu.Name = "viewMenu";
            this.viewMenu.Size = new System.Drawing.Size(41, 20);
            this.viewMenu.Text = "&View";
            this.viewMenu.MergeAction = System.Windows.Forms.MergeAction.Append;
            // 
            // toolBarToolStripMenuItem
            // 
            this.toolBarToolStripMenuItem.Checked = true;
            this.toolBarToolStripMenuItem.CheckOnClick = true;
            this.toolBarToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolBarToolStripMenuItem.Name = "toolBarToolStripMenuItem";
            this.toolBarToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.toolBarToolStripMenuItem.Text = "&Toolbar";
            this.toolBarToolStripMenuItem.Click += new System.EventHandler(this.ToolBarToolStripMenuItem_Click);
            this.toolBarToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Append;
            this.toolBarToolStripMenuItem.MergeIndex = 68;
            // 
            // statusBarToolStripMenuItem
            // 
            this.statusBarToolStripMenuItem.Checked = true;
            this.statusBarToolStripMenuItem.CheckOnClick = true;
            this.statusBarToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.statusBarToolStripMenuItem.Name = "statusBarToolStripMenuItem";
            this.statusBarToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.statusBarToolStripMenuItem.Text = "&Status Bar";
            this.statusBarToolStripMenuItem.Click += new System.EventHandler(this.StatusBarToolStripMenuItem_Click);
            this.statusBarToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Append;
            this.statusBarToolStripMenuItem.MergeIndex = 99;
            // 
            // sourceViewToolStripMenuItem
            // 
            this.sourceViewToolStripMenuItem.Checked = true;
            this.sourceViewToolStripMenuItem.CheckOnClick = true;
            this.sourceViewToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.sourceViewToolStripMenuItem.Name = "sourceViewToolStripMenuItem";
            this.sourceViewToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.sourceViewToolStripMenuItem.Text = "Source &View";
            this.sourceViewToolStripMenuItem.Click += new System.EventHandler(this.SourceViewToolStripMenuItem_Click);
            this.sourceViewToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Append;
            this.sourceViewToolStripMenuItem.MergeIndex = 100;
            // 
            // timeZoneToolStripMenuItem
            // 
            this.timeZoneToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.timeZoneMyLocalToolStripMenuItem,
            this.timeZoneLogLocalToolStripMenuItem,
            this.timeZoneUniversalToolStripMenuItem,
            this.timeZoneCycleToolStripMenuItem});
            this.timeZoneToolStripMenuItem.Name = "timeZoneToolStripMenuItem";
            this.timeZoneToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
            this.timeZoneToolStripMenuItem.Text = "Time &Zone Setting";
            this.timeZoneToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Append;
            this.timeZoneToolStripMenuItem.MergeIndex = 10;
            // 
            // timeZoneMyLocalToolStripMenuItem
            // 
            this.timeZoneMyLocalToolStripMenuItem.Name = "timeZoneMyLocalToolStripMenuItem";
            this.timeZoneMyLocalToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.timeZoneMyLocalToolStripMenuItem.Text = "My &Local Time Zone";
            this.timeZoneMyLocalToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Append;
            this.timeZoneMyLocalToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+Shift+T";
            this.timeZoneMyLocalToolStripMenuItem.ShowShortcutKeys = true;
            this.timeZoneMyLocalToolStripMenuItem.ShortcutKeys = Keys.None;
            // 
            // timeZoneLogLocalToolStripMenuItem
            // 
            this.timeZoneLogLocalToolStripMenuItem.Name = "timeZoneLogLocalToolStripMenuItem";
            this.timeZoneLogLocalToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.timeZoneLogLocalToolStripMenuItem.Text = "Log &Creator's Time Zone";
            this.timeZoneLogLocalToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Append;
            this.timeZoneLogLocalToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+Shift+T";
            this.timeZoneLogLocalToolStripMenuItem.ShowShortcutKeys = true;
            this.timeZoneLogLocalToolStripMenuItem.ShortcutKeys = Keys.None;
            // 
            // timeZoneUniversalToolStripMenuItem
            // 
            this.timeZoneUniversalToolStripMenuItem.Name = "timeZoneUniversalToolStripMenuItem";
            this.timeZoneUniversalToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.timeZoneUniversalToolStripMenuItem.Text = "&Universal Coordinated Time";
            this.timeZoneUniversalToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Append;
            this.timeZoneUniversalToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+Shift+T";
            this.timeZoneUniversalToolStripMenuItem.ShowShortcutKeys = true;
            this.timeZoneUniversalToolStripMenuItem.ShortcutKeys = Keys.None;
            // 
            // timeZoneCycleToolStripMenuItem
            // 
            this.timeZoneCycleToolStripMenuItem.Name = "timeZoneCycleToolStripMenuItem ";
            this.timeZoneCycleToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.timeZoneCycleToolStripMenuItem.Text = "Cycle Time Zones";
            this.timeZoneCycleToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Append;
            this.timeZoneCycleToolStripMenuItem.Visible = false;
            this.timeZoneCycleToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+Shift+T";
            this.timeZoneCycleToolStripMenuItem.ShowShortcutKeys = true;
            this.timeZoneCycleToolStripMenuItem.ShortcutKeys = Keys.T | Keys.Shift | Keys.Control;
            // 
            // toolsMenu
            // 
            this.toolsMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.optionsToolStripMenuItem,
            this.keyManagementToolStripMenuItem,
            this.traceConfigToolStripMenuItem});
            this.toolsMenu.Name = "toolsMenu";
            this.toolsMenu.Size = new System.Drawing.Size(44, 20);
            this.toolsMenu.Text = "&Tools";
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(122, 22);
            this.optionsToolStripMenuItem.Text = "&Options...";
            // 
            // keyManagementToolStripMenuItem
            // 
            this.keyManagementToolStripMenuItem.Name = "keyManagementToolStripMenuItem";
            this.keyManagementToolStripMenuItem.Size = new System.Drawing.Size(122, 22);
            this.keyManagementToolStripMenuItem.Text = "&Key Management...";
            // 
            // traceConfigToolStripMenuItem
            // 
            this.traceConfigToolStripMenuItem.Name = "traceConfigToolStripMenuItem";
            this.traceConfigToolStripMenuItem.Size = new System.Drawing.Size(122, 22);
            this.traceConfigToolStripMenuItem.Text = "Launch Trace&Config";
            // 
            // windowsMenu
            // 
            this.windowsMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cascadeToolStripMenuItem,
            this.tileVerticalToolStripMenuItem,
            this.tileHorizontalToolStripMenuItem,
            this.closeAllToolStripMenuItem,
            this.closeOthersToolStripMenuItem,
            this.arrangeIconsToolStripMenuItem});
            this.windowsMenu.Name = "windowsMenu";
            this.windowsMenu.Size = new System.Drawing.Size(62, 20);
            this.windowsMenu.Text = "&Windows";
            // 
            // cascadeToolStripMenuItem
            // 
            this.cascadeToolStripMenuItem.Name = "cascadeToolStripMenuItem";
            this.cascadeToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.cascadeToolStripMenuItem.Text = "&Cascade";
            this.cascadeToolStripMenuItem.Click += new System.EventHandler(this.CascadeToolStripMenuItem_Click);
            // 
            // tileVerticalToolStripMenuItem
            // 
            this.tileVerticalToolStripMenuItem.Name = "tileVerticalToolStripMenuItem";
            this.tileVerticalToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.tileVerticalToolStripMenuItem.Text = "Tile &Vertical";
            this.tileVerticalToolStripMenuItem.Click += new System.EventHandler(this.TileVerticleToolStripMenuItem_Click);
            // 
            // tileHorizontalToolStripMenuItem
            // 
            this.tileHorizontalToolStripMenuItem.Name = "tileHorizontalToolStripMenuItem";
            this.tileHorizontalToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.tileHorizontalToolStripMenuItem.Text = "Tile &Horizontal";
            this.tileHorizontalToolStripMenuItem.Click += new System.EventHandler(this.TileHorizontalToolStripMenuItem_Click);
            // 
            // closeAllToolStripMenuItem
            // 
            this.closeAllToolStripMenuItem.Name = "closeAllToolStripMenuItem";
            this.closeAllToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.closeAllToolStripMenuItem.Text = "C&lose All";
            this.closeAllToolStripMenuItem.Click += new System.EventHandler(this.CloseAllToolStripMenuItem_Click);
            // 
            // closeOthersToolStripMenuItem
            // 
            this.closeOthersToolStripMenuItem.Name = "closeOthersToolStripMenuItem";
            this.closeOthersToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.closeOthersToolStripMenuItem.Text = "Close &Others";
            this.closeOthersToolStripMenuItem.Click += new System.EventHandler(this.CloseOthersToolStripMenuItem_Click);
            // 
            // arrangeIconsToolStripMenuItem
            // 
            this.arrangeIconsToolStripMenuItem.Name = "arrangeIconsToolStripMenuItem";
            this.arrangeIconsToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.arrangeIconsToolStripMenuItem.Text = "&Arrange Icons";
            this.arrangeIconsToolStripMenuItem.Click += new System.EventHandler(this.ArrangeIconsToolStripMenuItem_Click);
            // 
            // helpMenu
            // 
            this.helpMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.contentsToolStripMenuItem,
            this.indexToolStripMenuItem,
            this.searchToolStripMenuItem,
            this.toolStripSeparator8,
            this.aboutToolStripMenuItem});
            this.helpMenu.Name = "helpMenu";
            this.helpMenu.Size = new System.Drawing.Size(40, 20);
            this.helpMenu.Text = "&Help";
            // 
            // contentsToolStripMenuItem
            // 
            this.contentsToolStripMenuItem.Name = "contentsToolStripMenuItem";
            this.contentsToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F1 | System.Windows.Forms.Keys.Control)));
            this.contentsToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            this.contentsToolStripMenuItem.Text = "&Contents";
            // 
            // indexToolStripMenuItem
            // 
            this.indexToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("indexToolStripMenuItem.Image")));
            this.indexToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Black;
            this.indexToolStripMenuItem.Name = "indexToolStripMenuItem";
            this.indexToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            this.indexToolStripMenuItem.Text = "&Index";
            // 
            // searchToolStripMenuItem
            // 
            this.searchToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("searchToolStripMenuItem.Image")));
            this.searchToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Black;
            this.searchToolStripMenuItem.Name = "searchToolStripMenuItem";
            this.searchToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            this.searchToolStripMenuItem.Text = "&Search";
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(170, 6);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            this.aboutToolStripMenuItem.Text = "&About ...";
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripButton,
            this.toolStripSeparator1,
            this.showSourceViewToolStripButton,
            this.helpToolStripButton});
            this.toolStrip.Location = new System.Drawing.Point(0, 24);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(968, 25);
            this.toolStrip.TabIndex = 1;
            this.toolStrip.Text = "ToolStrip";
            // 
            // openToolStripButton
            // 
            this.openToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.openToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("openToolStripButton.Image")));
            this.openToolStripButton.ImageTransparentColor = System.Drawing.Color.Black;
            this.openToolStripButton.Name = "openToolStripButton";
            this.openToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.openToolStripButton.Text = "Open";
            this.openToolStripButton.Click += new System.EventHandler(this.OpenFile);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // showSourceViewToolStripButton
            // 
            this.showSourceViewToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.showSourceViewToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("showSourceViewToolStripButton.Image")));
            this.showSourceViewToolStripButton.ImageTransparentColor = System.Drawing.Color.Cyan;
            this.showSourceViewToolStripButton.Name = "showSourceViewToolStripButton";
            this.showSourceViewToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.showSourceViewToolStripButton.Text = "Show Source View";
            this.showSourceViewToolStripButton.CheckOnClick = true;
            // 
            // helpToolStripButton
            // 
            this.helpToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.helpToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("helpToolStripButton.Image")));
            this.helpToolStripButton.ImageTransparentColor = System.Drawing.Color.Black;
            this.helpToolStripButton.Name = "helpToolStripButton";
            this.helpToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.helpToolStripButton.Text = "Help";
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripProgressBar,
            this.toolStripStatusLabel});
            this.statusStrip.Location = new System.Drawing.Point(0, 488);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(968, 22);
            this.statusStrip.TabIndex = 23;
            this.statusStrip.Text = "StatusStrip";
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            this.toolStripStatusLabel.Size = new System.Drawing.Size(38, 17);
            this.toolStripStatusLabel.Text = "Ready";
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            this.toolStripProgressBar.Size = new System.Drawing.Size(138, 16);
            this.toolStripProgressBar.Style = ProgressBarStyle.Marquee;
            this.toolStripProgressBar.MarqueeAnimationSpeed = 75;
            // 
            // splitter1
            // 
            this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter1.Location = new System.Drawing.Point(0, 305);
            this.splitter1.MinSize = 5;
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(968, 4);
            this.splitter1.TabIndex = 6;
            this.splitter1.TabStop = false;
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.textMessageDetail);
            this.panelBottom.Controls.Add(this.labelMessageDetail);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 308);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(968, 180);
            this.panelBottom.TabIndex = 5;
            // 
            // labelMessageDetail
            // 
            this.labelMessageDetail.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.labelMessageDetail.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelMessageDetail.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.labelMessageDetail.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.labelMessageDetail.Location = new System.Drawing.Point(0, 0);
            this.labelMessageDetail.Name = "labelMessageDetail";
            this.labelMessageDetail.Size = new System.Drawing.Size(968, 16);
            this.labelMessageDetail.TabIndex = 0;
            this.labelMessageDetail.Text = "Message Detail";
            this.labelMessageDetail.MouseClick += new System.Windows.Forms.MouseEventHandler(this.labelMessageDetail_MouseClick);


            // 
            // contextMenuStripMessageDetail
            // 
            this.contextMenuStripMessageDetail.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openSourceFileToolStripMenuItem,
            this.copySourceFilePathToClipboardToolStripMenuItem,
            this.copyMessageTextToClipboardToolStripMenuItem});
            this.contextMenuStripMessageDetail.Name = "contextMenuStripMessageDetail";
            this.contextMenuStripMessageDetail.Size = new System.Drawing.Size(263, 70);
            // 
            // openSourceFileToolStripMenuItem
            // 
            this.openSourceFileToolStripMenuItem.Name = "openSourceFileToolStripMenuItem";
            this.openSourceFileToolStripMenuItem.Size = new System.Drawing.Size(262, 22);
            this.openSourceFileToolStripMenuItem.Text = "&Open Source File";
            this.openSourceFileToolStripMenuItem.Click += new System.EventHandler(this.openSourceFileToolStripMenuItem_Click);
            // 
            // copySourceFilePathToClipboardToolStripMenuItem
            // 
            this.copySourceFilePathToClipboardToolStripMenuItem.Name = "copySourceFilePathToClipboardToolStripMenuItem";
            this.copySourceFilePathToClipboardToolStripMenuItem.Size = new System.Drawing.Size(262, 22);
            this.copySourceFilePathToClipboardToolStripMenuItem.Text = "&Copy Source File Path to Clipboard";
            this.copySourceFilePathToClipboardToolStripMenuItem.Click += new System.EventHandler(this.copySourceFilePathToClipboardToolStripMenuItem_Click);
            // 
            // copyMessageTextToClipboardToolStripMenuItem
            // 
            this.copyMessageTextToClipboardToolStripMenuItem.Name = "copyMessageTextToClipboardToolStripMenuItem";
            this.copyMessageTextToClipboardToolStripMenuItem.Size = new System.Drawing.Size(262, 22);
            this.copyMessageTextToClipboardToolStripMenuItem.Text = "Copy Message &Text to Clipboard";
            this.copyMessageTextToClipboardToolStripMenuItem.Click += new System.EventHandler(this.copyMessageTextToClipboardToolStripMenuItem_Click);

            // 
            // textMessageDetail
            // 
            this.textMessageDetail.BackColor = System.Drawing.SystemColors.Window;
            this.textMessageDetail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textMessageDetail.HideSelection = false;
            this.textMessageDetail.Location = new System.Drawing.Point(0, 16);
            this.textMessageDetail.Multiline = true;
            this.textMessageDetail.Name = "textMessageDetail";
            this.textMessageDetail.ReadOnly = true;
            this.textMessageDetail.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textMessageDetail.WordWrap = true;
            this.textMessageDetail.Size = new System.Drawing.Size(968, 164);
            this.textMessageDetail.TabIndex = 1;
            // 
            // MDIMainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(968, 510);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panelBottom);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.menuStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.menuStrip;
            this.Name = "MDIMainForm";
            this.Text = "PELMEDEX Log Viewer";
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.panelBottom.ResumeLayout(false);
            this.panelBottom.PerformLayout();
            this.contextMenuStripMessageDetail.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
