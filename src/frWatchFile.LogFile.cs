/*
 * Opens and closes a pair of log files, a main log and a summary log, and also handles the summary
 * context menu, the split panels, summary colouring, the buffer size, the watch-settings code and
 * the timed quit. cxLogFile_CheckedChanged is the core: bParseLogFilePath turns the user's text
 * into both file paths, then the folder, drive and free space are checked, the user may be asked
 * whether to overwrite or append, and bOpenLogFile opens oWriter and oWriterSummary. The two
 * writers are opened and closed together. The shared bDisable flag is set whenever code resets
 * cxLogFile.Checked, so that the reset does not run the open or close logic again.
 */
using System;
using System.IO;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Management;
using System.Media;
using Microsoft.Win32;
using Library;

namespace WatchFile
{
	#region === パブリック・クラス ============================

	public partial class frWatchFile : Form
	{
//*****************************************************************

		#region === メイン処理 ================================

		private void oCtMenuSummary_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// The text of the clicked item picks the action; an empty result matches case "" and
			// does nothing.
			string sMenu = sMenuClicked(e);

			switch (sMenu)
			{
				case "サマリをコピーする":
					bCopySummary(false);
					break;

				case "監視を開始する":
				case "監視を停止する":
					WatchStartStopClicked(e);
					break;

				case "サマリ設定を既定値に戻す":
					// Each control's Tag holds its default value, restored by unboxing, so the Tag
					// must hold exactly decimal, int or bool as cast here, or an
					// InvalidCastException is thrown.
					ndUpdate.Value = (decimal)ndUpdate.Tag;
					ndAverage.Value = (decimal)ndAverage.Tag;
					cmTimeUnit.SelectedIndex = (int)cmTimeUnit.Tag;
					ndDigit.Value = (decimal)ndDigit.Tag;
					ndDelta.Value = (decimal)ndDelta.Tag;
					cxDisplayZero.Checked = (bool)cxDisplayZero.Tag;
					cxErrorEach.Checked = (bool)cxErrorEach.Tag;
					break;

				case "説明書を開く":
					// naHelpPage lists the main tabs' pages first, so a summary tab's page is
					// offset by the main tab count; with 4 main tabs and summary tab 1 selected,
					// index 5 is shown.
					Program.ShowHelp(Program.naHelpPage[taWatchFile.TabPages.Count + taSummary.SelectedIndex]);
					break;

				case "終了する":
					bCloseForm = true;
					Close();
					break;

				case "":
					break;

				default:
					// The value labels and the colour item count as known items that need no work
					// here, and bControlItemClicked returns true for items it handled; only an
					// item matched by none of these is reported, and only in the development
					// environment.
					if (sMenu == laUpdate.Text
						|| sMenu == laAverage.Text
						|| sMenu == laDigit.Text
						|| sMenu == laDelta.Text
						|| sMenu == "色分け表示"
						|| bControlItemClicked(sMenu, e))
					{
						break;
					}

					if (Program.bDevEnv) MsgBoxA.MBox("oCtMenuSummary_ItemClicked(): Undefined: " + sMenu);
					break;
			}
		}


		//*************************************************************************
		//
		// メソッド ProgramError
		// [機　能] プログラム誤りを知らせる。
		//
		//*************************************************************************
		private void ProgramError(string sMsg)
		{
			// Shows the fixed apology text followed by the caller's message, with an OK button and
			// an error icon.
			MsgBoxA.MBox(
				"m(_ _)m 予期しない状況になりました。" +
				"\r\nプログラム誤り、システム障害、等の可能性があります。" +
				"\r\n" + sMsg,
				MsgBoxA.MBBtns.OK, MsgBoxA.MBIcon.Error);
		}


		//*************************************************************************
		//
		// メソッド rtHelp_LinkClicked
		// [機　能] リンクがクリックされたら、ナビゲートする。
		// [引　数] (通知元)
		// [引　数] (イベント)
		//
		//*************************************************************************
		private void rtHelp_LinkClicked(
			object sender,
			System.Windows.Forms.LinkClickedEventArgs e)
		{
			// Every link in the help text opens help page 0, whatever link was clicked.
			Program.ShowHelp(0);
		}


