/*
 * Behaves exactly like CsvMaxAllManager, except that metadata files are opened as
 * CsvMetadataKozuiFile instances for the given path.
 */
using MeshLib;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using static SinsuiCore.Common.GlobalValue;

namespace SinsuiCore.BuisinessLogic
{
    class CsvMaxAllKozuiManager : CsvMaxAllManager
    {
        public CsvMaxAllKozuiManager(string folderPath)
            :base(folderPath)
        {
        }

        public override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            return new CsvMetadataKozuiFile(filePath);
        }
    }
}
