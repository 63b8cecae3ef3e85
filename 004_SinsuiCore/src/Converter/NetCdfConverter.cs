/*
 * Defines the NetCDF layout that derived converters write: shared dimensions, static variable
 * definitions (storage type, units, scaling, valid range, fill value) and factory methods that
 * group them for each output kind. Some factories pass their array to SetTimeUnit, which
 * overwrites the Units of time-valued variables in place. Because the arrays hold the same static
 * instances, that unit stays on them for every later caller. The read helpers load a CSV from a
 * folder and run its format check. On failure they push the non-Ok results into MeshReadErrors
 * through SetReadError and return null, so callers must test for null. File helpers create output
 * folders and delete files, except where an "exclude" marker file sits in the folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Utility;
using System.IO;
using NetCdfLib;
using NetCdfLib.Entity;

namespace SinsuiCore.Converter
{
    /// <summary>
    /// NetCdfファイル変換クラス
    /// </summary>
    public class NetCdfConverter : Converter
    {
        /// <summary>拡張資を.NC</summary>
        protected const string NcExtension = ".NC";
        /// <summary>拡張資を.CDL</summary>
        protected const string CdlExtension = ".CDL";
        /// <summary>拡張資を.csv</summary>
        protected const string CsvExtension = ".CSV";
        /// <summary>
        /// 共通ディメンジョン
        /// </summary>
        public class Dims
        {
            /// <summary>経度</summary>
            public static readonly CdlDimensions Lon = new CdlDimensions("lon");
            /// <summary>緯度</summary>
            public static readonly CdlDimensions Lat = new CdlDimensions("lat");
            /// <summary>時間</summary>
            public static readonly CdlDimensions Time = new CdlDimensions("time");
            
            /// <summary>
            /// メッシュコード(1所, 2所相当)
            /// </summary>
            public static readonly CdlDimensions MeshCodeLevel = new CdlDimensions("meshcode_level", 2);
            
        }

        /// <summary>
        /// 共通変数
        /// </summary>
        public static readonly CdlVariable VarLon
            = new CdlVariable(VariableType.Short, "lon", "longitude", "経度")
            {
                Dimensions = new CdlDimensions[] { Dims.Lon },
                Units = "degrees_east",
                Offset = new CdlTypedValue(VariableType.Double, 130.5940625),
                Factor = new CdlTypedValue(VariableType.Double, 0.0003125)
            };

        /// <summary>
        /// The D suffix makes 1D / 60 / 80 a double division, giving 1/4800 ≈ 0.000208333 of a
        /// degree; with integer literals the expression would evaluate to 0.
        /// </summary>
        public static readonly CdlVariable VarLat
            = new CdlVariable(VariableType.Short, "lat", "latitude", "緯度")
            {
                Dimensions = new CdlDimensions[] { Dims.Lat },
                Units = "degrees_north",
                Offset = new CdlTypedValue(VariableType.Double, 32.709375),
                Factor = new CdlTypedValue(VariableType.Double, (1D / 60 / 80))
            };

        /// <summary>
        /// This Units string is only the declared default; SetTimeUnit replaces it whenever VarTime
        /// is in the array passed to it.
        /// </summary>
        public static readonly CdlVariable VarTime
            = new CdlVariable(VariableType.Int, "time", "time", "時間")
            {
                Dimensions = new CdlDimensions[] { Dims.Time },
                Units = "minutes since 2015-07-01 0:00:00 +9:00"
            };

        /// <summary>
        /// Stored as Int with a Float factor of 0.01. FillValue -100001 sits one below ValidMin
        /// -100000, so filled cells fall outside the valid range.
        /// </summary>
        public static readonly CdlVariable VarGlev
            = new CdlVariable(VariableType.Int, "glev", "ground_level_altitude", "標高")
            {
                Dimensions = new CdlDimensions[] { Dims.Lat, Dims.Lon },
                Units = "m",
                Factor = new CdlTypedValue(VariableType.Float, 0.01),
                ValidMax = 1000000.0,
                ValidMin = -100000.0,
                FillValue = -100001.0
            };

        /// <summary>
        /// Has no Dimensions and is not in any factory array; VarDepth_2Dim and VarDepth_3Dim copy
        /// its Units, Offset, Factor, ValidMin and FillValue. Static fields initialise in textual
        /// order, so it must stay declared above them, or they would read null.
        /// </summary>
        public static readonly CdlVariable VarDepth
            = new CdlVariable(VariableType.Short, "depth", "flood_water_thickness", "浸水深")
            {
                Units = "m",
                Offset = new CdlTypedValue(VariableType.Float, 0D),
                Factor = new CdlTypedValue(VariableType.Float, 0.01),
                ValidMin = 0.0,
                FillValue = -1.0
            };

        /// <summary>
        /// Shares the name "depth" with VarDepth_3Dim and differs only in having no time dimension,
        /// so a single output should use one of the two.
        /// </summary>
        public static readonly CdlVariable VarDepth_2Dim
            = new CdlVariable(VariableType.Short, "depth", "flood_water_thickness", "浸水深")
            {
                Dimensions = new CdlDimensions[] { Dims.Lat, Dims.Lon },
                Units = VarDepth.Units,
                Offset = VarDepth.Offset,
                Factor = VarDepth.Factor,
                ValidMin = VarDepth.ValidMin,
                FillValue = VarDepth.FillValue
            };
        /// <summary>
        /// Dimension order is time, lat, lon. This is the depth variable CaseVariables places in a
        /// case file.
        /// </summary>
        public static readonly CdlVariable VarDepth_3Dim
            = new CdlVariable(VariableType.Short, "depth", "flood_water_thickness", "浸水深")
            {
                Dimensions = new CdlDimensions[] { Dims.Time, Dims.Lat, Dims.Lon },
                Units = VarDepth.Units,
                Offset = VarDepth.Offset,
                Factor = VarDepth.Factor,
                ValidMin = VarDepth.ValidMin,
                FillValue = VarDepth.FillValue
            };


        /// <summary>
        /// Serves as a template in the same way as VarDepth, so it must remain declared above
        /// VarSpeed_2Dim and VarSpeed_3Dim.
        /// </summary>
        public static readonly CdlVariable VarSpeed
            = new CdlVariable(VariableType.Short, "speed", "flood_water_speed", "流速")
            {
                Units = "m/s",
                Offset = new CdlTypedValue(VariableType.Float, 0D),
                Factor = new CdlTypedValue(VariableType.Float, 0.01),
                ValidMin = 0.0,
                FillValue = -1.0
            };

        /// <summary>
        /// Same values as VarSpeed, laid out over lat and lon only.
        /// </summary>
        public static readonly CdlVariable VarSpeed_2Dim
            = new CdlVariable(VariableType.Short, "speed", "flood_water_speed", "流速")
            {
                Dimensions = new CdlDimensions[] { Dims.Lat, Dims.Lon },
                Units = VarSpeed.Units,
                Offset = VarSpeed.Offset,
                Factor = VarSpeed.Factor,
                ValidMin = VarSpeed.ValidMin,
                FillValue = VarSpeed.FillValue
            };

        /// <summary>
        /// Same values as VarSpeed over time, lat and lon. CaseVariables uses this form.
        /// </summary>
        public static readonly CdlVariable VarSpeed_3Dim
            = new CdlVariable(VariableType.Short, "speed", "flood_water_speed", "流速")
            {
                Dimensions = new CdlDimensions[] { Dims.Time, Dims.Lat, Dims.Lon },
                Units = VarSpeed.Units,
                Offset = VarSpeed.Offset,
                Factor = VarSpeed.Factor,
                ValidMin = VarSpeed.ValidMin,
                FillValue = VarSpeed.FillValue
            };

        /// <summary>
        /// Declares its own scaling and limits instead of copying VarDepth, so changing VarDepth
        /// does not carry over here.
        /// </summary>
        public static readonly CdlVariable VarDepthMax
            = new CdlVariable(VariableType.Short, "depthMax", "flood_water_thickness", "最大浸水深")
            {
                Dimensions = new CdlDimensions[] { Dims.Lat, Dims.Lon },
                Units = "m",
                Offset = new CdlTypedValue(VariableType.Float, 0D),
                Factor = new CdlTypedValue(VariableType.Float, 0.01),
                ValidMin = 0.0,
                FillValue = -1.0
            };

        /// <summary>
        /// Like VarDepthMax, its values are written out directly rather than taken from VarSpeed.
        /// </summary>
        public static readonly CdlVariable VarSpeedMax
            = new CdlVariable(VariableType.Short, "speedMax", "flood_water_speed", "最大流速")
            {
                Dimensions = new CdlDimensions[] { Dims.Lat, Dims.Lon },
                Units = "m/s",
                Offset = new CdlTypedValue(VariableType.Float, 0D),
                Factor = new CdlTypedValue(VariableType.Float, 0.01),
                ValidMin = 0.0,
                FillValue = -1.0
            };


        /// <summary>
        /// Signed component, so ValidMin is the lowest short but one (-32767), and FillValue takes
        /// the lowest short (-32768), keeping fill distinct from any valid stored value.
        /// </summary>
        public static readonly CdlVariable VarU
            = new CdlVariable(VariableType.Short, "u", "eastward_flood_water_velocity", "流速のX成分")
            {
                Dimensions = new CdlDimensions[] { Dims.Time, Dims.Lat, Dims.Lon },
                Units = "m/s",
                Offset = new CdlTypedValue(VariableType.Float, 0D),
                Factor = new CdlTypedValue(VariableType.Float, 0.01),
                ValidMin = -32767.0,
                FillValue = -32768.0
            };

        /// <summary>
        /// Uses the same limits and scaling as VarU over the same three dimensions.
        /// </summary>
        public static readonly CdlVariable VarV 
            = new CdlVariable(VariableType.Short, "v", "northward_flood_water_velocity", "流速のY成分")
            {
                Dimensions = new CdlDimensions[] { Dims.Time, Dims.Lat, Dims.Lon },
                Units = "m/s",
                Offset = new CdlTypedValue(VariableType.Float, 0D),
                Factor = new CdlTypedValue(VariableType.Float, 0.01),
                ValidMin = -32767.0,
                FillValue = -32768.0
            };

        /// <summary>
        /// Reads ValidMin and FillValue from VarU, so it relies on VarU being initialised first by
        /// declaration order.
        /// </summary>
        public static readonly CdlVariable VarUMax
            = new CdlVariable(VariableType.Short, "uMax", "eastward_flood_water_velocity", "最大流速のX成分")
            {
                Dimensions = new CdlDimensions[] { Dims.Lat, Dims.Lon },
                Units = "m/s",
                Offset = new CdlTypedValue(VariableType.Float, 0D),
                Factor = new CdlTypedValue(VariableType.Float, 0.01),
                ValidMin = VarU.ValidMin,
                FillValue = VarU.FillValue
            };

        /// <summary>
        /// Reads ValidMin and FillValue from VarV, with the same ordering requirement.
        /// </summary>
        public static readonly CdlVariable VarVMax
            = new CdlVariable(VariableType.Short, "vMax", "northward_flood_water_velocity", "最大流速のY成分")
            {
                Dimensions = new CdlDimensions[] { Dims.Lat, Dims.Lon },
                Units = "m/s",
                Offset = new CdlTypedValue(VariableType.Float, 0D),
                Factor = new CdlTypedValue(VariableType.Float, 0.01),
                ValidMin = VarV.ValidMin,
                FillValue = VarV.FillValue
            };

        /// <summary>
        /// FillValue -1 lies below ValidMin 0, marking cells with no value. The Units string is a
        /// default that SetTimeUnit overwrites.
        /// </summary>
        public static readonly CdlVariable VarTArrival
            = new CdlVariable(VariableType.Int, "tArrival", "time_when_flood_water_rises_above_threshold", "浸水開始時間")
            {
                Dimensions = new CdlDimensions[] { Dims.Lat, Dims.Lon },
                Units = "minutes since 2015-07-01 0:00:00 +9:00",
                ValidMin = 0.0,
                FillValue = -1.0
            };

        /// <summary>
        /// One of the seven names SetTimeUnit looks up, so its Units follow the time unit passed to
        /// the factory.
        /// </summary>
        public static readonly CdlVariable VarTMax
            = new CdlVariable(VariableType.Int, "tMax", "time_of_maximum_flood_depth", "最大浸水深発生時間")
            {
                Dimensions = new CdlDimensions[] { Dims.Lat, Dims.Lon },
                Units = "minutes since 2015-07-01 0:00:00 +9:00",
                ValidMin = 0.0,
                FillValue = -1.0
            };

        /// <summary>
        /// Also rewritten by SetTimeUnit. It uses the same -1 fill and 0 minimum as the other time
        /// variables.
        /// </summary>
        public static readonly CdlVariable VarT50
            = new CdlVariable(VariableType.Int, "t50", "time_when_flood_water_falls_below_threshold", "0.5m排水時間")
            {
                Dimensions = new CdlDimensions[] { Dims.Lat, Dims.Lon },
                Units = "minutes since 2015-07-01 0:00:00 +9:00",
                ValidMin = 0.0,
                FillValue = -1.0
            };

        /// <summary>
        /// Rewritten by SetTimeUnit like VarT50.
        /// </summary>
        public static readonly CdlVariable VarT30
            = new CdlVariable(VariableType.Int, "t30", "time_when_flood_water_falls_below_threshold", "0.3m排水時間")
            {
                Dimensions = new CdlDimensions[] { Dims.Lat, Dims.Lon },
                Units = "minutes since 2015-07-01 0:00:00 +9:00",
                ValidMin = 0.0,
                FillValue = -1.0
            };

        /// <summary>
        /// Rewritten by SetTimeUnit like VarT50.
        /// </summary>
        public static readonly CdlVariable VarT05
            = new CdlVariable(VariableType.Int, "t05", "time_when_flood_water_falls_below_threshold", "0.05m排水時間")
            {
                Dimensions = new CdlDimensions[] { Dims.Lat, Dims.Lon },
                Units = "minutes since 2015-07-01 0:00:00 +9:00",
                ValidMin = 0.0,
                FillValue = -1.0
            };

        /// <summary>
        /// The last of the seven names SetTimeUnit handles.
        /// </summary>
        public static readonly CdlVariable VarT01
            = new CdlVariable(VariableType.Int, "t01", "time_when_flood_water_falls_below_threshold", "0.01m排水時間")
            {
                Dimensions = new CdlDimensions[] { Dims.Lat, Dims.Lon },
                Units = "minutes since 2015-07-01 0:00:00 +9:00",
                ValidMin = 0.0,
                FillValue = -1.0
            };

        /// <summary>
        /// Units "minutes" is a length of time, and the name is not in SetTimeUnit's list, so it
        /// keeps "minutes" whatever time unit a factory receives.
        /// </summary>
        public static readonly CdlVariable VarT50Duration
            = new CdlVariable(VariableType.Int, "t50duration", "flood_water_duration_above_threshold", "0.5m浸水継続時間")
            {
                Dimensions = new CdlDimensions[] { Dims.Lat, Dims.Lon },
                Units = "minutes",
                ValidMin = 0.0,
                FillValue = -1.0
            };

        /// <summary>
        /// Not in SetTimeUnit's list either, so MaxallTimeVariables and MaxallTimeTakashioVariables
        /// leave its units as "minutes".
        /// </summary>
        public static readonly CdlVariable VarT50DurationLongest
            = new CdlVariable(VariableType.Int, "t50durationLongest", "flood_water_duration_above_threshold", "0.5m浸水継続時間（最大）")
            {
                Dimensions = new CdlDimensions[] { Dims.Lat, Dims.Lon },
                Units = "minutes",
                ValidMin = 0.0,
                FillValue = -1.0
            };


        /// <summary>
        /// Short with no Offset, Factor or Units, so stored values are used as they stand. -1 marks
        /// empty cells.
        /// </summary>
        public static readonly CdlVariable VarDzone
            = new CdlVariable(VariableType.Short, "dzone", null, "区域種別")
            {
                Dimensions = new CdlDimensions[] { Dims.Lat, Dims.Lon },
                ValidMin = 0.0,
                FillValue = -1.0
            };

        /// <summary>
        /// Stored as Int rather than Short, with the same 0.01 factor, 0 minimum and -1 fill as
        /// depth.
        /// </summary>
        public static readonly CdlVariable VarHighestwl
            = new CdlVariable(VariableType.Int, "highestWL", "flood_water_thickness", "基準水位")
            {
                Dimensions = new CdlDimensions[] { Dims.Lat, Dims.Lon },
                Units = "m",
                Offset = new CdlTypedValue(VariableType.Float, 0D),
                Factor = new CdlTypedValue(VariableType.Float, 0.01),
                ValidMin = 0.0,
                FillValue = -1.0
            };

        /// <summary>
        /// No Units is set; it uses the 0.01 factor with -1 as fill.
        /// </summary>
        public static readonly CdlVariable VarFroude
            = new CdlVariable(VariableType.Short, "froude", null, "フルード数")
            {
                Dimensions = new CdlDimensions[] { Dims.Lat, Dims.Lon },
                Offset = new CdlTypedValue(VariableType.Float, 0D),
                Factor = new CdlTypedValue(VariableType.Float, 0.01),
                ValidMin = 0.0,
                FillValue = -1.0
            };

        /// <summary>
        /// MeshCodeLevel, of length 2, comes first, so each lat/lon cell holds two codes. No
        /// FillValue is set.
        /// </summary>
        public static readonly CdlVariable VarMeshCode
            = new CdlVariable(VariableType.Int, "meshcode", null, "メッシュコード")
            {
                Dimensions = new CdlDimensions[] { Dims.MeshCodeLevel, Dims.Lat, Dims.Lon },
                ValidMin = 0.0
            };


        /// <summary>
        /// Code page 932 is the Japanese Shift_JIS encoding. The field is an instance field that
        /// derived classes can use or replace.
        /// </summary>
        protected Encoding CsvEnc = Encoding.GetEncoding(932);

        /// <summary>
        /// Public and reassignable. By default each message goes to LogWriter at TRACE level.
        /// </summary>
        public Action<string> NetCdfLogger = (string log) => { LogWriter.Log.Write(LoggerLib.LogLevel.TRACE, log); };

        /// <summary>
        /// Passes the cancellation source to the base Converter.
        /// </summary>
        public NetCdfConverter(System.Threading.CancellationTokenSource cancel)
            : base(cancel)
        {
        }

        /// <summary>
        /// Returns null after recording errors when the format check fails, so callers must test
        /// for null before use.
        /// </summary>
        protected MetadataEntity GetMetadataEntity(string codeFolderPath)
        {
            // The file name is fixed, so the metadata must sit directly in codeFolderPath.
            var metadataPath = Path.Combine(codeFolderPath, "METADATA.CSV");
            var metaDataFile = GetMetadataFileInstance(metadataPath);
            // CheckFormat is run before Entity is read, so Entity is returned only for a file that
            // passed.
            var results = metaDataFile.CheckFormat();
            if (!IsOk(results))
            {
                // Records every non-Ok result in MeshReadErrors before the null return.
                SetReadError(results);
                return null;
            }
            return metaDataFile.Entity;
        }

        /// <summary>
        /// Same read, check, then return-or-null pattern as GetMetadataEntity. The file name comes
        /// from GetCaseDefFileName.
        /// </summary>
        protected CaseDefineEntity GetCaseDefineEntity(string caseFolderPath)
        {
            var path = Path.Combine(caseFolderPath, GetCaseDefFileName());
            var defineFile = GetCaseDefineFileInstance(path);
            var results = defineFile.CheckFormat();
            if (!IsOk(results))
            {
                SetReadError(results);
                return null;
            }
            return defineFile.Entity;
        }

        /// <summary>
        /// Virtual so derived converters can change how stations are read. Returns the CaseEntities
        /// list, or null after recording errors.
        /// </summary>
        protected virtual List<WlStationEntity> GetWlStationEntity(string kensakuFolderPath)
        {
            var path = Path.Combine(kensakuFolderPath, "WL_STATION.CSV");
            var wlStationFile = GetWlStationFileInstance(path);
            var results = wlStationFile.CheckFormat();
            if (!IsOk(results))
            {
                SetReadError(results);
                return null;
            }
            return wlStationFile.CaseEntities;
        }

        /// <summary>
        /// Order is lon, lat, time, meshcode_level, covering every dimension the CaseVariables set
        /// refers to.
        /// </summary>
        public static CdlDimensions[] CaseDimensions()
        {
            return new CdlDimensions[] { Dims.Lon, Dims.Lat, Dims.Time, Dims.MeshCodeLevel };
        }

        /// <summary>
        /// Has no time dimension, matching MaxallVariables, whose members span only lat, lon and
        /// meshcode_level.
        /// </summary>
        public static CdlDimensions[] MaxallDimensions()
        {
            return new CdlDimensions[] { Dims.Lon, Dims.Lat, Dims.MeshCodeLevel };
        }

        /// <summary>
        /// Returns the same three dimensions as MaxallDimensions. None of the MaxallTime variable
        /// sets uses time.
        /// </summary>
        public static CdlDimensions[] MaxallTimeDimensions()
        {
            return new CdlDimensions[] { Dims.Lon, Dims.Lat, Dims.MeshCodeLevel };
        }

        /// <summary>
        /// All seven time-unit variables are in this array, so each gets timeUnit. The returned
        /// array holds the shared static instances.
        /// </summary>
        public virtual CdlVariable[] CaseVariables(string timeUnit)
        {
            var vars = new CdlVariable[]
            {
                VarLon,
                VarLat,
                VarTime,
                VarDepth_3Dim,
                VarGlev,
                VarSpeed_3Dim,
                VarTArrival,
                VarDepthMax,
                VarSpeedMax,
                VarU,
                VarV,
                VarUMax,
                VarVMax,
                VarTMax,
                VarT50,
                VarT30,
                VarT05,
                VarT01,
                VarT50Duration,
                VarMeshCode
            };
            // Changes Units on the shared statics themselves, so the unit persists into later
            // calls that do not reset it.
            SetTimeUnit(vars, timeUnit);
            return vars;
        }

        /// <summary>
        /// Contains none of the time-unit variables, so SetTimeUnit is not called here.
        /// </summary>
        public static CdlVariable[] MaxallVariables()
        {
            return new CdlVariable[]
            {
                VarLon,
                VarLat,
                VarGlev,
                VarDepthMax,
                VarMeshCode
            };
        }

        /// <summary>
        /// Same as MaxallVariables plus highestWL and froude. No time-unit variables are included.
        /// </summary>
        public static CdlVariable[] MaxallTsunamiVariables()
        {
            return new CdlVariable[]
            {
                VarLon,
                VarLat,
                VarGlev,
                VarDepthMax,
                VarHighestwl,
                VarFroude,
                VarMeshCode
            };
        }

        /// <summary>
        /// Uses the lat/lon forms of depth and speed maxima along with dzone and the longest 0.5m
        /// duration.
        /// </summary>
        public static CdlVariable[] MaxallTimeVariables(string timeUnit)
        {
            var vars = new CdlVariable[]
            {
                VarLon,
                VarLat,
                VarDepthMax,
                VarSpeedMax,
                VarT50DurationLongest,
                VarDzone,
                VarMeshCode
            };
            SetTimeUnit(vars, timeUnit);
            return vars;
        }

        /// <summary>
        /// Same as MaxallTimeVariables without dzone.
        /// </summary>
        public static CdlVariable[] MaxallTimeTakashioVariables(string timeUnit)
        {
            var vars = new CdlVariable[]
            {
                VarLon,
                VarLat,
                VarDepthMax,
                VarSpeedMax,
                VarT50DurationLongest,
                VarMeshCode
            };
            SetTimeUnit(vars, timeUnit);
            return vars;
        }

        /// <summary>
        /// Same as MaxallTimeVariables without the longest 0.5m duration.
        /// </summary>
        public static CdlVariable[] MaxallTimeTsunamiVariables(string timeUnit)
        {
            var vars = new CdlVariable[]
            {
                VarLon,
                VarLat,
                VarDepthMax,
                VarSpeedMax,
                VarDzone,
                VarMeshCode
            };
            SetTimeUnit(vars, timeUnit);
            return vars;
        }

        /// <summary>
        /// Works through the seven fixed time variables and sets timeUnit on any variable in
        /// variables whose Name matches. Names that are absent are skipped.
        /// </summary>
        protected static void SetTimeUnit(CdlVariable[] variables, string timeUnit)
        {
            var vars = new CdlVariable[] { VarTime, VarTArrival, VarTMax, VarT50, VarT30, VarT05, VarT01 };
            for (int i = 0; i < vars.Length; i++)
            {
                var var = vars[i];
                // SingleOrDefault throws InvalidOperationException if two entries share one of
                // these names. That is why each array must list a time variable at most once.
                var targetVar = variables.SingleOrDefault(v => v.Name == var.Name);
                if (targetVar != null)
                {
                    // Writes to the instance held in the array; for the factory arrays that is the
                    // static field itself.
                    targetVar.Units = timeUnit;
                }
            }
        }

        /// <summary>
        /// メッシュフォルダを作成する
        /// </summary>
        /// <param name="paths"></param>
        protected string CreatePathDirectory(params string[] paths)
        {
            // Path.Combine joins the parts in order; an absolute later part replaces the earlier
            // ones.
            var path = Path.Combine(paths);
            // CreateDirectory also creates any missing parent folders. An existing folder is left
            // untouched.
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            // The combined path is returned whether the folder was created or already existed.
            return path;
        }

        /// <summary>
        /// 指定ファイルを削除する
        /// </summary>
        /// <param name="filePath"></param>
        protected void DeleteFile(string filePath)
        {
            // The marker is looked for in the file's own folder. For a bare file name,
            // GetDirectoryName returns an empty string, so the check looks for "exclude" relative
            // to the current directory.
            var excludeFile = Path.Combine(Path.GetDirectoryName(filePath), "exclude");
            // An "exclude" file in the folder blocks deletion of any file there.
            if (File.Exists(excludeFile)) return;

            // A missing file is not an error; the method simply returns.
            if (!File.Exists(filePath)) return;

            File.Delete(filePath);
        }

        /// <summary>
        /// 指定フォルダ配下のファイルを削除する
        /// </summary>
        /// <param name="targetFolderPath">ファイル削除対象フォルダ</param>
        protected void DeleteAllFiles(string targetFolderPath)
        {
            // The exclude marker is checked first, so a marked folder keeps all its files.
            if (File.Exists(Path.Combine(targetFolderPath, "exclude"))) return;

            if (!Directory.Exists(targetFolderPath)) return;

            // GetFiles with no search option lists only the top folder, so files in subfolders
            // stay.
            foreach (string file in System.IO.Directory.GetFiles(targetFolderPath, "*.*"))
            {
                File.Delete(file);
            }
        }

        protected void SetReadError(List<FormatCheckResult> results)
        {
            // Only non-Ok results are converted; an all-Ok list adds nothing.
            var errList = results.Where(r => r.Result != FormatCheckResult.Results.Ok)
                        .Select(r => ConvertError(r))
                        .ToList();

            // Appends to MeshReadErrors, so errors from several reads build up in the same list.
            MeshReadErrors.AddRange(errList);
        }

    }

}
