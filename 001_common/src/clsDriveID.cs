using System;

namespace common
{
    /// <summary>
    /// ドライブレターとドライブIDの相互変換クラス
    /// ID 0～25 = A:\～Z:\, 26 = 予備 (27 slots), 0xFE = 全ドライブ, 0xFF = 無効
    /// The ID travels between TalsaRia and DorviRa in IPC requests.
    /// </summary>
    public static class clsDriveID
    {
        #region 定数定義
        /// <summary>無効なドライブID</summary>
        public const byte INVALID_DRIVE_ID = 0xFF;
        #endregion

        /// <summary>ドライブIDからドライブレター（"C:\"形式）を取得する。不明なIDは空文字</summary>
        public static string GetDriveLetter(int nDriveID)
        {
            if (nDriveID < 0 || nDriveID >= 26)
            {
                return "";
            }
            return ((char)('A' + nDriveID)).ToString() + ":\\";
        }

        /// <summary>パスのドライブのドライブIDを取得する。ドライブが無い場合は0xFF</summary>
        public static byte GetDriveID(string sDriveLetter)
        {
            if (string.IsNullOrEmpty(sDriveLetter) || sDriveLetter.Length < 2 || sDriveLetter[1] != ':')
            {
                return INVALID_DRIVE_ID;
            }
            char cDrive = char.ToUpperInvariant(sDriveLetter[0]);
            if (cDrive < 'A' || cDrive > 'Z')
            {
                return INVALID_DRIVE_ID;
            }
            return (byte)(cDrive - 'A');
        }
    }
}
