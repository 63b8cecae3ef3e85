/*
 * Gives the base CsvMetadataFile the CaseTsunamiFolder name format and that folder's sample name,
 * both taken from Constant.
 */
using SinsuiCore.Common;

namespace SinsuiCore.BuisinessLogic.Files
{
    public class CsvMetadataTsunamiFile : CsvMetadataFile
    {
        public CsvMetadataTsunamiFile(string filePath) : base(filePath)
        {
        }

        protected override string GetFolderNameFormat()
        {
            return Constant.CaseTsunamiFolder.Format;
        }

        protected override string GetFolderNameSample()
        {
            return Constant.CaseTsunamiFolder.GetFolderNameSample();
        }
    }
}
