/*
 * Adapts Mesh2Dxf to tsunami data by returning tsunami-specific metadata, case-definition and
 * Dzone readers and the TSUNAMI_CASE.CSV case file name. Each override constructs a new reader
 * from the path it receives, and the cancellation source goes straight to the base constructor.
 */
using System;
using System.Threading;
using SinsuiCore.BuisinessLogic.Files;

namespace SinsuiCore.Converter.Mesh
{
    internal class Mesh2DxfTsunami : Mesh2Dxf
    {
        public Mesh2DxfTsunami(CancellationTokenSource cancel) : base(cancel) {
        }

        protected override CsvMetadataFile GetMetadataFileInstance(string filePath) {
            return new CsvMetadataTsunamiFile(filePath);
        }

        protected override string GetCaseDefFileName() {
            return "TSUNAMI_CASE.CSV";
        }

        protected override CsvCaseDefineFile GetCaseDefineFileInstance(string filePath) {
            return new CsvCaseDefineTsunamiFile(filePath);
        }

        protected override CsvWlStationFile GetWlStationFileInstance(string filePath) {
            return new CsvWlStationTakashioFile(filePath);
        }

        protected override CsvDzoneFile GetDzoneFileInstance(string filePath) {
            return new CsvDzoneTsunamiFile(filePath);
        }
    }
}
