/*
 * Reads and validates a case-definition CSV that names one maximum-value depth file and then a
 * counted list of per-case depth files. LoadDataCsvList reads the whole file as SJIS text and
 * pulls out three things: the declared count, the maximum-value file name, and that many data file
 * names. Each of these is found at a fixed zero-based row index plus LoadLineOffset. During format
 * checking, CheckFormatDataLine maps each row to a row definition by its number and fills
 * Entity.Cases and the two counters; CheckFormatLines then compares the declared count with the
 * rows it saw. The nested Line*Define classes hold the row indices and column rules that both
 * paths share.
 */
namespace SinsuiCore.BuisinessLogic.Files
{
    using SinsuiCore.BuisinessLogic.Entities;
    using SinsuiCore.BuisinessLogic.Files.Columns;
    using SinsuiCore.BuisinessLogic.Files.Line;
    using SinsuiCore.BuisinessLogic.Result;
    using SinsuiCore.Common;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// ケースファイル.
    /// </summary>
    public class CsvCaseDefineFile : CsvFile
    {
        /// <summary>
        /// 最大値 (ファイル名にこの数値が存在すると最大値となる)
        /// </summary>
        private const int MaxTime = -1;
        
        /// <summary>
        /// 行番号補正値.
        /// </summary>
        protected int LoadLineOffset { get; set; }
        
        /// <summary>
        /// 記号の行定義.
        /// </summary>
        protected LineSymbolDefine LineSymbol = new LineSymbolDefine();

        /// <summary>
        /// 浸水分布図MAXファイル名の行定義.
        /// </summary>
        protected LineMaxDataHeaderDefine LineMaxDataHeader = new LineMaxDataHeaderDefine();

        /// <summary>
        /// 浸水分布図MAXファイル名の行定義.
        /// </summary>
        protected LineMaxDataDefine LineMaxData = new LineMaxDataDefine();

        /// <summary>
        /// 浸水深データ数ヘッダの行定義.
        /// </summary>
        protected LineDataCountHeaderDefine LineDataCountHeader = new LineDataCountHeaderDefine();

        /// <summary>
        /// 浸水深データ数の行定義.
        /// </summary>
        protected LineDataCountDefine LineDataCount = new LineDataCountDefine();

        /// <summary>
        /// 浸水分布図データ行ヘッダの行定義.
        /// </summary>
        protected LineDataHeaderDefine LineDataHeader = new LineDataHeaderDefine();

        /// <summary>
        /// 浸水分布図データ行の行定義.
        /// </summary>
        protected LineDataDefine LineData = new LineDataDefine();

        /// <summary>
        /// エンティティ.
        /// </summary>
        public CaseDefineEntity Entity { get; set; } = new CaseDefineEntity();

        /// <summary>
        /// 浸水深データ数.
        /// </summary>
        protected int dataCount;

        /// <summary>
        /// 浸水深データ行数.
        /// </summary>
        protected int dataLineCount;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="filePath">ファイルパス.</param>
        public CsvCaseDefineFile(string filePath)
            : base(filePath)
        {
        }

        /// <summary>
        /// ケースファイル指定・浸水深CSVファイルリストをロード.
        /// </summary>
        /// <returns>ファイル名リスト</returns>
        public virtual List<string> LoadDataCsvList()
        {
            // The result order is fixed: index 0 holds the maximum-value file name, and the data
            // file names follow in row order. With a declared count of 3 the list has 4 entries.
            List<string> fileList = new List<string>();

            // The encoding is checked before any line is decoded with Enc, so a file in another
            // encoding ends in an exception instead of being read as text.
            if (!IsFileSJIS(currentFilePath))
            {
                throw new SinsuiToolException { ErrorMessage = string.Format("ファイルがSJISではありません。[{0}]", currentFilePath) };
            }

            // The whole file is read at once so the helpers can index rows directly. The count is
            // taken first because GetDataFileNames needs it to know how many rows to read.
            var lines = File.ReadAllLines(currentFilePath, Enc);
            var count = GetCount(lines);
            var maxFileName = GetMaxFileName(lines);
            fileList.Add(maxFileName);

            var dataFileNames = GetDataFileNames(lines, count);
            fileList.AddRange(dataFileNames);

            return fileList;
        }

