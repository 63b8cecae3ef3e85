/*
 * Specializes Mesh2Kml by supplying "TSUNAMI_CASE.CSV" as the case-definition file name, plus the
 * readers it builds from a path: CsvCaseDefineTsunamiFile, CsvWlStationTakashioFile and
 * CsvDzoneTsunamiFile.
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
    class Mesh2KmlTsunami : Mesh2Kml
    {
        public Mesh2KmlTsunami(CancellationTokenSource cancel)
          : base(cancel)
        { }
        
        protected override string GetCaseDefFileName()
        {
            return "TSUNAMI_CASE.CSV";
        }

        /// <summary>
        /// Each override returns a new reader for the path it is given; nothing is cached here.
        /// </summary>
        protected override CsvCaseDefineFile GetCaseDefineFileInstance(string filePath)
        {
            return new CsvCaseDefineTsunamiFile(filePath);
        }

        protected override CsvWlStationFile GetWlStationFileInstance(string filePath)
        {
            return new CsvWlStationTakashioFile(filePath);
        }

        protected override CsvDzoneFile GetDzoneFileInstance(string filePath)
        {
            return new CsvDzoneTsunamiFile(filePath);
        }
    }
}
