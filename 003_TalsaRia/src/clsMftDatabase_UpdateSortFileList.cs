/*
 * Applies pending add and remove updates, grouped by a UInt64 fuzzy file-name head, to the
 * name-ordered lists kept in clsMftDatabase. There is one list of folders and one list of files.
 * For each head, both methods read the stored list buffer, apply removals before insertions, and
 * write the buffer back. UpdateSortNameFolderList works on 10-byte entries itself: it deletes
 * matching entries, comb-sorts the inserts by fuzzy name, and merges them into the stored order.
 * It breaks name ties using a path-ordered folder list. UpdateSortFileListFunction first groups
 * raw updates with AnalyzeUpdateSortList. It then hands each head's removals and inserts to
 * RemoveMftRecordList and AddMftRecordList.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using common;

namespace TalsaRia
{
    /// <summary>
    /// MFTデータベースクラス
    /// </summary>
    public partial class clsMftDatabase
    {
        /// <summary>
        /// ファイル名順ソートフォルダリスト更新情報のファイル名見出し別格納データベース反映
        /// </summary>
        /// <param name="updateSortFolderList">ファイル名順ソートフォルダリスト更新情報のリスト</param>
        /// <param name="hashSetFuzzyHeadList">ファイル名順ソートフォルダリスト更新情報のあいまい検索ファイル名見出しハッシュセット</param>
        /// <param name="dicAddFuzzyHeadList">ファイル名順ソートフォルダリスト更新情報のあいまい検索ファイル名見出し別追加用更新情報リストの辞書</param>
        /// <param name="dicRemoveFuzzyHeadList">ファイル名順ソートフォルダリスト更新情報のあいまい検索ファイル名見出し別削除用更新情報リストの辞書</param>
        /// <param name="byteSortPathFolderList">パス順ソートフォルダリストバッファ</param>
        /// <param name="nSortPathFolderListBytes">パス順ソートフォルダリストバッファのバイト数</param>
        private bool UpdateSortNameFolderList(List<clsUpdateSortListValue> updateSortFolderList, HashSet<UInt64> hashSetFuzzyHeadList, Dictionary<UInt64, SortedDictionary<int, clsUpdateSortListValue>> dicAddFuzzyHeadList, Dictionary<UInt64, SortedDictionary<int, clsUpdateSortListValue>> dicRemoveFuzzyHeadList, byte[] byteSortPathFolderList, int nSortPathFolderListBytes)
        {
            // byteMftRecordNoList is passed by ref to the getter for each head. byteNewListBuf is
            // kept from one head to the next and is reallocated only when it is too short. Both
            // therefore stay allocated across the whole loop.
            byte[] byteMftRecordNoList = null;
            // Only bytes 0-8 of this buffer are filled. They form the key of the entry to remove.
            byte[] byteListBuf = new byte[10];
            byte[] byteNewListBuf = null;
            // byteFuzzyFolderName receives the stored record's name from GetFuzzyFolderName.
            // byteFuzzyFolderName2 caches the name of the insert currently waiting to be placed.
            byte[] byteFuzzyFolderName = null;
            byte[] byteFuzzyFolderName2 = null;

            try
            {
                // A null head set means there is nothing to apply, so this counts as success. The
                // two dictionaries are each null-checked later and may be null on their own.
                if (hashSetFuzzyHeadList == null)
                {
                    return true;
                }

                // This is the used length of the list in bytes, at 10 bytes per entry. It can be
                // smaller than the buffer's Length, and every scan below is bounded by it, not by
                // Length.
                int nMftRecordNoListBytes = 0;

                // Each head goes through removal, then insertion, then write-back. A failure
                // returns false at once, and heads handled earlier in this loop stay written.
                foreach (UInt64 ulFuzzyHead in hashSetFuzzyHeadList)
                {
                    if (GetSortFolderNameListMftRecordBuf(ulFuzzyHead, ref byteMftRecordNoList, ref nMftRecordNoListBytes) == false)
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "あいまい検索ファイル名見出し別反映処理 MFTレコード番号リストバッファ取得エラー");
                        return false;
                    }

                    // Removal runs only when the stored list has entries. A head that only has
                    // inserts goes straight to the merge.
                    if ((dicRemoveFuzzyHeadList != null) && (dicRemoveFuzzyHeadList.ContainsKey(ulFuzzyHead) == true) && (nMftRecordNoListBytes > 0))
                    {
                        clsLogger.WriteLog(LogLevel.DEBUG, "削除対象MFTレコード削除開始 : 0x" + ulFuzzyHead.ToString("X") + "  " + dicRemoveFuzzyHeadList[ulFuzzyHead].Count.ToString() + "件");

                        // SortedDictionary enumerates its keys in ascending order. Each key
                        // removes at most one matching entry.
                        foreach (int nGuideCode in dicRemoveFuzzyHeadList[ulFuzzyHead].Keys)
                        {
                            // とりあえず片っ端から削除対象MFTレコード番号を持つ要素を削除したい

                            clsUpdateSortListValue updateValue = dicRemoveFuzzyHeadList[ulFuzzyHead][nGuideCode];
                            // Builds the entry key: drive ID in byte 0, nBeforeParentMftRecordNo
                            // little-endian in bytes 1-4, and nMftRecordNo in bytes 5-8. For
                            // example, a parent of 0x00012345 is stored as 45 23 01 00.
                            byteListBuf[0] = updateValue.byteDriveID;
                            byteListBuf[1] = (byte)((updateValue.nBeforeParentMftRecordNo & 0x000000FF) >> 0);
                            byteListBuf[2] = (byte)((updateValue.nBeforeParentMftRecordNo & 0x0000FF00) >> 8);
                            byteListBuf[3] = (byte)((updateValue.nBeforeParentMftRecordNo & 0x00FF0000) >> 16);
                            byteListBuf[4] = (byte)((updateValue.nBeforeParentMftRecordNo & 0xFF000000) >> 24);
                            byteListBuf[5] = (byte)((updateValue.nMftRecordNo & 0x000000FF) >> 0);
                            byteListBuf[6] = (byte)((updateValue.nMftRecordNo & 0x0000FF00) >> 8);
                            byteListBuf[7] = (byte)((updateValue.nMftRecordNo & 0x00FF0000) >> 16);
                            byteListBuf[8] = (byte)((updateValue.nMftRecordNo & 0xFF000000) >> 24);
                            
                            bool bFind = false;
                            // A linear scan with a 10-byte stride. The tenth byte of each entry is
                            // not compared, and only the first match is removed, so a second
                            // identical entry stays in the list.
                            for (int j = 0; j < nMftRecordNoListBytes; j += 10)
                            {
                                if ((byteListBuf[0] == byteMftRecordNoList[j + 0]) && (byteListBuf[1] == byteMftRecordNoList[j + 1]) && (byteListBuf[2] == byteMftRecordNoList[j + 2]) && (byteListBuf[3] == byteMftRecordNoList[j + 3]) && (byteListBuf[4] == byteMftRecordNoList[j + 4]) && (byteListBuf[5] == byteMftRecordNoList[j + 5]) && (byteListBuf[6] == byteMftRecordNoList[j + 6]) && (byteListBuf[7] == byteMftRecordNoList[j + 7]) && (byteListBuf[8] == byteMftRecordNoList[j + 8]))
                                {
                                    clsLogger.WriteLog(LogLevel.DEBUG, "MFTレコード削除 : " + updateValue.byteDriveID.ToString() + "." + updateValue.nBeforeParentMftRecordNo.ToString() + "." + updateValue.nMftRecordNo.ToString() + "  削除後MFTレコード番号リストバッファ=" + nMftRecordNoListBytes.ToString() + "バイト");

                                    // For a match that is not the last entry, the tail is moved
                                    // left by one entry. For example, with length 50 and a match
                                    // at j=20, the 20 bytes from offset 30 move to offset 20 and
                                    // the length becomes 40.
                                    if (j < (nMftRecordNoListBytes - 10))
                                    {
                                        // 途中の要素に対する削除処理

                                        int nCopyBytes = nMftRecordNoListBytes - j - 10;
                                        // The tail is staged in byteNewListBuf, which grows only
                                        // when it is shorter than the tail. The same buffer is
                                        // reused later as the merge output.
                                        if ((byteNewListBuf == null) || (byteNewListBuf.Length < nCopyBytes))
                                        {
                                            byteNewListBuf = new byte[nCopyBytes];
                                        }

                                        Array.Copy(byteMftRecordNoList, j + 10, byteNewListBuf, 0, nCopyBytes);
                                        Array.Copy(byteNewListBuf, 0, byteMftRecordNoList, j, nCopyBytes);

                                        nMftRecordNoListBytes -= 10;

                                        clsLogger.WriteLog(LogLevel.DEBUG, "MFTレコード削除 指定位置削除 : 削除後MFTレコード番号リストバッファ=" + nMftRecordNoListBytes.ToString() + "バイト");
                                    }
                                    else if (j == (nMftRecordNoListBytes - 10))
                                    {
                                        // 末尾要素の削除処理

                                        nMftRecordNoListBytes -= 10;

                                        clsLogger.WriteLog(LogLevel.DEBUG, "MFTレコード削除 末尾レコード削除 : 削除後MFTレコード番号リストバッファ=" + nMftRecordNoListBytes.ToString() + "バイト");
                                    }
                                    else
                                    {
                                        // 処理不能の OR 存在しない場合
                                        clsLogger.WriteLog(LogLevel.WARNING, "削除対象MFTレコード 参照位置不正 : あいまい検索ファイル名見出し=0x" + ulFuzzyHead.ToString("X") + "  レコード=" + updateValue.byteDriveID.ToString() + " " + updateValue.nBeforeParentMftRecordNo.ToString() + " " + updateValue.nMftRecordNo.ToString() + "  参照位置=" + j.ToString() + "  レコード番号リストバッファバイト数=" + nMftRecordNoListBytes.ToString() + "バイト");
                                    }

                                    // bFind is also set after the warning branch above. So the
                                    // not-registered warning below is logged only for keys that
                                    // matched nothing.
                                    bFind = true;
                                    break;
                                }
                            }

                            // A key that is not found is logged as a warning. It does not fail the
                            // update.
                            if (bFind == false)
                            {
                                clsLogger.WriteLog(LogLevel.WARNING, "削除対象MFTレコード未登録 : あいまい検索ファイル名見出し=0x" + ulFuzzyHead.ToString("X") + "  MFTレコード=" + updateValue.byteDriveID.ToString() + " " + updateValue.nBeforeParentMftRecordNo.ToString() + " " + updateValue.nMftRecordNo.ToString());
                            }
                        }

                        // The entry count remaining is the used length divided by 10.
                        clsLogger.WriteLog(LogLevel.DEBUG, "削除対象MFTレコード削除完了 : 0x" + ulFuzzyHead.ToString("X") + "  " + dicRemoveFuzzyHeadList[ulFuzzyHead].Count.ToString() + "件  リスト=" + (nMftRecordNoListBytes / 10).ToString() + "件");
                    }

                    // 追加対象MFTレコード入力開始

                    if ((dicAddFuzzyHeadList != null) && (dicAddFuzzyHeadList.ContainsKey(ulFuzzyHead) == true))
                    {
                        // Only the sign of CompareFileName's return value decides the order here.
                        // The ref outputs are simply passed through on each call.
                        int nCompareRet = 0;
                        int nRelationship = 0;
                        int nRelationship2 = 0;
                        UInt16 usIndexFileNameStartPos2 = 0;
                        UInt16 usIndexFileNameEndPos2 = 0;

                        // The dictionary keys are copied into an array so they can be reordered
                        // without changing the dictionary. Each insert is reached as
                        // dictionary[keys[i]], and the array starts in ascending key order.
                        int[] nAddFuzzyHeadListKeys = new int[dicAddFuzzyHeadList[ulFuzzyHead].Count];

                        int nAddFuzzyHeadListNo = 0;
                        foreach (int nGuideCode in dicAddFuzzyHeadList[ulFuzzyHead].Keys)
                        {
                            nAddFuzzyHeadListKeys[nAddFuzzyHeadListNo] = nGuideCode;
                            nAddFuzzyHeadListNo++;
                        }

                        // A single insert needs no sorting, so the comb sort runs only for two or
                        // more.
                        if (dicAddFuzzyHeadList[ulFuzzyHead].Count >= 2)
                        {
                            // まず追加対象MFTレコード番号リストを挿入用ファイル名でソートする
                            clsLogger.WriteLog(LogLevel.DEBUG, "追加対象MFTレコード格納リスト内部ソート開始 : 0x" + ulFuzzyHead.ToString("X") + "  " + dicAddFuzzyHeadList[ulFuzzyHead].Count.ToString() + "件");

                            // コムソート開始
                            int nGap = 0;
                            // Comb sort: each pass compares elements a gap apart and swaps them
                            // when the first name sorts after the second. The gap shrinks by 10/13
                            // after each pass until it reaches 1.
                            int nSwapCount = 0;
                            long lLoopCount;
                            long lMaxLoopCount;
                            int nPosSwap;
                            // The starting gap is the count times 10/13, rounded down. For 20
                            // inserts the gaps run 15, 11, 8, 6, 4, 3, 2, 1. For 2 inserts the
                            // starting gap is already 1.
                            nGap = (int)Math.Floor((double)dicAddFuzzyHeadList[ulFuzzyHead].Count * 10 / 13);
                            lLoopCount = 0;
                            // Caps the number of passes at count squared, computed as long so that
                            // large counts do not overflow int. If the cap is passed, an error is
                            // logged and the merge goes on with the order reached so far.
                            lMaxLoopCount = (long)dicAddFuzzyHeadList[ulFuzzyHead].Count * (long)dicAddFuzzyHeadList[ulFuzzyHead].Count;
                            while (true)
                            {
                                lLoopCount++;
                                if (lLoopCount > lMaxLoopCount)
                                {
                                    clsLogger.WriteLog(LogLevel.ERROR, "コムソート 最大ループエラー : " + lLoopCount.ToString());
                                    break;
                                }

                                // Gaps of 9 or 10 are replaced with 11. For example, 13 inserts
                                // give a first gap of 10, which becomes 11. That pass compares
                                // pairs (0,11) and (1,12), and the next gap is 8.
                                if ((nGap == 9) || (nGap == 10))
                                {
                                    nGap = 11;
                                }

                                nSwapCount = 0;

                                // 要素の比較ループ
                                for (int i = 0; i + nGap < dicAddFuzzyHeadList[ulFuzzyHead].Count; i++)
                                {
                                    // A positive result means the name at i sorts after the name
                                    // at i+gap. Equal names are not swapped.
                                    nCompareRet = fuzzyDictionary.CompareFileName(
                                    dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[i]].byteFuzzyFileName, 0, dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[i]].nFuzzyFileNameBytes,
                                    dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[i + nGap]].byteFuzzyFileName, 0, dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[i + nGap]].nFuzzyFileNameBytes,
                                    false, true, ref nRelationship, ref nRelationship2, ref usIndexFileNameStartPos2, ref usIndexFileNameEndPos2);

                                    // swap(_vector, i, i + _gap)
                                    if (nCompareRet > 0)
                                    {
                                        nPosSwap = nAddFuzzyHeadListKeys[i];
                                        nAddFuzzyHeadListKeys[i] = nAddFuzzyHeadListKeys[i + nGap];
                                        nAddFuzzyHeadListKeys[i + nGap] = nPosSwap;
                                        nSwapCount++;
                                    }
                                }

                                // At gap 1, passes repeat until one makes no swap. The gap never
                                // falls below 1, because it shrinks only while it is above 1, and
                                // 2 shrinks to 1.
                                if (nGap == 1)
                                {
                                    if (nSwapCount != 0)
                                    {
                                        continue;
                                    }

                                    break;
                                }

                                nGap = (int)Math.Floor(nGap * 10d / 13);
                            }

                            clsLogger.WriteLog(LogLevel.DEBUG, "追加対象MFTレコード格納リスト内部ソート完了 : 0x" + ulFuzzyHead.ToString("X") + "  " + dicAddFuzzyHeadList[ulFuzzyHead].Count.ToString() + "件");
                        }

                        clsLogger.WriteLog(LogLevel.DEBUG, "追加対象MFTレコード挿入開始 : 0x" + ulFuzzyHead.ToString("X") + "  " + dicAddFuzzyHeadList[ulFuzzyHead].Count.ToString() + "件");

                        // nListPos reads the stored list, nListPos2 indexes the sorted inserts,
                        // and nNewListPos writes the merged output. A zero nFileNameBytes2 means
                        // the current insert's name must be loaded again.
                        int nListPos = 0;
                        int nListPos2 = 0;
                        int nFileNameBytes2 = 0;
                        int nCompareRet2 = 0;
                        int nNewListPos = 0;

                        // The merged list can hold at most the stored bytes plus 10 per insert.
                        // When reallocating, the code reserves 20 bytes per insert. For example,
                        // 50 stored bytes and 3 inserts need 80 bytes and allocate 110.
                        if ((byteNewListBuf == null) || (byteNewListBuf.Length < (nMftRecordNoListBytes + ((dicAddFuzzyHeadList[ulFuzzyHead].Count) * 10))))
                        {
                            byteNewListBuf = new byte[nMftRecordNoListBytes + ((dicAddFuzzyHeadList[ulFuzzyHead].Count) * 10) * 2];
                        }

                        // 比較対象ファイル名のリスト全体のループ
                        while (nListPos < nMftRecordNoListBytes)
                        {
                            // The insert's name is copied once and reused until that insert is
                            // written. Its buffer is regrown to twice the needed length when too
                            // short.
                            if (nFileNameBytes2 <= 0)
                            {
                                // 長さを取得すればループごとに辞書は引かない
                                nFileNameBytes2 = dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[nListPos2]].nFuzzyFileNameBytes;
                                if ((byteFuzzyFolderName2 == null) || (byteFuzzyFolderName2.Length < nFileNameBytes2))
                                {
                                    byteFuzzyFolderName2 = new byte[nFileNameBytes2 * 2];
                                }

                                Array.Copy(dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[nListPos2]].byteFuzzyFileName, 0, byteFuzzyFolderName2, 0, nFileNameBytes2);
                            }

                            // 通常の場合は登録済MFTレコード番号 新規登録データとMFTレコード番号が一致した場合は登録済の方をリストに残さない
                            byte byteDriveID = byteMftRecordNoList[nListPos];
                            int nMftRecordNo = byteMftRecordNoList[nListPos + 5];
                            nMftRecordNo += byteMftRecordNoList[nListPos + 5 + 1] << 8;
                            nMftRecordNo += byteMftRecordNoList[nListPos + 5 + 2] << 16;
                            nMftRecordNo += byteMftRecordNoList[nListPos + 5 + 3] << 24;

                            // If the pending insert is already present (same drive and record
                            // number), the stored copy is skipped, so the insert takes its place
                            // in the merged order and the record appears once.
                            if ((byteDriveID == dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[nListPos2]].byteDriveID) && (nMftRecordNo == dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[nListPos2]].nMftRecordNo))
                            {
                                clsLogger.WriteLog(LogLevel.WARNING, "追加対象MFTレコード登録済 : 0x" + ulFuzzyHead.ToString("X") + "  " + clsDriveID.GetDriveLetter(byteDriveID) + "  レコード番号=" + nMftRecordNo.ToString());
                                nListPos += 10;
                                continue;
                            }

                            // Receives the length of the stored record's name. Only that many
                            // bytes of byteFuzzyFolderName are compared.
                            int nFileNameBytes = 0;
                            // When a stored record's name cannot be read, it is copied unchanged
                            // and the merge goes on with the next stored record.
                            if (GetFuzzyFolderName(byteDriveID, nMftRecordNo, ref byteFuzzyFolderName, ref nFileNameBytes) == false)
                            {
                                clsLogger.WriteLog(LogLevel.ERROR, "あいまい検索フォルダ名取得エラー : 0x" + ulFuzzyHead.ToString("X") + "  " + clsDriveID.GetDriveLetter(byteDriveID) + "  レコード番号=" + nMftRecordNo.ToString());
                                Array.Copy(byteMftRecordNoList, nListPos, byteNewListBuf, nNewListPos, 10);
                                nNewListPos += 10;
                                nListPos += 10;
                                continue;
                            }

                            // Compares the pending insert's name (first argument) with the stored
                            // entry's name (second). A negative result places the insert before
                            // the stored entry, and a positive one keeps the stored entry first.
                            nCompareRet2 = fuzzyDictionary.CompareFileName(
                                byteFuzzyFolderName2,
                                0,
                                nFileNameBytes2,
                                byteFuzzyFolderName,
                                0,
                                nFileNameBytes,
                                false,
                                true,
                                ref nRelationship,
                                ref nRelationship2,
                                ref usIndexFileNameStartPos2,
                                ref usIndexFileNameEndPos2);

                            // Equal names are ordered by the path-ordered list
                            // byteSortPathFolderList, made of 5-byte drive-plus-parent entries.
                            // Whichever entry's parent key appears first in that list goes first.
                            // A result still at 0 after the scan keeps the stored entry first.
                            if (nCompareRet2 == 0)
                            {
                                // Key of the insert's parent: drive ID plus nParentMftRecordNo
                                // little-endian, in the same layout as the path-list entries.
                                byte[] byteCheckSortListBuf = new byte[5];
                                byteCheckSortListBuf[0] = dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[nListPos2]].byteDriveID;
                                byteCheckSortListBuf[1] = (byte)((dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[nListPos2]].nParentMftRecordNo & 0x000000FF) >> 0);
                                byteCheckSortListBuf[2] = (byte)((dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[nListPos2]].nParentMftRecordNo & 0x0000FF00) >> 8);
                                byteCheckSortListBuf[3] = (byte)((dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[nListPos2]].nParentMftRecordNo & 0x00FF0000) >> 16);
                                byteCheckSortListBuf[4] = (byte)((dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[nListPos2]].nParentMftRecordNo & 0xFF000000) >> 24);

                                // Key of the stored entry's parent: drive ID plus bytes 1-4 of the
                                // stored entry, copied as they are.
                                byte[] byteNewSortListBuf = new byte[5];
                                byteNewSortListBuf[0] = byteDriveID;
                                Array.Copy(byteMftRecordNoList, nListPos + 1, byteNewSortListBuf, 1, 4);

                                // The insert's key is tested first at each position. So when both
                                // entries have the same parent, the result is -1 and the insert
                                // goes first.
                                for (int i = 0; i < nSortPathFolderListBytes; i += 5)
                                {
                                    if ((byteSortPathFolderList[i + 0] == byteCheckSortListBuf[0]) && (byteSortPathFolderList[i + 1] == byteCheckSortListBuf[1]) && (byteSortPathFolderList[i + 2] == byteCheckSortListBuf[2]) && (byteSortPathFolderList[i + 3] == byteCheckSortListBuf[3]) && (byteSortPathFolderList[i + 4] == byteCheckSortListBuf[4]))
                                    {
                                        nCompareRet2 = -1;
                                        break;
                                    }

                                    if ((byteSortPathFolderList[i + 0] == byteNewSortListBuf[0]) && (byteSortPathFolderList[i + 1] == byteNewSortListBuf[1]) && (byteSortPathFolderList[i + 2] == byteNewSortListBuf[2]) && (byteSortPathFolderList[i + 3] == byteNewSortListBuf[3]) && (byteSortPathFolderList[i + 4] == byteNewSortListBuf[4]))
                                    {
                                        nCompareRet2 = 1;
                                        break;
                                    }
                                }
                            }

                            // When the stored entry goes first, it is copied and the same insert
                            // stays pending for the next stored entry. Because ties left at 0 also
                            // land here, inserts follow stored entries with equal keys.
                            if (nCompareRet2 >= 0)
                            {
                                Array.Copy(byteMftRecordNoList, nListPos, byteNewListBuf, nNewListPos, 10);
                                nNewListPos += 10;
                                nListPos += 10;
                            }
                            else
                            {
                                // Writes the insert in the stored layout: drive ID, then
                                // nParentMftRecordNo, then nMftRecordNo, both little-endian.
                                byteNewListBuf[nNewListPos + 0] = dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[nListPos2]].byteDriveID;
                                byteNewListBuf[nNewListPos + 1] = (byte)((dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[nListPos2]].nParentMftRecordNo & 0x000000FF) >> 0);
                                byteNewListBuf[nNewListPos + 2] = (byte)((dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[nListPos2]].nParentMftRecordNo & 0x0000FF00) >> 8);
                                byteNewListBuf[nNewListPos + 3] = (byte)((dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[nListPos2]].nParentMftRecordNo & 0x00FF0000) >> 16);
                                byteNewListBuf[nNewListPos + 4] = (byte)((dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[nListPos2]].nParentMftRecordNo & 0xFF000000) >> 24);
                                byteNewListBuf[nNewListPos + 5] = (byte)((dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[nListPos2]].nMftRecordNo & 0x000000FF) >> 0);
                                byteNewListBuf[nNewListPos + 6] = (byte)((dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[nListPos2]].nMftRecordNo & 0x0000FF00) >> 8);
                                byteNewListBuf[nNewListPos + 7] = (byte)((dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[nListPos2]].nMftRecordNo & 0x00FF0000) >> 16);
                                byteNewListBuf[nNewListPos + 8] = (byte)((dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[nListPos2]].nMftRecordNo & 0xFF000000) >> 24);

                                nNewListPos += 10;

                                // Resets the name cache so the next insert's name is loaded on the
                                // next iteration.
                                nFileNameBytes2 = 0;
                                nListPos2++;

                                // Once the last insert is placed, the rest of the stored list is
                                // copied in one block. For example, with 100 stored bytes and
                                // nListPos at 40, 60 bytes are copied. The record-number check is
                                // not made against these remaining entries.
                                if (nListPos2 >= dicAddFuzzyHeadList[ulFuzzyHead].Count)
                                {
                                    Array.Copy(byteMftRecordNoList, nListPos, byteNewListBuf, nNewListPos, nMftRecordNoListBytes - nListPos);
                                    nNewListPos += nMftRecordNoListBytes - nListPos;

                                    break;
                                }
                            }
                        }

                        // 格納先リストの末尾に格納対象MFTレコード番号をリストのままの順序で追加
                        if (nListPos2 < dicAddFuzzyHeadList[ulFuzzyHead].Count)
                        {
                            clsLogger.WriteLog(LogLevel.DEBUG, "未登録の追加対象MFTレコードを末尾に追加 : 0x" + ulFuzzyHead.ToString("X") + "  " + nListPos2.ToString() + "～" + (dicAddFuzzyHeadList[ulFuzzyHead].Count - 1).ToString());

                            for (int i = nListPos2; i < dicAddFuzzyHeadList[ulFuzzyHead].Count; i++)
                            {
                                byteNewListBuf[nNewListPos + 0] = dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[i]].byteDriveID;
                                byteNewListBuf[nNewListPos + 1] = (byte)((dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[i]].nParentMftRecordNo & 0x000000FF) >> 0);
                                byteNewListBuf[nNewListPos + 2] = (byte)((dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[i]].nParentMftRecordNo & 0x0000FF00) >> 8);
                                byteNewListBuf[nNewListPos + 3] = (byte)((dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[i]].nParentMftRecordNo & 0x00FF0000) >> 16);
                                byteNewListBuf[nNewListPos + 4] = (byte)((dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[i]].nParentMftRecordNo & 0xFF000000) >> 24);
                                byteNewListBuf[nNewListPos + 5] = (byte)((dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[i]].nMftRecordNo & 0x000000FF) >> 0);
                                byteNewListBuf[nNewListPos + 6] = (byte)((dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[i]].nMftRecordNo & 0x0000FF00) >> 8);
                                byteNewListBuf[nNewListPos + 7] = (byte)((dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[i]].nMftRecordNo & 0x00FF0000) >> 16);
                                byteNewListBuf[nNewListPos + 8] = (byte)((dicAddFuzzyHeadList[ulFuzzyHead][nAddFuzzyHeadListKeys[i]].nMftRecordNo & 0xFF000000) >> 24);

                                nNewListPos += 10;
                            }
                        }

                        clsLogger.WriteLog(LogLevel.DEBUG, "追加対象MFTレコード挿入完了 : 0x" + ulFuzzyHead.ToString("X") + "  " + dicAddFuzzyHeadList[ulFuzzyHead].Count.ToString() + "件  新リストバッファサイズ=" + nNewListPos.ToString() + "バイト");

                        // The merged length becomes the new used length for this head.
                        nMftRecordNoListBytes = nNewListPos;

                        // Guards against the getter leaving the buffer null, so the copy below has
                        // a target.
                        if (byteMftRecordNoList == null)
                        {
                            byteMftRecordNoList = new byte[nMftRecordNoListBytes];
                        }

                        // The buffer only grows. When it is longer than needed, the bytes past the
                        // new used length are left as they were.
                        if (nMftRecordNoListBytes > byteMftRecordNoList.Length)
                        {
                            Array.Resize(ref byteMftRecordNoList, nMftRecordNoListBytes);
                        }

                        // The merged list is copied back into byteMftRecordNoList because that
                        // buffer is the one passed to the write-back.
                        Array.Copy(byteNewListBuf, 0, byteMftRecordNoList, 0, nMftRecordNoListBytes);
                    }

                    // 追加対象MFTレコード入力終了

                    if (UpdateSortFolderNameMftRecord(ulFuzzyHead, byteMftRecordNoList, nMftRecordNoListBytes) == false)
                    {
                        // The write-back runs for every head, even when no removals or inserts
                        // applied to it. A failure here stops the remaining heads.
                        clsLogger.WriteLog(LogLevel.ERROR, "追加／削除後ファイル名順ソートフォルダリスト反映エラー");
                        return false;
                    }
                }

                // Reached only after every head has been written back.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception in the loop, such as an out-of-range buffer index, is logged with
                // its target site and a stack trace and reported as false. Heads written before it
                // stay written.
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
            finally
            {
                // Drops the references to the working buffers. Nothing else in this method keeps
                // them.
                byteMftRecordNoList = null;
                byteListBuf = null;
                byteNewListBuf = null;
                byteFuzzyFolderName = null;
                byteFuzzyFolderName2 = null;
            }
        }

        /// <summary>
        /// ファイル名順ソートフォルダリストの反映データベース反映
        /// </summary>
        /// <param name="updateSortFileList">ファイル名順ソートフォルダリスト更新情報のリスト</param>
        /// <returns>true=成功 false=失敗</returns>
        private bool UpdateSortFileListFunction(List<clsUpdateSortListValue> updateSortFileList)
        {
            // Holds the stored file-name-ordered list for the current head through the ref calls
            // below. It is reused from one head to the next.
            byte[] byteSortFolderList = null;
            // AnalyzeUpdateSortList fills all six collections. Only the head set and the add and
            // remove dictionaries without All in their names are read here; the others are only
            // cleared in finally.
            HashSet<UInt64> hashSetAllFuzzyHeadList = null;
            Dictionary<UInt64, SortedDictionary<int, clsUpdateSortListValue>> dicAllAddFuzzyHeadList = null;
            Dictionary<UInt64, SortedDictionary<int, clsUpdateSortListValue>> dicAllRemoveFuzzyHeadList = null;
            HashSet<UInt64> hashSetFuzzyHeadList = null;
            Dictionary<UInt64, SortedDictionary<int, clsUpdateSortListValue>> dicAddFuzzyHeadList = null;
            Dictionary<UInt64, SortedDictionary<int, clsUpdateSortListValue>> dicRemoveFuzzyHeadList = null;

            try
            {
                // A null or empty update list returns success without calling
                // AnalyzeUpdateSortList.
                if ((updateSortFileList == null) || (updateSortFileList.Count <= 0))
                {
                    return true;
                }

                // Groups the updates by fuzzy file-name head into head sets and
                // SortedDictionary-per-head add and remove tables. If this step fails, it is the
                // only failure, apart from an exception, that returns false.
                if (AnalyzeUpdateSortList(
                    updateSortFileList,
                    ref hashSetAllFuzzyHeadList,
                    ref dicAllAddFuzzyHeadList,
                    ref dicAllRemoveFuzzyHeadList,
                    ref hashSetFuzzyHeadList,
                    ref dicAddFuzzyHeadList,
                    ref dicRemoveFuzzyHeadList) == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ソートファイルリスト更新情報 あいまい検索ファイル名見出し別格納エラー");
                    return false;
                }

                // With no heads, the method goes straight to the completion log and returns true.
                if ((hashSetFuzzyHeadList != null) && (hashSetFuzzyHeadList.Count > 0))
                {
                    // Each head is loaded, has its removals and then its inserts applied, and is
                    // written back. A failing step skips that head instead of aborting, unlike
                    // UpdateSortNameFolderList.
                    foreach (UInt64 ulFuzzyHead in hashSetFuzzyHeadList)
                    {
                        clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名順ソートファイルリスト反映開始 : 0x" + ulFuzzyHead.ToString("X"));

                        int nMftRecordNoListBytes = 0;

                        // If the stored list cannot be read, a warning is logged and this head is
                        // left untouched.
                        if (GetSortFileNameMftRecordBuf(ulFuzzyHead, ref byteSortFolderList, ref nMftRecordNoListBytes) == false)
                        {
                            clsLogger.WriteLog(LogLevel.WARNING, "ファイル名順ソートファイルリストバッファ レコード番号リスト取得エラー : 0x" + ulFuzzyHead.ToString("X"));
                            continue;
                        }

                        clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名順ソートファイルリスト : " + nMftRecordNoListBytes.ToString() + "件");

                        // Removal runs only when the stored list has bytes.
                        if ((nMftRecordNoListBytes > 0) && (dicRemoveFuzzyHeadList != null) && (dicRemoveFuzzyHeadList.ContainsKey(ulFuzzyHead) == true))
                        {
                            foreach (int nGuideCode in dicRemoveFuzzyHeadList[ulFuzzyHead].Keys)
                            {
                                // RemoveMftRecordList is given the FILENAME list type, the drive
                                // ID, nBeforeParentMftRecordNo, nMftRecordNo and
                                // byteBeforeMultiFileNameIndex. It updates the buffer and its
                                // length through ref. A failed removal is logged and the next one
                                // is tried.
                                if (RemoveMftRecordList(SORT_LIST_TYPE.FILENAME, dicRemoveFuzzyHeadList[ulFuzzyHead][nGuideCode].byteDriveID, dicRemoveFuzzyHeadList[ulFuzzyHead][nGuideCode].nBeforeParentMftRecordNo, dicRemoveFuzzyHeadList[ulFuzzyHead][nGuideCode].nMftRecordNo, dicRemoveFuzzyHeadList[ulFuzzyHead][nGuideCode].byteBeforeMultiFileNameIndex, ref byteSortFolderList, ref nMftRecordNoListBytes) == false)
                                {
                                    clsLogger.WriteLog(LogLevel.WARNING, "ファイル名順ソートファイルリスト削除エラー : " + dicRemoveFuzzyHeadList[ulFuzzyHead][nGuideCode].nMftRecordNo.ToString());
                                    continue;
                                }
                            }
                        }

                        if ((dicAddFuzzyHeadList != null) && (dicAddFuzzyHeadList.ContainsKey(ulFuzzyHead) == true))
                        {
                            // AddMftRecordList receives the whole SortedDictionary of inserts for
                            // this head. If it fails, the head is not written back, so the
                            // removals just applied to the local buffer are not saved either.
                            if (AddMftRecordList(SORT_LIST_TYPE.FILENAME, dicAddFuzzyHeadList[ulFuzzyHead], ref byteSortFolderList, ref nMftRecordNoListBytes, 0) == false)
                            {
                                clsLogger.WriteLog(LogLevel.WARNING, "パス順ソートファイルリスト追加エラー : 0x" + ulFuzzyHead.ToString("X"));
                                continue;
                            }
                        }

                        // Writes the updated buffer and length back for this head. A failure is
                        // only logged, and the loop moves on.
                        if (UpdateSortFileNameMftRecordBuf(ulFuzzyHead, byteSortFolderList, nMftRecordNoListBytes) == false)
                        {
                            clsLogger.WriteLog(LogLevel.WARNING, "パス順ソートファイルリスト MFTレコードバッファ反映エラー : 0x" + ulFuzzyHead.ToString("X"));
                            continue;
                        }

                        clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名順ソートファイルリスト反映完了 : 0x" + ulFuzzyHead.ToString("X"));
                    }
                }

                // Returns true even when some heads were skipped with warnings.
                clsLogger.WriteLog(LogLevel.DEBUG, "ソートファイルリスト更新情報反映完了");
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged with its target site and a stack trace and reported as
                // false. Heads already written back stay as they are.
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
            finally
            {
                // Clears and drops every collection that AnalyzeUpdateSortList created, whether
                // the method succeeded, failed or threw.
                byteSortFolderList = null;

                if (hashSetAllFuzzyHeadList != null)
                {
                    hashSetAllFuzzyHeadList.Clear();
                    hashSetAllFuzzyHeadList = null;
                }

                if (dicAllAddFuzzyHeadList != null)
                {
                    dicAllAddFuzzyHeadList.Clear();
                    dicAllAddFuzzyHeadList = null;
                }

                if (dicAllRemoveFuzzyHeadList != null)
                {
                    dicAllRemoveFuzzyHeadList.Clear();
                    dicAllRemoveFuzzyHeadList = null;
                }

                if (hashSetFuzzyHeadList != null)
                {
                    hashSetFuzzyHeadList.Clear();
                    hashSetFuzzyHeadList = null;
                }

                if (dicAddFuzzyHeadList != null)
                {
                    dicAddFuzzyHeadList.Clear();
                    dicAddFuzzyHeadList = null;
                }

                if (dicRemoveFuzzyHeadList != null)
                {
                    dicRemoveFuzzyHeadList.Clear();
                    dicRemoveFuzzyHeadList = null;
                }
            }
        }
    }
}
