/*
 * Treats a folder named exactly W-L1 or W-L2 as a node in a folder tree and delegates each
 * operation to one child manager per direct subfolder that the kasen-code factory produces and
 * that accepts itself through IsTargetFolder. Every operation (structure validation, format check,
 * simple tile, contour, shape, tile, batch) rebuilds the child list from disk, narrows it with the
 * child's own target check, runs the children in turn and merges their results into one list.
 * Children share this manager's CancelSource, and their progress events reach ProgressHandler only
 * while an operation runs. Progress is split evenly across the children, and a cancellation
 * returns the results gathered so far.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Config;
using CsvTypes = SinsuiCore.Common.GlobalValue.CsvTypes;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 浸水区域コードフォルダマネージャ
    /// </summary>
    internal class CsvShinsuiCodeFolderManager : CsvDataManager
    {
        /// <summary>ルートフォルダの接頭詞</summary>
        public const string RootFolderFolderNamePrefix = "shinsui-";

        /// <summary>ルートフォルダ名</summary>
        public static readonly string RootFolderFormat = string.Format("^{0}[0-9]{{5}}$", RootFolderFolderNamePrefix);

        #region プロパティ

        /// <summary>
        /// このマネージャが扱うデータ種別
        /// </summary>
        public override DataType SelectedDataType
        {
            get { return DataType.CsvShinsuiCode; }
        }

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">CSVを含むフォルダパス</param>
        public CsvShinsuiCodeFolderManager(string folderPath)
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
            // The folder name is lowercased before matching, so "Shinsui-12345" is accepted. Only
            // the last path segment is tested, so a trailing separator yields an empty name and
            // the folder is rejected.
            if (!Regex.IsMatch(Path.GetFileName(FolderPath).ToLower(), RootFolderFormat))
            {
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
            // The child list is built from disk each time, with the mode taken from the global
            // configuration when the call is made.
            var subManagers = CreateSubManagers(FolderPath, SinsuiConfig.Instance.Options.Mode);

            // A shinsui folder with no accepted child folder is a structure error, reported with a
            // message naming this folder and no file list.
            if (subManagers.Count == 0)
            {//ウルトラ異常
                return new FolderStructureResult() { ErrorMessage = string.Format("配下に確率規模フォルダが存在しません。[{0}]", this.FolderPath) };
            }

            foreach (var manager in subManagers)
            {
                // Each child validates its own subtree. The first failing child ends the loop, its
                // message is passed up unchanged and the files already gathered are not returned.
                FolderStructureResult rslt = manager.ValidateFolderStructure();
                if (rslt.Result != FolderStructureResult.ResultCode.Correct)
                {
                    return new FolderStructureResult() { ErrorMessage = rslt.ErrorMessage };
                }
                if (rslt.Files != null)
                {
                    // Each level prepends its child folder's name, so file paths returned from
                    // here are relative to this folder. For example, child S reporting K and a.csv
                    // joined becomes S, K and a.csv joined by the platform separator.
                    fileList.AddRange(
                        rslt.Files.Select(f => Path.Combine(Path.GetFileName(manager.FolderPath), f)).ToList());
                }
            }
            return new FolderStructureResult() { Result = FolderStructureResult.ResultCode.Correct, Files = fileList };
        }

        /// <summary>
        /// フォーマットを確認します(ディレクトリ再帰を含む)
        /// </summary>
        /// <returns>フォーマットチェック結果リスト</returns>
        public override List<FormatCheckResult> CheckFormat()
        {
            var resultList = new List<FormatCheckResult>();
            var subMgrs = CreateSubManagers(FolderPath, SinsuiConfig.Instance.Options.Mode);

            try
            {
                // Child progress events are forwarded to this manager's handler only for the
                // duration of this operation.
                subMgrs.ForEach(m => { m.RaiseProgress += ProgressHandler; });

                var progress = 0.0;
                // The 100-point range is divided evenly. With 3 children each gets about 33.3,
                // with slices starting at 0, 33.3 and 66.7. With none the result is infinity, no
                // child runs and an empty list comes back.
                var progressUnit = (1.0 / subMgrs.Count) * 100;

                foreach (var subMgr in subMgrs)
                {
                    // An OperationCanceledException thrown before or during a child is swallowed
                    // below, so callers receive the partial list instead of an exception.
                    ConfirmCancel();

                    // The start and width of this child's slice are reported before it runs, so
                    // its own progress can be placed inside that slice. Only the format check
                    // passes the child folder path.
                    SetProgInfo(subMgr.FolderPath, progress, progressUnit);
                    // Moved on before the child runs, so the value always marks where the next
                    // child's slice begins.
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
                // Detaching in finally keeps children from holding this handler after a failure.
                // Exceptions other than cancellation still reach the caller.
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
            // Only children passing IsSimpleTileTarget are counted and run.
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
            // Always true, so a parent filtering by this check keeps this folder.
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
                subMgrs.ForEach(m =>
                {
                    m.RaiseProgress += ProgressHandler;
                    // Each child takes this manager's OutputMode before it runs; the simple tile
                    // and tile paths do not pass it down.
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
            // Contour and tile ask for Maxall and MaxallTime; shape also asks for DepthSpeed and
            // Time. A fresh array is returned each call.
            return new CsvTypes[] { CsvTypes.Maxall, CsvTypes.MaxallTime };
        }

        /// <summary>
        /// Shapeファイルを生成する(フォルダ再帰を含む)
        /// </summary>
        /// <returns>変換結果リスト</returns>
        public override List<ConvertResult> ConvertToShape()
        {
            var rsltList = new List<ConvertResult>();
            // Only children passing IsShapeTarget run, and each receives OutputMode first.
            var subMgrs = CreateSubShapeManagers(FolderPath, SinsuiConfig.Instance.Options.Mode);

            try
            {
                subMgrs.ForEach(m =>
                {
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
            return new CsvTypes[] { CsvTypes.Maxall, CsvTypes.MaxallTime, CsvTypes.DepthSpeed, CsvTypes.Time };
        }

        /// <summary>
        /// Tileファイルを生成する(フォルダ再帰を含む)
        /// </summary>
        /// <returns>変換結果リスト</returns>
        public override List<ConvertResult> ConvertToTile()
        {
            var rsltList = new List<ConvertResult>();
            // Only children passing IsTileTarget run; OutputMode is not copied here.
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
        /// Tileファイルを生成する(フォルダ再帰を含む)
        /// 一括構築用
        /// </summary>
        /// <returns>変換結果リスト</returns>
        public override List<ConvertResult> ConvertBatch()
        {
            var rsltList = new List<ConvertResult>();
            // Batch runs only children passing IsBatchTarget, after giving each this manager's
            // OutputMode.
            var subMgrs = CreateSubBatchManagers(FolderPath, SinsuiConfig.Instance.Options.Mode);

            try
            {
                subMgrs.ForEach(m =>
                {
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

        #region サブフォルダマネージャーの生成

        /// <summary>
        /// 浸水区域コードフォルダなら中の確率規模コードフォルダをすべて抜き出す
        /// </summary>
        /// <param name="folderPath">CSVを含むフォルダパス</param>
        /// <param name="mode">動作モード</param>
        /// <returns>新しい子供達</returns>
        protected virtual List<CsvDataManager> CreateSubManagers(string folderPath, SinsuiMode mode)
        {
            var subCsvMgrs = new List<CsvDataManager>();
            // Only direct subfolders are listed; each level below is found by its own manager. A
            // missing folder makes this call throw.
            string[] subFolders = System.IO.Directory.GetDirectories(folderPath, "*", SearchOption.TopDirectoryOnly);

            if (subFolders != null)
            {
                foreach (var subFolder in subFolders)
                {
                    // Each subfolder is wrapped by the scale-code factory for the given mode, and
                    // folders whose manager rejects itself are skipped without error.
                    var mgr = DataManagerFactory.CsvScaleCodeFolderFactory(subFolder, mode);
                    if (mgr.IsTargetFolder())
                    {
                        subCsvMgrs.Add(mgr);
                    }
                }
            }
            // Sharing one CancelSource lets a single cancel stop every level below this one. Only
            // kept managers receive it.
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
            // Each operation filter starts from a fresh CreateSubManagers call, so the disk is
            // rescanned and the child's own check for that operation decides membership.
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