        /// <summary>
        /// データ数を取得.
        /// </summary>
        /// <param name="lines">行リスト.</param>
        /// <returns>行数</returns>
        protected virtual int GetCount(string[] lines)
        {
            // Row indices in the definitions are zero-based array indices. With the data-count row
            // at 5 and LoadLineOffset 0, the count is read from lines[5], the sixth line, so at
            // least 6 lines are required.
            var countLineNo = LineDataCount.LineInfo.LineNo + LoadLineOffset;

            if (lines.Length < countLineNo + 1)
            {
                throw new SinsuiToolException
                {
                    ErrorMessage = CreateErrorMessage(countLineNo, string.Empty, "浸水深データ数行がありません。", currentFilePath)
                };
            }
            
            // Cells are trimmed, so a value written as ' 12 ' still parses. The split is on plain
            // commas, with no quote handling.
            var cols = lines[countLineNo].Split(',').Select(c => c.Trim()).ToArray();

            // Too few cells raises its own message, separate from the one for an unparsable value.
            if (cols.Length < LineDataCount.LineInfo.ColCount)
            {
                throw new SinsuiToolException
                {
                    ErrorMessage = CreateErrorMessage(countLineNo, string.Empty, "浸水深データ数がありません。", currentFilePath)
                };
            }
            
            int count;

            // TryParse accepts any integer here, including 0 or negative values; this loader makes
            // no range check.
            if (!int.TryParse(cols[LineDataCount.Col.Count.ColumnNo], out count))
            {
                throw new SinsuiToolException
                {
                    ErrorMessage = CreateErrorMessage(countLineNo, string.Empty, "浸水深データ数が不正です。", currentFilePath)
                };
            }

            return count;
        }

        /// <summary>
        /// 分布図MAXファイル名を取得.
        /// </summary>
        /// <param name="lines">行リスト.</param>
        /// <returns>分布図MAXファイル名</returns>
        protected virtual string GetMaxFileName(string[] lines)
        {
            // The maximum-value row sits at index 3 plus LoadLineOffset, so with offset 0 it is
            // the fourth line of the file.
            var dataLineNo = LineMaxData.LineInfo.LineNo + LoadLineOffset;

            if (lines.Length < dataLineNo + 1)
            {
                throw new SinsuiToolException
                {
                    ErrorMessage = CreateErrorMessage(LineMaxData.LineInfo.LineNo, string.Empty, "最大値行がありません。", currentFilePath)
                };
            }

            string lineString = lines[dataLineNo];
            
            // The name is read from LineData's FileName position (column 2), which is the same
            // position as LineMaxData's FileName column.
            return GetFileNameCol(lineString);
        }

        /// <summary>
        /// データファイル名リストを取得.
        /// </summary>
        /// <param name="lines">行リスト.</param>
        /// <param name="count">行数.</param>
        /// <returns>ファイル名リスト</returns>
        protected virtual List<string> GetDataFileNames(string[] lines, int count)
        {
            var lineList = new List<string>();

            // Data rows start at index 7 plus LoadLineOffset and run for exactly count rows.
            var dataLineNo = LineData.LineInfo.LineNo + LoadLineOffset;

            // Example: offset 0 and count 3 need at least 10 lines, and rows 7, 8 and 9 are read.
            // Lines after them are ignored, and a count of 0 yields an empty list.
            if (lines.Length < dataLineNo + count)
            {
                throw new SinsuiToolException { ErrorMessage = CreateErrorMessage(dataLineNo, string.Empty, "データ行がありません。", currentFilePath) };
            }

            // データ行は指定された行数分続く
            for (int i = dataLineNo; i < dataLineNo + count; ++i)
            {
                var line = lines[i];

                // Each row is checked in turn, so the first row with a missing or empty file-name
                // cell stops the whole load with an exception.
                var fileName = GetFileNameCol(line);

                lineList.Add(fileName);
            }
            
            return lineList;
        }

