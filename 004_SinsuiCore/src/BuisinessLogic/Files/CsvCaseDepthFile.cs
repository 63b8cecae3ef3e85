/*
 * Validates a depth and flow-speed mesh CSV row by row and builds a DepthMeshEntity for each valid
 * data row. Rows are matched by zero-based currentLineNo: 0 is the mesh-count title, 1 the
 * declared mesh count and 2 the column titles. Every later row is mesh data, holding a mesh code,
 * altitude, depth, speed and four corner coordinates. Each valid data row is counted, converted,
 * checked for its mesh code and corners, and then handed to CorrectCsvLineFormatCheckMeshEntities.
 * After the base pass, CheckFormatLines adds a count-mismatch result and the results of
 * CheckAllFourCorners over FormatCheckMeshEntities.
 */
namespace SinsuiCore.BuisinessLogic.Files
{
    using MeshLib.Entity;
    using SinsuiCore.BuisinessLogic.Entities;
    using SinsuiCore.BuisinessLogic.Files.Columns;
    using SinsuiCore.BuisinessLogic.Files.Line;
    using SinsuiCore.BuisinessLogic.Result;
    using SinsuiCore.Common;
    using System.Collections.Generic;
    using GlobalValue = SinsuiCore.Common.GlobalValue;
    using SinsuiCore.Extensions;

    /// <summary>
    /// 浸水深・流速(DepthSpeed)ファイル.
    /// </summary>
    public class CsvCaseDepthFile : CsvFile
    {
        /// <summary>
        /// チェックバージョン
        /// </summary>
        public const int CheckVersion = 0;

        /// <summary>
        /// CSV種別
        /// </summary>
        protected override GlobalValue.CsvTypes CsvType { get { return GlobalValue.CsvTypes.DepthSpeed; } }

        /// <summary>
        /// データ行
        /// </summary>
        protected override int DataLineNo { get { return LineData.LineInfo.LineNo; } }

        /// <summary>
        /// 浸水メッシュ数ヘッダの行定義.
        /// </summary>
        protected LineMeshCountHeaderDefine LineMeshCountHeader = new LineMeshCountHeaderDefine();

        /// <summary>
        /// 浸水メッシュ数の行定義.
        /// </summary>
        protected LineMeshCountDefine LineMeshCount = new LineMeshCountDefine();

        /// <summary>
        /// データヘッダの行定義.
        /// </summary>
        protected LineDataHeaderDefine LineDataHeader = new LineDataHeaderDefine();

        /// <summary>
        /// データの行定義.
        /// </summary>
        protected LineDataDefine LineData = new LineDataDefine();

        /// <summary>
        /// メッシュ数
        /// </summary>
        private int meshCount;

        /// <summary>
        /// メッシュ行数
        /// </summary>
        private int meshLineCount;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="filePath">ファイルパス.</param>
        public CsvCaseDepthFile(string filePath)
            : base(filePath)
        {
        }

        /// <summary>
        /// 行全体のフォーマットチェック.
        /// </summary>
        /// <param name="reader">リーダー</param>
        /// <returns>チェック結果</returns>
        protected override List<FormatCheckResult> CheckFormatLines(System.IO.StreamReader reader)
        {
            // The base pass runs the per-row checks, so meshCount and meshLineCount hold their
            // final values only after it returns.
            var ret = base.CheckFormatLines(reader);

            // Example: a declared count of 100 where two data rows fail their column checks leaves
            // meshLineCount at 98. One mismatch result is then added on top of the two row errors.
            if (meshCount != meshLineCount) // メッシュ行数が一致しない
            {
                ret.Add(new FormatCheckResult(ResultCode.NG, "浸水メッシュ数と浸水メッシュ行数が一致しません。浸水メッシュ数、浸水メッシュ行のいずれかを修正してください。"));
            }

            // 全4隅の存在チェック
            ret.AddRange(CheckAllFourCorners(FormatCheckMeshEntities));

            // Results come out in this order: the base row results, then the count mismatch, then
            // the four-corner results.
            return ret;
        }

