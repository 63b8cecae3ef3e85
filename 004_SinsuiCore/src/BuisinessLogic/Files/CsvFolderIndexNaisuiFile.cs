/*
 * Supplies the base CsvFolderIndexFile with two folder-name formats, taken from Constant in this
 * order: ShinsuiCodeFolder, then NaisuiCodeFolder.
 */
using SinsuiCore.Common;

namespace SinsuiCore.BuisinessLogic.Files
{
    public class CsvFolderIndexNaisuiFile : CsvFolderIndexFile
    {
        public CsvFolderIndexNaisuiFile(string filePath) : base(filePath)
        {
        }

        protected override string[] GetFolderNameFormtas()
        {
            return new string[2]
                {
                Constant.ShinsuiCodeFolder.Format,
                Constant.NaisuiCodeFolder.Format,
                };
        }
    }
}
