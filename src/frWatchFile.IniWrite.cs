/*
 * Persists and tears down the main watcher form: settings are read from the in-memory INI line
 * list lsIniFile into fields and controls, and written back through SaveIniString when the form
 * closes. bGetIniStr is the single lookup that the typed bGetIni* readers build on; its result is
 * left in sIniLastStr rather than returned. Closing runs a fixed shutdown sequence that may be
 * cancelled by user prompts, stops watching, calls UpdateIni, and then releases timers, processes,
 * dialogs and other resources. WatcherEnableRaisingEvents switches either the single watcher or
 * each per-item watcher, sizing its buffer through nBufferSize, and sCodeKey supplies the key used
 * to encrypt the stored password.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Diagnostics;
using System.Net.Mail;
using System.Threading;

using Library;

namespace WatchFile
{
    /// <summary>
    /// フォルダの変更を監視し、指定された条件を満足した場合、外部コマンドを実行したり、メールを送るアプリ
    /// </summary>
    public partial class frWatchFile : Form
    {
        /// <summary>
        /// ログバッファ最大設定エラーの確認
        /// </summary>
        private bool bLogCharMaxError(int nValue)
        {
            // The sign of the stored value carries the remove-old option and the magnitude carries
            // the limit, matching how UpdateIni writes csLogCharMax. For example, -50000 sets
            // nLogCharMax to 50000 and checks cxRemoveOld. Returns true, meaning error, when the
            // magnitude is outside cnRtbMaxMin..cnRtbMaxMax, and leaves nLogCharMax unchanged in
            // that case. With int.MinValue, Math.Abs throws OverflowException.
            int nLogCharMaxSet = Math.Abs(nValue);
            if (nLogCharMaxSet < cnRtbMaxMin || nLogCharMaxSet > cnRtbMaxMax)
            {
                return true;
            }

            nLogCharMax = nLogCharMaxSet;
            // bDisable is saved, raised while the checkbox is changed and then restored, so code
            // that tests bDisable sees this as a programmatic change and any outer setting
            // survives.
            bool bSave = bDisable;
            bDisable = true;
            cxRemoveOld.Checked = nValue < 0;
            bDisable = bSave;
            return false;
        }

        /// <summary>
        /// IniFile の指定セクションの指定キーを読む
        /// </summary>
        private bool bGetIniStr(string sSection, string sItem)
        {
            // The section, key and result of the last lookup are recorded in fields. Callers read
            // the value from sIniLastStr, which is reset to empty so a failed lookup never leaves
            // an older value behind.
            sIniLastSec = sSection;
            sIniLastKey = sItem;
            sIniLastStr = "";

            // The header must match a whole line exactly, brackets included, so surrounding spaces
            // or a different case in the file make the section unknown.
            int nSec = lsIniFile.IndexOf("[" + sSection + "]");		// セクションヘッダー
            if (nSec < 0)
            {
                return false;
            }

            // Appending "=" makes the prefix test exact for the key name: "Port=" does not match a
            // line "Ports=1". Keys must start in the first column.
            string sItem2 = sItem + "=";
            for (int cnt = nSec + 1; cnt < lsIniFile.Count; cnt++)
            {
                if (lsIniFile[cnt].StartsWith(sItem2) == true)
                {
                    sIniLastStr = lsIniFile[cnt].Substring(sItem2.Length);
                    return true;
                }
                // The scan stops at the next section header, so a key is only found inside its own
                // section. If the section is the last one, the scan runs to the end of the list.
                if (lsIniFile[cnt].StartsWith("[") == true)
                {
                    break;
                }
            }

            return false;
        }

        /// <summary>
        /// IniFile の指定セクションの [指定キー=int値] の int値 を読む、NumericUpDown の Valueへ設定
        /// </summary>
        private bool bGetIniInt(string sAppName, string sKey, NumericUpDown ndUpDown)
        {
            // A missing key or an empty value leaves the control unchanged and counts as success.
            // Only a value that cannot be parsed or falls outside the control's Minimum..Maximum
            // goes to bDefaultIniValue, whose result is returned.
            if (bGetIniStr(sAppName, sKey) == false || sIniLastStr == "")
            {
                return true;
            }

            if (int.TryParse(sIniLastStr, out int nValue) == true
                && nValue >= ndUpDown.Minimum && nValue <= ndUpDown.Maximum)
            {
                ndUpDown.Value = nValue;
                return true;
            }

            return bDefaultIniValue();
        }

        /// <summary>
        /// IniFile の指定セクションの [指定キー=int値] の int値 を読む
        /// </summary>
        private bool bGetIniInt(string sAppName, string sKey, ref int nValue)
        {
            // Unlike the NumericUpDown overload, an empty value is not treated as absent: it fails
            // int.TryParse and goes to bDefaultIniValue. No range check is made here.
            if (bGetIniStr(sAppName, sKey) == false)
            {
                return true;
            }

            if (int.TryParse(sIniLastStr, out int nValueWk) == true)
            {
                nValue = nValueWk;
                return true;
            }

            return bDefaultIniValue();
        }

        /// <summary>
        /// IniFile の指定セクションの [指定キー=true] の bool値 を読む、指定 bool へ設定
        /// </summary>
        private bool bGetIniBool(string sAppName, string sKey, ref bool bValue)
        {
            // bool.TryParse accepts "True"/"False" in any case, which is also what bool.ToString
            // writes in UpdateIni. A missing key leaves bValue as the caller passed it.
            if (bGetIniStr(sAppName, sKey) == false)
            {
                return true;
            }

            if (bool.TryParse(sIniLastStr, out bool bValueWk) == true)
            {
                bValue = bValueWk;
                return true;
            }

            return bDefaultIniValue();
        }

        /// <summary>
        /// IniFile の指定セクションの [指定キー=true] の bool値 を読む、CheckBox へ設定
        /// </summary>
        private bool bGetIniBool(string sAppName, string sKey, CheckBox cxCheck)
        {
            if (bGetIniStr(sAppName, sKey) == false)
            {
                return true;
            }

            if (bool.TryParse(sIniLastStr, out bool bValue) == true)
            {
                cxCheck.Checked = bValue;
                return true;
            }

            return bDefaultIniValue();
        }

        /// <summary>
        /// フォームを閉じる
        /// </summary>
        private void frWatchFile_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is cancelled up front so that every early return below keeps the form open.
            // Only the last step of the method sets Cancel back to false.
            e.Cancel = true;
            SaveTabPage();
            // Only a close started by the user is subject to the close-button policy and the
            // confirmation prompts. Closes for other reasons, such as Windows shutdown, skip them
            // and are logged instead.
            bool bUserClosing = e.CloseReason == CloseReason.UserClosing;

            if (bUserClosing == true && bCloseForm == false && bQuitClose == false)
            {
                switch (eBtClose)
                {
                    // Closing with this policy only minimizes the form. If the tray icon is off,
                    // eSysTrayIcon is set to Indeterminate first so the minimized form remains
                    // reachable.
                    case EBtClose.MinimizeNotify:
                        if (eSysTrayIcon == CheckState.Unchecked)
                        {
                            eSysTrayIcon = CheckState.Indeterminate;
                        }
                        WindowState = FormWindowState.Minimized;
                        return;
                    case EBtClose.ConfirmIfWatching:
                        // The watch tab is shown while the stop-watching confirmation is
                        // displayed. Cancelling restores the tab the user was on and keeps the
                        // form open.
                        TabPage oTabPage = taWatchFile.SelectedTab;
                        if (oTabPage != pgWatch)
                        {
                            taWatchFile.SelectedTab = pgWatch;
                        }
                        if (bWatching == true && MsgBoxA.MBox("監視を停止して終了します。", MsgBoxA.MBBtns.OKCancel) != DialogResult.OK)
                        {
                            taWatchFile.SelectedTab = oTabPage;
                            return;
                        }
                        break;
                    case EBtClose.Disable:
                        return;
                }
            }

            if (bUserClosing == false)
            {
                LogInfo("終了　" + e.CloseReason.ToString());
            }

            // 未送信メールの確認
            int nMailCount = quMail.Count;
            // The prompt is skipped when nothing is queued or when bQuitClose is set. MBDBtn.Bt2
            // makes the second button, Cancel, the default, so pressing Enter keeps the form open.
            if (bUserClosing == true && bQuitClose == false && nMailCount != 0)
            {
                if (MsgBoxA.MBox((nMailCount == 1 ? "メール" : " " + nMailCount.ToString() + " メールの") + "送信がまだ完了していません。\r\n送信を中止します。",
                                    MsgBoxA.MBBtns.OKCancel, MsgBoxA.MBDBtn.Bt2) != DialogResult.OK)
                {
                    return;
                }
            }

            NativeMethods.PowerUnregisterSuspendResumeNotification(hPowerNotify);
            // SystemEvents is static, so the handler must be detached here or the static event
            // would keep referencing this form after it closes.
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= new EventHandler(SystemEventsDisplaySettingsChanged);

            tmMailDelay.Stop();
            tmUpdate.Stop();
            tmDelta.Stop();
            // A pending log-view adjustment is dropped by stopping its timer. When the user closed
            // the form, the adjustment is carried out once now instead.
            if (tmViewAdjLog.Enabled == true)
            {
                tmViewAdjLog.Stop();
                if (bUserClosing == true)
                {
                    RtbLastLineFirstColDo(rtLog, true);
                }
            }
            if (tmViewAdjError.Enabled == true)
            {
                tmViewAdjError.Stop();
                if (bUserClosing == true)
                {
                    RtbLastLineFirstColDo(rtError, true);
                }
            }

            if (oCmdReciever != null)
            {
                oCmdReciever.Dispose();
            }

            // 監視中なら停止
            bool bWasWatching = bWatching;
            if (bWasWatching == true)
            {
                if (WindowState == FormWindowState.Normal && bUserClosing == true)
                {
                    taWatchFile.SelectedTab = pgWatch;
                }
                // btWatch_Click toggles watching, so it is called only when watching was on, and
                // this turns it off. The state from before the toggle is kept in bWasWatching for
                // the pause near the end.
                btWatch_Click(null, null);
            }

            // Settings are written only when initialization succeeded and eUpdateIni is nonzero,
            // so a failed start does not overwrite the saved settings.
            if (bInitializeError == false && eUpdateIni != 0)
            {
                UpdateIni();
            }

            bCancelSendMail();

            // 実行中の外部コマンド
            int nCmdCount = loCommand.Count;
            // Terminating running commands is offered only for a user close with bCmdExitAsk set
            // and no bQuitClose. Otherwise the commands are left running and only their Process
            // objects are released below.
            if (bCmdExitAsk == true && bUserClosing == true && nCmdCount > 0 && bQuitClose == false)
            {
                StringBuilder sb = new StringBuilder("現在、外部コマンド");
                if (nCmdCount > 1)
                {
                    sb.Append(' ').Append(nCmdCount.ToString("#,0")).Append(" プロセス");
                }
                sb.Append("が実行中です。終了させますか？（外部コマンドやその状態によっては終了できないことがあります）\r\n\n");
                AppendCommandList(sb);
                if (MsgBoxA.MBox(sb.ToString(), MsgBoxA.MBBtns.YesNo) == DialogResult.Yes)
                {
                    TerminateCommandAll(false, false);
                }
            }
            // Exceptions from disposing processes are ignored so the rest of the shutdown still
            // runs. The list is cleared only if every Dispose succeeds.
            try
            {
                foreach (Process oProcess in loCommand)
                {
                    oProcess.Dispose();
                }
                loCommand.Clear();
            }
            catch
            {
            }

            // The log-file option is turned off through the checkbox, so whatever the control's
            // change handling does also runs at shutdown.
            if (cxLogFile.Checked == true)
            {
                cxLogFile.Checked = false;
            }

            // いろんなダイアログ
            foreach (fmMail oForm in new fmMail[] { oFmCmdView, oFmMail, oFmMailView, oFmInputString })
            {
                if (oForm != null)
                {
                    // bCloseForm is set before Close so each dialog treats this as a real close
                    // and not a user close it might intercept. Dispose follows only when Close did
                    // not already dispose the form.
                    oForm.bCloseForm = true;
                    oForm.Close();
                    if (oForm.IsDisposed == false)
                    {
                        oForm.Dispose();
                    }
                }
            }

            mtMail.Close();
            mtDelta.Close();
            mtLvSummary.Close();
            DisposeMenuItemsIf(oCtMenu);
            DisposeMenuItemsIf(oCtMenuSummary);
            DisposeMenuItemsIf(oCtMenuNi);
            if (rtHelp.IsDisposed == false)
            {
                rtHelp.Dispose();
            }
            if (oColorDialog != null)
            {
                oColorDialog.Dispose();
                oColorDialog = null;
            }

            // After watching was stopped, DoEvents processes queued messages. For a user close, a
            // 2000 ms sleep follows before the watchers and the remaining objects are released.
            if (bWasWatching == true)
            {
                Application.DoEvents();
                if (bUserClosing == true)
                {
                    Thread.Sleep(2000);
                }
            }

            oLaLinePen.Dispose();
            if (oPlaySound != null)
            {
                oPlaySound.Abort();
            }
            oPlaySound = null;
            if (oLogDequeue != null)
            {
                oLogDequeue.Abort();
            }
            oLogDequeue = null;
            foreach (FileSystemWatcher oFsw in oaWatchers)
            {
                oFsw.Dispose();
            }
            CMy.Process.Dispose();
            Library.AboutC.ReleaseResource();
            // Reaching this point means every prompt was accepted, so the close is allowed to
            // proceed.
            e.Cancel = false;
        }

        /// <summary>
        /// 監視の開始・停止
        /// </summary>
        private void WatcherEnableRaisingEvents(bool bEnable)
        {
            // Buffer sizes are applied only when enabling. A failure here is logged once and does
            // not stop the enabling below.
            if (bEnable == true)
            {
                try
                {
                    // In single mode one watcher covers everything. In each-item mode only the
                    // watchers whose checkbox is on are touched. File name and directory name
                    // count as on when the checkbox is Checked or Indeterminate; the other items
                    // need Checked.
                    if (bWatchEach == false)
                    {
                        oWatcher.InternalBufferSize = nBufferSize(EBufferSize.NotEach);
                    }
                    else
                    {
                        if (cxFileName.CheckState != CheckState.Unchecked)
                        {
                            oWatcherFileName.InternalBufferSize = nBufferSize(EBufferSize.File);
                        }
                        if (cxDirectoryName.CheckState != CheckState.Unchecked)
                        {
                            oWatcherDirectoryName.InternalBufferSize = nBufferSize(EBufferSize.Dir);
                        }
                        if (cxAttributes.Checked == true)
                        {
                            oWatcherAttribute.InternalBufferSize = nBufferSize(EBufferSize.Attribute);
                        }
                        if (cxSize.Checked == true)
                        {
                            oWatcherSize.InternalBufferSize = nBufferSize(EBufferSize.Size);
                        }
                        if (cxLastWrite.Checked == true)
                        {
                            oWatcherLastWrite.InternalBufferSize = nBufferSize(EBufferSize.Write);
                        }
                        if (cxLastAccess.Checked == true)
                        {
                            oWatcherLastAccess.InternalBufferSize = nBufferSize(EBufferSize.Access);
                        }
                        if (cxCreationTime.Checked == true)
                        {
                            oWatcherCreationTime.InternalBufferSize = nBufferSize(EBufferSize.Create);
                        }
                        if (cxSecurity.Checked == true)
                        {
                            oWatcherSecurity.InternalBufferSize = nBufferSize(EBufferSize.Security);
                        }
                    }
                }
                catch
                {
                    LogError("InternalBufferSize を設定できません。");
                }
            }

            // Enabling and disabling use the same checkbox tests as the buffer sizing. Any
            // exception is logged together with the requested state instead of propagating.
            try
            {
                if (bWatchEach == false)
                {
                    oWatcher.EnableRaisingEvents = bEnable;
                }
                else
                {
                    if (cxFileName.CheckState != CheckState.Unchecked)
                    {
                        oWatcherFileName.EnableRaisingEvents = bEnable;
                    }
                    if (cxDirectoryName.CheckState != CheckState.Unchecked)
                    {
                        oWatcherDirectoryName.EnableRaisingEvents = bEnable;
                    }
                    if (cxAttributes.Checked == true)
                    {
                        oWatcherAttribute.EnableRaisingEvents = bEnable;
                    }
                    if (cxSize.Checked == true)
                    {
                        oWatcherSize.EnableRaisingEvents = bEnable;
                    }
                    if (cxLastWrite.Checked == true)
                    {
                        oWatcherLastWrite.EnableRaisingEvents = bEnable;
                    }
                    if (cxLastAccess.Checked == true)
                    {
                        oWatcherLastAccess.EnableRaisingEvents = bEnable;
                    }
                    if (cxCreationTime.Checked == true)
                    {
                        oWatcherCreationTime.EnableRaisingEvents = bEnable;
                    }
                    if (cxSecurity.Checked == true)
                    {
                        oWatcherSecurity.EnableRaisingEvents = bEnable;
                    }
                }
            }
            catch (Exception ex)
            {
                LogError("Error in WatcherEnableRaisingEvents(" + bEnable.ToString() + "): " + ex.Message);
            }
        }

        /// <summary>
        /// 監視項目のバッファサイズ
        /// </summary>
        private int nBufferSize(EBufferSize eItem)
        {
            // Selecting the first entry of cmBufferSize makes every item use the common size.
            // naBufferSize holds kilobytes, and FileSystemWatcher.InternalBufferSize takes bytes,
            // so a stored 64 becomes 65536.
            bool bCommon = cmBufferSize.SelectedIndex == 0;
            return naBufferSize[(int)(bCommon ? EBufferSize.Common : eItem)] * 1024;
        }

        /// <summary>
        /// 保存データを更新
        /// </summary>
        private void UpdateIni()
        {
            string sUpdateUser = Environment.UserName;
            string sUpdateDate = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");

            //--- 初回セーブ処理
            bool bFirst = lsIniFile.Count == 0;
            if (bFirst == true)
            {
                StringBuilder sb = new StringBuilder();
                Version v = Environment.OSVersion.Version;
                sb.Length = 0;
                sb.Append(sUpdateDate).Append(' ')
                    .Append(sAppName).Append(' ')
                    .Append(System.Windows.Forms.Application.ProductVersion).Append(' ')
                    .Append(v.Major).Append('.').Append(v.Minor).Append(' ').Append(v.Build).Append(' ').Append(v.MajorRevision).Append(' ').Append(Environment.Version);
                SaveIniString(csAppName, csIniCreate, sb.ToString());
            }

            bool bWork = false;
            // bWork only receives the parsed value. The key is rewritten from bWriteError whenever
            // bGetIniBool reports true, which includes the case where the key is absent.
            if (bGetIniBool(csAppName, csWriteError, ref bWork) == true)
            {
                SaveIniString(csAppName, csWriteError, bWriteError.ToString());
            }

            SaveIniString(csAppName, csUpdateDate, sUpdateDate);
            SaveIniString(csAppName, csUpdateUser, sUpdateUser);
            SaveIniString(csAppName, csReportLevel, nReportLevel.ToString());

            // メインフォーム
            SaveIniString(csAppName, csMain, cxMain.Checked.ToString());

            // バッファサイズ
            StringBuilder sb2 = new StringBuilder();
            sb2.Append(cmBufferSize.SelectedIndex == 0);
            for (int cnt = 0; cnt < naBufferSize.Length; cnt++)
            {
                sb2.Append(',').Append(naBufferSize[cnt]);
            }
            SaveIniString(csAppName, csBufferSize, sb2.ToString());

            // フォーム
            Rectangle r = this.WindowState == FormWindowState.Normal ? this.Bounds : RestoreBounds;
            SaveIniString(csAppName, csFormSize, sJoin(",", DpiUnS(r.Width), DpiUnS(r.Height)));
            // Location, user name and password are written on the first save or when their key is
            // already present. Deleting such a key from the file therefore keeps it from being
            // saved again.
            if (bFirst == true || bGetIniStr(csAppName, csLocation))
            {
                SaveIniString(csAppName, csLocation, sJoin(",", r.X, r.Y));
            }
            SaveIniString(csAppName, csFormState, sJoin(",", eFormState, eBtClose));
            SaveIniString(csAppName, csToolTip, sJoin(",", cxToolTip.CheckState, eTipMenu));
            SaveIniString(csAppName, csSysTrayIcon, sJoin(",", eSysTrayIcon, eTipSysTrayIcon));

            // 監視対象
            SaveIniString(csAppName, csSubfolder, cxSubFolder.Checked.ToString());
            SaveIniString(csAppName, csFolder, cmPath.Text);
            SaveIniString(csAppName, csFile, sJoin(",", bRegex, bRegexCase, bRegexCompile, tbName.Text));
            SaveIniString(csAppName, csWatch, sJoin(",", cxEach.Checked, bWatchQualify, eWatchQualifySet, eWatchQualifyMon));
            StringBuilder sb3 = new StringBuilder();
            sb3.Append(oaWatchItem[0].Checked);
            for (int cnt = 1; cnt < oaWatchItem.Length; cnt++)
            {
                sb3.Append(',').Append(oaWatchItem[cnt].Checked);
            }
            SaveIniString(csAppName, csWatchItem, sb3.ToString());

            // 警報対応
            SaveIniString(csAppName, csToNormal, cxNormal.Checked.ToString());
            SaveIniString(csAppName, csFlipIcon, sJoin(",", cxIcon.Checked, bIconTimer, nIconTimer));
            SaveIniString(csAppName, csRaise, cxRaise.Checked.ToString());
            SaveIniString(csAppName, csTopMost, cxTopMost.Checked.ToString());

            // 外部コマンドの実行
            SaveIniString(csAppName, csRunCommand, sJoin(",", cxRunCmd.Checked,
                                            !bAllowSet, nCmdDelay, bCmdExitAsk, bDebugCmd, eCmdView, sCmdViewSound, eCmdMailBt, cxCmdMinimize.Checked));
            SaveIniString(csAppName, csCommand, tbRunCmd.Text + "\t" + tbRunArg.Text);

            // メール送信
            SaveIniString(csAppName, csSendMail, sJoin(",", cxSendMail.Checked, bMailAttach,
                                            nMailAttMax, nMailAttMargin, lMailAttSizeMax, bDebugMail, eMailView, bViewSimple, bMailViewSend, sMailViewSound));

            // 通信設定
            SaveIniString(csAppName, csUseSsl, cxUseTls.Checked.ToString());
            // The port is kept only when bPortInput is set or the port box has focus; otherwise an
            // empty value is stored.
            SaveIniString(csAppName, csPort, bPortInput || tbPort.Focused ? tbPort.Text.Trim() : "");

            // メール設定
            SaveIniString(csAppName, csMailFrom, tbMailFrom.Text);
            SaveIniString(csAppName, csMailTo, tbMailTo.Text);
            string sReplayTo = "";
            if (loReplyTo != null)
            {
                for (int cnt = 0; cnt < loReplyTo.Count; cnt++)
                {
                    // Reply-to addresses are joined by commas with no leading separator, for
                    // example "a@x,b@y".
                    sReplayTo += cnt == 0 ? loReplyTo[cnt].Address : "," + loReplyTo[cnt].Address;
                }
            }
            SaveIniString(csAppName, csMailReplyTo, sReplayTo);
            // Subject and body are joined by a newline after CRLF is reduced to LF. Regex.Escape
            // then turns the newline into a backslash sequence so the value fits on one INI line.
            // sReplayTo is reused here only as a scratch string.
            sReplayTo = Regex.Escape(sJoin("\n", oMailSpecific.sSubject, oMailSpecific.sBody).Replace("\r\n", "\n"));
            SaveIniString(csAppName, csMailMessage, sJoin(",", bMailSpec, sReplayTo));
            SaveIniString(csAppName, csSmtpServer, tbSmtpServer.Text);

            int nAuthentication = 0;
            // The stored authentication value is the index of the first checked radio button, or 0
            // when none is checked.
            for (; nAuthentication < oaRadio.Length; nAuthentication++)
            {
                if (oaRadio[nAuthentication].Checked == true)
                {
                    break;
                }
            }
            if (nAuthentication >= oaRadio.Length)
            {
                nAuthentication = 0;
            }

            // ユーザー名、パスワード
            SaveIniString(csAppName, csCredential, nAuthentication.ToString());
            if (bFirst == true || bGetIniStr(csAppName, csMailUser))
            {
                SaveIniString(csAppName, csMailUser, tbUser.Text);
            }
            if (bFirst == true || bGetIniStr(csAppName, csPassword))
            {
                // The plaintext is a three-digit length prefix followed by the password, padded
                // with spaces to ciPasswordMax plus the prefix length, so the prefix marks where
                // the real text ends. For example, "abc" becomes "003abc" followed by spaces, and
                // is then encrypted with the key from sCodeKey.
                string sPasswd = tbPassword.Text;
                string sPasswdLen = sPasswd.Length.ToString("000");
                sPasswd = sPasswdLen + sPasswd;
                sPasswd = sEncryptDes(sPasswd.PadRight(ciPasswordMax + sPasswdLen.Length), sCodeKey());
                SaveIniString(csAppName, csPassword, sPasswd);
            }

            // 送信設定
            SaveIniString(csAppName, csMailCollect, sJoin(",", nMailCharMax, nMailDelay));
            SaveIniString(csAppName, csMailConfig, bMailConfig.ToString());

            // エラー送信設定
            string sMailError = Regex.Escape(sJoin("\n", oMailError.sTo, oMailError.sSubject,
                                    oMailError.sBody).Replace("\r\n", "\n"));
            SaveIniString(csAppName, csMailError, sJoin(",", bMailError, sMailError));

            // ログ表示
            int nLogMaxWork = Math.Abs(nLogCharMax);
            // The sign carries cxRemoveOld, the same encoding that bLogCharMaxError decodes. A
            // limit of 50000 with remove-old checked is stored as -50000.
            SaveIniString(csAppName, csLogCharMax, (cxRemoveOld.Checked ? -nLogMaxWork : nLogMaxWork).ToString());
            SaveIniString(csAppName, csLogDelRate, dLogDelRate.ToString());
            SaveIniString(csAppName, csLogWordWrap, rtLog.WordWrap.ToString());
            SaveIniString(csAppName, csLogAbsPath, cxAbsPath.Checked.ToString());

            // ログファイル
            string sLogFile = tbLogFile.Text;
            // The log file path is saved only when it is non-empty and the box shows the same text
            // color as tbName. Otherwise an empty path is stored.
            bool bLogFileSave = tbLogFile.ForeColor == tbName.ForeColor && sLogFile != "";
            SaveIniString(csAppName, csLogFile, sJoin(",", eLogFile, bLogAutoFlush, bLogFileSave ? sLogFile : ""));
            SaveIniString(csAppName, csLogDiskFree, sJoin(",", nLogDiskFree, nLogCheck));

            // ログ消去
            SaveIniString(csAppName, csClear, cxClear.Checked.ToString());

            // ログ着色
            string sWork = "0";
            if (cxColor.CheckState == CheckState.Indeterminate)
            {
                sWork = "1";
            }
            else if (cxColor.CheckState == CheckState.Checked)
            {
                sWork = "2";
            }
            SaveIniString(csAppName, csLogColor, sWork);
            // Colors are written ten per key, each as six hex RGB digits with the alpha byte
            // masked off. With 23 types, the keys end in 0, 1 and 2 and hold 10, 10 and 3 values.
            // Substring(1) drops the leading comma, and sb3 is reused after being emptied.
            for (int nRow = 0; nRow * 10 < saType.Length; nRow++)
            {
                sb3.Length = 0;
                for (int nCol = nRow * 10; nCol < saType.Length && nCol < nRow * 10 + 10; nCol++)
                {
                    sb3.Append(",").Append((oaColor[nCol].ToArgb() & 0x00ffffff).ToString("x6"));
                }
                SaveIniString(csAppName, csLogColor + nRow.ToString(), sb3.ToString().Substring(1));
            }
            SaveIniString(csAppName, csCopyWithFormat, bWithFormat.ToString());

            // 履歴
            SaveIniString(csAppName, csHistory, sJoin(",", nHistory, bRestoreConfig, eHistDate, eHistConfig));
            SaveIniString(csAppName, csForceRaise, bForceRaise.ToString());
            for (int cnt = 0; cnt < cmPath.Items.Count; cnt++)
            {
                // Each history entry holds the date as a hex DateTime.ToBinary value, then the
                // config, path, regex flag and name, separated by "|". The entries go to keys
                // numbered 000, 001 and so on.
                sWork = sJoin("|", ((clHistory)cmPath.Items[cnt]).dtDate.ToBinary().ToString("x"), ((clHistory)cmPath.Items[cnt]).sConfig,
                                ((clHistory)cmPath.Items[cnt]).sPath, ((clHistory)cmPath.Items[cnt]).bRegex, ((clHistory)cmPath.Items[cnt]).sName);
                SaveIniString(csAppName, csHist + cnt.ToString("000"), sWork);
            }
            // Leftover history keys beyond the current count are removed until the first one that
            // is not found. For example, with 3 items now and 5 before, keys 003 and 004 are
            // removed and the loop stops at 005.
            for (int cnt = cmPath.Items.Count; cnt < cnHistoryMax; cnt++)
            {
                if (bRemoveIniKey(csAppName, csHist + cnt.ToString("000")) == false)
                {
                    break;
                }
            }

            // そのほかに
            SaveIniString(csAppName, csInhibitTime, sJoin(",", nCmdInhibit, nMailInhibit));
            SaveIniString(csAppName, csCmdRun, eCmdRun.ToString());
            SaveIniString(csAppName, csReWatch, sJoin(",", cxReWatch.Checked, nReWatchDelay, bReWatchReStart, bReWatchStopImed));

            // 互換性
            SaveIniString(csAppName, csCompatiAcrord, bCompatiAcrord.ToString());

            // エラー・情報表示
            SaveIniString(csAppName, csErrorInfo, sJoin(",", eRtError, bErrorAndInfo, nRtErrorMax, nRtErrorHeight,
                                            bErrorClearStart, bErrorClearBt, bHeightSubMenu, sColorToStr(oRtErrorBgColor),
                                            bErrorIcon, bErrorIconAuto, nErrorIcon, eErrorSound, sErrorSound));

            // 最大起動数
            SaveIniString(csAppName, csCmdMailMax, sJoin(",", nCmdMax, bCmdMax, nMailMax, bMailMax));

            // ログファイルオープン、起動プログラム指定
            SaveIniString(csAppName, csOpenLogFile, sJoin(",", bUseNotepad, sOpenLog));

            // いろんなダイアログ
            if (oFmMail != null && oFmMail.IsDisposed == false)
            {
                oFmMailSize = oFmMail.Size;
                oFmMailLoc = oFmMail.Location;
            }
            if (oFmMailView != null && oFmMailView.IsDisposed == false)
            {
                // A minimized dialog reports its normal-state rectangle through RestoreBounds. The
                // cached size and location fields keep their last values when a dialog is closed,
                // so they are saved even then.
                r = oFmMailView.WindowState == FormWindowState.Minimized ? oFmMailView.RestoreBounds : oFmMailView.Bounds;
                oFmMailViewSize = r.Size;
                oFmMailViewLoc = r.Location;
            }
            if (oFmCmdView != null && oFmCmdView.IsDisposed == false)
            {
                r = oFmCmdView.WindowState == FormWindowState.Minimized ? oFmCmdView.RestoreBounds : oFmCmdView.Bounds;
                oFmCmdViewSize = r.Size;
                oFmCmdViewLoc = r.Location;
            }
            SaveIniString(csAppName, csDialog, sJoin(",",
                            DpiUnS(oFmMailSize.Width), DpiUnS(oFmMailSize.Height), oFmMailLoc.X, oFmMailLoc.Y,
                            DpiUnS(oFmMailViewSize.Width), DpiUnS(oFmMailViewSize.Height), oFmMailViewLoc.X, oFmMailViewLoc.Y,
                            DpiUnS(oFmCmdViewSize.Width), DpiUnS(oFmCmdViewSize.Height), oFmCmdViewLoc.X, oFmCmdViewLoc.Y));
            SaveIniString(csAppName, csNoDpiDialog, bNoDpiDialog.ToString());

            // その他の設定（それほど重要でない設定）
            SaveIniString(csAppName, csOther, sJoin(",", bShowTabOnOff, cOnMark, cOnDebug, nTabPage, bExpandEnv, eVariable, eEnvVar, bQuitForce,
                                                    cxPlaySound.Checked, sPlaySound, bPlaySoundClear, nViewAdjust, bPlaySoundOver, bViewIndep));
            // Flags-enum values print as "A, B"; replacing ", " with "|" keeps each one a single
            // field in the comma-separated list.
            SaveIniString(csAppName, "Other01", sJoin(",",   bPlaySoundTimer, nPlaySoundTimer, cDelimiterName, bShowAllowMenu,
                                                            bShortCut, bMenuDetail, bSoundAck, eViewAdjust, eTitleText.ToString().Replace(", ", "|"),
                                                            bMouseMiddle, eLogJustify.ToString().Replace(", ", "|")));
            SaveIniString(csAppName, "Other02", sJoin(",",   eLogSeparate.ToString().Replace(", ", "|"), nLogSeparate,
                                                            uConfigNormal));
            SaveIniString(csAppName, "Other03", sJoin(",",   bLogStopUse, bLogStopAutoUse, bLogStopAuto, bLogQueue, bLogQueueSkip,
                                                            nLogQueueSkip, nLogQueueLeave, bMngMsgDate, bLogPauseUse, nLogQueueSize, bLogQueueOvfError,
                                                            bLogResumeUse, bLogResumeSet));
            SaveIniString(csAppName, "Other04", sJoin(",",   nLogResume, bLogResumeStop, bLogPauseLogPa, bLogPauseLogRe,
                                                            bLogStopLogSt, bLogStopLogRe, bBtColor,
                                                            sColorToStr(oBtBackColor), sColorToStr(oBtForeColor), bLogStateClick));
            SaveIniString(csAppName, "Other05", sJoin(",",   bHighlightPath, sColorToStr(HandlePath.oFgColor), sColorToStr(HandlePath.oBgColor),
                                                            bCopyPathAbs, eCopyPath, eCopyPathNl));
            SaveIniString(csAppName, "Other06", sJoin(",",   ePathMenu.ToString().Replace(", ", "|"), bConfigDesc, bConfigAbbr, Library.AboutC.Interval));

            // 監視状況
            SaveIniString(csSummary, csSummary, cxSummary.Checked.ToString());
            SaveIniString(csSummary, csVertical, cxVertical.Checked.ToString());
            // When both panes are visible and no length has been recorded yet (-1), the second
            // pane's length is measured as the container size minus SplitterDistance. For example,
            // a width of 800 with a distance of 500 gives 300.
            if (oSplitContainer.Panel1Collapsed == false && oSplitContainer.Panel2Collapsed == false)
            {
                if (oSplitContainer.Orientation == Orientation.Vertical)
                {
                    if (nVerticalWidth == -1)
                    {
                        nVerticalWidth = oSplitContainer.Size.Width - oSplitContainer.SplitterDistance;
                    }
                }
                else
                {
                    if (nHorizontalHeight == -1)
                    {
                        nHorizontalHeight = oSplitContainer.Size.Height - oSplitContainer.SplitterDistance;
                    }
                }
            }
            sWork = DpiUnS(nVerticalWidth).ToString() + "," + DpiUnS(nHorizontalHeight).ToString();
            SaveIniString(csSummary, csPane2Length, sWork);
            StringBuilder sb4 = new StringBuilder();
            for (int cnt = 0; cnt < lvSummary.Columns.Count; cnt++)
            {
                sb4.Append(",").Append(DpiUnS(lvSummary.Columns[cnt].Width));
            }
            SaveIniString(csSummary, csColumnWidth, sb4.ToString().Substring(1));
            // The update rate is stored as ndUpdate.Value multiplied by cnMsecPerSec and formatted
            // without decimals.
            SaveIniString(csSummary, csUpdateRate, (ndUpdate.Value * cnMsecPerSec).ToString("0"));
            sb4.Length = 0;
            sb4.Append(ndAverage.Value.ToString()).Append(",").Append(cmTimeUnit.SelectedIndex).Append(",").Append(ndDigit.Value);
            SaveIniString(csSummary, csAverage, sb4.ToString());
            SaveIniString(csSummary, csDeltaTime, ndDelta.Value.ToString());
            SaveIniString(csSummary, csDisplayZero, cxDisplayZero.Checked.ToString());
            SaveIniString(csSummary, csErrorEach, cxErrorEach.Checked.ToString());
            // Each column's DisplayIndex is stored in column order, so a reordering of the summary
            // columns survives a restart.
            string[] saWork = new string[lvSummary.Columns.Count];
            for (int cnt = 0; cnt < lvSummary.Columns.Count; cnt++)
            {
                saWork[cnt] = lvSummary.Columns[cnt].DisplayIndex.ToString();
            }
            SaveIniString(csSummary, csDisplayIndex, string.Join(",", saWork));
            SaveIniString(csSummary, csAdjustInterval, sJoin(",", bAdjustIntervalUpdate, bAdjustIntervalDeltat));


            // WriteIniFile is called once, after every key has been set.
            WriteIniFile();
        }

        /// <summary>
        /// カンマ区切り文字列を作る
        /// </summary>
        private string sJoin(string sSep, params object[] oArgs)
        {
            // Each argument is appended through StringBuilder.Append(object), so bools appear as
            // "True"/"False" and null appears as nothing. For example, sJoin(",", true, 5, "a")
            // gives "True,5,a", and no arguments give an empty string.
            int nCount = oArgs.Length;
            if (nCount == 0)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(oArgs[0]);
            for (int cnt = 1; cnt < nCount; cnt++)
            {
                sb.Append(sSep).Append(oArgs[cnt]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 暗号化キー作成
        /// </summary>
        private string sCodeKey()
        {
            StringBuilder sb = new StringBuilder();
            // Adapter addresses are concatenated in the order GetAllNetworkInterfaces returns
            // them. Only those whose string form has 12 characters, that is six bytes in hex, are
            // kept; others such as empty addresses are left out.
            foreach (System.Net.NetworkInformation.NetworkInterface nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                string physicalAddresse = nic.GetPhysicalAddress().ToString();
                if (physicalAddresse.Length == 12) // 不正なNIC除去
                {
                    sb.Append(physicalAddresse);
                }
            }

            string sUserName = Environment.UserName;        // ログオンユーザー名
            string sKey;
            // Environment.MachineName can throw. In that case the key falls back to the user name
            // alone.
            try
            {
                sKey = sUserName + "@" + Environment.MachineName;
            }
            catch
            {
                sKey = sUserName;
            }

            // The key is "user@machine" followed by the adapter addresses. A password written with
            // it is therefore tied to this user, machine and set of adapters, and adding or
            // removing an adapter changes the key.
            return sKey + sb;
        }

    }
}
