/*
 * Builds the detailed context-menu sections for the external command and mail features, the shared
 * help/exit tail, and the inhibit-reset and sound/error-icon items, then handles clicks on those
 * menus. Each Add method takes either a top-level strip or a parent item and fills it through
 * AddMenuItem, AddMenuTimes and AddMenuNumbers, enabling edit items only while not watching or
 * while changes during watching are allowed. When watching is active, read-only "current setting"
 * submenus are built from the running settings objects (oCmdStgs, oMailStgs, oSmtpClient) rather
 * than from the editable fields. Click handlers write the chosen Tag value back into a form field
 * and then refresh the command or mail tooltip, so the next menu build reflects the change.
 */
using System;
using System.Windows.Forms;

using Library;

namespace WatchFile
{
	public partial class frWatchFile: Form
	{
		private void AddMenuCmdDetail( ContextMenuStrip oMenu, ToolStripMenuItem oMi, Control oControl )
		{
			// Only one container is passed on: oCt is null whenever a parent item oMi is given,
			// and it is the strip itself only when the section is built at top level.
			ContextMenuStrip oCt= oMi == null ? oMenu: null;
			AddMenuResetCmdInh( oCt, oMi, "R" );

			// 全起動コマンドを終了
			int nRunning= loCommand.Count;
			// Enabled only while at least one launched process is tracked in loCommand.
			ToolStripMenuItem oCmdCancel=
				AddMenuItem( oCt, oMi, "全起動コマンドを終了する", "K", false, false, nRunning > 0 );
			if ( nRunning > 0 && bTipMenuInfo ) {
				// The count is formatted with "#,0", so 1234 running processes read "1,234".
				oCmdCancel.ToolTipText=
					"ウインドウを閉じるように要求します。\r\n現在 "+ nRunning.ToString("#,0") +" プロセス実行中";
			}

			AddMenuView( oCt, oMi, false );				// 中クリック表示
			AddMenuItem( oCt, oMi, "終了時に実行中を確認する", "E",
				bCmdExitAsk, false, true );				// 終了時にコマンド終了要求

			// ---

			#region 許容系
			if ( bShowAllowMenu ) {
				ToolStripMenuItem oMiAllow=
					AddMenuItem( oCt, oMi, "監視中の設定変更を許容する", "F",
						bAllowSet, false, true );			// 監視中の許容
				// The extra hint line is appended only when the menu was opened from the
				// run-command checkbox; otherwise null adds nothing to the string.
				if ( bTipMenuGeneral ) {
					oMiAllow.ToolTipText=
						"この設定は名前/対象、メールと共通です。"+
						( oControl == cxRunCmd ? "\r\n許容時は「外部コマンド」のツールチップ参照。": null );
				}
			}
			#endregion

			// ---

			#region 設定値
			if ( bWatching && cxRunCmd.Checked ) {		// 実行中
				// This whole read-only block describes the settings the watch is actually running
				// with, which can differ from the editable fields used further down.
				ToolStripMenuItem oMiHisto= AddMenuItem( oCt, oMi, "現在の外部コマンド設定値", "J", false, false, true );
				( (ToolStripDropDownMenu)oMiHisto.DropDown ).ShowImageMargin= false;
				// コマンド
				ToolStripMenuItem oMiCmd= AddMenuItem( oMiHisto, "コマンド", null, false, false, true );
				( (ToolStripDropDownMenu)oMiCmd.DropDown ).ShowImageMargin= false;
				ToolStripMenuItem oMiItem= AddMenuItem( oMiCmd, oCmdStgs.sCmdPath, null, false, false, true );
				if ( bTipMenuInfo ) {
					// A tooltip appears only when expansion changes the text, e.g. a path
					// containing %WINDIR% shows its expanded form; a literal path gets none.
					string sEnvVar= Environment.ExpandEnvironmentVariables( oCmdStgs.sCmdPath );
					if ( oCmdStgs.sCmdPath != sEnvVar ) {
						oMiItem.ToolTipText= sEnvVar;
					}
				}
				// コマンド引数
				bool bArgs= oCmdStgs.sCmdArgs != null;
				// A null argument string gets a "none" label and no child item.
				oMiCmd= AddMenuItem( oMiHisto, bArgs ? "コマンド引数": "コマンド引数 なし", null, false, false, true );
				( (ToolStripDropDownMenu)oMiCmd.DropDown ).ShowImageMargin= false;
				if ( bArgs ) {
					oMiItem= AddMenuItem( oMiCmd, oCmdStgs.sCmdArgs, null, false, false, true );
					if ( bTipMenuInfo ) {
						string sEnvVar= Environment.ExpandEnvironmentVariables( oCmdStgs.sCmdArgs );
						if ( oCmdStgs.sCmdArgs != sEnvVar ) {
							oMiItem.ToolTipText= sEnvVar;
						}
					}
				}
				// 表示最小化
				AddMenuItem( oMiHisto,
					"表示最小化 "+ ( oCmdStgs.bCmdMinimize ? "する": "しない" ), null, false, false, true );
				// 起動タイミング
				AddMenuItem( oMiHisto, "起動タイミング "+ sDelayStr(oCmdStgs.nCmdDelay),
					null, false, false, true );
				// 抑止時間
				AddMenuItem( oMiHisto, "抑止時間 "+ ( oCmdStgs.nCmdInhibit <= 0 ?
					"（起動は1度）": oCmdStgs.nCmdInhibit.ToString("#,0") +" 秒" ),
					null, false, false, true );
				// 同時実行数
				AddMenuItem( oMiHisto, "同時実行数制限 "+ oCmdStgs.nCmdMax.ToString("#,0") +" プロセス", null, false, false, true );
			}
			#endregion

			// ---

			#region 実行系
			bool bAllowSetCmd= !bWatching || bAllowSet;					// 設定値編集許容
			// コマンド起動要件
			ToolStripMenuItem oMiRun= AddMenuItem( oCt, oMi, "コマンド起動要件", "C", false, true, bAllowSetCmd );
			AddMenuItem( oMiRun, "変化検出時", "C",
				eCmdRun == ERunCmd.Caught, false, true ).Tag= ERunCmd.Caught;
			AddMenuItem( oMiRun, "エラー検出時", "E",
				eCmdRun == ERunCmd.Error, false, true ).Tag= ERunCmd.Error;
			AddMenuItem( oMiRun, "変化またはエラー検出時", "B",
				eCmdRun == ERunCmd.Both, false, true ).Tag= ERunCmd.Both;
			// Each of the three items above carries its ERunCmd value in Tag, so the clicked
			// item's Tag is cast straight back to the enum.
			oMiRun.DropDownItemClicked+= delegate( object sndr, ToolStripItemClickedEventArgs ea ){
				eCmdRun= (ERunCmd)ea.ClickedItem.Tag;
				SetTooltipCmd();
			};
			// コマンド起動タイミング
			ToolStripMenuItem oMi0= AddMenuItem( oCt, oMi, "コマンド起動タイミング", "T", false, false, bAllowSetCmd );
			oMi0.DropDownItemClicked+= CmdColTimeItemClicked;
			double[] dTimes= { 0, 0.1, 0.2, 0.5, 1, 2, 3, 5, 10, 20, 60, 120, 300, 600 };
			// nCmdDelay is held in milliseconds but the menu works in seconds, so 500 ms becomes
			// 0.5 and matches the 0.5 entry; the click handler converts back.
			AddMenuTimes( oMi0, dTimes, nCmdDelay * 0.001, bAllowSetCmd, "0 ミリ秒" );
			// コマンド抑止時間
			oMi0= AddMenuItem( oCt, oMi, "コマンド抑止時間", "I", false, false, bAllowSetCmd );
			oMi0.DropDownItemClicked+= CmdInhibitItemClicked;
			dTimes= new double[]{ 0, 1, 2, 5, 10, 30, 60, 120, 300, 600, 1800, 3600, 7200 };
			// Unlike the delay, nCmdInhibit is already in seconds and is passed without
			// conversion.
			AddMenuTimes( oMi0, dTimes, nCmdInhibit, bAllowSetCmd, "0 秒" );
			// An inhibit of 0 means the command launches only once, the same rule the
			// current-settings list shows as "起動は1度".
			if ( bTipMenuGeneral ) oMi0.DropDownItems[0].ToolTipText= "1 度だけ起動します。";
			// コマンド同時実行数制限
			oMi0= AddMenuItem( oCt, oMi, "コマンド同時実行数制限", "M", false, false, bAllowSetCmd );
			oMi0.DropDownItemClicked+= nCmdMaxItemClicked;
			dTimes= new double[]{ 1, 2, 3, 4, 5, 10, 20, 30 };
			AddMenuNumbers( oMi0, dTimes, nCmdMax, " プロセス", "#,0", null );
			// コマンド同時実行数を確認
			AddMenuItem( oCt, oMi, "コマンド同時実行数を確認する", "N",
				bCmdMax, false, bAllowSetCmd );
			#endregion

			// ---

			if ( oControl == btFile ) {
				// The combined command/mail button items are appended only for the file button;
				// the mail section does the same for the folder button.
				AddMenuCmdMailBt( oCt, oMi );
			}
		}

