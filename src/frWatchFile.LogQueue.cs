/*
 * Builds the window title from the current watch settings and checks, via Win32 calls, whether a
 * visible, non-minimized window above a control overlaps it. It also runs the log display:
 * idle-time separator lines, column tab stops measured inside the rich text box, management
 * messages, and the display stop and pause switches. A background thread takes log items one at a
 * time from quLogQueue under a lock and runs WriteLogDo on the UI thread through Invoke. When the
 * queue is empty or paused, that thread sleeps until StartDequeueIfNeeded interrupts it or
 * replaces it. GetLogJustify must fill the measured positions before PrepLogJustify and
 * SetLogJustify can use them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Library;
using static Library.MsgBoxA;

namespace WatchFile
{
    public partial class frWatchFile : Form
    {
        /// <summary>
        /// Returns null when no bit of the low byte of eTitle is set, so a value with only higher
        /// bits gives no title. Otherwise parts are added in a fixed order (Id, Path, Name,
        /// Comment, AppName, Config, Watching) and joined with single spaces. Each watch value that
        /// is null falls back to the first history entry in cmPath, and a part is left out when
        /// both are null.
        /// </summary>
        private string sTitleBarText(ETitle eTitle) {
			if ((eTitle & (ETitle)0xFF) == 0)
				return null;

			List<string> lsText = new List<string>();

			bool	bBracket	= (eTitle & ETitle.Bracket) != 0;
			bool	bItemName	= (eTitle & ETitle.ItemName) != 0;

			if ((eTitle & ETitle.Id) != 0) {
				lsText.Add(sMyName);
			}

			if ((eTitle & ETitle.Path) != 0) {
				string	sTextPar	= sWatchPath;
				if (sTextPar == null && cmPath.Items.Count > 0)
					sTextPar = ((clHistory)cmPath.Items[0]).sPath;

				if (sTextPar != null) {
					if (bItemName)
						lsText.Add("パス");

					lsText.Add(bBracket ? "<" + sTextPar + ">" : sTextPar);
				}
			}

			if ((eTitle & ETitle.Name) != 0) {
				string	sTextPar	= sWatchName;
				// The regex flag is taken from the same source as the name, so the mark added for
				// the item name always matches the name that is shown.
				bool	bRegexPar	= bWatchRegex;
				if (sTextPar == null && cmPath.Items.Count > 0) {
					clHistory	oHist	= (clHistory)cmPath.Items[0];
					sTextPar	= oHist.sName;
					bRegexPar	= oHist.bRegex;
				}

				if (sTextPar != null) {
					if (bItemName)
						lsText.Add(bRegexPar ? csRegexMark : csNotRegexMark);

					lsText.Add(bBracket ? "<" + sTextPar + ">" : sTextPar);
				}
			}

			if ((eTitle & ETitle.Comment) != 0) {
				string	sTextPar	= sWatchName;
				bool	bRegexPar	= bWatchRegex;
				if (sTextPar == null && cmPath.Items.Count > 0) {
					clHistory	oHist	= (clHistory)cmPath.Items[0];
					sTextPar	= oHist.sName;
					bRegexPar	= oHist.bRegex;
				}

				if (sTextPar != null) {
					// The name is split on cDelimiterName into at most 3 parts for a regex name
					// and 2 otherwise, and the comment is the last part. Example: a plain name
					// with one delimiter gives 2 parts and the text after it; a name with no
					// delimiter gives 1 part, so the comment is empty.
					int		nDelim	= bRegexPar ? 3 : 2;
					string[]	saName	= sTextPar.Split(new char[] { cDelimiterName }, nDelim);
					if (bItemName)
						lsText.Add("コメント");

					sTextPar = saName.Length == nDelim ? saName[nDelim - 1] : "";
					lsText.Add(bBracket ? "<" + sTextPar + ">" : sTextPar);
				}
			}

			if ((eTitle & ETitle.AppName) != 0) {
				lsText.Add(sAppName);
			}

			if ((eTitle & ETitle.Config) != 0) {
				string	sTextPar = null;
				// A nonzero uWatchConfig is shown as four uppercase hex digits, e.g. 0x1A gives
				// "001A". Zero falls back to the string stored in the first history entry.
				if (uWatchConfig != 0)
					sTextPar = uWatchConfig.ToString("X4");
				else if (cmPath.Items.Count > 0)
					sTextPar = ((clHistory)cmPath.Items[0]).sConfig;

				if (sTextPar != null) {
					if (bItemName)
						lsText.Add("監視設定");

					lsText.Add(sTextPar);
				}
			}

			if ((eTitle & ETitle.Watching) != 0 && bWatching)
				lsText.Add("監視中");

			return string.Join(" ", lsText.ToArray());
		}

        internal static bool bOverlappedWin(Control oControl) {
			bool	bTopMost;
			IntPtr	hWnd;
			return bOverlappedWin(oControl, out bTopMost, out hWnd);
		}
		internal static bool bOverlappedWin(Control oControl, out bool bTopMost) {
			IntPtr	hWnd;
			return bOverlappedWin(oControl, out bTopMost, out hWnd);
		}
		/// <summary>
		/// Walks upward in Z order with GetWindow(GW_HWNDPREV, 3), starting at the control's own
		/// handle, and stops at the first window that is visible (0x10000000), not minimized
		/// (0x20000000) and whose screen rectangle intersects oControl.Bounds. bTopMost reports
		/// that window's WS_EX_TOPMOST bit (8). The loop stops with false when no window is left,
		/// when a call fails, or after 99999 steps.
		/// </summary>
		internal static bool bOverlappedWin(Control oControl, out bool bTopMost, out IntPtr hWnd) {
			bool	bMatch		= false;
			bTopMost			= false;
			hWnd				= oControl.Handle;
			RECT	rc			= new RECT();

			// Clears the thread's error code so that a nonzero value read after GetWindowStyle is
			// taken as a failure of that call.
			SetLastError(0);

			for (int n = 0; n < 99999; n++) {
				hWnd	= GetWindow(hWnd, 3u);
				if (hWnd == IntPtr.Zero)
					break;

				int		nWdStyle	= GetWindowStyle(hWnd);
				if (Marshal.GetLastWin32Error() != 0)
					break;

				if ((nWdStyle & 0x10000000) != 0  &&  (nWdStyle & 0x20000000) != 0x20000000) {
					if (!GetWindowRect(hWnd, ref rc))
						break;

					Size	oSz	= new Size(rc.Right - rc.Left, rc.Bottom - rc.Top);
					if (oControl.Bounds.IntersectsWith(new Rectangle(rc.Left, rc.Top, oSz.Width, oSz.Height))) {
						bMatch	= true;

						nWdStyle = GetWindowExStyle(hWnd);
						if (Marshal.GetLastWin32Error() != 0)
							break;

						bTopMost = (nWdStyle & 8) != 0;
						break;
					}
				}
			}

			return bMatch;
		}

		/// <summary>
		/// Applies the pixel positions in naLogJustTab as tab stops for new text in rtLog.
		/// </summary>
		private void SetLogJustify() {
			rtLog.SelectionTabs	= naLogJustTab;
		}
		/// <summary>
		/// Three kinds of menu tag arrive here: an ESeparate value holds a new separator mode, a
		/// double holds an idle time in seconds, and an int resets the mode toward eLogSepDefault.
		/// The state tests below use the current flags together with the new value eSep, so
		/// eLogSeparate is assigned only after them.
		/// </summary>
		private void LogSeparateItemClicked(object sender, ToolStripItemClickedEventArgs e) {
			object	oTag	= e.ClickedItem.Tag;
			if (oTag == null)
				return;

			if (oTag is ESeparate) {
				ESeparate	eSep		= (ESeparate)oTag;
				if (bWatching) {
					if (!bSepNone && bSepImediate) {
						// The running idle timer is stopped when the new mode drops immediate
						// separation or has no position.
						if ((eSep & ESeparate.Imediate) == 0 || (eSep & ESeparate.LocMask) == 0)
							tmLogSep.Stop();
					}
					if (!bLogSepTail) {
						if ((!bSepNone &&  !bSepImediate && (eSep & ESeparate.Imediate) != 0) ||
							( bSepImediate && bSepNone && (eSep & ESeparate.LocMask) != 0))
							tmLogSep.Start();
					}
					// Moving from no position to a position restarts the block count from zero.
					if (bSepNone && (eSep & ESeparate.LocMask) != 0)
						nLogBlock = 0;

					// When a separator is already last in the log file and file separation or the
					// position is turned off, a line break ends it in the file.
					if (bLogSepTail && bLogFile && bSepFile) {
						if ((eSep & ESeparate.File) == 0 || (eSep & ESeparate.LocMask) == 0)
							WriteLogFile(oWriter, "\r\n", false);
					}
				}
				eLogSeparate = eSep;
			}
			else if (oTag is double) {
				// Seconds are turned into milliseconds. If the timer was running, the wait left is
				// recomputed from the last log time plus 100 ms. Example: a new value of 2 s with
				// the last log 1.5 s ago gives 600 ms. A result of zero or less fires the tick at
				// once; otherwise a one-off interval is set, and bTmLogSepInterval tells the tick
				// to restore the full one.
				double	dbSec	= (double)oTag;
				nLogSeparate	= (int)(dbSec * cnMsecPerSec);

				bool	bEnable	= tmLogSep.Enabled;
				tmLogSep.Stop();
				tmLogSep.Interval	= nLogSeparate;

				if (bEnable) {
					int		nRemain	= (int)(dtLogPrev.AddMilliseconds(nLogSeparate) - DateTime.Now).TotalMilliseconds + 100;
					if (nRemain <= 0){
						tmLogSep_Tick(null, null);
					} else {
						tmLogSep.Interval	= nRemain;
						bTmLogSepInterval	= true;

						tmLogSep.Start();
					}
				}
			}
			else if (oTag is int) {
				// Keeps the current Left, Middle and File bits and takes every other bit from
				// eLogSepDefault.
				ESeparate	eSep	= ESeparate.Left | ESeparate.Middle | ESeparate.File;
				eLogSeparate		= (ESeparate)((int)(eLogSeparate & eSep) | ((int)eLogSepDefault & ~(int)eSep));
			}
		}

		/// <summary>
		/// Values below 3 are position choices that work like radio items: the tag replaces only
		/// the LocMask bits, and the item is checked when those bits are equal. Other values are
		/// toggles: the tag is the current mode with that bit flipped by XOR. The tag is the value
		/// LogSeparateItemClicked applies.
		/// </summary>
		private ToolStripMenuItem AddMenuSeparate(ToolStripMenuItem oMi, string sMenu, string sSc, ESeparate eSep, bool bEnable) {
			ESeparate	eVal;
			bool		bChecked;

			if ((int)eSep < 3) {
				eVal		= eSep | (eLogSeparate & ~ESeparate.LocMask);
				bChecked	= (eLogSeparate & ESeparate.LocMask) == eSep;
			} else {
				eVal		= eLogSeparate ^ eSep;
				bChecked	= (eLogSeparate & eSep) != 0;
			}

			ToolStripMenuItem	oMiAdd	= AddMenuItem(oMi, sMenu, sSc, bChecked, false, bEnable);
			oMiAdd.Tag		= eVal;

			return	oMiAdd;
		}

		/// <summary>
		/// bLimitMessage is set before writing because the forced message itself goes past the
		/// limit, and the check in WriteManageMessage would otherwise call back here.
		/// </summary>
		private void WriteLimitMessage() {
			bLimitMessage	= true;
			WriteManageMessage("文字数が制限 " + nLogCharMax.ToString("#,0") + " を超えました。", true, null, true, null);
			SetTooltipRtLog("出力を再開するには「記録表示最大文字数」\r\n" +
							"を増加させるか、記録を消去します。\r\n" +
							"「古い記録を削除する」を設定できます。", true);
		}
		private void WriteManageMessage(string sMessage) {
			WriteManageMessage(sMessage, true, null, false, null);
		}
		/// <summary>
		/// Skipped when the display is over nLogCharMax and old lines are not removed, unless
		/// bForce is set. When bDate is null, a timestamp is used if bMngMsgDate is set or the
		/// queue is off; otherwise the line starts with a tab. rtLog.Tag keeps the length of the
		/// appended line. When eLog is given, the message is also passed to WriteLog as a CLogItem
		/// with that type.
		/// </summary>
		private void WriteManageMessage(string sMessage, bool bHighlight, bool? bDate, bool bForce, EType? eLog) {
			if (!bForce && !cxRemoveOld.Checked && rtLog.TextLength > nLogCharMax)
				return;

			bool		bDateUse	= bDate == null ? bMngMsgDate || !bLogQueue : bDate.Value;
			string		sAdd		= bHighlight ? " " + sMessage + " " : sMessage;
			DateTime	dtNow		= DateTime.Now;
			string		sMsg		= (bDateUse ? dtNow.ToString("MM/dd HH:mm:ss.fff ") : "\t") + sAdd;

			rtLog.Select(rtLog.TextLength, 0);
			rtLog.SelectionBackColor = oColorNormal;

			if (rtLog.TextLength != 0)
				RtbAppendText(rtLog, "\r\n", true);

			rtLog.AppendText(sMsg);
			rtLog.Tag	= sMsg.Length;

			if (bHighlight) {
				// Selects only the space-padded message to give it the highlight colors.
				rtLog.Select(rtLog.TextLength - sAdd.Length, sAdd.Length);
				rtLog.SelectionColor	= oColorNormal;
				rtLog.SelectionBackColor = oColorHighlight;

				// Resets the formatting at the insertion point, so text appended later does not
				// inherit the highlight.
				rtLog.SelectionStart	= rtLog.TextLength;
				rtLog.SelectionColor	= tbMailTo.ForeColor;
				rtLog.SelectionBackColor = oColorNormal;
			}

			// bViewAdjCol puts the caret at the start of the new line; bViewAdjLine scrolls it
			// into view.
			if (bViewAdjCol)
				rtLog.Select(rtLog.TextLength - sMsg.Length, 0);
			if (bViewAdjLine)
				RtbScrollDown(rtLog, true);

			// After the append, the display either drops old lines down to the limit or shows the
			// limit message once.
			if (rtLog.TextLength > nLogCharMax) {
				if (cxRemoveOld.Checked) {
					RemoveOldLine(rtLog, nLogCharMax);
				} else if (!bLimitMessage) {
					WriteLimitMessage();
				}
			}

			if (eLog != null) {
				CLogItem	oLogItemPar	= new CLogItem();
				oLogItemPar.oLog		 = sMessage;
				oLogItemPar.bCaught	 = false;
				oLogItemPar.bError	 = (EType)eLog == EType.Error || (EType)eLog == EType.ErrorOther;
				oLogItemPar.eType	 = (EType)eLog;
				oLogItemPar.dtDate	 = dtNow;

				WriteLog(oLogItemPar);
			}
		}

		/// <summary>
		/// The timer fires once per idle period because it stops itself first, and it does nothing
		/// while paused. An empty separator leaves bLogSepTail unchanged. Otherwise the separator
		/// goes to the log file when enabled, and to the display unless it is stopped or over the
		/// limit. bLogSepTail then records that a separator already ends the log.
		/// </summary>
		private void tmLogSep_Tick(object sender, EventArgs e) {
			tmLogSep.Stop();

			if (bLogPause)
				return;

			if (bTmLogSepInterval) {
				tmLogSep.Interval = nLogSeparate;
				bTmLogSepInterval = false;
			}

			string	sSep		= sLogSeparate(null);
			if (sSep == "")
				return;

			if (bLogFile && bSepFile)
				WriteLogFile(oWriter, sSep, false);

			if (!bLogStop) {
				if (cxRemoveOld.Checked || rtLog.TextLength <= nLogCharMax) {
					if (cxColor.CheckState != CheckState.Unchecked) {
						rtLog.Select(rtLog.TextLength, 0);
                    		rtLog.SelectionBackColor = oColorNormal;
					}
					if (rtLog.TextLength != 0)
						RtbAppendText(rtLog, "\r\n", true);

					RtbAppendText(rtLog, sSep, false);

					if (rtLog.TextLength > nLogCharMax) {
						if (cxRemoveOld.Checked) {
							RemoveOldLine(rtLog, nLogCharMax);
						} else if (!bLimitMessage) {
							WriteLimitMessage();
						}
					}
				}
			}

			bLogSepTail = true;
		}

		/// <summary>
		/// The check state is unchecked for no position, indeterminate for left and checked
		/// otherwise. Changes are enabled when not watching, when bAllowSet is set, or when there
		/// is no log file. The file and time items are also disabled when there is no position.
		/// </summary>
		private void AddMenuLogSeparate(ContextMenuStrip oCt, ToolStripMenuItem oMi, string sSc) {
			CheckState	eCheck	= bSepNone ? CheckState.Unchecked : (bSepLeft ? CheckState.Indeterminate : CheckState.Checked);
			ToolStripMenuItem	oMiSep	= AddMenuItem(oCt, oMi, "空き時間区切り", sSc, eCheck, false, true);
			oMiSep.DropDownItemClicked += new ToolStripItemClickedEventHandler(LogSeparateItemClicked);

			bool		bEnable		= !bWatching || bAllowSet || !bLogFile;

			AddMenuSeparate(oMiSep, "区切らない",		"N", ESeparate.None,	bEnable);
			AddMenuSeparate(oMiSep, "左端で区切る",		"L", ESeparate.Left,	bEnable);
			AddMenuSeparate(oMiSep, "中位で区切る",		"M", ESeparate.Middle,	bEnable);
			oMiSep.DropDownItems.Add(new ToolStripSeparator());
			bEnable	&= !bSepNone;
			ToolStripMenuItem	oMiFile	= AddMenuSeparate(oMiSep, "記録ファイルも区切る",		"F", ESeparate.File,	bEnable);
			if (bTipMenuInfo && bSepNone && oMiFile.Checked)
				oMiFile.ToolTipText	= "区切り位置が指定されていない\r\nので設定は無効です。";

			ToolStripMenuItem oMiTime	= AddMenuItem(oMiSep, "空き時間", "B", false, false, bEnable);
			oMiTime.DropDownItemClicked += new ToolStripItemClickedEventHandler(LogSeparateItemClicked);
			double[]			adTimePar	= new double[] {0.1, 0.2, 0.5, 1.0, 2.0, 5.0, 10.0, 20.0, 60.0, 300.0, 1800.0 };
			// The time choices are in seconds, and the current value is nLogSeparate converted
			// from milliseconds.
			AddMenuTimes(oMiTime, adTimePar, nLogSeparate * 0.001, bEnable, "0 秒");
		}
		/// <summary>
		/// An EJustify tag replaces the mode. An int tag toggles only the Fixed bit, and while
		/// watching the tab stop is recomputed and applied at once.
		/// </summary>
		private void LogJustifyItemClicked(object sender, ToolStripItemClickedEventArgs e) {
			object	oTag	= e.ClickedItem.Tag;
			if (oTag is EJustify) {
				eLogJustify = (EJustify)oTag;
			}
			else if (oTag is int) {
				eLogJustify ^= EJustify.Fixed;
				if (bWatching) {
					PrepLogJustify();
					SetLogJustify();
				}
			}
		}
		/// <summary>
		/// The item is checked when eState equals eItem by Equals, and its tag holds eItem for the
		/// click handler.
		/// </summary>
		private ToolStripMenuItem AddMenuState<T>(ContextMenuStrip oCt, ToolStripMenuItem oMi, string sMenu, string sSc, T eState, T eItem) {
			ToolStripMenuItem	oMiAdd	= AddMenuItem(oCt, oMi, sMenu, sSc, eState.Equals(eItem), false, true);
			oMiAdd.Tag	= eItem;
			return oMiAdd;
		}
		/// <summary>
		/// Appends a sample timestamp, and then the timestamp followed by each of the 16 names in
		/// saType, reading the pixel X of the end of each line. The first gives the tab after the
		/// date; each type's width goes to naLogJustify, and the widest becomes nLogJustFixed.
		/// rtLog is cleared afterwards, which discards any text it held.
		/// </summary>
		private void GetLogJustify() {
			rtLog.AppendText("\r\n88/88 88:88:88.888 ");
			naLogJustTab[0] = rtLog.GetPositionFromCharIndex(rtLog.TextLength).X;

			nLogJustFixed = 0;
			for (int nInd = 0; nInd <= 15; nInd++) {
				rtLog.AppendText("\r\n88/88 88:88:88.888 " + saType[nInd] + " ");
				int		nPos	= rtLog.GetPositionFromCharIndex(rtLog.TextLength).X;
				naLogJustify[nInd]	= nPos;
				if (nPos > nLogJustFixed)
					nLogJustFixed = nPos;
			}

			rtLog.Clear();
		}
		/// <summary>
		/// In Fixed mode the widest measured type is used. Otherwise types 4 to 15 are matched to
		/// oaWatchItem at index nInd - 4, and the largest width among checked items is taken. With
		/// cxEach each type counts itself; without it types are grouped into Create, Delete, Rename
		/// and Change. The scan stops at the first checked item that maps to Change. With nothing
		/// checked the tab is 0.
		/// </summary>
		private void PrepLogJustify() {
			if ((eLogJustify & EJustify.Fixed) != 0) {
				naLogJustTab[1] = nLogJustFixed;
				return;
			}

			int		nMax	= 0;
			EType	eMaxType;
			bool	bChange	= false;
			for (int nInd = 4; nInd <= 15; nInd++) {
				int		nFileInd	= nInd - 4;
				if (oaWatchItem[nFileInd].Checked) {
					if (cxEach.Checked) {
						eMaxType	= (EType)nInd;
					} else {
						switch ((EType)nInd) {
							case EType.FileCreate:
							case EType.FolderCreate:
								eMaxType	= EType.Create;
								break;
							case EType.FileDelete:
							case EType.FolderDelete:
								eMaxType	= EType.Delete;
								break;
							case EType.FileRename:
							case EType.FolderRename:
								eMaxType	= EType.Rename;
								break;
							default:
								eMaxType	= EType.Change;
								bChange	= true;
								break;
						}
					}
					int		nPos	= naLogJustify[(int)eMaxType];
					if (nPos > nMax)
						nMax = nPos;
					if (bChange)
						break;
				}
			}
			naLogJustTab[1]	= nMax;
		}

		/// <summary>
		/// bLogItem is true when oLogItem is null, as on a timer tick; a non-null item means the
		/// separator comes before that new item. The block summary (duration from dtLogBlock to
		/// dtLogPrev, and the count) appears only when no separator ends the log yet and the block
		/// holds more than one item. The idle time (item date minus dtLogPrev) needs an item. An
		/// empty result, e.g. a tick with bSepNoItem and no bar, makes the tick write nothing.
		/// </summary>
		private string sLogSeparate(CLogItem oLogItem) {
            bool bLogItem = (oLogItem == null);

            StringBuilder sbLogSep = new StringBuilder(50);

			if (!bLogSepTail && bSepMiddle)
				sbLogSep.Append('\t');

			if (bSepNoItem) {
				if (bLogItem) {
					if (bSepBar)
						sbLogSep.Append("――――――――――");
				} else {
					sbLogSep.Append(bSepBar && !bLogSepTail ? "――――――――――\r\n" : "\r\n");
				}
			}
			else {
				if (!bLogSepTail) {
					if (bSepBar)
						sbLogSep.Append("―――");

					bLogSepComma	= false;
					if (nLogBlock > 1) {
						if (bSepBlkTime) {
							if (bSepBar)
								sbLogSep.Append(' ');
							if (bSepItemName)
								sbLogSep.Append("連続時間 ");

							TimeSpan	tsBlk		= dtLogPrev - dtLogBlock;
							sbLogSep.Append(bSepRigTime ? sElapsedTime(tsBlk, 3, true) : sLucidTime(tsBlk.TotalSeconds));
							bLogSepComma	= true;
						}
						if (bSepBlkNumber) {
							// The Japanese comma joins parts; a space follows the bar only before
							// the first part.
							if (bLogSepComma)
								sbLogSep.Append("、");
							else if (bSepBar)
								sbLogSep.Append(' ');
							if (bSepItemName)
								sbLogSep.Append("連続数 ");
							sbLogSep.Append(nLogBlock.ToString("#,0"));
							bLogSepComma	= true;
						}
					}
				}

				if (!bLogItem) {
					if (bSepSpcTime) {
						if (bLogSepComma)
							sbLogSep.Append("、");
						else if (bSepBar)
							sbLogSep.Append(' ');
						if (bSepItemName)
							sbLogSep.Append("空き時間 ");

						TimeSpan	tsSpc		= oLogItem.dtDate - dtLogPrev;
						sbLogSep.Append(bSepRigTime ? sElapsedTime(tsSpc, 3, true) : sLucidTime(tsSpc.TotalSeconds));
						bLogSepComma	= true;
					}
					sbLogSep.Append(bSepBar ? (bLogSepComma ? " ―――\r\n" : "―――――――\r\n") : "\r\n");
				}
			}

			return sbLogSep.ToString();
		}

		private void laName_Click(object sender, EventArgs e) {
			if (bLogStateClick) {
				if (bRegex && nRegexMatch >= 0)
					LogRegexState();
			}
		}
		/// <summary>
		/// Counts '\n' characters and adds one for non-empty text. Examples: "a\nb" gives 2, "a\n"
		/// gives 2, and empty text gives 0.
		/// </summary>
		private int nRtbLineCount(RichTextBox oRtb) {
			int		nCt		= 0;
			string	sText	= oRtb.Text;
			for (int n = 0; n < sText.Length; n++) {
				if (sText[n] == '\n')
					nCt++;
			}
			if (oRtb.TextLength != 0)
				nCt++;

			return nCt;
		}

        /// <summary>
        /// The tooltip shows the normal config value as four hex digits, plus its description when
        /// bConfigDesc is set and the description is not empty.
        /// </summary>
        private void SetTooltipBtNormalSetting() {
            string	sTip	= "通常値: " + uConfigNormal.ToString("X4");
			if (bConfigDesc) {
				string	sList	= sConfigDesc(uConfigNormal, bConfigAbbr, 30);
				if (sList != "")
					sTip	+= "\r\n" + sList;
			}
			ttInfo.SetToolTip(btNormalSettings, sTip);
		}
        /// <summary>
        /// The stop item is enabled when the display is already stopped, is within the limit, or
        /// drops old lines. Passing bButton true leaves it out, so only the auto item can be added.
        /// </summary>
        private void AddMenuLogStop(ContextMenuStrip oCt, ToolStripMenuItem oMi, bool bButton) {
        	ToolStripMenuItem	oMiAdd;
			if (!bButton) {
				bool		bEnable	= bLogStop || rtLog.TextLength <= nLogCharMax || cxRemoveOld.Checked;
				oMiAdd	= AddMenuItem(oCt, oMi, "記録表示を停止する", "K", bLogStop, false, bEnable);
				if (bTipMenuGeneral)
					oMiAdd.ToolTipText	= "ファイル記録へは影響しません。";
			}

			if (bLogStopAutoUse) {
				oMiAdd	= AddMenuItem(oCt, oMi, "記録表示自動停止再開", "A", bLogStopAuto, false, true);
				if (bTipMenuGeneral)
					oMiAdd.ToolTipText	= "最小化で停止し、通常表示で再開します。";
			}
		}
		/// <summary>
		/// Each toggle resets nLogStop. The restart message reports the items counted while stopped
		/// and is also logged as Information.
		/// </summary>
		private void StopRestartLog(string sHead = "表示") {
			bLogStop	= !bLogStop;
			if (bLogStop) {
				if (bLogStopLogSt)
					WriteManageMessage(sHead + "停止");
			} else {
				if (bLogStopLogRe)
					WriteManageMessage(sHead + "再開（停止中の数 " + nLogStop.ToString("#,0") + " 件）", true, null, false, EType.Information);
			}
			nLogStop = 0;

			btLogStop.Text = bLogStop ? "表示再開" : "表示停止";
			SetBtActiveColor(btLogStop, bLogStop);
			SetTooltipBtLogStop();
		}
		private void LogStopMenuItemClicked(object sender, ToolStripItemClickedEventArgs e) {
			switch (sMenuClicked(e)) {
				case "切替を使用する":
					// Turning the switch off while stopped restarts the display first, since
					// SetBtLogStopAndPause then hides the stop button.
					if (bLogStopUse && bLogStop)
						StopRestartLog("表示切替無効のため表示");
					bLogStopUse		= !bLogStopUse;
					SetBtLogStopAndPause();
					break;
				case "自動切替を使用する":
					bLogStopAutoUse	= !bLogStopAutoUse;
					break;
				case "停止時に管理表示する":
					bLogStopLogSt	= !bLogStopLogSt;
					break;
				case "再開時に管理表示する":
					bLogStopLogRe	= !bLogStopLogRe;
					break;
			}
		}

		private void btLogStop_Click(object sender, EventArgs e) {
			StopRestartLog("表示");
		}

		/// <summary>
		/// Runs on the background thread. Each pass takes at most one item under the queue lock,
		/// and nLogQueue ends up as the number of items left. Invoke blocks until WriteLogDo
		/// finishes on the UI thread. A partial resume pauses again when the queue empties
		/// (bLogResumeStop) or after nLogResume items. The argument bLogPause = true sets the flag
		/// on this thread before the UI call, so no further item is taken.
		/// </summary>
		private void DequeueLog() {
			while (true) {
				if (!bLogPause) {
					CLogItem	oLogItem	= null;
					bool		bDequeued	= false;
					lock (quLogQueue) {
						nLogQueue	= quLogQueue.Count;
						if (quLogQueue.Count != 0) {
							oLogItem	= quLogQueue.Dequeue();
							nLogQueue--;
							bDequeued	= true;
						}
					}
					if (bDequeued) {
						Invoke(new dlgWriteLogDo(WriteLogDo), oLogItem);
						nLogResumeCount++;
						if ((bLogResumeStop && nLogQueue == 0) || (bLogResume && nLogResumeCount >= nLogResume))
							Invoke(new dlgSwitchLogPause(SwitchLogPause), bLogPause = true);

						continue;
					}
				}

				// When paused or empty, the thread reports ready and sleeps until interrupted. An
				// interrupt restarts the loop; an abort or any other exception ends the thread,
				// which StartDequeueIfNeeded replaces once it is Stopped.
				try {
					bLogDequeueReady = true;
					Thread.Sleep(Timeout.Infinite);
				}
				catch (ThreadInterruptedException) {
				}
				catch (ThreadAbortException)	{
					break;
				}
				catch (Exception e) {
					if (Program.bDevEnv)
						Invoke(new dlgLogError(LogError), "DequeueLog() Sleep() Exception " + e.Message.Replace("\r\n", " "));
					break;
				}
			}
		}
		/// <summary>
		/// A double tag is a numeric choice truncated to int. The parent item's int tag picks the
		/// setting: 0 queue size, 1 skip threshold, 2 count left when skipping, 3 partial resume
		/// count.
		/// </summary>
		private void LogQueueItemClicked(object sender, ToolStripItemClickedEventArgs e) {
			object		oTag	= e.ClickedItem.Tag;
			if (oTag is double) {
				int		nVal	= (int)(double)oTag;
				switch ((int)((ToolStripMenuItem)sender).Tag) {
					case 0:
						nLogQueueSize	= nVal;
						break;
					case 1:
						nLogQueueSkip	= nVal;
						break;
					case 2:
						nLogQueueLeave	= nVal;
						break;
					case 3:
						nLogResume		= nVal;
						SetTooltipBtLogPause();
						break;
				}
				return;
            }

			switch (sMenuClicked(e)) {
				case "記録バッファーを使用する":
					SetLogQue(!bLogQueue);
					break;
				case "バッファー超過をエラーにする":
					bLogQueueOvfError	= !bLogQueueOvfError;
					break;
				case "休止を使用する":
					SetLogPauseUse(!bLogPauseUse);
					break;
				case "部分再開を使用する":
					bLogResumeUse		= !bLogResumeUse;
					SetLogResume();
					SwitchLogPause(bLogPause);
					SetBtLogStopAndPause();
					break;
				case "休止時管理表示する":
					bLogPauseLogPa	= !bLogPauseLogPa;
					break;
				case "再開時管理表示する":
					bLogPauseLogRe	= !bLogPauseLogRe;
					break;
				case "管理表示に時刻を付ける":
					bMngMsgDate		= !bMngMsgDate;
					break;
				case "多数時は表示を省略する":
					bLogQueueSkip	= !bLogQueueSkip;
					break;
				case "使用状況を記録する":
					LogInfo("記録バッファー使用状況　" + sLogQueueState(true));
					break;
				case "監視ページ説明クリックで状況記録":
					bLogStateClick	= !bLogStateClick;
					break;
				// Header captions and the empty text are accepted and do nothing.
				case "表示省略時に残す数":
				case "記録バッファーのサイズ":
				case "表示を省略する使用数":
				case "":
					break;
				default:
					if (Program.bDevEnv)
						MBox("LogQueueItemClicked(): Undefined: " + sMenuClicked(e));
					break;
			}
		}
		/// <summary>
		/// With bSkipSet and skipping on, the first line shows the count left when skipping, capped
		/// by the threshold. Example: leave 500 and skip 200 show "200 (500)". Parts that do not
		/// apply are null, and null adds nothing to the string.
		/// </summary>
		private string sLogQueueState(bool bSkipSet = false) {
			string	sState	= null;
			if (bSkipSet && bLogQueueSkip) {
				int	nLeave	= Math.Min(nLogQueueLeave, nLogQueueSkip);
				sState	= "表示を省略する使用数:" + nLogQueueSkip.ToString("#,0") +
						" 表示省略時に残す数:" + nLeave.ToString("#,0") + (nLeave != nLogQueueLeave ? " (" + nLogQueueLeave.ToString("#,0") + ")" : null) + "\r\n";
			}
			sState	+= "現在:" + nLogQueue.ToString("#,0") + "/" + nLogQueueSize.ToString("#,0") +
						" 最大:" + nLogQueueMax.ToString("#,0") + (nLogQueueMax != 0 ? " (" + dtLogQueueMax.ToString("MM/dd HH:mm:ss.fff") + ')' : null) +
						(nLogQueueOverflow	!= 0 ? " 超過破棄数: "		+ nLogQueueOverflow.ToString("#,0")		: null) +
						((bLogQueueSkip || nLogQueueSkipTotal != 0) ? " 表示省略回数:"	+ nLogQueueSkipNumber.ToString("#,0") + " 表示省略数計:" + nLogQueueSkipTotal.ToString("#,0") : null) +
						((bLogResume && !bLogPause && !bLogResumeStop) ? " 部分再開数:" + nLogResumeCount.ToString("#,0") + '/' + nLogResume.ToString("#,0") : null);
			return sState;
		}
		/// <summary>
		/// Clears the peak and skip counters; the overflow count nLogQueueOverflow is kept.
		/// </summary>
		private void ResetLogQueueState() {
			nLogQueueMax			= 0;
			nLogQueueSkipNumber		= 0;
			nLogQueueSkipTotal		= 0;
		}

		/// <summary>
		/// Asks for confirmation only when cxNormal is checked and auto-stop is being turned on;
		/// Cancel leaves the setting unchanged.
		/// </summary>
		private void LogStopAutoClicked() {
			CloseContextMenu();
			if (cxNormal.Checked && !bLogStopAuto) {
				if (MBox("現在「" + cxNormal.Text + "」が設定されていますが、\r\n" +
					"自動を含め表示停止中は戻しません。良いですか。",
					MBBtns.OKCancel) != DialogResult.OK)
					return;
			}
			bLogStopAuto	= !bLogStopAuto;
		}
		/// <summary>
		/// Stores both tab indices as outer * 10 + inner, e.g. 2 and 3 give 23. A negative nTabPage
		/// leaves it unchanged.
		/// </summary>
		private void SaveTabPage() {
			if (nTabPage >= 0)
				nTabPage = taWatchFile.SelectedIndex * 10 + taSummary.SelectedIndex;
		}
		/// <summary>
		/// The item is enabled only while the queue is used, and its tooltip shows the current
		/// queue state.
		/// </summary>
		private void AddMenuLogQueueState(ContextMenuStrip oCt, ToolStripMenuItem oMi, string sMenu = "記録バッファー状況を記録", string sSc = "J", bool bSkipSet = true) {
			ToolStripMenuItem	oMiAdd	= AddMenuItem(oCt, oMi, sMenu, sSc, false, false, bLogQueue);
			if (bTipMenuInfo && bLogQueue)
				oMiAdd.ToolTipText = sLogQueueState(bSkipSet);
		}
		/// <summary>
		/// The state is also written as a management message while the display is stopped or
		/// paused.
		/// </summary>
		private void LogLogQueueState() {
			string	sMsg	= "記録バッファー使用状況　" + sLogQueueState(false);
			LogInfo(sMsg);
			if (bLogStop || bLogPause)
				WriteManageMessage(sMsg);
		}

		private void laWatch_Click(object sender, EventArgs e) {
			if (bLogStateClick) {
				if (bLogQueue)
					LogLogQueueState();
			}
		}

		/// <summary>
		/// The stop button is shown only when it is used and has more than 1 px of space before
		/// btFile. The pause button follows the visible stop button, or else the clear button, at
		/// the spacing between the clear and stop buttons.
		/// </summary>
		private void SetBtLogStopAndPause() {
			bool	bVisStop	= (bLogStopUse && btFile.Left - btLogStop.Right > 1);
			btLogStop.Visible	= bVisStop;
			btLogPause.Left		= (bVisStop ? btLogStop : btClearLog).Left + btLogStop.Left - btClearLog.Left;
			btLogPause.Visible	= (bLogQueue && bLogPauseUse && btFile.Left - btLogPause.Right > 1);
		}
		private void SwitchLogPause() {
			SwitchLogPause(!bLogPause);
		}
		/// <summary>
		/// nLogResumeCount resets on every call, but messages appear only when the state really
		/// changes, as tracked by bLogPausePrev. The pause message is left in sManageMessage for
		/// tmMngMsg to show later. The resume message is written at once and is logged as
		/// Information only for a full resume. Unpausing wakes or restarts the consumer thread.
		/// </summary>
		private void SwitchLogPause(bool bPause) {
			bLogPause			= bPause;
			nLogResumeCount		= 0;
			btLogPause.Text		= bLogPause ? (bLogResume ? "部分再開" : "再開") : "休止";
			if (bLogPause != bLogPausePrev) {
				bLogPausePrev	= bLogPause;
				string	sRemain	= (nLogQueue == 0) ? null : "（記録バッファー保持数 " + nLogQueue.ToString("#,0") + " 件）";
				if (bLogPause) {
					if (bLogPauseLogPa) {
						sManageMessage	= "休止" + sRemain;
						tmMngMsg.Start();
					}
				} else {
					if (bLogPauseLogRe) {
						WriteManageMessage((bLogResume ? "部分再開 " + nLogResume.ToString("#,0") + " 件" : "再開") + sRemain,
							true, null, false, bLogResume ? (EType?)null : EType.Information);
					}
				}
			}
			if (!bLogPause)
				StartDequeueIfNeeded();

			SetBtActiveColor(btLogPause, bLogPause);
			SetTooltipBtLogPause();
		}
		private void btLogPause_Click(object sender, EventArgs e) {
			SwitchLogPause();
		}
		private void StartDequeueIfNeeded() {
			// A null oLogDequeue means no consumer thread exists, so there is nothing to wake.
			if (oLogDequeue == null)
				return;

			// A thread that has finished is replaced by a new one, as a thread starts only once,
			// but a thread that has never started reports Unstarted, which this switch does not
			// handle. A sleeping background thread is woken only after it has reported ready.
			switch (oLogDequeue.ThreadState) {
				case ThreadState.Stopped:
					bLogDequeueReady	= false;
					// bLogDequeueReady is cleared before the start, so the new thread is not
					// interrupted until it has reached its sleep.
					oLogDequeue	= new Thread(new ThreadStart(DequeueLog), 1024) { IsBackground = true, Name = "DequeueLog" };
					oLogDequeue.Start();
					break;
				// Clearing the flag before Interrupt means a second call before the thread sleeps
				// again does not interrupt it twice.
				case ThreadState.WaitSleepJoin | ThreadState.Background:
					if (bLogDequeueReady) {
						bLogDequeueReady	= false;
						oLogDequeue.Interrupt();
					}
					break;
			}
		}
		/// <summary>
		/// The tooltip describes what the next click does: restart the display, or stop it and
		/// discard display output.
		/// </summary>
		private void SetTooltipBtLogStop() {
			ttGeneral.SetToolTip(btLogStop, bLogStop ? "記録表示を再開します。"
							: "記録表示を停止して破棄します。\r\n検出時の動作やファイル記録へは影響しません。");
		}
    }
}
