/*
 * Splits the MFT records received so far into consecutive chunks, one per analysis thread, and
 * prepares each thread's state object before the threads run. For each slot in the caller's array,
 * it creates any missing collections and buffers, keeps the ones already present, and resets the
 * per-record work fields. It then records where in the received records that thread starts and how
 * many records it reads. The caller's nReadCount is the shared cursor: it advances by each chunk,
 * so a later call continues where this one stopped. The method logs and returns false when no
 * records were assigned or an exception occurs, and returns true otherwise.
 */
using common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace TalsaRia
{
    /// <summary>
    /// MFT情報制御クラス
    /// </summary>
    public partial class clsMftControl
    {
        /// <summary>
        /// MFT情報解析スレッド初期値を設定する
        /// </summary>
        /// <param name="nMaxThreadCount">最大スレッド数</param>
        /// <param name="nDriveID">ドライブID</param>
        /// <param name="nDriveTotalReadCount">ドライブの読み込み済MFTレコード件数</param>
        /// <param name="nRecvCount">受信済みMFTレコードのキューイング件数</param>
        /// <param name="byteUpdateSeqConvFlag">update sequence置換済みフラグ</param>
        /// <param name="nReadCount">読込済MFTレコード件数</param>
        /// <param name="analyzeThreadValue">スレッド情報</param>
        /// <param name="nReadThreadCount">読み込みスレッド数</param>
        /// <returns>true：処理成功、false：処理失敗</returns>
        private bool SetAnalyzeThreadValue(
            int nMaxThreadCount,
            byte nDriveID,
            int nDriveTotalReadCount,
            int nRecvCount,
            byte byteUpdateSeqConvFlag,
            ref int nReadCount,
            ref clsAnalyzeThreadValue[] analyzeThreadValue,
            ref int nReadThreadCount
        )
        {
            // Any exception inside ends in one of the catch blocks below and becomes a false
            // return instead of propagating. This includes an index past the end of
            // analyzeThreadValue when the array is shorter than nMaxThreadCount.
            try
            {
                //-------------------------------------------------
                // MFT情報解析スレッド初期値設定
                //-------------------------------------------------
                // 読み込み済みのMFTレコード件数を割り当てる前の件数として記憶しておく
                int nBeforeReadCount = nReadCount;

                // MFT情報解析スレッド初期値設定
                nReadThreadCount = 0;
                // Each pass prepares one slot and gives it the next chunk. The loop stops early
                // once all received records are assigned, so nReadThreadCount can be smaller than
                // nMaxThreadCount. Example with a chunk size of 1000, 2500 received records,
                // nReadCount 0 and four slots: slots 0 and 1 get 1000 each, slot 2 gets 500,
                // nReadCount reaches 2500, and the loop breaks with three threads. With
                // nMaxThreadCount 0 the loop never runs and the method returns false.
                for (int nLoopCounter = 0; nLoopCounter < nMaxThreadCount; nLoopCounter++)
                {
                    // MFT情報保持オブジェクトの初期化
                    if (analyzeThreadValue[nLoopCounter] == null)
                    {
                        // A slot object is created only when missing, so an object from an earlier
                        // call is reused along with everything it holds.
                        analyzeThreadValue[nLoopCounter] = new clsAnalyzeThreadValue();
                    }

                    //-------------------------------------------------
                    // MFT情報解析スレッドで使用する情報の初期化処理
                    //-------------------------------------------------
                    // フォルダ情報ディクショナリクラス初期化
                    if (analyzeThreadValue[nLoopCounter].dicFolderInfo == null)
                    {
                        // Like each collection in this block, the folder dictionary is created
                        // only when null. An existing one is not cleared here, so its entries from
                        // earlier use remain.
                        analyzeThreadValue[nLoopCounter].dicFolderInfo = new Dictionary<int, clsMftDatabase.clsFolderInfoValue>();
                    }

                    // フォルダ名N-gramインデックスデータ格納ディクショナリクラス初期化
                    if (analyzeThreadValue[nLoopCounter].dicFolderNameNgramIndex == null)
                    {
                        analyzeThreadValue[nLoopCounter].dicFolderNameNgramIndex = new Dictionary<ulong, SortedSet<int>>();
                    }

                    // ファイル名N-gramインデックスバッファバイト配列初期化
                    if (analyzeThreadValue[nLoopCounter].byteFileNameNgramIndexBuf == null)
                    {
                        // The used-byte count is reset only together with a fresh allocation. A
                        // buffer that already exists keeps its current count, so new bytes go
                        // after the data already in it. The record info, fuzzy name and extension
                        // buffers below follow the same rule.
                        analyzeThreadValue[nLoopCounter].byteFileNameNgramIndexBuf = new byte[1000000];
                        analyzeThreadValue[nLoopCounter].nFileNameNgramIndexBufBytes = 0;
                    }

                    // N-gramインデックスバイト数ディクショナリクラス初期化
                    if (analyzeThreadValue[nLoopCounter].dicNgramIndexBytes == null)
                    {
                        // Maps ulong keys to int byte counts; it is created once per slot and kept
                        // across calls.
                        analyzeThreadValue[nLoopCounter].dicNgramIndexBytes = new Dictionary<ulong, int>();
                    }

                    // MFTレコード情報格納バッファバイト配列クラス初期化
                    if (analyzeThreadValue[nLoopCounter].byteMftRecordInfoBuf == null)
                    {
                        analyzeThreadValue[nLoopCounter].byteMftRecordInfoBuf = new byte[1000000];
                        analyzeThreadValue[nLoopCounter].nMftRecordInfoBufBytes = 0;
                    }

                    // MFTレコード情報開始位置ディクショナリクラス初期化
                    if (analyzeThreadValue[nLoopCounter].dicMftRecordInfoPosList == null)
                    {
                        // This is a SortedDictionary, unlike the plain dictionaries around it, so
                        // enumerating the record info start positions yields keys in ascending
                        // order.
                        analyzeThreadValue[nLoopCounter].dicMftRecordInfoPosList = new SortedDictionary<int, int>();
                    }

                    // Fuzzyファイル名バッファByte配列クラス初期化
                    if (analyzeThreadValue[nLoopCounter].byteFuzzyFileNameBuf == null)
                    {
                        analyzeThreadValue[nLoopCounter].byteFuzzyFileNameBuf = new byte[1000000];
                        analyzeThreadValue[nLoopCounter].nFuzzyFileNameBufBytes = 0;
                    }

                    // Fuzzyファイル名バッファ開始位置ディクショナリクラス初期化
                    if (analyzeThreadValue[nLoopCounter].dicFuzzyFileNamePosList == null)
                    {
                        // Fuzzy name start positions use a plain Dictionary, so their enumeration
                        // order is not sorted by key.
                        analyzeThreadValue[nLoopCounter].dicFuzzyFileNamePosList = new Dictionary<int, int>();
                    }

                    // マルチファイル情報リストディクショナリクラス初期化
                    if (analyzeThreadValue[nLoopCounter].dicMultiFileInfoList == null)
                    {
                        // The outer int key maps to an inner table keyed by a byte, and each inner
                        // entry holds one clsMultiFileInfoValue.
                        analyzeThreadValue[nLoopCounter].dicMultiFileInfoList = new Dictionary<int, Dictionary<byte, clsMftDatabase.clsMultiFileInfoValue>>();
                    }

                    // 拡張子情報圧縮バッファバイト配列初期化
                    if (analyzeThreadValue[nLoopCounter].byteExtensionCompressBuf == null)
                    {
                        analyzeThreadValue[nLoopCounter].byteExtensionCompressBuf = new byte[1000000];
                        analyzeThreadValue[nLoopCounter].nExtensionCompressBufBytes = 0;
                    }

                    // 拡張子情報登録済みバイト数ディクショナリクラス初期化
                    if (analyzeThreadValue[nLoopCounter].dicExtensionRegistBytes == null)
                    {
                        analyzeThreadValue[nLoopCounter].dicExtensionRegistBytes = new Dictionary<string, int>();
                    }

                    // フォルダMFTレコード番号リストクラス初期化
                    if (analyzeThreadValue[nLoopCounter].byteFolderMftRecordNoList == null)
                    {
                        // The 50000-byte array is kept if present, but the count on the next line
                        // is reset on every call, unlike the buffer byte counts above. The list
                        // therefore starts empty each time, and old bytes are overwritten as new
                        // entries arrive.
                        analyzeThreadValue[nLoopCounter].byteFolderMftRecordNoList = new byte[50000];
                    }
                    analyzeThreadValue[nLoopCounter].nFolderMftRecordNoListCount = 0;

                    // ファイルMFTレコード番号リストクラス初期化
                    if (analyzeThreadValue[nLoopCounter].byteFileMftRecordNoList == null)
                    {
                        // Same rule as the folder list: a fixed 50000-byte array kept across
                        // calls, with its item count set to zero on every call.
                        analyzeThreadValue[nLoopCounter].byteFileMftRecordNoList = new byte[50000];
                    }
                    analyzeThreadValue[nLoopCounter].nFileMftRecordNoListCount = 0;

                    // フォルダ名（Fuzzy）N-gramインデックスディクショナリキー出現頻度情報ディクショナリクラス初期化
                    if (analyzeThreadValue[nLoopCounter].dicFuzzyFolderNameHeadCount == null)
                    {
                        // Both frequency tables map ulong keys to int counts; they are created
                        // only when missing and are not cleared here.
                        analyzeThreadValue[nLoopCounter].dicFuzzyFolderNameHeadCount = new Dictionary<ulong, int>();
                    }

                    // ファイル名（Fuzzy）N-gramインデックスディクショナリキー出現頻度情報ディクショナリクラス初期化
                    if (analyzeThreadValue[nLoopCounter].dicFuzzyFileNameHeadCount == null)
                    {
                        analyzeThreadValue[nLoopCounter].dicFuzzyFileNameHeadCount = new Dictionary<ulong, int>();
                    }

                    // 標準属性情報が存在しないフォルダ情報リストHashSetクラス初期化
                    if (analyzeThreadValue[nLoopCounter].hashNoStdAttributeFolderList == null)
                    {
                        // This set and the dictionary below persist like the other collections.
                        // Folders are held by int, while files are held by long key with a string
                        // value.
                        analyzeThreadValue[nLoopCounter].hashNoStdAttributeFolderList = new HashSet<int>();
                    }

                    // 標準属性情報が存在しないファイル情報リストディクショナリクラス初期化
                    if (analyzeThreadValue[nLoopCounter].dicNoStdAttributeFileList == null)
                    {
                        analyzeThreadValue[nLoopCounter].dicNoStdAttributeFileList = new Dictionary<long, string>();
                    }

                    // 8.3形式のパスを持つファイル情報リスト初期化
                    if (analyzeThreadValue[nLoopCounter].listShortPathFile == null)
                    {
                        analyzeThreadValue[nLoopCounter].listShortPathFile = new List<clsShortPathFileValue>();
                    }

                    //-------------------------------------------------
                    // MFT情報解析スレッドで使用する作業領域の初期化処理
                    //-------------------------------------------------
                    // MFTレコード情報解析スレッドで使用する作業領域初期化
                    if (analyzeThreadValue[nLoopCounter].workThreadValue == null)
                    {
                        // The work object is created once per slot, but the fields below are
                        // overwritten on every call. As a result, per-record state from a previous
                        // run does not carry into the new chunk.
                        analyzeThreadValue[nLoopCounter].workThreadValue = new clsAnalyzeThreadWorkValue();
                    }

                    // MFTレコード情報解析スレッドで使用する作業領域初期化
                    analyzeThreadValue[nLoopCounter].workThreadValue.fileTypeMftRecord = FILE_TYPE.UNKNOWN;
                    // The same drive ID is copied into every slot, so all threads prepared by one
                    // call work on that drive.
                    analyzeThreadValue[nLoopCounter].workThreadValue.nDriveID = nDriveID;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nParentMftRecordNo = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nFileNamePos = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nFileNameBytes = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nCreateTime = 0x00;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nUpdateTime = 0x00;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nMftFileAttribute = 0;
                    // File size starts at -1 instead of 0, which keeps it distinct from the size
                    // of an empty file; the other numeric fields start at zero.
                    analyzeThreadValue[nLoopCounter].workThreadValue.nFileSize = -1;
                    analyzeThreadValue[nLoopCounter].workThreadValue.bFileAttributeFlg = false;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nFileNameCount = 0;
                    // The multi-name position list and its info object are set to null rather than
                    // given empty instances.
                    analyzeThreadValue[nLoopCounter].workThreadValue.dicMultiFileNamePosList = null;
                    analyzeThreadValue[nLoopCounter].workThreadValue.multiFileInfoValue = null;

                    // Fuzzyファイル名取得情報初期化
                    analyzeThreadValue[nLoopCounter].workThreadValue.byteFuzzyFileName = null;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nFuzzyFileNameBytes = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nFuzzyFileTitleBytes = 0;

                    // 拡張子情報初期化
                    analyzeThreadValue[nLoopCounter].workThreadValue.nExtensionBytes = 0;

                    // The record number and all read and write positions return to zero. The
                    // thread's starting record is held separately in nReadOffsetRecordPos, which
                    // is set after these resets.
                    analyzeThreadValue[nLoopCounter].workThreadValue.nMftRecordNo = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nMftRecordPos = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nMftRecordReadPos = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nDriveReadPos = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nWritePos = 0;
                    // The update sequence offset and the attribute read positions start at fixed
                    // offsets 0x30 and 0x38, with the current and previous attribute positions
                    // starting equal.
                    analyzeThreadValue[nLoopCounter].workThreadValue.nUpdateSeqOffset = 0x30;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nMftAttribute_ReadPos = 0x38;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nBeforeMftAttributeReadPos = 0x38;
                    analyzeThreadValue[nLoopCounter].workThreadValue.byte_MftAttribute_Type = 0x00;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nMftAttribute_Bytes = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nMftAttribute_ResidentBytes = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.byte_MftAttribute_FileNameType = 0x00;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nMftAttribute_FileNameOffset = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nFileNameIndexRegistCount = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nFileNameIndexRegistDivision = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nFileNameIndexCounter = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.bExtensionFlag = false;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nFileNameIndexValue = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nDateTimeValue = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nMftRecordFileAttribute = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.sExtension = "";
                    // A new 1024-byte array here, and a new StringBuilder below, replace any
                    // earlier instances on every call. The hex conversion buffer further down, by
                    // contrast, is allocated only when missing.
                    analyzeThreadValue[nLoopCounter].workThreadValue.byteBaseExtensionString = new byte[1024];
                    analyzeThreadValue[nLoopCounter].workThreadValue.nBaseExtensionStringBytes = 0;
                    // The value -1 here and in nBeforeMftRecordNo below sets these record-number
                    // fields apart from any non-negative record number.
                    analyzeThreadValue[nLoopCounter].workThreadValue.nBaseExtensionMftRecordNo = -1;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nBaseExtensionSeqCount = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nBaseExtensionMftRecordNoBytes = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nBaseExtensionSeqCountBytes = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.bExtensionCompare = false;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nExtensionCompressValue = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nExtensionComparePos = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nExtensionPos = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.sbBaseExtensionKey = new StringBuilder();
                    analyzeThreadValue[nLoopCounter].workThreadValue.nExtensionConvertPos = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nFileNameValueIndex = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nFuzzyFileNameHead = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nConvertHexStringPos = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.sConvertHexString = "";
                    analyzeThreadValue[nLoopCounter].workThreadValue.nConvertHexStringBufBytes = 0;
                    // The 65535-byte hex conversion buffer survives between calls; only its byte
                    // count above is reset.
                    if (analyzeThreadValue[nLoopCounter].workThreadValue.byteConvertHexStringBuf == null)
                    {
                        analyzeThreadValue[nLoopCounter].workThreadValue.byteConvertHexStringBuf = new byte[65535];
                    }
                    // The fuzzy file name conversion fields start at zero, and the check string
                    // starts as an empty string, not null.
                    analyzeThreadValue[nLoopCounter].workThreadValue.nWorkFuzzyFileName_FuzzyWritePos = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nWorkFuzzyFileName_CharCode = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nWorkFuzzyFileName_MultiFuzzyCodeBytes = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.sWorkFuzzyFileName_CheckMultiCode = "";
                    analyzeThreadValue[nLoopCounter].workThreadValue.nWorkFuzzyFileName_CheckCharPos = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nWorkFuzzyFileName_SrcPos = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nWorkFuzzyFileName_ConvertBytes = 0;
                    // Previous-record tracking starts at record number -1 and FILE_TYPE.UNKNOWN,
                    // the same type the current record starts with.
                    analyzeThreadValue[nLoopCounter].workThreadValue.nBeforeMftRecordNo = -1;
                    analyzeThreadValue[nLoopCounter].workThreadValue.fileTypeBeforeMftRecord = FILE_TYPE.UNKNOWN;
                    // The N-gram key sets and the count dictionary get new empty instances on
                    // every call, so no keys survive from an earlier chunk. The working set
                    // reference further down is cleared to null instead.
                    analyzeThreadValue[nLoopCounter].workThreadValue.listBeforeFileNameNgramIndex = new HashSet<ulong>();
                    analyzeThreadValue[nLoopCounter].workThreadValue.listSequenceFileNameNgramIndex = new HashSet<ulong>();
                    analyzeThreadValue[nLoopCounter].workThreadValue.dicSequenceFileNameNgramIndexCount = new Dictionary<ulong, int>();
                    analyzeThreadValue[nLoopCounter].workThreadValue.listFileNameNgramIndex = new HashSet<ulong>();
                    analyzeThreadValue[nLoopCounter].workThreadValue.listWorkBeforeFileNameNgramIndex = new HashSet<ulong>();
                    analyzeThreadValue[nLoopCounter].workThreadValue.listWorkSequenceFileNameNgramIndex = new HashSet<ulong>();
                    analyzeThreadValue[nLoopCounter].workThreadValue.nSetFileNameNgramIndex = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nFileNameNgramIndexPos = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nFileNameIndexCount = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nBaseMftRecordNo = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nBaseMftRecordBytes = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nCountBytes = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.listWorkFileNameNgramIndex = null;
                    // The registration index and the byte-width fields for record number, parent,
                    // attribute and time values all restart at zero.
                    analyzeThreadValue[nLoopCounter].workThreadValue.nRegistIndex = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nWriteMftRecordBytes = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nParentMftRecordNoBytes = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nFileAttributeBytes = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nCreateTimeBytes = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nDiffUpdateTime = 0;
                    analyzeThreadValue[nLoopCounter].workThreadValue.nDiffUpdateTimeBytes = 0;

                    // 読み込みスレッドの読み込み開始位置を記憶
                    analyzeThreadValue[nLoopCounter].nReadOffsetRecordPos = nReadCount;

                    // 修復済フラグ設定
                    if (byteUpdateSeqConvFlag == 1)
                    {
                        // Only the exact byte value 1 counts as converted; 0 or any other value,
                        // such as 2, gives false.
                        analyzeThreadValue[nLoopCounter].bUpdateSeqConvFlag = true;
                    }
                    else
                    {
                        analyzeThreadValue[nLoopCounter].bUpdateSeqConvFlag = false;
                    }

                    // 読込済件数から一定量の件数のみ割り当て
                    if (nRecvCount - nReadCount >= THREAD_ASSIGN_MFT_RECORD_COUNT)
                    {
                        // While at least THREAD_ASSIGN_MFT_RECORD_COUNT records remain unassigned,
                        // this slot gets a full chunk of exactly that many.
                        analyzeThreadValue[nLoopCounter].nReadMftRecordCount = THREAD_ASSIGN_MFT_RECORD_COUNT;
                    }
                    else
                    {
                        // 件数が残り少ないときは、ありのままを割り当て
                        analyzeThreadValue[nLoopCounter].nReadMftRecordCount = nRecvCount - nReadCount;
                        // A negative remainder means nReadCount was already past nRecvCount. That
                        // can only happen on the first pass, since later passes run only while
                        // nReadCount is below nRecvCount. The break comes before nReadCount and
                        // nReadThreadCount change, so the slot is initialized but not counted, and
                        // the check after the loop returns false.
                        if (analyzeThreadValue[nLoopCounter].nReadMftRecordCount < 0)
                        {
                            // エラーログ
                            clsLogger.WriteLog(LogLevel.ERROR, "割り当てエラー発生 : 受信MMFTレコード格納件数=" +
                                                nRecvCount.ToString() +
                                                "  割り当て済み件数=" + nReadCount.ToString(),
                                                new object[0]);
                            // 割り当て完了したらスレッド数確定して処理終了
                            break;
                        }
                    }
                    // The shared cursor moves by the full assigned count here, before any
                    // START_RECORD_NO adjustment below, so the next slot starts right after this
                    // chunk's unadjusted end. When nReadCount already equals nRecvCount, the
                    // remainder is 0. One thread is still counted, the loop breaks below, and the
                    // method returns false.
                    nReadCount += analyzeThreadValue[nLoopCounter].nReadMftRecordCount;

                    // 読み込みスレッド数インクリメント
                    nReadThreadCount++;

                    // 読み込みスレッドの読み込み開始位置が17未満の場合
                    if ((nDriveTotalReadCount + analyzeThreadValue[nLoopCounter].nReadOffsetRecordPos) < START_RECORD_NO)
                    {
                        // ログファイルへ書き込み
                        clsLogger.WriteLog(
                            LogLevel.INFORMATION,
                            "開始MFTレコード番号が先頭レコード番号(17)以前の場合、取得対象を17～" + THREAD_ASSIGN_MFT_RECORD_COUNT.ToString() + "に変更",
                            new object[0]);
                        // This applies when the drive-wide position, nDriveTotalReadCount plus
                        // this slot's offset, is below START_RECORD_NO. The offset is replaced by
                        // START_RECORD_NO itself, and the count shrinks by START_RECORD_NO.
                        // Example with both inputs 0 and a chunk of C: the offset becomes
                        // START_RECORD_NO and the count becomes C minus START_RECORD_NO, while
                        // nReadCount has already advanced by C.
                        analyzeThreadValue[nLoopCounter].nReadOffsetRecordPos = START_RECORD_NO;
                        analyzeThreadValue[nLoopCounter].nReadMftRecordCount = analyzeThreadValue[nLoopCounter].nReadMftRecordCount - START_RECORD_NO;
                    }

                    // 受信済みMFTレコード件数と読み込みMFTレコード件数が一致して終了
                    if (nReadCount >= nRecvCount)
                    {
                        // 割り当てが完了したらスレッド数を確定するので処理終了
                        break;
                    }
                }

                // 割り当て後のMFTレコード件数が割り当て前のMFTレコード件数から増えていないとき
                if (nBeforeReadCount >= nReadCount)
                {
                    // エラーログ
                    clsLogger.WriteLog(LogLevel.CRITICAL, "読込済受信MFTレコード件数チェックエラー : 割り当て前=" +
                                                            nBeforeReadCount.ToString() +
                                                            "件  割り当て後=" + nReadCount.ToString() + "件", new object[0]);

                    // 処理失敗
                    return false;
                }

                // ログファイルへ書き込み
                clsLogger.WriteLog(LogLevel.INFORMATION, "読み込みスレッド数=" + nReadThreadCount.ToString(), new object[0]);

                // 処理成功
                return true;
            }
            // 呼出し側で Abortを Catchすると ThreadState が Abortされなくなる
            catch (System.Threading.ThreadAbortException)
            {
                // エラーログ
                clsLogger.WriteLog(LogLevel.ERROR, "スレッド中断", new object[0]);

                // 処理失敗
                return false;
            }
            catch (Exception ex)
            {
                // This StackTrace captures the stack at this catch, meaning this method and its
                // callers. It is logged after the exception text, which carries the stack from the
                // point of the throw.
                StackTrace st = new StackTrace();

                // エラーログ
                clsLogger.WriteLog(
                    LogLevel.CRITICAL,
                    "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString(),
                    new object[0]);

                // 処理失敗
                return false;
            }
        }
    }
}