		// ---

		private void AddMenuMailDetail( ContextMenuStrip oMenu, ToolStripMenuItem oMi, Control oControl )
		{
			// Same container rule as the command section: the strip is used only when no parent
			// item is given.
			ContextMenuStrip oCt= oMi == null ? oMenu: null;
			AddMenuResetMailInh( oCt, oMi, "R" );

			// 全メールを中止
			int nCount= quMail.Count;
			// Enabled only while mails are held in quMail.
			ToolStripMenuItem oMiMailReset=
				AddMenuItem( oCt, oMi, "全メールを中止する", "C", false, false, nCount > 0 );
			if ( nCount > 0 && bTipMenuInfo ) {
				oMiMailReset.ToolTipText=
					"現在メール送信中\r\n保持数 "+ nCount.ToString("#,0") +" メール";
			}

			AddMenuView( oCt, oMi, true );				// 中クリック表示

			// ---

			#region 許容系
			if ( bShowAllowMenu ) {
				ToolStripMenuItem oMiAllow=
					AddMenuItem( oCt, oMi, "監視中の設定変更を許容する", "F",
						bAllowSet, false, true );			// 監視中の許容
				if ( bTipMenuGeneral ) {
					oMiAllow.ToolTipText=
						"この設定は名前/対象、外部コマンドと共通です。"+
						( oControl == cxSendMail ? "\r\n許容時はページ先頭文字列のツールチップ参照。": null );
				}
			}
			#endregion

			// ---

			#region 設定値
			if ( bWatching && cxSendMail.Checked ) {		// 実行中
				// Built from oMailStgs and oSmtpClient, the settings in use by the running watch.
				ToolStripMenuItem oMiHisto= AddMenuItem( oCt, oMi, "現在のメール設定値", "J", false, false, true );
				( (ToolStripDropDownMenu)oMiHisto.DropDown ).ShowImageMargin= false;
				// TLS
				AddMenuItem( oMiHisto,
					"TLS を使用"+ ( oSmtpClient.EnableSsl ? "する": "しない" ), null, false, false, true );
				// ポート番号
				AddMenuItem( oMiHisto, "ポート番号 "+ oSmtpClient.Port, null, false, false, true );

				// To
				ToolStripMenuItem oMiMails;
				// To and Bcc submenus are created only when their address lists are non-empty.
				if ( oMailStgs.loMailTo.Count > 0 ) {
					oMiMails= AddMenuItem( oMiHisto, laMailTo.Text +" To", null, false, false, true );
					( (ToolStripDropDownMenu)oMiMails.DropDown ).ShowImageMargin= false;
					foreach ( System.Net.Mail.MailAddress oAddress in oMailStgs.loMailTo ) {
						AddMenuItem( oMiMails, oAddress.Address, null, false, false, true );
					}
				}
				// Bcc
				if ( oMailStgs.loMailBcc.Count > 0 ) {
					oMiMails= AddMenuItem( oMiHisto, laMailTo.Text +" Bcc", null, false, false, true );
					( (ToolStripDropDownMenu)oMiMails.DropDown ).ShowImageMargin= false;
					foreach ( System.Net.Mail.MailAddress oAddress in oMailStgs.loMailBcc ) {
						AddMenuItem( oMiMails, oAddress.Address, null, false, false, true );
					}
				}
				// SMTP
				oMiMails= AddMenuItem( oMiHisto, laSmtpServer.Text, null, false, false, true );
				( (ToolStripDropDownMenu)oMiMails.DropDown ).ShowImageMargin= false;
				AddMenuItem( oMiMails, oSmtpClient.Host.ToString(), null, false, false, true );
				System.Net.ICredentialsByHost oCred= oSmtpClient.Credentials;
				// Null credentials map to anonymous; a NetworkCredential other than the default
				// network credentials maps to user/password; anything else maps to the system
				// credential option.
				RadioButton oRb= oCred == null ? rbAnonymous:
					oCred is System.Net.NetworkCredential && oCred != System.Net.CredentialCache.DefaultNetworkCredentials ? rbUserPass: rbSystem;
				// 認証
				oMiMails= AddMenuItem( oMiHisto, grCredential.Text +" "+ oRb.Text, null, false, false, true );
				( (ToolStripDropDownMenu)oMiMails.DropDown ).ShowImageMargin= false;
				if ( oRb == rbUserPass ) {
					// The cast holds because rbUserPass is chosen only when the credential is a
					// NetworkCredential.
					AddMenuItem( oMiMails, ( (System.Net.NetworkCredential)oCred ).UserName, null, false, false, true );
				}

				// 監視対象記入
				if ( ! oMailStgs.bMailSpec ) {
					AddMenuItem( oMiHisto,
						"監視対象を記入"+ ( oMailStgs.bMailConfig ? "する": "しない" ), null, false, false, true );
				}

				// 送信タイミング
				if ( oMailStgs.bMailAttach || ! oMailStgs.bMailSpec ) {
					AddMenuItem( oMiHisto, "送信タイミング "+ sDelayStr(oMailStgs.nMailDelay),
						null, false, false, true );
				}

				// 記録文字数制限
				if ( oMailStgs.sMailBody == null ) {
					AddMenuItem( oMiHisto, "記録文字数制限 "+
						oMailStgs.nMailCharMax.ToString("#,0") +" 文字",
						null, false, false, true );
				}

				// 抑止時間
				AddMenuItem( oMiHisto, "抑止時間 "+ ( oMailStgs.nMailInhibit <= 0 ?
						"（メールは1度）": oMailStgs.nMailInhibit.ToString("#,0") +" 秒" ),
					null, false, false, true );
				// キュー保持数制限
				AddMenuItem( oMiHisto,
					"キュー保持数制限 "+ oMailStgs.nMailMax.ToString("#,0") +" メール",
					null, false, false, true );
				// 独自設定文
				AddMenuItem( oMiHisto,
					"独自設定文を使用"+ ( oMailStgs.bMailSpec ? "する": "しない" ), null, false, false, true );

				// エラーをメール
				AddMenuItem( oMiHisto,
					"エラーをメール"+ ( oMailStgs.bMailError ? "する": "しない" ), null, false, false, true );
				// Error recipient lists are shown only when error mail is on, and each list may be
				// null as well as empty.
				if ( oMailStgs.bMailError ) {
					// To
					if ( oMailStgs.loMailErrorTo != null && oMailStgs.loMailErrorTo.Count > 0 ) {
						oMiMails= AddMenuItem( oMiHisto, "エラーメール To", null, false, false, true );
						( (ToolStripDropDownMenu)oMiMails.DropDown ).ShowImageMargin= false;
						foreach ( System.Net.Mail.MailAddress oAddress in oMailStgs.loMailErrorTo ) {
							AddMenuItem( oMiMails, oAddress.Address, null, false, false, true );
						}
					}
					// Bcc
					if ( oMailStgs.loMailErrorBcc != null && oMailStgs.loMailErrorBcc.Count > 0 ) {
						oMiMails= AddMenuItem( oMiHisto, laMailTo.Text +"エラーメール Bcc", null, false, false, true );
						( (ToolStripDropDownMenu)oMiMails.DropDown ).ShowImageMargin= false;
						foreach ( System.Net.Mail.MailAddress oAddress in oMailStgs.loMailErrorBcc ) {
							AddMenuItem( oMiMails, oAddress.Address, null, false, false, true );
						}
					}
				}

				// ファイルを添付
				AddMenuItem( oMiHisto, "ファイルを添付"+
					( oMailStgs.bMailAttach ? "する": "しない" ), null, false, false, true );
				// The attachment limits are listed only when attaching is on.
				if ( oMailStgs.bMailAttach ) {
					// 添付ファイル数制限
					AddMenuItem( oMiHisto, "添付ファイル数制限 "+
						oMailStgs.nMailAttMax.ToString("#,0") +" ファイル", null, false, false, true );
					// 添付ファイル記憶余裕
					AddMenuItem( oMiHisto, "添付ファイル記憶余裕 "+
						oMailStgs.nMailAttMargin.ToString("#,0") +" ファイル", null, false, false, true );
					// 添付ファイル容量制限
					AddMenuItem( oMiHisto, "添付ファイル容量制限 "+
						sLucidSize(oMailStgs.lMailAttSizeMax, 1024, 1, "B", "#,0"),
					null, false, false, true );
				}
			}
			#endregion

			// ---

			#region 編集系
			bool bAllowSetMai= !bWatching || bAllowSet;					// 設定値編集許容
			// Send timing is editable only when editing is allowed and either attachments are on
			// or the custom text is off.
			bool bAllowSetSnd= bAllowSetMai &&
				( bMailAttach || ! bMailSpec );							// 編集可能なら設定

			// 送信タイミング
			ToolStripMenuItem oMi0= AddMenuItem( oCt, oMi, "メール送信タイミング", "T", false, true, bAllowSetSnd );
			oMi0.DropDownItemClicked+= MailColTimeItemClicked;
			double[] dTimes= { 0, 0.1, 0.2, 0.5, 1, 2, 3, 5, 10, 20, 60, 120, 300, 600 };
			AddMenuTimes( oMi0, dTimes, nMailDelay * 0.001, bAllowSetSnd, "0 ミリ秒" );
			// メール記録文字数制限
			oMi0= AddMenuItem( oCt, oMi, "メール記録文字数制限", "L", false, false, bAllowSetMai && ! bMailSpec );
			oMi0.DropDownItemClicked+= MailCharMaxItemClicked;
			dTimes= new double[]{ 1, 100, 200, 500, 1000, 2000, 5000, 10000, 20000, 50000, 100000, 200000, 500000 };
			AddMenuNumbers( oMi0, dTimes, nMailCharMax, " 文字", "#,0", null );
			// メール抑止時間
			oMi0= AddMenuItem( oCt, oMi, "メール抑止時間", "I", false, false, bAllowSetMai );
			oMi0.DropDownItemClicked+= MailInhibitItemClicked;
			dTimes= new double[]{ 0, 30, 60, 120, 300, 600, 1800, 3600, 7200 };
			AddMenuTimes( oMi0, dTimes, nMailInhibit, bAllowSetMai, "0 秒" );
			if ( bTipMenuGeneral ) oMi0.DropDownItems[0].ToolTipText= "1 度だけメールします。";
			// キュー保持数制限
			oMi0= AddMenuItem( oCt, oMi, "キュー保持数制限", "Q", false, false, bAllowSetMai );
			oMi0.DropDownItemClicked+= MailMaxItemClicked;
			dTimes= new double[]{ 1, 2, 3, 4, 5, 10, 20, 30 };
			AddMenuNumbers( oMi0, dTimes, nMailMax, " メール", "#,0", null );
			// キュー保持数を確認
			AddMenuItem( oCt, oMi, "キュー保持数を確認する", "N",
				bMailMax, false, bAllowSetMai );
			// 監視対象を記入
			AddMenuItem( oCt, oMi, "メールに監視対象を記入する", "W",
				bMailConfig, false, bAllowSetMai && ! bMailSpec );
			// 独自設定文を使用
			AddMenuItem( oCt, oMi, "独自設定文を使用する", "B",
				bMailSpec, false, bAllowSetMai );
			// 独自設定文を編集
			AddMenuItem( oCt, oMi, "独自設定文を編集する", "O",
				false, false, bMailSpec && bAllowSetMai );
			// エラーをメール
			AddMenuItem( oCt, oMi, "エラーをメールする", "E",
				bMailError, false, bAllowSetMai );
			// エラーメールを編集
			AddMenuItem( oCt, oMi, "エラーメールを編集する", "D",
				false, false, bMailError && bAllowSetMai );

			// ファイルを添付
			ToolStripMenuItem oMiAttach=
				AddMenuItem( oCt, oMi, "ファイルを添付する", "A", bMailAttach, true, bAllowSetMai );
			// From here on the flag also requires attachments, so the three attachment submenus
			// stay disabled while attaching is off.
			bAllowSetMai&= bMailAttach;
			// 添付ファイル数制限
			oMi0= AddMenuItem( oCt, oMi, "添付ファイル数制限", "N", false, false, bAllowSetMai );
			oMi0.DropDownItemClicked+= MailAttMaxItemClicked;
			dTimes= new double[]{ 1, 2, 3, 4, 5, 6, 7, 10, 20 };
			AddMenuNumbers( oMi0, dTimes, nMailAttMax, " ファイル", "#,0", null );
			// 添付ファイル記憶余裕
			oMi0= AddMenuItem( oCt, oMi, "添付ファイル記憶余裕", "M", false, false, bAllowSetMai );
			oMi0.DropDownItemClicked+= MailAttMarginItemClicked;
			dTimes= new double[]{ 0, 1, 2, 5, 10, 20, 30 };
			AddMenuNumbers( oMi0, dTimes, nMailAttMargin, " ファイル", "#,0", null );
			// 添付ファイル容量制限
			oMi0= AddMenuItem( oCt, oMi, "添付ファイル容量制限", "S", false, false, bAllowSetMai );
			oMi0.DropDownItemClicked+= MailAttSizeMaxItemClicked;
			// Values are in bytes, from 100 up to 10*1024*1024.
			dTimes= new double[]{ 100, 200, 500,
				1024, 2*1024, 5*1024, 10*1024, 20*1024, 50*1024,
				100*1024, 200*1024, 500*1024,
				1024*1024, 2*1024*1024, 5*1024*1024, 10*1024*1024 };
			AddMenuNumbers( oMi0, dTimes, lMailAttSizeMax, "B", "Lucid,1024,1", null );
			#endregion

			// ---

			if ( oControl == btFolder ) {
				AddMenuCmdMailBt( oCt, oMi );
			}
		}

