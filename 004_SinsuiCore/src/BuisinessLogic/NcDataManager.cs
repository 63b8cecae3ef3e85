/*
 * Shared base for managers of NetCDF folders; it fixes the reported target file type to NetCDF for
 * every subclass.
 */
using SinsuiCore.Common;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// NetCDFファイルのDataManager基底クラス
    /// </summary>
    internal class NcDataManager : DataManager
    {
        public override FileType TargetFileType
        {
            get { return FileType.NetCDF; }
        }

        public NcDataManager(string path)
            : base(path)
        {
        }
    }
}
