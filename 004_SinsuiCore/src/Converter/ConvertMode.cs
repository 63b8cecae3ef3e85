namespace SinsuiCore.Converter
{
    /// <summary>
    /// Members keep their declared order; adding one in the middle shifts the numeric values of
    /// those after it.
    /// </summary>
    public enum ConvertMode
    {
        /// <summary>
        /// 最大水位
        /// </summary>
        Depth,

        /// <summary>
        /// 最大流速
        /// </summary>
        Speed,

        /// <summary>
        /// 津波到達時間
        /// </summary>
        Time,
      
        /// <summary>
        /// 最大水位上昇域
        /// </summary>
        Dzone,

        /// <summary>
        /// 細密波高
        /// </summary>
        Highestwl
    }
}
