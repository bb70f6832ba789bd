using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace WatchFile.Tests
{
  /// <summary>Watching a folder: the log pane, the summary pane, the name filter and the justify setting.</summary>
  public class WatchTests
  {
    const BindingFlags cbAny = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

    // Starts the program watching a new temporary folder with the given options, hands the window and
    // the folder to act, and removes the folder and the INI afterwards.
    static void Watch(string sId, string[] saOpt, Action<frWatchFile, string> act)
    {
      string sDir = Path.Combine(Path.GetTempPath(), sId + "-" + Guid.NewGuid().ToString("N"));
      string sIni = UiRun.Ini(sId);
      Directory.CreateDirectory(sDir);
      File.Delete(sIni);
      try
      {
        var saArgs = new[] { "-id", sId, "-init", "-p", sDir }.Concat(saOpt).Concat(new[] { "-go" }).ToArray();
        UiRun.Main(saArgs, oForm =>
        {
          Assert.True(UiRun.Pump(() => UiRun.Field<bool>(oForm, "bWatching")), "the watch did not start");
          act(oForm, sDir);
        });
      }
      finally
      {
        Directory.Delete(sDir, true);
        File.Delete(sIni);
      }
    }

    static RichTextBox Log(frWatchFile oForm) { return UiRun.Field<RichTextBox>(oForm, "rtLog"); }

    // Shows zero counts too (which rebuilds the summary pane) and returns its rows, each checked to
    // be coloured, since 色 is on.
    static List<string> SummaryRows(frWatchFile oForm)
    {
      UiRun.Field<CheckBox>(oForm, "cxDisplayZero").Checked = true;
      var lvSummary = UiRun.Field<ListView>(oForm, "lvSummary");
      Assert.Equal(CheckState.Checked, UiRun.Field<CheckBox>(oForm, "cxColor").CheckState);
      var lsRows = new List<string>();
      foreach (ListViewItem oItem in lvSummary.Items)
      {
        Assert.NotEqual(System.Drawing.Color.Black.ToArgb(), oItem.BackColor.ToArgb());
        lsRows.Add(oItem.Text);
      }
      return lsRows;
    }

    [Fact]
    public void AWatchListsTheChangesInTheFolder()
    {
      Watch("TestWatch", new string[0], (oForm, sDir) =>
      {
        File.WriteAllText(Path.Combine(sDir, "c.txt"), "new");
        Assert.True(UiRun.Pump(() => Log(oForm).Text.Contains("<c.txt>")), Log(oForm).Text);
        // mv renames in place; under Mono, File.Move is seen by the watcher as a create and a delete.
        System.Diagnostics.Process.Start("mv", sDir + "/c.txt " + sDir + "/d.txt").WaitForExit();
        Assert.True(UiRun.Pump(() => Log(oForm).Text.Contains("<d.txt>")), Log(oForm).Text);
        File.Delete(Path.Combine(sDir, "d.txt"));
        Assert.True(UiRun.Pump(() => Log(oForm).Text.Contains("ファイル削除")), Log(oForm).Text);
        string sLog = Log(oForm).Text;
        Assert.True(sLog.Contains("ファイル作成\t<c.txt>") && sLog.Contains("ファイル名変更\t<d.txt> 旧:<c.txt>"), sLog);
      });
    }

    [Fact]
    public void PerItemSummaryShowsOnlyTheItemRows()
    {
      // 個別 with every item and each error on its own row: no row of summary mode (作成, 削除,
      // 名前変更, 変更) and no merged error row. With the summary mode test, every row is seen coloured.
      Watch("TestEach", new[] { "-e", "-s" }, (oForm, sDir) =>
      {
        UiRun.Field<CheckBox>(oForm, "cxErrorEach").Checked = true;
        var saType = UiRun.Field<string[]>(oForm, "saType");
        Assert.Equal(saType.Skip(4).Take(14).Concat(saType.Skip(19)), SummaryRows(oForm));
        // Errors not on their own rows are summed on the エラー ファイル名 row.
        UiRun.Field<CheckBox>(oForm, "cxErrorEach").Checked = false;
        Assert.Equal(saType.Skip(4).Take(15).Concat(saType.Skip(26)), SummaryRows(oForm));
      });
    }

    [Fact]
    public void SummaryModeShowsTheRowsOfTheWatchedItems()
    {
      // Summary mode with file create, delete, rename and security watched.
      Watch("TestSum", new[] { "+e", "-i", "BA90" }, (oForm, sDir) =>
      {
        Assert.Equal(new[] { "作成", "削除", "名前変更", "変更", "- 合計 -" }, SummaryRows(oForm).Take(5));
      });
    }

    [Fact]
    public void ARegexKeepsOnlyTheMatchingNames()
    {
      // 対象|除外: names ending in .txt, less those starting with x.
      Watch("TestRegex", new[] { "-r", @"\.txt$|^x" }, (oForm, sDir) =>
      {
        File.WriteAllText(Path.Combine(sDir, "b.log"), "b");
        File.WriteAllText(Path.Combine(sDir, "x.txt"), "x");
        File.WriteAllText(Path.Combine(sDir, "a.txt"), "a");
        Assert.True(UiRun.Pump(() => Log(oForm).Text.Contains("<a.txt>")), Log(oForm).Text);
        Assert.DoesNotContain("b.log", Log(oForm).Text);
        Assert.DoesNotContain("x.txt", Log(oForm).Text);
      });
    }

    // Clicks an item of the log justify menu, built afresh as each opening of the menu builds it.
    static void ClickJustify(frWatchFile oForm, string sText)
    {
      var oMenu = new ContextMenuStrip();
      typeof(frWatchFile).GetMethod("AddMenuSettingsDetail", cbAny).Invoke(oForm, new object[] { oMenu });
      var oItem = All(oMenu.Items).First(o => o.Text.StartsWith(sText));
      typeof(frWatchFile).GetMethod("LogJustifyItemClicked", cbAny).Invoke(oForm, new object[] { oItem.OwnerItem, new ToolStripItemClickedEventArgs(oItem) });
    }

    static IEnumerable<ToolStripItem> All(ToolStripItemCollection oaItem)
    {
      foreach (ToolStripItem o in oaItem)
      {
        yield return o;
        if (o is ToolStripMenuItem) foreach (var oSub in All(((ToolStripMenuItem)o).DropDownItems)) yield return oSub;
      }
    }

    [Fact]
    public void JustifyOffAfterJustifyEverywhereRecordsThePlainLine()
    {
      string sRec = Path.Combine(Path.GetTempPath(), "TestJustify-" + Guid.NewGuid().ToString("N") + ".log");
      try
      {
        Watch("TestJustify", new[] { "-lf", sRec, "-af" }, (oForm, sDir) =>
        {
          ClickJustify(oForm, "記録表示以外でも揃える");
          ClickJustify(oForm, "揃えない");
          File.WriteAllText(Path.Combine(sDir, "j.txt"), "j");
          Assert.True(UiRun.Pump(() => Log(oForm).Text.Contains("ファイル作成 <j.txt>")), Log(oForm).Text);
        });
        Assert.Contains("ファイル作成 <j.txt>", File.ReadAllText(sRec));
      }
      finally { File.Delete(sRec); File.Delete(Path.ChangeExtension(sRec, null) + "S.log"); }
    }

    [Fact]
    public void AnOverflowFromAWatcherThreadLeavesTheQueueFreeForTheWindow()
    {
      // A log buffer of one item, paused: a second item from another thread, as from a watcher,
      // overflows it and shows the limit message, while the window can still log.
      Watch("TestOverflow", new string[0], (oForm, sDir) =>
      {
        typeof(frWatchFile).GetField("nLogQueueSize", cbAny).SetValue(oForm, 1);
        typeof(frWatchFile).GetField("bLogPause", cbAny).SetValue(oForm, true);
        var oLogInfo = typeof(frWatchFile).GetMethod("LogInfo", cbAny);
        oLogInfo.Invoke(oForm, new object[] { "a" });
        var oThread = new System.Threading.Thread(() => oLogInfo.Invoke(oForm, new object[] { "b" }));
        oThread.Start();
        oThread.Join(1000);
        oLogInfo.Invoke(oForm, new object[] { "c" });
        Assert.True(UiRun.Pump(() => Log(oForm).Text.Contains("記録バッファー使用数が 1 件を超えました。")), Log(oForm).Text);
      });
    }
  }
}
