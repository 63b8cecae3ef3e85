/*
 * Validates a longitude column as a real number between MinLon and MaxLon using the CsvColumnReal
 * checks. It can let blanks pass, and it replaces any failure message with one longitude-specific
 * message.
 */
using System.Collections.Generic;
using System.Linq;

using SinsuiCore.BuisinessLogic.Result;

namespace SinsuiCore.BuisinessLogic.Files.Columns
{
    /// <summary>
    /// 経度列
    /// </summary>
    class CsvColumnLongitude : CsvColumnReal
    {
        #region 座標リテラル

        /// <summary>
        /// These bounds are passed to the base class as its minimum and maximum value and are also
        /// written into the error message.
        /// </summary>
        public const double MinLon = 110.0;

        public const double MaxLon = 160.0;

        #endregion

        #region プロパティ

        /// <summary>
        /// 空白を許すか否か
        /// </summary>
        public bool IsNullable { get; set; }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// 入力チェック(経度)
        /// </summary>
        /// <param name="no">カラムのインデックス</param>
        public CsvColumnLongitude(int no)
            : this(no, false)
        { }

        /// <summary>
        /// 入力チェック(経度)
        /// </summary>
        /// <param name="no">カラムインデックス</param>
        /// <param name="nullable">空白可・不可</param>
        public CsvColumnLongitude(int no, bool nullable)
            : base(no, MinLon, MaxLon)
        {
            // The one-argument constructor passes false, so blanks go through the full check
            // unless nullable is true.
            IsNullable = nullable;
        }

        #endregion

        #region 入力チェック

        /// <summary>
        /// 入力チェック
        /// </summary>
        /// <param name="col">カラムの値</param>
        /// <returns>チェック結果</returns>
        public override List<FormatCheckResult> CheckFormat(string col)
        {
            // nullチェック
            if (IsNullable && string.IsNullOrEmpty(col))
            {
                // An empty list means the value passed, so a blank in a nullable column skips
                // every base check.
                return new List<FormatCheckResult>();
            }

            List<FormatCheckResult> results = base.CheckFormat(col);

            if (!IsOk(results))
            {
                // Each result keeps its code, line and column but gets the longitude message; for
                // example, an out-of-range "170.5" reports the range 110.0～160.0.
                return results.Select(r => new FormatCheckResult(r.Result, string.Format("経度は\"0.0\"形式で{0:0.0}～{1:0.0}の範囲を入力してください。", MinLon, MaxLon), r.LineNo, r.LineValue, r.ColNo)).ToList();
            }

            return results;
        }

        #endregion
    }
}