		//*************************************************************************
		//
		// メソッド oSplitContainer_Panel1_DoubleClick
		// [機　能] サマリパネルをダブルクリックされたら、排他的に切り替える。
		// [引　数] (通知元) 分割コンテナ
		// [引　数] (イベント)
		//
		//*************************************************************************
		private void oSplitContainer_Panel1_DoubleClick(object sender, EventArgs e)
		{
			// Only the checkboxes are changed here: with both panels showing, cxMain is cleared,
			// otherwise cxSummary is set; what the panels do then depends on those checkboxes' own
			// handlers.
			bool bVisible1 = !oSplitContainer.Panel1Collapsed;
			bool bVisible2 = !oSplitContainer.Panel2Collapsed;

			if (bVisible1 && bVisible2)
			{
				cxMain.Checked = false;
			}
			else
			{
				cxSummary.Checked = true;
			}
		}


		//*************************************************************************
		//
		// メソッド oSplitContainer_Panel2_DoubleClick
		// [機　能] メインパネルをダブルクリックされたら、排他的に切り替える。
		// [引　数] (通知元) 分割コンテナ
		// [引　数] (イベント)
		//
		//*************************************************************************
		private void oSplitContainer_Panel2_DoubleClick(object sender, EventArgs e)
		{
			bool bVisible1 = !oSplitContainer.Panel1Collapsed;
			bool bVisible2 = !oSplitContainer.Panel2Collapsed;

			if (bVisible1 && bVisible2)
			{
				cxSummary.Checked = false;
			}
			else
			{
				cxMain.Checked = true;
			}
		}


		//*************************************************************************
		//
		// メソッド cxDisplayZero_CheckedChanged
		// [機　能] ゼロ値非表示が変更されたら、変更後の状態で更新する。
		// [引　数] (通知元)
		// [引　数] (イベント)
		//
		//*************************************************************************
		private void cxDisplayZero_CheckedChanged(object sender, EventArgs e)
		{
			// The checkbox and the argument have opposite meanings, so the value is negated.
			UpdateSummary(!cxDisplayZero.Checked, true);
		}


