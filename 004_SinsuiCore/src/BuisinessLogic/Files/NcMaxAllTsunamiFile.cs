/*
 * MAXALL NetCDF check that uses the tsunami variable list; dimensions stay those of NcMaxAllFile.
 */
using NetCdfLib.Entity;
using SinsuiCore.Converter;
using SinsuiCore.Utility;

namespace SinsuiCore.BuisinessLogic.Files
{
    internal class NcMaxAllTsunamiFile : NcMaxAllFile
    {
        public NcMaxAllTsunamiFile(string filePath) : base(filePath)
        {
        }

        public override CdlVariable[] GetMaxallVariables()
        {
            // Called by the inherited CheckFormatFile in place of the base variable list.
            return NetCdfConverter.MaxallTsunamiVariables();
        }
    }
}
