/*
 * Specializes Mesh2Kml by supplying "BREAK_POINT.CSV" as the case-definition file name, plus the
 * readers it builds from a path: CsvCaseDefineBreakpointFile, CsvWlStationKozuiFile and
 * CsvDzoneKozuiFile.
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
    class Mesh2KmlKozui : Mesh2Kml
    {
        public Mesh2KmlKozui(CancellationTokenSource cancel)
          : base(cancel)
        { }

        protected override string GetCaseDefFileName()
        {
            return "BREAK_POINT.CSV";
        }

        /// <summary>
        /// Each override returns a new reader for the path it is given; nothing is cached here.
        /// </summary>
        protected override CsvCaseDefineFile GetCaseDefineFileInstance(string filePath)
        {
            return new CsvCaseDefineBreakpointFile(filePath);
        }

        protected override CsvWlStationFile GetWlStationFileInstance(string filePath)
        {
            return new CsvWlStationKozuiFile(filePath);
        }
        
        protected override CsvDzoneFile GetDzoneFileInstance(string filePath)
        {
            return new CsvDzoneKozuiFile(filePath);
        }
    }
}
