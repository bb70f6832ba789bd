/* ---------------------------------------------------------------------
|*  frWatchFile.cs
|*
|*  機能
|*    フォルダー内のファイルの作成・更新を監視
|*
|* ---------------------------------------------------------------------*/

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Runtime.Versioning;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace WatchFile
{
  public partial class frWatchFile : Form
  {
    #region サブルーチン

    // =================================================================
    #region 起動時の引数処理
    internal static void GetArgument (frWatchFile oThis,    // this object
                                      ref bool bInit,       // -init
                                      ref string sIdName,   // -id
                                      ref bool bHelp,       // -help
                                      out string sError     // in error
                                      )
    {
      // Reads the startup options in Program.sArgs one at a time and applies each one to the
      // form's controls, its fields and the shared static settings. When oThis is null, most
      // options only check that their value is present, while -id, -ar, -pl, -qo, -ls, -lb, -rp,
      // -sw, -init and -help still take effect, so the options can be read before the form exists.
      // Before each argument is examined, sError is set to a message naming the whole command line
      // and that argument, so any early return reports it, and only a normal end, a comment or
      // help clears it. bQuitDate, bReadBufferSize and ReadMailMessage turn the values of -qt, -bs
      // and -mm into settings.
      int nWork;
      string sWrite, sWork;
      string[] saArg = Program.sArgs;
      List<int> lnWork = new List<int> ();
      for (int nI = 0; nI < saArg.Length; nI ++)
      {
        // Rebuilt for every argument, so the message always names the argument being handled.
        // Example: the single argument "-p" moves nI to 1, which is not below Length 1, and
        // returns with this text naming "-p".
        sError = String.Join (" ", saArg) +
                 "\r\n\r\n起動時の引数 " + saArg[nI] + " の指定が誤りです。";
        // Only the option name is lowercased, so options match in any case, while values are read
        // from saArg[nI] and keep their own case.
        string sArg = saArg[nI].ToLower ();
        switch (sArg)
        {
          default:
            // An unknown word ends parsing. If it starts with "//", the error is cleared, so that
            // word and everything after it are ignored as a comment without an error.
            if (sArg.StartsWith ("//"))
            {
              sError = null;    // コメント
            }
            return;             // 指定誤り

          // bInit and sIdName are passed by reference, so the caller's values stay as they were
          // unless the option appears.
          case "-init":
            bInit = true;
            continue;

          case "-p":
            // An option that takes a value moves nI past that value, even when oThis is null, so
            // the value is never read as an option. If no value is left, the error is returned.
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              oThis.cmPath.Text = saArg[nI];
            }
            continue;

          case "-n":
          case "-r":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              // -n and -r share one text box, and the last one given decides whether the name is
              // read as a regular expression.
              oThis.bRegex = sArg == "-r";
              oThis.tbName.Text = saArg[nI];
            }
            continue;

          case "-s":
          case "+s":
            if (oThis != null)
            {
              // For on/off options, a leading '-' turns the setting on and '+' turns it off. -dm,
              // -ds, -hd and -tt below use their own mapping.
              oThis.cxSubFolder.Checked = sArg[0] == '-';
            }
            continue;

          case "-i":
          case "+i":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              // The value is uppercased, and every character must be one of the twelve in the
              // list, or parsing stops with an error before any item changes.
              sWork = saArg[nI].ToUpper ();
              for (int nJ = 0; nJ < sWork.Length; nJ ++)
              {
                char cWork = sWork[nJ];
                if ("BA9876543210".IndexOf (cWork) < 0)
                {
                  return;       // 指定誤り
                }
              }
              // Each watch item i is checked exactly when the list's character i appears in the
              // value, so order and repeats don't matter. Example: "a3" becomes "A3", which checks
              // items 1 and 8 and clears the other ten. +i behaves the same as -i.
              for (int nJ = 0; nJ < "BA9876543210".Length; nJ ++)
              {
                oThis.oaWatchItem[nJ].Checked =
                  sWork.IndexOf ("BA9876543210"[nJ]) >= 0;
              }
            }
            continue;

          case "-e":
          case "+e":
            if (oThis != null)
            {
              oThis.cxEach.Checked = sArg[0] == '-';
            }
            continue;

          case "-nm":
          case "+nm":
            if (oThis != null)
            {
              oThis.cxNormal.Checked = sArg[0] == '-';
            }
            continue;

          case "-ci":
          case "+ci":
            if (oThis != null)
            {
              oThis.cxIcon.Checked = sArg[0] == '-';
            }
            continue;

          case "-rs":
          case "+rs":
            if (oThis != null)
            {
              oThis.cxRaise.Checked = sArg[0] == '-';
            }
            continue;

          case "-tm":
          case "+tm":
            if (oThis != null)
            {
              oThis.cxTopMost.Checked = sArg[0] == '-';
            }
            continue;

          case "-so":
          case "+so":
            if (oThis != null)
            {
              oThis.cxPlaySound.Checked = sArg[0] == '-';
            }
            continue;

          case "-ex":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              oThis.cxRunCmd.Checked = true;
              oThis.tbRunCmd.Text = saArg[nI];
            }
            continue;

          case "+ex":
            if (oThis != null)
            {
              oThis.cxRunCmd.Checked = false;
            }
            continue;

          case "-ea":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              oThis.tbRunArg.Text = saArg[nI];
            }
            continue;

          case "-sm":
          case "+sm":
            if (oThis != null)
            {
              oThis.cxSendMail.Checked = sArg[0] == '-';
            }
            continue;

          case "-mt":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              oThis.tbMailTo.Text = saArg[nI];
            }
            continue;

          case "-ms":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              oThis.tbSmtpServer.Text = saArg[nI];
            }
            continue;

          case "-mf":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              oThis.tbMailFrom.Text = saArg[nI];
            }
            continue;

          case "-mr":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              // A blank value removes any reply-to list by setting it to null. Otherwise the value
              // is split on caComma, and each trimmed part must be accepted by the MailAddress
              // constructor, or parsing stops with an error.
              sWrite = saArg[nI].Trim ();
              if (sWrite == "")
              {
                oThis.loReplyTo = null;
              }
              else
              {
                string[] saReplyTo = sWrite.Split (caComma);
                oThis.loReplyTo = new List<MailAddress> ();
                foreach (string sReplyTo in saReplyTo)
                {
                  try
                  {
                    oThis.loReplyTo.Add (new MailAddress (sReplyTo.Trim ()));
                  }
                  catch
                  {
                    return; // 指定誤り
                  }
                }
              }
            }
            continue;

          case "-ss":
          case "+ss":
            if (oThis != null)
            {
              oThis.cxUseTls.Checked = sArg[0] == '-';
            }
            continue;

          case "-pt":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              // A blank value clears the port and sets bPortInput to false. Any other value must
              // be an integer from 1 to cnPortMax, so "0" or "abc" is rejected before the text box
              // changes.
              sWork = saArg[nI].Trim ();
              if (sWork != "")
              {
                if (!int.TryParse (sWork, out int nPort))
                {
                  return;       // 指定誤り
                }
                if (nPort < 1 || nPort > cnPortMax)
                {
                  return;       // 指定誤り
                }
              }
              oThis.bPortInput = sWork != "";
              oThis.tbPort.Text = sWork;
            }
            continue;

          case "-an":
            if (oThis != null)
            {
              oThis.rbAnonymous.Checked = true;
            }
            continue;

          case "-sc":
            if (oThis != null)
            {
              oThis.rbSystem.Checked = true;
            }
            continue;

          case "-us":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              oThis.tbUser.Text = saArg[nI];
              oThis.rbUserPass.Checked = true;
            }
            continue;

          case "-ps":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              oThis.tbPassword.Text = saArg[nI];
            }
            continue;

          case "-mc":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              // The value must hold exactly two integers: a character limit of at most 50,000 and
              // a delay of at most 3600. The delay is stored multiplied by cnMsecPerSec, so the
              // stored value is in units of that constant.
              if (!bParseIntArray (saArg[nI], 0, 0, ref lnWork))
              {
                return;         // 指定誤り
              }
              if (lnWork.Count != 2)
              {
                return;         // 指定誤り
              }
              if (lnWork[0] > 50_000)
              {
                return;         // 指定誤り
              }
              if (lnWork[1] > 3600)
              {
                return;         // 指定誤り
              }
              // Example: "1000,30" stores 1000 characters and a delay of 30 * cnMsecPerSec.
              oThis.nMailCharMax = lnWork[0];
              oThis.nMailDelay = lnWork[1] * cnMsecPerSec;
            }
            continue;

          case "-mn":
          case "+mn":
            if (oThis != null)
            {
              oThis.bMailConfig = sArg[0] == '-';
            }
            continue;

          case "-mm":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              // An exception from ReadMailMessage, for example from a bad escape sequence that
              // Regex.Unescape rejects, is turned into an argument error.
              try
              {
                ReadMailMessage (saArg[nI],
                                 out oThis.oMailSpecific.sSubject,
                                 out oThis.oMailSpecific.sBody);
              }
              catch
              {
                return;         // 指定誤り
              }
              // The static bMailSpec flag records whether -mm supplied either a subject or a body.
              bMailSpec = oThis.oMailSpecific.sSubject != "" ||
                          oThis.oMailSpecific.sBody != "";
            }
            continue;

          case "-ih":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              if (!bParseIntArray (saArg[nI], 0, 0, ref lnWork) ||
                  lnWork.Count != 2)
              {
                return;         // 指定誤り
              }
              // Negative values are raised to 0. Example: "-5,10" gives 0 for commands and 10 for
              // mail.
              oThis.nCmdInhibit  = lnWork[0] < 0 ? 0 : lnWork[0];
              oThis.nMailInhibit = lnWork[1] < 0 ? 0 : lnWork[1];
            }
            continue;

          case "-go":
            if (oThis != null)
            {
              oThis.bGoWatchFile = true;
            }
            continue;

          case "-qt":
            nI ++;
            // When there is no value or no form, -qt is skipped without an error.
            if (nI >= saArg.Length || oThis == null)
            {
              continue;
            }
            // The raw text is kept in the static sQuitInput, and the parsed time goes to
            // dtQuitWatchFile. bQuitDate's own message in sWork is not used, so the generic error
            // in sError is reported.
            sQuitInput = saArg[nI];
            if (!bQuitDate (sQuitInput, ref dtQuitWatchFile, out sWork))
            {
              return;
            }
            continue;

          case "-nl":
            if (oThis != null)
            {
              oThis.cxWriteDetect.Checked = false;
            }
            continue;

          case "-lf":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;
            }
            if (oThis != null)
            {
              // An empty value keeps the existing file name. Both cases turn logging on, and only
              // a non-empty name marks the file as given by the user.
              sWork = saArg[nI];
              if (sWork != "")
              {
                oThis.tbLogFile.Text = sWork;
                oThis.bLogFileInput = true;
              }
              oThis.cxLogFile.Checked = true;
            }
            continue;

          case "+lf":
            if (oThis != null)
            {
              // +lf forgets any file name but leaves logging turned on.
              oThis.tbLogFile.Text = "";
              oThis.bLogFileInput = false;
              oThis.cxLogFile.Checked = true;
            }
            continue;

          case "-af":
          case "+af":
            if (oThis != null)
            {
              oThis.bLogAutoFlush = sArg[0] == '-';
            }
            continue;

          case "-df":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              // A value that does not parse, or that does not hold two numbers, is reported.
              // Negative values are assigned first and only then rejected, so a rejected value is
              // left in the fields.
              if (!bParseIntArray (saArg[nI], 0, 0, ref lnWork) ||
                  lnWork.Count != 2)
              {
                return;         // 指定誤り
              }
              oThis.nLogDiskFree = lnWork[0];
              oThis.nLogCheck    = lnWork[1];
              if (oThis.nLogCheck < 0 || oThis.nLogDiskFree < 0)
              {
                return;         // 指定誤り
              }
            }
            continue;

          case "-dm":
          case "+dm":
            if (oThis != null)
            {
              // "-dm" unchecks the main view and "+dm" checks it. When the main view is turned
              // off, the summary view is turned on, so at least one of the two stays shown. -ds
              // below mirrors this.
              oThis.cxMain.Checked = sArg[0] == '+';
              if (sArg[0] == '-' && !oThis.cxSummary.Checked)
              {
                oThis.cxSummary.Checked = true;
              }
            }
            continue;

          case "-ds":
          case "+ds":
            if (oThis != null)
            {
              oThis.cxSummary.Checked = sArg[0] == '+';
              if (sArg[0] == '-' && !oThis.cxMain.Checked)
              {
                oThis.cxMain.Checked = true;
              }
            }
            continue;

          case "-vr":
          case "+vr":
            if (oThis != null)
            {
              oThis.cxVertical.Checked = sArg[0] == '-';
            }
            continue;

          case "-ti":
          case "+ti":
            if (oThis != null)
            {
              // This stores a field rather than setting a control: -ti gives Checked and +ti gives
              // Unchecked.
              oThis.eSysTrayIcon = sArg[0] == '-' ? CheckState.Checked
                                                 : CheckState.Unchecked;
            }
            continue;

          case "-sz":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              // The value is "width,height". Each must be at least the form's MinimumSize and at
              // most the size of oScreen. int.Parse exceptions are caught below and reported as
              // argument errors.
              string[] saSize = saArg[nI].Split (new [] {','});
              if (saSize.Length != 2)
              {
                return;         // 指定誤り
              }
              try
              {
                int nWidth = int.Parse (saSize[0]);
                int nHight = int.Parse (saSize[1]);
                if (nWidth < oThis.MinimumSize.Width)
                {
                  return;       // 指定誤り
                }
                if (nWidth > oScreen.Width)
                {
                  return;       // 指定誤り
                }
                if (nHight < oThis.MinimumSize.Height)
                {
                  return;       // 指定誤り
                }
                if (nHight > oScreen.Height)
                {
                  return;       // 指定誤り
                }
                // The location check uses oLocation only if -lc came earlier on the command line.
                // The right and bottom edges (location plus size) must not be negative.
                if (oThis.bLocation)
                {
                  if (oLocation.X + nWidth < 0)
                  {
                    return;     // 指定誤り
                  }
                  if (oLocation.Y + nHight < 0)
                  {
                    return;     // 指定誤り
                  }
                }
                oThis.Size = new Size (nWidth, nHight);
              }
              catch
              {
                return;         // 指定誤り
              }
            }
            continue;

          case "-pl":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            // -pl is checked even without a form. Each of the two numbers must be -1 or positive.
            // Example: "-1,200" is accepted, while "0,200" and "-2,200" are rejected.
            string[] saData = saArg[nI].Split (caComma);
            if (saData.Length != 2)
            {
              return;           // 指定誤り
            }
            int[] naData = new int[2];
            for (int nJ = 0; nJ < naData.Length; nJ ++)
            {
              if (!int.TryParse (saData[nJ], out nWork))
              {
                return;         // 指定誤り
              }
              if (nWork == 0 || nWork < -1)
              {
                return;         // 指定誤り
              }
              naData[nJ] = nWork;
            }
            if (oThis != null)
            {
              oThis.nVerticalWidth     = naData[0];
              oThis.nHorizontalHeight = naData[1];
            }
            continue;

          case "-cw":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              // The value must give exactly one width per summary column, each from 0 to the
              // screen width.
              string[] saWidth = saArg[nI].Split (caComma);
              if (saWidth.Length != oThis.lvSummary.Columns.Count)
              {
                return;         // 指定誤り
              }
              try
              {
                for (int nJ = 0;
                     nJ < oThis.lvSummary.Columns.Count;
                     nJ ++)
                {
                  nWork = int.Parse (saWidth[nJ]);
                  if (nWork < 0 || nWork > oScreen.Width)
                  {
                    return;     // 指定誤り
                  }
                  oThis.lvSummary.Columns[nJ].Width = nWork;
                }
              }
              catch
              {
                return;         // 指定誤り
              }
            }
            continue;

          case "-di":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              // The value must give one display position per column, each from 0 to the column
              // count minus 1, and position nJ is given to column nJ.
              string[] saDisplay = saArg[nI].Split (caComma);
              int nColumn = oThis.lvSummary.Columns.Count;
              if (saDisplay.Length != nColumn)
              {
                return;         // 指定誤り
              }
              try
              {
                for (int nJ = 0; nJ < nColumn; nJ ++)
                {
                  nWork = int.Parse (saDisplay[nJ]);
                  if (nWork < 0 || nWork >= nColumn)
                  {
                    return;     // 指定誤り
                  }
                  oThis.lvSummary.Columns[nJ].DisplayIndex = nWork;
                }
              }
              catch
              {
                return;         // 指定誤り
              }
            }
            continue;

          case "+di":
            if (oThis != null)
            {
              // +di puts every column back in its natural order.
              for (int nJ = 0;
                   nJ < oThis.lvSummary.Columns.Count;
                   nJ ++)
              {
                oThis.lvSummary.Columns[nJ].DisplayIndex = nJ;
              }
            }
            continue;

          case "-lc":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              string[] saLocation = saArg[nI].Split (caComma);
              if (saLocation.Length != 2)
              {
                return;         // 指定誤り
              }
              try
              {
                // Only the upper bounds are checked, so negative coordinates are accepted.
                // bLocation is set only after both numbers pass.
                oLocation.X = int.Parse (saLocation[0]);
                oLocation.Y = int.Parse (saLocation[1]);
                if (oLocation.X > oScreen.Width)
                {
                  return;       // 指定誤り
                }
                if (oLocation.Y > oScreen.Height)
                {
                  return;       // 指定誤り
                }
                oThis.bLocation = true;
              }
              catch
              {
                return;         // 指定誤り
              }
            }
            continue;

          case "+lc":
            if (oThis != null)
            {
              oThis.bLocation = false;
            }
            continue;

          case "-in":
            if (oThis != null)
            {
              oThis.eUpdateIni = CheckState.Unchecked;
            }
            continue;

          case "-lm":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              if (!int.TryParse (saArg[nI], out nWork))
              {
                return;         // 指定誤り
              }
              // bLogCharMaxError returns true when the value is refused.
              if (oThis.bLogCharMaxError (nWork))
              {
                return;         // 指定誤り
              }
            }
            continue;

          case "+lm":
            if (oThis != null)
            {
              // +lm passes a fixed value to the same routine and ignores its result.
              oThis.bLogCharMaxError (-100_000);
            }
            continue;

          case "-tt":
          case "+tt":
            if (oThis != null)
            {
              // -tt sets Indeterminate rather than Checked.
              oThis.cxToolTip.CheckState = sArg[0] == '-'
                                         ? CheckState.Indeterminate
                                         : CheckState.Unchecked;
            }
            continue;

          case "-ww":
          case "+ww":
            if (oThis != null)
            {
              oThis.cxWordWrap.Checked = sArg[0] == '-';
            }
            continue;

          case "-ab":
          case "+ab":
            if (oThis != null)
            {
              oThis.cxAbsPath.Checked = sArg[0] == '-';
            }
            continue;

          case "-hs":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              if (!int.TryParse (saArg[nI], out nWork))
              {
                return;         // 指定誤り
              }
              if (nWork < 0 || nWork > cnHistoryMax)
              {
                return;         // 指定誤り
              }
              oThis.nHistory = nWork;
            }
            continue;

          case "-rc":
          case "+rc":
            if (oThis != null)
            {
              bool bBefore = oThis.bRestoreConfig;
              oThis.bRestoreConfig = sArg[0] == '-';
              // The duplicate cleanup runs only when restore is switched from on to off.
              if (bBefore && !oThis.bRestoreConfig)
              {
                // 履歴の重複を消す
                for (nWork = oThis.cmPath.Items.Count - 1;
                     nWork > 0;
                     nWork --)
                {
                  String sWk2 = ((clHistory)oThis.cmPath.Items[nWork]).sPath +
                                "\n" +
                                ((clHistory)oThis.cmPath.Items[nWork]).sName;
                  sWk2 = sWk2.ToLower ();
                  for (int nJ = 0; nJ < nWork; nJ ++)
                  {
                    String sWk3 = ((clHistory)oThis.cmPath.Items[nJ]).sPath +
                                  "\n" +
                                  ((clHistory)oThis.cmPath.Items[nJ]).sName;
                    sWk3 = sWk3.ToLower ();
                    if (sWk2 == sWk3)
                    {
                      oThis.cmPath.Items.RemoveAt (nWork);
                      break;
                    }
                  }
                }
              }
            }
            continue;

          case "-hd":
          case "+hd":
            if (oThis != null)
            {
              // This mapping is reversed: -hd gives Unchecked and +hd gives Indeterminate.
              oThis.eHistDate = sArg[0] == '-' ? CheckState.Unchecked
                                               : CheckState.Indeterminate;
            }
            continue;

          case "-bs":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              // bReadBufferSize writes the static buffer-size settings directly.
              if (!bReadBufferSize (saArg[nI]))
              {
                return;         // 指定誤り
              }
            }
            continue;

          case "-fr":
          case "+fr":
            if (oThis != null)
            {
              oThis.bForceRaise = sArg[0] == '-';
            }
            continue;

          case "-cr":
          case "+cr":
            if (oThis != null)
            {
              oThis.cxClear.Checked = sArg[0] == '-';
            }
            continue;

          case "-cl":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              if (!int.TryParse (saArg[nI], out nWork))
              {
                return;         // 指定誤り
              }
              // Only 0, 1 and 2 are accepted, mapped in turn to Unchecked, Indeterminate and
              // Checked.
              switch (nWork)
              {
                default:
                  return;       // 指定誤り

                case 0:
                  oThis.cxColor.CheckState = CheckState.Unchecked;
                  break;

                case 1:
                  oThis.cxColor.CheckState = CheckState.Indeterminate;
                  break;

                case 2:
                  oThis.cxColor.CheckState = CheckState.Checked;
                  break;
              }
            }
            continue;

          case "-cs":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              // The value is split only at the first comma into a start index and a list of
              // colors. Only the first number of the index part is used.
              string[] saColor = saArg[nI].Split (caComma, 2);
              if (saColor.Length < 2)
              {
                return;         // 指定誤り
              }
              if (!bParseIntArray (saColor[0], 0, 0, ref lnWork))
              {
                return;         // 指定誤り
              }
              int nIdx = lnWork[0];
              // The color list is read as hexadecimal, and together the colors must fit in oaColor
              // starting at nIdx.
              if (!bParseIntArray (saColor[1],
                                   0,
                                   0,
                                   ref lnWork,
                                   NumberStyles.HexNumber))
              {
                return;         // 指定誤り
              }
              if (nIdx < 0 || nIdx + lnWork.Count > oThis.oaColor.Length)
              {
                return;         // 指定誤り
              }
              for (int nJ = 0; nJ < lnWork.Count; nJ ++)
              {
                // The alpha byte is forced to 0xFF, so every color is opaque. Example:
                // "2,FF0000,00FF00" sets oaColor[2] to red and oaColor[3] to green, and needs
                // oaColor to hold at least 4 entries.
                oThis.oaColor[nIdx + nJ] =
                  Color.FromArgb (lnWork[nJ] | unchecked ((Int32)0xFF00_0000));
              }
            }
            continue;

          case "-ar":
          case "+ar":
            // -ar sets a static flag and takes effect even without a form.
            bCompatiAcrord = sArg[0] == '-';
            continue;

          case "-ax":
            nI ++;
            if (nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              if (!bParseIntArray (saArg[nI], 0, 0, ref lnWork))
              {
                return;         // 指定誤り
              }
              if (lnWork.Count != 2)
              {
                return;         // 指定誤り
              }
              int nWk = lnWork[0];
              // Both limits must be from 1 to 100. The first sets nCmdMax and the second sets
              // nMailMax.
              if (nWk <= 0 || nWk > 100)
              {
                return;         // 指定誤り
              }
              oThis.nCmdMax  = nWk;
              nWk = lnWork[1];
              if (nWk <= 0 || nWk > 100)
              {
                return;         // 指定誤り
              }
              oThis.nMailMax = nWk;
            }
            continue;

          case "-rl":
            if ((++ nI) >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              if (!int.TryParse (saArg[nI], out nWork))
              {
                return;         // 指定誤り
              }
              oThis.nReportLevel = nWork;
            }
            continue;

          case "-id":
            // sIdName is cleared first, so a missing or rejected name leaves it null for the
            // caller.
            sIdName = null;
            if ((++ nI) >= saArg.Length)
            {
              return;           // 指定誤り
            }
            sWork = saArg[nI];
            if (bInvalidIdName (sWork))
            {
              return;           // 指定誤り
            }
            // The name is returned to the caller even when oThis is null, and is copied to the
            // form when one exists.
            sIdName = sWork;
            if (oThis != null)
            {
              oThis.sMyName = sIdName;
            }
            continue;

          case "-st":
            if ((++ nI) >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              sWork = saArg[nI].ToLower ();
              switch (sWork)
              {
                // The start state goes to the static eFormState and is set only when a form
                // exists, and an unknown word is rejected.
                case "normal":
                case "norm":
                case "nor":
                  eFormState = FormWindowState.Normal;
                  break;
                case "min":
                case "minimized":
                case "minimize":
                  eFormState = FormWindowState.Minimized;
                  break;
                case "max":
                case "maximized":
                case "maximize":
                  eFormState = FormWindowState.Maximized;
                  break;
                default:
                  return;   // 指定誤り
              }
            }
            continue;

          case "-lb":
            if (++ nI >= saArg.Length)
            {
              return;
            }
            // The number is checked even without a form. A value of 0 or less turns on the queue
            // but keeps the current queue size.
            if (!int.TryParse (saArg[nI], out nWork))
            {
              return;
            }
            if (oThis != null)
            {
              oThis.bLogQueue = true;
              if (nWork > 0)
              {
                oThis.nLogQueueSize = nWork;
              }
            }
            continue;

          case "+lb":
            if (oThis != null)
            {
              oThis.bLogQueue = false;
            }
            continue;

          case "-pa":
          case "+pa":
            if (oThis != null)
            {
              oThis.bLogPauseUse = sArg[0] == '-';
              // Turning pause on also turns on the queue, while +pa leaves the queue as it is.
              if (oThis.bLogPauseUse)
              {
                oThis.bLogQueue = true;
              }
            }
            continue;

          case "-rp":
            if (++ nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            if (!int.TryParse (saArg[nI], out nWork))
            {
              return;           // 指定誤り
            }
            if (oThis != null)
            {
              // -rp turns on resume, pause and the queue together. A value of 0 or less keeps the
              // current resume setting.
              oThis.bLogResumeUse = true;
              if (nWork > 0)
              {
                oThis.nLogResume = nWork;
              }
              oThis.bLogQueue = true;
              oThis.bLogPauseUse = true;
            }
            continue;

          case "+rp":
            if (oThis != null)
            {
              oThis.bLogResumeUse = false;
            }
            continue;

          case "-sd":
          case "+sd":
            if (oThis != null)
            {
              oThis.bLogStopUse = sArg[0] == '-';
            }
            continue;

          case "-sa":
          case "+sa":
            if (oThis != null)
            {
              oThis.bLogStopAuto = sArg[0] == '-';
              // Turning auto-stop on also turns on both stop flags, while +sa clears only
              // bLogStopAuto.
              if (oThis.bLogStopAuto)
              {
                oThis.bLogStopUse = true;
                oThis.bLogStopAutoUse = true;
              }
            }
            continue;

          case "-qu":
          case "+qu":
            if (oThis != null)
            {
              oThis.bWatchQualify = sArg[0] == '-';
            }
            continue;

          case "-qo":
            if ((++ nI) >= saArg.Length)
            {
              return;           // 指定誤り
            }
            // The value is checked even without a form. A target other than None also turns
            // qualification on, while None leaves bWatchQualify as it is.
            sWork = saArg[nI].ToLower ();
            EQualify eQualify = EQualify.None;
            switch (sWork)
            {
              case "none":
              case "n":
                eQualify = EQualify.None;
                break;
              case "file":
              case "f":
                eQualify = EQualify.File;
                break;
              case "folder":
              case "dir":
              case "directory":
              case "d":
                eQualify = EQualify.Folder;
                break;
              default:
                return;   // 指定誤り
            }
            if (oThis != null)
            {
              oThis.eWatchQualifySet = eQualify;
              if (oThis.eWatchQualifySet != EQualify.None)
              {
                oThis.bWatchQualify = true;
              }
            }
            continue;

          case "-es":
            if (oThis != null)
            {
              // -es sets these error-display fields together to fixed values.
              oThis.eRtError = ERtError.Show;
              oThis.nRtErrorHeight = 3;
              oThis.bErrorAndInfo = true;
              oThis.bErrorClearBt = false;
              oThis.bErrorClearStart = false;
            }
            continue;

          case "-ls":
            if (++ nI >= saArg.Length)
            {
              return;           // 指定誤り
            }
            ESeparate eSeparator = ESeparate.None;
            // The value is checked even without a form, and only the location part of eLogSeparate
            // is replaced below.
            sWork = saArg[nI].ToLower ();
            switch (sWork)
            {
              case "none":
              case "n":
                eSeparator = ESeparate.None;
                break;
              case "left":
              case "l":
                eSeparator = ESeparate.Left;
                break;
              case "middle":
              case "m":
                eSeparator = ESeparate.Middle;
                break;
              default:
                return;   // 指定誤り
            }
            if (oThis != null)
            {
              // Only the bits under ESeparate.LocMask are replaced, and the other flags in
              // eLogSeparate are kept.
              oThis.eLogSeparate =
                oThis.eLogSeparate & ~ESeparate.LocMask | eSeparator;
            }
            continue;

          case "-cv":
          case "+cv":
            if (oThis != null)
            {
              oThis.bLogStateClick = sArg[0] == '-';
            }
            continue;

          case "-sb":
            // -sb raises Unchecked to Indeterminate and leaves Checked as it is.
            if (oThis != null && oThis.eCmdMailBt == CheckState.Unchecked)
            {
              oThis.eCmdMailBt = CheckState.Indeterminate;
            }
            continue;

          case "+sb":
            if (oThis != null)
            {
              oThis.eCmdMailBt = CheckState.Unchecked;
            }
            continue;

          case "-md":
          case "+md":
            if (oThis != null)
            {
              oThis.bMenuDetail = sArg[0] == '-';
            }
            continue;

          case "-as":
          case "+as":
            if (oThis != null)
            {
              oThis.bAllowSet = sArg[0] == '-';
            }
            continue;

          case "-sw":
            // -sw must be the first argument and ends parsing. Only saArg[1] is read, and any
            // later arguments are ignored.
            if (nI != 0 || saArg.Length < 2)
            {
              return;   // 指定誤り
            }
            // The split is limited to four pieces, so a fourth piece means too many words and is
            // rejected further down.
            string[] saWork = saArg[1].Split (caComma, 4);
            int nWordMax = saWork.Length;
            if (nWordMax < 1)
            {
              return;
            }
            int nzOpt = 0;
            int nCmd;
            try
            {
              // The command may be given as a number from EWinCmd.Min to EWinCmd.Max, or as an
              // EWinCmd name in any case.
              if (TryParseInt (saWork[0], out nCmd))
              {
                if (nCmd < (int)EWinCmd.Min || nCmd > (int)EWinCmd.Max)
                {
                  return;
                }
              }
              else
              {
                if (!Enum.TryParse (saWork[0],
                                    true,        // 大文字小文字の区別なし
                                    out EWinCmd eResult))
                {
                  return;
                }
                nCmd = (int)eResult;
              }
              Program.CWinCmd.Command = nCmd;
              if (nCmd == (int)EWinCmd.WatchLog)
              {
                // For WatchLog, the text after the command is read as follows. Its first character
                // is a delimiter, and the log name runs up to the next occurrence of that
                // delimiter. For example ",|abc|,1,2" gives the log "abc" and leaves ",1,2". The
                // remainder then has "0" put in front, so after splitting, the options line up
                // at indices 1 and 2.
                string sWc = saArg[1].Substring (saWork[0].Length + 1);
                // At least a delimiter and one more character are needed.
                if (sWc.Length < 2)
                {
                  return;   // 指定誤り
                }
                char cDel = sWc[0];
                sWc = sWc.Substring (1);
                int nLog = sWc.IndexOf (cDel);
                if (nLog == -1)
                {
                  return;
                }
                Program.CWinCmd.Log = sWc.Substring (0, nLog);
                // If the closing delimiter is the last character, no options follow, so the
                // command succeeds here with Opt and Pid left unchanged and without the range
                // check.
                if (nLog == sWc.Length - 1)
                {
                  sError = null;
                  return;
                }
                saWork = ("0" + sWc.Substring (nLog + 1)).Split (caComma);
                nWordMax = saWork.Length;
              }
              if (nWordMax > 3)
              {
                return;   // 指定誤り
              }
              // The optional second word sets Opt, and the optional third word is parsed directly
              // into Pid.
              if (nWordMax > 1)
              {
                if (!TryParseInt (saWork[1], out nzOpt))
                {
                  return;   // 指定誤り
                }
                Program.CWinCmd.Opt = nzOpt;
                if (nWordMax > 2)
                {
                  if (!TryParseInt (saWork[2], out Program.CWinCmd.Pid))
                  {
                    return;   // 指定誤り
                  }
                }
              }
            }
            catch (Exception ex)
            {
              sError = sError + "\r\n\r\n" + ex.Message;
              return;   // 指定誤り
            }
            // When opt is absent, nzOpt stays 0 and is still checked. The message shows one value
            // when nMin equals nMax and a range otherwise.
            if (Program.CWinCmd.OptOutOf (nCmd, nzOpt, out int nMin, out int nMax))
            {
              sError = sError + "\r\nopt が範囲外です。" +
                       "（有効値 " +
                       (nMin == nMax ? $"{nMin}）"
                                     : $"{nMin} ～ {nMax}）");
              return;   // 指定誤り
            }
            sError = null;
            return;

          case "-help":
          case "/help":
          case "/?":
            // Help stops parsing, so any later arguments are neither applied nor checked.
            bHelp = true;
            sError = null;
            return;
        }
      }

      // Every argument was accepted.
      sError = null;
    }

    #endregion 起動時の引数処理

    // =================================================================
    #region 終了日時指定
    private static bool bQuitDate (string sQuitInput,
                                   ref DateTime dtQuit,
                                   out string sError)
    {
      //
      // 時刻文字列、相対時刻文字列を受け取り指定日時を返す
      //
      // 入力のうちの +nu の n を数値として解読し、現在時刻に加えて返す
      // n は正の数で、u は h:時間、m:分、s:秒 のいずれか
      // 例 : +1.5h → 現在時刻から1時間半経過した時刻
      //
      // それ以外は文字列を .NET で日時として解読し返す
      // 例 : 4/1 17:00
      //
      sQuitInput = sQuitInput.Trim ();
      // Each check below first sets sError to its own message, so a false return carries the
      // reason that matches it.
      sError = "入力がありません。";
      if (sQuitInput == null || sQuitInput.Length == 0)
      {
        return false;   // 指定誤り
      }
      DateTime dtQuitWork;
      TimeSpan tsDelta;
      DateTime dtNow = DateTime.Now;
      char cFirst = sQuitInput[0];
      // A leading ASCII '+' or full-width '＋' selects a time relative to now, and anything else is
      // parsed as an absolute date and time.
      if (cFirst != '+' && cFirst != '＋')
      {
        sError = "直接指定の日時を読み取れません。";
        if (!DateTime.TryParse (sQuitInput, out dtQuitWork))
        {
          return false; // 指定誤り
        }
        // For an absolute time, the distance from now is checked below just like a relative one.
        tsDelta = dtQuitWork - dtNow;
      }
      else
      {
        // The last character is the unit and the text between the sign and the unit is the number.
        // Example: "+1.5h" gives "1.5" and "h", which is 1.5 hours. "+h" leaves an empty number,
        // which fails to parse.
        string sUnit = sQuitInput.Substring (sQuitInput.Length - 1).ToLower ();
        sError = "現在からの相対時間を読み取れません。";
        if (sQuitInput.Length < 2 ||
            !Double.TryParse (sQuitInput.Substring (1, 
                                                    sQuitInput.Length - 2),
                             out Double nTime))
        {
          return false; // 指定誤り
        }
        try
        {
          switch (sUnit)
          {
            case "h":
            case "時":
              tsDelta = TimeSpan.FromHours (nTime);
              break;
            case "m":
            case "分":
              tsDelta = TimeSpan.FromMinutes (nTime);
              break;
            case "s":
            case "秒":
              tsDelta = TimeSpan.FromSeconds (nTime);
              break;
            default:
              return false; // 指定誤り
          }
          // A very large number can overflow in the TimeSpan conversion or in the DateTime
          // addition. Both cases are caught below as errors.
          dtQuitWork = dtNow + tsDelta;
        }
        catch (OverflowException)
        {
          sError = "現在からの相対時間が長過ぎます。";
          return false; // 指定誤り
        }
        catch (Exception ex)
        {
          sError = "現在からの相対時間指定が不正です。\r\n" + ex.Message;
          return false; // 指定誤り
        }
      }
      sError = "時間が既に過ぎています。";
      // The quit time must be at least 10 seconds away. Example: "+5s" passes the negative check
      // and fails the 10-second check.
      if (tsDelta.TotalSeconds < 0.0)
      {
        return false;   // 指定誤り
      }
      sError = "時間が " + 10.0.ToString ("#,0") + " 秒未満です。";
      if (tsDelta.TotalSeconds < 10.0)
      {
        return false;   // 指定誤り
      }
      sError = "時間が 1 年以上です。";
      // One year is measured as the span from year 1 to year 2, which is 365 days.
      if (tsDelta > DateTime.MinValue.AddYears (1) - DateTime.MinValue)
      {
        return false;   // 指定誤り
      }
      // dtQuit changes only when every check passes.
      dtQuit = dtQuitWork;
      return true;
    }
    #endregion 終了日時指定

    // =================================================================
    #region バッファーサイズ指定
    private static bool bReadBufferSize (string sString)
    {
      // The return value is true when the setting is valid; bError holds the opposite. A single
      // value is a common size from 16 up to 1024. Twelve values are a bool followed by 11
      // sizes that fill naBufferSize, except slot 1.
      string[] saSize = sString.Split (new [] {','});
      bool bError = true;
      switch (saSize.Length)
      {
        case 1: // 共通
        {
          int nSize;
          // A single value is parsed from the whole string and only sets slot 0, without rounding.
          if (int.TryParse (sString, out nSize))
          {
            if (nSize >= 16 && nSize <= 1024)
            {
              naBufferSize[0] = nSize;
              bError = false;
            }
          }
          break;
        }

        case 12:  // 個別指定
        {
          int nI;
          int nSize;
          // The first value must parse as a Boolean, such as "true" or "false". Otherwise the
          // setting fails and bBufferSizeCommon is left unchanged.
          if (Boolean.TryParse (saSize[0], out bool bCommon))
          {
            bBufferSizeCommon = bCommon;
            for (nI = 0; nI < naBufferSize.Length; nI ++)
            {
              // Slot nI takes the value at position nI+1, so skipping slot 1 means the third value
              // is never read.
              if (nI == 1)
              {
                continue;
              }
              if (!int.TryParse (saSize[nI + 1], out nSize) ||
                  nSize < 4 ||
                  nSize > 1024)
              {
                break;
              }
               // Rounds up to a multiple of 4. Example: 5 becomes 8, while 4 and 1024 stay as they
               // are.
               nSize = (nSize + 3) / 4 * 4;
              naBufferSize[nI] = nSize;
            }
            // Success needs the loop to run to the end. A break on a bad value leaves nI short of
            // the length.
            bError = nI != naBufferSize.Length;
          }
          break;
        }
      }
      return !bError;
    }
    #endregion バッファーサイズ指定

    // =================================================================
    #region SMTP 電子メールメッセージ解読
    private static void ReadMailMessage (string sText,
                                         out string sSubject,
                                         out string sBody)
    {
      sSubject = "";
      sBody    = "";
      if (sText.Length == 0)
      {
        return;
      }
      // Regex.Unescape turns escape sequences such as \n into real characters, so a single
      // argument can carry both subject and body, and CRLF is made LF so that lines are split on
      // LF alone.
      string sWork = Regex.Unescape (sText).Replace ("\r\n", "\n");
      int nLF = sWork.IndexOf ("\n");
      if (nLF < 0)
      {
        sSubject = sWork;
        return;
      }
      // When the text starts with a line break, the subject is empty and the rest becomes the
      // body, with its line breaks left as LF.
      if (nLF == 0)
      {
        sBody = sWork.Substring (1);
        return;
      }
      // Example: the text "Hi\nline1\nline2" gives the subject "Hi" and the body "line1\r\nline2".
      sSubject = sWork.Substring (0, nLF);
      sBody = sWork.Substring (nLF + 1).Replace ("\n", "\r\n");
    }
    #endregion SMTP 電子メールメッセージ解読

    #endregion サブルーチン
  }
}