		//*************************************************************************
		//
		// メソッド cxLogFile_CheckedChanged
		// [機　能] 記録ファイル設定が変更されたら、ファイルを開く又は閉じる。
		// [引　数] (通知元)
		// [引　数] (イベント)
		//
		//*************************************************************************
		private void cxLogFile_CheckedChanged(object sender, EventArgs e)
		{
			// Set while this method or bOpenLogFile unchecks the box from code, so that the reset
			// does not run the close branch on writers that were never opened.
			if (bDisable) return;

			if (!cxLogFile.Checked)
			{
				if (bLogSepTail)
				{
					// When bLogSepTail is set, a final line break goes into the main log before it
					// is closed.
					WriteLogFile(oWriter, "\r\n", false);
				}

				string sMsg = "ファイル記録終了\u3000";
				// The summary line is written before the "既定" note and the path are added, so only
				// the info log gets the longer text.
				WriteLogSummary(sMsg, bWatching);
				if (!bLogFileInput)
				{
					sMsg += "既定 ";
				}
				sMsg += "<" + sLogFile + ">";
				LogInfo(sMsg);
				// bLogFile is cleared before the writers close; the path controls, locked while a
				// file is open, are enabled again.
				bLogFile = false;
				oWriter.Close();
				oWriterSummary.Close();
				btLogFile.Enabled = true;
				tbLogFile.Enabled = true;
				return;
			}

			//--- 記録ファイル名を生成する。
			string sLogSummary;
			// sPara holds the error for the next check and is overwritten at each stage; it
			// becomes null only when the path parses, its folder exists and a DriveInfo can be
			// built from it.
			string sPara = "「" + btLogFile.Text + "」の指定に誤りがあります。";
			if (bParseLogFilePath(tbLogFile.Text, out sLogFile, out sLogSummary))
			{
				//--- オープンする。
				string sDir = Path.GetDirectoryName(sLogFile);
				sPara = "指定された記録ファイルのフォルダがありません。" +
					"\r\nフォルダ: " + sDir;
				if (Directory.Exists(sDir))
				{
					try
					{
						// Kept in oDriveInfo before bDiskFull is called below.
						oDriveInfo = new DriveInfo(sLogFile);
						sPara = null;
					}
					catch
					{
						sPara = "「" + btLogFile.Text + "」の指定に誤りがあります。";
					}
				}
			}
			if (sPara != null)
			{
				//--- オープン失敗
				bDisable = true;
				cxLogFile.Checked = false;
				bDisable = false;
				taWatchFile.SelectedTab = pgSettings;
				if (WindowState == FormWindowState.Minimized)
				{
					ShowFrWatchFile();
				}
				MsgBoxA.MBox(sPara + "\r\n\r\n修正してください。");
				tbLogFile.Focus();
				return;
			}

			nLogFileCount = 0;
			// If there is too little space, the box is unchecked; while watching, the problem goes
			// to the error log, otherwise to a message box.
			if (bDiskFull())
			{
				//--- 空き容量不足
				bool bDisableBak = bDisable;
				// bDisable is restored to its previous value rather than forced to false.
				bDisable = true;
				cxLogFile.Checked = false;
				bDisable = bDisableBak;
				if (bWatching)
				{
					LogError("ディスク容量不足");
					return;
				}
				else
				{
					MsgBoxA.MBox("ディスク容量が不足しているため、ファイルへは記録しません。");
					return;
				}
			}

			//--- 常に上書が指定ならば、記録ファイルとサマリファイルに
			//--- 対して、再オープンを許可する。
			if (eLogFile == CheckState.Indeterminate)
			{
				//--- 再オープン時に追加記録を尋ねる。
				bool bFoundLog = File.Exists(sLogFile);
				// In the Indeterminate mode the user is asked only if one of the two files exists;
				// if neither does, bLogAppend keeps whatever value it had before.
				bool bFoundSum = File.Exists(sLogSummary);
				string sObjName = null;
				string sDetail = null;
				if (bFoundLog && bFoundSum)
				{
					sObjName = "記録ファイルとサマリ記録ファイル";
					sDetail = sFileInfo(sLogFile) + "\r\n" + sFileInfo(sLogSummary);
				}
				else if (bFoundLog)
				{
					sObjName = "記録ファイル";
					sDetail = sFileInfo(sLogFile);
				}
				else if (bFoundSum)
				{
					sObjName = "サマリ記録ファイル";
					sDetail = sFileInfo(sLogSummary);
				}
				if (sObjName != null)
				{
					// Yes overwrites, No appends, and Cancel or closing the box unchecks the log
					// file option and opens nothing.
					switch (MsgBoxA.MBox(
						sObjName + "は、既に存在します。" +
						"\r\n上書きしますか。" +
						"\r\n" +
						"\n" + sDetail +
						"\r\n" +
						"\n［はい(Y)］上書きする。" +
						"\r\n［いいえ(N)］追記する。" +
						"\r\n［キャンセル］キャンセルする。"
						, MsgBoxA.MBBtns.YesNoCancel))
					{
						case DialogResult.Yes:
							bLogAppend = false;
							break;
						case DialogResult.No:
							bLogAppend = true;
							break;
						default:
							bool bDisableBak = bDisable;
							bDisable = true;
							cxLogFile.Checked = false;
							bDisable = bDisableBak;
							return;
					}
				}
			}
			else
			{
				// Checked means append and Unchecked means overwrite, with no question asked.
				bLogAppend = eLogFile == CheckState.Checked;
			}


			//--- オープンできたら、ファイル有りを記録し、サマリファイル名を生成する。
			if (!bOpenLogFile(ref oWriter, sLogFile, bLogAppend, !bLogFileInput, ""))
			{
				// On failure bOpenLogFile has already shown the error; the box is unchecked again
				// while bDisable is held.
				bool bDisableBak = bDisable;
				bDisable = true;
				cxLogFile.Checked = false;
				bDisable = bDisableBak;
				return;
			}
			if (!bOpenLogFile(ref oWriterSummary, sLogSummary, bLogAppend, !bLogFileInput, "S"))
			{
				// The main log is already open, so it is closed when the summary log fails,
				// leaving neither file open.
				oWriter.Close();
				bool bDisableBak = bDisable;
				bDisable = true;
				cxLogFile.Checked = false;
				bDisable = bDisableBak;
				return;
			}
			// bLogFile becomes true only after both writers are open.
			bLogFile = true;
			// "既定" marks the default file name and "追記" marks append mode; a null operand adds
			// nothing to the string.
			LogInfo(
				"ファイル記録開始\u3000" +
				((!bLogFileInput) ? "既定 " : null) +
				((bLogAppend) ? "追記 " : null) +
				"<" + sLogFile + ">");

			//--- ファイルにサマリを記録する。
			bHeaderSummary = false;
			// bHeaderSummary is cleared just before the first summary write to the newly opened
			// file.
			WriteLogSummary("ファイル記録開始", bWatching);

			//--- 利用不可にする。
			btLogFile.Enabled = false;
			// The path controls stay locked while the file is open and are enabled again when it
			// closes.
			tbLogFile.Enabled = false;
		}


