/*
 * Treats a folder whose lowercased name is "shinsui-" followed by exactly five digits as a node in
 * a folder tree, and delegates each operation to one child manager per direct subfolder. The
 * children come from the scale-code factory and are kept only if they pass their own
 * IsTargetFolder check. Every operation rebuilds the child list from disk, narrows it with the
 * child's own target check for that operation, runs the children one after another and merges
 * their results into a single list. All children share this manager's CancelSource. While an
 * operation runs, their progress events are routed to ProgressHandler, and that subscription is
 * removed in a finally block. Each child receives an equal slice of the 0–100 progress range, and
 * a cancellation returns whatever results were already gathered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Config;
using CsvTypes = SinsuiCore.Common.GlobalValue.CsvTypes;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 確率規模フォルダマネージャ
    /// </summary>
    internal class CsvScaleCodeFolderManager : CsvDataManager
    {
        /// <summary>ルートフォルダ名(レベル1)</summary>
        public const string RootFolderNameL1 = "W-L1";

        /// <summary>ルートフォルダ名(レベル2)</summary>
        public const string RootFolderNameL2 = "W-L2";

        #region プロパティ

        /// <summary>
        /// このマネージャが扱うデータ種別
        /// </summary>
        public override DataType SelectedDataType
        {
            get {return DataType.CsvScaleCode;}
        }
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">CSVを含むフォルダパス</param>
        public CsvScaleCodeFolderManager(string folderPath)
            : base(folderPath)
        {
        }

        #region オーバーライド

        /// <summary>
        /// 処理対象フォルダかどうかを判定する
        /// オーバーライドして使います。
        /// </summary>
        /// <returns>処理対象フォルダならtrue</returns>
        public override bool IsTargetFolder()
        {
            // Only the last path segment is compared, ordinally and case-sensitively, so "w-l1" is
            // rejected. A path ending in a separator yields an empty name and is rejected as well.
            var folderName = Path.GetFileName(FolderPath);
            if (!folderName.Equals(RootFolderNameL1) && !folderName.Equals(RootFolderNameL2))
            {//ルートフォルダ以外
                return false;
            }
            return true;
        }

        /// <summary>
        /// 配下のフォルダ及びファイル構造を検証する(フォルダ再帰を含む)
        /// </summary>
        /// <returns>検証結果</returns>
        public override FolderStructureResult ValidateFolderStructure()
        {
            var fileList = new List<string>();
            // Children are rebuilt from disk on every call, and the mode is read from the global
            // configuration at call time, so subfolders added since the last call are seen.
            var subManagers = CreateSubManagers(FolderPath, SinsuiConfig.Instance.Options.Mode);
            
            // With no accepted child folder the structure is invalid, and the returned result
            // carries only the message, with no file list.
            if (subManagers.Count == 0)
            {//ウルトラ異常
                return new FolderStructureResult() { ErrorMessage = string.Format("配下に水系フォルダが存在しません。[{0}]", this.FolderPath) };
            }

            foreach (var manager in subManagers)
            {
                // Validation recurses through the children. The first child that is not Correct
                // stops the loop, so later children are not checked and files gathered so far are
                // dropped.
                FolderStructureResult rslt = manager.ValidateFolderStructure();
                if (rslt.Result != FolderStructureResult.ResultCode.Correct)
                {
                    // Only the child's message is passed upward; its partial file list is
                    // discarded.
                    return new FolderStructureResult() { ErrorMessage = rslt.ErrorMessage };    
                }
                if (rslt.Files != null)
                {
                    // Child paths are relative to the child folder, so the child folder's name is
                    // prepended to make them relative to this folder. For example, a child folder
                    // K reporting a.csv yields K and a.csv joined by the platform separator.
                    fileList.AddRange(
                        rslt.Files.Select(f => Path.Combine(Path.GetFileName(manager.FolderPath), f)).ToList());
                }
            }
            return new FolderStructureResult() { Result = FolderStructureResult.ResultCode.Correct, Files = fileList };
        }

        /// <summary>
        /// フォーマットを確認します(ディレクトリ再帰を含む)
        /// </summary>
        /// <returns>フォーマットチェック結果</returns>
        public override List<FormatCheckResult> CheckFormat()
        {
            var resultList = new List<FormatCheckResult>();
            var subMgrs = CreateSubManagers(FolderPath, SinsuiConfig.Instance.Options.Mode);

            try
            {
                // Subscribing before the loop routes each child's progress events to this
                // manager's handler while that child runs.
                subMgrs.ForEach(m => { m.RaiseProgress += ProgressHandler; });

                var progress = 0.0;
                // Each child gets an equal share of 100. With 4 children progressUnit is 25,
                // giving the ranges 0–25, 25–50, 50–75 and 75–100. With no children the double
                // division yields infinity rather than an exception, the loop does not run and an
                // empty list is returned.
                var progressUnit = (1.0 / subMgrs.Count) * 100;

                foreach (var subMgr in subMgrs)
                {
                    // Cancellation is checked before each child. An OperationCanceledException
                    // raised here or inside a child is caught below, which ends the loop and
                    // returns the results collected up to that point.
                    ConfirmCancel();

                    // progress is the start and progressUnit the width of this child's range. Only
                    // the format check passes the child folder path; the other operations pass
                    // null.
                    SetProgInfo(subMgr.FolderPath, progress, progressUnit);
                    // Advanced before the child runs, so it already holds the start of the next
                    // child's range.
                    progress += progressUnit;
                    var rslt = subMgr.CheckFormat();
                    resultList.AddRange(rslt);
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // Unsubscribing in finally detaches the handler even when a child throws something
                // other than cancellation, which still propagates to the caller.
                subMgrs.ForEach(m => { m.RaiseProgress -= ProgressHandler; });
            }
            return resultList;
        }

        /// <summary>
        /// 簡易タイルを生成する(フォルダ再帰を含む)
        /// </summary>
        /// <returns>変換結果リスト</returns>
        public override IEnumerable<ConvertResult> MakeSimpleTile()
        {
            var rsltList = new List<ConvertResult>();
            // Only children whose IsSimpleTileTarget returns true take part, so progressUnit is
            // divided among those rather than among all subfolders.
            var subMgrs = CreateSubSimpleTileManagers(FolderPath, SinsuiConfig.Instance.Options.Mode);

            try
            {
                subMgrs.ForEach(m => { m.RaiseProgress += ProgressHandler; });

                var progress = 0.0;
                var progressUnit = (1.0 / subMgrs.Count) * 100;

                foreach (var subMgr in subMgrs)
                {
                    ConfirmCancel();

                    SetProgInfo(null, progress, progressUnit);
                    progress += progressUnit;
                    var rslt = subMgr.MakeSimpleTile();
                    rsltList.AddRange(rslt);
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                subMgrs.ForEach(m => { m.RaiseProgress -= ProgressHandler; });
            }
            return rsltList;
        }

        /// <summary>
        /// 簡易タイル生成対象か？
        /// </summary>
        /// <returns>簡易タイル生成対象true以外false</returns>
        public override bool IsSimpleTileTarget()
        {
            // Reporting true lets a parent that filters its children by this check keep this
            // level.
            return true;
        }

        /// <summary>
        /// 等値線を生成する(ディレクトリ再帰を含む)
        /// </summary>
        /// <returns>変換結果リスト</returns>
        public override IEnumerable<ConvertResult> MakeContour()
        {
            var rsltList = new List<ConvertResult>();
            var subMgrs = CreateSubContourManagers(FolderPath, SinsuiConfig.Instance.Options.Mode);

            try
            {
                subMgrs.ForEach(m => {
                    m.RaiseProgress += ProgressHandler;
                    // Children inherit this manager's OutputMode before running. The simple tile
                    // and tile operations do not copy it.
                    m.OutputMode = OutputMode;
                });

                var progress = 0.0;
                var progressUnit = (1.0 / subMgrs.Count) * 100;

                foreach (var subMgr in subMgrs)
                {
                    ConfirmCancel();

                    SetProgInfo(null, progress, progressUnit);
                    progress += progressUnit;
                    rsltList.AddRange(subMgr.MakeContour());
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                subMgrs.ForEach(m => { m.RaiseProgress -= ProgressHandler; });
            }
            return rsltList;
        }

        /// <summary>
        /// 取得する対象の CSV の PNG 種別を取得する
        /// </summary>
        /// <returns>取得対象の CSV の PNG 種別</returns>
        public override CsvTypes[] GetContourCsvTypes()
        {
            return new CsvTypes[] { CsvTypes.Maxall, CsvTypes.MaxallTime };
        }

        /// <summary>
        /// Shapeファイルを生成する(ディレクトリ再帰を含む)
        /// </summary>
        /// <returns>変換結果リスト</returns>
        public override List<ConvertResult> ConvertToShape()
        {
            var rsltList = new List<ConvertResult>();
            var subMgrs = CreateSubShapeManagers(FolderPath, SinsuiConfig.Instance.Options.Mode);

            try
            {
                subMgrs.ForEach(m => {
                    m.RaiseProgress += ProgressHandler;
                    m.OutputMode = OutputMode;
                });

                var progress = 0.0;
                var progressUnit = (1.0 / subMgrs.Count) * 100;

                foreach (var subMgr in subMgrs)
                {
                    ConfirmCancel();

                    SetProgInfo(null, progress, progressUnit);
                    progress += progressUnit;
                    rsltList.AddRange(subMgr.ConvertToShape());
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                subMgrs.ForEach(m => { m.RaiseProgress -= ProgressHandler; });
            }
            return rsltList;
        }

        /// <summary>
        /// 取得対象の CSV の PNG 種別を取得する
        /// </summary>
        /// <returns>取得対象の CSV の PNG 種別</returns>
        public override CsvTypes[] GetShapeCsvTypes()
        {
            // Shape output asks for two more CSV types than contour and tile, which both return
            // only Maxall and MaxallTime. A new array is built on each call, so callers may modify
            // it.
            return new CsvTypes[] { CsvTypes.Maxall, CsvTypes.MaxallTime, CsvTypes.DepthSpeed, CsvTypes.Time };
        }

        /// <summary>
        /// Tileファイルを生成する(ディレクトリ再帰を含む)
        /// </summary>
        /// <returns>変換結果リスト</returns>
        public override List<ConvertResult> ConvertToTile()
        {
            var rsltList = new List<ConvertResult>();
            var subMgrs = CreateSubTileManagers(FolderPath, SinsuiConfig.Instance.Options.Mode);

            try
            {
                subMgrs.ForEach(m => { m.RaiseProgress += ProgressHandler; });

                var progress = 0.0;
                var progressUnit = (1.0 / subMgrs.Count) * 100;

                foreach (var subMgr in subMgrs)
                {
                    ConfirmCancel();

                    SetProgInfo(null, progress, progressUnit);
                    progress += progressUnit;
                    rsltList.AddRange(subMgr.ConvertToTile());
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                subMgrs.ForEach(m => { m.RaiseProgress -= ProgressHandler; });
            }
            return rsltList;
        }

        /// <summary>
        /// 取得対象の CSV の PNG 種別を取得する
        /// </summary>
        /// <returns>取得対象の CSV の PNG 種別</returns>
        public override CsvTypes[] GetTileCsvTypes()
        {
            return new CsvTypes[] { CsvTypes.Maxall, CsvTypes.MaxallTime };
        }
        
        /// <summary>
        /// Tileファイルを生成する(ディレクトリ再帰を含む)
        /// 一括構築用
        /// </summary>
        /// <returns>変換結果リスト</returns>
        public override List<ConvertResult> ConvertBatch()
        {
            var rsltList = new List<ConvertResult>();
            // Only children passing IsBatchTarget run, and like contour and shape, each receives
            // this manager's OutputMode first.
            var subMgrs = CreateSubBatchManagers(FolderPath, SinsuiConfig.Instance.Options.Mode);

            try
            {
                subMgrs.ForEach(m => {
                    m.RaiseProgress += ProgressHandler;
                    m.OutputMode = OutputMode;
                });

                var progress = 0.0;
                var progressUnit = (1.0 / subMgrs.Count) * 100;

                foreach (var subMgr in subMgrs)
                {
                    ConfirmCancel();

                    SetProgInfo(null, progress, progressUnit);
                    progress += progressUnit;
                    rsltList.AddRange(subMgr.ConvertBatch());
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                subMgrs.ForEach(m => { m.RaiseProgress -= ProgressHandler; });
            }
            return rsltList;
        }

        #endregion

        #region サブフォルダマネージャの生成

        /// <summary>
        /// 確率規模フォルダなら中の河川コードフォルダをすべて抜き出す
        /// </summary>
        /// <param name="folderPath">CSVを含むフォルダパス</param>
        /// <param name="mode">動作モード</param>
        /// <returns>新しい子供達</returns>
        protected virtual List<CsvDataManager> CreateSubManagers(string folderPath, SinsuiMode mode)
        {
            var subCsvMgrs = new List<CsvDataManager>();
            // Only direct subfolders are listed; deeper levels are reached through the children's
            // own CreateSubManagers. A folder path that does not exist makes this call throw.
            string[] subFolders = System.IO.Directory.GetDirectories(folderPath, "*", SearchOption.TopDirectoryOnly);

            if (subFolders != null)
            {
                foreach (var subFolder in subFolders)
                {
                    // Each subfolder is wrapped by the kasen-code factory for the given mode.
                    // Subfolders whose manager rejects itself are skipped without any error.
                    var mgr = DataManagerFactory.CsvKasenCodeFolderFactory(subFolder, mode);
                    if (mgr.IsTargetFolder())
                    {
                        subCsvMgrs.Add(mgr);
                    }
                }
            }
            // One shared CancelSource lets a cancel issued at the top reach every level of the
            // tree. It is set after filtering, so only kept managers receive it.
            subCsvMgrs.ForEach(m => m.CancelSource = this.CancelSource);//キャンセル管理をセットする
            return subCsvMgrs;
        }

        /// <summary>
        /// 簡易タイル生成対象サブフォルダマネージャーリストを生成する。
        /// </summary>
        /// <param name="folderPath">CSVを含むフォルダパス</param>
        /// <param name="mode">動作モード</param>
        /// <returns>簡易タイル生成対象サブフォルダマネージャーリスト</returns>
        protected virtual List<CsvDataManager> CreateSubSimpleTileManagers(string folderPath, SinsuiMode mode)
        {
            // The operation filters build on a fresh CreateSubManagers call, so each operation
            // rescans the disk and applies the child's own check for that operation.
            return CreateSubManagers(folderPath, mode).Where(m => m.IsSimpleTileTarget()).ToList();
        }

        /// <summary>
        /// 等値線生成対象サブフォルダマネージャーリストを生成する。
        /// </summary>
        /// <param name="folderPath">CSVを含むフォルダパス</param>
        /// <param name="mode">動作モード</param>
        /// <returns>等値線生成対象サブフォルダマネージャーリスト</returns>
        protected virtual List<CsvDataManager> CreateSubContourManagers(string folderPath, SinsuiMode mode)
        {
            return CreateSubManagers(folderPath, mode).Where(m => m.IsContourTarget()).ToList();
        }

        /// <summary>
        /// ShapeFile生成対象サブフォルダマネージャーリストを生成する。
        /// </summary>
        /// <param name="folderPath">CSVを含むフォルダパス</param>
        /// <param name="mode">動作モード</param>
        /// <returns>ShapeFile生成対象サブフォルダマネージャーリスト</returns>
        protected virtual List<CsvDataManager> CreateSubShapeManagers(string folderPath, SinsuiMode mode)
        {
            return CreateSubManagers(folderPath, mode).Where(m => m.IsShapeTarget()).ToList();
        }

        /// <summary>
        /// Tile生成対象サブフォルダマネージャーリストを生成する。
        /// </summary>
        /// <param name="folderPath">CSVを含むフォルダパス</param>
        /// <param name="mode">動作モード</param>
        /// <returns>Tile生成対象サブフォルダマネージャーリスト</returns>
        protected virtual List<CsvDataManager> CreateSubTileManagers(string folderPath, SinsuiMode mode)
        {
            return CreateSubManagers(folderPath, mode).Where(m => m.IsTileTarget()).ToList();
        }

        /// <summary>
        /// Batch生成対象サブフォルダマネージャーリストを生成する。
        /// </summary>
        /// <param name="folderPath">CSVを含むフォルダパス</param>
        /// <param name="mode">動作モード</param>
        /// <returns>Batch生成対象サブフォルダマネージャーリスト</returns>
        protected virtual List<CsvDataManager> CreateSubBatchManagers(string folderPath, SinsuiMode mode)
        {
            return CreateSubManagers(folderPath, mode).Where(m => m.IsBatchTarget()).ToList();
        }

        #endregion
    }
}
