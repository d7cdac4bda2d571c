/*
 * Checks for a newer release and shows the result in a dialog. The constructor fills in the
 * localised texts and the current and last-seen versions, then starts an asynchronous download of
 * a version file into a temporary file. downloadClient_DownloadFileCompleted reads marker lines
 * from that file, compares the version it finds with the running assembly's version, stores the
 * outcome through Program.mainData, and then updates, shows or closes the form. A manual check
 * shows the form at once. An automatic check keeps it hidden until a newer version is found and
 * the skip setting allows it. Two static flags, read through IsRunUpdateCheck and IsDisplay, are
 * shared by every instance and tell other code whether a check is running or the dialog is open.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Text;
using System.Net;
using System.IO;
using System.Reflection;
using common;

namespace TalsaRia
{
    /// <summary>
    /// バージョンアップチェックダイアログクラス
    /// </summary>
    public partial class frmUpdateCheck : Form
    {
        // アップデートチェック文字列マーク
        private const string UPDATE_VERSION_ITEM_NAME = "<!-- Version=";
        /// <summary>
        /// The three markers are searched anywhere in a line with IndexOf and tested in this order:
        /// Version, then Message, then LastestVersionUrl. So a line holding more than one marker is
        /// handled only by the first one that matches.
        /// </summary>
        private const string UPDATE_MESSAGE_ITEM_NAME = "<!-- Message=";
        /// <summary>
        /// For each marker the value is whatever sits between the first pair of double quotes on
        /// the line. The dialog, not the download, fixes which URL the download button opens.
        /// </summary>
        private const string LASTEST_VERSION_URL_ITEM_NAME = "<!-- LastestVersionUrl=";

        /// <summary>
        /// 定数「最新バージョンのURL」のデフォルト値
        /// </summary>
        private string sLastestVersionUrl = "http://updates.example/kodama-search/download.html";

        // アップデートチェック用ダウンロードクライアント
        private WebClient downloadClient = null;

        // アップデートチェック用ダウンロードテンポラリファイルパス
        private string sUpdateCheckTempFilePath = "";

        // アップデートチェック実行中フラグ
        private static bool bRunUpdateCheck = false;

        // ダイアログ表示中フラグ
        private static bool bDisplay = false;

        // 表示中・手動アップデートチェックスイッチ
        private bool bManualCheck = false;


#region 初期化処理

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="bManual">true：手動アップデートチェック、false：起動時自動アップデートチェック</param>
        public frmUpdateCheck(bool bManual)
        {
            // InitializeComponent must run first, because every statement below writes to controls
            // it creates. The designer also sets Opacity to 0, which keeps an automatic-check form
            // invisible until the completion handler raises it.
            this.InitializeComponent();

            // Any exception in setup is only logged. The form is still returned to the caller,
            // possibly without a download having started.
            try
            {
                // The mode is kept in a field because the completion handler reads it later to
                // decide between showing and closing the form.
                this.bManualCheck = bManual;

                // The window icon comes from the project's resources.
                this.Icon = MainResource.kodama;

                // 文言を多言語化リソースから取得
                this.Text = Program.messsageData.GetMessage("UPDATE_CHECK_DIALOG_TITLE");
                // Each caption is replaced from the message resource by key, overriding the
                // Japanese text set by the designer.
                groupBoxInternet.Text = Program.messsageData.GetMessage("UPDATE_CHECK_GROUP_INTERNET_CHECK");
                lblNowVersion.Text = Program.messsageData.GetMessage("UPDATE_CHECK_NOW_VERSION");
                lblLatestVersion.Text = Program.messsageData.GetMessage("UPDATE_CHECK_LATEST_VERSION");
                checkBoxNextInfo.Text = Program.messsageData.GetMessage("UPDATE_CHECK_NEXT_UPDATE_SKIP");
                btnOpenHtml.Text = Program.messsageData.GetMessage("UPDATE_CHECK_BUTTON_DOWNLOAD");
                btnClose.Text = Program.messsageData.GetMessage("UPDATE_CHECK_BUTTON_CLOSE");

                // タスクバーへ表示しない
                this.ShowInTaskbar = false;

                // In manual mode the user asked for the check, so the form becomes opaque and is
                // shown before the download even starts.
                if (this.bManualCheck)
                {
                    // 手動アップデートチェック時は画面中央に表示し即時表示する
                    this.StartPosition = FormStartPosition.CenterParent;
                    // Opacity is raised here because the designer starts the form at 0. Without
                    // this the Show call would open an invisible window.
                    this.Opacity = 100;
                    this.Show();
                }
                else
                {
                    // 自動アップデートチェック時は非表示にして、バージョンチェック処理終了後、必要に応じて表示する
                    this.Hide();
                    // In automatic mode there may be no parent window in front, so the form is
                    // centred on the screen for when it is shown later.
                    this.StartPosition = FormStartPosition.CenterScreen;
                }

                // 現在バージョンを表示
                float nowVersion = Assembly.GetExecutingAssembly().GetName().Version.Major +
                    Assembly.GetExecutingAssembly().GetName().Version.Minor / 10f +
                    Assembly.GetExecutingAssembly().GetName().Version.Build / 100f;
                // The version is built as Major + Minor/10 + Build/100, so assembly 1.2.3 gives 1
                // + 0.2 + 0.03 = 1.23, shown as "Ver.1.23". The format "#0.00" always keeps two
                // decimals, so 0.5 becomes "0.50".
                this.txtNowVersion.Text = "Ver." + nowVersion.ToString("#0.00");

                // 前回チェック時に取得したバージョンを取得する
                float lastBersion = Program.mainData.GetLastCheckVersion();
                // A stored value of zero or less means no earlier check has succeeded, so the box
                // is left blank instead of showing "Ver.0.00".
                if (lastBersion <= 0.00)
                {
                    // 前回取得値が存在しない場合は、空白を表示する
                    this.txtLatestVersion.Text = "";
                }
                else
                {
                    // This is the version stored by the last successful check, not a fresh one.
                    // The completion handler overwrites it once the new download has been parsed.
                    this.txtLatestVersion.Text = "Ver." + lastBersion.ToString("#0.00");
                }

                // 次回までメッセージ表示しないフラグを取得して、チェックマークを設定する
                if (Program.mainData.GetNextUpdateInfoSkipFlag() == true)
                {
                    // The checkbox mirrors the stored skip flag, and FormClosing writes the
                    // checkbox back. Closing without touching it therefore leaves the setting
                    // unchanged.
                    this.checkBoxNextInfo.Checked = true;
                }
                else
                {
                    this.checkBoxNextInfo.Checked = false;
                }

                // ダウンロードクライアント処理
                // 一回チェックしたら、ダウンロードクライアントは存在したままとなり、アップデートチェック処理も継続して実行出来る。
                if (this.downloadClient == null)
                {
                    // A new instance always starts with a null client, so this branch creates one
                    // for each form.
                    clsLogger.WriteLog(LogLevel.DEBUG, "アップデートチェック イベントハンドラ作成");
                    this.downloadClient = new WebClient();
                    // The completion handler is attached before RunUpdateCheck starts the
                    // download, so the result is never raised with no listener.
                    this.downloadClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(downloadClient_DownloadFileCompleted);
                }

                // This returns as soon as the download has been queued. All later work happens in
                // downloadClient_DownloadFileCompleted, which WebClient raises on the
                // synchronization context captured at the call, here the UI thread.
                this.RunUpdateCheck();
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~frmUpdateCheck()
        {
            // The finalizer stops a download that is still in progress and releases the client.
            // Failures are only logged, so finalization itself never throws.
            try
            {
                if (this.downloadClient != null)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "アップデートチェック ダウンロードクライアント破棄");

                    // CancelAsync is called only while IsBusy is true, so an idle client is simply
                    // disposed.
                    if (this.downloadClient.IsBusy == true)
                    {
                        clsLogger.WriteLog(LogLevel.INFORMATION, "アップデートチェック中断");

                        this.downloadClient.CancelAsync();
                    }

                    this.downloadClient.Dispose();
                    this.downloadClient = null;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        #endregion

#region フォームイベント

        /// <summary>
        /// 画面ロード時イベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmUpdateCheck_Load(object sender, EventArgs e)
        {
            try
            {
                // Load is raised when the form is first shown. In automatic mode the flag is
                // therefore set only after the completion handler calls Show.
                bDisplay = true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        /// <summary>
        /// フォームクローズ前処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmUpdateCheck_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // アップデートチェック実行中の場合は中断する
                if (bRunUpdateCheck == true)
                {
                    // A download still in flight is cancelled. Its completion then takes the
                    // Cancelled branch of the handler, provided the form still exists.
                    if (this.downloadClient != null)
                    {
                        clsLogger.WriteLog(LogLevel.INFORMATION, "アップデートチェック中断");

                        this.downloadClient.CancelAsync();
                    }
                    // The static flag is cleared here rather than left to the completion handler,
                    // because after a cancel that handler may never run.
                    bRunUpdateCheck = false;
                }

                // 次回までメセージ表示しない場合はフラグを立てておく
                if (this.checkBoxNextInfo.Checked == true)
                {
                    // The checkbox state is saved on every close, whatever the reason, so the next
                    // automatic check reads the user's latest choice.
                    Program.mainData.SetNextUpdateInfoSkipFlag(true);
                }
                else
                {
                    Program.mainData.SetNextUpdateInfoSkipFlag(false);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        /// <summary>
        /// フォームクローズ後処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmUpdateCheck_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                // Paired with Load, this lets IsDisplay report false once the dialog has closed.
                bDisplay = false;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        /// <summary>
        /// ダウンロードボタンクリック時 イベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOpenHtml_Click(object sender, EventArgs e)
        {
            try
            {
                // ブラウザを開いてHTMLファイルを表示させて終了する
                Process.Start(sLastestVersionUrl);
                // The dialog closes right after the browser is launched. If Process.Start throws,
                // the exception is logged and the form stays open.
                this.Close();
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        /// <summary>
        /// 閉じるボタンクリック時 イベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, EventArgs e)
        {
            try
            {
                // btnClose also carries DialogResult.Cancel, so when the form is shown modally the
                // click closes it even without this call.
                this.Close();
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        #endregion

#region アップデートチェック実行処理

        /// <summary>
        /// アップデートチェック実行処理
        /// </summary>
        private void RunUpdateCheck()
        {
            try
            {
                // The static flag is set before anything else, so IsRunUpdateCheck reports true
                // even if a later step throws. In that case only the completion handler or
                // FormClosing clears it.
                bRunUpdateCheck = true;
                // The check date is recorded when the check starts, so it is updated even when the
                // download later fails or is cancelled.
                Program.mainData.SetUpdateCheckDate(DateTime.Now);

                // チェック用ファイルのサーバアドレス
                string sDownloadFilePath = "http://updates.example/download/kodama_version.html";

                // クエリストリングにインストール日を付加する
                DateTime installDate = Program.mainData.GetInstallDate();
                // The install date's tick count is appended in hexadecimal as the query parameter
                // "in". For example, 255 ticks would give "?in=FF".
                sDownloadFilePath += "?in=" + installDate.Ticks.ToString("X");

                // テンポラリファイルを取得して処理を開始する
                sUpdateCheckTempFilePath = Path.GetTempFileName();
                // The log shows the address without the query string, and it shows the temporary
                // path that the completion handler later deletes.
                clsLogger.WriteLog(LogLevel.INFORMATION, "アップデートチェック実行（非同期） : " + "http://updates.example/download/kodama_version.html" +
                    "  アップデートチェック用テンポラリファイル=" + sUpdateCheckTempFilePath);

                // 非同期ファイルダウンロード開始
                this.downloadClient.DownloadFileAsync(new Uri(sDownloadFilePath), sUpdateCheckTempFilePath);
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        /// <summary>
        /// 「アップデートチェック実行処理(非同期)」終了時 イベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void downloadClient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            try
            {
                // This flag records that a newer version was found. Only then does an automatic
                // check leave the form open instead of closing it at the end.
                bool bOpenFlag = false;

                // 非同期ダウンロード終了時の処理
                if (e.Error != null)
                {
                    // ダウンロードエラー
                    if (e.Error.Message != null)
                    {
                        clsLogger.WriteLog(LogLevel.WARNING, "アップデートチェック実行エラー : エラーメッセージ=" + e.Error.Message);
                    }
                    else
                    {
                        clsLogger.WriteLog(LogLevel.WARNING, "アップデートチェック実行エラー : " + e.Error.ToString());
                    }
                    // After a failed download the message box is cleared. The last-seen version
                    // and the stored status are left as they were.
                    this.txtStatus.Text = Program.messsageData.GetMessage("UPDATE_CHECK_STATUS_ERROR");
                    this.txtMessage.Text = "";
                }
                else if (e.Cancelled == true)
                {
                    // ダウンロードキャンセル
                    clsLogger.WriteLog(LogLevel.INFORMATION, "アップデートチェック実行キャンセル");
                    this.txtStatus.Text = Program.messsageData.GetMessage("UPDATE_CHECK_STATUS_CANCEL");
                    this.txtMessage.Text = "";
                }
                else
                {
                    // ダウンロード成功

                    clsLogger.WriteLog(LogLevel.DEBUG, "アップデートチェックデータファイル ダウンロード完了");

                    // ファイルの文字コード情報
                    Encoding sjisEnc = Encoding.GetEncoding("shift_jis");
                    Encoding utf8 = Encoding.UTF8;

                    // A value of zero stands for "no version found". If no Version line is parsed,
                    // the check below takes the error path.
                    float fileVersion = 0;
                    string sMessage = "";
                    string sLatestVersionUrl = "";

                    // ファイルを開きデータを取得する
                    using (StreamReader sr = new StreamReader(this.sUpdateCheckTempFilePath, sjisEnc))
                    {
                        string sText;
                        // Empty lines are skipped. Every other line is re-encoded from Shift_JIS
                        // bytes to UTF-8 and then tested against the three markers.
                        while ((sText = sr.ReadLine()) != null)
                        {
                            if (!string.IsNullOrEmpty(sText))
                            {
                                // 多言語のため文字セットはUTF8とする
                                string sTextUTF8 = utf8.GetString(Encoding.Convert(sjisEnc, utf8, sjisEnc.GetBytes(sText)));

                                // Version文字列チェック
                                if (sTextUTF8.IndexOf(UPDATE_VERSION_ITEM_NAME) >= 0)
                                {
                                    clsLogger.WriteLog(LogLevel.DEBUG, "アップデートチェック バージョン情報 : " + sTextUTF8);
                                    // Splitting on the double quote puts the quoted value at index
                                    // 1. For example, '<!-- Version="1.25" -->' gives items[1] =
                                    // "1.25".
                                    string[] items = sTextUTF8.Split('"');
                                    if (2 <= items.Length)
                                    {
                                        // The invariant culture makes '.' the decimal separator on
                                        // every locale. A failed parse sets fileVersion to 0, and
                                        // a later Version line overwrites an earlier one.
                                        float.TryParse(items[1], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out fileVersion);
                                    }
                                }
                                else if (sTextUTF8.IndexOf(UPDATE_MESSAGE_ITEM_NAME) >= 0)
                                {
                                    clsLogger.WriteLog(LogLevel.DEBUG, "アップデートチェック メッセージ : " + sTextUTF8);
                                    string[] items = sTextUTF8.Split('"');
                                    if (2 <= items.Length)
                                    {
                                        // Several Message lines are joined with newlines in file
                                        // order, so the multiline box shows them one per line.
                                        if (string.IsNullOrEmpty(sMessage) == true)
                                        {
                                            sMessage = items[1];
                                        }
                                        else
                                        {
                                            sMessage += Environment.NewLine + items[1];
                                        }
                                    }
                                }
                                else if (sTextUTF8.IndexOf(LASTEST_VERSION_URL_ITEM_NAME) >= 0)
                                {
                                    clsLogger.WriteLog(LogLevel.DEBUG, "アップデートチェック 最新版URL : " + sTextUTF8);
                                    string[] items = sTextUTF8.Split('"');
                                    if (2 <= items.Length)
                                    {
                                        // If the file has more than one URL line, the last one
                                        // wins. The value is only logged below.
                                        sLatestVersionUrl = items[1];
                                    }
                                }
                            }
                        }
                    }

                    // A missing, unparsable or non-positive version counts as an error. The stored
                    // last-seen version is left untouched so a later check can still compare
                    // against it.
                    if (fileVersion <= 0.00)
                    {
                        // バージョン情報エラー
                        clsLogger.WriteLog(LogLevel.INFORMATION, "バージョン情報取得エラー");

                        this.txtStatus.Text = Program.messsageData.GetMessage("UPDATE_CHECK_STATUS_ERROR");
                        this.txtMessage.Text = "";
                        this.txtLatestVersion.Text = "";

                        // エラーフラグを立てておく
                        Program.mainData.SetUpdateCheckStatus(UPDATE_CHECK_STATUS.ERROR);
                    }
                    else
                    {
                        // バージョン情報取得成功
                        clsLogger.WriteLog(LogLevel.INFORMATION, "アップデートチェック : バージョン情報=Ver." + fileVersion.ToString("#0.00") +
                            "  メッセージ=" + sMessage + "  最新版URL=" + sLatestVersionUrl);

                        // The new version is shown in both modes, even when the form is still
                        // hidden in automatic mode.
                        this.txtLatestVersion.Text = "Ver." + fileVersion.ToString("#0.00");
                        clsLogger.WriteLog(LogLevel.DEBUG, "最新バージョン取得 : " + this.txtLatestVersion.Text);

                        // 成功時ステータス
                        Program.mainData.SetUpdateCheckStatus(UPDATE_CHECK_STATUS.SUCCESS);

                        // 自身のバージョン情報取得
                        float nowVersion = Assembly.GetExecutingAssembly().GetName().Version.Major +
                            Assembly.GetExecutingAssembly().GetName().Version.Minor / 10f +
                            Assembly.GetExecutingAssembly().GetName().Version.Build / 100f;

                        // Equal versions count as "no update". For example, running 1.23 against a
                        // file version of 1.23 leaves the download button disabled.
                        if (nowVersion >= fileVersion)
                        {
                            // 自身のバージョン情報 >= バージョン情報取得値
                            clsLogger.WriteLog(LogLevel.DEBUG, "バージョンアップなし : 現バージョン=Ver." + nowVersion.ToString("#0.00"));
                            this.txtStatus.Text = Program.messsageData.GetMessage("UPDATE_CHECK_STATUS_OK");
                            this.txtMessage.Text = sMessage;
                            this.btnOpenHtml.Enabled = false;
                        }
                        else
                        {
                            // 自身のバージョン情報 < バージョン情報取得値

                            bOpenFlag = true;

                            // バージョンアップあり
                            clsLogger.WriteLog(LogLevel.DEBUG, "バージョンアップあり : 現バージョン=Ver." + nowVersion.ToString("#0.00"));

                            // ステータス情報・メッセージ表示
                            this.txtStatus.Text = Program.messsageData.GetMessage("UPDATE_CHECK_STATUS_NEW_VERSION", fileVersion.ToString("#0.00"));
                            this.txtMessage.Text = sMessage;

                            // ダウンロードボタンを有効にしてフォーカス移動
                            this.btnOpenHtml.Enabled = true;
                            // Focus goes to the download button so that Enter starts the download
                            // once the dialog is visible.
                            this.btnOpenHtml.Focus();

                            // 手動アップデートチェック中ではない場合（自動アップデートチェックの場合）は画面を表示する
                            if (this.bManualCheck == false)
                            {
                                // This decision applies only to automatic checks. A manual form is
                                // already on screen.
                                bool isDisplay = false;
                                // 設定「次回までバージョンアップ肌率しない」をチェックして、再度「最新バージョン取得」したか判定する
                                if (Program.mainData.GetNextUpdateInfoSkipFlag() == true)
                                {
                                    // 次回までバージョンアップ表示しないチェックボックスがチェックされている

                                    // 新規にバージョンチェックした場合（前回取得バージョンより取得版数が大きくなっている場合）
                                    if (Program.mainData.GetLastCheckVersion() < fileVersion)
                                    {
                                        // 表示する
                                        isDisplay = true;
                                    }
                                }
                                else
                                {
                                    // 次回までバージョンアップ表示しないチェックボックスがチェックされていない
                                    // 表示する
                                    isDisplay = true;
                                }

                                // When the dialog is skipped, bOpenFlag is still true, so the
                                // hidden form is not closed at the end.
                                if (isDisplay == true)
                                {
                                    clsLogger.WriteLog(LogLevel.DEBUG, "自動バージョンチェック : ダイアログ表示");
                                    // ダイアログを表示
                                    this.Opacity = 100;
                                    this.ShowInTaskbar = true;
                                    // The form becomes opaque and appears in the taskbar, because
                                    // in automatic mode it may have no visible owner. Activate
                                    // then brings it to the front.
                                    this.Show();
                                    this.Activate();
                                }
                                else
                                {
                                    clsLogger.WriteLog(LogLevel.INFORMATION, "自動バージョンチェック : ダイアログ表示スキップ");
                                }
                            }
                        }

                        // 取得したアップデート情報を保持しておく
                        Program.mainData.SetLastCheckVersion(fileVersion);
                    }
                }

                // ダウンロードファイルを削除する
                try
                {
                    // Deletion has its own try, so a failure here is logged as a warning and does
                    // not stop the flag reset and the automatic close below.
                    if (!string.IsNullOrEmpty(this.sUpdateCheckTempFilePath))
                    {
                        if (File.Exists(this.sUpdateCheckTempFilePath))
                        {
                            clsLogger.WriteLog(LogLevel.DEBUG, "ダウンロードファイル削除 : " + this.sUpdateCheckTempFilePath);
                            File.Delete(this.sUpdateCheckTempFilePath);
                        }
                    }
                }
                catch (Exception ex2)
                {
                    System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                    clsLogger.WriteLog(LogLevel.WARNING, "ダウンロードファイル削除エラー : " + ex2.ToString() + Environment.NewLine + st.ToString());
                }

                // The static flag is cleared after every result, whether error, cancel or success,
                // so IsRunUpdateCheck reports false again.
                bRunUpdateCheck = false;

                // 手動アップデートチェックでない場合（起動時のアップデートチェックの場合）は、必要がなければ画面を強制終了する
                if ((this.bManualCheck == false) &&               // 起動時のアップデートチェックの場合
                    (bOpenFlag == false))                     // 起動時のアップデートチェックで、アップデート有無が無いの場合
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "自動終了（自動バージョンアップチェック時かつバージョンアップなしの場合）");
                    // In automatic mode the hidden form closes whenever no newer version was
                    // found, and that includes a download error, a cancel or an unparsable file.
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        #endregion

#region バージョンアップダイアログが実行中かどうか判定

        /// <summary>
        /// バージョンアップダイアログが実行中かどうか判定
        /// </summary>
        /// <returns>バージョンアップダイアログが実行中true/実行中でない false</returns>
        public static bool IsRunUpdateCheck()
        {
            // バージョンアップダイアログが実行中かどうかを返す
            return bRunUpdateCheck;
        }

#endregion

#region ダイアログが表示中かどうか判定

        /// <summary>
        /// ダイアログが表示中かどうか判定
        /// </summary>
        /// <returns>ダイアログが表示中true/表示中でない false</returns>
        public static bool IsDisplay()
        {
            // ダイアログが表示中かどうかを返す
            return bDisplay;
        }

        #endregion
    }
}