		//*************************************************************************
		//
		// メソッド sFileInfo
		// [機　能] ファイル情報
		// [引　数] (引数) ファイル
		// [戻り値]        結果
		//
		//*************************************************************************
		private string sFileInfo(string sFile)
		{
			// Returns null only when FileInfo cannot be built from the path; here it is called
			// only for files that File.Exists found, so reading Length has a file to read.
			FileInfo oFileInfo = null;
			try
			{
				oFileInfo = new FileInfo(sFile);
			}
			catch
			{
				return null;
			}
			return
				"更新日時 " + oFileInfo.LastWriteTime.ToString("yyyy/MM/dd HH:mm:ss") +
				" サイズ " + sLucidSize(oFileInfo.Length, 1024, 2, "B");
		}


		//*************************************************************************
		//
		// メソッド sLucidSize
		// [機　能] 基数は、1024 単位で簡潔に表示する。
		// [引　数] (引数) 値
		// [引　数] (引数) KB 計算基数（表示上で 1 KB = この値）
		// [引　数] (引数) 左側の最小桁
		// [引　数] (引数) 単位（戻り値の右端）
		// [戻り値]        結果
		//
		//*************************************************************************
		internal static string sLucidSize(
			double dSize, double dKilo, int iDigitMin, string sUnit = null, string sFormat = "#,0")
		{
			// dMinNum is the smallest value with iDigitMin integer digits; the loop goes from the
			// largest unit (n = 8) down and stops at the first unit whose rounded value reaches
			// it.
			double dMinNum = Math.Pow(10, iDigitMin - 1);
			int n = "KMGTPEZY".Length;
			for (; n > 0; n--)
			{
				// Example with dKilo 1024 and iDigitMin 2: for 1,500,000, M gives round(1.43) = 1
				// < 10, K gives round(1464.8) = 1465 ≥ 10, so the result is "1,465 KB".
				if (Math.Round(dSize / Math.Pow(dKilo, n)) >= dMinNum) break;
			}
			// No unit reached the minimum, for example 500 → "500 B"; a space is added only when
			// sUnit is given.
			if (n <= 0) return dSize.ToString(sFormat) + ((sUnit != null) ? " " + sUnit : null);
			char ch = "KMGTPEZY"[n - 1];
			// With a unit the space always comes before the prefix letter, so a null sUnit gives
			// "1,465 K".
			return (dSize / Math.Pow(dKilo, n)).ToString(sFormat) + " " + ch + sUnit;
		}


		//*************************************************************************
		//
		// メソッド bOpenLogFile
		// [機　能] 記録ファイルをオープンする。
		// [引　数] (参照) 記録ストリーム
		// [引　数] (引数) 記録ファイルパス
		// [引　数] (引数) 追記する？
		// [引　数] (引数) 既定のファイル名を使っている？
		// [戻り値]        成功？
		//
		//*************************************************************************
		private bool bOpenLogFile(ref StreamWriter oStreamWriter, string sFile, bool bAppend, bool bDefault, string sSuffix)
		{
			try
			{
				// An unknown encoding name throws from GetEncoding and is caught like any open
				// error; AutoFlush follows the bLogAutoFlush setting.
				oStreamWriter = new StreamWriter(sFile, bAppend, Encoding.GetEncoding(sEncoding));
				oStreamWriter.AutoFlush = bLogAutoFlush;
			}
			catch (Exception e)
			{
				// bDisableBak records whether this call set bDisable, so the flag is cleared again
				// only if it was clear on entry; a caller already holding it keeps it set.
				bool bDisableBak = false;
				if (!bDisable)
				{
					//--- イベント処理抑止
					bDisable = true;
					bDisableBak = true;
				}
				cxLogFile.Checked = false;
				if (bDisableBak) bDisable = false;
				// sSuffix is "" for the main log and "S" for the summary log, naming the file that
				// failed.
				MsgBoxA.MBox("記録ファイル" + sSuffix + "を設定できません。" + "\r\n" + e.Message);
				return false;
			}
			return true;
		}