        /// <summary>
        /// コンテンツからファイル名列だけ取得.
        /// </summary>
        /// <param name="line">コンテンツ.</param>
        /// <returns>ファイル名</returns>
        protected string GetFileNameCol(string line)
        {
            // A null result from GetColumn and an empty string produce two different error
            // messages.
            var fileName = GetColumn(line, LineData.Col.FileName.ColumnNo);

            if (fileName == null)
            {
                throw new SinsuiToolException
                {
                    ErrorMessage = CreateErrorMessage(LineData.LineInfo.LineNo, line, Msg.DataFileColNotExist, currentFilePath)
                };
            }

            // Both errors put LineData.LineInfo.LineNo and the full line text into the message,
            // whichever row was being read.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new SinsuiToolException
                {
                    ErrorMessage = CreateErrorMessage(LineData.LineInfo.LineNo, line, Msg.DataError, currentFilePath)
                };
            }

            return fileName;
        }

        /// <summary>
        /// 行全体のフォーマットチェック.
        /// </summary>
        /// <param name="reader">リーダー</param>
        /// <returns>チェック結果</returns>
        protected override List<FormatCheckResult> CheckFormatLines(StreamReader reader)
        {
            // The count comparison runs after the base row-by-row checks, so it sees the dataCount
            // and dataLineCount values left by CheckFormatDataLine during that pass.
            var ret = base.CheckFormatLines(reader);

            // Example: a declared count of 3 with 4 data rows appends one extra NG result at the
            // end, after the per-row results.
            if (dataCount != dataLineCount) // 浸水深データ行数が一致しない
            {
                ret.Add(new FormatCheckResult(ResultCode.NG, "浸水深データ数と浸水深データ行数が一致しません。浸水深データ数、浸水深データ行のいずれかを修正してください。"));
            }

            return ret;
        }

        /// <summary>
        /// 分布図データ行専用.
        /// </summary>
        /// <param name="cols">列リスト.</param>
        /// <param name="offset">行オフセット.</param>
        /// <returns>チェック結果</returns>
        protected List<FormatCheckResult> CheckFormatDataLine(string[] cols, int offset)
        {
            // offset shifts the row numbering so the fixed indices 2 to 7 still match. Example:
            // offset 2 turns currentLineNo 5 into row 3, the maximum-value row.
            var lineNo = currentLineNo - offset;

            // 最大値ヘッダ
            if (lineNo == LineMaxDataHeader.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, LineMaxDataHeader.LineInfo.ColCount, LineMaxDataHeader.LineInfo.ColInfos);
            }

            // 最大値
            if (lineNo == LineMaxData.LineInfo.LineNo)
            {
                // The maximum-value row is added to Entity.Cases with isMax true only when its
                // columns passed; a failed row adds nothing.
                var res = CheckFormatLine(cols, LineMaxData.LineInfo.ColCount, LineMaxData.LineInfo.ColInfos);

                if (IsOk(res))
                {
                    Entity.Cases.Add(DataColsToEntity(cols, true));
                }

                return res;
            }

