using System;
using System.Collections.Generic;
using System.IO;
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;

namespace SinsuiCore.BuisinessLogic.Files
{
    class CsvTimelineCaseFile : CsvFile
    {
        protected class LinePointDefine : BaseLineDefine
        {
            public ColDefine Col = new ColDefine();

            public LinePointDefine()
            {
                LineInfo = new CsvLine(0, Col);
            }

            public class ColDefine : BaseColDefine
            {
                public CsvColumn PointLongitude = new CsvColumnLongitude(0);
                public CsvColumn PointLatitude = new CsvColumnLatitude(1);
                public CsvColumn PointName = new CsvColumnStr(2, 1, null, false);
            }
        }

        protected class LineDataCountDefine : BaseLineDefine
        {
            public ColDefine Col = new ColDefine();

            public LineDataCountDefine()
            {
                LineInfo = new CsvLine(3, Col);
            }

            public class ColDefine : BaseColDefine
            {
                public CsvColumn DataCount = new CsvColumnInt(0, 1, null, 1);
                public CsvColumn TimeInterval = new CsvColumnInt(1, 1, null, 0);
            }
        }

        protected class LineDataDefine : BaseLineDefine
        {
            public ColDefine Col = new ColDefine();

            public LineDataDefine()
            {
                LineInfo = new CsvLine(5, Col);
            }

            public class ColDefine : BaseColDefine
            {
                public CsvColumn Time = new CsvColumnDateTime(0);
            }
        }

        protected LinePointDefine LinePoint = new LinePointDefine();
        protected LineDataCountDefine LineDataCount = new LineDataCountDefine();
        protected LineDataDefine LineData = new LineDataDefine();

        /// <summary>
        /// Declared count from the count line; it stays 0 when that line fails its check.
        /// </summary>
        protected int dataCount = 0;
        /// <summary>
        /// Incremented for each line handled as data, pass or fail.
        /// </summary>
        protected int dataLineCount = 0;

        public CsvTimelineCaseFile(string filePath) : base(filePath)
        {
        }

        /// <summary>
        /// The comparison has to follow base.CheckFormatLines, after the counters have been set;
        /// for example, a count of 3 with 2 data lines adds one NG result.
        /// </summary>
        protected override List<FormatCheckResult> CheckFormatLines(StreamReader reader)
        {
            var ret = base.CheckFormatLines(reader);

            if (dataCount != dataLineCount)
            {
                var message = "データ数とデータ行数が一致しません。データ数、データ行のいずれかを修正してください。";
                ret.Add(new FormatCheckResult(ResultCode.NG, message));
            }

            return ret;
        }

        protected override List<FormatCheckResult> CheckFormatLine(string[] cols)
        {
            if (currentLineNo == LinePoint.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, LinePoint.LineInfo.ColCount, LinePoint.LineInfo.ColInfos);
            }
            else if (currentLineNo == LineDataCount.LineInfo.LineNo)
            {
                var ret = CheckFormatLine(cols, LineDataCount.LineInfo.ColCount, LineDataCount.LineInfo.ColInfos);
                // The count is parsed only when the check passes, so Int32.Parse reads a value the
                // DataCount column accepted.
                if (IsOk(ret))
                {
                    dataCount = Int32.Parse(cols[LineDataCount.Col.DataCount.ColumnNo]);
                }
                return ret;
            }
            else
            {
                dataLineCount++;
                return CheckFormatLine(cols, LineData.LineInfo.ColCount, LineData.LineInfo.ColInfos);
            }
        }
    }
}
