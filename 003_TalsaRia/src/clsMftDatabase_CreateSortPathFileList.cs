/*
 * Builds a path-ordered file list in a growable byte buffer, and runs the worker side of the
 * per-heading sort of the name-ordered list. CreateSortPathFileList works in three passes. It
 * counts entries per drive/record key from the per-drive MFT data. It then lays out one fixed-size
 * block per folder, taken in the order of the path-sorted folder list. Last, it walks the
 * name-sorted list and uses WriteSortPathListRecord to append each file into its parent folder's
 * block, so files stay in name order within a folder. CreateSortNameList loops on
 * AssignSortFileListThreadValue under thisLock, taking one group at a time from the shared read
 * cursor nSortNameListReadBytes, and sorts that group outside the lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using common;

namespace TalsaRia
{
    public partial class clsMftDatabase
    {
        // ファイル名順ソートファイルリスト→パス順ソートファイルリスト作成
        private bool CreateSortPathFileList(SortedDictionary<byte, clsGetMftDataValue> dicGetMftData, ref byte[] byteSortPathFolderList, int nSortPathFolderListBytes, ref byte[] byteSortFileNameList, int nSortFileNameListBytes, ref byte[] byteSortPathFileList, ref int nSortPathFileListBytes)
        {
            try
            {
                // Without the per-drive MFT data the capacity counts cannot be built, so the
                // method stops before touching any output.
                if (dicGetMftData == null)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "MFT取得データ未登録");
                    return false;
                }

                // An empty folder list or an empty name list is treated as nothing to build: the
                // method returns false and leaves the output buffer and byte count unchanged.
                if (nSortPathFolderListBytes <= 0)
                {
                    clsLogger.WriteLog(LogLevel.INFORMATION, "パス順ソートフォルダリストなし");
                    return false;
                }

                if (nSortFileNameListBytes <= 0)
                {
                    clsLogger.WriteLog(LogLevel.INFORMATION, "ファイル名順ソートファイルリストなし");
                    return false;
                }

                // 親ドライブ／レコード番号別件数（存在するレコード番号の辞書）作成
                Dictionary<ulong, int> dicParentMftRecordNoList = new Dictionary<ulong, int>();
                // First pass: for each drive, count how many entries fall on each drive/record
                // key. These counts later become the slot capacity of each folder block.
                foreach (byte byteDriveID in dicGetMftData.Keys)
                {
                    clsGetMftDataValue mftData = dicGetMftData[byteDriveID];
                    Dictionary<ulong, int> dicMftRecordNoList = new Dictionary<ulong, int>();
                    // Each entry in byteFileMftRecordNoList is 10 bytes. Bytes 1-4 and 5-8 hold
                    // two little-endian 32-bit record numbers, and byte 9 is a flag. Byte 0 is not
                    // read here.
                    for (int i = 0; i < mftData.nFileMftRecordNoListCount; i++)
                    {
                        int nMftRecordNo = mftData.byteFileMftRecordNoList[10 * i + 1];
                        nMftRecordNo += (mftData.byteFileMftRecordNoList[10 * i + 1 + 1] << 8);
                        nMftRecordNo += (mftData.byteFileMftRecordNoList[10 * i + 1 + 2] << 16);
                        nMftRecordNo += (mftData.byteFileMftRecordNoList[10 * i + 1 + 3] << 24);
                        int nParentMftRecordNo = mftData.byteFileMftRecordNoList[10 * i + 5];
                        nParentMftRecordNo += (mftData.byteFileMftRecordNoList[10 * i + 5 + 1] << 8);
                        nParentMftRecordNo += (mftData.byteFileMftRecordNoList[10 * i + 5 + 2] << 16);
                        nParentMftRecordNo += (mftData.byteFileMftRecordNoList[10 * i + 5 + 3] << 24);
                        // A zero flag means one name for the entry, so the key built from bytes
                        // 1-4 gets one count. A nonzero flag sends the entry through
                        // dicMultiFileInfoList, where it can add one count per stored name.
                        if (mftData.byteFileMftRecordNoList[10 * i + 9] == 0)
                        {
                            // The key puts the drive ID in bits 32-39 above the 32-bit record
                            // number. For example, drive 2 with record 5 gives 0x2_0000_0005, so
                            // the same record number on two drives never collides.
                            ulong ulKey = (ulong)nMftRecordNo + (((ulong)byteDriveID) << 32);
                            if (!dicMftRecordNoList.ContainsKey(ulKey))
                            {
                                dicMftRecordNoList.Add(ulKey, 1);
                            }
                            else
                            {
                                dicMftRecordNoList[ulKey]++;
                            }
                        }
                        else
                        {
                            // ##### １レコードに複数のファイルリストデータをマージした場合（複数のファイル名）のためバッファは格納件数分加算
                            foreach (int nKey in mftDataValue[byteDriveID].dicMultiFileInfoList.Keys)
                            {
                                // For each key of the drive's dicMultiFileInfoList, the entry's
                                // nParentMftRecordNo is turned into a drive/record key and
                                // counted. This lets one record add capacity to several folder
                                // blocks.
                                byte byteKey = (byte)nKey;
                                ulong ulKey = (ulong)mftDataValue[byteDriveID].dicMultiFileInfoList[nParentMftRecordNo][byteKey].nParentMftRecordNo + (((ulong)byteDriveID) << 32);
                                if (!dicMftRecordNoList.ContainsKey(ulKey))
                                {
                                    dicMftRecordNoList.Add(ulKey, 1);
                                }
                                else
                                {
                                    dicMftRecordNoList[ulKey]++;
                                }
                            }
                        }
                    }

                    if (dicMftRecordNoList.Count > 0)
                    {
                        // Concat followed by ToDictionary throws on a repeated key. Each drive is
                        // visited once and its drive ID is part of every key, so keys from
                        // different drives stay distinct.
                        dicParentMftRecordNoList = dicParentMftRecordNoList.Concat(dicMftRecordNoList).ToDictionary(x => x.Key, x => x.Value);
                        dicMftRecordNoList.Clear();
                    }
                }

                // パス順ソートファイルリストバッファ作成
                int nSortFolderListCount = 0;               // ソート済フォルダリスト件数
                // nFileListGroupCount is the number of 5-byte file slots reserved in the current
                // folder's block. The multiply by 1.0 and cast back leave the count unchanged.
                int nFileListGroupCount = 0;                // 格納領域件数
                nSortPathFileListBytes = 0;                 // パス順ソートリストバイト数
                Dictionary<ulong, int> dicParentMftRecordPosList = new Dictionary<ulong, int>();
                // Second pass: the folder list holds 5-byte entries (drive ID, then a
                // little-endian record number), already in path order. One block is emitted per
                // entry, in that order.
                for (int i = 0; i < nSortPathFolderListBytes; i += 5)
                {
                    byte byteDriveID = byteSortPathFolderList[i];
                    int nMftRecordNo = byteSortPathFolderList[i + 1];
                    nMftRecordNo += (byteSortPathFolderList[i + 1 + 1] << 8);
                    nMftRecordNo += (byteSortPathFolderList[i + 1 + 2] << 16);
                    nMftRecordNo += (byteSortPathFolderList[i + 1 + 3] << 24);
                    ulong ulMftRecordNo = (ulong)nMftRecordNo + (((ulong)byteDriveID) << 32);
                    // A folder with no counted entries still gets a 13-byte header with zero
                    // capacity, so its position can still be found later.
                    if (!dicParentMftRecordNoList.ContainsKey(ulMftRecordNo))
                    {
                        nSortFolderListCount = 0;
                        nFileListGroupCount = 0;
                    }
                    else
                    {
                        nSortFolderListCount = dicParentMftRecordNoList[ulMftRecordNo];
                        if (nSortFolderListCount < 0)
                        {
                            clsLogger.WriteLog(LogLevel.WARNING, "親フォルダ別格納件数リスト 格納領域件数不正エラー : " + nSortFolderListCount.ToString());
                            return false;
                        }

                        nFileListGroupCount = 0;
                        if (nSortFolderListCount >= 1)
                        {
                            // Every count of one or more reserves exactly that many slots, so a
                            // folder with 3 counted entries gets a 13 + 15 = 28 byte block.
                            nFileListGroupCount = (int)((double)nSortFolderListCount * 1.0);
                        }
                    }

                    // サイズ拡張
                    if (byteSortPathFileList.Length < (nSortPathFileListBytes + 13 + (5 * nFileListGroupCount)))
                    {
                        // Growth adds the required end position plus 1,000,000 bytes to the
                        // current length. For example, at 100 bytes used with capacity 3, the
                        // required end is 128, so the new size is 100 + 128 + 1000000 = 1000228.
                        int nSize = nSortPathFileListBytes + (nSortPathFileListBytes + 13 + (5 * nFileListGroupCount)) + 1000000;
                        clsLogger.WriteLog(LogLevel.WARNING, "パス順ソートファイルリストバッファサイズ拡張 : " + byteSortPathFileList.Length.ToString() + "バイト→" + nSize.ToString() + "バイト");
                        Array.Resize(ref byteSortPathFileList, nSize);
                    }

                    // ドライブID／親MFTレコード番号／MFTレコード番号リスト バイトリスト格納件数／（右詰：フォルダ格納件数 / 左空白：MFTレコード番号格納済件数）
                    dicParentMftRecordPosList.Add(ulMftRecordNo, nSortPathFileListBytes);
                    // The block's start offset has just been recorded in
                    // dicParentMftRecordPosList. Add throws if the same folder appears twice, and
                    // the catch below then returns false. The header is: drive ID (1 byte), record
                    // number (4 bytes), slot capacity (4 bytes), slots filled (4 bytes, starting
                    // at 0). All values are little-endian.
                    byteSortPathFileList[nSortPathFileListBytes] = byteDriveID;
                    byteSortPathFileList[nSortPathFileListBytes + 1] = (byte)(nMftRecordNo & 0xFF);
                    byteSortPathFileList[nSortPathFileListBytes + 1 + 1] = (byte)((nMftRecordNo & 0xFF00) >> 8);
                    byteSortPathFileList[nSortPathFileListBytes + 1 + 2] = (byte)((nMftRecordNo & 0xFF0000) >> 16);
                    byteSortPathFileList[nSortPathFileListBytes + 1 + 3] = (byte)((nMftRecordNo & 0xFF000000) >> 24);
                    byteSortPathFileList[nSortPathFileListBytes + 5] = (byte)(nFileListGroupCount & 0xFF);
                    byteSortPathFileList[nSortPathFileListBytes + 5 + 1] = (byte)((nFileListGroupCount & 0xFF00) >> 8);
                    byteSortPathFileList[nSortPathFileListBytes + 5 + 2] = (byte)((nFileListGroupCount & 0xFF0000) >> 16);
                    byteSortPathFileList[nSortPathFileListBytes + 5 + 3] = (byte)((nFileListGroupCount & 0xFF000000) >> 24);
                    byteSortPathFileList[nSortPathFileListBytes + 9] = 0x00;
                    byteSortPathFileList[nSortPathFileListBytes + 9 + 1] = 0x00;
                    byteSortPathFileList[nSortPathFileListBytes + 9 + 2] = 0x00;
                    byteSortPathFileList[nSortPathFileListBytes + 9 + 3] = 0x00;
                    // The offset moves past the header and all reserved slots, so the next
                    // folder's block starts right after this one even before any slot is filled.
                    nSortPathFileListBytes += (13 + (5 * nFileListGroupCount));
                }

                clsLogger.WriteLog(LogLevel.INFORMATION, "パス順ソートファイルリストバイト数 : " + nSortPathFileListBytes.ToString() + "バイト");
                // Third pass: walk the name-ordered list group by group. Each group is a 16-byte
                // header followed by 10-byte entries, and WriteSortPathListRecord drops each file
                // into its parent folder's block.
                int nIndex = 0;
                while (nIndex < nSortFileNameListBytes)
                {
                    // Header bytes 8-11 hold the group's capacity in entries, and bytes 12-15 hold
                    // how many entries are actually used. Bytes 0-7 are not read here.
                    int nSortFileListCount = byteSortFileNameList[nIndex + 8];
                    nSortFileListCount += (byteSortFileNameList[nIndex + 8 + 1] << 8);
                    nSortFileListCount += (byteSortFileNameList[nIndex + 8 + 2] << 16);
                    nSortFileListCount += (byteSortFileNameList[nIndex + 8 + 3] << 24);
                    if (nSortFileListCount < 0)
                    {
                        clsLogger.WriteLog(LogLevel.WARNING, "パス順ソートファイルリスト 格納領域件数不正エラー");
                        return false;
                    }

                    int nGetCount = byteSortFileNameList[nIndex + 12];
                    nGetCount += (byteSortFileNameList[nIndex + 12 + 1] << 8);
                    nGetCount += (byteSortFileNameList[nIndex + 12 + 2] << 16);
                    nGetCount += (byteSortFileNameList[nIndex + 12 + 3] << 24);
                    // Only the first nGetCount entries are read. The jump at the end of the group
                    // skips all nSortFileListCount entries, including any unused ones.
                    nIndex += 16;
                    for (int j = 0; j < nGetCount; j++)
                    {
                        // Each name-list entry holds a drive ID, a little-endian record number at
                        // bytes 1-4 that picks the target folder block, another at bytes 5-8 that
                        // is the value written into the slot, and a flag at byte 9.
                        byte byteDriveID = byteSortFileNameList[nIndex + 10 * j];
                        int nParentMftRecordNo = byteSortFileNameList[nIndex + 10 * j + 1];
                        nParentMftRecordNo += (byteSortFileNameList[nIndex + 10 * j + 1 + 1] << 8);
                        nParentMftRecordNo += (byteSortFileNameList[nIndex + 10 * j + 1 + 2] << 16);
                        nParentMftRecordNo += (byteSortFileNameList[nIndex + 10 * j + 1 + 3] << 24);
                        int nMftRecordNo = byteSortFileNameList[nIndex + 10 * j + 5];
                        nMftRecordNo += (byteSortFileNameList[nIndex + 10 * j + 5 + 1] << 8);
                        nMftRecordNo += (byteSortFileNameList[nIndex + 10 * j + 5 + 2] << 16);
                        nMftRecordNo += (byteSortFileNameList[nIndex + 10 * j + 5 + 3] << 24);
                        // A zero flag writes one slot. A nonzero flag writes one slot per key of
                        // dicMultiFileInfoList, each under that entry's own nParentMftRecordNo, so
                        // one file can appear under several folders.
                        if (byteSortFileNameList[nIndex + 10 * j + 9] == 0)
                        {
                            if (!WriteSortPathListRecord(byteDriveID, nParentMftRecordNo, nMftRecordNo, dicParentMftRecordPosList, ref byteSortPathFileList))
                            {
                                clsLogger.WriteLog(LogLevel.WARNING, "パス順ソートファイルリストにドライブID／MFTレコード番号書き込みエラー : " + clsDriveID.GetDriveLetter(byteDriveID) + "  親レコード番号=" + nParentMftRecordNo.ToString());
                                return false;
                            }
                        }
                        else
                        {
                            // ##### ファイル名追加分
                            foreach (int nKey in mftDataValue[byteDriveID].dicMultiFileInfoList.Keys)
                            {
                                byte byteKey = (byte)nKey;
                                if (!WriteSortPathListRecord(byteDriveID, mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteKey].nParentMftRecordNo, nMftRecordNo, dicParentMftRecordPosList, ref byteSortPathFileList))
                                {
                                    clsLogger.WriteLog(LogLevel.WARNING, "パス順ソートファイルリストにドライブID／レコード番号書き込みエラー（複数ファイル名） : " + clsDriveID.GetDriveLetter(byteDriveID) + "  親レコード番号=" + nParentMftRecordNo.ToString());
                                    return false;
                                }
                            }
                        }
                    }

                    // The group's end is at the header plus capacity × 10 bytes. For example, a
                    // group with capacity 4 and 2 used entries spans 16 + 40 bytes.
                    nIndex += 10 * nSortFileListCount;
                }

                return true;
            }
            catch (Exception e)
            {
                // Any exception, such as an index beyond a buffer or a repeated folder key, is
                // logged with a stack trace and turned into a false result.
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        // パス順ソートファイルリストに親MFTレコード番号対応行に書き込み
        private bool WriteSortPathListRecord(byte byteDriveID, int nParentMftRecordNo, int nMftRecordNo, Dictionary<ulong, int> dicParentMftRecordPosList, ref byte[] byteSortPathFileList)
        {
            try
            {
                int nFileListPos = 0;
                // The key is built the same way as in CreateSortPathFileList, with the drive ID
                // shifted above the 32-bit parent record number, so it matches the keys in
                // dicParentMftRecordPosList.
                ulong ulMftRecordNo = (ulong)nParentMftRecordNo + (((ulong)byteDriveID) << 32);
                // A parent with no block in the folder list is passed over: nothing is written,
                // and the method still returns true.
                if (dicParentMftRecordPosList.ContainsKey(ulMftRecordNo))
                {
                    nFileListPos = dicParentMftRecordPosList[ulMftRecordNo];
                    int nSortFileListCount = byteSortPathFileList[nFileListPos + 5];
                    nSortFileListCount += (byteSortPathFileList[nFileListPos + 5 + 1] << 8);
                    nSortFileListCount += (byteSortPathFileList[nFileListPos + 5 + 2] << 16);
                    nSortFileListCount += (byteSortPathFileList[nFileListPos + 5 + 3] << 24);
                    int nGetCount = byteSortPathFileList[nFileListPos + 9];          // ※バイトリストだが実MFTレコード番号格納件数
                    nGetCount += (byteSortPathFileList[nFileListPos + 9 + 1] << 8);
                    nGetCount += (byteSortPathFileList[nFileListPos + 9 + 2] << 16);
                    nGetCount += (byteSortPathFileList[nFileListPos + 9 + 3] << 24);
                    // If the filled count has reached the block's capacity, there is no free slot.
                    // The call logs and returns false, and the caller then stops the whole build.
                    if (nSortFileListCount <= nGetCount)
                    {
                        clsLogger.WriteLog(LogLevel.WARNING, "レコード番号登録上限エラー : " + clsDriveID.GetDriveLetter(byteDriveID) + "  親MFTレコード番号=" + nParentMftRecordNo.ToString() + "  格納容量=" + nSortFileListCount.ToString() + "件  登録済=" + nGetCount.ToString() + "件");
                        return false;
                    }
                    else
                    {
                        // Slots follow the 13-byte header in fill order. For example, a block at
                        // offset 200 with 2 slots filled gets its next slot at 200 + 13 + 10 =
                        // 223.
                        int nPos = nFileListPos + 13 + 5 * nGetCount;
                        byteSortPathFileList[nPos] = byteDriveID;
                        byteSortPathFileList[nPos + 1] = (byte)(nMftRecordNo & 0xFF);
                        byteSortPathFileList[nPos + 1 + 1] = (byte)((nMftRecordNo & 0xFF00) >> 8);
                        byteSortPathFileList[nPos + 1 + 2] = (byte)((nMftRecordNo & 0xFF0000) >> 16);
                        byteSortPathFileList[nPos + 1 + 3] = (byte)((nMftRecordNo & 0xFF000000) >> 24);
                        // The filled count in header bytes 9-12 is written back at once, so the
                        // next call for the same folder targets the following slot.
                        nGetCount++;
                        byteSortPathFileList[nFileListPos + 9] = (byte)(nGetCount & 0xFF);
                        byteSortPathFileList[nFileListPos + 9 + 1] = (byte)((nGetCount & 0xFF00) >> 8);
                        byteSortPathFileList[nFileListPos + 9 + 2] = (byte)((nGetCount & 0xFF0000) >> 16);
                        byteSortPathFileList[nFileListPos + 9 + 3] = (byte)((nGetCount & 0xFF000000) >> 24);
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

        // （あいまい検索対応・初回のみ）ファイル名順ソートリスト作成
        private bool CreateSortNameList(int nThreadNo, bool bFolder, ref clsSortFileListThreadValue[] listThreadValue, ref SortedDictionary<byte, clsGetMftDataValue> dicGetMftData, ref Dictionary<ulong, int> dicAllDriveFolderSortList, ref byte[] byteSortNameList, int nSortNameListBytes)
        {
            try
            {
                // Each worker thread repeats this loop: take one group under the lock, sort it
                // outside the lock, and continue until no group remains.
                while (true)
                {
                    // ファイル名順ソートリスト割り当て
                    lock (thisLock)
                    {
                        // Assigning a group also writes the thread's previous sorted group back
                        // into byteSortNameList and moves the shared cursor, so both must happen
                        // inside thisLock. If assignment fails, the loop only logs and breaks, and
                        // the method returns true.
                        if (!AssignSortFileListThreadValue(nThreadNo, bFolder, ref listThreadValue[nThreadNo], ref byteSortNameList, nSortNameListBytes))
                        {
                            clsLogger.WriteLog(LogLevel.ERROR, "ファイルリストソートスレッド値割り当て／ファイル名順ソートリスト更新エラー : スレッド番号=" + nThreadNo.ToString());
                            break;
                        }
                    }

                    // A zero count after assignment means the shared cursor has reached the end of
                    // the list. This is the normal way the loop ends.
                    if ((listThreadValue[nThreadNo] == null) || (listThreadValue[nThreadNo].nSortListCount <= 0))
                    {
                        clsLogger.WriteLog(LogLevel.INFORMATION, "ファイルリストソートスレッド値割り当て終了 : スレッド番号=" + nThreadNo.ToString());
                        break;
                    }

                    // あいまい検索ファイル名見出し別MFTレコードソート
                    if (!SortFileList(dicGetMftData, dicAllDriveFolderSortList, 8, nThreadNo, true, ref listThreadValue))
                    {
                        // SortFileList is called with 8 and true on the thread's work buffer. If
                        // it fails, the thread's slot is cleared, so its unsorted group is not
                        // written back by a later assignment.
                        clsLogger.WriteLog(LogLevel.ERROR, "あいまい検索ファイル名見出し別MFTレコードソートエラー : スレッド番号=" + nThreadNo.ToString());
                        listThreadValue[nThreadNo] = null;
                        return false;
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

        // ファイルリストソートスレッド値割り当て／ファイル名順ソートリスト更新
        private bool AssignSortFileListThreadValue(int nThreadNo, bool bFolder, ref clsSortFileListThreadValue threadValue, ref byte[] byteSortNameList, int nSortNameListBytes)
        {
            try
            {
                // ファイル名順ソート済データリスト更新＆スレッド管理配列初期化
                if (threadValue == null)
                {
                    // A thread's value object is created on its first call and reused after that,
                    // so its work buffer can be kept across groups.
                    threadValue = new clsSortFileListThreadValue();
                }

                if (threadValue.nSortListCount > 0)
                {
                    // The group sorted by the previous round is copied from the work buffer back
                    // to its original offset. This happens before nSortListCount is cleared, so a
                    // finished group is written back before a new one is taken.
                    Array.Copy(threadValue.byteWorkSortList, 0, byteSortNameList, threadValue.nSortListOffset, (threadValue.nSortListCount * 10));
                    threadValue.nSortListCount = 0;
                }

                // ファイル名順ソートリスト外
                if (nSortNameListReadBytes >= nSortNameListBytes)
                {
                    // The end of the list leaves nSortListCount at 0 and returns true.
                    // CreateSortNameList reads this as "no more work", not as an error.
                    clsLogger.WriteLog(LogLevel.INFORMATION, "ファイル名順ソートリスト ソート完了");
                    threadValue.nSortListCount = 0;
                    return true;
                }

                // スレッド別ソートリスト位置作成
                int nOffset = nSortNameListReadBytes;
                // The scan starts at the shared cursor and continues until it finds one group with
                // at least two entries to hand to this thread.
                threadValue.nSortListCount = 0;
                int nAreaCount = 0;
                int nSortCount = 0;
                while (nOffset < nSortNameListBytes)
                {
                    // ※ハッシュは取得しない
                    ulong _ = (ulong)byteSortNameList[nOffset] + ((ulong)byteSortNameList[nOffset + 1] << 8) + ((ulong)byteSortNameList[nOffset + 2] << 16) + ((ulong)byteSortNameList[nOffset + 3] << 24) + ((ulong)byteSortNameList[nOffset + 4] << 32) + ((ulong)byteSortNameList[nOffset + 5] << 40) + ((ulong)byteSortNameList[nOffset + 6] << 48);
                    // Bytes 0-6 of the header are combined into a value that is thrown away, and
                    // the drive ID in byte 7 is not used further. Only the two counts matter here.
                    byte byteDriveID = byteSortNameList[nOffset + 7];
                    nOffset += 8;
                    // nAreaCount is the group's capacity in 10-byte entries, and nSortCount is how
                    // many of them hold data.
                    nAreaCount = byteSortNameList[nOffset];                                     // 格納領域件数
                    nAreaCount += (byteSortNameList[nOffset + 1] << 8);
                    nAreaCount += (byteSortNameList[nOffset + 2] << 16);
                    nAreaCount += (byteSortNameList[nOffset + 3] << 24);
                    nOffset += 4;
                    nSortCount = byteSortNameList[nOffset];                                     // 格納件数
                    nSortCount += (byteSortNameList[nOffset + 1] << 8);
                    nSortCount += (byteSortNameList[nOffset + 2] << 16);
                    nSortCount += (byteSortNameList[nOffset + 3] << 24);
                    nOffset += 4;
                    // A zero or negative capacity, a negative count, or a count above capacity
                    // means the list layout cannot be trusted.
                    if ((nAreaCount <= 0) || (nSortCount < 0) || (nAreaCount < nSortCount))
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "件数エラー : 格納領域件数=" + nAreaCount.ToString() + "  件数=" + nSortCount.ToString());
                        // Setting the shared cursor to int.MaxValue makes every later assignment,
                        // on any thread, see the end of the list and stop.
                        nSortNameListReadBytes = int.MaxValue;
                        return false;
                    }

                    // Groups with 0 or 1 entries are already in order, so they are skipped without
                    // copying.
                    if (nSortCount >= 2)
                    {
                        threadValue.nSortListOffset = nOffset;                                  // バイトリストの先頭位置を保持
                        threadValue.nSortListCount = nSortCount;
                        if ((threadValue.byteWorkSortList == null) || (threadValue.byteWorkSortList.Length < (nSortCount * 10)))
                        {
                            // The work buffer is reallocated only when too small, and then at
                            // twice the needed size. For example, 50 entries need 500 bytes and
                            // get a 1000-byte buffer, so later groups of up to 100 entries reuse
                            // it.
                            threadValue.byteWorkSortList = new byte[(nSortCount * 10) * 2];
                        }

                        if (threadValue.nSortListCount > 0)
                        {
                            Array.Copy(byteSortNameList, threadValue.nSortListOffset, threadValue.byteWorkSortList, 0, (threadValue.nSortListCount * 10));
                        }
                    }

                    // 次のソートデータ位置
                    nOffset += (nAreaCount * 10);
                    // nOffset has already moved past the whole group, so the cursor saved below
                    // points at the next group header.
                    if (threadValue.nSortListCount > 0)
                    {
                        break;
                    }
                }

                // 次の格納先頭位置
                nSortNameListReadBytes = nOffset;
                // ※あいまい検索ファイル名見出し別MFTレコードソートを初回のみのパス順ソートファイルリスト作成スレッド（スレッド番号＝０）に統合
                if ((nThreadNo == 0) && (bFolder == false))
                {
                    // Progress is mapped onto the range 30 to 80 by how much of the list has been
                    // read. For example, reading 500 of 1000 bytes reports 30 + 25 = 55. Only
                    // thread 0, in the non-folder run, reports progress.
                    Program.mainData.SetCreateIndex(254, 30 + (int)((double)nSortNameListReadBytes / (double)nSortNameListBytes * 50.0));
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
    }
}