		// ---

		private void AddMenuHelpAndExit( ContextMenuStrip oMenu )
		{
			// Help page index; it stays -1 when no branch below picks a page.
			int nIndex= -1;
			Control oControl= null;
			// The notify-icon menu has no source control, so it gets a fixed page.
			if ( oMenu == oCtMenuNi ) {
				nIndex= 39;
			} else if ( (oControl= oMenu.SourceControl) != null ) {
				if ( oControl is SplitterPanel ) {
					// For a splitter panel, the page comes from the selected tab of the tab
					// control in that panel; the tab's Tag must hold a boxed int.
					nIndex= (int)(
						oControl == oSplitContainer.Panel1 ? taWatchFile: taSummary
					).SelectedTab.Tag;
				} else if ( oControl == oFmCmdView ) {
					nIndex= 24;
				} else if ( oControl == oFmInputString ) {
					// [対象]編集
				} else if ( oControl == oFmMailView ) {
					nIndex= 29;
				} else {
					while ( oControl != null && ! (oControl is TabPage) ) oControl= oControl.Parent;
					// Other controls walk up their parents to the enclosing TabPage and use its
					// Tag; if none is found the index stays -1.
					if ( oControl != null ) nIndex= (int)oControl.Tag;
				}
			}

			ToolStripMenuItem oMiHelp= AddMenuItem( oMenu, "ヘルプ", "H", false, true, true );
			ToolStripMenuItem oHelp= AddMenuItem( oMiHelp, "説明書を開く", "H", false, false, true );
			// The index travels on the item's Tag and is read back when clicked.
			oHelp.Tag= nIndex;
			ToolStripMenuItem oAbout= AddMenuItem( oMiHelp, "このアプリについて", "A", false, false, true );
			ToolStripMenuItem oNew= AddMenuItem( oMiHelp, "アプリ最新情報 WEB へ", "N", false, false, true );
			oNew.ToolTipText= CMy.LatestInfoUrl +"\r\nShift+ URL コピー";
			oMiHelp.DropDownItemClicked+= delegate( object sender, ToolStripItemClickedEventArgs ea ){
				// Modifier keys are read at click time, not when the menu was built.
				Keys eKey= Control.ModifierKeys;
				ToolStripItem oItem= ea.ClickedItem;
				if ( oItem == oHelp || oItem == oAbout || oItem == oNew ) {
					CloseContextMenu();
					if ( oItem == oHelp ) {				// ヘルプ
						Program.ShowHelp( (int)oItem.Tag );
					} else if ( oItem == oAbout ) {		// バージョン情報
						// The delegate captures oControl as the branches above left it, so the
						// owning form is null for the notify-icon menu or when no TabPage was
						// found.
						Form oForm= oControl == null ? null: oControl.FindForm();
						// The about box is set up once on first use; later clicks reuse it.
						if ( Library.AboutC.About == null ) {		// 初回表示時
							if ( Library.AboutC.Stgs == null ) AboutSetSettings();
							Library.AboutC.MakeFixed( "ファイル・フォルダ監視",
								"ファイル・フォルダを監視して記録しメール等で通知します。",
								"Release", CMy.BuildDate );
							Library.AboutC.Icon= Icon;
						}
						Library.AboutC.Show( oForm, null );
					} else if ( oItem == oNew ) {		// アプリ最新情報 WEB へ
						// Only Shift alone copies the URL; any other combination, including Shift
						// with Ctrl, opens it instead.
						if ( eKey == Keys.Shift ) {
							try {
								Clipboard.SetText( CMy.LatestInfoUrl );
							} catch ( Exception ex ) {
								// Clipboard access can throw, so the failure is reported instead
								// of propagating out of the click.
								MsgBoxA.MBox( "クリップボードにコピーできません。\r\n"+ ex.Message );
							}
						} else {
							Library.AboutC.OpenLatestUrl();
						}
					}
				}
			};

			// ---

			AddMenuItem( oMenu, "終了する", "X", false, false, true );
		}

