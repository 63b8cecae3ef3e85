/*
 * Handles the DZONE folder of flood analysis data by inheriting every check and conversion step
 * from CsvDzoneManager. It overrides only the factories, so metadata, DZONE CSV parsing and the
 * shape, DXF and KML mesh converters use flood-specific classes. Each converter is built with the
 * manager's CancelSource.
 */
using SinsuiCore.BuisinessLogic.Convert;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Config;
using SinsuiCore.Converter;
using SinsuiCore.Converter.Contour;
using SinsuiCore.Converter.Mesh;
using SinsuiCore.Converter.NetCdf;
using MeshLib.Entity;
using LegendLib;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 重複浸水データを管理します。
    /// </summary>
    class CsvDzoneKozuiManager : CsvDzoneManager
    {
        public CsvDzoneKozuiManager(string path):base(path) { }

        public override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            return new CsvMetadataKozuiFile(filePath);
        }

        public override CsvDzoneFile CreateDzoneFileInstance(string filePath)
        {
            return new CsvDzoneKozuiFile(filePath);
        }

        /// <summary>
        /// The converters returned here are the ones that the base ConvertToShape, ConvertToDxf and
        /// ConvertToKml drive for the mesh half of each conversion.
        /// </summary>
        protected override Mesh2Shape GetMesh2ShapeInstance()
        {
            return new Mesh2ShapeKozui(CancelSource);
        }

        protected override Mesh2Dxf GetMesh2DxfInstance()
        {
            return new Mesh2DxfKozui(CancelSource);
        }

        protected override Mesh2Kml GetMesh2KmlInstance()
        {
            return new Mesh2KmlKozui(CancelSource);
        }
    }
}
