using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Management;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using AboutC = Library.AboutC;
using MsgBoxA = Library.MsgBoxA;

namespace WatchFile {
	/// <summary>
	/// WatchFile メインフォーム
	/// </summary>
	public partial class frWatchFile: Form {
		// -------------------- ウィンドウスタイル

		internal static int GetWindowStyle(IntPtr hWnd) {
			// Returns the window style through GetWindowLong with GWL_STYLE (-16). A 32-bit
			// process calls the 32-bit entry point; a 64-bit process calls the 64-bit one and
			// keeps only the low 32 bits.
			return IntPtr.Size == 4 ? GetWindowLong32(hWnd, -16) : (int)(GetWindowLong64(hWnd, -16) & 0xFFFFFFFFL);
		}

		internal static int GetWindowExStyle(IntPtr hWnd) {
			// The extended-style counterpart, using GWL_EXSTYLE (-20), with the same 32/64-bit
			// split and truncation as GetWindowStyle.
			return IntPtr.Size == 4 ? GetWindowLong32(hWnd, -20) : (int)(GetWindowLong64(hWnd, -20) & 0xFFFFFFFFL);
		}

		// -------------------- InitializeComponent() 後の初期化

		/// <summary>About 初期化</summary>
		void AboutSetSettings() {
			AboutC.SetSettings (sIniFile, !Program.bInitialize, false);
		}

		// -------------------- 設定変更 等

