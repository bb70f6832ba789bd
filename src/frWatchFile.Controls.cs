/*
 * Handles the watch form's controls and shares state among them: mail cancelling, context-menu
 * clicks, drag and drop, the owner-drawn history list, split-pane layout, and the summary timers
 * and menu. Menu items carry their target control in Tag, and bControlItemClicked uses that Tag to
 * apply a clicked value to the control. Many handlers check bDisable and return early, so code
 * that sets bDisable around a control change keeps these handlers from reacting to it.
 * nVerticalWidth and nHorizontalHeight hold the size of the second pane, so that
 * RepSplitterDistance can restore it after a resize or layout change. The change counters
 * naDetect, naPrev and naDelta are only read and written while mtDelta is held.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

using Library;

namespace WatchFile
{
	public partial class frWatchFile
	{
		/// <summary>
		/// Stops a pending delayed mail, cancels the send in progress and disposes every queued
		/// message while holding the lock on quMail. It returns true at once when the queue is
		/// empty, and returns false if cancelling or clearing threw.
		/// </summary>
		private bool bCancelSendMail()
		{
			if( bMailWaiting )
			{
				tmMailDelay.Stop();
				bMailWaiting = false;

				string sWork;

				// The log wording depends on what the delayed mail was waiting for: attachment
				// without bMailSpec, attachment with it, or no attachment.
				if( oMailStgs.bMailAttach && !oMailStgs.bMailSpec )
				{
					sWork = "書き込む記録と添付ファイル待ち";
				}
				else if( oMailStgs.bMailAttach )
				{
					sWork = "添付ファイル待ち";
				}
				else
				{
					sWork = "書き込む記録待ち";
				}

				if( eMailView != CheckState.Unchecked )
				{
					LogInfo( "メール作成　タイマ停止 "+sWork+"を中止" );
				}
			}

			bool	bError = false;

			lock( quMail )
			{
				int	nCount = quMail.Count;

				// bMailCanceling is true only while the lock is held and the queue is being
				// cleared; it is reset before the lock is released.
				bMailCanceling = (nCount>0);

				if( !bMailCanceling )
				{
					return( true );
				}

				// With one message queued the text names only the message being sent; otherwise it
				// adds the total count, formatted with a thousands separator (1234 becomes
				// "1,234").
				LogInfo( "メール送信　送信中"+(nCount==1?"の":("と送信待ち計 "+nCount.ToString( "#,0" )+" "))+"メール中止" );

				try
				{
					if( bDebugMail )
					{
						// In debug mode MailCompleted is called directly with the cancelled flag
						// (the second constructor argument) set to true, instead of calling
						// SendAsyncCancel.
						MailCompleted( oSmtpClient, new AsyncCompletedEventArgs(
							null, true, null ) );
					}
					else
					{
						oSmtpClient.SendAsyncCancel();
					}
				}
				catch( Exception oExp )
				{
					bError = true;
					LogError( "メール送信　送信中メール中止失敗。"+oExp.Message );
				}

				try
				{
					// Each dequeued message is disposed. If an exception is thrown, the loop stops
					// and the remaining items stay in the queue, which the later bMailSending
					// check will see.
					while( quMail.Count != 0 )
					{
						quMail.Dequeue().Dispose();
					}
				}
				catch( Exception oExp )
				{
					bError = true;
					LogError( "メール送信　キュー削除失敗。"+oExp.Message.Replace("\r\n"," ") );
				}

				bMailCanceling = false;
			}

			// bMailSending is computed outside the lock and is false only when the queue is fully
			// cleared.
			bMailSending = (quMail.Count != 0);

			SetTooltipMail();

			return( !bError );
		}

		/// <summary>
		/// Overload for callers that need only the text; the mnemonic character is discarded.
		/// </summary>
		private string sMenuClicked( ToolStripItemClickedEventArgs e )
		{
			char	cSc;

			return( sMenuClicked( e, out cSc ) );
		}

		/// <summary>
		/// Strips a trailing "(&amp;X)" mnemonic and returns X through cSc. For "Open(&amp;O)" the
		/// length is 8, characters 4 and 5 are "(&amp;", so cSc is 'O' and the result is "Open".
		/// Any other text comes back unchanged with cSc set to '\0'.
		/// </summary>
		private string sMenuClicked( ToolStripItemClickedEventArgs e, out char cSc )
		{
			cSc = '\0';
			string	sClicked = e.ClickedItem.Text;

			int	nLength = sClicked.Length;

			if( nLength>=4 && sClicked.EndsWith(")") && sClicked.Substring(nLength-4,2)=="(&" )
			{
				cSc = sClicked[nLength-2];
				sClicked = sClicked.Substring( 0, nLength-4 );
			}

			return( sClicked );
		}

		/// <summary>
		/// Applies a menu click to the control stored in the item's Tag, closing open menus first.
		/// It returns false only when the Tag is not a control this method handles, so the caller
		/// can act on the text instead. The cmTimeUnit test comes before the general ComboBox
		/// branch, so items tagged with it get value-and-unit parsing instead of a plain text
		/// match.
		/// </summary>
		private bool bControlItemClicked( string sClicked, ToolStripItemClickedEventArgs e )
		{
			object	oTag = e.ClickedItem.Tag;

			if( oTag is CheckBox )
			{
				CloseContextMenu();
				var	oCb = (CheckBox)oTag;
				oCb.Checked = !oCb.Checked;
			}
			else if( oTag is Button )
			{
				CloseContextMenu();
				var	oBt = (Button)oTag;
				// oMiBtClick is invoked with the button as its target and a new EventArgs as its
				// only argument; when it is null, nothing happens.
				if( oMiBtClick != null )
				{
					oMiBtClick.Invoke( oBt, new object[] { new EventArgs() } );
				}
			}
			else if( oTag is NumericUpDown )
			{
				CloseContextMenu();
				var	oNd = (NumericUpDown)oTag;

				// The "other value" item shows the page that holds the control and focuses it, so
				// the user can type a value.
				if( sClicked.StartsWith("他の値") )
				{
					SelectParentPage( oNd );
					oNd.Focus();
					return( true );
				}

				// The number is the text before the first space: "5 秒" parses as 5, and text with
				// no space is parsed whole. decimal.Parse uses the current culture.
				int		nSp = sClicked.IndexOf(' ');
				string	sValue = nSp<0 ? sClicked : sClicked.Substring( 0, nSp );

				oNd.Value = decimal.Parse( sValue );

				return( true );
			}
			else if( oTag == cmTimeUnit )
			{
				CloseContextMenu();

				// "2 分" → ndAverage.Value = 2.0 & cmTimeUnit.Value =m

				int		nSp = sClicked.IndexOf(' ');
				// Items tagged with cmTimeUnit are expected to read "<number> <unit>". Both the
				// number and the unit's first character are applied; the loop stops at the first
				// combo item whose text equals that character.
				string	sValue = sClicked.Substring( 0, nSp );

				ndAverage.Value = decimal.Parse( sValue );

				string		sUnit = sClicked.Substring( nSp+1, 1 );
				int			nIndex = 0;

				for( ; nIndex<cmTimeUnit.Items.Count ; nIndex++ )
				{
					if( sUnit == cmTimeUnit.Items[nIndex].ToString() )
					{
						break;
					}
				}

				cmTimeUnit.SelectedIndex = nIndex;
			}
			else if( oTag is ComboBox )
			{
				CloseContextMenu();
				var	oCm = (ComboBox)oTag;

				// Only an exact text match changes the selection; with no match the combo keeps
				// its current item.
				for( int nIndex=0 ; nIndex<oCm.Items.Count ; nIndex++ )
				{
					if( oCm.Items[nIndex].ToString() == sClicked )
					{
						oCm.SelectedIndex = nIndex;
						break;
					}
				}

				return( true );
			}
			else
			{
				return( false );
			}

			return( true );
		}

		/// <summary>
		/// Closes every menu in oaCtMenu that still exists, skipping null or disposed entries.
		/// </summary>
		private void CloseContextMenu()
		{
			foreach( ContextMenuStrip oCm in oaCtMenu )
			{
				if( oCm != null && !oCm.IsDisposed )
				{
					oCm.Close();
				}
			}
		}

		/// <summary>
		/// Walks up the parent chain until the parent is a TabControl, then selects the child found
		/// last as the tab page. The control must sit inside a TabControl.
		/// </summary>
		private void SelectParentPage( Control oControl )
		{
			Control		oParent;

			for(;;)
			{
				oParent = oControl.Parent;
				if( oParent is TabControl )
				{
					break;
				}

				oControl = oParent;
			}

			((TabControl)oParent).SelectedTab = (TabPage)oControl;
		}

		/// <summary>
		/// eBtClose is always stored. The window frame is redrawn only when the disabled state of
		/// the close button differs from bBtCloseDisabled.
		/// </summary>
		private void SetBtClose( EBtClose eSet )
		{
			eBtClose = eSet;
			if( (eSet==EBtClose.Disable) == bBtCloseDisabled )
			{
				return;
			}

			// ウィンドウの外枠が最小化されることによって外枠の更新は実現する。

			this.Opacity = 0;
			// Minimizing and restoring at zero opacity forces the frame to redraw without a
			// visible flicker; the saved state puts back Normal or Maximized.
			var		eState = this.WindowState;
			this.WindowState = FormWindowState.Minimized;
			this.WindowState = eState;
			this.Opacity = 1;
		}

		/// <summary>
		/// Returns false when the file is missing or the process cannot start. With bNotepad, the
		/// file is passed as an argument to sOpenLog, or to sPathNotepad when sOpenLog is null;
		/// otherwise the file is started directly and its shell association decides the program.
		/// </summary>
		private bool bOpenLogFile( string sFile, bool bNotepad )
		{
			if( !File.Exists(sFile) )
			{
				return( false );
			}

			string	sPath = sFile;
			string	sArgs = null;
			if( bNotepad )
			{
				sPath = sOpenLog==null ? sPathNotepad : sOpenLog;
				sArgs = sFile;
			}

			try
			{
				// Dispose releases only the Process handle; the started program keeps running.
				Process.Start( sPath, sArgs ).Dispose();
			}
			catch
			{
				return( false );
			}

			return( true );
		}

		private bool bOpenFolder( string sFolder )
		{
			try
			{
				Process.Start( sExplorerPath, sFolder ).Dispose();
			}
			catch
			{
				return( false );
			}

			return( true );
		}

		/// <summary>
		/// When the path exists, Explorer gets "/select," plus the quoted path, so it opens the
		/// parent folder with the item highlighted. When it does not exist, Explorer opens the
		/// path's parent directory.
		/// </summary>
		private bool bOpenFolderSelect( string sPath )
		{
			try
			{
				string		sFolder;

				if( File.Exists(sPath) || Directory.Exists(sPath) )
				{
					sFolder = "/select,\"" + sPath  + "\"";
				}
				else
				{
					sFolder = Path.GetDirectoryName( sPath );
				}

				Process.Start( sExplorerPath, sFolder ).Dispose();
			}
			catch
			{
				return( false );
			}

			return( true );
		}

		/// <summary>
		/// cxTopMost can be used only while cxRaise is checked, and unchecking cxRaise also clears
		/// any TopMost already set.
		/// </summary>
		private void cxRaise_CheckedChanged( object sender, EventArgs e )
		{
			bool		bCheck = cxRaise.Checked;

			cxTopMost.Enabled = bCheck;

			if( !bCheck && this.TopMost )
			{
				this.TopMost = false;
			}
		}

		private void cxTopMost_CheckedChanged( object sender, EventArgs e )
		{
			if( !cxTopMost.Checked && this.TopMost )
			{
				this.TopMost = false;
			}
		}

		private void cxIcon_CheckedChanged( object sender, EventArgs e )
		{
			// The watching icon is shown only when the icon option is checked and watching is
			// running; unchecking also stops the tmIcon timer.
			EIcon	eNext = EIcon.Stoped;

			if( cxIcon.Checked )
			{
				if( bWatching )
				{
					eNext = EIcon.Watching;
				}
			}
			else
			{
				tmIcon.Stop();
			}

			SetIcon( eNext, false );
		}

		/// <summary>
		/// Shared DragEnter handler for the path, name and log-file boxes. The effect starts as
		/// None, so drops the code does not accept are refused. The settings tab accepts drops only
		/// into tbLogFile; any other tab switches to the watch tab. Text data, or exactly one
		/// dropped file, is accepted, and the target boxes are highlighted.
		/// </summary>
		private void FolderFileDragEnter( object sender, DragEventArgs e )
		{
			e.Effect = DragDropEffects.None;

			ForegroundForm( this, false );	// Can't Force

			if( !cxMain.Checked )
			{
				cxMain.Checked = true;
			}

			TabPage		oSelected = taWatchFile.SelectedTab;

			if( oSelected.Equals(pgSettings) )
			{
				if( !tbLogFile.Enabled )
				{
					return;
				}

				if( e.Data.GetDataPresent(DataFormats.StringFormat) )
				{
					e.Effect = DragDropEffects.Copy;
				}
				else if( e.Data.GetDataPresent(DataFormats.FileDrop) )
				{
					string[]		saPath = (string[])e.Data.GetData(DataFormats.FileDrop);

					if( saPath.Length != 1 )
					{
						return;
					}

					e.Effect = DragDropEffects.Copy;
				}
				else
				{
					return;
				}

				tbLogFile.BackColor = oColorActive;
			}
			else
			{
				if( !oSelected.Equals(pgWatch) )
				{
					taWatchFile.SelectedTab = pgWatch;
				}

				if( !cmPath.Enabled )
				{
					return;
				}

				bool		bFormat = false;

				if( e.Data.GetDataPresent(DataFormats.StringFormat) )
				{
					bFormat = true;
					e.Effect = DragDropEffects.Copy;
				}
				else if( e.Data.GetDataPresent(DataFormats.FileDrop) )
				{
					string[]		saPath = (string[])e.Data.GetData(DataFormats.FileDrop);

					if( saPath.Length != 1 )
					{
						return;
					}

					e.Effect = DragDropEffects.Copy;
				}
				else
				{
					return;
				}

				// cmPath	cmPath->File, cmPath->Sub
				// tbName	Sub->Name, Sub->File

				bool		bCmPath = sender.Equals( cmPath );
				// Highlighting shows which boxes the drop will fill. A drop on cmPath fills only
				// cmPath. A drop on another box fills only tbName for text, and both boxes for a
				// file, matching what FolderFileDragDrop writes.
				bool		bSetCmPath = bCmPath || !bFormat;
				bool		bSetTbName = !bCmPath;

				if( bSetCmPath )
				{
					cmPath.BackColor = oColorActive;
				}

				if( bSetTbName )
				{
					tbName.BackColor = oColorActive;
				}
			}
		}

		/// <summary>
		/// A dropped folder is used as it is, and a dropped file is replaced by its directory. If
		/// neither exists, the handler returns before focus moves or the colour resets. Dropped
		/// text goes into cmPath unchecked.
		/// </summary>
		private void cmPath_DragDrop( object sender, DragEventArgs e )
		{
			// Sender == cmPath

			if( e.Data.GetDataPresent(DataFormats.FileDrop) )
			{
				string[]		saPath = (string[])e.Data.GetData(DataFormats.FileDrop);

				string	sPath = saPath[0];

				if( !Directory.Exists(sPath) )
				{
					if( !File.Exists(sPath) )
					{
						return;
					}

					sPath = Path.GetDirectoryName( sPath );

					if( !Directory.Exists(sPath) )
					{
						return;
					}
				}

				cmPath.Text = sPath;
			}
			else if( e.Data.GetDataPresent(DataFormats.StringFormat) )
			{
				cmPath.Text = (string)e.Data.GetData(DataFormats.StringFormat);
			}

			btWatch.Focus();
			cmPath.BackColor = oColorNormal;
		}

		private void FolderFileDragLeave( object sender, EventArgs e )
		{
			if( taWatchFile.SelectedTab.Equals(pgSettings) )
			{
				tbLogFile.BackColor = oColorNormal;
			}
			else
			{
				cmPath.BackColor = oColorNormal;

				// tbName is highlighted only when the sender is not cmPath, so it is reset only in
				// that case.
				if( !sender.Equals(cmPath) )
				{
					tbName.BackColor = oColorNormal;
				}
			}
		}

		/// <summary>
		/// On the watch tab a dropped path is split into folder and name: a file in a folder puts
		/// the folder in cmPath and the file name in tbName. A dropped folder becomes its parent
		/// plus its own name. A drive root has no directory name, so the root goes into cmPath and
		/// tbName is cleared.
		/// </summary>
		private void FolderFileDragDrop( object sender, DragEventArgs e )
		{
			// Sender == tbLogFile or cmPath or tbName

			if( taWatchFile.SelectedTab.Equals(pgWatch) )
			{
				if( e.Data.GetDataPresent(DataFormats.FileDrop) )
				{
					string[]		saPath = (string[])e.Data.GetData(DataFormats.FileDrop);

					string	sFolder = saPath[0];
					string	sFile;

					if( !Directory.Exists(sFolder) )
					{
						if( !File.Exists(sFolder) )
						{
							return;
						}
					}

					sFile = Path.GetFileName( sFolder );
					sFolder = Path.GetDirectoryName( sFolder );

					if( sFolder == "" || sFolder == null )
					{
						sFolder = saPath[0];
						sFile = "";
					}

					cmPath.Text = sFolder;
					btWatch.Focus();

					tbName.Text = sFile;
				}
				else if( e.Data.GetDataPresent(DataFormats.StringFormat) )
				{
					tbName.Text = (string)e.Data.GetData(DataFormats.StringFormat);
				}

				cmPath.BackColor = oColorNormal;
				tbName.BackColor = oColorNormal;
			}
			else if( taWatchFile.SelectedTab.Equals(pgSettings) )
			{
				string	sPath = null;

				if( e.Data.GetDataPresent(DataFormats.FileDrop) )
				{
					string[]		saPath = (string[])e.Data.GetData(DataFormats.FileDrop);
					sPath = saPath[0];
				}
				else if( e.Data.GetDataPresent(DataFormats.StringFormat) )
				{
					sPath = (string)e.Data.GetData(DataFormats.StringFormat);
				}

				// tbLogFile_Enter runs before the text is set, and bLogFileInput records that the
				// log file name was entered by hand.
				if( sPath != null )
				{
					tbLogFile_Enter( null, null );
					tbLogFile.Text = sPath;
					bLogFileInput = true;
				}

				btWatch.Focus();
				tbLogFile.BackColor = oColorNormal;
			}
		}

		private void rtLog_DoubleClick( object sender, EventArgs e )
		{
			cxWordWrap.Checked = !cxWordWrap.Checked;
		}

		/// <summary>
		/// Choosing a history entry restores its name and regex mode. The watch settings are
		/// restored only when bRestoreConfig is set; sConfig is parsed as hex, so "1F" gives 31. A
		/// value that does not parse shows a message box, and the current settings are kept.
		/// </summary>
		private void cmPath_SelectedIndexChanged( object sender, EventArgs e )
		{
			if( bDisable )
			{
				return;
			}

			int		nIndex = cmPath.SelectedIndex;
			if( nIndex < 0 )
			{
				return;
			}

			var		oHistory = (clHistory)cmPath.Items[nIndex];

			tbName.Text = oHistory.sName;
			RegexSetting( oHistory.bRegex );

			if( !bRestoreConfig )
			{
				return;
			}

			int		nConfig;
			if( !int.TryParse( oHistory.sConfig,
				NumberStyles.HexNumber, null, out nConfig ) )
			{
				MsgBoxA.MBox( "指定された監視記録の監視項目が不正です。"
					+"\r\n監視項目は呼び出されません。" );

				return;
			}

			SetWatchConfig( (uint)nConfig );
		}

		/// <summary>
		/// Draws each history entry on two lines. Line one holds the path, preceded by the date
		/// when eHistDate is Indeterminate and by the settings when EverPath, or Path with restore
		/// on, is chosen. Line two holds the regex mark and name, preceded by the date when
		/// eHistDate is Checked and by the settings for EverName, or Name with restore on.
		/// </summary>
		private void cmPath_DrawItem( object sender, DrawItemEventArgs e )
		{
			int		nIndex = e.Index;
			if( nIndex < 0 )
			{
				return;
			}

			var		oHistory = (clHistory)cmPath.Items[nIndex];

			var		eDate = eHistDate;
			var		eConfig = eHistConfig;

			string		sDate = null;
			if( eDate != CheckState.Unchecked )
			{
				// The year is left out of the date only when the entry is from the current year.
				sDate = oHistory.dtDate.ToString( oHistory.dtDate.Year==System.DateTime.Now.Year ?
					"M/d HH:mm " : "yyyy/MM/dd HH:mm " );
			}

			// sConfig is null unless it will be shown, and appending null adds nothing, so a
			// branch that was not chosen leaves no gap.
			string	sConfig = (eConfig==EHistConfig.EverPath || eConfig==EHistConfig.EverName) ||
				((int)eConfig!=0 && bRestoreConfig) ? oHistory.sConfig+" " : null;

			var		oS = new StringBuilder();

			//
			// High Quality Mode でないとフォントの高さが変わったとき
			// 前回と同じ DrawItemEventArgs.Bounds が渡されることがある。
			//

			// 1 行目

			if( eDate == CheckState.Indeterminate )
			{
				oS.Append( sDate );
			}

			if( eConfig==EHistConfig.EverPath ||
				(eConfig==EHistConfig.Path && bRestoreConfig) )
			{
				oS.Append( sConfig );
			}

			oS.Append( oHistory.sPath ).Append( "\r\n" );

			// 2 行目

			if( eDate == CheckState.Checked )
			{
				oS.Append( sDate );
			}

			if( eConfig==EHistConfig.EverName ||
				(eConfig==EHistConfig.Name && bRestoreConfig) )
			{
				oS.Append( sConfig );
			}

			oS.Append( oHistory.bRegex ? csRegexMark : csNotRegexMark );
			oS.Append( ' ' ).Append( oHistory.sName );

			e.DrawBackground();

			var		oPaint = new SolidBrush( e.ForeColor );

			// The text is moved down by a tenth of the measured item height, taking up the extra
			// 10% added in cmPath_MeasureItem.
			e.Graphics.DrawString( oS.ToString(), cmPath.Font,
				oPaint, e.Bounds.X, e.Bounds.Y + nItemHeight/10 );

			oPaint.Dispose();

			e.DrawFocusRectangle();
		}

		/// <summary>
		/// The item height is measured once from a two-line sample plus 10% and cached in
		/// nItemHeight; it is measured again only after nItemHeight is set back to 0.
		/// </summary>
		private void cmPath_MeasureItem( object sender, MeasureItemEventArgs e )
		{
			if( nItemHeight == 0 )
			{
				var		oSf = e.Graphics.MeasureString("A\r\nA",cmPath.Font);
				nItemHeight = (int)(oSf.Height*1.1f);
			}

			e.ItemHeight = nItemHeight;
		}

		/// <summary>
		/// Runs the checkbox handlers again so that dependent controls match the loaded settings,
		/// then starts watching if bGoWatchFile is set and the quit timer if a quit time was given.
		/// It then applies the layout and reads the OS build. AboutC gets the build, plus ".ubr"
		/// when UBR is known (19045 and 1234 give "19045.1234"), and runs its first check 60
		/// seconds after start.
		/// </summary>
		private void frWatchFile_Shown( object sender, EventArgs e )
		{
			cxFile_CheckedChanged( null, null );
			cxDirectory_CheckedChanged( null, null );

			if( cxLogFile.Checked )
			{
				cxLogFile_CheckedChanged( null, null );
			}

			if( bGoWatchFile )
			{
				btWatch_Click( null, null );
			}

			if( dtQuitWatchFile != System.DateTime.MinValue )
			{
				StartQuitTimer();
			}

			frWatchFile_SizeChanged( this, new EventArgs() );

			btWatch.Focus();

			OsBuildUbr(
				out CMy.OsBuild,
				out CMy.OsUbr );

			AboutC.LatestInfoUrl = CMy.LatestInfoUrl;
			AboutC.Prepare(
				null,
				60.0,	// 起動後 60 秒経ってから 1 回目
				CMy.OsBuild.ToString() + (CMy.OsUbr>=0 ?"."+CMy.OsUbr.ToString() : null) );

			return;
		}

		/// <summary>
		/// Both outputs start at -1. UBR is read from the registry only for build 10240 or later,
		/// and any exception leaves the values already set; the registry key is closed in finally.
		/// </summary>
		internal static void OsBuildUbr(
			out int		build,
			out int		ubr )
		{
			build = -1;
			ubr = -1;
			Microsoft.Win32.RegistryKey ork = null;

			try
			{
				build = Environment.OSVersion.Version.Build;
				if( build >= 10240 )	// Win10
				{
					ork = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
						@"SOFTWARE\Microsoft\Windows NT\CurrentVersion" );
					ubr = (int)ork.GetValue( "UBR" );
				}
			}
			catch
			{
			}
			finally
			{
				if( ork != null )
				{
					ork.Close();
				}
			}
		}

		private void cmPath_SizeChanged( object sender, EventArgs e )
		{
			// ドロップダウンリストにカーソルが移らないようにする。
			cmPath.Select( 0, 0 );
		}

		/// <summary>
		/// Shows or hides the summary pane while keeping at least one pane visible: with the main
		/// pane on and the summary off, cxMain is disabled so it cannot be unchecked as well. The
		/// second pane's length is saved before it collapses, so RepSplitterDistance can restore it
		/// later. cxVertical is enabled only when both panes are shown.
		/// </summary>
		private void cxSummary_CheckedChanged( object sender, EventArgs e )
		{
			if( bDisable )
			{
				return;
			}

			bool		bMain = cxMain.Checked;
			bool		bSummary = cxSummary.Checked;

			cxMain.Enabled = !bMain | bSummary;		// OFF禁止
			if( bMain && !bSummary )
			{
				// ログ表示を閉じた⇒小さかった⇒開いた
				// の間にウィンドウが大きな比率で移動してしまう
				// バグ対策

				SavePane2Length();
			}

			oSplitContainer.Panel2Collapsed = !bSummary;
			SetFormPaneMinSize();

			if( !bSummary )
			{
				RefreshForBug();
			}


			cxMain.Enabled = !cxMain.Checked | bSummary;	// OFF禁止を解除
			cxVertical.Enabled = cxMain.Checked & bSummary;	// ON 時だけ有効

			if( bMain & bSummary )
			{
				RepSplitterDistance();
			}

			cxVertical.Enabled = bMain & bSummary;

			return;
		}

		private void cxWordWrap_CheckedChanged( object sender, EventArgs e )
		{
			rtLog.WordWrap = cxWordWrap.Checked;
			SetLogViewHeight();
		}

		private void cxRemoveOld_CheckedChanged( object sender, EventArgs e )
		{
			if( bDisable )
			{
				return;
			}

			if( cxRemoveOld.Checked )
			{
				RemoveOldLine( rtLog, nLogCharMax );
			}
		}

		private void frWatchFile_SizeChanged( object sender, EventArgs e )
		{
			if( !bDisable )
			{
				SizeChangedProc();
			}
		}

		/// <summary>
		/// Layout runs only when the window is not minimized. The transition block runs only when
		/// the state differs from eWinStatePrev, which is updated at the end.
		/// </summary>
		private void SizeChangedProc()
		{
			FormWindowState		eWinState = this.WindowState;

			if( eWinState != FormWindowState.Minimized )
			{
				if( !oSplitContainer.Panel1Collapsed && !oSplitContainer.Panel2Collapsed )
				{
					RepSplitterDistance();
				}

				if( !oSplitContainer.Panel1Collapsed )
				{
					SetLogViewHeight();
				}

				if( bLogStopUse || bLogPauseUse )
				{
					SetBtLogStopAndPause();
				}
			}

			// ウィンドウ状態の変化？
			if( eWinState != eWinStatePrev )
			{
				if( eWinState==FormWindowState.Minimized && TopMost )
				{
					TopMost = false;
				}

				SetNotifyIconAndShowInTaskbar();

				if( eTipSysTrayIcon == CheckState.Checked )
				{
					SetTipSysTrayIcon(null);
					// eWinStatePrev != eWinState のときだけ次回チェックされる。
				}

				if( bLogStopUse && bLogStopAutoUse && bLogStopAuto )
				{
					// Automatic log stop stops the log when the window is minimized while it is
					// running, and restarts it when the window is restored from minimized while it
					// is stopped.
					if( (eWinState==FormWindowState.Minimized && !bLogStop) ||
						(eWinStatePrev==FormWindowState.Minimized && bLogStop) )
					{
						StopRestartLog( "表示自動" );
					}
				}

				// tmUpdate_Tick skips updates while the window is minimized, so the summary is
				// refreshed once on restore.
				if( eWinStatePrev == FormWindowState.Minimized && tmUpdate.Enabled )
				{
					UpdateSummary( false, true );
				}
			}

			if( eWinState != FormWindowState.Minimized )
			{
				RefreshForBug();
				RtbScrollDown( rtError, false );
				RtbScrollDown( rtLog, false );
			}

			eWinStatePrev = eWinState;
		}

		/// <summary>
		/// Min sizes are set to 0 so the old minima cannot block the orientation change. bDisable
		/// is set so the splitter events raised by the switch are ignored. When checked, the panes
		/// are stacked (Horizontal).
		/// </summary>
		private void cxVertical_CheckedChanged( object sender, EventArgs e )
		{
			SavePane2Length();

			oSplitContainer.Panel1MinSize = 0;
			oSplitContainer.Panel2MinSize = 0;

			bool	bSaveDisable = bDisable;
			bDisable = true;
			oSplitContainer.Orientation = cxVertical.Checked ?
				Orientation.Horizontal : Orientation.Vertical;
			bDisable = bSaveDisable;

			SetFormPaneMinSize();
			RepSplitterDistance();
			RefreshForBug();

			SetLogViewHeight();
		}

		private void cxMain_CheckedChanged( object sender, EventArgs e )
		{
			if( bDisable )
			{
				return;
			}

			bool		bMain = cxMain.Checked;
			bool		bSummary = cxSummary.Checked;

			cxSummary.Enabled = !bSummary | bMain;	// OFF禁止
			if( !bMain && bSummary )
			{
				// ログ表示を閉じた⇒小さかった⇒開いた
				// の間にウィンドウが大きな比率で移動してしまう
				// バグ対策

				SavePane2Length();
			}

			oSplitContainer.Panel1Collapsed = !bMain;
			if( bMain )
			{
				SetLogViewHeight();
			}

			SetFormPaneMinSize();

			if( !bMain )
			{
				RefreshForBug();	// 必要
			}


			cxSummary.Enabled = !cxSummary.Checked | bMain;	// OFF禁止を解除
			cxVertical.Enabled = bMain && cxSummary.Checked;	// ON 時だけ有効

			if( bMain & bSummary )
			{
				RepSplitterDistance();
			}

			cxVertical.Enabled = bMain & bSummary;

			if( !bSummary )
			{
				RefreshForBug();	// 必要
			}
		}

		/// <summary>
		/// Places the splitter so the second pane keeps its saved size: a width of 800 with
		/// nVerticalWidth of 250 gives a distance of 550. A negative result uses 3000 instead.
		/// Exceptions are reported only when nReportLevel is nonzero, and bDisable suppresses the
		/// splitter handlers while the distance is set.
		/// </summary>
		private void RepSplitterDistance()
		{
			int		nDistance;
			if( oSplitContainer.Orientation == Orientation.Vertical )
			{
				nDistance = oSplitContainer.Size.Width - nVerticalWidth;
			}
			else
			{
				nDistance = oSplitContainer.Size.Height - nHorizontalHeight;
			}

			bool	bSaveDisable = bDisable;

			bDisable = true;

			try
			{
				if( nDistance >= 0 )
				{
					oSplitContainer.SplitterDistance = nDistance;
				}
				else
				{
					oSplitContainer.SplitterDistance = 3000;
				}
			}
			catch
			{
				if( nReportLevel != 0 )
				{
					Library.MsgBoxA.MBox( "RepSplitterDistance()"+
						" SplitterDistance Exception.\r\n"+
						"nDistance: "+nDistance );
				}
			}

			bDisable = bSaveDisable;
			
			return;
		}

		private void SavePane2Length()
		{
			// SplitterDistance を現在値に変える前に
			// 現在値をインスタンス変数に保存しておく。

			if( oSplitContainer.Orientation == Orientation.Vertical )
			{
				// The second pane's length is the container size minus the splitter distance, the
				// reverse of the calculation in RepSplitterDistance.
				nVerticalWidth = oSplitContainer.Size.Width - oSplitContainer.SplitterDistance;
			}
			else
			{
				nHorizontalHeight = oSplitContainer.Size.Height - oSplitContainer.SplitterDistance;
			}
		}

		private void RefreshForBug()
		{
			if( taWatchFile.Visible )
			{
				// Invalidating the selected tab makes it repaint after pane or window changes.
				taWatchFile.SelectedTab.Invalidate();
			}
		}

		private void oSplitContainer_SplitterMoved( object sender,
			SplitterEventArgs e )
		{
			if( bDisable )
			{
				return;
			}

			// Pane refresh and log height matter only when both panes are shown; the log height
			// depends on the splitter only when the panes are stacked.
			if( !oSplitContainer.Panel1Collapsed &&
				!oSplitContainer.Panel2Collapsed )
			{
				RefreshForBug();

				if( oSplitContainer.Orientation == Orientation.Horizontal )
				{
					SetLogViewHeight();
				}
			}

			if( rtError.Visible )
			{
				RtbScrollDown( rtError, false );
			}

			if( rtLog.Visible )
			{
				RtbScrollDown( rtLog, false );
			}
		}

		private void oSplitContainer_SplitterMoving( object sender,
			SplitterCancelEventArgs e )
		{
			if( bDisable )
			{
				return;
			}

			if( !oSplitContainer.Panel1Collapsed &&
				!oSplitContainer.Panel2Collapsed )
			{
				// While the user drags, the second pane's length is recorded from the proposed
				// split, so later resizes keep that size.
				if( oSplitContainer.Orientation == Orientation.Vertical )
				{
					nVerticalWidth = oSplitContainer.Size.Width - e.SplitX;
				}
				else
				{
					nHorizontalHeight = oSplitContainer.Size.Height - e.SplitY;
				}
			}
		}

		private void btUpdate_Click( object sender, EventArgs e )
		{
			UpdateSummary( false, true );
		}

		private void ndUpdate_ValueChanged( object sender, EventArgs e )
		{
			SetUpdateTimer();
		}

		private void ndAverage_ValueChanged( object sender, EventArgs e )
		{
			SetAverageSpan();
			UpdateSummary( false, true );
		}

		private void cmTimeUnit_SelectedIndexChanged( object sender, EventArgs e )
		{
			SetAverageSpan();
			UpdateSummary( false, true );
		}

		private void ndDigit_ValueChanged( object sender, EventArgs e )
		{
			// Builds the average's number format: 2 digits turns "#,0." into "#,0.00" by padding
			// to length 4 plus 2, and 0 digits keeps "#,0".
			string	sFormat = "#,0";
			int		nDigit = (int)ndDigit.Value;

			if( nDigit > 0 )
			{
				sFormat = (sFormat+".").PadRight( 4+nDigit, '0' );
			}

			sAverageFormat = sFormat;

			UpdateSummary( false, true );
		}

		private void tmUpdate_Tick( object sender, EventArgs e )
		{
			if( WindowState!=FormWindowState.Minimized )
			{
				UpdateSummary( false, false );
			}
		}

		private void cxErrorEach_CheckedChanged( object sender, EventArgs e )
		{
			UpdateSummary( !cxErrorEach.Checked, true );
		}

		private void ndDelta_ValueChanged( object sender, EventArgs e )
		{
			// The timer is stopped while its interval changes. If it was running, a tick is run
			// first so the counts up to now are written, then the timer restarts and dtDeltaBase
			// starts a new alignment grid from now.
			bool		bTimerEnabled = tmDelta.Enabled;
			if( bTimerEnabled )
			{
				tmDelta.Stop();
			}

			// Interval in milliseconds is the seconds value times cnMsecPerSec.
			tmDelta.Interval = (int)(ndDelta.Value * cnMsecPerSec);

			if( bTimerEnabled )
			{
				tmDelta_Tick( null, null );
				tmDelta.Start();

				dtDeltaBase = DateTime.Now;
			}
		}

		/// <summary>
		/// Fires every ndDelta seconds and writes the per-type change counts since the previous
		/// tick; with bAdjustIntervalDeltat the next interval is realigned to the grid that starts
		/// at dtDeltaBase.
		/// </summary>
		private void tmDelta_Tick( object sender, EventArgs e )
		{
			DateTime	dtNow = DateTime.Now;

			// Aligns the next tick to the grid of multiples of ndDelta counted from dtDeltaBase.
			// With 10 s and now at base+23.4 s, 2.34 rounds to 2, plus 1 gives base+30 s, so the
			// interval is 6600 ms. At base+25.6 s the target is base+40 s (14400 ms), which is
			// capped at 10000 ms.
			if( bAdjustIntervalDeltat )
			{
				double		dDeltaSeconds = (double)ndDelta.Value;
				TimeSpan	oSpan = dtNow - dtDeltaBase;
				oSpan = dtDeltaBase.AddSeconds(
					(Math.Round(oSpan.TotalSeconds/dDeltaSeconds,0)+1) * dDeltaSeconds )
					- dtNow;

				int		nInterval = (int)oSpan.TotalMilliseconds;

				if( nInterval > (dDeltaSeconds*cnMsecPerSec) )
				{
					nInterval = (int)(dDeltaSeconds*cnMsecPerSec);
				}

				tmDelta.Interval = nInterval;
			}

			// mtDelta is held while naDetect is read and naPrev and naDelta are updated, so other
			// code that takes the mutex sees a consistent set of values.
			mtDelta.WaitOne();

			int		nLength = naDelta.Length;
			int		nTotal = 0;

			for( int nIndex=0; nIndex<nLength ; nIndex++ )
			{
				// Each slot gets the change since the last tick, and its current value becomes the
				// next baseline. Only indices below EType.Total add to the total, and the Total
				// slot is then overwritten with that sum.
				naDelta[nIndex] = naDetect[nIndex] - naPrev[nIndex];

				if( nIndex < (int)EType.Total )
				{
					nTotal += naDelta[nIndex];
				}

				naPrev[nIndex] = naDetect[nIndex];
			}

			naDelta[(int)EType.Total] = nTotal;

			bDelta = true;

			mtDelta.ReleaseMutex();

			if( bLogFile )
			{
				string				sTime = dtNow.ToString( "MM/dd HH:mm:ss" );
				var					oS = new StringBuilder();

				// The header row of type names is written only once, tracked by bHeaderSummary.
				// Every row is the time followed by tab-separated deltas, with the Total column
				// left out.
				if( !bHeaderSummary )
				{
					oS.Append( sTime );	// 日時

					for( int nIndex=0 ; nIndex<nLength ; nIndex++ )
					{
						if( nIndex != (int)EType.Total )
						{
							oS.Append( "\t"+saType[nIndex] );
						}
					}

					oS.Append( "\r\n" );
					bHeaderSummary = true;
				}

				oS.Append( sTime );		// 日時

				for( int nIndex=0 ; nIndex<nLength ; nIndex++ )
				{
					if( nIndex != (int)EType.Total )
					{
						oS.Append( "\t"+naDelta[nIndex].ToString() );
					}
				}

				WriteLogFile( oWriterSummary, oS.ToString(), true );
			}
		}

		private void oCtMenuSummary_Opening( object sender, CancelEventArgs e )
		{
			// Holding Shift shows the other context menu at the cursor and cancels this one.
			if( ModifierKeys == Keys.Shift )
			{
				ShowContextMenu( Cursor.Position, false );
				e.Cancel = true;
				return;
			}

			var		oCm = oCtMenuSummary;

			e.Cancel = false;

			var		oDropDown = new ToolStripItemClickedEventHandler( oCtMenuSummary_ItemClicked );


			// The items are rebuilt on every opening, so labels, check marks and enabled states
			// reflect the current values.
			DisposeMenuItemsIf( oCm );

			AddMenuWatch( oCm, null );

			// The full settings menu appears only when opened on pgSummary; anywhere else only
			// reset, help and exit are offered.
			if( oCm.SourceControl == pgSummary )
			{
				AddMenuItem( oCm, "サマリをコピーする", "Y", false, false, bCopySummary( true ) );

				oCm.Items.Add( new ToolStripSeparator() );

				string	sLabel;
				ToolStripMenuItem		oDrop;
				string					sUnit;
				// The interval choices are in seconds and are shared by the update and delta
				// menus.
				var		aInterval = new double[]
					{ 1, 2, 3, 5, 10, 30, 60, 180, 300, 600, 1800, 3600 };

				sLabel = laUpdate.Text+' '+(double)ndUpdate.Value+' '+laUpdateUnit.Text;
				AddMenuNud( oCm, ndUpdate, aInterval, oDropDown, sLabel,
					"U", false, " "+laUpdateUnit.Text );

				sLabel = laAverage.Text+' '+(double)ndAverage.Value+' '+cmTimeUnit.Text;
				oDrop = AddMenuItem( oCm, sLabel, "A", false, false, true );
				oDrop.DropDownItemClicked += oDropDown;

				// A time choice is checked when its title equals the current value and unit text,
				// for example "2 分".
				sUnit = ndAverage.Value.ToString()+" "+cmTimeUnit.Text;

				int		nIndex = 0;
				foreach( string sTitle in
					new string[] { "1 秒",	"2 秒",	"5 秒",	"10 秒",
					"30 秒",	"1 分",	"10 分",	"30 分",	"60 分",
					"180 分",	"360 分",	"1 日" } )
				{
					// Each choice gets a shortcut from its position and is tagged with cmTimeUnit,
					// so bControlItemClicked parses both the value and the unit from its title.
					AddMenuItem( oDrop, sTitle, sSck(nIndex++),
						sTitle==sUnit, false, true ).Tag = cmTimeUnit;
				}

				AddMenuItem( oDrop, "他の値に設定", "R", false, true, true ).Tag = ndAverage;

				AddMenuNud( oCm, ndDigit, new double[] { 0, 1, 2, 3, 4 }, oDropDown,
					laDigit.Text+' '+(double)ndDigit.Value+' '+laDigitUnit.Text,
					"D", false, " "+laDigitUnit.Text );

				AddMenuNud( oCm, ndDelta, aInterval, oDropDown,
					laDelta.Text+' '+(double)ndDelta.Value+' '+laDeltaUnit.Text,
					"I", false, " "+laDeltaUnit.Text );

				AddMenuCheckBox( oCm, cxDisplayZero, "N", false );
				AddMenuCheckBox( oCm, cxErrorEach, "E", false );

				AddColorMenu( oCtMenuSummary, null );

				AddMenuCheckBox( oCm, cxMain, "M", true );
				AddMenuCheckBox( oCm, cxSummary, "S", false );
				AddMenuCheckBox( oCm, cxVertical, "V", false );
			}
			else
			{
				AddMenuItem( oCm, "サマリ設定を既定値に戻す", "R", false, false, true );

				AddMenuHelpAndExit( oCm );
			}
		}

		/// <summary>
		/// Adds the start/stop item. While watching it is always enabled, so watching can be
		/// stopped. Otherwise it needs a non-blank path and at least one EConfig.AllItem bit,
		/// checked in uWatchConfig while watching and in uConfig otherwise. The owning menu is
		/// stored in Tag.
		/// </summary>
		private void AddMenuWatch( ContextMenuStrip oCt, ToolStripMenuItem oMi )
		{
			// 監視開始／停止メニュー
			string		sMenu = "監視を"+(bWatching?"停止":"開始")+"する";
			bool		bFolder = (cmPath.Text.Trim() != "");
			bool		bConfig = ((bWatching?uWatchConfig:uConfig) & (uint)EConfig.AllItem) != 0;
			bool		bEnabled = (bWatching || (bFolder && bConfig));
			var			oMenu = AddMenuItem( oMi==null ? oCt : null, oMi, sMenu, "W", false, false, bEnabled );
			oMenu.Tag = oCt;

			if( bTipMenuInfo )
			{
				oMenu.ToolTipText =
					laPath.Text + ": " +
					(bFolder ? cmPath.Text : "指定されていません。") + "\r\n" +
					laName.Text + ": " +
					tbName.Text + "\r\n" +
					ttInfo.GetToolTip(laSubFolder);
			}
		}
	}
}
