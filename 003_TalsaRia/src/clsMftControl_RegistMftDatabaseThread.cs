/*
 * Moves the results of MFT analysis into the MFT database one task at a time: a thread number
 * picks which kind of data is registered, and each task hands its data to Program.mftDatabase.
 * Folder-name N-gram and multi-file-name data come from the per-thread analysis values, file-name
 * N-gram entries are streamed from a temporary file, and extension entries come from joined
 * in-memory buffers. The two streamed kinds share one scheme: entries are grouped by key into a
 * buffer sized from a precomputed byte total, each full group is written as one block, and a final
 * flush finishes the file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace TalsaRia
{
    public partial class clsMftControl
    {
        /// <summary>
        /// Runs the registration task chosen by nThreadNo (0 to 6) and returns true when it ends.
        /// Each number reads different input data, so calls with different numbers share no input.
        /// A false return means a missing analysis list, a failed database call, a thread abort or
        /// an exception, each logged before returning.
        /// </summary>
        private bool RegistMftDatabaseThread(
            int nThreadNo,
            byte byteDriveID,
            ref clsAnalyzeThreadValue[] analyzeThreadValue,
            string sTemporaryJoinNgramIndexPath,
            Dictionary<int, int> dicTemporaryJoinNgramIndexPos,
            ref byte[][] byteJoinNgramIndexBuf,
            ref Dictionary<int, int> dicJoinNgramIndexBufBytes,
            ref int nJoinNgramIndexBufCount,
            ref Dictionary<ulong, int> dicJoinNgramIndexBytes,
            ref byte[][] byteJoinExtensionBuf,
            ref Dictionary<int, int> dicJoinExtensionBufBytes,
            ref int nJoinExtensionBufCount,
            ref Dictionary<string, int> dicJoinExtensionRegistBytes,
            ref byte[] byteJoinMftRecordPosList,
            ref Dictionary<ulong, int> dicJoinFuzzyFileNameHeadCount,
            ref HashSet<int> hashJoinNoStdAttributeFolderList,
            ref Dictionary<Int64, string> dicJoinNoStdAttributeFileList)
        {
            try
            {
                // The check comes before the switch, so even the tasks that never read
                // analyzeThreadValue (cases 1, 2 and 4 to 6) fail when it is null.
                if (analyzeThreadValue == null)
                {
                    common.clsLogger.WriteLog(common.LogLevel.WARNING, "MFT取得解析スレッド値リスト未登録");
                    return (false);
                }

                // スレッド番号別登録
                switch (nThreadNo)
                {
                    // Folder-name N-gram task: walks every analysis slot, skipping null ones, and
                    // sends each non-empty dictionary to the database; empty dictionaries are not
                    // sent but are still released.
                    case 0:
                        common.clsLogger.WriteLog(common.LogLevel.INFORMATION, "MFTファイルデータベース登録 フォルダ名N-gramインデックス登録処理開始");
                        for (int nCnt = 0; nCnt < analyzeThreadValue.Length; nCnt++)
                        {
                            if (analyzeThreadValue[nCnt] != null)
                            {
                                // フォルダ名N-gramインデックス登録
                                if (analyzeThreadValue[nCnt].dicFolderNameNgramIndex.Count > 0)
                                {
                                    // フォルダ名N-gramインデックス登録
                                    Program.mftDatabase.RegistFolderNameNgramIndex(byteDriveID, ref analyzeThreadValue[nCnt].dicFolderNameNgramIndex);
                                }
                                // Clearing and then nulling frees each dictionary as soon as it is
                                // registered; afterwards the slot has no dictionary, so this task
                                // cannot run twice on the same array without the Count access
                                // throwing and the catch below returning false.
                                analyzeThreadValue[nCnt].dicFolderNameNgramIndex.Clear();
                                analyzeThreadValue[nCnt].dicFolderNameNgramIndex = null;
                            }
                        }
                        common.clsLogger.WriteLog(common.LogLevel.INFORMATION, "MFTファイルデータベース登録 フォルダ名N-gramインデックス登録処理完了");
                        break;
                    // File-name N-gram task: all the work, including deleting the temporary file
                    // after success, happens in RegistFileNgramIndexList.
                    case 1:
                        // ファイル名N-gramインデックス登録
                        common.clsLogger.WriteLog(common.LogLevel.INFORMATION, "MFTファイルデータベース登録 ファイル名N-gramインデックス登録処理開始 : " + sTemporaryJoinNgramIndexPath);
                        if (!RegistFileNgramIndexList(byteDriveID, sTemporaryJoinNgramIndexPath, dicTemporaryJoinNgramIndexPos, dicJoinNgramIndexBytes))
                        {
                            common.clsLogger.WriteLog(common.LogLevel.ERROR, "MFTファイルデータベース登録 ファイル名N-gramインデックス登録処理開始エラー");
                            return (false);
                        }
                        common.clsLogger.WriteLog(common.LogLevel.INFORMATION, "MFTファイルデータベース登録 ファイル名N-gramインデックス登録処理完了");
                        break;
                    // Extension task: RegistExtensionList walks the joined extension buffers and
                    // nulls each one after it has been walked.
                    case 2:
                        // 拡張子リスト登録
                        common.clsLogger.WriteLog(common.LogLevel.INFORMATION, "MFTファイルデータベース登録 拡張子リスト登録処理開始 : 拡張子リストバッファ=" + byteJoinExtensionBuf.Length.ToString() + "バイト");
                        if (!RegistExtensionList(byteDriveID, ref byteJoinExtensionBuf, ref dicJoinExtensionBufBytes, ref nJoinExtensionBufCount, ref dicJoinExtensionRegistBytes))
                        {
                            common.clsLogger.WriteLog(common.LogLevel.ERROR, "MFTファイルデータベース登録 拡張子リスト登録処理エラー");
                            return (false);
                        }
                        common.clsLogger.WriteLog(common.LogLevel.INFORMATION, "MFTファイルデータベース登録 拡張子リスト登録処理完了");
                        break;
                    case 3:
                        // 複数ファイル名情報リスト登録
                        common.clsLogger.WriteLog(common.LogLevel.INFORMATION, "MFTファイルデータベース登録 複数ファイル名情報リスト登録処理開始");
                        // Multi-file-name task: the same pattern as case 0, applied to
                        // dicMultiFileInfoList, so it touches a different dictionary on the same
                        // analysis slots.
                        for (int nCnt = 0; nCnt < analyzeThreadValue.Length; nCnt++)
                        {
                            if (analyzeThreadValue[nCnt] != null)
                            {
                                // 複数ファイル名情報リスト登録
                                if (analyzeThreadValue[nCnt].dicMultiFileInfoList.Count > 0)
                                {
                                    Program.mftDatabase.RegistMultiFileInfoList(byteDriveID, ref analyzeThreadValue[nCnt].dicMultiFileInfoList);
                                }
                                analyzeThreadValue[nCnt].dicMultiFileInfoList.Clear();
                                analyzeThreadValue[nCnt].dicMultiFileInfoList = null;
                            }
                        }
                        common.clsLogger.WriteLog(common.LogLevel.INFORMATION, "MFTファイルデータベース登録 複数ファイル名情報リスト登録処理完了");
                        break;
                    case 4:
                        // MFTレコード位置リスト登録
                        common.clsLogger.WriteLog(common.LogLevel.INFORMATION, "MFTファイルデータベース登録 MFTレコード位置登録処理開始 : MFTレコード位置リストバッファ=" + byteJoinMftRecordPosList.Length.ToString() + "バイト");
                        // The whole joined record-position buffer is handed over, with its array
                        // length used as the byte count.
                        if (!Program.mftDatabase.UpdateMftRecordPos(byteDriveID, byteJoinMftRecordPosList.Length, ref byteJoinMftRecordPosList))
                        {
                            common.clsLogger.WriteLog(common.LogLevel.ERROR, "MFTファイルデータベース登録 MFTレコード位置登録処理エラー");
                            return (false);
                        }
                        common.clsLogger.WriteLog(common.LogLevel.INFORMATION, "MFTファイルデータベース登録 MFTレコード位置登録処理完了");
                        break;
                    case 5:
                        // MFT属性 STANDARDINFORMATION のないフォルダを登録
                        common.clsLogger.WriteLog(common.LogLevel.INFORMATION, "MFTファイルデータベース登録 MFT属性 STANDARDINFORMATION（ファイル属性／作成日時／更新日時）未登録フォルダリスト登録開始");
                        // Folders whose record had no STANDARD_INFORMATION attribute are
                        // registered as one set of int keys in a single call.
                        if (!Program.mftDatabase.RegistNoStdAttributeFolderList(byteDriveID, hashJoinNoStdAttributeFolderList))
                        {
                            common.clsLogger.WriteLog(common.LogLevel.ERROR, "MFTファイルデータベース登録 MFT属性 STANDARDINFORMATION（ファイル属性／作成日時／更新日時）未登録フォルダリスト登録処理エラー");
                            return (false);
                        }
                        common.clsLogger.WriteLog(common.LogLevel.INFORMATION, "MFTファイルデータベース登録 MFT属性 STANDARDINFORMATION（ファイル属性／作成日時／更新日時）未登録フォルダリスト登録完了");
                        break;
                    case 6:
                        // MFT属性 STANDARDINFORMATION のないファイルを登録
                        common.clsLogger.WriteLog(common.LogLevel.INFORMATION, "MFTファイルデータベース登録 MFT属性 STANDARDINFORMATION（ファイル属性／作成日時／更新日時）未登録ファイルリスト登録開始 : " + dicJoinNoStdAttributeFileList.Count.ToString()  + "件");
                        // Files without STANDARD_INFORMATION are passed as one dictionary keyed by
                        // a 64-bit number; the count logged above is the number of such files.
                        if (!Program.mftDatabase.RegistNoStdAttributeFileList(byteDriveID, dicJoinNoStdAttributeFileList))
                        {
                            common.clsLogger.WriteLog(common.LogLevel.ERROR, "MFTファイルデータベース登録 MFT属性 STANDARDINFORMATION（ファイル属性／作成日時／更新日時）未登録ファイルリスト登録処理エラー");
                            return (false);
                        }
                        common.clsLogger.WriteLog(common.LogLevel.INFORMATION, "MFTファイルデータベース登録 MFT属性 STANDARDINFORMATION（ファイル属性／作成日時／更新日時）未登録ファイルリスト登録完了");
                        break;
                    // An unknown thread number is logged as an error and no task runs; control
                    // then leaves the switch and reaches the return true below.
                    default:
                        common.clsLogger.WriteLog(common.LogLevel.ERROR, "MFT取得データベース登録スレッド 未登録スレッド番号 : " + nThreadNo.ToString());
                        break;
                }

                return (true);
            }
            catch (ThreadAbortException)
            {
                // スレッド停止の場合
                common.clsLogger.WriteLog(common.LogLevel.WARNING, "スレッド中断");
                // ThreadAbortException is caught separately so an aborted task logs a short
                // warning instead of a full exception dump; the runtime raises this exception
                // again at the end of the catch block, so the false return may not reach the
                // caller.
                return (false);
            }
            catch (Exception ex)
            {
                // The StackTrace built here records how this method was reached, and it is logged
                // next to the exception text, which shows where the failure was raised.
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return (false);
            }
        }

        /// <summary>
        /// Regroups the extension entries of all joined thread buffers by extension and writes each
        /// extension's group as one block. dicJoinExtensionRegistBytes holds, for each extension
        /// key, the total entry bytes expected across all buffers. A group is written only once
        /// that many bytes are collected, and it is then removed. Returns false on a failed write,
        /// a failed flush or an exception; a missing extension key only stops the walk of the
        /// current buffer.
        /// </summary>
        private bool RegistExtensionList(
            byte byteDriveID,
            ref byte[][] byteJoinExtensionBuf,
            ref Dictionary<int, int> dicJoinExtensionBufBytes,
            ref int nJoinExtensionBufCount,
            ref Dictionary<string, int> dicJoinExtensionRegistBytes)
        {
            try
            {
                // Per-extension group buffer, sized to the expected total, and the number of bytes
                // filled in it so far; both are keyed by the hex string of the extension bytes.
                Dictionary<string, byte[]> dicExtension = new Dictionary<string, byte[]>();
                Dictionary<string, int> dicExtensionCount = new Dictionary<string, int>();
                int nExtensionBytes = 0;
                // Holds the raw bytes of the current extension; the character count is one byte,
                // so an extension takes at most 255 × 2 = 510 bytes.
                byte[] byteExtensionBuf = new byte[1024];
                int nMftRecordNoBytes = 0;
                int nExtLengthBytes = 0;
                int nExtRegistBytes = 0;
                string sExtension = "";
                // Write block reused for every extension; it is replaced by a larger array only
                // when one block does not fit.
                byte[] byteRegistExtensionBuf = new byte[1000000];
                int nRegistExtensionBufBytes = 0;

                // nJoinExtensionBufCount sets how many buffers are walked, and
                // dicJoinExtensionBufBytes[n] sets how many bytes of buffer n are read, so the
                // walk stops there and not at the array length.
                for (int nThreadCnt = 0; nThreadCnt < nJoinExtensionBufCount; nThreadCnt++)
                {
                    // The loop has no increment clause; each pass moves the cursor past the count
                    // byte, the extension bytes and the entry, in the steps below.
                    for (int nExtensionBufCnt = 0; nExtensionBufCnt < dicJoinExtensionBufBytes[nThreadCnt]; )       // 相対位置[0]=拡張子文字数:1バイト, [1～]=拡張子バイナリデータ（UNICODE）[拡張子バイト数バイト], [1+拡張子バイト数]上位4ビット=MFTレコード番号バイト数,下位4ビット=情報バイト数, 以降=MFTレコード番号+情報
                    {
                        // 相対位置[0]=拡張子文字数:1バイト取出し
                        nExtensionBytes = byteJoinExtensionBuf[nThreadCnt][nExtensionBufCnt] * 2;  // UNICODEなので2倍
                        if (nExtensionBytes < 0)
                        {
                            common.clsLogger.WriteLog(common.LogLevel.WARNING, "拡張子バイト数不正 : " + nExtensionBytes.ToString() + "  取得位置[" + nThreadCnt.ToString() + "][" + nExtensionBufCnt.ToString() + "]");
                            break;
                        }
                        // Skips the one-byte character count.
                        nExtensionBufCnt += 1;

                        // 拡張子用処理バッファ再確保
                        if (byteExtensionBuf.Length < nExtensionBytes)
                        {
                            byteExtensionBuf = new byte[byteExtensionBuf.Length * 2 + nExtensionBytes];
                        }

                        // 相対位置[1～]=拡張子バイナリデータ（UNICODE）[拡張子バイト数バイト],
                        Array.Copy(byteJoinExtensionBuf[nThreadCnt], nExtensionBufCnt, byteExtensionBuf, 0, nExtensionBytes);
                        // Moves the cursor onto the entry's header byte, which is read but not
                        // skipped here because it is copied together with the entry.
                        nExtensionBufCnt += nExtensionBytes;

                        // 相対位置[拡張子バイト数+1] 上位4ビット=MFTレコード番号バイト数, 下位4ビット=情報バイト数
                        nMftRecordNoBytes = ((byteJoinExtensionBuf[nThreadCnt][nExtensionBufCnt] & 0xF0) >> 4);
                        nExtLengthBytes = (byteJoinExtensionBuf[nThreadCnt][nExtensionBufCnt] & 0x0F);


                        // 拡張子登録バイト数取得
                        sExtension = common.clsByteControl.BytesToHexString(byteExtensionBuf, 0, nExtensionBytes);
                        if (!dicJoinExtensionRegistBytes.ContainsKey(sExtension))
                        {
                            common.clsLogger.WriteLog(common.LogLevel.WARNING, "拡張子別登録バイト数取得エラー : " + sExtension);
                            // Without an expected total the group size is unknown, so the rest of
                            // this buffer is abandoned and the walk moves on to the next buffer;
                            // entries already collected stay pending.
                            break;
                        }
                        nExtRegistBytes = dicJoinExtensionRegistBytes[sExtension];


                        // 拡張子
                        if (!dicExtension.ContainsKey(sExtension))
                        {
                            // The group array is allocated once at its final size, so the expected
                            // total has to equal the sum of the entries; if the entries exceed it,
                            // Array.Copy below throws and the method returns false through the
                            // catch.
                            dicExtension.Add(sExtension, new byte[nExtRegistBytes]);
                            dicExtensionCount.Add(sExtension, 0);
                        }
                        Array.Copy(byteJoinExtensionBuf[nThreadCnt], nExtensionBufCnt, dicExtension[sExtension], dicExtensionCount[sExtension], 1 + nMftRecordNoBytes + nExtLengthBytes);  // 1バイト:MSB上位バイト数, MSB下位バイト数分: MFTレコード番号, LSB:上位バイト除く全長バイト数
                        // Entries are appended in the order the buffers are walked, so a group
                        // keeps buffer order and then position order.
                        dicExtensionCount[sExtension] += 1 + nMftRecordNoBytes + nExtLengthBytes;

                        //  登録バイト数以上登録がある場合ファイル登録
                        if (nExtRegistBytes <= dicExtensionCount[sExtension])
                        {
                            // 書き込み情報バッファ生成
                            // 処理バイト数4バイト確保
                            nRegistExtensionBufBytes = 0;
                            // バッファ不足時再確保
                            if (byteRegistExtensionBuf.Length < 8 + nExtensionBytes + 4 + dicExtension[sExtension].Length)
                            {
                                // The check compares against the whole block, 12 bytes of count
                                // fields plus the extension and the group; a replacement array
                                // keeps a 1,000,000-byte margin, like the first allocation.
                                byteRegistExtensionBuf = new byte[1000000 + 8 + nExtensionBytes + 4 + dicExtension[sExtension].Length];
                            }
                            // The first field counts everything after itself. Example: with 6
                            // extension bytes and 60 group bytes it holds 4 + 6 + 4 + 60 = 74, and
                            // the whole block is 78 bytes; all fields are little-endian.
                            byteRegistExtensionBuf[nRegistExtensionBufBytes + 0] = (byte)((4 + nExtensionBytes + 4 + dicExtension[sExtension].Length) & 0xFF);
                            byteRegistExtensionBuf[nRegistExtensionBufBytes + 1] = (byte)(((4 + nExtensionBytes + 4 + dicExtension[sExtension].Length) & 0xFF00) >> 8);
                            byteRegistExtensionBuf[nRegistExtensionBufBytes + 2] = (byte)(((4 + nExtensionBytes + 4 + dicExtension[sExtension].Length) & 0xFF0000) >> 16);
                            byteRegistExtensionBuf[nRegistExtensionBufBytes + 3] = (byte)(((4 + nExtensionBytes + 4 + dicExtension[sExtension].Length) & 0xFF000000) >> 24);
                            nRegistExtensionBufBytes += 4;

                            // 拡張子バイト数 : 4バイト, 拡張子  :可変
                            byteRegistExtensionBuf[nRegistExtensionBufBytes + 0] = (byte)(nExtensionBytes & 0xFF);
                            byteRegistExtensionBuf[nRegistExtensionBufBytes + 1] = (byte)((nExtensionBytes & 0xFF00) >> 8);
                            byteRegistExtensionBuf[nRegistExtensionBufBytes + 2] = (byte)((nExtensionBytes & 0xFF0000) >> 16);
                            byteRegistExtensionBuf[nRegistExtensionBufBytes + 3] = (byte)(((nExtensionBytes & 0xFF000000) >> 24));
                            nRegistExtensionBufBytes += 4;
                            Array.Copy(byteExtensionBuf, 0, byteRegistExtensionBuf, nRegistExtensionBufBytes, nExtensionBytes);
                            nRegistExtensionBufBytes += nExtensionBytes;
                            // 拡張子に対する全バイト数 : 4バイト
                            byteRegistExtensionBuf[nRegistExtensionBufBytes + 0] = (byte)((dicExtensionCount[sExtension]) & 0xFF);
                            byteRegistExtensionBuf[nRegistExtensionBufBytes + 1] = (byte)((dicExtensionCount[sExtension] & 0xFF00) >> 8);
                            byteRegistExtensionBuf[nRegistExtensionBufBytes + 2] = (byte)((dicExtensionCount[sExtension] & 0xFF0000) >> 16);
                            byteRegistExtensionBuf[nRegistExtensionBufBytes + 3] = (byte)(((dicExtensionCount[sExtension] & 0xFF000000) >> 24));
                            nRegistExtensionBufBytes += 4;

                            // 拡張子ファイル  :可変
                            Array.Copy(dicExtension[sExtension], 0, byteRegistExtensionBuf, nRegistExtensionBufBytes, dicExtension[sExtension].Length);
                            nRegistExtensionBufBytes += dicExtension[sExtension].Length;
                            // Only the first nRegistExtensionBufBytes bytes are meaningful; the
                            // rest of the reused array may still hold bytes from an earlier,
                            // longer block.
                            if (!Program.mftDatabase.RegistExtensionMftRecordNoList(byteDriveID, sExtension, nRegistExtensionBufBytes, ref byteRegistExtensionBuf))
                            {
                                common.clsLogger.WriteLog(common.LogLevel.ERROR, "拡張子ファイル登録エラー : " + sExtension);
                                // A failed write ends the registration and is reported as a
                                // failure through the return value.
                                return (false);
                            }
                            // Removing the key frees the group, and any later entry for the same
                            // extension starts a new group with a fresh array, which is written
                            // only if it reaches the full total again.
                            dicExtension.Remove(sExtension);
                            dicExtensionCount.Remove(sExtension);
                        }

                        // Skips the header byte and the record-number and info bytes; with a
                        // three-character extension and the 0x32 header, the next record starts 1
                        // + 6 + 6 = 13 bytes after this one.
                        nExtensionBufCnt += (1 + nMftRecordNoBytes + nExtLengthBytes);       // 最後に項目分1バイト＋登録バイト数増加
                    }

                    // Each joined buffer is released once walked, so the caller's array holds null
                    // for every processed buffer afterwards.
                    byteJoinExtensionBuf[nThreadCnt] = null;
                }
                // Groups still present never reached their expected total, either because of a
                // break above or because the totals did not match; their entries are dropped
                // without being written, and only a warning is logged.
                if (dicExtension.Count > 0)
                {
                    common.clsLogger.WriteLog(common.LogLevel.WARNING, "拡張子登録漏れあり : " + dicExtension.Count.ToString() + "件");
                }
                dicExtension.Clear();
                if (dicExtensionCount.Count > 0)
                {
                    common.clsLogger.WriteLog(common.LogLevel.WARNING, "拡張子(登録件数)登録漏れあり : " + dicExtensionCount.Count.ToString() + "件");
                }
                dicExtensionCount.Clear();
                byteExtensionBuf = null;
                byteRegistExtensionBuf = null;
                // The flush runs even when groups were dropped, so the extension file is finished
                // with whatever blocks were written.
                if (!Program.mftDatabase.FlushExtensionFile(byteDriveID))
                {
                    common.clsLogger.WriteLog(common.LogLevel.ERROR, "拡張子リストファイル書き込みエラー : " + byteDriveID.ToString());
                    return (false);
                }

                return (true);
            }
            catch (ThreadAbortException)
            {
                // スレッド停止の場合
                common.clsLogger.WriteLog(common.LogLevel.WARNING, "スレッド中断");
                return (false);
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return (false);
            }
        }

        /// <summary>
        /// Reads the joined file-name N-gram entries back from the temporary file and regroups them
        /// by 64-bit N-gram index. Each group is written as one block once it holds the byte total
        /// given in dicJoinNgramIndexBytes. dicTemporaryJoinNgramIndexPos maps each chunk's start
        /// offset in the file to its byte length. The temporary file is deleted only after every
        /// chunk is processed and the N-gram file is flushed; a false return leaves it in place.
        /// </summary>
        private bool RegistFileNgramIndexList(byte byteDriveID, string sTemporaryJoinNgramIndexPath, Dictionary<int, int> dicTemporaryJoinNgramIndexPos, Dictionary<UInt64, int> dicJoinNgramIndexBytes)
        {
            byte[] byteReadFileNgramIndexBuf = null;
            // Write block reused for every group and released in the finally block.
            byte[] byteRegistNgramIndexBuf = new byte[1000000];

            try
            {
                Dictionary<UInt64, byte[]> dicNgramIndexBuf = new Dictionary<ulong, byte[]>();
                Dictionary<UInt64, int> dicNgramIndexBufCount = new Dictionary<ulong, int>();
                UInt64 nNgramIndex = 0;
                int nMftRecordNoBytes = 0;
                int nInfoBytes = 0;
                int nNgramIndexBytes = 0;

                if (string.IsNullOrEmpty(sTemporaryJoinNgramIndexPath))
                {
                    common.clsLogger.WriteLog(common.LogLevel.WARNING, "結合ファイル名N-gramインデックステンポラリファイルパス未登録");
                    return (false);
                }
                if (!File.Exists(sTemporaryJoinNgramIndexPath))
                {
                    common.clsLogger.WriteLog(common.LogLevel.WARNING, "結合ファイル名N-gramインデックステンポラリファイル未格納 : " + sTemporaryJoinNgramIndexPath);
                    return (false);
                }

                if (dicTemporaryJoinNgramIndexPos == null)
                {
                    common.clsLogger.WriteLog(common.LogLevel.WARNING, "結合ファイル名N-gramインデックステンポラリファイル格納位置リスト未登録");
                    return (false);
                }
                // Having nothing to register counts as success, but the flush and the file
                // deletion below are skipped, so the temporary file remains.
                if (dicTemporaryJoinNgramIndexPos.Count <= 0)
                {
                    common.clsLogger.WriteLog(common.LogLevel.INFORMATION, "結合ファイル名N-gramインデックステンポラリファイル格納位置リスト : 0件");
                    return (true);
                }

                using (FileStream fsReadFileNamgramIndex = new FileStream(sTemporaryJoinNgramIndexPath, FileMode.Open, FileAccess.Read))
                using (BinaryReader brReadFileNgramIndex = new BinaryReader(fsReadFileNamgramIndex))
                {

                    // Offsets are int keys, so each chunk must start within the first
                    // 2,147,483,647 bytes of the file; chunks are read one at a time, so only one
                    // chunk is in memory at once.
                    foreach (int nJoinNgramIndexBufPos in dicTemporaryJoinNgramIndexPos.Keys)
                    {
                        brReadFileNgramIndex.BaseStream.Seek(nJoinNgramIndexBufPos, SeekOrigin.Begin);
                        byteReadFileNgramIndexBuf = brReadFileNgramIndex.ReadBytes((int)dicTemporaryJoinNgramIndexPos[nJoinNgramIndexBufPos]);

                        for (int nJoinNgramIndexBufCnt = 0; nJoinNgramIndexBufCnt < dicTemporaryJoinNgramIndexPos[nJoinNgramIndexBufPos]; )     // 相対位置[0-7]=N-gramインデックス, [8]上位4ビット=MFTレコード番号バイト数, 下位4ビット=情報バイト数, [9～]=MFTレコード番号+情報
                        {
                            // 相対位置[0-7]=N-gramインデックス
                            nNgramIndex = (UInt64)byteReadFileNgramIndexBuf[nJoinNgramIndexBufCnt];
                            // The eight bytes form the index in little-endian order: for example,
                            // 0x34 and 0x12 followed by six zero bytes give 0x1234 = 4660.
                            nNgramIndex += (UInt64)byteReadFileNgramIndexBuf[nJoinNgramIndexBufCnt + 1] << 8;
                            nNgramIndex += (UInt64)byteReadFileNgramIndexBuf[nJoinNgramIndexBufCnt + 2] << 16;
                            nNgramIndex += (UInt64)byteReadFileNgramIndexBuf[nJoinNgramIndexBufCnt + 3] << 24;
                            nNgramIndex += (UInt64)byteReadFileNgramIndexBuf[nJoinNgramIndexBufCnt + 4] << 32;
                            nNgramIndex += (UInt64)byteReadFileNgramIndexBuf[nJoinNgramIndexBufCnt + 5] << 40;
                            nNgramIndex += (UInt64)byteReadFileNgramIndexBuf[nJoinNgramIndexBufCnt + 6] << 48;
                            nNgramIndex += (UInt64)byteReadFileNgramIndexBuf[nJoinNgramIndexBufCnt + 7] << 56;
                            // As in the extension walk, the cursor stops on the header byte, which
                            // is copied with the entry and not skipped.
                            nJoinNgramIndexBufCnt += 8;

                            // 相対位置[8] 上位4ビット=MFTレコード番号バイト数, 下位4ビット=情報バイト数
                            nMftRecordNoBytes = (byteReadFileNgramIndexBuf[nJoinNgramIndexBufCnt] & 0xF0) >> 4;
                            // Example: a header byte 0x21 means 2 record-number bytes and 1 info
                            // byte, so the copied entry is 1 + 2 + 1 = 4 bytes and the next record
                            // begins 8 + 4 = 12 bytes after this one.
                            nInfoBytes = byteReadFileNgramIndexBuf[nJoinNgramIndexBufCnt] & 0x0F;

                            // インデックス別登録バイト数取得
                            if (!dicJoinNgramIndexBytes.ContainsKey(nNgramIndex))
                            {
                                // An index with no expected total ends the walk of this chunk
                                // only; the loop goes on with the next chunk, and entries already
                                // grouped stay pending.
                                common.clsLogger.WriteLog(common.LogLevel.WARNING, "ファイル名N-gramインデックス別登録バイト数取得エラー : " + nNgramIndex.ToString());
                                break;
                            }
                            nNgramIndexBytes = dicJoinNgramIndexBytes[nNgramIndex];

                            // ファイル名N-gramインデックス
                            if (!dicNgramIndexBuf.ContainsKey(nNgramIndex))
                            {
                                // The group is allocated at its final size, so entries beyond the
                                // expected total make Array.Copy throw and the method return false
                                // through the catch.
                                dicNgramIndexBuf.Add(nNgramIndex, new byte[nNgramIndexBytes]);
                                dicNgramIndexBufCount.Add(nNgramIndex, 0);
                            }
                            Array.Copy(byteReadFileNgramIndexBuf, nJoinNgramIndexBufCnt, dicNgramIndexBuf[nNgramIndex], dicNgramIndexBufCount[nNgramIndex], 1 + nMftRecordNoBytes + nInfoBytes);  // 1バイト:MSB上位バイト数, MSB下位バイト数分: MFTレコード番号, LSB:情報バイト数
                            dicNgramIndexBufCount[nNgramIndex] += 1 + nMftRecordNoBytes + nInfoBytes;

                            //  登録バイト数以上登録がある場合ファイル登録
                            if (nNgramIndexBytes <= dicNgramIndexBufCount[nNgramIndex])
                            {
                                // バッファ拡張
                                //  8バイト(ULong8): N-gramインデックス,
                                //  4バイト(int4):登録した全データバイト数
                                //  可変           : 登録した全データ
                                //  N-gramインデックス、登録データをを並び替え書込みの１つの単位とします。

                                if (byteRegistNgramIndexBuf.Length < 12 + dicNgramIndexBuf[nNgramIndex].Length)
                                {
                                    // The block is 8 index bytes, 4 length bytes and the group; a
                                    // replacement array keeps a 1,000,000-byte margin, like the
                                    // first allocation.
                                    byteRegistNgramIndexBuf = new byte[1000000 + 12 + dicNgramIndexBuf[nNgramIndex].Length];
                                }
                                // (8バイト)N-gramインデックス
                                byteRegistNgramIndexBuf[0] = (byte)((nNgramIndex & 0x00000000000000FF));
                                byteRegistNgramIndexBuf[1] = (byte)((nNgramIndex & 0x000000000000FF00) >> 8);
                                byteRegistNgramIndexBuf[2] = (byte)((nNgramIndex & 0x0000000000FF0000) >> 16);
                                byteRegistNgramIndexBuf[3] = (byte)((nNgramIndex & 0x00000000FF000000) >> 24);
                                byteRegistNgramIndexBuf[4] = (byte)((nNgramIndex & 0x000000FF00000000) >> 32);
                                byteRegistNgramIndexBuf[5] = (byte)((nNgramIndex & 0x0000FF0000000000) >> 40);
                                byteRegistNgramIndexBuf[6] = (byte)((nNgramIndex & 0x00FF000000000000) >> 48);
                                byteRegistNgramIndexBuf[7] = (byte)((nNgramIndex & 0xFF00000000000000) >> 56);
                                // (4バイト)登録した全データバイト数
                                byteRegistNgramIndexBuf[8] = (byte)((dicNgramIndexBuf[nNgramIndex].Length) & 0xFF);
                                byteRegistNgramIndexBuf[9] = (byte)(((dicNgramIndexBuf[nNgramIndex].Length) & 0x0000FF00) >> 8);
                                byteRegistNgramIndexBuf[10] = (byte)(((dicNgramIndexBuf[nNgramIndex].Length) & 0x00FF0000) >> 16);
                                byteRegistNgramIndexBuf[11] = (byte)(((dicNgramIndexBuf[nNgramIndex].Length) & 0xFF000000) >> 24);
                                // （可変）MFTレコード番号 + 情報 : 登録した全データ
                                Array.Copy(dicNgramIndexBuf[nNgramIndex], 0, byteRegistNgramIndexBuf, 12, dicNgramIndexBuf[nNgramIndex].Length);

                                // The length passed is 12 plus the expected total, and the group
                                // array is exactly that total long, so it equals the filled part
                                // of the block: 52 bytes for a 40-byte group.
                                if (!Program.mftDatabase.RegistNgramIndexMftRecordNoList(byteDriveID, nNgramIndex, 12 + nNgramIndexBytes, ref byteRegistNgramIndexBuf))
                                {
                                    common.clsLogger.WriteLog(common.LogLevel.ERROR, "ファイル名N-gramインデックス登録エラー : " + nNgramIndex.ToString());
                                    return (false);
                                }
                                // Removing the index means a later entry with the same index
                                // starts a new group that is written separately; unlike in the
                                // extension walk, groups left over here are not reported.
                                dicNgramIndexBuf.Remove(nNgramIndex);
                                dicNgramIndexBufCount.Remove(nNgramIndex);
                            }
                            nJoinNgramIndexBufCnt += (1 + nMftRecordNoBytes + nInfoBytes);       // 最後に項目分1バイト＋登録バイト数増加
                        }

                        // Drops the current chunk before the next one is read.
                        byteReadFileNgramIndexBuf = null;
                    }
                }

                // The using block has already closed the temporary file at this point, so
                // File.Delete below can remove it after a successful flush.
                if (!Program.mftDatabase.FlushNgramIndexFile(byteDriveID))
                {
                    common.clsLogger.WriteLog(common.LogLevel.ERROR, "ファイル名N-gramインデックスファイル書き込みエラー : " + byteDriveID.ToString());
                    return (false);
                }

                File.Delete(sTemporaryJoinNgramIndexPath);
                return (true);
            }
            catch (ThreadAbortException)
            {
                // スレッド停止の場合
                common.clsLogger.WriteLog(common.LogLevel.WARNING, "スレッド中断");
                return (false);
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return (false);
            }
            finally
            {
                // Runs on every exit path, early returns included, and releases both buffers.
                byteReadFileNgramIndexBuf = null;
                byteRegistNgramIndexBuf = null;
            }
        }
    }
}
