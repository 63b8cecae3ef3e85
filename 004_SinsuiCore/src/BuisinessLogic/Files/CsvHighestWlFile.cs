using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using System.Collections.Generic;
using System.IO;

namespace SinsuiCore.BuisinessLogic.Files
{
    public class CsvHighestWlFile : CsvFile
    {
        public const int FormatCheckVersion = 0;
        public const string FileName = "HIGHESTWL.CSV";
        protected override GlobalValue.CsvType CsvType => GlobalValue.CsvType.HighestWl;
        /// <summary>
        /// DataLineNo is 3: the first mesh row, after the two count lines and the column header.
        /// </summary>
        protected override int DataLineNo => this.LineData.LineInfo.LineNo;

        public CsvHighestWlFile(string filePath) : base(filePath)
        {
        }

        #region フォーマットチェック

        private int MeshCount = 0;
        private int MeshLineCount = 0;
        private LineMeshCountDefine LineMeshCount = new LineMeshCountDefine();
        private LineMeshCountHeaderDefine LineMeshCountHeader = new LineMeshCountHeaderDefine();
        private LineDataHeaderDefine LineDataHeader = new LineDataHeaderDefine();
        private LineDataDefine LineData = new LineDataDefine();

        /// <summary>
        /// The mismatch message is capped like other errors: it is added only while the incremented
        /// FormatCheckErrorCount is at most 100. The zero-mesh note is added only when IsOK accepts
        /// all results gathered so far, including the corner results.
        /// </summary>
        protected override List<FormatCheckResultInfo> CheckFormatLines(StreamReader reader)
        {
            var result = base.CheckFormatLines(reader);

            if (this.MeshCount != this.MeshLineCount)
            {
                if (++FormatCheckErrorCount <= 100)
                {
                    result.Add(new FormatCheckResultInfo(ResultCode.NG, $"基準水位メッシュ数と基準水位メッシュ行数が一致しません。基準水位メッシュ数、基準水位メッシュ行のいずれかを修正してください。"));
                }
            }

            // CheckAllFourCorners runs once per file, after the line-by-line pass. Its results are
            // appended even when earlier checks failed.
            result.AddRange(CheckAllFourCorners(this.FormatCheckMeshEntities));

            if (IsOK(result))
            {
                if (this.MeshCount == 0)
                {
                    result.Add(new FormatCheckResultInfo(ResultCode.OK, "正常", this.FilePath, "メッシュ数がゼロです。"));
                }
            }

            return result;
        }

        protected override List<FormatCheckResultInfo> CheckFormatLine(string[] cols)
        {
            //メッシュ数ヘッダー
            if (this.CurrentLineNo == this.LineMeshCountHeader.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, this.LineMeshCountHeader.LineInfo.ColCount, this.LineMeshCountHeader.LineInfo.ColInfos);
            }
            //メッシュ数
            else if (this.CurrentLineNo == this.LineMeshCount.LineInfo.LineNo)
            {
                var results = CheckFormatLine(cols, this.LineMeshCount.LineInfo.ColCount, this.LineMeshCount.LineInfo.ColInfos);

                if (IsOK(results))
                {
                    // Parsed only after IsOK, so int.Parse runs only on a line that passed its
                    // column checks.
                    this.MeshCount = int.Parse(cols[this.LineMeshCount.Col.MeshCount.ColumnNo]);
                }

                return results;
            }
            //データヘッダー
            else if (this.CurrentLineNo == this.LineDataHeader.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, this.LineDataHeader.LineInfo.ColCount, this.LineDataHeader.LineInfo.ColInfos);
            }

            //1水位
            var ret = CheckFormatLine(cols, this.LineData.LineInfo.ColCount, this.LineData.LineInfo.ColInfos);

            if (IsOK(ret))
            {
                // The entity is built only for rows that passed, because DataLine2Entity calls
                // double.Parse directly on the columns.
                var data = this.DataLine2Entity<HighestWlMeshEntity>(cols);

                // The checks run in sequence and stop at the first message: mesh code first, then
                // the four corners. Only a row that passes both reaches
                // CorrectCsvLineFormatCheckMeshEntities; otherwise the message is appended to this
                // row's results.
                var errorMessage = CheckMeshCode(data);
                if (errorMessage == null)
                {
                    errorMessage = CheckFourCorners(data);
                    if (errorMessage == null)
                    {
                        CorrectCsvLineFormatCheckMeshEntities(data);
                    }
                    else
                    {
                        ret.Add(errorMessage);
                    }
                }
                else
                {
                    ret.Add(errorMessage);
                }
            }

