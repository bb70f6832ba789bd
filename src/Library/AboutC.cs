/*
 * Holds one shared About window that is built once and then reused. MakeFixed must run before
 * Show, because it creates the form and its label. Show fills the label from three parts: the
 * fixed text, the OS build line stored by Prepare, and the caller's extra text. When the user
 * closes the window it is only hidden, and ReleaseResource is what finally disposes it.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Library
{
  /// <summary>
  /// バージョン情報 (このアプリについて) の表示と最新情報 WEB の案内。
  /// </summary>
  public static class AboutC
  {
    /// <summary>設定：ini ファイルと、その読み書きの可否。</summary>
    public sealed class CStgs
    {
      public string  sIniFile;
      public bool    bRead;
      public bool    bWrite;
    }

    /// <summary>表示するフォーム。初回表示まで null。</summary>
    public static Form    About;
    /// <summary>
    /// Set only by SetSettings; nothing in this class reads it.
    /// </summary>
    public static CStgs   Stgs;
    public static Icon    Icon;
    public static string  LatestInfoUrl;
    /// <summary>最新情報を案内する間隔 (日)。ini の Other06 に保持する。</summary>
    public static int     Interval = 30;

    /// <summary>
    /// sFixed is built by MakeFixed; a null sOsBuild leaves the OS build line out of the text.
    /// </summary>
    private static string  sFixed, sOsBuild;
    /// <summary>
    /// Parent used by Show when the caller passes null.
    /// </summary>
    private static IWin32Window oOwner;

    public static void SetSettings(string sIniFile, bool bRead, bool bWrite)
    {
      Stgs = new CStgs { sIniFile = sIniFile, bRead = bRead, bWrite = bWrite };
    }

    /// <summary>表示の固定部分 (表題、説明、構成、ビルド日時) を作る。</summary>
    public static void MakeFixed(string sTitle, string sDescription, string sConfiguration, DateTime dtBuild)
    {
      // The result is a title line, a description, a blank line, then version and build lines, for
      // example "ビルド 2000/01/02 03:04" with a 24-hour clock.
      sFixed = Application.ProductName + "  " + sTitle + "\r\n" + sDescription + "\r\n\r\n"
             + "バージョン " + Application.ProductVersion + " (" + sConfiguration + ")\r\n"
             + "ビルド " + dtBuild.ToString("yyyy/MM/dd HH:mm");
      About = new Form { Text = Application.ProductName + " について", FormBorderStyle = FormBorderStyle.FixedDialog
                       , MaximizeBox = false, MinimizeBox = false, ShowInTaskbar = false, StartPosition = FormStartPosition.CenterParent
                       , ClientSize = new Size(380, 170) };
      // The name lets Show find the label through the Controls indexer without keeping a field.
      About.Controls.Add(new Label { Name = "laAbout", Dock = DockStyle.Fill, Padding = new Padding(12) });
      // A user close is cancelled and turned into Hide, so the same instance survives for the next
      // Show; closes for other reasons, such as application exit, still go through.
      About.FormClosing += (s, e) => { if (e.CloseReason == CloseReason.UserClosing) { e.Cancel = true; About.Hide(); } };
    }

    /// <summary>表示する。sAdd は追加の文。</summary>
    public static void Show(IWin32Window oParent, string sAdd)
    {
      if (Icon != null) About.Icon = Icon;
      // Null parts join as empty strings, so a missing OS build or extra text adds no line at all.
      About.Controls["laAbout"].Text = sFixed + (sOsBuild == null ? null : "\r\nOS ビルド " + sOsBuild)
                                     + (sAdd == null ? null : "\r\n\r\n" + sAdd);
      // If the window is already visible, it only gets the new text and is brought to the front.
      if (About.Visible) { About.Activate(); return; }
      About.Show(oParent ?? oOwner);
    }

    public static void OpenLatestUrl()
    {
      // A missing URL is reported to the user instead of starting a process.
      if (LatestInfoUrl == null) { MsgBoxA.MBox("最新情報の WEB ページは設定されていません。"); return; }
      // Start may return null, and the Process object is not needed after launch, so it is
      // disposed right away.
      Process.Start(LatestInfoUrl)?.Dispose();
    }

    /// <summary>起動後の準備：親と OS ビルドを保持する。</summary>
    public static void Prepare(IWin32Window oParent, double dFirstDelaySeconds, string sOsBuildText)
    {
      oOwner   = oParent;
      sOsBuild = sOsBuildText;
    }

    /// <summary>休止・復帰の通知。保持する処理はない。</summary>
    public static void SuspendResume(bool bSuspend) { }

    public static void ReleaseResource()
    {
      // Clearing the field makes a second call do nothing.
      if (About != null) { About.Dispose(); About = null; }
    }
  }
}
