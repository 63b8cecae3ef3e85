using System.Drawing;
using System.Windows.Forms;

namespace SinsuiCore.View.Control
{
	/// <summary>
	/// 凡例colorとmin-max値表示用ウィンドウ
	/// </summary>
	public partial class ucLegendLevel : UserControl
	{
		/// <summary>
		/// 凡例colorとmin-max値表示用ウィンドウ
		/// </summary>
		public ucLegendLevel()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// LegendLibから取得した情報を表示する
		/// </summary>
		/// <param name="color"></param>
		/// <param name="min"></param>
		/// <param name="bar"></param>
		/// <param name="max"></param>
		public void SetLegend(Color color, string min, string bar, string max)
		{
			// Makes all three labels visible each time, whatever state they were in before.
			this.lblColor.BackColor = color;
			this.lblMin.Text = min;
			this.lblBar.Text = bar;
			this.lblMax.Text = max;

			this.lblMin.Visible = true;
			this.lblBar.Visible = true;
			this.lblMax.Visible = true;
		}
	}
}