            // データ数ヘッダ
            if (lineNo == LineDataCountHeader.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, LineDataCountHeader.LineInfo.ColCount, LineDataCountHeader.LineInfo.ColInfos);
            }

            // データ数
            if (lineNo == LineDataCount.LineInfo.LineNo)
            {
                var res = CheckFormatLine(cols, LineDataCount.LineInfo.ColCount, LineDataCount.LineInfo.ColInfos);

                if (IsOk(res))
                {
                    // int.Parse is reached only inside the IsOk branch, so it sees a value the
                    // column check accepted. A failed count row leaves dataCount unchanged.
                    dataCount = int.Parse(cols[LineDataCount.Col.Count.ColumnNo]);
                }

                return res;
            }

            // データヘッダ
            if (lineNo == LineDataHeader.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, LineDataHeader.LineInfo.ColCount, LineDataHeader.LineInfo.ColInfos);
            }

            // データ
            var ret = CheckFormatLine(cols, LineData.LineInfo.ColCount, LineData.LineInfo.ColInfos);

            // Every row number not matched above is checked as a data row, whether it is index 7
            // or beyond or below index 2.
            if (IsOk(ret))
            {
                var entity = DataColsToEntity(cols, false);
                Entity.Cases.Add(entity);
            }

            // The counter increments even when the row failed its checks, so a malformed data row
            // still counts for the comparison in CheckFormatLines while adding no entity. Example:
            // a declared count of 3 with three data rows, one of them failing, gives no count
            // mismatch.
            ++dataLineCount;

            return ret;
        }

        /// <summary>
        /// 行データをヘッダのエンティティに変換.
        /// </summary>
        /// <param name="cols">列データ.</param>
        /// <returns>エンティティ</returns>
        protected virtual CaseDefineHeaderEntity ColsToHeaderEntity(string[] cols)
        {
            // Returns null here; nothing in this class reads header entities, so an override
            // decides whether to build one.
            return null;
        }

        /// <summary>
        /// 行データをエンティティに変換.
        /// </summary>
        /// <param name="cols">列データ.</param>
        /// <param name="isMax">最大値.</param>
        /// <returns>エンティティ</returns>
        protected virtual CaseEntity DataColsToEntity(string[] cols, bool isMax)
        {
            // The maximum-value row and the data rows are both mapped with LineData's column
            // positions 0, 1 and 2. These line up with LineMaxData's Name, LayerName and FileName
            // columns. Time is derived from the layer name, not read from a separate column.
            var entity = new CaseEntity
            {
                Name = cols[LineData.Col.Name.ColumnNo],
                LayerName = cols[LineData.Col.LayerName.ColumnNo],
                FileName = cols[LineData.Col.FileName.ColumnNo],
                Time = GetTime(cols[LineData.Col.LayerName.ColumnNo]),
                IsMax = isMax
            };

            return entity;
        }

        /// <summary>
        /// [yyyyMMdd_(HHmm/最大値?)_集計ケース].XLSX形式の場合は集計時刻を取得.
        /// </summary>
        /// <param name="layername">レイヤ名.</param>
        /// <returns>集計時刻</returns>
        protected int GetTime(string layername)
        {
            // The last underscore-separated part, minus its final character, must be an integer.
            // Example: 'run_60m' splits into 'run' and '60m'; '60' parses, so 60 is returned.
            var sp = layername.Split('_');

            if (sp.Length > 1 && int.TryParse(sp.Last().Substring(0, sp.Last().Length - 1), out int time))
            {
                return time;
            }

            // A layer name with no underscore yields MaxTime (-1). So does one whose trimmed last
            // part isn't a number: in 'area_max', 'ma' fails to parse.
            return MaxTime;
        }

        /// <summary>
        /// 記号行定義.
        /// </summary>
        protected class LineSymbolDefine : BaseLineDefine
        {
            /// <summary>
            /// 行情報.
            /// </summary>
            public LineSymbolDefine()
            {
                // The symbol row uses index 2, the same index as the maximum-value header row.
                // CheckFormatDataLine matches index 2 only against the header definition.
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
                /// 記号列の行定義.
                /// </summary>
                public CsvColumn Longitude = new CsvColumnLongitude(0);

                /// <summary>
                /// 記号列の行定義.
                /// </summary>
                public CsvColumn Latitude = new CsvColumnLatitude(1);

                /// <summary>
                /// 記号列の行定義.
                /// </summary>
                public CsvColumn SymbolMarkNo = new CsvColumnCode(2, new[] { 1.ToString(), 2.ToString(), 3.ToString(), 4.ToString() });
            }
        }

        /// <summary>
        /// 浸水分布図MAXファイル名ヘッダ行定義.
        /// </summary>
        protected class LineMaxDataHeaderDefine : BaseLineDefine
        {
            /// <summary>
            /// 行情報.
            /// </summary>
            public LineMaxDataHeaderDefine()
            {
                // Index 2 is the header row above the maximum-value row. Its three columns are
                // free text rather than fixed titles.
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
                /// 浸水分布図MAXファイル名のタイトルの行定義.
                /// </summary>
                public CsvColumn Name = new CsvColumnFree(0);

                /// <summary>
                /// 浸水分布図MAXファイル名の区分行定義.
                /// </summary>
                public CsvColumn LayerName = new CsvColumnFree(1);

                /// <summary>
                /// 浸水分布図MAXファイル名の行定義.
                /// </summary>
                public CsvColumn FileName = new CsvColumnFree(2);
            }
        }

        /// <summary>
        /// 浸水分布図MAXファイル名行定義.
        /// </summary>
        protected class LineMaxDataDefine : BaseLineDefine
        {
            /// <summary>
            /// 行情報.
            /// </summary>
            public LineMaxDataDefine()
            {
                // Index 3 holds the maximum-value row, and its first cell must be the fixed title.
                // Its other columns sit at positions 1 and 2, as in data rows, and
                // DataColsToEntity and GetFileNameCol rely on that.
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
                /// 浸水分布図MAXファイル名のタイトルの行定義.
                /// </summary>
                public CsvColumn Name = new CsvColumnFix(0, "最大値");

                /// <summary>
                /// 浸水分布図MAXファイル名の区分行定義.
                /// </summary>
                public CsvColumn LayerName = new CsvColumnStr(1, 1, 50, true, false);

                /// <summary>
                /// 浸水分布図MAXファイル名の行定義.
                /// </summary>
                public CsvColumn FileName = new CsvColumnStr(2, 1, 16, true, false);
            }
        }

        /// <summary>
        /// 浸水深データ数ヘッダ行定義.
        /// </summary>
        protected class LineDataCountHeaderDefine : BaseLineDefine
        {
            /// <summary>
            /// 行情報.
            /// </summary>
            public LineDataCountHeaderDefine()
            {
                // Index 4 is the title row for the data count; its single column must match a
                // fixed title.
                LineInfo = new CsvLine(4, Col);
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
                /// 浸水深データ数の行定義.
                /// </summary>
                public CsvColumn Count = new CsvColumnFix(0, "浸水深データ数");
            }
        }

        /// <summary>
        /// 浸水深データ数行定義.
        /// </summary>
        protected class LineDataCountDefine : BaseLineDefine
        {
            /// <summary>
            /// 行情報.
            /// </summary>
            public LineDataCountDefine()
            {
                // Index 5 holds the declared number of data rows in column 0. Both GetCount and
                // CheckFormatDataLine read it from here.
                LineInfo = new CsvLine(5, Col);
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
                /// 浸水深データ数の行定義.
                /// </summary>
                public CsvColumn Count = new CsvColumnInt(0, 1, null, 1);
            }
        }

        /// <summary>
        /// 浸水深データヘッダ行定義.
        /// </summary>
        protected class LineDataHeaderDefine : BaseLineDefine
        {
            /// <summary>
            /// 行情報.
            /// </summary>
            public LineDataHeaderDefine()
            {
                // No column definition object is attached to this row; only its column count of 3
                // is given.
                LineInfo = new CsvLine(6, 3); // データ部と列数が違うので直接指定
            }
        }

        /// <summary>
        /// 浸水深データ行定義.
        /// </summary>
        protected class LineDataDefine : BaseLineDefine
        {
            /// <summary>
            /// 行情報.
            /// </summary>
            public LineDataDefine()
            {
                // Index 7 is the first data row, and every row after it is also a data row. Its
                // file-name column 2 is also the column GetFileNameCol reads for the maximum-value
                // row.
                LineInfo = new CsvLine(7, Col);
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
                /// 浸水深データ数の行定義.
                /// </summary>
                public CsvColumn Name = new CsvColumnStr(0, 1, 50, true, true);

                /// <summary>
                /// ファイル名区分.
                /// </summary>
                public CsvColumn LayerName = new CsvColumnStr(1, 1, 50, true, false);

                /// <summary>
                /// ファイル名.
                /// </summary>
                public CsvColumn FileName = new CsvColumnStr(2, 1, 32, true, false);
            }
        }

        /// <summary>
        /// エラーメッセージ.
        /// </summary>
        protected class Msg
        {
            public const string DataLineNotExist = "浸水深データ行がありません。";

            /// <summary>
            /// Used when GetColumn returns null for the file-name column of a row.
            /// </summary>
            public const string DataFileColNotExist = "浸水深データファイル列がありません。";

            public const string DataError = "浸水深データファイルが不正です。";
        }
    }
}
