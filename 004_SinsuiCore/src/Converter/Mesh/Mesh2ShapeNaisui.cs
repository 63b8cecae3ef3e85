using SinsuiCore.BuisinessLogic.Files;
using System.Threading;

namespace SinsuiCore.Converter.Mesh
{
    /// <summary>
    /// 
    /// <para>[解  説] メッシュデータ→ShapeFile 変換クラス（内水）を定義します。</para>
    /// 
    /// </summary>
    class Mesh2ShapeNaisui : Mesh2Shape
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cancel">キャンセルインスタンス</param>
        public Mesh2ShapeNaisui(CancellationTokenSource cancel) : base(cancel)
        { }

        /// <summary>
        /// メタデータファイルのインスタンスを取得する
        /// </summary>
        /// <param name="filePath">CSVファイルパス</param>
        /// <returns></returns>
        protected override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            // The inland-water metadata reader is paired with the AREA.CSV case file below.
            return new CsvMetadataNaisuiFile(filePath);
        }

        /// <summary>
        /// ケース定義ファイル名を取得する
        /// </summary>
        /// <returns></returns>
        protected override string GetCaseDefFileName()
        {
            // This must match the name that CsvCaseNaisuiManager uses for the case definition
            // file.
            return "AREA.CSV";
        }

        /// <summary>
        /// ケース定義ファイルのインスタンスを取得する
        /// </summary>
        /// <param name="filePath">CSVファイルパス</param>
        /// <returns></returns>
        protected override CsvCaseDefineFile GetCaseDefineFileInstance(string filePath)
        {
            // The inland-water case reader that parses AREA.CSV.
            return new CsvCaseDefineNaisuiFile(filePath);
        }
    }
}
