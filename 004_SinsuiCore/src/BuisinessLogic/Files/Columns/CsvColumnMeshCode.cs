namespace SinsuiCore.BuisinessLogic.Files.Columns
{
    /// <summary>
    /// メッシュコード列
    /// </summary>
    class CsvColumnMeshCode : CsvColumnInt
    {
        #region コンストラクタ

        /// <summary>
        /// 入力チェック(メッシュコード)
        /// </summary>
        /// <param name="no">カラムのインデックス</param>
        public CsvColumnMeshCode(int no)
            : base(no, 1, 15, 1, null)
        { }

        #endregion
    }
}
