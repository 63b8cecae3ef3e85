/*
 * Max-all-time NetCDF check that uses the tsunami variable list; dimensions stay those of
 * NcMaxAllTimeFile.
 */
using NetCdfLib.Entity;
using SinsuiCore.Converter;
using SinsuiCore.Utility;

namespace SinsuiCore.BuisinessLogic.Files
{
    internal class NcMaxAllTimeTsunamiFile : NcMaxAllTimeFile
    {
        public NcMaxAllTimeTsunamiFile(string filePath) : base(filePath)
        {
        }

        public override CdlVariable[] GetMaxallTimeVariables()
        {
            // Called by the inherited CheckFormatFile in place of the base variable list.
            return NetCdfConverter.MaxallTimeTsunamiVariables(null);
        }
    }
}
