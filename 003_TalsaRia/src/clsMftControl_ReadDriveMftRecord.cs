/*
 * Asks a separate service, through named shared memory, to read one drive's master file table,
 * then pulls the records back block by block and builds that drive's database from them. A
 * handshake first returns the record count and a message sequence number. The method then polls a
 * ring of shared-memory slots, splits each block across parallel analysis workers, and merges
 * their output into join buffers and the lists held in mftDataValue. After the last block it
 * registers folder information, converts short-path files, runs seven parallel registration
 * workers and appends the multi-file-info record list. Two nested finally blocks release the
 * working buffers and delete the temporary Ngram join file whichever way the method exits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using common;
using TorriLia;

namespace TalsaRia
{
    /// <summary>
    /// MFT取得からのデータベースDBファイル作成制御クラス
    /// </summary>
    public partial class clsMftControl
    {
        #region ドライブMFTレコード読み込み

        /// <summary>
        /// ドライブMFTレコード読み込み処理
        /// </summary>
        /// <param name="nSharedMemoryCount">共有メモリ数</param>
        /// <param name="mftDataValue">ドライブ情報データ構造体</param>
        /// <param name="bServiceModuleVersionResult">[OUT]サービスモジュールバージョンチェック結果(true=チェックOK、false=チェックNG)</param>
        /// <param name="nTotalSharedMemoryWaitCount">[OUT]総共有メモリ待機回数</param>
        /// <returns>true=成功、false=失敗</returns>
        /// <remarks>サービスモジュールに対してMFT読込を指示する。</remarks>
        private bool ReadDriveMftRecord(byte nSharedMemoryCount, ref clsMftDatabase.clsGetMftDataValue mftDataValue, ref bool bServiceModuleVersionResult, ref int nTotalSharedMemoryWaitCount)
        {
            // Per-worker analysis state with one slot per possible worker. SetAnalyzeThreadValue
            // fills it, and the analysis and registration workers read it. The inner finally
            // clears every field before the outer finally drops the array.
            clsMftControl.clsAnalyzeThreadValue[] analyzeThreadValue = null;
            // Receives each shared-memory block. It is declared here so the outer finally can
            // release it on every exit path.
            byte[] byteMftReadBuffer = null;
            // Four-byte reset pattern, written to a slot after its block has been copied out.
            byte[] byteMftRecordWriteNoneReset = null;
            // Folder info keyed by MFT record number. JoinThreadValue gathers it across all
            // blocks, and it is written to the database only after the read loop ends.
            Dictionary<int, clsMftDatabase.clsFolderInfoValue> dicTemporaryFolderInfo = null;
            // Temporary file that holds joined Ngram index data. The outer finally deletes it, and
            // the empty string means no file exists yet, so early exits skip the delete.
            string sTemporaryJoinNgramIndexPath = "";
            int nTemporaryJoinNgramIndexBytes = 0;
            // Stays null here. JoinThreadValue receives it by reference, and the registration
            // workers read whatever it stored.
            Dictionary<int, int> dicTemporaryJoinNgramIndexPos = null;
            // The join buffers are jagged: an array of chunk slots, a dictionary from slot index
            // to bytes used, and a count of slots in use. All three are passed together to
            // JoinThreadValue and RegistMftDatabaseThread.
            byte[][] byteJoinNgramIndexBuf = null;
            Dictionary<int, int> dicJoinNgramIndexBufBytes = null;
            int nJoinNgramIndexBufCount = 0;
            // Maps an Ngram key to a byte position in the joined Ngram data.
            Dictionary<ulong, int> dicJoinNgramIndexBytes = null;
            byte[][] byteJoinExtensionBuf = null;
            Dictionary<int, int> dicJoinExtensionBufBytes = null;
            int nJoinExtensionBufCount = 0;
            // Maps an extension string to its byte position in the joined extension data.
            Dictionary<string, int> dicJoinExtensionRegistBytes = null;
            // Folder record numbers without standard information; the next line holds file entries
            // without it, keyed by a long. The merges collect both and the registration workers
            // receive them.
            HashSet<int> hashJoinNoStdAttributeFolderList = null;
            Dictionary<long, string> dicJoinNoStdAttributeFileList = null;
            // Short-path files keyed by record number, collected by the merges and converted after
            // all blocks are read.
            Dictionary<int, clsShortPathFileValue> dicJoinShortPathFileList = null;
            // Flat array of 8 bytes per MFT record, sized once the record count is known.
            byte[] byteJoinMftRecordPosList = null;
            // Passed only to the registration workers, and kept apart from the two Ngram count
            // dictionaries in mftDataValue.
            Dictionary<ulong, int> dicJoinFuzzyFileNameHeadCount = null;

            // The outer try catches ThreadAbortException and anything the inner handler does not.
            // Its finally runs after the inner finally on every return.
            try
            {
                // Reference time for the abort checks. A settings change stamped later than this,
                // or a drive add/remove after it, stops the read early.
                DateTime StartDate = DateTime.Now;

                // キャンセルフラグを初期化する。
                bCancelGetMft = false;

                // ドライブMFTデータベースにディレクトリMFTデータをセットする。
                {
                    // MFT総レコード数をセットする。
                    mftDataValue.nDriveMftRecordCount = 0;
                    // MFTフォルダレコード番号リストをセットする。
                    mftDataValue.byteFolderMftRecordNoList = null;
                    // MFTフォルダレコード番号リストの格納レコード件数をセットする。
                    mftDataValue.nFolderMftRecordNoListCount = 0;
                    // MFTファイルレコード番号リストをセットする。
                    mftDataValue.byteFileMftRecordNoList = null;
                    // MFTファイルレコード番号リストの格納レコード件数をセットする。
                    mftDataValue.nFileMftRecordNoListCount = 0;
                    // ファイル名Ngram索引作成データをセットする。
                    mftDataValue.byteFuzzyFileNameBuf = null;
                    // ファイル名Ngram索引を作成するための一時ファイルパスをセットする。
                    mftDataValue.sTemporaryFuzzyFileNamePath = "";
                    // あいまい検索用ファイル名の総バイト数をセットする。
                    mftDataValue.nTemporaryFuzzyFileNameBytes = 0;
                    // あいまい検索用ファイル名ファイルシーク位置リストをセットする。
                    mftDataValue.byteFuzzyFileNamePosList = null;
                    // フォルダ名Ngram索引作成用Ngramカウントリストをセットする。
                    mftDataValue.dicFuzzyFolderNameHeadCount = null;
                    // ファイル名Ngram索引作成用Ngramカウントリストをセットする。
                    mftDataValue.dicFuzzyFileNameHeadCount = null;
                }

                // Both out values are reset first, so a caller sees true and 0 even when the
                // method leaves before the handshake. SendServiceGetMftData receives the version
                // result by reference and may change it.
                bServiceModuleVersionResult = true;
                nTotalSharedMemoryWaitCount = 0;

                byte byteDriveID = mftDataValue.byteDriveID;
                string sDriveLetter = clsDriveID.GetDriveLetter(byteDriveID);
                // A missing drive letter is only logged. The read continues, and later log lines
                // simply show an empty letter.
                if (String.IsNullOrEmpty(sDriveLetter))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブレター取得エラー : " + byteDriveID);
                }

                // 可能なパフォーマンスレベルから最大読み込みスレッド数を設定する。
                int nMaxProcThread = 1;
                // Worker cap from the performance level. On an 8-processor machine HIGH gives 16,
                // MIDDLE gives 8, and LOW or any unknown level gives 1. The cap sizes
                // analyzeThreadValue and is passed to SetAnalyzeThreadValue and
                // ConvertShortPathList.
                switch (Program.mainData.GetProcPerformanceLevel())
                {
                    case PROC_PERFORMANCE_TYPE.HIGH:
                        nMaxProcThread = Environment.ProcessorCount * 2;
                        break;
                    case PROC_PERFORMANCE_TYPE.MIDDLE:
                        nMaxProcThread = Environment.ProcessorCount;
                        break;
                    case PROC_PERFORMANCE_TYPE.LOW:
                        nMaxProcThread = 1;
                        break;
                    default:
                        // The level is fetched a second time for the log, so the logged value is
                        // whatever it is at that moment.
                        clsLogger.WriteLog(LogLevel.WARNING, "未対応パフォーマンスレベル : " + Program.mainData.GetProcPerformanceLevel());
                        nMaxProcThread = 1;
                        break;
                }
                clsLogger.WriteLog(LogLevel.DEBUG, "最大読み込みスレッド数 : " + nMaxProcThread);

                clsLogger.WriteLog(LogLevel.DEBUG, "全ドライブデータ取得開始 : " + sDriveLetter);

                try
                {
                    // Slots start null. SetAnalyzeThreadValue receives the array by reference and
                    // fills the slots it uses, and slots left null are skipped by the cleanup
                    // below.
                    analyzeThreadValue = new clsAnalyzeThreadValue[nMaxProcThread]; 

                    // ドライブデータ取得の進捗状況を初期化する。
                    Program.mainData.SetMftLoading(byteDriveID, 0);

                    // あいまい検索用ファイル名を格納する一時ファイルパスを取得する。
                    mftDataValue.sTemporaryFuzzyFileNamePath = Path.GetTempFileName();
                    // Path.GetTempFileName has already created an empty file on disk. Its path is
                    // kept in mftDataValue for later steps, and neither finally block deletes this
                    // file.
                    clsLogger.WriteLog(LogLevel.DEBUG, "あいまい検索ファイル名格納ファイルパス : " + mftDataValue.sTemporaryFuzzyFileNamePath);

                    // The handshake fills these four values. nSectorByte is only logged.
                    // nMftStartSectorCount and nMftRecordTotalSize go to UpdateUsnJournal and
                    // InitMftDatabase. nMessageSeqNo must match every block that follows.
                    int nSectorByte = 0;
                    long nMftStartSectorCount = 0;
                    ulong nMftRecordTotalSize = 0;
                    long nMessageSeqNo = 0;
                    // Handshake that also writes the drive's MFT record count into mftDataValue.
                    // On failure only the analysis array and the fuzzy file-name temp file exist
                    // so far, and the method returns false.
                    if (!SendServiceGetMftData(
                        nSharedMemoryCount, byteDriveID,
                        ref mftDataValue.nDriveMftRecordCount,
                        ref nSectorByte,
                        ref nMftStartSectorCount,
                        ref nMftRecordTotalSize,
                        ref bServiceModuleVersionResult,
                        ref nMessageSeqNo))
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "ドライブデータ取得エラー : " + sDriveLetter);
                        return false;
                    }
                    clsLogger.WriteLog(LogLevel.DEBUG, sDriveLetter + " : 全" + mftDataValue.nDriveMftRecordCount + "レコード");
                    // Nothing else in this method uses the sector byte count.
                    clsLogger.WriteLog(LogLevel.DEBUG, sDriveLetter + " : セクターバイト数=" + nSectorByte + "byte");

                    // An empty drive counts as success. The method returns true with the record
                    // count at 0 and the lists still null, as reset at the top.
                    if (mftDataValue.nDriveMftRecordCount <= 0)
                    {
                        clsLogger.WriteLog(LogLevel.WARNING, "ドライブデータなし : " + sDriveLetter);
                        return true;
                    }

                    // NTFSドライブの最終USNとUSNジャーナルIDを更新する。
                    if (!UpdateUsnJournal(byteDriveID, nMftStartSectorCount, nMftRecordTotalSize))
                    {
                        // Only logged; a failed journal update does not stop the read. The log
                        // labels nMftStartSectorCount as the last USN and nMftRecordTotalSize as
                        // the journal ID, the same pair passed to InitMftDatabase below.
                        clsLogger.WriteLog(LogLevel.ERROR, "最終USN／USNジャーナル更新エラー : " + sDriveLetter + "  最終USN=" + nMftStartSectorCount + "  USNジャーナル=" + nMftRecordTotalSize);
                    }

                    // ドライブ別MFTファイルデータベースを初期化する。
                    if (!Program.mftDatabase.InitMftDatabase(byteDriveID, mftDataValue.nDriveMftRecordCount, nMftStartSectorCount, nMftRecordTotalSize))
                    {
                        // The drive's database must exist before any folder or file is registered,
                        // so a failure here ends the read before any shared memory is touched.
                        clsLogger.WriteLog(LogLevel.ERROR, "ドライブ別MFTデータベース初期化エラー : " + sDriveLetter);
                        return false;
                    }

                    // MFTフォルダレコード番号リストを初期化する。
                    mftDataValue.byteFolderMftRecordNoList = new byte[10000000];
                    // Both record-number lists start at a fixed 10,000,000 bytes with a count of
                    // 0. They are passed by reference to the merge and conversion steps, and the
                    // file list is resized below when the appended data would not fit.
                    mftDataValue.nFolderMftRecordNoListCount = 0;

                    // MFTファイルレコード番号リストを初期化する。
                    mftDataValue.byteFileMftRecordNoList = new byte[10000000];
                    mftDataValue.nFileMftRecordNoListCount = 0;

                    // あいまい検索用のファイル名ファイルシーク位置リストを初期化する。
                    mftDataValue.byteFuzzyFileNamePosList = new byte[4 * mftDataValue.nDriveMftRecordCount];

                    // MFTフォルダ名あいまい検索Ngram索引登録用Ngramリストを初期化する。
                    mftDataValue.dicFuzzyFolderNameHeadCount = new Dictionary<ulong, int>();

                    // MFTファイル名あいまい検索Ngram索引登録用Ngramリストを初期化する。
                    mftDataValue.dicFuzzyFileNameHeadCount = new Dictionary<ulong, int>();

                    // 作成データベース格納作業一時フォルダ情報リストを初期化する。
                    dicTemporaryFolderInfo = new Dictionary<int, clsMftDatabase.clsFolderInfoValue>();

                    // MFTファイル名一時情報格納一時ファイルパスを取得する。
                    sTemporaryJoinNgramIndexPath = Path.GetTempFileName();
                    // The Ngram join file starts empty. nTemporaryJoinNgramIndexBytes tracks how
                    // many bytes JoinThreadValue has written to it.
                    nTemporaryJoinNgramIndexBytes = 0;

                    // 作成データベース格納作業一時Ngram索引リストを初期化する。
                    byteJoinNgramIndexBuf = new byte[JOIN_BUF_INIT_COUNT][];
                    // Only slot 0 of the JOIN_BUF_INIT_COUNT slots gets a 10,000,000-byte chunk
                    // now. Slot 0 is recorded with 0 bytes used, and the slot count starts at 1.
                    // The cleanup walks slots from 0 and stops at the first null, so filled slots
                    // must stay contiguous.
                    byteJoinNgramIndexBuf[0] = new byte[10000000];
                    dicJoinNgramIndexBufBytes = new Dictionary<int, int>();
                    dicJoinNgramIndexBufBytes.Add(0, 0);
                    nJoinNgramIndexBufCount = 1;

                    // 作成データベース格納作業一時Ngramバイト位置リストを初期化する。
                    dicJoinNgramIndexBytes = new Dictionary<ulong, int>();

                    // 作成データベース格納作業一時拡張子リストを初期化する。
                    byteJoinExtensionBuf = new byte[JOIN_BUF_INIT_COUNT][];
                    // The extension join buffers use the same slot layout as the Ngram ones: chunk
                    // slot 0 allocated, its used-byte count at 0, one slot in use.
                    byteJoinExtensionBuf[0] = new byte[10000000];
                    dicJoinExtensionBufBytes = new Dictionary<int, int>();
                    dicJoinExtensionBufBytes.Add(0, 0);
                    nJoinExtensionBufCount = 1;

                    // 作成データベース格納作業一時拡張子バイト位置リストを初期化する。
                    dicJoinExtensionRegistBytes = new Dictionary<string, int>();

                    // 作成データベース格納作業一時標準情報無しフォルダリストを初期化する。
                    hashJoinNoStdAttributeFolderList = new HashSet<int>();

                    // 作成データベース格納作業一時標準情報無ファイルリストを初期化する。
                    dicJoinNoStdAttributeFileList = new Dictionary<long, string>();

                    // 作成データベース格納作業一時ショートパスファイルリストを初期化する。
                    dicJoinShortPathFileList = new Dictionary<int, clsShortPathFileValue>();

                    // 作成データベース格納作業一時MFTレコード位置リストを初期化する。
                    // MFTレコード番号、親フォルダMFTレコード番号の2つのレコードに対してそれぞれ容量４バイトなので、MFTレコード総数×8バイトとする。
                    byteJoinMftRecordPosList = new byte[mftDataValue.nDriveMftRecordCount * 8];

                    // MFTファイル名あいまい検索Ngram索引登録用Ngramリストを初期化する。
                    dicJoinFuzzyFileNameHeadCount = new Dictionary<ulong, int>();

                    clsLogger.WriteLog(LogLevel.DEBUG, "ドライブデータ取得開始 : " + sDriveLetter);

                    // Start of the timed phase. Every later duration log subtracts from this
                    // value, so each shows cumulative time, not time per step. The block below
                    // forces a full collection. The string is built left to right, so
                    // GetTotalMemory(false) reads usage before and GetTotalMemory(true) collects
                    // and reads it after. The same pattern recurs after each block and at each
                    // phase end.
                    DateTime GetMftDataStartDate = DateTime.Now;

                    {
                        // 他ドライブ処理との競合を防ぐため、ガベージコレクションを実行する。
                        clsLogger.WriteLog(LogLevel.DEBUG, "ガベージコレクション実行(ドライブデータ取得開始) メモリ使用量:" + String.Format("{0:#,0}", System.GC.GetTotalMemory(false)) + "→" + String.Format("{0:#,0}", System.GC.GetTotalMemory(true)) + " byte");
                    }

                    // 共有メモリ名を取得する。
                    string sGetMftRecordMemoryNamePrefix = "Global\\GET_MFT_RECORD_MEMORY_NAME_";

                    // 共有メモリ読み込み配列を作成する。
                    byteMftReadBuffer = new byte[81920020];

                    // 共有メモリMFT取得レコードクリア用の配列を作成する。
                    byteMftRecordWriteNoneReset = new byte[4];
                    // Four zero bytes. After a block is copied out, they are written over the
                    // slot's leading four bytes. The polling loop treats an all-zero head as not
                    // yet written, so this marks the slot as consumed.
                    Array.Clear(byteMftRecordWriteNoneReset, 0, byteMftRecordWriteNoneReset.Length);

                    // まだ取得していないMFTレコードの件数分ループする。
                    int nBeforeMftRecordCount = 0;
                    // Index of the shared-memory slot to read next. Each slot is named with the
                    // prefix plus this number, and slots are taken in turn.
                    int nMemoryNum = 0;
                    int nAnalyzeMftRecordCount = 0;
                    // One pass per shared-memory block. nBeforeMftRecordCount counts records
                    // already analyzed. The loop ends when that count reaches the drive's total,
                    // or earlier on the progress break, an abort check or an error. A block
                    // carrying 0 records leaves the count unchanged, and the loop moves on to the
                    // next slot.
                    while (nBeforeMftRecordCount < mftDataValue.nDriveMftRecordCount)
                    {
                        // 設定データが更新された場合は処理を抜ける。
                        if (Program.mainData.GetUpdateSettingDate().CompareTo(StartDate) > 0)
                        {
                            clsLogger.WriteLog(LogLevel.INFORMATION, "ドライブデータ取得（MFTレコードデータ読み込み） : 設定データ更新発生のため、取得中止");
                            return true;    // スレッド処理を終了するため、falseではなくtrueとする。
                        }
                        if (Program.mainData.IsNtfsDriveAddRemove(StartDate))
                        {
                            clsLogger.WriteLog(LogLevel.INFORMATION, "ドライブデータ取得（MFTレコードデータ読み込み） : ドライブ追加／削除発生のため、取得中止");
                            return true;    // スレッド処理を終了するため、falseではなくtrueとする。
                        }

                        // Snapshot of the records handled before this block. It is the start
                        // offset handed to SetAnalyzeThreadValue and the baseline for the check
                        // after the block.
                        nAnalyzeMftRecordCount = nBeforeMftRecordCount;
                        // For example, slot 0 gives Global\GET_MFT_RECORD_MEMORY_NAME_0. The
                        // Global\ prefix puts the name in the Windows global kernel-object
                        // namespace, so the service and this process open the same object.
                        string sGetMftRecordMemoryName = sGetMftRecordMemoryNamePrefix + nMemoryNum.ToString();
                        clsLogger.WriteLog(LogLevel.DEBUG, "ドライブデータ取得処理 書き込み対象MFT取得共有メモリ名 : " + sGetMftRecordMemoryName);

                        // Set only when a block has been copied and its slot reset. It stays false
                        // if every retry ends without data.
                        bool bMftRecordReadCheck = false;

                        // 共有メモリの書き込み可能フラグを読み取る。
                        int nRetryCount = 300;
                        // Polls up to 300 times with a 0.1 s sleep after each empty read, so the
                        // wait for one block is about 30 seconds plus read time before the timeout
                        // error. After each empty read, the exit, cancel, settings and
                        // drive-change checks run.
                        for (int nR = 0; nR < nRetryCount; ++nR)
                        {
                            // 共有メモリの先頭から書き込み可能フラグを含む４バイトを読み込む。
                            if (!clsSharedMemory.ReadSharedMemory(sGetMftRecordMemoryName, 4u, ref byteMftReadBuffer))
                            {
                                // A failed read of the 4-byte head is fatal at once; it is not
                                // retried.
                                clsLogger.WriteLog(LogLevel.ERROR, "ドライブデータ取得処理 共有メモリ読み込み(書き込み可能判定)エラー : " + sGetMftRecordMemoryName + "  " + 4 + "バイト");
                                return false;
                            }

                            // 先頭４バイトがすべて0の場合は書き込み完了待ちとする。
                            if (byteMftReadBuffer[0] == 0 && byteMftReadBuffer[1] == 0 && byteMftReadBuffer[2] == 0 && byteMftReadBuffer[3] == 0)
                            {
                                // 書き込み完了待ち
                                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブデータ取得処理 リトライ待機（サービス側ドライブデータ取得のため）");
                                Thread.Sleep(100);  // 0.1秒待機する。
                            }
                            else
                            {
                                // 取得したMFTレコードを読み込む。
                                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブデータ取得処理 MFT取得レコード読み込み開始");
                                // The second read copies the whole buffer length, 81,920,020
                                // bytes, into the same buffer, replacing the 4 head bytes just
                                // read.
                                if (!clsSharedMemory.ReadSharedMemory(sGetMftRecordMemoryName, (uint)byteMftReadBuffer.Length, ref byteMftReadBuffer))
                                {
                                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブデータ取得処理 MFT取得レコード読み込みエラー : " + sGetMftRecordMemoryName + "  " + byteMftReadBuffer.Length + "バイト");
                                    return false;
                                }
                                // The head is zeroed only after the full copy, so the slot is
                                // marked consumed only once its data sits in the local buffer. If
                                // the reset fails, the block has been copied but not analyzed, and
                                // the method returns false.
                                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブデータ取得処理 MFT取得レコード読み込み完了");

                                // 取得したMFTレコードをリセットする。
                                if (!clsSharedMemory.WriteSharedMemory(sGetMftRecordMemoryName, byteMftRecordWriteNoneReset, 0, (uint)byteMftRecordWriteNoneReset.Length))
                                {
                                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブデータ取得処理 MFT取得共有メモリクリアエラー : " + sGetMftRecordMemoryName + "  " + byteMftRecordWriteNoneReset.Length + "バイト");
                                    return false;
                                }

                                bMftRecordReadCheck = true;
                                break;
                            }

                            // 中止チェック
                            if (Program.mainData.IsTalsaRiaExit() || bCancelGetMft == true)
                            {
                                // Exit or cancel returns false. The settings and drive-change
                                // checks below instead return true, so the calling thread just
                                // ends.
                                clsLogger.WriteLog(LogLevel.INFORMATION, "ドライブデータ取得処理中断");
                                return false;
                            }
                            // 設定データが更新された場合は処理を抜ける。
                            if (Program.mainData.GetUpdateSettingDate().CompareTo(StartDate) > 0)
                            {
                                clsLogger.WriteLog(LogLevel.INFORMATION, "ドライブデータ取得（共有メモリ読み込み） : 設定データ更新発生のため、取得中止");
                                return true;    // スレッド処理を終了するため、falseではなくtrueとする。
                            }
                            if (Program.mainData.IsNtfsDriveAddRemove(StartDate))
                            {
                                clsLogger.WriteLog(LogLevel.INFORMATION, "ドライブデータ取得（共有メモリ読み込み） : ドライブ追加／削除発生のため、取得中止");
                                return true;    // スレッド処理を終了するため、falseではなくtrueとする。
                            }
                        }
                        // タイムアウトした場合はエラーとする。
                        if (!bMftRecordReadCheck)
                        {
                            // Timeout after all retries. The value 10 is passed to
                            // SetSharedMemoryCount before the method returns false.
                            clsLogger.WriteLog(LogLevel.ERROR, "ドライブデータ取得処理 MFT取得共有メモリ読み込みタイムアウト : " + sGetMftRecordMemoryName);
                            Program.mainData.SetSharedMemoryCount(10);
                            return false;
                        }

                        // サービス側の取得エラーフラグがONの場合はエラーとする。
                        if (byteMftReadBuffer[13] == 1)
                        {
                            // Byte 13 of the block is the service's error flag. A value of 1 fails
                            // the whole read, and the log shows the sequence number from the
                            // handshake.
                            clsLogger.WriteLog(LogLevel.ERROR, "ドライブデータ取得処理 MFT取得共有メモリ エラーフラグ受信  メッセージシーケンス番号=" + nMessageSeqNo);
                            return false;
                        }

                        // 共有メモリ読み込みデータ取得。
                        long nMessageSequenceNo = clsByteControl.ByteToLong(byteMftReadBuffer, 4L);
                        // Header fields read from the block: the sequence number from offset 4,
                        // progress at 12, the replacement flag at 14, the wait count at 15 and the
                        // record count from 16. Offsets 0 to 3 are the head polled above, and 13
                        // is the error flag.
                        byte cProgress = byteMftReadBuffer[12];     // 本リストの直前に取得したMFTレコードの取得進捗状況
                        byte cRW = byteMftReadBuffer[14];           // アップデートシーケンス番号置換フラグ
                        // Summed into nTotalSharedMemoryWaitCount just below, so the out value
                        // totals all blocks. For example, waits of 2, 0 and 3 give 5.
                        byte cLockCount = byteMftReadBuffer[15];    // 共有メモリ読み込みロック待ち回数
                        int nGetMftRecordCount = clsByteControl.ByteToInt(byteMftReadBuffer, 16L);
                        clsLogger.WriteLog(LogLevel.DEBUG, "受信MFTデータ解析 : 受信メッセージシーケンス番号=" + nMessageSequenceNo + "  進捗率=" + cProgress + "%  共有メモリ書き込み待ち回数=" + cLockCount + "  MFTレコード格納件数=" + nGetMftRecordCount + "  アップデートシーケンス置換フラグ=" + cRW);
                        // The block must carry the sequence number returned by the handshake. A
                        // block with any other number fails the read instead of being mixed into
                        // this drive's data.
                        if (nMessageSequenceNo != nMessageSeqNo)
                        {
                            clsLogger.WriteLog(LogLevel.ERROR, "ドライブデータ取得処理 MFT取得共有メモリ 受信メッセージシーケンス番号不一致 : 受信=" + nMessageSequenceNo + "  メッセージシーケンス番号=" + nMessageSeqNo);
                            return false;
                        }

                        // 総共有メモリ書き込み待機回数を加算する。
                        nTotalSharedMemoryWaitCount += cLockCount;

                        // 取得したレコードを解析して書き込む。
                        if (0 < nGetMftRecordCount)
                        {
                            // 解析スレッド値をセットする。
                            int nStartRecordCount = 0;
                            // The worker count starts at 1, and SetAnalyzeThreadValue rewrites it
                            // on each pass.
                            int nAnalyzeThreadCount = 1;
                            // Splits one block into passes. Each call to SetAnalyzeThreadValue
                            // prepares workers and moves nStartRecordCount forward, and the loop
                            // repeats until that count reaches the block's record count. The loop
                            // ends only because that call advances nStartRecordCount.
                            while (nStartRecordCount < nGetMftRecordCount)
                            {
                                if (!SetAnalyzeThreadValue(
                                    nMaxProcThread, byteDriveID, nAnalyzeMftRecordCount, nGetMftRecordCount, cRW, ref nStartRecordCount, ref analyzeThreadValue, ref nAnalyzeThreadCount))
                                {
                                    clsLogger.WriteLog(LogLevel.ERROR, "解析スレッド値設定エラー");
                                    return false;
                                }

                                // MFTレコード解析スレッドを実行する。
                                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブデータ取得解析スレッド実行開始 : スレッド数=" + nAnalyzeThreadCount);
                                // Parallel.For returns only after every worker has finished, so
                                // the join below sees complete results. All workers share
                                // byteMftReadBuffer and analyzeThreadValue, and each is identified
                                // by its thread number.
                                Parallel.For(0, nAnalyzeThreadCount, (nThreadNo) =>
                                {
                                    // 解析スレッドを実行する。
                                    AnalyzeGetMftRecordThread(nThreadNo, ref byteMftReadBuffer, ref analyzeThreadValue);
                                });

                                // 解析スレッドの実行結果をJoinする。
                                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブデータ取得解析スレッド実行完了 : スレッド数=" + nAnalyzeThreadCount);
                                // Merges the workers' results on one thread into the join buffers,
                                // the folder map, the temp files and the lists in mftDataValue.
                                // All are passed by reference, so their sizes and counts carry
                                // over to the next pass and block.
                                if (!JoinThreadValue(
                                    nAnalyzeThreadCount, byteDriveID, ref analyzeThreadValue,
                                    ref dicTemporaryFolderInfo,
                                    sTemporaryJoinNgramIndexPath, ref nTemporaryJoinNgramIndexBytes, ref dicTemporaryJoinNgramIndexPos, ref byteJoinNgramIndexBuf, ref dicJoinNgramIndexBufBytes, ref nJoinNgramIndexBufCount, ref dicJoinNgramIndexBytes,
                                    mftDataValue.sTemporaryFuzzyFileNamePath, ref mftDataValue.nTemporaryFuzzyFileNameBytes, ref mftDataValue.byteFuzzyFileNamePosList,
                                    ref byteJoinExtensionBuf, ref dicJoinExtensionBufBytes, ref nJoinExtensionBufCount, ref dicJoinExtensionRegistBytes,
                                    ref hashJoinNoStdAttributeFolderList, ref dicJoinNoStdAttributeFileList,
                                    ref dicJoinShortPathFileList,
                                    ref byteJoinMftRecordPosList,
                                    ref mftDataValue.byteFolderMftRecordNoList, ref mftDataValue.nFolderMftRecordNoListCount, ref mftDataValue.byteFileMftRecordNoList, ref mftDataValue.nFileMftRecordNoListCount,
                                    ref mftDataValue.dicFuzzyFolderNameHeadCount, ref mftDataValue.dicFuzzyFileNameHeadCount))
                                {
                                    // A failed merge logs the same message as a failed split.
                                    clsLogger.WriteLog(LogLevel.ERROR, "解析スレッド値設定エラー");
                                    return false;
                                }

                                // 中止チェック
                                if (Program.mainData.IsTalsaRiaExit() || bCancelGetMft == true)
                                {
                                    clsLogger.WriteLog(LogLevel.INFORMATION, "ドライブデータ取得処理中断");
                                    // Reading ends here, as with the other cancel checks.
                                    return false;
                                }
                            }

                            // Counted once per block, after all its passes. The count here is
                            // positive, so the new total exceeds the snapshot taken before the
                            // block unless the int sum wraps.
                            nBeforeMftRecordCount += nGetMftRecordCount;

                            // 取得処理が完了していない場合はエラーとする。（有り得ない）
                            if (nAnalyzeMftRecordCount >= nBeforeMftRecordCount)
                            {
                                clsLogger.WriteLog(LogLevel.ERROR, "前回読込済レコード件数チェックエラー : 前回=" + nAnalyzeMftRecordCount + "件  読込済=" + nBeforeMftRecordCount + "件");
                                return false;
                            }
                        }

                        // ドライブデータ取得の進捗状況を設定する。
                        // １ファイル毎に進んでいるだけで、データベースのインデックスを生成するまでのすべての進捗状況は反映できていない。
                        Program.mainData.SetMftLoading(byteDriveID, (int)(cProgress * 0.9));

                        // 進捗率が100%かつ読み込みレコード件数が未達の場合は534件の読込データがドライブデータ件数未達のまま取得完了する事態になったため、処理を中断する。
                        if (100 <= cProgress && nBeforeMftRecordCount < mftDataValue.nDriveMftRecordCount)
                        {
                            // Progress is shown as 90 % of the service's figure: 50 becomes 45 and
                            // 100 becomes 90, leaving the rest for the 100 set before
                            // registration. When the service reports 100 but fewer records arrived
                            // than the handshake count, the loop stops here. The method then goes
                            // on to register the partial data and returns true.
                            clsLogger.WriteLog(LogLevel.WARNING, "進捗率100%かつ読み込み合計件数未達 : ドライブ内レコード=" + mftDataValue.nDriveMftRecordCount + "件  読込済=" + nBeforeMftRecordCount + "件");
                            break;
                        }

                        // 次の呼び出し用に共有メモリ名の番号をインクリメントする。
                        nMemoryNum++;
                        // Steps to the next slot and wraps to 0 at nSharedMemoryCount, so with 3
                        // slots the names run _0, _1, _2, _0 and so on. A count of 0 or 1 keeps
                        // using slot 0.
                        if (nMemoryNum >= nSharedMemoryCount)
                        {
                            nMemoryNum = 0;
                        }

                        {
                            // 他ドライブ処理との競合を防ぐため、ガベージコレクションを実行する。
                            clsLogger.WriteLog(LogLevel.DEBUG, "ガベージコレクション実行（ドライブデータ取得） 読み込みMFTレコード件数=" + nBeforeMftRecordCount + "  メモリ使用量:" + String.Format("{0:#,0}", System.GC.GetTotalMemory(false)) + "→" + String.Format("{0:#,0}", System.GC.GetTotalMemory(true)) + " byte");
                        }
                    }

                    // Only the minutes and seconds parts are logged, so a run of 1 h 2 min 3 s
                    // appears as 2分3秒.
                    TimeSpan ts = DateTime.Now.Subtract(GetMftDataStartDate);
                    clsLogger.WriteLog(LogLevel.DEBUG, "ドライブデータ取得完了 : " + sDriveLetter + "  処理時間=" + ts.Minutes + "分" + ts.Seconds + "秒");

                    {
                        // 他ドライブ処理との競合を防ぐため、ガベージコレクションを実行する。
                        clsLogger.WriteLog(LogLevel.DEBUG, "ガベージコレクション実行(ドライブデータ取得完了) メモリ使用量:" + String.Format("{0:#,0}", System.GC.GetTotalMemory(false)) + "→" + String.Format("{0:#,0}", System.GC.GetTotalMemory(true)) + " byte");
                    }

                    // フォルダ情報/MFTファイルデータベースにドライブ名（ルート情報）のフォルダ情報を登録する。
                    clsMftDatabase.clsFolderInfoValue driveFolderInfo = new clsMftDatabase.clsFolderInfoValue();
                    // The drive root is registered under record number 5, with 5 as its own
                    // parent. It is named by the drive letter alone, with the directory attribute
                    // and zero times, and it goes in before the folders collected from the MFT.
                    driveFolderInfo.nParentMftRecordNo = 5;    // 便宜上の値
                    driveFolderInfo.sFolderName = clsDriveID.GetDriveLetter(byteDriveID);                   // ドライブレターのみとする。
                    driveFolderInfo.nFileAttribute = (ushort)FileAttributes.Directory;
                    driveFolderInfo.nCreateTime = 0;                      // フォルダ作成日時はドライブ作成日時になるため、0とする。
                    driveFolderInfo.nUpdateTime = 0;   // フォルダ更新日時は取得できないため、0とする。
                    Program.mftDatabase.RegistFolderInfo(byteDriveID, 5, driveFolderInfo);

                    // フォルダ情報/MFTファイルデータベースにフォルダ情報を登録する。
                    clsLogger.WriteLog(LogLevel.DEBUG, "フォルダ情報 MFTファイルデータベース登録開始 : " + sDriveLetter + "  " + dicTemporaryFolderInfo.Count + "件");
                    // Writes each folder gathered by the merges into the database, in the
                    // dictionary's enumeration order.
                    foreach (int nMftRecordNo in dicTemporaryFolderInfo.Keys)
                    {
                        Program.mftDatabase.RegistFolderInfo(byteDriveID, nMftRecordNo, dicTemporaryFolderInfo[nMftRecordNo]);
                    }
                    clsLogger.WriteLog(LogLevel.DEBUG, "フォルダ情報 MFTファイルデータベース登録完了 : " + sDriveLetter);

                    // フォルダ情報/MFTファイルデータベースのフォルダ情報リストの親フォルダパスMFTレコード番号リストを更新する。
                    // 表示時にフォルダを展開する時に親フォルダに属する子フォルダのパスは必ず使用するため、展開速度向上のためにここで親フォルダパスMFTレコード番号リストを全対象フォルダに存在する状態にしておく。
                    clsLogger.WriteLog(LogLevel.DEBUG, "フォルダ情報リスト 親フォルダパスMFTレコード番号リスト更新開始 : " + sDriveLetter);
                    // Runs only after every folder, the root included, has been registered. A
                    // failure returns false, so the read counts as failed even though the folders
                    // are already in the database.
                    if (!Program.mftDatabase.InitFolderInfoPathList(byteDriveID))
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "フォルダ情報リスト 親フォルダパスMFTレコード番号リスト更新エラー");
                        return false;
                    }
                    ts = DateTime.Now.Subtract(GetMftDataStartDate);
                    clsLogger.WriteLog(LogLevel.DEBUG, "フォルダ情報リスト 親フォルダパスMFTレコード番号リスト更新完了 : " + sDriveLetter + "  処理時間=" + ts.Minutes + "分" + ts.Seconds + "秒");

                    // 短いパスのファイルの変換を行う。
                    if (dicJoinShortPathFileList != null)
                    {
                        // Short-path files collected during the merges are converted with the same
                        // worker cap and start time. The conversion receives the folder map, the
                        // record-number lists and the fuzzy file-name data by reference.
                        clsLogger.WriteLog(LogLevel.DEBUG, "ショートパスファイルリスト変換開始 : " + sDriveLetter);

                        // The fuzzy file-name buffer is set to an empty array and passed by
                        // reference, together with a byte counter starting at 0, so the conversion
                        // starts with no buffered names.
                        mftDataValue.byteFuzzyFileNameBuf = new byte[0];
                        int nTemporaryShortPathFileFuzzyFileNameBytes = 0;

                        // 一時ファイルに格納するファイル名情報データは圧縮しないのでファイル名情報格納リストは使用しない。
                        if (!ConvertShortPathList(
                            nMaxProcThread,
                            byteDriveID,
                            dicJoinShortPathFileList,
                            StartDate,
                            ref analyzeThreadValue,
                            ref dicTemporaryFolderInfo,
                            ref mftDataValue.byteFolderMftRecordNoList, ref mftDataValue.nFolderMftRecordNoListCount, ref mftDataValue.byteFileMftRecordNoList, ref mftDataValue.nFileMftRecordNoListCount,
                            mftDataValue.sTemporaryFuzzyFileNamePath, ref mftDataValue.nTemporaryFuzzyFileNameBytes, ref mftDataValue.byteFuzzyFileNamePosList, ref mftDataValue.byteFuzzyFileNameBuf, ref nTemporaryShortPathFileFuzzyFileNameBytes,
                            ref mftDataValue.dicFuzzyFolderNameHeadCount, ref mftDataValue.dicFuzzyFileNameHeadCount,
                            ref byteJoinMftRecordPosList))
                        {
                            // A conversion failure is only a warning; the drive is still
                            // registered.
                            clsLogger.WriteLog(LogLevel.WARNING, "ショートパスファイルリスト変換エラー : " + clsDriveID.GetDriveLetter(byteDriveID));
                        }
                        else
                        {
                            clsLogger.WriteLog(LogLevel.INFORMATION, "ショートパスファイル変換 : " + sDriveLetter + "  " + dicJoinShortPathFileList.Count + "件");
                        }
                    }


                    // ファイル情報をMFTファイルデータベースに登録する。
                    Program.mainData.SetMftLoading(byteDriveID, 100);
                    // Progress jumps to 100 before registration starts. Seven registration
                    // workers, numbered 0 to 6, then run in parallel over the analysis state and
                    // the join structures.
                    clsLogger.WriteLog(LogLevel.DEBUG, "MFT取得データベース登録スレッド実行開始");
                    // Parallel.For returns only when all seven workers have finished. A worker
                    // exception reaches the catch below wrapped in an AggregateException.
                    // dicTemporaryJoinNgramIndexPos is the only join structure passed by value
                    // here.
                    Parallel.For(0, 7, (nThreadNo) =>
                    {
                        // 解析スレッドを実行する。
                        RegistMftDatabaseThread(
                            nThreadNo, byteDriveID,
                            ref analyzeThreadValue,
                            sTemporaryJoinNgramIndexPath, dicTemporaryJoinNgramIndexPos,
                            ref byteJoinNgramIndexBuf, ref dicJoinNgramIndexBufBytes, ref nJoinNgramIndexBufCount, ref dicJoinNgramIndexBytes,
                            ref byteJoinExtensionBuf, ref dicJoinExtensionBufBytes, ref nJoinExtensionBufCount, ref dicJoinExtensionRegistBytes,
                            ref byteJoinMftRecordPosList,
                            ref dicJoinFuzzyFileNameHeadCount,
                            ref hashJoinNoStdAttributeFolderList, ref dicJoinNoStdAttributeFileList);
                    });
                    ts = DateTime.Now.Subtract(GetMftDataStartDate);
                    clsLogger.WriteLog(LogLevel.DEBUG, "MFT取得データベース登録スレッド実行完了 : " + sDriveLetter + "  処理時間=" + ts.Minutes + "分" + ts.Seconds + "秒");

                    // 複数ファイル名情報はここで標準情報と続けて書き込む。
                    clsLogger.WriteLog(LogLevel.DEBUG, "複数ファイル名情報レコード番号リスト追加開始");
                    byte[] byteMultiFileInfoRecordNoList = null;
                    int nMultiFileInfoRecordNoListByte = 0;
                    int nMultiFileInfoRecordCount = 0;
                    // Appends the multi-file-info record numbers after the used part of the file
                    // list, at 10 bytes per entry. For example, with 1,000 entries in use and 500
                    // bytes to add, the list must hold 10,500 bytes and is resized if shorter. The
                    // bytes are copied from offset 10,000, and the count grows by the number of
                    // records returned. When the call returns false, the list is left as it is.
                    if (Program.mftDatabase.GetMultiFileInfoRecordNoList(byteDriveID, ref byteMultiFileInfoRecordNoList, ref nMultiFileInfoRecordNoListByte, ref nMultiFileInfoRecordCount))
                    {
                        if (mftDataValue.byteFileMftRecordNoList.Length < (mftDataValue.nFileMftRecordNoListCount * 10) + nMultiFileInfoRecordNoListByte)
                        {
                            Array.Resize(ref mftDataValue.byteFileMftRecordNoList, (mftDataValue.nFileMftRecordNoListCount * 10) + nMultiFileInfoRecordNoListByte);
                        }
                        Array.Copy(byteMultiFileInfoRecordNoList, 0, mftDataValue.byteFileMftRecordNoList, (mftDataValue.nFileMftRecordNoListCount * 10), nMultiFileInfoRecordNoListByte);
                        mftDataValue.nFileMftRecordNoListCount += nMultiFileInfoRecordCount;
                    }
                    // Drops the local copy before the final collection.
                    byteMultiFileInfoRecordNoList = null;
                    nMultiFileInfoRecordNoListByte = 0;
                    clsLogger.WriteLog(LogLevel.DEBUG, "複数ファイル名情報レコード番号リスト追加完了");

                    {
                        // 他ドライブ処理との競合を防ぐため、ガベージコレクションを実行する。
                        clsLogger.WriteLog(LogLevel.DEBUG, "ガベージコレクション実行(MFT取得データベース登録) メモリ使用量:" + String.Format("{0:#,0}", System.GC.GetTotalMemory(false)) + "→" + String.Format("{0:#,0}", System.GC.GetTotalMemory(true)) + " byte");
                    }
                }
                catch (Exception ex)
                {
                    // Inner handler: logs the exception with the current stack and returns false.
                    // The inner finally then releases the worker state, followed by the outer
                    // finally.
                    StackTrace stackTrace = new StackTrace();
                    clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                    return false;
                }
                finally
                {
                    // メモリ開放
                    try
                    {
                        // Releases every field of every worker slot, clearing collections before
                        // dropping them, then drops the array itself. Slots never filled are null
                        // and skipped. A failure here is only logged and does not change the
                        // result already chosen.
                        if (analyzeThreadValue != null)
                        {
                            for (int i = 0; i < analyzeThreadValue.Length; ++i)
                            {
                                if (analyzeThreadValue[i] != null)
                                {
                                    if (analyzeThreadValue[i].dicFolderInfo != null)
                                    {
                                        analyzeThreadValue[i].dicFolderInfo.Clear();
                                        analyzeThreadValue[i].dicFolderInfo = null;
                                    }
                                    if (analyzeThreadValue[i].byteFileNameNgramIndexBuf != null)
                                    {
                                        analyzeThreadValue[i].byteFileNameNgramIndexBuf = null;
                                    }
                                    if (analyzeThreadValue[i].dicNgramIndexBytes != null)
                                    {
                                        analyzeThreadValue[i].dicNgramIndexBytes.Clear();
                                        analyzeThreadValue[i].dicNgramIndexBytes = null;
                                    }
                                    if (analyzeThreadValue[i].byteMftRecordInfoBuf != null)
                                    {
                                        analyzeThreadValue[i].byteMftRecordInfoBuf = null;
                                    }
                                    if (analyzeThreadValue[i].dicMftRecordInfoPosList != null)
                                    {
                                        analyzeThreadValue[i].dicMftRecordInfoPosList.Clear();
                                        analyzeThreadValue[i].dicMftRecordInfoPosList = null;
                                    }
                                    analyzeThreadValue[i].byteFuzzyFileNameBuf = null;
                                    analyzeThreadValue[i].nFuzzyFileNameBufBytes = 0;
                                    if (analyzeThreadValue[i].dicFuzzyFileNamePosList != null)
                                    {
                                        analyzeThreadValue[i].dicFuzzyFileNamePosList.Clear();
                                        analyzeThreadValue[i].dicFuzzyFileNamePosList = null;
                                    }
                                    if (analyzeThreadValue[i].dicMultiFileInfoList != null)
                                    {
                                        analyzeThreadValue[i].dicMultiFileInfoList.Clear();
                                        analyzeThreadValue[i].dicMultiFileInfoList = null;
                                    }
                                    analyzeThreadValue[i].byteExtensionCompressBuf = null;
                                    if (analyzeThreadValue[i].dicExtensionRegistBytes != null)
                                    {
                                        analyzeThreadValue[i].dicExtensionRegistBytes.Clear();
                                        analyzeThreadValue[i].dicExtensionRegistBytes = null;
                                    }
                                    analyzeThreadValue[i].byteFolderMftRecordNoList = null;
                                    analyzeThreadValue[i].nFolderMftRecordNoListCount = 0;
                                    analyzeThreadValue[i].byteFileMftRecordNoList = null;
                                    analyzeThreadValue[i].nFileMftRecordNoListCount = 0;
                                    if (analyzeThreadValue[i].dicFuzzyFolderNameHeadCount != null)
                                    {
                                        analyzeThreadValue[i].dicFuzzyFolderNameHeadCount.Clear();
                                        analyzeThreadValue[i].dicFuzzyFolderNameHeadCount = null;
                                    }
                                    if (analyzeThreadValue[i].dicFuzzyFileNameHeadCount != null)
                                    {
                                        analyzeThreadValue[i].dicFuzzyFileNameHeadCount.Clear();
                                        analyzeThreadValue[i].dicFuzzyFileNameHeadCount = null;
                                    }
                                    if (analyzeThreadValue[i].hashNoStdAttributeFolderList != null)
                                    {
                                        analyzeThreadValue[i].hashNoStdAttributeFolderList.Clear();
                                        analyzeThreadValue[i].hashNoStdAttributeFolderList = null;
                                    }
                                    if (analyzeThreadValue[i].dicNoStdAttributeFileList != null)
                                    {
                                        analyzeThreadValue[i].dicNoStdAttributeFileList.Clear();
                                        analyzeThreadValue[i].dicNoStdAttributeFileList = null;
                                    }
                                    if (analyzeThreadValue[i].listShortPathFile != null)
                                    {
                                        analyzeThreadValue[i].listShortPathFile.Clear();
                                        analyzeThreadValue[i].listShortPathFile = null;
                                    }
                                    // The per-worker Ngram work lists are released the same way
                                    // before the work object itself is dropped.
                                    if (analyzeThreadValue[i].workThreadValue != null)
                                    {
                                        if (analyzeThreadValue[i].workThreadValue.byteFuzzyFileName != null)
                                        {
                                            analyzeThreadValue[i].workThreadValue.byteFuzzyFileName = null;
                                        }
                                        if (analyzeThreadValue[i].workThreadValue.listBeforeFileNameNgramIndex != null)
                                        {
                                            analyzeThreadValue[i].workThreadValue.listBeforeFileNameNgramIndex.Clear();
                                            analyzeThreadValue[i].workThreadValue.listBeforeFileNameNgramIndex = null;
                                        }
                                        if (analyzeThreadValue[i].workThreadValue.listSequenceFileNameNgramIndex != null)
                                        {
                                            analyzeThreadValue[i].workThreadValue.listSequenceFileNameNgramIndex.Clear();
                                            analyzeThreadValue[i].workThreadValue.listSequenceFileNameNgramIndex = null;
                                        }
                                        if (analyzeThreadValue[i].workThreadValue.dicSequenceFileNameNgramIndexCount != null)
                                        {
                                            analyzeThreadValue[i].workThreadValue.dicSequenceFileNameNgramIndexCount.Clear();
                                            analyzeThreadValue[i].workThreadValue.dicSequenceFileNameNgramIndexCount = null;
                                        }
                                        if (analyzeThreadValue[i].workThreadValue.listFileNameNgramIndex != null)
                                        {
                                            analyzeThreadValue[i].workThreadValue.listFileNameNgramIndex.Clear();
                                            analyzeThreadValue[i].workThreadValue.listFileNameNgramIndex = null;
                                        }
                                        if (analyzeThreadValue[i].workThreadValue.listWorkBeforeFileNameNgramIndex != null)
                                        {
                                            analyzeThreadValue[i].workThreadValue.listWorkBeforeFileNameNgramIndex.Clear();
                                            analyzeThreadValue[i].workThreadValue.listWorkBeforeFileNameNgramIndex = null;
                                        }
                                        if (analyzeThreadValue[i].workThreadValue.listWorkSequenceFileNameNgramIndex != null)
                                        {
                                            analyzeThreadValue[i].workThreadValue.listWorkSequenceFileNameNgramIndex.Clear();
                                            analyzeThreadValue[i].workThreadValue.listWorkSequenceFileNameNgramIndex = null;
                                        }
                                        if (analyzeThreadValue[i].workThreadValue.listWorkFileNameNgramIndex != null)
                                        {
                                            analyzeThreadValue[i].workThreadValue.listWorkFileNameNgramIndex = null;
                                        }
                                        analyzeThreadValue[i].workThreadValue = null;
                                    }
                                }
                            }
                            analyzeThreadValue = null;
                        }

                        // 他ドライブ処理との競合を防ぐため、ガベージコレクションを実行する。
                        clsLogger.WriteLog(LogLevel.DEBUG, "ガベージコレクション実行(MFT取得解析スレッド値リスト破棄) メモリ使用量:" + String.Format("{0:#,0}", System.GC.GetTotalMemory(false)) + "→" + String.Format("{0:#,0}", System.GC.GetTotalMemory(true)) + " byte");
                    }
                    catch (Exception ex)
                    {
                        StackTrace stackTrace = new StackTrace();
                        clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // On .NET Framework the runtime rethrows ThreadAbortException at the end of this
                // catch unless Thread.ResetAbort is called, so this false may not reach the
                // caller. The finally below still runs.
                clsLogger.WriteLog(LogLevel.WARNING, "スレッド中断");

                return false;
            }
            catch (Exception ex)
            {
                // Handles failures outside the inner try, such as during the setup before it. This
                // log also records ex.TargetSite.
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());

                return false;
            }
            finally
            {
                // メモリ開放
                try
                {
                    // Outer cleanup runs on every return, after the inner one. Setting
                    // analyzeThreadValue to null again has no extra effect once the inner finally
                    // has done so.
                    byteMftReadBuffer = null;
                    byteMftRecordWriteNoneReset = null;

                    analyzeThreadValue = null;

                    if (dicTemporaryFolderInfo != null)
                    {
                        dicTemporaryFolderInfo.Clear();
                        dicTemporaryFolderInfo = null;
                    }

                    // 一時Ngram索引ファイルを削除する。
                    if (!String.IsNullOrEmpty(sTemporaryJoinNgramIndexPath) && File.Exists(sTemporaryJoinNgramIndexPath))
                    {
                        // Deletes the Ngram join temp file. The empty-string and existence checks
                        // skip the delete on exits that happened before the file was created. The
                        // fuzzy file-name temp file is not touched; its path remains in
                        // mftDataValue.
                        File.Delete(sTemporaryJoinNgramIndexPath);
                    }
                    if (dicTemporaryJoinNgramIndexPos != null)
                    {
                        dicTemporaryJoinNgramIndexPos.Clear();
                        dicTemporaryJoinNgramIndexPos = null;
                    }

                    if (byteJoinNgramIndexBuf != null)
                    {
                        // Chunk slots are freed from index 0 up to the first null slot, which
                        // relies on slots being filled without gaps.
                        for (int i = 0; i < byteJoinNgramIndexBuf.Length; ++i)
                        {
                            if (byteJoinNgramIndexBuf[i] == null)
                            {
                                break;
                            }

                            byteJoinNgramIndexBuf[i] = null;
                        }
                        byteJoinNgramIndexBuf = null;
                    }
                    if (dicJoinNgramIndexBufBytes != null)
                    {
                        dicJoinNgramIndexBufBytes.Clear();
                        dicJoinNgramIndexBufBytes = null;
                    }
                    if (dicJoinNgramIndexBytes != null)
                    {
                        dicJoinNgramIndexBytes.Clear();
                        dicJoinNgramIndexBytes = null;
                    }

                    if (byteJoinExtensionBuf != null)
                    {
                        // Same walk as for the Ngram chunks.
                        for (int i = 0; i < byteJoinExtensionBuf.Length; ++i)
                        {
                            if (byteJoinExtensionBuf[i] == null)
                            {
                                break;
                            }

                            byteJoinExtensionBuf[i] = null;
                        }
                        byteJoinExtensionBuf = null;
                    }
                    if (dicJoinExtensionBufBytes != null)
                    {
                        dicJoinExtensionBufBytes.Clear();
                        dicJoinExtensionBufBytes = null;
                    }
                    if (dicJoinExtensionRegistBytes != null)
                    {
                        dicJoinExtensionRegistBytes.Clear();
                        dicJoinExtensionRegistBytes = null;
                    }

                    byteJoinMftRecordPosList = null;
                    if (dicJoinFuzzyFileNameHeadCount != null)
                    {
                        dicJoinFuzzyFileNameHeadCount.Clear();
                        dicJoinFuzzyFileNameHeadCount = null;
                    }
                    if (hashJoinNoStdAttributeFolderList != null)
                    {
                        hashJoinNoStdAttributeFolderList.Clear();
                        hashJoinNoStdAttributeFolderList = null;
                    }
                    if (dicJoinNoStdAttributeFileList != null)
                    {
                        dicJoinNoStdAttributeFileList.Clear();
                        dicJoinNoStdAttributeFileList = null;
                    }
                    if (dicJoinShortPathFileList != null)
                    {
                        dicJoinShortPathFileList.Clear();
                        dicJoinShortPathFileList = null;
                    }
                }
                catch (Exception ex)
                {
                    // A failure during cleanup is only logged and does not replace the result
                    // already chosen.
                    StackTrace stackTrace = new StackTrace();
                    clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                }
            }

            // Reached after registration finishes, including after the early break when progress
            // hit 100 with records missing. In that partial case, true still tells the caller the
            // drive was built.
            return true;
        }

        #endregion
    }
}
