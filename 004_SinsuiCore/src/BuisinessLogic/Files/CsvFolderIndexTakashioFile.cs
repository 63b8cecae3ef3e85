/*
 * Supplies the base CsvFolderIndexFile with two folder-name formats, taken from Constant in this
 * order: ShinsuiCodeFolder, then TakashioCodeFolder.
 */
using SinsuiCore.Common;

namespace SinsuiCore.BuisinessLogic.Files
{
    public class CsvFolderIndexTakashioFile : CsvFolderIndexFile
    {
        public CsvFolderIndexTakashioFile(string filePath) : base(filePath)
        {
        }

        protected override string[] GetFolderNameFormtas()
        {
            return new string[2]
                {
                Constant.ShinsuiCodeFolder.Format,
                Constant.TakashioCodeFolder.Format,
                };
        }
    }
}
