namespace SinsuiCore.BuisinessLogic.Entities
{
    /// <summary>
    /// Caseケースエンティティ
    /// </summary>
    public class CaseEntity
    {
        #region プロパティ

        /// <summary>
        /// ケース名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 格納フォルダ名 レイヤー名
        /// </summary>
        public string LayerName { get; set; }

        /// <summary>
        /// 浸水深ファイル名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 浸水終了時刻
        /// </summary>
        public int Time { get; set; }

        /// <summary>
        /// 最大ケースフラグ
        /// </summary>
        public bool IsMax { get; set; }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CaseEntity() { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="fileName">浸水深ファイル名</param>
        public CaseEntity(string fileName)
        {
            // Only the depth file name is set here. The name and layer stay null, and the time and
            // max flag keep their defaults of 0 and false, until they are assigned.
            FileName = fileName;
        }

        #endregion
    }
}
