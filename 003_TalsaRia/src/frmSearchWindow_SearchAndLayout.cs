/*
 * Runs file-name searches on a background task and feeds the results into a virtual list view, and
 * also lays out the search window, builds its fonts, keeps the search-word history and switches
 * the search inputs on or off. A search checks its conditions and maps the saved sort setting to a
 * database sort type. It then cancels any running search by waiting until the previous task's
 * continuation sets ctsSearchCancel to null, clears the list state and queues
 * Program.mftSearch.SearchMftDatabase, which writes into shared byte buffers, counts and
 * completion flags passed by ref. AddSearchResultData appends batches of folder and file records
 * after nListViewDataCount in listViewData and grows VirtualListSize to match. Layout must run
 * SettingTextFont first, because the positions it computes depend on control sizes after the font
 * change.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using common;
using TorriLia;

namespace TalsaRia
{
    /// <summary>
    /// 検索ウィンドウの表示を行う
    /// </summary>
    public partial class frmSearchWindow : Form
    {
        /// <summary>
        /// 検索ウィンドウアクティブ時刻
        /// </summary>

        /// <summary>
        /// ファイル名検索データベースを検索する
        /// </summary>
        /// <param name="sSearchWord">検索条件文字列 null→条件外</param>
        /// <returns>true:正常 false:異常</returns>
        private bool SearchFileDatabase(string sSearchWord)
        {
            // Every setup step below sits in this try: an exception is logged at CRITICAL with a
            // stack trace and the method returns false. Exceptions inside the queued task are not
            // caught here, because Task.Run only starts that work.
            try
            {
                // GetSearchQueryValue fills queryValue through ref. If it fails, the method
                // returns before any list, status or cancellation state has changed.
                clsSearchQueryValue queryValue = new clsSearchQueryValue();

                // 検索条件指定値取得
                if (!GetSearchQueryValue(ref queryValue))
                {
                    clsLogger.WriteLog(LogLevel.INFORMATION, "検索実行 : 検索条件値チェックエラー");
                    return false;
                }

                // 検索条件空かつ条件追加なしなら終了
                if (string.IsNullOrEmpty(sSearchWord) && !queryValue.bSearchQuery)
                {
                    // Reached only when the word is null or empty and queryValue.bSearchQuery is
                    // false. Either a word or extra conditions alone is enough to search. Nothing
                    // is cleared on this path, so the previous results stay in the list, and focus
                    // goes back to the input box.
                    toolStripStatusLabelStatus.Text = Program.messsageData.GetMessage("SEARCHWINDOW_NO_SEARCH_QUERY");
                    toolStripSearchProgressBar.Visible = false;
                    clsLogger.WriteLog(LogLevel.INFORMATION, "検索ウィンドウ ステータスバーメッセージ : " + toolStripStatusLabelStatus.Text);
                    comboBoxSearchWord.Focus();
                    return false;
                }

                // 検索条件入力パネル 格納
                ToggleQueryPanel(false);

                // Hides the not-found label left over from an earlier search before the new one
                // starts.
                lblNotFound.Visible = false;

                // Records the start time of this search in the shared dtFormActive field.
                dtFormActive = DateTime.Now;

                // ソート条件変換
                SEARCH_SORT_COLUMN_TYPE dbSortColumnType;
                // The setting's column index is not in enum order, because index 1 maps to
                // PARENT_FOLDER. Any value outside 0–4 falls back to FILENAME, so a stored value
                // of 7 sorts by file name.
                switch (Program.mainData.GetSortColumn())
                {
                    case 0:
                        dbSortColumnType = SEARCH_SORT_COLUMN_TYPE.FILENAME;
                        break;
                    case 2:
                        dbSortColumnType = SEARCH_SORT_COLUMN_TYPE.SIZE;
                        break;
                    case 3:
                        dbSortColumnType = SEARCH_SORT_COLUMN_TYPE.TIME;
                        break;
                    case 4:
                        dbSortColumnType = SEARCH_SORT_COLUMN_TYPE.ATTRIBUTE;
                        break;
                    case 1:
                        dbSortColumnType = SEARCH_SORT_COLUMN_TYPE.PARENT_FOLDER;
                        break;
                    default:
                        dbSortColumnType = SEARCH_SORT_COLUMN_TYPE.FILENAME;
                        break;
                }
                // The sort order is read once on the UI thread and captured, with the sort type,
                // by the task closure below.
                bool SortOrderAsc = Program.mainData.GetSortAsc();

                // Estimates how many rows fit in the list, plus 10. For example, a client height
                // of 400 with 16-pixel images gives 400/16 = 25, plus 10 = 35, with integer
                // division dropping any remainder. If SmallImageList is null, this line throws and
                // the catch returns false.
                int nDisplayCount = listViewSearchResult.ClientSize.Height / listViewSearchResult.SmallImageList.ImageSize.Height + 10;

                // 前回の検索タスク中断
                if (ctsSearchCancel != null)
                {
                    // 検索中の場合は検索停止を指示する
                    clsLogger.WriteLog(LogLevel.INFORMATION, "前回検索処理中断 : " + sSearchWordLast);
                    // Cancel only signals the token. The loop then blocks the UI thread for up to
                    // 30 × 100 ms = 3 seconds, waiting for ctsSearchCancel to become null, which
                    // only the previous task's continuation does.
                    ctsSearchCancel.Cancel();
                    int nWait = 0;
                    for (nWait = 0; nWait < 30; nWait++)
                    {
                        if (ctsSearchCancel == null)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }

                    // 検索停止完了待ちタイムアウト発生？
                    if (ctsSearchCancel != null)
                    {
                        // On timeout the old token source stays in the field and no new search is
                        // queued. The next call will signal it and wait again.
                        clsLogger.WriteLog(LogLevel.WARNING, "前回検索中断エラー発生 : " + sSearchWordLast);
                        return false;
                    }

                    clsLogger.WriteLog(LogLevel.INFORMATION, "前回検索処理中断処理完了 : " + sSearchWordLast);
                }

                // キャンセル用トークン作成
                ctsSearchCancel = new CancellationTokenSource();

                // 前回検索条件記憶
                sSearchWordLast = sSearchWord;

                // 検索結果クリア
                listViewSearchResult.VirtualListSize = 0;
                // Resetting the count makes AddSearchResultData write the new results from index 0
                // over the old slots. listViewData itself is kept. Because VirtualListSize was set
                // to 0 just above, the first batch of results triggers the first-row selection in
                // AddSearchResultData.
                nListViewDataCount = 0;
                dicListViewItem.Clear();

                // 前回の検索結果をリセット
                toolStripStatusLabelProgress.Text = Program.messsageData.GetMessage("SEARCHWINDOW_SEARCHING");
                // Clears the old status text while the progress label shows the searching message.
                toolStripStatusLabelStatus.Text = "";
                // The progress bar is shown at an initial value of 10. SettingSearchWindowLayout
                // hides it, and the no-query path above hides it again.
                toolStripSearchProgressBar.Value = 10;
                toolStripSearchProgressBar.Visible = true;
                clsLogger.WriteLog(LogLevel.INFORMATION, "検索ウィンドウ 検索状況メッセージ : " + toolStripStatusLabelProgress.Text);

                // DB検索タスク実行
                Task.Run(() =>
                {
                    // メッセージ応答用IDシーケンス番号
                    nMessageSeqNo = DateTime.Now.Ticks;

                    // 検索結果返却バイト配列 検索結果有効バイトサイズ
                    nSearchFolderResultBytes = 0;
                    // The byte counts and completion flags are reset on the background thread
                    // before the search. They are passed by ref together with the result byte
                    // arrays, so SearchMftDatabase writes straight into these form fields instead
                    // of returning results.
                    bSearchFolderComplateFlag = false;
                    nSearchFileResultBytes = 0;
                    bSearchFileComplateFlag = false;

                    // The nMessageSeqNo tick value is passed with the request. ctsSearchCancel is
                    // passed by ref, so the search works with the field itself. A false return is
                    // only logged, and the continuation still runs.
                    if (!Program.mftSearch.SearchMftDatabase(
                        sSearchWord, dbSortColumnType, SortOrderAsc, queryValue,
                        nDisplayCount, nMessageSeqNo, 
                        ref byteSearchFolderResult, 
                        ref nSearchFolderResultBytes, ref bSearchFolderComplateFlag, 
                        ref byteSearchFileResult, 
                        ref nSearchFileResultBytes, ref bSearchFileComplateFlag, 
                        ref ctsSearchCancel))
                    {
                        // DB検索ができなかった ※ファイルをオープンできないとかネットワーク越しなど
                        clsLogger.WriteLog(LogLevel.ERROR, "MFTデータベース検索実行エラー : " + nMessageSeqNo.ToString());
                    }
                }, ctsSearchCancel.Token).ContinueWith(task =>
                {
                    // 後処理

                    // キャンセルトークン解放
                    clsLogger.WriteLog(LogLevel.INFORMATION, "検索タスク完了処理開始");
                    // ContinueWith without options runs whether the task finished, faulted or was
                    // cancelled before it started. It runs on a thread-pool thread. Disposing the
                    // source and clearing the field here is the signal that the wait loop above
                    // polls for.
                    if (ctsSearchCancel != null)
                    {
                        ctsSearchCancel.Dispose();  // リソースの解放
                        ctsSearchCancel = null;
                    }
                    clsLogger.WriteLog(LogLevel.INFORMATION, "検索タスク完了処理完了");
                });

                // 検索履歴に保存
                UpdateSearchBox(sSearchWord);

                // By this point the word has already been stored at the top of the history, even
                // though the search itself may still fail later.
                clsLogger.WriteLog(LogLevel.INFORMATION, "検索結果更新待ち開始 : " + nMessageSeqNo.ToString());
                // The method returns true as soon as the task is queued, before any result exists.
                // The timer is only switched on if it is not already running.
                if (!timerSearchResult.Enabled)
                {
                    timerSearchResult.Enabled = true;
                }

                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                // TargetSite and the full exception text are logged together with a fresh stack
                // trace of this call path.
                clsLogger.WriteLog(LogLevel.CRITICAL, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// 検索ウィンドウの各コントロールのレイアウトを設定する
        /// </summary>
        /// <returns>true:正常 false:異常</returns>
        private bool SettingSearchWindowLayout(int nSearchWindowTextSize)
        {
            // Order matters here: fonts first, then control sizes and positions, button images,
            // the status bar, the list, the query panel and header, the window position, and
            // finally display. An exception logs and returns false, which can leave the window
            // unshown.
            try
            {
                // フォント設定
                SettingTextFont(nSearchWindowTextSize);

                // The input box starts empty and focused each time the layout is applied.
                comboBoxSearchWord.Text = "";
                comboBoxSearchWord.Focus();

                // This first pass sets full widths. They are narrowed further down once the button
                // positions are known.
                comboBoxSearchWord.Width = this.ClientSize.Width;
                txtSearchQuery.Width = this.ClientSize.Width;
                // The condition text box is stacked 2 pixels under the word box and aligned with
                // its left edge.
                txtSearchQuery.Top = comboBoxSearchWord.Bottom + 2;
                txtSearchQuery.Left = comboBoxSearchWord.Left;

                btnSearch.Top = comboBoxSearchWord.Top;
                // Both buttons span the height of the two stacked rows. The search button is
                // square, and the query button is 70% as wide. For example, a 50-pixel height
                // gives a 50-wide search button and a query button of (int)(50 × 0.7) = 35.
                btnSearch.Height = txtSearchQuery.Bottom - comboBoxSearchWord.Top;
                btnSearch.Width = btnSearch.Height;

                btnQuery.Top = comboBoxSearchWord.Top;
                btnQuery.Height = btnSearch.Height;
                btnQuery.Width = (int)(btnQuery.Height * 0.7);

                // The buttons are right-aligned with 1-pixel gaps. With a client width of 500, the
                // query button's Left is 500 − 35 − 1 = 464, the search button's Left is 464 − 50
                // − 1 = 413, and the input boxes become 412 wide.
                btnQuery.Left = this.ClientSize.Width - btnQuery.Width - 1;
                btnSearch.Left = btnQuery.Left - btnSearch.Width - 1;

                comboBoxSearchWord.Width = btnSearch.Left - 1;
                txtSearchQuery.Width = comboBoxSearchWord.Width;

                // Captions are cleared so that only the centred background images show.
                btnSearch.Text = "";
                btnSearch.BackgroundImageLayout = ImageLayout.Center;

                btnQuery.Text = "";
                btnQuery.BackgroundImageLayout = ImageLayout.Center;

                // The icon size is 4/5 of the button's smaller client side after margins. For
                // example, a 50×50 client with 3-pixel margins gives (50 − 6) × 4 / 5 = 35.
                if (btnSearch.ClientSize.Width < btnSearch.ClientSize.Height)
                {
                    nButtonSize = (btnSearch.ClientSize.Width - btnSearch.Margin.Left - btnSearch.Margin.Right) * 4 / 5;
                }
                else
                {
                    nButtonSize = (btnSearch.ClientSize.Height - btnSearch.Margin.Top - btnSearch.Margin.Bottom) * 4 / 5;
                }

                // Picks the largest stock icon that does not exceed nButtonSize, so 35 selects the
                // 32-pixel images. From 64 upward the search image is scaled to nButtonSize − 8,
                // so 80 gives 72×72, while the query image stays at 48.
                if (nButtonSize < 24)
                {
                    btnSearch.BackgroundImage = new Bitmap(MainResource.SearchButton_16.ToBitmap());
                    btnQuery.BackgroundImage = MainResource.QueryOpenButton_16.ToBitmap();
                }
                else if (nButtonSize < 32)
                {
                    btnSearch.BackgroundImage = new Bitmap(MainResource.SearchButton_24.ToBitmap());
                    btnQuery.BackgroundImage = MainResource.QueryOpenButton_24.ToBitmap();
                }
                else if (nButtonSize < 48)
                {
                    btnSearch.BackgroundImage = new Bitmap(MainResource.SearchButton_32.ToBitmap());
                    btnQuery.BackgroundImage = MainResource.QueryOpenButton_32.ToBitmap();
                }
                else if (nButtonSize < 64)
                {
                    btnSearch.BackgroundImage = new Bitmap(MainResource.SearchButton_48.ToBitmap());
                    btnQuery.BackgroundImage = MainResource.QueryOpenButton_48.ToBitmap();
                }
                else
                {
                    btnSearch.BackgroundImage = new Bitmap(MainResource.SearchButton_48.ToBitmap(), nButtonSize - 8, nButtonSize - 8);
                    btnQuery.BackgroundImage = MainResource.QueryOpenButton_48.ToBitmap();
                }

                // Both status texts are cleared before the labels are sized.
                toolStripStatusLabelStatus.Text = "";
                toolStripStatusLabelProgress.Text = "";

                toolStripStatusLabelStatus.Width = this.ClientSize.Width;

                // Text was just cleared, so this branch runs here and leaves the label holding a
                // single full-width space.
                if (string.IsNullOrEmpty(toolStripStatusLabelStatus.Text))
                {
                    toolStripStatusLabelStatus.Text = "　";
                }

                // The status labels and progress bar are 2 pixels shorter than the strip. The bar
                // is fixed at 40 pixels wide and stays hidden until a search shows it.
                toolStripStatusLabelStatus.Height = statusStripSearchWindow.Height - 2;
                toolStripStatusLabelProgress.Height = toolStripStatusLabelStatus.Height;
                toolStripSearchProgressBar.Height = toolStripStatusLabelStatus.Height;
                toolStripSearchProgressBar.Width = 40;
                toolStripSearchProgressBar.Visible = false;

                // The list fills the area between the condition box and the status strip, with
                // 2-pixel gaps. For example, a client height of 600, a list top of 54 and a
                // 22-pixel strip give 600 − 54 − 22 − 2 = 522.
                listViewSearchResult.Top = txtSearchQuery.Bottom + 2;
                listViewSearchResult.Height = this.ClientSize.Height - listViewSearchResult.Top - statusStripSearchWindow.Height - 2;
                listViewSearchResult.Left = 0;
                listViewSearchResult.Width = this.ClientSize.Width;

                // The not-found label takes the list's colours and sits 2 pixels inside its
                // top-left corner, hidden until needed.
                lblNotFound.BackColor = listViewSearchResult.BackColor;
                lblNotFound.ForeColor = listViewSearchResult.ForeColor;
                lblNotFound.Text = "";
                lblNotFound.Top = listViewSearchResult.Top + 2;
                lblNotFound.Left = listViewSearchResult.Left + 2;
                lblNotFound.Visible = false;

                // 検索条件入力パネル レイアウト変更
                SetQueryPanelLayout();

                SetListViewHeader();

                // 前回ウィンドウ位置指定表示有効チェック
                if (Program.mainData.GetBeforeWindowSize())
                {
                    // Left and Top only take effect when the form is first shown if StartPosition
                    // is Manual. The stored values are applied here without any range check.
                    this.StartPosition = FormStartPosition.Manual;
                    this.Left = Program.mainData.GetSearchWindowLeft();
                    this.Top = Program.mainData.GetSearchWindowTop();
                    this.Width = Program.mainData.GetSearchWindowWidth();
                    this.Height = Program.mainData.GetSearchWindowHeight();
                }
                else
                {
                    this.StartPosition = FormStartPosition.WindowsDefaultLocation;
                }
                clsLogger.WriteLog(LogLevel.INFORMATION, "検索ウィンドウ表示 : (" + this.Left.ToString() + "," + this.Top.ToString() + ")-(" + this.Width.ToString() + "," + this.Height.ToString() + ")");

                // The window is shown, repainted and activated only after every size and position
                // is set.
                this.Visible = true;
                this.Refresh();
                this.Activate();

                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.CRITICAL, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// 検索ウィンドウ各コントロールのフォント作成
        /// </summary>
        /// <param name="nTextSize">テキストサイズ(%)</param>
        /// <returns>true:正常 false:異常</returns>
        private bool SettingTextFont(int nTextSize)
        {
            // Any exception outside the trial font creation below is logged and returns false
            // without saving the size.
            try
            {
                // 入力値チェック
                if ((nTextSize != 200)
                    && (nTextSize != 150)
                    && (nTextSize != 100)
                    && (nTextSize != 75)
                    && (nTextSize != 50))
                {
                    // Only 200, 150, 100, 75 and 50 are accepted. Any other value, for example
                    // 120, is logged and replaced by 100.
                    clsLogger.WriteLog(LogLevel.WARNING, "テキストサイズ設定 : テキストサイズ不正によりデフォルトに変更 " + nTextSize.ToString() + "→" + 100.ToString());
                    nTextSize = 100;
                }

                // 検索ウィンドウ専用フォント設定 ※未設定はデフォルトフォント使用
                string sForeFontFamily = Program.mainData.GetFontFamilyName();
                // Float division keeps fractional scales. For example, 12 × (75 / 100f) = 9.0,
                // whereas integer division would give 0.
                float nFontSize = Program.mainData.GetFontSize() * ((float)nTextSize / (float)100);
                bool bApplyFontEnable = false;    // 指定フォント適用可否

                // フォント使用フラグがON、フォント名未設定、サイズ0以下はデフォルトとする
                if (Program.mainData.GetFontCustom() && !string.IsNullOrEmpty(sForeFontFamily) && nFontSize > 0)
                {
                    // 指定フォント作成してみる
                    try
                    {
                        // The font is built only to test whether the stored family and size can be
                        // constructed, and is disposed at once. A throw sends the code back to the
                        // default font.
                        Font font = new Font(sForeFontFamily, nFontSize);
                        font.Dispose();
                        bApplyFontEnable = true;
                    }
                    catch
                    {
                        // ここに入った場合はフォント作成エラーを考慮
                        clsLogger.WriteLog(LogLevel.WARNING, "フォント作成エラー フォント名＝{0} フォントサイズ＝{1}", sForeFontFamily, nFontSize);
                        bApplyFontEnable = false;
                    }
                }

                // 指定フォントが適用不可ならデフォルトフォント使用
                if (!bApplyFontEnable)
                {
                    // The fallback scales Control.DefaultFont by the same percentage. For example,
                    // a 9-point default at 150% becomes 13.5.
                    sForeFontFamily = Control.DefaultFont.Name;
                    nFontSize = Control.DefaultFont.Size * ((float)nTextSize / (float)100);
                }

                // Each control gets its own Font instance built from the same family and size.
                comboBoxSearchWord.Font = new Font(sForeFontFamily, nFontSize);
                txtSearchQuery.Font = new Font(sForeFontFamily, nFontSize);
                btnSearch.Font = new Font(sForeFontFamily, nFontSize);
                btnQuery.Font = new Font(sForeFontFamily, nFontSize);
                listViewSearchResult.Font = new Font(sForeFontFamily, nFontSize);
                statusStripSearchWindow.Font = new Font(sForeFontFamily, nFontSize);
                toolStripStatusLabelStatus.Font = new Font(sForeFontFamily, nFontSize);
                toolStripStatusLabelProgress.Font = new Font(sForeFontFamily, nFontSize);

                // Saves the checked percentage, so an invalid input is stored as 100.
                Program.mainData.SetSearchWindowTextSize(nTextSize);

                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.CRITICAL, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// 検索文字列履歴をコンボボックスに登録
        /// </summary>
        /// <returns>true:正常 false:異常</returns>
        private bool SettingSearchWordHistory()
        {
            try
            {
                // The drop-down is rebuilt from the stored history on each call.
                comboBoxSearchWord.Items.Clear();

                string[] sWordHistory = Program.mainData.GetSearchStringHistory();

                // Loading stops at the first null or empty entry, or after 10 items. A stored
                // history of ["a", "", "b"] loads only "a". A null array throws here and the
                // method returns false.
                for (int nIndex = 0; nIndex < sWordHistory.Length; nIndex++)
                {
                    // 10を超えたら終了　未入力も終了
                    if (nIndex >= 10 || string.IsNullOrEmpty(sWordHistory[nIndex]))
                    {
                        break;
                    }

                    comboBoxSearchWord.Items.Add(sWordHistory[nIndex]);
                }

                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.CRITICAL, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// 検索文字列履歴を更新する
        /// </summary>
        /// <param name="sSearchWord">検索文字列</param>
        /// <returns>true:正常 false:異常</returns>
        private bool UpdateSearchBox(string sSearchWord)
        {
            try
            {
                // すでに格納されていたら一度削除
                for (int nWord = 0; nWord < comboBoxSearchWord.Items.Count; nWord++)
                {
                    // CompareTo is culture-sensitive. The word is compared against each item with
                    // its surrounding spaces trimmed, and only the first match is removed so it
                    // can be re-added at the top.
                    if (sSearchWord.CompareTo(comboBoxSearchWord.Items[nWord].ToString().Trim()) == 0)
                    {
                        comboBoxSearchWord.Items.RemoveAt(nWord);
                        comboBoxSearchWord.Text = sSearchWord;
                        break;
                    }
                }

                // The newest word always goes to index 0. A word already present is moved to the
                // top and the count stays the same. A new word added to 10 items makes 11, so the
                // item at index 10 is dropped.
                comboBoxSearchWord.Items.Insert(0, sSearchWord);

                if (comboBoxSearchWord.Items.Count > 10)
                {
                    int nDelete = comboBoxSearchWord.Items.Count - 1;
                    comboBoxSearchWord.Items.RemoveAt(nDelete);
                }

                // 文字列配列作成
                string[] sWordHistory = new string[comboBoxSearchWord.Items.Count];
                // The items are copied in display order, which is the same order
                // SettingSearchWordHistory reads back.
                for (int nWord = 0; nWord < comboBoxSearchWord.Items.Count; nWord++)
                {
                    sWordHistory[nWord] = comboBoxSearchWord.Items[nWord].ToString();
                }

                // 検索履歴を保存
                Program.mainData.SetSearchStringHistory(sWordHistory);

                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.CRITICAL, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// 検索結果データリストに情報を追加する
        /// </summary>
        /// <param name="dicParentFolderPath">親フォルダパステーブル</param>
        /// <param name="listResultFolder">追加データ フォルダ情報</param>
        /// <param name="nFolderInfoCount">有効データ件数 フォルダ情報</param>
        /// <param name="listResultFile">追加データ ファイル情報</param>
        /// <param name="nFileInfoCount">有効データ件数 ファイル情報</param>
        /// <returns>true:正常 false:異常</returns>
        private bool AddSearchResultData
            (Dictionary<byte, Dictionary<int, string>> dicParentFolderPath,
            clsDataFormat.clsSearchResultDataFolderInfoValue[] listResultFolder, int nFolderInfoCount,
            clsDataFormat.clsSearchResultDataFileInfoValue[] listResultFile, int nFileInfoCount)
        {
            // Each batch is appended after the rows already held. Folder records are written
            // before file records within a call. Any exception is logged and returns false.
            try
            {
                // 親フォルダパステーブルがあればリストビュー用テーブルに追加
                if (dicParentFolderPath != null)
                {
                    // Merges the incoming parent-folder paths by drive ID and record number into
                    // the list view's own table, which is kept across calls. If an entry already
                    // exists, the first path stays and the duplicate is only logged.
                    foreach (var driveID in dicParentFolderPath.Keys)
                    {
                        var parentFolderDic = dicParentFolderPath[driveID];
                        foreach (var folderRecordNo in parentFolderDic.Keys)
                        {
                            // テーブル生成
                            if (dicListViewParentFolderPath == null)
                            {
                                // The table is created lazily, on the first parent-folder entry
                                // that arrives.
                                dicListViewParentFolderPath = new Dictionary<byte, Dictionary<int, string>>();
                            }

                            // ドライブ識別子なし登録
                            if (!dicListViewParentFolderPath.ContainsKey(driveID))
                            {
                                dicListViewParentFolderPath.Add(driveID, new Dictionary<int, string>());
                            }
                            if (dicListViewParentFolderPath[driveID].ContainsKey(folderRecordNo))
                            {
                                // データベースには存在しないレコード番号だけが入っているはず ※取得できない場合もある
                                clsLogger.WriteLog(LogLevel.INFORMATION, "登録済み親フォルダパス情報 : " + driveID.ToString() + " " + folderRecordNo.ToString() + "  " + dicParentFolderPath[driveID][folderRecordNo]);

                                // リストビューにメモリに登録済みであれば何もしない
                            }
                            else
                            {
                                dicListViewParentFolderPath[driveID].Add(folderRecordNo, dicParentFolderPath[driveID][folderRecordNo]);
                            }
                        }
                    }
                }

                // リストビューにデータ追加 フォルダ情報取得
                if (nFolderInfoCount > 0 && listResultFolder != null)
                {
                    // The array grows only to exactly the size needed and never shrinks. For
                    // example, a length of 100 holding 95 rows plus 10 folders is resized to 105.
                    // The first allocation is sized to the first batch.
                    if (listViewData == null)
                    {
                        listViewData = new clsListViewValue[nFolderInfoCount];
                    }
                    else if(listViewData.Length < nListViewDataCount + nFolderInfoCount)
                    {
                        clsLogger.WriteLog(LogLevel.INFORMATION, "リストビューデータリスト件数調整 : " + listViewData.Length.ToString() + "件→" + (nListViewDataCount + nFolderInfoCount).ToString() + "件");
                        Array.Resize(ref listViewData, nListViewDataCount + nFolderInfoCount);
                    }

                    for (int nIndex = 0; nIndex < nFolderInfoCount; nIndex++)
                    {
                        // A new object is made for each slot, which replaces any row left over
                        // from the previous search.
                        listViewData[nListViewDataCount + nIndex] = new clsListViewValue();
                        listViewData[nListViewDataCount + nIndex].byteDriveID = listResultFolder[nIndex].byteDriveID;
                        listViewData[nListViewDataCount + nIndex].nParentMftRecordNo = listResultFolder[nIndex].nParentMftRecordNo;
                        listViewData[nListViewDataCount + nIndex].nMftRecordNo = listResultFolder[nIndex].nMftRecordNo;
                        // Folder rows always get name index 0 and size 0. Their name comes from
                        // sFolderName.
                        listViewData[nListViewDataCount + nIndex].byteMultiFileNameIndex = 0;
                        listViewData[nListViewDataCount + nIndex].nFileAttribute = listResultFolder[nIndex].nFileAttribute;
                        listViewData[nListViewDataCount + nIndex].nCreateTime = listResultFolder[nIndex].nCreateTime;
                        listViewData[nListViewDataCount + nIndex].nUpdateTime = listResultFolder[nIndex].nUpdateTime;
                        listViewData[nListViewDataCount + nIndex].nFileSize = 0;
                        // bDetailInfo is true only when a name arrived with the record, as set
                        // just below.
                        listViewData[nListViewDataCount + nIndex].sFileName = listResultFolder[nIndex].sFolderName;

                        // データが格納されているかどうかで詳細情報あるなしを判定できる
                        if (!string.IsNullOrEmpty(listResultFolder[nIndex].sFolderName))
                        {
                            // 詳細情報あり
                            listViewData[nListViewDataCount + nIndex].bDetailInfo = true;
                        }
                        else
                        {
                            // 詳細情報なし
                            listViewData[nListViewDataCount + nIndex].bDetailInfo = false;
                        }
                    }

                    // The counter advances after the copy, so the next batch, file or folder,
                    // continues from here.
                    nListViewDataCount += nFolderInfoCount;
                }

                // リストビューにデータ追加 ファイル情報取得
                if (nFileInfoCount > 0 && listResultFile != null)
                {
                    if (listViewData == null)
                    {
                        listViewData = new clsListViewValue[nFileInfoCount];
                    }
                    else if (listViewData.Length < nListViewDataCount + nFileInfoCount)
                    {
                        clsLogger.WriteLog(LogLevel.INFORMATION, "リストビューデータリスト件数調整 : " + listViewData.Length.ToString() + "件→" + (nListViewDataCount + nFileInfoCount).ToString() + "件");
                        Array.Resize(ref listViewData, nListViewDataCount + nFileInfoCount);
                    }

                    for (int nIndex = 0; nIndex < nFileInfoCount; nIndex++)
                    {
                        // File rows carry their own name index and size from the search result.
                        listViewData[nListViewDataCount + nIndex] = new clsListViewValue();
                        listViewData[nListViewDataCount + nIndex].byteDriveID = listResultFile[nIndex].byteDriveID;
                        listViewData[nListViewDataCount + nIndex].nParentMftRecordNo = listResultFile[nIndex].nParentMftRecordNo;
                        listViewData[nListViewDataCount + nIndex].nMftRecordNo = listResultFile[nIndex].nMftRecordNo;
                        listViewData[nListViewDataCount + nIndex].byteMultiFileNameIndex = listResultFile[nIndex].byteMultiFileNameIndex;
                        listViewData[nListViewDataCount + nIndex].nFileAttribute = listResultFile[nIndex].nFileAttribute;
                        listViewData[nListViewDataCount + nIndex].nCreateTime = listResultFile[nIndex].nCreateTime;
                        listViewData[nListViewDataCount + nIndex].nUpdateTime = listResultFile[nIndex].nUpdateTime;
                        listViewData[nListViewDataCount + nIndex].nFileSize = listResultFile[nIndex].nFileSize;
                        listViewData[nListViewDataCount + nIndex].sFileName = listResultFile[nIndex].sFileName;

                        // データが格納されているかどうかで詳細情報あるなしを判定できる
                        if (!string.IsNullOrEmpty(listResultFile[nIndex].sFileName))
                        {
                            // 詳細情報あり
                            listViewData[nListViewDataCount + nIndex].bDetailInfo = true;
                        }
                        else
                        {
                            // 詳細情報なし
                            listViewData[nListViewDataCount + nIndex].bDetailInfo = false;
                        }

                    }

                    // After this, nListViewDataCount equals the total number of filled rows.
                    nListViewDataCount += nFileInfoCount;
                }

                // 最初に件数が0から増加したなら選択状態を作る
                bool bListViewReset = false;
                // True only on the batch that takes the list from empty to non-empty, which
                // happens right after SearchFileDatabase resets VirtualListSize to 0.
                if (listViewSearchResult.VirtualListSize == 0 && nListViewDataCount > 0)
                {
                    // コントロールにフォーカス移動 件数がないとエラーになる
                    bListViewReset = true;
                }

                // リストビューにデータ追加設定
                listViewSearchResult.VirtualListSize = nListViewDataCount;
                // The list's virtual size follows the row count, and the list is redrawn.
                listViewSearchResult.Refresh();

                // 初回選択制御
                if (bListViewReset)
                {
                    // 検索文字列の末尾にカーソル移動
                    if (comboBoxSearchWord.Text.Length > 0)
                    {
                        // Puts the caret at the end of the word with nothing selected.
                        comboBoxSearchWord.Select(comboBoxSearchWord.Text.Length, 0);
                    }

                    // Focus moves to the list and row 0 is selected. This runs only once rows
                    // exist, because the list's own comment notes that an empty list errors here.
                    listViewSearchResult.Focus();
                    listViewSearchResult.SelectedIndices.Add(0);
                }

                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.CRITICAL, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// 検索条件入力可能コントロールの有効／無効切替
        /// </summary>
        /// <param name="bEnable">true:有効 false:無効</param>
        private void EnableSearch(bool bEnable)
        {
            try
            {
                // Any exception in this method is logged and swallowed, because it returns
                // nothing.
                clsLogger.WriteLog(LogLevel.INFORMATION, "検索可能コントロール 有効／無効切替 : " + bEnable.ToString());

                // Runs before the enable check and whatever bEnable is. If the window was waiting
                // for a drive and drives are now enabled, the status switches to the
                // database-creation message and the waiting flag is cleared.
                if (bWaitAddDrive && Program.mainData.GetEnableDriveCount() > 0)
                {
                    // データベース追加で検索不可である場合は処理を上書きする
                    toolStripStatusLabelStatus.Text = Program.messsageData.GetMessage("SEARCHWINDOW_CREATE_DATABASE");
                    clsLogger.WriteLog(LogLevel.INFORMATION, "検索ウィンドウ ステータスバーメッセージ : " + toolStripStatusLabelStatus.Text);
                    toolStripSearchProgressBar.Visible = false;
                    bWaitAddDrive = false;
                }

                // btnSearch.Enabled serves as the current state. Calling the method again with the
                // same value only logs and runs the check above.
                if (btnSearch.Enabled != bEnable)
                {
                    if (bEnable)
                    {
                        clsLogger.WriteLog(LogLevel.INFORMATION, "検索可能コントロール 有効切替");
                        // Enables the input box, both buttons, and the menu and context-menu
                        // search items together, then shows the ready message.
                        comboBoxSearchWord.Enabled = true;
                        comboBoxSearchWord.Focus();
                        btnSearch.Enabled = true;
                        btnQuery.Enabled = true;
                        menuItemSearchExecute.Enabled = true;
                        contextMenuSearchExecute.Enabled = true;
                        menuItemSearchQuery.Enabled = true;
                        contextMenuSearchQuery.Enabled = true;

                        // 検索条件でないテキストを更新する
                        UpdateQueryText();

                        toolStripStatusLabelStatus.Text = Program.messsageData.GetMessage("SEARCHWINDOW_READY");
                        clsLogger.WriteLog(LogLevel.INFORMATION, "検索ウィンドウ ステータスバーメッセージ : " + toolStripStatusLabelStatus.Text);
                        bWaitAddDrive = false;
                    }
                    else
                    {
                        clsLogger.WriteLog(LogLevel.INFORMATION, "検索可能コントロール 無効切替");
                        // Disables the same set of controls and clears the condition text.
                        comboBoxSearchWord.Enabled = false;
                        btnSearch.Enabled = false;
                        btnQuery.Enabled = false;
                        menuItemSearchExecute.Enabled = false;
                        contextMenuSearchExecute.Enabled = false;
                        menuItemSearchQuery.Enabled = false;
                        contextMenuSearchQuery.Enabled = false;

                        txtSearchQuery.Text = "";

                        // With drives enabled, the database-creation message is shown. With none,
                        // the waiting-for-drive message is shown and bWaitAddDrive is set, so that
                        // a later call reaching the check above updates the message once drives
                        // exist.
                        if (Program.mainData.GetEnableDriveCount() > 0)
                        {
                            // 通常は背面でデータベース作成中はここに到達しない
                            toolStripStatusLabelStatus.Text = Program.messsageData.GetMessage("SEARCHWINDOW_CREATE_DATABASE");
                            clsLogger.WriteLog(LogLevel.INFORMATION, "検索ウィンドウ ステータスバーメッセージ : " + toolStripStatusLabelStatus.Text);
                            toolStripSearchProgressBar.Visible = false;
                            bWaitAddDrive = false;
                        }
                        else
                        {
                            // 通常はこちら
                            toolStripStatusLabelStatus.Text = Program.messsageData.GetMessage("SEARCHWINDOW_WAIT_ADD_DRIVE");
                            clsLogger.WriteLog(LogLevel.INFORMATION, "検索ウィンドウ ステータスバーメッセージ : " + toolStripStatusLabelStatus.Text);
                            toolStripSearchProgressBar.Visible = false;
                            bWaitAddDrive = true;
                        }
                    }
                }
            }
            catch(Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.CRITICAL, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }
        }
    }
}
