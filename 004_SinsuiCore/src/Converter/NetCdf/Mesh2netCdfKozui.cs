/*
 * Specializes Mesh2netCdf for Kozui case data. It fixes the three subtitle strings, the CSV
 * handler classes for the metadata, case definition, water-level station and Dzone files, and the
 * case definition file name BREAK_POINT.CSV. GetGlobalAttributesCase extends the base case
 * attributes with a breakpoint position and the fields of one observatory, read from a
 * CaseDefineHeaderKozuiEntity and a WlStationKozuiEntity. GetAbsoluteTime and GetMaxallTimeWl both
 * work from the station's nullable Time: the first reads it from one station, and the second picks
 * the station whose Time is earliest. The overrides that cast their arguments expect the Kozui
 * subtypes of the entities they receive.
 */
using NetCdfLib.Entity;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Enums;
using SinsuiCore.BuisinessLogic.Files;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SinsuiCore.Converter.NetCdf
{
    /// <summary>
    /// netcdf洪水
    /// </summary>
    public class Mesh2netCdfKozui : Mesh2netCdf
    {
        #region プロパティ

        /// <summary>
        /// サブタイトル 4つ目
        /// </summary>
        protected override string SubTitleCase { get { return "破堤点別・時別データ"; } }

        /// <summary>
        /// サブタイトル 1つ目
        /// </summary>
        protected override string SubTitleMaxAll { get { return "浸水深（最大包絡）"; } }

        /// <summary>
        /// サブタイトル 2つ目
        /// </summary>
        protected override string SubTitleMaxAllTime { get { return "浸水深（最大包絡）、浸水継続時間（最大包絡）、危険区域データ"; } }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Mesh2netCdfKozui(CancellationTokenSource cancel) : base(cancel) { }

        #endregion

        #region メソッド

        /// <summary>
        /// netcdfのGlobal属性（ケースファイル）を取得します。
        /// </summary>
        /// <param name="meta"></param>
        /// <param name="casedef"></param>
        /// <param name="wl"></param>
        /// <param name="caseName"></param>
        /// <returns></returns>
        protected override CdlGlobalAttribute[] GetGlobalAttributesCase(MetadataEntity meta, CaseDefineEntity casedef, WlStationEntity wl, string caseName)
        {
            // The base attributes come first, and the eight breakpoint attributes built below are
            // appended after them.
            var def = base.GetGlobalAttributesCase(meta, casedef, wl, caseName);

            // The folder entity for this case supplies the Description written as
            // breakpoint_position_name.
            var folder = this.GetFolderEntity(meta, caseName);
            // Callers must pass Kozui subtypes. With any other header or station type, as yields
            // null, and reading Coordinate or ObservatoryName in the array below throws
            // NullReferenceException.
            var header = casedef.Header as CaseDefineHeaderKozuiEntity;
            var wlkozui = wl as WlStationKozuiEntity;

            CdlGlobalAttribute[] kozuis = new CdlGlobalAttribute[]
            {
                new CdlGlobalAttribute("breakpoint_id", caseName),
                new CdlGlobalAttribute("breakpoint_position_center_lat", header.Coordinate.Lat),
                new CdlGlobalAttribute("breakpoint_position_center_lon", header.Coordinate.Lon),
                new CdlGlobalAttribute("breakpoint_position_name", folder.Description),
                new CdlGlobalAttribute("breakpoint_waterlevelobservatory_name", wlkozui.ObservatoryName),
                new CdlGlobalAttribute("breakpoint_waterlevelobservatory_office_code", wlkozui.OfficeNo),
                new CdlGlobalAttribute("breakpoint_waterlevelobservatory_code", wlkozui.ObservatoryNo),
                new CdlGlobalAttribute("breakpoint_waterlevelobservatory_river_name", wlkozui.RiverName),
            };

            // Concat keeps every element of both arrays, so the result has the base count plus
            // eight entries, and no check is made for repeated attribute names.
            return def.Concat(kozuis).ToArray();
        }

        /// <summary>
        /// 時間の開始を取得します。（継続時間用）
        /// </summary>
        /// <param name="wl"></param>
        /// <returns></returns>
        protected override DateTime GetAbsoluteTime(MetadataEntity meta, WlStationEntity wl)
        {
            // A null station has no observed start, so the base start time is used.
            if (wl != null)
            {
                // A station Time, when present, replaces the base start. A non-Kozui station makes
                // as return null, and reading Time then throws.
                var kozui = wl as WlStationKozuiEntity;
                if (kozui.Time.HasValue) return kozui.Time.Value;
            }

            // Reached when wl is null or when its Time has no value.
            return base.GetAbsoluteTime(meta, wl);
        }

        /// <summary>
        /// 時間の限界値グローバル属性（継続時間用）
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        protected override WlStationEntity GetMaxallTimeWl(List<WlStationEntity> entities)
        {
            // This stays null, and null is returned, when the list is empty or no station has a
            // Time. The Where lambda reads e.Time directly, so a null or non-Kozui element throws.
            WlStationKozuiEntity firstEntity = null;

            // 最初の時間を取得？
            foreach (var entity in entities.Select(e => e as WlStationKozuiEntity).Where(e => e.Time.HasValue).ToList())
            {
                if (firstEntity is null)
                {
                    firstEntity = entity;
                }
                else
                {
                    // Strict less-than keeps the earlier-listed station on ties. For Times 10:00,
                    // 09:00 and 09:00, the second entry is returned.
                    if (entity.Time.Value.CompareTo(firstEntity.Time.Value) < 0)
                    {
                        firstEntity = entity;
                    }
                }
            }

            // Returns the selected input instance itself, not a new entity.
            return firstEntity;
        }

        /// <summary>
        /// メタデータファイルハンドラを取得します。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        protected override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            // Each factory call returns a new handler bound to filePath. The three factories below
            // follow the same pattern for their Kozui file types.
            return new CsvMetadataKozuiFile(filePath);
        }

        /// <summary>
        /// ケースファイルハンドラを取得します。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        protected override CsvCaseDefineFile GetCaseDefineFileInstance(string filePath)
        {
            return new CsvCaseDefineBreakpointFile(filePath);
        }

        /// <summary>
        /// 水位観測所ファイルハンドラを取得します。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        protected override CsvWlStationFile GetWlStationFileInstance(string filePath)
        {
            return new CsvWlStationKozuiFile(filePath);
        }

        /// <summary>
        /// 危険度判定ファイルハンドラを取得します。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        protected override CsvDzoneFile GetDzoneFileInstance(string filePath)
        {
            return new CsvDzoneKozuiFile(filePath);
        }

        /// <summary>
        /// ケース定義ファイル名を取得します。
        /// </summary>
        /// <returns></returns>
        protected override string GetCaseDefFileName()
        {
            // Fixed case definition file name for this variant; the other variants return AREA.CSV
            // and TYPHOON_COURSE.CSV.
            return "BREAK_POINT.CSV";
        }
        #endregion

    }
}
