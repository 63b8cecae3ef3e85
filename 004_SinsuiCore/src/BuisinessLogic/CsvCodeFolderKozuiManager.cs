/*
 * Manages a code folder of flood analysis results. It builds one sub-manager per case folder, then
 * fixed KENSAKU, DZONE and MAXALL managers, and initialises all of them with the shared metadata
 * and cancel source. The overrides supply the flood-specific NetCDF converter, metadata file and
 * DZONE file classes that the base code folder manager calls.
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
    /// コードフォルダ(洪水解析(虎姫、木津川))を管理します。
    /// </summary>
    class CsvCodeFolderKozuiManager : CsvCodeFolderManager
    {
        public CsvCodeFolderKozuiManager(string path):base(path) { }

        protected override List<CsvDataManager> CreateSubManagers(string folderPath, MetadataEntity meta, List<string> cases, SinsuiMode mode)
        {
            return this.GetSubManagers(folderPath, meta, cases, mode);
        }

        /// <summary>
        /// Case managers come first in list order, followed by the three fixed folders, so an empty
        /// breakpoints list still yields three managers. Each path is folderPath joined with the
        /// name, so a breakpoint named A1 maps to folderPath\A1.
        /// </summary>
        protected List<CsvDataManager> GetSubManagers(string folderPath, MetadataEntity meta, List<string> breakpoints, SinsuiMode mode)
        {
            List<CsvDataManager> managers = new List<CsvDataManager>();
            managers.AddRange(breakpoints.Select(bp => DataManagerFactory.CsvCaseFactory(
                Path.Combine(folderPath, bp), mode)));
            managers.Add(DataManagerFactory.CsvKensakuFactory(
                Path.Combine(folderPath, "KENSAKU"), mode));
            managers.Add(DataManagerFactory.CsvDzoneFactory(
                Path.Combine(folderPath, CsvDzoneManager.RootFolderName), mode));
            managers.Add(DataManagerFactory.CsvMaxAllFactory(
                Path.Combine(folderPath, "MAXALL"), mode));

            managers.ForEach(m => InitSubManagers(m, false, meta, this.CancelSource));
            return managers;
        }

        protected override Mesh2netCdf GetMesh2NcInstance()
        {
            return new Mesh2netCdfKozui(CancelSource);
        }

        public override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            return new CsvMetadataKozuiFile(filePath);
        }

        public override CsvDzoneFile CreateDzoneFileInstance(string filePath)
        {
            return new CsvDzoneKozuiFile(filePath);
        }
    }
}
