/*
 * Draws contour groups as polylines on a bitmap sized by DrawerBase, colouring each group by the
 * legend band that its GroupValue falls in. Positions come from convCoord2Point, so the scale is
 * the one set by the last CalcAspect run.
 */
using System.Drawing;
using SinsuiCore.BuisinessLogic.Entities.Contour;

using MeshLib.Entity;
using LegendLib;
using System.Linq;

namespace SinsuiCore.Graphic
{
	public class ContourDrawer : DrawerBase
	{
		private ContourDrawer(){}

		public ContourDrawer(CoordinateEntity leftLower, CoordinateEntity rightUpper, Size imageSize, System.Collections.Generic.List<Legend> legends, System.Collections.Generic.List<ContourGroupEntity> datas)
			: base(leftLower, rightUpper, imageSize, legends, datas)
		{
		}

		public override System.Drawing.Bitmap GetImage()
		{
			if(this.ImageSize.Width <= 0 || this.ImageSize.Height <= 0)
			{
				return new System.Drawing.Bitmap(1, 1);
			}

			var bmp = new Bitmap(this.ImageSize.Width, this.ImageSize.Height);

			using(var gra = Graphics.FromImage(bmp))
			{
				foreach(var d in (System.Collections.Generic.List<ContourGroupEntity>)this.datas)
				{
					double value = (double)d.GroupValue;
					// Picks the last legend in list order whose Value is at or below the group
					// value. For example, thresholds 0, 1, 2 and a value of 1.5 pick the 1 entry.
					// A group below every threshold is not drawn.
					var target = this.legends.LastOrDefault(p => value >= p.Value);
					if(target == null) continue;

					using(var pen = new System.Drawing.Pen(target.LegendColor))
					{
						for(int i = 0; i < d.Items.Count-1; i++)
						{
							var point1 = this.convCoord2Point(d.Items[i].Coordinate);
							var point2 = this.convCoord2Point(d.Items[i+1].Coordinate);

							gra.DrawLine(pen, point1, point2);
						}
					}
				}
			}

			return bmp;
		}
	}
}
