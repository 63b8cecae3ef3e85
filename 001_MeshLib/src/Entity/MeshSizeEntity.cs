namespace MeshLib.Entity
{
    /// <summary>
    /// 2次メッシュの実寸法情報
    /// </summary>
    public class MeshSizeEntity
    {
        /// <summary>
        /// 2次メッシュの幅
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// 2次メッシュの高さ
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public MeshSizeEntity()
        {

        }
    }
}
