/*
 * Base definition of one CSV column. It holds the column's position and whether an empty value is
 * allowed, and it offers protected check helpers that subclasses combine in their CheckFormat
 * overrides. Each helper returns a single FormatCheckResult, either OK or an NG built by
 * CreateCheckedInfoNg, which puts the column number on the result. CsvColumnInt, for example, runs
 * the helpers one after another and stops at the first NG. IsOk then tells whether a result list
 * holds any non-OK entry.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Utility;

namespace SinsuiCore.BuisinessLogic.Files.Columns
{
    /// <summary>
    /// CSV列の情報
    /// </summary>
    public class CsvColumn
    {
        #region プロパティ

        /// <summary>
        /// 列番号
        /// </summary>
        public int ColumnNo { get; set; }

        /// <summary>
        /// 空欄許可するか
        /// </summary>
        public bool AllowEmpty { get; set; }
        #endregion

        #region 初期化処理

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="no">列番号。列はここで指定した順に並べる</param>
        public CsvColumn(int no)
        {
            // ColumnNo is also the index used to pick this column's value out of a split line, and
            // the number attached to every NG result from this column.
            ColumnNo = no;
        }

        #endregion

        #region パブリック処理

        /// <summary>
        /// 該当情報のフォーマットチェックを行う
        /// </summary>
        /// <param name="col">列の値</param>
        /// <returns>列チェック結果</returns>
        public virtual List<FormatCheckResult> CheckFormat(string col)
        {
            // The base check accepts every value. It returns one default-constructed result, not
            // an empty list, while several subclasses return an empty list on success.
            return new List<FormatCheckResult>() {
                new FormatCheckResult()
            };
        }

        #endregion

        #region 内部処理

        /// <summary>
        /// 半角全角チェックを行う
        /// </summary>
        /// <param name="col">チェック対象</param>
        /// <param name="narrow">半角文字</param>
        /// <param name="wide">全角文字</param>
        /// <returns></returns>
        protected FormatCheckResult CheckFormatColNarrowWide(string col, bool narrow, bool wide)
        {
            // Only two combinations restrict input: narrow without wide demands half-width text,
            // and wide without narrow demands full-width text. When both flags are true or both
            // are false, any value passes without Util being called.
            if (narrow == true)
            {
                if (wide == false)
                {
                    //半角のみ
                    if (Util.IsNarrow(col) == false)
                    {
                        return CreateCheckedInfoNg("半角のみで入力してください。");
                    }
                }
            }
            else
            {
                if (wide == true)
                {
                    //全角のみ
                    if (Util.IsWide(col) == false)
                    {
                        return CreateCheckedInfoNg("全角のみで入力してください。");
                    }
                }
            }
            return new FormatCheckResult(ResultCode.OK);
        }

        /// <summary>
        /// 文字数チェックを行う
        /// </summary>
        /// <param name="col">チェック対象</param>
        /// <param name="min">最小値</param>
        /// <param name="max">最大値</param>
        /// <returns></returns>
        protected FormatCheckResult CheckFormatColLength(string col, int? min, int? max)
        {
            // A null value is measured as length 0, so it is judged the same as an empty string.
            int len = col?.Length ?? 0;
            if (min != null)
            {
                // With a minimum of 0, an empty value passes at once and the max check is skipped.
                // Example: min 5, max 5 and "123" give length 3 < 5, so the NG reads
                // "5文字以上入力してください。".
                if (min == 0 && len == 0) return new FormatCheckResult(ResultCode.OK);

                if (len < min)
                {
                    return CreateCheckedInfoNg($"{min}文字以上入力してください。");
                }
            }
            if (max != null)
            {
                if (len > max)
                {
                    return CreateCheckedInfoNg($"{max}文字以下で入力してください。");
                }
            }
            return new FormatCheckResult(ResultCode.OK);
        }

        /// <summary>
        /// 整数値範囲チェックを行う
        /// </summary>
        /// <param name="col">チェック対象</param>
        /// <param name="min">最小値</param>
        /// <param name="max">最大値</param>
        /// <returns></returns>
        protected FormatCheckResult CheckFormatIntRange(string col, int? min, int? max)
        {
            // Null or empty values skip the range check and pass. A non-empty value must already
            // be integer text, since long.Parse throws FormatException otherwise; CsvColumnInt
            // runs its digit pattern check before calling this. Parsing to long lets values beyond
            // int range still be compared with the int limits.
            if (string.IsNullOrEmpty(col) == false)
            {
                if (min != null && long.Parse(col) < min)
                {
                    return CreateCheckedInfoNg($"{min}以上の値を入力してください。");
                }
                if (max != null && long.Parse(col) > max)
                {
                    return CreateCheckedInfoNg($"{max}以下の値を入力してください。");
                }
            }

            return new FormatCheckResult(ResultCode.OK);
        }

        /// <summary>
        /// 実数値値範囲チェックを行う
        /// </summary>
        /// <param name="col">チェック対象</param>
        /// <param name="min">最小値</param>
        /// <param name="max">最大値</param>
        /// <returns></returns>
        protected FormatCheckResult CheckFormatIntRange(string col, double? min, double? max)
        {
            // Same flow as the integer overload, chosen by overload resolution when the limits are
            // double?. The limits are shown with one decimal, so a minimum of 10 appears as
            // "10.0以上の値を入力してください。".
            if (string.IsNullOrEmpty(col) == false)
            {
                if (min != null && double.Parse(col) < min)
                {
                    return CreateCheckedInfoNg($"{min:0.0}以上の値を入力してください。");
                }
                if (max != null && double.Parse(col) > max)
                {
                    return CreateCheckedInfoNg($"{max:0.0}以下の値を入力してください。");
                }
            }

            return new FormatCheckResult(ResultCode.OK);
        }

        /// <summary>
        /// フォーマットチェックを行う
        /// </summary>
        /// <param name="col">チェック対象</param>
        /// <param name="format">フォーマット</param>
        /// <returns></returns>
        protected FormatCheckResult CheckFormatColFormat(string col, string format)
        {
            // An empty or null pattern disables the check. Otherwise Regex.IsMatch looks for a
            // match anywhere in the value, so a pattern needs ^ and $ anchors to constrain the
            // whole string.
            if (string.IsNullOrEmpty(format) == false && Regex.IsMatch(col, format) == false)
            {
                return CreateCheckedInfoNg($"「{format}」形式で入力してください。");
            }
            return new FormatCheckResult(ResultCode.OK);
        }
        /// <summary>
        /// 検査エラー情報作成
        /// </summary>
        /// <param name="msg">エラーメッセージ</param>
        /// <returns></returns>
        protected FormatCheckResult CreateCheckedInfoNg(string msg)
        {
            // Every NG built here carries this column's ColumnNo, which callers use to find the
            // results for a given column.
            return new FormatCheckResult(ResultCode.NG, msg, ColumnNo);
        }
        /// <summary>
        /// OKか判定
        /// </summary>
        /// <param name="results">判定するList</param>
        /// <returns></returns>
        protected bool IsOk(List<FormatCheckResult> results)
        {
            // An empty list counts as OK, because Any finds nothing to reject.
            if (results.Any(r => r.Result != ResultCode.OK))
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
