namespace MeshLib.Entity
{
    /// <summary>
    /// 网格信息实体
    /// </summary>
    public class MeshInfoEntity
    {
        /// <summary>
        /// 中心点经度
        /// </summary>
        public double Longitude { get; set; }

        /// <summary>
        /// 中心点纬度
        /// </summary>
        public double Latitude { get; set; }

        /// <summary>
        /// 等分数
        /// </summary>
        public int SplitCount { get; set; }

        /// <summary>
        /// The parameterless constructor leaves longitude, latitude and split count at zero until
        /// they are assigned.
        /// </summary>
        public MeshInfoEntity()
        {
        }
    }
}