		// ---

		private void AddMenuResetCmdInh( ContextMenuStrip oCt, ToolStripMenuItem oMi, string sSc )
		{
			// Uses the running settings' inhibit time, not the editable field.
			int nSecInh= oCmdStgs.nCmdInhibit;
			bool bTimerInh= nSecInh > 0;
			double dRemainSec=
				( dtInhRunCmd.AddSeconds( nSecInh ) - DateTime.Now ).TotalSeconds;
			// With a positive inhibit time, the reset item is enabled only while time remains;
			// e.g. 60 s inhibit and a run 20 s ago leaves 40 s. With zero it depends on the
			// bCmdInhibit flag.
			bool bInhibit= bTimerInh ? dRemainSec > 0: bCmdInhibit;
			ToolStripMenuItem oMi0=
				AddMenuItem( oCt, oMi, "コマンド抑止をリセットする", sSc, false, false, bInhibit );
			// The countdown tooltip is shown only for timer-based inhibition.
			if ( bTipMenuInfo && bInhibit && bTimerInh ) {
				oMi0.ToolTipText=
					"あと "+ dRemainSec.ToString("#,0") +" 秒（抑止時間 "+ nSecInh.ToString("#,0") +" 秒）\r\n"+
					"実行日時 "+ dtInhRunCmd.ToString("M/d HH:mm:ss");
			}
		}

