namespace SinsuiCore.View.Control
{
	partial class ucLegend
	{
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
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

		#region コンポーネント デザイナで生成されたコード

		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.pnlLegend = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// pnlLegend
			// 
			this.pnlLegend.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlLegend.BackColor = System.Drawing.Color.Transparent;
			this.pnlLegend.Location = new System.Drawing.Point(3, 3);
			this.pnlLegend.Name = "pnlLegend";
			this.pnlLegend.Size = new System.Drawing.Size(134, 218);
			this.pnlLegend.TabIndex = 1;
			// 
			// ucLegend
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pnlLegend);
			this.Name = "ucLegend";
			this.Size = new System.Drawing.Size(140, 224);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Panel pnlLegend;



	}
}
