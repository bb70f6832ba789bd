using Xunit;

namespace WatchFile.Tests
{
  public class StartTests
  {
    [Fact]
    public void MainShowsTheWindowAndLogsTheStart()
    {
      string sLog = null;
      UiRun.Main(new string[0], oForm =>
      {
        var rtLog = UiRun.Field<System.Windows.Forms.RichTextBox>(oForm, "rtLog");
        UiRun.Pump(() => rtLog.Text.Contains("起動"));
        sLog = rtLog.Text;
      });
      Assert.Contains("起動", sLog);
    }
  }
}
