namespace SinsuiCore.Common
{
    /// <summary>
    /// <para>
    /// 固定フォルダを定義します。
    /// </para>
    /// </summary>
    public class FixedFolder
    {
        /// <summary>
        /// フォルダ名を取得します。
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="name">フォルダ名</param>
        public FixedFolder(string name)
        {
            Name = name;
        }

        /// <summary>
        /// フォルダ名がマッチするかどうか
        /// </summary>
        /// <param name="name">フォルダ名</param>
        /// <returns>true: マッチ</returns>
        public bool IsMatch(string name)
        {
            // The match ignores case; a null argument throws.
            return name.ToUpper().Equals(Name.ToUpper());
        }
    }
}
