/*
 * Holds one grid cell: four corners, a numeric value and links to the cells on each side. The
 * Set*Mesh methods link two cells in both directions, and GetLines then returns only the edges
 * that have no linked neighbour. So the neighbour links must be set before GetLines is called, or
 * every cell reports all four edges. CheckFourCorners confirms that the corners form an
 * axis-aligned rectangle in the order the constructor documents (southwest, southeast, northeast,
 * northwest), which the centre properties and GetLine depend on.
 */
using System.Collections.Generic;

namespace MeshLib.Entity
{
    /// <summary>
    /// 2次メッシュ1つ分の情報を保持するクラス
    /// </summary>
    public class MeshEntity
    {
        /// <summary>
        /// 2次メッシュ文字列
        /// </summary>
        public string MeshCode { get; set; }

        /// <summary>
        /// 何かしらの属性値
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// 一方の端点1
        /// </summary>
        public CoordinateEntity P1Coordinate { get; set; }

        /// <summary>
        /// 一方の端点2
        /// </summary>
        public CoordinateEntity P2Coordinate { get; set; }

        /// <summary>
        /// 他方の端点1
        /// </summary>
        public CoordinateEntity P3Coordinate { get; set; }

        /// <summary>
        /// 他方の端点2
        /// </summary>
        public CoordinateEntity P4Coordinate { get; set; }

        /// <summary>
        /// 座標のリスト
        /// </summary>
        public List<CoordinateEntity> Coordinates { get { return new List<CoordinateEntity>() { P1Coordinate, P2Coordinate, P3Coordinate, P4Coordinate }; } }

        /// <summary>
        /// メッシュの中心地の経度
        /// </summary>
        public double CenterLon { get { return (P1Coordinate.Lon + P3Coordinate.Lon) / 2.0; } }
        /// <summary>
        /// メッシュの中心地の緯度
        /// </summary>
        public double CenterLat { get { return (P1Coordinate.Lat + P4Coordinate.Lat) / 2.0; } }

        /// <summary>
        /// 西隣のメッシュ
        /// </summary>
        public MeshEntity MeshWestSide { get; set; }

        /// <summary>
        /// 東隣のメッシュ
        /// </summary>
        public MeshEntity MeshEastSide { get; set; }

        /// <summary>
        /// 南隣のメッシュ
        /// </summary>
        public MeshEntity MeshSouthSide { get; set; }

        /// <summary>
        /// 北隣のメッシュ
        /// </summary>
        public MeshEntity MeshNorthSide { get; set; }

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public MeshEntity()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="meshcode">2次メッシュコード</param>
        /// <param name="val">何かしらの属性値</param>
        /// <param name="p1">西南の座標</param>
        /// <param name="p2">東南の座標</param>
        /// <param name="p3">東北の座標</param>
        /// <param name="p4">西北の座標</param>
        public MeshEntity(string meshcode, double val, CoordinateEntity p1, CoordinateEntity p2, CoordinateEntity p3, CoordinateEntity p4)
        {
            // Corners are stored exactly as passed, with no validation. CenterLon averages P1 and
            // P3 longitudes and CenterLat averages P1 and P4 latitudes, so a swapped corner gives
            // a wrong centre until CheckFourCorners is run.
            MeshCode = meshcode;
            Value = val;
            P1Coordinate = p1;
            P2Coordinate = p2;
            P3Coordinate = p3;
            P4Coordinate = p4;
        }

        /// <summary>
        /// 隣がないと判定された辺を線分のリストとして取得する
        /// </summary>
        /// <returns>隣がないと判定された辺</returns>
        public List<LineEntity> GetLines()
        {
            // A new list is built on each call, in West, East, South, North order. An unlinked
            // cell yields four lines, and a cell linked on all sides yields an empty list.
            List<LineEntity> lineList = new List<LineEntity>();

            if (MeshWestSide == null) { lineList.Add(GetLine(Direction.West)); }
            if (MeshEastSide == null) { lineList.Add(GetLine(Direction.East)); }
            if (MeshSouthSide == null) { lineList.Add(GetLine(Direction.South)); }
            if (MeshNorthSide == null) { lineList.Add(GetLine(Direction.North)); }

            return lineList;
        }

        /// <summary>
        /// 指定した辺を線分として取得する
        /// </summary>
        /// <param name="direct">どちらの辺か</param>
        /// <returns>ラインエンティティ</returns>
        public LineEntity GetLine(Direction direct)
        {
            // Each edge follows the corner cycle P1→P2→P3→P4→P1, so adjacent open edges chain end
            // to start. For example, a cell open on its west and south sides returns West (P4,P1)
            // and South (P1,P2), which meet at P1.
            switch (direct)
            {
                case Direction.West:
                    return new LineEntity(this.P4Coordinate, this.P1Coordinate, Direction.West);
                case Direction.East:
                    return new LineEntity(this.P2Coordinate, this.P3Coordinate, Direction.East);
                case Direction.South:
                    return new LineEntity(this.P1Coordinate, this.P2Coordinate, Direction.South);
                // The default branch covers North and also any other value cast to Direction.
                default:
                    return new LineEntity(this.P3Coordinate, this.P4Coordinate, Direction.North);
            }
        }

