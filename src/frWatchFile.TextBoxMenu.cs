/*
 * Builds the right-click menus for the form's text boxes, combo box and log views on each opening,
 * choosing items by which control the menu opened on and by the current watch, regex, log and
 * error-display settings. TextBoxMenuOpening fills the menu and hooks submenu handlers, and those
 * handlers later change the same form fields it read when it checked and enabled the items. Menu
 * items carry their payload in Tag: a control, a delimiter char, a height int, a log key string or
 * a bool that picks variables versus environment variables. Because the menu is rebuilt each time,
 * every change a handler makes shows up on the next opening.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Library;

namespace WatchFile
{
public partial class frWatchFile : Form
{
#region イベント処理

private void TextBoxMenuOpening(ContextMenuStrip oMenu, CancelEventArgs e, Control oControl) {
	bool bDeselect, bCopy, bCopyAll, bEditable;
	string sAllText, sSelectedText;
	// If the control has no usable selection state, the menu is cancelled and not shown at all.
	if( !bGetControlSelection(oControl, out bCopy, out bCopyAll, out sSelectedText, false,
		out sAllText, out bEditable) )
	{
		e.Cancel = true;
		return;
	}
	string sClipboard = "";
	// A clipboard read that throws leaves sClipboard empty, which later turns off both paste items
	// through bPaste.
	try {  sClipboard = Clipboard.GetText();  }
	catch(Exception cEx) {
		if( nReportLevel != 0 )  ProgramError("TextBoxMenuOpening() Clipboard.GetText(): " + cEx.Message);
	}

	// Old items are disposed before anything is added, and the menu records which control it was
	// built for.
	DisposeMenuItemsIf(oMenu);
	oMenu.Tag = oControl;
	bool bEnabled = oControl.Enabled;
	ToolStripMenuItem oMi;

	if( oControl == cmPath ) {
		if( bCmdMailBt() )  AddMenuItem(oMenu, "フォルダを選択する", "F", false, false, bEnabled);

		AddMenuItem(oMenu, "監視設定も呼び出す", "W", bRestoreConfig, false, bEnabled);

		int nHistIndex = cmPath.SelectedIndex;
		// Clearing a single history entry needs an entry that is selected, so index -1 disables
		// it.
		bDeselect = bEnabled && nHistIndex >= 0;
		oMi = AddMenuItem(oMenu, "監視履歴を消去する", "H", false, false, bDeselect);
		if( bTipMenuInfo && bDeselect ) {
			clHistory cHistory = (clHistory)cmPath.Items[nHistIndex];
			// Example: the third of five entries, dated this year, gives "履歴3/5: 3/14 09:30 "
			// followed by its config; an earlier year uses the full yyyy/MM/dd form.
			StringBuilder oTip = new StringBuilder("履歴").Append(nHistIndex+1).Append('/')
				.Append(cmPath.Items.Count).Append(": ")
				.Append( cHistory.dtDate.ToString(cHistory.dtDate.Year == DateTime.Now.Year ?
					"M/d HH:mm" : "yyyy/MM/dd HH:mm") ).Append(' ')
				.Append(cHistory.sConfig);
			// The history's name and regex mark are added only when they differ from what the name
			// box holds now.
			if( tbName.Text != cHistory.sName || bRegex != cHistory.bRegex ) {
				oTip.Append("\r\n").Append(cHistory.bRegex ? csRegexMark : csNotRegexMark)
					.Append(' ').Append(cHistory.sName);
			}
			oMi.ToolTipText = oTip.ToString();
		}
		AddMenuItem(oMenu, "監視履歴を全て消去する", "S", false, false, bEnabled && cmPath.Items.Count > 0);
	}
	if( oControl == tbName ) {
		if( bCmdMailBt() )  AddMenuItem(oMenu, "ファイルを選択する", "F", false, false, bEnabled && !bWatching);

		bool bSwitchable = !bWatching;
		oMi = AddMenuItem(oMenu, "正規表現で対象を指定する", "G", bRegex, false, bSwitchable);
		if( bTipMenuGeneral & bSwitchable && !bRegex ) {
			oMi.ToolTipText = "有効にするとメニュー項目も増えます。";
		}
		if( bRegex ) {
			// ShowTipRegex sets dtTooltipRegex ten minutes ahead, so the memo item shows as
			// checked until that time passes.
			bool bTipRecall = dtTooltipRegex > DateTime.Now;
			bDeselect = bEnabled && bRegex;
			oMi = AddMenuItem(oMenu, "正規表現メモを表示する", "S", bTipRecall, false, bDeselect);
			if( bTipMenuGeneral && !bTipRecall ) {
				oMi.ToolTipText = "[Tab] 入力などフォーカスが外れるまで\r\n最長 10 分間表示します。";
			}
		}
		// From here bDeselect means "the apply item is enabled", and sApplyTip explains why or why
		// not.
		bDeselect = bEnabled && bAllowSet && bWatching;  // 以下 bDeselect
		string sApplyTip = null;
		if( bDeselect ) {
			string sNewName = null, sNewPattern, sNewDeselect, sNewComment;
			bDeselect = bReadNameInput(bRegex, ref sNewName, out sNewPattern, out sNewDeselect,
				out sNewComment, out sApplyTip);
			if( bDeselect ) {
				// An unchanged name has nothing to apply, and outside regex mode a changed pattern
				// is refused while watching, so only the comment part may change.
				if( sNewName == sWatchName ) {
					sApplyTip = "既に設定済み" + (bRegex ? csRegexMark : csNotRegexMark) + "と同じです。";
					bDeselect = false;
				}
				else if( !bRegex && sNewPattern != sPattern ) {
					sApplyTip = "「" + laName.Text + "」の場合、監視中に変更できるのはコメントだけです。";
					bDeselect = false;
				}
				else  sApplyTip = "[Enter] 入力でも適用します。"
					+ "\r\n([Escape] で元に戻し、[↓][↑] では履歴を呼び出します。)"
					+ "\r\n(注意) サマリの値はリセットしません。";
			}
		}
		// The apply item exists only while watching with changes allowed; in other cases it is
		// left out, not greyed.
		if( bWatching && bAllowSet ) {
			oMi = AddMenuItem(oMenu, (bRegex ? csRegexMark : "名前のコメント") + "変更を適用する", "L", false, false, bDeselect);
			if( bTipMenuGeneral )  oMi.ToolTipText = sApplyTip;
		}

		if( bRegex ) {
			// A negative nRegexMatch means no regex match count exists yet, so recording the
			// extraction state is disabled.
			bool bMatchRegex = nRegexMatch >= 0;
			oMi = AddMenuItem(oMenu, "対象抽出状況を記録する", "K", false, false, bMatchRegex);

			if( bTipMenuGeneral || bTipMenuInfo && bMatchRegex )  oMi.ToolTipText =
				bMatchRegex
				? sMatchRegex(bTipMenuGeneral ? "記録に変化検出数や抽出数を記入します。\r\n" : null)
				: "まだ対象指定で監視をしていません。";
		}

		// The first sub-item has no Tag, which DelimiterItemClicked treats as "insert"; the char
		// items after the separator carry their char in Tag.
		ToolStripMenuItem oMiDelimiter = AddMenuItem(oMenu, "区切り文字", "M", false, false, bEnabled);
		oMiDelimiter.DropDownItemClicked += DelimiterItemClicked;
		oMi = AddMenuItem(oMiDelimiter, "記入する", "W", false, false, bEnabled);
		if( bTipMenuGeneral && bDeselect ) {
			oMi.ToolTipText = "設定されている文字をテキスト\r\nボックスに記入します。"
				+ (Program.bDevEnv ? "\r\nShift で全文字記入。" : null);
		}
		oMiDelimiter.DropDownItems.Add(new ToolStripSeparator());
		// One item for each character in csDelimiterName; the one equal to cDelimiterName is
		// checked.
		for( int cnt = 0; cnt < csDelimiterName.Length; ++cnt ) {
			char cMark = csDelimiterName[cnt];
			oMi = AddMenuItem(oMiDelimiter, cMark.ToString(), sSck(cnt), cMark == cDelimiterName, false, bEnabled);
			oMi.Tag = cMark;
		}
		if( bShowAllowMenu ) {
			oMi = AddMenuItem(oMenu, "監視中の設定変更を許容する", "N", bAllowSet, false, true);
			if( bTipMenuGeneral ) {
				oMi.ToolTipText = "この設定は外部コマンド、メールと共通です。"
					+ (Program.bDevEnv ? "\r\nDebug: それに正規表現の設定" : null);
			}
		}
	}
	else if( oControl == rtLog || oControl == rtError ) {

		if( ePathMenu != EPathMenu.None )
			AddMenuDetectedPath(oMenu, (RichTextBox)oControl);

		if( oControl == rtLog ) {
			AddMenuLogSeparate(oMenu, null, "B");
		}

		// Maps the three display modes onto a tri-state check: Hide is unchecked, Auto
		// indeterminate, Show checked.
		CheckState cs = eRtError == ERtError.Hide ? CheckState.Unchecked :
			eRtError == ERtError.Auto ? CheckState.Indeterminate : CheckState.Checked;
		ToolStripMenuItem oMiHeader = AddMenuItem(oMenu, null, "エラー表示", "V", cs, false, true);
		oMiHeader.DropDownItemClicked += RtErrorItemClicked;
		// The heights -999 (one log line) and -1000 (log hidden) turn off the mode and height
		// items.
		bool bSection = nRtErrorHeight > -999;
		AddMenuItem(oMiHeader, "表示しない", "H", eRtError == ERtError.Hide, false, bSection);
		AddMenuItem(oMiHeader, "自動", "A", eRtError == ERtError.Auto, false, bSection);
		AddMenuItem(oMiHeader, "表示する", "S", eRtError == ERtError.Show, false, bSection);
		bDeselect = eRtError != ERtError.Hide;
		oMi = AddMenuItem(oMiHeader, "情報も表示する", "I", bErrorAndInfo, true, bDeselect);
		if( bTipMenuGeneral )  oMi.ToolTipText = "エラーに加えて情報も表示します。";
		AddMenuSound(oMiHeader, ESoundMenu.ErrorInfo, sErrorSound, true);
		AddMenuItem(oMiHeader, "監視開始時に消去する", "E", bErrorClearStart, false, bDeselect);
		AddMenuItem(oMiHeader, "[表示消去]で消去する", "C", bErrorClearBt, false, bDeselect);

		ToolStripMenuItem oMiHeader2;  int[] nHeight;
		// Positive heights are line counts; -250, -500 and -750 are percentages scaled by ten;
		// -999 and -1000 are the special values named below.
		if( bHeightSubMenu ) {  // サブメニューのメニューヘッダを挿入。
			oMiHeader2 = AddMenuItem(oMiHeader, "表示の高さ", "E", false, false, true);
			oMiHeader2.DropDownItemClicked += RtErrorItemClicked;
			nHeight = new int[]{1, 2, 3, 4, 5, -250, -500, -750, -999, -1000};
		} else {
			oMiHeader2 = oMiHeader;
			nHeight = new int[]{1, 2, 3, -250, -500, -750, -999, -1000};
			oMiHeader2.DropDownItems.Add(new ToolStripSeparator());
		}

		string sMi;  int nSck = 0;
		foreach( int nNumber in nHeight ) {
			// Example: -750 gives (-(-750))/10 = 75, so the label is "75 %"; 3 gives "3 行".
			if( nNumber > 0 )  sMi = nNumber.ToString() + " 行";
			else if( nNumber == -999 )  sMi = "記録 1 行";
			else if( nNumber == -1000 )  sMi = "記録非表示";
			else sMi = (-nNumber / 10).ToString() + " %";
			oMi = AddMenuItem(oMiHeader2, sMi, sSck(nSck++), nRtErrorHeight == nNumber, false, bSection);
			// RtErrorItemClicked reads this int Tag as the new nRtErrorHeight.
			oMi.Tag = nNumber;
		}
		ToolStripMenuItem oMiErrorIcon = AddMenuItem(oMiHeader, "エラーアイコン", "N", bErrorIcon, true, true);
		oMiErrorIcon.DropDownItemClicked += ErrorIconItemClicked;
		AddMenuErrorIcon(oMiErrorIcon, "表示する", "S");
		AddMenuClearIconError(null, oMiErrorIcon, "エラーを解除する", "C");
		AddMenuErrorIconClearTime(oMiErrorIcon, "時間経過で解除", "T");

		if( oControl == rtLog ) {
			if( bLogStopUse )  AddMenuLogStop(oMenu, null, false);
		}

		if( Program.bDevEnv && !bHideDebugMenu ) {
			AddMenuItem(oMenu, "記録を編集可能にする", "D",
				!rtLog.ReadOnly, false, true).ToolTipText = "bDevEnv専用Menu";
		}
	}
	if( oControl == tbLogFile ) {
		AddMenuLogFile(oMenu, null, false, true, false);

		ToolStripMenuItem oMiHeader = AddMenuItem(oMenu, "日付などの変数記入", "W", false, true, bEnabled);
		oMiHeader.DropDownItemClicked += LogValueItemClicked;
		((ToolStripDropDownMenu)oMiHeader.DropDown).ShowImageMargin = false;

		// Called before saLogKey and saLogValue are read for the labels below.
		SetLogValue(false);
		string[] sKind = new string[]{"S", "W", "L"};
		int nLogKey = 0;
		// nLogKey keeps counting across all three kinds, so the first 3 × saLogFormat.Length
		// entries of saLogKey belong to these submenus and the keys after them to the loop at 212.
		for( int nKind = 0; nKind < 3; ++nKind ) {
			ToolStripMenuItem oMiKind = AddMenuItem(oMiHeader, saLogValKind[nKind], sKind[nKind], false, false, bEnabled);
			oMiKind.DropDownItemClicked += LogValueItemClicked;
			((ToolStripDropDownMenu)oMiKind.DropDown).ShowImageMargin = false;

			for( int cnt = 0; cnt < saLogFormat.Length; ++cnt ) {
				string sKey = saLogKey[nLogKey];
				oMi = AddMenuItem(oMiKind, sKey + ": " + saLogValue[nLogKey++], sSck(cnt, true), false, false, bEnabled);
				oMi.Tag = sKey;
			}
		}
		// Keys in saKey beyond the first 26 get their own items; their tips are taken from the
		// last nKey entries of saLogValue.
		int nKey = saKey.Length - 26;
		for( int cnt = 0; cnt < nKey; ++cnt ) {
			string sKey = saKeyTip[26 + cnt] + " " + saLogKey[nLogKey];
			oMi = AddMenuItem(oMiHeader, sKey, saLogOtherSc[cnt], false, false, bEnabled);
			oMi.Tag = saLogKey[nLogKey++];
			if( bTipMenuInfo )  oMi.ToolTipText = saLogValue[saLogValue.Length - nKey + cnt];
		}
	}
	// Pasting needs clipboard text and an editable control; enabled state is checked again for
	// each item.
	bool bPaste = sClipboard != "" && bEditable;
	bool bCmdBox = oControl == tbRunCmd || oControl == tbRunArg;
	if( bCmdBox || oFmMail != null && (oControl == oFmMail.tbFrom || oControl == oFmMail.tbReplyTo
																	|| oControl == oFmMail.tbTo || oControl == oFmMail.tbSubject || oControl == oFmMail.rtBody) ) {
		TextBoxBase oTextBox = (TextBoxBase)oControl;

		// Variables can be inserted only into the command boxes, the mail subject and the mail
		// body; the From, Reply-To and To boxes get the item greyed out.
		bDeselect = bEnabled && !oTextBox.ReadOnly
			&& ( bCmdBox || oFmMail != null && oTextBox == oFmMail.tbSubject || oFmMail != null && oTextBox == oFmMail.rtBody );

		ToolStripMenuItem oMiHeader;
		oMiHeader = AddMenuItem(oMenu, "WatchFile 変数記入", "W", false, false, bDeselect);
		oMiHeader.DropDownItemClicked += VariableItemClicked;
		oMiHeader.Tag = true;
		int nCheckList = 0;
		// For the command boxes and the subject, only indices listed in naDeselectList stay
		// enabled; the list is walked in step with cnt, so it must be in ascending order.
		int[] nDeselectList = !bCmdBox && (oFmMail == null || oTextBox != oFmMail.tbSubject)
			? null : naDeselectList;
		for( int cnt = 0; cnt < saKey.Length; ++cnt ) {
			bool bEachEnabled = bDeselect;
			if( nDeselectList != null ) {
				if( cnt != nDeselectList[nCheckList] )  bEachEnabled = false;
				else  ++nCheckList;
			}
			oMi = AddMenuItem(oMiHeader, saKey[cnt], sSck(cnt), false, false, bEachEnabled);
			if( bTipMenuInfo )  oMi.ToolTipText = saKeyTip[cnt];
			oMi.Tag = oControl;
		}
		// The three format items mirror eVariable: unchecked inserts the variable only,
		// indeterminate inserts "name: variable", checked also adds the short description.
		AddMenuItem(oMiHeader, "変数のみ", "#",
			eVariable == CheckState.Unchecked, true, true);
		ToolStripMenuItem oVariableMini = AddMenuItem(oMiHeader,
			"変数名: 変数", "$", eVariable == CheckState.Indeterminate, false, true);
		if( bTipMenuGeneral && Program.bDevEnv )
			oVariableMini.ToolTipText = "DevEnv: Shift+ 選択ですべての変数記入";
		oVariableMini.Tag = oControl;
		 AddMenuItem(oMiHeader, "変数名: 簡易説明: 変数", "%",
			eVariable == CheckState.Checked, false, true);

		bDeselect = bEnabled && !oTextBox.ReadOnly;  // 以下 bDeselect、常に環境変数が挿入可、「値だけ」は独立にしている。

		oMiHeader = AddMenuItem(oMenu, "環境変数記入", "N", false, false, bDeselect);
		oMiHeader.DropDownItemClicked += VariableItemClicked;
		// VariableItemClicked reads this bool to tell environment variables (false) from WatchFile
		// variables (true).
		oMiHeader.Tag = false;  // to distinguish from 記入変数.
		int nCount = 0;
		foreach( KeyValuePair<string,string> cEnv in SortedEnv() ) {
			oMi = AddMenuItem(oMiHeader, cEnv.Key, sSck(nCount++), false, false, bDeselect);
			oMi.Tag = oControl;
			if( bTipMenuInfo ) {
				string sValue = cEnv.Value;
				// Long values are shortened to 76 chars plus " ...", so the tooltip is at most 80
				// chars.
				if( sValue.Length > 80 )  sValue = sValue.Substring(0, 76) + " ...";
				oMi.ToolTipText = sValue;
			}
		}

		AddMenuItem(oMiHeader, "変数のみ", "#",
			eEnvVar == CheckState.Unchecked, true, bDeselect);
		ToolStripMenuItem oEnvVarMini = AddMenuItem(oMiHeader,
			"変数名: 変数", "$", eEnvVar == CheckState.Indeterminate, false, bDeselect);
		if( bTipMenuGeneral && Program.bDevEnv )
			oEnvVarMini.ToolTipText = "DevEnv: Shift+ 選択ですべての変数記入";
		oEnvVarMini.Tag = oControl;
		AddMenuItem(oMiHeader, "現在の値", "%", eEnvVar == CheckState.Checked, false, bDeselect);
	}

	// The fifth flag is true only when items were added above, so the edit group is set apart from
	// them.
	AddMenuItem(oMenu, "切り取る", "T", false, oMenu.Items.Count != 0,
		bCopy && bEnabled && bEditable);
	AddMenuItem(oMenu, "コピーする", "C", false, false, bCopy);
	AddMenuItem(oMenu, csMenuCopyAll, "A", false, false, bCopyAll);
	AddMenuItem(oMenu, "貼り付ける", "P", false, false,
		bEditable && bPaste && bEnabled);
	AddMenuItem(oMenu, "消去後貼り付ける", "R", false, false,
		bEditable && bCopyAll && bPaste && bEnabled);

	// The log views can always be cleared, even when they are read-only.
	bool bClear = oControl == rtError || oControl == rtLog || bEditable && bEnabled;
	AddMenuItem(oMenu, "消去する", "E", false, false, bClear);

	AddMenuItem(oMenu, "コピーは書式を含める", "F", bWithFormat, false, oControl is RichTextBox);
}

/// <summary>
/// "表示する" toggles the error icon, and turning it off also clears any error icon that is showing.
/// </summary>
private void ErrorIconItemClicked(object sender, ToolStripItemClickedEventArgs e) {
	string sClicked = sMenuClicked(e);
	switch( sClicked ) {
		case "表示する":
			bErrorIcon = !bErrorIcon;
			if( !bErrorIcon )  ClearIconError();
			break;
		case "エラーを解除する":
			ClearIconError();
			break;
		case "時間経過で解除":
			break;
		default:
			if( Program.bDevEnv ) MsgBoxA.MBox("ErrorIconItemClicked(): Undefined: " + sClicked);
			break;
	}
}
/// <summary>
/// The timer is stopped and sErrorIcon reset first, so a new icon can be set whatever the outcome
/// below.
/// </summary>
private void ErrorIconTimeItemClicked(object sender, ToolStripItemClickedEventArgs e) {
	if( e.ClickedItem is ToolStripSeparator )  return;
	tmError.Stop();  sErrorIcon = null;  // 停止させるのと、次にアイコンを設定できるようにする。
	object oTag = e.ClickedItem.Tag;
	// An item with no Tag toggles automatic clearing; the other items hold a time in seconds as a
	// double, converted with cnMsecPerSec.
	if( oTag == null ) {
		bErrorIconAuto = !bErrorIconAuto;
	} else {
		nErrorIcon = (int)((double)oTag * cnMsecPerSec);
	}
	// The timer is rescheduled only while auto clearing is on and the error icon is the one
	// showing.
	if( !bErrorIconAuto || eStateCurrent != EIcon.Error )  return;

	// Example: icon set 20 s ago and a new 30 s limit gives 10000 ms left, so the timer fires
	// then; a limit already passed restores the saved icon at once.
	double dLeftMsec = (dtErrorIcon.AddMilliseconds(nErrorIcon) - DateTime.Now).TotalMilliseconds;
	if( dLeftMsec <= 0 ) {
		SetIcon(eStateSave, true);
		return;
	}
	tmError.Interval = (int)dLeftMsec;
	tmError.Start();
}

private void DelimiterItemClicked(object sender, ToolStripItemClickedEventArgs e) {
	object oTag = e.ClickedItem.Tag;
	// The Tag-less "記入する" item inserts the current delimiter at the caret, or every candidate
	// delimiter when Shift is held.
	if( oTag == null ) {
		tbName.SelectedText = Control.ModifierKeys == Keys.Shift ? csDelimiterName
															: cDelimiterName.ToString();
		return;
	}
	Char cOld = cDelimiterName;
	cDelimiterName = (char)oTag;
	if( cDelimiterName == cOld )  return;
	char[] cSeparator = new char[]{cOld};
	// Split with a count limit replaces only the first one (plain) or two (regex) old delimiters.
	// Example: "a;b;c" plain, ';' to '|', gives "a|b;c".
	int nTake = bRegex ? 3 : 2;
	string sNew = cDelimiterName.ToString();
	string[] sRename;
	sRename = tbName.Text.Split(cSeparator, nTake);
	tbName.Text = String.Join(sNew, sRename);
	sRename = sWatchName.Split(cSeparator, nTake);
	sWatchName = String.Join(sNew, sRename);
	// History names that lack the old delimiter split into one part and are left unchanged.
	foreach( clHistory cHistory in cmPath.Items ) {
		sRename = cHistory.sName.Split(cSeparator, nTake);
		if( sRename.Length >= 2 )  cHistory.sName = String.Join(sNew, sRename);
	}
	RegexSetting(bRegex);
	LogInfo("区切り文字変更\u3000" + cDelimiterName);
}

/// <summary>
/// The default 600000 ms equals ten minutes, matching the dtTooltipRegex deadline set at the end.
/// </summary>
private void ShowTipRegex(int nMsec = 600000) {  ttGeneral.Active = true;
	string sTip = sTooltipRegex + "\r\n\r\n"
		+ (bWatching ? "・ 監視時は、右クリック・メニューまたは、[Enter] で変更を適用します。\r\n": null)
		+ "・ [Escape] でキャンセル、[↓][↑] で全履歴、[Shift] 併用では有効な履歴を呼び出します。";
	ttGeneral.Show(sTip, laName, tbName.Left - laName.Left, tbName.Bottom - laName.Top, nMsec);
	tbName.Focus();
	dtTooltipRegex = DateTime.Now.AddMinutes(10);
}

private void LogValueItemClicked(object sender, ToolStripItemClickedEventArgs e) {
	// Header items have no string Tag and are ignored; a key K is inserted as "$K$".
	string sLogKey = e.ClickedItem.Tag as string;
	if( sLogKey == null )  return;
	tbLogFile.Focus();
	tbLogFile.SelectedText = "$" + sLogKey + "$";
}
#endregion

#region その他補助

/// <summary>
/// Checked always shows the file/folder pick items, indeterminate only while watching, unchecked
/// never.
/// </summary>
private bool bCmdMailBt() {  return eCmdMailBt == CheckState.Checked
			|| eCmdMailBt == CheckState.Indeterminate && bWatching;
}

/// <summary>
/// Sorting ignores case using the current culture, so the menu is alphabetical and a clicked label
/// finds its value through TryGetValue.
/// </summary>
private static SortedDictionary<string, string> SortedEnv() {
	IDictionary cEnv = Environment.GetEnvironmentVariables();
	SortedDictionary<string, string> cSortedEnv = new SortedDictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
	foreach (DictionaryEntry cOne in cEnv)
		cSortedEnv.Add(cOne.Key.ToString(), cOne.Value.ToString());
	return cSortedEnv;
}

private void VariableItemClicked(object sender, ToolStripItemClickedEventArgs e) {
	ToolStripMenuItem oMenuChange = (ToolStripMenuItem)sender;
	bool bVariable = (bool)oMenuChange.Tag;
	ContextMenuStrip cMenu = (ContextMenuStrip)oMenuChange.Owner;
	Char cEnvMark = bVariable ? '$' : '%';
	CheckState cs = bVariable ? eVariable : eEnvVar;
	string[] sKey = saKey;
	// For environment variables the key array is built from the same sorted dictionary, so it
	// lists keys in menu order.
	SortedDictionary<string, string> cSortedEnv = bVariable ? null : SortedEnv();
	if( !bVariable ) {
		sKey = new string[cSortedEnv.Count];
		int cnt = 0;
		foreach( string sKeyName in cSortedEnv.Keys ) {
			sKey[cnt++] = sKeyName;
		}
	}
	string sClicked = sMenuClicked(e);  string sInsert = null;
	Control oControl = e.ClickedItem.Tag as Control;
	switch( sClicked ) {
		// An empty clicked text is ignored.
		case "":
			return;
		// The format items only store the new format in eVariable or eEnvVar and insert nothing.
		case "変数のみ":  cs = CheckState.Unchecked;
			if( bVariable ) eVariable = cs;  else eEnvVar = cs;
			return;
		case "変数名: 変数":
			// With Shift, every key is inserted as a "name: $name$" line (or with % marks); the
			// trailing empty element makes the text end with a line break, so only the mail body
			// accepts it.
			if( (Control.ModifierKeys & Keys.Shift) != 0 ) {
				if( oFmMail == null || oControl != oFmMail.rtBody ) {
					cMenu.Close();
					MsgBoxA.MBox(oControl, "改行できないので、ここには全ての変数を記入できません。");
					return;
				}
				List<string> sLines = new List<string>();
				for( int cnt = 0; cnt < sKey.Length; ++cnt ) {
					sLines.Add(sKey[cnt] + ": " + cEnvMark + sKey[cnt] + cEnvMark);
				}
				sLines.Add("");
				sInsert = string.Join("\r\n", sLines.ToArray());
				break;
			}
			cs = CheckState.Indeterminate;  if( bVariable ) eVariable = cs;  else eEnvVar = cs;
			return;
		case "変数名: 簡易説明: 変数":  case "現在の値":  cs = CheckState.Checked;
			if( bVariable ) eVariable = cs;  else eEnvVar = cs;
			return;
		default:
			// Unchecked inserts "$KEY$" (or "%KEY%"), indeterminate "KEY: $KEY$", and checked
			// either the description form or, for environment variables, the actual value.
			switch( cs ) {
				case CheckState.Unchecked:  sInsert = cEnvMark + sClicked + cEnvMark;  break;
				case CheckState.Indeterminate:  sInsert = sClicked + ": " + cEnvMark + sClicked + cEnvMark;  break;
				default:
					if( bVariable ) {
						string sKeyName = null;
						// The description is looked up by position, relying on saKey and saKeyTip
						// sharing indices.
						for( int cnt = 0; cnt < saKeyTip.Length; ++cnt ) {
							if( sKey[cnt] == sClicked ) { sKeyName = saKeyTip[cnt];  break; }
						}
						sInsert = sClicked + ": " + sKeyName + ": " + cEnvMark + sClicked + cEnvMark;
					} else {
						if( !cSortedEnv.TryGetValue(sClicked, out sInsert) )  return;
						// Environment values that contain a line break are inserted only into the
						// mail body.
						if( oFmMail == null || oControl != oFmMail.rtBody ) {
							if( sInsert.IndexOf('\n') != -1 )  return;
						}
					}
					break;
			}
			break;
	}
	// The menu is closed and focus returned before the text goes in, so it lands in the control
	// the item was built for.
	cMenu.Close();  oControl.Focus();  ReplaceText(oControl, false, sInsert);
}

private void AddMenuLogFile(ContextMenuStrip oMenu, ToolStripMenuItem oMi, bool bMain,
															bool bOpen, bool bDetail) {
	// Items go straight into oMenu when no parent item is given, or into oMi's submenu otherwise;
	// in that case oMi.Tag keeps the owning menu.
	ContextMenuStrip cNull = oMi == null ? oMenu : null;
	if( oMi != null )  oMi.Tag = oMenu;

	// While logging, the active log path is used; otherwise the text box contents are parsed,
	// giving the main path and the S path.
	bool bActiveLogFile = bParseLogFilePath(bLogFile ? sLogFile : tbLogFile.Text,
																					out string sPath, out string sPathS);
	string sAppName = bActiveLogFile ? Program.AssociatedExecutable(Path.GetExtension(sPath)) : null;
	bool bNotepad = bUseNotepad || sAppName == null;
	// Tooltip prefix naming the app that will open the file: in Notepad mode the sOpenLog name if
	// set; in other cases the associated exe, left out when it is Notepad (compared
	// case-insensitively).
	string sApp = bNotepad
		? sOpenLog == null ? "" : Path.GetFileName(sOpenLog) + " "
		: string.Compare(sAppName, sPathNotepad, true) == 0 ? "" : Path.GetFileName(sAppName) + " ";
	// The open items' Tag is this flag char followed by the path, where 'N' marks Notepad mode.
	Char cNot =  bNotepad ? 'N' : ' ';

	bool bExistMain = File.Exists(sPath), bExistFull = File.Exists(sPathS);

	string sFileName = Path.GetFileName(sPath);  string sFileNameS = Path.GetFileName(sPathS);
	bool bTip = bActiveLogFile && bTipMenuInfo;

	ToolStripMenuItem oMiAdd;
	if( bMain ) {
		oMiAdd = AddMenuItem(cNull, oMi, cxLogFile.Text, "F", cxLogFile.Checked, false, cxLogFile.Enabled);
		if( !bLogFile && bActiveLogFile && bTipMenuInfo )
			oMiAdd.ToolTipText = sTipLogFile(bExistMain, bExistFull, sFileName, sFileNameS);
	}
	if( bOpen ) {
			bool bHas = bActiveLogFile && bExistMain;
			oMiAdd = AddMenuItem(cNull, oMi, "記録ファイルを開く", "O", false, false, bHas);
			oMiAdd.Tag = cNot + sPath;
			if( bTip )  oMiAdd.ToolTipText = bHas ? sApp + sFileName : sFileName;

			bHas = bActiveLogFile && bExistFull;
			oMiAdd = AddMenuItem(cNull, oMi, "記録ファイルSを開く", "S", false, false, bHas);
			oMiAdd.Tag = cNot + sPathS;
			if( bTip )  oMiAdd.ToolTipText = bHas ? sApp + sFileNameS : sFileNameS;

			bHas = bActiveLogFile && Directory.Exists(Path.GetDirectoryName(sPath));
			oMiAdd = AddMenuItem(cNull, oMi, "フォルダを開く", "J", false, false, bHas);
			oMiAdd.Tag = sPath;
			if( bTip )  oMiAdd.ToolTipText =Path.GetDirectoryName(sPath);
	}
	if( bDetail ) {
		bool bHas = bActiveLogFile;
		oMiAdd = AddMenuItem(cNull, oMi, "フルパスをコピーする", "Y", false, false, bHas);
		oMiAdd.Tag = sPath;
		if( bTip )  oMiAdd.ToolTipText = sPath;

		string sMi = sOpenLog == null ? "記録ファイルはメモ帳で開く" : "記録ファイルは指定アプリで開く";
		oMiAdd = AddMenuItem(cNull, oMi, sMi, "M", bUseNotepad, true, true);
		if( bTip && sOpenLog != null ) {
			string sOpenLogName = Path.GetFileName(sOpenLog);
			oMiAdd.ToolTipText = bTipMenuGeneral ? sOpenLogName + "\r\n解除すると関連付けられたアプリで開きます。" : sOpenLogName;
		}

		sMi = sOpenLog == null ? "開くアプリを指定する" : "開くアプリを変更する";
		oMiAdd = AddMenuItem(cNull, oMi, sMi, "A", false, false, true);
		if( bTipMenuGeneral && sOpenLog != null )
			oMiAdd.ToolTipText = "存在しないファイルの入力や .exe\r\n以外を選ぶと指定を解除します。";

		oMiAdd = AddMenuItem(cNull, oMi, "ファイル記録毎に書き出す", "L", bLogAutoFlush, false, true);
		if( bTipMenuGeneral )  oMiAdd.ToolTipText = "記録中にメニュー以外から開くことがある場合\r\n設定します。解除すると負荷が軽減します。\r\n設定は記録開始時に適用します。";

		// Block separation needs some separator setting, and while watching with file logging it
		// also needs changes to be allowed.
		bool bBlockValid = !bSepNone && (!bWatching || bAllowSet || !bLogFile);
		bool bBlockCheck = !bSepNone && bSepFile;
		oMiAdd = AddMenuItem(cNull, oMi, "空き時間で区切る", "B", bBlockCheck, false, bBlockValid);
		if( bTipInfo ) {
			string sValid = "記録ファイルでも区切ります。\r\n";
			if( bBlockValid ) {
				List<string> sActiveNames = new List<string>();
				if( bSepBlkTime )  sActiveNames.Add("連続時間");
				if( bSepBlkNumber )  sActiveNames.Add("連続数");
				if( bSepSpcTime )  sActiveNames.Add("空き時間");
				// Example: middle position with only 連続時間 active gives
				// "現在の設定では、中位で区切り、\r\n連続時間を表示します。"; two or more names are joined with "、".
				sValid += "現在の設定では、" + (bSepLeft ? "左端" : "中位で区切り");
				if( sActiveNames.Count == 0 )  sValid += "ます。";
				else  sValid += "、\r\n" + string.Join(sActiveNames.Count == 1 ? "" : "、", sActiveNames.ToArray()) + "を表示します。";
			} else {
				sValid += "記録表示で区切る位置が設定されて\r\nいないので無効です。";
			}
			oMiAdd.ToolTipText = sValid;
		}

		// eLogFile tri-state: unchecked overwrites, indeterminate asks with a dialog, checked
		// appends.
		oMiAdd = AddMenuItem(cNull, oMi, "記録ファイル存在時", "E", eLogFile, false, true);
		oMiAdd.DropDownItemClicked += oCtMenu_ItemClicked;
		AddMenuItem(oMiAdd, "上書きする", "O", eLogFile == CheckState.Unchecked, false, true);
		AddMenuItem(oMiAdd, "ダイアログを表示する", "D", eLogFile == CheckState.Indeterminate, false, true);
		AddMenuItem(oMiAdd, "追記する", "A", eLogFile == CheckState.Checked, false, true);
	}
}

private void RtErrorItemClicked(object sender, ToolStripItemClickedEventArgs e) {
	// The earlier mode and height are saved so that the view is laid out again only when one of
	// them changed.
	ERtError eRtErrorSave = eRtError;  int nRtErrorHeightSave = nRtErrorHeight;
	string sClicked = sMenuClicked(e);
	switch( sClicked ) {
		case "表示する":
			eRtError = ERtError.Show;
			break;
		case "表示しない":
			eRtError = ERtError.Hide;
			break;
		case "自動":
			eRtError = ERtError.Auto;
			break;
		case "情報も表示する":
			bErrorAndInfo = !bErrorAndInfo;
			SetTooltipRtError();
			break;
		case "監視開始時に消去する":
			bErrorClearStart = !bErrorClearStart;
			SetTooltipWatch(bWatching);
			break;
		case "[表示消去]で消去する":
			bErrorClearBt = !bErrorClearBt;
			SetTooltipBtClearLog();
			break;
		// Submenu header items and empty text do nothing here.
		case "表示の高さ": case "エラーアイコン": case "記録時に音で通知":
			break;
		case "":
			break;
		default:
			object oTag = e.ClickedItem.Tag;
			// Only the height items carry an int Tag; any other text reaching this point is not
			// handled.
			if( !(oTag is int) ) {
				if( Program.bDevEnv ) 
					ProgramError("RtErrorItemClicked(): e.ClickedItem.Tagがintでない。多分sClicked未定義。\r\nsClicked: " + sClicked);
				return;
			}
			nRtErrorHeight = (int)oTag;
			break;
	}
	if( eRtError != eRtErrorSave || nRtErrorHeight != nRtErrorHeightSave )
		SetLogViewHeight(null);
}

#endregion

}
}
