/*
 * Wraps the Win32 Explorer-style open-file dialog through a hook procedure and an in-memory dialog
 * template, adding a small home button and capturing the state of a checkbox. The constructor
 * allocates unmanaged UTF-16 buffers for the chosen names, fills the OpenFileName structure and
 * builds the button panel. Show hands that structure to GetOpenFileName, and while the dialog runs
 * it calls MyHookProc with its messages. The hook reparents and positions the panel, relabels the
 * read-only checkbox, copies each new selection into the file-name buffer and reads the checkbox
 * before the dialog is destroyed. After Show returns, SelectedPaths decodes the file-name buffer
 * and OpenMultipleFilesInMergeReader reports the checkbox; Dispose releases the unmanaged memory.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Drawing;

namespace ExtensibleDialogs
{
    #region OFN Flags

    /// <summary>
    /// Bit values for the Flags field of the open-file structure, matching the common dialog's OFN_
    /// flag set; the constructor ORs several of them together.
    /// </summary>
    class OpenFileNameFlags
    {
        public const int ReadOnly = 0x00000001;
        public const int OverWritePrompt = 0x00000002;
        public const int HideReadOnly = 0x00000004;
        public const int NoChangeDir = 0x00000008;
        public const int ShowHelp = 0x00000010;
        public const int EnableHook = 0x00000020;
        public const int EnableTemplate = 0x00000040;
        public const int EnableTemplateHandle = 0x00000080;
        public const int NoValidate = 0x00000100;
        public const int AllowMultiSelect = 0x00000200;
        public const int ExtensionDifferent = 0x00000400;
        public const int PathMustExist = 0x00000800;
        public const int FileMustExist = 0x00001000;
        public const int CreatePrompt = 0x00002000;
        public const int ShareAware = 0x00004000;
        public const int NoReadOnlyReturn = 0x00008000;
        public const int NoTestFileCreate = 0x00010000;
        public const int NoNetworkButton = 0x00020000;
        public const int NoLongNames = 0x00040000;       // force no long names for 4.x modules
        public const int Explorer = 0x00080000;          // new look commdlg
        public const int NoDereferenceLinks = 0x00100000;       // Don't dereference links
        public const int LongNames = 0x00200000;         // old look commdlg
        public const int EnableIncludeNotify = 0x00400000;  // send include message to callback
        public const int EnableSizing = 0x00800000;
        public const int DontAddToRecent = 0X02000000;
        public const int ForceShowHidden = 0X10000000;    // Show All files including System and hidden files

    }
    #endregion


    /// <summary>
    /// Holds unmanaged memory from construction until Dispose, and the dialog writes into those
    /// buffers while Show runs, so an instance must not be disposed before Show returns.
    /// </summary>
    public class OpenFileDialog : IDisposable
    {

        const int _CONTENT_PANEL_ID = 1121;
        /// <summary>
        /// Control ID of the checkbox that is relabelled as the merge option at WM_INITDIALOG and
        /// read back at WM_DESTROY.
        /// </summary>
        const int _CONTENT_AS_READONLY = 1040;
        /// <summary>
        /// Control ID of the file-name combo box that the home button writes its location into.
        /// </summary>
        const int _CONTENT_FILENAME_COMBO = 1148;
        /// <summary>
        /// Control ID sent as the WM_COMMAND argument to act as a press of OK.
        /// </summary>
        const int _CONTENT_OK_BUTTON = 1;
        const int _PANEL_GAP_FACTOR = 3;

        const ushort WM_DESTROY = 0x0002;
        const ushort WM_SIZE = 0x0005;
        /// <summary>
        /// Compared with the ushort notification code read from the WM_NOTIFY header.
        /// </summary>
        const ushort CDN_SELCHANGE = 0xFDA6;

        /// <summary>
        /// Unmanaged copy of the initial directory; stays zero when none was given, which Dispose
        /// checks before freeing.
        /// </summary>
        IntPtr m_initialDirectoryMarshalMem = IntPtr.Zero;
        string m_homeLocation = String.Empty;
        IntPtr m_ownerWindow = IntPtr.Zero;
        /// <summary>
        /// Read only by CenterDialogInParent, which returns early unless Show received an owner, so
        /// the initial -1 values are never used for centering.
        /// </summary>
        Rectangle m_ownerWindowRect = new Rectangle(-1, -1, -1, -1);

        public delegate void SelectionChangedHandler(string path);
        /// <summary>
        /// Raised from the hook on every CDN_SELCHANGE with the full path of the current selection,
        /// while the dialog is still open.
        /// </summary>
        public event SelectionChangedHandler SelectionChanged;

        /// <summary>
        /// Capacity in UTF-16 characters; each buffer holds twice this in bytes, and nMaxFile and
        /// nMaxFileTitle are given this character count.
        /// </summary>
        const int FILE_BUFFER_SIZE = 3072;

        /// <summary>
        /// Receives the selected names from the dialog, is also overwritten by the hook on each
        /// selection change, and is decoded by SelectedPaths.
        /// </summary>
        IntPtr _fileNameBuffer;
        IntPtr _fileTitleBuffer;

        string m_initialDirectory;
        bool m_openAsMerged;

        /// <summary>
        /// Kept as a field so the structure, including the filter index the dialog writes back, can
        /// still be read after Show returns.
        /// </summary>
        OpenFileName      _ofn;
        Control           _userControl;
        Button            m_homeButton;
        ToolTip           m_homeToolTip;
        /// <summary>
        /// Unmanaged block holding the dialog template, passed as hInstance because
        /// EnableTemplateHandle is set.
        /// </summary>
        IntPtr            _ipTemplate;

        public OpenFileDialog(
            string initialDirectory,
            string defaultExtension,
            string fileName,
            string filter,
            string homeLocation)
        {

            m_initialDirectory = initialDirectory;
            m_homeLocation = homeLocation;

            // Each buffer is 3072 characters, so 6144 bytes; the zero fill below makes both read
            // as empty strings until a name is written.
            _fileNameBuffer = Marshal.AllocCoTaskMem(FILE_BUFFER_SIZE * 2);
            _fileTitleBuffer = Marshal.AllocCoTaskMem(FILE_BUFFER_SIZE * 2);

            byte[] empty = new byte[(FILE_BUFFER_SIZE * 2) + 2];

            for (int i = 0; i < ((FILE_BUFFER_SIZE * 2) + 2); ++i)
            { empty[i] = 0; }

            Marshal.Copy(empty, 0, _fileNameBuffer, FILE_BUFFER_SIZE * 2);
            Marshal.Copy(empty, 0, _fileTitleBuffer, FILE_BUFFER_SIZE * 2);

            _ipTemplate = BuildDialogTemplate();

            // SIZE THE STRUCTURE
            _ofn.lStructSize = Marshal.SizeOf(_ofn);

            _ofn.lpstrFile = _fileNameBuffer;
            _ofn.nMaxFile = FILE_BUFFER_SIZE;

            _ofn.lpstrDefExt = Marshal.StringToCoTaskMemUni(defaultExtension);

            _ofn.lpstrFileTitle = _fileTitleBuffer;
            _ofn.nMaxFileTitle = FILE_BUFFER_SIZE;

            _ofn.lpstrFilter = Marshal.StringToCoTaskMemUni(filter);            

            // EnableHook and EnableTemplateHandle make the dialog use lpfnHook and the template at
            // hInstance, Explorer gives the style in which the hook's window is a child of the
            // visible dialog, AllowMultiSelect makes the result a directory followed by file
            // names, and NoChangeDir leaves the process's current directory unchanged.
            _ofn.Flags = OpenFileNameFlags.EnableHook | 
                         OpenFileNameFlags.EnableTemplateHandle | 
                         OpenFileNameFlags.NoChangeDir | 
                         OpenFileNameFlags.Explorer |
                         OpenFileNameFlags.EnableSizing |
                         OpenFileNameFlags.FileMustExist |
                         OpenFileNameFlags.PathMustExist |
                         OpenFileNameFlags.AllowMultiSelect;

            _ofn.hInstance = _ipTemplate;

            // MyHookProc becomes the callback for the child dialog built from the template.
            _ofn.lpfnHook = new OfnHookProc(MyHookProc);

            UnicodeEncoding encoding = new UnicodeEncoding();

            // write the default filename
            byte[] fileNameBytes = encoding.GetBytes(fileName);

            // fileName must not be null, since GetBytes throws on null; its bytes plus two zero
            // bytes form a terminated UTF-16 string, e.g. "a.log" gives 10 bytes followed by zeros
            // at offsets 10 and 11.
            Marshal.Copy(fileNameBytes, 0, _fileNameBuffer, fileNameBytes.Length);
            Marshal.WriteByte(_fileNameBuffer, fileNameBytes.Length, 0);
            Marshal.WriteByte(_fileNameBuffer, fileNameBytes.Length + 1, 0);

            if (m_initialDirectory != null)
            {
                // (Length + 1) * 2 bytes leaves room for the two-byte terminator written below;
                // e.g. "C:\logs" (7 characters) takes 16 bytes.
                m_initialDirectoryMarshalMem = Marshal.AllocHGlobal((m_initialDirectory.Length + 1) * 2);

                byte[] bytes = encoding.GetBytes(m_initialDirectory);

                Marshal.Copy(bytes, 0, m_initialDirectoryMarshalMem, bytes.Length);
                Marshal.WriteByte(m_initialDirectoryMarshalMem, bytes.Length, 0);
                Marshal.WriteByte(m_initialDirectoryMarshalMem, bytes.Length + 1, 0);

                _ofn.lpstrInitialDir = m_initialDirectoryMarshalMem;
            }

            // The panel is only created here; it gets its real parent in the hook's WM_INITDIALOG
            // case, where it is moved into the dialog window.
            _userControl = new Panel();
            ((Panel)_userControl).BorderStyle = System.Windows.Forms.BorderStyle.None;

            // The home icon is read from the main form's resource set under the name "home.Image".
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PELMEDEX.LogViewer.MDIMainForm));
            this.m_homeButton = new System.Windows.Forms.Button();
            this.m_homeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_homeButton.FlatAppearance.BorderSize = 0;
            this.m_homeButton.Image = ((System.Drawing.Image)(resources.GetObject("home.Image")));
            this.m_homeButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_homeButton.Name = "m_homeButton";
            this.m_homeButton.Size = new System.Drawing.Size(16, 16);
            this.m_homeButton.TabStop = false;
            this.m_homeButton.UseVisualStyleBackColor = true;
            this.m_homeButton.Click += new System.EventHandler(this.m_homeButton_Click);

            ((Panel)_userControl).Controls.Add(this.m_homeButton);

            this.m_homeToolTip = new System.Windows.Forms.ToolTip();
            this.m_homeToolTip.SetToolTip(this.m_homeButton, "Navigate to Today's Log Directory");
        }

        ~OpenFileDialog()
        {
            Dispose(false);
        }

        /// <summary>
        /// Blocks until the dialog closes and returns GetOpenFileName's result, true when a file
        /// was chosen; the owner's handle and rectangle are stored first because
        /// CenterDialogInParent needs them during WM_INITDIALOG.
        /// </summary>
        public bool Show(Control owner)
        {
            if (owner != null)
            {
                m_ownerWindow = owner.Handle;
                m_ownerWindowRect = new Rectangle(owner.Location, owner.Size);
                _ofn.hwndOwner = m_ownerWindow;
            }

            return NativeMethods.GetOpenFileName(ref _ofn);
        }

        public bool Show()
        {
            return Show(null);
        }

        /// <summary>
        /// Marshals a default DlgTemplate into a new CoTaskMem block that this object owns and
        /// Dispose frees.
        /// </summary>
        private IntPtr BuildDialogTemplate()
        {
            DlgTemplate dlgtemp = new DlgTemplate();
            IntPtr ip = Marshal.AllocCoTaskMem(Marshal.SizeOf(dlgtemp));
            Marshal.StructureToPtr(dlgtemp, ip, true);

            return ip;
        }

        /// <summary>
        /// Hook callback for the child dialog; every case ends by returning zero, which leaves the
        /// dialog's default handling in place.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]
        public IntPtr MyHookProc(IntPtr hWnd, UInt16 msg, Int32 wParam, Int32 lParam)
        {
            if (hWnd == IntPtr.Zero)
            { return IntPtr.Zero; }

            switch (msg)
            {
                case NativeMethods.WM_INITDIALOG:
                    // hWnd is the child dialog built from the template; its parent is the visible
                    // dialog, which holds the panel and the named controls.
                    IntPtr ip_parent = NativeMethods.GetParent(hWnd);
                    NativeMethods.SetParent(_userControl.Handle, ip_parent);
                    FindAndRenameTheOpenMergedCheckbox(ip_parent);
                    CenterDialogInParent(hWnd);
                    break;

                case WM_SIZE:
                    FindAndResizePanels(hWnd);
                    break;

                case NativeMethods.WM_NOTIFY:

                    // For WM_NOTIFY the lParam points to a structure read as OfNotify, whose
                    // header carries the notification code.
                    IntPtr ip = new IntPtr(lParam);
                    OfNotify ofNot = (OfNotify)Marshal.PtrToStructure(ip, typeof(OfNotify));

                    ushort uCode = ofNot.hdr.code;

                    switch (uCode)
                    {
                        case CDN_SELCHANGE:
                            // The panel is placed again on each selection change as well as on
                            // WM_SIZE.
                            FindAndResizePanels(hWnd);
                            IntPtr ip_parent_for_done = NativeMethods.GetParent(hWnd);
                            // CDM_GETFILEPATH fills the builder with the current selection's full
                            // path, up to FILE_BUFFER_SIZE characters.
                            StringBuilder selectedPathSb = new StringBuilder(FILE_BUFFER_SIZE);
                            NativeMethods.SendMessage(ip_parent_for_done, NativeMethods.CDM_GETFILEPATH, FILE_BUFFER_SIZE, selectedPathSb);

                            string selectedPath = selectedPathSb.ToString();
                            UnicodeEncoding encoding = new UnicodeEncoding();
                            byte[] fileNameBytes = encoding.GetBytes(selectedPath);

                            // Copies the path's UTF-16 bytes over the start of the file-name
                            // buffer that SelectedPaths decodes later.
                            Marshal.Copy(fileNameBytes, 0, _fileNameBuffer, fileNameBytes.Length);

                            if (SelectionChanged != null)
                            {
                                SelectionChanged(selectedPath);
                            }

                            break;
                    }
                    break;

                // read the "OpenAsMergedFile" checkbox as the dialog goes away, so the
                // OpenFileMode the user picked last is the one that counts
                case WM_DESTROY:
                    IntPtr ip_parent_cmd1 = NativeMethods.GetParent(hWnd);
                    IntPtr htsrc = NativeMethods.GetDlgItem(ip_parent_cmd1, _CONTENT_AS_READONLY);
                    // Only bit 1 of the BM_GETCHECK result, the checked state, is tested.
                    UInt32 checkState = NativeMethods.SendMessage(htsrc, NativeMethods.BM_GETCHECK, 0, 0);
                    m_openAsMerged = ((checkState & 1) != 0);
                    break;

                default: return IntPtr.Zero;
            }
            return IntPtr.Zero;
        }

        private void FindAndRenameTheOpenMergedCheckbox(IntPtr hWndParent)
        {
            // Reuses the dialog's read-only checkbox as the merge option by replacing its caption;
            // the '&' makes R its keyboard accelerator.
            NativeMethods.SetDlgItemText(hWndParent, _CONTENT_AS_READONLY, "Open multiple files in merging &reader");
        }

        void CenterDialogInParent(IntPtr hWnd)
        {
            // Without an owner there is no rectangle to center in, so the dialog keeps its default
            // position.
            if (m_ownerWindow == IntPtr.Zero)
                return;

            // The hWnd is not the top level window that we want to center, so walk it up to the top-most parent
            IntPtr hWndParent;
            // Walks up the parents until the owner or the top is reached, leaving hWnd at the
            // highest window below the owner.
            for (hWndParent = NativeMethods.GetParent(hWnd); hWndParent != IntPtr.Zero && hWndParent != m_ownerWindow; hWndParent = NativeMethods.GetParent(hWndParent))
            {
                hWnd = hWndParent;
            }

            RECT rect = new RECT();
            NativeMethods.GetWindowRect(hWnd, ref rect);

            // Centers by matching midpoints: an owner spanning x 100..900 and a 400-wide dialog
            // give left = 500 - 200 = 300; the dialog keeps its size.
            Rectangle r = new Rectangle(
                ((m_ownerWindowRect.Left + m_ownerWindowRect.Right) / 2) - ((rect.right - rect.left) / 2),
                ((m_ownerWindowRect.Top + m_ownerWindowRect.Bottom) / 2) - ((rect.bottom - rect.top) / 2),
                (rect.right - rect.left),
                (rect.bottom - rect.top));

            NativeMethods.MoveWindow(
                                hWnd,
                                r.Left,
                                r.Top,
                                r.Width,
                                r.Height,
                                true
                            );
        }

        private void FindAndResizePanels(IntPtr hWnd)
        {
            IntPtr hWndParent = NativeMethods.GetParent(hWnd);
            RECT rect = new RECT();
            NativeMethods.GetClientRect(hWndParent, ref rect);

            // Places the 22x22 panel 62 pixels left of the parent's client right edge and 6 below
            // its top; a client width of 600 gives x = 538.
            Rectangle r = new Rectangle(rect.right - 40 - 16 - 6, rect.top + 6, 22, 22);

            NativeMethods.MoveWindow(
                                _userControl.Handle,
                                r.X,
                                r.Y,
                                r.Width,
                                r.Height,
                                true
                            );
        }

        void m_homeButton_Click(object sender, EventArgs e)
        {
            // The button sits in the panel and the panel was reparented to the dialog, so two
            // GetParent steps reach the dialog window.
            IntPtr hWndParent = NativeMethods.GetParent(NativeMethods.GetParent(m_homeButton.Handle));

            // change the file name
            string directory = m_homeLocation;

            // With no home location set, the button does nothing.
            if (directory != null && directory != String.Empty)
            {
                NativeMethods.SetDlgItemText(hWndParent, _CONTENT_FILENAME_COMBO, m_homeLocation);
                // Puts the home location in the file-name box and sends WM_COMMAND with the OK
                // button's ID and handle, so the dialog acts on that text as if OK were pressed;
                // the box is then emptied and refocused.
                NativeMethods.SendMessage(hWndParent,
                                          NativeMethods.WM_COMMAND,
                                          (uint)1,
                                          (uint)(int)NativeMethods.GetDlgItem(hWndParent, _CONTENT_OK_BUTTON));
                NativeMethods.SetDlgItemText(hWndParent, _CONTENT_FILENAME_COMBO, "");
                NativeMethods.SetFocus(NativeMethods.GetDlgItem(hWndParent, _CONTENT_FILENAME_COMBO));
            }
        }

        public string[] SelectedPaths
        {
            get
            {
                // One chosen file comes back as a single full path; several come back as the
                // directory followed by bare names, e.g. "C:\logs", "a.log", "b.log" gives
                // C:\logs\a.log and C:\logs\b.log.
                List<string> res = SplitDoubleNullTerminatedMemToStringArray(_fileNameBuffer);

                // make sure we can at least split a directory apart from the list of files
                if (res.Count == 0)
                {
                    return new string[0];
                }

                if (res.Count == 1)
                {
                    return new string[] { res[0] };
                }

                string[] paths = new string[res.Count - 1];
                for (int i = 1; i < res.Count; i++)
                {
                    paths[i-1] = System.IO.Path.Combine(res[0], res[i]);
                }

                return paths;
            }
        }

        /// <summary>
        /// The index of the filter that actually got used to make this selection
        /// </summary>
        public int FilterIndex
        {
            get
            {
                return _ofn.nFilterIndex;
            }
        }

        /// <summary>
        /// Checkbox state captured at WM_DESTROY, so it only means something after Show has
        /// returned.
        /// </summary>
        public bool OpenMultipleFilesInMergeReader
        {
            get
            {
                return m_openAsMerged;
            }
        }


        /// <summary>
        /// Reads _fileNameBuffer two bytes at a time, cutting a string at each zero UTF-16 unit and
        /// stopping at the first empty string, which is the double terminator.
        /// </summary>
        private List<string> SplitDoubleNullTerminatedMemToStringArray(IntPtr doubleNullBuffer)
        {
            List<string> res = new List<string>();

            UnicodeEncoding encoding = new UnicodeEncoding();

            int offset = 0;
            while (true)
            {
                int charactersInString = 0;
                // A new array per string, sized for the whole buffer, so any single name fits.
                byte[] bytes = new byte[FILE_BUFFER_SIZE * 2];

                bytes[charactersInString] = Marshal.ReadByte(_fileNameBuffer, offset + charactersInString);
                bytes[charactersInString + 1] = Marshal.ReadByte(_fileNameBuffer, offset + charactersInString + 1);

                // scan forward until we find the end of the string
                while ((bytes[charactersInString] != 0) || (bytes[charactersInString + 1] != 0))
                {
                    charactersInString += 2;
                    bytes[charactersInString] = Marshal.ReadByte(_fileNameBuffer, offset + charactersInString);
                    bytes[charactersInString + 1] = Marshal.ReadByte(_fileNameBuffer, offset + charactersInString + 1);
                }

                // exit if we found nothing
                if (charactersInString == 0)
                {
                    break;
                }

                // get the string
                string path = encoding.GetString(bytes, 0, charactersInString);

                // After "ab" (4 bytes) the offset advances by 6, past the terminator to the start
                // of the next name.
                res.Add(path);

                // move ahead 2 bytes past the end of the null character of the just-produced
                // string, and then scan again
                offset += (charactersInString + 2);
            }
            return res;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Called with true from Dispose, which also stops the finalizer, and with false from the
        /// finalizer; both paths free the name, title and template blocks and the initial-directory
        /// copy.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                GC.SuppressFinalize(this);
            }

            Marshal.FreeCoTaskMem(_fileNameBuffer);
            Marshal.FreeCoTaskMem(_fileTitleBuffer);
            Marshal.FreeCoTaskMem(_ipTemplate);

            if (m_initialDirectoryMarshalMem != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(m_initialDirectoryMarshalMem);
                m_initialDirectoryMarshalMem = IntPtr.Zero;
            }
        }

        #endregion
    }
}
