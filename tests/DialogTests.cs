/*
 * Drives the settings, about, drive status and drive selection forms through their controls and
 * checks what they leave behind, mostly settings read back by a fresh clsMainData. The constructor
 * runs before each fact: it points XDG_CONFIG_HOME at a new temp folder and rebuilds Program's
 * shared main and message data, so every fact starts with no earlier saved settings and never
 * reads another fact's values. Clicks are made with PerformClick on controls found by name, and
 * some controls are reached by their child index inside a group box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using TalsaRia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 設定・バージョン情報・ドライブ選択ダイアログ（Program の共有データは frmMain_Load と同じ順で作る）
    /// </summary>
    public class DialogTests
    {
        public DialogTests()
        {
            // 設定ファイルは ApplicationData（Mono では XDG_CONFIG_HOME）の下：テストごとに一時フォルダへ
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "dlg_" + Guid.NewGuid().ToString("N")));
            // mainData is built first because the message file path comes from it, and the facts
            // compare dialog text with messages loaded here.
            Program.mainData = new clsMainData();
            Program.messsageData = new clsMessage();
            Program.messsageData.LoadMessageFile(Program.mainData.GetSettingMessageFilePath());
        }

        [Fact]
        public void Settings_OkSavesChangedValuesForNextStart()
        {
            // Clicking OK saves the settings and disposes the form; a new clsMainData then reads
            // the saved file, so the checks show the values reached disk and were not only kept in
            // memory. The third child of groupBoxLevel is the button that saves
            // PROC_PERFORMANCE_TYPE.LOW.
            frmSettingDailog dlg = frmSettingDailog.Instance();
            dlg.Show();
            ((RadioButton)dlg.Controls.Find("groupBoxLevel", true)[0].Controls[2]).Checked = true;   // 低
            ((ListBox)dlg.Controls.Find("listBoxIgnoreFolder", true)[0]).Items.Add("D:\\temp");
            ((Button)dlg.Controls.Find("btnOK", true)[0]).PerformClick();

            Assert.True(dlg.IsDisposed);
            clsMainData next = new clsMainData();
            Assert.Equal(TalsaRia.PROC_PERFORMANCE_TYPE.LOW, next.GetProcPerformanceLevel());
            Assert.Equal(new[] { "D:\\temp" }, next.GetIgnoreFolderList());
        }

        [Fact]
        public void Settings_RuleWordEmptyOrRegisteredIsRefused()
        {
            // CheckCollateRuleWord returns an error message for an empty word or for one already
            // in the list, and an empty string when the word can be added; a single space is
            // written as [[スペース]] in the message instead of as a bare blank.
            Assert.Equal(Program.messsageData.GetMessage("SETTING_DIALOG_COLLATE_RULE_ERROR_WORD_NONE"), frmSettingDailog.CheckCollateRuleWord(new List<string>(), ""));
            Assert.Equal("[[スペース]]は登録済です。", frmSettingDailog.CheckCollateRuleWord(new List<string> { " " }, " "));
            Assert.Equal("", frmSettingDailog.CheckCollateRuleWord(new List<string> { "a" }, " "));
        }

        [Fact]
        public void About_ShowsVersionAsTrayText()
        {
            // The label is built from the assembly version as Major + Minor/10 + Build/100 with
            // two decimals, so version 1.2.3 shows "Ver.1.23"; a second Instance() call returns
            // the same form, which the fact then disposes.
            frmAboutDialog dlg = frmAboutDialog.Instance();
            Version v = typeof(frmAboutDialog).Assembly.GetName().Version;
            Assert.Equal("Ver." + (v.Major + (double)v.Minor / 10 + (double)v.Build / 100).ToString("#0.00"), dlg.Controls.Find("lblVersion", true)[0].Text);
            Assert.Same(dlg, frmAboutDialog.Instance());
            dlg.Dispose();
        }

        [Fact]
        public void DriveStatus_ClosedByItsButton_TrayMenuToggleShowsItAgain()
        {
            // The form keeps its shown state in Program.mainData: opening sets it, btnClose clears
            // it, and opening again after the close makes the form visible once more.
            Program.driveStatusForm = new frmDriveStatus();
            Program.driveStatusForm.AddDriveInfoPanelControl(common.clsDriveID.GetDriveID("C:\\"), "C:\\", "C:\\", "", true, true);
            Program.driveStatusForm.OpenDriveStatusForm();
            Assert.True(Program.mainData.IsDriveStatusFormShow());
            ((Button)Program.driveStatusForm.Controls.Find("btnClose", true)[0]).PerformClick();
            Assert.False(Program.mainData.IsDriveStatusFormShow());

            // the tray menu's Drive info, once
            Program.driveStatusForm.OpenDriveStatusForm();
            Assert.True(Program.mainData.IsDriveStatusFormShow());
            Assert.True(Program.driveStatusForm.Visible);
        }

        [Fact]
        public void SelectDrive_OkStoresChoice()
        {
            // ここのマウントはどれもNTFSではない
            Assert.False(frmSelectDriveDialog.IsNewNtfsDrive(new string[0], new string[0]));

            // ShowDialog blocks until the form closes, so the OK click runs from the Shown event;
            // the second child of groupBoxNewDrive is the choice saved as
            // NEW_DRIVE_PERMISSION_TYPE.DENY, which a new clsMainData reads back.
            frmSelectDriveDialog dlg = new frmSelectDriveDialog(false);
            ((RadioButton)dlg.Controls.Find("groupBoxNewDrive", true)[0].Controls[1]).Checked = true;   // 検索しない
            dlg.Shown += (s, e) => ((Button)dlg.Controls.Find("btnOK", true)[0]).PerformClick();

            Assert.Equal(DialogResult.OK, dlg.ShowDialog());
            Assert.Equal(NEW_DRIVE_PERMISSION_TYPE.DENY, new clsMainData().GetNewDriveSearch());
        }
    }
}
