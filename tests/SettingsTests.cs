/*
 * Drives the whole program through UiRun to check that settings survive a restart through the
 * per-id INI file, that bad INI entries ask before falling back, and that the record file gets its
 * lines. Each test uses its own -id, so its INI, found by UiRun.Ini, is deleted before and after
 * and is never shared with another test. Tests that must see message boxes run Main on their own
 * STA thread through MainAnswering, whose idle handler answers each box and closes the main
 * window. The others pass a callback that UiRun.Main runs against the live form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace WatchFile.Tests
{
  public class SettingsTests
  {
    /// <summary>
    /// Gives a test an empty folder under the temp path: a folder left by an earlier run is deleted
    /// with its contents first, so files created in it are the only ones the watcher sees.
    /// </summary>
    static string sNewDir(string sName)
    {
      string sDir = Path.Combine(Path.GetTempPath(), sName);
      if (Directory.Exists(sDir)) Directory.Delete(sDir, true);
      Directory.CreateDirectory(sDir);
      return sDir;
    }

    [Fact]
    public void RecordFileGetsALineForEachChangeAndTheSummaryFileItsStartAndEnd()
    {
      string sWatch = sNewDir("TestRecWatch"), sRec = sNewDir("TestRec");
      File.Delete(UiRun.Ini("TestRec"));
      try
      {
        UiRun.Main(new[] { "-id", "TestRec", "-p", sWatch, "-go" }, oForm =>
        {
          // $User$ in the name is expected to become Environment.UserName, and the summary file
          // takes the same name with S before .log, as the reads after Main check.
          UiRun.Field<TextBox>(oForm, "tbLogFile").Text = Path.Combine(sRec, "r_$User$.log");
          UiRun.Field<CheckBox>(oForm, "cxLogFile").Checked = true;
          // The file is written only after recording is on, so its creation entry must land in the
          // record file.
          File.WriteAllText(Path.Combine(sWatch, "a.txt"), "x");
          var rtLog = UiRun.Field<RichTextBox>(oForm, "rtLog");
          // Waiting for the entry in the on-screen log makes sure it was handled before recording
          // is switched off, which is what writes the end entry to both files.
          Assert.True(UiRun.Pump(() => rtLog.Text.Contains("ファイル作成")));
          UiRun.Field<CheckBox>(oForm, "cxLogFile").Checked = false;
        });
        string sLog = File.ReadAllText(Path.Combine(sRec, "r_" + Environment.UserName + ".log"));
        string sSum = File.ReadAllText(Path.Combine(sRec, "r_" + Environment.UserName + "S.log"));
        // Each record line starts with a month/day and a millisecond time, then the event and the
        // file name in angle brackets.
        Assert.Matches(@"\d\d/\d\d \d\d:\d\d:\d\d\.\d\d\d ファイル作成 <a\.txt>", sLog);
        Assert.Contains("ファイル記録終了", sLog);
        Assert.Contains("ファイル記録開始", sSum);
        Assert.Contains("ファイル記録終了", sSum);
      }
      finally { File.Delete(UiRun.Ini("TestRec")); }
    }

    [Fact]
    public void SettingsWrittenAtCloseComeBackAtTheNextStartUnlessInit()
    {
      string sWatch = sNewDir("TestIniWatch");
      File.Delete(UiRun.Ini("TestIni"));
      try
      {
        // The first start has no INI; the values set here are saved when the callback returns and
        // the window closes.
        UiRun.Main(new[] { "-id", "TestIni" }, oForm =>
        {
          UiRun.Field<ComboBox>(oForm, "cmPath").Text = sWatch;
          UiRun.Field<TextBox>(oForm, "tbName").Text = "*.txt";
          UiRun.Field<CheckBox>(oForm, "cxVertical").Checked = true;
        });
        // The name pattern is kept last, after three flags, with no quoting.
        Assert.Contains("File=False,False,True,*.txt", File.ReadAllLines(UiRun.Ini("TestIni")));
        string sPath = null, sName = null; bool bVertical = false;
        UiRun.Main(new[] { "-id", "TestIni" }, oForm =>
        {
          sPath = UiRun.Field<ComboBox>(oForm, "cmPath").Text;
          sName = UiRun.Field<TextBox>(oForm, "tbName").Text;
          bVertical = UiRun.Field<CheckBox>(oForm, "cxVertical").Checked;
        });
        Assert.Equal(new object[] { sWatch, "*.txt", true }, new object[] { sPath, sName, bVertical });
        // -init makes the start ignore the saved values, so the name and check box come back empty
        // and unchecked.
        UiRun.Main(new[] { "-id", "TestIni", "-init" }, oForm =>
        {
          sName = UiRun.Field<TextBox>(oForm, "tbName").Text;
          bVertical = UiRun.Field<CheckBox>(oForm, "cxVertical").Checked;
        });
        Assert.Equal(new object[] { "", false }, new object[] { sName, bVertical });
      }
      finally { File.Delete(UiRun.Ini("TestIni")); }
    }

    /// <summary>
    /// Runs Program.Main, answers each message box with eAnswer and closes the main window once shown;
    /// returns the texts of the boxes (Mono's MessageBoxForm keeps its text in msgbox_text).
    /// </summary>
    static List<string> MainAnswering(string[] saArgs, DialogResult eAnswer, out bool bShown)
    {
      var lsAsked = new List<string>();
      // Forms already handled, so a box still open at the next idle is neither answered nor
      // counted twice.
      var hsDone = new HashSet<Form>();
      bool bWin = false;
      Exception oErr = null;
      var oThread = new Thread(() =>
      {
        EventHandler oIdle = (s, e) =>
        {
          foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
          {
            // Forms not yet visible are skipped until a later idle; closing the main window as
            // soon as it shows ends Main's message loop.
            if (!f.Visible || !hsDone.Add(f)) continue;
            if (f is frWatchFile) { bWin = true; f.Close(); continue; }
            var fi = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            lsAsked.Add(fi == null ? f.Text : (string)fi.GetValue(f));
            // Setting DialogResult on a modal box closes it with that answer.
            f.DialogResult = eAnswer;
          }
        };
        Application.Idle += oIdle;
        // The exception is kept and rethrown on the test thread, where xUnit can report it.
        try { UiRun.StartMain(saArgs); }
        catch (Exception ex) { oErr = ex; }
        Application.Idle -= oIdle;
      });
      // WinForms windows and message boxes need a single-threaded apartment.
      oThread.SetApartmentState(ApartmentState.STA);
      oThread.Start();
      if (!oThread.Join(90000)) throw new TimeoutException("the program did not end");
      if (oErr != null) throw new Exception("failed in the program's thread", oErr);
      bShown = bWin;
      return lsAsked;
    }

    [Fact]
    public void BadCmdRunAndAdjustIntervalAskToGoOnWithTheDefault()
    {
      string sFile = UiRun.Ini("TestBad");
      Directory.CreateDirectory(Path.GetDirectoryName(sFile));
      // CmdRun and AdjustInterval get values the program rejects; answering Yes to both questions
      // lets it start with defaults, and the INI written at close then holds CmdRun=Caught.
      File.WriteAllLines(sFile, new[] { "[AppName]", "CmdRun=Bogus", "[Summary]", "AdjustInterval=True" });
      try
      {
        bool bShown;
        var lsAsked = MainAnswering(new[] { "-id", "TestBad" }, DialogResult.Yes, out bShown);
        // The AppName question is expected first, then the Summary one.
        Assert.Equal(2, lsAsked.Count);
        Assert.Contains("[AppName] CmdRun の記述は不正です", lsAsked[0]);
        Assert.Contains("[Summary] AdjustInterval の記述は不正です", lsAsked[1]);
        Assert.True(bShown);
        Assert.Contains("CmdRun=Caught", File.ReadAllLines(sFile));
      }
      finally { File.Delete(sFile); }
    }

    [Fact]
    public void AFullHistoryIsReadWithoutAsking()
    {
      string sFile = UiRun.Ini("TestHist");
      Directory.CreateDirectory(Path.GetDirectoryName(sFile));
      // A History count of 100 with exactly 100 Hist lines, numbered 000 to 099; any question
      // would show up in the returned list, so an empty list proves no box was shown.
      File.WriteAllLines(sFile, new[] { "[AppName]", "History=100,False,Checked,Name" }
        .Concat(Enumerable.Range(0, 100).Select(i => "Hist" + i.ToString("000") + "=0|3FFF|/tmp/TestHist" + i + "|False|")));
      try
      {
        bool bShown;
        Assert.Empty(MainAnswering(new[] { "-id", "TestHist" }, DialogResult.No, out bShown));
        Assert.True(bShown);
      }
      finally { File.Delete(sFile); }
    }

    [Fact]
    public void ANameWithACommaComesBackAtTheNextStart()
    {
      File.Delete(UiRun.Ini("TestComma"));
      try
      {
        // The comma name given with -n is saved at close; the second start must read it back
        // whole, with no question, and save it unchanged.
        UiRun.Main(new[] { "-id", "TestComma", "-n", "a,b.txt" }, oForm => { });
        bool bShown;
        Assert.Empty(MainAnswering(new[] { "-id", "TestComma" }, DialogResult.No, out bShown));
        Assert.Contains("File=False,False,True,a,b.txt", File.ReadAllLines(UiRun.Ini("TestComma")));
      }
      finally { File.Delete(UiRun.Ini("TestComma")); }
    }
  }
}
