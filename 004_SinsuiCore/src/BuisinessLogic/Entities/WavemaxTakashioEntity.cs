using SinsuiCore.Common;

namespace SinsuiCore.BuisinessLogic.Entities
{
    /// <summary>
    /// 高潮時台風経路図のヘッダー情報
    /// </summary>
    public class WavemaxTakashioEntity : WavemaxEntity
    {
        /// <summary>
        /// 対象台風番号
        /// </summary>
        public string TargetTyphoon { get; set; }

        /// <summary>
        /// 最大潮位
        /// </summary>
        public double MaxLevel { get; set; }

        /// <summary>
        /// 最大沖波波高
        /// </summary>
        public double MaxWave { get; set; }

        /// <summary>
        /// 最大沖波波高（発生時）
        /// </summary>
        public double MaxWaveLaunch { get; set; }

        /// <summary>
        /// 越波流量
        /// </summary>
        public double OverTopFlowRate { get; set; }

        /// <summary>
        /// 設置潮位
        /// </summary>
        public double PlanedTideLevel { get; set; }

        /// <summary>
        /// 堤防高
        /// </summary>
        public double DikeHeight { get; set; }

        /// <summary>
        /// 許容越波流量
        /// </summary>
        public double PermitFlowRate { get; set; }

        /// <summary>
        /// 高潮の碎け残存率
        /// </summary>
        public TakashioBreakFactor BreakFactor { get; set; }
    }
}
