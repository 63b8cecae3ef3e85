/*
 * Checks a column that must equal a fixed text, compared case-insensitively by upper-casing both
 * sides. An empty or null FixValue accepts anything; a mismatch returns a single NG quoting the
 * expected text.
 */
using SinsuiCore.BuisinessLogic.Result;
using System;
using System.Collections.Generic;

namespace SinsuiCore.BuisinessLogic.Files.Columns
{
    /// <summary>
    /// 固定文字列
    /// </summary>
    class CsvColumnFix : CsvColumn
    {
        public string FixValue { get; set; }

        public CsvColumnFix(int no, string fixValue) : base(no)
        {
            FixValue = fixValue;
        }

        public override List<FormatCheckResult> CheckFormat(string col)
        {
            var results = new List<FormatCheckResult>();

            if (string.IsNullOrEmpty(FixValue) == false)
            {
                // Upper-casing both sides lets "abc" match a FixValue of "ABC".
                if (FixValue.ToUpper().Equals(col.ToUpper()) == false)
                {
                    return new List<FormatCheckResult>() {
                        CreateCheckedInfoNg($"\"{FixValue}\" と入力してください。")
                    };
                }
            }

            return results;
        }
    }
}
