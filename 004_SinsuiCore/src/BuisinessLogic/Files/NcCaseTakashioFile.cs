/*
 * Case NetCDF file checked exactly as NcCaseFile, with no overrides.
 */
namespace SinsuiCore.BuisinessLogic.Files
{
    internal class NcCaseTakashioFile : NcCaseFile
    {
        public NcCaseTakashioFile(string filePath) : base(filePath)
        {
        }
    }
}
