/*
 * Sorts one thread's list of 10-byte file records by their fuzzy-search file names with a comb
 * sort, and builds the depth-first folder order used to settle ties between equal names. Each
 * record holds a drive ID, a 4-byte little-endian parent MFT record number, a 4-byte little-endian
 * MFT record number and a multi-file-name index, in that order. WriteSortFolderList walks sorted
 * sub-folder lists from a parent downward and gives each folder key (drive ID in the high 32 bits,
 * record number in the low 32) a running position in dicAllDriveFolderSortList. SortFileList uses
 * those positions to order records whose names compare equal, so that dictionary has to be filled
 * before a sort that passes it in. Each sorting thread keeps its working state in its own
 * listThreadValue slot, chosen by nThreadNo, and only reads the per-drive name buffers,
 * mftDataValue and fuzzyDictionary. Failures are logged and returned as false instead of being
 * thrown.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using TorriLia;

namespace TalsaRia
{
    public partial class clsMftDatabase
    {
        // MFT内容リストをソート ※SortFileList() の内部処理をマルチスレッド対応したもの
        private bool SortFileList(SortedDictionary<byte, clsMftDatabase.clsGetMftDataValue> dicGetMftData, Dictionary<ulong, int> dicAllDriveFolderSortList, int nCompareOffset, int nThreadNo, bool bCompareFile, ref clsMftDatabase.clsSortFileListThreadValue[] listThreadValue)
        {
            // Sorts byteWorkSortList of slot nThreadNo in place, in nSortListCount records of 10
            // bytes each, and returns true when the sort ends; an exception returns false. The
            // slot's fields serve as the loop variables, so nothing else may use that slot while
            // this runs.
            try
            {
                // Zero or one record is already in order, and this early return also keeps the gap
                // formula below from yielding 0.
                if (listThreadValue[nThreadNo].nSortListCount <= 1)
                {
                    return true;   // ソート不要
                }

                //--------------------------------------
                // コムソートアルゴリズム
                //--------------------------------------
                listThreadValue[nThreadNo].nChkPos = 0;
                // The first gap is 10/13 of the record count, rounded down; for 100 records that
                // is floor(76.9) = 76.
                listThreadValue[nThreadNo].nGapPos = (int)Math.Floor(listThreadValue[nThreadNo].nSortListCount * 10.0 / 13.0);
                listThreadValue[nThreadNo].nMaxGapPos = listThreadValue[nThreadNo].nGapPos;
                listThreadValue[nThreadNo].nLoopCount = 0;
                // A pass limit of count squared, computed in long so large lists cannot overflow
                // int; reaching it logs an error and leaves the loop, but the method still returns
                // true.
                listThreadValue[nThreadNo].nMaxLoopCount = ((long)listThreadValue[nThreadNo].nSortListCount * (long)listThreadValue[nThreadNo].nSortListCount);
                listThreadValue[nThreadNo].nSwapCount = 0;
                listThreadValue[nThreadNo].nCompare = 0;

                // 作業用MFTレコード
                if (listThreadValue[nThreadNo].byteWorkMftRecord == null)
                {
                    // A 10-byte buffer that holds one record during a swap; it is allocated only
                    // once and then reused by later calls on this slot.
                    listThreadValue[nThreadNo].byteWorkMftRecord = new byte[10];
                }
                // Clears the decoded source and destination fields, which every comparison below
                // overwrites anyway.
                listThreadValue[nThreadNo].byteSrcDriveID = 0;
                listThreadValue[nThreadNo].byteDestDriveID = 0;
                listThreadValue[nThreadNo].nSrcMftRecordNo = 0;
                listThreadValue[nThreadNo].nDestMftRecordNo = 0;
                listThreadValue[nThreadNo].byteSrcMultiFileNameIndex = 0;
                listThreadValue[nThreadNo].byteDestMultiFileNameIndex = 0;
                listThreadValue[nThreadNo].nSrcKey = 0;
                listThreadValue[nThreadNo].nDestKey = 0;
                listThreadValue[nThreadNo].nSrcFuzzyFileNamePos = 0;
                listThreadValue[nThreadNo].nDestFuzzyFileNamePos = 0;
                listThreadValue[nThreadNo].nSrcParentMftRecordNo = 0;
                listThreadValue[nThreadNo].nDestParentMftRecordNo = 0;
                listThreadValue[nThreadNo].nSrcFuzzyFileNameBufBytes = 0;
                listThreadValue[nThreadNo].nDestFuzzyFileNameBufBytes = 0;
                listThreadValue[nThreadNo].nSrcFuzzyFileNameBufOffset = 0;
                listThreadValue[nThreadNo].nDestFuzzyFileNameBufOffset = 0;

                //// ソート開始
                listThreadValue[nThreadNo].nWorkCompareCheckCount = 0;
                // These scratch values are zeroed once before the sort and then passed by ref to
                // each CompareFileName call, so whatever one call leaves in them is what the next
                // call receives.
                listThreadValue[nThreadNo].nWorkCompareCheckPos = 0;
                listThreadValue[nThreadNo].nWorkCompareSrcCode = 0;
                listThreadValue[nThreadNo].nWorkCompareDestCode = 0;
                while (true)
                {
                    // nLoopCount counts full passes over the list, not single comparisons.
                    listThreadValue[nThreadNo].nLoopCount++;
                    if (listThreadValue[nThreadNo].nLoopCount > listThreadValue[nThreadNo].nMaxLoopCount)
                    {
                        common.clsLogger.WriteLog(common.LogLevel.ERROR, "コムソート 最大ループエラー : " + listThreadValue[nThreadNo].nLoopCount.ToString());
                        break;
                    }

                    // 9または10になったら、すぐに11にして再チェックを行なう
                    if (listThreadValue[nThreadNo].nGapPos == 9 || listThreadValue[nThreadNo].nGapPos == 10)
                    {
                        // A gap of 9 or 10 is raised to 11 before the pass. With 100 records the
                        // gaps run 76, 58, 44, 33, 25, 19, 14, 10→11, 8, 6, 4, 3, 2, 1.
                        listThreadValue[nThreadNo].nGapPos = 11;
                    }

                    // Each pass compares the record at nChkPos with the one a gap further on, for
                    // every nChkPos whose partner still lies inside the list; nSwapCount decides
                    // when the sort may stop.
                    listThreadValue[nThreadNo].nSwapCount = 0;
                    listThreadValue[nThreadNo].nChkPos = 0;
                    while (listThreadValue[nThreadNo].nChkPos + listThreadValue[nThreadNo].nGapPos < listThreadValue[nThreadNo].nSortListCount)
                    {
                        //// 比較開始
                        listThreadValue[nThreadNo].nCompare = 0;

                        // レコード情報取り出し（先頭=比較元、レコード番号1〜4=親MFTレコード番号、レコード番号5〜8=MFTレコード番号、レコード番号9=マルチファイル名索引値、レコード番号10=空き）
                        listThreadValue[nThreadNo].byteSrcDriveID = listThreadValue[nThreadNo].byteWorkSortList[10 * listThreadValue[nThreadNo].nChkPos];
                        // The parent record number is built from bytes 1 to 4 of the record, least
                        // significant byte first, and bytes 5 to 8 give the record's own MFT
                        // record number.
                        listThreadValue[nThreadNo].nSrcParentMftRecordNo = (int)listThreadValue[nThreadNo].byteWorkSortList[10 * listThreadValue[nThreadNo].nChkPos + 1];
                        listThreadValue[nThreadNo].nSrcParentMftRecordNo += (int)(listThreadValue[nThreadNo].byteWorkSortList[10 * listThreadValue[nThreadNo].nChkPos + 1 + 1] << 8);
                        listThreadValue[nThreadNo].nSrcParentMftRecordNo += (int)(listThreadValue[nThreadNo].byteWorkSortList[10 * listThreadValue[nThreadNo].nChkPos + 1 + 2] << 16);
                        listThreadValue[nThreadNo].nSrcParentMftRecordNo += (int)(listThreadValue[nThreadNo].byteWorkSortList[10 * listThreadValue[nThreadNo].nChkPos + 1 + 3] << 24);
                        listThreadValue[nThreadNo].nSrcMftRecordNo = (int)listThreadValue[nThreadNo].byteWorkSortList[10 * listThreadValue[nThreadNo].nChkPos + 5];
                        listThreadValue[nThreadNo].nSrcMftRecordNo += (int)(listThreadValue[nThreadNo].byteWorkSortList[10 * listThreadValue[nThreadNo].nChkPos + 5 + 1] << 8);
                        listThreadValue[nThreadNo].nSrcMftRecordNo += (int)(listThreadValue[nThreadNo].byteWorkSortList[10 * listThreadValue[nThreadNo].nChkPos + 5 + 2] << 16);
                        listThreadValue[nThreadNo].nSrcMftRecordNo += (int)(listThreadValue[nThreadNo].byteWorkSortList[10 * listThreadValue[nThreadNo].nChkPos + 5 + 3] << 24);
                        listThreadValue[nThreadNo].byteSrcMultiFileNameIndex = listThreadValue[nThreadNo].byteWorkSortList[10 * listThreadValue[nThreadNo].nChkPos + 9];

                        // The destination record is the one nGapPos records after the source, so
                        // its bytes begin at 10 × (nChkPos + nGapPos).
                        listThreadValue[nThreadNo].byteDestDriveID = listThreadValue[nThreadNo].byteWorkSortList[10 * (listThreadValue[nThreadNo].nChkPos + listThreadValue[nThreadNo].nGapPos)];
                        listThreadValue[nThreadNo].nDestParentMftRecordNo = (int)listThreadValue[nThreadNo].byteWorkSortList[10 * (listThreadValue[nThreadNo].nChkPos + listThreadValue[nThreadNo].nGapPos) + 1];
                        listThreadValue[nThreadNo].nDestParentMftRecordNo += (int)(listThreadValue[nThreadNo].byteWorkSortList[10 * (listThreadValue[nThreadNo].nChkPos + listThreadValue[nThreadNo].nGapPos) + 1 + 1] << 8);
                        listThreadValue[nThreadNo].nDestParentMftRecordNo += (int)(listThreadValue[nThreadNo].byteWorkSortList[10 * (listThreadValue[nThreadNo].nChkPos + listThreadValue[nThreadNo].nGapPos) + 1 + 2] << 16);
                        listThreadValue[nThreadNo].nDestParentMftRecordNo += (int)(listThreadValue[nThreadNo].byteWorkSortList[10 * (listThreadValue[nThreadNo].nChkPos + listThreadValue[nThreadNo].nGapPos) + 1 + 3] << 24);
                        listThreadValue[nThreadNo].nDestMftRecordNo = (int)listThreadValue[nThreadNo].byteWorkSortList[10 * (listThreadValue[nThreadNo].nChkPos + listThreadValue[nThreadNo].nGapPos) + 5];
                        listThreadValue[nThreadNo].nDestMftRecordNo += (int)(listThreadValue[nThreadNo].byteWorkSortList[10 * (listThreadValue[nThreadNo].nChkPos + listThreadValue[nThreadNo].nGapPos) + 5 + 1] << 8);
                        listThreadValue[nThreadNo].nDestMftRecordNo += (int)(listThreadValue[nThreadNo].byteWorkSortList[10 * (listThreadValue[nThreadNo].nChkPos + listThreadValue[nThreadNo].nGapPos) + 5 + 2] << 16);
                        listThreadValue[nThreadNo].nDestMftRecordNo += (int)(listThreadValue[nThreadNo].byteWorkSortList[10 * (listThreadValue[nThreadNo].nChkPos + listThreadValue[nThreadNo].nGapPos) + 5 + 3] << 24);
                        listThreadValue[nThreadNo].byteDestMultiFileNameIndex = listThreadValue[nThreadNo].byteWorkSortList[10 * (listThreadValue[nThreadNo].nChkPos + listThreadValue[nThreadNo].nGapPos) + 9];


                        // 比較元のあいまい検索用ファイル名位置・長さ取得
                        if (listThreadValue[nThreadNo].byteSrcMultiFileNameIndex == 0)
                        {
                            // With index 0 the name sits in the drive's shared buffer: the 4 bytes
                            // at 4 × record number in byteFuzzyFileNamePosList give its offset
                            // there, least significant byte first.
                            listThreadValue[nThreadNo].nSrcFuzzyFileNamePos = (int)dicGetMftData[listThreadValue[nThreadNo].byteSrcDriveID].byteFuzzyFileNamePosList[4 * listThreadValue[nThreadNo].nSrcMftRecordNo];
                            listThreadValue[nThreadNo].nSrcFuzzyFileNamePos += (int)(dicGetMftData[listThreadValue[nThreadNo].byteSrcDriveID].byteFuzzyFileNamePosList[4 * listThreadValue[nThreadNo].nSrcMftRecordNo + 1] << 8);
                            listThreadValue[nThreadNo].nSrcFuzzyFileNamePos += (int)(dicGetMftData[listThreadValue[nThreadNo].byteSrcDriveID].byteFuzzyFileNamePosList[4 * listThreadValue[nThreadNo].nSrcMftRecordNo + 2] << 16);
                            listThreadValue[nThreadNo].nSrcFuzzyFileNamePos += (int)(dicGetMftData[listThreadValue[nThreadNo].byteSrcDriveID].byteFuzzyFileNamePosList[4 * listThreadValue[nThreadNo].nSrcMftRecordNo + 3] << 24);
                            // The offset must leave room for the 4-byte length prefix; if it does
                            // not, the error is logged and a length of -1 marks the name as
                            // unusable.
                            if (listThreadValue[nThreadNo].nSrcFuzzyFileNamePos < 0 || listThreadValue[nThreadNo].nSrcFuzzyFileNamePos > dicGetMftData[listThreadValue[nThreadNo].byteSrcDriveID].byteFuzzyFileNameBuf.Length - 4)
                            {
                                common.clsLogger.WriteLog(common.LogLevel.ERROR, "比較元あいまい検索ファイル名位置不正 : " + listThreadValue[nThreadNo].byteSrcDriveID.ToString() + "  " + listThreadValue[nThreadNo].nSrcMftRecordNo.ToString());
                                listThreadValue[nThreadNo].nSrcFuzzyFileNameBufBytes = -1;
                            }
                            else
                            {
                                // The 4 bytes at the offset hold the name's length, and the name
                                // itself starts right after them, which is why the offset is
                                // advanced by 4.
                                listThreadValue[nThreadNo].nSrcFuzzyFileNameBufBytes = (int)dicGetMftData[listThreadValue[nThreadNo].byteSrcDriveID].byteFuzzyFileNameBuf[listThreadValue[nThreadNo].nSrcFuzzyFileNamePos];
                                listThreadValue[nThreadNo].nSrcFuzzyFileNameBufBytes += (int)(dicGetMftData[listThreadValue[nThreadNo].byteSrcDriveID].byteFuzzyFileNameBuf[listThreadValue[nThreadNo].nSrcFuzzyFileNamePos + 1] << 8);
                                listThreadValue[nThreadNo].nSrcFuzzyFileNameBufBytes += (int)(dicGetMftData[listThreadValue[nThreadNo].byteSrcDriveID].byteFuzzyFileNameBuf[listThreadValue[nThreadNo].nSrcFuzzyFileNamePos + 2] << 16);
                                listThreadValue[nThreadNo].nSrcFuzzyFileNameBufBytes += (int)(dicGetMftData[listThreadValue[nThreadNo].byteSrcDriveID].byteFuzzyFileNameBuf[listThreadValue[nThreadNo].nSrcFuzzyFileNamePos + 3] << 24);
                                listThreadValue[nThreadNo].nSrcFuzzyFileNameBufOffset = listThreadValue[nThreadNo].nSrcFuzzyFileNamePos + 4;
                            }
                        }
                        else
                        {
                            // A non-zero index reads the name from mftDataValue's multi-file-name
                            // entry, starting at offset 0 of its own array. If the drive, record
                            // or index is not found, the length stays 0, which the empty-name
                            // checks below act on.
                            listThreadValue[nThreadNo].nSrcFuzzyFileNameBufBytes = 0;
                            listThreadValue[nThreadNo].nSrcFuzzyFileNameBufOffset = 0;
                            if (mftDataValue.ContainsKey(listThreadValue[nThreadNo].byteSrcDriveID) == true && mftDataValue[listThreadValue[nThreadNo].byteSrcDriveID].dicMultiFileInfoList.ContainsKey(listThreadValue[nThreadNo].nSrcMftRecordNo) == true && mftDataValue[listThreadValue[nThreadNo].byteSrcDriveID].dicMultiFileInfoList[listThreadValue[nThreadNo].nSrcMftRecordNo].ContainsKey(listThreadValue[nThreadNo].byteSrcMultiFileNameIndex) == true)
                            {
                                listThreadValue[nThreadNo].nSrcFuzzyFileNameBufBytes = mftDataValue[listThreadValue[nThreadNo].byteSrcDriveID].dicMultiFileInfoList[listThreadValue[nThreadNo].nSrcMftRecordNo][listThreadValue[nThreadNo].byteSrcMultiFileNameIndex].nFuzzyFileNameBytes;
                            }
                        }

                        // 比較先のあいまい検索用ファイル名位置・長さ取得
                        if (listThreadValue[nThreadNo].byteDestMultiFileNameIndex == 0)
                        {
                            // Same lookup as for the source, but using the destination record's
                            // drive and record number.
                            listThreadValue[nThreadNo].nDestFuzzyFileNamePos = (int)dicGetMftData[listThreadValue[nThreadNo].byteDestDriveID].byteFuzzyFileNamePosList[4 * listThreadValue[nThreadNo].nDestMftRecordNo];
                            listThreadValue[nThreadNo].nDestFuzzyFileNamePos += (int)(dicGetMftData[listThreadValue[nThreadNo].byteDestDriveID].byteFuzzyFileNamePosList[4 * listThreadValue[nThreadNo].nDestMftRecordNo + 1] << 8);
                            listThreadValue[nThreadNo].nDestFuzzyFileNamePos += (int)(dicGetMftData[listThreadValue[nThreadNo].byteDestDriveID].byteFuzzyFileNamePosList[4 * listThreadValue[nThreadNo].nDestMftRecordNo + 2] << 16);
                            listThreadValue[nThreadNo].nDestFuzzyFileNamePos += (int)(dicGetMftData[listThreadValue[nThreadNo].byteDestDriveID].byteFuzzyFileNamePosList[4 * listThreadValue[nThreadNo].nDestMftRecordNo + 3] << 24);
                            // Same bounds check as for the source; a bad offset also gives the
                            // destination a length of -1.
                            if (listThreadValue[nThreadNo].nDestFuzzyFileNamePos < 0 || listThreadValue[nThreadNo].nDestFuzzyFileNamePos > dicGetMftData[listThreadValue[nThreadNo].byteDestDriveID].byteFuzzyFileNameBuf.Length - 4)
                            {
                                common.clsLogger.WriteLog(common.LogLevel.ERROR, "比較先あいまい検索ファイル名位置不正 : " + listThreadValue[nThreadNo].byteDestDriveID.ToString() + "  " + listThreadValue[nThreadNo].nDestMftRecordNo.ToString());
                                listThreadValue[nThreadNo].nDestFuzzyFileNameBufBytes = -1;
                            }
                            else
                            {
                                listThreadValue[nThreadNo].nDestFuzzyFileNameBufBytes = (int)dicGetMftData[listThreadValue[nThreadNo].byteDestDriveID].byteFuzzyFileNameBuf[listThreadValue[nThreadNo].nDestFuzzyFileNamePos];
                                listThreadValue[nThreadNo].nDestFuzzyFileNameBufBytes += (int)(dicGetMftData[listThreadValue[nThreadNo].byteDestDriveID].byteFuzzyFileNameBuf[listThreadValue[nThreadNo].nDestFuzzyFileNamePos + 1] << 8);
                                listThreadValue[nThreadNo].nDestFuzzyFileNameBufBytes += (int)(dicGetMftData[listThreadValue[nThreadNo].byteDestDriveID].byteFuzzyFileNameBuf[listThreadValue[nThreadNo].nDestFuzzyFileNamePos + 2] << 16);
                                listThreadValue[nThreadNo].nDestFuzzyFileNameBufBytes += (int)(dicGetMftData[listThreadValue[nThreadNo].byteDestDriveID].byteFuzzyFileNameBuf[listThreadValue[nThreadNo].nDestFuzzyFileNamePos + 3] << 24);
                                listThreadValue[nThreadNo].nDestFuzzyFileNameBufOffset = listThreadValue[nThreadNo].nDestFuzzyFileNamePos + 4;
                            }
                        }
                        else
                        {
                            // The destination's multi-file-name lookup, which likewise leaves the
                            // length at 0 when any key is missing.
                            listThreadValue[nThreadNo].nDestFuzzyFileNameBufBytes = 0;
                            listThreadValue[nThreadNo].nDestFuzzyFileNameBufOffset = 0;
                            if (mftDataValue.ContainsKey(listThreadValue[nThreadNo].byteDestDriveID) == true && mftDataValue[listThreadValue[nThreadNo].byteDestDriveID].dicMultiFileInfoList.ContainsKey(listThreadValue[nThreadNo].nDestMftRecordNo) == true && mftDataValue[listThreadValue[nThreadNo].byteDestDriveID].dicMultiFileInfoList[listThreadValue[nThreadNo].nDestMftRecordNo].ContainsKey(listThreadValue[nThreadNo].byteDestMultiFileNameIndex) == true)
                            {
                                listThreadValue[nThreadNo].nDestFuzzyFileNameBufBytes = mftDataValue[listThreadValue[nThreadNo].byteDestDriveID].dicMultiFileInfoList[listThreadValue[nThreadNo].nDestMftRecordNo][listThreadValue[nThreadNo].byteDestMultiFileNameIndex].nFuzzyFileNameBytes;
                            }
                        }

                        #region "比較オフセット"
                        // A positive nCompareOffset skips that many leading name bytes on both
                        // sides, but only when both names are longer than the offset. For example,
                        // with offset 4, a 10-byte name at buffer offset 104 is compared as 6
                        // bytes from 108.
                        if (nCompareOffset > 0)
                        {
                            if (listThreadValue[nThreadNo].nSrcFuzzyFileNameBufBytes > nCompareOffset && listThreadValue[nThreadNo].nDestFuzzyFileNameBufBytes > nCompareOffset)
                            {
                                listThreadValue[nThreadNo].nSrcFuzzyFileNameBufOffset += nCompareOffset;
                                listThreadValue[nThreadNo].nSrcFuzzyFileNameBufBytes -= nCompareOffset;
                                listThreadValue[nThreadNo].nDestFuzzyFileNameBufOffset += nCompareOffset;
                                listThreadValue[nThreadNo].nDestFuzzyFileNameBufBytes -= nCompareOffset;
                            }
                        }
                        #endregion

                        // When both records use the shared buffers, they are compared without any
                        // length check first. The checks for an empty name only come into play
                        // when at least one side has a multi-file-name index.
                        if (listThreadValue[nThreadNo].byteSrcMultiFileNameIndex == 0 && listThreadValue[nThreadNo].byteDestMultiFileNameIndex == 0)
                        {
                            listThreadValue[nThreadNo].nCompare = fuzzyDictionary.CompareFileName(dicGetMftData[listThreadValue[nThreadNo].byteSrcDriveID].byteFuzzyFileNameBuf, listThreadValue[nThreadNo].nSrcFuzzyFileNameBufOffset, listThreadValue[nThreadNo].nSrcFuzzyFileNameBufBytes, dicGetMftData[listThreadValue[nThreadNo].byteDestDriveID].byteFuzzyFileNameBuf, listThreadValue[nThreadNo].nDestFuzzyFileNameBufOffset, listThreadValue[nThreadNo].nDestFuzzyFileNameBufBytes, bCompareFile, true, ref listThreadValue[nThreadNo].nWorkCompareCheckCount, ref listThreadValue[nThreadNo].nWorkCompareCheckPos, ref listThreadValue[nThreadNo].nWorkCompareSrcCode, ref listThreadValue[nThreadNo].nWorkCompareDestCode);
                        }
                        else if (listThreadValue[nThreadNo].nSrcFuzzyFileNameBufBytes <= 0)
                        {
                            // An empty or missing source name compares lower, so the pair stays
                            // where it is and unusable names move toward the front.
                            listThreadValue[nThreadNo].nCompare = -1;
                        }
                        else if (listThreadValue[nThreadNo].nDestFuzzyFileNameBufBytes <= 0)
                        {
                            // An empty or missing destination name compares higher, so the pair is
                            // swapped and that record moves forward.
                            listThreadValue[nThreadNo].nCompare = 1;
                        }
                        else if (listThreadValue[nThreadNo].byteSrcMultiFileNameIndex != 0 && listThreadValue[nThreadNo].byteDestMultiFileNameIndex != 0)
                        {
                            // Both sides come from multi-file-name entries; the length checks
                            // above ensure both lookups were found, because a missing entry leaves
                            // the length at 0.
                            listThreadValue[nThreadNo].nCompare = fuzzyDictionary.CompareFileName(mftDataValue[listThreadValue[nThreadNo].byteSrcDriveID].dicMultiFileInfoList[listThreadValue[nThreadNo].nSrcMftRecordNo][listThreadValue[nThreadNo].byteSrcMultiFileNameIndex].byteFuzzyFileName, listThreadValue[nThreadNo].nSrcFuzzyFileNameBufOffset, listThreadValue[nThreadNo].nSrcFuzzyFileNameBufBytes, mftDataValue[listThreadValue[nThreadNo].byteDestDriveID].dicMultiFileInfoList[listThreadValue[nThreadNo].nDestMftRecordNo][listThreadValue[nThreadNo].byteDestMultiFileNameIndex].byteFuzzyFileName, listThreadValue[nThreadNo].nDestFuzzyFileNameBufOffset, listThreadValue[nThreadNo].nDestFuzzyFileNameBufBytes, bCompareFile, true, ref listThreadValue[nThreadNo].nWorkCompareCheckCount, ref listThreadValue[nThreadNo].nWorkCompareCheckPos, ref listThreadValue[nThreadNo].nWorkCompareSrcCode, ref listThreadValue[nThreadNo].nWorkCompareDestCode);
                        }
                        else if (listThreadValue[nThreadNo].byteSrcMultiFileNameIndex != 0)
                        {
                            // Source from its multi-file-name entry, destination from the drive's
                            // shared buffer.
                            listThreadValue[nThreadNo].nCompare = fuzzyDictionary.CompareFileName(mftDataValue[listThreadValue[nThreadNo].byteSrcDriveID].dicMultiFileInfoList[listThreadValue[nThreadNo].nSrcMftRecordNo][listThreadValue[nThreadNo].byteSrcMultiFileNameIndex].byteFuzzyFileName, listThreadValue[nThreadNo].nSrcFuzzyFileNameBufOffset, listThreadValue[nThreadNo].nSrcFuzzyFileNameBufBytes, dicGetMftData[listThreadValue[nThreadNo].byteDestDriveID].byteFuzzyFileNameBuf, listThreadValue[nThreadNo].nDestFuzzyFileNameBufOffset, listThreadValue[nThreadNo].nDestFuzzyFileNameBufBytes, bCompareFile, true, ref listThreadValue[nThreadNo].nWorkCompareCheckCount, ref listThreadValue[nThreadNo].nWorkCompareCheckPos, ref listThreadValue[nThreadNo].nWorkCompareSrcCode, ref listThreadValue[nThreadNo].nWorkCompareDestCode);
                        }
                        else if (listThreadValue[nThreadNo].byteDestMultiFileNameIndex != 0)
                        {
                            // Source from the drive's shared buffer, destination from its
                            // multi-file-name entry.
                            listThreadValue[nThreadNo].nCompare = fuzzyDictionary.CompareFileName(dicGetMftData[listThreadValue[nThreadNo].byteSrcDriveID].byteFuzzyFileNameBuf, listThreadValue[nThreadNo].nSrcFuzzyFileNameBufOffset, listThreadValue[nThreadNo].nSrcFuzzyFileNameBufBytes, mftDataValue[listThreadValue[nThreadNo].byteDestDriveID].dicMultiFileInfoList[listThreadValue[nThreadNo].nDestMftRecordNo][listThreadValue[nThreadNo].byteDestMultiFileNameIndex].byteFuzzyFileName, listThreadValue[nThreadNo].nDestFuzzyFileNameBufOffset, listThreadValue[nThreadNo].nDestFuzzyFileNameBufBytes, bCompareFile, true, ref listThreadValue[nThreadNo].nWorkCompareCheckCount, ref listThreadValue[nThreadNo].nWorkCompareCheckPos, ref listThreadValue[nThreadNo].nWorkCompareSrcCode, ref listThreadValue[nThreadNo].nWorkCompareDestCode);
                        }


                        // ソートするすフォルダ名漢字一致時はフォルダの親子関係を見てソートを確定する
                        if (listThreadValue[nThreadNo].nCompare == 0 && dicAllDriveFolderSortList != null)
                        {
                            // Equal names are ordered by drive ID first. Without a folder
                            // dictionary, equal names keep nCompare 0 and are never swapped.
                            if (listThreadValue[nThreadNo].byteSrcDriveID < listThreadValue[nThreadNo].byteDestDriveID)
                            {
                                listThreadValue[nThreadNo].nCompare = -1;
                            }
                            else if (listThreadValue[nThreadNo].byteSrcDriveID > listThreadValue[nThreadNo].byteDestDriveID)
                            {
                                listThreadValue[nThreadNo].nCompare = 1;
                            }
                            else
                            {
                                if (listThreadValue[nThreadNo].nSrcParentMftRecordNo != listThreadValue[nThreadNo].nDestParentMftRecordNo)
                                {
                                    // Keys use the same layout as WriteSortFolderList: drive ID
                                    // shifted into the high 32 bits plus the parent record number.
                                    // For example, drive 2 and parent 5 give 0x200000005.
                                    listThreadValue[nThreadNo].nSrcKey = ((ulong)listThreadValue[nThreadNo].nSrcParentMftRecordNo) + ((ulong)(listThreadValue[nThreadNo].byteSrcDriveID) << 32);
                                    listThreadValue[nThreadNo].nDestKey = ((ulong)listThreadValue[nThreadNo].nDestParentMftRecordNo) + ((ulong)(listThreadValue[nThreadNo].byteDestDriveID) << 32);
                                    if (dicAllDriveFolderSortList.ContainsKey(listThreadValue[nThreadNo].nSrcKey) == true && dicAllDriveFolderSortList.ContainsKey(listThreadValue[nThreadNo].nDestKey) == true)
                                    {
                                        // The folder that came later in the depth-first walk sorts
                                        // later. If either folder is missing from the dictionary,
                                        // or the walk puts the source first, nCompare stays 0 and
                                        // the pair keeps its order.
                                        if (dicAllDriveFolderSortList[listThreadValue[nThreadNo].nSrcKey] > dicAllDriveFolderSortList[listThreadValue[nThreadNo].nDestKey])
                                        {
                                            listThreadValue[nThreadNo].nCompare = 1;
                                        }
                                    }
                                }
                            }
                        }


                        // Only a positive result swaps, so equal records stay in place. All 10
                        // bytes of each record are exchanged, using byteWorkMftRecord as the
                        // temporary copy.
                        if (listThreadValue[nThreadNo].nCompare >= 1)
                        {
                            // フォルダIDとマルチファイル名索引値のみのため、レコード番号1〜9のみスワップすればよい
                            Array.Copy(listThreadValue[nThreadNo].byteWorkSortList, 10 * listThreadValue[nThreadNo].nChkPos, listThreadValue[nThreadNo].byteWorkMftRecord, 0, 10);
                            Array.Copy(listThreadValue[nThreadNo].byteWorkSortList, 10 * (listThreadValue[nThreadNo].nChkPos + listThreadValue[nThreadNo].nGapPos), listThreadValue[nThreadNo].byteWorkSortList, 10 * listThreadValue[nThreadNo].nChkPos, 10);
                            Array.Copy(listThreadValue[nThreadNo].byteWorkMftRecord, 0, listThreadValue[nThreadNo].byteWorkSortList, 10 * (listThreadValue[nThreadNo].nChkPos + listThreadValue[nThreadNo].nGapPos), 10);
                            listThreadValue[nThreadNo].nSwapCount++;
                        }
                        listThreadValue[nThreadNo].nChkPos++;
                    }
                    // The sort ends only after a pass with gap 1 makes no swaps. A gap-1 pass that
                    // still swapped is followed by another gap-1 pass, since the gap no longer
                    // shrinks.
                    if (listThreadValue[nThreadNo].nGapPos == 1)
                    {
                        if (listThreadValue[nThreadNo].nSwapCount == 0)
                        {
                            break;
                        }
                    }
                    else
                    {
                        // The gap shrinks to 10/13 of its size, rounded down; 2 becomes 1, and 1
                        // is never passed to this line.
                        listThreadValue[nThreadNo].nGapPos = (int)Math.Floor(listThreadValue[nThreadNo].nGapPos * 10.0 / 13.0);
                    }
                    // スレッドコンテキストスイッチ発動
                    Thread.Yield();
                } // while文終わり

                return true;
            }
            catch (ThreadAbortException)
            {
                // An aborted thread logs at information level and reports false, so the caller can
                // tell it apart from a finished sort.
                common.clsLogger.WriteLog(common.LogLevel.INFORMATION, "スレッド中断");
                return false;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                // Any other exception, including an index outside a buffer or a dictionary key
                // that is missing, is logged with a stack trace and reported as false.
                common.clsLogger.WriteLog(common.LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// Appends the sub-folders of nParentMftRecordNo depth first to byteSortPathFolderList as
        /// 5-byte entries, each a drive ID followed by a 4-byte record number. Each folder also
        /// gets the next nAllDriveFolderSortListCount value in dicAllDriveFolderSortList. Since
        /// every child is numbered before its own children, the positions follow a pre-order walk
        /// of the tree. byteSortPathFolderList is passed by ref because Array.Resize replaces the
        /// array, and the caller has to see the new one.
        /// </summary>
        private bool WriteSortFolderList(int nParentMftRecordNo, ref byte[] byteSortedSubFolderList, ref Dictionary<int, int> dicSortedSubFolderListPos, ref Dictionary<int, int> dicSortedSubFolderListBytes, ref byte[] byteSortPathFolderList, ref int nSortPathFolderListBytes, ref Dictionary<ulong, int> dicAllDriveFolderSortList, ref int nAllDriveFolderSortListCount)
        {
            try
            {
                ulong nWorkKey = 0;

                // A parent with no entry in the position map is a leaf, which ends this branch of
                // the recursion.
                if (dicSortedSubFolderListPos.ContainsKey(nParentMftRecordNo) == false)
                {
                    return true;   // 配下にフォルダ(MFTレコード)がない
                }

                // The byte-count map is read without a key check, so every key in the position map
                // must also be in it; otherwise the lookup throws and the method returns false.
                if (dicSortedSubFolderListBytes[nParentMftRecordNo] <= 0)
                {
                    return true;   // 配下にフォルダ(MFTレコード)がない
                }

                // The child list holds 10-byte records starting at this parent's position, so
                // integer division gives the number of children, and any trailing partial record
                // is ignored.
                for (int i = 0; i < dicSortedSubFolderListBytes[nParentMftRecordNo] / 10; i++)
                {
                    byte byteDriveID;
                    int nSubParentMftRecordNo;

                    //// 比較高速化のための配列サイズ調整
                    if (byteSortPathFolderList.Length < nSortPathFolderListBytes + 10)
                    {
                        // When fewer than 10 bytes are free, the new length is the current length
                        // plus twice the bytes needed. For example, length 100 with 95 used grows
                        // to 100 + 105 × 2 = 310.
                        int nWorkLength = byteSortPathFolderList.Length + (nSortPathFolderListBytes + 10) * 2;
                        common.clsLogger.WriteLog(common.LogLevel.INFORMATION, "ソート結果フォルダリストサイズ調整 : " + nWorkLength);
                        Array.Resize(ref byteSortPathFolderList, nWorkLength);
                    }
                    // Copies byte 0 (the drive ID) and bytes 5 to 8 (the child's own record
                    // number) of the child record, and leaves out its parent number and name
                    // index.
                    byteSortPathFolderList[nSortPathFolderListBytes] = byteSortedSubFolderList[dicSortedSubFolderListPos[nParentMftRecordNo] + i * 10];
                    byteSortPathFolderList[nSortPathFolderListBytes + 1] = byteSortedSubFolderList[dicSortedSubFolderListPos[nParentMftRecordNo] + i * 10 + 5];
                    byteSortPathFolderList[nSortPathFolderListBytes + 1 + 1] = byteSortedSubFolderList[dicSortedSubFolderListPos[nParentMftRecordNo] + i * 10 + 5 + 1];
                    byteSortPathFolderList[nSortPathFolderListBytes + 1 + 2] = byteSortedSubFolderList[dicSortedSubFolderListPos[nParentMftRecordNo] + i * 10 + 5 + 2];
                    byteSortPathFolderList[nSortPathFolderListBytes + 1 + 3] = byteSortedSubFolderList[dicSortedSubFolderListPos[nParentMftRecordNo] + i * 10 + 5 + 3];
                    // Each output entry is 5 bytes, while the check above reserves 10.
                    nSortPathFolderListBytes = nSortPathFolderListBytes + 5;

                    byteDriveID = byteSortedSubFolderList[dicSortedSubFolderListPos[nParentMftRecordNo] + i * 10];
                    // The child's record number is rebuilt least significant byte first, and it
                    // becomes the parent for the recursive call below.
                    nSubParentMftRecordNo = (int)byteSortedSubFolderList[dicSortedSubFolderListPos[nParentMftRecordNo] + i * 10 + 5];
                    nSubParentMftRecordNo += (int)(byteSortedSubFolderList[dicSortedSubFolderListPos[nParentMftRecordNo] + i * 10 + 5 + 1] << 8);
                    nSubParentMftRecordNo += (int)(byteSortedSubFolderList[dicSortedSubFolderListPos[nParentMftRecordNo] + i * 10 + 5 + 2] << 16);
                    nSubParentMftRecordNo += (int)(byteSortedSubFolderList[dicSortedSubFolderListPos[nParentMftRecordNo] + i * 10 + 5 + 3] << 24);

                    //// フォルダリスト追加（キー=フォルダのMFTレコード番号、値=ソート結果フォルダリストの位置）
                    nWorkKey = (ulong)(nSubParentMftRecordNo);
                    // The key puts the drive ID in the high 32 bits and the record number in the
                    // low 32, matching the keys SortFileList builds.
                    nWorkKey = ((ulong)byteDriveID << 32) | nWorkKey;
                    // If a folder is reached twice, Add throws on the duplicate key, the catch
                    // below turns that into false, and every caller up the chain then logs an
                    // error and returns false.
                    dicAllDriveFolderSortList.Add(nWorkKey, nAllDriveFolderSortListCount);
                    nAllDriveFolderSortListCount++;

                    //// 配下のフォルダ情報を作る
                    if (WriteSortFolderList(nSubParentMftRecordNo, ref byteSortedSubFolderList, ref dicSortedSubFolderListPos, ref dicSortedSubFolderListBytes, ref byteSortPathFolderList, ref nSortPathFolderListBytes, ref dicAllDriveFolderSortList, ref nAllDriveFolderSortListCount) == false)
                    {
                        common.clsLogger.WriteLog(common.LogLevel.ERROR, "ソートフォルダリスト作成エラー : " + nSubParentMftRecordNo.ToString());
                        return false;
                    }
                }

                // Reached after every child and its whole subtree have been written.
                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                // Logs the exception with a stack trace and returns false, which each recursive
                // caller above passes upward.
                common.clsLogger.WriteLog(common.LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }
    }
}
