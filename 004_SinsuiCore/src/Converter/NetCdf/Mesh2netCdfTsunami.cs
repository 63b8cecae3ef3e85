/*
 * Converts tsunami simulation results to NetCDF by specialising the shared Mesh2netCdf conversion
 * with tsunami-specific variable sets, titles, CSV readers and global attributes. The base class
 * is expected to drive the conversion and call these overrides. Per-mesh values are written
 * through the inherited WriteDataShort and WriteDataInt helpers, using selectors that pick fields
 * from each mesh entity. Water-level stations play no part: the station list is always empty and
 * no station file reader is created. The absolute time comes from the earthquake time in the
 * metadata when it parses, otherwise from the base class.
 */
using MeshLib;
using MeshLib.Entity;
using NcLib;
using NetCdfLib.Entity;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace SinsuiCore.Converter.NetCdf
{
    public class Mesh2netCdfTsunami : Mesh2netCdf
    {
        protected override string SubTitleCase => "津波波源別・時別データ";

        protected override string SubTitleMaxAll => "浸水深（最大包絡）";

        protected override string SubTitleMaxAllTime => "浸水深（最大包絡）、危険区域データ";

        public Mesh2netCdfTsunami(CancellationTokenSource cancel) : base(cancel)
        {
        }

        /// <summary>
        /// An empty list, rather than null, means no water-level station data is used for tsunami
        /// cases.
        /// </summary>
        protected override List<WlStationEntity> GetWlStationEntity(string kensakuFolderPath)
        {
            return new List<WlStationEntity>();
        }

        protected override CdlVariable[] GetMaxallVariables()
        {
            return NetCdfConverter.MaxallTsunamiVariables();
        }

        protected override CdlVariable[] GetMaxallTimeVariables(string timeUnit)
        {
            return NetCdfConverter.MaxallTimeTsunamiVariables(timeUnit);
        }

        protected override int WriteDataMaxallHighestwl(NcConverter netcdf, string codeFolderPath, NcData nc)
        {
            // Builds the path codeFolderPath/FolderIdHighestwl/HIGHESTWL_CSV/HIGHESTWL.CSV.
            // GetHighestwlFileInstance uses the same path but also sets IsStockData to false,
            // which this reader leaves unset.
            CsvHighestWlFile csvHighestWlFile = new CsvHighestWlFile(Path.Combine(Path.Combine(Path.Combine(codeFolderPath, FolderIdHighestwl), "HIGHESTWL_CSV"), "HIGHESTWL.CSV"));
            try
            {
                csvHighestWlFile.Open();
                // The arrays are reused for every row. A count of {1, 1} makes each write cover a
                // single y,x cell, and startset is overwritten with that cell's indices.
                int[] startset = new int[2];
                int[] countset = new int[2]
                {
                    1,
                    1
                };
                HighestWlEntity entity;
                // Reading continues until ReadLine returns null at the end of the file.
                while ((entity = csvHighestWlFile.ReadLine<HighestWlEntity>()) != null)
                {
                    // The y index goes first, then x, so startset follows a (y, x) dimension
                    // order.
                    startset[0] = MeshUtility.GetY(entity, nc.CountY, nc.Min, nc.Size);
                    startset[1] = MeshUtility.GetX(entity, nc.CountX, nc.Min, nc.Size);
                    WriteDataShort(netcdf, NetCdfConverter.VarHighestwl, entity, startset, countset, HighestwlSelector);
                    WriteDataShort(netcdf, NetCdfConverter.VarFroude, entity, startset, countset, FroudeSelector);
                    // Syncing after each row flushes both values for that cell before the next row
                    // is read.
                    netcdf.Sync();
                }
            }
            finally
            {
                // Closing in finally releases the CSV even if a read or write throws.
                csvHighestWlFile.Close();
            }
            // The result is always 0; failures surface only as exceptions.
            return 0;
        }

        protected override void WriteDataCaseTimeValues(NcConverter netcdf, int[] startset, int[] countset, TimeMeshEntity mesh)
        {
            // Arrival time and time of maximum are written as int, while the depth, speed and
            // velocity-component maxima are written as short.
            WriteDataInt(netcdf, NetCdfConverter.VarTArrival, mesh, startset, countset, TArrivalSelector);
            WriteDataShort(netcdf, NetCdfConverter.VarDepthMax, mesh, startset, countset, DepthMaxSelector);
            WriteDataInt(netcdf, NetCdfConverter.VarTMax, mesh, startset, countset, TMaxSelector);
            WriteDataShort(netcdf, NetCdfConverter.VarSpeedMax, mesh, startset, countset, SpeedMaxSelector);
            WriteDataShort(netcdf, NetCdfConverter.VarUMax, mesh, startset, countset, UMaxSelector);
            WriteDataShort(netcdf, NetCdfConverter.VarVMax, mesh, startset, countset, VMaxSelector);
        }

        protected override void WriteDataMaxallTimeValues(NcConverter netcdf, int[] startset, int[] countset, TimeMeshEntity mesh)
        {
            // The max-envelope time file carries only maximum depth and maximum speed, a subset of
            // the per-case values.
            WriteDataShort(netcdf, NetCdfConverter.VarDepthMax, mesh, startset, countset, DepthMaxSelector);
            WriteDataShort(netcdf, NetCdfConverter.VarSpeedMax, mesh, startset, countset, SpeedMaxSelector);
        }

        protected override CsvHighestWlFile GetHighestwlFileInstance(string codeFolderPath)
        {
            return new CsvHighestWlFile(Path.Combine(Path.Combine(Path.Combine(codeFolderPath, FolderIdHighestwl), "HIGHESTWL_CSV"), "HIGHESTWL.CSV"))
            {
                IsStockData = false
            };
        }

        protected override NcData CreateMaxallTimeNcData(MetadataEntity meta, string codeFolderPath, string caseName)
        {
            // codeFolderPath is not used; the NetCdf data is built from the metadata and case name
            // alone.
            return CreateNcData(meta, caseName);
        }

        public override CdlVariable[] CaseVariables(string timeUnit)
        {
            // Defines the 15 per-case variables in order: coordinates, time, time-varying depth
            // and speed, ground level, the maxima and arrival times, u/v components and mesh code.
            CdlVariable[] inputs = new CdlVariable[15]
            {
                NetCdfConverter.VarLon,
                NetCdfConverter.VarLat,
                NetCdfConverter.VarTime,
                NetCdfConverter.VarDepth_3Dim,
                NetCdfConverter.VarGlev,
                NetCdfConverter.VarSpeed_3Dim,
                NetCdfConverter.VarTArrival,
                NetCdfConverter.VarDepthMax,
                NetCdfConverter.VarSpeedMax,
                NetCdfConverter.VarUMax,
                NetCdfConverter.VarVMax,
                NetCdfConverter.VarTMax,
                NetCdfConverter.VarU,
                NetCdfConverter.VarV,
                NetCdfConverter.VarMeshCode
            };
            // The time unit is applied to the variables in the array before it is returned.
            NetCdfConverter.SetTimeUnit(inputs, timeUnit);
            return inputs;
        }

        protected override DateTime GetAbsoluteTime(MetadataEntity meta, WlStationEntity wl)
        {
            // SingleOrDefault returns null when no entry matches and throws when more than one
            // matches the classification and item.
            MetaInfoEntity metaInfoEntity = meta.Infos.SingleOrDefault((MetaInfoEntity i) => i.Classsification == "識別情報" && i.Item == "地震発生時刻");
            // The value must be exactly twelve digits in yyyyMMddHHmm form, parsed with the
            // current culture. A missing entry or any other format falls through to the base-class
            // time.
            if (metaInfoEntity != null && DateTime.TryParseExact(metaInfoEntity.Value, "yyyyMMddHHmm", DateTimeFormatInfo.CurrentInfo, DateTimeStyles.None, out var result))
            {
                return result;
            }
            return base.GetAbsoluteTime(meta, wl);
        }

        protected override CdlGlobalAttribute[] GetGlobalAttributesCase(MetadataEntity meta, CaseDefineEntity casedef, WlStationEntity wl, string caseName)
        {
            CdlGlobalAttribute[] globalAttributesCase = base.GetGlobalAttributesCase(meta, casedef, wl, caseName);
            FolderEntity folderEntity = GetFolderEntity(meta, caseName);
            // The case header must be a CaseDefineHeaderTsunamiEntity. Otherwise the as-cast
            // yields null and this line throws.
            List<CoordinateEntity> list = (casedef.Header as CaseDefineHeaderTsunamiEntity).TsunamiSources.Select((TsunamiSourceEntity ts) => ts.Coordinate).ToList();
            // Latitudes and longitudes are joined in the same source order, so the i-th value of
            // each list belongs to the same source. For example, two sources give two
            // comma-separated values in each attribute.
            CdlGlobalAttribute[] array = new CdlGlobalAttribute[4]
            {
                new CdlGlobalAttribute("TSUNAMI_CASE_id", caseName),
                new CdlGlobalAttribute("TSUNAMI_source_lat", string.Join(",", list.Select((CoordinateEntity t) => t.Lat))),
                new CdlGlobalAttribute("TSUNAMI_source_lon", string.Join(",", list.Select((CoordinateEntity t) => t.Lon))),
                new CdlGlobalAttribute("TSUNAMI_source_name", folderEntity.Description)
            };
            // The tsunami attributes are appended after the base attributes.
            return globalAttributesCase.Concat(array).ToArray();
        }

        protected override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            return new CsvMetadataTsunamiFile(filePath);
        }

        protected override CsvCaseDefineFile GetCaseDefineFileInstance(string filePath)
        {
            return new CsvCaseDefineTsunamiFile(filePath);
        }

        protected override CsvWlStationFile GetWlStationFileInstance(string filePath)
        {
            // No station file reader exists for tsunami conversion, which matches the empty
            // station list.
            return null;
        }

        protected override CsvDzoneFile GetDzoneFileInstance(string filePath)
        {
            return new CsvDzoneTsunamiFile(filePath);
        }

        protected override string GetCaseDefFileName()
        {
            // Case definitions are read from this fixed file name.
            return "TSUNAMI_CASE.CSV";
        }
    }
}