		// ---

		private void AddMenuResetMailInh( ContextMenuStrip oCt, ToolStripMenuItem oMi, string sSc )
		{
			int nSecInh= oMailStgs.nMailInhibit;
			bool bTimerInh= nSecInh > 0;
			double dRemainSec=
				( dtInhMail.AddSeconds( nSecInh ) - DateTime.Now ).TotalSeconds;
			// Same rule as the command version, using the mail inhibit time and bMailInhibit.
			bool bInhibit= bTimerInh ? dRemainSec > 0: bMailInhibit;
			ToolStripMenuItem oMi0=
				AddMenuItem( oCt, oMi, "メール抑止をリセットする", sSc, false, false, bInhibit );
			if ( bTipMenuInfo && bInhibit && bTimerInh ) {
				// Composite formatting gives the same layout as the command version, e.g. "あと 40
				// 秒（抑止時間 60 秒）".
				oMi0.ToolTipText= String.Format(
					"あと {0:#,0} 秒（抑止時間 {1:#,0} 秒）\r\nメール日時 {2:M/d HH:mm:ss}",
					dRemainSec, nSecInh, dtMail );
			}
		}

		// ---

		// エラー表示
		private void AddMenuErrorIconClearTime( ToolStripMenuItem oMi, string sMenu, string sSc )
		{
			// The item is checked when automatic clearing is on and enabled only while the error
			// icon is in use.
			ToolStripMenuItem oMi0= AddMenuItem( oMi, sMenu, sSc, bErrorIconAuto, false, bErrorIcon );
			oMi0.DropDownItemClicked+= ErrorIconTimeItemClicked;
			AddMenuItem( oMi0, "解除する", "R", bErrorIconAuto, false, bErrorIcon );
			oMi0.DropDownItems.Add( new ToolStripSeparator() );
			// 自動解除（表示）時間
			double dSec= nErrorIcon*0.001;
			AddMenuTimes( oMi0, daClearTime, dSec, bErrorIcon && bErrorIconAuto, "0 秒" );
		}

