using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using System.IO;
using System.Management;
using System.Diagnostics;


using System.Security.Cryptography;

using System.Net.Mail;
using System.Net.Mime;
using Microsoft.Win32;

namespace WatchFile
{
	public partial class frWatchFile:Form
	{
		DialogResult eShowCommand(string sCmd, string sArgs, string sError, bool bConfirm, Process oCmd)
		{
			if(oFmCmdView == null)
			{
				oFmCmdView = oNewFmMail(oFmCmdViewSize, oFmCmdViewLoc);
				oFmCmdView.oDlgHelp = delegate(){Program.ShowHelp(24);};
				oFmCmdView.ReadOnly = true;
				oFmCmdView.bSimpleHeader = true;
				oFmCmdView.bOtherUse = true;
				oFmCmdView.TooltipActive = bTipInfo;
				oFmCmdView.SetTooltipLaMsg(ttInfo.GetToolTip(cxRunCmd));
				oCmdView = new fmMail.CMail();
			}
			oFmCmdView.ButtonVisible = bConfirm ? CheckState.Checked : (bViewSimple ? CheckState.Unchecked : CheckState.Indeterminate);
			oFmCmdView.Text = bDebugCmd ? cOnDebug + " Debug 外部コマンド確認" : "外部コマンド確認";
			oCmdView.sFrom = sError == null ? null : "エラー: " +sError;
			oCmdView.sBody = sArgs == null ? sCmd : sCmd + " " + sArgs;
			oCmdView.sReplyTo = null;
			string sCaption;

			if(bConfirm)
			{
				sCaption = "コマンド番号 " + nCmdNumber.ToString("#,0") + "、この外部コマンドを起動します。";
				if(oFmCmdView.Visible)
				{ // 同時にプロセスを起動すると、起動で立ち上がったウィンドウの数だけ、確認ウィンドウが最前面になってしまう
					if(oFmCmdView.bShow == false)
						return DialogResult.Ignore;
					oFmCmdView.Close();
				}
				PlaySound(sCmdViewSound, false);
				SetTooltipCmd();
				if(WindowState == FormWindowState.Minimized)
					ShowFrWatchFile();
				return oFmCmdView.ShowDialog(this, null, sCaption, oCmdView);
			}
			PlaySound(sCmdViewSound, false);
			string sPath = null;
			if(oCmd != null)
			{
				try
				{
					sPath = oCmd.MainModule.FileName;
				}
				catch(Exception e)
				{
					if(Program.bDevEnv)
						LogInfo("bShowCommand(): oCmd.MainModule.FileName " + e.Message);
					sPath = sMainModuleFilePath(oCmd.Id); // WMIを使ってリトライ
					if(sPath == null && Program.bDevEnv)
						LogInfo("bShowCommand(): sMainModuleFilePath() null");
				}
			}
			sCaption = "コマンド番号 " + nCmdCount.ToString("#,0") +
				"、" + dtRunCmd.ToString("M/d HH:mm:ss") + " 起動" + (sError == null ? null : "失敗") + "した外部コマンドです。" + (oCmd == null ? null : "PID:" + oCmd.Id);
			if(sPath != null && string.Compare(sPath, sCmd, true) != 0)
				oCmdView.sReplyTo = "起動したパス: " + sPath;
			oFmCmdView.Show(bViewIndep ? null : this, null, sCaption, oCmdView);
			return DialogResult.OK;
		}

		string sMainModuleFilePath(int nPid)
		{
			string sWmiQuery = "SELECT ProcessId, ExecutablePath FROM Win32_Process WHERE ProcessId = " + nPid;

			using(ManagementObjectSearcher moSearcher = new ManagementObjectSearcher(sWmiQuery))
			using(ManagementObjectCollection moCollection = moSearcher.Get())
				foreach(ManagementObject oMngObj in moCollection)
					if(oMngObj != null)
						return((string)oMngObj["ExecutablePath"]);
			return null;
		}

		void ForegroundForm(Form oForm, bool bForce) // メインではないフォーム用
		{ // 他のウィンドウ上でもフォーカスを強制的に奪う
		  // Activate()は他アプリが最前面の時は、早くても2秒くらいを要する。ただし、Alt を押しながら実行すると直ぐになる
			if(bForce == false)
			{
				oForm.Activate();
				return;
			}
			bool bTopMost = oForm.TopMost;
			oForm.TopMost = !bTopMost;
			oForm.TopMost = bTopMost;
		}

