/*
 * Supplies the Naisui-specific CSV readers for metadata, case definitions, water-level stations
 * and Dzone data to the shared Mesh2Dxf converter. A new reader is created from the given path on
 * every call.
 */
using System;
using System.Threading;
using SinsuiCore.BuisinessLogic.Files;

namespace SinsuiCore.Converter.Mesh
{
    internal class Mesh2DxfNaisui : Mesh2Dxf
    {
        public Mesh2DxfNaisui(CancellationTokenSource cancel) : base(cancel) {
        }

        protected override CsvMetadataFile GetMetadataFileInstance(string filePath) {
            return new CsvMetadataNaisuiFile(filePath);
        }

        /// <summary>
        /// The case-definition file here is the bare name AREA.CSV, read by the Naisui case-define
        /// reader.
        /// </summary>
        protected override string GetCaseDefFileName() {
            return "AREA.CSV";
        }

        protected override CsvCaseDefineFile GetCaseDefineFileInstance(string filePath) {
            return new CsvCaseDefineNaisuiFile(filePath);
        }

        protected override CsvWlStationFile GetWlStationFileInstance(string filePath) {
            return new CsvWlStationNaisuiFile(filePath);
        }

        protected override CsvDzoneFile GetDzoneFileInstance(string filePath) {
            return new CsvDzoneNaisuiFile(filePath);
        }
    }
}