		//*************************************************************************
		//
		// メソッド sParseLogFilePath
		// [機　能] 記録ファイルパスを解釈する
		// [引　数] (引数) 指定された文字列
		// [戻り値]        記録ファイルパス
		//
		//*************************************************************************
		private string sParseLogFilePath(string sSpecified)
		{
			// The defaults are the name sMyName, the extension csLogExt and the CMy.AppData
			// folder; a null or empty spec gives exactly that default path.
			string sSpec = sSpecified;
			string sLogFile;
			string sFileName = sMyName;
			string sPath = null;
			string sExt = csLogExt;
			string sAppData = CMy.AppData;

			try
			{
				if (sSpec != null && sSpec != "")
				{
					//--- プレースホルダー $ を解釈する
					if (sSpec.IndexOf('$') >= 0)
					{
						SetLogValue(false);
						// SetLogValue(false) fills the key and value arrays that sInterpret uses
						// to replace $ placeholders.
						sSpec = sInterpret(sSpec, saLogKey, saLogValue, '$', 1);
					}

					//--- ファイルの並びに誤りが無いことを確認する
					string sToken = Path.GetFileName(sSpec);
					// Only the last path segment is checked for a valid name; a bad name returns
					// null.
					if (bInvalidFileName(sToken, false))
					{
						return null;
					}

					//--- 絶対パスに直す
					if (!Path.IsPathRooted(sSpec))
					{
						// A relative spec is taken as relative to the app-data folder.
						sSpec = Path.Combine(sAppData, sSpec);
					}
					// An existing folder keeps the default file name and extension; otherwise the
					// folder, name and extension are split off, and any empty part keeps its
					// default, so "logs\run" becomes AppData\logs\run with csLogExt.
					if (Directory.Exists(sSpec))
					{
						sPath = sSpec;
					}
					else
					{
						string sDir = Path.GetDirectoryName(sSpec);
						if (sDir != "") sPath = sDir;
						sToken = Path.GetFileNameWithoutExtension(sSpec);
						if (sToken != "") sFileName = sToken;
						sToken = Path.GetExtension(sSpec);
						if (sToken != "") sExt = sToken;
					}
				}

				//--- パスを連結する
				if (sPath == null) sPath = sAppData;
				sLogFile = Path.Combine(sPath, Path.ChangeExtension(sFileName, sExt));
			}
			catch
			{
				// Any exception from the path calls makes the result null, which callers treat as
				// an invalid spec.
				sLogFile = null;
			}
			return sLogFile;
		}


		//*************************************************************************
		//
		// メソッド bParseLogFilePath
		// [機　能] 記録ファイルパスを解釈する
		// [引　数] (引数)  文字列
		// [引　数] (参照)  記録
		// [引　数] (参照)  サマリ記録
		// [戻り値]         正しい？
		//
		//*************************************************************************
		private bool bParseLogFilePath(string sSpec, out string sLog, out string sLogS)
		{
			sLogS = null;
			sLog = sParseLogFilePath(sSpec);
			if (sLog == null)
			{
				return false;
			}
			try
			{
				// The summary path inserts "S" before the extension, so C:\x\log.txt gives
				// C:\x\logS.txt; an exception here, for example from a null directory part,
				// returns false.
				sLogS =
					Path.Combine(Path.GetDirectoryName(sLog), Path.GetFileNameWithoutExtension(sLog))
					+ "S"
					+ Path.GetExtension(sLog);
			}
			catch
			{
				return false;
			}
			return true;
		}


		//*************************************************************************
		//
		// メソッド btLogFile_Click
		// [機　能] ファイル選択が押されたら、ファイル選択を促す。
		// [引　数] (通知元)
		// [引　数] (イベント)
		//
		//*************************************************************************
		private void btLogFile_Click(object sender, EventArgs e)
		{
			//--- 指定された場所を初期値にする
			string sInitFile = sParseLogFilePath(tbLogFile.Text);
			// The dialog starts from the parsed path, or from the full default path when parsing
			// fails.
			if (sInitFile == null) sInitFile = sFullDefaultLogFile;
			string sInitDir = null;
			string sInitName = null;
			try
			{
				sInitDir = Path.GetDirectoryName(sInitFile);
				sInitName = Path.GetFileName(sInitFile);
				// InitialDirectory is set only for an existing folder, and any path exception is
				// ignored so the dialog still opens.
				if (Directory.Exists(sInitDir))
				{
					oFileDialog.InitialDirectory = sInitDir;
				}
				oFileDialog.FileName = sInitName;
			}
			catch
			{
				;
			}

			//--- ダイアログボックスを開く
			oFileDialog.CheckFileExists = false;
			// A file that does not exist yet may be chosen, but its folder must exist.
			oFileDialog.CheckPathExists = true;
			oFileDialog.Title = "記録ファイル選択";
			if (WindowState == FormWindowState.Minimized)
			{
				ShowFrWatchFile();
			}
			if (oFileDialog.ShowDialog(this) != DialogResult.OK)
			{
				return;
			}

			//--- 初期値と同じならば、既定の指定を優先させる。
			string sSelect = oFileDialog.FileName;
			if (sSelect.Length == 0)
			{
				return;
			}
			// Choosing the default file, compared without case, stores an empty spec, which
			// sParseLogFilePath maps back to the default.
			if (string.Compare(sSelect, sFullDefaultLogFile, true) == 0)
			{
				sSelect = "";
			}

			//--- 場所を通知する
			tbLogFile.Focus();
			tbLogFile.Text = sSelect;
			btLogFile.Focus();
		}


