/*
 * Runs the background worker that builds and maintains the file-name search database from each
 * NTFS drive's MFT, and applies that drive's USN journal updates to the database. The worker first
 * checks the search service, then loops once per second. While the database is incomplete, each
 * pass loads one drive's MFT records into a per-drive result map. Once no drive is left to load,
 * the worker builds the sorted lists for all drives, frees the per-drive temporary data and turns
 * searching on. After that, each pass checks for a drive added or removed, or a setting change,
 * either of which restarts the build. Otherwise it asks one drive for its USN journal changes and
 * applies them to the folder and file sort lists. UpdateUsnJournal must record a drive's last USN
 * and journal ID before CheckMftUpdate can check that drive.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

using common;
using TorriLia;

using Microsoft.VisualBasic.Devices;

namespace TalsaRia
{
  /// <summary>
  /// フォルダ名、ファイル名[MFT関連処理]クラス
  /// </summary>
  public partial class clsMftControl
  {
    /// <summary>
    /// フォルダ構成データベースインデックス番号：ルートフォルダ
    /// </summary>
    public const int ROOT_FOLDER_INDEX = 5;

    /// <summary>
    /// MFTレコードバイト数
    /// </summary>
    private const int MFT_RECORD_SIZE = 1024;

    /// <summary>
    /// MFTジャーナルデータバイト数
    /// </summary>
    private const int MFT_JOURNAL_DATA_BYTES = 1048;

    /// <summary>
    /// ボリュームセクタサイズ
    /// </summary>
    private const int BPB_VOLUME_SECTOR_SIZE = 512 * 2;

    /// <summary>
    /// BPB オフセット位置：セクタバイト数
    /// </summary>
    private const int BPB_POS_SECTOR_BYTES = 0xB;

    /// <summary>
    /// BPB オフセット位置：クラスタ数（ボリュームセクタサイズ単位）
    /// </summary>
    private const int BPB_POS_CLUSTER_COUNT = 0xD;

    /// <summary>
    /// BPB オフセット位置：MFTレコードスタート位置
    /// </summary>
    private const int BPB_POS_MFT_RECORD_START_POS = 0x30;

    /// <summary>
    /// 最大バッファサイズ
    /// </summary>
    /// ※ MFT取得データ（PC環境にもよるが、C:ドライブで２百万レコード前後）
    /// ※ 結合文字検索など（クロスプロダクトになるため）
    /// ※ したがって、２ギガバイト以上のバッファを扱うのは禁止したい
    private const int MAX_BUFFER_SIZE = 1000000000;									// 1,000,000,000バイト

    /// <summary>
    /// 結合文字の検索バッファ初期件数
    /// </summary>
    /// 結合検索テキストあり時、結合文字出現数を蓄える件数。
    private const int JOIN_BUF_INIT_COUNT = 100;									// 400バイト

    /// <summary>
    /// 結合文字の検索バッファ初期バイト数
    /// </summary>
    private const int JOIN_BUF_BYTES = 10000000;						// 10,000,000バイト

    /// <summary>
    /// スレッド処理用Nグラム検索インデックスバッファ初期バイト数
    /// </summary>
    /// スレッド起動時、毎回保有データを蓄える件数を確保するが、
    /// 十分な件数（且つ、それ以降増加することもない）であるなら1,000,000バイトぐらいで良い。
    private const int THREAD_NGRAM_INDEX_BUF_INIT_BYTES = 1000000;					// 1,000,000バイト

    /// <summary>
    /// スレッド処理用検索対象名バッファ初期バイト数
    /// </summary>
    private const int THREAD_FILE_NAME_BUF_INIT_BYTES = 1000000;					// 1,000,000バイト

    /// <summary>
    /// スレッド処理用 MFTレコード件数分担割り当て件数
    /// </summary>
    private const int THREAD_ASSIGN_MFT_RECORD_COUNT = 5000;						// 1スレッドでの5,000件ごとに割り当てる

    /// <summary>
    /// 圧縮MFTレコードバッファ初期バイト数
    /// </summary>
    private const int COMPRESS_MFT_RECORD_BUF_BYTES = 1000;

    /// <summary>
    /// ファイル名Nグラムのバイト数限界
    /// </summary>
    private const int FILENAME_NGRAM_BYTES_LIMIT = 20;              // 20バイト

    /// <summary>
    /// 開始MFTレコード番号
    /// </summary>
    private const int START_RECORD_NO = 17;

    /// <summary>
    /// MFT群の何バイト目を更新させているか
    /// </summary>
    private const int FILE_NAME_POS_RECORD_BYTES = 6;

    /// <summary>
    /// スレッド処理用 MFTレコード番号リストバッファ初期バイト数
    /// </summary>
    /// スレッド起動時、毎回保有データを蓄える件数を確保するが、
    /// 十分な件数（且つ、それ以降増加することもない）であるなら10,000,000バイトほどで良い。
    private const int THREAD_MFT_RECORD_NO_LIST_BUF_INIT_BYTES = 10000000;          // 10,000,000バイト

    /// <summary>
    /// ドライブ付きファイル名位置レコードバイト数
    /// </summary>
    private const int FILE_NAME_DRIVE_POS_RECORD_BYTES = 12;

    /// <summary>
    /// 処理性能：最小値
    /// </summary>
    private const int PROC_PERFORMANCE_MIN = 50;

    /// <summary>
    /// 処理性能：最大値
    /// </summary>
    private const int PROC_PERFORMANCE_MAX = 75;

    /// <summary>
    /// ドライブNグラム・ファイル名Nグラム・拡張子リスト・MFTレコードNo位置のデータベースの種類数
    /// </summary>
    private const int MFT_FILE_DATABASE_TYPE_COUNT = 7;

    /// <summary>
    /// MFTファイルデータベース：登録種別：0:フォルダ名Nグラムインデックス
    /// </summary>
    private const int MFT_FILE_DATABASE_REGIST_TYPE_FOLDER_INDEX = 0;

    /// <summary>
    /// MFTファイルデータベース：登録種別：1:ファイル名Nグラムインデックス
    /// </summary>
    private const int MFT_FILE_DATABASE_REGIST_TYPE_FILE_NGRAM_INDEX = 1;

    /// <summary>
    /// MFTファイルデータベース：登録種別：2:拡張子リスト
    /// </summary>
    private const int MFT_FILE_DATABASE_REGIST_TYPE_EXTENTION_LIST = 2;

    /// <summary>
    /// MFTファイルデータベース：登録種別：3:複数ファイル名情報List
    /// </summary>
    private const int MFT_FILE_DATABASE_REGIST_TYPE_MULTIFILE_LIST = 3;

    /// <summary>
    /// MFTファイルデータベース：登録種別：4:MFTレコードNo位置リスト
    /// </summary>
    private const int MFT_FILE_DATABASE_REGIST_TYPE_MFT_RECORD_POS = 4;

    /// <summary>
    /// MFTファイルデータベース：登録種別：5:標準登録フォルダリスト
    /// </summary>
    private const int MFT_FILE_DATABASE_REGIST_TYPE_STD_FOLDER = 5;

    /// <summary>
    /// MFTファイルデータベース：登録種別：6:標準登録ファイルリスト
    /// </summary>
    private const int MFT_FILE_DATABASE_REGIST_TYPE_STD_FILE = 6;

    /// <summary>
    /// MFT取得リトライ回数
    /// </summary>
    private const int GET_MFT_RETRY_COUNT = 3;

    /// <summary>
    /// 更新情報取得リトライ回数
    /// </summary>
    private const int GET_UPDATE_RETRY_COUNT = 3;

    /// <summary>
    /// MFT取得バックグラウンドワーカー
    /// </summary>
    BackgroundWorker bgwReadMft = null;

    /// <summary>
    /// MFTエントリーサイズ
    /// </summary>
    private const int NTFS_FILE_RECORD_HEAD_BYTES = 12;

    /// <summary>
    /// MFTレコード取得バッファ
    /// </summary>
    Byte[] byteMftReadBuffer;

    /// <summary>
    /// MFT取得キャンセルフラグ
    /// </summary>
    private bool bCancelGetMft = false;

    /// <summary>
    /// 検索可能フラグ
    /// </summary>
    /// データベース作成完了で検索可能に。ドライブ追加削除発生しても検索は可能とする
    /// （取りあえずドライブ追加削除発生は、必ずデータベース再作成を行い、検索可能にする。）
    private bool bCanSearch = false;

    /// <summary>
    /// MFTドライブ情報リスト
    /// </summary>
    Dictionary<byte, clsMftDriveValue> dicMftDriveValue = null;

    /// <summary>
    /// FSCTL_GET_NTFS_VOLUME_DATAコマンド
    /// NTFS ボリュームデータの取得
    /// </summary>
    public const UInt32 FSCTL_GET_NTFS_VOLUME_DATA = 589924;

    /// <summary>
    /// FSCTL_GET_NTFS_FILE_RECORDコマンド
    /// ２つの＜ValueType＞から NTFS MFT ファイル レコードを取得
    /// </summary>
    public const UInt32 FSCTL_GET_NTFS_FILE_RECORD = 589928;

    /// <summary>
    /// FSCTL_CREATE_USN_JOURNALコマンド
    /// ボリュームへの USN ジャーナルの作成
    /// </summary>
    public const UInt32 FSCTL_CREATE_USN_JOURNAL = 590055;

    /// <summary>
    /// FSCTL_READ_USN_JOURNALコマンド
    /// 指定された USN ジャーナルからレコードを読み取る
    /// </summary>
    public const UInt32 FSCTL_READ_USN_JOURNAL = 590011;

    /// <summary>
    /// Control code FSCTL_QUERY_USN_JOURNAL, the Windows device I/O control command that queries
    /// the state of a volume's USN journal.
    /// </summary>
    public const UInt32 FSCTL_QUERY_USN_JOURNAL = 590068;

    /// <summary>
    /// コマンド「FSCTL_GET_NTFS_FILE_RECORD」用　入力データバイト数
    /// ※ 予備「INPUT_LEN」
    /// </summary>
    public const int NTFS_FILE_RECORD_INPUT_LEN = 8;

    /// <summary>
    /// コマンド「FSCTL_GET_NTFS_FILE_RECORD」用　出力データバイト数
    /// ※ 予備「OUTPUT_LEN」
    /// </summary>
    public const int NTFS_FILE_RECORD_OUTPUT_LEN = 8 + MFT_RECORD_SIZE;

    /// <summary>
    /// コマンド「FSCTL_READ_USN_JOURNAL」用　出力データバイト数
    /// ※ 予備「OUTPUT_LEN」
    /// </summary>
    public const int READ_USN_JOURNAL_DATA_OUTPUT_LEN = 32768 + 65;

    /// <summary>
    /// MFT取得検査済み[CheckGetMft]バックグラウンドワーカー起動時メソッド
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void bgwReadMft_DoWork(object sender, DoWorkEventArgs e)
    {
      // Any exception ends the worker after being logged. On that path no quit command is posted
      // to the window.
      try
      {
        // If sender is not a BackgroundWorker, worker is null, and the CancellationPending check
        // at the end of the first pass throws into the catch below.
        BackgroundWorker worker = (sender as BackgroundWorker);

        // データベース作成完了
        bool bCreateDatabaseComplate = false;
        // ドライブファイル構成情報取得完了日時
        DateTime dtGetMftDate = DateTime.Now;
        // MFT取得ドライブ
        byte byteMftLoadDrive = 0;
        // 全ドライブ処理済共有メモリ件数
        int nAllDriveSharedMemoryWaitCount = 0;
        // MFT更新受信ドライブ
        bool bMftUpdateSuccess = false;
        // MFT更新受信件数
        int nMftUpdateCount = 0;
        // MFT取得結果リスト（Nグラム登録なし／ファイル数0件ドライブの除く）
        SortedDictionary<byte, clsMftDatabase.clsGetMftDataValue> dicGetMftData = null;

        // Nothing is loaded until the search service check passes; the block below stops the
        // worker when the check fails.
        clsLogger.WriteLog(LogLevel.INFORMATION, "こだま検索サービス起動チェック開始");

        // こだま検索サービス起動チェック開始
        string sOutMessage = "";
        // If the service check fails, a message is shown only when the server is not already
        // exiting. The window titled talsaria is then sent command 99, and the worker
        // returns without loading anything.
        if (!clsControlDorviRa.CheckDorviRa(ref sOutMessage))
        {
          if (!Program.mainData.IsTalsaRiaExit())
          {
            // An empty message from the check means the service gave no text, so the generic
            // service error message is shown instead.
            if (string.IsNullOrEmpty(sOutMessage))
            {
              clsLogger.WriteLog(LogLevel.ERROR, "こだま検索サービス起動チェックエラーメッセージ「" + "こだま検索サービスでエラーが発生しました" + "」");
              MessageBox.Show(Program.messsageData.GetMessage("ERROR_SERVICE"), Program.messsageData.GetMessage("ERROR_MESSAGE_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
              clsLogger.WriteLog(LogLevel.ERROR, "こだま検索サービス通知メッセージ表示 : " + sOutMessage);
              MessageBox.Show(sOutMessage, Program.messsageData.GetMessage("ERROR_MESSAGE_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
          }
          clsLogger.WriteLog(LogLevel.DEBUG, "こだま検索サービス起動チェック : 常駐中断");
          // The window is looked up only by its title, and command 99 is posted to it, not sent,
          // so the worker does not wait for the window to handle it.
          IntPtr intptrWinHandle = clsWinAPI.FindWindowEx(IntPtr.Zero, IntPtr.Zero, null, "talsaria");
          clsWinAPI.PostMessage(intptrWinHandle, clsSearchDatabaseMessage.KODAMA_COMMAND_MESSAGE, 99, 0);
          return;
        }
        // The cancel flag is cleared here so that a cancel requested before start does not stop
        // the new run at once.
        clsLogger.WriteLog(LogLevel.INFORMATION, "こだま検索サービス起動チェック完了");
        // 中断フラグクリア
        bCancelGetMft = false;

        // MFT取得共有メモリ件数計算
        byte byteSharedMemroyCount = CalcSharedMemoryCount();
        // The count comes from CalcSharedMemoryCount and is passed to ReadDriveMftRecord for every
        // drive in this run; it is not recalculated inside the loop.
        clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ情報取得 共有メモリ件数=" + byteSharedMemroyCount.ToString() + "件");

        // The drive status list is prepared once before the loop, so the first pass can pick a
        // drive to load without a rebuild reset.
        Program.mainData.InitAllNtfsDriveStatus();
        
        // ドライブ追加削除発生フラグ
        bool bAddDelete = false;

        // The loop alternates between two phases: building the database until
        // bCreateDatabaseComplate is true, then polling for drive changes and MFT updates. Any
        // detected change sets bAddDelete and clears that flag to restart the build.
        while (!Program.mainData.IsTalsaRiaExit())
        {
          // データベース作成完了判定
          if (!bCreateDatabaseComplate)
          {
            // データベース再作成
            if (Program.mainData.GetUpdateSettingDate().CompareTo(dtGetMftDate) > 0)
            {
              // A setting saved after the last build start or finish, which is stored in
              // dtGetMftDate, forces a full rebuild on this pass.
              bAddDelete = true;
              clsLogger.WriteLog(LogLevel.DEBUG, "データベース作成 : 設定データ更新発生");
            }

            // On the first pass bAddDelete is false, so the database object is reused unless
            // settings changed. After a detected change the database, the record-count total and
            // any partly loaded drive results are all discarded.
            if (bAddDelete)
            {
              clsLogger.WriteLog(LogLevel.DEBUG, "データベース再作成");

              // MFTデータベース初期化
              InitMftDatabase();

              // 共有メモリ件数計算バッファ総量クリア
              nAllDriveSharedMemoryWaitCount = 0;

              // 検索対象ドライブレイアウト作成
              Program.mainData.RefreshSearchDriveList();
              // ドライブ状態管理リスト初期化
              Program.mainData.InitAllNtfsDriveStatus();
              // ドライブ情報取得中［一旦リスト内容クリア］
              if (dicGetMftData != null)
              {
                // Results from drives loaded before the change are dropped, so every drive is read
                // again.
                dicGetMftData.Clear();
                dicGetMftData = null;
              }

              // The reset is done once per detected change; later passes continue loading the
              // remaining drives.
              bAddDelete = false;

              // ドライブファイル構成情報取得完了日時更新（作成開始時のみ：作成中のドライブ追加／削除を検出するため）
              dtGetMftDate = DateTime.Now;
            }

            // 検索可能フラグをFalseにしておく
            bCanSearch = false;

            // MFT取得ドライブの取得を行う
            byteMftLoadDrive = Program.mainData.GetMftLoadDrive();
            // 255 means no drive is left to load, which moves the worker on to building the sort
            // lists. After each drive is loaded, GetTotalMemory(true) forces a full collection and
            // the memory used is logged before and after it.
            if (byteMftLoadDrive != (byte)255)
            {
              // ドライブ情報
              clsMftDatabase.clsGetMftDataValue clsGetMftDataValue = new clsMftDatabase.clsGetMftDataValue();
              clsGetMftDataValue.byteDriveID = byteMftLoadDrive;
              clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ情報取得開始 : " + clsDriveID.GetDriveLetter(byteMftLoadDrive));
              bool bResult = true;
              int nDriveMftRecordCount = 0;
              // bResult reports a service-level failure, which stops the worker. The return value
              // reports only whether this drive's read succeeded, so the two are handled
              // differently below.
              bool bReadDriveMftRecord = this.ReadDriveMftRecord(byteSharedMemroyCount, ref clsGetMftDataValue, ref bResult, ref nDriveMftRecordCount);
              // A read that succeeds but yields zero records is treated as a failed drive. bResult
              // stays true, so this only marks the drive as an error and does not stop the worker.
              if (bReadDriveMftRecord && clsGetMftDataValue.nDriveMftRecordCount <= 0)
              {
                clsLogger.WriteLog(LogLevel.WARNING, "レコード件数=0件 : " + clsDriveID.GetDriveLetter(byteMftLoadDrive));
                bReadDriveMftRecord = false;
              }
              if (!bReadDriveMftRecord)
              {
                // A false bResult stops the whole worker. The user is told once, command 99 is
                // posted to the window, and the loop is left with break.
                if (!bResult)
                {
                  clsLogger.WriteLog(LogLevel.ERROR, "ドライブ情報取得エラー : " + clsDriveID.GetDriveLetter(byteMftLoadDrive) + "  " + "こだま検索サービスでエラーが発生しました");

                  MessageBox.Show(Program.messsageData.GetMessage("ERROR_SERVICE"), Program.messsageData.GetMessage("ERROR_MESSAGE_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Error);

                  IntPtr intptrWinHandle = clsWinAPI.FindWindowEx(IntPtr.Zero, IntPtr.Zero, null, "talsaria");
                  clsWinAPI.PostMessage(intptrWinHandle, clsSearchDatabaseMessage.KODAMA_COMMAND_MESSAGE, 99, 0);
                  break;
                }
                // A drive-level failure marks only that drive as an error. GetMftLoadDrive is
                // expected not to return it again, so loading goes on with the other drives.
                clsLogger.WriteLog(LogLevel.WARNING, "ドライブ情報取得エラー : " + clsDriveID.GetDriveLetter(byteMftLoadDrive).Substring(0, 1) + "ドライブ MFT取得エラー");
                Program.mainData.SetErrorMftLoadDrive(byteMftLoadDrive);
              }
              else
              {
                if (dicGetMftData == null)
                {
                  dicGetMftData = new SortedDictionary<byte, clsMftDatabase.clsGetMftDataValue>();
                }
                // Any earlier result for the same drive is replaced, so the map holds one result
                // per drive ID.
                if (dicGetMftData.ContainsKey(byteMftLoadDrive))
                {
                  dicGetMftData.Remove(byteMftLoadDrive);
                }
                dicGetMftData.Add(byteMftLoadDrive, clsGetMftDataValue);

                // 共有メモリ件数計算
                nAllDriveSharedMemoryWaitCount += nDriveMftRecordCount;

                // The total kept in nAllDriveSharedMemoryWaitCount is the sum of each drive's
                // nDriveMftRecordCount output. It is later fed to UpdateSharedMemoryCount once all
                // drives are done.
                clsLogger.WriteLog(
                  LogLevel.DEBUG
                  , clsDriveID.GetDriveLetter(byteMftLoadDrive).Substring(0, 1) + "ドライブ読み込み完了 : " + string.Format("{0:#,0}", dicGetMftData[byteMftLoadDrive].nDriveMftRecordCount) + "件");
                clsLogger.WriteLog(LogLevel.DEBUG, clsDriveID.GetDriveLetter(byteMftLoadDrive).Substring(0, 1) + "ドライブ インデックス作成中");
                // The drive is marked as creating its index with progress 0; the sort lists
                // themselves are built after the last drive loads.
                Program.mainData.SetCreateIndex(byteMftLoadDrive, 0);
              }

              // ガベージコレクション実行
              clsLogger.WriteLog(LogLevel.INFORMATION, "ガベージコレクション実行（" + clsDriveID.GetDriveLetter(byteMftLoadDrive) + " MFT取得完了） " + "メモリ使用量:" + string.Format("{0:#,0}", GC.GetTotalMemory(false)) + "→" + string.Format("{0:#,0}", GC.GetTotalMemory(true)) + " byte");
            }
            else
            {
              // Reaching here with no loaded drives only logs a warning. The database is still
              // marked complete below, unless a drive change is detected.
              if (dicGetMftData == null || dicGetMftData.Count <= 0)
              {
                clsLogger.WriteLog(LogLevel.WARNING, "ドライブ情報なし");
              }
              else
              {
                // フォルダを昇順ソート
                if (!Program.mftDatabase.CreateAllDriveSortList(ref dicGetMftData))
                {
                  // If the sort lists cannot be built, every loaded drive is marked as an error
                  // and searching stays off. The cleanup below still runs.
                  clsLogger.WriteLog(LogLevel.ERROR, "ソートリスト作成エラー");
                  foreach (byte byteDriveID in dicGetMftData.Keys)
                  {
                    Program.mainData.SetErrorMftLoadDrive(byteDriveID);
                  }
                  // 処理継続できないのに、検索を行わせるわけには行かないのでcanSearchをfalseにしておく
                  bCanSearch = false;
                }
                else
                {
                  // The drive set is checked against dtGetMftDate, which is still the time the
                  // build started, so a drive inserted or removed during loading or sorting
                  // restarts the build.
                  if (IsAddDeleteDrive(dicGetMftData, dtGetMftDate))
                  {
                    clsLogger.WriteLog(LogLevel.DEBUG, "ソートリスト作成中にドライブ追加／削除発生");
                    bCreateDatabaseComplate = false;
                    bAddDelete = true;
                    // 検索対象ドライブ最大件数更新
                    Program.mainData.RefreshSearchDriveList();
                    // ドライブ状態管理リスト初期化
                    Program.mainData.InitAllNtfsDriveStatus();
                    // ドライブ情報取得中
                    dicGetMftData = null;
                    // continue skips the cancellation checks and the one-second sleep, so the
                    // rebuild reset runs on the very next pass.
                    continue;
                  }

                  // Drives are marked complete only after the sort lists for all drives succeed;
                  // only then are searching enabled and search readiness signalled.
                  foreach (byte byteDriveID in dicGetMftData.Keys)
                  {
                    Program.mainData.SetComplateMftLoadDrive(byteDriveID);
                  }
                  bCanSearch = true;
                  Program.mainData.SetSearchReady();
                }
                // The temporary per-drive data is released whether sorting succeeded or failed.
                // Only the built database in Program.mftDatabase is kept.
                foreach (byte byteDriveID in dicGetMftData.Keys)
                {
                  // 登録用のフォルダリスト解放
                  dicGetMftData[byteDriveID].byteFolderMftRecordNoList = null;
                  // 登録用のファイルリスト解放
                  dicGetMftData[byteDriveID].byteFileMftRecordNoList = null;

                  // テンポラリファイルの破棄
                  if (!string.IsNullOrEmpty(dicGetMftData[byteDriveID].sTemporaryFuzzyFileNamePath)
                  && File.Exists(dicGetMftData[byteDriveID].sTemporaryFuzzyFileNamePath))
                  {
                    // The temporary fuzzy-name file is deleted only when a path is set and the
                    // file still exists, so a missing file does not throw here.
                    clsLogger.WriteLog(LogLevel.INFORMATION, "あいまい検索ファイル名テンポラリファイル削除 : " + dicGetMftData[byteDriveID].sTemporaryFuzzyFileNamePath);
                    File.Delete(dicGetMftData[byteDriveID].sTemporaryFuzzyFileNamePath);
                  }
                  // 取得格納したフォルダ名／ファイル名＋ソートリストの位置を整理するためのデータを解放
                  dicGetMftData[byteDriveID].byteFuzzyFileNameBuf = null;
                  dicGetMftData[byteDriveID].byteFuzzyFileNamePosList = null;

                  // The head-count maps are cleared and then set to null, so a drive whose maps
                  // were never created is skipped without error.
                  if (dicGetMftData[byteDriveID].dicFuzzyFolderNameHeadCount != null)
                  {
                    dicGetMftData[byteDriveID].dicFuzzyFolderNameHeadCount.Clear();
                    dicGetMftData[byteDriveID].dicFuzzyFolderNameHeadCount = null;
                  }
                  if (dicGetMftData[byteDriveID].dicFuzzyFileNameHeadCount != null)
                  {
                    dicGetMftData[byteDriveID].dicFuzzyFileNameHeadCount.Clear();
                    dicGetMftData[byteDriveID].dicFuzzyFileNameHeadCount = null;
                  }
                }


                // 全ドライブ処理済共有メモリ件数計算
                UpdateSharedMemoryCount(nAllDriveSharedMemoryWaitCount);

                // ガベージコレクション実行
                clsLogger.WriteLog(LogLevel.INFORMATION, "ガベージコレクション実行（インデックス作成完了） " + "メモリ使用量:" + string.Format("{0:#,0}", GC.GetTotalMemory(false)) + "→" + string.Format("{0:#,0}", GC.GetTotalMemory(true)) + " byte");
              }

              // The result map is dropped in all cases, so a later rebuild starts with a new,
              // empty map.
              dicGetMftData = null;

              // ドライブ情報チェック
              // データベース作成中にドライブに変更がないか
              // ドライブ追加／削除発生
              if (Program.mainData.IsNtfsDriveAddRemove(dtGetMftDate))
              {
                // A drive change found after the build finished still discards the result. The
                // database is not marked complete, and the next pass rebuilds it.
                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ追加／削除発生（データベース作成中）");
                bCreateDatabaseComplate = false;
                bAddDelete = true;
                // 検索対象ドライブ最大件数更新
                Program.mainData.RefreshSearchDriveList();
                // ドライブ状態管理リスト初期化
                Program.mainData.InitAllNtfsDriveStatus();
                // As with the earlier restart, continue skips the cancel checks and the sleep.
                continue;
              }

              // データベース完成フラグセット
              bCreateDatabaseComplate = true;
              // dtGetMftDate now holds the finish time. Later drive-change and settings checks
              // compare against it, so only changes after completion trigger a rebuild.
              bAddDelete = false;
              // 完了時刻保存
              dtGetMftDate = DateTime.Now;

              clsLogger.WriteLog(LogLevel.DEBUG, "データベース作成完了");
            }
          }
          // ドライブ情報チェック
          else if (Program.mainData.IsRunSearch())
          {
            // While a search is running, neither drive changes nor MFT updates are checked; the
            // pass only logs this, then checks for cancellation and sleeps.
            clsLogger.WriteLog(LogLevel.INFORMATION, "ドライブ追加／削除、MFT更新チェック 一時停止（検索中）");
          }
          else
          {
            // ドライブ追加／削除発生
            // 設定更新
            if (Program.mainData.IsNtfsDriveAddRemove(dtGetMftDate) || Program.mainData.GetUpdateSettingDate().CompareTo(dtGetMftDate) > 0)
            {
              // In the completed state, either a drive change or a newer setting sends the loop
              // back to the build phase with a full reset.
              clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ追加／削除または設定データ更新発生");
              bCreateDatabaseComplate = false;
              bAddDelete = true;
              // 検索対象ドライブ最大件数更新
              Program.mainData.RefreshSearchDriveList();
              // ドライブ状態管理リスト初期化
              Program.mainData.InitAllNtfsDriveStatus();
              continue;
            }

            // 更新チェック
            byteMftLoadDrive = Program.mainData.GetMftUpdateCheckDrive();
            // As in the build phase, 255 means no drive is due for an update check on this pass.
            if (byteMftLoadDrive != (byte)255)
            {
              clsLogger.WriteLog(LogLevel.INFORMATION, "MFT更新チェック実行開始 : " + clsDriveID.GetDriveLetter(byteMftLoadDrive));
              // Three outcomes are possible. On true with success, the drive is marked complete
              // and its update count is recorded. On true without success, the error the service
              // reported is only logged. On false, the drive is marked as an error.
              if (CheckMftUpdate(byteMftLoadDrive, ref bMftUpdateSuccess, ref nMftUpdateCount))
              {
                if (bMftUpdateSuccess)
                {
                  Program.mainData.SetComplateMftLoadDrive(byteMftLoadDrive);
                  Program.mainData.SetMftUpdateCheckResult(byteMftLoadDrive, nMftUpdateCount);
                }
                else
                {
                  clsLogger.WriteLog(LogLevel.INFORMATION, "MFT更新チェック実行 : " + clsDriveID.GetDriveLetter(byteMftLoadDrive) + "  MFT更新エラー受信");
                }
              }
              else
              {
                Program.mainData.SetErrorMftLoadDrive(byteMftLoadDrive);
              }
              clsLogger.WriteLog(LogLevel.INFORMATION, "MFT更新チェック実行終了 : " + clsDriveID.GetDriveLetter(byteMftLoadDrive));
            }
          }

          // UIスレッドからバックグラウンド処理中止
          if (worker.CancellationPending)
          {
            // Cancellation is checked only at the end of a pass, so a drive load or update check
            // that is in progress finishes first.
            clsLogger.WriteLog(LogLevel.INFORMATION, "bgwReadMft_DoWorkバックグラウンド処理キャンセル");
            break;
          }

          // 検索画面フォルダ全取得から中断
          if (bCancelGetMft)
          {
            // bCancelGetMft is set by CancelGetMft from another thread; it is read here at most
            // once per pass.
            clsLogger.WriteLog(LogLevel.INFORMATION, "bgwReadMft_DoWorkMFT取得キャンセル");
            break;
          }

          // The one-second pause caps the work at one drive load or one update check per second.
          Thread.Sleep(1000);
        }
      }
      catch (Exception ex)
      {
        // A new StackTrace is captured, so the log shows both the exception's own trace and the
        // worker's current call stack.
        StackTrace objStackTrace = new StackTrace();
        clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + objStackTrace.ToString());
      }
    }

    /// <summary>
    /// MFTデータベース初期化
    /// </summary>
    private bool InitMftDatabase()
    {
      // The method always returns true unless an exception is thrown. Its result is not checked by
      // the caller in the worker loop.
      try
      {
        // ドライブ状態管理リスト初期化
        Program.mainData.InitAllNtfsDriveStatus();
        // The drive status is reset and drive changes are re-checked before the database object is
        // replaced, so the rebuild starts from the current drive set.
        Program.mainData.CheckDriveAddDelete();

        // The shared global database is replaced by an empty one. Until the rebuild finishes,
        // bCanSearch is false, so callers that check CanSearch do not search it.
        Program.mftDatabase = null;
        Program.mftDatabase = new clsMftDatabase();

        // Clearing the cancel flag here means a cancel requested before a rebuild reset has no
        // effect on the rebuild.
        bCancelGetMft = false;

        return true;
      }
      catch (Exception ex)
      {
        StackTrace objStackTrace = new StackTrace();
        clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + objStackTrace.ToString());
        return false;
      }
    }

    /// <summary>
    /// ドライブ追加／削除判定
    /// </summary>
    private bool IsAddDeleteDrive(SortedDictionary<byte, clsMftDatabase.clsGetMftDataValue> dicGetMftData, DateTime dtMftDataLoad)
    {
      // Returns true if the loaded drive set no longer matches the drives present now. An
      // exception is logged and returns false, which the caller treats as "no change".
      try
      {
        // The check based on the load timestamp comes first; the detailed per-drive comparison
        // below runs only if it finds no change.
        if (Program.mainData.IsNtfsDriveAddRemove(dtMftDataLoad))
        {
          clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ追加／削除判定 : データ取得完了日時 更新発生");
          return true;
        }

        // 現在登録されているドライブ
        DriveInfo[] driveInfo = DriveInfo.GetDrives();
        // IDs of every drive present now are collected, and the loop at the end checks loaded
        // drives against this list to find removed ones.
        List<byte> lstCheckDrive = new List<byte>();
        foreach (DriveInfo item in driveInfo)
        {
          // Each root name is upper-cased, trimmed and normalised before conversion, so the ID
          // matches the one used when the drive was loaded.
          string sDriveLetter = clsPrepareFolderPath.PreparePath(item.Name.ToUpper().Trim());
          byte byteCheckDrive = clsDriveID.GetDriveID(sDriveLetter);
          lstCheckDrive.Add(byteCheckDrive);

          // Only drives currently marked IGNORE_DRIVE are re-examined. A drive that was usable
          // when loaded and is still usable passes without further checks.
          if (DRIVE_STATUS.IGNORE_DRIVE == Program.mainData.GetDriveStatus(byteCheckDrive))
          {
            // ドライブ追加／削除判定 : 現在未登録／無効ドライブ
            clsLogger.WriteLog(LogLevel.INFORMATION, "ドライブ追加／削除判定 : 現在未登録／無効ドライブ " + sDriveLetter);

            // An ignored drive that is now usable counts as added, unless its data is already in
            // the loaded set.
            if (Program.mainData.CheckDriveStatus(item) != DRIVE_STATUS.IGNORE_DRIVE)
            {
              if (dicGetMftData.ContainsKey(byteCheckDrive))
              {
                continue;
              }

              // ドライブ情報リストに含まれていない
              // ドライブ追加判定 : 未登録ドライブ
              clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ追加／削除判定 : 未登録ドライブ(" + sDriveLetter + ")検出");
              return true;
            }
            else
            {
              // A drive that is still unusable but whose data was loaded counts as removed.
              if (dicGetMftData.ContainsKey(byteCheckDrive))
              {
                // 使用できるドライブが削除されていた場合
                // ドライブ追加／削除判定
                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ追加／削除判定 : 無効ドライブ(" + sDriveLetter + ")検出");
                return true;
              }
            }
          }
        }

        // 現在登録されているドライブが、登録中ドライブ情報に含まれていない場合
        foreach (byte byteDriveID in dicGetMftData.Keys)
        {
          // A loaded drive whose ID is not among the present drives counts as removed. The letter
          // is logged only when the ID still maps to a letter, so Substring never runs on an empty
          // string.
          if (!lstCheckDrive.Contains(byteDriveID))
          {
            if (!string.IsNullOrEmpty(clsDriveID.GetDriveLetter(byteDriveID)))
            {
              clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ追加／削除判定 : " + clsDriveID.GetDriveLetter(byteDriveID).Substring(0, 1) + "ドライブ削除検出");
            }
            clsLogger.WriteLog(LogLevel.INFORMATION, "ドライブ追加／削除判定 : 未登録ドライブID=" + byteDriveID.ToString());
            return true;
          }
        }

        return false;
      }
      catch (Exception ex)
      {
        StackTrace objStackTrace = new StackTrace();
        clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + objStackTrace.ToString());
        return false;
      }
    }

    /// <summary>
    /// 共有メモリ件数計算
    /// </summary>
    /// <returns></returns>
    private byte CalcSharedMemoryCount()
    {
      try
      {
        // The stored count is used unless half of the free physical memory cannot hold it.
        byte nSharedMemroyCount = Program.mainData.GetSharedMemoryCount();

        // Each unit is 80,000 × 1,024 = 81,920,000 bytes, so a stored count of 5 needs 409,600,000
        // bytes.
        UInt64 nSharedMemroyNeedMemSize = nSharedMemroyCount * (UInt64)80000 * (UInt64)1024;

        ComputerInfo cmpInfo = new ComputerInfo();
        // Only half of the free physical memory is treated as available for this purpose.
        UInt64 nSearchFreePhMemSize = cmpInfo.AvailablePhysicalMemory / 2;

        if (nSearchFreePhMemSize < nSharedMemroyNeedMemSize)
        {

          // Integer division floors the result, which is then clamped to 2..10. With 300,000,000
          // bytes usable: 300,000,000 / 81,920,000 = 3.66, floored to 3, which is within range, so
          // 3 is returned.
          UInt64 nSharedMemroyCount2 = nSearchFreePhMemSize / (UInt64)81920000;
          if (nSharedMemroyCount2 < 2)
            nSharedMemroyCount2 = 2;
          else if (nSharedMemroyCount2 > 10)
            nSharedMemroyCount2 = 10;

          // When memory is sufficient, the stored count is returned unclamped, so this path may
          // return a value outside 2..10.
          nSharedMemroyCount = (byte)nSharedMemroyCount2;
        }

        return nSharedMemroyCount;
      }
      catch (Exception ex)
      {
        StackTrace objStackTrace = new StackTrace();
        clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + objStackTrace.ToString());
        // On any exception the count falls back to 2, the lowest value the memory check can
        // return.
        return 2;
      }
    }

    /// <summary>
    /// 共有メモリ件数計算と更新
    /// </summary>
    /// <returns></returns>
    private bool UpdateSharedMemoryCount(int nAllDriveSharedMemoryWaitCount)
    {
      try
      {
        // This adjusts the count stored in the settings, not the value CalcSharedMemoryCount
        // computed for this run.
        byte byteSharedMemroyCount = Program.mainData.GetSharedMemoryCount();

        // An empty total means no drive loaded any records, so the stored count is reduced by one.
        if (nAllDriveSharedMemoryWaitCount <= 0)
          byteSharedMemroyCount -= 1;
        else
        {
          // Totals of 1 to 10 leave the count unchanged. Larger totals add total/10 in integer
          // division: a stored 4 with a total of 35 becomes 4 + 3 = 7.
          if (nAllDriveSharedMemoryWaitCount > 10)
          {
            // Math.Min keeps the sum within byte range before the cast; the result is then clamped
            // to 10 below anyway. A stored 4 with a total of 200 gives 24, which becomes 10.
            byteSharedMemroyCount = (byte)Math.Min(255, byteSharedMemroyCount + nAllDriveSharedMemoryWaitCount / 10);
          }
        }

        // The count saved is always between 2 and 10.
        if (byteSharedMemroyCount < 2)
        {
          byteSharedMemroyCount = 2;
        }
        else if (byteSharedMemroyCount > 10)
        {
          byteSharedMemroyCount = 10;
        }
        clsLogger.WriteLog(LogLevel.INFORMATION, "設定データ MFT取得共有メモリ件数更新 : " + byteSharedMemroyCount.ToString() + "件");
        Program.mainData.SetSharedMemoryCount(byteSharedMemroyCount);

        return true;
      }
      catch (Exception ex)
      {
        StackTrace objStackTrace = new StackTrace();
        clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + objStackTrace.ToString());
        return false;
      }
    }

    /// <summary>
    /// MFT取得処理中止
    /// </summary>
    public void CancelGetMft()
    {
      // The flag is only read at the end of each worker pass, so the worker stops at the next end
      // of a pass, not at once.
      this.bCancelGetMft = true;
    }

    /// <summary>
    /// true only between a successful sort-list build and the next rebuild pass; each build pass
    /// resets it to false.
    /// </summary>
    public bool CanSearch()
    {
      return bCanSearch;
    }

    /// <summary>
    /// 更新USN、ジャーナルID保持
    /// </summary>
    public bool UpdateUsnJournal(byte byteDriveID, long nUpdateLastUsn, UInt64 nUpdateUsnJournalID)
    {
      // The public wrapper delegates to UpdateUsnJournalFunction, which CheckMftUpdate also
      // reaches through this wrapper after a successful update.
      return this.UpdateUsnJournalFunction(byteDriveID, nUpdateLastUsn, nUpdateUsnJournalID);
    }

    /// <summary>
    /// 更新USN、ジャーナルID保持
    /// </summary>
    private bool UpdateUsnJournalFunction(byte byteDriveID, long nUpdateLastUsn, UInt64 nUpdateUsnJournalID)
    {
      try
      {
        // The drive map is created on first use, so CheckMftUpdate finds no drives until this
        // method has been called at least once.
        if (dicMftDriveValue == null)
        {
          dicMftDriveValue = new Dictionary<byte, clsMftDriveValue>();
        }
        // The first call for a drive adds an entry; later calls overwrite that entry's USN and
        // journal ID, so there is one entry per drive ID.
        if (!this.dicMftDriveValue.ContainsKey(byteDriveID))
        {
          clsMftDriveValue clsMftDriveValue = new clsMftDriveValue();
          clsMftDriveValue.byteDriveID = byteDriveID;
          clsMftDriveValue.nLastUsn = nUpdateLastUsn;
          clsMftDriveValue.nUsnJournalID = nUpdateUsnJournalID;
          this.dicMftDriveValue.Add(byteDriveID, clsMftDriveValue);
        }
        else
        {
          this.dicMftDriveValue[byteDriveID].nLastUsn = nUpdateLastUsn;
          this.dicMftDriveValue[byteDriveID].nUsnJournalID = nUpdateUsnJournalID;
        }

        return true;
      }
      catch (Exception ex)
      {
        StackTrace objStackTrace = new StackTrace();
        clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + objStackTrace.ToString());
        return false;
      }
    }

    /// <summary>
    /// MFT更新チェック実行処理（1ドライブ分）
    /// </summary>
    private bool CheckMftUpdate(byte byteDriveID, ref bool bMftUpdateSuccess, ref int nMftUpdateCount)
    {
      try
      {
        // MFT更新チェック結果
        bMftUpdateSuccess = false;
        // MFT更新件数
        nMftUpdateCount = 0;

        // A drive with no stored USN cannot be checked; returning false makes the worker mark it
        // as an error.
        if (this.dicMftDriveValue == null || !this.dicMftDriveValue.ContainsKey(byteDriveID))
        {
          // MFT更新チェック ドライブ情報未登録
          clsLogger.WriteLog(LogLevel.INFORMATION, "MFT更新チェック ドライブ情報未登録 : " + byteDriveID.ToString());
          return false;
        }

        long nUpdateLastUsn = 0;
        UInt64 nUpdateUsnJournalID = 0;
        int nErrorCode = 0;
        int nReadAllBytes = 0;
        // The journal is read from the stored last USN and journal ID. The shared buffer is passed
        // by ref, so the call can supply or replace it; nReadAllBytes gives the count of valid
        // bytes in it.
        if (!GetServiceMftUpdate(byteDriveID, this.dicMftDriveValue[byteDriveID].nLastUsn, this.dicMftDriveValue[byteDriveID].nUsnJournalID, ref bMftUpdateSuccess, ref nUpdateLastUsn, ref nUpdateUsnJournalID, ref nErrorCode, ref this.byteMftReadBuffer, ref nReadAllBytes, ref nMftUpdateCount))
        {
          // 更新情報取得エラー
          clsLogger.WriteLog(LogLevel.ERROR, "更新情報取得エラー : " + clsDriveID.GetDriveLetter(byteDriveID));
          return false;
        }
        // An error the service reported for this check returns true with bMftUpdateSuccess false,
        // so the caller neither marks the drive complete nor as an error.
        if (!bMftUpdateSuccess)
        {
          // MFT更新エラー
          clsLogger.WriteLog(LogLevel.INFORMATION, "MFT更新エラー発生 : " + clsDriveID.GetDriveLetter(byteDriveID));
          return true;
        }

        // No change is assumed when the returned USN equals the stored one or no bytes came back;
        // the stored USN is left as it is.
        if (nUpdateLastUsn == this.dicMftDriveValue[byteDriveID].nLastUsn || nReadAllBytes <= 0)
        {
          // 更新発生なし
          clsLogger.WriteLog(LogLevel.INFORMATION, "MFT更新なし : " + clsDriveID.GetDriveLetter(byteDriveID));
          return true;
        }

        // This mark is cleared only by ResetLastMftUpdate at the end of a successful apply. Every
        // early false return below leaves it set.
        Program.mainData.SetLastMftUpdate();

        clsLogger.WriteLog(
          LogLevel.INFORMATION
          , clsDriveID.GetDriveLetter(byteDriveID).Substring(0, 1) + "ドライブ 更新受信 : USN=0x" + string.Format("{0, 8:X8}", dicMftDriveValue[byteDriveID].nLastUsn) + "～0x" + string.Format("{0, 8:X8}", nUpdateLastUsn));

        // ファイル検索リストに更新が必要なファイルがあった場合
        List<clsMftDatabase.clsUpdateSortListValue> lstUpdateSortListFolder = new List<clsMftDatabase.clsUpdateSortListValue>();
        List<clsMftDatabase.clsUpdateSortListValue> lstUpdateSortListFile = new List<clsMftDatabase.clsUpdateSortListValue>();
        Dictionary<UInt64, List<clsMftDatabase.clsUpdateMultiFileValue>> dicUpdateMultiFile = new Dictionary<UInt64, List<clsMftDatabase.clsUpdateMultiFileValue>>();
        // Parsing starts at byte 16; the first 16 bytes of the buffer are not walked as journal
        // records.
        int nReadBytes = 16;

        int nCount = 0;
        // UpdateMftJournalData reports each record's length through nReadRecordBytes, and the
        // offset moves forward by that length. A record that fails to apply is only logged and
        // skipped.
        while (nReadBytes < nReadAllBytes)
        {
          // 読み込みバイト数
          int nReadRecordBytes = 0;
          // 更新MFT反映
          if (!UpdateMftJournalData(
            byteDriveID, this.byteMftReadBuffer, nReadBytes, ref nReadRecordBytes
            , ref lstUpdateSortListFolder, ref lstUpdateSortListFile, ref dicUpdateMultiFile))
          {
            // ドライブ更新チェック 更新MFTレコードDB反映エラー : 取得位置
            clsLogger.WriteLog(LogLevel.WARNING, "MFT更新チェック 更新MFTレコードDB反映エラー : " + "取得位置=" + nReadBytes.ToString() + "バイト目");
          }
          // A length of zero or less would never move the offset forward, so the loop stops here
          // to avoid spinning on the same position.
          if (nReadRecordBytes <= 0)
          {
            // ドライブ更新チェック 更新MFTレコードDB反映 読み込みバイト数不正エラー : 取得位置

            clsLogger.WriteLog(
              LogLevel.ERROR
              , "MFT更新チェック 更新MFTレコードDB反映 読み込みバイト数不正エラー : " + "取得位置=" + nReadBytes.ToString() + "バイト目  " + "読み込みバイト数=" + nReadRecordBytes.ToString() + "バイト");
            break;
          }

          // Each record that is read counts toward nCount, whether or not it applied.
          nReadBytes += nReadRecordBytes;
          nCount++;
          // ドライブ更新チェック　更新MFTレコードDB反映 読み込み件数オーバー : 受信件数
          if (nCount > nMftUpdateCount)
          {
            // Reading more records than the service reported is only logged; parsing continues
            // until the end of the buffer.
            clsLogger.WriteLog(LogLevel.WARNING, "MFT更新チェック 更新MFTレコードDB反映 読み込み件数オーバー : " + "受信件数=" + nMftUpdateCount.ToString() + "件");
          }
        }

        clsLogger.WriteLog(
          LogLevel.INFORMATION
          , clsDriveID.GetDriveLetter(byteDriveID).Substring(0, 1) + "ドライブ更新発生 更新件数=" + nMftUpdateCount.ToString() + "件 USN=0x" + string.Format("{0, 8:X8}", dicMftDriveValue[byteDriveID].nLastUsn) + "～0x" + string.Format("{0, 8:X8}", nUpdateLastUsn));

        // 移動で受け取ったMFTレコード番号のフォルダの親フォルダパスを更新
        foreach (clsMftDatabase.clsUpdateSortListValue clsUpdateSortListItem in lstUpdateSortListFolder)
        {
          // Parent paths are refreshed only for folders whose parent changed, that is new or moved
          // folders; renames under the same parent skip this step.
          if (clsUpdateSortListItem.nParentMftRecordNo != clsUpdateSortListItem.nBeforeParentMftRecordNo)
          {
            clsLogger.WriteLog(LogLevel.INFORMATION, "MFT更新チェック 新規登録／移動フォルダの親フォルダパスリスト更新 : " + clsUpdateSortListItem.nMftRecordNo.ToString() + "  " + clsUpdateSortListItem.nBeforeParentMftRecordNo.ToString() + "→" + clsUpdateSortListItem.nParentMftRecordNo.ToString());
            if (!Program.mftDatabase.SetParentFolderPath(clsUpdateSortListItem.byteDriveID, clsUpdateSortListItem.nMftRecordNo))
            {
              clsLogger.WriteLog(LogLevel.WARNING, "ドライブ更新チェック 親フォルダパスレコード番号リスト更新エラー : " + clsUpdateSortListItem.nMftRecordNo.ToString());
            }
          }

          clsLogger.WriteLog(LogLevel.INFORMATION, "MFT更新結果フォルダ : " + clsUpdateSortListItem.nMftRecordNo.ToString() + " : " + Program.mftDatabase.GetFolderPath(clsUpdateSortListItem.byteDriveID, clsUpdateSortListItem.nMftRecordNo));
        }

        // The order matters. Folders are applied first, then the multi-name updates, which can add
        // entries to lstUpdateSortListFile through its ref argument, and the file sort list last,
        // so those added entries are included.
        if (lstUpdateSortListFolder != null && lstUpdateSortListFolder.Count > 0)
        {
          if (!Program.mftDatabase.UpdateSortFolderList(lstUpdateSortListFolder))
          {
            // ドライブ更新チェック ソートリスト更新対象フォルダリスト反映エラー
            clsLogger.WriteLog(LogLevel.ERROR, "MFT更新チェック ソートリスト更新対象フォルダリスト反映エラー");
            return false;
          }
        }

        // A failure in the multi-name updates is only a warning; the file list is still applied.
        if (dicUpdateMultiFile != null && dicUpdateMultiFile.Count > 0)
        {
          if (!Program.mftDatabase.UpdateMultiFileList(dicUpdateMultiFile, ref lstUpdateSortListFile))
          {
            // ドライブ更新チェック 複数ファイル名更新情報リスト反映エラー
            clsLogger.WriteLog(LogLevel.WARNING, "MFT更新チェック 複数ファイル名更新情報リスト反映エラー");
          }
        }


        // A failure in the folder or file sort-list update returns false before the USN is saved.
        // The next check therefore asks again from the old USN, and the caller marks the drive as
        // an error.
        if (lstUpdateSortListFile != null && lstUpdateSortListFile.Count > 0)
        {
          if (!Program.mftDatabase.UpdateSortFileList(lstUpdateSortListFile))
          {
            // ドライブ更新チェック ソートリスト更新対象ファイルリスト反映エラー
            clsLogger.WriteLog(LogLevel.ERROR, "MFT更新チェック ソートリスト更新対象ファイルリスト反映エラー");
            return false;
          }
        }

        // The lists are cleared before the stored USN is advanced; the data they held has already
        // been written to the database.
        if (lstUpdateSortListFolder != null)
        {
          lstUpdateSortListFolder.Clear();
          lstUpdateSortListFolder = null;
        }
        if (lstUpdateSortListFile != null)
        {
          lstUpdateSortListFile.Clear();
          lstUpdateSortListFile = null;
        }

        // USN更新、ジャーナルID情報ファイル更新
        if (!UpdateUsnJournal(byteDriveID, nUpdateLastUsn, nUpdateUsnJournalID))
        {
          // ドライブ更新チェック USN更新、ジャーナルID情報ファイル更新エラー
          clsLogger.WriteLog(LogLevel.ERROR, "最終USN／USNジャーナル更新エラー : " + clsDriveID.GetDriveLetter(byteDriveID) + "  最終USN=" + nUpdateLastUsn.ToString() + "  USNジャーナル=" + nUpdateUsnJournalID.ToString());
          return false;
        }

        // This is reached only after every step succeeded and the new USN and journal ID were
        // stored.
        Program.mainData.ResetLastMftUpdate();

        return true;
      }
      catch (Exception ex)
      {
        StackTrace objStackTrace = new StackTrace();
        clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + objStackTrace.ToString());
        // An exception returns false without saving the USN, so the same range is requested again
        // on the next check of this drive.
        return false;
      }
    }

  }
}
