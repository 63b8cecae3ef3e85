/*
 * Checks a column whose value must be one of a fixed set of code strings. It first reuses the
 * integer check with no length or value limits, so only the digit pattern applies. It then looks
 * for the value in Codes by exact string comparison. Either failure yields the same single NG,
 * which lists all the codes.
 */
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SinsuiCore.BuisinessLogic.Files.Columns
{
    /// <summary>
    /// コードリスト
    /// </summary>
    class CsvColumnCode : CsvColumnInt
    {
        /// <summary>
        /// コード文字列
        /// </summary>
        public string[] Codes { get; set; }

        public CsvColumnCode(int no, string[] codes) : base(no, null, null, null, null)
        {
            Codes = codes;
        }

        public override List<FormatCheckResult> CheckFormat(string col)
        {
            Func<FormatCheckResult> getInvalidResults =
              () => CreateCheckedInfoNg(string.Format("[{0}]のいずれかを入力してください。", string.Join(",", Codes)));

            List<FormatCheckResult> results = new List<FormatCheckResult>();
            //整数チェック
            var intCheckResults = base.CheckFormat(col);
            if (IsOk(intCheckResults))
            {//整数ならコードリストチェック
                // The comparison is on the raw text, so with Codes {"1","2"} the value "01" passes
                // the integer check but is rejected here.
                if (Codes.Contains(col) == false)
                {
                    //コードに存在しない
                    results.Add(getInvalidResults());
                }
            }
            else
            {//コードが整数でないので存在しない
                results.Add(getInvalidResults());
            }

            return results;
        }
    }
}
