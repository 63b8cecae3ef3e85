/*
 * Runs each operation for a folder named by a six-digit code by passing the work to office-code
 * managers built from that folder's immediate subfolders. Every public operation creates fresh sub
 * managers through CreateSubManagers or one of its filtered variants, which also copy this
 * manager's CancelSource into them, and then works through them one by one. While it does so, the
 * inherited ProgressHandler is attached to each sub manager's RaiseProgress, and SetProgInfo gives
 * each sub manager an equal slice of the 0–100 range, so their progress is rescaled into this
 * manager's own notifications. The handlers are detached again in finally. The results of all sub
 * managers are concatenated, and a cancellation stops the loop but keeps what was already
 * gathered.
 */
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using static SinsuiCore.Common.GlobalValue;
using SinsuiCore.Config;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 水系コードフォルダ管理クラス
    /// </summary>
    class CsvSuikeiCodeFolderManager : CsvDataManager
    {
        #region 定数
        /// <summary>根フォルダフォーマット</summary>
        public const string RootFolderFormat = @"^(0[1-9]|[1-3][0-9]|4[0-7]|8[1-9]|90)([0-9]{4})$";
        #endregion

        #region プロパティ

        /// <summary>
        /// 選択されたデータ種別プロパティ
        /// </summary>
        public override DataType SelectedDataType
        {
            get
            {
                // Fixed for this class whatever the folder holds, so callers read this manager as
                // handling CsvSuikeiCode data.
                return DataType.CsvSuikeiCode;
            }
        }
        
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public CsvSuikeiCodeFolderManager(string folderPath)
            : base(folderPath)
        {
        }

        #endregion

        #region 公開メソッド

        /// <summary>
        /// 対象フォルダかを返します。
        /// </summary>
        /// <returns>判定結果(true:対象フォルダ/false:対象外フォルダ)</returns>
        public override bool IsTargetFolder()
        {
            // フォルダ名チェック
            if (!Regex.IsMatch(Path.GetFileName(FolderPath), RootFolderFormat))
            {
                // Only the folder name decides: RootFolderFormat needs two leading digits in 01–47
                // or 81–90 followed by exactly four digits, so "012345" is accepted while
                // "000001", "480001" or "0123456" are rejected; the folder's contents are not
                // examined.
                return false;
            }

            return true;
        }

        /// <summary>
        /// フォルダ構造チェック処理
        /// </summary>
        /// <returns>フォルダ構造チェック結果</returns>
        public override FolderStructureResult ValidateFolderStructure()
        {
            // 事務所マネージャーを作成
            var resfile = new List<string>();
            // Sub managers are rebuilt from the current immediate subfolders on every call, and
            // only subfolders whose office-code manager accepts itself through IsTargetFolder are
            // counted.
            var officeManagers = CreateSubManagers(FolderPath, SinsuiConfig.Instance.Options.Mode);
            if (officeManagers.Count == 0)
            {
                // With no accepted subfolder, Result keeps its NG default from BaseResult and the
                // message carries this folder's path.
                return new FolderStructureResult() { ErrorMessage = string.Format("配下に組織フォルダが存在しません。[{0}]", FolderPath) };
            }

            foreach (var om in officeManagers)
            {
                // 事務所構造チェック
                var offRes = om.ValidateFolderStructure();

                // The first office whose check is not Correct ends the whole check; later offices
                // are not examined, and only that office's message is carried over, with Result
                // left at NG.
                if (offRes.Result != FolderStructureResult.ResultCode.Correct)
                {
                    return new FolderStructureResult() { ErrorMessage = offRes.ErrorMessage };
                }
                if (offRes.Files != null)
                {
                    // Each file from an office is made relative to this folder by prefixing the
                    // office folder's name, e.g. office "ABC" reporting "x.csv" yields
                    // Path.Combine("ABC", "x.csv").
                    resfile.AddRange(offRes.Files.Select(f => System.IO.Path.Combine(System.IO.Path.GetFileName(om.FolderPath), f)).ToList());
                }
            }

            // 正常時はこちらのResultを返す
            return new FolderStructureResult() { Result = FolderStructureResult.ResultCode.Correct, Files = resfile };
        }

        /// <summary>
        /// フォーマットチェック処理
        /// </summary>
        /// <returns>フォーマットチェック結果</returns>
        public override List<FormatCheckResult> CheckFormat()
        {
            List<FormatCheckResult> results = new List<FormatCheckResult>();

            // 事務所マネージャーを作成
            var officeManagers = CreateSubManagers(FolderPath, SinsuiConfig.Instance.Options.Mode);

            // Subscribing before the loop lets each sub manager's NotifyProgress reach this
            // manager's ProgressHandler, which rescales the value into the current slice and
            // raises it again from this manager.
            try
            {
                // 事務所管理マネージャに進捗通知ハンドラーを追加
                officeManagers.ForEach(m => m.RaiseProgress += ProgressHandler);

                var curPos = 0.0;
                // Each office gets an equal share of 0–100 and curPos marks where its share
                // begins; with three offices delta is about 33.33, so the slices start at 0, about
                // 33.33 and about 66.67, which SetProgInfo rounds up to 0, 34 and 67. With no
                // office the division gives infinity rather than throwing, and the loop body never
                // runs.
                var delta = (1.0 / officeManagers.Count) * 100.0;
                foreach (var om in officeManagers)
                {
                    // Checked before each office, so a cancellation requested during one office
                    // takes effect before the next one starts; the OperationCanceledException is
                    // swallowed below and the results gathered so far are returned.
                    ConfirmCancel();
                    // Moves the progress offset to this office's slice and reports its start value
                    // at once; only this operation sends the office folder path as the progress
                    // message.
                    SetProgInfo(om.FolderPath, curPos, delta);
                    curPos += delta;

                    // 事務所配下のフォーマットチェック処理を行い
                    var res = om.CheckFormat();
                    results.AddRange(res);
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // 事務所管理マネージャから進捗通知ハンドラーを削除
                officeManagers.ForEach(m => m.RaiseProgress -= ProgressHandler);
            }

            return results;
        }

        /// <summary>
        /// 簡易図化処理
        /// </summary>
        /// <returns>変換結果</returns>
        public override IEnumerable<ConvertResult> MakeSimpleTile()
        {
            var results = new List<ConvertResult>();
            // Only sub managers whose IsSimpleTileTarget is true take part, so the share computed
            // below is divided over that filtered count.
            var officeManagers = CreateSubSimpleTileManagers(FolderPath, SinsuiConfig.Instance.Options.Mode);

            try
            {
                // 事務所管理マネージャに進捗通知ハンドラーを追加
                officeManagers.ForEach(m => m.RaiseProgress += ProgressHandler);

                var curPos = 0.0;
                var delta = (1.0 / officeManagers.Count) * 100.0;
                foreach (var om in officeManagers)
                {
                    ConfirmCancel();
                    // With a null message the start-of-slice notification carries no text, only
                    // the new progress value.
                    SetProgInfo(null, curPos, delta);
                    curPos += delta;

                    var mst = om.MakeSimpleTile();
                    results.AddRange(mst);
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // 事務所管理マネージャから進捗通知ハンドラーを削除
                officeManagers.ForEach(m => m.RaiseProgress -= ProgressHandler);
            }

            return results;
        }

        /// <summary>
        /// 簡易図化可能かを返します。
        /// </summary>
        /// <returns>簡易図可能(true:可能/false:不可能)</returns>
        public override bool IsSimpleTileTarget()
        {
            // Returns true as a literal, so a parent that filters with IsSimpleTileTarget keeps
            // this manager whatever its subfolders hold.
            return true;
        }

        /// <summary>
        /// 等値線作成処理
        /// </summary>
        /// <returns>処理結果</returns>
        public override IEnumerable<ConvertResult> MakeContour()
        {
            var results = new List<ConvertResult>();

            // 事務所マネージャーを作成
            var officeManagers = CreateSubContourManagers(FolderPath, SinsuiConfig.Instance.Options.Mode);

            // Besides the progress subscription, each sub manager gets this manager's OutputMode
            // before any conversion starts, so all offices use the same file-split mode.
            try
            {
                // 事務所管理マネージャに進捗通知ハンドラーを追加
                officeManagers.ForEach(m => { m.RaiseProgress += ProgressHandler; m.OutputMode = OutputMode; });

                var curPos = 0.0;
                var delta = (1.0 / officeManagers.Count) * 100.0;
                foreach (var om in officeManagers)
                {
                    ConfirmCancel();
                    SetProgInfo(null, curPos, delta);
                    curPos += delta;

                    results.AddRange(om.MakeContour());
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // 事務所管理マネージャから進捗通知ハンドラーを削除
                officeManagers.ForEach(m => m.RaiseProgress -= ProgressHandler);
            }

            return results;
        }

        /// <summary>
        /// 等値線変換可能種別を返します。
        /// </summary>
        /// <returns>変換可能種別</returns>
        public override CsvTypes[] GetContourCsvTypes()
        {
            // Two types are listed, so the inherited IsContourTarget sees a non-empty array and
            // treats this manager as a contour target.
            return new CsvTypes[] { CsvTypes.Maxall, CsvTypes.MaxallTime };
        }

        /// <summary>
        /// 形状変換処理
        /// </summary>
        /// <returns>変換結果</returns>
        public override List<ConvertResult> ConvertToShape()
        {
            List<ConvertResult> results = new List<ConvertResult>();

            // 事務所マネージャーを作成
            var officeManagers = CreateSubShapeManagers(FolderPath, SinsuiConfig.Instance.Options.Mode);

            try
            {
                // 事務所管理マネージャに進捗通知ハンドラーを追加
                officeManagers.ForEach(m => { m.RaiseProgress += ProgressHandler; m.OutputMode = OutputMode; });

                var curPos = 0.0;
                var delta = (1.0 / officeManagers.Count) * 100.0;
                foreach (var om in officeManagers)
                {
                    ConfirmCancel();
                    SetProgInfo(null, curPos, delta);
                    curPos += delta;

                    // 事務所配下の形状変換処理を行い、結果をマージする。
                    results.AddRange(om.ConvertToShape());
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // 事務所管理マネージャから進捗通知ハンドラーを削除
                officeManagers.ForEach(m => m.RaiseProgress -= ProgressHandler);
            }

            return results;
        }

        /// <summary>
        /// 形状変換可能種別を返します。
        /// </summary>
        /// <returns>形状変換可能種別</returns>
        public override CsvTypes[] GetShapeCsvTypes()
        {
            // Four shape-capable types, a non-empty list, so IsShapeTarget is true for this
            // manager.
            return new CsvTypes[] { CsvTypes.Maxall, CsvTypes.MaxallTime, CsvTypes.DepthSpeed, CsvTypes.Time };
        }

        /// <summary>
        /// タイル変換処理
        /// </summary>
        /// <returns>変換結果</returns>
        public override List<ConvertResult> ConvertToTile()
        {
            List<ConvertResult> results = new List<ConvertResult>();

            // 事務所マネージャーを作成
            var officeManagers = CreateSubTileManagers(FolderPath, SinsuiConfig.Instance.Options.Mode);

            try
            {
                // 事務所管理マネージャに進捗通知ハンドラーを追加
                officeManagers.ForEach(m => m.RaiseProgress += ProgressHandler);

                var curPos = 0.0;
                var delta = (1.0 / officeManagers.Count) * 100.0;
                foreach (var om in officeManagers)
                {
                    ConfirmCancel();
                    SetProgInfo(null, curPos, delta);
                    curPos += delta;

                    // 事務所配下のタイル変換処理を行い、結果をマージする。
                    results.AddRange(om.ConvertToTile());
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // 事務所管理マネージャから進捗通知ハンドラーを削除
                officeManagers.ForEach(m => m.RaiseProgress -= ProgressHandler);
            }

            return results;
        }

        /// <summary>
        /// タイル変換可能種別を返します。
        /// </summary>
        /// <returns>タイル変換可能種別</returns>
        public override CsvTypes[] GetTileCsvTypes()
        {
            // Non-empty again, so IsTileTarget is true; the tile set equals the contour set and is
            // a subset of the shape set.
            return new CsvTypes[] { CsvTypes.Maxall, CsvTypes.MaxallTime, };
        }

        /// <summary>
        /// 一括変換処理
        /// </summary>
        /// <returns>変換結果</returns>
        public override List<ConvertResult> ConvertBatch()
        {
            List<ConvertResult> results = new List<ConvertResult>();

            // 事務所マネージャーを作成
            var officeManagers = CreateSubBatchManagers(FolderPath, SinsuiConfig.Instance.Options.Mode);

            // Each office runs its own ConvertBatch; with the DataManager default, the office
            // splits its own progress between shape and tile work, and this manager then maps it
            // into that office's slice.
            try
            {
                // 事務所管理マネージャに進捗通知ハンドラーを追加
                officeManagers.ForEach(m => { m.RaiseProgress += ProgressHandler; m.OutputMode = OutputMode; });

                var curPos = 0.0;
                var delta = (1.0 / officeManagers.Count) * 100.0;
                foreach (var om in officeManagers)
                {
                    ConfirmCancel();
                    SetProgInfo(null, curPos, delta);
                    curPos += delta;

                    // 事務所配下の一括変換処理を行い、結果をマージする。
                    results.AddRange(om.ConvertBatch());
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // 事務所管理マネージャから進捗通知ハンドラーを削除
                officeManagers.ForEach(m => m.RaiseProgress -= ProgressHandler);
            }

            return results;
        }

        #endregion

        #region 非公開メソッド

        /// <summary>
        /// 配下管理マネージャを作成します。
        /// </summary>
        /// <param name="folderPath">事務所管理マネージャが対象とするフォルダパス</param>
        /// <param name="mode">河川モード</param>
        /// <returns>事務所管理マネージャのリスト</returns>
        protected virtual List<CsvDataManager> CreateSubManagers(string folderPath, SinsuiMode mode)
        {
            // 配下の組織フォルダから対象となるフォルダのみをチェックする
            List<CsvDataManager> subFolders = new List<CsvDataManager>();
            var folders = Directory.GetDirectories(folderPath, "*", SearchOption.TopDirectoryOnly);
            if (folders != null)
            {
                foreach (var folder in folders)
                {
                    // Every child folder gets an office-code manager for the given mode and is
                    // kept only if that manager's IsTargetFolder accepts it; other children are
                    // skipped without any message.
                    var manager = DataManagerFactory.CsvOfficeCodeFolderFactory(folder, mode);
                    if (manager.IsTargetFolder())
                    {
                        subFolders.Add(manager);
                    }
                }
            }

            // キャンセルトークンをセット
            subFolders.ForEach(m => m.CancelSource = CancelSource);
            // The CancelSource was copied into every kept manager just above, so cancelling this
            // manager's source also stops them; a source assigned to this manager after this point
            // does not reach managers already created.
            return subFolders;
        }

        /// <summary>
        /// Keeps the office managers that support simple tiles; because the method is virtual, a
        /// subclass can change which offices MakeSimpleTile drives.
        /// </summary>
        protected virtual List<CsvDataManager> CreateSubSimpleTileManagers(string folderPath, SinsuiMode mode)
        {
            return this.CreateSubManagers(folderPath, mode).Where(m => m.IsSimpleTileTarget()).ToList();
        }
        /// <summary>
        /// Keeps offices whose IsContourTarget is true, which under the DataManager default means a
        /// non-empty GetContourCsvTypes.
        /// </summary>
        protected virtual List<CsvDataManager> CreateSubContourManagers(string folderPath, SinsuiMode mode)
        {
            return this.CreateSubManagers(folderPath, mode).Where(m => m.IsContourTarget()).ToList();
        }
        /// <summary>
        /// Keeps offices whose IsShapeTarget is true; ConvertToShape drives only these.
        /// </summary>
        protected virtual List<CsvDataManager> CreateSubShapeManagers(string folderPath, SinsuiMode mode)
        {
            return this.CreateSubManagers(folderPath, mode).Where(m => m.IsShapeTarget()).ToList();
        }
        /// <summary>
        /// Keeps offices whose IsTileTarget is true; ConvertToTile drives only these.
        /// </summary>
        protected virtual List<CsvDataManager> CreateSubTileManagers(string folderPath, SinsuiMode mode)
        {
            return this.CreateSubManagers(folderPath, mode).Where(m => m.IsTileTarget()).ToList();
        }
        /// <summary>
        /// Under the DataManager default, IsBatchTarget returns true, so unless an office overrides
        /// it, every accepted office takes part in ConvertBatch.
        /// </summary>
        protected virtual List<CsvDataManager> CreateSubBatchManagers(string folderPath, SinsuiMode mode)
        {
            return this.CreateSubManagers(folderPath, mode).Where(m => m.IsBatchTarget()).ToList();
        }

        #endregion
    }
}
