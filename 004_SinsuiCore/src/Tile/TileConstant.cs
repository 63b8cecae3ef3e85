namespace SinsuiCore.Tile
{
    /// <summary>
    /// タイルに使用する定数群
    /// </summary>
    public class TileConstant
    {
        // 簡易タイルに使用する定数
        /// <summary>シンプルタイルのスプリット数</summary>
        public const int SimpleTileSize = 5;

        // 共通
        /// <summary>タイルの表示サイズ</summary>
        public const int TileSize = 256;
        /// <summary>タイルの最小ズーム</summary>
        public const int MinZoom = 5;
        /// <summary>タイルの最大ズーム</summary>
        public const int MaxZoom = 17;
    }
}
