/*
 * Reads the link timestamp from the executing assembly's PE header and returns it as local time.
 */
using System;
using System.IO;
using System.Reflection;

namespace Library
{
  public static class Util
  {
    /// <summary>
    /// 実行アセンブリのビルド日時 (PE ヘッダーのタイムスタンプ、ローカル時刻)。
    /// </summary>
    public static DateTime dtBuildDateTime()
    {
      string sPath = Assembly.GetExecutingAssembly().Location;
      byte[] yaHead = new byte[2048];
      using (FileStream oFs = File.OpenRead(sPath)) oFs.Read(yaHead, 0, yaHead.Length);
      // Offset 60 holds the PE header offset; adding 8 skips the 4-byte signature and the 2-byte
      // Machine and NumberOfSections fields, landing on TimeDateStamp, which counts seconds since
      // 1970 UTC.
      int nSec = BitConverter.ToInt32(yaHead, BitConverter.ToInt32(yaHead, 60) + 8);
      return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(nSec).ToLocalTime();
    }
  }
}
