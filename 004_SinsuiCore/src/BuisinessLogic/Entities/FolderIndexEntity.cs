namespace SinsuiCore.BuisinessLogic.Entities
{
    /// <summary>
    /// 各フォルダのデータ取得時に利用するエンティティ
    /// </summary>
    public class FolderIndexEntity
    {
        #region プロパティ

        /// <summary>
        /// フォルダ名
        /// </summary>
        public string FolderName { get; set; }

        /// <summary>
        /// 概要
        /// </summary>
        public string Summary { get; set; }

        /// <summary>
        /// 河川状況
        /// </summary>
        public string RiverCondition { get; set; }

        /// <summary>
        /// 施設状況
        /// </summary>
        public string FacilityCondition { get; set; }

        /// <summary>
        /// 作成会社
        /// </summary>
        public string Contractor { get; set; }

        /// <summary>
        /// 作成日
        /// </summary>
        public string CreateDate { get; set; }

        #endregion
    }
}