		/// <summary>メニューに 汎用設定 のサブメニューを追加する</summary>
		void AddMenuWatchConfigGeneral(ContextMenuStrip oCtm, ToolStripMenuItem oTsm) {
			// Bit 0x2000 is cleared first, so it never affects whether an item is checked. Each
			// item below is checked when (uCur & uMask) == its Tag, and its Tag becomes the new
			// value when it is clicked.
			uint uCur = uConfig & 0xFFFFDFFFu;
			bool bEnabled = cxEach.Enabled;
			ToolStripMenuItem tsmGeneral = AddMenuItem(oCtm, oTsm, "汎用設定など", "G", false, false, bEnabled);
			tsmGeneral.DropDownItemClicked += WatchConfigGeneralItemClicked;

			// 通常設定
			uint uSet = uConfigNormal;
			uint uMask = 0x1FFFu;
			// If any of the low six bits of the normal setting are set, the check also compares
			// bits 0xC000. For example, with uConfigNormal 0x4E3F the mask is 0xDFFF, so uCur
			// 0x4E3F is checked but 0x0E3F is not.
			if((uSet & 0x3Fu) != 0) {
				uMask |= 0xC000u;
			}
			AddMenuItem(tsmGeneral, "通常設定", "N", (uCur & uMask) == uSet, false, bEnabled).Tag = uSet;
			AddMenuSetNormal(null, tsmGeneral);

			// 作成、削除、名前変更
			uSet = 0x900u;
			// These items compare only the low twelve bits, so the bits above 0xFFF do not affect
			// their check marks.
			uMask = 0xFFFu;
			AddMenuItem(tsmGeneral, "作成", "C", (uCur & uMask) == uSet, true, bEnabled).Tag = uSet;
			uSet = 0x480u;
			AddMenuItem(tsmGeneral, "削除", "D", (uCur & uMask) == uSet, false, bEnabled).Tag = uSet;
			uSet = 0x240u;
			AddMenuItem(tsmGeneral, "名前変更", "R", (uCur & uMask) == uSet, false, bEnabled).Tag = uSet;

			// ファイル、フォルダ
			uSet = 0xE00u;
			ToolStripMenuItem tsm = AddMenuItem(tsmGeneral, "ファイル", "F", (uCur & uMask) == uSet, false, bEnabled);
			tsm.Tag = uSet;
			if(bTipMenuGeneral) {
				tsm.ToolTipText = "ファイルの作成、削除、名前変更";
			}
			uSet = 0x1C0u;
			tsm = AddMenuItem(tsmGeneral, "フォルダ", "L", (uCur & uMask) == uSet, false, bEnabled);
			tsm.Tag = uSet;
			if(bTipMenuGeneral) {
				tsm.ToolTipText = "フォルダの作成、削除、名前変更";
			}
			uSet = 0xFC0u;
			tsm = AddMenuItem(tsmGeneral, "ファイルとフォルダ", "F", (uCur & uMask) == uSet, false, bEnabled);
			tsm.Tag = uSet;
			if(bTipMenuGeneral) {
				tsm.ToolTipText = "ファイルとフォルダの作成、削除、名前変更";
			}

			// 全ての項目
			uSet = 0x4E3Fu;
			// Bits 0x3000 are left out of the comparison. That is why 全項目 (0xFFF under 0xCFFF) is
			// checked only when bits 0xC000 are clear, while 全設定 below ignores every bit above
			// 0xFFF.
			uMask = 0xCFFFu;
			tsm = AddMenuItem(tsmGeneral, "ファイルの全て", "G", (uCur & uMask) == uSet, false, bEnabled);
			tsm.Tag = uSet;
			string sTipGeneral = bTipMenuGeneral ? "ファイルに対する全ての項目。\r\n権限がないなどアクセスできないものは除外します。" : null;
			string sTipInfo = !bWatchQualify && bTipMenuInfo ? "「属性等の対象限定」を有効にして設定します。" : null;
			// Uses whichever tooltip text is present, joins both with CRLF when both are present,
			// and shows no tooltip when neither is.
			tsm.ToolTipText = sTipGeneral == null ? sTipInfo
					: sTipInfo == null ? sTipGeneral : sTipGeneral + "\r\n" + sTipInfo;
			uSet = 0x81FFu;
			tsm = AddMenuItem(tsmGeneral, "フォルダの全て", "M", (uCur & uMask) == uSet, false, bEnabled);
			tsm.Tag = uSet;
			sTipGeneral = bTipMenuGeneral ? "フォルダに対する全ての項目。\r\n権限がないなどアクセスできないものは除外します。" : null;
			tsm.ToolTipText = sTipGeneral == null ? sTipInfo
					: sTipInfo == null ? sTipGeneral : sTipGeneral + "\r\n" + sTipInfo;
			uSet = 0xFFFu;
			uMask = 0xCFFFu;
			AddMenuItem(tsmGeneral, "全項目", "A", (uCur & uMask) == uSet, false, bEnabled).Tag = uSet;

			// 全設定、全非設定
			uSet = 0xFFFu;
			uMask = 0xFFFu;
			AddMenuItem(tsmGeneral, "全設定", "S", (uCur & uMask) == uSet, true, bEnabled).Tag = uSet;
			uSet = 0u;
			uMask = 0xFFFu;
			AddMenuItem(tsmGeneral, "全非設定", "U", (uCur & uMask) == uSet, false, bEnabled).Tag = uSet;
		}

		/// <summary>汎用設定 サブメニューのクリック</summary>
		void WatchConfigGeneralItemClicked(object sender, ToolStripItemClickedEventArgs e) {
			// The clicked item is identified by its text. A Tag that is not a uint is treated as
			// 0.
			string sItem = sMenuClicked(e);
			uint uTag = e.ClickedItem.Tag is uint u ? u : 0u;
			uint uSet;
			switch(sItem) {
			case "通常設定":
				uSet = uConfigNormal;
				break;
			case "通常設定に登録する":
				SaveConfigNormal();
				return;
			case "全項目":
			case "ファイルの全て":
			case "フォルダの全て":
				// Keeps the current 0x3000 bits and takes everything else from the tag. For
				// example, uConfig 0x1FFF with ファイルの全て (0x4E3F) gives 0x4E3F | 0x1000 = 0x5E3F.
				uSet = uTag | (uConfig & 0x3000u);
				break;
			case "名前変更":
			case "ファイル":
			case "フォルダ":
			case "全非設定":
			case "ファイルとフォルダ":
			case "全設定":
			case "作成":
			case "削除":
				// Keeps all four top bits 0xF000 of the current value. For example, uConfig 0xC123
				// with 作成 (0x900) gives 0xC900.
				uSet = uTag | (uConfig & 0xF000u);
				break;
			// Any unrecognised text changes nothing; the message box appears only when running in
			// the development environment.
			default:
				if(Program.bDevEnv) {
					CloseContextMenu();
					MsgBoxA.MBox("AddMenuWatchConfigGeneral(): undefined " + sItem);
				}
				return;
			}

			SetWatchConfig(uSet);
		}

