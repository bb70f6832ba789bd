/*
 * Registers a callback with the power manager and turns suspend and automatic-resume events into
 * calls of a single Action<bool>. The returned handle is what
 * PowerUnregisterSuspendResumeNotification later needs.
 */
using System;
using System.Runtime.InteropServices;

namespace WatchFile
{
  /// <summary>
  /// 休止 (スリープ) と復帰の通知を登録する。
  /// </summary>
  internal static class SuspendResume
  {
    private const int  PBT_APMSUSPEND         = 0x4
                 ,     PBT_APMRESUMEAUTOMATIC = 0x12
                 ,     DEVICE_NOTIFY_CALLBACK = 2;

    /// <summary>
    /// A static field keeps the delegate alive for as long as native code may call it; each
    /// registration replaces both fields.
    /// </summary>
    private static NativeMethods.DeviceNotifyCallbackRoutine  oCallback;   // GC から守る
    private static Action<bool>  actNotify;

    /// <summary>
    /// 休止で act(true)、復帰で act(false) を呼ぶよう登録する。
    /// </summary>
    /// <param name="nResult">登録 API の戻り値 (0：成功)</param>
    /// <returns>登録ハンドル。PowerUnregisterSuspendResumeNotification() で解除する。</returns>
    internal static IntPtr RegisterNotification(Action<bool> act, bool bDevEnv, out int nResult)
    {
      actNotify = act;
      oCallback = (IntPtr pContext, int nType, IntPtr pSetting) => {
        // Every other power event type is ignored, and the callback returns 0 either way.
        if (nType == PBT_APMSUSPEND) actNotify(true);
        else if (nType == PBT_APMRESUMEAUTOMATIC) actNotify(false);
        return 0;
      };
      var oParam = new NativeMethods.DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS { Callback = oCallback, Context = IntPtr.Zero };
      IntPtr hHandle;
      // The handle is returned even when nResult is non-zero, so callers check nResult before
      // relying on it.
      nResult = NativeMethods.PowerRegisterSuspendResumeNotification(DEVICE_NOTIFY_CALLBACK, ref oParam, out hHandle);
      // A failure is written to debug output only when bDevEnv is true.
      if (nResult != 0 && bDevEnv) System.Diagnostics.Debug.WriteLine("PowerRegisterSuspendResumeNotification() " + nResult);
      return hHandle;
    }
  }

  internal static class NativeMethods
  {
    internal delegate int DeviceNotifyCallbackRoutine(IntPtr pContext, int nType, IntPtr pSetting);

    /// <summary>
    /// Sequential layout lets the delegate field be marshalled as a function pointer followed by
    /// the context pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS
    {
      internal DeviceNotifyCallbackRoutine Callback;
      internal IntPtr Context;
    }

    [DllImport("powrprof.dll")]
    internal static extern int PowerRegisterSuspendResumeNotification(int nFlags, ref DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS oRecipient, out IntPtr hHandle);

    [DllImport("powrprof.dll")]
    internal static extern int PowerUnregisterSuspendResumeNotification(IntPtr hHandle);
  }
}