        /// <summary>
        /// 1行フォーマットチェック.
        /// </summary>
        /// <param name="cols">列リスト.</param>
        /// <returns>チェック結果</returns>
        protected override List<FormatCheckResult> CheckFormatLine(string[] cols)
        {
            // ヘッダー部
            if (currentLineNo == LineMeshCountHeader.LineInfo.LineNo)
            {
                // Row 0 carries only the fixed mesh-count title.
                return CheckFormatLine(cols, LineMeshCountHeader.LineInfo.ColCount, LineMeshCountHeader.LineInfo.ColInfos);
            }

            if (currentLineNo == LineMeshCount.LineInfo.LineNo)
            {
                // Row 1 holds the declared mesh count. It is parsed only after its column check
                // passed, so int.Parse sees a value the check accepted. A failed row leaves
                // meshCount at its previous value, which is 0 for a new instance.
                var res = CheckFormatLine(cols, LineMeshCount.LineInfo.ColCount, LineMeshCount.LineInfo.ColInfos);

                if (IsOk(res))
                {
                    meshCount = int.Parse(cols[LineMeshCount.Col.MeshCount.ColumnNo]);
                }

                return res;
            }

            // データヘッダ
            if (currentLineNo == LineDataHeader.LineInfo.LineNo)
            {
                // Row 2 holds the twelve fixed column titles, which must appear in the same order
                // as the data columns.
                return CheckFormatLine(cols, LineDataHeader.LineInfo.ColCount, LineDataHeader.LineInfo.ColInfos);
            }

            // データ部
            var ret = CheckFormatLine(cols, LineData.LineInfo.ColCount, LineData.LineInfo.ColInfos);
            // Only rows that pass the column checks are counted and converted. A failed row
            // contributes its column errors and nothing else, so it is missing from meshLineCount.
            if (IsOk(ret))
            {
                ++meshLineCount;

                // Conversion runs only after the column check, and the double.Parse calls in
                // DataLine2Entity depend on that.
                var entity = DataLine2Entity<DepthMeshEntity>(cols);

                // The mesh-code check runs first, and the corner check runs only when it returned
                // null, so each row adds at most one of these results.
                var res = CheckMeshCode(entity);
                if (res == null)
                {
                    res = CheckFourCorners(entity);
                }

                if (res == null)
                {
                    // Only rows with neither a mesh-code problem nor a corner problem are passed
                    // on to CorrectCsvLineFormatCheckMeshEntities.
                    CorrectCsvLineFormatCheckMeshEntities(entity);
                }
                else
                {
                    ret.Add(res);
                }
            }

            return ret;
        }

        /// <summary>
        /// 行データをエンティティに変換.
        /// </summary>
        /// <typeparam name="T">エンティティ型</typeparam>
        /// <param name="cols">列データ</param>
        /// <returns>エンティティ</returns>
        protected override T DataLine2Entity<T>(string[] cols)
        {
            // Every numeric column except FlowSpeed goes through double.Parse, which uses the
            // current culture. FlowSpeed is read with DoubleParseOrDefault and a default of 0
            // instead. The 'as T' cast returns null when T is neither DepthMeshEntity nor a type
            // it derives from.
            return new DepthMeshEntity
            {
                MeshCode = cols[LineData.Col.MeshCode.ColumnNo],
                Altitude = double.Parse(cols[LineData.Col.Altitude.ColumnNo]),
                FloodDepth = double.Parse(cols[LineData.Col.FloodDepth.ColumnNo]),
                FlowSpeed = cols[LineData.Col.FlowSpeed.ColumnNo].DoubleParseOrDefault(0),

                P1Coordinate = new CoordinateEntity
                {
                    Lon = double.Parse(cols[LineData.Col.P1Lon.ColumnNo]),
                    Lat = double.Parse(cols[LineData.Col.P1Lat.ColumnNo]),
                },

                P2Coordinate = new CoordinateEntity
                {
                    Lon = double.Parse(cols[LineData.Col.P2Lon.ColumnNo]),
                    Lat = double.Parse(cols[LineData.Col.P2Lat.ColumnNo]),
                },

                P3Coordinate = new CoordinateEntity
                {
                    Lon = double.Parse(cols[LineData.Col.P3Lon.ColumnNo]),
                    Lat = double.Parse(cols[LineData.Col.P3Lat.ColumnNo]),
                },

                P4Coordinate = new CoordinateEntity
                {
                    Lon = double.Parse(cols[LineData.Col.P4Lon.ColumnNo]),
                    Lat = double.Parse(cols[LineData.Col.P4Lat.ColumnNo]),
                },
            } as T;
        }

