/*
 * Asks the shell for the icon of a file, folder or drive path and returns it as a managed Icon, or
 * null when no icon is available.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace common
{
    /// <summary>
    /// シェルの既定アイコン取得クラス
    /// </summary>
    public static class clsDefaultIcon
    {
        /// <summary>
        /// Follows the shell's SHFILEINFO layout with Unicode strings of 260 and 80 characters; its
        /// marshalled size is passed as cbFileInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        private const uint SHGFI_ICON = 0x000000100;
        /// <summary>
        /// This value is zero, so OR-ing it with SHGFI_ICON leaves only the icon request and
        /// selects the large size.
        /// </summary>
        private const uint SHGFI_LARGEICON = 0x000000000;

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>パス（ファイル・フォルダ・ドライブ）の大きいアイコンを取得する。取得できない場合はnull</summary>
        public static Icon GetExtraLargeIcon(string sPath)
        {
            try
            {
                SHFILEINFO shinfo = new SHFILEINFO();
                if (SHGetFileInfo(sPath, 0, ref shinfo, (uint)Marshal.SizeOf(shinfo), SHGFI_ICON | SHGFI_LARGEICON) == IntPtr.Zero || shinfo.hIcon == IntPtr.Zero)
                {
                    return null;
                }
                // Icon.FromHandle does not own the handle, so a clone is taken before DestroyIcon
                // frees the shell's handle.
                Icon icon = (Icon)Icon.FromHandle(shinfo.hIcon).Clone();
                DestroyIcon(shinfo.hIcon);
                return icon;
            }
            catch (Exception ex)
            {
                // Errors are logged with the message only and come back as null, the same as a
                // path that has no icon.
                clsLogger.WriteLog(LogLevel.WARNING, "アイコン取得エラー : " + sPath + " : " + ex.Message);
                return null;
            }
        }
    }
}
