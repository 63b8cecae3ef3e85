namespace SinsuiCore.Tile.Entity
{
    /// <summary>
    /// シンプルタイルデータ
    /// </summary>
    public class MeshSimpleTileDataEntity
    {
        /// <summary>
        /// 最小メッシュコード
        /// </summary>
        public MeshLib.MeshCodeInfo MinMeshCode { get; set; }
        /// <summary>
        /// 最大メッシュコード
        /// </summary>
        public MeshLib.MeshCodeInfo MaxMeshCode { get; set; }
        /// <summary>
        /// メッシュの一辺の分割数
        /// </summary>
        public int SplitCount { get => MinMeshCode.SplitCount; }
        /// <summary>
        /// シンプルタイル個数
        /// TileFolder \ x path / y path
        /// </summary>
        public int SimpleTileCount { get; set; }
        /// <summary>1次メッシュ</summary>
        public SimpleTileMesh1[,] Mesh1 { get; set; }
    }

    /// <summary>
    /// 1次メッシュ
    /// </summary>
    public class SimpleTileMesh1
    {
        /// <summary>2次メッシュ</summary>
        public SimpleTileMesh2[,] Mesh2 { get; set; }
    }
    /// <summary>
    /// 2次メッシュ
    /// </summary>
    public class SimpleTileMesh2
    {
        /// <summary>3次メッシュ</summary>
        public SimpleTileMesh3[,] Mesh3 { get; set; }
    }
    /// <summary>
    /// 3次メッシュ
    /// </summary>
    public class SimpleTileMesh3
    {
        /// <summary>
        /// 区分のブロック値
        /// 現状3桁で最大値255で管理する
        /// </summary>
        public byte[,] Mesh { get; set; }
    }

    /// <summary>
    /// 簡易タイル情報
    /// </summary>
    public class SimpleTileInfo
    {
        /// <summary>
        /// メッシュコード
        /// </summary>
        public string MeshCode { get; set; }
        /// <summary>
        /// イメージのファイルパス
        /// </summary>
        public string ImgName { get; set; }
        /// <summary>
        /// 該当Meshの座標最小
        /// </summary>
        public MeshLib.Entity.CoordinateEntity MinCoordinate { get; set; }
        /// <summary>
        /// 該当Meshの座標最大
        /// </summary>
        public MeshLib.Entity.CoordinateEntity MaxCoordinate { get; set; }
        /// <summary>
        /// 幅
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// 高さ
        /// </summary>
        public int Height { get; set; }
    }
}
