/*
 * Gives the base CsvMetadataFile the CaseTakashioFolder name format and that folder's sample name,
 * both taken from Constant.
 */
using SinsuiCore.Common;

namespace SinsuiCore.BuisinessLogic.Files
{
    public class CsvMetadataTakashioFile : CsvMetadataFile
    {
        public CsvMetadataTakashioFile(string filePath) : base(filePath)
        {
        }

        protected override string GetFolderNameFormat()
        {
            return Constant.CaseTakashioFolder.Format;
        }

        protected override string GetFolderNameSample()
        {
            return Constant.CaseTakashioFolder.GetFolderNameSample();
        }
    }
}
