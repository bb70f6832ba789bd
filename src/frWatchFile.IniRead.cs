/*
 * Loads the saved settings for the watch window from an INI file into form fields and controls,
 * section by section, in a fixed order. Each key is optional. Most values are comma-separated
 * tuples that are split and parsed token by token. A bad or out-of-range tuple is handed to
 * bDefaultIniValue. Whenever bDefaultIniValue or a required bGetIniBool/bGetIniInt call returns
 * false, the read stops at once. The bInitializeError flag is cleared only after every key has
 * been handled, so callers can tell whether loading finished.
 */
namespace WatchFile {
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.IO;
	using System.Net.Mail;
	using System.Text.RegularExpressions;
	using System.Windows.Forms;
	using Library;

	public partial class frWatchFile : Form {
		private void ReadReproduceIni() {
			bool b;
			string s;
			string[] texargs;
			int n, m = 0;

			// Set before anything is read and cleared only at the very end, so any early return
			// leaves the form marked as not fully initialized.
			bInitializeError = true;
			// If the file itself cannot be loaded there is nothing to parse, and the error flag
			// stays set.
			if (!bReadIniFile()) {
				return;
			}
			// The bGetIniBool and bGetIniInt helpers handle bad values themselves, so a false
			// result is treated as fatal and ends the read.
			if (!bGetIniBool(csAppName, csWriteError, ref bWriteError)) {
				return;
			}
			if (!bGetIniInt(csAppName, csReportLevel, ref nReportLevel)) {
				return;
			}
			// bGetIniStr is true when the key exists, and the value is then taken from the shared
			// sIniLastStr. A missing key just keeps the current default, while a present but
			// unusable value goes through bDefaultIniValue.
			if (bGetIniStr(csAppName, csBufferSize)) {
				if (!bReadBufferSize(sIniLastStr)) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			if (!bGetIniBool(csAppName, csMain, cxMain)) {
				return;
			}
			// The form size is stored as "width,height" in unscaled units. The pair is DPI-scaled
			// before the range check, so the limits apply to the on-screen size. The size is
			// applied only if both fit between MinimumSize and the screen.
			if (bGetIniStr(csAppName, csFormSize)) {
				b = true;
				texargs = sIniLastStr.Split(',');
				if (texargs.Length == 2) {
					n = 0;
					if (int.TryParse(texargs[n++], out int w)) {
						if (int.TryParse(texargs[n++], out int h)) {
							w = DpiScl.Invoke(w);
							h = DpiScl.Invoke(h);
							if (w >= MinimumSize.Width && w <= oScreen.Width
							&& h >= MinimumSize.Height && h <= oScreen.Height) {
								Size = new Size(w, h);
								b = false;
							}
						}
					}
				}
				// The same pattern repeats for every tuple below: b starts true, is cleared only
				// when every token parsed, and a remaining true sends the value to
				// bDefaultIniValue.
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			// The location check uses the Size set just above, so it must run after the size key.
			// The window may be partly off screen. For example, with a width of 800, x = -700
			// passes because -700 + 800 >= 0, and x only has to be at or left of the screen's
			// right edge.
			if (bGetIniStr(csAppName, csLocation)) {
				b = true;
				texargs = sIniLastStr.Split(',');
				if (texargs.Length == 2) {
					n = 0;
					if (int.TryParse(texargs[n++], out int x)) {
						if (int.TryParse(texargs[n++], out int y)) {
							if ((x + Size.Width) >= 0 && x <= oScreen.Right
							&& (y + Size.Height) >= 0 && y <= oScreen.Bottom) {
								// The point is only stored here and flagged through bLocation,
								// rather than assigned to the form directly.
								oLocation = new Point(x, y);
								bLocation = true;
								b = false;
							}
						}
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			// Two enum-like tokens are converted into eFormState and eBtClose. Each field is
			// written as soon as its token converts, so if the second one fails, the first already
			// holds the new value.
			if (bGetIniStr(csAppName, csFormState)) {
				b = true;
				texargs = sIniLastStr.Split(',');
				if (texargs.Length == 2) {
					n = 0;
					if (bCnvFromStr(texargs[n++], ref eFormState)) {
						if (bCnvFromStr(texargs[n++], ref eBtClose)) {
							b = false;
						}
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			if (bGetIniStr(csAppName, csToolTip)) {
				b = true;
				texargs = sIniLastStr.Split(',');
				n = 0;
				if (texargs.Length == 2) {
					// The check state is copied to a local because a property cannot be passed by
					// ref. It is written back only after the conversion succeeds.
					var check = cxToolTip.CheckState;
					if (bCnvFromStr(texargs[n++], ref check)) {
						cxToolTip.CheckState = check;
						if (bCnvFromStr(texargs[n++], ref eTipMenu)) {
							b = false;
						}
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			// System tray settings are two tokens, both converted with bCnvFromStr.
			if (bGetIniStr(csAppName, csSysTrayIcon)) {
				b = true;
				texargs = sIniLastStr.Split(',');
				if (texargs.Length == 2) {
					n = 0;
					if (bCnvFromStr(texargs[n++], ref eSysTrayIcon)) {
						if (bCnvFromStr(texargs[n++], ref eTipSysTrayIcon)) {
							b = false;
						}
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			if (!bGetIniBool(csAppName, csSubfolder, cxSubFolder)) {
				return;
			}
			// The folder text is taken as is, with no validation.
			if (bGetIniStr(csAppName, csFolder)) {
				cmPath.Text = sIniLastStr;
			}
			if (bGetIniStr(csAppName, csFile)) {
				b = true;
				// The split is capped at four parts so the last field, the name text, may itself
				// contain commas. For "true,false,true,a,b" the name is "a,b".
				texargs = sIniLastStr.Split(new[] { ',' }, 4);
				n = 0;
				if (texargs.Length == 4) {
					if (bool.TryParse(texargs[n++], out bRegex)) {
						if (bool.TryParse(texargs[n++], out bool c)) {
							bRegexCase = c;
							if (bool.TryParse(texargs[n++], out c)) {
								bRegexCompile = c;
								tbName.Text = texargs[n++];
								b = false;
							}
						}
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			// Four tokens: history count (0 to cnHistoryMax), a restore flag, and two converted
			// options.
			if (bGetIniStr(csAppName, csHistory)) {
				b = true;
				texargs = sIniLastStr.Split(',');
				n = 0;
				if (texargs.Length == 4) {
					if (int.TryParse(texargs[n++], out m) && m >= 0 && m <= cnHistoryMax) {
						nHistory = m;
						if (bool.TryParse(texargs[n++], out bRestoreConfig)) {
							if (bCnvFromStr(texargs[n++], ref eHistDate)) {
								if (bCnvFromStr(texargs[n++], ref eHistConfig)) {
									b = false;
								}
							}
						}
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			// History entries are numbered keys with a three-digit suffix (suffix 000 for n = 0,
			// 007 for n = 7) and are read in order until one is missing. A missing key clears b
			// and ends the list normally.
			b = true;
			for(n = 0; n < cnHistoryMax; n++) {
				s = csHist + n.ToString("000");
				if (!bGetIniStr(csAppName, s)) {
					b = false;
					break;
				}
				// Each entry has five '|'-separated fields, with the split capped at five so the
				// last field may contain '|'. Field 0 is a hexadecimal long that
				// DateTime.FromBinary turns back into a date.
				texargs = sIniLastStr.Split(new[] { '|' }, 5);
				if (texargs.Length != 5 || !long.TryParse(texargs[0], System.Globalization.NumberStyles.HexNumber, null, out long w)) {
					// A malformed entry leaves b true and n below cnHistoryMax, so the check after
					// the loop reports it through bDefaultIniValue. Entries read before it stay in
					// the list.
					break;
				}
				var dt = DateTime.FromBinary(w);
				s = texargs[1];
				var name = texargs[4];
				if (!bool.TryParse(texargs[3], out bool c)) {
					break;
				}
				// The constructor arguments are taken out of stored order: field 2, the bool,
				// field 4, the date, then field 1.
				cmPath.Items.Add(new clHistory(texargs[2], c, name, dt, s));
			}
			// If every numbered slot was present, the loop ran to the limit and n equals
			// cnHistoryMax, so nothing is reported.
			if (b && n < cnHistoryMax) {
				if (!bDefaultIniValue()) {
					return;
				}
			}
			// Four tokens: the cxEach check, a qualify flag, and two converted qualify settings.
			if (bGetIniStr(csAppName, csWatch)) {
				b = true;
				texargs = sIniLastStr.Split(',');
				if (texargs.Length == 4) {
					n = 0;
					if (bool.TryParse(texargs[n++], out bool c)) {
						cxEach.Checked = c;
						if (bool.TryParse(texargs[n++], out bWatchQualify)) {
							if (bCnvFromStr(texargs[n++], ref eWatchQualifySet)) {
								if (bCnvFromStr(texargs[n++], ref eWatchQualifyMon)) {
									b = false;
								}
							}
						}
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			if (bGetIniStr(csAppName, csWatchItem)) {
				texargs = sIniLastStr.Split(',');
				// The stored flags must match oaWatchItem one for one. A count mismatch goes
				// straight to the default handler without touching any checkbox.
				b = (texargs.Length != oaWatchItem.Length) ? false : true;
				if (b) {
					n = 0;
					for(; n < texargs.Length; n++) {
						if (!bool.TryParse(texargs[n], out bool c)) {
							break;
						}
						oaWatchItem[n].Checked = c;
					}
					// If the loop broke early, n is short of the length and the value counts as
					// bad. The checkboxes set before the break keep their new state.
					b = (n == texargs.Length) ? false : true;
				}
				else {
					b = true;
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			if (!bGetIniBool(csAppName, csToNormal, cxNormal)) {
				return;
			}
			if (bGetIniStr(csAppName, csFlipIcon)) {
				texargs = sIniLastStr.Split(',');
				b = true;
				if (texargs.Length == 3) {
					n = 0;
					if (bool.TryParse(texargs[n++], out bool c)) {
						cxIcon.Checked = c;
						if (bool.TryParse(texargs[n++], out bIconTimer)) {
							// The flip-icon timer must be strictly positive. Zero or a negative
							// value sends the whole tuple to the default handler.
							if (bCnvFromStr(texargs[n++], ref m) && m > 0) {
								nIconTimer = m;
								b = false;
							}
						}
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			if (!bGetIniBool(csAppName, csRaise, cxRaise)) {
				return;
			}
			if (!bGetIniBool(csAppName, csForceRaise, ref bForceRaise)) {
				return;
			}
			if (!bGetIniBool(csAppName, csTopMost, cxTopMost)) {
				return;
			}
			// The run-command tuple has exactly nine tokens, parsed in order, and any failure
			// stops the chain at that point.
			if (bGetIniStr(csAppName, csRunCommand)) {
				texargs = sIniLastStr.Split(',');
				n = 0;
				b = true;
				if (texargs.Length == 9) {
					if (bool.TryParse(texargs[n++], out bool c)) {
						cxRunCmd.Checked = c;
						if (bool.TryParse(texargs[n++], out c)) {
							// The stored flag is the inverse of bAllowSet, so true in the file
							// means setting is not allowed.
							bAllowSet = !c;
							// The command delay accepts zero but not negative values.
							if (int.TryParse(texargs[n++], out m) && m >= 0) {
								nCmdDelay = m;
								if (bool.TryParse(texargs[n++], out bCmdExitAsk)) {
									if (bool.TryParse(texargs[n++], out bDebugCmd)) {
										if (bCnvFromStr(texargs[n++], ref eCmdView)) {
											// The sound text is taken verbatim and is never
											// validated, so it cannot by itself make the tuple
											// fail.
											sCmdViewSound = texargs[n++];
											if (bCnvFromStr(texargs[n++], ref eCmdMailBt)) {
												if (bool.TryParse(texargs[n++], out c)) {
													cxCmdMinimize.Checked = c;
													b = false;
												}
											}
										}
									}
								}
							}
						}
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			// The command and its arguments are separated by a tab. If there is no tab, only the
			// command box is filled and the argument box keeps its current text.
			if (bGetIniStr(csAppName, csCommand)) {
				texargs = sIniLastStr.Split('\t');
				tbRunCmd.Text = texargs[0];
				if (texargs.Length > 1) {
					tbRunArg.Text = texargs[1];
				}
			}
			// The mail tuple has ten tokens. The three numeric limits must each be zero or more.
			if (bGetIniStr(csAppName, csSendMail)) {
				texargs = sIniLastStr.Split(',');
				n = 0;
				b = true;
				if (texargs.Length == 10) {
					if (bool.TryParse(texargs[n++], out bool c)) {
						cxSendMail.Checked = c;
						if (bool.TryParse(texargs[n++], out bMailAttach)) {
							if (int.TryParse(texargs[n++], out m) && m >= 0) {
								nMailAttMax = m;
								if (int.TryParse(texargs[n++], out m) && m >= 0) {
									nMailAttMargin = m;
									if (int.TryParse(texargs[n++], out m) && m >= 0) {
										lMailAttSizeMax = m;
										if (bool.TryParse(texargs[n++], out bDebugMail)) {
											if (bCnvFromStr(texargs[n++], ref eMailView)) {
												if (bool.TryParse(texargs[n++], out bViewSimple)) {
													if (bCnvFromStr(texargs[n++], ref bMailViewSend)) {
														sMailViewSound = texargs[n++];
														b = false;
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			if (!bGetIniBool(csAppName, csUseSsl, cxUseTls)) {
				return;
			}
			if (bGetIniStr(csAppName, csPort)) {
				// bPortInput records whether a port was written at all, so an empty value means no
				// port was entered.
				bPortInput = (sIniLastStr != "") ? true : false;
				tbPort.Text = sIniLastStr;
			}
			if (bGetIniStr(csAppName, csMailFrom)) {
				tbMailFrom.Text = sIniLastStr;
			}
			if (bGetIniStr(csAppName, csMailTo)) {
				tbMailTo.Text = sIniLastStr;
			}
			if (bGetIniStr(csAppName, csMailReplyTo)) {
				// The reply-to list is replaced only when the trimmed value is non-empty. Each
				// address is trimmed and parsed by MailAddress.
				s = sIniLastStr.Trim();
				if (s != "") {
					loReplyTo = new List<MailAddress>();
					texargs = s.Split(caComma);
					foreach (var dat in texargs) {
						try {
							loReplyTo.Add(new MailAddress(dat.Trim()));
						} catch {
							if (!bDefaultIniValue()) {
								return;
							}
						}
					}
				}
			}
			if (bGetIniStr(csAppName, csMailMessage)) {
				n = 0;
				// The value is split only at the first comma, so the message part may contain
				// commas freely.
				texargs = sIniLastStr.Split(new[] { ',' }, 2);
				// Here b is true when the key is malformed: either there is no comma, or the flag
				// before the comma is not a bool.
				b = (texargs.Length == 2) ? false : true;
				if (!b) {
					b = (bool.TryParse(texargs[0], out bMailSpec)) ? false : true;
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
				// The message is still read whenever a comma was present, even if the flag failed
				// and the default handler let the read continue.
				if (texargs.Length == 2) {
					ReadMailMessage(texargs[1], out oMailSpecific.sSubject, out oMailSpecific.sBody);
				}
			}
			if (bGetIniStr(csAppName, csSmtpServer)) {
				tbSmtpServer.Text = sIniLastStr;
			}
			if (bGetIniStr(csAppName, csCredential)) {
				// The value picks one of the oaRadio buttons by index, so it must lie between 0
				// and oaRadio.Length - 1.
				if (!int.TryParse(sIniLastStr, out m) || m < 0 || m > oaRadio.Length - 1) {
					if (!bDefaultIniValue()) {
						return;
					}
				} else {
					oaRadio[m].Checked = true;
				}
			}
			if (bGetIniStr(csAppName, csMailUser)) {
				tbUser.Text = sIniLastStr;
			}
			if (bGetIniStr(csAppName, csPassword)) {
				// The stored password is decrypted with sCodeKey. The plain text begins with a
				// three-digit length, followed by the password, and only that many characters
				// after the prefix are used.
				s = sDecryptDes(sIniLastStr, sCodeKey());
				if (s.Length < 3 || !int.TryParse(s.Substring(0, 3), out m)) {
					if (!bDefaultIniValue()) {
						return;
					}
				} else {
					tbPassword.Text = s.Substring(3, m);
				}
			}
			// Two non-negative integers: the mail character limit and the mail delay.
			if (bGetIniStr(csAppName, csMailCollect)) {
				texargs = sIniLastStr.Split(',');
				b = true;
				if (texargs.Length == 2 && int.TryParse(texargs[0], out m) && m >= 0) {
					nMailCharMax = m;
					if (int.TryParse(texargs[1], out m) && m >= 0) {
						nMailDelay = m;
						b = false;
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			if (!bGetIniBool(csAppName, csMailConfig, ref bMailConfig)) {
				return;
			}
			if (bGetIniStr(csAppName, csMailError)) {
				// The first comma separates the enable flag from an escaped text block.
				// Regex.Unescape restores characters such as newlines from their escape sequences.
				texargs = sIniLastStr.Split(new[] { ',' }, 2);
				b = true;
				if (texargs.Length == 2 && bool.TryParse(texargs[0], out bool c)) {
					bMailError = c;
					s = Regex.Unescape(texargs[1]);
					// The unescaped text is split at its first two newlines into recipient,
					// subject and body. The body keeps any further newlines, which are then
					// widened to CRLF. Fewer than two newlines makes the value bad.
					texargs = s.Split(new[] { '\n' }, 3);
					if (texargs.Length == 3) {
						n = 0;
						oMailError.sTo = texargs[n++];
						oMailError.sSubject = texargs[n++];
						oMailError.sBody = texargs[n++].Replace("\n", "\r\n");
						b = false;
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			if (bGetIniStr(csAppName, csLogCharMax)) {
				b = true;
				if (int.TryParse(sIniLastStr, out m)) {
					// bLogCharMaxError returns true when the number is unacceptable, so only a
					// false result accepts it.
					if (!bLogCharMaxError(m)) {
						b = false;
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			if (bGetIniStr(csAppName, csLogDelRate)) {
				// The deletion rate is a percentage and must lie between 0 and 100 inclusive.
				if (!double.TryParse(sIniLastStr, out double rate) || (rate < 0.0 || rate > 100.0)) {
					if (!bDefaultIniValue()) {
						return;
					}
				} else {
					dLogDelRate = rate;
				}
			}
			if (!bGetIniBool(csAppName, csLogWordWrap, cxWordWrap)) {
				return;
			}
			if (!bGetIniBool(csAppName, csLogAbsPath, cxAbsPath)) {
				return;
			}
			if (bGetIniStr(csAppName, csLogFile)) {
				b = true;
				// The split is capped at three parts so the log file path, the last field, may
				// contain commas. bLogFileInput is true only when a path is given.
				texargs = sIniLastStr.Split(new[] { ',' }, 3);
				n = 0;
				if (texargs.Length == 3) {
					if (bCnvFromStr(texargs[n++], ref eLogFile)) {
						if (bool.TryParse(texargs[n++], out bLogAutoFlush)) {
							bLogFileInput = (texargs[n] != "") ? true : false;
							tbLogFile.Text = texargs[n];
							b = false;
						}
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			// The encoding name is stored as text and is not checked here.
			if (bGetIniStr(csAppName, csEncoding)) {
				sEncoding = sIniLastStr;
			}
			// Two non-negative integers for the free-disk threshold and the check setting.
			if (bGetIniStr(csAppName, csLogDiskFree)) {
				b = true;
				texargs = sIniLastStr.Split(',');
				if (texargs.Length == 2 && int.TryParse(texargs[0], out m) && m >= 0) {
					nLogDiskFree = m;
					if (int.TryParse(texargs[1], out m) && m >= 0) {
						nLogCheck = m;
						b = false;
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			if (bGetIniStr(csAppName, csInhibitTime)) {
				b = true;
				texargs = sIniLastStr.Split(',');
				if (texargs.Length == 2 && int.TryParse(texargs[0], out m)) {
					// Negative inhibit times are clamped to zero instead of being rejected. Only
					// non-numeric tokens make the tuple bad.
					nCmdInhibit = (m < 0) ? 0 : m;
					if (int.TryParse(texargs[1], out m)) {
						nMailInhibit = (m < 0) ? 0 : m;
						b = false;
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			if (bGetIniStr(csAppName, csCmdRun)) {
				// This value is parsed with Enum.TryParse rather than bCnvFromStr.
				if (!Enum.TryParse(sIniLastStr, out eCmdRun)) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			if (bGetIniStr(csAppName, csReWatch)) {
				b = true;
				texargs = sIniLastStr.Split(',');
				if (texargs.Length == 4 && bool.TryParse(texargs[0], out bool c)) {
					cxReWatch.Checked = c;
					// The re-watch delay is limited to 0 through 86400.
					if (int.TryParse(texargs[1], out m) && m >= 0 && m <= 86400) {
						nReWatchDelay = m;
						if (bool.TryParse(texargs[2], out bReWatchReStart) && bool.TryParse(texargs[3], out bReWatchStopImed)) {
							b = false;
						}
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			if (!bGetIniBool(csAppName, csClear, cxClear)) {
				return;
			}
			if (bGetIniStr(csAppName, csLogColor)) {
				if (!int.TryParse(sIniLastStr, out m) || m < 0 || m > 2) {
					if (!bDefaultIniValue()) {
						return;
					}
				} else {
					// The stored number maps 0 to Unchecked, 1 to Indeterminate and 2 to Checked.
					cxColor.CheckState = (m == 1) ? CheckState.Indeterminate : (m == 0) ? CheckState.Unchecked : CheckState.Checked;
				}
			}
			// The log colors are stored ten per key, under csLogColor followed by the chunk
			// number. Chunk n2 covers saType entries n2*10 to n2*10+9.
			for(int n2 = 0 ; n2 * 10 < saType.Length ; n2++) {
				m = n2 * 10;
				if (bGetIniStr(csAppName, csLogColor + n2.ToString())) {
					texargs = sIniLastStr.Split(',');
					// Every chunk but the last must hold exactly ten values, and the last must
					// hold exactly the remainder. For example, with 25 types, chunks 0 and 1 need
					// 10 values each and chunk 2 needs 5 (20 + 5 = 25).
					b = (m + 10 < saType.Length) ? (texargs.Length != 10) : (m + texargs.Length != saType.Length);
					if (!b) {
						for(int ii = 0; ii < texargs.Length; ii++) {
							int i1 = m + ii;
							if (i1 >= saType.Length) {
								break;
							}
							// Each value is hexadecimal. A parse failure stops the chunk, leaving
							// the colors before it already updated.
							b = !int.TryParse(texargs[ii], System.Globalization.NumberStyles.HexNumber, null, out n);
							if (b) {
								break;
							}
							// The alpha byte is forced to 0xff, so the stored value supplies only
							// RGB and every color is opaque.
							oaColor[i1] = Color.FromArgb(n | unchecked((int)0xff000000));
						}
					}
					if (b) {
						if (!bDefaultIniValue()) {
							return;
						}
					}
				}
			}
			if (!bGetIniBool(csAppName, csCopyWithFormat, ref bWithFormat)) {
				return;
			}
			if (!bGetIniBool(csAppName, csCompatiAcrord, ref bCompatiAcrord)) {
				return;
			}
			// The error-pane tuple has thirteen tokens. The pane line limit must lie between
			// cnRtbMaxMin and cnRtbMaxMax.
			if (bGetIniStr(csAppName, csErrorInfo)) {
				texargs = sIniLastStr.Split(',');
				b = true;
				n = 0;
				if (texargs.Length == 13) {
					if (bCnvFromStr(texargs[n++], ref eRtError)) {
						if (bool.TryParse(texargs[n++], out bErrorAndInfo)) {
							if (int.TryParse(texargs[n++], out m) && m >= cnRtbMaxMin && m <= cnRtbMaxMax) {
								nRtErrorMax = m;
								if (int.TryParse(texargs[n++], out nRtErrorHeight)) {
									if (bool.TryParse(texargs[n++], out bErrorClearStart)) {
										if (bool.TryParse(texargs[n++], out bErrorClearBt)) {
											if (bool.TryParse(texargs[n++], out bHeightSubMenu)) {
												if (bStrToColor(texargs[n++], ref oRtErrorBgColor)) {
													if (bool.TryParse(texargs[n++], out bErrorIcon)) {
														if (bool.TryParse(texargs[n++], out bErrorIconAuto)) {
															// The error icon value must be at least 100.
															if (int.TryParse(texargs[n++], out m) && m >= 100) {
																nErrorIcon = m;
																if (bCnvFromStr(texargs[n++], ref eErrorSound)) {
																	sErrorSound = texargs[n++];
																	b = false;
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			// Both the command limit and the mail limit must be at least 1, and each is followed
			// by its enable flag.
			if (bGetIniStr(csAppName, csCmdMailMax)) {
				texargs = sIniLastStr.Split(',');
				b = true;
				if (texargs.Length == 4) {
					n = 0;
					if (int.TryParse(texargs[n++], out m) && m >= 1) {
						nCmdMax = m;
						if (bool.TryParse(texargs[n++], out bCmdMax)) {
							if (int.TryParse(texargs[n++], out m) && m >= 1) {
								nMailMax = m;
								if (bool.TryParse(texargs[n++], out bMailMax)) {
									b = false;
								}
							}
						}
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			if (bGetIniStr(csAppName, csOpenLogFile)) {
				texargs = sIniLastStr.Split(',');
				b = true;
				if (texargs.Length == 2) {
					if (bool.TryParse(texargs[0], out bool c)) {
						bUseNotepad = c;
						s = texargs[1];
						// The viewer path may be empty, which keeps the current sOpenLog, or must
						// name an existing file. Any other path makes the whole value bad,
						// including the Notepad flag already stored.
						if (s.Length == 0 || (s.Length > 0 && File.Exists(s))) {
							if (s.Length > 0) {
								sOpenLog = s;
							}
							b = false;
						}
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			// Twelve integers give size and location for three dialogs, in the order mail, mail
			// view, command view. The sizes are DPI-scaled and the locations are kept raw.
			if (bGetIniStr(csAppName, csDialog)) {
				texargs = sIniLastStr.Split(',');
				b = true;
				if (texargs.Length == 12) {
					n = 0;
					if (int.TryParse(texargs[n++], out m)) {
						oFmMailSize.Width = DpiScl.Invoke(m);
						if (int.TryParse(texargs[n++], out m)) {
							oFmMailSize.Height = DpiScl.Invoke(m);
							if (int.TryParse(texargs[n++], out m)) {
								oFmMailLoc.X = m;
								if (int.TryParse(texargs[n++], out m)) {
									oFmMailLoc.Y = m;
									if (int.TryParse(texargs[n++], out m)) {
										oFmMailViewSize.Width = DpiScl.Invoke(m);
										if (int.TryParse(texargs[n++], out m)) {
											oFmMailViewSize.Height = DpiScl.Invoke(m);
											if (int.TryParse(texargs[n++], out m)) {
												oFmMailViewLoc.X = m;
												if (int.TryParse(texargs[n++], out m)) {
													oFmMailViewLoc.Y = m;
													if (int.TryParse(texargs[n++], out m)) {
														oFmCmdViewSize.Width = DpiScl.Invoke(m);
														if (int.TryParse(texargs[n++], out m)) {
															oFmCmdViewSize.Height = DpiScl.Invoke(m);
															if (int.TryParse(texargs[n++], out m)) {
																oFmCmdViewLoc.X = m;
																if (int.TryParse(texargs[n++], out m)) {
																	oFmCmdViewLoc.Y = m;
																	b = false;
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			if (!bGetIniBool(csAppName, csNoDpiDialog, ref bNoDpiDialog)) {
				return;
			}
			// Fourteen tokens. The two marker tokens must each be exactly one character, and that
			// character is stored.
			if (bGetIniStr(csAppName, csOther)) {
				texargs = sIniLastStr.Split(',');
				b = true;
				if (texargs.Length == 14) {
					n = 0;
					if (bool.TryParse(texargs[n++], out bShowTabOnOff) && texargs[n].Length == 1) {
						cOnMark = texargs[n++][0];
						if (texargs[n].Length == 1) {
							cOnDebug = texargs[n++][0];
							if (int.TryParse(texargs[n++], out nTabPage)) {
								if (bool.TryParse(texargs[n++], out bExpandEnv)) {
									if (bCnvFromStr(texargs[n++], ref eVariable)) {
										if (bCnvFromStr(texargs[n++], ref eEnvVar)) {
											if (bool.TryParse(texargs[n++], out bQuitForce)) {
												if (bool.TryParse(texargs[n++], out bool c)) {
													cxPlaySound.Checked = c;
													sPlaySound = texargs[n++];
													if (bool.TryParse(texargs[n++], out bPlaySoundClear)) {
														// nViewAdjust accepts zero or more.
														if (int.TryParse(texargs[n++], out m) && m >= 0) {
															nViewAdjust = m;
															if (bool.TryParse(texargs[n++], out bPlaySoundOver)) {
																if (bool.TryParse(texargs[n++], out bViewIndep)) {
																	b = false;
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			// The key names from Other01 on are literal strings rather than cs constants.
			if (bGetIniStr(csAppName, "Other01")) {
				texargs = sIniLastStr.Split(',');
				b = true;
				if (texargs.Length == 11) {
					n = 0;
					if (bool.TryParse(texargs[n++], out bPlaySoundTimer)) {
						if (int.TryParse(texargs[n++], out m) && m > 0) {
							nPlaySoundTimer = m;
							s = texargs[n++];
							// Only the first character of the delimiter token is used, and an
							// empty token is rejected.
							if (s != "") {
								cDelimiterName = s[0];
								if (bool.TryParse(texargs[n++], out bShowAllowMenu)) {
									if (bool.TryParse(texargs[n++], out bShortCut)) {
										if (bool.TryParse(texargs[n++], out bMenuDetail)) {
											if (bool.TryParse(texargs[n++], out bSoundAck)) {
												// The converted value goes into a temporary and is
												// copied back only on success, so a failed
												// conversion leaves eViewAdjust unchanged.
												var evTmp = eViewAdjust;
												if (bCnvFromStr(texargs[n++], ref evTmp)) {
													eViewAdjust = evTmp;
													// Because commas already separate the tokens,
													// several values inside one token are joined with
													// '|' and turned back into a ", " list before
													// conversion. For example, "A|B" becomes "A, B".
													if (bCnvFromStr(texargs[n++].Replace("|", ", "), ref eTitleText)) {
														if (bool.TryParse(texargs[n++], out bMouseMiddle)) {
															var wrTmp = eLogJustify;
															if (bCnvFromStr(texargs[n++].Replace("|", ", "), ref wrTmp)) {
																eLogJustify = wrTmp;
																b = false;
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			if (bGetIniStr(csAppName, "Other02")) {
				texargs = sIniLastStr.Split(',');
				b = true;
				if (texargs.Length == 3) {
					n = 0;
					var enSeparate = ESeparate.None;
					// The separate mode starts from ESeparate.None. The period that follows must
					// be at least 10.
					if (bCnvFromStr(texargs[n++].Replace("|", ", "), ref enSeparate)) {
						eLogSeparate = enSeparate;
						if (int.TryParse(texargs[n++], out m) && m >= 10) {
							nLogSeparate = m;
							// The last token is parsed as an unsigned integer straight into
							// uConfigNormal.
							if (uint.TryParse(texargs[n++], out uConfigNormal)) {
								b = false;
							}
						}
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			if (bGetIniStr(csAppName, "Other03")) {
				texargs = sIniLastStr.Split(',');
				b = true;
				// Thirteen tokens of log stop, queue, pause and resume options. The skip count
				// must be at least 1 and the leave count at least 0.
				if (texargs.Length == 13) {
					n = 0;
					if (bool.TryParse(texargs[n++], out bLogStopUse)) {
						if (bool.TryParse(texargs[n++], out bLogStopAutoUse)) {
							if (bool.TryParse(texargs[n++], out bLogStopAuto)) {
								if (bool.TryParse(texargs[n++], out bLogQueue)) {
									if (bool.TryParse(texargs[n++], out bLogQueueSkip)) {
										if (int.TryParse(texargs[n++], out m) && m >= 1) {
											nLogQueueSkip = m;
											if (int.TryParse(texargs[n++], out m) && m >= 0) {
												nLogQueueLeave = m;
												if (bool.TryParse(texargs[n++], out bMngMsgDate)) {
													if (bool.TryParse(texargs[n++], out bLogPauseUse)) {
														if (int.TryParse(texargs[n++], out nLogQueueSize)) {
															if (bool.TryParse(texargs[n++], out bLogQueueOvfError)) {
																if (bool.TryParse(texargs[n++], out bLogResumeUse)) {
																	if (bool.TryParse(texargs[n++], out bLogResumeSet)) {
																		b = false;
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			// Ten tokens. bStrToColor fills the button back and fore colors by ref, and the final
			// flag goes to bLogStateClick.
			if (bGetIniStr(csAppName, "Other04")) {
				texargs = sIniLastStr.Split(',');
				b = true;
				if (texargs.Length == 10) {
					n = 0;
					if (int.TryParse(texargs[n++], out nLogResume)) {
						if (bool.TryParse(texargs[n++], out bLogResumeStop)) {
							if (bool.TryParse(texargs[n++], out bLogPauseLogPa)) {
								if (bool.TryParse(texargs[n++], out bLogPauseLogRe)) {
									if (bool.TryParse(texargs[n++], out bLogStopLogSt)) {
										if (bool.TryParse(texargs[n++], out bLogStopLogRe)) {
											if (bool.TryParse(texargs[n++], out bBtColor)) {
												if (bStrToColor(texargs[n++], ref oBtBackColor)) {
													if (bStrToColor(texargs[n++], ref oBtForeColor)) {
														if (bool.TryParse(texargs[n++], out bool c)) {
															bLogStateClick = c;
															b = false;
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			// Six tokens. The path highlight colors are written directly into the static fields of
			// HandlePath.
			if (bGetIniStr(csAppName, "Other05")) {
				texargs = sIniLastStr.Split(',');
				b = true;
				if (texargs.Length == 6) {
					n = 0;
					if (bool.TryParse(texargs[n++], out bHighlightPath)) {
						if (bStrToColor(texargs[n++], ref HandlePath.oFgColor)) {
							if (bStrToColor(texargs[n++], ref HandlePath.oBgColor)) {
								if (bool.TryParse(texargs[n++], out bCopyPathAbs)) {
									if (bCnvFromStr(texargs[n++], ref eCopyPath)) {
										if (bCnvFromStr(texargs[n++], ref eCopyPathNl)) {
											b = false;
										}
									}
								}
							}
						}
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			if (bGetIniStr(csAppName, "Other06")) {
				texargs = sIniLastStr.Split(',');
				b = true;
				if (texargs.Length == 4) {
					n = 0;
					if (bCnvFromStr(texargs[n++].Replace("|", ", "), ref ePathMenu)) {
						if (bool.TryParse(texargs[n++], out bConfigDesc)) {
							if (bool.TryParse(texargs[n++], out bConfigAbbr)) {
								// The interval is parsed into a copy of the current value and
								// written back only after a successful conversion.
								int acTmp = AboutC.Interval;
								if (bCnvFromStr(texargs[n++], ref acTmp)) {
									AboutC.Interval = acTmp;
									b = false;
								}
							}
						}
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			// The remaining keys come from the csSummary section rather than csAppName.
			if (!bGetIniBool(csSummary, csSummary, cxSummary)) {
				return;
			}
			if (!bGetIniBool(csSummary, csVertical, cxVertical)) {
				return;
			}
			// Both pane lengths are DPI-scaled right after parsing. They are written to the fields
			// even if the second token later fails.
			if (bGetIniStr(csSummary, csPane2Length)) {
				b = true;
				texargs = sIniLastStr.Split(',');
				if (texargs.Length == 2 && int.TryParse(texargs[0], out nVerticalWidth)) {
					nVerticalWidth = DpiScl.Invoke(nVerticalWidth);
					if (int.TryParse(texargs[1], out nHorizontalHeight)) {
						nHorizontalHeight = DpiScl.Invoke(nHorizontalHeight);
						b = false;
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			// One width per summary column. The count must match the list view's columns, and each
			// width must lie between 0 and the screen width.
			if (bGetIniStr(csSummary, csColumnWidth)) {
				b = true;
				texargs = sIniLastStr.Split(',');
				if (texargs.Length == lvSummary.Columns.Count) {
					n = 0;
					for(; n < texargs.Length; n++) {
						if (!int.TryParse(texargs[n], out m) || m < 0 || m > oScreen.Width) {
							break;
						}
						lvSummary.Columns[n].Width = m;
					}
					// If the loop stopped early, n is short of the length and the value is
					// reported. Columns before the failing one keep their new widths.
					b = (n < texargs.Length) ? true : false;
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			if (bGetIniStr(csSummary, csUpdateRate)) {
				// The stored rate is in thousandths and is converted to the control's decimal
				// unit. For example, 500 gives 0.5, which must fall within the ndUpdate range.
				b = !int.TryParse(sIniLastStr, out m);
				if (!b) {
					decimal dValue = m * 0.001m;
					b = (dValue < ndUpdate.Minimum || dValue > ndUpdate.Maximum) ? true : false;
					if (!b) {
						ndUpdate.Value = dValue;
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			// Three tokens: the average value, a time-unit index into cmTimeUnit, and the digit
			// count. Each must fit its control's range.
			if (bGetIniStr(csSummary, csAverage)) {
				b = true;
				texargs = sIniLastStr.Split(',');
				if (texargs.Length == 3) {
					n = 0;
					if (decimal.TryParse(texargs[n++], out decimal dValue)
					 && !(dValue < ndAverage.Minimum || dValue > ndAverage.Maximum)) {
						ndAverage.Value = dValue;
						if (int.TryParse(texargs[n++], out m) && m >= 0 && m < cmTimeUnit.Items.Count) {
							cmTimeUnit.SelectedIndex = m;
							if (decimal.TryParse(texargs[n++], out dValue)
							 && !(dValue < ndDigit.Minimum || dValue > ndDigit.Maximum)) {
								ndDigit.Value = dValue;
								b = false;
							}
						}
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			if (!bGetIniInt(csSummary, csDeltaTime, ndDelta)) {
				return;
			}
			if (!bGetIniBool(csSummary, csDisplayZero, cxDisplayZero)) {
				return;
			}
			if (!bGetIniBool(csSummary, csErrorEach, cxErrorEach)) {
				return;
			}
			if (bGetIniStr(csSummary, csDisplayIndex)) {
				// Unlike the other blocks, b here means success. It is set only when every column
				// received a valid display index between 0 and the column count minus 1.
				b = false;
				texargs = sIniLastStr.Split(',');
				int ln = lvSummary.Columns.Count;
				if (texargs.Length == ln) {
					n = 0;
					for(; n < ln; n++) {
						if (!int.TryParse(texargs[n], out m) || m < 0 || m >= ln) {
							break;
						}
						lvSummary.Columns[n].DisplayIndex = m;
					}
					if (n >= ln) {
						b = true;
					}
				}
				if (!b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			// Two bools controlling interval adjustment for the update rate and the delta time.
			if (bGetIniStr(csSummary, csAdjustInterval)) {
				b = true;
				texargs = sIniLastStr.Split(',');
				if (texargs.Length == 2 && bool.TryParse(texargs[0], out bAdjustIntervalUpdate)) {
					if (bool.TryParse(texargs[1], out bAdjustIntervalDeltat)) {
						b = false;
					}
				}
				if (b) {
					if (!bDefaultIniValue()) {
						return;
					}
				}
			}
			// Reached only when every key was handled without an abort, so the form is marked as
			// properly initialized.
			bInitializeError = false;
		}
	}
}
