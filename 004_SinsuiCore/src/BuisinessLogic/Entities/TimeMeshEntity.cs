using MeshLib.Entity;

namespace SinsuiCore.BuisinessLogic.Entities
{
    /// <summary>
    /// 浸水時刻等メッシュエンティティ
    /// </summary>
    public class TimeMeshEntity : MeshEntity
    {
        /// <summary>
        /// 浸水開始時刻
        /// </summary>
        public int? FloodStartTime { get; set; }

        /// <summary>
        /// 最大浸水深
        /// </summary>
        public double FloodMaxDepth { get; set; }

        /// <summary>
        /// 最大浸水深時刻
        /// </summary>
        public int? FloodMaxDepthTime { get; set; }

        /// <summary>
        /// 即時排水完了時刻(0.5m)
        /// </summary>
        public int? DrainTime05 { get; set; }

        /// <summary>
        /// 即時排水完了時刻(0.3m)
        /// </summary>
        public int? DrainTime03 { get; set; }

        /// <summary>
        /// 即時排水完了時刻(0.05m)
        /// </summary>
        public int? DrainTime005 { get; set; }

        /// <summary>
        /// 即時排水完了時刻(0.01m)
        /// </summary>
        public int? DrainTime001 { get; set; }

        /// <summary>
        /// 連続排水完了時刻(0.5m)
        /// </summary>
        public int DrainContinueTime05 { get; set; }

        /// <summary>
        /// 最大浸水域流速
        /// </summary>
        public double MaxFlowSpeed { get; set; }

        /// <summary>
        /// 最大浸水域x方向流速
        /// </summary>
        public double? MaxFlowSpeedX { get; set; }

        /// <summary>
        /// 最大浸水域y方向流速
        /// </summary>
        public double? MaxFlowSpeedY { get; set; }
    }
}