		// ---

		// 確認音を再生
		private ToolStripMenuItem AddMenuClearSound( ContextMenuStrip oCt, ToolStripMenuItem oMi, string sMenu, string sSc )
		{
			// Enabled only while watching with sound playback on.
			ToolStripMenuItem oMi0= AddMenuItem( oCt, oMi, sMenu, sSc, false, false, bWatching && bPlaySound );
			// Reuses the sound checkbox's own tooltip text.
			if ( bTipMenuInfo && bPlaySound ) oMi0.ToolTipText= ttInfo.GetToolTip( cxPlaySound );
			return oMi0;
		}

		// ---

		// 認証メニューをクリック
		private void CredentialItemClicked( object sender, ToolStripItemClickedEventArgs e )
		{
			RadioButton oRadio= (RadioButton)e.ClickedItem.Tag;
			// bDisable is cleared only for the moment the radio button is checked, then restored
			// to its prior value, so anything reacting to the check sees it false.
			bool bSave= bDisable;
			bDisable= false;
			oRadio.Checked= true;
			bDisable= bSave;
		}

		// ---

		// iniFile メニューをクリック
		private void IniFileItemClicked( object sender, ToolStripItemClickedEventArgs e )
		{
			( (ContextMenuStrip)( (ToolStripMenuItem)sender ).Tag ).Close();
			// Dispatch is by the clicked item's text, so each case string must match the menu
			// label exactly.
			string sMenu= sMenuClicked( e );
			switch ( sMenu ) {
			case "終了時に更新する":
				// The three update modes map onto the tri-state eUpdateIni.
				eUpdateIni= CheckState.Indeterminate;
				break;
			case "スタンバイ、休止時も更新":
				eUpdateIni= CheckState.Checked;
				break;
			case "自動更新しない":
				eUpdateIni= CheckState.Unchecked;
				break;
			case "直ちに現在値で更新する":
				// The current tab page is saved first so the ini write includes its values.
				SaveTabPage();
				UpdateIni();
				break;
			case "初期化する":
				if ( MsgBoxA.MBox( "（注意）全ての設定と履歴は失われます。再起動します。\r\n\r\n"+
						"初期化での再起動では、引数は -id を除き、引き継ぎません。",
						MsgBoxA.MBBtns.OKCancel ) == DialogResult.OK ) {
					string sErr;
					// Restart is attempted only after the ini file was removed; on failure sErr
					// carries the reason and nothing else happens.
					RemoveIniFile( out sErr );		// 失敗時 sErr != null
					if ( sErr != null ) {
						MsgBoxA.MBox( "設定を初期化（ini ファイルを削除）できません。\r\n\r\n"+ sErr );
						break;
					}
					string sErrRestart;
					if ( ! ReStart( false, false, null, out sErrRestart ) ) {
						MsgBoxA.MBox( "再起動できません。"+ ( sErrRestart == null ? null: "\r\n"+ sErrRestart ) );
					}
				}
				break;
			default:
				// Unknown labels are reported only in the development environment and otherwise
				// ignored.
				if ( Program.bDevEnv ) MsgBoxA.MBox( "IniFileItemClicked(): Undefined: "+ sMenu );
				break;
			}
		}

