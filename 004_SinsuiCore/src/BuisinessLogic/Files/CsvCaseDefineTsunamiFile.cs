using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Extensions;
using System.Collections.Generic;
using System.IO;

namespace SinsuiCore.BuisinessLogic.Files
{
    public class CsvCaseDefineTsunamiFile : CsvCaseDefineFile
    {
        public const string FileName = "TSUNAMI_CASE.CSV";

        /// <summary>
        /// The base line numbers are overridden because the tsunami layout puts six lines (source
        /// count, sources, fault parameter) ahead of them. These values hold for a single source
        /// and are shifted by LineNoOffset, or by the mapping in CheckFormatLine, when there are
        /// more.
        /// </summary>
        public CsvCaseDefineTsunamiFile(string filePath) : base(filePath)
        {
            this.LineMaxDataHeader.LineInfo.LineNo = 6;
            this.LineMaxData.LineInfo.LineNo = 7;
            this.LineDataCountHeader.LineInfo.LineNo = 8;
            this.LineDataCount.LineInfo.LineNo = 9;
            this.LineDataHeader.LineInfo.LineNo = 10;
            this.LineData.LineInfo.LineNo = 11;

            // Header must be a CaseDefineHeaderTsunamiEntity because AddHeaderTsunamiSource and
            // SetHeaderFaultParameter cast it with as and write tsunami-only fields.
            this.Header = new CaseDefineHeaderTsunamiEntity();
        }

        /// <summary>
        /// Returns the max data file name first, followed by one file name per data row from the
        /// shifted data start to the end of the file. It throws SinsuiToolException if the file is
        /// not SJIS, if the count lines are missing or malformed, if a data row lacks a file name,
        /// or if the number of data rows differs from the declared count.
        /// </summary>
        public override List<string> LoadDataFileNames()
        {
            var result = new List<string>();

            if (!IsSJIS())
            {
                throw new Common.SinsuiToolException
                {
                    ErrorMessage = $"ファイルがSJISではありません。[{FilePath}]",
                };
            }

            var lines = File.ReadAllLines(FilePath, CsvFile.Enc);

            int tsunamiSourceCount = this.GetTsunamiSourceCount(lines);

            // Stored so that the data loop below starts past the extra source rows; with 3 sources
            // the offset is 2.
            this.LineNoOffset = tsunamiSourceCount - 1;

            // Example: with 3 sources the data-count line is 9 + 3 − 1 = 11.
            int lineOfGetDataCount = this.LineDataCount.LineInfo.LineNo + tsunamiSourceCount - 1;

            var dataCountLine = CsvFile.GetLine(lines, lineOfGetDataCount);
            if (dataCountLine == null)
            {
                throw new Common.SinsuiToolException
                {
                    ErrorMessage = $"浸水深データ数の取得に失敗しました。[{FilePath}]",
                };
            }

            var dataCountCols = CsvFile.GetColumns(dataCountLine);
            // A line with fewer columns than its definition expects is reported the same way as a
            // missing line.
            if (dataCountCols.Length < this.LineDataCount.LineInfo.ColCount)
            {
                throw new Common.SinsuiToolException
                {
                    ErrorMessage = $"浸水深データ数の取得に失敗しました。[{FilePath}]",
                };
            }

            if (!int.TryParse(dataCountCols[this.LineDataCount.Col.Count.ColumnNo], out int caseCount))
            {
                throw new Common.SinsuiToolException
                {
                    ErrorMessage = $"浸水深データ数の取得に失敗しました。[{FilePath}]",
                };
            }

            // Added before any data row, so index 0 of the result is always the max data file.
            string maxDataFileName = this.GetMaxDataFileName(lines);
            result.Add(maxDataFileName);

            int endLine = lines.Length;
            for (int lineNo = this.LineData.LineInfo.LineNo + this.LineNoOffset; lineNo < endLine; lineNo++)
            {
                string line = CsvFile.GetLine(lines, lineNo);
                if (line == null)
                {
                    throw new Common.SinsuiToolException
                    {
                        ErrorMessage = CsvFile.CreateErrorMessage(lineNo, string.Empty, "浸水深データ行がありません。", this.FilePath),
                    };
                }
                string fileName = CsvFile.GetColumn(line, this.LineData.Col.FileName.ColumnNo);
                if (fileName == null)
                {
                    throw new Common.SinsuiToolException
                    {
                        ErrorMessage = CsvFile.CreateErrorMessage(lineNo, line, "浸水深データファイル列がありません。", this.FilePath),
                    };
                }
                // The null check above reports a missing column; this one rejects an empty value.
                if (string.IsNullOrEmpty(fileName))
                {
                    throw new Common.SinsuiToolException
                    {
                        ErrorMessage = CsvFile.CreateErrorMessage(lineNo, line, "浸水深データファイルが不正です。", this.FilePath),
                    };
                }

                result.Add(fileName);
            }

            // The max data file at index 0 is excluded from the comparison, so with caseCount 4
            // the list must hold 5 names.
            if (result.Count - 1 != caseCount)
            {
                throw new Common.SinsuiToolException
                {
                    ErrorMessage = $"浸水深データ数と浸水深データ行数が一致しません。[{FilePath}]",
                };
            }

            return result;
        }

