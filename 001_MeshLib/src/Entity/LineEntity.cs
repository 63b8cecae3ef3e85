namespace MeshLib.Entity
{
    /// <summary>
    /// 方向
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// 西
        /// </summary>
        West,
        /// <summary>
        /// 東
        /// </summary>
        East,
        /// <summary>
        /// 南
        /// </summary>
        South,
        /// <summary>
        /// 北
        /// </summary>
        North
    }

    /// <summary>
    /// 2次メッシュのうち同じ値を持つ線のを格納するEntity
    /// </summary>
    public class LineEntity
    {
        /// <summary>
        /// 方角
        /// </summary>
        public Direction News { get; set; }

        /// <summary>
        /// 線分の一方の端点
        /// </summary>
        public CoordinateEntity P1Coordinate { get; set; }

        /// <summary>
        /// 線分の他方の端点
        /// </summary>
        public CoordinateEntity P2Coordinate { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="p1">線分の一方の端点</param>
        /// <param name="p2">線分の他方の端点</param>
        /// <param name="news">方角</param>
        public LineEntity(CoordinateEntity p1, CoordinateEntity p2, Direction news)
        {
            // The stored order of p1 and p2 is kept as given; GetLine chooses it so that each edge
            // runs in a fixed winding around the cell.
            News = news;
            P1Coordinate = p1;
            P2Coordinate = p2;
        }

        /// <summary>
        /// 端点の順序をひっくり返す
        /// </summary>
        public void Reverse()
        {
            // A temporary is needed because the first assignment would otherwise overwrite P1
            // before it is copied to P2.
            var p1 = P1Coordinate;
            P1Coordinate = P2Coordinate;
            P2Coordinate = p1;
        }
    }
}
