namespace SinsuiCore.View.Control
{
    partial class ucViewer
    {
        /// <summary>必要なデザイナー変数です。</summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.pnlCanvas = new System.Windows.Forms.Panel();
            this.pictureMap = new System.Windows.Forms.PictureBox();
            this.pnlMapInfo = new System.Windows.Forms.Panel();
            this.txtMapInfo = new System.Windows.Forms.TextBox();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.lblLatRange = new System.Windows.Forms.Label();
            this.lblLonRange = new System.Windows.Forms.Label();
            this.pnlCanvasInfo = new System.Windows.Forms.Panel();
            this.lblDisplayData = new System.Windows.Forms.Label();
            this.txtFileLabel = new System.Windows.Forms.TextBox();
            this.btnBackColor = new System.Windows.Forms.Button();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.lblMagnific = new System.Windows.Forms.Label();
            this.rdoMaxAllContour = new System.Windows.Forms.RadioButton();
            this.rdoMaxAllMesh = new System.Windows.Forms.RadioButton();
            this.nudMagnific = new System.Windows.Forms.NumericUpDown();
            this.rdoBreakpointMesh = new System.Windows.Forms.RadioButton();
            this.pnlTargetFiles = new System.Windows.Forms.Panel();
            this.grpTargetFiles = new System.Windows.Forms.GroupBox();
            this.listTargetFiles = new System.Windows.Forms.ListBox();
            this.pnlLegend = new System.Windows.Forms.Panel();
            this.grpLegend = new System.Windows.Forms.GroupBox();
            this.btnMapInfo = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.grpViewType = new System.Windows.Forms.GroupBox();
            this.rdoViewTypeSpeed = new System.Windows.Forms.RadioButton();
            this.rdoViewTypeDepth = new System.Windows.Forms.RadioButton();
            this.pnlScale = new System.Windows.Forms.Panel();
            this.grpScale = new System.Windows.Forms.GroupBox();
            this.rdoScaleLocal = new System.Windows.Forms.RadioButton();
            this.rdoScaleGlobal = new System.Windows.Forms.RadioButton();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.pnlCanvas.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureMap)).BeginInit();
            this.pnlMapInfo.SuspendLayout();
            this.pnlBottom.SuspendLayout();
            this.pnlCanvasInfo.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudMagnific)).BeginInit();
            this.pnlTargetFiles.SuspendLayout();
            this.grpTargetFiles.SuspendLayout();
            this.pnlLegend.SuspendLayout();
            this.panel1.SuspendLayout();
            this.grpViewType.SuspendLayout();
            this.pnlScale.SuspendLayout();
            this.grpScale.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.pnlCanvas);
            this.splitContainer1.Panel1.Controls.Add(this.pnlMapInfo);
            this.splitContainer1.Panel1.Controls.Add(this.pnlCanvasInfo);
            this.splitContainer1.Panel1.Controls.Add(this.pnlButtons);
            this.splitContainer1.Panel1MinSize = 400;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.pnlTargetFiles);
            this.splitContainer1.Panel2.Controls.Add(this.pnlLegend);
            this.splitContainer1.Panel2.Controls.Add(this.btnMapInfo);
            this.splitContainer1.Panel2.Controls.Add(this.panel1);
            this.splitContainer1.Panel2.Controls.Add(this.pnlScale);
            this.splitContainer1.Size = new System.Drawing.Size(840, 670);
            this.splitContainer1.SplitterDistance = 573;
            this.splitContainer1.TabIndex = 24;
            // 
            // pnlCanvas
            // 
            this.pnlCanvas.BackColor = System.Drawing.Color.White;
            this.pnlCanvas.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlCanvas.Controls.Add(this.pictureMap);
            this.pnlCanvas.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlCanvas.Location = new System.Drawing.Point(0, 60);
            this.pnlCanvas.Name = "pnlCanvas";
            this.pnlCanvas.Size = new System.Drawing.Size(573, 540);
            this.pnlCanvas.TabIndex = 5;
            // 
            // pictureMap
            // 
            this.pictureMap.BackColor = System.Drawing.Color.White;
            this.pictureMap.Location = new System.Drawing.Point(0, 0);
            this.pictureMap.Name = "pictureMap";
            this.pictureMap.Size = new System.Drawing.Size(573, 566);
            this.pictureMap.TabIndex = 22;
            this.pictureMap.TabStop = false;
            // 
            // pnlMapInfo
            // 
            this.pnlMapInfo.Controls.Add(this.txtMapInfo);
            this.pnlMapInfo.Controls.Add(this.pnlBottom);
            this.pnlMapInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlMapInfo.Location = new System.Drawing.Point(0, 600);
            this.pnlMapInfo.Name = "pnlMapInfo";
            this.pnlMapInfo.Size = new System.Drawing.Size(573, 70);
            this.pnlMapInfo.TabIndex = 7;
            // 
            // txtMapInfo
            // 
            this.txtMapInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtMapInfo.Location = new System.Drawing.Point(210, 0);
            this.txtMapInfo.Multiline = true;
            this.txtMapInfo.Name = "txtMapInfo";
            this.txtMapInfo.ReadOnly = true;
            this.txtMapInfo.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtMapInfo.Size = new System.Drawing.Size(363, 70);
            this.txtMapInfo.TabIndex = 6;
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.lblLatRange);
            this.pnlBottom.Controls.Add(this.lblLonRange);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlBottom.Location = new System.Drawing.Point(0, 0);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(210, 70);
            this.pnlBottom.TabIndex = 5;
            // 
            // lblLatRange
            // 
            this.lblLatRange.AutoSize = true;
            this.lblLatRange.Location = new System.Drawing.Point(3, 20);
            this.lblLatRange.Name = "lblLatRange";
            this.lblLatRange.Size = new System.Drawing.Size(0, 12);
            this.lblLatRange.TabIndex = 1;
            // 
            // lblLonRange
            // 
            this.lblLonRange.AutoSize = true;
            this.lblLonRange.Location = new System.Drawing.Point(3, 3);
            this.lblLonRange.Name = "lblLonRange";
            this.lblLonRange.Size = new System.Drawing.Size(0, 12);
            this.lblLonRange.TabIndex = 0;
            // 
            // pnlCanvasInfo
            // 
            this.pnlCanvasInfo.Controls.Add(this.lblDisplayData);
            this.pnlCanvasInfo.Controls.Add(this.txtFileLabel);
            this.pnlCanvasInfo.Controls.Add(this.btnBackColor);
            this.pnlCanvasInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlCanvasInfo.Location = new System.Drawing.Point(0, 34);
            this.pnlCanvasInfo.Name = "pnlCanvasInfo";
            this.pnlCanvasInfo.Size = new System.Drawing.Size(573, 26);
            this.pnlCanvasInfo.TabIndex = 100;
            // 
            // lblDisplayData
            // 
            this.lblDisplayData.AutoSize = true;
            this.lblDisplayData.Location = new System.Drawing.Point(3, 10);
            this.lblDisplayData.Name = "lblDisplayData";
            this.lblDisplayData.Size = new System.Drawing.Size(57, 12);
            this.lblDisplayData.TabIndex = 25;
            this.lblDisplayData.Text = "表示データ";
            // 
            // txtFileLabel
            // 
            this.txtFileLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFileLabel.BackColor = System.Drawing.SystemColors.Info;
            this.txtFileLabel.Location = new System.Drawing.Point(66, 7);
            this.txtFileLabel.Name = "txtFileLabel";
            this.txtFileLabel.ReadOnly = true;
            this.txtFileLabel.Size = new System.Drawing.Size(416, 19);
            this.txtFileLabel.TabIndex = 100;
            this.txtFileLabel.TabStop = false;
            // 
            // btnBackColor
            // 
            this.btnBackColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBackColor.Location = new System.Drawing.Point(499, 5);
            this.btnBackColor.Name = "btnBackColor";
            this.btnBackColor.Size = new System.Drawing.Size(75, 23);
            this.btnBackColor.TabIndex = 2;
            this.btnBackColor.Text = "背景色変更";
            this.btnBackColor.UseVisualStyleBackColor = true;
            this.btnBackColor.Click += new System.EventHandler(this.btnBackColor_Click);
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.lblMagnific);
            this.pnlButtons.Controls.Add(this.rdoMaxAllContour);
            this.pnlButtons.Controls.Add(this.rdoMaxAllMesh);
            this.pnlButtons.Controls.Add(this.nudMagnific);
            this.pnlButtons.Controls.Add(this.rdoBreakpointMesh);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlButtons.Location = new System.Drawing.Point(0, 0);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(573, 34);
            this.pnlButtons.TabIndex = 0;
            // 
            // lblMagnific
            // 
            this.lblMagnific.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMagnific.AutoSize = true;
            this.lblMagnific.Location = new System.Drawing.Point(529, 10);
            this.lblMagnific.Name = "lblMagnific";
            this.lblMagnific.Size = new System.Drawing.Size(41, 12);
            this.lblMagnific.TabIndex = 6;
            this.lblMagnific.Text = "倍表示";
            // 
            // rdoMaxAllContour
            // 
            this.rdoMaxAllContour.Appearance = System.Windows.Forms.Appearance.Button;
            this.rdoMaxAllContour.AutoSize = true;
            this.rdoMaxAllContour.Dock = System.Windows.Forms.DockStyle.Left;
            this.rdoMaxAllContour.Image = global::SinsuiCore.Properties.Resources.icon_tokosen;
            this.rdoMaxAllContour.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.rdoMaxAllContour.Location = new System.Drawing.Point(264, 0);
            this.rdoMaxAllContour.Name = "rdoMaxAllContour";
            this.rdoMaxAllContour.Size = new System.Drawing.Size(134, 34);
            this.rdoMaxAllContour.TabIndex = 2;
            this.rdoMaxAllContour.TabStop = true;
            this.rdoMaxAllContour.Text = "最大包絡コンター   ";
            this.rdoMaxAllContour.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.rdoMaxAllContour.UseVisualStyleBackColor = true;
            this.rdoMaxAllContour.CheckedChanged += new System.EventHandler(this.rdoMaxAllMesh_CheckedChanged);
            // 
            // rdoMaxAllMesh
            // 
            this.rdoMaxAllMesh.Appearance = System.Windows.Forms.Appearance.Button;
            this.rdoMaxAllMesh.AutoSize = true;
            this.rdoMaxAllMesh.Dock = System.Windows.Forms.DockStyle.Left;
            this.rdoMaxAllMesh.Image = global::SinsuiCore.Properties.Resources.icon_mesh;
            this.rdoMaxAllMesh.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.rdoMaxAllMesh.Location = new System.Drawing.Point(132, 0);
            this.rdoMaxAllMesh.Name = "rdoMaxAllMesh";
            this.rdoMaxAllMesh.Size = new System.Drawing.Size(132, 34);
            this.rdoMaxAllMesh.TabIndex = 1;
            this.rdoMaxAllMesh.TabStop = true;
            this.rdoMaxAllMesh.Text = "最大包絡メッシュ   ";
            this.rdoMaxAllMesh.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.rdoMaxAllMesh.UseVisualStyleBackColor = true;
            this.rdoMaxAllMesh.CheckedChanged += new System.EventHandler(this.rdoMaxAllMesh_CheckedChanged);
            // 
            // nudMagnific
            // 
            this.nudMagnific.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.nudMagnific.DecimalPlaces = 1;
            this.nudMagnific.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.nudMagnific.Location = new System.Drawing.Point(484, 8);
            this.nudMagnific.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.nudMagnific.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudMagnific.Name = "nudMagnific";
            this.nudMagnific.Size = new System.Drawing.Size(39, 19);
            this.nudMagnific.TabIndex = 5;
            this.nudMagnific.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudMagnific.ValueChanged += new System.EventHandler(this.nudMagnific_ValueChanged);
            // 
            // rdoBreakpointMesh
            // 
            this.rdoBreakpointMesh.Appearance = System.Windows.Forms.Appearance.Button;
            this.rdoBreakpointMesh.AutoSize = true;
            this.rdoBreakpointMesh.Dock = System.Windows.Forms.DockStyle.Left;
            this.rdoBreakpointMesh.Image = global::SinsuiCore.Properties.Resources.icon_mesh_bp;
            this.rdoBreakpointMesh.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.rdoBreakpointMesh.Location = new System.Drawing.Point(0, 0);
            this.rdoBreakpointMesh.Name = "rdoBreakpointMesh";
            this.rdoBreakpointMesh.Size = new System.Drawing.Size(132, 34);
            this.rdoBreakpointMesh.TabIndex = 0;
            this.rdoBreakpointMesh.TabStop = true;
            this.rdoBreakpointMesh.Text = "破堤点メッシュ      ";
            this.rdoBreakpointMesh.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.rdoBreakpointMesh.UseVisualStyleBackColor = true;
            this.rdoBreakpointMesh.CheckedChanged += new System.EventHandler(this.rdoMaxAllMesh_CheckedChanged);
            // 
            // pnlTargetFiles
            // 
            this.pnlTargetFiles.BackColor = System.Drawing.Color.LightBlue;
            this.pnlTargetFiles.Controls.Add(this.grpTargetFiles);
            this.pnlTargetFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTargetFiles.Location = new System.Drawing.Point(0, 109);
            this.pnlTargetFiles.Name = "pnlTargetFiles";
            this.pnlTargetFiles.Padding = new System.Windows.Forms.Padding(5);
            this.pnlTargetFiles.Size = new System.Drawing.Size(263, 299);
            this.pnlTargetFiles.TabIndex = 25;
            // 
            // grpTargetFiles
            // 
            this.grpTargetFiles.BackColor = System.Drawing.Color.LightBlue;
            this.grpTargetFiles.Controls.Add(this.listTargetFiles);
            this.grpTargetFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpTargetFiles.Location = new System.Drawing.Point(5, 5);
            this.grpTargetFiles.Name = "grpTargetFiles";
            this.grpTargetFiles.Padding = new System.Windows.Forms.Padding(5);
            this.grpTargetFiles.Size = new System.Drawing.Size(253, 289);
            this.grpTargetFiles.TabIndex = 17;
            this.grpTargetFiles.TabStop = false;
            this.grpTargetFiles.Text = "対象ファイル";
            // 
            // listTargetFiles
            // 
            this.listTargetFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listTargetFiles.FormattingEnabled = true;
            this.listTargetFiles.ItemHeight = 12;
            this.listTargetFiles.Location = new System.Drawing.Point(5, 17);
            this.listTargetFiles.Name = "listTargetFiles";
            this.listTargetFiles.Size = new System.Drawing.Size(243, 267);
            this.listTargetFiles.TabIndex = 7;
            this.listTargetFiles.SelectedIndexChanged += new System.EventHandler(this.listTargetFiles_SelectedIndexChanged);
            // 
            // pnlLegend
            // 
            this.pnlLegend.Controls.Add(this.grpLegend);
            this.pnlLegend.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlLegend.Location = new System.Drawing.Point(0, 408);
            this.pnlLegend.Name = "pnlLegend";
            this.pnlLegend.Padding = new System.Windows.Forms.Padding(5);
            this.pnlLegend.Size = new System.Drawing.Size(263, 239);
            this.pnlLegend.TabIndex = 23;
            // 
            // grpLegend
            // 
            this.grpLegend.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpLegend.Location = new System.Drawing.Point(5, 5);
            this.grpLegend.Name = "grpLegend";
            this.grpLegend.Size = new System.Drawing.Size(253, 229);
            this.grpLegend.TabIndex = 21;
            this.grpLegend.TabStop = false;
            this.grpLegend.Text = " 凡例 ： 浸水深[m]";
            // 
            // btnMapInfo
            // 
            this.btnMapInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btnMapInfo.Location = new System.Drawing.Point(0, 647);
            this.btnMapInfo.Name = "btnMapInfo";
            this.btnMapInfo.Size = new System.Drawing.Size(263, 23);
            this.btnMapInfo.TabIndex = 0;
            this.btnMapInfo.Text = "情報表示";
            this.btnMapInfo.UseVisualStyleBackColor = true;
            this.btnMapInfo.Click += new System.EventHandler(this.btnMapInfo_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.grpViewType);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 56);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(5);
            this.panel1.Size = new System.Drawing.Size(263, 53);
            this.panel1.TabIndex = 22;
            // 
            // grpViewType
            // 
            this.grpViewType.Controls.Add(this.rdoViewTypeSpeed);
            this.grpViewType.Controls.Add(this.rdoViewTypeDepth);
            this.grpViewType.Dock = System.Windows.Forms.DockStyle.Top;
            this.grpViewType.Location = new System.Drawing.Point(5, 5);
            this.grpViewType.Name = "grpViewType";
            this.grpViewType.Size = new System.Drawing.Size(253, 43);
            this.grpViewType.TabIndex = 20;
            this.grpViewType.TabStop = false;
            this.grpViewType.Text = "表示種別";
            // 
            // rdoViewTypeSpeed
            // 
            this.rdoViewTypeSpeed.AutoSize = true;
            this.rdoViewTypeSpeed.Location = new System.Drawing.Point(107, 18);
            this.rdoViewTypeSpeed.Name = "rdoViewTypeSpeed";
            this.rdoViewTypeSpeed.Size = new System.Drawing.Size(76, 16);
            this.rdoViewTypeSpeed.TabIndex = 6;
            this.rdoViewTypeSpeed.TabStop = true;
            this.rdoViewTypeSpeed.Text = "流速[m/s]";
            this.rdoViewTypeSpeed.UseVisualStyleBackColor = true;
            this.rdoViewTypeSpeed.CheckedChanged += new System.EventHandler(this.rdoViewType_CheckedChanged);
            // 
            // rdoViewTypeDepth
            // 
            this.rdoViewTypeDepth.AutoSize = true;
            this.rdoViewTypeDepth.Checked = true;
            this.rdoViewTypeDepth.Location = new System.Drawing.Point(6, 18);
            this.rdoViewTypeDepth.Name = "rdoViewTypeDepth";
            this.rdoViewTypeDepth.Size = new System.Drawing.Size(76, 16);
            this.rdoViewTypeDepth.TabIndex = 5;
            this.rdoViewTypeDepth.TabStop = true;
            this.rdoViewTypeDepth.Text = "浸水深[m]";
            this.rdoViewTypeDepth.UseVisualStyleBackColor = true;
            this.rdoViewTypeDepth.CheckedChanged += new System.EventHandler(this.rdoViewType_CheckedChanged);
            // 
            // pnlScale
            // 
            this.pnlScale.AutoScroll = true;
            this.pnlScale.Controls.Add(this.grpScale);
            this.pnlScale.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlScale.Location = new System.Drawing.Point(0, 0);
            this.pnlScale.Name = "pnlScale";
            this.pnlScale.Padding = new System.Windows.Forms.Padding(5);
            this.pnlScale.Size = new System.Drawing.Size(263, 56);
            this.pnlScale.TabIndex = 21;
            // 
            // grpScale
            // 
            this.grpScale.Controls.Add(this.rdoScaleLocal);
            this.grpScale.Controls.Add(this.rdoScaleGlobal);
            this.grpScale.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpScale.Location = new System.Drawing.Point(5, 5);
            this.grpScale.Name = "grpScale";
            this.grpScale.Size = new System.Drawing.Size(253, 46);
            this.grpScale.TabIndex = 19;
            this.grpScale.TabStop = false;
            this.grpScale.Text = "描画範囲";
            // 
            // rdoScaleLocal
            // 
            this.rdoScaleLocal.AutoSize = true;
            this.rdoScaleLocal.Checked = true;
            this.rdoScaleLocal.Location = new System.Drawing.Point(107, 18);
            this.rdoScaleLocal.Name = "rdoScaleLocal";
            this.rdoScaleLocal.Size = new System.Drawing.Size(71, 16);
            this.rdoScaleLocal.TabIndex = 4;
            this.rdoScaleLocal.TabStop = true;
            this.rdoScaleLocal.Text = "浸水範囲";
            this.rdoScaleLocal.UseVisualStyleBackColor = true;
            this.rdoScaleLocal.CheckedChanged += new System.EventHandler(this.rdoScale_CheckedChanged);
            // 
            // rdoScaleGlobal
            // 
            this.rdoScaleGlobal.AutoSize = true;
            this.rdoScaleGlobal.Location = new System.Drawing.Point(6, 18);
            this.rdoScaleGlobal.Name = "rdoScaleGlobal";
            this.rdoScaleGlobal.Size = new System.Drawing.Size(95, 16);
            this.rdoScaleGlobal.TabIndex = 3;
            this.rdoScaleGlobal.TabStop = true;
            this.rdoScaleGlobal.Text = "対象領域全体";
            this.rdoScaleGlobal.UseVisualStyleBackColor = true;
            this.rdoScaleGlobal.CheckedChanged += new System.EventHandler(this.rdoScale_CheckedChanged);
            // 
            // ucViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "ucViewer";
            this.VisibleChanged += new System.EventHandler(this.ucViewer_VisibleChanged);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.pnlCanvas.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureMap)).EndInit();
            this.pnlMapInfo.ResumeLayout(false);
            this.pnlMapInfo.PerformLayout();
            this.pnlBottom.ResumeLayout(false);
            this.pnlBottom.PerformLayout();
            this.pnlCanvasInfo.ResumeLayout(false);
            this.pnlCanvasInfo.PerformLayout();
            this.pnlButtons.ResumeLayout(false);
            this.pnlButtons.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudMagnific)).EndInit();
            this.pnlTargetFiles.ResumeLayout(false);
            this.grpTargetFiles.ResumeLayout(false);
            this.pnlLegend.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.grpViewType.ResumeLayout(false);
            this.grpViewType.PerformLayout();
            this.pnlScale.ResumeLayout(false);
            this.grpScale.ResumeLayout(false);
            this.grpScale.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Panel pnlButtons;
        private System.Windows.Forms.Panel pnlCanvasInfo;
        private System.Windows.Forms.Label lblDisplayData;
        private System.Windows.Forms.TextBox txtFileLabel;
        private System.Windows.Forms.Panel pnlCanvas;
        private System.Windows.Forms.PictureBox pictureMap;
        private System.Windows.Forms.RadioButton rdoBreakpointMesh;
        private System.Windows.Forms.RadioButton rdoMaxAllContour;
        private System.Windows.Forms.RadioButton rdoMaxAllMesh;
        private System.Windows.Forms.Button btnBackColor;
        private System.Windows.Forms.ColorDialog colorDialog1;
        private System.Windows.Forms.Panel pnlScale;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel pnlLegend;
        private System.Windows.Forms.GroupBox grpViewType;
        private System.Windows.Forms.RadioButton rdoViewTypeSpeed;
        private System.Windows.Forms.RadioButton rdoViewTypeDepth;
        private System.Windows.Forms.GroupBox grpScale;
        private System.Windows.Forms.RadioButton rdoScaleLocal;
        private System.Windows.Forms.RadioButton rdoScaleGlobal;
        private System.Windows.Forms.GroupBox grpLegend;
        private System.Windows.Forms.Panel pnlTargetFiles;
        private System.Windows.Forms.GroupBox grpTargetFiles;
        private System.Windows.Forms.ListBox listTargetFiles;
        private System.Windows.Forms.NumericUpDown nudMagnific;
        private System.Windows.Forms.Label lblMagnific;
        private System.Windows.Forms.Panel pnlMapInfo;
        private System.Windows.Forms.Button btnMapInfo;
        private System.Windows.Forms.TextBox txtMapInfo;
        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.Label lblLatRange;
        private System.Windows.Forms.Label lblLonRange;
    }
}
