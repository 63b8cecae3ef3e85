/*
 * Case NetCDF file checked exactly as NcCaseFile, with no overrides.
 */
namespace SinsuiCore.BuisinessLogic.Files
{
    internal class NcCaseNaisuiFile : NcCaseFile
    {
        public NcCaseNaisuiFile(string filePath) : base(filePath)
        {
        }
    }
}