        private int GetTsunamiSourceCount(string[] lines)
        {
            int lineNo = this.LineTsunamiSourceCount.LineInfo.LineNo;
            var line = CsvFile.GetLine(lines, lineNo);
            if (line == null)
            {
                throw new Common.SinsuiToolException
                {
                    ErrorMessage = CsvFile.CreateErrorMessage(lineNo, string.Empty, "津波波源数行がありません。", this.FilePath),
                };
            }

            var data = CsvFile.GetColumn(line, this.LineTsunamiSourceCount.Col.TsunamiSourceCount.ColumnNo);
            if (data == null)
            {
                throw new Common.SinsuiToolException
                {
                    ErrorMessage = CsvFile.CreateErrorMessage(lineNo, line, "津波波源数がありません。", this.FilePath),
                };
            }

            if(!int.TryParse(data, out int result))
            {
                throw new Common.SinsuiToolException
                {
                    ErrorMessage = CsvFile.CreateErrorMessage(lineNo, line, "津波波源数が不正です。", this.FilePath),
                };
            }

            return result;
        }

        #region フォーマットチェック

        private int TsunamiSourceCount = 0;
        private int TsunamiSourceLineCount = 0;

        /// <summary>
        /// After base.CheckFormatLines returns, a mismatch between declared sources and source rows
        /// adds one NG result. Because FormatCheckErrorCount is incremented before the test, the
        /// message is added only while the running error total stays at 100 or below.
        /// </summary>
        protected override List<FormatCheckResultInfo> CheckFormatLines(StreamReader reader)
        {
            var result = base.CheckFormatLines(reader);

            if(TsunamiSourceCount != this.TsunamiSourceLineCount)
            {
                if (++FormatCheckErrorCount <= 100)
                {
                    result.Add(new FormatCheckResultInfo(ResultCode.NG, $"津波波源数と津波波源行数が一致しません。津波波源数、津波波源行のいずれかを修正してください。"));
                }
            }

            return result;
        }

        private LineTsunamiSourceCountDefine LineTsunamiSourceCount = new LineTsunamiSourceCountDefine();

        private LineTsunamiSourceCountHeaderDefine LineTsunamiSourceCountHeader = new LineTsunamiSourceCountHeaderDefine();
        private LineTsunamiSourceHeaderDefine LineTsunamiSourceHeader = new LineTsunamiSourceHeaderDefine();
        private LineTsunamiSourceDefine LineTsunamiSource = new LineTsunamiSourceDefine();

        private LineFaultParameterHeaderDefine LineFaultParameterHeader = new LineFaultParameterHeaderDefine();
        private LineFaultParameterDefine LineFaultParameter = new LineFaultParameterDefine();

        protected override List<FormatCheckResultInfo> CheckFormatLine(string[] cols)
        {
            //津波波源数ヘッダー
            if (this.CurrentLineNo == this.LineTsunamiSourceCountHeader.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, this.LineTsunamiSourceCountHeader.LineInfo.ColCount, this.LineTsunamiSourceCountHeader.LineInfo.ColInfos);
            }
            //津波波源数
            else if (this.CurrentLineNo == this.LineTsunamiSourceCount.LineInfo.LineNo)
            {
                var result = CheckFormatLine(cols, this.LineTsunamiSourceCount.LineInfo.ColCount, this.LineTsunamiSourceCount.LineInfo.ColInfos);

                if (IsOK(result))
                {
                    // Parsed only after IsOK, so int.Parse runs only on a line that passed its
                    // column checks; if this line fails, TsunamiSourceCount stays 0.
                    this.TsunamiSourceCount = int.Parse(cols[this.LineTsunamiSourceCount.Col.TsunamiSourceCount.ColumnNo]);
                }

                return result;
            }
            //津波波源ヘッダー
            else if (this.CurrentLineNo == this.LineTsunamiSourceHeader.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, this.LineTsunamiSourceHeader.LineInfo.ColCount, this.LineTsunamiSourceHeader.LineInfo.ColInfos);
            }

