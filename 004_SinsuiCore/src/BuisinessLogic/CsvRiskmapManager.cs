/*
 * Manages a risk map folder that holds three fixed CSV files in its RISKMAP_CSV subfolder. It
 * validates the folder layout, checks the format of each CSV, renders PNG simple tiles into a
 * CHECK folder two levels up, and writes shape files. Each pass walks the same fixed list of three
 * files and reports progress in equal steps. A BinToolCheckedInfoFile for FolderPath lets a pass
 * skip files that were already checked or converted successfully. That record is saved only when a
 * pass finishes its loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using SinsuiCore.Common;
using SinsuiCore.Converter.Mesh;
using SinsuiCore.ProgressUtil;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Tile;
using SinsuiCore.Tile.Entity;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// RISKMAP_CSV、各RISKMAP CSVファイル、各shapeファイル、PNGファイルに関する処理機能
    /// </summary>
    public class CsvRiskmapManager : CsvDataManager
    {
        /// <summary>
        /// RISKMAP CSVファイル格納フォルダ名
        /// </summary>
        const string RiskmapCsvFolderName = "RISKMAP_CSV";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">操作対象フォルダのフルパス</param>
        public CsvRiskmapManager(string folderPath)
            : base(folderPath)
        {
        }


        /// <summary>
        /// 操作対象フォルダが対象フォルダかを判定する
        /// </summary>
        /// <returns>true:対象フォルダ、false:対象外</returns>
        public override bool IsTargetFolder()
        {
            // 対象フォルダ名かを判定
            if (!Constant.RiskmapFolder.IsMatch(FolderName))
            {
                // The name test comes first; the checks below only decide between the two accepted
                // layouts for a folder whose name matches.
                return false;
            }

            // リスクマップCSV格納フォルダの存在を判定
            if (Directory.Exists(GetRiskmapCsvFolderPath()))
            {
                // If the RISKMAP_CSV subfolder is present, the folder is accepted no matter what
                // its parent is.
                return true;
            }

            // 上位のフォルダが公表データかを判定
            string folderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..")));
            // Without the subfolder, the folder still counts as a target when its parent is the
            // official data folder.
            return Constant.OfficialFolder.IsMatch(folderName);
        }

        /// <summary>
        /// 操作対象フォルダの上位フォルダが正しい構成かを判定する
        /// </summary>
        /// <returns>nullの場合は、正しい構成の時。nullではない場合は、フォルダ構成が正しくない時のエラーメッセージ</returns>
        public override string ValidateParentFolderStructure()
        {
            // Ancestors are checked from the outermost (four levels up) down to the parent, so the
            // message reports the highest level that does not match. Expected layout: code\risk
            // map\river class\official\target.
            string folderName = string.Empty;

            // データ保存フォルダを判定
            folderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..", "..", "..")));
            if (!Constant.RiskmapCodeFolder.IsMatch(folderName))
            {
                return string.Format("上位のデータ保存フォルダ({0})が見つかりません。フォルダ構成を確認してください。", Constant.RiskmapCodeFolder.GetFolderNameSample().Replace('0', 'x'));
            }

            // 水害リスクマップフォルダを判定
            folderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..", "..")));
            // Three levels up must be the risk map data folder.
            if (!Constant.RiskmapDataFolder.IsMatch(folderName))
            {
                return string.Format("上位の水害リスクマップフォルダ({0})が見つかりません。フォルダ構成を確認してください。", Constant.RiskmapDataFolder.Name);
            }

            // 河川区分フォルダを判別
            folderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..")));
            // Two levels up must be one of the three river class folders: main, others or all.
            if (!Constant.KasenClassMainFolder.IsMatch(folderName) &&
                !Constant.KasenClassOthersFolder.IsMatch(folderName) &&
                !Constant.KasenClassAllFolder.IsMatch(folderName))
            {
                return string.Format("上位の水害リスクマップフォルダ({0}|{1}|{2})が見つかりません。フォルダ構成を確認してください。",
                    Constant.KasenClassMainFolder.Name, Constant.KasenClassOthersFolder.Name, Constant.KasenClassAllFolder.Name);
            }

            // 公表データフォルダを判定
            folderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..")));
            // The direct parent must be the official data folder.
            if (!Constant.OfficialFolder.IsMatch(folderName))
            {
                return string.Format("上位の公表データフォルダ({0})が見つかりません。フォルダ構成を確認してください。", Constant.OfficialFolder.Name);
            }

            return null;
        }

        /// <summary>
        /// 操作対象フォルダ直下のフォルダ構成の検査を行う
        /// </summary>
        /// <returns>検査結果情報</returns>
        public override FolderStructureResult ValidateFolderStructure(bool isSelectFolder)
        {
            // Stops at the first problem and returns its message; Result is set to OK only when
            // every check passes.
            try
            {
                List<string> checkedFiles = new List<string>();

                // フォルダ選択時のみ上位フォルダをチェック
                if (isSelectFolder)
                {
                    // Ancestor names are checked only when the user selects this folder directly,
                    // so callers that reach it another way skip this step.
                    string parentMessage = ValidateParentFolderStructure();
                    if (parentMessage != null)
                    {
                        return new FolderStructureResult() { ErrorMessage = parentMessage };
                    }
                }

                // RISKMAP_CSVフォルダチェック
                string riskmapCsvFolderPath = GetRiskmapCsvFolderPath();
                // The subfolder is checked before the files so that a missing folder gives one
                // message instead of three file errors.
                if (!Directory.Exists(riskmapCsvFolderPath))
                {
                    return new FolderStructureResult() { ErrorMessage = string.Format("フォルダが存在しません。[{0}]", riskmapCsvFolderPath) };
                }

                // All three CSV files are required. The first missing one ends the check, in the
                // order ALL, 0.5 m, 3.0 m.
                foreach (var path in GetRiskmapCsvFilePaths())
                {
                    if (!File.Exists(path))
                    {
                        return new FolderStructureResult() { ErrorMessage = string.Format("ファイルが存在しません。[{0}]", path) };
                    }
                    // Paths are stored relative to the managed folder, as produced by
                    // GetRelativeFilePath.
                    checkedFiles.Add(GetRelativeFilePath(path));
                }

                // Files lists every checked CSV in order when the layout is valid.
                return new FolderStructureResult() { Result = ResultCode.OK, Files = checkedFiles };
            }
            catch (SinsuiToolException ex)
            {
                // Tool exceptions raised while checking are turned into an error result instead of
                // being passed to the caller.
                return new FolderStructureResult() { ErrorMessage = ex.ErrorMessage };
            }
        }

        /// <summary>
        /// 操作対象フォルダ、各RISKMAP CSVファイルの書式検査を行う
        /// </summary>
        /// <returns>検査結果</returns>
        public override FormatCheckResult CheckFormat()
        {
            // Stays empty if the pass is cancelled before the first file; otherwise it holds
            // whatever was added before cancellation.
            FormatCheckResult formatCheckResult = new FormatCheckResult();
            try
            {
                // エラーログの消去
                ClearFormatCheckErrorLog();

                // フォルダの書式検査の開始を通知
                NotifyProgress(GetRiskmapCsvFolderPath(), 0);

                // Loads the record of earlier successful checks for this folder. It is saved at
                // the end only if the loop finishes.
                BinToolCheckedInfoFile checkedInfo = new BinToolCheckedInfoFile(FolderPath);

                // 各RISKMAP CSVファイルの書式検査
                string[] riskmapCsvFilePaths = GetRiskmapCsvFilePaths();
                double currentProgress = 0;
                // With three files each step is about 33.3, so the integer progress reported
                // before each file is 0, 33 and 66, followed by 100 at the end.
                double progressPitch = 100.0 / riskmapCsvFilePaths.Length;
                foreach (var filePath in riskmapCsvFilePaths)
                {
                    // 書式検査の実施
                    ConfirmCancel();
                    NotifyProgress(filePath, (int)currentProgress);
                    currentProgress += progressPitch;

                    CsvRiskmapFile file = new CsvRiskmapFile(filePath);
                    // A file whose last check is recorded as OK under index 0 skips the full
                    // format check.
                    if (!checkedInfo.IsLastCheckOK(filePath, 0))
                    {
                        var riskmapCsvFileResults = file.CheckFormat();
                        // Only a fully valid file is recorded as OK. A failed file is checked
                        // again on the next pass.
                        if (IsOK(riskmapCsvFileResults))
                        {
                            formatCheckResult.AddInfos(riskmapCsvFileResults, file.FormatCheckErrorCount);
                            checkedInfo.AddCheckOK(filePath, 0);
                        }
                        else
                        {
                            // The full error list goes to the error log, while the result receives
                            // only the limited subset from GetLimitFormatCheckErrors, along with
                            // the total error count.
                            WriteFormatCheckErrorLog(riskmapCsvFileResults, file.FormatCheckErrorCount, filePath);
                            formatCheckResult.AddInfos(GetLimitFormatCheckErrors(riskmapCsvFileResults, file.FormatCheckErrorCount, filePath), file.FormatCheckErrorCount);
                        }
                    }
                    else
                    {
                        // 代表メッシュ情報の取得
                        file.AppendRepresentMeshcode<RiskmapMeshEntity>();

                        // Even for a skipped file, the representative mesh code is still added
                        // (AppendRepresentMeshcode above), and an OK entry is reported.
                        formatCheckResult.AddInfo(new FormatCheckResultInfo(ResultCode.OK, "正常", filePath));
                    }
                }

                // 書式検査の終了を通知
                NotifyProgress(null, 100);

                // Saves the OK records added in this pass. Cancellation jumps past this line, so
                // that pass's records are not saved.
                checkedInfo.Write();
            }
            catch (OperationCanceledException)
            {
            }

            // A cancelled pass still returns the results gathered so far instead of throwing.
            return formatCheckResult;
        }

        /// <summary>
        /// 簡易タイルCSVのフォルダパスを返す
        /// </summary>
        /// <param name="csvFilePath">入力対象CSVファイルのフルパス</param>
        /// <returns>簡易タイルCSVのフォルダパス</returns>
        private string GetSimpleTileFolderPath(string csvFilePath)
        {
            // Produces "CHECK_PNG".
            string folderName = string.Format("{0}{1}", "CHECK", "_PNG");
            // Output goes two levels above this folder under CHECK\CHECK_PNG, in a subfolder named
            // after the CSV. For example, RISKMAP_ALL.CSV gives ..\..\CHECK\CHECK_PNG\RISKMAP_ALL.
            return Path.GetFullPath(Path.Combine(FolderPath, "..", "..", "CHECK", folderName, Path.GetFileNameWithoutExtension(csvFilePath)));
        }

        /// <summary>
        /// 簡易タイルの入力対象CSV種別一覧を返す
        /// </summary>
        /// <returns>簡易タイル作成対象CSV種別一覧</returns>
        public override GlobalValue.CsvType[] GetSimpleTileCsvTypes()
        {
            // Only the risk map CSV type is used as input for simple tiles.
            return new GlobalValue.CsvType[] { GlobalValue.CsvType.Riskmap };
        }
        /// <summary>
        /// CSVファイルから簡易タイルを作成する
        /// </summary>
        /// <returns>簡易タイル作成結果情報</returns>
        public override ConvertResult MakeSimpleTile()
        {
            // Gets one OK entry for each file that is converted or already recorded as converted.
            // Files with no meshes add nothing.
            ConvertResult convertResult = new ConvertResult();
            try
            {
                // The converter gets the manager's cancellation source, so a cancel during
                // rendering ends up in the OperationCanceledException handler below.
                Mesh2SimpleTile converter = new Mesh2SimpleTile(CancelSource);
                BinToolCheckedInfoFile convertedInfo = new BinToolCheckedInfoFile(FolderPath);

                // 簡易タイルの作成
                string[] riskmapCsvFilePaths = GetRiskmapCsvFilePaths();
                double currentProgress = 0;
                // Same three-file step of about 33.3 as in CheckFormat.
                double progressPitch = 100.0 / riskmapCsvFilePaths.Length;
                foreach (var inputCsvFile in riskmapCsvFilePaths)
                {
                    try
                    {
                        // The progress handler is attached for each file and detached in the
                        // finally block, so it never subscribes more than once even if a file
                        // throws.
                        converter.RaiseProgress += ProgressHandler;
                        string outputFolderPath = GetSimpleTileFolderPath(inputCsvFile);
                        // 簡易タイルの作成の開始を通知
                        SetProgInfo(inputCsvFile, currentProgress, 0.0);
                        // Skips files whose simple tile conversion is already recorded as OK. The
                        // skipped branch still advances progress by one step and reports the
                        // output folder.
                        if (!convertedInfo.IsLastConvertOK(inputCsvFile, 0, ToolConvertedType.SimpleTile, 0))
                        {
                            ConfirmCancel();
                            SetProgInfo(null, currentProgress, progressPitch);
                            currentProgress += progressPitch;

                            // メッシュ簡易タイルの作成対象の種別の判定
                            MeshTileType type;
                            string fileName = Path.GetFileName(inputCsvFile);
                            // The tile type is chosen by exact, case-sensitive file name. Any
                            // other name, including RISKMAP_ALL.CSV, gets RiskmapAll.
                            if (fileName.Equals("RISKMAP_Deeper0.5m.CSV"))
                            {
                                type = MeshTileType.RiskmapDp05;
                            }
                            else if (fileName.Equals("RISKMAP_Deeper3.0m.CSV"))
                            {
                                type = MeshTileType.RiskmapDp30;
                            }
                            else
                            {
                                // Every type uses the flood depth legend loaded from the
                                // configuration below.
                                type = MeshTileType.RiskmapAll;
                            }
                            var info = new MeshTileInfo()
                            {
                                Type = type,
                                OutputFolderPath = outputFolderPath,
                                Meshs = new CsvRiskmapFile(inputCsvFile).LoadFloodDepthTileMeshEntities(),
                                Legman = new LegendLib.LegendManager(Config.SinsuiConfig.Instance.Legends[LegendLib.LegendType.FloodDepthFigure]),
                            };

                            // A CSV with no mesh entries produces no tiles, no converted record
                            // and no result entry.
                            if (info.Meshs.Count > 0)
                            {
                                // メッシュコードの範囲内について、簡易タイル(PNG)画像を作成する。
                                MeshLib.MeshCodeInfo minMeshCode;
                                MeshLib.MeshCodeInfo maxMeshCode;
                                // The lowest and highest mesh codes among the entries set the
                                // range that ConvertMeshSimpleTile renders.
                                TileUtility.GetMinMaxMeshCodeInfo(info.Meshs, out minMeshCode, out maxMeshCode);
                                var files = converter.ConvertMeshSimpleTile(minMeshCode, maxMeshCode, info);
                                // Stores the produced files along with the legend CSV path for the
                                // flood depth legend.
                                convertedInfo.AddConvertOK(inputCsvFile, 0, ToolConvertedType.SimpleTile, 0, files, new string[]{Config.SinsuiConfig.Instance.LegendCsvPaths[LegendLib.LegendType.FloodDepthFigure]});
                                convertResult.AddInfo(CreateConvertResultOK(string.Format("簡易タイルを作成しました。[{0}]", outputFolderPath)));
                                Utility.TestLog.Memory(inputCsvFile);

                                // Clearing the mesh list before the GC.Collect in finally lets the
                                // memory held for this file be reclaimed before the next file is
                                // loaded.
                                info.Meshs.Clear();
                            }
                        }
                        else
                        {
                            // Already converted files still advance progress by one step, so the
                            // bar reaches the same positions as in a full run.
                            SetProgInfo(null, currentProgress, progressPitch);
                            currentProgress += progressPitch;
                            convertResult.AddInfo(CreateConvertResultOK(string.Format("簡易タイルを作成しました。[{0}]", outputFolderPath)));
                        }
                    }
                    finally
                    {
                        // 簡易タイルの作成の終了を通知
                        converter.RaiseProgress -= ProgressHandler;
                        // A full collection after each file keeps memory from building up across
                        // the three large CSVs.
                        GC.Collect();
                    }
                }

                // Saves the conversion records only after all three files are done; cancellation
                // skips this.
                convertedInfo.Write();
            }
            catch (OperationCanceledException)
            {
            }

            return convertResult;
        }

        /// <summary>
        /// シェープファイルの入力対象CSV種別一覧を返す
        /// </summary>
        /// <returns>シェープファイル作成対象CSV種別一覧</returns>
        public override GlobalValue.CsvType[] GetShapeCsvTypes()
        {
            return new GlobalValue.CsvType[] { GlobalValue.CsvType.Riskmap };
        }

        /// <summary>
        /// CSVファイルからシェープファイルを作成する
        /// </summary>
        /// <returns>シェープファイル作成結果情報</returns>
        public override ConvertResult ConvertToShape()
        {
            ConvertResult convertResult = new ConvertResult();
            try
            {
                // Uses the shape converter with the same cancellation source and progress handler
                // as the tile pass.
                Mesh2ShapeKozui converter = new Mesh2ShapeKozui(CancelSource);
                BinToolCheckedInfoFile convertedInfo = new BinToolCheckedInfoFile(FolderPath);

                // Sets the "GIS" prefix that the shared progress reporting uses for this pass.
                progPrefix = "GIS";
                string[] riskmapCsvFilePaths = GetRiskmapCsvFilePaths();
                double currentProgress = 0;
                double progressPitch = 100.0 / riskmapCsvFilePaths.Length;
                foreach (var inputCsvFile in riskmapCsvFilePaths)
                {
                    try
                    {
                        // シェープファイルの作成の開始を通知
                        converter.RaiseProgress += ProgressHandler;
                        ConfirmCancel();
                        SetProgInfo(inputCsvFile, currentProgress, progressPitch);
                        currentProgress += progressPitch;

                        // The representative mesh code comes from the CSV contents and is also
                        // part of the cache key checked below.
                        string representedCode = new CsvRiskmapFile(inputCsvFile).GetRepresentMeshcode<RiskmapMeshEntity>();
                        // A file with no representative mesh code is skipped silently: no
                        // conversion and no result entry.
                        if (representedCode != null)
                        {
                            // Earlier output counts only when it was made with the same output
                            // mode and representative mesh code; otherwise the list is empty and
                            // the shapes are rebuilt.
                            var shapeFiles = convertedInfo.GetLastConvertOK(inputCsvFile, 0, ToolConvertedType.Shape, 0, OutputMode, representedCode);
                            if (shapeFiles.Count == 0)
                            {
                                // Removes any earlier shape output for this CSV before writing, so
                                // old files are not mixed with new ones.
                                converter.DeleteRiskmapShape(inputCsvFile, FolderPath);
                                int ret = converter.ConvertRiskmapShape(inputCsvFile, FolderPath, OutputMode, representedCode);
                                // A return of -1 reports failure. Both the write error, if any,
                                // and every mesh read error are added as NG entries, and no
                                // conversion record is stored.
                                if (ret == -1)
                                {
                                    // 書き込みエラー
                                    if (converter.WriteError != null)
                                    {
                                        convertResult.AddInfo(CreateConvertResultNG(converter.WriteError, inputCsvFile));
                                    }

                                    // メッシュ読み込みエラー
                                    convertResult.AddInfos(converter.MeshReadErrors.Select(e => CreateConvertResultNG(e, e.ErrorFile)).ToList());
                                }
                                else
                                {
                                    // Records the converter's shape files so a later run with the
                                    // same mode and code can reuse them.
                                    convertedInfo.AddConvertShapeOK(inputCsvFile, 0, ToolConvertedType.Shape, 0, converter.ShapeFiles, null);
                                    convertResult.AddInfos(CreateConvertResultsOK(converter.OutputFiles, "GIS"));
                                }

                                Utility.TestLog.Memory(inputCsvFile);
                            }
                            else
                            {
                                // Recorded shape files include one entry per component file.
                                // Removing the extension and skipping duplicates reports each
                                // shape set once, for example a.shp, a.dbf and a.shx become the
                                // single entry dir\a.
                                List<string> files = new List<string>();
                                foreach (var file in shapeFiles)
                                {
                                    string directory = Path.GetDirectoryName(file);
                                    string file2 = Path.Combine(directory, Path.GetFileNameWithoutExtension(file));
                                    if (!files.Contains(file2))
                                    {
                                        files.Add(file2);
                                    }
                                }
                                convertResult.AddInfos(CreateConvertResultsOK(files, "GIS"));
                            }
                        }
                    }
                    finally
                    {
                        // シェープファイルの作成の終了を通知
                        converter.RaiseProgress -= ProgressHandler;
                        // Clears the converter's per-file lists, such as ShapeFiles, OutputFiles
                        // and MeshReadErrors, so results do not carry over to the next CSV.
                        converter.ClearList();
                        GC.Collect();
                    }
                }

                // Saves the shape records only after all three files are processed.
                convertedInfo.Write();
            }
            catch (OperationCanceledException)
            {
            }

            return convertResult;
        }

        /// <summary>
        /// RISKMAP_CSVフォルダのパスを返す
        /// </summary>
        /// <returns>RISKMAP_CSVフォルダのパス</returns>
        private string GetRiskmapCsvFolderPath()
        {
            // The CSV subfolder always sits directly under the managed folder.
            return Path.Combine(FolderPath, RiskmapCsvFolderName);
        }

        /// <summary>
        /// ALL CSVファイルのパスを返す
        /// </summary>
        /// <returns>ALL CSVファイルのパス</returns>
        private string GetRiskmapAllCsvFilePath()
        {
            return Path.Combine(GetRiskmapCsvFolderPath(), "RISKMAP_ALL.CSV");
        }
        /// <summary>
        /// 浸水深50cm以上CSVファイルのパスを返す
        /// </summary>
        /// <returns>浸水深50cm以上CSVファイルのパス</returns>
        private string GetRiskmapDeeper50cmCsvFilePath()
        {
            return Path.Combine(GetRiskmapCsvFolderPath(), "RISKMAP_Deeper0.5m.CSV");
        }
        /// <summary>
        /// 浸水深3m以上CSVファイルのパスを返す
        /// </summary>
        /// <returns>浸水深3m以上CSVファイルのパス</returns>
        private string GetRiskmapDeeper3mCsvFilePath()
        {
            return Path.Combine(GetRiskmapCsvFolderPath(), "RISKMAP_Deeper3.0m.CSV");
        }

        /// <summary>
        /// RISKMAP CSVファイルのパスを返す
        /// </summary>
        /// <returns>RISKMAP CSVファイルのパス一覧</returns>
        private string[] GetRiskmapCsvFilePaths()
        {
            // Fixed order used by every pass: ALL, 0.5 m, then 3.0 m. Validation, progress and
            // result order all follow it.
            return new string[] { GetRiskmapAllCsvFilePath(), GetRiskmapDeeper50cmCsvFilePath(), GetRiskmapDeeper3mCsvFilePath() };
        }
    }
}
