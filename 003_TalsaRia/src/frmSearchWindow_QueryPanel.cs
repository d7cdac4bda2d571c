/*
 * Builds and manages the search window's query panel: it resets the condition controls to
 * defaults, sizes and places the panel, turns the current conditions into a one-line summary in
 * txtSearchQuery, and swaps the panel with the result list. GetSearchQueryValue reads the same
 * controls into a clsSearchQueryValue and rejects inverted ranges. It reopens the panel with a
 * message when a range is inverted. ConvertDate is shared by the summary and the query builder, so
 * both turn a date picker plus an optional time picker into the same instant. InitQueryPanelValue
 * raises bInitQueryPanelValue while it resets controls, and lowers it before refreshing the
 * summary once at the end. The two list view handlers log input and then refresh the status bar or
 * run a toolbar command.
 */
using common;
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using TorriLia;

namespace TalsaRia {
    /// <summary>
    /// 検索ウィンドウ
    /// </summary>
    public partial class frmSearchWindow : Form {
        /// <summary>
        /// クエリパネル表示フラグ
        /// </summary>

        /// <summary>
        /// クエリパネル初期化
        /// </summary>
        /// <returns>
        /// true  = 正常
        /// false = 異常
        /// </returns>
        public bool InitQueryPanelValue() {
            // The reset order matters: the flag is raised first and lowered only after every
            // control is set. The summary is then rebuilt once from the final state, not from a
            // mix of old and new values.
            try {
                // クエリパネル値初期化フラグ
                bInitQueryPanelValue = true;

                // フォルダ名を削除
                txtSearchFolder.Text = "";

                // フォルダ＋ファイル
                radioFolderFileAll.Checked = true;

                // フォルダのみ
                radioFolderOnly.Checked = false;

                // ファイルのみ
                radioFileOnly.Checked = false;

                // 変更日時の設定（FROM YMD）
                dateTimePickerUpdateFromYMD.Value = DateTime.Now;
                // The date part stays enabled but unchecked. UpdateQueryText and
                // GetSearchQueryValue only test Checked, so no modified-date condition is active
                // after a reset, yet the user can tick the box straight away.
                dateTimePickerUpdateFromYMD.Enabled = true;
                dateTimePickerUpdateFromYMD.Checked = false;

                // 変更日時の設定（FROM TIME）
                dateTimePickerUpdateFromTime.Value = new DateTime(DateTime.Now.Year,
                                                                  DateTime.Now.Month,
                                                                  DateTime.Now.Day,
                                                                  0,
                                                                  0,
                                                                  0);
                // The start time picker is preset to today's 00:00:00, the same value ConvertDate
                // uses for a start with no time. It is disabled and unchecked, so it adds nothing
                // to the query until it is enabled and ticked.
                dateTimePickerUpdateFromTime.Enabled = false;
                dateTimePickerUpdateFromTime.Checked = false;

                // 変更日時の設定（TO YMD）
                dateTimePickerUpdateToYMD.Value = DateTime.Now;
                dateTimePickerUpdateToYMD.Enabled = true;
                dateTimePickerUpdateToYMD.Checked = false;

                // 変更日時の設定（TO TIME）
                dateTimePickerUpdateToTime.Value = new DateTime(DateTime.Now.Year,
                                                                DateTime.Now.Month,
                                                                DateTime.Now.Day,
                                                                23,
                                                                59,
                                                                59);
                // The end time picker is preset to today's 23:59:59, the same fallback ConvertDate
                // uses for an end with no time. Ticking it later without changing the value keeps
                // the whole-day meaning.
                dateTimePickerUpdateToTime.Enabled = false;
                dateTimePickerUpdateToTime.Checked = false;

                // 作成日時の設定（FROM YMD）
                dateTimePickerCreateFromYMD.Value = DateTime.Now;
                // Creation dates get the same default as modified dates: date enabled but
                // unchecked, so no creation condition is active.
                dateTimePickerCreateFromYMD.Enabled = true;
                dateTimePickerCreateFromYMD.Checked = false;

                // 作成日時の設定（FROM TIME）
                dateTimePickerCreateFromTime.Value = new DateTime(DateTime.Now.Year,
                                                                  DateTime.Now.Month,
                                                                  DateTime.Now.Day,
                                                                  0,
                                                                  0,
                                                                  0);
                // Start time of the creation range: 00:00:00, disabled and unchecked, as with the
                // modified-date start time.
                dateTimePickerCreateFromTime.Enabled = false;
                dateTimePickerCreateFromTime.Checked = false;

                // 作成日時の設定（TO YMD）
                dateTimePickerCreateToYMD.Value = DateTime.Now;
                dateTimePickerCreateToYMD.Enabled = true;
                dateTimePickerCreateToYMD.Checked = false;

                // 作成日時の設定（TO TIME）
                dateTimePickerCreateToTime.Value = new DateTime(DateTime.Now.Year,
                                                                DateTime.Now.Month,
                                                                DateTime.Now.Day,
                                                                23,
                                                                59,
                                                                59);
                // End time of the creation range: 23:59:59, disabled and unchecked, as with the
                // modified-date end time.
                dateTimePickerCreateToTime.Enabled = false;
                dateTimePickerCreateToTime.Checked = false;

                // OR条件のデフォルト設定
                radioButtonOrUpdateTime.Enabled = false;

                // AND条件のデフォルト設定
                radioButtonAndUpdateTime.Enabled = false;

                // ファイルサイズ有効 
                groupBoxFileSize.Enabled = true;

                // ファイルサイズ最小値なし
                checkBoxFileSizeMin.Checked = false;

                // ファイルサイズ最小値初期値
                numericUpDownFileSizeMin.Value = 0;

                // ファイルサイズ最小値無し
                numericUpDownFileSizeMin.Enabled = false;

                // ファイルサイズ最大値なし
                checkBoxFileSizeMax.Checked = false;

                // ファイルサイズ最大値初期値
                numericUpDownFileSizeMax.Value = 0;

                // ファイルサイズ最大値無し
                numericUpDownFileSizeMax.Enabled = false;

                // ファイルサイズ単位Bytes
                radioButtonBytes.Checked = true;

                // ファイルサイズ単位KB
                radioButtonKB.Checked = false;

                // ファイルサイズ単位MB
                radioButtonMB.Checked = false;

                // ファイルサイズ単位GB
                radioButtonGB.Checked = false;

                // ファイル属性 読み取り専用
                checkBoxFileAttributeReadOnly.Checked = false;

                // ファイル属性 非表示
                checkBoxFileAttributeHidden.Checked = false;

                // ファイル属性 システム
                checkBoxFileAttributeSystem.Checked = false;

                // クエリパネル値初期化フラグ
                bInitQueryPanelValue = false;

                // 検索クエリテキスト更新
                UpdateQueryText();
                // The bool result of UpdateQueryText is not checked. This method reports success
                // even if the summary refresh failed and only logged its error.
                return true;
            }
            catch (Exception ex) {
                StackTrace st = new StackTrace();
                // The log line records the method taken from TargetSite, the full exception text
                // and a stack trace captured at the catch point. All methods in this file log
                // their errors in this same way.
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                // An exception stops the reset partway. The controls set so far keep their new
                // values, the rest keep their old ones, and bInitQueryPanelValue stays true; the
                // caller only sees false.
                return false;
            }
        }