		void MailProcess(CLogItem oLogItem, string sLog)
		{
			string sPath = oLogItem.oStr.sRel;
			EType eType = oLogItem.eType;
			bool bError = oLogItem.bError;

			if(bMailWaiting == false)
			{
				if(bWatching == false || (oLogItem.bCaught == false && (bError == false || oMailStgs.bMailError == false)))
					return;
				if(tmMailInhibit.Enabled || (oMailStgs.nMailInhibit <= 0 && bMailInhibit == true))
					return;
			}

			if(quMail.Count >= oMailStgs.nMailMax)
			{ // キュー保持数制限
				if(bMailLogMax == true)
					return;
				bMailLogMax = true;
				if(eMailView != CheckState.Unchecked)
					LogInfo("メール作成　キュー保持数制限:" + oMailStgs.nMailMax);
				return;
			}
			bMailLogMax = false;

			mtMail.WaitOne();

			if(bMailWaiting == false)
			{ // スレッド１本目はnMailDelayのタイマを待ってからメール送信
				bMailInhibit = true;
				oMailStgs.bError = bError;
				oMailStgs.dtDetect = oLogItem.dtDate; // メール件名のトリガ・ファイル名、メール本文の先頭行のログ記録ログ
				SetValueTrigger(oLogItem, saValMail);

				sbMailBody.Length = nMailBodyOffset;
				if(oMailStgs.bMailConfig && oMailStgs.sMailBody == "") // 監視設定先頭
					sbMailBody.Append("監視設定: " + sWatchSetting() + " " + sWatchText + "\r\n\r\n");
				if((bError ? oMailStgs.sMailErrorBody : oMailStgs.sMailBody) == "") // メール本文の先頭行
					sbMailBody.Append(sLog + "\r\n");

				lsMailAttach.Clear();
				if(bError == false && oMailStgs.bMailAttach && eType != EType.Delete && eType != EType.FileDelete && eType != EType.FolderDelete &&
					sPath != null && sPath != "")
					lsMailAttach.Add(sPath);
				bool bSendImmediately = (bError || oMailStgs.nMailDelay <= 0 || (oMailStgs.bMailAttach == false && (oMailStgs.sMailBody != "" || sbMailBody.Length - nMailBodyOffset >= oMailStgs.nMailCharMax)));
				if(bSendImmediately == false)
				{
					int nMailDelayRest = (int)(oMailStgs.nMailDelay - (DateTime.Now - oLogItem.dtDate).TotalMilliseconds);
					if(nMailDelayRest <= 0)
						bSendImmediately = dtLogLatest <= oLogItem.dtDate.AddMilliseconds(oMailStgs.nMailDelay); // nMailDelayだけ間隔が空いたときはタイマ無しで送信。ファイル操作中の後処理用
					else if(dtLogLatest < oLogItem.dtDate.AddMilliseconds(oMailStgs.nMailDelay))
					{
						tmMailDelay.Interval = nMailDelayRest;
						tmMailDelay.Start(); // nMailDelayで遅延送信
						if(eMailView != CheckState.Unchecked)
							LogInfo("メール作成　タイマ " + sDelayStr(oMailStgs.nMailDelay) + "（" + nMailDelayRest.ToString("#,0") + " ミリ秒）");
						SetTooltipMail();
					}
				}
				if(bSendImmediately)
					SendMail();
				bMailWaiting = ! bSendImmediately;
			}
			else
			{ // スレッド２本目以降はログを最大文字数・最大添付数（+nMailAttMargin）記憶するまでメール送信保留
				bool bSendMail = oLogItem.dtDate > oMailStgs.dtDetect.AddMilliseconds(oMailStgs.nMailDelay);
				if(bSendMail == false)
				{
					bool bCharMax = sbMailBody.Length - nMailBodyOffset >= oMailStgs.nMailCharMax;
					if(oMailStgs.sMailBody == "" && bCharMax == false) // 本文がTriggerのみの時、本文の文字数制限を優先
					{
						sbMailBody.Append(sLog).Append("\r\n");
						bCharMax = sbMailBody.Length - nMailBodyOffset >= oMailStgs.nMailCharMax;
						if(bCharMax && eMailView != CheckState.Unchecked)
							LogInfo("メール作成　文字数制限:" + oMailStgs.nMailCharMax.ToString("#,0"));
					}
					int nLength = lsMailAttach.Count;
					if(oMailStgs.bMailAttach && nLength < oMailStgs.nMailAttMax + oMailStgs.nMailAttMargin) // 発生中にメール送信されないように +nMailAttMargin
					{
						if(bError == false && eType != EType.Delete && eType != EType.FileDelete && eType != EType.FolderDelete &&
							sPath != null && sPath != "")
						{
							int nIndex = 0;
							for(; nIndex < nLength; nIndex++)
							{
								if(string.Compare(sPath, lsMailAttach[nIndex], true) == 0)
									break;
							}
							if(nIndex == nLength)
								lsMailAttach.Add(sPath);
						}
					}
					else
						bSendMail = bCharMax;
				}
				if(bSendMail)
				{
					tmMailDelay.Stop();
					bMailWaiting = false;
					SendMail();
				}
			}
			mtMail.ReleaseMutex();
		}