            // Counts every data row, valid or not, for the comparison in CheckFormatLines.
            this.MeshLineCount++;

            return ret;
        }

        #endregion

        #region データ挿入

        /// <summary>
        /// Always builds a HighestWlMeshEntity, whatever T is, so the as cast yields null when T is
        /// another type. Corners P1–P4 come from columns 3–10 as longitude/latitude pairs.
        /// </summary>
        protected override T DataLine2Entity<T>(string[] cols)
        {
            var entity = new HighestWlMeshEntity
            {
                MeshCode = cols[this.LineData.Col.MeshCode.ColumnNo],
                HighestWl = double.Parse(cols[this.LineData.Col.HighestWl.ColumnNo]),
                Froude = double.Parse(cols[this.LineData.Col.Froude.ColumnNo]),
                P1Coordinate = new MeshLib.Entity.CoordinateEntity { Lon = double.Parse(cols[this.LineData.Col.P1Lon.ColumnNo]), Lat = double.Parse(cols[this.LineData.Col.P1Lat.ColumnNo]) },
                P2Coordinate = new MeshLib.Entity.CoordinateEntity { Lon = double.Parse(cols[this.LineData.Col.P2Lon.ColumnNo]), Lat = double.Parse(cols[this.LineData.Col.P2Lat.ColumnNo]) },
                P3Coordinate = new MeshLib.Entity.CoordinateEntity { Lon = double.Parse(cols[this.LineData.Col.P3Lon.ColumnNo]), Lat = double.Parse(cols[this.LineData.Col.P3Lat.ColumnNo]) },
                P4Coordinate = new MeshLib.Entity.CoordinateEntity { Lon = double.Parse(cols[this.LineData.Col.P4Lon.ColumnNo]), Lat = double.Parse(cols[this.LineData.Col.P4Lat.ColumnNo]) },
            };

            return entity as T;
        }

        #region 行定義

        private class LineMeshCountHeaderDefine : BaseLineDefine
        {
            public LineMeshCountHeaderDefine()
            {
                this.LineInfo = new CsvLine(0, 1);
            }
        }

        private class LineMeshCountDefine : BaseLineDefine
        {
            public ColDefine Col = new ColDefine();
            public LineMeshCountDefine()
            {
                this.LineInfo = new CsvLine(1, this.Col);
            }
            public class ColDefine : BaseColDefine
            {
                public CsvColumn MeshCount = new CsvColumnInt(0, 1, null, 0);
            }
        }

        private class LineDataHeaderDefine : BaseLineDefine
        {
            public LineDataHeaderDefine()
            {
                // The header line is expected to have 11 columns, matching the columns 0–10 of a
                // data row.
                this.LineInfo = new CsvLine(2, 11);
            }
        }

        private class LineDataDefine : BaseLineDefine
        {
            public ColDefine Col = new ColDefine();
            public LineDataDefine()
            {
                this.LineInfo = new CsvLine(3, this.Col);
            }

            public class ColDefine : BaseColDefine
            {
                public CsvColumn MeshCode = new CsvColumnMeshCode(0);
                public CsvColumn HighestWl = new CsvColumnReal(1, 1, null, 0d);
                public CsvColumn Froude = new CsvColumnReal(2, 1, null, 0d);
                public CsvColumn P1Lon = new CsvColumnLongitude(3);
                public CsvColumn P1Lat = new CsvColumnLatitude(4);

                public CsvColumn P2Lon = new CsvColumnLongitude(5);
                public CsvColumn P2Lat = new CsvColumnLatitude(6);

                public CsvColumn P3Lon = new CsvColumnLongitude(7);
                public CsvColumn P3Lat = new CsvColumnLatitude(8);

                public CsvColumn P4Lon = new CsvColumnLongitude(9);
                public CsvColumn P4Lat = new CsvColumnLatitude(10);
            }
        }

        #endregion

        #endregion
    }
}
