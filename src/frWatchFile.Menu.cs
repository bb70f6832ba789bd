/*
 * Rebuilds the main window's context menu every time it opens, picking its items from the control
 * the menu was opened on. The opening handler first finds the source control: none when
 * bMenuMiddle was set, otherwise the strip's SourceControl, looked up again by cursor position
 * over Panel1. Text inputs get the text-box menu; every other case disposes the old items and
 * rebuilds the list. Certain controls get a short menu of their own and return early. Otherwise a
 * Shift press, inverted by bMenuMiddle, gives the detailed settings menu, and the default path
 * builds the watch, item, action, settings and development-only debug submenus.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Net.Mail;
using WatchFile.Properties;
using Library;

namespace WatchFile
{
  /// <summary>
  /// Watch Folder monitoring.
  /// </summary>
  partial class frWatchFile
  {
    //-------------------------------------
    #region Event procedure (WatchFile specific - public method)

    private void oCtMenu_Opening (object sender, System.ComponentModel.CancelEventArgs e)
    {
      // The handler carries the strip and the submenu being built; its own click handlers
      // (ReWatchDelay_ItemClicked, Qualify_ItemClicked) are hooked to submenus below.
      CMenuHandler  oHandler = new CMenuHandler { oForm = this };
      e.Cancel = false;
      // bMenuMiddle is read once and then cleared, so it affects only this one opening. While set,
      // the source control is dropped (null), so no control branch matches and the Shift meaning
      // is inverted.
      bool bRevShiftMenu = bMenuMiddle;
      bMenuMiddle = false;
      oHandler.oMenu = (ContextMenuStrip)sender;
      Control oSourceControl =
        bRevShiftMenu ? null
        : oHandler.oMenu.SourceControl;
      TabPage oTab = taWatchFile.SelectedTab;

      // == binds tighter than ^, so this is (only Shift held) XOR bRevShiftMenu. Shift held with
      // bRevShiftMenu true gives false; no Shift with bRevShiftMenu true gives true.
      bool bShowShiftMenu = ModifierKeys == Keys.Shift ^ bRevShiftMenu;

      // The check margin is on by default; some branches below turn it off before adding their
      // items.
      oHandler.oMenu.ShowCheckMargin = true;   // デフォルトはオフではあるが、条件にて、オン

      //-------------------------------------
      // マウス位置から、操作中のコントロールを特定する。

      if (oSourceControl == oSplitContainer.Panel1)
      {
        // Panel1 holds other controls, so the control is looked up again from the screen cursor
        // position so the branches below can match it.
        oSourceControl = oPositionControl(oSourceControl, Cursor.Position);
      }

      // Text inputs and the path combo get the text editing menu. rtHelp is left out and falls
      // through to the other branches.
      if (oSourceControl is TextBox
      || (oSourceControl is RichTextBox  &&  oSourceControl != rtHelp)
      || oSourceControl == cmPath)
      {
        // Returns before the dispose below, so the text-box menu is not cleared by this handler.
        TextBoxMenuOpening (oHandler.oMenu, e, oSourceControl);
        return;
      }

      // Items are built fresh on each opening, so the previous ones are disposed first.
      DisposeMenuItemsIf (oHandler.oMenu);         // Menu の作り変え、そのままには生かせないので、dispose して、作り直す。
      // The cxLogFile branch stores its source control in Tag, so the value from an earlier
      // opening must not survive into this one.
      oHandler.oMenu.Tag = null;           // reset AddMenuWatchConfigGeneral の Cancel 用

      //-------------------------------------
      if (oSourceControl == cxSubFolder  ||  oSourceControl == laWatchItem  ||  oSourceControl == btNormalSettings)
      {
        if (oSourceControl == btNormalSettings)
        {
          // Only the btNormalSettings case adds items before the description entry.
          AddMenuSetNormal (oHandler.oMenu, null);
        }

        // The Items.Count test is true only when AddMenuSetNormal has already added entries, so
        // that flag depends on which control opened the menu.
        ToolStripMenuItem oMi = AddMenuItem (oHandler.oMenu, "値の内容を表示する", "D"
          , bConfigDesc, oHandler.oMenu.Items.Count != 0, true);
        oMi.ToolTipText = bTipMenuGeneral ? "ツールチップで表示する値に説明を加えます。" : null;
        // Warns that the description setting has no visible effect while the tooltip check box is
        // unchecked.
        if (bTipMenuInfo  &&  cxToolTip.CheckState == CheckState.Unchecked)
        {
          oMi.ToolTipText += "\r\n（注）現在ツールチップは無効に設定されています。";
        }
        // The abbreviation entry is passed bConfigDesc as its last argument, tying it to the
        // description setting.
        oMi = AddMenuItem (oHandler.oMenu, "短縮して表示する", "A"
          , bConfigAbbr, false, bConfigDesc);
        if (bTipMenuGeneral)  oMi.ToolTipText = "値の説明をできるだけ短くします。";
        return;
      }

      //-------------------------------------
      if (oSourceControl == btClearLog)
      {
        oHandler.oMenu.ShowCheckMargin = false;
        AddMenuClear (oHandler.oMenu, null);
        return;
      }

      // When the stop button is hidden or auto-use is off, this falls through and the control gets
      // the default menu further down.
      if (oSourceControl == btLogStop  &&  btLogStop.Visible  &&  bLogStopAutoUse)   // 表示しているなら、自由でいいはず
      {
        AddMenuLogStop (oHandler.oMenu, null, true);
        return;
      }
      if (oSourceControl == btLogPause  &&  btLogPause.Visible)
      {
        AddMenuLogPause (oHandler.oMenu, null, true);
        return;
      }

      //-------------------------------------
      if (oSourceControl == btFile  ||  oSourceControl == btFolder)
      {
        // With a non-null Tag these buttons skip this branch; btFile then reaches the
        // command-detail branch and btFolder the mail-detail branch.
        if (oSourceControl.Tag == null)
        {
          AddMenuCmdMailBt (oHandler.oMenu, null);
          return;
        }
      }

      //-------------------------------------
      if (oSourceControl == grWatchItem  ||
        oSourceControl == cxFileName  ||
        oSourceControl == cxFileCreate  ||
        oSourceControl == cxFileDelete  ||
        oSourceControl == cxFileRename  ||
        oSourceControl == cxDirectoryName  ||
        oSourceControl == cxDirCreate  ||
        oSourceControl == cxDirDelete  ||
        oSourceControl == cxDirRename  ||
        oSourceControl == cxAttributes  ||
        oSourceControl == cxSize  ||
        oSourceControl == cxLastWrite  ||
        oSourceControl == cxLastAccess  ||
        oSourceControl == cxCreationTime  ||
        oSourceControl == cxSecurity  ||
        oSourceControl == laQualify  ||
        oSourceControl == cmQualify  ||
        oSourceControl == btSetAll)
      {
        // Every watch-item control listed shares the general watch configuration menu, shown
        // without a check margin.
        oHandler.oMenu.ShowCheckMargin = false;
        AddMenuWatchConfigGeneral (oHandler.oMenu, null);
        return;
      }

      //-------------------------------------
      if (oSourceControl == cxIcon)
      {
        AddMenuClearIconDetect (oHandler.oMenu, null, "検出済みを解除する", "C");
        AddMenuClearIconDetectTime (oHandler.oMenu, null, "時間経過で解除", "T");
        return;
      }

      //-------------------------------------
      if (oSourceControl == cxReWatch)
      {
        // CDelayMenu adds the delay choices to oHandler.oSub and reads a typed value from its text
        // box.
        CDelayMenu  oDelay = new CDelayMenu ();
        oDelay.oHandler = oHandler;

        bool bSub = true;
        oHandler.oSub = AddMenuItem (oHandler.oMenu, "再開始までの時間", "T", false, false, bSub);
        oHandler.oSub.DropDownItemClicked += new ToolStripItemClickedEventHandler (oHandler.ReWatchDelay_ItemClicked);

        // Preset delays in seconds, ascending; the loop depends on this order to insert the
        // current value in place.
        int [] naDelaySec = new int []{  0,  1,  2,   5,  10,  30,  60,  120,  300,  600,  1800,  3600 };
        bool bSelch = false;
        oDelay.nSc = 0;
        // Puts nReWatchDelay into the sorted list exactly once. With 45: 0…30 are added, then at
        // 60 the loop adds 45 and 60. With 60: 60 is added at its turn and the preset copy
        // skipped. With 5000: no preset is large enough, so the check after the loop adds it last.
        foreach (int nSec in naDelaySec)
        {
          if ( ! bSelch  &&  nSec >= nReWatchDelay)
          {
            oDelay.AddDelayItem (nReWatchDelay);
            bSelch = true;
            if (nSec == nReWatchDelay)       continue;
        // 等しい場合は、切り替え位置を追加してから、通常追加しない。
        // 等しくない場合は、切り替え位置を追加してから、通常追加する。
       }
       oDelay.AddDelayItem (nSec);
     }
     if ( ! bSelch)
     {
       oDelay.AddDelayItem (nReWatchDelay);
     }

     // Values outside the presets are typed here; the tooltip gives the unit as seconds, or a
     // single M/H suffix for minutes/hours.
     oDelay.tstb = new ToolStripTextBox 
       {ToolTipText = "上記以外の場合、ここに値を入力して\r\n[Enter] を押します。単位は秒、または、\r\n末尾に M/H(分/時間) 1 文字で指定。"};
     oDelay.tstb.KeyPress += new KeyPressEventHandler (oDelay.tstb_KeyPress);
     oHandler.oSub.DropDownItems.Add (new ToolStripSeparator ());
     oHandler.oSub.DropDownItems.Add (oDelay.tstb);

     // oDelay.oHandler.oMenu is oHandler.oMenu, so these two items go on the top-level menu, not on the delay
     // submenu.
     AddMenuItem (oDelay.oHandler.oMenu, "WatchFile を再起動する", "R",  bReWatchReStart  , false, bSub);
     ToolStripMenuItem oMi = AddMenuItem (oDelay.oHandler.oMenu, "直ぐに監視を停止する", "S",  bReWatchStopImed  , false, bSub);
     oMi.ToolTipText = "解除時は、再開始直前まで停止しません。";

     return;
    }

      //-------------------------------------
    if (oSourceControl == cxPlaySound)
    {
      // ESoundMenu.Detect with sPlaySound builds the sound entries for detection.
      AddMenuSound (oHandler.oMenu, ESoundMenu.Detect, sPlaySound, true);
      return;
    }

      //-------------------------------------
    if (oSourceControl == cxRunCmd  ||
      (oSourceControl == btFile  &&  btFile.Tag != null)  ||
      (oFmCmdView != null  &&  oSourceControl == oFmCmdView.laMsg))
    {
      // The command-detail menu is shared by the run-command check box, btFile with a Tag, and the
      // label of the command view window when that window exists.
      AddMenuCmdDetail (oHandler.oMenu, null, oSourceControl);
      return;
    }

      //-------------------------------------
    if (oSourceControl == cxSendMail  ||
      (oSourceControl == btFolder  &&  btFolder.Tag != null)  ||
      (oFmMailView != null  &&  oSourceControl == oFmMailView.laMsg))
    {
      // Same as above for mail: the check box, btFolder with a Tag, or the mail view window's
      // label.
      AddMenuMailDetail (oHandler.oMenu, null, oSourceControl);
      return;
    }

      //-------------------------------------
    if (oSourceControl == cxRemoveOld)
    {
      oHandler.oMenu.ShowCheckMargin = false;
      AddMenuRemoveOldRate (oHandler.oMenu, null);
      return;
    }

      //-------------------------------------
    if (oSourceControl == cxLogFile)
    {
      AddMenuLogFile (oHandler.oMenu, null, false, true, true);
          // Stores the source control in Tag after the log-file items are built; it is cleared
          // again on the next opening.
          oHandler.oMenu.Tag = oSourceControl;
          return;
        }

        //-------------------------------------
        if (bShowShiftMenu)
        {
          // The Shift menu replaces the whole default menu.
          AddMenuSettingsDetail (oHandler.oMenu);
      return;
    }


    //-------------------------------------
    oHandler.oSub = AddMenuItem (oHandler.oMenu, "監視", "W", bWatching, false, true);
    oHandler.oSub.DropDownItemClicked += new ToolStripItemClickedEventHandler (oCtMenu_ItemClicked);
    // The sub-folder entry is passed !bWatching as its last argument, so its state follows whether
    // watching is off.
    ToolStripMenuItem oMenuItem = AddMenuCheckBox (oHandler.oSub, cxSubFolder, "S", false, !bWatching);
    if (bTipMenuInfo)   oMenuItem.ToolTipText = ttInfo.GetToolTip (laSubFolder);
    oMenuItem = AddMenuItem (oHandler.oSub, "記録表示を消去する", "C", false, false, true);
    if (bTipMenuGeneral)   oMenuItem.ToolTipText = ttGeneral.GetToolTip (btClearLog);
    if (bLogStopUse)
    {
      AddMenuLogStop (null, oHandler.oSub, false);
    }
    if (bMenuDetail)
    {
      oHandler.oSub.DropDownItems.Add (new ToolStripSeparator ());
      AddMenuLogSeparate (null, oHandler.oSub, "B");
      AddMenuErrorIcon (oHandler.oSub, "エラーアイコンを表示する", "F");
      AddMenuErrorIconClearTime (oHandler.oSub, "エラーを時間経過で解除", "G");
      AddMenuClear (null, oHandler.oSub);
    }
    if (bLogQueue)
    {
      if (bMenuDetail)   oHandler.oSub.DropDownItems.Add (new ToolStripSeparator ());
      AddMenuLogPause (null, oHandler.oSub, false);
    }
    if (bMenuDetail  &&  bLogQueue  &&  bLogPauseUse)
    {
      oHandler.oSub.DropDownItems.Add (new ToolStripSeparator ());
    }

    AddMenuWatch (oHandler.oMenu, oHandler.oSub);

    // The SubFolder bit is masked out before comparing with uConfigNormal. Equal gives Checked;
    // differing only in the Each bit gives Indeterminate; any other difference gives Unchecked.
    // E.g. uConfigNormal plus SubFolder still gives Checked.
    uint uMask =  uConfig  & ~(uint)EConfig.SubFolder;
    CheckState eConfigNormal =  uMask == uConfigNormal  ?  CheckState.Checked
    :  (uMask ^ uConfigNormal) == (uint)EConfig.Each  ?  CheckState.Indeterminate
    :  CheckState.Unchecked;

    oHandler.oSub = AddMenuItem (oHandler.oMenu, null,  "項目", "I",   eConfigNormal,   false, true);
    oHandler.oSub.DropDownItemClicked += new ToolStripItemClickedEventHandler (oCtMenu_ItemClicked);
    AddMenuWatchConfigGeneral (null, oHandler.oSub);
    AddMenuCheckBox (oHandler.oSub, cxEach, "E", false);

    // Shortcuts count down (B, A, 9 … 6 here, 5 … 0 below), so each item entry gets its own key.
    AddMenuCheckBox (oHandler.oSub, cxFileName, "F", true);
    AddMenuSS (oHandler.oSub, cxFileCreate, "B");
    AddMenuSS (oHandler.oSub, cxFileDelete, "A");
    AddMenuSS (oHandler.oSub, cxFileRename, "9");
    AddMenuCheckBox (oHandler.oSub, cxDirectoryName, "D");
    AddMenuSS (oHandler.oSub, cxDirCreate, "8");
    AddMenuSS (oHandler.oSub, cxDirDelete, "7");
    AddMenuSS (oHandler.oSub, cxDirRename, "6");

    if (bWatchQualify)
    {
      // While the watch-item group is enabled the qualify entry becomes a submenu of choices;
      // otherwise the label only shows the current cmQualify selection, which must then be
      // non-null.
      bool bFile = grWatchItem.Enabled;
      // Maps None to Unchecked, File to Indeterminate and any other value to Checked.
      CheckState eTriMenu = eWatchQualifySet == EQualify.None ? CheckState.Unchecked
        : eWatchQualifySet == EQualify.File ? CheckState.Indeterminate
        :  CheckState.Checked;

      string sMenu = bFile ? "属性等の対象限定" : "属性等" + cmQualify.SelectedItem.ToString ();
      ToolStripMenuItem cxMenuSub = AddMenuItem (null, oHandler.oSub, sMenu, "Q",  eTriMenu, false, bFile);
      if (bFile)
            {
      cxMenuSub.DropDownItemClicked += new ToolStripItemClickedEventHandler (oHandler.Qualify_ItemClicked);
      for (int nQfy = 0;  nQfy < cmQualify.Items.Count;  nQfy ++)
      {
        // The shortcut comes from "NFD" by index, so cmQualify may hold at most three items. The
        // check compares the index with (int)eWatchQualifySet, so the combo order must follow the
        // enum order. The index is kept in Tag for Qualify_ItemClicked.
        AddMenuItem (cxMenuSub, cmQualify.Items[nQfy].ToString (), "NFD" [nQfy].ToString (),
        nQfy == (int)eWatchQualifySet, false, bFile).Tag = nQfy;  // Menu に後から、設定値を追加する。
                                                      // CheckOnClick にしていない。
      }
    }
  }
  // oHandler.oSub is still the 項目 submenu; the qualify items went into their own submenu.
  AddMenuCheckBox (oHandler.oSub, cxAttributes, "5");   //      &A
  AddMenuCheckBox (oHandler.oSub, cxSize, "4");   //      &S
  AddMenuCheckBox (oHandler.oSub, cxCreationTime, "3");   //      &C
  AddMenuCheckBox (oHandler.oSub, cxLastWrite, "2");   //      &W
  AddMenuCheckBox (oHandler.oSub, cxLastAccess, "1");   //      &L
  AddMenuCheckBox (oHandler.oSub, cxSecurity, "0");   //      &E

  // Counts as a command only when the text is non-blank after trimming.
  bool bRunCmd  = tbRunCmd.Text.Trim ().CompareTo ("") != 0;
  bool bActiveRunCmd = cxRunCmd.Checked  &&  bRunCmd;
  oHandler.oSub = AddMenuItem (oHandler.oMenu, "動作1", "A",  bActiveRunCmd, false, true);
  oHandler.oSub.DropDownItemClicked += new ToolStripItemClickedEventHandler (oCtMenu_ItemClicked);
  AddMenuCheckBox (oHandler.oSub, cxNormal, "N");
  oMenuItem = AddMenuCheckBox (oHandler.oSub, cxIcon, "I",  bMenuDetail);
  if (bTipInfo)    oMenuItem.ToolTipText = sDetectIcon;
  if (bMenuDetail)      // bMenuDetail == true 常用メニュー・詳細
  {
    AddMenuClearIconDetectTime (null, oHandler.oSub, "時間経過で解除", "T");
  }
  oMenuItem = AddMenuCheckBox (oHandler.oSub, cxPlaySound, "S",  bMenuDetail);
  if (bTipMenuInfo)
  {
    if (bPlaySound)      oMenuItem.ToolTipText = ttInfo.GetToolTip (cxPlaySound);
  }
  if (bMenuDetail)      // bMenuDetail == true 常用メニュー・詳細
  {
    AddMenuSound (oHandler.oSub, ESoundMenu.Detect, sPlaySound, true);
  }
  AddMenuCheckBox (oHandler.oSub, cxRaise, "A",  bMenuDetail);
  bool bInclude = cxRaise.Checked  &&  cxTopMost.Enabled;
  AddMenuCheckBox (oHandler.oSub, cxTopMost, "B", false, bInclude);
  // This item goes on the top-level menu, not into the 動作1 submenu.
  if (TopMost)       AddMenuItem (oHandler.oMenu, "最前面表示を解除する", "T", false, false, true);


  //-------------------------------------
  oMenuItem = AddMenuCheckBox (oHandler.oSub, cxReWatch, "R");
  // The tooltip sums up the restart options; "#,0" adds thousands separators, so 3600 shows as
  // "3,600".
  oMenuItem.ToolTipText =
    ("再起動までの時間 " + nReWatchDelay.ToString ("#,0") + " 秒") +
    ( bReWatchReStart  ?  "\r\nWatchFile を再起動する"  :  "" ) +
    ( bReWatchStopImed  ?  "\r\n直ぐに監視を停止する"  :  "" );


  // & on bool gives the same result as &&, but both sides are always evaluated.
  bInclude = cxRunCmd.Enabled  &  bRunCmd;
  oMenuItem = AddMenuItem (oHandler.oSub, "外部コマンドを起動する", "E",  bActiveRunCmd, true, bInclude);
     if (bTipMenuInfo & bRunCmd)   oMenuItem.ToolTipText = laRunCmd.Text + ": " + tbRunCmd.Text;
     oMenuItem = AddMenuCheckBox (oHandler.oSub, cxCmdMinimize, "M");
     if (bTipMenuGeneral)     oMenuItem.ToolTipText = "コマンドにウインドウがある場合\r\n最小化して起動します。";
     if (bMenuDetail)
     {
      oHandler.oSub.DropDownItems.Add (new ToolStripSeparator ());
      // oSourceControl here is a control that matched none of the earlier branches, or null.
      AddMenuCmdDetail (oHandler.oMenu, oHandler.oSub, oSourceControl);
    }

    bool bMailUser = tbUser.Text.Trim ().CompareTo ("") != 0;
    bool bMailTo = tbMailTo.Text.Trim ().CompareTo ("") != 0;
    bool bMailServer = tbSmtpServer.Text.Trim ().CompareTo ("") != 0;
        // Mail counts as set up when To and server are filled in and, for user/password
        // credentials, a user name too. E.g. To and server with rbSystem checked are enough.
        bInclude = bMailTo & bMailServer  &
                   (rbUserPass.Checked ?  bMailUser  :  true);
    bool bChekRunSendMail = cxSendMail.Checked  &  bInclude;
    oHandler.oSub = AddMenuItem (oHandler.oMenu, "動作2", "B",  bChekRunSendMail, false, true);
    oHandler.oSub.DropDownItemClicked += new ToolStripItemClickedEventHandler (oCtMenu_ItemClicked);
    oMenuItem = AddMenuItem (oHandler.oSub, cxSendMail.Text, "M",  bChekRunSendMail, false, (cxSendMail.Enabled & bInclude));
    if (bTipMenuInfo  &  bInclude)
    {
      StringBuilder oTip = new StringBuilder ();
      oTip.Append (laMailTo.Text).Append (": ").Append (tbMailTo.Text.Trim ()).Append ("\r\n");
      oTip.Append (laSmtpServer.Text).Append (": ").Append (tbSmtpServer.Text.Trim ());
      if (rbUserPass.Checked)
      {
        oTip.Append ("\r\n");
        oTip.Append (laUser.Text).Append (": ").Append (tbUser.Text.Trim ());
      }
      oMenuItem.ToolTipText = oTip.ToString ();
    }
    AddMenuCheckBox (oHandler.oSub, cxUseTls, "T");
    bInclude = grCredential.Enabled;
    ToolStripMenuItem oCredentialBt = AddMenuItem (oHandler.oSub, grCredential.Text, "C",
        false, false, bInclude);
    oCredentialBt.DropDownItemClicked += new ToolStripItemClickedEventHandler (CredentialItemClicked);
    // The three radio buttons match the shortcuts U, S, A by index; each entry keeps its radio
    // button in Tag for CredentialItemClicked.
    RadioButton [] oRdBt = new RadioButton [] {rbUserPass, rbSystem, rbAnonymous};
    string [] sAssignChar = new string [] {"U", "S", "A"};
    int ni = 0;
    foreach (RadioButton rbOne in oRdBt)
    {
      AddMenuItem (oCredentialBt, rbOne.Text, sAssignChar [ni ++], rbOne.Checked, false, bInclude).Tag = rbOne;
    }
    if (bTipMenuInfo  &  bMailUser)
    {
      // Entry 0 is expected to be rbUserPass, the first one the loop added, so the user name goes
      // on that entry's tooltip.
      oCredentialBt.DropDownItems [0].ToolTipText = laUser.Text + ": " + tbUser.Text.Trim ();
    }

    if (bMenuDetail)
    {
      oHandler.oSub.DropDownItems.Add (new ToolStripSeparator ());
      AddMenuMailDetail (oHandler.oMenu, oHandler.oSub, oSourceControl);
    }


    //-------------------------------------
    oHandler.oSub = AddMenuItem (oHandler.oMenu, "設定", "S", false, false, true);
    oHandler.oSub.DropDownItemClicked += new ToolStripItemClickedEventHandler (oCtMenu_ItemClicked);
    AddMenuCheckBox (oHandler.oSub, cxWordWrap, "W");
    AddMenuCheckBox (oHandler.oSub, cxAbsPath, "A");
    oMenuItem = AddMenuCheckBox (oHandler.oSub, cxRemoveOld, "O");
    if (bTipMenuGeneral)
    {
      oMenuItem.ToolTipText = ttGeneral.GetToolTip (cxRemoveOld);
    }
    if (bMenuDetail)
    {
      AddMenuRemoveOldRate (null, oHandler.oSub);
    }
    oMenuItem = AddMenuCheckBox (oHandler.oSub, cxWriteDetect, "K");
    if (bTipMenuGeneral)
    {
      oMenuItem.ToolTipText = ttGeneral.GetToolTip (cxWriteDetect);
    }
    if (bMenuDetail)   oHandler.oSub.DropDownItems.Add (new ToolStripSeparator ());
    AddMenuLogFile (oHandler.oMenu, oHandler.oSub, true, bMenuDetail, bMenuDetail);
    AddMenuCheckBox (oHandler.oSub, cxClear, "Y", bMenuDetail);
    AddColorMenu (oHandler.oMenu, oHandler.oSub);
    AddMenuTooltip (oHandler.oSub, false);
    ToolStripMenuItem oViewSub = AddMenuItem (oHandler.oSub, "メイン・サマリ表示", "M", false, false, true);
    oViewSub.DropDownItemClicked += new ToolStripItemClickedEventHandler (oCtMenu_ItemClicked);
    AddMenuCheckBox (oViewSub, cxMain, "M");
    AddMenuCheckBox (oViewSub, cxSummary, "S");
    AddMenuCheckBox (oViewSub, cxVertical, "V");
    MenuBufferSize (true, oHandler.oSub);
    // Help and exit go after the settings submenu, at the end of the normal menu.
    AddMenuHelpAndExit (oHandler.oMenu);


    //-------------------------------------
    if ( ! bHideDebugMenu  &&  Program.bDevEnv)
    {
      //-------------------------------------
      oHandler.oSub = AddMenuItem (oHandler.oMenu, "Debug Cmd", "C", bDebugCmd, true, true);
      bInclude = bDebugCmd  &&  loCommand.Count > 0;
      oHandler.oSub.DropDownItemClicked += new ToolStripItemClickedEventHandler (DebugItemClicked);
      AddMenuItem (oHandler.oSub, "Cmd を Debug する", "D", bDebugCmd, false, true);

      //-------------------------------------
      oHandler.oSub = AddMenuItem (oHandler.oMenu, "Debug Mail", "M", bDebugMail, false, true);
      // This bInclude is passed to the three MailCompleted entries, so they follow debug mail mode
      // and a non-empty mail queue.
      bInclude = bDebugMail  &&  quMail.Count > 0;
      oHandler.oSub.DropDownItemClicked += new ToolStripItemClickedEventHandler (DebugItemClicked);
      AddMenuItem (oHandler.oSub, "Mail を Debug する", "D", bDebugMail, false, true);
      AddMenuItem (oHandler.oSub, "MailCompleted(Success)", "S", false, true, bInclude);
      AddMenuItem (oHandler.oSub, "MailCompleted(Error)", "E", false, false, bInclude);
      AddMenuItem (oHandler.oSub, "MailCompleted(Cancel)", "C", false, false, bInclude);

      AddMenuItem (oHandler.oMenu, "WriteLog(Event)", "V", false, false, true);
      AddMenuItem (oHandler.oMenu, "WriteLog(Error)", "R", false, false, true);
      AddMenuItem (oHandler.oMenu, "WriteLog(ErrorOther)", "G", false, false, true);
      AddMenuItem (oHandler.oMenu, "WriteLog(Info)", "N", false, false, true);

      oMenuItem = AddMenuItem (oHandler.oMenu, "Debug 非表示", "D", false, false, true);
      if (bTipMenuGeneral)
        oMenuItem.ToolTipText = "Debug Menu を非表示にする。\r\n" +
          cOnDebug + " も " + cOnMark + " にして見た目を通常にする。\r\n再表示は再起動。";

      AddMenuItem (oHandler.oMenu, "再起動する", "T", false, false, true);
    }
  }


  //-------------------------------------
  ToolStripMenuItem AddMenuSS (ToolStripMenuItem oSubMenu, CheckBox cxCheck, string sSc)
  {
    // The " - " prefix indents the entry under its parent check box. The entry takes the box's
    // Checked and Enabled values, and the box goes into Tag for the click handler.
    ToolStripMenuItem oMi =
      AddMenuItem (oSubMenu, " - " + cxCheck.Text, sSc, cxCheck.Checked, false, cxCheck.Enabled);
    oMi.Tag = cxCheck;
    return oMi;
  }


  //-------------------------------------
  void AddMenuClear (ContextMenuStrip oCt, ToolStripMenuItem oMi)
  {
    // Each reset entry gets a flag telling whether there is anything to reset, worked out from the
    // current counters or queues.
    AddMenuClearIconError (oCt, oMi, "エラーアイコンを解除する", "E");
    AddMenuClearIconDetect (oCt, oMi, "アイコンの検出済みを解除する", "I");
    AddMenuClearSound (oCt, oMi, "音の通知済みを解除する", "S");
    // The queue-clear entry is added only when bPlaySoundOver is false, and its flag is true only
    // while quPlaySound has entries.
    if ( ! bPlaySoundOver)
     AddMenuItem (oCt, oMi, "音のキューをクリアする", "Q", false, false, quPlaySound.Count > 0);

    bool bClear;
    ToolStripMenuItem oMenuItem;
    if (bRegex)
    {
      bClear = nRegexDetect != 0;
      oMenuItem = AddMenuItem (oCt, oMi, "対象抽出状況数をリセットする", "T", false, false, bClear);
      if (bTipMenuInfo  &  bClear)    oMenuItem.ToolTipText = sMatchRegex (null);
    }

    if (bLogQueue)
    {
      // True when any of the three buffer counters is non-zero.
      bClear = nLogQueueMax != 0  ||  nLogQueueSkipNumber != 0  ||  nLogQueueSkipTotal != 0;
      oMenuItem = AddMenuItem (oCt, oMi, "記録バッファー状況数をリセット", "F",
          false, false, bClear);
      if (bTipMenuInfo  &  bClear)   oMenuItem.ToolTipText = sLogQueueState (true);
    }

    if (bWatchQualify  &&  eWatchQualifyMon != CheckState.Unchecked)
    {
      // Needs at least one non-zero count, and either watching stopped or a qualify mode other
      // than None. & evaluates both sides.
      bClear = (CWatchQualifyMon.nFile != 0  ||  CWatchQualifyMon.nFolder != 0  ||  CWatchQualifyMon.nUnknown != 0)  &
        ( ! bWatching  ||  eWatchQualify != EQualify.None);
      oMenuItem = AddMenuItem (oCt, oMi, "対象限定時除外数をリセット", "U",
          false, false, bClear);
      if (bTipMenuInfo  &  bClear)   oMenuItem.ToolTipText = CWatchQualifyMon.sWatchQualifyMon;
    }

    //-------------------------------------
    if (oCt != null)   oCt.Items.Add (new ToolStripSeparator ());
    AddMenuResetCmdInh (oCt, oMi, "C");
    AddMenuResetMailInh (oCt, oMi, "M");
      }
    #endregion Event procedure (WatchFile specific - public method)
  }
}
