/*
 * Plugs one variant into the Mesh2Dxf converter. Each override builds a Kozui- or
 * breakpoint-specific CSV reader from the path it receives, and GetCaseDefFileName fixes the
 * case-definition file name. No state is kept beyond what the base constructor holds.
 */
using System;
using System.Threading;
using MeshLib;
using SinsuiCore.BuisinessLogic.Files;

namespace SinsuiCore.Converter.Mesh
{
    internal class Mesh2DxfKozui : Mesh2Dxf
    {
        public Mesh2DxfKozui(CancellationTokenSource cancel) : base(cancel) {
        }

        protected override CsvMetadataFile GetMetadataFileInstance(string filePath) {
            return new CsvMetadataKozuiFile(filePath);
        }

        /// <summary>
        /// Returns a bare file name with no directory part.
        /// </summary>
        protected override string GetCaseDefFileName() {
            return "BREAK_POINT.CSV";
        }

        protected override CsvCaseDefineFile GetCaseDefineFileInstance(string filePath) {
            return new CsvCaseDefineBreakpointFile(filePath);
        }

        protected override CsvWlStationFile GetWlStationFileInstance(string filePath) {
            return new CsvWlStationKozuiFile(filePath);
        }

        protected override CsvDzoneFile GetDzoneFileInstance(string filePath) {
            return new CsvDzoneKozuiFile(filePath);
        }
    }
}
