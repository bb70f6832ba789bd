/*
 * Shows a mail's header fields and body in one form, either as a modal dialog whose OK button
 * writes the edited text back into the caller's CMail, or as a modeless window that hides itself
 * when the user closes it. MakeShow lays the controls out from top to bottom with a running nTop
 * and picks one of three layouts: a compact read-only header in rtHeader, a single input box in
 * tbFrom, or one label and text box row for each non-null field. It then sizes the body and sets
 * MinimumSize. The spacings measured in the constructor drive all of this layout. bShow tells the
 * modal and modeless cases apart; closing goes through MailClosing or hides the form, and
 * ResetForm restores the tooltips, ReadOnly and button state when bResetAtClose is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace WatchFile {
    internal partial class fmMail : Form {

        //#############################################################################
        #region フォームの変数、初期処理
        /// <summary>
        /// テキストボックス等の背景色。<br/>
        /// フォームの ReadOnly が ture の時の色。<br/>
        /// </summary>
        internal Color oColorReadOnly = Color.Lavender;

        /// <summary>
        /// テキストボックス等の背景色。<br/>
        /// フォームの ReadOnly が false の時の色。<br/>
        /// </summary>
        internal Color oColorNormal = Color.FromKnownColor(KnownColor.Window);

        /// <summary>
        /// When true, SelectControl selects the whole text of the input control; otherwise the
        /// caret goes to the start with nothing selected.
        /// </summary>
        internal bool bSelectText;

        /// <summary>
        /// Content for the form: a null field hides its row (and sBody null hides the body), and on
        /// OK a null field is left null rather than filled from its hidden box.
        /// </summary>
        [Serializable]
        internal class CMail {
            internal string sFrom;
            internal string sReplyTo;
            internal string sTo;
            internal string sSubject;
            internal string sAttach;
            internal string sBody;

            /// <summary>
            /// Shown in laInfo; null or empty also removes the info strip's height from
            /// nOtherHeigth.
            /// </summary>
            internal string sInfo;
        }

        /// <summary>
        /// Called from FormClosing with the current DialogResult; if the handler sets eArgs.Cancel,
        /// DialogResult is put back to Cancel.
        /// </summary>
        internal delegate void dlgClosing(FormClosingEventArgs eArgs, DialogResult eRes);

        internal dlgClosing MailClosing;

        /// <summary>
        /// True only while the form is shown modelessly through Show; it turns off the OK
        /// write-back and turns a user close into a hide.
        /// </summary>
        internal bool bShow;
        /// <summary>
        /// When true, a modeless form really closes instead of hiding.
        /// </summary>
        internal bool bCloseForm;
        internal bool bResetAtClose = true;
        internal DlgCtMenuOpening CtMenuOpening;
        /// <summary>
        /// Takes effect only together with ReadOnly; see bSimpleHeaderShow in MakeShow.
        /// </summary>
        internal bool bSimpleHeader;
        /// <summary>
        /// In the compact header, values are listed without their titles and no placeholder line is
        /// added when all of them are null.
        /// </summary>
        internal bool bOtherUse;
        /// <summary>
        /// Single-field mode: only tbFrom is edited, and the form gets a fixed dialog border.
        /// </summary>
        internal bool bInputString;

        /// <summary>
        /// Measured once from the designer layout: with those values nSp = 105 - (79 + 23) = 3,
        /// nLabelSp = 30 - 27 = 3 and nButtonSp = 235 - (209 + 23) = 3.
        /// </summary>
        int nSp, nLabelSp, nButtonSp;

        /// <summary>
        /// フォームの ReadOnly と背景色を切り替えるコントロールたち。
        /// </summary>
        Control[] oaTextBox;

        /// <summary>
        /// SimpleHeader 表示時に隠すコントロール
        /// </summary>
        Control[] oaSimpleHeader;

        /// <summary>
        /// InputString 時に隠すコントロールたち
        /// </summary>
        Control[] oaInputSingle;

        /// <summary>
        /// Invoked when F1 reaches any control wired to fmMail_PreviewKeyDown.
        /// </summary>
        internal DlgHelp oDlgHelp;

        /// <summary>
        /// The outer width right after InitializeComponent, used as the floor for MinimumSize's
        /// width.
        /// </summary>
        int nMinimumWidth;

        internal fmMail(frWatchFile oFr) {
            InitializeComponent();
            oFrWatchFile = oFr;
            // rtHeader sits one pixel inside tbFrom, which serves as its frame, so it must be
            // drawn above it.
            rtHeader.BringToFront();

            // Kept so that ButtonVisible can restore the Cancel caption after switching it to
            // "閉じる".
            this.sBtCancel = this.btCancel.Text;
            oaTextBox = new Control[] { rtHeader, tbFrom, tbReplyTo, tbTo, tbAttach, tbSubject, rtBody };
            oaSimpleHeader = new Control[] { laFrom, laReplyTo, tbReplyTo, laTo, tbTo, laAttach, tbAttach, laSubject, tbSubject };
            oaInputSingle = new Control[] { laFrom, laReplyTo, tbReplyTo, laTo, tbTo, laAttach, tbAttach, laSubject, tbSubject, tbBodyBorder, rtBody };
            nMinimumWidth = Width;

            nSp = tbSubject.Top - tbTo.Bottom;
            nLabelSp = laFrom.Top - tbFrom.Top;
            nButtonSp = ClientSize.Height - btOk.Bottom;

            // A close by any path other than OK reports Cancel.
            DialogResult = DialogResult.Cancel;
        }

        string sBtCancel;

        /// <summary>
        /// The CMail given to ShowDialog; btOk_Click edits it in place, so the caller sees the
        /// result in its own object.
        /// </summary>
        CMail oMailResult;

        internal void MakeShow(string sTitle, string sMsg, CMail oMail) {
            bool bVisiblebody = oMail.sBody != null;
            int nTop;

            // The measurements below need real control sizes, so a form whose client area is still
            // empty is shown once first.
            if (ClientSize.Width == 0) Show(); // 初期化を実行させる

            if (WindowState == FormWindowState.Minimized) WindowState = FormWindowState.Normal;
            if (sTitle != null) Text = sTitle;
            if (sMsg != null) laMsg.Text = sMsg;
            laInfo.Text = oMail.sInfo;

            // 表示位置
            nTop = laMsg.Bottom + laMsg.Top;
            tbFrom.Top = nTop;

            bool bSimpleHeaderShow = bSimpleHeader && ReadOnly;
            rtHeader.Visible = bSimpleHeaderShow;
            tbFrom.Multiline = bSimpleHeaderShow;
            tbFrom.TabStop = !bSimpleHeaderShow;
            // tbFrom becomes a multiline frame as wide as the body, with rtHeader inset one pixel
            // so that tbFrom's border surrounds it.
            if (bSimpleHeaderShow) {
                tbFrom.Text = null;
                tbFrom.Left = tbBodyBorder.Left;
                tbFrom.Width = tbBodyBorder.Width;
                rtHeader.Location = new Point(tbFrom.Left + 1, tbFrom.Top + 1);
                List<string> ls = new List<string>();
                SimpleHeader(ls, "差出人: ", oMail.sFrom);
                SimpleHeader(ls, "返信先: ", oMail.sReplyTo);
                SimpleHeader(ls, "送信先: ", oMail.sTo);
                SimpleHeader(ls, "件名: ", oMail.sSubject);
                SimpleHeader(ls, "添付: ", oMail.sAttach);
                if (!bOtherUse && ls.Count == 0) {
                    ls.Add("（表示するヘッダー情報はありません）");
                }
                bool bHeader = ls.Count > 0;
                rtHeader.Visible = bHeader;
                tbFrom.Visible = bHeader;
                if (bHeader) {
                    // One line height per header line; with a 15-pixel line and three lines,
                    // rtHeader is 45 high and tbFrom is 47.
                    rtHeader.Height = nRichTextBoxLineHeght(rtHeader) * ls.Count;
                    rtHeader.Width = tbFrom.Width - 2;
                    tbFrom.Height = rtHeader.Height + 2;
                    rtHeader.SelectionStart = 0;
                    rtHeader.Text = string.Join("\r\n", ls.ToArray());
                    nTop = tbFrom.Bottom + nSp;
                }
                foreach (Control oCt in oaSimpleHeader) {
                    oCt.Hide();
                }
            }
            else if (bInputString) {
                // tbFrom becomes the single input box; it is multiline in the designer, so its
                // height is copied from an ordinary box.
                tbFrom.Left = tbBodyBorder.Left;
                tbFrom.Width = tbBodyBorder.Width;
                tbFrom.Height = tbReplyTo.Height;
                tbFrom.Visible = true;
                foreach (Control oCt in oaInputSingle) {
                    oCt.Hide();
                }
                tbFrom.Text = oMail.sFrom;
                // The form is shrunk to end just under the single input box, plus the button/info
                // strip; the minimum size left by an earlier use would stop it shrinking.
                MinimumSize = Size.Empty;
                ClientSize = new Size(ClientSize.Width, tbFrom.Bottom + nButtonSp + nOtherHeigth());
            }
            else {
                // Restores tbFrom's normal row geometry, because an earlier compact or
                // single-input layout may have moved or resized it.
                tbFrom.Size = tbReplyTo.Size;
                tbFrom.Left = tbReplyTo.Left;
                // Each call places only non-null rows, one under another, moving nTop past each
                // placed row.
                SetLabelAndTextBox(oMail.sFrom, laFrom, tbFrom, ref nTop);
                SetLabelAndTextBox(oMail.sReplyTo, laReplyTo, tbReplyTo, ref nTop);
                SetLabelAndTextBox(oMail.sTo, laTo, tbTo, ref nTop);
                SetLabelAndTextBox(oMail.sSubject, laSubject, tbSubject, ref nTop);
                SetLabelAndTextBox(oMail.sAttach, laAttach, tbAttach, ref nTop);
            }
            FormBorderStyle = (!bSimpleHeaderShow && bInputString) ? FormBorderStyle.FixedDialog : FormBorderStyle.Sizable;
            bool bInfo = oMail.sInfo != null && oMail.sInfo != "";

            // One line of body text: the smallest body height allowed, and half the height at
            // which the horizontal scroll bar appears.
            nRtBodyHeightMin = nRichTextBoxLineHeght(rtBody);

            if (bVisiblebody) {
                // body
                tbBodyBorder.Top = nTop;

                // Room left for the body after the button and info strip and the 2 border pixels;
                // for example 235 - 157 - 3 - 26 - 2 = 47.
                int i = ClientSize.Height - tbBodyBorder.Top - nButtonSp - nOtherHeigth() - 2;
                // If even one line does not fit, the form grows by the shortfall.
                if (i < nRtBodyHeightMin) {
                    Height += nRtBodyHeightMin - i;
                    i = nRtBodyHeightMin;
                }

                tbBodyBorder.Height = i + 2;
                rtBody.Top = tbBodyBorder.Top + 1;
                rtBody.Height = i;
                // The horizontal scroll bar appears only when the body is taller than two lines.
                rtBody.ScrollBars = i > nRtBodyHeightMin * 2 ? RichTextBoxScrollBars.Both : RichTextBoxScrollBars.Vertical;
                rtBody.SelectionStart = 0;
                rtBody.Text = oMail.sBody;

                nTop = tbBodyBorder.Bottom + nSp;
            }
            tbBodyBorder.Visible = bVisiblebody;
            rtBody.Visible = bVisiblebody;

            if (bInfo) {
                laInfo.Top = nTop;
            }

            // nTop - nSp is the bottom of the last content; adding the bottom gap and strip gives
            // the client height needed, and adding Height minus ClientSize.Height turns it into an
            // outer height that includes the borders.
            int nHeight2 = nTop - nSp + nButtonSp + nOtherHeigth() + Height;
            int nHeight = nHeight2 - ClientSize.Height;
            // The width needed for laMsg plus a gap, converted to an outer width in the same way,
            // but never below nMinimumWidth.
            int nWidth2 = laMsg.Right + nSp + Width;
            int nWidth = Math.Max(nWidth2 - ClientSize.Width, nMinimumWidth);

            if (bVisiblebody) { // bodyの分、大き目のBodyを確保して最小サイズ減らす
                // tbBodyBorder.Height is i + 2, so this subtracts i - nRtBodyHeightMin; for i = 47
                // and a 15-pixel line the minimum drops by 32, so the body can shrink to one line.
                nHeight -= (tbBodyBorder.Height - nRtBodyHeightMin) - 2;
            }
            this.MinimumSize = new Size(nWidth, nHeight);
        }

        int nRtBodyHeightMin;

        /// <summary>
        /// Height of the strip under the content: the larger of the info block and the button
        /// block, but at least nSp; with 23-pixel buttons and a 15-pixel label, 26 wins over 18.
        /// </summary>
        int nOtherHeigth() {
            int nH1 = laInfo.Text != null && laInfo.Text != "" ? laInfo.Height + nButtonSp : 0;
            int nH2 = ButtonVisible != CheckState.Unchecked ? btOk.Height + nButtonSp : 0;
            return Math.Max(Math.Max(nH1, nH2), nSp);
        }

        /// <summary>
        /// Null values add no line; otherwise the value is added, with its title unless bOtherUse
        /// is set.
        /// </summary>
        void SimpleHeader(List<string> ls, string sTitle, string sValue) {
            if (sValue == null) return;
            if (bOtherUse) {
                ls.Add(sValue);
            } else {
                ls.Add(sTitle + sValue);
            }
        }

        /// <summary>
        /// フォームを表示し、ダイアログボックスとして固定にする。表示するためのデータは与えない。<br/>
        /// このConrols.Mailで動作させるなら、外部でMakeMailを実施する必要がある。
        /// </summary>
        internal new DialogResult ShowDialog() {
            // With a null CMail, MakeShow is skipped and OK writes nothing back, so the caller
            // must fill the controls beforehand.
            return ShowDialog(null, null, null, (CMail)null);
        }

        /// <summary>
        /// フォームを表示し、ダイアログボックスとして固定にする。表示するためのデータは与えない。<br/>
        /// このConrols.Mailで動作させるなら、外部でMakeMailを実施する必要がある。
        /// </summary>
        internal new DialogResult ShowDialog(IWin32Window oOwner) {
            return ShowDialog(oOwner, null, null, (CMail)null);
        }

        /// <summary>
        /// oMail is dereferenced without a check. An empty To/Bcc string becomes null, so the To
        /// row is hidden.
        /// </summary>
        internal DialogResult ShowDialog(IWin32Window oOwner, string sTitle, string sMsg, System.Net.Mail.MailMessage oMail) {
            string sTo = sToAndBcc(oMail);
            return ShowDialog(oOwner, sTitle, sMsg, new CMail() {
                sFrom = oMail.From == null ? null : oMail.From.ToString(),
                sReplyTo = sReplyTo(oMail),
                sTo = sTo.Length == 0 ? null : sTo,
                sAttach = sAttachment(oMail),
                sSubject = oMail.Subject,
                sBody = oMail.Body
            });
        }

        /// <summary>
        /// Joins the To addresses with ", " and then appends "; " and the Bcc addresses; To a, b
        /// and Bcc c give "a, b; c", and Bcc only gives "; c".
        /// </summary>
        internal static string sToAndBcc(System.Net.Mail.MailMessage oMail) {
            var sBuild = new StringBuilder();
            foreach (var o in oMail.To) {
                sBuild.Append(o.ToString()).Append(", ");
            }
            if (sBuild.Length != 0) {
                // Drops the trailing ", " left by the loop.
                sBuild.Length -= 2;
            }
            if (oMail.Bcc.Count > 0) {
                sBuild.Append("; ");
                foreach (var o in oMail.Bcc) {
                    sBuild.Append(o.ToString()).Append(", ");
                }
                sBuild.Length -= 2;
            }
            return sBuild.ToString();
        }

        /// <summary>
        /// A form that is still shown modelessly is hidden first, because Form.ShowDialog refuses a
        /// form that is already visible.
        /// </summary>
        internal DialogResult ShowDialog(IWin32Window oOwner, string sTitle, string sMsg, CMail oMail) {
            if (Visible) {
                Hide();
                if (bResetAtClose) ResetForm();
            }
            if (oMail != null) {
                MakeShow(sTitle, sMsg, oMail);
            }
            // Modal use: no taskbar button and no minimize box; bShow false turns on the OK
            // write-back and the reset in FormClosed.
            ShowInTaskbar = false;
            MinimizeBox = false;
            bShow = false;

            oMailResult = oMail; // これで、Cancelは更新しない。
            return base.ShowDialog(oOwner);
        }


        /// <summary>
        /// フォームの中身を設定しない場合の Show。<br/>
        /// MakeMail を実行しないなら、この利用形態と思われる。<br/>
        /// Showにしているのは、「Show」以外では、タスクトレイに到達できない。
        /// </summary>
        /// <param name="oOwner"></param>
        /// <param name="sTitle"></param>
        /// <param name="sMsg"></param>
        internal void Show(IWin32Window oOwner, string sTitle, string sMsg, System.Net.Mail.MailMessage oMail) {
            string sTo = sToAndBcc(oMail);
            Show(oOwner, sTitle, sMsg, new CMail() {
                sFrom = oMail.From == null ? null : oMail.From.ToString(),
                sReplyTo = sReplyTo(oMail),
                sTo = sTo.Length == 0 ? null : sTo,
                sAttach = sAttachment(oMail),
                sSubject = oMail.Subject,
                sBody = oMail.Body
            });
        }
        /// <summary>
        /// oOwner is cast to Form, so it must be a Form or null. bShow is set after base.Show, so
        /// the SelectControl call from Load runs before it.
        /// </summary>
        internal void Show(IWin32Window oOwner, string sTitle, string sMsg, CMail oMail) {
            MakeShow(sTitle, sMsg, oMail);
            ShowInTaskbar = true;
            MinimizeBox = true;
            Owner = (Form)oOwner;
            base.Show();
            bShow = true;
            SelectControl();
        }

        /// <summary>
        /// A null text hides both the label and the box and leaves nTop as it is; otherwise, with
        /// nTop 25, a 23-high box and nSp 3, the label goes to 28 and nTop becomes 51.
        /// </summary>
        void SetLabelAndTextBox(string sText, Label laLabel, TextBox tbTextBox, ref int nTop) {
            bool bVisible = sText != null;
            if (bVisible) {
                laLabel.Top = nTop + nLabelSp;
                tbTextBox.Top = nTop;
                tbTextBox.Text = sText;
                nTop = tbTextBox.Bottom + nSp;
            }
            laLabel.Visible = bVisible;
            tbTextBox.Visible = bVisible;
        }

        internal void SetTooltip(string sTo, string sSubject, string sBody) {
            ttTooltip.SetToolTip(tbTo, sTo);
            ttTooltip.SetToolTip(tbSubject, sSubject);
            ttTooltip.SetToolTip(rtBody, sBody);
        }
        internal void SetTooltipLaMsg(string sTip) {
            ttTooltip.SetToolTip(laMsg, sTip);
        }

        internal bool TooltipActive {
            get {
                return ttTooltip.Active;
            }
            set {
                ttTooltip.Active = value;
            }
        }

        /// <summary>
        /// A read-only form focuses the Cancel button; otherwise it focuses tbFrom in single-input
        /// mode or the body otherwise, selecting its text if bSelectText is set.
        /// </summary>
        void SelectControl() {
            if (rtBody.ReadOnly) {
                btCancel.Focus();
            } else { 
                TextBoxBase oCt = bInputString ? (TextBoxBase)tbFrom : rtBody;
                oCt.Select();
                oCt.Select(0, bSelectText ? oCt.Text.Length : 0);
            }
        }

        private static readonly Size oSize0 = new Size(0, 0);
        private static readonly Point oPoint0 = new Point(0, 0);

        /// <summary>
        /// フォーム表示時のウインドウサイズ上の枠の幅と高さを返す <br/>
        /// </summary>
        /// <remarks>
        /// Minimumの場合は透明化して、正常に戻し、Opacity を戻す<br/>
        /// </remarks>
        static internal void GetBorderWidth(Form oForm, out int iBorderWidth, out int iBorderHeight) {
            if (oForm.FormBorderStyle == FormBorderStyle.None) {
                iBorderWidth = 0;
                iBorderHeight = 0;
                return;
            }
            // フォーム表示直後に Width で取得すると 左右の枠を含んだ幅が取得される

            double dblOpacity = -1;
            FormWindowState iWindowState = oForm.WindowState;
            // A minimized window is restored invisibly at opacity 0 for the measurement, and its
            // state and opacity are put back afterwards.
            if (iWindowState == FormWindowState.Minimized) {
                dblOpacity = oForm.Opacity;
                oForm.Opacity = 0;
                oForm.WindowState = FormWindowState.Normal; // 戻す
            }

            // The client origin in screen coordinates minus the window's Left and Top gives the
            // frame's offsets.
            Point oWinP = oForm.PointToScreen(oPoint0);
            iBorderWidth = oWinP.X - oForm.Left;
            iBorderHeight = oWinP.Y - oForm.Top;

            if (dblOpacity >= 0) {
                oForm.WindowState = iWindowState;
                oForm.Opacity = dblOpacity;
            }
        }

        private void fmMail_Load(object sender, EventArgs e) {
            SelectControl();
        }

        #endregion

        /// <summary>
        /// The getter reads tbTo alone; the setter updates every control in oaTextBox, including
        /// its background colour.
        /// </summary>
        internal bool ReadOnly {
            get {
                return tbTo.ReadOnly;
            }
            set {
                foreach (Control oCt in oaTextBox) {
                    if (oCt is TextBoxBase oTextBox) {
                        oTextBox.ReadOnly = value;
                    }
                    oCt.BackColor = value ? oColorReadOnly : oColorNormal;
                }
            }
        }


        private void btOk_Click(object sender, EventArgs e) {
            // Write-back only happens for a modal dialog. A field that was null was hidden, so it
            // stays null. sAttach is never written back, and nothing is from the compact read-only
            // header, which fills no text box.
            if (!bShow && oMailResult != null && !(bSimpleHeader && ReadOnly)) {
                if (oMailResult.sFrom != null) {
                    oMailResult.sFrom = tbFrom.Text;
                }
                if (oMailResult.sReplyTo != null) {
                    oMailResult.sReplyTo = tbReplyTo.Text;
                }
                if (oMailResult.sTo != null) {
                    oMailResult.sTo = tbTo.Text;
                }
                if (oMailResult.sSubject != null) {
                    oMailResult.sSubject = tbSubject.Text;
                }
                if (oMailResult.sBody != null) {
                    oMailResult.sBody = rtBody.Text;
                }
            }
            // Set after the write-back: under Mono setting it closes a modal dialog at once, and
            // MailClosing reads the text written back above.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Does not set DialogResult, so the value already held (Cancel from the constructor unless
        /// changed) is reported; a modeless form is hidden by FormClosing.
        /// </summary>
        private void btCancel_Click(object sender, EventArgs e) {
            Close();
        }


        /// <summary>
        /// Checked shows both buttons with the saved caption, Indeterminate shows only Cancel
        /// captioned "閉じる", and Unchecked hides both. nOtherHeigth then drops the button height.
        /// </summary>
        internal CheckState ButtonVisible {
            get {
                return ButtonVisible_;
            }
            set {
                ButtonVisible_ = value;

                bool bOk = false, bCan = false;
                string sCancel = null;
                switch (value) {
                    case CheckState.Checked:
                    bCan = bOk = true;
                    sCancel = sBtCancel;
                    break;

                    case CheckState.Indeterminate:
                    bCan = true;
                    sCancel = "閉じる";
                    break;
                }
                btOk.Visible = bOk;
                btCancel.Visible = bCan;
                if (sCancel != null) {
                    btCancel.Text = sCancel;
                }
            }
        }

        CheckState ButtonVisible_ = CheckState.Checked;

        /// <summary>
        /// MailClosing, when set, takes over closing completely. Otherwise a modeless form without
        /// bCloseForm hides and resets on a user close instead of being destroyed.
        /// </summary>
        private void fmMail_FormClosing(object sender, FormClosingEventArgs e) {
            if (MailClosing != null) {
                MailClosing(e, DialogResult);
                if (e.Cancel) {
                    DialogResult = DialogResult.Cancel;
                }
            } else if (bShow && !bCloseForm) {
                if (e.CloseReason == CloseReason.UserClosing) {
                    Hide();
                    bShow = false;
                    if (bResetAtClose) ResetForm();
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Resets after a modal close only; a modeless form was already reset when it was hidden.
        /// </summary>
        private void fmMail_FormClosed(object sender, FormClosedEventArgs e) {
            if (!bShow && bResetAtClose) {
                ResetForm();
            }
        }

        /// <summary>
        /// Clears the closing handler and the tooltips on the text controls (laMsg's tooltip is
        /// kept), makes them editable again and shows both buttons.
        /// </summary>
        void ResetForm() {
            MailClosing = null;
            foreach (Control oCt in oaTextBox) {
                ttTooltip.SetToolTip(oCt, null);
            }
            ReadOnly = false;
            ButtonVisible = CheckState.Checked;
        }

        internal delegate void DlgCtMenuOpening(object sender, System.ComponentModel.CancelEventArgs e);
        /// <summary>
        /// Lets the owner fill or cancel the shared context menu just before it opens.
        /// </summary>
        private void ctMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
            if (CtMenuOpening != null) {
                CtMenuOpening(sender, e);
            }
        }


        /// <summary>
        /// Double-clicking the body toggles line wrapping.
        /// </summary>
        private void rtBody_DoubleClick(object sender, EventArgs e) {
            rtBody.WordWrap = !rtBody.WordWrap;
        }

        /// <summary>
        /// Applies the same scroll-bar rule as MakeShow when the user resizes the form.
        /// </summary>
        private void rtBody_SizeChanged(object sender, EventArgs e) {
            if (!rtBody.Visible) return;
            rtBody.ScrollBars = rtBody.Height > nRtBodyHeightMin * 2 ? RichTextBoxScrollBars.Both : RichTextBoxScrollBars.Vertical;
        }

        /// <summary>
        /// The hidden rtSize holds two one-character lines; the Y position of the last character is
        /// the top of line two, which is one line height in the given font.
        /// </summary>
        int nRichTextBoxLineHeght(RichTextBox oRt) {
            rtSize.Font = oRt.Font;
            return rtSize.GetPositionFromCharIndex(rtSize.TextLength - 1).Y;
        }

        internal delegate void DlgHelp();

        private void fmMail_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
            if (e.KeyData == Keys.F1 && oDlgHelp != null) {
                oDlgHelp();
            }
        }


        /// <summary>
        /// Builds "N ファイル", then the total size if known, then "。" and the names joined by "、"; one
        /// attachment without a positive size sets the total to -1, and the size is then left out.
        /// </summary>
        private static string sAttachment(System.Net.Mail.MailMessage oMail) {
            int nCount = oMail.Attachments.Count;
            if (nCount <= 0) return null;
            StringBuilder sBuild = new StringBuilder();
            long nSize = 0;
            foreach (System.Net.Mail.Attachment oFile in oMail.Attachments) {
                string s = oFile.Name;
                // Names stop being added once the text reaches 200 characters, and " ..." is added
                // when a name carries it past that length.
                if (sBuild.Length < 200) {
                    sBuild.Append("、").Append(s == null ? "?" : s);
                    if (sBuild.Length > 200) sBuild.Append(" ...");
                }
                if (nSize >= 0) {
                    if (oFile.ContentDisposition.Size > 0) nSize += oFile.ContentDisposition.Size;
                    else nSize = -1;
                }
            }
            // At least one name was appended, so index 0 is the leading "、", which becomes the
            // sentence break after the count.
            sBuild[0] = '。';
            return nCount.ToString("#,0") + " ファイル" + (nSize <= 0 ? null : frWatchFile.sLucidSize(nSize, 1024, 2, "B", "#,0")) + sBuild.ToString();
        }



        //#################################### UnKnown

        frWatchFile oFrWatchFile;


        /// <summary>
        /// A middle-button release opens the shared context menu at the pointer, but only when the
        /// main form enables this; frWatchFile.bMenuMiddle is set before the menu is shown.
        /// </summary>
        internal void frMail_MouseUp(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Middle && oFrWatchFile.bMouseMiddle) {
                frWatchFile.bMenuMiddle = true;
                ctMenu.Show((Control)sender, e.Location);
            }
        }

        /// <summary>
        /// Lists only the bare addresses, unlike From and To, which use MailAddress.ToString;
        /// returns null when there are none.
        /// </summary>
        private string sReplyTo(System.Net.Mail.MailMessage oMail) {
            if (oMail.ReplyToList == null || oMail.ReplyToList.Count == 0) return null;
            var lsAddr = new List<string>();
            foreach (System.Net.Mail.MailAddress o in oMail.ReplyToList) {
                lsAddr.Add(o.Address);
            }
            return string.Join(", ", lsAddr.ToArray());
        }

    }
}
