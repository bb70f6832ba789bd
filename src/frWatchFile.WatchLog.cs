/*
 * Handles the watch form's file and folder pickers, starting and stopping a watch, elapsed-time
 * text, and the path every log item takes to the screen, log file, mail and external commands.
 * StartWatch validates settings, configures the FileSystemWatcher objects, resets per-session
 * state and enables events last; StopWatch does the reverse and logs a summary built from the
 * naDetect counters. Log items enter through WriteLog, which may run off the UI thread and either
 * drops, queues or hands them to WriteLogDo on the UI thread. WriteLogDo formats through
 * sLogString, appends and trims the RichTextBoxes, then triggers DoAction, mail, RunCommandProc
 * and rewatch in that order. Shared state includes bWatching, quLogQueue, naDetect and
 * loWatchPathRel.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace WatchFile {
	/// <summary>
	/// ファイル監視フォーム
	/// </summary>
	public partial class frWatchFile: Form {

		/// <summary>
		/// When bCmdMailBt() is false the button picks a file; otherwise a left click toggles the
		/// external command check and a right click, read from the static Control.MouseButtons at
		/// click time, does nothing.
		/// </summary>
		private void btFile_Click(object sender, EventArgs e) {
			if(!bCmdMailBt()) {
				//-----ファイル選択
				SelectFile();
			} else if(MouseButtons == MouseButtons.Right) {
				//-----右ボタンでは何もしない
			} else {
				//-----外部コマンドチェックを設定／解除
				ChangeCxRunCmdChecked();
			}
		}

		/// <summary>
		/// The dialog is seeded with the current folder and, only when not in regex mode, the
		/// current name, so a regex pattern never lands in the file name box; CheckFileExists is
		/// off so a file that does not exist yet can be chosen.
		/// </summary>
		private void SelectFile() {
			string sPath = cmPath.Text;
			if(System.IO.Directory.Exists(sPath))
				oFileDialog.InitialDirectory = sPath;
			if(!bRegex)
				oFileDialog.FileName = tbName.Text;
			oFileDialog.CheckFileExists = false;
			oFileDialog.CheckPathExists = true;
			oFileDialog.Title = "監視するファイル選択";

			if(WindowState == FormWindowState.Minimized)
				ShowFrWatchFile();

			if(oFileDialog.ShowDialog(this) != DialogResult.OK)
				return;
			string sSelect = oFileDialog.FileName;
			if(sSelect.Length == 0)
				return;
			// FileInfo splits the choice, e.g. C:\logs\a.txt becomes path C:\logs and name a.txt.
			FileInfo oFileInfo = new FileInfo(sSelect);
			cmPath.Text = oFileInfo.DirectoryName;
			tbName.Text = oFileInfo.Name;
		}

		/// <summary>
		/// Same button scheme as btFile_Click, but the toggled check is the mail one.
		/// </summary>
		private void btFolder_Click(object sender, EventArgs e) {
			if(!bCmdMailBt()) {
				//-----フォルダ選択
				SelectFolder();
			} else if(MouseButtons == MouseButtons.Right) {
				//-----右ボタンでは何もしない
			} else {
				//-----メールチェックを設定／解除
				ChangeCxSendMailChecked();
			}
		}

		/// <summary>
		/// A chosen folder is stored as its parent in the path box and its own name in the name
		/// box, so watching a folder is expressed the same way as watching a file.
		/// </summary>
		private void SelectFolder() {
			string sPath = cmPath.Text;
			if(Directory.Exists(sPath))
				oFolderDialog.SelectedPath = sPath;
			if(oFolderDialog.ShowDialog(this) != DialogResult.OK)
				return;
			string sSelect = oFolderDialog.SelectedPath;
			if(sSelect.Length == 0)
				return;
			string sDir = sSelect;
			string sName = "";
			// A drive root such as C:\ equals its own path root and has no parent, so it stays
			// whole in the path box with an empty name.
			if(sSelect != Path.GetPathRoot(sSelect)) {
				sDir = Path.GetDirectoryName(sSelect);
				sName = Path.GetFileName(sSelect);
			}
			cmPath.Text = sDir;
			btWatch.Focus();
			tbName.Text = sName;
		}

		/// <summary>
		/// 経過時間文字列を返す
		/// 時:分:秒.ミリ秒
		/// </summary>
		/// <param name="dStart">開始日時</param>
		/// <returns>経過時間文字列</returns>
		internal string sElapsedTime(DateTime dStart) => sElapsedTime(DateTime.Now - dStart, 0);
		internal string sElapsedTime(DateTime dStart, int nDigit) => sElapsedTime(DateTime.Now - dStart, nDigit);
		internal string sElapsedTime(DateTime dStart, DateTime dEnd) => sElapsedTime(dStart, dEnd, 0);
		internal string sElapsedTime(DateTime dStart, DateTime dEnd, int nDigit) {
			return sElapsedTime(dEnd - dStart, nDigit);
		}
		internal string sElapsedTime(TimeSpan oSpan) => sElapsedTime(oSpan, 0);
		/// <summary>
		/// Hours appear only when nonzero and then absorb days; minutes get two digits only after
		/// hours, and seconds always two digits plus nDigit decimals. Past one minute a total is
		/// appended: seconds under an hour, minutes (plus seconds when bForceSec) above. Example,
		/// 3725.4 s with nDigit 0 rounds to 3725 s and gives "1:02:05 (62 分)"; 75.6 s with nDigit 1
		/// gives "1:15.6 (76 秒)".
		/// </summary>
		internal string sElapsedTime(TimeSpan oSpan, int nDigit, bool bForceSec = false) {
			StringBuilder sb = new StringBuilder();
			// The span in whole milliseconds is first rounded to nDigit decimals, so 59.5 seconds
			// or more carries into the minute.
			long nUnit = (long)Math.Pow(10, 3 - nDigit);		// 丸める単位(ミリ秒)
			// nUnit is 1000 ms for nDigit 0 and 1 ms for nDigit 3; the integer division drops
			// sub-millisecond ticks before rounding.
			oSpan = TimeSpan.FromMilliseconds(Math.Round((double)(oSpan.Ticks / TimeSpan.TicksPerMillisecond) / nUnit, MidpointRounding.AwayFromZero) * nUnit);

			string s2d = "0";
			// Because TotalHours includes days, 1 day 2 hours prints as "26:".
			if(oSpan.Hours + oSpan.Days != 0) {
				sb.Append(((int)oSpan.TotalHours).ToString("#,0")).Append(":");
				s2d = "00";
			}
			sb.Append(oSpan.Minutes.ToString(s2d)).Append(":");
			s2d = "00";
			if(nDigit > 0)
				s2d = "00." + "".PadRight(nDigit, '0');
			// Seconds and milliseconds are joined into one double so nDigit controls the decimals.
			sb.Append((oSpan.Seconds + oSpan.Milliseconds * 0.001).ToString(s2d));
			if(oSpan.TotalMinutes > 1) {
				sb.Append(" (");
				if(oSpan.TotalHours > 1) {
					sb.Append(oSpan.TotalMinutes.ToString("#,0")).Append(" 分");
					if(bForceSec)
						sb.Append("、").Append(oSpan.TotalSeconds.ToString("#,0")).Append(" 秒");
				} else {
					sb.Append(oSpan.TotalSeconds.ToString("#,0")).Append(" 秒");
				}
				sb.Append(')');
			}
			return sb.ToString();
		}

		/// <summary>
		/// A pending rewatch timer is cancelled first; the title, button and tooltips change only
		/// if the state really flipped, since StartWatch can fail validation and leave bWatching
		/// false.
		/// </summary>
		private void btWatch_Click(object sender, System.EventArgs e) {
			if(tmReWatch.Enabled) {
				tmReWatch.Stop();
				WriteLog("監視開始し直し 中止", false, false);
			}
			bool bStateOld = bWatching;
			if(bWatching)
				StopWatch();
			else
				StartWatch();
			if(bWatching != bStateOld) {
				Text = sTitleBarText(eTitleText);
				btWatch.Text = bWatching ? "監視停止" : "監視開始";
				SetBtActiveColor(btWatch, bWatching);
				SetTooltipWatch(bWatching);
				AllowSetControl(!bWatching);
			}
		}
		/// <summary>
		/// Controls in oaForbid are disabled while watching unless bAllowSet keeps them enabled.
		/// </summary>
		private void AllowSetControl(bool bEnable) {
			bool bEnable2 = bEnable || bAllowSet;
			foreach(Control oControl in oaForbid)
				oControl.Enabled = bEnable2;
		}
		/// <summary>
		/// Raising events is turned off first so no new items arrive, and bWatching is cleared so
		/// WriteLog drops watcher-type items from here on; then pending command and mail delays are
		/// cancelled and logged.
		/// </summary>
		private void StopWatch() {
			WatcherEnableRaisingEvents(false);

			dtWatchStop = DateTime.Now;
			bWatching = false;
			StopUpdate();

			if(tmCmdDelay.Enabled) {
				tmCmdDelay.Stop();
				LogInfo("外部コマンド\u3000タイマ キャンセル");
			}
			bCmdWaiting = false;
			if(tmMailDelay.Enabled) {
				tmMailDelay.Stop();
				LogInfo("メール作成\u3000タイマ キャンセル");
			}
			tmIcon.Stop();
			tmLogSep.Stop();
			bMailWaiting = false;

			if(TopMost)
				TopMost = false;

			// Watch time excludes the suspended span tsSuspend; the raw elapsed time is added only
			// when some suspension occurred.
			StringBuilder sb = new StringBuilder("監視停止");
			TimeSpan oSpanA = dtWatchStop - dtWatchStart;
			sb.Append("\u3000監視時間 ").Append(sElapsedTime(oSpanA - tsSuspend, 0, true));
			if(tsSuspend != TimeSpan.Zero)
				sb.Append("、経過時間 ").Append(sElapsedTime(oSpanA, 0, true));
			sb.Append(' ');
			// Only nonzero per-type counters are listed, and the last type is reported one above
			// its counter.
			for(int n = 0; n < naDetect.Length; n++) {
				if(naDetect[n] != 0) {
					int nValue = naDetect[n];
					if(n == naDetect.Length - 1)
						nValue++;
					sb.Append(" ").Append(saType[n]).Append(":").Append(nValue.ToString("#,0"));
				}
			}
			LogInfo(sb.ToString());

			UpdateSummary(false, true);
			EnableControl(true);
			SetBtFileAndFolder();
			SetIcon(EIcon.Stoped, true, null);
			tmCmdInhibit.Stop();
			tmMailInhibit.Stop();
			dtInhRunCmd = DateTime.MinValue;
			dtInhMail = DateTime.MinValue;
			SetTooltipCmd();
			SetTooltipMail();
			// Processes collected in loCmdDispose are disposed and the list emptied on every stop.
			foreach(Process oProcess in loCmdDispose)
				oProcess.Dispose();
			loCmdDispose.Clear();
		}
		/// <summary>
		/// Checks run in order: watch settings, then command settings only if the command is
		/// enabled, then mail only if mail is enabled; each check overwrites the out values, so the
		/// failing one decides which tab, control and message are shown.
		/// </summary>
		private void StartWatch() {
			bWatchEach = cxEach.Checked;
			TabPage oTab;
			Control oControl;
			string sErr;
			bool bErr = true;
			if(bCheckWatch(out oTab, out oControl, out sErr)) {
				if(!cxRunCmd.Checked || bCheckAndPrepareRunCmd(out oTab, out oControl, out sErr)) {
					if(!cxSendMail.Checked || bCheckAndPrepareMail(out oTab, out oControl, out sErr))
						bErr = false;
				}
			}
			if(bErr) { //-----未完成・エラー有り
				// On failure the form is restored only when there is a tab or control to point at,
				// the main check is turned on so the tab can be shown, then the message box
				// appears and focus moves to the faulty control.
				if(WindowState == FormWindowState.Minimized && (oTab != null || oControl != null))
					ShowFrWatchFile();
				if(oTab != null) {
					cxMain.Checked = true;
					if(taWatchFile.SelectedTab != oTab)
						taWatchFile.SelectedTab = oTab;
				}
				if(sErr != null)
					Library.MsgBoxA.MBox(sErr);
				if(oControl != null)
					oControl.Focus();
			} else { //-----開始可能
				if(cxClear.Checked)
					ClearRichTextBox(rtLog);
				if(bErrorClearStart)
					ClearRichTextBox(rtError);

				//-----監視開始日時を含む監視条件を採取、クリア
				eWatchQualify = bWatchQualify ? eWatchQualifySet : EQualify.None;
				CWatchQualifyMon.Clear();

				//-----監視条件を設定
				bool bIncludeSubdirectories = cxSubFolder.Checked;
				foreach(FileSystemWatcher oFsw in oaWatchers)
					oFsw.IncludeSubdirectories = bIncludeSubdirectories;
				// The combined filter is rebuilt from zero only when not watching each type
				// separately; indeterminate file and folder name checks count as on.
				oWatcher.NotifyFilter = 0;
				if(!bWatchEach) {
					if(cxFileName.CheckState != CheckState.Unchecked)
						oWatcher.NotifyFilter |= NotifyFilters.FileName;
					if(cxDirectoryName.CheckState != CheckState.Unchecked)
						oWatcher.NotifyFilter |= NotifyFilters.DirectoryName;
					if(cxAttributes.Checked)
						oWatcher.NotifyFilter |= NotifyFilters.Attributes;
					if(cxSize.Checked)
						oWatcher.NotifyFilter |= NotifyFilters.Size;
					if(cxLastWrite.Checked)
						oWatcher.NotifyFilter |= NotifyFilters.LastWrite;
					if(cxLastAccess.Checked)
						oWatcher.NotifyFilter |= NotifyFilters.LastAccess;
					if(cxCreationTime.Checked)
						oWatcher.NotifyFilter |= NotifyFilters.CreationTime;
					if(cxSecurity.Checked)
						oWatcher.NotifyFilter |= NotifyFilters.Security;
					bDetectCreate = cxFileCreate.Checked || cxDirCreate.Checked;
					bDetectDelete = cxFileDelete.Checked || cxDirDelete.Checked;
					bDetectRename = cxFileRename.Checked || cxDirRename.Checked;
				}

				//-----ファイル名は FileSystemWatcher.Filter で絞る。
				//-----正規表現のときは Filter を設定しない。
				string sFilter = bRegex ? null : sPattern;
				foreach(FileSystemWatcher oFsw in oaWatchers)
					oFsw.Filter = sFilter;

				// All session flags are set before events are enabled at the end, so the first
				// event already sees bWatching true and passes WriteLog's filter.
				bWatching = true;
				bReWatching = false;
				bWatchRegex = bRegex;
				dtWatchStart = DateTime.Now;
				EnableControl(false);
				SetBtFileAndFolder();
				UpdateWatchHistory();
				SetIcon(EIcon.Watching, true, null);
				PrepLogJustify(); SetLogJustify();
				StartUpdate();

				string sLog = "監視開始 " + sWatchSetting() + " " + sWatchText;
				if(!cxWriteDetect.Checked)
					sLog += " 「" + cxWriteDetect.Text + "」解除";
				if(cxSendMail.Checked) {
					sLog += " メール " + oMailStgs.sMailTo;
					sbMailBody.Length = 0;
					nMailBodyOffset = sbMailBody.Length;
				}
				// With the previous time at MaxValue the start message's gap is negative, so
				// WriteLogDo never puts a separator before it.
				dtLogPrev = DateTime.MaxValue;
				WriteLog(new CLogItem {
					oLog = sLog,
					bCaught = false,
					bError = false,
					eType = EType.Information,
					dtDate = dtWatchStart,
				});
				// Block counters are reset after the start message, so it does not count toward
				// the first block.
				dtLogBlock = dtWatchStart;
				nLogBlock = 0;
				bLogSepTail = false;
				ResetLogQueueState();

				//-----コマンド・メール用に監視開始時の値を文字列で記録。
				string sWatchConfig = uWatchConfig.ToString();
				string sWatchStart = dtWatchStart.ToString("MM/dd HH:mm:ss.fff");
				// Command and mail substitution tables get identical start-time values.
				foreach(string[] saValCmdMail in new string[][] { saValCmd, saValMail }) {
					saValCmdMail[(int)EValue.Path] = sWatchPath;
					saValCmdMail[(int)EValue.Name] = sWatchName;
					saValCmdMail[(int)EValue.NameType] = bRegex ? csRegexMark : csNotRegexMark;
					saValCmdMail[(int)EValue.Watch] = sWatchConfig;
					saValCmdMail[(int)EValue.WatchHex] = sWatchHex;
					saValCmdMail[(int)EValue.WatchText] = sWatchText;
					saValCmdMail[(int)EValue.WatchTextFull] = sWatchTextFull;
					saValCmdMail[(int)EValue.Start] = sWatchStart;
				}

				//-----sWatchPath 相対置換用を更新。
				int nIndexAll = loWatchPathRel.Count;
				string sWatchPathL = sWatchPath.ToLower();
				if(nIndexAll == 0 || loWatchPathRel[nIndexAll - 1].sPath.ToLower() != sWatchPathL) {
					if(loWatchPathRel.Count >= 10000)
						loWatchPathRel.RemoveAt(0);
					loWatchPathRel.Add(new CWatchPathRel { sPath = sWatchPath,
						dtStart = dtWatchStart });
				}

				// Inhibit flags and bPlaySound are reset per session, so DoAction's sound and a
				// first-only command can fire again; events are enabled last.
				bCmdInhibit = false;
				bMailInhibit = false;
				bPlaySound = false;
				SetTooltipCmd();
				SetTooltipMail();
				WatcherEnableRaisingEvents(true);
			}
		}
		/// <summary>
		/// RichTextBoxのログをクリア。
		/// </summary>
		/// <param name="oRtb">クリアする RichTextBox</param>
		private void ClearRichTextBox(RichTextBox oRtb) {
			oRtb.Clear();
			oRtb.Tag = 0;
			if(oRtb == rtLog)
				SetLogJustify();
			else if(eRtError == ERtError.Auto && tbError.Visible)
				SetLogViewHeight();
			if((oRtb == rtLog ? rtError : rtLog).TextLength == 0) {
				int nIndexLast = loWatchPathRel.Count;
				if(bWatching) {
					if(nIndexLast > 1)
						loWatchPathRel.RemoveRange(0, nIndexLast - 1);
				} else {
					if(nIndexLast != 0)
						loWatchPathRel.Clear();
				}
			}
			if(oRtb == HandlePath.oRtb)
				HandlePath.oRtb = null;
		}

		/// <summary>
		/// エラーログを記録。
		/// </summary>
		/// <param name="sLog">記録する文字列。末尾の行末は不要</param>
		private void LogError(string sLog) => WriteLog(new CLogItem {
			oLog = sLog,
			bCaught = false,
			bError = true,
			eType = EType.ErrorOther,
			dtDate = DateTime.Now,
		});
		/// <summary>
		/// 情報ログを記録。エラーログにはならない。
		/// </summary>
		/// <param name="sLog">記録する文字列。末尾の行末は不要</param>
		private void LogInfo(string sLog) => WriteLog(new CLogItem {
			oLog = sLog,
			bCaught = false,
			bError = false,
			eType = EType.Information,
			dtDate = DateTime.Now,
		});
		/// <summary>
		/// 記録。
		/// </summary>
		internal void WriteLog(string sLog, bool bCaught, bool bError) => WriteLog(
			new CLogItem {
				oLog = sLog,
				bCaught = bCaught,
				bError = bError,
				eType = bError ? EType.ErrorOther : EType.Information,
				dtDate = DateTime.Now,
			});
		/// <summary>
		/// Under the lock each item gets one of three fates: overflow, where it is counted and
		/// discarded; queued, where it waits behind earlier items; or written at once, via Invoke
		/// when off the UI thread. naDetect uses Interlocked because callers may be on different
		/// threads.
		/// </summary>
		private void WriteLog(CLogItem oLogItem) {
			// Events whose type index is at or below EType.ErrorSecurity are dropped while not
			// watching; only types above it are still logged after a stop.
			if(!bWatching && (int)oLogItem.eType <= (int)EType.ErrorSecurity)
				return;
			
			//-----記録するログを管理
			System.Threading.Interlocked.Increment(ref naDetect[(int)oLogItem.eType]);
			dtLogLatest = oLogItem.dtDate;

			//-----ログ待ちバッファーに入れるかを決定
			bool bQueue, bOverflow;
			// The queue count is refreshed under the lock so the decisions below use one
			// consistent snapshot.
			lock(quLogQueue) {
				nLogQueue = quLogQueue.Count;
				//-----nLogQueueOverflow と bLogPause は共存
				bOverflow = nLogQueue >= nLogQueueSize;
				string sLimit = null;
				// On the first overflowed item a limit notice is enqueued and kept; every
				// overflowed item, including that one, is counted. When room returns, one summary
				// is enqueued before the new item. Example, size 1000 with 5 items arriving while
				// full: one notice, count 5, later "5 件破棄".
				if(bOverflow) {
					if(nLogQueueOverflow == 0) {
						sLimit = "記録バッファー使用数が " + nLogQueueSize.ToString("#,0") + " 件を超えました。";
						quLogQueue.Enqueue(new CLogItem { //-----最初は破棄しない
							oLog = sLimit,
							bCaught = false,
							bError = bLogQueueOvfError,
							eType = bLogQueueOvfError ? EType.ErrorOther : EType.Information,
							dtDate = oLogItem.dtDate,
						});
					}
					nLogQueueOverflow++;
				} else if(nLogQueueOverflow != 0) {
					quLogQueue.Enqueue(new CLogItem {
						oLog = "記録バッファー超過　" + nLogQueueOverflow.ToString("#,0") + " 件破棄",
						bCaught = false,
						bError = false,
						eType = EType.Information,
						dtDate = oLogItem.dtDate,
					});
					nLogQueueOverflow = 0;
				}
				if(sLimit != null) {
					// The limit message touches the form, so it is posted to the UI thread, without
					// waiting under the lock, when called from a watcher thread.
					if(InvokeRequired)
						BeginInvoke(new dlgWriteManageMessage(WriteManageMessage), sLimit);
					else
						WriteManageMessage(sLimit);
				}

				// An item is queued rather than written when anything is already queued (keeping
				// order), logging is paused, or a write is in progress with queueing enabled.
				bQueue = !bOverflow
					&& (nLogQueue != 0 || bLogPause || (bLogQueue && bWriteLogBusy));
				if(bQueue) {
					quLogQueue.Enqueue(oLogItem);
					nLogQueue++;
					if(nLogQueue > nLogQueueMax) {
						nLogQueueMax = nLogQueue;
						dtLogQueueMax = oLogItem.dtDate;
					}
				}
			}

			// Paused items stay queued for later; overflowed ones are gone.
			if(bOverflow || bLogPause)
				return;

			if(bQueue) {
				StartDequeueIfNeeded();
				return;
			}
			
			// Invoke blocks the calling thread until the item has been written on the UI thread.
			if(InvokeRequired)
				Invoke(new dlgWriteLogDo(WriteLogDo), oLogItem);
			else
			    WriteLogDo(oLogItem);
		}
		/// <summary>
		/// bWriteLogBusy is held for the whole method so WriteLog queues items arriving meanwhile
		/// when queueing is enabled.
		/// </summary>
		private void WriteLogDo(CLogItem oLogItem) {
			//-----ログ出力し切るまで、他の動作を抑制。
			bWriteLogBusy = true;
			tmLogSep.Stop();

			//-----エラーアイコン
			if(bErrorIcon && oLogItem.bError)
				SetIcon(EIcon.Error, false, oLogItem);

			//-----出力用文字列を作成。共用。
			int nType = (int)oLogItem.eType;
			string sLogView; //-----ログ表示に用いる文字列
			string sLog = sLogString(oLogItem, out sLogView);

			ERunCmd eRunCmd = oCmdStgs.eCmdRun;

			// Items that are neither errors nor allowed by the detection check skip the log view
			// and log file, but still reach the error box, actions, mail and commands below.
			if(cxWriteDetect.Checked || nType >= (int)EType.Error) {
				//-----連の条件
				bool bSep;
				// A separator starts a new block when the gap since the previous item exceeds
				// nLogSeparate ms, e.g. limit 1000 with items at 10:00:00.000 and 10:00:01.500
				// gives a gap of 1500 and a separator.
				if(!bSepNone && (bWatching || bLogSepTail))
					bSep = (oLogItem.dtDate - dtLogPrev).TotalMilliseconds > nLogSeparate;
				else
					bSep = false;
				string sSeparate = bSep ? sLogSeparate(oLogItem) : null;
				if(bSep) {
					dtLogBlock = oLogItem.dtDate;
					nLogBlock = 0;
				}
				dtLogPrev = oLogItem.dtDate;
				nLogBlock++;

				//-----ログファイル記録
				if(bLogFile) {
					if(bSep && bSepFile)
						WriteLogFile(oWriter, sSeparate, false);
					WriteLogFile(oWriter, sLog, true);
				}

				//-----ログ一時停止中の件数
				if(bLogStop)
					nLogStop++;

				//-----画面に表示しない。停止、上限。
				bool bSendLogView = !bLogStop && !(rtLog.TextLength > nLogCharMax);

				if(bSendLogView) {
					// Skipping starts once the backlog reaches nLogQueueSkip and ends only when it
					// falls to min(nLogQueueLeave, nLogQueueSkip) or below. Example, skip 100 and
					// leave 20: display stops at 100 queued, resumes at 20 with a "表示省略 N 件" line.
					if(bLogQueue && bLogQueueSkip) {
						bool bNowSkiped = (nLogQueueSkiped != 0);
						bSendLogView = nLogQueue < (bNowSkiped
							? Math.Min(nLogQueueLeave, nLogQueueSkip) + 1 : nLogQueueSkip);
						if(bSendLogView) {
							if(bNowSkiped) {
								WriteManageMessage("表示省略 " + nLogQueueSkiped.ToString("#,0") + " 件");
								nLogQueueSkipNumber++;
								nLogQueueSkipTotal += nLogQueueSkiped;
							}
							nLogQueueSkiped = 0;
						} else {
							if(nLogQueueSkiped == 0)
								WriteManageMessage(nLogQueueSkip.ToString("#,0") + " 件以上連続表示要求により省略");
							nLogQueueSkiped++;
						}
					}
					if(bSendLogView) {
						//-----時間間隔を置いた最初のログの色 (背景)
						if(bSep && !bSepImediate && cxColor.CheckState != CheckState.Unchecked) {
							rtLog.Select(rtLog.TextLength, 0);
							rtLog.SelectionBackColor = oColorNormal;
						}

						//-----ログ記録
						if(!bLogSepTail && rtLog.TextLength != 0)
							RtbAppendText(rtLog, "\r\n", true);
						if(sSeparate != null)
							RtbAppendText(rtLog, sSeparate, true);
						if(cxColor.CheckState != CheckState.Unchecked) {
							rtLog.Select(rtLog.TextLength, 0);
							rtLog.SelectionBackColor = oaColor[nType];
						}

						RtbAppendText(rtLog, sLogView, false);
					}

					//-----ログ上限
					if(rtLog.TextLength > nLogCharMax) {
						if(cxRemoveOld.Checked)
							RemoveOldLine(rtLog, nLogCharMax);
						else if(!bLimitMessage)
							WriteLimitMessage();
					} else if(bLimitMessage) {
						SetTooltipRtLog(sTtRtLog, false);
						bLimitMessage = false;
					}
				}

				bLogSepTail = false;

				// With immediate separators the timer is restarted after each item, having been
				// stopped at the top of this method.
				if(bWatching && !bSepNone && bSepImediate)
					tmLogSep.Start();
			}
			
			//-----表示画面エラー：出力設定、エラー
			if(oLogItem.bError || (bErrorAndInfo && !oLogItem.bCaught)) {
				if(rtError.TextLength != 0)
					RtbAppendText(rtError, "\r\n", true);
				if(cxColor.CheckState != CheckState.Unchecked) {
					rtError.Select(rtError.TextLength, 0);
					rtError.SelectionBackColor = oaColor[nType];
				}
				RtbAppendText(rtError, sLogView, false);
				//-----エラー表示が上限超
				if(rtError.TextLength > nRtErrorMax)
					RemoveOldLine(rtError, nRtErrorMax);
				//-----自動ならエラー出力時表示
				if(eRtError == ERtError.Auto && !tbError.Visible)
					SetLogViewHeight(true);
				//-----errorサウンド発音。
				if(eErrorSound == CheckState.Checked
					|| (eErrorSound == CheckState.Indeterminate && oLogItem.bError)) {
					PlaySound(sErrorSound, false);
				}
			}

			//-----検出時アクション
			if(oLogItem.bCaught)
				DoAction(oLogItem);

			//-----メール送信。
			if(cxSendMail.Checked || bMailWaiting)
				MailProcess(oLogItem, sLog);

			// A command runs only while watching and only when the item matches the trigger:
			// detections for Caught or Both, errors for Error or Both.
			if(bWatching && cxRunCmd.Checked) {
				//-----実行契機と一致すれば実行
				if((oLogItem.bCaught
					&& (eRunCmd == ERunCmd.Caught || eRunCmd == ERunCmd.Both))
					|| (oLogItem.bError
					&& (eRunCmd == ERunCmd.Error || eRunCmd == ERunCmd.Both)))
				{
					//-----コマンド実行
					RunCommandProc(oLogItem);
				}
			}
			
			//-----再監視
			if(cxReWatch.Checked && !bReWatching
				&& (int)oLogItem.eType >= (int)EType.Error
				&& (int)oLogItem.eType <= (int)EType.ErrorSecurity)
			{
				ReWatch();
			}
			
			bWriteLogBusy = false;
		}
		private void DoAction(CLogItem oLogItem) {
			if(bWatching && cxIcon.Checked)
				SetIcon(EIcon.Detected, false, oLogItem);

			// The sound plays once per watch session, as bPlaySound stays set until StartWatch
			// clears it.
			if(!bPlaySound && cxPlaySound.Checked) {
				PlaySound(sPlaySound, false);
				bPlaySound = true;
			}
			
			//-----この分岐内に Return などを入れてはいけない。
			if(cxWriteDetect.Checked && !bLogStop) {
				if(cxNormal.Checked && WindowState == FormWindowState.Minimized) {
					if(!oSplitContainer.Panel1Collapsed
						&& taWatchFile.SelectedTab != pgWatch)
					{
						taWatchFile.SelectedTab = pgWatch;
					}
					ShowFrWatchFile();
				}

				if(cxRaise.Checked) {
					// Whether the form was already in front is read before raising it, so the
					// watch tab is forced only when the form was not active.
					bool bActive = GetForegroundWindow() == Handle;
					ForegroundForm(this, bForceRaise);
					if(cxTopMost.Checked)
						TopMost = true;
					//-----前面にした
					if(!bActive && !oSplitContainer.Panel1Collapsed
						&& !taWatchFile.SelectedTab.Equals(pgWatch))
					{
						taWatchFile.SelectedTab = pgWatch;
					}
				}
			}
		}
		/// <summary>
		/// Builds "MM/dd HH:mm:ss.fff type &lt;path&gt;" text and returns the log-file form, with
		/// the display form in sLogView. Renames add the old name and errors carry the exception
		/// message; absolute or relative paths follow the checkbox.
		/// </summary>
		private string sLogString(CLogItem oLogItem, out string sLogView) {
			object oLog = oLogItem.oLog;
			string sDate = oLogItem.dtDate.ToString("MM/dd HH:mm:ss.fff");
			string sType = saType[(int)oLogItem.eType];
			string sLog = null;
			string sAbs = null;
			string sRel = null;
			string sInfoA = null, sInfoB = null;
			sLogView = null;
			bool bFileSystemEvent = true;
			StringBuilder sb = new StringBuilder();
			sb.Append(sDate).Append(' ');
			// Only a FileSystemEventArgs-derived item counts as a file event; a plain string is
			// written as it is, and anything else is cast to ErrorEventArgs.
			if(oLog is string) {
				bFileSystemEvent = false;
				sb.Append((string)oLog);
			} else if(oLog is RenamedEventArgs) {
				RenamedEventArgs oE = (RenamedEventArgs)oLog;
				sAbs = oE.FullPath;
				sRel = oE.Name;
				sInfoA = cxAbsPath.Checked ? sAbs : sRel;
				sInfoB = cxAbsPath.Checked ? oE.OldFullPath : oE.OldName;
				sb.Append(sType).Append(" <").Append(sInfoA).Append("> 旧:<").Append(sInfoB).Append('>');
			} else if(oLog is FileSystemEventArgs) {
				FileSystemEventArgs oE = (FileSystemEventArgs)oLog;
				sAbs = oE.FullPath;
				sRel = oE.Name;
				sInfoA = cxAbsPath.Checked ? sAbs : sRel;
				sInfoB = "";
				sb.Append(sType).Append(" <").Append(sInfoA).Append('>');
				sLog = sb.ToString();
			} else { //-----ErrorEventArgs
				bFileSystemEvent = false;
				ErrorEventArgs oE = (ErrorEventArgs)oLog;
				sAbs = "";
				sRel = "";
				sInfoA = oE.GetException().Message;
				sInfoB = "";
				sb.Append(sType).Append(' ').Append(sInfoA);
			}
			if(bFileSystemEvent) {
				if(!bLogJustOther)
					sLog = sb.ToString();
				if(bLogJustify) {
					//-----種類の後をタブにする
					sb[sDate.Length + sType.Length + 1] = '\t';
					sLogView = sb.ToString();
				}
				// With bLogJustOther the file text also uses the tab form; otherwise the file
				// keeps spaces, and without justification the view equals the file text.
				if(bLogJustOther)
					sLog = sLogView;
				else if(!bLogJustify)
					sLogView = sLog;
			} else {
				sLog = sb.ToString();
				sLogView = sLog;
			}

			// The parts are kept on the item so later steps can use them without reparsing.
			oLogItem.oStr = new CLogStr {
				sDate = sDate,
				sType = sType,
				sInfoA = sInfoA,
				sInfoB = sInfoB,
				sAbs = sAbs,
				sRel = sRel,
			};
			return sLog;
		}
		/// <summary>
		/// 古い行を削除。テキストの長さが上限を超えた時のみ削除する。
		/// </summary>
		/// <param name="oRtb">Rich textbox を指定</param>
		/// <param name="nCharMax">テキストの長さの上限</param>
		private void RemoveOldLine(RichTextBox oRtb, int nCharMax) {
			int nLenOrg = oRtb.TextLength;
			if(!cxRemoveOld.Checked || nLenOrg <= nCharMax)
				return;
			if(oRtb == HandlePath.oRtb)
				HandlePath.NormalLog();
			
			int nStart = (int)(nLenOrg - nCharMax * (1 - dLogDelRate));
			int nIndNew = oRtb.Text.IndexOf('\n', nStart);
			int nLenNew = nIndNew >= 0 ? nIndNew + 1 : oRtb.TextLength;
			//-----省略表示
			oRtb.Select(0, nLenNew);
			oRtb.SelectedText = "...\r\n";
			// The ellipsis gets the box's own background, not the last log color.
			if(cxColor.CheckState != CheckState.Unchecked) {
				oRtb.Select(0, 3);
				oRtb.SelectionBackColor = oRtb.BackColor;
			}

			//-----行末へ
			if(!bViewAdjLine)
				oRtb.Select(oRtb.TextLength, 0);
			RtbLastLineFirstCol(oRtb, true);
		}
		/// <summary>
		/// Adjusts scrolling only when the cursor is at the end or at end minus Tag, unless forced;
		/// rtLog is skipped while items are queued and not paused. With nViewAdjust nonzero,
		/// stopping and starting the timer restarts its countdown, so a burst yields one
		/// adjustment.
		/// </summary>
		private void RtbLastLineFirstCol(RichTextBox oRtb, bool bForce) {
			if(oRtb == rtLog && !bLogPause && nLogQueue > 0)
				return;
			if(eViewAdjust == EViewAdjust.None
				|| (!bForce && oRtb.SelectionStart != oRtb.TextLength
				&& oRtb.SelectionStart != oRtb.TextLength - (int)oRtb.Tag))
			{
				return;
			}
			if(nViewAdjust == 0)
				RtbLastLineFirstColDo(oRtb, bForce);
			else {
				Timer oTm = oRtb == rtLog ? tmViewAdjLog : tmViewAdjError;
				oTm.Stop();
				oTm.Start();
			}
		}
		/// <summary>
		/// RichTextBox のスクロール位置を末尾へ移動
		/// </summary>
		/// <param name="oRtb">RichTextBox</param>
		/// <param name="bForce">カーソルが末尾でない時も動作する</param>
		private void RtbLastLineFirstColDo(RichTextBox oRtb, bool bForce) {
			// The checks repeat here because the text and cursor may have changed while the timer
			// waited.
			if(oRtb == rtLog && !bLogPause && nLogQueue > 0)
				return;
			int nLast = oRtb.TextLength - (int)oRtb.Tag;
			if(!bForce && oRtb.SelectionStart != oRtb.TextLength
				&& oRtb.SelectionStart != nLast)
			{
				return;
			}
			if(bViewAdjCol)
				oRtb.Select(nLast, 0);
		    if(bViewAdjLine)
				RtbScrollDown(oRtb, true);
		}

		/// <summary>
		/// コマンド実行
		/// </summary>
		/// <param name="oLogItem">このプロセスの対象ログ</param>
		private void RunCommandProc(CLogItem oLogItem) {
			if(bCmdWaiting || tmCmdInhibit.Enabled
				|| (oCmdStgs.nCmdInhibit <= 0 && bCmdInhibit)) {
				return;
			}
			bCmdInhibit = true;
			if(loCommand.Count >= oCmdStgs.nCmdMax) {
				if(!bCmdLogMax) {
					LogInfo("外部コマンド　同時実行数制限:" + oCmdStgs.nCmdMax);
					bCmdLogMax = true;
				}
				return;
			}
			bCmdLogMax = false;
			oCmdStgs.dtDetect = oLogItem.dtDate;

			SetValueTrigger(oLogItem, saValCmd);

			//-----遅延実行処理
			int nDelayRest = oCmdStgs.nCmdDelay <= 0 ? 0
				: (int)(oCmdStgs.nCmdDelay - (DateTime.Now - oLogItem.dtDate).TotalMilliseconds);
			if(nDelayRest < 1) {
				RunCommand();
			} else {
				tmCmdDelay.Interval = nDelayRest;
				bCmdWaiting = true;
				SetTooltipCmd();
				tmCmdDelay.Start();
				LogInfo("外部コマンド\u3000タイマ "
					+ sDelayStr(oCmdStgs.nCmdDelay) + "（" + nDelayRest.ToString("#,0") + " ミリ秒）");
			}
		}
		/// <summary>
		/// コマンドを実行。RunCommandProc 参照
		/// </summary>
		private void RunCommand() {
			// The inhibit period starts before the confirmation dialog, so a cancelled launch
			// still inhibits.
			dtRunCmd = DateTime.Now;
			dtInhRunCmd = dtRunCmd;
			if(oCmdStgs.nCmdInhibit > 0) {
				// The inhibit time is scaled by cnMsecPerSec.
				tmCmdInhibit.Interval = oCmdStgs.nCmdInhibit * cnMsecPerSec;
				tmCmdInhibit.Start();
			}

			//-----環境変数の展開を先に実施
			string sPath = bExpandEnv ? Environment.ExpandEnvironmentVariables(oCmdStgs.sCmdPath) : oCmdStgs.sCmdPath;
			string sArgs = bExpandEnv && oCmdStgs.sCmdArgs != null
				? Environment.ExpandEnvironmentVariables(oCmdStgs.sCmdArgs) : oCmdStgs.sCmdArgs;
			SetValueFileInfo(saValCmd, false);
			string sArgsExp = oCmdStgs.sCmdArgs == null ? null
				: sInterpret(sArgs, saKey, saValCmd, naDeselectList, '$', 1);
			nCmdNumber++;
			if(eCmdView == CheckState.Checked) {
				DialogResult eResult = eShowCommand(sPath, sArgsExp, null, true, null);
				if(eResult != DialogResult.OK) {
					if(eResult == DialogResult.Cancel)
						LogInfo("外部コマンド\u3000起動キャンセル");
					return;
				}
			}

			// Process.Start can return null when no new process is started; then exit tracking is
			// skipped and the message shows the path. loCommand is locked because Exited events
			// can arrive off the UI thread.
			Process oProcess = null;
			string sExpMsg = null;
			string sMsg;
			try {
				if(!bDebugCmd) {
					oProcess = Process.Start(new ProcessStartInfo(sPath, sArgsExp) {
						WindowStyle = oCmdStgs.bCmdMinimize ? ProcessWindowStyle.Minimized : ProcessWindowStyle.Normal
					});
					if(oProcess != null) {
						oProcess.EnableRaisingEvents = true;
						oProcess.Exited += oRun_Exited;
						lock(loCommand)
							loCommand.Add(oProcess);
					}
				}

				nCmdCount++;
				sMsg = "外部コマンド起動\u3000" + (bDebugCmd ? "Debug" : oProcess == null ? sPath : oProcess.ProcessName + " PID:"
					+ oProcess.Id) + " 起動数:" + nCmdCount.ToString("#,0");
			} catch(Win32Exception oWe) {
				sExpMsg = oWe.Message;
				sMsg = "外部コマンド起動エラー\u3000" + sExpMsg.Replace("\r\n", " ");
			}
			WriteLog(sMsg, false, sExpMsg != null);
			// A checked view setting asks before launching; indeterminate shows the command
			// afterward with its result.
			if(eCmdView == CheckState.Indeterminate)
				eShowCommand(sPath, sArgsExp, sExpMsg, false, oProcess);
			SetTooltipCmd();
		}
	}
}
