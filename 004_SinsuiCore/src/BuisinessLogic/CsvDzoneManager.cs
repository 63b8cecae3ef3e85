/*
 * Checks and converts a DZONE folder holding a single DZONE CSV of overlapping inundation zones.
 * Validation and CheckFormat confirm that the CSV folder and file exist, and CheckFormat parses
 * the metadata and the CSV. GetMakeContourInfo turns the parsed meshes into one contour job that
 * writes DZONE_CONTOUR.csv under the folder. ConvertToShape, ConvertToDxf and ConvertToKml each
 * run a mesh conversion for the first half of progress, then convert that contour CSV for the
 * second half, so the contour job must run before them. Virtual factories let subclasses supply
 * analysis-specific file and converter classes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
    class CsvDzoneManager : CsvDataManager
    {
        #region メンバ変数

        /// <summary>
        /// IsTargetFolder matches the folder name against this ignoring case, and code folder
        /// managers join it to their path to locate this folder.
        /// </summary>
        public const string RootFolderName = "DZONE";

        /// <summary>
        /// Relative to FolderPath: GetMakeContourInfo writes the contour CSV here, and every
        /// ConvertTo method reads it back from the same path.
        /// </summary>
        public static string DzoneContourFolderName = "DZONE_CONTOUR";
        public static string DzoneContourFileName = "DZONE_CONTOUR.csv";

        /// <summary>
        /// Shape contour output lands at FolderPath\DZONE_SHAPE\DZONE_CONTOUR.
        /// </summary>
        public static string ShapeFolderName = "DZONE_SHAPE";
        public static string ShapeFileName = "DZONE";
        public static string ShapeContourFileName = "DZONE_CONTOUR";

        /// <summary>
        /// KML contour output lands at FolderPath\DZONE_KML\DZONE_CONTOUR.
        /// </summary>
        public static string KmlFolderName = "DZONE_KML";
        public static string KmlFileName = "DZONE";
        public static string KmlContourFileName = "DZONE_CONTOUR";

        /// <summary>
        /// DXF contour output lands at FolderPath\DZONE_DXF\DZONE_CONTOUR.DXF.
        /// </summary>
        public static string DxfFolderName = "DZONE_DXF";
        public static string DxfContoruFileName = "DZONE_CONTOUR.DXF";

        public override DataType SelectedDataType { get { return DataType.CsvDzone; } }

        /// <summary>
        /// Contour matches the single contour job built by GetMakeContourInfo.
        /// </summary>
        public override DataConvertType ConvertType { get { return DataConvertType.Contour; } }

        #endregion

        #region メソッド(インスタンス)
        public CsvDzoneManager(string path) : base(path) { }

        /// <summary>
        /// 指定されたパスがDZONEフォルダかどうかを判定します。
        /// </summary>
        /// <param name="path"></param>
        public static bool IsDzone(string path)
        {
            // Builds a temporary manager and runs the full folder validation. The error results
            // set only ErrorMessage, so any outcome other than Correct, including those, returns
            // false. The folder's own name is not checked here.
            CsvDzoneManager manager = new CsvDzoneManager(path);
            FolderStructureResult.ResultCode result = manager.ValidateFolderStructure().Result;
            if (result != FolderStructureResult.ResultCode.Correct)
                return false;
            return true;
        }

        public override bool IsTargetFolder()
        {
            // GetFileName takes the last path segment, so a path ending in a separator yields an
            // empty name and no match. Upper-casing lets "dzone" or "Dzone" match.
            string name = Path.GetFileName(FolderPath);
            return RootFolderName.Equals(name.ToUpper());
        }

        public override FolderStructureResult ValidateFolderStructure()
        {
            // CSVフォルダが存在するかチェック
            string csvRootPath = GetCsvFolderPath(this.FolderPath);
            // Each failed check returns at once, so a missing folder is reported without looking
            // for the file.
            if (!Directory.Exists(csvRootPath))
            {
                return new FolderStructureResult() { ErrorMessage = string.Format("フォルダが存在しません。[{0}]", csvRootPath) };
            }

            // CSVフォルダにファイルが存在するかチェック
            string csvFilePath = Path.Combine(csvRootPath, CsvDzoneFile.FileName);
            // When the file exists, the success result lists only its file name, not its full
            // path.
            if (!File.Exists(csvFilePath))
            {
                return new FolderStructureResult() { ErrorMessage = string.Format("ファイルが存在しません。[{0}]", csvFilePath) };
            }

            // 問題なければReturn
            return new FolderStructureResult()
            {
                Result = FolderStructureResult.ResultCode.Correct,
                Files = new List<string>() { Path.GetFileName(csvFilePath) }
            };
        }

        public override List<FormatCheckResult> CheckFormat()
        {
            List<FormatCheckResult> ret = new List<FormatCheckResult>();

            // メタデータファイルチェック
            string metaFilePath = GetMetadataFileAbsPath();
            List<FormatCheckResult> metaret = new List<FormatCheckResult>();
            // Metadata is read only when IsCheckMeta is true. This is the one place in this class
            // that assigns Meta, which ConvertToKml later dereferences for FileIdentifier.
            if (this.IsCheckMeta)
            {
                NotifyProgress(string.Format("{0}", metaFilePath), 0);
                CsvMetadataFile metaFile = GetMetadataFileInstance(metaFilePath);
                metaret = metaFile.CheckFormat();
                ret.AddRange(metaret);
                this.Meta = metaFile.Entity;
            }

            // CSVフォルダチェック
            string csvRootPath = GetCsvFolderPath(FolderPath);
            NotifyProgress(string.Format("{0}", csvRootPath), 0);
            // A missing CSV folder ends the check early and returns the metadata results plus one
            // NG entry, without opening the DZONE CSV.
            if (!Directory.Exists(csvRootPath))
            {
                ret.Add(new FormatCheckResult(ResultCode.NG, string.Format("フォルダが存在しません。[{0}]", csvRootPath)));
                return ret;
            }

            // DZONE.CSV
            string csvPath = Path.Combine(csvRootPath, CsvDzoneFile.FileName);
            // Progress moves from 0 for metadata and folder to 10 for the CSV. Results from both
            // checks are returned together rather than stopping at the first NG.
            NotifyProgress(string.Format("{0}", csvPath), 10);
            CsvDzoneFile file = CreateDzoneFileInstance(csvPath);
            file.IsStockData = false;
            List<FormatCheckResult> csvret = file.CheckFormat();
            ret.AddRange(csvret);

            return ret;
        }
        #region 等値線変換

        /// <summary>
        /// One, because GetMakeContourInfo returns a list with exactly one contour job.
        /// </summary>
        public override int GetContourCount() { return 1; }

        public override List<MakeContourInfo> GetMakeContourInfo(string folderPath)
        {
            // The CSV is read from folderPath's CSV subfolder, but the output path uses
            // this.FolderPath, so output always goes under this manager's folder whatever
            // folderPath is passed.
            string csvFolder = GetCsvFolderName(folderPath);
            string dzoneFilePath = Path.Combine(folderPath, csvFolder, CsvDzoneFile.FileName);
            CsvDzoneFile file = this.CreateDzoneFileInstance(dzoneFilePath);
            // CheckFormat runs before MeshEntities is read, and its results are discarded, so
            // format errors do not stop the job from being built.
            file.CheckFormat();

            return new List<MakeContourInfo>() { new MakeContourInfo()
            {
                // Each parsed mesh is copied into a new MeshEntity from its code, ZoneType and
                // four corner points. The job uses the DZONE legend with a DecimalLength of 0.
                OutputFilePath = Path.Combine(this.FolderPath, DzoneContourFolderName, DzoneContourFileName),
                Meshs = file.MeshEntities.Select(m => new MeshEntity(m.MeshCode, m.ZoneType, m.P1Coordinate, m.P2Coordinate, m.P3Coordinate, m.P4Coordinate)).ToList(),
                Legends = SinsuiConfig.Instance.Legends[LegendType.Dzone],
                DecimalLength = 0
            } };
        }
        #endregion

        #region 単体変換

        /// <summary>
        /// GIS形式に変換を行います。
        /// </summary>
        public override List<ConvertResult> ConvertToShape()
        {
            // progPrefix is handed to CreateConvertResults below to label this conversion's output
            // files.
            this.progPrefix = "GIS";
            List<ConvertResult> rets = new List<ConvertResult>();
            try
            {
                Mesh2Shape convert = GetMesh2ShapeInstance();

                try
                {
                    SetProgInfo(this.FolderPath, 0, 50);
                    convert.RaiseProgress += ProgressHandler;
                    string dzoneCsvPath = Path.Combine(this.FolderPath, DataManager.GetCsvFolderPath(this.FolderPath), CsvDzoneFile.FileName);
                    // A return of -1 marks failure. Only then is WriteError, when present, added
                    // with the DZONE CSV path as the failing file.
                    if (convert.ConvertDzoneShape(dzoneCsvPath, this.FolderPath, this.OutputMode) == -1)
                    {
                        if (convert.WriteError != null)
                            rets.Add(CreateConvertResult(convert.WriteError, dzoneCsvPath));
                    }
                    // Output files are listed only when IsOk(rets) holds, so a failed mesh step
                    // contributes its error instead of its outputs.
                    if (IsOk(rets))
                    {
                        rets.AddRange(CreateConvertResults(convert.OutputFiles, this.progPrefix));
                    }

                }
                finally
                {
                    // Detaching in finally keeps the handler from staying attached to the
                    // converter after an exception or cancellation.
                    convert.RaiseProgress -= ProgressHandler;
                }

                // Nothing between the two steps returns early, so the contour step runs even when
                // the mesh step failed. It reads the DZONE_CONTOUR.csv written by the contour job.
                ContourConvertInfo contourConvertInfo = new ContourConvertInfo()
                {
                    SourceFile = Path.Combine(FolderPath, DzoneContourFolderName, DzoneContourFileName),
                    DestFile = Path.Combine(FolderPath, ShapeFolderName, ShapeContourFileName),
                    ContourLegendFilePath = SinsuiConfig.Instance.LegendCsvPaths[LegendType.Dzone],
                    type = LegendLib.LegendType.Dzone
                };

                // The second half of progress goes to the contour conversion.
                SetProgInfo(contourConvertInfo.SourceFile, 50, 50);

                rets.AddRange(this.ContourToGis(contourConvertInfo));
            }
            catch (OperationCanceledException)
            {
                // スルー
            }
            // A cancellation thrown in either step is swallowed, so the caller gets whatever
            // results were collected before it.
            return rets;

        }

        /// <summary>
        /// CAD形式に変換します他。
        /// </summary>
        public override List<ConvertResult> ConvertToDxf()
        {
            // This follows the same two-step flow as ConvertToShape. The DXF converter, however,
            // takes the folder and the DZONE legend path, and on failure it also reports mesh and
            // colour read errors, each tied to its own ErrorFile.
            this.progPrefix = "CAD";
            List<ConvertResult> rets = new List<ConvertResult>();
            try
            {
                Mesh2Dxf convert = GetMesh2DxfInstance();

                try
                {
                    SetProgInfo(FolderPath, 0, 50);
                    convert.RaiseProgress += ProgressHandler;
                    string lgndPath = SinsuiConfig.Instance.LegendCsvPaths[LegendType.Dzone];
                    if (convert.ConvertDzoneDxf(FolderPath, lgndPath) == -1)
                    {
                        if (convert.WriteError != null)
                            rets.Add(CreateConvertResult(convert.WriteError, FolderPath));
                        rets.AddRange(convert.MeshReadErrors.Select(c => CreateConvertResult(c, c.ErrorFile)));
                        rets.AddRange(convert.ColorReadError.Select(c => CreateConvertResult(c, c.ErrorFile)));
                    }
                    if (IsOk(rets))
                    {
                        rets.AddRange(this.CreateConvertResults(convert.OutputFiles, this.progPrefix));
                    }

                }
                finally
                {
                    convert.RaiseProgress -= ProgressHandler;
                }

                ContourConvertInfo contourConvertInfo = new ContourConvertInfo()
                {
                    SourceFile = Path.Combine(FolderPath, DzoneContourFolderName, DzoneContourFileName),
                    DestFile = Path.Combine(FolderPath, DxfFolderName, DxfContoruFileName),
                    ContourLegendFilePath = SinsuiConfig.Instance.LegendCsvPaths[LegendType.Dzone],
                    type = LegendLib.LegendType.Dzone
                };

                SetProgInfo(contourConvertInfo.SourceFile, 50, 50);

                List<ConvertResult> contourRets = this.ContourToDxf(contourConvertInfo);
                rets.AddRange(contourRets);
            }
            catch (OperationCanceledException)
            {
                // スルー
            }
            return rets;
        }

        /// <summary>
        /// KML形式に変換を行います。
        /// </summary>
        public override List<ConvertResult> ConvertToKml()
        {
            // Both KML steps pass Meta.FileIdentifier, so Meta must be non-null here; CheckFormat
            // sets it when IsCheckMeta is true.
            this.progPrefix = "KML";
            List<ConvertResult> rets = new List<ConvertResult>();
            try
            {
                Mesh2Kml convert = GetMesh2KmlInstance();
                try
                {
                    SetProgInfo(FolderPath, 0, 50);
                    convert.RaiseProgress += ProgressHandler;
                    // Failure (-1) adds the write error against FolderPath plus the per-file mesh
                    // and colour read errors.
                    if (convert.ConvertKmlDzone(FolderPath, SinsuiConfig.Instance.LegendCsvPaths[LegendType.Dzone], this.Meta.FileIdentifier, this.OutputMode) == -1)
                    {
                        if (convert.WriteError != null)
                            rets.Add(CreateConvertResult(convert.WriteError, FolderPath));
                        rets.AddRange(convert.MeshReadErrors.Select(c => CreateConvertResult(c, c.ErrorFile)));
                        rets.AddRange(convert.ColorReadError.Select(c => CreateConvertResult(c, c.ErrorFile)));
                    }
                    if (IsOk(rets))
                    {
                        rets.AddRange(this.CreateConvertResults(convert.OutputFiles, this.progPrefix));
                    }

                }
                finally
                {
                    convert.RaiseProgress -= ProgressHandler;
                }

                // A separate contour converter is used. Its failure branch below reports its own
                // write error.
                Contour2KML contour = new Contour2KML(CancelSource);

                try
                {
                    // The contour step uses a Contour2KML created here instead of a base helper,
                    // and its progress starts at 50 like the other conversions.
                    SetProgInfo(FolderPath, 50, 50);
                    contour.RaiseProgress += ProgressHandler;
                    string csvpath = Path.Combine(FolderPath, DzoneContourFolderName, DzoneContourFileName);
                    string kmlpath = Path.Combine(FolderPath, KmlFolderName, KmlContourFileName);
                    string legendpath = SinsuiConfig.Instance.LegendCsvPaths[LegendType.Dzone];
                    string metaFileId = Meta.FileIdentifier;
                    if (contour.ConvertKmlDzone(csvpath,
                                                kmlpath,
                                                legendpath,
                                                metaFileId) == -1)
                    {
                        if (contour.WriteError != null)
                            rets.Add(CreateConvertResult(contour.WriteError, FolderPath));
                        rets.AddRange(convert.MeshReadErrors.Select(c => CreateConvertResult(c, c.ErrorFile)));
                        rets.AddRange(convert.ColorReadError.Select(c => CreateConvertResult(c, c.ErrorFile)));
                    }
                    // rets still holds the mesh step's results, so contour output files are listed
                    // only if IsOk holds across both steps.
                    if (IsOk(rets))
                    {
                        rets.AddRange(this.CreateConvertResults(contour.OutputFiles, this.progPrefix));
                    }
                }
                finally
                {
                    // This handler is detached in its own finally, separately from the mesh
                    // converter's.
                    contour.RaiseProgress -= ProgressHandler;
                }
            }
            catch (OperationCanceledException)
            {
                // スルー
            }
            // A cancellation in either step ends the whole conversion and returns the results
            // collected so far.
            return rets;
        }

        #endregion
        #endregion
    }
}
