/*
 * Checks and reads a metadata CSV whose rows have fixed meanings: a header at row 0, the file
 * identifier at row 1, the west, east, south and north bounds at rows 2 to 5, the folder count at
 * row 6, that many folder rows from row 7, and free classification/item/value rows after them.
 * CheckFormatLine picks a row definition by currentLineNo and, when the row passes, stores its
 * value in Entity. CheckFormatLines then checks rules that span rows, using the Entity that the
 * per-row pass filled. LoadFolders reads folder names straight from the file without Entity, and
 * subclasses supply the folder-name pattern and the sample name.
 */
using LegendLib;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SinsuiCore.BuisinessLogic.Files
{
    public class CsvMetadataFile : CsvFile
    {
        public const string FileName = "METADATA.CSV";
        /// <summary>
        /// Row definitions are instance fields that each build their own column objects, so the
        /// constructor can change the folder-name format and the folder-count minimum for this file
        /// alone.
        /// </summary>
        protected LineHeaderDefine LineHeader = new LineHeaderDefine();
        protected LineFileIdentifierDefine LineFileIdentifier = new LineFileIdentifierDefine();
        protected LineIdentifierInfoWestDefine LineIdentifierInfoWest = new LineIdentifierInfoWestDefine();
        protected LineIdentifierInfoEastDefine LineIdentifierInfoEast = new LineIdentifierInfoEastDefine();
        protected LineIdentifierInfoSouthDefine LineIdentifierInfoSouth = new LineIdentifierInfoSouthDefine();
        protected LineIdentifierInfoNorthDefine LineIdentifierInfoNorth = new LineIdentifierInfoNorthDefine();
        protected LineFolderCountDefine LineFolderCount = new LineFolderCountDefine();
        protected LineFolderDefine LineFolder = new LineFolderDefine();

        /// <summary>
        /// Filled while format checking runs; Folders and Infos are only appended to, so checking
        /// twice with one instance adds the second pass on top of the first.
        /// </summary>
        public MetadataEntity Entity { get; set; } = new MetadataEntity();

        /// <summary>
        /// GetFolderNameFormat is virtual and is called here, so a subclass override runs before
        /// the subclass constructor body and must not depend on state that body sets. For a path
        /// such as X/MERGE/METADATA.CSV the parent name is MERGE, and the count minimum drops from
        /// 1 to 0.
        /// </summary>
        public CsvMetadataFile(string filePath)
            : base(filePath)
        {
            (LineFolder.Col.Item as CsvColumnStr).Format = GetFolderNameFormat();

            // A parent folder named MERGE (any letter case) allows a folder count of 0.
            if (Path.GetFileName(Path.GetDirectoryName(filePath)).ToLower().Equals("MERGE".ToLower()))
            {
                (LineFolderCount.Col.Input as CsvColumnInt).MinValue = 0;
            }
        }

        /// <summary>
        /// Reads the file itself rather than Entity, so it works without a format check: it parses
        /// the folder count from row 6 and takes column 1 of each folder row. With a count of 2,
        /// rows 7 and 8 are read; a file that holds only rows 0 to 7 fails at row 8 with the
        /// count-mismatch message. A count of 0 or less yields an empty list.
        /// </summary>
        public List<string> LoadFolders()
        {
            var folders = new List<string>();

            // Files failing IsFileSJIS are rejected before any line is read.
            if (!IsFileSJIS(currentFilePath))
            {
                throw new SinsuiToolException() { ErrorMessage = string.Format("ファイルがSJISではありません。[{0}]", currentFilePath) };
            }

            var lines = File.ReadAllLines(currentFilePath, Enc);
            var folderCount = GetFolderCount(lines, currentFilePath);
            for (int ln = LineFolder.LineInfo.LineNo; ln < LineFolder.LineInfo.LineNo + folderCount; ln++)
            {
                // ヘッダ行を飛ばす。読み込んだ行数が、フォルダ個数と一致しない場合は、エラー
                if (lines.Length < ln + 1)
                {
                    throw new SinsuiToolException() { ErrorMessage = string.Format(Msg.FolderNotSameCount, currentFilePath) };
                }
                var line = lines[ln];
                string folder = GetColumn(line, LineFolder.Col.Item.ColumnNo);
                // nullは発生しないが一応チェック
                if (folder == null)
                {
                    throw new SinsuiToolException() { ErrorMessage = CreateErrorMessage(ln, line, Msg.FolderColNotExist, currentFilePath) };
                }

                // A name must be non-empty and must match the subclass pattern; with the default
                // empty pattern, any non-empty name passes.
                if (string.IsNullOrEmpty(folder) || !IsCorrectFolderName(folder))
                {
                    throw new SinsuiToolException() { ErrorMessage = CreateErrorMessage(ln, line, Msg.FolderError, currentFilePath) };
                }
                folders.Add(folder);
            }

            return folders;
        }

        /// <summary>
        /// Regex.IsMatch finds a match anywhere in the string, so the pattern has to anchor itself
        /// with ^ and $ if the whole name must fit.
        /// </summary>
        protected bool IsCorrectFolderName(string folderName)
        {
            var pattern = GetFolderNameFormat();
            if (!Regex.IsMatch(folderName, pattern))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The default empty pattern matches any input in Regex.IsMatch; the constructor also uses
        /// it as the folder-name column format.
        /// </summary>
        protected virtual string GetFolderNameFormat()
        {
            return string.Empty;
        }

        /// <summary>
        /// A missing row 6 gives a message without the file path, while the column and parse errors
        /// include it. int.TryParse accepts "3" but rejects "3.0" or an empty cell; no minimum is
        /// enforced here, so 0 or a negative count passes.
        /// </summary>
        private int GetFolderCount(string[] lines, string filePath)
        {
            string line = GetLine(lines, LineFolderCount.LineInfo.LineNo);
            if (line == null)
            {
                throw new SinsuiToolException() { ErrorMessage = Msg.FolderCountLineNotExist };
            }

            var columnStr = GetColumn(line, LineFolderCount.Col.Input.ColumnNo);
            // nullは発生しないが一応チェック
            if (columnStr == null)
            {
                throw new SinsuiToolException() { ErrorMessage = CreateErrorMessage(LineFolderCount.LineInfo.LineNo, line, Msg.FolderCountColNotExist, filePath) };
            }

            if (!int.TryParse(columnStr, out int folderCount))
            {
                throw new SinsuiToolException() { ErrorMessage = CreateErrorMessage(LineFolderCount.LineInfo.LineNo, line, Msg.FolderCountError, filePath) };
            }

            return folderCount;
        }

        /// <summary>
        /// The base pass must run first, because the checks below read Entity as it was filled row
        /// by row. If the count row says 3 but the third folder row fails its own check, Folders
        /// holds 2 and the mismatch is reported as well. Equal bounds fail too: north 35 with south
        /// 35 is rejected.
        /// </summary>
        protected override List<FormatCheckResult> CheckFormatLines(StreamReader reader)
        {
            var results = base.CheckFormatLines(reader);

            if (this.Entity.FolderCount != this.Entity.Folders.Count())
            {
                results.Add(new FormatCheckResult(ResultCode.NG, "フォルダ説明個数とフォルダ説明行数が一致しません。フォルダ説明個数、フォルダ説明行のいずれかを修正してください。"));
            }

            if (this.Entity.IdentifierInfoNorth <= this.Entity.IdentifierInfoSouth)
            {
                results.Add(new FormatCheckResult(ResultCode.NG, "北側境界緯度は南側境界緯度より大きい値を入力してください。"));
            }
            if (this.Entity.IdentifierInfoEast <= this.Entity.IdentifierInfoWest)
            {
                results.Add(new FormatCheckResult(ResultCode.NG, "東側境界経度は西側境界経度より大きい値を入力してください。"));
            }

            // 個別チェックを実施
            results.AddRange(this.CheckInfos());

            return results;
        }

        /// <summary>
        /// Compares every pair of info rows, so an item written three times yields three messages
        /// (pairs 0-1, 0-2 and 1-2). Pairs listed in DupulicatableMetaInfos are exempt.
        /// </summary>
        protected virtual List<FormatCheckResult> CheckInfos()
        {
            var results = new List<FormatCheckResult>();

            // 項目名が重複していないかチェック
            for (int i = 0; i < this.Entity.Infos.Count; i++)
            {
                var info1 = this.Entity.Infos[i];
                for (int j = i + 1; j < this.Entity.Infos.Count; j++)
                {
                    var info2 = this.Entity.Infos[j];

                    if (info1.Classsification != info2.Classsification || (info1.Item != info2.Item))
                    {
                        continue;
                    }

                    if (!DupulicatableMetaInfos.Any(info => info.Classsification == info1.Classsification && info.Item == info1.Item))
                    {
                        var message = $"{info1.Classsification}.{info1.Item}が重複しています。";
                        results.Add(new FormatCheckResult(ResultCode.NG, message));
                    }
                }
            }

            // 識別情報.日付書式チェック
            if (!results.Any())
            {
                // The date is read only when no duplicate was found, because GetMetaInfo uses
                // SingleOrDefault, which throws when two rows share the classification and item.
                var strValue = GetMetaInfo("識別情報", "日付");
                // An empty or missing date is allowed; otherwise it must be exactly eight digits
                // in year, month, day order with no separators, parsed with the current culture.
                if (!string.IsNullOrEmpty(strValue)
                && !DateTime.TryParseExact(strValue, "yyyyMMdd", DateTimeFormatInfo.CurrentInfo, DateTimeStyles.None, out _))
                {
                    results.Add(new FormatCheckResult(ResultCode.NG, "識別情報.日付はyyyyMMdd形式で入力してください。"));
                }
            }

            return results;
        }

        /// <summary>
        /// Returns an empty string when no row matches; callers must make sure there is at most one
        /// match, since SingleOrDefault throws otherwise.
        /// </summary>
        protected string GetMetaInfo(string classification, string item)
        {
            var info = this.Entity.Infos
                                .SingleOrDefault(i => i.Classsification == classification && i.Item == item);
            if (info == null)
            {
                return string.Empty;
            }
            return info.Value;
        }

        /// <summary>
        /// Called once per row with currentLineNo set, and a value is stored in Entity only when
        /// its row passes, so a failed row leaves that Entity property unchanged for the cross-row
        /// checks. Folder rows are found by a range that depends on Entity.FolderCount, so the
        /// count row must be handled before them. If the count row fails, FolderCount is not set,
        /// and rows from 7 are judged against its unchanged value.
        /// </summary>
        protected override List<FormatCheckResult> CheckFormatLine(string[] cols)
        {
            var results = new List<FormatCheckResult>();
            if (this.currentLineNo == LineHeader.LineInfo.LineNo)
            {
                // ヘッダ行
                results = CheckFormatLine(cols, LineHeader.LineInfo.ColCount, LineHeader.LineInfo.ColInfos);
            }
            else if (this.currentLineNo == LineFileIdentifier.LineInfo.LineNo)
            {
                // ファイル識別子
                results = CheckFormatLine(cols, LineFileIdentifier.LineInfo.ColCount, LineFileIdentifier.LineInfo.ColInfos);
                if (IsOk(results))
                {
                    Entity.FileIdentifier = cols[LineFileIdentifier.Col.Input.ColumnNo];
                }
            }
            else if (this.currentLineNo == LineIdentifierInfoWest.LineInfo.LineNo)
            {
                // 識別情報 西側境界経度
                results = CheckFormatLine(cols, LineIdentifierInfoWest.LineInfo.ColCount, LineIdentifierInfoWest.LineInfo.ColInfos);
                if (IsOk(results))
                {
                    Entity.IdentifierInfoWest = double.Parse(cols[LineIdentifierInfoWest.Col.Input.ColumnNo]);
                }
            }
            else if (this.currentLineNo == LineIdentifierInfoEast.LineInfo.LineNo)
            {
                // 識別情報 東側境界経度
                results = CheckFormatLine(cols, LineIdentifierInfoEast.LineInfo.ColCount, LineIdentifierInfoEast.LineInfo.ColInfos);
                if (IsOk(results))
                {
                    Entity.IdentifierInfoEast = double.Parse(cols[LineIdentifierInfoEast.Col.Input.ColumnNo]);
                }
            }
            else if (this.currentLineNo == LineIdentifierInfoSouth.LineInfo.LineNo)
            {
                // 識別情報 南側境界緯度
                results = CheckFormatLine(cols, LineIdentifierInfoSouth.LineInfo.ColCount, LineIdentifierInfoSouth.LineInfo.ColInfos);
                if (IsOk(results))
                {
                    Entity.IdentifierInfoSouth = double.Parse(cols[LineIdentifierInfoSouth.Col.Input.ColumnNo]);
                }
            }
            else if (this.currentLineNo == LineIdentifierInfoNorth.LineInfo.LineNo)
            {
                // 識別情報 北側境界緯度
                results = CheckFormatLine(cols, LineIdentifierInfoNorth.LineInfo.ColCount, LineIdentifierInfoNorth.LineInfo.ColInfos);
                if (IsOk(results))
                {
                    Entity.IdentifierInfoNorth = double.Parse(cols[LineIdentifierInfoNorth.Col.Input.ColumnNo]);
                }
            }
            else if (this.currentLineNo == LineFolderCount.LineInfo.LineNo)
            {
                // フォルダ説明個数
                results = CheckFormatLine(cols, LineFolderCount.LineInfo.ColCount, LineFolderCount.LineInfo.ColInfos);
                if (IsOk(results))
                {
                    Entity.FolderCount = int.Parse(cols[LineFolderCount.Col.Input.ColumnNo]);
                }
            }
            else if (this.currentLineNo >= LineFolder.LineInfo.LineNo &&
                     this.currentLineNo < LineFolder.LineInfo.LineNo + Entity.FolderCount)
            {
                // フォルダ説明
                results = CheckFormatLine(cols, LineFolder.LineInfo.ColCount, LineFolder.LineInfo.ColInfos);
                if (IsOk(results))
                {
                    Entity.Folders.Add(new FolderEntity()
                    {
                        Name = cols[LineFolder.Col.Item.ColumnNo],
                        Description = cols[LineFolder.Col.Input.ColumnNo]
                    });
                }
                else
                {
                    // On failure, every message on the name column is replaced with a hint built
                    // from the subclass sample, for example "BP00000" for the Kozui subclass;
                    // messages on other columns keep their text.
                    string msg = $"\"{GetCaseFolderSampleName()}\"形式で入力してください。";
                    results.Where(r => r.ColNo == LineFolder.Col.Item.ColumnNo).ToList()
                            .ForEach(r => r.Message = msg);
                }
            }
            else if (cols.Length < 3)
            {
                results.Add(new FormatCheckResult(ResultCode.NG, "3列入力してください。"));
            }
            else
            {
                // Info rows get no column checks here; duplicates and the date are checked later
                // in CheckInfos.
                Entity.Infos.Add(CreateMetaInfo(cols));
            }

            return results;
        }

        /// <summary>
        /// The value is column 2. A fourth column is joined to it with a comma and a space, and the
        /// result is stripped of surrounding quotes and spaces, so columns x, y, "A and B" give A,
        /// B. Columns beyond index 3 are dropped, and with only three columns no trimming is done.
        /// </summary>
        protected MetaInfoEntity CreateMetaInfo(string[] cols)
        {
            string value = cols[2];
            if (cols.Length >= 4)
            {
                value += $", {cols[3]}";
                // 項目値の「"」「 」を除去する
                value = value.Trim('"', ' ');
            }
            return new MetaInfoEntity()
            {
                Classsification = cols[0],
                Item = ToNarrow(cols[1]),
                Value = value
            };
        }

        /// <summary>
        /// Only the full-width underscore is replaced; other full-width characters in the item name
        /// stay as they are.
        /// </summary>
        protected string ToNarrow(string value)
        {
            // 「_」を半角に変換する
            return value.Replace('＿', '_');
        }

        /// <summary>
        /// Default empty sample; the folder-row hint then shows empty quotes unless a subclass
        /// overrides this.
        /// </summary>
        public virtual string GetCaseFolderSampleName()
        {
            return string.Empty;
        }

        #region 項目名が重複しているかどうかを判定する際に除外するデータ

        /// <summary>
        /// Classification/item pairs that may repeat without a duplicate error; matching is exact
        /// string equality on Classsification and Item, the latter after ToNarrow.
        /// </summary>
        private static List<MetaInfoEntity> DupulicatableMetaInfos = new List<MetaInfoEntity>()
        {
            new MetaInfoEntity(){ Classsification = "問合せ先", Item = "電子ﾒｰﾙｱﾄﾞﾚｽ" }, new MetaInfoEntity(){ Classsification = "問合せ先", Item = "国" },
            new MetaInfoEntity(){ Classsification = "問合せ先", Item = "ファクシミリ番号" }, new MetaInfoEntity(){ Classsification = "問合せ先", Item = "市区町村" },
            new MetaInfoEntity(){ Classsification = "問合せ先", Item = "住所詳細" }, new MetaInfoEntity(){ Classsification = "問合せ先", Item = "電話番号" },
            new MetaInfoEntity(){ Classsification = "問合せ先", Item = "都道府県名" }, new MetaInfoEntity(){ Classsification = "問合せ先", Item = "役割" },
            new MetaInfoEntity(){ Classsification = "問合せ先", Item = "郵便番号" }
        };

        #endregion 項目名が重複しているかどうかを判定する際に除外するデータ

        #region ファイル定義

        /// <summary>
        /// Row 0 must hold the three fixed header texts in columns 0 to 2.
        /// </summary>
        protected class LineHeaderDefine : BaseLineDefine
        {
            public ColDefine Col = new ColDefine();

            public LineHeaderDefine()
            {
                LineInfo = new CsvLine(0, this.Col);
            }

            public class ColDefine : BaseColDefine
            {
                public CsvColumn Class = new CsvColumnFix(0, "区分");
                public CsvColumn Item = new CsvColumnFix(1, "項目");
                public CsvColumn Input = new CsvColumnFix(2, "入力");
            }
        }

        protected class LineFileIdentifierDefine : BaseLineDefine
        {
            public ColDefine Col = new ColDefine();

            public LineFileIdentifierDefine()
            {
                LineInfo = new CsvLine(1, Col);
            }

            public class ColDefine : BaseColDefine
            {
                public CsvColumn Class = new CsvColumnFix(0, "ファイル識別子");
                public CsvColumn Item = new CsvColumnFix(1, "ファイル識別子");
                /// <summary>
                /// The identifier value allows up to 50 characters and full-width text, unlike the
                /// folder columns, which are half-width only.
                /// </summary>
                public CsvColumn Input = new CsvColumnStr(2, minLen: 0, maxLen: 50, isHalfOnly: false, notNull: true);
            }
        }

        protected class LineIdentifierInfoWestDefine : BaseLineDefine
        {
            public ColDefine Col = new ColDefine();

            public LineIdentifierInfoWestDefine()
            {
                LineInfo = new CsvLine(2, Col);
            }

            public class ColDefine : BaseColDefine
            {
                public CsvColumn Class = new CsvColumnFix(0, "識別情報");
                public CsvColumn Item = new CsvColumnFix(1, "西側境界経度");
                public CsvColumn Input = new CsvColumnLongitude(2);
            }
        }

        protected class LineIdentifierInfoEastDefine : BaseLineDefine
        {
            public ColDefine Col = new ColDefine();

            public LineIdentifierInfoEastDefine()
            {
                LineInfo = new CsvLine(3, Col);
            }

            public class ColDefine : BaseColDefine
            {
                public CsvColumn Class = new CsvColumnFix(0, "識別情報");
                public CsvColumn Item = new CsvColumnFix(1, "東側境界経度");
                public CsvColumn Input = new CsvColumnLongitude(2);
            }
        }

        protected class LineIdentifierInfoSouthDefine : BaseLineDefine
        {
            public ColDefine Col = new ColDefine();

            public LineIdentifierInfoSouthDefine()
            {
                LineInfo = new CsvLine(4, Col);
            }

            public class ColDefine : BaseColDefine
            {
                public CsvColumn Class = new CsvColumnFix(0, "識別情報");
                public CsvColumn Item = new CsvColumnFix(1, "南側境界緯度");
                public CsvColumn Input = new CsvColumnLatitude(2);
            }
        }

        protected class LineIdentifierInfoNorthDefine : BaseLineDefine
        {
            public ColDefine Col = new ColDefine();

            public LineIdentifierInfoNorthDefine()
            {
                LineInfo = new CsvLine(5, Col);
            }

            public class ColDefine : BaseColDefine
            {
                public CsvColumn Class = new CsvColumnFix(0, "識別情報");
                public CsvColumn Item = new CsvColumnFix(1, "北側境界緯度");
                public CsvColumn Input = new CsvColumnLatitude(2);
            }
        }

        protected class LineFolderCountDefine : BaseLineDefine
        {
            public ColDefine Col = new ColDefine();

            public LineFolderCountDefine()
            {
                LineInfo = new CsvLine(6, Col);
            }

            public class ColDefine : BaseColDefine
            {
                public CsvColumn Class = new CsvColumnFix(0, "フォルダ説明個数");
                public CsvColumn Item = new CsvColumnFix(1, "フォルダ説明個数");
                /// <summary>
                /// Minimum 1 under CheckFormatLine; LoadFolders parses this cell with int.TryParse
                /// and does not apply it.
                /// </summary>
                public CsvColumn Input = new CsvColumnInt(2, 1, minValue: 1);
            }
        }

        protected class LineFolderDefine : BaseLineDefine
        {
            public ColDefine Col = new ColDefine();

            public LineFolderDefine()
            {
                // Row 7 is only the first folder row; CheckFormatLine extends the range by
                // Entity.FolderCount.
                LineInfo = new CsvLine(7, Col);
            }

            public class ColDefine : BaseColDefine
            {
                public CsvColumn Class = new CsvColumnFix(0, "フォルダ説明");
                /// <summary>
                /// The empty format is overwritten in the constructor with GetFolderNameFormat.
                /// </summary>
                public CsvColumn Item = new CsvColumnStr(1, 1, isHalfOnly: true, notNull: true, format: string.Empty);
                public CsvColumn Input = new CsvColumnStr(2, minLen: 0, maxLen: 50, isHalfOnly: true, notNull: true);
            }
        }

        #endregion ファイル定義

        #region メッセージ

        private class Msg
        {
            public const string FolderCountLineNotExist = "フォルダ説明個数行がありません。";
            public const string FolderCountColNotExist = "フォルダ説明個数列がありません。";
            public const string FolderCountError = "フォルダ説明個数が不正です。";
            public const string FolderColNotExist = "フォルダ名列がありません。";
            public const string FolderError = "フォルダ名が不正です。";
            /// <summary>
            /// Takes the file path through string.Format; the other messages are used as they are
            /// or passed to CreateErrorMessage.
            /// </summary>
            public const string FolderNotSameCount = "フォルダ説明個数とフォルダ説明の数が一致しません。[{0}]";
        }

        #endregion メッセージ
    }
}
