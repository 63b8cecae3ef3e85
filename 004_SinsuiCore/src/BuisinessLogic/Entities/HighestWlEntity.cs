using MeshLib.Entity;

namespace SinsuiCore.BuisinessLogic.Entities
{
    /// <summary>
    /// 堤内地水位メッシュ情報
    /// </summary>
    public class HighestWlEntity : MeshEntity
    {
        /// <summary>
        /// 最高水面標高
        /// </summary>
        public double HighestWl { get; set; }

        /// <summary>
        /// フルード数
        /// </summary>
        public double Froude { get; set; }
    }
}
