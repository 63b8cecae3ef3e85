/*
 * Reads and validates the CSV that links breach points (破堤点) to water-level stations: one header
 * line followed by data lines. Format checking goes through CheckFormatLine, which compares
 * currentLineNo with the header index. It treats that line as the header and any other line as
 * data, and adds each valid data line to CaseEntities as a side effect. LoadCases is a separate
 * path that rereads the file and returns only the breach point numbers. The line layouts live in
 * the nested define classes, which a subclass can replace to change the column set.
 */
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SinsuiCore.BuisinessLogic.Files
{
    /// <summary>
    /// 破堤点と水位観測所の関係データ
    /// </summary>
    public class CsvWlStationFile : CsvFile
    {
        #region 定数

        /// <summary>
        /// ファイル名
        /// </summary>
        public const string FileName = "WL_STATION.CSV";

        #endregion

        #region プロパティ

        /// <summary>
        /// ヘッダー行定義
        /// </summary>
        protected LineHeaderDefine LineHeader = new LineHeaderDefine();

        /// <summary>
        /// データ行定義
        /// </summary>
        protected LineDataDefine LineData = new LineDataDefine();

        /// <summary>
        /// 破堤点と水位観測所の関係地情報リスト
        /// </summary>
        public List<WlStationEntity> CaseEntities { get; set; } = new List<WlStationEntity>();

        #endregion

        #region 初期化処理

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        public CsvWlStationFile(string filePath) : base(filePath) { }

        #endregion

        #region 公開処理

        /// <summary>
        /// 破堤点と水位観測所の関係データファイルから破堤点Noを読み込んで返す
        /// </summary>
        /// <returns>破堤点Noのリスト</returns>
        public virtual List<string> LoadCases()
        {
            var cases = new List<string>();

            // A file not in Shift-JIS stops loading with an exception before any line is read.
            if (!IsFileSJIS(currentFilePath))
            {
                throw new SinsuiToolException() { ErrorMessage = $"ファイルがSJISではありません。[{currentFilePath}]" };
            }

            string[] lines = File.ReadAllLines(currentFilePath, Enc);
            // At least LineNo + 1 lines are needed, i.e. two lines with data starting at index 1,
            // so a file holding only a header throws.
            if (lines.Length < LineData.LineInfo.LineNo + 1)
            {
                throw new SinsuiToolException() { ErrorMessage = $"破堤点と水位観測所の関係データファイルのデータ行がありません。[{currentFilePath}]" };
            }
            //データ行
            for (int i = LineData.LineInfo.LineNo; i < lines.Length; i++)
            {
                // Every line from the data start index is treated as data, and the first bad line
                // throws with its index and text.
                string line = lines[i];

                //破堤点No
                string caseNo = GetColumn(line, LineData.Col.CaseNo.ColumnNo);
                // A null column is reported as a missing column, separately from a column that is
                // present but empty.
                if (caseNo == null)
                {
                    throw new SinsuiToolException() { ErrorMessage = CreateErrorMessage(i, line, Msg.DataFileColNotExist, currentFilePath) };
                }
                if (string.IsNullOrEmpty(caseNo))
                {
                    throw new SinsuiToolException() { ErrorMessage = CreateErrorMessage(i, line, Msg.DataError, currentFilePath) };
                }

                // Numbers are returned in file order, and duplicates are kept.
                cases.Add(caseNo);
            }
            return cases;
        }

        #endregion

        #region フォーマットチェック

        /// <summary>
        /// 行のフォーマットチェック
        /// </summary>
        /// <param name="cols">行の列情報</param>
        /// <returns>チェック結果リスト</returns>
        protected override List<FormatCheckResult> CheckFormatLine(string[] cols)
        {
            // The header line only needs the expected column count; its contents are not checked.
            if (currentLineNo == LineHeader.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, LineHeader.LineInfo.ColCount);
            }

            //データ行ならフォーマットチェック
            List<FormatCheckResult> results = CheckFormatLine(cols, LineData.LineInfo.ColCount, LineData.LineInfo.ColInfos);

            // Entities are added only for lines whose every check passes. CaseEntities therefore
            // reflects the valid data lines seen during format checking and is not filled by
            // LoadCases.
            if (IsOk(results))
            {
                //破堤点と水位観測地のリスト作成
                AddEntity(cols);
            }
            else
            { //破堤点Noが不正ならフォルダ名のフォーマットメッセージを返します
                // Only results for the CaseNo column get this message, built from the sample name;
                // the list items are changed in place.
                var msg = $"\"{GetCaseFolderSampleName()}\"形式で入力してください。";
                results.Where(r => r.ColNo == LineData.Col.CaseNo.ColumnNo).ToList().ForEach(r =>
                {
                    r.Message = msg;
                });
            }

            return results;
        }

        protected virtual void AddEntity(string[] cols)
        {
            // Requests the base entity type; DataColsToEntity is the override point that lets a
            // subclass fill a richer entity.
            CaseEntities.Add(DataColsToEntity<WlStationEntity>(cols));
        }
        protected virtual T DataColsToEntity<T>(string[] cols) where T : WlStationEntity, new()
        {
            // Only CaseNo is filled, read from the split columns at the column's ColumnNo.
            return new WlStationEntity() {
                CaseNo = cols[LineData.Col.CaseNo.ColumnNo],
            } as T;
        }

        /// <summary>
        /// 破堤点No形式（ケースフォルダー形式）のサンプルを返す
        /// </summary>
        /// <returns></returns>
        public virtual string GetCaseFolderSampleName()
        {
            // The base returns an empty sample, so the CaseNo error message shows empty quotes
            // unless a subclass overrides this.
            return string.Empty;
        }

        #endregion

        #region 内部クラス

        protected class LineHeaderDefine : BaseLineDefine
        {
            public LineHeaderDefine()
            {
                LineInfo = new Line.CsvLine(0, 3);
            }
        }

        protected class LineDataDefine : BaseLineDefine
        {
            //列定義
            public ColDefine Col = new ColDefine();

            public LineDataDefine()
            {
                // Col is initialized before this body runs, so the data line at index 1 takes its
                // column count and column list from it.
                LineInfo = new Line.CsvLine(1, Col);
            }

            public class ColDefine : BaseColDefine
            {
                /// <summary>
                /// CaseNo is column 0; its remaining arguments are passed on to CsvColumnStr.
                /// </summary>
                public Columns.CsvColumn CaseNo = new Columns.CsvColumnStr(0, 5, 5, true, false, null);
            }
        }

        #endregion

        #region メッセージ定義

        /// <summary>
        /// メッセージ定義
        /// </summary>
        private class Msg
        {
            /// <summary>
            /// 破堤点と水位観測所の関係地情報の行ありません
            /// </summary>
            public const string DataLineNotExist = "破堤点と水位観測所の関係データファイルのデータ行がありません。";

            /// <summary>
            /// 破堤点と水位観測所の関係地情報の列ありません
            /// </summary>
            public const string DataFileColNotExist = "破堤点と水位観測所の関係データファイルに破堤点No列がありません。";

            /// <summary>
            ///破堤点と水位観測所の関係地情報の項目値が不正です
            /// </summary>
            public const string DataError = "破堤点と水位観測所の関係データファイルの破堤点Noが不正です。";
        }

        #endregion
    }
}
