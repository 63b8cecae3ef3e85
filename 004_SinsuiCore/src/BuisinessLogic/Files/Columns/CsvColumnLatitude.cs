/*
 * Checks a latitude column by delegating to the real-number column with limits 10 and 60, then
 * replacing every failure message with one range message. With IsNullable set, an empty or null
 * value passes before the base check runs.
 */
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Utility;
using System.Collections.Generic;
using System.Linq;

namespace SinsuiCore.BuisinessLogic.Files.Columns
{
    /// <summary>
    /// 緯度列
    /// </summary>
    class CsvColumnLatitude : CsvColumnReal
    {
        #region 定数

        public const double MinLat = 10;
        public const double MaxLat = 60;

        #endregion

        public bool IsNullable { get; set; }


        public CsvColumnLatitude(int no) : this(no, false) { }
        public CsvColumnLatitude(int no, bool nullable) : base(no, MinLat, MaxLat)
        {
            IsNullable = nullable;
        }

        public override List<FormatCheckResult> CheckFormat(string col)
        {
            if (IsNullable && string.IsNullOrEmpty(col))
            {
                return new List<FormatCheckResult>();
            }

            var baseResults = base.CheckFormat(col);
            //範囲チェックエラー情報が異なるので再作成
            if (IsOk(baseResults) == false)
            {
                // Every result in the list, OK or not, is rebuilt with its code, line and column
                // data kept and the shared text, which shows the limits as "10.0～60.0".
                return baseResults.Select(r =>
                    new FormatCheckResult(r.Result,
                        $"緯度は\"0.0\"形式で{MinLat:0.0}～{MaxLat:0.0}の範囲を入力してください。",
                        r.LineNo, r.LineValue, r.ColNo)
                ).ToList();
            }

            return baseResults;
        }
    }
}
