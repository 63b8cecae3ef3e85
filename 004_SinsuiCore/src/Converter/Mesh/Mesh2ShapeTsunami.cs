using SinsuiCore.BuisinessLogic.Files;
using System.Threading;

namespace SinsuiCore.Converter.Mesh
{
    /// <summary>
    /// 
    /// <para>[解  説] メッシュデータ→ShapeFile 変換クラス（津波）を定義します。</para>
    /// 
    /// </summary>
    class Mesh2ShapeTsunami : Mesh2Shape
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cancel">キャンセルインスタンス</param>
        public Mesh2ShapeTsunami(CancellationTokenSource cancel) : base(cancel)
        { }

        /// <summary>
        /// メタデータファイルのインスタンスを取得する
        /// </summary>
        /// <param name="filePath">CSVファイルパス</param>
        /// <returns></returns>
        protected override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            // The tsunami metadata reader is paired with the TSUNAMI_CASE.CSV case file below.
            return new CsvMetadataTsunamiFile(filePath);
        }

        /// <summary>
        /// ケース定義ファイル名を取得する
        /// </summary>
        /// <returns></returns>
        protected override string GetCaseDefFileName()
        {
            // This must match the name that CsvCaseTsunamiManager uses for the case definition
            // file.
            return "TSUNAMI_CASE.CSV";
        }

        /// <summary>
        /// ケース定義ファイルのインスタンスを取得する
        /// </summary>
        /// <param name="filePath">CSVファイルパス</param>
        /// <returns></returns>
        protected override CsvCaseDefineFile GetCaseDefineFileInstance(string filePath)
        {
            // The tsunami case reader that parses TSUNAMI_CASE.CSV.
            return new CsvCaseDefineTsunamiFile(filePath);
        }
    }
}
