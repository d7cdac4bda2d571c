/*
 * Holds the changeable per-drive state as public fields: path, names, load and index progress
 * percentages, and MFT update-check counters. Defaults include a last-read date of
 * DateTime.MaxValue, a check interval of 1 and a last USN of -1.
 */
using System;

namespace TalsaRia
{
    //
    // ドライブステータス値クラス
    //
    public class clsDriveStatusValue
    {
        public DRIVE_STATUS driveStatus;    // ドライブステータス
        public string sDrivePath = "";      // ドライブパス
        public string sDisplayName = "";    // 表示名
        public string sVolumeLabel = "";    // 表示用後付ボリュームラベル
        public DateTime dtLastReadDate = DateTime.MaxValue;
        public int nDriveLoadProgress;      // ドライブ読込進捗 ％
        public int nCreateIndexProgress;    // インデックス作成進捗 ％
        public int nMftUpdateCheckInterval = 1;
        public int nCountMftUpdateCheck;
        public long nLastUsn = -1L;
        public ulong nUsnJournalID;
        public int nMftUpdateRetryCount;
        public bool bEnableDrive;
    }
}
