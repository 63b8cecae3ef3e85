using MeshLib.Entity;

namespace SinsuiCore.BuisinessLogic.Entities
{
    /// <summary>
    /// A mesh code with its four corner coordinates, P1 to P4, used during the input check.
    /// </summary>
    public class FormatCheckMeshEntity
    {
        #region プロパティ

        /// <summary>
        /// メッシュコード
        /// </summary>
        public long MeshCode { get; set; }

        /// <summary>
        /// P1座標
        /// </summary>
        public CoordinateEntity P1Coordinate { get; set; }

        /// <summary>
        /// P2座標
        /// </summary>
        public CoordinateEntity P2Coordinate { get; set; }

        /// <summary>
        /// P3座標
        /// </summary>
        public CoordinateEntity P3Coordinate { get; set; }

        /// <summary>
        /// P4座標
        /// </summary>
        public CoordinateEntity P4Coordinate { get; set; }

        #endregion
    }
}