		// ---

		// コンテキストメニューをクリック
		private void ContextMenuItemClicked( object sender, ToolStripItemClickedEventArgs e )
		{
			string sMenu= sMenuClicked( e );
			if ( sMenu == "ショートカットを表示する" ) {
				bShortCut= ! bShortCut;
			} else if ( sMenu == "許容メニューを表示する" ) {
				// Hiding the allow menu while allowing is off would leave no visible way to turn
				// it on, so the user is asked first.
				if ( bShowAllowMenu && ! bAllowSet ) {		// 隠す前に許容が必要なら
					( (ContextMenuStrip)e.ClickedItem.Tag ).Close();
					switch ( MsgBoxA.MBox(
						"「監視中の設定変更を許容する」が無効です。有効にしますか。\r\n\r\n"+
						"［はい(Y)］有効にして、許容メニューを非表示にする。\r\n"+
						"［いいえ(N)］無効のまま、許容メニューを非表示にする。\r\n"+
						"［キャンセル］キャンセルする。",
						MsgBoxA.MBBtns.YesNoCancel, MsgBoxA.MBIcon.Question ) ) {
					// Yes turns allowing on and, if watching, re-enables the name box.
					case System.Windows.Forms.DialogResult.Yes:		// 許容ON
						bAllowSet= true;
						if ( bWatching ) tbName.Enabled= true;
						break;
					case System.Windows.Forms.DialogResult.No:		// 許容OFF
						break;
					default:
						// Cancel returns before the toggle below, leaving the menu visible.
						return;	// キャンセル
					}
				}
				bShowAllowMenu= ! bShowAllowMenu;
			} else if ( sMenu == "エラー表示の高さをまとめる" ) {
				bHeightSubMenu= ! bHeightSubMenu;
			} else if ( sMenu == "詳細を表示する" ) {
				bMenuDetail= ! bMenuDetail;
			} else if ( sMenu == "中クリックで詳細メニュー" ) {
				bMouseMiddle= ! bMouseMiddle;
				// Middle-click on the help text is wired or unwired together with the flag.
				rtHelp.MouseMiddle= bMouseMiddle ?
					new ReadOnlyRichTextBox.DlgMouseMiddle( rtHelpMouseMiddle ): null;
			} else if ( sMenu == "メニューのツールチップ" ) {
				// not procedure
			} else if ( Program.bDevEnv ) {
				MsgBoxA.MBox( "ContextMenuItemClicked(): Undefined: "+ sMenu );
			}
		}

