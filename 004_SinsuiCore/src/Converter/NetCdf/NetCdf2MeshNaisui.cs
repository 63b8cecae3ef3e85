/*
 * Adapts the shared NetCdf2Mesh conversion to inland flooding. It supplies the inland-flooding
 * metadata, case-definition and water-level-station readers, and gives AREA.CSV as the name of the
 * case definition file that these readers work with.
 */
using System.Threading;
using SinsuiCore.BuisinessLogic.Files;

namespace SinsuiCore.Converter.NetCdf
{
    /// <summary>
    /// NetCDFファイルからのメッシュ変換（内水氾濫処理）
    /// </summary>
    internal class NetCdf2MeshNaisui : NetCdf2Mesh
    {
        public NetCdf2MeshNaisui(CancellationTokenSource cancel) : base(cancel) { }


        protected override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            return new CsvMetadataNaisuiFile(filePath);
        }

        protected override CsvCaseDefineFile GetCaseDefineFileInstance(string filePath)
        {
            return new CsvCaseDefineNaisuiFile(filePath);
        }

        protected override CsvWlStationFile GetWlStationFileInstance(string filePath)
        {
            return new CsvWlStationNaisuiFile(filePath);
        }


        protected override string GetCaseDefFileName()
        {
            return "AREA.CSV";
        }
    }
}
