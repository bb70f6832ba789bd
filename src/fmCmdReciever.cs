/*
 * A borderless, fully transparent form that other processes find by its title and send WM_APP or
 * WM_COPYDATA to. These two messages go to the owning form's ExecuteWinCmd, and its result becomes
 * the message result; every other message takes the normal path.
 */
using System.Windows.Forms;

namespace WatchFile
{
  /// <summary>
  /// 他のプロセスからのコマンド (WM_APP, WM_COPYDATA) を受ける非表示のウィンドウ。
  /// 受けたメッセージは所有フォームの ExecuteWinCmd() に渡す。
  /// </summary>
  internal class fmCmdReciever : Form
  {
    private readonly frWatchFile  oOwner;

    internal fmCmdReciever(frWatchFile oForm)
    {
      oOwner          = oForm;
      // The title contains this process id, so a sender can find this exact instance, for example
      // "<product> fmCmdReciever 1234".
      Text            = sTitle(CMy.Process.Id);
      ShowInTaskbar   = false;
      FormBorderStyle = FormBorderStyle.None;
      // Opacity 0, no border and no taskbar entry keep the window unseen while it still exists and
      // receives messages.
      Opacity         = 0;
    }

    /// <summary>プロセス pid の受信ウィンドウの表題。送信側はこれで探す。</summary>
    internal static string sTitle(int nPid)
    {
      return Application.ProductName + " fmCmdReciever " + nPid;
    }

    protected override void WndProc(ref Message m)
    {
      if (m.Msg == frWatchFile.WM_COPYDATA || m.Msg == frWatchFile.WM_APP)
      {
        // The int result is returned to the sender, and base.WndProc is skipped for these
        // messages.
        m.Result = (System.IntPtr)(int)oOwner.ExecuteWinCmd(ref m);
        return;
      }
      base.WndProc(ref m);
    }
  }
}
