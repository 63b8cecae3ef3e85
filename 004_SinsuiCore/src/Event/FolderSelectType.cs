namespace SinsuiCore.Event
{
    /// <summary>
    /// フォルダ選択に関する選択状態の列挙体
    /// </summary>
    public enum FolderSelectType
    {
        /// <summary>
        /// 現在のノードを選択
        /// </summary>
        Select,

        /// <summary>
        /// フォルダマネージャへのフォルダ設定を要求
        /// </summary>
        Decided
    }
}
