/*
 * Starts the application. It sets up logging and records the command-line arguments. It checks
 * whether any argument equals -OPEN, ignoring case, and runs the main form with that flag. The
 * static fields hold shared instances that the rest of the program reads through Program.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using common;

namespace TalsaRia
{
    /// <summary>
    /// アプリケーションのエントリポイントと共有インスタンス（frmMain_Loadで作成）
    /// </summary>
    public static class Program
    {
        #region 共有インスタンス
        /// <summary>設定データ</summary>
        public static clsMainData mainData;
        /// <summary>メッセージデータ</summary>
        public static clsMessage messsageData;
        /// <summary>MFTデータベース</summary>
        public static clsMftDatabase mftDatabase;
        /// <summary>MFT取得制御</summary>
        public static clsMftControl mftControl;
        /// <summary>MFT検索</summary>
        public static clsMftSearch mftSearch;
        /// <summary>検索端末サーバ</summary>
        public static clsTerminal terminalServer;
        /// <summary>ドライブ情報ウィンドウ</summary>
        public static frmDriveStatus driveStatusForm;
        #endregion

        /// <summary>
        /// アプリケーションのメイン エントリ ポイント
        /// 起動引数 -OPEN : 起動時に検索ウィンドウを開く
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // ログ出力先の設定
            new clsServerLog();
            // Logging is set up on the line above first, so this startup entry is written through
            // it. With no arguments the joined text is empty.
            clsLogger.WriteLog(LogLevel.INFORMATION, "TalsaRia 起動 : 引数=" + string.Join(" ", args));

            // Matches -OPEN, -open or -Open in any position. Every other argument is ignored.
            bool bSearchWindowOpen = args.Any(s => string.Equals(s, "-OPEN", StringComparison.OrdinalIgnoreCase));

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Visual styles and text rendering must be set before any window is created, which is
            // why they come before this call. Run blocks until the main form closes.
            Application.Run(new frmMain(bSearchWindowOpen));
        }
    }
}