		//*************************************************************************
		//
		// メソッド ndBufferSize_ValueChanged
		// [機　能] バッファサイズが変更されたら、許容値にする。
		// [引　数] (通知元)
		// [引　数] (イベント)
		//
		//*************************************************************************
		private void ndBufferSize_ValueChanged(object sender, EventArgs e)
		{
			if (bDisable) return;

			//--- バッファサイズを許容値にする
			int nValueBefore = (int)ndBufferSize.Value;
			// Rounds up to a multiple of 4, for example 10 → 13 / 4 = 3 → 12; setting Value runs
			// this handler again, which finds 12 aligned and does not change it.
			int nValueAfter = (nValueBefore + 3) / 4 * 4;
			if (nValueAfter != nValueBefore)
			{
				ndBufferSize.Value = nValueAfter;
			}

			//--- バッファサイズ制御値を記憶する
			int iConBuf = cmBufferSize.SelectedIndex;
			// The value is stored for the selected buffer-size mode, except for index 1 and when
			// nothing is selected (-1).
			if (iConBuf >= 0 && iConBuf != 1) naBufferSize[iConBuf] = nValueAfter;

			//--- 設定変更
			SetTooltipBufferSize(true, false);
		}


		//*************************************************************************
		//
		// メソッド sWatchConfigCode
		// [機　能] 監視設定のコードを返す。
		// [戻り値] コード
		//
		//*************************************************************************
		private string sWatchConfigCode()
		{
			uint uConf;
			// Same code, with the bit value discarded.
			return sWatchConfigCode(out uConf);
		}
		private string sWatchConfigCode(out uint uConf)
		{
			// Bits are added from the top: each step shifts left and then sets bit 0, so the last
			// watch item ends in bit 0.
			uConf = 0;
			//--- サブフォルダ
			uConf = uConf << 1;
			// Example with six watch items: subfolder on, cxEach off, only the first and last item
			// checked gives binary 10100001 = 0xA1, returned as "00A1".
			if (cxSubFolder.Checked) uConf = uConf | 1;
			//--- 監視時、監視項目ごとに個別通知
			uConf = uConf << 1;
			if (cxEach.Checked) uConf = uConf | 1;
			//--- 変更内容
			for (int i = 0; i < oaWatchItem.Length; i++)
			{
				uConf = uConf << 1;
				if (oaWatchItem[i].Checked) uConf = uConf | 1;
			}
			//--- 限定
			if (bWatchQualify && (uConf & 0x3F) != 0)
			{
				// Shift binds tighter than |, so the combo index is placed at bit 14 and up; it is
				// added only when bWatchQualify is set and one of the low six bits is set.
				uConf = uConf | (uint)cmQualify.SelectedIndex << 14;
			}
			// "X4" pads to at least four hex digits and gives more when bits above 15 are set.
			return uConf.ToString("X4");
		}


		//*************************************************************************
		//
		// メソッド cxWriteDetect_CheckedChanged
		// [機　能] ファイル書込検出が変更されたら、記録する。
		// [引　数] (通知元)
		// [引　数] (イベント)
		//
		//*************************************************************************
		private void cxWriteDetect_CheckedChanged(object sender, EventArgs e)
		{
			// Logs the checkbox caption with "設定" when set or "解除" when cleared.
			LogInfo("「" + cxWriteDetect.Text + "」" + ((cxWriteDetect.Checked) ? "設定" : "解除"));
		}


		//*************************************************************************
		//
		// メソッド taWatchFile_SelectedIndexChanged(通知元,引数)
		// [機　能] 選択タブが変更されたら、必要に応じてキャレットを解除する。
		// [引　数] (通知元)
		// [引　数] (イベント)
		//
		//*************************************************************************
		private void taWatchFile_SelectedIndexChanged(object sender, EventArgs e)
		{
			//--- 使用説明書のキャレットを解除する
			if (taWatchFile.SelectedTab.Equals(pgHelp))
			{
				// DoEvents lets the messages from the focus change be handled before the caret is
				// hidden.
				rtHelp.Focus();
				System.Windows.Forms.Application.DoEvents();
				rtHelp.HideCaret();
			}
		}


