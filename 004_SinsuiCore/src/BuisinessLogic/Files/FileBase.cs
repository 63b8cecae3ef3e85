/*
 * Defines the file base class and the CSV line definition. FileBase.CheckFormat reports a missing
 * file, or else delegates to CheckFormatFile. It then adds an OK "正常" entry when nothing failed,
 * and puts the file path on every result. CsvLine records which line index a definition applies to
 * and how many columns that line needs. When given column definitions, it computes that count from
 * them.
 */
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SinsuiCore.BuisinessLogic.Files
{
    /// <summary>
    /// ファイルの基底クラス
    /// </summary>
    public class FileBase
    {
        /// <summary>
        /// ファイルパス
        /// </summary>
        public string FilePath
        {
            get
            {
                return currentFilePath;
            }
        }

        /// <summary>
        /// 対象ファイルパス
        /// </summary>
        protected string currentFilePath = string.Empty;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        public FileBase(string filePath)
        {
            currentFilePath = filePath;
        }

        /// <summary>
        /// ファイルのフォーマットチェックを行う
        /// </summary>
        /// <returns>チェック結果リスト</returns>
        public virtual List<FormatCheckResult> CheckFormat()
        {
            var results = new List<FormatCheckResult>();

            if (!File.Exists(currentFilePath))
            {
                // A missing file gives a single NG with no line or column data, and the content
                // check is skipped.
                results.Add(new FormatCheckResult(ResultCode.NG, "ファイルが存在しません。"));
            }
            else
            {
                // The base CheckFormatFile returns null, so this path depends on an override that
                // returns a list.
                results = CheckFormatFile(currentFilePath);
                if (IsOk(results))
                {
                    // Because of this entry, a passing file still yields one result carrying the
                    // success text.
                    results.Add(new FormatCheckResult(ResultCode.OK, "正常"));
                }
            }

            results.ForEach(r =>
            {
                // The path is set on results here, so the individual checks need not set it.
                r.FilePath = currentFilePath;
            });

            return results;
        }

        /// <summary>
        /// ファイル内容のフォーマットチェックを行う
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>チェック結果リスト</returns>
        public virtual List<FormatCheckResult> CheckFormatFile(string filePath)
        {
            return null;
        }

        /// <summary>
        /// OKか判定
        /// </summary>
        /// <param name="results">判定するList</param>
        /// <returns></returns>
        protected bool IsOk(List<FormatCheckResult> results)
        {
            // Same rule as CsvColumn.IsOk: an empty list counts as OK.
            if (results.Any(r => r.Result != ResultCode.OK))
            {
                return false;
            }
            return true;
        }
    }
}

namespace SinsuiCore.BuisinessLogic.Files.Line
{
    /// <summary>
    /// CSV行の情報
    /// </summary>
    public class CsvLine
    {
        /// <summary>
        /// 行番号
        /// </summary>
        public int LineNo { get; set; }

        /// <summary>
        /// 必要な列数
        /// </summary>
        public int ColCount { get; }
        /// <summary>
        /// 列情報
        /// </summary>
        public List<Columns.CsvColumn> ColInfos { get; }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="no">行番号</param>
        /// <param name="count">最少列数</param>
        public CsvLine(int no, int count)
        {
            // This form leaves ColInfos null, so only the column count is available, as for header
            // lines.
            LineNo = no;
            ColCount = count;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="no">行番号</param>
        /// <param name="coldefine">列情報</param>
        public CsvLine(int no, CsvFile.BaseColDefine coldefine)
        {
            var cols = coldefine.GetCols();

            LineNo = no;
            // The required count leaves out trailing columns that allow empty, so a line may omit
            // them.
            ColCount = GetRequiredColCount(cols);
            ColInfos = cols;
        }

        /// <summary>
        /// あるべき列数を取得する
        /// </summary>
        /// <param name="cols"></param>
        /// <returns></returns>
        protected int GetRequiredColCount(List<Columns.CsvColumn>cols)
        {
            int count = 0;

            // Sorting by ColumnNo lets the backward scan see the columns in position order,
            // whatever order GetCols returned them in.
            var colinfos = cols.OrderBy(c => c.ColumnNo).ToArray();
            for (int i = colinfos.Length - 1; i >= 0; i--)
            {
                if (colinfos[i].AllowEmpty == false)
                {
                    break;
                }

                count++;
            }

            // Example: seven columns where only the last allows empty gives 7 - 1 = 6. An optional
            // column followed by a required one is still counted, since the scan stops at the
            // first required column from the end. If every column allows empty, the count is 0.
            return cols.Count - count ;
        }
    }
}
