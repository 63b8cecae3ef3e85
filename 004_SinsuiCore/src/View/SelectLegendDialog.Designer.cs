namespace SinsuiCore.View
{
    partial class SelectLegendDialog
    {
        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOK = new System.Windows.Forms.Button();
            this.rdoStandard = new System.Windows.Forms.RadioButton();
            this.ucLegendDetail = new SinsuiCore.View.Control.ucLegend();
            this.rdoDetail = new System.Windows.Forms.RadioButton();
            this.ucLegendStandard = new SinsuiCore.View.Control.ucLegend();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(165, 230);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.BtnOK_Click);
            // 
            // rdoStandard
            // 
            this.rdoStandard.AutoSize = true;
            this.rdoStandard.Location = new System.Drawing.Point(12, 12);
            this.rdoStandard.Name = "rdoStandard";
            this.rdoStandard.Size = new System.Drawing.Size(47, 16);
            this.rdoStandard.TabIndex = 2;
            this.rdoStandard.TabStop = true;
            this.rdoStandard.Text = "標準";
            this.rdoStandard.UseVisualStyleBackColor = true;
            // 
            // ucLegendDetail
            // 
            this.ucLegendDetail.Location = new System.Drawing.Point(211, 34);
            this.ucLegendDetail.Name = "ucLegendDetail";
            this.ucLegendDetail.Size = new System.Drawing.Size(193, 190);
            this.ucLegendDetail.TabIndex = 6;
            // 
            // rdoDetail
            // 
            this.rdoDetail.AutoSize = true;
            this.rdoDetail.Location = new System.Drawing.Point(211, 12);
            this.rdoDetail.Name = "rdoDetail";
            this.rdoDetail.Size = new System.Drawing.Size(47, 16);
            this.rdoDetail.TabIndex = 5;
            this.rdoDetail.TabStop = true;
            this.rdoDetail.Text = "詳細";
            this.rdoDetail.UseVisualStyleBackColor = true;
            // 
            // ucLegendStandard
            // 
            this.ucLegendStandard.Location = new System.Drawing.Point(12, 34);
            this.ucLegendStandard.Name = "ucLegendStandard";
            this.ucLegendStandard.Size = new System.Drawing.Size(193, 190);
            this.ucLegendStandard.TabIndex = 4;
            // 
            // SelectLegendDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(416, 260);
            this.ControlBox = false;
            this.Controls.Add(this.ucLegendDetail);
            this.Controls.Add(this.rdoDetail);
            this.Controls.Add(this.ucLegendStandard);
            this.Controls.Add(this.rdoStandard);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "SelectLegendDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "浸水深凡例選択";
            this.Load += new System.EventHandler(this.SelectLegendDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.RadioButton rdoStandard;
        private Control.ucLegend ucLegendStandard;
        private Control.ucLegend ucLegendDetail;
        private System.Windows.Forms.RadioButton rdoDetail;
    }
}
