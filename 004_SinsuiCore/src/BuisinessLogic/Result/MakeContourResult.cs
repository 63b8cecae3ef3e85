namespace SinsuiCore.BuisinessLogic.Result
{
    /// <summary>
    /// コンタ―図用ファイル作成の結果
    /// </summary>
    public class MakeContourResult
    {
        /// <summary>
        /// ソースファイルパス
        /// </summary>
        public string SourceFile { get; set; }

        /// <summary>
        /// ディストネーションファイルパス
        /// </summary>
        public string DestFile { get; set; }
    }
}