        /// <summary>
        /// クエリパネルのレイアウト設定
        /// </summary>
        /// <returns>
        /// true  = 正常
        /// false = 異常
        /// </returns>
        public bool SetQueryPanelLayout() {
            // Places the panel 2 pixels below the bottom of txtSearchQuery, just under its border,
            // and stretches it to the full client width. The height is measured from the list
            // view's Top, so the panel gets the same height as the result area. For example, a
            // client height of 600, list top of 80 and status strip height of 22 give 600 - 80 -
            // 22 - 2 = 496.
            try {
                // クエリパネルTop配置
                //   TextSearchQuery.Bottom : テキストボックス下の位置
                //   2                      : ボーダーの直下に配置
                panelQuery.Top = (txtSearchQuery.Bottom + 2);

                // クエリパネルの縦サイズ変更（フォームと同じ位置調整）
                panelQuery.Height = (ClientSize.Height - listViewSearchResult.Top - statusStripSearchWindow.Height - 2);

                // クエリパネルLeft配置
                panelQuery.Left = 0;

                // クエリパネルの横サイズ変更
                panelQuery.Width = ClientSize.Width;
                // Only the four geometry properties are touched. The method can be called again on
                // every resize and gives the same result for the same sizes.
                return true;
            }
            catch (Exception ex) {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// 検索クエリ文章更新
        /// </summary>
        /// <returns>
        /// true  = 正常
        /// false = 異常
        /// </returns>
        public bool UpdateQueryText() {
            // Builds the summary in a fixed order: search location, folder/file type, modified
            // date, creation date, size, then attributes. Each present clause ends with two
            // spaces. bEmphasisFlag turns true as soon as any condition narrows the default
            // search, and that choice later makes the text bold. The method also enables or
            // disables groupBoxFileSize to match the folder/file choice, and that state then
            // decides whether the size clause is written.
            try {
                // 検索クエリ表示文
                string text = "";
                // 強調フラグ
                Boolean bEmphasisFlag = false;

                // 検索クエリ ドライブまたは対象フォルダ
                if (String.IsNullOrEmpty(txtSearchFolder.Text)) {
                    // 検索対象ドライブを取得する
                    string sDriveLetter = Program.mainData.GetEnableDriveLetter();
                    // 検索対象ドライブが存在する？
                    if (!String.IsNullOrEmpty(sDriveLetter)) {
                        // With no folder typed, the search covers the drive letter returned by
                        // Program.mainData. This is the default scope, so the summary is not
                        // emphasized.
                        text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_TEXT_DRIVE", sDriveLetter);
                    }
                    else {
                        // An empty drive letter selects the message for the case where no
                        // searchable drive exists. This case is not emphasized either.
                        text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_TEXT_SEARCH_DRIVE_NONE");
                    }
                }
                else {
                    text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_TEXT_SEARCH_FOLDER", txtSearchFolder.Text);
                    // A typed folder narrows the search, so it counts as a condition for the bold
                    // display.
                    bEmphasisFlag = true;
                }

                // 検索クエリ フォルダのみ
                if (radioFolderOnly.Checked) {
                    text += (Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_TEXT_FOLDER_ONLY") + "  ");
                    bEmphasisFlag = true;
                    // Sizes only apply to files, so the size group is disabled when only folders
                    // are searched. That disabled state then skips the size clause further down in
                    // this method.
                    groupBoxFileSize.Enabled = false;
                }
                // 検索クエリ ファイルのみ
                else if (radioFileOnly.Checked) {
                    text += (Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_TEXT_FILE_ONLY") + "  ");
                    bEmphasisFlag = true;
                    // File-only mode re-enables the size group in case folder-only mode disabled
                    // it earlier.
                    groupBoxFileSize.Enabled = true;
                }
                // 検索クエリ フォルダ＋ファイル
                else {
                    // With both folders and files selected, a ticked minimum or maximum size still
                    // makes the summary read "file only". GetSearchQueryValue turns
                    // bSearchTypeFolder off whenever a size limit is set, and the text reflects
                    // that.
                    if (groupBoxFileSize.Enabled) {
                        if ((checkBoxFileSizeMin.Checked) || (checkBoxFileSizeMax.Checked)) {
                            text += (Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_TEXT_FILE_ONLY") + "  ");
                            bEmphasisFlag = true;
                            groupBoxFileSize.Enabled = true;
                        }
                        else {
                            // In every branch of folder-plus-file mode the size group ends up
                            // enabled. This restores it after leaving folder-only mode.
                            groupBoxFileSize.Enabled = true;
                        }
                    }
                    else {
                        groupBoxFileSize.Enabled = true;
                    }
                }

                // 条件択後にスペースを入れる
                text += "  ";

                // 検索クエリ 更新日時 設定されていたら表示する
                if (dateTimePickerUpdateFromYMD.Checked || dateTimePickerUpdateToYMD.Checked) {
                    // 更新時間
                    text += Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_TEXT_UPDATE_TIME");
                    // Both temporaries start at the DateTime default (year 1, midnight). If only
                    // one end is ticked, the other keeps that default, so the two differ and the
                    // range form below is used.
                    DateTime dtTempFrom = new DateTime();
                    DateTime dtTempTo = new DateTime();

                    if (dateTimePickerUpdateFromYMD.Checked) {
                        // The start falls back to 00:00:00 and the end to 23:59:59 when no time is
                        // ticked, as ConvertDate does for the search itself.
                        ConvertDate(dateTimePickerUpdateFromYMD, dateTimePickerUpdateFromTime, false, ref dtTempFrom);
                    }
                    if (dateTimePickerUpdateToYMD.Checked) {
                        ConvertDate(dateTimePickerUpdateToYMD, dateTimePickerUpdateToTime, true, ref dtTempTo);
                    }

                    // 開始と終了が同一日付の場合は開始日時のみ表示
                    if ((dtTempFrom.Equals(dtTempTo))) {
                        // The comparison uses the full instant, not just the day. The same day
                        // without times gives 00:00:00 versus 23:59:59 and still takes the range
                        // form. Only when both ends resolve to the same moment is the single form
                        // used, for example the same day with both times ticked at 09:30:00.
                        text += dateTimePickerUpdateFromYMD.Value.ToShortDateString();
                        if (dateTimePickerUpdateFromTime.Checked) {
                            text += " " + dateTimePickerUpdateFromTime.Value.ToString("HH:mm:ss");
                        }
                    }
                    // 開始と終了が同一日付で無い場合
                    else {
                        // Range form: a side that is not ticked is left blank, so an open start
                        // shows only the between text followed by the end date.
                        if (dateTimePickerUpdateFromYMD.Checked) {
                            // 開始日付取得
                            text += dateTimePickerUpdateFromYMD.Value.ToShortDateString();
                            // 00:00:00 is written only when the other side shows a time, so both
                            // sides of the range appear with the same precision.
                            if (dateTimePickerUpdateFromTime.Checked) {
                                text += " " + dateTimePickerUpdateFromTime.Value.ToString("HH:mm:ss");
                            }
                            else if (dateTimePickerUpdateToYMD.Checked && dateTimePickerUpdateToTime.Checked) {
                                // フロム側の時間が設定していない&&To側の時間が設定されていたら「00:00:00」を指定
                                text += " " + "00:00:00";
                            }
                        }
                        // The between text is added whether or not the start is ticked, so both
                        // open-ended ranges still read as ranges.
                        text += Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_BETWEEN");
                        if (dateTimePickerUpdateToYMD.Checked) {
                            // 終了日取得
                            text += dateTimePickerUpdateToYMD.Value.ToShortDateString();
                            // 23:59:59 is written only when the start side shows a time, matching
                            // the 00:00:00 rule for the start side.
                            if (dateTimePickerUpdateToTime.Checked) {
                                text += " " + dateTimePickerUpdateToTime.Value.ToString("HH:mm:ss");
                            }
                            else if (dateTimePickerUpdateFromYMD.Checked && dateTimePickerUpdateFromTime.Checked) {
                                // To側の時間が設定していない&&フロム側の時間が設定されていたら「23:59:59」を指定
                                text += " " + "23:59:59";
                            }
                        }
                    }
                    // 条件の最後にスペースを入れる
                    text += "  ";
                    // Any modified-date condition counts toward the bold display.
                    bEmphasisFlag = true;
                }

                // 検索クエリ 作成日時 設定されていたら表示する
                if (dateTimePickerCreateFromYMD.Checked || dateTimePickerCreateToYMD.Checked) {
                    // 「かつ」「または」条件表示
                    if (radioButtonOrUpdateTime.Enabled || radioButtonAndUpdateTime.Enabled) {
                        // The AND/OR word is written only while one of the connector radio buttons
                        // is enabled. InitQueryPanelValue disables both, so no connector appears
                        // after a reset; if neither is checked, none is written either.
                        if (radioButtonOrUpdateTime.Checked) {
                            text += " " + Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_TEXT_OR") + " ";
                        }
                        else if (radioButtonAndUpdateTime.Checked) {
                            text += " " + Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_TEXT_AND") + " ";
                        }
                    }
                    // 作成時間
                    text += Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_TEXT_CREATE_TIME");
                    // テンポラリ
                    DateTime dtTempFrom = new DateTime();
                    // Same default-instant rule as the modified-date block: an end that is not
                    // ticked stays at DateTime's default and forces the range form.
                    DateTime dtTempTo = new DateTime();

                    if (dateTimePickerCreateFromYMD.Checked) {
                        // Start and end are resolved with the same start/end time fallbacks as for
                        // modified dates.
                        ConvertDate(dateTimePickerCreateFromYMD, dateTimePickerCreateFromTime, false, ref dtTempFrom);
                    }
                    if (dateTimePickerCreateToYMD.Checked) {
                        ConvertDate(dateTimePickerCreateToYMD, dateTimePickerCreateToTime, true, ref dtTempTo);
                    }

                    // 開始と終了が同一日付の場合は開始日時のみ表示
                    if ((dtTempFrom.Equals(dtTempTo))) {
                        // The single form is used only when both ends resolve to exactly the same
                        // instant.
                        text += dateTimePickerCreateFromYMD.Value.ToShortDateString();
                        if (dateTimePickerCreateFromTime.Checked) {
                            text += " " + dateTimePickerCreateFromTime.Value.ToString("HH:mm:ss");
                        }
                    }
                    // 開始と終了が同一日付で無い場合
                    else {
                        // Range form for creation dates, with the same blank-side and time-padding
                        // rules as the modified-date range.
                        if (dateTimePickerCreateFromYMD.Checked) {
                            // 開始日付取得
                            text += dateTimePickerCreateFromYMD.Value.ToShortDateString();
                            if (dateTimePickerCreateFromTime.Checked) {
                                text += " " + dateTimePickerCreateFromTime.Value.ToString("HH:mm:ss");
                            }
                            else if (dateTimePickerCreateToYMD.Checked && dateTimePickerCreateToTime.Checked) {
                                // フロム側の時間が設定していない&&To側の時間が設定されていたら「00:00:00」を指定
                                text += " " + "00:00:00";
                            }
                        }
                        // The between text is always present in the range form, even with one side
                        // missing.
                        text += Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_BETWEEN");
                        if (dateTimePickerCreateToYMD.Checked) {
                            // 終了日取得
                            text += dateTimePickerCreateToYMD.Value.ToShortDateString();
                            if (dateTimePickerCreateToTime.Checked) {
                                text += " " + dateTimePickerCreateToTime.Value.ToString("HH:mm:ss");
                            }
                            else if (dateTimePickerCreateFromYMD.Checked && dateTimePickerCreateFromTime.Checked) {
                                // To側の時間が設定していない&&フロム側の時間が設定されていたら「23:59:59」を指定
                                text += " " + "23:59:59";
                            }
                        }
                    }
                    // 条件の最後にスペースを入れる
                    text += "  ";
                    // Any creation-date condition makes the summary bold.
                    bEmphasisFlag = true;
                }

                // 検索クエリ ファイルサイズ 設定されていたら表示する
                if (groupBoxFileSize.Enabled) {
                    // The size clause appears only when the group is enabled, which the first
                    // block of this method has already decided, and only when a minimum or maximum
                    // is ticked.
                    if ((checkBoxFileSizeMin.Checked) || (checkBoxFileSizeMax.Checked)) {
                        // ファイルサイズを追加
                        text += Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_TEXT_FILE_SIZE");

                        // 単位を取得
                        string sTempFileSizeUnit;
                        // Bytes is the default unit. Each later test overrides it, so the last
                        // checked unit among KB, MB and GB wins.
                        sTempFileSizeUnit = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_FILE_SIZE_BYTES");
                        if (radioButtonKB.Checked) {
                            sTempFileSizeUnit = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_FILE_SIZE_KB");
                        }

                        if (radioButtonMB.Checked) {
                            sTempFileSizeUnit = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_FILE_SIZE_MB");
                        }

                        if (radioButtonGB.Checked) {
                            sTempFileSizeUnit = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_FILE_SIZE_GB");
                        }

                        // Equal ticked bounds collapse to one value. The {0:#,0} format groups
                        // thousands and drops decimals, so 1234567 prints as 1,234,567, using the
                        // culture's group separator.
                        if (checkBoxFileSizeMin.Checked && checkBoxFileSizeMax.Checked && numericUpDownFileSizeMin.Value == numericUpDownFileSizeMax.Value) {
                            // 最大値、最小値が同一は同一値を表示する
                            text += (String.Format("{0:#,0}", numericUpDownFileSizeMin.Value) + sTempFileSizeUnit);
                        }
                        else {
                            if (checkBoxFileSizeMin.Checked) {
                                text += (String.Format("{0:#,0}", numericUpDownFileSizeMin.Value) + sTempFileSizeUnit);
                            }
                            // The between text sits between the bounds even if only one of them is
                            // ticked, showing an open-ended size range.
                            text += Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_BETWEEN");
                            if (checkBoxFileSizeMax.Checked) {
                                text += (String.Format("{0:#,0}", numericUpDownFileSizeMax.Value) + sTempFileSizeUnit);
                            }
                        }
                        // 条件の最後にスペースを入れる
                        text += "  ";
                        bEmphasisFlag = true;
                    }
                }

                // 検索クエリ ファイル属性
                if (checkBoxFileAttributeReadOnly.Checked || checkBoxFileAttributeHidden.Checked || checkBoxFileAttributeSystem.Checked) {
                    // ファイル属性
                    text += Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_TEXT_FILE_ATTRIBUTE");
                    // bAttr records whether an attribute name is already written, so the "/"
                    // separator appears only between names. Read-only plus system gives the
                    // read-only text, "/", then the system text.
                    Boolean bAttr = false;

                    // 属性 読み取り専用
                    if (checkBoxFileAttributeReadOnly.Checked) {
                        text += Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_ATTRIBUTE_TEXT_READ_ONLY");
                        bAttr = true;
                    }

                    // 属性 隠し属性
                    if (checkBoxFileAttributeHidden.Checked) {
                        // 前の属性がREAD_ONLYなのでSEPERATEを追加
                        if (bAttr) {
                            text += "/";
                        }
                        text += Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_ATTRIBUTE_TEXT_HIDDEN");
                        bAttr = true;
                    }

                    // 属性 システム属性
                    if (checkBoxFileAttributeSystem.Checked) {
                        // The system attribute needs a separator if either read-only or hidden
                        // came before it.
                        if (bAttr) {
                            text += "/";
                        }
                        text += Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_ATTRIBUTE_TEXT_SYSTEM");
                    }

                    // 条件の最後にスペースを入れる
                    text += "  ";
                    // Any attribute condition makes the summary bold.
                    bEmphasisFlag = true;
                }

                // 検索クエリ表示更新
                if (!txtSearchQuery.Text.Equals(text)) {
                    // ログ出力 変更後
                    clsLogger.WriteLog(LogLevel.DEBUG, "検索条件テキストボックス更新 : " + text);

                    // The box is rewritten, logged and given a new font only when the text
                    // actually changes. Repeated calls with unchanged conditions leave the control
                    // as it is.
                    txtSearchQuery.Text = text;

                    // 強調表示処理
                    if (bEmphasisFlag) {
                        // 太字
                        txtSearchQuery.Font = new Font(txtSearchQuery.Font, FontStyle.Bold);
                    }
                    else {
                        // 太字なし
                        txtSearchQuery.Font = new Font(txtSearchQuery.Font, FontStyle.Regular);
                    }
                }
                // Returns true even when no condition is set; an empty query still yields the
                // scope text.
                return true;
            }
            catch (Exception ex) {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// クエリパネル 切り替え
        /// </summary>
        /// <remarks>
        /// クエリパネルの Show / Hide を制御する
        /// </remarks>
        /// <param name="bShow">
        /// true  = 表示
        /// false = 非表示
        /// </param>
        /// <returns>
        /// true  = 正常
        /// false = 異常
        /// </returns>
        public bool ToggleQueryPanel(Boolean bShow) {
            // The not-found label is hidden on both paths. The panel and the result list always
            // swap visibility, so exactly one of them shows after a successful call.
            try {
                lblNotFound.Visible = false;
                // 表示
                if (bShow) {
                    // The query button gets the close icon sized by nButtonSize: below 24 uses
                    // 16px, below 32 uses 24px, below 48 uses 32px, otherwise 48px. For example,
                    // nButtonSize 30 picks the 24px icon.
                    panelQuery.Visible = true;
                    listViewSearchResult.Visible = false;
                    // ボタンの表示を制御する
                    // 一番小さいボタンより小さい
                    if (nButtonSize < 24) {
                        // 検索クエリボタン(16*16)=クローズ
                        btnQuery.BackgroundImage = MainResource.QueryCloseButton_16.ToBitmap();
                    }
                    // 普通サイズボタンより小さい
                    else if (nButtonSize < 32) {
                        // 検索クエリボタン(24*24)=クローズ
                        btnQuery.BackgroundImage = MainResource.QueryCloseButton_24.ToBitmap();
                    }
                    // 大きいサイズボタンより小さい
                    else if (nButtonSize < 48) {
                        // 検索クエリボタン(32*32)=クローズ
                        btnQuery.BackgroundImage = MainResource.QueryCloseButton_32.ToBitmap();
                    }
                    // 大きいサイズ以上
                    else {
                        // 検索クエリボタン(48*48)=クローズ
                        btnQuery.BackgroundImage = MainResource.QueryCloseButton_48.ToBitmap();
                    }
                    // フォーカスを設定
                    btnClearQuery.Focus();
                }
                // 非表示
                else {
                    // Hiding the panel brings back the result list. The button gets the open icon
                    // using the same size thresholds, and focus returns to the search word box.
                    listViewSearchResult.Visible = true;
                    panelQuery.Visible = false;
                    // ボタンの表示を制御する
                    // 一番小さいボタンより小さい
                    if (nButtonSize < 24) {
                        // 検索クエリボタン(16*16)=オープン
                        btnQuery.BackgroundImage = MainResource.QueryOpenButton_16.ToBitmap();
                    }
                    // 普通サイズボタンより小さい
                    else if (nButtonSize < 32) {
                        // 検索クエリボタン(24*24)=オープン
                        btnQuery.BackgroundImage = MainResource.QueryOpenButton_24.ToBitmap();
                    }
                    // 大きいサイズボタンより小さい
                    else if (nButtonSize < 48) {
                        // 検索クエリボタン(32*32)=オープン
                        btnQuery.BackgroundImage = MainResource.QueryOpenButton_32.ToBitmap();
                    }
                    // 大きいサイズ以上
                    else {
                        // 検索クエリボタン(48*48)=オープン
                        btnQuery.BackgroundImage = MainResource.QueryOpenButton_48.ToBitmap();
                    }
                    // フォーカスを設定
                    comboBoxSearchWord.Focus();
                }
                // Icon and focus changes happen inside the try, so a missing resource is logged
                // and reported as false.
                return true;
            }
            catch (Exception ex) {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// クエリ情報獲得
        /// </summary>
        /// <remarks>
        /// クエリ情報を取得し引数に設定する。
        /// </remarks>
        /// <param name="searchQueryValue">
        /// クエリ情報
        /// </param>
        /// <returns>
        /// true  = 正常
        /// false = 異常
        /// </returns>
        private bool GetSearchQueryValue(ref clsSearchQueryValue searchQueryValue) {
            // Fills the caller's object field by field. Only bSearchQuery and the three attribute
            // flags are reset here; date, size and type flags are only ever set true. A fresh
            // object is therefore expected. bSearchQuery ends true only if some condition narrows
            // the default search. A false return means either an exception or an inverted range
            // that has already been reported to the user.
            try {
                // 戻り値初期化
                searchQueryValue.bSearchQuery = false;

                // 検索対象フォルダ
                if (!String.IsNullOrEmpty(txtSearchFolder.Text.Trim())) {
                    // Whitespace is trimmed both for the emptiness test and for the stored folder,
                    // so a folder of spaces means no folder.
                    searchQueryValue.sSearchFolder = txtSearchFolder.Text.Trim();
                    searchQueryValue.bSearchQuery = true;
                }

                // フォルダのみ
                if (radioFolderOnly.Checked) {
                    // Folder-only and file-only each count as a condition. The folder-plus-file
                    // default does not.
                    searchQueryValue.bSearchTypeFolder = true;
                    searchQueryValue.bSearchTypeFile = false;
                    searchQueryValue.bSearchQuery = true;
                }
                // ファイルのみ
                else if (radioFileOnly.Checked) {
                    searchQueryValue.bSearchTypeFolder = false;
                    searchQueryValue.bSearchTypeFile = true;
                    searchQueryValue.bSearchQuery = true;
                }
                // フォルダ＋ファイル
                else {
                    searchQueryValue.bSearchTypeFolder = true;
                    // Both types on, and bSearchQuery is left untouched because this is the
                    // default.
                    searchQueryValue.bSearchTypeFile = true;
                }

                // ------------------
                // 更新日時検索条件
                // ------------------
                // 開始_年月日設定済?
                if (dateTimePickerUpdateFromYMD.Checked) {
                    // 開始_年月日時間変換
                    if (ConvertDate(dateTimePickerUpdateFromYMD, dateTimePickerUpdateFromTime, false, ref searchQueryValue.dtUpdateTimeFrom)) {
                        // 開始_年月日の設定有無設定
                        searchQueryValue.bUpdateYmdFromFlag = dateTimePickerUpdateFromYMD.Checked;
                        // 開始_時間の設定有無設定
                        searchQueryValue.bUpdateTimeFromFlag = dateTimePickerUpdateFromTime.Checked;
                        // The flags and bSearchQuery change only if ConvertDate succeeds; a failed
                        // conversion drops that end of the range.
                        searchQueryValue.bSearchQuery = true;
                    }
                }
                // 終了_年月日設定済?
                if (dateTimePickerUpdateToYMD.Checked) {
                    // 終了_年月日時間変換
                    if (ConvertDate(dateTimePickerUpdateToYMD, dateTimePickerUpdateToTime, true, ref searchQueryValue.dtUpdateTimeTo)) {
                        // 終了_年月日の設定有無設定
                        searchQueryValue.bUpdateYmdToFlag = dateTimePickerUpdateToYMD.Checked;
                        // 終了_時間の設定有無設定
                        searchQueryValue.bUpdateTimeToFlag = dateTimePickerUpdateToTime.Checked;
                        // The end instant uses 23:59:59 when no end time is ticked, so a one-day
                        // range covers the whole day.
                        searchQueryValue.bSearchQuery = true;
                    }
                }

                // 条件チェック 日付 FROM < = > TO
                if (searchQueryValue.bUpdateYmdFromFlag && searchQueryValue.bUpdateYmdToFlag) {
                    // Only a range with both ends set is checked. A start later than the end
                    // reopens the panel, shows a message, focuses the start date and returns
                    // false, leaving the object partly filled. The same day with no times
                    // (00:00:00 to 23:59:59) passes.
                    if (searchQueryValue.dtUpdateTimeFrom.CompareTo(searchQueryValue.dtUpdateTimeTo) > 0) {
                        // 検索ウィンドウを表示
                        ToggleQueryPanel(true);

                        // メッセージを表示
                        MessageBox.Show(this, Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_MESSAGE_UPDATE_TIME"),
                                              Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_GROUP_SEARCH_QUERY"),
                                              MessageBoxButtons.OK,
                                              MessageBoxIcon.Hand);

                        // フォーカスを変更日時の開始日付送付に当てる
                        dateTimePickerUpdateFromYMD.Focus();
                        // The remaining conditions are not read after this rejection.
                        return false;
                    }
                }

                // ------------------
                // 作成日時検索条件
                // ------------------
                // 開始_年月日設定済?
                if (dateTimePickerCreateFromYMD.Checked) {
                    // 開始_年月日時間変換
                    if (ConvertDate(dateTimePickerCreateFromYMD, dateTimePickerCreateFromTime, false, ref searchQueryValue.dtCreateTimeFrom)) {
                        // 開始_年月日の設定有無設定
                        searchQueryValue.bCreateYmdFromFlag = dateTimePickerCreateFromYMD.Checked;
                        // 開始_時間の設定有無設定
                        searchQueryValue.bCreateTimeFromFlag = dateTimePickerCreateFromTime.Checked;
                        // Creation-date start, filled the same way as the modified-date start.
                        searchQueryValue.bSearchQuery = true;
                    }
                }
                // 終了_年月日設定済?
                if (dateTimePickerCreateToYMD.Checked) {
                    // 終了_年月日時間変換
                    if (ConvertDate(dateTimePickerCreateToYMD, dateTimePickerCreateToTime, true, ref searchQueryValue.dtCreateTimeTo)) {
                        // 終了_年月日の設定有無設定
                        searchQueryValue.bCreateYmdToFlag = dateTimePickerCreateToYMD.Checked;

                        // 終了_時間の設定有無設定
                        searchQueryValue.bCreateTimeToFlag = dateTimePickerCreateToTime.Checked;
                        // Creation-date end, with the same 23:59:59 fallback.
                        searchQueryValue.bSearchQuery = true;
                    }
                }

                // 条件チェック 日付 FROM < = > TO
                if (searchQueryValue.bCreateYmdFromFlag && searchQueryValue.bCreateYmdToFlag) {
                    // Same inversion check for creation dates, with its own message and focus on
                    // the creation start date.
                    if (searchQueryValue.dtCreateTimeFrom.CompareTo(searchQueryValue.dtCreateTimeTo) > 0) {
                        // 検索ウィンドウを表示
                        ToggleQueryPanel(true);

                        // メッセージを表示
                        MessageBox.Show(this, Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_MESSAGE_CREATE_TIME"),
                                              Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_GROUP_SEARCH_QUERY"),
                                              MessageBoxButtons.OK,
                                              MessageBoxIcon.Hand);
                        // フォーカスを作成日時の開始日付送付に当てる
                        dateTimePickerCreateFromYMD.Focus();
                        // Returns before sizes and attributes are read.
                        return false;
                    }
                }

                // OR条件を選択していたら
                if (radioButtonOrUpdateTime.Checked) {
                    // OR is chosen only when its radio button is checked. Any other state,
                    // including neither button checked, stores AND.
                    searchQueryValue.bCreateTimeOr = true;
                }
                // AND条件を選択していたら
                else {
                    // The connector is stored even when no creation date is set; it is simply not
                    // used in that case.
                    searchQueryValue.bCreateTimeOr = false;
                }

                // Sizes are read only when files are searched, so folder-only mode ignores ticked
                // size boxes.
                if (searchQueryValue.bSearchTypeFile) {
                    // 開始_ファイルサイズ設定済?
                    if (checkBoxFileSizeMin.Checked) {
                        if (radioButtonBytes.Checked) {
                            // The decimal value is clamped to the Int64 range: above
                            // Int64.MaxValue stores Int64.MaxValue, and negative values store 0.
                            if (numericUpDownFileSizeMin.Value > ((decimal)(Int64.MaxValue))) {
                                searchQueryValue.nFileSizeMin = Int64.MaxValue;
                            }
                            else if (numericUpDownFileSizeMin.Value < (decimal)0) {
                                searchQueryValue.nFileSizeMin = 0;
                            }
                            else {
                                searchQueryValue.nFileSizeMin = (Int64)numericUpDownFileSizeMin.Value;
                            }
                        }
                        else if (radioButtonKB.Checked) {
                            // KB limit: Int64.MaxValue / 1024 = 9007199254740991. The cast drops
                            // any fraction before multiplying, so 1.5 KB becomes 1024 bytes.
                            if (numericUpDownFileSizeMin.Value > ((decimal)(Int64.MaxValue / 1024))) {
                                searchQueryValue.nFileSizeMin = Int64.MaxValue;
                            }
                            else if (numericUpDownFileSizeMin.Value < (decimal)0) {
                                searchQueryValue.nFileSizeMin = 0;
                            }
                            else {
                                searchQueryValue.nFileSizeMin = ((Int64)numericUpDownFileSizeMin.Value * 1024);
                            }
                        }
                        else if (radioButtonMB.Checked) {
                            // MB limit: Int64.MaxValue / 1048576 = 8796093022207. Values above it
                            // clamp to Int64.MaxValue instead of overflowing.
                            if (numericUpDownFileSizeMin.Value > ((decimal)(Int64.MaxValue / (1024 * 1024)))) {
                                searchQueryValue.nFileSizeMin = Int64.MaxValue;
                            }
                            else if (numericUpDownFileSizeMin.Value < (decimal)0) {
                                searchQueryValue.nFileSizeMin = 0;
                            }
                            else {
                                searchQueryValue.nFileSizeMin = ((Int64)numericUpDownFileSizeMin.Value * 1024 * 1024);
                            }
                        }
                        else if (radioButtonGB.Checked) {
                            // GB limit: Int64.MaxValue / 1073741824 = 8589934591. At that limit
                            // the product is 2^63 - 2^30, which still fits in Int64.
                            if (numericUpDownFileSizeMin.Value > ((decimal)(Int64.MaxValue / (1024 * 1024 * 1024)))) {
                                searchQueryValue.nFileSizeMin = Int64.MaxValue;
                            }
                            else if (numericUpDownFileSizeMin.Value < (decimal)0) {
                                searchQueryValue.nFileSizeMin = 0;
                            }
                            else {
                                searchQueryValue.nFileSizeMin = ((Int64)numericUpDownFileSizeMin.Value * 1024 * 1024 * 1024);
                            }
                        }
                        // A size limit excludes folders. This matches the "file only" wording the
                        // summary shows in folder-plus-file mode.
                        searchQueryValue.bSearchTypeFolder = false;
                        searchQueryValue.bFileSizeMinFlag = true;
                        searchQueryValue.bSearchQuery = true;
                    }

                    // 終了_ファイルサイズ設定済?
                    if (checkBoxFileSizeMax.Checked) {
                        if (radioButtonBytes.Checked) {
                            if (numericUpDownFileSizeMax.Value > ((decimal)(Int64.MaxValue))) {
                                searchQueryValue.nFileSizeMax = Int64.MaxValue;
                            }
                            else if (numericUpDownFileSizeMax.Value < (decimal)0) {
                                searchQueryValue.nFileSizeMax = 0;
                            }
                            else {
                                // Maximum size uses the same clamping and truncation rules as the
                                // minimum.
                                searchQueryValue.nFileSizeMax = (Int64)numericUpDownFileSizeMax.Value;
                            }
                        }
                        else if (radioButtonKB.Checked) {
                            if (numericUpDownFileSizeMax.Value > ((decimal)(Int64.MaxValue / 1024))) {
                                searchQueryValue.nFileSizeMax = Int64.MaxValue;
                            }
                            else if (numericUpDownFileSizeMax.Value < (decimal)0) {
                                searchQueryValue.nFileSizeMax = 0;
                            }
                            else {
                                searchQueryValue.nFileSizeMax = ((Int64)numericUpDownFileSizeMax.Value * 1024);
                            }
                        }
                        else if (radioButtonMB.Checked) {
                            if (numericUpDownFileSizeMax.Value > ((decimal)(Int64.MaxValue / (1024 * 1024)))) {
                                searchQueryValue.nFileSizeMax = Int64.MaxValue;
                            }
                            else if (numericUpDownFileSizeMax.Value < (decimal)0) {
                                searchQueryValue.nFileSizeMax = 0;
                            }
                            else {
                                searchQueryValue.nFileSizeMax = ((Int64)numericUpDownFileSizeMax.Value * 1024 * 1024);
                            }
                        }
                        else if (radioButtonGB.Checked) {
                            if (numericUpDownFileSizeMax.Value > ((decimal)(Int64.MaxValue / (1024 * 1024 * 1024)))) {
                                searchQueryValue.nFileSizeMax = Int64.MaxValue;
                            }
                            else if (numericUpDownFileSizeMax.Value < (decimal)0) {
                                searchQueryValue.nFileSizeMax = 0;
                            }
                            else {
                                // GB maximum: values up to 8589934591 are multiplied by 1073741824
                                // without overflow.
                                searchQueryValue.nFileSizeMax = ((Int64)numericUpDownFileSizeMax.Value * 1024 * 1024 * 1024);
                            }
                        }
                        // A maximum alone also switches off folder matches.
                        searchQueryValue.bSearchTypeFolder = false;
                        searchQueryValue.bFileSizeMaxFlag = true;
                        searchQueryValue.bSearchQuery = true;
                    }

                    // 条件チェック ファイルサイズ MIN < = > MAX
                    if (searchQueryValue.bFileSizeMinFlag && searchQueryValue.bFileSizeMaxFlag) {
                        // Bounds are compared after conversion to bytes. Both use the same unit,
                        // so minimum 5 MB (5242880) against maximum 3 MB (3145728) is rejected.
                        if (searchQueryValue.nFileSizeMin > searchQueryValue.nFileSizeMax) {
                            // 検索ウィンドウを表示
                            ToggleQueryPanel(true);

                            // メッセージを表示
                            MessageBox.Show(this, Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_MESSAGE_FILE_SIZE"),
                                                  Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_GROUP_SEARCH_QUERY"),
                                                  MessageBoxButtons.OK,
                                                  MessageBoxIcon.Hand);
                            // フォーカスを当てる
                            numericUpDownFileSizeMin.Focus();
                            // 文字列を選択する
                            numericUpDownFileSizeMin.Select(0, numericUpDownFileSizeMin.Value.ToString().Length);
                            // Focus and the selected text go to the minimum field, so the user can
                            // retype it directly.
                            return false;
                        }
                    }
                }

                // ファイル属性 初期化
                searchQueryValue.bFileAttrReadOnly = false;
                // Attribute flags are cleared explicitly, so a reused object cannot keep old
                // attribute choices.
                searchQueryValue.bFileAttrHidden = false;
                searchQueryValue.bFileAttrSystem = false;

                // ファイル属性 読み取り専用
                if (checkBoxFileAttributeReadOnly.Checked) {
                    // Each ticked attribute is stored separately; how they combine is left to the
                    // code that uses the object.
                    searchQueryValue.bFileAttrReadOnly = true;
                    searchQueryValue.bSearchQuery = true;
                }

                // ファイル属性 隠し属性
                if (checkBoxFileAttributeHidden.Checked) {
                    searchQueryValue.bFileAttrHidden = true;
                    searchQueryValue.bSearchQuery = true;
                }

                // ファイル属性 システム属性
                if (checkBoxFileAttributeSystem.Checked) {
                    searchQueryValue.bFileAttrSystem = true;
                    searchQueryValue.bSearchQuery = true;
                }
                // True with bSearchQuery false means the controls hold only defaults.
                return true;
            }
            catch (Exception ex) {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// 年月日時分秒設定
        /// </summary>
        /// <remarks>
        /// 対象の年月日時分秒を設定して検索用変数に設定する
        /// End = DTPickerYMD +
        ///       DTPickerTimeが取得できていたら取得
        ///       DTPickerTimeが取得できていない場合
        ///         （開始）00：00：00(0時0分0秒)
        ///         （終了）23:59:59(23時59分59秒)
        /// </remarks>
        /// <param name="dateTimePickerYMD">年月日</param>
        /// <param name="dateTimePickerTime">時分秒</param>
        /// <param name="bEnd">false = 開始 / true = 終了</param>
        /// <param name="dtConvertDate">出力パラメータ</param>
        /// <returns>
        /// true  = 成功
        /// false = 失敗
        /// </returns>
        private bool ConvertDate(DateTimePicker dateTimePickerYMD, DateTimePicker dateTimePickerTime, Boolean bEnd, ref DateTime dtConvertDate) {

            // Joins the year, month and day of the date picker with a time of day and drops
            // milliseconds. A ticked time picker supplies its own hour, minute and second.
            // Otherwise an end gets 23:59:59 and a start keeps the initial zeros, giving 00:00:00.
            // For example, an end date with no time becomes that day at 23:59:59.
            try {
                // 時
                int nHour = 0;
                // 分
                int nMinute = 0;
                // 秒
                int nSecond = 0;
                // 指定時間があればその時間
                if (dateTimePickerTime.Checked) {
                    // Only the time fields of this picker are used; its date part is ignored.
                    nHour = dateTimePickerTime.Value.Hour;
                    nMinute = dateTimePickerTime.Value.Minute;
                    nSecond = dateTimePickerTime.Value.Second;
                }
                else if (bEnd) {
                    // 終了の場合は23:59:59に設定
                    nHour = 23;
                    // The end of a day without a time is 23:59:59, so anything up to the last
                    // whole second of that day is inside the range.
                    nMinute = 59;
                    nSecond = 59;
                }
                // The output is written only on success. After an exception the caller's value
                // keeps whatever it held before.
                dtConvertDate = new DateTime(dateTimePickerYMD.Value.Year,
                                                     dateTimePickerYMD.Value.Month,
                                                     dateTimePickerYMD.Value.Day,
                                                     nHour,
                                                     nMinute,
                                                     nSecond);
                return true;
            }
            catch (Exception ex) {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// キーアップ押下
        /// </summary>
        /// <remarks>
        /// ListView上で何かしらのキーが押下された時処理を行う
        /// </remarks>
        /// <param name="sender">イベント情報</param>
        /// <param name="e">使用しません</param>
        private void listViewSearchResult_KeyUp(object sender, KeyEventArgs e) {

            // Every key release refreshes the status bar count, so selection changes made with the
            // keyboard are shown like mouse selections.
            try {

                // ログ出力 キー押下
                clsLogger.WriteLog(LogLevel.DEBUG, "listViewSearchResult_KeyUp キー押下 : " + listViewSearchResult.SelectedIndices.Count.ToString() + "件選択");

                // ステータスバーの表示を更新する
                DisplayStatusBarCount();

            }
            catch (Exception ex) {
                // エラーログ出力
                StackTrace st = new StackTrace();
                // Errors are logged and swallowed because an event handler has no caller to return
                // them to.
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());

            }
        }

        /// <summary>
        /// マウスダブルクリック処理
        /// </summary>
        /// <remarks>
        /// ListView上でマウスがダブルクリックされた時処理を行う
        /// </remarks>
        /// <param name="sender">イベント情報</param>
        /// <param name="e">マウスイベント情報</param>
        private void listViewSearchResult_MouseDoubleClick(object sender, MouseEventArgs e) {
            // Only a left-button double click acts. Other buttons are logged and otherwise
            // ignored.
            try {

                // ログ出力 マウスダブルクリック処理
                clsLogger.WriteLog(LogLevel.DEBUG, "マウスダブルクリック処理 : " + e.Button.ToString());

                // アプリケーション起動処理
                if (e.Button == MouseButtons.Left) {
                    // Runs the same command path as the toolbar, passing
                    // ToolbarButtonType.TBB_APPLICATION_START_AND_FILE_OPEN cast to UInt32.
                    CustomFunctionProc(this, (UInt32)ToolbarButtonType.TBB_APPLICATION_START_AND_FILE_OPEN);
                }
            }
            catch (Exception ex) {
                // エラーログ出力
                StackTrace st = new StackTrace();
                // Any error from the command is logged here and not shown to the user.
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }
    }
}
