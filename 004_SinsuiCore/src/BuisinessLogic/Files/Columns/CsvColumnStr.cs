/*
 * Validates a CSV text column in three steps: character length, half-width and full-width
 * characters, then an optional format. It returns an empty list when all three pass, or a single
 * result for the first step that fails. The first constructor sets each rule directly; the second
 * always permits half-width characters and maps two flags onto full-width permission and blank
 * handling.
 */
using System.Collections.Generic;

using SinsuiCore.BuisinessLogic.Result;

namespace SinsuiCore.BuisinessLogic.Files.Columns
{
    /// <summary>
    /// 文字列列
    /// </summary>
    class CsvColumnStr : CsvColumn
    {
        #region プロパティ

        /// <summary>
        /// 入力最小桁数
        /// </summary>
        public int? MinLength { get; set; }

        /// <summary>
        /// 入力最大桁数
        /// </summary>
        public int? MaxLength { get; set; }

        /// <summary>
        /// 半角を許容するか
        /// </summary>
        public bool PermitNarrow { get; set; }

        /// <summary>
        /// 全角を許容するか
        /// </summary>
        public bool PermitWide { get; set; }

        /// <summary>
        /// 入力許容形式
        /// </summary>
        public string Format { get; set; }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// 入力チェック(文字列)
        /// </summary>
        /// <param name="no">カラムインデックス</param>
        /// <param name="minLen">入力許可する最小桁数</param>
        /// <param name="maxLen">入力許可する最大桁数</param>
        /// <param name="narrow">入力許可する半角文字の有無</param>
        /// <param name="wide">入力許可する全角文字の有無</param>
        /// <param name="format">入力許可する形式</param>
        public CsvColumnStr(int no, int? minLen, int? maxLen, bool narrow, bool wide, string format = null)
            : base(no)
        {
            // Null limits are passed unchanged to CheckFormatColLength; unlike CsvColumnReal, no
            // default length is applied.
            MinLength = minLen;
            MaxLength = maxLen;
            PermitNarrow = narrow;
            PermitWide = wide;
            Format = format;
        }

        /// <summary>
        /// 入力チェック(文字列)
        /// </summary>
        /// <param name="no">カラムインデックス</param>
        /// <param name="minLen">入力許可する最小桁数</param>
        /// <param name="maxLen">入力許可する最大桁数</param>
        /// <param name="format">入力許可する形式</param>
        /// <param name="isHalfOnly">半角のみ許可するか</param>
        /// <param name="notNull">列の省略を許可しないか</param>
        public CsvColumnStr(int no, int? minLen = null, int? maxLen = null, string format = null, bool isHalfOnly = false, bool notNull = false)
            : this(no, minLen, maxLen, true, !isHalfOnly, format)
        {
            // A call with only an index and lengths resolves here, since the other constructor
            // needs both bool flags. For example, (no, 1, 10, isHalfOnly: true) gives PermitNarrow
            // true, PermitWide false and AllowEmpty true.
            AllowEmpty = !notNull;
        }

        #endregion

        #region 入力チェック

        /// <summary>
        /// 入力チェック
        /// </summary>
        /// <param name="col">カラムの値</param>
        /// <returns>チェック結果</returns>
        public override List<FormatCheckResult> CheckFormat(string col)
        {
            List<FormatCheckResult> results = new List<FormatCheckResult>();

            // 桁数チェック
            FormatCheckResult lengthCheckResult = CheckFormatColLength(col, MinLength, MaxLength);
            if (lengthCheckResult.Result != ResultCode.OK)
            {
                results.Add(lengthCheckResult);
                return results;
            }

            // 全角半角チェック
            FormatCheckResult narrowWideCheckResult = CheckFormatColNarrowWide(col, PermitNarrow, PermitWide);
            // The width check runs only after the length passes, so an over-long value reports
            // only its length.
            if (narrowWideCheckResult.Result != ResultCode.OK)
            {
                results.Add(narrowWideCheckResult);
                return results;
            }

            // フォーマットチェック
            FormatCheckResult formatCheckResult = CheckFormatColFormat(col, Format);
            // Format is null when none was given, and it is passed unchanged to
            // CheckFormatColFormat.
            if (formatCheckResult.Result != ResultCode.OK)
            {
                results.Add(formatCheckResult);
                return results;
            }

            // This point is reached only when all three checks return OK, so the list is empty.
            return results;
        }

        #endregion
    }
}
