/*
 * Data for one zoom level of raster tiles, and the step that turns rectangles into per-pixel
 * palette indexes. A MeshTileDataEntity holds a grid of MeshTileEntity cells; each cell collects
 * palette-tagged rectangles in tile pixel coordinates. GetPixel resolves a cell's rectangles into
 * a TileSize-square pixel grid. TileMeshEntity pairs a mesh code with the value that is later
 * ranked into a palette index, and MeshTileInfo bundles the inputs of one conversion.
 */
using System;
using System.Collections.Generic;

namespace SinsuiCore.Tile.Entity
{
    /// <summary>
    /// Tile is indexed [tileX - Extent.Min.X, tileY - Extent.Min.Y]. Cells stay null until a mesh
    /// lands in them, and TileCount is the number of non-null cells.
    /// </summary>
    public class MeshTileDataEntity
    {
        public int Zoom { get; set; }
        public TileExtentEntity Extent { get; set; }
        public MeshTileEntity[,] Tile { get; set; }
        public int TileCount { get; set; }
    }
    public class MeshTileEntity
    {
        public TileNoEntity TileNo { get; set; }
        public List<MeshTileRectEntity> Rects { get; set; } = new List<MeshTileRectEntity>();
        /// <summary>
        /// Rasterizes Rects into a TileSize x TileSize grid indexed [x, y], and pixels no rectangle
        /// covers stay null. Each pixel keeps the rectangle that covers the largest share of it,
        /// and ties go to the higher palette index, so the result does not depend on the order of
        /// Rects.
        /// </summary>
        public MeshTilePixelEntity[,] GetPixel()
        {
            MeshTilePixelEntity[,] result = new MeshTilePixelEntity[TileConstant.TileSize, TileConstant.TileSize];
            foreach (var item in this.Rects)
            {
                // x座標計算
                int xMin = (int)Math.Floor((double)item.Bounds.X);
                int xMax = (int)Math.Floor((double)(item.Bounds.X + item.Bounds.Width));
                // y座標計算
                int yMin = (int)Math.Floor((double)item.Bounds.Y);
                int yMax = (int)Math.Floor((double)(item.Bounds.Y + item.Bounds.Height));
                // 頂点位置はそのまま採用する 矩形画素割合は後で使用する
                float vxMin = item.Bounds.X % 1.0f;
                float vxMax = (item.Bounds.X + item.Bounds.Width) % 1.0f;
                // An edge that falls exactly on a pixel boundary belongs to the pixel before it,
                // which is then fully covered. Example: X 10.5 and Width 2.5 give a right edge of
                // 13.0, so xMax drops from 13 to 12 with vxMax 1, covering pixel 10 from 0.5, then
                // pixels 11 and 12. This also keeps an edge at 256 inside the 0..255 index range.
                if (vxMax == 0.0f)
                {
                    xMax--;
                    vxMax = 1.0f;
                }
                float vyMin = item.Bounds.Y % 1.0f;
                float vyMax = (item.Bounds.Y + item.Bounds.Height) % 1.0f;
                if (vyMax == 0.0f)
                {
                    yMax--;
                    vyMax = 1.0f;
                }
                for (int x = xMin; x <= xMax; x++)
                {
                    // 開始と終了の画素決め
                    // 1ピクセル以下のものは除く
                    // 前の位置と後の位置に対応させた矩形画素割合を求める
                    float rateXStart;
                    if (x == xMin)
                    {
                        rateXStart = vxMin;
                    }
                    else
                    {
                        rateXStart = 0.0f;
                    }
                    float rateXEnd;
                    if (x == xMax)
                    {
                        rateXEnd = vxMax;
                    }
                    else
                    {
                        rateXEnd = 1.0f;
                    }
                    // A column is skipped when the rectangle only touches a sliver of it, starting
                    // past 0.85 of the pixel or ending before 0.15. For example, a rectangle from
                    // x 3.9 to 6.1 skips both pixel 3 and pixel 6.
                    if (rateXStart > 0.85f || rateXEnd < 0.15f)
                    {
                        continue;
                    }
                    for (int y = yMin; y <= yMax; y++)
                    {
                        // 開始と終了の画素決め
                        // 前の位置と後の位置に対応させた矩形画素割合を求める前の位置
                        float rateYStart;
                        if (y == yMin)
                        {
                            rateYStart = vyMin;
                        }
                        else
                        {
                            rateYStart = 0.0f;
                        }
                        float rateYEnd;
                        if (y == yMax)
                        {
                            rateYEnd = vyMax;
                        }
                        else
                        {
                            rateYEnd = 1.0f;
                        }
                        if (rateYStart > 0.85f || rateYEnd < 0.15f)
                        {
                            continue;
                        }
                        // Covered fraction of the pixel area, from 0 to 1; for x 0.5..1 and y 0..1
                        // it is 0.5.
                        float rate = (rateXEnd - rateXStart) * (rateYEnd - rateYStart);
                        if (result[x, y] == null)
                        {
                            result[x, y] = new MeshTilePixelEntity()
                            {
                                PaletteIndex = item.PaletteIndex,
                                Rate = rate
                            };
                        }
                        else if (result[x, y].Rate < rate)
                        {
                            result[x, y].PaletteIndex = item.PaletteIndex;
                            result[x, y].Rate = rate;
                        }
                        else if (result[x, y].Rate == rate && result[x, y].PaletteIndex < item.PaletteIndex)
                        {
                            result[x, y].PaletteIndex = item.PaletteIndex;
                            result[x, y].Rate = rate;
                        }
                    }
                }
            }
            return result;
        }
    }
    /// <summary>
    /// Bounds is in pixel coordinates local to the owning tile, from 0 to TileSize on each axis.
    /// </summary>
    public class MeshTileRectEntity
    {
        public byte PaletteIndex { get; set; }
        public System.Drawing.RectangleF Bounds { get; set; }
    }
    public class MeshTilePixelEntity
    {
        public byte PaletteIndex { get; set; }
        /// <summary>
        /// 1Pixcelにおける矩形割合
        /// </summary>
        public float Rate { get; set; }
    }

    public class MeshTileInfo
    {
        public MeshTileType Type { get; set; }
        public string OutputFolderPath { get; set; }
        public List<TileMeshEntity> Meshs { get; set; }
        public LegendLib.LegendManager Legman { get; set; }
    }

    /// <summary>
    /// Min and Max are inclusive tile numbers, so the width in tiles is Max.X - Min.X + 1.
    /// </summary>
    public class TileExtentEntity
    {
        public TileNoEntity Min { get; set; }
        public TileNoEntity Max { get; set; }
    }
    public class TileNoEntity
    {
        public int X { get; set; }
        public int Y { get; set; }
    }

    /// <summary>
    /// TileColorで使用するメッシュデータ
    /// </summary>
    public class TileMeshEntity
    {
        public MeshLib.MeshCodeInfo MeshCode { get; set; }
        /// <summary>
        /// Value is ranked by the legend into a palette index when the tiles are built.
        /// </summary>
        public double Value { get; set; }
        public TileMeshEntity(MeshLib.MeshCodeInfo meshcode, double value)
        {
            this.MeshCode = meshcode;
            this.Value = value;
        }
    }
}
