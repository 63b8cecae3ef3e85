/*
 * Dzone file with ZoneType flag bits 1 and 2, giving a Mask of 3, named swept_away and undermined.
 */
namespace SinsuiCore.BuisinessLogic.Files
{
    class CsvDzoneKozuiFile : CsvDzoneFile
    {
        public CsvDzoneKozuiFile(string filePath) : base(filePath)
        {
        }

        public override ushort[] FlagMasks
        {
            get
            {
                return new ushort[]{
                    1,
                    2};
            }
        }

        public override string FlagMeanings => "swept_away undermined";
    }
}
