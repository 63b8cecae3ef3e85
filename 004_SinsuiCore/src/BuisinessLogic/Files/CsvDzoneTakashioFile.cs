/*
 * Dzone file with no ZoneType flag bits, so Mask is 0, while FlagMeanings still lists two names.
 */
using SinsuiCore.Common;

namespace SinsuiCore.BuisinessLogic.Files
{
    class CsvDzoneTakashioFile : CsvDzoneFile
    {
        public CsvDzoneTakashioFile(string filePath) : base(filePath)
        {
        }

        public override ushort[] FlagMasks
        {
            get
            {
                return new ushort[] { };
            }
        }

        public override string FlagMeanings => "swept_away undermined";
    }
}