		/// <summary>メニューに 通常設定に登録する を追加する</summary>
		void AddMenuSetNormal(ContextMenuStrip oCtm, ToolStripMenuItem oTsm) {
			// The item is enabled only while btNormalSettings is enabled. Its click is handled by
			// WatchConfigGeneralItemClicked, which calls SaveConfigNormal.
			ToolStripMenuItem tsm = AddMenuItem(oCtm, oTsm, "通常設定に登録する", "K", false, false, btNormalSettings.Enabled);

			string sTip = null;
			if(bTipMenuGeneral) {
				sTip = "項目ページの内容を通常設定に登録します。";
			}
			if(bTipMenuInfo) {
				if(sTip != null) {
					sTip += "\r\n";
				}
				// Shows both values as four-digit hex. The value to be registered is masked with
				// 0x2000 cleared, the same way SaveConfigNormal masks it.
				sTip = sTip + "登録する値: " + (uConfig & 0xFFFFDFFFu).ToString("X4") + "\r\n"
						+ "現在の通常値: " + uConfigNormal.ToString("X4");
				string sDesc = sConfigDesc(uConfigNormal, bConfigAbbr, 30);
				if(sDesc != "") {
					sTip = sTip + "\r\n" + sDesc;
				}
			}
			tsm.ToolTipText = sTip;
		}

		/// <summary>現在の監視条件を通常設定に登録する</summary>
		void SaveConfigNormal() {
			// Stores the current value without bit 0x2000. When the low six bits are all zero,
			// bits 0xC000 are dropped too, matching the mask rule in AddMenuWatchConfigGeneral so
			// the 通常設定 item can still be checked. For example, 0xC900 is stored as 0x0900, and
			// (0xC900 & 0x1FFF) == 0x0900.
			uConfigNormal = uConfig & 0xFFFFDFFFu;
			if((uConfig & 0x3Fu) == 0) {
				uConfigNormal &= 0xFFFF3FFFu;
			}
			SetTooltipBtNormalSetting();
		}

		void ResetRegexCount() {
			// All four counters are reset together under oForLock, so code holding the same lock
			// never sees a partly reset set.
			lock(oForLock) {
				nRegexDetect = 0;
				nRegexMatch = 0;
				nRegexDeselect = 0;
				nRegexNull = 0;
			}
		}

		/// <summary>監視中、条件設定を元として監視を再度開始する</summary>
		void ReWatch() {
			bReWatching = true;								// 再開始処理中

			// The option is copied at the start so that ReWatchDo, which may run after the delay,
			// acts on the value in force when the restart began.
			bReWatchStopIm = bReWatchStopImed;

			// btWatch_Click serves both to stop and to start watching. Here it stops watching at
			// once, before any delay.
			if(bReWatchStopIm) {
				// 直ちに終了へ
				btWatch_Click(null, null);
			}

			if(nReWatchDelay > 0) {
				// The delay is counted in seconds, as in the log message.
				tmReWatch.Interval = nReWatchDelay * cnMsecPerSec;
				tmReWatch.Start();
				// The second placeholder receives null when no process restart is requested, so
				// nothing is appended.
				WriteLog( string.Format("監視開始し直し {0:#,0} 秒後{1}", nReWatchDelay,
						bReWatchReStart ? "（WatchFile 再起動）" : null), false, false);
			} else {
				ReWatchDo();
			}
		}

		void tmReWatch_Tick(object sender, EventArgs e) {
			// The timer is stopped first, so each ReWatch produces only one ReWatchDo.
			tmReWatch.Stop();
			ReWatchDo();
		}

