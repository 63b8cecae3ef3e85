/*
 * Holds one longitude/latitude pair of doubles, with a NaN check and an exact field-by-field
 * equality test.
 */
namespace MeshLib.Entity {
    public class CoordinateEntity {
        public double Lon { get; set; }
        public double Lat { get; set; }

        /// <summary>
        /// 経度・緯度のどちらかが数値でない（不正な座標）
        /// </summary>
        public bool IsInvalid => double.IsNaN(Lon) || double.IsNaN(Lat);

        public CoordinateEntity() { }

        public CoordinateEntity(double lon, double lat) {
            this.Lon = lon;
            this.Lat = lat;
        }

        /// <summary>
        /// Compares with exact inequality, so line endpoints only match when computed identically,
        /// and a NaN coordinate never equals anything, itself included.
        /// </summary>
        public bool Equals(CoordinateEntity entity) {
            if (this.Lon != entity.Lon) return false;
            if (this.Lat != entity.Lat) return false;
            return true;
        }
    }
}
