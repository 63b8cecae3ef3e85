/*
 * Checks the layout of a storm-surge timeline CSV one row at a time, with rows numbered from 0.
 * Row 0 is a 5-column header, row 1 the point row, row 2 a 2-column header, row 3 the data count,
 * row 4 a 5-column header, and every later row a typhoon data row. The constructor replaces the
 * point and data definitions the base class provides and moves the count row. CheckFormatLine then
 * picks a definition by matching currentLineNo. The declared count and the number of data rows
 * seen go into the inherited dataCount and dataLineCount.
 */
using System.Collections.Generic;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Utility;

namespace SinsuiCore.BuisinessLogic.Files
{
    internal class CsvTimelineCaseTakashioFile : CsvTimelineCaseFile
    {
        /// <summary>
        /// Header row at row 0; only its column count is checked.
        /// </summary>
        protected LinePointTakashioHeaderDefine LinePointTakashioHeader = new LinePointTakashioHeaderDefine();

        protected LineDataCountHeaderDefine LineDataCountHeader = new LineDataCountHeaderDefine();

        protected LineDataHeaderDefine LineDataHeader = new LineDataHeaderDefine();

        public CsvTimelineCaseTakashioFile(string filePath) : base(filePath)
        {
            // Replacing the base point definition makes row 1 also validate the course name and
            // target typhoon columns.
            LinePoint = new LinePointTakashioDefine();
            // The count row moves to row 3 because row 2 holds the count header in this layout;
            // the rest of the count definition stays as the base class built it.
            LineDataCount.LineInfo.LineNo = 3;
            // Data rows start at row 5 and carry pressure, wind direction, wind speed and
            // sea-level columns.
            LineData = new LineDataTyphoonDefine();
        }

        protected override List<FormatCheckResult> CheckFormatLine(string[] cols)
        {
            // Header rows are checked for column count only, while the point, count and data rows
            // also have each column validated against their column definitions.
            if (currentLineNo == LinePointTakashioHeader.LineInfo.LineNo) {
                return CheckFormatLine(cols, LinePointTakashioHeader.LineInfo.ColCount);
            } else if (currentLineNo == LinePoint.LineInfo.LineNo) {
                return CheckFormatLine(cols, LinePoint.LineInfo.ColCount, LinePoint.LineInfo.ColInfos);
            } else if (currentLineNo == LineDataCountHeader.LineInfo.LineNo) {
                return CheckFormatLine(cols, LineDataCountHeader.LineInfo.ColCount);
            } else if (currentLineNo == LineDataCount.LineInfo.LineNo) {
                var results = CheckFormatLine(cols, LineDataCount.LineInfo.ColCount, LineDataCount.LineInfo.ColInfos);
                // The count is parsed only after the row passes its column checks, so a bad value
                // leaves dataCount unchanged instead of throwing from int.Parse.
                if (IsOk(results)) {
                    dataCount = int.Parse(cols[LineDataCount.Col.DataCount.ColumnNo]);
                }

                return results;
            } else if (currentLineNo == LineDataHeader.LineInfo.LineNo) {
                return CheckFormatLine(cols, LineDataHeader.LineInfo.ColCount);
            } else {
                // Any row number not matched above counts as a data row, and it is counted before
                // it is validated, so a failing row still adds to dataLineCount; rows 5, 6 and 7
                // give a dataLineCount of 3.
                dataLineCount++;
                return CheckFormatLine(cols, LineData.LineInfo.ColCount, LineData.LineInfo.ColInfos);
            }
        }

        protected class LinePointTakashioHeaderDefine : CsvFile.BaseLineDefine
        {
            public LinePointTakashioHeaderDefine()
            {
                this.LineInfo = new CsvLine(0, 5);
            }
        }

        protected class LinePointTakashioDefine : LinePointDefine
        {
            public LinePointTakashioDefine()
            {
                this.Col = new ColTakashioDefine();
                this.LineInfo = new CsvLine(1, Col);
            }

            /// <summary>
            /// Adds the course name at column 3 and the target typhoon at column 4 to the inherited
            /// point columns; the typhoon value is checked against Constant.TakashioCaseFormat.
            /// </summary>
            public new class ColTakashioDefine : LinePointDefine.ColDefine
            {
                /// <summary>
                /// コース名
                /// </summary>
                public CsvColumn CourseName = new CsvColumnStr(3, 1, null, false, true, null);

                /// <summary>
                /// 対象台風
                /// </summary>
                public CsvColumn TargetTyphoon = new CsvColumnStr(4, 7, 7, true, false, Constant.TakashioCaseFormat);
            }
        }

        protected class LineDataCountHeaderDefine : CsvFile.BaseLineDefine
        {
            public LineDataCountHeaderDefine()
            {
                this.LineInfo = new CsvLine(2, 2);
            }
        }

        protected class LineDataHeaderDefine : CsvFile.BaseLineDefine
        {
            public LineDataHeaderDefine()
            {
                this.LineInfo = new CsvLine(4, 5);
            }
        }

        protected class LineDataTyphoonDefine : LineDataDefine
        {
            public LineDataTyphoonDefine()
            {
                this.Col = new ColTyphoonDefine();
                this.LineInfo = new CsvLine(5, Col);
            }

            /// <summary>
            /// Adds columns 1 to 4 to the inherited data columns; column 2 is read as a wind
            /// direction value.
            /// </summary>
            public new class ColTyphoonDefine : ColDefine
            {
                /// <summary>
                /// 気圧
                /// </summary>
                public CsvColumn AtmosphericPressure = new CsvColumnInt(1, 1, null, 0);

                /// <summary>
                /// 風向(10:北の風 ～ 80:東北東の風)
                /// </summary>
                public CsvColumn WindDirection = new CsvColumnDirection(2);

                /// <summary>
                /// 風速
                /// </summary>
                public CsvColumn WindSpeed = new CsvColumnReal(3, 1, null, 0);

                /// <summary>
                /// 海面変動量
                /// </summary>
                public CsvColumn SeaLevel = new CsvColumnReal(4, 1, null);
            }
        }
    }
}
