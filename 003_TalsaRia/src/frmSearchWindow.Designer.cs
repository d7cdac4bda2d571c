using System;

namespace TalsaRia
{
    public partial class frmSearchWindow: System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.StatusStrip statusStripSearchWindow;
        internal System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelStatus;
        internal System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelProgress;
        internal System.Windows.Forms.ToolStripProgressBar toolStripSearchProgressBar;
        internal System.Windows.Forms.MenuStrip menuStripSearchWindow;
        internal System.Windows.Forms.ToolStripMenuItem contextMenuToolStripMenuItem;
        internal System.Windows.Forms.ComboBox comboBoxSearchWord;
        public System.Windows.Forms.ContextMenuStrip contextMenuStripBase;
        internal System.Windows.Forms.Button btnSearch;
        public System.Windows.Forms.ContextMenuStrip contextMenuStripColumnHeader;
        public System.Windows.Forms.ContextMenuStrip contextMenuStripItem;
        public System.Windows.Forms.ContextMenuStrip contextMenuStripSearchWindow;
        public System.Windows.Forms.ContextMenuStrip contextMenuAddQuery;
        internal System.Windows.Forms.Timer timerSearchResult;
        private System.Windows.Forms.TextBox txtSearchQuery;
        private System.Windows.Forms.Button btnQuery;
        internal System.Windows.Forms.Panel panelQuery;
        private System.Windows.Forms.GroupBox groupBoxQuery;
        private System.Windows.Forms.Button btnSearchFolderBrowse;
        private System.Windows.Forms.TextBox txtSearchFolder;
        internal System.Windows.Forms.Label lblNotFound;
        private System.Windows.Forms.GroupBox groupBoxQueryFolder;
        private System.Windows.Forms.GroupBox groupBoxFolderFile;
        private System.Windows.Forms.RadioButton radioFileOnly;
        private System.Windows.Forms.RadioButton radioFolderOnly;
        private System.Windows.Forms.RadioButton radioFolderFileAll;
        private System.Windows.Forms.GroupBox groupBoxFileAttribute;
        private System.Windows.Forms.CheckBox checkBoxFileAttributeSystem;
        private System.Windows.Forms.CheckBox checkBoxFileAttributeHidden;
        private System.Windows.Forms.CheckBox checkBoxFileAttributeReadOnly;
        private System.Windows.Forms.GroupBox groupBoxFileSize;
        private System.Windows.Forms.GroupBox groupBoxUpdateTime;
        private System.Windows.Forms.GroupBox groupBoxCreateTime;
        private System.Windows.Forms.RadioButton radioButtonGB;
        private System.Windows.Forms.RadioButton radioButtonMB;
        private System.Windows.Forms.RadioButton radioButtonKB;
        private System.Windows.Forms.RadioButton radioButtonBytes;
        private System.Windows.Forms.NumericUpDown numericUpDownFileSizeMax;
        private System.Windows.Forms.Label lblFileSizeBetween;
        private System.Windows.Forms.NumericUpDown numericUpDownFileSizeMin;
        private System.Windows.Forms.CheckBox checkBoxFileSizeMax;
        private System.Windows.Forms.CheckBox checkBoxFileSizeMin;
        private System.Windows.Forms.RadioButton radioButtonAndUpdateTime;
        private System.Windows.Forms.RadioButton radioButtonOrUpdateTime;
        private System.Windows.Forms.Label lblCreateTimeBetween;
        private System.Windows.Forms.DateTimePicker dateTimePickerCreateToTime;
        private System.Windows.Forms.DateTimePicker dateTimePickerCreateToYMD;
        private System.Windows.Forms.DateTimePicker dateTimePickerCreateFromTime;
        private System.Windows.Forms.DateTimePicker dateTimePickerCreateFromYMD;
        private System.Windows.Forms.Button btnClearQuery;
        private System.Windows.Forms.Label lblUpdateTimeBetween;
        private System.Windows.Forms.DateTimePicker dateTimePickerUpdateToTime;
        private System.Windows.Forms.DateTimePicker dateTimePickerUpdateToYMD;
        private System.Windows.Forms.DateTimePicker dateTimePickerUpdateFromTime;
        private System.Windows.Forms.DateTimePicker dateTimePickerUpdateFromYMD;
        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.statusStripSearchWindow = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabelStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelProgress = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripSearchProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.menuStripSearchWindow = new System.Windows.Forms.MenuStrip();
            this.contextMenuToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.comboBoxSearchWord = new System.Windows.Forms.ComboBox();
            this.contextMenuStripBase = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.btnSearch = new System.Windows.Forms.Button();
            this.contextMenuStripColumnHeader = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenuStripItem = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenuStripSearchWindow = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenuAddQuery = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.timerSearchResult = new System.Windows.Forms.Timer(this.components);
            this.txtSearchQuery = new System.Windows.Forms.TextBox();
            this.btnQuery = new System.Windows.Forms.Button();
            this.panelQuery = new System.Windows.Forms.Panel();
            this.groupBoxQuery = new System.Windows.Forms.GroupBox();
            this.groupBoxFileSize = new System.Windows.Forms.GroupBox();
            this.checkBoxFileSizeMax = new System.Windows.Forms.CheckBox();
            this.checkBoxFileSizeMin = new System.Windows.Forms.CheckBox();
            this.radioButtonGB = new System.Windows.Forms.RadioButton();
            this.radioButtonMB = new System.Windows.Forms.RadioButton();
            this.radioButtonKB = new System.Windows.Forms.RadioButton();
            this.radioButtonBytes = new System.Windows.Forms.RadioButton();
            this.numericUpDownFileSizeMax = new System.Windows.Forms.NumericUpDown();
            this.lblFileSizeBetween = new System.Windows.Forms.Label();
            this.numericUpDownFileSizeMin = new System.Windows.Forms.NumericUpDown();
            this.groupBoxCreateTime = new System.Windows.Forms.GroupBox();
            this.radioButtonAndUpdateTime = new System.Windows.Forms.RadioButton();
            this.radioButtonOrUpdateTime = new System.Windows.Forms.RadioButton();
            this.lblCreateTimeBetween = new System.Windows.Forms.Label();
            this.dateTimePickerCreateToTime = new System.Windows.Forms.DateTimePicker();
            this.dateTimePickerCreateToYMD = new System.Windows.Forms.DateTimePicker();
            this.dateTimePickerCreateFromTime = new System.Windows.Forms.DateTimePicker();
            this.dateTimePickerCreateFromYMD = new System.Windows.Forms.DateTimePicker();
            this.btnClearQuery = new System.Windows.Forms.Button();
            this.groupBoxUpdateTime = new System.Windows.Forms.GroupBox();
            this.lblUpdateTimeBetween = new System.Windows.Forms.Label();
            this.dateTimePickerUpdateToTime = new System.Windows.Forms.DateTimePicker();
            this.dateTimePickerUpdateToYMD = new System.Windows.Forms.DateTimePicker();
            this.dateTimePickerUpdateFromTime = new System.Windows.Forms.DateTimePicker();
            this.dateTimePickerUpdateFromYMD = new System.Windows.Forms.DateTimePicker();
            this.groupBoxFileAttribute = new System.Windows.Forms.GroupBox();
            this.checkBoxFileAttributeSystem = new System.Windows.Forms.CheckBox();
            this.checkBoxFileAttributeHidden = new System.Windows.Forms.CheckBox();
            this.checkBoxFileAttributeReadOnly = new System.Windows.Forms.CheckBox();
            this.groupBoxFolderFile = new System.Windows.Forms.GroupBox();
            this.radioFileOnly = new System.Windows.Forms.RadioButton();
            this.radioFolderOnly = new System.Windows.Forms.RadioButton();
            this.radioFolderFileAll = new System.Windows.Forms.RadioButton();
            this.groupBoxQueryFolder = new System.Windows.Forms.GroupBox();
            this.btnSearchFolderBrowse = new System.Windows.Forms.Button();
            this.txtSearchFolder = new System.Windows.Forms.TextBox();
            this.lblNotFound = new System.Windows.Forms.Label();
            this.statusStripSearchWindow.SuspendLayout();
            this.menuStripSearchWindow.SuspendLayout();
            this.panelQuery.SuspendLayout();
            this.groupBoxQuery.SuspendLayout();
            this.groupBoxFileSize.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownFileSizeMax).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownFileSizeMin).BeginInit();
            this.groupBoxCreateTime.SuspendLayout();
            this.groupBoxUpdateTime.SuspendLayout();
            this.groupBoxFileAttribute.SuspendLayout();
            this.groupBoxFolderFile.SuspendLayout();
            this.groupBoxQueryFolder.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStripSearchWindow
            // 
            this.statusStripSearchWindow.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.statusStripSearchWindow.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.toolStripStatusLabelStatus,
                this.toolStripStatusLabelProgress,
                this.toolStripSearchProgressBar
            });
            this.statusStripSearchWindow.Location = new System.Drawing.Point(0, 1035);
            this.statusStripSearchWindow.Name = "statusStripSearchWindow";
            this.statusStripSearchWindow.Padding = new System.Windows.Forms.Padding(2, 0, 21, 0);
            this.statusStripSearchWindow.Size = new System.Drawing.Size(1045, 30);
            this.statusStripSearchWindow.TabIndex = 2;
            this.statusStripSearchWindow.Text = "statusStrip1";
            // 
            // toolStripStatusLabelStatus
            // 
            this.toolStripStatusLabelStatus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripStatusLabelStatus.Name = "toolStripStatusLabelStatus";
            this.toolStripStatusLabelStatus.Size = new System.Drawing.Size(220, 25);
            this.toolStripStatusLabelStatus.Text = "toolStripStatusLabelStatus";
            // 
            // toolStripStatusLabelProgress
            // 
            this.toolStripStatusLabelProgress.BorderStyle = System.Windows.Forms.Border3DStyle.RaisedOuter;
            this.toolStripStatusLabelProgress.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripStatusLabelProgress.Name = "toolStripStatusLabelProgress";
            this.toolStripStatusLabelProgress.Size = new System.Drawing.Size(700, 25);
            this.toolStripStatusLabelProgress.Spring = true;
            this.toolStripStatusLabelProgress.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // toolStripSearchProgressBar
            // 
            this.toolStripSearchProgressBar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSearchProgressBar.AutoSize = false;
            this.toolStripSearchProgressBar.Name = "toolStripSearchProgressBar";
            this.toolStripSearchProgressBar.Size = new System.Drawing.Size(100, 24);
            // 
            // menuStripSearchWindow
            // 
            this.menuStripSearchWindow.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.menuStripSearchWindow.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.contextMenuToolStripMenuItem
            });
            this.menuStripSearchWindow.Location = new System.Drawing.Point(0, 0);
            this.menuStripSearchWindow.Name = "menuStripSearchWindow";
            this.menuStripSearchWindow.Padding = new System.Windows.Forms.Padding(9, 3, 0, 3);
            this.menuStripSearchWindow.Size = new System.Drawing.Size(1045, 35);
            this.menuStripSearchWindow.TabIndex = 3;
            this.menuStripSearchWindow.Text = "menuStrip1";
            this.menuStripSearchWindow.MenuActivate += new System.EventHandler(this.menuStripSearchWindow_MenuActivate);
            // 
            // contextMenuToolStripMenuItem
            // 
            this.contextMenuToolStripMenuItem.Name = "contextMenuToolStripMenuItem";
            this.contextMenuToolStripMenuItem.Size = new System.Drawing.Size(74, 29);
            this.contextMenuToolStripMenuItem.Text = "メニュー";
            // 
            // comboBoxSearchWord
            // 
            this.comboBoxSearchWord.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxSearchWord.Location = new System.Drawing.Point(0, 36);
            this.comboBoxSearchWord.Name = "comboBoxSearchWord";
            this.comboBoxSearchWord.Size = new System.Drawing.Size(940, 26);
            this.comboBoxSearchWord.TabIndex = 0;
            this.comboBoxSearchWord.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboBoxSearchWord_KeyPress);
            // 
            // contextMenuStripBase
            // 
            this.contextMenuStripBase.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStripBase.Name = "contextMenuStripSearchWindow";
            this.contextMenuStripBase.Size = new System.Drawing.Size(61, 4);
            this.contextMenuStripBase.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripBase_Opening);
            // 
            // btnSearch
            // 
            this.btnSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSearch.AutoSize = true;
            this.btnSearch.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnSearch.Location = new System.Drawing.Point(946, 36);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(55, 55);
            this.btnSearch.TabIndex = 1;
            this.btnSearch.Text = "検索";
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // contextMenuStripColumnHeader
            // 
            this.contextMenuStripColumnHeader.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStripColumnHeader.Name = "contextMenuStripSearchWindow";
            this.contextMenuStripColumnHeader.Size = new System.Drawing.Size(61, 4);
            // 
            // contextMenuStripItem
            // 
            this.contextMenuStripItem.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStripItem.Name = "contextMenuStripSearchWindow";
            this.contextMenuStripItem.Size = new System.Drawing.Size(61, 4);
            // 
            // contextMenuStripSearchWindow
            // 
            this.contextMenuStripSearchWindow.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStripSearchWindow.Name = "contextMenuStripSearchWindow";
            this.contextMenuStripSearchWindow.Size = new System.Drawing.Size(61, 4);
            // 
            // contextMenuAddQuery
            // 
            this.contextMenuAddQuery.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuAddQuery.Name = "contextMenuAddQuery";
            this.contextMenuAddQuery.ShowImageMargin = false;
            this.contextMenuAddQuery.ShowItemToolTips = false;
            this.contextMenuAddQuery.Size = new System.Drawing.Size(36, 4);
            // 
            // timerSearchResult
            // 
            this.timerSearchResult.Tick += new System.EventHandler(this.timerSearchResult_Tick);
            // 
            // txtSearchQuery
            // 
            this.txtSearchQuery.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSearchQuery.BackColor = System.Drawing.SystemColors.Control;
            this.txtSearchQuery.Location = new System.Drawing.Point(0, 65);
            this.txtSearchQuery.Name = "txtSearchQuery";
            this.txtSearchQuery.ReadOnly = true;
            this.txtSearchQuery.Size = new System.Drawing.Size(940, 25);
            this.txtSearchQuery.TabIndex = 3;
            this.txtSearchQuery.TabStop = false;
            // 
            // btnQuery
            // 
            this.btnQuery.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnQuery.AutoSize = true;
            this.btnQuery.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnQuery.Location = new System.Drawing.Point(1005, 36);
            this.btnQuery.Name = "btnQuery";
            this.btnQuery.Size = new System.Drawing.Size(40, 55);
            this.btnQuery.TabIndex = 2;
            this.btnQuery.Text = "▼";
            this.btnQuery.UseVisualStyleBackColor = true;
            this.btnQuery.Click += new System.EventHandler(this.btnQuery_Click);
            // 
            // panelQuery
            // 
            this.panelQuery.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelQuery.AutoScroll = true;
            this.panelQuery.Controls.Add(this.groupBoxQuery);
            this.panelQuery.Location = new System.Drawing.Point(34, 112);
            this.panelQuery.Name = "panelQuery";
            this.panelQuery.Size = new System.Drawing.Size(971, 878);
            this.panelQuery.TabIndex = 100;
            // 
            // groupBoxQuery
            // 
            this.groupBoxQuery.Controls.Add(this.groupBoxFileSize);
            this.groupBoxQuery.Controls.Add(this.groupBoxCreateTime);
            this.groupBoxQuery.Controls.Add(this.btnClearQuery);
            this.groupBoxQuery.Controls.Add(this.groupBoxUpdateTime);
            this.groupBoxQuery.Controls.Add(this.groupBoxFileAttribute);
            this.groupBoxQuery.Controls.Add(this.groupBoxFolderFile);
            this.groupBoxQuery.Controls.Add(this.groupBoxQueryFolder);
            this.groupBoxQuery.Location = new System.Drawing.Point(16, 17);
            this.groupBoxQuery.Name = "groupBoxQuery";
            this.groupBoxQuery.Size = new System.Drawing.Size(811, 807);
            this.groupBoxQuery.TabIndex = 101;
            this.groupBoxQuery.TabStop = false;
            this.groupBoxQuery.Text = "検索条件";
            // 
            // groupBoxFileSize
            // 
            this.groupBoxFileSize.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxFileSize.Controls.Add(this.checkBoxFileSizeMax);
            this.groupBoxFileSize.Controls.Add(this.checkBoxFileSizeMin);
            this.groupBoxFileSize.Controls.Add(this.radioButtonGB);
            this.groupBoxFileSize.Controls.Add(this.radioButtonMB);
            this.groupBoxFileSize.Controls.Add(this.radioButtonKB);
            this.groupBoxFileSize.Controls.Add(this.radioButtonBytes);
            this.groupBoxFileSize.Controls.Add(this.numericUpDownFileSizeMax);
            this.groupBoxFileSize.Controls.Add(this.lblFileSizeBetween);
            this.groupBoxFileSize.Controls.Add(this.numericUpDownFileSizeMin);
            this.groupBoxFileSize.Location = new System.Drawing.Point(18, 553);
            this.groupBoxFileSize.Name = "groupBoxFileSize";
            this.groupBoxFileSize.Size = new System.Drawing.Size(769, 120);
            this.groupBoxFileSize.TabIndex = 160;
            this.groupBoxFileSize.TabStop = false;
            this.groupBoxFileSize.Text = "ファイルサイズ(&S)";
            // 
            // checkBoxFileSizeMax
            // 
            this.checkBoxFileSizeMax.AutoSize = true;
            this.checkBoxFileSizeMax.Location = new System.Drawing.Point(343, 36);
            this.checkBoxFileSizeMax.Name = "checkBoxFileSizeMax";
            this.checkBoxFileSizeMax.Size = new System.Drawing.Size(70, 22);
            this.checkBoxFileSizeMax.TabIndex = 163;
            this.checkBoxFileSizeMax.Text = "最大";
            this.checkBoxFileSizeMax.UseVisualStyleBackColor = true;
            this.checkBoxFileSizeMax.CheckedChanged += new System.EventHandler(this.checkBoxFileSizeMax_CheckedChanged);
            // 
            // checkBoxFileSizeMin
            // 
            this.checkBoxFileSizeMin.AutoSize = true;
            this.checkBoxFileSizeMin.Location = new System.Drawing.Point(17, 35);
            this.checkBoxFileSizeMin.Name = "checkBoxFileSizeMin";
            this.checkBoxFileSizeMin.Size = new System.Drawing.Size(70, 22);
            this.checkBoxFileSizeMin.TabIndex = 161;
            this.checkBoxFileSizeMin.Text = "最小";
            this.checkBoxFileSizeMin.UseVisualStyleBackColor = true;
            this.checkBoxFileSizeMin.CheckedChanged += new System.EventHandler(this.checkBoxFileSizeMin_CheckedChanged);
            // 
            // radioButtonGB
            // 
            this.radioButtonGB.AutoSize = true;
            this.radioButtonGB.Location = new System.Drawing.Point(353, 75);
            this.radioButtonGB.Name = "radioButtonGB";
            this.radioButtonGB.Size = new System.Drawing.Size(56, 22);
            this.radioButtonGB.TabIndex = 168;
            this.radioButtonGB.Text = "GB";
            this.radioButtonGB.UseVisualStyleBackColor = true;
            this.radioButtonGB.CheckedChanged += new System.EventHandler(this.radioButtonGB_CheckedChanged);
            // 
            // radioButtonMB
            // 
            this.radioButtonMB.AutoSize = true;
            this.radioButtonMB.Location = new System.Drawing.Point(241, 75);
            this.radioButtonMB.Name = "radioButtonMB";
            this.radioButtonMB.Size = new System.Drawing.Size(57, 22);
            this.radioButtonMB.TabIndex = 167;
            this.radioButtonMB.Text = "MB";
            this.radioButtonMB.UseVisualStyleBackColor = true;
            this.radioButtonMB.CheckedChanged += new System.EventHandler(this.radioButtonMB_CheckedChanged);
            // 
            // radioButtonKB
            // 
            this.radioButtonKB.AutoSize = true;
            this.radioButtonKB.Location = new System.Drawing.Point(129, 75);
            this.radioButtonKB.Name = "radioButtonKB";
            this.radioButtonKB.Size = new System.Drawing.Size(55, 22);
            this.radioButtonKB.TabIndex = 166;
            this.radioButtonKB.Text = "KB";
            this.radioButtonKB.UseVisualStyleBackColor = true;
            this.radioButtonKB.CheckedChanged += new System.EventHandler(this.radioButtonKB_CheckedChanged);
            // 
            // radioButtonBytes
            // 
            this.radioButtonBytes.AutoSize = true;
            this.radioButtonBytes.Checked = true;
            this.radioButtonBytes.Location = new System.Drawing.Point(17, 75);
            this.radioButtonBytes.Name = "radioButtonBytes";
            this.radioButtonBytes.Size = new System.Drawing.Size(76, 22);
            this.radioButtonBytes.TabIndex = 165;
            this.radioButtonBytes.TabStop = true;
            this.radioButtonBytes.Text = "Bytes";
            this.radioButtonBytes.UseVisualStyleBackColor = true;
            this.radioButtonBytes.CheckedChanged += new System.EventHandler(this.radioButtonBytes_CheckedChanged);
            // 
            // numericUpDownFileSizeMax
            // 
            this.numericUpDownFileSizeMax.Location = new System.Drawing.Point(419, 34);
            this.numericUpDownFileSizeMax.Name = "numericUpDownFileSizeMax";
            this.numericUpDownFileSizeMax.Size = new System.Drawing.Size(200, 25);
            this.numericUpDownFileSizeMax.TabIndex = 164;
            // 
            // lblFileSizeBetween
            // 
            this.lblFileSizeBetween.AutoSize = true;
            this.lblFileSizeBetween.Location = new System.Drawing.Point(309, 36);
            this.lblFileSizeBetween.Name = "lblFileSizeBetween";
            this.lblFileSizeBetween.Size = new System.Drawing.Size(26, 18);
            this.lblFileSizeBetween.TabIndex = 1;
            this.lblFileSizeBetween.Text = "～";
            // 
            // numericUpDownFileSizeMin
            // 
            this.numericUpDownFileSizeMin.Location = new System.Drawing.Point(93, 34);
            this.numericUpDownFileSizeMin.Name = "numericUpDownFileSizeMin";
            this.numericUpDownFileSizeMin.Size = new System.Drawing.Size(200, 25);
            this.numericUpDownFileSizeMin.TabIndex = 162;
            // 
            // groupBoxCreateTime
            // 
            this.groupBoxCreateTime.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxCreateTime.Controls.Add(this.radioButtonAndUpdateTime);
            this.groupBoxCreateTime.Controls.Add(this.radioButtonOrUpdateTime);
            this.groupBoxCreateTime.Controls.Add(this.lblCreateTimeBetween);
            this.groupBoxCreateTime.Controls.Add(this.dateTimePickerCreateToTime);
            this.groupBoxCreateTime.Controls.Add(this.dateTimePickerCreateToYMD);
            this.groupBoxCreateTime.Controls.Add(this.dateTimePickerCreateFromTime);
            this.groupBoxCreateTime.Controls.Add(this.dateTimePickerCreateFromYMD);
            this.groupBoxCreateTime.Location = new System.Drawing.Point(18, 412);
            this.groupBoxCreateTime.Name = "groupBoxCreateTime";
            this.groupBoxCreateTime.Size = new System.Drawing.Size(769, 117);
            this.groupBoxCreateTime.TabIndex = 150;
            this.groupBoxCreateTime.TabStop = false;
            this.groupBoxCreateTime.Text = "作成日時(&C)";
            // 
            // radioButtonAndUpdateTime
            // 
            this.radioButtonAndUpdateTime.AutoSize = true;
            this.radioButtonAndUpdateTime.Location = new System.Drawing.Point(507, 65);
            this.radioButtonAndUpdateTime.Name = "radioButtonAndUpdateTime";
            this.radioButtonAndUpdateTime.Size = new System.Drawing.Size(224, 22);
            this.radioButtonAndUpdateTime.TabIndex = 157;
            this.radioButtonAndUpdateTime.Text = "更新日時と両方に合致(&N)";
            this.radioButtonAndUpdateTime.UseVisualStyleBackColor = true;
            // 
            // radioButtonOrUpdateTime
            // 
            this.radioButtonOrUpdateTime.AutoSize = true;
            this.radioButtonOrUpdateTime.Checked = true;
            this.radioButtonOrUpdateTime.Location = new System.Drawing.Point(507, 34);
            this.radioButtonOrUpdateTime.Name = "radioButtonOrUpdateTime";
            this.radioButtonOrUpdateTime.Size = new System.Drawing.Size(243, 22);
            this.radioButtonOrUpdateTime.TabIndex = 156;
            this.radioButtonOrUpdateTime.TabStop = true;
            this.radioButtonOrUpdateTime.Text = "更新日時とどちらかに合致(&O)";
            this.radioButtonOrUpdateTime.UseVisualStyleBackColor = true;
            // 
            // lblCreateTimeBetween
            // 
            this.lblCreateTimeBetween.AutoSize = true;
            this.lblCreateTimeBetween.Location = new System.Drawing.Point(240, 53);
            this.lblCreateTimeBetween.Name = "lblCreateTimeBetween";
            this.lblCreateTimeBetween.Size = new System.Drawing.Size(26, 18);
            this.lblCreateTimeBetween.TabIndex = 159;
            this.lblCreateTimeBetween.Text = "～";
            // 
            // dateTimePickerCreateToTime
            // 
            this.dateTimePickerCreateToTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dateTimePickerCreateToTime.Location = new System.Drawing.Point(282, 65);
            this.dateTimePickerCreateToTime.Name = "dateTimePickerCreateToTime";
            this.dateTimePickerCreateToTime.ShowCheckBox = true;
            this.dateTimePickerCreateToTime.ShowUpDown = true;
            this.dateTimePickerCreateToTime.Size = new System.Drawing.Size(200, 25);
            this.dateTimePickerCreateToTime.TabIndex = 154;
            this.dateTimePickerCreateToTime.Value = new System.DateTime(2001, 1, 1, 0, 0, 0, 0);
            // 
            // dateTimePickerCreateToYMD
            // 
            this.dateTimePickerCreateToYMD.Location = new System.Drawing.Point(282, 31);
            this.dateTimePickerCreateToYMD.Name = "dateTimePickerCreateToYMD";
            this.dateTimePickerCreateToYMD.ShowCheckBox = true;
            this.dateTimePickerCreateToYMD.Size = new System.Drawing.Size(200, 25);
            this.dateTimePickerCreateToYMD.TabIndex = 153;
            this.dateTimePickerCreateToYMD.Value = new System.DateTime(2001, 1, 1, 0, 0, 0, 0);
            this.dateTimePickerCreateToYMD.ValueChanged += new System.EventHandler(this.dateTimePickerCreateToYMD_ValueChanged);
            // 
            // dateTimePickerCreateFromTime
            // 
            this.dateTimePickerCreateFromTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dateTimePickerCreateFromTime.Location = new System.Drawing.Point(17, 65);
            this.dateTimePickerCreateFromTime.Name = "dateTimePickerCreateFromTime";
            this.dateTimePickerCreateFromTime.ShowCheckBox = true;
            this.dateTimePickerCreateFromTime.ShowUpDown = true;
            this.dateTimePickerCreateFromTime.Size = new System.Drawing.Size(200, 25);
            this.dateTimePickerCreateFromTime.TabIndex = 152;
            this.dateTimePickerCreateFromTime.Value = new System.DateTime(2001, 1, 1, 0, 0, 0, 0);
            // 
            // dateTimePickerCreateFromYMD
            // 
            this.dateTimePickerCreateFromYMD.Location = new System.Drawing.Point(17, 31);
            this.dateTimePickerCreateFromYMD.Name = "dateTimePickerCreateFromYMD";
            this.dateTimePickerCreateFromYMD.ShowCheckBox = true;
            this.dateTimePickerCreateFromYMD.Size = new System.Drawing.Size(200, 25);
            this.dateTimePickerCreateFromYMD.TabIndex = 151;
            this.dateTimePickerCreateFromYMD.Value = new System.DateTime(2001, 1, 1, 0, 0, 0, 0);
            this.dateTimePickerCreateFromYMD.ValueChanged += new System.EventHandler(this.dateTimePickerCreateFromYMD_ValueChanged);
            // 
            // btnClearQuery
            // 
            this.btnClearQuery.Location = new System.Drawing.Point(18, 28);
            this.btnClearQuery.Name = "btnClearQuery";
            this.btnClearQuery.Size = new System.Drawing.Size(205, 41);
            this.btnClearQuery.TabIndex = 111;
            this.btnClearQuery.Text = "クリア(&C)";
            this.btnClearQuery.UseVisualStyleBackColor = true;
            this.btnClearQuery.Click += new System.EventHandler(this.btnClearQuery_Click);
            // 
            // groupBoxUpdateTime
            // 
            this.groupBoxUpdateTime.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxUpdateTime.Controls.Add(this.lblUpdateTimeBetween);
            this.groupBoxUpdateTime.Controls.Add(this.dateTimePickerUpdateToTime);
            this.groupBoxUpdateTime.Controls.Add(this.dateTimePickerUpdateToYMD);
            this.groupBoxUpdateTime.Controls.Add(this.dateTimePickerUpdateFromTime);
            this.groupBoxUpdateTime.Controls.Add(this.dateTimePickerUpdateFromYMD);
            this.groupBoxUpdateTime.Location = new System.Drawing.Point(18, 271);
            this.groupBoxUpdateTime.Name = "groupBoxUpdateTime";
            this.groupBoxUpdateTime.Size = new System.Drawing.Size(769, 117);
            this.groupBoxUpdateTime.TabIndex = 140;
            this.groupBoxUpdateTime.TabStop = false;
            this.groupBoxUpdateTime.Text = "更新日時(&U)";
            // 
            // lblUpdateTimeBetween
            // 
            this.lblUpdateTimeBetween.AutoSize = true;
            this.lblUpdateTimeBetween.Location = new System.Drawing.Point(240, 53);
            this.lblUpdateTimeBetween.Name = "lblUpdateTimeBetween";
            this.lblUpdateTimeBetween.Size = new System.Drawing.Size(26, 18);
            this.lblUpdateTimeBetween.TabIndex = 149;
            this.lblUpdateTimeBetween.Text = "～";
            // 
            // dateTimePickerUpdateToTime
            // 
            this.dateTimePickerUpdateToTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dateTimePickerUpdateToTime.Location = new System.Drawing.Point(282, 65);
            this.dateTimePickerUpdateToTime.Name = "dateTimePickerUpdateToTime";
            this.dateTimePickerUpdateToTime.ShowCheckBox = true;
            this.dateTimePickerUpdateToTime.ShowUpDown = true;
            this.dateTimePickerUpdateToTime.Size = new System.Drawing.Size(200, 25);
            this.dateTimePickerUpdateToTime.TabIndex = 148;
            this.dateTimePickerUpdateToTime.Value = new System.DateTime(2001, 1, 1, 0, 0, 0, 0);
            // 
            // dateTimePickerUpdateToYMD
            // 
            this.dateTimePickerUpdateToYMD.Location = new System.Drawing.Point(282, 35);
            this.dateTimePickerUpdateToYMD.Name = "dateTimePickerUpdateToYMD";
            this.dateTimePickerUpdateToYMD.ShowCheckBox = true;
            this.dateTimePickerUpdateToYMD.Size = new System.Drawing.Size(200, 25);
            this.dateTimePickerUpdateToYMD.TabIndex = 146;
            this.dateTimePickerUpdateToYMD.Value = new System.DateTime(2001, 1, 1, 0, 0, 0, 0);
            this.dateTimePickerUpdateToYMD.ValueChanged += new System.EventHandler(this.dateTimePickerUpdateToYMD_ValueChanged);
            // 
            // dateTimePickerUpdateFromTime
            // 
            this.dateTimePickerUpdateFromTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dateTimePickerUpdateFromTime.Location = new System.Drawing.Point(17, 66);
            this.dateTimePickerUpdateFromTime.Name = "dateTimePickerUpdateFromTime";
            this.dateTimePickerUpdateFromTime.ShowCheckBox = true;
            this.dateTimePickerUpdateFromTime.ShowUpDown = true;
            this.dateTimePickerUpdateFromTime.Size = new System.Drawing.Size(200, 25);
            this.dateTimePickerUpdateFromTime.TabIndex = 144;
            this.dateTimePickerUpdateFromTime.Value = new System.DateTime(2001, 1, 1, 0, 0, 0, 0);
            // 
            // dateTimePickerUpdateFromYMD
            // 
            this.dateTimePickerUpdateFromYMD.Location = new System.Drawing.Point(17, 35);
            this.dateTimePickerUpdateFromYMD.Name = "dateTimePickerUpdateFromYMD";
            this.dateTimePickerUpdateFromYMD.ShowCheckBox = true;
            this.dateTimePickerUpdateFromYMD.Size = new System.Drawing.Size(200, 25);
            this.dateTimePickerUpdateFromYMD.TabIndex = 142;
            this.dateTimePickerUpdateFromYMD.Value = new System.DateTime(2001, 1, 1, 0, 0, 0, 0);
            this.dateTimePickerUpdateFromYMD.ValueChanged += new System.EventHandler(this.dateTimePickerUpdateFromYMD_ValueChanged);
            // 
            // groupBoxFileAttribute
            // 
            this.groupBoxFileAttribute.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxFileAttribute.Controls.Add(this.checkBoxFileAttributeSystem);
            this.groupBoxFileAttribute.Controls.Add(this.checkBoxFileAttributeHidden);
            this.groupBoxFileAttribute.Controls.Add(this.checkBoxFileAttributeReadOnly);
            this.groupBoxFileAttribute.Location = new System.Drawing.Point(18, 698);
            this.groupBoxFileAttribute.Name = "groupBoxFileAttribute";
            this.groupBoxFileAttribute.Size = new System.Drawing.Size(769, 83);
            this.groupBoxFileAttribute.TabIndex = 170;
            this.groupBoxFileAttribute.TabStop = false;
            this.groupBoxFileAttribute.Text = "ファイル属性";
            // 
            // checkBoxFileAttributeSystem
            // 
            this.checkBoxFileAttributeSystem.AutoSize = true;
            this.checkBoxFileAttributeSystem.Location = new System.Drawing.Point(376, 35);
            this.checkBoxFileAttributeSystem.Name = "checkBoxFileAttributeSystem";
            this.checkBoxFileAttributeSystem.Size = new System.Drawing.Size(164, 22);
            this.checkBoxFileAttributeSystem.TabIndex = 173;
            this.checkBoxFileAttributeSystem.Text = "システムファイル(&Y)";
            this.checkBoxFileAttributeSystem.UseVisualStyleBackColor = true;
            // 
            // checkBoxFileAttributeHidden
            // 
            this.checkBoxFileAttributeHidden.AutoSize = true;
            this.checkBoxFileAttributeHidden.Location = new System.Drawing.Point(206, 35);
            this.checkBoxFileAttributeHidden.Name = "checkBoxFileAttributeHidden";
            this.checkBoxFileAttributeHidden.Size = new System.Drawing.Size(138, 22);
            this.checkBoxFileAttributeHidden.TabIndex = 172;
            this.checkBoxFileAttributeHidden.Text = "隠しファイル(&H)";
            this.checkBoxFileAttributeHidden.UseVisualStyleBackColor = true;
            // 
            // checkBoxFileAttributeReadOnly
            // 
            this.checkBoxFileAttributeReadOnly.AutoSize = true;
            this.checkBoxFileAttributeReadOnly.Location = new System.Drawing.Point(17, 35);
            this.checkBoxFileAttributeReadOnly.Name = "checkBoxFileAttributeReadOnly";
            this.checkBoxFileAttributeReadOnly.Size = new System.Drawing.Size(154, 22);
            this.checkBoxFileAttributeReadOnly.TabIndex = 171;
            this.checkBoxFileAttributeReadOnly.Text = "読み取り専用(&R)";
            this.checkBoxFileAttributeReadOnly.UseVisualStyleBackColor = true;
            // 
            // groupBoxFolderFile
            // 
            this.groupBoxFolderFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxFolderFile.Controls.Add(this.radioFileOnly);
            this.groupBoxFolderFile.Controls.Add(this.radioFolderOnly);
            this.groupBoxFolderFile.Controls.Add(this.radioFolderFileAll);
            this.groupBoxFolderFile.Location = new System.Drawing.Point(18, 175);
            this.groupBoxFolderFile.Name = "groupBoxFolderFile";
            this.groupBoxFolderFile.Size = new System.Drawing.Size(769, 72);
            this.groupBoxFolderFile.TabIndex = 130;
            this.groupBoxFolderFile.TabStop = false;
            this.groupBoxFolderFile.Text = "検索種類(&T)";
            // 
            // radioFileOnly
            // 
            this.radioFileOnly.AutoSize = true;
            this.radioFileOnly.Location = new System.Drawing.Point(343, 28);
            this.radioFileOnly.Name = "radioFileOnly";
            this.radioFileOnly.Size = new System.Drawing.Size(115, 22);
            this.radioFileOnly.TabIndex = 133;
            this.radioFileOnly.Text = "ファイルのみ";
            this.radioFileOnly.UseVisualStyleBackColor = true;
            // 
            // radioFolderOnly
            // 
            this.radioFolderOnly.AutoSize = true;
            this.radioFolderOnly.Location = new System.Drawing.Point(154, 28);
            this.radioFolderOnly.Name = "radioFolderOnly";
            this.radioFolderOnly.Size = new System.Drawing.Size(116, 22);
            this.radioFolderOnly.TabIndex = 132;
            this.radioFolderOnly.Text = "フォルダのみ";
            this.radioFolderOnly.UseVisualStyleBackColor = true;
            this.radioFolderOnly.CheckedChanged += new System.EventHandler(this.radioFolderOnly_CheckedChanged);
            // 
            // radioFolderFileAll
            // 
            this.radioFolderFileAll.AutoSize = true;
            this.radioFolderFileAll.Checked = true;
            this.radioFolderFileAll.Location = new System.Drawing.Point(17, 28);
            this.radioFolderFileAll.Name = "radioFolderFileAll";
            this.radioFolderFileAll.Size = new System.Drawing.Size(65, 22);
            this.radioFolderFileAll.TabIndex = 131;
            this.radioFolderFileAll.TabStop = true;
            this.radioFolderFileAll.Text = "全て";
            this.radioFolderFileAll.UseVisualStyleBackColor = true;
            // 
            // groupBoxQueryFolder
            // 
            this.groupBoxQueryFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxQueryFolder.Controls.Add(this.btnSearchFolderBrowse);
            this.groupBoxQueryFolder.Controls.Add(this.txtSearchFolder);
            this.groupBoxQueryFolder.Location = new System.Drawing.Point(18, 86);
            this.groupBoxQueryFolder.Name = "groupBoxQueryFolder";
            this.groupBoxQueryFolder.Size = new System.Drawing.Size(769, 68);
            this.groupBoxQueryFolder.TabIndex = 120;
            this.groupBoxQueryFolder.TabStop = false;
            this.groupBoxQueryFolder.Text = "検索対象フォルダ(&L)";
            // 
            // btnSearchFolderBrowse
            // 
            this.btnSearchFolderBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSearchFolderBrowse.Location = new System.Drawing.Point(629, 21);
            this.btnSearchFolderBrowse.Name = "btnSearchFolderBrowse";
            this.btnSearchFolderBrowse.Size = new System.Drawing.Size(121, 38);
            this.btnSearchFolderBrowse.TabIndex = 122;
            this.btnSearchFolderBrowse.Text = "参照(&B)";
            this.btnSearchFolderBrowse.UseVisualStyleBackColor = true;
            this.btnSearchFolderBrowse.Click += new System.EventHandler(this.btnSearchFolderBrowse_Click);
            // 
            // txtSearchFolder
            // 
            this.txtSearchFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSearchFolder.Location = new System.Drawing.Point(17, 27);
            this.txtSearchFolder.Name = "txtSearchFolder";
            this.txtSearchFolder.Size = new System.Drawing.Size(606, 25);
            this.txtSearchFolder.TabIndex = 121;
            this.txtSearchFolder.Enter += new System.EventHandler(this.txtSearchFolder_Enter);
            this.txtSearchFolder.Leave += new System.EventHandler(this.txtSearchFolder_Leave);
            // 
            // lblNotFound
            // 
            this.lblNotFound.AutoSize = true;
            this.lblNotFound.BackColor = System.Drawing.SystemColors.Window;
            this.lblNotFound.Location = new System.Drawing.Point(8, 102);
            this.lblNotFound.Name = "lblNotFound";
            this.lblNotFound.Size = new System.Drawing.Size(307, 18);
            this.lblNotFound.TabIndex = 101;
            this.lblNotFound.Text = "検索条件に一致するファイルはありません。";
            this.lblNotFound.Visible = false;
            // 
            // frmSearchWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(144F, 144F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(1045, 1065);
            this.Controls.Add(this.lblNotFound);
            this.Controls.Add(this.panelQuery);
            this.Controls.Add(this.btnQuery);
            this.Controls.Add(this.txtSearchQuery);
            this.Controls.Add(this.btnSearch);
            this.Controls.Add(this.comboBoxSearchWord);
            this.Controls.Add(this.menuStripSearchWindow);
            this.Controls.Add(this.statusStripSearchWindow);
            this.DoubleBuffered = true;
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStripSearchWindow;
            this.Name = "frmSearchWindow";
            this.Text = "こだま検索";
            this.Activated += new System.EventHandler(this.frmSearchWindow_Activated);
            this.Deactivate += new System.EventHandler(this.frmSearchWindow_Deactivate);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmSearchWindow_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmSearchWindow_FormClosed);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmSearchWindow_KeyDown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmSearchWindow_KeyUp);
            this.statusStripSearchWindow.ResumeLayout(false);
            this.statusStripSearchWindow.PerformLayout();
            this.menuStripSearchWindow.ResumeLayout(false);
            this.menuStripSearchWindow.PerformLayout();
            this.panelQuery.ResumeLayout(false);
            this.groupBoxQuery.ResumeLayout(false);
            this.groupBoxFileSize.ResumeLayout(false);
            this.groupBoxFileSize.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownFileSizeMax).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownFileSizeMin).EndInit();
            this.groupBoxCreateTime.ResumeLayout(false);
            this.groupBoxCreateTime.PerformLayout();
            this.groupBoxUpdateTime.ResumeLayout(false);
            this.groupBoxUpdateTime.PerformLayout();
            this.groupBoxFileAttribute.ResumeLayout(false);
            this.groupBoxFileAttribute.PerformLayout();
            this.groupBoxFolderFile.ResumeLayout(false);
            this.groupBoxFolderFile.PerformLayout();
            this.groupBoxQueryFolder.ResumeLayout(false);
            this.groupBoxQueryFolder.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
