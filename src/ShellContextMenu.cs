/*
 * Shows the shell context menu for one path and runs the command the user picks. The path becomes
 * a PIDL; the PIDL is bound to its parent folder; that folder supplies an IContextMenu for the
 * child item; the menu fills an empty popup; the popup is tracked until a choice is made; the
 * choice is invoked. A failure at any step returns Error, dismissing the menu returns Cancel, and
 * the finally block frees the menu and the PIDL on every path.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace WatchFile
{
  /// <summary>
  /// パスのエクスプローラー (シェル) のコンテキストメニュー。
  /// </summary>
  internal static class ShellContextMenu
  {
    internal enum EResult { Done, Cancel, Error }

    /// <summary>
    /// Command ids run from 1 to 0x7FFF, because TrackPopupMenuEx returns 0 when nothing was
    /// chosen.
    /// </summary>
    private const uint  CMF_NORMAL    = 0
                 ,      TPM_RETURNCMD = 0x100
                 ,      ID_FIRST      = 1
                 ,      ID_LAST       = 0x7FFF;
    private const int   SW_SHOWNORMAL = 1;

    /// <summary>
    /// sPath のシェルのコンテキストメニューを oPos (スクリーン座標) に出し、選ばれたコマンドを実行する。
    /// </summary>
    internal static EResult PopupMenu(string sPath, IntPtr hWnd, Point oPos)
    {
      // Both start as Zero so the finally block frees only what was actually obtained.
      IntPtr hPidl = IntPtr.Zero, hMenu = IntPtr.Zero;
      try
      {
        uint nAttr;
        // Each shell call returns an HRESULT, and a negative value means failure.
        if (SHParseDisplayName(sPath, IntPtr.Zero, out hPidl, 0, out nAttr) < 0) return EResult.Error;
        Guid oIid = typeof(IShellFolder).GUID;
        IShellFolder oFolder;
        IntPtr hChild;
        // hChild is the last item inside hPidl rather than a separate allocation, so only hPidl is
        // freed.
        if (SHBindToParent(hPidl, ref oIid, out oFolder, out hChild) < 0) return EResult.Error;
        oIid = typeof(IContextMenu).GUID;
        IContextMenu oMenu;
        if (oFolder.GetUIObjectOf(hWnd, 1, new[] { hChild }, ref oIid, IntPtr.Zero, out oMenu) < 0) return EResult.Error;
        if ((hMenu = CreatePopupMenu()) == IntPtr.Zero) return EResult.Error;
        if (oMenu.QueryContextMenu(hMenu, 0, ID_FIRST, ID_LAST, CMF_NORMAL) < 0) return EResult.Error;
        // TPM_RETURNCMD makes the call return the chosen id instead of posting WM_COMMAND to hWnd.
        int nCmd = TrackPopupMenuEx(hMenu, TPM_RETURNCMD, oPos.X, oPos.Y, hWnd, IntPtr.Zero);
        if (nCmd == 0) return EResult.Cancel;
        // The verb is passed as an offset from ID_FIRST, not as a string; for example, chosen id 5
        // becomes verb 4.
        var oInfo = new CMINVOKECOMMANDINFO { nSize = Marshal.SizeOf(typeof(CMINVOKECOMMANDINFO)), hWnd = hWnd, hVerb = (IntPtr)(nCmd - ID_FIRST), nShow = SW_SHOWNORMAL };
        return oMenu.InvokeCommand(ref oInfo) < 0 ? EResult.Error : EResult.Done;
      }
      finally
      {
        if (hMenu != IntPtr.Zero) DestroyMenu(hMenu);
        if (hPidl != IntPtr.Zero) Marshal.FreeCoTaskMem(hPidl);
      }
    }

    /// <summary>
    /// The field order matches the native CMINVOKECOMMANDINFO layout, and nSize is taken from
    /// Marshal.SizeOf of this struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct CMINVOKECOMMANDINFO
    {
      internal int     nSize, nMask;
      internal IntPtr  hWnd, hVerb, hParameters, hDirectory;
      internal int     nShow, nHotKey;
      internal IntPtr  hIcon;
    }

    /// <summary>
    /// The parameterless placeholders only keep GetUIObjectOf in its vtable slot; calling any of
    /// them would reach the wrong native method.
    /// </summary>
    [ComImport, Guid("000214E6-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface IShellFolder
    {
      void ParseDisplayName();
      void EnumObjects();
      void BindToObject();
      void BindToStorage();
      void CompareIDs();
      void CreateViewObject();
      void GetAttributesOf();
      [PreserveSig] int GetUIObjectOf(IntPtr hOwner, uint nCount, [MarshalAs(UnmanagedType.LPArray)] IntPtr[] aPidl, ref Guid oIid, IntPtr hReserved, out IContextMenu oMenu);
    }

    /// <summary>
    /// Only the first two methods are declared, in vtable order, since nothing later in the
    /// interface is used.
    /// </summary>
    [ComImport, Guid("000214E4-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface IContextMenu
    {
      [PreserveSig] int QueryContextMenu(IntPtr hMenu, uint nIndex, uint nFirst, uint nLast, uint nFlags);
      [PreserveSig] int InvokeCommand(ref CMINVOKECOMMANDINFO oInfo);
    }

    [DllImport("shell32.dll", CharSet = CharSet.Unicode, EntryPoint = "SHParseDisplayName")]
    private static extern int SHParseDisplayName(string sName, IntPtr hBindCtx, out IntPtr hPidl, uint nIn, out uint nOut);
    [DllImport("shell32.dll", EntryPoint = "SHBindToParent")]
    private static extern int SHBindToParent(IntPtr hPidl, ref Guid oIid, out IShellFolder oFolder, out IntPtr hChild);
    [DllImport("user32.dll", EntryPoint = "CreatePopupMenu")]
    private static extern IntPtr CreatePopupMenu();
    [DllImport("user32.dll", EntryPoint = "TrackPopupMenuEx")]
    private static extern int TrackPopupMenuEx(IntPtr hMenu, uint nFlags, int nX, int nY, IntPtr hWnd, IntPtr hParams);
    [DllImport("user32.dll", EntryPoint = "DestroyMenu")]
    private static extern bool DestroyMenu(IntPtr hMenu);
  }
}
