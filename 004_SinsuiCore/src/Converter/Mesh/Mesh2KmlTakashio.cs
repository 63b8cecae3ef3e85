/*
 * Specializes Mesh2Kml by supplying "TYPHOON_COURSE.CSV" as the case-definition file name, plus
 * the readers it builds from a path: CsvCaseDefineTakashioFile, CsvWlStationTakashioFile and
 * CsvDzoneTakashioFile.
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
    class Mesh2KmlTakashio : Mesh2Kml
    {
        public Mesh2KmlTakashio(CancellationTokenSource cancel)
          : base(cancel)
        { }

        protected override string GetCaseDefFileName()
        {
            return "TYPHOON_COURSE.CSV";
        }

        /// <summary>
        /// Each override returns a new reader for the path it is given; nothing is cached here.
        /// </summary>
        protected override CsvCaseDefineFile GetCaseDefineFileInstance(string filePath)
        {
            return new CsvCaseDefineTakashioFile(filePath);
        }

        protected override CsvWlStationFile GetWlStationFileInstance(string filePath)
        {
            return new CsvWlStationTakashioFile(filePath);
        }

        protected override CsvDzoneFile GetDzoneFileInstance(string filePath)
        {
            return new CsvDzoneTakashioFile(filePath);
        }
    }
}
