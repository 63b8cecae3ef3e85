/*
 * Kozui variant of the KENSAKU folder manager: these overrides supply Kozui-specific metadata,
 * WL_STATION and mesh-to-shape objects to the steps the base class runs.
 */
using System;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.Converter.Mesh;

namespace SinsuiCore.BuisinessLogic
{
    //洪水データ用検索フォルダの管理
    class CsvKensakuKozuiManager : CsvKensakuManager
    {
        public CsvKensakuKozuiManager(String folderPath) : base(folderPath) {}

        public override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            return new CsvMetadataKozuiFile(filePath);
        }

        public override CsvWlStationFile CreateWlStationFileInstance(string filePath)
        {
            return new CsvWlStationKozuiFile(filePath);
        }

        protected override Mesh2Shape GetMesh2ShapeInstance()
        {
            return new Mesh2ShapeKozui(CancelSource);
        }

    }
}
