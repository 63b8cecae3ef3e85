/*
 * Stacks one ucLegendLevel row per legend entry, from the last entry down to the second, top to
 * bottom in pnlLegend.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LegendLib;

namespace SinsuiCore.View.Control
{
	public partial class ucLegend : UserControl
	{
		public ucLegend()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// 引数で指定された凡例情報を表示する
		/// </summary>
		/// <param name="legends"></param>
		public void SetLegend(List<Legend> legends)
		{
			if (legends == null)
			{
				return;
			}

			// 貼り付け
			var max = legends[legends.Count - 1].Value;
			var top = 0;
			// Each row spans from its own value to the next higher one. The top row is open-ended
			// and the bottom row shows only its upper bound, so values 0, 1, 2, 3 give 3.0m～,
			// 2.0m～3.0m and ～2.0m. The first entry gets no row.
			for (var i = legends.Count - 1; i >= 1; i--)
			{
				var item = new ucLegendLevel();

				if (i == legends.Count - 1)
				{
					item.SetLegend(legends[i].LegendColor ,string.Format("{0}m", legends[i].Value.ToString("0.0")), "～", "");
				}
				else if (i == 1)
				{
					item.SetLegend(legends[i].LegendColor, "", "～", string.Format("{0}m", max.ToString("0.0")));
				}
				else
				{
					item.SetLegend(legends[i].LegendColor, string.Format("{0}m", legends[i].Value.ToString("0.0")), "～", string.Format("{0}m", max.ToString("0.0")));
				}
				
				item.Location = new Point(0, top);
				this.pnlLegend.Controls.Add(item);
				top += item.Height;

				max = legends[i].Value;
			}
		}
	}
}
