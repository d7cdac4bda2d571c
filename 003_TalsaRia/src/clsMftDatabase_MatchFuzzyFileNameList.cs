/*
 * Narrows sets of MFT record numbers for a search on one drive: it matches a regular expression
 * against the hex text of fuzzy file names, drops results that the folder check marks or that
 * never appear in the sorted file-name list, and separates records that carry several file names.
 * The fuzzy match first checks the drive's in-memory update information in parallel, splitting the
 * candidates into one chunk per processor. Records the update information does not know are then
 * handed to the database file search, and both result sets are merged. The remaining methods read
 * the per-record multi-name dictionary kept for each drive. Every method catches its own
 * exceptions, logs them with a stack trace and reports failure through its return value.
 */
using common;
using TorriLia;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace TalsaRia
{
    /// <summary>
    /// DB処理クラス
    /// </summary>
    public partial class clsMftDatabase
    {
        #region メソッド

        /// <summary>
        /// あいまいファイル名リスト検索処理
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="sSearchHexString">検索条件</param>
        /// <param name="sortedSetMftRecordNoList">MFTレコード番号リスト</param>
        /// <returns>MFTレコード番号リスト</returns>
        private int MatchFuzzyFileNameListFunction(byte byteDriveID, string sSearchHexString, ref SortedSet<int> sortedSetMftRecordNoList)
        {
            // Returns the number of matching records left in sortedSetMftRecordNoList, 0 at once
            // when the set is null or empty, and -1 on an exception. On success the set passed by
            // ref holds the result. When update information exists for the drive, the caller's set
            // is cleared and refilled in place. It may also be replaced by a new empty set if the
            // database file search fails.
            try
            {
                //--------------------------------------------
                // 対象件数0件チェック
                if (sortedSetMftRecordNoList == null || sortedSetMftRecordNoList.Count <= 0) return 0;
                //--------------------------------------------
                // 抽出MFTレコード格納情報ファイル検索件数
                clsLogger.WriteLog(LogLevel.DEBUG, "あいまい検索ファイル名リスト判定件数=" + sortedSetMftRecordNoList.Count.ToString());

                // The pattern is applied to hex text, not to the file name itself, so
                // sSearchHexString must be written against the hex form made from the fuzzy
                // file-name bytes. It is compiled once here and shared by all worker threads.
                Regex regexSearchWord = new Regex(sSearchHexString, RegexOptions.Compiled);
                // Collects records matched from the update information; it is merged into the
                // final result after the database file search, so those records are not sent to
                // that search.
                SortedSet<int> sortedSetContainMftRecordNoList = new SortedSet<int>();

                //--------------------------------------------
                // 更新ファイル情報判定
                if (this.updateFileInfo != null && this.updateFileInfo.ContainsKey(byteDriveID) == true)
                {
                    //--------------------------------------------
                    // スレッド値読込数設定
                    int nThreadMax = Environment.ProcessorCount;  // プロセッサ数

                    // プロセッサ数0判定
                    if (nThreadMax < 1) nThreadMax = 1;

                    //--------------------------------------------
                    // スレッド別読込件数設定
                    int nReadFileDataThreadReadXMLCountMax = 0; // スレッド別読込件数
                    // With fewer candidates than processors, the chunk size starts at the
                    // processor count and is then cut to the candidate count below, so every
                    // candidate lands in slot 0. Otherwise the size is count / processors + 1.
                    // Example: 100 candidates on 8 processors give 100 / 8 + 1 = 13, so slots 0 to
                    // 6 get 13 each (91) and slot 7 gets the last 9. The +1 keeps the number of
                    // chunks at or below the processor count.
                    if ( nThreadMax > sortedSetMftRecordNoList.Count )
                    {
                        nReadFileDataThreadReadXMLCountMax = nThreadMax;
                    }
                    else
                    {
                        nReadFileDataThreadReadXMLCountMax = ( sortedSetMftRecordNoList.Count / nThreadMax ) + 1;
                    }
                    
                    // 全体件数超過判定
                    if ( nReadFileDataThreadReadXMLCountMax > sortedSetMftRecordNoList.Count )
                        nReadFileDataThreadReadXMLCountMax = sortedSetMftRecordNoList.Count;

                    //--------------------------------------------
                    // スレッド値設定
                    clsMatchUpdateFileNameThreadValue[] updateThreadValue = new clsMatchUpdateFileNameThreadValue[nThreadMax];

                    // Index of the slot being filled; slots past the last used one stay null, and
                    // their threads return at once.
                    int nThreadNoMax = 0;
                    SortedSet<int> sortedSetMftRecordNo = new SortedSet<int>();
                    // SortedSet enumerates in ascending order, so each slot receives a contiguous
                    // ascending run of record numbers.
                    foreach (int nWorkMftRecordNo in sortedSetMftRecordNoList)
                    {
                        sortedSetMftRecordNo.Add(nWorkMftRecordNo);
                        if (sortedSetMftRecordNo.Count >= nReadFileDataThreadReadXMLCountMax)
                        {
                            // A slot object is created only for a slot that receives a chunk,
                            // which is how a thread can find its slot null and stop.
                            if (updateThreadValue[nThreadNoMax] == null) updateThreadValue[nThreadNoMax] = new clsMatchUpdateFileNameThreadValue();

                            // ToArray copies the collected numbers into a new array, so the
                            // working set can be cleared and reused for the next chunk right
                            // after.
                            updateThreadValue[nThreadNoMax].nCheckMftRecordNoList = sortedSetMftRecordNo.ToArray();

                            sortedSetMftRecordNo.Clear();
                            nThreadNoMax++;
                            // Keeps the index inside the array. With the chunk size above, no
                            // candidates remain by the time the index would pass the last slot, so
                            // this clamp never causes a stored chunk to be overwritten.
                            if (nThreadNoMax >= updateThreadValue.Length) nThreadNoMax = updateThreadValue.Length - 1;
                        }
                    }

                    // 残りを格納
                    if (sortedSetMftRecordNo.Count > 0 )
                    {
                        // Leftover candidates that did not fill a whole chunk go to the current
                        // slot, which is the next unused one.
                        if (updateThreadValue[nThreadNoMax] == null) updateThreadValue[nThreadNoMax] = new clsMatchUpdateFileNameThreadValue();
                        updateThreadValue[nThreadNoMax].nCheckMftRecordNoList = sortedSetMftRecordNo.ToArray();
                    }

                    // Logs the array length, which is the processor count, not the number of
                    // filled slots.
                    clsLogger.WriteLog(LogLevel.DEBUG, "更新ファイル情報判定スレッド値設定 : " + updateThreadValue.Length.ToString() + "件");

                    //--------------------------------------------
                    // スレッド起動
                    Parallel.For(0, nThreadMax, (nThreadNo) =>
                    {
                        // There is one call per slot index, and each call writes only to its own
                        // slot, so threads do not write to shared data; their boolean results are
                        // not examined. Parallel.For returns only after every iteration has
                        // finished, so all slots are complete before the results are read below.
                        this.MatchUpdateFileNameThread(nThreadNo, regexSearchWord, byteDriveID, ref updateThreadValue);
                    });
                    //--------------------------------------------
                    // 渡されたMFTレコード番号リスト消去
                    sortedSetMftRecordNoList.Clear();


                    //--------------------------------------------
                    // スレッド結果格納
                    for (int nWorkThreadNo = 0; nWorkThreadNo < nThreadMax; nWorkThreadNo++)
                    {
                        // The caller's set was cleared just above and is refilled here with only
                        // the records the update information did not know. Records it marks as
                        // deleted end up in neither set, so they drop out of the result.
                        if (updateThreadValue[nWorkThreadNo] != null)
                        {
                            // Null result sets come from threads whose chunk was null or empty.
                            if (updateThreadValue[nWorkThreadNo].sortedSetContainMftRecordNoList != null && updateThreadValue[nWorkThreadNo].sortedSetContainMftRecordNoList.Count > 0)
                            {
                                // 一致MFTレコード番号リストを結果にセット
                                sortedSetContainMftRecordNoList.UnionWith(updateThreadValue[nWorkThreadNo].sortedSetContainMftRecordNoList);
                            }
                            // 未該当MFTレコード番号リスト判定
                            if (updateThreadValue[nWorkThreadNo].sortedSetUnmatchMftRecordNoList != null && updateThreadValue[nWorkThreadNo].sortedSetUnmatchMftRecordNoList.Count > 0)
                            {
                                //--------------------------------------------
                                // 渡されたMFTレコード番号リスト格納
                                sortedSetMftRecordNoList.UnionWith(updateThreadValue[nWorkThreadNo].sortedSetUnmatchMftRecordNoList);
                            }
                        }
                    }

                    clsLogger.WriteLog(LogLevel.DEBUG, "更新ファイル情報判定スレッド結果結合 : 更新ファイル情報一致MFTレコード番号リスト=" + sortedSetContainMftRecordNoList.Count.ToString() + "件  MFTレコード格納情報ファイル判定対象リスト=" + sortedSetMftRecordNoList.Count.ToString() + "件");
                }

                //--------------------------------------------
                // データベースファイル（ファイル名リスト）検索
                int nReturn = this.databaseFile.MatchFuzzyFileNameList(byteDriveID, sSearchHexString, ref sortedSetMftRecordNoList);
                // A negative return is treated as a failure of the database file search. Its
                // output is discarded by replacing the set with a new empty one, so only the
                // update-information matches survive.
                if ( nReturn < 0 )
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "MFTレコード格納情報ファイル判定エラー : " + nReturn.ToString());
                    sortedSetMftRecordNoList = new SortedSet<int>();
                }
                else
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "MFTレコード格納情報ファイル判定 抽出結果件数=" + sortedSetMftRecordNoList.Count.ToString());
                }


                //--------------------------------------------
                // 抽出結果格納
                sortedSetMftRecordNoList.UnionWith(sortedSetContainMftRecordNoList);

                // The count is taken from the merged set; for example, 3 update-information
                // matches and 5 database matches, with no number in both, give 8.
                return sortedSetMftRecordNoList.Count;
            }
            catch (Exception e)
            {
                // StackTrace(false) captures the current call stack without file and line
                // information; it is logged after the exception text.
                StackTrace stackTrace = new StackTrace(false);
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : "+ e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + stackTrace.ToString());
                return -1;
            }
        }

        /// <summary>
        /// 更新ファイル情報判定スレッド
        /// </summary>
        /// <param name="nThreadNo">スレッド番号</param>
        /// <param name="regexSearchWord">検索条件</param>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="threadValue">スレッド情報SortedDictionary</param>
        /// <returns>実行結果</returns>
        private bool MatchUpdateFileNameThread(int nThreadNo, Regex regexSearchWord, byte byteDriveID, ref clsMatchUpdateFileNameThreadValue[] threadValue)
        {
            // Runs on a worker thread for one slot, sorting every record in the slot's array into
            // the slot's match set or unmatch set. Records the update information marks as deleted
            // go into neither set. The loop position, current record number, hex buffer and
            // character index are kept in the slot rather than in locals, so each thread works on
            // its own copy. Returns true unless an exception occurs.
            try
            {
                clsLogger.WriteLog(LogLevel.DEBUG, "更新ファイル情報判定（マルチスレッド） : スレッド番号=" + nThreadNo.ToString());

                // スレッド情報null判定
                if (threadValue[nThreadNo] == null) return true;

                // null、0件判定
                if (threadValue[nThreadNo].nCheckMftRecordNoList == null || threadValue[nThreadNo].nCheckMftRecordNoList.Length == 0)
                {
                    // Nulling both result sets tells the merge step there is nothing to take from
                    // this slot.
                    threadValue[nThreadNo].sortedSetContainMftRecordNoList = null;
                    threadValue[nThreadNo].sortedSetUnmatchMftRecordNoList = null;
                    return true;
                }

                //--------------------------------------------
                // 更新ファイル情報判定
                threadValue[nThreadNo].nWorkCheckPos = 0;
                // A record not in the drive's update dictionary goes to the unmatch set for the
                // database file search. A present, non-deleted record matches when the pattern is
                // null or empty, or when its fuzzy name bytes satisfy the pattern after being
                // turned into hex text one byte at a time through the hex table. A present record
                // with a null fuzzy name is neither matched nor passed on. Adds go straight into
                // the slot's two result sets, so both must exist for a non-empty chunk.
                while (threadValue[nThreadNo].nWorkCheckPos < threadValue[nThreadNo].nCheckMftRecordNoList.Length)
                {
                    //--------------------------------------------
                    // MFTレコード番号取得
                    threadValue[nThreadNo].nMftRecordNo = threadValue[nThreadNo].nCheckMftRecordNoList[threadValue[nThreadNo].nWorkCheckPos];

                    //--------------------------------------------
                    // 更新ファイル情報管理値Dictionary未該当判定
                    if (this.updateFileInfo[byteDriveID].dicUpdateFileInfoValueList.ContainsKey(threadValue[nThreadNo].nMftRecordNo) == false)
                    {
                        // 未該当格納
                        threadValue[nThreadNo].sortedSetUnmatchMftRecordNoList.Add(threadValue[nThreadNo].nMftRecordNo);
                    }
                    else
                    {
                        // 削除フラグ判定
                        if (this.updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[threadValue[nThreadNo].nMftRecordNo].bDeleteFlag == false)
                        {
                            // 検索文字列 無し判定
                            if (regexSearchWord == null || string.IsNullOrEmpty(regexSearchWord.ToString()))
                            {
                                // MFTレコード番号格納
                                threadValue[nThreadNo].sortedSetContainMftRecordNoList.Add(threadValue[nThreadNo].nMftRecordNo);
                            }
                            else
                            {
                                // 更新ファイル情報判定
                                if(this.updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[threadValue[nThreadNo].nMftRecordNo].byteFuzzyFileName != null)
                                {
                                    // ファイル名16進文字列変換
                                    threadValue[nThreadNo].sbWorkHexString = new StringBuilder();
                                    for (threadValue[nThreadNo].nCharPos = 0; threadValue[nThreadNo].nCharPos < this.updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[threadValue[nThreadNo].nMftRecordNo].byteFuzzyFileName.Length; threadValue[nThreadNo].nCharPos++)
                                    {
                                        threadValue[nThreadNo].sbWorkHexString.Append(clsByteControl.HEX_STRING_TABLE[this.updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[threadValue[nThreadNo].nMftRecordNo].byteFuzzyFileName[threadValue[nThreadNo].nCharPos]]);
                                    }

                                    // 判定
                                    if (regexSearchWord.IsMatch(threadValue[nThreadNo].sbWorkHexString.ToString()) == true)
                                    {
                                        // MFTレコード番号格納
                                        threadValue[nThreadNo].sortedSetContainMftRecordNoList.Add(threadValue[nThreadNo].nMftRecordNo);
                                    }
                                }
                            }
                        }
                    }

                    // 次の位置へ
                    threadValue[nThreadNo].nWorkCheckPos++;
                }

                return true;
            }
            catch (Exception e)
            {
                StackTrace stackTrace = new StackTrace(false);
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;
            }
        }


        /// <summary>
        /// 対象外ファイル除外処理
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="sortedSetMftRecordNoList">検索結果一覧</param>
        /// <param name="listIgnoreFolderMftRecordNo">対象外フォルダListクラス</param>
        /// <param name="listResultContainFolder">対象フォルダListクラス</param>
        /// <param name="listResultIgnoreFolder">未登録フォルダListクラス</param>
        /// <param name="ctsSearchCancel">検索キャンセル</param>
        /// <returns>実行結果</returns>
        private bool ExtractIgnoreFileFunction(byte byteDriveID, ref SortedSet<int> sortedSetMftRecordNoList, Dictionary<byte, SortedSet<int>> listIgnoreFolderMftRecordNo, ref Dictionary<byte, SortedSet<int>> listResultContainFolder, ref Dictionary<byte, SortedSet<int>> listResultIgnoreFolder, ref CancellationTokenSource ctsSearchCancel)
        {
            // Removes, in place, every record for which ContainIgnoreFolderFunction returns true
            // on any of its file-name entries, and every record that never appears in the sorted
            // file-name list. Returns true with the set unchanged when the drive or its folder
            // information is not loaded. Cancellation and count errors return false before any
            // removal, leaving the set as it was.
            try
            {
                //--------------------------------------------
                // ドライブデータ判定
                if (this.mftDataValue.ContainsKey(byteDriveID) == false)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "対象外ファイル除外 ドライブデータ未登録 : " + byteDriveID.ToString());
                    return true;
                }

                // フォルダ情報判定
                if (this.mftDataValue[byteDriveID].dicFolderInfo == null)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "対象外ファイル除外 フォルダ情報未登録 : " + byteDriveID.ToString());
                    return true;
                }

                //--------------------------------------------
                // 親フォルダ未登録ディクショナリ作成
                SortedSet<int> sortedSetNoParentsList = new SortedSet<int>();
                // Starts as a copy of all candidates; each candidate met in the scan is taken out.
                // Whatever remains afterward is logged and removed as having no registered parent
                // folder.
                foreach (int nWorkMftRecordNo in sortedSetMftRecordNoList)
                {
                    sortedSetNoParentsList.Add(nWorkMftRecordNo);
                }

                //--------------------------------------------
                // ファイル名順ソートファイル名リスト走査
                clsLogger.WriteLog(LogLevel.DEBUG, "対象外ファイル除外 ファイル名順ソートファイル名リスト走査開始 : " + byteDriveID.ToString());

                SortedSet<int> sortedSetIgnoreMftRecordNoList = new SortedSet<int>();
                // Each key maps to an offset into byteSortFileNameList where one block starts.
                // Every block is scanned in full, and cancellation is checked once per block. Key
                // order does not affect the result, since findings go into sets.
                foreach (UInt64 nWorkKey in this.dicFuzzyFileNameHeadCodePosList.Keys)
                {
                    //--------------------------------------------
                    // キャンセルボタン押下判定
                    if (ctsSearchCancel.Token.IsCancellationRequested == true)
                        return false;

                    // 32bit のBTree管理位置を取得
                    int nFuzzyFileNameListPos = this.dicFuzzyFileNameHeadCodePosList[nWorkKey];

                    // 16進文字列の格納件数
                    int nStringCount = this.byteSortFileNameList[nFuzzyFileNameListPos + 0x8];
                    // Reads a little-endian 32-bit value at +0x8 of the block, byte by byte; a set
                    // top bit makes the int negative, which is rejected below. Example: bytes 05
                    // 01 00 00 give 5 + (1 << 8) = 261.
                    nStringCount += (this.byteSortFileNameList[nFuzzyFileNameListPos + 0x8 + 1] << 8);
                    nStringCount += (this.byteSortFileNameList[nFuzzyFileNameListPos + 0x8 + 2] << 16);
                    nStringCount += (this.byteSortFileNameList[nFuzzyFileNameListPos + 0x8 + 3] << 24);

                    // This count is only validated; the entry loop below is driven by the second
                    // count at +0xC.
                    if (nStringCount < 0)
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "格納件数エラー : " + nStringCount.ToString() + "  読み込み位置=" + nFuzzyFileNameListPos.ToString());
                        return false;
                    }

                    // 16進文字列の件数格納
                    int nStringMax = this.byteSortFileNameList[nFuzzyFileNameListPos + 0xc];
                    // The same little-endian read at +0xC gives the number of 10-byte entries that
                    // follow the block's first 0x10 bytes.
                    nStringMax += (this.byteSortFileNameList[nFuzzyFileNameListPos + 0xc + 1] << 8);
                    nStringMax += (this.byteSortFileNameList[nFuzzyFileNameListPos + 0xc + 2] << 16);
                    nStringMax += (this.byteSortFileNameList[nFuzzyFileNameListPos + 0xc + 3] << 24);

                    if (nStringMax < 0)
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "件数エラー : " + nStringMax.ToString() + "  読み込み位置=" + nFuzzyFileNameListPos.ToString());
                        return false;
                    }

                    //--------------------------------------------
                    // 対象ファイル名16進文字列判定
                    for (int nWorkPos = 0; nWorkPos < nStringMax; nWorkPos++)
                    {
                        // 16進文字列格納位置
                        int nHexStringPos = this.byteSortFileNameList[nFuzzyFileNameListPos + 0x10 + (0xa * nWorkPos) + 0x1];
                        // Entries are 0xA bytes apart starting at +0x10. Within an entry, the hex
                        // string position is the 32-bit value at +1 and the record number is the
                        // one at +5; bytes +0 and +9 are not read here. Example: entry 2 starts at
                        // +0x10 + 0x14 = +0x24, so its record number is read from +0x29 to +0x2C.
                        nHexStringPos += (this.byteSortFileNameList[nFuzzyFileNameListPos + 0x10 + (0xa * nWorkPos) + 0x1 + 1] << 8);
                        nHexStringPos += (this.byteSortFileNameList[nFuzzyFileNameListPos + 0x10 + (0xa * nWorkPos) + 0x1 + 2] << 16);
                        nHexStringPos += (this.byteSortFileNameList[nFuzzyFileNameListPos + 0x10 + (0xa * nWorkPos) + 0x1 + 3] << 24);

                        // MFTレコード番号取得
                        int nWorkMftRecordNo = this.byteSortFileNameList[nFuzzyFileNameListPos + 0x10 + (0xa * nWorkPos) + 0x5];
                        nWorkMftRecordNo += (this.byteSortFileNameList[nFuzzyFileNameListPos + 0x10 + (0xa * nWorkPos) + 0x5 + 1] << 8);
                        nWorkMftRecordNo += (this.byteSortFileNameList[nFuzzyFileNameListPos + 0x10 + (0xa * nWorkPos) + 0x5 + 2] << 16);
                        nWorkMftRecordNo += (this.byteSortFileNameList[nFuzzyFileNameListPos + 0x10 + (0xa * nWorkPos) + 0x5 + 3] << 24);

                        // Entries for records outside the candidate set are ignored. A record with
                        // several entries is checked once per entry, and a true result from any of
                        // them excludes it.
                        if (sortedSetMftRecordNoList.Contains(nWorkMftRecordNo))
                        {
                            // 対象MFTレコードNoを除外対象とする
                            if(this.ContainIgnoreFolderFunction(byteDriveID, nHexStringPos, listIgnoreFolderMftRecordNo, ref listResultContainFolder, ref listResultIgnoreFolder))
                            {
                                sortedSetIgnoreMftRecordNoList.Add(nWorkMftRecordNo);
                            }

                            // 親フォルダ未登録ディクショナリ消去
                            if (sortedSetNoParentsList.Contains(nWorkMftRecordNo))
                                sortedSetNoParentsList.Remove(nWorkMftRecordNo);

                        }
                    }
                }

                //--------------------------------------------
                // ファイル名順ソートファイル名リスト走査
                clsLogger.WriteLog(LogLevel.DEBUG, "対象外ファイル除外 ファイル名順ソートファイル名リスト走査完了 : " + byteDriveID.ToString());

                //--------------------------------------------
                // 対象外一覧取得
                if (sortedSetIgnoreMftRecordNoList.Count > 0)
                {
                    //--------------------------------------------
                    // 除外
                    sortedSetMftRecordNoList.ExceptWith(sortedSetIgnoreMftRecordNoList);

                    clsLogger.WriteLog(LogLevel.DEBUG, "対象外フォルダ抽出 : " + sortedSetMftRecordNoList.Count.ToString() + "件  除外対象ファイル=" + sortedSetIgnoreMftRecordNoList.Count.ToString() + "件");
                    //--------------------------------------------
                    // 消去
                    if (sortedSetIgnoreMftRecordNoList != null)
                    {
                        // Clearing and nulling the local set only drops references; the removal
                        // has already been applied to the caller's set.
                        sortedSetIgnoreMftRecordNoList.Clear();
                        sortedSetIgnoreMftRecordNoList = null;
                    }
                }

                // 親フォルダ未登録データ判定
                if (sortedSetNoParentsList.Count > 0)
                {
                    //--------------------------------------------
                    // 親フォルダ未登録MFTレコード番号出力
                    foreach (int nFolderMftRecordNo in sortedSetNoParentsList)
                        clsLogger.WriteLog(LogLevel.DEBUG, "親フォルダ未登録MFTレコードを除外 : " + nFolderMftRecordNo.ToString());

                    //--------------------------------------------
                    // 除外
                    sortedSetMftRecordNoList.ExceptWith(sortedSetNoParentsList);

                    //--------------------------------------------
                    // 消去
                    if (sortedSetNoParentsList != null)
                    {
                        sortedSetNoParentsList.Clear();
                        sortedSetNoParentsList = null;
                    }
                }

                // The caller's set object has been reduced by both exclusion sets in place, not
                // replaced.
                return true;
            }
            catch (Exception e)
            {
                StackTrace stackTrace = new StackTrace(false);
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;
            }
        }

        /// <summary>
        /// 複数ファイル名情報取得
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nMftRecordNo">MFTレコード番号</param>
        /// <param name="multiFileInfoList">複数ファイル名情報List</param>
        /// <returns>実行結果</returns>
        private bool GetMultiFileInfoListFunction(byte byteDriveID, int nMftRecordNo, ref Dictionary<byte, clsMultiFileInfoValue> multiFileInfoList)
        {
            // Hands back the drive's stored per-name dictionary for one record, keyed by name
            // index. The caller receives the same dictionary object held in mftDataValue, so
            // changes to it change the stored data. Returns false, leaving multiFileInfoList
            // untouched, when the drive, its dictionary or the record is missing.
            try
            {
                //--------------------------------------------
                // 判定
                if (this.mftDataValue == null || this.mftDataValue.ContainsKey(byteDriveID) == false || this.mftDataValue[byteDriveID].dicMultiFileInfoList == null)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブデータ取得 : " + byteDriveID.ToString());
                    return false;
                }

                //--------------------------------------------
                // 判定
                if (this.mftDataValue[byteDriveID].dicMultiFileInfoList.ContainsKey(nMftRecordNo) == false)
                {
                    // SplitMultiFileNameMftRecordNoListFunction sorts records by this same key
                    // test, so records it placed in the multi-name set pass this check.
                    clsLogger.WriteLog(LogLevel.ERROR, "複数ファイル名情報未登録 : " + byteDriveID.ToString() + " MFTレコード番号=" + nMftRecordNo.ToString());
                    return false;
                }

                //--------------------------------------------
                // 対象ファイル名情報取得
                multiFileInfoList = this.mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo];

                return true;
            }
            catch (Exception e)
            {
                StackTrace stackTrace = new StackTrace(false);
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;
            }
        }


        /// <summary>
        /// 複数ファイル名情報取得
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nFileMftRecordNo">MFTレコード番号</param>
        /// <param name="byteMultiFileNameIndex">複数ファイル名情報 管理位置</param>
        /// <param name="nFileAttribute">ファイル属性</param>
        /// <param name="nCreateTime">作成日時</param>
        /// <param name="nUpdateTime">更新日時</param>
        /// <param name="nFileSize">ファイルサイズ</param>
        /// <param name="sFileName">ファイル名</param>
        /// <param name="byteFuzzyFileName">あいまい検索用ファイル名</param>
        /// <param name="nFuzzyFileNameBytes">あいまい検索用ファイル名バイト数</param>
        /// <returns>実行結果</returns>
        private bool GetMultiFileNameFunction(byte byteDriveID, int nFileMftRecordNo, byte byteMultiFileNameIndex, ref UInt16 nFileAttribute, ref UInt32 nCreateTime, ref UInt32 nUpdateTime, ref Int64 nFileSize, ref string sFileName, ref byte[] byteFuzzyFileName, ref int nFuzzyFileNameBytes)
        {
            // Copies out the attributes, times, size, name and fuzzy-name bytes of one name of a
            // record, chosen by byteMultiFileNameIndex. The ref outputs are written only after all
            // three lookups succeed, so a false return from a missing entry leaves the caller's
            // values as they were; an exception during the byte copy leaves the scalar outputs
            // already set.
            try
            {
                //--------------------------------------------
                // 判定
                if (this.mftDataValue == null || this.mftDataValue.ContainsKey(byteDriveID) == false || this.mftDataValue[byteDriveID].dicMultiFileInfoList == null)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブデータ取得 : " + byteDriveID.ToString());
                    return false;
                }

                //--------------------------------------------
                // 判定
                if (this.mftDataValue[byteDriveID].dicMultiFileInfoList.ContainsKey(nFileMftRecordNo) == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "複数ファイル名情報未登録 : " + byteDriveID.ToString() + " MFTレコード番号=" + nFileMftRecordNo.ToString());
                    return false;
                }

                //--------------------------------------------
                // 判定
                if (this.mftDataValue[byteDriveID].dicMultiFileInfoList[nFileMftRecordNo].ContainsKey(byteMultiFileNameIndex) == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "複数ファイル名情報未登録 : " + byteDriveID.ToString() + " MFTレコード番号=" + nFileMftRecordNo.ToString() + " 複数ファイル名情報インデックス=" + byteMultiFileNameIndex.ToString());
                    return false;
                }

                //--------------------------------------------
                // 対象ファイル名情報取得
                nFileAttribute = this.mftDataValue[byteDriveID].dicMultiFileInfoList[nFileMftRecordNo][byteMultiFileNameIndex].nFileAttribute;
                nCreateTime = this.mftDataValue[byteDriveID].dicMultiFileInfoList[nFileMftRecordNo][byteMultiFileNameIndex].nCreateTime;
                nUpdateTime = this.mftDataValue[byteDriveID].dicMultiFileInfoList[nFileMftRecordNo][byteMultiFileNameIndex].nUpdateTime;
                nFileSize = this.mftDataValue[byteDriveID].dicMultiFileInfoList[nFileMftRecordNo][byteMultiFileNameIndex].nFileSize;
                sFileName = this.mftDataValue[byteDriveID].dicMultiFileInfoList[nFileMftRecordNo][byteMultiFileNameIndex].sFileName;
                nFuzzyFileNameBytes = this.mftDataValue[byteDriveID].dicMultiFileInfoList[nFileMftRecordNo][byteMultiFileNameIndex].nFuzzyFileNameBytes;

                // The caller's buffer is reused when it is at least nFuzzyFileNameBytes long;
                // otherwise a new one of exactly that length is made. Only the first
                // nFuzzyFileNameBytes bytes are written, so the caller must use that count, not
                // the buffer length. Example: a 64-byte buffer and a 20-byte name keep the buffer,
                // and bytes 20 to 63 still hold what was there before.
                if (byteFuzzyFileName == null) byteFuzzyFileName = new byte[nFuzzyFileNameBytes];
                if (byteFuzzyFileName.Length < nFuzzyFileNameBytes) byteFuzzyFileName = new byte[nFuzzyFileNameBytes];
                // If the stored byte array is shorter than nFuzzyFileNameBytes, Array.Copy throws
                // and the method returns false through the catch.
                Array.Copy(this.mftDataValue[byteDriveID].dicMultiFileInfoList[nFileMftRecordNo][byteMultiFileNameIndex].byteFuzzyFileName, 0, byteFuzzyFileName, 0, nFuzzyFileNameBytes);

                return true;
            }
            catch (Exception e)
            {
                StackTrace stackTrace = new StackTrace(false);
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;
            }
        }


        /// <summary>
        /// 複数ファイル名を持つファイルMFTレコード番号リスト分離処理
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="sortedSetMftRecordNoList">MFTレコード番号リスト</param>
        /// <param name="sortedSetMultiMftRecordNoList">複数ファイル名を持つファイルMFTレコード番号</param>
        /// <returns>実行結果</returns>
        private bool SplitMultiFileNameMftRecordNoListFunction(byte byteDriveID, ref SortedSet<int> sortedSetMftRecordNoList, ref SortedSet<int> sortedSetMultiMftRecordNoList)
        {
            // Splits the candidates by whether the drive's multi-name dictionary has an entry for
            // each record. Those with an entry go to a new sortedSetMultiMftRecordNoList; the rest
            // go to a new set that replaces sortedSetMftRecordNoList through ref, so the caller's
            // original set object is not modified. When the drive or its dictionary is missing,
            // the multi-name set stays empty and the candidate set is not replaced.
            try
            {
                // SortedSet初期化
                sortedSetMultiMftRecordNoList = new SortedSet<int>();

                // 判定
                if (this.mftDataValue == null || this.mftDataValue.ContainsKey(byteDriveID) == false || this.mftDataValue[byteDriveID].dicMultiFileInfoList == null)
                {
                    return true;
                }

                //--------------------------------------------
                // 複数ファイル名を持つファイルMFTレコード番号の判定
                SortedSet<int> sortedSetSingleMftRecordNoList = new SortedSet<int>();
                // Example: candidates {10, 20, 30} with only 20 in the dictionary end as {10, 30}
                // in the candidate set and {20} in the multi-name set.
                foreach (int nFileMftRecordNo in sortedSetMftRecordNoList)
                {
                    if (this.mftDataValue[byteDriveID].dicMultiFileInfoList.ContainsKey(nFileMftRecordNo) == true)
                    {
                        // 複数ファイル名を持つファイルMFTレコード番号
                        sortedSetMultiMftRecordNoList.Add(nFileMftRecordNo);
                    }
                    else
                    {
                        // 単数ファイル名を持つファイルMFTレコード番号
                        sortedSetSingleMftRecordNoList.Add(nFileMftRecordNo);
                    }
                }

                // 単数ファイル名を持つファイルMFTレコードのみに差し替え
                sortedSetMftRecordNoList = sortedSetSingleMftRecordNoList;

                return true;
            }
            catch (Exception e)
            {
                StackTrace stackTrace = new StackTrace(false);
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;
            }
        }


        #endregion
    }
}