		void SendMail()
		{ // スレッド１本目のログ記録ログ(oMailStgs.dtDetect)、スレッド２本目以降は最終ログ記録ログ(dtLogLatest)から[Delay]遅延
			DateTime dtNow = DateTime.Now;
			dtInhMail = dtNow; // 新たに検出される間はメール送信禁止
			if(oMailStgs.nMailInhibit > 0)
			{
				tmMailInhibit.Interval = oMailStgs.nMailInhibit * cnMsecPerSec;
				tmMailInhibit.Start();
			}

			string sSubject;
			bool bSetFileInfo = false;
			string sHead = oMailStgs.bError ? oMailStgs.sMailErrorSubject : oMailStgs.sMailSubject;
			if(sHead == "")
				sSubject = sMyName + (oMailStgs.bError ? ": エラー" : ": 変化") + "を検出しました";
			else
			{
				if(bExpandEnv)
					sHead = Environment.ExpandEnvironmentVariables(sHead);
				if(bSetFileInfo == false)
					SetValueFileInfo(saValMail, true);
				bSetFileInfo = true;
				sSubject = sInterpret(sHead, saKey, saValMail, naDeselectList, '$', 1);
			}

			sHead = oMailStgs.bError ? oMailStgs.sMailErrorBody : oMailStgs.sMailBody;
			if(sHead != "")
			{
				if(bExpandEnv)
					sHead = Environment.ExpandEnvironmentVariables(sHead);
				if(bSetFileInfo == false)
					SetValueFileInfo(saValMail, true);
				bSetFileInfo = true;
				sHead = sInterpret(sHead, saKey, saValMail, '$', 1);
				sbMailBody.Append(sHead);
			}
			else if(oMailStgs.nMailInhibit > 0)
			{ // メール本文が無い場合
				sbMailBody.Append("\r\n").Append(dtNow.ToString("yyyy/MM/dd HH:mm:ss.fff")).
					Append(" 監視時間 ").Append(sElapsedTime(dtNow - dtWatchStart - tsSuspend, 0, true));
				if(tsSuspend.Ticks != 0)
					sbMailBody.Append(" 中断時間 ").Append(sElapsedTime(tsSuspend, 0, true));
				sbMailBody.Append("\r\n");
				for(int nI = 0; nI < naDetect.Length; nI++)
				{
					if(naDetect[nI] != 0)
						sbMailBody.Append("\t").Append(saType[nI]).Append(": ").Append(naDetect[nI].ToString("#,0")).Append("\r\n");
				}
			}

			MailMessage oMail = null;
			string sError = null;
			try
			{
				oMail = new System.Net.Mail.MailMessage();
				oMail.From = oMailFrom;
				foreach(MailAddress oMailAddress in oMailStgs.bError ? oMailStgs.loMailErrorTo : oMailStgs.loMailTo)
					oMail.To.Add(oMailAddress);
				foreach(MailAddress oMailAddress in oMailStgs.bError ? oMailStgs.loMailErrorBcc : oMailStgs.loMailBcc)
					oMail.Bcc.Add(oMailAddress);
				if(oMailStgs.loReplyTo != null)
				{
					foreach(MailAddress oMailAddress in oMailStgs.loReplyTo)
						oMail.ReplyToList.Add(oMailAddress);
				}
				oMail.SubjectEncoding = Encoding.UTF8;
				oMail.Subject = sSubject;
				oMail.BodyEncoding = Encoding.UTF8;
			}
			catch(Exception e)
			{
				sError = "メール作成エラー　初期化失敗。" + e.Message;
			}
			if(sError != null)
			{
				LogError(sError);
				if(oMail != null)
					oMail.Dispose();
				sbMailBody.Length = nMailBodyOffset;
				return;
			}
			nMailNumber++;
			if(lsMailAttach.Count > 0)
				nMailAttachFile(oMail, sbMailBody);
			oMail.Body = sbMailBody.ToString();
			if(eMailView != CheckState.Unchecked && bMailViewSend == false)
			{
				bool bButtonVisible = eMailView == CheckState.Checked;
				string sCaption = "メール番号 " + nMailNumber.ToString("#,0") +
					"、" + (bButtonVisible ? "このメールをキューします。" : DateTime.Now.ToString("M/d HH:mm:ss") + " キュー登録したメールです。");
				DialogResult eResult = eShowMail(oMail, "メール確認", sCaption, bButtonVisible);
				if(eResult != DialogResult.OK)
				{
					if(eResult == DialogResult.Cancel)
						LogInfo("メール送信　キュー登録キャンセル　破棄");
					oMail.Dispose();
					oMail = null;
				}
			}
			if(oMail != null)
				MailSendAsync(oMail);
			sbMailBody.Length = nMailBodyOffset;
		}

