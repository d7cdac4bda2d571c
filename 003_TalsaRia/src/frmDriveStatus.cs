/*
 * Shows a borderless, always-on-top, semi-transparent window in the bottom-right corner of the
 * primary screen's working area. The window lists drives as stacked rows, each with a drive icon,
 * a name line, a status line and a small status badge. Rows are kept in a dictionary keyed by a
 * byte drive ID and are added or removed through the two public wrappers. ShowDriveStatusForm
 * polls Program.mainData for each drive's status and progress, rewrites the text and badges, and
 * re-lays out and shows the window when needed. Closing only hides the window, so one instance is
 * reused until the application exits. The visibility flag and last-control timestamp live in
 * Program.mainData, while bManualClose stops automatic showing, and the constructor's
 * InitDriveInfoFrameControl must run before any row is added because it creates lblTitle and
 * computes the row metrics.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace TalsaRia
{
    public class frmDriveStatus : Form
    {
        /// <summary>
        /// Controls for one drive row. pictureBoxDriveBase is the row container, and the icon, both
        /// labels and the three status badges are added to it as children. bEnableSearchDrive
        /// records whether the badges were created at all, which SetDriveStatusIcon checks before
        /// touching them.
        /// </summary>
        class clsDriveStatusControl
        {
            public PictureBox pictureBoxDriveBase;
            public PictureBox pictureBoxDriveIcon;
            public PictureBox pictureBoxDriveStatusIcon_CreateDB;
            public PictureBox pictureBoxDriveStatusIcon_Search;
            public PictureBox pictureBoxDriveStatusIcon_Stop;
            public Label lblDriveName;
            public Label lblDriveStatus;
            public bool bEnableSearchDrive;
        }

        /// <summary>
        /// Rows keyed by drive ID. Because this is a SortedDictionary, enumeration runs in
        /// ascending ID order, so rows are stacked top to bottom by ID whatever order drives were
        /// added in. CreateDriveInfoPanelControl creates it on first use, and every other method
        /// treats null as "no rows yet".
        /// </summary>
        private SortedDictionary<byte, clsDriveStatusControl> dicDriveStatusControl;

        private IContainer components;
        private Label lblTitle;
        private Button btnClose;


        /// <summary>
        /// Gap in pixels above and below the title label; also used between the title and the first
        /// row.
        /// </summary>
        private const int TITLE_MARGIN = 2;
        private const int VALUE_ICON_SIZE = 48;
        private const int STATUS_ICON_SIZE = 16;
        /// <summary>
        /// Inner margin of a row. The label column starts after three margins plus the icon: 8*3 +
        /// 48 = 72.
        /// </summary>
        private const int VALUE_FRAME_WEIGHT = 8;
        private const int VALUE_LINE_CLEARANCE = 4;

        /// <summary>
        /// Restored on every show because HideDriveStatusForm leaves Opacity at 0.
        /// </summary>
        private const double DEFAULT_OPACITY = 0.9;

        /// <summary>
        /// Row height starts as the taller icon size plus a margin above and below: 48 &gt; 16, so
        /// 48 + 8*2 = 64. InitDriveInfoFrameControl enlarges it if the two text lines need more
        /// room.
        /// </summary>
        private int nValueHeight = (VALUE_ICON_SIZE > STATUS_ICON_SIZE) ? VALUE_ICON_SIZE + VALUE_FRAME_WEIGHT * 2 : STATUS_ICON_SIZE + VALUE_FRAME_WEIGHT * 2;
        /// <summary>
        /// Top offsets of the name and status labels inside a row, both computed in
        /// InitDriveInfoFrameControl.
        /// </summary>
        private int nDriveNamePosTop;
        private int nDriveStatusPosTop;
        /// <summary>
        /// Set when the user closes the window with the button or toggles it off. While it is true,
        /// ShowDriveStatusForm returns without showing anything, and only OpenDriveStatusForm
        /// clears it.
        /// </summary>
        private bool bManualClose;


        /// <summary>
        /// Default row texts, replaced in InitDriveInfoFrameControl by lookups from
        /// Program.messsageData.
        /// </summary>
        private string sLabelDrive = "ドライブ";
        private string sLabelLocal = "(ローカル)";
        private string sLabelNetwork = "(ネットワーク)";
        private string sLabelSearchDrive = "検索対象ドライブ";
        private string sLabelExcludeDrive = "対象外ドライブ";

        /// <summary>
        /// Status-line texts that ShowDriveStatusForm picks per DRIVE_STATUS value; also replaced
        /// by message lookups during initialization.
        /// </summary>
        private string sLabelDriveStatusLoad = "ドライブ読込中...";
        private string sLabelDriveStatusInit = "データベース作成中";
        private string sLabelDriveIndex = "インデックス作成中...";
        private string sLabelDriveStatusDatabaseComplate = "データベース作成完了";
        private string sLabelDriveStatusOk = "OK";
        private string sLabelDriveStatusIgnore = "対象外ドライブ";
        private string sLabelDriveStatusError = "エラー";
        private string sLabelDriveStatusConnecting = "通信中...";
        private string sLabelDriveStatusServerFailed = "こだま検索サーバエラー";
        private string sLabelDriveStatusNetworkConnectError = "ネットワークPC 接続エラー";
        private string sLabelDriveStatusNetworkPasswordInvalid = "ネットワークPC パスワード不正";
        private string sLabelDriveStatusNetworkLoading = "ネットワークPC 準備中";


        /// <summary>
        /// Applies the designer settings, then builds the title, close button and row metrics, then
        /// stamps the last-control date in Program.mainData so the timestamp starts from creation.
        /// </summary>
        public frmDriveStatus()
        {
            InitializeComponent();

            try
            {
                common.clsLogger.WriteLog(common.LogLevel.LOG, "ドライブ情報フォーム コンストラクタ 開始");

                InitDriveInfoFrameControl();

                Program.mainData.UpdateDriveStatusFormLastControlDate();

                common.clsLogger.WriteLog(common.LogLevel.LOG, "ドライブ情報フォーム コンストラクタ 完了");

            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                // Logs the exception's target method and text plus a StackTrace taken here, which
                // shows the call path into this method. The exception is not rethrown, so the
                // caller continues.
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());

            }
        }

        /// <summary>
        /// Releases every row's controls when the object is finalized; any exception is logged, not
        /// rethrown.
        /// </summary>
        ~frmDriveStatus()
        {
            try
            {
                DestroyDriveInfoFrameControl();

            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());

            }
        }
        /// <summary>
        /// Closing hides the window without fading in every case, so the visibility flag in
        /// Program.mainData is cleared even when the close goes ahead. Unless Windows is shutting
        /// down or the application reports that it is exiting, the close is then cancelled, so the
        /// instance survives for later ShowDriveStatusForm calls.
        /// </summary>
        private void frmDriveStatus_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                HideDriveStatusForm(false);

                // During shutdown e.Cancel is left untouched, so the session end is not held up.
                if (e.CloseReason == CloseReason.WindowsShutDown)
                {
                    return;
                }

                if (Program.mainData.IsTalsaRiaExit() == false)
                {
                    e.Cancel = true;
                }

            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());

            }

        }
        /// <summary>
        /// bManualClose is set before Close. FormClosing then hides and cancels, and the next
        /// automatic ShowDriveStatusForm call stays silent until OpenDriveStatusForm clears the
        /// flag.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            try
            {
                common.clsLogger.WriteLog(common.LogLevel.LOG, "ドライブ情報 終了ボタン押下");

                bManualClose = true;

                Close();
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());

            }

        }
        /// <summary>
        /// Activation counts as user interaction and refreshes the shared timestamp.
        /// </summary>
        private void frmDriveStatus_Activated(object sender, EventArgs e)
        {
            try
            {
                common.clsLogger.WriteLog(common.LogLevel.LOG, "ドライブ情報 フォームアクティブ");

                Program.mainData.UpdateDriveStatusFormLastControlDate();
  
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());

            }
       
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// 250x200 client area, no border or control box, hidden from the taskbar and topmost. The
        /// start position is Manual because every show computes Left and Top itself from the
        /// screen's working area.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // frmDriveStatus
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.ClientSize = new System.Drawing.Size(250, 200);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDriveStatus";
            this.Opacity = frmDriveStatus.DEFAULT_OPACITY;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "ドライブ情報";
            this.TopMost = true;
            this.Activated += new System.EventHandler(this.frmDriveStatus_Activated);
            this.FormClosing += new FormClosingEventHandler(this.frmDriveStatus_FormClosing);
            this.ResumeLayout(false);
        }

                //ドライブ情報フォームコントロール初期化
        bool InitDriveInfoFrameControl()
        {
            // Rebuilds the fixed part of the window and derives the row metrics. It returns true
            // on success, or false after logging an exception, in which case the row offsets keep
            // their default of 0.
            try
            {
                common.clsLogger.WriteLog(common.LogLevel.LOG, "ドライブ情報フレームコントロール初期化 開始");

                // The window is hidden and emptied first, so a rerun starts from no controls,
                // including any row containers already placed on the form.
                this.Hide( );
                this.Controls.Clear();

                lblTitle = new Label();
                lblTitle.AutoSize = true;
                lblTitle.Font = new Font("MS UI Gothic", 9, FontStyle.Regular, GraphicsUnit.Point, (byte)128);
                lblTitle.ForeColor = Color.FromArgb(224, 224, 224);
                lblTitle.Location = new Point(67, 9);
                lblTitle.Name = "lblTitle";
                lblTitle.Size = new Size(118, 12);
                lblTitle.TabIndex = 0;
                lblTitle.Text = Program.messsageData.GetMessage("DRIVE_INFO_TITLE");
                // The fixed Location is overridden here. Top becomes the 2-pixel margin and Left
                // centres the auto-sized label, e.g. a 100-pixel-wide label in a 250-wide form
                // gets Left = 75.
                lblTitle.Top = TITLE_MARGIN;
                lblTitle.Left = (this.Width - lblTitle.Width) / 2;
                this.Controls.Add(lblTitle);


                btnClose = new Button();
                btnClose.Image = MainResource.DriveStatusClose.ToBitmap();
                btnClose.BackColor = Color.DimGray;
                btnClose.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
                btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
                // At x = 233 with width 16 the button ends at 249, one pixel inside the right edge
                // of the 250-wide form.
                btnClose.Location = new System.Drawing.Point(233, 1);
                btnClose.Name = "btnClose";
                btnClose.Size = new System.Drawing.Size(16, 16);
                btnClose.TabIndex = 1;
                btnClose.UseVisualStyleBackColor = true;
                btnClose.Click += new System.EventHandler(this.btnClose_Click);
                this.Controls.Add(btnClose);


                // Localized texts must be loaded before any row is created, because
                // CreateDriveInfoPanelControl and ShowDriveStatusForm read these fields.
                sLabelDrive = Program.messsageData.GetMessage("DRIVE_INFO_VALUE_LABEL_DRIVE");
                sLabelLocal = Program.messsageData.GetMessage("DRIVE_INFO_VALUE_LABEL_LOCAL");
                sLabelNetwork = Program.messsageData.GetMessage("DRIVE_INFO_VALUE_LABEL_NETWORK");
                sLabelSearchDrive = Program.messsageData.GetMessage("DRIVE_INFO_VALUE_SEARCH_DRIVE");
                sLabelExcludeDrive = Program.messsageData.GetMessage("DRIVE_INFO_VALUE_EXCLUDE_DRIVE");

                sLabelDriveStatusLoad = Program.messsageData.GetMessage("DRIVE_STATUS_LOAD");
                sLabelDriveIndex = Program.messsageData.GetMessage("DRIVE_STATUS_INDEX");        
                sLabelDriveStatusInit = Program.messsageData.GetMessage("DRIVE_STATUS_INIT");
                sLabelDriveStatusDatabaseComplate = Program.messsageData.GetMessage("DRIVE_STATUS_DB_COMPLATE");
                sLabelDriveStatusOk = Program.messsageData.GetMessage("DRIVE_STATUS_OK");
                sLabelDriveStatusIgnore = Program.messsageData.GetMessage("DRIVE_STATUS_IGNORE_DRIVE");
                sLabelDriveStatusError = Program.messsageData.GetMessage("DRIVE_STATUS_ERROR");
                sLabelDriveStatusConnecting = Program.messsageData.GetMessage("DRIVE_STATUS_CONNECTING");
                sLabelDriveStatusServerFailed = Program.messsageData.GetMessage("DRIVE_STATUS_SERVER_FAILED");
                sLabelDriveStatusNetworkConnectError = Program.messsageData.GetMessage("DRIVE_STATUS_NETWORK_CONNECT_FAILED");
                sLabelDriveStatusNetworkPasswordInvalid = Program.messsageData.GetMessage("DRIVE_STATUS_NETWORK_PASSWORD_INVALID");
                sLabelDriveStatusNetworkLoading = Program.messsageData.GetMessage("DRIVE_STATUS_NETWORK_LOAD");
        
                // Temporary labels with the same AutoSize setting and sample texts as real rows.
                // They are added to the form so their Height reflects the form's font, used only
                // to measure, and disposed right after.
                clsDriveStatusControl driveStatusControl = new clsDriveStatusControl();

                driveStatusControl.lblDriveName = new Label();
                driveStatusControl.lblDriveName.Text = sLabelDrive;
                driveStatusControl.lblDriveName.AutoSize = true;

                driveStatusControl.lblDriveStatus = new Label();
                driveStatusControl.lblDriveStatus.Text = sLabelExcludeDrive;
                driveStatusControl.lblDriveStatus.AutoSize = true;

                this.Controls.Add(driveStatusControl.lblDriveName);
                this.Controls.Add(driveStatusControl.lblDriveStatus);

                // If the two lines plus margins and the gap need more than the icon-based height,
                // the row grows to fit and the name sits at the top margin. Otherwise both lines
                // are centred vertically. With labels 12 pixels high: 8+12+4+12+8 = 44 < 64, so
                // the else branch gives a name top of (64-12-4-12)/2 = 18 and a status top of
                // 18+12+4 = 34.
                if (nValueHeight < VALUE_FRAME_WEIGHT + driveStatusControl.lblDriveName.Height + VALUE_LINE_CLEARANCE + driveStatusControl.lblDriveStatus.Height + VALUE_FRAME_WEIGHT)
                {
                    nValueHeight = VALUE_FRAME_WEIGHT + driveStatusControl.lblDriveName.Height + VALUE_LINE_CLEARANCE + driveStatusControl.lblDriveStatus.Height + VALUE_FRAME_WEIGHT;
                    nDriveNamePosTop = VALUE_FRAME_WEIGHT;
                    nDriveStatusPosTop = VALUE_FRAME_WEIGHT + driveStatusControl.lblDriveName.Height + VALUE_LINE_CLEARANCE;
                }
                else
                {
                    nDriveNamePosTop = (nValueHeight - driveStatusControl.lblDriveName.Height - VALUE_LINE_CLEARANCE - driveStatusControl.lblDriveStatus.Height) / 2;
                    nDriveStatusPosTop = nDriveNamePosTop + driveStatusControl.lblDriveName.Height + VALUE_LINE_CLEARANCE;
                }

                // Disposing the measuring labels also removes them from the form's Controls.
                driveStatusControl.lblDriveName.Dispose();
                driveStatusControl.lblDriveStatus.Dispose();
                driveStatusControl = null;

                common.clsLogger.WriteLog(common.LogLevel.LOG, "ドライブ情報フレームコントロール初期化 終了");

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());

                return false;
            }

        }


        //ドライブ情報パネル追加
        bool CreateDriveInfoPanelControl(byte byteDriveID, string sDrivePath, string sDisplayName, string sVolumeLabel, bool bEnableSearchDrive, bool bRegistSearchDrive)
        {
            // Builds the row for one drive and, when the window is visible, re-stacks all rows and
            // resizes the window. It returns true on success, or false after a logged exception.
            try
            {
                common.clsLogger.WriteLog(common.LogLevel.LOG, "ドライブ情報パネル作成開始 : " + sDrivePath);

                if (dicDriveStatusControl == null)
                {
                    dicDriveStatusControl = new SortedDictionary<byte, clsDriveStatusControl>();
                }
                // An existing entry for this ID is kept, and its control fields are replaced by
                // the new controls created below.
                if (dicDriveStatusControl.ContainsKey(byteDriveID) == false)
                {
                    common.clsLogger.WriteLog(common.LogLevel.LOG, "ドライブステータスコントロールリスト登録（未登録時） : " + sDrivePath);

                    dicDriveStatusControl.Add(byteDriveID, new clsDriveStatusControl());
                }

                //ベースイメージ
                dicDriveStatusControl[byteDriveID].pictureBoxDriveBase = new PictureBox();
                // The row container is added at 0,0 with full form width and one row of height.
                // Its final Top is set by a layout pass, either below if the window is showing or
                // in ShowDriveStatusForm.
                this.Controls.Add(dicDriveStatusControl[byteDriveID].pictureBoxDriveBase);

                dicDriveStatusControl[byteDriveID].pictureBoxDriveBase.BackColor = Color.Transparent;
                dicDriveStatusControl[byteDriveID].pictureBoxDriveBase.Left = 0;
                dicDriveStatusControl[byteDriveID].pictureBoxDriveBase.Top = 0;
                dicDriveStatusControl[byteDriveID].pictureBoxDriveBase.Width = this.Width;
                dicDriveStatusControl[byteDriveID].pictureBoxDriveBase.Height = nValueHeight;

                //ドライブアイコン
                dicDriveStatusControl[byteDriveID].pictureBoxDriveIcon = new PictureBox();
                // The icon and labels are children of the row container, so their positions are
                // relative to the row, and moving the container moves them all.
                dicDriveStatusControl[byteDriveID].pictureBoxDriveBase.Controls.Add(dicDriveStatusControl[byteDriveID].pictureBoxDriveIcon);

                //ドライブ名文字列
                dicDriveStatusControl[byteDriveID].lblDriveName = new Label();
                dicDriveStatusControl[byteDriveID].pictureBoxDriveBase.Controls.Add(dicDriveStatusControl[byteDriveID].lblDriveName);

                //ステータス文字列
                dicDriveStatusControl[byteDriveID].lblDriveStatus = new Label();
                dicDriveStatusControl[byteDriveID].pictureBoxDriveBase.Controls.Add(dicDriveStatusControl[byteDriveID].lblDriveStatus);


                // If no icon is returned, the icon box stays without an image but is still
                // positioned.
                Icon icon = common.clsDefaultIcon.GetExtraLargeIcon(sDrivePath);
                if (icon != null)
                {
                    // Search-target drives show the icon as is. Other drives get a
                    // half-transparent copy so they look inactive.
                    if(bEnableSearchDrive == true)
                    {
                        dicDriveStatusControl[byteDriveID].pictureBoxDriveIcon.Image = icon.ToBitmap();
                    }
                    else
                    {
                        //半透明

                        //透明度二分の一の色行列を作ります。
                        System.Drawing.Imaging.ColorMatrix cm = new System.Drawing.Imaging.ColorMatrix();
                        // An identity matrix except Matrix33: R, G and B pass through unchanged
                        // and each pixel's alpha is multiplied by 0.5, so an opaque pixel becomes
                        // half transparent and a transparent one stays transparent. Matrix44 is
                        // the homogeneous term and must stay 1.
                        cm.Matrix00 = 1.0F;
                        cm.Matrix11 = 1.0F;
                        cm.Matrix22 = 1.0F;
                        cm.Matrix33 = 0.5F;
                        cm.Matrix44 = 1.0F;
                        //ImageAttributesオブジェクトを作って、色行列を設定します。
                        System.Drawing.Imaging.ImageAttributes ia
                            = new System.Drawing.Imaging.ImageAttributes();
                        ia.SetColorMatrix(cm);

                        //DrawImageを使って、画像を描画します。
                        Image pictureHalf = icon.ToBitmap();
                        // The copy is drawn into a new blank bitmap of the same size through the
                        // attributes above. The source image and Graphics are disposed afterwards,
                        // while bmpHalf remains in use as the picture box image.
                        Bitmap bmpHalf = new Bitmap(pictureHalf.Width, pictureHalf.Height);
                        Graphics g = Graphics.FromImage(bmpHalf);
                        g.DrawImage(
                            pictureHalf,
                            new Rectangle(0, 0, pictureHalf.Width, pictureHalf.Height),
                            0, 0, pictureHalf.Width, pictureHalf.Height,
                            GraphicsUnit.Pixel,
                            ia);
                        pictureHalf.Dispose();
                        g.Dispose();

                        dicDriveStatusControl[byteDriveID].pictureBoxDriveIcon.Image = bmpHalf;
                    }
                }

                // The icon sits one margin in from the row's top-left corner, spanning x 8 to 56.
                dicDriveStatusControl[byteDriveID].pictureBoxDriveIcon.Left = VALUE_FRAME_WEIGHT;
                dicDriveStatusControl[byteDriveID].pictureBoxDriveIcon.Top = VALUE_FRAME_WEIGHT;
                dicDriveStatusControl[byteDriveID].pictureBoxDriveIcon.Width = VALUE_ICON_SIZE;

                // Stored so SetDriveStatusIcon knows whether the three badges exist for this row.
                dicDriveStatusControl[byteDriveID].bEnableSearchDrive = bEnableSearchDrive;

                //検索対象ドライブの場合はステータスアイコン
                if (bEnableSearchDrive == true)
                {
                    //データベース作成中アイコン
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_CreateDB = new PictureBox();
                    // Each badge is 16x16 at 40,40, so all three overlap the icon's lower-right
                    // corner (40 to 56 on both axes) and are brought in front of it. They start
                    // hidden, and then a registered drive shows the database badge while an
                    // unregistered one shows the stop badge, so only one badge is visible at a
                    // time.
                    Bitmap created = MainResource.DriveStatus_CreateDB_16.ToBitmap();
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_CreateDB.Image = created;
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_CreateDB.BackColor = Color.WhiteSmoke;
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_CreateDB.Left = 40;
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_CreateDB.Top = 40;
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_CreateDB.Width = STATUS_ICON_SIZE;
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_CreateDB.Height = STATUS_ICON_SIZE;
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_CreateDB.Visible = false;
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveBase.Controls.Add(dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_CreateDB);
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_CreateDB.BringToFront();

                    //検索中アイコン
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Search = new PictureBox();
                    Bitmap search = MainResource.DriveStatus_Search_16.ToBitmap();
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Search.Image = search;
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Search.BackColor = Color.WhiteSmoke;
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Search.Left = 40;
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Search.Top = 40;
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Search.Width = STATUS_ICON_SIZE;
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Search.Height = STATUS_ICON_SIZE;
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Search.Visible = false;
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveBase.Controls.Add(dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Search);
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Search.BringToFront();

                    //アクセス停止
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Stop = new PictureBox();
                    Bitmap stop = MainResource.DriveStatus_Ignore_16.ToBitmap();
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Stop.Image = stop;
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Stop.BackColor = Color.WhiteSmoke;
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Stop.Left = 40;
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Stop.Top = 40;
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Stop.Width = STATUS_ICON_SIZE;
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Stop.Height = STATUS_ICON_SIZE;
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Stop.Visible = false;
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveBase.Controls.Add(dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Stop);
                    dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Stop.BringToFront();

                    //ドライブ登録状態によって表示を変える
                    if (bRegistSearchDrive == true)
                    {
                        //データベース作成中アイコン
                        dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_CreateDB.Visible = true;
                    }
                    else
                    {
                        //アクセス停止
                        dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Stop.Visible = true;
                    }
                }


                //タイトル
                if (string.IsNullOrEmpty(sVolumeLabel) == true)
                {
                    // An empty or null volume label falls back to the same message used for the
                    // local-drive label. The name line is then the label followed by the display
                    // name in parentheses.
                    sVolumeLabel = Program.messsageData.GetMessage("DRIVE_INFO_VALUE_LABEL_LOCAL");
                }

                dicDriveStatusControl[byteDriveID].lblDriveName.AutoSize = true;
                dicDriveStatusControl[byteDriveID].lblDriveName.Text = sVolumeLabel + " (" + sDisplayName + ")";
                // Label column at 8*3 + 48 = 72, leaving a 16-pixel gap after the icon's right
                // edge at 56.
                dicDriveStatusControl[byteDriveID].lblDriveName.Left = VALUE_FRAME_WEIGHT * 3 + VALUE_ICON_SIZE;
                dicDriveStatusControl[byteDriveID].lblDriveName.Top = nDriveNamePosTop;
                dicDriveStatusControl[byteDriveID].lblDriveName.ForeColor = Color.WhiteSmoke;

                dicDriveStatusControl[byteDriveID].lblDriveStatus.AutoSize = true;
                // Left empty here. The next ShowDriveStatusForm pass fills it, and since the text
                // then differs from "", that pass counts as a change and redraws.
                dicDriveStatusControl[byteDriveID].lblDriveStatus.Text = "";
                dicDriveStatusControl[byteDriveID].lblDriveStatus.Left = VALUE_FRAME_WEIGHT * 3 + VALUE_ICON_SIZE;
                dicDriveStatusControl[byteDriveID].lblDriveStatus.Top = nDriveStatusPosTop;
                dicDriveStatusControl[byteDriveID].lblDriveStatus.ForeColor = Color.WhiteSmoke;

                common.clsLogger.WriteLog(common.LogLevel.LOG, "ドライブ情報パネル作成完了 : " + sDrivePath);

                //フレームの表示位置調整
                if (Program.mainData.IsDriveStatusFormShow() == true)
                {
                    // Window height is the title bottom plus the 2-pixel gap plus one row height
                    // per entry, e.g. a title bottom of 14 with three rows gives 14 + 2 + 64*3 =
                    // 208. The window is then anchored so its bottom-right corner meets the
                    // primary working area's bottom-right corner.
                    this.Height = lblTitle.Bottom + TITLE_MARGIN + (nValueHeight * dicDriveStatusControl.Count);
                    this.Left = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width) - this.Width;
                    this.Top = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height) - this.Height;

                    int nPointerDriveInfo = 0;
                    foreach (byte btDriveID in dicDriveStatusControl.Keys)
                    {
                        // Row n of the ascending ID order is placed at title bottom + 2 + 64*n.
                        dicDriveStatusControl[btDriveID].pictureBoxDriveBase.Top = lblTitle.Bottom + TITLE_MARGIN + (nValueHeight * nPointerDriveInfo);
                        dicDriveStatusControl[btDriveID].pictureBoxDriveBase.Left = 0;

                        nPointerDriveInfo++;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());

                return false;
            }

        }

        //ドライブ情報フレームコントロール削除
        void DeleteDriveInfoFrameControl(byte byteDeleteDriveID)
        {
            // Removes one row and closes the gap it leaves. An uninitialized dictionary or an
            // unknown ID is logged and ignored.
            try
            {
                if(dicDriveStatusControl == null)
                {
                    common.clsLogger.WriteLog(common.LogLevel.LOG, "ドライブ情報コントロール未初期化 : " + byteDeleteDriveID.ToString());

                    return;
                }

                if (dicDriveStatusControl.ContainsKey(byteDeleteDriveID) == false)
                {
                    common.clsLogger.WriteLog(common.LogLevel.LOG, "ドライブ情報コントロール未登録 : " + byteDeleteDriveID.ToString());

                    return;
                }

                //フレームの表示位置調整
                if (Program.mainData.IsDriveStatusFormShow() == true)
                {
                    // The entry is still in the dictionary here, so Count - 1 gives the height
                    // after removal. The loop skips the removed ID, so rows after it move up one
                    // slot: with IDs 1, 3 and 5, removing 3 puts 1 in slot 0 and 5 in slot 1.
                    this.Height = lblTitle.Bottom + TITLE_MARGIN + (nValueHeight * (dicDriveStatusControl.Count - 1));
                    this.Left = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width) - this.Width;
                    this.Top = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height) - this.Height;

                    int nPointerDriveInfo = 0;
                    foreach (byte btDriveID in dicDriveStatusControl.Keys)
                    {
                        if (btDriveID != byteDeleteDriveID)
                        {
                            dicDriveStatusControl[btDriveID].pictureBoxDriveBase.Top = lblTitle.Bottom + TITLE_MARGIN + (nValueHeight * nPointerDriveInfo);
                            dicDriveStatusControl[btDriveID].pictureBoxDriveBase.Left = 0;

                            nPointerDriveInfo++;
                        }
                    }
                }

                // The controls are disposed before Remove because DestroyDriveInfoControl looks
                // the entry up by key.
                DestroyDriveInfoControl(byteDeleteDriveID);

                dicDriveStatusControl.Remove(byteDeleteDriveID);

            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());

            }

        }

        //ドライブ状態アイコン切り替え
        bool SetDriveStatusIcon(byte byteDriveID, bool bSearchDriveFlag, bool bCreateDB)
        {
            // Chooses the visible badge: (true, true) shows the database badge, (true, false)
            // shows the search badge, and false shows the stop badge on a row built with badges or
            // hides any badges on a row built without them. An unknown ID or empty dictionary
            // returns true with no change.
            try
            {
                if (dicDriveStatusControl == null)
                {
                    return true;
                }

                if (dicDriveStatusControl.ContainsKey(byteDriveID) == false)
                {
                    return true;
                }

                // This branch expects all three badges to exist, which CreateDriveInfoPanelControl
                // only ensures when bEnableSearchDrive was true. Otherwise the access throws, and
                // the catch logs it and returns false.
                if(bSearchDriveFlag == true)
                {
                    if(bCreateDB == true)
                    {
                        dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_CreateDB.Visible = true;
                        dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Search.Visible = false;
                        dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Stop.Visible = false;
                    }
                    else
                    {
                        dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_CreateDB.Visible = false;
                        dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Search.Visible = true;
                        dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Stop.Visible = false;
                    }
                }
                else
                {
                    if(dicDriveStatusControl[byteDriveID].bEnableSearchDrive == true)
                    {
                        //たまたまSearchDrive登録されているけどデータベース作ってないパターン用
                        dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_CreateDB.Visible = false;
                        dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Search.Visible = false;
                        dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Stop.Visible = true;
                    }
                    else
                    {
                        // Rows created for non-search drives have no badges, hence the null checks
                        // before each access.
                        if (dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_CreateDB != null)
                        {
                            dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_CreateDB.Visible = false;
                        }
                        if (dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Search != null)
                        {
                            dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Search.Visible = false;
                        }
                        if (dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Stop != null)
                        {
                            dicDriveStatusControl[byteDriveID].pictureBoxDriveStatusIcon_Stop.Visible = false;
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());

                return false;
            }

        }


        //ドライブ情報フレームコントロール破棄
        void DestroyDriveInfoFrameControl()
        {
            // Disposes every row's controls but leaves the entries in the dictionary. Iterating
            // Keys is valid here because DestroyDriveInfoControl only changes fields of each
            // entry, never the dictionary itself.
            try
            {
                if (dicDriveStatusControl == null)
                {
                    return;
                }

                foreach (byte byteDriveID in dicDriveStatusControl.Keys)
                {
                    DestroyDriveInfoControl(byteDriveID);
                }

            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }

        }
        /// <summary>
        /// Disposes one row's controls and clears their references, keeping the entry object. The
        /// labels are children of the row container, so disposing the container disposes them, and
        /// here they are only set to null. A missing key makes the indexer throw, which is caught
        /// and logged.
        /// </summary>
        void DestroyDriveInfoControl(byte byteDeleteDriveID)
        {
            try
            {
                if (dicDriveStatusControl[byteDeleteDriveID] != null)
                {
                    if (dicDriveStatusControl[byteDeleteDriveID].pictureBoxDriveBase != null)
                    {
                        dicDriveStatusControl[byteDeleteDriveID].pictureBoxDriveBase.Dispose();
                        dicDriveStatusControl[byteDeleteDriveID].pictureBoxDriveBase = null;
                    }
                    if (dicDriveStatusControl[byteDeleteDriveID].pictureBoxDriveIcon != null)
                    {
                        dicDriveStatusControl[byteDeleteDriveID].pictureBoxDriveIcon.Dispose();
                        dicDriveStatusControl[byteDeleteDriveID].pictureBoxDriveIcon = null;
                    }
                    if (dicDriveStatusControl[byteDeleteDriveID].pictureBoxDriveStatusIcon_CreateDB != null)
                    {
                        dicDriveStatusControl[byteDeleteDriveID].pictureBoxDriveStatusIcon_CreateDB.Dispose();
                        dicDriveStatusControl[byteDeleteDriveID].pictureBoxDriveStatusIcon_CreateDB = null;
                    }
                    if (dicDriveStatusControl[byteDeleteDriveID].pictureBoxDriveStatusIcon_Search != null)
                    {
                        dicDriveStatusControl[byteDeleteDriveID].pictureBoxDriveStatusIcon_Search.Dispose();
                        dicDriveStatusControl[byteDeleteDriveID].pictureBoxDriveStatusIcon_Search = null;
                    }
                    if (dicDriveStatusControl[byteDeleteDriveID].pictureBoxDriveStatusIcon_Stop != null)
                    {
                        dicDriveStatusControl[byteDeleteDriveID].pictureBoxDriveStatusIcon_Stop.Dispose();
                        dicDriveStatusControl[byteDeleteDriveID].pictureBoxDriveStatusIcon_Stop = null;
                    }
                    dicDriveStatusControl[byteDeleteDriveID].lblDriveName = null;
                    dicDriveStatusControl[byteDeleteDriveID].lblDriveStatus = null;
                }

            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());

            }

        }



        //ドライブ情報ウィンドウ表示
        public bool ShowDriveStatusForm()
        {
            // Refreshes each row from Program.mainData and shows or redraws the window when
            // something changed. It returns true also when nothing is done, and false after a
            // logged exception.
            try
            {
                bool bRedraw = false;
                // Before any row exists there is nothing to show.
                if (dicDriveStatusControl == null)
                {
                    common.clsLogger.WriteLog(common.LogLevel.LOG, "ドライブ情報ウィンドウ表示 : ドライブ情報未登録");

                    return true;
                }
                // After a manual close, automatic refreshes neither update texts nor show the
                // window.
                if(bManualClose == true)
                {
                    common.clsLogger.WriteLog(common.LogLevel.LOG, "ドライブ情報ウィンドウ表示 : 手動で閉じたため、自動表示しない");

                    return true;
                }
                int nProgress = 0;
                string sStatusText = "";
                bool bUpdateLastControlTime = false;
                // Maps each drive's status to a status text and a badge. INIT, LOAD and INDEX mean
                // active work and show the database badge.
                foreach (byte byteDriveID in dicDriveStatusControl.Keys)
                {
                    DRIVE_STATUS driveStatus = Program.mainData.GetDriveStatus(byteDriveID);
                    switch (driveStatus)
                    {
                        case DRIVE_STATUS.INIT:  //初期化
                            sStatusText = sLabelDriveStatusInit;
                            SetDriveStatusIcon(byteDriveID, true, true);
                            bUpdateLastControlTime = true;
                            break;
                        // Progress is appended only when above 0, e.g. 37 yields the loading text
                        // followed by " (37%)"; at 0 the bare text is shown.
                        case DRIVE_STATUS.LOAD: //読込中

                            nProgress = Program.mainData.GetMftLoadProgress(byteDriveID);
                            if (nProgress > 0)
                            {
                                sStatusText = sLabelDriveStatusLoad + " (" + nProgress.ToString() + "%)";
                            }
                            else
                            {
                                sStatusText = sLabelDriveStatusLoad;
                            }
                            SetDriveStatusIcon(byteDriveID, true, true);
                            bUpdateLastControlTime = true;
                            break;
                        case DRIVE_STATUS.INDEX:  //インデックス作成中

                            nProgress = Program.mainData.GetCreateIndexProgress(byteDriveID);
                            if (nProgress > 0)
                            {
                                sStatusText = sLabelDriveIndex + " (" + nProgress.ToString() + "%)";
                            }
                            else
                            {
                                sStatusText = sLabelDriveIndex;
                            }
                            SetDriveStatusIcon(byteDriveID, true, true);
                            bUpdateLastControlTime = true;
                            break;

                        // A searchable drive shows the search badge.
                        case DRIVE_STATUS.READY:  //検索可
                            sStatusText = sLabelDriveStatusOk;
                            SetDriveStatusIcon(byteDriveID, true, false);
                            break;
                        // Excluded drives show the stop badge if the row has badges, or no badge
                        // otherwise.
                        case DRIVE_STATUS.IGNORE_DRIVE:   //除外ドライブ
                            sStatusText = sLabelDriveStatusIgnore;
                            SetDriveStatusIcon(byteDriveID, false, false);
                            break;
                        // Errors change only the text; whatever badge was visible stays.
                        case DRIVE_STATUS.ERROR:  //エラー
                            sStatusText = sLabelDriveStatusError;
                            break;
                        default:
                            sStatusText = "";
                            break;
                    }

                    // Writing only on change avoids repeated log lines and needless redraws. Any
                    // change sets bRedraw, which below forces a re-layout and show.
                    if (sStatusText.Equals(dicDriveStatusControl[byteDriveID].lblDriveStatus.Text) == false)
                    {
                        dicDriveStatusControl[byteDriveID].lblDriveStatus.Text = sStatusText;

                        common.clsLogger.WriteLog(common.LogLevel.LOG, "ドライブステータス表示更新 : " + dicDriveStatusControl[byteDriveID].lblDriveStatus.Text);

                        bRedraw = true;
                    }
                }

                // If any drive is still working, the shared timestamp is refreshed once after the
                // loop.
                if(bUpdateLastControlTime == true)
                {
                    Program.mainData.UpdateDriveStatusFormLastControlDate();
                }

                // Runs when the window is not marked as shown or any text changed. The flag is set
                // first, opacity is restored from the 0 that HideDriveStatusForm leaves, and then
                // height, position and row stacking are recomputed exactly as when a row is added.
                if (Program.mainData.IsDriveStatusFormShow() == false || bRedraw == true)
                {
                    Program.mainData.SetDriveStatusFormShow(true);

                    this.Opacity = frmDriveStatus.DEFAULT_OPACITY;

                    this.Height = lblTitle.Bottom + TITLE_MARGIN + (nValueHeight * dicDriveStatusControl.Count);
                    this.Left = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width) - this.Width;
                    this.Top = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height) - this.Height;

                    int nPointerDriveInfo = 0;
                    foreach (byte btDriveID in dicDriveStatusControl.Keys)
                    {
                        dicDriveStatusControl[btDriveID].pictureBoxDriveBase.Top = lblTitle.Bottom + TITLE_MARGIN + (nValueHeight * nPointerDriveInfo);
                        dicDriveStatusControl[btDriveID].pictureBoxDriveBase.Left = 0;

                        nPointerDriveInfo++;
                    }

                    this.Show();

                    bRedraw = true;
                }

                // Forces a repaint so the new texts and badges appear at once.
                if (bRedraw == true)
                {
                    this.Invalidate();
                }

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());

                return false;
            }

        }
        //ドライブ状情報ウィンドウ非表示
        public bool HideDriveStatusForm(bool bFadeOut)
        {
            // Acts only while the window is marked as shown, so a second call does nothing and
            // returns true. It returns false only after a logged exception.
            try
            {
                //ドライブ情報ウィンドウが表示中の場合のみ実行
                if (Program.mainData.IsDriveStatusFormShow() == true)
                {
                    Program.mainData.SetDriveStatusFormShow(false);

                    // The fade starts at 0.50 rather than the default 0.9 and steps down by 0.01
                    // every 5 ms: 50 steps, about 250 ms, during which the calling thread is
                    // blocked.
                    if (bFadeOut == true)
                    {//クローズ時にフェードアウトアニメーションする
                        for (int nOpacity = 50; nOpacity > 0; nOpacity--)
                        {
                            this.Opacity = nOpacity / 100d;
                            System.Threading.Thread.Sleep(5);
                        }
                    }
                    // Opacity ends at 0 whether or not the fade ran, which is why the show path
                    // restores DEFAULT_OPACITY.
                    this.Opacity = 0;

                    this.Hide();

                    // Hiding also clears the user-open flag in Program.mainData.
                    Program.mainData.SetDriveStatusFormUserOpen(false);
                }

                return true;

            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());

                return false;
            }

        }


        //ドライブ情報ウィンドウ表示切り替え 
        public bool OpenDriveStatusForm()
        {
            // Toggles the window on user request. The timestamp and user-open flag are set first,
            // although hiding clears user-open again.
            try
            {
                common.clsLogger.WriteLog(common.LogLevel.LOG, "ドライブ情報ウィンドウ表示切り替え（手動）");

                Program.mainData.UpdateDriveStatusFormLastControlDate();
                Program.mainData.SetDriveStatusFormUserOpen(true);

                if (Program.mainData.IsDriveStatusFormShow() == false)
                {
                    // Cleared before ShowDriveStatusForm, which would otherwise return early after
                    // an earlier manual close.
                    bManualClose = false; //手動でクローズしないと仕様に変更（バルーン表示で対応に変更）

                    ShowDriveStatusForm();
                }
                else
                {
                    HideDriveStatusForm(false);

                    // Set after hiding so later automatic refreshes keep the window closed.
                    bManualClose = true;
                }


                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());

                return false;
            }

        }

        //パネル追加
        public bool AddDriveInfoPanelControl(byte byteDriveID, string sDrivePath, string sDisplayName, string sVolumeLabel, bool bEnableSearchDrive, bool bRegistSearchDrive)
        {
            // Public entry for adding or rebuilding a drive row; returns false if building the row
            // failed.
            return CreateDriveInfoPanelControl(byteDriveID, sDrivePath, sDisplayName, sVolumeLabel, bEnableSearchDrive, bRegistSearchDrive);
        }
        //パネル削除
        public void RemoveDriveInfoPanelControl(byte byteDriveID)
        {
            // Public entry for removing a drive row; unknown IDs are ignored.
            DeleteDriveInfoFrameControl(byteDriveID);
        }

    }
}
