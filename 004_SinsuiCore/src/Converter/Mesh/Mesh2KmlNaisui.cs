/*
 * Specializes Mesh2Kml by supplying "AREA.CSV" as the case-definition file name, plus the readers
 * it builds from a path: CsvCaseDefineNaisuiFile, CsvWlStationNaisuiFile and CsvDzoneNaisuiFile.
 */
using SinsuiCore.BuisinessLogic.Files;
using KmlLib;
using KmlLib.Node;
using LegendLib;
using System;
using System.Dynamic;
using System.Threading;
using MeshLib.Entity;

namespace SinsuiCore.Converter.Mesh
{
    class Mesh2KmlNaisui : Mesh2Kml
    {
        public Mesh2KmlNaisui(CancellationTokenSource cancel)
          : base(cancel)
        { }


        protected override string GetCaseDefFileName()
        {
            return "AREA.CSV";
        }

        /// <summary>
        /// Each override returns a new reader for the path it is given; nothing is cached here.
        /// </summary>
        protected override CsvCaseDefineFile GetCaseDefineFileInstance(string filePath)
        {
            return new CsvCaseDefineNaisuiFile(filePath);
        }

        protected override CsvWlStationFile GetWlStationFileInstance(string filePath)
        {
            return new CsvWlStationNaisuiFile(filePath);
        }

        protected override CsvDzoneFile GetDzoneFileInstance(string filePath)
        {
            return new CsvDzoneNaisuiFile(filePath);
        }
    }
}
