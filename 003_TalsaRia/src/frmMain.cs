/*
 * Runs the resident server as an invisible, zero-size tool window. Its load handler creates the
 * shared Program objects in a fixed order, then starts a one-second timer and the
 * notification-area icon with its menu. Each timer tick serves IPC requests and shows or hides the
 * drive status window. Tick counters also trigger drive add/remove checks, cache clears every ten
 * minutes and hourly housekeeping. Menu clicks and a custom window message both lead to opening
 * the search window or closing the form, and closing saves data, stops the timer and calls
 * SetTalsaRiaExit. A static copy of the icon lets static callers show balloon messages once
 * InitTaskBar has run.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TorriLia;
using common;
using System.Diagnostics;
using System.Security.Cryptography;

namespace TalsaRia
{
    public partial class frmMain : Form
    {
        // タスクバー常駐用
        private const int BALLOON_TIME = 10000;    // 10秒間表示
        /// <summary>
        /// Static copy of the designer's TaskBarIcon, set in InitTaskBar, so the static
        /// ShowTaskBarMessage methods can reach it; until then it is null and balloon requests are
        /// dropped without error.
        /// </summary>
        private static NotifyIcon MainTaskBarIcon;

        // タスクバーメニュー項目ID定義
        private enum TASKBAR_FUNCTION_ID
        {
            /// <summary>
            /// These values are stored as boxed uint in each menu item's Tag and cast back in
            /// TaskBarMenuExec, so member order defines the IDs, SEARCH = 0 through EXIT = 4.
            /// </summary>
            SEARCH,
            SETTING,
            DRIVE_INFO,
            ABOUT,
            EXIT
        }

        // バルーンアイコン種別
        public enum BALLOON_ICON_TYPE
        {
            /// <summary>
            /// Mapped one-to-one onto ToolTipIcon in ShowTaskBarMessage; NONE and any value not
            /// listed there become ToolTipIcon.None.
            /// </summary>
            NONE,
            INFO,
            WARNING,
            ERROR
        }

        // タスクバー初期化
        private void InitTaskBar()
        {
            try
            {
                clsLogger.WriteLog(LogLevel.INFORMATION, "タスクバー初期化開始");

                // アイコン設定
                TaskBarIcon.Icon = MainResource.kodama;
                MainTaskBarIcon = TaskBarIcon;

                // ツールヒント設定
                var version = (Assembly.GetExecutingAssembly().GetName().Version.Major
                              + (double)Assembly.GetExecutingAssembly().GetName().Version.Minor / 10
                              + (double)Assembly.GetExecutingAssembly().GetName().Version.Build / 100
                               );

                // The version is Major + Minor/10 + Build/100, printed with two decimals: 1.2.3
                // gives 1 + 0.2 + 0.03 = "1.23", while a two-digit part carries over, so 1.12.0
                // gives 2.20.
                TaskBarIcon.Text = Program.messsageData.GetMessage("TEXT_PROGRAM_TITLE") + " Ver." + version.ToString("#0.00");

                // Menu text comes from Program.messsageData, so the message file must already be
                // loaded; frmMain_Load loads it before calling InitTaskBar.
                InitTaskBarMenu();

                clsLogger.WriteLog(LogLevel.INFORMATION, "タスクバー初期化完了");

            } catch (Exception ex)
            {
                // The exception text and the current stack trace are logged and the exception is
                // swallowed, so the caller carries on; every handler in this form ends the same
                // way.
                var st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        /// <summary>
        /// タスクバーアイコンのメニューを作成する
        /// </summary>
        private void InitTaskBarMenu()
        {
            try
            {
                // メニューのクリア
                TaskBarMenuStrip.Items.Clear();

                // Overrides the designer's 24x24 image size; because Items.Clear runs first,
                // calling this method again rebuilds the menu instead of appending duplicate
                // items.
                TaskBarMenuStrip.ImageScalingSize = new Size(16, 16);

                // 検索ウィンドウを開く
                var oMenuItem1 = new ToolStripMenuItem();
                oMenuItem1.Text = Program.messsageData.GetMessage("TASKBAR_MENU_SEARCH_WINDOW_OPEN");
                // Tag must hold a uint, not the enum, because TaskBarMenuItemProc unboxes it with
                // a (uint) cast; a boxed enum would throw InvalidCastException there, which would
                // only be logged.
                oMenuItem1.Tag = (uint)TASKBAR_FUNCTION_ID.SEARCH;
                oMenuItem1.Click += new EventHandler(this.TaskBarMenuItemProc);
                TaskBarMenuStrip.Items.Add(oMenuItem1);

                // A "-" text makes the ToolStrip create a separator; it has no Tag and no Click
                // handler, so it never reaches TaskBarMenuItemProc.
                TaskBarMenuStrip.Items.Add("-");

                // 設定ダイアログ
                var oMenuItem2 = new ToolStripMenuItem();
                oMenuItem2.Text = Program.messsageData.GetMessage("TASKBAR_MENU_SETTING_DIALOG");
                oMenuItem2.Tag = (uint)TASKBAR_FUNCTION_ID.SETTING;
                oMenuItem2.Click += new EventHandler(this.TaskBarMenuItemProc);
                TaskBarMenuStrip.Items.Add(oMenuItem2);

                // ドライブ情報を開く
                var oMenuItem3 = new ToolStripMenuItem();
                oMenuItem3.Text = Program.messsageData.GetMessage("TASKBAR_MENU_DRIVE_INFO_OPEN");
                oMenuItem3.Tag = (uint)TASKBAR_FUNCTION_ID.DRIVE_INFO;
                oMenuItem3.Click += new EventHandler(this.TaskBarMenuItemProc);
                TaskBarMenuStrip.Items.Add(oMenuItem3);

                TaskBarMenuStrip.Items.Add("-");

                // バージョン情報ダイアログ
                var oMenuItem4 = new ToolStripMenuItem();
                oMenuItem4.Text = Program.messsageData.GetMessage("TASKBAR_MENU_ABOUT_DIALOG");
                oMenuItem4.Tag = (uint)TASKBAR_FUNCTION_ID.ABOUT;
                oMenuItem4.Click += new EventHandler(this.TaskBarMenuItemProc);
                TaskBarMenuStrip.Items.Add(oMenuItem4);

                TaskBarMenuStrip.Items.Add("-");

                // 終了
                var oMenuItem5 = new ToolStripMenuItem();
                oMenuItem5.Text = Program.messsageData.GetMessage("TASKBAR_MENU_EXIT");
                oMenuItem5.Tag = (uint)TASKBAR_FUNCTION_ID.EXIT;
                oMenuItem5.Click += new EventHandler(this.TaskBarMenuItemProc);
                TaskBarMenuStrip.Items.Add(oMenuItem5);

            }
            catch (Exception ex)
            {
                var st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }

        }

        /// <summary>
        /// タスクバーアイコンのメニューが選択された
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TaskBarMenuItemProc(object sender, EventArgs e)
        {
            try
            {
                // Items without a Tag are ignored; the cast of sender assumes only ToolStripItem
                // instances are wired to this handler.
                if (((ToolStripItem)sender).Tag != null)
                {
                    TaskBarMenuExec((uint)((ToolStripItem)sender).Tag);
                }
            }
            catch (Exception ex)
            {
                var st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        /// <summary>
        /// タスクバーのメニューを実行
        /// </summary>
        /// <param name="nFunctionID"></param>
        /// <returns></returns>
        private bool TaskBarMenuExec(uint nFunctionID)
        {
            try
            {
                // An ID that matches no case does nothing and still returns true; false is
                // returned only when an action throws.
                switch ((TASKBAR_FUNCTION_ID)nFunctionID)
                {
                    // 検索ウィンドウを開く
                    case TASKBAR_FUNCTION_ID.SEARCH:
                        frmSearchWindow.Instance().Show();
                        break;

                    // 設定ダイアログ
                    case TASKBAR_FUNCTION_ID.SETTING:
                        frmSettingDailog.Instance().Show();
                        break;

                    // ドライブ情報を開く
                    case TASKBAR_FUNCTION_ID.DRIVE_INFO:
                        // Program.driveStatusForm is created in frmMain_Load before the menu
                        // exists; the check skips the action if it was never created, for example
                        // because Load threw first.
                        if (Program.driveStatusForm != null)
                        {
                            Program.driveStatusForm.OpenDriveStatusForm();
                        }
                        break;

                    // バージョン情報ダイアログ
                    case TASKBAR_FUNCTION_ID.ABOUT:
                        frmAboutDialog.Instance().Show();
                        break;

                    // 終了
                    case TASKBAR_FUNCTION_ID.EXIT:
                        clsLogger.WriteLog(LogLevel.INFORMATION, "こだま検索サーバ終了処理実行");
                        // The search window is closed only when it is currently shown, and before
                        // this form closes.
                        if(frmSearchWindow.IsShow() == true )
                        {
                            frmSearchWindow.Instance().Close();
                        }
                        // Closing raises FormClosing, which saves data, then FormClosed, which
                        // stops the timer and calls SetTalsaRiaExit.
                        this.Close();
                        break;
                }
                return true;

            } catch (Exception ex)
            {
                var st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// タスクバーバルーンメッセージ表示(デバッグ時のみ)
        /// </summary>
        /// <param name="sMessage"></param>
        /// <param name="eIcon"></param>
        [Conditional("DEBUG")]
        public static void ShowTaskBarMessageDebug(BALLOON_ICON_TYPE balloonIconType, string sMessage, string sTitle)
        {
            // Calls to this method are dropped unless the DEBUG symbol is defined, so only debug
            // builds show these balloons.
            ShowTaskBarMessage(balloonIconType, sMessage, "");
        }


        /// <summary>
        /// タスクバーバルーンメッセージ表示
        /// </summary>
        /// <param name="sMessage"></param>
        /// <param name="eIcon"></param>
        public static void ShowTaskBarMessage(BALLOON_ICON_TYPE balloonIconType, string sMessage)
        {
            // An empty title leaves the icon's previous BalloonTipTitle in place, because the
            // three-argument overload sets the title only when it is non-empty.
            ShowTaskBarMessage(balloonIconType, sMessage, "");
        }

        /// <summary>
        /// タスクバーバルーンメッセージ表示
        /// </summary>
        /// <param name="sMessage"></param>
        /// <param name="eIcon"></param>
        /// <param name="sTitle"></param>
        public static void ShowTaskBarMessage(BALLOON_ICON_TYPE balloonIconType, string sMessage, string sTitle)
        {
            try
            {
                // Returns early until InitTaskBar has run, so early calls show nothing and raise
                // no error.
                if (MainTaskBarIcon == null) return;

                if (!string.IsNullOrEmpty(sTitle)) MainTaskBarIcon.BalloonTipTitle = sTitle;

                MainTaskBarIcon.BalloonTipText = sMessage;

                switch (balloonIconType)
                {
                    case BALLOON_ICON_TYPE.INFO:
                        MainTaskBarIcon.BalloonTipIcon = ToolTipIcon.Info;
                        break;

                    case BALLOON_ICON_TYPE.WARNING:
                        MainTaskBarIcon.BalloonTipIcon = ToolTipIcon.Warning;
                        break;

                    case BALLOON_ICON_TYPE.ERROR:
                        MainTaskBarIcon.BalloonTipIcon = ToolTipIcon.Error;
                        break;

                    default:
                        MainTaskBarIcon.BalloonTipIcon = ToolTipIcon.None;
                        break;
                }

                // Shows the balloon with BALLOON_TIME, 10000 ms; the text, title and icon set
                // above stay on the shared icon and carry into later calls.
                MainTaskBarIcon.ShowBalloonTip(BALLOON_TIME);

            } catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + st.ToString());

            }
        }

        #region "定数宣言"

        /// <summary>
        /// ドライブ追加／削除判定実行間隔(秒)
        /// </summary>
        private const int INTERVAL_DRIVE_ADD_DELETE = 10;

        /// <summary>
        /// 10分間隔処理実行間隔(秒)
        /// </summary>
        private const int INTERVAL_10_MINUTE = 60 * 10;

        /// <summary>
        /// 1時間間隔処理実行間隔(秒)
        /// </summary>
        private const int INTERVAL_HOUR = 60 * 60;

        #endregion

        #region "private変数宣言"

        /// <summary>
        /// ドライブ情報自動更新判定実行間隔カウンター
        /// </summary>
        private int nCounterDriveAddDelete = 0;

        /// <summary>
        /// 10分定期処理実行間隔カウンター
        /// </summary>
        private int nCounter10Minute = 0;

        /// <summary>
        /// 1時間定期処理実行間隔カウンター
        /// </summary>
        private int nCounterHour = 0;

        /// <summary>
        /// ドライブ定期更新前回保存日時(初期値：起動日時)
        /// </summary>
        private DateTime dtBeforeDatabaseRefresh = DateTime.Now;

        /// <summary>
        /// ドライブ情報検出データベース実行前回保存日時(初期値：起動日時)
        /// </summary>
        private DateTime dtBeforeCheckDriveAddDelete = DateTime.Now;

        /// <summary>
        /// 検索ウィンドウ開起動時表示フラグ
        /// </summary>
        private bool bArgSearchWindowOpenFlag = false;
        #endregion

        /// <summary>
        /// 1秒タイマー
        /// 
        /// 1秒ごとに処理を実行する
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timerMain_Tick(object sender, EventArgs e)
        {
            // Each tick first serves pending IPC requests, then matches the drive status window to
            // the drive states, then advances three counters. Because timerMain fires every 1000
            // ms, the limits 10, 600 and 3600 are counted in seconds.
            try
            {

                // IPCメッセージ受信処理
                Program.terminalServer.RecvRequestIpcProc();

                // ドライブステータスウィンドウ表示／非表示判定処理
                if (Program.mainData.IsDriveStatusFormUpdate() == true)
                {
                    // 少なくともどれかひとつのドライブがステータス変更済みの場合ドライブステータス表示
                    Program.driveStatusForm.ShowDriveStatusForm();

                } else
                {
                    // 全ドライブステータスが変更未の場合、ドライブステータスを非表示
                    Program.driveStatusForm.HideDriveStatusForm(true);
                }


                // The check runs once the counter reaches 10. It also runs on every tick while
                // IsMftLoading is true, and as soon as the settings update date is later than the
                // last check. Each run resets the counter and stamps dtBeforeCheckDriveAddDelete
                // with the current time, so a settings change triggers a single immediate check.
                nCounterDriveAddDelete += 1;

                // ドライブ追加／削除判定実行間隔経過後、MFTデータベース作成中(起動終了後)、
                // または検索対象抽出設定値に変更があった場合
                if ((nCounterDriveAddDelete >= INTERVAL_DRIVE_ADD_DELETE) || Program.mainData.IsMftLoading() == true
                    || Program.mainData.GetUpdateSettingDate().CompareTo(dtBeforeCheckDriveAddDelete) > 0)
                {
                    clsLogger.WriteLog(LogLevel.INFORMATION, "タイマー ドライブ追加／削除判定");

                    // ドライブ追加／削除判定処理
                    Program.mainData.CheckDriveAddDelete();

                    // ドライブ追加／削除判定カウンターリセット
                    nCounterDriveAddDelete = 0;

                    // ドライブ追加／削除判定実行前回保存日時更新
                    dtBeforeCheckDriveAddDelete = DateTime.Now;

                }

                // Every 600 ticks the three search caches are cleared, but only if the last search
                // is less than 10 minutes old. A search 3 minutes earlier clears them; with no
                // recent search the counter resets and the caches are kept.
                nCounter10Minute += 1;

                // 10分経過後
                if (nCounter10Minute >= INTERVAL_10_MINUTE)
                {
                    // 最終検索実行時刻から10分以内の場合、あいまい検索ファイル名キャッシュクリア
                    if (Program.mftSearch.GetLastSearchTime().CompareTo(DateTime.Now.AddMinutes(-10)) > 0)
                    {
                        clsLogger.WriteLog(LogLevel.INFORMATION, "タイマー あいまい検索ファイル名キャッシュクリア");
                        Program.mftDatabase.ClearCacheFuzzyFileName();

                        // ファイル名N-gramインデックス格納MFTレコード番号リストキャッシュクリア
                        clsLogger.WriteLog(LogLevel.INFORMATION, "タイマー ファイル名N-gramインデックス格納MFTレコード番号リストキャッシュクリア");
                        Program.mftDatabase.ClearCacheNgramMftRecordNoList();

                        // 拡張子MFTレコード番号リストキャッシュクリア
                        clsLogger.WriteLog(LogLevel.INFORMATION, "タイマー 拡張子MFTレコード番号リストキャッシュクリア");
                        Program.mftDatabase.ClearCacheExtensionMftRecordNoList();
                    }

                    // カウンターリセット
                    nCounter10Minute = 0;
                }

                // Every 3600 ticks: discard unprocessed IPC data, log the four sort buffer sizes,
                // possibly start an update check, possibly rebuild all drives, then log memory.
                nCounterHour += 1;

                // 1時間経過後
                if (nCounterHour >= INTERVAL_HOUR)
                {
                    clsLogger.WriteLog(LogLevel.INFORMATION, "タイマー 未処理IPC受信メッセージクリア");
                    Program.terminalServer.GarbageIpcData();

                    clsLogger.WriteLog(LogLevel.INFORMATION, "タイマー パス順ソートフォルダリストバッファバイト数=" + string.Format("{0:#,0}", Program.mftDatabase.GetSortPathFolderListBytes()) + "バイト");
                    clsLogger.WriteLog(LogLevel.INFORMATION, "タイマー パス順ソートファイルリストバッファバイト数=" + string.Format("{0:#,0}", Program.mftDatabase.GetSortPathFileListBytes()) + "バイト");
                    clsLogger.WriteLog(LogLevel.INFORMATION, "タイマー ファイル名順ソートフォルダリストバッファバイト数=" + string.Format("{0:#,0}", Program.mftDatabase.GetSortFolderNameListBytes()) + "バイト");
                    clsLogger.WriteLog(LogLevel.INFORMATION, "タイマー ファイル名順ソートファイルリストバッファバイト数=" + string.Format("{0:#,0}", Program.mftDatabase.GetSortFileNameListBytes()) + "バイト");

                    // アップデート確認
                    if (Program.mainData.GetUpdateCheck() == true)
                    {
                        // 前回確認日から1日経過していて、アップデート確認画面が表示中でない場合
                        if (Program.mainData.GetUpdateCheckDate().CompareTo(DateTime.Now.AddDays(-1)) < 0 && frmUpdateCheck.IsDisplay() == false)
                        {
                            // Reached when update checking is enabled, the last check is more than
                            // a day old and no update-check window is showing; constructing
                            // frmUpdateCheck with false is the only step this code takes.
                            clsLogger.WriteLog(LogLevel.INFORMATION, "アップデートチェック実行（タイマー）");
                            new frmUpdateCheck(false);
                        }
                    }

                    // 全ドライブデータベース作成
                    if (DateTime.Now.Hour == 5)
                    {
                        // 前回実行日時から1日以内の場合に実行
                        if (dtBeforeDatabaseRefresh.CompareTo(DateTime.Now.AddDays(-1)) > 0)
                        {
                            // The rebuild is tested only in the hourly pass that falls in the 5
                            // o'clock hour. It runs when dtBeforeDatabaseRefresh, which starts at
                            // launch time, is less than a day old, and each run resets that time
                            // to now.
                            clsLogger.WriteLog(LogLevel.WARNING, "全ドライブデータベース再作成");
                            Program.mainData.RefreshAllDrive();
                            dtBeforeDatabaseRefresh = DateTime.Now;
                        }
                    }

                    // GC.GetTotalMemory(true) forces a full collection before it measures, so this
                    // log line is also what performs the hourly garbage collection.
                    clsLogger.WriteLog(LogLevel.INFORMATION, "ガベージコレクション実行 メモリ使用量:" + string.Format("{0:#,0}", GC.GetTotalMemory(true)) + " byte");

                    // カウンターリセット
                    nCounterHour = 0;
                }

            } catch (Exception ex)
            {
                var st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        /// <summary>
        /// The base form handles every message first; then, for the custom command message, WParam
        /// 1 opens the search window, 99 calls SetTalsaRiaExit and closes the form, and other
        /// values are ignored.
        /// </summary>
        protected override void WndProc(ref Message msg)
        {
            try
            {
                base.WndProc(ref msg);

                // こだま検索サーバコマンドメッセージか否かの判定
                if (msg.Msg == (uint)clsSearchDatabaseMessage.KODAMA_COMMAND_MESSAGE)
                {
                    switch (msg.WParam.ToInt32())
                    {
                        case 1:
                            clsLogger.WriteLog(LogLevel.INFORMATION, "Windowメッセージ受信 : 検索ウィンドウを開く");

                            frmSearchWindow.Instance().Show();

                            break;

                        case 99:
                            clsLogger.WriteLog(LogLevel.INFORMATION, "Windowメッセージ受信 : こだま検索サーバ終了");

                            // On this path SetTalsaRiaExit runs here and again in
                            // frmMain_FormClosed.
                            Program.mainData.SetTalsaRiaExit();

                            this.Close();
                            break;
                    }
                }
            } catch (Exception ex)
            {
                var st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }



        /// <summary>
        /// チラつき防止処理
        /// このウィンドウのスタイルを変更することによりチラつきを抑える
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                // The ExStyle assignment below replaces the base extended styles outright instead
                // of adding to them. The zero width and height keep the window off screen while it
                // still exists to receive WndProc messages.
                var cp = base.CreateParams;
                // 以下の記述により Form が表示されないように見せかける
                cp.ExStyle = 0x080; // WS_EX_TOOLWINDOW （タスクバーに表示されない）
                                     // 通常は 0x040000 or 0x080000
                                     // さらに消すには、WS_EX_TOOLWINDOW( 0x080)
                cp.Style = unchecked((int)0x90090000); // initial style ( サイズ最大化など行った場合のスタイル)
                                                       // WS_EX_STYLE (Window Style : 見た目のスタイル )
                cp.Width = 0;
                cp.Height = 0;

                return cp;
            }
        }
        // 表示フォーム
        public frmMain(bool  bArgSearchWindowOpen)
        {
            InitializeComponent();

            try
            {
                // Reading this.Handle forces the window handle to be created now, before the form
                // is ever shown, so WndProc can already receive the command message; the value is
                // logged in hex.
                clsLogger.WriteLog(LogLevel.INFORMATION, "こだま検索サーバ ハンドル=0x" + this.Handle.ToString("X"));

                // 起動引数の検索ウィンドウ表示フラグを保存
                bArgSearchWindowOpenFlag = bArgSearchWindowOpen;

                // 初期位置
                this.Text = "talsaria";

                this.Hide();

            } catch (Exception ex)
            {
                var st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            try
            {
                // Order matters here: mainData supplies the message file path, so it is created
                // before messsageData, and both must exist before InitTaskBar builds menu text
                // from them.
                Program.mainData = new clsMainData();

                // メッセージデータ読込
                Program.messsageData = new clsMessage();
                Program.messsageData.LoadMessageFile(Program.mainData.GetSettingMessageFilePath());

                // 新規ドライブの検索設定がダイアログ表示の場合はドライブ選択ダイアログ表示
                if (Program.mainData.GetNewDriveSearch() == NEW_DRIVE_PERMISSION_TYPE.SHOW_DIALOG)
                {
                    // The selection dialog appears only when IsNewNtfsDrive reports a drive that
                    // is in neither the search list nor the no-search list, and Cancel ends the
                    // program.
                    if (frmSelectDriveDialog.IsNewNtfsDrive(Program.mainData.GetSearchDriveList(), Program.mainData.GetNoSearchDriveList()) == true)
                    {
                        if (new frmSelectDriveDialog(true).ShowDialog() == DialogResult.Cancel)
                        {
                            clsLogger.WriteLog(LogLevel.WARNING, "ドライブ選択ダイアログ キャンセルによる常駐終了");
                            // WM_CLOSE is posted, so the close happens after Load returns. The
                            // early return leaves terminalServer, the MFT objects, the timer and
                            // the tray icon uncreated, while FormClosing still calls SaveData on
                            // the existing mainData.
                            clsWinAPI.PostMessage(this.Handle, (uint)clsWinAPI.WM_CLOSE, 0, 0);
                            return;
                        }
                    }
                }

                // 検索対象ドライブリストの更新
                Program.mainData.RefreshSearchDriveList();

                // ドライブデータ割当領域作成
                Program.terminalServer = new clsTerminal();
                // Every object the timer tick uses (terminalServer, driveStatusForm, mainData,
                // mftDatabase, mftSearch) is created before timerMain is enabled below.
                Program.driveStatusForm = new frmDriveStatus();

                // ドライブ情報パネル作成
                Program.mainData.InitDriveInfoPanelControl();


                // MFトデータベースクラス
                Program.mftDatabase = new clsMftDatabase();

                // MFT取得制御クラス
                Program.mftControl = new clsMftControl();

                // MFT検索クラス
                Program.mftSearch = new clsMftSearch();

                // 1秒タイマー起動
                timerMain.Enabled = true;

                // タスクバー常駐用　初期化
                InitTaskBar();

                // 起動引数もしくは検索ウィンドウ開起動表示設定を参照して、検索ウィンドウを開く
                if (bArgSearchWindowOpenFlag == true || Program.mainData.GetAutoOpenSearchWindow() == true)
                {
                    clsLogger.WriteLog(LogLevel.INFORMATION, "検索ウィンドウ表示 : -OPENオプション=" + bArgSearchWindowOpenFlag.ToString() + "  起動時検索ウィンドウ表示フラグ=" + Program.mainData.GetAutoOpenSearchWindow().ToString());
                    // Opens when either the command-line flag saved by the constructor or the
                    // auto-open setting is true.
                    frmSearchWindow.Instance().Show();
                }

            } catch (Exception ex)
            {
                var st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Runs on every close path, including the cancelled drive dialog; an exception
                // here is logged and does not cancel the close.
                Program.mainData.SaveData();


            } catch (Exception ex)
            {
                var st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        private void frmMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                clsLogger.WriteLog(LogLevel.INFORMATION, "こだま検索サーバ 終了");

                // The timer is stopped before SetTalsaRiaExit, so no further tick runs its
                // periodic work after the exit call.
                timerMain.Enabled = false;

                Program.mainData.SetTalsaRiaExit();
            } catch (Exception ex)
            {
                var st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }
    }
}
