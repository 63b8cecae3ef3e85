/*
 * Checks a column that must hold a date in the Format pattern, parsed exactly under the current
 * culture. When AllowEmpty is set, an empty or null value passes with no results. Otherwise empty
 * input, or text that does not match Format exactly, gives one NG naming the expected pattern.
 */
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using SinsuiCore.Common;

namespace SinsuiCore.BuisinessLogic.Files.Columns
{
    /// <summary>
    /// 日付列
    /// </summary>
    class CsvColumnDate : CsvColumn
    {
        public CsvColumnDate(int no, bool allowEmpty) : base(no)
        {
            AllowEmpty = allowEmpty;
        }
        /// <summary>
        /// Format can be replaced after construction; both the parse and the error message read it
        /// at check time.
        /// </summary>
        public string Format { get; set; } = "yyyyMMdd";

        public override List<FormatCheckResult> CheckFormat(string col)
        {
            var results = new List<FormatCheckResult>();

            if (AllowEmpty && string.IsNullOrEmpty(col))
            {
                return results;
            }

            CultureInfo cp = CultureInfo.CurrentCulture;

            DateTimeStyles dtStyle = DateTimeStyles.None;
            if (string.IsNullOrEmpty(col) ||
                DateTime.TryParseExact(col, Format, cp, dtStyle, out DateTime dt) == false)
            {
                results.Add(CreateCheckedInfoNg($"\"{Format}\"形式で入力してください。"));
            }

            return results;
        }
    }
}