		void SetValueTrigger(CLogItem oLogItem, string[] saValue)
		{
			saValue[(int)EValue.Detect] = oLogItem.oStr.sDate;
			saValue[(int)EValue.Type] = saType[(int)(oLogItem.eType)];
			saValue[(int)EValue.TypeN] = ((int)oLogItem.eType).ToString();
			saValue[(int)EValue.InfoA] = oLogItem.oStr.sInfoA;
			saValue[(int)EValue.InfoB] = oLogItem.oStr.sInfoB;
			if(oLogItem.bError == false)
			{
				saValue[(int)EValue.Abs] = oLogItem.oStr.sAbs;
				saValue[(int)EValue.Rel] = oLogItem.oStr.sRel;
				saValue[(int)EValue.Dir] = Path.GetDirectoryName(oLogItem.oStr.sInfoA);
				string sFileName = Path.GetFileName(oLogItem.oStr.sRel);
				saValue[(int)EValue.File] = sFileName;
				saValue[(int)EValue.Base] = Path.GetFileNameWithoutExtension(sFileName);
				saValue[(int)EValue.Ext] = Path.GetExtension(sFileName);
			}
			saValue[(int)EValue.HWnd] = this.Handle.ToString();
		}

		void SetValueFileInfo(string[] saValue, bool bMail) // メール用
		{
			string sFileSize = "不明", sFileSizeN = "不明", sDateWrite = "不明", sDateCreate = "不明";
			try
			{
				FileInfo oFileInfo = new FileInfo(saValue[(int)EValue.Abs]);
				bool bExists = oFileInfo.Exists;
				sFileSize = bExists ? sLucidSize(oFileInfo.Length, 1024, 2, "B", "#,0") : "";
				sFileSizeN = bExists ? oFileInfo.Length.ToString() : "";
				sDateWrite = bExists ? oFileInfo.LastWriteTime.ToString("yyyy/MM/dd HH:mm:ss") : "";
				sDateCreate = bExists ? oFileInfo.CreationTime.ToString("yyyy/MM/dd HH:mm:ss") : "";
			}
			catch
			{
			}
			saValue[(int)EValue.Size] = sFileSize;
			saValue[(int)EValue.SizeN] = sFileSizeN;
			saValue[(int)EValue.Write] = sDateWrite;
			saValue[(int)EValue.Create] = sDateCreate;
			saValue[(int)EValue.List] = bMail ? string.Join("\r\n", lsMailAttach.ToArray()) : "";
		}

		int nMailAttachFile(MailMessage oMail, StringBuilder sbBody)
		{
			long lSize = 0;
			int nMailAtt = 0;
			bool bViewMail = eMailView != CheckState.Unchecked;
			foreach(string sRel in lsMailAttach)
			{
				string sAbs = Path.Combine(saValMail[(int)EValue.Path], sRel);
				FileInfo oFileInfo = new FileInfo(sAbs);
				if(oFileInfo.Exists == false)
				{
					if(bViewMail)
						LogInfo("メール作成　添付ファイル不在 " + sRel);
					continue;
				}
				if(nMailAtt + 1 > oMailStgs.nMailAttMax)
				{ // 添付ファイル数制限
					if(bViewMail == false)
						break;
					LogInfo("メール作成　添付ファイル数制限 " + oMailStgs.nMailAttMax.ToString("#,0"));
					break;
				}
				long lSumSize = lSize + oFileInfo.Length;
				if(lSumSize > oMailStgs.lMailAttSizeMax)
				{ // 添付ファイル容量制限
					if(bViewMail == false)
						break;
					LogInfo("メール作成　添付ファイル容量制限 " + sLucidSize(oMailStgs.lMailAttSizeMax, 1024, 2, "B", "#,0"));
					break;
				}
				try
				{
					oMail.Attachments.Add(new Attachment(sAbs));
				}
				catch(Exception e)
				{
					if(bViewMail)
						LogInfo("メール作成　ファイル添付不可 " + e.Message.Replace("\r\n", " "));
					continue; // 不可なファイルが他ファイルに波及するために飛ばして添付
				}
				if(nMailAtt == 0)
					sbBody.Append("\r\n");
				nMailAtt++;
				sbBody.Append("添付").Append(nMailAtt).Append(": ").
					Append(sLucidSize(oFileInfo.Length, 1024, 2, "B", "#,0")).Append("、").Append(sRel).Append("\r\n");
				lSize = lSumSize;
			}
			if(bViewMail)
				LogInfo("メール作成　添付ファイル数:" + nMailAtt.ToString() + " 合計サイズ:" +
					sLucidSize(lSize, 1024, 2, "B", "#,0") + " （記憶ファイル数:" + lsMailAttach.Count.ToString() + "）");
			return nMailAtt;
		}

