/*
 * Turns mesh result CSV files into DXF drawings. Each mesh cell becomes a filled solid, coloured
 * by one value taken from the cell, and an outline rectangle and a legend are written after the
 * cells. The public Convert methods load colour settings first and then validate each CSV with
 * CheckFormat. A failed check adds its non-OK results to MeshReadErrors and returns -1. Files with
 * no first data line are skipped, and the rest go to writeDepthSpeedDXF or WriteDXF. Those write
 * header, cells, outline, legend and footer, and add the path to OutputFiles. A maxBox filled by
 * WritePolygon carries the drawn extent to the outline and legend placement.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using LegendLib;
using MeshLib.Entity;
using SinsuiCore.BuisinessLogic;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files;
using Kml;
using Kml.Xml.Converter;
using System.Xml.Linq;
using Kml.Xml;
using NetCdfLib;
using SinsuiCore.BuisinessLogic.DBConnection;

namespace SinsuiCore.Converter.Mesh
{
    /// <summary>
    /// Cells are written on the layer names held here. The time, highest water level and dzone
    /// names are constants, while the speed and depth names are public instance fields, so a caller
    /// may change them on one instance before converting.
    /// </summary>
    public class Mesh2Dxf : DxfConverter
    {
        /// <summary>
        /// DXF凡例レイヤ名（時間）
        /// </summary>
        public const string TimeLayerName = "time_Map";

        /// <summary>
        /// ＤＸＦ凡例レイヤ名（最高水位）
        /// </summary>
        public const string HighestwlLayerName = "highestwl_Map";

        /// <summary>
        /// DXF凡例レイヤ名（浸食厚）
        /// </summary>
        public const string DzoneLayerName = "dzone_Map";

        /// <summary>
        /// DXF凡例レイヤ名（流速）
        /// </summary>
        public string SpeedLayerName = "ryusoku_Map";

        /// <summary>
        /// DXF凡例レイヤ名（浸水深）
        /// </summary>
        public string DepthLayerName = "sinsui_Map";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cancel">処理中断ハンドラ</param>
        public Mesh2Dxf(CancellationTokenSource cancel) : base(cancel)
        { }

        /// <summary>
        /// DXF変換
        /// </summary>
        /// <param name="breakPointPath">変換元データの存在するフォルダのパス</param>
        /// <param name="dirName">変換元データのフォルダ名（変換実行箇所により意味が異なる）</param>
        /// <param name="dirDescription">CVSの最上フォルダ名</param>
        /// <param name="speedcolorfile">流速ファイルの色別設定ファイルパス</param>
        /// <param name="depthcolorfile">浸水深ファイルの色別設定ファイルパス</param>
        /// <param name="timecolorfile">時間ファイルの色別設定ファイルパス</param>
        /// <returns>エラーがなければ0を返す</returns>
        public int ConvertDXF(string breakPointPath, string dirName, string dirDescription, string speedcolorfile, string depthcolorfile, string timecolorfile)
        {
            // Progress is reported as a path plus a number from 0 to 100; the three colour files
            // are loaded at 0, 5 and 10 before any CSV is opened.
            NotifyProgress(breakPointPath, 0);

            // A null reader counts as failure, so the conversion ends with -1 before any DXF is
            // created; the two later colour files are not read at all in that case.
            ColorReader speedColorReader = ReadColor(speedcolorfile);
            if (speedColorReader == null)
            {
                return -1;
            }

            NotifyProgress(breakPointPath, 5);

            ColorReader depthColorReader = ReadColor(depthcolorfile);
            if (depthColorReader == null)
            {
                return -1;
            }

            NotifyProgress(breakPointPath, 10);

            ColorReader timeColorReader = ReadColor(timecolorfile);
            if (timeColorReader == null)
            {
                return -1;
            }

            // The maxall folder holds one fixed depth/speed file and one time file; any other
            // folder name is driven by a case definition file that lists one depth file per case.
            if (dirName == FolderIdMaxall)
            {
                // This CSV folder name is built directly as "<id>_CSV" rather than through
                // GetCsvFolderName, unlike the case branch below.
                string folder = string.Format("{0}_CSV", FolderIdMaxall);

                // These ConfirmCancel calls sit outside any try block, so a cancellation here
                // leaves the method instead of skipping a file.
                ConfirmCancel();
                string maxallCsvFileName = string.Format("{0}.csv", FolderIdMaxall);
                string maxallPath = Path.Combine(breakPointPath, folder, maxallCsvFileName);
                NotifyProgress(maxallPath, 20);
                CsvMaxAllFile maxallFile = new CsvMaxAllFile(maxallPath) {IsStockData = false};

                // Only entries whose result is not OK are copied into MeshReadErrors, so warnings
                // that pass IsOk never reach the error list.
                var maxallCheckResult = maxallFile.CheckFormat();
                if (!IsOk(maxallCheckResult))
                {
                    MeshReadErrors.AddRange(maxallCheckResult.Where(c => c.Result != Result.ResultType.OK).Select(c => ConvertError(c)));
                    return -1;
                }

                // An empty file yields no DXF, but the method still moves on to the time file;
                // passing this file to writeDepthSpeedDXF requires CsvMaxAllFile to be usable as a
                // CsvCaseDepthFile.
                if (maxallFile.ReadFirstLine<DepthMeshEntity>() != null)
                {
                    writeDepthSpeedDXF(maxallFile, FolderIdMaxall, maxallCsvFileName, breakPointPath, speedColorReader, depthColorReader);
                }

                ConfirmCancel();
                // The time CSV is looked for in the same "<id>_CSV" folder as the depth file.
                string maxallTimePath = Path.Combine(breakPointPath, folder, string.Format("{0}.csv", FolderIdMaxallTime));
                NotifyProgress(maxallTimePath, 60);
                CsvMaxAllTimeFile maxallTimeFile = new CsvMaxAllTimeFile(maxallTimePath);

                var maxallTimeCheckResult = maxallTimeFile.CheckFormat();
                if (!IsOk(maxallTimeCheckResult))
                {
                    MeshReadErrors.AddRange(maxallTimeCheckResult.Where(c => c.Result != Result.ResultType.OK).Select(c => ConvertError(c)));
                    return -1;
                }

                if (maxallTimeFile.ReadFirstLine<TimeMeshEntity>() != null)
                {
                    // The time drawing also goes under the maxall DXF folder, and each cell is
                    // coloured by its DrainContinueTime05 value.
                    WriteDXF<TimeMeshEntity>(maxallTimeFile, FolderIdMaxall, Path.GetFileName(maxallTimePath), breakPointPath, timeColorReader
                        , LegendType.Time, mesh => mesh.DrainContinueTime05);
                }
            }
            else
            {
                NotifyProgress(breakPointPath, 20);
                // The case definition file is read from the top of breakPointPath, and its Cases
                // list decides which depth files are converted and in what order.
                CsvCaseDefineFile cse = GetCaseDefineFileInstance(Path.Combine(breakPointPath, GetCaseDefFileName()));
                var caseCheckResult = cse.CheckFormat();
                if (!IsOk(caseCheckResult))
                {
                    MeshReadErrors.AddRange(caseCheckResult.Where(c => c.Result != Result.ResultType.OK).Select(c => ConvertError(c)));
                    return -1;
                }

                ConfirmCancel();

                // Cases share 80 progress points after the initial 20; crnt grows before each
                // report, so the first case already reports 20 plus one step.
                double step = CalcStep(cse.Entity.Cases.Count(), 80);
                double crnt = 0;

                // The last segment of breakPointPath names both the CSV folder to read from and
                // the DXF folder to write to.
                string bpdirname = Path.GetFileName(breakPointPath);
                string csvFolderPath = GetCsvFolderName(bpdirname);

                foreach (CaseEntity cs in cse.Entity.Cases)
                {
                    // An OperationCanceledException inside one case only moves the loop to the
                    // next case; every following case calls ConfirmCancel again at its start.
                    try
                    {
                        ConfirmCancel();
                        string drpath = Path.Combine(breakPointPath, csvFolderPath, cs.FileName);

                        crnt += step;
                        NotifyProgress(drpath, (int)(20 + crnt));
                        CsvCaseDepthFile bp = new CsvCaseDepthFile(drpath) { IsStockData = false };

                        var checkResult = bp.CheckFormat();
                        if (!IsOk(checkResult))
                        {
                            MeshReadErrors.AddRange(checkResult.Where(c => c.Result != Result.ResultType.OK).Select(c => ConvertError(c)));
                            // One badly formatted case stops all remaining cases with -1, while
                            // DXFs already written for earlier cases stay on disk and in
                            // OutputFiles.
                            return -1;
                        }

                        if (bp.ReadFirstLine<DepthMeshEntity>() != null)
                        {
                            writeDepthSpeedDXF(bp, bpdirname, cs.FileName, breakPointPath, speedColorReader, depthColorReader);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        //キャンセル
                        continue;
                    }
                }
            }

            // Completion is reported with a null path.
            NotifyProgress(null, 100);

            return 0;
        }

        /// <summary>
        /// 時間DXF変換
        /// </summary>
        /// <param name="rootFolder">CSVフォルダ</param>
        /// <param name="timecolorfile">時間ファイルの色別設定ファイルパス</param>
        /// <returns>エラーがなければ0を返す</returns>
        public int ConvertTimeDxf(string rootFolder, string timecolorfile)
        {
            // Converts one time CSV per folder listed in the metadata file, writing each result
            // under the time DXF folder of rootFolder.
            NotifyProgress(rootFolder, 0);
            ColorReader timeColorReader = ReadColor(timecolorfile);
            if (timeColorReader == null)
            {
                return -1;
            }

            NotifyProgress(rootFolder, 10);

            //CSVフォルダの METADATA.CSV
            CsvMetadataFile meta = GetMetadataFileInstance(Path.Combine(rootFolder, "..", "METADATA.CSV"));
            var metaCheckResult = meta.CheckFormat();
            if (!IsOk(metaCheckResult))
            {
                MeshReadErrors.AddRange(metaCheckResult.Where(c => c.Result != Result.ResultType.OK).Select(c => ConvertError(c)));
                return -1;
            }

            ConfirmCancel();

            // Folders share 90 progress points after the initial 10.
            double step = CalcStep(meta.Entity.Folders.Count(), 90);
            double crnt = 0;

            string csvFolder = Path.Combine(rootFolder, GetCsvFolderName(FolderIdTime));

            foreach (FolderEntity fe in meta.Entity.Folders)
            {
                try
                {
                    ConfirmCancel();
                    //メタファイルに記載されている「データ項目名＋ファイル種類名＋".csv"」
                    string timefile = string.Format("{0}_{1}.csv", fe.Name, FolderIdTime);
                    string timepath = Path.Combine(csvFolder, timefile);
                    // Here progress is reported before crnt grows, so the first file reports
                    // exactly 10 and the last reports 10 plus all but one step.
                    NotifyProgress(timepath, (int)(10 + crnt));

                    crnt += step;

                    CsvCaseTimeFile bp = new CsvCaseTimeFile(timepath);
                    var checkResult = bp.CheckFormat();
                    if (!IsOk(checkResult))
                    {
                        MeshReadErrors.AddRange(checkResult.Where(c => c.Result != Result.ResultType.OK).Select(c => ConvertError(c)));
                        // A bad file ends the whole run with -1, and later folders are not
                        // converted.
                        return -1;
                    }

                    if (bp.ReadFirstLine<TimeMeshEntity>() != null)
                    {
                        // The DXF folder name comes from FolderIdTime, and cells are coloured by
                        // DrainContinueTime05 with the time legend.
                        WriteDXF<TimeMeshEntity>(bp, FolderIdTime, timefile, rootFolder, timeColorReader, LegendType.Time, mesh => mesh.DrainContinueTime05);
                    }
                }
                catch (OperationCanceledException)
                {
                    //キャンセル
                    continue;
                }
            }

            NotifyProgress(null, 100);

            return 0;
        }

        /// <summary>
        /// 浸食厚DXF変換
        /// </summary>
        /// <param name="rootFolder">CSVフォルダ</param>
        /// <param name="dzonecolorfile">浸食厚ファイルの色別設定ファイルパス</param>
        /// <returns>エラーがなければ0を返す</returns>
        public int ConvertDzoneDxf(string rootFolder, string dzonecolorfile)
        {
            // Converts the single dzone CSV under rootFolder into one DXF coloured by zone type.
            NotifyProgress(rootFolder, 0);
            ColorReader dzoneColorReader = ReadColor(dzonecolorfile);
            if (dzoneColorReader == null)
            {
                return -1;
            }

            string dzoneFolder = Path.Combine(rootFolder, GetCsvFolderName(FolderIdDzone));
            string dzoneFile = string.Format("{0}.csv", FolderIdDzone);
            string dzonePath = Path.Combine(dzoneFolder, dzoneFile);

            NotifyProgress(dzonePath, 10);
            // The file object comes from GetDzoneFileInstance rather than a direct constructor
            // call, unlike the highest water level file.
            CsvDzoneFile file = GetDzoneFileInstance(dzonePath);

            var dbCheckResult = file.CheckFormat();
            if (!IsOk(dbCheckResult))
            {
                MeshReadErrors.AddRange(dbCheckResult.Where(c => c.Result != Result.ResultType.OK).Select(c => ConvertError(c)));
                return -1;
            }

            ConfirmCancel();

            // An empty file counts as success: 0 is returned with no DXF and without the final 100
            // progress report.
            if (file.ReadFirstLine<DzoneMeshEntity>() == null)
            {
                return 0;
            }

            NotifyProgress(dzonePath, 40);

            // The dzone legend is chosen because the type passed is Dzone; WriteDXF also falls
            // back to the dzone layer and legend for any type other than Time or Highestwl.
            WriteDXF<DzoneMeshEntity>(file, FolderIdDzone, dzoneFile, rootFolder
                , dzoneColorReader, LegendType.Dzone, mesh => mesh.ZoneType);

            NotifyProgress(null, 100);

            return 0;
        }

        /// <summary>
        /// 最高水位DXF変換
        /// </summary>
        /// <param name="rootFolder">CSVフォルダ</param>
        /// <param name="highestcolorfile">最高水位ファイルの色別設定ファイルパス</param>
        /// <returns>エラーがなければ0を返す</returns>
        public int ConvertHighestwlDxf(string rootFolder, string highestcolorfile)
        {
            // Converts the single highest water level CSV under rootFolder in the same way as the
            // dzone conversion, coloured by the HighestWl value.
            NotifyProgress(rootFolder, 0);
            ColorReader highestColorReader = ReadColor(highestcolorfile);
            if (highestColorReader == null)
            {
                return -1;
            }

            string highestFolder = Path.Combine(rootFolder, GetCsvFolderName(FolderIdHighestwl));
            string highestFile = string.Format("{0}.csv", FolderIdHighestwl);
            string highestPath = Path.Combine(highestFolder, highestFile);

            NotifyProgress(highestPath, 10);
            CsvHighestWlFile file = new CsvHighestWlFile(highestPath);

            var highestCheckResult = file.CheckFormat();
            if (!IsOk(highestCheckResult))
            {
                MeshReadErrors.AddRange(highestCheckResult.Where(c => c.Result != Result.ResultType.OK).Select(c => ConvertError(c)));
                return -1;
            }

            ConfirmCancel();

            // As with dzone, an empty file returns 0 without writing a DXF or reporting 100.
            if (file.ReadFirstLine<HighestWlEntity>() == null)
            {
                return 0;
            }

            NotifyProgress(highestPath, 40);

            WriteDXF<HighestWlEntity>(file, FolderIdHighestwl, highestFile, rootFolder
                , highestColorReader, LegendType.Highestwl, mesh => mesh.HighestWl);

            NotifyProgress(null, 100);

            return 0;
        }

        /// <summary>
        /// 浸水深と流速DXF変換
        /// </summary>
        /// <param name="depthFile">浸水深ファイル</param>
        /// <param name="dirName">出力ディレクトリ名</param>
        /// <param name="fileName">入力ファイル名</param>
        /// <param name="breakPointPath">出力ディレクトリパス</param>
        /// <param name="speedColorReader">流速色読み込み</param>
        /// <param name="depthColorReader">浸水深色読み込み</param>
        private void writeDepthSpeedDXF(CsvCaseDepthFile depthFile, string dirName, string fileName, string breakPointPath
            , ColorReader speedColorReader, ColorReader depthColorReader)
        {
            // The DXF name keeps the CSV base name and swaps in Extension; the folder is created
            // on demand so the StreamWriter below can open the path.
            string folder = Path.Combine(breakPointPath, GetDxfFolderName(dirName));
            string file = Path.GetFileNameWithoutExtension(fileName) + Extension;
            string path = Path.Combine(folder, file);

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            // The file is overwritten, not appended, because the append argument is false.
            using (StreamWriter sw = new StreamWriter(path, false, enc))
            {
                // One writer wraps the stream for the cell solids, while the outline and legend
                // helpers write to the same stream through their own writers.
                DXFfileWriter writer = new DXFfileWriter(sw);
                var headerStr = GetDxfHeader();
                sw.Write(headerStr);

                //流速レイヤを書き込む
                try
                {
                    // The depth file is read twice, once per layer, so Open and Close surround
                    // each pass and the file is closed even when a row fails to read.
                    depthFile.Open();
                    DepthMeshEntity mesh;
                    while ((mesh = depthFile.ReadLine<DepthMeshEntity>()) != null)
                    {
                        PolyGon pl = new PolyGon { Points = Mesh2Points(mesh), Attr = mesh.FlowSpeed.ToString("f3") };
                        // No box is passed on the speed pass; the extent is gathered only on the
                        // depth pass, which reads the same cells.
                        WritePolygon(writer, pl, SpeedLayerName, speedColorReader, null);
                    }
                }
                finally
                {
                    depthFile.Close();
                }

                // The box starts with mins at double.MaxValue, so the first cell on the depth pass
                // sets the minimum coordinates.
                maxBox max = new maxBox();
                //浸水深レイヤを書き込む
                try
                {
                    depthFile.Open();
                    DepthMeshEntity mesh;
                    while ((mesh = depthFile.ReadLine<DepthMeshEntity>()) != null)
                    {
                        PolyGon pl = new PolyGon { Points = Mesh2Points(mesh), Attr = mesh.FloodDepth.ToString("f3") };
                        WritePolygon(writer, pl, DepthLayerName, depthColorReader, max);
                    }
                }
                finally
                {
                    depthFile.Close();
                }

                /* 枠線描写 */
                outlineDXFWrite(sw, max.minY, max.minX, max.maxY, max.maxX);

                /* 凡例描写 */
                hanreiDXFWirte(sw, depthColorReader, speedColorReader, max.maxY + OutlineMargin[0], max.maxX + OutlineMargin[1]);

                // The footer must come last; the path is added to OutputFiles only after the
                // writer has been disposed, so a file that throws while being written is not
                // listed.
                sw.Write(data.dxfFut);
            }
            OutputFiles.Add(path);
        }

        /// <summary>
        /// DXF変換
        /// </summary>
        /// <param name="file">変換元ファイル</param>
        /// <param name="dirName">変換元ファイルの存在するディレクトリ名</param>
        /// <param name="csvFileName">変換元ファイル名</param>
        /// <param name="rootFolder">変換出力先ディレクトリのパス</param>
        /// <param name="colorReader">色別設定ファイルの内容</param>
        /// <param name="type">凡例描写タイプ</param>
        /// <param name="selector">変換対象要素取得ロジック</param>
        protected void WriteDXF<T>(CsvFile file, string dirName, string csvFileName, string rootFolder, ColorReader colorReader
            , LegendType type, Func<T, double> selector)
            where T : MeshEntity
        {
            // Output naming matches writeDepthSpeedDXF: the CSV base name plus Extension, inside
            // the DXF folder for dirName under rootFolder.
            string file_name = Path.GetFileNameWithoutExtension(csvFileName) + Extension;
            string folder = Path.Combine(rootFolder, GetDxfFolderName(dirName));
            string path = Path.Combine(folder, file_name);

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            string layername = string.Empty;
            // Time and Highestwl get their own layers; every other LegendType falls through to the
            // dzone layer.
            if (type == LegendType.Time)
            {
                layername = TimeLayerName;
            }
            else if (type == LegendType.Highestwl)
            {
                layername = HighestwlLayerName;
            }
            else
            {
                layername = DzoneLayerName;
            }

            using (StreamWriter sw = new StreamWriter(path, false, enc))
            {
                DXFfileWriter writer = new DXFfileWriter(sw);
                var headerStr = GetDxfHeader();
                sw.Write(headerStr);

                maxBox max = new maxBox();
                try
                {
                    file.Open();
                    T mesh;
                    while ((mesh = file.ReadLine<T>()) != null)
                    {
                        // The selected value is formatted to three decimals, and WritePolygon
                        // parses it back, so colour lookup sees the rounded value; for example,
                        // 0.4996 becomes "0.500" and is looked up as 0.5.
                        PolyGon pl = new PolyGon { Points = Mesh2Points(mesh), Attr = selector(mesh).ToString("f3") };
                        // Each cell widens the shared box, which then positions both the outline
                        // and the legend.
                        WritePolygon(writer, pl, layername, colorReader, max);
                    }
                }
                finally
                {
                    file.Close();
                }

                /* 枠線描写 */
                outlineDXFWrite(sw, max.minY, max.minX, max.maxY, max.maxX);
                /* 凡例描写 */
                if (type == LegendType.Time)
                {
                    hanreiTimeDXFWirte(sw, colorReader, max.maxY + OutlineMargin[0], max.maxX + OutlineMargin[1]);
                }
                else if (type == LegendType.Highestwl)
                {
                    hanreiHighestwlDXFWirte(sw, colorReader, max.maxY + OutlineMargin[0], max.maxX + OutlineMargin[1]);
                }
                else
                {
                    hanreiDzoneDXFWirte(sw, colorReader, max.maxY + OutlineMargin[0], max.maxX + OutlineMargin[1]);
                }
                sw.Write(data.dxfFut);
            }
            OutputFiles.Add(path);
        }

        /// <summary>
        /// メッシュの4点座標を取得
        /// </summary>
        /// <typeparam name="T">MeshEntity派生型</typeparam>
        /// <param name="mesh">メッシュ</param>
        /// <returns>メッシュの4点座標</returns>
        protected List<dPoint> Mesh2Points<T>(T mesh) where T : MeshEntity
        {
            // The order matters because WritePolygon uses the first and third points as opposite
            // corners, so P1 and P3 must be diagonal to each other.
            return new List<dPoint>
			{
				Coordinate2Point(mesh.P1Coordinate),
				Coordinate2Point(mesh.P2Coordinate),
				Coordinate2Point(mesh.P3Coordinate),
				Coordinate2Point(mesh.P4Coordinate)
			};
        }

        /// <summary>
        /// 座標値変換
        /// </summary>
        /// <param name="coord">変換元座標</param>
        /// <returns>変換結果座標</returns>
        protected dPoint Coordinate2Point(CoordinateEntity coord)
        {
            // Longitude maps to X and latitude to Y; later DXF calls pass Y before X, i.e.
            // latitude first.
            return new dPoint()
            {
                X = coord.Lon,
                Y = coord.Lat
            };
        }

        /// <summary>
        /// DXFにポリゴン（塗りつぶし）を描写
        /// </summary>
        /// <param name="writer">DXFファイル出力オブジェクト</param>
        /// <param name="pl">ポリゴン情報</param>
        /// <param name="layerName">描写対象レイヤ名</param>
        /// <param name="colorReader">色別設定ファイル</param>
        /// <param name="max">描写範囲（枠を描写する為、全ポリゴンを囲む矩形座標幅を保持する）</param>
        /// <returns>エラーなしであれば0を返す</returns>
        private int WritePolygon(DXFfileWriter writer, PolyGon pl, string layerName, ColorReader colorReader, maxBox max)
        {
            // The colour is chosen from the parsed Attr string, so Attr must hold a number that
            // double.Parse accepts in the current culture.
            RGBAColor fillColor = colorReader.getColor(double.Parse(pl.Attr));
            dPoint p1 = pl.Points[0];
            dPoint p2 = pl.Points[2];

            // The solid is drawn as a rectangle between the diagonal corners points[0] and
            // points[2], passed as latitude then longitude.
            if (writer.solidWrite(layerName, fillColor, p1.Y, p1.X, p2.Y, p2.X) != 0)
            {
                // When the write fails, -1 is returned before the box is updated, so that cell
                // does not widen the outline.
                return -1;
            }
            if (max != null)
            {
                // The box is widened using all four points, not only the two corners drawn, so a
                // cell that is not axis-aligned is still fully enclosed.
                max.maxX = Math.Max(max.maxX, pl.Points.Max(p => p.X));
                max.maxY = Math.Max(max.maxY, pl.Points.Max(p => p.Y));
                max.minX = Math.Min(max.minX, pl.Points.Min(p => p.X));
                max.minY = Math.Min(max.minY, pl.Points.Min(p => p.Y));
            }
            return 0;
        }

        /// <summary>
        /// DXFに枠線を描写
        /// </summary>
        /// <param name="sw">DXFファイル出力オブジェクト</param>
        /// <param name="lat1">メッシュ地形データ位置求心値１（緯度）</param>
        /// <param name="long1">メッシュ地形データ位置求心値２（経度）</param>
        /// <param name="lat2">メッシュ地形データ位置求心値３（緯度）</param>
        /// <param name="long2">メッシュ地形データ位置求心値４（経度）</param>
        /// <returns>エラーなしであれば0を返す</returns>
        protected int outlineDXFWrite(StreamWriter sw, double lat1, double long1, double lat2, double long2)
        {
            // Margins are applied per side: index 2 lowers the bottom, 3 moves the left edge west,
            // 0 raises the top and 1 moves the right edge east.
            lat1 -= OutlineMargin[2];
            long1 -= OutlineMargin[3];
            lat2 += OutlineMargin[0];
            long2 += OutlineMargin[1];

            DXFfileWriter writer = new DXFfileWriter();
            RGBAColor col = new RGBAColor
            {
                Red = OutlineColor[0],
                Green = OutlineColor[1],
                Blue = OutlineColor[2]
            };

            // The four lines run clockwise: top edge left to right, right edge downward, bottom
            // edge right to left, and left edge upward. Example: box 35.0–35.1 latitude and
            // 139.0–139.2 longitude with all margins 0.01 draws the rectangle 34.99–35.11 by
            // 138.99–139.21.
            writer.lineWrite(sw, OutlineLayerName, col, lat2, long1, lat2, long2);
            writer.lineWrite(sw, OutlineLayerName, col, lat2, long2, lat1, long2);
            writer.lineWrite(sw, OutlineLayerName, col, lat1, long2, lat1, long1);
            writer.lineWrite(sw, OutlineLayerName, col, lat1, long1, lat2, long1);

            return 0;
        }

        /// <summary>
        /// DXFに凡例を描写
        /// </summary>
        /// <param name="sw">DXFファイル出力オブジェクト</param>
        /// <param name="depthColorReader">浸水深色別設定ファイル内容</param>
        /// <param name="speedColorReader">流速色別設定ファイル内容</param>
        /// <param name="lat1">頂上位置の後退幅（緯度）</param>
        /// <param name="long1">頂上位置の後退幅（経度）</param>
        /// <returns>エラーなしであれば0を返す</returns>
        protected int hanreiDXFWirte(StreamWriter sw, ColorReader depthColorReader, ColorReader speedColorReader, double lat1, double long1)
        {
            DXFfileWriter writer = new DXFfileWriter();

            // This text colour is used only for the two captions; each range label is drawn in its
            // own box colour.
            RGBAColor col = new RGBAColor();
            col.Red = LegendTextColor[0];
            col.Green = LegendTextColor[1];
            col.Blue = LegendTextColor[2];

            // The caption starts one box width (0.00063) right of the outline's corner, and the
            // colour boxes sit one more box width to the right.
            long1 += 0.00063;

            List<ColorReader.ColorBox> depthColorsList = depthColorReader.GetColorList();
            writer.textWrite(sw, DepthLegendLayerName, col, DepthLegendCaption, 0.00063, lat1, long1);
            long1 += 0.00063;

            // The loop starts at index 1, so the first entry of the colour list never gets a
            // legend row. Each row steps down 0.00073, which is one box height of 0.00063 plus a
            // 0.0001 gap; with four entries, three rows span 0.00219.
            for (int i = 1; i < depthColorsList.Count; i++)
            {
                lat1 -= 0.00073;

                RGBAColor colorbox = depthColorsList[i];
                writer.solidWrite(sw, DepthLegendLayerName, colorbox, lat1, long1, lat1 + 0.00063, long1 + 0.00063);

                string str;
                // A ToRange of double.MaxValue marks the open-ended top band. It gets a "from～"
                // label, for example "3.0ｍ～", instead of "0.5～1.0ｍ".
                if (depthColorsList[i].ToRange == double.MaxValue)
                {
                    str = depthColorsList[i].FromRange.ToString("f1") + "ｍ～";
                }
                else
                {
                    str = depthColorsList[i].FromRange.ToString("f1") + "～" + depthColorsList[i].ToRange.ToString("f1") + "ｍ";
                }
                str = DXFfileWriter.han2zen(str);

                // The label sits right of the box, offset by the box width plus LegendTextMargin,
                // and uses the same height of 0.00063.
                writer.textWrite(sw, DepthLegendLayerName, colorbox, str, 0.00063, lat1, long1 + 0.00063 + LegendTextMargin);
            }

            // A gap of two box heights separates the depth block from the speed block, and the
            // column moves back one box width so the speed caption lines up with the depth
            // caption.
            lat1 -= 0.00126;
            long1 -= 0.00063;

            List<ColorReader.ColorBox> speedColorsList = speedColorReader.GetColorList();
            writer.textWrite(sw, SpeedLegendLayerName, col, SpeedLegendCaption, 0.00063, lat1, long1);
            long1 += 0.00063;

            // The speed rows follow the depth row layout, also skipping the first list entry, with
            // "（ｍ／ｓ）" as the unit text.
            for (int i = 1; i < speedColorsList.Count; i++)
            {
                lat1 -= 0.00073;

                RGBAColor colorbox = speedColorsList[i];
                writer.solidWrite(sw, SpeedLegendLayerName, colorbox, lat1, long1, lat1 + 0.00063, long1 + 0.00063);

                string str;
                if (speedColorsList[i].ToRange == double.MaxValue)
                {
                    str = speedColorsList[i].FromRange.ToString("f1") + "（ｍ／ｓ）～";
                }
                else
                {
                    str = speedColorsList[i].FromRange.ToString("f1") + "～" + speedColorsList[i].ToRange.ToString("f1") + "（ｍ／ｓ）";
                }
                str = DXFfileWriter.han2zen(str);

                writer.textWrite(sw, SpeedLegendLayerName, colorbox, str, 0.00063, lat1, long1 + 0.00063 + LegendTextMargin);
            }

            return 0;
        }

        /// <summary>
        /// 描写矩形座標格納クラス
        /// </summary>
        protected class maxBox
        {
            /// <summary>
            /// Holds the running extent of the drawn cells in the same X = longitude, Y = latitude
            /// space as dPoint; WritePolygon widens it and the outline and legend read it.
            /// </summary>
            public double minX;
            public double maxX;
            public double minY;
            public double maxY;

            /// <summary>
            /// The minimums start at double.MaxValue so the first Math.Min call takes the cell's
            /// value; the maximums start at the field default of zero.
            /// </summary>
            public maxBox()
            {
                minX = double.MaxValue;
                minY = double.MaxValue;
            }
        }
    }
}
