/*
 * Builds and runs a settings dialog entirely in code: the constructor lays out a TabControl with
 * five tabs, and each Init*Tab method reads the current values from Program.mainData into controls
 * or into working fields. Edits stay in those controls and in private copies (the collate rule
 * list, the font name and size, and the layout and history flags) until OK is pressed. btnOK_Click
 * then validates, writes everything back to Program.mainData in a fixed order, calls SaveData and
 * closes the form. A static field keeps a single dialog and rebuilds it once the previous one is
 * disposed. The nested frmCollateRuleInput edits a copy of one rule's words and hands the result
 * back through its listWord field.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using common;

namespace TalsaRia
{
    /// <summary>
    /// 設定ダイアログ（サーバ・フォルダ・照合・検索ウィンドウ・情報）
    /// OKで変更値を clsMainData に設定して保存し、キャンセルでは何も変更しない
    /// </summary>
    public class frmSettingDailog : Form
    {
        #region "private変数宣言"

        /// <summary>
        /// 単一インスタンス（閉じると破棄され、次回 Instance() で設定値を読み直して作り直す）
        /// </summary>
        private static frmSettingDailog instance;

        // サーバ
        private RadioButton[] radioLevel;       // 処理レベル（高・中・低）
        /// <summary>
        /// btnOK_Click counts only items whose Tag is non-null when it decides whether to warn that
        /// no drive is checked.
        /// </summary>
        private ListView listViewDrive;         // 検索ドライブ（チェック＝検索対象）
        private RadioButton[] radioNewDrive;    // 新しいドライブ（検索する・しない・ダイアログ）

        // フォルダ
        private ListBox listBoxIgnoreFolder;

        // 照合
        private CheckBox checkBoxCustomCollate;
        private GroupBox groupBoxCollate;
        private ListBox listBoxCollateRule;
        /// <summary>
        /// Each inner list is one rule and holds its words; the outer order is the order shown in
        /// listBoxCollateRule and the order saved.
        /// </summary>
        private List<List<string>> listCollateRule;     // 編集中の照合ルールリスト

        // 検索ウィンドウ
        private CheckBox checkBoxAutoOpen;
        private CheckBox checkBoxLearnPosition;
        private CheckBox checkBoxFontCustom;
        private Label lblFont;
        private Button btnFontSelect;
        /// <summary>
        /// Candidate font, written to mainData only on OK; an empty name means no font has been
        /// chosen, and OK refuses to save a custom font in that state.
        /// </summary>
        private string sFontFamilyName;
        private float nFontSize;
        private bool bInitLayout;       // レイアウト初期化（OK時に実行）
        private bool bClearHistory;     // 検索履歴クリア（OK時に実行）

        // 情報
        private CheckBox checkBoxUpdateCheck;

        #endregion

        /// <summary>
        /// Any exception while building the controls is logged and not rethrown, so Instance()
        /// still returns the form object.
        /// </summary>
        private frmSettingDailog()
        {
            try
            {
                clsLogger.WriteLog(LogLevel.LOG, "設定ダイアログ 作成");

                this.Text = Msg("SETTING_DIALOG_TITLE");
                this.Icon = MainResource.kodama;
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.StartPosition = FormStartPosition.CenterScreen;
                // Fixed layout: the tab control spans 8 to 382 vertically (8 + 374), and the
                // buttons at 394 with a height of 26 end at 420, inside the 430-pixel client
                // height.
                this.ClientSize = new Size(480, 430);

                // Tab order follows the order of the AddTabPage calls, and every Init method reads
                // Program.mainData, so that data must be loaded before the dialog is built.
                TabControl tabControl = AddControl(this, new TabControl(), "", 8, 8, 464, 374);
                InitServerTab(AddTabPage(tabControl, "SETTING_DIALOG_SERVER_TAB"));
                InitFolderTab(AddTabPage(tabControl, "SETTING_DIALOG_FOLDER_TAB"));
                InitCollateTab(AddTabPage(tabControl, "SETTING_DIALOG_COLLATE_TAB"));
                InitSearchWindowTab(AddTabPage(tabControl, "SETTING_DIALOG_SEARCH_WINDOW_TAB"));
                InitInfoTab(AddTabPage(tabControl, "SETTING_DIALOG_INFO_TAB"));

                // OK has no DialogResult, so the form closes only when btnOK_Click reaches its
                // Close call; only Cancel is registered as CancelButton, so Escape goes through
                // btnCancel_Click.
                AddButton(this, "DIALOG_BUTTON_OK", 286, 394, 90, this.btnOK_Click).Name = "btnOK";
                this.CancelButton = AddButton(this, "DIALOG_BUTTON_CANCEL", 382, 394, 90, this.btnCancel_Click);
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
            }
        }

        /// <summary>
        /// 単一インスタンスを返す（表示中なら前面に出す）
        /// </summary>
        public static frmSettingDailog Instance()
        {
            try
            {
                // A new dialog re-reads every setting from Program.mainData; when the existing one
                // is reused, it keeps any unsaved edits and is only brought to the front.
                if (instance == null || instance.IsDisposed)
                {
                    instance = new frmSettingDailog();
                }
                else
                {
                    instance.Activate();
                }
                return instance;
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
                // On failure the caller gets whatever the field holds, which may be null or the
                // earlier instance.
                return instance;
            }
        }

        #region "タブ作成"

        /// <summary>
        /// Radio index is 2 minus the enum value: HIGH (2) selects index 0, the first button, and
        /// LOW (0) selects index 2; btnOK_Click applies the same inversion when saving.
        /// </summary>
        private void InitServerTab(TabPage tabPage)
        {
            // 処理レベル：ラジオボタンは高・中・低の順（列挙値は LOW=0, MIDDLE=1, HIGH=2）
            GroupBox groupBoxLevel = frmSelectDriveDialog.CreateRadioGroup(Msg("SETTING_DIALOG_SERVER_PROC_PERFORMANCE_LEVEL_GROUP"),
                new string[] { Msg("SETTING_DIALOG_SERVER_PROC_PERFORMANCE_LEVEL_HIGH"), Msg("SETTING_DIALOG_SERVER_PROC_PERFORMANCE_LEVEL_MIDDLE"), Msg("SETTING_DIALOG_SERVER_PROC_PERFORMANCE_LEVEL_LOW") },
                2 - (int)Program.mainData.GetProcPerformanceLevel(), 8, 8, 436, out radioLevel);
            groupBoxLevel.Name = "groupBoxLevel";
            tabPage.Controls.Add(groupBoxLevel);

            // The drive group occupies 66 to 266 vertically, leaving room for the new-drive group
            // placed at 274.
            GroupBox groupBoxDrive = AddControl(tabPage, new GroupBox(), Msg("SETTING_DIALOG_SERVER_SEARCH_DRIVE_LIST_GROUP"), 8, 66, 436, 200);
            listViewDrive = frmSelectDriveDialog.CreateDriveListView(Msg("SETTING_DIALOG_SERVER_SEARCH_DRIVE_STATUS_SEARCH"), Msg("SETTING_DIALOG_SERVER_SEARCH_DRIVE_STATUS_NO"), Msg("SETTING_DIALOG_SERVER_SEARCH_DRIVE_STATUS_DISABLE"));
            AddControl(groupBoxDrive, listViewDrive, "", 10, 20, 416, 170);

            // Here the enum value is used directly as the radio index, so the three buttons must
            // stay in NEW_DRIVE_PERMISSION_TYPE order; btnOK_Click casts the index back the same
            // way.
            tabPage.Controls.Add(frmSelectDriveDialog.CreateRadioGroup(Msg("SETTING_DIALOG_NEW_DRIVE_GROUP"),
                new string[] { Msg("SETTING_DIALOG_NEW_DRIVE_ALLOW"), Msg("SETTING_DIALOG_NEW_DRIVE_DENY"), Msg("SETTING_DIALOG_NEW_DRIVE_SELECT_DIALOG") },
                (int)Program.mainData.GetNewDriveSearch(), 8, 274, 436, out radioNewDrive));
        }

        private void InitFolderTab(TabPage tabPage)
        {
            GroupBox groupBoxFolder = AddControl(tabPage, new GroupBox(), Msg("SETTING_DIALOG_FOLDER_IGNORE_GROUP"), 8, 8, 436, 320);
            listBoxIgnoreFolder = AddControl(groupBoxFolder, new ListBox(), "", 10, 20, 320, 290);
            listBoxIgnoreFolder.Name = "listBoxIgnoreFolder";
            // The list box holds the folder paths as plain strings; btnOK_Click casts the items
            // back to string and compares them in order with the stored list.
            listBoxIgnoreFolder.Items.AddRange(Program.mainData.GetIgnoreFolderList());
            AddButton(groupBoxFolder, "SETTING_DIALOG_FOLDER_LIST_ADD", 338, 20, 88, this.btnFolderAdd_Click);
            AddButton(groupBoxFolder, "SETTING_DIALOG_FOLDER_LIST_REMOVE", 338, 52, 88, this.btnFolderRemove_Click);
        }

        private void InitCollateTab(TabPage tabPage)
        {
            // 編集用に照合ルールリストを複製する（キャンセル時に設定値を変えないため）
            listCollateRule = Program.mainData.GetCollateRuleList().Select(listRule => new List<string>(listRule)).ToList();

            // The rules are kept and edited even while this box is unchecked; the box only enables
            // or disables the group below.
            checkBoxCustomCollate = AddControl(tabPage, new CheckBox(), Msg("SETTING_DIALOG_COLLATE_CHECKBOX_CUSTOM"), 8, 8, 436, 24);
            checkBoxCustomCollate.Checked = Program.mainData.IsCustomCollateRule();
            checkBoxCustomCollate.CheckedChanged += new EventHandler(this.checkBoxCustomCollate_CheckedChanged);

            groupBoxCollate = AddControl(tabPage, new GroupBox(), Msg("SETTING_DIALOG_COLLATE_GROUP"), 8, 36, 436, 292);
            AddControl(groupBoxCollate, new Label(), Msg("SETTING_DIALOG_COLLATE_COMMENT"), 10, 20, 416, 20);
            listBoxCollateRule = AddControl(groupBoxCollate, new ListBox(), "", 10, 44, 320, 238);
            // The Tag values -1 and 1 are the offsets btnCollateMove_Click adds to the selected
            // index.
            AddButton(groupBoxCollate, "SETTING_DIALOG_COLLATE_UP", 338, 44, 88, this.btnCollateMove_Click).Tag = -1;
            AddButton(groupBoxCollate, "SETTING_DIALOG_COLLATE_DOWN", 338, 76, 88, this.btnCollateMove_Click).Tag = 1;
            AddButton(groupBoxCollate, "SETTING_DIALOG_COLLATE_ADD", 338, 116, 88, this.btnCollateAdd_Click);
            AddButton(groupBoxCollate, "SETTING_DIALOG_COLLATE_EDIT", 338, 148, 88, this.btnCollateEdit_Click);
            AddButton(groupBoxCollate, "SETTING_DIALOG_COLLATE_REMOVE", 338, 180, 88, this.btnCollateRemove_Click);
            AddButton(groupBoxCollate, "SETTING_DIALOG_COLLATE_INIT", 338, 256, 88, this.btnCollateInit_Click);
            groupBoxCollate.Enabled = checkBoxCustomCollate.Checked;
            // Selects the first rule when there is one; with an empty list, nothing is selected.
            RefreshCollateRuleList(0);
        }

        private void InitSearchWindowTab(TabPage tabPage)
        {
            GroupBox groupBoxDisplay = AddControl(tabPage, new GroupBox(), Msg("SETTING_DIALOG_SEARCH_WINDOW_DISPLAY_GROUP"), 8, 8, 436, 112);
            checkBoxAutoOpen = AddControl(groupBoxDisplay, new CheckBox(), Msg("SETTING_DIALOG_SEARCH_WINDOW_AUTO_OPEN"), 10, 20, 416, 24);
            checkBoxAutoOpen.Checked = Program.mainData.GetAutoOpenSearchWindow();
            checkBoxLearnPosition = AddControl(groupBoxDisplay, new CheckBox(), Msg("SETTING_DIALOG_SEARCH_WINDOW_LEARN_POSITION"), 10, 46, 416, 24);
            // This checkbox is bound to the BeforeWindowSize getter and setter in mainData.
            checkBoxLearnPosition.Checked = Program.mainData.GetBeforeWindowSize();
            AddButton(groupBoxDisplay, "SETTING_DIALOG_SEARCH_WINDOW_INIT_LAYOUT", 10, 76, 180, this.btnInitLayout_Click);

            GroupBox groupBoxFont = AddControl(tabPage, new GroupBox(), Msg("SETTING_DIALOG_SEARCH_WINDOW_FONT_GROUP"), 8, 128, 436, 84);
            checkBoxFontCustom = AddControl(groupBoxFont, new CheckBox(), Msg("SETTING_DIALOG_SEARCH_WINDOW_FONT_CUSTOM"), 10, 20, 300, 24);
            sFontFamilyName = Program.mainData.GetFontFamilyName();
            nFontSize = Program.mainData.GetFontSize();
            lblFont = AddControl(groupBoxFont, new Label(), "", 28, 52, 300, 20);
            btnFontSelect = AddButton(groupBoxFont, "SETTING_DIALOG_SEARCH_WINDOW_FONT_SELECT", 338, 48, 88, this.btnFontSelect_Click);
            checkBoxFontCustom.CheckedChanged += new EventHandler(this.checkBoxFontCustom_CheckedChanged);
            checkBoxFontCustom.Checked = Program.mainData.GetFontCustom();
            checkBoxFontCustom_CheckedChanged(null, EventArgs.Empty);

            AddButton(tabPage, "SETTING_DIALOG_SEARCH_WINDOW_SEARCH_WORD_CLEAR", 8, 222, 180, this.btnClearHistory_Click);
        }

        private void InitInfoTab(TabPage tabPage)
        {
            // バージョンはタスクバーのツールヒントと同じ計算（Major + Minor/10 + Build/100）
            Version assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
            // For example, version 1.2.3 gives 1 + 0.2 + 0.03 = 1.23, shown as "Ver.1.23" through
            // the "#0.00" format.
            double version = assemblyVersion.Major + (double)assemblyVersion.Minor / 10 + (double)assemblyVersion.Build / 100;
            AddControl(tabPage, new Label(), Msg("SETTING_DIALOG_INFO_VERSION"), 8, 12, 160, 20);
            AddControl(tabPage, new Label(), Msg("TEXT_PROGRAM_TITLE") + " Ver." + version.ToString("#0.00"), 170, 12, 270, 20);

            GroupBox groupBoxUpdate = AddControl(tabPage, new GroupBox(), Msg("SETTING_DIALOG_INFO_UPDATE"), 8, 44, 436, 112);
            checkBoxUpdateCheck = AddControl(groupBoxUpdate, new CheckBox(), Msg("SETTING_DIALOG_INFO_CHECK_AUTO"), 10, 20, 416, 24);
            checkBoxUpdateCheck.Checked = Program.mainData.GetUpdateCheck();
            // 前回のアップデートチェック結果（実行済みなら日時を付ける）
            string sStatus = Msg("SETTING_DIALOG_INFO_UPDATE_CHECK_STATUS_INIT");
            // Only SUCCESS and ERROR prefix the last check date, in the culture's general short
            // date and time ("g"); any other status keeps the initial text. The label is built
            // once, so a check started from this tab does not update it while the dialog is open.
            if (Program.mainData.GetUpdateCheckStatus() == UPDATE_CHECK_STATUS.SUCCESS)
            {
                sStatus = Program.mainData.GetUpdateCheckDate().ToString("g") + Msg("SETTING_DIALOG_INFO_UPDATE_CHECK_STATUS_SUCCESS");
            }
            else if (Program.mainData.GetUpdateCheckStatus() == UPDATE_CHECK_STATUS.ERROR)
            {
                sStatus = Program.mainData.GetUpdateCheckDate().ToString("g") + Msg("SETTING_DIALOG_INFO_UPDATE_CHECK_STATUS_ERROR");
            }
            AddControl(groupBoxUpdate, new Label(), sStatus, 10, 48, 416, 20);
            AddButton(groupBoxUpdate, "SETTING_DIALOG_INFO_CHECK_NOW", 10, 74, 220, this.btnUpdateCheckNow_Click);
        }

        #endregion

        #region "イベント処理"

        /// <summary>
        /// OKボタン：入力チェック後、各設定値を設定して保存する
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Each validation below returns without saving and leaves the dialog open, so
                // nothing is written to mainData unless all of them pass.
                if (checkBoxFontCustom.Checked && string.IsNullOrEmpty(sFontFamilyName))
                {
                    ShowMessage(this, Msg("SETTING_DIALOG_FONT_MESSAGE"), MessageBoxButtons.OK);
                    return;
                }
                // 同じ判定文字が複数のルールにあると照合ルールを登録できない
                if (checkBoxCustomCollate.Checked && listCollateRule.SelectMany(listRule => listRule).GroupBy(sWord => sWord).Any(group => group.Count() > 1)
                    && ShowMessage(this, Msg("SETTING_DIALOG_COLLATE_WARNING_RULE_CHECK"), MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    // The duplicate test flattens every rule's words. For example, rules [a, b]
                    // and [b, c] give "b" twice and trigger the question; answering Yes saves
                    // anyway.
                    return;
                }
                // Warns only when the list has at least one item with a non-null Tag and none are
                // checked; Yes goes on and saves.
                if (listViewDrive.Items.Cast<ListViewItem>().Any(item => item.Tag != null) && listViewDrive.CheckedItems.Count == 0
                    && ShowMessage(this, Msg("SETTING_DIALOG_SERVER_NO_SEARCH_DRIVE_MESSAGE"), MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    return;
                }

                // サーバ
                Program.mainData.SetProcPerformanceLevel((PROC_PERFORMANCE_TYPE)(2 - frmSelectDriveDialog.GetRadioIndex(radioLevel)));
                string[] sSearchDriveList;
                string[] sNoSearchDriveList;
                // The stored search and no-search lists are passed in together with the list view,
                // and the new lists come back through the out parameters.
                frmSelectDriveDialog.GetDriveListViewValue(listViewDrive, Program.mainData.GetSearchDriveList(), Program.mainData.GetNoSearchDriveList(), out sSearchDriveList, out sNoSearchDriveList);
                Program.mainData.SetSearchDriveList(sSearchDriveList);
                Program.mainData.SetNoSearchDriveList(sNoSearchDriveList);
                // The radio index is cast straight back to the enum, mirroring how InitServerTab
                // selected the button.
                Program.mainData.SetNewDriveSearch((NEW_DRIVE_PERMISSION_TYPE)frmSelectDriveDialog.GetRadioIndex(radioNewDrive));

                // フォルダ（変更時のみ：設定すると全ドライブの対象外判定をやり直すため）
                string[] sIgnoreFolderList = listBoxIgnoreFolder.Items.Cast<string>().ToArray();
                // SequenceEqual is order-sensitive, so any added or removed folder counts as a
                // change, while identical content in the same order skips the setter.
                if (!sIgnoreFolderList.SequenceEqual(Program.mainData.GetIgnoreFolderList()))
                {
                    Program.mainData.SetIgnoreFolderList(sIgnoreFolderList);
                }

                // 照合（変更時のみ：設定すると照合辞書を作り直すため、フラグを先に設定する）
                List<List<string>> listOldRule = Program.mainData.GetCollateRuleList();
                // The count check must come first because Zip stops at the shorter list. With
                // equal counts, any pair of rules whose words differ in content or order makes Zip
                // yield false, which marks a change.
                bool bCollateChange = checkBoxCustomCollate.Checked != Program.mainData.IsCustomCollateRule() || listOldRule.Count != listCollateRule.Count
                    || listOldRule.Zip(listCollateRule, (listOld, listNew) => listOld.SequenceEqual(listNew)).Contains(false);
                // The flag is written every time, changed or not; only the rule list itself is
                // guarded by bCollateChange.
                Program.mainData.SetCustomCollateRule(checkBoxCustomCollate.Checked);
                if (bCollateChange)
                {
                    Program.mainData.SetCollateRuleList(listCollateRule);
                }

                // 検索ウィンドウ（レイアウト初期化はフォント設定も初期化するため先に行う）
                if (bInitLayout)
                {
                    Program.mainData.InitSearchWindowLayout();
                }
                Program.mainData.SetAutoOpenSearchWindow(checkBoxAutoOpen.Checked);
                Program.mainData.SetBeforeWindowSize(checkBoxLearnPosition.Checked);
                Program.mainData.SetFontCustom(checkBoxFontCustom.Checked);
                Program.mainData.SetFontFamilyName(sFontFamilyName);
                Program.mainData.SetFontSize(nFontSize);
                if (bClearHistory)
                {
                    // History is cleared only when the clear button was pressed; an empty array
                    // replaces the stored history.
                    Program.mainData.SetSearchStringHistory(new string[0]);
                }

                // 情報
                Program.mainData.SetUpdateCheck(checkBoxUpdateCheck.Checked);

                // The settings date is stamped and all values are persisted in one SaveData call;
                // if anything above throws, the exception is logged and Close is skipped, so the
                // dialog stays open.
                Program.mainData.SetUpdateSettingDate();
                Program.mainData.SaveData();
                clsLogger.WriteLog(LogLevel.LOG, "設定ダイアログ OK : 設定保存");

                this.Close();
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Nothing is written to mainData outside btnOK_Click, so closing here discards every
            // edit, including pending layout or history requests.
            this.Close();
        }

        private void btnFolderAdd_Click(object sender, EventArgs e)
        {
            try
            {
                using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
                {
                    folderBrowserDialog.Description = Msg("SETTING_DIALOG_FOLDER_LIST_ADD_DESCRIPTION");
                    // Items.Contains uses string equality, which is case-sensitive, so an
                    // already-listed path with identical text is not added twice.
                    if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK && !listBoxIgnoreFolder.Items.Contains(folderBrowserDialog.SelectedPath))
                    {
                        listBoxIgnoreFolder.Items.Add(folderBrowserDialog.SelectedPath);
                    }
                }
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
            }
        }

        private void btnFolderRemove_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, so the button then does nothing.
            if (listBoxIgnoreFolder.SelectedIndex >= 0)
            {
                listBoxIgnoreFolder.Items.RemoveAt(listBoxIgnoreFolder.SelectedIndex);
            }
        }

        private void checkBoxCustomCollate_CheckedChanged(object sender, EventArgs e)
        {
            groupBoxCollate.Enabled = checkBoxCustomCollate.Checked;
        }

        /// <summary>
        /// 上・下ボタン（Tag＝移動方向 -1/1）
        /// </summary>
        private void btnCollateMove_Click(object sender, EventArgs e)
        {
            // For example, with three rules and index 0 selected, Up gives -1 and returns, while
            // Down swaps rules 0 and 1 and selects index 1. The list box is rebuilt from
            // listCollateRule so both stay aligned.
            int nIndex = listBoxCollateRule.SelectedIndex;
            int nNewIndex = nIndex + (int)((Button)sender).Tag;
            if (nIndex < 0 || nNewIndex < 0 || nNewIndex >= listCollateRule.Count)
            {
                return;
            }
            List<string> listRule = listCollateRule[nIndex];
            listCollateRule[nIndex] = listCollateRule[nNewIndex];
            listCollateRule[nNewIndex] = listRule;
            RefreshCollateRuleList(nNewIndex);
        }

        private void btnCollateAdd_Click(object sender, EventArgs e)
        {
            try
            {
                // ルール1件に変換コード1つを使う（clsFuzzyDictionary：ピリオドの次から MAX_CONV_CODE まで）
                int nMaxCount = clsCollateRuleSetting.MAX_CONV_CODE - Program.mainData.GetUserStartConvCode() - 1;
                // With >= the list can grow to exactly nMaxCount rules and no further; the limit
                // depends on the user start code held in mainData.
                if (listCollateRule.Count >= nMaxCount)
                {
                    ShowMessage(this, Msg("SETTING_DIALOG_COLLATE_WARNING_RULE_MAX_COUNT_OVER", nMaxCount), MessageBoxButtons.OK);
                    return;
                }
                // Starting from an empty list with bAdd true gives the add title; the input dialog
                // refuses OK until at least one word is present.
                using (frmCollateRuleInput frmInput = new frmCollateRuleInput(new List<string>(), true))
                {
                    if (frmInput.ShowDialog(this) == DialogResult.OK)
                    {
                        // The input dialog's listWord is its own list, so storing it directly does
                        // not alias any other rule.
                        listCollateRule.Add(frmInput.listWord);
                        RefreshCollateRuleList(listCollateRule.Count - 1);
                    }
                }
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
            }
        }

        private void btnCollateEdit_Click(object sender, EventArgs e)
        {
            try
            {
                int nIndex = listBoxCollateRule.SelectedIndex;
                if (nIndex < 0)
                {
                    return;
                }
                // The constructor copies the passed rule, so Cancel leaves the stored rule
                // untouched; OK replaces the entry with the edited copy.
                using (frmCollateRuleInput frmInput = new frmCollateRuleInput(listCollateRule[nIndex], false))
                {
                    if (frmInput.ShowDialog(this) == DialogResult.OK)
                    {
                        listCollateRule[nIndex] = frmInput.listWord;
                        RefreshCollateRuleList(nIndex);
                    }
                }
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
            }
        }

        private void btnCollateRemove_Click(object sender, EventArgs e)
        {
            int nIndex = listBoxCollateRule.SelectedIndex;
            if (nIndex >= 0 && ShowMessage(this, Msg("SETTING_DIALOG_COLLATE_WARNING_REMOVE_RULE_SINGLE", GetRuleText(listCollateRule[nIndex])), MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                listCollateRule.RemoveAt(nIndex);
                // Keeps the selection near the removed rule. For example, removing index 2 of
                // three rules selects index 1, and removing the only rule gives -1, so nothing is
                // selected.
                RefreshCollateRuleList(Math.Min(nIndex, listCollateRule.Count - 1));
            }
        }

        private void btnCollateInit_Click(object sender, EventArgs e)
        {
            if (ShowMessage(this, Msg("SETTING_DIALOG_COLLATE_INFOMATION_DEFALULT_RULE"), MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // Replaces the working copy with the default rules; this is not saved until OK,
                // and it does not change the custom checkbox.
                listCollateRule = clsCollateRuleSetting.GetInitCollateRuleSetting();
                RefreshCollateRuleList(0);
            }
        }

        private void btnInitLayout_Click(object sender, EventArgs e)
        {
            // The request is only recorded here and carried out in btnOK_Click; the button is
            // disabled, so once set, only Cancel discards it.
            bInitLayout = true;
            ((Button)sender).Enabled = false;
        }

        private void btnClearHistory_Click(object sender, EventArgs e)
        {
            bClearHistory = true;
            ((Button)sender).Enabled = false;
        }

        /// <summary>
        /// Sender is not used, so this is also called directly with null to refresh the enabled
        /// states and the label.
        /// </summary>
        private void checkBoxFontCustom_CheckedChanged(object sender, EventArgs e)
        {
            btnFontSelect.Enabled = checkBoxFontCustom.Checked;
            lblFont.Enabled = checkBoxFontCustom.Checked;
            // "0.#" drops a trailing zero: a size of 10.5 shows as "10.5pt" and 12 as "12pt"; with
            // no family name the label is empty.
            lblFont.Text = string.IsNullOrEmpty(sFontFamilyName) ? "" : sFontFamilyName + "  " + nFontSize.ToString("0.#") + "pt";
        }

        private void btnFontSelect_Click(object sender, EventArgs e)
        {
            try
            {
                using (FontDialog fontDialog = new FontDialog())
                {
                    if (!string.IsNullOrEmpty(sFontFamilyName))
                    {
                        // The dialog is preselected only when a name exists; this Font constructor
                        // takes the size in points, matching how nFontSize is stored.
                        fontDialog.Font = new Font(sFontFamilyName, nFontSize);
                    }
                    if (fontDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        sFontFamilyName = fontDialog.Font.FontFamily.Name;
                        // SizeInPoints keeps the stored size in points whatever unit the chosen
                        // font uses.
                        nFontSize = fontDialog.Font.SizeInPoints;
                        checkBoxFontCustom_CheckedChanged(null, EventArgs.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
            }
        }

        private void btnUpdateCheckNow_Click(object sender, EventArgs e)
        {
            try
            {
                // The result of the check is not read back here, so the status label on this tab
                // keeps its earlier text.
                clsLogger.WriteLog(LogLevel.INFORMATION, "アップデートチェック実行（設定ダイアログ）");
                // 手動チェックはコンストラクタで表示される
                new frmUpdateCheck(true);
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
            }
        }

        #endregion

        #region "共通処理"

        /// <summary>
        /// 照合ルールの判定文字チェック
        /// </summary>
        /// <param name="listWord">登録済みの判定文字</param>
        /// <param name="sWord">追加する判定文字</param>
        /// <returns>エラーメッセージ（正常時は空文字）</returns>
        public static string CheckCollateRuleWord(List<string> listWord, string sWord)
        {
            // Checks run in order: empty word, duplicate within the same rule, then the per-rule
            // word limit. An empty return string means the word may be added. Duplicates across
            // different rules are not checked here; only btnOK_Click tests for them.
            if (string.IsNullOrEmpty(sWord))
            {
                return Msg("SETTING_DIALOG_COLLATE_RULE_ERROR_WORD_NONE");
            }
            if (listWord.Contains(sWord))
            {
                return Msg("SETTING_DIALOG_COLLATE_RULE_WARNING_WORD_REGISTED", GetWordText(sWord));
            }
            // Because the check is >=, a rule can hold at most FUZZY_GROUP_VALUE_MAX_COUNT words.
            if (listWord.Count >= clsCollateRuleSetting.FUZZY_GROUP_VALUE_MAX_COUNT)
            {
                return Msg("SETTING_DIALOG_COLLATE_RULE_WARNING_WORD_MAX_COUNT_OVER", clsCollateRuleSetting.FUZZY_GROUP_VALUE_MAX_COUNT);
            }
            return "";
        }

        private void RefreshCollateRuleList(int nSelectIndex)
        {
            // The whole list is rebuilt on every change so list box indexes always match
            // listCollateRule indexes, which the move, edit and remove handlers depend on.
            listBoxCollateRule.Items.Clear();
            listBoxCollateRule.Items.AddRange(listCollateRule.Select(listRule => (object)GetRuleText(listRule)).ToArray());
            // An index out of range, such as -1 after removing the last rule, leaves no selection.
            if (nSelectIndex >= 0 && nSelectIndex < listBoxCollateRule.Items.Count)
            {
                listBoxCollateRule.SelectedIndex = nSelectIndex;
            }
        }

        /// <summary>
        /// 表示用の判定文字（スペース・全角スペースは見える表記にする）
        /// </summary>
        private static string GetWordText(string sWord)
        {
            // Only a word that is exactly one space or one U+3000 ideographic space is replaced by
            // its message label; every other word is shown as is.
            return sWord == " " ? Msg("SETTING_DIALOG_COLLATE_CHAR_SPACE") : (sWord == "\u3000" ? Msg("SETTING_DIALOG_COLLATE_CHAR_EM_SPACE") : sWord);
        }

        private static string GetRuleText(List<string> listRule)
        {
            // Words are joined by single spaces, so a space word would be invisible without
            // GetWordText's label.
            return string.Join(" ", listRule.Select(sWord => GetWordText(sWord)));
        }

        private static string Msg(string sMessageID, params object[] objArg)
        {
            // Every user-visible string goes through the message table by ID, with optional format
            // arguments.
            return Program.messsageData.GetMessage(sMessageID, objArg);
        }

        private static DialogResult ShowMessage(IWin32Window owner, string sMessage, MessageBoxButtons buttons)
        {
            // OK-only messages get a warning icon and Yes/No questions a question icon; the
            // caption is always the program title.
            return MessageBox.Show(owner, sMessage, Msg("TEXT_PROGRAM_TITLE"), buttons, buttons == MessageBoxButtons.OK ? MessageBoxIcon.Warning : MessageBoxIcon.Question);
        }

        /// <summary>
        /// Returns the control with its own type, so callers can keep a typed reference in one
        /// call.
        /// </summary>
        private static T AddControl<T>(Control parent, T control, string sText, int nLeft, int nTop, int nWidth, int nHeight) where T : Control
        {
            control.Text = sText;
            control.SetBounds(nLeft, nTop, nWidth, nHeight);
            parent.Controls.Add(control);
            return control;
        }

        private static Button AddButton(Control parent, string sMessageID, int nLeft, int nTop, int nWidth, EventHandler clickHandler)
        {
            // Buttons have a fixed height of 26; subscribing a null handler adds nothing, which
            // the nested dialog's Cancel button relies on.
            Button button = AddControl(parent, new Button(), Msg(sMessageID), nLeft, nTop, nWidth, 26);
            button.Click += clickHandler;
            return button;
        }

        private static TabPage AddTabPage(TabControl tabControl, string sMessageID)
        {
            TabPage tabPage = new TabPage(Msg(sMessageID));
            tabControl.TabPages.Add(tabPage);
            return tabPage;
        }

        #endregion

        /// <summary>
        /// 照合ルール入力ダイアログ（判定文字の追加・削除）
        /// </summary>
        private class frmCollateRuleInput : Form
        {
            /// <summary>
            /// Working copy of the rule's words in raw form; the caller reads it after ShowDialog
            /// returns OK.
            /// </summary>
            public List<string> listWord;
            private TextBox textBoxWord;
            private ListBox listBoxWord;

            public frmCollateRuleInput(List<string> listRule, bool bAdd)
            {
                // Copying the input here keeps edits away from the caller's rule until the caller
                // chooses to take listWord.
                listWord = new List<string>(listRule);
                this.Text = Msg(bAdd ? "SETTING_DIALOG_COLLATE_RULE_ADD_TITLE" : "SETTING_DIALOG_COLLATE_RULE_EDIT_TITLE");
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.ShowInTaskbar = false;
                // CenterParent centers on the owner that the main dialog passes to ShowDialog.
                this.StartPosition = FormStartPosition.CenterParent;
                this.ClientSize = new Size(320, 300);

                GroupBox groupBoxWord = AddControl(this, new GroupBox(), Msg("SETTING_DIALOG_WORDINPUT_GROUP_BOX"), 8, 8, 304, 56);
                textBoxWord = AddControl(groupBoxWord, new TextBox(), "", 10, 22, 190, 22);
                AddButton(groupBoxWord, "SETTING_DIALOG_COLLATE_ADD", 206, 20, 88, this.btnAdd_Click);
                GroupBox groupBoxRule = AddControl(this, new GroupBox(), Msg("SETTING_DIALOG_COLLATE_RULE_GROUP_BOX"), 8, 72, 304, 182);
                listBoxWord = AddControl(groupBoxRule, new ListBox(), "", 10, 20, 190, 152);
                listBoxWord.Items.AddRange(listWord.Select(sWord => (object)GetWordText(sWord)).ToArray());
                AddButton(groupBoxRule, "SETTING_DIALOG_COLLATE_REMOVE", 206, 20, 88, this.btnRemove_Click);
                AddButton(this, "DIALOG_BUTTON_OK", 126, 264, 90, this.btnOK_Click);
                // Cancel has no click handler; its DialogResult alone closes the modal dialog, and
                // Escape triggers it through CancelButton.
                this.CancelButton = AddButton(this, "DIALOG_BUTTON_CANCEL", 222, 264, 90, null);
                ((Button)this.CancelButton).DialogResult = DialogResult.Cancel;
            }

            private void btnAdd_Click(object sender, EventArgs e)
            {
                // The raw text is checked without trimming, so a single space is accepted as a
                // word.
                string sMessage = CheckCollateRuleWord(listWord, textBoxWord.Text);
                if (sMessage.Length > 0)
                {
                    ShowMessage(this, sMessage, MessageBoxButtons.OK);
                    return;
                }
                listWord.Add(textBoxWord.Text);
                // The list box shows display text while listWord keeps the raw words; both are
                // always added and removed together so their indexes match.
                listBoxWord.Items.Add(GetWordText(textBoxWord.Text));
                textBoxWord.Text = "";
            }

            private void btnRemove_Click(object sender, EventArgs e)
            {
                int nIndex = listBoxWord.SelectedIndex;
                if (nIndex >= 0 && ShowMessage(this, Msg("SETTING_DIALOG_COLLATE_RULE_QUESTION_REMOVE", GetWordText(listWord[nIndex])), MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    listWord.RemoveAt(nIndex);
                    // The same index is removed from both lists to keep them aligned.
                    listBoxWord.Items.RemoveAt(nIndex);
                }
            }

            private void btnOK_Click(object sender, EventArgs e)
            {
                // 判定文字のないルールは登録できない
                if (listWord.Count == 0)
                {
                    ShowMessage(this, Msg("SETTING_DIALOG_COLLATE_RULE_ERROR_WORD_NONE"), MessageBoxButtons.OK);
                    return;
                }
                // Setting DialogResult on a modal form closes it and makes ShowDialog return OK to
                // the caller.
                this.DialogResult = DialogResult.OK;
            }
        }
    }
}
