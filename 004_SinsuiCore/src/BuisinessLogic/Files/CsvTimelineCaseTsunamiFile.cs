using System;
using System.Collections.Generic;
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;

namespace SinsuiCore.BuisinessLogic.Files
{
    class CsvTimelineCaseTsunamiFile : CsvTimelineCaseFile
    {
        protected class LinePointTsunamiHeaderDefine : BaseLineDefine
        {
            public LinePointTsunamiHeaderDefine()
            {
                LineInfo = new CsvLine(0, 4);
            }
        }

        protected class LinePointTsunamiDefine : LinePointDefine
        {
            public LinePointTsunamiDefine() : base()
            {
                Col = new ColTsunamiDefine();
                LineInfo = new CsvLine(1, Col);
            }

            /// <summary>
            /// Keeps longitude, latitude and name in columns 0 to 2 and adds column 3.
            /// </summary>
            public class ColTsunamiDefine : ColDefine
            {
                public CsvColumn TargetTsunami = new CsvColumnStr(3, 7, 7, true, false, Constant.TsunamiCaseFormat);
            }
        }

        protected class LineSurfaceFluctuationTimeHeaderDefine : BaseLineDefine
        {
            public LineSurfaceFluctuationTimeHeaderDefine()
            {
                LineInfo = new CsvLine(2, 2);
            }
        }

        protected class LineMaxWaveArrivalTimeHeaderDefine : BaseLineDefine
        {
            public LineMaxWaveArrivalTimeHeaderDefine()
            {
                LineInfo = new CsvLine(4, 2);
            }
        }

        protected class LineOtherTimeHeaderDefine : BaseLineDefine
        {
            public LineOtherTimeHeaderDefine()
            {
                LineInfo = new CsvLine(6, 2);
            }
        }

        protected class LineTimeTideLevelDefine : BaseLineDefine
        {
            public ColDefine Col = new ColDefine();

            public LineTimeTideLevelDefine(int lineno)
            {
                Col = new ColDefine();
                LineInfo = new CsvLine(lineno, Col);
            }

            public class ColDefine : BaseColDefine
            {
                public CsvColumn Time = new CsvColumnDateTime(0);
                public CsvColumn TideLevel = new CsvColumnReal(1, 1, null, 0);
            }
        }

        protected class LineDataCountHeaderDefine : BaseLineDefine
        {
            public LineDataCountHeaderDefine()
            {
                LineInfo = new CsvLine(8, 2);
            }
        }

        protected class LineDataTsunamiHeaderDefine : BaseLineDefine
        {
            public LineDataTsunamiHeaderDefine()
            {
                LineInfo = new CsvLine(10, 2);
            }
        }

        protected class LineDataTsunamiDefine : LineDataDefine
        {
            public LineDataTsunamiDefine() : base()
            {
                Col = new ColTsunamiDefine();
                LineInfo = new CsvLine(11, Col);
            }

            public class ColTsunamiDefine : ColDefine
            {
                public CsvColumn TideLevel = new CsvColumnReal(1, 1, null, 0);
            }
        }

        protected LinePointTsunamiHeaderDefine LinePointTsunamiHeader = new LinePointTsunamiHeaderDefine();
        protected LineSurfaceFluctuationTimeHeaderDefine LineSurfaceFluctuationTimeHeader = new LineSurfaceFluctuationTimeHeaderDefine();
        protected LineTimeTideLevelDefine LineSurfaceFluctuationTime = new LineTimeTideLevelDefine(3);
        protected LineMaxWaveArrivalTimeHeaderDefine LineMaxWaveArrivalTimeHeader = new LineMaxWaveArrivalTimeHeaderDefine();
        protected LineTimeTideLevelDefine LineMaxWaveArrivalTime = new LineTimeTideLevelDefine(5);
        protected LineOtherTimeHeaderDefine LineOtherTimeHeader = new LineOtherTimeHeaderDefine();
        protected LineTimeTideLevelDefine LineOtherTime = new LineTimeTideLevelDefine(7);
        protected LineDataCountHeaderDefine LineDataCountHeader = new LineDataCountHeaderDefine();
        protected LineDataTsunamiHeaderDefine LineDataTsunamiHeader = new LineDataTsunamiHeaderDefine();

        /// <summary>
        /// Field initializers and the base constructor have already built the plain definitions, so
        /// the point and data definitions are replaced here and the count line is moved from 3 to 9
        /// in place. CheckFormatLine and the inherited count comparison read these fields, so the
        /// changes must be made before any check runs.
        /// </summary>
        public CsvTimelineCaseTsunamiFile(string filePath) : base(filePath)
        {
            LinePoint = new LinePointTsunamiDefine();
            LineDataCount.LineInfo.LineNo = 9;
            LineData = new LineDataTsunamiDefine();
        }

        /// <summary>
        /// Tests positions 0 to 10 in order, checking each header only for its column count; any
        /// other line, from 11 onward, is a data line.
        /// </summary>
        protected override List<FormatCheckResult> CheckFormatLine(string[] cols)
        {
            if (currentLineNo == LinePointTsunamiHeader.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, LinePointTsunamiHeader.LineInfo.ColCount);
            }
            else if (currentLineNo == LinePoint.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, LinePoint.LineInfo.ColCount, LinePoint.LineInfo.ColInfos);
            }
            else if (currentLineNo == LineSurfaceFluctuationTimeHeader.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, LineSurfaceFluctuationTimeHeader.LineInfo.ColCount);
            }
            else if (currentLineNo == LineSurfaceFluctuationTime.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, LineSurfaceFluctuationTime.LineInfo.ColCount, LineSurfaceFluctuationTime.LineInfo.ColInfos);
            }
            else if (currentLineNo == LineMaxWaveArrivalTimeHeader.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, LineMaxWaveArrivalTimeHeader.LineInfo.ColCount);
            }
            else if (currentLineNo == LineMaxWaveArrivalTime.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, LineMaxWaveArrivalTime.LineInfo.ColCount, LineMaxWaveArrivalTime.LineInfo.ColInfos);
            }
            else if (currentLineNo == LineOtherTimeHeader.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, LineOtherTimeHeader.LineInfo.ColCount);
            }
            else if (currentLineNo == LineOtherTime.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, LineOtherTime.LineInfo.ColCount, LineOtherTime.LineInfo.ColInfos);
            }
            else if (currentLineNo == LineDataCountHeader.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, LineDataCountHeader.LineInfo.ColCount);
            }
            else if (currentLineNo == LineDataCount.LineInfo.LineNo)
            {
                // The column count and column types are checked here, as in the base class.
                var ret = CheckFormatLine(cols, LineDataCount.LineInfo.ColCount, LineDataCount.LineInfo.ColInfos);
                // A failed count line leaves dataCount at 0, and the inherited comparison then
                // reports a mismatch unless there are no data lines.
                if (IsOk(ret))
                {
                    dataCount = Int32.Parse(cols[LineDataCount.Col.DataCount.ColumnNo]);
                }
                return ret;
            }
            else if (currentLineNo == LineDataTsunamiHeader.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, LineDataTsunamiHeader.LineInfo.ColCount);
            }
            else
            {
                dataLineCount++;
                return CheckFormatLine(cols, LineData.LineInfo.ColCount, LineData.LineInfo.ColInfos);
            }
        }
    }
}
