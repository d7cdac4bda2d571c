/*
 * Builds a modal Windows Forms dialog that lists the machine's drives with checkboxes, so the user
 * can choose which NTFS volumes are searched and how newly detected drives are handled. The
 * constructor assembles its controls through internal static helpers that other forms can also
 * call. Each drive is identified by an "X:\,serial" key kept in its list item's Tag, and a null
 * Tag marks a drive that cannot be checked. On OK, the check states are merged into the stored
 * search and no-search lists, the radio choice is stored, and both are saved through
 * Program.mainData. IsNewNtfsDrive lets a caller check whether any NTFS drive is in neither list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using common;

namespace TalsaRia
{
    /// <summary>
    /// 検索対象ドライブ選択ダイアログ
    /// 新しいNTFSドライブを検出したとき（起動時・ドライブ追加時）に検索するドライブを選択する
    /// </summary>
    public class frmSelectDriveDialog : Form
    {
        #region "private変数宣言"

        /// <summary>
        /// 起動時表示フラグ（起動時のキャンセルは常駐終了となる）
        /// </summary>
        private bool bStartup;

        /// <summary>
        /// Each item's Tag holds the drive key, or null for a drive that is not NTFS; btnOK_Click
        /// reads the check states from this list.
        /// </summary>
        private ListView listViewDrive;
        /// <summary>
        /// Filled through CreateRadioGroup's out parameter. The index of the checked button is cast
        /// to NEW_DRIVE_PERMISSION_TYPE on OK.
        /// </summary>
        private RadioButton[] radioNewDrive;
        private Button btnOK;
        private Button btnCancel;

        #endregion

        /// <summary>
        /// Any exception during construction is logged and not rethrown, so the caller still gets a
        /// form holding whichever controls were added before the failure.
        /// </summary>
        public frmSelectDriveDialog(bool bStartup)
        {
            try
            {
                clsLogger.WriteLog(LogLevel.LOG, "ドライブ選択ダイアログ 表示 : 起動時=" + bStartup.ToString());
                this.bStartup = bStartup;

                this.Text = Program.messsageData.GetMessage("SELECT_DRIVE_DIALOG_TITLE");
                this.Icon = MainResource.kodama;
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.StartPosition = FormStartPosition.CenterScreen;
                this.ClientSize = new Size(460, 380);

                Label lblMessage = new Label();
                lblMessage.Text = Program.messsageData.GetMessage("SELECT_DRIVE_DIALOG_SEARCH_DRIVE_MESSAGE");
                lblMessage.SetBounds(12, 12, 436, 20);
                this.Controls.Add(lblMessage);

                GroupBox groupBoxDrive = new GroupBox();
                groupBoxDrive.Text = Program.messsageData.GetMessage("SELECT_DRIVE_DIALOG_SEARCH_DRIVE_LIST_GROUP");
                groupBoxDrive.SetBounds(12, 36, 436, 190);
                // キー名は clsMessage の定義どおり（EARCH）
                listViewDrive = CreateDriveListView(Program.messsageData.GetMessage("SELECT_DRIVE_DIALOG_SEARCH_DRIVE_STATUS_SEARCH"),
                    Program.messsageData.GetMessage("SELECT_DRIVE_DIALOG_SEARCH_DRIVE_STATUS_NO"),
                    Program.messsageData.GetMessage("SELECT_DRIVE_DIALOG_EARCH_DRIVE_STATUS_DISABLE"));
                listViewDrive.SetBounds(10, 20, 416, 160);
                groupBoxDrive.Controls.Add(listViewDrive);
                this.Controls.Add(groupBoxDrive);

                // The stored permission is cast to int to preselect a button, and btnOK_Click
                // casts the checked index back. The three texts must therefore follow the enum's
                // numeric order. A stored value outside 0..2 leaves no button checked.
                GroupBox groupBoxNewDrive = CreateRadioGroup(Program.messsageData.GetMessage("SELECT_DRIVE_DIALOG_NEW_DRIVE_GROUP"),
                    new string[] { Program.messsageData.GetMessage("SELECT_DRIVE_DIALOG_NEW_DRIVE_ALLOW"), Program.messsageData.GetMessage("SELECT_DRIVE_DIALOG_NEW_DRIVE_DENY"), Program.messsageData.GetMessage("SELECT_DRIVE_DIALOG_NEW_DRIVE_SELECT_DIALOG") },
                    (int)Program.mainData.GetNewDriveSearch(), 12, 234, 436, out radioNewDrive);
                groupBoxNewDrive.Name = "groupBoxNewDrive";
                this.Controls.Add(groupBoxNewDrive);

                Label lblComment = new Label();
                lblComment.Text = Program.messsageData.GetMessage("SELECT_DRIVE_DIALOG_SETTING_COMMENT_MESSAGE");
                lblComment.SetBounds(12, 300, 436, 20);
                this.Controls.Add(lblComment);

                btnOK = new Button();
                btnOK.Name = "btnOK";
                btnOK.Text = Program.messsageData.GetMessage("SELECT_DRIVE_DIALOG_OK");
                btnOK.SetBounds(262, 340, 90, 26);
                btnOK.Click += new EventHandler(this.btnOK_Click);
                this.Controls.Add(btnOK);

                btnCancel = new Button();
                btnCancel.Text = Program.messsageData.GetMessage("SELECT_DRIVE_DIALOG_CANCEL");
                btnCancel.SetBounds(358, 340, 90, 26);
                // In a modal dialog this closes the form with Cancel, which passes through
                // FormClosing, where a close at startup can still be vetoed.
                btnCancel.DialogResult = DialogResult.Cancel;
                this.Controls.Add(btnCancel);

                // Enter runs btnOK_Click and Escape acts as btnCancel.
                this.AcceptButton = btnOK;
                this.CancelButton = btnCancel;
                this.FormClosing += new FormClosingEventHandler(this.frmSelectDriveDialog_FormClosing);
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
            }
        }

        /// <summary>
        /// OKボタン：選択したドライブを検索対象／対象外リストに設定して保存する
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                string[] sSearchDriveList;
                string[] sNoSearchDriveList;
                // The stored lists are passed in so that entries for drives not shown in the list
                // survive the update.
                GetDriveListViewValue(listViewDrive, Program.mainData.GetSearchDriveList(), Program.mainData.GetNoSearchDriveList(), out sSearchDriveList, out sNoSearchDriveList);
                Program.mainData.SetSearchDriveList(sSearchDriveList);
                Program.mainData.SetNoSearchDriveList(sNoSearchDriveList);
                // If no button is checked, index 0 is stored.
                Program.mainData.SetNewDriveSearch((NEW_DRIVE_PERMISSION_TYPE)GetRadioIndex(radioNewDrive));
                // Saving comes after all three setters, so the persisted data reflects the whole
                // update at once.
                Program.mainData.SaveData();

                clsLogger.WriteLog(LogLevel.LOG, "ドライブ選択ダイアログ OK : 検索ドライブ=" + string.Join(" ", sSearchDriveList) + "  対象外ドライブ=" + string.Join(" ", sNoSearchDriveList));
                // Setting DialogResult closes the modal dialog. If anything above throws, this
                // line is skipped and the dialog stays open.
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
            }
        }

        /// <summary>
        /// 起動時はOK以外の終了（キャンセル・閉じる）で常駐を中断するか確認する
        /// </summary>
        private void frmSelectDriveDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // The question is asked only at startup and only when the result is not OK, which
                // covers Cancel, Escape and the title-bar close. It is skipped during a Windows
                // shutdown, so the shutdown is not held up by a prompt.
                if (bStartup && this.DialogResult != DialogResult.OK && e.CloseReason != CloseReason.WindowsShutDown)
                {
                    // Any answer other than Yes cancels the close and keeps the dialog open. Yes
                    // lets it close with a result that is not OK.
                    if (MessageBox.Show(this, Program.messsageData.GetMessage("SELECT_DRIVE_DIALOG_SETTING_ABORT_MESSAGE"), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
            }
        }

        #region "共通処理（設定ダイアログと共用）"

        /// <summary>
        /// 検索対象でも対象外でもないNTFSドライブがあるか判定する
        /// </summary>
        /// <param name="sSearchDriveList">検索対象ドライブリスト（"X:\,シリアル番号"）</param>
        /// <param name="sNoSearchDriveList">検索対象外ドライブリスト（"X:\,シリアル番号"）</param>
        /// <returns>true=新しいNTFSドライブあり</returns>
        public static bool IsNewNtfsDrive(string[] sSearchDriveList, string[] sNoSearchDriveList)
        {
            try
            {
                // Returns on the first qualifying drive. Keys are built by GetDriveLetterSerial,
                // the same way as the list items, so they compare equal to stored entries.
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    string sDriveLetterSerial = GetDriveLetterSerial(drive);
                    if (sDriveLetterSerial != null && !sSearchDriveList.Contains(sDriveLetterSerial) && !sNoSearchDriveList.Contains(sDriveLetterSerial))
                    {
                        clsLogger.WriteLog(LogLevel.LOG, "新規NTFSドライブ検出 : " + sDriveLetterSerial);
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
                // An error also yields false, so a failure reads as "no new drive".
                return false;
            }
        }

        /// <summary>
        /// NTFSドライブの "X:\,シリアル番号"（clsMainData の検索ドライブリストの形式）を返す。NTFS以外は null
        /// </summary>
        private static string GetDriveLetterSerial(DriveInfo drive)
        {
            string sFileSystem = "";
            // For a drive that is not NTFS this returns null; list code uses that null to make the
            // row uncheckable.
            if (!clsDriveStatus.IsNtfsDrive(drive, ref sFileSystem))
            {
                return null;
            }
            // For example, a drive named "c:\" becomes "C:\" before normalisation and is then
            // joined with its volume serial, giving "C:\," followed by the serial.
            string sDrivePath = clsPrepareFolderPath.PreparePath(drive.Name.ToUpper().Trim());
            return sDrivePath + "," + clsDriveStatus.GetVolumeSerialNumber(sDrivePath);
        }

        /// <summary>
        /// ドライブ一覧（チェック＝検索対象、NTFS以外はチェック不可）を作成する
        /// </summary>
        internal static ListView CreateDriveListView(string sStatusSearch, string sStatusNo, string sStatusDisable)
        {
            ListView listView = new ListView();
            listView.Name = "listViewDrive";
            listView.View = View.Details;
            listView.CheckBoxes = true;
            listView.FullRowSelect = true;
            listView.HeaderStyle = ColumnHeaderStyle.None;
            listView.Columns.Add("", 200);
            listView.Columns.Add("", 180);
            // Holds the three status texts in the order search, no, disabled.
            // listViewDrive_ItemChecked reads indices 0 and 1 from it.
            listView.Tag = new string[] { sStatusSearch, sStatusNo, sStatusDisable };

            // Only the no-search list is consulted, so an NTFS drive found in neither list starts
            // checked.
            string[] sNoSearchDriveList = Program.mainData.GetNoSearchDriveList();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                // ドライブIDを持たないドライブは clsMainData と同じく対象外（一覧に出さない）
                if (clsDriveID.GetDriveID(clsPrepareFolderPath.PreparePath(drive.Name.ToUpper().Trim())) == 0xFF)
                {
                    continue;
                }
                string sVolumeLabel = "";
                // Reading VolumeLabel can throw, for example on a drive that is not ready. The
                // label is then left empty and omitted from the row.
                try
                {
                    sVolumeLabel = drive.VolumeLabel;
                }
                catch
                { }
                // Gives text such as "D:\ (DATA)", or just "D:\" when there is no label.
                ListViewItem item = new ListViewItem(drive.Name + (sVolumeLabel.Length > 0 ? " (" + sVolumeLabel + ")" : ""));
                item.Tag = GetDriveLetterSerial(drive);
                // 検索対象外リストにないNTFSドライブ（新しいドライブを含む）は検索対象として表示する
                item.Checked = item.Tag != null && !sNoSearchDriveList.Contains((string)item.Tag);
                item.SubItems.Add(item.Tag == null ? sStatusDisable : (item.Checked ? sStatusSearch : sStatusNo));
                listView.Items.Add(item);
            }
            // The handlers are attached after the items are added, which is why the initial status
            // text is set directly above.
            listView.ItemCheck += new ItemCheckEventHandler(listViewDrive_ItemCheck);
            listView.ItemChecked += new ItemCheckedEventHandler(listViewDrive_ItemChecked);
            return listView;
        }

        private static void listViewDrive_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // NTFS以外のドライブはチェックを変更させない
            if (((ListView)sender).Items[e.Index].Tag == null)
            {
                // Putting the current value back makes a click on a null-Tag row have no effect.
                e.NewValue = e.CurrentValue;
            }
        }

        private static void listViewDrive_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // Rows without a key keep their disabled text. The count check guards the SubItems[1]
            // access.
            if (e.Item.Tag != null && e.Item.SubItems.Count > 1)
            {
                string[] sStatus = (string[])((ListView)sender).Tag;
                e.Item.SubItems[1].Text = e.Item.Checked ? sStatus[0] : sStatus[1];
            }
        }

        /// <summary>
        /// ドライブ一覧のチェック状態から検索対象／対象外リストを作成する（一覧にないドライブの登録は残す）
        /// </summary>
        internal static void GetDriveListViewValue(ListView listView, string[] sOldSearchDriveList, string[] sOldNoSearchDriveList, out string[] sSearchDriveList, out string[] sNoSearchDriveList)
        {
            // Rows without a key are not NTFS drives and never enter either list.
            List<ListViewItem> listItem = listView.Items.Cast<ListViewItem>().Where(item => item.Tag != null).ToList();
            List<string> listDrive = listItem.Select(item => (string)item.Tag).ToList();
            // Stored entries for drives shown in the list are dropped and then re-added from their
            // check state, so a drive moves between the lists without being duplicated. Example:
            // old search list {"C:\,A", "E:\,B"} with E absent, C checked and D unchecked gives
            // search {"C:\,A", "E:\,B"} and adds D's key to the no-search list. Both results are
            // sorted.
            sSearchDriveList = sOldSearchDriveList.Where(s => !listDrive.Contains(s)).Concat(listItem.Where(item => item.Checked).Select(item => (string)item.Tag)).OrderBy(s => s).ToArray();
            sNoSearchDriveList = sOldNoSearchDriveList.Where(s => !listDrive.Contains(s)).Concat(listItem.Where(item => !item.Checked).Select(item => (string)item.Tag)).OrderBy(s => s).ToArray();
        }

        /// <summary>
        /// 横並びのラジオボタングループを作成する
        /// </summary>
        internal static GroupBox CreateRadioGroup(string sGroupText, string[] sItemText, int nCheckedIndex, int nLeft, int nTop, int nWidth, out RadioButton[] radioButtons)
        {
            GroupBox groupBox = new GroupBox();
            groupBox.Text = sGroupText;
            groupBox.SetBounds(nLeft, nTop, nWidth, 52);
            radioButtons = new RadioButton[sItemText.Length];
            for (int i = 0; i < sItemText.Length; i++)
            {
                radioButtons[i] = new RadioButton();
                radioButtons[i].Text = sItemText[i];
                // Example: with nWidth 436 and three items, each slot is (436-12)/3 = 141 by
                // integer division. The buttons start at 12, 153 and 294 and are 137 wide.
                radioButtons[i].SetBounds(12 + i * ((nWidth - 12) / sItemText.Length), 20, (nWidth - 12) / sItemText.Length - 4, 24);
                // An nCheckedIndex outside the array's range leaves every button unchecked.
                radioButtons[i].Checked = (i == nCheckedIndex);
                groupBox.Controls.Add(radioButtons[i]);
            }
            return groupBox;
        }

        /// <summary>
        /// チェックされているラジオボタンの番号（なしは0）
        /// </summary>
        internal static int GetRadioIndex(RadioButton[] radioButtons)
        {
            // FindIndex returns -1 when nothing is checked, and Math.Max turns that into 0, the
            // first option.
            return Math.Max(0, Array.FindIndex(radioButtons, radio => radio.Checked));
        }

        #endregion
    }
}
