/*
 * Turns flood mesh CSV rows into polygon shapefiles. Each mesh row becomes one polygon: its
 * corners come from the mesh coordinates, and its dbf attributes hold either depth and speed
 * values or timing values, together with their color ranks. ConvertShape and ConvertTimeShape walk
 * every case of a folder and skip any case whose conversion history already lists output. For the
 * other cases they open the CSV and hand it to WriteDepthShape or WriteTimeShape, and the MaxAll
 * methods do the same for a single file without the history check. The write helpers share one
 * dictionary of writers keyed by mesh group; CreateWriter opens each writer on first use, each is
 * terminated after the last row and always closed in a finally. Files written for a case collect
 * in ShapeFiles, which the case loops record into the history and then clear, while closed writer
 * names and reused outputs go to OutputFiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data;
using System.Threading;
using SinsuiCore.Utility;
using static SinsuiCore.Utility.FileSplitInfo;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Entities;
using MeshLib.Entity;

namespace SinsuiCore.Converter.Mesh
{
    /// <summary>
    /// メッシュ変換
    /// </summary>
    public class Mesh2Shape : ShapeConverter
    {
        /// <summary>
        /// Passed with every history lookup and every history record below, so each stored
        /// conversion record carries this number.
        /// </summary>
        public const int ConvertVersion = 0;

        /// <summary>
        /// Decimal places for altitude text; equal to the 2 decimals declared for the 標高 dbf field
        /// in SetDbfAltitude.
        /// </summary>
        protected const int ElevationDecimalLen = 2;
        /// <summary>
        /// Decimal places for depth text; equal to the 3 decimals declared for the 浸水深 dbf field.
        /// </summary>
        protected const int DepthDecimalLen = 3;
        /// <summary>
        /// Used for flow speed in both the depth and the time attributes, matching the 3 decimals
        /// of the speed dbf fields.
        /// </summary>
        protected const int SpeedDecimalLen = 3;


        #region constructor

        public Mesh2Shape(CancellationTokenSource cancel)
            : base(cancel)
        { }

        #endregion

        #region Breakpoint

        /// <summary>
        /// Hook called by ConvertShape after the case definition passes its format check; here it
        /// writes nothing and returns 0, and an override that returns -1 stops ConvertShape before
        /// any case is read.
        /// </summary>
        public virtual int ConvertBreakpointShape(FolderEntity folder, CaseDefineHeaderEntity header, string folderPath)
        {
            return 0;
        }
        #endregion


        #region Depth shape

        /// <summary>
        /// Loads both color rank tables first; if ReadColor gives null for either file, the method
        /// returns -1 before any progress report or file work. The file paths are still passed on
        /// because they are stored in the conversion history.
        /// </summary>
        public int ConvertShape(
            string breakPointPath,
		    FolderEntity folder,
            string speedcolorfile,
		    string depthcolorfile,
		    FileSplit outputMode)
	    {
            ColorReader speedColor = ReadColor(speedcolorfile);
            if (speedColor == null)
            {
                return -1;
            }

            ColorReader depthColor = ReadColor(depthcolorfile);
            if (depthColor == null)
            {
                return -1;
            }

            return ConvertShape(breakPointPath, folder, speedcolorfile, depthcolorfile, speedColor, depthColor, outputMode);
        }

        /// <summary>
        /// Converts every case listed in the case definition under breakPointPath. Progress goes 0,
        /// 5, 10, then rises from 10 per case, and ends at 100. Returns -1 on a bad case
        /// definition, a failed breakpoint conversion or a failed shapefile write, otherwise 0.
        /// </summary>
        public int ConvertShape(
            string breakPointPath,
            FolderEntity folder,
            string speedcolorfile,
            string depthcolorfile,
            ColorReader speedCr,
            ColorReader depthCr,
            FileSplit outputMode)
        {
            NotifyProgress(breakPointPath, 0);

            // ファイルパスの作成
            string caseDefFile = Path.Combine(breakPointPath, GetCaseDefFileName());
            string shapeFolder = Path.Combine(breakPointPath, GetShapeFolderName(folder.Name));
            // This folder is named from folder.Name, while WriteDepthShape names its own folder
            // from the last segment of breakPointPath.
            CreateFolder(shapeFolder);
            // Any exception ConfirmCancel raises here is outside the per-case catch, so it reaches
            // the caller instead of skipping a case; the same holds for the checks at 103 and 115.
            ConfirmCancel();

            NotifyProgress(caseDefFile, 5);

            // case define ファイル
            CsvCaseDefineFile caseDef = GetCaseDefineFileInstance(caseDefFile);

            // case define の Format のチェック
            var checkResult = caseDef.CheckFormat();
            // Only the entries whose Result is not OK are converted and kept in MeshReadErrors,
            // and the method stops before any case is read.
            if (!IsOk(checkResult))
            {
                // Form の取次ぎ可能なエラー情報に変換して保存
                MeshReadErrors.AddRange(checkResult.
                    Where(c => c.Result != ResultCode.OK).
                    Select(c => ConvertError(c)));
                return -1;
            }

            ConfirmCancel();

            // 破堤点 shape をコンバート
            if (-1 == ConvertBreakpointShape(folder, caseDef.Entity.Header, breakPointPath))
            {
                return -1;
            }

            // Cleared so that the history record of the first newly converted case holds only that
            // case's files.
            ShapeFiles.Clear();
            BinLastCheckedInfoFile lastCheckedFile = new BinLastCheckedInfoFile(breakPointPath);
            // Becomes true once any case is newly converted; the history file is written only in
            // that case.
            bool writeFlag = false;

            ConfirmCancel();

            NotifyProgress(caseDefFile, 10);
            // CalcStep receives the case count and 90, the span left between the 10 reported above
            // and the final 100; each case reports before adding its step, so the first case
            // reports 10.
            double step = CalcStep(caseDef.Entity.Cases.Count, 90);
            double progress = 0;

            // 各ケースの読み込み
            string csvFolder = Path.Combine(breakPointPath, GetCsvFolderName(folder.Name));
            foreach (CaseEntity Case in caseDef.Entity.Cases)
            {
                try
                {
                    // Inside the try, an OperationCanceledException from this check or from later
                    // work on the case is caught below, and only this case is skipped.
                    this.ConfirmCancel();
                    string filePath = Path.Combine(csvFolder, Case.FileName);  // ファイルパスの作成

                    NotifyProgress(filePath, (int)(10 + progress));
                    progress = progress + step;

                    // 代表メッシュコードを作成する
                    string lastMeshcode =
                        new CsvCaseDepthFile(filePath).GetRepresentMeshcode<DepthMeshEntity>();
                    // A null code means the CSV yielded no mesh, so the case gets neither shapes
                    // nor a history entry; a non-null code is passed both to the history lookup
                    // and to the group split in WriteDepthShape.
                    if (lastMeshcode == null)
                    {
                        // メッシュを１つも読み込めなかった
                        //  => このケースは変換対象外
                        continue;
                    }

                    // 変換済みであるかを取得
                    IList<string> files = lastCheckedFile.GetLastConvertedOK(
                        filePath,
                        ConvertVersion,
                        LastConvertedType.Shape,
                        LastConvertedType.ShapeSplit,
                        0,
                        outputMode,
                        lastMeshcode);
                    // A non-empty list is taken as meaning the case is already converted: no
                    // shapefile is rewritten and the listed files are reported instead.
                    if (files.Count > 0)
                    {
                        // 変換済みだった
                        //  => 出力済みファイルの一覧を作成する

                        IList<string> shapes = new List<string>();
                        foreach (var file in files)
                        {
                            // Dropping the extension folds a shapefile's companion files into one
                            // base path; for example out/A_1.shp and out/A_1.dbf both give
                            // out/A_1, which is added only once.
                            string shapeFilePath =
                                Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file));

                            if (!shapes.Contains(shapeFilePath))
                            {
                                shapes.Add(shapeFilePath);
                            }
                        }
                        // Reused outputs go straight to OutputFiles, and ShapeFiles is left
                        // untouched for this case.
                        this.OutputFiles.AddRange(shapes);
                    }
                    else
                    {
                        // 変換済みではなかった

                        // csv ファイルを開く
                        CsvCaseDepthFile csv = new CsvCaseDepthFile(filePath);
                        // The finally closes the CSV whether the write succeeds, returns -1 or
                        // throws.
                        try
                        {
                            csv.Open();

                            // shape ファイルの出力
                            if (-1 ==
                                this.WriteDepthShape<CsvCaseDepthFile>(csv, breakPointPath, speedCr, depthCr, outputMode, lastMeshcode)) 
                            {
                                // Returning here skips lastCheckedFile.Write below, so this method
                                // does not write out the records added for earlier cases in this
                                // call.
                                return -1;
                            }

                            // 変換要求を記録
                            lastCheckedFile.AddShapeConvertedOK(
                                filePath,
                                ConvertVersion,
                                LastConvertedType.Shape,
                                LastConvertedType.ShapeSplit,
                                0,
                                this.ShapeFiles,
                                new string[] { speedcolorfile, depthcolorfile });
                            // The record made just above stores the files in ShapeFiles together
                            // with both color file paths; clearing ShapeFiles afterwards keeps the
                            // next case's record limited to its own files.
                            writeFlag = true;
                            this.ShapeFiles.Clear();
                        }
                        finally
                        {
                            csv.Close();
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    continue;
                }
                finally
                {
                    // Runs after every case, including skipped, reused, cancelled and failed ones,
                    // forcing a full collection before the next case starts.
                    GC.Collect();   /* collect all generations */
                }
            }

            // If every case was skipped or reused, the history file is left as it was on disk.
            if (writeFlag)
            {
                // 最終チェック履歴情報の書き込み
                lastCheckedFile.Write();
            }

            NotifyProgress(null, 100);
            return 0;
        }

        /// <summary>
        /// Single-file counterpart of the color-loading ConvertShape overload; a null color table
        /// for either file returns -1 before the CSV is opened.
        /// </summary>
        public int ConvertMaxAllShape(
            string csvFilePath,
            string destFolderPath,
            string speedcolorfile,
            string depthcolorfile,
            FileSplit outputMode,
            string representMeshcode)
        {
            ColorReader speedCr = ReadColor(speedcolorfile);
            if (speedCr == null)
            {
                return -1;
            }
            ColorReader depthCr = ReadColor(depthcolorfile);
            if (depthCr == null)
            {
                return -1;
            }
            return ConvertMaxAllShape(csvFilePath, destFolderPath, speedCr, depthCr, outputMode, representMeshcode);
        }

        /// <summary>
        /// Writes one max-all CSV under destFolderPath without consulting or updating the
        /// conversion history and without progress reports. The output lands in ShapeFiles and
        /// OutputFiles, and this method never clears either list.
        /// </summary>
        public int ConvertMaxAllShape(
            string csvFilePath,
            string destFolderPath,
            ColorReader speedCr,
            ColorReader depthCr,
            FileSplit outputMode,
            string representMeshcode)
        {
            // csv ファイルを開く
            CsvMaxAllFile csv = new CsvMaxAllFile(csvFilePath);
            try
            {
                csv.Open();

                // shape ファイルの出力
                if (-1 ==
                    this.WriteDepthShape<CsvMaxAllFile>(csv, destFolderPath, speedCr, depthCr, outputMode, representMeshcode))
                {
                    return -1;
                }
            }
            finally
            {
                csv.Close();
            }
            return 0;
        }

        /// <summary>
        /// Streams every row of the open CSV into per-group polygon shapefiles inside a folder
        /// named from the last segment of destFolderPath; for example, out/P01 gives
        /// GetShapeFolderName("P01") inside out/P01. Returns -1 with WriteError set on the first
        /// write or terminate failure, and every writer opened is closed either way.
        /// </summary>
        private int WriteDepthShape<T>(
            T csv,
            string destFolderPath,
            ColorReader speedCr,
            ColorReader depthCr,
            FileSplit outputMode,
            string representMeshcode)
            where T : CsvCaseDepthFile
        {
            // shape ファイルの出力フォルダの作成
            string shapeFolder = Path.Combine(destFolderPath, this.GetShapeFolderName(Path.GetFileName(destFolderPath)));
            this.CreateFolder(shapeFolder);

            // shape ファイルの準備
            IDictionary<string, ShapefileWriter> shpWriters = new Dictionary<string, ShapefileWriter>();
            try
            {
                // データをすべて読み込む
                dbfSetting ds = null;
                while (true)
                {
                    this.ConfirmCancel();

                    // 1行分を読み込む
                    DepthMeshEntity mesh = csv.ReadLine<DepthMeshEntity>();
                    // A null row ends the loop; if the CSV has no rows, ds stays null, no writer
                    // is created, and the method returns 0 without adding any files.
                    if (mesh == null)
                    {
                        break;
                    }

                    // The layout is built once and shared by all writers, so the mesh code of
                    // every later row goes into a MESH field sized to the first row's code length.
                    if (ds == null)
                    {
                        // dbf ファイルの出力設定を作成する
                        //  => 最初のメッシュのメッシュコードの長さを基準にする
                        ds = this.CreateDbfDepthSpeed<DepthMeshEntity>(mesh);
                    }

                    // このメッシュを出力すべきメッシュリストを取得
                    List<string> groups = Util.GetOutputMeshGroupList<DepthMeshEntity>(mesh, outputMode, representMeshcode);
                    // Depending on the split mode, a mesh may belong to several groups and is then
                    // written once to each group's file; an empty list writes it nowhere.
                    foreach (string group in groups)
                    {
                        // このメッシュのライター取得
                        ShapefileWriter shpWriter = this.CreateWriter(
                            group,
                            csv.FilePath,
                            shapeFolder,
                            ShapeTypes.Polygon,
                            ds,
                            shpWriters);

                        // 浸水深ランクの計算
                        ColorReader cr = depthCr;
                        int depthRank = cr.getRank(mesh.FloodDepth);

                        // 流速ランクの計算
                        cr = speedCr;
                        int speedRank = cr.getRank(mesh.FlowSpeed);

                        // メッシュを shape の点直列に変換
                        ShapePolyGon shp = this.DepthSpeedMesh2Polygon(mesh, depthRank, speedRank);

                        // 書き込む
                        if (-1 == shpWriter.WritePolygon(shp))
                        {
                            // The writer's message is copied to WriteError for the caller, and the
                            // finally below still closes every writer opened so far.
                            this.WriteError = shpWriter.ErrorMessage;
                            return -1;
                        }
                    }
                }

                // すべてのライターを終了する
                if (-1 == this.TerminateShapeWriters(shpWriters))
                {
                    // Terminating happens in a separate pass after the last row, so each writer
                    // completes its file only once all of its polygons are written.
                    return -1;
                }

                // shape ライターから出力されたファイルを追加
                foreach (ShapefileWriter shpWriter in shpWriters.Values)
                {
                    // ShapeFiles is filled only after every writer has terminated successfully.
                    this.ShapeFiles.AddRange(shpWriter.GetShapeFiles());
                }
            }
            finally
            {
                // Closing also adds each writer's OutputFileName to OutputFiles, on success and on
                // failure alike.
                this.CloseShapeWriters(shpWriters);
            }

            return 0;
        }

        /// <summary>
        /// 浸水深／流速用dbf設定項目を作成する
        /// </summary>
        /// <typeparam name="T">変換元の構造</typeparam>
        /// <param name="mesh">変換元</param>
        /// <returns></returns>
        protected dbfSetting CreateDbfDepthSpeed<T>(T mesh)
            where T : MeshEntity
        {
            // Cast to byte for the dbf field width; for example, a 10-character code gives a
            // numeric MESH field of width 10.
            byte lenmesh = (byte)mesh.MeshCode.Length;

            return CreateDbfDepthSpeed(lenmesh);
        }

        /// <summary>
        /// The field order must match the attribute order in DepthSpeedMesh2Polygon (MESH, 標高, 浸水深,
        /// 浸水深ﾗﾝｸ, 流速, 流速ﾗﾝｸ, six fields). The attribute list carries no names, so position alone
        /// pairs each value with its field.
        /// </summary>
        protected dbfSetting CreateDbfDepthSpeed(byte meshcodeLength)
        {
            dbfSetting dataset = new dbfSetting();

            //メッシュコード
            this.SetDbfMeshcode(dataset, meshcodeLength);

            // 標高
            this.SetDbfAltitude(dataset);

            // 浸水深
            this.SetDbfDepth(dataset);

            // 流速
            this.SetDbfSpeed(dataset);

            return dataset;

        }

        /// <summary>
        /// 洪水メッシュを SHP の 浸水深／流速 ポリゴンに変換する
        /// </summary>
        /// <param name="mesh">浸水深／流速 の洪水メッシュ</param>
        /// <param name="depthCr">浸水深の色設定</param>
        /// <param name="speedCr">流速の色設定</param>
        /// <returns></returns>
        protected ShapePolyGon DepthSpeedMesh2Polygon(DepthMeshEntity mesh, ColorReader depthCr, ColorReader speedCr)
        {
            // This overload takes the depth table before the speed table, the reverse of the
            // ConvertShape parameters; both ranks come from the raw depth and speed values.
            int rankd = depthCr.getRank(mesh.FloodDepth);
            int ranks = speedCr.getRank(mesh.FlowSpeed);
            return DepthSpeedMesh2Polygon(mesh, rankd,ranks);
        }

        /// <summary>
        /// Builds one polygon from the mesh corners and six attribute strings, with decimals taken
        /// from the constants above; for example, altitude 12.3456 becomes "12.35" and depth 0.5
        /// becomes "0.500".
        /// </summary>
        protected ShapePolyGon DepthSpeedMesh2Polygon(DepthMeshEntity mesh, int depthRank,int speedRank)
        {
            ShapePolyGon shp = new ShapePolyGon();

            shp.Points = this.Coordinate2Point<DepthMeshEntity>(mesh);

            // 浸水深／流速
            shp.Attr = new List<string>();
            shp.Attr.Add(mesh.MeshCode.ToString());
            shp.Attr.Add(ToDecimalString(mesh.Altitude, ElevationDecimalLen));
            shp.Attr.Add(ToDecimalString(mesh.FloodDepth, DepthDecimalLen));
            shp.Attr.Add(depthRank.ToString());
            shp.Attr.Add(ToDecimalString(mesh.FlowSpeed, SpeedDecimalLen));
            shp.Attr.Add(speedRank.ToString());

            return shp;
        }

        #endregion

        #region Time shape

        /// <summary>
        /// Loads the time color table; a null result returns -1 before any progress report.
        /// </summary>
        public int ConvertTimeShape(string rootFolder, string timecolorfile, FileSplit outputMode)
        {
            ColorReader timeCr = ReadColor(timecolorfile);
            if (timeCr == null)
            {
                return -1;
            }

            return ConvertTimeShape(rootFolder, timecolorfile, timeCr, outputMode);
        }

        /// <summary>
        /// Takes the case list from WL_STATION.CSV in rootFolder rather than from a case
        /// definition, and writes no breakpoint output. Progress reports 0, then jumps to 10 at the
        /// first case with no 5 step in between.
        /// </summary>
        public int ConvertTimeShape(string rootFolder, string timecolorfile, ColorReader timeCr, FileSplit outputMode)
        {
            NotifyProgress(rootFolder, 0);

            BinLastCheckedInfoFile lastCheckedFile = new BinLastCheckedInfoFile(rootFolder);
            bool writeFlag = false;

            // wslist ファイルからケース一覧を取得
            string wlstation = Path.Combine(rootFolder, "WL_STATION.CSV");
            // The reader type comes from GetWlStationFileInstance, which a subclass may override.
            CsvWlStationFile wl = GetWlStationFileInstance(wlstation);
            List<string> caseList = wl.LoadCases();


            double step = CalcStep(caseList.Count, 90);
            double progress = 0;

            // 各ケースの読み込み
            string csvFolder = Path.Combine(rootFolder, this.GetCsvFolderName(FolderIdTime));
            foreach (string Case in caseList)
            {
                try
                {
                    this.ConfirmCancel();

                    // For example, case "C01" maps to "C01_" followed by FolderIdTime and ".CSV"
                    // inside the time CSV folder.
                    string fileName = string.Format("{0}_{1}.CSV", Case, FolderIdTime);
                    string filePath = Path.Combine(csvFolder, fileName);  // ファイルパスの作成

                    NotifyProgress(filePath, (int)(10 + progress));
                    progress = progress + step;

                    // 代表メッシュコードを作成する
                    string lastMeshcode = new CsvCaseTimeFile(filePath).GetRepresentMeshcode<TimeMeshEntity>();
                    if (lastMeshcode == null)
                    {
                        // メッシュを１つも読み込めなかった
                        //  => このケースは変換対象外
                        continue;
                    }

                    // 変換済みであるかを取得
                    IList<string> files = lastCheckedFile.GetLastConvertedOK(
                        filePath,
                        Mesh2Shape.ConvertVersion,
                        LastConvertedType.Shape,
                        LastConvertedType.ShapeSplit,
                        0,
                        outputMode,
                        lastMeshcode);
                    // Same reuse rule as the depth loop: a non-empty list means no rewrite, and
                    // the listed files, with extensions dropped and duplicates removed, go to
                    // OutputFiles.
                    if (files.Count > 0)
                    {
                        // 変換済みだった
                        //  => 出力済みファイルの一覧を作成する

                        IList<string> shapes = new List<string>();
                        foreach (var file in files)
                        {
                            string shapeFilePath =
                                Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file));

                            if (!shapes.Contains(shapeFilePath))
                            {
                                shapes.Add(shapeFilePath);
                            }
                        }
                        this.OutputFiles.AddRange(shapes);
                    }
                    else
                    {
                        // 変換済みではなかった

                        // csv ファイルを開く
                        CsvCaseTimeFile csv = new CsvCaseTimeFile(filePath);
                        try
                        {
                            csv.Open();

                            // shape ファイルの出力
                            if (-1 ==
                                this.WriteTimeShape<CsvCaseTimeFile>(csv, rootFolder, FolderIdTime, timeCr, outputMode, lastMeshcode))
                            {
                                return -1;
                            }
                        }
                        finally
                        {
                            csv.Close();
                        }

                        // 変換要求を記録
                        lastCheckedFile.AddShapeConvertedOK(
                            filePath,
                            Mesh2Shape.ConvertVersion,
                            LastConvertedType.Shape,
                            LastConvertedType.ShapeSplit,
                            0,
                            this.ShapeFiles,
                            new string[] { timecolorfile });
                        // The record above stores ShapeFiles with only the time color file path,
                        // and the clear keeps the next case's record separate. Here the record is
                        // added after the CSV is closed, whereas the depth loop adds it before
                        // closing.
                        writeFlag = true;
                        this.ShapeFiles.Clear();
                    }
                }
                catch (OperationCanceledException)
                {
                    continue;
                }
                finally
                {
                    // Runs after every case, whatever its outcome.
                    GC.Collect();   /* collect all generations */
                }
            }

            // The history file is written only when at least one case was newly converted in this
            // call.
            if (writeFlag)
            {
                lastCheckedFile.Write();
            }

            NotifyProgress(null, 100);
            return 0;
        }

        /// <summary>
        /// Single-file counterpart of the time conversion; a null color table returns -1 before the
        /// CSV is opened.
        /// </summary>
        public int ConvertMaxAllTimeShape(
            string csvFilePath,
            string destFolderPath,
            string timecolorfile,
            FileSplit outputMode,
            string representMeshcode)
        {
            ColorReader timeCr = ReadColor(timecolorfile);
            if (timeCr == null)
            {
                return -1;
            }

            return ConvertMaxAllTimeShape(csvFilePath, destFolderPath, timeCr, outputMode, representMeshcode);
        }

        /// <summary>
        /// Passes the last segment of destFolderPath as the folder prefix, so the shape folder
        /// follows the same naming rule as the depth max-all path; the history is not touched.
        /// </summary>
        public int ConvertMaxAllTimeShape(
            string csvFilePath,
            string destFolderPath,
            ColorReader timeCr,
            FileSplit outputMode,
            string representMeshcode)
        {
            // csv ファイルを開く
            CsvMaxAllTimeFile csv = new CsvMaxAllTimeFile(csvFilePath);
            try
            {
                csv.Open();

                // shape ファイルの出力
                if (-1 ==
                    this.WriteTimeShape<CsvMaxAllTimeFile>(
                        csv,
                        destFolderPath,
                        Path.GetFileName(destFolderPath),
                        timeCr,
                        outputMode,
                        representMeshcode))
                {
                    return -1;
                }
            }
            finally
            {
                csv.Close();
            }
            return 0;
        }

        /// <summary>
        /// shape ファイルの出力を共通化させるための関数
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="csv"></param>
        /// <param name="destFolderPath"></param>
        /// <param name="shpFolderPrefix"></param>
        /// <param name="timeCr"></param>
        /// <param name="outputMode"></param>
        /// <param name="representMeshcode"></param>
        /// <returns></returns>
        private int WriteTimeShape<T>(
            T csv,
            string destFolderPath,
            string shpFolderPrefix,
            ColorReader timeCr,
            FileSplit outputMode,
            string representMeshcode)
            where T : CsvCaseTimeFile
        {
            // shape ファイルの出力フォルダの作成
            string shapeFolder = Path.Combine(destFolderPath, this.GetShapeFolderName(shpFolderPrefix));
            // Same streaming scheme as WriteDepthShape, but the folder name comes from
            // shpFolderPrefix: the per-case loop passes FolderIdTime and the max-all path passes
            // the last segment of destFolderPath.
            this.CreateFolder(shapeFolder);

            // shape ファイルの準備
            IDictionary<string, ShapefileWriter> shpWriters = new Dictionary<string, ShapefileWriter>();
            try
            {
                // データをすべて読み込む
                dbfSetting ds = null;
                while (true)
                {
                    this.ConfirmCancel();

                    // 1行分を読み込む
                    TimeMeshEntity mesh = csv.ReadLine<TimeMeshEntity>();
                    if (mesh == null)
                    {
                        break;
                    }

                    // Built once from the first row, giving the thirteen-field time layout with
                    // MESH sized to that row's code length.
                    if (ds == null)
                    {
                        // dbf ファイルの出力設定を作成する
                        //  => 最初のメッシュのメッシュコードの長さを基準にする
                        ds = this.CreateDbfTime<TimeMeshEntity>(mesh);
                    }

                    // このメッシュを出力すべきメッシュリストを取得
                    List<string> groups = Util.GetOutputMeshGroupList<TimeMeshEntity>(mesh, outputMode, representMeshcode);
                    foreach (string group in groups)
                    {
                        // このメッシュのライター取得
                        ShapefileWriter shpWriter = this.CreateWriter(
                            group,
                            csv.FilePath,
                            shapeFolder,
                            ShapeTypes.Polygon,
                            ds,
                            shpWriters);

                        // 浸水時間ランクの計算
                        ColorReader cr = timeCr;
                        // The time rank is derived from DrainContinueTime05, the value written
                        // into the 0.5m浸水継続時間 field just before the rank.
                        int timeRank = cr.getRank(mesh.DrainContinueTime05);

                        // メッシュを shape の点直列に変換
                        ShapePolyGon shp = this.TimeMesh2Polygon(mesh, timeRank);

                        // 書き込む
                        if (-1 == shpWriter.WritePolygon(shp))
                        {
                            this.WriteError = shpWriter.ErrorMessage;
                            return -1;
                        }
                    }
                }

                // すべてのライターを終了する
                if (-1 == this.TerminateShapeWriters(shpWriters))
                {
                    return -1;
                }

                // shape ライターから出力されたファイルを追加
                foreach (ShapefileWriter shpWriter in shpWriters.Values)
                {
                    this.ShapeFiles.AddRange(shpWriter.GetShapeFiles());
                }
            }
            finally
            {
                this.CloseShapeWriters(shpWriters);
            }

            return 0;
        }

        /// <summary>
        /// 浸水時間用dbf設定項目を作成する
        /// </summary>
        /// <typeparam name="T">変換元の構造</typeparam>
        /// <param name="mesh">変換元</param>
        /// <returns></returns>
        protected dbfSetting CreateDbfTime<T>(T mesh)
            where T : MeshEntity
        {
            byte lenmesh = (byte)mesh.MeshCode.Length;

            return CreateDbfTime(lenmesh);
        }

        /// <summary>
        /// The field order must match TimeMesh2Polygon's attribute list: MESH, eight timing and
        /// depth fields, 浸水時間ﾗﾝｸ, then the three speed fields, thirteen in all.
        /// </summary>
        protected dbfSetting CreateDbfTime(byte meshcodeLength)
        {
            dbfSetting dataset = new dbfSetting();

            //メッシュコード
            this.SetDbfMeshcode(dataset, meshcodeLength);

            // 時間
            this.SetDbfTime(dataset);

            return dataset;
        }

        /// <summary>
        /// 洪水メッシュを SHP の 浸水時間 ポリゴンに変換する
        /// </summary>
        /// <param name="mesh">最高水位到達時間 の洪水メッシュ</param>
        /// <param name="timeCr">浸水時間の色設定</param>
        /// <returns></returns>
        protected ShapePolyGon TimeMesh2Polygon(TimeMeshEntity mesh, ColorReader timeCr)
        {
            int rankt = timeCr.getRank(mesh.DrainContinueTime05);

            return this.TimeMesh2Polygon(mesh, rankt);
        }

        protected ShapePolyGon TimeMesh2Polygon(TimeMeshEntity mesh, int timeRank)
        {
            // Missing times become "0" and missing X or Y speeds become "0.000"; a present X or Y
            // speed uses default double text, so 1.2 stays "1.2" rather than becoming "1.200".
            ShapePolyGon shp = new ShapePolyGon();

            shp.Points = this.Coordinate2Point<TimeMeshEntity>(mesh);

            // 浸水時間
            shp.Attr = new List<string>();
            shp.Attr.Add(mesh.MeshCode.ToString());
            shp.Attr.Add(this.ToNullableString(mesh.FloodStartTime));
            // Written with default double text, unlike MaxFlowSpeed below, which is fixed to three
            // decimals.
            shp.Attr.Add(mesh.FloodMaxDepth.ToString());
            shp.Attr.Add(this.ToNullableString(mesh.FloodMaxDepthTime));
            shp.Attr.Add(this.ToNullableString(mesh.DrainTime05));
            shp.Attr.Add(this.ToNullableString(mesh.DrainTime03));
            shp.Attr.Add(this.ToNullableString(mesh.DrainTime005));
            shp.Attr.Add(this.ToNullableString(mesh.DrainTime001));
            shp.Attr.Add(mesh.DrainContinueTime05.ToString());
            shp.Attr.Add(timeRank.ToString());
            shp.Attr.Add(this.ToDecimalString(mesh.MaxFlowSpeed, SpeedDecimalLen));
            shp.Attr.Add(this.ToNullableString(mesh.MaxFlowSpeedX, SpeedDecimalLen));
            shp.Attr.Add(this.ToNullableString(mesh.MaxFlowSpeedY, SpeedDecimalLen));

            return shp;
        }

        #endregion

        /// <summary>
        /// 洪水メッシュをシェープファイルに書き込むライターを取得する
        /// </summary>
        /// <param name="group">メッシュグループ</param>
        /// <param name="csvFilePath">キーとする csv ファイルのパス</param>
        /// <param name="shpFolder">shape ファイルのフォルダパス</param>
        /// <param name="shapeType">shape タイプ</param>
        /// <param name="ds">dbf 設定</param>
        /// <param name="writers">ライター管理用の辞書</param>
        /// <returns></returns>
        private ShapefileWriter CreateWriter(string group, string csvFilePath, string shpFolder, ShapeTypes shapeType, dbfSetting ds, IDictionary<string, ShapefileWriter> writers)
        {
            // Returns the cached writer for the group when one exists. Otherwise a new writer is
            // opened, given its dbf setup and stored under the group key, so within one dictionary
            // each group gets exactly one shapefile.
            ShapefileWriter shpWriter;
            if (writers.ContainsKey(group))
            {
                // 前回のデータを使用
                shpWriter = writers[group];
            }
            else
            {
                // shape ファイルライター作成

                // shape ファイルパスを作成する
                string path = this.MakeShapeFilePath (csvFilePath, shpFolder, group);

                // ライターを作成して初期化
                shpWriter = new ShapefileWriter (path, shapeType, ds);
                // The writer is opened and its dbf initialised before it is stored, so every
                // writer in the dictionary is ready for WritePolygon.
                shpWriter.ShapeFileOpen ();
                shpWriter.InitDbf ();

                // リストに追加
                writers.Add(group, shpWriter);
            }
            return shpWriter;
        }

        /// <summary>
        /// shape ライターを終了する
        /// </summary>
        /// <param name="writers">shape ライター</param>
        /// <returns>0: 成功, -1: 失敗</returns>
        private int TerminateShapeWriters(IDictionary<string, ShapefileWriter> writers)
        {
            // Stops at the first failure; the writers after it are not terminated, but
            // CloseShapeWriters still closes them.
            foreach (KeyValuePair<string, ShapefileWriter> item in writers)
            {
                // ヘッダの更新などの処理を行い、shape ファイルの書き込みを完了する
                if (-1 == item.Value.Terminate())
                {
                    this.WriteError = item.Value.ErrorMessage;
                    return -1;
                }
            }
            return 0;
        }

        /// <summary>
        /// shape ライターを閉じる
        /// </summary>
        /// <param name="writers">shape ライター</param>
        private void CloseShapeWriters(IDictionary<string, ShapefileWriter> writers)
        {
            // shape ライターを閉じる
            foreach (KeyValuePair<string, ShapefileWriter> item in writers)
            {
                item.Value.ShapeFileClose();
                this.OutputFiles.Add(item.Value.OutputFileName);
            }
            // The whole list is sorted, so OutputFiles stays ordered by path text across all
            // earlier calls, not just this batch.
            OutputFiles.Sort();
        }

        /// <summary>
        /// 出力ファイル名を作成する
        /// </summary>
        /// <param name="csvFilePath">変換元の csv ファイル</param>
        /// <param name="shpFolder">出力先フォルダ名</param>
        /// <param name="meshGroup">メッシュグループ</param>
        /// <returns></returns>
        protected string MakeShapeFilePath(string csvFilePath, string shpFolder, string meshGroup)
        {
            string fileName = this.MakeFileName (Path.GetFileNameWithoutExtension (csvFilePath), meshGroup);
	        return Path.Combine (shpFolder, fileName);
        }

        protected string ToDecimalString(double value, int decimalLen)
        {
            // For example, 0.12345 with decimalLen 3 formats as "0.123".
            return value.ToString("f" + decimalLen);
        }

        protected string ToNullableString(int? value)
        {
            // null なら "0" を返す
            if (!value.HasValue) return "0";

            // 値が null ではない場合は値を文字列化 
            return value.ToString();
        }

        /// <summary>
        /// decimalLength affects only the null text: with 3, "0." is padded to width 5, giving
        /// "0.000". A present value is written with default double formatting.
        /// </summary>
        protected string ToNullableString(double? value, int decimalLength)
        {
            // null なら "0." に小数点桁数分だけ "0" の詰め物をして返す
            if (!value.HasValue) return "0.".PadRight(2 + decimalLength, '0');

            // 値が null ではない場合は値を文字列化 
            return value.ToString();
        }

        #region dbfragment

        protected void SetDbfMeshcode(dbfSetting ds, byte length)
        {
            // A numeric field with no decimals whose width equals the mesh code length passed in.
            ds.AddField("MESH", length, 0, 'N');
            return;
        }

        protected void SetDbfAltitude(dbfSetting ds)
        {
            // Width 10 with 2 decimals, matching ElevationDecimalLen.
            ds.AddField("標高", 10, 2, 'N');
            return;
        }

        protected void SetDbfDepth(dbfSetting ds)
        {
            ds.AddField("浸水深", 10, 3, 'N');
            // The rank field is added right after its value field, the same order
            // DepthSpeedMesh2Polygon writes.
            SetDbfDepthRank(ds);
            return;
        }

        protected void SetDbfDepthRank(dbfSetting ds)
        {
            // Width 2 holds ranks of up to two characters, for example 0 to 99.
            ds.AddField("浸水深ﾗﾝｸ", 2, 0, 'N');
            return;
        }

        protected void SetDbfSpeed(dbfSetting ds)
        {
            ds.AddField("流速", 10, 3, 'N');
            // As with depth, the speed rank field follows the speed value field directly.
            SetDbfSpeedRank(ds);
            return;
        }

        protected void SetDbfSpeedRank(dbfSetting ds)
        {
            ds.AddField("流速ﾗﾝｸ", 2, 0, 'N');
            return;
        }

        protected void SetDbfTime(dbfSetting ds)
        {
            // Twelve fields, with the rank inserted after the 0.5m continuation time to match
            // TimeMesh2Polygon; time fields have no decimals, while depth and speeds have three.
            ds.AddField("浸水開始時間", 10, 0, 'N');
            ds.AddField("最大浸水深", 10, 3, 'N');
            ds.AddField("最浸時時間", 10, 0, 'N');
            ds.AddField("0.5m排水時間", 10, 0, 'N');
            ds.AddField("0.3m排水時間", 10, 0, 'N');
            ds.AddField("0.05m排水時間", 10, 0, 'N');
            ds.AddField("0.01m排水時間", 10, 0, 'N');
            ds.AddField("0.5m浸水継続時間", 10, 0, 'N');
            SetDbfTimeRank(ds);
            ds.AddField("最大流速", 10, 3, 'N');
            ds.AddField("X方向流速", 10, 3, 'N');
            ds.AddField("Y方向流速", 10, 3, 'N');
            return;
        }

        protected void SetDbfTimeRank(dbfSetting ds)
        {
            ds.AddField("浸水時間ﾗﾝｸ", 2, 0, 'N');
            return;
        }

        #endregion

        #region coordinate

        /// <summary>
        /// メッシュ座標をポイントリストに変換する
        /// </summary>
        /// <param name="mesh">メッシュ</param>
        /// <returns>引数のメッシュ座標のポイントリスト</returns>
        protected List<dPoint> Coordinate2Point<T>(T mesh)
            where T : MeshEntity
        {
            // Keeps the order of mesh.Coordinates, so each polygon's corners follow the order the
            // mesh supplies.
            return mesh.Coordinates.Select(c => this.Coordinate2Point(c)).ToList();
        }

        /// <summary>
        /// メッシュ座標をポイント座標に変換する
        /// </summary>
        /// <param name="coord">メッシュ座標</param>
        /// <returns>引数のメッシュ座標のポイント座標</returns>
        protected dPoint Coordinate2Point(CoordinateEntity coord)
        {
            // Longitude goes to X and latitude to Y, the axis order shapefiles use for geographic
            // coordinates.
            return new dPoint() { X = coord.Lon, Y = coord.Lat };
        }

        #endregion
    }
}
