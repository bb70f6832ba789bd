/*
 * Checks how the window handles commands from another instance: WM_APP and WM_COPYDATA messages
 * fed straight to ExecuteWinCmd, the -go and menu paths that start watching or the quit timer, and
 * parsing of the -sw argument into Program.CWinCmd. Run gives each test its own -id, INI and
 * folder and restores CMy.Process around the run. sParseSw resets the static CWinCmd fields before
 * each parse, because GetArgument fills them in place and a value left by an earlier parse could
 * otherwise pass the next assertion.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace WatchFile.Tests
{
  public class WinCmdTests
  {
    /// <summary>Starts the window with its own -id and a fresh folder, and removes both afterwards.</summary>
    static void Run(string sId, string[] saMore, Action<frWatchFile, string> act)
    {
      string sIni = UiRun.Ini(sId);
      string sDir = Path.Combine(Path.GetTempPath(), sId);
      File.Delete(sIni);
      Directory.CreateDirectory(sDir);
      // closing the window disposes CMy.Process (one window per process): other starts need it back
      Action NewProcess = () => typeof(CMy).GetField("Process", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, System.Diagnostics.Process.GetCurrentProcess());
      NewProcess();
      // The -id and -p pair fills the first four slots and the extra arguments follow, so -go
      // becomes the fifth.
      var saArgs = new string[] { "-id", sId, "-p", sDir };
      Array.Resize(ref saArgs, 4 + saMore.Length);
      saMore.CopyTo(saArgs, 4);
      try { UiRun.Main(saArgs, oForm => act(oForm, sDir), 60000); }
      finally { NewProcess(); File.Delete(sIni); Directory.Delete(sDir, true); }
    }

    /// <summary>
    /// Reads the private bWatching flag, so the tests see the watch state without clicking.
    /// </summary>
    static bool bWatching(frWatchFile oForm) => UiRun.Field<bool>(oForm, "bWatching");

    [Fact]
    public void WmAppWatchStartsWatching()
    {
      Run("TestWmApp", new string[0], (oForm, sDir) =>
      {
        Assert.False(bWatching(oForm));
        // as Program.sSendWinCmd sends "-sw Watch,1"
        var m = Message.Create(oForm.Handle, frWatchFile.WM_APP, (IntPtr)(int)EWinCmd.Watch, (IntPtr)1);
        Assert.Equal(EStatus.Done, oForm.ExecuteWinCmd(ref m));
        Assert.True(bWatching(oForm));
        // already watching: nothing to change
        Assert.Equal(EStatus.Condition, oForm.ExecuteWinCmd(ref m));
      });
    }

    [Fact]
    public void WmCopyDataWritesTheLineToTheLog()
    {
      Run("TestCopyData", new string[0], (oForm, sDir) =>
      {
        // cbData 22 matches the 11 characters of the text at two bytes each.
        var oCds = new Program.COPYDATASTRUCT { dwData = IntPtr.Zero, cbData = 22, lpData = "Copied line" };
        // The struct is copied to unmanaged memory so LParam points at it as in a real
        // WM_COPYDATA; DestroyStructure frees the string it holds before FreeHGlobal frees the
        // block.
        IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(oCds));
        try
        {
          Marshal.StructureToPtr(oCds, p, false);
          var m = Message.Create(oForm.Handle, frWatchFile.WM_COPYDATA, IntPtr.Zero, p);
          Assert.Equal(EStatus.Done, oForm.ExecuteWinCmd(ref m));
        }
        finally { Marshal.DestroyStructure(p, typeof(Program.COPYDATASTRUCT)); Marshal.FreeHGlobal(p); }
        var rtLog = UiRun.Field<RichTextBox>(oForm, "rtLog");
        Assert.True(UiRun.Pump(() => rtLog.Text.Contains("Copied line")), rtLog.Text);
      });
    }

    [Fact]
    public void GoWithPathWatchesAtOnce()
    {
      Run("TestGo", new[] { "-go" }, (oForm, sDir) =>
      {
        Assert.True(UiRun.Pump(() => bWatching(oForm)));
        Assert.Equal(sDir, UiRun.Field<ComboBox>(oForm, "cmPath").Text);
      });
    }

    /// <summary>
    /// GetMethod throws if the name is overloaded, so only single private methods can be called
    /// this way.
    /// </summary>
    static object Call(object o, string sName, params object[] oaArgs) => o.GetType().GetMethod(sName, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, oaArgs);

    [Fact]
    public void QuitTimeFromTheMenuStartsTheTimer()
    {
      Run("TestQuitMenu", new string[0], (oForm, sDir) =>
      {
        // a second thread types into the menu's input dialog and presses OK, then closes any box left open
        bool bDone = false;
        // The menu click blocks in a modal dialog, so the answer has to come from this helper
        // thread and run on the UI thread through BeginInvoke.
        var oThread = new System.Threading.Thread(() =>
        {
          for (int n = 0; !bDone; n++)
          {
            System.Threading.Thread.Sleep(300);
            if (bDone) break;
            // k keeps this pass's number for the queued call; only the first pass types +1h and
            // presses OK.
            int k = n;
            oForm.BeginInvoke((Action)(() =>
            {
              if (bDone) return;
              var fm = UiRun.Field<Form>(oForm, "oFmInputString");
              if (k == 0) { UiRun.Field<TextBox>(fm, "tbFrom").Text = "+1h"; Call(fm, "btOk_Click", null, EventArgs.Empty); }
              else foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).DefaultIfEmpty(fm).ToArray()) f.Close();
            }));
          }
        });
        oThread.Start();
        Call(oForm, "oCtMenu_ItemClicked", null, new ToolStripItemClickedEventArgs(new ToolStripMenuItem("日時を設定する")));
        // Stops the helper once the click has returned; queued calls check bDone too and then do
        // nothing.
        bDone = true;
        oThread.Join();
        Assert.True(UiRun.Field<Timer>(oForm, "tmQuit").Enabled);
      });
    }

    /// <summary>GetArgument as Main calls it, before any window.</summary>
    static string sParseSw(string sValue)
    {
      // GetArgument reads Program.sArgs, so the -sw value is put there alone.
      Program.sArgs = new[] { "-sw", sValue };
      Program.CWinCmd.Command = -1; Program.CWinCmd.Log = null; Program.CWinCmd.Opt = Program.CWinCmd.Pid = 0;
      bool bInit = false, bHelp = false;
      string sId = null, sErr;
      frWatchFile.GetArgument(null, ref bInit, ref sId, ref bHelp, out sErr);
      return sErr;
    }

    [Fact]
    public void SwParsesCommandOptAndPid()
    {
      try
      {
        // Lower-case watch is accepted, with opt 1 and pid 4321.
        Assert.Null(sParseSw("watch,1,4321"));
        Assert.Equal((int)EWinCmd.Watch, Program.CWinCmd.Command);
        Assert.Equal(1, Program.CWinCmd.Opt);
        Assert.Equal(4321, Program.CWinCmd.Pid);

        // Text between bars may hold commas.
        Assert.Null(sParseSw("WatchLog,|a,b|,0,4321"));
        Assert.Equal((int)EWinCmd.Log, Program.CWinCmd.Command);
        Assert.Equal("a,b", Program.CWinCmd.Log);
        Assert.Equal(4321, Program.CWinCmd.Pid);

        // A numeric command is accepted, and slashes can delimit the text as bars do.
        Assert.Null(sParseSw("17,/text/"));
        Assert.Equal("text", Program.CWinCmd.Log);

        Assert.NotNull(sParseSw("WatchLog,|text|,1"));   // Log takes opt 0 only
        // Rejected: opt 3, command 18 and a fourth field.
        Assert.NotNull(sParseSw("Watch,3"));
        Assert.NotNull(sParseSw("18"));
        Assert.NotNull(sParseSw("Watch,1,2,3"));
      }
      finally
      {
        Program.sArgs = new string[0];
        Program.CWinCmd.Command = -1; Program.CWinCmd.Log = null; Program.CWinCmd.Opt = Program.CWinCmd.Pid = 0;
      }
    }
  }
}
