/*
 * Tsunami case NetCDF file whose variable check uses the Mesh2netCdfTsunami definitions instead of
 * NetCdfConverter's.
 */
using NetCdfLib.Entity;
using SinsuiCore.Converter;
using SinsuiCore.Converter.NetCdf;

namespace SinsuiCore.BuisinessLogic.Files
{
    internal class NcCaseTsunamiFile : NcCaseFile
    {
        public NcCaseTsunamiFile(string filePath) : base(filePath)
        {
        }

        /// <summary>
        /// Caseの定義
        /// </summary>
        /// <returns></returns>
        protected override CdlVariable[] GetCaseVariables()
        {
            // Dimension checks stay those of NcCaseFile; only the expected variables differ.
            return new Mesh2netCdfTsunami(null).CaseVariables(null);
        }
    }
}
