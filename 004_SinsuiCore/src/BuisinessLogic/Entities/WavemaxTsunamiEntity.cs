using SinsuiCore.Common;

namespace SinsuiCore.BuisinessLogic.Entities
{
    /// <summary>
    /// 津波ヘッダー情報
    /// </summary>
    public class WavemaxTsunamiEntity : WavemaxEntity
    {
        /// <summary>
        /// 対象津波
        /// </summary>
        public string TargetTsunami { get; set; }

        /// <summary>
        ///  最大痕跡水位
        /// </summary>
        public string MaxLevel { get; set; }

        /// <summary>
        ///  最大津波高
        /// </summary>
        public string MaxTsunamiHeight { get; set; }

        /// <summary>
        /// 堤防高
        /// </summary>
        public string DikeHeight { get; set; }

        /// <summary>
        /// 津波の碎け残存率
        /// </summary>
        public TsunamiBreakFactor BreakFactor { get; set; }
    }
}
