/*
 * Renders values attached to mesh codes into 8-bit indexed PNG tiles for one zoom level.
 * ConvertMeshTile first builds tile data by looking up each mesh's column and row in a precomputed
 * Mesh2TileZoomTable, dropping one palette-tagged rectangle into every tile the mesh overlaps. It
 * then rasterizes each non-empty tile with GetPixel and writes it as output/zoom/x/y.png with a
 * palette built from the legends. Cancellation is checked and progress reported once per written
 * tile through the TileConverter base.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using LegendLib;
using MeshLib;
using SinsuiCore.Extensions;
using SinsuiCore.Properties;
using SinsuiCore.Tile.Entity;
using SinsuiCore.Utility;

namespace SinsuiCore.Tile
{
    /// <summary>
    /// メッシュコードPNGタイルコンバーター
    /// </summary>
    public class Mesh2Tile : TileConverter
    {
        /// <summary>シンプル版実装バージョン</summary>
        public const int ConvertVersion = 0;

        public Mesh2Tile(CancellationTokenSource cancel) : base(cancel)
        {
        }

        /// <summary>
        /// Mesh offsets are measured from min and used directly as indexes into the table's MeshX
        /// and MeshY, so min has to be the corner the table was built from. Returns the paths of
        /// the PNG files written.
        /// </summary>
        public List<string> ConvertMeshTile(MeshCodeInfo min, Mesh2TileZoomTable table, MeshTileInfo info)
        {
            var tile = MakeMeshTileData(info.Type, min, table, info.Meshs, info.Legman);
            return OutputMeshTile(info.OutputFolderPath, tile, info.Legman.Legends);
        }


        private MeshTileDataEntity MakeMeshTileData(MeshTileType type, MeshCodeInfo min, Mesh2TileZoomTable table, List<TileMeshEntity> meshs, LegendManager legma)
        {
            // Extent bounds are inclusive: Min.X 100 and Max.X 102 give 3 columns.
            int width = table.Extent.Max.X - table.Extent.Min.X + 1;
            int height = table.Extent.Max.Y - table.Extent.Min.Y + 1;
            bool isUpper = false;
            MeshTileDataEntity result = new MeshTileDataEntity()
            {
                Zoom = table.Zoom,
                Extent = table.Extent,
                Tile = new MeshTileEntity[width, height],
                TileCount = 0
            };
            foreach (var data in meshs)
            {
                // Legend rank r becomes palette index r + 1, because palette entry 0 is the
                // transparent background left in pixels no mesh covers.
                var index = GetPaletteIndex(legma.GetRank(data.Value, isUpper));
                int meshx, meshy;
                GetMeshXY(min, data.MeshCode, out meshx, out meshy);
                var pmx = table.MeshX[meshx];
                var pmy = table.MeshY[meshy];
                // A mesh can straddle tile borders, so it becomes one rectangle per overlapped
                // tile: each X piece crossed with each Y piece, in that tile's local pixels. For
                // example, an X span from global pixel 250 to 262 gives 250..256 in tile 0 and
                // 0..6 in tile 1.
                foreach (var px in pmx.Positions)
                {
                    int x = px.TileNo - result.Extent.Min.X;
                    foreach (var py in pmy.Positions)
                    {
                        int y = py.TileNo - result.Extent.Min.Y;
                        // Cells are created only when first hit, so TileCount counts just the
                        // tiles that will be written.
                        if (result.Tile[x, y] == null)
                        {
                            result.Tile[x, y] = new MeshTileEntity()
                            {
                                TileNo = new TileNoEntity()
                                {
                                    X = px.TileNo,
                                    Y = py.TileNo
                                }
                            };
                            result.TileCount++;
                        }
                        result.Tile[x, y].Rects.Add(new MeshTileRectEntity()
                        {
                            PaletteIndex = index,
                            Bounds = new RectangleF(px.Start, py.Start, px.End - px.Start, py.End - py.Start)
                        });
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// メッシュコードから座標に転換する
        /// </summary>
        /// <param name="min"></param>
        /// <param name="meshcode"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private void GetMeshXY(MeshCodeInfo min, MeshCodeInfo meshcode, out int x, out int y)
        {
            // 座標取得
            MeshUtility.GetMeshCountXY(min, meshcode, out x, out y);
            // MeshX[0] and MeshY[0] of the table describe min itself, so one less than the count
            // is the zero-based index.
            x -= 1;
            y -= 1;
        }


        private List<string> OutputMeshTile(string outputFolderPath, MeshTileDataEntity data, List<Legend> legends)
        {
            List<string> result = new List<string>();
            double ptotal = 0.0d;
            // Each written tile advances progress by 100 / TileCount, and the value is reported
            // before the tile is written. With 8 tiles, the reports are 0, 13, 25, 38 and so on,
            // up to 88.
            double prate = 100.0d / data.TileCount;
            string path = Path.Combine(outputFolderPath, data.Zoom.ToString());
            for (int x = data.Extent.Min.X; x <= data.Extent.Max.X; x++)
            {
                int indexX = x - data.Extent.Min.X;
                string xPath = Path.Combine(path, x.ToString());
                for (int y = data.Extent.Min.Y; y <= data.Extent.Max.Y; y++)
                {
                    int indexY = y - data.Extent.Min.Y;
                    // Cells never created, or whose rectangles were already cleared, produce no
                    // file.
                    if (data.Tile[indexX, indexY] == null || data.Tile[indexX, indexY].Rects.Count == 0)
                    {
                        continue;
                    }
                    string yPathRaw = Path.Combine(xPath, string.Format("{0}.png", y));
                    ConfirmCancel();
                    NotifyProgress(yPathRaw, (int)Math.Ceiling(ptotal));
                    ptotal += prate;
                    if (!Directory.Exists(xPath))
                    {
                        Directory.CreateDirectory(xPath);
                    }
                    var pixel = data.Tile[indexX, indexY].GetPixel();
                    // Releases the rectangles once the pixel grid exists. A second call on the
                    // same data therefore writes no files.
                    data.Tile[indexX, indexY].Rects.Clear();
                    using (Bitmap bmp = new Bitmap(Tile.TileConstant.TileSize, Tile.TileConstant.TileSize, PixelFormat.Format8bppIndexed))
                    {
                        // 凡例のパレットセットする
                        bmp.Palette = CreatePalette(bmp, legends);
                        // 画素書き込み用にロック
                        var lock_data = bmp.LockBits(new Rectangle(0, 0, TileConstant.TileSize, TileConstant.TileSize), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
                        // 256 * 256 バイトを確保、1画素1バイトのパレットインデックス画像を作る
                        byte[] buffer = new byte[TileConstant.TileSize * TileConstant.TileSize];
                        // 1画素ずつパレットインデックスを決定する
                        for (int indexpx = 0; indexpx < TileConstant.TileSize; indexpx++)
                        {
                            for (int indexpy = 0; indexpy < TileConstant.TileSize; indexpy++)
                            {
                                // 矩形エリアが該当する場合
                                if (pixel[indexpx, indexpy] != null)
                                {
                                    // The buffer is row-major (row indexpy, column indexpx) while
                                    // pixel is indexed [x, y]. A single Marshal.Copy works because
                                    // an 8bpp row of 256 pixels has a stride of exactly 256 bytes.
                                    buffer[indexpy * TileConstant.TileSize + indexpx] = pixel[indexpx, indexpy].PaletteIndex;
                                }
                            }
                        }
                        // 結果をイメージに転送する
                        Marshal.Copy(buffer, 0, lock_data.Scan0, buffer.Length);
                        // Unlock before saving so the copied pixels are committed to the bitmap.
                        bmp.UnlockBits(lock_data);
                        // PNGを保存する
                        bmp.Save(yPathRaw, System.Drawing.Imaging.ImageFormat.Png);
                    }
                    result.Add(yPathRaw);
                }

            }
            TestLog.Memory(path);
            return result;
        }

    }
}
