namespace WatchFile.Properties
{
  /// <summary>
  /// Resources.resx の厳密に型指定されたリソース。
  /// </summary>
  internal static class Resources
  {
    private static System.Resources.ResourceManager oResourceMan;

    internal static System.Resources.ResourceManager ResourceManager
    {
      get
      {
        if (oResourceMan == null) oResourceMan = new System.Resources.ResourceManager("WatchFile.Properties.Resources", typeof(Resources).Assembly);
        return oResourceMan;
      }
    }

    internal static System.Drawing.Icon WatchFileFB { get { return (System.Drawing.Icon)ResourceManager.GetObject("WatchFileFB"); } }
    internal static System.Drawing.Icon WatchFileFG { get { return (System.Drawing.Icon)ResourceManager.GetObject("WatchFileFG"); } }
    internal static System.Drawing.Icon WatchFileFO { get { return (System.Drawing.Icon)ResourceManager.GetObject("WatchFileFO"); } }
    internal static System.Drawing.Icon WatchFileFY { get { return (System.Drawing.Icon)ResourceManager.GetObject("WatchFileFY"); } }

    /// <summary>説明タブの RTF。%ABOUT% と %URIHELP% を置き換えて表示する。</summary>
    internal static string Information { get { return ResourceManager.GetString("Information"); } }
  }
}
