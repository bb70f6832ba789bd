/*
 * A RichTextBox that reports the middle mouse button going down and up through a single delegate,
 * and that can hide its caret on request.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WatchFile
{
  /// <summary>
  /// 読み取り専用の RichTextBox。中ボタンの押下・解放を MouseMiddle に通知する。
  /// </summary>
  public class ReadOnlyRichTextBox : RichTextBox
  {
    internal delegate void DlgMouseMiddle(bool bDown);

    internal DlgMouseMiddle MouseMiddle;

    protected override void OnMouseDown(MouseEventArgs e)
    {
      // The delegate runs before the base call, so it fires ahead of any MouseDown event
      // subscribers.
      if (e.Button == MouseButtons.Middle && MouseMiddle != null) MouseMiddle(true);
      base.OnMouseDown(e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Middle && MouseMiddle != null) MouseMiddle(false);
      base.OnMouseUp(e);
    }

    internal void HideCaret()
    {
      // Reading Handle creates the window if it does not exist yet, so the call always targets a
      // real window.
      HideCaret(Handle);
    }

    [DllImport("user32.dll", EntryPoint = "HideCaret")]
    private static extern bool HideCaret(IntPtr hWnd);
  }
}