		void oRun_Exited(object sender, EventArgs e)
		{
			if(InvokeRequired)
			{
#if DEBUG
				LogInfo("OnExited()　InvokeRequired == true");
#endif // DEBUG
				Invoke(new dlgRun_Exited(oRun_Exited), sender, e);
				return;
			}

			StringBuilder sbLog = new StringBuilder("外部コマンド終了");
			Process oCmd = null;
			try
			{
				oCmd = (Process)sender;
				sbLog.Append("　PID:").Append(oCmd.Id).Append(" 終了コード:").Append(oCmd.ExitCode);
				string sTimeSpan = sElapsedTime(oCmd.ExitTime - oCmd.StartTime, 3, true);
				sbLog.Append(" 実行時間:").Append(sTimeSpan);
				sTimeSpan = sElapsedTime(oCmd.TotalProcessorTime, 3, true);
				sbLog.Append(" CPU時間:").Append(sTimeSpan);
				lock(loCommand)
					loCommand.Remove(oCmd);
			}
			catch
			{
			}
			LogInfo(sbLog.ToString());
			SetTooltipCmd();
			if(oCmd != null)
				loCmdDispose.Add(oCmd);
		}

		internal void MailCompleted(object sender, AsyncCompletedEventArgs e)
		{
			if(InvokeRequired)
			{
#if DEBUG
				LogInfo("MailCompleted()　InvokeRequired == true");
#endif // DEBUG
				Invoke(new dlgMailCompleted(MailCompleted), sender, e);
				return;
			}

			bool bError = e.Error != null;
			TimeSpan tsSend = DateTime.Now - dtMail;
			string sLog = "メール送信終了　送信時間 " + sElapsedTime(tsSend, 3, true);
			if(bError || e.Cancelled)
			{
				StringBuilder sbLog = new StringBuilder("メール送信");
				if(bError)
					sbLog.Append("エラー");
				if(e.Cancelled)
					sbLog.Append("　キャンセル・イベント受信");
				if(bError)
					sbLog.Append(" ").Append(e.Error.Message.Replace("\r\n", " "));
				sLog = sbLog.ToString();
			}
			else
				nMailCount++;
			WriteLog(sLog, false, bError);
			if(bMailCanceling == false)
				MailSendAsync(null);
		}

		void MailSendAsync(MailMessage oMail)
		{
			lock(quMail)
			{
				MailSendAsyncBody(oMail);
				bMailSending = quMail.Count > 0;
				SetTooltipMail();
			}
		}

		void MailSendAsyncBody(MailMessage oMail)
		{
			if(oMail != null)
			{
				quMail.Enqueue(oMail); // メール送信を登録
				if(eMailView != CheckState.Unchecked)
					LogInfo("メール作成　キュー登録 保持数:" + quMail.Count.ToString("#,0"));
				if(quMail.Count > 1)
					return; // Dequeueはメール送信終了、Exceptionはメール資源破棄
			}
			else
			{ // メール送信終了
				quMail.Dequeue().Dispose(); // メール送信完了
			}

			while(quMail.Count > 0)
			{ // メールエラーで限度まで消費 （残ると、次にキュー登録した最初のメール本文文字数が少なくなる。Sending時にコールされれば良いだけ）
				MailMessage oQueueMail = quMail.Peek();
				if(eMailView != CheckState.Unchecked && bMailViewSend == true)
				{
					bool bButtonVisible = eMailView == CheckState.Checked;
					string sCaption = "メール番号 " + nMailNumber.ToString("#,0") + "、" + (bButtonVisible == true ? "このメールを送信します。" :
						DateTime.Now.ToString("M/d HH:mm:ss") + " 送信開始したメールです。");
					DialogResult eResult = eShowMail(oQueueMail, "送信メール確認", sCaption, bButtonVisible);
					if(eResult != DialogResult.OK)
					{
						if(eResult == DialogResult.Cancel)
							LogInfo("メール送信キャンセル　破棄");
						quMail.Dequeue().Dispose();
						continue;
					}
				}
				try
				{
					dtMail = DateTime.Now;
					if(bDebugMail == false)
						oSmtpClient.SendAsync(oQueueMail, null); // SmtpClient.SendCompleted後に破棄
					bMailSending = true;
					if(eMailView != CheckState.Unchecked)
						LogInfo("メール送信開始　保持数:" + quMail.Count.ToString("#,0"));
				}
				catch(Exception e)
				{
					LogError("メール送信エラー　非同期送信失敗。" + e.Message);
					quMail.Dequeue().Dispose();
					continue;
				}
				break;
			}
		}

