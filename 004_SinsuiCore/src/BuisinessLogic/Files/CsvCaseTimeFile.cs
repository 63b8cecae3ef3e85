using System.Collections.Generic;
using System.IO;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Extensions;

namespace SinsuiCore.BuisinessLogic.Files
{
    class CsvCaseTimeFile : CsvFile
    {
        /// <summary>
        /// Layout objects for the fixed lines; their LineInfo.LineNo values decide which branch of
        /// CheckFormatLine a line takes.
        /// </summary>
        protected LineMeshCountHeaderDefine LineMeshCountHeader = new LineMeshCountHeaderDefine();
        protected LineMeshCountDefine LineMeshCount = new LineMeshCountDefine();
        protected LineDataHeaderDefine LineDataHeader = new LineDataHeaderDefine();
        protected LineDataDefine LineData = new LineDataDefine();

        protected override GlobalValue.CsvTypes CsvType => GlobalValue.CsvTypes.Time;

        public const int CheckVersion = 0;

        private int meshCount;
        /// <summary>
        /// Number of data rows seen, counted before their own column check, so malformed rows still
        /// count.
        /// </summary>
        private int meshLineCount;

        protected override int DataLineNo => LineData.LineInfo.LineNo;

        public CsvCaseTimeFile(string filePath) : base(filePath)
        {
        }

        /// <summary>
        /// ファイルのフォーマットチェック
        /// </summary>
        protected override List<FormatCheckResult> CheckFormatLines(StreamReader reader)
        {
            // meshCount and meshLineCount are set only in CheckFormatLine, so they are compared
            // only after the base pass has produced the per-line results.
            var results = base.CheckFormatLines(reader);

            //行数からの浸水メッシュチェック
            if (this.meshCount != this.meshLineCount)
            {
                // For example, a declared count of 3 with four data rows gives 3 != 4, and this
                // one file-level error is added.
                results.Add(new FormatCheckResult(ResultCode.NG, "浸水メッシュ数と浸水メッシュ行数が一致しません。浸水メッシュ数、浸水メッシュ行のいずれかを修正してください。"));
            }

            // The cross-mesh corner check only sees entities stored for rows that passed every
            // per-row check.
            results.AddRange(CheckAllFourCorners(this.FormatCheckMeshEntities));

            return results;
        }

        protected override List<FormatCheckResult> CheckFormatLine(string[] cols)
        {
            if (this.currentLineNo == this.LineMeshCountHeader.LineInfo.LineNo)
            {   //浸水メッシュ数のヘッダ部
                // Header lines only have their column count checked, not their contents.
                return this.CheckFormatLine(cols, this.LineMeshCountHeader.LineInfo.ColCount);
            }

            if (this.currentLineNo == this.LineMeshCount.LineInfo.LineNo)
            {   //浸水メッシュ数
                var results = this.CheckFormatLine(cols, this.LineMeshCount.LineInfo.ColCount, this.LineMeshCount.LineInfo.ColInfos);
                // The count is parsed only after the column check passed, so int.Parse receives a
                // value already validated as an integer column.
                if (this.IsOk(results))
                {
                    this.meshCount = int.Parse(cols[this.LineMeshCount.Col.MeshCount.ColumnNo]);
                }
                return results;
            }

            if (this.currentLineNo == this.LineDataHeader.LineInfo.LineNo)
            {   //データ行ヘッダ
                return this.CheckFormatLine(cols, this.LineDataHeader.LineInfo.ColCount);
            }

            //データ行
            this.meshLineCount++;
            var result = this.CheckFormatLine(cols, this.LineData.LineInfo.ColCount, this.LineData.LineInfo.ColInfos);

            if(IsOk(result) == true)
            {
                // This line is reached only when the column checks passed, because DataLine2Entity
                // uses double.Parse and would throw on text that had not been validated.
                var meshEntity = this.DataLine2Entity<TimeMeshEntity>(cols);

                //メッシュコードのチェック
                var ret = this.CheckMeshCode(meshEntity);
                if (ret == null)
                {
                    //四辺の整合性はエラーが出ていない時だけ
                    ret = this.CheckFourCorners(meshEntity);
                }

                if (ret == null)
                {                    
                    // Only rows with no errors are kept, and those kept rows are what
                    // CheckAllFourCorners later receives.
                    this.CorrectCsvLineFormatCheckMeshEntities(meshEntity);
                }
                else
                {
                    // At most one error from these two checks is appended to the row's
                    // column-check results.
                    result.Add(ret);
                }
            }
            return result;
        }

