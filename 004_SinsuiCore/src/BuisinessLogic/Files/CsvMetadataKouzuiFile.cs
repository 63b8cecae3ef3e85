/*
 * Gives the base CsvMetadataFile the CaseKouzuiFolder name format and that folder's sample name,
 * both taken from Constant.
 */
using SinsuiCore.Common;

namespace SinsuiCore.BuisinessLogic.Files
{
    public class CsvMetadataKouzuiFile : CsvMetadataFile
    {
        public CsvMetadataKouzuiFile(string filePath) : base(filePath)
        {
        }

        protected override string GetFolderNameFormat()
        {
            return Constant.CaseKouzuiFolder.Format;
        }

        protected override string GetFolderNameSample()
        {
            return Constant.CaseKouzuiFolder.GetFolderNameSample();
        }
    }
}
