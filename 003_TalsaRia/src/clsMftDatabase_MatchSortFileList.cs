/*
 * Turns search hits into lists of 10-byte match records and filters those lists further. Each
 * record holds a drive ID, a parent folder MFT record number, an MFT record number (both four
 * bytes, low byte first) and a multi-file-name index, where 0 marks the normal name.
 * MatchPathSortFileList walks the class's path-sorted folder and file buffers, and
 * MatchNameSortFileList walks the fuzzy-name-sorted buffer group by group in head-code order; both
 * keep only the entries whose drive and record number are in the requested sets.
 * CreateResultFileInfoThread reads the same record layout and keeps, for one worker's slice, only
 * the records whose fuzzy name, as hex text, matches a regex, while
 * AssignSortFileListReadPosFunction splits the head-code groups among workers and
 * GetIgnoreFolderMftRecordNoListFunction finds folders excluded directly or through an ancestor.
 * Every method catches its own exceptions, logs them with a stack trace and reports failure as
 * false or -1 rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Text.RegularExpressions;
using common;
using TorriLia;
using System.Security.Cryptography;

namespace TalsaRia {
    /// <summary>
    /// MFTデータベースクラス
    /// </summary>
    public partial class clsMftDatabase {

        /// <summary>
        /// ファイル名順ソートファイルリストマッチング 結果ファイル情報作成スレッド
        /// </summary>
        /// <param name="nThreadNo">スレッド番号</param>
        /// <param name="threadValue">スレッド別一時変数配列</param>
        /// <param name="regexSearchWord">検索ファイル名</param>
        /// <param name="byteJoinFileNameSortList">パス順・ファイル名順ソートファイルリスト突合結果抽出バッファ</param>
        /// <param name="nJoinFileNameSortListByte">パス順・ファイル名順ソートファイルリスト突合結果抽出バッファ格納バイト数</param>
        /// <param name="byteFuzzyFileNameCacheBuf">ファイル名順ソートファイルリストマッチング対象データベース逆引き用検索ファイル名キャッシュバッファ</param>
        /// <param name="nFuzzyFileNameCacheBufBytes">ファイル名順ソートファイルリストマッチング対象データベース逆引き用検索ファイル名キャッシュバッファ格納バイト数</param>
        /// <param name="dicFuzzyFileNameCachePos">ファイル名順ソートファイルリストマッチング対象データベース逆引き用検索ファイル名別格納位置辞書（キー：ドライブID,MFTレコード番号）</param>
        /// <returns>true=正常、false=異常</returns>
        private bool CreateResultFileInfoThread(int nThreadNo, ref clsMatchFuzzyFileNameThreadValue[] threadValue, Regex regexSearchWord, byte[] byteJoinFileNameSortList, int nJoinFileNameSortListByte, byte[] byteFuzzyFileNameCacheBuf, int nFuzzyFileNameCacheBufBytes, Dictionary<byte, Dictionary<int, int>> dicFuzzyFileNameCachePos) {

            try {

                // A missing thread array, a missing slot for this thread or an empty join buffer
                // all mean there is nothing to scan, so they return true (success), and the slot's
                // match buffer is left as it was.
                if (threadValue == null) {
                    return true;
                }
                if (threadValue[nThreadNo] == null) {
                    return true;
                }

                if (nJoinFileNameSortListByte <= 0) {
                    return true;
                }

                // Scratch area for one fuzzy name at a time; every copy below writes into it from
                // offset 0, so a name longer than 1024 bytes makes Array.Copy throw and the method
                // ends in the catch with false.
                threadValue[nThreadNo].byteWorkFuzzyFileNameBuf = new byte[1024];

                //-----------------------------------------------
                //パス順・ファイル名順ソートファイルリスト突合結果による検索結果格納処理
                //-----------------------------------------------
                //パス順・ファイル名順ソートファイルリスト突合結果抽出バッファを順に参照
                threadValue[nThreadNo].nWorkReadPos = threadValue[nThreadNo].nReadRecordOffset;
                // nReadRecordOffset is a byte offset into the join buffer and nReadCount a record
                // count, each record taking 10 bytes. For example, offset 100 with count 3 reads
                // the records at 100, 110 and 120 and stops when the position reaches 130.
                while (threadValue[nThreadNo].nWorkReadPos < (threadValue[nThreadNo].nReadRecordOffset + threadValue[nThreadNo].nReadCount * 10)) {
                    // Record layout: byte 0 drive ID, bytes 1-4 parent record number, bytes 5-8
                    // record number, byte 9 name index, numbers low byte first. For example 03 10
                    // 00 00 00 2A 01 00 00 00 gives drive 3, parent 16, record 0x12A = 298 and
                    // index 0, so the normal-name branch is taken.
                    threadValue[nThreadNo].byteWorkDriveID = byteJoinFileNameSortList[threadValue[nThreadNo].nWorkReadPos];
                    threadValue[nThreadNo].nWorkParentMftRecordNo = (int)(byteJoinFileNameSortList[threadValue[nThreadNo].nWorkReadPos + 1]); //親フォルダMFTレコード番号(4byte)
                    threadValue[nThreadNo].nWorkParentMftRecordNo += (int)(byteJoinFileNameSortList[threadValue[nThreadNo].nWorkReadPos + 1 + 1] * 256);
                    threadValue[nThreadNo].nWorkParentMftRecordNo += (int)(byteJoinFileNameSortList[threadValue[nThreadNo].nWorkReadPos + 1 + 2] * 65536);
                    threadValue[nThreadNo].nWorkParentMftRecordNo += (int)(byteJoinFileNameSortList[threadValue[nThreadNo].nWorkReadPos + 1 + 3] * 16777216);
                    threadValue[nThreadNo].nWorkMftRecordNo = (int)(byteJoinFileNameSortList[threadValue[nThreadNo].nWorkReadPos + 5]); //MFTレコード番号(4byte)
                    threadValue[nThreadNo].nWorkMftRecordNo += (int)(byteJoinFileNameSortList[threadValue[nThreadNo].nWorkReadPos + 5 + 1] * 256);
                    threadValue[nThreadNo].nWorkMftRecordNo += (int)(byteJoinFileNameSortList[threadValue[nThreadNo].nWorkReadPos + 5 + 2] * 65536);
                    threadValue[nThreadNo].nWorkMftRecordNo += (int)(byteJoinFileNameSortList[threadValue[nThreadNo].nWorkReadPos + 5 + 3] * 16777216);
                    threadValue[nThreadNo].byteWorkMultiFileNameIndex = byteJoinFileNameSortList[threadValue[nThreadNo].nWorkReadPos + 9];
                    // Zero here means no name was found yet; each lookup below sets it only on
                    // success, and the check after the lookups relies on it staying zero
                    // otherwise.
                    threadValue[nThreadNo].nWorkFuzzyFileNameBufBytes = 0;

                    // A nonzero index is looked up only in the drive's multi-name table, keyed by
                    // record number and then by index, with no fallback to the update info or the
                    // cache.
                    if (threadValue[nThreadNo].byteWorkMultiFileNameIndex != 0x00) {
                        //マルチファイル名を抽出した場合
                        if (mftDataValue.ContainsKey(threadValue[nThreadNo].byteWorkDriveID) && 
                            (mftDataValue[threadValue[nThreadNo].byteWorkDriveID].dicMultiFileInfoList != null) && 
                            mftDataValue[threadValue[nThreadNo].byteWorkDriveID].dicMultiFileInfoList.ContainsKey(threadValue[nThreadNo].nWorkMftRecordNo) && 
                            mftDataValue[threadValue[nThreadNo].byteWorkDriveID].dicMultiFileInfoList[threadValue[nThreadNo].nWorkMftRecordNo].ContainsKey(threadValue[nThreadNo].byteWorkMultiFileNameIndex)) {
                            // The stored byte count decides how much of the entry's name array is
                            // copied into the scratch buffer.
                            threadValue[nThreadNo].nWorkFuzzyFileNameBufBytes = mftDataValue[threadValue[nThreadNo].byteWorkDriveID].dicMultiFileInfoList[threadValue[nThreadNo].nWorkMftRecordNo][threadValue[nThreadNo].byteWorkMultiFileNameIndex].nFuzzyFileNameBytes;
                            Array.Copy(mftDataValue[threadValue[nThreadNo].byteWorkDriveID].dicMultiFileInfoList[threadValue[nThreadNo].nWorkMftRecordNo][threadValue[nThreadNo].byteWorkMultiFileNameIndex].byteFuzzyFileName, 0, threadValue[nThreadNo].byteWorkFuzzyFileNameBuf, 0, threadValue[nThreadNo].nWorkFuzzyFileNameBufBytes);
                        }

                    } else {
                        //通常ファイル名を抽出した場合
                        if (updateFileInfo != null && 
                            updateFileInfo.ContainsKey(threadValue[nThreadNo].byteWorkDriveID) && 
                            updateFileInfo[threadValue[nThreadNo].byteWorkDriveID].dicUpdateFileInfoValueList != null && 
                            updateFileInfo[threadValue[nThreadNo].byteWorkDriveID].dicUpdateFileInfoValueList.ContainsKey(threadValue[nThreadNo].nWorkMftRecordNo)) {
                            // A record present in the update info takes precedence, so the cache
                            // below is consulted only when this lookup leaves the length at zero.
                            threadValue[nThreadNo].nWorkFuzzyFileNameBufBytes = updateFileInfo[threadValue[nThreadNo].byteWorkDriveID].dicUpdateFileInfoValueList[threadValue[nThreadNo].nWorkMftRecordNo].nFuzzyFileNameBytes;
                            Array.Copy(updateFileInfo[threadValue[nThreadNo].byteWorkDriveID].dicUpdateFileInfoValueList[threadValue[nThreadNo].nWorkMftRecordNo].byteFuzzyFileName, 0, threadValue[nThreadNo].byteWorkFuzzyFileNameBuf, 0, threadValue[nThreadNo].nWorkFuzzyFileNameBufBytes);
                        }
                        // Cache fallback: the position dictionary maps drive ID and record number
                        // to an offset in the cache buffer.
                        if (threadValue[nThreadNo].nWorkFuzzyFileNameBufBytes == 0 && 
                            dicFuzzyFileNameCachePos.ContainsKey(threadValue[nThreadNo].byteWorkDriveID) && 
                            dicFuzzyFileNameCachePos[threadValue[nThreadNo].byteWorkDriveID].ContainsKey(threadValue[nThreadNo].nWorkMftRecordNo)) {
                            // At that offset the cache holds a 4-byte length, low byte first,
                            // followed by the name bytes. For example 0C 00 00 00 gives a length
                            // of 12, and the name is read from offset + 4.
                            threadValue[nThreadNo].nWorkFuzzyFileNamePos = dicFuzzyFileNameCachePos[threadValue[nThreadNo].byteWorkDriveID][threadValue[nThreadNo].nWorkMftRecordNo];
                            threadValue[nThreadNo].nWorkFuzzyFileNameBufBytes = byteFuzzyFileNameCacheBuf[threadValue[nThreadNo].nWorkFuzzyFileNamePos];
                            threadValue[nThreadNo].nWorkFuzzyFileNameBufBytes += byteFuzzyFileNameCacheBuf[threadValue[nThreadNo].nWorkFuzzyFileNamePos + 1] << 8;
                            threadValue[nThreadNo].nWorkFuzzyFileNameBufBytes += byteFuzzyFileNameCacheBuf[threadValue[nThreadNo].nWorkFuzzyFileNamePos + 2] << 16;
                            threadValue[nThreadNo].nWorkFuzzyFileNameBufBytes += byteFuzzyFileNameCacheBuf[threadValue[nThreadNo].nWorkFuzzyFileNamePos + 3] << 24;
                            // The name is copied only when its length is positive and the name
                            // ends before the end of the cache buffer.
                            if ((threadValue[nThreadNo].nWorkFuzzyFileNameBufBytes > 0) && (threadValue[nThreadNo].nWorkFuzzyFileNamePos + 4 + threadValue[nThreadNo].nWorkFuzzyFileNameBufBytes < byteFuzzyFileNameCacheBuf.Length)) {
                                Array.Copy(byteFuzzyFileNameCacheBuf, threadValue[nThreadNo].nWorkFuzzyFileNamePos + 4, threadValue[nThreadNo].byteWorkFuzzyFileNameBuf, 0, threadValue[nThreadNo].nWorkFuzzyFileNameBufBytes);
                            }
                        }
                    }

                    // With no name found, the record is logged and left out of the thread's
                    // results, and scanning moves on to the next record.
                    if (threadValue[nThreadNo].nWorkFuzzyFileNameBufBytes <= 0) {
                        //ファイル名逆引き情報の抽出に失敗した場合
                        clsLogger.WriteLog(LogLevel.WARNING, "ファイル名ソートリストマッチング 検索ファイル名未登録 : スレッド番号=" + nThreadNo.ToString() + "  ドライブID=" + threadValue[nThreadNo].byteWorkDriveID.ToString() + "  MFTレコード番号=" + threadValue[nThreadNo].nWorkMftRecordNo.ToString());
                        //スキップして次
                    } else {
                        //ファイル名逆引き情報の抽出に成功した場合
                        threadValue[nThreadNo].sbWorkHexString = new StringBuilder();
                        // Builds one text from the HEX_STRING_TABLE entry of every name byte, in
                        // order, so the search regex is applied to this hex text and not to the
                        // name's characters.
                        threadValue[nThreadNo].nWorkConvPos = 0;
                        while (threadValue[nThreadNo].nWorkConvPos < threadValue[nThreadNo].nWorkFuzzyFileNameBufBytes) {
                            threadValue[nThreadNo].sbWorkHexString.Append(clsByteControl.HEX_STRING_TABLE[threadValue[nThreadNo].byteWorkFuzzyFileNameBuf[threadValue[nThreadNo].nWorkConvPos]]);
                            threadValue[nThreadNo].nWorkConvPos++;
                        }
                        // The regex must therefore be written in the same hex text form that the
                        // table produces.
                        if (regexSearchWord.IsMatch(threadValue[nThreadNo].sbWorkHexString.ToString())) {
                            //正規表現によるHEXテキスト検索によりマッチした場合
                            if (threadValue[nThreadNo].byteMatchFileNameSortList == null) {
                                // The match buffer is created on the first hit with 1000 spare
                                // bytes; it and its byte count live in the thread slot, so they
                                // outlive this call.
                                threadValue[nThreadNo].byteMatchFileNameSortList = new byte[threadValue[nThreadNo].nMatchFileNameSortListBytes + 1000];
                            }
                            // Grows by 1000 bytes only when fewer than 10 free bytes remain. For
                            // example, with 990 bytes used of 1000 the record still fits at
                            // 990-999; at 1000 used, 1000 < 1010, so the buffer is resized to
                            // 2000.
                            if (threadValue[nThreadNo].byteMatchFileNameSortList.Length < (threadValue[nThreadNo].nMatchFileNameSortListBytes + 10)) {
                                Array.Resize(ref threadValue[nThreadNo].byteMatchFileNameSortList, threadValue[nThreadNo].nMatchFileNameSortListBytes + 1000);
                            }
                            // The input record is copied unchanged, so the thread's results keep
                            // the 10-byte layout that was read.
                            Array.Copy(byteJoinFileNameSortList, threadValue[nThreadNo].nWorkReadPos, threadValue[nThreadNo].byteMatchFileNameSortList, threadValue[nThreadNo].nMatchFileNameSortListBytes, 10);
                            threadValue[nThreadNo].nMatchFileNameSortListBytes += 10;
                        }
                    }

                    //次の抽出対象へ
                    threadValue[nThreadNo].nWorkReadPos += 10;
                } //パス順・ファイル名順ソートファイルリスト突合結果抽出バッファ繰り返し処理

                clsLogger.WriteLog(LogLevel.LOG, "ファイル名ソートリストマッチング完了 : スレッド番号=" + nThreadNo.ToString());

                // Only the scratch buffer is released; the match buffer and
                // nMatchFileNameSortListBytes stay in the slot for the caller to collect.
                threadValue[nThreadNo].byteWorkFuzzyFileNameBuf = null;

                return true;
            } catch (Exception ex) {
                StackTrace stackTrace = new StackTrace();
                // Logs the failing method, the exception and the current call stack, then reports
                // failure with false instead of rethrowing.
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;
            }

        }

        /// <summary>
        /// ファイル名順ソートファイルリスト読み込み対象割り当てメソッド
        /// </summary>
        /// <param name="nAssignCount">割り当て件数</param>
        /// <param name="dicAssignSortFileListPos">ファイル名順ソートファイルリスト読み込み対象割り当て先→開始位置</param>
        /// <returns>true=正常終了、false=異常終了</returns>
        private bool AssignSortFileListReadPosFunction(int nAssignCount, ref SortedDictionary<int, Dictionary<int, int>> dicAssignSortFileListPos) {
            try {

                // A count of zero or less is refused here, which also keeps the division below
                // from dividing by zero.
                if (nAssignCount <= 0) {
                    clsLogger.WriteLog(LogLevel.ERROR, "ファイル名順ソートファイルリスト読み込み対象割り当て 割当件数不正 : " + nAssignCount.ToString());
                    return false;
                }

                // The caller's dictionary is replaced, and every group from 0 to nAssignCount - 1
                // exists even if it ends up empty.
                dicAssignSortFileListPos = new SortedDictionary<int, Dictionary<int, int>>();
                for (int nInitAssignNo = 0; nInitAssignNo < nAssignCount; nInitAssignNo++) {
                    dicAssignSortFileListPos.Add(nInitAssignNo, new Dictionary<int, int>());
                }

                // Group size is rounded up by adding 1. For example, 10 head codes for 3 groups
                // gives 10 / 3 + 1 = 4 per group, filled as 4, 4 and 2; 2 codes for 4 groups gives
                // 1 per group, leaving groups 2 and 3 empty.
                int nEachAssignCount = (nFuzzyFileNameHeadCodeList.Length / nAssignCount) + 1;
                int nAssignNo = 0;
                int nAssignIndex = 0;
                foreach (ulong nFuzzyFileNameHeadCodePos in nFuzzyFileNameHeadCodeList) {
                    // Head codes without a stored position are skipped and do not use up a slot in
                    // the current group.
                    if (dicFuzzyFileNameHeadCodePosList.ContainsKey(nFuzzyFileNameHeadCodePos) == false) {
                        clsLogger.WriteLog(LogLevel.WARNING, "あいまい検索ファイル名見出し別格納位置取得エラー : 0x" + nFuzzyFileNameHeadCodePos.ToString("X"));
                        continue;
                    }
                    // Within a group the key is the running index from 0, and the value is the
                    // head code's position in the file-name-sorted list.
                    dicAssignSortFileListPos[nAssignNo].Add(nAssignIndex, dicFuzzyFileNameHeadCodePosList[nFuzzyFileNameHeadCodePos]);
                    nAssignIndex++;
                    // Moves to the next group once the current one is full, but never past the
                    // last group, so any leftover codes all go into the last one.
                    if ((nAssignIndex >= nEachAssignCount) && (nAssignNo < nAssignCount - 1)) {
                        nAssignNo++;
                        nAssignIndex = 0;
                    }
                }

                return true;
            } catch (Exception ex) {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;
            }
        }

        /// <summary>
        /// 対象外フォルダマッチングメソッド
        /// </summary>
        /// <param name="listIgnoreFolderMftRecordNo">ユーザー指定による対象外フォルダMFTレコード番号リスト（キー：ドライブID）</param>
        /// <param name="dicJoinResultParentMftRecordNoList">パスマッチング結果とファイル名マッチング結果の交差判定結果（キー：ドライブID、値：MFTレコード番号のリスト）</param>
        /// <param name="dicIgnoreFolderMftRecordNoList">ユーザー指定による対象外フォルダMFTレコード番号リスト（キー：ドライブID、値：MFTレコード番号のリスト）</param>
        /// <returns>true=正常終了、false=異常終了</returns>
        private bool GetIgnoreFolderMftRecordNoListFunction(Dictionary<byte, SortedSet<int>> listIgnoreFolderMftRecordNo, Dictionary<byte, SortedSet<int>> dicJoinResultParentMftRecordNoList, ref Dictionary<byte, SortedSet<int>> dicIgnoreFolderMftRecordNoList) {

            try {

                // The result is always replaced first, so a null join result or a failure leaves
                // the caller with an empty dictionary, not the old contents.
                dicIgnoreFolderMftRecordNoList = new Dictionary<byte, SortedSet<int>>();

                if (dicJoinResultParentMftRecordNoList == null) {
                    return true;
                }

                foreach (byte byteDriveID in dicJoinResultParentMftRecordNoList.Keys) {

                    // Drives with no exclusion entries, no MFT data or no folder info are skipped,
                    // so their folders are never reported as excluded.
                    if ((listIgnoreFolderMftRecordNo.ContainsKey(byteDriveID) == false) || (mftDataValue.ContainsKey(byteDriveID) == false) || (mftDataValue[byteDriveID].dicFolderInfo == null)) {
                        continue;
                    }

                    foreach (int nFolderMftRecordNo in dicJoinResultParentMftRecordNoList[byteDriveID]) {

                        // Folders with no folder info or no ancestor list are skipped without
                        // being checked at all, even for a direct exclusion.
                        if ((mftDataValue[byteDriveID].dicFolderInfo.ContainsKey(nFolderMftRecordNo) == false) || (mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].listParentFolderPathMftRecordNo == null)) {
                            continue;
                        }
                        bool bolIgnoreTarget = false;
                        // A folder is excluded when it is in the drive's exclusion set itself or
                        // when any folder in its ancestor list is. For example, with exclusions
                        // {50} and folder 120 having ancestors 5, 50 and 80, the loop stops at 50
                        // and marks 120 as excluded. GetFolderPath is used only for the log text.
                        if (listIgnoreFolderMftRecordNo[byteDriveID].Contains(nFolderMftRecordNo)) {
                            //フォルダ自身が対象外に指定されていた場合
                            clsLogger.WriteLog(LogLevel.LOG, "対象外フォルダ(直接指定) : " + nFolderMftRecordNo.ToString() + " : " + GetFolderPath(byteDriveID, nFolderMftRecordNo));
                            bolIgnoreTarget = true;
                        } else {
                            foreach (int nParentFolderPathMftRecordNo in mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].listParentFolderPathMftRecordNo) {
                                if (listIgnoreFolderMftRecordNo[byteDriveID].Contains(nParentFolderPathMftRecordNo)) {
                                    //親フォルダのいずれかが対象外に指定されていた場合
                                    clsLogger.WriteLog(LogLevel.LOG, "対象外フォルダ(配下) : " + nFolderMftRecordNo.ToString() + " : " + GetFolderPath(byteDriveID, nFolderMftRecordNo));
                                    bolIgnoreTarget = true;
                                    break;
                                }
                            }
                        }
                        if (bolIgnoreTarget) {
                            // A drive's set is created only when its first excluded folder is
                            // found, so drives without exclusions have no key in the result.
                            if (dicIgnoreFolderMftRecordNoList.ContainsKey(byteDriveID) == false) {
                                dicIgnoreFolderMftRecordNoList.Add(byteDriveID, new SortedSet<int>());
                            }
                            dicIgnoreFolderMftRecordNoList[byteDriveID].Add(nFolderMftRecordNo);
                        }
                    }
                }

                return true;
            } catch (Exception ex) {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;
            }
        }

        /// <summary>
        /// あいまい検索辞書インスタンス生成メソッド
        /// </summary>
        /// <param name="nUserStartConvCode">開始コード変換表名のUSHORT値</param>
        /// <returns>true=正常、false=異常</returns>
        private bool InitFuzzyDictionaryFunction(ushort nUserStartConvCode) {
            try {
                clsLogger.WriteLog(LogLevel.LOG, "あいまい検索辞書初期化");
                // The field is assigned only after the constructor returns, so if the constructor
                // throws, the previous dictionary stays in place and false is returned.
                fuzzyDictionary = new clsFuzzyDictionary(nUserStartConvCode);
                return true;
            } catch (Exception ex) {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;
            }
        }

        /// <summary>
        /// パス順ソートファイルリストマッチングメソッド
        /// </summary>
        /// <param name="dicFileMftRecordNoList">マッチング対象ファイルMFTレコード番号辞書（キー：ドライブID）</param>
        /// <param name="nSendDetailCount">カウント件数</param>
        /// <param name="byteResultBuf">マッチング結果バッファ</param>
        /// <returns>int型 -1=異常、0以上=マッチング件数</returns>
        private int MatchPathSortFileList(Dictionary<byte, SortedSet<int>> dicFileMftRecordNoList, int nSendDetailCount, ref byte[] byteResultBuf) {

            int nMatchFileCount = 0;

            try {

                // The expected total is the number of requested record numbers over all drives; it
                // sizes the buffer and is checked against the real count at the end.
                int nMatchFileTopCount = 0;
                foreach (byte byteDriveID in dicFileMftRecordNoList.Keys) {
                    nMatchFileTopCount += dicFileMftRecordNoList[byteDriveID].Count;
                }
                // Ten bytes per expected file; because the buffer is new, all bytes start at zero,
                // so the name-index byte of every record written below stays 0 (normal name).
                byteResultBuf = new byte[10 * nMatchFileTopCount];
                int nMatchTopDataLen = 0;

                int i = 0;
                byte byteFolderDriveID = 0x00;
                int nFolderRecordNo = 0;
                int nSubSortPathFileListPos = -1;
                byte byteFileDriveID = 0x00;
                int nFileRecoordNo = 0;
                //
                byte byteMatchDriveID = 0;
                int nMatchRecordNo = 0;
                //
                for (i = 0; i < nSortPathFolderListBytes; i += 5) {
                    byteFolderDriveID = byteSortPathFolderList[i];
                    if (mftDataValue.ContainsKey(byteFolderDriveID)) {
                        nFolderRecordNo = byteSortPathFolderList[i + 1];
                        nFolderRecordNo += (byteSortPathFolderList[i + 1 + 1] << 8);
                        nFolderRecordNo += (byteSortPathFolderList[i + 1 + 2] << 16);
                        nFolderRecordNo += (byteSortPathFolderList[i + 1 + 3] << 24);
                        // A folder's block in the path-sorted file list starts at
                        // nSubSortPathFileListPos; folders of unknown drives or without folder
                        // info are skipped.
                        if (mftDataValue[byteFolderDriveID].dicFolderInfo.ContainsKey(nFolderRecordNo)) {
                            nSubSortPathFileListPos = mftDataValue[byteFolderDriveID].dicFolderInfo[nFolderRecordNo].nSubSortPathFileListPos;
                            // A negative position or one past the end of the file list means the
                            // folder has no block; it is logged and skipped.
                            if (nSubSortPathFileListPos < 0 || nSubSortPathFileListPos > nSortPathFileListBytes) {
                                clsLogger.WriteLog(LogLevel.LOG, "パス順ソートファイルリスト 配下ファイル未登録 : 親フォルダドライブID=" + byteFolderDriveID.ToString() + "  親フォルダMFTレコード番号=" + nFolderRecordNo.ToString() + "  パス順ソートファイルリストバッファ読み込み位置=" + nSubSortPathFileListPos.ToString());
                            } else {
                                // The block starts with the folder's own drive ID and record
                                // number; a mismatch with the folder entry means the stored
                                // position is stale, so the block is skipped with a warning.
                                byteFileDriveID = byteSortPathFileList[nSubSortPathFileListPos];
                                nFileRecoordNo = byteSortPathFileList[nSubSortPathFileListPos + 1];
                                nFileRecoordNo += (byteSortPathFileList[nSubSortPathFileListPos + 1 + 1] << 8);
                                nFileRecoordNo += (byteSortPathFileList[nSubSortPathFileListPos + 1 + 2] << 16);
                                nFileRecoordNo += (byteSortPathFileList[nSubSortPathFileListPos + 1 + 3] << 24);
                                if (byteFileDriveID != byteFolderDriveID || nFileRecoordNo != nFolderRecordNo) {
                                    clsLogger.WriteLog(LogLevel.WARNING, "パス順ソートファイルリスト 親フォルダドライブID／レコード番号不一致 : " + byteFolderDriveID.ToString() + "." + nFolderRecordNo.ToString() + "  " + byteFileDriveID.ToString() + "." + nFileRecoordNo.ToString());
                                } else {
                                    // Bytes 9-12 of the block hold how many file entries follow;
                                    // the entries start at byte 13, 5 bytes each (drive ID plus
                                    // record number). For example, entry 2 starts at block + 13 +
                                    // 10 = block + 23.
                                    int nSubSortPathFileListLen = byteSortPathFileList[nSubSortPathFileListPos + 9];
                                    nSubSortPathFileListLen += (byteSortPathFileList[nSubSortPathFileListPos + 9 + 1] << 8);
                                    nSubSortPathFileListLen += (byteSortPathFileList[nSubSortPathFileListPos + 9 + 2] << 16);
                                    nSubSortPathFileListLen += (byteSortPathFileList[nSubSortPathFileListPos + 9 + 3] << 24);
                                    for (int j = 0; j < nSubSortPathFileListLen; j++) {
                                        byteMatchDriveID = byteSortPathFileList[nSubSortPathFileListPos + 13 + 5 * j];
                                        if (dicFileMftRecordNoList.ContainsKey(byteMatchDriveID)) {
                                            nMatchRecordNo = byteSortPathFileList[nSubSortPathFileListPos + 13 + 5 * j + 1];
                                            nMatchRecordNo += (byteSortPathFileList[nSubSortPathFileListPos + 13 + 5 * j + 1 + 1] << 8);
                                            nMatchRecordNo += (byteSortPathFileList[nSubSortPathFileListPos + 13 + 5 * j + 1 + 2] << 16);
                                            nMatchRecordNo += (byteSortPathFileList[nSubSortPathFileListPos + 13 + 5 * j + 1 + 3] << 24);
                                            // Only files whose drive and record number are in the
                                            // requested sets are written to the result.
                                            if (dicFileMftRecordNoList[byteMatchDriveID].Contains(nMatchRecordNo)) {
                                                //ドライブID,MFTレコード番号が一致した場合
                                                if (byteResultBuf.Length <= (nMatchTopDataLen + 10)) {
                                                    // Grows by 1,000,000 bytes past the filled length;
                                                    // since the test uses <=, it also fires when the
                                                    // last expected record would exactly fill the
                                                    // buffer.
                                                    int tempExtendSize = nMatchTopDataLen + 1000000;
                                                    clsLogger.WriteLog(LogLevel.INFORMATION, "パス順ソートファイルリストマッチング 検索結果格納領域サイズ拡張 : " + byteResultBuf.Length.ToString() + "バイト→" + tempExtendSize.ToString() + "バイト");
                                                    Array.Resize(ref byteResultBuf, tempExtendSize);
                                                }
                                                // The result record gets the file's drive ID, the
                                                // parent record number copied from the block header
                                                // at block + 1, and the file's record number at
                                                // offset 5; byte 9 stays zero.
                                                byteResultBuf[nMatchTopDataLen] = byteMatchDriveID;
                                                Array.Copy(byteSortPathFileList, nSubSortPathFileListPos + 1, byteResultBuf, nMatchTopDataLen + 1, 4);
                                                Array.Copy(byteSortPathFileList, nSubSortPathFileListPos + 13 + 5 * j + 1, byteResultBuf, nMatchTopDataLen + 5, 4);
                                                nMatchTopDataLen += 10;
                                                nMatchFileCount++;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Any difference from the expected total is logged; more matches than expected
                // lead to no further action.
                if (nMatchFileCount != nMatchFileTopCount) {
                    clsLogger.WriteLog(LogLevel.WARNING, "パス順ソートファイルリストマッチング件数不整合発生 : 抽出件数=" + nMatchFileTopCount.ToString() + "件  マッチング件数=" + nMatchFileCount.ToString() + "件");
                    if (nMatchFileCount < nMatchFileTopCount) {
                        int nTempMatchFileCount = nMatchFileCount;
                        // When fewer files were found, AddUnregisteredRecord gets the buffer, the
                        // filled length and the count by reference; if it returns false, the count
                        // is reset to its value before the call.
                        if (AddUnregisteredRecord(dicFileMftRecordNoList, ref byteResultBuf, ref nMatchTopDataLen, ref nMatchFileCount) == false) {
                            clsLogger.WriteLog(LogLevel.WARNING, "パス順ソートフォルダリストマッチング 未登録レコード追加エラー");
                            nMatchFileCount = nTempMatchFileCount;
                        }
                    }
                }

            } catch (Exception ex) {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                return -1;
            }

            // Only the count is returned; each record written here takes 10 bytes, so the filled
            // part of the buffer is count × 10 bytes, and the buffer's Length is usually larger.
            return nMatchFileCount;
        }


        /// <summary>
        /// ファイル名順ソートファイルリストマッチングメソッド
        /// </summary>
        /// <param name="dicFileMftRecordNoList">マッチング対象ファイルMFTレコード番号辞書（キー：ドライブID）</param>
        /// <param name="dicMatchMultiFileNameMftRecordNoList">ファイル名マッチング結果ファイルのマルチファイル名MFTレコード番号辞書（キー1：ドライブID、値：ファイル名インデックスのハッシュセット）</param>
        /// <param name="byteResultBuf">マッチング結果バッファ</param>
        /// <returns>int型 -1=異常、0以上=マッチング件数</returns>
        private int MatchNameSortFileList(Dictionary<byte, SortedSet<int>> dicFileMftRecordNoList, Dictionary<byte, Dictionary<int, HashSet<byte>>> dicMatchMultiFileNameMftRecordNoList, ref byte[] byteResultBuf) {

            int nMatchFileCount = 0;
            //
            try {

                // The expected total counts each requested normal name once plus each requested
                // multi-name index, since every extra name of a file has its own entry in the
                // name-sorted list.
                int nMatchFileTopCount = 0;
                foreach (byte byteDriveID in dicFileMftRecordNoList.Keys) {
                    nMatchFileTopCount += dicFileMftRecordNoList[byteDriveID].Count;
                }
                // Flat set of all multi-name record numbers across drives, used as a quick first
                // test before the per-drive dictionary lookups.
                HashSet<int> hashSetTargetFileMftRecordNo = new HashSet<int>();
                foreach (byte byteDriveID in dicMatchMultiFileNameMftRecordNoList.Keys) {
                    foreach (int nFileMftRecordNo in dicMatchMultiFileNameMftRecordNoList[byteDriveID].Keys) {
                        hashSetTargetFileMftRecordNo.Add(nFileMftRecordNo);
                        nMatchFileTopCount += dicMatchMultiFileNameMftRecordNoList[byteDriveID][nFileMftRecordNo].Count;
                    }
                }
                //
                byteResultBuf = new byte[1000000];
                // Filled length of the result buffer; it and every buffer size used below stay
                // multiples of 10, so when Length > this length there are always at least 10 free
                // bytes for a record.
                int nMatchTopDataLen = 0;
                //
                int nFileFuzzyHeadCodePos = 0;
                ulong nFileFuzzyHead = 0;
                int nMatchCount = 0;
                //
                byte byteMatchDriveID = 0;
                int nMatchRecordNo = 0;
                byte byteMultiFileNameIndex = 0;
                //
                //ファイル名順ソートファイルリスト突合を行う
                //見出しが一致したﾌｧｲﾙ名順ｿｰﾄﾃﾞｰﾀと見出しを一致させたデータを１件ずつ順番に処理する
                foreach (ulong nFuzzyFileNameHeadCode in nFuzzyFileNameHeadCodeList) {
                    // Head codes are visited in list order, so results come out in name-sorted
                    // group order; a code with no stored position is logged and skipped.
                    if (dicFuzzyFileNameHeadCodePosList.ContainsKey(nFuzzyFileNameHeadCode) == false) {
                        clsLogger.WriteLog(LogLevel.WARNING, "あいまい検索ファイル名見出し別格納位置取得エラー : 0x" + nFuzzyFileNameHeadCode.ToString("X"));
                        continue;
                    }
                    // Each group starts with its 8-byte head code, low byte first, which must
                    // equal the code used to find it; otherwise the stored position is stale and
                    // the group is skipped.
                    nFileFuzzyHeadCodePos = dicFuzzyFileNameHeadCodePosList[nFuzzyFileNameHeadCode];
                    nFileFuzzyHead = byteSortFileNameList[nFileFuzzyHeadCodePos];
                    nFileFuzzyHead += (((ulong)byteSortFileNameList[nFileFuzzyHeadCodePos + 1]) << 8);
                    nFileFuzzyHead += (((ulong)byteSortFileNameList[nFileFuzzyHeadCodePos + 2]) << 16);
                    nFileFuzzyHead += (((ulong)byteSortFileNameList[nFileFuzzyHeadCodePos + 3]) << 24);
                    nFileFuzzyHead += (((ulong)byteSortFileNameList[nFileFuzzyHeadCodePos + 4]) << 32);
                    nFileFuzzyHead += (((ulong)byteSortFileNameList[nFileFuzzyHeadCodePos + 5]) << 40);
                    nFileFuzzyHead += (((ulong)byteSortFileNameList[nFileFuzzyHeadCodePos + 6]) << 48);
                    nFileFuzzyHead += (((ulong)byteSortFileNameList[nFileFuzzyHeadCodePos + 7]) << 56);
                    if (nFileFuzzyHead != nFuzzyFileNameHeadCode) {
                        clsLogger.WriteLog(LogLevel.WARNING, "あいまい検索ファイル名見出し不一致 : あいまい検索ファイル名見出し別格納位置=0x" + nFuzzyFileNameHeadCode.ToString("X") + "  ファイル名順ソートファイルリスト=0x" + nFileFuzzyHead.ToString("X"));
                    } else {
                        //見出しが正しく取得できた場合
                        nMatchCount = byteSortFileNameList[nFileFuzzyHeadCodePos + 12];
                        // Bytes 12-15 of the group hold its entry count; bytes 8-11 are not used
                        // here.
                        nMatchCount += byteSortFileNameList[nFileFuzzyHeadCodePos + 12 + 1] << 8;
                        nMatchCount += byteSortFileNameList[nFileFuzzyHeadCodePos + 12 + 2] << 16;
                        nMatchCount += byteSortFileNameList[nFileFuzzyHeadCodePos + 12 + 3] << 24;
                        if (nMatchCount > 0) {
                            for (int j = 0; j < nMatchCount; j++) {
                                // Entries start at byte 16 and take 10 bytes each in the same
                                // layout as the result records, the record number sitting at entry
                                // offset 5. The size check only logs; it does not skip the entry.
                                if (byteSortFileNameList.Length < (nFileFuzzyHeadCodePos + (8 + 4 + 4) + (1 + 4 + 4 + 1) * j + (1 + 4) + 3)) {
                                    clsLogger.WriteLog(LogLevel.WARNING, "ファイル名順ソートファイルリストマッチング レコード番号位置不正");
                                }
                                // For example, entry j = 2 starts at group + 16 + 20 = group + 36,
                                // and its record number is read from group + 41 to group + 44.
                                byteMatchDriveID = byteSortFileNameList[nFileFuzzyHeadCodePos + (8 + 4 + 4) + (1 + 4 + 4 + 1) * j];
                                nMatchRecordNo = byteSortFileNameList[nFileFuzzyHeadCodePos + (8 + 4 + 4) + (1 + 4 + 4 + 1) * j + (1 + 4)];
                                nMatchRecordNo += byteSortFileNameList[nFileFuzzyHeadCodePos + (8 + 4 + 4) + (1 + 4 + 4 + 1) * j + (1 + 4) + 1] << 8;
                                nMatchRecordNo += byteSortFileNameList[nFileFuzzyHeadCodePos + (8 + 4 + 4) + (1 + 4 + 4 + 1) * j + (1 + 4) + 2] << 16;
                                nMatchRecordNo += byteSortFileNameList[nFileFuzzyHeadCodePos + (8 + 4 + 4) + (1 + 4 + 4 + 1) * j + (1 + 4) + 3] << 24;
                                byteMultiFileNameIndex = byteSortFileNameList[nFileFuzzyHeadCodePos + (8 + 4 + 4) + (1 + 4 + 4 + 1) * j + (1 + 4 + 4)];
                                // Index 0 entries match on drive and record number only; other
                                // entries must also match the exact name index requested for that
                                // file.
                                if (byteMultiFileNameIndex == 0x00) {
                                    //通常ファイル名を格納する場合
                                    if (dicFileMftRecordNoList.ContainsKey(byteMatchDriveID) && dicFileMftRecordNoList[byteMatchDriveID].Contains(nMatchRecordNo)) {
                                        //ドライブID,MFTレコード番号が一致した場合
                                        if (byteResultBuf.Length <= nMatchTopDataLen) {
                                            // Normal-name growth makes the buffer about twice the
                                            // filled length plus 1,000,000 bytes; for example, at
                                            // 1,000,000 bytes filled the new size is 3,000,000.
                                            int tempExtendSize = nMatchTopDataLen + nMatchTopDataLen + 1000000;
                                            clsLogger.WriteLog(LogLevel.INFORMATION, "ファイル名順ソートファイルリストマッチング 検索結果格納領域サイズ拡張 : " + byteResultBuf.Length.ToString() + "バイト→" + tempExtendSize.ToString() + "バイト");
                                            Array.Resize(ref byteResultBuf, tempExtendSize);
                                        }
                                        // The whole 10-byte entry is copied, so each result
                                        // carries its parent record number and name index as
                                        // stored in the list.
                                        Array.Copy(byteSortFileNameList, nFileFuzzyHeadCodePos + (8 + 4 + 4) + (1 + 4 + 4 + 1) * j, byteResultBuf, nMatchTopDataLen, 1 + 4 + 4 + 1);
                                        nMatchTopDataLen += (1 + 4 + 4 + 1);
                                        nMatchFileCount++;
                                    }
                                } else {
                                    if (hashSetTargetFileMftRecordNo.Contains(nMatchRecordNo) && dicMatchMultiFileNameMftRecordNoList.ContainsKey(byteMatchDriveID) && dicMatchMultiFileNameMftRecordNoList[byteMatchDriveID].ContainsKey(nMatchRecordNo) && dicMatchMultiFileNameMftRecordNoList[byteMatchDriveID][nMatchRecordNo].Contains(byteMultiFileNameIndex)) {
                                        //ドライブID,MFTレコード番号,マルチファイル名インデックスが一致した場合
                                        if (byteResultBuf.Length <= nMatchTopDataLen) {
                                            // Multi-name growth adds only 1,000,000 bytes to the
                                            // filled length.
                                            int tempExtendSize = nMatchTopDataLen + 1000000;
                                            clsLogger.WriteLog(LogLevel.WARNING, "ファイル名順ソートファイルリストマッチング 検索結果格納領域サイズ拡張 : " + byteResultBuf.Length.ToString() + "バイト→" + tempExtendSize.ToString() + "バイト");
                                            Array.Resize(ref byteResultBuf, tempExtendSize);
                                        }
                                        Array.Copy(byteSortFileNameList, nFileFuzzyHeadCodePos + (8 + 4 + 4) + (1 + 4 + 4 + 1) * j, byteResultBuf, nMatchTopDataLen, 1 + 4 + 4 + 1);
                                        nMatchTopDataLen += (1 + 4 + 4 + 1);
                                        nMatchFileCount++;
                                    }
                                }
                            }
                        }
                    }
                }
                // The set is needed only for the scan above and is emptied before the count check.
                hashSetTargetFileMftRecordNo.Clear();

                // Same reconciliation as in the path-sorted match: the difference is logged, and
                // only a shortfall is handed to AddUnregisteredRecord, with the count reset if
                // that call returns false.
                if (nMatchFileCount != nMatchFileTopCount) {
                    clsLogger.WriteLog(LogLevel.WARNING, "ファイル名順ソートファイルリストマッチング件数不整合発生 : 抽出件数=" + nMatchFileTopCount.ToString() + "件  マッチング件数=" + nMatchFileCount.ToString() + "件");
                    if (nMatchFileCount < nMatchFileTopCount) {
                        int nTempMatchFileCount = nMatchFileCount;
                        if (AddUnregisteredRecord(dicFileMftRecordNoList, ref byteResultBuf, ref nMatchTopDataLen, ref nMatchFileCount) == false) {
                            clsLogger.WriteLog(LogLevel.WARNING, "ファイル名順ソートファイルリストマッチング 未登録レコード追加エラー");
                            nMatchFileCount = nTempMatchFileCount;
                        }
                    }
                }

                // GetTotalMemory(true) runs a garbage collection before measuring, so the log
                // shows memory use before and after that collection.
                clsLogger.WriteLog(LogLevel.LOG, "ガベージコレクション実行（ファイル名順ソートファイルリストマッチング完了） メモリ使用量:" + string.Format("{0:#,0}", GC.GetTotalMemory(false)) + "→" + string.Format("{0:#,0}", GC.GetTotalMemory(true)) + " byte");

            } catch (Exception ex) {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                return -1;
            }

            // As in the path-sorted match, callers get only the record count and must take count ×
            // 10 as the used part of the buffer.
            return nMatchFileCount;
        }

    }
}
