/*
 * Maintains the sorted lists of MFT record entries that the database keeps as packed byte arrays,
 * one ordered by path and one ordered by file name. AnalyzeUpdateSortList splits a batch of add,
 * update and delete entries into add and remove groups. It keys these groups by
 * drive-plus-parent-folder and by fuzzy-name head code. AddMftRecordList then merges one group's
 * additions, after sorting them, into an existing list, and RemoveMftRecordList drops a single
 * entry from one. Path-ordered lists hold 5-byte entries (drive ID, record number) and
 * name-ordered lists hold 10-byte entries (drive ID, parent record number, record number,
 * multi-name index). Each method logs and returns false on an exception rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using common;

namespace TalsaRia
{
    /// <summary>
    /// MFTデータベースファイルを扱うクラス
    /// </summary>
    public partial class clsMftDatabase
    {
        /// <summary>
        /// ソートリスト更新情報リスト分析
        /// </summary>
        /// <param name="updateSortFolderList">ソートリスト更新情報リスト</param>
        /// <param name="hashSetParentFolderKey">更新対象の親フォルダキーを格納したハッシュセット</param>
        /// <param name="dicAddPathList">パス順ソートリスト追加対象</param>
        /// <param name="dicRemovePathList">パス順ソートリスト削除対象</param>
        /// <param name="hashSetFuzzyHeadList">あいまい検索ファイル名見出しリスト</param>
        /// <param name="dicAddFuzzyHeadList">ファイル名順ソートリスト追加対象</param>
        /// <param name="dicRemoveFuzzyHeadList">ファイル名順ソートリスト削除対象</param>
        /// <returns>true=正常終了、false=エラー終了</returns>
        private bool AnalyzeUpdateSortList(
            List<clsUpdateSortListValue> updateSortFolderList, 
            ref HashSet<UInt64> hashSetParentFolderKey, 
            ref Dictionary<UInt64, SortedDictionary<int, clsUpdateSortListValue>> dicAddPathList,
            ref Dictionary<UInt64, SortedDictionary<int, clsUpdateSortListValue>> dicRemovePathList,
            ref HashSet<UInt64> hashSetFuzzyHeadList,
            ref Dictionary<UInt64, SortedDictionary<int, clsUpdateSortListValue>> dicAddFuzzyHeadList,
            ref Dictionary<UInt64, SortedDictionary<int, clsUpdateSortListValue>> dicRemoveFuzzyHeadList
            )
        {
            try
            {
                // Every ref output is replaced with a fresh collection, so whatever the caller
                // passed in is discarded and the results describe only this batch; on an exception
                // the caller is left with whatever was filled before the failure.
                hashSetParentFolderKey = new HashSet<UInt64>();
                dicAddPathList = new Dictionary<UInt64, SortedDictionary<int, clsUpdateSortListValue>>();
                dicRemovePathList = new Dictionary<UInt64, SortedDictionary<int, clsUpdateSortListValue>>();
                hashSetFuzzyHeadList = new HashSet<UInt64>();
                dicAddFuzzyHeadList = new Dictionary<UInt64, SortedDictionary<int, clsUpdateSortListValue>>();
                dicRemoveFuzzyHeadList = new Dictionary<UInt64, SortedDictionary<int, clsUpdateSortListValue>>();

                clsLogger.WriteLog(LogLevel.DEBUG, "ソートフォルダ／ファイルリスト更新情報解析 開始 : " + updateSortFolderList.Count.ToString() + "件");
                bool blnAdd = false;
                bool blnRemove = false;
                // Each entry can land in up to four groups: add-by-folder, add-by-head-code,
                // remove-by-folder and remove-by-head-code.
                foreach (clsUpdateSortListValue info in updateSortFolderList)
                {
                    // Flags are reset per entry; a type other than ADD, UPDATE or DELETE leaves
                    // both false and the entry is ignored.
                    blnAdd = false;
                    blnRemove = false;
                    if (info.updateSortListType == UPDATE_SORT_LIST_TYPE.ADD)
                    {
                        blnAdd = true;
                    }
                    else if (info.updateSortListType == UPDATE_SORT_LIST_TYPE.UPDATE)
                    {
                        // An update is handled as a removal from its old position (the Before
                        // fields) plus an addition at its new one, so a rename or move touches
                        // both the old and the new folder and name groups.
                        blnAdd = true;
                        blnRemove = true;
                    }
                    else if (info.updateSortListType == UPDATE_SORT_LIST_TYPE.DELETE)
                    {
                        blnRemove= true;
                    }

                    if (blnAdd == true)
                    {
                        // The folder key puts the drive ID in bits 32 and up and the parent record
                        // number in the low 32 bits; e.g. drive 3, parent 5 gives 3 × 2^32 + 5 =
                        // 12884901893.
                        UInt64 ulngPathSortFolderKey = (ulong)info.nParentMftRecordNo + ((UInt64)info.byteDriveID << 32);

                        // The folder set gathers keys from both adds and removes, so it covers
                        // every folder whose path-ordered list is touched by this batch.
                        if (!hashSetParentFolderKey.Contains(ulngPathSortFolderKey))
                        {
                            hashSetParentFolderKey.Add(ulngPathSortFolderKey);
                        }
                        if (!dicAddPathList.ContainsKey(ulngPathSortFolderKey))
                        {
                            dicAddPathList.Add(ulngPathSortFolderKey, new SortedDictionary<int, clsUpdateSortListValue>());
                        }
                        // The next key is the group's current count, so keys run 0, 1, 2… in input
                        // order; AddMftRecordList uses these keys only to reach entries and does
                        // its own sorting.
                        int nAddIndex = dicAddPathList[ulngPathSortFolderKey].Count;
                        dicAddPathList[ulngPathSortFolderKey].Add(nAddIndex, info);

                        // Added entries are grouped by the head code GetFuzzyHeadCode computes
                        // over the whole new fuzzy name.
                        UInt64 ulngFileNameHeadCode = GetFuzzyHeadCode(info.byteFuzzyFileName, 0, info.nFuzzyFileNameBytes);
                        if (!hashSetFuzzyHeadList.Contains(ulngFileNameHeadCode))
                        {
                            hashSetFuzzyHeadList.Add(ulngFileNameHeadCode);
                        }
                        if (!dicAddFuzzyHeadList.ContainsKey(ulngFileNameHeadCode))
                        {
                            dicAddFuzzyHeadList.Add(ulngFileNameHeadCode, new SortedDictionary<int, clsUpdateSortListValue>());
                        }
                        int nFuzzyFileNameAddIndex = dicAddFuzzyHeadList[ulngFileNameHeadCode].Count;
                        dicAddFuzzyHeadList[ulngFileNameHeadCode].Add(nFuzzyFileNameAddIndex, info);
                    }

                    if (blnRemove == true)
                    {
                        // Removal uses the pre-change parent and name, because that is where the
                        // entry currently sits in the existing lists.
                        UInt64 ulngPathSortFolderKey = (ulong)info.nBeforeParentMftRecordNo + ((UInt64)info.byteDriveID << 32);

                        if (!hashSetParentFolderKey.Contains(ulngPathSortFolderKey))
                        {
                            hashSetParentFolderKey.Add(ulngPathSortFolderKey);
                        }
                        if (!dicRemovePathList.ContainsKey(ulngPathSortFolderKey))
                        {
                            dicRemovePathList.Add(ulngPathSortFolderKey, new SortedDictionary<int, clsUpdateSortListValue>());
                        }
                        int nRemoveIndex = dicRemovePathList[ulngPathSortFolderKey].Count;
                        dicRemovePathList[ulngPathSortFolderKey].Add(nRemoveIndex, info);

                        // Same head-code grouping as for additions, but over the old name, so a
                        // renamed entry is removed from the group it was filed under.
                        UInt64 ulngFileNameHeadCode = GetFuzzyHeadCode(info.byteBeforeFuzzyFileName, 0, info.nBeforeFuzzyFileNameBytes);
                        if (!hashSetFuzzyHeadList.Contains(ulngFileNameHeadCode))
                        {
                            hashSetFuzzyHeadList.Add(ulngFileNameHeadCode);
                        }
                        if (!dicRemoveFuzzyHeadList.ContainsKey(ulngFileNameHeadCode))
                        {
                            dicRemoveFuzzyHeadList.Add(ulngFileNameHeadCode, new SortedDictionary<int, clsUpdateSortListValue>());
                        }
                        int nFuzzyFileNameRemoveIndex = dicRemoveFuzzyHeadList[ulngFileNameHeadCode].Count;
                        dicRemoveFuzzyHeadList[ulngFileNameHeadCode].Add(nFuzzyFileNameRemoveIndex, info);
                    }
                }

                // These counts are numbers of distinct groups (folders or head codes), not numbers
                // of entries.
                clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートリスト追加対象 : " + dicAddPathList.Count.ToString() + "件");
                clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートリスト削除対象 : " + dicRemovePathList.Count.ToString() + "件");
                clsLogger.WriteLog(LogLevel.DEBUG, "あいまい検索ファイル名見出しリスト : " + hashSetFuzzyHeadList.Count.ToString() + "件");
                clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名順ソートリスト追加対象 : " + dicAddFuzzyHeadList.Count.ToString() + "件");
                clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名順ソートリスト削除対象 : " + dicRemoveFuzzyHeadList.Count.ToString() + "件");

                clsLogger.WriteLog(LogLevel.DEBUG, "ソートフォルダ／ファイルリスト更新情報解析 完了");

                // An empty input also returns true, with all outputs empty.
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace objStackTrace = new System.Diagnostics.StackTrace();
                // The trace captured here is this method's own call stack, appended after the
                // exception text.
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + objStackTrace.ToString());
                return false;
            }
        }

        /// <summary>
        /// 追加分のMFTレコード番号をソートリスト（パス順／ファイル名順）に登録（内部ソート＋マージソート）
        /// </summary>
        /// <param name="sortListType">ソートリスト種別</param>
        /// <param name="dicAddValueList">更新ソートリストにある追加分のMFTレコード情報リスト</param>
        /// <param name="byteMftRecordNoList">ソートリスト（パス順／ファイル名順）にある元のMFTレコード番号リスト</param>
        /// <param name="nMftRecordNoListCount">持っているレコード数（MFTレコード番号が格納されている数。bufferのサイズと一致しているとは限らない）</param>
        /// <param name="nParentMftRecordNo">親MFTレコード番号（パス順の場合に使用）</param>
        /// <returns>true=正常終了、false=エラー終了</returns>
        private bool AddMftRecordList(SORT_LIST_TYPE sortListType, SortedDictionary<int, clsUpdateSortListValue> dicAddValueList, ref byte[]byteMftRecordNoList, ref int nMftRecordNoListCount, int nParentMftRecordNo = 0)
        {
            // All working buffers are locals released in the finally block, so nothing carries
            // over between calls; nSortKey starts empty and is always allocated below.
            int[] nSortKey = new int[0];
            byte[] byteAddMftRecordNoList = null;
            byte[] byteAddFuzzyFileName = null;
            byte[] byteFuzzyFileName = null;
            byte[] byteBuffer = null;
            int nBufferBytes = 0;
            byte[] bytePathSortDriveIDMftRecordNo = null;
            byte[] byteLoadedDriveIDMftRecordNo = null;

            try
            {
                clsLogger.WriteLog(LogLevel.DEBUG, "MFTレコード追加開始 : " + nMftRecordNoListCount.ToString() + "件  更新前MFTレコード=" + nMftRecordNoListCount.ToString() + "件  追加=" + dicAddValueList.Count + "件");
                // p and q are reused: in the comb sort p is a pass position, and in the merge p is
                // a byte offset into the existing list and q an index into nSortKey.
                int p = 0; // 比較位置
                int q = 0; // 比較位置
                // 比較メソッドの参照引数で取得する比較情報
                int nCommonNameBytes = 0;
                int nCommonNameChars = 0;
                ushort usDiffBytes1 = 0;
                ushort usDiffBytes2 = 0;

                // 追加リストの整理
                if (dicAddValueList != null && dicAddValueList.Count > 0)
                {
                    // 1.1.3 MFTレコードの比較要素追数に合わせて修正
                    int nMftRecordInfoBytes;

                    // The entry width selects the layout: 5 bytes for path order, 10 for name
                    // order; any other list type is rejected before the caller's buffer is
                    // touched.
                    if (sortListType == SORT_LIST_TYPE.PATH)
                    {
                        nMftRecordInfoBytes = 5;
                    }
                    else if (sortListType == SORT_LIST_TYPE.FILENAME)
                    {
                        nMftRecordInfoBytes = 10;
                    }
                    else
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "MFTレコード追加 未対応ソートリスト : " + sortListType.ToString());
                        return false;
                    }

                    // バッファサイズが要求サイズに足りない場合は拡張
                    // ソート後の追加リストには重複レコードがないことが前提
                    int nRequestBufferSize = (nMftRecordNoListCount + dicAddValueList.Count) * nMftRecordInfoBytes;
                    // The caller's buffer is grown up front to hold every existing entry plus
                    // every addition; e.g. 100 path entries and 3 additions need (100 + 3) × 5 =
                    // 515 bytes. The array may stay larger than its data, so
                    // nMftRecordNoListCount, not Length, is the valid size.
                    if (byteMftRecordNoList == null)
                    {
                        byteMftRecordNoList = new byte[nRequestBufferSize];
                    }
                    if (byteMftRecordNoList.Length < nRequestBufferSize)
                    {
                        Array.Resize(ref byteMftRecordNoList, nRequestBufferSize);
                    }

                    // ソート用のキー（追加情報リスト(dicAddValueList)のイテレータ番号）の配列サイズを要求サイズに足りない場合は2倍に拡張
                    if (nSortKey.Length < dicAddValueList.Count)
                    {
                        // nSortKey holds the dictionary's keys and is what gets sorted, leaving
                        // dicAddValueList itself untouched; only its first Count slots are used.
                        nSortKey = new int[dicAddValueList.Count * 2];
                    }

                    // nSortKeyにdicAddValueListのイテレータ番号を0から順番に設定
                    int nSortKeyIndex = 0;
                    foreach(int nKey in dicAddValueList.Keys)
                    {
                        nSortKey[nSortKeyIndex] = nKey;
                        nSortKeyIndex++;
                    }

                    // A single addition is already in order, so the comb sort runs only for two or
                    // more.
                    if (dicAddValueList.Count >= 2)
                    {
                        // 追加リスト値を配列化し、比較メソッドを呼び出しコムソートを実行
                        // コムソート方法：ウィキペディア 「ソートアルゴリズム」/「コムソート」
                        // https://ja.wikipedia.org/wiki/%E3%82%BD%E3%83%BC%E3%83%88%E3%82%A2%E3%83%AB%E3%82%B4%E3%83%AA%E3%82%BA%E3%83%A0
                        clsLogger.WriteLog(LogLevel.DEBUG, "追加リスト 内部ソート開始 : " + dicAddValueList.Count + "件");
                        int nExchangeKey = 0;
                        // The gap starts at Count × 10 / 13 rounded down and shrinks by the same
                        // factor after each pass; e.g. 20 additions give gaps 15, 11, 8, 6, 4, 3,
                        // 2, 1, then passes at gap 1 repeat until one makes no swap.
                        int nStride = (int)Math.Floor((double)dicAddValueList.Count * 10d / 13d);
                        // A cap of Count² passes stops a comparison that never settles; hitting it
                        // logs a warning and the merge proceeds with the keys in whatever order
                        // they reached.
                        long nLoopLimit = (long)dicAddValueList.Count * dicAddValueList.Count;
                        long nLoopCount = 0;
                        int nExchanges = 0;
                        while (true)
                        {
                            nLoopCount++;
                            if (nLoopCount > nLoopLimit)
                            {
                                clsLogger.WriteLog(LogLevel.WARNING, "レコード番号リスト追加 コムソート 最大ループエラー : " + nLoopCount.ToString());
                                break;    // 異常終了
                            }

                            // A gap of 9 or 10 is raised to 11; e.g. 13 additions start at gap 10
                            // and are bumped to 11, then continue 8, 6, 4, 3, 2, 1.
                            if (nStride == 9 || nStride == 10) nStride = 11;

                            nExchanges = 0;
                            p = 0;
                            for (; p + nStride < dicAddValueList.Count; p++)
                            {
                                // Additions are ordered only by their new fuzzy names, also for
                                // path-ordered lists; a positive result means the left entry sorts
                                // after the right one, so the two keys swap.
                                if(fuzzyDictionary.CompareFileName(
                                        dicAddValueList[nSortKey[p]].byteFuzzyFileName, 0, dicAddValueList[nSortKey[p]].nFuzzyFileNameBytes,
                                        dicAddValueList[nSortKey[p + nStride]].byteFuzzyFileName, 0, dicAddValueList[nSortKey[p + nStride]].nFuzzyFileNameBytes,
                                        true, true, ref nCommonNameBytes, ref nCommonNameChars, ref usDiffBytes1, ref usDiffBytes2
                                    ) > 0
                                  )
                                {
                                    nExchangeKey = nSortKey[p];
                                    nSortKey[p] = nSortKey[p + nStride];
                                    nSortKey[p + nStride] = nExchangeKey;
                                    nExchanges++;
                                }
                            }
                            // Only a pass at gap 1 with no swap ends the sort; larger gaps shrink
                            // after every pass whether or not anything moved.
                            if (nStride == 1)
                            {
                                if (nExchanges == 0)
                                {
                                    break;  // 正常終了
                                }
                            }
                            else
                            {
                                nStride = (int)Math.Floor((double)nStride * 10d / 13d);
                            }
                        }
                        clsLogger.WriteLog(LogLevel.DEBUG, "追加リスト 内部ソート完了 : " + dicAddValueList.Count + "件");
                    }

                    // 比較先ファイル名の指定ファイル名部分の先読みキャッシュを登録
                    if (nMftRecordNoListCount > 0)
                    {
                        // Before merging, every existing entry's record number is collected per
                        // drive and handed to databaseFile in one request per drive. The SortedSet
                        // drops repeated numbers and keeps them ascending.
                        Dictionary<byte, SortedSet<int>> dicTargetIDMftRecordNo = new Dictionary<byte, SortedSet<int>>();

                        for (int i = 0; i < nMftRecordNoListCount; i++)
                        {
                            byte byteDriveID = 0;
                            int nMftRecordNo = 0;
                            // Path entries hold the record number at offset 1; name entries hold
                            // it at offset 5, after the parent number.
                            if (sortListType == SORT_LIST_TYPE.PATH)
                            {
                                byteDriveID = byteMftRecordNoList[i * nMftRecordInfoBytes + 0];
                                nMftRecordNo = clsByteControl.ByteToInt(byteMftRecordNoList, (i * nMftRecordInfoBytes + 1));
                            }
                            else
                            {
                                byteDriveID = byteMftRecordNoList[i * nMftRecordInfoBytes + 0];
                                nMftRecordNo = clsByteControl.ByteToInt(byteMftRecordNoList, (i * nMftRecordInfoBytes + 5));
                            }

                            // Records listed in updateFileInfo for that drive are left out of the
                            // request.
                            if (updateFileInfo != null && updateFileInfo.ContainsKey(byteDriveID) == true &&
                                updateFileInfo[byteDriveID].listUpdateMftRecordNo != null &&
                                updateFileInfo[byteDriveID].listUpdateMftRecordNo.Contains(nMftRecordNo) == true)
                            {
                                // 更新対象MFTレコードの場合、次の比較位置まで元のファイルは変わらないためスキップ
                            }
                            else
                            {
                                if (!dicTargetIDMftRecordNo.ContainsKey(byteDriveID))
                                {
                                    dicTargetIDMftRecordNo.Add(byteDriveID, new SortedSet<int>());
                                }
                                dicTargetIDMftRecordNo[byteDriveID].Add(nMftRecordNo);
                            }
                        }
                        // A failed request is only logged; the merge still reads each stored name
                        // through GetFuzzyFileName.
                        foreach(byte byteDriveID in dicTargetIDMftRecordNo.Keys)
                        {
                            // あいまい検索ファイル名格納先取得元（新）に指定MFTレコードのキャッシュを要求
                            if (!databaseFile.LoadCacheFuzzyFileName(byteDriveID, dicTargetIDMftRecordNo[byteDriveID]))
                            {
                                clsLogger.WriteLog(LogLevel.WARNING, "比較先あいまい検索ファイル名の先読みキャッシュ登録エラー");
                            }
                        }
                        dicTargetIDMftRecordNo.Clear();
                        dicTargetIDMftRecordNo = null;
                    }

                    // リストの整理
                    clsLogger.WriteLog(LogLevel.DEBUG, "MFTレコード追加開始 元レコード数=" + nMftRecordNoListCount.ToString() + "件  追加数=" + dicAddValueList.Count + "件");

                    // 異なる値はマージソート
                    int nSourceEndPosition = nMftRecordNoListCount * nMftRecordInfoBytes;   // 比較先リスト終端位置（バイト数）
                    p = 0;   // 比較先リスト比較位置（バイト数）
                    q = 0;   // 追加リスト比較位置
                    int nFuzzyFileNameBytes = 0;   // 追加リスト用ファイル名バイト数
                    int nMfrCompare = 0;   // 追加リストと比較先のMFTレコード番号の比較結果
                    // nAddBufferPosition is the write offset into the merged buffer. The loop
                    // below walks the existing list, and each step either copies the stored entry
                    // or inserts the next pending addition ahead of it; e.g. stored names [b, d]
                    // and additions [a, c] give a, b, c, d.
                    int nAddBufferPosition = 0;
                    int nSkipCount = 0;    // 更新リスト登録済みスキップ件数

                    // 1.1.4 MFTレコードを追加するバッファがない場合に新しくロードするコードを見直し
                    if (byteAddMftRecordNoList == null || byteAddMftRecordNoList.Length < (nMftRecordNoListCount + dicAddValueList.Count) * nMftRecordInfoBytes)
                    {
                        // The merge writes into a separate buffer with twice the needed room, so
                        // the caller's entries stay as they were until the final copy and the
                        // error return below leaves them intact.
                        byteAddMftRecordNoList = new byte[(nMftRecordNoListCount + dicAddValueList.Count) * nMftRecordInfoBytes * 2];
                    }

                    //**** 比較先リストが終端に達したら合成終了 ****
                    while (p < nSourceEndPosition)
                    {
                        // ***** 追加リストの全データを比較済みの場合
                        if (q >= dicAddValueList.Count)
                        {
                            // 比較先リストが残っている場合はマージ済みバッファに書き込み
                            Array.Copy(byteMftRecordNoList, p, byteAddMftRecordNoList, nAddBufferPosition, (nSourceEndPosition - p));
                            // Once every addition is placed, the rest of the existing list is
                            // copied in one block and the loop ends.
                            nAddBufferPosition = nAddBufferPosition + (nSourceEndPosition - p);
                            break;      // 追加リスト比較位置qが末尾に達している場合は終了
                        }

                        // nFuzzyFileNameBytes doubles as a flag: 0 means the current addition's
                        // name is not yet copied into byteAddFuzzyFileName, and it is reset to 0
                        // each time q moves on.
                        if (nFuzzyFileNameBytes <= 0)
                        {
                            //**** 追加リストの比較先の場合 比較用の値を保存 ****
                            nFuzzyFileNameBytes = dicAddValueList[nSortKey[q]].nFuzzyFileNameBytes;
                            if (byteAddFuzzyFileName == null || byteAddFuzzyFileName.Length < nFuzzyFileNameBytes)
                            {
                                byteAddFuzzyFileName = new byte[nFuzzyFileNameBytes * 2];
                            }
                            if (nFuzzyFileNameBytes > 0)
                            {
                                Array.Copy(dicAddValueList[nSortKey[q]].byteFuzzyFileName, 0, byteAddFuzzyFileName, 0, nFuzzyFileNameBytes);
                            }
                        }

                        //**** 取得済みのソートリストと追加リストの値を比較 ****
                        byte byteLoadedDriveID = 0;
                        // Path entries carry no parent, so the caller's nParentMftRecordNo serves
                        // as every entry's parent, and the stored multi-name index stays 0.
                        int nLoadedParentMftRecordNo = 0;
                        int nLoadedMftRecordNo = 0;
                        byte byteLoadedMultiFileNameIndex = 0;
                        if (sortListType == SORT_LIST_TYPE.PATH)
                        {
                            byteLoadedDriveID = byteMftRecordNoList[p + 0];
                            nLoadedParentMftRecordNo = nParentMftRecordNo;
                            nLoadedMftRecordNo = clsByteControl.ByteToInt(byteMftRecordNoList, (p + 1));
                        }
                        else
                        {
                            byteLoadedDriveID = byteMftRecordNoList[p + 0];
                            nLoadedParentMftRecordNo = clsByteControl.ByteToInt(byteMftRecordNoList, (p + 1));
                            nLoadedMftRecordNo = clsByteControl.ByteToInt(byteMftRecordNoList, (p + 5));
                            byteLoadedMultiFileNameIndex = byteMftRecordNoList[p + 9];
                        }

                        // **** ドライブID・MFTレコード番号が既に登録されているかチェック（追加処理が２回実行しているもの） ****
                        // ※場合によっては先頭の文字が異なる
                        if (byteLoadedDriveID == dicAddValueList[nSortKey[q]].byteDriveID &&
                            nLoadedParentMftRecordNo == dicAddValueList[nSortKey[q]].nParentMftRecordNo &&
                            nLoadedMftRecordNo == dicAddValueList[nSortKey[q]].nMftRecordNo &&
                            byteLoadedMultiFileNameIndex == dicAddValueList[nSortKey[q]].byteMultiFileNameIndex
                            )

                        {
                            // An addition matching a stored entry in drive, parent, record number
                            // and multi-name index is dropped with a warning instead of being
                            // inserted twice; the stored entry stays in place and is compared
                            // against the next addition.
                            clsLogger.WriteLog(LogLevel.WARNING, "追加対象MFTレコード登録済 : " + clsDriveID.GetDriveLetter(byteLoadedDriveID) + "  親MFTレコード番号=" + nLoadedParentMftRecordNo.ToString() + "  MFTレコード番号=" + nLoadedMftRecordNo.ToString());
                            q++;    // 次の追加リストに対して比較
                            nFuzzyFileNameBytes = 0;
                            nSkipCount++;
                            continue;
                        }

                        int nLoadedFuzzyFileNameBytes = 0;
                        // The stored entry's name is looked up by drive, parent, record and index
                        // and returned through the ref buffer and byte count.
                        if (!GetFuzzyFileName(byteLoadedDriveID, nLoadedParentMftRecordNo, nLoadedMftRecordNo, byteLoadedMultiFileNameIndex,
                            ref byteFuzzyFileName, ref nLoadedFuzzyFileNameBytes))
                        {
                            // ソートリストにあるファイル名取得エラー
                            clsLogger.WriteLog(LogLevel.ERROR, "あいまい検索ファイル名取得エラー : " + clsDriveID.GetDriveLetter(byteLoadedDriveID) + "  " + nLoadedMftRecordNo.ToString());
                            // The count is set back to the number of entries the list held at the
                            // start, discarding increments from additions placed in the abandoned
                            // merge buffer.
                            nMftRecordNoListCount = nSourceEndPosition / nMftRecordInfoBytes;
                            return false;
                        }
                        // A negative result means the addition's name sorts before the stored one,
                        // so it is inserted here; zero or positive keeps the stored entry first.
                        nMfrCompare = fuzzyDictionary.CompareFileName(
                            byteAddFuzzyFileName, 0, nFuzzyFileNameBytes, byteFuzzyFileName, 0, nLoadedFuzzyFileNameBytes,
                            true, true, ref nCommonNameBytes, ref nCommonNameChars, ref usDiffBytes1, ref usDiffBytes2
                        );

                        // Equal names in a name-ordered list are ordered by folder. When both
                        // share drive and parent, the result stays 0, so the stored entry goes
                        // first and the same addition is compared again with the next stored
                        // entry.
                        if (nMfrCompare == 0 && sortListType == SORT_LIST_TYPE.FILENAME)
                        {
                            if (dicAddValueList[nSortKey[q]].byteDriveID == byteLoadedDriveID && dicAddValueList[nSortKey[q]].nParentMftRecordNo == nLoadedParentMftRecordNo)
                            {
                                // 追加フォルダのドライブID、MFTレコード番号＝比較フォルダのドライブID、MFTレコード番号は同一情報となるためスキップ
                                clsLogger.WriteLog(LogLevel.DEBUG, "MFTレコード追加 親フォルダ・ファイル名 同一のため追加対象外 : " + clsDriveID.GetDriveLetter(byteLoadedDriveID) + "  レコード番号=" + dicAddValueList[nSortKey[q]].nMftRecordNo + " ファイル名=" + dicAddValueList[nSortKey[q]].sFileName);
                            }
                            else
                            {
                                // 親フォルダリストのバッファ
                                if (byteBuffer == null)
                                {
                                    // The path-sorted folder list is fetched once per call and
                                    // reused for later ties; the scan below reads it as 5-byte
                                    // drive-plus-record entries.
                                    nBufferBytes = GetSortPathFolderListBuffer(ref byteBuffer);
                                    if (nBufferBytes <= 0)
                                    {
                                        // ここに来たらソフトウェアの誤りのため何もせず終了
                                        clsLogger.WriteLog(LogLevel.ERROR, "パス順ソートフォルダリストバッファ取得エラー");
                                        break;     // 異常終了
                                    }
                                }
                                // 引数間の値比較用の配列初期化
                                if (bytePathSortDriveIDMftRecordNo == null)
                                {
                                    bytePathSortDriveIDMftRecordNo = new byte[5];
                                }
                                // Both parents are encoded into 5-byte keys in the folder list's
                                // layout so they can be matched byte by byte.
                                bytePathSortDriveIDMftRecordNo[0] = dicAddValueList[nSortKey[q]].byteDriveID;
                                clsByteControl.IntToByte(ref bytePathSortDriveIDMftRecordNo, 1, dicAddValueList[nSortKey[q]].nParentMftRecordNo);
                                // 引数間の値比較用の配列初期化
                                if (byteLoadedDriveIDMftRecordNo == null)
                                {
                                    byteLoadedDriveIDMftRecordNo = new byte[5];
                                }
                                byteLoadedDriveIDMftRecordNo[0] = byteLoadedDriveID;
                                clsByteControl.IntToByte(ref byteLoadedDriveIDMftRecordNo, 1, nLoadedParentMftRecordNo);
                                // The scan runs from the start of the folder list, and whichever
                                // parent appears first decides: -1 puts the addition first, 1 the
                                // stored entry. E.g. if the addition's parent is at offset 20 and
                                // the stored entry's at offset 45, the result is -1.
                                for (int n = 0; n < nBufferBytes; n+=5)
                                {
                                    // 追加フォルダの親フォルダの存在チェック（= 0でもマージ処理に持っていくとマージ処理でエラーになるのでここでチェック）
                                    if (byteBuffer[n] == bytePathSortDriveIDMftRecordNo[0] && byteBuffer[n + 1] == bytePathSortDriveIDMftRecordNo[1] && byteBuffer[(n + 1) + 1] == bytePathSortDriveIDMftRecordNo[2] && byteBuffer[(n + 1) + 2] == bytePathSortDriveIDMftRecordNo[3] && byteBuffer[(n + 1) + 3] == bytePathSortDriveIDMftRecordNo[4])
                                    {
                                        nMfrCompare = -1;
                                        break;
                                    }
                                    // 比較元フォルダの親フォルダの存在チェック（= 0でもマージ処理に持っていくとマージ処理でエラーになるのでここでチェック）
                                    if (byteBuffer[n] == byteLoadedDriveIDMftRecordNo[0] && byteBuffer[n + 1] == byteLoadedDriveIDMftRecordNo[1] && byteBuffer[(n + 1) + 1] == byteLoadedDriveIDMftRecordNo[2] && byteBuffer[(n + 1) + 2] == byteLoadedDriveIDMftRecordNo[3] && byteBuffer[(n + 1) + 3] == byteLoadedDriveIDMftRecordNo[4])
                                    {
                                        nMfrCompare = 1;
                                        break;
                                    }
                                }

                                // If neither parent is found, the result stays 0 and the stored
                                // entry is copied first.
                                if (nMfrCompare == 0)
                                {
                                    // 親フォルダない場合は比較結果が終了しないため結果をここで通知
                                    clsLogger.WriteLog(LogLevel.WARNING, "パス順ソートフォルダリストに比較元／比較先フォルダ未登録 : " + dicAddValueList[nSortKey[q]].nMftRecordNo.ToString() + "  " + dicAddValueList[nSortKey[q]].sFileName);
                                }
                            }
                        }

                        // The stored entry is copied unchanged and p moves one entry on; q stays,
                        // so the same addition meets the next stored entry.
                        if (nMfrCompare >= 0)
                        {
                            // 追加リスト＞ソートリストの場合
                            Array.Copy(byteMftRecordNoList, p, byteAddMftRecordNoList, nAddBufferPosition, nMftRecordInfoBytes);
                            nAddBufferPosition = nAddBufferPosition + nMftRecordInfoBytes;
                            p = p + nMftRecordInfoBytes;
                        }
                        else
                        {
                            if (sortListType == SORT_LIST_TYPE.PATH)
                            {
                                clsLogger.WriteLog(LogLevel.DEBUG, "追加MFTレコード登録(パス順) : " + dicAddValueList[nSortKey[q]].byteDriveID.ToString() + " " + dicAddValueList[nSortKey[q]].nMftRecordNo.ToString() + "  位置=" + nAddBufferPosition.ToString());
                                // Additions are written low byte first; path entries take the
                                // drive at offset 0 and the record number at offsets 1–4.
                                byteAddMftRecordNoList[nAddBufferPosition] = dicAddValueList[nSortKey[q]].byteDriveID;
                                byteAddMftRecordNoList[nAddBufferPosition + 1] = (byte)(dicAddValueList[nSortKey[q]].nMftRecordNo & 0x000000ff);
                                byteAddMftRecordNoList[nAddBufferPosition + 1 + 1] = (byte)((dicAddValueList[nSortKey[q]].nMftRecordNo & 0x0000ff00) >> 8);
                                byteAddMftRecordNoList[nAddBufferPosition + 1 + 2] = (byte)((dicAddValueList[nSortKey[q]].nMftRecordNo & 0x00ff0000) >> 16);
                                byteAddMftRecordNoList[nAddBufferPosition + 1 + 3] = (byte)((dicAddValueList[nSortKey[q]].nMftRecordNo & 0xff000000) >> 24);
                            }
                            else
                            {
                                clsLogger.WriteLog(LogLevel.DEBUG, "追加MFTレコード登録(ファイル名順) : " + dicAddValueList[nSortKey[q]].byteDriveID.ToString() + " " + dicAddValueList[nSortKey[q]].nParentMftRecordNo.ToString() + " " + dicAddValueList[nSortKey[q]].nMftRecordNo.ToString() + "  位置=" + nAddBufferPosition.ToString());
                                // Name entries take the parent at offsets 1–4 and the record at
                                // 5–8, each low byte first, then the multi-name index at offset 9.
                                byteAddMftRecordNoList[nAddBufferPosition] = dicAddValueList[nSortKey[q]].byteDriveID;
                                // ファイル名順ソートリストには親フォルダ情報も登録
                                byteAddMftRecordNoList[nAddBufferPosition + 1 ] = (byte)(dicAddValueList[nSortKey[q]].nParentMftRecordNo & 0x000000ff);
                                byteAddMftRecordNoList[nAddBufferPosition + 1 + 1] = (byte)((dicAddValueList[nSortKey[q]].nParentMftRecordNo & 0x0000ff00) >> 8);
                                byteAddMftRecordNoList[nAddBufferPosition + 1 + 2] = (byte)((dicAddValueList[nSortKey[q]].nParentMftRecordNo & 0x00ff0000) >> 16);
                                byteAddMftRecordNoList[nAddBufferPosition + 1 + 3] = (byte)((dicAddValueList[nSortKey[q]].nParentMftRecordNo & 0xff000000) >> 24);
                                byteAddMftRecordNoList[nAddBufferPosition + 5 + 0] = (byte)(dicAddValueList[nSortKey[q]].nMftRecordNo & 0x000000ff);
                                byteAddMftRecordNoList[nAddBufferPosition + 5 + 1] = (byte)((dicAddValueList[nSortKey[q]].nMftRecordNo & 0x0000ff00) >> 8);
                                byteAddMftRecordNoList[nAddBufferPosition + 5 + 2] = (byte)((dicAddValueList[nSortKey[q]].nMftRecordNo & 0x00ff0000) >> 16);
                                byteAddMftRecordNoList[nAddBufferPosition + 5 + 3] = (byte)((dicAddValueList[nSortKey[q]].nMftRecordNo & 0xff000000) >> 24);
                                byteAddMftRecordNoList[nAddBufferPosition + 9] = dicAddValueList[nSortKey[q]].byteMultiFileNameIndex;
                            }

                            nAddBufferPosition = nAddBufferPosition + nMftRecordInfoBytes;
                            // The count grows only when an addition is actually written; dropped
                            // duplicates leave it unchanged.
                            nMftRecordNoListCount = nMftRecordNoListCount + 1;
                            q++;    // 次の追加リストに対して比較
                            nFuzzyFileNameBytes = 0;
                        }
                    }

                    // Additions that sort after every stored entry, or all of them when the list
                    // started empty, are appended here in sorted order with the same layouts as
                    // above.
                    if (q < dicAddValueList.Count)
                    {
                        // ループ終了後も追加リストが残っている場合はマージ完了済みリストに追加
                        clsLogger.WriteLog(LogLevel.DEBUG, "未登録の追加リストを末尾に追加 : " + (dicAddValueList.Count - q).ToString() + "件");
                        for (; q < dicAddValueList.Count; q++)
                        {
                            clsLogger.WriteLog(LogLevel.DEBUG, "未登録の追加リストを末尾に追加 : " + clsDriveID.GetDriveLetter(dicAddValueList[nSortKey[q]].byteDriveID) + "  MFTレコード番号=" + dicAddValueList[nSortKey[q]].nMftRecordNo.ToString());
                            if (sortListType == SORT_LIST_TYPE.PATH)
                            {
                                byteAddMftRecordNoList[nAddBufferPosition] = dicAddValueList[nSortKey[q]].byteDriveID;
                                byteAddMftRecordNoList[nAddBufferPosition + 1] = (byte)(dicAddValueList[nSortKey[q]].nMftRecordNo & 0x000000ff);
                                byteAddMftRecordNoList[nAddBufferPosition + 1 + 1] = (byte)((dicAddValueList[nSortKey[q]].nMftRecordNo & 0x0000ff00) >> 8);
                                byteAddMftRecordNoList[nAddBufferPosition + 1 + 2] = (byte)((dicAddValueList[nSortKey[q]].nMftRecordNo & 0x00ff0000) >> 16);
                                byteAddMftRecordNoList[nAddBufferPosition + 1 + 3] = (byte)((dicAddValueList[nSortKey[q]].nMftRecordNo & 0xff000000) >> 24);
                            }
                            else
                            {
                                // ファイル名順ソートリストには親フォルダ情報も登録
                                byteAddMftRecordNoList[nAddBufferPosition] = dicAddValueList[nSortKey[q]].byteDriveID;
                                byteAddMftRecordNoList[nAddBufferPosition + 1] = (byte)(dicAddValueList[nSortKey[q]].nParentMftRecordNo & 0x000000ff);
                                byteAddMftRecordNoList[nAddBufferPosition + 1 + 1] = (byte)((dicAddValueList[nSortKey[q]].nParentMftRecordNo & 0x0000ff00) >> 8);
                                byteAddMftRecordNoList[nAddBufferPosition + 1 + 2] = (byte)((dicAddValueList[nSortKey[q]].nParentMftRecordNo & 0x00ff0000) >> 16);
                                byteAddMftRecordNoList[nAddBufferPosition + 1 + 3] = (byte)((dicAddValueList[nSortKey[q]].nParentMftRecordNo & 0xff000000) >> 24);
                                byteAddMftRecordNoList[nAddBufferPosition + 5 + 0] = (byte)(dicAddValueList[nSortKey[q]].nMftRecordNo & 0x000000ff);
                                byteAddMftRecordNoList[nAddBufferPosition + 5 + 1] = (byte)((dicAddValueList[nSortKey[q]].nMftRecordNo & 0x0000ff00) >> 8);
                                byteAddMftRecordNoList[nAddBufferPosition + 5 + 2] = (byte)((dicAddValueList[nSortKey[q]].nMftRecordNo & 0x00ff0000) >> 16);
                                byteAddMftRecordNoList[nAddBufferPosition + 5 + 3] = (byte)((dicAddValueList[nSortKey[q]].nMftRecordNo & 0xff000000) >> 24);
                                byteAddMftRecordNoList[nAddBufferPosition + 9] = dicAddValueList[nSortKey[q]].byteMultiFileNameIndex;
                            }

                            nAddBufferPosition = nAddBufferPosition + nMftRecordInfoBytes;
                            nMftRecordNoListCount = nMftRecordNoListCount + 1;
                        }
                    }

                    // The merged size replaces the earlier request. The caller's buffer is grown
                    // if still too small, and the merged entries overwrite its start, leaving any
                    // bytes past them as they were.
                    nRequestBufferSize = nAddBufferPosition;
                    if (byteMftRecordNoList == null)
                    {
                        byteMftRecordNoList = new byte[nRequestBufferSize];
                    }
                    if (nRequestBufferSize > byteMftRecordNoList.Length)
                    {
                        Array.Resize(ref byteMftRecordNoList, nRequestBufferSize);
                    }
                    Array.Copy(byteAddMftRecordNoList, 0, byteMftRecordNoList, 0, nRequestBufferSize);
                    clsLogger.WriteLog(LogLevel.DEBUG, "MFTレコード追加完了 : " + nMftRecordNoListCount.ToString() + "件  MFTレコード番号リストバッファバイト数=" + nRequestBufferSize.ToString());
                }

                // A null or empty addition list reaches here without touching the buffer or the
                // count.
                return true;    // 正常終了
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace objStackTrace = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + objStackTrace.ToString());
                return false;   // 異常終了
            }
            finally
            {
                // These locals are released on every exit path; the caller's ref buffer and count
                // keep whatever was assigned to them.
                nSortKey = new int[0];
                byteAddMftRecordNoList = null;
                byteAddFuzzyFileName = null;
                byteFuzzyFileName = null;
                byteBuffer = null;
                bytePathSortDriveIDMftRecordNo = null;
                byteLoadedDriveIDMftRecordNo = null;
            }
        }

        /// <summary>
        /// 削除対象MFTレコード番号をソートリスト（パス順／ファイル名順）から削除（対象外行はバッファを再作成）
        /// </summary>
        /// <param name="sortListType">ソートリスト種別</param>
        /// <param name="byteDriveID">MFTデータベースファイルのドライブID</param>
        /// <param name="nParentMftRecordNo">親MFTレコード番号（ファイル名順の場合に使用）</param>
        /// <param name="nMftRecordNo">削除対象MFTレコード番号</param>
        /// <param name="byteMultiFileNameIndex">同じフォルダ・ファイル名を複数候補が登録されている場合に指定する候補番号（1～255）。完全一致検索を高速化するために使用します。候補番号が無い場合は0を指定してください。</param>
        /// <param name="byteMftRecordNoList">削除対象MFTレコード番号が含まれているソートリスト（パス順／ファイル名順）のバイト配列</param>
        /// <param name="nMftRecordNoListCount">MFTレコードの数</param>
        /// <returns>true=正常終了、false=エラー終了</returns>
        private bool RemoveMftRecordList(SORT_LIST_TYPE sortListType, byte byteDriveID, int nParentMftRecordNo, int nMftRecordNo, byte byteMultiFileNameIndex, ref byte[] byteMftRecordNoList, ref int nMftRecordNoListCount)
        {
            byte[] byteRemoveMftRecordNoList = null;
            byte[] byteTempList = null;

            try
            {
                clsLogger.WriteLog(LogLevel.DEBUG, "MFTレコード削除開始 : " + clsDriveID.GetDriveLetter(byteDriveID) + "  親MFTレコード番号=" + nParentMftRecordNo.ToString() + "  MFTレコード番号=" + nMftRecordNo.ToString() + "複数ファイル名情報インデックス=" + byteMultiFileNameIndex.ToString() + "  MFTレコード件数=" + nMftRecordNoListCount.ToString() + "件");

                // 削除対象レコードの検索に使う値のサイズと値を設定
                int nMftRecordInfoBytes = 5;
                // The search key is built in the stored layout: drive and record number for path
                // lists, where the parent and index are not part of an entry, and all 10 bytes for
                // name lists.
                if (sortListType == SORT_LIST_TYPE.PATH)
                {
                    nMftRecordInfoBytes = 5;
                    byteRemoveMftRecordNoList = new byte[5];
                    byteRemoveMftRecordNoList[0] = byteDriveID;
                    clsByteControl.IntToByte(ref byteRemoveMftRecordNoList, 1, nMftRecordNo);
                }
                else // ファイル名順
                {
                    nMftRecordInfoBytes = 10;
                    byteRemoveMftRecordNoList = new byte[10];
                    byteRemoveMftRecordNoList[0] = byteDriveID;
                    clsByteControl.IntToByte(ref byteRemoveMftRecordNoList, 1, nParentMftRecordNo);
                    clsByteControl.IntToByte(ref byteRemoveMftRecordNoList, 5, nMftRecordNo);
                    byteRemoveMftRecordNoList[9] = byteMultiFileNameIndex;
                }

                // バッファ内から対象値のスタート位置を特定
                int nStartPosition = -1;
                // This is a linear scan comparing whole entries through CompareSortListKey, and
                // only the first match is removed.
                for (int n = 0; n < nMftRecordNoListCount; n++)
                {
                    if (CompareSortListKey(nMftRecordInfoBytes, byteRemoveMftRecordNoList, 0, byteMftRecordNoList, n * nMftRecordInfoBytes) == 0)
                    {
                        nStartPosition = n;
                        break;
                    }
                }

                // 削除対象位置が見つからない場合、ソートリストが壊れているかもしれない
                if (nStartPosition < 0)
                {
                    // A missing entry is only logged at debug level and still returns true, with
                    // the count and buffer untouched.
                    clsLogger.WriteLog(LogLevel.DEBUG, "MFTレコード削除 : 削除対象MFTレコード番号なし（更新中に追加／削除を実行した等） : " + clsDriveID.GetDriveLetter(byteDriveID) + "  親MFTレコード番号=" + nParentMftRecordNo.ToString() + "  MFTレコード番号=" + nMftRecordNo.ToString());
                }
                else
                {
                    // 行を倍の作業用の領域に再コピー
                    if (byteTempList == null || byteTempList.Length < nMftRecordNoListCount * nMftRecordInfoBytes)
                    {
                        // A working copy is built with the target entry cut out, then copied back
                        // over the start of the caller's buffer.
                        byteTempList = new byte[nMftRecordNoListCount * nMftRecordInfoBytes * 2];
                    }
                    if (nStartPosition > 0)
                    {
                        Array.Copy(byteMftRecordNoList, 0, byteTempList, 0, nStartPosition * nMftRecordInfoBytes);
                    }
                    // The tail copy runs unless the target is the last entry. E.g. with 4 entries
                    // of 5 bytes and the target at index 1, bytes 0–4 are kept, bytes 10–19 move
                    // to offset 5, the count becomes 3 and 15 bytes are copied back.
                    if (nStartPosition < nMftRecordNoListCount - 1)
                    {
                        Array.Copy(byteMftRecordNoList, (nStartPosition + 1) * nMftRecordInfoBytes, byteTempList, nStartPosition * nMftRecordInfoBytes, (nMftRecordNoListCount - nStartPosition - 1) * nMftRecordInfoBytes);
                    }
                    // The array is not shrunk; bytes past the new count × width keep their old
                    // contents, so the count is the only valid length.
                    nMftRecordNoListCount = nMftRecordNoListCount - 1;
                    // バッファにコピー
                    Array.Copy(byteTempList, 0, byteMftRecordNoList, 0, nMftRecordNoListCount * nMftRecordInfoBytes);
                }

                clsLogger.WriteLog(LogLevel.DEBUG, "MFTレコード削除完了 : " + clsDriveID.GetDriveLetter(byteDriveID) + "  親MFTレコード番号=" + nParentMftRecordNo.ToString() + "  MFTレコード番号=" + nMftRecordNo.ToString() + "  MFTレコード件数=" + nMftRecordNoListCount.ToString() + "件");
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace objStackTrace = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + objStackTrace.ToString());
                return false;
            }
            finally
            {
                byteRemoveMftRecordNoList = null;
                byteTempList = null;
            }
        }
    }
}