		void onCreated(object source, FileSystemEventArgs e)
		{ // ファイルかフォルダが作成されました
			/* e.Name
				test.txt
				test\20161217.txt
				test2
				test\test2
			*/
			if(bDetectCreate == false || bMatchRegex(e.Name) == false)
				return;
			WriteLog(new CLogItem() {oLog = e, bCaught = true, bError = false, eType = EType.Create, dtDate = DateTime.Now});
		}
		void onDeleted(object source, FileSystemEventArgs e)
		{ // ファイルかフォルダが、削除されました[ゴミ箱には捨てられてない]
			/* e.Name
				test.txt
				test\20161217.txt
				test2
				test\test2
			*/
			if(bDetectDelete == false || bMatchRegex(e.Name) == false)
				return;
			WriteLog(new CLogItem() {oLog = e, bCaught = true, bError = false, eType = EType.Delete, dtDate = DateTime.Now});
		}
		void onChanged(object source, FileSystemEventArgs e)
		{ // ファイルかフォルダのFileSystemWatcher.NotifyFilterに指定された変更がありました
			/* e.Name
				アーカイブ.txt
				test\test.txt
				test2
				test\test2
			*/
			if(eWatchQualify != EQualify.None && bQualifyFileFolder(e, EType.Change))
				return;
			if(bMatchRegex(e.Name) == false)
				return;
			WriteLog(new CLogItem() {oLog = e, bCaught = true, bError = false, eType = EType.Change, dtDate = DateTime.Now});
		}
		void onCreatedFileName(object source, FileSystemEventArgs e)
		{ // ファイルが作成されました
			/* e.Name
				episode1.txt
				None.txt
				アーカイブ.txt
				test\20161217.txt
			*/
			if(cxFileCreate.Checked == false || bMatchRegex(e.Name) == false)
				return;
			WriteLog(new CLogItem() {oLog = e, bCaught = true, bError = false, eType = EType.FileCreate, dtDate = DateTime.Now});
		}
		void onDeletedFileName(object source, FileSystemEventArgs e)
		{ // ファイルが「ゴミ箱」に捨てられた または 右クリックで削除されて「Shift + Del」で削除された
		  // or 削除されて「ゴミ箱」が溢れたので自動削除された or 「ゴミ箱」内でクリックされて「Delキー」で削除された
			/* e.Name
				episode1.txt
				None.txt
				アーカイブ.txt
				test\20161217.txt
			*/
			if(cxFileDelete.Checked == false || bMatchRegex(e.Name) == false)
				return;
			WriteLog(new CLogItem() {oLog = e, bCaught = true, bError = false, eType = EType.FileDelete, dtDate = DateTime.Now});
		}
		void onCreatedDirectory(object source, FileSystemEventArgs e)
		{ // フォルダが作成されました
			/* e.Name
				test2
				test\test2
			*/
			if(cxDirCreate.Checked == false || bMatchRegex(e.Name) == false)
				return;
			WriteLog(new CLogItem() {oLog = e, bCaught = true, bError = false, eType = EType.FolderCreate, dtDate = DateTime.Now});
		}
		void onDeletedDirectory(object source, FileSystemEventArgs e)
		{ // フォルダが「ゴミ箱」に捨てられた または 右クリックで削除されて「Shift + Del」で削除された
		  // or 削除されて「ゴミ箱」が溢れたので自動削除された or 「ゴミ箱」内でクリックされて「Delキー」で削除された
			/* e.Name
				test2
				test\test2
			*/
			if(cxDirDelete.Checked == false || bMatchRegex(e.Name) == false)
				return;
			WriteLog(new CLogItem() {oLog = e, bCaught = true, bError = false, eType = EType.FolderDelete, dtDate = DateTime.Now});
		}
		void onChangedAttribute(object source, FileSystemEventArgs e)
		{ // ファイルの属性[ReadOnly, Hidden, Archive, System]が変更されました
			/* e.Name
				アーカイブ.txt
				test\test.txt
			*/
			if(eWatchQualify != EQualify.None && bQualifyFileFolder(e, EType.Attribute))
				return;
			if(bMatchRegex(e.Name) == false)
				return;
			WriteLog(new CLogItem() {oLog = e, bCaught = true, bError = false, eType = EType.Attribute, dtDate = DateTime.Now});
		}
		void onChangedSize(object source, FileSystemEventArgs e)
		{ // ファイルサイズが変更されました
			/* 上書きによる変化: e.Name
				アーカイブ.txt
				test\test.txt
			*/
			if(eWatchQualify != EQualify.None && bQualifyFileFolder(e, EType.Size))
				return;
			if(bMatchRegex(e.Name) == false)
				return;
			WriteLog(new CLogItem() {oLog = e, bCaught = true, bError = false, eType = EType.Size, dtDate = DateTime.Now});
		}
		void onChangedLastWrite(object source, FileSystemEventArgs e)
		{ // ファイル・フォルダの最終書き込み日時が変更されました
			/* e.Name
				アーカイブ.txt
				test\test.txt
				test2
				test\test2
			*/
			if(eWatchQualify != EQualify.None && bQualifyFileFolder(e, EType.DateWrite))
				return;
			if(bMatchRegex(e.Name) == false)
				return;
			WriteLog(new CLogItem() {oLog = e, bCaught = true, bError = false, eType = EType.DateWrite, dtDate = DateTime.Now});
		}
		void onChangedLastAccess(object source, FileSystemEventArgs e)
		{ // ファイル・フォルダの最終参照日時が変更されました
			/* e.Name
				アーカイブ.txt
				test\test.txt
				test2
				test\test2
			*/
			if(eWatchQualify != EQualify.None && bQualifyFileFolder(e, EType.DateAccess))
				return;
			if(bMatchRegex(e.Name) == false)
				return;
			WriteLog(new CLogItem() {oLog = e, bCaught = true, bError = false, eType = EType.DateAccess, dtDate = DateTime.Now});
		}
		void onChangedCreationTime(object source, FileSystemEventArgs e)
		{ // ファイル・フォルダの作成日時が変更されました
			/* e.Name
				アーカイブ.txt
				test\test.txt
				test2
				test\test2
			*/
			if(eWatchQualify != EQualify.None && bQualifyFileFolder(e, EType.DateCreate))
				return;
			if(bMatchRegex(e.Name) == false)
				return;
			WriteLog(new CLogItem() {oLog = e, bCaught = true, bError = false, eType = EType.DateCreate, dtDate = DateTime.Now});
		}
		void onChangedSecurity(object source, FileSystemEventArgs e)
		{ // ファイル・フォルダのセキュリティが変更されました[アプリケーションの動作方法などにより、変更を複数に分割する場合あり]
			/* e.Name
				アーカイブ.txt
				test\test.txt
				test2
				test\test2
			*/
			if(eWatchQualify != EQualify.None && bQualifyFileFolder(e, EType.Security))
				return;
			if(bMatchRegex(e.Name) == false)
				return;
			WriteLog(new CLogItem() {oLog = e, bCaught = true, bError = false, eType = EType.Security, dtDate = DateTime.Now});
		}
		void onRenamed(object source, RenamedEventArgs e)
		{ // ファイルかフォルダの名前が「変更」されました。ファイルかフォルダの「移動」時にも
			/* e.Name		 : old → new
				er.txt			: ep1.txt → ep1_fin.txt
				test\test.txt	: test\20161217.txt → test\20170129.txt
				test2			: test3 → test2
				test\test2		: test\test3 → test\test2
			*/
			if(bDetectRename == false || bMatchRegex(e.Name) == false)
				return;
			WriteLog(new CLogItem() {oLog = e, bCaught = true, bError = false, eType = EType.Rename, dtDate = DateTime.Now});
		}
		void onRenamedFileName(object source, RenamedEventArgs e)
		{ // ファイルの名前が「変更」されました。ファイルの「移動」時にも
			/* e.Name		 : old → new
				er.txt			: ep1.txt → ep1_fin.txt
				test\test.txt	: test\20161217.txt → test\20170129.txt
			*/
			if(cxFileRename.Checked == false || bMatchRegex(e.Name) == false)
				return;
			WriteLog(new CLogItem() {oLog = e, bCaught = true, bError = false, eType = EType.FileRename, dtDate = DateTime.Now});
		}
		void onRenamedDirectory(object source, RenamedEventArgs e)
		{ // フォルダの名前が「変更」されました。フォルダの「移動」時にも
			/* e.Name		 : old → new
				test2			: test3 → test2
				test\test2		: test\test3 → test\test2
			*/
			if(cxDirRename.Checked == false || bMatchRegex(e.Name) == false)
				return;
			WriteLog(new CLogItem() {oLog = e, bCaught = true, bError = false, eType = EType.FolderRename, dtDate = DateTime.Now});
		}

