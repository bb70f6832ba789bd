using System;
using System.Diagnostics;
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
}
