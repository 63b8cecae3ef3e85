/*
 * Fills each depth mesh cell as a quadrilateral coloured by its legend band, using either flood
 * depth or flow speed as the value, then lets subclasses overlay red markers taken from the case
 * header. MeshsDrawer does the filling and offers DrawPoints and DrawSymbol. Each subclass
 * overrides DrawSymbols to choose what to mark, and subclasses without an override draw no
 * markers. ChangeType switches the value and legends and redraws.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using LegendLib;
using MeshLib.Entity;
using SinsuiCore.BuisinessLogic.Entities;

namespace SinsuiCore.Graphic
{
	public class MeshsDrawer : DrawerBase
	{
		protected ValueType valueType;
		private const int xlength = 10;

		protected MeshsDrawer()
		{
		}

		public MeshsDrawer(CoordinateEntity leftLower, CoordinateEntity rightUpper, Size imageSize, List<Legend> legends, List<DepthMeshEntity> meshs, ValueType valueType, CaseDefineHeaderEntity header)
			: base(leftLower, rightUpper, imageSize, legends, meshs)
		{
			this.Header = header;
			this.valueType = valueType;
		}

		public override System.Drawing.Bitmap GetImage()
		{
			// An empty extent or a zero-pixel image gives a 1×1 bitmap, since a Bitmap cannot have
			// a zero dimension.
			if(this.ImageSize.Width <= 0 || this.ImageSize.Height <= 0)
			{
				return new System.Drawing.Bitmap(1, 1);
			}

			var bmp = new Bitmap(this.ImageSize.Width, this.ImageSize.Height);

			//データが無いor座標が不正な場合は空の画像を返す
			if(this.datas == null || this.LeftLower.IsInvalid || this.RightUpper.IsInvalid)
			{
				return bmp;
			}

			using(var gra = Graphics.FromImage(bmp))
			{
				// datas must hold a List<DepthMeshEntity> here; the cast fails on any other type.
				foreach(var d in (List<DepthMeshEntity>)this.datas)
				{
					double value = 0;
					switch(this.valueType)
					{
						case ValueType.FloodDepth:
							value = d.FloodDepth;
							break;
						case ValueType.FlowSpeed:
							value = d.FlowSpeed;
							break;
					}

					// This uses the same band rule as the contours: the last legend in list order
					// whose Value is at or below the cell value. A cell below every threshold
					// stays transparent.
					var target = this.legends.LastOrDefault(p => value >= p.Value);
					if(target == null)
					{
						continue;
					}

					using(var brush = new SolidBrush(target.LegendColor))
					{
						var point1 = this.convCoord2Point(d.P1Coordinate);
						var point2 = this.convCoord2Point(d.P2Coordinate);
						var point3 = this.convCoord2Point(d.P3Coordinate);
						var point4 = this.convCoord2Point(d.P4Coordinate);

						// Corners are passed in P1–P4 order, so they must run around the cell
						// rather than across it for the fill to be a quadrilateral.
						var points = new PointF[5]
						{
							point1, point2, point3, point4, point1
						};

						// 破提点等が無限遠に飛んでしまった場合はこのループ中の計算を終了
						if(float.IsInfinity(point1.X) || float.IsInfinity(point1.Y))
						{
							continue;
						}

						gra.FillPolygon(brush, points);

						brush.Dispose();
					}
				}

				// Headerが設定されていたら、点/破堤点の印を描写
				if(this.Header != null)
				{
					DrawSymbols(gra, this.Header);
				}
			}

			return bmp;
		}

		private static readonly Color PointColor = Color.Red;
		public enum ValueType
		{
			FloodDepth,
			FlowSpeed
		};

		/// <summary>
		/// 点/破堤点の印を描写
		/// </summary>
		protected virtual void DrawSymbols(Graphics gra, CaseDefineHeaderEntity header) { }
		/// <summary>
		/// Fills a red circle of diameter 2×radius centred on each point. The corner is truncated
		/// to whole pixels, so radius 5 at (10.7, 20.2) gives a 10×10 box starting at (5, 15).
		/// </summary>
		protected void DrawPoints(Graphics gra, List<PointF> points, int radius)
		{
			int length = radius*2;
			using(var brush = new SolidBrush(PointColor))
			{
				foreach(var p in points)
				{
					var rec = new Rectangle((int)(p.X - radius), (int)(p.Y - radius), length, length);
					gra.FillEllipse(brush, rec);
				}
			}
		}
		/// <summary>
		/// Outlines one red 10-pixel mark centred on the point: a circle, a square, an upward
		/// triangle with its apex 6 above and its base 3 below, or an X made from the two
		/// diagonals. Any other SymbolMark draws nothing.
		/// </summary>
		protected void DrawSymbol(Graphics gra, PointF breakpoint, SymbolMark sym)
		{
			using(var pen = new Pen(PointColor))
			{
				switch(sym)
				{
					default:
						break;
					case SymbolMark.Circle:
						var rec = new RectangleF(breakpoint.X-5, breakpoint.Y-5, 10, 10);
						gra.DrawEllipse(pen, rec);
						break;
					case SymbolMark.Square:
						var rec2 = new RectangleF(breakpoint.X-5, breakpoint.Y-5, 10, 10);
						gra.DrawRectangle(pen, rec2.X, rec2.Y, rec2.Width, rec2.Height);
						break;
					case SymbolMark.Triangle:
						var v1 = new PointF(breakpoint.X-5, breakpoint.Y+3);
						var v2 = new PointF(breakpoint.X+5, breakpoint.Y+3);
						var v3 = new PointF(breakpoint.X, breakpoint.Y-6);
						gra.DrawLine(pen, v3, v2);
						gra.DrawLine(pen, v2, v1);
						gra.DrawLine(pen, v1, v3);
						break;
					case SymbolMark.Cross:
						var length = 5;
						var p1 = new PointF(breakpoint.X+length, breakpoint.Y+length);
						var p2 = new PointF(breakpoint.X+length, breakpoint.Y-length);
						var p3 = new PointF(breakpoint.X-length, breakpoint.Y-length);
						var p4 = new PointF(breakpoint.X-length, breakpoint.Y+length);
						gra.DrawLine(pen, p1, p3);
						gra.DrawLine(pen, p2, p4);
						break;
				}
			}
		}

		/// <summary>
		/// Only the value and the legends change. The extent and scale are kept, so no CalcAspect
		/// run is needed before redrawing.
		/// </summary>
		public System.Drawing.Bitmap ChangeType(ValueType vtype, System.Collections.Generic.List<LegendLib.Legend> legends)
		{
			this.valueType = vtype;
			this.legends = legends;
			return this.GetImage();
		}
	}

	class MeshsDrawerTsunami : MeshsDrawer
	{
		const int PointRadius = 5;

		public MeshsDrawerTsunami(CoordinateEntity leftLower, CoordinateEntity rightUpper, Size imageSize, List<Legend> legends, List<DepthMeshEntity> meshs, ValueType valueType, CaseDefineHeaderEntity header)
			: base(leftLower, rightUpper, imageSize, legends, meshs, valueType, header)
		{
			this.Header = header;
			this.valueType = valueType;
		}

		// 点を描写する
		protected override void DrawSymbols(Graphics gra, CaseDefineHeaderEntity header)
		{
			// Expects a CaseDefineHeaderTsunamiEntity and puts one dot of radius PointRadius at
			// each tsunami source.
			var tsunamiHeader = header as CaseDefineHeaderTsunamiEntity;
			var drawPoints = tsunamiHeader.TsunamiSources.Select(t => this.convCoord2Point(t.Coordinate)).ToList();
			DrawPoints(gra, drawPoints, PointRadius);
		}
	}

	public class MeshsDrawerKozui : MeshsDrawer
	{
		public MeshsDrawerKozui(CoordinateEntity leftLower, CoordinateEntity rightUpper, Size imageSize, List<Legend> legends, List<DepthMeshEntity> meshs, ValueType valueType, CaseDefineHeaderEntity header)
			: base(leftLower, rightUpper, imageSize, legends, meshs, valueType, header)
		{
			this.Header = header;
			this.valueType = valueType;
		}

		// 点記号を描写する
		protected override void DrawSymbols(Graphics gra, CaseDefineHeaderEntity header)
		{
			// Expects a CaseDefineHeaderKozuiEntity and draws a single mark, of the shape chosen
			// by SymbolMarkNo, at its Coordinate.
			var kozuiHeader = header as CaseDefineHeaderKozuiEntity;

			// 破堤点の印を描写する
			var breakpoint = this.convCoord2Point(kozuiHeader.Coordinate);
			DrawSymbol(gra, breakpoint, kozuiHeader.SymbolMarkNo);
		}
	}

	/// <summary>
	/// Draws meshes only: there is no DrawSymbols override, so no markers appear even when a header
	/// is set.
	/// </summary>
	class MeshsDrawerNaisui : MeshsDrawer
	{
		public MeshsDrawerNaisui(CoordinateEntity leftLower, CoordinateEntity rightUpper, Size imageSize, List<Legend> legends, List<DepthMeshEntity> meshs, ValueType valueType, CaseDefineHeaderEntity header)
			: base(leftLower, rightUpper, imageSize, legends, meshs, valueType, header)
		{
			this.Header = header;
			this.valueType = valueType;
		}
	}

	/// <summary>
	/// Like MeshsDrawerNaisui, draws meshes without markers.
	/// </summary>
	class MeshsDrawerTakashio : MeshsDrawer
	{
		public MeshsDrawerTakashio(CoordinateEntity leftLower, CoordinateEntity rightUpper, Size imageSize, List<Legend> legends, List<DepthMeshEntity> meshs, ValueType valueType, CaseDefineHeaderEntity header)
			: base(leftLower, rightUpper, imageSize, legends, meshs, valueType, header)
		{
			this.Header = header;
			this.valueType = valueType;
		}
	}
}
