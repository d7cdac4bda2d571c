/*
 * Builds the name-ordered folder and file lists and the path-ordered folder list for all drives
 * from per-drive MFT data gathered earlier, and registers them. CreateSortList sizes the buffers
 * from each drive's record counts at 10 bytes per record and sorts the fuzzy-search heading codes.
 * It then calls CreateInitializeSortNameList to merge the drives' record lists and heading counts,
 * load each drive's temporary fuzzy-name file and seed both name lists. After that it builds and
 * registers the path-ordered folder list drive by drive, then fills the folder and file name lists
 * on parallel threads and registers each. Between stages it returns true early if settings changed
 * or NTFS drives were added or removed since it started.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Diagnostics;
using common;

namespace TalsaRia
{
    public partial class clsMftDatabase
    {
        //ソートリスト作成
        private bool CreateSortList(ref SortedDictionary<byte, clsGetMftDataValue> dicGetMftData,
                                    ref byte[] byteSortFileNameList,ref int nSortFileNameListBytes, ref int nSortFileNameListBufBytes,
                                    ref byte[] byteSortPathFolderList, ref int nSortPathFolderListBytes, ref int nSortPathFileListBufBytes)
        {
            // Second dictionary holding the same value objects as dicGetMftData. A ref parameter
            // cannot be captured by a lambda, so the Parallel.For bodies use this local instead.
            SortedDictionary<byte, clsGetMftDataValue> dicWorkGetMftData;
            int nSortFolderNameListBytes;
            // Local alias of the ref parameter byteSortFileNameList, needed for the same reason:
            // the file-list Parallel.For lambda cannot capture a ref parameter.
            byte[] byteWorkSortFileNameList;
            int nWorkSortFileNameListBytes;

            // Heading-code arrays filled by SortFuzzyFileNameHeadCodeList, one for folder names
            // and one for file names. The later init method describes them as being in
            // character-code order.
            ulong[] nFuzzyFolderNameHeadCodeList = null;
            ulong[] nFuzzyFileNameHeadCodeList = null;
            // All-drive totals per heading code. They start empty here, and
            // CreateInitializeSortNameList fills them by summing each drive's counts.
            Dictionary<ulong, int> dicFuzzyFolderNameHeadCodeCount = null;
            Dictionary<ulong, int> dicFuzzyFileNameHeadCodeCount = null;

            // Per-heading positions in the name-ordered lists. InitSortFileNameList produces them,
            // and the Regist methods consume them together with the code arrays.
            Dictionary<ulong, int> dicFuzzyFolderNameHeadCodePosList = null;
            Dictionary<ulong, int> dicFuzzyFileNameHeadCodePosList = null;

            // Local, not a parameter, so the folder-list lambda can capture it directly. It is
            // nulled in finally once registered.
            byte[] byteSortFolderNameList = null;

            // Keys are a drive id shifted into the upper 32 bits, ORed with a value in the lower
            // 32 bits. Each drive's entry with low part 5, the NTFS root directory's MFT record
            // number, is added before that drive's folders.
            Dictionary<ulong, int> dicAllDriveFolderSortList = null;
            clsSortFileListThreadValue[] listThreadValue = null;

            try
            {
                // Single start time shared by every change check below. Any settings update or
                // drive change after this moment makes the run stop early.
                DateTime dtSortStartDate = DateTime.Now;

                clsLogger.WriteLog(LogLevel.INFORMATION, "ソートリストバッファサイズ集計開始");
                dicFuzzyFolderNameHeadCodeCount = new Dictionary<ulong, int>();
                dicFuzzyFileNameHeadCodeCount = new Dictionary<ulong, int>();

                // Byte totals run over all drives. The folder and file totals later size the
                // merged record-number arrays and the path-ordered folder list.
                int nTotalFolderMftRecordNoListBytes = 0;
                int nTotalFileMftRecordNoListBytes = 0;
                nSortFolderNameListBytes = 0;
                int nSortBufBytesCount0 = 0;
                // Iterates drives in ascending id order, since the dictionary is sorted. That
                // fixes the drive order in every concatenated buffer.
                foreach (byte byteKey in dicGetMftData.Keys)
                {
                    // Each record-number entry takes 10 bytes. With 100 folders on a drive, this
                    // adds 1,000 bytes.
                    nTotalFolderMftRecordNoListBytes += dicGetMftData[byteKey].nFolderMftRecordNoListCount * 10;
                    nTotalFileMftRecordNoListBytes += dicGetMftData[byteKey].nFileMftRecordNoListCount * 10;
                    // Each pass adds twice the running folder total, not just this drive's share.
                    // For drives with 100 and then 50 folders, it grows by 2,000 and then 3,000,
                    // to 5,000.
                    nSortBufBytesCount0 += (nTotalFolderMftRecordNoListBytes * 2);
                    // The two buffer sizes here are ref parameters added to, not reset. The
                    // caller's starting values are included in the result.
                    nSortFileNameListBufBytes += (nTotalFileMftRecordNoListBytes * 2);
                    // Per pass: 13 bytes for each of this drive's folders, plus twice the running
                    // file-byte total.
                    nSortPathFileListBufBytes += ((13 * dicGetMftData[byteKey].nFolderMftRecordNoListCount) + (nTotalFileMftRecordNoListBytes * 2));
                }

                clsLogger.WriteLog(LogLevel.INFORMATION, "ソートリストバッファサイズ集計完了");
                clsLogger.WriteLog(LogLevel.INFORMATION, "フォルダMFTレコード番号リストバイト数 : " + string.Format("{0:#,0}", nTotalFolderMftRecordNoListBytes) + "バイト");
                clsLogger.WriteLog(LogLevel.INFORMATION, "ファイルMFTレコード番号リストバイト数 : " + string.Format("{0:#,0}", nTotalFileMftRecordNoListBytes) + "バイト");

                //あいまい検索見出し別件数リストソート
                clsLogger.WriteLog(LogLevel.INFORMATION, "あいまい検索見出し種類別ソート開始");
                // Fills both heading-code arrays from every drive's data. Their lengths are logged
                // as the number of distinct headings.
                if (!SortFuzzyFileNameHeadCodeList(dicGetMftData, ref nFuzzyFolderNameHeadCodeList, ref nFuzzyFileNameHeadCodeList))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "あいまい検索見出し種類別ソートエラー");
                    return false;
                }
                clsLogger.WriteLog(LogLevel.INFORMATION, "あいまい検索見出し種類別ソート完了  フォルダ=" + nFuzzyFolderNameHeadCodeList.Length.ToString() + "件  ファイル=" + nFuzzyFileNameHeadCodeList.Length.ToString() + "件");
                // GetTotalMemory(true) forces a full collection before reading. The log line
                // therefore shows usage before and after a collection that this call itself
                // triggers.
                clsLogger.WriteLog(LogLevel.INFORMATION, "ガベージコレクション実行(あいまい検索見出し種類別ソート) "
                                        + "メモリ使用量:" + string.Format("{0:#,0}", GC.GetTotalMemory(false)) + "→" + string.Format("{0:#,0}", GC.GetTotalMemory(true)) + " byte");

                //ドライブ情報変更チェック
                if (Program.mainData.GetUpdateSettingDate().CompareTo(dtSortStartDate) > 0)
                {
                    // A settings change returns true, not false. The run ends without being
                    // reported as an error, and the finally block still releases the working
                    // collections.
                    clsLogger.WriteLog(LogLevel.WARNING, " : 設定データ更新発生");
                    return true;
                }
                if (Program.mainData.IsNtfsDriveAddRemove(dtSortStartDate))
                {
                    // Same early, non-error end when an NTFS drive was added or removed after the
                    // start time.
                    clsLogger.WriteLog(LogLevel.WARNING, " : ドライブ追加／削除発生");
                    return true;
                }

                //フォルダ名順ソートリスト作成＆DB登録①  ｺｰﾄﾞ変換
                clsLogger.WriteLog(LogLevel.INFORMATION, "初期ファイル名順ソートリスト作成開始");
                // Passes nSortBufBytesCount0 as the folder name-list buffer size and
                // nSortFileNameListBufBytes as the file one. The method allocates both output
                // lists and the position dictionaries.
                if (!CreateInitializeSortNameList(nTotalFolderMftRecordNoListBytes, nTotalFileMftRecordNoListBytes, nFuzzyFolderNameHeadCodeList, dicFuzzyFolderNameHeadCodeCount, nFuzzyFileNameHeadCodeList, dicFuzzyFileNameHeadCodeCount, nSortBufBytesCount0, nSortFileNameListBufBytes,
                                                ref dicGetMftData, ref byteSortFolderNameList, ref nSortFolderNameListBytes, ref dicFuzzyFolderNameHeadCodePosList,
                                                ref byteSortFileNameList, ref nSortFileNameListBytes, ref dicFuzzyFileNameHeadCodePosList))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "初期ファイル名順ソートリスト作成エラー");
                    return false;
                }
                clsLogger.WriteLog(LogLevel.INFORMATION, "初期ファイル名順ソートリスト作成完了");
                clsLogger.WriteLog(LogLevel.INFORMATION, "ガベージコレクション実行(初期ファイル名順ソートリスト作成) "
                                        + "メモリ使用量:" + string.Format("{0:#,0}", GC.GetTotalMemory(false)) + "→" + string.Format("{0:#,0}", GC.GetTotalMemory(true)) + " byte");

                // The same two change checks are repeated after each heavy stage, so a change is
                // noticed between stages rather than only at the start.
                if (Program.mainData.GetUpdateSettingDate().CompareTo(dtSortStartDate) > 0)
                {
                    clsLogger.WriteLog(LogLevel.WARNING, " : 設定データ更新発生");
                    return true;
                }
                if (Program.mainData.IsNtfsDriveAddRemove(dtSortStartDate))
                {
                    clsLogger.WriteLog(LogLevel.WARNING, " : ドライブ追加／削除発生");
                    return true;
                }

                //フォルダリスト作成＆DB登録②(パス名順ソート)
                Program.mainData.SetCreateIndex(254, 10);
                // Running index stored as the value in dicAllDriveFolderSortList. It is passed by
                // ref into CreateSortPathFolderList, so numbering continues across drives instead
                // of restarting.
                int nDrvCount = 0;
                // Sized like the merged folder record-number array: 10 bytes per folder over all
                // drives. nSortPathFolderListBytes tracks how much of it is used.
                byteSortPathFolderList = new byte[nTotalFolderMftRecordNoListBytes];
                nSortPathFolderListBytes = 0;
                dicAllDriveFolderSortList = new Dictionary<ulong, int>();
                foreach (byte bDrvId in dicGetMftData.Keys)
                {
                    // Drive 3 gives key (3 << 32) | 5 = 0x0000000300000005. The root entry
                    // receives the current index before the drive's folders are added.
                    ulong nKey = ((ulong)bDrvId << 32) | 5UL;
                    dicAllDriveFolderSortList.Add(nKey, nDrvCount);
                    nDrvCount++;

                    clsLogger.WriteLog(LogLevel.INFORMATION, "パス順ソートフォルダリスト作成開始");
                    // Appends this drive's folders in path order to the shared buffer, advancing
                    // nSortPathFolderListBytes and the index counter through their ref parameters.
                    if (!CreateSortPathFolderList(bDrvId, dicGetMftData, ref byteSortPathFolderList, ref nSortPathFolderListBytes, ref dicAllDriveFolderSortList, ref nDrvCount))
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "パス順ソートフォルダリスト登録エラー : " + bDrvId.ToString());
                        return false;
                    }
                    clsLogger.WriteLog(LogLevel.INFORMATION, "パス順ソートフォルダリスト作成完了 : " + string.Format("{0:#,0}", nSortPathFolderListBytes) + "バイト");
                    // An exit request returns false, unlike the change checks. It is tested after
                    // each drive.
                    if (Program.mainData.IsTalsaRiaExit() == true)
                    {
                        clsLogger.WriteLog(LogLevel.INFORMATION, "全ドライブソートリスト作成処理中断");
                        return false;
                    }
                }

                if (Program.mainData.GetUpdateSettingDate().CompareTo(dtSortStartDate) > 0)
                {
                    clsLogger.WriteLog(LogLevel.WARNING, " : 設定データ更新発生");
                    return true;
                }
                if (Program.mainData.IsNtfsDriveAddRemove(dtSortStartDate))
                {
                    clsLogger.WriteLog(LogLevel.WARNING, " : ドライブ追加／削除発生");
                    return true;
                }
                // Registers only the first nSortPathFolderListBytes bytes of the buffer built
                // above.
                if (!RegistSortPathFolderList(ref byteSortPathFolderList, nSortPathFolderListBytes))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "パス順ソートフォルダリスト DB登録エラー");
                    return false;
                }
                clsLogger.WriteLog(LogLevel.INFORMATION, "ガベージコレクション実行(パス順ソートフォルダリスト作成・DB登録) "
                                        + "メモリ使用量:" + string.Format("{0:#,0}", GC.GetTotalMemory(false)) + "→" + string.Format("{0:#,0}", GC.GetTotalMemory(true)) + " byte");

                if (Program.mainData.GetUpdateSettingDate().CompareTo(dtSortStartDate) > 0)
                {
                    clsLogger.WriteLog(LogLevel.WARNING, " : 設定データ更新発生");
                    return true;
                }
                if (Program.mainData.IsNtfsDriveAddRemove(dtSortStartDate))
                {
                    clsLogger.WriteLog(LogLevel.WARNING, " : ドライブ追加／削除発生");
                    return true;
                }

                //フォルダ名順ソートリスト作成＆DB登録③  ｽﾚｯﾄﾞ毎ﾘｽﾄ作成→ｺﾋﾟｰ→DB登録
                int nThreadCount = 1;
                // MIDDLE uses half the processors, at least one: 8 cores give 4, and 1 core gives
                // 0, which becomes 1. HIGH uses every processor, and any other level uses one
                // thread.
                if (Program.mainData.GetProcPerformanceLevel() == PROC_PERFORMANCE_TYPE.MIDDLE)
                {
                    nThreadCount = (Environment.ProcessorCount / 2);
                    if (nThreadCount <= 0)
                    {
                        nThreadCount = 1;
                    }
                }
                else if (Program.mainData.GetProcPerformanceLevel() == PROC_PERFORMANCE_TYPE.HIGH)
                {
                    nThreadCount = Environment.ProcessorCount;
                }
                else
                {
                    nThreadCount = 1;
                }
                // One slot per thread. The array is passed by ref to each parallel
                // CreateSortNameList call, and finally clears each slot's buffers.
                listThreadValue = new clsSortFileListThreadValue[nThreadCount];

                dicWorkGetMftData = new SortedDictionary<byte, clsGetMftDataValue>();
                // Same value objects, same ascending key order. Only the dictionary itself is new.
                foreach (byte bDrvID in dicGetMftData.Keys)
                {
                    dicWorkGetMftData.Add(bDrvID, dicGetMftData[bDrvID]);
                }
                clsLogger.WriteLog(LogLevel.INFORMATION, "ガベージコレクション実行(パス順ソートフォルダリスト作成・DB登録) "
                                        + "メモリ使用量:" + string.Format("{0:#,0}", GC.GetTotalMemory(false)) + "→" + string.Format("{0:#,0}", GC.GetTotalMemory(true)) + " byte");

                Program.mainData.SetCreateIndex(254, 20);
                clsLogger.WriteLog(LogLevel.INFORMATION, "ファイル名順ソートフォルダリスト作成開始");
                // Reset before each parallel pass, for folders and then files, so the file pass
                // does not begin from the folder pass's value.
                this.nSortNameListReadBytes = 0;
                // Runs thread numbers 0 to nThreadCount-1 and blocks until all of them finish.
                // Registration on the next step therefore sees the completed folder list. The true
                // argument selects folders.
                Parallel.For(0, nThreadCount, (nThreadNo) =>
                {
                    CreateSortNameList(nThreadNo, true, ref listThreadValue, ref dicWorkGetMftData, ref dicAllDriveFolderSortList, ref byteSortFolderNameList, nSortFolderNameListBytes);
                });
                clsLogger.WriteLog(LogLevel.INFORMATION, "ファイル名順ソートフォルダリスト作成完了");

                // Registers the used length of the folder name list, with the per-heading
                // positions and codes from the init stage.
                if (!RegistSortFolderNameList(ref byteSortFolderNameList, nSortFolderNameListBytes, dicFuzzyFolderNameHeadCodePosList, nFuzzyFolderNameHeadCodeList))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ファイル名順ソートフォルダリスト DB登録エラー");
                    return false;
                }
                clsLogger.WriteLog(LogLevel.INFORMATION, "ガベージコレクション実行(ファイル名順ソートフォルダリスト作成／DB登録) "
                                        + "メモリ使用量:" + string.Format("{0:#,0}", GC.GetTotalMemory(false)) + "→" + string.Format("{0:#,0}", GC.GetTotalMemory(true)) + " byte");

                if (Program.mainData.IsTalsaRiaExit() == true)
                {
                    clsLogger.WriteLog(LogLevel.INFORMATION, "全ドライブソートリスト作成処理中断");
                    return false;
                }

                Program.mainData.SetCreateIndex(254, 30);
                clsLogger.WriteLog(LogLevel.INFORMATION, "ファイル名順ソートファイルリスト作成開始");
                this.nSortNameListReadBytes = 0;
                // Both names refer to the same array object, so entries the threads write through
                // the local land in the array that RegistSortFileNameList reads.
                byteWorkSortFileNameList = byteSortFileNameList;
                nWorkSortFileNameListBytes = nSortFileNameListBytes;
                Parallel.For(0, nThreadCount, (nThreadNo) =>
                {
                    // The false argument selects files. The thread-slot array and the all-drive
                    // folder index are reused from the folder pass.
                    CreateSortNameList(nThreadNo, false, ref listThreadValue, ref dicWorkGetMftData, ref dicAllDriveFolderSortList, ref byteWorkSortFileNameList, nWorkSortFileNameListBytes);
                });
                clsLogger.WriteLog(LogLevel.INFORMATION, "ファイル名順ソートファイルリスト作成完了");

                // Registers the file name list with its per-heading positions and codes. On
                // success, the filled array also remains available to the caller through the ref
                // parameter.
                if (!RegistSortFileNameList(ref byteSortFileNameList, nSortFileNameListBytes, dicFuzzyFileNameHeadCodePosList, nFuzzyFileNameHeadCodeList))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ファイル名順ソートファイルリスト DB登録エラー");
                    return false;
                }
                clsLogger.WriteLog(LogLevel.INFORMATION, "ガベージコレクション実行(ファイル名順ソートファイルリスト作成／DB登録) "
                                        + "メモリ使用量:" + string.Format("{0:#,0}", GC.GetTotalMemory(false)) + "→" + string.Format("{0:#,0}", GC.GetTotalMemory(true)) + " byte");

                if (Program.mainData.IsTalsaRiaExit() == true)
                {
                    clsLogger.WriteLog(LogLevel.INFORMATION, "全ドライブソートリスト作成処理中断");
                    return false;
                }

                //ファイルリスト作成スレッド値リストを破棄
                foreach (byte bKey in dicGetMftData.Keys)
                {
                    // Once both lists are registered, each drive's folder record list, fuzzy-name
                    // buffer, position list and heading counts are released. The null checks let a
                    // drive without count dictionaries pass.
                    dicGetMftData[bKey].byteFolderMftRecordNoList = null;
                    dicGetMftData[bKey].byteFuzzyFileNameBuf = null;
                    dicGetMftData[bKey].byteFuzzyFileNamePosList = null;
                    if (dicGetMftData[bKey].dicFuzzyFolderNameHeadCount != null)
                    {
                        dicGetMftData[bKey].dicFuzzyFolderNameHeadCount.Clear();
                        dicGetMftData[bKey].dicFuzzyFolderNameHeadCount = null;
                    }
                    if (dicGetMftData[bKey].dicFuzzyFileNameHeadCount != null)
                    {
                        dicGetMftData[bKey].dicFuzzyFileNameHeadCount.Clear();
                        dicGetMftData[bKey].dicFuzzyFileNameHeadCount = null;
                    }
                }
                clsLogger.WriteLog(LogLevel.INFORMATION, "ガベージコレクション実行（ファイルリストソートスレッド値リスト破棄） "
                                            + "メモリ使用量:" + string.Format("{0:#,0}", GC.GetTotalMemory(false)) + "→" + string.Format("{0:#,0}", GC.GetTotalMemory(true)) + " byte");
                return true;
            }
            catch (Exception excpt)
            {
                // Logs the exception, its target method and the stack at this point, then reports
                // failure. The finally block still runs afterwards.
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + excpt.TargetSite.ToString() + " : " + excpt.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
            finally
            {
                // Runs on every exit path, including the early true returns and exceptions. Every
                // working collection that was created is cleared and dropped.
                nFuzzyFolderNameHeadCodeList = null;
                nFuzzyFileNameHeadCodeList = null;
                if (dicFuzzyFolderNameHeadCodeCount != null)
                {
                    dicFuzzyFolderNameHeadCodeCount.Clear();
                    dicFuzzyFolderNameHeadCodeCount = null;
                }
                if (dicFuzzyFileNameHeadCodeCount != null)
                {
                    dicFuzzyFileNameHeadCodeCount.Clear();
                    dicFuzzyFileNameHeadCodeCount = null;
                }
                if (dicFuzzyFolderNameHeadCodePosList != null)
                {
                    dicFuzzyFolderNameHeadCodePosList.Clear();
                    dicFuzzyFolderNameHeadCodePosList = null;
                }
                if (dicFuzzyFileNameHeadCodePosList != null)
                {
                    dicFuzzyFileNameHeadCodePosList.Clear();
                    dicFuzzyFileNameHeadCodePosList = null;
                }
                byteSortFolderNameList = null;
                if (dicAllDriveFolderSortList != null)
                {
                    dicAllDriveFolderSortList.Clear();
                    dicAllDriveFolderSortList = null;
                }
                // Null only if the method returned before the thread count was chosen. After that
                // point, each slot's work buffers are dropped.
                if (listThreadValue != null)
                {
                    for (int nCt = 0; nCt < listThreadValue.Length; nCt++)
                    {
                        listThreadValue[nCt].byteWorkSortList = null;
                        listThreadValue[nCt].byteWorkMftRecord = null;
                        listThreadValue[nCt] = null;
                    }
                    listThreadValue = null;
                }
            }
        }
        /// <summary>
        /// ファイル名順ソートリスト初期化
        /// </summary>
        /// <param name="nTotalFolderMftRecordNoListBytes">≪入力≫ 全ドライブ集計フォルダMFTレコード番号リストバイト数</param>
        /// <param name="nTotalFileMftRecordNoListBytes">≪入力≫ 全ドライブ集計ファイルMFTレコード番号リストバイト数</param>
        /// <param name="nFuzzyFolderNameHeadCodeList">≪入力≫ あいまい検索フォルダ名見出し種類リスト(文字コード順)</param>
        /// <param name="dicFuzzyFolderNameHeadCodeCount">≪入力・出力≫ 全ドライブあいまい検索フォルダ名見出し別件数リスト</param>
        /// <param name="nFuzzyFileNameHeadCodeList">≪入力≫ あいまい検索ファイル名見出し種類リスト(文字コード順)</param>
        /// <param name="dicFuzzyFileNameHeadCodeCount">≪入力・出力≫ 全ドライブあいまい検索ファイル名見出し別件数リスト</param>
        /// <param name="nSortFolderNameListBufBytes">≪入力≫ 全ドライブ集計ソートフォルダリスト確保バイト数</param>
        /// <param name="nSortFileNameListBufBytes">≪入力≫ 全ドライブ集計ソートファイルリスト確保バイト数</param>
        /// <param name="dicGetMftData">≪入力・出力≫ ドライブ毎の作業用データリスト</param>
        /// <param name="byteSortFolderNameList">≪出力≫ ファイル名順ソートフォルダリスト</param>
        /// <param name="nSortFolderNameListBytes">≪出力≫ ファイル名順ソートフォルダリストバイト数</param>
        /// <param name="dicFuzzyFolderNameHeadCodePosList">≪出力≫ あいまい検索フォルダ名見出し別格納先リスト</param>
        /// <param name="byteSortFileNameList">≪出力≫ ファイル名順ソートファイルリスト</param>
        /// <param name="nSortFileNameListBytes">≪出力≫ ファイル名順ソートファイルリストバイト数</param>
        /// <param name="dicFuzzyFileNameHeadCodePosList">≪出力≫ あいまい検索ファイル名見出し別格納先リスト</param>
        /// <returns>処理結果(True:正常, False:異常)</returns>
        private bool CreateInitializeSortNameList(int nTotalFolderMftRecordNoListBytes, int nTotalFileMftRecordNoListBytes,
                                                    ulong[] nFuzzyFolderNameHeadCodeList, Dictionary<ulong, int> dicFuzzyFolderNameHeadCodeCount,
                                                    ulong[] nFuzzyFileNameHeadCodeList, Dictionary<ulong, int> dicFuzzyFileNameHeadCodeCount,
                                                    int nSortFolderNameListBufBytes, int nSortFileNameListBufBytes,
                                                    ref SortedDictionary<byte, clsGetMftDataValue> dicGetMftData,
                                                    ref byte[] byteSortFolderNameList, ref int nSortFolderNameListBytes, ref Dictionary<ulong, int> dicFuzzyFolderNameHeadCodePosList,
                                                    ref byte[] byteSortFileNameList, ref int nSortFileNameListBytes, ref Dictionary<ulong, int> dicFuzzyFileNameHeadCodePosList)
        {
            // Merged record-number lists for all drives. They live only for this call and are
            // nulled in finally.
            byte[] byteTotalFolderMftRecordNoList = null;
            byte[] byteTotalFileMftRecordNoList = null;
            try
            {
                // Sizes come from the caller's totals at 10 bytes per record, so every drive's
                // entries fit end to end.
                byteTotalFolderMftRecordNoList = new byte[nTotalFolderMftRecordNoListBytes];
                int nFolderMftRecordNoListBytes = 0;
                byteTotalFileMftRecordNoList = new byte[nTotalFileMftRecordNoListBytes];
                int nFileMftRecordNoListBytes = 0;

                int nFuzzyFolderNameHeadTotalCount = 0;
                int nFuzzyFileNameHeadTotalCount = 0;
                //データ結合
                //同時にあいまい検索用件数集計
                foreach (byte bKey in dicGetMftData.Keys)
                {
                    // The copy is skipped for a drive with no folders, so that drive's list is not
                    // read. The offset still adds count × 10, which is 0 here.
                    if (dicGetMftData[bKey].nFolderMftRecordNoListCount > 0)
                    {
                        Array.Copy(dicGetMftData[bKey].byteFolderMftRecordNoList, 0, byteTotalFolderMftRecordNoList, nFolderMftRecordNoListBytes, dicGetMftData[bKey].nFolderMftRecordNoListCount * 10);
                    }
                    // Drives are laid out in key order. If drive A has 3 folders it fills bytes
                    // 0–29, and drive B starts at offset 30.
                    nFolderMftRecordNoListBytes += (dicGetMftData[bKey].nFolderMftRecordNoListCount * 10);

                    if (dicGetMftData[bKey].nFileMftRecordNoListCount > 0)
                    {
                        Array.Copy(dicGetMftData[bKey].byteFileMftRecordNoList, 0, byteTotalFileMftRecordNoList, nFileMftRecordNoListBytes, dicGetMftData[bKey].nFileMftRecordNoListCount * 10);
                    }
                    nFileMftRecordNoListBytes += (dicGetMftData[bKey].nFileMftRecordNoListCount * 10);

                    // Each drive's heading counts are summed into the shared totals. A heading
                    // with 4 on one drive and 2 on another ends at 6. This loop needs every
                    // drive's count dictionary to be non-null.
                    foreach (ulong nKey in dicGetMftData[bKey].dicFuzzyFolderNameHeadCount.Keys)
                    {
                        if (dicFuzzyFolderNameHeadCodeCount.ContainsKey(nKey) == false)
                        {
                            dicFuzzyFolderNameHeadCodeCount.Add(nKey, dicGetMftData[bKey].dicFuzzyFolderNameHeadCount[nKey]);
                        }
                        else
                        {
                            dicFuzzyFolderNameHeadCodeCount[nKey] += dicGetMftData[bKey].dicFuzzyFolderNameHeadCount[nKey];
                        }
                        // Grand total of heading occurrences, used only for the log line below.
                        nFuzzyFolderNameHeadTotalCount += dicGetMftData[bKey].dicFuzzyFolderNameHeadCount[nKey];
                    }
                    foreach (ulong nKey in dicGetMftData[bKey].dicFuzzyFileNameHeadCount.Keys)
                    {
                        if (dicFuzzyFileNameHeadCodeCount.ContainsKey(nKey) == false)
                        {
                            dicFuzzyFileNameHeadCodeCount.Add(nKey, dicGetMftData[bKey].dicFuzzyFileNameHeadCount[nKey]);
                        }
                        else
                        {
                            dicFuzzyFileNameHeadCodeCount[nKey] += dicGetMftData[bKey].dicFuzzyFileNameHeadCount[nKey];
                        }
                        // Same total for file-name headings, also only logged.
                        nFuzzyFileNameHeadTotalCount += dicGetMftData[bKey].dicFuzzyFileNameHeadCount[nKey];
                    }
                }

                clsLogger.WriteLog(LogLevel.INFORMATION, "全ドライブ フォルダMFTレコード番号リストバイト数 : " + string.Format("{0:#,0}", nFolderMftRecordNoListBytes) + "バイト");
                clsLogger.WriteLog(LogLevel.INFORMATION, "全ドライブ ファイルMFTレコード番号リストバイト数 : " + string.Format("{0:#,0}", nFileMftRecordNoListBytes) + "バイト");
                clsLogger.WriteLog(LogLevel.INFORMATION, "全ドライブのあいまい検索フォルダ名見出し別件数 : " + nFuzzyFolderNameHeadTotalCount.ToString() + "件");
                clsLogger.WriteLog(LogLevel.INFORMATION, "全ドライブのあいまい検索ファイル名見出し別件数 : " + nFuzzyFileNameHeadTotalCount.ToString() + "件");

                //ファイル名順ソートフォルダ名リスト作成開始
                //あいまい検索ファイル名ファイル読み込み
                clsLogger.WriteLog(LogLevel.INFORMATION, "あいまい検索ファイル名格納ファイル読み込み開始");
                foreach (byte bKey in dicGetMftData.Keys)
                {
                    clsLogger.WriteLog(LogLevel.INFORMATION, "あいまい検索ファイル名 : " + dicGetMftData[bKey].sTemporaryFuzzyFileNamePath + "  " + string.Format("{0:#,0}", dicGetMftData[bKey].nTemporaryFuzzyFileNameBytes) + "バイト");
                    // Reads each drive's temporary fuzzy-name file into memory, up to the byte
                    // count recorded for it. BinaryReader.ReadBytes returns a shorter array if the
                    // file holds fewer bytes.
                    using (FileStream fs = new FileStream(dicGetMftData[bKey].sTemporaryFuzzyFileNamePath, FileMode.Open, FileAccess.Read))
                    {
                        using (BinaryReader br = new BinaryReader(fs))
                        {
                            br.BaseStream.Seek(0, SeekOrigin.Begin);
                            dicGetMftData[bKey].byteFuzzyFileNameBuf = br.ReadBytes(dicGetMftData[bKey].nTemporaryFuzzyFileNameBytes);
                        }
                    }
                    // The file is deleted right after reading and its path cleared. Once this loop
                    // has run, the in-memory buffer is the only copy.
                    File.Delete(dicGetMftData[bKey].sTemporaryFuzzyFileNamePath);
                    dicGetMftData[bKey].sTemporaryFuzzyFileNamePath = "";
                }
                clsLogger.WriteLog(LogLevel.INFORMATION, "あいまい検索ファイル名格納ファイル読み込み完了");

                clsLogger.WriteLog(LogLevel.INFORMATION, "ファイル名順ソートフォルダリスト初期化開始");
                // Allocated with the size CreateSortList computed and passed in, not with the
                // merged folder byte count.
                byteSortFolderNameList = new byte[nSortFolderNameListBufBytes];
                nSortFolderNameListBytes = 0;
                // The same initializer serves folders and files. Only the code list, counts,
                // merged record array and output targets differ between the two calls.
                if (!InitSortFileNameList(dicGetMftData, nFuzzyFolderNameHeadCodeList, dicFuzzyFolderNameHeadCodeCount, nFolderMftRecordNoListBytes, ref byteTotalFolderMftRecordNoList, ref byteSortFolderNameList, ref nSortFolderNameListBytes, ref dicFuzzyFolderNameHeadCodePosList))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ファイル名順ソートフォルダリスト初期化エラー");
                    return false;
                }
                clsLogger.WriteLog(LogLevel.INFORMATION, "ファイル名順ソートフォルダリスト初期化完了  ソート結果フォルダリスト=" + string.Format("{0:#,0}", nSortFolderNameListBytes) + "バイト  あいまい検索フォルダ名見出し別格納位置=" + dicFuzzyFolderNameHeadCodePosList.Count.ToString() + "件");

                clsLogger.WriteLog(LogLevel.INFORMATION, "ファイル名順ソートファイルリスト初期化開始");
                byteSortFileNameList = new byte[nSortFileNameListBufBytes];
                nSortFileNameListBytes = 0;
                // File-list counterpart of the folder call. It fills the file name list and its
                // per-heading positions.
                if (!InitSortFileNameList(dicGetMftData, nFuzzyFileNameHeadCodeList, dicFuzzyFileNameHeadCodeCount, nFileMftRecordNoListBytes, ref byteTotalFileMftRecordNoList, ref byteSortFileNameList, ref nSortFileNameListBytes, ref dicFuzzyFileNameHeadCodePosList))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ファイル名順ソートファイルリスト初期化エラー");
                    return false;
                }
                clsLogger.WriteLog(LogLevel.INFORMATION, "ファイル名順ソートファイルリスト初期化完了  ファイル名順ソートファイルリスト=" + string.Format("{0:#,0}", nSortFileNameListBytes) + "バイト  あいまい検索ファイル名見出し別格納位置=" + dicFuzzyFileNameHeadCodePosList.Count.ToString() + "件");

                return true;
            }
            catch (Exception excpt)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + excpt.TargetSite.ToString() + " : " + excpt.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
            finally
            {
                // Drops the merged arrays whatever the outcome. The outputs were written through
                // the ref parameters.
                byteTotalFolderMftRecordNoList = null;
                byteTotalFileMftRecordNoList = null;
            }
        }
    }
}
