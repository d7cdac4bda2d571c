/*
 * Declares the nested data holders and enums of clsMftControl, starts its background MFT reader,
 * and converts the file names of one slice of entries into resolved names and fuzzy-search names.
 * The constructor wires bgwReadMft to bgwReadMft_DoWork and starts it at once; the finalizer
 * requests cancellation and drops the read buffer. ConvertShortPathListThread takes a thread
 * number that selects its element of a shared clsShortPathConvertThreadValue array, reads the
 * dicJoinShortPathFile keys from that element's nStartIndex for nAssignCount keys, and writes only
 * into that element. For each entry it joins the cached parent folder path with the name, keeps
 * the last component of Path.GetFullPath, appends that name's UTF-16 bytes to one growing buffer,
 * then appends the output of Program.mftDatabase.ConvertFuzzyFileName to a second buffer. Offsets
 * and lengths into both buffers are kept in dictionaries keyed by entry index, so each name can be
 * sliced back out.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32.SafeHandles;
using System.IO;
using System.Threading;

namespace TalsaRia
{
    /// <summary>
    /// MFT取得クラス
    /// </summary>
    public partial class clsMftControl
    {
        /// <summary>
        /// Holds one file-name entry before conversion. ConvertShortPathListThread decodes
        /// byteFileName up to nFileNameBytes as UTF-16, tests nFileAttribute for the folder bit,
        /// and looks up nParentMftRecordNo in the folder path cache; there nMftRecordNo appears
        /// only in log messages, and the time, size and multi-name fields are not read.
        /// </summary>
        public class clsShortPathFileValue
        {
            public byte byteDriveID;
            /// <summary>
            /// Key into the dicFolderPathCache argument; if the parent number is absent, the
            /// indexer throws inside the local try, the long path stays empty and the entry
            /// produces no output.
            /// </summary>
            public int nParentMftRecordNo;
            public int nMftRecordNo;
            /// <summary>
            /// Raw UTF-16 name bytes as Encoding.Unicode reads them; only the first nFileNameBytes
            /// are decoded, so the array may be longer than the name. A count of 0 decodes to an
            /// empty string, which is logged as an error and skipped.
            /// </summary>
            public byte[] byteFileName;
            public int nFileNameBytes;
            /// <summary>
            /// Bit 0x0010 marks a folder in ConvertShortPathListThread, which then passes false as
            /// the extension flag to the fuzzy-name step and records 0 extension bytes.
            /// </summary>
            public ushort nFileAttribute;
            public uint nCreateTime;
            public uint nUpdateTime;
            public Int64 nFileSize;
            public bool bMultiFileNameFlag;
        }

        /// <summary>
        /// Per-thread input range, output buffers and scratch for ConvertShortPathListThread. That
        /// method indexes the shared array with its own nThreadNo and touches no other element, so
        /// calls with distinct thread numbers share none of these fields. The outputs are two
        /// append-only byte buffers, each with a used-byte counter, plus dictionaries keyed by
        /// entry index that give each name's offset and length; an entry can have a long-name slot
        /// but no fuzzy slot.
        /// </summary>
        public class clsShortPathConvertThreadValue
        {
            /// <summary>
            /// First key of dicJoinShortPathFile this thread handles; every key from here up to
            /// nStartIndex + nAssignCount - 1 must exist, because a missing one throws outside the
            /// inner try and ends the whole slice with false.
            /// </summary>
            public int nStartIndex;                                                         //スレッド開始インデックス

            /// <summary>
            /// Number of consecutive keys assigned. Zero or less ends the method at once with true,
            /// which also keeps the progress ratio from dividing by zero.
            /// </summary>
            public int nAssignCount;                                                        //スレッド割当件数

            /// <summary>
            /// Used length of byteConvertedLongFileName and the offset where the next name is
            /// written; the array itself is usually larger because it grows with spare room.
            /// </summary>
            public int nConvertedLongFileNameBytes;                                         //変換後ロングファイル名バイト数

            /// <summary>
            /// Same role for byteFuzzyFileName: bytes used so far and the next write offset.
            /// </summary>
            public int nFuzzyFileNameBytes;                                                 //あいまい検索ファイル名バイト数

            /// <summary>
            /// Despite its label, the value stored is sFileName after it has been replaced by the
            /// last component of the resolved path, and only for entries whose path resolved.
            /// </summary>
            public Dictionary<int, string> dicShortPathFileName = new Dictionary<int, string>();
                                                                                            //変換前ファイル名リスト

            public byte[] byteConvertedLongFileName = new byte[0];                          //変換後ロングファイル名バッファ

            /// <summary>
            /// Length in bytes of each entry's long name inside byteConvertedLongFileName, paired
            /// with dicConvertedLongFileNamePos for its start. Example: names of 7 and 3 characters
            /// give lengths 14 and 6 at offsets 0 and 14.
            /// </summary>
            public Dictionary<int, int> dicConvertedLongFileNameBytes = new Dictionary<int, int>();
                                                                                            //変換後ファイル名バイト数リスト

            public Dictionary<int , int> dicConvertedLongFileNamePos =new Dictionary<int, int>();
                                                                                            //変換後ロングファイル名位置リスト

            public byte[] byteFuzzyFileName = new byte[0];                                  //あいまい検索ファイル名バッファ

            /// <summary>
            /// The fuzzy-name byte, position, title and extension dictionaries are filled together,
            /// and only when the converted name has positive total and title byte counts, so their
            /// keys can be a subset of the long-name keys.
            /// </summary>
            public Dictionary<int, int> dicFuzzyFileNameBytes = new Dictionary<int, int>();
                                                                                            //あいまい検索ファイル名バイト数リスト

            public Dictionary<int, int> dicFuzzyFileNamePos = new Dictionary<int, int>();
                                                                                            //あいまい検索ファイル名位置リスト

            public Dictionary<int, int> dicFuzzyFileTitleBytes = new Dictionary<int, int>();
                                                                                            //あいまい検索ファイル名タイトルバイト数リスト

            public Dictionary<int, int> dicExtensionBytes = new Dictionary<int, int>();     //拡張子バイト数リスト

            /// <summary>
            /// Starts at 90 so the first report, which needs a strictly higher value, is 91, issued
            /// once thread 0 has done a tenth of its slice; within this method the value only rises
            /// and stays at or below 99.
            /// </summary>
            public int nWorkProgress = 90;                                                  //作業： 進捗割合

            /// <summary>
            /// Current key into dicJoinShortPathFile and the key under which every output
            /// dictionary stores the entry; reset to nStartIndex at the start of each call.
            /// </summary>
            public int nWorkValueIndex;                                                     //作業： インデックス

            /// <summary>
            /// Set again for every entry: false for folders, true for files. It is passed to
            /// ConvertFuzzyFileName and decides whether the stored extension byte count is forced
            /// to 0.
            /// </summary>
            public bool bExtensionFlag = true;                                              //作業： 拡張子フラグ

            /// <summary>
            /// First the decoded name from the entry, then, if the path resolves, the last
            /// component of the resolved path; log lines after resolution print the replaced name.
            /// </summary>
            public string sFileName = "";                                                   //作業： ファイル名

            /// <summary>
            /// Cleared before each resolution; an empty value after the try means resolution
            /// failed, and both the long-name and the fuzzy-name registration are skipped for that
            /// entry.
            /// </summary>
            public string sLongPath = "";                                                   //作業： フルパス

            /// <summary>
            /// A new array of the resolved name's UTF-16 bytes for each entry; its full length is
            /// copied into the long-name buffer and it is also the input of ConvertFuzzyFileName.
            /// </summary>
            public byte[] byteWorkLongFileName;                                             //作業： ファイル名バッファ

            /// <summary>
            /// Filled by ConvertFuzzyFileName through ref; only its first nWorkFuzzyFileNameBytes
            /// bytes are copied into byteFuzzyFileName.
            /// </summary>
            public byte[] byteWorkFuzzyFileName;                                            //作業： あいまい検索ファイル名バッファ

            /// <summary>
            /// Output of ConvertFuzzyFileName; a value of 0 or less is logged as an error and
            /// nothing fuzzy is stored for the entry.
            /// </summary>
            public int nWorkFuzzyFileNameBytes;                                             //作業： あいまい検索ファイル名バイト数

            /// <summary>
            /// Output of ConvertFuzzyFileName; storing fuzzy data needs it above 0, and when it is
            /// 0 or less with a positive total the entry is passed over without a log line.
            /// </summary>
            public int nWorkFuzzyFileTitleBytes;                                            //作業： あいまい検索ファイルタイトルバイト数

            /// <summary>
            /// Extension byte count from ConvertFuzzyFileName; stored as is for files, replaced by
            /// 0 for folders.
            /// </summary>
            public int nExtensionBytes;                                                     //作業： 拡張子バイト数

            /// <summary>
            /// This field and the ones down to nWorkFuzzyFileName_ConvertBytes are passed by ref
            /// into ConvertFuzzyFileName as its working state; keeping them on the per-thread
            /// object gives each thread its own set.
            /// </summary>
            public int nWorkFuzzyFileName_FuzzyWritePos;                                    //作業： あいまい検索文字列格納位置

            public ushort nWorkFuzzyFileName_CharCode;                                      //作業： 2byte文字コード

            public short nWorkFuzzyFileName_MultiFuzzyCodeBytes;                            //作業： 多重置換コードバイト数

            public string sWorkFuzzyFileName_CheckMultiCode = "";                           //作業： 多重置換2byteコード文字列

            public int nWorkFuzzyFileName_CheckCharPos;                                     //作業： 置換対象文字検索開始位置

            public int nWorkFuzzyFileName_SrcPos;                                           //作業： 変換元文字バイト文字列位置

            public int nWorkFuzzyFileName_ConvertBytes;                                     //作業： 変換バイト数
        }

        #region enum

        /// <summary>
        /// MFTファイル属性
        /// </summary>
        public enum MFT_FILE_ATTRIBUTE : uint
        {
            /// <summary>
            /// 読み取り専用
            /// </summary>
            READONLY = 0x00000001,

            /// <summary>
            /// 隠しファイル
            /// </summary>
            HIDDEN = 0x00000002,

            /// <summary>
            /// システムファイル
            /// </summary>
            SYSTEM = 0x00000004,

            /// <summary>
            /// ディレクトリ
            /// </summary>
            DIRECTORY = 0x10000000,

            /// <summary>
            /// アーカイブファイル
            /// </summary>
            ARCHIVE = 0x00000020,

            /// <summary>
            /// デバイス
            /// </summary>
            DEVICE = 0x00000040,

            /// <summary>
            /// 標準ファイル
            /// </summary>
            NORMAL = 0x00000080,

            /// <summary>
            /// 一時的ファイル
            /// </summary>
            TEMPORARY = 0x00000100,

            /// <summary>
            /// スパースファイル
            /// </summary>
            SPARSE_FILE = 0x00000200,

            /// <summary>
            /// 再解析ポイントを持つファイルもしくはディレクトリ
            /// </summary>
            REPARSE_POINT = 0x00000400,

            /// <summary>
            /// 圧縮されたファイルもしくはディレクトリ
            /// </summary>
            COMPRESSED = 0x00000800,

            /// <summary>
            /// オフラインモードのファイル。
            /// </summary>
            OFFLINE = 0x00001000,

            /// <summary>
            /// インデックス対象外のファイルもしくはディレクトリ
            /// </summary>
            NOT_CONTENT_INDEXED = 0x00002000,

            /// <summary>
            /// 暗号化されたファイル
            /// </summary>
            ENCRYPTED = 0x00004000,

            /// <summary>
            /// 仮想ファイル
            /// </summary>
            VIRTUAL = 0x00010000,
        }

        /// <summary>
        /// MFTジャーナル情報における各項目の位置
        /// </summary>
        public enum MFT_JOURNAL_DATA_POS
        {
            /// <summary>
            /// MFTレコード番号分
            /// </summary>
            MFT_RECORD_NO = 0x00000000,

            /// <summary>
            /// ジャーナルデータの要因
            /// </summary>
            REASON = 0x00000004,

            /// <summary>
            /// ジャーナルデータのバイト数
            /// </summary>
            JOURNAL_DATA_BYTES = 0x00000008,

            /// <summary>
            /// ジャーナルデータ
            /// </summary>
            JOURNAL_DATA = 0x0000000C
        }

        /// <summary>
        /// MFTレコード属性の種類
        /// </summary>
        public enum MFT_RECORD_ATTRIBUTE
        {
            /// <summary>
            /// 標準情報
            /// </summary>
            STANDARDINFORMATION = 0x10,

            /// <summary>
            /// 属性リスト
            /// </summary>
            ATTRIBUTELIST = 0x20,

            /// <summary>
            /// ファイル名
            /// </summary>
            FILENAME = 0x30,

            /// <summary>
            /// オブジェクトID
            /// </summary>
            OBJECTID = 0x40,

            /// <summary>
            /// セキュリティ情報
            /// </summary>
            SECURITYDESCRIPTOR = 0x50,

            /// <summary>
            /// ボリューム名
            /// </summary>
            VOLUMENAME = 0x60,

            /// <summary>
            /// ボリューム情報
            /// </summary>
            VOLUMEINFORMATION = 0x70,

            /// <summary>
            /// データ
            /// </summary>
            DATA = 0x80,

            /// <summary>
            /// インデックスのルート情報。
            /// </summary>
            INDEXROOT = 0x90,

            /// <summary>
            /// インデックスのデータブロックアドレス
            /// </summary>
            INDEXALLOCATION = 0xA0,

            /// <summary>
            /// インデックスの使用状況
            /// </summary>
            BITMAP = 0xB0,

            /// <summary>
            /// リパース情報
            /// </summary>
            REPARSEPOINT = 0xC0,

            /// <summary>
            /// 拡張属性情報
            /// </summary>
            EAINFORMATION = 0xD0,

            /// <summary>
            /// 拡張属性データ
            /// </summary>
            EA = 0xE0,

            /// <summary>
            /// プロパティ
            /// </summary>
            PROPERTYSET = 0xF0,

            /// <summary>
            /// ログ情報
            /// </summary>
            LOGGEDUTILITYSTREAM = 0x100
        }

        /// <summary>
        /// MFTファイル種類
        /// </summary>
        public enum MFT_FILE_TYPE
        {
            /// <summary>
            /// ファイル削除
            /// </summary>
            DELETE_FILE = 0,

            /// <summary>
            /// ファイル
            /// </summary>
            FILE = 1,

            /// <summary>
            /// フォルダ削除
            /// </summary>
            DELETE_FOLDER = 2,

            /// <summary>
            /// フォルダ
            /// </summary>
            FOLDER = 3,
        }

        #endregion

        #region 変数

        /// <summary>
        /// USNジャーナルレコード番号リスト
        /// </summary>
        private Dictionary<int, uint> dicUsnJournalRecordNoList = new Dictionary<int, uint>();

        #endregion

        #region コンストラクタ

        // Mft コンストラクタ
        public clsMftControl()
        {
            // Any exception while wiring or starting the worker is logged and swallowed, so the
            // constructor still returns; the steps after the failing one, such as creating
            // dicMftDriveValue, are then not run.
            try
            {
                //変数初期化
                bgwReadMft = new System.ComponentModel.BackgroundWorker();
                // Must be true before the finalizer calls CancelAsync, since BackgroundWorker
                // throws InvalidOperationException from CancelAsync when cancellation is not
                // supported.
                bgwReadMft.WorkerSupportsCancellation = true;

                //イベントハンドラの作成
                bgwReadMft.DoWork += new System.ComponentModel.DoWorkEventHandler(bgwReadMft_DoWork);

                //----------------
                //バックグラウンドの開始
                //----------------
                bgwReadMft.RunWorkerAsync();
                // Written after RunWorkerAsync has returned, when bgwReadMft_DoWork may already be
                // running on a thread-pool thread.
                common.clsLogger.WriteLog(common.LogLevel.INFORMATION, "MFT取得バックグラウンド処理開始");

                //ドライブ情報リスト生成
                dicMftDriveValue = new Dictionary<byte, clsMftDriveValue>();

            }
            catch (Exception ex)
            {
                // The stack trace is taken here at the catch site and appended after the exception
                // text, so the log shows both where the exception was thrown and the call path
                // that reached this handler.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                common.clsLogger.WriteLog(common.LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
            }
        }
        #endregion

        #region デストラクタ

        // MftControl デストラクタ
        ~clsMftControl()
        {
            // Runs on the finalizer thread when the object is collected; it only requests
            // cancellation, which bgwReadMft_DoWork has to notice through CancellationPending, and
            // it does not wait for the worker to stop.
            try
            {
                // IsBusy is checked so that a worker that has already finished is left alone.
                if (bgwReadMft != null && bgwReadMft.IsBusy == true) bgwReadMft.CancelAsync();
                // Drops this object's reference to the read buffer so the array no longer stays
                // reachable through it.
                if (byteMftReadBuffer != null) byteMftReadBuffer = null;
                return;
            }
            catch (Exception ex)
            {
                // Same log format as the constructor's handler: target method, exception text,
                // then the stack at this handler; the exception is logged and not rethrown.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                common.clsLogger.WriteLog(common.LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return;
            }
        }
        #endregion

        #region バックグラウンド処理関係

        /// <summary>
        /// Per-drive journal state stored in dicMftDriveValue under a byte drive key: a USN journal
        /// ID and a last update sequence number. Fresh instances hold 0xFF as drive ID and -1 as
        /// last USN; USN values of the NTFS change journal are non-negative, so -1 lies below all
        /// of them.
        /// </summary>
        private class clsMftDriveValue
        {
            public byte byteDriveID = 0xFF;

            public UInt64 nUsnJournalID;

            public Int64 nLastUsn = -1;
        }

        #endregion

        #region MFT取得方式 : USNジャーナルからファイルフォルダ情報取得

        /// <summary>
        /// Keeps the counters of one query reply together: how far records were sent, as a 64-bit
        /// position and a count, which shared memory number and message sequence number it belongs
        /// to, and how many sends were made, starting from zero.
        /// </summary>
        private class clsGetMftRecordQuery
        {
            /// <summary>
            /// 送信済みMFTレコード位置
            /// </summary>
            public long nMftRecordStorePos;

            /// <summary>
            /// 送信済み件数
            /// </summary>
            public int nMftRecordStoreCount;

            /// <summary>
            /// 共有メモリ番号
            /// </summary>
            public byte nGetMftSharedMemoryNo;

            /// <summary>
            /// メッセージシーケンスNo
            /// </summary>
            public long nMessageSeqNo;

            /// <summary>
            /// 送信回数
            /// </summary>
            public int nSendCount = 0;
        }

        /// <summary>
        /// Public carrier for one update entry: drive, parent and own record numbers, the name in
        /// short-path form, and a fuzzy-name byte array whose valid length is nFuzzyFileNameBytes
        /// rather than the array length. nExtensionBytes and bShortPathFlag travel with it;
        /// byteDriveID holds 0xFF until set.
        /// </summary>
        public class clsUpdateMftJournalValue
        {
            /// <summary>
            /// ドライブID
            /// </summary>
            public byte byteDriveID = 0xFF;

            /// <summary>
            /// 親MFTレコード番号
            /// </summary>
            public int nParentMftRecordNo;

            /// <summary>
            /// MFTレコード番号
            /// </summary>
            public int nMftRecordNo;

            /// <summary>
            /// ショートパスでのファイル名
            /// </summary>
            public string sFileName = "";

            /// <summary>
            /// あいまい検索用ファイル名行
            /// </summary>
            public byte[] byteFuzzyFileName;

            /// <summary>
            /// あいまい検索ファイル名バイト数
            /// </summary>
            public int nFuzzyFileNameBytes;

            /// <summary>
            /// 拡張子バイト数
            /// </summary>
            public int nExtensionBytes;

            /// <summary>
            /// ショートパス情報あり
            /// </summary>
            public bool bShortPathFlag;
        }

        /// <summary>
        /// 並列処理用スレッド処理結果構造体
        /// </summary>
        private class clsAnalyzeThreadValue
        {
            /// <summary>
            /// 読取開始MFTレコード番号
            /// </summary>
            public int nReadOffsetRecordPos;

            /// <summary>
            /// 読取MFTレコード件数
            /// </summary>
            public int nReadMftRecordCount;

            /// <summary>
            /// Update Sequence Number反映フラグ
            /// </summary>
            public bool bUpdateSeqConvFlag;

            /// <summary>
            /// フォルダ情報リスト
            /// </summary>
            public Dictionary<int, clsMftDatabase.clsFolderInfoValue> dicFolderInfo;

            /// <summary>
            /// フォルダファイル名N-gramインデックスリスト
            /// </summary>
            public Dictionary<UInt64, SortedSet<int>> dicFolderNameNgramIndex;

            /// <summary>
            /// ファイル名N-gramインデックスリスト_(バッファ)
            /// </summary>
            public byte[] byteFileNameNgramIndexBuf;

            /// <summary>
            /// ファイル名N-gramインデックスリスト_バッファバイト数
            /// </summary>
            public int nFileNameNgramIndexBufBytes;

            /// <summary>
            /// N-gramインデックス対象バイト数(統計情報用)
            /// </summary>
            public Dictionary<ulong, int> dicNgramIndexBytes;

            /// <summary>
            /// MFTレコード情報_(バッファ)
            /// </summary>
            public byte[] byteMftRecordInfoBuf;

            /// <summary>
            /// MFTレコード情報_バッファバイト数
            /// </summary>
            public int nMftRecordInfoBufBytes;

            /// <summary>
            /// ソート用MFTレコードNo情報位置リスト
            /// </summary>
            public SortedDictionary<int, int> dicMftRecordInfoPosList;

            /// <summary>
            /// あいまい検索ファイル名_(バッファ)
            /// </summary>
            public byte[] byteFuzzyFileNameBuf;

            /// <summary>
            /// あいまい検索ファイル名_バッファバイト数
            /// </summary>
            public int nFuzzyFileNameBufBytes;

            /// <summary>
            /// ソート用あいまい検索ファイル名位置リスト
            /// </summary>
            public Dictionary<int, int> dicFuzzyFileNamePosList;

            /// <summary>
            /// 拡張子圧縮_(バッファ)
            /// </summary>
            public byte[] byteExtensionCompressBuf;

            /// <summary>
            /// 拡張子圧縮_バッファバイト数
            /// </summary>
            public int nExtensionCompressBufBytes;

            /// <summary>
            /// 拡張子登録不足_バイト数リスト
            /// </summary>
            public Dictionary<string, int> dicExtensionRegistBytes;

            /// <summary>
            /// フォルダMFTレコードNoリスト_(バッファ)
            /// </summary>
            public byte[] byteFolderMftRecordNoList;

            /// <summary>
            /// フォルダMFTレコードNoリスト件数
            /// </summary>
            public int nFolderMftRecordNoListCount;

            /// <summary>
            /// ファイルMFTレコードNoリスト_(バッファ)
            /// </summary>
            public byte[] byteFileMftRecordNoList;

            /// <summary>
            /// ファイルMFTレコードNoリスト件数
            /// </summary>
            public int nFileMftRecordNoListCount;

            /// <summary>
            /// 複数ファイル存在リスト
            /// </summary>
            public Dictionary<int, Dictionary<byte, clsMftDatabase.clsMultiFileInfoValue>> dicMultiFileInfoList = new Dictionary<int, Dictionary<byte, clsMftDatabase.clsMultiFileInfoValue>>();

            /// <summary>
            /// フォルダあいまい検索ファイル名文字列先頭数
            /// </summary>
            public Dictionary<ulong, int> dicFuzzyFolderNameHeadCount = new Dictionary<ulong, int>();

            /// <summary>
            /// ファイルあいまい検索ファイル名文字列先頭数
            /// </summary>
            public Dictionary<ulong, int> dicFuzzyFileNameHeadCount = new Dictionary<ulong, int>();

            /// <summary>
            /// 標準属性なしフォルダリスト
            /// </summary>
            public HashSet<int> hashNoStdAttributeFolderList;

            /// <summary>
            /// 標準属性なしファイルリスト
            /// </summary>
            public Dictionary<Int64, string> dicNoStdAttributeFileList;

            /// <summary>
            /// ショートパスファイルリスト
            /// </summary>
            public List<clsMftControl.clsShortPathFileValue> listShortPathFile;

            /// <summary>
            /// ワーク値
            /// </summary>
            public clsMftControl.clsAnalyzeThreadWorkValue workThreadValue;
        }

        /// <summary>
        /// 並列処理用ワーク値
        /// </summary>
        private class clsAnalyzeThreadWorkValue
        {
            /// <summary>
            /// ドライブID
            /// </summary> 
            public byte nDriveID;

            /// <summary>
            /// 親MFTレコード番号
            /// </summary> 
            public int nParentMftRecordNo;

            /// <summary>
            /// ファイル名開始位置
            /// </summary>
            public int nFileNamePos;

            /// <summary>
            /// ファイル名長さ
            /// </summary>
            public int nFileNameBytes;

            /// <summary>
            /// 作成日時
            /// </summary>
            public uint nCreateTime;

            /// <summary>
            /// 更新日時
            /// </summary>
            public uint nUpdateTime;

            /// <summary>
            /// MFTファイル属性
            /// </summary>
            public ushort nMftFileAttribute;

            /// <summary>
            /// ファイルサイズ
            /// </summary>
            public long nFileSize;

            /// <summary>
            /// ファイル属性フラグ
            /// </summary>
            public bool bFileAttributeFlg;

            /// <summary>
            /// ファイル名登録件数
            /// </summary>
            public int nFileNameCount;

            /// <summary>
            /// ファイル名格納位置リスト
            /// </summary>
            public Dictionary<int, clsMultiFileNamePosValue> dicMultiFileNamePosList;

            /// <summary>
            /// ファイル情報
            /// </summary>
            public clsMftDatabase.clsMultiFileInfoValue multiFileInfoValue;

            /// <summary>
            /// ファイルあいまい検索ファイル名
            /// </summary>
            public byte[] byteFuzzyFileName;

            /// <summary>
            /// ファイルあいまい検索ファイル名バイト数
            /// </summary>
            public int nFuzzyFileNameBytes;

            /// <summary>
            /// ファイルあいまい検索ファイルタイトルバイト数
            /// </summary>
            public int nFuzzyFileTitleBytes;

            /// <summary>
            /// 拡張子バイト数
            /// </summary>
            public int nExtensionBytes;

            /// <summary>
            /// MFTレコード番号
            /// </summary>
            public int nMftRecordNo;

            /// <summary>
            /// MFTレコード取得位置
            /// </summary>
            public int nMftRecordPos;

            /// <summary>
            /// MFTレコード読取位置
            /// </summary>
            public int nMftRecordReadPos;

            /// <summary>
            /// ドライブ読取位置
            /// </summary>
            public UInt64 nDriveReadPos;

            /// <summary>
            /// 書込み位置
            /// </summary>
            public int nWritePos = 0;

            /// <summary>
            /// MFT属性種別
            /// </summary>
            public byte byte_MftAttribute_Type;

            /// <summary>
            /// MFT属性長さ
            /// </summary>
            public int nMftAttribute_Bytes;

            /// <summary>
            /// MFT常駐属性長さ
            /// </summary>
            public int nMftAttribute_ResidentBytes;

            /// <summary>
            /// MFT属性ファイル名種別
            /// </summary>
            public byte byte_MftAttribute_FileNameType;

            /// <summary>
            /// MFT属性ファイル名フラグ
            /// </summary>
            public bool bMftAttributeFileNameFlag;

            /// <summary>
            /// MFT属性短縮ファイル名フラグ
            /// </summary>
            public bool bMftAttributeShortFileNameFlag;

            /// <summary>
            /// MFT属性ファイル名オフセット
            /// </summary>
            public ushort nMftAttribute_FileNameOffset;

            /// <summary>
            /// ファイル参照番号登録件数
            /// </summary>
            public int nFileNameIndexRegistCount;

            /// <summary>
            /// ファイル参照番号登録間隔
            /// </summary>
            public int nFileNameIndexRegistDivision;

            /// <summary>
            /// ファイル参照番号回数
            /// </summary>
            public int nFileNameIndexCounter;

            /// <summary>
            /// 拡張子有無フラグ
            /// </summary>
            public bool bExtensionFlag;

            /// <summary>
            /// ファイル参照番号
            /// </summary>
            public UInt64 nFileNameIndexValue;

            /// <summary>
            /// 日時検索用
            /// </summary>
            public Int64 nDateTimeValue;

            /// <summary>
            /// MFTレコードファイル属性
            /// </summary>
            public UInt64 nMftRecordFileAttribute;

            /// <summary>
            /// ファイル名値リスト位置
            /// </summary>
            public int nFileNameValueIndex;
 
            /// <summary>
            /// あいまい検索ファイル名文字列先頭
            /// </summary>
            public UInt64 nFuzzyFileNameHead;

            /// <summary>
            /// 16進数文字列の新規バイト配列変換開始位置
            /// </summary>
            public int nConvertHexStringPos;

            /// <summary>
            /// バイト配列変換バイト数
            /// </summary>
            public int nConvertHexStringBufBytes;

            /// <summary>
            /// 16進数文字列の新規バイト配列変換先バッファ
            /// </summary>
            public byte[] byteConvertHexStringBuf;

            /// <summary>
            /// 16進数文字列の新規バイト配列変換結果文字列
            /// </summary>
            public string sConvertHexString = "";

            /// <summary>
            /// ショートパスファイル情報
            /// </summary>
            public clsMftControl.clsShortPathFileValue shortPathFileValue;

            /// <summary>
            /// 作業： あいまい検索文字列格納位置
            /// </summary>
            public int nWorkFuzzyFileName_FuzzyWritePos = 0;

            /// <summary>
            /// 作業： 2byte文字コード
            /// </summary>
            public ushort nWorkFuzzyFileName_CharCode = 0;

            /// <summary>
            /// 作業： 多重置換コードバイト数
            /// </summary>
            public short nWorkFuzzyFileName_MultiFuzzyCodeBytes = 0;

            /// <summary>
            /// 作業： 多重置換2byteコード文字列
            /// </summary>
            public string sWorkFuzzyFileName_CheckMultiCode = "";

            /// <summary>
            /// 作業： 置換対象文字検索開始位置
            /// </summary>
            public int nWorkFuzzyFileName_CheckCharPos = 0;

            /// <summary>
            /// 作業： 変換元文字バイト文字列位置
            /// </summary>
            public int nWorkFuzzyFileName_SrcPos = 0;

            /// <summary>
            /// 作業： 変換バイト数
            /// </summary>
            public int nWorkFuzzyFileName_ConvertBytes = 0;

            /// <summary>
            /// 比較元拡張子バッファ
            /// </summary>
            public byte[] byteBaseExtensionString;

            /// <summary>
            /// 比較元拡張子文字列バイト数
            /// </summary>
            public int nBaseExtensionStringBytes;

            /// <summary>
            /// 比較元拡張子シーケンス回数
            /// </summary>
            public int nBaseExtensionSeqCount;

            /// <summary>
            /// 比較元拡張子MFTレコード番号バイト数
            /// </summary>
            public int nBaseExtensionMftRecordNoBytes;

            /// <summary>
            /// 比較元拡張子シーケンス回数バイト数
            /// </summary>
            public int nBaseExtensionSeqCountBytes;

            /// <summary>
            /// 拡張子比較結果一致フラグ
            /// </summary>
            public bool bExtensionCompare;

            /// <summary>
            /// 拡張子圧縮8byte値
            /// </summary>
            public UInt64 nExtensionCompressValue;

            /// <summary>
            /// 拡張子比較位置
            /// </summary>
            public int nExtensionComparePos;

            /// <summary>
            /// 拡張子格納位置
            /// </summary>
            public int nExtensionPos;

            /// <summary>
            /// 拡張子変換開始位置
            /// </summary>
            public int nExtensionConvertPos;

            /// <summary>
            /// ページ取得前N-gram検索文字列重複チェック用リスト
            /// </summary>
            public HashSet<ulong> listBeforeFileNameNgramIndex;

            /// <summary>
            /// N-gram検索文字列固定長シーケンスリスト
            /// </summary>
            public HashSet<ulong> listSequenceFileNameNgramIndex;

            /// <summary>
            /// N-gram検索文字列シーケンス回数リスト
            /// </summary>
            public Dictionary<ulong, int> dicSequenceFileNameNgramIndexCount;

            /// <summary>
            /// ファイル名N-gram検索文字列重複チェック用リスト
            /// </summary>
            public HashSet<ulong> listFileNameNgramIndex;

            /// <summary>
            /// ページ取得前ファイル名N-gram検索文字列重複チェック用リスト
            /// </summary>
            public HashSet<ulong> listWorkBeforeFileNameNgramIndex;

            /// <summary>
            /// 作業： N-gram検索文字列固定長シーケンスリスト
            /// </summary>
            public HashSet<ulong> listWorkSequenceFileNameNgramIndex;

            /// <summary>
            /// 登録値先頭ファイル名N-gram(各シーケンス) 
            /// </summary>
            public ulong nSetFileNameNgramIndex;

            /// <summary>
            /// 登録値N-gram検索文字列位置(各シーケンス)
            /// </summary>
            public int nFileNameNgramIndexPos;

            /// <summary>
            /// ページ取得開始N-gram検索文字列取り出し件数
            /// </summary>
            public int nFileNameIndexCount;

            /// <summary>
            /// ベースMFTレコード番号
            /// </summary>
            public int nBaseMftRecordNo;

            /// <summary>
            /// ベースMFTレコード番号バイト数
            /// </summary>
            public int nBaseMftRecordBytes;

            /// <summary>
            /// 取得件数バイト数
            /// </summary>
            public int nCountBytes;

            /// <summary>
            /// 作業： ファイル名N-gram検索文字列リスト
            /// </summary>
            public ulong[] listWorkFileNameNgramIndex;

            /// <summary>
            /// N-gramインデックス対象バイト数増分
            /// </summary>
            public int nRegistIndex;

            /// <summary>
            /// MFTレコードバイト数
            /// </summary>
            public int nWriteMftRecordBytes;

            /// <summary>
            /// 親MFTレコード番号バイト数
            /// </summary>
            public int nParentMftRecordNoBytes;

            /// <summary>
            /// MFTファイル属性バイト数
            /// </summary>
            public int nFileAttributeBytes;

            /// <summary>
            /// 作成日時バイト数
            /// </summary>
            public int nCreateTimeBytes;

            /// <summary>
            /// 更新日時差分
            /// </summary>
            public int nDiffUpdateTime;

            /// <summary>
            /// 更新日時差分バイト数
            /// </summary>
            public int nDiffUpdateTimeBytes;

            /// <summary>
            /// MFTファイル種類
            /// </summary>
            public FILE_TYPE fileTypeMftRecord = FILE_TYPE.UNKNOWN;

            /// <summary>
            /// 比較元拡張子文字列
            /// </summary>
            public string sExtension = "";

            /// <summary>
            /// ベース拡張子MFTレコード番号
            /// </summary>
            public int nBaseExtensionMftRecordNo = -1;

            /// <summary>
            /// 拡張子キー
            /// </summary>
            public StringBuilder sbBaseExtensionKey = new StringBuilder();

            /// <summary>
            /// ベースレコード番号
            /// </summary>
            public int nBeforeMftRecordNo = -1;

            /// <summary>
            /// MFTファイル種類(前MFTレコード)
            /// </summary>
            public FILE_TYPE fileTypeBeforeMftRecord = FILE_TYPE.UNKNOWN;

            /// <summary>
            /// Update Sequence Number
            /// </summary>
            public int nUpdateSeqOffset = (int)MFT_RECORD_ATTRIBUTE.FILENAME;

            /// <summary>
            /// nMftAttribute_ReadPos and nBeforeMftAttributeReadPos both start at 56, so on a fresh
            /// work value the current and previous attribute read positions are equal.
            /// </summary>
            public int nMftAttribute_ReadPos = 56;

            public int nBeforeMftAttributeReadPos = 56;
        }

        /// <summary>
        /// MFT圧縮処理用MFTレコードNo情報構造体
        /// </summary>
        private class clsCompressMftRecordValue
        {
            /// <summary>
            /// 取得件数
            /// </summary>
            public int nCount = 0;

            /// <summary>
            /// ベースMFTレコードNo
            /// </summary>
            public int nBaseMftRecordNo = -1;
        }

        /// <summary>
        /// MFTレコードNo情報構造体
        /// </summary>
        private class clsMftRecordPosValue
        {
            /// <summary>
            /// 取得件数
            /// </summary>
            public int nCount = 0;

            /// <summary>
            /// 開始MFTレコードNo
            /// </summary>
            public int nStartMftRecordNo = -1;
        }

        /// <summary>
        /// 複数ファイル名格納位置構造体
        /// </summary>
        private class clsMultiFileNamePosValue
        {
            /// <summary>
            /// ファイル名開始位置
            /// </summary>
            public int nFileNamePos;

            /// <summary>
            /// ファイル名長さ
            /// </summary>
            public int nFileNameBytes;

            /// <summary>
            /// 親MFTレコード番号
            /// </summary>
            public int nParentMftRecordNo = -1;
        }
        #endregion

        #region MFT取得方式 : NTFSドライブのUSNジャーナルからMFT取得

        /// <summary>
        /// ショートパス情報結合後スレッド処理
        /// </summary>
        /// <param name="nThreadNo">スレッドNo</param>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="dicJoinShortPathFile">ショートパス情報リスト</param>
        /// <param name="dicFolderPathCache">MFTレコードNoフォルダパス文字列リスト</param>
        /// <param name="dtReadStart">読取開始日時</param>
        /// <param name="threadValue">スレッド処理結果構造体</param>
        /// <returns>処理結果</returns>
        private bool ConvertShortPathListThread(int nThreadNo, byte byteDriveID, Dictionary<int, clsShortPathFileValue> dicJoinShortPathFile, Dictionary<int, string> dicFolderPathCache, DateTime dtReadStart, ref clsShortPathConvertThreadValue[] threadValue)
        {
            // Two handlers follow: a thread abort logs and returns false, any other exception logs
            // with the stack and returns false; in both cases the work already written to
            // threadValue[nThreadNo] stays there.
            try
            {
                //処理件数: 0件の場合、終了
                if (threadValue[nThreadNo].nAssignCount <= 0) return true;

                //作業初期化
                threadValue[nThreadNo].nWorkValueIndex = threadValue[nThreadNo].nStartIndex;
                // Walks keys nStartIndex to nStartIndex + nAssignCount - 1; for nStartIndex 2000
                // and nAssignCount 500 that is 2000 through 2499. The stop checks come first in
                // every iteration, so an early stop leaves the current entry and all later ones
                // unprocessed.
                while (threadValue[nThreadNo].nWorkValueIndex < threadValue[nThreadNo].nStartIndex + threadValue[nThreadNo].nAssignCount)
                {
                    //処理中断： アプリケーション強制終了 or キャンセル or 処理中の使用ドライブ情報更新
                    if (Program.mainData.IsTalsaRiaExit() == true || bCancelGetMft == true
                        || Program.mainData.GetUpdateSettingDate().CompareTo(dtReadStart) > 0)
                    {
                        // Reached on application exit, on bCancelGetMft, or when the settings
                        // update date is later than dtReadStart (CompareTo above 0); returns
                        // false, leaving the entries done so far in the buffers and dictionaries.
                        common.clsLogger.WriteLog(common.LogLevel.INFORMATION, "ショートパスファイルリスト変換スレッド処理中断");
                        return false;
                    }

                    //処理中断 : ドライブ追加or削除orドライブ種類の変更を検知
                    if (Program.mainData.IsNtfsDriveAddRemove(dtReadStart) == true)
                    {
                        // This stop returns true, unlike the one above, so from the result alone a
                        // caller cannot tell it apart from a finished slice; the unprocessed
                        // entries simply have no output.
                        common.clsLogger.WriteLog(common.LogLevel.INFORMATION, "ショートパスファイルリスト変換スレッド処理中断 : ドライブ追加／削除発生");
                        return true;
                    }

                    #region 以下の割合で、ドライブインデックス化の進捗を更新する。MFTレコード番号解析: 90% → MFTレコード番号解析完了: 100%

                    //スレッド0番の場合のみ
                    if (nThreadNo == 0)
                    {
                        // Fraction of thread 0's slice done, scaled to 0..9 and truncated by the
                        // int cast. Example: nStartIndex 0, nAssignCount 1000, index 450 gives 450
                        // / 1000 * 10 = 4.5, cast to 4, so progress 94. The double cast is needed;
                        // integer division would give 0 for every index inside the slice.
                        int nMftProgress = (int)((double)(threadValue[nThreadNo].nWorkValueIndex - threadValue[nThreadNo].nStartIndex) / threadValue[nThreadNo].nAssignCount * 10);   //0～9%

                        // Reports only when the value rises, so a 1000-entry slice calls
                        // SetMftLoading at most nine times, 91 to 99; the step to 100 is not made
                        // here.
                        if (threadValue[nThreadNo].nWorkProgress < 90 + nMftProgress)
                        {
                            threadValue[nThreadNo].nWorkProgress = 90 + nMftProgress;
                            // Only thread 0 reaches this call, so the drive's published progress
                            // follows thread 0's slice alone.
                            Program.mainData.SetMftLoading(byteDriveID, threadValue[nThreadNo].nWorkProgress);
                        }
                    }
                    #endregion

                    #region ファイル参照番号のレコード番号解析

                    // Tests bit 0x0010 of the 16-bit attribute to choose folder or file. This
                    // literal is used rather than MFT_FILE_ATTRIBUTE.DIRECTORY, whose value
                    // 0x10000000 lies outside the ushort range.
                    if ((dicJoinShortPathFile[threadValue[nThreadNo].nWorkValueIndex].nFileAttribute & 0x0010) == 0x0010)
                    {
                        //フォルダ
                        threadValue[nThreadNo].bExtensionFlag = false;
                    }
                    else
                    {
                        //ファイル
                        threadValue[nThreadNo].bExtensionFlag = true;
                    }

                    //変換前ファイル名
                    threadValue[nThreadNo].sFileName = Encoding.Unicode.GetString(dicJoinShortPathFile[threadValue[nThreadNo].nWorkValueIndex].byteFileName, 0, dicJoinShortPathFile[threadValue[nThreadNo].nWorkValueIndex].nFileNameBytes);
                    // Empty when nFileNameBytes is 0; the error is logged with the record number
                    // and the entry gets no output of either kind.
                    if (string.IsNullOrEmpty(threadValue[nThreadNo].sFileName) == true)
                    {
                        common.clsLogger.WriteLog(common.LogLevel.ERROR, "ショートパスファイルリスト変換スレッド ショートパスファイル名変換エラー : " + dicJoinShortPathFile[threadValue[nThreadNo].nWorkValueIndex].nMftRecordNo.ToString());
                    }
                    else
                    {
                        //フォルダパスを解析して、拡張ショートパスのファイル名を取得する
                        threadValue[nThreadNo].sLongPath = "";
                        // Any exception while building or normalising the path, including a parent
                        // number missing from dicFolderPathCache, is caught here and only leaves
                        // sLongPath empty; nothing is logged for it.
                        try
                        {
                            // Joins the cached parent folder path with the name through
                            // common.clsPrepareFolderPath.GetFolderAndFilePath, then normalises
                            // the result with Path.GetFullPath; the normalised form, not the
                            // joined one, supplies the name kept below.
                            threadValue[nThreadNo].sLongPath = Path.GetFullPath(common.clsPrepareFolderPath.GetFolderAndFilePath(dicFolderPathCache[dicJoinShortPathFile[threadValue[nThreadNo].nWorkValueIndex].nParentMftRecordNo], threadValue[nThreadNo].sFileName));
                            // Keeps only the last path component; from here on sFileName is the
                            // resolved name used for both buffers, dicShortPathFileName and later
                            // log lines.
                            threadValue[nThreadNo].sFileName = Path.GetFileName(threadValue[nThreadNo].sLongPath);
                        }
                        catch
                        {
                            threadValue[nThreadNo].sLongPath = "";
                        }

                        // When the long path is empty, both the long name registration and the
                        // fuzzy-name step below are skipped for this entry. Keep these two blocks
                        // in step when changing either one.
                        if (string.IsNullOrEmpty(threadValue[nThreadNo].sLongPath) == false)
                        {
                            //ロングファイル名登録
                            threadValue[nThreadNo].byteWorkLongFileName = Encoding.Unicode.GetBytes(threadValue[nThreadNo].sFileName);

                            // Keys are distinct within one call because the index only increases,
                            // so this hits only when the same thread object already holds the key
                            // from an earlier use. A duplicate only skips this add; the bytes are
                            // still appended and the length and position dictionaries still
                            // checked below.
                            if (threadValue[nThreadNo].dicShortPathFileName.ContainsKey(threadValue[nThreadNo].nWorkValueIndex) == true)
                            {
                                common.clsLogger.WriteLog(common.LogLevel.ERROR, "ショートパスファイルリスト変換スレッド 変換前ファイル名登録済エラー : " + threadValue[nThreadNo].nWorkValueIndex.ToString());
                            }
                            else
                            {
                                threadValue[nThreadNo].dicShortPathFileName.Add(threadValue[nThreadNo].nWorkValueIndex, threadValue[nThreadNo].sFileName);
                            }

                            //変換後ロングファイル名バッファ領域確保
                            if (threadValue[nThreadNo].byteConvertedLongFileName.Length < threadValue[nThreadNo].nConvertedLongFileNameBytes + threadValue[nThreadNo].byteWorkLongFileName.Length)
                            {
                                // Grows when free space, array length minus used bytes, cannot
                                // take the new name. The new size is used bytes + name length ×
                                // JOIN_BUF_INIT_COUNT + 100000, so at least 100000 spare bytes
                                // remain; the first non-empty name always triggers it because the
                                // buffer starts as an empty array.
                                common.clsLogger.WriteLog(common.LogLevel.DEBUG, "変換後ロングファイル名バッファ拡張 : " + threadValue[nThreadNo].byteConvertedLongFileName.Length.ToString() + "→" + (threadValue[nThreadNo].nConvertedLongFileNameBytes + threadValue[nThreadNo].byteWorkLongFileName.Length * JOIN_BUF_INIT_COUNT + 100000).ToString() + "バイト");
                                // Array.Resize allocates the larger array, copies the existing
                                // bytes and swaps the field's reference; stored positions are byte
                                // offsets, so they stay valid after the move.
                                Array.Resize(ref threadValue[nThreadNo].byteConvertedLongFileName, threadValue[nThreadNo].nConvertedLongFileNameBytes + threadValue[nThreadNo].byteWorkLongFileName.Length * JOIN_BUF_INIT_COUNT + 100000);
                            }

                            //変換後ロングファイル名登録
                            Array.Copy(threadValue[nThreadNo].byteWorkLongFileName, 0, threadValue[nThreadNo].byteConvertedLongFileName, threadValue[nThreadNo].nConvertedLongFileNameBytes, threadValue[nThreadNo].byteWorkLongFileName.Length);

                            // The length recorded is in bytes, two per UTF-16 code unit.
                            if (threadValue[nThreadNo].dicConvertedLongFileNameBytes.ContainsKey(threadValue[nThreadNo].nWorkValueIndex) == true)
                            {
                                common.clsLogger.WriteLog(common.LogLevel.ERROR, "ショートパスファイルリスト変換スレッド 変換後ロングファイル名バイト数リスト登録済エラー : " + threadValue[nThreadNo].nWorkValueIndex.ToString());
                            }
                            else
                            {
                                threadValue[nThreadNo].dicConvertedLongFileNameBytes.Add(threadValue[nThreadNo].nWorkValueIndex, threadValue[nThreadNo].byteWorkLongFileName.Length);
                            }

                            if (threadValue[nThreadNo].dicConvertedLongFileNamePos.ContainsKey(threadValue[nThreadNo].nWorkValueIndex) == true)
                            {
                                common.clsLogger.WriteLog(common.LogLevel.ERROR, "変換後ロングファイル名格納位置リスト登録済エラー : " + threadValue[nThreadNo].nWorkValueIndex.ToString());
                            }
                            else
                            {
                                // Must run before nConvertedLongFileNameBytes is advanced, because
                                // the counter's current value is this name's start. Example: with
                                // 14 bytes used, a 6-byte name is stored at offset 14 and the
                                // counter then becomes 20.
                                threadValue[nThreadNo].dicConvertedLongFileNamePos.Add(threadValue[nThreadNo].nWorkValueIndex, threadValue[nThreadNo].nConvertedLongFileNameBytes);
                            }

                            //変換後ファイル名格納位置
                            threadValue[nThreadNo].nConvertedLongFileNameBytes += threadValue[nThreadNo].byteWorkLongFileName.Length;
                        }
                        #endregion

                        #region 変換後ファイル名でのあいまい検索ファイル名及び拡張子の解析を行う。

                        //あいまい検索ファイル名登録
                        if (string.IsNullOrEmpty(threadValue[nThreadNo].sLongPath) == true)
                        {
                            // No long name was resolved for this entry, so nothing is recorded.
                        }
                        else if (Program.mftDatabase.ConvertFuzzyFileName(threadValue[nThreadNo].byteWorkLongFileName, 0, threadValue[nThreadNo].byteWorkLongFileName.Length, threadValue[nThreadNo].bExtensionFlag, 0, ref threadValue[nThreadNo].byteWorkFuzzyFileName, ref threadValue[nThreadNo].nWorkFuzzyFileNameBytes, ref threadValue[nThreadNo].nWorkFuzzyFileTitleBytes, ref threadValue[nThreadNo].nExtensionBytes, ref threadValue[nThreadNo].nWorkFuzzyFileName_FuzzyWritePos, ref threadValue[nThreadNo].nWorkFuzzyFileName_CharCode , ref threadValue[nThreadNo].nWorkFuzzyFileName_MultiFuzzyCodeBytes, ref threadValue[nThreadNo].sWorkFuzzyFileName_CheckMultiCode, ref threadValue[nThreadNo].nWorkFuzzyFileName_CheckCharPos, ref threadValue[nThreadNo].nWorkFuzzyFileName_SrcPos, ref threadValue[nThreadNo].nWorkFuzzyFileName_ConvertBytes) == false)
                        {
                            // ConvertFuzzyFileName reported failure; the long name stays
                            // registered but no fuzzy or extension entry is made, so this index
                            // appears in the long-name dictionaries only.
                            common.clsLogger.WriteLog(common.LogLevel.WARNING, "ショートパスファイルリスト変換スレッド 検索ファイル名取得エラー : " + dicJoinShortPathFile[threadValue[nThreadNo].nWorkValueIndex].nMftRecordNo.ToString() + "  " + threadValue[nThreadNo].sFileName);
                        }
                        else if (threadValue[nThreadNo].nWorkFuzzyFileNameBytes <= 0)
                        {
                            // Conversion succeeded but produced no bytes; logged as an error and
                            // nothing fuzzy is stored.
                            common.clsLogger.WriteLog(common.LogLevel.ERROR, "ショートパスファイルリスト変換スレッド 検索ファイル名0バイトエラー : " + dicJoinShortPathFile[threadValue[nThreadNo].nWorkValueIndex].nMftRecordNo.ToString() + "  " + threadValue[nThreadNo].sFileName);
                        }
                        else if (threadValue[nThreadNo].nWorkFuzzyFileTitleBytes > 0)
                        {
                            // Entered only with positive title bytes; a positive total with zero
                            // title bytes falls through every branch without a log line. Growth
                            // follows the same rule as the long-name buffer, using the fuzzy byte
                            // count in place of the name length.
                            if (threadValue[nThreadNo].byteFuzzyFileName.Length < threadValue[nThreadNo].nFuzzyFileNameBytes + threadValue[nThreadNo].nWorkFuzzyFileNameBytes)
                            {
                                common.clsLogger.WriteLog(common.LogLevel.DEBUG, "あいまい検索ファイル名バッファ拡張 : " + threadValue[nThreadNo].byteFuzzyFileName.Length.ToString() + "→" + (threadValue[nThreadNo].nFuzzyFileNameBytes + threadValue[nThreadNo].nWorkFuzzyFileNameBytes * JOIN_BUF_INIT_COUNT + 100000).ToString() + "バイト");
                                Array.Resize(ref threadValue[nThreadNo].byteFuzzyFileName, threadValue[nThreadNo].nFuzzyFileNameBytes + threadValue[nThreadNo].nWorkFuzzyFileNameBytes * JOIN_BUF_INIT_COUNT + 100000);
                            }

                            //あいまい検索ファイル名登録
                            Array.Copy(threadValue[nThreadNo].byteWorkFuzzyFileName, 0, threadValue[nThreadNo].byteFuzzyFileName, threadValue[nThreadNo].nFuzzyFileNameBytes, threadValue[nThreadNo].nWorkFuzzyFileNameBytes);

                            // The four dictionaries below share the same key; duplicates here are
                            // logged at DEBUG level, unlike the ERROR level of the long-name
                            // dictionaries, and the appended bytes are kept either way.
                            if (threadValue[nThreadNo].dicFuzzyFileNameBytes.ContainsKey(threadValue[nThreadNo].nWorkValueIndex) == true)
                            {
                                common.clsLogger.WriteLog(common.LogLevel.DEBUG, "あいまい検索ファイル名バイト数リスト登録済エラー : " + threadValue[nThreadNo].nWorkValueIndex.ToString());
                            }
                            else
                            {
                                threadValue[nThreadNo].dicFuzzyFileNameBytes.Add(threadValue[nThreadNo].nWorkValueIndex, threadValue[nThreadNo].nWorkFuzzyFileNameBytes);
                            }

                            if (threadValue[nThreadNo].dicFuzzyFileNamePos.ContainsKey(threadValue[nThreadNo].nWorkValueIndex) == true)
                            {
                                common.clsLogger.WriteLog(common.LogLevel.DEBUG, "あいまい検索ファイル名格納位置リスト登録済エラー : " + threadValue[nThreadNo].nWorkValueIndex.ToString());
                            }
                            else
                            {
                                // Start offset of this fuzzy name, taken before
                                // nFuzzyFileNameBytes is advanced at the end of the branch.
                                threadValue[nThreadNo].dicFuzzyFileNamePos.Add(threadValue[nThreadNo].nWorkValueIndex, threadValue[nThreadNo].nFuzzyFileNameBytes);
                            }

                            if (threadValue[nThreadNo].dicFuzzyFileTitleBytes.ContainsKey(threadValue[nThreadNo].nWorkValueIndex) == true)
                            {
                                common.clsLogger.WriteLog(common.LogLevel.DEBUG, "あいまい検索タイトルバイト数リスト登録済エラー : " + threadValue[nThreadNo].nWorkValueIndex.ToString());
                            }
                            else
                            {
                                threadValue[nThreadNo].dicFuzzyFileTitleBytes.Add(threadValue[nThreadNo].nWorkValueIndex, threadValue[nThreadNo].nWorkFuzzyFileTitleBytes);
                            }

                            if (threadValue[nThreadNo].dicExtensionBytes.ContainsKey(threadValue[nThreadNo].nWorkValueIndex) == true)
                            {
                                common.clsLogger.WriteLog(common.LogLevel.DEBUG, "拡張子バイト数リスト登録済エラー : " + threadValue[nThreadNo].nWorkValueIndex.ToString());
                            }
                            else
                            {
                                // Folders store 0 whatever nExtensionBytes came back as; files
                                // store the count from ConvertFuzzyFileName.
                                if (threadValue[nThreadNo].bExtensionFlag == false)
                                {
                                    threadValue[nThreadNo].dicExtensionBytes.Add(threadValue[nThreadNo].nWorkValueIndex, 0);
                                }
                                else
                                {
                                    threadValue[nThreadNo].dicExtensionBytes.Add(threadValue[nThreadNo].nWorkValueIndex, threadValue[nThreadNo].nExtensionBytes);
                                }
                            }

                            // Advances the used-byte counter by the copied length; the next fuzzy
                            // name is written from here.
                            threadValue[nThreadNo].nFuzzyFileNameBytes += threadValue[nThreadNo].nWorkFuzzyFileNameBytes;
                        }

                        #endregion
                    }

                    //次ショートパスファイルの変換を処理しに行きます！
                    threadValue[nThreadNo].nWorkValueIndex++;
                }

                // Reached when every key in the slice was visited, whether or not each one
                // produced output.
                return true;
            }
            catch (System.Threading.ThreadAbortException)
            {
                //バックグラウンド処理中断
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "ショートパスファイルリスト変換スレッド中断");
                // On .NET Framework the runtime raises ThreadAbortException again at the end of
                // this catch unless Thread.ResetAbort is called, so the log line is written but
                // the false result may not reach a caller.
                return false;
            }
            catch (Exception ex)
            {
                // Any other exception, including a key missing from dicJoinShortPathFile, ends the
                // slice here with false after logging the target method, exception text and
                // handler stack.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                common.clsLogger.WriteLog(common.LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }
        }
        #endregion
    }
}
