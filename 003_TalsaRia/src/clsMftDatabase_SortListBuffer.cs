/*
 * Keeps four sort-list byte buffers for the database: a path-ordered folder list, a path-ordered
 * file list, a folder-name list and a file-name list. The Regist methods copy buffers in, and the
 * Get methods copy them out or copy one record's entries out. UpdateSortFilePathMftRecordBuf and
 * UpdateSortFolderNameMftRecord rewrite one record, either in place or by appending a larger copy
 * to the end of the buffer. The path file list is linked to mftDataValue through each folder's
 * nSubSortPathFileListPos, and the folder-name list through a dictionary from head code to byte
 * offset. RegistSortPathFileList therefore has to run after the drives and folders are in
 * mftDataValue, and the get and update calls depend on the positions it sets. Each method catches
 * its own exceptions, logs them with a stack trace and returns a failure value.
 */
namespace TalsaRia
{
    using common;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    public partial class clsMftDatabase
    {
        /// <summary>
        /// Packs the leading bytes of the name into a little-endian ulong, taking them two at a
        /// time and at most eight. An odd count drops its last byte: 5 bytes gives only the first 4
        /// (byte 0 in bits 0-7 up to byte 3 in bits 24-31). Bytes past the eighth are ignored, and
        /// fewer than 2 bytes give 0.
        /// </summary>
        private ulong GetFuzzyHeadCode(byte[] byteFuzzyFileName, int nFuzzyFileNameOffset, int nFuzzyFileNameBytes)
        {
            try
            {
                ulong nFuzzyHeadCode = (ulong)0;                    // あいまい検索見出しコード
                // Each branch only adds bytes into bit ranges that are still zero, so += works
                // like a bitwise OR here.
                if (nFuzzyFileNameBytes >= 2)
                {
                    nFuzzyHeadCode += (ulong)byteFuzzyFileName[nFuzzyFileNameOffset + 0];
                    nFuzzyHeadCode += (ulong)byteFuzzyFileName[nFuzzyFileNameOffset + 1] << 8;
                }
                if (nFuzzyFileNameBytes >= 4)
                {
                    nFuzzyHeadCode += (ulong)byteFuzzyFileName[nFuzzyFileNameOffset + 2] << 16;
                    nFuzzyHeadCode += (ulong)byteFuzzyFileName[nFuzzyFileNameOffset + 3] << 24;
                }
                if (nFuzzyFileNameBytes >= 6)
                {
                    nFuzzyHeadCode += (ulong)byteFuzzyFileName[nFuzzyFileNameOffset + 4] << 32;
                    nFuzzyHeadCode += (ulong)byteFuzzyFileName[nFuzzyFileNameOffset + 5] << 40;
                }
                if (nFuzzyFileNameBytes >= 8)
                {
                    nFuzzyHeadCode += (ulong)byteFuzzyFileName[nFuzzyFileNameOffset + 6] << 48;
                    nFuzzyHeadCode += (ulong)byteFuzzyFileName[nFuzzyFileNameOffset + 7] << 56;
                }

                return nFuzzyHeadCode;
            }
            catch (Exception e)
            {
                // Every method in this class part handles failures the same way: it logs the
                // exception together with the current call stack and returns its failure value
                // instead of rethrowing. Callers must check the return value.
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return 0;
            }
        }

        /// <summary>
        /// キーの比較関数
        /// </summary>
        /// <param name="nKeyBytes">比較バイト数</param>
        /// <param name="byteSrcKey">比較元キーバッファ</param>
        /// <param name="nSrcKeyOffset">比較元バッファ格納位置</param>
        /// <param name="byteDestKey">比較先キーバッファ</param>
        /// <param name="nDestKeyOffset">比較先バッファ格納位置</param>
        private int CompareSortListKey(int nKeyBytes, byte[] byteSrcKey, int nSrcKeyOffset, byte[] byteDestKey, int nDestKeyOffset)
        {
            try
            {
                // Only tells equal from unequal: any differing byte returns -1, whichever side is
                // larger, and a key length of zero or less returns 0.
                for (int n = 0; n < nKeyBytes; n++)
                {
                    if (byteSrcKey[nSrcKeyOffset + n] != byteDestKey[nDestKeyOffset + n])
                    {
                        return -1;
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Returns true only when the per-drive table exists and already holds an entry for this
        /// drive ID.
        /// </summary>
        private bool IsRegistDriveIDFunction(byte byteDriveID)
        {
            try
            {
                if (this.mftDataValue == null)
                {
                    // ドライブ情報が全く登録されていない
                    return false;
                }
                if (this.mftDataValue.ContainsKey(byteDriveID))
                {
                    // ドライブ情報登録済み
                    return true;
                }
                // 本ドライブは初回登録(2019.5.15 build_20)
                return false;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// Empties each drive's collections but keeps the drive entries themselves in mftDataValue,
        /// so IsRegistDriveIDFunction still returns true for them afterwards. The name-ordered
        /// lists and their head-code tables are not touched here.
        /// </summary>
        private bool AllClearDatabaseFunction()
        {
            try
            {
                if (this.mftDataValue != null)
                {
                    // The loop only changes the contents of each value and never adds or removes
                    // keys, so enumerating Keys while indexing the dictionary stays valid.
                    foreach (byte byteDriveID in this.mftDataValue.Keys)
                    {
                        // 各管理情報をクリア
                        if (this.mftDataValue[byteDriveID] != null)
                        {
                            if (this.mftDataValue[byteDriveID].dicFolderInfo != null) this.mftDataValue[byteDriveID].dicFolderInfo.Clear();
                            if (this.mftDataValue[byteDriveID].dicFolderNameNgramIndex != null) this.mftDataValue[byteDriveID].dicFolderNameNgramIndex.Clear();
                            if (this.mftDataValue[byteDriveID].dicFileNameNgramFilePosList != null) this.mftDataValue[byteDriveID].dicFileNameNgramFilePosList.Clear();
                            if (this.mftDataValue[byteDriveID].dicExtensionFilePosList != null) this.mftDataValue[byteDriveID].dicExtensionFilePosList.Clear();
                            // The fuzzy-name buffers are dropped rather than cleared, so later
                            // code has to allocate them again.
                            this.mftDataValue[byteDriveID].byteFuzzyFileNameHeadBuf = null;
                            this.mftDataValue[byteDriveID].byteFuzzyFileNameLengthBuf = null;

                            // 複数MFT/USN情報に関する管理情報
                            if (this.mftDataValue[byteDriveID].dicMultiFileInfoList != null) this.mftDataValue[byteDriveID].dicMultiFileInfoList.Clear();

                            // 文字インデックス管理情報(2019.10.3 build_34)
                            if (this.mftDataValue[byteDriveID].dicFolderCharIndexList != null) this.mftDataValue[byteDriveID].dicFolderCharIndexList.Clear();
                            if (this.mftDataValue[byteDriveID].dicFileCharIndexList != null) this.mftDataValue[byteDriveID].dicFileCharIndexList.Clear();
                        }
                    }
                }
                // Both path-ordered buffers are released together with their logical lengths,
                // which keeps the length-zero, buffer-null pairing that the Regist methods also
                // use.
                this.byteSortPathFolderList = null;
                this.nSortPathFolderListBytes = 0;
                this.byteSortPathFileList = null;
                this.nSortPathFileListBytes = 0;

                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// Stores a private copy of the first nRegistSortPathFolderListBytes bytes. The caller's
        /// array is only read, even though it is passed by ref.
        /// </summary>
        private bool RegistSortPathFolderList(ref byte[] byteRegistSortPathFolderList, int nRegistSortPathFolderListBytes)
        {
            try
            {
                // A length of zero or less means an empty list, stored as a null buffer with
                // length 0.
                if (nRegistSortPathFolderListBytes <= 0)
                {
                    this.nSortPathFolderListBytes = 0;
                    this.byteSortPathFolderList = null;
                    return true;
                }
                
                this.nSortPathFolderListBytes = nRegistSortPathFolderListBytes;
                this.byteSortPathFolderList = new byte[nRegistSortPathFolderListBytes];
                Array.Copy(byteRegistSortPathFolderList, 0, this.byteSortPathFolderList, 0, nRegistSortPathFolderListBytes);

                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// Hands out a fresh copy of the logical part of the folder list and returns its length: an
        /// empty array and 0 when nothing is stored, or -1 after an exception.
        /// </summary>
        private int GetSortPathFolderListBuffer(ref byte[] byteSortPathFolderListBuf)
        {
            try
            {
                if (this.nSortPathFolderListBytes <= 0)
                {
                    byteSortPathFolderListBuf = new byte[0];
                    return 0;
                }

                byteSortPathFolderListBuf = new byte[this.nSortPathFolderListBytes];
                Array.Copy(this.byteSortPathFolderList, 0, byteSortPathFolderListBuf, 0, this.nSortPathFolderListBytes);

                return this.nSortPathFolderListBytes;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Copies the path-ordered file list in, then walks its records to store each record's
        /// start offset on its parent folder's info. GetSortFilePathMftRecordBuf and
        /// UpdateSortFilePathMftRecordBuf find records only through those offsets.
        /// </summary>
        private bool RegistSortPathFileList(ref byte[] byteRegistSortPathFileList, int nRegistSortPathFileListBytes)
        {
            try
            {
                if (nRegistSortPathFileListBytes <= 0)
                {
                    this.nSortPathFileListBytes = 0;
                    this.byteSortPathFileList = null;
                    return true;
                }
                
                this.nSortPathFileListBytes = nRegistSortPathFileListBytes;
                this.byteSortPathFileList = new byte[nRegistSortPathFileListBytes];
                Array.Copy(byteRegistSortPathFileList, 0, this.byteSortPathFileList, 0, nRegistSortPathFileListBytes);

                // 登録MFTレコード番号の位置情報変更（フォルダ登録のMFTレコード解析バッファのパス順ソートリストバッファへの格納位置と合わせ取る）
                {
                    int nErrorCount = 0;                                                    // 登録フォルダ検索エラー回数

                    // Record layout: byte 0 drive ID, bytes 1-4 parent folder record number, bytes
                    // 5-8 slot capacity, bytes 9-12 used count, then 5 bytes per slot. Records
                    // follow each other with no gap.
                    for (int nFileInfoPos = 0; nFileInfoPos < this.nSortPathFileListBytes;)
                    {
                        // ドライブID取得
                        byte byteDriveID = this.byteSortPathFileList[nFileInfoPos + 0];

                        // ドライブID判定
                        if (!this.mftDataValue.ContainsKey(byteDriveID))
                        {
                            clsLogger.WriteLog(LogLevel.ERROR, "パス順ソートファイルリスト登録 フォルダドライブID不正 : " + (byteDriveID).ToString());
                            return false;
                        }

                        // 親フォルダMFTレコード番号取得
                        int nParentMftRecordNo = (int)this.byteSortPathFileList[nFileInfoPos + 1 + 0];
                        nParentMftRecordNo += (int)this.byteSortPathFileList[nFileInfoPos + 1 + 1] << 8;
                        nParentMftRecordNo += (int)this.byteSortPathFileList[nFileInfoPos + 1 + 2] << 16;
                        nParentMftRecordNo += (int)this.byteSortPathFileList[nFileInfoPos + 1 + 3] << 24;

                        // A record whose parent folder is unknown is skipped, but the walk still
                        // uses its capacity to reach the next record.
                        if (!(this.mftDataValue[byteDriveID].dicFolderInfo.ContainsKey(nParentMftRecordNo)))
                        {
                            // 参照中のドライブ + 親フォルダ情報が登録されていない

                            clsLogger.WriteLog(LogLevel.WARNING, "パス順ソートファイルリスト登録 未登録フォルダ : " + clsDriveID.GetDriveLetter(byteDriveID) + "  レコード番号=" + nParentMftRecordNo.ToString());

                            ++nErrorCount;
                            // The counter resets after each matched record, so only a run of six
                            // unknown parents in a row aborts; isolated misses are only logged.
                            if (nErrorCount > 5)
                            {
                                clsLogger.WriteLog(LogLevel.ERROR, "エラー回数上限オーバーのため、異常終了");
                                return false;
                            }
                        }
                        else
                        {
                            // パス順ソートファイルリスト格納位置情報設定
                            this.mftDataValue[byteDriveID].dicFolderInfo[nParentMftRecordNo].nSubSortPathFileListPos = nFileInfoPos;

                            // エラー回数カウンタクリア
                            nErrorCount = 0;
                        }

                        // 格納件数取得
                        int nMftRecordBufBytes = (int)this.byteSortPathFileList[nFileInfoPos + 1 + 4];
                        nMftRecordBufBytes += (int)this.byteSortPathFileList[nFileInfoPos + 1 + 4 + 1] << 8;
                        nMftRecordBufBytes += (int)this.byteSortPathFileList[nFileInfoPos + 1 + 4 + 2] << 16;
                        nMftRecordBufBytes += (int)this.byteSortPathFileList[nFileInfoPos + 1 + 4 + 3] << 24;
                        // The stride is taken from the capacity field, not the used count, because
                        // moved records leave their full slot area in place.
                        if (nMftRecordBufBytes < 0)
                        {
                            clsLogger.WriteLog(LogLevel.ERROR, "格納件数エラー : " + nMftRecordBufBytes.ToString() + "  読み込み位置=" + nFileInfoPos.ToString());
                            return false;
                        }

                        // Example: a capacity of 4 moves the position by 13 + 5 * 4 = 33 bytes. A
                        // capacity of 0 still moves it past the 13-byte header.
                        nFileInfoPos += (13 + 5 * nMftRecordBufBytes);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// Copies the 5-byte entries stored under one parent folder into byteMftRecordBuf and
        /// reports how many there are in nCount. A folder with no record gives true with nCount 0.
        /// </summary>
        private bool GetSortFilePathMftRecordBuf(byte byteParentDriveID, int nParentMftRecordNo, ref byte[] byteMftRecordBuf, ref int nCount)
        {
            try
            {
                // 出力パラメータ
                nCount = 0;

                // パス順ソートファイルリストバッファから指定ディレクトリ配下ファイルのMFTレコード取得
                int nFileInfoPos = -1;
                // A negative stored position is treated the same as an unknown folder.
                if (this.mftDataValue.ContainsKey(byteParentDriveID) && this.mftDataValue[byteParentDriveID].dicFolderInfo.ContainsKey(nParentMftRecordNo))
                {
                    nFileInfoPos = this.mftDataValue[byteParentDriveID].dicFolderInfo[nParentMftRecordNo].nSubSortPathFileListPos;
                }

                if (nFileInfoPos < 0)
                {
                    // 親フォルダ情報未登録
                    clsLogger.WriteLog(LogLevel.WARNING, "パス順ソートファイルリスト 親フォルダ情報未登録 : " + clsDriveID.GetDriveLetter(byteParentDriveID) + " 親レコード番号=" + nParentMftRecordNo.ToString());
                    nCount = 0;
                    return true;
                }

                // 親MFTレコード番号比較
                if (byteParentDriveID != this.byteSortPathFileList[nFileInfoPos + 0] || nParentMftRecordNo != clsByteControl.ByteToInt(this.byteSortPathFileList, nFileInfoPos + 1))
                {
                    // The header check catches a stale position that now points at another
                    // folder's record, and fails instead of returning that folder's entries.
                    clsLogger.WriteLog(LogLevel.ERROR, "パス順ソートファイルリスト 親フォルダレコード番号不一致エラー : " + clsDriveID.GetDriveLetter(byteParentDriveID) + " 親レコード番号=" + nParentMftRecordNo.ToString());
                    return false;
                }

                // 格納件数取得
                nCount = clsByteControl.ByteToInt(this.byteSortPathFileList, nFileInfoPos + 9);
                // The used count at offset 9 is what gets returned, not the capacity at offset 5.
                // A negative value is only logged, and the method returns true with nCount still
                // holding it.
                if (nCount < 0)
                {
                    // ファイル格納なしエラー
                    clsLogger.WriteLog(LogLevel.WARNING, "パス順ソートファイルリスト ファイル未登録 : " + clsDriveID.GetDriveLetter(byteParentDriveID) + " 親レコード番号=" + nParentMftRecordNo.ToString() + " 登録件数=" + nCount.ToString() + "件");
                    return true;
                }

                // 入力MFTレコード格納バッファ領域確認
                if (byteMftRecordBuf == null || byteMftRecordBuf.Length < 5 * nCount)
                {
                    // The caller's buffer is reused when it is large enough, so it can be longer
                    // than 5 * nCount bytes. Callers must go by nCount, not by the array length.
                    byteMftRecordBuf = new byte[5 * nCount];
                }

                // 引数で与えられた格納領域へコピー
                if (nCount > 0)
                {
                    // Entries start right after the 13-byte header.
                    Array.Copy(this.byteSortPathFileList, nFileInfoPos + 13, byteMftRecordBuf, 0, 5 * nCount);
                }

                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// Replaces the entries of one parent folder's record. It writes in place when the existing
        /// capacity at offset 5 can hold nMftRecordCount entries. Otherwise it appends a new record
        /// with twice that capacity at the logical end and repoints the folder to it.
        /// </summary>
        private bool UpdateSortFilePathMftRecordBuf(byte byteParentDriveID, int nParentMftRecordNo, byte[] byteMftRecordBuf, int nMftRecordCount)
        {
            try
            {
                // Unlike the getter, an unknown drive or folder is an error here, because the new
                // position has to be stored on the folder info.
                if (!this.mftDataValue.ContainsKey(byteParentDriveID) || !this.mftDataValue[byteParentDriveID].dicFolderInfo.ContainsKey(nParentMftRecordNo))
                {
                    // 親フォルダ情報未登録
                    clsLogger.WriteLog(LogLevel.ERROR, "親フォルダ情報未登録エラー : " + byteParentDriveID.ToString() + "  " + nParentMftRecordNo.ToString());
                    return false;
                }

                // nMoveBefPos keeps the old position so that the old record's used count can be
                // zeroed after a move.
                int nFileInfoPos = this.mftDataValue[byteParentDriveID].dicFolderInfo[nParentMftRecordNo].nSubSortPathFileListPos;    // 前回登録位置情報
                int nMoveBefPos = nFileInfoPos;                                                                 // 移動前の格納位置格納バッファ（事前に親のMFTレコード番号未登録チェック済みのため0ではないはずだが一応判定を入れておく）
                // A negative position means no record yet, and control falls through to the append
                // branch below.
                if (nFileInfoPos < 0)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートファイルリスト MFTレコードバッファ更新 : 格納位置=" + nFileInfoPos.ToString() + "(未登録)");
                }
                else
                {
                    // 前回格納領域あり

                    // 親MFTレコード番号比較
                    if (byteParentDriveID != this.byteSortPathFileList[nFileInfoPos + 0] || nParentMftRecordNo != clsByteControl.ByteToInt(this.byteSortPathFileList, nFileInfoPos + 1))
                    {
                        // The position points at another folder's record, so a new record is
                        // appended and the other record is left untouched.
                        clsLogger.WriteLog(LogLevel.WARNING, "親フォルダレコード番号不一致エラー : " + clsDriveID.GetDriveLetter(byteParentDriveID) + "  親レコード番号=" + nParentMftRecordNo.ToString());
                        nFileInfoPos = -1;
                        nMoveBefPos = -1;   // 他フォルダの格納領域なので件数クリアしない
                    }
                    else
                    {
                        // Offset 5 is the slot capacity written when the record was created. Only
                        // when it is too small is the record moved.
                        int nTempRecCount = clsByteControl.ByteToInt(this.byteSortPathFileList, nFileInfoPos + 5);
                        if (nTempRecCount < nMftRecordCount)
                        {
                            // 前回格納位置のファイル格納件数（確保ずみ領域）より、今回格納すべきファイル件数（必要件数）が大きいので、末尾へ移動して格納する
                            clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートファイルリストバッファ 末尾移動 : 格納領域件数=" + nTempRecCount.ToString() + "件  登録件数=" + nMftRecordCount.ToString() + "件");
                            nFileInfoPos = -1;
                        }
                        else
                        {
                            // 前回格納位置から格納
                        }
                    }
                }
                
                // Append path: the new record goes at the logical end nSortPathFileListBytes,
                // which can be shorter than the array.
                if (nFileInfoPos == -1)
                {
                    // 新規格納位置は現在位置の末尾へ
                    nFileInfoPos = this.nSortPathFileListBytes;
                    clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートファイルリスト 新規格納位置=" + nFileInfoPos.ToString());

                    // 必要件数→格納件数（2倍の領域を確保する：次回フォルダ配下ファイルがフォルダ登録時の２倍を超えたら上記条件で再度末尾へ移動する）
                    int nDecCount = nMftRecordCount * 2;

                    // 確保件数×データサイズ確保確認
                    int nTempBufferSize = 13 + 5 * nDecCount;
                    // Example: 3 entries give a capacity of 6 and a size of 13 + 30 = 43 bytes. At
                    // a logical end of 1000 with a shorter array, the array grows to 1000 + 86 =
                    // 1086, leaving space for later appends.
                    if (this.byteSortPathFileList == null || this.byteSortPathFileList.Length < nFileInfoPos + nTempBufferSize)
                    {
                        int nSizeUp = nFileInfoPos + nTempBufferSize * 2; // 上記必要サイズを満たすので、今後多数追記する分を見込み、さらにその２倍を確保したらコピーが少なくなるのではないか

                        clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートファイルリストバッファ領域サイズ拡張 : " + this.byteSortPathFileList?.Length.ToString() + "バイト→" + nSizeUp.ToString() + "バイト");

                        // Array.Resize keeps the existing bytes and also creates the array when
                        // the field is still null.
                        Array.Resize(ref this.byteSortPathFileList, nSizeUp);
                    }

                    this.byteSortPathFileList[nFileInfoPos + 0] = byteParentDriveID;                                        // ドライブID
                    clsByteControl.IntToByte(ref this.byteSortPathFileList, nFileInfoPos + 1, nParentMftRecordNo);          // 親フォルダMFTレコード番号
                    clsByteControl.IntToByte(ref this.byteSortPathFileList, nFileInfoPos + 5, nDecCount);                   // 格納件数

                    // The folder is repointed before any data is written, so every later lookup
                    // goes to the new record.
                    this.mftDataValue[byteParentDriveID].dicFolderInfo[nParentMftRecordNo].nSubSortPathFileListPos = nFileInfoPos;  // 格納位置
                    clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートファイルリスト移動 : " + byteParentDriveID.ToString() + "  " + nParentMftRecordNo.ToString() + "  新規位置=" + nFileInfoPos.ToString());

                    // The logical end moves past the whole new slot area, not just past the used
                    // entries.
                    this.nSortPathFileListBytes = nFileInfoPos + nTempBufferSize;
                    clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートファイルリストバッファバイト数 更新 : " + this.nSortPathFileListBytes.ToString() + "バイト");

                    // The old record keeps its header and capacity, so the stride walk in
                    // RegistSortPathFileList can still skip it. Zeroing its used count marks its
                    // slots as unused. An old position of 0 is not cleared by this check.
                    if (nMoveBefPos > 0)
                    {
                        // 移動前のMFTレコード件数をクリア
                        clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートファイルリスト更新 移動前MFTレコード件数初期化 : 位置=" + nMoveBefPos.ToString());
                        clsByteControl.IntToByte(ref this.byteSortPathFileList, nMoveBefPos + 9, 0);
                    }
                }

                // 件数更新
                clsByteControl.IntToByte(ref this.byteSortPathFileList, nFileInfoPos + 9, nMftRecordCount);

                // 引数で与えられたデータを更新後のバッファへコピー
                if (nMftRecordCount > 0)
                {
                    // With zero entries only the count is written, and any old entries stay behind
                    // as unused bytes.
                    Array.Copy(byteMftRecordBuf, 0, this.byteSortPathFileList, nFileInfoPos + 13, 5 * nMftRecordCount);
                }
                
                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// Takes copies of the folder-name buffer and of the head-code-to-offset dictionary. The
        /// head-code array is stored as the same reference the caller passed, not as a copy.
        /// </summary>
        private bool RegistSortFolderNameList(ref byte[] byteSortFolderNameList, int nSortFolderNameListBytes, Dictionary<ulong, int> dicFuzzyFolderNameHeadCodePosList, ulong[] nRegistFuzzyFolderNameHeadCodeList)
        {
            try
            {
                clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名順ソートフォルダリストバッファ登録 : " + nSortFolderNameListBytes.ToString() + "バイト");

                // On an empty buffer only the buffer and its length are reset; the dictionary and
                // head-code array keep their previous contents.
                if (nSortFolderNameListBytes <= 0)
                {
                    this.nSortFolderNameListBytes = 0;
                    this.byteSortFolderNameList = null;
                    return true;
                }

                this.nSortFolderNameListBytes = nSortFolderNameListBytes;
                this.byteSortFolderNameList = new byte[nSortFolderNameListBytes];
                Array.Copy(byteSortFolderNameList, 0, this.byteSortFolderNameList, 0, nSortFolderNameListBytes);

                if (this.dicFuzzyFolderNameHeadCodePosList != null) this.dicFuzzyFolderNameHeadCodePosList.Clear();
                // A new dictionary is built from the caller's entries, so later Add or update
                // calls here do not change the caller's dictionary.
                this.dicFuzzyFolderNameHeadCodePosList = new Dictionary<ulong, int>(dicFuzzyFolderNameHeadCodePosList);
                
                this.nFuzzyFolderNameHeadCodeList = nRegistFuzzyFolderNameHeadCodeList;

                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// Looks up one head code in the folder-name list and copies its 10-byte entries out,
        /// reporting their total size in nMftRecordBufBytes. An unknown head code gives true with 0
        /// bytes.
        /// </summary>
        private bool GetSortFolderNameListMftRecordBuf(ulong nFuzzyFileNameHeadCode, ref byte[] byteMftRecordBuf, ref int nMftRecordBufBytes)
        {
            try
            {
                nMftRecordBufBytes = 0;

                // Folder-name record layout: bytes 0-7 head code, bytes 8-11 slot capacity, bytes
                // 12-15 used count, then 10 bytes per entry.
                if (!(this.dicFuzzyFolderNameHeadCodePosList.ContainsKey(nFuzzyFileNameHeadCode)))
                {
                    // 該当フォルダなし
                    nMftRecordBufBytes = 0;
                    return true;
                }

                int nFileNameInfoPos = this.dicFuzzyFolderNameHeadCodePosList[nFuzzyFileNameHeadCode];
                // The head code stored at the offset must match the one requested, so a wrong
                // dictionary entry fails instead of returning another name's entries.
                if (nFuzzyFileNameHeadCode != clsByteControl.ByteToULong(this.byteSortFolderNameList, (long)nFileNameInfoPos))
                {
                    // 見出しコード格納位置不正
                    clsLogger.WriteLog(LogLevel.ERROR, "あいまい検索ファイル名見出しコード不正エラー : 0x" + nFuzzyFileNameHeadCode.ToString("X") + "  格納位置=" + nFileNameInfoPos.ToString() + "  格納値=0x" + clsByteControl.ByteToULong(this.byteSortFolderNameList, nFileNameInfoPos).ToString("X"));
                    return false;
                }

                // The used count at offset 12 is read, not the capacity, so unused slots from a
                // doubled allocation are not copied.
                int nMftRecordBufCount = clsByteControl.ByteToInt(this.byteSortFolderNameList, nFileNameInfoPos + 12);
                nMftRecordBufBytes = 10 * nMftRecordBufCount;

                // As with the path list, a large enough caller buffer is reused, and callers must
                // go by the returned byte count.
                if (byteMftRecordBuf == null || byteMftRecordBuf.Length < nMftRecordBufBytes)
                {
                    byteMftRecordBuf = new byte[nMftRecordBufBytes];
                }

                if (nMftRecordBufBytes > 0)
                {
                    Array.Copy(this.byteSortFolderNameList, nFileNameInfoPos + 16, byteMftRecordBuf, 0, nMftRecordBufBytes);
                }

                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// Replaces the 10-byte entry list stored under one head code. It writes in place when the
        /// capacity at offset 8 is large enough, and otherwise appends a new record with doubled
        /// capacity and moves the dictionary entry to it.
        /// </summary>
        private bool UpdateSortFolderNameMftRecord(ulong nFuzzyHeadCode, byte[] byteMftRecordNoList, int nMftRecordNoListBytes)
        {
            try
            {
                // An empty list is rejected, so a head code can never end up with a new
                // zero-length record here.
                if (nMftRecordNoListBytes <= 0)
                {
                    clsLogger.WriteLog(LogLevel.WARNING, "ファイル名順ソートフォルダリスト MFTレコード番号リスト更新 : MFTレコード番号リスト0バイトエラー");
                    return false;
                }
                int nMftRecordNoListCount = 0;
                if (nMftRecordNoListBytes > 0)
                {
                    // The entry count is the byte count divided by 10, rounded down, so callers
                    // are expected to pass whole 10-byte entries.
                    nMftRecordNoListCount = nMftRecordNoListBytes / 10;
                }

                clsLogger.WriteLog(LogLevel.INFORMATION, "ファイル名順ソートフォルダリスト MFTレコード番号リスト更新 : 見出し=0x" + nFuzzyHeadCode.ToString("X") + "  バイト数=" + nMftRecordNoListBytes.ToString() + "バイト  MFTレコード番号リスト件数=" + nMftRecordNoListCount.ToString());

                int nFolderNameDecBytes = -1;
                int nOldMftRecordBuf = -1;      // 移動後の格納先に移動前の位置を書き込んで、さらに再度新規格納位置に移動することがあるので、元の格納位置を保持しておく(2020.3.6 build_37)

                // nOldMftRecordBuf keeps the first position found so that its used count can still
                // be zeroed after nFolderNameDecBytes has been set to the new offset.
                if (this.dicFuzzyFolderNameHeadCodePosList.ContainsKey(nFuzzyHeadCode))
                {
                    // 既に登録がある
                    nFolderNameDecBytes = this.dicFuzzyFolderNameHeadCodePosList[nFuzzyHeadCode];
                    clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名順ソートフォルダリスト あいまい検索ファイル名見出し登録済 : " + nFolderNameDecBytes.ToString());

                    nOldMftRecordBuf = nFolderNameDecBytes;

                    // A mismatch means the dictionary offset points at another head code's record.
                    // That record must not be cleared, so the old position is forgotten as well.
                    if (nFuzzyHeadCode != clsByteControl.ByteToULong(this.byteSortFolderNameList, nFolderNameDecBytes))
                    {
                        clsLogger.WriteLog(LogLevel.WARNING, "あいまい検索見出しコードチェックエラー : 0x" + nFuzzyHeadCode.ToString("X") + "  格納値=0x" + clsByteControl.ByteToULong(this.byteSortFolderNameList, nFolderNameDecBytes).ToString("X"));
                        nFolderNameDecBytes = -1;
                        nOldMftRecordBuf = -1;  // 他の見出しの格納領域なので件数クリアしない
                    }
                    // 登録済みバッファ＋格納サイズ
                    else if (clsByteControl.ByteToInt(this.byteSortFolderNameList, nFolderNameDecBytes + 8) < nMftRecordNoListCount)
                    {
                        // (2017.11.21)新規格納物件数が、既存のバッファ格納件数（＝格納容量数）をオーバーする時は、末尾へ新規登録する
                        clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名順ソートフォルダリスト 別領域移動（追加格納件数が既存の格納件数をオーバーする場合） : 移動前=" + nFolderNameDecBytes.ToString());
                        nFolderNameDecBytes = -1;
                    }
                }

                // Append path; this covers an unknown head code, a mismatched record and a record
                // with too little capacity.
                if (nFolderNameDecBytes <= -1)
                {
                    // 新規登録
                    clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名順ソートフォルダリスト あいまい検索ファイル名見出し 新規登録 : 見出し=0x" + nFuzzyHeadCode.ToString("X"));

                    int nStoreMftRecordCount = nMftRecordNoListCount * 2;
                    // Example: 3 entries give a capacity of 6 and 16 + 60 = 76 bytes. If the array
                    // is too short, it grows to the logical end plus 152.
                    int nTempBufferSize = 16 + (nStoreMftRecordCount * 10);     // 16バイト + (バッファ格納件数 * 10バイト)
                    nFolderNameDecBytes = this.nSortFolderNameListBytes;
                    if (this.byteSortFolderNameList == null || this.byteSortFolderNameList.Length < nFolderNameDecBytes + nTempBufferSize)
                    {
                        int nSizeUp = nFolderNameDecBytes + nTempBufferSize * 2;

                        clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名順ソートフォルダリストバッファ領域サイズ拡張 : " + this.byteSortFolderNameList?.Length.ToString() + "バイト→" + nSizeUp.ToString() + "バイト");

                        Array.Resize(ref this.byteSortFolderNameList, nSizeUp);
                    }

                    // ファイル名見出しコード
                    clsLogger.WriteLog(LogLevel.INFORMATION, "ファイル名順ソートフォルダリスト 新規登録 : あいまい検索ファイル名見出し=0x" + nFuzzyHeadCode.ToString("X") + "  格納領域件数=" + nStoreMftRecordCount + "件  格納件数=" + nMftRecordNoListCount + "件");
                    // The header is written before the dictionary is updated, so the stored head
                    // code matches as soon as the new offset is published.
                    clsByteControl.ULongToByte(ref this.byteSortFolderNameList, nFolderNameDecBytes, (ulong)nFuzzyHeadCode);

                    // 格納領域件数
                    clsByteControl.IntToByte(ref this.byteSortFolderNameList, nFolderNameDecBytes + 8, nStoreMftRecordCount);

                    // A head code already in the dictionary has moved, so only its offset changes.
                    // A new head code also has to be added to the head-code list.
                    if (this.dicFuzzyFolderNameHeadCodePosList.ContainsKey(nFuzzyHeadCode))
                    {
                        clsLogger.WriteLog(LogLevel.DEBUG, "あいまい検索ファイル名見出し登録位置 更新 : 位置=" + this.dicFuzzyFolderNameHeadCodePosList[nFuzzyHeadCode].ToString() + "→" + nFolderNameDecBytes.ToString());
                        this.dicFuzzyFolderNameHeadCodePosList[nFuzzyHeadCode] = nFolderNameDecBytes;
                        // Zeroing the used count at offset 12 of the abandoned record keeps a
                        // lookup through a stale offset from returning old entries. The record's
                        // capacity is kept.
                        if (nOldMftRecordBuf >= 0)
                        {
                            clsLogger.WriteLog(LogLevel.DEBUG, "あいまい検索ファイル名見出し登録位置 移動前MFTレコード件数初期化 : 位置=" + nOldMftRecordBuf.ToString());
                            clsByteControl.IntToByte(ref this.byteSortFolderNameList, nOldMftRecordBuf + 12, 0);
                        }
                    }
                    else
                    {
                        clsLogger.WriteLog(LogLevel.DEBUG, "あいまい検索ファイル名見出し登録位置 新規登録 : 位置=" + nFolderNameDecBytes.ToString());
                        this.dicFuzzyFolderNameHeadCodePosList.Add(nFuzzyHeadCode, nFolderNameDecBytes);

                        // A failed insert into the head-code list is only logged; the record and
                        // the dictionary entry stay registered and the method still returns true.
                        if (!(this.InsertFuzzyHeadCodeList((ulong)nFuzzyHeadCode, false, ref this.nFuzzyFolderNameHeadCodeList)))
                        {
                            clsLogger.WriteLog(LogLevel.WARNING, "あいまい検索フォルダ名見出しコードリスト挿入エラー : 0x" + nFuzzyHeadCode.ToString("X"));
                        }
                    }

                    clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名順ソートフォルダリストバッファバイト数更新 : " + this.nSortFolderNameListBytes.ToString() + "→" + (nFolderNameDecBytes + nTempBufferSize).ToString() + "バイト  あいまい検索ファイル名見出し登録位置=" + nFolderNameDecBytes + "  データサイズ=" + nTempBufferSize);
                    // The logical end moves past the full slot area, so the next append lands
                    // after the spare slots.
                    this.nSortFolderNameListBytes = nFolderNameDecBytes + nTempBufferSize;
                }

                clsLogger.WriteLog(LogLevel.INFORMATION, "ファイル名順ソートフォルダリスト MFTレコード番号リスト書き込み : あいまい検索ファイル名見出し=0x" + nFuzzyHeadCode.ToString("X") + "  位置=" + nFolderNameDecBytes + "  バイト数=" + (16 + nMftRecordNoListBytes) + "bytes  格納件数=" + nMftRecordNoListCount + "件  MFTレコード番号リスト=" + nMftRecordNoListBytes + "バイト");
                // The used count and the entries are written last, in both the in-place and the
                // append case.
                clsByteControl.IntToByte(ref this.byteSortFolderNameList, nFolderNameDecBytes + 12, nMftRecordNoListCount);
                if (nMftRecordNoListBytes > 0)
                {
                    Array.Copy(byteMftRecordNoList, 0, this.byteSortFolderNameList, nFolderNameDecBytes + 16, nMftRecordNoListBytes);
                }

                clsLogger.WriteLog(LogLevel.DEBUG, "MFTレコード番号リスト書き込み完了");

                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// Same registration as the folder-name list, applied to the file-name buffer, its
        /// head-code dictionary and its head-code array. The dictionary is copied and the array is
        /// kept by reference.
        /// </summary>
        private bool RegistSortFileNameList(ref byte[] byteSortFileNameList, int nSortFileNameListBytes, Dictionary<ulong, int> dicFuzzyFileNameHeadCodePosList, ulong[] nRegistFuzzyFileNameHeadCodeList)
        {
            try
            {
                clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名順ソートファイルリストバッファ登録 : " + nSortFileNameListBytes.ToString() + "バイト");

                // An empty buffer resets only the buffer fields and leaves the file head-code
                // dictionary and array unchanged.
                if (nSortFileNameListBytes <= 0)
                {
                    this.nSortFileNameListBytes = 0;
                    this.byteSortFileNameList = null;
                    return true;
                }

                this.nSortFileNameListBytes = nSortFileNameListBytes;
                this.byteSortFileNameList = new byte[nSortFileNameListBytes];
                Array.Copy(byteSortFileNameList, 0, this.byteSortFileNameList, 0, nSortFileNameListBytes);

                if (this.dicFuzzyFileNameHeadCodePosList != null) this.dicFuzzyFileNameHeadCodePosList.Clear();
                this.dicFuzzyFileNameHeadCodePosList = new Dictionary<ulong, int>(dicFuzzyFileNameHeadCodePosList);
                
                this.nFuzzyFileNameHeadCodeList = nRegistFuzzyFileNameHeadCodeList;

                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns a copy of the file-name list up to its logical length and that length, or 0
        /// after an exception.
        /// </summary>
        private int GetSortFileNameListBufFunction(ref byte[] byteSortFileNameListBuf)
        {
            try
            {
                // Only the logical part is copied, so spare bytes left at the end by an earlier
                // resize are not included.
                byteSortFileNameListBuf = new byte[this.nSortFileNameListBytes];
                Array.Copy(this.byteSortFileNameList, 0, byteSortFileNameListBuf, 0, this.nSortFileNameListBytes);

                return this.nSortFileNameListBytes;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return 0;
            }
        }
    }
}