        /// <summary>
        /// 隣接する2次メッシュ情報のクリア
        /// </summary>
        public void ClearAdjacentMesh()
        {
            // Only this cell's references are cleared, and each former neighbour still points back
            // at this cell. Clear every cell in a set before relinking them.
            this.MeshWestSide = null;
            this.MeshEastSide = null;
            this.MeshSouthSide = null;
            this.MeshNorthSide = null;
        }

        /// <summary>
        /// 西隣に2次メッシュをセットする
        /// 隣接する2次メッシュをセットし、
        /// 隣接2次メッシュの隣接するメッシュが自身であることをセット
        /// </summary>
        public void SetWestMesh(MeshEntity adjacentMesh)
        {
            // Both references are written so the pair agree with each other. The argument must not
            // be null. A cell already on adjacentMesh's east side is replaced without being
            // unlinked.
            this.MeshWestSide = adjacentMesh;
            adjacentMesh.MeshEastSide = this;
        }

        /// <summary>
        /// 東隣に2次メッシュをセットする
        /// 隣接する2次メッシュをセットし、
        /// 隣接2次メッシュの隣接するメッシュが自身であることをセット
        /// </summary>
        public void SetEastMesh(MeshEntity adjacentMesh)
        {
            // This mirrors SetWestMesh: this cell becomes adjacentMesh's west neighbour, replacing
            // any previous one.
            this.MeshEastSide = adjacentMesh;
            adjacentMesh.MeshWestSide = this;
        }

        /// <summary>
        /// 南隣に2次メッシュをセットする
        /// 隣接する2次メッシュをセットし、
        /// 隣接2次メッシュの隣接するメッシュが自身であることをセット
        /// </summary>
        public void SetSouthMesh(MeshEntity adjacentMesh)
        {
            // This mirrors the other setters: this cell becomes adjacentMesh's north neighbour.
            this.MeshSouthSide = adjacentMesh;
            adjacentMesh.MeshNorthSide = this;
        }

        /// <summary>
        /// 北隣に2次メッシュをセットする
        /// 隣接する2次メッシュをセットし、
        /// 隣接2次メッシュの隣接するメッシュが自身であることをセット
        /// </summary>
        public void SetNorthMesh(MeshEntity adjacentMesh)
        {
            // This mirrors the other setters: this cell becomes adjacentMesh's south neighbour.
            this.MeshNorthSide = adjacentMesh;
            adjacentMesh.MeshSouthSide = this;
        }

        /// <summary>
        /// メッシュの4隅が正しいかどうかを検証する
        /// </summary>
        /// <returns>検証結果</returns>
        public CheckFourCornersResult CheckFourCorners()
        {
            // Checks run in a fixed order and only the first failure is reported. The first four
            // checks use exact double equality to confirm that paired corners share an edge
            // coordinate. For example, P1 (139.0, 35.0), P2 (139.125, 35.0), P3 (139.125,
            // 35.0833), P4 (139.0, 35.0833) passes every check and returns Normal.
            if (this.P1Coordinate.Lon != this.P4Coordinate.Lon) { return CheckFourCornersResult.DiffWestLon; }
            if (this.P2Coordinate.Lon != this.P3Coordinate.Lon) { return CheckFourCornersResult.DiffEastLon; }
            if (this.P1Coordinate.Lat != this.P2Coordinate.Lat) { return CheckFourCornersResult.DiffSouthLat; }
            if (this.P3Coordinate.Lat != this.P4Coordinate.Lat) { return CheckFourCornersResult.DiffNorthLat; }
            // Once the edges are aligned, comparing P1 with P2 and P4 covers the whole rectangle.
            // Because the test uses >=, a zero-width cell returns ReverseLon and a zero-height
            // cell returns ReverseLat.
            if (this.P1Coordinate.Lon >= this.P2Coordinate.Lon) { return CheckFourCornersResult.ReverseLon; }
            if (this.P1Coordinate.Lat >= this.P4Coordinate.Lat) { return CheckFourCornersResult.ReverseLat; }

            return CheckFourCornersResult.Normal;
        }

        /// <summary>
        /// 2次メッシュの4隅の検証結果
        /// </summary>
        public enum CheckFourCornersResult
        {
            /// <summary>
            /// 正常
            /// </summary>
            Normal,

            /// <summary>
            /// 西辺の経度不整合
            /// </summary>
            DiffWestLon,
            /// <summary>
            /// 東辺の経度不整合
            /// </summary>
            DiffEastLon,
            /// <summary>
            /// 南辺の緯度不整合
            /// </summary>
            DiffSouthLat,
            /// <summary>
            /// 北辺の緯度不整合
            /// </summary>
            DiffNorthLat,
            /// <summary>
            /// 経度逆転
            /// </summary>
            ReverseLon,
            /// <summary>
            /// 緯度逆転
            /// </summary>
            ReverseLat
        }
    }
}