		/// <summary>
		/// 監視を開始し直す
		/// </summary>
		void ReWatchDo() {
			// If watching was stopped at once, bWatching should now be false; otherwise it should
			// still be true. Equal values mean the user changed the watch state during the delay,
			// so the restart is abandoned. For example, a stop at once (true) followed by a manual
			// start (true) aborts.
			if( bReWatchStopIm == bWatching ) {
				WriteLog("監視開始し直し 監視状態が変更されたため中止", false, false);
				return;
			}

			if(!bReWatchStopIm) {
				// 監視を止める
				btWatch_Click(null, null);
			}

			if(bReWatchReStart) {
				// WatchFile の再起動による条件の設定と監視の再開
				string sArg = cxLogFile.Checked ? "-lf \"\" -go" : "-go";
				// On failure the error is logged and watching stays stopped.
				if( !ReStart(true, true, sArg, out string sError) ) {
					WriteLog("監視開始し直し WatchFile 再起動失敗。" + sError, false, true);
					return;
				}
			} else {
				// 監視再開
				btWatch_Click(null, null);
			}
		}

		// -------------------- プロセス再起動

		bool ReStart(bool force, bool saveIni, string arg, out string error) {
			// The separator space is added only when arg is non-empty. "-go" becomes "-go -id " +
			// sMyName, and null becomes "-id " + sMyName.
			arg += (arg == null || arg == "" ? null : " ") + "-id " + sMyName;

			// INI ファイルをアップデートする場合
			if(saveIni) {
				// The INI file is written before the new process starts, so that process reads the
				// current settings.
				UpdateIni();
			}

			// ログファイルにより排他制御している場合
			bool bExclusive = cxLogFile.Checked;
			if(bExclusive) {
				// The log file box is unchecked before launching, ending the exclusive control
				// through the log file described above. The new process receives -lf "".
				cxLogFile.Checked = false;
				arg += (arg == null || arg == "" ? null : " ") + "-lf \"\"";
			}

			// 再起動
			try {
				// Dispose releases only this Process object; the started process keeps running.
				Process.Start(Application.ExecutablePath, arg).Dispose();
			}
			catch(Exception ex) {
				error = ex.Message;
				// On failure the box is checked again while eLogFile is temporarily Checked, and
				// then eLogFile is restored to its saved value.
				if(bExclusive) {
					// 閉じない
					CheckState esv = eLogFile;
					eLogFile = CheckState.Checked;
					cxLogFile.Checked = true;
					eLogFile = esv;
				}
				return false;
			}

			bQuitClose = force;				// （開発用）強制終了する場合がある
			// After a successful start this instance turns off INI updating, marks itself as
			// closing and closes. Error is null on this path.
			eUpdateIni = CheckState.Unchecked;
			bCloseForm = true;
			Close();
			error = null;
			return true;
		}

		// -------------------- Win32 API メッセージ

		/// <summary>
		/// Win32 API メッセージからの、コマンド実行の呼び出し用。
		/// </summary>
		[System.Security.Permissions.SecurityPermission(
				System.Security.Permissions.SecurityAction.Demand, UnmanagedCode = true)]
		protected override void WndProc(ref Message m) {
			// Both messages are passed to ExecuteWinCmd and then still go to the base WndProc.
			switch(m.Msg) {
			// ProcessStartInfo.Arguments による起動など WM_COPYDATA
			case WM_COPYDATA:
			// 他の WatchFile プロセスの起動など WM_APP
			case WM_APP:
				ExecuteWinCmd(ref m);
				break;
			}

			base.WndProc( ref m );
		}

