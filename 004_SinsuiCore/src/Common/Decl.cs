namespace SinsuiCore.Common
{
    #region 列挙型 ViewMode

    /// <summary>
    /// 表示モード
    /// </summary>
    public enum ViewMode
    {
        /// <summary>未設定</summary>
        None = 0,
        /// <summary>フォルダー選択</summary>
        FolderSelect = 1,
        /// <summary>入力チェック</summary>
        FormatCheck = 2,
        /// <summary>簡易タイル生成</summary>
        MakeSimpleTile = 3,
        /// <summary>等高線変換</summary>
        MakeContour = 4,
        /// <summary>図形変換</summary>
        DataConvert = 5
    };

    #endregion

    #region 列挙型 ScaleType

    /// <summary>
    /// キロポスト区分
    /// </summary>
    public enum ScaleType
    {
        /// <summary>
        /// なし
        /// </summary>
        None = 0,
        /// <summary>
        /// L1(量水標)
        /// </summary>
        L1 = 1,
        /// <summary>
        /// L2(特定構造物)
        /// </summary>
        L2 = 2
    }
    #endregion


    #region 列挙型 DataType
    /// <summary>
    /// 取得するデータの種類
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// なし
        /// </summary>
        None = 0,
        /// <summary>
        /// 小水CSV
        /// </summary>
        CsvKozui = 1,
        /// <summary>
        /// 水系コードCSV
        /// </summary>
        CsvSuikeiCode = 2,
        /// <summary>
        /// 機関コードCSV
        /// </summary>
        CsvOfficeCode = 3,
        /// <summary>
        /// 指定河川コードCSV
        /// </summary>
        CsvShinsuiCode = 4,
        /// <summary>
        /// スケールCSV
        /// </summary>
        CsvScaleCode = 5,
        /// <summary>
        /// 河川区間CSV
        /// </summary>
        CsvKasenCode = 6,
        /// <summary>
        /// 公表用サービス用CSV
        /// </summary>
        CsvOfficial = 7,
        /// <summary>
        /// マスター用CSV
        /// </summary>
        CsvMaxAll = 8,
        /// <summary>
        /// 堤防決壊地点用CSV
        /// </summary>
        CsvBreakPoint = 9,
        /// <summary>
        /// 避難地検索用CSV
        /// </summary>
        CsvKensaku = 10
    };
    #endregion
}
