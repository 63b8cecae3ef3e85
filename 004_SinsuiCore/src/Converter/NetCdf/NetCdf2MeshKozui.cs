/*
 * Adapts the shared NetCdf2Mesh conversion to flood data. It supplies flood-specific metadata and
 * water-level-station readers, a breakpoint-based case-definition reader, and BREAK_POINT.CSV as
 * the case definition file name.
 */
using System.Threading;
using SinsuiCore.BuisinessLogic.Files;

namespace SinsuiCore.Converter.NetCdf
{
    /// <summary>
    /// NetCDFファイルからのメッシュ変換（洪水処理）
    /// </summary>
    internal class NetCdf2MeshKozui : NetCdf2Mesh
    {
        public NetCdf2MeshKozui(CancellationTokenSource cancel) : base(cancel) { }


        protected override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            return new CsvMetadataKozuiFile(filePath);
        }

        protected override CsvCaseDefineFile GetCaseDefineFileInstance(string filePath)
        {
            return new CsvCaseDefineBreakpointFile(filePath);
        }

        protected override CsvWlStationFile GetWlStationFileInstance(string filePath)
        {
            return new CsvWlStationKozuiFile(filePath);
        }


        protected override string GetCaseDefFileName()
        {
            return "BREAK_POINT.CSV";
        }
    }
}
