namespace SinsuiCore.Tile.Entity
{
    /// <summary>
    /// メッシュタイルの種類
    /// </summary>
    public enum MeshTileType
    {
        /// <summary>
        /// モデル用（最大浸水深のみ）
        /// </summary>
        MaxAll = 0,

        /// <summary>
        /// モデル用（最大浸水深、最大浸水深時刻）
        /// </summary>
        MaxAllTime = 1
    }
}
