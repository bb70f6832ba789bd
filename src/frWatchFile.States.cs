/*
 * Handles the watcher form's state controls: pause/resume menus and tooltips, colouring of active
 * buttons, and filtering detected file-system events down to files or folders with exclusion
 * counters. It also builds a context menu from a `<path>` clicked in the log, and encodes or
 * decodes the packed `uint` watch configuration. Handlers share the `bDisable` flag, which
 * suppresses their side effects while code changes controls. `ePathMenu` bit flags choose which
 * path items appear, and `eWatchQualifyMon` (unchecked, indeterminate or checked) picks ignoring,
 * counting or logging of exclusions. To resolve a relative path, the click handler first reads the
 * line's date prefix, then `sPathAbs` uses it to find the watch root that was active at that time.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Net.Mail;
using System.Diagnostics;      // Process
using Library;

namespace WatchFile {

     public partial class frWatchFile: Form {

     //─── 名前／ラベルテキスト文字列 ──────────────────────────────────────────
        // 休止ボタンのツールチップを設定
        void SetTooltipBtLogPause() {
            // The nested conditional picks one of three texts. While paused with partial resume,
            // it shows the step count with thousands separators (1200 gives "1,200 件進めます。"), plus
            // the "or until the buffer empties" wording when `bLogResumeStop` is set. While paused
            // without partial resume, it appends the stop-on-empty note only when that flag is
            // set, since concatenating null adds nothing. When not paused, it explains that
            // detections keep going into the buffer.
            ttGeneral.SetToolTip( btLogPause,  bLogPause ?           // 休止時
                bLogResume ? nLogResume.ToString("#,0") + (bLogResumeStop ? " 件または記録バッファーが空に\r\nなるまで進めます。" : " 件進めます。")
                : "検出時の表示や動作を再開します。" + (bLogResumeStop ? "\r\n再開後、記録バッファーが空になると休止します。" : null)
                : "検出時の表示や動作の開始を休止します。\r\n(検出内容は記録バッファーに蓄えます。)" );
        }

        // 対象抽出状況を情報記録し、休止・停止中は管理メッセージにも書く
        void LogRegexState() {
            string sText = sMatchRegex("対象抽出状況　");
            LogInfo( sText );
            if (bLogPause || bLogStop)
                WriteManageMessage( sText );
        }

        // bLogQueue, bLogStopUse, bLogPauseUse:「休止する」
        // bLogStopUse||bLogPauseUse:「休止」項サブメニュー
        // bLogQueue:「記録バッファー状況を記録」
        //！条件変更時は ContextMenuOpening()も修正する。／
        void AddMenuLogPause( ContextMenuStrip oCt, ToolStripMenuItem oMi, bool bButton ) {
            // With `bButton` true (right-click on the pause button) the "休止する" toggle is left out
            // and the resume sub-items are always shown. Otherwise they appear only with
            // `bMenuDetail`. The toggle is enabled only when `bLogQueue` is set.
            if( bLogPauseUse ) {   // トグルスイッチ式の記録停止　ON の時は別の所で追加
                // {bButton} ? ボタンの右クリック : 他
                ToolStripMenuItem oMiSub;
                if( !bButton) {
                    oMiSub = AddMenuItem(oCt, oMi, "休止する", "P", bLogPause, false, bLogQueue);
                    if( bTipMenuGeneral || bTipMenuInfo) {
                        string s1 =  bTipMenuGeneral ? "検出の表示と動作を休止/再開します。" : null;
                        if( bLogPause) 
                            s1 += (s1==null ? null : "\r\n" ) + "現在の保持数は " + nLogQueue.ToString("#,0") +" / "+ nLogQueueSize.ToString("#,0") + " 件です。";
                        oMiSub.ToolTipText = s1;
                    }
                }

                if( bLogResumeUse ) {
                    if(bButton || bMenuDetail) {
                        oMiSub = AddMenuItem(oCt, oMi, "再開は部分的に行う", "P", bLogResumeSet, false, true);   // 無効選択でもMenutipは出るするので sLogQueueState()は見ない
                        if( bTipMenuGeneral)            oMiSub.ToolTipText = "設定すると再開は指定件数だけ進めます。";

                        // This item is enabled only when the derived `bLogResume` is true. It
                        // carries `Tag` 3 and routes its children's clicks to
                        // `LogQueueItemClicked`.
                        var oMiSub1 = AddMenuItem(oCt, oMi, "再開で進める件数", "N",  false, false, bLogResume );
                        oMiSub1.Tag = 3;
                        oMiSub1.DropDownItemClicked += LogQueueItemClicked;
                        double[] da = new double[]{ 1, 2, 3, 5, 7, 10, 20, 30, 50, 70, 100, 200, 500, 1000, 2000, 5000 };
                        oMiSub = AddMenuNumbers(oMiSub1, da, nLogResume, " 件", "#,0", null );

                        oMiSub = AddMenuItem(oCt, oMi, "バッファー空で休止する", "E", bLogResumeStop, false, true );
                        if( bTipGeneral)               oMiSub.ToolTipText = "記録バッファーが空になったら\r\nそこで進めるのを止めます。";
                    }
                }
            }

            // Added whether or not pausing is in use, so the buffer-state entry is always present.
            AddMenuLogQueueState(oCt, oMi, "記録バッファー状況を記録", "J", true);     
        }

        // 管理メッセージを追加書き（通常のLogAppendと違い改元時の2重ループにならないように）
       void tmMngMsg_Tick(object sender, EventArgs e)  {
            // Stopping the timer first makes each start produce exactly one write of
            // `sManageMessage`.
            tmMngMsg.Stop();
            WriteManageMessage( sManageMessage );
        }

        void SetLogResume() {
            // Partial resume takes effect only when the buffer, pausing, resume and the user's
            // partial-resume choice are all enabled. If any one is off, `bLogResume` is false.
            bLogResume = bLogQueue && bLogPauseUse && bLogResumeUse && bLogResumeSet;
        }

        //-[ ボタンに色を付ける ]-------------------------------

          void ResetBtColor() {   // 機能アクティブ時のボタンの色
            // `FromArgb(int)` with a value whose top byte is zero yields alpha 0. Rebuilding it
            // with alpha 255 makes the default colour opaque.
            oBtBackColor = Color.FromArgb(255, Color.FromArgb(0xB3DAFD));
            oBtForeColor = Color.Black;
        }

        void SetBtActiveColor( Button oButton, bool bActive ){               // ボタンの色  ⇒　「ボタンに色を付ける」の所へ
            // A button takes the custom colours only when colouring is on and its feature is
            // active. Otherwise it copies `btClearLog`'s colours, which serve as the neutral look.
            bool bBtActiveColor = bBtColor & bActive;
            oButton.BackColor = bBtActiveColor ? oBtBackColor : btClearLog.BackColor;
            oButton.ForeColor = bBtActiveColor ? oBtForeColor : btClearLog.ForeColor;
        }

        // 設定状態表示
        void DisplayStateItemClicked(object sender, ToolStripItemClickedEventArgs e) {
            // The menu is closed before acting, because some cases below open modal dialogs.
            oCtMenu.Close();
            string sS =  sMenuClicked(e);
            switch( sS) {
                case "タブに設定状態を表示する":
                    bShowTabOnOff = !bShowTabOnOff;
                    SetTabTextOnAll();
                    break;

                case "ボタンに色を付ける":
                    bBtColor = !bBtColor;
                    SetButtonColor();
                    break;
                case "色を設定する":
                    // The text colour is asked for only if the background dialog returned OK.
                    // Cancelling the second dialog still repaints with the new background.
                    if( bInputColor( "機能アクティブ時のボタン背景色を設定します。", ref oBtBackColor) ) {
                        bInputColor( "機能アクティブ時のボタン文字色を設定します。", ref oBtForeColor);
                        SetButtonColor();
                    }
                    break;
                case "色を既定に戻す":
                    if( MsgBoxA.MBox( "機能アクティブ時のボタンの色を既定に戻します。" , MsgBoxA.MBBtns.OKCancel ) == DialogResult.OK ) {
                        ResetBtColor();
                        SetButtonColor();
                    }
                    break;
                default:
                    if( Program.bDevEnv)  MsgBoxA.MBox( "DisplayStateItemClicked(): Undefined: " + sS );
                    break;
            }
        }
        void SetButtonColor() {
            // The two arrays are parallel: `baState[na]` must describe `oaBt[na]`.
            Button[] oaBt = { btLogStop, btLogPause, btWatch };
            bool[] baState = { bLogStop, bLogPause, bWatching };
            for( int na=0; na < oaBt.Length; na++)  SetBtActiveColor( oaBt[na], baState[na] );
            SetBtFileFolderColor();
        }

        void SetBtFileFolderColor() {
            // `btFile` lights with `cxRunCmd` and `btFolder` with `cxSendMail`, and only when
            // `bCmdMailBt()` allows either.
            bool bEnable = bCmdMailBt();
            SetBtActiveColor( btFile, bEnable && cxRunCmd.Checked);
            SetBtActiveColor( btFolder, bEnable && cxSendMail.Checked);
        }

        // 色入力のボタン「色の追加」を省略
        bool bInputColor( string sTitle, ref Color oColor ) {
            // One dialog is created lazily and reused on later calls, with `Reset()` restoring its
            // defaults before each reuse.
            if (oColorDialog == null) {
                oColorDialog = new ColorDialogWithTitle();   // リソースを使いまわしてアプリケーション起動時の iconシーケンスを防ぐ
                oColorDialog.UpdateCustomColor = false; // OKしても カスタムカラーに入れない。
            }
            else  oColorDialog.Reset();   // アプリケーションのアイコンに戻す
            oColorDialog.Title = sTitle;
            oColorDialog.FullOpen = true;

            // The custom palette collects the per-type colours in `oaColor` (one for each `saType`
            // entry, so `oaColor` must be at least that long) and then the button and path
            // colours. Alpha is masked off and duplicates are skipped, so at most 16 distinct
            // values are expected to be useful.
            List<int> loCustom = new List<int>();
            int n;
            for( int na = 0; na < saType.Length; na++)  {
                n = oaColor[na].ToArgb() & 0xffffff;
                if( loCustom.IndexOf( n) < 0)  loCustom.Add( n);
            }

            var oaBtC = new Color[]{ oBtBackColor, oBtForeColor, HandlePath.oFgColor, HandlePath.oBgColor };
            foreach( Color oC in oaBtC) {
                n = oC.ToArgb() & 0xffffff;
                if( loCustom.IndexOf( n) < 0)  loCustom.Add( n);
            }
            oColorDialog.CustomColors = loCustom.ToArray();
            oColorDialog.Color = oColor; // 初期選択の色

            if( oColorDialog.ShowDialog( this) != DialogResult.OK ) return false;

            // The dialog's colour lacks a usable alpha, so 0xff000000 is OR-ed in to force full
            // opacity. `unchecked` is needed because that constant exceeds `int`'s range.
            oColor = Color.FromArgb( oColorDialog.Color.ToArgb() | unchecked( (int)0xff000000));  // A255 / 0xff は入らないので‥
            return true;
        }

//══ イベントハンドラ（ボタン クリック　以外）（ボタン については designer partial class内） ═

        void cxNormal_CheckedChanged(object sender, EventArgs e) {
            // Only an informational message; the check state is left as the user set it.
            // Unchecking, or changes made while `bDisable` is set, produce nothing.
            if( bDisable        // プログラム上の変更結果はエラーメッセージを出さない
                || !cxNormal.Checked )   return;

            // Auto stop counts only when its feature, its auto option and the auto flag are all
            // on.
            bool bStopAuto = bLogStopUse && bLogStopAutoUse && bLogStopAuto;
            if( bLogStop | bStopAuto )
                MsgBoxA.MBox( "（お知らせ）\r\n" + (bStopAuto ? "現在「記録表示自動停止再開」が設定されています。" : "現在、記録表示停止中です。")
                    + "\r\n自動を含め表示停止中は「" + cxNormal.Text + "」は無効です。");
        }

        // 「全て設定」の位置調整と対象限定リストの in-/visible
        void SetBtSetAllAndQualify() {
            btSetAll.Left = bWatchQualify ? nBtSetAllQualify : nBtSetAll;
            laQualify.Visible = bWatchQualify;
            cmQualify.Visible = bWatchQualify;
            laLineV.Visible =  laLineH.Visible = bWatchQualify;
        }

        //　対象限定コンボボックス
        void cmQualify_SelectedIndexChanged(object sender, EventArgs e) {
            // `SelectedIndex` is -1 when nothing is selected and is ignored then. Otherwise the
            // combo's item order must match the `EQualify` values, since the index is cast
            // directly.
            if( bDisable )  return;
            int n = cmQualify.SelectedIndex;
            if( n >= 0) {
                eWatchQualifySet = (EQualify)n;
                SetConfigAndLaWatchItemTip();
            }
        }

        // ファイル・フォルダ 対象抽出
        //（対象限定で除かれれば true）
        bool bQualifyFileFolder(FileSystemEventArgs oE, EType eType){
            // Returns true to drop the event. In File mode, an existing file is counted and kept.
            // With monitoring unchecked, anything else is dropped uncounted, and an existing
            // directory is counted as a folder and dropped. A path that is neither, for example
            // one already deleted, falls through to the unknown count. Folder mode mirrors this,
            // and any other mode keeps everything.
            string sPath = oE.FullPath;
            switch( eWatchQualify ) {
                case EQualify.File:
                    if( File.Exists( sPath)) {
                        CWatchQualifyMon.nFile ++;
                        return false;
                    }
                    if( eWatchQualifyMon == CheckState.Unchecked) return true;    // 除外数を数えない
                    if( Directory.Exists( sPath)) {
                        CWatchQualifyMon.nFolder ++;
                        return true;
                    }
                    break;

                case EQualify.Folder:
                    if( Directory.Exists( sPath)) {
                        CWatchQualifyMon.nFolder ++;
                        return false;
                    }
                    if( eWatchQualifyMon == CheckState.Unchecked) return true;    // 除外数を数えない
                    if( File.Exists( sPath)) {
                        CWatchQualifyMon.nFile ++;
                        return true;
                    }
                    break;
                default:
                    return false;
            }

            CWatchQualifyMon.nUnknown ++;
            // Only the checked state logs. Indeterminate counts exclusions without writing them.
            if( eWatchQualifyMon == CheckState.Checked) {   // 監視対象から外れた一見不明を情報記録
                LogInfo("対象限定除外　" + saType[(int)eType]  +" <" + oE.Name + '>' );
            }
            return true;
        }

// 監視対象限定のメニュー
        void QualifyItemClicked(object sender, ToolStripItemClickedEventArgs e) {
            switch( sMenuClicked(e)) {
                case "使用する":
                    bWatchQualify = !bWatchQualify;
                    SetBtSetAllAndQualify();
                    SetConfigAndLaWatchItemTip();
                    break;
                case "除外を無視する":
                    eWatchQualifyMon = CheckState.Unchecked;
                    break;
                case "除外を数える":
                    // Counters are cleared only when moving from ignore to counting, so switching
                    // between count and log keeps the totals.
                    if( eWatchQualifyMon == CheckState.Unchecked)          // 無視-->数える
                        CWatchQualifyMon.Clear();
                    eWatchQualifyMon = CheckState.Indeterminate;
                    break;
                case "除外を情報記録する":
                    if( eWatchQualifyMon == CheckState.Unchecked)          // 無視-->情報記録
                        CWatchQualifyMon.Clear();
                    eWatchQualifyMon = CheckState.Checked;
                    break;
                case "除外数を記録する":
                    LogWatchQualifyState();
                    break;
                case "「パス」クリックで除外数記録":
                    bLogStateClick = !bLogStateClick;
                    break;
                default:
                    break;
            }
        }

        // 集計値の記録
        void laPath_Click(object sender, EventArgs e) {
            // The click records totals only when the click option, qualifying and a counting mode
            // are all on, and a file or folder limit is chosen.
            if( !bLogStateClick || !bWatchQualify || eWatchQualifyMon == CheckState.Unchecked || eWatchQualify == EQualify.None)  return;
            LogWatchQualifyState();
        }

        // 対象限定の除外数を情報記録
        void LogWatchQualifyState() {
            string sIns = CWatchQualifyMon.sWatchQualifyMon;
            // The null-name count is appended only when nonzero, keeping the usual record short.
            if( nRegexNull != 0) {
                sIns += "、対象指定時に名前がnullの数 " + nRegexNull.ToString("#,0");
            }
            LogInfo( sIns );  
            if (bLogPause || bLogStop)
                WriteManageMessage( sIns );
        }

        /// <summary>
        /// All three state-record clicks share the single `bLogStateClick` flag, so this item
        /// reflects and toggles that one setting.
        /// </summary>
        ToolStripMenuItem AddMenuLogStateClick(ToolStripMenuItem oMi, string sMenu, string sSc, bool bEnable ) {
                ToolStripMenuItem oMiSub = AddMenuItem(oMi, sMenu, sSc, bLogStateClick, false, bEnable );
                if( bTipMenuGeneral) {
                    oMiSub.ToolTipText = "この設定は 3つの状況記録で共通です。\r\n監視ページ説明： 記録バッファー使用状況\r\nパス： 属性等の対象限定除外数\r\n対象： 対象抽出状況";
                }
            return oMiSub;
        }

        // 監視範囲と下位フォルダの監視
        void laSubFolder_Click(object sender, EventArgs e) {
            // The label toggles the checkbox, but not while watching, when the scope can't change.
            if( bDisable || bWatching )  return;
            cxSubFolder.Checked = !cxSubFolder.Checked;
        }

        // 監視構成　無効の時は TabStop = false を指定して、Tab で行かないように。
         void EnableCxSubFolder( bool bEnable ) {
            // Only the alpha changes: 0 when enabled leaves the label's RGB invisible, 128 when
            // disabled shows it half-opaque.
            laSubFolder.BackColor = Color.FromArgb(bEnable ? 0 : 128, laSubFolder.BackColor);
            cxSubFolder.TabStop = bEnable;
            // Focus is moved only when disabling a checkbox that holds focus. `SelectNextControl`
            // goes forward among tab stops, includes nested controls and wraps around.
            if(bEnable || !cxSubFolder.Focused)   return;
            // フォーカスを持っていたら非表示になる前に移しておく。
            cxSubFolder.Parent.SelectNextControl( cxSubFolder ,true ,true ,true ,true);
        }

        // 識別名@PC名.ドメイン名
        MailAddress MailFrom() {
            // Tries three sender candidates in order: `sMyName` at this host, `sAppName` at this
            // host, then `sAppName@dummy`. The first one `MailAddress` accepts wins. `nAt` ends at
            // the index of the winner, or at 3 with a null result if all three throw.
            MailAddress oMailFrom = null;
            string sFrom = null;
            int nAt = 0;
            for( ;  nAt < 3;  nAt++)  {
                sFrom = nAt == 0 ? sMailAddress( sMyName) : nAt == 1 ? sMailAddress( sAppName) :  sAppName + "@dummy";
                try {
                    oMailFrom = new MailAddress( sFrom);
                } catch( Exception oEx) {
                    if( Program.bDevEnv )  LogInfo( "MailAddress() #" + nAt + ": " + oEx.Message.Replace("\r\n", " "));
                    continue;
                }
                break;
            }
            // Any fallback is logged with the address actually chosen.
            if( nAt != 0)  LogInfo("識別名/PC名/ドメイン名はメール送信元に適さないため、送信元は " + sFrom +" にしました。");
            return oMailFrom;
        }

        string sMailAddress( string sName ) {
            var oProp = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties();
            string sFrom = sName + '@' + oProp.HostName;
            // The domain suffix is added only when the machine reports one, so a host outside a
            // domain gives just name@host.
            if( !string.IsNullOrEmpty(oProp.DomainName))  sFrom += "." + oProp.DomainName;
            return sFrom;
        }

        void laLinePaint(object sender, PaintEventArgs e) {
            // Draws along the left edge (vertical line) or the top edge (horizontal line) of the
            // clip rectangle.
            Rectangle oBounds = e.ClipRectangle;
            bool bVertical = sender == laLineV;
            e.Graphics.DrawLine(	oLaLinePen, oBounds.Left, oBounds.Top, bVertical ? oBounds.Left : oBounds.Right, bVertical ? oBounds.Bottom : oBounds.Top  );
        }

        // 改行時tooltip 情報とエラーを表示
        void SetTooltipRtError() {
            string sS = bErrorAndInfo ? "情報とエラーを抜き出して表示します。" : "エラーを抜き出して表示します。";
            ttGeneral.SetToolTip( rtError,  sS + "\r\n動作は右クリックして「エラー表示」で\r\n設定します。");
        }

        //[ ログ部のパス右クリック ]--------------------------
        // 第2　クリックされた部分のパス
           void AddMenuDetectedPath(ContextMenuStrip oMenu, RichTextBox oRtb) {
            // Expects log lines that start with an 18-character "MM/dd HH:mm:ss.fff" stamp and
            // wrap the path in `<` and `>`. `cError` moves from 'A' to 'G' as stages pass, so a
            // development-mode error shows how far parsing got.
            string sRtbText = oRtb.Text;
            if( sRtbText == "" )   return;     // 'index was outside the bounds of the array. したので　fr.TextLength != tb.Text[Length]　とかにしてみたが×
            int nStart, nLen, nP;
            int nLog = sRtbText.Length;
            int nClick = oRtb.GetCharIndexFromPosition( oRtb.PointToClient(Cursor.Position) );
            if( nClick == nLog)   return;  // text部を右クリックしなかった場合(Try の中に入れると nPは改行位置とintでは対応しない為、例外にならない。)
            char cError = 'A';   // 読み下して

            try {
            // パスの開始 '<' を求め
                for( nP = nClick; nP >= 0; nP-- ) {
                        char c = sRtbText[nP];
                        if( c == '<' )  break;
                        if( c == '\n' || ( nP != nClick && c == '>' ) )  return;
                }
                if( nP < 0 )  return;
                cError ++;

            // パスの開始
                nStart = nP + 1;      // '<' is +1

            // inser の行頭からに後退
                for( ; nP >= 0; nP--)
                    if( sRtbText[nP] == '\n')   break;
                int nMonPath = nP + 1;
                // A line shorter than the 18-character stamp makes `Substring` throw. The catch
                // below then ends the method with no items added.
                string sDate = sRtbText.Substring(nMonPath, "MM/dd HH:mm:ss.fff".Length);

            // 以後　日付から相対パス対応ディレクトリを求める。

            // パスの終わりを求め
                for( nP = nClick; nP < nLog; nP++) {
                        char c = sRtbText[nP];
                        if( c == '>' ) break;
                        if( c == '\r' || ( nP != nClick && c == '<' ) )  return;
                }
                if( nP >= nLog)  return;
                cError ++;

            // 相対パスを絶対パスにして
                nLen = nP - nStart;     // パスの長さを求め
                string sRel = sRtbText.Substring(nStart, nLen);

                bool bAbsolate = bAbsolatePath( sRel);
                // `sPathAbs` returns null for an unparsable or too-old date, and then no path
                // items are added.
                string sAbs = bAbsolate ? sRel :  sPathAbs( sDate, sRel ) ; // 要 '/'-->'\'
                if( sAbs == null)   return;
                cError ++;

            // メニューアイテム - ファイルを開く
                bool bFile = File.Exists( sAbs);
                bool bFolderExists = false;
                // The directory test runs only when the path isn't a file, so at most one of the
                // two flags is true.
                if( !bFile)  bFolderExists = Directory.Exists( sAbs);
                cError ++;

                if((ePathMenu & EPathMenu.Open) != 0) {
                    string sExe = null;
                    // A folder is openable if it exists. A file is openable only if an associated
                    // program is found, and that program's path becomes the tooltip.
                    bool bEnable = bFolderExists;
                    if( bFile) {
                        sExe = Program.AssociatedExecutable( System.IO.Path.GetExtension( sRel));  // bat などは Notepad
                        bEnable = sExe != null;
                    }
                    string sTip =  bFile ? ( bEnable ? sExe : "開くプログラム未登録です。")
                        :  bFolderExists ? "Explorer でフォルダを開きます。" : "ファイルが存在しないか権限がありません。";

                    var oMenuItem = AddMenuItem( oMenu, "ファイルを開く", "O", false, false,  bEnable );
                    oMenuItem.Tag = sAbs;
                    if( bTipMenuInfo)   oMenuItem.ToolTipText = sRel + "\r\n" + sTip;
                }
                cError ++;

            // メニューアイテム - フォルダを開く
                if((ePathMenu & EPathMenu.OpenFolder) != 0) {
                    string sParent = System.IO.Path.GetDirectoryName( sAbs );
                    // `GetDirectoryName` returns null for a root path, which is treated as an
                    // openable folder.
                    bool bFolder = sParent == null || Directory.Exists( sParent);
                    string sTip =  bFolder ? sRel : sRel + "\r\nフォルダが存在しないか権限がありません。";
                    var oMenuItem = AddMenuItem( oMenu, "フォルダを開く", "J", false, false,  bFolder );
                    oMenuItem.Tag = sAbs;
                    if( bTipMenuInfo)   oMenuItem.ToolTipText = sTip;
                }

            // メニューアイテム - パスのコピー
                if((ePathMenu & EPathMenu.CopyPath) != 0) {
                    var oMenuItem = AddMenuItem( oMenu, "パスのコピー", "H", false, false,  true );
                    string sCv = bCopyPathAbs ? sAbs : sRel;
                    oMenuItem.Tag = sCv;
                    if( bTipMenuInfo) {
                        string sTip = (!bAbsolate && bCopyPathAbs) ? "絶対パスにし、" : null;
                        if( eCopyPathNl != CheckState.Unchecked)
                            sTip += (eCopyPathNl == CheckState.Indeterminate) ? "先頭で改行し、" : "末尾で改行し、";
                        // Each piece ends in "、". The last one is swapped for "ます。", e.g.
                        // "絶対パスにし、先頭で改行し、" becomes "絶対パスにし、先頭で改行します。".
                        if( sTip != null)   sTip = sTip.Substring(0, sTip.Length-1) + "ます。";    // 空白埋めしない
                        // The Shift note is added always for the checked state, and for
                        // indeterminate only when the copied text contains a space.
                        if((eCopyPath == CheckState.Indeterminate && sCv.IndexOf(' ') >= 0 ) || eCopyPath ==CheckState.Checked)
						sTip += "[Shift]+クリックでは \"\" で括りません。";

                        oMenuItem.ToolTipText = (sTip == null) ? sRel : sRel + "\r\n" + sTip ;
                    }
                }

                cError ++;
                bool bExeists = bFile | bFolderExists;
                string sTip1 = sRel + (bExeists ? "" : "\r\nファイルが存在しないか権限がありません。");

            // メニューアイテム - プロパティ
                if((ePathMenu & EPathMenu.Property) != 0) {
                    var oMenuItem = AddMenuItem( oMenu, "プロパティ", "Y", false, false,  bExeists );
                    oMenuItem.Tag = sAbs;
                    if( bTipMenuInfo)   oMenuItem.ToolTipText = sTip1;
                }

            // メニューアイテム - Shell メニュー
                if((ePathMenu & EPathMenu.ShellMenu) != 0) {
                    var oMenuItem = AddMenuItem( oMenu, "シェル・メニューを表示", "S", false, false,  bExeists );
                    oMenuItem.Tag = sAbs;
                    if( bTipMenuInfo) {
                        // `sTip1` is extended here after the property item has already used it, so
                        // only the shell item gets the extra line.
                        if (bExeists && bTipMenuGeneral) sTip1 += "\r\nExplorer で右クリックした時のメニューを表示します。";
                        oMenuItem.ToolTipText = sTip1;
                    }
                }

                oMenu.Items.Add( new ToolStripSeparator());
            } catch( Exception oEx ) {
                if( Program.bDevEnv) LogError( "AddMenuDetectedPath(): " + cError + " Exception: " + oEx.Message );
                return;
            }

            // Highlights only when nothing is selected and the text length still equals the length
            // read at the start, so positions computed from that copy still match the control.
            if( bHighlightPath && oRtb.SelectionLength == 0 && nLog == oRtb.TextLength)
                HandlePath.HighlightLog( oRtb, nStart, nLen );
        }

        static bool bOpenFile( string sFile ){
            // Returns false when the file is missing or `Process.Start` throws. The `Process`
            // object is disposed at once, and the started program keeps running.
            if( !File.Exists( sFile))  return false;
            try {
                Process.Start(sFile).Dispose();
            } catch {
                return false;
            }
            return true;
        }

        static bool bAbsolatePath( string sPath ) {
            int nL = sPath.Length;
            char cSep = Path.DirectorySeparatorChar;
            char cAlt = Path.AltDirectorySeparatorChar;
            // Counts as absolute either two leading separators (a UNC-style path) or a drive
            // letter, colon and separator. So "C:\a" is absolute, while "\a" and "C:a" count as
            // relative.
            return (nL >= 2 && ( sPath[0] == cSep  ||  sPath[0] == cAlt )  &&  ( sPath[1] == cSep ||  sPath[1] == cAlt ) )
                || (nL >= 3 && sPath[1] == Path.VolumeSeparatorChar  &&  ( sPath[2] == cSep || sPath[2] == cAlt ) );
        }

        /* バッファ内 相対パスを絶対パスに */
        string sPathAbs( string sDate, string sPathRel ) {
            // The stamp has no year, so the current year is prefixed. A result later than now
            // means the entry came from last year, e.g. "12/31 23:59:59.000" read on 1 January.
            DateTime dtNow = DateTime.Now;
            int nYearNow = dtNow.Year;

            DateTime dtDate;    // yyyy/MM/dd HH:mm:ss.fff
            if( !DateTime.TryParse( nYearNow + "/" + sDate, out dtDate))  return null;
            if( dtDate > dtNow)        // 年末年始の年またぎ
                 dtDate = DateTime.Parse( --nYearNow + "/"+ sDate);

            // Searches from the last entry backward and takes the first one whose start is no more
            // than 1 ms after the logged time. If entries are appended in start order, that is the
            // root active when the line was written.
            for( int nP = loWatchPathRel.Count-1;  nP >= 0;  nP-- ) {
                var oPR = loWatchPathRel[nP];
                if( (dtDate - oPR.dtStart).TotalMilliseconds > -1)
                    return System.IO.Path.Combine( oPR.sPath, sPathRel);
            }

            if( Program.bDevEnv) LogError("sPathAbs(): sDate too old. sDate:" + sDate + ", dtDate:" + dtDate.ToString("yyyy/MM/dd HH:mm:ss.fff"));
            return null;
        }

        // パスのコピー時メニューアイテムの Tag を見る
        void CopyPathItemClicked(object sender, ToolStripItemClickedEventArgs e) {
            // The tag's type selects the action. A `bool` sets absolute or relative copy. An
            // `object[]` holding a `char` and a `CheckState` sets quoting ('D') or line-break
            // placement ('N'). Any other tag is ignored.
            object oItemTag = e.ClickedItem.Tag;
            if(oItemTag == null)  return;
            if( oItemTag is bool) {
                bCopyPathAbs = (bool)oItemTag;
                return;
            }
            if( oItemTag is object[]) {
                var oTags = ( object[] )oItemTag;
                CheckState eState = ( CheckState )oTags[1];
                switch( (char)oTags[0]) {
                    case 'D':
                        eCopyPath = eState;
                        break;
                    case 'N':
                        eCopyPathNl = eState;
                        break;
                    default :
                        break;
                }   // break-switch
            }   // if
        }
        // パスのハイライト解除
        void oCtMenu_Closed(object sender, ToolStripDropDownClosedEventArgs e) {
            // Undoes the highlight set when the path menu was built, once the menu closes.
            if( HandlePath.bHighlightLog)   HandlePath.NormalLog();  
        }

        // 記録パスのメニュー　メニューアイテム　表示設定
        void AddMenuDetectedPathStgs(ToolStripMenuItem oMenu, string sSc)  {
            // Each item carries its own `EPathMenu` flag as `Tag`, and its check mark mirrors that
            // bit of `ePathMenu`.
            ToolStripMenuItem oMenuItem = AddMenuItem(oMenu, "表示するパスのメニュー", sSc, false, false, true );

            if( bTipMenuGeneral) {
                oMenuItem.ToolTipText = "記録のパス上で右クリックした時に表示するメニュー項目を設定します。";
            }
            oMenuItem.DropDownItemClicked += (DetectedPathStgsItemClicked);

            EPathMenu eKind = EPathMenu.Open;
            AddMenuItem( oMenuItem, "ファイルを開く", "O", (ePathMenu & eKind) != 0, false, true ).Tag = eKind;

            eKind = EPathMenu.OpenFolder;
            AddMenuItem( oMenuItem, "フォルダを開く", "J", (ePathMenu & eKind) != 0, false, true ).Tag = eKind;

            eKind = EPathMenu.CopyPath;
            AddMenuItem( oMenuItem, "パスのコピー", "H", (ePathMenu & eKind) != 0, false, true ).Tag = eKind;

            eKind = EPathMenu.Property;
            AddMenuItem( oMenuItem, "プロパティ", "Y", (ePathMenu & eKind) != 0, false, true ).Tag = eKind;

            eKind = EPathMenu.ShellMenu;
            AddMenuItem( oMenuItem, "シェル・メニューを表示", "S", (ePathMenu & eKind) != 0, false, true ).Tag = eKind;
        }

        void DetectedPathStgsItemClicked(object sender, ToolStripItemClickedEventArgs e) {
            // XOR flips just the clicked bit. With Open and CopyPath on, clicking CopyPath leaves
            // only Open.
            ePathMenu ^= (EPathMenu)e.ClickedItem.Tag;
        }

        //[ 監視構成 ]-------------------------------------------

        // 設定状態の文字列表現
        static string sConfigDesc(uint uConf, bool bAbbr, int nLineWidth=30 ) {
            // The bit for `EType i` is `1 << (15 - i)`. The Create, Delete and Rename slots are
            // reused for the subfolder, individual and summary texts. Reaching Attribute the first
            // time jumps back to the Change slot to emit the qualify text. Change then sets `i` to
            // FolderRename, so the loop resumes at Attribute with `bAttr` set.
            const int nLastType = 15;     // 監視項目の最後
            EConfig eConf = (EConfig)uConf;
            string sDesc = "", sInst = "";
            bool bAttr = false;
            for( EType i = EType.Create; (int)i <= nLastType; i++) {
                if( i == EType.Attribute  && !bAttr) { i = EType.Change;   bAttr = true;   }
                string s1 = null;
                switch( i) {
                    case EType.Create:
                        if( (eConf & EConfig.SubFolder) == 0 )   continue;
                        s1 = bAbbr ? "サブフォルダ" : "サブフォルダ含む"; break;
                    case EType.Delete:
                        if( (eConf & EConfig.Each) == 0 )   continue;
                        s1 = bAbbr ? "個別" : "個別に検出"; break;
                    case EType.Rename:
                        // In full mode, `i++` plus the loop's own increment skips this slot and
                        // the next. In abbreviated mode, the settings without SubFolder and Each
                        // are matched against known combinations.
                        if( !bAbbr) { i++;   continue;   }  // 下言い換え部分は略称のみ。
                        switch( eConf & ~(EConfig.SubFolder | EConfig.Each) ) {
                            case EConfig.AllItem:
                                s1 = "全項目";   break;
                            case EConfig.QualifyFile | EConfig.FileCreate | EConfig.FileDelete | EConfig.FileRename | EConfig.Attribute |
                                 EConfig.Size | EConfig.DateWrite | EConfig.DateAccess | EConfig.DateCreate | EConfig.Security:
                                s1 = "ファイルの全て";   break;
                            case EConfig.QualifyFolder | EConfig.FolderCreate | EConfig.FolderDelete | EConfig.FolderRename | EConfig.Attribute |
                                 EConfig.Size | EConfig.DateWrite | EConfig.DateAccess | EConfig.DateCreate | EConfig.Security:
                                s1 = "フォルダの全て";   break;
                            case EConfig.FileCreate | EConfig.FolderCreate:
                                s1 = "作成";   break;
                            case EConfig.FileDelete | EConfig.FolderDelete:
                                s1 = "削除";   break;
                            case EConfig.FileRename | EConfig.FolderRename:
                                s1 = "名前変更";   break;
                            default:
                                i++;   continue;
                        }
                        // After a summary word, adding 999 ends the loop, so no individual item
                        // names follow.
                        i += 999;   // 言い換えた時は以降の項目を表示しない
                        break;
                    case EType.Change:
                        i = EType.FolderRename;
                        // The qualify text appears only when some qualify bit and some
                        // attribute-group bit are both set.
                        if( (eConf & EConfig.Qualify) == 0 || (eConf & EConfig.AttrAndMore) == 0 )   continue;
                        if( (eConf & EConfig.QualifyFile) != 0 )
                            s1 = bAbbr ? "ファイル限定" : "属性等をファイルに限定";
                        else
                            s1 = bAbbr ? "フォルダ限定" : "属性等をフォルダに限定";
                        break;
                    default:            // 状態変化検出と Attribute で使用
                        if( bAbbr ) {
                            EConfig e1 = EConfig.None;
                            int n1 = 0;
                            string s2 = null;
                            switch( i ) {
                                case EType.FileCreate:
                                    s2 = "ファイル"; e1 = EConfig.File; n1 = 2;    break;
                                case EType.FolderCreate:
                                    s2 = "フォルダ"; e1 = EConfig.Folder; n1 = 2;    break;
                                case EType.Attribute:
                                    s2 = "属性等"; e1 = EConfig.AttrAndMore; n1 = 5;    break;
                            }
                            // For the file, folder and attribute groups, no bits set skips the
                            // whole group. All bits set emits the group name and skips its
                            // members. A partial group falls through to individual names.
                            if( e1 != EConfig.None) {  // 略称で 設定が無い場合は 0 でない
                                var e2 = eConf & e1;
                                if( (uint)e2 == 0 )  {   i += n1;   continue;    }
                                if( e2 == e1) {   s1 = s2;   i += n1;   }    // {n1} は削除/変更のスキップ　⇒　他があれば「・削除　・変更」にする
                            }
                        }
                        if( s1 == null )  {
                            if(((int)uConf & ( 1 << (nLastType-(int)i)  )) == 0)   continue;
                            s1 = saType[(int)i];
                        }
                        break;
                }
                // Wrapping: if adding `s1` and a "、" would exceed `nLineWidth`, the current line
                // is flushed. With width 30, a 25-character line plus a 5-character item gives 31,
                // so a new line starts. A width of 0 or less disables wrapping.
                if( nLineWidth > 0 && sInst.Length + s1.Length + "、".Length > nLineWidth ) { sDesc += (sDesc == "") ? sInst : "、\r\n" + sInst;   sInst = "";  }
                sInst += (sInst == "" ) ? s1 : "、" + s1;
            }
            if( sInst != "" )       sDesc += (sDesc == "" ) ? sInst : "、\r\n" + sInst;
            return sDesc;
        }

        // 起動時設定を bDisable モードで トグルボタンに設定
        void SetWatchConfig(uint uConf) {
            const int nLastType = 15;     // 監視項目の最後
            bool bDisableCurrent = bDisable;    // 退避
            // Checkboxes are set with `bDisable` true so their handlers skip display and
            // recording. Bit `1 << (15 - i)` drives item `i`, and `oaWatchItem` is indexed from
            // FileCreate.
            bDisable = true;			// このイベントで設定状態表示・記録を行わない様に
            for( EType i=EType.FileCreate; (int)i<=nLastType; i++ )
                oaWatchItem[(int)i - (int)EType.FileCreate].Checked = ((int)uConf & (1 << (nLastType - (int)i))) != 0;
            cxEach.Checked = ( uConf & (uint)EConfig.Each) != 0;
            bDisable = false;
            // `bDisable` is cleared before these two handlers run, so their effects do take place;
            // they get null sender and args.
            cxFile_CheckedChanged(null, null );
            cxDirectory_CheckedChanged(null, null );

        // 対象限定
            EQualify eQf = (EQualify)((uConf >> 14) & 3u);
            if( (uConf & (uint)EConfig.AttrAndMore) != 0 ){ // 属性等の項目
                if( eQf != EQualify.None && !bWatchQualify) {
                    bWatchQualify = true;    // これ以上の表示はまだしない
                    SetBtSetAllAndQualify();
                }
                if(bWatchQualify)  cmQualify.SelectedIndex = (int)eQf;
            }
            else  eQf = EQualify.None;
            eWatchQualify = eQf;
            // The saved `bDisable` is restored rather than left false, so a caller that had it set
            // keeps it set.
            bDisable = bDisableCurrent;
            WatchConfigChanged();
        }
    }
}