            int lineNoOfTmpTsunamiSource = this.CurrentLineNo - (this.TsunamiSourceCount - 1);

            //津波波源（波源数分）
            if (lineNoOfTmpTsunamiSource <= this.LineTsunamiSource.LineInfo.LineNo)
            {
                var result = CheckFormatLine(cols, this.LineTsunamiSource.LineInfo.ColCount, this.LineTsunamiSource.LineInfo.ColInfos);

                if (IsOK(result))
                {
                    this.AddHeaderTsunamiSource(cols, this.Header);
                }

                // Counted whether or not the row passed, so the comparison in CheckFormatLines
                // reflects the rows present rather than the rows that are valid.
                TsunamiSourceLineCount++;

                return result;
            }
            //断層パラメータヘッダー
            else if (lineNoOfTmpTsunamiSource == this.LineFaultParameterHeader.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, this.LineFaultParameterHeader.LineInfo.ColCount, this.LineFaultParameterHeader.LineInfo.ColInfos);
            }
            //断層パラメータ
            else if (lineNoOfTmpTsunamiSource == this.LineFaultParameter.LineInfo.LineNo)
            {
                var result = CheckFormatLine(cols, this.LineFaultParameter.LineInfo.ColCount, this.LineFaultParameter.LineInfo.ColInfos);

                if (IsOK(result))
                {
                    this.SetHeaderFaultParameter(cols, this.Header);
                }

                return result;
            }
            //最大水位データファイルヘッダー
            else if (lineNoOfTmpTsunamiSource == this.LineMaxDataHeader.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, this.LineMaxDataHeader.LineInfo.ColCount, this.LineMaxDataHeader.LineInfo.ColInfos);
            }
            //最大水位データファイル
            else if (lineNoOfTmpTsunamiSource == this.LineMaxData.LineInfo.LineNo)
            {
                var result = CheckFormatLine(cols, this.LineMaxData.LineInfo.ColCount, this.LineMaxData.LineInfo.ColInfos);

                if (IsOK(result))
                {
                    // The max data file row goes into Cases through the same DataColsToEntity
                    // conversion used for the data rows.
                    this.Cases.Add(this.DataColsToEntity(cols));
                }

                return result;
            }
            //浸水深データ数ヘッダー
            else if (lineNoOfTmpTsunamiSource == this.LineDataCountHeader.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, this.LineDataCountHeader.LineInfo.ColCount, this.LineDataCountHeader.LineInfo.ColInfos);
            }
            else if (lineNoOfTmpTsunamiSource == this.LineDataCount.LineInfo.LineNo)
            {
                var result = CheckFormatLine(cols, this.LineDataCount.LineInfo.ColCount, this.LineDataCount.LineInfo.ColInfos);

                if (IsOK(result))
                {
                    // DataCount keeps the declared number of data rows, parsed only after the line
                    // passes its checks.
                    this.DataCount = int.Parse(cols[this.LineDataCount.Col.Count.ColumnNo]);
                }

                return result;
            }
            //浸水深データファイルヘッダー
            else if (lineNoOfTmpTsunamiSource == this.LineDataHeader.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, this.LineDataHeader.LineInfo.ColCount, this.LineDataHeader.LineInfo.ColInfos);
            }

            //浸水深データファイル
            var rets = CheckFormatLine(cols, this.LineData.LineInfo.ColCount, this.LineData.LineInfo.ColInfos);

            if (IsOK(rets))
            {
                this.Cases.Add(this.DataColsToEntity(cols));
            }

            // Incremented for every data row, whatever the check result.
            this.DataLineCount++;

            return rets;
        }

        #region データ読込

        /// <summary>
        /// In these nested definitions, the first CsvLine argument is the line's position when
        /// there is one source (0–5); CheckFormatLine and LoadDataFileNames add the source shift
        /// themselves.
        /// </summary>
        private class LineTsunamiSourceCountHeaderDefine : BaseLineDefine
        {
            public LineTsunamiSourceCountHeaderDefine()
            {
                this.LineInfo = new CsvLine(0, 1);
            }
        }

        private class LineTsunamiSourceCountDefine : BaseLineDefine
        {
            public ColDefine Col = new ColDefine();

            public LineTsunamiSourceCountDefine()
            {
                this.LineInfo = new CsvLine(1, this.Col);
            }

            public class ColDefine : BaseColDefine
            {
                public CsvColumn TsunamiSourceCount = new CsvColumnInt(0, 1, null, 1);
            }
        }

        private class LineTsunamiSourceHeaderDefine : BaseLineDefine
        {
            public LineTsunamiSourceHeaderDefine()
            {
                this.LineInfo = new CsvLine(2, 3);
            }
        }

        private class LineTsunamiSourceDefine : BaseLineDefine
        {
            public ColDefine Col = new ColDefine();

            public LineTsunamiSourceDefine()
            {
                this.LineInfo = new CsvLine(3, this.Col);
            }

            public class ColDefine : BaseColDefine
            {
                public CsvColumn Lon = new CsvColumnLongitude(0);
                public CsvColumn Lat = new CsvColumnLatitude(1);
                public CsvColumn Time = new CsvColumnDateTime(2, false);
            }
        }

        private class LineFaultParameterHeaderDefine : BaseLineDefine
        {
            public LineFaultParameterHeaderDefine()
            {
                this.LineInfo = new CsvLine(4, 3);
            }
        }

        private class LineFaultParameterDefine : BaseLineDefine
        {
            public ColDefine Col = new ColDefine();

            public LineFaultParameterDefine()
            {
                this.LineInfo = new CsvLine(5, this.Col);
            }

            public class ColDefine : BaseColDefine
            {
                public CsvColumn Parameter = new CsvColumnStr(0, 1, 50);
                public CsvColumn Name = new CsvColumnStr(1, 1, 50);
                /// <summary>
                /// Lists the names of four TsunamiSourceAttribute members as this column's codes;
                /// SetHeaderFaultParameter converts the stored value back with ToEnum.
                /// </summary>
                public CsvColumn Attribute = new CsvColumnCode(2, TsunamiSourceAttribute.Source.ToString(), TsunamiSourceAttribute.NumericValue.ToString(), TsunamiSourceAttribute.KeepPerroid.ToString(), TsunamiSourceAttribute.PlateStatus.ToString());
            }
        }

        /// <summary>
        /// Appends one source per validated row, building a coordinate from the row's longitude and
        /// latitude and parsing its time column. The direct parses depend on CheckFormatLine
        /// calling this only after IsOK.
        /// </summary>
        private void AddHeaderTsunamiSource(string[] cols, CaseDefineHeaderEntity header)
        {
            var headerTsunamiCase = header as CaseDefineHeaderTsunamiEntity;
            headerTsunamiCase.TsunamiSources.Add(new TsunamiSourceEntity
            {
                Coordinate = new MeshLib.Entity.CoordinateEntity { Lon = double.Parse(cols[this.LineTsunamiSource.Col.Lon.ColumnNo]), Lat = double.Parse(cols[this.LineTsunamiSource.Col.Lat.ColumnNo]) },
                Time = ((CsvColumnDateTime)this.LineTsunamiSource.Col.Time).Parse(cols[this.LineTsunamiSource.Col.Time.ColumnNo]).Value,
            });
        }

        /// <summary>
        /// Copies the fault parameter, source name and attribute into the tsunami header; it is
        /// called only once the fault parameter line passes its checks.
        /// </summary>
        private void SetHeaderFaultParameter(string[] cols, CaseDefineHeaderEntity header)
        {
            var headerTsunamiCase = header as CaseDefineHeaderTsunamiEntity;
            headerTsunamiCase.FaultParameter = cols[this.LineFaultParameter.Col.Parameter.ColumnNo];
            headerTsunamiCase.TsunamiSourceName = cols[this.LineFaultParameter.Col.Name.ColumnNo];
            headerTsunamiCase.Attribute = cols[this.LineFaultParameter.Col.Attribute.ColumnNo].ToEnum<TsunamiSourceAttribute>();
        }

        #endregion

        #endregion
    }
}
