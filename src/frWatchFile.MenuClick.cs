/*
 * Handles the main form's context-menu clicks and the dialogs, sounds and cleanup those clicks
 * start. oCtMenu_ItemClicked picks an action from the clicked item's text: it flips a setting
 * flag, opens an fmMail dialog, or calls a helper in this file. The dialog helpers create each
 * fmMail form on first use, wire its menu back to the same handler, and use closing callbacks to
 * check input before the form may close. Sounds are put on a queue shared with one background
 * thread, which plays them in order and sleeps when the queue is empty. Window placement helpers
 * and the helpers that end external command processes support these actions.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Management;
using System.Net.Mail;
using System.Runtime.InteropServices;
using Library;
namespace WatchFile
{
  public partial class frWatchFile : Form
  {
    /// <summary>
    /// Menus opened from a text box carry that control in Tag and go to TextBoxItemClicked instead.
    /// Every other click is chosen by item text, so a case label must match the menu text exactly;
    /// for example "終了する " with a trailing space sets the close-button behaviour, while "終了する"
    /// closes the form.
    /// </summary>
    private void oCtMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      ContextMenuStrip oMenu = sender as ContextMenuStrip;
      if (oMenu != null)
      {
        object o = oMenu.Tag;
        if (o is Control)
        {
          TextBoxItemClicked(sender, e, (Control)o);
          return;
        }
      }
      // Items whose text exists only at run time (cxSendMail, grCredential) cannot be case labels,
      // so the default branch compares them.
      string sItemText = sMenuClicked(e);
      switch (sItemText)
      {
        case "値の内容を表示する":
        case "短縮して表示する":
          // Both items share the same tooltip refresh, so one case flips whichever flag matches
          // the text.
          if (sItemText == "短縮して表示する") { bConfigAbbr = !bConfigAbbr; }
          else                                  { bConfigDesc = !bConfigDesc; }
          SetTooltipBtNormalSetting();
          SetConfigAndLaWatchItemTip();
          break;
        case "監視を開始する":
        case "監視を停止する":
          WatchStartStopClicked(e);
          break;
        case "記録表示を消去する":
          ClearLogSoundTopmost();
          break;
        case "記録表示を停止する":
          StopRestartLog("表示");
          break;
        case "休止する":
          SwitchLogPause();
          break;
        case "記録表示自動停止再開":
          LogStopAutoClicked();
          break;
        case "記録バッファー状況を記録":
          LogLogQueueState();
          break;
        case "エラーアイコンを解除する":
          ClearIconError();
          break;
        case "エラーアイコンを表示する":
          bErrorIcon = !bErrorIcon;
          if (!bErrorIcon) { ClearIconError(); }
          break;
        case "音のキューをクリアする":
          ClearSoundQueue();
          break;
        // 値変更、状態確認  ------------------------------------------------------------------------
        case "対象抽出状況数をリセットする":
          ResetRegexCount();
          LogInfo("対象抽出状況数リセット");
          if (bLogFile) WriteLogSummary("対象抽出状況数リセット", false);
          break;
        case "記録バッファー状況数をリセット":
          LogInfo("記録バッファー状況数リセット");
          ResetLogQueueState();
          break;
        case "対象限定時除外数をリセット":
          LogInfo("対象限定時除外数リセット");
          frWatchFile.CWatchQualifyMon.Clear();
          break;
        case "再開は部分的に行う":
          bLogResumeSet = !bLogResumeSet;
          SetLogResume();
          // Passing the current pause state reapplies it, so the new resume mode takes effect
          // without changing whether logging is paused.
          SwitchLogPause(bLogPause);
          break;
        case "バッファー空で休止する":
          bLogResumeStop = !bLogResumeStop;
          SetTooltipBtLogPause();
          break;
        case "通常設定に登録する":
          SaveConfigNormal();
          break;
        case "検出済みを解除する":
        case "アイコンの検出済みを解除する":
          ClearIconDetected();
          break;
        case "外部コマンドを起動する":
          cxRunCmd_Click(null, null);
          break;
        case "最前面表示を解除する":
          TopMost = false;
          break;
        case "通常表示":
          eFormState = FormWindowState.Normal;
          break;
        case "最小化":
          eFormState = FormWindowState.Minimized;
          break;
        case "最大化":
          eFormState = FormWindowState.Maximized;
          break;
        case "終了時のページ":
          // Toggles between 0 and -1: any negative value becomes 0 and any value of 0 or more
          // becomes -1.
          nTabPage = nTabPage < 0 ? 0 : -1;
          break;
        case "最前面表示は強制的に行う":
          bForceRaise = !bForceRaise;
          break;
        case "PDF ビューアは互換性がある":
          bCompatiAcrord = !bCompatiAcrord;
          break;
        case "終了する ":
          SetBtClose(EBtClose.Exit);
          break;
        case "通知領域に最小化する":
          SetBtClose(EBtClose.MinimizeNotify);
          break;
        case "監視中時は確認する":
          SetBtClose(EBtClose.ConfirmIfWatching);
          break;
        case "何もしない(ボタン無効)":
          SetBtClose(EBtClose.Disable);
          break;
        case "環境変数を展開する":
          bExpandEnv = !bExpandEnv;
          break;
        case "設定を解除する":
          tmQuit.Stop();
          LogInfo("終了日時設定解除");
          break;
        case "日時を設定する":
        case "日時を変更する":
          CloseContextMenu();
          // oNewInputString creates the input form and oInputString together, so a null
          // oInputString means neither exists yet.
          if (oInputString == null) { oFmInputString = oNewInputString(); }
          // A second request while the dialog is already open is ignored.
          if (!oFmInputString.Visible)
          {
            string sMsg = "日時を直接、または +Xh|m|s の相対時間で指定します。\r\n例: 2009/7/5 23:30、午後11時30分、+3.5h（3.5時間後）";
            oFmInputString.MailClosing = OnQuitClosing;
            // Fills the box with the last accepted input, or leaves it empty the first time.
            oInputString.sFrom = sQuitInput ?? "";
            if (WindowState == FormWindowState.Minimized) ShowFrWatchFile();
            oFmInputString.ShowDialog(this, "終了日時入力", sMsg, oInputString);
          }
          break;
        case "強制的に終了する":
          bQuitForce = !bQuitForce;
          break;
        case "終了する":
          CloseContextMenu();
          bCloseForm = true;
          Close();
          break;
        case "コマンド抑止をリセットする":
          // Stopping the timer, clearing the time and clearing the flag together end the inhibit
          // at once; the tooltip is refreshed to show this.
          tmCmdInhibit.Stop();
          dtInhRunCmd = DateTime.MinValue;
          bCmdInhibit = false;
          SetTooltipCmd();
          break;
        case "全起動コマンドを終了する":
          CloseContextMenu();
          TerminateCommandAll(true, false);
          break;
        case "監視中の設定変更を許容する":
          bAllowSet = !bAllowSet;
          AllowSetControl(!bWatching);
          break;
        case "コマンド同時実行数を確認する":
          bCmdMax = !bCmdMax;
          break;
        case "メール抑止をリセットする":
          tmMailInhibit.Stop();
          dtInhMail = DateTime.MinValue;
          bMailInhibit = false;
          SetTooltipMail();
          break;
        case "全メールを中止する":
          // The user is asked for confirmation only when mail is queued; with an empty queue the
          // item does nothing.
          int nCount = quMail.Count;
          if (nCount > 0)
          {
            CloseContextMenu();
            if (MsgBoxA.MBox(nCount.ToString() + " 件のメール送信を中止します。", MsgBoxA.MBBtns.OKCancel) == DialogResult.OK) bCancelSendMail();
          }
          break;
        case "独自設定文を使用する":
          bMailSpec = !bMailSpec;
          SetTooltipMail();
          break;
        case "独自設定文を編集する":
          // The edit form is created on first use with the saved size and position and then
          // reused.
          if (oFmMail == null) { oFmMail = oNewFmMail(oFmMailSize, oFmMailLoc); }
          if (WindowState == FormWindowState.Minimized) ShowFrWatchFile();
          if (oFmMail.ShowDialog(this, sMyName + " メール独自設定文編集",
            "独自に設定するメールを編集します。\r\n参考：テキストボックス内での右クリックで容易に変数入力可。",
            oMailSpecific) == DialogResult.OK)
            SetTooltipMail();
          break;
        case "エラーをメールする":
          bMailError = !bMailError;
          break;
        case "エラーメールを編集する":
          if (oFmMail == null) { oFmMail = oNewFmMail(oFmMailSize, oFmMailLoc); }
          // Tooltips name the fallback used when a field is left empty; they are set only when
          // general tips are enabled.
          if (bTipGeneral) oFmMail.SetTooltip("入力がない場合は「" + pgAction2.Text + "」ページの「" + laMailTo.Text + "」になります。",
            "入力がない場合は既定値になります。", "入力がない場合は既定値になります。");
          // OnFmMailClosing checks the recipient list before the form may close with OK.
          oFmMail.MailClosing = OnFmMailClosing;
          if (WindowState == FormWindowState.Minimized) ShowFrWatchFile();
          oFmMail.ShowDialog(this, "エラーメール編集", "エラー時に送信するメールを編集します。", oMailError);
          break;
        case "メールに監視対象を記入する":
          bMailConfig = !bMailConfig;
          break;
        case "キュー保持数を確認する":
          bMailMax = !bMailMax;
          break;
        case "確認しない":
          // A Tag of null marks the mail-view item, so the first argument is true for mail and
          // false for commands.
          ChangeViewSetting(e.ClickedItem.Tag == null, CheckState.Unchecked);
          break;
        case "内容を表示する":
          ChangeViewSetting(e.ClickedItem.Tag == null, CheckState.Indeterminate);
          break;
        case "起動するか応答する":
          ChangeViewSetting(false, CheckState.Checked);
          break;
        case "送信するか応答する":
          ChangeViewSetting(true, CheckState.Checked);
          break;
        case "通知済みを解除する":
        case "音の通知済みを解除する":
          bPlaySound = false; break;
        case "最小化時に通知済み解除":
          bPlaySoundClear = !bPlaySoundClear;
          break;
        case "WatchFile を再起動する":
          bReWatchReStart = !bReWatchReStart;
          break;
        case "直ぐに監視を停止する":
          bReWatchStopImed = !bReWatchStopImed;
          break;
        case "送信直前に確認する":
          bMailViewSend = !bMailViewSend;
          break;
        case "独立して表示する":
          bViewIndep = !bViewIndep;
          break;
        case "確認表示を簡素化する":
          bViewSimple = !bViewSimple;
          // Updates an open viewer at once; later viewers take the flag from oNewFmMail.
          if (oFmMailView != null) oFmMailView.bSimpleHeader =bViewSimple;
          break;
        case "終了時に実行中を確認する":
          bCmdExitAsk = !bCmdExitAsk;
          break;
        case "ファイルを添付する":
          bMailAttach = !bMailAttach;
          SetTooltipMail();
          break;
        case "識別名を変更する":
          CloseContextMenu();
          if (oInputString == null) { oFmInputString = oNewInputString(); }
          if (!oFmInputString.Visible)
          {
            string sMsg =
              "混乱を避けるため先頭と末尾のスペースは取り除かれます。\r\n変更すると ini(設定と履歴)ファイル名も変わります。";
            oFmInputString.MailClosing = OnIdNameInputClosing;
            oInputString.sFrom = sMyName;
            if (WindowState == FormWindowState.Minimized) ShowFrWatchFile();
            // Cancelling the dialog returns here and changes nothing.
            if (oFmInputString.ShowDialog(this, "識別名入力", sMsg, oInputString) != DialogResult.OK)
            { return; }
            // Found before sMyName changes, with a case-insensitive compare, so only a log path
            // still equal to the old default follows the new name.
            bool bPrevLogFileDefault = string.Compare(tbLogFile.Text.Trim(), sFullDefaultLogFile, true) == 0;
            sMyName = oInputString.sFrom;
            MsgBoxA.MBTitleDefault = sMyName; //終了メールの表題で使用
            // The title bar is rebuilt only when its format includes the id.
            if ((eTitleText & ETitle.Id) != 0) Text = sTitleBarText(eTitleText); //ID 設定時のみ
            sFullDefaultLogFile = sParseLogFilePath(null);
            if (bPrevLogFileDefault) //変更されていない場合は新ファイル名に変更
              tbLogFile.Text = sFullDefaultLogFile;
            SetTipSysTrayIcon(null);
            SetIniFile();
            int nPos = saKeyTip.Length;
            foreach (string[] sa in new string[][] { saValCmd, saValMail, saLogValue })
            {
              // Writes the new name at index 26 of saValCmd and saValMail; in saLogValue the index
              // is counted from the end using saKeyTip's length. For example, with saLogValue 40
              // long and saKeyTip 30 long, the name goes to index 36.
              sa[sa == saLogValue ? saLogValue.Length - nPos + 26 : 26] = sMyName;
            }
          }
          break;
        case "パスを強調する":
          bHighlightPath = !bHighlightPath;
          break;
        case "パス強調色を設定する":
          CloseContextMenu();
          // Foreground and background colours are asked for one after the other, each written back
          // through ref.
          bInputColor("パスを強調する時の文字色を設定します。", ref frWatchFile.HandlePath.oFgColor);
          bInputColor("パスを強調する時の文字の背景色を設定します。", ref frWatchFile.HandlePath.oBgColor);
          break;
        case "Debug 非表示":
          bHideDebugMenu = true;
          SetTabTextOnAll();
          SetBtFileAndFolder();
          break;
        case "再起動する":
          string sReStartMsg;
          if (!ReStart(false, true, null, out sReStartMsg))
            MsgBoxA.MBox("ReStart() failed. " + sReStartMsg);
          break;
        // 以下 開発者向け項目 -----------------------------------------------------------------------
        case "WriteLog(Event)":
          // Builds a synthetic change event so the log path can be tried without a real file
          // change; cxEach decides which event type is recorded.
          WriteLog(new CLogItem { oLog = new FileSystemEventArgs(WatcherChangeTypes.Changed, "", "Debug Event"),
            bCaught = true, bError = false, eType = cxEach.Checked ? EType.FileCreate : EType.Create, dtDate = DateTime.Now });
          break;
        case "WriteLog(Error)":
          ErrorEventArgs oLogE = new ErrorEventArgs(new Exception("Debug Error"));
          WriteLog(new CLogItem { bError = true, eType = EType.Error, oLog = oLogE, dtDate = DateTime.Now });
          break;
        case "WriteLog(ErrorOther)":
          LogError("Debug Error");
          break;
        case "WriteLog(Info)":
          LogInfo("Debug Info");
          break;
        // 親メニューそのものが押された。
        case "記録とエラーの表示":
        case "記録表示最大文字数":
        case "Debug Cmd":
        case "閉じるボタンの動作":
        case "クリック・メニュー":
        case "メイン・サマリ表示":
        case "変化検出時の通知音":
        case "現在のメール設定値":
        case "添付ファイル数制限":
        case "起動時の表示状態":
        case "コマンド起動要件":
        case "コマンド抑止時間":
        case "通知領域アイコン":
        case "ツールチップ表示":
        case "確認時に音で通知":
        case "再開始までの時間":
        case "キュー保持数制限":
        case "再開で進める件数":
        case "属性等の対象限定":
        case "時間経過で解除":
        case "メール抑止時間":
        case "空き時間区切り":
        case "記録バッファー":
        case "監視履歴":
        case "正規表現":
        case "エラー表示最大文字数":
        case "古い記録表示削除割合":
        case "出力後の表示位置調整":
        case "「パスのコピー」動作":
        case "検出済み時間経過解除":
        case "最終行先頭スクロール":
        case "タイトルバー文字表示":
        case "メール送信タイミング":
        case "メール記録文字数制限":
        case "添付ファイル記憶余裕":
        case "添付ファイル容量制限":
        case "メール内容を確認する":
        case "Debug Mail":
        case "検出対象を縦に揃える":
        case "記録表示の停止・再開":
        case "現在の外部コマンド設定値":
        case "起動コマンドを確認する":
        case "エラーを時間経過で解除":
        case "コマンド同時実行数制限":
        case "コマンド起動タイミング":
        case "監視バッファー・サイズ":
        case "時間経過で通知済み解除":
        case "ini(設定)ファイル":
        case "[ファイル][フォルダ]切替":
        case "動作1":
        case "動作2":
        case "ヘルプ":
        case "音での通知":
        case "色分け表示":
        case "状態の表示":
        case "監視":
        case "項目":
        case "設定":
        case "汎用設定など":
        case "終了日時設定":
        // Parent items and empty text only open a submenu, so they do nothing here.
        case "": break;
        default:
          // Texts not matched so far go through runtime-text checks, then control-specific items,
          // then log-file entries; in the development environment anything still unmatched is
          // shown as undefined.
          if (sItemText == cxSendMail.Text) { cxSendMail_Click(null, null); }
          else if (sItemText == grCredential.Text) { } //   何もしない。
          else if (bControlItemClicked(sItemText, e)) { }
          else
          {
            CloseContextMenu();
            if (!bCaseOpenLogFile(sender, sItemText, e) && Program.bDevEnv)
              MsgBoxA.MBox("oCtMenu_ItemClicked(): Undefined: " + sItemText);
          }
          break;
      }
    }
    /// <summary>
    /// The clicked item's Tag holds the menu to close before watching is toggled.
    /// </summary>
    private void WatchStartStopClicked(ToolStripItemClickedEventArgs e)
    {
      ((ContextMenuStrip)e.ClickedItem.Tag).Close();
      btWatch_Click(null, null); //ContextMenuStrip.Close()が完了してからWrite()等を行わないとVisible=true前にText等が書き換わる。
    }
    /// <summary>
    /// Does nothing when the state is unchanged. Otherwise it stores the new state and closes an
    /// open viewer of that kind, mail or command.
    /// </summary>
    private void ChangeViewSetting(bool bMail, CheckState eView)
    {
      if (eView == (bMail ? eMailView : eCmdView)) return;
      if (bMail) eMailView = eView;
      else       eCmdView  = eView;
      fmMail oFormView = bMail ? oFmMailView : oFmCmdView;
      if (oFormView == null || !oFormView.Visible) return;
      oFormView.DialogResult = DialogResult.OK; // 更新直前の値で閉じるのを防ぐ。
      oFormView.Close();
    }
    /// <summary>
    /// Builds the single-line input form and its oInputString data holder. Its context menu is
    /// wired to this file's handlers, so clicks inside the input box come back through
    /// oCtMenu_ItemClicked.
    /// </summary>
    private fmMail oNewInputString()
    {
      fmMail oFm = new fmMail(this);
      oFm.Icon = Icon;
      oFm.MaximizeBox = false;
      oFm.bInputString = true;
      oFm.ctMenu.Opening += oCtMenu_Opening;
      oFm.ctMenu.ItemClicked += oCtMenu_ItemClicked;
      oInputString = new fmMail.CMail();
      return oFm;
    }
    /// <summary>
    /// Runs only when the dialog closes with OK. The date is parsed into a copy, so a bad entry
    /// leaves the current quit time unchanged. Setting Cancel keeps the dialog open so the user can
    /// correct the input.
    /// </summary>
    private void OnQuitClosing(FormClosingEventArgs eArgs, DialogResult eRes)
    {
      if (eRes != DialogResult.OK) return;
      DateTime dtWork = dtQuitWatchFile;
      string sErrMsg;
      if (!bQuitDate(oInputString.sFrom, ref dtWork, out sErrMsg))
      {
        MsgBoxA.MBox(oFmInputString, "入力に誤りがあります。\r\n" + sErrMsg);
        eArgs.Cancel = true; return;
      }
      sQuitInput = oInputString.sFrom;
      // The old timer is stopped before the new time is stored and the timer restarted.
      tmQuit.Stop();
      dtQuitWatchFile = dtWork;
      StartQuitTimer();
    }
    /// <summary>
    /// Turns the time left into a timer interval. Timer.Interval is an int of milliseconds, so
    /// longer waits are capped at int.MaxValue. For example, +3.5h gives 12,600,000 ms. A time
    /// already past, or zero, calls the tick handler at once instead of starting the timer.
    /// </summary>
    private void StartQuitTimer()
    {
      DateTime dtNow = DateTime.Now;
      double dRemainMs = (dtQuitWatchFile - dtNow).TotalMilliseconds;
      int nSetInterval = dRemainMs < int.MaxValue ? (int)dRemainMs : int.MaxValue;
      if (nSetInterval > 0)
      {
        tmQuit.Interval = nSetInterval;
        tmQuit.Start();
        LogInfo(string.Format("終了予定日時{0}{1:yyyy/MM/dd HH:mm:ss.f}（{2:#,0.0} 秒後）", "　", dtQuitWatchFile, dRemainMs * 0.001));
      }
      else { tmQuit_Tick(tmQuit, null); }
    }
    /// <summary>
    /// Shows a mail in the shared read-only viewer, created on first use. With bConfirm it is modal
    /// and its result is returned; otherwise it is shown modeless and OK is returned whatever the
    /// user does.
    /// </summary>
    private DialogResult eShowMail(MailMessage oMail, string sTitle, string sMsg, bool bConfirm)
    {
      if (oFmMailView == null)
      {
        oFmMailView = oNewFmMail(oFmMailViewSize, oFmMailViewLoc);
        oFmMailView.TooltipActive = bTipInfo;
        oFmMailView.SetTooltipLaMsg(ttInfo.GetToolTip(cxSendMail));
        oFmMailView.oDlgHelp = delegate { Program.ShowHelp(29); };
      }
      oFmMailView.ReadOnly = true;
      // Three button states: Checked for confirmation, Unchecked for the simple view, and
      // Indeterminate otherwise.
      oFmMailView.ButtonVisible = bConfirm ? CheckState.Checked : bViewSimple ? CheckState.Unchecked : CheckState.Indeterminate;
      if (bDebugMail && !bHideDebugMenu) sTitle = cOnDebug.ToString() + " Debug " + sTitle;
      if (bConfirm)
      {
        if (oFmMailView.Visible)
        {
          // If the open viewer reports bShow false, it is left as it is and Ignore is returned.
          if (!oFmMailView.bShow) return DialogResult.Ignore; //フォーカスが動かないようにする。
          oFmMailView.Close();
        }
        PlaySound(sMailViewSound); SetTooltipMail();
        if (WindowState == FormWindowState.Minimized) ShowFrWatchFile();
        return oFmMailView.ShowDialog(this, sTitle, sMsg, oMail);
      }
      PlaySound(sMailViewSound);
      // With bViewIndep the viewer has no owner, so it is not tied to the main window.
      oFmMailView.Show(bViewIndep ? null : this, sTitle, sMsg, oMail);
      return DialogResult.OK; // ダミー
    }
    /// <summary>
    /// Plays a system sound alias. When bSoundRequired says the sound is not needed, it returns,
    /// unless bForce is set: then "" is replaced by saSound[0] and any other name loses its first
    /// character.
    /// </summary>
    private void PlaySound(string sSound, bool bForce = false)
    {
      bool bRequired = bSoundRequired(sSound);
      if (bForce)
      {
        if (!bRequired) sSound = sSound == "" ? saSound[0] : sSound.Substring(1); //""は 0 番と同じ
      }
      else if (!bRequired) return;

      // Names starting with "Alarm" or "Call" get the "Notification.Looping." prefix, "Default"
      // becomes ".Default", and other names pass unchanged.
      string sWhat = sSound.StartsWith("Alarm") || sSound.StartsWith("Call") ?
        "Notification.Looping." + sSound : sSound == "Default" ? "." + sSound : sSound;
      // In overlap mode the call returns at once; a new async sound cuts off the one playing, and
      // no queue is used.
      if (bPlaySoundOver) //PlaySound の戻りを待たない。
      {
        if (!PlaySound(sWhat, IntPtr.Zero, SND.SND_ASYNC | SND.SND_ALIAS))
          if (Program.bDevEnv && eErrorSound != CheckState.Checked)
          {
            int nError = Marshal.GetLastWin32Error();
            LogInfo("PlaySound(bSoundOver) Win32Error " + nError + " " + sLastWin32Error(nError).Replace("\r\n", " "));
          }
        return;
      }
      // Otherwise the alias is queued for the player thread, so sounds play one after another in
      // call order.
      lock (quPlaySound)
      { quPlaySound.Enqueue(sWhat); }
      if (oPlaySound == null)
      {
        // A background thread with a small requested stack, so it does not keep the process alive
        // at exit.
        oPlaySound = new Thread(new ThreadStart(this.PlaySound), 1024);
        oPlaySound.IsBackground = true;
        oPlaySound.Name = "PlaySound";
        oPlaySound.Start();
        return;
      }
      System.Threading.ThreadState eState = oPlaySound.ThreadState;
      switch (eState)
      {
        // A player thread that ended after an error is replaced. The flag is cleared because the
        // new thread sets it itself when it finds the queue empty.
        case System.Threading.ThreadState.Stopped:
          bPlaySoundReady = false;
          oPlaySound = new Thread(new ThreadStart(this.PlaySound), 1024) { IsBackground = true, Name = "PlaySound" };
          oPlaySound.Start();
          return;
        // An awake thread that has found the queue empty is about to sleep, so it is woken as a
        // sleeping one is.
        case System.Threading.ThreadState.Background: //再生中か再生直後。
        case System.Threading.ThreadState.Background | System.Threading.ThreadState.WaitSleepJoin:
          // Interrupt only when the thread has found the queue empty; clearing the flag first
          // keeps several quick calls from raising more than one interrupt.
          if (bPlaySoundReady)
          {
            bPlaySoundReady = false;
            oPlaySound.Interrupt();
          } //Sleep() 中の場合 Interrupt() で、ThreadInterruptedException 発生。
          return;
        // Other states, such as a thread not yet started, only log in the development environment;
        // the queued sound is played on the thread's next pass.
        default:
          if (Program.bDevEnv && eErrorSound == CheckState.Unchecked)
            LogError("PlaySound(): Unexpected ThreadState " + eState);
          break;
      }
    }
    /// <summary>
    /// Body of the player thread. It takes one alias at a time under the lock and plays it
    /// synchronously, so the next alias waits until this one ends. It sets bPlaySoundReady only
    /// when the queue is empty, and that is the only state in which the producer interrupts it.
    /// </summary>
    private void PlaySound()
    {
      while (true)
      {
        bool bQueued;
        string sWhatNow = null;
        lock (quPlaySound)
        {
          bQueued = quPlaySound.Count != 0;
          if (bQueued) sWhatNow = quPlaySound.Dequeue(); else bPlaySoundReady = true;
        }
        if (bQueued)
        {
          // With SND_NOSTOP the call fails without playing if another sound from this process is
          // still playing; the failure is logged only in the development environment.
          if (!PlaySound(sWhatNow, IntPtr.Zero, SND.SND_NOSTOP | SND.SND_ALIAS)
            && Program.bDevEnv && eErrorSound != CheckState.Checked)
          {
            int nError = Marshal.GetLastWin32Error();
            LogInfo("PlaySound() Win32Error " + nError + " " + sLastWin32Error(nError).Replace("\r\n", ""));
          }
          continue;
        }

        //鳴らすものが無いので待つ。
        try
        {
          // The flag is set under the lock when the queue is found empty; an interrupt that
          // arrives before Sleep starts is kept pending by the runtime and ends the sleep at once,
          // so no enqueued sound is lost.
          Thread.Sleep(System.Threading.Timeout.Infinite);
        }
        catch (ThreadInterruptedException) {}
        catch (ThreadAbortException) { break; }
        catch (Exception e)
        {
          if (eErrorSound == CheckState.Unchecked) LogError("PlaySound() Sleep(Infinite) Exception " + e.Message.Replace("\r\n", " "));
          break;
        }
      }
    }
    private static string sLastWin32Error() { return sLastWin32Error(Marshal.GetLastWin32Error()); }
    /// <summary>
    /// Returns "" for error 0. Otherwise it asks Windows for the system message text for the code
    /// in the default language.
    /// </summary>
    private static string sLastWin32Error(int nError)
    {
      if (nError == 0) return "";
      StringBuilder oMsg = new StringBuilder(1024);
      // The buffer holds 1024 characters; a longer system message is not fully written.
      FormatMessage(0x1000u /*FORMAT_MESSAGE_FROM_SYSTEM*/, IntPtr.Zero, (uint)nError, 0u, oMsg, oMsg.Capacity, IntPtr.Zero);
      return oMsg.ToString();
    }
    /// <summary>
    /// Acts only when the user closes the editor with OK. ReadMailTo parses the To field, and a
    /// non-null error message means the input was rejected; the close is cancelled and focus goes
    /// back to the field.
    /// </summary>
    private void OnFmMailClosing(FormClosingEventArgs e, DialogResult eRes)
    {
      if (e.CloseReason != CloseReason.UserClosing) return;
      if (eRes != DialogResult.OK) return;
      List<MailAddress> oList0, oList1; string sErrMsg;
      ReadMailTo(oFmMail.tbTo.Text, "「" + oFmMail.laTo.Text + "」", out oList0, out oList1, out sErrMsg, true);
      if (sErrMsg != null)
      {
        MsgBoxA.MBox(sErrMsg, MsgBoxA.MBBtns.OK);
        oFmMail.tbTo.Focus(); e.Cancel = true;
      }
    }
    /// <summary>
    /// Creates an fmMail owned by the main form. A saved width above 0 means a saved size and
    /// location, which are restored and then moved onto the screen; otherwise the form gets 500x300
    /// and the default position. The form's context menu is routed to this file's handlers.
    /// </summary>
    private fmMail oNewFmMail(Size oSize, Point oLoc)
    {
      fmMail oFmMail = new fmMail(this); //メインから Close() したいので this
      oFmMail.bSimpleHeader = bViewSimple;
      oFmMail.Icon = Icon;
      oFmMail.Size = oSize.Width > 0 ? oSize : new Size(500, 300);
      if (oSize.Width > 0)
      {
        oFmMail.StartPosition = FormStartPosition.Manual; oFmMail.Location = oLoc;
        bAdjustLocation(oFmMail);
      }
      oFmMail.bSelectText = false; oFmMail.bResetAtClose = false;
      oFmMail.CtMenuOpening = oCtMenu_Opening;
      oFmMail.ctMenu.ItemClicked += oCtMenu_ItemClicked;
      return oFmMail;
    }
    private bool bAdjustLocation(Form oForm)
    {
      // A topmost form is fitted to the full screen bounds; other forms are fitted to the working
      // area, which leaves out the taskbar.
      Screen oScr = Screen.FromControl(oForm);
      Rectangle oArea = oScr.WorkingArea;
      if (oForm.TopMost) oArea = oScr.Bounds;
      return bAdjustLocation(oForm, oArea);
    }
    private bool bAdjustLocation(Form oForm, Rectangle oArea)
    {
      Point oLocAdj;
      bool bAdjust = bAdjustLocation(oForm.Bounds, oArea, out oLocAdj);
      if (bAdjust) oForm.Location = oLocAdj;
      return bAdjust;
    }
    private bool bAdjustLocation(Rectangle oBounds, Rectangle oArea, out Point oLocAdj)
    { return bAdjustLocation(oBounds.Location, oBounds.Size, oArea, out oLocAdj); }
    /// <summary>
    /// Fits each axis on its own. A left or top edge outside the area moves to the area edge. A far
    /// edge outside moves the form back, but never past the near edge. For example, in an area from
    /// 0 to 1920, X 1800 with width 500 becomes 1420, and width 2000 becomes 0. Returns true if
    /// either axis moved.
    /// </summary>
    private bool bAdjustLocation(Point oLoc, Size oSize, Rectangle oArea, out Point oLocAdj)
    {
      bool bx = true, by = true;
      oLocAdj = oLoc;
      if (oLocAdj.X < oArea.Left) oLocAdj.X = oArea.Left;
      else if (oLocAdj.X + oSize.Width > oArea.Right) oLocAdj.X = Math.Max(oArea.Left, oArea.Right - oSize.Width);
      else bx = false;
      if (oLocAdj.Y < oArea.Top) oLocAdj.Y = oArea.Top;
      else if (oLocAdj.Y + oSize.Height > oArea.Bottom) oLocAdj.Y = Math.Max(oArea.Top, oArea.Bottom - oSize.Height);
      else by = false;
      return bx | by;
    }
    /// <summary>
    /// Asks each tracked process to close its main window. When that fails, it either kills the
    /// process (bForce) or leaves it tracked. If bAsk is set, the user picks: Yes keeps refusing
    /// processes, No kills them, Cancel does nothing.
    /// </summary>
    private void TerminateCommandAll(bool bAsk, bool bKillIfNotClose)
    {
      int nCount = loCommand.Count;
      if (nCount == 0) return;
      bool bForce = bKillIfNotClose;
      if (bAsk)
      {
        StringBuilder oSb = new StringBuilder("起動した外部コマンド");
        if (nCount > 1) oSb.Append("全て（現在 ").Append(nCount.ToString("#,0")).Append(" プロセス）");
        oSb.Append("を終了させます。（コマンドが終了を拒否した場合を除きます。この場合、以降管理対象から外します。）\r\n\nダイアログが開いていたりメインウインドウがない場合は強制終了せずにそのままにしますか？\r\n\n");
        AppendCommandList(oSb);
        switch (MsgBoxA.MBox(oSb.ToString(), MsgBoxA.MBBtns.YesNoCancel))
        {
          case DialogResult.Yes: bForce = false; break;
          case DialogResult.No: bForce = true; break;
          default: return;
        }
      }
      int nTryed = 0, nTerminate = 0, nKilled = 0;
      List<string> loSb = new List<string>();
      lock (loCommand)
      {
        // Entries that stay in the list are skipped by counting them in nTryed + nTerminate, so
        // the index points at the next untried entry. The loop ends when every remaining entry has
        // been skipped.
        while (loCommand.Count != (nTryed + nTerminate))
        {
          Process oRun = loCommand[nTryed + nTerminate];
          string sInfo = "PID " + oRun.Id + " " + oRun.ProcessName;
          // The exit handler is removed first, so closing here does not run it. It is added back
          // only for processes that stay tracked.
          oRun.Exited -= oRun_Exited;
          bool bRefused = false, bKillFailed = false;
          // CloseMainWindow returns false when the process has no main window or that window is
          // disabled, for example by a modal dialog.
          if (!oRun.CloseMainWindow())
          {
            if (!bForce) { bRefused = true; nTerminate++; }
            else try
              {
                oRun.Kill(); nKilled++;
              }
              catch (Exception e)
              {
                loSb.Add("外部コマンド\u3000強制終了失敗 " + sInfo + " " + e.Message.Replace("\r\n", " "));
                bKillFailed = true; nTryed++;
              }
          }
          // Processes that closed or were killed are removed and disposed; ones that refused or
          // failed to die stay tracked.
          if (bRefused | bKillFailed) { oRun.Exited += oRun_Exited; }
          else { loCommand.Remove(oRun); oRun.Dispose(); }
        }
      }
      // Messages are collected in the loop and logged after the lock is released. The total is the
      // count from before the loop.
      loSb.Add("外部コマンド\u3000終了"
        + (nTryed != 0 ? "失敗 " + nTryed.ToString() + " / " : " ") + nCount.ToString() + " プロセス"
        + (nKilled != 0 ? "（強制終了:" + nKilled.ToString("#,0") + "）" : null));
      foreach (string sMsg in loSb) { LogInfo(sMsg); }
      SetTooltipCmd();
    }
    /// <summary>
    /// Appends process names and IDs for the confirmation text. When every process shares one name,
    /// the name is written once and then only IDs follow; otherwise each ID has its own name.
    /// </summary>
    private void AppendCommandList(StringBuilder sb)
    {
      if (loCommand.Count == 0) return;
      lock (loCommand)
      {
        int nSize = loCommand.Count;
        string sPrevName = loCommand[0].ProcessName;
        int j = 1; for (; j < nSize; j++) { if (loCommand[j].ProcessName != sPrevName) break; } //loop-end j==nSize
        bool bDetail = !(j == nSize);
        if (!bDetail) sb.Append(sPrevName).Append(" ");
        foreach (Process oRun in loCommand)
        {
          // After about 560 characters it stops and adds " ...", so the message box stays
          // readable.
          if (sb.Length > 560) { sb.Append(" ..."); break; }
          if (bDetail) sb.Append(oRun.ProcessName).Append(' ');
          sb.Append(oRun.Id).Append(", ");
        }
      }

      // Removes the trailing ", ", so for example "notepad 1234, " becomes "notepad 1234". After "
      // ..." the last character is '.', so nothing is removed.
      if (sb[sb.Length - 1] == ' ') sb.Length -= 2;
    }
  }
}
