using System.Collections.Generic;

namespace SinsuiCore.Converter
{
    /// <summary>
    /// ポリライン情報
    /// </summary>
    public class PolyLine
    {
        /// <summary>
        /// 属性
        /// </summary>
        public string Attr;

        /// <summary>
        /// 座標リスト
        /// </summary>
        public List<dPoint> Points;
    }
}
