/*
 * Holds the shared declarations of the frWatchFile form: name and format tables for events and log
 * values, static settings, enums, small helper classes, and the handler for commands sent by
 * another process with -sw. CWinCmdExec takes a command number and option, rejects values outside
 * the ranges in Program.CWinCmd.OptOutOf, logs the command and applies it to the form, leaving sts
 * as Done, Error or Condition (nothing changed). HandlePath keeps one highlighted path range in
 * one RichTextBox, and NormalLog must undo it before another HighlightLog. The delay menu classes
 * set the form's re-watch delay in seconds, and oCmdStgs and oMailStgs hold static settings shared
 * by the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Management;
using System.Net.Mail;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Library;
using static WatchFile.Program;
namespace WatchFile
{
  public partial class frWatchFile : Form
    {
      /// <summary>
      /// The 28 names follow EType's order and count (Create = 0 through Information = 27), so a
      /// change to EType needs the same change here at the same position.
      /// </summary>
      private static readonly string[]

          saType = { "作成", "削除", "名前変更", "変更", "ファイル作成", "ファイル削除", "ファイル名変更", "フォルダ作成", "フォルダ削除", "フォルダ名変更"
                   , "属性変更", "サイズ変更", "書込日時変更", "アクセス日時変更", "作成日時変更", "セキュリティ変更", "- 合計 -", "エラー", "エラー ファイル名", "エラー フォルダ名"
                   , "エラー 属性", "エラー サイズ", "エラー 書込日時", "エラー アクセス日時", "エラー 作成日時", "エラー セキュリティ", "エラー その他", "情報"
                   };

      /// <summary>
      /// A static lock object for the form; CWatchQualifyMon uses its own separate lock object.
      /// </summary>
      private static readonly object              oForLock    = new object( );




/// <summary>
/// Counts items excluded by the qualify setting, split into files, folders and items whose kind is
/// unknown.
/// </summary>
private static class CWatchQualifyMon
{
  /// <summary>
  /// The unknown count is shown against the total of all three counters, then the file and folder
  /// counts follow with digit grouping; for example nFile 1200 and nFolder 3 give "（ファイル 1,200、フォルダ
  /// 3）".
  /// </summary>
  internal static string    sWatchQualifyMon
      { get { return "対象限定除外数　" + frWatchFile.sNumAndTotalAndPar( nUnknown, nFile + nFolder + nUnknown )
                   + " （ファイル " + nFile.ToString( "#,0" ) + "、フォルダ " + nFolder.ToString( "#,0" ) + "）"; } }

  internal static  int      nFile,
                            nFolder,
                            nUnknown;

  private static object     oForLock = new object( );

  /// <summary>
  /// Resets all three counters at once under this class's lock, so a reader that also takes this
  /// lock never sees them half cleared.
  /// </summary>
  internal static void Clear( )
  {
    lock( oForLock ) { nFile = nFolder = nUnknown=0; }
  }


}   // class CWatchQualifyMon




      /// <summary>
      /// saLogKey has 45 entries: three Date groups (S, W, L) of 13 keys each, lettered A to M,
      /// then six plain keys. Each group's 13 matches saLogFormat's 13 entries in count, and the
      /// three groups match saLogValKind's three entries. The six trailing keys use the same names
      /// as the last six EValue members.
      /// </summary>
      private static readonly string[]
                                saLogValKind = { "起動日時", "監視開始日時", "記録開始日時" }
                                ,
                                saLogOtherSc = { "I", "H", "M", "4", "6", "U" }
                                ,
                                saLogKey     = { "DateSA", "DateSB", "DateSC", "DateSD", "DateSE", "DateSF", "DateSG", "DateSH", "DateSI", "DateSJ"
                                               , "DateSK", "DateSL", "DateSM", "DateWA", "DateWB", "DateWC", "DateWD", "DateWE", "DateWF", "DateWG"
                                               , "DateWH", "DateWI", "DateWJ", "DateWK", "DateWL", "DateWM", "DateLA", "DateLB", "DateLC", "DateLD"
                                               , "DateLE", "DateLF", "DateLG", "DateLH", "DateLI", "DateLJ", "DateLK", "DateLL", "DateLM", "WatchFile"
                                               , "Host", "Machine", "IPV4", "IPV6", "User"
                                               }
                                ,
                                saLogFormat  = { "yyMMdd", "yyMMddHHmm", "yyMMddHHmmss", "yyMMdd-HHmm", "yyMMdd-HHmmss", "yyMMdd(ddd)"
                                               , "yyyy-MMdd", "yyyy-MMdd-HHmm", "yyyy-MM-dd", "yyyy-MM-dd-HH-mm", "yyyy-MM-dd-HH-mm-ss"
                                               , "gy年MM月dd日(ddd)", "gy年MM月dd日(ddd)HH時mm分ss秒"
                                               };

      /// <summary>
      /// Passing false for useUserOverride makes formatting use the culture's built-in defaults and
      /// ignore the user's regional customizations.
      /// </summary>
      private static readonly System.Globalization.CultureInfo
                                oCulInfoJa   = new System.Globalization.CultureInfo( "ja-JP", false );

      /// <summary>
      /// Program.sOpenManual reads this: when true and a page above 0 is asked for, it finds the
      /// program associated with .pdf and starts it with "/A page=N"; otherwise it opens the PDF
      /// through the shell at its first page.
      /// </summary>
      internal static bool      bCompatiAcrord  = true;

      private static System.Windows.Forms.FormWindowState  eFormState  = System.Windows.Forms.FormWindowState.Normal;

      /// <summary>
      /// Eleven entries, one for each EBufferSize member in order; only the Independent position is
      /// 0, and every other one is 16.
      /// </summary>
      private static int[]      naBufferSize   = {  16, 0, 16, 16, 16, 16, 16, 16, 16, 16, 16  };
      private static bool       bBufferSizeCommon = true;               // 全体のイベントバッファサイズ
      private static bool       bMailSpec         = false;


      /// <summary>
      /// Lists typed with Japanese input often use the ideographic or fullwidth comma, so splitting
      /// on all three gives the same result whichever comma is typed.
      /// </summary>
      private static readonly char[]    caComma     = { ',', '、', '，' };    // 各種設定で区切り文字に使われる文字




      private static System.DateTime    dtQuitWatchFile  = System.DateTime.MinValue;
      private static string             sQuitInput       = null;
      /// <summary>
      /// explorer.exe is looked up in the Windows folder.
      /// </summary>
      private static string             sExplorerPath    = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.Windows ), "explorer.exe" );




      //-----------
      // 記録
      //-----------


      internal  static bool     bMenuMiddle      = false;
      /// <summary>
      /// Static fields that point to Program's DPI helpers, so form code calls them without a
      /// prefix. DpiScl rounds to even at .5: at DpiScale 1.5, DpiScl(15) is 22.5, which gives 22.
      /// DpiUnS(22) is 14.67, which gives 15.
      /// </summary>
      private static readonly  System.Func     <int,int>       DpiScl = Program.DpiScl, DpiUnS = Program.DpiUnS;
      private static readonly  System.Func     <int,int,Size>  DpiSclSize = Program.DpiSclSize;
      private static readonly  System.Func     <int,int,Point> DpiSclPos  = Program.DpiSclPos;





    /// <summary>
    /// Only one range can be highlighted at a time, because all state is static. A second
    /// HighlightLog before NormalLog overwrites sSave, and the first range then keeps its highlight
    /// colours.
    /// </summary>
    private class HandlePath
    {
      internal  static RichTextBox  oRtb      = null;
      internal  static string       sText     = null;
      /// <summary>
      /// The system selection colours, so the highlighted path looks like a normal selection even
      /// after the real selection is collapsed.
      /// </summary>
      internal  static Color        oFgColor  = Color.FromKnownColor( KnownColor.HighlightText );
      internal  static Color        oBgColor  = Color.FromKnownColor( KnownColor.Highlight );
      internal  static int          nStart    = 0,
                                    nLen      = 0;
      /// <summary>
      /// The RTF of the range as it was before recolouring, so NormalLog can restore its original
      /// formatting and not only its text.
      /// </summary>
      private static string         sSave     = null;

      /// <summary>
      /// True from HighlightLog until NormalLog runs.
      /// </summary>
      internal static bool                bHighlightLog   { get { return oRtb != null; } }

      internal static void HighlightLog( RichTextBox oRtb, int nStart, int nLen )
      {
        HandlePath.oRtb   = oRtb;
        HandlePath.nStart = nStart;
        HandlePath.nLen   = nLen;

        oRtb.Select( nStart, nLen );    // パス位置を反転表示

        // The RTF must be saved before the colours change, or NormalLog would write the
        // highlighted version back.
        sSave = oRtb.SelectedRtf;

        oRtb.SelectionColor       = oFgColor;
        oRtb.SelectionBackColor   = oBgColor;

        // Setting the length to 0 leaves the caret at nStart.
        oRtb.SelectionLength      = 0;    // カーソル表示するが、選択は残さない
      }

      internal static void NormalLog( )
      {
        if( oRtb != null )
        {
          // Reselects the same start and length and pastes the saved RTF over them, which restores
          // the earlier colours.
          oRtb.Select( HandlePath.nStart, HandlePath.nLen );
          oRtb.SelectedRtf  = sSave;
          oRtb.Select( HandlePath.nStart, 0 );

          // Clearing oRtb ends the highlight state, so a repeated NormalLog does nothing.
          oRtb = null;
        }
      }
    }   // class HandlePath




    /// <summary>
    /// An entry in the path history; ToString returns only the path, which is what a ComboBox
    /// shows.
    /// </summary>
    internal class clHistory
    {
      internal         string    sPath;
      internal         bool      bRegex;
      internal         string    sName;
      internal         DateTime  dtDate;
      internal         string    sConfig;

      internal clHistory( string sHPath, bool bHRegex, string sHName, DateTime dtHDate, string sHConfig )
      {
        sPath   = sHPath;
        bRegex  = bHRegex;
        sName   = sHName;
        dtDate  = dtHDate;
        sConfig = sHConfig;
      }

      public override string ToString( ) { return sPath; }      // ComboBox の表示用
    }   // class History




    private class CLogStr
    { internal string   sDate,
                        sType,
                        sInfoA,
                        sInfoB,
                        sAbs,
                        sRel;
    }   // class CLogStr




    /// <summary>
    /// A single log entry. CWinCmdExec's test commands put a FileSystemEventArgs or an
    /// ErrorEventArgs in oLog, together with the EType and time.
    /// </summary>
    private class CLogItem
    { internal object   oLog;

      internal bool               bCaught;
      internal bool               bError;
      internal EType              eType;
      internal DateTime           dtDate;
      internal CLogStr            oStr;
    }   // class CLogItem




    private class CWatchPathRel
    { internal string           sPath;
      internal DateTime         dtStart;
    }   // class CWatchPathRel




    //==============================================================================
    // Const,enum,delegate,構造体
    //==============================================================================

    // delegate
      private delegate void    dlgVoid              ( );
        private delegate void    dlgMailCompleted     ( object sender, AsyncCompletedEventArgs e );
        private delegate void    dlgRun_Exited        ( object sender, EventArgs e );
        private delegate void    dlgSwitchLogPause    ( bool bPause );
      private delegate void    dlgSetIcon           ( EIcon eIcon, bool bForce );
      private delegate void    dlgLogError          ( string sError );
      private delegate void    dlgWriteLogDo        ( CLogItem oLogItem );
      private delegate void    dlgWriteManageMessage( string sMessage );




    private enum     EIcon        : int      //
    {  Stoped    ,// オレンジ
       Watching  ,// 緑
       Detected  ,// 赤
       Error     ,// 黒
    }

    // 個別 Config
    [Flags]
    private enum     EConfig      : uint     // オプション使用状態
    {  QualifyFolder  = 0x8000    // 記録対象限定
    ,  QualifyFile    = 0x4000    // 記録対象限定
    ,  Qualify        = QualifyFolder | QualifyFile

    ,  SubFolder      = 0x2000    // サブフォルダ
    ,  Each           = 0x1000    // 個別
    ,  FileCreate     = 0x800     // 条件
    ,  FileDelete     = 0x400     // 条件
    ,  FileRename     = 0x200     // 条件
    ,  File           = FileCreate | FileDelete | FileRename
    ,  FolderCreate   = 0x100     // 条件
    ,  FolderDelete   = 0x80      // 条件
    ,  FolderRename   = 0x40      // 条件
    ,  Folder         = FolderCreate | FolderDelete | FolderRename
    ,  Attribute      = 0x20      // 条件
    ,  Size           = 0x10      // 条件
    ,  DateWrite      = 0x8       // 条件
    ,  DateAccess     = 0x4       // 条件
    ,  DateCreate     = 0x2       // 条件
    ,  Security       = 0x1       // 条件
    ,  AttrAndMore    = Attribute | Size | DateWrite | DateAccess | DateCreate | Security

    ,  AllItem        = File | Folder | Attribute | Size | DateWrite | DateAccess
                      | DateCreate | Security

    ,  None           = 0x0
    }

    /// <summary>
    /// Flags, so several path menu actions can be combined in one value.
    /// </summary>
    [Flags]
    private enum     EPathMenu    //
    {  None           = 0
    ,  Open           = 1 << 0
    ,  OpenFolder     = 1 << 1
    ,  CopyPath       = 1 << 2
    ,  Property       = 1 << 3
    ,  ShellMenu      = 1 << 4
    }

    private enum     EHistConfig  :int       // 履歴の表示切替用
    {  None           // = 0
    ,  Path           // = 1
    ,  Name           // = 2
    ,  EverPath       // = 3
    ,  EverName       // = 4
    }

    /// <summary>
    /// Flags; On, Fixed and Other can be combined.
    /// </summary>
    [Flags]
    private enum     EJustify     : int
    {  None           = 0
    ,  On             = 1 << 0
    ,  Fixed          = 1 << 1
    ,  Other          = 1 << 2
    }

    private enum     ERtError : int      // rtError の表示
    {  Hide      // 表示メニュー

    ,  Auto      // 表示メニュー
    ,  Show      // 表示メニュー
    }

    private enum     ERunCmd          :int      // 実行コマンドの実行条件
    {  Caught             // 発生
    ,  Error              // エラー
    ,  Both               // 発生・エラー
    }

    /// <summary>
    /// LocMask extracts only the position bits; for example Middle | Bar is 0x82, and masking it
    /// with LocMask leaves 0x2 (Middle). Bits 2 to 6 are unused, so the style flags never overlap
    /// the position bits.
    /// </summary>
    [Flags]
    private enum     ESeparate        :int      // 区切の表示
    {  None             = 0
    ,  Left             = 1 << 0
    ,  Middle           = 1 << 1
    ,  LocMask          = Left | Middle

    ,  Bar              = 1 << 7
    ,  LongBar          = 1 << 8

    ,  BlkTime          = 1 << 9
    ,  BlkNumber        = 1 << 10

    ,  SpcTime          = 1 << 11
    ,  RigorTime        = 1 << 12

    ,  ItemName         = 1 << 13

    ,  File             = 1 << 14
    ,  Imediate         = 1 << 15
    }

    private enum     EBtClose :int      // 閉じるボタンの動作
    {  Exit       = 0     // □ 終了
    ,  ConfirmIfWatching    // □ 監視中のみ終了を確認　
    ,  MinimizeNotify       // □ 最小化して通知
    ,  Disable              // 動作しない
    }

    /// <summary>
    /// The positions 0 to 10 match the 11 entries of naBufferSize.
    /// </summary>
    private enum     EBufferSize      :int      // イベントバッファサイズ
    {  Common

    ,  Independent
    ,  NotEach
    ,  File
    ,  Dir
    ,  Attribute

    ,  Size
    ,  Write

    ,  Access
    ,  Create
    ,  Security
    }

    private enum     ETipMenu         :int      //
    {  Follow         // 表示
    ,  None           // 表示
    ,  Info           // 表示
    ,  General        // 表示
    }

    /// <summary>
    /// Flags; bits 4 to 6 are unused, so AppName and the flags above it sit apart from the path and
    /// name flags.
    /// </summary>
    [Flags]
    private enum     ETitle           :int      //
    {  None         = 0
    ,  Id           = 1 << 0
    ,  Path         = 1 << 1
    ,  Name         = 1 << 2
    ,  Comment      = 1 << 3
    ,  AppName      = 1 << 7
    ,  Config       = 1 << 8
    ,  ItemName     = 1 << 9
    ,  Bracket      = 1 << 10
    ,  Watching     = 1 << 11
    ,  Reset        = 1 << 12
    }

    [Flags]
    private enum     EViewAdjust      :int      //
    {  None   = 0               // 表示記録の列幅・操作パネルの行高さを自動調整しない
    ,  Column = 1 << 0          // 表示記録の列幅を自動調整する
    ,  Line   = 1 << 1          // 表示記録の行高さを自動調整する
    ,  Both   = Column | Line   // 表示記録の列幅・操作パネルの行高さを自動調整する
    }

    /// <summary>
    /// 32 kinds of value for log output; the last six share their names with the last six keys of
    /// saLogKey.
    /// </summary>
    private enum     EValue           :int      // 記録ファイルの Value 出力
    {  Path
    ,  Name
    ,  NameType
    ,  Watch
    ,  WatchHex
    ,  WatchText
    ,  WatchTextFull
    ,  Start
    ,  Detect
    ,  Type
    ,  TypeN
    ,  InfoA
    ,  InfoB
    ,  Abs
    ,  Rel
    ,  Dir
    ,  File
    ,  Base
    ,  Ext
    ,  Size
    ,  SizeN
    ,  Create
    ,  Write
    ,  List
    ,  HWnd
    ,  PID
    ,  WatchFile
    ,  Host
    ,  Machine
    ,  IPV4
    ,  IPV6
    ,  User
    }

    /// <summary>
    /// Qualify_ItemClicked uses one int tag for both cmQualify.SelectedIndex and this enum, so the
    /// order of the combo box items must match these values.
    /// </summary>
    private enum     EQualify         :int      // 記録対象の限定
    {  None   = 0
    ,  File   = 1
    ,  Folder = 2
    }

    /// <summary>
    /// The values are explicit and run 0 to 27 without gaps, in the same order as saType.
    /// </summary>
    private enum     EType            :int      //
    {  Create             = 0
    ,  Delete             = 1
    ,  Rename             = 2
    ,  Change             = 3
    ,  FileCreate         = 4
    ,  FileDelete         = 5
    ,  FileRename         = 6
    ,  FolderCreate       = 7
    ,  FolderDelete       = 8
    ,  FolderRename       = 9
    ,  Attribute          = 10
    ,  Size               = 11
    ,  DateWrite          = 12
    ,  DateAccess         = 13
    ,  DateCreate         = 14
    ,  Security           = 15
    ,  Total              = 16
    ,  Error              = 17
    ,  ErrorFileName      = 18
    ,  ErrorFolderName    = 19
    ,  ErrorAttribute     = 20
    ,  ErrorSize          = 21
    ,  ErrorDateWrite     = 22
    ,  ErrorDateAccess    = 23
    ,  ErrorDateCreate    = 24
    ,  ErrorSecurity      = 25
    ,  ErrorOther         = 26
    ,  Information        = 27
    }

    private enum     ESoundMenu    // イベント発生にサウンドを再生：メニュー
    {  Detect             // 発生音
    ,  ErrorInfo          // エラー・情報
    ,  ViewCmd
    ,  ViewMail
    }

    /// <summary>
    /// Four ints in the order Left, Top, Right, Bottom, the same layout as the Win32 RECT.
    /// </summary>
    internal struct    RECT
    {  internal  int  Left;
       internal  int  Top;
       internal  int  Right;
       internal  int  Bottom;
    }

    /// <summary>
    /// Some values contain other flags: SND_ALIAS_ID (0x110000) contains the SND_ALIAS bit 0x10000,
    /// and SND_RESOURCE (0x40004) contains SND_MEMORY 0x4, so a bit test for the smaller flag is
    /// also true for the larger one.
    /// </summary>
    [Flags]
    private enum     SND              :uint     // PlaySound のフラグ
    {  SND_SYNC           = 0x0
    ,  SND_ASYNC          = 0x1
    ,  SND_NODEFAULT      = 0x2
    ,  SND_MEMORY         = 0x4
    ,  SND_LOOP           = 0x8
    ,  SND_NOSTOP         = 0x10
    ,  SND_NOWAIT         = 0x2000
    ,  SND_ALIAS          = 0x10000
    ,  SND_ALIAS_ID       = 0x110000
    ,  SND_FILENAME       = 0x20000
    ,  SND_RESOURCE       = 0x40004
    ,  SND_PURGE          = 0x40
    ,  SND_APPLICATION    = 0x80
    }



    /// <summary>
    /// Carries the decoded command into WriteCmd and WriteError by ref; its only member is eCmd.
    /// </summary>
    [StructLayout( LayoutKind.Auto )]
    private struct     SWinCmd
    {  internal  EWinCmd  eCmd;
    }   // struct SWinCmd





    //==============================================================================
    // インナー クラス
    //==============================================================================



    private sealed class CMenuHandler
           { internal frWatchFile       oForm;
             internal ToolStripMenuItem oSub;
             internal ContextMenuStrip  oMenu;

             /// <summary>
             /// Only items whose Tag is a boxed int change the delay; the typing box and other
             /// items without an int tag are ignored. AddDelayItem stores the delay there in
             /// seconds.
             /// </summary>
             internal void ReWatchDelay_ItemClicked(object sndr,ToolStripItemClickedEventArgs ea)
             {
                var oObj = ea.ClickedItem.Tag;
                if( oObj==null || oObj.GetType( )!=typeof( int ) )  return;

                oForm.nReWatchDelay = (int)oObj;
							}
           /// <summary>
           /// The Tag is unboxed with no check, so every item in this menu must carry an int tag
           /// from 0 to 2.
           /// </summary>
           internal void Qualify_ItemClicked(object oSndr, ToolStripItemClickedEventArgs oEa)
           {   int nKind_s = (int)oEa.ClickedItem.Tag;
               oForm.cmQualify.SelectedIndex = nKind_s;
               oForm.eWatchQualifySet = (EQualify)nKind_s;
           }
         }


    private sealed class CDelayMenu
           { internal int               nSc;
             internal ToolStripTextBox  tstb;
             internal CMenuHandler      oHandler;

             /// <summary>
             /// Formats the label from seconds: 30 gives "30 秒", 120 gives "2 分", and 90 gives 1.5,
             /// shown as "1.50 分". The item is checked when it equals the current delay. nSc++
             /// gives each new item the next shortcut index.
             /// </summary>
             internal void AddDelayItem( int tm )
             {
                string sText = tm < 60       ? string.Format( "{0} 秒", tm )
                             : tm % 60 == 0  ? string.Format( "{0} 分", tm / 60 )
                             :                 string.Format( "{0:#,0.00} 分", tm / 60d );
                oHandler.oForm.AddMenuItem( oHandler.oSub, sText, frWatchFile.sSck( nSc++, true ), tm == oHandler.oForm.nReWatchDelay, false, true ).Tag = tm;
             }

             /// <summary>
             /// Runs only on Enter, and the menu closes whether or not the value is accepted. An
             /// optional last-character unit is found by its index in "sS秒mM分hH時" divided by 3,
             /// which gives 0 for seconds, 1 for minutes and 2 for hours. For example, "1.5m" finds
             /// 'm' at index 3, which gives unit 1, so 1.5 × 60 = 90 seconds.
             /// </summary>
             internal void tstb_KeyPress( object sndr, KeyPressEventArgs ea )
             {
                if( ea.KeyChar != '\r' )  return;

                oHandler.oMenu.Close( );
                string  sText = tstb.Text.TrimEnd( );
                int     nUnit = 0;     // 0：秒、1：分、2：時
                // A unit is only looked for when there are at least two characters, so a lone "m"
                // is parsed as a number, fails, and gives the error message.
                if( sText.Length > 1 )
                {
                  nUnit = "sS秒mM分hH時".IndexOf( sText[sText.Length - 1] );
                  if( nUnit >= 0 )
                  {
                    sText  = sText.Substring( 0, sText.Length - 1 );
                    nUnit /= 3;
                  }
                  else  nUnit = 0;
                }

                bool    bInvalid = true;
                double  dValue;
                if( double.TryParse( sText, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, null, out dValue ) )
                {
                  if( nUnit != 0 )  dValue *= nUnit == 1 ? 60 : 3600;
                  // Accepts 0 to 86400 seconds (one day). The cast to int then drops fractions, so
                  // "1.7" becomes 1.
                  bInvalid = dValue < 0 || dValue > 86400;
                  if( !bInvalid )  oHandler.oForm.nReWatchDelay = (int)dValue;
                }
                if( bInvalid )  MsgBoxA.MBox( oHandler.oForm, "値が不正です。" + tstb.Text );
                // Marks the Enter key as handled so the text box does not process it.
                ea.Handled = true;
             }
           }


    /// <summary>
    /// Path.PathSeparator is ';' on Windows, so both entries are the same character there.
    /// </summary>
    private                 static readonly  char[]    EnvSep       = { ';', Path.PathSeparator };




    // ArgSw /wf
    private sealed class     CWinCmdExec
    {    internal frWatchFile     oForm;
         /// <summary>
         /// A long, so a value larger than int passed in the message is caught by the range check
         /// before any cast to int.
         /// </summary>
         internal long        cmd;
         internal string         sWm;
         internal long        opt;
         /// <summary>
         /// It starts at Condition, the enum default. Each case sets Done only when it changes
         /// something, and WriteError sets Error.
         /// </summary>
         internal EStatus        sts;
         /// <summary>
         /// Read only by the Log command through cds.Value, so it must hold a value whenever cmd is
         /// Log.
         /// </summary>
         internal Program.COPYDATASTRUCT?     cds;

         /// <summary>
         /// Checks the command range, then the option range, then logs the command and runs its
         /// case. If nothing changed, it logs a note to say the command was not carried out.
         /// </summary>
         internal void Exec()
         {
             if( cmd < 0 || cmd > (int)EWinCmd.Log )   // コマンド範囲エラー
             {
                 oForm.WriteLog( string.Format( "{0} {1},{2} コマンドが範囲外（有効値 0 ～ {3}）",sWm,cmd,opt, (int)EWinCmd.Log ),false,true );
                 sts= EStatus.Error;  
             }
             else
             {
                 SWinCmd c;
                 c.eCmd  = (EWinCmd)cmd;

                 int     nMin, nMax;    // オプション判定：範囲外で true を返す
                 // Allowed options: SetPage 0–5, Clear 0–3, Exit and both ReStart forms 0–1, the
                 // toggle commands 0–2, and only 0 for Log, TestEvent, TestError and Help.
                 if( CWinCmd.OptOutOf( (int)cmd, opt, out nMin, out nMax ) )   // オプション範囲エラー  
                 {
                     // When min and max are equal, only one value is shown; for example, Help with
                     // opt 1 logs " 0）".
                     sts= EStatus.Error;   WriteError("オプションが範囲外（有効値" +(nMin ==nMax ? string.Format( " {0}）", nMin ) : string.Format( " {0} ～ {1}）", nMin, nMax )),ref c);
                 }
                 else
                 {
                   // Every command but Log is logged first as received; Log's text is written by
                   // its own case.
                   if( cmd != (int)EWinCmd.Log )    // ログ文字列以外
                     WriteCmd(null,false,false,ref c);       // ログ 書込

                   switch( c.eCmd )
                   {
                     case EWinCmd.SetState    :   // 画面状態
                          var eState  = oForm.WindowState;
                          // opt 0 asks for Normal, opt 1 for Minimized, and opt 2 toggles between
                          // Minimized and Normal. A maximized window with opt 0 therefore goes
                          // through ShowFrWatchFile.
                          var eTarget = opt==0 ? FormWindowState.Normal : opt==1 ? FormWindowState.Minimized : eState==FormWindowState.Minimized ? FormWindowState.Normal : FormWindowState.Minimized;
                          if( eTarget != eState )
                          { if    ( eTarget == FormWindowState.Minimized )   oForm.WindowState = FormWindowState.Minimized;
                            else                                          oForm.ShowFrWatchFile( );     // フォーム表示
                            sts = EStatus.Done;
                          }
                          break;

                     case EWinCmd.SetPage     :   // ページ
                          if( opt != oForm.taWatchFile.SelectedIndex )
                          {
                            oForm.taWatchFile.SelectedIndex = (int)opt;
                            sts = EStatus.Done;
                            }
                        break;

                     case EWinCmd.Watch       :   // 監視
                          // Calls the Watch button whenever the re-watch timer is running or opt
                          // is 2. Otherwise opt 0 acts only while watching and opt 1 only while
                          // not watching.
                          if(   oForm.tmReWatch.Enabled || opt==2
                          || (  opt==0 && oForm.bWatching )
                          || (  opt==1 && !oForm.bWatching ) )
                          { oForm.btWatch_Click(null,null);            // 監視トグル：変更あり
                            sts = EStatus.Done;
                          }
                          break;

                     case EWinCmd.SetRunCmd   :   // 実行コマンド
                     case EWinCmd.SetMail     :   // メール送信
                          bool    bCheck_s;
                          bCheck_s = (c.eCmd == EWinCmd.SetRunCmd ? oForm.cxRunCmd : oForm.cxSendMail).Checked;
                          // The wanted state is off for opt 0, on for opt 1, and the opposite of
                          // the current state for opt 2. The checkbox is clicked only when that
                          // differs from the current state; for example, opt 2 while checked wants
                          // off, so it clicks.
                          if( ( opt!=0 && ( opt==1 || !bCheck_s ) ) != bCheck_s )
                          {
                            if( c.eCmd == EWinCmd.SetRunCmd )   oForm.cxRunCmd_Click(null,null);     // 実行コマンド：変更あり
                            else                                oForm.cxSendMail_Click(null,null);   // メール送信：変更あり
                            sts = EStatus.Done;
                          }
                          break;

                     case EWinCmd.Exit        :   // 終了
                            // The Exit option is stored in bQuitClose before Close runs, so Close
                            // can read it.
                            oForm.bQuitClose = opt == 1;
                            oForm.Close( );
                            sts = EStatus.Done;
                          break;

                     case EWinCmd.ReStart     :   // 再起動
                     case EWinCmd.ReStartGo   :   // 再起動：開始実行あり
                          WriteCmd(null,false,false,ref c);
                          // ReStartGo passes "-go" as the command for the restart; ReStart passes
                          // null.
                          string  sCmd_s = c.eCmd == EWinCmd.ReStart ? null : "-go", sRet_s;
                          if( !oForm.ReStart( opt == 1, true, sCmd_s, out sRet_s ) )   WriteError( "再起動失敗。" + sRet_s,ref c );
                         else                                       sts = EStatus.Done;
                          break;

                     case EWinCmd.LogFile     :   // 一時記録
                          bool    bCheck_n = oForm.cxLogFile.Checked;
                          // Uses the same 0 off, 1 on, 2 toggle rule as SetRunCmd and SetMail, but
                          // sets Checked directly.
                          if( ( opt != 0 && ( opt == 1 || !bCheck_n ) ) != bCheck_n )
                          {
                            oForm.cxLogFile.Checked = !bCheck_n;  sts = EStatus.Done;
                            }
                          break;

                     case EWinCmd.ExistFile   :     // オプション指定
                          // opt 0, 1 and 2 select Unchecked, Indeterminate and Checked.
                          var eCheckFile = opt==0?CheckState.Unchecked : opt==1?CheckState.Indeterminate : CheckState.Checked;
                          if( eCheckFile != oForm.eLogFile )
                          {
                            oForm.eLogFile = eCheckFile;   sts = EStatus.Done;
                          }
                         break;

                     case EWinCmd.TestEvent   :     // イベント発生テスト
                          // Only while watching: writes a made-up Changed event named "TestEvent"
                          // with an empty folder, typed FileCreate or Create depending on
                          // bWatchEach.
                          if( oForm.bWatching )
                          {
                            oForm.WriteLog( new CLogItem
                                         { oLog   = new FileSystemEventArgs( WatcherChangeTypes.Changed, "", "TestEvent" )
                                         , bCaught= true
                                         , bError = false
                                         , eType  = oForm.bWatchEach ? EType.FileCreate : EType.Create
                                         , dtDate = DateTime.Now
                                         } );
                            sts = EStatus.Done;
                          }
                          break;

                     case EWinCmd.TestError   :     // エラー発生テスト
                          if( oForm.bWatching )
                          {
                            var oItem = new CLogItem
                                        { bError = true
                                        , eType  = oForm.bWatchEach ? EType.ErrorFileName : EType.Error
                                        , oLog   = new ErrorEventArgs( new Exception( "TestError" ) )
                                        , dtDate = DateTime.Now
                                        };
                            oForm.WriteLog( oItem );
                            sts = EStatus.Done;
                          }
                          break;

                     case EWinCmd.Help        :     // ヘルプ表示
                          string  sErr_h = ShowArgSwHelp( );
                          if( sErr_h != null )
                          {
                            // The manual's error messages put the path or exception after a line
                            // break, so only the first line is logged.
                            int  nSep_h =  sErr_h.IndexOfAny( new char[] { '\r', '\n' } );
                            if( nSep_h >= 0 )   sErr_h = sErr_h.Substring( 0, nSep_h );
                            WriteError("表示失敗。" + sErr_h, ref c);
                          }
                          sts = sErr_h == null ? EStatus.Done : EStatus.Error;
                          break;

                     // opt 0 clears the sound queue, 1 the log box, 2 the error box, and 3 all of
                     // them. Done is set only if at least one was non-empty.
                     case EWinCmd.Clear       :     // 消去
                          bool bOptAll_ =            opt == 3;
                          bool bDoClear =            false;

                          if( bOptAll_ || opt == 0 )
                            if( oForm.ClearSoundQueue( ) )  bDoClear = true;

                          if( bOptAll_ || opt == 1 )
                            if( oForm.rtLog.TextLength != 0 )
                            { oForm.ClearRichTextBox( oForm.rtLog );  bDoClear = true; }

                          if( bOptAll_ || opt == 2 )
                            if( oForm.rtError.TextLength != 0 )
                            { oForm.ClearRichTextBox( oForm.rtError );  bDoClear = true; }

                          if( bDoClear )  sts = EStatus.Done;
                         break;

                     case EWinCmd.LogEvent    :     // 記録
                          bool    bCheck_e = oForm.cxWriteDetect.Checked;
                          // Same rule in another form: opt 0 acts only when checked, opt 1 only
                          // when unchecked, and opt 2 always toggles.
                          if(   ( opt != 0 || bCheck_e ) && !( opt == 1 && bCheck_e ) )
                          {
                            oForm.cxWriteDetect.Checked = !bCheck_e;   sts = EStatus.Done;
                            }
                          break;



                     case EWinCmd.Pause       :     // 一時停止
                          bool    bCheck_p = oForm.bLogPause;
                          if(   ( opt != 0 || bCheck_p ) && !( opt == 1 && bCheck_p ) )
                          {
                            // Turns on the queue and pause use first, so the pause command works
                            // even when those options are off.
                            if( !oForm.bLogQueue    )  oForm.SetLogQue(      true );
                            if( !oForm.bLogPauseUse )  oForm.SetLogPauseUse( true );
                            oForm.SwitchLogPause(! bCheck_p );   sts = EStatus.Done;
                          }
                          break;


                     case EWinCmd.StopShow    :     // 表示中断
                          bool    bCheck_s0 = oForm.bLogStop;
                          if(   ( opt != 0 || bCheck_s0 ) && !( opt == 1 && bCheck_s0 ) )
                          {
                            // Turns on the stop feature and refreshes its buttons first if it is
                            // off, then calls StopRestartLog.
                            if( !oForm.bLogStopUse )  { oForm.bLogStopUse = true;  oForm.SetBtLogStopAndPause( ); }
                            oForm.StopRestartLog( "表示" );   sts = EStatus.Done;
                          }
                        break;

                        case EWinCmd.Log :   // ログ文字列
                             // The text comes from the WM_COPYDATA payload, not from opt.
                             oForm.WriteLog( cds.Value.lpData, false, false );
                             sts = EStatus.Done;
                         break;
                   }// switch

                   // Condition here means the command was valid but changed nothing, so the log
                   // says it was not carried out.
                   if( sts == EStatus.Condition )   // 条件不成立
                     WriteCmd("実行しない",false,false,ref c);
                 }   // else 範囲内
             }   // else コマンド範囲内
         }

         /// <summary>
         /// Logs the message as an error line and sets the status to Error.
         /// </summary>
         internal void WriteError(string err,ref SWinCmd c)
         {
             WriteCmd(err, false, true,ref c);
             sts= EStatus.Error;  
         }
         /// <summary>
         /// Logs the label, the command's enum name, its number, the option and any note; for
         /// example sWm "X", SetPage, cmd 1, opt 3 and no note give "X SetPage(1),3".
         /// </summary>
         internal void WriteCmd(string st,bool bCaught,bool bError,ref SWinCmd c)
         {
           oForm.WriteLog( string.Format( "{0} {1}({2}),{3}{4}",sWm,  c.eCmd, cmd, opt ,(st==null?null:" "+st)),bCaught,bError );
         }
    }




    // 実行コマンドの設定
    private static class oCmdStgs
    {  internal static string           sCmdPath;
       internal static string           sCmdArgs;
       internal static bool             bCmdMinimize;
       internal static int              nCmdMax;
       internal static int              nCmdDelay;
       internal static int              nCmdInhibit;
       internal static DateTime         dtDetect;
       internal static ERunCmd          eCmdRun;
    }


    // メール送信の設定
    private static class oMailStgs
    {  internal static string             sMailTo;
       /// <summary>
       /// A separate static field from the form-level bMailSpec, so setting one leaves the other
       /// unchanged.
       /// </summary>
       internal static bool               bMailSpec;
       internal static string             sMailSubject;
       internal static string             sMailBody;
       internal static List<MailAddress>  loMailTo;
       internal static List<MailAddress>  loMailBcc;
       internal static List<MailAddress>  loReplyTo;
       internal static bool               bMailError;
       internal static List<MailAddress>  loMailErrorTo;
       internal static List<MailAddress>  loMailErrorBcc;
       internal static string             sMailErrorSubject;
       internal static string             sMailErrorBody;
       internal static bool               bMailConfig;
       internal static int                nMailMax;
       internal static int                nMailDelay;
       internal static int                nMailCharMax;
       internal static int                nMailInhibit;
       internal static bool               bMailAttach;
       internal static int                nMailAttMax;
       internal static int                nMailAttMargin;
       internal static long               lMailAttSizeMax;
       internal static DateTime           dtDetect;
       internal static bool               bError;
    }



}
}
