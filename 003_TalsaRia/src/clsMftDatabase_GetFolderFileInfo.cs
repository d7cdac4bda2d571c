/*
 * Answers lookups against the MFT database's in-memory folder tables, the packed folder list
 * byteSortPathFolderList, the packed file-name index byteSortFileNameList and the pending file
 * updates in updateFileInfo. Folder queries turn a path into a drive ID and folder record by
 * walking its components down from record 5. The walk scans the 5-byte entries of
 * byteSortPathFolderList forward, each a drive ID byte plus a record number. The subtree
 * collection and the parent ordering also use that list, so all three depend on its entry order.
 * File queries check updateFileInfo first, then read databaseFile for the main name or
 * dicMultiFileInfoList for extra names. Every method catches exceptions, logs them at ERROR level
 * with a stack trace, and returns false or -1 instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using common;

namespace TalsaRia
{
    /// <summary>
    /// MFTデータベース
    /// </summary>
    public partial class clsMftDatabase
    {
        #region フォルダ情報参照関数

        /// <summary>
        /// フォルダMFTレコード番号の取得
        /// </summary>
        /// <param name="sFolderPath">フォルダパス</param>
        /// <param name="byteDriveID">出力：ドライブID</param>
        /// <param name="nFolderMftRecordNo">出力：フォルダMFTレコード番号</param>
        /// <returns>正否</returns>
        private bool GetFolderMftRecordNoFunction(
            String sFolderPath,
            ref byte byteDriveID,
            ref int nFolderMftRecordNo)
        {
            // Resolves the path one component at a time. The root is record 5, and each later
            // component must be a folder whose parent is the record found for the previous
            // component and whose name matches ignoring case. On success byteDriveID and
            // nFolderMftRecordNo hold the result; on failure the record number is 0 or -1,
            // depending on which check failed.
            try
            {
                // 出力値初期化
                byteDriveID = 0;
                // Both outputs start at 0, which is what the short-path and unmatched-component
                // returns leave behind. A null path throws on Length and ends in the catch,
                // returning false.
                nFolderMftRecordNo = 0;

                // フォルダパスが無効なら終了
                if (sFolderPath.Length < 3)
                {
                    // Fewer than three characters cannot hold a drive prefix such as "C:\", which
                    // the Substring call below needs in full.
                    clsLogger.WriteLog(LogLevel.WARNING, "フォルダレコード番号取得 無効フォルダパス : " + sFolderPath, new object[] { });
                    return false;
                }

                // ドライブレターを取得
                byteDriveID = clsDriveID.GetDriveID(sFolderPath.Substring(0, 3));

                // 有効なドライブではない場合は 成功扱いで処理しない
                if (byteDriveID == Byte.MaxValue)
                {
                    // Byte.MaxValue from GetDriveID marks a drive that is not handled. The method
                    // still returns true, with record 0 and drive ID 255, so callers must check
                    // byteDriveID before trusting the record number.
                    clsLogger.WriteLog(LogLevel.LOG, "フォルダレコード番号取得 無効ドライブ : " + clsDriveID.GetDriveLetter((int)byteDriveID) + " : " + sFolderPath, new object[] { });
                    return true;
                }

                // ルートパスの場合は終了
                if (sFolderPath.Length <= 3)
                {
                    // 出力値設定
                    nFolderMftRecordNo = 5;

                    // Exactly three characters, for example "C:\", is the drive root. It is
                    // reported as record 5 without consulting mftDataValue, so a root succeeds
                    // even for a drive whose data is not loaded.
                    return true;
                }

                // 有効なドライブIDでは無ければ終了
                if (!mftDataValue.ContainsKey(byteDriveID))
                {
                    // Sets -1 rather than the 0 used for an unmatched name, so a caller can tell
                    // an unloaded drive from a path that was simply not found.
                    clsLogger.WriteLog(LogLevel.LOG, "フォルダレコード番号取得 ドライブ未登録 : " + sFolderPath, new object[] { });
                    nFolderMftRecordNo = -1;
                    return false;
                }

                // フォルダ情報が無ければ終了
                if (mftDataValue[byteDriveID].dicFolderInfo == null)
                {
                    // Same -1 result as an unregistered drive: the drive is known but has no
                    // folder table to walk.
                    clsLogger.WriteLog(LogLevel.WARNING, "フォルダレコード番号取得 フォルダ情報未登録 : " + sFolderPath, new object[] { });
                    nFolderMftRecordNo = -1;
                    return false;
                }

                // フォルダパスを分解
                string[] arrsFolderPath = clsPrepareFolderPath.PreparePath(sFolderPath).Trim().ToUpper().Split(Path.DirectorySeparatorChar);

                // フォルダパスが無効な場合は終了
                if (arrsFolderPath.Length <= 1)
                {
                    // The loop below starts at element 1, so element 0, the text before the first
                    // separator (the drive part), is skipped. At least one more element is needed
                    // to name a folder.
                    clsLogger.WriteLog(LogLevel.LOG, "フォルダレコード番号取得 フォルダパス無効 : " + sFolderPath, new object[] { });
                    return false;
                }

                // フォルダパスを分解して親フォルダからMFTレコード番号を探索
                int nFolderRank = 0;
                // The walk starts at record 5, the same value returned for a root path, so the
                // first component must be a folder whose stored parent is 5.
                nFolderMftRecordNo = 5;
                int nParentFolderMftRecordNo = 0;
                // Example for C:\A\B: the split gives C:, A and B. For i=1 the search finds an
                // entry on this drive whose parent is 5 and whose name is A, say record 40. For
                // i=2 it searches on from just after that entry for a folder named B whose parent
                // is 40.
                for (int i = 1; i < arrsFolderPath.Length; i++)
                {
                    // Holds the record found for the previous component; a candidate matches only
                    // if it names this record as its parent.
                    int nParentFolderMftRecordNoRef = nFolderMftRecordNo;
                    // nFolderRank is not reset between components, so each search resumes just
                    // after the previous match. A folder is found only if its list entry comes
                    // after its parent's entry, and a miss on any component ends the whole lookup.
                    bool blnMatch = false;

                    // 出力順ソートフォルダMFTレコード番号リストを走査
                    for (; nFolderRank < nSortPathFolderListBytes; nFolderRank += 5)
                    {
                        // ドライブIDと配下のフォルダMFTレコード番号が一致すれば MFTレコード番号を更新 すれば脱出
                        Byte byteCandidateDriveID = byteSortPathFolderList[nFolderRank];
                        // Each entry is 5 bytes: the drive ID byte, then the 4-byte record number
                        // read by ByteToInt at offset +1. nParentFolderMftRecordNo receives the
                        // candidate's own record number.
                        nParentFolderMftRecordNo = clsByteControl.ByteToInt(byteSortPathFolderList, nFolderRank + 1);

                        // All four tests must hold: same drive, the record is known in
                        // dicFolderInfo, its stored parent is the previous component's record, and
                        // its name equals the component when both are upper-cased. The first match
                        // in list order wins.
                        if (byteCandidateDriveID == byteDriveID
                            && mftDataValue[byteDriveID].dicFolderInfo.ContainsKey(nParentFolderMftRecordNo)
                            && mftDataValue[byteDriveID].dicFolderInfo[nParentFolderMftRecordNo].nParentMftRecordNo == nParentFolderMftRecordNoRef
                            && arrsFolderPath[i].ToUpper().Equals(mftDataValue[byteDriveID].dicFolderInfo[nParentFolderMftRecordNo].sFolderName.ToUpper()))
                        {
                            // 候補フラグ立てる
                            blnMatch = true;

                            // 出力値設定
                            nFolderMftRecordNo = nParentFolderMftRecordNo;

                            // パスファイル名ポインタ移動
                            nFolderRank += 5;

                            // Moving past the matched entry before leaving means the next
                            // component's search starts at the following entry, not at the match
                            // itself.
                            break;
                        }
                    }

                    // 候補フラグが立っていなければ終了
                    if (!blnMatch)
                    {
                        // No entry matched this component, so the path counts as absent. The
                        // record number goes back to 0 even if earlier components matched.
                        nFolderMftRecordNo = 0;
                        return false;
                    }
                }

                // Reached only when every component matched; nFolderMftRecordNo is then the record
                // of the last one.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged with the current stack trace and turned into false. The
                // outputs keep whatever they held when it was thrown.
                System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString(), new object[] { });
                return false;
            }
        }

        /// <summary>
        /// 指定フォルダの親フォルダレコード番号を取得する
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nFolderMftRecordNo">フォルダレコード番号</param>
        /// <returns>取得した結果</returns>
        private int GetFolderParentMftRecordNoFunction(
            Byte byteDriveID,
            int nFolderMftRecordNo)
        {
            // Reads the stored parent straight from dicFolderInfo. The result is -1 when the drive
            // or the record is not registered, and also, through the catch, when dicFolderInfo is
            // null or the lookup throws.
            try
            {
                // ファイルパスリスト取得済みなら
                if (mftDataValue.ContainsKey(byteDriveID) && mftDataValue[byteDriveID].dicFolderInfo.ContainsKey(nFolderMftRecordNo))
                {
                    // 親フォルダレコード番号を返す
                    return mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].nParentMftRecordNo;
                }

                return -1;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString(), new object[] { });
                return -1;
            }
        }

        /// <summary>
        /// フォルダの属性を取得する
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nFolderMftRecordNo">フォルダレコード番号</param>
        /// <param name="nFileAttribute">フォルダの属性</param>
        /// <param name="nCreateTime">フォルダの作成日時</param>
        /// <param name="nUpdateTime">フォルダの最終更新日時</param>
        /// <returns>正否</returns>
        private bool GetFolderAttributeFunction(
            Byte byteDriveID,
            int nFolderMftRecordNo,
            ref UInt16 nFileAttribute,
            ref uint nCreateTime,
            ref uint nUpdateTime)
        {
            // Copies the attribute and both time stamps from the folder's dicFolderInfo entry.
            // When the drive or record is unknown, all three stay 0 and false is returned.
            try
            {
                // 出力値初期化
                nFileAttribute = 0;
                nCreateTime = 0;
                nUpdateTime = 0;

                // ファイルパスリスト取得済みなら
                if (mftDataValue.ContainsKey(byteDriveID) && mftDataValue[byteDriveID].dicFolderInfo.ContainsKey(nFolderMftRecordNo))
                {
                    // 出力値設定
                    nFileAttribute = mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].nFileAttribute;
                    nCreateTime = mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].nCreateTime;
                    nUpdateTime = mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].nUpdateTime;

                    return true;
                }

                return false;

            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString(), new object[] { });
                return false;
            }
        }

        /// <summary>
        /// 全フォルダレコード番号リストを取得する
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="listFolderMftRecordNo">出力：フォルダMFTレコード番号</param>
        /// <returns>正否</returns>
        private bool GetAllFolderMftRecordNoListFunction(
            Byte byteDriveID,
            ref SortedSet<int> listFolderMftRecordNo)
        {
            // Lists every folder record number known for the drive. They come out in ascending
            // order because the output is a SortedSet.
            try
            {
                // MFTレコード番号リスト生成
                listFolderMftRecordNo = new SortedSet<int>();

                // 有効なドライブIDでは無ければ終了
                if (!(mftDataValue.ContainsKey(byteDriveID)))
                {
                    // The output was already replaced with a new empty set, so on these false
                    // returns callers get an empty set, not the one they passed in.
                    clsLogger.WriteLog(LogLevel.WARNING, "全フォルダMFTレコード番号リスト取得 ドライブ未登録 : ドライブID=" + byteDriveID.ToString(), new object[] { });
                    return false;
                }

                // フォルダ情報が無ければ終了
                if (mftDataValue[byteDriveID].dicFolderInfo == null)
                {
                    clsLogger.WriteLog(LogLevel.WARNING, "全フォルダMFTレコード番号リスト取得 フォルダ情報未登録 : ドライブID=" + byteDriveID.ToString(), new object[] { });
                    return false;
                }

                // フォルダ情報リストに該当ドライブのMFTレコード番号
                foreach (int nMftRecordNo in mftDataValue[byteDriveID].dicFolderInfo.Keys)
                {
                    // Keys are unique in dicFolderInfo, so each record number appears once in the
                    // result.
                    listFolderMftRecordNo.Add(nMftRecordNo);
                }

                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString(), new object[] { });
                return false;
            }
        }

        /// <summary>
        /// 配下フォルダレコード番号リスト取得
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nFolderMftRecordNo">フォルダレコード番号</param>
        /// <param name="dicSubSearchFolder">出力：ドライブID別フォルダレコード番号リスト</param>
        /// <returns>正否</returns>
        private bool GetAllSubFolderListFunction(
            Byte byteDriveID,
            int nFolderMftRecordNo,
            ref Dictionary<byte, SortedSet<int>> dicSubSearchFolder)
        {
            // Collects the given folder and every folder below it. It finds the folder's entry in
            // byteSortPathFolderList, then takes the entries after it until GetFolderRank gives a
            // value no greater than the folder's own, or an entry from another drive appears. The
            // whole subtree is found only when a folder's descendants sit directly after it in the
            // list.
            try
            {
                // フォルダレコード番号リスト生成
                dicSubSearchFolder = new Dictionary<byte, SortedSet<int>>();

                // 有効なドライブIDでは無ければ終了
                if (!(mftDataValue.ContainsKey(byteDriveID)))
                {
                    clsLogger.WriteLog(LogLevel.WARNING, "全配下フォルダレコード番号リスト取得 ドライブ未登録 : ドライブID=" + byteDriveID.ToString() + "  フォルダレコード番号=" + nFolderMftRecordNo.ToString(), new object[] { });
                    return false;
                }

                // フォルダ情報が無ければ終了
                if (mftDataValue[byteDriveID].dicFolderInfo == null)
                {
                    clsLogger.WriteLog(LogLevel.WARNING, "全配下フォルダレコード番号リスト取得 フォルダ情報未登録 : ドライブID=" + byteDriveID.ToString() + "  フォルダレコード番号=" + nFolderMftRecordNo.ToString(), new object[] { });
                    return false;
                }

                // 基準フォルダから走査開始するか決定するフラグ
                bool shouldSearchSubFolder = false;

                // 基準フォルダの階層番号を格納
                int nBasedFolderRank = GetFolderRank(byteDriveID, nFolderMftRecordNo);

                // フォルダレコード番号リストから配下フォルダのフォルダレコード番号を取得し、指定フォルダが配下フォルダであるか調べる
                int nFolderMftRecordIndex = 0;
                Byte byteDriveIDTemp = 0;
                int nFolderMftRecordNoTemp = 0;
                int nFolderRank = -1;
                // Example: base folder 40 with rank 2 is followed by entries 41 (rank 3), 42 (rank
                // 4), 43 (rank 3) and 50 (rank 2). The result for this drive is {40, 41, 42, 43},
                // and the scan stops at 50.
                for (; nFolderMftRecordIndex < nSortPathFolderListBytes; nFolderMftRecordIndex += 5)
                {
                    // 走査停止条件   :基準フォルダ配下フォルダ走査終了時
                    if (shouldSearchSubFolder)
                    {
                        // After the base folder has been seen, each later entry is decoded (drive
                        // byte, then the 4-byte record number at +1) and ranked.
                        byteDriveIDTemp = byteSortPathFolderList[nFolderMftRecordIndex];
                        nFolderMftRecordNoTemp = clsByteControl.ByteToInt(byteSortPathFolderList, nFolderMftRecordIndex + 1);
                        nFolderRank = GetFolderRank(byteDriveIDTemp, nFolderMftRecordNoTemp);
                        // A rank of 0 or less is treated as a failed lookup. It aborts with false
                        // and leaves the partly filled dictionary in the output.
                        if (nFolderRank <= 0)
                        {
                            clsLogger.WriteLog(LogLevel.WARNING, "全配下フォルダレコード番号リスト取得 配下階層取得エラー : ドライブID=" + byteDriveIDTemp.ToString() + "  フォルダレコード番号=" + nFolderMftRecordNoTemp.ToString(), new object[] { });
                            return false;
                        }
                        // 走査終了条件
                        if (nFolderRank <= nBasedFolderRank || byteDriveIDTemp != byteDriveID)
                        {
                            // A rank no deeper than the base folder's marks the first entry
                            // outside the subtree; an entry from another drive also ends it.
                            break;
                        }
                    }

                    // 走査開始条件 ：指定フォルダ走査の開始時
                    else
                    {
                        // 対象ドライブを対象とする
                        if (byteDriveID == byteSortPathFolderList[nFolderMftRecordIndex])
                        {
                            // Until the base folder is found, entries are only compared with it
                            // and nothing is collected.
                            nFolderMftRecordNoTemp = clsByteControl.ByteToInt(byteSortPathFolderList, nFolderMftRecordIndex + 1);

                            // 基準フォルダ配下フォルダ対象とする
                            if (nFolderMftRecordNo == nFolderMftRecordNoTemp)
                            {
                                // 初回登録時はドライブID配下フォルダレコード番号リストを生成
                                if (!dicSubSearchFolder.ContainsKey(byteDriveID))
                                {
                                    dicSubSearchFolder.Add(byteDriveID, new SortedSet<int>());
                                }
                                // フォルダ配列に追加
                                dicSubSearchFolder[byteDriveID].Add(nFolderMftRecordNo);

                                // The base folder itself is part of the result, and from the next
                                // entry on the loop switches to collecting.
                                shouldSearchSubFolder = true;
                            }
                        }

                        // それ以外は対象としない
                        continue;
                    }

                    // ドライブID配下フォルダリスト未登録の各ドライブID分の出力領域を作成
                    if (!dicSubSearchFolder.ContainsKey(byteDriveIDTemp))
                    {
                        // Entries from another drive end the scan, so byteDriveIDTemp here equals
                        // byteDriveID. Its set already exists from the base folder's entry.
                        dicSubSearchFolder.Add(byteDriveIDTemp, new SortedSet<int>());
                    }

                    // 配下フォルダ リストに登録する （ドライブID別に格納）
                    dicSubSearchFolder[byteDriveIDTemp].Add(nFolderMftRecordNoTemp);

                }

                // If the base folder never appears in the list, the loop ends without collecting
                // and true is returned with an empty dictionary.
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString(), new object[] { });
                return false;
            }
        }

        /// <summary>
        /// 親フォルダ順走査リストを作成する
        /// </summary>
        /// <param name="hashSetParentFolderList">親フォルダパスリスト</param>
        /// <param name="dicParentFolderOrder">出力：親フォルダ順走査リスト</param>
        /// <returns>正否</returns>
        private bool CreateParentFolderOrderListFunction(
            HashSet<UInt64> hashSetParentFolderList,
            ref Dictionary<UInt64, int> dicParentFolderOrder)
        {
            // Gives each requested parent folder its position in byteSortPathFolderList order,
            // numbered from 0 in the order the folders are first met. A key packs the record
            // number into the low 32 bits and the drive ID into the bits above.
            try
            {
                // 出力値初期化
                dicParentFolderOrder = new Dictionary<UInt64, int>();

                // フォルダ順ソートフォルダレコード番号リストを走査
                int nIndex = 0;
                Byte byteCandidateDriveID = 0;
                UInt64 lngCandidateFolderKey = 0;
                int nParentFolderOrder = 0;
                for (; nIndex < nSortPathFolderListBytes; nIndex += 5)
                {
                    // ドライブIDとフォルダレコード番号から候補フォルダキー作成
                    byteCandidateDriveID = byteSortPathFolderList[nIndex];
                    // Example: drive ID 2 and record 100 give 2 << 32 = 8589934592 plus 100, that
                    // is 8589934692. The keys in hashSetParentFolderList must use the same packing
                    // to match.
                    lngCandidateFolderKey = (UInt64)(clsByteControl.ByteToInt(byteSortPathFolderList, nIndex + 1)) + (((UInt64)(byteCandidateDriveID)) << 32);

                    // 親フォルダに含まれていれば最後に追加
                    if (hashSetParentFolderList.Contains(lngCandidateFolderKey))
                    {
                        // A key met again later in the list keeps its first position, so the
                        // numbers stay consecutive.
                        if (!dicParentFolderOrder.ContainsKey(lngCandidateFolderKey))
                        {
                            dicParentFolderOrder.Add(lngCandidateFolderKey, nParentFolderOrder);
                            nParentFolderOrder++;

                            // Stops as soon as every key in the set has a position. Keys never
                            // found in the list get no entry. An empty set scans the whole list
                            // and returns an empty dictionary.
                            if (nParentFolderOrder >= hashSetParentFolderList.Count)
                            {
                                break;
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString(), new object[] { });
                return false;
            }
        }

        /// <summary>
        /// 指定フォルダが配下フォルダかチェックする
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nFolderMftRecordNo">検索したいフォルダのMFTレコード番号</param>
        /// <param name="listIgnoreFolderMftRecordNo">除外フォルダリスト</param>
        /// <param name="listResultContainFolder">対象フォルダリスト（メソッド外で生成して参照渡しにすることで配下フォルダ判定全体用で使用して、走査時の負荷軽減を狙う）</param>
        /// <param name="listResultIgnoreFolder">除外フォルダリスト（メソッド外で生成して参照渡しにすることで配下フォルダ判定全体用で使用して、走査時の負荷軽減を狙う）</param>
        /// <returns>除外フォルダ配下なら True</returns>
        private bool ContainIgnoreFolderFunction(
            byte byteDriveID,
            int nFolderMftRecordNo,
            Dictionary<byte, SortedSet<int>> listIgnoreFolderMftRecordNo,
            ref Dictionary<byte, SortedSet<int>> listResultContainFolder,
            ref Dictionary<byte, SortedSet<int>> listResultIgnoreFolder)
        {
            // Decides whether a folder is an excluded folder or lies under one. Each computed
            // answer is cached in listResultContainFolder (not excluded) or listResultIgnoreFolder
            // (excluded). Callers pass the same two dictionaries across calls so repeated folders
            // are answered from them; either may start as null and is created on first use.
            try
            {
                // 除外フォルダリストが空なら終了
                if (listIgnoreFolderMftRecordNo == null) return false;

                // 除外フォルダリストに指定フォルダの番号があったら
                if (listIgnoreFolderMftRecordNo.ContainsKey(byteDriveID))
                {
                    // A folder that is itself in the exclusion list is reported before the caches
                    // are consulted, and is not added to them.
                    if (listIgnoreFolderMftRecordNo[byteDriveID].Contains(nFolderMftRecordNo)) return true;
                }

                // 検索フォルダリストに指定フォルダの番号があったら（配下除外フォルダが見つからないとしてた場合）
                if (listResultContainFolder != null)
                {
                    // Answers cached by earlier calls. The not-excluded cache is checked before
                    // the excluded cache.
                    if (listResultContainFolder.ContainsKey(byteDriveID))
                    {
                        if (listResultContainFolder[byteDriveID].Contains(nFolderMftRecordNo))
                        {
                            return false;
                        }
                    }
                }

                // 除外フォルダリストに指定フォルダの番号があったら（配下除外フォルダが見つかったとしてた場合）
                if (listResultIgnoreFolder != null)
                {
                    if (listResultIgnoreFolder.ContainsKey(byteDriveID))
                    {
                        if (listResultIgnoreFolder[byteDriveID].Contains(nFolderMftRecordNo))
                        {
                            return true;
                        }
                    }
                }

                // 親フォルダパスに除外フォルダが含まれているか調べる
                bool shouldContainIgnoreFolder = false;
                // A missing drive entry, folder table, folder record or parent path list all count
                // as excluded. Folders whose parent path cannot be checked are therefore reported
                // as excluded.
                if (!mftDataValue.ContainsKey(byteDriveID))
                {
                    shouldContainIgnoreFolder = true;
                }
                else
                if (mftDataValue[byteDriveID].dicFolderInfo == null)
                {
                    shouldContainIgnoreFolder = true;
                }
                else
                if (!mftDataValue[byteDriveID].dicFolderInfo.ContainsKey(nFolderMftRecordNo))
                {
                    shouldContainIgnoreFolder = true;
                }
                else
                if (mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].listParentFolderPathMftRecordNo == null)
                {
                    shouldContainIgnoreFolder = true;
                }
                else
                if (listIgnoreFolderMftRecordNo != null)
                {
                    if (listIgnoreFolderMftRecordNo.ContainsKey(byteDriveID))
                    {
                        // The folder is excluded when any exclusion record for its drive appears
                        // in its listParentFolderPathMftRecordNo. A drive with no exclusion entry
                        // falls through to the not-excluded result.
                        foreach (int nParentFolderMftRecordNo in listIgnoreFolderMftRecordNo[byteDriveID])
                        {
                            if (mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].listParentFolderPathMftRecordNo.Contains(nParentFolderMftRecordNo))
                            {
                                shouldContainIgnoreFolder = true;
                                break;
                            }
                        }
                    }
                }

                // 走査判定フォルダが除外フォルダの配下フォルダなら除外フォルダリスト追加して終了
                if (shouldContainIgnoreFolder)
                {
                    // Records the outcome, so the next call for this folder returns at the cache
                    // checks above without looking at the parent path again.
                    if (listResultIgnoreFolder == null)
                    {
                        listResultIgnoreFolder = new Dictionary<byte, SortedSet<int>>();
                    }
                    if (!listResultIgnoreFolder.ContainsKey(byteDriveID))
                    {
                        listResultIgnoreFolder.Add(byteDriveID, new SortedSet<int>());
                    }
                    listResultIgnoreFolder[byteDriveID].Add(nFolderMftRecordNo);
                    return true;
                }

                // Every other case is cached as not excluded and reported as false.
                if (listResultContainFolder == null)
                {
                    listResultContainFolder = new Dictionary<byte, SortedSet<int>>();
                }
                if (!listResultContainFolder.ContainsKey(byteDriveID))
                {
                    listResultContainFolder.Add(byteDriveID, new SortedSet<int>());
                }
                listResultContainFolder[byteDriveID].Add(nFolderMftRecordNo);
                return false;
            }
            catch (Exception ex)
            {
                // On an exception the folder is reported as not excluded, and nothing is cached
                // for it.
                System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString(), new object[] { });
                return false;
            }
        }

        /// <summary>
        /// 全ファイルMFTレコード番号リストを取得する
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="listFileMftRecordNo">出力：ファイルMFTレコード番号</param>
        /// <returns>正否</returns>
        private bool GetAllFileMftRecordNoListFunction(
            Byte byteDriveID,
            ref SortedSet<int> listFileMftRecordNo)
        {
            // Gathers every file record number on the drive. It reads main names from the
            // fuzzy-name index in byteSortFileNameList, filtered by drive ID, and adds every
            // record that has extra names in dicMultiFileInfoList. The SortedSet keeps them
            // ascending and merges duplicates.
            try
            {
                // ファイルレコード番号リスト生成
                listFileMftRecordNo = new SortedSet<int>();

                // 有効なドライブIDでは無ければ終了
                if (!(mftDataValue.ContainsKey(byteDriveID)))
                {
                    clsLogger.WriteLog(LogLevel.WARNING, "全ファイルMFTレコード番号リスト取得 ドライブ未登録 : ドライブID=" + byteDriveID.ToString(), new object[] { });
                    return false;
                }

                // フォルダ情報が無ければ終了
                if (mftDataValue[byteDriveID].dicFolderInfo == null)
                {
                    clsLogger.WriteLog(LogLevel.WARNING, "全ファイルMFTレコード番号リスト取得 フォルダ情報未登録 : ドライブID=" + byteDriveID.ToString(), new object[] { });
                    return false;
                }

                //あいまい検索ファイル名別件数リストを走査
                clsLogger.WriteLog(LogLevel.LOG, "全ファイルMFTレコード番号リスト取得 ファイル名順ソートファイル名リスト走査開始 : " + byteDriveID.ToString(), new object[] { });
                // Each value of dicFuzzyFileNameHeadCodePosList is a byte offset of a block in
                // byteSortFileNameList. A block may hold entries of any drive, so the whole index
                // is scanned and each entry's drive byte is tested.
                foreach (var countFileNameKey in dicFuzzyFileNameHeadCodePosList.Keys)
                {
                    // ファイル名別件数リストから件数読み込み開始位置を取得
                    int lngReadPos = dicFuzzyFileNameHeadCodePosList[countFileNameKey];

                    // あいまい検索ハッシュあたりの格納件数
                    int nStoreFiles = byteSortFileNameList[lngReadPos + 8];
                    // Block header: a 4-byte little-endian stored count at offset +8, assembled
                    // byte by byte. A top byte of 0x80 or more makes the int negative, which is
                    // rejected below.
                    nStoreFiles += byteSortFileNameList[lngReadPos + 8 + 1] << 8;
                    nStoreFiles += byteSortFileNameList[lngReadPos + 8 + 2] << 16;
                    nStoreFiles += byteSortFileNameList[lngReadPos + 8 + 3] << 24;
                    if (nStoreFiles < 0)
                    {
                        clsLogger.WriteLog(LogLevel.EXCEPTION, "格納件数エラー : " + (nStoreFiles.ToString() + "  読み込み位置=" + lngReadPos.ToString()), new object[] { });
                        return false;
                    }

                    // あいまい検索ハッシュあたりのファイル件数取得 (4Byte:件数)
                    int nCountFiles = byteSortFileNameList[lngReadPos + 12];
                    // A second little-endian count at +12 gives the number of entries to read. It
                    // must be non-negative and not above the stored count, or the call fails and
                    // leaves a partly filled set.
                    nCountFiles += byteSortFileNameList[lngReadPos + 12 + 1] << 8;
                    nCountFiles += byteSortFileNameList[lngReadPos + 12 + 2] << 16;
                    nCountFiles += byteSortFileNameList[lngReadPos + 12 + 3] << 24;
                    if (nCountFiles < 0 || nStoreFiles < nCountFiles)
                    {
                        clsLogger.WriteLog(LogLevel.EXCEPTION, "件数エラー : 格納件数=" + nStoreFiles.ToString() + "件  件数=" + (nCountFiles.ToString() + "件  " + "読み込み位置=" + lngReadPos.ToString()), new object[] { });
                        return false;
                    }

                    // あいまい検索ハッシュ読み込みループ
                    for (int nRepeatCountFuzzyFileName = 0; nRepeatCountFuzzyFileName < nCountFiles; nRepeatCountFuzzyFileName++)
                    {
                        // ドライブIDが一致すればMFTレコード番号を追加
                        if (byteDriveID == byteSortFileNameList[lngReadPos + 16 + 10 * nRepeatCountFuzzyFileName])
                        {
                            // Entries are 10 bytes starting at offset +16: byte 0 is the drive ID,
                            // and the record number is read at byte 5. Example: for a block at
                            // 1000 with 3 entries, the entries start at 1016, 1026 and 1036, and
                            // the records are read at 1021, 1031 and 1041.
                            listFileMftRecordNo.Add(clsByteControl.ByteToInt(byteSortFileNameList, lngReadPos + 16 + 10 * nRepeatCountFuzzyFileName + 5));
                        }
                    }
                }
                clsLogger.WriteLog(LogLevel.LOG, "全ファイルMFTレコード番号リスト取得 ファイル名順ソートファイル名リスト走査完了 : " + byteDriveID.ToString(), new object[] { });

                // 複数ファイル名リストを走査
                if (mftDataValue[byteDriveID].dicMultiFileInfoList != null)
                {
                    foreach (int nFileMftRecordNo in mftDataValue[byteDriveID].dicMultiFileInfoList.Keys)
                    {
                        // Records with extra names are added as well; any already found in the
                        // index are merged by the set. A null dicMultiFileInfoList adds none.
                        listFileMftRecordNo.Add(nFileMftRecordNo);
                    }
                }

                return true;

            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString(), new object[] { });
                return false;
            }
        }

        /// <summary>
        /// ファイル属性を取得する
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nMftRecordNo">MFTレコード番号</param>
        /// <param name="byteMultiFileNameIndex">複数ファイル名のインデックス(0の時メインの情報を表示)</param>
        /// <param name="nParentMftRecordNo">親フォルダのMFTレコード番号</param>
        /// <param name="nFileAttribute">ファイルの属性</param>
        /// <param name="nCreateTime">ファイルの作成日時</param>
        /// <param name="nUpdateTime">ファイルの最終更新日時</param>
        /// <param name="nFileSize">ファイルサイズ</param>
        /// <param name="nExtensionBytes">拡張子バイト数</param>
        /// <param name="sFileName">ファイル名</param>
        /// <param name="byteFuzzyFileName">あいまい検索ファイル名</param>
        /// <param name="nFuzzyFileNameBytes">あいまい検索ファイル名バイト数</param>
        /// <returns>正否</returns>
        private bool GetFileNameFunction(
            Byte byteDriveID,
            int nMftRecordNo,
            Byte byteMultiFileNameIndex,
            ref int nParentMftRecordNo,
            ref UInt16 nFileAttribute,
            ref uint nCreateTime,
            ref uint nUpdateTime,
            ref long nFileSize,
            ref int nExtensionBytes,
            ref String sFileName,
            ref Byte[] byteFuzzyFileName,
            ref int nFuzzyFileNameBytes)
        {
            // Fills in the file's details from one of three sources, in order. A nonzero
            // byteMultiFileNameIndex goes to GetMultiFileNameFunction. Otherwise a pending update
            // entry in updateFileInfo is used if present, and failing that the record read by
            // databaseFile.ReadMftRecordDataFile.
            try
            {
                // 出力値初期化
                nFileAttribute = 0;
                // nParentMftRecordNo is not part of this reset, and the extra-name call below does
                // not receive it, so on that path it keeps the caller's value.
                nCreateTime = 0;
                nUpdateTime = 0;
                nFileSize = 0;
                nExtensionBytes = 0;
                sFileName = "";
                byteFuzzyFileName = null;
                nFuzzyFileNameBytes = 0;

                // 複数ファイル名インデックスがあれば複数ファイル名取得に分岐して戻る
                if (byteMultiFileNameIndex != 0)
                {
                    return GetMultiFileNameFunction(byteDriveID, nMftRecordNo, byteMultiFileNameIndex, ref nFileAttribute, ref nCreateTime, ref nUpdateTime, ref nFileSize, ref sFileName, ref byteFuzzyFileName, ref nFuzzyFileNameBytes);
                }

                // ファイル名更新情報があったら更新情報から取得
                if (updateFileInfo != null && updateFileInfo.ContainsKey(byteDriveID) && updateFileInfo[byteDriveID].dicUpdateFileInfoValueList.ContainsKey(nMftRecordNo))
                {
                    // 削除されているなら終了
                    if (updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].bDeleteFlag)
                    {
                        // A deleted file still returns true, with every output cleared including
                        // the parent, so a true result does not by itself mean the file exists.
                        nParentMftRecordNo = 0;
                        nFileAttribute = 0;
                        nCreateTime = 0;
                        nUpdateTime = 0;
                        nFileSize = 0;
                        nExtensionBytes = 0;
                        sFileName = "";
                        byteFuzzyFileName = null;
                        nFuzzyFileNameBytes = 0;

                        return true;
                    }

                    // 更新情報から設定
                    nParentMftRecordNo = updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nParentMftRecordNo;
                    nFileAttribute = updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nFileAttribute;
                    nCreateTime = updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nCreateTime;
                    nUpdateTime = updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nUpdateTime;
                    nFileSize = updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nFileSize;
                    nExtensionBytes = updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nExtensionBytes;
                    sFileName = updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].sFileName;
                    byteFuzzyFileName = updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].byteFuzzyFileName;
                    nFuzzyFileNameBytes = updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nFuzzyFileNameBytes;

                    return true;
                }

                // データベースファイル読み込み
                return databaseFile.ReadMftRecordDataFile(
                    byteDriveID,
                    nMftRecordNo,
                    ref nParentMftRecordNo,
                    ref nFileAttribute,
                    ref nCreateTime,
                    ref nUpdateTime,
                    ref nFileSize,
                    ref nExtensionBytes,
                    ref sFileName,
                    ref byteFuzzyFileName,
                    ref nFuzzyFileNameBytes);
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString(), new object[] { });
                return false;
            }
        }

        /// <summary>
        /// あいまい検索ファイル名を取得する
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nParentMftRecordNo">親フォルダID</param>
        /// <param name="nMftRecordNo">MFTレコード番号</param>
        /// <param name="byteMultiFileNameIndex">複数ファイル名インデックス</param>
        /// <param name="byteFuzzyFileName">出力：あいまい検索ファイル名</param>
        /// <param name="nFuzzyFileNameBytes">出力：あいまい検索ファイル名バイト数</param>
        /// <returns>正否</returns>
        private bool GetFuzzyFileNameFunction(
            Byte byteDriveID,
            int nParentMftRecordNo,
            int nMftRecordNo,
            Byte byteMultiFileNameIndex,
            ref Byte[] byteFuzzyFileName,
            ref int nFuzzyFileNameBytes)
        {
            // Returns the fuzzy-search name bytes for the main name (index 0) or for one extra
            // name. For index 0 a deleted update entry gives a null name, and a live update entry
            // is used only when its parent is not -1. In every other index-0 case the value comes
            // from databaseFile.GetFuzzyFileName.
            try
            {
                // 出力値初期化
                nFuzzyFileNameBytes = 0;

                // 主情報ならデータベースファイルから取得
                if (byteMultiFileNameIndex == 0)
                {
                    // ファイル名更新情報があったら更新情報から取得
                    if (updateFileInfo != null && updateFileInfo.ContainsKey(byteDriveID) && updateFileInfo[byteDriveID].dicUpdateFileInfoValueList.ContainsKey(nMftRecordNo))
                    {
                        // 削除されているなら終了
                        if (updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].bDeleteFlag)
                        {
                            // A deleted file yields a null name and 0 bytes but still returns
                            // true.
                            byteFuzzyFileName = null;
                            nFuzzyFileNameBytes = 0;
                            return true;
                        }
                        // 親フォルダ MFTが有効なら更新情報から取得
                        if (updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nParentMftRecordNo != -1)
                        {
                            // Used only for entries with a real parent; an entry whose parent is
                            // -1 drops through to the database file read below.
                            byteFuzzyFileName = updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].byteFuzzyFileName;
                            nFuzzyFileNameBytes = updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nFuzzyFileNameBytes;

                            return true;
                        }
                    }
                    // Also reached for index 0 when no update entry exists for the record.
                    return databaseFile.GetFuzzyFileName(
                        byteDriveID,
                        nMftRecordNo,
                        ref byteFuzzyFileName,
                        ref nFuzzyFileNameBytes);
                }

                // 副情報なら複数ファイル名情報を参照
                else if (mftDataValue.ContainsKey(byteDriveID) && mftDataValue[byteDriveID].dicMultiFileInfoList != null && mftDataValue[byteDriveID].dicMultiFileInfoList.ContainsKey(nMftRecordNo)
                    && (mftDataValue[byteDriveID].dicMultiFileInfoList != null && mftDataValue[byteDriveID].dicMultiFileInfoList.ContainsKey(nMftRecordNo))
                    && mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo].ContainsKey(byteMultiFileNameIndex))
                {
                    // ファイル名情報インデックスのレコードからあいまい検索ファイル名とバイト数を抽出
                    nFuzzyFileNameBytes = mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteMultiFileNameIndex].nFuzzyFileNameBytes;
                    // An extra name is looked up in dicMultiFileInfoList first by record number,
                    // then by the index byte.
                    byteFuzzyFileName = mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteMultiFileNameIndex].byteFuzzyFileName;

                    return true;
                }

                // A missing extra name is logged but still returns true with a null name and 0
                // bytes, so true alone does not mean a name was found.
                clsLogger.WriteLog(LogLevel.WARNING, "あいまい検索ファイル名取得 複数ファイル名未登録 : " + clsDriveID.GetDriveLetter((int)byteDriveID) + " MFTレコード番号=" + nMftRecordNo.ToString() + "  複数ファイル名情報インデックス=" + byteMultiFileNameIndex.ToString(), new object[] { });
                byteFuzzyFileName = null;
                nFuzzyFileNameBytes = 0;
                return true;

            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString(), new object[] { });
                return false;
            }
        }

        /// <summary>
        /// ファイルの親フォルダレコード番号を取得する
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nFileMftRecordNo">ファイルレコード番号</param>
        /// <returns>親フォルダレコード番号（取得できなければ -1）</returns>
        private int GetFileParentMftRecordNoFunction(
            Byte byteDriveID,
            int nFileMftRecordNo)
        {
            // Finds a file's parent folder record. A pending update entry decides first: -1 for a
            // deleted file or a stored parent of -1, otherwise its parent. Records with extra
            // names give -1. All others take the parent from the database file, or -1 if that read
            // fails.
            try
            {
                // 出力値
                int nParentMftRecordNo = -1;

                // ファイル名更新情報があったら更新情報から取得
                if (updateFileInfo != null && updateFileInfo.ContainsKey(byteDriveID) && updateFileInfo[byteDriveID].dicUpdateFileInfoValueList.ContainsKey(nFileMftRecordNo))
                {
                    // 削除されているなら終了
                    if (updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nFileMftRecordNo].bDeleteFlag)
                    {
                        return -1;
                    }
                    // 親フォルダ MFTが -1なら終了
                    if (updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nFileMftRecordNo].nParentMftRecordNo == -1)
                    {
                        return -1;
                    }
                    // 更新情報から設定
                    return updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nFileMftRecordNo].nParentMftRecordNo;
                }

                // 複数ファイル名であれば終了
                if (mftDataValue[byteDriveID].dicMultiFileInfoList != null && mftDataValue[byteDriveID].dicMultiFileInfoList.ContainsKey(nFileMftRecordNo))
                {
                    // A record listed in dicMultiFileInfoList is not given a single parent here.
                    // mftDataValue is indexed without a ContainsKey check, so an unregistered
                    // drive throws and ends in the catch, which also returns -1.
                    return -1;
                }

                // These receive the other fields of the record read, which this method discards;
                // only nParentMftRecordNo is returned.
                UInt16 nFileAttribute = 0;
                uint nCreateTime = 0;
                uint nUpdateTime = 0;
                long nFileSize = 0;
                int nExtensionBytes = 0;
                String sNotUsed = "";
                Byte[] byteNotUsed = null;
                int nNotUsed1 = 0;

                // データベースファイル読み込み
                if (!databaseFile.ReadMftRecordDataFile(
                    byteDriveID,
                    nFileMftRecordNo,
                    ref nParentMftRecordNo,
                    ref nFileAttribute,
                    ref nCreateTime,
                    ref nUpdateTime,
                    ref nFileSize,
                    ref nExtensionBytes,
                    ref sNotUsed,
                    ref byteNotUsed,
                    ref nNotUsed1))
                {
                    return -1;
                }
                // nParentMftRecordNo was filled by the read just above; its starting -1 is
                // returned only if the read leaves it unchanged.
                return nParentMftRecordNo;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString(), new object[] { });
                return -1;
            }
        }

        #endregion

    }
}
