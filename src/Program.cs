using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows.Forms;
using Library;
using WatchFile;

namespace WatchFile
{
  /// <summary>
  /// Assembly and product constants for the application.
  /// </summary>
  internal static class CMy
  {
    internal const string  Title        = "ファイル・フォルダ監視"
           ,               Description  = "ファイル・フォルダを監視して記録しメール等で通知します。"
           ,               Configuration= "Release"
           ,               Company      = "lorvelio"
           ,               Product      = "WatchFile"
           ,               Copyright    = "Copyright 2008-2024 Melvavik Telrivia"
           ,               Trademark    = ""
           ,               Culture      = ""
           ,               Guid         = "c9a8968c-4589-40bf-b57c-5023ec3900b6"
           ,               Version      = "4.5.0.0"
           ,               FileVersion  = "4.5.0.0";

    /// <summary>
    /// Windows build and update build numbers, which stay 0 until something sets them.
    /// </summary>
    internal static int    OsBuild= 0
                     ,     OsUbr  = 0;

    internal static string AppData;

    /// <summary>
    /// The build time of the assembly, read once at startup.
    /// </summary>
    internal static readonly  DateTime  BuildDate  = Util.dtBuildDateTime( );

    /// <summary>
    /// The current process, fetched once and shared.
    /// </summary>
    internal static readonly  Process   Process    = Process.GetCurrentProcess( );

    internal static string    LatestInfoUrl;
  }

  /// <summary>
  /// 起動と、フォームや他のクラスから使う共通の値。
  /// </summary>
  internal static class Program
  {
    internal static string[]  sArgs;
    internal static DateTime  dtStart;
    internal static bool      bDevEnv;
    internal static bool      bInitialize;
    internal static string    sMyName;

    /// <summary>
    /// 説明書のページ：監視、項目、動作1、動作2、設定、説明、サマリ、設定の各タブ。
    /// </summary>
    internal static readonly int[]  naHelpPage = { 3, 5, 7, 9, 11, 13, 15, 16 };
    private  const  int             cnHelpArg  = 17
                    ,               cnHelpArgSw= 19;

    [STAThread]
    private static void Main(string[] args)
    {
      sArgs   = args;
      dtStart = DateTime.Now;
#if DEBUG
      bDevEnv = true;
#else
      bDevEnv = Debugger.IsAttached;
#endif
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      string sErr;
      DpiEffective = ScreenDpi(null, MDT_DPI.EFFECTIVE, out sErr);
      DpiRawStart  = DpiRaw = ScreenDpi(null, MDT_DPI.RAW, out sErr);
      using (System.Drawing.Graphics oG = System.Drawing.Graphics.FromHwnd(IntPtr.Zero)) DpiScale = oG.DpiX / 96f;
      DpiScaling = DpiScale != 1f;

      bool   bInit = false, bHelp = false;
      string sId   = null;
      frWatchFile.GetArgument(null, ref bInit, ref sId, ref bHelp, out sErr);
      if (sErr != null) { MsgBoxA.MBox(sErr); return; }
      if (bHelp) { ShowHelp(cnHelpArg); return; }
      if (CWinCmd.Command >= 0) { sErr = sSendWinCmd(); if (sErr != null) MsgBoxA.MBox(sErr); return; }

      sMyName     = sId ?? Application.ProductName;
      bInitialize = bInit;
      frWatchFile oForm = new frWatchFile(bInitialize);
      if (oForm.bInitializeError) { oForm.Dispose(); return; }
      Application.Run(oForm);
    }

