namespace TalsaRia
{
    partial class frmUpdateCheck
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOpenHtml = new System.Windows.Forms.Button();
            this.groupBoxInternet = new System.Windows.Forms.GroupBox();
            this.txtStatus = new System.Windows.Forms.TextBox();
            this.checkBoxNextInfo = new System.Windows.Forms.CheckBox();
            this.txtMessage = new System.Windows.Forms.TextBox();
            this.txtLatestVersion = new System.Windows.Forms.TextBox();
            this.lblLatestVersion = new System.Windows.Forms.Label();
            this.txtNowVersion = new System.Windows.Forms.TextBox();
            this.lblNowVersion = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.groupBoxInternet.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOpenHtml
            // 
            this.btnOpenHtml.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOpenHtml.Enabled = false;
            this.btnOpenHtml.Location = new System.Drawing.Point(320, 359);
            this.btnOpenHtml.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.btnOpenHtml.Name = "btnOpenHtml";
            this.btnOpenHtml.Size = new System.Drawing.Size(203, 42);
            this.btnOpenHtml.TabIndex = 4;
            this.btnOpenHtml.Text = "ダウンロード(&D)";
            this.btnOpenHtml.UseVisualStyleBackColor = true;
            this.btnOpenHtml.Click += new System.EventHandler(this.btnOpenHtml_Click);
            // 
            // groupBoxInternet
            // 
            this.groupBoxInternet.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxInternet.Controls.Add(this.txtStatus);
            this.groupBoxInternet.Controls.Add(this.checkBoxNextInfo);
            this.groupBoxInternet.Controls.Add(this.txtMessage);
            this.groupBoxInternet.Controls.Add(this.txtLatestVersion);
            this.groupBoxInternet.Controls.Add(this.lblLatestVersion);
            this.groupBoxInternet.Controls.Add(this.txtNowVersion);
            this.groupBoxInternet.Controls.Add(this.lblNowVersion);
            this.groupBoxInternet.Location = new System.Drawing.Point(20, 18);
            this.groupBoxInternet.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.groupBoxInternet.Name = "groupBoxInternet";
            this.groupBoxInternet.Padding = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.groupBoxInternet.Size = new System.Drawing.Size(637, 330);
            this.groupBoxInternet.TabIndex = 6;
            this.groupBoxInternet.TabStop = false;
            this.groupBoxInternet.Text = "インターネットから最新版のチェック";
            // 
            // txtStatus
            // 
            this.txtStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtStatus.Location = new System.Drawing.Point(33, 101);
            this.txtStatus.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.txtStatus.Name = "txtStatus";
            this.txtStatus.ReadOnly = true;
            this.txtStatus.Size = new System.Drawing.Size(570, 25);
            this.txtStatus.TabIndex = 8;
            this.txtStatus.TabStop = false;
            // 
            // checkBoxNextInfo
            // 
            this.checkBoxNextInfo.AutoSize = true;
            this.checkBoxNextInfo.Location = new System.Drawing.Point(33, 286);
            this.checkBoxNextInfo.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.checkBoxNextInfo.Name = "checkBoxNextInfo";
            this.checkBoxNextInfo.Size = new System.Drawing.Size(302, 22);
            this.checkBoxNextInfo.TabIndex = 4;
            this.checkBoxNextInfo.Text = "次のバージョンアップまで通知しない(&N)";
            this.checkBoxNextInfo.UseVisualStyleBackColor = true;
            // 
            // txtMessage
            // 
            this.txtMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMessage.Location = new System.Drawing.Point(33, 134);
            this.txtMessage.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.txtMessage.Multiline = true;
            this.txtMessage.Name = "txtMessage";
            this.txtMessage.ReadOnly = true;
            this.txtMessage.Size = new System.Drawing.Size(570, 135);
            this.txtMessage.TabIndex = 2;
            this.txtMessage.TabStop = false;
            // 
            // txtLatestVersion
            // 
            this.txtLatestVersion.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtLatestVersion.Location = new System.Drawing.Point(177, 68);
            this.txtLatestVersion.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.txtLatestVersion.Name = "txtLatestVersion";
            this.txtLatestVersion.ReadOnly = true;
            this.txtLatestVersion.Size = new System.Drawing.Size(317, 18);
            this.txtLatestVersion.TabIndex = 1;
            this.txtLatestVersion.TabStop = false;
            this.txtLatestVersion.Text = "Ver.0.00";
            // 
            // lblLatestVersion
            // 
            this.lblLatestVersion.AutoSize = true;
            this.lblLatestVersion.Location = new System.Drawing.Point(30, 68);
            this.lblLatestVersion.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblLatestVersion.Name = "lblLatestVersion";
            this.lblLatestVersion.Size = new System.Drawing.Size(126, 18);
            this.lblLatestVersion.TabIndex = 7;
            this.lblLatestVersion.Text = "最新のバージョン";
            // 
            // txtNowVersion
            // 
            this.txtNowVersion.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtNowVersion.Location = new System.Drawing.Point(177, 39);
            this.txtNowVersion.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.txtNowVersion.Name = "txtNowVersion";
            this.txtNowVersion.ReadOnly = true;
            this.txtNowVersion.Size = new System.Drawing.Size(317, 18);
            this.txtNowVersion.TabIndex = 0;
            this.txtNowVersion.TabStop = false;
            this.txtNowVersion.Text = "Ver.0.00";
            // 
            // lblNowVersion
            // 
            this.lblNowVersion.AutoSize = true;
            this.lblNowVersion.Location = new System.Drawing.Point(30, 39);
            this.lblNowVersion.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblNowVersion.Name = "lblNowVersion";
            this.lblNowVersion.Size = new System.Drawing.Size(126, 18);
            this.lblNowVersion.TabIndex = 5;
            this.lblNowVersion.Text = "現在のバージョン";
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(533, 359);
            this.btnClose.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(123, 42);
            this.btnClose.TabIndex = 5;
            this.btnClose.Text = "閉じる(&C)";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // frmUpdateCheck
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(144F, 144F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(677, 416);
            this.Controls.Add(this.btnOpenHtml);
            this.Controls.Add(this.groupBoxInternet);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmUpdateCheck";
            this.Opacity = 0D;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "こだま検索 アップデートチェック";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmUpdateCheck_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmUpdateCheck_FormClosed);
            this.Load += new System.EventHandler(this.frmUpdateCheck_Load);
            this.groupBoxInternet.ResumeLayout(false);
            this.groupBoxInternet.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnOpenHtml;
        private System.Windows.Forms.GroupBox groupBoxInternet;
        private System.Windows.Forms.CheckBox checkBoxNextInfo;
        private System.Windows.Forms.TextBox txtMessage;
        private System.Windows.Forms.TextBox txtLatestVersion;
        private System.Windows.Forms.Label lblLatestVersion;
        private System.Windows.Forms.TextBox txtNowVersion;
        private System.Windows.Forms.Label lblNowVersion;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.TextBox txtStatus;
    }
}
