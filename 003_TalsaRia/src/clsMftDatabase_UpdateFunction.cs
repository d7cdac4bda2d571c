/*
 * Applies batched changes to files that carry several names on one MFT record, keeping three
 * things in step: the per-drive multi-name table in mftDataValue, a sort-list change log, and the
 * per-drive pending-update store in updateFileInfo. UpdateMultiFileListFunction walks each packed
 * drive/record key. A record that ends with one name yields DELETE entries for its stored names
 * plus one ADD; any other record yields DELETE entries for what was stored, followed by ADD
 * entries numbered from 1. Names also go to RegistUpdateFileInfo, whose argument list matches
 * RegistUpdateFileInfoFunction; that function creates the per-drive containers on first use, calls
 * SetUpdateNgramIndex and then inserts or overwrites the record's pending entry.
 * GetDeletedMultiFileNameFunction checks one record's stored names against the file system and
 * drops those no longer found. Each method catches any exception, logs it and returns false, and
 * leaves in place whatever it had already changed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using System.ServiceProcess;

using common;

namespace TalsaRia
{
    partial class clsMftDatabase
    {
        /// <summary>
        /// 複数ファイル名情報更新値リスト反映
        /// </summary>
        /// <param name="dicUpdateMultiFileList">複数ファイル名更新情報リスト</param>
        /// <param name="updateSortFileList">ソートファイルリスト更新情報</param>
        /// <returns>true=正常、false=異常</returns>
        private bool UpdateMultiFileListFunction(Dictionary<UInt64, List<clsUpdateMultiFileValue>> dicUpdateMultiFileList, ref List<clsUpdateSortListValue> updateSortFileList)
        {
            // Returns true once every key has been applied. It returns false when a single-name
            // registration fails, which stops the batch at once, or when any exception is thrown.
            // In both cases the entries already appended to updateSortFileList and the edits
            // already made to dicMultiFileInfoList are kept. The list is only appended to, never
            // cleared, so its starting contents belong to the caller.
            try
            {
                // Both are reassigned from each packed key and are the narrowed forms used for
                // every lookup and log line in that iteration.
                byte byteDriveID;
                int nMftRecordNo;

                // Only mftDataValue and updateSortFileList change inside this loop, so enumerating
                // the input dictionary's keys is never disturbed. Each key holds the drive ID in
                // its upper 32 bits and the MFT record number in its lower 32.
                foreach (UInt64 lKey in dicUpdateMultiFileList.Keys)
                {
                    // Example: key 0x0000000300001234 gives drive 3 and record 0x1234, which is
                    // 4660.
                    Int64 nDriveID = (Int64)((lKey & 0xFFFFFFFF00000000) >> 32);
                    Int64 lMftRecordNo = (Int64)(lKey & 0x00000000FFFFFFFF);

                    // The byte cast keeps only the low 8 bits of the upper half, so a value of
                    // 0x103 indexes drive 3. The int cast turns lower halves from 0x80000000
                    // upward into negative record numbers.
                    byteDriveID = (byte)nDriveID;
                    nMftRecordNo = (int)lMftRecordNo;

                    // Exactly one incoming value means the record ends up single-named. Any other
                    // count, including zero, takes the multi-name branch.
                    if (dicUpdateMultiFileList[lKey].Count == 1)
                    {
                        clsLogger.WriteLog(LogLevel.DEBUG, "ソートファイルリスト更新情報追加（複数ファイル→単一ファイル） : ドライブID=" + byteDriveID + "  MFTレコード番号=" + nMftRecordNo);

                        // Stored names are reported only if the record was multi-named before. A
                        // record that was already single-named goes straight to the ADD below.
                        if ((mftDataValue[byteDriveID].dicMultiFileInfoList != null) && (mftDataValue[byteDriveID].dicMultiFileInfoList.ContainsKey(nMftRecordNo)))
                        {
                            // Each stored name yields a DELETE sort entry whose before fields hold
                            // its parent, index and a copy of its fuzzy-name bytes. The record's
                            // entry is removed from dicMultiFileInfoList only after this
                            // enumeration of its keys has finished.
                            foreach (byte byteAllNameIndex in mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo].Keys)
                            {
                                // A fresh value object is built per name, so entries already
                                // queued in the list are never changed by later iterations.
                                clsUpdateSortListValue updateSortListValue = new clsUpdateSortListValue();
                                updateSortListValue.byteDriveID = byteDriveID;
                                updateSortListValue.nParentMftRecordNo = mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteAllNameIndex].nParentMftRecordNo;
                                updateSortListValue.nMftRecordNo = nMftRecordNo;
                                // For a DELETE the current fuzzy fields stay null and 0; the
                                // name's bytes travel only in the before fields.
                                updateSortListValue.byteFuzzyFileName = null;
                                updateSortListValue.nFuzzyFileNameBytes = 0;
                                updateSortListValue.sFileName = mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteAllNameIndex].sFileName;
                                updateSortListValue.updateSortListType = UPDATE_SORT_LIST_TYPE.DELETE;
                                updateSortListValue.nBeforeParentMftRecordNo = mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteAllNameIndex].nParentMftRecordNo;
                                updateSortListValue.byteBeforeMultiFileNameIndex = byteAllNameIndex;
                                // The before buffer is a new array of exactly nFuzzyFileNameBytes,
                                // so the queued entry does not share the stored entry's buffer. A
                                // count of 0 gives an empty array, not null.
                                updateSortListValue.byteBeforeFuzzyFileName = new byte[mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteAllNameIndex].nFuzzyFileNameBytes];
                                if (mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteAllNameIndex].nFuzzyFileNameBytes > 0)
                                {
                                    Array.Copy(mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteAllNameIndex].byteFuzzyFileName, updateSortListValue.byteBeforeFuzzyFileName, mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteAllNameIndex].nFuzzyFileNameBytes);
                                }
                                // The count is set to the length just allocated, so the before
                                // buffer and its count always agree.
                                updateSortListValue.nBeforeFuzzyFileNameBytes = mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteAllNameIndex].nFuzzyFileNameBytes;

                                updateSortFileList.Add(updateSortListValue);
                            }

                            // 複数ファイル名情報を削除
                            mftDataValue[byteDriveID].dicMultiFileInfoList.Remove(nMftRecordNo);
                        }

                        // 全ファイル名情報から先頭のファイル情報を取得
                        foreach (clsUpdateMultiFileValue multiFileInfoValue in dicUpdateMultiFileList[lKey])
                        {
                            // The remaining name is queued as an ADD at index 0, the index this
                            // code gives a single-named record. nBeforeParentMftRecordNo is -1, as
                            // in every ADD entry built here. This branch does not look at the
                            // value's updateType.
                            clsUpdateSortListValue updateSortListValue = new clsUpdateSortListValue();
                            updateSortListValue.byteDriveID = byteDriveID;
                            updateSortListValue.nParentMftRecordNo = multiFileInfoValue.nParentMftRecordNo;
                            updateSortListValue.nMftRecordNo = nMftRecordNo;
                            updateSortListValue.byteMultiFileNameIndex = 0;
                            updateSortListValue.byteFuzzyFileName = new byte[multiFileInfoValue.nFuzzyFileNameBytes];
                            if (multiFileInfoValue.nFuzzyFileNameBytes > 0)
                            {
                                Array.Copy(multiFileInfoValue.byteFuzzyFileName, updateSortListValue.byteFuzzyFileName, multiFileInfoValue.nFuzzyFileNameBytes);
                            }
                            updateSortListValue.nFuzzyFileNameBytes = multiFileInfoValue.nFuzzyFileNameBytes;
                            updateSortListValue.sFileName = multiFileInfoValue.sFileName;
                            updateSortListValue.updateSortListType = UPDATE_SORT_LIST_TYPE.ADD;
                            updateSortListValue.nBeforeParentMftRecordNo = -1;
                            updateSortListValue.byteBeforeMultiFileNameIndex = 0;
                            updateSortListValue.byteBeforeFuzzyFileName = null;
                            updateSortListValue.nBeforeFuzzyFileNameBytes = 0;

                            updateSortFileList.Add(updateSortListValue);

                            // 更新ファイル情報登録
                            if (!RegistUpdateFileInfo(byteDriveID,
                                multiFileInfoValue.nParentMftRecordNo,
                                nMftRecordNo,
                                multiFileInfoValue.nFileAttribute,
                                multiFileInfoValue.nCreateTime,
                                multiFileInfoValue.nUpdateTime,
                                multiFileInfoValue.nFileSize,
                                multiFileInfoValue.nExtensionBytes,
                                multiFileInfoValue.sFileName,
                                multiFileInfoValue.byteFuzzyFileName,
                                multiFileInfoValue.nFuzzyFileNameBytes,
                                false,
                                false))
                            {
                                // Unlike the multi-name branch, where registration failures are
                                // only logged, this failure ends the batch, and keys not yet
                                // visited are left unapplied.
                                clsLogger.WriteLog(LogLevel.ERROR, "更新ファイル情報追加エラー : ドライブID=" + byteDriveID + "  MFTレコード番号=" + nMftRecordNo);
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // 複数ファイル名
                        if (mftDataValue[byteDriveID].dicMultiFileInfoList == null)
                        {
                            // The table is created on demand so that the ContainsKey checks and
                            // the Add further down work for a drive that had no multi-named
                            // records.
                            mftDataValue[byteDriveID].dicMultiFileInfoList = new Dictionary<int, Dictionary<byte, clsMultiFileInfoValue>>();
                        }
                        int nDeleteCount = 0;
                        if ((mftDataValue[byteDriveID].dicMultiFileInfoList != null) && (mftDataValue[byteDriveID].dicMultiFileInfoList.ContainsKey(nMftRecordNo)))
                        {
                            // nDeleteCount is the number of names stored before this update. Zero
                            // is treated as the single-to-multi transition, and that covers both a
                            // missing entry and an entry emptied by an earlier Clear.
                            nDeleteCount = mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo].Count;
                        }
                        clsLogger.WriteLog(LogLevel.DEBUG, "複数ファイル名情報 追加／更新 : ドライブID=" + byteDriveID + "  MFTレコード番号=" + nMftRecordNo + "  既存件数=" + nDeleteCount + "件  更新件数=" + dicUpdateMultiFileList[lKey].Count + "件");

                        // 単一ファイル→複数ファイル名の場合、更新ファイル情報のリストから削除します
                        if (nDeleteCount <= 0)
                        {
                            // With no stored names, each incoming name is first registered with
                            // the delete flag set and queued as a DELETE at index 0, built from
                            // that incoming value's own parent and name. This comes before the
                            // numbered names are added below.
                            clsLogger.WriteLog(LogLevel.DEBUG, "ソートファイルリスト更新情報追加（単一ファイル→複数ファイル） : ドライブID=" + byteDriveID + "  MFTレコード番号=" + nMftRecordNo);
                            foreach (clsUpdateMultiFileValue multiFileInfoValue in dicUpdateMultiFileList[lKey])
                            {
                                // 更新ファイル情報から該当MFTレコード番号のファイルを削除
                                if (!RegistUpdateFileInfo(byteDriveID,
                                    multiFileInfoValue.nParentMftRecordNo,
                                    nMftRecordNo,
                                    multiFileInfoValue.nFileAttribute,
                                    multiFileInfoValue.nCreateTime,
                                    multiFileInfoValue.nUpdateTime,
                                    multiFileInfoValue.nFileSize,
                                    multiFileInfoValue.nExtensionBytes,
                                    multiFileInfoValue.sFileName,
                                    multiFileInfoValue.byteFuzzyFileName,
                                    multiFileInfoValue.nFuzzyFileNameBytes,
                                    true,
                                    false))
                                {
                                    // The failure is only logged; the loop goes on and the DELETE
                                    // sort entry is still queued.
                                    clsLogger.WriteLog(LogLevel.WARNING, "更新ファイル情報削除エラー : ドライブID=" + byteDriveID + "  MFTレコード番号=" + nMftRecordNo + "  ファイル名=" + multiFileInfoValue.sFileName);
                                }

                                // ファイル名ソートリスト更新情報
                                clsUpdateSortListValue updateSortListValue = new clsUpdateSortListValue();
                                // The before parent equals the current parent because the previous
                                // location is taken from the incoming value itself.
                                updateSortListValue.byteDriveID = byteDriveID;
                                updateSortListValue.nParentMftRecordNo = multiFileInfoValue.nParentMftRecordNo;
                                updateSortListValue.nMftRecordNo = nMftRecordNo;
                                updateSortListValue.byteMultiFileNameIndex = 0;
                                updateSortListValue.byteFuzzyFileName = null;
                                updateSortListValue.nFuzzyFileNameBytes = 0;
                                updateSortListValue.sFileName = multiFileInfoValue.sFileName;
                                updateSortListValue.updateSortListType = UPDATE_SORT_LIST_TYPE.DELETE;
                                updateSortListValue.nBeforeParentMftRecordNo = multiFileInfoValue.nParentMftRecordNo;
                                updateSortListValue.byteBeforeMultiFileNameIndex = 0;
                                updateSortListValue.byteBeforeFuzzyFileName = new byte[multiFileInfoValue.nFuzzyFileNameBytes];
                                Array.Copy(multiFileInfoValue.byteFuzzyFileName, updateSortListValue.byteBeforeFuzzyFileName, multiFileInfoValue.nFuzzyFileNameBytes);
                                updateSortListValue.nBeforeFuzzyFileNameBytes = multiFileInfoValue.nFuzzyFileNameBytes;

                                updateSortFileList.Add(updateSortListValue);
                            }
                        }

                        // 既存の複数ファイル名情報を削除
                        if ((mftDataValue[byteDriveID].dicMultiFileInfoList != null) && (mftDataValue[byteDriveID].dicMultiFileInfoList.ContainsKey(nMftRecordNo)))
                        {
                            // Every stored name is queued as a DELETE whether or not the same name
                            // returns in this update. All deletions for the record therefore come
                            // before its additions in updateSortFileList.
                            foreach (byte byteAllNameIndex in mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo].Keys)
                            {
                                // ファイル名ソートリスト更新情報
                                clsUpdateSortListValue updateSortListValue = new clsUpdateSortListValue();
                                // Unlike the single-name branch above, which sets only the before
                                // index, this sets both byteMultiFileNameIndex and
                                // byteBeforeMultiFileNameIndex to the stored index.
                                updateSortListValue.byteDriveID = byteDriveID;
                                updateSortListValue.nParentMftRecordNo = mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteAllNameIndex].nParentMftRecordNo;
                                updateSortListValue.nMftRecordNo = nMftRecordNo;
                                updateSortListValue.byteMultiFileNameIndex = byteAllNameIndex;
                                updateSortListValue.byteFuzzyFileName = null;
                                updateSortListValue.nFuzzyFileNameBytes = 0;
                                updateSortListValue.sFileName = mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteAllNameIndex].sFileName;
                                updateSortListValue.updateSortListType = UPDATE_SORT_LIST_TYPE.DELETE;
                                updateSortListValue.nBeforeParentMftRecordNo = mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteAllNameIndex].nParentMftRecordNo;
                                updateSortListValue.byteBeforeMultiFileNameIndex = byteAllNameIndex;
                                updateSortListValue.byteBeforeFuzzyFileName = new byte[mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteAllNameIndex].nFuzzyFileNameBytes];
                                Array.Copy(mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteAllNameIndex].byteFuzzyFileName, updateSortListValue.byteBeforeFuzzyFileName, mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteAllNameIndex].nFuzzyFileNameBytes);
                                updateSortListValue.nBeforeFuzzyFileNameBytes = mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteAllNameIndex].nFuzzyFileNameBytes;

                                updateSortFileList.Add(updateSortListValue);
                            }

                            // 複数ファイル名情報を削除
                            clsLogger.WriteLog(LogLevel.DEBUG, "既存の複数ファイル名情報クリア : ドライブID=" + byteDriveID + "  MFTレコード番号=" + nMftRecordNo);
                            // Clear keeps the record key with an empty inner dictionary rather
                            // than removing it. The ContainsKey test below then stays true, and
                            // renumbering from 1 cannot collide with old indexes.
                            mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo].Clear();
                        }

                        // Indexes start at 1, leaving 0 for the single-name form. Only names
                        // actually stored use up an index, so skipped values leave no gaps.
                        // Example: incoming [A, B marked DELETE, C] stores A at 1 and C at 2.
                        byte byteMultiFileNameIndex = 1;
                        foreach (clsUpdateMultiFileValue multiFileInfoValue in dicUpdateMultiFileList[lKey])
                        {
                            // Values marked DELETE are left out of the rebuilt set, so they are
                            // neither stored nor registered. That is how a name drops out of a
                            // multi-named record.
                            if (multiFileInfoValue.updateType == UPDATE_SORT_LIST_TYPE.DELETE)
                            {
                                clsLogger.WriteLog(LogLevel.DEBUG, "複数ファイル名情報登録 : 削除対象のため登録対象外 : ドライブID=" + byteDriveID + "  親MFTレコード番号=" + multiFileInfoValue.nParentMftRecordNo + "  MFTレコード番号=" + nMftRecordNo + "  ファイル名=" + multiFileInfoValue.sFileName);
                                continue;
                            }

                            clsLogger.WriteLog(LogLevel.DEBUG, "複数ファイル名情報登録 : ドライブID=" + byteDriveID + "  親MFTレコード番号=" + multiFileInfoValue.nParentMftRecordNo + "  MFTレコード番号=" + nMftRecordNo + "  ファイル名=" + multiFileInfoValue.sFileName);
                            // 複数ファイル名情報
                            clsMultiFileInfoValue dicMultiFileInfoValueInfo = new clsMultiFileInfoValue();
                            // The stored value gets its own copy of the fuzzy-name bytes, so it
                            // never shares the update's buffer.
                            dicMultiFileInfoValueInfo.nParentMftRecordNo = multiFileInfoValue.nParentMftRecordNo;
                            dicMultiFileInfoValueInfo.sFileName = multiFileInfoValue.sFileName;
                            dicMultiFileInfoValueInfo.nFileAttribute = multiFileInfoValue.nFileAttribute;
                            dicMultiFileInfoValueInfo.nCreateTime = multiFileInfoValue.nCreateTime;
                            dicMultiFileInfoValueInfo.nUpdateTime = multiFileInfoValue.nUpdateTime;
                            dicMultiFileInfoValueInfo.nFileSize = multiFileInfoValue.nFileSize;
                            dicMultiFileInfoValueInfo.nExtensionBytes = multiFileInfoValue.nExtensionBytes;
                            dicMultiFileInfoValueInfo.nFuzzyFileNameBytes = multiFileInfoValue.nFuzzyFileNameBytes;
                            dicMultiFileInfoValueInfo.byteFuzzyFileName = new byte[multiFileInfoValue.nFuzzyFileNameBytes];
                            if (multiFileInfoValue.nFuzzyFileNameBytes > 0)
                            {
                                Array.Copy(multiFileInfoValue.byteFuzzyFileName, dicMultiFileInfoValueInfo.byteFuzzyFileName, multiFileInfoValue.nFuzzyFileNameBytes);
                            }
                            // This is needed only when the record had no entry at all; after Clear
                            // the key is already present.
                            if (!mftDataValue[byteDriveID].dicMultiFileInfoList.ContainsKey(nMftRecordNo))
                            {
                                mftDataValue[byteDriveID].dicMultiFileInfoList.Add(nMftRecordNo, new Dictionary<byte, clsMultiFileInfoValue>());
                            }
                            // Add throws on a repeated index, but here each index is used once on
                            // an emptied or new inner dictionary. Any throw would still land in
                            // the catch and return false.
                            mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo].Add(byteMultiFileNameIndex, dicMultiFileInfoValueInfo);

                            // 更新ファイル情報登録
                            if (!RegistUpdateFileInfo(byteDriveID,
                                multiFileInfoValue.nParentMftRecordNo,
                                nMftRecordNo,
                                multiFileInfoValue.nFileAttribute,
                                multiFileInfoValue.nCreateTime,
                                multiFileInfoValue.nUpdateTime,
                                multiFileInfoValue.nFileSize,
                                multiFileInfoValue.nExtensionBytes,
                                multiFileInfoValue.sFileName,
                                multiFileInfoValue.byteFuzzyFileName,
                                multiFileInfoValue.nFuzzyFileNameBytes,
                                false,
                                true))
                            {
                                // This registration passes delete false and the multi-name flag
                                // true, unlike the two calls above. A failure is only logged; the
                                // name stays stored and its ADD is still queued.
                                clsLogger.WriteLog(LogLevel.WARNING, "複数ファイル名更新情報値リスト 0件の場合、単一ファイル→複数ファイルのため、元ファイルの更新ファイル情報削除エラー : ドライブID=" + byteDriveID + "  レコード番号=" + nMftRecordNo);
                            }

                            // ファイル名ソートリスト更新情報
                            clsUpdateSortListValue updateSortListValue = new clsUpdateSortListValue();
                            // The ADD entry carries the index just stored, so the queued entry and
                            // the stored name can be matched by drive, record and index.
                            updateSortListValue.byteDriveID = byteDriveID;
                            updateSortListValue.nParentMftRecordNo = multiFileInfoValue.nParentMftRecordNo;
                            updateSortListValue.nMftRecordNo = nMftRecordNo;
                            updateSortListValue.byteMultiFileNameIndex = byteMultiFileNameIndex;
                            // The copy has no positive-count guard, unlike the stored value above;
                            // a count of 0 simply gives an empty array.
                            updateSortListValue.byteFuzzyFileName = new byte[multiFileInfoValue.nFuzzyFileNameBytes];
                            Array.Copy(multiFileInfoValue.byteFuzzyFileName, updateSortListValue.byteFuzzyFileName, multiFileInfoValue.nFuzzyFileNameBytes);
                            updateSortListValue.nFuzzyFileNameBytes = multiFileInfoValue.nFuzzyFileNameBytes;
                            updateSortListValue.sFileName = multiFileInfoValue.sFileName;
                            updateSortListValue.updateSortListType = UPDATE_SORT_LIST_TYPE.ADD;
                            updateSortListValue.nBeforeParentMftRecordNo = -1;
                            updateSortListValue.byteBeforeFuzzyFileName = null;
                            updateSortListValue.nBeforeFuzzyFileNameBytes = 0;

                            updateSortFileList.Add(updateSortListValue);

                            // The index advances only after a name has been fully stored,
                            // registered and queued.
                            byteMultiFileNameIndex++;
                            // This caps a record at 254 names. After index 254 is used the counter
                            // reaches 255 and the loop breaks, so any later incoming names are
                            // neither stored nor registered. The test also keeps the byte counter
                            // from wrapping to 0.
                            if(byteMultiFileNameIndex >= 255)
                            {
                                clsLogger.WriteLog(LogLevel.WARNING, "複数ファイル名更新情報リスト反映 登録件数オーバー : " + clsDriveID.GetDriveLetter(byteDriveID) + "  レコード番号=" + nMftRecordNo + "  " + mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo].Count + "件");
                                break;
                            }
                        }
                    }
                }
                // Reached only when every key has been processed without an aborting failure.
                return true;
            }
            catch (Exception ex)
            {
                // The StackTrace is taken inside the handler, so it shows the call path into this
                // method; ex.ToString() carries the throw site.
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                // The caller sees the same false as an ordinary failure, so only the log tells an
                // exception apart.
                return false;
            }
        }

        /// <summary>
        /// 複数ファイル名情報から削除された複数ファイル名を取得
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nMftRecordNo">MFTレコード番号</param>
        /// <param name="dicUpdateSortList">複数ファイル名情報から削除された複数ファイル名</param>
        /// <returns>true=正常  false=異常</returns>
        private bool GetDeletedMultiFileNameFunction(byte byteDriveID, int nMftRecordNo, ref Dictionary<int, clsUpdateSortListValue> dicUpdateSortList)
        {
            // Finds the names of one record whose file is no longer on disk. They are returned as
            // DELETE entries keyed by parent record number and then removed from the stored set.
            // False means the drive or record is unknown, or an exception occurred.
            try
            {
                // The ref dictionary is replaced first, so the caller always gets a fresh result,
                // possibly empty, even when the method returns false.
                dicUpdateSortList = new Dictionary<int, clsUpdateSortListValue>();

                // The drive must be present and already hold a multi-name table; a missing table
                // is an error, not an empty result.
                if ((mftDataValue == null) || (!mftDataValue.ContainsKey(byteDriveID)) || (mftDataValue[byteDriveID].dicMultiFileInfoList == null))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブデータ取得 : " + clsDriveID.GetDriveLetter(byteDriveID));
                    return false;
                }
                // A record with no multi-name entry is also reported as an error rather than as
                // "nothing deleted".
                if (!mftDataValue[byteDriveID].dicMultiFileInfoList.ContainsKey(nMftRecordNo))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "複数ファイル名情報未登録 : " + clsDriveID.GetDriveLetter(byteDriveID) + "  MFTレコード番号=" + nMftRecordNo);
                    return false;
                }

                // Parents of missing names are collected here and removed in a second pass.
                // Removing from the inner dictionary while its Keys are being enumerated would
                // throw InvalidOperationException.
                HashSet<int> hashSet = new HashSet<int>();

                foreach (byte byteMultiFileNameIndex in mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo].Keys)
                {
                    // The folder path is resolved from the stored parent record number. A null or
                    // empty path skips the name, which then counts as present and is kept.
                    string sParentFolderPath = Program.mftDatabase.GetFolderPath(byteDriveID, mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteMultiFileNameIndex].nParentMftRecordNo);
                    if (!string.IsNullOrEmpty(sParentFolderPath))
                    {
                        // File.Exists also returns false for a directory, for an inaccessible path
                        // and for invalid path characters, so each of these counts as a missing
                        // name here.
                        if (!File.Exists(sParentFolderPath + Path.DirectorySeparatorChar + mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteMultiFileNameIndex].sFileName))
                        {
                            clsUpdateSortListValue updateSortListValue = new clsUpdateSortListValue();
                            updateSortListValue.byteDriveID = byteDriveID;
                            updateSortListValue.nParentMftRecordNo = mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteMultiFileNameIndex].nParentMftRecordNo;
                            updateSortListValue.nMftRecordNo = nMftRecordNo;
                            updateSortListValue.byteFuzzyFileName = null;
                            updateSortListValue.nFuzzyFileNameBytes = 0;
                            updateSortListValue.sFileName = mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteMultiFileNameIndex].sFileName;
                            updateSortListValue.updateSortListType = UPDATE_SORT_LIST_TYPE.DELETE;
                            // The before parent is -1 here, unlike the DELETE entries built in
                            // UpdateMultiFileListFunction; only the before fuzzy bytes are filled,
                            // and only when the count is positive.
                            updateSortListValue.nBeforeParentMftRecordNo = -1;
                            if (mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteMultiFileNameIndex].nFuzzyFileNameBytes > 0)
                            {
                                updateSortListValue.byteBeforeFuzzyFileName = new byte[mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteMultiFileNameIndex].nFuzzyFileNameBytes];
                                if (mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteMultiFileNameIndex].nFuzzyFileNameBytes > 0)
                                {
                                    Array.Copy(mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteMultiFileNameIndex].byteFuzzyFileName, 0, updateSortListValue.byteBeforeFuzzyFileName, 0, mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteMultiFileNameIndex].nFuzzyFileNameBytes);
                                }
                                updateSortListValue.nBeforeFuzzyFileNameBytes = mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteMultiFileNameIndex].nFuzzyFileNameBytes;
                            }
                            else
                            {
                                updateSortListValue.byteBeforeFuzzyFileName = null;
                                updateSortListValue.nBeforeFuzzyFileNameBytes = 0;
                            }

                            // Results are keyed by parent record number. Two missing names under
                            // one parent make Add throw ArgumentException; that ends in the catch
                            // with false, after earlier results were added but before anything was
                            // removed.
                            dicUpdateSortList.Add(mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteMultiFileNameIndex].nParentMftRecordNo, updateSortListValue);

                            // The set holds each parent once and drives the removal pass.
                            hashSet.Add(mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteMultiFileNameIndex].nParentMftRecordNo);
                        }
                    }
                }
                foreach (int nParentMftRecordNo in hashSet)
                {
                    // Only the entry matching both the parent and the missing name is removed per
                    // parent; the break also stops the enumeration before it sees the changed
                    // dictionary.
                    foreach (byte byteMultiFileNameIndex in mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo].Keys)
                    {
                        // The name test uses string ==, which is ordinal and case-sensitive, so a
                        // stored name that differs only in case is not removed.
                        if ((mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteMultiFileNameIndex].nParentMftRecordNo == nParentMftRecordNo) && (mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][byteMultiFileNameIndex].sFileName == dicUpdateSortList[nParentMftRecordNo].sFileName))
                        {
                            // Other indexes are left as they are, so the record can have gaps
                            // afterwards. If every name was missing, the record keeps an empty
                            // inner dictionary.
                            mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo].Remove(byteMultiFileNameIndex);
                            break;
                        }
                    }
                }
                hashSet.Clear();
                hashSet = null;

                // Returns true even when nothing was missing; the caller checks
                // dicUpdateSortList.Count for that.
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
        /// 更新ファイル情報登録
        /// ⇒追加・削除どちらの場合でもリストに登録
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nParentMftRecordNo">親MFTレコード番号</param>
        /// <param name="nMftRecordNo">MFTレコード番号</param>
        /// <param name="nFileAttribute">ファイル属性情報</param>
        /// <param name="nCreateTime">作成時間</param>
        /// <param name="nUpdateTime">更新時間</param>
        /// <param name="nFileSize">ファイルサイズ</param>
        /// <param name="nExtensionBytes">拡張子バイト数</param>
        /// <param name="sFileName">ファイル名</param>
        /// <param name="byteFuzzyFileName">ファイル名</param>
        /// <param name="nFuzzyFileNameBytes">ファイル名（あいまい検索用）バイト数</param>
        /// <param name="bDeleteFlag">削除フラグ  true=削除</param>
        /// <param name="bMultiFileNameFlag">複数ファイル名フラグ true=複数</param>
        /// <returns>true=正常、false=異常</returns>
        private bool RegistUpdateFileInfoFunction(
            byte byteDriveID,
            int nParentMftRecordNo,
            int nMftRecordNo,
            UInt16 nFileAttribute,
            UInt32 nCreateTime,
            UInt32 nUpdateTime,
            Int64 nFileSize,
            int nExtensionBytes,
            string sFileName,
            byte[] byteFuzzyFileName,
            int nFuzzyFileNameBytes,
            bool bDeleteFlag,
            bool bMultiFileNameFlag)
        {
            // Records one pending change per drive and MFT record number. The first call for a
            // record inserts it and adds the number to listUpdateMftRecordNo; later calls
            // overwrite every field, bDeleteFlag included, so the last call wins. False comes from
            // a SetUpdateNgramIndex failure or an exception.
            try
            {
                #region 更新ファイル情報登録初期化

                // 更新ファイル情報初期化
                if (updateFileInfo == null)
                {
                    // Containers are created lazily at each level, so this can be the first call
                    // to touch a drive. The code below relies on all six per-drive collections
                    // existing. SortedDictionary enumerates drives in ascending ID order.
                    updateFileInfo = new SortedDictionary<byte, clsUpdateFileInfo>();
                }
                if (!updateFileInfo.ContainsKey(byteDriveID))
                {
                    updateFileInfo.Add(byteDriveID, new clsUpdateFileInfo());
                }


                if (updateFileInfo[byteDriveID].listUpdateMftRecordNo == null)
                {
                    updateFileInfo[byteDriveID].listUpdateMftRecordNo = new SortedSet<int>();
                }
                if (updateFileInfo[byteDriveID].dicUpdateFileNameNgramIndex == null)
                {
                    updateFileInfo[byteDriveID].dicUpdateFileNameNgramIndex = new Dictionary<UInt64, SortedSet<int>>();
                }
                if (updateFileInfo[byteDriveID].dicUpdateFileCharIndexList == null)
                {
                    updateFileInfo[byteDriveID].dicUpdateFileCharIndexList = new Dictionary<ushort, HashSet<UInt64>>();
                }
                if (updateFileInfo[byteDriveID].dicUpdateExtensionList == null)
                {
                    updateFileInfo[byteDriveID].dicUpdateExtensionList = new Dictionary<string, SortedSet<int>>();
                }
                if (updateFileInfo[byteDriveID].dicUpdateExtensionCharIndexList == null)
                {
                    updateFileInfo[byteDriveID].dicUpdateExtensionCharIndexList = new Dictionary<ushort, HashSet<string>>();
                }
                if (updateFileInfo[byteDriveID].dicUpdateFileInfoValueList == null)
                {
                    updateFileInfo[byteDriveID].dicUpdateFileInfoValueList = new Dictionary<int, clsUpdateFileInfoValue>();
                }

                #endregion

                #region 更新N-gramインデックスリスト・更新拡張子リスト

                // 更新N-gramインデックスリスト・更新拡張子リスト 登録／更新
                if (!SetUpdateNgramIndex(
                    byteDriveID,
                    nParentMftRecordNo,
                    nMftRecordNo,
                    nExtensionBytes,
                    byteFuzzyFileName,
                    nFuzzyFileNameBytes,
                    bDeleteFlag,
                    bMultiFileNameFlag))
                {
                    // The N-gram and extension update runs before the file-info entry is written,
                    // so on this failure the entry is not touched. The failure is logged only at
                    // DEBUG level.
                    clsLogger.WriteLog(LogLevel.DEBUG, "更新N-gramインデックスリスト・更新拡張子リスト 登録／更新エラー : " + nMftRecordNo);
                    return false;
                }

                #endregion

                #region 更新ファイル情報
                // 登録
                if (!updateFileInfo[byteDriveID].dicUpdateFileInfoValueList.ContainsKey(nMftRecordNo))
                {
                    // First registration for this record on this drive creates a new entry.
                    clsLogger.WriteLog(LogLevel.DEBUG, "更新ファイル情報 新規登録 : ドライブID=" + byteDriveID + "  親MFTレコード番号=" + nParentMftRecordNo + "  MFTレコード番号=" + nMftRecordNo + "  ファイル名=" + sFileName);

                    clsUpdateFileInfoValue newFileInfo = new clsUpdateFileInfoValue();
                    newFileInfo.byteDriveID = byteDriveID;
                    newFileInfo.nParentMftRecordNo = nParentMftRecordNo;
                    newFileInfo.nMftRecordNo = nMftRecordNo;
                    newFileInfo.nFileAttribute = nFileAttribute;
                    newFileInfo.nCreateTime = nCreateTime;
                    newFileInfo.nUpdateTime = nUpdateTime;
                    newFileInfo.nFileSize = nFileSize;
                    newFileInfo.nExtensionBytes = nExtensionBytes;
                    newFileInfo.sFileName = sFileName;
                    // A zero or negative count stores null and 0, and byteFuzzyFileName is then
                    // ignored even if it is non-null.
                    if (nFuzzyFileNameBytes <= 0)
                    {
                        newFileInfo.byteFuzzyFileName = null;
                        newFileInfo.nFuzzyFileNameBytes = 0;
                    }
                    else
                    {
                        // Only the first nFuzzyFileNameBytes bytes are copied into a new array, so
                        // a longer caller buffer is trimmed and never shared. A shorter source
                        // makes Array.Copy throw, which ends in the catch.
                        newFileInfo.byteFuzzyFileName = new byte[nFuzzyFileNameBytes];
                        if (nFuzzyFileNameBytes > 0)
                        {
                            Array.Copy(byteFuzzyFileName, 0, newFileInfo.byteFuzzyFileName, 0, nFuzzyFileNameBytes);
                        }
                        newFileInfo.nFuzzyFileNameBytes = nFuzzyFileNameBytes;
                    }
                    // The flag is stored as passed; this method never removes an entry, so a
                    // deletion is recorded as a flagged entry.
                    newFileInfo.bDeleteFlag = bDeleteFlag;

                    // listUpdateMftRecordNo is a SortedSet that keeps record numbers ascending. It
                    // is added to only on first registration; the overwrite branch below leaves it
                    // alone.
                    updateFileInfo[byteDriveID].dicUpdateFileInfoValueList.Add(nMftRecordNo, newFileInfo);

                    // リストに登録
                    updateFileInfo[byteDriveID].listUpdateMftRecordNo.Add(nMftRecordNo);
                }
                // 更新
                else
                {
                    // A later call for a record already pending overwrites that entry.
                    clsLogger.WriteLog(LogLevel.DEBUG, "更新ファイル情報 更新 : ドライブID=" + byteDriveID + "  親MFTレコード番号=" + nParentMftRecordNo + "  MFTレコード番号=" + nMftRecordNo + "  ファイル名=" + sFileName);

                    // The existing object is changed in place, so anything holding a reference to
                    // it sees the new values. byteDriveID and nMftRecordNo are rewritten with the
                    // values it was found under.
                    updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].byteDriveID = byteDriveID;
                    updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nParentMftRecordNo = nParentMftRecordNo;
                    updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nMftRecordNo = nMftRecordNo;
                    updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nFileAttribute = nFileAttribute;
                    updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nCreateTime = nCreateTime;
                    updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nUpdateTime = nUpdateTime;
                    updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nFileSize = nFileSize;
                    updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nExtensionBytes = nExtensionBytes;
                    updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].sFileName = sFileName;
                    // The same fuzzy-name rule applies as on insert. A non-positive count clears
                    // the stored bytes; otherwise a new array replaces the old one, so a shorter
                    // new name leaves no stale trailing bytes.
                    if (nFuzzyFileNameBytes <= 0)
                    {
                        updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].byteFuzzyFileName = null;
                        updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nFuzzyFileNameBytes = 0;
                    }
                    else
                    {
                        updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].byteFuzzyFileName = new byte[nFuzzyFileNameBytes];
                        Array.Copy(byteFuzzyFileName, 0, updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].byteFuzzyFileName, 0, nFuzzyFileNameBytes);
                        updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nFuzzyFileNameBytes = nFuzzyFileNameBytes;
                    }
                    // A later call with the opposite flag turns a recorded deletion back into an
                    // addition for the same record, or the reverse.
                    updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].bDeleteFlag = bDeleteFlag;
                }
                #endregion

                // True means both the index lists and the file-info entry reflect this call.
                return true;
            }
            catch (Exception ex)
            {
                // Same handler as the other methods: the call stack is logged with the exception
                // and false is returned, and anything SetUpdateNgramIndex already changed is kept.
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;
            }
        }
    }
}
