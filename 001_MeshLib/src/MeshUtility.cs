/*
 * Turns a set of same-size finest-level mesh cells into polygons. GetPolygons places the cells in
 * a 2D array by centre coordinate, with rows growing with latitude and columns with longitude,
 * links north and east neighbours, then flood-fills the array into 4-connected groups. Each
 * group's edge cells can also be linked to same-rank cells of neighbouring coarser cells in
 * allMeshs. The group's line segments are then chained end to end into rings: the ring with most
 * segments is the outer boundary, shorter ones are inner. The public helpers supply sizes, counts,
 * indices and code-prefix groupings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MeshLib.Entity;

namespace MeshLib {
    public class MeshUtility {

        /// <summary>
        /// Base cell size that GetMeshSize divides by the split count; these are mutable statics,
        /// so a change affects every later size, index and count.
        /// </summary>
        public static double _3meshWidth = 0.0125;
        public static double _3meshHeight = 0.008333333333333333;

        private class Position {
            public int X;
            public int Y;
            public MeshEntity Mesh;
        }

        /// <summary>
        /// メッシュリストからポリゴンリストを取得します。
        /// </summary>
        /// <typeparam name="T">MeshEntityを継承したクラスの型</typeparam>
        /// <param name="meshs">目的のメッシュのリスト</param>
        /// <param name="allMeshs">全メッシュ</param>
        /// <param name="isClose">他のメッシュとくっつけない場合、true</param>
        public static List<Polygon> GetPolygons<T>(List<T> meshs,
                                                   Dictionary<string, List<T>> allMeshs,
                                                   bool isClose,
                                                   MeshcodeDimension? dimension,
                                                   Func<double, int> getRank,
                                                   int? rank,
                                                   CancellationTokenSource cancelSource)
                                                   where T : MeshEntity {

            meshs.ForEach(m => m.ClearAdjacentMesh());

            var meshGroups = GroupByAdjacent(meshs);
            var polyList = new List<Polygon>();

            // A group whose meshes yield no lines gives null and is skipped; an empty input gives
            // an empty list.
            foreach (var meshGroup in meshGroups) {
                SetAdjacentSplitMesh(meshGroup, allMeshs, isClose, dimension, getRank, rank);
                var p = Meshgroup2Polygon(meshGroup, cancelSource);
                if (p != null) polyList.Add(p);
            }

            return polyList;
        }

        private static void SetAdjacentSplitMesh<T>(List<T> meshs,
                                                    Dictionary<string, List<T>> allMeshs,
                                                    bool isClose,
                                                    MeshcodeDimension? dimension,
                                                    Func<double, int> getRank,
                                                    int? rank)
                                                    where T : MeshEntity {

            // Cross-group linking happens only when allMeshs is given, isClose is false and both
            // dimension and rank are set; otherwise only the links made in GroupByAdjacent remain.
            if (allMeshs == null || isClose || dimension == null || rank == null) return;
            var dim = dimension.Value;
            var rk = rank.Value;

            // Top is tested before bottom and right before left, so each mesh gets at most one
            // north-or-south and one east-or-west link here.
            foreach (var m in meshs) {
                var mi = new MeshCodeInfo(m.MeshCode);

                if (mi.IsTopEdge(dim)) {
                    SetAdjacentMesh(mi.GetUpperMeshcodeInfo(), allMeshs, dim, m.SetNorthMesh, getRank, rk);
                } else if (mi.IsBottomEdge(dim)) {
                    SetAdjacentMesh(mi.GetLowerMeshcodeInfo(), allMeshs, dim, m.SetSouthMesh, getRank, rk);
                }

                if (mi.IsRightEdge(dim)) {
                    SetAdjacentMesh(mi.GetRighterMeshcodeInfo(), allMeshs, dim, m.SetEastMesh, getRank, rk);
                } else if (mi.IsLeftEdge(dim)) {
                    SetAdjacentMesh(mi.GetLefterMeshcodeInfo(), allMeshs, dim, m.SetWestMesh, getRank, rk);
                }
            }
        }

        private static void SetAdjacentMesh<T>(MeshCodeInfo adjacentMeshInfo,
                                                     Dictionary<string, List<T>> allMeshs,
                                                     MeshcodeDimension dimension,
                                                     Action<MeshEntity> setMesh,
                                                     Func<double, int> getRank,
                                                     int rank)
            where T : MeshEntity {

            // allMeshs keys must equal the neighbour's code cut to this dimension; GroupByMeshcode
            // with the same First, Second or Third dimension produces such keys, since its prefix
            // lengths 4, 6 and 8 match GetMeshcode1, 2 and 3.
            var adjacentMesh1 = adjacentMeshInfo.GetMeshCode(dimension);
            if (!allMeshs.ContainsKey(adjacentMesh1)) return;

            var adjacentList = allMeshs[adjacentMesh1];
            var adjacentMeshcode = adjacentMeshInfo.GetMeshcode4();

            // SingleOrDefault throws InvalidOperationException if the bucket holds two meshes with
            // this full code; a missing neighbour simply leaves no link.
            var adjacentMesh = adjacentList.SingleOrDefault(m => m.MeshCode == adjacentMeshcode);
            if (adjacentMesh == null) return;

            // Only a neighbour whose Value maps through getRank to the same rank is linked; with
            // rank 2, a neighbour ranked 3 is ignored.
            var adjacentRank = getRank(adjacentMesh.Value);
            if (adjacentRank != rank) return;

            setMesh(adjacentMesh);
        }

        /// <summary>
        /// Links neighbours in a first pass, then flood-fills in a second; the order matters
        /// because the fill nulls cells and SetAdjacent skips null ones. Row-major scanning seeds
        /// each group at its lowest, then leftmost, cell. Nulling the seed and every filled cell
        /// puts each array cell in exactly one group.
        /// </summary>
        private static List<List<T>> GroupByAdjacent<T>(List<T> meshs)
            where T : MeshEntity {

            var resultList = new List<List<T>>();
            if (meshs.Count <= 0) return resultList;

            var matrix = To2Dimension(meshs);

            // 歯抜け係数が多そうなので、「塊番号」を使用しない方法にした。
            for (var i = 0; i < matrix.GetLength(0); i++) {
                for (var j = 0; j < matrix.GetLength(1); j++) {
                    SetAdjacent(matrix, i, j);
                }
            }

            for (var i = 0; i < matrix.GetLength(0); i++) {
                for (var j = 0; j < matrix.GetLength(1); j++) {
                    var mesh = matrix[i, j];
                    if (mesh == null) continue;

                    var resultMeshList = new List<T> { mesh };
                    matrix[i, j] = null;

                    var aroundMeshList = GetAdjacentMeshs(matrix, i, j);

                    resultMeshList.AddRange(aroundMeshList);
                    resultList.Add(resultMeshList);
                }
            }

            return resultList;
        }

        /// <summary>
        /// Breadth-first fill in layers: each pass collects the unvisited 4-neighbours of the
        /// previous layer, which GetAdjacentPositions nulls as it takes them, so no cell repeats
        /// and the loop stops once a layer finds nothing. The start cell is not in the result.
        /// </summary>
        private static List<T> GetAdjacentMeshs<T>(T[,] matrix, int y, int x)
            where T : MeshEntity {

            var resultList = new List<T>();
            var targetPositions = new List<Position> { new Position { Y = y, X = x } };

            while (true) {
                var positions = new List<Position>();

                foreach (var s in targetPositions) {
                    var ps = GetAdjacentPositions(matrix, s.Y, s.X);
                    positions.AddRange(ps);
                    resultList.AddRange(ps.Select(p => p.Mesh as T));
                }

                if(!positions.Any()) { break; }
                targetPositions = positions;
            }

            return resultList;
        }

        /// <summary>
        /// Checks the cells above, below, right and left within bounds, so diagonal contact alone
        /// does not join two meshes; each cell found is nulled before returning.
        /// </summary>
        private static List<Position> GetAdjacentPositions<T>(T[,] matrix, int y, int x)
            where T : MeshEntity {

            var positions = new List<Position>();
            Action<int, int> setPositions = delegate (int yy, int xx) {
                var mesh = matrix[yy, xx];
                if (matrix[yy, xx] != null) {
                    var position = new Position { Y = yy, X = xx, Mesh = mesh };
                    positions.Add(position);

                    matrix[yy, xx] = null;
                }
            };

            if (y < matrix.GetLength(0) - 1) setPositions(y + 1, x);
            if (y > 0) setPositions(y - 1, x);

            if (x < matrix.GetLength(1) - 1) setPositions(y, x + 1);
            if (x > 0) setPositions(y, x - 1);

            return positions;
        }

        /// <summary>
        /// Row y+1 is the next higher latitude, since GetY grows with latitude, so it is linked as
        /// north and column x+1 as east; each adjacent pair is linked once, from its south or west
        /// member.
        /// </summary>
        private static void SetAdjacent<T>(T[,] matrix, int y, int x)
            where T : MeshEntity {

            var thisMesh = matrix[y, x];
            if (thisMesh == null) return;

            if (y < matrix.GetLength(0) - 1) {
                var northMesh = matrix[y + 1, x];
                if (northMesh != null) thisMesh.SetNorthMesh(northMesh);
            }
            if (x < matrix.GetLength(1) - 1) {
                var eastMesh = matrix[y, x + 1];
                if (eastMesh != null) thisMesh.SetEastMesh(eastMesh);
            }

        }

        /// <summary>
        /// The cell size comes from the first mesh's split code, so all meshes must share one split
        /// count; the box runs from the smallest P1 to the largest P3 coordinate.
        /// </summary>
        private static T[,] To2Dimension<T>(List<T> meshs)
            where T : MeshEntity {

            var meshSize = GetMeshSize(GetSplitCount(meshs.First().MeshCode));
            CoordinateEntity min, max;
            GetMinMaxCoordinate(meshs, out min, out max);
            var countX = GetCount(min.Lon, max.Lon, meshSize.Width);
            var countY = GetCount(min.Lat, max.Lat, meshSize.Height);

            return To2Dimension(meshs, countX, countY, min, meshSize);
        }

        public static T[,] To2Dimension<T>(List<T> meshs, int countX, int countY, CoordinateEntity min, MeshSizeEntity meshSize)
            where T : MeshEntity {

            // If two meshes fall in the same cell, the later one in the list replaces the earlier.
            var matrix = new T[countY, countX];

            foreach (var m in meshs) {
                var iY = GetY(m, countY, min, meshSize);
                var iX = GetX(m, countX, min, meshSize);
                matrix[iY, iX] = m;
            }

            return matrix;
        }

        public static int GetY<T>(T mesh, int countY, CoordinateEntity min, MeshSizeEntity meshSize)
            where T : MeshEntity {
            // A cell's centre gives a quotient near n + 0.5, away from the integer where Floor
            // would jump; e.g. a centre half a cell above min.Lat gives 0.5, floored to 0. Only
            // the upper bound is checked.
            var iY = (int)Math.Floor((mesh.CenterLat - min.Lat) / meshSize.Height);
            if (countY <= iY) throw new MeshException { ErrorMessage = string.Format("2dimension matrix out of range. matrix_size_y:{0}, actual_index_y:{1}", countY, iY) };
            return iY;
        }

        public static int GetX<T>(T mesh, int countX, CoordinateEntity min, MeshSizeEntity meshSize)
            where T : MeshEntity {
            var iX = (int)Math.Floor((mesh.CenterLon - min.Lon) / meshSize.Width);
            if (countX <= iX) throw new MeshException { ErrorMessage = string.Format("2dimension matrix out of range. matrix_size_x:{0}, actual_index_x:{1}", countX, iX) };
            return iX;
        }

        /// <summary>
        /// Rounds to the nearest count by adding half a span before truncating. For example, min 0,
        /// max 0.0025 and span 0.00125 give (0.0025 + 0.000625) / 0.00125 = 2.5, truncated to 2, so
        /// a width slightly under two spans still counts as 2.
        /// </summary>
        public static int GetCount(double min, double max, double span) {
            var halfSpan = span / 2.0;
            return (int)((max - min + halfSpan) / span);
        }

        /// <summary>
        /// Maps the digit at index 8 to a split count: 13-character codes allow the listed counts
        /// up to 100, and 15-character codes those from 200 up, matching Length4 of 2 or 3 digits.
        /// Any other length, or a digit not listed for that length such as '1' in a 15-character
        /// code, throws FormatException.
        /// </summary>
        public static int GetSplitCount(string meshcode) {
            if (meshcode.Length == 13) {
                var splitCode = meshcode.Substring(8, 1);
                if (splitCode == "1") return 10;
                if (splitCode == "2") return 20;
                if (splitCode == "5") return 25;
                if (splitCode == "3") return 40;
                if (splitCode == "6") return 50;
                if (splitCode == "4") return 80;
                if (splitCode == "7") return 100;
            } else if (meshcode.Length == 15) {
                var splitCode = meshcode.Substring(8, 1);
                if (splitCode == "2") return 200;
                if (splitCode == "5") return 250;
                if (splitCode == "3") return 400;
                if (splitCode == "6") return 500;
                if (splitCode == "4") return 800;
                if (splitCode == "7") return 1000;
            } else {
                throw new FormatException();
            }
            throw new FormatException();
        }

        public static void GetMinMaxCoordinate<T>(List<T> meshs, out CoordinateEntity min, out CoordinateEntity max)
            where T : MeshEntity {

            // These start values make the first mesh set both points; an empty list leaves min at
            // double.MaxValue and max at double.MinValue.
            min = new CoordinateEntity { Lon = double.MaxValue, Lat = double.MaxValue };
            max = new CoordinateEntity { Lon = double.MinValue, Lat = double.MinValue };

            foreach (var mesh in meshs) {
                min.Lon = Math.Min(min.Lon, mesh.P1Coordinate.Lon);
                min.Lat = Math.Min(min.Lat, mesh.P1Coordinate.Lat);
                max.Lon = Math.Max(max.Lon, mesh.P3Coordinate.Lon);
                max.Lat = Math.Max(max.Lat, mesh.P3Coordinate.Lat);
            }
        }

        /// <summary>
        /// メッシュの集合体からポリゴンを作成します。
        /// </summary>
        /// <param name="meshGroup">メッシュのリスト</param>
        private static Polygon Meshgroup2Polygon<T>(List<T> meshGroup, CancellationTokenSource cancelSource) where T : MeshEntity {
            var restLines = meshGroup.SelectMany(m => m.GetLines()).ToList();

            var outerStrings = new List<List<LineEntity>>();

            while (restLines.Count > 0) {
                // A null source never cancels; otherwise OperationCanceledException is thrown
                // before each chain and each step.
                ConfirmCancel(cancelSource);

                var line = restLines[0];
                restLines.RemoveAt(0);

                var group = new List<LineEntity> { line };
                outerStrings.Add(group);

                LineEntity nextLine;

                // Extends the chain from the current line's P2 with the remaining line that starts
                // there and heads in the first matching direction from GetSearchDirections; the
                // chain ends when none of the three directions matches.
                do {
                    ConfirmCancel(cancelSource);
                    nextLine = null;
                    var dirs = GetSearchDirections(line.News);
                    for (var i = 0; i < dirs.Length; i++) {
                        var searchDirection = dirs[i];
                        // SingleOrDefault throws InvalidOperationException if two remaining lines
                        // start at the same point with the same direction; point matching uses
                        // CoordinateEntity.Equals, which is exact.
                        nextLine = restLines.SingleOrDefault(l => line.P2Coordinate.Equals(l.P1Coordinate) && l.News == searchDirection);
                        if (nextLine != null) {
                            restLines.Remove(nextLine);
                            group.Add(nextLine);
                            line = nextLine;
                            break;
                        }
                    }
                } while (nextLine != null);
            }

            if (outerStrings.Count == 0) return null;

            var poly = new Polygon();
            // With several chains, the one with most segments becomes the outer boundary and
            // chains with fewer become inner boundaries; chains of 12 and 4 segments give a
            // 12-segment outer ring and one 4-segment inner ring.
            if (outerStrings.Count == 1) {
                poly.OuterBoundary = Lines2Coordinates(outerStrings.First());
            } else {

                var entityList = outerStrings.Select(g => new { Count = g.Count, Group = g }).ToList();
                var max = entityList.Max(g => g.Count);

                poly.OuterBoundary = Lines2Coordinates(entityList.First(g => g.Count == max).Group);
                poly.InnerBoundary = entityList.Where(g => g.Count != max).Select(g => Lines2Coordinates(g.Group)).ToList();
            }

            return poly;
        }

        /// <summary>
        /// Tries first the compass direction 90 degrees counterclockwise of the current one, then
        /// the same direction, then 90 degrees clockwise; after East it tries North, East, South.
        /// The opposite direction is never tried, and North or any other value takes the default.
        /// </summary>
        private static Direction[] GetSearchDirections(Direction current) {
            switch (current) {
                case Direction.West:
                    return new[] { Direction.South, Direction.West, Direction.North };
                case Direction.East:
                    return new[] { Direction.North, Direction.East, Direction.South };
                case Direction.South:
                    return new[] { Direction.East, Direction.South, Direction.West };
                default:
                    return new[] { Direction.West, Direction.North, Direction.East };
            }
        }

        /// <summary>
        /// n lines give n + 1 points, each start point plus the last end point, so a chain that
        /// returns to its start repeats its first point at the end.
        /// </summary>
        private static List<CoordinateEntity> Lines2Coordinates(List<LineEntity> lines) {
            var coods = lines.Select(l => l.P1Coordinate).ToList();
            coods.Add(lines.Last().P2Coordinate);
            return coods;
        }

        private static void ConfirmCancel(CancellationTokenSource cancelSource) {
            if (cancelSource != null) {
                cancelSource.Token.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// Divides the base size by the split count; a count of 10 gives a width of 0.00125 and a
        /// tenth of _3meshHeight as the height.
        /// </summary>
        public static MeshSizeEntity GetMeshSize(int splitCount) {
            return new MeshSizeEntity { Width = _3meshWidth / splitCount, Height = _3meshHeight / splitCount };
        }

        /// <summary>
        /// Buckets meshes by a 4-, 6- or 8-character code prefix; "1234567810509" falls under
        /// "123456" for Second. A shorter code makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        public static Dictionary<string, List<T>> GroupByMeshcode<T>(List<T> meshs, MeshcodeDimension dimension)
            where T : MeshEntity {

            var group = new Dictionary<string, List<T>>();

            var length = GetMeshcodeLength(dimension);
            foreach (var mesh in meshs) {
                var key = mesh.MeshCode.Substring(0, length);
                if (group.ContainsKey(key)) {
                    group[key].Add(mesh);
                } else {
                    group.Add(key, new List<T> { mesh });
                }
            }
            return group;
        }

        public static string GetGroupByMeshcode<T>(T mesh, MeshcodeDimension dimension)
            where T : MeshEntity {
            var length = GetMeshcodeLength(dimension);
            return mesh.MeshCode.Substring(0, length);
        }

        private static int GetMeshcodeLength(MeshcodeDimension dimension) {
            if (dimension == MeshcodeDimension.First) return 4;
            if (dimension == MeshcodeDimension.Second) return 6;
            return 8;
        }

        /// <summary>
        /// Counts finest cells from min to max inclusive on each axis. It takes every cell of the
        /// spanned first-level columns (8 x 10 x splitCount each), then subtracts the cells after
        /// max and before min within their first-level cells. With split 10, equal X1, min X2 6, X3
        /// 8, X4 9 and max X2 7, X3 0, X4 0: 800 - 600 - 170 - 18 = 12. min's split count is used
        /// for both.
        /// </summary>
        public static void GetMeshCountXY(MeshCodeInfo min, MeshCodeInfo max, out int countX, out int countY) {
            var splitCount = min.SplitCount;
            var countX4 = (max.X1 - min.X1 + 1) * MeshCodeInfo.SplitCount2 * MeshCodeInfo.SplitCount3 * splitCount;
            var countX3 = (MeshCodeInfo.SplitCount2 - 1 - max.X2 + min.X2) * MeshCodeInfo.SplitCount3 * splitCount;
            var countX2 = (MeshCodeInfo.SplitCount3 - 1 - max.X3 + min.X3) * splitCount;
            var countX1 = (splitCount - 1) - max.X4 + min.X4;

            countX = countX4 - countX3 - countX2 - countX1;

            var countY4 = (max.Y1 - min.Y1 + 1) * MeshCodeInfo.SplitCount2 * MeshCodeInfo.SplitCount3 * splitCount;
            var countY3 = (MeshCodeInfo.SplitCount2 - 1 - max.Y2 + min.Y2) * MeshCodeInfo.SplitCount3 * splitCount;
            var countY2 = (MeshCodeInfo.SplitCount3 - 1 - max.Y3 + min.Y3) * splitCount;
            var countY1 = (splitCount - 1) - max.Y4 + min.Y4;

            countY = countY4 - countY3 - countY2 - countY1;
        }
    }
}
