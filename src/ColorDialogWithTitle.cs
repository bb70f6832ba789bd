/*
 * Extends the common color dialog so a caller can replace its caption and can throw away any
 * custom-color edits the user made during one run.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WatchFile
{
  /// <summary>
  /// 表題を指定でき、OK でカスタムカラーを更新しないこともできる ColorDialog。
  /// </summary>
  public class ColorDialogWithTitle : ColorDialog
  {
    /// <summary>
    /// Null keeps the dialog's own caption; Reset puts it back to null.
    /// </summary>
    internal string  Title;
    /// <summary>false：OK してもカスタムカラーを変えない。</summary>
    internal bool    UpdateCustomColor = true;

    private const int WM_INITDIALOG = 0x110;

    protected override IntPtr HookProc(IntPtr hWnd, int nMsg, IntPtr wParam, IntPtr lParam)
    {
      // WM_INITDIALOG arrives once, after the dialog window exists and before it is shown, so the
      // caption is set without a visible change.
      if (nMsg == WM_INITDIALOG && Title != null) SetWindowText(hWnd, Title);
      return base.HookProc(hWnd, nMsg, wParam, lParam);
    }

    protected override bool RunDialog(IntPtr hwndOwner)
    {
      int[] naCustom = CustomColors;
      bool  bOk      = base.RunDialog(hwndOwner);
      // The array saved before the run is written back after the run returns, so edits are dropped
      // whether the user pressed OK or Cancel.
      if (!UpdateCustomColor) CustomColors = naCustom;
      return bOk;
    }

    public override void Reset()
    {
      base.Reset();
      Title = null;
    }

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern bool SetWindowText(IntPtr hWnd, string sText);
  }
}
