namespace MeshLib
{
    /// <summary>
    /// メッシュ次元列挙型
    /// </summary>
    public enum MeshcodeDimension
    {
        /// <summary>
        /// 1次メッシュ
        /// </summary>
        First,
        /// <summary>
        /// 2次メッシュ
        /// </summary>
        Second,
        /// <summary>
        /// 3次メッシュ
        /// </summary>
        Third,
        /// <summary>
        /// 4次メッシュ
        /// </summary>
        Fourth
    }
}
