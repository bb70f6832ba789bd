/*
 * A thin layer over MessageBox that shows every message with a shared default title. All public
 * overloads funnel into one private method, which maps this class's own enums to the WinForms
 * enums and picks the title.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Library
{
  /// <summary>
  /// アプリケーション共通の表題とアイコンで表示するメッセージボックス。
  /// </summary>
  public static class MsgBoxA
  {
    /// <summary>
    /// MBDBtn selects the default button by position; MBIcon.None shows no icon.
    /// </summary>
    public enum MBBtns  { OK, OKCancel, YesNo, YesNoCancel }
    public enum MBDBtn  { Bt1, Bt2, Bt3 }
    public enum MBIcon  { None, Information, Question, Warning, Error }

    /// <summary>表題の既定値。null は製品名。</summary>
    public static string  MBTitleDefault;
    /// <summary>表題のアイコン。</summary>
    public static Icon    MBIconTitle;

    /// <summary>
    /// The short overloads fill in no owner, an OK button, no icon and the first button as default.
    /// </summary>
    public static DialogResult MBox(string sText)
    { return MBox(null, sText, MBBtns.OK, null, MBIcon.None, MBDBtn.Bt1); }

    public static DialogResult MBox(IWin32Window oOwner, string sText)
    { return MBox(oOwner, sText, MBBtns.OK, null, MBIcon.None, MBDBtn.Bt1); }

    public static DialogResult MBox(string sText, MBBtns eBtns)
    { return MBox(null, sText, eBtns, null, MBIcon.None, MBDBtn.Bt1); }

    public static DialogResult MBox(string sText, MBBtns eBtns, MBIcon eIcon)
    { return MBox(null, sText, eBtns, null, eIcon, MBDBtn.Bt1); }

    public static DialogResult MBox(string sText, MBBtns eBtns, MBDBtn eDBtn)
    { return MBox(null, sText, eBtns, null, MBIcon.None, eDBtn); }

    public static DialogResult MBox(string sText, MBBtns eBtns, string sTitle, MBDBtn eDBtn)
    { return MBox(null, sText, eBtns, sTitle, MBIcon.None, eDBtn); }

    /// <summary>
    /// Any value that none of the checks match falls through to OK, no icon, and Button1.
    /// </summary>
    private static DialogResult MBox(IWin32Window oOwner, string sText, MBBtns eBtns, string sTitle, MBIcon eIcon, MBDBtn eDBtn)
    {
      MessageBoxButtons eB = eBtns == MBBtns.OKCancel ? MessageBoxButtons.OKCancel
                           : eBtns == MBBtns.YesNo ? MessageBoxButtons.YesNo
                           : eBtns == MBBtns.YesNoCancel ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.OK;
      MessageBoxIcon eI = eIcon == MBIcon.Information ? MessageBoxIcon.Information
                        : eIcon == MBIcon.Question ? MessageBoxIcon.Question
                        : eIcon == MBIcon.Warning ? MessageBoxIcon.Warning
                        : eIcon == MBIcon.Error ? MessageBoxIcon.Error : MessageBoxIcon.None;
      MessageBoxDefaultButton eD = eDBtn == MBDBtn.Bt2 ? MessageBoxDefaultButton.Button2
                                 : eDBtn == MBDBtn.Bt3 ? MessageBoxDefaultButton.Button3 : MessageBoxDefaultButton.Button1;
      // The title is chosen in order: explicit sTitle, then MBTitleDefault, then the product name.
      // For example, MBox("x") with MBTitleDefault still null shows the product name.
      return MessageBox.Show(oOwner, sText, sTitle ?? MBTitleDefault ?? Application.ProductName, eB, eI, eD);
    }
  }
}
