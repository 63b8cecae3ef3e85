using Hnx8.ReadJEnc;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using MeshLib.Entity;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace SinsuiCore.BuisinessLogic.Files {
    public class CsvFolderIndexFile : CsvFile {

        public const string FileName = "FolderIndex.CSV";

        public List<FolderIndexEntity> Entities { get; set; } = new List<FolderIndexEntity>();

        protected LineHeaderDefine LineHeader = new LineHeaderDefine();
        protected LineDataDefine LineData = new LineDataDefine();

        /// <summary>
        /// Allowed prefixes for folder names. A name must be one of these, a hyphen, then 1 to 5
        /// digits.
        /// </summary>
        public static readonly string[] FolderNameHeaderFormat = { "shinsui" , "riskmap", "hanran" };

        public CsvFolderIndexFile(string filePath)
            : base(filePath) {
        }

        public List<string> LoadFolders() {
            var folderNames = new List<string>();

            if (!IsFileSJIS(currentFilePath)) {
                throw new SinsuiToolException() { ErrorMessage = string.Format("ファイルがSJISではありません。[{0}]", currentFilePath) };
            }

            var lines = File.ReadAllLines(currentFilePath, Enc);

            // Starts at the data line index from LineData, so the header line is never read as a
            // folder.
            for (int i = LineData.LineInfo.LineNo; i < lines.Length; i++) {
                var line = lines[i];
                var cols = GetColumn(line, LineData.Col.FolderName.ColumnNo);

                // A null from GetColumn means the line is too short to have the column. An empty
                // string means the column exists but is blank, which falls into the invalid-name
                // case below.
                if (cols == null) {
                    throw new SinsuiToolException() { ErrorMessage = CreateErrorMessage(i, line, "フォルダ名列がありません。", currentFilePath) };
                }

                if (string.IsNullOrEmpty(cols) || !IsCorrectFolderName(cols)) {
                    throw new SinsuiToolException() { ErrorMessage = CreateErrorMessage(i, line, "フォルダ名が不正です。", currentFilePath) };
                }

                folderNames.Add(cols);
            }

            return folderNames;
        }

        protected bool IsCorrectFolderName(string folderName) {
            var ret = false;

            foreach (var fmt in FolderNameHeaderFormat) {
                // The pattern is anchored and case-sensitive. "riskmap-123" passes, while
                // "riskmap-" and "shinsui-123456" fail.
                if (Regex.IsMatch(folderName, string.Format(@"^{0}-[0-9]{{1,5}}$", fmt))) {
                    ret = true;
                    break;
                }
            }

            return ret;
        }

        protected override List<FormatCheckResult> CheckFormatLines(StreamReader reader) {
            return base.CheckFormatLines(reader);
        }

        protected override List<FormatCheckResult> CheckFormatLine(string[] cols) {
            // currentLineNo is the zero-based index set by the base CheckFormatLines. Only the
            // header index uses the header definition, and every other line is checked as data.
            if(currentLineNo == LineHeader.LineInfo.LineNo) {
                return CheckFormatLine(cols, LineHeader.LineInfo.ColCount, LineHeader.LineInfo.ColInfos);
            }

            var results = CheckFormatLine(cols, LineData.LineInfo.ColCount, LineData.LineInfo.ColInfos);
            // Columns are indexed directly only after the checks pass, when the count check
            // guarantees they exist. Entities keeps growing across lines and is never cleared
            // here.
            if(IsOk(results)) {
                Entities.Add(new FolderIndexEntity() {
                    FolderName = cols[LineData.Col.FolderName.ColumnNo],
                    Summary = cols[LineData.Col.Summary.ColumnNo],
                    RiverCondition = cols[LineData.Col.RiverCondition.ColumnNo],
                    FacilityCondition = cols[LineData.Col.FacilityCondition.ColumnNo],
                    Contractor = cols[LineData.Col.Contractor.ColumnNo],
                    CreateDate = cols[LineData.Col.CreateDate.ColumnNo],
                });
            }

            return results;
        }

        protected class LineHeaderDefine : BaseLineDefine {
            public LineHeaderDefine() {
                LineInfo = new CsvLine(0, 6);
            }
        }
        protected class LineDataDefine : BaseLineDefine {
            public ColDefine Col = new ColDefine();
            public LineDataDefine() {
                LineInfo = new CsvLine(1, Col);
            }

            public class ColDefine : BaseColDefine {
                public CsvColumn FolderName = new CsvColumnStr(0, 12, 13, true, false);
                public CsvColumn Summary = new CsvColumnStr(1, 0, 50, true, true);
                public CsvColumn RiverCondition = new CsvColumnStr(2, 0, 50, true, true);
                public CsvColumn FacilityCondition = new CsvColumnStr(3, 0, 50, true, true);
                public CsvColumn Contractor = new CsvColumnStr(4, 0, 50, true, true);
                public CsvColumn CreateDate = new CsvColumnDate(5, true);
            }
        }
    }
}