		void onErrored(object source, ErrorEventArgs e)
		{ // FileSystemWatcher.InternalBufferSizeサイズのバッファー内に、多数のファイル動作があると
		  // FileSystemWatcherは、リアルタイムに全ファイル動作を通知できない
			WriteLog(new CLogItem() {oLog = e, bCaught = false, bError = true, eType = EType.Error, dtDate = DateTime.Now});
		}
		void onErroredFileName(object source, ErrorEventArgs e)
		{ // FileSystemWatcher.InternalBufferSizeサイズのバッファー内に、多数のファイル動作があると
		  // FileSystemWatcherは、リアルタイムに全ファイル動作を通知できない
			WriteLog(new CLogItem() {oLog = e, bCaught = false, bError = true, eType = EType.ErrorFileName, dtDate = DateTime.Now});
		}
		void onErroredDirectory(object source, ErrorEventArgs e)
		{ // FileSystemWatcher.InternalBufferSizeサイズのバッファー内に、多数のファイル動作があると
		  // FileSystemWatcherは、リアルタイムに全ファイル動作を通知できない
			WriteLog(new CLogItem() {oLog = e, bCaught = false, bError = true, eType = EType.ErrorFolderName, dtDate = DateTime.Now});
		}
		void onErroredAttribute(object source, ErrorEventArgs e)
		{ // FileSystemWatcher.InternalBufferSizeサイズのバッファー内に、多数のファイル動作があると
		  // FileSystemWatcherは、リアルタイムに全ファイル動作を通知できない
			WriteLog(new CLogItem() {oLog = e, bCaught = false, bError = true, eType = EType.ErrorAttribute, dtDate = DateTime.Now});
		}
		void onErroredSize(object source, ErrorEventArgs e)
		{ // FileSystemWatcher.InternalBufferSizeサイズのバッファー内に、多数のファイル動作があると
		  // FileSystemWatcherは、リアルタイムに全ファイル動作を通知できない
			WriteLog(new CLogItem() {oLog = e, bCaught = false, bError = true, eType = EType.ErrorSize, dtDate = DateTime.Now});
		}
		void onErroredLastWrite(object source, ErrorEventArgs e)
		{ // FileSystemWatcher.InternalBufferSizeサイズのバッファー内に、多数のファイル動作があると
		  // FileSystemWatcherは、リアルタイムに全ファイル動作を通知できない
			WriteLog(new CLogItem() {oLog = e, bCaught = false, bError = true, eType = EType.ErrorDateWrite, dtDate = DateTime.Now});
		}
		void onErroredLastAccess(object source, ErrorEventArgs e)
		{ // FileSystemWatcher.InternalBufferSizeサイズのバッファー内に、多数のファイル動作があると
		  // FileSystemWatcherは、リアルタイムに全ファイル動作を通知できない
			WriteLog(new CLogItem() {oLog = e, bCaught = false, bError = true, eType = EType.ErrorDateAccess, dtDate = DateTime.Now});
		}
		void onErroredCreationTime(object source, ErrorEventArgs e)
		{ // FileSystemWatcher.InternalBufferSizeサイズのバッファー内に、多数のファイル動作があると
		  // FileSystemWatcherは、リアルタイムに全ファイル動作を通知できない
			WriteLog(new CLogItem() {oLog = e, bCaught = false, bError = true, eType = EType.ErrorDateCreate, dtDate = DateTime.Now});
		}
		void onErroredSecurity(object source, ErrorEventArgs e)
		{ // FileSystemWatcher.InternalBufferSizeサイズのバッファー内に、多数のファイル動作があると
		  // FileSystemWatcherは、リアルタイムに全ファイル動作を通知できない
			WriteLog(new CLogItem() {oLog = e, bCaught = false, bError = true, eType = EType.ErrorSecurity, dtDate = DateTime.Now});
		}

