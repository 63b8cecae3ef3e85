using LegendLib;

namespace SinsuiCore.BuisinessLogic.Convert
{
    /// <summary>
    /// 等高線の変換情報
    /// </summary>
    public class ContourConvertInfo
    {
        /// <summary>
        /// 変換前のファイルパス
        /// </summary>
        public string SourceFile { get; set; }

        /// <summary>
        /// 変換後のファイルパス
        /// </summary>
        public string DestFile { get; set; }

        /// <summary>
        /// 等高線凡例ファイルパス
        /// </summary>
        public string ContourLegendFilePath { get; set; }

        /// <summary>
        /// 凡例の種類
        /// </summary>
        public LegendType type { get; set; }
    }
}
