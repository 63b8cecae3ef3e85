/*
 * Holds one SHP-file creation result and formats it as the result code, the message and, when
 * ErrorLine is above 0, a line-number suffix.
 */
namespace SinsuiCore.BuisinessLogic.Result
{
    /// <summary>
    /// SHPファイル作成処理の結果情報
    /// </summary>
    public class ConvertResultInfo : BaseResult
    {
        /// <summary>
        /// 文字列化
        /// </summary>
        /// <returns>文字列化されたインスタンス</returns>
        public override string ToString()
        {
            string line = string.Empty;

            if (this.ErrorLine > 0)
            {
                line = string.Format(" - {0}行目", this.ErrorLine);
            }
            
            return string.Format("{0} {1}{2}", this.Result.ToString(), this.Message, line);
        }

        /// <summary>
        /// 処理結果のメッセージ
        /// </summary>
        public string Message { get; set; } = string.Empty;

        /// <summary>
        /// エラーメッセージ出力を行った際のCSVファイル行番号(行番号は0始まりだが、エラー行は1始まりで扱う)
        /// </summary>
        public int ErrorLine { get; set; } = -1; // 設定値が不正な場合は-1
    }
}
