/*
 * Coordinate helpers: Web Mercator projection of longitude and latitude to global pixel
 * coordinates at a zoom, and conversion of mesh code parts to the longitude and latitude of a mesh
 * corner. A first-level mesh spans 1 degree of longitude by 2/3 degree of latitude. The second
 * level divides that by 8, and the third level divides it by 10 again. GetMinMaxMeshCodeInfo finds
 * the bounding corner codes of a mesh list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeshLib;
using MeshLib.Entity;
using SinsuiCore.Tile.Entity;

namespace SinsuiCore.Tile
{
    // 座標計算
    public class TileUtility
    {

        private const double L = 85.05112878; // 本来の値
        private const double LonAdd = 100.0;
        private const double LatMltpl = 2.0;
        private const double LatDiv = 3.0;

        #region タイル座標変換

        /// <summary>
        /// 経度から指定したズームのピクセル座標(X)を求める
        /// </summary>
        /// <param name="lon">経度(Lon)</param>
        /// <param name="zoom">ズーム</param>
        /// <returns>ピクセル座標(X方向)</returns>
        public static double Lon2TileX(double lon, int zoom)
        {
            // Example: longitude 135 at zoom 5 gives 315 / 360 * 256 * 32 = 7168, which is pixel 0
            // of tile 28.
            return (lon + 180) / 360 * TileConstant.TileSize * Math.Pow(2, zoom);
        }

        /// <summary>
        /// 緯度から指定したズームのピクセル座標(Y)を求める
        /// </summary>
        /// <param name="lat">緯度(Lat)</param>
        /// <param name="zoom">ズーム</param>
        /// <returns>ピクセル座標(Y方向)</returns>
        public static double Lat2TileY(double lat, int zoom)
        {
            double rad = Math.Min(lat, L) * Math.PI / 180.0;
            double sin = Math.Sin(rad);
            // Latitude 0 gives sin 0 and log 1 = 0, so Y is half the world height. Only the north
            // side is clamped, at L, where Y comes out near 0.
            return (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4.0 * Math.PI)) * TileConstant.TileSize * Math.Pow(2.0, zoom);
        }

        #endregion

        #region 座標変換

        /// <summary>
        /// メッシュコードから断片メッシュの最小最大座標を求める
        /// </summary>
        /// <param name="y1"></param>
        /// <param name="x1"></param>
        /// <param name="y2"></param>
        /// <param name="x2"></param>
        /// <param name="y3"></param>
        /// <param name="x3"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public static void GetMeshCode2MinMaxCoordinate(int y1, int x1, int y2, int x2, int y3, int x3, out CoordinateEntity min, out CoordinateEntity max)
        {
            // Min is the south-west corner of the third-level cell, and max adds one cell: 1/80
            // degree of longitude and 2/240 degree of latitude.
            min = new CoordinateEntity()
            {
                Lon = x1 + LonAdd + (x2 / 8.0) + (x3 / 80.0),
                Lat = y1 * LatMltpl / LatDiv + y2 * LatMltpl / 24.0 + y3 * LatMltpl / 240.0
            };
            max = new CoordinateEntity()
            {
                Lon = x1 + LonAdd + (x2 / 8.0) + ((x3 + 1) / 80.0),
                Lat = y1 * LatMltpl / LatDiv + y2 * LatMltpl / 24.0 + (y3 + 1) * LatMltpl / 240.0
            };

        }

        public static double MeshCodeInfo2Lon(MeshCodeInfo info)
        {
            // X4 splits a third-level cell into SplitCount parts; with SplitCount 2, X4 of 1 adds
            // 1/160 degree.
            return info.X1 + LonAdd + (info.X2 / 8.0) + (info.X3 / 80.0) + ((double)info.X4 / (double)(80 * info.SplitCount));
        }

        public static double MeshCodeInfo2Lat(MeshCodeInfo info)
        {
            return info.Y1 * LatMltpl / LatDiv + info.Y2 * LatMltpl / 24.0 + info.Y3 * LatMltpl / 240.0 + (info.Y4 * LatMltpl) / (double)(80 * info.SplitCount * 3);
        }

        public static void GetMinMaxMeshCodeInfo(List<TileMeshEntity> meshs, out MeshCodeInfo min, out MeshCodeInfo max)
        {
            min = new MeshCodeInfo(meshs.First().MeshCode);
            max = new MeshCodeInfo(meshs.First().MeshCode);
            // Packs each code into one sortable number; only min.Length4 chooses the room given to
            // the fourth part. Example with multi 100: X1 39, X2 5, X3 7, X4 12 gives (3900 + 50 +
            // 7) * 100 + 12 = 395712. An empty list makes First throw.
            long multi = (min.Length4 == 2) ? 100L : 1000L;
            long minX = (min.X1 * 100 + min.X2 * 10 + min.X3) * multi + min.X4;
            long minY = (min.Y1 * 100 + min.Y2 * 10 + min.Y3) * multi + min.Y4;
            long maxX = minX;
            long maxY = minY;
            // X and Y are tracked separately, so min and max are bounding-box corners that may mix
            // one mesh's column with another's row.
            foreach (var mesh in meshs)
            {
                MeshCodeInfo info = new MeshCodeInfo(mesh.MeshCode);
                long x = (info.X1 * 100 + info.X2 * 10 + info.X3) * multi + info.X4;
                long y = (info.Y1 * 100 + info.Y2 * 10 + info.Y3) * multi + info.Y4;
                if (x < minX)
                {
                    minX = x;
                    min.X1 = info.X1;
                    min.X2 = info.X2;
                    min.X3 = info.X3;
                    min.X4 = info.X4;
                }
                if (y < minY)
                {
                    minY = y;
                    min.Y1 = info.Y1;
                    min.Y2 = info.Y2;
                    min.Y3 = info.Y3;
                    min.Y4 = info.Y4;
                }
                if (x > maxX)
                {
                    maxX = x;
                    max.X1 = info.X1;
                    max.X2 = info.X2;
                    max.X3 = info.X3;
                    max.X4 = info.X4;
                }
                if (y > maxY)
                {
                    maxY = y;
                    max.Y1 = info.Y1;
                    max.Y2 = info.Y2;
                    max.Y3 = info.Y3;
                    max.Y4 = info.Y4;
                }
            }
        }

        #endregion
    }

}
