/*
 * Gives the metadata reader the Kozui case-folder name pattern from Constant.KozuiCaseFormat and a
 * sample name for error hints.
 */
using SinsuiCore.Common;

namespace SinsuiCore.BuisinessLogic.Files
{
    internal class CsvMetadataKozuiFile : CsvMetadataFile
    {
        public CsvMetadataKozuiFile(string filePath)
            : base(filePath)
        {
        }

        protected override string GetFolderNameFormat()
        {
            return Constant.KozuiCaseFormat;
        }

        public override string GetCaseFolderSampleName()
        {
            // Padding an empty string to five zeros gives the sample BP00000.
            return $"BP{string.Empty.PadLeft(5, '0')}";
        }
    }
}
