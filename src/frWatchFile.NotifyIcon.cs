/*
 * Drives the tray icon and the state icon shared by the form and its child windows. Clicks on the
 * notify icon restore, minimize or activate the form, or rebuild and open the tray menu. SetIcon
 * changes the icon and arms timers that later put back the saved state, and sDetectIcon and
 * sErrorIcon cache text telling when those timers fire. The port and log-file boxes show a pale
 * default until the user types a value, tracked by bPortInput and bLogFileInput. The sInterpret
 * overloads expand %key% placeholders over several passes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Library;

namespace WatchFile
{
 public partial class frWatchFile : Form
 {
  private void oNotifyIcon_MouseUp(object sender, MouseEventArgs e)
  {
   // For a left click, a minimized form is restored. A form that bOverlappedWin reports as
   // overlapped and not topmost is activated. Otherwise a normal form is minimized and any other
   // state is restored.
   switch (e.Button)
   {

   case MouseButtons.Left:
    if (WindowState == FormWindowState.Minimized)
    {
     ShowFrWatchFile();
    }
    else
    {
     bool bTopMost;
     if (bOverlappedWin(this, out bTopMost) && !bTopMost)
     {
      Activate();
     }
     else if (WindowState == FormWindowState.Normal)
     {
      WindowState = FormWindowState.Minimized;
     }
     else
     {
      ShowFrWatchFile();
     }
    }
    break;

   case MouseButtons.Right:
    // Closes any open menu and rebuilds it, so its items match the current window state before
    // oMiNiShowCtm is invoked on the icon.
    if (oMiNiShowCtm == null) return;
    oCtMenuNi.Close();
    MakeCtMenuNi();
    oMiNiShowCtm.Invoke(oNotifyIcon, null);
    break;

   case MouseButtons.Middle:
    if (oMiNiShowCtm == null) return;
    oCtMenuNi.Close();
    CancelEventArgs e_;
    e_ = new CancelEventArgs();
    // Runs oCtMenu_Opening on the tray menu directly instead of rebuilding it. If that handler
    // sets Cancel, no menu is shown.
    oCtMenu_Opening(oCtMenuNi, e_);
    if (e_.Cancel) return;
    oMiNiShowCtm.Invoke(oNotifyIcon, null);
    break;
   }
  }

  private void oCtMenuNi_Opening(object sender, CancelEventArgs e)
  {
   MakeCtMenuNi();
  }

  private void MakeCtMenuNi()
  {
   // Refills the menu from scratch on every call. The first window item reads minimize with tag
   // "M" while the form is normal, and restore with tag "R" otherwise.
   DisposeMenuItemsIf(oCtMenuNi);
   AddMenuWatch(oCtMenuNi, null);
   bool bRestore;
   bRestore = WindowState == FormWindowState.Normal;
   AddMenuItem(oCtMenuNi, bRestore ? "最小化する" : "元のサイズに戻す", bRestore ? "M" : "R", false, false, true);
   bool bTopMost;
   // The bring-to-front item "T" is added only for a visible form that is overlapped and not
   // topmost.
   if (WindowState != FormWindowState.Minimized && bOverlappedWin(this, out bTopMost) && !bTopMost)
   {
    AddMenuItem(oCtMenuNi, "最前面にする", "T", false, false, true);
   }
   AddMenuSysTrayIcon(oCtMenuNi);
   oCtMenuNi.Items.Add(new ToolStripSeparator());
   AddMenuLogFile(oCtMenuNi, null, true, true, false);
   AddMenuHelpAndExit(oCtMenuNi);
  }

  private void ShowFrWatchFile()
  {
   bool bNoFadeIn;
   // When either tab control is off its first tab, the form is restored while fully transparent.
   // DoEvents lets the restore be processed before the form becomes opaque again.
   if (bNoFadeIn = taWatchFile.SelectedIndex != 0 || taSummary.SelectedIndex != 0)
   {
    Opacity = 0d;
   }
   WindowState = FormWindowState.Normal;
   if (bNoFadeIn)
   {
    Application.DoEvents ();
    Opacity = 1d;
   }
   bool bShow;
   bShow = false;
   foreach (fmMail oFmMailX in new fmMail[] { oFmCmdView, oFmMailView })
   {
    // Reshows each hidden child view that is flagged bShow and has an owner. The main form is
    // activated afterwards only if at least one view was shown.
    if (oFmMailX == null || !oFmMailX.bShow || oFmMailX.Owner == null || oFmMailX.Visible) continue;
    oFmMailX.Show ();
    bShow = true;
   }
   if (!bShow) return;
   Activate();
  }

  private void EnableControl(bool bEnable)
  {
   foreach (Control oCtrl in oaEnableControl)
   {
    oCtrl.Enabled = bEnable;
   }
   EnableCxSubFolder(bEnable);
   // tbName stays enabled whenever bAllowSet is true. ndBufferSize is also disabled while
   // cmBufferSize is at index 1.
   tbName.Enabled = bAllowSet | bEnable;
   ndBufferSize.Enabled = bEnable && cmBufferSize.SelectedIndex != 1;
  }

  private void tbPort_Leave(object sender, EventArgs e)
  {
   // Blank or whitespace-only text counts as no input, so SetTbPort puts back the default port for
   // the current TLS choice.
   bPortInput = tbPort.Text.Trim() != "";
   SetTbPort ();
  }

  private void SetTbPort () 
  {
   if (!bPortInput) tbPort.Text = (cxUseTls.Checked ? cnPortTls : cnPortNoTls).ToString();
   tbPort.ForeColor = bPortInput ? tbSmtpServer.ForeColor : Color.LightSkyBlue;
  }

  private void tbPort_Enter(object sender, EventArgs e)
  {
   // If only the default is shown, the box is cleared and given tbSmtpServer's colour and font
   // before the user types.
   if (bPortInput) return;
   tbPort.Clear();
   tbPort.ForeColor = tbSmtpServer.ForeColor;
   tbPort.Font = tbSmtpServer.Font;
  }

  private void tbLogFile_Leave(object sender, EventArgs e)
  {
   bLogFileInput = tbLogFile.Text.Trim() != "";
   SetTbLogFile ();
  }

  private void SetTbLogFile () 
  {
   // A typed path is kept. Otherwise the default path is shown in the pale colour.
   if (bLogFileInput) return;
   tbLogFile.Text = sFullDefaultLogFile;
   tbLogFile.ForeColor = Color.LightSkyBlue;
  }

  private void tbLogFile_Enter(object sender, EventArgs e)
  {
   if (bLogFileInput) return;
   tbLogFile.Clear();
   tbLogFile.ForeColor = tbSmtpServer.ForeColor;
   tbLogFile.Font = tbSmtpServer.Font;
  }

  private string sDetectIcon
  {
   get
   {
    // Returns null while the timer is stopped. Otherwise the text is built once and cached until
    // SetIcon clears sDetectIcon_. For example, nIconTimer 60000 with dtDetectIcon 10:00:00 gives
    // sLucidTime(60) and 10:01:00.
    if (!tmIcon.Enabled) return null;
    if (sDetectIcon_ == null)
    {
     sDetectIcon_ = string.Format("{0}で ({1:HH:mm:ss} に)\r\n検出済みを解除予定。", sLucidTime(.001 * nIconTimer), dtDetectIcon.AddMilliseconds(nIconTimer));
    }
    return sDetectIcon_;
   }
  }

  private string sErrorIcon
  {
   get
   {
    // Same pattern for the error timer. SetIcon assigns null through the setter so the next read
    // rebuilds the text.
    if (!tmError.Enabled) return null;
    if (sErrorIcon_ == null)
    {
     sErrorIcon_ = string.Format("{0}で ({1:HH:mm:ss} に)\r\nエラーアイコンを解除予定。", sLucidTime(nErrorIcon * .001), dtErrorIcon.AddMilliseconds(nErrorIcon));
    }
    return sErrorIcon_;
   }
   set
   {
    sErrorIcon_ = value;
   }
  }

  private void SetIcon(EIcon eState, bool bForce, CLogItem oLogItem = null)
  {
   bool bSet;
   // Operator precedence makes this changed && (current is not Error | bForce), so once the Error
   // icon is showing, only a forced call can replace it, and no call sets the state already shown.
   if (bSet = eState != eStateCurrent && eStateCurrent != EIcon.Error | bForce)
   {
    Icon oIcon;
    oIcon = oaIcon[(int)eState];
    Library.MsgBoxA.MBIconTitle = oIcon;
    Icon = oIcon;
    oNotifyIcon.Icon = oIcon;
    if (oFmCmdView != null) oFmCmdView.Icon = oIcon;
    if (oFmMail != null) oFmMail.Icon = oIcon;
    if (oFmMailView != null) oFmMailView.Icon = oIcon;
    if (oFmInputString != null) oFmInputString.Icon = oIcon;
    AboutC.Icon = oIcon;
    eStateCurrent = eState;
   }
   if (eState == EIcon.Error)
   {
    // The balloon appears only when the icon actually changed. oLogItem must be supplied for
    // Error, since its date is read here.
    if (bSet && oNotifyIcon.Visible)
    {
     oNotifyIcon.ShowBalloonTip(cnTootipShow, sMyName, oLogItem.dtDate.ToString("M/d HH:mm:ss") + " エラーを検出しました。", ToolTipIcon.Info);
    }
    dtErrorIcon = oLogItem.dtDate;
    sErrorIcon = null;
    if (bErrorIconAuto)
    {
     // The timer restarts on each error, so the automatic reset counts from the latest one.
     tmError.Stop();
     tmError.Interval = nErrorIcon;
     tmError.Start();
    }
   }
   else
   {
    // Non-error states are saved in eStateSave, so tmError_Tick can return to them once the error
    // icon expires.
    eStateSave = eState;
    if (eState == EIcon.Detected)
    {
     if (oLogItem != null) dtDetectIcon = oLogItem.dtDate;
     sDetectIcon_ = null;
     if (bIconTimer)
     {
      tmIcon.Stop();
      tmIcon.Interval = nIconTimer;
      tmIcon.Start();
     }
    }
   }
  }

  private void oNotifyIcon_BalloonTipClicked(object sender, EventArgs e)
  {
   taWatchFile.SelectedTab = pgWatch;
   ShowFrWatchFile();
  }

  private void tmError_Tick(object sender, EventArgs e)
  {
   // Stopping makes the tick fire once. The call is forced because only a forced SetIcon can
   // replace the Error icon.
   tmError.Stop();
   SetIcon(eStateSave, true);
  }

  private void rbUserPass_CheckedChanged(object sender, EventArgs e)
  {
   bool bEnableUserPass;
   bEnableUserPass = rbUserPass.Checked;
   tbUser.Enabled = bEnableUserPass;
   tbPassword.Enabled = bEnableUserPass;           
  }

  private static string sInterpret(string sText, string[] saKey, string[] saValue, char cChar = '%', int nNest = 3)
  {
   string sRet;
   sRet = sText;
   for (int iNest = 0; iNest < nNest; iNest++)
   {
    // A pass stops early once no marker remains, and at most nNest passes run. Values containing
    // keys expand too: with A="%B%" and B="x", "%A%" becomes "x" after two passes. saValue must be
    // at least as long as saKey.
    if (sRet.IndexOf(cChar) < 0) break;
    for (int iKey = 0; iKey < saKey.Length; iKey++)
    {
     string sKeyX;
     sKeyX = cChar + saKey[iKey] + cChar;
     sRet = sRet.Replace(sKeyX, saValue[iKey]);
    }
   }
   return sRet;
  }

  private static string sInterpret(string sText, string[]saKey, string[]saValue, int[] naKey, char cChar = '%', int nNest = 3)
  {
   string sRet;
   sRet = sText;
   for (int iNest = 0; iNest < nNest; iNest++)
   {
    // Replaces only the keys whose indexes are listed in naKey. It has no early exit, so all nNest
    // passes always run.
    for (int iKey = 0; iKey < naKey.Length; iKey++)
    {
     string sKeyX;
     int nKey;
     nKey = naKey[iKey];
     sKeyX = cChar + saKey[nKey] + cChar;
     sRet = sRet.Replace(sKeyX, saValue[nKey]);
    }
   }
   return sRet;
  }
 }
}
