/*
 * Runs the program with options that run a command or send mail when the watched folder changes,
 * and checks what reaches the command or a local SMTP server. Smtp starts a Python server on a
 * loopback port and gathers its printed lines, which the tests search as plain text. Run wraps
 * UiRun.Main with a timer that closes any message box and returns its text, so a null result means
 * no box appeared. The last tests create fmMail through the form's own factory methods and drive
 * the modal dialog from Application.Idle.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace WatchFile.Tests
{
  public class NotifyTests
  {
    // Debian's aiosmtpd on a free loopback port; each mail received is printed as RCPT/SUBJECT/BODY lines, then END.
    const string csSmtp = @"
import sys, email, email.policy
from aiosmtpd.controller import Controller
class H:
    async def handle_DATA(self, server, session, env):
        m = email.message_from_bytes(env.content, policy=email.policy.default)
        print('RCPT ' + ' '.join(env.rcpt_tos))
        print('SUBJECT ' + str(m['subject']))
        print('BODY ' + m.get_body(('plain',)).get_content().replace('\r\n', '|'))
        print('END', flush=True)
        return '250 OK'
c = Controller(H(), hostname='127.0.0.1', port=int(sys.argv[1]))
c.start()
print('READY', flush=True)
sys.stdin.read()
";

    sealed class Smtp : IDisposable
    {
      /// <summary>
      /// Found by binding a listener to port 0, reading the port the system assigned, and releasing
      /// it for the server to bind.
      /// </summary>
      internal int nPort;
      readonly Process oProc;
      readonly StringBuilder sb = new StringBuilder();
      internal Smtp()
      {
        var oListener = new TcpListener(IPAddress.Loopback, 0);
        oListener.Start();
        nPort = ((IPEndPoint)oListener.LocalEndpoint).Port;
        oListener.Stop();
        // The script goes inline through -c with its double quotes escaped, and the port follows
        // as sys.argv[1].
        var oInfo = new ProcessStartInfo("/usr/bin/python3", "-c \"" + csSmtp.Replace("\"", "\\\"") + "\" " + nPort)
          { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true };
        oProc = Process.Start(oInfo);
        // Output arrives on another thread, so appends and the Text getter share a lock on sb;
        // each line is stored with a trailing '\n'.
        oProc.OutputDataReceived += (s, e) => { lock (sb) sb.Append(e.Data).Append('\n'); };
        oProc.BeginOutputReadLine();
        // The constructor returns only after READY, so the port is already listening when a test
        // passes it on.
        Assert.True(SpinWait.SpinUntil(() => Text.Contains("READY"), 20000), "the SMTP server did not start");
      }
      internal string Text { get { lock (sb) return sb.ToString(); } }
      /// <summary>
      /// The script blocks reading stdin until it ends, so the process is killed instead of waiting
      /// for it to exit.
      /// </summary>
      public void Dispose() { oProc.Kill(); oProc.WaitForExit(5000); oProc.Dispose(); }
    }

    // Runs the program; a message box that stops the window is closed from another thread and its text returned.
    static string Run(string[] saArgs, Action<frWatchFile> act)
    {
      string sBox = null;
      // The timer first fires after 3 s, then every second, on a pool thread. BeginInvoke reads
      // msgbox_text and closes the box on its own UI thread. The using disposes the timer once
      // Main returns.
      using (new System.Threading.Timer(_ =>
      {
        try
        {
          foreach (Form oBox in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
            oBox.BeginInvoke((Action)(() => { sBox = UiRun.Field<string>(oBox, "msgbox_text"); oBox.Close(); }));
        }
        catch (InvalidOperationException) { }
      }, null, 3000, 1000))
        UiRun.Main(saArgs, act);
      return sBox;
    }

    static object Call(object o, string sName, params object[] oaArg)
    {
      // Looks up a private instance method by name only, so the argument types are not used to
      // pick an overload.
      return o.GetType().GetMethod(sName, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, oaArg);
    }


    static string Dir(string sId)
    {
      string sDir = Path.Combine(Path.GetTempPath(), sId);
      // An earlier run's folder is removed so the watch starts empty; files are written to the w
      // subfolder.
      if (Directory.Exists(sDir)) Directory.Delete(sDir, true);
      Directory.CreateDirectory(Path.Combine(sDir, "w"));
      File.Delete(UiRun.Ini(sId));
      return sDir;
    }

    [Fact]
    public void CommandGetsItsArgumentsAsWritten()
    {
      string sDir = Dir("TestCmd");
      string sOut = Path.Combine(sDir, "args.txt"), sScript = Path.Combine(sDir, "args.sh");
      // The script writes each argument it receives on its own line in brackets, so the file shows
      // exactly where one argument ends and the next begins.
      File.WriteAllText(sScript, "#!/bin/sh\nfor a in \"$@\"; do echo \"[$a]\"; done >> " + sOut + "\n");
      Process.Start("chmod", "+x " + sScript).WaitForExit();
      string sWatch = Path.Combine(sDir, "w");
      // The expected file below traces the four arguments: $Rel$ gives a.txt, the quoted "x y"
      // stays one argument, $Abs$ gives the full path, and $PID$ gives this test process's id,
      // since the program runs in-process.
      Assert.Null(Run(new[] { "-id", "TestCmd", "-p", sWatch, "-ex", sScript, "-ea", "$Rel$ \"x y\" $Abs$ $PID$" }, oForm =>
      {
        Call(oForm, "btWatch_Click", null, EventArgs.Empty);
        File.WriteAllText(Path.Combine(sWatch, "a.txt"), "a");
        // Waits until at least two lines exist; the sleep gives the script time to write the rest.
        UiRun.Pump(() => File.Exists(sOut) && File.ReadAllText(sOut).Contains("]\n["), 15000);
        Thread.Sleep(500);
        Call(oForm, "btWatch_Click", null, EventArgs.Empty);
      }));
      File.Delete(UiRun.Ini("TestCmd"));
      Assert.Equal("[a.txt]\n[x y]\n[" + Path.Combine(sWatch, "a.txt") + "]\n[" + Process.GetCurrentProcess().Id + "]\n", File.ReadAllText(sOut));
    }

    [Fact]
    public void CommandIsFoundByNameThroughPath()
    {
      var oSearch = typeof(frWatchFile).GetMethod("SearchExeFile", BindingFlags.NonPublic | BindingFlags.Static);
      // An absolute path comes back unchanged, while a bare name must resolve to a file that
      // exists.
      Assert.Equal("/bin/sh", oSearch.Invoke(null, new object[] { "/bin/sh", null, null }));
      Assert.True(File.Exists((string)oSearch.Invoke(null, new object[] { "sh", null, null })));
    }

    [Fact]
    public void TwoChangesWithinTheDelayMakeOneMail()
    {
      string sWatch = Path.Combine(Dir("TestMail"), "w");
      using (var oSmtp = new Smtp())
      {
        Assert.Null(Run(new[] { "-id", "TestMail", "-p", sWatch, "-sm", "-mt", "to@example.com", "-mf", "from@example.com",
          "-ms", "127.0.0.1", "-pt", oSmtp.nPort.ToString(), "+ss", "-an", "-mc", "5000,2" }, oForm =>
        {
          Call(oForm, "btWatch_Click", null, EventArgs.Empty);
          File.WriteAllText(Path.Combine(sWatch, "one.txt"), "1");
          // The second file is written 300 ms after the first.
          Thread.Sleep(300);
          File.WriteAllText(Path.Combine(sWatch, "two.txt"), "2");
          UiRun.Pump(() => oSmtp.Text.Contains("END"), 20000);
          // A condition that is never true just pumps messages for a second, leaving time for any
          // second mail to arrive before the watch stops.
          UiRun.Pump(() => false, 1000);
          Call(oForm, "btWatch_Click", null, EventArgs.Empty);
        }));
        File.Delete(UiRun.Ini("TestMail"));
        string sMail = oSmtp.Text;
        // Splitting on END gives one piece per mail, and exactly one piece may hold a RCPT line.
        Assert.Single(sMail.Split(new[] { "END" }, StringSplitOptions.None), s => s.Contains("RCPT"));
        Assert.Contains("RCPT to@example.com\n", sMail);
        Assert.Contains("SUBJECT TestMail: 変化を検出しました\n", sMail);
        Assert.Contains("<one.txt>", sMail);
        Assert.Contains("<two.txt>", sMail);
      }
    }

    [Fact]
    public void ErrorMailGoesToTheErrorRecipients()
    {
      string sWatch = Path.Combine(Dir("TestErr"), "w");
      using (var oSmtp = new Smtp())
      {
        Assert.Null(Run(new[] { "-id", "TestErr", "-p", sWatch, "-sm", "-mt", "to@example.com", "-mf", "from@example.com",
          "-ms", "127.0.0.1", "-pt", oSmtp.nPort.ToString(), "+ss", "-an" }, oForm =>
        {
          // Error mail is switched on and given its own recipient through reflection, so the RCPT
          // line shows which recipient list was used.
          typeof(frWatchFile).GetField("bMailError", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(oForm, true);
          var oMailError = UiRun.Field<object>(oForm, "oMailError");
          oMailError.GetType().GetField("sTo", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(oMailError, "err@example.com");
          Call(oForm, "btWatch_Click", null, EventArgs.Empty);
          // LogError is called directly with a message to trigger the error mail.
          Call(oForm, "LogError", "Test error");
          UiRun.Pump(() => oSmtp.Text.Contains("END"), 20000);
          UiRun.Pump(() => false, 1000);
          Call(oForm, "btWatch_Click", null, EventArgs.Empty);
        }));
        File.Delete(UiRun.Ini("TestErr"));
        Assert.Contains("RCPT err@example.com\n", oSmtp.Text);
        Assert.Contains("SUBJECT TestErr: エラーを検出しました\n", oSmtp.Text);
      }
    }

    [Fact]
    public void ShiftPutsEveryEnvironmentVariableIntoTheMailBody()
    {
      string sBody = null;
      File.Delete(UiRun.Ini("TestEnvAll"));
      Run(new[] { "-id", "TestEnvAll" }, oForm =>
      {
        // The new mail form is stored in the oFmMail field before the menu is built.
        var oFmMail = (Form)Call(oForm, "oNewFmMail", new System.Drawing.Size(0, 0), new System.Drawing.Point(0, 0));
        typeof(frWatchFile).GetField("oFmMail", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(oForm, oFmMail);
        var rtBody = UiRun.Field<RichTextBox>(oFmMail, "rtBody");
        var oMenu = UiRun.Field<ContextMenuStrip>(oFmMail, "ctMenu");
        // TextBoxMenuOpening fills the dialog's menu for rtBody, adding the variable items
        // searched for next.
        Call(oForm, "TextBoxMenuOpening", oMenu, new System.ComponentModel.CancelEventArgs(), rtBody);
        var oEnv = oMenu.Items.OfType<ToolStripMenuItem>().First(o => o.Text.StartsWith("環境変数記入"));
        // Shift held as the X11 keyboard of Mono's Windows Forms records it.
        var oKb = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetField("Keyboard", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        var baKeys = UiRun.Field<byte[]>(oKb, "key_state_table");
        // A set high bit, 0x80, marks the key as held down.
        baKeys[(int)Keys.ShiftKey] = 0x80;
        try { Call(oForm, "VariableItemClicked", oEnv, new ToolStripItemClickedEventArgs(oEnv.DropDownItems.Cast<ToolStripItem>().First(o => o.Text.StartsWith("変数名: 変数")))); }
        finally { baKeys[(int)Keys.ShiftKey] = 0; }
        sBody = rtBody.Text;
        oFmMail.Dispose();
      });
      File.Delete(UiRun.Ini("TestEnvAll"));
      // Each environment variable must appear in the body as its name followed by ": %NAME%".
      foreach (string sKey in Environment.GetEnvironmentVariables().Keys)
        Assert.Contains(sKey + ": %" + sKey + "%", sBody);
    }

    // Shows the dialog as its callers do, lets act work on it once it is up, and closes it if act did not.
    static void ShowDialog(fmMail oFm, fmMail.CMail oMail, Action act)
    {
      EventHandler oIdle = null;
      // The handler waits until the dialog is visible, then removes itself so act runs once, and
      // closes the dialog if it is still open afterwards.
      oIdle = (s, e) => { if (!oFm.Visible) return; Application.Idle -= oIdle; act(); if (oFm.Visible) oFm.Close(); };
      Application.Idle += oIdle;
      oFm.ShowDialog(null, "Test", "Test", oMail);
    }

    [Fact]
    public void OkOnTheCompactHeaderKeepsTheHeader()
    {
      var oMail = new fmMail.CMail { sFrom = "from@example.com", sTo = "to@example.com", sSubject = "s", sBody = "b" };
      File.Delete(UiRun.Ini("TestCompact"));
      Run(new[] { "-id", "TestCompact" }, oForm =>
      {
        var oFm = (fmMail)Call(oForm, "oNewFmMail", new System.Drawing.Size(0, 0), new System.Drawing.Point(0, 0));
        // ReadOnly and bSimpleHeader are set before showing, so pressing OK must leave the mail's
        // From, To and Subject as they were.
        oFm.ReadOnly = true; oFm.bSimpleHeader = true;
        ShowDialog(oFm, oMail, () => UiRun.Field<Button>(oFm, "btOk").PerformClick());
        oFm.Dispose();
      });
      File.Delete(UiRun.Ini("TestCompact"));
      Assert.Equal("from@example.com", oMail.sFrom);
      Assert.Equal("to@example.com", oMail.sTo);
      Assert.Equal("s", oMail.sSubject);
    }

    [Fact]
    public void TheInputBoxTakesNoRoomForAnEarlierInfo()
    {
      // nGap starts at -1, so if act never runs, the assertion compares nButtonSp (0) with -1 and
      // fails.
      int nGap = -1, nButtonSp = 0;
      File.Delete(UiRun.Ini("TestInfo"));
      Run(new[] { "-id", "TestInfo" }, oForm =>
      {
        var oFm = (fmMail)Call(oForm, "oNewInputString");
        // The same dialog is shown first with a four-line sInfo and closed, then shown without
        // one. The gap from tbFrom's bottom to btOk's top must equal nButtonSp, so no room is kept
        // for the earlier info.
        ShowDialog(oFm, new fmMail.CMail { sFrom = "a", sInfo = "1\r\n2\r\n3\r\n4" }, () => { });
        ShowDialog(oFm, new fmMail.CMail { sFrom = "b" }, () =>
        {
          nGap = UiRun.Field<Button>(oFm, "btOk").Top - UiRun.Field<TextBox>(oFm, "tbFrom").Bottom;
          nButtonSp = UiRun.Field<int>(oFm, "nButtonSp");
        });
        oFm.Dispose();
      });
      File.Delete(UiRun.Ini("TestInfo"));
      Assert.Equal(nButtonSp, nGap);
    }
  }
}
