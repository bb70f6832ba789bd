/*
 * Keeps the summary pane of the watch window: per-type counts in naDetect, per-period counts in
 * naDelta, and averages over the watched time are written as rows of lvSummary. SummaryInit
 * applies the control values to the timers and panes. StartUpdate zeroes the counters and time
 * bases, draws a fresh list and starts tmUpdate and tmDelta. StopUpdate stops both timers before a
 * last pass. UpdateSummary holds mtLvSummary and mtDelta while it rewrites rows, and bCopySummary
 * takes mtLvSummary too, so a copy never reads a half-written list. The second partial part
 * derives cached boolean flags and tooltips from option setters.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Forms;
using System.Management;

#pragma warning disable IDE1006//可視性で警告を行わない.     命名スタイル

namespace WatchFile {
public partial class frWatchFile : System.Windows.Forms.Form {
  /// <summary> コントローラを初期化しデーターを設定し,表示項目も初期化する. </summary>
  private void SummaryInit() {
    // A negative index means no time unit is chosen; the first unit is used instead.
    if ( this.cmTimeUnit.SelectedIndex < 0 ) { this.cmTimeUnit.SelectedIndex = 0; }
    // naPrev and naDelta get one slot per entry of saType, indexed the same way as naDetect.
    this.naPrev = new int[saType.Length];
    this.naDelta = new int[saType.Length];
    this.laElapse.Text = "時間";
    // The change handlers are called with null sender and args only to apply the current control
    // values.
    ndDigit_ValueChanged(null, null);
    ndDelta_ValueChanged(null, null);
    this.tmUpdate.Interval = (int)(this.ndUpdate.Value * cnMsecPerSec);
    this.tmDelta.Interval = (int)(this.ndDelta.Value * cnMsecPerSec);
    bool bMain = this.cxMain.Checked;
    bool bSummary = this.cxSummary.Checked;
    // The enabling rules below keep at least one pane shown: a pane's checkbox is disabled while
    // it is the only one checked, and the vertical option needs both panes.
    if ( !bMain ) { this.oSplitContainer.Panel1Collapsed = true; }
    if ( !bSummary ) { this.oSplitContainer.Panel2Collapsed = true; }
    if ( bMain && bSummary ) { this.RepSplitterDistance(); }
    this.cxMain.Enabled = !bMain || bSummary;
    this.cxSummary.Enabled = !bSummary || bMain;
    this.cxVertical.Enabled = bMain && bSummary;
    this.SetFormPaneMinSize();
  } // SummaryInit()

  private void StartUpdate() {
    // naPrev and naDelta are assumed to be at least as long as naDetect; all three are sized from
    // saType.
    int nLength = this.naDetect.Length;
    foreach( int[] na in new int[][] { this.naDetect, this.naPrev, this.naDelta } ) {
      for ( int i = 0 ; i < nLength ; i += 1 ) { na[i] = 0; }
    }
    // Counters and suspension state are reset before the first UpdateSummary so the fresh list
    // starts from zero, and the timers start only after it.
    this.ResetRegexCount();
    this.bSuspended = false;
    this.tsSuspend = TimeSpan.Zero;
    this.ttInfo.SetToolTip(this.laElapse, null);
    this.lvSummary.Groups.Clear();
    // Both time bases start at the watch start, so interval snapping and the delta period count
    // from there.
    this.dtUpdateBase = this.dtWatchStart; this.dtDeltaBase = this.dtWatchStart;
    // With bDelta false the Delta column shows "- " until a delta is available.
    this.bDelta = false;
    this.UpdateSummary(true, false);
    this.tmUpdate.Start();
    this.tmDelta.Start();
    if ( this.bLogFile ) {
      this.WriteLogSummary("サマリ開始"
        ,true
      );
    }
  }  // StartUpdate()

  private void StopUpdate() {
    this.tmUpdate.Stop();
    this.tmDelta.Stop();
    // Timers are stopped first so no tick runs alongside this final pass; when bWatching is
    // already false it measures up to dtWatchStop.
    this.UpdateSummary(false, false);
    if ( this.bLogFile ) {
      this.WriteLogSummary("サマリ停止"
        ,true
      );
      if ( this.bRegex ) { this.LogRegexSummary(true); }
    }
  }  // StopUpdate()

  private void WriteLogSummary(string sMsg, bool bInfo) {
    // The timestamp carries month and day but no year.
    string sItem = System.DateTime.Now.ToString("MM/dd HH:mm:ss") + '\t' + sMsg;
    // With bInfo the line also carries the path, the name filter label and text, the watch config
    // code and the watch text, tab separated.
    if ( bInfo ) { sItem += '\t' + this.cmPath.Text + '\t' + this.laName.Text + '\t' + this.tbName.Text + '\t'
        + sWatchConfigCode() + '\t' + this.sWatchText;
    }
    this.WriteLogFile(this.oWriterSummary, sItem, true);
  } // WriteLogSummary()

  /// <summary>現在の積算カウント値を平均値に変換しサマリを更新する.</summary>
  /// <param name="bClear">リストの消去指定。true のとき全行を消去.</param>
  /// <param name="bNoAdjust">調整を抑止指定 ( 終端処理 )</param>
  /// <remarks> Remark on UpdateSummary
  /// 平均値は常に、監視開始時刻(dtWatchStart)から計測中断時間を減じたものを分母に使う。
  /// </remarks>
  private void UpdateSummary(bool bClear, bool bNoAdjust) {
    // These early returns come before the mutex is taken, so nothing is left held.
    if ( !this.Visible ) { return; }
    System.DateTime dtStart = this.dtWatchStart;
    // Zero ticks means no watch has started, so there is no time base to average over.
    if ( dtStart.Ticks == 0 ) { return; }
    this.mtLvSummary.WaitOne();
    this.lvSummary.BeginUpdate();
    if ( bClear ) { this.lvSummary.Items.Clear(); }
    bool bDisplayZero = this.cxDisplayZero.Checked, bAllZero
    , bErrEach = this.cxErrorEach.Checked;
    double rMinutes = 0;
    string sAverage = "- ", sDelta = "- ";
    System.DateTime dtStop;
    if ( this.bWatching ) {
      System.DateTime dtNow = System.DateTime.Now;
      dtStop = dtNow;
      decimal nd = this.ndUpdate.Value;
      // Snapping is skipped for the 0.1 s interval and for the closing pass (bNoAdjust).
      if ( !bNoAdjust && this.bAdjustIntervalUpdate && nd != 0.1M ) {
        double rInterval = (double)nd;
        // Snap the stop time to the nearest whole multiple of the update interval counted from
        // dtUpdateBase, so the elapsed time moves in even steps. With a 2 s interval and 7.3 s
        // elapsed, 7.3/2 rounds to 4, giving base+8 s.
        dtStop = this.dtUpdateBase.AddSeconds(Math.Round((dtStop - this.dtUpdateBase).TotalSeconds / rInterval, 0) * rInterval);
        // For intervals over 1 s the next tick is aimed at the next snapped point, capped at one
        // interval. With 2 s and 7.9 s elapsed, stop snaps to 8 s and the next point is 10 s, 2.1
        // s away, so the interval is capped to 2 s.
        if ( rInterval > 1 ) {
          int n = (int)(dtStop.AddSeconds(rInterval) - dtNow).TotalMilliseconds;
          if ( n > rInterval * cnMsecPerSec ) { n = (int)(rInterval * cnMsecPerSec); }
          this.tmUpdate.Interval = n;
        }
      }
    } else {
      dtStop = this.dtWatchStop;
    }
    // Passed to sElapsedTime as 1 when the update interval is below one second, otherwise 0.
    int nMsZero = this.ndUpdate.Value < 1 ? 1 : 0;
    TimeSpan tsAll = dtStop - dtStart;
    // Suspended time is left out of the measured time; the tooltip shows the full elapsed time
    // only when something was suspended.
    TimeSpan tsActual = tsAll - this.tsSuspend;
    this.laElapse.Text = "時間 " + sElapsedTime(tsActual, nMsZero, false);
    if ( this.tsSuspend != TimeSpan.Zero ) {
      this.ttInfo.SetToolTip(this.laElapse, "経過時間: " + sElapsedTime(tsAll, 0, false));
    }
    // This is a count of averaging spans. With rAverageSpan 60 and 90 s measured it is 1.5, so 30
    // detections average 20.
    rMinutes = tsActual.TotalSeconds / this.rAverageSpan;
    // With no measured time, averages stay "- " and no division by zero happens.
    bAllZero = rMinutes == 0;
    int nTotalType = 0;
    // Rows below nItems are rewritten in place; any further rows are appended.
    int nItems = this.lvSummary.Items.Count, nPos = 0;
    this.mtDelta.WaitOne();
    // Colouring applies only when fully checked, not when the checkbox is indeterminate.
    bool bColor = this.cxColor.CheckState == CheckState.Checked;
    for ( int j = 0 ; j < frWatchFile.saType.Length ; j++ ) {
      string sItem = frWatchFile.saType[j];
      if ( j == (int)frWatchFile.EType.Total ) { // 合計総数表示　Display total sum of each count
        // The Total row reports what nTotalType has gathered from rows shown before it in loop
        // order.
        if ( bDisplayZero || nTotalType != 0 ) {
          if ( !bAllZero ) { sAverage = ((double)nTotalType / rMinutes).ToString(this.sAverageFormat); }
          if ( this.bDelta ) { sDelta = this.naDelta[(int)frWatchFile.EType.Total].ToString("#,0"); }
          this.UpdateItem(nPos, nItems, sItem, sDelta, sAverage, nTotalType.ToString("#,0"));
          if ( bColor ) { this.lvSummary.Items[nPos].BackColor = oaColor[j]; }
          nPos += 1;
        }
        continue;
      } else if ( this.bWatchEach ) { //各アクション毎
        // Moving j to Change and then continuing skips the summary rows: the loop resumes at FileCreate.
        if ( j == (int)frWatchFile.EType.Create ) { j = (int)frWatchFile.EType.Change; continue;
        } else if ( j >= (int)frWatchFile.EType.Create && j <= (int)frWatchFile.EType.Security ) {
          // The bit for row j is 0x8000 shifted right by j, so the row at index 4 tests 0x800.
          if ( ( this.uWatchConfig & ( 0x8000u >> j ) ) == 0 ) { continue; }
        } else if ( j == (int)frWatchFile.EType.ErrorFileName ) {
          // The ErrorFileName row is dropped when errors are listed one by one. The other error
          // rows test 1u << (ErrorSecurity - j), since subtraction binds before the shift, so
          // ErrorSecurity tests 0x1 and the row before it 0x2.
          if ( bErrEach ) { continue; }
        } else if ( j >= (int)frWatchFile.EType.ErrorFileName + 1 && j <= (int)frWatchFile.EType.ErrorSecurity
        && ( this.uWatchConfig & ( 1u << (int)frWatchFile.EType.ErrorSecurity - j ) ) == 0 ) { continue;
        }
      } else {
        switch ( (EType)j ) {
        case EType.Rename: case EType.Create: case EType.Delete:
          // Create, Delete and Rename are shown when the file or the folder item is watched:
          // FileCreate|FolderCreate (0x900) shifted right by j gives the Delete and Rename pairs.
          if ( ( this.uWatchConfig & ( 0x900u >> j ) ) == 0 ) { continue; }
          break;
        case EType.Change:
          // The Change row is shown when any of the low six change bits is set.
          if ( ( this.uWatchConfig & 0x003F ) == 0 ) { continue; } //EChangeCtg に 0 設定時
          break;
        // Per-action rows are skipped as a block in summary mode; the ++ moves past Security.
        case EType.FileCreate: j = (int)frWatchFile.EType.Security; continue;
        // Summary mode skips every error row as a block, the merged one included.
        case EType.ErrorFileName: j = (int)frWatchFile.EType.ErrorSecurity; continue;
        }
      }

      // 変数に数値を代入する。
      int nTypePos = j;
      int nEachCount;
      int nTypeDelta;
      // Unless errors are listed individually, all error types through ErrorSecurity are merged into
      // one row. Moving j to ErrorSecurity makes the loop continue after the merged range.
      if ( !bErrEach && j == (int)frWatchFile.EType.ErrorFileName ) {
        // For example, 3 name errors and 2 security errors give one merged row of 5.
        nEachCount = 0; nTypeDelta = 0;
        for ( int i = j ; i <= (int)frWatchFile.EType.ErrorSecurity ; i++ ) {
          nEachCount += this.naDetect[i]; nTypeDelta += this.naDelta[i];
        }
        j = (int)frWatchFile.EType.ErrorSecurity;
      } else {
        nEachCount = this.naDetect[j];
        nTypeDelta = this.naDelta[j];
      }
      // A row is shown when its count is non-zero or zero rows are asked for.
      if ( nEachCount != 0 || bDisplayZero ) {
        string sSum = nEachCount.ToString("#,0");
        if ( !bAllZero ) { sAverage = ( nEachCount / rMinutes ).ToString(this.sAverageFormat); }
        if ( this.bDelta ) { sDelta = nTypeDelta.ToString("#,0"); }
        this.UpdateItem(nPos, nItems, sItem, sDelta, sAverage, sSum);
        if ( bColor ) { this.lvSummary.Items[nPos].BackColor = this.oaColor[nTypePos]; }
        nPos += 1;
        // Error counts never enter the Total. A merged error row leaves j at ErrorSecurity, so it
        // is kept out too.
        if ( j < (int)frWatchFile.EType.ErrorFileName ) { nTotalType += nEachCount; } // Total sum
      }
    }
    // The mutexes are released in the reverse order of taking.
    this.lvSummary.EndUpdate();
    this.mtDelta.ReleaseMutex();
    this.mtLvSummary.ReleaseMutex();
  } // UpdateSummary(bool, bool)

  /// <summary>
  /// Existing rows are reused by position and only changed cells are rewritten. A new row joins
  /// group 0 while suspended, so a group must exist then.
  /// </summary>
  private void UpdateItem(int nPos, int nItems, string sItem, string sDelta, string sAverage, string sSum) {
    if ( nPos < nItems ) {
      this.UpdateSubItem(nPos, 0, sItem);
      this.UpdateSubItem(nPos, 1, sDelta);
      this.UpdateSubItem(nPos, 2, sAverage);
      this.UpdateSubItem(nPos, 3, sSum);
    } else {
      this.lvSummary.Items.Add(new ListViewItem(new string[] { sItem, sDelta, sAverage, sSum }));
      if ( this.bSuspended ) { this.lvSummary.Items[nPos].Group = this.lvSummary.Groups[0]; }
    }
  } // UpdateItem()

  private void UpdateSubItem(int nPos, int nColumn, string sValue) {
    // Assigning only on a change avoids redrawing cells whose text is the same.
    if ( this.lvSummary.Items[nPos].SubItems[nColumn].Text != sValue ) {
      this.lvSummary.Items[nPos].SubItems[nColumn].Text = sValue;
    }
  } // UpdateSubItem()

  /// <summary>
  /// The timer is restarted only if it was running. Resetting dtUpdateBase makes UpdateSummary snap
  /// from the moment of the change.
  /// </summary>
  private void SetUpdateTimer() {
    bool bEnabled = this.tmUpdate.Enabled;
    if ( bEnabled ) { this.tmUpdate.Stop(); }
    this.tmUpdate.Interval = (int)((double)this.ndUpdate.Value * cnMsecPerSec);
    if ( bEnabled ) { this.tmUpdate.Start(); }
    this.dtUpdateBase = System.DateTime.Now;
  } // SetUpdateTimer()

  /// <summary>平均算出単位秒数 rAverageSpan の設定.</summary>
  private void SetAverageSpan() {
    // Seconds per unit: second, minute, hour and day. Average 5 with unit index 1 gives 300 s.
    double[] raUnit = { 1, 60, 3600, 24*3600.0 };
    int nUnit = this.cmTimeUnit.SelectedIndex;
    if ( nUnit < 0 ) { nUnit = 0; this.cmTimeUnit.SelectedIndex = nUnit; }
    this.rAverageSpan = (double)this.ndAverage.Value * raUnit[nUnit];
  } // SetAverageSpan()

  /// <summary>データー転送用にモニター部の内容を一括し Clipboard に複写する.</summary>
  /// <param name="bTestOnly"> モニター内容に複写対象項目が行項目あるかどうか確認のみ行う. </param>
  /// <returns>複写対象項目(行）がなかった場合,false を返す.</returns>
  private bool bCopySummary(bool bTestOnly) {
    this.mtLvSummary.WaitOne();
    int cnItem = this.lvSummary.Items.Count;
    // The result is only whether rows exist, even when nothing is copied.
    bool bRet = cnItem != 0;
    if ( !bTestOnly ) {
      System.Text.StringBuilder osbSummary = new System.Text.StringBuilder();
      osbSummary.Append(this.laUpdate.Text).Append(":").Append(((float)this.ndUpdate.Value).ToString()).Append(
        this.laUpdateUnit.Text).Append("\t").Append(
        this.laAverage.Text).Append(':').Append(this.ndAverage.Value.ToString("#,0")).Append(this.cmTimeUnit.Text).Append("\t").Append(
        this.laDelta.Text).Append(':').Append(ndDelta.Value).Append(this.laDeltaUnit.Text).Append("\r\n監視開始:").Append(
        this.dtWatchStart.ToString("yyyy/MM/dd HH:mm:ss")).Append("\t").Append(
        this.laElapse.Text).Append("\r\n");
      if ( this.bSuspended ) { osbSummary.Append(this.lvSummary.Groups[0].Header).Append("\r\n"); }
      int cnCol = this.lvSummary.Columns.Count;
      int[] naCol = new int[cnCol];     // 表示位置の列
      // naCol maps display position to column index, so the copy follows the on-screen column
      // order. If column 2 is dragged to the front, naCol[0] is 2.
      foreach ( ColumnHeader oCol in this.lvSummary.Columns ) { naCol[oCol.DisplayIndex] = oCol.Index; }
      for ( int nCol = 0 ; nCol < cnCol ; nCol++ ) {
        if ( nCol != 0 ) { osbSummary.Append('\t'); }
        osbSummary.Append(this.lvSummary.Columns[naCol[nCol]].Text);
      }
      osbSummary.Append("\r\n");
      for ( int i1 = 0 ; i1 < cnItem ; i1++ ) {
        osbSummary.Append(this.lvSummary.Items[i1].SubItems[naCol[0]].Text);
        for ( int nCol = 1 ; nCol < cnCol ; nCol++ ) {
          osbSummary.Append('\t').Append(this.lvSummary.Items[i1].SubItems[naCol[nCol]].Text);
        }
        osbSummary.Append("\r\n");
      }
      // A clipboard failure is reported only when nReportLevel is non-zero. The exception is
      // caught, so the mutex is still released below.
      try {
        Clipboard.SetText(osbSummary.ToString());
      } catch ( System.Exception e ) {
        if ( this.nReportLevel != 0 )
        { this.ProgramError("bCopySummary() Clipboard.SetText(): " + e.Message); }
      }
    }
    this.mtLvSummary.ReleaseMutex();
    return bRet;
  } // bCopySummary()
} // frWatchFile()

partial class frWatchFile {

  /// <summary>
  /// Read when the window handle is created. It records bBtCloseDisabled, and for the Disable
  /// setting the class gets CS_NOCLOSE.
  /// </summary>
  protected override System.Windows.Forms.CreateParams CreateParams {
    [System.Security.Permissions.SecurityPermission(
      System.Security.Permissions.SecurityAction.Demand,Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
    get {
      CreateParams cp = base.CreateParams;
      this.bBtCloseDisabled = this.eBtClose == frWatchFile.EBtClose.Disable;
      if ( this.bBtCloseDisabled ) { cp.ClassStyle |= 0x0200; } //0x200=CS_NOCLOSE
      return cp;
    }
  }

  private bool bPlaySound {
    get { return this.bPlaySound_; }
    // Switching on with the timer enabled starts tmPlaySound for nPlaySoundTimer seconds. It swaps
    // the general tooltip for one giving when the notice clears; switching off stops the timer.
    set {
      if ( !value ) { this.tmPlaySound.Stop(); }
      string sTimeOut = null;
      string sToolPlaySound = "右クリックで専用メニューを表示します。";
      if ( value && this.bPlaySoundTimer ) {
        this.tmPlaySound.Interval = this.nPlaySoundTimer * cnMsecPerSec;
        this.tmPlaySound.Start();
        sToolPlaySound = null;
        sTimeOut = string.Format("{0}で ({1:HH:mm:ss} に)\r\n通知済みを解除予定。",
          sLucidTime(nPlaySoundTimer), System.DateTime.Now.AddSeconds(nPlaySoundTimer) );
      }
      this.ttGeneral.SetToolTip(this.cxPlaySound, sToolPlaySound);
      this.ttInfo.SetToolTip(this.cxPlaySound, sTimeOut);
      this.bPlaySound_ = value;
    }
  }

  private bool bRegexCase {
    // True means case-sensitive, that is IgnoreCase is clear.
    get { return ( this.eRegexOpt & RegexOptions.IgnoreCase ) == 0; }
    set { this.eRegexOpt = value ? this.eRegexOpt & ~RegexOptions.IgnoreCase : this.eRegexOpt | RegexOptions.IgnoreCase; }
  }

  private bool bRegexCompile {
    get { return ( this.eRegexOpt & RegexOptions.Compiled ) != 0; }
    set { this.eRegexOpt = value ? this.eRegexOpt | RegexOptions.Compiled : this.eRegexOpt & ~RegexOptions.Compiled; }
  }

  /// <summary>Gets or sets view adjust mode of Column and Line.</summary>
  private frWatchFile.EViewAdjust eViewAdjust {
    get { return this.eViewAdjust_; }
    set {
      // The two cached flags are the Column and Line bits of the value.
      this.eViewAdjust_ = value;
      this.bViewAdjCol = ( value & frWatchFile.EViewAdjust.Column ) != 0;
      this.bViewAdjLine = ( value & frWatchFile.EViewAdjust.Line ) != 0;
    }
  }

  /// ログ位置合わせ形式
  private frWatchFile.EJustify eLogJustify {
    get { return this.eLogJustify_; }
    set {
      this.bLogJustify = ( value & frWatchFile.EJustify.On ) != 0;
      // Other stays set while On is clear (the menu keeps it), and counts only while justifying.
      this.bLogJustOther = this.bLogJustify && ( value & frWatchFile.EJustify.Other ) != 0;
      this.eLogJustify_ = value;
    }
  } // eLogJustify

  /// 項目位置合わせ書式
  private frWatchFile.ESeparate eLogSeparate {
    get { return this.eLogSeparate_; }
    set {
      this.eLogSeparate_ = value;
      this.bSepNone = ( value & frWatchFile.ESeparate.LocMask ) == 0;
      this.bSepLeft = ( value & frWatchFile.ESeparate.Left ) != 0;
      this.bSepMiddle = ( value & frWatchFile.ESeparate.Middle ) != 0;
      this.bSepBar = ( value & frWatchFile.ESeparate.Bar ) != 0;
      this.bSepBlkTime = ( value & frWatchFile.ESeparate.BlkTime ) != 0;
      this.bSepBlkNumber = ( value & frWatchFile.ESeparate.BlkNumber ) != 0;
      this.bSepSpcTime = ( value & frWatchFile.ESeparate.SpcTime ) != 0;
      // bSepNoItem reads the property back, so eLogSeparate_ must already hold the new value, as
      // set above.
      this.bSepNoItem = ( this.eLogSeparate & ( frWatchFile.ESeparate.BlkTime | frWatchFile.ESeparate.BlkNumber
        | frWatchFile.ESeparate.SpcTime ) ) == 0;
      this.bSepRigTime = ( value & frWatchFile.ESeparate.RigorTime ) != 0;
      this.bSepItemName = ( value & frWatchFile.ESeparate.ItemName ) != 0;
      this.bSepFile = ( value & frWatchFile.ESeparate.File ) != 0;
      this.bSepImediate = ( value & frWatchFile.ESeparate.Imediate ) != 0;
    }
  } // eLogSeparate

  private bool bLogStateClick {
    get { return this.bLogStateClick_; }
    set {
      // The laWatch tooltip is shown only while click logging is on; null removes it.
      string sLogCountCaption = value ?
      "クリックで現在値を記録・表示します。\r\n(ここ)： 記録バッファー使用状況\r\nパス： 属性等の対象限定除外数\r\n対象： 対象抽出状況"
      : null;
      this.ttGeneral.SetToolTip(this.laWatch, sLogCountCaption);
      this.bLogStateClick_ = value;
    }
  }

} // partial frWatchFile
}
