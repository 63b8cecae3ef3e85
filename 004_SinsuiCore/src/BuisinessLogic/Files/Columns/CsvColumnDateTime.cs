/*
 * Checks a date-and-time column the same way as the date column, but with a minute-precision
 * pattern. It also offers a Parse helper that turns a value into a DateTime. Parse uses the same
 * Format and the current culture's formats, so a value that passed CheckFormat parses under the
 * same pattern.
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
    /// 日付時刻列
    /// </summary>
    class CsvColumnDateTime : CsvColumn
    {
        public CsvColumnDateTime(int no, bool allowEmpty) : base(no)
        {
            AllowEmpty = allowEmpty;
        }

        public string Format { get; set; } = "yyyyMMddHHmm";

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

        /// <summary>
        /// Empty or null gives null, which lets an optional column map to a missing time. Any other
        /// text must match Format exactly, because ParseExact throws FormatException on a mismatch.
        /// </summary>
        public DateTime? Parse(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            return DateTime.ParseExact(value, Format, DateTimeFormatInfo.CurrentInfo);
        }
    }
}
