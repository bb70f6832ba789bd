/*
 * Drives the menus of the frWatchFile window by calling its private handlers through reflection,
 * then checks fields, menu items or texts that those handlers leave behind. Each test starts the
 * program in-process under its own -id through UiRun.Main and hands it a callback that runs
 * against the live form. Values are captured inside the callback and asserted only after Main
 * returns. The ini file that UiRun.Ini gives for the id is deleted before and after each run, so
 * every test starts from defaults.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace WatchFile.Tests
{
  public class MenuTests
  {
    static void Run(string sId, Action<frWatchFile> act)
    {
      // Deleting before the run makes the program start with default settings, and the finally
      // removes the file even when the callback throws.
      string sIni = UiRun.Ini(sId);
      File.Delete(sIni);
      try { UiRun.Main(new[] { "-id", sId }, act); }
      finally { File.Delete(sIni); }
    }

    // Opens the detail menu as the middle button does and returns the item whose text starts so.
    static ToolStripMenuItem OpenDetailItem(frWatchFile oForm, string sStart, out ContextMenuStrip oMenu)
    {
      // A lambda cannot capture an out parameter, so the menu is copied into the local oCt for the
      // Pump condition below.
      var oCt = oMenu = UiRun.Field<ContextMenuStrip>(oForm, "oCtMenu");
      // The point (20, 60) is taken in client coordinates and converted to the screen, so the menu
      // opens over the form wherever the window sits.
      oForm.ShowContextMenu(oForm.PointToScreen(new System.Drawing.Point(20, 60)), true);
      // Items are read only once the menu is visible, so any items built while it opens are
      // already present.
      UiRun.Pump(() => oCt.Visible);
      return oCt.Items.OfType<ToolStripMenuItem>().First(o => o.Text.StartsWith(sStart));
    }

    // Clicks through the program's menu handler; a message box it shows is closed, as Escape would.
    static void Click(frWatchFile oForm, object oSender, ToolStripItem oItem)
    {
      // Application.Idle fires while a message box's modal loop waits for input, so this closes
      // any box the handler shows; ToList copies the list first because closing a form changes
      // OpenForms.
      EventHandler oIdle = (s, e) =>
      {
        foreach (Form oBox in Application.OpenForms.OfType<Form>().Where(o => o.Modal).ToList()) oBox.Close();
      };
      Application.Idle += oIdle;
      try
      {
        // The sender is passed as the caller gives it: the root strip for a top item, or a
        // submenu's DropDown for one of its children.
        typeof(frWatchFile).GetMethod("oCtMenu_ItemClicked", BindingFlags.NonPublic | BindingFlags.Instance)
          .Invoke(oForm, new[] { oSender, new ToolStripItemClickedEventArgs(oItem) });
        // DoEvents runs queued messages, including Idle, before the handler is detached in the
        // finally.
        Application.DoEvents();
      }
      finally { Application.Idle -= oIdle; }
    }

    [Fact]
    public void TheCloseButtonItemSetsTheCloseButtonAction()
    {
      string sSet = null;
      Run("TestClose", oForm =>
      {
        ContextMenuStrip oMenu;
        var oSub = OpenDetailItem(oForm, "閉じるボタンの動作", out oMenu);
        Click(oForm, oSub.DropDown, oSub.DropDownItems.Cast<ToolStripItem>().First(o => o.Text.StartsWith("監視中時は確認する")));
        // eBtClose is read as object, and its ToString gives the enum member's name compared
        // below.
        sSet = UiRun.Field<object>(oForm, "eBtClose").ToString();
        oMenu.Close();
      });
      Assert.Equal("ConfirmIfWatching", sSet);
    }

    [Fact]
    public void TheIniParentItemKeepsTheMenuOpen()
    {
      bool bOpen = false;
      Run("TestIniItem", oForm =>
      {
        ContextMenuStrip oMenu;
        var oIni = OpenDetailItem(oForm, "ini(設定)ファイル", out oMenu);
        // Visible is read straight after the click, before the menu is closed, so it shows what
        // the click alone did.
        Click(oForm, oMenu, oIni);
        bOpen = oMenu.Visible;
        oMenu.Close();
      });
      Assert.True(bOpen, "clicking the parent item closed the menu");
    }

    [Fact]
    public void TheTrayMenuIsBuiltWhenItOpens()
    {
      string[] saItems = null;
      Run("TestTray", oForm =>
      {
        var oMenu = UiRun.Field<ContextMenuStrip>(oForm, "oCtMenuNi");
        // Clearing first means any item found later must have been added when the menu opened.
        oMenu.Items.Clear();
        oMenu.Show(oForm.PointToScreen(new System.Drawing.Point(20, 60)));
        UiRun.Pump(() => oMenu.Visible);
        saItems = oMenu.Items.Cast<ToolStripItem>().Select(o => o.Text).ToArray();
        oMenu.Close();
      });
      Assert.Contains(saItems, s => s.StartsWith("通知領域アイコン"));
    }

    [Fact]
    public void TheHelpTabHasTheNameAndVersion()
    {
      string sHelp = null;
      Run("TestHelp", oForm => sHelp = UiRun.Field<RichTextBox>(oForm, "rtHelp").Text);
      Assert.Contains(CMy.Title + "（" + CMy.Product + " Version " + CMy.Version, sHelp);
      // Neither placeholder may survive in the help text.
      Assert.DoesNotContain("%ABOUT%", sHelp);
      Assert.DoesNotContain("%URIHELP%", sHelp);
    }

    [Fact]
    public void ShiftUpWithNoHistoryOfTheSameKindLeavesTheName()
    {
      string sId = "TestShiftUp", sDir = Path.Combine(Path.GetTempPath(), sId), sName = null;
      // The directory must exist before Main because -p with -go starts watching it at once.
      Directory.CreateDirectory(sDir);
      File.Delete(UiRun.Ini(sId));
      try
      {
        UiRun.Main(new[] { "-id", sId, "-init", "-p", sDir, "-go" }, oForm =>
        {
          // Pump returns whether the condition became true, so a watch that never starts fails
          // here.
          Assert.True(UiRun.Pump(() => UiRun.Field<bool>(oForm, "bWatching")), "the watch did not start");
          // Stopped and switched to regex, the one history entry (a name, not a regex) is not of the same kind.
          Action<string, object[]> call = (s, a) => typeof(frWatchFile).GetMethod(s, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(oForm, a);
          // The first click stops the watch that -go started.
          call("btWatch_Click", new object[] { null, EventArgs.Empty });
          call("laName_DoubleClick", new object[] { null, EventArgs.Empty });
          var tbName = UiRun.Field<TextBox>(oForm, "tbName");
          tbName.Text = "abc";
          // Shift+Up is sent with tbName holding "abc"; the assertion below expects the text
          // unchanged.
          call("tbName_KeyDown", new object[] { tbName, new KeyEventArgs(Keys.Up | Keys.Shift) });
          sName = tbName.Text;
        }, 20000);
      }
      finally { Directory.Delete(sDir, true); File.Delete(UiRun.Ini(sId)); }
      Assert.Equal("abc", sName);
    }

    [Fact]
    public void LoweringTheHistoryLimitKeepsUpInTheName()
    {
      // sDir is not created here; CreateDirectory in the loop creates it along with a, b and c.
      string sId = "TestHistLimit", sDir = Path.Combine(Path.GetTempPath(), sId);
      File.Delete(UiRun.Ini(sId));
      try
      {
        UiRun.Main(new[] { "-id", sId, "-init" }, oForm =>
        {
          Action<string, object[]> call = (s, a) => typeof(frWatchFile).GetMethod(s, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(oForm, a);
          var cmPath = UiRun.Field<ComboBox>(oForm, "cmPath");
          var tbName = UiRun.Field<TextBox>(oForm, "tbName");
          foreach (string s in new[] { "a", "b", "c" })
          {
            cmPath.Text = Directory.CreateDirectory(Path.Combine(sDir, s)).FullName;
            // Two clicks start and then stop a watch on each path, so three distinct paths have
            // been watched before the limit is lowered.
            call("btWatch_Click", new object[] { null, EventArgs.Empty });
            call("btWatch_Click", new object[] { null, EventArgs.Empty });
          }
          // Down twice moves through the name history before it is shortened.
          call("tbName_KeyDown", new object[] { tbName, new KeyEventArgs(Keys.Down) });
          call("tbName_KeyDown", new object[] { tbName, new KeyEventArgs(Keys.Down) });
          // 記憶最大数 1, confirmed with OK, leaves one entry.
          ContextMenuStrip oMenu;
          var oMax = OpenDetailItem(oForm, "監視履歴", out oMenu).DropDownItems.OfType<ToolStripMenuItem>().First(o => o.Text.StartsWith("記憶最大数"));
          // Setting DialogResult on a modal form closes it, which stands for pressing OK in the
          // confirmation.
          EventHandler oIdle = (s, e) => { foreach (Form oBox in Application.OpenForms.OfType<Form>().Where(o => o.Modal).ToList()) oBox.DialogResult = DialogResult.OK; };
          Application.Idle += oIdle;
          try { call("HistoryItemClicked", new object[] { oMax, new ToolStripItemClickedEventArgs(oMax.DropDownItems.Cast<ToolStripItem>().First(o => o.Text.StartsWith("1"))) }); }
          finally { Application.Idle -= oIdle; }
          // Lowering the limit to 1 must leave exactly one path in cmPath.
          Assert.Equal(1, cmPath.Items.Count);
          // No assertion follows this call; it passes only if the handler finishes without
          // throwing on the shortened history.
          call("tbName_KeyDown", new object[] { tbName, new KeyEventArgs(Keys.Up) });
        });
      }
      finally { Directory.Delete(sDir, true); File.Delete(UiRun.Ini(sId)); }
    }
  }
}
