/*
 * Sets up the main watch form when it loads and builds the tooltips for its buttons, log panes and
 * command and mail checkboxes. It also keeps the settings file in memory as a list of lines
 * (lsIniFile), which can be read, edited by section and key, and written back. Comma-separated
 * numeric settings are parsed against a range. A password is encrypted with a key, as DES Base64
 * text with the padding removed. The load handler calls many setup helpers, so it relies on the
 * settings fields already holding their values.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Management;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using Library;
using Microsoft.Win32;

namespace WatchFile
{
    public partial class frWatchFile : Form
    {
        #region Load
        private void frWatchFile_Load(object sender, EventArgs e)
        {
            // 書き込みの実行が重なって落ちるのを防止する。
            typeof(Control).GetProperty("DoubleBuffered", System.Reflection.BindingFlags.SetProperty
                | System.Reflection.BindingFlags.Instance
                | System.Reflection.BindingFlags.NonPublic)
                .SetValue(rtError, true, null);

            typeof(Control).GetProperty("DoubleBuffered", System.Reflection.BindingFlags.SetProperty
                | System.Reflection.BindingFlags.Instance
                | System.Reflection.BindingFlags.NonPublic)
                .SetValue(rtLog, true, null);
            typeof(Control).GetProperty("DoubleBuffered", System.Reflection.BindingFlags.SetProperty
                | System.Reflection.BindingFlags.Instance
                | System.Reflection.BindingFlags.NonPublic)
                .SetValue(lvSummary, true, null);

            SetTooltipRtError();
            sTtRtLog = "動作履歴や監視結果などを表示します。\r\n" +
                "エラー表示は右クリックして「エラー表示」\r\n" + "で設定します。";
            SetTooltipRtLog(sTtRtLog, false);
            SetTooltipBtClearLog();
            if (eCmdMailBt == CheckState.Unchecked)
            {
                ttGeneral.SetToolTip(btFile, csBtFileTip);
                ttGeneral.SetToolTip(btFolder, csBtFolderTip);
            }
            SetTooltipWatch(false);
            SetTooltipBtNormalSetting();
            ttGeneral.SetToolTip(laMailTo, ttGeneral.GetToolTip(tbMailTo));
            SetConfigAndLaWatchItemTip();
            SetTooltipCmd();
            SetTooltipMail();
            SetTooltipBufferSize(true, true);
            // 効果音停止中に設定されている場合を考慮する。
            // 効果音停止を解除しても効果音復帰までは無効にしておく。
            bPlaySound = false;
            SetTooltipBtLogStop();
            SetTooltipBtLogPause();

            // ボタンクリックを動作させるメソッドと、アイコンクリック時に右クリックメニューを表示させるメソッドに毎回チェックが入るので、
            // 見つからなかったときに行われる例外処理が原因で起動が重くなるようだ。そこで、最初に取得しておいて、毎回動的に横取りする。
            System.Reflection.BindingFlags bf = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            // The MethodInfo objects are looked up once and kept in fields. Later clicks and
            // tray-menu calls can then invoke them without searching again. A failure is only
            // reported in the development environment; the field stays null.
            try { oMiBtClick = typeof(Button).GetMethod("OnClick", bf); }
            catch (Exception ex) { if (Program.bDevEnv) { MsgBoxA.MBox("frWatchFile_Load(): GetMethod(OnClick) failed.\r\n" + ex.Message); } }
            try { oMiNiShowCtm = typeof(NotifyIcon).GetMethod("ShowContextMenu", bf); }
            catch (Exception ex)
            {
                if (Program.bDevEnv) { MsgBoxA.MBox("frWatchFile_Load(): GetMethod(ShowContextMenu) failed.\r\n" + ex.Message); } // 失敗してもアプリは動きます。
            }
            // When ShowContextMenu could not be found, the tray menu's Opening event is hooked
            // instead. The handler is also run once with null arguments so the menu starts out
            // prepared.
            if (oMiNiShowCtm == null)
            {
                oCtMenuNi.Opening += new System.ComponentModel.CancelEventHandler(oCtMenuNi_Opening);
                oCtMenuNi_Opening(null, null);
            }

            SetTipSysTrayIcon(null);

            SetBtClearAllLabel();
            // With a saved location, the form is moved there. Otherwise the current desktop
            // position is recorded, so oLocation always holds a value after load.
            if (bLocation)
            {
                this.SetDesktopLocation(oLocation.X, oLocation.Y);
            }
            else
            {
                oLocation = this.DesktopLocation;
            }
            // ヘルプ生成。
            string rtfTemplate = Properties.Resources.Information;
            string sPdf = "file:" + Application.ProductName + ".pdf";
            string sApp = FileVersionInfo.GetVersionInfo(typeof(frWatchFile).Assembly.Location).FileDescription
                + "（" + Application.ProductName + " Version " + Application.ProductVersion
                + (Program.bDevEnv ? " Build " + CMy.BuildDate.ToString("yyyy/MM/dd HH:mm") : "") + "）";
            rtHelp.Rtf = rtfTemplate.Replace("%ABOUT%", System.Text.RegularExpressions.Regex.Replace(sApp, "[^\\x00-\\x7F]", m => "\\u" + (short)m.Value[0] + "?")).Replace("%URIHELP%", sPdf);
            this.rtLog.AllowDrop = true;
            rtLog.DragEnter += new DragEventHandler(FolderFileDragEnter);
            rtLog.DragDrop += new DragEventHandler(FolderFileDragDrop);
            // 状態表示画面の本設定。
            nErrorHeight = tbError.Height;
            nLogHeight = tbLog.Height;
            SetLogViewHeight(null); // 含むログ画面の調整。
                                    // トレイアイコン表示を制御。
            SetNotifyIconAndShowInTaskbar();
            if (nTabPage >= 0)
            {
                // nTabPage packs both tab indexes as tens and units: 21 selects tab 2 of
                // taWatchFile and tab 1 of taSummary. A negative value leaves the tabs as they
                // are.
                this.taWatchFile.SelectedIndex = nTabPage / 10;
                this.taSummary.SelectedIndex = nTabPage % 10;
            }
            SetBtFileAndFolder();
            bDisable = false;
            this.cmBufferSize.SelectedIndex = bBufferSizeCommon ? 0 : 1;
            this.WindowState = eFormState;
            SetBtLogStopAndPause();
            // Show followed by Hide makes the receiver form create its window while leaving it
            // invisible.
            oCmdReciever = new fmCmdReciever(this);
            oCmdReciever.Show();
            oCmdReciever.Hide();

            // スクリーンの設定を変えると発行されるイベント。
            SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEventsDisplaySettingsChanged);
        }

        /// <summary>
        /// [ファイル][フォルダ]ボタン。
        /// </summary>
        private void SetBtFileAndFolder()
        {
            SetBtFile();
            SetBtFolder();
        }
        private void SetBtFile()
        { SetBtFileFolder(btFile, "ファイル", "コマンド", cxRunCmd, bDebugCmd); }
        private void SetBtFolder()
        { SetBtFileFolder(btFolder, "フォルダ", "メール", cxSendMail, bDebugMail); }
        private void SetBtFileFolder(Button oBt, string sFileFolder, string sCmdMail, CheckBox oCx, bool bDebug)
        {
            // A null Tag means the button last showed its file/folder text. In command/mail mode
            // the Tag holds the boxed checkbox state, so a change of mode can be detected on the
            // next call.
            bool bPreviousChecked = oBt.Tag == null;
            // bChecked is true when bCmdMailBt() returns false. The button then shows its file or
            // folder caption; otherwise it shows the command or mail caption.
            bool bChecked = !bCmdMailBt();
            bool bDebugMark = bDebug && !bHideDebugMenu;
            // In command/mail mode a checked box adds a prefix to the caption: cOnDebug when debug
            // is on and the debug menu is not hidden, otherwise cOnMark.
            String sText = bChecked ? sFileFolder
                : (oCx.Checked ? (bDebugMark ? cOnDebug : cOnMark).ToString() + sCmdMail : sCmdMail);
            // While watching, the button is disabled only when eCmdMailBt is Unchecked.
            bool bEnable = !bWatching || eCmdMailBt != CheckState.Unchecked;

            oBt.Text = sText;
            oBt.Enabled = bEnable;
            // Tooltips are swapped only on a change of mode. The file/folder help goes on
            // ttGeneral, or the command/mail tooltip is copied from the checkbox onto ttInfo, and
            // the other tooltip is cleared.
            if (bChecked != bPreviousChecked)   // [ファイル][フォルダ]⇔[コマンド][メール]の時。
            {
                ttGeneral.SetToolTip(oBt, bChecked ? oBt == btFile ? csBtFileTip : csBtFolderTip : null);
                // コマンドやメールのツールチップを表示するかどうかは、チェックされているかどうかで判断する。
                ttInfo.SetToolTip(oBt, bChecked ? null : ttInfo.GetToolTip(oCx));
            }
            SetBtActiveColor(oBt, !bChecked && oCx.Checked);
            oBt.Tag = bChecked ? null : (object)oCx.Checked;
        }

        /// <summary>
        /// コマンドボタンのツールチップを設定する。
        /// </summary>
        private void SetTooltipCmd()
        {
            var alTip = new List<string>();
            // && binds tighter than ||, so this is (watching with commands on) or (any command
            // still running). Live status is shown in that case; otherwise the configured
            // behaviour is described.
            if (bWatching && cxRunCmd.Checked || loCommand.Count != 0)  // 起動中もしくは実行中のコマンドがあるとき。
            {
                // Only one state line is shown: waiting for the delayed start first, then an
                // active inhibit timer, then a zero-second inhibit that lasts until reset.
                if (bCmdWaiting)
                { alTip.Add(sDelayText(oCmdStgs.dtDetect, oCmdStgs.nCmdDelay) + "起動タイミング待ち"); }
                else if (tmCmdInhibit.Enabled)
                { alTip.Add(sInhibitText(dtInhRunCmd, oCmdStgs.nCmdInhibit)); }
                else if (oCmdStgs.nCmdInhibit <= 0 && bCmdInhibit)    // 監視中だが、コマンドは動作していない。
                { alTip.Add("リセットするまで抑止"); }
                alTip.Add("実行中の数 " + loCommand.Count.ToString() + "（制限 " + oCmdStgs.nCmdMax.ToString("#,0") + "）");
                alTip.Add("起動した数 " + nCmdCount.ToString("#,0"));
            }
            else    // 非監視中。
            {
                // Any value of eCmdRun other than Caught or Error is described as reacting to both
                // changes and errors.
                alTip.Add((eCmdRun == ERunCmd.Caught ? "変化" : eCmdRun == ERunCmd.Error ? "エラー" : "変化またはエラー") + "を検出時にコマンドを起動します。");
                alTip.Add((nCmdDelay <= 0 ? "検出したら直ちに" : "検出から " + sDelayStr(nCmdDelay) + "後に") + "外部コマンドを起動します。");
                // 起動後の抑止。
                alTip.Add("コマンド" + (nCmdInhibit > 0 ? "起動後 "
                    + nCmdInhibit.ToString("#,0") + " 秒間は検出しても起動しません。" : "は 1 度だけ起動します。"));
                if (nCmdInhibit > 0)
                { alTip.Add("同時に実行できるコマンドの数は " + nCmdMax.ToString() + " に制限します。"); }
            }
            // The same text goes on the checkbox, on btFile in command/mail mode and on an open
            // command view dialog, so all three match.
            var sTooltip = String.Join("\r\n", alTip.ToArray());
            // CheckBox 用のツールチップを設定。
            ttInfo.SetToolTip(this.cxRunCmd, sTooltip);  // 設定を見失わないので、ToolTip は CheckBox に付けた方がいいと思う。
            if (bCmdMailBt())
            { ttInfo.SetToolTip(this.btFile, sTooltip); }
            // ダイアログ表示の設定。
            if (oFmCmdView != null)
            { oFmCmdView.SetTooltipLaMsg(sTooltip); }
        }

        /// <summary>
        /// メールボタンのツールチップを設定する。
        /// </summary>
        private void SetTooltipMail()
        {
            var alTip = new List<string>();

            // Live status is shown while watching with mail on, or while a mail is being sent or
            // waiting, even after watching stops.
            if (bWatching && cxSendMail.Checked || bMailSending || bMailWaiting)
            {
                if (bMailWaiting)
                { alTip.Add(sDelayText(oMailStgs.dtDetect, oMailStgs.nMailDelay)
                    + (oMailStgs.bMailAttach ? "添付ファイル待ち" : "記録収集")); }
                else if (tmMailInhibit.Enabled)
                { alTip.Add(sInhibitText(dtInhMail, oMailStgs.nMailInhibit)); }
                else if (oMailStgs.nMailInhibit <= 0 && bMailInhibit)       // 監視中だが、メールは送信されていない。
                { alTip.Add("リセットするまで抑止"); }
                // The queue line appears only while sending, with the current quMail length
                // against the nMailMax limit.
                if (bMailSending)   // 送信中は同時チェックがありのキュー形式にしている。
                { alTip.Add("送信中  キュー保持数 " + quMail.Count.ToString("#,0") + "（制限 " + oMailStgs.nMailMax.ToString("#,0") + "）"); }
                alTip.Add("送信完了数 " + nMailCount.ToString("#,0"));
            }
            else    //監視中でない。
            {
                // Mail is described as immediate with no delay, or when fixed subject/body text is
                // set without waiting for attachments.
                if (nMailDelay <= 0 || (!bMailAttach && bMailSpec))     // 遅延なし、もしくは添付ファイル待ち指定あり以外の件名・本文設定あり。
                {
                    alTip.Add("検出したら直ちにメールします。");
                }
                else
                {
                    // 遅延あり。
                    string sDelay = sDelayStr(nMailDelay);
                    if (bMailAttach)
                    {
                        alTip.Add("検出から " + sDelay + "後にメールします。");
                        // 通常は記録取得中に行うキューチェックにかかる時間を省略できるので、下記のチェックを緩くしておく。
                        // ファイル名などの指定（件名・本文指定）ありならキュー追加時に確定する。詳しくは [#] のところを参照。
                        if (!bMailSpec)
                        { alTip.Add("その間の記録はメールに記入しますが、文字数は " + nMailCharMax.ToString("#,0") + " に制限します。"); }
                        // sLucidSize is given 1024 as the unit step for showing the attachment
                        // size limit in bytes.
                        alTip.Add("可能なら検出ファイルを最大 " + nMailAttMax.ToString() + " ファイル、" + sLucidSize(lMailAttSizeMax, 1024.0, 1, "B", "#,0") + " まで添付します。");
                    }
                    else
                    { alTip.Add(string.Format("検出から {0}後か、記録が {1:#,0} 文字を超えるとメールします。", sDelay, nMailCharMax)); }
                }
                // 送信後の抑止。
                alTip.Add(nMailInhibit > 0 ? "メール後 "
                    + nMailInhibit.ToString("#,0") + " 秒間は検出してもメールしません。" : "メールは 1 度だけ送信します。");
                if (nMailInhibit > 0)
                { alTip.Add("キューに保持するメールの最大数は " + nMailMax.ToString() + " に制限します。"); }
                // 返信先メール。
                if (loReplyTo != null)
                {
                    // sAssn starts as null and the first address gets no separator, so the result
                    // is "a, b, c" with no leading comma.
                    string sAssn = null;
                    for (int i = 0; i < loReplyTo.Count; i++)
                    { sAssn += (i == 0 ? null : ", ") + loReplyTo[i].Address; }
                    alTip.Add("返信先: " + sAssn);
                }
                // 件名・本文指定。
                if (bMailSpec)
                {
                    if (oMailSpecific.sSubject != "")
                    {
                        alTip.Add("件名: " + oMailSpecific.sSubject);
                    }
                    if (oMailSpecific.sBody != "")
                    {
                        // Line endings are normalised before splitting. The preview then shows at
                        // most 8 body lines, each cut to 40 characters plus "...". A 10-line body
                        // gives 8 lines followed by a single "..." line.
                        string[] asAll = oMailSpecific.sBody.Replace("\r\n", "\n").Split('\n');
                        for (int i = 0; i < asAll.Length;)
                        {
                            if (asAll[i].Length < 40)
                            { alTip.Add(asAll[i]); }
                            else
                            { alTip.Add(asAll[i].Substring(0, 40) + "..."); }
                            // i is advanced here rather than in the for header, so the 8-line
                            // limit can be checked right after each line is added.
                            if (++i >= 8)
                            {
                                if (i < asAll.Length)
                                { alTip.Add("..."); }
                                break;
                            }
                        }
                    }
                }
            }
            var sTooltip = String.Join("\r\n", alTip.ToArray());
            ttInfo.SetToolTip(this.cxSendMail, sTooltip);
            if (bCmdMailBt())
            { ttInfo.SetToolTip(this.btFolder, sTooltip); }
            if (oFmMailView != null)
            { oFmMailView.SetTooltipLaMsg(sTooltip); }
        }

        /// <summary>
        /// 遅延ミリ秒を秒の文字列にして返す。
        /// </summary>
        /// <param name="nMillisec">遅延ミリ秒。</param>
        /// <returns>文字列。</returns>
        private string sDelayStr(int nMillisec)
        {
            // Milliseconds become seconds, shown with no decimals and with digit grouping: 3000
            // gives "3 秒" and 12345000 gives "12,345 秒".
            return (nMillisec * 0.001).ToString("#,0") + " 秒";
        }

        /// <summary>
        /// 起動タイミングをツールチップにする文字列を返す。
        /// </summary>
        /// <param name="dtDate">検出日時。</param>
        /// <param name="nMillisec">遅延ミリ秒。</param>
        /// <returns>文字列。</returns>
        private string sDelayText(DateTime dtDate, int nMillisec)
        {
            // Shows the delay and the clock time it ends. With detection at 10:00:00 and 5000 ms
            // it gives "5 秒（10:00:05 まで）".
            return sDelayStr(nMillisec) + "（" + dtDate.AddMilliseconds(nMillisec).ToString("HH:mm:ss") + " まで）";
        }

        /// <summary>
        /// 抑止期間をツールチップにする文字列を返す。
        /// </summary>
        /// <param name="dtDate">抑止を開始した日時。</param>
        /// <param name="nInhibit">抑止秒。</param>
        /// <returns>文字列。</returns>
        private string sInhibitText(DateTime dtDate, int nInhibit)
        {
            // The inhibit end is the start time plus nInhibit seconds. A 60-second inhibit started
            // at 09:30:00 shows "60 秒（09:31:00 まで）抑止".
            return nInhibit.ToString("#,0") + " 秒（" + dtDate.AddSeconds(nInhibit).ToString("HH:mm:ss") + " まで）抑止";
        }

        /// <summary>
        /// rtLog のツールチップを設定する。
        /// </summary>
        /// <param name="sToolTip">ツールチップ文字列。</param>
        /// <param name="bForce">設定に関わらず強制的に表示する場合は true。</param>
        private void SetTooltipRtLog(string sToolTip, bool bForce)
        {
            ttRtLog.SetToolTip(this.rtLog, sToolTip);
            // The text is always stored, but it is shown only when bForce is set or general tips
            // are enabled.
            ttRtLog.Active = bForce || bTipGeneral;
        }

        private void SetTooltipBtClearLog()
        {
            string sToolTip = bErrorClearBt ? "記録表示とエラー表示を消去します。" : "記録表示を消去します。";
            // The note about clearing the sound queue is added only when bPlaySoundOver is false.
            if (!bPlaySoundOver) { sToolTip += "\r\n音のキューをクリアします。"; }
            ttGeneral.SetToolTip(this.btClearLog, sToolTip);
        }

        // 監視[実行/停止/停止中]をツールチップにして返す。
        private void SetTooltipWatch(bool bSetWatching)
        {
            string sToolTip;
            if (bSetWatching)
            {
                sToolTip = "監視を停止します。";
            }
            else
            {
                // The prefix reflects which panes will be cleared on start. Only the combined case
                // ends with a line break before "監視を開始します。".
                if (cxClear.Checked && bErrorClearStart)
                { sToolTip = "記録表示とエラー表示を消去して\r\n"; }
                else if (cxClear.Checked)
                { sToolTip = "記録表示を消去して"; }
                else if (bErrorClearStart)
                { sToolTip = "エラー表示を消去して"; }
                else { sToolTip = ""; }
                sToolTip += "監視を開始します。";
            }
            ttGeneral.SetToolTip(this.btWatch, sToolTip);
        }
        #endregion

        #region ini file
        // データ保持はアプリケーション専用のものにする。
        private bool bRemoveIniKey(string sSection, string sItem)
        {
            // The section header must match a whole line exactly, such as "[Mail]", with no
            // surrounding spaces.
            int nS = lsIniFile.IndexOf("[" + sSection + "]");
            if (nS < 0) { return false; }    // セクションがない。

            string sKey = sItem + "=";
            // The search starts after the header and stops at the next line beginning with "[".
            // Only the first matching key in the section is removed.
            for (int i = nS + 1; i < lsIniFile.Count; i++)
            {
                if (lsIniFile[i].StartsWith(sKey)) { lsIniFile.RemoveAt(i); return true; }   // キーがあった。
                if (lsIniFile[i].StartsWith("[")) { break; } // 次のセクションととった。
            }

            return false;   // キーがない。
        }

        /// <summary>
        /// iniファイルに文字列を書く。
        /// </summary>
        /// <param name="sSection">iniファイルのセクション。</param>
        /// <param name="sItem">iniファイルのキー。</param>
        /// <param name="sString">iniファイルの値。</param>
        private void SaveIniString(string sSection, string sItem, string sString)
        {
            // Writes section and key as plain "key=value" lines. A missing section is added at the
            // end with this one entry.
            string sS = "[" + sSection + "]";
            string sKey = sItem + "=";
            string sAssn = sKey + sString;

            int nS = lsIniFile.IndexOf(sS);
            if (nS < 0)
            {
                lsIniFile.Add(sS);
                lsIniFile.Add(sAssn);
                return;
            }

            int i;
            for (i = nS + 1; i < lsIniFile.Count; i++)
            {
                // A line starting with "[" ends the section. When the key is found it is removed
                // and i keeps its index, so the new line is inserted in the same place.
                if (lsIniFile[i].StartsWith("[")) { break; }  // 次のセクションならこのセクションは見つからない。
                if (lsIniFile[i].StartsWith(sKey))
                { lsIniFile.RemoveAt(i); break; } // 見つかったら削除する。
            }

            // i < Count means either the old key's place or the start of the next section. Either
            // way the new entry stays inside its own section. Otherwise the section runs to the
            // end of the file and the entry is appended.
            if (i < lsIniFile.Count)
            { lsIniFile.Insert(i, sAssn); } // 見つかった場合と、次のセクションがあるのに見つからなかった場合。
            else
            { lsIniFile.Add(sAssn); }    // 終端まで見つからなかった場合。
        }

        private bool bReadIniFile()
        {
            // A missing folder or file is not an error. It returns true and leaves lsIniFile
            // unchanged, so default settings apply. Only a failed read returns false.
            if (!Directory.Exists(Path.GetDirectoryName(sIniFile))) { return true; }

            if (!File.Exists(sIniFile)) { return true; }

            try { lsIniFile = new List<string>(File.ReadAllLines(sIniFile, Encoding.UTF8)); }
            catch (Exception ex)
            {
                MsgBoxA.MBox("iniファイルの内容を読み込めません。\r\n" + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// iniファイルを書き込む。
        /// </summary>
        private void WriteIniFile()
        {
            // アプリケーションデータ格納フォルダがなければ作成する。
            string sFolder = Path.GetDirectoryName(sIniFile);
            if (!Directory.Exists(sFolder))
            {
                try { Directory.CreateDirectory(sFolder); }
                catch (Exception ex)
                {
                    MsgBoxA.MBox("iniファイル用フォルダを作成できません。\r\nこのため設定された値は保持できません。\r\n\n" + ex.Message);
                    return;
                }
            }

            // File.Exists is checked before writing, so the error message can say whether an
            // existing file could not be written or a new one could not be created.
            bool bExist = File.Exists(sIniFile);
            try { File.WriteAllLines(sIniFile, lsIniFile.ToArray(), Encoding.UTF8); }
            catch (Exception ex)
            {
                MsgBoxA.MBox("iniファイル" + (bExist ? "に書き込め" : "を作成でき") + "ませんでした。\r\n" + ex.Message);
            }
        }

        /// <summary>
        /// カンマ区切りの10進値を数値配列に格納する。
        /// </summary>
        /// <param name="sBuff">解析部分を渡す。</param>
        /// <param name="iMin">最小値。</param>
        /// <param name="iMax">最大値。</param>
        /// <param name="iArray">結果を戻す配列。</param>
        /// <returns>成功なら true。</returns>
        private static bool bParseIntArray(string sBuff, int iMin, int iMax, ref List<int> iArray)
        { return bParseIntArray(sBuff, iMin, iMax, ref iArray, NumberStyles.Number); }

        /// <summary>
        /// カンマ区切りの数値指定を数値配列に格納する。
        /// </summary>
        /// <param name="sBuff">解析部分を渡す。</param>
        /// <param name="iMin">最小値。</param>
        /// <param name="iMax">最大値。</param>
        /// <param name="iArray">結果を戻す配列。</param>
        /// <param name="nStyle">文字列の値指定。</param>
        /// <returns>成功なら true。</returns>
        private static bool bParseIntArray(string sBuff, int iMin, int iMax, ref List<int> iArray, NumberStyles nStyle)
        {
            // The list is cleared first and filled in order, so iArray[i] is the value just
            // parsed. On failure the list keeps the values read so far, including the bad one. An
            // empty string splits to one empty item, which fails to parse and returns false.
            string[] asbuff = sBuff.Split(',');
            iArray.Clear();
            for (int i = 0; i < asbuff.Length; i++)
            {
                try { iArray.Add(int.Parse(asbuff[i], nStyle)); }
                catch { return false; }
                // Equal bounds turn the range check off. With bounds 0..8, "1,5,9" fails on 9.
                if (iMin != iMax)
                { //　その値が最小値より小さいか、最大値より大きければ不正な書式とみなす。
                    if (iArray[i] < iMin) { return false; }
                    if (iArray[i] > iMax) { return false; }
                }
            }
            return true;
        }

        /// <summary>
        /// カンマ区切りの10進小数値を数値配列に格納する。
        /// </summary>
        /// <param name="sBuff">解析部分を渡す。</param>
        /// <param name="dMin">最小値。</param>
        /// <param name="dMax">最大値。</param>
        /// <param name="dArray">結果を戻す配列。</param>
        /// <returns>成功なら true。</returns>
        private bool bParseDoubleArray(string sBuff, double dMin, double dMax, ref List<double> dArray)
        {
            string[] asbuff = sBuff.Split(',');
            dArray.Clear();
            for (int i = 0; i < asbuff.Length; i++)
            {
                // Double.Parse is called with no culture given, so the decimal separator follows
                // the current culture. Equal dMin and dMax turn off the range check, as in the
                // integer version.
                try { dArray.Add(Double.Parse(asbuff[i])); }
                catch { return false; }
                if (dMin != dMax)
                {
                    if (dArray[i] < dMin) { return false; }
                    if (dArray[i] > dMax) { return false; }
                }
            }
            return true;
        }

        /// <summary>
        /// ini ファイルの記述が無いか正しくないときに、既定値で良いか訊く。
        /// </summary>
        /// <returns>既定値でよいなら true。</returns>
        private bool bDefaultIniValue()
        {
            StringBuilder oSb = new StringBuilder();
            // Builds the message from sIniLastSec, sIniLastKey and sIniLastStr, so those fields
            // must already describe the failing entry.
            oSb.Append(Path.GetFileName(sIniFile)).Append(" [").Append(sIniLastSec).Append("] ")
                .Append(sIniLastKey).Append(" の記述は不正です。\r\n");
            // When the value is a comma list, the message says defaults will be used from the bad
            // item onwards.
            if (sIniLastStr.IndexOf(',') >= 0) { oSb.Append("不正な値以降を"); }
            oSb.Append("既定値を採用して継続しますか。\r\n\r\n記述： ").Append(sIniLastStr);
            return MsgBoxA.MBox(oSb.ToString(), MsgBoxA.MBBtns.YesNo) == DialogResult.Yes;
        }
        #endregion

        #region Password

        private string sEncryptDes(string sSource, string sKey)
        {
            byte[] bSource = Encoding.UTF8.GetBytes(sSource);
            byte[] bKey = Encoding.UTF8.GetBytes(sKey);
            DESCryptoServiceProvider oDCServiceProvider = new DESCryptoServiceProvider();     // Triple DES でもいい。
            // The key text's bytes are folded to the provider's key length and again to its IV
            // length. Encryption and decryption therefore derive the same key and IV from the same
            // text.
            oDCServiceProvider.Key = bAdjustSize(bKey, oDCServiceProvider.Key.Length);
            oDCServiceProvider.IV = bAdjustSize(bKey, oDCServiceProvider.IV.Length); ;
            MemoryStream oMStream = new MemoryStream();
            ICryptoTransform tranEncrypt = oDCServiceProvider.CreateEncryptor();
            CryptoStream oCStream = new CryptoStream(oMStream, tranEncrypt, CryptoStreamMode.Write);
            oCStream.Write(bSource, 0, bSource.Length);
            oCStream.FlushFinalBlock();
            byte[] bCrypt = oMStream.ToArray();
            oCStream.Close();
            oMStream.Close();
            // Trailing '=' padding is removed from the Base64 text; sDecryptDes puts it back
            // before decoding.
            return Convert.ToBase64String(bCrypt).TrimEnd('=');      // base64 のパディング＝を削除する。
        }

        private string sDecryptDes(string sSource, string sKey)
        {
            DESCryptoServiceProvider oDCServiceProvider = new DESCryptoServiceProvider();
            // Padding is restored to a multiple of 4. A length of 10 gets "==" and becomes 12. A
            // length of 4n+1 is never valid Base64, so decoding fails and "" is returned.
            int iSizeMod = sSource.Length % 4;
            if (iSizeMod != 0) { sSource += "".PadRight(4 - iSizeMod, '='); }   // base64 のパディングを復元する。
            byte[] bSource;
            try { bSource = Convert.FromBase64String(sSource); }
            catch { return ""; }    // 暗号化された文字数が 4 の倍数でなければ不正な base64 文字列。
            
            byte[] bKey;
            bKey = Encoding.UTF8.GetBytes(sKey);
            oDCServiceProvider.Key = bAdjustSize(bKey, oDCServiceProvider.Key.Length);
            oDCServiceProvider.IV = bAdjustSize(bKey, oDCServiceProvider.IV.Length); ;
            MemoryStream oMStream = new MemoryStream(bSource);
            ICryptoTransform tranDecrypt = oDCServiceProvider.CreateDecryptor();
            CryptoStream oCStream = new CryptoStream(oMStream, tranDecrypt, CryptoStreamMode.Read);
            StreamReader oSReader = new StreamReader(oCStream, Encoding.UTF8);
            string sText;
            // A wrong key usually makes the final padding check fail while reading. That returns
            // "" instead of throwing, so callers get an empty string for both bad input and a
            // wrong key.
            try { sText = oSReader.ReadToEnd(); }
            catch { return ""; }  // 鍵が暗号化に用いたものと異なる。
            oSReader.Close();
            oCStream.Close();
            oMStream.Close();

            return sText;
        }

        /// <summary>
        /// バイト配列を iSize サイズに調整する。
        /// </summary>
        /// <param name="bSource">元のバイト配列。</param>
        /// <param name="iSize">調整後のサイズ。</param>
        /// <returns>結果。</returns>
        private byte[] bAdjustSize(byte[] bSource, int iSize)
        {
            // 元の配列を順に排他的論理和。
            byte[] bTemp = new byte[iSize];
            // Each source byte is XORed into position i modulo iSize. With 10 bytes and size 8,
            // bytes 8 and 9 fold into positions 0 and 1. When the source is shorter than iSize,
            // the remaining positions stay zero.
            for (int i = 0; i < bSource.Length; i++)
            { bTemp[i % bTemp.Length] ^= bSource[i]; }
            return bTemp;
        }

        /// <summary>
        /// パスワードの文字数を制限する。
        /// </summary>
        private void tbPassword_TextChanged(object sender, EventArgs e)
        {
            string sT = tbPassword.Text;
            // Extra text is cut to ciPasswordMax. Setting Text raises this handler again, but the
            // length is then within the limit, so it stops.
            if (sT.Length > ciPasswordMax)
            {
                Library.MsgBoxA.MBox("パスワードが長過ぎます。最大は " + ciPasswordMax.ToString("#,###") + " 文字です。");
                sT = sT.Substring(0, ciPasswordMax);
                tbPassword.Text = sT;
            }
        }
        #endregion
    }
}