		// ---

		// 正規表現のコンテキストメニュー
		private void RegexItemClicked( object sender, ToolStripItemClickedEventArgs e )
		{
			string sMenu= sMenuClicked( e );
			// The case-sensitivity and compile toggles fall through to rebuild the pattern; the
			// other cases return without touching it.
			switch ( sMenu ) {
			case "大小文字を区別する":
				bRegexCase= ! bRegexCase;
				break;
			case "コンパイルする":
				bRegexCompile= ! bRegexCompile;
				break;
			case "「対象」クリックで状況記録":
				bLogStateClick= ! bLogStateClick;
				return;
			case "対象抽出状況を記録する":
				// Logged only when regex is on and a match state exists (nRegexMatch not
				// negative).
				if ( bRegex && nRegexMatch >= 0 ) LogRegexState();
				return;
			default:
				return;
			}
			// A new pattern is built only while watching with regex, so the toggles take effect at
			// once.
			if ( bWatching && bRegex ) SetRegexPattern();
		}

		// ---

		// アイコンをクリック
		private void IconItemClicked( object sender, ToolStripItemClickedEventArgs e )
		{
			// Separators in the dropdown also raise this event and are ignored.
			if ( e.ClickedItem is ToolStripSeparator ) return;
			// The timer is stopped before being reconfigured, so no old interval fires.
			tmIcon.Stop();
			sDetectIcon_= null;
			object oTag= e.ClickedItem.Tag;
			// An item without a Tag toggles the timer; others carry a boxed double in seconds that
			// must be unboxed as double before the int cast.
			if ( oTag == null ) {
				bIconTimer= ! bIconTimer;
			} else {
				nIconTimer= (int)((double)oTag * cnMsecPerSec);
			}
			if ( bIconTimer && eStateSave == EIcon.Detected ) {
				// 現在時刻から表示時間を計算
				double dTime= ( dtDetectIcon.AddMilliseconds( nIconTimer ) - DateTime.Now ).TotalMilliseconds;
				// If the new duration has already elapsed, the detected icon is cleared at once
				// instead of starting the timer.
				if ( dTime <= 0 ) {		// 表示終了
					ClearIconDetected();
				} else {
					tmIcon.Interval= (int)dTime;
					tmIcon.Start();
				}
			}
		}

		// ---

		// 外部コマンド同時実行数制限
		private void nCmdMaxItemClicked( object sender, ToolStripItemClickedEventArgs e )
		{
			// Tags are boxed doubles, so they are unboxed as double before truncating to int.
			nCmdMax= (int)(double)e.ClickedItem.Tag;
			SetTooltipCmd();
		}

		// ---

		// 外部コマンド 開始猶予・遅延時間
		private void CmdColTimeItemClicked( object sender, ToolStripItemClickedEventArgs e )
		{
			// The tag is in seconds; nCmdDelay is kept in milliseconds, e.g. 0.5 becomes the
			// millisecond value via cnMsecPerSec.
			nCmdDelay= (int)((double)e.ClickedItem.Tag * cnMsecPerSec);
			SetTooltipCmd();
		}

		// ---

		// 外部コマンド起動後の、再起動までの最小抑止時間
		private void CmdInhibitItemClicked( object sender, ToolStripItemClickedEventArgs e )
		{
			// Inhibit tags are stored as seconds without conversion.
			nCmdInhibit= (int)(double)e.ClickedItem.Tag;
			SetTooltipCmd();
		}

		// ---

		// メール キュー保持数制限
		private void MailMaxItemClicked( object sender, ToolStripItemClickedEventArgs e )
		{
			// Each mail setting change refreshes the mail tooltip so it shows the new value.
			nMailMax= (int)(double)e.ClickedItem.Tag;
			SetTooltipMail();
		}

		// ---

		// メール 開始猶予・遅延時間
		private void MailColTimeItemClicked( object sender, ToolStripItemClickedEventArgs e )
		{
			// Converted to milliseconds like the command delay.
			nMailDelay= (int)((double)e.ClickedItem.Tag * cnMsecPerSec);
			SetTooltipMail();
		}

		// ---

		// メール 再起動までの最小抑止時間
		private void MailInhibitItemClicked( object sender, ToolStripItemClickedEventArgs e )
		{
			// Stored in seconds, matching how the menu passed nMailInhibit.
			nMailInhibit= (int)(double)e.ClickedItem.Tag;
			SetTooltipMail();
		}

		// ---

		// 添付ファイル 記憶数制限
		private void MailAttMaxItemClicked( object sender, ToolStripItemClickedEventArgs e )
		{
			// Stored as a whole file count.
			nMailAttMax= (int)(double)e.ClickedItem.Tag;
			SetTooltipMail();
		}
	}
}
