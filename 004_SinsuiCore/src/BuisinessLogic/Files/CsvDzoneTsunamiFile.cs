/*
 * Dzone file with ZoneType flags 128, 256 and 512, giving a Mask of 896 (0x380), with one
 * FlagMeanings name each.
 */
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.Common;

namespace SinsuiCore.BuisinessLogic.Files
{
    class CsvDzoneTsunamiFile : CsvDzoneFile
    {
        /// <summary>
        /// Replaces the ZoneType column and rebuilds the mesh-row line from the changed column set.
        /// The base constructor has already run, so its Mask assignment went to the column object
        /// replaced here.
        /// </summary>
        public CsvDzoneTsunamiFile(string filePath) : base(filePath)
        {
            LineMeshData.Col.ZoneType = new CsvColumnInt(LineMeshData.Col.ZoneType.ColumnNo, 0x0F80);
            LineMeshData.LineInfo = new CsvLine(LineMeshData.LineInfo.LineNo, LineMeshData.Col);
        }

        public override ushort[] FlagMasks
        {
            get
            {
                return new ushort[]{
                    128,
                    256,
                    512};
            }
        }

        public override string FlagMeanings => "tsunami_disaster_warning_zone-yellow_zone tsunami_disaster_warning_zone-orange_zone tsunami_disaster_warning_zone-red_zone";
    }
}
