/*
 * Case NetCDF file checked exactly as NcCaseFile, with no overrides.
 */
namespace SinsuiCore.BuisinessLogic.Files
{
    internal class NcCaseKozuiFile : NcCaseFile
    {
        public NcCaseKozuiFile(string filePath) : base(filePath)
        {
        }
    }
}
