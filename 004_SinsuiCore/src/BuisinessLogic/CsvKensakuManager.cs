/*
 * Handles a folder named KENSAKU (in any case) that holds WL_STATION.CSV and a TIME_CSV sub-folder
 * with one <case>_TIME.CSV for each case listed in WL_STATION.CSV. Structure validation and format
 * checking both read the case list from WL_STATION.CSV and map each case to its time file through
 * GetTimeFilePath. Format checking records files that passed in a BinLastCheckedInfoFile built
 * from this folder's path, and skips their full check on later runs. Shape conversion is handed
 * whole to the Mesh2Shape object from GetMesh2ShapeInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using LegendLib;
using SinsuiCore.Common;
using static SinsuiCore.Common.GlobalValue;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Converter.Mesh;
using SinsuiCore.Config;

namespace SinsuiCore.BuisinessLogic
{
    //検索フォルダの管理
    public class CsvKensakuManager : CsvDataManager
    {
        public const String RootFolderName = "KENSAKU";
        public const String CsvFolderName = "TIME_CSV";

        public override DataType SelectedDataType
        {
            get { return DataType.CsvKensaku; }
        }

        public CsvKensakuManager(String folderPath)
            : base(folderPath)
        {}
        
        //フォルダの判定
        public override Boolean IsTargetFolder()
        {
            String folderName = Path.GetFileName(FolderPath);

            return folderName.ToUpper().Equals(RootFolderName);
        }

        //フォルダ構成のチェック
        public override FolderStructureResult ValidateFolderStructure()
        {
            // Stops at the first missing item. The returned paths are relative to this folder:
            // WL_STATION.CSV first, then each case's time file in list order.
            try
            {
                List<String> files = new List<String>();

                //TIME_CSV存在チェック
                String csvFolderPath = Path.Combine(FolderPath, CsvFolderName);
                if (!Directory.Exists(csvFolderPath))
                {
                    return new FolderStructureResult { 
                        ErrorMessage = String.Format("フォルダが存在しません。[{0}]", csvFolderPath) }; 
                }

                //WL_STATION存在チェック
                String wlFilePath = Path.Combine(FolderPath, "WL_STATION.CSV");
                if (!File.Exists(wlFilePath))
                {
                    return new FolderStructureResult { 
                        ErrorMessage = String.Format("ファイルが存在しません。[{0}]", wlFilePath) };
                }
                files.Add(CsvDataManager.RelativeFilePath(FolderPath, wlFilePath));

                //WL_STATION記載の概略断面番号分、CSVファイルが存在するかチェック
                CsvWlStationFile wlFile = CreateWlStationFileInstance(wlFilePath);
                // Each case id must have TIME_CSV/<id>_TIME.CSV; for case 12 that is
                // TIME_CSV/12_TIME.CSV.
                List<String> caseIds = wlFile.LoadCases();
                foreach (String caseId in caseIds)
                {
                    String csvFilePath = GetTimeFilePath(csvFolderPath, caseId);
                    if (!File.Exists(csvFilePath))
                    {
                        return new FolderStructureResult { 
                            ErrorMessage = String.Format("ファイルが存在しません。[{0}]", csvFilePath) }; 
                    }
                    files.Add(CsvDataManager.RelativeFilePath(FolderPath, csvFilePath));
                }

                return new FolderStructureResult {
                    Result = FolderStructureResult.ResultCode.Correct,
                    Files = files
                };
            }
            catch (SinsuiToolException ex)
            {
                return new FolderStructureResult { ErrorMessage = ex.ErrorMessage };
            }
        }

        //フォルダ配下のファイルのチェック
        public override List<FormatCheckResult> CheckFormat()
        {
            //結果格納用
            List<FormatCheckResult> results = new List<FormatCheckResult>();

            try
            {
                ClearFormatCheckErrorLog();

                //TIME_CSVフォルダのチェック。　フォルダの存在チェック。
                String csvFolderPath = Path.Combine(FolderPath, CsvFolderName);
                NotifyProgress(String.Format("{0}", csvFolderPath), 0);
                // A missing TIME_CSV adds one NG entry and nothing else is checked, not even
                // WL_STATION.CSV.
                if(!Directory.Exists(csvFolderPath)) {
                    results.Add(new FormatCheckResult(ResultCode.NG, String.Format("フォルダが存在しません。[{0}]", csvFolderPath))); 
                } else {

                    //チェック済みファイル管理ファイルを読込む
                    BinLastCheckedInfoFile binFile = new BinLastCheckedInfoFile(FolderPath);
                    // Set when a new OK entry is recorded, so the check-state file is rewritten
                    // only when it has changed.
                    Boolean existUpdate = false;

                    //WL_STATIONのチェック
                    String wlFilePath = Path.Combine(FolderPath, "WL_STATION.CSV");
                    NotifyProgress(String.Format("{0}", wlFilePath), 10);
                    CsvWlStationFile wlFile = CreateWlStationFileInstance(wlFilePath);
                    List<FormatCheckResult> wlResults = wlFile.CheckFormat();
                    results.AddRange(wlResults);
                    // Time files are checked only if WL_STATION.CSV itself passed, because the
                    // case list comes from it.
                    if (IsOk(wlResults))
                    {
                        float wlProgCnt = 0;
                        //WL_STATIONに記載の分、TIME_CSVファイルをチェック
                        foreach (WlStationEntity wlEntity in wlFile.CaseEntities)
                        {
                            ConfirmCancel();
                            String csvFilePath = GetTimeFilePath(csvFolderPath, wlEntity.CaseNo);
                            // Progress runs from 10 toward 100 across the cases. wlProgCnt is a
                            // float, so with 4 cases the values are 10, 32, 55 and 77, after 22.5
                            // and 67.5 are truncated to 22 and 67.
                            NotifyProgress(String.Format("{0}", csvFilePath)
                                , 10 + (Int32)(90*(wlProgCnt++/wlFile.CaseEntities.Count)));
                            if (!File.Exists(csvFilePath)) {
                                results.Add(new FormatCheckResult(ResultCode.NG, "ファイルが存在しません。", csvFilePath)); 
                            } else {
                                CsvCaseTimeFile timeFile = new CsvCaseTimeFile(csvFilePath);

                                //フォーマットチェック
                                if (!binFile.IsLastCheckedOK(csvFilePath, 0))
                                {
                                    List<FormatCheckResult> formatResult = timeFile.CheckFormat();
                                    if (IsOk(formatResult))
                                    {
                                        // Only files that pass are recorded, so a failing file is
                                        // checked again on every run.
                                        results.AddRange(formatResult);
                                        //状態書込み
                                        binFile.AddCheckedOK(csvFilePath, 0);
                                        existUpdate = true;
                                    }
                                    else
                                    {
                                        // The full error list goes to the log before it is cut
                                        // down for display.
                                        WriteFormatCheckErrorLog(formatResult);
                                        //結果件数が多い場合は上位件数のみ表示
                                        if(formatResult.Count > 20) {
                                            // Keeps the first 20 entries. For example, 35 errors
                                            // become 20 plus one NG note that points at the log,
                                            // 21 entries in all.
                                            formatResult = formatResult
                                                .Where((r,idx)=>idx<20)
                                                .ToList();
                                            formatResult.Add(new FormatCheckResult(ResultCode.NG
                                                , String.Format("エラー上位{0}件表示。詳細はエラーログを確認してください。[{1}]"
                                                    , 20
                                                    , GetErrorLogPath())
                                                , csvFilePath));
                                        }
                                        results.AddRange(formatResult);
                                    }
                                }
                                else
                                {
                                    //OK記載があったファイルは、
                                    //代表メッシュコードを追記し、結果にOKだけ入れる。
                                    timeFile.AppendRepresentMeshcode<TimeMeshEntity>();
                                    results.Add(new FormatCheckResult(ResultCode.OK, "正常", csvFilePath));
                                }
                            }
                        }
                    }

                    NotifyProgress(null, 100);

                    //結果書込み
                    if (existUpdate)
                    {
                        binFile.Write();
                    }
                }
                return results;
            }
            catch (OperationCanceledException)
            {
                // On cancellation the results gathered so far are returned.
                return results;
            }
        }

        //シェイプファイル(GIS)生成
        public override List<ConvertResult> ConvertToShape()
        {
            List<ConvertResult> results = new List<ConvertResult>();
            progPrefix = "GIS";
            try
            {
                Mesh2Shape mesh2shape = GetMesh2ShapeInstance();
                try
                {
                    mesh2shape.RaiseProgress += new Converter.Converter.RaiseProgressCallback(ProgressHandler);
                    String legendPath = SinsuiConfig.Instance.LegendCsvPaths[LegendType.FloodTime];
                    // A return value of -1 marks failure. The write error, colour read errors and
                    // mesh read errors are then turned into NG results.
                    if (mesh2shape.ConvertTimeShape(FolderPath, legendPath, OutputMode) == -1)
                    {
                        if (mesh2shape.WriteError != null)
                        {
                            results.Add(CreateConvertResultNG(mesh2shape.WriteError, FolderPath));
                        }
                        results.AddRange(mesh2shape.ColorReadError.Select(c => CreateConvertResultNG(c, c.ErrorFile)));
                        results.AddRange(mesh2shape.MeshReadErrors.Select(c => CreateConvertResultNG(c, c.ErrorFile)));
                    }

                    // OK entries for the output files are added only if no NG result was recorded,
                    // so a failed conversion reports no outputs.
                    if (IsOk(results))
                    {
                        results.AddRange(CreateConvertResultsOK(mesh2shape.OutputFiles, "GIS"));
                    }
                }
                finally
                {
                    // Runs whether conversion finished, failed or was cancelled: the handler is
                    // detached and a garbage collection is forced.
                    mesh2shape.RaiseProgress -= new Converter.Converter.RaiseProgressCallback(ProgressHandler);
                    System.GC.Collect();
                }
            }
            catch (OperationCanceledException) { }
            // Cancellation is swallowed here, and whatever results exist are returned.
            return results;
        }

        //シェイプファイルを作成するCSVの種類
        public override CsvTypes[] GetShapeCsvTypes()
        {
            // Only the time CSV type is converted to shapes for this folder.
            return new[] { CsvTypes.Time };
        }

        //凡例にDepthを使用
        public override Boolean IsShapeUseDepthLegend()
        {
            // False, which matches the FloodTime legend that ConvertToShape uses.
            return false;
        }

        /// <summary>
        /// breakpointNo receives the case ids read from WL_STATION.CSV, and the returned path lies
        /// directly inside the given folder.
        /// </summary>
        private static String GetTimeFilePath(System.String csvFolderPath, System.String breakpointNo)
        {
            String csvFileName = GetTimeFileName(breakpointNo);

            return Path.Combine(csvFolderPath, csvFileName);
        }

        private static String GetTimeFileName(System.String breakpointNo)
        {
            // Plain concatenation, so case 12 maps to 12_TIME.CSV; the id is used as written, with
            // no padding or case change.
            return breakpointNo + "_TIME.CSV";
        }

    }
}
