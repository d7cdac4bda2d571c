namespace TalsaRia
{
    partial class frmMain
    {
        /// <summary>
        /// 必要なデザイナー変数
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップする
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timerMain = new System.Windows.Forms.Timer(this.components);
            this.TaskBarMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.TaskBarIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.SuspendLayout();
            // 
            // timerMain
            // 
            this.timerMain.Interval = 1000;
            this.timerMain.Tick += new System.EventHandler(this.timerMain_Tick);
            // 
            // TaskBarMenuStrip
            // 
            this.TaskBarMenuStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.TaskBarMenuStrip.Name = "TaskBarMenuStrip";
            this.TaskBarMenuStrip.Size = new System.Drawing.Size(61, 4);
            // 
            // TaskBarIcon
            // 
            this.TaskBarIcon.ContextMenuStrip = this.TaskBarMenuStrip;
            this.TaskBarIcon.Text = "TaskBarIcon";
            this.TaskBarIcon.Visible = true;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(144F, 144F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(444, 137);
            this.Name = "frmMain";
            this.Text = "こだま検索 サーバ";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmMain_FormClosed);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Timer timerMain;
        private System.Windows.Forms.ContextMenuStrip TaskBarMenuStrip;
        private System.Windows.Forms.NotifyIcon TaskBarIcon;
    }
}