        /// <summary>
        /// ヘッダ部定義
        /// </summary>
        protected class LineMeshCountHeaderDefine : BaseLineDefine
        {
            /// <summary>
            /// 行情報.
            /// </summary>
            public LineMeshCountHeaderDefine()
            {
                // Row 0 is the first line of the file. This class applies no row offset, so
                // currentLineNo is compared with these indices directly.
                LineInfo = new CsvLine(0, Col);
            }

            /// <summary>
            /// 列定義.
            /// </summary>
            public ColDefine Col = new ColDefine();

            /// <summary>
            /// 列定義クラス.
            /// </summary>
            public class ColDefine : BaseColDefine
            {
                /// <summary>
                /// 浸水メッシュ数タイトル定義.
                /// </summary>
                public CsvColumn MeshCount = new CsvColumnFix(0, "浸水メッシュ数");
            }
        }

        /// <summary>
        /// ヘッダ部定義
        /// </summary>
        protected class LineMeshCountDefine : BaseLineDefine
        {
            /// <summary>
            /// 行情報.
            /// </summary>
            public LineMeshCountDefine()
            {
                // Row 1 holds the declared mesh count, which the number of valid data rows must
                // equal.
                LineInfo = new CsvLine(1, Col);
            }

            /// <summary>
            /// 列定義.
            /// </summary>
            public ColDefine Col = new ColDefine();

            /// <summary>
            /// 列定義クラス.
            /// </summary>
            public class ColDefine : BaseColDefine
            {
                /// <summary>
                /// 浸水メッシュ数値定義.
                /// </summary>
                public CsvColumn MeshCount = new CsvColumnInt(0, 1, null, 0);
            }
        }

        /// <summary>
        /// データヘッダ部定義
        /// </summary>
        protected class LineDataHeaderDefine : BaseLineDefine
        {
            /// <summary>
            /// 行情報.
            /// </summary>
            public LineDataHeaderDefine()
            {
                // The row 2 titles run from column 0 to 11 in the same order as the data columns,
                // with each corner's longitude before its latitude.
                LineInfo = new CsvLine(2, Col);
            }

            /// <summary>
            /// 列定義.
            /// </summary>
            public ColDefine Col = new ColDefine();

            /// <summary>
            /// 列定義クラス.
            /// </summary>
            public class ColDefine : BaseColDefine
            {
                /// <summary>
                /// メッシュコードタイトル定義
                /// </summary>
                public CsvColumn MeshCode = new CsvColumnFix(0, "メッシュコード");

                /// <summary>
                /// 標高タイトル定義.
                /// </summary>
                public CsvColumn Altitude = new CsvColumnFix(1, "標高");

                /// <summary>
                /// 浸水深数値定義.
                /// </summary>
                public CsvColumn FloodDepth = new CsvColumnFix(2, "浸水深");

                /// <summary>
                /// 流速.
                /// </summary>
                public CsvColumn FlowSpeed = new CsvColumnFix(3, "流速");

                /// <summary>
                /// P1経度(10進数)タイトル定義.
                /// </summary>
                public CsvColumn P1Lon = new CsvColumnFix(4, "P1経度");

