/*
 * Builds byte-array indexes from per-drive MFT data: a list grouped by fuzzy-search head code, and
 * a per-drive list of folders in path order. InitSortFileNameList first lays out one block per
 * distinct head code and records each block's offset in a dictionary. Each block has a 16-byte
 * header (8-byte code, 4-byte capacity, 4-byte stored count) followed by room for capacity 10-byte
 * entries. It then walks a list of 10-byte records and hands each one to AddSortListMftRecordNo,
 * which derives a head code from the record's fuzzy file name and appends the entry to that block.
 * CreateSortPathFolderList groups one drive's folders by parent, sorts each group through
 * SortFileList, packs the sorted groups into one buffer, then writes the root entry and calls
 * WriteSortFolderList; all multi-byte integers are little-endian, and each method logs exceptions
 * and returns false instead of throwing.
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
        /// <summary>
        /// Returns true once both passes finish, even when individual records were skipped. It
        /// returns false only when an exception escapes the outer try, for example a code in
        /// nFuzzyHeadCodeList with no entry in dicFuzzyHeadCodeCount. The ref outputs are reset
        /// first, so after a false result they may hold a partly built list.
        /// </summary>
        private bool InitSortFileNameList(SortedDictionary<byte, clsGetMftDataValue> dicGetMftData, ulong[] nFuzzyHeadCodeList, Dictionary<ulong, int> dicFuzzyHeadCodeCount, Int32 nMftRecordNoListBytes, ref byte[] byteMftRecordNoList, ref byte[] byteSortFileNameList, ref Int32 nSortFileNameListUseBytes, ref Dictionary<ulong, int> dicFuzzyHeadCodePosList)
        {
            // ファイル名順ソートリストを初期化

            try
            {
                // An existing buffer is reused and only grown, never shrunk; bytes outside the
                // headers and entries written below keep whatever they held before.
                if (byteSortFileNameList == null)
                {
                    byteSortFileNameList = new byte[1000000];
                }
                nSortFileNameListUseBytes = 0;
                // A fresh dictionary maps each head code to the byte offset of its block.
                // AddSortListMftRecordNo finds blocks only through it, so a code absent here can
                // never receive entries.
                dicFuzzyHeadCodePosList = new Dictionary<ulong, int>();

                clsLogger.WriteLog(LogLevel.INFORMATION, "あいまい検索見出しコード別に格納領域確保開始");


                //--------------------------------------------------------------------------------------
                // あいまい検索見出しコードリストから、ファイル名順ソートリストのあいまい検索見出しコード別に格納領域を確保
                // 1あいまい検索見出しコードあたり 16バイト(本体)+10*件数(あいまい検索候補ファイル名リスト)
                // ファイル名順ソートリスト  byte[8]＋件数[4]×固定４＋（件数[10バイト]×可変）
                //--------------------------------------------------------------------------------------
                int i = 0;
                ulong nFuzzyHeadCode = 0;
                int nFuzzyHeadCodeCount = 0;
                int nFuzzyHeadCodeMatchListAreaBytes = 0;
                int nCurrentWritePos = 0;

                // Blocks are laid out back to back in the order of nFuzzyHeadCodeList. Example:
                // codes with counts 3 and 2 take bytes 0–45 (16 + 3*10) and 46–81, leaving
                // nCurrentWritePos at 82.
                for (i = 0; i < nFuzzyHeadCodeList.Length; i++)
                {
                    nFuzzyHeadCode = nFuzzyHeadCodeList[i];

                    // The offset dictionary doubles as the duplicate check: a repeated code keeps
                    // the block reserved at its first appearance, and the repeat is only logged.
                    if (dicFuzzyHeadCodePosList.ContainsKey(nFuzzyHeadCode))
                    {
                        // あいまい検索見出しコード重複なし
                        clsLogger.WriteLog(LogLevel.DEBUG, "登録済あいまい検索見出しコード : 0x" + nFuzzyHeadCode.ToString("X"));
                        continue;
                    }

                    // The indexer throws KeyNotFoundException for a code with no count. No try
                    // inside this loop catches it, so it ends the whole method with false.
                    nFuzzyHeadCodeCount = dicFuzzyHeadCodeCount[nFuzzyHeadCode];

                    // A zero or negative count gets no block and no dictionary entry, so
                    // AddSortListMftRecordNo later rejects records whose names map to that code.
                    if (nFuzzyHeadCodeCount <= 0)
                    {
                        clsLogger.WriteLog(LogLevel.DEBUG, "あいまい検索見出しコード別件数 : " + nFuzzyHeadCodeCount + "件");
                        continue;
                    }

                    //--------------------------------------------------------------------------------------
                    // バッファサイズ動的拡張
                    //--------------------------------------------------------------------------------------
                    if (byteSortFileNameList.Length < (nCurrentWritePos + (16 + nFuzzyHeadCodeCount * 10)))
                    {
                        // The new size adds a fixed 1,000,000 bytes on top of this block's own
                        // size, so one resize usually also covers many later blocks. Array.Resize
                        // keeps the blocks already written. Example: length 1,000,000 and count 50
                        // give 1,000,000 + 1,000,000 + 16 + 500 = 2,000,516.
                        int nNewSize = byteSortFileNameList.Length + 1000000 + 16 + nFuzzyHeadCodeCount * 10;
                        clsLogger.WriteLog(LogLevel.DEBUG, "ソートリスト初期化 バッファサイズ拡張 : " + byteSortFileNameList.Length + "バイト→" + nNewSize + "バイト");
                        Array.Resize(ref byteSortFileNameList, nNewSize);
                    }

                    //--------------------------------------------------------------------------------------
                    // あいまい検索見出しコード毎のファイル名リスト格納対象領域を初期化
                    //--------------------------------------------------------------------------------------
                    dicFuzzyHeadCodePosList.Add(nFuzzyHeadCode, nCurrentWritePos);
                    // The head code goes in low byte first at offsets 0–7, the same byte order
                    // AddSortListMftRecordNo uses when it rebuilds a code from name bytes.
                    byteSortFileNameList[nCurrentWritePos] = (byte)(nFuzzyHeadCode & 0x00000000000000FF);
                    byteSortFileNameList[nCurrentWritePos + 1] = (byte)((nFuzzyHeadCode & 0x000000000000FF00) >> 8);
                    byteSortFileNameList[nCurrentWritePos + 2] = (byte)((nFuzzyHeadCode & 0x0000000000FF0000) >> 16);
                    byteSortFileNameList[nCurrentWritePos + 3] = (byte)((nFuzzyHeadCode & 0x00000000FF000000) >> 24);
                    byteSortFileNameList[nCurrentWritePos + 4] = (byte)((nFuzzyHeadCode & 0x000000FF00000000) >> 32);
                    byteSortFileNameList[nCurrentWritePos + 5] = (byte)((nFuzzyHeadCode & 0x0000FF0000000000) >> 40);
                    byteSortFileNameList[nCurrentWritePos + 6] = (byte)((nFuzzyHeadCode & 0x00FF000000000000) >> 48);
                    byteSortFileNameList[nCurrentWritePos + 7] = (byte)((nFuzzyHeadCode & 0xFF00000000000000) >> 56);

                    //--------------------------------------------------------------------------------------
                    // 格納容量
                    //--------------------------------------------------------------------------------------
                    nFuzzyHeadCodeMatchListAreaBytes = (int)(nFuzzyHeadCodeCount * 1.0);
                    // Offsets 8–11 hold the capacity in entries. Multiplying by 1.0 and casting
                    // back to int leaves it equal to the count, so one slot is reserved per
                    // counted record.
                    byteSortFileNameList[nCurrentWritePos + 8] = ((byte)(nFuzzyHeadCodeMatchListAreaBytes & 0x000000FF));
                    byteSortFileNameList[nCurrentWritePos + 8 + 1] = ((byte)((nFuzzyHeadCodeMatchListAreaBytes & 0x0000FF00) >> 8));
                    byteSortFileNameList[nCurrentWritePos + 8 + 2] = ((byte)((nFuzzyHeadCodeMatchListAreaBytes & 0x00FF0000) >> 16));
                    byteSortFileNameList[nCurrentWritePos + 8 + 3] = ((byte)((nFuzzyHeadCodeMatchListAreaBytes & 0xFF000000) >> 24));

                    //--------------------------------------------------------------------------------------
                    // 格納済み件数
                    //--------------------------------------------------------------------------------------
                    byteSortFileNameList[nCurrentWritePos + 12] = 0x00;
                    // Offsets 12–15 hold the stored count, zeroed here. AddSortListMftRecordNo
                    // reads it to find the next free slot and refuses inserts once it reaches the
                    // capacity.
                    byteSortFileNameList[nCurrentWritePos + 12 + 1] = 0x00;
                    byteSortFileNameList[nCurrentWritePos + 12 + 2] = 0x00;
                    byteSortFileNameList[nCurrentWritePos + 12 + 3] = 0x00;

                    // Skips the header plus capacity*10 bytes, one 10-byte slot per reserved
                    // entry, so the next block starts right after the last slot of this one.
                    nCurrentWritePos = nCurrentWritePos + 16 + nFuzzyHeadCodeMatchListAreaBytes * 10;

                }
                clsLogger.WriteLog(LogLevel.INFORMATION, "あいまい検索見出しコード別に格納領域確保完了");

                // The used length covers every header and every reserved slot, whether or not the
                // second pass fills them.
                nSortFileNameListUseBytes = nCurrentWritePos;



                //--------------------------------------------------------------------------------------
                // MFTレコード番号リストからドライブID／親MFTレコード番号／MFTレコード番号を取得し、ファイル名順ソートリストに追加
                //--------------------------------------------------------------------------------------
                clsLogger.WriteLog(LogLevel.INFORMATION, "MFTレコード番号リストからドライブID／親MFTレコード番号／MFTレコード番号を取得し、ファイル名順ソートフォルダ／ファイルリストに追加開始");

                int nMftRecordNoWritePos = 0;
                byte byteDriveID = 0;
                int nParentMftRecordNo = 0;
                int nMftRecordNo = 0;
                byte byteMultiFileNameIndex = 0;
                int nOffset = 0;
                int nFuzzyFileNameBytes = 0;
                int nMftOffset = 0;
                int nErrorCount = 0;
                nMftRecordNoWritePos = 0;
                // Each 10-byte record holds the drive ID (byte 0), parent record number (1–4),
                // record number (5–8) and multiple-name index (9). The walk is bounded by
                // nMftRecordNoListBytes, not by the array length.
                for (nMftRecordNoWritePos = 0; nMftRecordNoWritePos < nMftRecordNoListBytes; nMftRecordNoWritePos = nMftRecordNoWritePos + 10)
                {
                    // nErrorCount counts exceptions since the last record that was added. A record
                    // rejected with false skips the reset at the end of the try but does not raise
                    // the count. The check runs before the next record, so after six exceptions
                    // with no successful add between them, the loop stops.
                    if (nErrorCount > 5)
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "5回以上連続してエラーが発生したため、MFTレコード番号リスト書き込み中断");
                        break;
                    }

                    // The inner try keeps one bad record, such as an unknown drive ID or an
                    // out-of-range offset, from aborting the whole pass.
                    try
                    {
                        byteDriveID = byteMftRecordNoList[nMftRecordNoWritePos];
                        nParentMftRecordNo = byteMftRecordNoList[nMftRecordNoWritePos + 1];
                        nParentMftRecordNo += byteMftRecordNoList[nMftRecordNoWritePos + 1 + 1] << 8;
                        nParentMftRecordNo += byteMftRecordNoList[nMftRecordNoWritePos + 1 + 2] << 16;
                        nParentMftRecordNo += byteMftRecordNoList[nMftRecordNoWritePos + 1 + 3] << 24;
                        nMftRecordNo = byteMftRecordNoList[nMftRecordNoWritePos + 5];
                        nMftRecordNo += byteMftRecordNoList[nMftRecordNoWritePos + 5 + 1] << 8;
                        nMftRecordNo += byteMftRecordNoList[nMftRecordNoWritePos + 5 + 2] << 16;
                        nMftRecordNo += byteMftRecordNoList[nMftRecordNoWritePos + 5 + 3] << 24;
                        byteMultiFileNameIndex = byteMftRecordNoList[nMftRecordNoWritePos + 9];

                        // １．ドライブ毎のMFTレコード番号からあいまい検索用ファイル名取得位置を取得
                        nOffset = clsByteControl.ByteToInt(dicGetMftData[byteDriveID].byteFuzzyFileNamePosList, 4 * nMftRecordNo);

                        // nOffset comes from the per-drive position table, indexed at 4 *
                        // nMftRecordNo. Index 0 means a single name in the drive's shared name
                        // buffer: 4 bytes read at nOffset give the name length, and the name bytes
                        // start at nOffset + 4. Any other index selects an entry from the
                        // multiple-name table, which is read from the class field mftDataValue,
                        // not from dicGetMftData.
                        if (byteMultiFileNameIndex == 0)
                        {
                            // 単独ファイル
                            nFuzzyFileNameBytes = clsByteControl.ByteToInt(dicGetMftData[byteDriveID].byteFuzzyFileNameBuf, nOffset);
                            // ソートリストに親フォルダのMFTレコード番号、ドライブID、MFTレコード番号を格納
                            if (AddSortListMftRecordNo(byteDriveID, nParentMftRecordNo, nMftRecordNo, byteMultiFileNameIndex, nOffset + 4, nFuzzyFileNameBytes, ref dicGetMftData[byteDriveID].byteFuzzyFileNameBuf, dicFuzzyHeadCodePosList, ref byteSortFileNameList) == false)
                            {
                                // A rejected record is logged and skipped without changing
                                // nErrorCount.
                                clsLogger.WriteLog(LogLevel.ERROR, "ソートリスト MFTレコード番号追加エラー : " + clsDriveID.GetDriveLetter(byteDriveID) + "  MFTレコード番号=" + nMftRecordNo);
                                continue;
                            }
                        }
                        else
                        {
                            // 複数ファイル名
                            if (mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo].ContainsKey(byteMultiFileNameIndex) == false)
                            {
                                // An unknown index is skipped here. If the record number itself
                                // has no multiple-name entry, the dictionary indexer above throws
                                // instead, and the catch counts that as an error.
                                clsLogger.WriteLog(LogLevel.ERROR, "複数ファイル名情報インデックス未登録 : " + clsDriveID.GetDriveLetter(byteDriveID) + "  MFTレコード番号=" + nMftRecordNo + "  複数ファイル名情報インデックス=" + byteMultiFileNameIndex);
                                continue;
                            }

                            // ソートリストに親フォルダのMFTレコード番号、ドライブID、MFTレコード番号を格納
                            if (AddSortListMftRecordNo(byteDriveID, mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteMultiFileNameIndex].nParentMftRecordNo, nMftRecordNo, byteMultiFileNameIndex, 0, mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteMultiFileNameIndex].nFuzzyFileNameBytes, ref mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteMultiFileNameIndex].byteFuzzyFileName, dicFuzzyHeadCodePosList, ref byteSortFileNameList) == false)
                            {
                                clsLogger.WriteLog(LogLevel.ERROR, "ソートリスト 複数ファイルMFTレコード番号追加エラー : " + clsDriveID.GetDriveLetter(byteDriveID) + "  MFTレコード番号=" + nMftRecordNo + "  複数ファイル名情報インデックス=" + byteMultiFileNameIndex);
                                continue;
                            }
                        }

                        // Reached only after a successful add, so this ends the run of exceptions
                        // counted above.
                        nErrorCount = 0;
                    }
                    catch (Exception ex)
                    {
                        StackTrace stackTrace = new StackTrace();
                        clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                        nErrorCount++;
                    }
                }
                clsLogger.WriteLog(LogLevel.INFORMATION, "MFTレコード番号リストからドライブID／親MFTレコード番号／MFTレコード番号を取得し、ファイル名順ソートフォルダ／ファイルリストに追加完了");

                // Reports success even when some records were skipped or the loop stopped early on
                // errors.
                return true;
            }
            catch (Exception ex)
            {

                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;
            }
        }

        
        
        
        
        // ソートリストにMFTレコード番号のみを追加
        private bool AddSortListMftRecordNo(byte byteAddDriveID, int nAddParentMftRecordNo, int nAddMftRecordNo, byte byteAddMultiFileNameIndex, long nFuzzyFileNameOffset, int nFuzzyFileNameBytes, ref byte[] byteFuzzyFileNameBuf, Dictionary<ulong, int> dicFuzzyHeadCodePosList, ref byte[] byteSortList)
        {
            // Appends one 10-byte entry to the block of the head code derived from the name.
            // Returns false, leaving the list unchanged, when that code has no block or the block
            // is full; it also returns false on an exception.
            try
            {
                // At most the first 8 name bytes form the head code, matching the 8-byte code
                // field in each block header.
                if (nFuzzyFileNameBytes > 8)
                {
                    nFuzzyFileNameBytes = 8;
                }

                //--------------------------------------------------------------------------------------
                // 対象のファイル名格納位置を算出
                //--------------------------------------------------------------------------------------
                ulong nTargetFuzzyCode = 0;
                // Name bytes are taken in pairs, so an odd length rounds down: a 5-byte name uses
                // 4 bytes, and a 0- or 1-byte name gives code 0. Example: bytes 0x41 0x00 0x42
                // with length 3 give 0x0041.
                if (nFuzzyFileNameBytes >= 2)
                {
                    nTargetFuzzyCode += byteFuzzyFileNameBuf[nFuzzyFileNameOffset + 0];
                    nTargetFuzzyCode += ((ulong)byteFuzzyFileNameBuf[nFuzzyFileNameOffset + 1]) << 8;
                }
                if (nFuzzyFileNameBytes >= 4)
                {
                    nTargetFuzzyCode += ((ulong)byteFuzzyFileNameBuf[nFuzzyFileNameOffset + 2]) << 16;
                    nTargetFuzzyCode += ((ulong)byteFuzzyFileNameBuf[nFuzzyFileNameOffset + 3]) << 24;
                }
                if (nFuzzyFileNameBytes >= 6)
                {
                    nTargetFuzzyCode += ((ulong)byteFuzzyFileNameBuf[nFuzzyFileNameOffset + 4]) << 32;
                    nTargetFuzzyCode += ((ulong)byteFuzzyFileNameBuf[nFuzzyFileNameOffset + 5]) << 40;
                }
                if (nFuzzyFileNameBytes >= 8)
                {
                    nTargetFuzzyCode += ((ulong)byteFuzzyFileNameBuf[nFuzzyFileNameOffset + 6]) << 48;
                    nTargetFuzzyCode += ((ulong)byteFuzzyFileNameBuf[nFuzzyFileNameOffset + 7]) << 56;
                }

                int nTargetFuzzyCodePos = 0;
                // Only codes reserved by the first pass of InitSortFileNameList have blocks; a
                // name whose code was never reserved is rejected here.
                if (dicFuzzyHeadCodePosList.ContainsKey(nTargetFuzzyCode) == false)
                {

                    clsLogger.WriteLog(LogLevel.DEBUG, "ソートリスト格納位置未登録エラー : 0x" + nTargetFuzzyCode.ToString("X"));
                    return false;
                }

                nTargetFuzzyCodePos = dicFuzzyHeadCodePosList[nTargetFuzzyCode];

                //--------------------------------------------------------------------------------------
                // 格納容量
                //--------------------------------------------------------------------------------------
                int nContentMatchListAreaBytes = byteSortList[nTargetFuzzyCodePos + 8];
                // Rebuilds the capacity from offsets 8–11, the number of slots reserved for this
                // code.
                nContentMatchListAreaBytes += byteSortList[nTargetFuzzyCodePos + 8 + 1] << 8;
                nContentMatchListAreaBytes += byteSortList[nTargetFuzzyCodePos + 8 + 2] << 16;
                nContentMatchListAreaBytes += byteSortList[nTargetFuzzyCodePos + 8 + 3] << 24;

                //--------------------------------------------------------------------------------------
                // 格納済み件数
                //--------------------------------------------------------------------------------------
                int nStoragedCount = byteSortList[nTargetFuzzyCodePos + 12];
                // Rebuilds the stored count from offsets 12–15; it also indexes the next free
                // slot.
                nStoragedCount += byteSortList[nTargetFuzzyCodePos + 12 + 1] << 8;
                nStoragedCount += byteSortList[nTargetFuzzyCodePos + 12 + 2] << 16;
                nStoragedCount += byteSortList[nTargetFuzzyCodePos + 12 + 3] << 24;

                //--------------------------------------------------------------------------------------
                // 格納容量オーバー
                //--------------------------------------------------------------------------------------
                if (nContentMatchListAreaBytes <= nStoragedCount)
                {
                    // A full block rejects the record instead of writing into the next block,
                    // whose header begins right after this block's last slot. Example: capacity 3
                    // with 3 stored returns false.
                    clsLogger.WriteLog(LogLevel.DEBUG, "レコード番号登録上限エラー : 0x" + nTargetFuzzyCode.ToString("X") + "  格納容量 =" + nContentMatchListAreaBytes + "件  登録済=" + nStoragedCount + "件");
                    return false;
                }

                //--------------------------------------------------------------------------------------
                // 最終格納位置を算出
                //--------------------------------------------------------------------------------------
                int nAddWritePos = nTargetFuzzyCodePos + 16 + (nStoragedCount * 10); // 16=見出しコード８＋格納容量４＋格納レコード数４  10×マッチ候補数

                //--------------------------------------------------------------------------------------
                // ドライブID
                //--------------------------------------------------------------------------------------
                byteSortList[nAddWritePos] = byteAddDriveID;
                //--------------------------------------------------------------------------------------
                // 親MFTレコード番号
                //--------------------------------------------------------------------------------------
                byteSortList[nAddWritePos + 1] = (byte)((nAddParentMftRecordNo & 0x000000FF));
                // The entry uses the same layout as the input records (drive, parent, record
                // number, index). Entries land in call order, so within a block they follow the
                // input list, not any sort order.
                byteSortList[nAddWritePos + 1 + 1] = (byte)((nAddParentMftRecordNo & 0x0000FF00) >> 8);
                byteSortList[nAddWritePos + 1 + 2] = (byte)((nAddParentMftRecordNo & 0x00FF0000) >> 16);
                byteSortList[nAddWritePos + 1 + 3] = (byte)((nAddParentMftRecordNo & 0xFF000000) >> 24);
                //--------------------------------------------------------------------------------------
                // MFTレコード番号
                //--------------------------------------------------------------------------------------
                byteSortList[nAddWritePos + 5] = (byte)((nAddMftRecordNo & 0x000000FF));
                byteSortList[nAddWritePos + 5 + 1] = (byte)((nAddMftRecordNo & 0x0000FF00) >> 8);
                byteSortList[nAddWritePos + 5 + 2] = (byte)((nAddMftRecordNo & 0x00FF0000) >> 16);
                byteSortList[nAddWritePos + 5 + 3] = (byte)((nAddMftRecordNo & 0xFF000000) >> 24);
                //--------------------------------------------------------------------------------------
                // 複数ファイル名インデックス
                //--------------------------------------------------------------------------------------
                byteSortList[nAddWritePos + 9] = byteAddMultiFileNameIndex;

                //--------------------------------------------------------------------------------------
                // 格納済み件数を更新
                //--------------------------------------------------------------------------------------
                nStoragedCount++;

                // The count is written back only after all 10 entry bytes are written, so the slot
                // is counted only once it is complete.
                byteSortList[nTargetFuzzyCodePos + 12] = ((byte)(nStoragedCount & 0x000000FF));
                byteSortList[nTargetFuzzyCodePos + 12 + 1] = ((byte)((nStoragedCount & 0x0000FF00) >> 8));
                byteSortList[nTargetFuzzyCodePos + 12 + 2] = ((byte)((nStoragedCount & 0x00FF0000) >> 16));
                byteSortList[nTargetFuzzyCodePos + 12 + 3] = ((byte)((nStoragedCount & 0xFF000000) >> 24));

                return true;
            }
            catch (Exception ex)
            {

                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;
            }
        }

        





        /// <summary>
        /// Appends one drive's root entry and path-ordered folders to byteSortPathFolderList
        /// starting at nSortPathFolderListBytes, and advances that offset. The list is not grown
        /// here, so the caller must leave room; an overrun throws and the method returns false.
        /// </summary>
        private bool CreateSortPathFolderList(byte byteDriveID, SortedDictionary<byte, clsGetMftDataValue> dicGetMftData, ref byte[] byteSortPathFolderList, ref Int32 nSortPathFolderListBytes, ref Dictionary<ulong,int> dicAllDriveFolderSortList, ref int nAllDriveFolderSortListCount)
        {
            try
            {
                var driveValue = dicGetMftData[byteDriveID];
                // Maps each parent record number to the set of its child folder record numbers.
                // The HashSet drops a repeated parent/child pair, so a folder listed twice under
                // the same parent appears once.
                Dictionary<int, HashSet<int>> childrenByParentMftRecordNo = new Dictionary<int, HashSet<int>>();

                int parentMftRecordNo = 0;
                int mftRecordNo = 0;
                // Reads only bytes 1–4 (parent) and 5–8 (record number) of each 10-byte folder
                // record. The drive ID byte is not read because byteDriveID already fixes the
                // drive.
                for (int i = 0; i < driveValue.nFolderMftRecordNoListCount; i++)
                {
                    parentMftRecordNo = driveValue.byteFolderMftRecordNoList[i * 10 + 1];
                    parentMftRecordNo += ((driveValue.byteFolderMftRecordNoList[i * 10 + 1 + 1])) << 8;
                    parentMftRecordNo += ((driveValue.byteFolderMftRecordNoList[i * 10 + 1 + 2])) << 16;
                    parentMftRecordNo += ((driveValue.byteFolderMftRecordNoList[i * 10 + 1 + 3])) << 24;

                    mftRecordNo = driveValue.byteFolderMftRecordNoList[i * 10 + 5];
                    mftRecordNo += ((driveValue.byteFolderMftRecordNoList[i * 10 + 5 + 1])) << 8;
                    mftRecordNo += ((driveValue.byteFolderMftRecordNoList[i * 10 + 5 + 2])) << 16;
                    mftRecordNo += ((driveValue.byteFolderMftRecordNoList[i * 10 + 5 + 3])) << 24;

                    if (childrenByParentMftRecordNo.ContainsKey(parentMftRecordNo) == false)
                    {
                        childrenByParentMftRecordNo.Add(parentMftRecordNo, new HashSet<int>());
                    }

                    childrenByParentMftRecordNo[parentMftRecordNo].Add(mftRecordNo);
                }

                //====================================
                // 各フォルダの配下フォルダをソートし、その結果を追加
                //====================================
                clsLogger.WriteLog(LogLevel.INFORMATION, "各配下フォルダリストをソート開始 : " + byteDriveID);

                // SortFileList takes an array of work values by ref; a one-element array carries
                // the single work buffer used for every group.
                clsSortFileListThreadValue[] clsThreadValue = new clsSortFileListThreadValue[1];
                clsThreadValue[0] = new clsSortFileListThreadValue();
                clsThreadValue[0].byteWorkSortList = new byte[10000];

                // Starts with room for one 10-byte entry per folder record, the most the child
                // sets can hold in total.
                byte[] byteAllFolderSortList = new byte[driveValue.nFolderMftRecordNoListCount* 10];
                Int32 nAddAllFolderSortListBytes = 0;

                Dictionary<int, Int32> dicPos = new Dictionary<int, int>();
                Dictionary<int, Int32> dicValueSize = new Dictionary<int, int>();

                // Parents are visited in dictionary order; dicPos records where each group lands,
                // so lookups go through it rather than through position.
                foreach(int i in childrenByParentMftRecordNo.Keys)
                {
                    // ソート領域確認
                    if (clsThreadValue[0].byteWorkSortList.Length < (childrenByParentMftRecordNo[i].Count * 10))
                    {
                        // The old contents are dropped rather than copied, because the buffer is
                        // refilled from the start for each parent. Example: 10,000 bytes and 1,500
                        // children give 10,000 + (1,000 + 1,500) * 10 = 35,000.
                        int nNewSortSize = clsThreadValue[0].byteWorkSortList.Length + ((1000 + childrenByParentMftRecordNo[i].Count) * 10);
                        clsThreadValue[0].byteWorkSortList = null;
                        clsLogger.WriteLog(LogLevel.INFORMATION, "配下フォルダリストバッファサイズ更新 : " + nNewSortSize + "バイト");
                        clsThreadValue[0].byteWorkSortList = new byte[nNewSortSize];
                    }

                    // Each work entry is drive ID, parent (i) and child record number at offsets
                    // 0, 1–4 and 5–8; byte 9 is not set here.
                    clsThreadValue[0].nSortListCount = 0;
                    foreach (int targetMftRecordNo in childrenByParentMftRecordNo[i])
                    {
                        clsThreadValue[0].byteWorkSortList[clsThreadValue[0].nSortListCount* 10 + 0] = byteDriveID;
                        clsThreadValue[0].byteWorkSortList[clsThreadValue[0].nSortListCount* 10 + 1] = (byte)((i & 0x000000FF));
                        clsThreadValue[0].byteWorkSortList[clsThreadValue[0].nSortListCount* 10 + 1 + 1] = (byte)(((i & 0x0000FF00) >> 8));
                        clsThreadValue[0].byteWorkSortList[clsThreadValue[0].nSortListCount * 10 + 1 + 2] = (byte)(((i & 0x00FF0000) >> 16));
                        clsThreadValue[0].byteWorkSortList[clsThreadValue[0].nSortListCount * 10 + 1 + 3] = (byte)(((i & 0xFF000000) >> 24));
                        clsThreadValue[0].byteWorkSortList[clsThreadValue[0].nSortListCount* 10 + 5] = (byte)((targetMftRecordNo & 0x000000FF));
                        clsThreadValue[0].byteWorkSortList[clsThreadValue[0].nSortListCount* 10 + 5 + 1] = (byte)(((targetMftRecordNo & 0x0000FF00) >> 8));
                        clsThreadValue[0].byteWorkSortList[clsThreadValue[0].nSortListCount* 10 + 5 + 2] = (byte)(((targetMftRecordNo & 0x00FF0000) >> 16));
                        clsThreadValue[0].byteWorkSortList[clsThreadValue[0].nSortListCount* 10 + 5 + 3] = (byte)(((targetMftRecordNo & 0xFF000000) >> 24));

                        clsThreadValue[0].nSortListCount = clsThreadValue[0].nSortListCount + 1;
                    }

                    // After the call, the copy below reads nSortListCount entries from
                    // byteWorkSortList, so it takes SortFileList's result from that buffer and
                    // count. A failure for any one parent aborts the whole drive with false.
                    if (SortFileList(dicGetMftData, dicAllDriveFolderSortList, 0, 0, false, ref clsThreadValue) == false)
                    {
                        // ファイル名順ソートリスト挿入エラー
                        clsLogger.WriteLog(LogLevel.ERROR, "フォルダ配下毎のソート処理エラー : " + clsDriveID.GetDriveLetter(byteDriveID) + "  MFTレコード番号=" + i);
                        return false;
                    }

                    if ((byteAllFolderSortList.Length) < (nAddAllFolderSortListBytes + (clsThreadValue[0].nSortListCount * 10)))
                    {
                        int nNewSortSize = nAddAllFolderSortListBytes + ((clsThreadValue[0].nSortListCount + 1000) * 10);
                        byteAllFolderSortList = null;
                        clsLogger.WriteLog(LogLevel.INFORMATION, "ソート済みリストバッファサイズ更新 : " + nNewSortSize + "バイト");
                        byteAllFolderSortList = new byte[nNewSortSize];
                    }

                    // dicPos and dicValueSize give each parent's start offset and byte length in
                    // the packed buffer; both are passed to WriteSortFolderList with it.
                    dicPos.Add(i, nAddAllFolderSortListBytes);

                    Array.Copy(clsThreadValue[0].byteWorkSortList, 0, byteAllFolderSortList, nAddAllFolderSortListBytes, clsThreadValue[0].nSortListCount * 10);

                    dicValueSize.Add(i, clsThreadValue[0].nSortListCount * 10);

                    // Groups are packed back to back, so each parent's range ends where the next
                    // parent's begins.
                    nAddAllFolderSortListBytes = nAddAllFolderSortListBytes + (clsThreadValue[0].nSortListCount * 10);
                }
                clsLogger.WriteLog(LogLevel.INFORMATION, "各配下フォルダリストをソート完了");

                //====================================
                // パス順ソートフォルダリスト登録（該当ドライブのルートフォルダから探索）
                //====================================
                byteSortPathFolderList[nSortPathFolderListBytes] = byteDriveID;
                // Opens this drive's section with a 5-byte root entry: the drive ID, then record
                // number 5, the NTFS root directory, little-endian.
                byteSortPathFolderList[nSortPathFolderListBytes + 1] = 5; // ルートフォルダのMFTレコード番号
                byteSortPathFolderList[nSortPathFolderListBytes + 1 + 1] = 0;
                byteSortPathFolderList[nSortPathFolderListBytes + 1 + 2] = 0;
                byteSortPathFolderList[nSortPathFolderListBytes + 1 + 3] = 0;

                // Moves past the 5-byte root entry so WriteSortFolderList appends after it.
                nSortPathFolderListBytes = nSortPathFolderListBytes + 5;


                clsLogger.WriteLog(LogLevel.INFORMATION, "再帰呼び出しによりソート済み配下フォルダを、パス順ソートフォルダリストに登録開始 : " + byteDriveID);
                // The walk starts at record 5, the key of the root's child group in dicPos. On
                // failure, the root entry stays counted in nSortPathFolderListBytes.
                if (WriteSortFolderList(5, ref byteAllFolderSortList, ref dicPos, ref dicValueSize, ref byteSortPathFolderList, ref nSortPathFolderListBytes, ref dicAllDriveFolderSortList, ref nAllDriveFolderSortListCount) == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "再帰呼び出しによりソート済み配下フォルダを、パス順ソートフォルダリストに登録エラー : " + byteDriveID);
                    return false;
                }
                clsLogger.WriteLog(LogLevel.INFORMATION, "再帰呼び出しによりソート済み配下フォルダを、パス順ソートフォルダリストに登録完了");


                //----------
                // 開放処理
                //----------
                if (childrenByParentMftRecordNo != null)
                {
                    // Clears and drops the temporary maps and buffers once the path list has been
                    // written; the drive data and output list are left as they are.
                    childrenByParentMftRecordNo.Clear();
                    childrenByParentMftRecordNo = null;
                }
                clsThreadValue[0].byteWorkSortList = null;
                clsThreadValue[0] = null;
                clsThreadValue = null;
                byteAllFolderSortList = null;
                if (dicPos != null)
                {
                    dicPos.Clear();
                    dicPos = null;
                }
                if (dicValueSize != null)
                {
                    dicValueSize.Clear();
                    dicValueSize = null;
                }

                return true;
            }
            catch (Exception ex)
            {

                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;
            }
        }
    }
}
