/*
 * Shows the program's version dialog, built entirely in code, and keeps at most one instance
 * alive. Instance() reuses the live dialog and brings it forward, or builds a new one when there
 * is none or the old one has been disposed. The constructor lays out the icon, the title, the
 * version computed from the assembly version, and an OK button that closes the form.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using common;

namespace TalsaRia
{
    /// <summary>
    /// バージョン情報ダイアログ
    /// </summary>
    public class frmAboutDialog : Form
    {
        /// <summary>
        /// 単一インスタンス（閉じると破棄され、次回 Instance() で作り直す）
        /// </summary>
        private static frmAboutDialog instance;

        /// <summary>
        /// The constructor is private, so Instance() is the only way to get the dialog. An
        /// exception during layout is logged and leaves the form partly built.
        /// </summary>
        private frmAboutDialog()
        {
            try
            {
                // バージョンはタスクバーのツールヒントと同じ計算（Major + Minor/10 + Build/100）
                Version assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
                // Version 1.2.3 gives 1 + 0.2 + 0.03 = 1.23.
                double version = assemblyVersion.Major + (double)assemblyVersion.Minor / 10 + (double)assemblyVersion.Build / 100;

                this.Text = Program.messsageData.GetMessage("TEXT_PROGRAM_TITLE");
                this.Icon = MainResource.kodama;
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.ShowInTaskbar = false;
                this.StartPosition = FormStartPosition.CenterScreen;
                this.ClientSize = new Size(300, 120);

                PictureBox pictureBoxIcon = new PictureBox();
                pictureBoxIcon.Image = MainResource.kodama.ToBitmap();
                pictureBoxIcon.SizeMode = PictureBoxSizeMode.Zoom;
                pictureBoxIcon.SetBounds(16, 16, 48, 48);
                this.Controls.Add(pictureBoxIcon);

                Label lblTitle = new Label();
                lblTitle.Name = "lblTitle";
                lblTitle.Text = Program.messsageData.GetMessage("TEXT_PROGRAM_TITLE");
                lblTitle.Font = new Font(this.Font.FontFamily, 12, FontStyle.Bold);
                lblTitle.SetBounds(80, 16, 210, 24);
                this.Controls.Add(lblTitle);

                Label lblVersion = new Label();
                lblVersion.Name = "lblVersion";
                // The "#0.00" format always shows two decimals, so 1.2 becomes "Ver.1.20".
                lblVersion.Text = "Ver." + version.ToString("#0.00");
                lblVersion.SetBounds(80, 44, 210, 20);
                this.Controls.Add(lblVersion);

                Button btnOK = new Button();
                btnOK.Text = Program.messsageData.GetMessage("DIALOG_BUTTON_OK");
                btnOK.SetBounds(200, 82, 90, 26);
                btnOK.Click += new EventHandler(this.btnOK_Click);
                this.Controls.Add(btnOK);
                // Using OK as both the accept and cancel button makes Enter and Esc close the
                // dialog too.
                this.AcceptButton = btnOK;
                this.CancelButton = btnOK;
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
            }
        }

        /// <summary>
        /// 単一インスタンスを返す（表示中なら前面に出す）
        /// </summary>
        public static frmAboutDialog Instance()
        {
            try
            {
                // A disposed form cannot be shown again, so it is replaced instead of reused.
                if (instance == null || instance.IsDisposed)
                {
                    instance = new frmAboutDialog();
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
                // After a failure this returns whatever is stored, which may be null.
                return instance;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
