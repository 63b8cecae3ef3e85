using MeshLib.Entity;

namespace SinsuiCore.BuisinessLogic.Entities
{
    /// <summary>
    /// 堤内地データメッシュ情報
    /// </summary>
    public class DzoneMeshEntity : MeshEntity
    {
        /// <summary>
        /// 堤内地区分
        /// </summary>
        public int ZoneType { get; set; }
    }
}
