/*
 * Holds the extent, legends and data shared by the drawers, and maps longitude/latitude to pixel
 * positions. The constructor, ResizeImage and ChangeScale each rerun CalcAspect, which sets the
 * shared scale and ImageSize that convCoord2Point and GetImage rely on. ChangeDatas and
 * ChangeScale then redraw at once through the subclass's GetImage.
 */
using MeshLib.Entity;
using System.Collections.Generic;
using System.Drawing;
using LegendLib;
using SinsuiCore.BuisinessLogic.Entities;

namespace SinsuiCore.Graphic
{
	public abstract class DrawerBase
	{
		public abstract Bitmap GetImage();

		protected CoordinateEntity LeftLower;
		protected CoordinateEntity RightUpper;
		protected Size PictureBoxSize;
		protected Size ImageSize;
		protected List<Legend> legends;
		protected double pixcelPerDegree;

		protected object datas { get; set; }
		public CaseDefineHeaderEntity Header { get; set; }

		protected DrawerBase()
		{
		}

		protected DrawerBase(CoordinateEntity leftLower, CoordinateEntity rightUpper, Size imageSize, List<Legend> legends,
		                     object datas)
		{
			this.LeftLower = leftLower;
			this.RightUpper = rightUpper;
			this.legends = legends;
			this.PictureBoxSize = imageSize;
			this.ImageSize = new Size(imageSize.Width, imageSize.Height);
			this.datas = datas;

			this.CalcAspect();
		}

		/// <summary>
		/// Chooses one degrees-per-pixel value for both axes so the whole extent fits in
		/// PictureBoxSize without stretching. For example, a 2°×1° extent in a 400×400 box gives
		/// lonPerPixel 0.005 and latPerPixel 0.0025. At 0.0025 the width would be 800 &gt; 400, so
		/// 0.005 is kept and ImageSize becomes 400×200.
		/// </summary>
		protected void CalcAspect()
		{
			double lonLength = this.RightUpper.Lon - this.LeftLower.Lon;
			double latLength = this.RightUpper.Lat - this.LeftLower.Lat;

			double lonPerPixel = lonLength/this.PictureBoxSize.Width;
			double latPerPixel = latLength/this.PictureBoxSize.Height;

			if(latLength < lonLength)
			{
				var widthTotalLon = lonLength/latPerPixel;
				if((int)widthTotalLon > this.PictureBoxSize.Width)
				{
					this.pixcelPerDegree = lonPerPixel;
				}
				else
				{
					this.pixcelPerDegree = latPerPixel;
				}
			}
			else
			{
				var heightTotalLat = latLength/lonPerPixel;
				if((int)heightTotalLat > this.PictureBoxSize.Height)
				{
					this.pixcelPerDegree = latPerPixel;
				}
				else
				{
					this.pixcelPerDegree = lonPerPixel;
				}
			}

			// A zero-width or zero-height extent gives a 0 dimension here, which the GetImage
			// overrides turn into a 1×1 bitmap.
			int width = (int)(lonLength/this.pixcelPerDegree);
			int height = (int)(latLength/this.pixcelPerDegree);
			this.ImageSize = new Size(width, height);
		}

		public void ResizeImage(Size size)
		{
			this.PictureBoxSize = size;
			this.CalcAspect();
		}

		public System.Drawing.Bitmap ChangeDatas(object datas, CaseDefineHeaderEntity header, System.Collections.Generic.List<LegendLib.Legend> legends)
		{
			this.datas = datas;
			this.Header = header;
			this.legends = legends;
			return this.GetImage();
		}

		public System.Drawing.Bitmap ChangeScale(CoordinateEntity leftlower, CoordinateEntity rightupper)
		{
			this.LeftLower = leftlower;
			this.RightUpper = rightupper;
			this.CalcAspect();
			return this.GetImage();
		}

		protected PointF convCoord2Point(CoordinateEntity coordnate)
		{
			float x = (float)((coordnate.Lon - this.LeftLower.Lon)/this.pixcelPerDegree);
			// Y is measured down from ImageSize.Height so that north is up. For example, LeftLower
			// (130, 30), scale 0.005 and height 200 put (131, 30.5) at (200, 100).
			float y = (float)(this.ImageSize.Height - (coordnate.Lat - this.LeftLower.Lat)/this.pixcelPerDegree);
			return new PointF(x, y);
		}
	}
}
