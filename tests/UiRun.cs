using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using WatchFile;

namespace WatchFile.Tests
{
  /// <summary>
  /// Runs the program on its own STA thread, as Main starts it, and hands the shown main window to a test.
  /// </summary>
  internal static class UiRun
  {
    internal static void Main(string[] saArgs, Action<frWatchFile> act, int nTimeoutMs = 90000)
    {
      Exception oErr = null;
      bool bActed = false;
      var oThread = new Thread(() =>
      {
        EventHandler oIdle = null;
        oIdle = (s, e) =>
        {
          var oForm = Application.OpenForms.OfType<frWatchFile>().FirstOrDefault();
          if (oForm == null || !oForm.Visible) return;
          Application.Idle -= oIdle;
          try { act(oForm); bActed = true; }
          catch (Exception ex) { oErr = ex; }
          if (!oForm.IsDisposed) oForm.Close();
        };
        Application.Idle += oIdle;
        try { StartMain(saArgs); }
        catch (Exception ex) { oErr = oErr ?? ex; }
        Application.Idle -= oIdle;
      });
      oThread.SetApartmentState(ApartmentState.STA);
      oThread.Start();
      if (!oThread.Join(nTimeoutMs)) throw new TimeoutException("the program did not end");
      if (oErr != null) throw new Exception("failed in the program's thread", oErr);
      if (!bActed) throw new Exception("the main window was not shown");
    }

    /// <summary>
    /// Program.Main, as a new process would start it: the window disposes CMy.Process when it closes.
    /// </summary>
    internal static void StartMain(string[] saArgs)
    {
      typeof(CMy).GetField("Process", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, System.Diagnostics.Process.GetCurrentProcess());
      typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { saArgs });
    }

    /// <summary>The INI file that the program keeps for the id.</summary>
    internal static string Ini(string sId)
    {
      return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), CMy.Product, sId + ".ini");
    }

    /// <summary>A field of the form (or of any object), read by name.</summary>
    internal static T Field<T>(object o, string sName)
    {
      return (T)o.GetType().GetField(sName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).GetValue(o);
    }

    /// <summary>Lets the window work until bDone is true or the time is up.</summary>
    internal static bool Pump(Func<bool> bDone, int nMs = 10000)
    {
      DateTime dtEnd = DateTime.Now.AddMilliseconds(nMs);
      while (!bDone())
      {
        if (DateTime.Now > dtEnd) return false;
        Application.DoEvents();
        Thread.Sleep(20);
      }
      return true;
    }
  }
}
