/*
 * Handles context-menu clicks for the form's text boxes, history combo box and tray icon, and
 * checks the watch, external-command and mail settings before they are used. Each menu handler
 * switches on the label text from sMenuClicked. Any label a handler does not know is passed to
 * bCaseOpenLogFile, which handles the log-file items shared by several menus. The bCheck methods
 * report failure through three out values: the tab page to show, the control to focus and a
 * message. A null message together with a null page means the user cancelled in a dialog. On
 * success they copy the checked values into shared fields such as oCmdStgs and oMailStgs.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Windows.Forms;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Net.Mail;
using System.IO;
using Library;
using System.Net;
using Microsoft.Win32;

namespace WatchFile
{
    public partial class frWatchFile : Form
    {
        /// <summary>
        /// The selection is read before the switch, so every case sees the selection as it was when
        /// the menu was clicked. Labels the switch does not match go to bCaseOpenLogFile; in the
        /// development environment, a label nobody handles produces a message box.
        /// </summary>
        void TextBoxItemClicked(object sender, ToolStripItemClickedEventArgs e, Control oControl)
        //=================================================
        {
            // The cast throws if the sender is not a ContextMenuStrip, so this handler must be
            // attached only to context menu strips.
            ContextMenuStrip oMenuStrip = (ContextMenuStrip)sender;

            // エラー文字列のクリックは無視
            string sClicked = sMenuClicked(e);
            // The error-display and idle-time separator items are checked before the control's
            // selection is read, so clicking them does nothing at all.
            if (sClicked == "エラー表示" || sClicked == "空き時間区切り") return;

            // RTF is used only when the format option is on and the control is a RichTextBox; a
            // TextBox or ComboBox always copies plain text, whatever the option says.
            bool bRtf = bWithFormat && (oControl is RichTextBox);

            string sSelect, sAll;
            // The log-file checkbox has no text selection, so both strings stay null; the cases
            // that reach it take their path from the clicked item's Tag instead.
            if (oControl == cxLogFile) // 記録ファイル名部分右クリック
            {
                sSelect = sAll = null;
            }
            else
            {
                // The whole text is requested only for the copy-all item. If bGetControlSelection
                // returns false, the click is dropped before any case runs.
                if (!bGetControlSelection(oControl, out bool bSelected, out bool bAll,
                                              out sSelect, sClicked == csMenuCopyAll,
                                              out sAll, out bool bEditable))
                    return;
            }

            string sPath;
            switch (sClicked)
            {
                // The Tag holds the path. The path is opened as a file if one exists and as a
                // folder otherwise; if neither exists, nothing happens. The strip is closed first
                // so it does not stay above whatever opens.
                case "ファイルを開く":
                    oMenuStrip.Close();
                    sPath = (string)e.ClickedItem.Tag;
                    if (File.Exists(sPath))
                        bOpenFile(sPath);
                    else if (Directory.Exists(sPath))
                        bOpenFolder(sPath);
                    break;

                case "プロパティ":
                    oMenuStrip.Close();
                    sPath = (string)e.ClickedItem.Tag;
                    // Shows the shell's properties dialog for the path, with the form's window
                    // handle as the owner.
                    SHObjectProperties(this.Handle, SHOP_FILEPATH, sPath, null);
                    break;

                case "パスのコピー":
                    sPath = (string)e.ClickedItem.Tag;

                    // 「Shift」が押されていれば、スペース含むパスのダブルクオート括りを無効
                    if (Control.ModifierKeys != Keys.Shift)
                    {
                        // eCopyPath is tri-state: Checked always adds quotes, Indeterminate adds
                        // them only when the path contains a space, and Unchecked never does. For
                        // example, C:\My Docs\a.txt under Indeterminate is copied with surrounding
                        // double quotes. The test above compares ModifierKeys for equality, so
                        // only Shift on its own skips quoting; Shift+Ctrl does not.
                        if (eCopyPath == CheckState.Checked
                            || (eCopyPath == CheckState.Indeterminate && sPath.IndexOf(' ') >= 0)) // スペースあり
                            sPath = "\"" + sPath + "\"";
                    }

                    // eCopyPathNl is also tri-state: Checked appends CRLF, Indeterminate puts CRLF
                    // in front, and Unchecked leaves the path unchanged.
                    switch (eCopyPathNl)
                    {
                        case CheckState.Checked:
                            sPath += "\r\n";
                            break;
                        case CheckState.Indeterminate:
                            sPath = "\r\n" + sPath;
                            break;
                        default:
                            break;
                    }
                    try
                    {
                        // A clipboard failure, for example when another process holds the
                        // clipboard, is swallowed and only logged in the development environment.
                        Clipboard.SetData(DataFormats.Text, sPath);
                    }
                    catch (Exception ex)
                    {
                        if (Program.bDevEnv) LogError("TextBoxItemClicked() Clipboard.SetData() " + ex.Message);
                    }
                    break;

                // The shell menu opens at the current cursor position, and only if the path still
                // exists when the item is clicked.
                case "シェル・メニューを表示":
                    oMenuStrip.Close();
                    sPath = (string)e.ClickedItem.Tag;
                    if (File.Exists(sPath) || Directory.Exists(sPath))
                    {
                        ShellContextMenu.EResult eResult = ShellContextMenu.PopupMenu(sPath, Handle, Cursor.Position);
                        if (eResult == ShellContextMenu.EResult.Error && Program.bDevEnv)
                            LogError("TextBoxItemClicked() ShellContextMenu.EResult.Error");
                    }
                    break;

                // Cut always copies plain text, even for a RichTextBox with the format option on.
                case "切り取る":
                    try
                    {
                        Clipboard.SetData(DataFormats.Text, sSelect);
                        // The selection is removed only once it is on the clipboard.
                        ReplaceText(oControl, false, "");
                    }
                    catch (Exception ex)
                    {
                        // A zero nReportLevel suppresses error reporting for the clipboard
                        // failures in this and the next two cases.
                        if (nReportLevel != 0)
                            ProgramError("TextBoxItemClicked() Clipboard.SetData() " + ex.Message);
                    }
                    break;

                case csMenuCopyAll:
                    try
                    {
                        // sAll was filled by bGetControlSelection because the copy-all label
                        // requested the whole text.
                        Clipboard.SetData(bRtf ? DataFormats.Rtf : DataFormats.Text, sAll);
                    }
                    catch (Exception ex)
                    {
                        if (nReportLevel != 0)
                            ProgramError("TextBoxItemClicked() Clipboard.SetData() " + ex.Message);
                    }
                    break;

                case "コピーする":
                    try
                    {
                        // Copies only the selection that was read before the switch, in RTF or
                        // plain text according to bRtf.
                        Clipboard.SetData(bRtf ? DataFormats.Rtf : DataFormats.Text, sSelect);
                    }
                    catch (Exception ex)
                    {
                        if (nReportLevel != 0)
                            ProgramError("TextBoxItemClicked() Clipboard.SetData() " + ex.Message);
                    }
                    break;

                // If the clipboard cannot be read, the break inside the catch leaves the switch,
                // so the control is left unchanged. Otherwise the control gets focus back and the
                // clipboard text replaces its current selection.
                case "貼り付ける":
                    string sClip = "";
                    try
                    {
                        sClip = Clipboard.GetText();
                    }
                    catch
                    {
                        break;
                    }
                    oControl.Focus();
                    ReplaceText(oControl, false, sClip);
                    break;

                // Same as paste, except that ReplaceText is told to select everything first, so
                // the clipboard text replaces the whole content.
                case "消去後貼り付ける":
                    sClip = "";
                    try
                    {
                        sClip = Clipboard.GetText();
                    }
                    catch
                    {
                        break;
                    }
                    oControl.Focus();
                    ReplaceText(oControl, true, sClip);
                    break;

                // The two log RichTextBoxes are emptied through ClearRichTextBox; for any other
                // control, its entire text is replaced with an empty string.
                case "消去する":
                    oControl.Focus();
                    if (oControl == rtLog)
                        ClearRichTextBox(rtLog);
                    else if (oControl == rtError)
                        ClearRichTextBox(rtError);
                    else
                        ReplaceText(oControl, true, "");
                    break;

                // This and the later toggle items only flip a flag; nothing else is changed here.
                case "コピーは書式を含める":
                    bWithFormat = !bWithFormat;
                    break;

                case "フォルダを選択する":
                    oMenuStrip.Close();
                    SelectFolder();
                    break;

                case "監視設定も呼び出す":
                    bRestoreConfig = !bRestoreConfig;
                    break;

                // Removes the history entry currently selected in cmPath and moves the history
                // cursor nPathIndex back to the first entry.
                case "監視履歴を消去する":
                    int nSel = cmPath.SelectedIndex;
                    cmPath.Items.RemoveAt(nSel);
                    nPathIndex = 0; // 履歴のカーソルを先頭にする
                    break;

                case "監視履歴を全て消去する":
                    oMenuStrip.Close();
                    // The whole history list is cleared only when the message box returns OK.
                    if (MsgBoxA.MBox("監視履歴を全て消去します。", MsgBoxA.MBBtns.OKCancel, null,
                                     MsgBoxA.MBDBtn.Bt2) == DialogResult.OK)
                        cmPath.Items.Clear();
                    break;

                case "ファイルを選択する":
                    oMenuStrip.Close();
                    SelectFile();
                    break;

                // RegexSetting receives the opposite of the current bRegex, so each click switches
                // regular-expression mode on or off.
                case "正規表現で対象を指定する":
                    RegexSetting(!bRegex);
                    break;

                // The flag is flipped first, and AllowSetControl is then called with whether
                // watching is off, so the controls are updated using the new flag.
                case "監視中の設定変更を許容する":
                    bAllowSet = !bAllowSet;
                    AllowSetControl(!bWatching); // 変更処理の開始
                    break;

                // The clicked item's current check mark decides the action: checked hides the
                // regex tooltip, and unchecked shows it with the argument 600000.
                case "正規表現メモを表示する":
                    if (((ToolStripMenuItem)e.ClickedItem).Checked)
                        HideTooltipRegex();
                    else
                        ShowTipRegex(600000);
                    break;

                // Both labels lead to the same ApplyNameChanged call, after the menu is closed.
                case "対象変更を適用する":
                case "名前のコメント変更を適用する":
                    oMenuStrip.Close();
                    ApplyNameChanged();
                    break;

                case "対象抽出状況を記録する":
                    LogRegexState();
                    break;

                // rtError copies rtLog's new ReadOnly value, so the two log boxes always switch
                // together even if they were out of step before.
                case "記録を編集可能にする":
                    rtLog.ReadOnly = !rtLog.ReadOnly;
                    rtError.ReadOnly = rtLog.ReadOnly;
                    break;

                case "記録表示を停止する":
                    StopRestartLog("表示");
                    break;

                case "記録表示自動停止再開":
                    LogStopAutoClicked();
                    break;

                case "記録バッファー状況を記録":
                    LogLogQueueState();
                    break;

                // These labels, including an empty one, are accepted and ignored so that they do
                // not reach the default case.
                case "区切り文字":
                case "環境変数記入":
                case "日付などの変数記入":
                case "WatchFile 変数記入":
                case "":
                    break;

                // A label that matches no case here is offered to bCaseOpenLogFile. The message
                // box appears only in the development environment, and only when that method also
                // returns false.
                default:
                    if (!bCaseOpenLogFile(sender, sClicked, e) && Program.bDevEnv)
                        MsgBoxA.MBox("oCtMenuTextBox_ItemClicked(): Undefined: " + sClicked);
                    break;
            }
        }
        /// <summary>
        /// Handles the log-file menu items that are shared by the text-box menu and the tray menu.
        /// Every handled case ends with a goto to the common exit case, which returns true; the
        /// default returns false so that the caller can try another handler.
        /// </summary>
        bool bCaseOpenLogFile(object sender, string sClicked, ToolStripItemClickedEventArgs e)
        //============================================================
        {
            // The sender is either the strip itself or a ToolStripMenuItem. In the second case the
            // owning strip is taken from the item's Tag, and it must be there, or the cast fails.
            ContextMenuStrip oMenuStrip = sender as ContextMenuStrip;
            if (oMenuStrip == null)
                oMenuStrip = (ContextMenuStrip)((ToolStripMenuItem)sender).Tag;
            string sPath, sDir;

            switch (sClicked)
            {
                case "記録ファイルを開く":
                case "記録ファイルSを開く":
                    oMenuStrip.Close();
                    // When logging is active, the matching writer is flushed before the file is
                    // opened, so the file on disk holds every buffered line. The main-file label
                    // uses oWriter and the S label uses oWriterSummary.
                    if (bLogFile)
                        (sClicked == "記録ファイルを開く" ? oWriter : oWriterSummary).Flush();

                    // The Tag string starts with a one-character flag, followed by the path. For
                    // example, "NC:\log.txt" opens C:\log.txt with true as the second argument;
                    // any first character other than 'N' passes false.
                    sPath = (string)e.ClickedItem.Tag;
                    bOpenLogFile(sPath.Substring(1), sPath[0] == 'N');
                    goto case "記録ファイル存在時";

                case "フォルダを開く":
                    oMenuStrip.Close();
                    // The Tag holds the full path given to bOpenFolderSelect.
                    bOpenFolderSelect((string)e.ClickedItem.Tag);
                    goto case "記録ファイル存在時";

                case "フルパスをコピーする":
                    try
                    {
                        // Unlike the text-box copy cases, a clipboard failure here is always shown
                        // to the user in a message box.
                        Clipboard.SetText((string)e.ClickedItem.Tag); // フルパス取得
                    }
                    catch (Exception ex)
                    {
                        MsgBoxA.MBox("クリップボードにコピーできません。\r\n" + ex.Message);
                    }
                    goto case "記録ファイル存在時";

                case "記録ファイルはメモ帳で開く":
                case "記録ファイルは指定アプリで開く":
                    // Both labels flip the same bUseNotepad flag.
                    bUseNotepad = !bUseNotepad;
                    goto case "記録ファイル存在時";

                case "開くアプリを指定する":
                case "開くアプリを変更する":
                    oMenuStrip.Close();

                    // When an application is already set and exists, the dialog starts in its
                    // folder with its name filled in; otherwise it starts in the Program Files
                    // folder with an empty name.
                    bool bExist = sOpenLog != null && File.Exists(sOpenLog);

                    // 設定ダイアログ初期ディレクトリ設定
                    if (bExist)
                        sDir = Path.GetDirectoryName(sOpenLog);
                    else
                        sDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                    // Environment.GetFolderPath returns an empty string when the folder is not
                    // available, and in that case the dialog keeps its previous initial directory.
                    if (sDir != "")
                        oFileDialog.InitialDirectory = sDir;

                    oFileDialog.FileName = bExist ? Path.GetFileName(sOpenLog) : "";

                    // A name that does not exist can be chosen; this, like choosing a non-exe
                    // file, clears the application setting, as the dialog title says.
                    oFileDialog.CheckFileExists = false;
                    oFileDialog.CheckPathExists = true;
                    oFileDialog.Title = "開くアプリ選択(非存在やexe以外で解除)";

                    // A minimized form is restored and brought to the front first, because it owns
                    // the dialog.
                    if (WindowState == FormWindowState.Minimized)
                        ShowFrWatchFile();                // 通常化最前面にする。

                    // Cancelling the dialog leaves sOpenLog and bUseNotepad as they were.
                    if (oFileDialog.ShowDialog(this) != DialogResult.OK)
                        goto case "記録ファイル存在時"; // ダイアログ終了

                    // The choice is kept only if the file exists and its extension is .exe,
                    // compared without regard to case; for example, tool.EXE is kept and notes.txt
                    // sets sOpenLog to null. When a valid application is chosen while bUseNotepad
                    // is false, the user is asked whether to turn the flag on.
                    sOpenLog = oFileDialog.FileName;
                    // ファイルが存在し、拡張子「.exe」なら must be exist, and extension is .exe
                    if (sOpenLog == "" || !File.Exists(sOpenLog)
                     || string.Compare(Path.GetExtension(sOpenLog), ".exe", true) != 0)
                        sOpenLog = null;
                    else if (!bUseNotepad && MsgBoxA.MBox("現在、ファイルに関連付けられたアプリケーションで開くように設定されています。\r\n" +
                                                          "設定アプリで開くようにしますか。",
                                                          MsgBoxA.MBBtns.YesNo, MsgBoxA.MBIcon.Question) == DialogResult.Yes)
                        bUseNotepad = true;
                    goto case "記録ファイル存在時";


                // eLogFile sets the log-file mode: Unchecked overwrites, Indeterminate shows a
                // dialog, and Checked appends.
                case "上書きする":
                    eLogFile = CheckState.Unchecked;  // 記録モード指定
                    goto case "記録ファイル存在時";

                case "ダイアログを表示する":
                    eLogFile = CheckState.Indeterminate;
                    goto case "記録ファイル存在時";

                case "追記する":
                    eLogFile = CheckState.Checked;
                    goto case "記録ファイル存在時";

                // Flips bLogAutoFlush, the flag whose label asks for the log to be written out on
                // every file record.
                case "ファイル記録毎に書き出す":
                    bLogAutoFlush = !bLogAutoFlush;
                    goto case "記録ファイル存在時";

                case "空き時間で区切る":
                    // The XOR flips only the File bit of eLogSeparate and leaves any other bits as
                    // they were.
                    eLogSeparate ^= ESeparate.File;
                    goto case "記録ファイル存在時";

                default:
                    // The label is compared with the checkbox's current Text at run time, so this
                    // item toggles the log-file checkbox whatever that text is.
                    if (sClicked == cxLogFile.Text)
                    {
                        oMenuStrip.Close();
                        cxLogFile.Checked = !cxLogFile.Checked;
                        goto case "記録ファイル存在時";
                    }
                    return false;

                // The common exit for every handled case. C# allows a goto to a case label written
                // after the jump, so this label's position in the switch does not matter.
                case "記録ファイル存在時":
                    return true;
            }
        }
        //=================================================
        void ReplaceText(Control oControl, bool bAll, string sReplace)
        //=================================================
        {
            // Replaces the selection of a TextBox, RichTextBox or ComboBox with sReplace, or
            // replaces the whole text when bAll is true. When nothing is selected, setting
            // SelectedText inserts at the caret. Any other control type is reported and left
            // unchanged.
            TextBoxBase oTextBoxBase = null; // RichTextBox base class
            ComboBox oComboBox = null;

            // Both TextBox and RichTextBox derive from TextBoxBase, so one reference can handle
            // either of them.
            if (oControl is TextBox || oControl is RichTextBox)   // TextBoxBase と書けないので無理やり
                oTextBoxBase = (TextBoxBase)oControl;
            else if (oControl is ComboBox)                         // directly from ToolStripControlHost
                oComboBox = (ComboBox)oControl;
            else
            {
                // For an unknown type both references stay null, so the selection and replacement
                // steps below do nothing.
                if (nReportLevel != 0)
                    ProgramError("ReplaceText(): sType: " + oControl.GetType().ToString());
            }

            // 入れ替え
            if (bAll) // 全選択
            {
                if (oTextBoxBase != null)
                    oTextBoxBase.SelectAll();
                else if (oComboBox != null)
                    oComboBox.SelectAll();
            }

            if (oTextBoxBase != null)
                oTextBoxBase.SelectedText = sReplace;
            else if (oComboBox != null)
                oComboBox.SelectedText = sReplace;
        }
        // 記録ディスク容量不足の監視
        //============================
        bool bDiskFull()
        {
            // A drive that is not ready counts as full, so file logging stops instead of failing
            // when it writes.
            if (!oDriveInfo.IsReady) return true;

            // nLogDiskFree is in mebibytes, and the long literals make the multiplication 64-bit.
            // For example, 100 gives a threshold of 104,857,600 bytes.
            return oDriveInfo.AvailableFreeSpace < nLogDiskFree * 1024L * 1024L;
        }

        //  ファイル記録するメインルーチン
        void WriteLogFile(StreamWriter oWrtr, string sMsg, bool bNewLine = true)
        //====================================
        {
            // The drive is queried only once every nLogCheck calls. With nLogCheck at 100, calls 1
            // to 99 just write, and call 100 resets the counter and checks the drive. When the
            // disk is full, logging is turned off, the checkbox is cleared and the current message
            // is not written.
            nLogFileCount++;
            if (nLogFileCount >= nLogCheck)
            {   // 記録回数が一定回数に達したら確認
                nLogFileCount = 0;
                if (bDiskFull())
                {   // ディスク容量不足
                    bLogFile = false;   // 記録中止
                    // While watching, the problem goes to the error log instead of a modal box, so
                    // the watch is not blocked.
                    if (bWatching)
                        LogError("ディスク容量不足");
                    else
                        MsgBoxA.MBox("ディスク容量不足のため、ファイルへの記録を終了します。");
                    cxLogFile.Checked = false;
                    return;
                }
            }
            oWrtr.Write(sMsg);
            if (bNewLine)
                oWrtr.Write("\r\n");
        }
        //=================================================
        void taTabPage_KeyUp(object sender, KeyEventArgs e)
        //=================================================
        {
            // F1 opens help for the selected tab. The topic number is the tab's Tag, which must
            // hold a boxed int for the cast to succeed.
            if (e.KeyCode == Keys.F1) // 設定画面ごとのヘルプ
            {
                TabControl oTabControl = (TabControl)sender;
                Program.ShowHelp((int)oTabControl.SelectedTab.Tag);
            }
        }
        // 今回の入力値保存 a this time input values save
        //=====================================
        bool bCheckWatch(out TabPage oPage, out Control oFocus, out string sError)
        //=====================================
        {
            // Each check sets sError, and where needed oPage and oFocus, before its test, so any
            // early return already carries the right message. Only after every check passes are
            // the watch fields written, so a failure leaves the previous watch settings in place.
            sError = null;
            string sPath = cmPath.Text;

            oPage = pgWatch; // オプション画面の「監視対象」
            oFocus = cmPath;
            sError = "監視するパスを指定してください。";
            if (sPath.Length == 0)
                return false;

            sError = "監視するパスに不正な文字が含まれています。";
            // Fails on the first character that appears in the platform's list of invalid path
            // characters.
            foreach (char cInvalid in Path.GetInvalidPathChars())
            {
                if (sPath.IndexOf(cInvalid) >= 0)  // パスに禁止文字が含まれていた
                    return false;
            }

            // 正規化とパスの後ろに End separator がついていれば取る
            // Normalization and remove the trailing Separator
            try
            {
                // GetFullPath resolves a relative path against the current directory and throws on
                // a malformed one, which the catch reports. A root such as C:\ has no directory
                // part, so it keeps its separator, while C:\Work\ becomes C:\Work.
                sPath = Path.GetFullPath(sPath);

                // パスにディレクトリ部があり、＿区切りで終わっていれば、末尾区切りをとる
                // If the path has a directory part and ends with a separator, end separator is removed
                string sDir = Path.GetDirectoryName(sPath);                  // まずディレクトリ部を取り出し
                if (sDir != "" && sDir != null && sPath.EndsWith(sPathSep))  // ディレクトリ部有りで末尾が区切りなら
                    sPath = sPath.Substring(0, sPath.Length - 1);           // 末尾の区切りを削る
            }
            catch // sPath にパスが渡らなかった場合  When the pass is not passed to sPath
            {
                sError = "監視するパスの指定に誤りがあります。";
                return false;
            }

            // 規定のファイルシステム監視クラスに値を設定
            // Set values in watch file systems
            sError = "監視するパスが存在しません。";
            // The path must be an existing directory; a path to a file fails here.
            if (!Directory.Exists(sPath))
                return false;

            try
            {
                // Every watcher gets the same path. A path the watcher rejects throws, which is
                // reported as not settable.
                foreach (FileSystemWatcher oWatcher in oaWatchers)
                    oWatcher.Path = sPath;
            }
            catch
            {
                sError = "監視するパスを設定できません。";
                return false;
            }

            // Errors from reading the name are focused on tbName. bReadNameInput also fills the
            // sPattern, sDeselect and sComment fields.
            oFocus = tbName;
            string sName = null;
            if (!bReadNameInput(bRegex, ref sName, out sPattern, out sDeselect, out sComment,
                                out sError))
                return false;

            // The regular expression is built only in regex mode, after the name inputs have been
            // read.
            if (bRegex)
                SetRegexPattern(); // 正規表現作成 Generate RegularExpressions

            bool bEachDir = cxEach.Checked;

            // If ただし、監視項目かファイルまたはフォルダが 1つも設定されていなければ無効というチェック
            // However, if no file or folder is set, it is invalid
            int nItem;
            // The loop stops at the first checked watch item, so nItem equal to the array length
            // means no item is checked.
            for (nItem = 0; nItem < oaWatchItem.Length; nItem++) //    ↓監視項目数
                if (oaWatchItem[nItem].Checked)
                    break;
            sError = "監視項目が 1つも設定されていません。";
            oPage = pgWatchItem;
            oFocus = null;
            if (nItem >= oaWatchItem.Length)
                return false;

            // Applies only when watching is not per-folder and both the file-name and folder-name
            // filters are on. In that case the create, delete and rename boxes for files and for
            // folders must match in pairs. The items tab is shown during the dialog, and the tab
            // that was selected before is restored afterwards.
            if (!bEachDir && cxFileName.CheckState != CheckState.Unchecked &&
                cxDirectoryName.CheckState != CheckState.Unchecked)
                if (cxFileCreate.Checked != cxDirCreate.Checked || cxFileDelete.Checked != cxDirDelete.Checked
                 || cxFileRename.Checked != cxDirRename.Checked)
                {
                    oPage = taWatchFile.SelectedTab;
                    if (oPage != pgWatchItem)
                        taWatchFile.SelectedTab = pgWatchItem;
                    switch (MsgBoxA.MBox("「" + cxEach.Text + "」が非設定でファイルとフォルダを同時に監視する場合は\r\n" +
                        "Windows の制限により、監視項目は同じでなくてはいけません。\r\n\n" +
                        "「" + cxEach.Text + "」に変更しますか？\r\n\n" +
                        "［はい(Y)］「" + cxEach.Text + "」に変更する。\r\n" +
                        "［いいえ(N)］監視項目を追加してファイルとフォルダを同じにする。\r\n" +
                        "［キャンセル］監視をキャンセルする。",
                        MsgBoxA.MBBtns.YesNoCancel, MsgBoxA.MBDBtn.Bt3))
                    {
                        // Yes switches to per-folder watching, which removes the need for matching
                        // items.
                        case DialogResult.Yes:
                            cxEach.Checked = true;
                            break;

                        // No makes each mismatched pair match by checking both boxes; see
                        // SameSetting.
                        case DialogResult.No:
                            SameSetting(cxFileCreate, cxDirCreate);
                            // 「作成」ラベルは「作成、上書き」なので、これが一致していいか微妙かもしれない
                            SameSetting(cxFileDelete, cxDirDelete);
                            SameSetting(cxFileRename, cxDirRename);
                            break;

                        // Cancel returns with a null message and a null page, which marks a user
                        // cancel rather than an error.
                        default:
                            sError = null;
                            oPage = null;
                            return false;
                    }
                    taWatchFile.SelectedTab = oPage;
                }

            // Reached only when every check has passed: the validated path and name are stored,
            // and the configuration code is computed together with its short and full
            // descriptions.
            sWatchPath = sPath;                  // 監視対象ディレクトリ
            sWatchName = sName;                  // 監視対象名
            sWatchHex = sWatchConfigCode(out uWatchConfig);  // 監視動作設定
            sWatchText = sConfigDesc(uWatchConfig, true, 0);
            sWatchTextFull = sConfigDesc(uWatchConfig, false, 0);

            oPage = null; oFocus = null; sError = null;
            return true;
        }
        // 外部コマンドの入力チェック
        // External Command validation and work preparation
        //=====================================
        bool bCheckAndPrepareRunCmd(out TabPage oPage, out Control oFocus, out string sError)
        //=====================================
        {
            // Checks the external command and its arguments. On success, the values are copied
            // into oCmdStgs and, while watching, the inhibit timer and tooltip are refreshed. A
            // user cancel at any dialog returns false with a null message.
            sError = null;
            oPage = pgAction1;
            oFocus = tbRunCmd;

            // 「.NET Framwork では、'（シングルクォート）は単なる文字のためコメント促す
            string sCmd = tbRunCmd.Text.Replace("\"", ""); // パス付けていたかもしれないのでとっておく
            // Double quotes are removed from the command so that a quoted path can still be
            // checked as a path.
            string sArg = tbRunArg.Text;
            if (sCmd.IndexOf("'") != -1 || sArg.IndexOf("'") != -1)
            {
                TabPage oSelect = taWatchFile.SelectedTab;
                taWatchFile.SelectedTab = pgAction1;
                if (MsgBoxA.MBox("（確認）外部コマンド、または、引数に '（シングル・コーテーション）が含まれています。" +
                                  "Windows(.NET Framework) は ' を単なる文字として扱います。",
                                  MsgBoxA.MBBtns.OKCancel) == DialogResult.OK)
                    taWatchFile.SelectedTab = oSelect;
                else
                {
                    sError = null;
                    oPage = null;
                    return false;
                }
            }

            // 外部コマンド設定ミスリードの対処、指定がありコマンド項目が空でもOKだったが2005/09/26修正
            // If there is a specified but empty command and OK fix Sep/2005
            if (sCmd == "")
            {
                sError = "外部コマンドを「" + cxRunCmd.Text + "」が指定されていますが「" + laRunCmd.Text + "」が入力されていません。";
                return false;
            }

            // コマンドにパス使用できない文字が含まれていたとき Invalid path characters
            int nPos = sCmd.IndexOfAny(Path.GetInvalidPathChars());
            if (nPos != -1)
            {
                sError = "コマンドにファイルパス使用できない文字が含まれています。\r\n" +
                         string.Format("{0} 文字目の「{1}」はパスには使用できない文字です。",
                         nPos, sCmd[nPos]);
                return false;
            }

            // 2019/07 ファイル名（ファイル名はあるか、使用できない文字が混じっていないか）check for a file name issues
            string sFile = Path.GetFileName(sCmd);
            if (sFile == "")
            {
                sError = "コマンドにファイル名がありません。";
                return false;
            }
            nPos = sFile.IndexOfAny(Path.GetInvalidFileNameChars());
            if (nPos != -1)
            {
                sError = "コマンドのファイル名に使用できない文字が含まれています。\r\n" +
                         string.Format("{0} 文字目の「{1}」は使用できない文字です。",
                         nPos, sFile[nPos]);
                return false;
            }

            // 外部コマンドファイルが存在するか
            // If the file not exists
            string sExe = (bExpandEnv ? Environment.ExpandEnvironmentVariables(sCmd) : sCmd);
            bool bExist = SearchExeFile(sExe, null, null) != null;
            if (!bExist)
            {
                // 現時点では存在しないが、記録実行時まで待機を許容
                // For the case of being a file that does not exist at present
                TabPage oSelect = taWatchFile.SelectedTab;
                taWatchFile.SelectedTab = pgAction1;
                if (MsgBoxA.MBox("指定された外部コマンドが見つかりません。\r\n" +
                                 "このまま継続しますか。\r\n" +
                                 "継続した場合、変化検出時にあれば実行します。",
                                 MsgBoxA.MBBtns.YesNo) != DialogResult.Yes)
                {
                    sError = null;
                    oPage = null;
                    return false;
                }
                taWatchFile.SelectedTab = oSelect;
            }

            // まだ終了していない実行中のコマンドがあり、最大数になっている場合
            //「loCommand.Count < nCmdMax ||～」判定はこの if に入る前に済んでいる
            // At MAX number of commands is currently running.
            // ( "loCommand.Count < nCmdMax froze" has already been judged before
            // it goes into this "if"
            int nCmd = loCommand.Count;
            if (nCmd != 0 && bCmdMax)
            {
                StringBuilder sb = new StringBuilder("以前に起動した外部コマンド");
                if (nCmd > 1) sb.Append(" ").Append(nCmd.ToString("#,0")).Append(" プロセス");
                sb.Append("がまだ実行中です。\r\n" +
                          "このまま継続しますか？\r\n\n" +
                          "［はい(Y)］新たな外部コマンド数は ")
                  .Append(Math.Max(nCmdMax - nCmd, 0).ToString("#,0")).Append(" に制限される。\r\n" +
                          "［いいえ(N)］実行中のコマンドを終了する。\r\n" +
                          "［キャンセル］" + (bWatching ? "「" + cxRunCmd.Text + "」" : "監視") + "をキャンセルする。\r\n\n");
                AppendCommandList(sb); // ist 表示に表示名格納
                switch (MsgBoxA.MBox(sb.ToString(), MsgBoxA.MBBtns.YesNoCancel))
                {
                    case DialogResult.Yes:
                        break;

                    // No ends every running command before the new settings are stored.
                    case DialogResult.No:   // 終了する
                        TerminateCommandAll(false, false);
                        break;

                    default:
                        oPage = null;
                        oFocus = null;
                        return false;
                }
            }

            // 外部コマンド状態、直前の値を保持 preserve values as valid setting
            oCmdStgs.sCmdPath = sCmd;
            oCmdStgs.sCmdArgs = sArg;
            oCmdStgs.bCmdMinimize = cxCmdMinimize.Checked;
            oCmdStgs.nCmdMax = nCmdMax;
            oCmdStgs.nCmdDelay = nCmdDelay;
            oCmdStgs.nCmdInhibit = nCmdInhibit;
            oCmdStgs.eCmdRun = eCmdRun;
            bCmdLogMax = false;

            // 監視中なら表示更新はこの位置が好ましい Better position
            // この時点で監視中にクラス情報を書き換わっていないから留意。
            // Caution, do not change the class information during running
            if (bWatching)
            {
                // 他の外部コマンド制限も再登録 Reregister when a command registered
                if (oCmdStgs.nCmdInhibit > 0)
                {
                    // While watching, the inhibit timer is re-armed for the time that remains. For
                    // example, an inhibit of 30 s with the last run 12 s ago gives an interval of
                    // 18000 ms. Ten milliseconds or less is treated as already expired.
                    double dMSec = oCmdStgs.nCmdInhibit * 1000d - (DateTime.Now - dtInhRunCmd).TotalMilliseconds;
                    if (dMSec > 10)
                    {
                        tmCmdInhibit.Interval = (int)dMSec;
                        tmCmdInhibit.Start();
                    }
                }
                SetTooltipCmd();
            }
            return true;
        }
        //====================================
        bool bCheckAndPrepareMail(out TabPage oPage, out Control oFocus, out string sError)
        //====================================
        {
            // Checks the mail settings and applies them to oSmtpClient step by step. sError is set
            // before each step, so an exception anywhere in the try is returned with the message
            // for the step that failed. For example, an invalid sender address makes new
            // MailAddress throw, and the sender message is reported.
            sError = null;
            string sTo = tbMailTo.Text.Trim(), sSvr = tbSmtpServer.Text.Trim(), sFrom = tbMailFrom.Text.Trim();
            oPage = null; oFocus = null;

            // 実際にメール送信中かどうかは別の問題  Delays in the transmission process
            sError = "現在、前の設定で送信しようとしているメールがあります。\r\n" +
                     "このため新たに設定できません。\r\n" +
                     "送信準備の完了を待つか、メール送信を中止する必要があります。";
            // While earlier mail is still waiting to be prepared, the settings cannot change; no
            // page or focus is given.
            if (bMailWaiting)
                return false;

            oPage = pgAction2;
            oFocus = tbMailTo;
            List<MailAddress> loTo, loBcc; // この return で スコープ抜けたし、try 前に宣言
            List<MailAddress> loErrTo = null, loErrBcc = null;

            try // 入力値チェック input value check
            {
                // The recipient field must hold at least one address. The error-mail list is read
                // with bIgnore set to true, so it may be empty.
                ReadMailTo(sTo, "メールの「" + laMailTo.Text + "」",
                           out loTo, out loBcc, out sError, false); // メールの To チェック
                if (sError != null)
                    return false;
                if (bMailError)
                {
                    oFocus = null; // エラー出力先はここが「oReplyTo.sTo」でも tbMailError ではない
                    ReadMailTo(oMailError.sTo, "エラーメールの宛先 ",
                               out loErrTo, out loErrBcc, out sError, true); // エラー管理メールの To チェック
                    if (sError != null)
                        return false;
                }

                oFocus = tbSmtpServer; // 実際には制限値チェック直後のほうがよいが整理
                sError = "「" + laSmtpServer.Text + "」が入力されていません。";
                if (sSvr == "")
                    return false;

                bool bTls = cxUseTls.Checked;                      // 暗号化設定
                string sUser = tbUser.Text.Trim(), sPassword = tbPassword.Text;

                sError = "「" + laSmtpServer.Text + "」の指定に誤りがあります。";
                oSmtpClient.Host = sSvr;

                sError = laSmtpServer.Text + "との「" + grCredential.Text + "」の指定に誤りがあります。\r\n" +
                                             "修正してください。";
                oFocus = null; // 選択しない
                // Anonymous sends no credentials. User and password requires a user name, though
                // the password may be empty. System uses the logged-on user's default network
                // credentials. If none of the three is selected, the check fails.
                if (rbAnonymous.Checked)
                {   // 匿名の場合  anonymous
                    oSmtpClient.Credentials = null;
                    oSmtpClient.UseDefaultCredentials = false;
                }
                else if (rbUserPass.Checked)
                {   // ユーザ、パスワード User password
                    sError = "「" + grCredential.Text + "」で「" + rbUserPass.Text +
                             "」が指定されていますが「" + laUser.Text + "」が入力されていません。";
                    oFocus = tbUser;
                    if (sUser == "")
                        return false;

                    sError = "ユーザとパスワードの指定に誤りがあります。";
                    oSmtpClient.Credentials = new NetworkCredential(sUser, sPassword);
                }
                else if (rbSystem.Checked)  // 現在のユーザのログオン情報を使用する場合 system
                {
                    oSmtpClient.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                else
                {
                    sError = laSmtpServer.Text + "との「" + grCredential.Text + "」が選択されていません。";
                    return false;
                }
                oSmtpClient.EnableSsl = bTls;

                sError = "「" + laPort.Text + "」の指定に誤りがあります。";
                oFocus = tbPort;
                string sPort = tbPort.Text.Trim();
                int nPort;
                // An empty port uses the default for the TLS setting; any other value must parse
                // as an integer from 1 to cnPortMax.
                if (sPort == "")
                    nPort = bTls ? cnPortTls : cnPortNoTls;
                else if (!int.TryParse(sPort, out nPort) || nPort < 1 || nPort > cnPortMax)
                    return false;
                oSmtpClient.Port = nPort;

                sError = "「" + laMailFrom.Text + "」の指定に誤りがあります。";
                oFocus = tbMailFrom;
                // An empty sender address is replaced by the result of MailFrom().
                oMailFrom = (sFrom == "" ? MailFrom() : new MailAddress(sFrom)); // 送信元

                // The connection is kept idle only briefly, for one second, so it
                // is not held open between sends. Mono's SmtpClient has no ServicePoint.
                if (Type.GetType("Mono.Runtime") == null)
                    oSmtpClient.ServicePoint.MaxIdleTime = cnMsecPerSec; //念のためほんの少しだけ持っている
            }
            catch
            {
                return false;
            }

            // 実行中の未送信メール送信要求が最大数になっている場合
            // At MAX number of sending requests currently running.
            int nMail = quMail.Count;
            // Asks the user only when mail is still queued and bMailMax is set. The free slots
            // shown are nMailMax minus the queued count, but never below zero; with nMailMax 10
            // and 4 queued, 6 is shown.
            if (nMail > 0 && bMailMax) // If the MAX number is in effect and the wait is over
            {   // 備忘) 送信中はそれぞれ異なるメンバーが処理中なので、やたらな操作は鬼門
                // For a single queued mail the first element is null, and string.Concat treats
                // null as empty, so no count is shown.
                string[] saMsg = { nMail == 1 ? null : nMail.ToString() + " ",
                                   "メールの送信がまだ完了していません。このまま継続しますか？\r\n\n" +
                                   "［はい(Y)］新たに保持できるメール数は ",
                                   Math.Max(nMailMax - nMail, 0).ToString("#,0"),
                                   " に制限される。\r\n［いいえ(N)］処理中のメールを中止・破棄する。\r\n" +
                                   "［キャンセル］",
                                   bWatching ? "「" + cxSendMail.Text + "」" : "監視",
                                   "をキャンセルする。" };
                switch (MsgBoxA.MBox(string.Concat(saMsg), MsgBoxA.MBBtns.YesNoCancel))
                {
                    case DialogResult.Yes:
                        break;

                    // No cancels the mail that is still in process before the new settings are
                    // stored.
                    case DialogResult.No:   // 終了する
                        bCancelSendMail();  // Mail Class already has been updated but it doesn't matter
                        break;

                    default:
                        sError = null;
                        oPage = null;
                        oFocus = null;
                        return false;
                }
            }

            // Snapshots the validated mail settings into oMailStgs. The subject and body are taken
            // only when a specific message is set; otherwise they are empty strings.
            sError = null; // メール送信環境の整備と検査を兼ねて送信メール構成要素の準備
            oMailStgs.sMailTo = sTo;                   // Preserve Message body and applied destination.
            oMailStgs.bMailSpec = bMailSpec;           // Preserve Message body and applied destination.
            oMailStgs.sMailSubject = bMailSpec ? oMailSpecific.sSubject : "";
            oMailStgs.sMailBody = bMailSpec ? oMailSpecific.sBody : "";
            oMailStgs.loMailTo = loTo;
            oMailStgs.loMailBcc = loBcc;
            oMailStgs.loReplyTo = loReplyTo;

            oMailStgs.bMailError = bMailError;
            if (bMailError)
            {
                // When the error-mail To and Bcc lists are both empty, error mails go to the
                // normal recipients.
                bool bSame = loErrTo.Count + loErrBcc.Count == 0;
                oMailStgs.loMailErrorTo = bSame ? loTo : loErrTo; // 入力ミスがなければ正常送信があり得るので
                oMailStgs.loMailErrorBcc = bSame ? loBcc : loErrBcc;
                oMailStgs.sMailErrorSubject = oMailError.sSubject;
                oMailStgs.sMailErrorBody = oMailError.sBody;
            }
            oMailStgs.bMailConfig = bMailConfig;
            oMailStgs.nMailMax = nMailMax;
            oMailStgs.nMailDelay = nMailDelay;
            oMailStgs.nMailCharMax = nMailCharMax;
            oMailStgs.nMailInhibit = nMailInhibit;
            oMailStgs.bMailAttach = bMailAttach;
            oMailStgs.nMailAttMax = nMailAttMax;
            oMailStgs.nMailAttMargin = nMailAttMargin;
            oMailStgs.lMailAttSizeMax = lMailAttSizeMax;
            bMailLogMax = false;

            if (bWatching) // 監視中ならリアルタイム表示  Real-time display if you are watching
            {
                // 他の外部コマンド制限も再登録 Reregister when a command registered
                if (oMailStgs.nMailInhibit > 0)
                {
                    // Re-arms the mail inhibit timer for the remaining time, in the same way as
                    // for external commands.
                    double dMSec = oMailStgs.nMailInhibit * 1000d - (DateTime.Now - dtInhMail).TotalMilliseconds;
                    if (dMSec > 10)
                    {
                        tmMailInhibit.Interval = (int)dMSec;
                        tmMailInhibit.Start();
                    }
                }
                SetTooltipMail();
            }
            return true;
        }
        //==============================
        void ReadMailTo(string sTo, string sName, out List<MailAddress> loTo, out List<MailAddress> loBcc, out string sError, bool bIgnore)
        //==============================
        {
            loTo = new List<MailAddress>();
            loBcc = new List<MailAddress>();
            sError = sName + "To 指定に誤りがあります。";

            string[] slSep = sTo.Split(';', '；'); // 全角も OK (2017)
            // More than one semicolon gives more than two parts, and the input is rejected with
            // the To error message.
            if (slSep.Length > 2) // セミコロン区切りだけでも変
                return;

            try
            {
                string[] slPart = slSep[0].Split(',', '、', '，');
                foreach (string sP in slPart)
                {
                    string sAdrs = sP.Trim();
                    if (sAdrs.Length != 0)
                        loTo.Add(new MailAddress(sAdrs));
                }

                if (slSep.Length > 1)
                {
                    sError = sName + "Bcc 指定に誤りがあります。";
                    slPart = slSep[1].Split(',', '、', '，');
                    foreach (string sP in slPart)
                    {
                        string sAdrs = sP.Trim();
                        if (sAdrs.Length != 0)
                            loBcc.Add(new MailAddress(sAdrs));
                    }
                }
            }
            catch (Exception ex)
            {
                // The MailAddress exception text is added to whichever message, To or Bcc, was
                // current when the exception was thrown.
                sError = sError + ex.Message;
                return;
            }

            // No addresses at all is an error unless bIgnore is set; a null sError means success.
            sError = sName + "が入力されていません。";
            if (!bIgnore && loTo.Count == 0 && loBcc.Count == 0)
                return;                                            // エラーメールの場合は To が空許可

            sError = null;
        }
        // 変化の項目が一致するよう調整
        // same main item of change detection if not conflict click in case
        // 監視項目cxFile なら、cxDir はチャックをつける。
        // check the [cxDir(Directory)] if [cxFile(File)] is checked
        //=================================
        void SameSetting(CheckBox oCxA, CheckBox oCxB)
        //=================================
        {
            // Matching boxes are left alone. A mismatched pair always ends with both boxes checked
            // and is never unchecked; for example, file create checked with folder create
            // unchecked becomes both checked.
            if (oCxA.Checked == oCxB.Checked)  // Set the same item check mark check
                return;

            oCxA.Checked = true;
            oCxB.Checked = true;
        }
        //=================================
        void tmScroll_Tick(object sender, EventArgs e)
        //=================================
        {
            // The timer is stopped so that it fires once. tmViewAdjLog scrolls rtLog, and any
            // other timer scrolls rtError.
            Timer oTimer = (Timer)sender;
            oTimer.Stop();
            RichTextBox rtb = (oTimer == tmViewAdjLog) ? rtLog : rtError;

            // 最終行の先頭列にカレット移動
            RtbLastLineFirstColDo(rtb, true);
        }
        //=================================
        void cxUseTls_CheckedChanged(object sender, EventArgs e)
        {
            /* 現在の TLS を含んだ設定が 465 で以前のそれが 25(TLSあり 587)は良いが、
            そうでない場合はホストで PORT 全部入力するしかない */
            if (!bPortInput)
                SetTbPort();
        }
        /// <summary>
        /// The watch tooltip is refreshed only while not watching, so bWatching is always false
        /// when it is passed here.
        /// </summary>
        private void cxClear_CheckedChanged(object sender, EventArgs e)
        {
            if (!bWatching)
                SetTooltipWatch(bWatching);
        }
        //===================================
        void oCtMenuNi_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        //===================================
        {
            // Tray-icon menu handler. The strip is closed before any action, so it does not stay
            // open above dialogs or the restored window.
            string sClicked = sMenuClicked(e);
            ((ContextMenuStrip)sender).Close();

            switch (sClicked)
            {
                // Start and stop both go to WatchStartStopClicked, which receives the click event
                // arguments.
                case "監視を開始する":
                case "監視を停止する":
                    WatchStartStopClicked(e);
                    break;

                case "元のサイズに戻す":
                    ShowFrWatchFile();
                    break;

                case "最小化する":
                    WindowState = FormWindowState.Minimized;
                    break;

                case "最前面にする":
                    Activate();
                    break;

                case "説明書を開く":
                    // The tray menu's help opens the fixed topic number 39.
                    Program.ShowHelp(39);
                    break;

                case "終了する":
                    // bCloseForm is set first, so it is already true when Close() raises the
                    // form's closing events.
                    bCloseForm = true;
                    Close();
                    break;

                // The icon header label is accepted and does nothing.
                case "通知領域アイコン":
                    break;

                default:
                    // Log-file items are tried first; anything else goes on to oCtMenu_ItemClicked
                    // with the same sender and arguments.
                    if (!bCaseOpenLogFile(sender, sClicked, e))
                        oCtMenu_ItemClicked(sender, e);
                    break;
            }
        }
    }
}
