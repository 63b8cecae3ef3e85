/*
 * Runs checks and conversions over a folder whose work is done by child data managers, one per
 * sub-folder, built by CreateSubManagers and its filtered variants. Each operation builds its list
 * of children and hooks their RaiseProgress to this manager's ProgressHandler. It splits 0 to 100
 * progress evenly among them, calls the same operation on each and merges the results. It then
 * removes the handlers in a finally block. Cancellation through ConfirmCancel ends the loop but
 * still returns what was merged so far. CheckFormat also records in the IsDisabled fields which
 * conversion kinds have no target child.
 */
using SinsuiCore.BuisinessLogic.Result;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 子フォルダを管理するデータ管理クラスのスーパークラスです。
    /// </summary>
    public class FolderDataManager : DataManager
    {
        /// <summary>
        /// 各処理の対象となるサブフォルダが存在しないかどうか
        /// </summary>
        protected bool IsDisabledSimpleTile;
        /// <summary>
        /// These flags are assigned only at the end of CheckFormat and left unchanged when that run
        /// is cancelled. They therefore stay false until a check finishes.
        /// </summary>
        protected bool IsDisabledContour;
        protected bool IsDisabledTile;

        /// <summary>
        /// フォルダの検証結果を追加するかどうか
        /// </summary>
        protected bool IsAddFolderResult { get; set; } = false;

        /// <summary>
        /// FolderDataManagerクラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="folderPath">データ保存フォルダのパス</param>
        public FolderDataManager(string folderPath) : base(folderPath) { }

        /// <summary>
        /// サブフォルダのサンプルを取得します。
        /// </summary>
        /// <returns></returns>
        protected virtual string GetSubFolderSample() => string.Empty;

        #region 継承クラスで実装

        /// <summary>
        /// データ保存フォルダの配下の整合性を検証します。
        /// </summary>
        /// <param name="isSelectFolder">フォルダが選択されたかどうか</param>
        /// <returns>検証結果</returns>
        public override FolderStructureResult ValidateFolderStructure(bool isSelectFolder)
        {
            List<string> files = new List<string>();

            // 1．親階層のフォルダ名の検証
            if (isSelectFolder)
            {
                string result = ValidateParentFolderStructure();
                if (result != null)
                {
                    return new FolderStructureResult { ErrorMessage = result };
                }
            }

            // 2．配下のフォルダについても検証を実施する
            var dataManagers = CreateSubManagers();
            // With no child managers the folder fails. The hint from GetSubFolderSample comes
            // before the path, because the format string puts {1} ahead of [{0}].
            if (dataManagers.Count == 0)
            {
                return new FolderStructureResult
                { ErrorMessage = string.Format("配下に対象フォルダが存在しません。{1}[{0}]", FolderPath, GetSubFolderSample()) };
            }
            foreach (var dataManager in dataManagers)
            {
                // Existence is checked before the child is asked, and the first missing folder
                // ends validation.
                if (!Directory.Exists(dataManager.FolderPath))
                {
                    return new FolderStructureResult { ErrorMessage = string.Format("フォルダが存在しません。[{0}]", dataManager.FolderPath) };
                }

                // Children are called with false, so they skip their own ancestor check; only the
                // selected folder's ancestors are validated.
                FolderStructureResult result = dataManager.ValidateFolderStructure(false);
                if (result.Result != ResultCode.OK)
                {
                    // The first failing child's message is passed up unchanged, and no files are
                    // returned.
                    return new FolderStructureResult { ErrorMessage = result.ErrorMessage };
                }
                if (result.Files != null)
                {
                    // Child paths are made relative to this folder: a child folder named S that
                    // returns f.csv gives S/f.csv, with the platform's separator.
                    files.AddRange(result.Files.Select(f => Path.Combine(Path.GetFileName(dataManager.FolderPath), f)).ToList());
                }
            }

            return new FolderStructureResult { Result = ResultCode.OK, Files = files };
        }

        /// <summary>
        /// ファイル中身の整合性を検証・修正します。
        /// </summary>
        /// <returns>検証結果</returns>
        public override FormatCheckResult CheckFormat()
        {
            var result = new FormatCheckResult();

            // The list is created outside the try so that the finally block can unsubscribe the
            // same instances.
            var dataManagers = CreateSubManagers();
            try
            {
                // Child progress goes through ProgressHandler, and the finally block removes these
                // subscriptions, including after a cancellation or a child exception.
                dataManagers.ForEach(m => m.RaiseProgress += ProgressHandler);

                double progress = 0;
                // Each child gets an equal share: with 4 children the increment is 25 and they
                // start at 0, 25, 50 and 75. CheckFormat has no empty-list guard, so with no
                // children this double division gives positive infinity, but the loop then never
                // runs.
                double increment = (double)100 / dataManagers.Count;
                foreach (var dataManager in dataManagers)
                {
                    ConfirmCancel();
                    // Passes the child's path with its start and share, and progress then moves on
                    // for the next child.
                    SetProgInfo(dataManager.FolderPath, progress, increment);
                    progress += increment;

                    if (!Directory.Exists(dataManager.FolderPath))
                    {
                        // Unlike ValidateFolderStructure, a missing folder here is recorded as NG
                        // and the loop goes on to the next child.
                        result.AddInfo(new FormatCheckResultInfo(ResultCode.NG, string.Format("フォルダが存在しません。[{0}]", dataManager.FolderPath)));
                    }
                    else
                    {
                        result.AddResult(dataManager.CheckFormat());
                    }
                }

                if (IsAddFolderResult)
                {
                    // IsAddFolderResult is false unless a subclass sets it. When it is set, a
                    // folder entry built from all infos collected so far is added.
                    result.AddFolder(FolderPath, result.Infos);
                }

                // A flag is true when no child is a target of that kind, so with no children all
                // three become true. Cancellation skips these lines.
                IsDisabledSimpleTile = !dataManagers.Exists(m => m.IsSimpleTileTarget());
                IsDisabledContour    = !dataManagers.Exists(m => m.IsContourTarget());
                IsDisabledTile       = !dataManagers.Exists(m => m.IsTileTarget());
            }
            catch (OperationCanceledException)
            {
                // 処理中止
            }
            finally
            {
                dataManagers.ForEach(m => m.RaiseProgress -= ProgressHandler);
            }

            return result;
        }

        /// <summary>
        /// サブフォルダ単位で、V-GridデータからSimpleデータに変換します。
        /// </summary>
        /// <returns></returns>
        public override ConvertResult MakeSimpleTile()
        {
            ConvertResult result = new ConvertResult();

            // Only children for which IsSimpleTileTarget is true take part. With none, the empty
            // result is returned at once, before any subscription.
            List<DataManager> dataManagers = CreateSubSimpleTileManagers();
            if (dataManagers.Count == 0)
            {
                return result;
            }

            try
            {
                dataManagers.ForEach(m => m.RaiseProgress += ProgressHandler);

                double progress = 0;
                double increment = (double)100 / dataManagers.Count;
                foreach (var dataManager in dataManagers)
                {
                    ConfirmCancel();
                    // No path is passed here, unlike CheckFormat, which passes each child's folder
                    // path.
                    SetProgInfo(null, progress, increment);
                    progress += increment;

                    result.AddResult(dataManager.MakeSimpleTile());
                }

                if (IsAddFolderResult)
                {
                    // The folder entry is OK when IsOK accepts all infos merged from the children,
                    // and NG otherwise.
                    result.AddFolder(FolderPath, IsOK(result.Infos) ? ResultCode.OK : ResultCode.NG);
                }
            }
            catch (OperationCanceledException)
            {
                // 処理中止
            }
            finally
            {
                dataManagers.ForEach(m => m.RaiseProgress -= ProgressHandler);
            }

            return result;
        }

        /// <summary>
        /// サブフォルダ単位で、V-Gridデータから等値線図シェープファイルに変換します。
        /// </summary>
        /// <remarks>
        /// 等値線図対象外のファイルは、処理されません。
        /// </remarks>
        /// <returns>変換結果</returns>
        public override ConvertResult MakeContour()
        {
            ConvertResult result = new ConvertResult();

            List<DataManager> dataManagers = CreateSubContourManagers();
            if (dataManagers.Count == 0)
            {
                return result;
            }

            try
            {
                // OutputMode is copied to each child before it runs, as in ConvertToShape and
                // ConvertBatch; MakeSimpleTile and ConvertToTile do not copy it.
                dataManagers.ForEach(m => { m.RaiseProgress += ProgressHandler; m.OutputMode = OutputMode; });

                double progress = 0;
                double increment = (double)100 / dataManagers.Count;
                foreach (var dataManager in dataManagers)
                {
                    ConfirmCancel();
                    SetProgInfo(null, progress, increment);
                    progress += increment;

                    // Each child's result is merged in list order. An exception other than
                    // OperationCanceledException leaves the method after the finally block
                    // unsubscribes.
                    result.AddResult(dataManager.MakeContour());
                }

                if (IsAddFolderResult)
                {
                    result.AddFolder(FolderPath, IsOK(result.Infos) ? ResultCode.OK : ResultCode.NG);
                }
            }
            catch (OperationCanceledException)
            {
                // 処理中止
            }
            finally
            {
                dataManagers.ForEach(m => m.RaiseProgress -= ProgressHandler);
            }

            return result;
        }

        /// <summary>
        /// サブフォルダ単位で、V-SCENEデータからシェープファイルに変換します。
        /// </summary>
        /// <remarks>
        /// シェープファイル対象外のファイルは、処理されません。
        /// </remarks>
        /// <returns>変換結果</returns>
        public override ConvertResult ConvertToShape()
        {
            ConvertResult result = new ConvertResult();

            // The children come from CreateSubShapeManagers, which keeps those with IsShapeTarget
            // unless a subclass overrides it.
            List<DataManager> dataManagers = CreateSubShapeManagers();
            if (dataManagers.Count == 0)
            {
                return result;
            }

            try
            {
                dataManagers.ForEach(m => { m.RaiseProgress += ProgressHandler; m.OutputMode = OutputMode; });

                double progress = 0;
                double increment = (double)100 / dataManagers.Count;
                foreach (var dataManager in dataManagers)
                {
                    ConfirmCancel();
                    // Each child's start is the progress before its increment, so the last of n
                    // children starts at 100 - 100/n.
                    SetProgInfo(null, progress, increment);
                    progress += increment;

                    result.AddResult(dataManager.ConvertToShape());
                }

                if (IsAddFolderResult)
                {
                    result.AddFolder(FolderPath, IsOK(result.Infos) ? ResultCode.OK : ResultCode.NG);
                }
            }
            catch (OperationCanceledException)
            {
                // 処理中止
            }
            finally
            {
                dataManagers.ForEach(m => m.RaiseProgress -= ProgressHandler);
            }

            return result;
        }

        /// <summary>
        /// サブフォルダ単位で、V-SCENEデータからタイルデータに変換します。
        /// </summary>
        /// <returns>変換結果</returns>
        public override ConvertResult ConvertToTile()
        {
            ConvertResult result = new ConvertResult();

            // Tile conversion uses only the children for which IsTileTarget holds.
            List<DataManager> dataManagers = CreateSubTileManagers();
            if (dataManagers.Count == 0)
            {
                return result;
            }

            try
            {
                dataManagers.ForEach(m => m.RaiseProgress += ProgressHandler);

                double progress = 0;
                double increment = (double)100 / dataManagers.Count;
                foreach (var dataManager in dataManagers)
                {
                    ConfirmCancel();
                    SetProgInfo(null, progress, increment);
                    progress += increment;

                    result.AddResult(dataManager.ConvertToTile());
                }

                if (IsAddFolderResult)
                {
                    result.AddFolder(FolderPath, IsOK(result.Infos) ? ResultCode.OK : ResultCode.NG);
                }
            }
            catch (OperationCanceledException)
            {
                // 処理中止
            }
            finally
            {
                dataManagers.ForEach(m => m.RaiseProgress -= ProgressHandler);
            }

            return result;
        }

        /// <summary>
        /// サブフォルダ単位で、V-SCENEデータから連携資料（シェープ＋タイル）を一括変換します。
        /// </summary>
        /// <returns>変換結果</returns>
        public override ConvertResult ConvertBatch()
        {
            ConvertResult result = new ConvertResult();

            // A child joins the batch if it is a shape target, a tile target or both, and each
            // child is called once.
            List<DataManager> dataManagers = CreateSubBatchManagers();
            if (dataManagers.Count == 0)
            {
                return result;
            }

            try
            {
                dataManagers.ForEach(m => { m.RaiseProgress += ProgressHandler; m.OutputMode = OutputMode; });

                double progress = 0;
                double increment = (double)100 / dataManagers.Count;
                foreach (var dataManager in dataManagers)
                {
                    ConfirmCancel();
                    SetProgInfo(null, progress, increment);
                    progress += increment;

                    result.AddResult(dataManager.ConvertBatch());
                }

                if (IsAddFolderResult)
                {
                    result.AddFolder(FolderPath, IsOK(result.Infos) ? ResultCode.OK : ResultCode.NG);
                }
            }
            catch (OperationCanceledException)
            {
                // 処理中止
            }
            finally
            {
                dataManagers.ForEach(m => m.RaiseProgress -= ProgressHandler);
            }

            // The result is returned even when cancelled, holding only the children finished so
            // far.
            return result;
        }

        #endregion

        /// <summary>
        /// サブフォルダのデータ管理クラスを作成します。
        /// </summary>
        /// <returns>サブフォルダのデータ管理クラス</returns>
        protected virtual List<DataManager> CreateSubManagers() => new List<DataManager>();

        /// <summary>
        /// サブフォルダのSIMPLEタイル用データ管理クラスを作成します。
        /// </summary>
        /// <returns></returns>
        protected virtual List<DataManager> CreateSubSimpleTileManagers() => CreateSubManagers().Where(m => m.IsSimpleTileTarget()).ToList();

        /// <summary>
        /// サブフォルダの等値線図用データ管理クラスを作成します。
        /// </summary>
        /// <returns></returns>
        protected virtual List<DataManager> CreateSubContourManagers() => CreateSubManagers().Where(m => m.IsContourTarget()).ToList();

        /// <summary>
        /// サブフォルダのシェープ用データ管理クラスを作成します。
        /// </summary>
        /// <returns></returns>
        protected virtual List<DataManager> CreateSubShapeManagers() => CreateSubManagers().Where(m => m.IsShapeTarget()).ToList();

        /// <summary>
        /// サブフォルダのタイル用データ管理クラスを作成します。
        /// </summary>
        /// <returns></returns>
        protected virtual List<DataManager> CreateSubTileManagers() => CreateSubManagers().Where(m => m.IsTileTarget()).ToList();

        /// <summary>
        /// サブフォルダのシェープ+タイル用データ管理クラスを作成します。
        /// </summary>
        /// <returns></returns>
        protected virtual List<DataManager> CreateSubBatchManagers() => CreateSubManagers().Where(m => m.IsShapeTarget() || m.IsTileTarget()).ToList();
    }
}
