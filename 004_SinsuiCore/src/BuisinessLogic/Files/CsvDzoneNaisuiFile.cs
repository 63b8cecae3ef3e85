/*
 * Dzone file with four ZoneType flag bits (1, 2, 4 and 8), giving a Mask of 15; the four
 * FlagMeanings names follow the same order.
 */
namespace SinsuiCore.BuisinessLogic.Files
{
    class CsvDzoneNaisuiFile : CsvDzoneFile
    {
        public CsvDzoneNaisuiFile(string filePath) : base(filePath)
        {
        }

        public override ushort[] FlagMasks
        {
            get
            {
                return new ushort[]{
                    1,
                    2,
                    4,
                    8};
            }
        }

        public override string FlagMeanings => "flood_depth_above_50cm flood_depth_above_30cm flood_depth_above_1cm underground_city";
    }
}
