/*
 * Builds and handles the form's context-menu options and the settings they control: notify-area
 * icon and its tooltip, sound playback, path-history size, tooltip levels, buffer sizes, log-view
 * follow timing and title-bar text. Menu builders read state fields such as eSysTrayIcon,
 * eTipMenu, cxToolTip, cmBufferSize and eTitleText to set each item's checked and enabled flags,
 * and attach click handlers. Handlers read the clicked item's text or Tag, update those fields,
 * and then refresh the dependent UI: notify icon, tooltips, combo box, timers or window title.
 * Path helpers resolve the settings folder and ini file, and SetAppData must run before
 * SetIniFile.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Text;
using Microsoft.Win32;
using System.Management;
using System.Resources;
using Library;
using Regex = System.Text.RegularExpressions.Regex;
using Match = System.Text.RegularExpressions.Match;

namespace WatchFile
{
  public partial class frWatchFile : Form
  {
    /// <summary>
    /// Depends on CMy.AppData from SetAppData. ChangeExtension replaces any extension on sMyName
    /// with ".ini", or adds one if there is none, and AboutSetSettings runs only after the path is
    /// set.
    /// </summary>
    private void SetIniFile()
    {
      sIniFile = Path.ChangeExtension(Path.Combine(CMy.AppData, sMyName), ".ini");
      AboutSetSettings();
    }

    /// <summary>
    /// An "AppData" folder next to the executable takes precedence. Without it, the per-user
    /// roaming application-data folder joined with ProductName is used, and this method does not
    /// create that folder.
    /// </summary>
    private void SetAppData()
    {
      string sDir = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "AppData");
      CMy.AppData = Directory.Exists(sDir) ? sDir
        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.ProductName);
    }

    #region ﹟ログファイル

    /// <summary>
    /// Builds the hover text for a pair of log files from whether each one exists, giving four
    /// combinations. For example, if only the first exists, the text reads "sName は&lt;action&gt;"
    /// and then says sNameS will be newly created. The action wording comes from sActionLogExist.
    /// </summary>
    private string sTipLogFile(bool bLog, bool bLogS, string sName, string sNameS)
    {
      StringBuilder sbTip = new StringBuilder(sName);
      if (bLog & bLogS)
      {
        sbTip.Append(", ").Append(sNameS).Append("\r\n共に").Append(sActionLogExist());
      } else if (bLog)
      {
        sbTip.Append(" は").Append(sActionLogExist()).Append("\r\n").Append(sNameS).Append(" は新規作成します。");
      } else if (bLogS)
      {
        sbTip.Append(" は新規作成します。\r\n").Append(sNameS).Append(" は").Append(sActionLogExist());
      } else
      {
        sbTip.Append(", ").Append(sNameS).Append("\r\n共に新規作成します。");
      }
      return sbTip.ToString();
    }

    /// <summary>
    /// Maps the three-state eLogFile setting to the action applied to an existing file: Unchecked
    /// overwrites, Indeterminate only reports that it exists, and Checked (default branch) appends.
    /// </summary>
    private string sActionLogExist()
    {
      string sAction;
      switch (eLogFile)
      {
        case CheckState.Unchecked: sAction = "上書きします。"; break;
        case CheckState.Indeterminate: sAction = "存在します。"; break;
        default: sAction = "既存に追記します。"; break;
      }
      return sAction;
    }

    /// <summary>
    /// Hover handler for the log-file checkbox. It does nothing when tooltips are off or bLogFile
    /// is set. A parsable path gives per-file status on the info tooltip; otherwise a generic
    /// description appears only in full (Checked) tooltip mode.
    /// </summary>
    private void cxLogFile_MouseHover(object sender, EventArgs e)
    {
      if (cxToolTip.CheckState == CheckState.Unchecked || bLogFile) { return; }
      string sTip, sLog, sLogS;
      bool bInfo = true;
      // bLogFile is false past the early return, so the path is taken from the text box here.
      if (bParseLogFilePath(bLogFile ? sLogFile : tbLogFile.Text, out sLog, out sLogS))
      {
        sTip = sTipLogFile(File.Exists(sLog), File.Exists(sLogS), Path.GetFileName(sLog), Path.GetFileName(sLogS));
      } else
      {
        if (cxToolTip.CheckState != CheckState.Checked) { return; }
        sTip = "監視結果などの記録とサマリを\r\nファイルに記入します。";
        bInfo = false;
      }
      (bInfo ? ttInfo : ttGeneral).Show(sTip, cxLogFile, oTipPos(cxLogFile), cnTootipShow);
    }
    #endregion

    #region 作業 pgSettings

    #region 起動・終了に関わる制御

    /// <summary>
    /// Refreshes the clear-all label, the config and watch-item tip, and the buffer-size tooltip
    /// after the watch configuration changes.
    /// </summary>
    private void WatchConfigChanged()
    {
      SetBtClearAllLabel();
      SetConfigAndLaWatchItemTip();
      SetTooltipBufferSize(true, true);
    }

    #endregion

    #region 監視対象 の入力補助

    /// <summary>
    /// Opens the context menu on middle-button release, and only when bMouseMiddle allows it. The
    /// location is relative to the sender control, so it is converted to screen coordinates first.
    /// </summary>
    internal void ControlMouseUp(object sender, MouseEventArgs e)
    {
      if (e.Button != MouseButtons.Middle || !bMouseMiddle) { return; }
      Point oPoint = ((Control)sender).PointToScreen(e.Location);
      ShowContextMenu(oPoint, true);
    }

    /// <summary>
    /// bMenuMiddle is stored before Show so it already holds the right value while the menu is
    /// open.
    /// </summary>
    internal void ShowContextMenu(Point oLocation, Boolean bMiddle)
    {
      bMenuMiddle = bMiddle;
      oCtMenu.Show(oLocation);
    }

    /// <summary>
    /// Tooltip position in the control's client coordinates, shifted down by 80% of the cursor
    /// height so the tip is not under the pointer. With a 32-pixel cursor the shift is (int)25.6 =
    /// 25.
    /// </summary>
    private Point oTipPos(Control oControl)
    {
      Point oPos = oControl.PointToClient(Control.MousePosition);
      oPos.Offset(0, (int)(this.Cursor.Size.Height * 0.8));
      return oPos;
    }

    #endregion

    #region 基幹機能

    #region 監視 起動/終了
    /// <summary>
    /// Drops queued sounds only when immediate output (bPlaySoundOver) is off and the queue is not
    /// empty. Returns whether a clear happened.
    /// </summary>
    private bool ClearSoundQueue()
    {
      bool bClear = !bPlaySoundOver && quPlaySound.Count != 0;
      if (bClear) { lock (quPlaySound) { quPlaySound.Clear(); } }
      return bClear;
    }

    #endregion
    #endregion

    #region コンテキスト・メニュー cxMenu

    /// <summary>
    /// Builds the notify-icon submenu. Three exclusive items mirror eSysTrayIcon. Detected/error
    /// reset items are added only for the tray menu oCtMenuNi, and their timed variants only with
    /// bMenuDetail.
    /// </summary>
    private void AddMenuSysTrayIcon(ContextMenuStrip oMenu)
    {
      bool bTaskbar = oMenu == oCtMenuNi;
      ToolStripMenuItem oSec = AddMenuItem(oMenu, null, "通知領域アイコン", "I", eSysTrayIcon, false, true);
      oSec.DropDownItemClicked += SysTrayIconItemClicked;
      ToolStripMenuItem oMiSec = AddMenuItem(oSec, "使用しない", "N", (eSysTrayIcon == CheckState.Unchecked), false, true);
      if (bTipMenuGeneral) { oMiSec.ToolTipText = "最小化時もタスクバーに表示を残します。"; }
      AddMenuItem(oSec, "最小化時に表示する", "M", eSysTrayIcon == CheckState.Indeterminate, false, true);
      AddMenuItem(oSec, "常に表示する", "A", eSysTrayIcon == CheckState.Checked, false, true);
      if (bTaskbar)
      {
        oSec.DropDownItems.Add(new ToolStripSeparator());
        AddMenuClearIconDetect(null, oSec, "検出済みを解除する", "D");
        if (bMenuDetail) { AddMenuClearIconDetectTime(null, oSec, "検出済み時間解除", "R"); }
        AddMenuClearIconError(null, oSec, "エラーを解除する", "E");
        if (bMenuDetail) { AddMenuErrorIconClearTime(oSec, "エラー時間解除", "S"); }
      }
      // The tooltip submenu is disabled while the tray icon is not used, since there is no icon to
      // show it on.
      bool bEnabled = eSysTrayIcon != CheckState.Unchecked;
      ToolStripMenuItem oMi = AddMenuItem(null, oSec, "ツールチップ", "T", eTipSysTrayIcon, true, bEnabled);
      oMi.DropDownItemClicked += SysTrayIconItemClicked;
      // Stores the owning strip so SysTrayIconItemClicked can pass it to SetTipSysTrayIcon, which
      // closes it before warning.
      oMi.Tag = oMenu;
      AddMenuItem(oMi, "表示しない", "N", eTipSysTrayIcon == CheckState.Unchecked, false, bEnabled);
      AddMenuItem(oMi, "識別子だけ表示する", "I", eTipSysTrayIcon == CheckState.Indeterminate, false, bEnabled);
      AddMenuItem(oMi, "識別子とクリック時説明", "D", eTipSysTrayIcon == CheckState.Checked, false, bEnabled);
    }

    #region ﹟通知領域アイコン オプションメニュー
    /// <summary>
    /// Dispatches on the clicked item's text. The previous states are saved so that only a real
    /// change triggers a refresh. Clicking the "ツールチップ" parent itself returns, and the timed-reset
    /// entries change nothing here.
    /// </summary>
    private void SysTrayIconItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      string sName = sMenuClicked(e);
      CheckState eBkIcon = eSysTrayIcon;
      CheckState eBkTip = eTipSysTrayIcon;
      switch (sName)
      {
        #region	Tray icon
        case "使用しない": eSysTrayIcon = CheckState.Unchecked; break;
        case "最小化時に表示する": eSysTrayIcon = CheckState.Indeterminate; break;
        case "常に表示する": eSysTrayIcon = CheckState.Checked; break;
        case "検出済みを解除する": ClearIconDetected(); break;
        case "エラーを解除する": ClearIconError(); break;
        case "検出済み時間解除":
        case "エラー時間解除": break;
        #endregion
        #region	他
        case "ツールチップ": return;
        #endregion
        #region ﹟ツールチップ
        case "表示しない": eTipSysTrayIcon = CheckState.Unchecked; break;
        case "識別子だけ表示する": eTipSysTrayIcon = CheckState.Indeterminate; break;
        case "識別子とクリック時説明": eTipSysTrayIcon = CheckState.Checked; break;
        #endregion
        default:
          if (Program.bDevEnv) MsgBoxA.MBox("SysTrayIconItemClicked(): Undefined: " + sName);
          return;
      }
      if (eSysTrayIcon != eBkIcon) { SetNotifyIconAndShowInTaskbar(); }
      // Tooltip choices come only from the tooltip submenu, so sender is the item whose Tag was
      // set to the owning ContextMenuStrip.
      if (eTipSysTrayIcon != eBkTip) { SetTipSysTrayIcon((ContextMenuStrip)((ToolStripMenuItem)sender).Tag); }
    }
    #endregion

    // oCt が存在したら、NotifyIcon が設定されている時にメニューを表示して呼ばれている。説明が長過ぎる場合は識別子だけ表示する
    private void SetTipSysTrayIcon(ContextMenuStrip oCt)
    {
      string sText;
      switch (eTipSysTrayIcon)
      {
        // A null text leaves the notify icon without a tooltip.
        case CheckState.Unchecked: sText = null; break;
        case CheckState.Indeterminate: sText = sMyName; break;
        default:
          StringBuilder sbGen = new StringBuilder();
          // The left-click hint depends on the current window state, so the text is rebuilt on
          // each call.
          sbGen.Append(sMyName)
            .Append("\n左クリック ").Append(WindowState == FormWindowState.Minimized ? "元のサイズ" :
              WindowState == FormWindowState.Normal ? "最小化/前面" : "元のサイズ/前面")
            .Append("\n右");
          if (oMiNiShowCtm != null)
          {
            sbGen.Append("、中、[Shift]中");
          };
          sbGen.Append(" メニュー");
          // The full description is used only if it stays within 63 characters; anything longer
          // falls back to the name alone.
          if (sbGen.Length < 64)
          {
            sText = sbGen.ToString();
          } else
          {
            // When called from the menu, the menu is closed first so the message box is not
            // covered by it.
            if (oCt != null)
            {
              oCt.Close();
              MsgBoxA.MBox("通知領域アイコンのツールチップに説明も指定されていますが、識別子が長過ぎて表示できないため識別子だけ表示します。");
            }
            sText = sMyName;
          }
          break;
      }
      oNotifyIcon.Text = sText;
    }

    #endregion

    #region Menu
    #region ﹟確認音

    /// <summary>
    /// Toggles sound options. Turning immediate output off also empties the queue under its lock.
    /// Only "音を選択時に確認音を出す" falls through to toggle bSoundSelect, and unknown names return with no
    /// change.
    /// </summary>
    private void SoundSetgsItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      string sName = sMenuClicked(e);
      switch (sName)
      {
        case "音を即時出力する":
          bPlaySoundOver = !bPlaySoundOver;
          if (!bPlaySoundOver && 0 < quPlaySound.Count) { lock (quPlaySound) { quPlaySound.Clear(); } }
          return;
        case "有効設定時に確認音を出す": bSoundAck = !bSoundAck; return;
        case "音を選択時に確認音を出す": break;
        default: return;
      }
      bSoundSelect = !bSoundSelect;
    }

    #endregion

    #region ﹟履歴

    /// <summary>
    /// Dispatches on the Tag type: CheckState sets the date display, EHistConfig sets the history
    /// config, ContextMenuStrip and null are ignored, and Double sets the maximum count. Any other
    /// tag is reported through ProgramError.
    /// </summary>
    private void HistoryItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      object oTag = e.ClickedItem.Tag;
      if (oTag == null)
      {
        return;
      } else if (oTag is CheckState e0)
      {
        eHistDate = e0;
        return;
      } else if (oTag is EHistConfig e1)
      {
        eHistConfig = e1;
        return;
      } else if (oTag is ContextMenuStrip)
      {
        return;
      } else if (oTag is Double)
      {
        int nNewMax = (int)(Double)oTag;// 数値側の項目
        int nCount = cmPath.Items.Count;
        // Example: with 30 entries and a new maximum of 20, nDel is 10 and entries 20 to 29 are
        // removed after confirmation. When nDel is zero or less, only the limit changes.
        int nDel = nCount - nNewMax;
        if (0 < nDel)
        {
          ((ContextMenuStrip)((ToolStripMenuItem)sender).Tag).Close(); // 最初に Close
          // The item at index nNewMax is the newest one that will be removed; its date is shown as the
          // cutoff.
          DateTime dtCutoff = ((clHistory)cmPath.Items[nNewMax]).dtDate;
          // The year is omitted from the cutoff date ("M/dd HH:mm") when it matches the current
          // year; otherwise "yyyy/MM/dd HH:mm" is shown.
          bool bSameYear = dtCutoff.Year == DateTime.Now.Year;
          // Cancel returns before anything changes, so both the entries and nHistory stay as they
          // were.
          if (MsgBoxA.MBox(string.Format("現在 {0:#,0} 件の履歴があります。\r\n{1:" + (bSameYear ? "M" : "yyyy/MM") + "/dd HH:mm} 以前の古い履歴を削除して {2:#,0} 件にします。"
            , nCount, dtCutoff, nNewMax), MsgBoxA.MBBtns.OKCancel) != DialogResult.OK) { return; }
          for (int i = 0; i < nDel; i++)
          {
            // Removing at the same index repeatedly shifts later items down, so nDel calls remove
            // everything from nNewMax onward.
            cmPath.Items.RemoveAt(nNewMax);
          }
          nPathIndex = 0; // 履歴のカーソルを先頭にする
        }
        // The new limit is stored even when no entries had to be removed.
        nHistory = nNewMax;
        return;
      }
      #region 履歴 UnKnown パス履歴 メニュー
      ProgramError("HistoryItemClicked()");
      #endregion
    }

    #endregion

    #region ﹟ツールチップ

    /// <summary>
    /// While bDisable is set, the change is ignored entirely, including the child views. Otherwise
    /// the flags are recomputed and the command and mail views get the info-level setting.
    /// </summary>
    private void cxToolTip_CheckStateChanged(object sender, EventArgs e)
    {
      if (bDisable) { return; }
      SetTip();
      if (oFmCmdView != null) { oFmCmdView.TooltipActive = bTipInfo; }
      if (oFmMailView != null) { oFmMailView.TooltipActive = bTipInfo; }
    }

    // bMenu == true のとき、メニュー項目を指定して、その子項目を作る
    private ToolStripMenuItem AddMenuTooltip(ToolStripMenuItem oMi, Boolean bMenu)
    {
      //-- 隣接する制御の状態によって既定の状態を反映させる
      CheckState ePageTip = cxToolTip.CheckState;
      // In menu mode the current state comes from the effective flags: general gives Checked, info
      // only gives Indeterminate, and neither gives Unchecked. In page mode it mirrors the
      // checkbox.
      CheckState eCurTip = bMenu ? (bTipMenuGeneral ? CheckState.Checked : bTipMenuInfo ? CheckState.Indeterminate : CheckState.Unchecked) : ePageTip;
      ToolStripMenuItem oMiTip = AddMenuItem(null, oMi, bMenu ? "メニューのツールチップ" : "ツールチップ表示", "T",
          eCurTip, false, true);
      oMiTip.DropDownItemClicked += TooltipMenuItemClicked;
      if (bMenu)
      {
        // The Follow item's tooltip names the current page setting so the user can see what
        // following it means.
        ToolStripMenuItem oMiFol = this.AddMenuState(null, oMiTip, "設定ページの設定", "F", eTipMenu, ETipMenu.Follow);
        if (bTipMenuInfo)
        {
          oMiFol.ToolTipText = "現在の設定は「" + (ePageTip == CheckState.Checked ? "説明も表示する"
           : ePageTip == CheckState.Unchecked ? "表示しない" : "情報だけ表示する") + "」です。";
        }
        this.AddMenuState(null, oMiTip, "表示しない", "N", eTipMenu, ETipMenu.None);
        this.AddMenuState(null, oMiTip, "情報だけ表示する", "I", eTipMenu, ETipMenu.Info);
        this.AddMenuState(null, oMiTip, "説明も表示する", "D", eTipMenu, ETipMenu.General);
      } else
      {
        // Page-mode items are tagged with CheckState values, while menu-mode items carry ETipMenu.
        // TooltipMenuItemClicked tells them apart by tag type.
        this.AddMenuState(null, oMiTip, "表示しない", "N", eCurTip, CheckState.Unchecked);
        this.AddMenuState(null, oMiTip, "情報だけ表示する", "I", eCurTip, CheckState.Indeterminate);
        this.AddMenuState(null, oMiTip, "説明も表示する", "D", eCurTip, CheckState.Checked);
      }
      return oMiTip;
    }

    /// <summary>
    /// An ETipMenu tag sets the menu-tooltip mode; any other tag is applied to the checkbox as a
    /// CheckState. SetTip is called in both cases, which covers the ETipMenu case where the
    /// checkbox does not change.
    /// </summary>
    private void TooltipMenuItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      object oTag = e.ClickedItem.Tag;
      if (oTag is ETipMenu eTip)
      {
        eTipMenu = eTip;
      } else
      {
        cxToolTip.CheckState = (CheckState)oTag;
      }
      SetTip();
    }

    /// <summary>
    /// Derives the four tooltip flags. An eTipMenu of 0 makes menu tooltips follow the page
    /// checkbox. Example: checkbox Indeterminate with eTipMenu 0 gives general false and info true,
    /// for both the page and the menu.
    /// </summary>
    private void SetTip()
    {
      bTipGeneral = (cxToolTip.CheckState == CheckState.Checked);
      bTipInfo = (cxToolTip.CheckState != CheckState.Unchecked);
      bTipMenuGeneral = (eTipMenu == ETipMenu.General || (eTipMenu == 0 && bTipGeneral));
      bTipMenuInfo = (eTipMenu == ETipMenu.Info || (eTipMenu == 0 && bTipInfo));
      ttGeneral.Active = bTipGeneral;
      ttInfo.Active = bTipInfo;
      // The log box tooltip is shown only at the full (general) level.
      ttRtLog.Active = bTipGeneral;
    }

    #endregion

    #region ﹟監視の条件＜サブ‐メニュー＞


    /// <summary>
    /// 入力文字列等を検査する
    /// </summary>
    private void OnIdNameInputClosing(FormClosingEventArgs eArgs, DialogResult eRes)
    {
      // Only an OK result is validated, so cancelling always closes the dialog.
      if (eRes != DialogResult.OK) { return; }
      // Surrounding whitespace is trimmed before both the empty check and the validity check.
      string sIdName = oInputString.sFrom.Trim();
      string sMsg = "入力がありません。";
      if (sIdName != "")
      {
        sMsg = "使用できない文字が含まれているか、長過ぎます。ファイル名に使用できる文字以外は使用できません。長さは 63 文字までです。";
        if (!bInvalidIdName(sIdName)) { sMsg = null; }
      }
      if (sMsg != null)
      {
        MsgBoxA.MBox(sMsg);
        // Cancelling the closing event keeps the input dialog open so the user can correct the
        // entry.
        eArgs.Cancel = true;
        return;
      }
    }

    /// <summary>
    /// Rejects an empty name, any character invalid in a file name, or a length of 64 or more. A
    /// 63-character name passes and a 64-character one fails.
    /// </summary>
    private static Boolean bInvalidIdName(string sIdName)
    {
      return sIdName == "" || sIdName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || sIdName.Length >= 64;
    }
    #endregion

    #endregion

    #region ﹟項目名　チェックボックスによる変化・アイコン

    private void cxIcon_MouseHover(object sender, EventArgs e)
    {
      // The info tooltip shows sDetectIcon when it is set. Otherwise the general description
      // appears, but only at the full level.
      string sTip = bTipInfo ? sDetectIcon : null;
      bool bInfo = sTip != null;
      if (!bInfo)
      {
        if (!bTipGeneral) { return; }
        sTip = csTipIcon;
      }
      (bInfo ? ttInfo : ttGeneral).Show(sTip, cxIcon, oTipPos(cxIcon), cnTootipShow);
    }

    #endregion

    #region ﹟アイコンメニュー　コマンド

    #region iconItemDetectTimer 検出済アイコンの表示時間

    private void AddMenuClearIconDetectTime(ContextMenuStrip oCt, ToolStripMenuItem oMi, string sMenu, string sSc)
    {
      // The timer submenu and its items are enabled only while the icon checkbox is both checked
      // and enabled.
      bool bIconTip = cxIcon.Checked && cxIcon.Enabled;
      ToolStripMenuItem oMiTime = AddMenuItem(oCt, oMi, sMenu, sSc, bIconTimer, false, bIconTip);
      oMiTime.DropDownItemClicked += IconItemClicked;
      AddMenuItem(oMiTime, "解除する", "R", bIconTimer, false, bIconTip);
      oMiTime.DropDownItems.Add(new ToolStripSeparator());
      // nIconTimer is in milliseconds and is converted to seconds for the menu values, so 5000
      // becomes 5.0.
      AddMenuTimes(oMiTime, daClearTime, 0.001 * nIconTimer, bIconTip && bIconTimer, "0 秒");
    }
    #endregion

    #region	保存状態へ戻す

    private ToolStripMenuItem AddMenuClearIconDetect(ContextMenuStrip oCt, ToolStripMenuItem oMi, string sMenu, string sSc)
    {
      // Enabled only when the saved icon state is Detected and the icon checkbox is enabled. The
      // tooltip is added only when the clear timer is active.
      ToolStripMenuItem oMiReset = AddMenuItem(oCt, oMi, sMenu, sSc, false, false, eStateSave == EIcon.Detected && cxIcon.Enabled);
      if (bTipInfo && oMiReset.Enabled && bIconTimer) { oMiReset.ToolTipText = sDetectIcon; }
      return oMiReset;
    }

    private ToolStripMenuItem AddMenuClearIconError(ContextMenuStrip oCt, ToolStripMenuItem oMi, string sMenu, string sSc)
    {
      // Enabled only while the current icon shows an error.
      ToolStripMenuItem oMiReset = AddMenuItem(oCt, oMi, sMenu, sSc, false, false, eStateCurrent == EIcon.Error);
      if (bTipMenuInfo) { oMiReset.ToolTipText = sErrorIcon; }
      return oMiReset;
    }
    #endregion
    #endregion

    #region ﹟その他：コントロール ＜サブ‐メニュー＞ EControl.cxRemoveOld

    private void AddMenuRemoveOldRate(ContextMenuStrip oCt, ToolStripMenuItem oMi)
    {
      ToolStripMenuItem oMiRate = AddMenuItem(oCt, oMi, "古い記録表示削除割合", "D", false, false, cxRemoveOld.Checked);
      oMiRate.DropDownItemClicked += LogDelRateItemClicked;
      // The options are percentages. dLogDelRate is a fraction, so it is multiplied by 100 to
      // match them; 0.05 marks 5.
      double[] daRate = new double[] { 1, 2, 3, 5, 7, 10, 20, 30, 40, 50, 60, 70 };
      ToolStripMenuItem oMiCur = AddMenuNumbers(oMiRate, daRate, dLogDelRate * 100, " %", "#,0", null);
      if (bTipMenuInfo)
      {
        // Converts the rate into lines, assuming 100 characters per line. For example, nRtErrorMax
        // 100000 at a rate of 0.05 gives 100000 × 0.05 × 0.01 = 50 lines.
        oMiCur.ToolTipText = string.Format("現在の設定では、1 行 100 文字とすると\r\nエラー表示は {0:#,0} 行\r\n記録表示は {1:#,0} 行に相当します。"
          , nRtErrorMax * dLogDelRate * 0.01, nLogCharMax * dLogDelRate * 0.01);
      }
    }

    #region ﹟RtLog クリックでパス履歴、右クリックでメニュー表示

    private void RtbAppendText(RichTextBox oRtb, string sMsg, bool bAppendTextOnly = false)
    {
      // The box owned by HandlePath is first returned to its normal log state.
      if (oRtb == HandlePath.oRtb) { HandlePath.NormalLog(); }
      oRtb.AppendText(sMsg);
      // With bAppendTextOnly the text is appended but Tag and the view position are left
      // unchanged.
      if (bAppendTextOnly) { return; }
      // Tag holds the length of the last appended text before the view is moved by
      // RtbLastLineFirstCol.
      oRtb.Tag = sMsg.Length;
      RtbLastLineFirstCol(oRtb, true);
    }
    #endregion

    #region pgSettings

    #region ﹟ヘルプ表示欄
    private void rtHelpMouseMiddle(bool bDown)
    {
      // Acts only on release. It builds a middle-button event at the current pointer position
      // relative to rtHelp and passes it to ControlMouseUp, so the bMouseMiddle check still
      // applies.
      if (bDown) { return; }
      Point oPos = rtHelp.PointToClient(Control.MousePosition);
      MouseEventArgs oMEArgs = new MouseEventArgs(MouseButtons.Middle, 1, oPos.X, oPos.Y, 0);
      ControlMouseUp(rtHelp, oMEArgs);
    }
    #endregion
    #endregion

    #region ﹟メニュー項目とその操作＜ メニュー項目の追加 ＞
    #region ﹟制御 メニュー操作

    /// <summary>エラー表示の解除。監視アイコンなら変更しない</summary>
    private void ClearIconError()
    {
      // The error timer stops in every case. The icon goes back to the saved state only if it
      // currently shows an error.
      tmError.Stop();
      if (eStateCurrent == EIcon.Error) { SetIcon(eStateSave, true, null); }
    }

    private ToolStripMenuItem AddMenuErrorIcon(ToolStripMenuItem oMi, string sMenu, string sSc)
    {
      // The checked state mirrors bErrorIcon. The descriptive tooltip appears only at the general
      // menu level.
      ToolStripMenuItem oMiWarn = AddMenuItem(oMi, sMenu, sSc, bErrorIcon, false, true);
      if (bTipMenuGeneral) { oMiWarn.ToolTipText = "エラー検出時にアイコンでエラーを表示します。\r\n通知領域アイコン表示中はエラーを通知します。"; }
      return oMiWarn;
    }
    #endregion

    #region ﹟バッファー・サイズ

    #region ﹟ﾒﾆｭｰ ｵﾌﾟｼｮﾝ

    /// <summary>共通か各サイズの変更メニューを、全て作ったり再設定したりする</summary>
    private void MenuBufferSize(bool bAdd, ToolStripMenuItem oMi)
    {
      // An nmi of -1 selects create mode, and 0 selects update mode, which starts at the first
      // existing drop-down item.
      Int32 nmi;
      ToolStripMenuItem oMiTop;
      if (bAdd)
      {
        oMiTop = AddMenuItem(oMi, "監視バッファー・サイズ", "B", false, false, true);
        oMiTop.DropDownItemClicked += BufferSizeItemClicked;
        nmi = -1;
      } else
      {
        oMiTop = oMi;
        nmi = 0;
      }
      MenuBufferSize(ref nmi, oMiTop, EBufferSize.Common, "C");
      if (bAdd)
      {
        // Create mode adds a separator after the Common item, and update mode skips its index so
        // the item positions stay aligned.
        oMiTop.DropDownItems.Add(new ToolStripSeparator());
      } else { nmi++; }

      if (cxEach.Checked)
      {
        int nCps = 0;
        int nItem = 0;
        bool bSame = cmBufferSize.SelectedIndex == 0;
        // Index 0 is file name, 1 is directory name, and each later i maps to oaWatchItem[i + 4].
        // The buffer slot is (EBufferSize)(3 + i).
        for (int i = 0; i < oaWatchers.Length - 1; i++)
        {
          bool bCxEach;
          switch (i)
          {
            case 0: bCxEach = cxFileName.CheckState != CheckState.Unchecked; break;
            case 1: bCxEach = cxDirectoryName.CheckState != CheckState.Unchecked; break;
            default: bCxEach = oaWatchItem[i - 2 + 6].Checked; break;
          }
          if (bCxEach)
          {
            var eIndex = (EBufferSize)(3 + i);
            // When the combo box selects the common size (index 0), each enabled kind counts the
            // common size in the total.
            nCps += naBufferSize[(int)(bSame ? EBufferSize.Common : eIndex)];
            MenuBufferSize(ref nmi, oMiTop, eIndex, sSck(nItem, false));
            nItem++;
          }
        }
        // 種類の個別設定全部を合算した値
        if (1 < nItem)
        {
          string s = "- 合計 -  " + nCps.ToString("#,0") + " " + laBufferSizeUnit.Text;
          if (bAdd)
          {
            AddMenuItem(oMiTop, s, null, false, true, false);
          } else
          {
            nmi++;
            ((ToolStripMenuItem)oMiTop.DropDownItems[nmi]).Text = s;
            nmi++;
          }
        }
      } else { MenuBufferSize(ref nmi, oMiTop, EBufferSize.NotEach, "M"); }
    }

    //  添え字が 0 未満なら　Create した子孫　が　メニュー項目(ToolStripMenuItem)に付けられる。0 以上なら既存の項目を更新して　nIndex を 1 進める
    private void MenuBufferSize(ref Int32 nIndex, ToolStripMenuItem oMi, EBufferSize eBuffer, string sSc)
    {
      bool bEnabled = cmBufferSize.Enabled;
      EBufferSize eCommon = EBufferSize.Common;
      // If the combo box selects Common, only the Common item is checked. Otherwise every
      // non-common item is checked.
      bool bCheck = cmBufferSize.SelectedIndex == (int)eCommon ? eBuffer == eCommon : eBuffer != eCommon;
      ToolStripMenuItem oMiCommon;
      if (nIndex < 0)
      {
        oMiCommon = AddMenuItem(oMi, sBufferSize(eBuffer), sSc, bCheck, false, bEnabled);
        oMiCommon.DropDownItemClicked += BufferSizeItemClicked;
        oMiCommon.Tag = eBuffer;
        if (bEnabled)
        {
          AddMenuNumbers(oMiCommon, daMenuBuffer, naBufferSize[(int)eBuffer]
              , " " + laBufferSizeUnit.Text, "#,0", null);
          // The "other value" item is tagged 0d, which BufferSizeItemClicked treats as a request
          // to open the settings page.
          AddMenuItem(oMiCommon, "他の値に設定", "R", false, true, true).Tag = 0d;
        }
      } else
      {
        oMiCommon = (ToolStripMenuItem)oMi.DropDownItems[nIndex];
        // Update mode rewrites the text, adding the "(&sSc)" access-key suffix when bShortCut is
        // set.
        oMiCommon.Text = sBufferSize(eBuffer) + (bShortCut ? "(&" + sSc + ")" : null);
        oMiCommon.Checked = bCheck;
        nIndex++;
      }
    }

    private void BufferSizeItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      // Separators are ignored. Any other clicked item is assumed to be a ToolStripMenuItem.
      if (e.ClickedItem is ToolStripSeparator) { return; }
      var oMiSc = (ToolStripMenuItem)e.ClickedItem;
      object oTag = oMiSc.Tag;
      //UpDown の値を整数で取得して、共通なら ComboBox は最初の項目、各々なら２番目の項目を選択している
      if (oTag is EBufferSize eBuffer)
      {
        // Clicking a size row toggles between common and per-kind sizes. Example: a checked Common
        // item gives bNotEach false, which selects index 1; an unchecked one selects index 0. A
        // checked per-kind item selects index 0.
        bool bSetCommon = oMiSc.Checked;
        bool bCommon = eBuffer == EBufferSize.Common;
        bool bNotEach = bCommon != bSetCommon;
        cmBufferSize.SelectedIndex = bNotEach ? 0 : 1;
        MenuBufferSize(false, (ToolStripMenuItem)sender);
      } else if (oTag is Double)
      {
        int nSize = (int)(Double)oTag;
        // For a value item, the sender is the size row whose Tag is its EBufferSize, and that
        // value becomes the combo box index.
        int nIndex = (int)(EBufferSize)((ToolStripMenuItem)sender).Tag;
        cmBufferSize.SelectedIndex = nIndex;
        // A size of 0 opens the settings page and focuses the numeric box instead of setting a
        // value.
        if (nSize == 0)
        {
          oSplitContainer.Panel1Collapsed = false;
          ShowFrWatchFile();
          taWatchFile.SelectedTab = pgSettings;
          ndBufferSize.Focus();
        } else
        {
          ndBufferSize.Value = nSize;
        }
      }
    }
    #endregion

    #endregion

    #region ﹟ログ表示追従方法

    /// <summary>
    /// An EViewAdjust tag sets the follow mode and repositions both log boxes. An Int32 tag sets
    /// the timer interval in milliseconds, and 0 leaves the timers unchanged because Timer.Interval
    /// must be positive.
    /// </summary>
    private void ViewAdjustItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      object oTag = e.ClickedItem.Tag;
      if (oTag is EViewAdjust eva)
      {
        eViewAdjust = eva;
        RtbLastLineFirstCol(rtError, false);
        RtbLastLineFirstCol(rtLog, false);
      } else if (oTag is Int32)
      {
        nViewAdjust = (int)oTag;
        if (nViewAdjust != 0)
        {
          foreach (System.Windows.Forms.Timer oTimer in new System.Windows.Forms.Timer[] { tmViewAdjLog, tmViewAdjError })
          {
            bool bEnabled = oTimer.Enabled;
            // Running timers are stopped and restarted so the new interval starts cleanly; stopped
            // timers stay stopped.
            if (bEnabled) { oTimer.Stop(); }
            oTimer.Interval = nViewAdjust;
            if (bEnabled) { oTimer.Start(); }
          }
        }
      } else if (Program.bDevEnv) { MsgBoxA.MBox("ViewAdjustItemClicked(): unknown menu. " + e.ClickedItem.Text); }
    }

    #region ﹟フォームのタイトル表示
    private ToolStripMenuItem AddMenuTitle(ToolStripMenuItem oMi, string sMenu, string sSc, ETitle eTitle)
    {
      // The low byte of eTitleText holds one exclusive choice (values below 100); bits
      // above it are independent flags. An empty low byte means no exclusive choice is set.
      bool bEmptyTitle = (eTitleText & (ETitle)0xFF) == 0;
      // Exclusive choices (below 100) are checked when the low byte equals them. Flag items are
      // checked when all of their bits are set.
      bool bChecked = (int)eTitle < 100 ?
          (eTitleText & (ETitle)0xFF) == eTitle : eTitle == 0 ? bEmptyTitle : (eTitleText & eTitle) == eTitle;
      bool bEnabled = true;
      // Bracket is enabled only when Path, Name or Comment is shown. The other flags are enabled
      // only once an exclusive choice exists.
      if (eTitle == ETitle.Bracket)
      {
        bEnabled = (eTitleText & (ETitle.Path | ETitle.Name | ETitle.Comment)) != 0;
      } else if ((int)eTitle >= 100) { bEnabled = !bEmptyTitle; }
      ToolStripMenuItem oMiCom = AddMenuItem(oMi, sMenu, sSc, bChecked, false, bEnabled);
      oMiCom.Tag = eTitle;
      if (bTipMenuInfo & bEnabled)
      {
        // The tooltip previews the title that choosing this item would produce.
        oMiCom.ToolTipText = sTitleBarText(eTitleTextValue(eTitle));
      }
      return oMiCom;
    }
    private void TitleItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      // The Tag was set by AddMenuTitle. The new value is stored before the window text is rebuilt
      // from it.
      eTitleText = eTitleTextValue((ETitle)e.ClickedItem.Tag);
      Text = sTitleBarText(eTitleText);
    }
    private ETitle eTitleTextValue(ETitle eTitle)
    {
      // An exclusive choice replaces the low byte and keeps the flags. Reset gives Id | Bracket |
      // Watching. Any other flag is toggled with XOR, so clicking a flag that is set clears it.
      return (int)eTitle < 100 ? eTitle | (eTitleText & ~(ETitle)0xFF)
          : eTitle == ETitle.Reset ? ETitle.Id | ETitle.Bracket | ETitle.Watching
          : eTitleText ^ eTitle;
    }

    #endregion
    #endregion
    #endregion
    #endregion
    #endregion
  }
}
