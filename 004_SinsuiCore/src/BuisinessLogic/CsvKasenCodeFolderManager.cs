/*
 * Manages one folder whose name is either MERGE (in any letter case) or a ten-digit code matching
 * RootFolderFormat. It reads the folder's METADATA.CSV for the list of case folder names and hands
 * every operation to sub-managers built for those folders. Each operation loads the metadata,
 * derives the merge flag from the folder name, builds sub-managers through CreateSubManagers or
 * one of its filtered variants, and runs them in order. Their progress events are forwarded to
 * this manager's handler and detached again in a finally block, and progress is split evenly
 * across them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using SinsuiCore.Common;
using static SinsuiCore.Common.GlobalValue;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using System.Text.RegularExpressions;
using SinsuiCore.Config;
using SinsuiCore.BuisinessLogic.Entities;

namespace SinsuiCore.BuisinessLogic
{
    //河川コード単位フォルダの管理
    class CsvKasenCodeFolderManager : CsvDataManager
    {
        /// <summary>
        /// Compared against the upper-cased folder name, so a folder called merge or Merge is
        /// treated as the merge folder too.
        /// </summary>
        public const string MergeFolderName = "MERGE";
        /// <summary>
        /// Matches exactly ten digits: a two-digit prefix in 01–47, 81–89 or 90, then any eight
        /// digits. For example 0112345678 and 9000000000 match, while 4812345678 (prefix 48) and
        /// 011234567 (nine digits) do not.
        /// </summary>
        public const string RootFolderFormat = @"^(0[1-9]|[1-3][0-9]|4[0-7]|8[1-9]|90)([0-9]{8})$";

        public override DataType SelectedDataType
        {
            get { return DataType.CsvKasenCode; }
        }

        public CsvKasenCodeFolderManager(String folderPath)
            : base(folderPath)
        {}

        //フォルダの判定
        public override Boolean IsTargetFolder()
        {
            // Only the last path segment is tested, so the names of parent folders play no part.
            String folderName = Path.GetFileName(FolderPath);
            // The folder qualifies when either test passes: its name is MERGE in any case, or the
            // whole name matches RootFolderFormat.
            if (!folderName.ToUpper().Equals(MergeFolderName)
                && !Regex.IsMatch(folderName, RootFolderFormat))
            { return false; }
            
            return true;
        }

        //フォルダ構成のチェック
        public override FolderStructureResult ValidateFolderStructure()
        {
            // A SinsuiToolException raised while reading metadata or validating a sub-folder
            // becomes an error result instead of propagating.
            try
            {
                // Gathers the files reported by every sub-folder, each prefixed with that
                // sub-folder's name so the paths are relative to this folder.
                List<String> files = new List<String>();

                //METADATA.CSV存在チェック
                String metadataFile = Path.Combine(FolderPath, "METADATA.CSV");
                // Checked first because the case list comes from this file; without it no
                // sub-folder can be located.
                if (!File.Exists(metadataFile))
                {
                    // Only ErrorMessage is set, so Result keeps its default value, which is not
                    // the Correct value that callers test for.
                    return new FolderStructureResult { 
                        ErrorMessage = String.Format("メタデータファイルが存在しません。[{0}]", metadataFile) 
                    };
                }

                CsvMetadataFile metadata = GetMetadataFileInstance(metadataFile);
                // Case folder names listed in the metadata; each one becomes a sub-manager below.
                List<String> caseIds = metadata.LoadFolders();
                // Passed on so that an overriding CreateSubManagers can tell a MERGE folder from a
                // coded one.
                Boolean merge = Path.GetFileName(FolderPath).ToUpper().Equals(MergeFolderName);
                // Uses the configured run mode. With the base CreateSubManagers this list is
                // empty, so the loop does nothing and an empty Correct result is returned.
                List<CsvDataManager> managers = CreateSubManagers(FolderPath, caseIds, SinsuiConfig.Instance.Options.Mode, merge);
                foreach (var m in managers)
                {
                    // Validation stops at the first missing sub-folder or the first sub-folder
                    // that fails, and later sub-folders are not examined.
                    if (!Directory.Exists(m.FolderPath))
                    {
                        return new FolderStructureResult { 
                            ErrorMessage = String.Format("フォルダが存在しません。[{0}]", m.FolderPath) 
                        };
                    }
                    FolderStructureResult result = m.ValidateFolderStructure();
                    if (result.Result != FolderStructureResult.ResultCode.Correct)
                    {
                        // A new result is built that carries only the message, so any file list
                        // from the failed sub-folder is dropped.
                        return new FolderStructureResult { ErrorMessage = result.ErrorMessage };
                    }

					// A sub-folder may report success without a file list, so a null list is
					// skipped rather than enumerated.
					if (result.Files != null) {
		                // Sub-folder paths are relative to that sub-folder, and putting its folder
		                // name in front makes them relative to this folder. For example,
		                // sub-folder A01 with file B.CSV gives A01 joined with B.CSV.
		                files.AddRange(
		                    result.Files
		                        .Select( f => Path.Combine(Path.GetFileName(m.FolderPath), f))
		                        .ToList()
		                    );
					}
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
            // Unlike ValidateFolderStructure, this collects every finding: a missing sub-folder
            // adds an NG entry and checking goes on with the next one.
            List<FormatCheckResult> results = new List<FormatCheckResult>();

            //基本情報ファイルのチェック
            String mf = Path.Combine(FolderPath, "METADATA.CSV");
            CsvMetadataFile metadata = GetMetadataFileInstance(mf);
            List<FormatCheckResult> mfResults = metadata.CheckFormat();
            results.AddRange(mfResults);
            // If the metadata check fails, only the metadata results are returned and no
            // sub-folder is visited.
            if (!IsOk(mfResults))
            { return results; }

            // Case names are taken from the metadata entity's Folders list once its format check
            // has passed, rather than through LoadFolders.
            List<String> caseIds = metadata.Entity.Folders.Select(bp => bp.Name).ToList();
            Boolean merge = Path.GetFileName(FolderPath).ToUpper().Equals(MergeFolderName);
            List<CsvDataManager> managers = CreateSubManagers(FolderPath, caseIds, SinsuiConfig.Instance.Options.Mode, merge);
            try
            {
                // Sub-manager progress is routed to this manager's ProgressHandler. The removal in
                // finally uses a new delegate for the same method, which delegate equality treats
                // as the same handler.
                managers.ForEach(m => m.RaiseProgress += new RaiseProgressCallback(ProgressHandler));

                Double progressCount = 0;
                // Each sub-manager gets an equal share of 100. With 4 sub-managers the rate is 25
                // and the start values passed to SetProgInfo are 0, 25, 50 and 75. With none the
                // division gives infinity, but the loop then never runs.
                Double progressRate = (1 / (Double)managers.Count) * 100 ;

                foreach (var m in managers)
                {
                    // Checked before each sub-manager. A cancellation that surfaces as
                    // OperationCanceledException ends the loop, and the results gathered so far
                    // are returned.
                    ConfirmCancel();
                    // Here the sub-folder path is passed as the progress label; the conversion
                    // methods below pass null.
                    SetProgInfo(m.FolderPath, progressCount, progressRate);
                    progressCount += progressRate;

                    if (!Directory.Exists(m.FolderPath))
                    {
                        results.Add(new FormatCheckResult(ResultCode.NG, String.Format("フォルダが存在しません。[{0}]", m.FolderPath)));
                        continue;
                    }

                    List<FormatCheckResult> ffResults = m.CheckFormat();
                    results.AddRange(ffResults);
                }
            }
            catch (OperationCanceledException)
            {
                return results;
            }
            finally
            {
                managers.ForEach(m => m.RaiseProgress -= new RaiseProgressCallback(ProgressHandler));
            }

            return results;
        }

        //簡易タイル図生成
        public override IEnumerable<ConvertResult> MakeSimpleTile()
        {
            // Reads the case list through LoadFolders without a format check of METADATA.CSV, and
            // runs only sub-managers whose IsSimpleTileTarget returns true.
            List<ConvertResult> results = new List<ConvertResult>();

            //基本情報ファイルの読込み
            String mf = Path.Combine(FolderPath, "METADATA.CSV");
            CsvMetadataFile metadata = GetMetadataFileInstance(mf);
            List<String> caseIds = metadata.LoadFolders();
            Boolean merge = Path.GetFileName(FolderPath).ToUpper().Equals(MergeFolderName);
            List<CsvDataManager> managers = CreateSubSimpleTileManagers(FolderPath, caseIds, SinsuiConfig.Instance.Options.Mode, merge);
            try
            {
                managers.ForEach(m => m.RaiseProgress += new RaiseProgressCallback(ProgressHandler));
                Double progressCount = 0;
                Double progressRate = (1 / (Double)managers.Count) * 100 ;

                foreach (var m in managers)
                {
                    ConfirmCancel();
                    SetProgInfo(null, progressCount, progressRate);
                    progressCount += progressRate;

                    // Results are appended sub-manager by sub-manager, so they stay grouped by
                    // case folder.
                    IEnumerable<ConvertResult> ffResults = m.MakeSimpleTile();
                    results.AddRange(ffResults);
                }
            }
            catch (OperationCanceledException)
            {
                return results;
            }
            finally
            {
                managers.ForEach(m => m.RaiseProgress -= new RaiseProgressCallback(ProgressHandler));
            }

            return results;
        }

        //簡易タイル図対象判定
        public override Boolean IsSimpleTileTarget()
        {
            // Always true, so a manager of this kind is never filtered out where
            // IsSimpleTileTarget is used for selection.
            return true;
        }

        //コンター図生成
        public override IEnumerable<ConvertResult> MakeContour()
        {
            List<ConvertResult> results = new List<ConvertResult>();

            //基本情報ファイルの読込み
            String mf = Path.Combine(FolderPath, "METADATA.CSV");
            CsvMetadataFile metadata = GetMetadataFileInstance(mf);
            List<String> caseIds = metadata.LoadFolders();
            Boolean merge = Path.GetFileName(FolderPath).ToUpper().Equals(MergeFolderName);
            List<CsvDataManager> managers = CreateSubContourManagers(FolderPath, caseIds, SinsuiConfig.Instance.Options.Mode, merge);
            try
            {
                // OutputMode is copied to each sub-manager before the loop so they use the same
                // mode as this manager. MakeSimpleTile and ConvertToTile do not copy it.
                managers.ForEach(m => {
                    m.RaiseProgress += new RaiseProgressCallback(ProgressHandler);
                    m.OutputMode = OutputMode;
                });
                Double progressCount = 0;
                Double progressRate = (1 / (Double)managers.Count) * 100 ;
                foreach (var m in managers)
                {
                    ConfirmCancel();
                    SetProgInfo(null, progressCount, progressRate);
                    progressCount += progressRate;

                    results.AddRange(m.MakeContour());
                }
            }
            catch (OperationCanceledException) 
            {
                return results;
            }
            finally
            {
                managers.ForEach(m => m.RaiseProgress -= new RaiseProgressCallback(ProgressHandler));
            }

            return results;
        }

        //コンター図対象CSV
        public override CsvTypes[] GetContourCsvTypes()
        {
            // Contour output from this folder kind covers only the Maxall and MaxallTime CSV
            // types.
            return new[] { CsvTypes.Maxall, CsvTypes.MaxallTime };
        }

        //シェイプファイル(GIS)生成
        public override List<ConvertResult> ConvertToShape()
        {
            List<ConvertResult> results = new List<ConvertResult>();

            //基本情報ファイルの読込み
            String mf = Path.Combine(FolderPath, "METADATA.CSV");
            CsvMetadataFile metadata = GetMetadataFileInstance(mf);
            List<String> caseIds = metadata.LoadFolders();
            Boolean merge = Path.GetFileName(FolderPath).ToUpper().Equals(MergeFolderName);
            // Only sub-managers whose IsShapeTarget returns true are run.
            List<CsvDataManager> managers = CreateSubShapeManagers(FolderPath, caseIds, SinsuiConfig.Instance.Options.Mode, merge);
            try
            {
                managers.ForEach(m => {
                    m.RaiseProgress += new RaiseProgressCallback(ProgressHandler);
                    m.OutputMode = OutputMode;
                });
                Double progressCount = 0;
                Double progressRate = (1 / (Double)managers.Count) * 100;
                foreach (var m in managers)
                {
                    ConfirmCancel();
                    SetProgInfo(null, progressCount, progressRate);
                    progressCount += progressRate;

                    results.AddRange(m.ConvertToShape());
                }
            }
            catch (OperationCanceledException)
            {
                return results;
            }
            finally
            {
                managers.ForEach(m => m.RaiseProgress -= new RaiseProgressCallback(ProgressHandler));
            }

            return results;
        }

        //シェイプファイルを作成するCSVの種類
        public override CsvTypes[] GetShapeCsvTypes()
        {
            // Shape output covers four CSV types, two more than contour and tile output.
            return new[] { CsvTypes.Maxall, CsvTypes.MaxallTime, CsvTypes.DepthSpeed, CsvTypes.Time };
        }

        //タイルケース(静的地図)生成
        public override List<ConvertResult> ConvertToTile()
        {
            List<ConvertResult> results = new List<ConvertResult>();

            //基本情報ファイルの読込み
            String mf = Path.Combine(FolderPath, "METADATA.CSV");
            CsvMetadataFile metadata = GetMetadataFileInstance(mf);
            List<String> caseIds = metadata.LoadFolders();
            Boolean merge = Path.GetFileName(FolderPath).ToUpper().Equals(MergeFolderName);
            List<CsvDataManager> managers = CreateSubTileManagers(FolderPath, caseIds, SinsuiConfig.Instance.Options.Mode, merge);
            try
            {
                // OutputMode is not passed down here, so sub-managers keep their own setting.
                managers.ForEach(m => m.RaiseProgress += new RaiseProgressCallback(ProgressHandler));
                Double progressCount = 0;
                Double progressRate = (1 / (Double)managers.Count) * 100;
                foreach (var m in managers)
                {
                    ConfirmCancel();
                    SetProgInfo(null, progressCount, progressRate);
                    progressCount += progressRate;

                    results.AddRange(m.ConvertToTile());
                }
            }
            catch (OperationCanceledException)
            {
                return results;
            }
            finally
            {
                managers.ForEach(m => m.RaiseProgress -= new RaiseProgressCallback(ProgressHandler));
            }

            return results;
        }

        //タイルケース(静的地図)を作成するCSVの種類
        public override CsvTypes[] GetTileCsvTypes()
        {
            return new[] { CsvTypes.Maxall, CsvTypes.MaxallTime };
        }

        //バッチ生成
        public override List<ConvertResult> ConvertBatch()
        {
            List<ConvertResult> results = new List<ConvertResult>();

            //基本情報ファイルの読込み
            String mf = Path.Combine(FolderPath, "METADATA.CSV");
            CsvMetadataFile metadata = GetMetadataFileInstance(mf);
            List<String> caseIds = metadata.LoadFolders();
            Boolean merge = Path.GetFileName(FolderPath).ToUpper().Equals(MergeFolderName);
            // Only sub-managers whose IsBatchTarget returns true are run, and OutputMode is passed
            // down as for contours and shapes.
            List<CsvDataManager> managers = CreateSubBatchManagers(FolderPath, caseIds, SinsuiConfig.Instance.Options.Mode, merge);
            try
            {
                managers.ForEach(m => {
                    m.RaiseProgress += new RaiseProgressCallback(ProgressHandler);
                    m.OutputMode = OutputMode;
                });
                Double progressCount = 0;
                Double progressRate = (1 / (Double)managers.Count) * 100;
                foreach (var m in managers)
                {
                    ConfirmCancel();
                    SetProgInfo(null, progressCount, progressRate);
                    progressCount += progressRate;

                    results.AddRange(m.ConvertBatch());
                }
            }
            catch (OperationCanceledException)
            {
                return results;
            }
            finally
            {
                managers.ForEach(m => m.RaiseProgress -= new RaiseProgressCallback(ProgressHandler));
            }

            return results;
        }

        //下位のマネージャ生成
        protected virtual List<CsvDataManager> CreateSubManagers(String folderPath, List<String> cases, SinsuiMode mode, Boolean merge)
        {
            // Returns an empty list here, so without an override none of this class's operations
            // does any sub-folder work.
            return new List<CsvDataManager>();
        }

        //下位の簡易タイル図作成対象マネージャを取得
        protected virtual List<CsvDataManager> CreateSubSimpleTileManagers(String folderPath, List<String> cases, SinsuiMode mode, Boolean merge)
        {
            // Each filtered variant builds the full list, then keeps only managers whose matching
            // target check returns true. The variants are virtual, so a derived class can select
            // differently.
            return CreateSubManagers(folderPath, cases, mode, merge).Where(m => m.IsSimpleTileTarget()).ToList();
        }

        //下位のコンター図作成対象マネージャを取得
        protected virtual List<CsvDataManager> CreateSubContourManagers(String folderPath, List<String> cases, SinsuiMode mode, Boolean merge)
        {
            return CreateSubManagers(folderPath, cases, mode, merge).Where(m => m.IsContourTarget()).ToList();
        }

        //下位のシェイプ図作成対象マネージャを取得
        protected virtual List<CsvDataManager> CreateSubShapeManagers(String folderPath, List<String> cases, SinsuiMode mode, Boolean merge)
        {
            return CreateSubManagers(folderPath, cases, mode, merge).Where(m => m.IsShapeTarget()).ToList();
        }

        //下位のタイル図作成対象マネージャを取得
        protected virtual List<CsvDataManager> CreateSubTileManagers(String folderPath, List<String> cases, SinsuiMode mode, Boolean merge)
        {
            return CreateSubManagers(folderPath, cases, mode, merge).Where(m => m.IsTileTarget()).ToList();
        }

        //下位のバッチ作成対象マネージャを取得
        protected virtual List<CsvDataManager> CreateSubBatchManagers(String folderPath, List<String> cases, SinsuiMode mode, Boolean merge)
        {
            return CreateSubManagers(folderPath, cases, mode, merge).Where(m => m.IsBatchTarget()).ToList();
        }

    }
}
