/*
 * Validates a CSV column as a real number: first its character length, then that it parses as a
 * double, then its value range, stopping at the first failure. The list is empty on success and
 * holds exactly one result on failure; CsvColumnLongitude builds on this and rewrites the
 * messages.
 */
using System.Collections.Generic;

using SinsuiCore.BuisinessLogic.Result;

namespace SinsuiCore.BuisinessLogic.Files.Columns
{
    /// <summary>
    /// 実数値列
    /// </summary>
    class CsvColumnReal : CsvColumn
    {
        #region プロパティ

        /// <summary>
        /// 入力最小値
        /// </summary>
        public double? MinValue { get; set; }

        /// <summary>
        /// 入力最大値
        /// </summary>
        public double? MaxValue { get; set; }

        /// <summary>
        /// 入力最小桁数
        /// </summary>
        public int? MinLength { get; set; } = 1;

        /// <summary>
        /// 入力最大桁数
        /// </summary>
        public int? MaxLength { get; set; } = int.MaxValue;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// 入力チェック(実数値)
        /// </summary>
        /// <param name="no">カラムインデックス</param>
        /// <param name="minVal">入力許可する最小値</param>
        /// <param name="maxVal">入力許可する最大値</param>
        public CsvColumnReal(int no, double? minVal = null, double? maxVal = null)
            : base(no)
        {
            // The bounds are nullable and are passed as given to CheckFormatIntRange; this
            // constructor keeps the length defaults of 1 to int.MaxValue.
            MinValue = minVal;
            MaxValue = maxVal;
        }

        /// <summary>
        /// 入力チェック(実数値)
        /// </summary>
        /// <param name="no">カラムインデックス</param>
        /// <param name="minLen">入力許可する最小桁数</param>
        /// <param name="maxLen">入力許可する最大桁数</param>
        /// <param name="minVal">入力許可する最小値</param>
        /// <param name="maxVal">入力許可する最大値</param>
        public CsvColumnReal(int no, int? minLen, int? maxLen, double? minVal, double? maxVal)
            : this(no, minVal, maxVal)
        {
            // Unlike the defaults, this constructor lets either length limit be null.
            MinLength = minLen;
            MaxLength = maxLen;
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
            List<FormatCheckResult> results = new List<FormatCheckResult>();

            // 桁数チェック
            FormatCheckResult lengthCheckResult = CheckFormatColLength(col, MinLength, MaxLength);
            // A length failure ends the check before parsing, so its result is the only one
            // returned.
            if (lengthCheckResult.Result != ResultCode.OK)
            {
                results.Add(lengthCheckResult);
                return results;
            }

            // 数値に変換できるか
            if (!string.IsNullOrEmpty(col))
            {
                // デフォルトがdoubleなのでdoubleでチェック
                double num;
                // double.TryParse reads the text with the current culture; text such as "abc"
                // stops here with a request for a number.
                if (!double.TryParse(col, out num))
                {
                    results.Add(CreateCheckedInfoNg("数値を入力してください。"));
                    return results;
                }

                // 範囲チェック
                FormatCheckResult rangeCheckResult = CheckFormatIntRange(col, MinValue, MaxValue);
                // The range check receives the original string, not the parsed number, along with
                // the nullable bounds.
                if (rangeCheckResult.Result != ResultCode.OK)
                {
                    results.Add(rangeCheckResult);
                    return results;
                }
            }

            // An empty value that passes the length check skips parsing and the range check, so it
            // returns an empty list.
            return results;
        }

        #endregion
    }
}
