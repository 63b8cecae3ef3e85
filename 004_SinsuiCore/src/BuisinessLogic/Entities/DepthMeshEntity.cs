/*
 * Extends MeshEntity with altitude, flood depth and a flow speed that reads as zero on unflooded
 * cells.
 */
using MeshLib.Entity;

namespace SinsuiCore.BuisinessLogic.Entities
{
    /// <summary>
    /// 浸水深メッシュエンティティ
    /// </summary>
    public class DepthMeshEntity : MeshEntity
    {
        #region メンバ変数

        /// <summary>
        /// 流速
        /// </summary>
        protected double _flowSpeed = 0;

        #endregion

        /// <summary>
        /// 標高
        /// </summary>
        public double Altitude { get; set; }

        /// <summary>
        /// 浸水深
        /// </summary>
        public double FloodDepth { get; set; }

        /// <summary>
        /// 流速
        /// </summary>
        public double FlowSpeed
        {
            get
            {
                // Only an exact zero depth masks the speed: a stored 1.2 reads 0 while FloodDepth
                // is 0, and 1.2 when FloodDepth is 0.3 or -0.1.
                if (FloodDepth == 0)
                {
                    return 0;
                }
                else
                {
                    return _flowSpeed;
                }
            }
            set
            {
                // The setter stores unconditionally, so a speed set while depth is 0 shows again
                // once depth changes.
                _flowSpeed = value;
            }
        }
    }
}