		void btClearLog_Click(object sender, EventArgs e)
		{
			ClearLogSoundTopmost();
		}

		void ClearLogSoundTopmost()
		{
			ClearRichTextBox(rtLog);
			if(bErrorClearBt == true)
				ClearRichTextBox(rtError);
			if(TopMost != false)
				TopMost = false;
			ClearSoundQueue();
		}

		void btSetAll_Click(object sender, EventArgs e)
		{
			bool bCheck = true;
			int nI = 0;
			for(; nI < oaWatchItem.Length; nI++)
			if(oaWatchItem[nI].Checked == false)
					break;
			if(nI >= oaWatchItem.Length)
				bCheck = false;

			bool bDisable = this.bDisable;
			this.bDisable = true;
			for(nI = 0; nI < oaWatchItem.Length; nI++)
				oaWatchItem[nI].Checked = bCheck;
			this.bDisable = false; // CheckedChanged後に変更
			cxFile_CheckedChanged(null, null); // 子がEnabledの時に呼び出すのが本意
			cxDirectory_CheckedChanged(null, null);
			this.bDisable = bDisable;

			WatchConfigChanged();
		}

		void SetBtClearAllLabel()
		{
			bool bCheck = true;
			int nI = 0;
			for(; nI < oaWatchItem.Length; nI++)
			if(oaWatchItem[nI].Checked == false)
					break;
			if(nI >= oaWatchItem.Length)
				bCheck = false;
			string sText = bCheck ? "全設定" : "全非設定";
			if(btSetAll.Text != sText)
				btSetAll.Text = sText;
		}

		void btNormalSettings_Click(object sender, EventArgs e)
		{
			SetWatchConfig(uConfigNormal);
		}
	}
}
