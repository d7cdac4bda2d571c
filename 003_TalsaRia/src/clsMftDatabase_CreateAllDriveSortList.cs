/*
 * Reorders and completes the search index's 10-byte file records, drives the all-drive sort list
 * build, and sorts the fuzzy-search name head codes. SortPathFileList and AddUnregisteredRecord
 * share one record layout at a 10-byte stride: byte 0 is the drive ID, bytes 1-4 the parent MFT
 * record number and bytes 5-8 the MFT record number, little-endian. SortPathFileList regroups
 * records so that those sharing a parent folder sit together, with the folders in the order
 * MatchPathSortFolderList returns. AddUnregisteredRecord appends a record for each folder number
 * not yet present as an entry. CreateAllDriveSortListFunction hands the per-drive MFT data to
 * CreateSortList, reports progress and memory, and releases the per-drive fuzzy name buffers.
 * SortFuzzyFileNameHeadCodeList merges folder and file head codes across drives into two
 * separately comb-sorted arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Windows.Forms;
// ログ出力用
using common;
using static common.clsLogger;
// Hash作成用
using System.Security.Cryptography;


namespace TalsaRia
{
    public partial class clsMftDatabase
    {
        #region キャッシュデータソート・ユニーク作成
        /// <summary>
        /// 指定ファイル数のフォルダ名近傍位置検索結果をソート
        /// </summary>
        /// <param name="nFileInfoCount">ファイル数</param>
        /// <param name="byteResultBuf"></param>
        /// <returns></returns>
        private bool SortPathFileList(int nFileInfoCount, ref byte[] byteResultBuf)
        {
            // Works as a counting sort in three passes: count records per parent folder, turn the
            // path-ordered folder list into byte start offsets, then scatter each record into its
            // folder's slot in a work buffer. byteResultBuf is written only after every check has
            // passed, so a false return from any check leaves it as it was.
            try
            {
                // 検索結果格納バッファからドライブID毎のフォルダMFTレコード番号を格納
                Dictionary<byte, SortedSet<int>> dicNoSortFolderNoList = new Dictionary<byte, SortedSet<int>>();
                // Unlike the sets above, this keeps multiplicity, so each folder's count sizes its
                // block in the output.
                Dictionary<byte, Dictionary<int, int>> dicNoSortFolderNoCount = new Dictionary<byte, Dictionary<int, int>>();   // Key:ドライブID Key2:フォルダMFTレコード番号 件数
                for (int nLoop = 0; nLoop < nFileInfoCount; nLoop++)
                {
                    byte byteDriveID = byteResultBuf[(nLoop * 10) + 0];
                    // Bytes 1-4 hold the parent folder, so despite its name this is the parent
                    // record number. The bytes are assembled little-endian: for example, 0x10 0x27
                    // 0x00 0x00 gives 10000.
                    int nRecordNo = byteResultBuf[(nLoop * 10) + 1] + (byteResultBuf[(nLoop * 10) + 1 + 1] << 8) + (byteResultBuf[(nLoop * 10) + 1 + 2] << 16) + (byteResultBuf[(nLoop * 10) + 1 + 3] << 24);
                    // ドライブIDが未登録の場合は追加
                    if (!dicNoSortFolderNoList.ContainsKey(byteDriveID))
                    {
                        dicNoSortFolderNoList.Add(byteDriveID, new SortedSet<int>());
                    }
                    // A SortedSet drops repeats, so each parent folder is listed once per drive in
                    // ascending record-number order; that is the input for the path matching
                    // below.
                    dicNoSortFolderNoList[byteDriveID].Add(nRecordNo);
                    // フォルダ内ファイル数のカウント数格納
                    if (!dicNoSortFolderNoCount.ContainsKey(byteDriveID))
                    {
                        dicNoSortFolderNoCount.Add(byteDriveID, new Dictionary<int, int>());
                    }
                    if (!dicNoSortFolderNoCount[byteDriveID].ContainsKey(nRecordNo))
                    {
                        dicNoSortFolderNoCount[byteDriveID].Add(nRecordNo, 0);
                    }
                    dicNoSortFolderNoCount[byteDriveID][nRecordNo]++;
                }
                // パス順フォルダリストのドライブID順・フォルダレコード番号順の並びを取得
                byte[] byteSortFolderNoList = null;
                // Fills byteSortFolderNoList with 10-byte entries in path order and returns how
                // many there are; a negative count means the matching failed.
                int nSortListCount = MatchPathSortFolderList(dicNoSortFolderNoList, ref byteSortFolderNoList);
                if (nSortListCount < 0)
                {
                    WriteLog(LogLevel.WARNING, "ファイルリストパス順ソート : パス順ソートフォルダリストマッチングエラー");
                    return false;
                }

                // ドライブID毎のパス順ソートフォルダ内ファイル列の格納位置を格納
                    int nFolderNoSortStartPos = 0;                            // 並び先頭位置
                    // Values are byte offsets into the work buffer, not record indexes.
                    Dictionary<byte, Dictionary<int, int>> dicFolderNoSortList = new Dictionary<byte, Dictionary<int, int>>();   // Key:ドライブID Key2:フォルダMFTレコード番号  値:格納位置
                    for (int nLoop = 0; nLoop < nSortListCount; nLoop++)
                    {
                        byte byteDriveID = byteSortFolderNoList[nLoop * 10];
                        // Each path list entry carries its folder record number at offset 5, the
                        // same place a file record keeps its own number.
                        int nFolderRecordNo = clsByteControl.ByteToInt(byteSortFolderNoList, (nLoop * 10) + 5);
                        // ドライブIDが未登録の場合はエラー（ありえないケース）
                        if (!dicNoSortFolderNoCount.ContainsKey(byteDriveID))
                        {
                            // The path list named a drive for which no record was counted.
                            WriteLog(LogLevel.WARNING, "ファイルリストパス順ソート : フォルダ内ファイル数 ドライブID未登録 : " + byteDriveID.ToString());
                            return false;
                        }
                        // フォルダMFTレコード番号が未登録の場合はエラー（ありえないケース）
                        if (!dicNoSortFolderNoCount[byteDriveID].ContainsKey(nFolderRecordNo))
                        {
                            // The path list named a folder that is not the parent of any record in
                            // the buffer; its block size would be unknown.
                            WriteLog(LogLevel.WARNING, "ファイルリストパス順ソート : フォルダ内ファイル数 フォルダMFTレコード番号未登録 : " + nFolderRecordNo.ToString());
                            return false;
                        }
                        // フォルダ位置先頭位置が未登録の場合は追加
                        if (!dicFolderNoSortList.ContainsKey(byteDriveID))
                        {
                            dicFolderNoSortList.Add(byteDriveID, new Dictionary<int, int>());
                        }
                        // Dictionary.Add throws if a folder appears twice for one drive, and the
                        // catch turns that into false. Example: folder A with 3 records followed
                        // by folder B with 2 gives A at 0 and B at 30, and the running offset ends
                        // at 50.
                        dicFolderNoSortList[byteDriveID].Add(nFolderRecordNo, nFolderNoSortStartPos);
                        // 次のフォルダ位置先頭位置を更新
                        // ファイル情報は1件10バイト 先頭1Byte ドライブID 次4バイト 親レコード番号 次4バイト レコード番号
                        nFolderNoSortStartPos = (nFolderNoSortStartPos + ((dicNoSortFolderNoCount[byteDriveID][nFolderRecordNo] * 10)));
                    }

                // ファイル順のデータをパス順にして格納
                    byte[] byteNoSortWorkBuf = new byte[byteResultBuf.Length];                                                      // 作業バッファ
                    // For each folder, the number of records already placed, which is also the
                    // slot index for the next one.
                    Dictionary<byte, Dictionary<int, int>> dicFolderCount = new Dictionary<byte, Dictionary<int, int>>();   // 格納済件数 Key:ドライブID Key2:フォルダMFTレコード番号 値:件数
                    int nTotalFileInfoCount = 0;
                    // 格納済件数からバッファ格納位置を計算して格納
                    for (int nLoop = 0; nLoop < nFileInfoCount; nLoop++)
                    {
                        byte byteDriveID = byteResultBuf[(nLoop * 10) + 0];
                        // Parent from bytes 1-4 decides the destination. The record's own number
                        // from bytes 5-8 is only used in the log message below.
                        int nFileParentRecordNo = (byteResultBuf[(nLoop * 10) + 1] + (byteResultBuf[(nLoop * 10) + 1 + 1] << 8) + (byteResultBuf[(nLoop * 10) + 1 + 2] << 16) + (byteResultBuf[(nLoop * 10) + 1 + 3] << 24));
                        int nFileRecordNo = (byteResultBuf[(nLoop * 10) + 5] + (byteResultBuf[(nLoop * 10) + 5 + 1] << 8) + (byteResultBuf[(nLoop * 10) + 5 + 2] << 16) + (byteResultBuf[(nLoop * 10) + 5 + 3] << 24));
                        // ドライブIDが未登録の場合はエラー（ありえないケース）
                        if (!dicFolderNoSortList.ContainsKey(byteDriveID))
                        {
                            WriteLog(LogLevel.WARNING, "ファイルリストパス順ソート : フォルダ位置リスト ドライブID未登録 " + byteDriveID.ToString());
                            return false;
                        }
                        // 親フォルダMFTレコード番号が未登録の場合はエラー（ありえないケース）
                        if (!dicFolderNoSortList[byteDriveID].ContainsKey(nFileParentRecordNo))
                        {
                            // A parent that was counted in the first pass but did not come back
                            // from the path matching has no block to go into.
                            WriteLog(LogLevel.WARNING, "ファイルリストパス順ソート : フォルダ位置リスト 親MFTレコード番号未登録 " + clsDriveID.GetDriveLetter(byteDriveID) + "  親MFTレコード番号=" + nFileParentRecordNo.ToString() + "  MFTレコード番号=" + nFileRecordNo.ToString());
                            return false;
                        }
                        // フォルダ内格納位置の取得、フォルダ内ファイル毎の位置の10バイト加算
                        int nFolderPos = dicFolderNoSortList[byteDriveID][nFileParentRecordNo];
                        // フォルダ毎の格納位置の設定・取得
                        if (!dicFolderCount.ContainsKey(byteDriveID))
                        {
                            dicFolderCount.Add(byteDriveID, new Dictionary<int, int>());
                        }
                        if (!dicFolderCount[byteDriveID].ContainsKey(nFileParentRecordNo))
                        {
                            dicFolderCount[byteDriveID].Add(nFileParentRecordNo, 0);
                        }
                        // Records are placed in the order they are read, so their relative order
                        // inside a folder is kept.
                        int nFolderSeqPos = dicFolderCount[byteDriveID][nFileParentRecordNo];
                        // 件数オーバーの場合はエラー（ありえないケース）
                        if (nFolderSeqPos >= dicNoSortFolderNoCount[byteDriveID][nFileParentRecordNo])
                        {
                            // Placing this record would run past the folder's block into the next
                            // folder's space.
                            WriteLog(LogLevel.WARNING, "ファイルリストパス順ソート : 登録件数オーバー : フォルダMFTレコード番号=" + nFileParentRecordNo.ToString());
                            return false;
                        }
                        // Destination is the folder start plus slot times 10; with the example
                        // above, the second record of B lands at 30 + 1*10 = 40.
                        System.Array.Copy(byteResultBuf, (nLoop * 10), byteNoSortWorkBuf, nFolderPos + ((nFolderSeqPos) * 10), 10);
                        dicFolderCount[byteDriveID][nFileParentRecordNo]++;
                        nTotalFileInfoCount++;
                    }

                // 件数の確認
                if (nFileInfoCount != nTotalFileInfoCount)
                {
                    // Every record must have been placed exactly once before the reordered buffer
                    // may replace the original.
                    WriteLog(LogLevel.WARNING, "ファイルリストパス順ソート : 新規検索結果格納件数不一致 : ソート前=" + nFileInfoCount.ToString() + "件  ソート後=" + nTotalFileInfoCount.ToString() + "件");
                    return false;
                }

                // 結果を格納
                    System.Array.Copy(byteNoSortWorkBuf, 0, byteResultBuf, 0, byteNoSortWorkBuf.Length);

                // The copy above replaced all of byteResultBuf. Because the work buffer starts
                // zeroed and has the same length, any bytes past the nFileInfoCount records come
                // back as zeros.
                byteSortFolderNoList = null;
                byteNoSortWorkBuf = null;

                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// 親ディレクトリの登録されていないファイル情報・フォルダ情報をパスソート済み配列に登録
        /// </summary>
        /// <param name="dicMftRecordNoList"></param>
        /// <param name="byteResultBuf"></param>
        /// <param name="nResultBufWriteBytes"></param>
        /// <param name="nResultBufCount"></param>
        /// <returns></returns>
        private bool AddUnregisteredRecord(Dictionary<byte, SortedSet<int>> dicMftRecordNoList, ref byte[] byteResultBuf, ref int nResultBufWriteBytes, ref int nResultBufCount)
        {
            // Declared outside the try so the finally block can clear it whether or not an
            // exception occurs.
            Dictionary<byte, SortedSet<int>> dicUnregisteredFolder = null;
            try
            {
                // The folder numbers are copied into new sets, so removing matches below leaves
                // the caller's dicMftRecordNoList untouched.
                dicUnregisteredFolder = new Dictionary<byte, SortedSet<int>>();
                foreach(byte byteDriveID in dicMftRecordNoList.Keys)
                {
                    dicUnregisteredFolder.Add(byteDriveID, new SortedSet<int>());
                    foreach(int nRecordNo in dicMftRecordNoList[byteDriveID])
                    {
                        dicUnregisteredFolder[byteDriveID].Add(nRecordNo);
                    }
                }
                // マッチングしたフォルダは削除する(登録済みとみなす)
                for (int nLoop = 0; nLoop < nResultBufCount; nLoop++)
                {
                    byte byteDriveID = byteResultBuf[(nLoop * 10) + 0];
                    if (dicUnregisteredFolder.ContainsKey(byteDriveID))
                    {
                        // Matching uses the entry's own record number at offset 5, so a folder
                        // counts as registered only if it has an entry of its own, not if it
                        // merely appears as someone's parent.
                        int nMftRecordNo = clsByteControl.ByteToInt(byteResultBuf, (nLoop * 10) + 5);
                        if (dicUnregisteredFolder[byteDriveID].Contains(nMftRecordNo))
                        {
                            dicUnregisteredFolder[byteDriveID].Remove(nMftRecordNo);
                        }
                    }
                }
                // マッチングしなかったフォルダを検索結果に登録する
                foreach (byte byteDriveID in dicUnregisteredFolder.Keys)
                {
                    foreach (int nMFTRecordNo in dicUnregisteredFolder[byteDriveID])
                    {
                        // The buffer holds no parent for these folders, so it is looked up from
                        // the MFT database for the new entry.
                        int nParentMFTRecordNo = Program.mftDatabase.GetFileParentMftRecordNo(byteDriveID, nMFTRecordNo);
                        WriteLog(LogLevel.INFORMATION, "ソートリストマッチング対象外レコードを追加 : " + clsDriveID.GetDriveLetter(byteDriveID) + " 親レコード番号=" + nParentMFTRecordNo.ToString() + " レコード番号=" + nMFTRecordNo.ToString());
                        // Entries go at nResultBufWriteBytes, and the buffer must already have 10
                        // spare bytes per added folder. Byte 9 of each entry is not written.
                        // Example: two unmatched folders with the write position at 500 and count
                        // 50 leave 520 and 52. An overflow is caught and returns false, but any
                        // entries already written and counters already advanced stay as they are.
                        byteResultBuf[nResultBufWriteBytes + 0] = byteDriveID;
                        clsByteControl.IntToByte(ref byteResultBuf, nResultBufWriteBytes + 1, nParentMFTRecordNo);
                        clsByteControl.IntToByte(ref byteResultBuf, nResultBufWriteBytes + 5, nMFTRecordNo);
                        nResultBufWriteBytes += 10;
                        // Within a drive, folders are appended in ascending record-number order
                        // because they come from a SortedSet.
                        nResultBufCount++;
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
            finally
            {
                if (dicUnregisteredFolder != null)
                {
                    // The working sets are emptied on every exit path so their memory can be
                    // reclaimed.
                    dicUnregisteredFolder.Clear();
                    dicUnregisteredFolder = null;
                }
            }
        }
        #region 検索次元データ
        /// <summary>
        /// 検索次元データを全ドライブ分ソートリストを作成
        /// </summary>
        /// <param name="dicGetMftData"></param>
        /// <returns></returns>
        private bool CreateAllDriveSortListFunction(ref SortedDictionary<byte, clsGetMftDataValue> dicGetMftData)
        {
            // These locals receive the buffers and byte or record counts that CreateSortList
            // reports through its ref parameters.
            byte[] byteSortFolderList = null;
            int nSortFileListBytes = 0;
            int nSortFileCount = 0;
            byte[] byteResultBuf = null;
            int nPathSortFolderListBytes = 0;
            int nPathSortFileListBytes = 0;
            int nPathSortFileCount = 0;
            try
            {
                // Nothing to sort counts as success. The finally block still runs and logs memory.
                if (dicGetMftData == null)
                {
                    WriteLog(LogLevel.WARNING, "全ドライブソートリスト作成 ソート対象なし");
                    return true;
                }
                // Reports 5 for the SORT_LIST stage before the work starts. The 100 further down
                // is reached only on success.
                Program.mainData.SetCreateIndex(CREATE_DATA_PROGRESS.SORT_LIST, 5);
                WriteLog(LogLevel.INFORMATION, "ソートリスト作成開始");
                if (!CreateSortList(ref dicGetMftData, ref byteSortFolderList, ref nSortFileListBytes, ref nSortFileCount, ref byteResultBuf, ref nPathSortFolderListBytes, ref nPathSortFileCount))
                {
                    WriteLog(LogLevel.ERROR, "ソートリスト作成エラー");
                    return false;
                }
                WriteLog(LogLevel.INFORMATION, "ソートリスト作成完了");
                // The string is built left to right, so GetTotalMemory(false) is read before
                // GetTotalMemory(true) forces a collection. The log therefore shows memory before
                // and after that collection.
                WriteLog(LogLevel.INFORMATION, "ガベージコレクション実行(ソートリスト作成) メモリ使用量:" + String.Format("{0:#,0}", GC.GetTotalMemory(false)) + "→" + String.Format("{0:#,0}", GC.GetTotalMemory(true)) + " byte");
                WriteLog(LogLevel.INFORMATION, "ファイル名順ソートフォルダリスト : " + String.Format("{0:#,0}", nSortFolderNameListBytes) + "バイト");
                WriteLog(LogLevel.INFORMATION, "ファイル名順ソートファイルリスト : " + String.Format("{0:#,0}", nSortFileListBytes) + "バイト");
                WriteLog(LogLevel.INFORMATION, "パス名順ソートフォルダリスト : " + String.Format("{0:#,0}", nPathSortFolderListBytes) + "バイト");
                WriteLog(LogLevel.INFORMATION, "パス名順ソートファイルリスト : " + String.Format("{0:#,0}", nPathSortFileListBytes) + "バイト");

                // Progress reaches 100 only when CreateSortList has succeeded and the sizes have
                // been logged.
                Program.mainData.SetCreateIndex(CREATE_DATA_PROGRESS.SORT_LIST, 100);
                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
            finally
            {
                // Runs on success, failure and exception alike. It drops the references to the
                // large buffers so the forced collection at the end can reclaim them.
                byteResultBuf = null;
                byteSortPathFileList = null;

                byteSortFolderList = null;
                
                if (dicGetMftData != null)
                {
                    foreach (byte byteDriveID in dicGetMftData.Keys)
                    {
                        // The per-drive fuzzy name buffer and position list are released for every
                        // drive in dicGetMftData, whatever the outcome of the sort.
                        dicGetMftData[byteDriveID].byteFuzzyFileNameBuf = null;
                        if (dicGetMftData[byteDriveID].byteFuzzyFileNamePosList != null)
                        {
                            dicGetMftData[byteDriveID].byteFuzzyFileNamePosList = null;
                        }
                    }
                }

                WriteLog(LogLevel.INFORMATION, "ガベージコレクション実行(ソート処理完了) メモリ使用量:" + String.Format("{0:#,0}", GC.GetTotalMemory(false)) + "→" + String.Format("{0:#,0}", GC.GetTotalMemory(true)) + " byte");
            }
        }
        #endregion
        #region あいまい検索用
        /// <summary>
        /// あいまい検索用ファイル名先頭文字列IDのソート処理
        /// </summary>
        /// <param name="dicGetMftData"></param>
        /// <returns></returns>
        private bool SortFuzzyFileNameHeadCodeList(SortedDictionary<byte, clsGetMftDataValue> dicGetMftData, ref ulong[] nFuzzyFolderNameHeadCodeList, ref ulong[] nFuzzyFileNameHeadCodeList)
        {
            try
            {
                // Pass 0 handles folder-name head codes and pass 1 file-name head codes. Both go
                // through the same merge and sort.
                for (int nLoop = 0; nLoop <= 1; nLoop++)
                {
                    HashSet<ulong> nNoSortFuzzyNameHeadCodeList = new HashSet<ulong>();
                    ulong[] nSortFuzzyNameHeadCodeList = null;
                    // ドライブ毎の先頭文字列を１つにまとめる
                    foreach (byte byteDriveID in dicGetMftData.Keys)
                    {
                        if (nLoop == 0)
                        {
                            // Only the keys of each drive's head count dictionary are taken. The
                            // union into one HashSet leaves each head code once even when several
                            // drives share it.
                            nNoSortFuzzyNameHeadCodeList.UnionWith(new HashSet<ulong>(dicGetMftData[byteDriveID].dicFuzzyFolderNameHeadCount.Keys.ToArray()));
                        }
                        else
                        {
                            nNoSortFuzzyNameHeadCodeList.UnionWith(new HashSet<ulong>(dicGetMftData[byteDriveID].dicFuzzyFileNameHeadCount.Keys.ToArray()));
                        }
                    }
                    // コムソートで前方一致のファイル名順に並び替える
                    // 配列化
                    nSortFuzzyNameHeadCodeList = nNoSortFuzzyNameHeadCodeList.ToArray();
                    nNoSortFuzzyNameHeadCodeList.Clear();
                    nNoSortFuzzyNameHeadCodeList = null;
                    // コムソート
                    int nGap = 0;
                    // Comb sort starts with a gap of floor(n * 10 / 13), that is n shrunk by a
                    // factor of 1.3; for example, 20 codes give a first gap of 15.
                    int nGapRatio = Convert.ToInt32(Math.Floor(nSortFuzzyNameHeadCodeList.Length * 10 / 13.0));
                    long nLoopCnt = 0;
                    // Caps the outer loop at n*n passes, computed as long so it cannot overflow
                    // int. With an empty list the cap is 0, so the first pass stops the loop at
                    // once and the result is an empty array.
                    long nLoopMax = (long)nSortFuzzyNameHeadCodeList.Length * nSortFuzzyNameHeadCodeList.Length;
                    int nSortCompletedCount = 0;
                    while (true)
                    {
                        nLoopCnt++;
                        if (nLoopCnt > nLoopMax)
                        {
                            WriteLog(LogLevel.ERROR, "コムソート 最大ループエラー : " + nLoopCnt.ToString());
                            break;
                        }

                        // Gaps of 9 and 10 are raised to 11 before the pass. For example, 13 codes
                        // give an initial gap of 10, which becomes 11, and the next gap is
                        // floor(110/13) = 8.
                        if ((nGapRatio == 9) || nGapRatio == 10)
                        {
                            nGapRatio = 11;
                        }

                        nSortCompletedCount = 0;
                        // One pass compares every pair of elements that lie exactly the current
                        // gap apart, moving left to right.
                        for (nGap = 0; nGap + nGapRatio < nSortFuzzyNameHeadCodeList.Length; nGap++)
                        {
                            // ファイル名順に並び変えを実施(1バイト目のあいまい検索向け判定)
                            // 同じ判定は１バイト目の半角大文字小文字、2バイト目以降は半角全角大文字小文字にカタカナひらがなは区別しない判定
                            // 例) DB dbは同一判定、カタカナひらがな大文字小文字は同一判定
                            if (fuzzyDictionary.CompareFileNameHead(nSortFuzzyNameHeadCodeList[nGap], nSortFuzzyNameHeadCodeList[nGap + nGapRatio], true, true) > 0)
                            {
                                // 交換ソート
                                ulong byteCodeBuf = nSortFuzzyNameHeadCodeList[nGap];
                                nSortFuzzyNameHeadCodeList[nGap] = nSortFuzzyNameHeadCodeList[nGap + nGapRatio];
                                nSortFuzzyNameHeadCodeList[nGap + nGapRatio] = byteCodeBuf;
                                // Counts the swaps made in this pass; only the count at gap 1
                                // matters for stopping.
                                nSortCompletedCount++;
                            }
                        }

                        // 間隔1で交換が発生しなかった場合はソート完了として終了
                        if (nGapRatio == 1)
                        {
                            // At gap 1 the loop keeps making passes until one makes no swap, at
                            // which point the array is in order. Above gap 1 the gap always
                            // shrinks: 20 codes run gaps of 15, 11, 8, 6, 4, 3, 2 and then 1.
                            if (nSortCompletedCount == 0)
                            {
                                break;
                            }
                            continue;
                        }
                        // 間隔を13分の10に縮める(9、10は11に置き換える)
                        nGapRatio = Convert.ToInt32(Math.Floor(nGapRatio * 10 / 13.0));
                    }
                    // ソートした先頭文字列を先頭文字列IDをファイル・フォルダ順で取得
                    if (nLoop == 0)
                    {
                        // Each output array is created fresh at the number of distinct codes, so
                        // an empty input yields a zero-length array rather than null.
                        nFuzzyFolderNameHeadCodeList = new ulong[nSortFuzzyNameHeadCodeList.Length];
                        if (nSortFuzzyNameHeadCodeList.Length > 0)
                        {
                            System.Array.Copy(nSortFuzzyNameHeadCodeList, 0, nFuzzyFolderNameHeadCodeList, 0, nSortFuzzyNameHeadCodeList.Length);
                        }
                    }
                    else
                    {
                        nFuzzyFileNameHeadCodeList = new ulong[nSortFuzzyNameHeadCodeList.Length];
                        if (nSortFuzzyNameHeadCodeList.Length > 0)
                        {
                            System.Array.Copy(nSortFuzzyNameHeadCodeList, 0, nFuzzyFileNameHeadCodeList, 0, nSortFuzzyNameHeadCodeList.Length);
                        }
                    }
                    nSortFuzzyNameHeadCodeList = null;
                }
                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }
        #endregion
        #endregion
    }
}
