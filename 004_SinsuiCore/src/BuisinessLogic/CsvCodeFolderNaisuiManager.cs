/*
 * Manages a code folder of inland-flooding results. It creates a manager for every listed case
 * folder plus fixed KENSAKU, DZONE and MAXALL managers, and initialises each with the shared
 * metadata and cancel source. The overrides give the base manager the inland-specific NetCDF
 * converter, metadata file and DZONE file classes.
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
    /// コードフォルダ(内水解析)を管理します。
    /// </summary>
    class CsvCodeFolderNaisuiManager : CsvCodeFolderManager
    {
        public CsvCodeFolderNaisuiManager(string path):base(path) { }

        protected override List<CsvDataManager> CreateSubManagers(string folderPath, MetadataEntity meta, List<string> cases, SinsuiMode mode)
        {
            return this.GetSubManagers(folderPath, meta, cases, mode);
        }

        /// <summary>
        /// The list starts with the case managers in the order given, then KENSAKU, DZONE and
        /// MAXALL; with no cases it holds just those three.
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

            // Every manager, case or fixed, is initialised with false, the same meta and this
            // manager's CancelSource, so one cancellation reaches all of them.
            managers.ForEach(m => InitSubManagers(m, false, meta, this.CancelSource));
            return managers;
        }

        protected override Mesh2netCdf GetMesh2NcInstance()
        {
            return new Mesh2netCdfNaisui(CancelSource);
        }

        public override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            return new CsvMetadataNaisuiFile(filePath);
        }

        public override CsvDzoneFile CreateDzoneFileInstance(string filePath)
        {
            return new CsvDzoneNaisuiFile(filePath);
        }
    }
}
