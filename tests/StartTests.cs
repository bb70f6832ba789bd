/*
 * Starts the program with a fresh -id and no INI, waits in the callback until the on-screen log
 * shows the start entry, then checks that entry and the summary pane's default width after the
 * window has closed.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace WatchFile.Tests
{
  public class StartTests
  {
    [Fact]
    public void MainShowsTheWindowAndLogsTheStart()
    {
      string sLog = null;
      int nSummaryWidth = -1;
      string sIni = UiRun.Ini("TestStart");
      File.Delete(sIni);
      try
      {
        UiRun.Main(new[] { "-id", "TestStart" }, oForm =>
        {
          var rtLog = UiRun.Field<RichTextBox>(oForm, "rtLog");
          UiRun.Pump(() => rtLog.Text.Contains("起動"));
          sLog = rtLog.Text;
          nSummaryWidth = UiRun.Field<SplitContainer>(oForm, "oSplitContainer").Panel2.Width;
        });
      }
      finally { File.Delete(sIni); }
      Assert.Contains("起動", sLog);
      // With no INI the summary pane keeps the designer's split: 337 of 537, less the 4-pixel splitter.
      Assert.Equal(537 - 337 - 4, nSummaryWidth);
    }
  }
}
