/*
 * Shows search results as they arrive and keeps the search window's query panel consistent. A
 * timer tick watches nMessageSeqNo. Once the folder search and the file search each report
 * completion, it parses that side's byte buffer with clsDataFormat.AnalyzeSearchResultBuf and adds
 * the rows through AddSearchResultData. It then updates the status text, the not-found label and
 * the progress bar, and stops itself after a short countdown, on timeout or on an exception. The
 * query panel handlers enable dependent controls in step with their check boxes and the
 * folder-only option, set file size limits for the chosen unit, and call UpdateQueryText when a
 * condition changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualBasic.Devices;
using System.Diagnostics;
using common;

namespace TalsaRia
{
    public partial class frmSearchWindow : Form
    {
        //--------------------------
        // 検索結果描画タイマー―
        //--------------------------
        private void timerSearchResult_Tick(object sender, EventArgs e)
        {
            try
            {
                //--------------------------
                // 結果バッファ展開済みの場合、
                // リストビューに検索結果を表示
                //--------------------------
                if (nBeforeMessageSeqNo != nMessageSeqNo)
                {
                    // A new sequence number means new result data. The timeout count restarts, and
                    // both list views are marked undrawn so each buffer is expanded again once its
                    // search completes. The completion countdown is also rearmed to 3.
                    nTimeOutCount = 0;

                    //--------------------------
                    // 結果描画中
                    //--------------------------
                    nBeforeMessageSeqNo = nMessageSeqNo;

                    //--------------------------
                    // 描画未完了
                    //--------------------------
                    bSearchFolderListViewComplate = false;
                    bSearchFileListViewComplate = false;

                    //--------------------------
                    // 完了処理カウンター
                    //--------------------------
                    nSearchComplateCounter = 3;
                }

                // The folder buffer is expanded at most once per sequence number.
                // bSearchFolderListViewComplate is set true below whether parsing and adding
                // succeed or fail, so a bad buffer is logged once and not retried until the
                // sequence number changes. A buffer of 0 bytes just marks the folder side done.
                if (bSearchFolderComplateFlag && (bSearchFolderListViewComplate == false))
                {

                    //--------------------------
                    // フォルダ検索結果バッファ展開
                    //--------------------------
                    if (nSearchFolderResultBytes > 0)
                    {

                        clsLogger.WriteLog(LogLevel.DEBUG, "フォルダ検索結果展開処理 : " + nSearchFolderResultBytes.ToString() + "バイト");

                        // AnalyzeSearchResultBuf fills all of these by ref: an info table keyed by
                        // byte, folder and file arrays with their counts, and a cancel flag. Only
                        // the folder array is passed on below; file rows come from their own
                        // buffer in the next block.
                        Dictionary<byte, Dictionary<int, string>> dicTotalInfo =
                            new Dictionary<byte, Dictionary<int, string>>();

                        clsDataFormat.clsSearchResultDataFolderInfoValue[] FolderList = null;
                        int nFolderCount = 0;
                        clsDataFormat.clsSearchResultDataFileInfoValue[] FileList = null;
                        int nFileCount = 0;
                        bool bSearchFileCancelReceived = false;

                        // A false return means this buffer could not be parsed for the current
                        // sequence number, and nothing is added to the list view for it.
                        if (clsDataFormat.AnalyzeSearchResultBuf(byteSearchFolderResult, nSearchFolderResultBytes,
                                                                nMessageSeqNo, ref dicTotalInfo,
                                                                ref FolderList, ref nFolderCount,
                                                                ref FileList, ref nFileCount, ref bSearchFileCancelReceived) == false)
                        {
                            clsLogger.WriteLog(LogLevel.ERROR, "フォルダ検索結果バッファ解析エラー : " + nMessageSeqNo.ToString());
                        }
                        else
                        {

                            // Passing null and 0 for the file arguments makes this call add folder
                            // rows only.
                            if (AddSearchResultData(dicTotalInfo,
                                                    FolderList, nFolderCount,
                                                    null, 0) == false)
                            {
                                clsLogger.WriteLog(LogLevel.ERROR, "フォルダ検索結果反映エラー : " + nMessageSeqNo.ToString());
                            }
                        }

                    }

                    //--------------------------
                    // 検索結果表示：フォルダ完了
                    //--------------------------
                    bSearchFolderListViewComplate = true;

                }

                // Same rule as the folder side: expanded once per sequence number, and marked
                // drawn even when parsing or adding fails or the buffer is empty.
                if (bSearchFileComplateFlag && (bSearchFileListViewComplate == false))
                {

                    //--------------------------
                    // ファイル検索結果バッファ展開
                    //--------------------------
                    if (nSearchFileResultBytes > 0)
                    {

                        clsLogger.WriteLog(LogLevel.DEBUG, "ファイル検索結果展開処理 : " + nSearchFileResultBytes.ToString() + "バイト");

                        Dictionary<byte, Dictionary<int, string>> dicTotalInfo =
                            new Dictionary<byte, Dictionary<int, string>>();

                        clsDataFormat.clsSearchResultDataFolderInfoValue[] FolderList = null;
                        int nFolderCount = 0;
                        clsDataFormat.clsSearchResultDataFileInfoValue[] FileList = null;
                        int nFileCount = 0;
                        bool bSearchFileCancelReceived = false;

                        if (clsDataFormat.AnalyzeSearchResultBuf(byteSearchFileResult, nSearchFileResultBytes,
                                                                nMessageSeqNo, ref dicTotalInfo,
                                                                ref FolderList, ref nFolderCount,
                                                                ref FileList, ref nFileCount, ref bSearchFileCancelReceived) == false)
                        {
                            clsLogger.WriteLog(LogLevel.ERROR, "ファイル検索結果バッファ解析エラー : " + nMessageSeqNo.ToString());
                        }
                        else
                        {

                            // Mirror of the folder call: the folder arguments are null and 0, so
                            // only file rows are added.
                            if (AddSearchResultData(dicTotalInfo,
                                                    null, 0,
                                                    FileList, nFileCount) == false)
                            {
                                clsLogger.WriteLog(LogLevel.ERROR, "ファイル検索結果反映エラー : " + nMessageSeqNo.ToString());
                            }
                        }

                    }

                    //--------------------------
                    // 検索結果表示：ファイル完了
                    //--------------------------
                    bSearchFileListViewComplate = true;

                }

                // Final status is shown only when both sides are drawn. Until then the else branch
                // shows the searching message with the running count and a fixed bar position.
                if ((bSearchFolderListViewComplate == true) &&
                    (bSearchFileListViewComplate == true))
                {
                    //--------------------------
                    // 検索結果表示：完了
                    //--------------------------
                    clsLogger.WriteLog(LogLevel.DEBUG, "フォルダ／ファイル検索完了");

                    // 検索状況メッセージ：完了
                    toolStripStatusLabelProgress.Text = Program.messsageData.GetMessage("SEARCHWINDOW_ITEM_COUNT", nListViewDataCount);
                    clsLogger.WriteLog(LogLevel.INFORMATION, "検索ウィンドウ 検索状況メッセージ : " + toolStripStatusLabelProgress.Text);

                    //--------------------------
                    // リストビュー結果件数 = 0の場合“見つかりませんでした”を表示
                    //--------------------------
                    if (nListViewDataCount <= 0)
                    {
                        // Places the label inside the list view, just under its column header
                        // (nColumnHeight) with a 2 pixel margin. BringToFront keeps it above the
                        // empty list.
                        lblNotFound.Top = (listViewSearchResult.Top + nColumnHeight + 2);
                        lblNotFound.Left = (listViewSearchResult.Left + 2);
                        lblNotFound.Text = Program.messsageData.GetMessage("SEARCHWINDOW_SEARCH_NOT_FOUND");
                        lblNotFound.Visible = true;
                        lblNotFound.BringToFront();
                    }
                    else
                    {
                        //--------------------------
                        // リストビュー結果件数 > 0の場合
                        //--------------------------
                        lblNotFound.Visible = false;
                    }


                    //--------------------------
                    // プログレスバー完了
                    //--------------------------
                    toolStripSearchProgressBar.Maximum += 1;
                    // Raising Maximum by one lets Value be set to 101, and stepping back to 100
                    // makes the bar draw full at once, because a Windows progress bar animates
                    // rising values but draws falling ones immediately. Maximum is then restored.
                    // This sequence needs Maximum to be 100 on entry, or setting 101 is out of
                    // range.
                    toolStripSearchProgressBar.Value = 101;
                    toolStripSearchProgressBar.Value = 100;
                    toolStripSearchProgressBar.Maximum -= 1;

                    // The counter is armed at 3 by a new sequence number. Completed ticks take it
                    // from 3 to 2, 1 and 0, and the fourth completed tick stops the timer. So the
                    // final status is redrawn a few times, and a late sequence number can still
                    // reset the flags before the timer stops.
                    if (nSearchComplateCounter > 0)
                    {
                        nSearchComplateCounter--;
                    }
                    else
                    {
                        //--------------------------
                        // 検索結果描画タイマー終了
                        //--------------------------
                        toolStripSearchProgressBar.Value = 0;
                        // The bar is reset and hidden before the timer is disabled. No further
                        // ticks occur until timerSearchResult is enabled again.
                        toolStripSearchProgressBar.Visible = false;
                        timerSearchResult.Enabled = false;
                        clsLogger.WriteLog(LogLevel.INFORMATION, "検索結果取得タイマー終了");
                    }

                }
                else
                {
                    //--------------------------
                    // 検索結果表示：途中
                    //--------------------------
                    toolStripStatusLabelProgress.Text = Program.messsageData.GetMessage("SEARCHWINDOW_SEARCHING_FOUND", nListViewDataCount);
                    clsLogger.WriteLog(LogLevel.INFORMATION, "検索ウィンドウ 検索状況メッセージ : " + toolStripStatusLabelProgress.Text);

                    //--------------------------
                    // プログレスバー処理中
                    //--------------------------
                    toolStripSearchProgressBar.Value = 40;
                    // Value 40 is a fixed in-between position, not a computed percentage of
                    // progress.
                    toolStripSearchProgressBar.Visible = true;

                }

                //--------------------------
                // 検索結果描画タイマーカウント
                //--------------------------
                nTimeOutCount++;
                // nTimeOutCount grows on every tick, completed or not, and is zeroed only when a
                // new sequence number arrives. After more than SEARCH_RESULT_TIMEOUT ticks without
                // new data the timer stops even if a side never completed, and the status label
                // keeps its last text.
                if (nTimeOutCount > SEARCH_RESULT_TIMEOUT)
                {
                    //--------------------------
                    // タイムアウト
                    //--------------------------
                    clsLogger.WriteLog(LogLevel.DEBUG, "フォルダ／ファイル検索結果待ち タイムアウト発生");

                    // 検索結果検索結果描画タイマー停止
                    timerSearchResult.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                // The StackTrace is built here, so it records this handler's call path, while
                // ex.ToString() carries the throw site. Disabling the timer keeps the same failure
                // from being logged on every tick.
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                timerSearchResult.Enabled = false;
            }
        }


        //-----------------------------
        // 検索ウィンドウ　アクティブ時刻
        //-----------------------------

        //-----------------------------
        // 検索ウィンドウ　アクティブ時刻参照
        //-----------------------------
        public static DateTime GetSearchWindowActiveTime()
        {
            try
            {
                // dtFormActive is static, so this can be read without a window instance.
                return dtFormActive;
            }
            catch (Exception ex)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                // On failure this returns the default DateTime value rather than throwing.
                return new DateTime();
            }
        }


        /// <summary>
        /// Resets every query field through InitQueryPanelValue, then returns focus to the search
        /// folder box.
        /// </summary>
        private void btnClearQuery_Click(object sender, EventArgs e)
        {
            try
            {
                // 全項目クリアー
                InitQueryPanelValue();
                this.txtSearchFolder.Focus();
            }
            catch (Exception ex)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
            }
        }
        //-----------------------------
        // フォルダ選択ボタンクリックイベント
        //-----------------------------
        private void btnSearchFolderBrowse_Click(object sender, EventArgs e)
        {
            try
            {
                FolderBrowserDialog dlgSelectFolder = new FolderBrowserDialog();

                dlgSelectFolder.Description = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_SEARCH_FOLDER_SELECT");
                // The dialog opens rooted at the desktop.
                dlgSelectFolder.RootFolder = Environment.SpecialFolder.Desktop;

                // A path is preselected only when the box holds a non-blank existing directory, so
                // a mistyped or missing path never becomes SelectedPath.
                if ((String.IsNullOrEmpty(txtSearchFolder.Text.Trim()) == false) &&
                    System.IO.Directory.Exists(txtSearchFolder.Text.Trim()) == true)
                {
                    dlgSelectFolder.SelectedPath = txtSearchFolder.Text.Trim();
                }

                // The new folder button is hidden, so only an existing folder can be picked.
                dlgSelectFolder.ShowNewFolderButton = false;

                // Cancel leaves the box unchanged. On OK the chosen path replaces the text and the
                // query text is rebuilt.
                if (dlgSelectFolder.ShowDialog(this) == DialogResult.OK)
                {

                    // 検索条件パネルに反映
                    this.txtSearchFolder.Text = dlgSelectFolder.SelectedPath;

                    UpdateQueryText();
                }
            }
            catch (Exception ex)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
            }
        }

        #region 検索条件パネル　値変更イベント

        /// <summary>
        /// Shared handler, also called directly by the date and size handlers below after they
        /// update their dependent control.
        /// </summary>
        private void eventQueryPanelValueChanged(object sender, EventArgs e)
        {
            try
            {
                clsLogger.WriteLog(LogLevel.DEBUG, "検索条件パネル 値変更イベント（共通）");

                // While bInitQueryPanelValue is true the query text is not rebuilt, so a bulk
                // reset does not rebuild it once per field. The radio enable state below is still
                // updated.
                if (bInitQueryPanelValue == false)
                {
                    UpdateQueryText();
                }

                //--------------------------
                // 更新日付指定両方あり：作成日付指定両方あり
                //--------------------------
                bool bTemp = false;

                // The OR/AND radios are enabled only when at least one update-date bound and at
                // least one create-date bound are checked. Example: update-from plus create-to
                // gives true; update dates alone give false and both radios grey out.
                if ((dateTimePickerUpdateFromYMD.Checked == true) || (dateTimePickerUpdateToYMD.Checked == true))
                {
                    if ((dateTimePickerCreateFromYMD.Checked == true) || (dateTimePickerCreateToYMD.Checked == true))
                    {
                        bTemp = true;
                    }
                }

                this.radioButtonOrUpdateTime.Enabled = bTemp;
                this.radioButtonAndUpdateTime.Enabled = bTemp;
            }
            catch (Exception ex)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
            }
        }

        private void txtSearchFolder_Enter(object sender, EventArgs e)
        {
            try
            {
                // Saves the folder text on entering the box; the Leave handler compares against
                // it.
                sBeforeSearchFolder = txtSearchFolder.Text;
            }
            catch (Exception ex)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
            }
        }

        private void txtSearchFolder_Leave(object sender, EventArgs e)
        {
            try
            {
                // Rebuilds the query text only if the folder text changed while focus was in the
                // box. Passing through without editing does nothing.
                if (sBeforeSearchFolder.Equals(txtSearchFolder.Text) == false)
                {
                    UpdateQueryText();
                }
            }
            catch (Exception ex)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
            }
        }

        private void dateTimePickerUpdateFromYMD_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                // A time picker is usable only while its date picker is checked. After that the
                // shared handler refreshes the query text and the OR/AND radios.
                dateTimePickerUpdateFromTime.Enabled = dateTimePickerUpdateFromYMD.Checked;
                eventQueryPanelValueChanged(sender, e);
            }
            catch (Exception ex)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
            }
        }

        private void dateTimePickerUpdateToYMD_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                // Same pairing for the updated-to date and its time picker.
                dateTimePickerUpdateToTime.Enabled = dateTimePickerUpdateToYMD.Checked;
                eventQueryPanelValueChanged(sender, e);
            }
            catch (Exception ex)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
            }
        }

        private void dateTimePickerCreateFromYMD_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                // Same pairing for the created-from date and its time picker.
                dateTimePickerCreateFromTime.Enabled = dateTimePickerCreateFromYMD.Checked;
                eventQueryPanelValueChanged(sender, e);
            }
            catch (Exception ex)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
            }
        }

        private void dateTimePickerCreateToYMD_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                // Same pairing for the created-to date and its time picker.
                dateTimePickerCreateToTime.Enabled = dateTimePickerCreateToYMD.Checked;
                eventQueryPanelValueChanged(sender, e);
            }
            catch (Exception ex)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
            }
        }

        private void checkBoxFileSizeMin_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The minimum size box follows its check box, so an unchecked bound cannot be
                // edited.
                numericUpDownFileSizeMin.Enabled = checkBoxFileSizeMin.Checked;
                eventQueryPanelValueChanged(sender, e);
            }
            catch (Exception ex)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
            }
        }

        private void checkBoxFileSizeMax_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The maximum size box follows its check box the same way.
                numericUpDownFileSizeMax.Enabled = checkBoxFileSizeMax.Checked;
                eventQueryPanelValueChanged(sender, e);
            }
            catch (Exception ex)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
            }
        }

        private void radioFolderOnly_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Folder-only greys out every file size control: both check boxes, both value
                // boxes and the four unit radios.
                if (this.radioFolderOnly.Checked == true)
                {
                    // フォルダのみ（グレーアウト）
                    checkBoxFileSizeMin.Enabled = false;
                    numericUpDownFileSizeMin.Enabled = false;
                    checkBoxFileSizeMax.Enabled = false;
                    numericUpDownFileSizeMax.Enabled = false;
                    radioButtonBytes.Enabled = false;
                    radioButtonKB.Enabled = false;
                    radioButtonMB.Enabled = false;
                    radioButtonGB.Enabled = false;
                }
                else
                {
                    // ファイルのみ又はフォルダ＋ファイル（有効化）
                    checkBoxFileSizeMin.Enabled = true;
                    // On re-enable each value box takes its check box state instead of true, so a
                    // bound left unchecked stays greyed out.
                    numericUpDownFileSizeMin.Enabled = checkBoxFileSizeMin.Checked;
                    checkBoxFileSizeMax.Enabled = true;
                    numericUpDownFileSizeMax.Enabled = checkBoxFileSizeMax.Checked;
                    radioButtonBytes.Enabled = true;
                    radioButtonKB.Enabled = true;
                    radioButtonMB.Enabled = true;
                    radioButtonGB.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
            }
        }


        /// <summary>
        /// These unit handlers do not test Checked, so each also runs when its button is unchecked.
        /// Switching units raises CheckedChanged on both buttons, and the Maximum that remains is
        /// the one set by whichever handler runs last. Bytes allow up to long.MaxValue.
        /// </summary>
        private void radioButtonBytes_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // バイト
                this.numericUpDownFileSizeMin.Maximum = long.MaxValue;
                this.numericUpDownFileSizeMax.Maximum = long.MaxValue;
            }
            catch (Exception ex)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
            }
        }

        private void radioButtonKB_CheckedChanged(object sender, EventArgs e)
        {
            // 9007199254740991 is long.MaxValue (9223372036854775807) divided by 1024 and rounded
            // down, so a KB value times 1024 still fits in a long.
            try
            {
                // KB
                this.numericUpDownFileSizeMin.Maximum = 9007199254740991L;
                this.numericUpDownFileSizeMax.Maximum = 9007199254740991L;
            }
            catch (Exception ex)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
            }
        }

        private void radioButtonMB_CheckedChanged(object sender, EventArgs e)
        {
            // 8796093022207 is long.MaxValue divided by 1048576 (1024 × 1024) and rounded down.
            // Lowering Maximum below the current value makes NumericUpDown clamp Value to the new
            // limit.
            try
            {
                // MB
                this.numericUpDownFileSizeMin.Maximum = 8796093022207L;
                this.numericUpDownFileSizeMax.Maximum = 8796093022207L;
            }
            catch (Exception ex)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
            }
        }

        private void radioButtonGB_CheckedChanged(object sender, EventArgs e)
        {
            // 8589934591 is long.MaxValue divided by 1073741824 (1024 cubed) and rounded down, so
            // a GB value times 1073741824 stays within a long.
            try
            {
                // GB
                this.numericUpDownFileSizeMin.Maximum = 8589934591L;
                this.numericUpDownFileSizeMax.Maximum = 8589934591L;
            }
            catch (Exception ex)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
            }
        }

        #endregion

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            // components holds designer-created components. It is disposed only on an explicit
            // Dispose (disposing true) and only if it was created, before the base Form releases
            // its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
