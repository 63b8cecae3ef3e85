namespace SinsuiCore.Converter
{
    /// <summary>
    /// CSV読み込みエラー情報
    /// </summary>
    public class CsvReadError
    {
        /// <summary>
        /// エラーファイル名
        /// </summary>
        public string ErrorFile;

        /// <summary>
        /// エラー行番号
        /// </summary>
        public int ErrorLine;

        /// <summary>
        /// エラー列番号
        /// </summary>
        public int ErrorColumn;

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public string ErrorMessage;

        /// <summary>
        /// エラーデータ
        /// </summary>
        public string ErrorData;
    }
}
