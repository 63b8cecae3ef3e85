/*
 * Validates a maximum-value CSV keyed by mesh code, with rows numbered from 0. Row 0 must hold the
 * fixed text "メッシュ数" in column 0, row 1 an integer mesh count, row 2 a header, and every row from
 * 3 on one mesh data row. CheckFormatLine routes each row by currentLineNo and updates two
 * counters. CheckFormatLines runs the base per-row pass and then compares the two counters.
 * Subclasses replace the header and data row definitions in their constructors to add their own
 * columns.
 */
using System.Collections.Generic;
using System.IO;
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.BuisinessLogic.Result;

namespace SinsuiCore.BuisinessLogic.Files
{
    internal class CsvWavemaxFile : CsvFile
    {
        /// <summary>
        /// Mesh count declared in row 1; it stays 0 if that row fails its checks.
        /// </summary>
        private int dataCount;

        /// <summary>
        /// Number of rows treated as mesh data rows, including rows that failed validation.
        /// </summary>
        private int dataLineCount;

        protected LineMeshCountHeaderDefine LineMeshCountHeader = new LineMeshCountHeaderDefine();

        protected LineMeshCountDefine LineMeshCount = new LineMeshCountDefine();

        protected LineMeshDataHeaderDefine LineMeshDataHeader = new LineMeshDataHeaderDefine();

        protected LineMeshDataDefine LineMeshData = new LineMeshDataDefine();

        public CsvWavemaxFile(string filePath) : base(filePath) { }

        /// <summary>
        /// Text inserted four times into the count mismatch message; it is virtual so a subclass
        /// can give a different mesh name.
        /// </summary>
        protected virtual string GetMeshName()
        {
            return "堤防前面メッシュ数";
        }

        protected override List<FormatCheckResult> CheckFormatLines(StreamReader reader)
        {
            // The counters are filled by the per-row checks inside this base pass, so the
            // comparison has to come after it.
            var results = base.CheckFormatLines(reader);

            // A declared count of 3 with 5 data rows adds one NG result. If row 1 failed,
            // dataCount is still 0, so any data row at all also produces this mismatch.
            if (dataCount != dataLineCount) {
                var message = string.Format("{0}メッシュ数と{0}メッシュ行数が一致しません。{0}メッシュ数、{0}メッシュデータ行のいずれかを修正してください。", GetMeshName());
                results.Add(new FormatCheckResult(ResultCode.NG, message));
            }

            return results;
        }

        protected override List<FormatCheckResult> CheckFormatLine(string[] cols)
        {
            if (currentLineNo == LineMeshCountHeader.LineInfo.LineNo) {
                return CheckFormatLine(cols, LineMeshCountHeader.LineInfo.ColCount);
            } else if (currentLineNo == LineMeshCount.LineInfo.LineNo) {
                var results = CheckFormatLine(cols, LineMeshCount.LineInfo.ColCount, LineMeshCount.LineInfo.ColInfos);

                // Parsing waits for a passing check, so an invalid count never reaches int.Parse.
                if (IsOk(results)) {
                    dataCount = int.Parse(cols[LineMeshCount.Col.MeshCount.ColumnNo]);
                }

                return results;
            } else if (currentLineNo == LineMeshDataHeader.LineInfo.LineNo) {
                return CheckFormatLine(cols, LineMeshDataHeader.LineInfo.ColCount);
            } else {
                // Every row after row 2 is a data row, and it is counted before it is checked.
                dataLineCount++;
                return CheckFormatLine(cols, LineMeshData.LineInfo.ColCount, LineMeshData.LineInfo.ColInfos);
            }
        }

        protected class LineMeshCountHeaderDefine : CsvFile.BaseLineDefine
        {
            public ColDefine Col = new ColDefine();

            public LineMeshCountHeaderDefine()
            {
                this.LineInfo = new CsvLine(0, Col);
            }

            public new class ColDefine : CsvFile.BaseColDefine
            {
                public CsvColumn MeshCount = new CsvColumnFix(0, "メッシュ数");
            }
        }

        protected class LineMeshCountDefine : CsvFile.BaseLineDefine
        {
            public ColDefine Col = new ColDefine();

            public LineMeshCountDefine()
            {
                this.LineInfo = new CsvLine(1, Col);
            }

            public new class ColDefine : CsvFile.BaseColDefine
            {
                public CsvColumn MeshCount = new CsvColumnInt(0, 1, null, 1);
            }
        }

        protected class LineMeshDataHeaderDefine : CsvFile.BaseLineDefine
        {
            public LineMeshDataHeaderDefine()
            {
                // The base header has zero columns; the storm-surge and tsunami subclasses rebuild
                // it with their own column count.
                this.LineInfo = new CsvLine(2, 0);
            }
        }

        protected class LineMeshDataDefine : CsvFile.BaseLineDefine
        {
            public ColDefine Col = new ColDefine();

            public LineMeshDataDefine()
            {
                this.LineInfo = new CsvLine(3, Col);
            }

            public new class ColDefine : CsvFile.BaseColDefine
            {
                /// <summary>
                /// Column 0 of each data row must be a mesh code.
                /// </summary>
                public CsvColumn MeshCode = new CsvColumnMeshCode(0);
            }
        }
    }
}
