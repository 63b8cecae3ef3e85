/*
 * Specializes Mesh2netCdf for Takashio case data. Each case is identified as a typhoon_course_id;
 * its header carries a landing coordinate, and its station entity carries tide-level observatory
 * fields and a FirstBreakpointTyphoonTime. GetGlobalAttributesCase appends course and observatory
 * attributes to the base set. GetAbsoluteTime and GetMaxallTimeWl take the start time from
 * FirstBreakpointTyphoonTime, and the latter chooses the station with the earliest value. Besides
 * the handler factories and the TYPHOON_COURSE.CSV file name, it replaces the max_all time
 * variables with a Takashio-specific set. It also overrides WriteDataMaxallDzone to write nothing
 * and return 0.
 */
using NcLib;
using NetCdfLib;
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
    /// netcdf高潮
    /// </summary>
    public class Mesh2netCdfTakashio : Mesh2netCdf
    {
        #region プロパティ

        /// <summary>
        /// サブタイトル 4つ目
        /// </summary>
        protected override string SubTitleCase { get { return "台風コース別・時別データ"; } }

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
        public Mesh2netCdfTakashio(CancellationTokenSource cancel) : base(cancel) { }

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
            // The base attributes come first, and seven more follow.
            var def = base.GetGlobalAttributesCase(meta, casedef, wl, caseName);

            var folder = this.GetFolderEntity(meta, caseName);
            // Both casts expect Takashio subtypes; another type leaves header or wlkozui null, and
            // the initializer below throws. Here wlkozui holds the Takashio station.
            var header = casedef.Header as CaseDefineHeaderTakashioEntity;
            var wlkozui = wl as WlStationTakashioEntity;

            // Several keys keep the breakpoint_ prefix used by Mesh2netCdfKozui but hold the
            // landing coordinate and the tide-level observatory values. Unlike the Kozui set, this
            // set has no river name attribute.
            CdlGlobalAttribute[] kozuis = new CdlGlobalAttribute[]
            {
                new CdlGlobalAttribute("typhoon_course_id", caseName),
                new CdlGlobalAttribute("breakpoint_position_center_lat", header.LandingCoordinate.Lat),
                new CdlGlobalAttribute("breakpoint_position_center_lon", header.LandingCoordinate.Lon),
                new CdlGlobalAttribute("typhoon_course_name", folder.Description),
                new CdlGlobalAttribute("breakpoint_waterlevelobservatory_name", wlkozui.TideLevelObservatoryName),
                new CdlGlobalAttribute("breakpoint_waterlevelobservatory_office_code", wlkozui.TideLevelOfficeNo),
                new CdlGlobalAttribute("breakpoint_waterlevelobservatory_code", wlkozui.TideLevelObservatoryNo),
            };

            // The result holds the base attributes plus seven, with no de-duplication of names.
            return def.Concat(kozuis).ToArray();
        }

        /// <summary>
        /// 時間の開始を取得します。（継続時間用）
        /// </summary>
        /// <param name="wl"></param>
        /// <returns></returns>
        protected override DateTime GetAbsoluteTime(MetadataEntity meta, WlStationEntity wl)
        {
            // Without a station, the base start time is used.
            if (wl != null)
            {
                var takashio = wl as WlStationTakashioEntity;
                // FirstBreakpointTyphoonTime is used as the start when it is set. Otherwise
                // control falls through to the base, and a non-Takashio station throws here
                // because as returns null.
                if (takashio.FirstBreakpointTyphoonTime.HasValue) return takashio.FirstBreakpointTyphoonTime.Value;
            }

            // Reached when wl is null or when FirstBreakpointTyphoonTime has no value.
            return base.GetAbsoluteTime(meta, wl);
        }

        /// <summary>
        /// 時間の限界値グローバル属性（継続時間用）
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        protected override WlStationEntity GetMaxallTimeWl(List<WlStationEntity> entities)
        {
            // This stays null, and null is returned, when the list is empty or no station has
            // FirstBreakpointTyphoonTime. The Where lambda reads that property directly, so a null
            // or non-Takashio element throws.
            WlStationTakashioEntity firstEntity = null;

            // 最初の時間を取得？
            foreach (var entity in entities.Select(e => e as WlStationTakashioEntity).Where(e => e.FirstBreakpointTyphoonTime.HasValue).ToList())
            {
                // The first station with a time seeds the minimum.
                if (firstEntity is null)
                {
                    firstEntity = entity;
                }
                else
                {
                    // The strict comparison keeps the first of equal earliest times. For example,
                    // 12:00, 06:00 and 06:00 select the second element.
                    if (entity.FirstBreakpointTyphoonTime.Value.CompareTo(firstEntity.FirstBreakpointTyphoonTime.Value) < 0)
                    {
                        firstEntity = entity;
                    }
                }
            }

            // Returns the chosen input instance itself.
            return firstEntity;
        }

        /// <summary>
        /// メタデータファイルハンドラを取得します。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        protected override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            // Each factory call returns a new handler for filePath in the Takashio format. The
            // three factories below follow the same pattern.
            return new CsvMetadataTakashioFile(filePath);
        }

        /// <summary>
        /// ケースファイルハンドラを取得します。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        protected override CsvCaseDefineFile GetCaseDefineFileInstance(string filePath)
        {
            return new CsvCaseDefineTakashioFile(filePath);
        }

        /// <summary>
        /// 水位観測所ファイルハンドラを取得します。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        protected override CsvWlStationFile GetWlStationFileInstance(string filePath)
        {
            return new CsvWlStationTakashioFile(filePath);
        }

        /// <summary>
        /// 危険度判定ファイルハンドラを取得します。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        protected override CsvDzoneFile GetDzoneFileInstance(string filePath)
        {
            return new CsvDzoneTakashioFile(filePath);
        }

        /// <summary>
        /// ケース定義ファイル名を取得します。
        /// </summary>
        /// <returns></returns>
        protected override string GetCaseDefFileName()
        {
            // Fixed name of the case definition CSV for Takashio data.
            return "TYPHOON_COURSE.CSV";
        }

        /// <summary>
        /// 時間の限界値の変数を取得します。
        /// </summary>
        /// <param name="timeUnit"></param>
        /// <returns></returns>
        protected override CdlVariable[] GetMaxallTimeVariables(string timeUnit)
        {
            // The max_all time variables come from NetCdfConverter.MaxallTimeTakashioVariables
            // instead of the base definition, with timeUnit passed through unchanged.
            return NetCdfConverter.MaxallTimeTakashioVariables(timeUnit);
        }

        /// <summary>
        /// max_allの危険区域データを書き込みます。
        /// </summary>
        /// <param name="netcdf"></param>
        /// <param name="codeFolderPath"></param>
        /// <returns></returns>
        protected override int WriteDataMaxallDzone(NcConverter netcdf, string codeFolderPath, NcData nc)
        {
            // ないので無視
            return 0;
        }
        #endregion

    }
}
