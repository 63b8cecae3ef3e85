/*
 * Supplies the base CsvFolderIndexFile with three folder-name formats, taken from Constant in this
 * order: ShinsuiCodeFolder, RiskmapCodeFolder, HanranCodeFolder.
 */
using SinsuiCore.Common;

namespace SinsuiCore.BuisinessLogic.Files
{
    public class CsvFolderIndexKouzuiFile : CsvFolderIndexFile
    {
        public CsvFolderIndexKouzuiFile(string filePath) : base(filePath)
        {
        }

        protected override string[] GetFolderNameFormtas()
        {
            return new string[3]
                {
                Constant.ShinsuiCodeFolder.Format,
                Constant.RiskmapCodeFolder.Format,
                Constant.HanranCodeFolder.Format,
                };
        }
    }
}
