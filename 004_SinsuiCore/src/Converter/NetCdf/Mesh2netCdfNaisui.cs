/*
 * Specializes Mesh2netCdf for Naisui case data. Here a case covers a rectangular area, and a
 * station entity holds a list of observatory details rather than a single observatory.
 * GetGlobalAttributesCase adds the area's corner coordinates and the comma-joined observatory
 * fields to the base attributes. GetAbsoluteTime reads the Time of the first detail only.
 * GetMaxallTimeWl scans every detail of every station for the earliest Time and wraps it in a new
 * one-detail entity, the same shape GetAbsoluteTime reads. The handler factories and the AREA.CSV
 * file name select the Naisui file formats.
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
    /// netcdf内水
    /// </summary>
    public class Mesh2netCdfNaisui : Mesh2netCdf
    {
        #region プロパティ

        /// <summary>
        /// サブタイトル 4つ目
        /// </summary>
        protected override string SubTitleCase { get { return "想定範囲別・時別データ"; } }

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
        public Mesh2netCdfNaisui(CancellationTokenSource cancel) : base(cancel) { }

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
            // The base attributes are kept first, and the ten area and observatory attributes are
            // appended after them.
            var def = base.GetGlobalAttributesCase(meta, casedef, wl, caseName);

            var folder = this.GetFolderEntity(meta, caseName);
            // Both casts assume Naisui subtypes. Any other type leaves header or wlnaisui null,
            // and the array initializer below throws when it reads their members.
            var header = casedef.Header as CaseDefineHeaderNaisuiEntity;
            var wlnaisui = wl as WlStationNaisuiEntity;

            // LeftDownCoordinate gives the south latitude and west longitude, and
            // RightUpCoordinate gives the north latitude and east longitude. Each observatory
            // field joins one value per detail with commas, in Details order; for example, two
            // details named A and B give A,B. A null Details throws inside Select.
            CdlGlobalAttribute[] naisuis = new CdlGlobalAttribute[]
            {
                new CdlGlobalAttribute("CASE_id", caseName),
                new CdlGlobalAttribute("CASE_AREA_S_lat", header.LeftDownCoordinate.Lat),
                new CdlGlobalAttribute("CASE_AREA_W_lon", header.LeftDownCoordinate.Lon),
                new CdlGlobalAttribute("CASE_AREA_N_lat", header.RightUpCoordinate.Lat),
                new CdlGlobalAttribute("CASE_AREA_E_lon", header.RightUpCoordinate.Lon),
                new CdlGlobalAttribute("CASE_AREA_name", folder.Description),

                new CdlGlobalAttribute("CASE_waterlevelobservatory_name", string.Join(",", wlnaisui.Details.Select(d => d.ObservatoryName))),
                new CdlGlobalAttribute("CASE_waterlevelobservatory_office_code", string.Join(",", wlnaisui.Details.Select(d => d.OfficeNo))),
                new CdlGlobalAttribute("CASE_waterlevelobservatory_code", string.Join(",", wlnaisui.Details.Select(d => d.ObservatoryNo))),
                new CdlGlobalAttribute("CASE_waterlevelobservatory_river_name", string.Join(",", wlnaisui.Details.Select(d => d.TrunkName))),
            };

            // Concat appends the ten attributes after the base ones without checking for repeated
            // names.
            return def.Concat(naisuis).ToArray();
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
                var naisui = wl as WlStationNaisuiEntity;

                // 一つ目の時間を採用
                if (naisui.Details != null && naisui.Details.Any())
                {
                    // Only the first detail is examined. If it has no Time, the base start is used
                    // even when a later detail has one.
                    var firstDetail = naisui.Details.First();
                    if (firstDetail.Time.HasValue) return firstDetail.Time.Value;
                }
            }

            // Reached for a null station, for null or empty Details, or for a first detail without
            // a Time.
            return base.GetAbsoluteTime(meta, wl);
        }

        /// <summary>
        /// 時間の限界値グローバル属性（継続時間用）
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        protected override WlStationEntity GetMaxallTimeWl(List<WlStationEntity> entities)
        {
            // Running minimum over all details; it stays null until the first timed detail is
            // found.
            DateTime? time = default(DateTime?);

            // 最初の時間を取得？
            foreach (var wl in entities)
            {
                // Null stations, null Details, null details and untimed details are skipped rather
                // than failing. A non-Naisui station still throws at the Details read after the
                // cast.
                if (wl is null) continue;
                var naisui = wl as WlStationNaisuiEntity;
                if (naisui.Details is null) continue;
                foreach (var detailEntity in naisui.Details)
                {
                    if (detailEntity is null) continue;
                    if (!detailEntity.Time.HasValue) continue;
                    // The first timed detail seeds the minimum.
                    if (!time.HasValue)
                    {
                        time = detailEntity.Time;
                        continue;
                    }
                    else
                    {
                        // Only a strictly earlier Time replaces the minimum. For example, details
                        // at 10:00 and 08:00 in one station and 09:00 in another end with 08:00.
                        if (detailEntity.Time.Value.CompareTo(time.Value) < 0)
                        {
                            time = detailEntity.Time;
                        }
                        continue;
                    }
                }
            }

            // Unlike the Kozui and Takashio versions, this never returns null or one of the
            // inputs. It builds a fresh entity whose single detail carries the minimum. If this
            // entity is passed to GetAbsoluteTime, a null Time makes that method fall back to the
            // base start.
            return new WlStationNaisuiEntity()
            {
                Details = new List<WlStationNaisuiDetailEntity>()
                {
                    new WlStationNaisuiDetailEntity()
                    {
                        Time = time,
                    }
                }
            };
        }

        /// <summary>
        /// メタデータファイルハンドラを取得します。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        protected override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            // Each factory call returns a new handler for filePath in the Naisui format. The three
            // factories below follow the same pattern.
            return new CsvMetadataNaisuiFile(filePath);
        }

        /// <summary>
        /// ケースファイルハンドラを取得します。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        protected override CsvCaseDefineFile GetCaseDefineFileInstance(string filePath)
        {
            return new CsvCaseDefineNaisuiFile(filePath);
        }

        /// <summary>
        /// 水位観測所ファイルハンドラを取得します。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        protected override CsvWlStationFile GetWlStationFileInstance(string filePath)
        {
            return new CsvWlStationNaisuiFile(filePath);
        }

        /// <summary>
        /// 危険度判定ファイルハンドラを取得します。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        protected override CsvDzoneFile GetDzoneFileInstance(string filePath)
        {
            return new CsvDzoneNaisuiFile(filePath);
        }

        /// <summary>
        /// ケース定義ファイル名を取得します。
        /// </summary>
        /// <returns></returns>
        protected override string GetCaseDefFileName()
        {
            // Fixed name of the case definition CSV for Naisui data.
            return "AREA.CSV";
        }

        #endregion

    }
}
