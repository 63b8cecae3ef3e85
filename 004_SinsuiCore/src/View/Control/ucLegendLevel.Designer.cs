namespace SinsuiCore.View.Control
{
	partial class ucLegendLevel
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
			this.lblMax = new System.Windows.Forms.Label();
			this.lblBar = new System.Windows.Forms.Label();
			this.lblMin = new System.Windows.Forms.Label();
			this.lblColor = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblMax
			// 
			this.lblMax.Location = new System.Drawing.Point(89, 1);
			this.lblMax.Name = "lblMax";
			this.lblMax.Size = new System.Drawing.Size(34, 16);
			this.lblMax.TabIndex = 8;
			this.lblMax.Text = "99.0m";
			this.lblMax.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblBar
			// 
			this.lblBar.Location = new System.Drawing.Point(65, 1);
			this.lblBar.Name = "lblBar";
			this.lblBar.Size = new System.Drawing.Size(18, 16);
			this.lblBar.TabIndex = 7;
			this.lblBar.Text = "～";
			this.lblBar.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblMin
			// 
			this.lblMin.Location = new System.Drawing.Point(25, 1);
			this.lblMin.Name = "lblMin";
			this.lblMin.Size = new System.Drawing.Size(34, 16);
			this.lblMin.TabIndex = 6;
			this.lblMin.Text = "99.0m";
			this.lblMin.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblColor
			// 
			this.lblColor.BackColor = System.Drawing.Color.White;
			this.lblColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblColor.Location = new System.Drawing.Point(3, 1);
			this.lblColor.Name = "lblColor";
			this.lblColor.Size = new System.Drawing.Size(16, 16);
			this.lblColor.TabIndex = 5;
			this.lblColor.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// ucLegendLevel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lblMax);
			this.Controls.Add(this.lblBar);
			this.Controls.Add(this.lblMin);
			this.Controls.Add(this.lblColor);
			this.Name = "ucLegendLevel";
			this.Size = new System.Drawing.Size(128, 18);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Label lblColor;
		private System.Windows.Forms.Label lblMin;
		private System.Windows.Forms.Label lblBar;
		private System.Windows.Forms.Label lblMax;

	}
}
