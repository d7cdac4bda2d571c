/*
 * Reports a drive's file system and NTFS status through DriveInfo, and its volume serial number
 * through GetVolumeInformation. Both methods log their failures and return empty or false rather
 * than throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace common
{
    /// <summary>
    /// ドライブ状態取得クラス
    /// </summary>
    public static class clsDriveStatus
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetVolumeInformation(string lpRootPathName, StringBuilder lpVolumeNameBuffer, int nVolumeNameSize,
            out uint lpVolumeSerialNumber, out uint lpMaximumComponentLength, out uint lpFileSystemFlags, StringBuilder lpFileSystemNameBuffer, int nFileSystemNameSize);

        /// <summary>NTFSドライブか判定し、ファイルシステム名を返す</summary>
        public static bool IsNtfsDrive(DriveInfo drive, ref string sFileSystem)
        {
            try
            {
                // A null drive or one that is not ready returns false with an empty name, before
                // DriveFormat is read.
                if (drive == null || !drive.IsReady)
                {
                    sFileSystem = "";
                    return false;
                }
                sFileSystem = drive.DriveFormat;
                // The comparison ignores case, and sFileSystem is filled on both outcomes, so
                // callers can log the actual format.
                return string.Equals(sFileSystem, "NTFS", StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.WARNING, "ドライブ状態取得エラー : " + ex.Message);
                sFileSystem = "";
                return false;
            }
        }

        /// <summary>ボリュームシリアル番号（16進8桁）を取得する。取得できない場合は空文字</summary>
        public static string GetVolumeSerialNumber(string sDriveLetter)
        {
            try
            {
                uint nSerialNumber, nMaxLength, nFlags;
                // Each buffer holds 261 characters, and its Capacity is passed as the buffer size.
                StringBuilder sbVolumeName = new StringBuilder(261);
                StringBuilder sbFileSystem = new StringBuilder(261);
                // GetVolumeInformation expects a root path with a trailing backslash, such as C:\.
                if (!GetVolumeInformation(sDriveLetter, sbVolumeName, sbVolumeName.Capacity, out nSerialNumber, out nMaxLength, out nFlags, sbFileSystem, sbFileSystem.Capacity))
                {
                    clsLogger.WriteLog(LogLevel.WARNING, "ボリュームシリアル番号取得エラー : " + sDriveLetter + "  エラーコード=" + Marshal.GetLastWin32Error());
                    return "";
                }
                // Formatted as eight uppercase hex digits with leading zeros; for example,
                // 0x0A1B2C3D becomes 0A1B2C3D.
                return nSerialNumber.ToString("X8");
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.WARNING, "ボリュームシリアル番号取得エラー : " + sDriveLetter + " : " + ex.Message);
                return "";
            }
        }
    }
}
