/*
 * Treats a folder named KOUZUI as a root and does its work through one sub-manager per top-level
 * sub-folder that the factory accepts. Validation stops at the first sub-folder that fails and
 * otherwise merges their file lists. Every other operation builds a fresh sub-manager list,
 * filters it by that operation's target check and attaches this instance's ProgressHandler to each
 * entry. It then runs them in order, giving each an equal slice of 0–100 progress. A cancel thrown
 * as OperationCanceledException ends the loop quietly with the results gathered so far, and
 * finally always detaches the handler.
 */
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using static SinsuiCore.Common.GlobalValue;
using SinsuiCore.Config;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SinsuiCore.BuisinessLogic
{
    class CsvKozuiFolderManager : CsvDataManager
    {
        /// <summary>
        /// Compared with the upper-cased last folder name, so "kouzui" or "Kouzui" also match.
        /// </summary>
        public const string RootFolderName = "KOUZUI";

        public override DataType SelectedDataType => DataType.CsvKozui;

        public CsvKozuiFolderManager(string folderPath)
            :base(folderPath)
        {
        }

        public override bool IsTargetFolder()
        {
            // Path.GetFileName returns an empty string for a path ending in a separator, so such a
            // path is rejected even if the folder is KOUZUI.
            if (!System.IO.Path.GetFileName(this.FolderPath).ToUpper().Equals(RootFolderName))
            {
                return false;
            }
            return true;
        }

        public override FolderStructureResult ValidateFolderStructure()
        {
            var files = new List<string>();
            // The configured mode is passed to the factory for every sub-folder, so it decides
            // which sub-manager type validates each one.
            var managers = this.CreateSubManagers(this.FolderPath, SinsuiConfig.Instance.Options.Mode);
            // A root with no sub-folder passing IsTargetFolder is an error here. The operations
            // below simply return empty lists in that case.
            if (managers.Count == 0)
            {
                return new FolderStructureResult { ErrorMessage = string.Format("配下に水系フォルダが存在しません。[{0}]", this.FolderPath) };
            }
            foreach (var manager in managers)
            {
                var result = manager.ValidateFolderStructure();
                // The first failing sub-folder ends validation. Only its message is copied, so
                // Result keeps its default and files collected so far are dropped.
                if (result.Result != FolderStructureResult.ResultCode.Correct)
                {
                    // 配下のフォルダでエラーを検出したら終了
                    return new FolderStructureResult { ErrorMessage = result.ErrorMessage };
                }

                if (result.Files != null)
                {
                    // Child paths are made relative to this root by prefixing the sub-folder name.
                    // For example, "a.csv" from sub-folder X01 becomes "X01\a.csv".
                    files.AddRange(result.Files.Select(f => System.IO.Path.Combine(System.IO.Path.GetFileName(manager.FolderPath), f)).ToList());
                }

            }
            return new FolderStructureResult { Result = FolderStructureResult.ResultCode.Correct, Files = files };
        }

        public override List<FormatCheckResult> CheckFormat()
        {
            var results = new List<FormatCheckResult>();
            // Format checking uses every accepted sub-folder, with no extra target filter.
            var managers = this.CreateSubManagers(this.FolderPath, SinsuiConfig.Instance.Options.Mode);

            try
            {
                // CSVデータ管理クラスから呼ばれるRaiseProgressイベントを有効にする。
                managers.ForEach(m => m.RaiseProgress += this.ProgressHandler);

                var current = 0.0;
                // Each child's share of the 0–100 range. With 4 children it is 25, so their slices
                // start at 0, 25, 50 and 75. With 0 children this is infinity, but the loop never
                // runs.
                var baseLine = (1.0 / managers.Count) * 100;
                foreach (var manager in managers)
                {
                   
                    // キャンセルが押されたら例外送出
                    this.ConfirmCancel();
                    
                    // 進捗関連情報設定
                    this.SetProgInfo(manager.FolderPath, current, baseLine);
                    // Advanced before the child runs, so the next child's slice starts where this
                    // one ends.
                    current += baseLine;

                    // Results are appended as each child finishes, so a cancel in a later child
                    // still returns the earlier children's results.
                    var result = manager.CheckFormat();
                    results.AddRange(result);
                }
            }
            catch (OperationCanceledException)
            {
                // なにもしない
            }
            finally
            {
                // CSVデータ管理クラスから呼ばれるRaiseProgressイベントの有効化を解除
                managers.ForEach(m => m.RaiseProgress -= this.ProgressHandler);
            }

            return results;
        }

        public override IEnumerable<ConvertResult> MakeSimpleTile()
        {
            var results = new List<ConvertResult>();
            // Only children whose IsSimpleTileTarget is true take part.
            var managers = this.CreateSubSimpleTileManagers(this.FolderPath, SinsuiConfig.Instance.Options.Mode);

            try
            {
                // CSVデータ管理クラスから呼ばれるRaiseProgressイベントを有効にする。
                managers.ForEach(m => m.RaiseProgress += this.ProgressHandler);

                var current = 0.0;
                var baseLine = (1.0 / managers.Count) * 100;
                foreach (var manager in managers)
                {
                    // キャンセルが押されたら例外送出
                    this.ConfirmCancel();

                    // 進捗関連情報設定
                    this.SetProgInfo(null, current, baseLine);
                    current += baseLine;

                    var result = manager.MakeSimpleTile();
                    results.AddRange(result);
                }
            }
            catch (OperationCanceledException)
            {
                // なにもしない
            }
            finally
            {
                // CSVデータ管理クラスから呼ばれるRaiseProgressイベントの有効化を解除
                managers.ForEach(m => m.RaiseProgress -= this.ProgressHandler);
            }

            return results;
        }

        /// <summary>
        /// The root always reports itself as a simple-tile target. Its children are filtered
        /// separately in CreateSubSimpleTileManagers.
        /// </summary>
        public override bool IsSimpleTileTarget()
        {
            return true;
        }

        public override IEnumerable<ConvertResult> MakeContour()
        {
            var results = new List<ConvertResult>();
            // Children are filtered by IsContourTarget. Before the loop, each also receives this
            // instance's OutputMode along with the progress hook.
            var managers = this.CreateSubContourManagers(this.FolderPath, SinsuiConfig.Instance.Options.Mode);

            try
            {
                // CSVデータ管理クラスから呼ばれるRaiseProgressイベントを有効にする。
                managers.ForEach(m => { m.RaiseProgress += this.ProgressHandler; m.OutputMode = this.OutputMode; });

                var current = 0.0;
                var baseLine = (1.0 / managers.Count) * 100;
                foreach (var manager in managers)
                {
                    // キャンセルが押されたら例外送出
                    this.ConfirmCancel();

                    // 進捗関連情報設定
                    this.SetProgInfo(null, current, baseLine);
                    current += baseLine;

                    // Child output is appended in sub-folder order.
                    results.AddRange(manager.MakeContour());
                }
            }
            catch (OperationCanceledException)
            {
                // なにもしない
            }
            finally
            {
                // CSVデータ管理クラスから呼ばれるRaiseProgressイベントの有効化を解除
                managers.ForEach(m => m.RaiseProgress -= this.ProgressHandler);
            }

            return results;
        }

        public override CsvTypes[] GetContourCsvTypes()
        {
            // Contours at this root are built from the Maxall and MaxallTime CSV types.
            return new CsvTypes[] { CsvTypes.Maxall, CsvTypes.MaxallTime };
        }

        public override List<ConvertResult> ConvertToShape()
        {
            var results = new List<ConvertResult>();
            // Children are filtered by IsShapeTarget and, like the contour pass, inherit
            // OutputMode.
            var managers = this.CreateSubShapeManagers(this.FolderPath, SinsuiConfig.Instance.Options.Mode);

            try
            {
                // CSVデータ管理クラスから呼ばれるRaiseProgressイベントを有効にする。
                managers.ForEach(m => { m.RaiseProgress += this.ProgressHandler; m.OutputMode = this.OutputMode; });

                var current = 0.0;
                var baseLine = (1.0 / managers.Count) * 100;
                foreach (var manager in managers)
                {
                    // キャンセルが押されたら例外送出
                    this.ConfirmCancel();

                    // 進捗関連情報設定
                    this.SetProgInfo(null, current, baseLine);
                    current += baseLine;

                    results.AddRange(manager.ConvertToShape());
                }
            }
            catch (OperationCanceledException)
            {
                // なにもしない
            }
            finally
            {
                // CSVデータ管理クラスから呼ばれるRaiseProgressイベントの有効化を解除
                managers.ForEach(m => m.RaiseProgress -= this.ProgressHandler);
            }

            return results;
        }

        public override CsvTypes[] GetShapeCsvTypes()
        {
            // Shape conversion also takes DepthSpeed and Time besides the two types used for
            // contours and tiles.
            return new CsvTypes[] { CsvTypes.Maxall,  CsvTypes.MaxallTime, CsvTypes.DepthSpeed, CsvTypes.Time };
        }

        public override List<ConvertResult> ConvertToTile()
        {
            var results = new List<ConvertResult>();
            // Children are filtered by IsTileTarget. Unlike the shape and contour passes,
            // OutputMode is not copied to them.
            var managers = this.CreateSubTileManagers(this.FolderPath, SinsuiConfig.Instance.Options.Mode);

            try
            {
                // CSVデータ管理クラスから呼ばれるRaiseProgressイベントを有効にする。
                managers.ForEach(m => m.RaiseProgress += this.ProgressHandler);

                var current = 0.0;
                var baseLine = (1.0 / managers.Count) * 100;
                foreach (var manager in managers)
                {
                    // キャンセルが押されたら例外送出
                    this.ConfirmCancel();

                    // 進捗関連情報設定
                    this.SetProgInfo(null, current, baseLine);
                    current += baseLine;

                    results.AddRange(manager.ConvertToTile());
                }
            }
            catch (OperationCanceledException)
            {
                // なにもしない
            }
            finally
            {
                // CSVデータ管理クラスから呼ばれるRaiseProgressイベントの有効化を解除
                managers.ForEach(m => m.RaiseProgress -= this.ProgressHandler);
            }

            return results;
        }

        public override CsvTypes[] GetTileCsvTypes()
        {
            // Tiles use the same two CSV types as contours.
            return new CsvTypes[] { CsvTypes.Maxall, CsvTypes.MaxallTime };
        }

        public override List<ConvertResult> ConvertBatch()
        {
            var results = new List<ConvertResult>();
            // Children are filtered by IsBatchTarget and inherit OutputMode before the loop.
            var managers = this.CreateSubBatchManagers(this.FolderPath, SinsuiConfig.Instance.Options.Mode);

            try
            {
                // CSVデータ管理クラスから呼ばれるRaiseProgressイベントを有効にする。
                managers.ForEach(m => { m.RaiseProgress += this.ProgressHandler; m.OutputMode = this.OutputMode; });

                var current = 0.0;
                var baseLine = (1.0 / managers.Count) * 100;
                foreach (var manager in managers)
                {
                    // キャンセルが押されたら例外送出
                    this.ConfirmCancel();

                    // 進捗関連情報設定
                    this.SetProgInfo(null, current, baseLine);
                    current += baseLine;

                    results.AddRange(manager.ConvertBatch());
                }
            }
            catch (OperationCanceledException)
            {
                // なにもしない
            }
            finally
            {
                // CSVデータ管理クラスから呼ばれるRaiseProgressイベントの有効化を解除
                managers.ForEach(m => m.RaiseProgress -= this.ProgressHandler);
            }

            return results;
        }

        /// <summary>
        /// Builds one sub-manager per sub-folder directly under folderPath and keeps those whose
        /// IsTargetFolder is true. Every operation calls this again, so the directory is rescanned
        /// each time.
        /// </summary>
        protected virtual List<CsvDataManager> CreateSubManagers(string folderPath, SinsuiMode mode)
        {
            var managers = new List<CsvDataManager>();
            // Only immediate children are listed, so deeper folders are left to the sub-managers.
            // Directory.GetDirectories throws if folderPath does not exist.
            var subFolders = System.IO.Directory.GetDirectories(folderPath, "*", System.IO.SearchOption.TopDirectoryOnly);

            if (subFolders != null)
            {
                foreach (var subFolder in subFolders)
                {
                    // CSV水系コードフォルダ管理クラスを作成する。
                    var manager = DataManagerFactory.CsvSuikeiCodeFolderFactory(subFolder, mode);
                    // Sub-folders that the created manager rejects are skipped without any
                    // message.
                    if (manager.IsTargetFolder())
                    {
                        managers.Add(manager);
                    }
                }
            }

            // The children share this instance's CancelSource, so one cancel request reaches
            // whichever child is running.
            managers.ForEach(m => m.CancelSource = this.CancelSource);

            return managers;
        }

        protected virtual List<CsvDataManager> CreateSubSimpleTileManagers(string folderPath, SinsuiMode mode)
        {
            // Filters the full accepted list rather than rescanning with different rules. The
            // other Create methods below follow the same pattern with their own target checks.
            return this.CreateSubManagers(folderPath, mode).Where(m => m.IsSimpleTileTarget()).ToList(); ;
        }
        protected virtual List<CsvDataManager> CreateSubContourManagers(string folderPath, SinsuiMode mode)
        {
            return this.CreateSubManagers(folderPath, mode).Where(m => m.IsContourTarget()).ToList();
        }
        protected virtual List<CsvDataManager> CreateSubShapeManagers(string folderPath, SinsuiMode mode)
        {
            return this.CreateSubManagers(folderPath, mode).Where(m => m.IsShapeTarget()).ToList();
        }

        protected virtual List<CsvDataManager> CreateSubTileManagers(string folderPath, SinsuiMode mode)
        {
            return this.CreateSubManagers(folderPath, mode).Where(m => m.IsTileTarget()).ToList();
        }

        protected virtual List<CsvDataManager> CreateSubBatchManagers(string folderPath, SinsuiMode mode)
        {
            return this.CreateSubManagers(folderPath, mode).Where(m => m.IsBatchTarget()).ToList();
        }
    }
}
