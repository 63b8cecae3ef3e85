/*
 * Supplies the Tsunami variants to the code-folder manager: the metadata reader, the
 * NetCDF-to-mesh converter, the manager for each case folder and a Tsunami-specific MAXALL
 * manager.
 */
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Converter;
using SinsuiCore.Converter.NetCdf;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 津波のフォルダを管理するクラス
    /// </summary>
    internal class NcCodeFolderTsunamiManager : NcCodeFolderManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="path">フォルダパス</param>
        public NcCodeFolderTsunamiManager(string path)
            : base(path)
        {

        }

        public override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            return new CsvMetadataTsunamiFile(filePath);
        }

        protected override NetCdf2Mesh GetNc2MeshInstance()
        {
            // Built with the shared CancelSource so a cancel request reaches the conversion.
            return new NetCdf2MeshTsunami(CancelSource);
        }

        protected override NcCaseManager GetNcCaseManagerInstance(string path)
        {
            return new NcCaseTsunamiManager(path);
        }

        /// <summary>
        /// Gives the MAXALL folder Tsunami checkers for both its value file and its time file.
        /// </summary>
        protected override NcMaxAllManager GetNcMaxAllManagerInstance(string path)
        {
            return new NcMaxAllTsunamiManager(path);
        }
    }
}
