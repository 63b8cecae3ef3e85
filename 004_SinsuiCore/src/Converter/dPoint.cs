namespace SinsuiCore.Converter
{
    /// <summary>
    /// 2次元の実数点
    /// </summary>
    public class dPoint
    {
        /// <summary>
        /// X座標値
        /// </summary>
        public double X;

        /// <summary>
        /// Y座標値
        /// </summary>
        public double Y;

        /// <summary>
        /// 一致判定
        /// </summary>
        /// <param name="point">判定対象ポイント</param>
        /// <returns>一致判定結果</returns>
        public virtual bool Equals(dPoint point)
        {
            // Exact comparison: points differing by any rounding amount are unequal.
            if (X != point.X) return false;
            if (Y != point.Y) return false;
            return true;
        }
    }
}
