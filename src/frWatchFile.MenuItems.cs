/*
 * Builds the window's context-menu entries and applies their clicks to form fields, with each
 * clicked item's Tag carrying the value to apply: a boxed double for numeric and time choices, a
 * CheckState for the button-mode choice, a sound name string for sound choices, a CheckBox for
 * mirrored check boxes, or the owning ContextMenuStrip so a handler can close it first. Every
 * builder ends in the last AddMenuItem overload, which adds an optional separator, appends the
 * access key and sets check and enabled state. The number and time lists add a "C" item when the
 * current value matches no entry, so the current setting is always shown checked. Handlers store
 * the chosen value and then refresh dependent state such as the mail tooltip, the file/folder
 * buttons or the summary.
 */
namespace WatchFile
{
    using System;
    using System.Net.Mail;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Drawing;

    public partial class frWatchFile
    {
        /// <summary>
        /// The Tag is unboxed as double and then truncated to int, so it must be a boxed double as
        /// AddMenuNumbers stores it; a boxed int would make the unboxing throw
        /// InvalidCastException.
        /// </summary>
        private void MailAttMarginItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            nMailAttMargin = (int)(double)e.ClickedItem.Tag;
            SetTooltipMail();
        }
        private void MailAttSizeMaxItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            lMailAttSizeMax = (int)(double)e.ClickedItem.Tag;
            SetTooltipMail();
        }
        private void MailCharMaxItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            nMailCharMax = (int)(double)e.ClickedItem.Tag;
            SetTooltipMail();
        }
        private void LogCharMaxItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // The sender is the parent item whose DropDownItemClicked fired; any non-null Tag on
            // it marks the error-box variant of this menu, whose value goes to nRtErrorMax without
            // trimming the log.
            bool bError = ((ToolStripMenuItem)sender).Tag != null;
            int nMax = (int)(double)e.ClickedItem.Tag;
            if (bError)
            {
                nRtErrorMax = nMax;
                return;
            }

            nLogCharMax = nMax;
            // Acts only when the log already exceeds the new limit: it trims old lines when
            // cxRemoveOld is checked, otherwise it writes the limit message unless bLimitMessage
            // is already set.
            if (rtLog.TextLength > nLogCharMax)
            {
                if (cxRemoveOld.Checked)
                    RemoveOldLine(rtLog, nLogCharMax);
                else if (!bLimitMessage)
                    WriteLimitMessage();
            }
        }
        private void LogDelRateItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // The Tag holds a percentage, stored as a fraction: for example 25 becomes 0.25.
            dLogDelRate = (double)e.ClickedItem.Tag * 0.01;
        }
        private void CmdMailBtItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // The Tag is one of the three CheckState values that AddMenuCmdMailBt attaches to its
            // entries.
            eCmdMailBt = (CheckState)e.ClickedItem.Tag;
            SetBtFileAndFolder();
        }
        private void DebugItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // These texts must equal what sMenuClicked returns for the entries, since the branches
            // below compare with them exactly.
            const string sMenuDebugCmd = "Cmd を Debug する";
            const string sMenuDebugMail = "Mail を Debug する";
            const string sMenuMailSuccess = "MailCompleted(Success)";
            const string sMenuMailError = "MailCompleted(Error)";
            const string sMenuMailCancel = "MailCompleted(Cancel)";

            // Menu から呼んだ時の動作
            string sMenu = sMenuClicked(e);
            if (sMenu == sMenuDebugCmd || sMenu == sMenuDebugMail)
            {
                // The two toggle entries are told apart by their first character, 'M' for the mail
                // one and 'C' for the command one.
                if (sMenu[0] == 'M')
                    bDebugMail = !bDebugMail;
                else
                    bDebugCmd = !bDebugCmd;

                if (bShowTabOnOff)
                    SetTabTextOnAll();
                SetBtFileAndFolder();
            }
            else if (sMenu == sMenuMailSuccess || sMenu == sMenuMailError || sMenu == sMenuMailCancel)
            {
                // Simulates an SMTP completion by calling MailCompleted directly with oSmtpClient
                // as sender: only the Error entry passes an exception and only the Cancel entry
                // sets the cancelled flag.
                System.Exception? ex = sMenu == sMenuMailError ? new System.Exception("DebugItemClicked(): Error") : null;
                var eMail = new AsyncCompletedEventArgs(ex, sMenu == sMenuMailCancel, null);
                MailCompleted(oSmtpClient, eMail);
            }
        }
        private ToolStripMenuItem AddMenuView(ContextMenuStrip oCt, ToolStripMenuItem oMi, bool bMail)
        {
            // The three view-state entries below map to Unchecked, Indeterminate and Checked of
            // this state, and only the matching one is checked. Clicks on them go to
            // oCtMenu_ItemClicked.
            CheckState eGetState = bMail ? eMailView : eCmdView;
            // The first two entries get this Tag, null for mail and a boxed int 0 for commands;
            // the third entry is given no Tag.
            object? oZero = bMail ? null : 0;
            ToolStripMenuItem obtView = AddMenuItem(oCt, oMi, bMail ? "メール内容を確認する" : "起動コマンドを確認する",
                "V", false, false);
            obtView.CheckState = eGetState; obtView.DropDownItemClicked += oCtMenu_ItemClicked;

            ToolStripMenuItem bt = AddMenuItem(obtView, "確認しない", "N", eGetState == CheckState.Unchecked, false, true);
            bt.Tag = oZero;
            if (bTipMenuGeneral & bMail) bt.ToolTipText = "確認ダイアログ非表示の他、エラーを除き\r\n送信開始と終了以外出力しません。";

            bt = AddMenuItem(obtView, "内容を表示する", "D", eGetState == CheckState.Indeterminate, false, true);
            bt.Tag = oZero;
            if (bTipMenuGeneral) bt.ToolTipText = bMail ? "表示後、応答を待たずに送信します。" : "表示後、応答を待たずに起動します。";

            bt = AddMenuItem(obtView, bMail ? "送信するか応答する" : "起動するか応答する", "R", eGetState == CheckState.Checked, false, true);
            if (bTipMenuGeneral) bt.ToolTipText = "（注1）応答するまでの間に新たに応答が必要な場合は\r\n\u3000\u3000\u3000\u3000\u3000キャンセルしたものとみなします。\r\n（注2）キャンセルしても抑止はリセットしません。";

            // The stand-alone display option sits behind a separator and is enabled only in the
            // Indeterminate (show contents) state, the only state that shows its tooltip.
            bt = AddMenuItem(obtView, "独立して表示する", "I", bViewIndep, true, eGetState == CheckState.Indeterminate);
            if (bTipMenuGeneral && eGetState == CheckState.Indeterminate) bt.ToolTipText =
                "本体表示を最小化しても表示したままにします。\r\n本体の背面に表示できるようにします。" +
                "\r\nこの設定はコマンド確認とメール確認で共通です。\r\n設定は次の表示から適用します。";

            // With viewing Unchecked the send-time option, the simplification option and the sound
            // submenu are all added disabled.
            bool bEnableSend = eGetState != CheckState.Unchecked;
            if (bMail) { bt = AddMenuItem(obtView, "送信直前に確認する", "M", bMailViewSend, false, bEnableSend);
                if (bTipMenuGeneral) bt.ToolTipText = "いつ確認するのかを指定します。\r\nキュー登録か送信直前かの何れかです。";
            }
            AddMenuViewSimple(obtView, bEnableSend);
            AddMenuSound(obtView, bMail ? ESoundMenu.ViewMail : ESoundMenu.ViewCmd,
                bMail ? sMailViewSound : sCmdViewSound, bEnableSend);

            return obtView;
        }
        private void AddMenuCmdMailBt(ContextMenuStrip? oCt, ToolStripMenuItem oMi)
        {
            // The button-switch entry is enabled only if the target already holds items: the
            // context menu's items when oCt is given, else oMi's drop-down items.
            bool bEnable = (oCt != null ? oCt.Items.Count : oMi.DropDownItems.Count) != 0;
            ToolStripMenuItem obt = AddMenuItem(oCt, oMi, "[ファイル][フォルダ]切替", "X", false, bEnable);
            // Each choice's Tag is the CheckState that CmdMailBtItemClicked copies into
            // eCmdMailBt.
            obt.CheckState = eCmdMailBt; obt.DropDownItemClicked += CmdMailBtItemClicked;
            ToolStripMenuItem oMiItem =
            AddMenuItem(obt, "切り替えない", "N", eCmdMailBt == CheckState.Unchecked, false, true);
            oMiItem.Tag = CheckState.Unchecked;
            oMiItem =
            AddMenuItem(obt, "監視時切り替える", "W", eCmdMailBt == CheckState.Indeterminate, false, true);
            oMiItem.Tag = CheckState.Indeterminate;
            oMiItem =
            AddMenuItem(obt, "切り替える", "S", eCmdMailBt == CheckState.Checked, false, true);
            oMiItem.Tag = CheckState.Checked;
            if (bTipMenuGeneral) oMiItem.ToolTipText = "ボタンを[コマンド][メール]に切り替えます。";
        }
        private ToolStripMenuItem AddMenuSound(object oMenu, ESoundMenu eMenu, string sCurrent, bool bEnable)
        {
            ContextMenuStrip? oCMenu = oMenu as ContextMenuStrip;
            ToolStripMenuItem? oTMenu = oMenu as ToolStripMenuItem;
            ToolStripMenuItem oParent;
            // A sound setting is a name whose leading '!' means chosen but muted; sGetSound is the
            // bare name. For example "!chime" gives bSoundOn false and "chime", while "" stays "".
            bool bSoundOn = bSoundRequired(sCurrent);
            string sGetSound = bSoundOn ? sCurrent : sCurrent == "" ? "" : sCurrent.Substring(1);
            switch (eMenu)
            {
                // The timer submenu holds a toggle entry with Tag 0d, a separator, then the time
                // entries, which PlaySoundTimerItemClicked tells apart by that 0.
                case ESoundMenu.Detect:
                    AddMenuClearSound(oCMenu, oTMenu, "通知済みを解除する", "C");
                    AddMenuItem(oCMenu, oTMenu, "最小化時に通知済み解除", "I", bPlaySoundClear, false, bEnable);
                    ToolStripMenuItem oSubTimer = AddMenuItem(oCMenu, oTMenu, "時間経過で通知済み解除", "T", bPlaySoundTimer, false, bEnable);
                    oSubTimer.DropDownItemClicked += PlaySoundTimerItemClicked;
                    AddMenuItem(oSubTimer, "解除する", "R", bPlaySoundTimer, false, bEnable).Tag = 0d;
                    oSubTimer.DropDownItems.Add(new ToolStripSeparator());
                    AddMenuTimes(oSubTimer, daClearTime, nPlaySoundTimer, bEnable, "0 秒");
                    // From index 2 on, past the toggle and separator, the time entries are enabled
                    // only while the timer is on, which overrides the bEnable passed to
                    // AddMenuTimes.
                    for (int jj=2; jj < oSubTimer.DropDownItems.Count; jj++) oSubTimer.DropDownItems[jj].Enabled = bPlaySoundTimer;
                    oParent = AddMenuItem(oCMenu, oTMenu, "変化検出時の通知音", "B", false, false, bEnable);
                    break;
                case ESoundMenu.ErrorInfo:
                    // The three level entries must stay at indexes 0 to 2, as SoundItemClicked
                    // radio-checks exactly those; the last two carry the current error sound so
                    // choosing a level can play it.
                    oParent = AddMenuItem(oTMenu, "記録時に音で通知", "B", false, false, bEnable);
                    oParent.CheckState = eErrorSound;
                    AddMenuItem(oParent, "通知しない", "!", eErrorSound == CheckState.Unchecked, false, bEnable);
                    AddMenuItem(oParent, "エラーだけ通知する", "#", eErrorSound == CheckState.Indeterminate, false, bEnable).Tag = sErrorSound;
                    AddMenuItem(oParent, "情報も通知する", "$", eErrorSound == CheckState.Checked, false, bEnable).Tag = sErrorSound;
                    break;
                case ESoundMenu.ViewCmd: case ESoundMenu.ViewMail:
                    // The single toggle's Tag is the setting with its mute mark flipped: "chime"
                    // gives "!chime" and "!chime" gives "chime", and SoundItemClicked stores that
                    // Tag as the new setting.
                    oParent = AddMenuItem(oTMenu, "確認時に音で通知", "B", bSoundOn, false, bEnable);
                    AddMenuItem(oParent, "通知する", "!", bSoundOn, false, bEnable).Tag = bSoundOn ? "!" + sCurrent : sGetSound;
                    break;
                default: return null;
            }
            // The ESoundMenu kind in the Tag is what SoundItemClicked switches on.
            oParent.Tag = eMenu;
            oParent.DropDownItemClicked += SoundItemClicked;
            // SoundItemClicked sets bMenuKeepOpen so that trying out sounds does not close the
            // drop-down; the flag is cleared on each closing attempt so the next one goes through.
            oParent.DropDown.Closing += (sndr, ea) =>
            {
                ea.Cancel = bMenuKeepOpen;
                bMenuKeepOpen = false;
            };

            // The Detect parent is still empty here, so only the ErrorInfo and view submenus get a
            // separator before the sound list.
            if (oParent.DropDownItems.Count > 0) oParent.DropDownItems.Add(new ToolStripSeparator());       // セパレータ
            // The sound names must be the last saSound.Length items of the drop-down, since
            // SoundItemClicked finds the list by counting back from the end.
            for (int j = 0; j < saSound.Length; j++)
            {
                string sSound = saSound[j];
                ToolStripMenuItem obt = AddMenuItem(oParent, sSound, sSck(j), false, false, bEnable);
                // An entry is Checked when it is the current sound and sound is on, Indeterminate
                // when it is current but muted, and Unchecked otherwise.
                obt.CheckState = sSound != sGetSound ? CheckState.Unchecked : bSoundOn ? CheckState.Checked : CheckState.Indeterminate;
                // For Detect the Tag is muted with '!' unless cxPlaySound is checked, so picking a
                // sound keeps the check box's on/off state; other kinds store the bare name.
                obt.Tag = eMenu == ESoundMenu.Detect ? cxPlaySound.Checked ? sSound : "!" + sSound : sSound;
            }
            return oParent;
        }
        // メニューアクセスキー定義
        internal static char cSck(int n, bool bAlpha = false) { string sKeys = bAlpha ? "ABCDEFGHIJKLMNOPQRSTUVWXYZ1234567890" : "1234567890ABCDEFGHIJKLMNOPQRSTUVWXYZ"; return sKeys[n % sKeys.Length]; }
        /// <summary>
        /// Access keys run 1 to 9, 0, then A to Z and wrap after 36, with letters first when bAlpha
        /// is set: for example n = 9 gives "0" and n = 10 gives "A".
        /// </summary>
        internal static string sSck(int n, bool bAlpha = false) { return cSck(n, bAlpha).ToString(); }
        private ToolStripMenuItem AddMenuViewSimple(ToolStripMenuItem oItem, bool bEnable)
        {
            ToolStripMenuItem obt = AddMenuItem(oItem, "確認表示を簡素化する", "S", bViewSimple, false, bEnable);
            if (bTipMenuGeneral) obt.ToolTipText = "設定は次の表示から適用します。\r\nこの設定はコマンド確認とメール確認で共通です。";
            return obt;
        }
        private bool bSoundRequired(string sSound)
        {
            // An empty name means no sound, and a leading '!' means a sound is chosen but muted.
            return sSound != "" && sSound[0] != '!';
        }
        private void PlaySoundTimerItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            object? oTag = e.ClickedItem.Tag;
            // Items without a Tag, such as separators, are ignored.
            if (oTag == null) return;
            int nTime = (int)(double)oTag;
            // A Tag of 0 toggles the timer instead of setting a time; this includes a "C" entry
            // that AddMenuTimes adds for a current value of 0.
            if (nTime == 0)
            {
                bPlaySoundTimer = !bPlaySoundTimer;
                return;
            }
            nPlaySoundTimer = nTime;
            bPlaySound = false;
        }
        private void SoundItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ToolStripItem oItem = e.ClickedItem;
            // Set before any early return, so the Closing handler added in AddMenuSound cancels
            // the close this click would cause.
            bMenuKeepOpen = true;
            ToolStripMenuItem? obt = oItem as ToolStripMenuItem;
            if (obt == null) return;
            ToolStripItemCollection oItems = ((ToolStripMenuItem)sender).DropDownItems;
            int nIndex = 0;
            // nIndex is the clicked item's position in the parent drop-down, used for the
            // radio-style checks below.
            for (; nIndex < oItems.Count; nIndex++)
                if (oItems[nIndex] == oItem) break;
            // Null for items whose Tag is not a string, such as the "通知しない" level entry.
            string? sSound = oItem.Tag as string;
            bool bAck = false;
            string sMenu = sMenuClicked(e);
            ESoundMenu eMenu = (ESoundMenu)((ToolStripMenuItem)sender).Tag;
            switch (eMenu)
            {
                case ESoundMenu.Detect:
                    // The Tag goes in as is, including a '!' mute mark when AddMenuSound added
                    // one.
                    sPlaySound = sSound;
                    break;
                case ESoundMenu.ErrorInfo:
                    switch (sMenu)
                    {
                        case "通知しない":
                            eErrorSound = CheckState.Unchecked;
                            sSound = "";
                            break;
                        case "エラーだけ通知する":
                            eErrorSound = CheckState.Indeterminate;
                            bAck = true;
                            break;
                        case "情報も通知する":
                            eErrorSound = CheckState.Checked;
                            bAck = true;
                            break;
                        // Any sound name changes only the error sound, leaving the notification
                        // level as it was.
                        default:
                            sErrorSound = sSound;
                            break;
                    }
                    // The level entries at indexes 0 to 2 act as radio buttons: only the clicked
                    // one stays checked.
                    if (nIndex < 3)
                    {
                        for (int j = 0; j < 3; j++)
                        {
                            ToolStripMenuItem oCheck = (ToolStripMenuItem)oItems[j];
                            oCheck.Checked = oCheck == oItem;
                        }
                    }
                    break;
                case ESoundMenu.ViewCmd: case ESoundMenu.ViewMail:
                    if (eMenu == ESoundMenu.ViewCmd) sCmdViewSound = sSound;
                    else sMailViewSound = sSound;
                    // Only the toggle entry counts as an acknowledgement; it sits at index 0, and
                    // its check is flipped here by hand.
                    bAck = sMenu == "通知する";
                    if (nIndex == 0) obt.Checked = !obt.Checked;
                    break;
                default: return;
            }
            // The preview plays when bSoundAck allows acknowledgement sounds or bSoundSelect
            // allows selection sounds; bPlaySoundOver is forced true for this one call and then
            // restored.
            if (bAck ? bSoundAck : bSoundSelect)
            {
                bool bOver = bPlaySoundOver;
                bPlaySoundOver = true;
                PlaySound(sSound, false);
                bPlaySoundOver = bOver;
            }
            int nSound = saSound.Length;
            // nTop is the index of the first sound entry. For example, in the ErrorInfo menu with
            // three levels, a separator and n sounds, Count is 4 + n, so nTop is 4.
            int nTop = oItems.Count - nSound;
            if (nIndex >= nTop)
            {
                for (int j = 0; j < nSound; j++)
                {
                    ToolStripMenuItem oCheck = (ToolStripMenuItem)oItems[j + nTop];
                    oCheck.Checked = oCheck == oItem;
                }
            }
        }
        /// <summary>
        /// Returns the deepest control under a screen point, descending into group boxes, splitter
        /// panels, tab pages and a tab control's selected tab. Other containers are returned as
        /// they are, the first child in Controls order that contains the point wins, and the parent
        /// is returned when no child contains it.
        /// </summary>
        private Control oPositionControl(Control oParent, Point oPos)
        {
            foreach (Control oChild in oParent.Controls)
            {
                // Child bounds are in the parent's client coordinates, so they are converted to
                // screen coordinates before testing the point.
                if (oParent.RectangleToScreen(oChild.Bounds).Contains(oPos))
                {
                    if (oChild is GroupBox || oChild is SplitterPanel || oChild is TabPage)
                        return oPositionControl(oChild, oPos);
                    if (oChild is TabControl oTab)
                        return oPositionControl(oTab.SelectedTab, oPos);
                    return oChild;
                }
            }
            return oParent;
        }
        /// <summary>
        /// Adds one item per value in daMenu, checked where its formatted text equals the current
        /// value's. If the current value matches no entry, an extra checked "C" item carrying
        /// dCurrent is inserted before the first larger value, or appended at the end. Returns the
        /// checked item, which always exists, since the current value is added when no entry
        /// matches it.
        /// </summary>
        private ToolStripMenuItem? AddMenuNumbers(ToolStripMenuItem oSub, double[] daMenu, double dCurrent, string sUnit, 
            string sFormat = "#,0", bool[]? baEnable = null)
        {
            ToolStripMenuItem? oCMenu = null; // Selected 返値
            // A format of "Lucid,border,mode" switches to sLucidSize; the second and third fields
            // are parsed as ints and missing ones keep 1024 and 1. A non-numeric field makes
            // int.Parse throw.
            bool bLucid = sFormat.StartsWith("Lucid");
            int nTBorder = 1024; int nUMode = 1;
            if (bLucid)
            {
                string[] sSplit = sFormat.Split(',');
                if (sSplit.Length > 1) nTBorder = int.Parse(sSplit[1]);
                if (sSplit.Length > 2) nUMode = int.Parse(sSplit[2]);
            } 
            // Every entry is disabled when the submenu itself is disabled, whatever baEnable says.
            bool bOwner = oSub.Enabled;
            bool bSelected = false;
            // Entries are matched by formatted text, not by value: with "#,0", 1023.6 and 1024
            // both read "1,024" and count as the same choice.
            string sCurrent = bLucid ?
                sLucidSize(dCurrent, nTBorder, nUMode, sUnit, "#,0") : dCurrent.ToString(sFormat) + sUnit;
            int nSck = 0;
            for (int j = 0; j < daMenu.Length; j++)
            {
                double dMenu = daMenu[j];
                bool bEnable = bOwner && (baEnable == null || baEnable[j]);
                string sMenu = bLucid ?
                    sLucidSize(dMenu, nTBorder, nUMode, sUnit, "#,0") : dMenu.ToString(sFormat) + sUnit;
                bool bChecked = sMenu == sCurrent;
                if (bChecked) // メニュー選択済み記録
                    bSelected = true;
                else if (!bSelected && dMenu > dCurrent) //設定値なし記録（未選択に挿入）
                {
                    oCMenu = AddMenuItem(oSub, sCurrent + sMenuSpaceSc, "C", true, false, bEnable);
                    oCMenu.Tag = dCurrent;
                    bSelected = true;
                }
                // nSck advances only for list entries, so an inserted "C" item takes no numbered
                // access key.
                ToolStripMenuItem obt = AddMenuItem(oSub, sMenu + sMenuSpaceSc, sSck(nSck++), bChecked, false, bEnable);
                obt.Tag = dMenu;
                if (bChecked) oCMenu = obt; // 選択可能メニュー記録
            }
            if (!bSelected) // 設定値なし記録（末尾追記）
            {
                // The appended item is always enabled, and it has a separator before it only when
                // the submenu is enabled.
                oCMenu = AddMenuItem(oSub, sCurrent + sMenuSpaceSc, "C", true, bOwner, true);
                oCMenu.Tag = dCurrent;
            }
            return oCMenu;
        }
        /// <summary>
        /// Uses the same insertion scheme as AddMenuNumbers, with times formatted by sLucidTime and
        /// zero shown as sZero.
        /// </summary>
        private void AddMenuTimes(ToolStripMenuItem oSub, double[] daMenu, double dCurrent, bool bEnable, string sZero = "0 秒")
        {
            bool bSelected = false;
            string sCurrent = dCurrent == 0 ? sZero : sLucidTime(dCurrent);
            int nSck = 0;
            for (int j = 0; j < daMenu.Length; j++)
            {
                double dMenu = daMenu[j];
                string sMenu = dMenu == 0 ? sZero : sLucidTime(dMenu);
                bool bChecked = sMenu == sCurrent;
                if (bChecked) bSelected = true;
                else if (!bSelected && dMenu > dCurrent)
                {
                    AddMenuItem(oSub, sCurrent + sMenuSpaceSc, "C", true, false, bEnable).Tag = dCurrent;
                    bSelected = true;
                }
                AddMenuItem(oSub, sMenu + sMenuSpaceSc, sSck(nSck++), bChecked, false, bEnable).Tag = dMenu;
            }
            if (!bSelected)
            {
                AddMenuItem(oSub, sCurrent + sMenuSpaceSc, "C", true, bEnable, true).Tag = dCurrent;
            }
        }
        private string sLucidTime(double dSeconds)
        {
            // 負の値や通常大きな値は想定しない
            double dPre = dSeconds;     // 表示値
            string sSubject;
            string sNumbers;
            // Below 0.1 s the time is shown in whole milliseconds: 0.05 gives "50 ミリ秒".
            if (dPre < 0.1)
            {
                sSubject = " ミリ秒";
                sNumbers = (dPre * 1000).ToString("#,0");
            }
            else
            {
                if (dPre < 60) sSubject = " 秒";
                else if (dPre < 3600) { sSubject = " 分"; dPre /= 60; }
                else if (dPre < 86400) { sSubject = " 時間"; dPre /= 3600; }
                else { sSubject = " 日"; dPre /= 86400; }
                // One decimal place, with a trailing ".0" dropped: 90 s gives "1.5 分", 7200 s
                // gives "2 時間".
                sNumbers = dPre.ToString("#,0.0");
                if (sNumbers.EndsWith(".0")) sNumbers = sNumbers.Substring(0, sNumbers.Length - 2);
            }
            return sNumbers + sSubject;
        }
        private ToolStripMenuItem AddMenuCheckBox(ContextMenuStrip oMenu, CheckBox oCheckBox, string sSc = "",
            bool bSep = false, bool? bEnable = null)
        {
            return AddMenuCheckBox(oMenu, null, oCheckBox, sSc, bSep, bEnable);
        }
        private ToolStripMenuItem AddMenuCheckBox(ToolStripMenuItem oMenu, CheckBox oCheckBox, string sSc = "",
            bool bSep = false, bool? bEnable = null)
        {
            return AddMenuCheckBox(null, oMenu, oCheckBox, sSc, bSep, bEnable);
        }
        /// <summary>
        /// Mirrors a CheckBox as a menu item with its text and three-way check state; enabling
        /// follows the box unless bEnable is given, and the Tag keeps the box so a handler can map
        /// the item back to it.
        /// </summary>
        private ToolStripMenuItem AddMenuCheckBox(ContextMenuStrip? oCMenu, ToolStripMenuItem? oTMenu,
            CheckBox oCheckBox, string sSc = "", bool bSep = false, bool? bEnable = null)
        {
            bool bEnableAct = bEnable == null ? oCheckBox.Enabled : bEnable.Value;
            ToolStripMenuItem obt = AddMenuItem(oCMenu, oTMenu, oCheckBox.Text, sSc, oCheckBox.CheckState, bSep, bEnableAct);
            obt.Tag = oCheckBox;
            return obt;
        }
        private void AddColorMenu(ContextMenuStrip oCt, ToolStripMenuItem? oMi = null)
        {
            var eCheckState = cxColor.CheckState;
            // With oMi given the menu goes into oMi's drop-down; otherwise into oCt.
            ToolStripMenuItem oItem = AddMenuItem(oMi != null ? null : oCt, oMi, "色分け表示", "C", eCheckState,
                false);
            oItem.DropDownItemClicked += ColorItemClicked;
            bool bEnable = cxColor.Enabled;
            bool bAuto = eCheckState != CheckState.Unchecked;
            bool bToolTip = bAuto && bTipGeneral;

            AddMenuItem(oItem, "色分けしない", "N", cxColor.CheckState == CheckState.Unchecked, false, bEnable);
            AddMenuItem(oItem, "記録を色分けする", "L", eCheckState == CheckState.Indeterminate, false, bEnable);
            AddMenuItem(oItem, "サマリも色分けする", "B", eCheckState == CheckState.Checked, false, bEnable);
            var lvItems = lvSummary.SelectedItems;
            // Setting a color needs exactly one selected summary row, swapping needs exactly two,
            // and resetting only needs coloring to be on.
            bool bItem = bEnable && bAuto && lvItems.Count == 1;
            ToolStripMenuItem obt = AddMenuItem(oItem, "色を設定する", "S", false, true, bItem);
            // The context menu goes in the Tag so ColorItemClicked can close it before showing a
            // dialog.
            obt.Tag = oCt;
            if (bToolTip) obt.ToolTipText = bItem ? "「" + lvItems[0].SubItems[0].Text + "」の色を設定します。" :
                "サマリで 1項目選択して実行すると色設定\r\nダイアログを表示します。";
            bItem = bEnable && bAuto && lvItems.Count == 2;
            obt = AddMenuItem(oItem, "色を入れ替える", "W", false, false, bItem);
            if (bToolTip) obt.ToolTipText = bItem ? "「" + lvItems[0].SubItems[0].Text + "」と「" +
                lvItems[1].SubItems[0].Text + "」\r\nの色を入れ替えます。" :
                "サマリで 2項目選択([Ctrl]を押しながらクリック)\r\nして実行すると色の入れ替えができます。";
            bItem = bEnable && bAuto;
            obt = AddMenuItem(oItem, "色を既定に戻す", "R", false, false, bItem);
            obt.Tag = oCt;
            if (bToolTip) obt.ToolTipText = "全項目の色を既定に戻します。";
        }
        private void ColorItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            string sMenu = sMenuClicked(e);
            switch (sMenu)
            {
                case "色分けしない":
                    cxColor.CheckState = CheckState.Unchecked;
                    foreach (RichTextBox oRtb in new RichTextBox[] { rtError, rtLog })
                    {
                        if (oRtb.TextLength == 0) continue;
                        int nStart = oRtb.SelectionStart;
                        int nLength = oRtb.SelectionLength;
                        oRtb.Select(oRtb.TextLength, 0);
                        oRtb.SelectionBackColor = oColorNormal;
                        oRtb.Select(nStart, nLength);
                        RtbScrollDown(oRtb, false);
                    }
                    break;
                case "サマリも色分けする":
                    cxColor.CheckState = CheckState.Checked;
                    break;
                case "記録を色分けする":
                    cxColor.CheckState = CheckState.Indeterminate;
                    break;
                case "色を設定する":
                    ((ContextMenuStrip)e.ClickedItem!.Tag).Close();
                    InputColor();
                    break;
                case "色を入れ替える":
                    {
                        var lvSel = lvSummary.SelectedItems;
                        // Both selected rows must be found by first-column text in saType; if
                        // either is missing the handler returns without swapping or refreshing.
                        if (lvSel.Count != 2) return;
                        int[] n = new int[2];
                        int nMax = saType.Length;
                        for (int j = 0; j < 2; j++)
                        {
                            string s = lvSel[j].SubItems[0].Text;
                            int k = 0;
                            for (; k < nMax; k++)
                                if (s == saType[k]) break;
                            if (k == nMax) return;
                            n[j] = k;
                        }
                        Color col = oaColor[n[0]];
                        oaColor[n[0]] = oaColor[n[1]];
                        oaColor[n[1]] = col;
                        break;
                    }
                case "色を既定に戻す":
                    ((ContextMenuStrip)e.ClickedItem!.Tag).Close();
                    // A cancelled confirmation returns before the reset and before the summary
                    // refresh.
                    if (Library.MsgBoxA.MBox("全項目の色を既定に戻します。\r\n\r\nなお、サマリの色は更新しますが、既に\r\n表示済みの記録の色は更新しません。",
                        Library.MsgBoxA.MBBtns.OKCancel) != DialogResult.OK) return;
                    ResetColor();
                    break;
                default: break;
            }
            // Reached by every case that does not return early, so the summary shows the new
            // colors or mode.
            UpdateSummary(true, true);
        }
        internal ToolStripMenuItem AddMenuItem(ContextMenuStrip oMenu, string sText, string? sSc = null,
            bool bChecked = false, bool bSeparate = false, bool bEnable = true)
        {
            return AddMenuItem(oMenu, null, sText, sSc, bChecked, bSeparate, bEnable);
        }
        internal ToolStripMenuItem AddMenuItem(ToolStripMenuItem oMenu, string sText, string? sSc = null, bool bChecked = false,
            bool bSeparate = false, bool bEnable = true)
        {
            return AddMenuItem(null, oMenu, sText, sSc, bChecked, bSeparate, bEnable);
        }
        internal ToolStripMenuItem AddMenuItem(ContextMenuStrip? oCMenu, ToolStripMenuItem? oTMenu,
            string sMenu, string? sSc = null, bool bChecked = false, bool bSep = false, bool bEnable = true)
        {
            return AddMenuItem(oCMenu, oTMenu, sMenu, sSc, bChecked ? CheckState.Checked : CheckState.Unchecked, bSep, bEnable);
        }
        /// <summary>
        /// oCt takes precedence over oMi, so one of the two must be non-null or the add will throw.
        /// </summary>
        internal ToolStripMenuItem AddMenuItem(ContextMenuStrip? oCt, ToolStripMenuItem? oMi, string sMenu,
            string? sSc = null, CheckState eState = CheckState.Unchecked, bool bSep = false, bool bEnable = true)
        {
            ToolStripMenuItem obt = new();
            bool bContext = oCt != null;
            if (bSep) (bContext ? oCt!.Items : oMi!.DropDownItems).Add(new ToolStripSeparator());
            string sSub = sMenu;
            // A trailing "..." marks a dialog-opening entry and is kept after the access key:
            // "色を設定する..." with "S" becomes "色を設定する(&S)..." when bShortCut is on.
            bool bSub = sSub.EndsWith("...");
            if (bSub) sSub = sSub.Substring(0, sSub.Length - "...".Length); // 次窓マーク削除
            // Only the first character of sSc is used, and no key is added when it is null or
            // empty.
            if (bShortCut && sSc != null && sSc.Length > 0) sSub += "(&" + sSc[0] + ")";
            if (bSub) sSub += "..."; // 次窓マーク再付加
            obt.Text = sSub;
            obt.CheckState = eState;
            obt.Enabled = bEnable;
            (bContext ? oCt!.Items : oMi!.DropDownItems).Add(obt);
            return obt;
        }
    }
}