		/// <summary>
		/// WndProc() から呼ばれ、メッセージによるコマンドを UI スレッドで実行する。
		/// </summary>
		/// <returns>処理状態</returns>
		internal EStatus ExecuteWinCmd(ref Message m) {
			string sWm;
			long lCmd;
			long lOpt;
			Program.COPYDATASTRUCT? oCds;

			switch(m.Msg) {
			// ProcessStartInfo.Arguments による起動など
			case WM_COPYDATA:
				// WM_COPYDATA carries no command number, so it is handled as the Log command with the
				// data taken from the structure in LParam.
				lCmd = (long)EWinCmd.Log;
				// WM_COPYDATA has no command number, so the command is fixed and the data is
				// marshalled from the structure that LParam points to.
				oCds = (Program.COPYDATASTRUCT)m.GetLParam (typeof(Program.COPYDATASTRUCT));
				sWm = null;
				lOpt = 0L;
				break;
			// 他の WatchFile プロセスの起動など
			case WM_APP:
				sWm = "WM_APP";
				// For WM_APP, WParam carries the command number and LParam carries its option.
				lCmd = m.WParam.ToInt64();
				lOpt = m.LParam.ToInt64();
				oCds = null;
				break;
			default:
				return EStatus.Error;
			}

			// The status starts as Condition, is handed to CWinCmdExec, and is read back after
			// Exec.
			EStatus sts = EStatus.Condition;
			Action act = () => {
				CWinCmdExec oExec = new CWinCmdExec(){ oForm = this, cmd = lCmd, sWm = sWm, opt = lOpt, sts = sts, cds = oCds };
				oExec.Exec();
				sts = oExec.sts;
			};

			// UI スレッドで実行する
			if( this.InvokeRequired ) {
				// Invoke blocks until the action has run on the UI thread, so sts holds the result
				// before it is returned.
				this.Invoke(act);
			} else {
				act();
			}

			return sts;
		}

		/// <summary>
		/// 全角の数字、符号などを半角にしてから整数に変換する。
		/// 0x で始まる場合は 16 進数とする。
		/// </summary>
		/// <param name="str">整数を表す文字列</param>
		/// <param name="res">変換した整数値</param>
		/// <returns>成功でtrue</returns>
		internal static bool TryParseInt(string str, out int res) {
			string s = str;
			// Each full-width character is replaced by the half-width character at the same index
			// of the second string, with ー also becoming '-'. For example, "０ｘ１Ａ" becomes "0x1A".
			// A null str throws at Replace.
			for(int i1=0; i1 < "ー－＋．０１２３４５６７８９ａｂｃｄｅｆｘＡＢＣＤＥＦＸ".Length; i1 ++) {
				s = s.Replace( "ー－＋．０１２３４５６７８９ａｂｃｄｅｆｘＡＢＣＤＥＦＸ"[i1],
								"--+.0123456789abcdefxABCDEFX"[i1] );
			}

			NumberStyles style = NumberStyles.HexNumber;
			// More than two characters are required, so "0x" alone is parsed as decimal and fails.
			// A leading sign prevents hex, so "-0x10" also fails.
			bool b16 = s.Length > 2 && s[0] == '0' && (s[1] == 'x' || s[1] == 'X');
			if(! b16) {
				// 16 進数でない場合
				style = NumberStyles.Integer | NumberStyles.AllowExponent;
			}

			if(style==NumberStyles.HexNumber) {
				// The prefix is removed because HexNumber accepts only hex digits. "0x1A" is
				// parsed as "1A", giving 26.
				s = s.Substring(2);
			}

			return int.TryParse( s, style, null, out res );
		}

		/// <summary>
		/// ログ一時停止機能の使用を設定する
		/// </summary>
		void SetLogPauseUse(bool bUse) {
			bLogPauseUse = bUse;

			// After the flag changes, SwitchLogPause is called if a pause is still active, and the
			// button state is refreshed.
			SetLogResume();
			if( bLogPause ) {
				SwitchLogPause();
			}
			SetBtLogStopAndPause();
		}

		void SetLogQue(bool bUse) {
			bLogQueue = bUse;

			SetLogResume();
			SetBtLogStopAndPause();
			if( bLogPause ) {
				SwitchLogPause();
			}

			// Switching the queue on or off also resets the overflow count.
			nLogQueueOverflow = 0;
		}

		// ----

