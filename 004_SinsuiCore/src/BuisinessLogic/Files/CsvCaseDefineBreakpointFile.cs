/*
 * Checks a break-point case-definition CSV by reusing the base case-definition checks with its own
 * line layout. The constructor numbers the inherited line definitions from 1 to 7, and the line
 * check routes each parsed line by the current line number. A symbol line that passes its format
 * check becomes a header entity holding the break point's longitude, latitude and symbol mark
 * number.
 */
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.BuisinessLogic.Files.Columns;
using System.Collections.Generic;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files.Line;
using MeshLib.Entity;
using SinsuiCore.Extensions;

namespace SinsuiCore.BuisinessLogic.Files
{
    class CsvCaseDefineBreakpointFile : CsvCaseDefineFile
    {
        // ファイル名
        public const string FileName = "BREAK_POINT.CSV";
        // 行定義破提点座標ヘッダ
        protected LineCoordinateHeaderDefine LineCoordinateHeader = new LineCoordinateHeaderDefine();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        public CsvCaseDefineBreakpointFile(string filePath) : base(filePath)
        {
            // 行番号設定
            LineSymbol.LineInfo.LineNo = 1;
            LineMaxDataHeader.LineInfo.LineNo = 2;
            LineMaxData.LineInfo.LineNo = 3;
            LineDataCountHeader.LineInfo.LineNo = 4;
            LineDataCount.LineInfo.LineNo = 5;
            LineDataHeader.LineInfo.LineNo = 6;
            LineData.LineInfo.LineNo = 7;
        }

       /// <summary>
        /// ファイルパスよりファイルオブジェクトを作る
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        /// <returns>ファイルオブジェクト</returns>
        public static CsvCaseDefineFile CreateInstanceByFolderPath(string folderPath)
        {
            // The result is typed as the base class, so callers use it through CsvCaseDefineFile.
            return new CsvCaseDefineBreakpointFile(System.IO.Path.Combine(folderPath, FileName));
        }

        /// <summary>
        /// 解析行書式チェック
        /// </summary>
        /// <param name="cols">解析行</param>
        /// <returns>書式チェック結果</returns>
        protected override List<FormatCheckResult> CheckFormatLine(string[] cols)
        {
            // The coordinate-header line number is tested first, then the symbol line. Every other
            // line number, headers included, goes to the data-line check with 0 as its second
            // argument.
            if (currentLineNo == LineCoordinateHeader.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, LineCoordinateHeader.LineInfo.ColCount, LineCoordinateHeader.LineInfo.ColInfos);
            }
            else if (currentLineNo == LineSymbol.LineInfo.LineNo)
            {
                List<FormatCheckResult> result = CheckFormatLine(cols, LineSymbol.LineInfo.ColCount, LineSymbol.LineInfo.ColInfos);
                // The header entity is set only when the symbol line passes, so the parsing in
                // ColsToHeaderEntity works on columns that were already checked.
                if (IsOk(result))
                {
                    // 破堤点情報と記号区分番号設定
                    Entity.Header = ColsToHeaderEntity(cols);
                }
                return result;
            }
            else
            {
                return CheckFormatDataLine(cols, 0);
            }
        }

        /// <summary>
        /// 行ケース定義ヘッダ書式チェック 行-記号
        /// </summary>
        /// <param name="cols">解析行</param>
        /// <returns>ケース定義ヘッダ</returns>
        protected override CaseDefineHeaderEntity ColsToHeaderEntity(string[] cols)
        {
            // double.Parse uses the current culture. The columns are taken from the positions
            // defined for the symbol line, not for the coordinate header.
            return new CaseDefineHeaderKozuiEntity()
            {
                // 破堤点座標
                Coordinate = new CoordinateEntity()
                {
                    // 破堤点座標_経度
                    Lon = double.Parse(cols[LineSymbol.Col.Longitude.ColumnNo]),
                    // 破堤点座標_緯度
                    Lat = double.Parse(cols[LineSymbol.Col.Latitude.ColumnNo])
                },
                // シンボルマーク番号
                SymbolMarkNo = cols[LineSymbol.Col.SymbolMarkNo.ColumnNo].ToEnum<SymbolMark>()
            };
        }

        /// <summary>
        /// 行定義破堤点座標ヘッダ
        /// </summary>
        protected class LineCoordinateHeaderDefine : BaseLineDefine
        {
            // 列定義
            public ColDefine Col = new ColDefine();

            /// <summary>
            /// 行カラム定義化
            /// </summary>
            public LineCoordinateHeaderDefine()
            {
                // The column definitions place longitude, latitude and symbol mark number at
                // positions 0 to 2, each with its fixed header text.
                LineInfo = new CsvLine(0, Col);
            }
            /// <summary>
            /// 行定義破提点座標の列定義
            /// </summary>
            public class ColDefine : BaseColDefine
            {
                // 列情報
                public CsvColumn Longitude = new CsvColumnFix(0, "破堤点座標_経度");
                public CsvColumn Latitude = new CsvColumnFix(1, "破堤点座標_緯度");
                public CsvColumn SymbolMarkNo = new CsvColumnFix(2, "シンボルマーク番号");

                /// <summary>
                /// コンストラクタ
                /// </summary>
                public ColDefine()
                {
                }
            }
        }
    }
}
