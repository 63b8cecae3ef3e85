/*
 * Supplies the Kozui variants to the code-folder manager: the metadata reader that lists case
 * folders, the NetCDF-to-mesh converter for ConvertToCsv and the manager for each case folder. The
 * MAXALL folder keeps the base manager.
 */
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Converter;
using SinsuiCore.Converter.NetCdf;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 洪水のフォルダを管理するクラス
    /// </summary>
    internal class NcCodeFolderKozuiManager : NcCodeFolderManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="path">フォルダパス</param>
        public NcCodeFolderKozuiManager(string path)
            : base(path)
        {

        }

        public override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            return new CsvMetadataKozuiFile(filePath);
        }

        /// <summary>
        /// Shares CancelSource so a cancel request reaches the conversion.
        /// </summary>
        protected override NetCdf2Mesh GetNc2MeshInstance()
        {
            return new NetCdf2MeshKozui(CancelSource);
        }

        protected override NcCaseManager GetNcCaseManagerInstance(string path)
        {
            return new NcCaseKozuiManager(path);
        }
    }
}