		/// <summary>システム 中断 または 復帰関連の操作 WriteLog()
		/// 
		/// 中断：
		/// ・中断開始日時を登録。
		/// ・監視中はグループを追加し表示などさせる。
		/// 復帰：
		/// ・中断時間の合計を更新。
		/// ・監視中はグループ見出しの合計時間を更新。
		/// </summary>
		void OnSuspendResume(bool suspend) {
			// アプリケーションに通知
			AboutC.SuspendResume(suspend);

			// 復帰で利用
			DateTime date = DateTime.Now;

			string line = null;
			bool bFlush = false;

			if(suspend) {
				// --- システム 中断

				// 中断した時刻を記録
				dtSuspend = date;

				line = "システム中断";
				bFlush = true;

				// 監視中ならグループを追加して記入
				if(bWatching && !bSuspended) {
					// lvSummary is changed under mtLvSummary. bSuspended ensures the group is
					// added only once while watching, however many suspend notices arrive.
					mtLvSummary.WaitOne();
					{
						bSuspended = true;

						lvSummary.Groups.Add( new ListViewGroup("システム中断") );

						for(int i1=0; i1 < lvSummary.Items.Count; i1 ++) {
							// Every current item is moved into group 0, whose header is updated
							// with the total time on resume.
							lvSummary.Items[i1].Group = lvSummary.Groups[0];
						}
					}
					mtLvSummary.ReleaseMutex();
				}

				// 常に INI ファイルに変更を反映する
				if(eUpdateIni == CheckState.Checked) {
					// The INI file is written on suspend only when INI updating is Checked.
					UpdateIni();
				}
			}
			else {
				// --- システム 復帰

				TimeSpan ts = date - dtSuspend;
				line = "システム復帰\u3000中断時間 " + sElapsedTime(ts, 0, true);

				// 監視中
				if(bWatching) {
					// The total grows only while watching. For example, suspensions of 5 and 3
					// minutes show 8 minutes in the group header.
					tsSuspend += ts;

					// グループ見出し文字列を更新
					lvSummary.Groups[0].Header = "中断時間 " + sElapsedTime(tsSuspend, 0, false);
				}
			}

			// サマリログにログ新規登録
			CLogItem log = new CLogItem() { oLog = line, bCaught = false, bError = false,
											eType = EType.Information, dtDate = date };
			WriteLog(log);

			// ログファイルがある場合のみ
			if(bLogFile) {
				WriteLogSummary(line, false);

				if( bFlush ) {
					// 自動 Flush を使用していない場合は、確実に更新する
					if(! oWriter.AutoFlush) {
						oWriter.Flush();
						oWriterSummary.Flush();
					}
				}
			}
		}

		// ----

		/// <summary>指定された INI ファイルを削除する</summary>
		static void RemoveIniFile(out string sError) {
			// A missing file is not an error. A failed delete is returned as sError instead of
			// being thrown.
			sError = null;
			if(! File.Exists(sIniFile)) {
				return;
			}

			try {
				File.Delete(sIniFile);
			}
			catch(Exception ex) {
				sError = ex.Message;
			}
		}

		#region DPI スケーリング対応

		/// <summary>DPI スケーリングに合わせてコントロールの位置と大きさを補正する</summary>
		void CorrectLayoutDpiScaling() {
			Size size = DpiSclSize(33, 23);
			laPath.Size = size;
			laName.Size = size;

			int width = DpiScl(285);
			cmPath.Width = width;
			int gap = DpiScl(3);
			// Each Top is computed from the Bottom of the control above it, so cmPath must be
			// sized first, then tbName, then tbError.
			int top = cmPath.Bottom + gap;
			laName.Top = top;
			tbName.Top = top;
			tbName.Width = width;
			tbError.Top = tbName.Bottom + gap;

			width = DpiScl(322);
			tbError.Width = width;
			tbLog.Width = width;
			tbLog.Height = DpiScl(76);

			grCredential.Top = DpiScl(64);
			grCredential.Size = DpiSclSize(318, 36);

			size = DpiSclSize(73, 15);
			laSmtpServer.Size = size;
			laUser.Size = size;
			laPassword.Size = size;
			laMailFrom.Size = size;
			laMailTo.Size = size;
			tbMailTo.Width = DpiScl(244);
		}

