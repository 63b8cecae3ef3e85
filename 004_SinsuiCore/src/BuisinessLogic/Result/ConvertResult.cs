/*
 * Holds one conversion outcome with a message and an optional error line, which ToString renders
 * as result code, message and line suffix.
 */
namespace SinsuiCore.BuisinessLogic.Result
{
    /// <summary>
    /// 変換処理結果クラス
    /// </summary>
    public class ConvertResult : BaseResult
    {
        #region 定数

        /// <summary>
        /// 無効な行番号
        /// </summary>
        private const int InvalidLine = -2147483648;

        #endregion

        #region プロパティ

        /// <summary>
        /// 変換結果メッセージを取得または設定します。
        /// </summary>
        public string Message { get; set; } = string.Empty;

        /// <summary>
        /// エラー出力対象行を取得または設定します。
        /// </summary>
        public int ErrorLine { get; set; } = InvalidLine;
        #endregion 
        #region Object

        /// <summary>
        /// 文字列表記を返します。
        /// </summary>
        /// <returns>ファイルパス、エラー出力対象行を付加した文字列</returns>
        public override string ToString()
        {
            string lineStr = string.Empty;

            if (this.ErrorLine > 0)
            {
                lineStr = string.Format(" - {0}行目", this.ErrorLine);
            }

            return string.Format("{0} {1}{2}", this.Result.ToString(), this.Message, lineStr);
        }

        #endregion
    }
}
