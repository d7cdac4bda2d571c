/*
 * Declares Win32 imports from kernel32 and user32 for use elsewhere, plus the WM_CLOSE message
 * value.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace common
{
    /// <summary>
    /// Win32 API 呼び出しクラス
    /// </summary>
    public static class clsWinAPI
    {
        #region 定数定義
        /// <summary>ウィンドウを閉じるメッセージ</summary>
        public const int WM_CLOSE = 0x0010;
        #endregion

        #region kernel32
        [DllImport("kernel32.dll")]
        public static extern int GetLastError();

        /// <summary>
        /// With SetLastError = true, callers read the failure code through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GetLongPathName(string lpszShortPath, StringBuilder lpszLongPath, int cchBuffer);

        /// <summary>
        /// Exposes the RtlZeroMemory export under the name ZeroMemory; size is the number of bytes
        /// cleared at dest.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "RtlZeroMemory")]
        public static extern void ZeroMemory(IntPtr dest, int size);
        #endregion

        #region user32
        /// <summary>
        /// The same string registered in any process gives the same message number, so it can mark
        /// messages passed between processes.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint RegisterWindowMessage(string lpString);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool PostMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);
        #endregion
    }
}
