namespace SinsuiCore.Utility
{
    /// <summary>
    /// ログレベルの定義
    /// </summary>
    public enum TestLogLevel : int
    {
        /// <summary>デバッグ</summary>
        DEBUG = 0,
        /// <summary>エラー</summary>
        ERROR = 9
    }
}
