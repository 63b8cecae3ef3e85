using System;

namespace SinsuiCore.BuisinessLogic.Entities
{
    /// <summary>
    /// 水位観測所情報エンティティ（小水）
    /// </summary>
    public class WlStationKozuiEntity : WlStationEntity
    {
        #region プロパティ

        /// <summary>
        /// 観測所名
        /// </summary>
        public string ObservatoryName { get; set; }

        /// <summary>
        /// 河川名
        /// </summary>
        public string RiverName { get; set; }

        /// <summary>
        /// 位置情報
        /// </summary>
        public string Position { get; set; }

        /// <summary>
        /// 該当時刻
        /// </summary>
        public DateTime? Time { get; set; }

        /// <summary>
        /// 機関コード
        /// </summary>
        public int OfficeNo { get; set; }

        /// <summary>
        /// 観測所コード
        /// </summary>
        public int ObservatoryNo { get; set; }

        #endregion
    }
}
