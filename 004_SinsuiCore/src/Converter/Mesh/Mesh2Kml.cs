/*
 * Turns mesh CSV files into KML output in two ways. In vector KML, meshes are grouped into one
 * placemark per colour-palette rank and written through KmlWriter. In image KML, meshes are
 * painted into a PNG whose bounding box is referenced from a small KML file. Each public entry
 * point handles one input layout (case breakpoint folders, Time, the maximum envelope, Dzone,
 * Highestwl): it loads colour ranges with ReadColor, checks the CSV format, and returns -1 at the
 * first failing step, copying non-Ok format results into MeshReadErrors. The vector paths share
 * CreateMeshKml and Mesh2Placemark, and every KML file written is appended to OutputFiles while
 * NotifyProgress reports progress and ConfirmCancel is called between larger steps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using KmlLib;
using KmlLib.Node;
using KmlLib.Writer;
using MeshLib;
using MeshLib.Entity;
using MeshLib.Exceptions;
using Flood_Lib;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Config;
using SinsuiCore.Exceptions;
using SinsuiCore.Utility;
using Polygon = KmlLib.Node.Polygon;
using RGBAColor = Common.RGBAColor;
using static SinsuiCore.Utility.FileSplitInfo;

namespace SinsuiCore.Converter.Mesh
{
    /// <summary>
    /// Declares no fields; the token source goes to the KmlConverter base. OutputFiles is appended
    /// to by every conversion, so one instance gathers the output paths of all calls made on it.
    /// </summary>
    public class Mesh2Kml : KmlConverter
    {
        public Mesh2Kml(CancellationTokenSource cancel) : base(cancel)
        {
        }

        /// <summary>
        /// データプロパティ取得
        /// </summary>
        /// <param name="depthPath"></param>
        /// <param name="speedPath"></param>
        /// <returns></returns>
        protected List<DataProperty> GetDataProperty(string depthPath, string speedPath)
        {
            // Index 0 is depth and index 1 is speed. The conversions in this class rank meshes
            // through ValueSelector2 (FloodDepth, FlowSpeed) rather than ValueSelector.
            List<DataProperty> prop = new List<DataProperty>
            {
                new DataProperty
                {
                    Attr = GetAttr(ConvertMode.Depth),
                    Unit = GetUnit(ConvertMode.Depth),
                    DataName = GetDataName(ConvertMode.Depth),
                    ValueSelector = mesh => { return mesh.Depth; },
                    ValueSelector2 = mesh => { return mesh.FloodDepth; },
                    ColReader = ReadColor(depthPath)
                },
                new DataProperty
                {
                    Attr = GetAttr(ConvertMode.Speed),
                    Unit = GetUnit(ConvertMode.Speed),
                    DataName = GetDataName(ConvertMode.Speed),
                    ValueSelector = mesh => { return mesh.Speed; },
                    ValueSelector2 = mesh => { return mesh.FlowSpeed; },
                    ColReader = ReadColor(speedPath)
                },
            };
            // Copies each property's unit onto its colour reader; entries whose reader is null are
            // skipped here.
            prop.ForEach(p =>
            {
                if (p.ColReader != null) p.ColReader.Unit = p.Unit;
            });
            return prop;
        }

        /// <summary>
        /// ケース修了ファイルKML変換
        /// </summary>
        /// <param name="breakpointFolderPath">変換するブレイクポイントフォルダパス</param>
        /// <param name="speedcolorfile">流速カラーファイル名</param>
        /// <param name="depthcolorfile">水深カラーファイル名</param>
        /// <param name="fileIdentifier">kml内で識別する名称</param>
        /// <returns>終了コード(0:正常終了)</returns>
        public int ConvertKmlCase(string breakpointFolderPath, string speedcolorfile, string depthcolorfile,
            string fileIdentifier)
        {
            // Progress goes 0, then 5 once colours load, then 10 after the case definition check,
            // and the remaining 90 points are spread over the CSV files read.
            NotifyProgress(breakpointFolderPath, 0);

            List<DataProperty> propList = GetDataProperty(depthcolorfile, speedcolorfile);
            // Both the depth and the speed colour files must load; one failure aborts before any
            // CSV is read or any KML is written.
            if (propList.Any(p => p.ColReader == null)) return -1;
            NotifyProgress(breakpointFolderPath, 5);

            string bpName = Path.GetFileName(breakpointFolderPath);
            // Output goes into a KML folder inside the breakpoint folder itself, named from the
            // breakpoint folder name.
            string outputFolderPath = Path.Combine(breakpointFolderPath, GetKmlFolderName(bpName));

            string caseDefPath = Path.Combine(breakpointFolderPath, GetCaseDefFileName());
            CsvCaseDefineFile caseDefFile = GetCaseDefineFileInstance(caseDefPath);
            List<FormatCheckResult> formats = caseDefFile.CheckFormat();
            // On a bad case definition only the non-Ok results are converted and recorded, and no
            // KML is written.
            if (!IsOk(formats))
            {
                MeshReadErrors.AddRange(formats
                    .Where(c => c.Result != FormatCheckResult.ResultEnum.Ok)
                    .Select(c => ConvertError(c)));
                return -1;
            }
            ConfirmCancel();
            NotifyProgress(breakpointFolderPath, 10);
            // Each property writes one max-case file and visits every non-max case once, so with
            // exactly one max case the visits per property equal the case count. For example, 2
            // properties and 5 cases give 10 steps sharing the 90 points after 10.
            int count = propList.Count * caseDefFile.Entity.Cases.Count;
            double cnt = 0;
            double step = CalcStep(count, 90);

            foreach (DataProperty prop in propList)
            {
                ConfirmCancel();
                // Single throws InvalidOperationException unless exactly one case has IsMax set,
                // so the definition must mark one and only one maximum case.
                CaseEntity @case = caseDefFile.Entity.Cases.Single(c => c.IsMax);
                string csvPath = Path.Combine(breakpointFolderPath, GetCsvFolderName(bpName), @case.FileName);
                // The max-case file name is the CSV name without extension, an underscore, then
                // the property's Attr.
                string kmlFileName = string.Format("{0}_{1}", Path.GetFileNameWithoutExtension(@case.FileName),
                    prop.Attr);
                string kmlPath = Path.Combine(outputFolderPath, kmlFileName);
                NotifyProgress(prop.Attr + " - " + csvPath, (int)(10 + cnt));
                cnt += step;
                List<DepthMeshEntity> mesh = GetDepthMeshs(csvPath);
                // A CSV that fails its format check stops the whole conversion with -1; files
                // written for earlier properties stay in OutputFiles.
                if (mesh == null) return -1;
                using (KmlWriter writer = new KmlWriter(kmlPath))
                {
                    string title = GetKmlTitle(fileIdentifier, prop.DataName, @case.Name);
                    writer.Create(title, GetStyles(prop));
                    // Begin and end are the same instant here, and the max case gets a TimeSpan
                    // only when its Time is above 0, because Mesh2Placemark sets no span
                    // otherwise.
                    List<Placemark> placemarks = Mesh2Placemark(mesh, prop, @case.Time, @case.Time, @case.Name, prop.ValueSelector2);
                    writer.WritePlacemarks(placemarks);
                }
                OutputFiles.Add(kmlPath);

                ConfirmCancel();
                // The time-series file holds every non-max case in definition order and is named
                // after the breakpoint, not after a CSV.
                List<CaseEntity> caseList = caseDefFile.Entity.Cases.Where(c => !c.IsMax).ToList();
                string kmlTlmPath = Path.Combine(outputFolderPath, string.Format("{0}_{1}", bpName, prop.Attr));
                using (KmlWriter writer = new KmlWriter(kmlTlmPath))
                {
                    string title = GetKmlTitle(fileIdentifier, prop.DataName, "時系列");
                    writer.Create(title, GetStyles(prop));
                    // diff keeps the gap to the previous case so the last case, which has no
                    // successor, gets the same length. For times 10, 20, 35, case 10 ends at 20
                    // (diff 10) and case 20 ends at 35 (diff 15). Case 35 then ends at 35 + 15 =
                    // 50. A lone case ends at its own time.
                    int diff = 0;
                    for (int i = 0; i < caseList.Count; ++i)
                    {
                        ConfirmCancel();
                        CaseEntity cs = caseList[i];
                        string csv = Path.Combine(breakpointFolderPath, GetCsvFolderName(bpName), cs.FileName);
                        NotifyProgress(prop.Attr + " - " + csv, (int)(10 + cnt));
                        cnt += step;
                        List<DepthMeshEntity> dpdMesh = GetDepthMeshs(csv);
                        // Returning here still disposes the open writer through using, but the
                        // partly written time-series file is not added to OutputFiles.
                        if (dpdMesh == null) return -1;
                        int end = cs.Time + diff;
                        if (i < caseList.Count - 1)
                        {
                            end = caseList[i + 1].Time;
                            diff = end-cs.Time;
                        }
                        List<Placemark> placemarks = Mesh2Placemark(dpdMesh, prop, cs.Time, end, cs.Name, prop.ValueSelector2);
                        writer.WritePlacemarks(placemarks);
                    }
                }
                OutputFiles.Add(kmlTlmPath);
            }

            NotifyProgress(null, 100);
            return 0;
        }

        /// <summary>
        /// メッシュCSVファイルのDepthMeshEntityを取得
        /// </summary>
        /// <param name="csvFilePath"></param>
        /// <returns></returns>
        protected List<DepthMeshEntity> GetDepthMeshs(string csvFilePath)
        {
            // Returns null, not an empty list, when the format check fails, after recording the
            // failing results; every caller treats null as a reason to return -1.
            CsvCaseDepthFile mesure = new CsvCaseDepthFile(csvFilePath);
            List<FormatCheckResult> formats = mesure.CheckFormat();
            if (!IsOk(formats))
            {
                MeshReadErrors.AddRange(
                    formats.Where(c => c.Result != FormatCheckResult.ResultEnum.Ok)
                        .Select(c => ConvertError(c)));
                return null;
            }
            return mesure.MeshEntities;
        }

        /// <summary>
        /// 時間KML変換
        /// </summary>
        /// <param name="timeFolder"></param>
        /// <param name="timecolorfile"></param>
        /// <param name="fileIdentifier"></param>
        /// <returns></returns>
        public int ConvertKmlTime(string timeFolder, string timecolorfile, string fileIdentifier, FileSplit outputMode)
        {
            // Progress goes 0, then 20 after the station file check, and the remaining 80 points
            // are shared among the station's cases.
            NotifyProgress(timeFolder, 0);

            ConvertMode mode = ConvertMode.Time;
            DataProperty prop = new DataProperty
            {
                Attr = GetAttr(mode),
                Unit = GetUnit(mode),
                DataName = GetDataName(mode),
                ColReader = ReadColor(timecolorfile)
            };
            // The unit is copied before the null test; a null reader returns -1 before the station
            // file is opened.
            if (prop.ColReader != null) prop.ColReader.Unit = prop.Unit;
            if (prop.ColReader == null) return -1;

            // The case list comes from a fixed file name inside timeFolder; each entry names one
            // per-case CSV.
            string timeStationPath = Path.Combine(timeFolder, "WL_STATION.CSV");
            CsvWlStationFile wlMesure = GetWlStationFileInstance(timeStationPath);
            List<FormatCheckResult> formats1 = wlMesure.CheckFormat();
            if (!IsOk(formats1))
            {
                MeshReadErrors.AddRange(formats1
                    .Where(c => c.Result != FormatCheckResult.ResultEnum.Ok)
                    .Select(c => ConvertError(c)));
                return -1;
            }
            ConfirmCancel();
            NotifyProgress(timeFolder, 20);
            var step = CalcStep(wlMesure.CaseEntities.Count, 80);
            double cnt = 0;
            string timeFolderPath = Path.Combine(timeFolder, GetCsvFolderName(FolderIdTime));
            foreach (WlStationEntity caseEntity in wlMesure.CaseEntities)
            {
                // Each case's CSV is '<CaseNo>_<FolderIdTime>.csv' under the time CSV folder. One
                // that fails CheckFormat stops the loop with -1, leaving KML already written for
                // earlier cases in place.
                string csvFile = string.Format("{0}_{1}.csv", caseEntity.CaseNo, FolderIdTime);
                string csvPath = Path.Combine(timeFolderPath, csvFile);
                ConfirmCancel();
                NotifyProgress(csvPath, (int) (20 + cnt));
                cnt += step;
                CsvCaseTimeFile mesure = new CsvCaseTimeFile(csvPath);
                List<FormatCheckResult> formats2 = mesure.CheckFormat();
                if (!IsOk(formats2))
                {
                    MeshReadErrors.AddRange(formats2
                        .Where(c => c.Result != FormatCheckResult.ResultEnum.Ok)
                        .Select(c => ConvertError(c)));
                    return -1;
                }
                // The representative mesh code for this case goes through CreateMeshKml to
                // GetOutputMeshList together with outputMode.
                string deshMeshcode = GlobalValue.GetRepresentMeshcode(GlobalValue.CsvTypes.Time, caseEntity.CaseNo);
                // Copies DrainContinueTime05 into Value on every mesh; the ranking below reads the
                // same field through valueSelector.
                mesure.MeshEntities.ForEach(m => { m.Value = m.DrainContinueTime05; });
                Func<TimeMeshEntity, double> valueSelector = m => m.DrainContinueTime05;
                // Passing -1 for both times gives placemarks without a TimeSpan. The progress
                // value passed is the one after this case's step.
                CreateMeshKml(timeFolder, "", fileIdentifier, caseEntity.CaseNo, FolderIdTime, csvFile, prop, -1, -1,
                    mesure.MeshEntities, valueSelector, outputMode, deshMeshcode, (int) (20 + cnt));
            }

            NotifyProgress(null, 100);
            return 0;
        }

        /// <summary>
        /// 最大包絡データKML変換
        /// </summary>
        /// <param name="rootFolder"></param>
        /// <param name="speedcolorfile"></param>
        /// <param name="depthcolorfile"></param>
        /// <param name="timecolorfile"></param>
        /// <param name="fileIdentifier"></param>
        /// <param name="outputMode"></param>
        /// <returns></returns>
        public int ConvertKmlMaxAll(string rootFolder, string speedcolorfile, string depthcolorfile, string timecolorfile,
            string fileIdentifier, FileSplitInfo.FileSplit outputMode)
        {
            // ret becomes -1 if either half fails, but the time half still runs after a
            // depth/speed failure, so each half's output is produced independently.
            int ret = 0;
            string csvFolder = GetCsvFolderName(FolderIdMaxall);
            NotifyProgress(rootFolder, 0);

            // The depth and speed half reports progress 25 for every file it writes, and the time
            // half reports 75.
            if (ConvertKmlMaxAll(rootFolder, csvFolder, FolderIdMaxall, speedcolorfile, depthcolorfile,
                    fileIdentifier, outputMode, 25) != 0)
            {
                ret = -1;
            }

            ConfirmCancel();
            NotifyProgress(rootFolder, 50);

            if (ConvertKmlMaxAllTime(rootFolder, csvFolder, FolderIdMaxall, timecolorfile,
                    fileIdentifier, outputMode, 75) != 0)
            {
                ret = -1;
            }

            NotifyProgress(null, 100);
            return ret;
        }

        /// <summary>
        /// ゾーン区分KML変換
        /// </summary>
        /// <param name="rootFolder"></param>
        /// <param name="colorFile"></param>
        /// <param name="fileIdentifier"></param>
        /// <param name="outputMode"></param>
        /// <returns></returns>
        public int ConvertKmlDzone(string rootFolder, string colorFile, string fileIdentifier, FileSplit outputMode)
        {
            NotifyProgress(rootFolder, 0);

            ConvertMode ConvertModeDzone = ConvertMode.Dzone;
            DataProperty prop = new DataProperty
            {
                Attr = GetAttr(ConvertModeDzone),
                DataName = GetDataName(ConvertModeDzone),
                ColReader = ReadColor(colorFile)
            };
            // Only a null colour reader aborts here; this mode sets no unit.
            if (prop.ColReader == null) return -1;

            string csvFolder = GetCsvFolderName(FolderIdDzone);
            // The single input is '<FolderIdDzone>.csv' inside the Dzone CSV folder under
            // rootFolder.
            string csvPath = Path.Combine(rootFolder, csvFolder, string.Format("{0}.csv", FolderIdDzone));
            NotifyProgress(csvPath, 10);
            CsvDzoneFile mesure = GetDzoneFileInstance(csvPath);
            List<FormatCheckResult> formats = mesure.CheckFormat();
            if (!IsOk(formats))
            {
                MeshReadErrors.AddRange(formats
                    .Where(c => c.Result != FormatCheckResult.ResultEnum.Ok)
                    .Select(c => ConvertError(c)));
                return -1;
            }
            ConfirmCancel();
            double cnt = 0;
            // Rank keeps each colour's position in the full list before filtering, so it still
            // matches what getRank returns. Only entries with a Description become styles and
            // placemarks; if entries 0 and 2 have descriptions, colList holds ranks 0 and 2.
            var colList = prop.ColReader.GetColorList()
                .Select((c, i) => new {Rank = i, Col = c})
                .Where(c => !string.IsNullOrEmpty(c.Col.Description)).ToList();

            string description = string.Format("{0}({1})", fileIdentifier, prop.DataName);
            string kmlFolder = Path.Combine(rootFolder, GetKmlFolderName(FolderIdDzone));

            List<DzoneMeshEntity> meshs = mesure.MeshEntities;
            // Value and Rank are stored on each mesh so the per-colour filter below compares
            // against the rank of the zone type.
            meshs.ForEach(m =>
            {
                m.Value = m.ZoneType;
                m.Rank = prop.ColReader.getRank(m.Value);
            });
            // Each dictionary entry becomes one KML file whose name is built from FolderIdDzone
            // and the group key.
            Dictionary<string, List<DzoneMeshEntity>> group = meshs.GetOutputMeshList(outputMode, GlobalValue.GetRepresentMeshcode(GlobalValue.CsvTypes.Dzone));
            foreach (KeyValuePair<string, List<DzoneMeshEntity>> dictionary in group)
            {
                string fileName = MakeFileName(FolderIdDzone, dictionary.Key);
                string kmlPath = Path.Combine(kmlFolder, fileName);
                using (KmlWriter writer = new KmlWriter(kmlPath))
                {
                    // cnt is a double, so the division is fractional. With 4 groups, progress
                    // reads 20, 40, 60 and 80 before each file.
                    NotifyProgress(csvPath,
                        (int) (20 + cnt++ / group.Count * 80));
                    writer.Create(description, colList.Select(c => GetDzoneStyle(c.Col)).ToList());
                    List<Placemark> placemarks = new List<Placemark>();

                    // A placemark is added for every described colour, whether or not any mesh in
                    // this group has its rank.
                    foreach (var c in colList)
                    {
                        Placemark placemark = new Placemark
                        {
                            Name = c.Col.Description,
                            StyleUrl = c.Col.Description,
                        };
                        var polygons = dictionary.Value.Where(m => m.Rank == c.Rank)
                            .ToList()
                            .GetPolygons(null, cancelCallback: CancelSource);
                        placemark.Polygons = polygons.Select(
                            p => MeshPolygon2KmlPolygon(p)).ToList();
                        placemarks.Add(placemark);
                    }
                    writer.WritePlacemarks(placemarks);
                }
                OutputFiles.Add(kmlPath);
            }

            NotifyProgress(null, 100);
            return 0;
        }

        /// <summary>
        /// 基準水位データKML変換
        /// </summary>
        /// <param name="rootFolder"></param>
        /// <param name="colorFile"></param>
        /// <param name="fileIdentifier"></param>
        /// <param name="outputMode"></param>
        /// <returns></returns>
        public int ConvertKmlHighestwl(string rootFolder, string colorFile, string fileIdentifier, FileSplitInfo.FileSplit outputMode)
        {
            // The unit is not copied onto the reader here as in the other modes. A null reader is
            // rejected before use.
            DataProperty prop = new DataProperty
            {
                Attr = GetAttr(ConvertMode.Highestwl),
                Unit = GetUnit(ConvertMode.Highestwl),
                DataName = GetDataName(ConvertMode.Highestwl),
                ColReader = ReadColor(colorFile)
            };
            if (prop.ColReader == null) return -1;

            string csvFolder = Path.Combine(rootFolder, "HIGHESTWL_CSV");
            // The input is expected as HIGHESTWL.CSV inside a HIGHESTWL_CSV folder.
            string csvPath = Path.Combine(rootFolder, csvFolder, "HIGHESTWL.CSV");
            CsvHighestWlFile mesure = new CsvHighestWlFile(csvPath);
            List<FormatCheckResult> formats = mesure.CheckFormat();
            if (!IsOk(formats))
            {
                MeshReadErrors.AddRange(formats
                    .Where(c => c.Result != FormatCheckResult.ResultEnum.Ok)
                    .Select(c => ConvertError(c)));
                return -1;
            }
            var meshs = mesure.MeshEntities;

            string reshMeshcode = GlobalValue.GetRepresentMeshcode(GlobalValue.CsvTypes.Highestwl);

            // The whole file goes through CreateMeshKml with the sub-title 基準水位, no TimeSpan and a
            // fixed progress value of 50. FolderIdHighestwl names both the output files and the
            // KML folder.
            CreateMeshKml(rootFolder, "基準水位", fileIdentifier, FolderIdHighestwl, FolderIdHighestwl,
                Path.GetFileName(csvPath), prop, -1, -1, meshs, GetHighestwlValue, outputMode, reshMeshcode, 50);

            return 0;
        }

        /// <summary>
        /// Used as a method-group selector, so CreateMeshKml ranks each mesh by HighestWl.
        /// </summary>
        private double GetHighestwlValue(HighestWlEntity entity)
        {
            return entity.HighestWl;
        }

        /// <summary>
        /// 最大包絡データKML変換(下請け)
        /// </summary>
        /// <param name="rootFolder"></param>
        /// <param name="csvFolder"></param>
        /// <param name="folderId"></param>
        /// <param name="speedcolorfile"></param>
        /// <param name="depthcolorfile"></param>
        /// <param name="fileIdentifier"></param>
        /// <param name="outputMode"></param>
        /// <param name="prog"></param>
        /// <returns></returns>
        protected int ConvertKmlMaxAll(string rootFolder, string csvFolder,
            string folderId, string speedcolorfile, string depthcolorfile, string fileIdentifier,
            FileSplitInfo.FileSplit outputMode, int prog)
        {
            // Both colour files must load before the CSV is read; no partial run with one property
            // happens.
            List<DataProperty> propList = GetDataProperty(depthcolorfile, speedcolorfile);
            if (propList.Any(p => p.ColReader == null))
            {
                return -1;
            }
            // The input is '<folderId>.csv' inside csvFolder under rootFolder.
            string maxAllPath = Path.Combine(rootFolder, csvFolder, string.Format("{0}.csv", folderId));
            CsvMaxAllFile maxAll = new CsvMaxAllFile(maxAllPath);
            // ファイル形式チェック
            List<FormatCheckResult> formats = maxAll.CheckFormat();
            if (!IsOk(formats))
            {
                MeshReadErrors.AddRange(formats
                    .Where(c => c.Result != FormatCheckResult.ResultEnum.Ok)
                    .Select(c => ConvertError(c)));
                return -1;
            }

            string reshMeshcode = GlobalValue.GetRepresentMeshcode(GlobalValue.CsvTypes.Maxall);
            // Depth and speed are written from the same parsed mesh list. Each pass ranks by its
            // property's ValueSelector2 and writes its own set of files, told apart by the
            // upper-cased Attr in their names.
            foreach (DataProperty prop in propList)
            {
                CreateMeshKml(rootFolder, MaxAllName, fileIdentifier, folderId, folderId,
                    Path.GetFileName(maxAllPath), prop, -1, -1,
                    maxAll.MeshEntities, prop.ValueSelector2, outputMode, reshMeshcode, prog);
            }

            return 0;
        }

        /// <summary>
        /// 最大包絡データKML変換(時間)
        /// </summary>
        /// <param name="rootFolder"></param>
        /// <param name="csvFolder"></param>
        /// <param name="folderId"></param>
        /// <param name="timecolorfile"></param>
        /// <param name="fileIdentifier"></param>
        /// <param name="outputMode"></param>
        /// <param name="prog"></param>
        /// <returns></returns>
        protected int ConvertKmlMaxAllTime(string rootFolder, string csvFolder, string folderId, string timecolorfile,
            string fileIdentifier, FileSplitInfo.FileSplit outputMode, int prog)
        {
            ConvertMode mode = ConvertMode.Time;
            DataProperty prop = new DataProperty
            {
                Attr = GetAttr(mode),
                Unit = GetUnit(mode),
                DataName = GetDataName(mode),
                ColReader = ReadColor(timecolorfile)
            };
            if (prop.ColReader != null) prop.ColReader.Unit = prop.Unit;
            if (prop.ColReader == null) return -1;
            // Reads '<folderId>_<FolderIdTime>.csv' from the same CSV folder as the depth/speed
            // file.
            string csvPath = Path.Combine(rootFolder, csvFolder, string.Format("{0}_{1}.csv", folderId, FolderIdTime));
            CsvMaxAllTimeFile mesure = new CsvMaxAllTimeFile(csvPath);
            List<FormatCheckResult> formats = mesure.CheckFormat();
            if (!IsOk(formats))
            {
                MeshReadErrors.AddRange(formats
                    .Where(c => c.Result != FormatCheckResult.ResultEnum.Ok)
                    .Select(c => ConvertError(c)));
                return -1;
            }

            // Meshes are ranked by DrainContinueTime05, the same field ConvertKmlTime uses.
            Func<TimeMeshEntity, double> valueSelector = m => m.DrainContinueTime05;
            string reshMeshcode = GlobalValue.GetRepresentMeshcode(GlobalValue.CsvTypes.MaxallTime);

            CreateMeshKml(rootFolder, MaxAllName, fileIdentifier, folderId, folderId,
                Path.GetFileName(csvPath), prop, -1, -1, mesure.MeshEntities, valueSelector, outputMode, reshMeshcode,
                prog);
            return 0;
        }

        /// <summary>
        /// kmlメッシュ形式変換
        /// </summary>
        /// <param name="rootFolder"></param>
        /// <param name="subTitle"></param>
        /// <param name="fileId"></param>
        /// <param name="fileName"></param>
        /// <param name="folderId"></param>
        /// <param name="description"></param>
        /// <param name="prop"></param>
        /// <param name="timeBegin"></param>
        /// <param name="timeEnd"></param>
        /// <param name="meshs"></param>
        /// <param name="valueSelector"></param>
        /// <param name="outputMode"></param>
        /// <param name="representMeshcode"></param>
        /// <param name="prog"></param>
        protected void CreateMeshKml<T>(
            string rootFolder, string subTitle, string fileId, string fileName,
            string folderId, string description,
            DataProperty prop,
            int timeBegin, int timeEnd,
            List<T> meshs,
            Func<T, double> valueSelector,
            FileSplitInfo.FileSplit outputMode, string representMeshcode, int prog) where T : MeshEntity
        {
            // Creates the KML folder under rootFolder when it is absent; Directory.CreateDirectory
            // also creates any missing parent folders.
            string kmlFolderPath = Path.Combine(rootFolder, GetKmlFolderName(folderId));
            if (!Directory.Exists(kmlFolderPath))
            {
                Directory.CreateDirectory(kmlFolderPath);
            }
            // GetOutputMeshList splits the meshes into keyed groups according to outputMode and
            // the representative mesh code. Each group becomes one KML file whose name joins
            // fileName, the upper-cased Attr and the group key.
            var group = meshs.GetOutputMeshList(outputMode, representMeshcode);
            foreach (KeyValuePair<string, List<T>> pair in group)
            {
                string kmlFileName = MakeFileName(string.Format("{0}_{1}", fileName, prop.Attr.ToUpper()), pair.Key);
                string kmlFilePath = Path.Combine(kmlFolderPath, kmlFileName);
                string title = GetKmlTitle(fileId, prop.DataName, subTitle);
                // The same prog value is reported for every file, so progress does not advance
                // inside this method.
                NotifyProgress(kmlFilePath, prog);
                using (KmlWriter writer = new KmlWriter(kmlFilePath))
                {
                    // Header and styles are written before the placemarks. The path is added to
                    // OutputFiles only after the writer has been disposed.
                    writer.Create(title, GetStyles(prop));

                    List<Placemark> placemarks = Mesh2Placemark(pair.Value, prop, timeBegin, timeEnd, description,
                        valueSelector);

                    writer.WritePlacemarks(placemarks);
                }
                OutputFiles.Add(kmlFilePath);
            }
        }

        /// <summary>
        /// KMLファイル書き出し
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="fileName"></param>
        /// <param name="kml"></param>
        protected void SaveKml(string folderPath, string fileName, KmlLib.Kml kml)
        {
            // Creates the folder if missing and saves in the format set by Kml.SaveType in
            // SinsuiConfig, then records the path.
            string outputPath = Path.Combine(folderPath, fileName);
            if (!Directory.Exists(folderPath)) Directory.CreateDirectory(folderPath);
            kml.Save(outputPath, SinsuiConfig.Instance.Kml.SaveType);
            OutputFiles.Add(outputPath);
        }

        /// <summary>
        /// メッシュ形式データをKML形式に変換
        /// </summary>
        /// <param name="meshs"></param>
        /// <param name="prop"></param>
        /// <param name="timeBegin"></param>
        /// <param name="timeEnd"></param>
        /// <param name="description"></param>
        /// <param name="valueSelector"></param>
        /// <returns></returns>
        protected List<Placemark> Mesh2Placemark<T>(List<T> meshs, DataProperty prop, int timeBegin, int timeEnd,
            string description, Func<T, double> valueSelector) where T : MeshEntity
        {
            // Builds an empty placemark for one colour. A TimeSpan is set only when timeBegin is
            // positive, so callers pass -1 for data without time, and a time of 0 also yields no
            // span.
            Func<ColorReader.ColorBox, Placemark> createPlacemark = color =>
            {
                KmlLib.Node.TimeSpan span = null;
                if (timeBegin > 0)
                {
                    span = new KmlLib.Node.TimeSpan
                    {
                        Begin = Minute2DateTime(timeBegin),
                        End = Minute2DateTime(timeEnd)
                    };
                }
                return new Placemark
                {
                    Name = color.Name,
                    Description = description,
                    StyleUrl = CreateStyleName(prop.Attr, color),
                    TimeSpan = span,
                    Polygons = new List<Polygon>()
                };
            };
            List<Placemark> placemarks = new List<Placemark>();
            // Rank is the colour's index in GetColorList, and ranks the reader reports as out of
            // range get no placemark.
            foreach (var color in prop.ColReader.GetColorList()
                .Select((c, i) => new {Rank = i, Name = c.Name}).ToList())
            {
                if (prop.ColReader.IsOutOfRange(color.Rank))
                {
                    continue;
                }

                var mesh = new {Rank = color.Rank, Meshs = new List<MeshEntity>()};
                // Every mesh is ranked again for each colour, so the work grows as colours times
                // meshes. A mesh joins this colour when the name of its rank equals the colour's
                // name, so palette entries that share a name collect the same meshes.
                foreach (T m in meshs)
                {
                    int rank = prop.ColReader.getRank(valueSelector(m));
                    if (color.Name == prop.ColReader.GetName(rank))
                    {
                        mesh.Meshs.Add(m);
                    }
                }

                // Colours with no matching mesh produce no placemark, so a file can hold fewer
                // placemarks than the palette has entries.
                if (mesh.Meshs.Count > 0)
                {
                    Placemark placemark = createPlacemark(prop.ColReader.GetColorList()[mesh.Rank]);
                    // GetPolygons turns the collected meshes into mesh polygons, with CancelSource
                    // passed as cancelCallback, and each is then converted to a KML polygon.
                    List<Polygon> polygons = mesh.Meshs.GetPolygons(cancelCallback: CancelSource).Select(
                        p => MeshPolygon2KmlPolygon(p)).ToList();
                    placemark.Polygons.AddRange(polygons);
                    placemarks.Add(placemark);
                }
            }

            return placemarks;
        }

        protected Polygon MeshPolygon2KmlPolygon(MeshLib.Entity.Polygon poly)
        {
            // Copies the outer ring point by point. Inner rings (holes) are added only when
            // InnerBoundary is non-null; otherwise InnerBoundaryIs keeps its default.
            Polygon polygon = new Polygon();
            polygon.OuterBoundaryIs = new LinearRing
            {
                Coodinates = poly.OuterBoundary.Select(b => MeshCoord2KmlCoord(b)).ToList()
            };
            if (poly.InnerBoundary != null)
            {
                polygon.InnerBoundaryIs = new List<LinearRing>();
                foreach (var b in poly.InnerBoundary)
                {
                    polygon.InnerBoundaryIs.Add(new LinearRing
                    {
                        Coodinates = b.Select(l => MeshCoord2KmlCoord(l)).ToList()
                    });
                }
            }

            return polygon;
        }

        protected KmlLib.Node.Coodinate MeshCoord2KmlCoord(MeshLib.Entity.CoordinateEntity coord)
        {
            // Only longitude and latitude are copied, and no altitude is set.
            return new KmlLib.Node.Coodinate
            {
                Longitude = coord.Lon,
                Latitude = coord.Lat
            };
        }

        protected DateTime Minute2DateTime(int minute)
        {
            // Counts minutes from DateTime's default value, so 90 gives that value plus 1 h 30
            // min. KML times are therefore offsets from that origin.
            return new DateTime().AddMinutes(minute);
        }


        /// <summary>
        /// PNG形式でKMLを出力する
        /// </summary>
        /// <param name="meshdir"></param>
        /// <param name="speedcolorfilename"></param>
        /// <param name="depthcontourcolorfilename"></param>
        /// <param name="imagesize"></param>
        /// <returns></returns>
        public int ConvertKMLWithImage(string meshdir, string speedcolorfilename, string depthcontourcolorfilename, int imagesize)
        {
            // meshdir must be non-empty, since Substring(Length - 1) throws on an empty string.
            // The trailing backslash lets folder names be joined by plain string concatenation.
            if (meshdir.Substring(meshdir.Length - 1) != "\\")
            {
                meshdir += "\\";
            }

            MeshReader mr = new MeshReader();
            MeshReader.MetaData mdat = new MeshReader.MetaData();
            mdat = mr.ReadMetaData(meshdir);
            // Both colour files are loaded here so a bad file returns -1 before any folder is
            // processed; the callees load them again from the file names.
            ColorReader colorspd = ReadColor(speedcolorfilename);
            if (colorspd == null) return -1;
            ColorReader colordepthcontour = ReadColor(depthcontourcolorfilename);
            if (colordepthcontour == null) return -1;

            // Each folder listed in the metadata is converted as a breakpoint folder, and the
            // first failure stops the loop with -1.
            foreach (MeshReader.FolderDescription fd in mdat.Folders)
            {
                string csvdir_bp = meshdir + fd.DirName;
                if (csvdir_bp.Substring(csvdir_bp.Length - 1) != "\\")
                {
                    csvdir_bp += "\\";
                }

                if (ConvertKMLBreakpointWithImage(csvdir_bp, speedcolorfilename, depthcontourcolorfilename, imagesize) != 0)
                {
                    return -1;
                }
            }
            // The maximum-envelope folder is converted only after every breakpoint folder has
            // succeeded.
            string maxdir = Path.Combine(meshdir, FolderIdMaxall);
            if (ConvertKMLMaxAllWithImage(maxdir, speedcolorfilename, depthcontourcolorfilename, imagesize) != 0)
            {
                return -1;
            }

            // Only this reader's errors, from ReadMetaData, are checked here. MeshReadErrors is
            // replaced by them, not appended to.
            if (mr.getError.Any())
            {
                MeshReadErrors = mr.getError;
                return -1;
            }
            return 0;

        }

        /// <summary>
        /// ブレイクポイントデータをPNG形式KMLデータに変換
        /// </summary>
        /// <param name="breakpointFolderPath">変換対象ブレイクポイントデータパス</param>
        /// <param name="speedcolorfilename">流速用カラーレンジファイル名</param>
        /// <param name="depthcontourcolorfilename">水深用カラーレンジファイル名</param>
        /// <param name="imagesize">PNG画像のサイズ</param>
        /// <returns>終了コード(0:正常終了)</returns>
        public int ConvertKMLBreakpointWithImage(string breakpointFolderPath, string speedcolorfilename, string depthcontourcolorfilename, int imagesize)
        {
            MeshReader mr = new MeshReader();



            ColorReader colorspd = ReadColor(speedcolorfilename);
            if (colorspd == null) return -1;
            ColorReader colordepthcontour = ReadColor(depthcontourcolorfilename);
            if (colordepthcontour == null) return -1;



            // attrs and readers are paired by index: depth uses the depth-contour colours and
            // speed uses the speed colours. Mesh2PNG chooses the mesh value by the attr string.
            string[] attrs = { "depth", "speed" };
            ColorReader[] readers = { colordepthcontour, colorspd };

            MeshReader.BreakPointData bpd = mr.ReadBreakPointData(breakpointFolderPath);



            double ratio = 0.0;
            double north = 0.0;
            double south = 0.0;
            double east = 0.0;
            double west = 0.0;
            int width = 0;
            int height = 0;

            string bpName = Path.GetFileName(breakpointFolderPath);
            // Bounds are computed over every time step first, so all PNGs of this breakpoint share
            // one extent and pixel scale and line up when overlaid.
            if (getBitmpInfo(breakpointFolderPath, mr, bpName, bpd, imagesize, ref ratio, ref north, ref south, ref east, ref west, ref width, ref height) != 0)
            {
                return -1;
            }


            string kmldir = Path.Combine(breakpointFolderPath, bpName + "_KML");
            // Each CSV is read once by getBitmpInfo and again for each attribute, which makes
            // three reads per file in all.
            for (int i = 0; i < attrs.Length; i++)
            {
                List<KMLWriter.kmldata> kmls = new List<KMLWriter.kmldata>();
                foreach (MeshReader.BreakPointTimeData bptd in bpd.TimeSeries)
                {
                    string csvpath = Path.Combine(breakpointFolderPath, bpName + "_CSV", bptd.CSVFileName);
                    MeshReader.BreakPointMeshData bpmd = mr.ReadBreakPointTimeData(csvpath, bptd);
                    // A CSV the reader returns null for is skipped; reader errors are checked only
                    // after every image and KML has been written.
                    if (bpmd != null)
                    {
                        string outpath = string.Empty;

                        // A negative Time marks the maximum record. Its PNG is
                        // '<bp>_max_<attr>.png', and timed steps are named
                        // '<bp>_<attr>_<Time>.png'.
                        if (bpmd.Time < 0)
                        {
                            outpath = Path.Combine(kmldir, string.Format("{0}_max_{1}.png", bpName, attrs[i]));
                        }
                        else
                        {
                            outpath = Path.Combine(kmldir, string.Format("{0}_{1}_{2}.png", bpName, attrs[i], bpmd.Time));
                        }
                        if (Mesh2PNG(bpmd, readers[i], outpath, attrs[i], north, south, east, west, width, height, ratio) != 0)
                        {
                            return -1;
                        }
                        // Timed images are collected into one time-series KML, and the maximum
                        // image gets a KML file of its own straight away.
                        if (0 <= bpmd.Time)
                        {
                            kmls.Add(new KMLWriter.kmldata());
                            kmls.Last().pngfilename = outpath;
                            kmls.Last().north = north;
                            kmls.Last().south = south;
                            kmls.Last().east = east;
                            kmls.Last().west = west;
                            kmls.Last().time = bpmd.Time;
                        }
                        else
                        {
                            KMLWriter.KmlfileWriter(Path.Combine(kmldir, string.Format("{0}_max_{1}.kml", bpName, attrs[i])), outpath, north, south, east, west);
                        }


                    }

                }
                // Written for each attribute even when no timed step was read, in which case kmls
                // is empty.
                KMLWriter.KmlfileWriter(Path.Combine(kmldir, string.Format("{0}_{1}.kml", bpName, attrs[i])), kmls);
            }
            // Errors assigned here replace any that earlier conversions left in MeshReadErrors.
            if (mr.getError.Any())
            {
                MeshReadErrors = mr.getError;
                return -1;
            }
            return 0;

        }

        /// <summary>
        /// 最大包絡データPNG形式KMLに変換する
        /// </summary>
        /// <param name="maxAllFolderPath">最大包絡データフォルダパス</param>
        /// <param name="speedcolorfilename">流速用カラーレンジファイル名</param>
        /// <param name="depthcontourcolorfilename">水深用カラーレンジファイル名</param>
        /// <param name="imagesize">PNG画像のサイズ</param>
        /// <returns>終了コード(0:正常終了)</returns>
        public int ConvertKMLMaxAllWithImage(string maxAllFolderPath, string speedcolorfilename, string depthcontourcolorfilename, int imagesize)
        {
            MeshReader mr = new MeshReader();

            ColorReader colorspd = ReadColor(speedcolorfilename);
            if (colorspd == null) return -1;
            ColorReader colordepthcontour = ReadColor(depthcontourcolorfilename);
            if (colordepthcontour == null) return -1;


            string[] attrs = { "depth", "speed" };
            ColorReader[] readers = { colordepthcontour, colorspd };
            // fn holds one name, so the outer loop runs once; the CSV and output names are built
            // from it.
            string[] fn = { FolderIdMaxall };
            foreach (string aaa in fn)
            {
                for (int i = 0; i < attrs.Length; i++)
                {
                    string csvpath = Path.Combine(maxAllFolderPath, "MAXALL_CSV", aaa + ".csv");
                    MeshReader.BreakPointTimeData bptd = new MeshReader.BreakPointTimeData();
                    // An empty BreakPointTimeData is passed since this CSV has no time-series
                    // entry. The file is read again for each attribute.
                    MeshReader.BreakPointMeshData bpmd = mr.ReadBreakPointTimeData(csvpath, bptd);
                    if (bpmd != null)
                    {
                        double ratio = 0.0;
                        double north = 0.0;
                        double south = 0.0;
                        double east = 0.0;
                        double west = 0.0;
                        int width = 0;
                        int height = 0;

                        // The bounds come from the same CSV, read once more inside getBitmpInfo,
                        // so this image has its own extent rather than one shared with the
                        // breakpoints.
                        if (getBitmpInfo(maxAllFolderPath, mr, csvpath, imagesize, ref ratio, ref north, ref south, ref east, ref west, ref width, ref height) != 0)
                        {
                            return -1;
                        }


                        string kmldir = Path.Combine(maxAllFolderPath, "MAXALL_KML");
                        // Writes '<name>_<attr>.png' and a matching '.kml' under MAXALL_KML.
                        string outpath = Path.Combine(kmldir, string.Format("{0}_{1}.png", aaa, attrs[i]));
                        if (Mesh2PNG(bpmd, readers[i], outpath, attrs[i], north, south, east, west, width, height, ratio) != 0)
                        {
                            return -1;
                        }
                        KMLWriter.KmlfileWriter(Path.Combine(kmldir, string.Format("{0}_{1}.kml", aaa, attrs[i])), outpath, north, south, east, west);




                    }

                }
            }
            if (mr.getError.Any())
            {
                MeshReadErrors = mr.getError;
                return -1;
            }
            return 0;

        }

        /// <summary>
        /// メッシュ形式の最大包絡データからPNG形式に変換
        /// </summary>
        /// <param name="bpmd">最大包絡メッシュデータ</param>
        /// <param name="colorReader">色データ</param>
        /// <param name="outFile">出力先ファイル名</param>
        /// <param name="attr">カラーパレットの属性名("depth"/"speed")</param>
        /// <param name="north">北限緯度</param>
        /// <param name="south">南限緯度</param>
        /// <param name="east">東限経度</param>
        /// <param name="west">西限経度</param>
        /// <param name="width">生成画像横幅</param>
        /// <param name="height">生成画像縦幅</param>
        /// <param name="ratio">1度あたりのピクセル数</param>
        /// <returns>終了コード(0:正常終了)</returns>
        protected int Mesh2PNG(MeshReader.BreakPointMeshData bpmd, ColorReader colorReader, string outFile, string attr, double north, double south, double east, double west, int width, int height, double ratio)
        {

            int ret = 0;
            string folderPath;
            try
            {
                // 出力先フォルダを作成する
                folderPath = Path.GetDirectoryName(outFile);
                try
                {
                    // A failure to create the folder is stored in WriteError and returned as -1;
                    // exceptions from later steps propagate to the caller.
                    Directory.CreateDirectory(folderPath);
                }
                catch (Exception e)
                {
                    WriteError = e.Message;
                    ret = -1;
                    return ret;
                }

                // 画像生成
                Bitmap newImage = new Bitmap(width, height);

                // 描画するため、Graphicsオブジェクトの作成
                Graphics g = Graphics.FromImage(newImage);

                // メッシュごとに繰り返す
                foreach (MeshReader.MeshData md in bpmd.MeshDataList)
                {

                    //　初期設定の色
                    int alpha = 255;
                    int red = 0;
                    int green = 0;
                    int blue = 0;
                    RGBAColor color = null;
                    // Only "depth" and "speed" are accepted; any other attr returns -1 before the
                    // image is saved, so no file is written.
                    if (attr == "depth")
                    {
                        color = colorReader.getColor(md.Depth);
                    }
                    else if (attr == "speed")
                    {
                        color = colorReader.getColor(md.Speed);
                    }
                    else
                    {
                        ret = -1;
                        return ret;
                    }
                    // The colour's alpha is kept, so a range colour with alpha 0 leaves its meshes
                    // unpainted.
                    alpha = color.Alpha;
                    red = color.Red;
                    green = color.Green;
                    blue = color.Blue;

                    // ポリゴンと色のペアを作成する。
                    SolidBrush rect = new SolidBrush(Color.FromArgb(alpha, red, green, blue));

                    int i = 0;
                    Point[] points = new Point[md.Polygon.Points.Count];
                    // pixelに変換する
                    foreach (dPoint dp in md.Polygon.Points)
                    {
                        // Longitude maps to x from the west edge, and latitude maps to y from the
                        // bottom because image rows grow downward. With ratio 50000 and height
                        // 1000, a point 0.005° north of south gives y = 1000 − 250 = 750, and the
                        // casts truncate fractions.
                        int pixx = (int)((dp.X - west) * ratio);
                        int pixy = height - (int)((dp.Y - south) * ratio);
                        points[i] = new Point(pixx, pixy);
                        i++;
                    }

                    // 描画
                    g.FillPolygon(rect, points);
                }

                try
                {
#pragma warning disable
                    // Written in PNG format, replacing any file already at outFile.
                    newImage.Save(outFile, ImageFormat.Png);
#pragma warning restore
                }
                catch (Exception)
                {
                    throw;
                }
                g.Dispose();
                newImage.Dispose();

            }
            catch (Exception)
            {
                throw;
            }

            return ret;
        }

        /// <summary>
        /// ブレイクポイントごとのPNG形式KML出力用ビットマップ情報を取得
        /// </summary>
        /// <param name="bpFolderPath">ブレイクポイントフォルダパス</param>
        /// <param name="mr"></param>
        /// <param name="bpName">ブレイクポイント名</param>
        /// <param name="bpd"></param>
        /// <param name="imagesize">PNG画像横幅</param>
        /// <param name="ratio">1度あたりのピクセル数</param>
        /// <param name="north">北限緯度</param>
        /// <param name="south">南限緯度</param>
        /// <param name="east">東限経度</param>
        /// <param name="west">西限経度</param>
        /// <param name="width">PNG画像横幅</param>
        /// <param name="height">PNG画像縦幅</param>
        /// <returns>終了コード(0:正常終了)</returns>
        protected int getBitmpInfo(string bpFolderPath, MeshReader mr, string bpName, MeshReader.BreakPointData bpd, int imagesize, ref double ratio, ref double north, ref double south, ref double east, ref double west, ref int width, ref int height)
        {
            try
            {
                // Starting values are the opposite extremes, so the first point read replaces
                // them. If no mesh is read, they stay at these extremes and getBitmapRatio decides
                // the outcome.
                north = double.MinValue;
                south = double.MaxValue;
                east = double.MinValue;
                west = double.MaxValue;

                foreach (MeshReader.BreakPointTimeData bptd in bpd.TimeSeries)
                {
                    string csvpath = Path.Combine(bpFolderPath, bpName + "_CSV", bptd.CSVFileName);
                    MeshReader.BreakPointMeshData bpmd = mr.ReadBreakPointTimeData(csvpath, bptd);
                    if (bpmd != null)
                    {
                        // Only the first four points of each polygon are examined, so every mesh
                        // polygon must have at least four points or the indexing throws.
                        foreach (MeshReader.MeshData md in bpmd.MeshDataList)
                        {
                            north = Math.Max(north, md.Polygon.Points[0].Y);
                            north = Math.Max(north, md.Polygon.Points[1].Y);
                            north = Math.Max(north, md.Polygon.Points[2].Y);
                            north = Math.Max(north, md.Polygon.Points[3].Y);

                            south = Math.Min(south, md.Polygon.Points[0].Y);
                            south = Math.Min(south, md.Polygon.Points[1].Y);
                            south = Math.Min(south, md.Polygon.Points[2].Y);
                            south = Math.Min(south, md.Polygon.Points[3].Y);

                            east = Math.Max(east, md.Polygon.Points[0].X);
                            east = Math.Max(east, md.Polygon.Points[1].X);
                            east = Math.Max(east, md.Polygon.Points[2].X);
                            east = Math.Max(east, md.Polygon.Points[3].X);

                            west = Math.Min(west, md.Polygon.Points[0].X);
                            west = Math.Min(west, md.Polygon.Points[1].X);
                            west = Math.Min(west, md.Polygon.Points[2].X);
                            west = Math.Min(west, md.Polygon.Points[3].X);

                        }
                    }
                }
                // getBitmapRatio gives pixels per degree for the requested imagesize, and 0.0 is
                // treated as failure.
                ratio = Common.getBitmapRatio(north, south, east, west, imagesize);
                if (ratio == 0.0)
                {

                    return -1;
                }
                // Size is the extent times ratio, truncated; an extent of 0.02° east–west at 50000
                // pixels per degree gives width 1000.
                width = (int)((east - west) * ratio);
                height = (int)((north - south) * ratio);
            }
            catch (Exception)
            {
                throw;
            }
            return 0;

        }



        /// <summary>
        /// 最大包絡データファイルのPNG形式KML出力用ビットマップ情報を取得する
        /// </summary>
        /// <param name="meshdir">メッシュフォルダパス</param>
        /// <param name="mr"></param>
        /// <param name="csvfile">最大包絡データCSVパス</param>
        /// <param name="imagesize">PNG画像横幅</param>
        /// <param name="ratio">1度あたりのピクセル数</param>
        /// <param name="north">北限緯度</param>
        /// <param name="south">南限緯度</param>
        /// <param name="east">東限経度</param>
        /// <param name="west">西限経度</param>
        /// <param name="width">PNG画像横幅</param>
        /// <param name="height">PNG画像縦幅</param>
        /// <returns>終了コード(0:正常終了)</returns>
        protected int getBitmpInfo(string meshdir, MeshReader mr, string csvfile, int imagesize, ref double ratio, ref double north, ref double south, ref double east, ref double west, ref int width, ref int height)
        {
            try
            {
                north = double.MinValue;
                south = double.MaxValue;
                east = double.MinValue;
                west = double.MaxValue;

                // The single CSV is read with an empty time descriptor, and a null result returns
                // -1 before any bounds are set.
                MeshReader.BreakPointTimeData bptd = new MeshReader.BreakPointTimeData();
                MeshReader.BreakPointMeshData bpmd = mr.ReadBreakPointTimeData(csvfile, bptd);
                if (bpmd == null)
                {
                    return -1;
                }
                {
                    foreach (MeshReader.MeshData md in bpmd.MeshDataList)
                    {
                        // As in the other overload, only the first four points of each polygon set
                        // the bounds.
                        north = Math.Max(north, md.Polygon.Points[0].Y);
                        north = Math.Max(north, md.Polygon.Points[1].Y);
                        north = Math.Max(north, md.Polygon.Points[2].Y);
                        north = Math.Max(north, md.Polygon.Points[3].Y);

                        south = Math.Min(south, md.Polygon.Points[0].Y);
                        south = Math.Min(south, md.Polygon.Points[1].Y);
                        south = Math.Min(south, md.Polygon.Points[2].Y);
                        south = Math.Min(south, md.Polygon.Points[3].Y);

                        east = Math.Max(east, md.Polygon.Points[0].X);
                        east = Math.Max(east, md.Polygon.Points[1].X);
                        east = Math.Max(east, md.Polygon.Points[2].X);
                        east = Math.Max(east, md.Polygon.Points[3].X);

                        west = Math.Min(west, md.Polygon.Points[0].X);
                        west = Math.Min(west, md.Polygon.Points[1].X);
                        west = Math.Min(west, md.Polygon.Points[2].X);
                        west = Math.Min(west, md.Polygon.Points[3].X);

                    }
                }
                // A ratio of 0.0 returns -1 and leaves width and height untouched.
                ratio = Common.getBitmapRatio(north, south, east, west, imagesize);
                if (ratio == 0.0)
                {

                    return -1;
                }
                width = (int)((east - west) * ratio);
                height = (int)((north - south) * ratio);
            }
            catch (Exception e)
            {
                throw e;
            }

            return 0;

        }
    }
}