		void SetForDpiScalingIf() {
			Program.SetForDpiScalingIf(this, false);
		}

		#endregion

		#region ディスプレイ解像度変更 DPI スケーリング

		void SystemEventsDisplaySettingsChanged(object sender, EventArgs e) {
			// 変更を検出した時刻
			DateTime dtBefore = DateTime.Now;

			Action act = () => {
				// 変更された RAW DPI を得る
				int nRaw = Program.ScreenDpi(null, Program.MDT_DPI.RAW, out string sErr);
				if(sErr != null) {
					if(Program.bDevEnv) {
						MsgBoxA.MBox( "SystemEventsDisplaySettingsChanged(): ScreenDpi(): " + sErr );
					}
					return;
				}
				// If the raw DPI is unchanged, nothing is logged or shown.
				if(nRaw == Program.DpiRaw) {
					return;
				}

				int nDpiRawBefore = Program.DpiRaw;	// 変更前
				Program.DpiRaw = nRaw;				// 変更後

				float fActualScale = Program.DpiScale * 100;	// 実際の尺度
				// The displayed scale is the actual scale multiplied by start raw DPI divided by
				// new raw DPI. For example, with DpiScale 1.5, start 96 and new 144, 150 × 96 /
				// 144 = 100, shown as "100 %".
				string sScale = string.Format("{0} %", (int)Math.Round(fActualScale * Program.DpiRawStart/nRaw));

				string line = string.Format("ディスプレイ解像度変更 {0} dpi から {1} dpi、スケール {2}",
						nDpiRawBefore, nRaw, sScale);
				WriteLog(line, false, false);

				// The dialog appears only when the DPI differs from the value at startup and has
				// not been suppressed.
				if(nRaw != Program.DpiRawStart && !bNoDpiDialog) {
					CloseContextMenu();
					line = "ディスプレイの解像度が変わり、表示が整合しなくなりました。起動し直すと表示が見やすくなります。" +
							"Shift を押しながらでは、今後、このメッセージを省略します。\r\n\r\n" +
							( sErr ?? "（参考）\r\n"
						 	+ string.Format("起動時(EFFECTIVE) {0} dpi、RAW {1} dpi、", Program.DpiEffective, Program.DpiRawStart)
							+ string.Format("スケール {0} %\r\n", (int)Math.Round(fActualScale) )
							+ string.Format("変更前 RAW {0} dpi、現在 RAW {1} dpi、スケール {2}",
									nDpiRawBefore, nRaw, sScale)
						);
					// 通常表示のときだけフォームを親にする
					if( MsgBoxA.MBox( this.WindowState == FormWindowState.Normal && this.Visible ? this : null,
								line )
							== DialogResult.OK ) {
						// Holding Shift exactly when OK is confirmed suppresses this dialog from
						// then on.
						bNoDpiDialog = (Control.ModifierKeys == Keys.Shift);
					}
				}

				// 表示時間
				double msElapsed = (DateTime.Now - dtBefore).TotalMilliseconds;
				if(msElapsed < cnTootipShow) {
					// Waits until at least cnTootipShow ms have passed since detection, plus a
					// random extra of up to cnTootipShow ms. The Wait blocks the calling thread.
					Delay(cnTootipShow - msElapsed + new Random().Next(cnTootipShow)).Wait();
				}

				// ツールチップのアイコンが残る現象が起こったりする
				if(oNotifyIcon.Visible) {
					// Hiding and showing the tray icon again redraws it after the display change.
					oNotifyIcon.Visible = false;
					oNotifyIcon.Visible = true;
				}
			};

			// The handler is unsubscribed while it runs, so display changes raised during the
			// dialog or the wait do not re-enter it. It is resubscribed afterwards.
			Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= SystemEventsDisplaySettingsChanged;
			if(this.InvokeRequired) { this.Invoke(act); } else { act(); }
			Microsoft.Win32.SystemEvents.DisplaySettingsChanged += SystemEventsDisplaySettingsChanged;
		}

