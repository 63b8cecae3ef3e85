/*
 * Manages a code folder of storm-surge results. It creates a manager for every case folder plus
 * fixed KENSAKU, DZONE, MAXALL, timeline and wave-max managers, and initialises each with the
 * shared metadata and cancel source. The overrides supply the storm-surge NetCDF converter,
 * metadata file and DZONE file classes used by the base code folder manager.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.Config;
using SinsuiCore.Converter.NetCdf;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// コードフォルダ(高潮解析)を管理します。
    /// </summary>
    class CsvCodeFolderTakashioManager : CsvCodeFolderManager
    {
        public CsvCodeFolderTakashioManager(string path)
            : base(path) { }
        

        protected override List<CsvDataManager> CreateSubManagers(string folderPath, MetadataEntity meta, List<string> cases, SinsuiMode mode)
        {
            return this.GetSubManagers(folderPath, meta, cases, mode);
        }

        /// <summary>
        /// Case managers come first, then the five fixed folders in the order added, so an empty
        /// cases list still gives five managers.
        /// </summary>
        protected List<CsvDataManager> GetSubManagers(string folderPath, MetadataEntity meta, List<string> cases, SinsuiMode mode)
        {
            List<CsvDataManager> managers = new List<CsvDataManager>();
            managers.AddRange(cases.Select(c => DataManagerFactory.CsvCaseFactory(
                Path.Combine(folderPath, c), mode)));
            managers.Add(DataManagerFactory.CsvKensakuFactory(
                Path.Combine(folderPath, "KENSAKU"), mode));
            managers.Add(DataManagerFactory.CsvDzoneFactory(
                Path.Combine(folderPath, CsvDzoneManager.RootFolderName), mode));
            managers.Add(DataManagerFactory.CsvMaxAllFactory(
                Path.Combine(folderPath, "MAXALL"), mode));
            // The timeline and wave-max managers are constructed with an empty path only to read
            // their instance RootFolderName. Those instances are then dropped, and the factories
            // create the managers that are kept.
            managers.Add(DataManagerFactory.CsvTimelineFactory(
                Path.Combine(folderPath, new CsvTimelineTakashioManager(string.Empty).RootFolderName), mode));
            managers.Add(DataManagerFactory.CsvWavemaxFactory(
                Path.Combine(folderPath, new CsvWavemaxTakashioManager(string.Empty).RootFolderName), mode));

            managers.ForEach(m => InitSubManagers(m, false, meta, this.CancelSource));
            return managers;
        }

        protected override Mesh2netCdf GetMesh2NcInstance()
        {
            return new Mesh2netCdfTakashio(CancelSource);
        }

        public override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            return new CsvMetadataTakashioFile(filePath);
        }

        public override CsvDzoneFile CreateDzoneFileInstance(string filePath)
        {
            return new CsvDzoneTakashioFile(filePath);
        }
    }
}
