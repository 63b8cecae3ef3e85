using SinsuiCore.BuisinessLogic.Files;
using System.Threading;

namespace SinsuiCore.Converter.Mesh
{
    /// <summary>
    /// 
    /// <para>[解  説] メッシュデータ→ShapeFile 変換クラス（高潮）を定義します。</para>
    /// 
    /// </summary>
    class Mesh2ShapeTakashio : Mesh2Shape
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cancel">キャンセルインスタンス</param>
        public Mesh2ShapeTakashio(CancellationTokenSource cancel) : base(cancel)
        { }

        /// <summary>
        /// メタデータファイルのインスタンスを取得する
        /// </summary>
        /// <param name="filePath">CSVファイルパス</param>
        /// <returns></returns>
        protected override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            // The storm-surge metadata reader is paired with the TYPHOON_COURSE.CSV case file
            // below.
            return new CsvMetadataTakashioFile(filePath);
        }

        /// <summary>
        /// ケース定義ファイル名を取得する
        /// </summary>
        /// <returns></returns>
        protected override string GetCaseDefFileName()
        {
            // This must match the name that CsvCaseTakashioManager uses for the case definition
            // file.
            return "TYPHOON_COURSE.CSV";
        }

        /// <summary>
        /// ケース定義ファイルのインスタンスを取得する
        /// </summary>
        /// <param name="filePath">CSVファイルパス</param>
        /// <returns></returns>
        protected override CsvCaseDefineFile GetCaseDefineFileInstance(string filePath)
        {
            // The storm-surge case reader that parses TYPHOON_COURSE.CSV.
            return new CsvCaseDefineTakashioFile(filePath);
        }
    }
}
