/*
 * Supplies the Takashio variants to the code-folder manager: the metadata reader, the
 * NetCDF-to-mesh converter, the manager for each case folder and a Takashio-specific MAXALL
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
    /// 高潮のフォルダを管理するクラス
    /// </summary>
    internal class NcCodeFolderTakashioManager : NcCodeFolderManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="path">フォルダパス</param>
        public NcCodeFolderTakashioManager(string path)
            : base(path)
        {

        }

        public override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            return new CsvMetadataTakashioFile(filePath);
        }

        protected override NetCdf2Mesh GetNc2MeshInstance()
        {
            // Built with the shared CancelSource so a cancel request reaches the conversion.
            return new NetCdf2MeshTakashio(CancelSource);
        }

        protected override NcCaseManager GetNcCaseManagerInstance(string path)
        {
            return new NcCaseTakashioManager(path);
        }

        /// <summary>
        /// Gives the MAXALL folder the Takashio time-file checker while keeping the base value-file
        /// checker.
        /// </summary>
        protected override NcMaxAllManager GetNcMaxAllManagerInstance(string path)
        {
            return new NcMaxAllTakashioManager(path);
        }
    }
}