                /// <summary>
                /// P1緯度(10進数)タイトル定義.
                /// </summary>
                public CsvColumn P1Lat = new CsvColumnFix(5, "P1緯度");

                /// <summary>
                /// P2経度(10進数)タイトル定義.
                /// </summary>
                public CsvColumn P2Lon = new CsvColumnFix(6, "P2経度");

                /// <summary>
                /// P2緯度(10進数)タイトル定義.
                /// </summary>
                public CsvColumn P2Lat = new CsvColumnFix(7, "P2緯度");

                /// <summary>
                /// P3経度(10進数)タイトル定義.
                /// </summary>
                public CsvColumn P3Lon = new CsvColumnFix(8, "P3経度");

                /// <summary>
                /// P3緯度(10進数)タイトル定義.
                /// </summary>
                public CsvColumn P3Lat = new CsvColumnFix(9, "P3緯度");

                /// <summary>
                /// P4経度(10進数)タイトル定義.
                /// </summary>
                public CsvColumn P4Lon = new CsvColumnFix(10, "P4経度");

                /// <summary>
                /// P4緯度(10進数)タイトル定義.
                /// </summary>
                public CsvColumn P4Lat = new CsvColumnFix(11, "P4緯度");
            }
        }

        /// <summary>
        /// データ部定義
        /// </summary>
        protected class LineDataDefine : BaseLineDefine
        {
            /// <summary>
            /// 行情報.
            /// </summary>
            public LineDataDefine()
            {
                // Row 3 is the first data row, and DataLineNo also reports it. Every later row is
                // checked with these column rules, and the P1 to P4 columns are longitude and
                // latitude pairs at positions 4 to 11.
                LineInfo = new CsvLine(3, Col);
            }

            /// <summary>
            /// 列定義.
            /// </summary>
            public ColDefine Col = new ColDefine();

            /// <summary>
            /// 列定義クラス.
            /// </summary>
            public class ColDefine : BaseColDefine
            {
                /// <summary>
                /// メッシュコード数値定義
                /// </summary>
                public CsvColumn MeshCode = new CsvColumnMeshCode(0);

                /// <summary>
                /// 標高数値定義.
                /// </summary>
                public CsvColumn Altitude = new CsvColumnReal(1, null, null);

                /// <summary>
                /// 浸水深数値定義.
                /// </summary>
                public CsvColumn FloodDepth = new CsvColumnReal(2, 0);

                /// <summary>
                /// 流速数値定義.
                /// </summary>
                public CsvColumn FlowSpeed = new CsvColumnReal(3, 0);

                /// <summary>
                /// P1経度(10進数)定義.
                /// </summary>
                public CsvColumn P1Lon = new CsvColumnLongitude(4);

                /// <summary>
                /// P1緯度(10進数)定義.
                /// </summary>
                public CsvColumn P1Lat = new CsvColumnLatitude(5);

                /// <summary>
                /// P2経度(10進数)定義.
                /// </summary>
                public CsvColumn P2Lon = new CsvColumnLongitude(6);

                /// <summary>
                /// P2緯度(10進数)定義.
                /// </summary>
                public CsvColumn P2Lat = new CsvColumnLatitude(7);

                /// <summary>
                /// P3経度(10進数)定義.
                /// </summary>
                public CsvColumn P3Lon = new CsvColumnLongitude(8);

                /// <summary>
                /// P3緯度(10進数)定義.
                /// </summary>
                public CsvColumn P3Lat = new CsvColumnLatitude(9);

                /// <summary>
                /// P4経度(10進数)定義.
                /// </summary>
                public CsvColumn P4Lon = new CsvColumnLongitude(10);

                /// <summary>
                /// P4緯度(10進数)定義.
                /// </summary>
                public CsvColumn P4Lat = new CsvColumnLatitude(11);
            }
        }
    }
}