		#endregion

		/// <summary>待機する</summary>
		internal static Task Delay(double milliseconds) {
			// A one-shot timer completes the task and disposes of itself in its Elapsed handler,
			// which runs on a thread-pool thread. Because of this, a caller on the UI thread can
			// Wait on the task without deadlocking.
			var tcs = new TaskCompletionSource<bool>();
			System.Timers.Timer timer = new System.Timers.Timer() {
				Interval = milliseconds,
				AutoReset = false
			};
			timer.Elapsed += (object sender, System.Timers.ElapsedEventArgs ea) => {
				timer.Dispose();
				tcs.TrySetResult(true);
			};
			timer.Start();
			return tcs.Task;
		}

		// -------------------- パス等の探索

		#region PathExt

		/// <summary>実行ファイルを探索して絶対パスを返す</summary>
		/// <param name="srch">探索する実行ファイル。フォルダ指定付きだったり</param>
		/// <param name="envPath">null で環境変数 PATH を参照</param>
		/// <param name="envPathExt">null で環境変数 PATHEXT を参照</param>
		/// <returns>絶対パス。無い時は null</returns>
		internal static string SearchExeFile(string srch, string[] envPath, string[] envPathExt) {
			if( srch == null ) {
				throw new ArgumentNullException("srch");
			}
			// GetDirectoryName returns null for a root such as "C:\", which is rejected. A name
			// with a directory part is only checked for existence and is never searched along
			// PATH.
			string path = Path.GetDirectoryName(srch);
			if(path == null) {
				throw new ArgumentException("SeartcPath(): Root が指定された。");
			}
			if(path != string.Empty) {
				return File.Exists(srch) ? srch : null;
			}

			// ---

			if(envPath == null) {
				// 環境変数 PATH
				envPath = EnvPath;
				// PATH is read once and cached in EnvPath. If PATH is undefined, the Split call on
				// null throws.
				if(envPath == null) {
					envPath = Environment.GetEnvironmentVariable("PATH").Split(
							EnvSep,
							StringSplitOptions.RemoveEmptyEntries);
					EnvPath = envPath;
				}
			}

			if(envPathExt == null) {
				envPathExt = EnvPathExt;
				if(envPathExt == null) {
					// 環境変数 PATHEXT
					string ext = Environment.GetEnvironmentVariable("PATHEXT");
					envPathExt = ext.Split( EnvSep, StringSplitOptions.RemoveEmptyEntries );
					EnvPathExt = envPathExt;
				}
			}

			// ---

			bool hasExt = Path.GetExtension(srch) != string.Empty;
			// Tries the name as given, then the name with each PATHEXT extension appended. For
			// example, "cmd" in directory v tries v\cmd, then v\cmd.COM, v\cmd.EXE and so on in
			// PATHEXT order.
			string Srch(string v) {
				string spe = Path.Combine(v, srch);
				if(File.Exists(spe)) {
					return spe;
				}

				// 拡張子を含んでいるなら、PATHEXT の拡張子を付けて探さない
				if(hasExt || envPathExt.Length == 0) {
					return null;
				}

				foreach( string ext in envPathExt ) {
					string speSD = spe + ext;
					if(File.Exists(speSD)) {
						return speSD;
					}
				}

				return null;
			}

			// The current directory is searched before any PATH entry, and the first match found
			// is returned.
			string sol = Srch(".");
			if(sol != null) {
				return sol;
			}

			foreach( string v in envPath ) {
				sol = Srch(v);
				if(sol != null) {
					return sol;
				}
			}

			return null;
		}

		#endregion

		/// <summary>使用中のリソースをすべてクリーンアップします。</summary>
		protected override void Dispose( bool disposing ) {
			// The designer components container is disposed only on an explicit Dispose, not
			// during finalization.
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
