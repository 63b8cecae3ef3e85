namespace SinsuiCore.BuisinessLogic.Result
{
    /// <summary>
    /// チェック結果内のフォルダ結果情報
    /// </summary>
    public class FolderResultInfo : BaseResult
    {
        /// <summary>
        /// フォルダパス
        /// </summary>
        public string FolderPath { get; set; }

        /// <summary>
        /// 処理結果の全てのメッセージがNGのメッセージか
        /// </summary>
        public bool HasNG { get; set; }

        /// <summary>
        /// 処理結果のメッセージが情報レベルのメッセージのみか
        /// </summary>
        public bool HasInfo { get; set; }

        /// <summary>
        /// 指定したパスと結果で初期化するコンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        /// <param name="result">チェック結果</param>
        public FolderResultInfo(string folderPath, ResultCode result)
        {
            this.FolderPath = folderPath;
            this.Result = result;
        }

        /// <summary>
        /// 指定したパスと結果で初期化するコンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        /// <param name="result">チェック結果</param>
        /// <param name="hasNG">処理結果の全てのメッセージがNGのメッセージか</param>
        /// <param name="hasInfo">処理結果のメッセージが情報レベルのメッセージのみか</param>
        public FolderResultInfo(string folderPath, ResultCode result, bool hasNG, bool hasInfo)
        {
            this.FolderPath = folderPath;
            this.Result = result;
            this.HasNG = hasNG;
            this.HasInfo = hasInfo;
        }
    }
}