    /// <summary>
    /// -sw のコマンドを実行中の WatchFile (pid 指定時はそのプロセス) の受信ウィンドウへ送る。
    /// </summary>
    /// <returns>null：送信した、以外：エラー</returns>
    private static string sSendWinCmd()
    {
      int nSent = 0;
      foreach (Process oProc in Process.GetProcessesByName(CMy.Process.ProcessName))
      {
        if (oProc.Id == CMy.Process.Id || (CWinCmd.Pid != 0 && oProc.Id != CWinCmd.Pid)) continue;
        IntPtr hWnd = FindWindow(null, fmCmdReciever.sTitle(oProc.Id));
        if (hWnd == IntPtr.Zero) continue;
        if (CWinCmd.Command == (int)EWinCmd.Log)
        {
          COPYDATASTRUCT oCds = new COPYDATASTRUCT { dwData = IntPtr.Zero, cbData = (CWinCmd.Log.Length + 1) * 2, lpData = CWinCmd.Log };
          SendMessage(hWnd, frWatchFile.WM_COPYDATA, IntPtr.Zero, ref oCds);
        }
        else SendMessage(hWnd, frWatchFile.WM_APP, (IntPtr)CWinCmd.Command, (IntPtr)CWinCmd.Opt);
        nSent += 1;
      }
      return nSent > 0 ? null : "実行中の " + Application.ProductName + (CWinCmd.Pid != 0 ? "（pid " + CWinCmd.Pid + "）" : null) + " が見つかりません。";
    }

    /// <summary>
    /// 説明書 (実行ファイルと同じ場所の ProductName.pdf) を指定ページで開く。0 以下は先頭。
    /// </summary>
    internal static void ShowHelp(int nPage)
    {
      string sErr = sOpenManual(nPage);
      if (sErr != null) MsgBoxA.MBox(sErr);
    }

    /// <summary>
    /// 説明書の -sw の項を開く。
    /// </summary>
    /// <returns>null：成功、以外：エラー</returns>
    internal static string ShowArgSwHelp()
    {
      return sOpenManual(cnHelpArgSw);
    }

