namespace SinsuiCore.BuisinessLogic.Entities
{
    /// <summary>
    /// Adds the tsunami reference water level and a Froude number to the base mesh values; every
    /// other field comes from DzoneMeshEntity.
    /// </summary>
    public class DzoneMeshTsunamiEntity : DzoneMeshEntity
    {
        /// <summary>
        /// 津波の基準水位 (m)
        /// </summary>
        public double StandardLevel { get; set; }

        /// <summary>
        /// フルード数 
        /// </summary>
        public double froude { get; set; }
    }
}
