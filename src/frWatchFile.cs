/*
 * Builds and runs a Windows Forms window that watches a folder with nine FileSystemWatcher
 * instances, logs what they report and sets up mail, command, sound and tooltip options. The
 * constructor assigns defaults, creates the designer controls, reads or deletes the ini settings
 * and parses the startup arguments; on any failure it sets bInitializeError and returns before
 * watcher handlers are wired or the log thread is started. The later helpers lay out the form from
 * shared state: colours per event type, regex mode, buffer-size captions, the heights of the error
 * and log boxes, and the splitter minimum sizes. SetCmBufferSizeText and SetFormPaneMinSize set
 * bDisable to true while they change controls and then put back its previous value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Management;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Library;

namespace WatchFile
{
	public partial class frWatchFile	: Form
	{
		/// <summary>
		/// When bInitialize is true the ini file is removed instead of read. Either path can end
		/// the constructor early with bInitializeError set, so every step below that point is
		/// skipped.
		/// </summary>
		internal
		frWatchFile(					bool				bInitialize)
		{
			int						nResult = 0;

			rAverageSpan		= 60;
			// Later defaults pick sounds from this array by position (25, 18, 20, 22), so
			// inserting or reordering names changes which sound those fields get.
			saSound			= new string[]{ "Default", "CriticalBatteryAlarm", "DeviceConnect", "DeviceDisconnect", "DeviceFail", "LowBatteryAlarm", "MailBeep", "SystemAsterisk", "SystemExclamation","SystemExit", "SystemHand", "SystemNotification", "SystemQuestion",	"WindowsLogoff", "WindowsLogon", "WindowsUnlock", "Alarm", "Alarm2", "Alarm3", "Alarm4", "Alarm5", "Alarm6", "Alarm7", "Alarm8", "Alarm9", "Alarm10", "Call", "Call2", "Call3", "Call4", "Call5", "Call6", "Call7", "Call8", "Call9", "Call10" };
			saHistConfig		= new string[]{ "表示しない",	"呼び出し時にパスの行に表示",	"呼び出し時に名前/対象行に表示",	"常にパスの行に表示する",	"常に名前/対象行に表示する" };
			sAppName			= Application.ProductName;
			eSysTrayIcon		= CheckState.Indeterminate;
			eUpdateIni			= CheckState.Indeterminate;
			nLogCharMax			= cnLogCharMax;
			bMailConfig			= true;
			oSmtpClient			= new SmtpClient();
			dLogDelRate			= 0.1;
			// The major and minor OS version numbers are packed into one int, using 1000
			// as the multiplier, so that versions can be compared as plain integers.
			iOsVersion			= ( Environment.OSVersion.Version.Major * 1000 + Environment.OSVersion.Version.Minor );
			nMailCharMax		= 500;
			// nMailDelay is in milliseconds, while nMailInhibit and nCmdInhibit are in seconds.
			nMailDelay			= 3000;	// 3秒。
			nMailInhibit		= 3600;	// 1時間。
			nCmdInhibit			= 60;	// 1分。

			bReWatchStopImed	= true;
			nReWatchDelay		= 60;	// 1分。

			dtInhRunCmd			= DateTime.MinValue;
			dtInhMail			= DateTime.MinValue;

			// Index 0 becomes the form icon once the settings and arguments have been read.
			oaIcon = new Icon[]{ Properties.Resources.WatchFileFB, Properties.Resources.WatchFileFG, Properties.Resources.WatchFileFO, Properties.Resources.WatchFileFY };
			nHistory = 10;
			mtDelta = new Mutex();
			mtLvSummary = new Mutex();
			bDisable = true;
			nVerticalWidth			= -1;
			nHorizontalHeight		= -1;
			sEncoding				= "utf-8";
			bForceRaise				= true;
			bAdjustIntervalDeltat	= true;
			bAdjustIntervalUpdate	= true;
			sPathSep				= Path.DirectorySeparatorChar.ToString();
			nLogDiskFree			= 300;
			nLogCheck				= 1000;

			// The first watcher keeps the default NotifyFilter. Each of the other eight gets one
			// filter further down, so every kind of change also has a watcher of its own with its
			// own Changed/Created handlers.
			oWatcher			= new FileSystemWatcher();
			oWatcherFileName	= new FileSystemWatcher();
			oWatcherDirectoryName	= new FileSystemWatcher();
			oWatcherAttribute		= new FileSystemWatcher();
			oWatcherSize			= new FileSystemWatcher();
			oWatcherLastWrite		= new FileSystemWatcher();
			oWatcherLastAccess		= new FileSystemWatcher();
			oWatcherCreationTime	= new FileSystemWatcher();
			oWatcherSecurity		= new FileSystemWatcher();
			nCmdMax					= 10;
			nMailMax				= 10;
			eRtError				= ERtError.Auto;
			nRtErrorHeight			= 1;
			bErrorClearStart		= true;
			bErrorClearBt			= true;
			nRtErrorMax				= 10000;
			oRtErrorBgColor			= Color.Lavender;
			bViewAdjCol				= true;
			bViewAdjLine			= true;
			eViewAdjust_			= EViewAdjust.Both;
			nMailAttMax				= 1;
			nMailAttMargin			= 5;
			lMailAttSizeMax			= 102400L;
			oMailSpecific			= new fmMail.CMail(){ sSubject = "", sBody = "" };
			bShowTabOnOff			= true;
			nTabPage				= -1;
			oFmMailSize				= new Size(0, 0);
			oFmMailLoc				= new Point(0, 0);
			oFmMailViewSize			= new Size(0, 0);
			oFmMailViewLoc			= new Point(0, 0);
			bExpandEnv				= true;
			cOnMark					= '●';
			cOnDebug				= '◆';
			oMailError				= new fmMail.CMail() { sFrom = null, sReplyTo = null, sTo = "", sSubject = "", sBody = "" };
			oFmCmdViewSize			= new System.Drawing.Size(0, 0);
			oFmCmdViewLoc			= new System.Drawing.Point(0, 0);
			sCmdViewSound			= saSound[25];	// "Alarm10"
			sMailViewSound			= saSound[18];	// "Alarm3"
			sPlaySound				= saSound[20];	// "Alarm5"
			bPlaySoundClear			= true;
			eErrorSound				= CheckState.Indeterminate;
			sErrorSound				= saSound[22];	// "Alarm7"
			bPlaySoundTimer			= true;
			nPlaySoundTimer			= 60;
			cDelimiterName			= csDelimiterName[0];
			bShowAllowMenu			= true;
			bShortCut				= true;
			nIconTimer				= 60000;
			eRegexOpt				= RegexOptions.IgnoreCase | RegexOptions.Compiled;
			bSoundAck				= true;
			eTipSysTrayIcon			= CheckState.Checked;
			bSoundSelect			= true;
			eHistDate				= CheckState.Checked;
			eHistConfig				= EHistConfig.Name;
			eTitleText				= ETitle.Id | ETitle.Bracket | ETitle.Watching;
			bMouseMiddle			= true;
			eLogJustify_			= EJustify.On;
			bLogJustify				= true;
			naLogJustTab			= new int[ 2 ];
			naLogJustify			= new int[ 16 ];

			eLogSepDefault			= ESeparate.Bar | ESeparate.BlkTime | ESeparate.BlkNumber | ESeparate.SpcTime | ESeparate.ItemName | ESeparate.Imediate;
			// This value, in milliseconds, later becomes the interval of tmLogSep.
			nLogSeparate			= cnMsecPerSec;
			bLogStopAutoUse			= true;

			bLogQueue				= true;
			// Items queued here are taken off by the DequeueLog thread, which is started near the
			// end of the constructor.
			quLogQueue				= new Queue<CLogItem>();
			nLogQueueSize			= cnLogCharMax;
			nLogQueueSkip			= 1000;
			nLogQueueLeave			= 10;
			bMngMsgDate				= true;
			bLogQueueOvfError		= true;
			bLogResumeUse			= true;
			nLogResume				= 10;
			bLogPauseLogPa			= true;
			bLogPauseLogRe			= true;
			bLogStopLogSt			= true;
			bLogStopLogRe			= true;
			bBtColor				= true;
			eWatchQualifyMon		= CheckState.Indeterminate;
			nBtSetAll				= 66;
			bHighlightPath			= true;
			bCopyPathAbs			= true;
			eCopyPath				= CheckState.Indeterminate;
			ePathMenu				= EPathMenu.Open | EPathMenu.OpenFolder | EPathMenu.CopyPath | EPathMenu.ShellMenu;

			bConfigDesc				= true;
			bConfigAbbr				= true;
			dtWatchStart			= DateTime.MinValue;
			dtWatchStop				= DateTime.MinValue;

			saKeyTip				= new string[]
				{"監視対象のパス", "監視対象の名前/対象", "名前または対象", "監視設定（10進数）", "監視設定（16進数）", "監視設定（文字列）", "監視設定（文字列非短縮）", "監視開始日時", "変化検出日時", "変化、または、エラーのタイプ", "変化、または、エラーのタイプ番号", "変化対象のパス\r\nエラーの場合はエラー内容", "名前変更の場合は旧名\r\n他の場合は\"\"", "InfoA の絶対パス", "InfoA の相対パス", "InfoA のパス部分", "InfoA のファイル名部分（拡張子を含む）", "InfoA のファイル名部分（拡張子を含まない）", "InfoA の拡張子", "InfoA のファイル・サイズ", "InfoA のファイル・サイズ数値", "InfoA の作成日時", "InfoA の書き込み日時", "ファイル添付指定時に検出した\r\nファイル、フォルダのリスト", "ウインドウ・ハンドル", "プロセス番号", "識別名", "ホスト名", "マシン名", "IPアドレスV4", "IPアドレスV6", "ユーザ名"};
			loCommand				= new List<Process>();
			mtMail					= new Mutex();
			sbMailBody				= new StringBuilder( 4096 );
			quMail					= new Queue<MailMessage>();
			lsMailAttach			= new List<string>();
			loCmdDispose			= new List<Process>();
			bErrorIconAuto			= true;
			nErrorIcon				= 60000;
			dtDetectIcon			= DateTime.MinValue;
			dtErrorIcon				= DateTime.MinValue;

			sTtRtLog				= "";	// ロード後に "Ctrl + R" が追加される。
			lsIniFile				= new List<string>();
			daClearTime				= new double[]{ 5, 10, 30, 60, 120, 180, 300, 600, 1800, 3600, 21600, 86400 };
			quPlaySound				= new Queue<string>();

			bUseNotepad				= true;
			oColorNormal			= Color.FromName( "Window" );
			oColorActive			= Color.FromName( "GradientActiveCaption" );
			oColorHighlight			= Color.FromKnownColor( KnownColor.MenuHighlight );

			dtTooltipRegex			= DateTime.MinValue;
			uConfigNormal			= 8191u;
			sMenuSpaceSc			= "";
			nRegexMatch				= -1;
			daMenuBuffer			= new double[]{ 4, 8, 16, 32, 64, 128, 256, 512, 1024 };
			oLaLinePen				= new Pen( Color.LightGray );
			loWatchPathRel			= new List<CWatchPathRel>();

			// The designer controls only exist after this call, so every statement below that
			// touches a control must stay after it.
			InitializeComponent();
			if( Program.DpiScaling )
				CorrectLayoutDpiScaling();

			grWatchItem.MouseUp		+= new MouseEventHandler( ControlMouseUp );
			grRun.MouseUp			+= new MouseEventHandler( ControlMouseUp );
			grCredential.MouseUp	+= new MouseEventHandler( ControlMouseUp );

			laLineV.BorderStyle		= BorderStyle.None;
			laLineH.BorderStyle		= BorderStyle.None;

			sMyName					= Program.sMyName;
			rtError.BackColor		= oRtErrorBgColor;
			tbError.BackColor		= rtError.BackColor;

			// RtbScrollDown unboxes Tag with (int). A null Tag would throw there, so both boxes
			// need an int before any scrolling happens.
			rtError.Tag				= 0;
			rtLog.Tag				= 0;


			//--------  RichTextBox  --------
			cxSubFolder.Controls.Add( laSubFolder );
			laSubFolder.Dock		= DockStyle.Fill;
			nBtSetAllQualify		= btSetAll.Left;
			eLogSeparate			= eLogSepDefault;
			GetLogJustify();
			SetLogJustify();
			tbError.Controls.Add( rtError );
			rtError.Dock			= DockStyle.Fill;
			tbLog.Controls.Add( rtLog );
			rtLog.Dock				= DockStyle.Fill;

			// The help box is built in code and docked into pgHelp. Its MouseMiddle delegate is
			// assigned only after the settings and arguments have been read, so it follows
			// bMouseMiddle as it stands then.
			rtHelp					= new ReadOnlyRichTextBox();
			rtHelp.BackColor		= SystemColors.Control;
			rtHelp.BorderStyle		= BorderStyle.None;
			rtHelp.ContextMenuStrip	= oCtMenu;
			rtHelp.Dock				= DockStyle.Fill;
			rtHelp.ReadOnly			= true;
			rtHelp.LinkClicked		+= new LinkClickedEventHandler( rtHelp_LinkClicked );
			rtHelp.MouseUp			+= new MouseEventHandler( ControlMouseUp );
			pgHelp.Controls.Add( rtHelp );


			// Gives this culture object the Japanese era calendar for its date formatting.
			oCulInfoJa.DateTimeFormat.Calendar = new JapaneseCalendar();
			// i keeps counting across both tab controls, so Program.naHelpPage needs one entry per
			// page in total. For example, 5 pages plus 2 pages use indices 0 to 6.
			int				i = 0;
			foreach( TabControl oCtrl in new TabControl[]{ taWatchFile, taSummary } )
				foreach( TabPage oPage in oCtrl.TabPages )
					oPage.Tag	= Program.naHelpPage[ i++ ];

			tmViewAdjLog.Tag			= false;
			tmViewAdjError.Tag			= false;
			oTabItemSize				= taWatchFile.ItemSize;

			// Notepad is looked for first in the Windows folder, and then in the system directory.
			sPathNotepad	= Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.Windows ), "notepad.exe" );
			if( !File.Exists( sPathNotepad ) )
				sPathNotepad	= Path.Combine( Environment.SystemDirectory, "notepad.exe" );


			//--------  TabControl  --------
			InitValAndLogVal();

			// The general watcher comes first, followed by the eight single-filter watchers in the
			// order their filters are set below.
			oaWatchers	= new FileSystemWatcher[]
			{
				oWatcher, oWatcherFileName, oWatcherDirectoryName, oWatcherAttribute, oWatcherSize,
				oWatcherLastWrite, oWatcherLastAccess, oWatcherCreationTime, oWatcherSecurity
			};

			// Several checkboxes (such as cxDirCreate) also appear in oaDirectory and oaItemDir,
			// so one control can be reached through more than one array.
			oaWatchItem	= new CheckBox[]
			{
				cxFileCreate, cxFileDelete, cxFileRename, cxDirCreate, cxDirDelete,
				cxDirRename, cxAttributes, cxSize, cxLastWrite, cxLastAccess, cxCreationTime, cxSecurity
			};

			oaRadio	= new RadioButton[]
			{
				rbAnonymous, rbUserPass, rbSystem
			};

			oaDirectory	= new CheckBox[]
			{
				cxDirectoryName, cxDirCreate, cxDirDelete, cxDirRename
			};

			oaItemFile	= new CheckBox[]
			{
				cxFileCreate, cxFileDelete, cxFileRename
			};

			oaItemDir	= new CheckBox[]
			{
				cxDirCreate, cxDirDelete, cxDirRename
			};

			oaCtMenu	= new ContextMenuStrip[]
			{
				oCtMenu, oCtMenuSummary, oCtMenuNi
			};

			oaForbid		= new Control[]
			{
				tbName, tbRunCmd, tbRunArg, cxCmdMinimize, cxUseTls, tbPort,
				tbMailTo, tbSmtpServer, grCredential, tbUser, tbPassword, tbMailFrom
			};

			oaEnableControl	 = new Control[]
			{
				cmPath, grWatchItem, cxEach, btSetAll,
				btNormalSettings, cmBufferSize
			};

			oScreen	= Screen.PrimaryScreen.Bounds;

			// naDetect and oaColor are both sized from saType and indexed by (int)EType. saType
			// therefore needs an entry for the highest EType used, including EType.Total.
			naDetect	= new int[ saType.Length ];
			// This is the fixed gap below the log box. SetLogViewHeight subtracts it so the gap is
			// kept when the boxes are resized.
			nTbLogBottom	= pgWatch.Height - tbLog.Bottom;

			// These Tags record the values the controls hold at this point, before the ini file is
			// read further down.
			ndUpdate.Tag		= ndUpdate.Value;
			ndAverage.Tag		= ndAverage.Value;
			cmTimeUnit.Tag		= cmTimeUnit.SelectedIndex;
			ndDigit.Tag			= ndDigit.Value;
			ndDelta.Tag			= ndDelta.Value;
			cxDisplayZero.Tag	= cxDisplayZero.Checked;
			cxErrorEach.Tag		= cxErrorEach.Checked;

			// SetCmBufferSizeText pairs entry i of this array with naBufferSize[i], so the two
			// arrays must stay in the same order.
			saBufferSize		= new string[]{ "共通設定", "個別設定", "まとめて検出", cxFileName.Text, cxDirectoryName.Text, cxAttributes.Text, cxSize.Text, cxLastWrite.Text, cxLastAccess.Text, cxCreationTime.Text, cxSecurity.Text };
			SetCmBufferSizeText();

			oaColor			= new Color[ saType.Length ];
			ResetColor();
			ResetBtColor();

			// Starts the path box at the root of the executable's path, e.g. "C:\" for a program
			// under C:.
			cmPath.Text			= Path.GetPathRoot( Application.ExecutablePath );


			//--------  フォーム、分割コンテナ幅調整用  --------
			szMinBothVertical			= Size;
			// The minimum sizes come from the designer layout. With the form 900 wide, Panel2 300
			// wide and a splitter of 4, szMinMain.Width is 900 - 300 - 4 = 596.
			szMinMain.Height			= this.Height;
			szMinMain.Width				= this.Width - oSplitContainer.Panel2.Size.Width - oSplitContainer.SplitterWidth;
			szMinSummary.Height			= this.Height;
			szMinSummary.Width			= this.Width - oSplitContainer.Panel1.Size.Width - oSplitContainer.SplitterWidth;
			// For the horizontal layout the panels are stacked, so Panel2's height and the
			// splitter are added to the form height.
			szMinBothHorizontal.Height	= this.Height + oSplitContainer.SplitterWidth + oSplitContainer.Panel2.Size.Height;
			szMinBothHorizontal.Width	= szMinMain.Width;

			nMinMainVertical			= oSplitContainer.Panel1.Size.Width;
			nMinSummaryVertical			= oSplitContainer.Panel2.Size.Width;
			nMinMainHorizontal			= oSplitContainer.Panel1.Size.Height;
			nMinSummaryHorizontal		= oSplitContainer.Panel2.Size.Height;


			//--------  まず設定値を読み込んでおく  --------
			SetAppData();

			// Passing null yields the default log path, kept apart from any path the settings
			// choose.
			sFullDefaultLogFile = sParseLogFilePath( null );

			// The ini location is fixed here, before it is either deleted or read below.
			SetIniFile();

			if( bInitialize )
			{
				string		sErr;
				RemoveIniFile( out sErr );

				if( sErr != null )
				{
					MsgBoxA.MBox( "設定を初期化（ini ファイルを削除）できません。\r\n" + "\r\n" + sErr );
					bInitializeError = true;
					return;
				}
			}
			else
			{
				ReadReproduceIni();
				if( bInitializeError )
					return;
			}


			//--------  起動オプション  --------
			bool		bInit		= false;
			string		sIdName		= null;
			bool		bHelp		= false;
			string		sErrArg;
			// Arguments are parsed only after the settings have been read. An error message is
			// shown and the constructor returns, leaving the watchers unwired.
			GetArgument( this, ref bInit, ref sIdName, ref bHelp, out sErrArg );
			bInitializeError = sErrArg != null;
			if( bInitializeError )
			{
				MsgBoxA.MBox( sErrArg );
				return;
			}

			SetForDpiScalingIf();


			//--------  ここはフォーム作成メソッドの後半で.  --------
			if( nViewAdjust > 0 )
			{
				// Only a positive value replaces the timer intervals, because a Windows Forms
				// Timer rejects an Interval below 1.
				tmViewAdjLog.Interval	= nViewAdjust;
				tmViewAdjError.Interval	= nViewAdjust;
			}
			tmLogSep.Interval			= nLogSeparate;
			RegexSetting( bRegex );
			SetTbPort();
			SetTbLogFile();

			SetLogResume();
			SetBtSetAllAndQualify();
			// The enum value is used directly as the combo index, so the order of the combo items
			// must match the order of the enum.
			cmQualify.SelectedIndex	= (int)eWatchQualifySet;

			// 監視スレッドが開始される前.
			WriteLog( new CLogItem(){ oLog = "起動", bCaught = false, bError = false, eType = EType.Information, dtDate = Program.dtStart } );

			Icon	= oaIcon[ 0 ];
			if( bShowTabOnOff )
				SetTabTextOnAll();
			cxTopMost.Enabled =cxRaise.Checked;


			//--------  イベントハンドラ  --------
			oWatcher.Created					+= new FileSystemEventHandler( onCreated );
			oWatcher.Deleted					+= new FileSystemEventHandler( onDeleted );
			oWatcher.Renamed					+= new RenamedEventHandler( onRenamed );
			oWatcher.Changed					+= new FileSystemEventHandler( onChanged );
			oWatcherFileName.Created			+= new FileSystemEventHandler( onCreatedFileName );
			oWatcherFileName.Renamed			+= new RenamedEventHandler( onRenamedFileName );
			oWatcherFileName.Deleted			+= new FileSystemEventHandler( onDeletedFileName );
			oWatcherDirectoryName.Created		+= new FileSystemEventHandler( onCreatedDirectory );
			oWatcherDirectoryName.Renamed		+= new RenamedEventHandler( onRenamedDirectory );
			oWatcherDirectoryName.Deleted		+= new FileSystemEventHandler( onDeletedDirectory );
			oWatcherAttribute.Changed			+= new FileSystemEventHandler( onChangedAttribute );
			oWatcherSize.Changed				+= new FileSystemEventHandler( onChangedSize );
			oWatcherLastWrite.Changed			+= new FileSystemEventHandler( onChangedLastWrite );
			oWatcherLastAccess.Changed			+= new FileSystemEventHandler( onChangedLastAccess );
			oWatcherCreationTime.Changed		+= new FileSystemEventHandler( onChangedCreationTime );
			oWatcherSecurity.Changed			+= new FileSystemEventHandler( onChangedSecurity );

			// Each watcher has its own Error handler, so a failure can be reported for that
			// watcher alone.
			oWatcher.Error						+= new ErrorEventHandler( onErrored );
			oWatcherFileName.Error				+= new ErrorEventHandler( onErroredFileName );
			oWatcherDirectoryName.Error			+= new ErrorEventHandler( onErroredDirectory );
			oWatcherAttribute.Error				+= new ErrorEventHandler( onErroredAttribute );
			oWatcherSize.Error					+= new ErrorEventHandler( onErroredSize );
			oWatcherLastWrite.Error				+= new ErrorEventHandler( onErroredLastWrite );
			oWatcherLastAccess.Error			+= new ErrorEventHandler( onErroredLastAccess );
			oWatcherCreationTime.Error			+= new ErrorEventHandler( onErroredCreationTime );
			oWatcherSecurity.Error				+= new ErrorEventHandler( onErroredSecurity );


			//--------  その他の初期化  --------
			oWatcherFileName.NotifyFilter		= NotifyFilters.FileName;
			// The general watcher oWatcher is not given a filter here.
			oWatcherDirectoryName.NotifyFilter	= NotifyFilters.DirectoryName;
			oWatcherAttribute.NotifyFilter		= NotifyFilters.Attributes;
			oWatcherSize.NotifyFilter			= NotifyFilters.Size;
			oWatcherLastWrite.NotifyFilter		= NotifyFilters.LastWrite;
			oWatcherLastAccess.NotifyFilter		= NotifyFilters.LastAccess;
			oWatcherCreationTime.NotifyFilter	= NotifyFilters.CreationTime;
			oWatcherSecurity.NotifyFilter		= NotifyFilters.Security;


			//--------  スレッド開始  --------
			oLogDequeue						= new Thread( new ThreadStart( DequeueLog ), 1024 );
			oLogDequeue.IsBackground		= true;
			oLogDequeue.Name				= "DequeueLog";
			oLogDequeue.Start();


			//--------  その他  --------
			rtHelp.MouseMiddle				= bMouseMiddle ? new ReadOnlyRichTextBox.DlgMouseMiddle( rtHelpMouseMiddle ) : null;
			// MailCompleted runs when an asynchronous send on oSmtpClient finishes.
			oSmtpClient.SendCompleted		+= new SendCompletedEventHandler( MailCompleted );
			// nResult receives the registration's result code, and OnSuspendResume is called on
			// suspend and resume.
			hPowerNotify						= SuspendResume.RegisterNotification( OnSuspendResume, Program.bDevEnv, out nResult );
			SummaryInit();

			// Only the newest history entry is restored, and only if bReadNameInput accepts its
			// name. Otherwise the sWatch fields keep their defaults.
			if( cmPath.Items.Count > 0 )
			{
				clHistory		oHs			= (clHistory)cmPath.Items[ 0 ];
				string			sName		= oHs.sName;
				string			sExpand, sAfterPath, sCommentRead, sErrRead;
				if( bReadNameInput( oHs.bRegex, ref sName, out sAfterPath, out sExpand, out sCommentRead, out sErrRead ) )
				{
					bWatchRegex	= oHs.bRegex;
					sWatchPath	= oHs.sPath;
					sWatchName	= sName;
					// sConfig is parsed as hexadecimal, e.g. "1FFF" gives 8191. On failure
					// TryParse leaves uWatchConfig at 0, and a message appears only in the
					// development environment.
					if( !uint.TryParse( oHs.sConfig, NumberStyles.HexNumber, null, out uWatchConfig ) && Program.bDevEnv )
						MsgBoxA.MBox( "frWatchFile(): UInt32.TryParse(uWatchConfig) failed." );
					sPattern	= sAfterPath;
					sDeselect	= sExpand;
					sComment	= sCommentRead;
				}
			}

			// The title is built last because it reads state that everything above has set.
			Text = sTitleBarText( eTitleText );
			SetTip();
		}


		////		////		////		////		////		////		////		////		////		////		////		////

		// デザイン中はアセンブリがロードされていないので出来ない. ただしデザイン中にまず実行する必要がある.
		private void
		ResetColor()
		{
			// Slots not named below keep Color.Empty. The final loop turns those into opaque
			// black.
			Color		crBack		= rtLog.BackColor;
			// FromArgb with a single int below 16777216 has an alpha of zero, so these colours are
			// transparent until the loop at the end sets their alpha.
			Color		crCreate	= Color.FromArgb( 11659702 );
			foreach( EType eType in new EType[]{ EType.Create, EType.FileCreate, EType.FolderCreate, EType.DateCreate } )
			{
				oaColor[ (int)eType ]	= crCreate;
			}

			Color		crDel		= Color.FromArgb( 13158600 );
			foreach( EType eType in new EType[]
			{
				EType.Delete, EType.FileDelete, EType.FolderDelete
			} )
			{
				oaColor[ (int)eType ]	= crDel;
			}

			Color		crRenam		= Color.FromArgb( 15723700 );
			foreach( EType eType in new EType[]
			{
				EType.Rename, EType.FileRename, EType.FolderRename
			} )
			{
				oaColor[ (int)eType ]	= crRenam;
			}

			oaColor[ (int)EType.Attribute ]	= crBack;

			oaColor[ (int)EType.Size ]			= Color.FromArgb( 11974124 );
			oaColor[ (int)EType.DateWrite ]			= Color.FromArgb( 12769528 );
			oaColor[ (int)EType.DateAccess ]		= crBack;
			// DateCreate was already given crCreate above. This later assignment replaces it, so
			// the order of these statements decides its colour.
			oaColor[ (int)EType.DateCreate ]	= Color.FromArgb( 14610101 );
			oaColor[ (int)EType.Security ]		= Color.FromArgb( 16308418 );
			oaColor[ (int)EType.Change ]		= crBack;

			Color		crOch	= Color.FromArgb( 16777088 );
			// Walks the enum by value from Error to Information inclusive, so every member declared
			// between them gets the same colour; inserting or reordering members in EType changes
			// which types this loop covers.
			for( EType eType = EType.Error; (int)eType <= (int)EType.Information; eType++ )
			{
				oaColor[ (int)eType ]	= crOch;
			}
			oaColor[ (int)EType.Total ]		= Color.FromArgb( 12189695 );

			// ORs 0xff000000 into every entry, making it fully opaque while keeping its red, green
			// and blue. This includes the copied background colour.
			for( int i = 0; i < oaColor.Length; i++ )
				oaColor[ i ]	= Color.FromArgb( oaColor[ i ].ToArgb() | unchecked( (int)0xff000000 ) );
		}

		private void
		RegexSetting(				bool				bValue )
		{
			// The old value is kept so that nRegexMatch is reset only when regex mode is actually
			// switched on.
			bool	bOldValue	= bRegex;
			bRegex				= bValue;
			// Each '§' in the tooltip template is replaced with the current name delimiter.
			sTooltipRegex		= csTooltipRegex.Replace( '§', cDelimiterName );
			string	sTt			= ( bRegex ? sTooltipRegex
				+ "\r\n" + "\r\n" + "・ 監視時を除きこのラベルのダブル・クリックで「正規表現で対象を指定する」が切り替わります。"
				+ "\r\n" + "・ テキスト・ボックスの右クリック・メニューから表示させると長時間表示できます。" : "ラベルのダブル・クリックで「正規\r\n表現で対象を指定する」が切り\r\n替わります。(監視時を除く)" );
			laName.Text			= ( bRegex ? csRegexMark : csNotRegexMark );
			laName.BorderStyle	= ( bRegex ? BorderStyle.Fixed3D : BorderStyle.None );
			ttGeneral.SetToolTip( laName, sTt );
			ttGeneral.SetToolTip( tbName, bRegex ? csTipTbNameRegex : csTipTbName );

			if( bRegex )
			{
				// dtTooltipRegex holds the time when the regex tooltip should disappear. While
				// more than 1 ms remains, the tooltip is shown again for that remaining time. With
				// the default MinValue the difference is negative, so nothing is shown.
				double		dRemain		= ( dtTooltipRegex - DateTime.Now ).TotalMilliseconds;
				if( 1 < dRemain )
					ShowTipRegex( (int)dRemain );	// dRemain は計算する前にメソッド内で DateTime.Now を取る為不正値にはならない.
				if( bRegex != bOldValue )
					nRegexMatch	= -1;
			}
			else
				HideTooltipRegex();
		}

		private void
		SetCmBufferSizeText()
		{
			int			nCmIndex	= cmBufferSize.SelectedIndex;
			// Items are rebuilt only when their count differs from naBufferSize. Otherwise their
			// texts are replaced in place, which keeps the current selection.
			bool		bCreate		= !( cmBufferSize.Items.Count == naBufferSize.Length );

			// bDisable is set to true while items change and its previous value is put back at the
			// end.
			bool		bOldDisable	= bDisable;
			bDisable				= true;

			if( bCreate )
				cmBufferSize.Items.Clear();
			for( int i = 0; i < naBufferSize.Length; i++ )
			{
				string	sItem;
				// Entry 1 and the selected entry show only their label. The others get the size
				// appended with group separators, e.g. 8192 becomes "Label 8,192".
				if( i != 1 && i != nCmIndex )
					sItem	= saBufferSize[ i ] + " " + naBufferSize[ i ].ToString( "#,0" );
				else
					sItem	= saBufferSize[ i ];

				if( bCreate )
					cmBufferSize.Items.Add( sItem );
				else
					cmBufferSize.Items[ i ]	= sItem;
			}
			// Clear drops the selection, so the old index is restored only after a rebuild.
			if( bCreate )
				cmBufferSize.SelectedIndex	= nCmIndex;

			bDisable				= bOldDisable;
		}

		private void
		SetLogViewHeight(		bool?				bVisible	= null )
		{
			// The vertical gap between the path box and the name box is reused as the spacing
			// between boxes.
			int			iLogTop	= tbName.Top - cmPath.Bottom;
			// This is the height of about three text lines. The error and log boxes switch to both
			// scrollbars only when they are taller than this.
			int			iMaxEt	= ( tbName.Height - 4 ) * 3 + 5;

			// Nothing is laid out while the main panel is collapsed.
			if( oSplitContainer.Panel1Collapsed )
				return;

			int			iEtMin	= tbName.Height + 1;

			// RTL 毎の高さ決め.
			bool		bDynEt	= !( nRtErrorHeight == -1000 );

			// Error/Log 表示.
			bool		bEt		= bVisible != null ?
									( (bool)bVisible == true ) :
									( nRtErrorHeight <= -999 ||
									  eRtError == ERtError.Show ||
									  eRtError == ERtError.Auto && rtError.Text != "" );

			int			nEt, nLo;
			if( bEt )
			{
				// Error 表示時再計算.
				int		iEt;
				// 上枠 + 余白 + [ 下余白 + 下枠 + 下余白 + Log + 下余白 + 下枠 ]
				if( !bDynEt )
					iEt		= pgWatch.Height - nTbLogBottom - tbName.Bottom - iLogTop;
				else
				{
					// A positive nRtErrorHeight is a line count, e.g. 3 lines with a 20-pixel text
					// box give (20 - 4) * 3 + DpiScl(5) pixels. A negative value is a share of the
					// free height in thousandths, so -nRtErrorHeight / 1000 scales the available
					// space.
					iEt		= nRtErrorHeight > 0 ?
						( tbName.Height - 4 ) * nRtErrorHeight + DpiScl( 5 ) :	// 指定行数.
						( pgWatch.Height - nTbLogBottom - tbName.Bottom - iLogTop ) * -nRtErrorHeight / 1000;

					// Keeps the error box at least one line tall. It is also capped so the log box
					// below keeps at least that height. For example, 400 free pixels with
					// nRtErrorHeight -250 gives 100.
					if( iEt < iEtMin )
						iEt = iEtMin;
					else
					{
						int		iLoMin	= pgWatch.Height - nTbLogBottom - tbName.Bottom - iLogTop - iLogTop;
						if( ( iLoMin - iEt ) < iEtMin )
							iEt = iLoMin - iEtMin;
					}

				}
				tbError.Height	= iEt;

				// rtError fills tbError, so its height follows the value just set.
				rtError.ScrollBars	= rtError.Height > iMaxEt ?
					RichTextBoxScrollBars.Both : RichTextBoxScrollBars.Vertical;
			}
			tbError.Visible			= bEt;

			// Log 横揃え.
			if( bDynEt )
			{
				// The log box starts one gap below the error box when that is shown, or below the
				// name box when it is not, and stretches down to the fixed bottom gap.
				int		iLogTop2=  bEt ? tbError.Bottom + iLogTop : tbName.Bottom + iLogTop;
				tbLog.Top		= iLogTop2;
				tbLog.Height	= pgWatch.Height - iLogTop2 - nTbLogBottom;
			}

			// Log 表示.
			tbLog.Visible			= bDynEt;

			// 表示域確定のときの　RTL 表示.
			nEt	= bEt ? tbError.Height : 0;
			nLo	= bDynEt ? tbLog.Height : 0;
			// The last line is brought back into view only when a box's height has actually
			// changed since the previous call.
			if( nEt != nErrorHeight )
				RtbLastLineFirstCol( rtError, false );
			if( nLo != nLogHeight )
				RtbLastLineFirstCol( rtLog, false );

			// スクロール設定.
			rtLog.ScrollBars		= cxWordWrap.Checked || nLo <= iMaxEt ?
									RichTextBoxScrollBars.Vertical : RichTextBoxScrollBars.Both;
			// These heights are stored for the comparison on the next call.
			nErrorHeight			= nEt;
			nLogHeight				= nLo;
		}

		private void
		RtbScrollDown(				RichTextBox			oRtb,
									bool				bForce )
		{
			// Returns when line adjustment is off, or when the call is not forced and the caret is
			// more than Tag characters from the end. For example, with TextLength 1000, Tag 50 and
			// SelectionStart 900, nothing scrolls.
			if( !bViewAdjLine || !bForce && oRtb.SelectionStart < ( oRtb.TextLength - (int)oRtb.Tag ) )
				return;
			// A WM_VSCROLL with wParam 1 (SB_LINEDOWN) scrolls the box down by one line.
			SendMessage( oRtb.Handle, WM_VSCROLL, 1, 0 );
		}

		// 分割コンテナ配置時.
		private void
		SetFormPaneMinSize()
		{
			bool		bVert	= oSplitContainer.Orientation == Orientation.Vertical;
			bool		bMain	= !oSplitContainer.Panel1Collapsed;
			bool		bSummary= !oSplitContainer.Panel2Collapsed;

			Size		szNew;
			// The minimum form size depends on which panels are shown and, when both are, on the
			// splitter orientation.
			if( bMain & bSummary )
				szNew	= bVert ? szMinBothVertical : szMinBothHorizontal;
			else
				szNew	= bMain ? szMinMain : szMinSummary;
			MinimumSize	= szNew;

			bool		bOldDisable	= bDisable;
			bDisable				= true;

			// 分割コンテナ・パネルの最小幅.
			if( bMain & bSummary )
			{
				// When only one panel is shown, the hidden panel's minimum becomes 0 and the
				// visible panel keeps its previous minimum.
				oSplitContainer.Panel1MinSize	= bVert ? nMinMainVertical : nMinMainHorizontal;
				oSplitContainer.Panel2MinSize	= bVert ? nMinSummaryVertical : nMinSummaryHorizontal;
			}
			else if( bMain )
			{
				oSplitContainer.Panel2MinSize	= 0;
			}
			else
			{
				oSplitContainer.Panel1MinSize	= 0;
			}
			bDisable				= bOldDisable;
		}

	}
}
