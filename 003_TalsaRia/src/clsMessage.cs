/*
 * Holds the program's user-facing text as a table from message ID to string, and returns entries
 * by ID with optional placeholder filling. Construction registers a few startup messages in
 * Japanese or English, depending on the current culture. LoadMessageFile then registers a larger
 * block of Japanese defaults and overlays entries read from a tab-separated file, so later
 * registrations of an ID replace earlier ones. Every write goes through AddMessage, which adds or
 * overwrites, and GetMessage fills {0}-style placeholders with string.Format. Each method catches
 * exceptions, logs them through clsLogger and reports failure as false or an empty string instead
 * of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace TalsaRia {
    // ************************************
    // ***      メッセージ 
    // ************************************
    public class clsMessage {

        // メッセージ管理用ディクショナリ
        private Dictionary<string, string> dictionaryMessage = new Dictionary<string, string>();

        // *********************************************
        // コンストラクタ
        // *********************************************
        public clsMessage() {
            // The culture is read once, here. LCID 1041 is the Windows locale ID for Japanese
            // (Japan); every other culture takes the English branch. Changing
            // CultureInfo.CurrentCulture later does not switch entries already stored. Right after
            // construction only these four IDs exist. Until LoadMessageFile has run, GetMessage
            // returns an empty string with a logged warning for any other ID.
            try {
                // 言語によって切り替える
                if (CultureInfo.CurrentCulture.LCID == 1041) {
                    // 日本語メッセージ
                    this.AddMessage("TEXT_PROGRAM_TITLE", "こだま検索");
                    // Both branches register the same four IDs, so callers can rely on these keys
                    // whichever language is picked. A key added to only one branch would come back
                    // empty under the other culture.
                    this.AddMessage("ERROR_OS_NO_SUPPORT", "未対応のWindowsです。");
                    // Environment.NewLine makes this a two-line message. The message file cannot
                    // reproduce this, because ReadLine splits the file at line breaks, so a file
                    // override of this ID is a single line.
                    this.AddMessage("ERROR_SETTING_INIT", "設定情報の初期化に失敗しました。" + Environment.NewLine + "こだま検索を終了します。");
                    // The {0} placeholder is filled from GetMessage's arguments with the folder
                    // text. Called with no arguments, GetMessage returns the text with {0} left
                    // literally in place.
                    this.AddMessage("ERROR_TEMP_IGNORE", "テンポラリフォルダ({0})が無効のため、設定情報の初期化に失敗しました。" + Environment.NewLine + "こだま検索を終了します。");

                } else {
                    // デフォルトは英語メッセージ
                    this.AddMessage("TEXT_PROGRAM_TITLE", "Kodama Search");
                    // LoadMessageFile registers no default for these four IDs. Under a
                    // non-Japanese culture they therefore stay English unless the message file
                    // overrides them.
                    this.AddMessage("ERROR_OS_NO_SUPPORT", "Not Suppurt Windows");
                    this.AddMessage("ERROR_SETTING_INIT", "Setting Data Initialization Failed." + Environment.NewLine + "Kodama Search is stopped.");
                    // This uses the same placeholder as the Japanese text, so a single call such
                    // as GetMessage("ERROR_TEMP_IGNORE", path) fits either language.
                    this.AddMessage("ERROR_TEMP_IGNORE", "Temporary Folder({0}) is invalid." + Environment.NewLine + "Kodama Search is stopped.");
                }

            } catch (Exception e) {
                // A fresh StackTrace records the frames of the current thread at this catch. It is
                // appended after the exception text, so the log shows the calling chain as well as
                // the throw site.
                StackTrace st = new StackTrace();
                // The failure is only logged. The object is still constructed, and any ID added
                // before the exception stays usable.
                common.clsLogger.WriteLog(common.LogLevel.ERROR
                                                , "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + System.Environment.NewLine + st.ToString());
            }
        }

        // *********************************************
        // 外部ファイルからメッセージを読込む
        // *********************************************
        public bool LoadMessageFile(string sMessageFilePath) {
            // Registers a fixed block of Japanese defaults, then overlays the optional file, and
            // returns true when both steps finish without an exception. The defaults ignore
            // CultureInfo, so under any culture these IDs hold Japanese text unless the file
            // replaces them. AddMessage overwrites, so calling this method again first resets
            // every default ID to its built-in text and then reapplies the file. The four IDs from
            // the constructor are untouched unless the file names them.
            try {
                //**** 検索 ****
                //ダイアログボタン
                this.AddMessage("DIALOG_BUTTON_OK", "OK");
                // These built-in texts are fallbacks only. The file is read after this block, so
                // any file line with the same ID replaces them.
                this.AddMessage("DIALOG_BUTTON_CANCEL", "キャンセル");
                // In Windows menu and control captions, & marks the following letter as the access
                // key; here A is the key. An override that drops the & also drops the shortcut.
                this.AddMessage("DIALOG_BUTTON_APPLY", "適用(&A)");

                // フォルダ選択ダイアログ
                this.AddMessage("TXT_FOLDER_SELECT", "データ保存フォルダを指定してください。");
                
                //エラーメッセージシステムタイトル
                this.AddMessage("ERROR_MESSAGE_TITLE", "こだま検索 エラー");

                // Messages without a placeholder are meant for GetMessage without arguments.
                // Passing arguments anyway does no harm, because string.Format ignores surplus
                // arguments.
                this.AddMessage("ERROR_FOLDER_INIT", "保存フォルダの初期化に失敗しました。");
                this.AddMessage("ERROR_CREATE_SHARED_MEMORY", "メモリ領域の初期化に失敗しました。");
                // This text has two placeholders. If any arguments are passed, at least two are
                // needed. Otherwise string.Format throws FormatException, and GetMessage logs it
                // and returns an empty string. With no arguments at all, the raw text comes back
                // with both placeholders visible.
                this.AddMessage("VERSION_EXPIRATION_DATE", "こだま検索のVer.{0}のサポート期限は{1}に終了しました。最新バージョンをダウンロードしてください。");
                // IDs are compared with the dictionary's default ordinal comparer, so case and
                // spelling must match exactly the ID passed to GetMessage.
                this.AddMessage("ERROR_SERVICE", "こだま検索サービスでエラーが発生しました。PCを再起動するか、こだま検索を再インストールしてください。");
                this.AddMessage("ERROR_RUNNIG_SERVICE", "現在こだま検索サービスが実行されていないため、こだま検索を常駐できません。PCを再起動するか、こだま検索を再インストールしてください。");
                this.AddMessage("ERROR_SERVICE_VERSION", "こだま検索のサーバとサービスのバージョンが異なります。PCを再起動するか、こだま検索を再インストールしてください。");
                this.AddMessage("ERROR_REGIST_IPC_SERVER", "こだま検索のIPCサーバの登録に失敗しました。PCを再起動するか、こだま検索を再インストールしてください。");
                this.AddMessage("ERROR_INIT_DATABASE", "こだま検索のデータベースの作成に失敗しました。PCを再起動するか、こだま検索を再インストールしてください。");
                //タスクバーメニュー
                this.AddMessage("TASKBAR_MENU_SEARCH_WINDOW_OPEN", "検索(&S)");
                // The task-bar menu, the search window menus and the context menu repeat several
                // captions, but each caption has its own ID. An override in the file changes only
                // the ID it names.
                this.AddMessage("TASKBAR_MENU_SETTING_DIALOG", "設定(&O)...");
                this.AddMessage("TASKBAR_MENU_DRIVE_INFO_OPEN", "ドライブ情報(&D)");
                this.AddMessage("TASKBAR_MENU_ABOUT_DIALOG", "バージョン情報(&A)...");
                this.AddMessage("TASKBAR_MENU_EXIT", "こだま検索 終了(&X)");
                //検索画面
                //検索バー
                this.AddMessage("SEARCHWINDOW_SEARCH_BUTTON", "検索(&S)");

                //ステータスバー
                this.AddMessage("SEARCHWINDOW_CREATE_DATABASE", "データベース作成中...");
                this.AddMessage("SEARCHWINDOW_READY", "検索可能です");
                // The stored text alone decides number formatting. If an override writes {0:N0},
                // GetMessage("SEARCHWINDOW_ITEM_SELECTED", 1234) shows 1,234 under a culture that
                // groups digits with commas, because string.Format here uses the current culture.
                this.AddMessage("SEARCHWINDOW_ITEM_SELECTED", "{0}件選択しました");
                this.AddMessage("SEARCHWINDOW_SEARCHING", "検索中...");
                // {0} is a running count. For example, GetMessage("SEARCHWINDOW_SEARCHING_FOUND",
                // 42) puts 42 inside the parentheses after the searching text.
                this.AddMessage("SEARCHWINDOW_SEARCHING_FOUND", "検索中...({0}件見つかりました)");
                this.AddMessage("SEARCHWINDOW_ITEM_COUNT", "検索結果 {0}件");
                // For example, GetMessage("SEARCHWINDOW_SEARCHING_SORT", 500, 40) fills {0} with
                // 500 and {1} with 40, giving the result count followed by a 40 percent progress
                // figure. The argument order must follow the placeholder numbers.
                this.AddMessage("SEARCHWINDOW_SEARCHING_SORT", "検索結果{0}件見つかりました ソート中({1}%)...");
                this.AddMessage("SEARCHWINDOW_WAIT_ADD_DRIVE", "検索対象ドライブ接続待ち");
                // Placeholders bind by index, not by position in the text. {0} takes the first
                // argument even if a translated text places it after {1}, so an override can
                // reorder words without changing callers.
                this.AddMessage("SEARCHWINDOW_ITEM_COPY", "{0} に{1}件コピーしました");

                this.AddMessage("SEARCHWINDOW_NO_SEARCH_WORD", "検索したいファイル名や検索条件を入力してください");
                this.AddMessage("SEARCHWINDOW_NO_SEARCH_QUERY", "検索文字列または検索条件を入力してください");
                this.AddMessage("SEARCHWINDOW_SEARCH_NOT_FOUND", "検索条件に一致するファイルはありません。");

                //リストビュー列
                this.AddMessage("SEARCHWINDOW_LISTVIEW_COLUMN_NAME", "名前");
                this.AddMessage("SEARCHWINDOW_LISTVIEW_COLUMN_FOLDER", "フォルダ");
                this.AddMessage("SEARCHWINDOW_LISTVIEW_COLUMN_SIZE", "サイズ");
                this.AddMessage("SEARCHWINDOW_LISTVIEW_COLUMN_TIME", "更新日時");
                this.AddMessage("SEARCHWINDOW_LISTVIEW_COLUMN_ATTRIBUTE", "属性");

                //メニュー ファイル
                this.AddMessage("SEARCHWINDOW_MENU_FILE", "ファイル(&F)");
                this.AddMessage("SEARCHWINDOW_MENU_FILE_OPEN", "開く(&O)");
                this.AddMessage("SEARCHWINDOW_MENU_FILE_PROGRAM", "プログラムから開く(&H)");
                this.AddMessage("SEARCHWINDOW_MENU_FILE_PROGRAM_BROWSE", "プログラムを選択して開く(&B)...");
                this.AddMessage("SEARCHWINDOW_MENU_FILE_OPEN_FILE_HERE", "ファイルの場所を開く(&I)");
                this.AddMessage("SEARCHWINDOW_MENU_FILE_SEND", "送る(&N)");
                this.AddMessage("SEARCHWINDOW_MENU_FILE_DELETE", "削除(&D)");
                this.AddMessage("SEARCHWINDOW_MENU_FILE_RENAME", "名前の変更(&N)");
                this.AddMessage("SEARCHWINDOW_MENU_FILE_PROPERTY", "プロパティ(&R)");
                this.AddMessage("SEARCHWINDOW_MENU_FILE_CLOSE", "閉じる(&C)");

                //メニュー 編集
                this.AddMessage("SEARCHWINDOW_MENU_EDIT", "編集(&E)");
                this.AddMessage("SEARCHWINDOW_MENU_EDIT_CUT", "切り取り(&T)");
                this.AddMessage("SEARCHWINDOW_MENU_EDIT_COPY", "コピー(&C)");
                this.AddMessage("SEARCHWINDOW_MENU_EDIT_COPY_PATH", "クリップボードにパスをコピー(&P)");
                this.AddMessage("SEARCHWINDOW_MENU_EDIT_SELECT_ALL", "全て選択(&A)");
                this.AddMessage("SEARCHWINDOW_MENU_EDIT_INVERT", "選択の切り替え(&I)");

                //メニュー 表示
                this.AddMessage("SEARCHWINDOW_MENU_VIEW", "表示(&V)");
                this.AddMessage("SEARCHWINDOW_MENU_VIEW_THUMBNAIL", "縮小版(&T)");
                this.AddMessage("SEARCHWINDOW_MENU_VIEW_ICON", "アイコン(&I)");
                this.AddMessage("SEARCHWINDOW_MENU_VIEW_LIST", "一覧(&L)");
                this.AddMessage("SEARCHWINDOW_MENU_VIEW_DETAIL", "詳細(&D)");

                this.AddMessage("SEARCHWINDOW_MENU_VIEW_SORT", "並び替え(&S)");
                this.AddMessage("SEARCHWINDOW_MENU_VIEW_SORT_NAME", "名前(&N)");
                this.AddMessage("SEARCHWINDOW_MENU_VIEW_SORT_FOLDER", "フォルダ(&F)");
                this.AddMessage("SEARCHWINDOW_MENU_VIEW_SORT_SIZE", "サイズ(&S)");
                this.AddMessage("SEARCHWINDOW_MENU_VIEW_SORT_DATE", "更新日時(&D)");
                this.AddMessage("SEARCHWINDOW_MENU_VIEW_SORT_ATTRIBUTE", "属性(&T)");
                this.AddMessage("SEARCHWINDOW_MENU_VIEW_SORT_ASC", "昇順(&A)");
                this.AddMessage("SEARCHWINDOW_MENU_VIEW_SORT_DESC", "降順(&Z)");

                this.AddMessage("SEARCHWINDOW_MENU_VIEW_TEXTSIZE", "文字のサイズ(&X)");
                this.AddMessage("SEARCHWINDOW_MENU_VIEW_TEXTSIZE_MAXIMUM", "最大(&G)");
                this.AddMessage("SEARCHWINDOW_MENU_VIEW_TEXTSIZE_LARGE", "大(&L)");
                this.AddMessage("SEARCHWINDOW_MENU_VIEW_TEXTSIZE_MEDIUM", "中(&M)");
                this.AddMessage("SEARCHWINDOW_MENU_VIEW_TEXTSIZE_SMALL", "小(&S)");
                this.AddMessage("SEARCHWINDOW_MENU_VIEW_TEXTSIZE_MINIMUM", "最小(&A)");

                this.AddMessage("SEARCHWINDOW_MENU_VIEW_REFRESH", "最新の情報に更新(&R)");
                this.AddMessage("SEARCHWINDOW_MENU_VIEW_DRIVE_INFO", "ドライブ情報(&D)");

                //メニュー 検索
                this.AddMessage("SEARCHWINDOW_MENU_SEARCH", "検索(&S)");
                this.AddMessage("SEARCHWINDOW_MENU_SEARCH_INCREMENTAL", "逐次検索(&I)");
                this.AddMessage("SEARCHWINDOW_MENU_SEARCH_EXECUTE", "検索実行(&E)");
                this.AddMessage("SEARCHWINDOW_MENU_SEARCH_QUERY", "検索条件(&Q)...");
                this.AddMessage("SEARCHWINDOW_MENU_QUERY_FOLDER", "フォルダ(&F)...");
                this.AddMessage("SEARCHWINDOW_MENU_QUERY_DATE", "日付(&D)...");
                this.AddMessage("SEARCHWINDOW_MENU_QUERY_SIZE", "サイズ(&S)...");
                this.AddMessage("SEARCHWINDOW_MENU_QUERY_FILE_TYPE", "ファイル種類(&T)...");
                this.AddMessage("SEARCHWINDOW_MENU_QUERY_SAVE", "検索条件の保存(&A)");
                this.AddMessage("SEARCHWINDOW_MENU_QUERY_HISTORY", "履歴(&H)...");
                this.AddMessage("SEARCHWINDOW_MENU_QUERY_CLEAR", "検索条件のクリア(&L)");

                //メニュー ツール
                this.AddMessage("SEARCHWINDOW_MENU_TOOL", "ツール(&T)");
                this.AddMessage("SEARCHWINDOW_MENU_TOOL_OPTION", "オプション(&O)...");

                //検索リストビューコンテキストメニュー
                this.AddMessage("SEARCHWINDOW_CONTEXT_MENU_OPEN", "開く(&O)");
                // The context menu registers its own IDs for captions that also exist in the file
                // menu, such as open, open file location and copy path. Overriding the menu ID
                // leaves the context-menu ID at its default.
                this.AddMessage("SEARCHWINDOW_CONTEXT_MENU_OPEN_FILE_HERE", "ファイルの場所を開く(&I)");
                this.AddMessage("SEARCHWINDOW_CONTEXT_MENU_COPY_PATH", "クリップボードにパスをコピー(&P)");
                this.AddMessage("SEARCHWINDOW_CONTEXT_MENU_COLUMN_HEADER_INIT", "全ての列の幅を初期状態に戻す(&I)");

                //プログラムから開くダイアログ
                this.AddMessage("SEARCHWINDOW_PROGRAM_BROWSE_FILTER", "実行ファイル(*.exe;*.lnk)|*.exe;*.lnk|すべてのファイル(*.*)|*.*");
                this.AddMessage("SEARCHWINDOW_PROGRAM_BROWSE_TITLE", "プログラムを選択して開く");

                //プロセス起動確認ダイアログ
                this.AddMessage("SEARCHWINDOW_CONFIRM_PROCESS_START", "{0}件開きます。よろしいですか？");

                //ファイル削除確認ダイアログ
                this.AddMessage("SEARCHWINDOW_CONFIRM_DELETE_FILE_TITLE", "ファイル削除");
                // {0} takes whatever object the caller passes, such as a file name. string.Format
                // calls ToString on it, and a null argument becomes an empty string.
                this.AddMessage("SEARCHWINDOW_CONFIRM_DELETE_FILE", "{0} を削除します。よろしいですか？");
                this.AddMessage("SEARCHWINDOW_CONFIRM_MOVE_RECYCLE_BIN_FILE", "{0} をごみ箱に移動します。よろしいですか？");
                this.AddMessage("SEARCHWINDOW_CONFIRM_DELETE_MULTI_FILE", "選択された{0}件のファイルを削除します。よろしいですか？");
                this.AddMessage("SEARCHWINDOW_CONFIRM_MOVE_RECYCLE_BIN_MULTI_FILE", "選択された{0}件のファイルをごみ箱に移動します。よろしいですか？");

                //ファイル名変更ダイアログ
                this.AddMessage("SEARCHWINDOW_INPUT_RENAME_FILE_TITLE", "ファイル名変更");
                this.AddMessage("SEARCHWINDOW_INPUT_RENAME_FILE", "変更するファイル名を入力してください");
                // {0} takes the name that already exists. This is the same single-argument call
                // shape as the delete confirmations above.
                this.AddMessage("SEARCHWINDOW_INPUT_RENAME_FILE_EXIST", "{0} は既に存在します");

                //ドライブ情報ダイアログ
                this.AddMessage("SEARCHWINDOW_DRIVE_INFO_TITLE", "ドライブ情報");

                this.AddMessage("SEARCHWINDOW_DRIVE_STATUS_DETAIL_DRIVE_NAME", "ドライブ名");
                this.AddMessage("SEARCHWINDOW_DRIVE_STATUS_DETAIL_PROGRESS", "進捗率");
                this.AddMessage("SEARCHWINDOW_DRIVE_STATUS_DETAIL_STATUS", "状態");

                this.AddMessage("SEARCHWINDOW_DRIVE_STATUS_GROUP_SEARCH_DRIVE", "検索対象ドライブ");
                this.AddMessage("SEARCHWINDOW_DRIVE_STATUS_GROUP_EXCLUDE_DRIVE", "対象外ドライブ");

                //検索条件ペイン
                this.AddMessage("SEARCHWINDOW_QUERY_STRING_GROUP_SEARCH_QUERY", "検索条件");

                // The value is one full-width tilde placed between range bounds. In the file, a
                // line with an ID, a tab and nothing after it still splits into two fields, so it
                // stores an empty text for the ID.
                this.AddMessage("SEARCHWINDOW_QUERY_STRING_BETWEEN", "～");
                this.AddMessage("SEARCHWINDOW_QUERY_STRING_BUTTON_CLEAR", "クリア(&C)");

                this.AddMessage("SEARCHWINDOW_QUERY_STRING_GROUP_SEARCH_FOLDER", "検索対象フォルダ(&L):");

                this.AddMessage("SEARCHWINDOW_QUERY_STRING_BUTTON_SEARCH_FOLDER", "参照(&B)");
                this.AddMessage("SEARCHWINDOW_QUERY_STRING_SEARCH_FOLDER_SELECT", "検索対象フォルダを選択してください");
                                
                this.AddMessage("SEARCHWINDOW_QUERY_STRING_GROUP_SEARCH_TYPE", "検索種類(&T)");
                this.AddMessage("SEARCHWINDOW_QUERY_STRING_SEARCH_TYPE_ALL", "全て");

                this.AddMessage("SEARCHWINDOW_QUERY_STRING_SEARCH_TYPE_FOLDER_ONLY", "フォルダのみ");
                this.AddMessage("SEARCHWINDOW_QUERY_STRING_SEARCH_TYPE_FILE_ONLY", "ファイルのみ");

                this.AddMessage("SEARCHWINDOW_QUERY_STRING_GROUP_UPDATE_TIME", "更新日時(&U)");

                this.AddMessage("SEARCHWINDOW_QUERY_STRING_GROUP_CREATE_TIME", "作成日時(&R)");

                this.AddMessage("SEARCHWINDOW_QUERY_STRING_UPDATE_TIME_OR", "更新日時とどちらかに合致(&O)");
                this.AddMessage("SEARCHWINDOW_QUERY_STRING_UPDATE_TIME_AND", "更新日時と両方に合致(&N)");

                this.AddMessage("SEARCHWINDOW_QUERY_STRING_GROUP_FILE_SIZE", "ファイルサイズ(&S)");

                this.AddMessage("SEARCHWINDOW_QUERY_STRING_FILE_SIZE_MIN", "最小");
                this.AddMessage("SEARCHWINDOW_QUERY_STRING_FILE_SIZE_MAX", "最大");

                this.AddMessage("SEARCHWINDOW_QUERY_STRING_FILE_SIZE_BYTES", "バイト");
                this.AddMessage("SEARCHWINDOW_QUERY_STRING_FILE_SIZE_KB", "KB");
                this.AddMessage("SEARCHWINDOW_QUERY_STRING_FILE_SIZE_MB", "MB");
                this.AddMessage("SEARCHWINDOW_QUERY_STRING_FILE_SIZE_GB", "GB");

                this.AddMessage("SEARCHWINDOW_QUERY_STRING_GROUP_ATTRIBUTE", "ファイル属性");
                this.AddMessage("SEARCHWINDOW_QUERY_STRING_ATTRIBUTE_READ_ONLY", "読み取り専用(&R)");
                this.AddMessage("SEARCHWINDOW_QUERY_STRING_ATTRIBUTE_HIDDEN", "隠しファイル(&H)");
                this.AddMessage("SEARCHWINDOW_QUERY_STRING_ATTRIBUTE_SYSTEM", "システム(&Y)");

                this.AddMessage("SEARCHWINDOW_QUERY_STRING_ATTRIBUTE_TEXT_READ_ONLY", "読み取り専用");
                this.AddMessage("SEARCHWINDOW_QUERY_STRING_ATTRIBUTE_TEXT_HIDDEN", "隠しファイル");
                this.AddMessage("SEARCHWINDOW_QUERY_STRING_ATTRIBUTE_TEXT_SYSTEM", "システム");

                this.AddMessage("SEARCHWINDOW_QUERY_TEXT_DRIVE", "{0}ドライブを検索");
                this.AddMessage("SEARCHWINDOW_QUERY_TEXT_SEARCH_DRIVE_NONE", "検索ドライブなし");
                // Like the drive text above, this ID takes one argument. The caller chooses
                // between the two IDs.
                this.AddMessage("SEARCHWINDOW_QUERY_TEXT_SEARCH_FOLDER", "{0}を検索");
                this.AddMessage("SEARCHWINDOW_QUERY_TEXT_FOLDER_ONLY", "(フォルダのみ)");
                this.AddMessage("SEARCHWINDOW_QUERY_TEXT_FILE_ONLY", "(ファイルのみ)");
                this.AddMessage("SEARCHWINDOW_QUERY_TEXT_UPDATE_TIME", "更新日時:");
                this.AddMessage("SEARCHWINDOW_QUERY_TEXT_CREATE_TIME", "作成日時:");
                this.AddMessage("SEARCHWINDOW_QUERY_TEXT_OR", "または");
                this.AddMessage("SEARCHWINDOW_QUERY_TEXT_AND", "かつ");
                this.AddMessage("SEARCHWINDOW_QUERY_TEXT_FILE_SIZE", "ファイルサイズ:");
                this.AddMessage("SEARCHWINDOW_QUERY_TEXT_FILE_ATTRIBUTE", "ファイル属性:");

                this.AddMessage("SEARCHWINDOW_QUERY_MESSAGE_UPDATE_TIME", "更新日時の範囲が不正です");
                this.AddMessage("SEARCHWINDOW_QUERY_MESSAGE_CREATE_TIME", "作成日時の範囲が不正です");
                this.AddMessage("SEARCHWINDOW_QUERY_MESSAGE_FILE_SIZE", "ファイルサイズの範囲が不正です");

                //検索条件 フォルダダイアログ
                this.AddMessage("QUERY_DIALOG_FOLDER_TITLE", "検索条件 - フォルダ");
                this.AddMessage("QUERY_DIALOG_FOLDER_LIST_HEADER", "フォルダパス");
                this.AddMessage("QUERY_DIALOG_FOLDER_BUTTON_ADD", "追加(&A)...");
                this.AddMessage("QUERY_DIALOG_FOLDER_BUTTON_EDIT", "編集(&E)...");
                this.AddMessage("QUERY_DIALOG_FOLDER_BUTTON_DELETE", "削除(&R)");
                this.AddMessage("QUERY_DIALOG_FOLDER_BUTTON_BROWSE", "参照(&B)...");
                this.AddMessage("QUERY_DIALOG_FOLDER_BROWSE_SELECT_FOLDER", "フォルダを選択してください");
                // {0} takes the number of selected entries. This is a single-argument call like
                // the other count confirmations.
                this.AddMessage("QUERY_DIALOG_FOLDER_DELETE_MESSAGE", "{0}件削除します。よろしいですか？");
                this.AddMessage("QUERY_DIALOG_FOLDER_DELETE_MESSAGE_TITLE", "削除");

                //検索条件 日付ダイアログ
                this.AddMessage("QUERY_DIALOG_DATE_TITLE", "検索条件 - 日付");
                this.AddMessage("QUERY_DIALOG_DATE_GROUP_UPDATE", "更新日");
                this.AddMessage("QUERY_DIALOG_DATE_GROUP_CREATE", "作成日");
                this.AddMessage("QUERY_DIALOG_DATE_FROM_DATE", "開始日");
                this.AddMessage("QUERY_DIALOG_DATE_FROM_TIME", "開始時刻");
                this.AddMessage("QUERY_DIALOG_DATE_TO_DATE", "終了日");
                this.AddMessage("QUERY_DIALOG_DATE_TO_TIME", "終了時刻");
                this.AddMessage("QUERY_DIALOG_DATE_MESSAGE", "終了日が開始日より前です");
                this.AddMessage("QUERY_DIALOG_DATE_SELECT_TODAY", "本日");
                this.AddMessage("QUERY_DIALOG_DATE_SELECT_YESTERDAY", "昨日");
                this.AddMessage("QUERY_DIALOG_DATE_SELECT_THIS_WEEK", "今週");
                this.AddMessage("QUERY_DIALOG_DATE_SELECT_THIS_MONTH", "今月");
                this.AddMessage("QUERY_DIALOG_DATE_SELECT_THIS_YEAR", "今年");
                this.AddMessage("QUERY_DIALOG_DATE_SELECT_LAST_YEAR", "去年");

                //検索条件 ファイルサイズダイアログ
                this.AddMessage("QUERY_DIALOG_FILE_SIZE_TITLE", "検索条件 - ファイルサイズ");
                this.AddMessage("QUERY_DIALOG_FILE_SIZE_GROUP_SIZE", "ファイルサイズ");
                this.AddMessage("QUERY_DIALOG_FILE_SIZE_MIN", "最小");
                this.AddMessage("QUERY_DIALOG_FILE_SIZE_MAX", "最大");

                this.AddMessage("QUERY_DIALOG_FILE_SIZE_GROUP_UNIT", "単位");

                this.AddMessage("QUERY_DIALOG_FILE_SIZE_MESSAGE_NO_NUMBER", "数値(最大値 {0})を入力してください");
                this.AddMessage("QUERY_DIALOG_FILE_SIZE_MESSAGE_BIGGER", "最大値は最小値より大きな値を入力してください");
                // Three placeholders: a call with one or two arguments makes string.Format throw
                // FormatException. GetMessage catches it and returns an empty string, so the
                // caller gets no partial text.
                this.AddMessage("QUERY_DIALOG_FILE_SIZE_MESSAGE_UNIT", "{0}は{1}～{2}が入力可能です");

                //検索条件 ファイル種類ダイアログ
                this.AddMessage("QUERY_DIALOG_FILE_TYPE_TITLE", "検索条件 - ファイル種類");
                this.AddMessage("QUERY_DIALOG_FILE_TYPE_GROUP_FILE_ATTRIBUTE", "ファイル属性");
                this.AddMessage("QUERY_DIALOG_FILE_TYPE_FILE_ATTRIBUTE_ALL", "全属性");
                this.AddMessage("QUERY_DIALOG_FILE_TYPE_FILE_ATTRIBUTE_READ_ONLY", "読み取り専用");
                this.AddMessage("QUERY_DIALOG_FILE_TYPE_FILE_ATTRIBUTE_HIDDEN", "隠しファイル");
                this.AddMessage("QUERY_DIALOG_FILE_TYPE_FILE_ATTRIBUTE_SYSTEM", "システム");

                this.AddMessage("QUERY_DIALOG_FILE_TYPE_GROUP_FILE_FOLDER", "ファイル・フォルダ");
                this.AddMessage("QUERY_DIALOG_FILE_TYPE_BOTH", "ファイル・フォルダ両方");
                this.AddMessage("QUERY_DIALOG_FILE_TYPE_FILE_ONLY", "ファイルのみ");
                this.AddMessage("QUERY_DIALOG_FILE_TYPE_FOLDER_ONLY", "フォルダのみ");

                //**** 設定 ****
                //設定ダイアログ
                this.AddMessage("SETTING_DIALOG_TITLE", "こだま検索 設定");

                //サーバ
                this.AddMessage("SETTING_DIALOG_SERVER_TAB", "サーバ");
                this.AddMessage("SETTING_DIALOG_SERVER_PROC_PERFORMANCE_LEVEL_GROUP", "処理レベル(&L)");
                this.AddMessage("SETTING_DIALOG_SERVER_PROC_PERFORMANCE_LEVEL_HIGH", "高");
                this.AddMessage("SETTING_DIALOG_SERVER_PROC_PERFORMANCE_LEVEL_MIDDLE", "中");
                this.AddMessage("SETTING_DIALOG_SERVER_PROC_PERFORMANCE_LEVEL_LOW", "低");

                this.AddMessage("SETTING_DIALOG_SERVER_SEARCH_DRIVE_LIST_GROUP", "検索ドライブ(&D)");
                // The same drive status texts appear again under SELECT_DRIVE_DIALOG_* IDs. The
                // two sets are separate entries, so overriding one leaves the other at its
                // default.
                this.AddMessage("SETTING_DIALOG_SERVER_SEARCH_DRIVE_STATUS_SEARCH", "検索ドライブ(NTFS)");
                this.AddMessage("SETTING_DIALOG_SERVER_SEARCH_DRIVE_STATUS_NO", "検索対象外(NTFS)");
                this.AddMessage("SETTING_DIALOG_SERVER_SEARCH_DRIVE_STATUS_DISABLE", "検索不可ドライブ");

                this.AddMessage("SETTING_DIALOG_NEW_DRIVE_GROUP", "新しいドライブの検索(&N)");
                this.AddMessage("SETTING_DIALOG_NEW_DRIVE_ALLOW", "検索する");
                this.AddMessage("SETTING_DIALOG_NEW_DRIVE_DENY", "検索しない");
                this.AddMessage("SETTING_DIALOG_NEW_DRIVE_SELECT_DIALOG", "ダイアログで選択する");
                this.AddMessage("SETTING_DIALOG_SERVER_NO_SEARCH_DRIVE_MESSAGE", "検索ドライブが指定されていません。よろしいですか？");

                //フォルダ
                this.AddMessage("SETTING_DIALOG_FOLDER_TAB", "フォルダ");
                this.AddMessage("SETTING_DIALOG_FOLDER_IGNORE_GROUP", "検索対象外フォルダ(&E)");
                this.AddMessage("SETTING_DIALOG_FOLDER_LIST_ADD", "追加(&D)...");
                this.AddMessage("SETTING_DIALOG_FOLDER_LIST_REMOVE", "削除(&R)");
                this.AddMessage("SETTING_DIALOG_FOLDER_LIST_ADD_DESCRIPTION", "検索対象外フォルダ");

                //照合
                this.AddMessage("SETTING_DIALOG_COLLATE_TAB", "照合");
                this.AddMessage("SETTING_DIALOG_COLLATE_GROUP", "照合ルールリスト");
                this.AddMessage("SETTING_DIALOG_COLLATE_CHECKBOX_CUSTOM", "照合ルールを指定する(&C)");
                this.AddMessage("SETTING_DIALOG_COLLATE_COMMENT", "同じ行の文字を同一として検索します。(&R)");
                this.AddMessage("SETTING_DIALOG_COLLATE_UP", "上(&U)");
                this.AddMessage("SETTING_DIALOG_COLLATE_DOWN", "下(&W)");
                this.AddMessage("SETTING_DIALOG_COLLATE_ADD", "追加(&D)...");
                this.AddMessage("SETTING_DIALOG_COLLATE_EDIT", "編集(&E)...");
                this.AddMessage("SETTING_DIALOG_COLLATE_REMOVE", "削除(&R)");
                this.AddMessage("SETTING_DIALOG_COLLATE_INIT", "初期化(&I)");

                // The bracketed labels are ordinary text for characters that cannot be seen in a
                // list. GetMessage gives them no special meaning.
                this.AddMessage("SETTING_DIALOG_COLLATE_CHAR_SPACE", "[スペース]");
                this.AddMessage("SETTING_DIALOG_COLLATE_CHAR_EM_SPACE", "[全角スペース]");
                this.AddMessage("SETTING_DIALOG_COLLATE_WARNING_RULE_CHECK", "照合ルールリストにエラーがあります。続行しますか？");
                // {0} takes the limit number from the caller; the text itself fixes no value.
                this.AddMessage("SETTING_DIALOG_COLLATE_WARNING_RULE_MAX_COUNT_OVER", "照合ルールリストの上限({0}件)まで登録済です。");

                this.AddMessage("SETTING_DIALOG_COLLATE_INFOMATION_DEFALULT_RULE", "照合ルールリストをデフォルト値に更新します。よろしいですか？");
                this.AddMessage("SETTING_DIALOG_COLLATE_WARNING_REMOVE_RULE_SINGLE", "照合ルール[{0}]を削除しますか？");
                this.AddMessage("SETTING_DIALOG_COLLATE_WARNING_REMOVE_RULE_MULTI", "{0}件の照合ルールを削除しますか？");

                //入力ダイアログ
                this.AddMessage("SETTING_DIALOG_COLLATE_RULE_ADD_TITLE", "照合ルール 新規登録");
                this.AddMessage("SETTING_DIALOG_COLLATE_RULE_EDIT_TITLE", "照合ルール 編集");
                this.AddMessage("SETTING_DIALOG_COLLATE_RULE_GROUP_BOX", "照合ルールリスト(&R)");
                this.AddMessage("SETTING_DIALOG_COLLATE_RULE_QUESTION_REMOVE", "[{0}]を削除しますか？");
                this.AddMessage("SETTING_DIALOG_WORDINPUT_GROUP_BOX", "判定文字(&W)");

                this.AddMessage("SETTING_DIALOG_COLLATE_RULE_WARNING_WORD_MAX_COUNT_OVER", "判定文字の上限({0}件)まで登録済です。");
                // {0} takes the already-registered character text. Braces inside that argument
                // need no escaping, because only the stored text is parsed for placeholders.
                this.AddMessage("SETTING_DIALOG_COLLATE_RULE_WARNING_WORD_REGISTED", "[{0}]は登録済です。");
                this.AddMessage("SETTING_DIALOG_COLLATE_RULE_ERROR_WORD_NONE", "判定文字を入力してください。");

                //検索ウィンドウ
                this.AddMessage("SETTING_DIALOG_SEARCH_WINDOW_TAB", "検索ウィンドウ");
                this.AddMessage("SETTING_DIALOG_SEARCH_WINDOW_DISPLAY_GROUP", "表示");
                this.AddMessage("SETTING_DIALOG_SEARCH_WINDOW_AUTO_OPEN", "こだま検索起動時に表示(&A)");
                this.AddMessage("SETTING_DIALOG_SEARCH_WINDOW_LEARN_POSITION", "ウィンドウ位置保存(&L)");
                this.AddMessage("SETTING_DIALOG_SEARCH_WINDOW_INIT_LAYOUT", "レイアウト初期化(&I)");

                this.AddMessage("SETTING_DIALOG_SEARCH_WINDOW_FONT_GROUP", "フォント");
                this.AddMessage("SETTING_DIALOG_SEARCH_WINDOW_FONT_CUSTOM", "フォント指定(&C)");
                this.AddMessage("SETTING_DIALOG_SEARCH_WINDOW_FONT_SELECT", "選択(&F)...");

                this.AddMessage("SETTING_DIALOG_SEARCH_WINDOW_SEARCH_WORD_CLEAR", "検索履歴クリア(&H)");

                //情報
                this.AddMessage("SETTING_DIALOG_INFO_TAB", "情報");
                this.AddMessage("SETTING_DIALOG_INFO_VERSION", "ご利用のバージョン");
                this.AddMessage("SETTING_DIALOG_INFO_VERSION_MESSAGE", "(ベータ版 有効期限:{0}まで）");
                this.AddMessage("SETTING_DIALOG_INFO_HTTP", "ウェブサイト");
                this.AddMessage("SETTING_DIALOG_INFO_UPDATE", "アップデート");

                this.AddMessage("SETTING_DIALOG_INFO_CHECK_AUTO", "自動アップデートチェック(&U)");
                this.AddMessage("SETTING_DIALOG_INFO_CHECK_NOW", "アップデートチェック実行(&N)");
                // These three status texts start with a space that is part of the stored value.
                // File overrides keep leading spaces as well, because lines are split at the tab
                // without trimming.
                this.AddMessage("SETTING_DIALOG_INFO_UPDATE_CHECK_STATUS_INIT", " アップデートチェックは実行していません");
                this.AddMessage("SETTING_DIALOG_INFO_UPDATE_CHECK_STATUS_SUCCESS", " アップデートチェック");
                this.AddMessage("SETTING_DIALOG_INFO_UPDATE_CHECK_STATUS_ERROR", " アップデートチェックに失敗しました");

                //フォント指定
                this.AddMessage("SETTING_DIALOG_FONT_MESSAGE", "フォントを指定してください");

                //検索許可フォルダ
                this.AddMessage("SETTING_DIALOG_SHARED_FOLDER_TITLE", "検索許可フォルダ");

                //ネットワークコンピュータ
                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_TITLE_ADD", "ネットワークコンピュータ 登録");
                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_TITLE_EDIT", "ネットワークコンピュータ 編集");

                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_IP_ADDRESS", "IPアドレス(&I)");
                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_UPDATE_LIST", "リスト更新(&U)");

                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_PORT_NO", "ポート番号(&N)");
                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_PASSWORD", "パスワード(&P)");
                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_TEST", "テスト(&T)");
                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_NAME", "コンピュータ名(&C)");

                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_GROUP_IP_ADDRESS", "IPアドレス(※通常は指定不要)");
                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_IP_ADDRESS_MANUAL", "IPアドレスを指定する(&M)");
                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_IP_ADDRESS_MANUAL_MESSAGE", "※IPアドレスが未指定の場合、コンピュータ名でアクセスします。");
                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_NAME_REQUIERD_MESSAGE", "コンピュータ名を入力してください。");
                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_PORT_NO_REQUIERD_MESSAGE", "ポート番号を入力してください。");
                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_NAME_REGISTED_MESSAGE", "登録済みのコンピュータ名です。");
                // Two placeholders, lower bound then upper bound: GetMessage(id, low, high) fills
                // {0} and {1} in that order.
                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_PORT_NO_RANGE_MESSAGE", "ポート番号は{0}～{1}の範囲で入力してください。");
                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_IP_ADDRESS_WRONG_MESSAGE", "IPアドレスが不正です。");
                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_MY_COMPUTER_REGIST_MESSAGE", "自PC名は登録不要です。");
                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_MY_COMPUTER_IP_ADDRESS_REGIST_MESSAGE", "自PCのIPアドレスは登録できません。");

                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_TEST_TITLE", "ネットワークコンピュータ接続確認中...");
                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_TEST_CANCEL", "中断(&B)");
                // {0} takes the computer name or address the caller tested. The connection
                // messages below use the same one-argument shape.
                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_TEST_SUCCESS_MESSAGE", "{0}は検索可能です。");
                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_TEST_FAILD_MESSAGE", "{0}への接続に失敗しました。");
                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_TEST_BREAK_MESSAGE", "{0}への接続を中断しました。");
                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_TEST_PASSWORD_INVALID_MESSAGE", "{0}への接続パスワードが異なります。");
                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_TEST_SEND_ERROR_MESSAGE", "{0}との通信に失敗しました。");
                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_TEST_SEND_BREAK_MESSAGE", "{0}への送信を中断しました。");

                this.AddMessage("SETTING_DIALOG_NETWORK_COMPUTER_NO_IP_ADDRESS", "未指定");

                //ドライブ情報
                this.AddMessage("DRIVE_INFO_TITLE", "こだま検索 ドライブ状態");
                this.AddMessage("DRIVE_INFO_VALUE_LABEL_DRIVE", "ドライブ");
                this.AddMessage("DRIVE_INFO_VALUE_LABEL_LOCAL", "ローカルドライブ");
                this.AddMessage("DRIVE_INFO_VALUE_LABEL_NETWORK", "ネットワークドライブ");
                this.AddMessage("DRIVE_INFO_VALUE_SEARCH_DRIVE", "検索対象ドライブ");
                this.AddMessage("DRIVE_INFO_VALUE_EXCLUDE_DRIVE", "対象外ドライブ");

                this.AddMessage("DRIVE_STATUS_INIT", "データベース作成中");
                this.AddMessage("DRIVE_STATUS_LOAD", "ドライブ読込中...");
                this.AddMessage("DRIVE_STATUS_INDEX", "インデックス作成中...");
                this.AddMessage("DRIVE_STATUS_DB_COMPLATE", "データベース作成完了");
                this.AddMessage("DRIVE_STATUS_OK", "OK");
                this.AddMessage("DRIVE_STATUS_DISABLE", "使用不可");
                this.AddMessage("DRIVE_STATUS_NOT_NTFS", "NTFS以外");
                this.AddMessage("DRIVE_STATUS_IGNORE_DRIVE", "対象外ドライブ");
                this.AddMessage("DRIVE_STATUS_ERROR", "エラー");
                this.AddMessage("DRIVE_STATUS_SERVER_FAILED", "こだま検索サーバエラー");
                this.AddMessage("DRIVE_STATUS_CONNECTING", "通信中...");
                this.AddMessage("DRIVE_STATUS_NETWORK_CONNECT_FAILED", "ネットワークPC 接続エラー");
                this.AddMessage("DRIVE_STATUS_NETWORK_PASSWORD_INVALID", "ネットワークPC パスワード不正");
                this.AddMessage("DRIVE_STATUS_NETWORK_LOAD", "ネットワークPC 準備中");

                //最新版チェック
                this.AddMessage("UPDATE_CHECK_DIALOG_TITLE", "こだま検索 アップデートチェック");
                this.AddMessage("UPDATE_CHECK_GROUP_INTERNET_CHECK", "インターネットから最新版のチェック");
                this.AddMessage("UPDATE_CHECK_NOW_VERSION", "現在のバージョン");
                this.AddMessage("UPDATE_CHECK_LATEST_VERSION", "最新のバージョン");
                this.AddMessage("UPDATE_CHECK_NEXT_UPDATE_SKIP", "次のバージョンアップまで通知しない(&N)");
                this.AddMessage("UPDATE_CHECK_BUTTON_DOWNLOAD", "ダウンロード(&D)");
                this.AddMessage("UPDATE_CHECK_BUTTON_CLOSE", "閉じる(&C)");

                this.AddMessage("UPDATE_CHECK_STATUS_OK", "こだま検索は最新版です。");
                // {0} takes the newer version text. Called without arguments, the placeholder
                // would appear literally.
                this.AddMessage("UPDATE_CHECK_STATUS_NEW_VERSION", "ホームページにこだま検索の最新版（Ver.{0}）があります。");
                this.AddMessage("UPDATE_CHECK_STATUS_ERROR", "アップデートチェック中にエラーが発生しました。");
                this.AddMessage("UPDATE_CHECK_STATUS_CANCEL", "アップデートチェックをキャンセルしました。");

                //検索対象ドライブ選択
                this.AddMessage("SELECT_DRIVE_DIALOG_TITLE", "こだま検索 検索対象ドライブ選択");
                // This text matches DIALOG_BUTTON_OK but is a separate key, so each dialog's
                // button caption can be overridden on its own.
                this.AddMessage("SELECT_DRIVE_DIALOG_OK", "OK");
                this.AddMessage("SELECT_DRIVE_DIALOG_CANCEL", "キャンセル");
                this.AddMessage("SELECT_DRIVE_DIALOG_SEARCH_DRIVE_MESSAGE", "こだま検索で検索するドライブを選択してください。");
                this.AddMessage("SELECT_DRIVE_DIALOG_SETTING_COMMENT_MESSAGE", "※検索ドライブは設定ダイアログでも指定可能です。");
                this.AddMessage("SELECT_DRIVE_DIALOG_SETTING_ABORT_MESSAGE", "こだま検索の実行を中断しますか？");
                this.AddMessage("SELECT_DRIVE_DIALOG_SEARCH_DRIVE_LIST_GROUP", "検索ドライブ(&D)");
                this.AddMessage("SELECT_DRIVE_DIALOG_SEARCH_DRIVE_STATUS_SEARCH", "検索ドライブ(NTFS)");
                this.AddMessage("SELECT_DRIVE_DIALOG_SEARCH_DRIVE_STATUS_NO", "検索対象外(NTFS)");
                this.AddMessage("SELECT_DRIVE_DIALOG_EARCH_DRIVE_STATUS_DISABLE", "検索不可ドライブ");
                this.AddMessage("SELECT_DRIVE_DIALOG_NEW_DRIVE_GROUP", "新しいドライブの検索(&N)");
                this.AddMessage("SELECT_DRIVE_DIALOG_NEW_DRIVE_ALLOW", "検索する");
                this.AddMessage("SELECT_DRIVE_DIALOG_NEW_DRIVE_DENY", "検索しない");
                // This is the last built-in default. Any ID registered after this point comes only
                // from the message file.
                this.AddMessage("SELECT_DRIVE_DIALOG_NEW_DRIVE_SELECT_DIALOG", "ダイアログで選択する");

                //ここまで
                if (System.IO.File.Exists(sMessageFilePath) == true) {
                    // A missing file is not an error: reading is skipped and the method still
                    // returns true with only the built-in texts. File.Exists returns false for a
                    // null or empty path instead of throwing. StreamReader opened from a path
                    // reads UTF-8 by default and switches encoding only on a byte order mark, so
                    // the file should be UTF-8 or carry a BOM.
                    using (StreamReader sr = new StreamReader(sMessageFilePath)) {

                        string sLine = "";
                        // This preallocated array is replaced by the result of Split on every data
                        // line; only its Length is tested.
                        string[] sLineData = new string[2];

                        // Peek returns the next character code without consuming it, or -1 at the
                        // end of the stream, so the loop stops at the end of the file.
                        while (sr.Peek() > 0) {
                            // ReadLine strips the CR, LF or CRLF ending, so a value read from the
                            // file never contains a line break.
                            sLine = sr.ReadLine();

                            // 先頭が#, 本文が０の場合はスルー
                            if (sLine.Length > 0 && sLine.Substring(0, 1).Equals("#") == false) {
                                // Only non-empty lines whose first character is not # reach this
                                // split; a # later in a line is data. For example, "KEY\tText"
                                // gives two fields, "KEY" alone gives one and "KEY\tA\tB" gives
                                // three. Lines with one or three fields are skipped silently, so a
                                // message text cannot contain a tab. Spaces around the tab stay in
                                // the ID and the text.
                                sLineData = sLine.Split('\t');
                                if (sLineData.Length == 2) {
                                    // Later lines win. A repeated ID replaces the built-in default
                                    // and any earlier line with that ID, and an ID with no default
                                    // is added as a new message.
                                    this.AddMessage(sLineData[0], sLineData[1]);
                                }
                            }
                        }
                    }
                }
                // True means only that no exception was raised, not that the file existed or that
                // any line was used.
                return true;

            } catch (Exception e) {
                // This builds the same calling-chain trace as in the constructor.
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR
                                                , "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + System.Environment.NewLine + st.ToString());
                // Entries added before the failure remain: the defaults up to the failing point
                // and any file lines already read. The table can therefore be left partly updated
                // when false is returned.
                return false;
            }
        }

        // *********************************************
        // 指定したIDのメッセージを返す
        // *********************************************
        public string GetMessage(string sMessageID, params object[] objLogArg) {

            // Looks up the stored text and, when arguments are given, formats it with
            // string.Format under the current culture. An unknown ID logs a warning and returns an
            // empty string. A known ID without arguments returns the stored text unchanged, braces
            // included. A null ID, a format error or an empty stored text also produce an empty
            // string, so callers cannot tell these cases apart from the result.
            try {
                // 指定したメッセージIDが登録されていない場合は””を返す。
                if (dictionaryMessage.ContainsKey(sMessageID) == false) {
                    // The warning names the missing ID, so a misspelt ID in a caller, or one
                    // absent from both defaults and file, appears in the log instead of raising an
                    // exception.
                    common.clsLogger.WriteLog(common.LogLevel.WARNING
                                                    , "メッセージID未登録 : " + sMessageID);
                    return "";
                }

                // メッセージを生成
                string sSendMessage = "";
                // objLogArg is null only when a caller passes null explicitly; calling with no
                // extra arguments gives an empty array. Both cases return the raw text.
                if (objLogArg != null) {
                    if (objLogArg.Length >= 1) {
                        // For example, the SEARCHWINDOW_ITEM_COPY text with arguments ("D:\", 3)
                        // has {0} replaced by D:\ and {1} by 3. On this path a literal brace in
                        // the stored text must be doubled as {{ or }}. Otherwise FormatException
                        // is thrown and caught below.
                        sSendMessage = string.Format(dictionaryMessage[sMessageID], objLogArg);
                    } else {
                        // With no arguments no formatting happens, so {0} and single braces come
                        // back exactly as stored.
                        sSendMessage = dictionaryMessage[sMessageID];
                    }
                } else {
                    sSendMessage = dictionaryMessage[sMessageID];

                }
                return sSendMessage;

            } catch (Exception e) {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR
                                                , "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + System.Environment.NewLine + st.ToString());
                // This is the same empty string returned for an unknown ID. Only the log level and
                // the stack trace in the log tell the two cases apart.
                return "";
            }
        }

        // *********************************************
        // メッセージを設定する
        // *********************************************
        private bool AddMessage(string sMessageID, string sMessage) {
            // The single write path for the table: it adds a new ID or replaces the text of an
            // existing one, so the order of registration decides which text survives. A null ID
            // makes ContainsKey throw ArgumentNullException, which is logged and reported as
            // false. A null text is stored as given; GetMessage then returns null for it without
            // arguments, and an empty string with arguments. Every call in this document ignores
            // the return value.
            try {
                // ディクショナリに存在しなければ追加、存在すれば上書きする
                if (dictionaryMessage.ContainsKey(sMessageID) == false) {
                    // Add is reached only after ContainsKey returns false, since Add throws
                    // ArgumentException for a key that already exists.
                    dictionaryMessage.Add(sMessageID, sMessage);
                } else {
                    dictionaryMessage[sMessageID] = sMessage;
                }
                // True is returned after either branch, whether the ID was new or replaced.
                return true;

            } catch (Exception e) {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR
                                                , "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + System.Environment.NewLine + st.ToString());
                // False is returned only when an exception was caught; the table is unchanged for
                // this ID in that case.
                return false;
            }
        }
    }
}
