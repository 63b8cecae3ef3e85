namespace SinsuiCore.BuisinessLogic.Convert
{
    /// <summary>
    /// 小水CSVから浸水想定区域図及び浸水継続時間へコンバートするフォルダ名
    /// </summary>
    public class MeshConvertInfo
    {
        #region プロパティ

        /// <summary>
        /// メッシュの変形元フォルダ
        /// </summary>
        public string SourceFolder { get; set; }

        /// <summary>
        /// 浸水深凡例ファイルパス
        /// </summary>
        public string FloodDepthLegendPath { get; set; }

        /// <summary>
        /// 流速凡例ファイルパス
        /// </summary>
        public string FlowSpeedLegendPath { get; set; }

        #endregion
    }
}