		//*************************************************************************
		//
		// メソッド lvSummary_DoubleClick
		// [機　能] 色付け対象がダブルクリックされたら、色を設定する。
		// [引　数] (通知元)
		// [引　数] (イベント)
		//
		//*************************************************************************
		private void lvSummary_DoubleClick(object sender, EventArgs e)
		{
			//--- 編集のみ
			if ((ModifierKeys & Keys.Alt) == 0) return;

			//--- 色付けが無効ならば、何もしない
			if (cxColor.CheckState == CheckState.Unchecked) return;

			// Colour editing starts only on an Alt double-click and only while colouring is not
			// off.
			InputColor();
		}
		private void InputColor()
		{
			//--- 設定方式
			CheckState eColor = cxColor.CheckState;

			//--- リストビューの選択が無ければ、何もしない
			if (lvSummary.SelectedIndices.Count != 1) return;
			// Exactly one selected row is required.
			ListViewItem oItem = lvSummary.SelectedItems[0];
			string sKind = oItem.SubItems[0].Text;

			//--- 種別に登録されていなければ、何もしない
			int iCollect = 0;
			for (; iCollect < saType.Length; iCollect++)
			{
				if (saType[iCollect] == sKind) break;
			}
			// The row's first column must match an entry in saType; that index also picks its
			// colour in oaColor.
			if (iCollect >= saType.Length) return;

			//--- 全リストビュー項目を種別の色にしておく
			if (eColor == CheckState.Indeterminate)
			{
				// In the Indeterminate mode every row with a known kind is painted in its colour
				// for the time of the dialog, so the colours can be compared.
				for (int iItem = 0; iItem < lvSummary.Items.Count; iItem++)
				{
					string sColKind = lvSummary.Items[iItem].SubItems[0].Text;
					int iColKind = 0;
					for (; iColKind < saType.Length; iColKind++)
					{
						if (saType[iColKind] == sColKind) break;
					}
					if (iColKind < saType.Length)
					{
						lvSummary.Items[iItem].BackColor = oaColor[iColKind];
					}
				}
			}

			//--- 背景色を変更したいリストビュー項目を強調表示する。
			Font oFontOriginal = oItem.Font;
			// The row being edited is shown bold and underlined while the dialog is open; the
			// temporary font is disposed after the original is restored.
			Font oFontUpdated = new Font(
				oFontOriginal, FontStyle.Bold | FontStyle.Underline);
			oItem.Font = oFontUpdated;

			//--- 色を入力する
			string sDescription = "「" + sKind + "」の背景色を設定します。";
			// bInputColor updates the oaColor entry by reference, and the row is repainted only
			// when it returns true.
			if (bInputColor(sDescription, ref oaColor[iCollect]))
			{
				oItem.BackColor = oaColor[iCollect];
			}

			//--- 色状態が「確認」ならば、リストビューをクリアにしておく
			if (eColor == CheckState.Indeterminate)
			{
				foreach (ListViewItem oLvItem in lvSummary.Items)
				{
					// The temporary colours of the Indeterminate mode are cleared back to the list
					// background.
					oLvItem.BackColor = lvSummary.BackColor;
				}
			}

			//--- 強調を解除する
			oItem.Font = oFontOriginal;
			oFontUpdated.Dispose();

			//--- 選択からも解除する
			oItem.Selected = false;
		}


		//*************************************************************************
		//
		// メソッド cxColor_Click
		// [機　能] クリックされたら、色状態を順に切り替える。
		// [引　数] (通知元)
		// [引　数] (イベント)
		//
		//*************************************************************************
		private void cxColor_Click(object sender, EventArgs e)
		{
			//--- サマリを更新するか？
			bool bRepaint = false;

			//--- 色状態が「無効」ならば、「確認」にする
			if (cxColor.CheckState == CheckState.Unchecked)
			{
				// The state cycles Unchecked → Indeterminate → Checked → Unchecked; entering
				// Indeterminate does not repaint the summary.
				cxColor.CheckState = CheckState.Indeterminate;
			}

			//--- 色状態が「確認」ならば、「色付け」にする
			else if (cxColor.CheckState == CheckState.Indeterminate)
			{
				cxColor.CheckState = CheckState.Checked;
				bRepaint = true;
			}

			//--- 色状態が「色付け」ならば、「無効」にする
			else
			{
				cxColor.CheckState = CheckState.Unchecked;
				bRepaint = true;
			}

			//--- 色状態を更新する場合又はプログラムから命令された場合
			if (bRepaint || sender == null)
			{
				// A null sender marks a call from code, which always repaints.
				UpdateSummary(true, true);
			}
		}


