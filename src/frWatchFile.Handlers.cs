/*
 * Event handlers and helpers for the watch form. They keep the file and folder summary check boxes
 * in step with their three sub-boxes, and build the buffer-size and watch-config tooltips. They
 * also build context-menu submenus from combo boxes and numeric inputs, switch the command and
 * mail actions on and off, parse and apply the name or regex input, and keep the path history
 * combo. Many handlers share the bDisable flag: they set it while they change other controls, so
 * the change events those assignments raise return at once instead of feeding back. Regex counters
 * are updated under oForLock, and the delayed mail send runs under the mtMail mutex.
 * InitValAndLogVal allocates saLogValue and the action value arrays, so it must run before
 * SetLogValue.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.ComponentModel;
using System.Diagnostics;
using System.Net.Mail;
using System.Net;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net.Sockets;
using System.Globalization;

using Library;

namespace WatchFile
{
    public partial class frWatchFile : Form
    {
        #region SetNotifyIconAndShowInTaskbar
        // 「タスクバーに表示」と「トレイアイコンの表示」の設定に基づいて、
        // 最小化されているときの表示方法を設定する

        private void SetNotifyIconAndShowInTaskbar()
        {
            // b is true only when minimized. The tray icon shows when the setting is Checked, or
            // when it is Indeterminate while minimized. The taskbar button is hidden only when the
            // form is minimized and the setting is not Unchecked. For example, Indeterminate and
            // minimized shows the icon and hides the taskbar button; Indeterminate and not
            // minimized hides the icon and shows the button.
            bool b = (WindowState == FormWindowState.Minimized);
            oNotifyIcon.Visible = (eSysTrayIcon == CheckState.Checked ||
                (eSysTrayIcon == CheckState.Indeterminate && b));
            ShowInTaskbar = (!b || eSysTrayIcon == CheckState.Unchecked);
        }
        #endregion SetNotifyIconAndShowInTaskbar

        #region DisposeMenuItemsIf
        // 指定したコンテキストメニューのメニュー項目をDisposeする
        // (コントロールを載せた項目は取り除くだけにする)
        internal static void DisposeMenuItemsIf(ContextMenuStrip oCMenu)
        {
            // Walks backwards so RemoveAt does not shift the indexes still to be visited. Items
            // hosting a control are only detached, so this method never disposes the hosted
            // control; every other item is disposed together with its children.
            for (int i = oCMenu.Items.Count - 1; i >= 0; i--)
            {
                ToolStripItem oItem = oCMenu.Items[i];
                if (oItem is ToolStripControlHost)
                {
                    oCMenu.Items.RemoveAt(i);
                    continue;
                }
                // Non-host items go to the item overload, which handles their child items before
                // disposing the item itself.
                DisposeMenuItemsIf(oItem);
            }
        }
        // 指定したメニュー項目とその子項目をDisposeする
        // (コントロールを載せた子項目は取り除くだけにする)
        internal static void DisposeMenuItemsIf(ToolStripItem oItem)
        {
            if (oItem is ToolStripMenuItem)
            {
                ToolStripMenuItem oMenu = (ToolStripMenuItem)oItem;
                for (int i = oMenu.DropDownItems.Count - 1; i >= 0; i--)
                {
                    ToolStripItem oChild = oMenu.DropDownItems[i];
                    if (oChild is ToolStripControlHost)
                    {
                        oMenu.DropDownItems.RemoveAt(i);
                        continue;
                    }
                    DisposeMenuItemsIf(oChild);
                }
            }
            // Runs for every item that reaches this overload, menu item or not, and only after its
            // child items have been removed or disposed.
            oItem.Dispose();
        }
        #endregion DisposeMenuItemsIf

        #region sColorToStr、bStrToColor、色の変換
        // 色を文字列化

        private static string sColorToStr(Color oColor)
        {
            // 既知の色ならそのまま文字列化
            if (oColor.IsNamedColor)
            {
                // Named colors are written by name so bStrToColor can read them back through the
                // KnownColor converter.
                return oColor.Name;
            }

            // その他の色では0x形式に
            // 透明度は捨てる
            return string.Format("0x{0:X6}", oColor.ToArgb() & 0xffffff);
        }
        // 文字列を色に

        internal static bool bStrToColor(string sColor, ref Color oColor)
        {
            // An empty string leaves oColor as passed in and still reports success, so a blank
            // setting keeps the current color.
            if (sColor.Length == 0) { return true; } // 変更なし

            // 0から始まる16進表記
            if (sColor.Length > 2 && sColor.Substring(0, 2).ToUpper() == "0X")
            {
                // The text after the 0x prefix (case-insensitive) is parsed as a hex int. A text
                // of exactly two characters such as 0x is not taken here, because the length must
                // exceed 2; it goes to the known-color parse instead.
                int n;
                if (!int.TryParse(sColor.Substring(2), NumberStyles.HexNumber,
                    NumberFormatInfo.InvariantInfo, out n))
                {
                    return false;
                }
                // The alpha byte is forced to 0xff. For example, 0x123456 gives an opaque color
                // with R=0x12, G=0x34 and B=0x56. Any alpha digits in an eight-digit input are
                // overwritten by the OR.
                oColor = Color.FromArgb(n | unchecked((int)0xff000000));
                return true;
            }

            // 既知の色
            KnownColor eColor = KnownColor.White;
            // Anything else must convert to a KnownColor name. When it does not, oColor is left
            // unchanged and false is returned.
            if (!bCnvFromStr<KnownColor>(sColor, ref eColor))
            {
                return false;
            }
            oColor = Color.FromKnownColor(eColor);
            return true;
        }

        // 文字列を指定した型の値に変換する
        private static bool bCnvFromStr<T>(string sValue, ref T tValue)
        {
            // Null and empty input fail before any conversion. Any exception the TypeConverter
            // throws for an unknown value is caught and turned into false, and tValue keeps its
            // incoming value.
            if (sValue == null || sValue == "") { return false; }
            TypeConverter oConv = TypeDescriptor.GetConverter(typeof(T));
            try
            {
                tValue = (T)oConv.ConvertFromString(sValue);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        #endregion 色の変換、sColorToStr、bStrToColor

        #region CheckedChanged
        // フォームのイベントその他の処理

        #region cxFile/cxDirectory CheckedChanged
        private void cxFile_CheckedChanged(object sender, EventArgs e)
        {
            // bDisable blocks re-entry: the CheckState assignment below raises cxFileName's own
            // change event, and cxFileName_CheckedChanged must not push the summary state back
            // down onto the three sub-boxes.
            if (bDisable) { return; }
            bDisable = true;
            // Three-way summary of the sub-boxes: all checked gives Checked, none checked gives
            // Unchecked, and any mix gives Indeterminate.
            bool b = (cxFileCreate.Checked && cxFileDelete.Checked &&
                cxFileRename.Checked);
            bool c = (!cxFileCreate.Checked && !cxFileDelete.Checked &&
                !cxFileRename.Checked);
            cxFileName.CheckState = (b ? CheckState.Checked :
                (c ? CheckState.Unchecked :
                CheckState.Indeterminate));
            bDisable = false;
            // A null sender marks a direct call that only refreshes the summary box, without
            // reporting a config change.
            if (sender != null)
            {
                WatchConfigChanged();
            }
        }

        /// <summary>
        /// Works the same way as cxFile_CheckedChanged, but for the folder create, delete and
        /// rename boxes.
        /// </summary>
        private void cxDirectory_CheckedChanged(object sender, EventArgs e)
        {
            if (bDisable) { return; }
            bool b = (cxDirCreate.Checked && cxDirDelete.Checked &&
                cxDirRename.Checked);
            bool c = (!cxDirCreate.Checked && !cxDirDelete.Checked &&
                !cxDirRename.Checked);
            bDisable = true;
            cxDirectoryName.CheckState = (b ? CheckState.Checked :
                (c ? CheckState.Unchecked :
                CheckState.Indeterminate));
            bDisable = false;
            if (sender != null)
            {
                WatchConfigChanged();
            }
        }
        #endregion cxFile/cxDirectory CheckedChanged

        #region cmBufferSize_SelectedIndexChanged
        /// <summary>
        /// Picking a preset entry copies its size from naBufferSize into the up-down box and
        /// disables the box. The Independent entry enables the box so a value can be typed in.
        /// </summary>
        private void cmBufferSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (bDisable) { return; }
            int n = cmBufferSize.SelectedIndex;
            if (n < 0) { return; }

            SetCmBufferSizeText();

            bool b = (n == (int)EBufferSize.Independent); // 値指定
            ndBufferSize.Enabled = !b;
            // The previous bDisable value is restored rather than cleared. Handlers raised by the
            // Value assignment see the flag set, and a caller that had already set it keeps it
            // set.
            bool bDis = bDisable;
            bDisable = true;
            if (!b)
            {
                ndBufferSize.Value = naBufferSize[n];
            }
            bDisable = bDis;
            SetTooltipBufferSize(true, true);
        }

        /// <summary>
        /// bSize rebuilds the size tooltip on laBufferSize, and bDesc rebuilds the description
        /// tooltips on the combo. ttGeneral carries the plain description and ttInfo the cautionary
        /// note; passing null to SetToolTip clears that tip.
        /// </summary>
        private void SetTooltipBufferSize(bool bSize, bool bDesc)
        {
            int n = cmBufferSize.SelectedIndex;
            string s = null;
            string t = null;
            if (bSize)
            {
                if (cxEach.Checked)
                {
                    // With per-item detection on, one line per watched item is listed with its
                    // size, and the sizes are summed. When the combo is on Common, each item is
                    // counted with the common size.
                    List<string> lt = new List<string>();
                    int nTotal = 0;
                    bool bCmn = (n == (int)EBufferSize.Common);
                    // The loop stops one short of oaWatchers.Length, so the last watcher gets no
                    // line and adds nothing to the total.
                    for (int ie = 0; ie < oaWatchers.Length - 1; ie++)
                    {
                        bool bWatch; // 監視を行う
                        switch (ie)
                        {
                            case (int)EWatchItem.File:
                                bWatch = (cxFileName.CheckState != CheckState.Unchecked);
                                break;
                            case (int)EWatchItem.Dir:
                                bWatch = (cxDirectoryName.CheckState != CheckState.Unchecked);
                                break;
                            default:
                                bWatch = oaWatchItem[ie - (int)EWatchItem.Dir - 1 + 6].Checked;
                                break;
                        }
                        if (bWatch)
                        {
                            // Buffer-size entries for the watch items start at EBufferSize.File
                            // and follow the EWatchItem order, so adding ie maps an item to its
                            // size entry.
                            EBufferSize e = (EBufferSize)((int)EBufferSize.File + ie);
                            lt.Add(sBufferSize(e));
                            nTotal += naBufferSize[(int)(bCmn ? (EBufferSize.Common) : e)];
                        }
                    }
                    // A total line is added only when two or more items are listed. For example,
                    // sizes 8,192 and 4,096 give a total of 12,288 followed by the unit label.
                    if (lt.Count > 1)
                    {
                        lt.Add("- 合計 -  " + nTotal.ToString("#,0") + " " + laBufferSizeUnit.Text);
                    }
                    s = string.Join("\r\n", lt.ToArray());
                }
                else
                {
                    // With per-item detection off, only the single NotEach size is shown.
                    s = sBufferSize(EBufferSize.NotEach);
                }
                ttInfo.SetToolTip(laBufferSize, s);
            }

            if (bDesc)
            {
                t = null;
                s = null;
                bool bEach = cxEach.Checked;
                EBufferSize eIndex = (EBufferSize)n;
                switch (eIndex)
                {
                    case EBufferSize.Common:
                        t = "全て同じ値に設定します。";
                        break;
                    // The notes for Independent and NotEach depend on whether per-item detection
                    // is on. When the chosen entry does not match the current mode, the note says
                    // which mode the entry applies to.
                    case EBufferSize.Independent:
                        if (bEach)
                        {
                            t = "使用する値は、個別の項目を\r\n選んで設定します。";
                        }
                        else
                        {
                            s = "「個別に検出」設定時に個別の値を使用\r\n" +
                                "します。(注意) 現在は非設定です。";
                        }
                        break;
                    case EBufferSize.NotEach:
                        if (bEach)
                        {
                            s = "「個別に検出」が非設定時に使用します。\r\n" +
                                "(注意) 現在は設定されています。";
                        }
                        break;
                    default:
                        bool bWatch; // 監視項目が監視する設定である
                        switch (eIndex)
                        {
                            case EBufferSize.File:
                                bWatch = (cxFileName.CheckState != CheckState.Unchecked);
                                break;
                            case EBufferSize.Dir:
                                bWatch = (cxDirectoryName.CheckState != CheckState.Unchecked);
                                break;
                            default:
                                bWatch = oaWatchItem[n - (int)EBufferSize.Dir - 1 + 6].Checked;
                                break;
                        }
                        // For a per-item entry with per-item detection on, a note appears only if
                        // that item is not being watched. With per-item detection off, the entry
                        // is not used at all, and the note says so.
                        s = (bEach ? (bWatch ? null :
                            "(注意) 現在この監視項目は非設定です。") :
                            "「個別に検出」設定時に使用します。\r\n" +
                            "(注意) 現在は非設定です。");
                        break;
                }
                ttGeneral.SetToolTip(cmBufferSize, t);
                ttInfo.SetToolTip(cmBufferSize, s);
            }
        }

        /// <summary>
        /// Formats one item's line as its label, the size with thousands separators, and the unit
        /// label. When the combo is on Common, the common size is used for every item.
        /// </summary>
        private string sBufferSize(EBufferSize eItem)
        {
            const int iCmn = (int)EBufferSize.Common;
            int i = naBufferSize[
                cmBufferSize.SelectedIndex == iCmn ? iCmn : (int)eItem];
            return saBufferSize[(int)eItem] + ' ' + i.ToString("#,0") + ' ' +
                laBufferSizeUnit.Text;
        }
        #endregion cmBufferSize_SelectedIndexChanged CreateCmBufferSizeItem

        #region cxOther_CheckedChanged
        /// <summary>
        /// Shared handler for the other option boxes. It refreshes the clear-button label and the
        /// config tooltip, and refreshes the buffer tooltips for every box except the subfolder
        /// one. The description part is rebuilt only when the per-item box changed.
        /// </summary>
        private void cxOther_CheckedChanged(object sender, EventArgs e)
        {
            SetBtClearAllLabel();
            SetConfigAndLaWatchItemTip();
            if (sender != cxSubFolder)
            {
                SetTooltipBufferSize(true, (sender == cxEach));
            }
        }

        private void SetConfigAndLaWatchItemTip()
        {
            // sWatchConfigCode also writes the config bits into the uConfig field through the out
            // argument, so the field is refreshed on each call.
            string sCode = sWatchConfigCode(out uConfig);
            string sTip = "監視設定値: " + sCode;
            // The subfolder bit is masked out before comparing with uConfigNormal, so the normal
            // mark appears whichever way the subfolder option is set.
            if ((uConfig & ~(uint)EConfig.SubFolder) == uConfigNormal)
            {
                sTip = sTip + "（通常）";
            }
            // When no bit of EConfig.AllItem is set, no watch item is configured, and the tip
            // warns about it.
            if ((uConfig & (uint)EConfig.AllItem) == 0u)
            {
                sTip = sTip + "\r\n監視項目が 1 つも設定されていません。";
            }
            if (bConfigDesc)
            {
                // The description is appended only when bConfigDesc is on. An empty result adds
                // nothing, so no blank line is left.
                string s = sConfigDesc(uConfig, bConfigAbbr, 30);
                if (s != "")
                {
                    sTip = sTip + "\r\n" + s;
                }
            }
            ttInfo.SetToolTip(laWatchItem, sTip);
            ttInfo.SetToolTip(laSubFolder, sTip);
        }
        #endregion cxOther_CheckedChanged

        #region AddMenu...
        #region AddMenuComboBox
        /// <summary>
        /// Builds a submenu that mirrors oCombo, with one child per combo item. Each child gets the
        /// item's index as its second text and the combo as its Tag, so oClicked can tell which
        /// combo to change and to which index. The currently selected item is checked.
        /// </summary>
        private ToolStripMenuItem AddMenuComboBox(ContextMenuStrip oCt,
            ToolStripMenuItem oMi, ComboBox oCombo, ToolStripItemClickedEventHandler oClicked,
            string sMenu, string sSc, List<bool> lbEnable = null, bool bTrim = false)
        {
            bool bComboEnable = oCombo.Enabled;
            ToolStripMenuItem cmEnable = AddMenuItem(
                oCt, oMi, sMenu, sSc, false, false, bComboEnable);
            cmEnable.DropDownItemClicked += oClicked;
            for (int i = 0; i < oCombo.Items.Count; i++)
            {
                string s = (string)oCombo.Items[i];
                if (bTrim) { s = s.Trim(); }
                s = s + sMenuSpaceSc;
                string t = i.ToString();
                bool b = (oCombo.SelectedIndex == i);
                bool bEnable = bComboEnable;
                // When lbEnable is given, it replaces the combo's enabled state item by item, so
                // it needs at least as many entries as the combo has items.
                if (lbEnable != null)
                {
                    bEnable = lbEnable[i];
                }
                AddMenuItem(cmEnable, s, t, b, false, bEnable).Tag = oCombo;
            }
            return cmEnable;
        }
        #endregion AddMenuComboBox

        #region AddMenuNud
        /// <summary>
        /// Overload for a submenu added directly to the context menu, with no parent menu item.
        /// </summary>
        private ToolStripMenuItem AddMenuNud(ContextMenuStrip oCt, NumericUpDown oNud,
            double[] daMenu, ToolStripItemClickedEventHandler oClicked,
            string sMenu, string sSc = null, bool bCheck = false,
            string sUnit = null, bool[] baEnable = null, string sFmt = null)
        {
            return AddMenuNud(oCt, null, oNud, daMenu, oClicked, sMenu, sSc, bCheck, sUnit,
                baEnable, sFmt);
        }

        /// <summary>
        /// Builds a submenu of preset values for oNud, adds the current value when it is not one of
        /// the presets, and ends with an entry for another value. Entries are compared as formatted
        /// text, so sFmt and sUnit decide which values count as equal.
        /// </summary>
        private ToolStripMenuItem AddMenuNud(ContextMenuStrip oCt,
            ToolStripMenuItem oMi, NumericUpDown oNud,
            double[] daMenu, ToolStripItemClickedEventHandler oClicked,
            string sMenu, string sSc, bool bCheck,
            string sUnit, bool[] baEnable, string sFmt)
        {
            ToolStripMenuItem cmEnable = AddMenuItem(oCt, oMi, sMenu, sSc, bCheck, false, oNud.Enabled);
            cmEnable.DropDownItemClicked += oClicked;
            if (sUnit == null) { sUnit = ""; }
            // For example, with sFmt "0", a current value of 2.4 and a preset of 2 both format as
            // "2", so the preset is checked and no separate current entry is added.
            string sCur = ((double)oNud.Value).ToString(sFmt) + sUnit;
            bool bFound = false;
            for (int i = 0; i < daMenu.Length; i++)
            {
                string sItem = daMenu[i].ToString(sFmt) + sUnit;
                bool b = (sItem == sCur);
                if (b)
                {
                    bFound = true;
                }
                else if (!bFound && (daMenu[i] > (double)oNud.Value))
                {
                    // Placing the current value this way assumes daMenu is ascending. The value,
                    // passed "C" and checked, goes just before the first larger preset: presets 1,
                    // 5 and 10 with value 7 give the order 1, 5, 7, 10.
                    AddMenuItem(cmEnable, sCur + sMenuSpaceSc, "C", true, false,
                        oNud.Enabled).Tag = oNud;
                    bFound = true;
                }
                bool bEnable = oNud.Enabled;
                if (baEnable != null)
                {
                    // baEnable can only disable presets; when oNud itself is disabled, every entry
                    // is disabled.
                    bEnable = bEnable && baEnable[i];
                }
                AddMenuItem(cmEnable, sItem + sMenuSpaceSc,
                    sSck(i, false), b, false, bEnable).Tag = oNud;
            }
            // When the current value is above every preset, or daMenu is empty, its entry goes
            // last, before the other-value entry.
            if (!bFound)
            {
                AddMenuItem(cmEnable, sCur + sMenuSpaceSc, "C", true, false,
                    oNud.Enabled).Tag = oNud;
            }
            AddMenuItem(cmEnable, "他の値に設定",
                "R", false, true, oNud.Enabled).Tag = oNud;
            return cmEnable;
        }
        #endregion AddMenuNud
        #endregion AddMenu...

        #region cxName CheckedChanged
        /// <summary>
        /// Pushes the summary box's state down to all three sub-boxes, and bDisable stops their
        /// change events from recomputing the summary mid-update. Checked is also true for
        /// Indeterminate, so that state checks all three.
        /// </summary>
        private void cxFileName_CheckedChanged(object sender, EventArgs e)
        {
            if (bDisable) { return; }
            bDisable = true;
            bool b = cxFileName.Checked;
            cxFileCreate.Checked = b;
            cxFileDelete.Checked = b;
            cxFileRename.Checked = b;
            bDisable = false;
            WatchConfigChanged();
        }

        /// <summary>
        /// Works the same way for the folder boxes.
        /// </summary>
        private void cxDirectoryName_CheckedChanged(object sender, EventArgs e)
        {
            if (bDisable) { return; }
            bDisable = true;
            bool b = cxDirectoryName.Checked;
            cxDirCreate.Checked = b;
            cxDirDelete.Checked = b;
            cxDirRename.Checked = b;
            bDisable = false;
            WatchConfigChanged();
        }
        #endregion cxName CheckedChanged

        #region tmMailDelay_Tick
        /// <summary>
        /// The timer fires once per delay. Mail is sent only if the latest log time is before the
        /// detection time plus nMailDelay ms. With a 2000 ms delay, a latest log at detection+1500
        /// ms sends, and one at detection+2500 ms does not. bMailWaiting is cleared under mtMail
        /// before SendMail runs.
        /// </summary>
        private void tmMailDelay_Tick(object sender, EventArgs e)
        {
            tmMailDelay.Stop();
            if (dtLogLatest < oMailStgs.dtDetect.AddMilliseconds(nMailDelay))
            {
                mtMail.WaitOne();
                bMailWaiting = false;
                SendMail();
                mtMail.ReleaseMutex();
            }
        }
        #endregion tmMailDelay_Tick

        #region cxRunCmd_CheckedChanged
        private void cxSendMail_Click(object sender, EventArgs e)
        {
            ChangeCxSendMailChecked();
        }

        private void cxRunCmd_Click(object sender, EventArgs e)
        {
            ChangeCxRunCmdChecked();
        }

        /// <summary>
        /// The new state is the opposite of the current Checked value. It is assigned only at the
        /// end, after the checks pass, and every early return leaves the box as it was.
        /// </summary>
        private void ChangeCxRunCmdChecked()
        {
            bool bChecked = cxRunCmd.Checked;
            bool b = false;

            if (bChecked)
            {
                // Turning the action off stops the inhibit timer, so that timer's tick will not
                // refresh the tooltip later.
                tmCmdInhibit.Stop();
            }
            else
            {
                TabPage oPage; 
                Control oCtl;
                string sMess;
                // Turning the action on while watching requires bCheckAndPrepareRunCmd to pass. On
                // failure it may return a tab to show, a control to focus and a message, and the
                // box stays unchecked. When not watching, no check is made.
                if (bWatching && !bCheckAndPrepareRunCmd(out oPage, out oCtl, out sMess))
                {
                    // A minimized form is shown first, so the tab switch and the focus change are
                    // visible.
                    if (WindowState== FormWindowState.Minimized)
                    {
                        if (oPage != null || oCtl != null)
                        {
                            // フォームを表示しない動作のときに、
                            // 画面を表示したい
                            ShowFrWatchFile();
                        }
                    }
                    if (oPage != null)
                    {
                        // ページを表示したい
                        if (!cxMain.Checked)
                        {
                            cxMain.Checked = true;
                        }
                        if (taWatchFile.SelectedTab != oPage)
                        {
                            taWatchFile.SelectedTab = oPage;
                        }
                    }
                    if (sMess != null)
                    {
                        MsgBoxA.MBox(sMess);
                    }
                    if (oCtl != null)
                    {
                        oCtl.Focus();
                    }
                    return;
                }

                b = true;
            }
            cxRunCmd.Checked = b;
            // The on mark on the tab caption is updated only when bShowTabOnOff is set.
            if (bShowTabOnOff)
            {
                SetTabTextOn(pgAction1, b);
            }
            if (bCmdMailBt())
            {
                SetBtFile();
            }
            SetTooltipCmd();
        }

        /// <summary>
        /// Mirror of ChangeCxRunCmdChecked for the mail action, using bCheckAndPrepareMail,
        /// tmMailInhibit, pgAction2 and SetBtFolder.
        /// </summary>
        private void ChangeCxSendMailChecked()
        {
            bool bChecked = cxSendMail.Checked;
            bool b = false;

            if (bChecked)
            {
                tmMailInhibit.Stop();
            }
            else
            {
                TabPage oPage;
                Control oCtl;
                string sMess;
                if (bWatching && !bCheckAndPrepareMail(out oPage, out oCtl, out sMess))
                {
                    if (WindowState == FormWindowState.Minimized)
                    {
                        if (oPage != null || oCtl != null)
                        {
                            // フォームを表示しない動作のときに、
                            // 画面を表示したい
                            ShowFrWatchFile();
                        }
                    }
                    if (oPage != null)
                    {
                        // ページを表示したい
                        if (!cxMain.Checked)
                        {
                            cxMain.Checked = true;
                        }
                        if (taWatchFile.SelectedTab != oPage)
                        {
                            taWatchFile.SelectedTab = oPage;
                        }
                    }
                    if (sMess != null)
                    {
                        MsgBoxA.MBox(sMess);
                    }
                    if (oCtl != null)
                    {
                        oCtl.Focus();
                    }
                    return;
                }

                b = true;
            }
            cxSendMail.Checked = b;
            if (bShowTabOnOff)
            {
                SetTabTextOn(pgAction2, b);
            }
            if (bCmdMailBt())
            {
                SetBtFolder();
            }
            SetTooltipMail();
        }

        private void SetTabTextOnAll()
        {
            SetTabTextOn(pgAction1, cxRunCmd.Checked);
            SetTabTextOn(pgAction2, cxSendMail.Checked);
        }

        /// <summary>
        /// Adds, swaps or removes one leading mark char on the tab caption. The mark is cOnDebug
        /// when the page's debug flag is on and the debug menu is shown, and cOnMark otherwise.
        /// Only the first char is inspected, so a caption starting with either mark counts as
        /// marked: a caption T becomes mark+T, and turning off strips the mark again.
        /// </summary>
        private void SetTabTextOn(TabPage oPage, bool bOn)
        {
            char cOn = (((oPage == pgAction1 && bDebugCmd) ||
                (oPage == pgAction2 && bDebugMail)) && !bHideDebugMenu ?
                cOnDebug : cOnMark);
            string t = oPage.Text;

            string sTabTextNew;
            // The caption must not be empty, because its first char is read.
            char cHead = t[0];
            if (bOn && bShowTabOnOff)
            {
                if (cHead == cOn) { return; }
                if (cHead == cOnMark || cHead == cOnDebug)
                {
                    sTabTextNew = cOn + t.Substring(1);
                }
                else
                {
                    sTabTextNew = cOn + t;
                }
            }
            else
            {
                if (cHead != cOnMark && cHead != cOnDebug) { return; }
                sTabTextNew = t.Substring(1);
            }
            oPage.Text = sTabTextNew;
            taWatchFile.ItemSize = oTabItemSize;
        }
        #endregion cxRunCmd_CheckedChanged SetTabTextOn

        #region tmCmdDelay_Tick
        /// <summary>
        /// Works as a one-shot: the timer stops before RunCommand, bCmdWaiting is cleared only
        /// after the command returns, and then the tooltip shows the new state.
        /// </summary>
        private void tmCmdDelay_Tick(object sender, EventArgs e)
        {
            tmCmdDelay.Stop();
            RunCommand();
            bCmdWaiting = false;
            SetTooltipCmd();
        }
        #endregion tmCmdDelay_Tick

        #region tmCmdInhibit_Tick
        /// <summary>
        /// Shared tick for both inhibit timers. The sender tells which timer fired; it is stopped
        /// after one tick, and the matching action tooltip is refreshed.
        /// </summary>
        private void tmInhibit_Tick(object sender, EventArgs e)
        {
            System.Windows.Forms.Timer oTimer = (System.Windows.Forms.Timer)sender;
            oTimer.Stop();
            if (oTimer == tmCmdInhibit)
            {
                SetTooltipCmd();
                return;
            }
            if (oTimer == tmMailInhibit)
            {
                SetTooltipMail();
            }
        }
        #endregion tmCmdInhibit_Tick

        #region cxPlaySound_CheckedChanged
        /// <summary>
        /// The on/off state is kept in sPlaySound itself: a leading '!' marks it off while keeping
        /// the sound name, and an empty name falls back to saSound[0]. For example, a.wav switched
        /// off becomes !a.wav, and switched on again becomes a.wav.
        /// </summary>
        private void cxPlaySound_CheckedChanged(object sender, EventArgs e)
        {
            if (bDisable) { return; }
            bPlaySound = false;
            bool bOn = cxPlaySound.Checked;
            string s = sPlaySound == "" ? saSound[0] :
                (sPlaySound[0] == '!' ? sPlaySound.Substring(1) : sPlaySound);
            sPlaySound = bOn ? s : ('!' + s);
            // When the sound is switched on and bSoundAck is set, the chosen sound is played once.
            if (bOn && bSoundAck)
            {
                this.PlaySound(sPlaySound, false);
            }
        }
        #endregion cxPlaySound_CheckedChanged PlaySound PlayNotifySound

        #region tbName_Leave
        private void tbName_Leave(object sender, EventArgs e)
        {
            HideTooltipRegex();
        }

        /// <summary>
        /// dtTooltipRegex is compared with now. While it is still in the future, the regex tip is
        /// hidden and the time is reset to MinValue, so the check fails until the time is set
        /// again. ttGeneral is also deactivated when bTipGeneral is off.
        /// </summary>
        private void HideTooltipRegex()
        {
            if (dtTooltipRegex > DateTime.Now)
            {
                ttGeneral.Hide(laName);
                dtTooltipRegex = DateTime.MinValue;
            }
            if (!bTipGeneral)
            {
                ttGeneral.Active = false;
            }
        }
        #endregion tbName_Leave

        #region tmPlaySound_Tick
        /// <summary>
        /// One-shot: after one interval the timer stops and clears bPlaySound.
        /// </summary>
        private void tmPlaySound_Tick(object sender, EventArgs e)
        {
            tmPlaySound.Stop();
            bPlaySound = false;
        }
        #endregion tmPlaySound_Tick

        #region SetLogValue
        // 日時を指定の書式で文字列にする
        private string sDateString(DateTime dtDate, string sFormat)
        {
            // A format containing "gy" is formatted with oCulInfoJa as the provider. Any other
            // format passes null, which uses the current culture.
            return dtDate.ToString(sFormat,
                (sFormat.IndexOf("gy") < 0 ? null : oCulInfoJa));
        }

        /// <summary>
        /// saLogValue starts with blocks of saLogFormat.Length values. Block 0 is the program
        /// start, block 1 is the watch start (or now when not watching), and block 2 is now. With 3
        /// formats these are indexes 0-2, 3-5 and 6-8. Block 0 is written only when bStart is true.
        /// </summary>
        private void SetLogValue(bool bStart = false)
        {
            if (bStart)
            {
                SetLogValue(Program.dtStart, 0);
                return;
            }
            DateTime dtNow = DateTime.Now;
            SetLogValue(bWatching ? dtWatchStart : dtNow, 1);
            SetLogValue(dtNow, 2);
        }
        /// <summary>
        /// Writes block n, overwriting the same slots on each call.
        /// </summary>
        private void SetLogValue(DateTime dt, int n)
        {
            int cn = saLogFormat.Length;
            int m = cn * n;
            for (int i = 0; i < cn; i++)
            {
                saLogValue[m++] = sDateString(dt, saLogFormat[i]);
            }
        }
        #endregion SetLogValue

        #region InitValAndLogVal
        /// <summary>
        /// Fills the values that do not change while running: process id, app name, host name,
        /// machine name, first IPv4 and IPv6 address, and user name. They go into the command, mail
        /// and log arrays, with "unknown" for any value that could not be read. It then builds the
        /// key names and fills log block 0.
        /// </summary>
        private void InitValAndLogVal()
        {
            string sApp = sMyName;
            string sHE, sMN, sIp4, sIp6;
            sHE = null; sMN = null; sIp4 = null; sIp6 = null;
            string sUN;
            string sPid = GetCurrentProcessId().ToString();
            // Each lookup may throw. A failure leaves its value null, which is written as
            // "unknown" below.
            try { sHE = Dns.GetHostName(); }
            catch { }
            try { sMN = Environment.MachineName; }
            catch { }
            if (sHE != null)
            {
                try
                {
                    // Takes the first address of each family, in the order DNS returns them, and
                    // stops once both are found. Addresses of other families are skipped.
                    IPAddress[] oaAdrs = Dns.GetHostAddresses(sHE);
                    bool bEnd = false;
                    foreach (IPAddress oAdrs in oaAdrs)
                    {
                        switch (oAdrs.AddressFamily)
                        {
                            case AddressFamily.InterNetwork:
                                if (sIp4 == null) { sIp4 = sAddressString(oAdrs); }
                                bEnd = (sIp4 != null && sIp6 != null);
                                break;
                            case AddressFamily.InterNetworkV6:
                                if (sIp6 == null) { sIp6 = sAddressString(oAdrs); }
                                bEnd = (sIp4 != null && sIp6 != null);
                                break;
                        }
                        if (bEnd) { break; }
                    }
                }
                catch { }
            }
            // ユーザー名
            sUN = Environment.UserName;

            const string sUnknown = "unknown";
            // Key names come from the EValue names by index, so entry i of saKey, saValCmd and
            // saValMail lines up with EValue value i.
            int cnVal = saKeyTip.Length;
            saKey = new string[cnVal];
            for (int i = 0; i < cnVal; i++)
            {
                saKey[i] = ((EValue)i).ToString();
            }
            saValMail = new string[cnVal];
            saValCmd = new string[cnVal];
            // saLogValue is sized by saLogKey: the date blocks come first, and the last cnVal
            // slots follow EValue order. For example, with 10 EValue entries, PID at 3 and 40 log
            // slots, the fixed values start at 40 - 10 + 3 = 33.
            saLogValue = new string[saLogKey.Length];

            string[][] saaTgt = new string[][] { saValCmd, saValMail, saLogValue };
            foreach (string[] saVal in saaTgt)
            {
                // The fixed values go at EValue.PID in the action arrays. In saLogValue they are
                // moved to its tail, past the date blocks.
                int nc = (saVal == saLogValue ? saLogValue.Length - cnVal + (int)EValue.PID : (int)EValue.PID);
                // Writes seven consecutive slots starting at PID, so the EValue entries from PID
                // onward must follow this order.
                saVal[nc++] = sPid;
                saVal[nc++] = sApp != null ? sApp : sUnknown;
                saVal[nc++] = sHE != null ? sHE : sUnknown;
                saVal[nc++] = sMN != null ? sMN : sUnknown;
                saVal[nc++] = sIp4 != null ? sIp4 : sUnknown;
                saVal[nc++] = sIp6 != null ? sIp6 : sUnknown;
                saVal[nc++] = sUN != null ? sUN : sUnknown;
            }

            // 抽出しない項目のリスト、ログファイル名は入れない
            naDeselectList = new int[cnVal - 1];
            // naDeselectList holds every EValue index except List, in ascending order, cnVal - 1
            // entries in all. It is filled exactly only when List is below cnVal.
            for (int i = 0, ic = 0; i < cnVal; i++)
            {
                if (i != (int)EValue.List) { naDeselectList[ic++] = i; }
            }

            SetLogValue(true);
        }
        #endregion InitValAndLogVal

        #region sAddressString
        // IPアドレスを区切りなしの16進文字列にする

        private string sAddressString(IPAddress oAdrs)
        {
            // The bytes are joined as two-digit upper-case hex with the dashes removed. Bytes 1,
            // 2, 3 and 4 give 01020304, and an IPv6 address gives 32 digits.
            byte[] baAd = oAdrs.GetAddressBytes();
            if (baAd.Length == 0) { return null; }
            return BitConverter.ToString(baAd).Replace("-", "");
        }
        #endregion sAddressString

        #region bMatchRegex
        // 名前が抽出の正規表現にマッチし、除外の正規表現にマッチしないか
        // 確認する

        private bool bMatchRegex(string sName)
        {
            // With regex off, every name passes and the counters are left untouched.
            if (!bRegex) { return true; }
            // A null name is counted in nRegexNull and logged with its caller only in the
            // development environment, then matched as an empty string.
            if (sName == null)
            {
                nRegexNull++;
                if (Program.bDevEnv)
                {
                    string sCaller = new StackFrame(1, false).GetMethod().ToString();
                    LogError("bMatchRegex(): sName が null。呼び出し元: " + sCaller);
                }
                sName = "";
            }

            bool bMatch, bDesl;
            bDesl = false;
            // No extract pattern means everything matches. The deselect pattern is tested only on
            // names that matched.
            bMatch = (oPattern == null || oPattern.IsMatch(sName));
            if (bMatch && oDeselect != null)
            {
                bDesl = oDeselect.IsMatch(sName);
            }

            // 処理カウント数を増やす
            lock (oForLock)
            {
                // All three counters change inside the lock. Each call adds one to nRegexDetect, a
                // match adds one to nRegexMatch, and an excluded match also adds one to
                // nRegexDeselect, so nRegexMatch - nRegexDeselect is the number passed.
                nRegexDetect++;
                if (!bMatch) { return false; }
                nRegexMatch++;
                if (!bDesl) { return true; }
                nRegexDeselect++;
                return false;
            }
        }
        #endregion bMatchRegex

        #region bReadNameInput
        // 名前の入力を読み取り、正しいかどうかを答える
        // bReg = 正規表現である
        // sIn は入力された内容(null ならテキストボックスの内容)
        // sPat, sDe, sCo はそれぞれ抽出、除外、コメント
        // 正規表現でないときは [名前]、[コメント] という扱い
        // sEr はエラーメッセージ
        private bool bReadNameInput(bool bReg, ref string sIn,
            out string sPat, out string sDe, out string sCo, out string sEr)
        {
            // A null sIn is replaced by the text box content, and the caller gets that text back
            // through ref.
            if (sIn == null)
            {
                sIn = tbName.Text;
            }
            sPat = null;
            sDe = null;
            sCo = null;
            // At most 3 parts (2 for a plain name), so any later delimiters stay inside the comment.
            string[] aName = sIn.Split(new char[] { cDelimiterName }, bReg ? 3 : 2);
            if (!bReg)
            {
                // 正規表現なし

                bool bOk = !bInvalidFileName(aName[0], true);
                // Plain names may keep the '?' and '*' wildcards but no other invalid file-name
                // chars. For example, a*.txt, then the delimiter, then memo gives the pattern
                // a*.txt and the comment memo.
                sEr = bOk ? null : "監視する名前に不正な文字が含まれています。";
                sPat = bOk ? aName[0] : null;
                if (aName.Length >= 2)
                {
                    // An empty comment becomes null, so comparisons with sComment treat an empty
                    // comment and no comment alike.
                    sCo = (aName[1] == "" ? null : aName[1]);
                }
                return bOk;
            }
            // 正規表現が使用される
            if (!bReadPatternDeselect(aName[0], out sEr))
            {
                sEr = "正規表現での対象指定に誤りがあります。\r\n" + sEr;
                return false;
            }
            // An empty extract part is valid and becomes null, which bMatchRegex reads as match
            // everything. For regex input the three parts are extract, deselect and comment.
            sPat = (aName[0] != "" ? aName[0] : null);
            if (aName.Length >= 2)
            {
                if (!bReadPatternDeselect(aName[1], out sEr))
                {
                    sEr = "正規表現での対象除外指定に誤りがあります。\r\n" + sEr;
                    return false;
                }
                if (aName[1] != "")
                {
                    sDe = aName[1];
                }
            }
            if (aName.Length >= 3)
            {
                sCo = (aName[2] == "" ? null : aName[2]);
            }
            return true;
        }
        /// <summary>
        /// Tests a pattern by running it once on a fixed text with eRegexOpt. The message of any
        /// exception is returned in sError.
        /// </summary>
        private bool bReadPatternDeselect(string sPat, out string sError)
        {
            try
            {
                Regex.IsMatch("ABC", sPat, eRegexOpt);
            }
            catch (Exception e)
            {
                sError = e.Message;
                return false;
            }
            sError = null;
            return true;
        }
        #endregion bReadNameInput

        #region bInvalidFileName
        // ファイルに使用できない記号が含まれているかどうか調べる

        private bool bInvalidFileName(string sFile, bool bMeta)
        {
            // Returns true on the first invalid char found. With bMeta, '?' and '*' are allowed,
            // so wildcard names pass.
            char[] ac = Path.GetInvalidFileNameChars();
            foreach (char c in ac)
            {
                if (bMeta && (c == '?' || c == '*')) { continue; }
                if (sFile.IndexOf(c) >= 0) { return true; }
            }
            return false;
        }
        #endregion bInvalidFileName

        #region UpdateWatchHistory
        // 監視ファイルのあるフォルダを履歴に記した上で履歴を表示し直す

        private void UpdateWatchHistory()
        {
            // bDisable is set while the combo items and the selection change, so handlers that
            // check it do nothing. The previous value is put back at the end.
            bool bDisableOld = bDisable;
            bDisable = true;

            // 再度出てきたフォルダは履歴の一番上に移動させたいので
            // 既存の履歴を調べる
            if (cmPath.Items.Count > 0)
            {
                int i;
                // Stops at the first entry that either fails to parse or matches the current
                // setting. A match means the same regex mode, the same path ignoring case, the
                // same name, and the same config when bRestoreConfig is set; the name comparison
                // ignores case only for plain names. That one entry is removed, so the current
                // setting is not listed twice.
                for (i = 0; i < cmPath.Items.Count; i++)
                {
                    clHistory c = (clHistory)cmPath.Items[i];
                    string sIn, sPat, sDe, sCo, sErr;
                    sIn = c.sName;
                    if (!bReadNameInput(c.bRegex, ref sIn, out sPat, out sDe, out sCo, out sErr))
                    {
                        // 正常なパターンではない履歴は取り除く
                        break;
                    }

                    // 正規表現の使用、パス、名前、監視設定が同じ

                    if (c.bRegex == bRegex &&
                        string.Compare(c.sPath, sWatchPath, true) == 0 &&
                        string.Compare(sIn, sWatchName, !bRegex) == 0 &&
                        (!bRestoreConfig || c.sConfig == sWatchHex))
                    {
                        break; // match
                    }
                }
                if (i < cmPath.Items.Count)
                {
                    cmPath.Items.RemoveAt(i);
                }
            }

            // 今監視しているフォルダを一番上にする
            cmPath.Items.Insert(0, new clHistory(sWatchPath, bRegex, sWatchName,
                dtWatchStart, sWatchHex));
            cmPath.SelectedIndex = 0;
            int nCnt = cmPath.Items.Count;
            // Only one entry is dropped from the end, which keeps the count at nHistory as long as
            // it was at most nHistory before the insert.
            if (nCnt > nHistory)
            {
                cmPath.Items.RemoveAt(nCnt - 1);
            }

            bDisable = bDisableOld;
            // Browsing with the arrow keys in tbName_KeyDown restarts from the newest entry.
            nPathIndex = 0; // 履歴のカーソルを先頭にする
            sNameSave = null; // 編集値はまだ保存されていない
        }
        #endregion UpdateWatchHistory

        #region sWatchSetting
        // 現在監視処理をしている設定を答える
        // パス と 名前 と 設定値

        private string sWatchSetting()
        {
            return "<" + sWatchPath + "> " + laName.Text + " <" + sWatchName + "> " + sWatchHex;
        }
        #endregion sWatchSetting

        #region laName_DoubleClick
        private void laName_DoubleClick(object sender, EventArgs e)
        {
            // 監視中は正規表現の変更を認めない
            if (bWatching) { return; }

            // 今の表示 bRegex に対し逆に変更
            RegexSetting(!bRegex);
        }

        /// <summary>
        /// Applies a name edited while watching. The input must parse and differ from sWatchName,
        /// and for plain names only the comment may change. It then updates the compiled regexes,
        /// the Name value of active actions, the history and the log. The title is rebuilt in every
        /// case when it shows the name or the comment.
        /// </summary>
        private void ApplyNameChanged()
        {
            string sIn = null;
            string sPat, sDe, sCo, sErr;
            if (!bReadNameInput(bRegex, ref sIn, out sPat, out sDe, out sCo, out sErr))
            {
                MsgBoxA.MBox(sErr);
            }
            else if (sIn == sWatchName)
            {
                MsgBoxA.MBox("既に設定済み" + laName.Text + "と同じです。");
            }
            // 正規表現でない場合は変更できるのはコメントのみ
            else if (!bRegex && sPat != sPattern)
            {
                MsgBoxA.MBox("「" + laName.Text + "」の場合、監視中に変更できるのはコメントだけです。");
            }
            else
            {
                // 変更する
                bool bCmt = (sCo != sComment);
                // Logged as a target change only when the extract or deselect text changed, not
                // for a comment-only edit.
                bool bPatChanged = (sPat != sPattern || sDe != sDeselect);

                if (bRegex)
                {
                    sPattern = sPat;
                    sDeselect = sDe;
                    // Recompiled only in regex mode. In plain mode, sPattern was already checked
                    // equal above.
                    SetRegexPattern(); // コンパイル済みの正規表現
                }

                sWatchName = sIn;
                sComment = sCo;

                // 動作情報の値を更新
                if (cxRunCmd.Checked) { saValCmd[(int)EValue.Name] = sWatchName; }
                if (cxSendMail.Checked) { saValMail[(int)EValue.Name] = sWatchName; }

                UpdateWatchHistory();

                // The log label names a comment change when the comment differs; otherwise it uses
                // the regex or plain mark.
                string s = (bRegex ?
                    (bCmt ? "対象コメント" : csRegexMark) :
                    (bCmt ? "名前コメント" : csNotRegexMark)
                    );
                LogInfo(s + "変更 <" + sWatchName + ">");

                if (bPatChanged)
                {
                    // 文字列が異なるときだけ
                    if (bLogFile)
                    {
                        WriteLogSummary("対象変更\t" + sWatchName, false);
                    }
                }
            }

            if ((eTitleText & (ETitle.Name | ETitle.Comment)) != 0)
            {
                this.Text = sTitleBarText(eTitleText);
            }
        }

        /// <summary>
        /// A null pattern gives a null Regex, which bMatchRegex reads as no filter. A pattern that
        /// does not parse throws here, so the text must first pass bReadNameInput.
        /// </summary>
        private void SetRegexPattern()
        {
            oPattern = (sPattern == null ? null :
                new Regex(sPattern, eRegexOpt));
            oDeselect = (sDeselect == null ? null :
                new Regex(sDeselect, eRegexOpt));
        }
        #endregion laName_DoubleClick ApplyNameChanged SetRegexPattern

        #region tbName_KeyDown
        private void tbName_KeyDown(object sender, KeyEventArgs e)
        {
            Keys eKey = e.KeyCode;
            bool bShift = (e.Modifiers == Keys.Shift);
            switch (eKey)
            {
                case Keys.Return:
                    // Enter applies the name only while watching and when bAllowSet is set.
                    if (bWatching && bAllowSet)
                    {
                        ApplyNameChanged();
                    }
                    // 音が鳴るので抑止する
                    e.SuppressKeyPress = true;
                    break;
                case Keys.Escape:
                    // Escape swaps between the watched name and the saved edit. From edited text
                    // it restores sWatchName and keeps the edit in sNameSave; pressed again, when
                    // the text equals sWatchName, it brings the edit back. Shift+Escape always
                    // restores sWatchName.
                    string sCrnt = tbName.Text;
                    tbName.Text = (!bShift && sCrnt == sWatchName && sNameSave != null ?
                        sNameSave : sWatchName);
                    sNameSave = sCrnt;
                    tbName.Select(tbName.Text.Length, 0);
                    e.SuppressKeyPress = true;
                    break;
                case Keys.Up:
                case Keys.Down:
                    int nCnt = cmPath.Items.Count;
                    if (nCnt == 0) { break; }
                    // Browsing cycles over nCnt history entries plus one extra slot at index nCnt
                    // for the saved edit. With 3 entries, Up from 0 goes to (0 - 1 + 4) % 4 = 3,
                    // and Down from 3 goes to 0.
                    int nLen = nCnt + 1;
                    int nAdd = (eKey == Keys.Up ? -1 : +1);
                    int nOri = nPathIndex;
                    sCrnt = tbName.Text;
                    // When the current text is exactly what the starting slot holds, leaving that
                    // slot does not overwrite sNameSave.
                    bool bIsSave = ((nOri == nCnt ? sNameSave :
                        ((clHistory)cmPath.Items[nOri]).sName) == sCrnt);
                    clHistory oHis = null;
                    while (true)
                    {
                        nPathIndex = (nPathIndex + nAdd + nLen) % nLen;
                        if (nPathIndex == nCnt)
                        {
                            // The edit slot is skipped when there is nothing saved. The loop still
                            // ends, because a lap back to nOri stops it below.
                            if (sNameSave == null) { continue; }
                            tbName.Text = sNameSave;
                            oHis = null;
                            break;
                        }
                        oHis = (clHistory)cmPath.Items[nPathIndex];
                        // Shiftで同条件のもの以外はスキップ
                        if (!bShift || (
                            oHis.sPath == sWatchPath &&
                            oHis.bRegex == bRegex &&
                            (!bRestoreConfig || oHis.sConfig == sWatchHex)
                            ))
                        {
                            // With Shift, browsing stops only on entries with the same path, the
                            // same regex mode and, when bRestoreConfig is set, the same config.
                            // Without Shift it takes the first entry reached.
                            break;
                        }
                        // A full lap back to the starting index without a hit leaves the text
                        // unchanged.
                        if (nPathIndex == nOri) { oHis = null; break; } // 同条件のものがない
                    }
                    if (oHis != null)
                    {
                        tbName.Text = oHis.sName;
                        if (!bIsSave)
                        {
                            // The typed text is kept in sNameSave, so the edit slot can return it
                            // later.
                            sNameSave = sCrnt;
                        }
                    }
                    tbName.Select(tbName.Text.Length, 0);
                    e.SuppressKeyPress = true;
                    break;
            }
        }
        #endregion tbName_KeyDown

        #region sRegexMatch (1) Regex 監視しているパターンのマッチチェック(開始停止メッセージ)
        // 正規表現抽出処理の内容

        private string sMatchRegex(string sHead = null)
        {
            // Builds the regex counts line. Extracted is added when it differs from detected or a
            // pattern is set; excluded and result are added when something was excluded or a
            // deselect pattern is set. For example, 200 detected, 50 extracted and 10 excluded
            // give 検出:200 抽出:50 (25.0 %) 除外:10 (20.0 %) 結果:40 (20.0 %).
            string sReg = sHead + "検出:" + nRegexDetect.ToString("#,0");
            if (nRegexMatch != nRegexDetect || sPattern != null)
            {
                sReg = sReg + " 抽出:" + sNumAndPar(nRegexMatch, nRegexDetect);
            }
            if (nRegexDeselect != 0 || sDeselect != null)
            {
                sReg = sReg + " 除外:" + sNumAndPar(nRegexDeselect, nRegexMatch) +
                    " 結果:" + sNumAndPar(nRegexMatch - nRegexDeselect, nRegexDetect);
            }
            return sReg;
        }

        private string sNumAndPar(int nNum, int nTotal)
        {
            // A bare count is shown when a percentage would add nothing, that is when the count is
            // zero or equals the total. This also avoids dividing by zero.
            if (nNum == 0 || nTotal == 0 || nNum == nTotal)
            {
                return nNum.ToString("#,0");
            }
            return string.Format("{0:#,0} ({1:#,0.0} %)",
                nNum, nNum * 100.0 / nTotal);
        }
        #endregion sRegexMatch sNumAndPar

        #region sNumAndTotalPar
        /// <summary>
        /// Follows the same rule but always shows the total: 3 of 4 gives 3/4 (75.0 %), and 4 of 4
        /// gives 4/4.
        /// </summary>
        private static string sNumAndTotalAndPar(int nNum, int nTotal)
        {
            if (nNum == 0 || nTotal == 0 || nNum == nTotal)
            {
                return nNum.ToString("#,0") + "/" + nTotal.ToString("#,0");
            }
            return string.Format("{0:#,0}/{1:#,0} ({2:#,0.0} %)",
                nNum, nTotal, nNum * 100.0 / nTotal);
        }
        #endregion sNumAndTotalPar

        #region LogRegexSummary
        private void LogRegexSummary(bool bResult)
        {
            // Writes tab-separated counts: detected, extracted, excluded, and the result
            // (extracted minus excluded). bResult picks between the result label and the status
            // label.
            WriteLogSummary("対象抽出" + (bResult ? "結果" : "状況") + '\t'
                + nRegexDetect + '\t'
                + nRegexMatch + '\t'
                + nRegexDeselect + '\t'
                + (nRegexMatch - nRegexDeselect), false);
        }
        #endregion LogRegexSummary (1) LogInfo LogError LogWarning


        #region frWatchFile_Deactivate
        private void frWatchFile_Deactivate(object sender, EventArgs e)
        {
            HideTooltipRegex();
        }
        #endregion frWatchFile_Deactivate

        #region SetIcon
        #region tmIcon_Tick
        private void tmIcon_Tick(object sender, EventArgs e)
        {
            ClearIconDetected();
        }
        #endregion tmIcon_Tick

        #region ClearIconDetected
        /// <summary>
        /// The timer is stopped first, so the detected icon is cleared once. The icon goes back to
        /// Watching only while the saved state is still Detected, so a state set in between is
        /// kept.
        /// </summary>
        private void ClearIconDetected()
        {
            tmIcon.Stop();

            // 強制的に変更した場合は、この設定は戻さない
            if (eStateSave != EIcon.Detected) { return; }
            SetIcon(EIcon.Watching, false, null);
        }
        #endregion ClearIconDetected
        #endregion SetIcon
        #endregion
    }
}
