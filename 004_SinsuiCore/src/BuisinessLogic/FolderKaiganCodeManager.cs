/*
 * Checks and format-checks a folder whose child folders are listed in a FolderIndex.CSV at its
 * root, handing each listed child to a sub-manager. The base class runs the shared flow, and the
 * two derived classes supply the index file type and the factories that turn a folder name into a
 * sub-manager. ValidateFolderStructure stops at the first problem, while CheckFormat gathers every
 * message and forwards child progress events to this manager. CheckFormat also sets the IsDisabled
 * flags that the Get...CsvTypes methods read, so those methods reflect the state left by the last
 * CheckFormat run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using static SinsuiCore.Common.Constant;
using static SinsuiCore.Common.GlobalValue;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 海岸コード＿河川なしフォルダのデータ管理機能を表すクラスです。
    /// </summary>
    public class FolderKaiganCodeManager : FolderDataManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderKaiganCodeManager(string folderPath) : base(folderPath) { }

        /// <summary>
        /// Returns at the first failure with a single message. On success, Files holds the index
        /// file plus each child's files, each prefixed with that child's folder name.
        /// </summary>
        public override FolderStructureResult ValidateFolderStructure(bool isSelectFolder)
        {
            try
            {
                var files = new List<string>();

                // Only a directly selected folder checks its parent chain; the nested calls below
                // pass false, so only the top-level call checks parents.
                if (isSelectFolder)
                {
                    var err = ValidateParentFolderStructure();
                    // Any non-null string ends validation here, even an empty one.
                    if (!(err is null)) { return new FolderStructureResult { ErrorMessage = err }; }
                }

                // 全体管理用インデックスファイル
                var path = GetFolderIndexCsvFilePath();
                if (!File.Exists(path)) { return new FolderStructureResult { ErrorMessage = $"全体管理用インデックスファイルが存在しません。[{path}]" }; }
                files.Add(GetRelativeFilePath(path));

                // An empty list is an error, but names that no factory accepts are dropped
                // silently by CreateSubManagers, which is caught by the next check.
                var folders = CreateFolderIndexFileInstance(path).LoadFolders();
                if (folders.Count == 0) { return new FolderStructureResult { ErrorMessage = $"フォルダ名が定義されていません。[{path}]" }; }

                var submgrs = CreateSubManagers(folders);
                // Reached when every listed name was rejected or the list yielded no managers.
                if (submgrs.Count == 0) { return new FolderStructureResult { ErrorMessage = $"配下に対象フォルダが存在しません。{GetSubFolderSample()}[{FolderPath}]" }; }
                foreach (var mgr in submgrs)
                {
                    if (!Directory.Exists(mgr.FolderPath)) { return new FolderStructureResult { ErrorMessage = $"フォルダが存在しません。[{mgr.FolderPath}]" }; }
                    // Passing false stops the child from checking its own parents again.
                    var result = mgr.ValidateFolderStructure(false);
                    if (result.Result != ResultCode.OK) { return new FolderStructureResult { ErrorMessage = result.ErrorMessage }; }
                    if (!(result.Files is null))
                    {
                        files.AddRange(result.Files.Select(f =>
                        {
                            // Makes child paths relative to this folder; for example, child folder
                            // ".../AB" reporting "c.csv" gives "AB" combined with "c.csv".
                            return Path.Combine(Path.GetFileName(mgr.FolderPath), f);
                        }).ToList());
                    }
                }
                return new FolderStructureResult { Result = ResultCode.OK, Files = files };
            }
            catch (SinsuiToolException e)
            {
                // A SinsuiToolException from any step above becomes an error result; other
                // exception types propagate to the caller.
                return new FolderStructureResult { ErrorMessage = e.ErrorMessage };
            }
        }

        /// <summary>
        /// Unlike validation, a failing child does not stop the loop; only a faulty index file ends
        /// the check early.
        /// </summary>
        public override FormatCheckResult CheckFormat()
        {
            var result = new FormatCheckResult();

            // 1. 全体管理用インデックスファイル
            var indicator = CreateFolderIndexFileInstance(GetFolderIndexCsvFilePath());
            var infos = indicator.CheckFormat();
            result.AddInfos(infos, indicator.FormatCheckErrorCount);
            // Returning here leaves the IsDisabled flags as they were before this call.
            if (!IsOK(result.Infos)) { return result; }   // インデックスファイルが不正 ⇒ 終了

            // 2. sub managers
            var rows = indicator.Entities.Select(idx => idx.FolderName).ToList();
            var submgrs = CreateSubManagers(rows);
            try
            {
                // The handlers are removed in the finally block, so they are detached even when
                // the check is cancelled partway.
                submgrs.ForEach(m => { m.RaiseProgress += ProgressHandler; });
                double curr = 0;
                // Each child gets an equal share of 100; with 4 children, length is 25 and the
                // children start at 0, 25, 50 and 75. With no children, the loop body never runs.
                double length = 100d / submgrs.Count;
                foreach (var m in submgrs)
                {
                    // If cancellation surfaces as OperationCanceledException, the catch below
                    // returns whatever results were gathered so far.
                    ConfirmCancel();
                    SetProgInfo(m.FolderPath, curr, length);
                    curr += length;

                    // A missing child folder is recorded as NG, and checking moves on to the next
                    // child.
                    if (!Directory.Exists(m.FolderPath)) { result.AddInfo(new FormatCheckResultInfo(ResultCode.NG, $"フォルダが存在しません。[{m.FolderPath}]")); continue; }
                    result.AddResult(m.CheckFormat());
                }
                if (IsAddFolderResult) { result.AddFolder(FolderPath, result.Infos); }

                // A flag is set when no child qualifies; for example, if none of 3 children is a
                // tile target, IsDisabledTile becomes true and GetTileCsvTypes returns null. On
                // cancellation these lines are skipped.
                IsDisabledSimpleTile = !submgrs.Exists(m => m.IsSimpleTileTarget());
                IsDisabledContour = !submgrs.Exists(m => m.IsContourTarget());
                IsDisabledTile = !submgrs.Exists(m => m.IsTileTarget());
            }
            catch (OperationCanceledException) { }
            finally
            {
                submgrs.ForEach(m => { m.RaiseProgress -= ProgressHandler; });
            }
            return result;
        }

        public override CsvType[] GetSimpleTileCsvTypes()
        {
            // Null, not an empty array, signals that the output is unavailable for this folder.
            if (IsDisabledSimpleTile) { return null; }
            return new[] { CsvType.MaxAll, CsvType.MaxAllTime };
        }

        public override CsvType[] GetContourCsvTypes()
        {
            if (IsDisabledContour) { return null; }
            return new[] { CsvType.MaxAll, CsvType.MaxAllTime };
        }

        public override CsvType[] GetTileCsvTypes()
        {
            if (IsDisabledTile) { return null; }
            return new[] { CsvType.MaxAll, CsvType.MaxAllTime };
        }

        /// <summary>
        /// 下位階層のマネージャを作成します。
        /// </summary>
        /// <param name="folders">下位階層のフォルダ名</param>
        /// <returns>下位階層のマネージャ</returns>
        protected virtual List<DataManager> CreateSubManagers(List<string> folders) { return new List<DataManager>(); }

        /// <summary>
        /// Each of these methods rereads the index file and rebuilds all sub-managers before
        /// filtering, so they do not depend on CheckFormat having run.
        /// </summary>
        protected override List<DataManager> CreateSubSimpleTileManagers()
        {
            var folders = CreateFolderIndexFileInstance(GetFolderIndexCsvFilePath()).LoadFolders();
            return CreateSubManagers(folders).Where(m => m.IsSimpleTileTarget()).ToList();
        }

        protected override List<DataManager> CreateSubContourManagers()
        {
            var folders = CreateFolderIndexFileInstance(GetFolderIndexCsvFilePath()).LoadFolders();
            return CreateSubManagers(folders).Where(m => m.IsContourTarget()).ToList();
        }

        protected override List<DataManager> CreateSubShapeManagers()
        {
            var folders = CreateFolderIndexFileInstance(GetFolderIndexCsvFilePath()).LoadFolders();
            return CreateSubManagers(folders).Where(m => m.IsShapeTarget()).ToList();
        }

        protected override List<DataManager> CreateSubTileManagers()
        {
            var folders = CreateFolderIndexFileInstance(GetFolderIndexCsvFilePath()).LoadFolders();
            return CreateSubManagers(folders).Where(m => m.IsTileTarget()).ToList();
        }

        protected override List<DataManager> CreateSubBatchManagers()
        {
            var folders = CreateFolderIndexFileInstance(GetFolderIndexCsvFilePath()).LoadFolders();
            // The result is the union of shape and tile targets; a child that is both appears
            // once.
            return CreateSubManagers(folders).Where(m => m.IsShapeTarget() || m.IsTileTarget()).ToList();
        }

        /// <summary>
        /// 全体管理用インデックスファイルのパスを取得します。
        /// </summary>
        /// <returns>全体管理用インデックスファイルのパス</returns>
        private string GetFolderIndexCsvFilePath()
        {
            return Path.Combine(FolderPath, "FolderIndex.CSV");
        }

        /// <summary>
        /// 全体管理用インデックスファイルのインスタンスを作成します。
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>全体管理用インデックスファイルのインスタンス</returns>
        protected virtual CsvFolderIndexFile CreateFolderIndexFileInstance(string filePath)
        {
            return null;
        }
    }

    /// <summary>
    /// 海岸コード＿河川なしフォルダ＿高潮用のデータ管理機能を表すクラスです。
    /// </summary>
    public class FolderKaiganCodeTakashioManager : FolderKaiganCodeManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderKaiganCodeTakashioManager(string folderPath) : base(folderPath) { }

        public override bool IsTargetFolder()
        {
            // A W-scale factory returning null counts as not a W-scale folder, because null is not
            // equal to true. So the folder is accepted when its name matches and no W-scale
            // manager claims it.
            return (KaiganShuuchiCodeFolder.IsMatch(FolderName) && (DataManagerFactory.FolderWScaleManagerFactory(FolderPath)?.IsTargetFolder() != true));
        }

        public override CsvType[] GetShapeCsvTypes()
        {
            // The shape output adds the two case types to the types offered for tiles.
            return new[] { CsvType.MaxAll, CsvType.MaxAllTime, CsvType.CaseDepth, CsvType.CaseTime };
        }

        protected override List<DataManager> CreateSubManagers(List<string> folders)
        {
            var mgrs = new List<DataManager>();
            // A null list gives an empty manager list, and the caller reports that as an error.
            if (!(folders is null))
            {
                foreach (var folder in folders)
                {
                    var path = Path.Combine(FolderPath, folder);
                    // The Shinsui-code manager is tried first. The Takashio-code factory is used
                    // only if the first returns null or rejects the folder, so a folder accepted
                    // by both is managed as Shinsui.
                    var mgr = DataManagerFactory.FolderShinsuiCodeManagerFactory(path);
                    if ((mgr != null) && (mgr.IsTargetFolder()))
                    {
                        mgrs.Add(mgr);
                    }
                    else
                    {
                        var mgr2 = DataManagerFactory.FolderTakashioCodeManagerFactory(path);
                        if ((mgr2 != null) && (mgr2.IsTargetFolder()))
                        {
                            mgrs.Add(mgr2);
                        }
                    }
                }
            }
            // Children share this manager's cancellation source, so one cancel stops the whole
            // tree.
            mgrs.ForEach(m => { m.CancelSource = CancelSource; });
            return mgrs;
        }

        protected override CsvFolderIndexFile CreateFolderIndexFileInstance(string filePath)
        {
            return new CsvFolderIndexTakashioFile(filePath);
        }
    }

    /// <summary>
    /// 海岸コード＿河川なしフォルダ＿津波用のデータ管理機能を表すクラスです。
    /// </summary>
    public class FolderKaiganCodeTsunamiManager : FolderKaiganCodeManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderKaiganCodeTsunamiManager(string folderPath) : base(folderPath) { }

        public override bool IsTargetFolder()
        {
            // This is the same rule as the Takashio variant, except that it uses the regional-code
            // name pattern.
            return (KaiganChiikiCodeFolder.IsMatch(FolderName) && (DataManagerFactory.FolderWScaleManagerFactory(FolderPath)?.IsTargetFolder() != true));
        }

        public override CsvType[] GetShapeCsvTypes()
        {
            // HighestWl is offered only in this Tsunami variant.
            return new[] { CsvType.MaxAll, CsvType.MaxAllTime, CsvType.CaseDepth, CsvType.CaseTime, CsvType.HighestWl };
        }

        protected override List<DataManager> CreateSubManagers(List<string> folders)
        {
            var mgrs = new List<DataManager>();
            if (!(folders is null))
            {
                foreach (var folder in folders)
                {
                    var path = Path.Combine(FolderPath, folder);
                    var mgr = DataManagerFactory.FolderShinsuiCodeManagerFactory(path);
                    if ((mgr != null) && (mgr.IsTargetFolder()))
                    {
                        mgrs.Add(mgr);
                    }
                    else
                    {
                        // This is the fallback when the Shinsui-code manager is missing or rejects
                        // the folder.
                        var mgr2 = DataManagerFactory.FolderTsunamiCodeManagerFactory(path);
                        if ((mgr2 != null) && (mgr2.IsTargetFolder()))
                        {
                            mgrs.Add(mgr2);
                        }
                    }
                }
            }
            mgrs.ForEach(m => { m.CancelSource = CancelSource; });
            return mgrs;
        }

        protected override CsvFolderIndexFile CreateFolderIndexFileInstance(string filePath)
        {
            return new CsvFolderIndexTsunamiFile(filePath);
        }
    }
}