        protected override T DataLine2Entity<T>(string[] cols)
        {
            // A TimeMeshEntity is always built whatever T is, so the "as T" cast yields null when
            // T is not compatible with it.
            return new TimeMeshEntity()
            {
                MeshCode = cols[this.LineData.Col.MeshCode.ColumnNo],
                FloodStartTime = cols[this.LineData.Col.FloodStartTime.ColumnNo].IntParseOrDefault(),
                FloodMaxDepth = double.Parse(cols[this.LineData.Col.FloodMaxDepth.ColumnNo]),
                FloodMaxDepthTime = cols[this.LineData.Col.FloodMaxDepthTime.ColumnNo].IntParseOrDefault(),
                DrainTime05 = cols[this.LineData.Col.DrainTime05.ColumnNo].IntParseOrDefault(),
                DrainTime03 = cols[this.LineData.Col.DrainTime03.ColumnNo].IntParseOrDefault(),
                DrainTime005 = cols[this.LineData.Col.DrainTime005.ColumnNo].IntParseOrDefault(),
                DrainTime001 = cols[this.LineData.Col.DrainTime001.ColumnNo].IntParseOrDefault(),
                DrainContinueTime05 = cols[this.LineData.Col.DrainContinueTime05.ColumnNo].IntParseOrDefault(0),
                MaxFlowSpeed = double.Parse(cols[this.LineData.Col.MaxFlowSpeed.ColumnNo]),
                MaxFlowSpeedX = cols[this.LineData.Col.MaxFlowSpeedX.ColumnNo].DoubleParseOrDefault(),
                MaxFlowSpeedY = cols[this.LineData.Col.MaxFlowSpeedY.ColumnNo].DoubleParseOrDefault(),
                P1Coordinate = new MeshLib.Entity.CoordinateEntity()
                {
                    Lon = double.Parse(cols[this.LineData.Col.P1Lon.ColumnNo]),
                    Lat = double.Parse(cols[this.LineData.Col.P1Lat.ColumnNo])
                },
                P2Coordinate = new MeshLib.Entity.CoordinateEntity()
                {
                    Lon = double.Parse(cols[this.LineData.Col.P2Lon.ColumnNo]),
                    Lat = double.Parse(cols[this.LineData.Col.P2Lat.ColumnNo])
                },
                P3Coordinate = new MeshLib.Entity.CoordinateEntity()
                {
                    Lon = double.Parse(cols[this.LineData.Col.P3Lon.ColumnNo]),
                    Lat = double.Parse(cols[this.LineData.Col.P3Lat.ColumnNo])
                },
                P4Coordinate = new MeshLib.Entity.CoordinateEntity()
                {
                    Lon = double.Parse(cols[this.LineData.Col.P4Lon.ColumnNo]),
                    Lat = double.Parse(cols[this.LineData.Col.P4Lat.ColumnNo])
                }
            } as T;
        }

        protected class LineMeshCountHeaderDefine : BaseLineDefine
        {
            public LineMeshCountHeaderDefine()
            {
                this.LineInfo = new CsvLine(0, 1);
            }
        }
        protected class LineMeshCountDefine : BaseLineDefine
        {
            public ColDefine Col = new ColDefine();
            public LineMeshCountDefine()
            {
                // Col is a field initializer, so it is already built when the constructor body
                // passes it to CsvLine.
                this.LineInfo = new CsvLine(1, this.Col);
            }

            public class ColDefine : BaseColDefine
            {
                public CsvColumn MeshCount = new CsvColumnInt(0, 1);

                public ColDefine()
                {
                }
            }
        }

        protected class LineDataHeaderDefine : BaseLineDefine
        {
            public LineDataHeaderDefine()
            {
                this.LineInfo = new CsvLine(2, 18);
            }
        }

        protected class LineDataDefine : BaseLineDefine
        {
            public ColDefine Col = new ColDefine();
            public LineDataDefine()
            {
                this.LineInfo = new CsvLine(3, this.Col);
            }

            public class ColDefine : BaseColDefine
            {
                /// <summary>
                /// Columns 0 to 19: mesh code, times and depths, flow speeds, then longitude and
                /// latitude pairs for corners P1 to P4 in columns 12 to 19.
                /// </summary>
                public CsvColumn MeshCode = new CsvColumnMeshCode(0);
                public CsvColumn FloodStartTime = new CsvColumnInt(1, 1);
                public CsvColumn FloodMaxDepth = new CsvColumnReal(2, 0);
                public CsvColumn FloodMaxDepthTime = new CsvColumnInt(3, 1);
                public CsvColumn DrainTime05 = new CsvColumnInt(4);
                public CsvColumn DrainTime03 = new CsvColumnInt(5);
                public CsvColumn DrainTime005 = new CsvColumnInt(6);
                public CsvColumn DrainTime001 = new CsvColumnInt(7);
                public CsvColumn DrainContinueTime05 = new CsvColumnInt(8);
                public CsvColumn MaxFlowSpeed = new CsvColumnReal(9, 0);
                public CsvColumn MaxFlowSpeedX = new CsvColumnReal(10);
                public CsvColumn MaxFlowSpeedY = new CsvColumnReal(11);
                public CsvColumn P1Lon = new CsvColumnLongitude(12);
                public CsvColumn P1Lat = new CsvColumnLatitude(13);
                public CsvColumn P2Lon = new CsvColumnLongitude(14);
                public CsvColumn P2Lat = new CsvColumnLatitude(15);
                public CsvColumn P3Lon = new CsvColumnLongitude(16);
                public CsvColumn P3Lat = new CsvColumnLatitude(17);
                public CsvColumn P4Lon = new CsvColumnLongitude(18);
                public CsvColumn P4Lat = new CsvColumnLatitude(19);

                public ColDefine()
                {
                }
            }
        }
    }
}
