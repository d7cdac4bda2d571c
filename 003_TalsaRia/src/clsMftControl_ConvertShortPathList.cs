/*
 * Converts entries that only have 8.3 short names into long names and merges them into the same
 * structures the MFT analysis results use. Parent folder paths are cached first. Contiguous index
 * ranges of dicJoinShortPathFile are then converted in parallel, one result holder per thread. The
 * results are walked in index order. Folders update their registered folder info, multi-name files
 * are queued on an analysis thread value, and other files become MFT record buffer entries. Each
 * non-multi-name entry also gets a fuzzy-name slot. Finally, the record buffer is appended to the
 * database and the fuzzy names to the end of the work file, and absolute positions are written
 * into the per-record position lists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using common;

namespace TalsaRia
{
    public partial class clsMftControl
    {
        #region ショートパスファイルリスト変換

        /// <summary>
        /// ショートパスファイルリスト変換処理
        /// </summary>
        /// <param name="nMaxProcThread">最大スレッド数</param>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="dicJoinShortPathFile">ショートパス情報リスト(キー=0からの連番)</param>
        /// <param name="dtReadStart">読取開始日時</param>
        /// <param name="analyzeThreadValue">MFT取得解析スレッド値(複数ファイル名情報の登録先)</param>
        /// <param name="dicJoinFolderInfo">フォルダ情報(結合後)</param>
        /// <param name="byteFolderMftRecordNoList">フォルダMFTのレコード番号リスト</param>
        /// <param name="nFolderMftRecordNoListCount">フォルダのMFTレコード番号リスト情報数</param>
        /// <param name="byteFileMftRecordNoList">ファイルMFTのレコード番号リスト</param>
        /// <param name="nFileMftRecordNoListCount">ファイルのMFTレコード番号リスト情報数</param>
        /// <param name="sTemporaryFuzzyFileNamePath">あいまい検索ファイル名作業ファイル格納パス</param>
        /// <param name="nTemporaryFuzzyFileNameBytes">あいまい検索ファイル名作業ファイルサイズ</param>
        /// <param name="byteFuzzyFileNamePosList">あいまい検索ファイル名位置リスト(MFTのレコード番号順)</param>
        /// <param name="byteFuzzyFileNameBuf">ショートパスファイルのあいまい検索ファイル名バッファ(作業ファイル書き込み前)</param>
        /// <param name="nTemporaryShortPathFileFuzzyFileNameBytes">ショートパスファイルのあいまい検索ファイル名バッファ格納バイト数</param>
        /// <param name="dicFuzzyFolderNameHeadCount">あいまい検索フォルダ名頭文字カウント</param>
        /// <param name="dicFuzzyFileNameHeadCount">あいまい検索ファイル名頭文字カウント</param>
        /// <param name="byteJoinMftRecordPosList">MFTレコード位置リスト(レコード番号順)</param>
        /// <returns>true=成功、false=失敗</returns>
        /// <remarks>8.3形式の名前しか持たないフォルダ／ファイルをロングファイル名に変換し、MFT取得解析結果と同じ形式で結合する。N-gram索引と拡張子リストは対象外。</remarks>
        private bool ConvertShortPathList(int nMaxProcThread, byte byteDriveID, Dictionary<int, clsShortPathFileValue> dicJoinShortPathFile, DateTime dtReadStart,
            ref clsAnalyzeThreadValue[] analyzeThreadValue, ref Dictionary<int, clsMftDatabase.clsFolderInfoValue> dicJoinFolderInfo,
            ref byte[] byteFolderMftRecordNoList, ref int nFolderMftRecordNoListCount, ref byte[] byteFileMftRecordNoList, ref int nFileMftRecordNoListCount,
            string sTemporaryFuzzyFileNamePath, ref int nTemporaryFuzzyFileNameBytes, ref byte[] byteFuzzyFileNamePosList, ref byte[] byteFuzzyFileNameBuf, ref int nTemporaryShortPathFileFuzzyFileNameBytes,
            ref Dictionary<ulong, int> dicFuzzyFolderNameHeadCount, ref Dictionary<ulong, int> dicFuzzyFileNameHeadCount, ref byte[] byteJoinMftRecordPosList)
        {
            // Declared outside try so that finally can drop the per-thread buffers on every exit
            // path.
            clsShortPathConvertThreadValue[] threadValue = null;
            try
            {
                int nShortPathCount = dicJoinShortPathFile.Count;
                // No short-path entries means nothing to merge. The ref outputs are left untouched
                // and this counts as success.
                if (nShortPathCount <= 0)
                {
                    return true;
                }

                // 親フォルダのMFTレコード番号→フォルダパスのキャッシュを作成する。(フォルダ情報はデータベース登録済)
                Dictionary<int, string> dicFolderPathCache = new Dictionary<int, string>();
                foreach (clsShortPathFileValue shortPathFile in dicJoinShortPathFile.Values)
                {
                    // A parent is cached once. It is cached only if it is record 5 (the NTFS root
                    // directory) or appears in dicJoinFolderInfo; other parents get no entry.
                    if (dicFolderPathCache.ContainsKey(shortPathFile.nParentMftRecordNo) || (shortPathFile.nParentMftRecordNo != 5 && !dicJoinFolderInfo.ContainsKey(shortPathFile.nParentMftRecordNo)))
                    {
                        continue;
                    }
                    dicFolderPathCache.Add(shortPathFile.nParentMftRecordNo, Program.mftDatabase.GetFolderPath(byteDriveID, shortPathFile.nParentMftRecordNo));
                }

                // スレッド毎に連続したインデックス範囲を割り当てる。(例: 10件を3スレッド → 4,3,3件)
                int nThreadCount = Math.Max(1, Math.Min(nMaxProcThread, nShortPathCount));
                threadValue = new clsShortPathConvertThreadValue[nThreadCount];
                // Ranges are contiguous and in key order. For 10 entries on 3 threads, the start
                // indexes are 0, 4 and 7. A thread limit of 0 or less still yields one thread.
                for (int i = 0, nStartIndex = 0; i < nThreadCount; i++)
                {
                    threadValue[i] = new clsShortPathConvertThreadValue();
                    threadValue[i].nStartIndex = nStartIndex;
                    threadValue[i].nAssignCount = nShortPathCount / nThreadCount + (i < nShortPathCount % nThreadCount ? 1 : 0);
                    nStartIndex += threadValue[i].nAssignCount;
                }

                // ショートパス変換スレッドを実行する。
                clsLogger.WriteLog(LogLevel.DEBUG, "ショートパスファイルリスト変換スレッド実行開始 : " + nShortPathCount + "件  スレッド数=" + nThreadCount + "  親フォルダパス=" + dicFolderPathCache.Count + "件");
                bool[] bThreadResult = new bool[nThreadCount];
                // Each thread writes only its own slot of bThreadResult and its own threadValue
                // entry, so no locking is needed here.
                Parallel.For(0, nThreadCount, (nThreadNo) =>
                {
                    bThreadResult[nThreadNo] = ConvertShortPathListThread(nThreadNo, byteDriveID, dicJoinShortPathFile, dicFolderPathCache, dtReadStart, ref threadValue);
                });
                // A single failed thread fails the whole conversion before anything is merged, so
                // no database or output list is changed.
                if (Array.IndexOf(bThreadResult, false) >= 0)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ショートパスファイルリスト変換スレッドエラー : " + clsDriveID.GetDriveLetter(byteDriveID));
                    return false;
                }

                // 変換結果をインデックス順に結合する。複数ファイル名はMFT取得解析スレッド値に登録し、データベース登録スレッドで登録する。
                clsAnalyzeThreadValue multiFileThreadValue = (analyzeThreadValue == null) ? null : Array.Find(analyzeThreadValue, value => value != null && value.dicMultiFileInfoList != null);
                byte[] byteMftRecordInfoBuf = new byte[1000000];
                int nMftRecordInfoBufBytes = 0;
                int nWriteMftRecordBytes = 0;
                Dictionary<int, int> dicMftRecordInfoPos = new Dictionary<int, int>();
                Dictionary<int, int> dicFuzzyFileNamePos = new Dictionary<int, int>();
                // A null buffer becomes an empty array so that the size check and Array.Resize
                // below work.
                if (byteFuzzyFileNameBuf == null)
                {
                    byteFuzzyFileNameBuf = new byte[0];
                }
                // The count restarts at 0, so earlier contents of the buffer are overwritten
                // rather than appended to.
                nTemporaryShortPathFileFuzzyFileNameBytes = 0;

                foreach (clsShortPathConvertThreadValue convertValue in threadValue)
                {
                    // Keys are assumed to run 0..Count-1, matching the index ranges assigned
                    // above. Walking threads in order keeps the merged output in key order.
                    for (int nIndex = convertValue.nStartIndex; nIndex < convertValue.nStartIndex + convertValue.nAssignCount; nIndex++)
                    {
                        // ロングファイル名とあいまい検索ファイル名の両方を変換できたものだけ結合する。
                        if (!convertValue.dicConvertedLongFileNamePos.ContainsKey(nIndex) || !convertValue.dicFuzzyFileNamePos.ContainsKey(nIndex))
                        {
                            continue;
                        }
                        clsShortPathFileValue shortPathFile = dicJoinShortPathFile[nIndex];
                        int nFuzzyPos = convertValue.dicFuzzyFileNamePos[nIndex];
                        int nFuzzyBytes = convertValue.dicFuzzyFileNameBytes[nIndex];
                        // 0x0010 is the directory attribute bit.
                        bool bFolder = (shortPathFile.nFileAttribute & 0x0010) == 0x0010;

                        // あいまい削除名称の先頭8バイト(2バイト単位)の出現回数をカウントする。
                        ulong nFuzzyFileNameHead = 0;
                        // Up to four 2-byte units are packed little-endian into 16-bit lanes, and
                        // a trailing odd byte is ignored. Example: bytes 41 00 42 00 give 0x41 +
                        // (0x42 << 16) = 0x420041.
                        for (int i = 0; i + 1 < nFuzzyBytes && i < 8; i += 2)
                        {
                            nFuzzyFileNameHead += ((ulong)convertValue.byteFuzzyFileName[nFuzzyPos + i] | ((ulong)convertValue.byteFuzzyFileName[nFuzzyPos + i + 1] << 8)) << (8 * i);
                        }
                        Dictionary<ulong, int> dicHeadCount = bFolder ? dicFuzzyFolderNameHeadCount : dicFuzzyFileNameHeadCount;
                        if (dicHeadCount.ContainsKey(nFuzzyFileNameHead))
                        {
                            dicHeadCount[nFuzzyFileNameHead]++;
                        }
                        else
                        {
                            dicHeadCount.Add(nFuzzyFileNameHead, 1);
                        }

                        // 複数ファイル名
                        if (!bFolder && shortPathFile.bMultiFileNameFlag)
                        {
                            if (multiFileThreadValue == null)
                            {
                                clsLogger.WriteLog(LogLevel.WARNING, "ショートパスファイル 複数ファイル名情報登録先なし : " + shortPathFile.nMftRecordNo);
                                continue;
                            }
                            clsMftDatabase.clsMultiFileInfoValue multiFileInfo = new clsMftDatabase.clsMultiFileInfoValue();
                            multiFileInfo.nParentMftRecordNo = shortPathFile.nParentMftRecordNo;
                            multiFileInfo.nFileAttribute = shortPathFile.nFileAttribute;
                            multiFileInfo.nCreateTime = shortPathFile.nCreateTime;
                            multiFileInfo.nUpdateTime = shortPathFile.nUpdateTime;
                            multiFileInfo.nFileSize = shortPathFile.nFileSize;
                            multiFileInfo.nExtensionBytes = convertValue.dicExtensionBytes[nIndex];
                            multiFileInfo.sFileName = convertValue.dicShortPathFileName[nIndex];
                            multiFileInfo.byteFuzzyFileName = new byte[nFuzzyBytes];
                            Array.Copy(convertValue.byteFuzzyFileName, nFuzzyPos, multiFileInfo.byteFuzzyFileName, 0, nFuzzyBytes);
                            multiFileInfo.nFuzzyFileNameBytes = nFuzzyBytes;
                            if (!multiFileThreadValue.dicMultiFileInfoList.ContainsKey(shortPathFile.nMftRecordNo))
                            {
                                multiFileThreadValue.dicMultiFileInfoList.Add(shortPathFile.nMftRecordNo, new Dictionary<byte, clsMftDatabase.clsMultiFileInfoValue>());
                            }
                            // The inner key is the number of names already stored for that record,
                            // so names get 0, 1, 2 in merge order.
                            multiFileThreadValue.dicMultiFileInfoList[shortPathFile.nMftRecordNo].Add((byte)multiFileThreadValue.dicMultiFileInfoList[shortPathFile.nMftRecordNo].Count, multiFileInfo);
                            continue;
                        }

                        // Only the first entry for a record number is kept. Later duplicates are
                        // logged and skipped.
                        if (dicFuzzyFileNamePos.ContainsKey(shortPathFile.nMftRecordNo))
                        {
                            clsLogger.WriteLog(LogLevel.WARNING, "ショートパスファイル あいまい検索ファイル名登録 : レコード番号重複発生 : " + shortPathFile.nMftRecordNo);
                            continue;
                        }

                        // あいまい検索ファイル名(4バイト長＋名称)をバッファに格納する。
                        if (byteFuzzyFileNameBuf.Length < nTemporaryShortPathFileFuzzyFileNameBytes + 4 + nFuzzyBytes)
                        {
                            Array.Resize(ref byteFuzzyFileNameBuf, nTemporaryShortPathFileFuzzyFileNameBytes + 4 + nFuzzyBytes + 100000);
                        }
                        // Each slot is a 4-byte length followed by the name bytes. The stored
                        // position points at the length.
                        clsByteControl.IntToByte(ref byteFuzzyFileNameBuf, nTemporaryShortPathFileFuzzyFileNameBytes, nFuzzyBytes);
                        Array.Copy(convertValue.byteFuzzyFileName, nFuzzyPos, byteFuzzyFileNameBuf, nTemporaryShortPathFileFuzzyFileNameBytes + 4, nFuzzyBytes);
                        dicFuzzyFileNamePos.Add(shortPathFile.nMftRecordNo, nTemporaryShortPathFileFuzzyFileNameBytes);
                        nTemporaryShortPathFileFuzzyFileNameBytes += 4 + nFuzzyBytes;

                        if (bFolder)
                        {
                            // 登録済フォルダ情報の名前とあいまい検索フォルダ名(タイトル部)をロングファイル名のものに更新する。
                            if (!Program.mftDatabase.UpdateFolderInfo(byteDriveID, shortPathFile.nMftRecordNo, shortPathFile.nFileAttribute, shortPathFile.nCreateTime, shortPathFile.nUpdateTime,
                                -1, convertValue.dicShortPathFileName[nIndex], convertValue.byteFuzzyFileName, nFuzzyPos, convertValue.dicFuzzyFileTitleBytes[nIndex]))
                            {
                                clsLogger.WriteLog(LogLevel.WARNING, "ショートパスフォルダ フォルダ情報更新エラー : " + shortPathFile.nMftRecordNo);
                            }
                            // Folders and files are listed in separate record-number lists, each
                            // 10 bytes per entry.
                            AddShortPathMftRecordNo(byteDriveID, shortPathFile.nParentMftRecordNo, shortPathFile.nMftRecordNo, ref byteFolderMftRecordNoList, ref nFolderMftRecordNoListCount);
                        }
                        else
                        {
                            // ロングファイル名でMFTレコード情報を作成する。
                            if (Program.mftDatabase.WriteMftRecordBuf(shortPathFile.nMftRecordNo, shortPathFile.nParentMftRecordNo, shortPathFile.nFileAttribute,
                                convertValue.dicConvertedLongFileNameBytes[nIndex], convertValue.dicConvertedLongFileNamePos[nIndex], ref convertValue.byteConvertedLongFileName,
                                shortPathFile.nCreateTime, shortPathFile.nUpdateTime, shortPathFile.nFileSize, nFuzzyBytes, nFuzzyPos, convertValue.byteFuzzyFileName,
                                convertValue.dicExtensionBytes[nIndex], nMftRecordInfoBufBytes, ref byteMftRecordInfoBuf, ref nWriteMftRecordBytes))
                            {
                                // The position is the start of this record within
                                // byteMftRecordInfoBuf. It becomes absolute after
                                // AddMftRecordData.
                                dicMftRecordInfoPos.Add(shortPathFile.nMftRecordNo, nMftRecordInfoBufBytes);
                            }
                            else
                            {
                                clsLogger.WriteLog(LogLevel.WARNING, "ショートパスファイル MFTレコード情報バッファ書き込みエラー : " + shortPathFile.nMftRecordNo);
                            }
                            // The offset advances by whatever WriteMftRecordBuf reports as
                            // written, whether or not the write succeeded.
                            nMftRecordInfoBufBytes += nWriteMftRecordBytes;
                            AddShortPathMftRecordNo(byteDriveID, shortPathFile.nParentMftRecordNo, shortPathFile.nMftRecordNo, ref byteFileMftRecordNoList, ref nFileMftRecordNoListCount);
                        }
                    }
                }

                // DBファイルへMFTレコード情報を追加し、MFTレコード位置リスト(レコード番号順)に絶対位置を格納する。
                long lMftRecordLocationPos = Program.mftDatabase.AddMftRecordData(byteDriveID, nMftRecordInfoBufBytes, ref byteMftRecordInfoBuf);
                // A negative return is treated as failure. Otherwise it is the database offset
                // where the buffer begins.
                if (lMftRecordLocationPos < 0)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ショートパスファイル DBファイル MFTレコード情報追加エラー : " + byteDriveID);
                    return false;
                }
                foreach (KeyValuePair<int, int> mftRecordInfoPos in dicMftRecordInfoPos)
                {
                    // Each record number has an 8-byte slot. Example: record 100 at buffer offset
                    // 64 with base 5000 stores 5064 at byte 800.
                    clsByteControl.LongToByte(ref byteJoinMftRecordPosList, mftRecordInfoPos.Key * 8, lMftRecordLocationPos + mftRecordInfoPos.Value);
                }

                // あいまい検索ファイル名を作業ファイルの末尾に追加し、位置リストには作業ファイル内の位置を格納する。
                if (nTemporaryShortPathFileFuzzyFileNameBytes > 0)
                {
                    // OpenOrCreate does not truncate the file, so fuzzy names already in the work
                    // file are kept.
                    using (FileStream fsWriteFuzzyFileName = new FileStream(sTemporaryFuzzyFileNamePath, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        using (BinaryWriter bwWriteFuzzyFileName = new BinaryWriter(fsWriteFuzzyFileName))
                        {
                            // nTemporaryFuzzyFileNameBytes marks the current end of the work
                            // file's data, so the new names are appended there.
                            bwWriteFuzzyFileName.Seek(nTemporaryFuzzyFileNameBytes, SeekOrigin.Begin);
                            bwWriteFuzzyFileName.Write(byteFuzzyFileNameBuf, 0, nTemporaryShortPathFileFuzzyFileNameBytes);
                        }
                    }
                    foreach (KeyValuePair<int, int> fuzzyFileNamePos in dicFuzzyFileNamePos)
                    {
                        // Each record number has a 4-byte slot. A record beyond the list is
                        // logged, and its name stays in the file without a position.
                        if (byteFuzzyFileNamePosList.Length < (fuzzyFileNamePos.Key + 1) * 4)
                        {
                            clsLogger.WriteLog(LogLevel.ERROR, "あいまい検索ファイル名位置リストバッファ領域不足 : " + byteDriveID + "  MFTレコード番号=" + fuzzyFileNamePos.Key);
                        }
                        else
                        {
                            clsByteControl.IntToByte(ref byteFuzzyFileNamePosList, 4 * fuzzyFileNamePos.Key, nTemporaryFuzzyFileNameBytes + fuzzyFileNamePos.Value);
                        }
                    }
                    // Advanced only after writing, so the next caller appends after these names.
                    nTemporaryFuzzyFileNameBytes += nTemporaryShortPathFileFuzzyFileNameBytes;
                }
                clsLogger.WriteLog(LogLevel.DEBUG, "ショートパスファイルリスト変換結合完了 : フォルダ／ファイル=" + dicFuzzyFileNamePos.Count + "件  MFTレコード情報=" + dicMftRecordInfoPos.Count + "件  あいまい検索ファイル名=" + nTemporaryShortPathFileFuzzyFileNameBytes + "バイト");

                return true;
            }
            catch (ThreadAbortException)
            {
                clsLogger.WriteLog(LogLevel.WARNING, "スレッド中断");
                return false;
            }
            catch (Exception ex)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;
            }
            finally
            {
                // Releases the per-thread conversion buffers on every exit path.
                threadValue = null;
            }
        }

        /// <summary>
        /// MFTレコード番号リストに1件(10バイト: ドライブID、親MFTレコード番号、MFTレコード番号、複数ファイル名インデックス=0)追加する
        /// </summary>
        private void AddShortPathMftRecordNo(byte byteDriveID, int nParentMftRecordNo, int nMftRecordNo, ref byte[] byteMftRecordNoList, ref int nMftRecordNoListCount)
        {
            // 不足時はJoinThreadValueと同じく10,000,000バイト拡張する。
            if (byteMftRecordNoList.Length < (nMftRecordNoListCount + 1) * 10)
            {
                // The list grows by 10,000,000 bytes at a time, which holds one million more
                // entries.
                Array.Resize(ref byteMftRecordNoList, byteMftRecordNoList.Length + 10000000);
            }
            // Entry layout: byte 0 drive ID, bytes 1–4 parent record, bytes 5–8 record, byte 9
            // multi-name index. Entry 3 occupies bytes 30 to 39.
            byteMftRecordNoList[nMftRecordNoListCount * 10] = byteDriveID;
            clsByteControl.IntToByte(ref byteMftRecordNoList, nMftRecordNoListCount * 10 + 1, nParentMftRecordNo);
            clsByteControl.IntToByte(ref byteMftRecordNoList, nMftRecordNoListCount * 10 + 5, nMftRecordNo);
            byteMftRecordNoList[nMftRecordNoListCount * 10 + 9] = 0x00;
            nMftRecordNoListCount++;
        }

        #endregion
    }
}
