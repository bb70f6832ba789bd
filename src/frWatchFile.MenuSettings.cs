/*
 * Fills a context menu with the detailed settings submenus: log buffering, watch history, regular
 * expressions, log and error display, attribute qualification, title bar text, sound, state
 * display, startup and close behavior, a quit time, menu options, the ini file and renaming the
 * identifier. Each check mark, enabled flag and tooltip is computed from the form's current fields
 * at the moment the menu is built, so the menu is a snapshot and has to be rebuilt to show later
 * changes. Clicks are routed per submenu: its DropDownItemClicked goes to a shared handler, and
 * Tag values on items or submenus carry the number, enum or marker that handler needs to tell
 * entries apart. Several locals (oCtMnSet, oCtMnSetG, aDbl, bQueue, bAllow, eChk, e) are reused
 * across sections, so each section sets them before relying on them.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace WatchFile {
  #region frWatchFile
  public partial class frWatchFile:Form {
    #region メソッド / メニュー
    #region メソッド / メニュー / 記録メニュー
     /// <summary>
     /// Items are added under oMenu in a fixed order, which is the order they appear in. Tooltips
     /// depend on bTipMenuGeneral (explanatory text) and bTipMenuInfo (current-value information),
     /// and each item checks these flags on its own.
     /// </summary>
     private void AddMenuSettingsDetail(ContextMenuStrip oMenu) {
      // The buffer group is checked when bLogQueue is set. Its own DropDownItemClicked and those
      // of the numeric submenus below all go to LogQueueItemClicked.
      var oCtMnSetG   = AddMenuItem(oMenu  ,$"記録バッファー","F", bLogQueue, false, true);
      oCtMnSetG.DropDownItemClicked += LogQueueItemClicked;
      ToolStripMenuItem oCtMnSet    = null;
       // The fourth argument is the check state and the last is the enabled state; most buffer
       // options pass bLogQueue last, so they are usable only while the buffer is in use.
       oCtMnSet     = AddMenuItem(oCtMnSetG  ,"記録バッファーを使用する","B"
                           , bLogQueue, false, true);
        if (bTipMenuGeneral)
          oCtMnSet.ToolTipText   = $"変化検出の受信を表示や動作と独立して\r\n行うことで取りこぼしを抑えます。\r\nなお、サマリの値はバッファーを介しません。";
       oCtMnSet     = AddMenuItem(oCtMnSetG  ,"記録バッファーのサイズ","M", false, false,bLogQueue);
       // Tag 0 marks the buffer-size submenu; the two later numeric submenus under the same
       // handler get 1 and 2.
       oCtMnSet.Tag  = 0;
       oCtMnSet.DropDownItemClicked += LogQueueItemClicked;
       double[] aDbl =  { 100, 200, 500, 1000, 2000, 5000, 10000, 20000, 50000
                              , 100000, 200000, 500000 };
       // AddMenuNumbers receives the candidate sizes and the current nLogQueueSize, and the
       // tooltip is set on what it returns. "#,0" groups digits, so 10000 is shown as 10,000 件.
       oCtMnSet      = AddMenuNumbers(oCtMnSet,aDbl,nLogQueueSize," 件","#,0");
        if (bTipGeneral)
          oCtMnSet.ToolTipText= $"バッファーがこの値を超えた場合は\r\n破棄します。";
        AddMenuItem(oCtMnSetG  ,"バッファー超過をエラーにする","E", bLogQueueOvfError
                              , false, bLogQueue);
      oCtMnSet         = AddMenuItem(oCtMnSetG  ,"管理表示に時刻を付ける","D", bMngMsgDate, false, bLogQueue);
        if (bTipGeneral)
          oCtMnSet.ToolTipText   = $"設定すると記録バッファー使用時も時刻を表示します。\r\n（バッファー不使用時は、この設定にかかわらず表示）\r\n通常、管理情報は即座に表示するため時刻順が表示順と\r\n異なる場合があり、混乱を避けるため時刻を表示しません。";
        AddMenuLogStateClick(oCtMnSetG,"監視ページ説明クリックで状況記録","K", bLogQueue);
      AddMenuLogQueueState(null,oCtMnSetG,"使用状況を記録する","J");
       oCtMnSet     = AddMenuItem(oCtMnSetG  ,"休止を使用する","P", bLogPauseUse, true, bLogQueue);
        if (bTipMenuGeneral)
          oCtMnSet.ToolTipText   = $"監視ページに［休止/再開］ボタンを表示します。";
      // Pause-related items need both the buffer and pause use; with bLogQueue true but
      // bLogPauseUse false, partial resume and the pause and resume notices are disabled.
      bool bQueue   = bLogQueue && bLogPauseUse;
       oCtMnSet     = AddMenuItem(oCtMnSetG  ,"部分再開を使用する","R", bLogResumeUse, false, bQueue);
        if (bTipMenuGeneral)
          oCtMnSet.ToolTipText   = $"指定件数だけ再開できるようにします。";
        AddMenuItem(oCtMnSetG  ,"休止時管理表示する","F", bLogPauseLogPa, false, bQueue);
        AddMenuItem(oCtMnSetG  ,"再開時管理表示する","G", bLogPauseLogRe, false, bQueue);
        AddMenuItem(oCtMnSetG  ,"多数時は表示を省略する","M"
                              , bLogQueueSkip, true, bLogQueue);
        // bQueue is reused with a new meaning, buffer on and skipping on, which governs both skip
        // thresholds and the tooltip below.
        bQueue                = bLogQueue && bLogQueueSkip;
        oCtMnSet          = AddMenuItem(oCtMnSetG  ,"表示を省略する使用数","N", false, false, bQueue);
        // Tag 1 identifies the skip-threshold submenu to LogQueueItemClicked.
        oCtMnSet.Tag           = 1;
        oCtMnSet.DropDownItemClicked += LogQueueItemClicked;
        aDbl              = new double[]
                           { 10, 20, 50, 100, 200, 500, 1000, 2000, 5000, 10000
                              , 20000, 50000,100000 };
        oCtMnSet          = AddMenuNumbers(oCtMnSet,aDbl,nLogQueueSkip," 件","#,0");
        if (bTipMenuGeneral && bQueue)
          oCtMnSet.ToolTipText   = $"バッファーがこの値以上になると「表示省略\r\n時に残す数」になるまで表示を省略します。";
        oCtMnSet          = AddMenuItem(oCtMnSetG  ,"表示省略時に残す数","L", false, false
                              , bQueue);
        // Tag 2 identifies the keep-count submenu.
        oCtMnSet.Tag           = 2;
        oCtMnSet.DropDownItemClicked += LogQueueItemClicked;
        aDbl              = new double[]
                           { 0, 1, 2, 5, 10, 20, 30, 50, 70, 100, 200, 500, 1000 };
       oCtMnSet          = AddMenuNumbers(oCtMnSet,aDbl,nLogQueueLeave," 件","#,0");
        // The note appears only when the skip threshold is below the keep count; with skip 50 and
        // keep 100 the tooltip says 50 件 applies.
        if (bTipMenuInfo && bQueue    && nLogQueueSkip < nLogQueueLeave)
          oCtMnSet.ToolTipText = $"現在の設定では「表示を省略する使用数」が\r\nより小さいのでその値 {nLogQueueSkip:#,0} 件となります。";
       // The history group itself is never checked; its entries and the three submenus below all
       // route to HistoryItemClicked.
       oCtMnSetG    = AddMenuItem(oMenu  ,"監視履歴","W", false, false, true);
       oCtMnSetG.DropDownItemClicked += HistoryItemClicked;
       // This overload takes a CheckState for the parent, and the three AddMenuState calls pass
       // eHistDate together with the state each choice stands for: Unchecked hides the date,
       // Indeterminate puts it on the path line, Checked on the name line.
       oCtMnSet     = AddMenuItem(null, oCtMnSetG ,"監視日時","D", eHistDate);
       oCtMnSet.DropDownItemClicked += HistoryItemClicked;
       AddMenuState(null,oCtMnSet,"表示しない","N", eHistDate, CheckState.Unchecked);
       AddMenuState(null,oCtMnSet,"パスの行に表示する","P", eHistDate, CheckState.Indeterminate);
       AddMenuState(null,oCtMnSet,"名前/対象の行に表示する","A", eHistDate, CheckState.Checked);
        // Collapses eHistConfig into three states for the parent: None gives Unchecked, Path or
        // Name gives Indeterminate, and any other value gives Checked.
        CheckState eChk   = eHistConfig == EHistConfig.None          ? CheckState.Unchecked
                              : eHistConfig == EHistConfig.Path
                                            || eHistConfig == EHistConfig.Name
                                                          ? CheckState.Indeterminate
                                                          : CheckState.Checked;
       oCtMnSet     = AddMenuItem(null, oCtMnSetG,"監視設定値","C", eChk);
       oCtMnSet.DropDownItemClicked += HistoryItemClicked;
        // One shortcut character per EHistConfig value, taken by position alongside
        // saHistConfig[i0]. The enum must have no more values than sAcs has characters and
        // saHistConfig has entries, and its declaration order must match both.
        string sAcs = "NPAQB..";
        int i0  = 0;
        foreach (var eCfg in (EHistConfig[])Enum.GetValues(typeof(EHistConfig))) {
          var oCtMnSave = AddMenuItem(oCtMnSet,saHistConfig[i0],sAcs[i0].ToString(), eHistConfig==eCfg, false, true);
          // The Tag carries the enum value, so the handler does not rely on the item's text or
          // position.
          oCtMnSave.Tag  = eCfg;
          i0++;
        }
       oCtMnSet     = AddMenuItem(oCtMnSetG  ,"記憶最大数","M", false, false, true);
       oCtMnSet.DropDownItemClicked += HistoryItemClicked;
       // This submenu's Tag holds the root menu rather than a number; the choices come from
       // AddMenuNumbers with nHistory as the current value.
       oCtMnSet.Tag  = oMenu;
       aDbl = new double[] { 0, 1, 2, 3, 5, 7, 10, 20, 30, 50, 100, 200 };
       AddMenuNumbers(oCtMnSet,aDbl,nHistory,null,"#,0");
       oCtMnSetG    = AddMenuItem(oMenu  ,"正規表現","G", false, false, true);
       oCtMnSetG.DropDownItemClicked += RegexItemClicked;
        // Regex options can be changed while not watching, while regex is off, or during watching
        // when bAllowSet permits it.
        bool bAllow             = !bWatching || !bRegex || bAllowSet;
       oCtMnSet     = AddMenuItem(oCtMnSetG,"大小文字を区別する","I", bRegexCase, false, bAllow);
        // bSetNow is true only when a change is allowed and watching is active, and then each
        // tooltip adds that the change applies to the running watch at once.
        bool bSetNow            = bAllow && bWatching;
        if (bTipMenuGeneral)
          oCtMnSet.ToolTipText  = $"既定値を設定します。(?i),(?-i) で\r\n指定する場合は指定が優先します。" + (bSetNow ? $"\r\n監視中の設定に即座に適用します。" : "");
       oCtMnSet     = AddMenuItem(oCtMnSetG,"コンパイルする","C", bRegexCompile, false, bAllow);
        if (bTipMenuGeneral)
          oCtMnSet.ToolTipText  = $"設定するとパフォーマンスが改善する\r\n可能性があります。" + (bSetNow ? $"\r\n監視中の設定に即座に適用します。" : "");
        AddMenuLogStateClick(oCtMnSetG,"「対象」クリックで状況記録","K", true);
        // Recording the extraction state needs regex on and a non-negative nRegexMatch.
        AddMenuItem(oCtMnSetG,"対象抽出状況を記録する","R", false, false,bRegex && nRegexMatch >= 0);
       oCtMnSetG    = AddMenuItem(oMenu  ,"記録とエラーの表示","L", false, false, true);
       oCtMnSetG.DropDownItemClicked += oCtMenu_ItemClicked;
        // Unchecked when justification is off, Checked when it also applies outside the log
        // display, Indeterminate when it applies only to the log display.
        eChk                = !bLogJustify   ? CheckState.Unchecked
                              : bLogJustOther ? CheckState.Checked
                                              : CheckState.Indeterminate;
       oCtMnSet     = AddMenuItem(null, oCtMnSetG ,"検出対象を縦に揃える","J", eChk);
       oCtMnSet.DropDownItemClicked += LogJustifyItemClicked;
       // Each choice passes the EJustify value it would produce from the current flags: "none"
       // clears On, "log display" clears Other and sets On, "also elsewhere" sets both. From
       // On|Other|Fixed they give Other|Fixed, On|Fixed and On|Other|Fixed, so Fixed survives
       // every choice.
       AddMenuState(null,oCtMnSet,"揃えない","N", eLogJustify, eLogJustify & ~(EJustify.On) );
       AddMenuState(null,oCtMnSet,"記録表示で揃える","V", eLogJustify
                              , (eLogJustify & ~(EJustify.Other)) | EJustify.On);
       // && binds tighter than ||, so this reads !bWatching || bAllowSet || (!bLogFile &&
       // !cxSendMail.Checked): while watching without bAllowSet, justifying beyond the log display
       // is allowed only when neither file logging nor mail sending is on.
       bAllow               = !bWatching || bAllowSet || !bLogFile && !cxSendMail.Checked;
       var oCtMnItem        = AddMenuState(null,oCtMnSet,"記録表示以外でも揃える","B"
                              , eLogJustify, eLogJustify | EJustify.On | EJustify.Other);
       oCtMnItem.Enabled    = bAllow;
        if (bTipMenuGeneral && bAllow)
          oCtMnItem.ToolTipText   = $"検出対象の前のスペースをタブコードに\r\n変えます。揃って見えるかは、表示に使\r\n用するアプリケーションに依存します。\r\n設定は、メールにも即座に適用します。";
       // The fixed-position item is checked from the Fixed bit and enabled only when justification
       // is on; its Tag 0 sets it apart from the three state choices in LogJustifyItemClicked.
       oCtMnItem     = AddMenuItem(oCtMnSet,"揃える位置を固定する","F", (eLogJustify & EJustify.Fixed) != 0, true, bLogJustify);
       oCtMnItem.Tag  = 0;
        if (bTipMenuGeneral)
          oCtMnItem.ToolTipText= $"揃える位置を監視項目などの設定内容\r\nに関わらず最大位置に固定します。";
        // The separator settings count as default when they differ from eLogSepDefault at most in
        // the location and file bits, which "restore default" keeps. That check drives both the
        // parent check mark and whether "restore default" is enabled.
        bool bSeparate    = ((eLogSeparate ^ eLogSepDefault) & ~(ESeparate.Left | ESeparate.Middle | ESeparate.File)) == 0;
       oCtMnSet     = AddMenuItem(oCtMnSetG  ,"空き時間区切り","B", bSeparate, false, true);
       oCtMnSet.DropDownItemClicked += LogSeparateItemClicked;
       // AddMenuSeparate is given the ESeparate flag each item stands for; separators split the
       // immediate option from the display options.
       oCtMnItem    = AddMenuSeparate(oCtMnSet,"直ぐに出力する","I", ESeparate.Imediate, true);
        if (bTipMenuGeneral)
          oCtMnItem.ToolTipText = $"区切りを次の変化検出を待たずに\r\n直ぐに出力します。";
       oCtMnSet.DropDownItems.Add(new ToolStripSeparator());
        AddMenuSeparate(oCtMnSet  ,"連続時間を表示する","T", ESeparate.BlkTime, true);
        AddMenuSeparate(oCtMnSet  ,"連続数を表示する","C", ESeparate.BlkNumber, true);
        AddMenuSeparate(oCtMnSet  ,"空き時間を表示する","S", ESeparate.SpcTime, true);
       oCtMnSet.DropDownItems.Add(new ToolStripSeparator());
        // The final argument ties precise time to a block time or space time being shown, and the
        // item-name option to bSepNoItem being clear.
        AddMenuSeparate(oCtMnSet  ,"厳密な時間を表示する","R",ESeparate.RigorTime
                              ,bSepBlkTime || bSepSpcTime);
        AddMenuSeparate(oCtMnSet  ,"項目名を表示する","N", ESeparate.ItemName, !bSepNoItem);
        AddMenuSeparate(oCtMnSet  ,"バーを表示する","B", ESeparate.Bar, true);
       // Tag 0 distinguishes "restore default" from the flag items in LogSeparateItemClicked.
       oCtMnItem     = AddMenuItem(oCtMnSet  ,"既定に戻す","D", false,true,!bSeparate);
       oCtMnItem.Tag  = 0;
       oCtMnSet     = AddMenuItem(oCtMnSetG  ,"記録表示最大文字数","N", false, false, true);
       oCtMnSet.DropDownItemClicked += LogCharMaxItemClicked;
       aDbl         = new double[]
                          { 500,1000,2000,5000,10000,20000,50000,100000,200000
                              ,500000,1000000,2000000,5000000 };
        // The log limit tooltip estimates lines at 100 characters each, so nLogCharMax 20000 gives
        // 200 lines, and adds rtLog's current character count and its line count from
        // nRtbLineCount.
        oCtMnSet         = AddMenuNumbers(oCtMnSet,aDbl,nLogCharMax," 文字","#,0");
          if (bTipMenuInfo)
            oCtMnSet.ToolTipText= $"1 行 100 文字とすると、" + (nLogCharMax * 0.01).ToString("#,0")
                                + $" 行\r\nに相当します。\r\n現在 " + rtLog.TextLength.ToString("#,0")
                                + $" 文字、" + nRtbLineCount(rtLog).ToString("#,0") + $" 行です。";
        oCtMnSet         = AddMenuItem(oCtMnSetG,"エラー表示最大文字数","E", false, false, true);
        oCtMnSet.DropDownItemClicked += LogCharMaxItemClicked;
        // Both character-limit submenus share LogCharMaxItemClicked; only the error one gets Tag
        // 0, while the log one has no Tag set here.
        oCtMnSet.Tag     = 0;
        aDbl             = new double[]
                          { 500,1000,2000,5000,10000,20000,50000,100000,200000
                              ,500000,1000000,2000000,5000000 };
        // The same size choices apply to the error box, with nRtErrorMax as the current value and
        // rtError counted for the tooltip.
        oCtMnSet         = AddMenuNumbers(oCtMnSet,aDbl,nRtErrorMax," 文字","#,0");
          if (bTipMenuInfo)
            oCtMnSet.ToolTipText= $"1 行 100 文字とすると、" + (nRtErrorMax * 0.01).ToString("#,0")
                                + $" 行\r\nに相当します。\r\n現在 " + rtError.TextLength.ToString("#,0")
                                + $" 文字、" + nRtbLineCount(rtError).ToString("#,0") + $" 行です。";
       AddMenuRemoveOldRate(null,oCtMnSetG);
        // None gives Unchecked, Both gives Checked, and Column or Line alone gives Indeterminate.
        eChk                 = eViewAdjust == EViewAdjust.None           ? CheckState.Unchecked
                              : eViewAdjust == EViewAdjust.Both        ? CheckState.Checked
                                                              : CheckState.Indeterminate;
       oCtMnSet     = AddMenuItem(null, oCtMnSetG ,"出力後の表示位置調整","L", eChk);
       oCtMnSet.DropDownItemClicked += ViewAdjustItemClicked;
       AddMenuState(null,oCtMnSet,"調整しない","N", eViewAdjust
                             ,                   EViewAdjust.None);
       oCtMnItem        = AddMenuState(null,oCtMnSet,"先頭文字に調整する","C", eViewAdjust
                             ,                   EViewAdjust.Column);
        if (bTipMenuGeneral)
          oCtMnItem.ToolTipText  = $"文字数が多い場合でも、日時などを\r\n確認できるようにします。";
       oCtMnItem        = AddMenuState(null,oCtMnSet,"最終行に調整する","L", eViewAdjust
                             ,                     EViewAdjust.Line);
        if (bTipMenuGeneral)
          oCtMnItem.ToolTipText  = $"最終行が下端になるようにします。";
                           AddMenuState(null,oCtMnSet,"最終行の先頭文字","B", eViewAdjust
                             ,                    EViewAdjust.Both);
        // The delay items are enabled only when some adjustment is chosen; 0 means adjusting after
        // every line.
        bool bAdjust         = eViewAdjust != EViewAdjust.None ;
       oCtMnItem        = AddMenuItem(oCtMnSet,"遅延なし","0", nViewAdjust == 0, true, bAdjust);
       // Delay items carry their milliseconds in Tag, 0 here and 20 to 1000 below, and
       // ViewAdjustItemClicked receives them alongside the state choices.
       oCtMnItem.Tag    = 0;
        if (bTipMenuGeneral)
          oCtMnItem.ToolTipText  = $"1 行出力する毎に直ぐに調整します。" + "\r\n以降のメニュー項目で遅延時間を設定す" + "\r\nると連続検出時に負荷が軽減します。";
        int i1           = 0;
        int[] anMs       = new int[]{ 20, 50, 100, 200, 500, 1000 };
        foreach (int nMs in anMs) {
          // sSck is given the running index 0 to 5 for the shortcut, and Tag is set to nMs on the
          // returned item.
          AddMenuItem(oCtMnSet,$"遅延時間 {nMs} ミリ秒", sSck(i1++), nViewAdjust == nMs
                              , false, bAdjust).Tag = nMs;
        }
       // The stop and resume group is checked when bLogStopUse is set, and every other item in it
       // passes bLogStopUse as its enabled state.
       oCtMnSet     = AddMenuItem(oCtMnSetG  ,"記録表示の停止・再開","P", bLogStopUse, false, true);
       oCtMnSet.DropDownItemClicked += LogStopMenuItemClicked;
       oCtMnItem    = AddMenuItem(oCtMnSet,"切替を使用する","E", bLogStopUse, false, true);
        if (bTipMenuGeneral)
          oCtMnItem.ToolTipText = $"監視ページにボタンと記録表示テキスト・ボックス\r\nの右クリック・メニューに項目を表示します。";
       oCtMnItem    = AddMenuItem(oCtMnSet,"自動切替を使用する","A", bLogStopAutoUse, false,bLogStopUse);
        if (bTipMenuGeneral)
          oCtMnItem.ToolTipText = $"記録表示テキスト・ボックスの右クリック・\r\nメニューに操作する項目を表示します。";
        AddMenuItem(oCtMnSet,"停止時に管理表示する","F", bLogStopLogSt, false,bLogStopUse);
        AddMenuItem(oCtMnSet,"再開時に管理表示する","G", bLogStopLogRe, false,bLogStopUse);
        oCtMnItem               = AddMenuItem(oCtMnSetG  ,"パスを強調する","H", bHighlightPath, true, true);
          // sToolTip starts null when general tips are off, and the warning is still appended in
          // that case because += on a null string yields just the appended text.
          string sToolTip       = bTipMenuGeneral ? $"記録されたパス上で右クリックした時、パスに色を\r\n付けて強調します。" : null;
          // The warning appears only if highlighting is on while no path context menu items are
          // configured (ePathMenu is None).
          if (bTipMenuInfo && bHighlightPath
                        && ePathMenu == EPathMenu.None) {
            sToolTip = sToolTip == null ? null : $"{sToolTip}\r\n";
            sToolTip           += $"（注意）現在、パスの右クリック・メニュー項目が\r\n"
                              +  $" 1 つも設定されていないので強調しません。";
          }
          if (sToolTip != null)
            oCtMnItem.ToolTipText  = sToolTip;
        oCtMnItem                = AddMenuItem(oCtMnSetG  ,"パス強調色を設定する"
                                ,"C", false, false,bHighlightPath);
        if (bTipMenuGeneral)
          oCtMnItem.ToolTipText   = $"色を設定するダイアログを表示します。";
       oCtMnSet     = AddMenuItem(oCtMnSetG  ,"「パスのコピー」動作","Y", false, false, true);
       oCtMnSet.DropDownItemClicked += CopyPathItemClicked;
       // e cycles through the three CheckState values twice, once for quoting and once for
       // newlines. Each Tag pairs a marker character, 'D' for quoting and 'N' for newlines, with
       // the state, so CopyPathItemClicked can tell the two groups apart.
       CheckState e = CheckState.Unchecked;
       oCtMnItem    = AddMenuItem(oCtMnSet  ,"常に \"\" で括らない","N", eCopyPath==e, false, true);
        oCtMnItem.Tag= new Object[]{'D', e };
        e            = CheckState.Indeterminate;
       oCtMnItem    = AddMenuItem(oCtMnSet  ,"必要時に \"\" で括る","I", eCopyPath==e, false, true);
        oCtMnItem.Tag= new Object[]{'D', e };
        if (bTipMenuGeneral)
          oCtMnItem.ToolTipText= $"パスにスペースを含む場合に括ります。";
        e            = CheckState.Checked;
       oCtMnItem    = AddMenuItem(oCtMnSet  ,"常に \"\" で括る","E", eCopyPath==e, false, true);
        oCtMnItem.Tag= new Object[]{'D', e };
        e            = CheckState.Unchecked;
       oCtMnItem    = AddMenuItem(oCtMnSet  ,"改行しない","K", eCopyPathNl==e, true, true);
        oCtMnItem.Tag  = new Object[]{'N', e };
        e            = CheckState.Indeterminate;
       oCtMnItem    = AddMenuItem(oCtMnSet  ,"先頭で改行する","F", eCopyPathNl==e, false, true);
        oCtMnItem.Tag= new Object[]{'N', e };
        e            = CheckState.Checked;
       oCtMnItem    = AddMenuItem(oCtMnSet  ,"末尾で改行する","L", eCopyPathNl==e, false, true);
        oCtMnItem.Tag= new Object[]{'N', e };
       oCtMnItem    = AddMenuItem(oCtMnSet  ,"絶対パスをコピーする","A", bCopyPathAbs, true, true);
        // The Tag holds the opposite of bCopyPathAbs, the value a click on this item switches to.
        oCtMnItem.Tag= !bCopyPathAbs;
        if (bTipMenuGeneral)
          oCtMnItem.ToolTipText= $"相対パスの場合に絶対パスにします。";
        AddMenuDetectedPathStgs(oCtMnSetG,"M");
       oCtMnSet     = AddMenuItem(oMenu  ,"属性等の対象限定","Q",
                                 bWatchQualify, false, true);
       oCtMnSet.DropDownItemClicked += QualifyItemClicked;
       // Turning qualification on depends on whether grWatchItem is currently enabled; the
       // remaining qualify items depend on bWatchQualify instead.
       bool bEnable = grWatchItem.Enabled;
       oCtMnItem    = AddMenuItem(oCtMnSet,"使用する","E", bWatchQualify, false, bEnable);
        if (bTipMenuGeneral)
          oCtMnItem.ToolTipText= $"設定するコンボ・ボックスを「項目」ページに\r\n表示します。";
        bEnable      = bWatchQualify;
       // The three counting modes map eWatchQualifyMon to Unchecked (ignore), Indeterminate
       // (count) and Checked (count and record).
       AddMenuItem(oCtMnSet,"除外を無視する","I", eWatchQualifyMon == CheckState.Unchecked
                             ,                     true, bEnable);
       oCtMnItem    = AddMenuItem(oCtMnSet,"除外を数える","C", eWatchQualifyMon == CheckState.Indeterminate
                             ,                     false, bEnable);
        if (bTipMenuGeneral)
          oCtMnItem.ToolTipText= $"限定時に対象にアクセスできずに除外した数を\r\n数えます。";
       oCtMnItem    = AddMenuItem(oCtMnSet,"除外を情報記録する","R", eWatchQualifyMon == CheckState.Checked
                             ,                     false, bEnable);
        if (bTipMenuGeneral)
          oCtMnItem.ToolTipText= $"除外を数えると共に情報として記録します。";
        oCtMnSet.DropDownItems.Add(new ToolStripSeparator());
        bEnable = bWatchQualify && eWatchQualifyMon != CheckState.Unchecked;
        AddMenuLogStateClick(oCtMnSet,"「パス」クリックで除外数記録","K", bEnable);
        // While watching, recording the excluded count also needs an active qualifier
        // (eWatchQualify not None); when not watching only the first two conditions apply.
        if (bWatching)
          bEnable = bWatchQualify &&  eWatchQualifyMon != CheckState.Unchecked
                              && eWatchQualify != EQualify.None;
       oCtMnItem    = AddMenuItem(oCtMnSet  ,"除外数を記録する","L", false,false, bEnable);
        if (bTipMenuInfo && bEnable) {
          // With general tips off the explanation is null and only
          // CWatchQualifyMon.sWatchQualifyMon is shown, since null concatenates as empty.
          oCtMnItem.ToolTipText = (!bTipMenuGeneral ? null : $"対象限定時に除外した数を記録します。\r\n")
                                + CWatchQualifyMon.sWatchQualifyMon;
        }
      AddMenuSysTrayIcon(oMenu);
     // Checked only when eTitleText is exactly the default Id|Bracket|Watching, so any extra or
     // missing flag clears it; "既定値に戻す" below is enabled by the negation of the same test.
     oCtMnSet     = AddMenuItem(oMenu, null, "タイトルバー文字表示","T"
                           , eTitleText == (ETitle.Id | ETitle.Bracket | ETitle.Watching), false, true);
     oCtMnSet.DropDownItemClicked += TitleItemClicked;
      AddMenuTitle(oCtMnSet  ,"表示しない","U", ETitle.None);
      AddMenuTitle(oCtMnSet  ,"識別名","I", ETitle.Id);
      AddMenuTitle(oCtMnSet  ,"パス","P", ETitle.Path);
      AddMenuTitle(oCtMnSet  ,"名前/対象","N", ETitle.Name);
      AddMenuTitle(oCtMnSet  ,"パスと名前/対象","E", ETitle.Path | ETitle.Name);
      AddMenuTitle(oCtMnSet  ,"識別名とパスと名前/対象","A", ETitle.Id | ETitle.Path | ETitle.Name);
      AddMenuTitle(oCtMnSet  ,"名前/対象のコメント","C", ETitle.Comment);
      AddMenuTitle(oCtMnSet  ,"アプリケーション名","L", ETitle.AppName);
     oCtMnSet.DropDownItems.Add(new ToolStripSeparator());
      AddMenuTitle(oCtMnSet  ,"監視設定を表示する","F", ETitle.Config);
      AddMenuTitle(oCtMnSet  ,"項目名を表示する","D", ETitle.ItemName);
      AddMenuTitle(oCtMnSet  ,"\"<..>\" を表示する","B", ETitle.Bracket);
      AddMenuTitle(oCtMnSet  ,"\"監視中\" を表示する","W", ETitle.Watching);
     oCtMnSet     = AddMenuItem(oCtMnSet  ,"既定値に戻す","R", false,true
                           ,!(eTitleText == (ETitle.Id | ETitle.Bracket | ETitle.Watching)));
     // ETitle.Reset in Tag marks the restore item for TitleItemClicked, and its tooltip previews
     // the title text that eTitleTextValue gives for Reset.
     oCtMnSet.Tag  = ETitle.Reset;
      if (bTipMenuInfo)
        oCtMnSet.ToolTipText = sTitleBarText(eTitleTextValue(ETitle.Reset));
     oCtMnSet     = AddMenuItem(oMenu  ,"音での通知","O", false, false, true);
     oCtMnSet.DropDownItemClicked += SoundSetgsItemClicked;
     oCtMnSetG    = AddMenuItem(oCtMnSet,"音を即時出力する","I", bPlaySoundOver, false, true);
      if (bTipMenuGeneral)
        oCtMnSetG.ToolTipText= $"既に出力中の場合、中止して出力します。\r\n非設定では終了を待って順次出力します。";
     oCtMnSetG    = AddMenuItem(oCtMnSet,"有効設定時に確認音を出す","E", bSoundAck, false, true);
      if (bTipMenuGeneral)
        oCtMnSetG.ToolTipText= $"音での通知設定を有効にした時に\r\n設定されている音を鳴らします。";
      AddMenuItem(oCtMnSet,"音を選択時に確認音を出す","S", bSoundSelect, false, true);
     // Checked when both tab marks and button colors are on, Indeterminate when exactly one is,
     // Unchecked when neither is.
     e              = bShowTabOnOff && bBtColor  ? CheckState.Checked
                     : bShowTabOnOff || bBtColor ? CheckState.Indeterminate
                     :                             CheckState.Unchecked;
     oCtMnSet     = AddMenuItem(oMenu  ,null, "状態の表示","A", e, false, true);
     oCtMnSet.DropDownItemClicked += DisplayStateItemClicked;
     oCtMnSetG    = AddMenuItem(oCtMnSet,"タブに設定状態を表示する","T", bShowTabOnOff
                           ,false,true);
      if (bTipMenuGeneral)
        oCtMnSetG.ToolTipText= $"外部コマンド、メールが有効の場合\r\n"
                            + $"それぞれのタブに {cOnMark} を表示します。"
                            +(Program.bDevEnv ? $"\r\nDebug 有効時は {cOnDebug} を表示。" : null);
     oCtMnSetG    = AddMenuItem(oCtMnSet,"ボタンに色を付ける","B", bBtColor, true, true);
      if (bTipMenuGeneral)
        oCtMnSetG.ToolTipText= $"機能アクティブ時に色を付けます。\r\n[表示再開][再開][コマンド][メール]\r\n[監視停止] が対象です。";
     // Setting and resetting the color are enabled only when button coloring is on.
     oCtMnSetG    = AddMenuItem(oCtMnSet,"色を設定する","S", false, false, bBtColor);
      if (bTipMenuGeneral)
        oCtMnSetG.ToolTipText= $"機能アクティブ時のボタンの色を\r\n設定します。";
     oCtMnSetG    = AddMenuItem(oCtMnSet,"色を既定に戻す","R", false, false, bBtColor);
      if (bTipMenuGeneral)
        oCtMnSetG.ToolTipText= $"機能アクティブ時のボタンの色を\r\n既定に戻します。";
      AddMenuItem(oMenu  ,"最前面表示は強制的に行う","R", bForceRaise, false, true);
      // A null result means no application is associated with .pdf; the compatibility option is
      // then disabled and the tooltip says so, otherwise the tooltip shows the executable's file
      // name.
      string sPdf    = Program.AssociatedExecutable(".pdf");
     oCtMnSet     = AddMenuItem(oMenu  ,"PDF ビューアは互換性がある","P", bCompatiAcrord
                           , false, sPdf != null);
      if (bTipMenuInfo)
        oCtMnSet.ToolTipText  = sPdf == null ? $"PDF ファイルに関連付けられたアプリはありません。\r\nインストールされていない可能性があります。"
                                             : Path.GetFileName(sPdf);
     oCtMnSet     = AddMenuItem(oMenu  ,"環境変数を展開する","V", bExpandEnv, false, true);
      if (bTipMenuGeneral)
        oCtMnSet.ToolTipText  = $"外部コマンドと引数、メールの件名、本文が対象です。\r\n環境変数、WatchFile 変数の順で展開します。";
     // The group is checked for any non-zero eFormState; FormWindowState.Normal is 0, so it
     // appears checked only for minimized or maximized.
     oCtMnSet     = AddMenuItem(oMenu  ,"起動時の表示状態","S", eFormState != 0, false, true);
     oCtMnSet.DropDownItemClicked += oCtMenu_ItemClicked;
      AddMenuItem(oCtMnSet,"通常表示","N", eFormState == FormWindowState.Normal, false, true);
      AddMenuItem(oCtMnSet,"最小化","I",eFormState == FormWindowState.Minimized, false, true);
      AddMenuItem(oCtMnSet,"最大化","A",eFormState == FormWindowState.Maximized, false, true);
      // Restoring the last page is checked when nTabPage is not negative.
      AddMenuItem(oCtMnSet,"終了時のページ","P", nTabPage >= 0, true, true);
     // Checked when eBtClose is not 0.
     oCtMnSet     = AddMenuItem(oMenu  ,"閉じるボタンの動作","C", eBtClose != 0, false, true);
     oCtMnSet.DropDownItemClicked += oCtMenu_ItemClicked;
      AddMenuItem(oCtMnSet,"終了する ","X", eBtClose == EBtClose.Exit, false, true);
      oCtMnSetG     = AddMenuItem(oCtMnSet,"通知領域に最小化する"
                                 ,"I", eBtClose == EBtClose.MinimizeNotify, false, true);
      // The tray-icon note is shown only while the tray icon is off.
      if (bTipMenuGeneral && eSysTrayIcon == CheckState.Unchecked) {
        oCtMnSetG.ToolTipText  = $"「通知領域アイコンを使用する」も設定されます。\r\n"
                               + "終了するには、右クリックメニューで行います。";
      }
      AddMenuItem(oCtMnSet,"監視中時は確認する","W", eBtClose == EBtClose.ConfirmIfWatching, false, true);
      oCtMnSetG     = AddMenuItem(oCtMnSet,"何もしない(ボタン無効)" ,"N", eBtClose == EBtClose.Disable, false, true);
      if (bTipMenuGeneral) {
        oCtMnSetG.ToolTipText  = $"終了するには、右クリックメニューで行います。";
      }
      // Whether a quit time is set is read from tmQuit.Enabled rather than from a separate flag.
      bool bQuitTimeUse = tmQuit.Enabled;
     oCtMnSet     = AddMenuItem(oMenu  ,"終了日時設定","E", bQuitTimeUse, false, true);
     oCtMnSet.DropDownItemClicked += oCtMenu_ItemClicked;
     // bAllow is reused to mean the shared input dialog is free: either oFmInputString does not
     // exist yet or it is not visible. The rename item below depends on it too.
     bAllow           = oFmInputString == null || !oFmInputString.Visible;
      oCtMnSetG      = AddMenuItem(oCtMnSet,bQuitTimeUse ?  $"日時を変更する" : "日時を設定する"
                                 ,"S", false, false, bAllow);
      if (bTipMenuInfo)
        oCtMnSetG.ToolTipText = bAllow ? bQuitTimeUse ? $"設定値: " + dtQuitWatchFile.ToString("yyyy/MM/dd HH:mm:ss")
                                        + $"\r\nあと " + sElapsedTime(dtQuitWatchFile - DateTime.Now,0,true) : null
                               : $"入力用ダイアログは使用中です。";
     oCtMnSetG      = AddMenuItem(oCtMnSet,"設定を解除する","U", false , false, bQuitTimeUse);
      oCtMnSetG      = AddMenuItem(oCtMnSet,"強制的に終了する","F", bQuitForce, false, true);
      if (bTipMenuGeneral)
        oCtMnSetG.ToolTipText = $"送信中や未送信のメールがあっても確認ダイアログを\r\n表示することなく中止・破棄して終了します。";
     oCtMnSet     = AddMenuItem(oMenu  ,"クリック・メニュー","M", false,false, true);
     oCtMnSet.DropDownItemClicked += ContextMenuItemClicked;
     oCtMnSetG    = AddMenuItem(oCtMnSet,"ショートカットを表示する","S", bShortCut, false, true);
      if (bTipMenuGeneral)
        oCtMnSetG.ToolTipText= $"各メニュー項目にショートカット文字を\r\n表示します。";
     oCtMnSetG    = AddMenuItem(oCtMnSet,"詳細を表示する","D", bMenuDetail, false, true);
      if (bTipMenuGeneral)
        oCtMnSetG.ToolTipText= $"メニューに詳細な設定項目も表示します。";
     oCtMnSetG    = AddMenuItem(oCtMnSet,"中クリックで詳細メニュー","M", bMouseMiddle, false, true);
      if (bTipMenuGeneral)
        oCtMnSetG.ToolTipText = $"各ページ(部品のない所等)の中クリックで\r\n詳細設定メニューを表示します。"
                              + (Program.bDevEnv ? $"\r\n解除で「説明」でReaderModeが使える。": null);
     oCtMnSetG    = AddMenuItem(oCtMnSet,"許容メニューを表示する","A", bShowAllowMenu, false, true);
      if (bTipMenuGeneral)
        oCtMnSetG.ToolTipText = $"「監視中の設定変更を許容する」\r\nメニュー項目を表示します。";
     // This item's Tag holds the root menu, as the history limit and ini submenus do.
     oCtMnSetG.Tag  = oMenu;
      AddMenuDetectedPathStgs(oCtMnSet,"P");
     oCtMnSetG    = AddMenuItem(oCtMnSet,"エラー表示の高さをまとめる","E"
                           , bHeightSubMenu, false, true);
      AddMenuTooltip(oCtMnSet,true);
     // This overload takes eUpdateIni for the parent's three-state check, and each of its three
     // choices matches one CheckState.
     oCtMnSet     = AddMenuItem(oMenu  ,null,"ini(設定)ファイル","K", eUpdateIni, false,true);
     oCtMnSet.Tag  = oMenu;
     oCtMnSet.DropDownItemClicked += IniFileItemClicked;
     oCtMnSetG    = AddMenuItem(oCtMnSet,"自動更新しない","N"
                           , eUpdateIni == CheckState.Unchecked, false, true);
      if (bTipMenuGeneral)
        oCtMnSetG.ToolTipText= $"この設定は ini ファイルに記憶しません。";
      AddMenuItem(oCtMnSet,"終了時に更新する","E"
                           , eUpdateIni == CheckState.Indeterminate, false, true);
     oCtMnSetG    = AddMenuItem(oCtMnSet,"スタンバイ、休止時も更新","S"
                           , eUpdateIni == CheckState.Checked, false, true);
      if (bTipMenuGeneral)
        oCtMnSetG.ToolTipText= $"この設定は ini ファイルに記憶しません。";
      AddMenuItem(oCtMnSet,"直ちに現在値で更新する","U", false, true, true);
     oCtMnSetG    = AddMenuItem(oCtMnSet,"初期化する","I", false, false, true);
      if (bTipMenuGeneral)
        oCtMnSetG.ToolTipText = $"設定や履歴を初期化して再起動します。";
      // Renaming needs the input dialog free, and while watching without bAllowSet it is refused
      // if mail sending is on.
      bool bAllowId    = bAllow && (!bWatching || bAllowSet || !cxSendMail.Checked);
     oCtMnSet     = AddMenuItem(oMenu ,"識別名を変更する","D", false,false, bAllowId);
      // The tooltip names the blocking condition, the busy dialog checked first and then mail, and
      // when renaming is allowed during watching with mail on it warns that the change applies to
      // mail at once.
      if (bTipMenuInfo)
        oCtMnSet.ToolTipText  = !bAllowId
                               ? !bAllow ? $"入力用ダイアログは使用中です。"
                                         : $"メールが設定されていて、監視中の\r\n設定変更が許可されていません。"
                               : bWatching && cxSendMail.Checked  ? $"設定はメールにも即座に適用します。"
                                                                  : null;
    }
    #endregion
    #endregion
  }
  #endregion
}
