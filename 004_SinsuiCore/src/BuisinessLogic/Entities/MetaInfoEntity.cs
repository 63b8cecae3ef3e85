namespace SinsuiCore.BuisinessLogic.Entities
{
    /// <summary>
    /// One extra metadata item, holding a classification, an item and its content.
    /// </summary>
    public class MetaInfoEntity
    {
        #region プロパティ

        /// <summary>
        /// 分類
        /// </summary>
        public string Classsification { get; set; }

        /// <summary>
        /// 項目
        /// </summary>
        public string Item { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string Value { get; set; }

        #endregion
    }
}
