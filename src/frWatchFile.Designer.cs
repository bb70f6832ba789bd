using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Management;
using System.Media;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Security.Principal;
using System.Windows.Forms;

namespace WatchFile
{
    public partial class frWatchFile : Form
    {
        #region 初期化
        /// <summary>
        /// Builds every control, timer and menu; layout is suspended until all children are added,
        /// then resumed.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager oResources = new System.ComponentModel.ComponentResourceManager(typeof(frWatchFile));
            this.btFile = new Button();
            this.oCtMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.btWatch = new Button();
            this.tbName = new TextBox();
            this.oMiDummy = new System.Windows.Forms.ToolStripMenuItem();
            this.btFolder = new Button();
            this.laWatch = new Label();
            this.btClearLog = new Button();
            this.cxSubFolder = new CheckBox();
            this.taWatchFile = new TabControl();
            this.pgWatch = new TabPage();
            this.laSubFolder = new Label();
            this.btLogPause = new Button();
            this.btLogStop = new Button();
            this.tbError = new TextBox();
            this.rtError = new RichTextBox();
            this.cmPath = new ComboBox();
            this.laName = new Label();
            this.laPath = new Label();
            this.rtLog = new RichTextBox();
            this.tbLog = new TextBox();
            this.pgWatchItem = new TabPage();
            this.laWatchItem = new Label();
            this.cxEach = new CheckBox();
            this.btNormalSettings = new Button();
            this.grWatchItem = new GroupBox();
            this.laLineH = new Label();
            this.laLineV = new Label();
            this.cmQualify = new ComboBox();
            this.laQualify = new Label();
            this.cxDirRename = new CheckBox();
            this.cxDirDelete = new CheckBox();
            this.cxDirCreate = new CheckBox();
            this.cxFileRename = new CheckBox();
            this.cxFileDelete = new CheckBox();
            this.cxFileCreate = new CheckBox();
            this.btSetAll = new Button();
            this.cxAttributes = new CheckBox();
            this.cxCreationTime = new CheckBox();
            this.cxSize = new CheckBox();
            this.cxDirectoryName = new CheckBox();
            this.cxSecurity = new CheckBox();
            this.cxFileName = new CheckBox();
            this.cxLastWrite = new CheckBox();
            this.cxLastAccess = new CheckBox();
            this.pgAction1 = new TabPage();
            this.cxReWatch = new CheckBox();
            this.cxPlaySound = new CheckBox();
            this.cxTopMost = new CheckBox();
            this.grRun = new GroupBox();
            this.cxCmdMinimize = new CheckBox();
            this.laRunCmd = new Label();
            this.cxRunCmd = new CheckBox();
            this.tbRunCmd = new TextBox();
            this.cxIcon = new CheckBox();
            this.laAction1 = new Label();
            this.cxRaise = new CheckBox();
            this.cxNormal = new CheckBox();
            this.pgAction2 = new TabPage();
            this.tbMailFrom = new TextBox();
            this.laMailFrom = new Label();
            this.tbPort = new TextBox();
            this.tbMailTo = new TextBox();
            this.laSmtpServer = new Label();
            this.laAction2 = new Label();
            this.laMailTo = new Label();
            this.laPort = new Label();
            this.tbSmtpServer = new TextBox();
            this.tbPassword = new TextBox();
            this.cxSendMail = new CheckBox();
            this.tbUser = new TextBox();
            this.laPassword = new Label();
            this.laUser = new Label();
            this.cxUseTls = new CheckBox();
            this.grCredential = new GroupBox();
            this.rbUserPass = new RadioButton();
            this.rbSystem = new RadioButton();
            this.rbAnonymous = new RadioButton();
            this.pgSettings = new TabPage();
            this.laLineCmd = new Label();
            this.cmBufferSize = new ComboBox();
            this.laBufferSizeUnit = new Label();
            this.cxClear = new CheckBox();
            this.cxAbsPath = new CheckBox();
            this.laSetting = new Label();
            this.cxColor = new CheckBox();
            this.btLogFile = new Button();
            this.ndBufferSize = new NumericUpDown();
            this.laBufferSize = new Label();
            this.cxVertical = new CheckBox();
            this.tbLogFile = new TextBox();
            this.cxWordWrap = new CheckBox();
            this.cxToolTip = new CheckBox();
            this.cxRemoveOld = new CheckBox();
            this.cxLogFile = new CheckBox();
            this.cxWriteDetect = new CheckBox();
            this.cxSummary = new CheckBox();
            this.pgHelp = new TabPage();
            this.oNotifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.oCtMenuNi = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.oFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.oFolderDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.oSplitContainer = new System.Windows.Forms.SplitContainer();
            this.oCtMenuSummary = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.taSummary = new TabControl();
            this.pgSummary = new TabPage();
            this.laElapse = new Label();
            this.btUpdate = new Button();
            this.lvSummary = new ListView();
            this.chItem = new ColumnHeader();
            this.chDelta = new ColumnHeader();
            this.chAverage = new ColumnHeader();
            this.chSum = new ColumnHeader();
            this.pgSettingsSummary = new TabPage();
            this.laSummary = new Label();
            this.cxMain = new CheckBox();
            this.ndDelta = new NumericUpDown();
            this.cxErrorEach = new CheckBox();
            this.cxDisplayZero = new CheckBox();
            this.laDigitUnit = new Label();
            this.laDigit = new Label();
            this.ndDigit = new NumericUpDown();
            this.laAverage = new Label();
            this.laDeltaUnit = new Label();
            this.laUpdateUnit = new Label();
            this.laDelta = new Label();
            this.laUpdate = new Label();
            this.ndUpdate = new NumericUpDown();
            this.ndAverage = new NumericUpDown();
            this.cmTimeUnit = new ComboBox();
            this.tmUpdate = new System.Windows.Forms.Timer(this.components);
            this.tmDelta = new System.Windows.Forms.Timer(this.components);
            this.tmQuit = new System.Windows.Forms.Timer(this.components);
            this.tmMailDelay = new System.Windows.Forms.Timer(this.components);
            this.ttGeneral = new ToolTip(this.components);
            this.ttRtLog = new ToolTip(this.components);
            this.tmViewAdjLog = new System.Windows.Forms.Timer(this.components);
            this.tmViewAdjError = new System.Windows.Forms.Timer(this.components);
            this.tmError = new System.Windows.Forms.Timer(this.components);
            this.tmCmdDelay = new System.Windows.Forms.Timer(this.components);
            this.tmCmdInhibit = new System.Windows.Forms.Timer(this.components);
            this.tmMailInhibit = new System.Windows.Forms.Timer(this.components);
            this.tmPlaySound = new System.Windows.Forms.Timer(this.components);
            this.tmIcon = new System.Windows.Forms.Timer(this.components);
            this.ttInfo = new ToolTip(this.components);
            this.tmLogSep = new System.Windows.Forms.Timer(this.components);
            this.tmMngMsg = new System.Windows.Forms.Timer(this.components);
            this.tmReWatch = new System.Windows.Forms.Timer(this.components);
            this.laRunArg = new System.Windows.Forms.Label();
            this.tbRunArg = new System.Windows.Forms.TextBox();
            this.taWatchFile.SuspendLayout();
            this.pgWatch.SuspendLayout();
            this.pgWatchItem.SuspendLayout();
            this.grWatchItem.SuspendLayout();
            this.pgAction1.SuspendLayout();
            this.grRun.SuspendLayout();
            this.pgAction2.SuspendLayout();
            this.grCredential.SuspendLayout();
            this.pgSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ndBufferSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.oSplitContainer)).BeginInit();
            this.oSplitContainer.Panel1.SuspendLayout();
            this.oSplitContainer.Panel2.SuspendLayout();
            this.oSplitContainer.SuspendLayout();
            this.taSummary.SuspendLayout();
            this.pgSummary.SuspendLayout();
            this.pgSettingsSummary.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ndDelta)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ndDigit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ndUpdate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ndAverage)).BeginInit();
            this.SuspendLayout();
            // 
            // btFile
            // 
            this.btFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btFile.ContextMenuStrip = this.oCtMenu;
            this.btFile.Location = new System.Drawing.Point(125, 182);
            this.btFile.Name = "btFile";
            this.btFile.Size = new System.Drawing.Size(65, 23);
            this.btFile.TabIndex = 11;
            this.btFile.Text = "ファイル";
            this.btFile.UseVisualStyleBackColor = true;
            this.btFile.Click += new System.EventHandler(this.btFile_Click);
            // 
            // oCtMenu
            // 
            this.oCtMenu.Name = "oContextMenu";
            this.oCtMenu.ShowCheckMargin = true;
            this.oCtMenu.ShowImageMargin = false;
            this.oCtMenu.Size = new System.Drawing.Size(61, 4);
            this.oCtMenu.Text = "WatchFile";
            this.oCtMenu.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.oCtMenu_Closed);
            this.oCtMenu.Opening += new System.ComponentModel.CancelEventHandler(this.oCtMenu_Opening);
            this.oCtMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.oCtMenu_ItemClicked);
            // 
            // btWatch
            // 
            this.btWatch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btWatch.Location = new System.Drawing.Point(261, 182);
            this.btWatch.Name = "btWatch";
            this.btWatch.Size = new System.Drawing.Size(65, 23);
            this.btWatch.TabIndex = 13;
            this.btWatch.Text = "監視開始";
            this.btWatch.UseVisualStyleBackColor = true;
            this.btWatch.Click += new System.EventHandler(this.btWatch_Click);
            // 
            // tbName
            // 
            this.tbName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tbName.ContextMenuStrip = this.oCtMenu;
            this.tbName.Location = new System.Drawing.Point(40, 51);
            this.tbName.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.tbName.MaxLength = 1024;
            this.tbName.Name = "tbName";
            this.tbName.Size = new System.Drawing.Size(285, 23);
            this.tbName.TabIndex = 5;
            this.tbName.WordWrap = false;
            this.tbName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbName_KeyDown);
            this.tbName.Leave += new System.EventHandler(this.tbName_Leave);
            // 
            // oMiDummy
            // 
            this.oMiDummy.Name = "oMiDummy";
            this.oMiDummy.Size = new System.Drawing.Size(121, 22);
            this.oMiDummy.Text = "Dummy";
            // 
            // btFolder
            // 
            this.btFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btFolder.ContextMenuStrip = this.oCtMenu;
            this.btFolder.Location = new System.Drawing.Point(193, 182);
            this.btFolder.Name = "btFolder";
            this.btFolder.Size = new System.Drawing.Size(65, 23);
            this.btFolder.TabIndex = 12;
            this.btFolder.Text = "フォルダ";
            this.btFolder.UseVisualStyleBackColor = true;
            this.btFolder.Click += new System.EventHandler(this.btFolder_Click);
            // 
            // laWatch
            // 
            this.laWatch.AutoSize = true;
            this.laWatch.Location = new System.Drawing.Point(3, 5);
            this.laWatch.Name = "laWatch";
            this.laWatch.Size = new System.Drawing.Size(155, 15);
            this.laWatch.TabIndex = 0;
            this.laWatch.Text = "ファイルやフォルダを監視します。";
            this.laWatch.Click += new System.EventHandler(this.laWatch_Click);
            this.laWatch.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // btClearLog
            // 
            this.btClearLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btClearLog.Location = new System.Drawing.Point(2, 182);
            this.btClearLog.Name = "btClearLog";
            this.btClearLog.Size = new System.Drawing.Size(65, 23);
            this.btClearLog.TabIndex = 8;
            this.btClearLog.Text = "表示消去";
            this.btClearLog.UseVisualStyleBackColor = true;
            this.btClearLog.Click += new System.EventHandler(this.btClearLog_Click);
            // 
            // cxSubFolder
            // 
            this.cxSubFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cxSubFolder.AutoSize = true;
            this.cxSubFolder.Checked = true;
            this.cxSubFolder.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxSubFolder.Location = new System.Drawing.Point(224, 4);
            this.cxSubFolder.Margin = new System.Windows.Forms.Padding(0);
            this.cxSubFolder.Name = "cxSubFolder";
            this.cxSubFolder.Size = new System.Drawing.Size(102, 19);
            this.cxSubFolder.TabIndex = 1;
            this.cxSubFolder.Text = "サブフォルダ含む";
            this.cxSubFolder.UseVisualStyleBackColor = true;
            this.cxSubFolder.CheckedChanged += new System.EventHandler(this.cxOther_CheckedChanged);
            // 
            // taWatchFile
            // 
            this.taWatchFile.Controls.Add(this.pgWatch);
            this.taWatchFile.Controls.Add(this.pgWatchItem);
            this.taWatchFile.Controls.Add(this.pgAction1);
            this.taWatchFile.Controls.Add(this.pgAction2);
            this.taWatchFile.Controls.Add(this.pgSettings);
            this.taWatchFile.Controls.Add(this.pgHelp);
            this.taWatchFile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.taWatchFile.ItemSize = new System.Drawing.Size(53, 18);
            this.taWatchFile.Location = new System.Drawing.Point(0, 0);
            this.taWatchFile.Name = "taWatchFile";
            this.taWatchFile.SelectedIndex = 0;
            this.taWatchFile.Size = new System.Drawing.Size(337, 231);
            this.taWatchFile.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.taWatchFile.TabIndex = 0;
            this.taWatchFile.SelectedIndexChanged += new System.EventHandler(this.taWatchFile_SelectedIndexChanged);
            this.taWatchFile.KeyUp += new System.Windows.Forms.KeyEventHandler(this.taTabPage_KeyUp);
            this.taWatchFile.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // pgWatch
            // 
            this.pgWatch.Controls.Add(this.laSubFolder);
            this.pgWatch.Controls.Add(this.btFolder);
            this.pgWatch.Controls.Add(this.btFile);
            this.pgWatch.Controls.Add(this.btLogPause);
            this.pgWatch.Controls.Add(this.btLogStop);
            this.pgWatch.Controls.Add(this.tbError);
            this.pgWatch.Controls.Add(this.rtError);
            this.pgWatch.Controls.Add(this.cmPath);
            this.pgWatch.Controls.Add(this.laName);
            this.pgWatch.Controls.Add(this.laPath);
            this.pgWatch.Controls.Add(this.laWatch);
            this.pgWatch.Controls.Add(this.btClearLog);
            this.pgWatch.Controls.Add(this.tbName);
            this.pgWatch.Controls.Add(this.btWatch);
            this.pgWatch.Controls.Add(this.rtLog);
            this.pgWatch.Controls.Add(this.cxSubFolder);
            this.pgWatch.Controls.Add(this.tbLog);
            this.pgWatch.Location = new System.Drawing.Point(4, 22);
            this.pgWatch.Name = "pgWatch";
            this.pgWatch.Padding = new System.Windows.Forms.Padding(3);
            this.pgWatch.Size = new System.Drawing.Size(329, 205);
            this.pgWatch.TabIndex = 0;
            this.pgWatch.Text = "監視";
            this.pgWatch.UseVisualStyleBackColor = true;
            this.pgWatch.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // laSubFolder
            // 
            this.laSubFolder.Location = new System.Drawing.Point(289, 4);
            this.laSubFolder.Name = "laSubFolder";
            this.laSubFolder.Size = new System.Drawing.Size(34, 19);
            this.laSubFolder.TabIndex = 14;
            this.laSubFolder.Click += new System.EventHandler(this.laSubFolder_Click);
            // 
            // btLogPause
            // 
            this.btLogPause.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btLogPause.ContextMenuStrip = this.oCtMenu;
            this.btLogPause.Location = new System.Drawing.Point(141, 182);
            this.btLogPause.Name = "btLogPause";
            this.btLogPause.Size = new System.Drawing.Size(65, 23);
            this.btLogPause.TabIndex = 10;
            this.btLogPause.Text = "休止";
            this.btLogPause.UseVisualStyleBackColor = true;
            this.btLogPause.Visible = false;
            this.btLogPause.Click += new System.EventHandler(this.btLogPause_Click);
            // 
            // btLogStop
            // 
            this.btLogStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btLogStop.ContextMenuStrip = this.oCtMenu;
            this.btLogStop.Location = new System.Drawing.Point(71, 182);
            this.btLogStop.Name = "btLogStop";
            this.btLogStop.Size = new System.Drawing.Size(65, 23);
            this.btLogStop.TabIndex = 9;
            this.btLogStop.Text = "表示停止";
            this.btLogStop.UseVisualStyleBackColor = true;
            this.btLogStop.Visible = false;
            this.btLogStop.Click += new System.EventHandler(this.btLogStop_Click);
            // 
            // tbError
            // 
            this.tbError.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tbError.BackColor = System.Drawing.Color.Lavender;
            this.tbError.ContextMenuStrip = this.oCtMenu;
            this.tbError.Location = new System.Drawing.Point(3, 77);
            this.tbError.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.tbError.Multiline = true;
            this.tbError.Name = "tbError";
            this.tbError.ReadOnly = true;
            this.tbError.Size = new System.Drawing.Size(322, 24);
            this.tbError.TabIndex = 6;
            this.tbError.TabStop = false;
            this.tbError.WordWrap = false;
            // 
            // rtError
            // 
            this.rtError.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.rtError.BackColor = System.Drawing.Color.Lavender;
            this.rtError.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtError.ContextMenuStrip = this.oCtMenu;
            this.rtError.DetectUrls = false;
            this.rtError.HideSelection = false;
            this.rtError.Location = new System.Drawing.Point(4, 78);
            this.rtError.Margin = new System.Windows.Forms.Padding(3, 3, 0, 0);
            this.rtError.Name = "rtError";
            this.rtError.ReadOnly = true;
            this.rtError.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.rtError.Size = new System.Drawing.Size(320, 22);
            this.rtError.TabIndex = 6;
            this.rtError.Text = "";
            this.rtError.WordWrap = false;
            // 
            // cmPath
            // 
            this.cmPath.AllowDrop = true;
            this.cmPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cmPath.ContextMenuStrip = this.oCtMenu;
            this.cmPath.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cmPath.DropDownHeight = 318;
            this.cmPath.FormattingEnabled = true;
            this.cmPath.IntegralHeight = false;
            this.cmPath.Location = new System.Drawing.Point(40, 24);
            this.cmPath.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.cmPath.MaxDropDownItems = 20;
            this.cmPath.Name = "cmPath";
            this.cmPath.Size = new System.Drawing.Size(285, 24);
            this.cmPath.TabIndex = 3;
            this.ttGeneral.SetToolTip(this.cmPath, "監視するフォルダのパスを入力します。\r\nファイルやフォルダをドラッグ＆ドロップもできます。" +
        "\r\n右端の v をクリックして履歴からも呼び出せます。\r\n[ファイル] や [フォルダ] で既存の選択もできます。");
            this.cmPath.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cmPath_DrawItem);
            this.cmPath.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.cmPath_MeasureItem);
            this.cmPath.SelectedIndexChanged += new System.EventHandler(this.cmPath_SelectedIndexChanged);
            this.cmPath.SizeChanged += new System.EventHandler(this.cmPath_SizeChanged);
            this.cmPath.DragDrop += new System.Windows.Forms.DragEventHandler(this.cmPath_DragDrop);
            this.cmPath.DragEnter += new System.Windows.Forms.DragEventHandler(this.FolderFileDragEnter);
            this.cmPath.DragLeave += new System.EventHandler(this.FolderFileDragLeave);
            // 
            // laName
            // 
            this.laName.Location = new System.Drawing.Point(4, 51);
            this.laName.Name = "laName";
            this.laName.Size = new System.Drawing.Size(33, 23);
            this.laName.TabIndex = 4;
            this.laName.Text = csNotRegexMark;
            this.laName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.laName.Click += new System.EventHandler(this.laName_Click);
            this.laName.DoubleClick += new System.EventHandler(this.laName_DoubleClick);
            this.laName.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // laPath
            // 
            this.laPath.Location = new System.Drawing.Point(4, 24);
            this.laPath.Name = "laPath";
            this.laPath.Size = new System.Drawing.Size(33, 23);
            this.laPath.TabIndex = 2;
            this.laPath.Text = "パス";
            this.laPath.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.laPath.Click += new System.EventHandler(this.laPath_Click);
            this.laPath.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // rtLog
            // 
            this.rtLog.BackColor = System.Drawing.Color.WhiteSmoke;
            this.rtLog.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtLog.ContextMenuStrip = this.oCtMenu;
            this.rtLog.DetectUrls = false;
            this.rtLog.HideSelection = false;
            this.rtLog.Location = new System.Drawing.Point(4, 104);
            this.rtLog.Margin = new System.Windows.Forms.Padding(3, 2, 0, 0);
            this.rtLog.Name = "rtLog";
            this.rtLog.ReadOnly = true;
            this.rtLog.Size = new System.Drawing.Size(320, 74);
            this.rtLog.TabIndex = 7;
            this.rtLog.Text = "";
            this.rtLog.WordWrap = false;
            this.rtLog.DoubleClick += new System.EventHandler(this.rtLog_DoubleClick);
            // 
            // tbLog
            // 
            this.tbLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tbLog.BackColor = System.Drawing.SystemColors.Window;
            this.tbLog.ContextMenuStrip = this.oCtMenu;
            this.tbLog.Location = new System.Drawing.Point(3, 103);
            this.tbLog.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.tbLog.Multiline = true;
            this.tbLog.Name = "tbLog";
            this.tbLog.ReadOnly = true;
            this.tbLog.Size = new System.Drawing.Size(322, 76);
            this.tbLog.TabIndex = 7;
            this.tbLog.TabStop = false;
            this.ttGeneral.SetToolTip(this.tbLog, "監視対象のファイル名、フォルダ名を入力します。\r\n? や * のワイルドカードも使用できます。\r\n*.*" +
        " や空白にすると全てを対象にします。\r\nドラッグ＆ドロップでの指定もできます。\r\n［ファイル］でダイアログか" +
        "らの選択もできます。");
            this.tbLog.WordWrap = false;
            // 
            // pgWatchItem
            // 
            this.pgWatchItem.Controls.Add(this.laWatchItem);
            this.pgWatchItem.Controls.Add(this.cxEach);
            this.pgWatchItem.Controls.Add(this.btNormalSettings);
            this.pgWatchItem.Controls.Add(this.grWatchItem);
            this.pgWatchItem.Location = new System.Drawing.Point(4, 22);
            this.pgWatchItem.Name = "pgWatchItem";
            this.pgWatchItem.Padding = new System.Windows.Forms.Padding(3);
            this.pgWatchItem.Size = new System.Drawing.Size(329, 205);
            this.pgWatchItem.TabIndex = 1;
            this.pgWatchItem.Text = "項目";
            this.pgWatchItem.UseVisualStyleBackColor = true;
            this.pgWatchItem.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // laWatchItem
            // 
            this.laWatchItem.AutoSize = true;
            this.laWatchItem.Location = new System.Drawing.Point(5, 5);
            this.laWatchItem.Name = "laWatchItem";
            this.laWatchItem.Size = new System.Drawing.Size(124, 15);
            this.laWatchItem.TabIndex = 0;
            this.laWatchItem.Text = "監視項目を設定します。";
            this.laWatchItem.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // cxEach
            // 
            this.cxEach.AutoSize = true;
            this.cxEach.Checked = true;
            this.cxEach.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxEach.Location = new System.Drawing.Point(155, 23);
            this.cxEach.Name = "cxEach";
            this.cxEach.Size = new System.Drawing.Size(83, 19);
            this.cxEach.TabIndex = 1;
            this.cxEach.Text = "個別に検出";
            this.ttGeneral.SetToolTip(this.cxEach, "より詳細に検出・記録させます。");
            this.cxEach.UseVisualStyleBackColor = true;
            this.cxEach.CheckedChanged += new System.EventHandler(this.cxOther_CheckedChanged);
            // 
            // btNormalSettings
            // 
            this.btNormalSettings.Location = new System.Drawing.Point(257, 19);
            this.btNormalSettings.Name = "btNormalSettings";
            this.btNormalSettings.Size = new System.Drawing.Size(65, 23);
            this.btNormalSettings.TabIndex = 2;
            this.btNormalSettings.Text = "通常設定";
            this.btNormalSettings.UseVisualStyleBackColor = true;
            this.btNormalSettings.Click += new System.EventHandler(this.btNormalSettings_Click);
            // 
            // grWatchItem
            // 
            this.grWatchItem.Controls.Add(this.laLineH);
            this.grWatchItem.Controls.Add(this.laLineV);
            this.grWatchItem.Controls.Add(this.cmQualify);
            this.grWatchItem.Controls.Add(this.laQualify);
            this.grWatchItem.Controls.Add(this.cxDirRename);
            this.grWatchItem.Controls.Add(this.cxDirDelete);
            this.grWatchItem.Controls.Add(this.cxDirCreate);
            this.grWatchItem.Controls.Add(this.cxFileRename);
            this.grWatchItem.Controls.Add(this.cxFileDelete);
            this.grWatchItem.Controls.Add(this.cxFileCreate);
            this.grWatchItem.Controls.Add(this.btSetAll);
            this.grWatchItem.Controls.Add(this.cxAttributes);
            this.grWatchItem.Controls.Add(this.cxCreationTime);
            this.grWatchItem.Controls.Add(this.cxSize);
            this.grWatchItem.Controls.Add(this.cxDirectoryName);
            this.grWatchItem.Controls.Add(this.cxSecurity);
            this.grWatchItem.Controls.Add(this.cxFileName);
            this.grWatchItem.Controls.Add(this.cxLastWrite);
            this.grWatchItem.Controls.Add(this.cxLastAccess);
            this.grWatchItem.Location = new System.Drawing.Point(8, 41);
            this.grWatchItem.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.grWatchItem.Name = "grWatchItem";
            this.grWatchItem.Size = new System.Drawing.Size(313, 158);
            this.grWatchItem.TabIndex = 3;
            this.grWatchItem.TabStop = false;
            this.grWatchItem.Text = "監視項目";
            // 
            // laLineH
            // 
            this.laLineH.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.laLineH.Location = new System.Drawing.Point(205, 136);
            this.laLineH.Name = "laLineH";
            this.laLineH.Size = new System.Drawing.Size(7, 1);
            this.laLineH.TabIndex = 18;
            this.laLineH.Paint += new System.Windows.Forms.PaintEventHandler(this.laLinePaint);
            // 
            // laLineV
            // 
            this.laLineV.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.laLineV.Location = new System.Drawing.Point(212, 20);
            this.laLineV.Margin = new System.Windows.Forms.Padding(0);
            this.laLineV.Name = "laLineV";
            this.laLineV.Size = new System.Drawing.Size(1, 125);
            this.laLineV.TabIndex = 17;
            this.laLineV.Paint += new System.Windows.Forms.PaintEventHandler(this.laLinePaint);
            // 
            // cmQualify
            // 
            this.cmQualify.DropDownHeight = 318;
            this.cmQualify.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmQualify.FormattingEnabled = true;
            this.cmQualify.IntegralHeight = false;
            this.cmQualify.Items.AddRange(new object[] {
            "限定しない",
            "ファイルに限定",
            "フォルダに限定"});
            this.cmQualify.Location = new System.Drawing.Point(107, 126);
            this.cmQualify.MaxDropDownItems = 20;
            this.cmQualify.Name = "cmQualify";
            this.cmQualify.Size = new System.Drawing.Size(95, 23);
            this.cmQualify.TabIndex = 9;
            this.ttGeneral.SetToolTip(this.cmQualify, "限定するとアクセスできないものは除外されます。");
            this.cmQualify.SelectedIndexChanged += new System.EventHandler(this.cmQualify_SelectedIndexChanged);
            // 
            // laQualify
            // 
            this.laQualify.AutoSize = true;
            this.laQualify.Location = new System.Drawing.Point(105, 110);
            this.laQualify.Name = "laQualify";
            this.laQualify.Size = new System.Drawing.Size(77, 15);
            this.laQualify.TabIndex = 8;
            this.laQualify.Text = "属性等の対象";
            // 
            // cxDirRename
            // 
            this.cxDirRename.AutoSize = true;
            this.cxDirRename.Checked = true;
            this.cxDirRename.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxDirRename.Location = new System.Drawing.Point(119, 84);
            this.cxDirRename.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.cxDirRename.Name = "cxDirRename";
            this.cxDirRename.Size = new System.Drawing.Size(74, 19);
            this.cxDirRename.TabIndex = 7;
            this.cxDirRename.Text = "名前変更";
            this.cxDirRename.UseVisualStyleBackColor = true;
            this.cxDirRename.CheckedChanged += new System.EventHandler(this.cxDirectory_CheckedChanged);
            // 
            // cxDirDelete
            // 
            this.cxDirDelete.AutoSize = true;
            this.cxDirDelete.Checked = true;
            this.cxDirDelete.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxDirDelete.Location = new System.Drawing.Point(119, 62);
            this.cxDirDelete.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.cxDirDelete.Name = "cxDirDelete";
            this.cxDirDelete.Size = new System.Drawing.Size(50, 19);
            this.cxDirDelete.TabIndex = 6;
            this.cxDirDelete.Text = "削除";
            this.cxDirDelete.UseVisualStyleBackColor = true;
            this.cxDirDelete.CheckedChanged += new System.EventHandler(this.cxDirectory_CheckedChanged);
            // 
            // cxDirCreate
            // 
            this.cxDirCreate.AutoSize = true;
            this.cxDirCreate.Checked = true;
            this.cxDirCreate.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxDirCreate.Location = new System.Drawing.Point(119, 40);
            this.cxDirCreate.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.cxDirCreate.Name = "cxDirCreate";
            this.cxDirCreate.Size = new System.Drawing.Size(50, 19);
            this.cxDirCreate.TabIndex = 5;
            this.cxDirCreate.Text = "作成";
            this.cxDirCreate.UseVisualStyleBackColor = true;
            this.cxDirCreate.CheckedChanged += new System.EventHandler(this.cxDirectory_CheckedChanged);
            // 
            // cxFileRename
            // 
            this.cxFileRename.AutoSize = true;
            this.cxFileRename.Checked = true;
            this.cxFileRename.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxFileRename.Location = new System.Drawing.Point(26, 85);
            this.cxFileRename.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.cxFileRename.Name = "cxFileRename";
            this.cxFileRename.Size = new System.Drawing.Size(74, 19);
            this.cxFileRename.TabIndex = 3;
            this.cxFileRename.Text = "名前変更";
            this.cxFileRename.UseVisualStyleBackColor = true;
            this.cxFileRename.CheckedChanged += new System.EventHandler(this.cxFile_CheckedChanged);
            // 
            // cxFileDelete
            // 
            this.cxFileDelete.AutoSize = true;
            this.cxFileDelete.Checked = true;
            this.cxFileDelete.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxFileDelete.Location = new System.Drawing.Point(26, 63);
            this.cxFileDelete.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.cxFileDelete.Name = "cxFileDelete";
            this.cxFileDelete.Size = new System.Drawing.Size(50, 19);
            this.cxFileDelete.TabIndex = 2;
            this.cxFileDelete.Text = "削除";
            this.cxFileDelete.UseVisualStyleBackColor = true;
            this.cxFileDelete.CheckedChanged += new System.EventHandler(this.cxFile_CheckedChanged);
            // 
            // cxFileCreate
            // 
            this.cxFileCreate.AutoSize = true;
            this.cxFileCreate.Checked = true;
            this.cxFileCreate.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxFileCreate.Location = new System.Drawing.Point(26, 41);
            this.cxFileCreate.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.cxFileCreate.Name = "cxFileCreate";
            this.cxFileCreate.Size = new System.Drawing.Size(50, 19);
            this.cxFileCreate.TabIndex = 1;
            this.cxFileCreate.Text = "作成";
            this.cxFileCreate.UseVisualStyleBackColor = true;
            this.cxFileCreate.CheckedChanged += new System.EventHandler(this.cxFile_CheckedChanged);
            // 
            // btSetAll
            // 
            this.btSetAll.Location = new System.Drawing.Point(13, 117);
            this.btSetAll.Name = "btSetAll";
            this.btSetAll.Size = new System.Drawing.Size(65, 23);
            this.btSetAll.TabIndex = 16;
            this.btSetAll.Text = "全非設定";
            this.btSetAll.UseVisualStyleBackColor = true;
            this.btSetAll.Click += new System.EventHandler(this.btSetAll_Click);
            // 
            // cxAttributes
            // 
            this.cxAttributes.AutoSize = true;
            this.cxAttributes.Checked = true;
            this.cxAttributes.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxAttributes.Location = new System.Drawing.Point(218, 18);
            this.cxAttributes.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.cxAttributes.Name = "cxAttributes";
            this.cxAttributes.Size = new System.Drawing.Size(50, 19);
            this.cxAttributes.TabIndex = 10;
            this.cxAttributes.Text = "属性";
            this.cxAttributes.UseVisualStyleBackColor = true;
            this.cxAttributes.CheckedChanged += new System.EventHandler(this.cxOther_CheckedChanged);
            // 
            // cxCreationTime
            // 
            this.cxCreationTime.AutoSize = true;
            this.cxCreationTime.Checked = true;
            this.cxCreationTime.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxCreationTime.Location = new System.Drawing.Point(218, 106);
            this.cxCreationTime.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.cxCreationTime.Name = "cxCreationTime";
            this.cxCreationTime.Size = new System.Drawing.Size(74, 19);
            this.cxCreationTime.TabIndex = 14;
            this.cxCreationTime.Text = "作成日時";
            this.cxCreationTime.UseVisualStyleBackColor = true;
            this.cxCreationTime.CheckedChanged += new System.EventHandler(this.cxOther_CheckedChanged);
            // 
            // cxSize
            // 
            this.cxSize.AutoSize = true;
            this.cxSize.Checked = true;
            this.cxSize.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxSize.Location = new System.Drawing.Point(218, 40);
            this.cxSize.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.cxSize.Name = "cxSize";
            this.cxSize.Size = new System.Drawing.Size(55, 19);
            this.cxSize.TabIndex = 11;
            this.cxSize.Text = "サイズ";
            this.cxSize.UseVisualStyleBackColor = true;
            this.cxSize.CheckedChanged += new System.EventHandler(this.cxOther_CheckedChanged);
            // 
            // cxDirectoryName
            // 
            this.cxDirectoryName.AutoSize = true;
            this.cxDirectoryName.Checked = true;
            this.cxDirectoryName.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxDirectoryName.Location = new System.Drawing.Point(107, 18);
            this.cxDirectoryName.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.cxDirectoryName.Name = "cxDirectoryName";
            this.cxDirectoryName.Size = new System.Drawing.Size(61, 19);
            this.cxDirectoryName.TabIndex = 4;
            this.cxDirectoryName.Text = "フォルダ";
            this.cxDirectoryName.UseVisualStyleBackColor = true;
            this.cxDirectoryName.CheckedChanged += new System.EventHandler(this.cxDirectoryName_CheckedChanged);
            // 
            // cxSecurity
            // 
            this.cxSecurity.AutoSize = true;
            this.cxSecurity.Checked = true;
            this.cxSecurity.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxSecurity.Location = new System.Drawing.Point(218, 128);
            this.cxSecurity.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.cxSecurity.Name = "cxSecurity";
            this.cxSecurity.Size = new System.Drawing.Size(77, 19);
            this.cxSecurity.TabIndex = 15;
            this.cxSecurity.Text = "セキュリティ";
            this.cxSecurity.UseVisualStyleBackColor = true;
            this.cxSecurity.CheckedChanged += new System.EventHandler(this.cxOther_CheckedChanged);
            // 
            // cxFileName
            // 
            this.cxFileName.AutoSize = true;
            this.cxFileName.Checked = true;
            this.cxFileName.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxFileName.Location = new System.Drawing.Point(13, 19);
            this.cxFileName.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.cxFileName.Name = "cxFileName";
            this.cxFileName.Size = new System.Drawing.Size(60, 19);
            this.cxFileName.TabIndex = 0;
            this.cxFileName.Text = "ファイル";
            this.cxFileName.UseVisualStyleBackColor = true;
            this.cxFileName.CheckedChanged += new System.EventHandler(this.cxFileName_CheckedChanged);
            // 
            // cxLastWrite
            // 
            this.cxLastWrite.AutoSize = true;
            this.cxLastWrite.Checked = true;
            this.cxLastWrite.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxLastWrite.Location = new System.Drawing.Point(218, 62);
            this.cxLastWrite.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.cxLastWrite.Name = "cxLastWrite";
            this.cxLastWrite.Size = new System.Drawing.Size(74, 19);
            this.cxLastWrite.TabIndex = 12;
            this.cxLastWrite.Text = "書込日時";
            this.cxLastWrite.UseVisualStyleBackColor = true;
            this.cxLastWrite.CheckedChanged += new System.EventHandler(this.cxOther_CheckedChanged);
            // 
            // cxLastAccess
            // 
            this.cxLastAccess.AutoSize = true;
            this.cxLastAccess.Checked = true;
            this.cxLastAccess.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxLastAccess.Location = new System.Drawing.Point(218, 84);
            this.cxLastAccess.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.cxLastAccess.Name = "cxLastAccess";
            this.cxLastAccess.Size = new System.Drawing.Size(86, 19);
            this.cxLastAccess.TabIndex = 13;
            this.cxLastAccess.Text = "アクセス日時";
            this.cxLastAccess.UseVisualStyleBackColor = true;
            this.cxLastAccess.CheckedChanged += new System.EventHandler(this.cxOther_CheckedChanged);
            // 
            // pgAction1
            // 
            this.pgAction1.Controls.Add(this.cxReWatch);
            this.pgAction1.Controls.Add(this.cxPlaySound);
            this.pgAction1.Controls.Add(this.cxTopMost);
            this.pgAction1.Controls.Add(this.grRun);
            this.pgAction1.Controls.Add(this.cxIcon);
            this.pgAction1.Controls.Add(this.laAction1);
            this.pgAction1.Controls.Add(this.cxRaise);
            this.pgAction1.Controls.Add(this.cxNormal);
            this.pgAction1.Location = new System.Drawing.Point(4, 22);
            this.pgAction1.Name = "pgAction1";
            this.pgAction1.Padding = new System.Windows.Forms.Padding(3);
            this.pgAction1.Size = new System.Drawing.Size(329, 205);
            this.pgAction1.TabIndex = 4;
            this.pgAction1.Text = "動作1";
            this.pgAction1.UseVisualStyleBackColor = true;
            this.pgAction1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // cxReWatch
            // 
            this.cxReWatch.AutoSize = true;
            this.cxReWatch.ContextMenuStrip = this.oCtMenu;
            this.cxReWatch.Location = new System.Drawing.Point(172, 73);
            this.cxReWatch.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.cxReWatch.Name = "cxReWatch";
            this.cxReWatch.Size = new System.Drawing.Size(154, 19);
            this.cxReWatch.TabIndex = 6;
            this.cxReWatch.Text = "エラー時は監視開始し直す";
            this.ttGeneral.SetToolTip(this.cxReWatch, "監視を停止し、再度開始します。\r\n右クリックで専用メニューを表示します。");
            this.cxReWatch.UseVisualStyleBackColor = true;
            // 
            // cxPlaySound
            // 
            this.cxPlaySound.AutoSize = true;
            this.cxPlaySound.ContextMenuStrip = this.oCtMenu;
            this.cxPlaySound.Location = new System.Drawing.Point(18, 73);
            this.cxPlaySound.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.cxPlaySound.Name = "cxPlaySound";
            this.cxPlaySound.Size = new System.Drawing.Size(91, 19);
            this.cxPlaySound.TabIndex = 3;
            this.cxPlaySound.Text = "音で通知する";
            this.cxPlaySound.UseVisualStyleBackColor = true;
            this.cxPlaySound.CheckedChanged += new System.EventHandler(this.cxPlaySound_CheckedChanged);
            // 
            // cxTopMost
            // 
            this.cxTopMost.AutoSize = true;
            this.cxTopMost.Location = new System.Drawing.Point(172, 50);
            this.cxTopMost.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.cxTopMost.Name = "cxTopMost";
            this.cxTopMost.Size = new System.Drawing.Size(135, 19);
            this.cxTopMost.TabIndex = 5;
            this.cxTopMost.Text = "常に最前面に表示する";
            this.cxTopMost.UseVisualStyleBackColor = true;
            this.cxTopMost.CheckedChanged += new System.EventHandler(this.cxTopMost_CheckedChanged);
            // 
            // grRun
            // 
            this.grRun.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grRun.Controls.Add(this.laRunArg);
            this.grRun.Controls.Add(this.tbRunArg);
            this.grRun.Controls.Add(this.cxCmdMinimize);
            this.grRun.Controls.Add(this.laRunCmd);
            this.grRun.Controls.Add(this.cxRunCmd);
            this.grRun.Controls.Add(this.tbRunCmd);
            this.grRun.Location = new System.Drawing.Point(2, 103);
            this.grRun.Name = "grRun";
            this.grRun.Size = new System.Drawing.Size(324, 100);
            this.grRun.TabIndex = 7;
            this.grRun.TabStop = false;
            this.grRun.Text = "外部コマンド";
            this.ttGeneral.SetToolTip(this.grRun, "「起動する」有効時、コマンドは監視開始時に読み取ります。\r\n監視中は「起動する」を有効にした時に読み" +
        "取ります。");
            // 
            // cxCmdMinimize
            // 
            this.cxCmdMinimize.AutoSize = true;
            this.cxCmdMinimize.Location = new System.Drawing.Point(170, 20);
            this.cxCmdMinimize.Name = "cxCmdMinimize";
            this.cxCmdMinimize.Size = new System.Drawing.Size(114, 19);
            this.cxCmdMinimize.TabIndex = 1;
            this.cxCmdMinimize.Text = "表示を最小化する";
            this.cxCmdMinimize.UseVisualStyleBackColor = true;
            // 
            // laRunCmd
            // 
            this.laRunCmd.Location = new System.Drawing.Point(13, 45);
            this.laRunCmd.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.laRunCmd.Name = "laRunCmd";
            this.laRunCmd.Size = new System.Drawing.Size(41, 16);
            this.laRunCmd.TabIndex = 2;
            this.laRunCmd.Text = "コマンド";
            this.laRunCmd.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // cxRunCmd
            // 
            this.cxRunCmd.AutoCheck = false;
            this.cxRunCmd.AutoSize = true;
            this.cxRunCmd.Location = new System.Drawing.Point(16, 20);
            this.cxRunCmd.Name = "cxRunCmd";
            this.cxRunCmd.Size = new System.Drawing.Size(69, 19);
            this.cxRunCmd.TabIndex = 0;
            this.cxRunCmd.Text = "起動する";
            this.cxRunCmd.UseVisualStyleBackColor = true;
            this.cxRunCmd.Click += new System.EventHandler(this.cxRunCmd_Click);
            // 
            // tbRunCmd
            // 
            this.tbRunCmd.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tbRunCmd.ContextMenuStrip = this.oCtMenu;
            this.tbRunCmd.Location = new System.Drawing.Point(57, 42);
            this.tbRunCmd.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.tbRunCmd.Name = "tbRunCmd";
            this.tbRunCmd.Size = new System.Drawing.Size(262, 23);
            this.tbRunCmd.TabIndex = 3;
            // 
            // cxIcon
            // 
            this.cxIcon.AutoSize = true;
            this.cxIcon.Checked = true;
            this.cxIcon.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxIcon.Location = new System.Drawing.Point(18, 50);
            this.cxIcon.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.cxIcon.Name = "cxIcon";
            this.cxIcon.Size = new System.Drawing.Size(121, 19);
            this.cxIcon.TabIndex = 2;
            this.cxIcon.Text = "アイコンを変化させる";
            this.cxIcon.UseVisualStyleBackColor = true;
            this.cxIcon.CheckedChanged += new System.EventHandler(this.cxIcon_CheckedChanged);
            this.cxIcon.MouseHover += new System.EventHandler(this.cxIcon_MouseHover);
            // 
            // laAction1
            // 
            this.laAction1.AutoSize = true;
            this.laAction1.Location = new System.Drawing.Point(5, 5);
            this.laAction1.Name = "laAction1";
            this.laAction1.Size = new System.Drawing.Size(202, 15);
            this.laAction1.TabIndex = 0;
            this.laAction1.Text = "変化/エラー検出時の動作を設定します。";
            this.laAction1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // cxRaise
            // 
            this.cxRaise.AutoSize = true;
            this.cxRaise.Location = new System.Drawing.Point(172, 27);
            this.cxRaise.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.cxRaise.Name = "cxRaise";
            this.cxRaise.Size = new System.Drawing.Size(114, 19);
            this.cxRaise.TabIndex = 4;
            this.cxRaise.Text = "最前面に表示する";
            this.cxRaise.UseVisualStyleBackColor = true;
            this.cxRaise.CheckedChanged += new System.EventHandler(this.cxRaise_CheckedChanged);
            // 
            // cxNormal
            // 
            this.cxNormal.AutoSize = true;
            this.cxNormal.Checked = true;
            this.cxNormal.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxNormal.Location = new System.Drawing.Point(18, 27);
            this.cxNormal.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.cxNormal.Name = "cxNormal";
            this.cxNormal.Size = new System.Drawing.Size(105, 19);
            this.cxNormal.TabIndex = 1;
            this.cxNormal.Text = "最小化時に戻す";
            this.cxNormal.UseVisualStyleBackColor = true;
            this.cxNormal.CheckedChanged += new System.EventHandler(this.cxNormal_CheckedChanged);
            // 
            // pgAction2
            // 
            this.pgAction2.Controls.Add(this.tbMailFrom);
            this.pgAction2.Controls.Add(this.laMailFrom);
            this.pgAction2.Controls.Add(this.tbPort);
            this.pgAction2.Controls.Add(this.tbMailTo);
            this.pgAction2.Controls.Add(this.laSmtpServer);
            this.pgAction2.Controls.Add(this.laAction2);
            this.pgAction2.Controls.Add(this.laMailTo);
            this.pgAction2.Controls.Add(this.laPort);
            this.pgAction2.Controls.Add(this.tbSmtpServer);
            this.pgAction2.Controls.Add(this.tbPassword);
            this.pgAction2.Controls.Add(this.cxSendMail);
            this.pgAction2.Controls.Add(this.tbUser);
            this.pgAction2.Controls.Add(this.laPassword);
            this.pgAction2.Controls.Add(this.laUser);
            this.pgAction2.Controls.Add(this.cxUseTls);
            this.pgAction2.Controls.Add(this.grCredential);
            this.pgAction2.Location = new System.Drawing.Point(4, 22);
            this.pgAction2.Name = "pgAction2";
            this.pgAction2.Size = new System.Drawing.Size(329, 205);
            this.pgAction2.TabIndex = 5;
            this.pgAction2.Text = "動作2";
            this.pgAction2.UseVisualStyleBackColor = true;
            this.pgAction2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // tbMailFrom
            // 
            this.tbMailFrom.ContextMenuStrip = this.oCtMenu;
            this.tbMailFrom.Location = new System.Drawing.Point(76, 154);
            this.tbMailFrom.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.tbMailFrom.Name = "tbMailFrom";
            this.tbMailFrom.Size = new System.Drawing.Size(248, 23);
            this.tbMailFrom.TabIndex = 13;
            this.ttGeneral.SetToolTip(this.tbMailFrom, "指定がない場合、WatchFile が値を割り当てます。\r\nなお、SMTP サーバによっては、期待する値で" +
        "ない場合\r\nエラーとすることがあるため指定することを強く勧めます。");
            // 
            // laMailFrom
            // 
            this.laMailFrom.Location = new System.Drawing.Point(2, 157);
            this.laMailFrom.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.laMailFrom.Name = "laMailFrom";
            this.laMailFrom.Size = new System.Drawing.Size(73, 15);
            this.laMailFrom.TabIndex = 12;
            this.laMailFrom.Text = "差出人";
            this.laMailFrom.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // tbPort
            // 
            this.tbPort.Location = new System.Drawing.Point(276, 19);
            this.tbPort.Name = "tbPort";
            this.tbPort.Size = new System.Drawing.Size(48, 23);
            this.tbPort.TabIndex = 4;
            this.tbPort.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.ttGeneral.SetToolTip(this.tbPort, "空白にすると既定値になります。");
            this.tbPort.Enter += new System.EventHandler(this.tbPort_Enter);
            this.tbPort.Leave += new System.EventHandler(this.tbPort_Leave);
            // 
            // tbMailTo
            // 
            this.tbMailTo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tbMailTo.ContextMenuStrip = this.oCtMenu;
            this.tbMailTo.Location = new System.Drawing.Point(76, 179);
            this.tbMailTo.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.tbMailTo.Name = "tbMailTo";
            this.tbMailTo.Size = new System.Drawing.Size(248, 23);
            this.tbMailTo.TabIndex = 15;
            this.ttGeneral.SetToolTip(this.tbMailTo, "送信先が複数の場合は ,（カンマ）で区切ります。\r\n;（セミコロン）以降は Bcc で配信します。");
            // 
            // laSmtpServer
            // 
            this.laSmtpServer.Location = new System.Drawing.Point(2, 47);
            this.laSmtpServer.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.laSmtpServer.Name = "laSmtpServer";
            this.laSmtpServer.Size = new System.Drawing.Size(73, 15);
            this.laSmtpServer.TabIndex = 5;
            this.laSmtpServer.Text = "SMTPサーバ";
            this.laSmtpServer.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // laAction2
            // 
            this.laAction2.AutoSize = true;
            this.laAction2.Location = new System.Drawing.Point(5, 5);
            this.laAction2.Name = "laAction2";
            this.laAction2.Size = new System.Drawing.Size(202, 15);
            this.laAction2.TabIndex = 0;
            this.laAction2.Text = "変化/エラー検出時の動作を設定します。";
            this.ttGeneral.SetToolTip(this.laAction2, "「メールする」有効時、設定は監視開始時に読み取ります。\r\n監視中は「メールする」を有効にした時に読" +
        "み取ります。\r\n「メールする」を無効にしても処理中のメールは中止しません。");
            this.laAction2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // laMailTo
            // 
            this.laMailTo.Location = new System.Drawing.Point(2, 182);
            this.laMailTo.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.laMailTo.Name = "laMailTo";
            this.laMailTo.Size = new System.Drawing.Size(73, 15);
            this.laMailTo.TabIndex = 14;
            this.laMailTo.Text = "送信先";
            this.laMailTo.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // laPort
            // 
            this.laPort.AutoSize = true;
            this.laPort.Location = new System.Drawing.Point(215, 24);
            this.laPort.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.laPort.Name = "laPort";
            this.laPort.Size = new System.Drawing.Size(59, 15);
            this.laPort.TabIndex = 3;
            this.laPort.Text = "ポート番号";
            // 
            // tbSmtpServer
            // 
            this.tbSmtpServer.ContextMenuStrip = this.oCtMenu;
            this.tbSmtpServer.Location = new System.Drawing.Point(76, 44);
            this.tbSmtpServer.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.tbSmtpServer.Name = "tbSmtpServer";
            this.tbSmtpServer.Size = new System.Drawing.Size(248, 23);
            this.tbSmtpServer.TabIndex = 6;
            // 
            // tbPassword
            // 
            this.tbPassword.ContextMenuStrip = this.oCtMenu;
            this.tbPassword.Location = new System.Drawing.Point(76, 129);
            this.tbPassword.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(248, 23);
            this.tbPassword.TabIndex = 11;
            this.tbPassword.TextChanged += new System.EventHandler(this.tbPassword_TextChanged);
            // 
            // cxSendMail
            // 
            this.cxSendMail.AutoCheck = false;
            this.cxSendMail.AutoSize = true;
            this.cxSendMail.ContextMenuStrip = this.oCtMenu;
            this.cxSendMail.Location = new System.Drawing.Point(10, 23);
            this.cxSendMail.Name = "cxSendMail";
            this.cxSendMail.Size = new System.Drawing.Size(73, 19);
            this.cxSendMail.TabIndex = 1;
            this.cxSendMail.Text = "メールする";
            this.cxSendMail.UseVisualStyleBackColor = true;
            this.cxSendMail.Click += new System.EventHandler(this.cxSendMail_Click);
            // 
            // tbUser
            // 
            this.tbUser.ContextMenuStrip = this.oCtMenu;
            this.tbUser.Location = new System.Drawing.Point(76, 104);
            this.tbUser.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.tbUser.Name = "tbUser";
            this.tbUser.Size = new System.Drawing.Size(248, 23);
            this.tbUser.TabIndex = 9;
            // 
            // laPassword
            // 
            this.laPassword.Location = new System.Drawing.Point(2, 132);
            this.laPassword.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.laPassword.Name = "laPassword";
            this.laPassword.Size = new System.Drawing.Size(73, 15);
            this.laPassword.TabIndex = 10;
            this.laPassword.Text = "パスワード";
            this.laPassword.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // laUser
            // 
            this.laUser.Location = new System.Drawing.Point(2, 107);
            this.laUser.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.laUser.Name = "laUser";
            this.laUser.Size = new System.Drawing.Size(73, 15);
            this.laUser.TabIndex = 8;
            this.laUser.Text = "ユーザ";
            this.laUser.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // cxUseTls
            // 
            this.cxUseTls.AutoSize = true;
            this.cxUseTls.Checked = true;
            this.cxUseTls.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxUseTls.Location = new System.Drawing.Point(100, 23);
            this.cxUseTls.Name = "cxUseTls";
            this.cxUseTls.Size = new System.Drawing.Size(101, 19);
            this.cxUseTls.TabIndex = 2;
            this.cxUseTls.Text = "TLSを使用する";
            this.cxUseTls.UseVisualStyleBackColor = true;
            this.cxUseTls.CheckedChanged += new System.EventHandler(this.cxUseTls_CheckedChanged);
            // 
            // grCredential
            // 
            this.grCredential.Controls.Add(this.rbUserPass);
            this.grCredential.Controls.Add(this.rbSystem);
            this.grCredential.Controls.Add(this.rbAnonymous);
            this.grCredential.Location = new System.Drawing.Point(5, 65);
            this.grCredential.Name = "grCredential";
            this.grCredential.Size = new System.Drawing.Size(319, 37);
            this.grCredential.TabIndex = 7;
            this.grCredential.TabStop = false;
            this.grCredential.Text = "認証方式";
            // 
            // rbUserPass
            // 
            this.rbUserPass.AutoSize = true;
            this.rbUserPass.Checked = true;
            this.rbUserPass.Location = new System.Drawing.Point(15, 15);
            this.rbUserPass.Name = "rbUserPass";
            this.rbUserPass.Size = new System.Drawing.Size(107, 19);
            this.rbUserPass.TabIndex = 0;
            this.rbUserPass.TabStop = true;
            this.rbUserPass.Text = "ユーザ・パスワード";
            this.rbUserPass.UseVisualStyleBackColor = true;
            this.rbUserPass.CheckedChanged += new System.EventHandler(this.rbUserPass_CheckedChanged);
            // 
            // rbSystem
            // 
            this.rbSystem.AutoSize = true;
            this.rbSystem.Location = new System.Drawing.Point(134, 15);
            this.rbSystem.Name = "rbSystem";
            this.rbSystem.Size = new System.Drawing.Size(87, 19);
            this.rbSystem.TabIndex = 1;
            this.rbSystem.Text = "システム資格";
            this.rbSystem.UseVisualStyleBackColor = true;
            // 
            // rbAnonymous
            // 
            this.rbAnonymous.AutoSize = true;
            this.rbAnonymous.Location = new System.Drawing.Point(233, 15);
            this.rbAnonymous.Name = "rbAnonymous";
            this.rbAnonymous.Size = new System.Drawing.Size(78, 19);
            this.rbAnonymous.TabIndex = 2;
            this.rbAnonymous.Text = "匿名(なし)";
            this.rbAnonymous.UseVisualStyleBackColor = true;
            // 
            // pgSettings
            // 
            this.pgSettings.Controls.Add(this.laLineCmd);
            this.pgSettings.Controls.Add(this.cmBufferSize);
            this.pgSettings.Controls.Add(this.laBufferSizeUnit);
            this.pgSettings.Controls.Add(this.cxClear);
            this.pgSettings.Controls.Add(this.cxAbsPath);
            this.pgSettings.Controls.Add(this.laSetting);
            this.pgSettings.Controls.Add(this.cxColor);
            this.pgSettings.Controls.Add(this.btLogFile);
            this.pgSettings.Controls.Add(this.ndBufferSize);
            this.pgSettings.Controls.Add(this.laBufferSize);
            this.pgSettings.Controls.Add(this.cxVertical);
            this.pgSettings.Controls.Add(this.tbLogFile);
            this.pgSettings.Controls.Add(this.cxWordWrap);
            this.pgSettings.Controls.Add(this.cxToolTip);
            this.pgSettings.Controls.Add(this.cxRemoveOld);
            this.pgSettings.Controls.Add(this.cxLogFile);
            this.pgSettings.Controls.Add(this.cxWriteDetect);
            this.pgSettings.Controls.Add(this.cxSummary);
            this.pgSettings.Location = new System.Drawing.Point(4, 22);
            this.pgSettings.Name = "pgSettings";
            this.pgSettings.Size = new System.Drawing.Size(329, 205);
            this.pgSettings.TabIndex = 6;
            this.pgSettings.Text = "設定";
            this.pgSettings.UseVisualStyleBackColor = true;
            this.pgSettings.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // laLineCmd
            // 
            this.laLineCmd.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.laLineCmd.Location = new System.Drawing.Point(22, 130);
            this.laLineCmd.Name = "laLineCmd";
            this.laLineCmd.Size = new System.Drawing.Size(1, 10);
            this.laLineCmd.TabIndex = 17;
            // 
            // cmBufferSize
            // 
            this.cmBufferSize.DropDownHeight = 318;
            this.cmBufferSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmBufferSize.FormattingEnabled = true;
            this.cmBufferSize.IntegralHeight = false;
            this.cmBufferSize.Location = new System.Drawing.Point(117, 172);
            this.cmBufferSize.MaxDropDownItems = 20;
            this.cmBufferSize.Name = "cmBufferSize";
            this.cmBufferSize.Size = new System.Drawing.Size(108, 23);
            this.cmBufferSize.TabIndex = 14;
            this.cmBufferSize.SelectedIndexChanged += new System.EventHandler(this.cmBufferSize_SelectedIndexChanged);
            // 
            // laBufferSizeUnit
            // 
            this.laBufferSizeUnit.AutoSize = true;
            this.laBufferSizeUnit.Location = new System.Drawing.Point(298, 176);
            this.laBufferSizeUnit.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.laBufferSizeUnit.Name = "laBufferSizeUnit";
            this.laBufferSizeUnit.Size = new System.Drawing.Size(23, 15);
            this.laBufferSizeUnit.TabIndex = 16;
            this.laBufferSizeUnit.Text = "KB";
            // 
            // cxClear
            // 
            this.cxClear.AutoSize = true;
            this.cxClear.Checked = true;
            this.cxClear.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxClear.Location = new System.Drawing.Point(174, 27);
            this.cxClear.Margin = new System.Windows.Forms.Padding(3, 0, 3, 1);
            this.cxClear.Name = "cxClear";
            this.cxClear.Size = new System.Drawing.Size(143, 19);
            this.cxClear.TabIndex = 8;
            this.cxClear.Text = "監視開始時に記録消去";
            this.cxClear.UseVisualStyleBackColor = true;
            this.cxClear.CheckedChanged += new System.EventHandler(this.cxClear_CheckedChanged);
            // 
            // cxAbsPath
            // 
            this.cxAbsPath.AutoSize = true;
            this.cxAbsPath.Location = new System.Drawing.Point(16, 49);
            this.cxAbsPath.Margin = new System.Windows.Forms.Padding(3, 0, 3, 1);
            this.cxAbsPath.Name = "cxAbsPath";
            this.cxAbsPath.Size = new System.Drawing.Size(122, 19);
            this.cxAbsPath.TabIndex = 2;
            this.cxAbsPath.Text = "絶対パスで記入する";
            this.cxAbsPath.UseVisualStyleBackColor = true;
            // 
            // laSetting
            // 
            this.laSetting.AutoSize = true;
            this.laSetting.Location = new System.Drawing.Point(5, 5);
            this.laSetting.Name = "laSetting";
            this.laSetting.Size = new System.Drawing.Size(135, 15);
            this.laSetting.TabIndex = 0;
            this.laSetting.Text = "その他について設定します。";
            this.laSetting.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // cxColor
            // 
            this.cxColor.AutoCheck = false;
            this.cxColor.AutoSize = true;
            this.cxColor.Checked = true;
            this.cxColor.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxColor.Location = new System.Drawing.Point(174, 49);
            this.cxColor.Margin = new System.Windows.Forms.Padding(3, 0, 3, 1);
            this.cxColor.Name = "cxColor";
            this.cxColor.Size = new System.Drawing.Size(79, 19);
            this.cxColor.TabIndex = 9;
            this.cxColor.Text = "色分けする";
            this.ttGeneral.SetToolTip(this.cxColor, "このチェック・ボックスには 3つの状態があります。\r\n中間状態では、記録を色分けします。\r\nチェック" +
        "状態では、サマリも色分けします。");
            this.cxColor.UseVisualStyleBackColor = true;
            this.cxColor.Click += new System.EventHandler(this.cxColor_Click);
            // 
            // btLogFile
            // 
            this.btLogFile.Location = new System.Drawing.Point(15, 138);
            this.btLogFile.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.btLogFile.Name = "btLogFile";
            this.btLogFile.Size = new System.Drawing.Size(49, 22);
            this.btLogFile.TabIndex = 6;
            this.btLogFile.Text = "ファイル";
            this.ttGeneral.SetToolTip(this.btLogFile, "「ファイルに記録する」記録先を選択する\r\nダイアログを表示します。");
            this.btLogFile.UseVisualStyleBackColor = true;
            this.btLogFile.Click += new System.EventHandler(this.btLogFile_Click);
            // 
            // ndBufferSize
            // 
            this.ndBufferSize.Increment = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.ndBufferSize.Location = new System.Drawing.Point(231, 172);
            this.ndBufferSize.Maximum = new decimal(new int[] {
            1024,
            0,
            0,
            0});
            this.ndBufferSize.Minimum = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.ndBufferSize.Name = "ndBufferSize";
            this.ndBufferSize.Size = new System.Drawing.Size(64, 23);
            this.ndBufferSize.TabIndex = 15;
            this.ndBufferSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.ttGeneral.SetToolTip(this.ndBufferSize, "「変更が多すぎます」エラーが出る場合は、値を大きく\r\nすると取りこぼしを抑えることができます" +
        "。\r\n値が大き過ぎると監視開始時に「パラメータが間違って\r\nいます」エラーが出て監視できないことがあります。");
            this.ndBufferSize.Value = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.ndBufferSize.ValueChanged += new System.EventHandler(this.ndBufferSize_ValueChanged);
            // 
            // laBufferSize
            // 
            this.laBufferSize.AutoSize = true;
            this.laBufferSize.Location = new System.Drawing.Point(13, 174);
            this.laBufferSize.Name = "laBufferSize";
            this.laBufferSize.Size = new System.Drawing.Size(98, 15);
            this.laBufferSize.TabIndex = 13;
            this.laBufferSize.Text = "監視バッファ・サイズ";
            // 
            // cxVertical
            // 
            this.cxVertical.AutoSize = true;
            this.cxVertical.Location = new System.Drawing.Point(174, 115);
            this.cxVertical.Margin = new System.Windows.Forms.Padding(3, 0, 3, 1);
            this.cxVertical.Name = "cxVertical";
            this.cxVertical.Size = new System.Drawing.Size(90, 19);
            this.cxVertical.TabIndex = 12;
            this.cxVertical.Text = "縦に表示する";
            this.cxVertical.UseVisualStyleBackColor = true;
            this.cxVertical.CheckedChanged += new System.EventHandler(this.cxVertical_CheckedChanged);
            // 
            // tbLogFile
            // 
            this.tbLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tbLogFile.ContextMenuStrip = this.oCtMenu;
            this.tbLogFile.Location = new System.Drawing.Point(68, 138);
            this.tbLogFile.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.tbLogFile.Name = "tbLogFile";
            this.tbLogFile.Size = new System.Drawing.Size(253, 23);
            this.tbLogFile.TabIndex = 7;
            this.ttGeneral.SetToolTip(this.tbLogFile, "「ファイルに記録する」記録先を指定します。\r\nフォルダ、ファイル名、拡張子を指定しない場合\r\n" +
        "それぞれ既定になります。\r\nファイルやフォルダのドラッグ＆ドロップもできます。");
            this.tbLogFile.Enter += new System.EventHandler(this.tbLogFile_Enter);
            this.tbLogFile.Leave += new System.EventHandler(this.tbLogFile_Leave);
            // 
            // cxWordWrap
            // 
            this.cxWordWrap.AutoSize = true;
            this.cxWordWrap.Location = new System.Drawing.Point(16, 27);
            this.cxWordWrap.Margin = new System.Windows.Forms.Padding(3, 0, 3, 1);
            this.cxWordWrap.Name = "cxWordWrap";
            this.cxWordWrap.Size = new System.Drawing.Size(101, 19);
            this.cxWordWrap.TabIndex = 1;
            this.cxWordWrap.Text = "行末を折り返す";
            this.ttGeneral.SetToolTip(this.cxWordWrap, "記録テキスト・ボックスの行末自動折り返しを設定します。\r\n横スクロールバーを非表示にして表示エリアを広げます。");
            this.cxWordWrap.UseVisualStyleBackColor = true;
            this.cxWordWrap.CheckedChanged += new System.EventHandler(this.cxWordWrap_CheckedChanged);
            // 
            // cxToolTip
            // 
            this.cxToolTip.AutoSize = true;
            this.cxToolTip.Checked = true;
            this.cxToolTip.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxToolTip.Location = new System.Drawing.Point(174, 71);
            this.cxToolTip.Margin = new System.Windows.Forms.Padding(3, 0, 3, 1);
            this.cxToolTip.Name = "cxToolTip";
            this.cxToolTip.Size = new System.Drawing.Size(132, 19);
            this.cxToolTip.TabIndex = 10;
            this.cxToolTip.Text = "ツールチップを表示する";
            this.cxToolTip.ThreeState = true;
            this.ttGeneral.SetToolTip(this.cxToolTip, "各項目にマウスを乗せると情報や説明を表示します。\r\nこのチェック・ボックスには 3つの状態があります。" +
        "\r\n中間状態では、情報だけ表示します。\r\nチェック状態では、簡易説明も表示します。\r\nツールチップがない項目や" +
        "設定によらず強制的に表示\r\nする場合があります。");
            this.cxToolTip.UseVisualStyleBackColor = true;
            this.cxToolTip.CheckStateChanged += new System.EventHandler(this.cxToolTip_CheckStateChanged);
            // 
            // cxRemoveOld
            // 
            this.cxRemoveOld.AutoSize = true;
            this.cxRemoveOld.Checked = true;
            this.cxRemoveOld.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxRemoveOld.Location = new System.Drawing.Point(16, 71);
            this.cxRemoveOld.Margin = new System.Windows.Forms.Padding(3, 0, 3, 1);
            this.cxRemoveOld.Name = "cxRemoveOld";
            this.cxRemoveOld.Size = new System.Drawing.Size(148, 19);
            this.cxRemoveOld.TabIndex = 3;
            this.cxRemoveOld.Text = "古い記録表示を削除する";
            this.ttGeneral.SetToolTip(this.cxRemoveOld, "自動的に削除することで、文字数の制限により\r\n記録が停止しないようにします。");
            this.cxRemoveOld.UseVisualStyleBackColor = true;
            this.cxRemoveOld.CheckedChanged += new System.EventHandler(this.cxRemoveOld_CheckedChanged);
            // 
            // cxLogFile
            // 
            this.cxLogFile.AutoSize = true;
            this.cxLogFile.ContextMenuStrip = this.oCtMenu;
            this.cxLogFile.Location = new System.Drawing.Point(16, 115);
            this.cxLogFile.Margin = new System.Windows.Forms.Padding(3, 0, 3, 1);
            this.cxLogFile.Name = "cxLogFile";
            this.cxLogFile.Size = new System.Drawing.Size(112, 19);
            this.cxLogFile.TabIndex = 5;
            this.cxLogFile.Text = "ファイルに記録する";
            this.cxLogFile.UseVisualStyleBackColor = true;
            this.cxLogFile.CheckedChanged += new System.EventHandler(this.cxLogFile_CheckedChanged);
            this.cxLogFile.MouseHover += new System.EventHandler(this.cxLogFile_MouseHover);
            // 
            // cxWriteDetect
            // 
            this.cxWriteDetect.AutoSize = true;
            this.cxWriteDetect.Checked = true;
            this.cxWriteDetect.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxWriteDetect.Location = new System.Drawing.Point(16, 93);
            this.cxWriteDetect.Margin = new System.Windows.Forms.Padding(3, 0, 3, 1);
            this.cxWriteDetect.Name = "cxWriteDetect";
            this.cxWriteDetect.Size = new System.Drawing.Size(126, 19);
            this.cxWriteDetect.TabIndex = 4;
            this.cxWriteDetect.Text = "検出内容を記入する";
            this.ttGeneral.SetToolTip(this.cxWriteDetect, "表示、ファイルへの記録、共に切り替えます。");
            this.cxWriteDetect.UseVisualStyleBackColor = true;
            this.cxWriteDetect.CheckedChanged += new System.EventHandler(this.cxWriteDetect_CheckedChanged);
            // 
            // cxSummary
            // 
            this.cxSummary.AutoSize = true;
            this.cxSummary.Checked = true;
            this.cxSummary.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxSummary.Location = new System.Drawing.Point(174, 93);
            this.cxSummary.Margin = new System.Windows.Forms.Padding(3, 0, 3, 1);
            this.cxSummary.Name = "cxSummary";
            this.cxSummary.Size = new System.Drawing.Size(104, 19);
            this.cxSummary.TabIndex = 11;
            this.cxSummary.Text = "サマリを表示する";
            this.cxSummary.UseVisualStyleBackColor = true;
            this.cxSummary.CheckedChanged += new System.EventHandler(this.cxSummary_CheckedChanged);
            // 
            // pgHelp
            // 
            this.pgHelp.Location = new System.Drawing.Point(4, 22);
            this.pgHelp.Name = "pgHelp";
            this.pgHelp.Size = new System.Drawing.Size(329, 205);
            this.pgHelp.TabIndex = 7;
            this.pgHelp.Text = "説明";
            this.pgHelp.UseVisualStyleBackColor = true;
            this.pgHelp.DoubleClick += new System.EventHandler(this.oSplitContainer_Panel1_DoubleClick);
            // 
            // oNotifyIcon
            // 
            this.oNotifyIcon.ContextMenuStrip = this.oCtMenuNi;
            this.oNotifyIcon.Icon = ((System.Drawing.Icon)(oResources.GetObject("oNotifyIcon.Icon")));
            this.oNotifyIcon.BalloonTipClicked += new System.EventHandler(this.oNotifyIcon_BalloonTipClicked);
            this.oNotifyIcon.MouseUp += new System.Windows.Forms.MouseEventHandler(this.oNotifyIcon_MouseUp);
            // 
            // oCtMenuNi
            // 
            this.oCtMenuNi.Name = "oCtMenuNi";
            this.oCtMenuNi.ShowCheckMargin = true;
            this.oCtMenuNi.ShowImageMargin = false;
            this.oCtMenuNi.Size = new System.Drawing.Size(61, 4);
            this.oCtMenuNi.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.oCtMenuNi_ItemClicked);
            // 
            // oFileDialog
            // 
            this.oFileDialog.Title = "監視対象のファイルを選択します。";
            // 
            // oFolderDialog
            // 
            this.oFolderDialog.Description = "監視対象のフォルダを選択します。";
            // 
            // oSplitContainer
            // 
            this.oSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.oSplitContainer.Location = new System.Drawing.Point(0, 0);
            this.oSplitContainer.Name = "oSplitContainer";
            // 
            // oSplitContainer.Panel1
            // 
            this.oSplitContainer.Panel1.ContextMenuStrip = this.oCtMenu;
            this.oSplitContainer.Panel1.Controls.Add(this.taWatchFile);
            this.oSplitContainer.Panel1.DoubleClick += new System.EventHandler(this.oSplitContainer_Panel1_DoubleClick);
            this.oSplitContainer.Panel1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // oSplitContainer.Panel2
            // 
            this.oSplitContainer.Panel2.ContextMenuStrip = this.oCtMenuSummary;
            this.oSplitContainer.Panel2.Controls.Add(this.taSummary);
            this.oSplitContainer.Panel2.DoubleClick += new System.EventHandler(this.oSplitContainer_Panel2_DoubleClick);
            this.oSplitContainer.Panel2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            this.oSplitContainer.Size = new System.Drawing.Size(537, 231);
            this.oSplitContainer.SplitterDistance = 337;
            this.oSplitContainer.TabIndex = 2;
            this.oSplitContainer.SplitterMoving += new System.Windows.Forms.SplitterCancelEventHandler(this.oSplitContainer_SplitterMoving);
            this.oSplitContainer.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.oSplitContainer_SplitterMoved);
            // 
            // oCtMenuSummary
            // 
            this.oCtMenuSummary.Name = "oContextMenuSummary";
            this.oCtMenuSummary.Size = new System.Drawing.Size(61, 4);
            this.oCtMenuSummary.Opening += new System.ComponentModel.CancelEventHandler(this.oCtMenuSummary_Opening);
            this.oCtMenuSummary.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.oCtMenuSummary_ItemClicked);
            // 
            // taSummary
            // 
            this.taSummary.Controls.Add(this.pgSummary);
            this.taSummary.Controls.Add(this.pgSettingsSummary);
            this.taSummary.Dock = System.Windows.Forms.DockStyle.Fill;
            this.taSummary.ItemSize = new System.Drawing.Size(53, 18);
            this.taSummary.Location = new System.Drawing.Point(0, 0);
            this.taSummary.Margin = new System.Windows.Forms.Padding(0);
            this.taSummary.Name = "taSummary";
            this.taSummary.SelectedIndex = 0;
            this.taSummary.Size = new System.Drawing.Size(196, 231);
            this.taSummary.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.taSummary.TabIndex = 0;
            this.taSummary.KeyUp += new System.Windows.Forms.KeyEventHandler(this.taTabPage_KeyUp);
            this.taSummary.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // pgSummary
            // 
            this.pgSummary.ContextMenuStrip = this.oCtMenuSummary;
            this.pgSummary.Controls.Add(this.laElapse);
            this.pgSummary.Controls.Add(this.btUpdate);
            this.pgSummary.Controls.Add(this.lvSummary);
            this.pgSummary.Location = new System.Drawing.Point(4, 22);
            this.pgSummary.Margin = new System.Windows.Forms.Padding(0);
            this.pgSummary.Name = "pgSummary";
            this.pgSummary.Size = new System.Drawing.Size(188, 205);
            this.pgSummary.TabIndex = 0;
            this.pgSummary.Text = "サマリ";
            this.pgSummary.UseVisualStyleBackColor = true;
            this.pgSummary.DoubleClick += new System.EventHandler(this.oSplitContainer_Panel2_DoubleClick);
            this.pgSummary.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // laElapse
            // 
            this.laElapse.AutoSize = true;
            this.laElapse.Location = new System.Drawing.Point(3, 6);
            this.laElapse.Margin = new System.Windows.Forms.Padding(0);
            this.laElapse.Name = "laElapse";
            this.laElapse.Size = new System.Drawing.Size(126, 15);
            this.laElapse.TabIndex = 0;
            this.laElapse.Text = "時間 XX:XX (XXX 秒)";
            this.laElapse.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // btUpdate
            // 
            this.btUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btUpdate.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btUpdate.Location = new System.Drawing.Point(144, 2);
            this.btUpdate.Margin = new System.Windows.Forms.Padding(0);
            this.btUpdate.Name = "btUpdate";
            this.btUpdate.Size = new System.Drawing.Size(41, 23);
            this.btUpdate.TabIndex = 1;
            this.btUpdate.Text = "更新";
            this.ttGeneral.SetToolTip(this.btUpdate, "サマリ表示を最新の状態に更新します。\r\n更新周期を長く設定した場合に使用します。");
            this.btUpdate.UseVisualStyleBackColor = true;
            this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
            // 
            // lvSummary
            // 
            this.lvSummary.AllowColumnReorder = true;
            this.lvSummary.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lvSummary.BackColor = System.Drawing.Color.WhiteSmoke;
            this.lvSummary.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chItem,
            this.chDelta,
            this.chAverage,
            this.chSum});
            this.lvSummary.FullRowSelect = true;
            this.lvSummary.GridLines = true;
            this.lvSummary.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvSummary.HideSelection = false;
            this.lvSummary.Location = new System.Drawing.Point(-1, 27);
            this.lvSummary.Margin = new System.Windows.Forms.Padding(0);
            this.lvSummary.Name = "lvSummary";
            this.lvSummary.ShowItemToolTips = true;
            this.lvSummary.Size = new System.Drawing.Size(193, 182);
            this.lvSummary.TabIndex = 2;
            this.lvSummary.UseCompatibleStateImageBehavior = false;
            this.lvSummary.View = System.Windows.Forms.View.Details;
            this.lvSummary.DoubleClick += new System.EventHandler(this.lvSummary_DoubleClick);
            this.lvSummary.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // chItem
            // 
            this.chItem.Text = "項目";
            this.chItem.Width = 72;
            // 
            // chDelta
            // 
            this.chDelta.Text = "増加";
            this.chDelta.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.chDelta.Width = 37;
            // 
            // chAverage
            // 
            this.chAverage.Text = "平均";
            this.chAverage.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.chAverage.Width = 37;
            // 
            // chSum
            // 
            this.chSum.Text = "累積";
            this.chSum.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.chSum.Width = 37;
            // 
            // pgSettingsSummary
            // 
            this.pgSettingsSummary.Controls.Add(this.laSummary);
            this.pgSettingsSummary.Controls.Add(this.cxMain);
            this.pgSettingsSummary.Controls.Add(this.ndDelta);
            this.pgSettingsSummary.Controls.Add(this.cxErrorEach);
            this.pgSettingsSummary.Controls.Add(this.cxDisplayZero);
            this.pgSettingsSummary.Controls.Add(this.laDigitUnit);
            this.pgSettingsSummary.Controls.Add(this.laDigit);
            this.pgSettingsSummary.Controls.Add(this.ndDigit);
            this.pgSettingsSummary.Controls.Add(this.laAverage);
            this.pgSettingsSummary.Controls.Add(this.laDeltaUnit);
            this.pgSettingsSummary.Controls.Add(this.laUpdateUnit);
            this.pgSettingsSummary.Controls.Add(this.laDelta);
            this.pgSettingsSummary.Controls.Add(this.laUpdate);
            this.pgSettingsSummary.Controls.Add(this.ndUpdate);
            this.pgSettingsSummary.Controls.Add(this.ndAverage);
            this.pgSettingsSummary.Controls.Add(this.cmTimeUnit);
            this.pgSettingsSummary.Location = new System.Drawing.Point(4, 22);
            this.pgSettingsSummary.Name = "pgSettingsSummary";
            this.pgSettingsSummary.Padding = new System.Windows.Forms.Padding(3);
            this.pgSettingsSummary.Size = new System.Drawing.Size(188, 205);
            this.pgSettingsSummary.TabIndex = 1;
            this.pgSettingsSummary.Text = "設定";
            this.pgSettingsSummary.UseVisualStyleBackColor = true;
            this.pgSettingsSummary.Visible = false;
            this.pgSettingsSummary.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // laSummary
            // 
            this.laSummary.AutoSize = true;
            this.laSummary.Location = new System.Drawing.Point(5, 5);
            this.laSummary.Name = "laSummary";
            this.laSummary.Size = new System.Drawing.Size(130, 15);
            this.laSummary.TabIndex = 15;
            this.laSummary.Text = "サマリについて設定します。";
            // 
            // cxMain
            // 
            this.cxMain.AutoSize = true;
            this.cxMain.Checked = true;
            this.cxMain.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxMain.Location = new System.Drawing.Point(19, 178);
            this.cxMain.Name = "cxMain";
            this.cxMain.Size = new System.Drawing.Size(104, 19);
            this.cxMain.TabIndex = 14;
            this.cxMain.Text = "メインを表示する";
            this.cxMain.UseVisualStyleBackColor = true;
            this.cxMain.CheckedChanged += new System.EventHandler(this.cxMain_CheckedChanged);
            this.cxMain.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // ndDelta
            // 
            this.ndDelta.Location = new System.Drawing.Point(71, 105);
            this.ndDelta.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this.ndDelta.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.ndDelta.Name = "ndDelta";
            this.ndDelta.Size = new System.Drawing.Size(61, 23);
            this.ndDelta.TabIndex = 10;
            this.ndDelta.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.ndDelta.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.ndDelta.ValueChanged += new System.EventHandler(this.ndDelta_ValueChanged);
            // 
            // cxErrorEach
            // 
            this.cxErrorEach.AutoSize = true;
            this.cxErrorEach.Location = new System.Drawing.Point(19, 156);
            this.cxErrorEach.Name = "cxErrorEach";
            this.cxErrorEach.Size = new System.Drawing.Size(138, 19);
            this.cxErrorEach.TabIndex = 13;
            this.cxErrorEach.Text = "エラーを個別に表示する";
            this.cxErrorEach.UseVisualStyleBackColor = true;
            this.cxErrorEach.CheckedChanged += new System.EventHandler(this.cxErrorEach_CheckedChanged);
            this.cxErrorEach.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // cxDisplayZero
            // 
            this.cxDisplayZero.AutoSize = true;
            this.cxDisplayZero.Location = new System.Drawing.Point(19, 134);
            this.cxDisplayZero.Name = "cxDisplayZero";
            this.cxDisplayZero.Size = new System.Drawing.Size(138, 19);
            this.cxDisplayZero.TabIndex = 12;
            this.cxDisplayZero.Text = "未検出項目も表示する";
            this.cxDisplayZero.UseVisualStyleBackColor = true;
            this.cxDisplayZero.CheckedChanged += new System.EventHandler(this.cxDisplayZero_CheckedChanged);
            this.cxDisplayZero.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // laDigitUnit
            // 
            this.laDigitUnit.AutoSize = true;
            this.laDigitUnit.Location = new System.Drawing.Point(138, 81);
            this.laDigitUnit.Name = "laDigitUnit";
            this.laDigitUnit.Size = new System.Drawing.Size(19, 15);
            this.laDigitUnit.TabIndex = 8;
            this.laDigitUnit.Text = "桁";
            this.laDigitUnit.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.laDigitUnit.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // laDigit
            // 
            this.laDigit.AutoSize = true;
            this.laDigit.Location = new System.Drawing.Point(15, 81);
            this.laDigit.Name = "laDigit";
            this.laDigit.Size = new System.Drawing.Size(55, 15);
            this.laDigit.TabIndex = 6;
            this.laDigit.Text = "平均小数";
            this.laDigit.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.ttGeneral.SetToolTip(this.laDigit, "平均値を小数点以下何桁まで表示するかを指定します。");
            this.laDigit.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // ndDigit
            // 
            this.ndDigit.Location = new System.Drawing.Point(71, 79);
            this.ndDigit.Maximum = new decimal(new int[] {
            6,
            0,
            0,
            0});
            this.ndDigit.Name = "ndDigit";
            this.ndDigit.Size = new System.Drawing.Size(61, 23);
            this.ndDigit.TabIndex = 7;
            this.ndDigit.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.ndDigit.ValueChanged += new System.EventHandler(this.ndDigit_ValueChanged);
            // 
            // laAverage
            // 
            this.laAverage.AutoSize = true;
            this.laAverage.Location = new System.Drawing.Point(15, 55);
            this.laAverage.Name = "laAverage";
            this.laAverage.Size = new System.Drawing.Size(55, 15);
            this.laAverage.TabIndex = 3;
            this.laAverage.Text = "平均時間";
            this.laAverage.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.ttGeneral.SetToolTip(this.laAverage, "平均の単位時間です。ここで指定した時間\r\nあたりの値を「平均」に表示します。");
            this.laAverage.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // laDeltaUnit
            // 
            this.laDeltaUnit.AutoSize = true;
            this.laDeltaUnit.Location = new System.Drawing.Point(138, 107);
            this.laDeltaUnit.Name = "laDeltaUnit";
            this.laDeltaUnit.Size = new System.Drawing.Size(19, 15);
            this.laDeltaUnit.TabIndex = 11;
            this.laDeltaUnit.Text = "秒";
            this.laDeltaUnit.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.laDeltaUnit.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // laUpdateUnit
            // 
            this.laUpdateUnit.AutoSize = true;
            this.laUpdateUnit.Location = new System.Drawing.Point(138, 29);
            this.laUpdateUnit.Name = "laUpdateUnit";
            this.laUpdateUnit.Size = new System.Drawing.Size(19, 15);
            this.laUpdateUnit.TabIndex = 2;
            this.laUpdateUnit.Text = "秒";
            this.laUpdateUnit.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.laUpdateUnit.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // laDelta
            // 
            this.laDelta.AutoSize = true;
            this.laDelta.Location = new System.Drawing.Point(15, 107);
            this.laDelta.Name = "laDelta";
            this.laDelta.Size = new System.Drawing.Size(55, 15);
            this.laDelta.TabIndex = 9;
            this.laDelta.Text = "増加時間";
            this.laDelta.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.ttGeneral.SetToolTip(this.laDelta, "増加を求めるための単位時間です。 ここで指定した\r\n時間内に検出した数を「増加」として表" +
        "示します。\r\n記録ファイルへのデータ周期です。\r\n");
            this.laDelta.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // laUpdate
            // 
            this.laUpdate.AutoSize = true;
            this.laUpdate.Location = new System.Drawing.Point(15, 29);
            this.laUpdate.Name = "laUpdate";
            this.laUpdate.Size = new System.Drawing.Size(55, 15);
            this.laUpdate.TabIndex = 0;
            this.laUpdate.Text = "更新周期";
            this.laUpdate.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.ttGeneral.SetToolTip(this.laUpdate, "表示の更新周期です。（記録ファイルへの\r\nデータ周期は「増加時間」で指定。）");
            this.laUpdate.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUp);
            // 
            // ndUpdate
            // 
            this.ndUpdate.Location = new System.Drawing.Point(71, 27);
            this.ndUpdate.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.ndUpdate.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.ndUpdate.Name = "ndUpdate";
            this.ndUpdate.Size = new System.Drawing.Size(61, 23);
            this.ndUpdate.TabIndex = 1;
            this.ndUpdate.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.ndUpdate.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.ndUpdate.ValueChanged += new System.EventHandler(this.ndUpdate_ValueChanged);
            // 
            // ndAverage
            // 
            this.ndAverage.Location = new System.Drawing.Point(71, 53);
            this.ndAverage.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this.ndAverage.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.ndAverage.Name = "ndAverage";
            this.ndAverage.Size = new System.Drawing.Size(61, 23);
            this.ndAverage.TabIndex = 4;
            this.ndAverage.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.ndAverage.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.ndAverage.ValueChanged += new System.EventHandler(this.ndAverage_ValueChanged);
            // 
            // cmTimeUnit
            // 
            this.cmTimeUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmTimeUnit.FormattingEnabled = true;
            this.cmTimeUnit.Items.AddRange(new object[] {
            "秒",
            "分",
            "時",
            "日"});
            this.cmTimeUnit.Location = new System.Drawing.Point(137, 52);
            this.cmTimeUnit.Name = "cmTimeUnit";
            this.cmTimeUnit.Size = new System.Drawing.Size(36, 23);
            this.cmTimeUnit.TabIndex = 5;
            this.cmTimeUnit.SelectedIndexChanged += new System.EventHandler(this.cmTimeUnit_SelectedIndexChanged);
            // 
            // tmUpdate
            // 
            this.tmUpdate.Tick += new System.EventHandler(this.tmUpdate_Tick);
            // 
            // tmDelta
            // 
            this.tmDelta.Tick += new System.EventHandler(this.tmDelta_Tick);
            // 
            // tmQuit
            // 
            this.tmQuit.Tick += new System.EventHandler(this.tmQuit_Tick);
            // 
            // tmMailDelay
            // 
            this.tmMailDelay.Tick += new System.EventHandler(this.tmMailDelay_Tick);
            // 
            // ttGeneral
            // 
            this.ttGeneral.AutoPopDelay = 10000;
            this.ttGeneral.InitialDelay = 500;
            this.ttGeneral.ReshowDelay = 100;
            this.ttGeneral.ShowAlways = true;
            // 
            // ttRtLog
            // 
            this.ttRtLog.AutoPopDelay = 10000;
            this.ttRtLog.InitialDelay = 500;
            this.ttRtLog.ReshowDelay = 100;
            this.ttRtLog.ShowAlways = true;
            // 
            // tmViewAdjLog
            // 
            this.tmViewAdjLog.Tick += new System.EventHandler(this.tmScroll_Tick);
            // 
            // tmViewAdjError
            // 
            this.tmViewAdjError.Tick += new System.EventHandler(this.tmScroll_Tick);
            // 
            // tmError
            // 
            this.tmError.Tick += new System.EventHandler(this.tmError_Tick);
            // 
            // tmCmdDelay
            // 
            this.tmCmdDelay.Tick += new System.EventHandler(this.tmCmdDelay_Tick);
            // 
            // tmCmdInhibit
            // 
            this.tmCmdInhibit.Tick += new System.EventHandler(this.tmInhibit_Tick);
            // 
            // tmMailInhibit
            // 
            this.tmMailInhibit.Tick += new System.EventHandler(this.tmInhibit_Tick);
            // 
            // tmPlaySound
            // 
            this.tmPlaySound.Tick += new System.EventHandler(this.tmPlaySound_Tick);
            // 
            // tmIcon
            // 
            this.tmIcon.Tick += new System.EventHandler(this.tmIcon_Tick);
            // 
            // ttInfo
            // 
            this.ttInfo.AutoPopDelay = 10000;
            this.ttInfo.InitialDelay = 500;
            this.ttInfo.ReshowDelay = 100;
            this.ttInfo.ShowAlways = true;
            // 
            // tmLogSep
            // 
            this.tmLogSep.Tick += new System.EventHandler(this.tmLogSep_Tick);
            // 
            // tmMngMsg
            // 
            this.tmMngMsg.Interval = 10;
            this.tmMngMsg.Tick += new System.EventHandler(this.tmMngMsg_Tick);
            // 
            // tmReWatch
            // 
            this.tmReWatch.Interval = 60000;
            this.tmReWatch.Tick += new System.EventHandler(this.tmReWatch_Tick);
            // 
            // laRunArg
            // 
            this.laRunArg.Location = new System.Drawing.Point(13, 73);
            this.laRunArg.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.laRunArg.Name = "laRunArg";
            this.laRunArg.Size = new System.Drawing.Size(41, 16);
            this.laRunArg.TabIndex = 4;
            this.laRunArg.Text = "引数";
            this.laRunArg.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // tbRunArg
            // 
            this.tbRunArg.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tbRunArg.ContextMenuStrip = this.oCtMenu;
            this.tbRunArg.Location = new System.Drawing.Point(57, 70);
            this.tbRunArg.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.tbRunArg.Name = "tbRunArg";
            this.tbRunArg.Size = new System.Drawing.Size(262, 23);
            this.tbRunArg.TabIndex = 5;
            // 
            // frWatchFile
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(537, 231);
            this.ContextMenuStrip = this.oCtMenu;
            this.Controls.Add(this.oSplitContainer);
            this.Font = new System.Drawing.Font("Meiryo UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Name = "frWatchFile";
            this.Text = "WatchFile";
            this.Deactivate += new System.EventHandler(this.frWatchFile_Deactivate);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frWatchFile_FormClosing);
            this.Load += new System.EventHandler(this.frWatchFile_Load);
            this.Shown += new System.EventHandler(this.frWatchFile_Shown);
            this.SizeChanged += new System.EventHandler(this.frWatchFile_SizeChanged);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.FolderFileDragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.FolderFileDragEnter);
            this.DragLeave += new System.EventHandler(this.FolderFileDragLeave);
            this.taWatchFile.ResumeLayout(false);
            this.pgWatch.ResumeLayout(false);
            this.pgWatch.PerformLayout();
            this.pgWatchItem.ResumeLayout(false);
            this.pgWatchItem.PerformLayout();
            this.grWatchItem.ResumeLayout(false);
            this.grWatchItem.PerformLayout();
            this.pgAction1.ResumeLayout(false);
            this.pgAction1.PerformLayout();
            this.grRun.ResumeLayout(false);
            this.grRun.PerformLayout();
            this.pgAction2.ResumeLayout(false);
            this.pgAction2.PerformLayout();
            this.grCredential.ResumeLayout(false);
            this.grCredential.PerformLayout();
            this.pgSettings.ResumeLayout(false);
            this.pgSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ndBufferSize)).EndInit();
            this.oSplitContainer.Panel1.ResumeLayout(false);
            this.oSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.oSplitContainer)).EndInit();
            this.oSplitContainer.ResumeLayout(false);
            this.taSummary.ResumeLayout(false);
            this.pgSummary.ResumeLayout(false);
            this.pgSummary.PerformLayout();
            this.pgSettingsSummary.ResumeLayout(false);
            this.pgSettingsSummary.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ndDelta)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ndDigit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ndUpdate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ndAverage)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
