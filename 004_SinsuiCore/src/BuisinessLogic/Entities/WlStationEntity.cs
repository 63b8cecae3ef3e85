namespace SinsuiCore.BuisinessLogic.Entities
{
    /// <summary>
    /// 水位観測所情報エンティティ
    /// </summary>
    public class WlStationEntity
    {
        /// <summary>
        /// ケース名、iRICの解析条件を示す数字等を入れ込む
        /// </summary>
        public string CaseNo { get; set; }
    }
}
