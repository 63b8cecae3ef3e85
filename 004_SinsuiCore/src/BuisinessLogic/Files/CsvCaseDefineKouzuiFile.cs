/*
 * Describes the layout of the BREAK_POINT.CSV case-definition file and checks it row by row. Rows
 * 0 and 1 are a header row and a coordinate row defined here, and the inherited line definitions
 * follow at rows 2 to 7. The base class reports the current row number, and CheckFormatLine picks
 * a definition by that number. After the coordinate row passes its check, its values become the
 * Header entity.
 */
using System.Collections.Generic;
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.BuisinessLogic.Entities;
using MeshLib.Entity;
using SinsuiCore.Extensions;

namespace SinsuiCore.BuisinessLogic.Files
{
    public class CsvCaseDefineKouzuiFile : CsvCaseDefineFile
    {
        public const string FileName = @"BREAK_POINT.CSV";

        /// <summary>
        /// The inherited line definitions start at row 2 because rows 0 and 1 hold the header and
        /// coordinate rows. Each of their header rows sits directly above its value row (2/3, 4/5,
        /// 6/7).
        /// </summary>
        public CsvCaseDefineKouzuiFile(string filePath)
            : base(filePath)
        {
            LineMaxDataHeader.LineInfo.LineNo = 2;
            LineMaxData.LineInfo.LineNo = 3;

            LineDataCountHeader.LineInfo.LineNo = 4;
            LineDataCount.LineInfo.LineNo = 5;

            LineDataHeader.LineInfo.LineNo = 6;
            LineData.LineInfo.LineNo = 7;
        }

        /// <summary>
        /// Row 0 of the file, built as CsvLine(0, 3) with no per-column definitions.
        /// </summary>
        private LineCoordinateHeaderDefine LineCoordinateHeader = new LineCoordinateHeaderDefine();
        private class LineCoordinateHeaderDefine : BaseLineDefine
        {
            public LineCoordinateHeaderDefine()
            {
                LineInfo = new CsvLine(0, 3);
            }
        }
        /// <summary>
        /// Row 1 of the file, whose three columns are longitude, latitude and symbol mark code.
        /// </summary>
        private LineCoordinateDefine LineCoordinate = new LineCoordinateDefine();
        private class LineCoordinateDefine : BaseLineDefine
        {
            public ColDefine Col = new ColDefine();
            public LineCoordinateDefine()
            {
                LineInfo = new CsvLine(1, Col);
            }

            public class ColDefine : BaseColDefine
            {
                public CsvColumn Longitude = new CsvColumnLongitude(0);
                public CsvColumn Latitude = new CsvColumnLatitude(1);
                /// <summary>
                /// The accepted codes are the integer values of four SymbolMark members, turned
                /// into strings.
                /// </summary>
                public CsvColumn SymbolMarkNo = new CsvColumnCode(2, ((int)SymbolMark.Kasen1).ToString(), ((int)SymbolMark.Kasen2).ToString(), ((int)SymbolMark.Kaigan).ToString(), ((int)SymbolMark.BetteAri).ToString());
            }
        }

        /// <summary>
        /// Rows 0 and 1 are matched by their row number. Every other row goes to the data-line
        /// check.
        /// </summary>
        protected override List<FormatCheckResultInfo> CheckFormatLine(string[] cols)
        {
            //記号と座標ヘッダなら
            if (CurrentLineNo == LineCoordinateHeader.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, LineCoordinateHeader.LineInfo.ColCount, LineCoordinateHeader.LineInfo.ColInfos);
            }
            //記号と座標なら
            if (CurrentLineNo == LineCoordinate.LineInfo.LineNo)
            {
                // Header is assigned only when this row passes its check, so ColsToHeaderEntity
                // can parse columns that have already been validated.
                List<FormatCheckResultInfo> result = CheckFormatLine(cols, LineCoordinate.LineInfo.ColCount, LineCoordinate.LineInfo.ColInfos);
                //正常だったら
                if (IsOK(result))
                {
                    //ヘッダを作る
                    Header = ColsToHeaderEntity(cols);
                }

                return result;
            }

            //データならデータのチェックへ
            return CheckFormatDataLine(cols);
        }

        /// <summary>
        /// ヘッダクラスに変換する
        /// </summary>
        /// <param name="cols">列</param>
        /// <returns>ヘッダクラス</returns>
        private CaseDefineHeaderEntity ColsToHeaderEntity(string[] cols)
        {
            // Column positions come from LineCoordinate.Col, so changing a ColumnNo moves both the
            // check and the parse.
            CaseDefineHeaderKouzuiEntity newHeader = new CaseDefineHeaderKouzuiEntity()
            {
                Coordinate = new CoordinateEntity()
                {
                    Lon = double.Parse(cols[LineCoordinate.Col.Longitude.ColumnNo]),
                    Lat = double.Parse(cols[LineCoordinate.Col.Latitude.ColumnNo])
                },
                SymbolMarkNo = cols[LineCoordinate.Col.SymbolMarkNo.ColumnNo].ToEnum<SymbolMark>()
            };

            return newHeader;
        }
    }
}
