/*
 * Manages a code folder of tsunami results. For NetCDF checks it compares mesh sizes of the MAXALL
 * and HIGHESTWL CSV types. It builds case managers plus fixed KENSAKU, DZONE, HIGHESTWL, MAXALL,
 * timeline and wave-max managers, and adds a HIGHESTWL manager to the base KML manager list. Every
 * created list is run through InitSubManagers with the shared metadata and cancel source. The
 * overrides supply the tsunami-specific NetCDF converter, metadata file and DZONE file classes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.Common;
using SinsuiCore.Config;
using SinsuiCore.Converter.NetCdf;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// コードフォルダを管理します。
    /// </summary>
    class CsvCodeFolderTsunamiManager : CsvCodeFolderManager
    {
        public CsvCodeFolderTsunamiManager(string path)
            : base(path) { }

        /// <summary>
        /// CSVコードフォルダ配下の最高水位、ネストファイルに格納するデータが水位であるCSV群のメッシュサイズが等しいか判定する。
        /// </summary>
        protected override bool IsSameMeshSizeMaxallNc()
        {
            // The answer comes from GlobalValue.IsSameSizeMesh applied to the MAXALL and HIGHESTWL
            // CSV types, which is the pairing this override hands to the base manager.
            return GlobalValue.IsSameSizeMesh(GlobalValue.CsvTypes.Maxall, GlobalValue.CsvTypes.Highestwl);
        }

        protected override List<CsvDataManager> CreateSubManagers(string folderPath, MetadataEntity meta, List<string> cases, SinsuiMode mode)
        {
            return this.GetSubManagers(folderPath, meta, cases, mode);
        }

        /// <summary>
        /// Takes the list built by the base KML method and appends a HIGHESTWL manager. It then
        /// runs InitSubManagers over the whole list, including the managers the base call returned.
        /// </summary>
        protected override List<CsvDataManager> CreateSubKmlManagers(string folderPath, MetadataEntity meta, SinsuiMode mode)
        {
            List<CsvDataManager> managers = base.CreateSubKmlManagers(folderPath, meta, mode);
            managers.Add(DataManagerFactory.CsvHighestWlFactory(
                Path.Combine(folderPath, "HIGHESTWL"), mode));
            managers.ForEach(m => InitSubManagers(m, false, meta, this.CancelSource));
            return managers;
        }

        /// <summary>
        /// Compared with the other analyses, HIGHESTWL is inserted between DZONE and MAXALL, with
        /// the timeline and wave-max managers at the end. With no cases the list holds six fixed
        /// managers.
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
            managers.Add(DataManagerFactory.CsvHighestWlFactory(
                Path.Combine(folderPath, "HIGHESTWL"), mode));
            managers.Add(DataManagerFactory.CsvMaxAllFactory(
                Path.Combine(folderPath, "MAXALL"), mode));
            // Root folder names come from managers created with an empty path, which are built
            // only to read that instance property.
            managers.Add(DataManagerFactory.CsvTimelineFactory(
                Path.Combine(folderPath, new CsvTimelineTsunamiManager(string.Empty).RootFolderName), mode));
            managers.Add(DataManagerFactory.CsvWavemaxFactory(
                Path.Combine(folderPath, new CsvWavemaxTsunamiManager(string.Empty).RootFolderName), mode));

            managers.ForEach(m => InitSubManagers(m, false, meta, this.CancelSource));
            return managers;
        }

        protected override Mesh2netCdf GetMesh2NcInstance()
        {
            return new Mesh2netCdfTsunami(CancelSource);
        }

        public override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            return new CsvMetadataTsunamiFile(filePath);
        }

        public override CsvDzoneFile CreateDzoneFileInstance(string filePath)
        {
            return new CsvDzoneTsunamiFile(filePath);
        }
    }
}