    private static string sOpenManual(int nPage)
    {
      string sPdf = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), Application.ProductName + ".pdf");
      if (!File.Exists(sPdf)) return "説明書がありません。\r\n" + sPdf;
      try
      {
        string sExe = frWatchFile.bCompatiAcrord && nPage > 0 ? AssociatedExecutable(".pdf") : null;
        if (sExe != null) Process.Start(sExe, "/A \"page=" + nPage + "\" \"" + sPdf + "\"").Dispose();
        else Process.Start(sPdf)?.Dispose();
        return null;
      }
      catch (Exception ex) { return "説明書を開けません。\r\n" + ex.Message; }
    }

    /// <summary>
    /// 拡張子に関連付けられた実行ファイルのパス。
    /// </summary>
    /// <returns>null：関連付けなし</returns>
    internal static string AssociatedExecutable(string sExt)
    {
      uint nLen = 1024;
      StringBuilder sb = new StringBuilder((int)nLen);
      return AssocQueryString(0, 2 /* ASSOCSTR_EXECUTABLE */, sExt, null, sb, ref nLen) == 0 ? sb.ToString() : null;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct COPYDATASTRUCT
    {
      internal IntPtr dwData;
      internal int    cbData;
      [MarshalAs(UnmanagedType.LPWStr)]
      internal string lpData;
    }

    /// <summary>
    /// 起動時の引数 -sw cmd[,opt[,pid]] の値。
    /// </summary>
    internal static class CWinCmd
    {
      internal static int    Command = -1;
      internal static string Log;
      internal static int    Opt;
      internal static int    Pid;

      /// <summary>
      /// コマンドごとの opt の範囲を返す。
      /// </summary>
      /// <returns>範囲外で true</returns>
      internal static bool OptOutOf(int nCmd, long lOpt, out int nMin, out int nMax)
      {
        nMin = 0;
        switch ((EWinCmd)nCmd)
        {
          case EWinCmd.SetPage:   nMax = 5; break;
          case EWinCmd.Clear:     nMax = 3; break;
          case EWinCmd.Exit:
          case EWinCmd.ReStart:
          case EWinCmd.ReStartGo: nMax = 1; break;
          case EWinCmd.SetState:
          case EWinCmd.Watch:
          case EWinCmd.SetRunCmd:
          case EWinCmd.SetMail:
          case EWinCmd.LogFile:
          case EWinCmd.ExistFile:
          case EWinCmd.LogEvent:
          case EWinCmd.Pause:
          case EWinCmd.StopShow:  nMax = 2; break;
          default:                nMax = 0; break;
        }
        return lOpt < nMin || lOpt > nMax;
      }
    }

    //------- DPI -------
    internal static bool   DpiScaling;
    internal static float  DpiScale = 1f;
    internal static int    DpiEffective, DpiRawStart, DpiRaw;

    internal enum MDT_DPI { EFFECTIVE = 0, ANGULAR = 1, RAW = 2 }

    /// <summary>
    /// oTarget (null は主画面) のあるモニターの DPI。
    /// </summary>
    internal static int ScreenDpi(Control oTarget, MDT_DPI eType, out string sErr)
    {
      System.Drawing.Rectangle oRect = oTarget == null ? Screen.PrimaryScreen.Bounds : Screen.FromControl(oTarget).Bounds;
      IntPtr hMon = MonitorFromPoint(new System.Drawing.Point(oRect.Left + 1, oRect.Top + 1), 2 /* MONITOR_DEFAULTTONEAREST */);
      int nHr = GetDpiForMonitor(hMon, eType, out uint nX, out uint nY);
      sErr = nHr == 0 ? null : string.Format("GetDpiForMonitor() 0x{0:X8}", nHr);
      return nHr == 0 ? (int)nX : 96;
    }

    /// <summary>
    /// DPI スケーリング時、自動では拡大されない最小・最大サイズ (bSize でサイズも) を拡大する。
    /// </summary>
    internal static void SetForDpiScalingIf(Form oForm, bool bSize)
    {
      if (!DpiScaling) return;
      if (!oForm.MinimumSize.IsEmpty) oForm.MinimumSize = DpiSclSize(oForm.MinimumSize.Width, oForm.MinimumSize.Height);
      if (!oForm.MaximumSize.IsEmpty) oForm.MaximumSize = DpiSclSize(oForm.MaximumSize.Width, oForm.MaximumSize.Height);
      if (bSize) oForm.Size = DpiSclSize(oForm.Width, oForm.Height);
    }

    internal static int  DpiScl(int n) { return (int)Math.Round(n * DpiScale); }
    internal static int  DpiUnS(int n) { return (int)Math.Round(n / DpiScale); }
    internal static System.Drawing.Size  DpiSclSize(int nW, int nH) { return new System.Drawing.Size(DpiScl(nW), DpiScl(nH)); }
    internal static System.Drawing.Point DpiSclPos(int nX, int nY)  { return new System.Drawing.Point(DpiScl(nX), DpiScl(nY)); }

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr FindWindow(string sClass, string sTitle);
    [DllImport("user32.dll")]
    private static extern IntPtr SendMessage(IntPtr hWnd, int nMsg, IntPtr wParam, IntPtr lParam);
    [DllImport("user32.dll")]
    private static extern IntPtr SendMessage(IntPtr hWnd, int nMsg, IntPtr wParam, ref COPYDATASTRUCT lParam);
    [DllImport("user32.dll")]
    private static extern IntPtr MonitorFromPoint(System.Drawing.Point oPt, uint nFlags);
    [DllImport("shcore.dll")]
    private static extern int GetDpiForMonitor(IntPtr hMon, MDT_DPI eType, out uint nX, out uint nY);
    [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
    private static extern uint AssocQueryString(int nFlags, int nStr, string sAssoc, string sExtra, StringBuilder sbOut, ref uint nOut);
  }

  /// <summary>
  /// ウィンドウメッセージ (-sw) のコマンド。WM_COPYDATA は Log として扱う。
  /// </summary>
  internal enum EWinCmd
  {
    SetState = 0, SetPage = 1, Watch = 2, SetRunCmd = 3, SetMail = 4, Exit = 5, ReStart = 6, ReStartGo = 7, LogFile = 8,
    ExistFile = 9, TestEvent = 10, TestError = 11, Help = 12, Clear = 13, LogEvent = 14, Pause = 15, StopShow = 16, Log = 17,
    WatchLog = Log, Min = SetState, Max = Log
  }

  /// <summary>
  /// コマンドの処理状態。
  /// </summary>
  internal enum EStatus { Condition, Done, Error }
}
