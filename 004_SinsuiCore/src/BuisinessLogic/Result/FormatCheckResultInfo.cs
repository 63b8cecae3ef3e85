namespace SinsuiCore.BuisinessLogic.Result
{
    /// <summary>
    /// フォーマットチェック結果の情報
    /// </summary>
    public class FormatCheckResultInfo : BaseResult
    {
        /// <summary>
        /// メッセージ
        /// </summary>
        public string Message { get; set; } = string.Empty;

        /// <summary>
        /// ファイルパス
        /// </summary>
        public string FilePath { get; set; } = string.Empty;

        /// <summary>
        /// ファイル内の行番号
        /// </summary>
        public int LineNo { get; set; } = -1;

        /// <summary>
        /// 行番号の行のファイル値
        /// </summary>
        public string LineValue { get; set; } = string.Empty;

        /// <summary>
        /// ファイル行内の列番号
        /// </summary>
        public int ColNo { get; set; } = -1;

        /// <summary>
        /// 補足情報
        /// </summary>
        public string Information { get; set; } = string.Empty;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <returns>初期化されたインスタンス</returns>
        public FormatCheckResultInfo()
        {
        }

        /// <summary>
        /// 結果コードを指定した初期化
        /// </summary>
        /// <param name="result">結果コード</param>
        /// <returns>初期化されたインスタンス</returns>
        public FormatCheckResultInfo(ResultCode result)
        {
            this.Result = result;
        }

        /// <summary>
        /// 結果コードとメッセージを指定した初期化
        /// </summary>
        /// <param name="result">結果コード</param>
        /// <param name="msg">メッセージ</param>
        /// <returns>初期化されたインスタンス</returns>
        public FormatCheckResultInfo(ResultCode result, string msg) : this(result)
        {
            this.Message = msg;
        }

        /// <summary>
        /// 結果コードとメッセージとファイルパスを指定した初期化
        /// </summary>
        /// <param name="result">結果コード</param>
        /// <param name="msg">メッセージ</param>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>初期化されたインスタンス</returns>
        public FormatCheckResultInfo(ResultCode result, string msg, string filePath)
            : this(result, msg, -1, string.Empty, -1)
        {
            this.FilePath = filePath;
        }

        /// <summary>
        /// 結果コードとメッセージとファイルパスを指定した初期化
        /// </summary>
        /// <param name="result">結果コード</param>
        /// <param name="msg">メッセージ</param>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="information">付加情報</param>
        /// <returns>初期化されたインスタンス</returns>
        public FormatCheckResultInfo(ResultCode result, string msg, string filePath, string information)
            : this(result, msg, -1, string.Empty, -1)
        {
            this.FilePath = filePath;
            this.Information = information;
        }

        /// <summary>
        /// 結果コードとメッセージとファイルパスを指定した初期化
        /// </summary>
        /// <param name="result">結果コード</param>
        /// <param name="msg">メッセージ</param>
        /// <param name="colNo">列番号</param>
        /// <returns>初期化されたインスタンス</returns>
        public FormatCheckResultInfo(ResultCode result, string msg, int colNo) : this(result, msg)
        {
            this.ColNo = colNo;
        }

        /// <summary>
        /// 結果コードとメッセージとファイルパスを指定した初期化
        /// </summary>
        /// <param name="result">結果コード</param>
        /// <param name="msg">メッセージ</param>
        /// <param name="lineNo">行番号</param>
        /// <param name="lineValue">行値</param>
        /// <param name="colNo">列番号</param>
        /// <returns>初期化されたインスタンス</returns>
        public FormatCheckResultInfo(ResultCode result, string msg, int lineNo, string lineValue, int colNo) : this(result, msg, colNo)
        {
            this.LineNo = lineNo;
            this.LineValue = lineValue;
        }
    }
}
