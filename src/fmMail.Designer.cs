namespace WatchFile {
    internal partial class fmMail {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.laTo = new System.Windows.Forms.Label();
            this.ctMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.btCancel = new System.Windows.Forms.Button();
            this.btOk = new System.Windows.Forms.Button();
            this.tbSubject = new System.Windows.Forms.TextBox();
            this.tbTo = new System.Windows.Forms.TextBox();
            this.laSubject = new System.Windows.Forms.Label();
            this.ttTooltip = new System.Windows.Forms.ToolTip(this.components);
            this.laMsg = new System.Windows.Forms.Label();
            this.rtBody = new System.Windows.Forms.RichTextBox();
            this.tbFrom = new System.Windows.Forms.TextBox();
            this.laFrom = new System.Windows.Forms.Label();
            this.tbReplyTo = new System.Windows.Forms.TextBox();
            this.laReplyTo = new System.Windows.Forms.Label();
            this.tbBodyBorder = new System.Windows.Forms.TextBox();
            this.laInfo = new System.Windows.Forms.Label();
            this.rtHeader = new System.Windows.Forms.RichTextBox();
            this.rtSize = new System.Windows.Forms.RichTextBox();
            this.tbAttach = new System.Windows.Forms.TextBox();
            this.laAttach = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // laTo
            // 
            this.laTo.ContextMenuStrip = this.ctMenu;
            this.laTo.Location = new System.Drawing.Point(3, 82);
            this.laTo.Margin = new System.Windows.Forms.Padding(0);
            this.laTo.Name = "laTo";
            this.laTo.Size = new System.Drawing.Size(43, 15);
            this.laTo.TabIndex = 6;
            this.laTo.Text = "宛先";
            this.laTo.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // ctMenu
            // 
            this.ctMenu.Name = "ctMenu";
            this.ctMenu.ShowImageMargin = false;
            this.ctMenu.Size = new System.Drawing.Size(36, 4);
            this.ctMenu.Opening += new System.ComponentModel.CancelEventHandler(this.ctMenu_Opening);
            // 
            // btCancel
            // 
            this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btCancel.ContextMenuStrip = this.ctMenu;
            this.btCancel.Location = new System.Drawing.Point(261, 209);
            this.btCancel.Margin = new System.Windows.Forms.Padding(5);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(70, 23);
            this.btCancel.TabIndex = 14;
            this.btCancel.Text = "キャンセル";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            this.btCancel.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.fmMail_PreviewKeyDown);
            // 
            // btOk
            // 
            this.btOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btOk.ContextMenuStrip = this.ctMenu;
            this.btOk.Location = new System.Drawing.Point(178, 209);
            this.btOk.Margin = new System.Windows.Forms.Padding(5);
            this.btOk.Name = "btOk";
            this.btOk.Size = new System.Drawing.Size(70, 23);
            this.btOk.TabIndex = 13;
            this.btOk.Text = "OK";
            this.btOk.UseVisualStyleBackColor = true;
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            this.btOk.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.fmMail_PreviewKeyDown);
            // 
            // tbSubject
            // 
            this.tbSubject.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbSubject.ContextMenuStrip = this.ctMenu;
            this.tbSubject.Location = new System.Drawing.Point(47, 105);
            this.tbSubject.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.tbSubject.MaxLength = 10000;
            this.tbSubject.Name = "tbSubject";
            this.tbSubject.Size = new System.Drawing.Size(285, 23);
            this.tbSubject.TabIndex = 9;
            this.tbSubject.WordWrap = false;
            this.tbSubject.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.fmMail_PreviewKeyDown);
            // 
            // tbTo
            // 
            this.tbTo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbTo.ContextMenuStrip = this.ctMenu;
            this.tbTo.Location = new System.Drawing.Point(47, 79);
            this.tbTo.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.tbTo.MaxLength = 10000;
            this.tbTo.Name = "tbTo";
            this.tbTo.Size = new System.Drawing.Size(285, 23);
            this.tbTo.TabIndex = 7;
            this.tbTo.WordWrap = false;
            this.tbTo.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.fmMail_PreviewKeyDown);
            // 
            // laSubject
            // 
            this.laSubject.ContextMenuStrip = this.ctMenu;
            this.laSubject.Location = new System.Drawing.Point(3, 108);
            this.laSubject.Margin = new System.Windows.Forms.Padding(0);
            this.laSubject.Name = "laSubject";
            this.laSubject.Size = new System.Drawing.Size(43, 15);
            this.laSubject.TabIndex = 8;
            this.laSubject.Text = "件名";
            this.laSubject.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // ttTooltip
            // 
            this.ttTooltip.AutoPopDelay = 10000;
            this.ttTooltip.InitialDelay = 500;
            this.ttTooltip.ReshowDelay = 100;
            this.ttTooltip.ShowAlways = true;
            // 
            // laMsg
            // 
            this.laMsg.AutoSize = true;
            this.laMsg.ContextMenuStrip = this.ctMenu;
            this.laMsg.Location = new System.Drawing.Point(5, 5);
            this.laMsg.Name = "laMsg";
            this.laMsg.Size = new System.Drawing.Size(40, 15);
            this.laMsg.TabIndex = 0;
            this.laMsg.Text = "laMsg";
            this.laMsg.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // rtBody
            // 
            this.rtBody.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.rtBody.BackColor = System.Drawing.SystemColors.Window;
            this.rtBody.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtBody.ContextMenuStrip = this.ctMenu;
            this.rtBody.HideSelection = false;
            this.rtBody.Location = new System.Drawing.Point(7, 158);
            this.rtBody.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.rtBody.Name = "rtBody";
            this.rtBody.Size = new System.Drawing.Size(324, 46);
            this.rtBody.TabIndex = 11;
            this.rtBody.Text = "rtBody";
            this.rtBody.WordWrap = false;
            this.rtBody.SizeChanged += new System.EventHandler(this.rtBody_SizeChanged);
            this.rtBody.DoubleClick += new System.EventHandler(this.rtBody_DoubleClick);
            this.rtBody.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.fmMail_PreviewKeyDown);
            // 
            // tbFrom
            // 
            this.tbFrom.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbFrom.ContextMenuStrip = this.ctMenu;
            this.tbFrom.Location = new System.Drawing.Point(47, 27);
            this.tbFrom.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.tbFrom.MaxLength = 10000;
            this.tbFrom.Multiline = true;
            this.tbFrom.Name = "tbFrom";
            this.tbFrom.Size = new System.Drawing.Size(285, 23);
            this.tbFrom.TabIndex = 3;
            this.tbFrom.WordWrap = false;
            this.tbFrom.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.fmMail_PreviewKeyDown);
            // 
            // laFrom
            // 
            this.laFrom.ContextMenuStrip = this.ctMenu;
            this.laFrom.Location = new System.Drawing.Point(3, 30);
            this.laFrom.Margin = new System.Windows.Forms.Padding(0);
            this.laFrom.Name = "laFrom";
            this.laFrom.Size = new System.Drawing.Size(43, 15);
            this.laFrom.TabIndex = 1;
            this.laFrom.Text = "差出人";
            this.laFrom.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // tbReplyTo
            // 
            this.tbReplyTo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbReplyTo.ContextMenuStrip = this.ctMenu;
            this.tbReplyTo.Location = new System.Drawing.Point(47, 53);
            this.tbReplyTo.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.tbReplyTo.MaxLength = 10000;
            this.tbReplyTo.Name = "tbReplyTo";
            this.tbReplyTo.Size = new System.Drawing.Size(285, 23);
            this.tbReplyTo.TabIndex = 5;
            this.tbReplyTo.WordWrap = false;
            this.tbReplyTo.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.fmMail_PreviewKeyDown);
            // 
            // laReplyTo
            // 
            this.laReplyTo.ContextMenuStrip = this.ctMenu;
            this.laReplyTo.Location = new System.Drawing.Point(3, 56);
            this.laReplyTo.Margin = new System.Windows.Forms.Padding(0);
            this.laReplyTo.Name = "laReplyTo";
            this.laReplyTo.Size = new System.Drawing.Size(43, 15);
            this.laReplyTo.TabIndex = 4;
            this.laReplyTo.Text = "返信先";
            this.laReplyTo.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // tbBodyBorder
            // 
            this.tbBodyBorder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbBodyBorder.Location = new System.Drawing.Point(6, 157);
            this.tbBodyBorder.Multiline = true;
            this.tbBodyBorder.Name = "tbBodyBorder";
            this.tbBodyBorder.Size = new System.Drawing.Size(326, 48);
            this.tbBodyBorder.TabIndex = 14;
            this.tbBodyBorder.TabStop = false;
            this.tbBodyBorder.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.fmMail_PreviewKeyDown);
            // 
            // laInfo
            // 
            this.laInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.laInfo.AutoSize = true;
            this.laInfo.Location = new System.Drawing.Point(3, 208);
            this.laInfo.Name = "laInfo";
            this.laInfo.Size = new System.Drawing.Size(40, 15);
            this.laInfo.TabIndex = 12;
            this.laInfo.Text = "laInfo";
            // 
            // rtHeader
            // 
            this.rtHeader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.rtHeader.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtHeader.ContextMenuStrip = this.ctMenu;
            this.rtHeader.HideSelection = false;
            this.rtHeader.Location = new System.Drawing.Point(48, 28);
            this.rtHeader.Name = "rtHeader";
            this.rtHeader.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.rtHeader.Size = new System.Drawing.Size(100, 19);
            this.rtHeader.TabIndex = 2;
            this.rtHeader.Text = "rtHeader";
            this.rtHeader.WordWrap = false;
            this.rtHeader.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.fmMail_PreviewKeyDown);
            // 
            // rtSize
            // 
            this.rtSize.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtSize.Location = new System.Drawing.Point(309, 3);
            this.rtSize.Name = "rtSize";
            this.rtSize.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.rtSize.Size = new System.Drawing.Size(22, 24);
            this.rtSize.TabIndex = 15;
            this.rtSize.Text = "A\nB";
            this.rtSize.Visible = false;
            // 
            // tbAttach
            // 
            this.tbAttach.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbAttach.ContextMenuStrip = this.ctMenu;
            this.tbAttach.Location = new System.Drawing.Point(47, 131);
            this.tbAttach.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.tbAttach.MaxLength = 10000;
            this.tbAttach.Name = "tbAttach";
            this.tbAttach.Size = new System.Drawing.Size(285, 23);
            this.tbAttach.TabIndex = 17;
            this.tbAttach.WordWrap = false;
            // 
            // laAttach
            // 
            this.laAttach.ContextMenuStrip = this.ctMenu;
            this.laAttach.Location = new System.Drawing.Point(3, 134);
            this.laAttach.Margin = new System.Windows.Forms.Padding(0);
            this.laAttach.Name = "laAttach";
            this.laAttach.Size = new System.Drawing.Size(43, 15);
            this.laAttach.TabIndex = 16;
            this.laAttach.Text = "添付";
            this.laAttach.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // fmMail
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(337, 235);
            this.ContextMenuStrip = this.ctMenu;
            this.Controls.Add(this.tbAttach);
            this.Controls.Add(this.laAttach);
            this.Controls.Add(this.rtSize);
            this.Controls.Add(this.rtHeader);
            this.Controls.Add(this.tbReplyTo);
            this.Controls.Add(this.laReplyTo);
            this.Controls.Add(this.laFrom);
            this.Controls.Add(this.laTo);
            this.Controls.Add(this.tbSubject);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.laSubject);
            this.Controls.Add(this.btOk);
            this.Controls.Add(this.tbTo);
            this.Controls.Add(this.rtBody);
            this.Controls.Add(this.tbBodyBorder);
            this.Controls.Add(this.laMsg);
            this.Controls.Add(this.laInfo);
            this.Controls.Add(this.tbFrom);
            this.Font = new System.Drawing.Font("Meiryo UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.KeyPreview = true;
            this.Name = "fmMail";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.fmMail_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.fmMail_FormClosed);
            this.Load += new System.EventHandler(this.fmMail_Load);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.frMail_MouseUp);
            this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.fmMail_PreviewKeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btOk;
        internal System.Windows.Forms.Label laTo;
        internal System.Windows.Forms.TextBox tbSubject;
        internal System.Windows.Forms.Label laSubject;
        internal System.Windows.Forms.TextBox tbTo;
        private System.Windows.Forms.ToolTip ttTooltip;
        internal System.Windows.Forms.Label laMsg;
        internal System.Windows.Forms.ContextMenuStrip ctMenu;
        internal System.Windows.Forms.TextBox tbFrom;
        internal System.Windows.Forms.Label laFrom;
        internal System.Windows.Forms.TextBox tbReplyTo;
        internal System.Windows.Forms.Label laReplyTo;
        private System.Windows.Forms.TextBox tbBodyBorder;
        internal System.Windows.Forms.RichTextBox rtBody;
        private System.Windows.Forms.Label laInfo;
        internal System.Windows.Forms.RichTextBox rtHeader;
        private System.Windows.Forms.RichTextBox rtSize;
        internal System.Windows.Forms.TextBox tbAttach;
        internal System.Windows.Forms.Label laAttach;
    }
}
