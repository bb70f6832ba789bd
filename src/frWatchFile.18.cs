#region

using System.Windows.Forms;
using System.Net.Mail;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net.Sockets;

using Library;

#endregion



namespace WatchFile
{
    /// <summary>
    /// ファイルウォッチメインウィンドウフォーム
    /// </summary>
    public partial class frWatchFile : Form
    {
    }
}
