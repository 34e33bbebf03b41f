using System;
using System.Text;
using System.Runtime.InteropServices;

namespace ExtensibleDialogs
{
    /// <summary>
    /// Hook procedure the common dialog calls for the child template (OFNHookProc).
    /// </summary>
    public delegate IntPtr OfnHookProc(IntPtr hWnd, UInt16 msg, Int32 wParam, Int32 lParam);

    /// <summary>
    /// OPENFILENAMEW, in the Windows 2000 layout (with the reserved fields and FlagsEx).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    struct OpenFileName
    {
        public int lStructSize;
        public IntPtr hwndOwner;
        public IntPtr hInstance;
        public IntPtr lpstrFilter;
        public IntPtr lpstrCustomFilter;
        public int nMaxCustFilter;
        public int nFilterIndex;
        public IntPtr lpstrFile;
        public int nMaxFile;
        public IntPtr lpstrFileTitle;
        public int nMaxFileTitle;
        public IntPtr lpstrInitialDir;
        public IntPtr lpstrTitle;
        public int Flags;
        public short nFileOffset;
        public short nFileExtension;
        public IntPtr lpstrDefExt;
        public IntPtr lCustData;
        public OfnHookProc lpfnHook;
        public IntPtr lpTemplateName;
        public IntPtr pvReserved;
        public int dwReserved;
        public int FlagsEx;
    }

    /// <summary>
    /// NMHDR; only the low word of the notification code is kept, which is all the hook compares.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct NMHDR
    {
        public IntPtr hwndFrom;
        public IntPtr idFrom;
        public ushort code;
    }

    /// <summary>
    /// OFNOTIFY, passed in lParam of WM_NOTIFY.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct OfNotify
    {
        public NMHDR hdr;
        public IntPtr ipOfn;
        public IntPtr ipFile;
    }

    /// <summary>
    /// An empty child dialog template (DLGTEMPLATE with no items, no menu, class or title), so the
    /// common dialog hosts a child window the managed panel is put into.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    class DlgTemplate
    {
        public int style = WS_CHILD | WS_CLIPSIBLINGS | WS_VISIBLE | DS_3DLOOK | DS_CONTROL;
        public int extendedStyle = 0;
        public short numItems = 0;
        public short x = 0;
        public short y = 0;
        public short cx = 0;
        public short cy = 0;
        public short reservedMenu = 0;
        public short reservedClass = 0;
        public short reservedTitle = 0;

        const int WS_CHILD = 0x40000000;
        const int WS_CLIPSIBLINGS = 0x04000000;
        const int WS_VISIBLE = 0x10000000;
        const int DS_3DLOOK = 0x0004;
        const int DS_CONTROL = 0x0400;
    }

    [StructLayout(LayoutKind.Sequential)]
    struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    /// <summary>
    /// The Win32 calls behind the hooked open-file dialog (reached only on Windows) and the
    /// message the time synchronisation sends to other viewers' main windows.
    /// </summary>
    static class NativeMethods
    {
        public const int WM_INITDIALOG = 0x0110;
        public const int WM_NOTIFY = 0x004E;
        public const int WM_COMMAND = 0x0111;
        public const int WM_USER = 0x0400;
        public const int CDM_GETFILEPATH = WM_USER + 101;
        public const int BM_GETCHECK = 0x00F0;

        [DllImport("comdlg32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool GetOpenFileName(ref OpenFileName ofn);

        [DllImport("user32.dll")]
        public static extern IntPtr GetParent(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll")]
        public static extern IntPtr GetDlgItem(IntPtr hDlg, int nIDDlgItem);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool SetDlgItemText(IntPtr hDlg, int nIDDlgItem, string lpString);

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, ref RECT rect);

        [DllImport("user32.dll")]
        public static extern bool GetClientRect(IntPtr hWnd, ref RECT rect);

        [DllImport("user32.dll")]
        public static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

        [DllImport("user32.dll")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern uint SendMessage(IntPtr hWnd, uint msg, uint wParam, uint lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern uint SendMessage(IntPtr hWnd, uint msg, int wParam, StringBuilder lParam);
    }
}
