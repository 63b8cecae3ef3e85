using System;

namespace SinsuiCore.BuisinessLogic.Entities
{
    /// <summary>
    /// Station coordinates are kept as strings, not numbers, so any parsing is left to whoever
    /// reads them. Time is nullable, and null means no observation time is held.
    /// </summary>
    public class WlStationNaisuiDetailEntity
    {
        /// <summary>
        /// 観測所名
        /// </summary>
        public string ObservatoryName { get; set; }

        /// <summary>
        /// 所属水系名
        /// </summary>
        public string TrunkName { get; set; }

        /// <summary>
        /// 経度
        /// </summary>
        public string Longitude { get; set; }

        /// <summary>
        /// 緯度
        /// </summary>
        public string Latitude { get; set; }

        /// <summary>
        /// 水位・流量観測日時
        /// </summary>
        public DateTime? Time { get; set; }

        /// <summary>
        /// 河川事務所番号
        /// </summary>
        public string OfficeNo { get; set; }

        /// <summary>
        /// 水位観測所番号
        /// </summary>
        public string ObservatoryNo { get; set; }
    }
}
