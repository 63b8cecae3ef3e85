/*
 * Precomputes where each column and row of meshes, starting at a lowest mesh code, falls in global
 * tile pixel space, for every zoom from MinZoom to MaxZoom. For each column it projects the mesh's
 * left edge and the next mesh's left edge to pixel X, and for each row its own and the upper
 * mesh's latitude to pixel Y. GetPositions then splits each span into per-tile pieces with
 * tile-local start and end pixels. Each zoom's Extent grows to cover the lowest and highest tile
 * numbers touched.
 */
using MeshLib;
using MeshLib.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SinsuiCore.Tile
{
    public class Mesh2TileTable
    {
        public int MinZoom { get; set; }
        public int MaxZoom { get; set; }
        public MeshCodeInfo MinMeshCode { get; set; }
        /// <summary>
        /// 範囲メッシュ数横
        /// </summary>
        public int MeshCountX { get; set; }
        /// <summary>
        /// 範囲メッシュ数縦
        /// </summary>
        public int MeshCountY { get; set; }
        /// <summary>
        /// Indexed by the zoom number itself, with maxZoom + 1 slots; slots below MinZoom stay
        /// null.
        /// </summary>
        public Mesh2TileZoomTable[] Zoom { get; }
        public Mesh2TileTable(int minZoom, int maxZoom, MeshCodeInfo minMeshCode, int meshCountX, int meshCountY)
        {
            this.MinZoom = minZoom;
            this.MaxZoom = maxZoom;
            this.MinMeshCode = minMeshCode;
            this.MeshCountX = meshCountX;
            this.MeshCountY = meshCountY;
            this.Zoom = new Mesh2TileZoomTable[maxZoom + 1];
            for (int indexZoom = minZoom; indexZoom <= maxZoom; indexZoom++)
            {
                // Extent starts with Min at int.MaxValue and Max at 0, so the first mesh's tiles
                // replace both bounds.
                Zoom[indexZoom] = new Mesh2TileZoomTable
                {
                    Zoom = indexZoom,
                    MeshX = new Mesh2TileMesh[meshCountX],
                    MeshY = new Mesh2TileMesh[meshCountY],
                    Extent = new Entity.TileExtentEntity
                    {
                        Min = new Entity.TileNoEntity()
                        {
                            X = int.MaxValue,
                            Y = int.MaxValue
                        },
                        Max = new Entity.TileNoEntity()
                        {
                            X = 0,
                            Y = 0
                        }
                    }
                };

                // X方向の範囲
                var rangeXMesh = new MeshCodeInfo(minMeshCode);
                // Walks rightward one mesh at a time; each step's right neighbour becomes the next
                // step's left mesh, so MeshX[i] is the i-th column from minMeshCode.
                for (int indexX = 0; indexX < meshCountX; indexX++)
                {
                    var left = rangeXMesh;
                    var nobiX = left.GetRighterMeshcodeInfo();
                    var rangeXMinLon = TileUtility.Lon2TileX(TileUtility.MeshCodeInfo2Lon(left), indexZoom);
                    var rangeXMaxLon = TileUtility.Lon2TileX(TileUtility.MeshCodeInfo2Lon(nobiX), indexZoom);
                    var rangeXPositions = GetPositions(rangeXMinLon, rangeXMaxLon);
                    Zoom[indexZoom].MeshX[indexX] = new Mesh2TileMesh()
                    {
                        Positions = rangeXPositions
                    };
                    if (rangeXPositions.First().TileNo < Zoom[indexZoom].Extent.Min.X)
                    {
                        Zoom[indexZoom].Extent.Min.X = rangeXPositions.First().TileNo;
                    }
                    if (rangeXPositions.Last().TileNo > Zoom[indexZoom].Extent.Max.X)
                    {
                        Zoom[indexZoom].Extent.Max.X = rangeXPositions.Last().TileNo;
                    }
                    rangeXMesh = nobiX;
                }
                // Y方向の範囲
                var rangeYMesh = new MeshCodeInfo(minMeshCode);
                for (int indexY = 0; indexY < meshCountY; indexY++)
                {
                    var bottom = rangeYMesh;
                    var upper = bottom.GetUpperMeshcodeInfo();
                    // Pixel Y grows southward in Web Mercator, so the north edge, taken from the
                    // upper mesh, gives the smaller value and is passed as the minimum. MeshY[0]
                    // is the southernmost row, and later rows move north.
                    var rangeYMinLat = TileUtility.Lat2TileY(TileUtility.MeshCodeInfo2Lat(upper), indexZoom);
                    var rangeYMaxLat = TileUtility.Lat2TileY(TileUtility.MeshCodeInfo2Lat(bottom), indexZoom);
                    var rangeYPositions = GetPositions(rangeYMinLat, rangeYMaxLat);
                    Zoom[indexZoom].MeshY[indexY] = new Mesh2TileMesh()
                    {
                        Positions = rangeYPositions
                    };
                    if (rangeYPositions.First().TileNo < Zoom[indexZoom].Extent.Min.Y)
                    {
                        Zoom[indexZoom].Extent.Min.Y = rangeYPositions.First().TileNo;
                    }
                    if (rangeYPositions.Last().TileNo > Zoom[indexZoom].Extent.Max.Y)
                    {
                        Zoom[indexZoom].Extent.Max.Y = rangeYPositions.Last().TileNo;
                    }
                    rangeYMesh = upper;
                }
            }
        }

        /// <summary>
        /// 2次小矩形のタイル開始終了位置を求める
        /// </summary>
        /// <param name="minTile">矩形開始</param>
        /// <param name="maxTile">矩形終了</param>
        /// <returns></returns>
        private List<Mesh2TilePosition> GetPositions(double minTile, double maxTile)
        {
            List<Mesh2TilePosition> result = new List<Mesh2TilePosition>();
            int minTileNo = (int)Math.Floor(minTile / TileConstant.TileSize);
            int maxTileNo = (int)Math.Floor(maxTile / TileConstant.TileSize);
            float minTilePixel = (float)(minTile % TileConstant.TileSize);
            float maxTilePixel = (float)(maxTile % TileConstant.TileSize);
            for (int tileno = minTileNo; tileno <= maxTileNo; tileno++)
            {
                float start;
                if (tileno == minTileNo)
                {
                    start = minTilePixel;
                }
                else
                {
                    start = 0.0f;
                }
                float end;
                if (tileno == maxTileNo)
                {
                    end = maxTilePixel;
                }
                else
                {
                    // Inner tile ends run to the tile edge at 256 when the span continues into the
                    // next tile.
                    end = TileConstant.TileSize;
                }
                result.Add(new Mesh2TilePosition()
                {
                    TileNo = tileno,
                    Start = start,
                    End = end,
                });
            }
            return result;
        }
    }
    public class Mesh2TileZoomTable
    {
        public int Zoom { get; set; }
        /// <summary>
        /// MeshX is indexed by column offset from the minimum mesh code, and MeshY by row offset
        /// northward.
        /// </summary>
        public Mesh2TileMesh[] MeshX { get; set; }
        public Mesh2TileMesh[] MeshY { get; set; }
        public Entity.TileExtentEntity Extent { get; set; }
    }
    public class Mesh2TileMesh
    {
        public List<Mesh2TilePosition> Positions { get; set; }
    }

    /// <summary>
    /// Start and End are pixel positions inside tile TileNo, from 0 to TileSize.
    /// </summary>
    public class Mesh2TilePosition
    {
        public int TileNo { get; set; }
        public float Start { get; set; }
        public float End { get; set; }
    }
}
