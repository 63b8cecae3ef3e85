/*
 * Configures Mesh2Dxf for the Takashio variant. Every factory override returns a new
 * Takashio-specific reader for the path passed in, so one converter instance creates a separate
 * reader on each call.
 */
using System;
using System.Threading;
using SinsuiCore.BuisinessLogic.Files;

namespace SinsuiCore.Converter.Mesh
{
    internal class Mesh2DxfTakashio : Mesh2Dxf
    {
        /// <summary>
        /// Only forwards the cancellation source to the base, since this class holds no fields of
        /// its own.
        /// </summary>
        public Mesh2DxfTakashio(CancellationTokenSource cancel) : base(cancel) {
        }

        protected override CsvMetadataFile GetMetadataFileInstance(string filePath) {
            return new CsvMetadataTakashioFile(filePath);
        }

        protected override string GetCaseDefFileName() {
            return "TYPHOON_COURSE.CSV";
        }

        protected override CsvCaseDefineFile GetCaseDefineFileInstance(string filePath) {
            return new CsvCaseDefineTakashioFile(filePath);
        }

        protected override CsvWlStationFile GetWlStationFileInstance(string filePath) {
            return new CsvWlStationTakashioFile(filePath);
        }

        protected override CsvDzoneFile GetDzoneFileInstance(string filePath) {
            return new CsvDzoneTakashioFile(filePath);
        }
    }
}