		//*************************************************************************
		//
		// メソッド tmQuit_Tick
		// [機　能] 終了時刻になっていたら終了する。
		// [引　数] (通知元)
		// [引　数] (イベント)
		//
		//*************************************************************************
		private void tmQuit_Tick(object sender, EventArgs e)
		{
			// Timer.Interval is an int, so a wait of int.MaxValue ms (about 24.8 days) or more
			// keeps the timer running at its current interval and checks again on the next tick.
			const double dInt32Max = int.MaxValue;
			DateTime dtNow = DateTime.Now;

			//--- 時刻を再確認して、終了するか、再起動する。
			double dQuit = (dtQuitWatchFile - dtNow).TotalMilliseconds;
			if (dQuit >= dInt32Max)
			{
				//--- タイマーは終了しない
				return;
			}
			// From here the remaining time fits in an int; a fraction such as 0.5 ms becomes 0 and
			// closes now.
			int nQuit = (int)dQuit;

			//--- 終了する。
			tmQuit.Stop();
			if (nQuit <= 0)
			{
				//--- 直ぐに終了する
				bCloseForm = true;
				// Whether the close is forced comes from bQuitForce.
				bQuitClose = bQuitForce;
				Close();
				return;
			}

			//--- 再起動する
			tmQuit.Interval = nQuit;
			tmQuit.Start();
		}


		//*************************************************************************
		//
		// メソッド bGetControlSelection
		// [機　能] コントロールの選択状態を取得する
		// [引　数] (引数)   コントロール
		// [引　数] (参照)   選択されたら差異有り
		// [引　数] (参照)   全て設定されたら差異有り、なれば、コントロールの大きさで判定
		// [引　数] (参照)   選択文字列（無ければ、null からの "" に設定）
		// [引　数] (引数)   全文字列の取得要否
		// [引　数] (参照)   全文字列（bAllStr に無ければ、null からの "" に設定）
		// [引　数] (参照)   書込可能？
		// [戻り値]          コントロール判定成功？
		//
		//*************************************************************************
		private bool bGetControlSelection(Control oControl,
			out bool bSel, out bool bAll, out string sSel,
			bool bAllStr, out string sAll,
			out bool bWritable)
		{
			// Every out value is set first, so callers get defined values even when false is
			// returned.
			sSel = null;
			sAll = null;
			bSel = false;
			bAll = false;
			bWritable = false;

			//--- テキストボックス
			if (oControl is TextBox)
			{
				TextBox oTextBox = (TextBox)oControl;
				//--- パスワードならば、空白
				if (oTextBox.PasswordChar == '\0')
				{
					sSel = oTextBox.SelectedText;
					sAll = oTextBox.Text;
				}
				bWritable = !oTextBox.ReadOnly;
			}

			//--- リッチテキストボックス
			else if (oControl is RichTextBox)
			{
				RichTextBox oRichTextBox = (RichTextBox)oControl;
				// bWithFormat picks RTF or plain text; plain full text has "\n" changed to "\r\n",
				// and it is read only when bAllStr is set.
				sSel = (bWithFormat) ? oRichTextBox.SelectedRtf : oRichTextBox.SelectedText;
				if (bAllStr)
				{
					sAll = (bWithFormat) ? oRichTextBox.Rtf : oRichTextBox.Text.Replace("\n", "\r\n");
				}
				// For a RichTextBox, bAll comes from TextLength rather than from sAll, which stays
				// null when bAllStr is false.
				bAll = oRichTextBox.TextLength != 0;
				bWritable = !oRichTextBox.ReadOnly;
			}

			//--- コンボボックス
			else if (oControl is ComboBox)
			{
				ComboBox oComboBox = (ComboBox)oControl;
				sSel = oComboBox.SelectedText;
				sAll = oComboBox.Text;
				// A ComboBox is always reported as writable.
				bWritable = true;
			}

			//--- ラベル
			else if (oControl is Label)
			{
				Label oLabel = (Label)oControl;
				// A Label gives only its full text and is never writable.
				sAll = oLabel.Text;
			}

			//--- 上記以外
			else
			{
				// For any other control type the method fails and every out value keeps its
				// initial value.
				return false;
			}

			//--- 正常終了
			bSel = sSel != null && sSel != "";
			if (!(oControl is RichTextBox))
			{
				bAll = sAll != null && sAll != "";
			}
			return true;
		}

		#endregion
	}

	#endregion
}
