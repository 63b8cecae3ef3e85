using System.Collections.Generic;

namespace MeshLib.Entity
{
    /// <summary>
    /// ポリゴンを表現するクラス
    /// </summary>
    /// <remarks>
    /// 外郭線1つの配列と内周線複数の配列を格納する
    /// </remarks>
    public class Polygon
    {
        /// <summary>
        /// 外郭線座標配列
        /// </summary>
        public List<CoordinateEntity> OuterBoundary { get; set; }

        /// <summary>
        /// 内周線座標配列
        /// </summary>
        public List<List<CoordinateEntity>> InnerBoundary { get; set; }

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public Polygon()
        {
        }
    }
}
