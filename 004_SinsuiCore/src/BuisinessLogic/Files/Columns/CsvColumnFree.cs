/*
 * Defines a column with no restriction: every value, including empty or null, returns an empty
 * list, which IsOk treats as passing.
 */
using SinsuiCore.BuisinessLogic.Result;
using System.Collections.Generic;

namespace SinsuiCore.BuisinessLogic.Files.Columns
{
    /// <summary>
    /// 自由入力列
    /// </summary>
    class CsvColumnFree : CsvColumn
    {
        public CsvColumnFree(int no) : base(no)
        {

        }

        public override List<FormatCheckResult> CheckFormat(string col)
        {
            return new List<FormatCheckResult>();
        }
    }
}
