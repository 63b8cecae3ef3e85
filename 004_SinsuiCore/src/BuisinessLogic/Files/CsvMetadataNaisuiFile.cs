/*
 * Gives the base CsvMetadataFile the CaseNaisuiFolder name format and that folder's sample name,
 * both taken from Constant.
 */
using SinsuiCore.Common;

namespace SinsuiCore.BuisinessLogic.Files
{
    public class CsvMetadataNaisuiFile : CsvMetadataFile
    {
        public CsvMetadataNaisuiFile(string filePath) : base(filePath)
        {
        }

        protected override string GetFolderNameFormat()
        {
            return Constant.CaseNaisuiFolder.Format;
        }

        protected override string GetFolderNameSample()
        {
            return Constant.CaseNaisuiFolder.GetFolderNameSample();
        }
    }
}
