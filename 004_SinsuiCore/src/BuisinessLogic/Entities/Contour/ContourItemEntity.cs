/*
 * Pairs one contour value with a CoordinateEntity; ContourGroupEntity collects these pairs in its
 * Items list.
 */
using MeshLib.Entity;

namespace SinsuiCore.BuisinessLogic.Entities.Contour
{
    /// <summary>
    /// 等高線から構成されるアイテム
    /// </summary>
    public class ContourItemEntity
    {
        #region プロパティ

        /// <summary>
        /// 等高線値
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// 座標
        /// </summary>
        public CoordinateEntity Coordinate { get; set; }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ContourItemEntity(double val, CoordinateEntity coord)
        {
            // No check is made on the value, so any double, including NaN, is kept as given.
            this.Value = val;
            this.Coordinate = coord;
        }

        #endregion
    }
}
