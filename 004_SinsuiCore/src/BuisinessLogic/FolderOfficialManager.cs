/*
 * Validates an official-data folder by handing the work to sub-managers for its max-depth CSV
 * folder and its PDF folder, and works out which map outputs are possible. CheckFormat gets the
 * sub-managers from CreateSubManagers and routes their RaiseProgress events to this instance's
 * ProgressHandler. It checks each sub-manager in turn while advancing a progress bar, then sets
 * the IsDisabledSimpleTile, IsDisabledContour and IsDisabledTile flags from what the sub-managers
 * report. The Naisui, Takashio and Tsunami subclasses differ only in which parent scale folders
 * ValidateParentFolderStructure accepts. All three build the same CSV-then-PDF list and pass on
 * this instance's CancelSource.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Common.GlobalValue;
using static SinsuiCore.BuisinessLogic.DataManager;
using static SinsuiCore.Common.Constant;

namespace SinsuiCore.BuisinessLogic {
    /// <summary>
    /// 公表データ管理クラス
    /// </summary>
    public class FolderOfficialManager : FolderDataManager {
        //--------------------------------------------------------------------
        // コンストラクタ
        //--------------------------------------------------------------------

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderOfficialManager(string folderPath) : base(folderPath) {
            // none.
        }

        //--------------------------------------------------------------------
        // 内部メソッド宣言
        //--------------------------------------------------------------------

        /// <summary>
        /// 対象フォルダかどうかの判定を行う
        /// </summary>
        /// <returns>判定結果（TRUE：対象フォルダ、FALSE：対象外フォルダ）</returns>
        public override bool IsTargetFolder() {
            // Recognition depends on the folder's own name alone; the folder's contents are not
            // inspected here.
            return Constant.OfficialFolder.IsMatch(FolderName);
        }

        /// <summary>
        /// フォルダ構成に誤りがないかチェックを行う
        /// </summary>
        /// <returns>実行結果</returns>
        public override FormatCheckResult CheckFormat() {
            // Collects the results for each sub-folder; when a run is cancelled, this partly
            // filled object is still what gets returned.
            FormatCheckResult result = new FormatCheckResult();

            //下位のデータ管理クラスインスタンスを生成
            List<DataManager> managers = CreateSubManagers();

            // The finally block detaches the progress handlers attached below, even when a check
            // throws or is cancelled.
            try {
                // Routes each sub-manager's RaiseProgress to this instance's ProgressHandler, so
                // that progress from every child comes through one handler.
                managers.ForEach(m => {
                    // イベントハンドラ設定
                    m.RaiseProgress += new RaiseProgressCallback(ProgressHandler);
                });

                // フォルダ構成チェック
                //     ※ポップアップメッセージ中のプログレスバーの数値を進捗状況に応る
                double progress = 0; // progress value
                // The divisor leaves out one manager because the PDF manager does not advance the
                // bar below. With the usual CSV and PDF pair, Count is 2, so increment is 100/1 =
                // 100 and the CSV step alone fills the bar. With a single manager the divisor
                // stays 1, which again gives 100.
                double increment = 100d / ((managers.Count > 1) ? managers.Count - 1 : managers.Count);// forCsv, forPdfで100%になるようにする
                // Managers are checked in list order, CSV before PDF as the subclasses build them.
                // A missing folder is recorded as an NG info and does not stop the loop.
                foreach (var manager in managers) {
                    // ラベルの更新
                    ConfirmCancel();
                    // Only non-PDF managers move the bar. SetProgInfo receives the starting value
                    // and the step for this folder, then progress grows by that step, for example
                    // from 0 to 100 for a single CSV folder.
                    if (manager.GetType() != typeof(FolderPdfManager)) {
                        SetProgInfo(manager.FolderPath, progress, increment);
                        progress += increment;
                    }

                    // フォルダ構成チェック実行
                    if (!Directory.Exists(manager.FolderPath)) {
                        // A sub-folder that is absent is reported instead of checked, so its own
                        // CheckFormat never runs against a path that does not exist.
                        result.AddInfo(new FormatCheckResultInfo(ResultCode.NG, string.Format("フォルダが存在しません。[{0}]", manager.FolderPath)));
                    } else {
                        // Merges the sub-manager's whole result, including any infos it collected,
                        // into this folder's result.
                        result.AddResult(manager.CheckFormat());
                    }
                }

                // 配下Infoの割り当て
                if (IsAddFolderResult) {
                    // When enabled, this groups every info gathered so far under this folder's
                    // path. It runs after the loop so that infos from all sub-folders are
                    // included.
                    result.AddFolder(FolderPath, result.Infos);
                }

                // 簡易ハザードマップ可能判定
                IsDisabledSimpleTile = !managers.Exists(m => m.IsSimpleTileTarget());

                // 等高線可能判定
                IsDisabledContour = !managers.Exists(m => m.IsContourTarget());

                // タイル地図為判定
                IsDisabledTile = !managers.Exists(m => m.IsTileTarget());

            } catch (OperationCanceledException) {
                // none.

            } finally {
                // Detaching uses a new delegate with the same target and method, which delegate
                // equality treats as the one added above. The sub-managers are therefore left with
                // no reference to this instance's handler.
                managers.ForEach(m => {
                    // イベントハンドラ解除
                    m.RaiseProgress -= new RaiseProgressCallback(ProgressHandler);
                });
            }

            // If cancellation interrupted the try block, the three IsDisabled flags were not
            // reassigned and keep their earlier values.
            return result;
        }

        #region 簡易ハザードマップ生成/等高線生成/タイル地図生成関係処理

        /// <summary>
        /// 簡易ハザードマップに使用するCSV種類を取得する
        /// </summary>
        /// <returns>CSV種類</returns>
        public override CsvType[] GetSimpleTileCsvTypes() {
            // Official folders feed simple tiles from the same two CSV kinds, MaxAll and
            // MaxAllTime. Each call builds a new array.
            return new CsvType[] { CsvType.MaxAll, CsvType.MaxAllTime };
        }

        /// <summary>
        /// 等高線生成に使用するCSV種類を取得する
        /// </summary>
        /// <returns>CSV種類</returns>
        public override CsvType[] GetContourCsvTypes() {
            // Contours use the same MaxAll and MaxAllTime pair.
            return new CsvType[] { CsvType.MaxAll, CsvType.MaxAllTime };
        }

        /// <summary>
        /// 浸水領域図生成に使用するCSV種類を取得する
        /// </summary>
        /// <returns>CSV種類</returns>
        public override CsvType[] GetShapeCsvTypes() {
            // Shape output also uses only MaxAll and MaxAllTime here, without the case-based
            // kinds.
            return new CsvType[] { CsvType.MaxAll, CsvType.MaxAllTime };
        }

        /// <summary>
        /// タイル地図生成に使用するCSV種類を取得する
        /// </summary>
        /// <returns>CSV種類</returns>
        public override CsvType[] GetTileCsvTypes() {
            // Tile maps use the same pair as the other three outputs.
            return new CsvType[] { CsvType.MaxAll, CsvType.MaxAllTime };
        }

        #endregion
    }

    /// <summary>
    /// 公表データ（内水）管理クラス
    /// </summary>
    public class FolderOfficialNaisuiManager : FolderOfficialManager {
        //--------------------------------------------------------------------
        // コンストラクタ
        //--------------------------------------------------------------------

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderOfficialNaisuiManager(string folderPath) : base(folderPath) {
            // none.
        }

        //--------------------------------------------------------------------
        // 内部メソッド宣言
        //--------------------------------------------------------------------

        /// <summary>
        /// 上位までのフォルダ構成が存在するかチェック
        /// </summary>
        /// <returns>検証結果（問題が無い場合は"null"）</returns>
        public override string ValidateParentFolderStructure() {
            // Path.GetFullPath resolves the ".." so that GetFileName returns a real name; for a
            // folder at A/B/C, parentName is B.
            string parentName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..")));
            // Goes two levels up: for A/B/C, itselfName is A, which must match the data-storage
            // code folder pattern.
            string itselfName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..")));

            // The grandparent is checked first, so a wrong storage folder is reported even when
            // the scale folder is also wrong.
            if (Constant.ShinsuiCodeFolder.IsMatch(itselfName)) {
                // 確率規模L2フォルダから確認する
                if (Constant.WScaleL2Folder.IsMatch(parentName)
                 || Constant.WScaleL1Folder.IsMatch(parentName)
                 || Constant.WScaleL1dFolder.IsMatch(parentName)) {
                    // Null signals success to callers. The inland-water variant accepts three
                    // scale-folder patterns (WScaleL2Folder, WScaleL1Folder and WScaleL1dFolder),
                    // while the storm-surge and tsunami variants accept only the first two.
                    return null;
                } else {
                    // 確率規模フォルダの不在
                    return string.Format("上位の確率規模フォルダ({0}|{1}|{2})が見つかりません。フォルダ構成を確認してください。", Constant.WScaleL2Folder.Name, Constant.WScaleL1Folder.Name, Constant.WScaleL1dFolder.Name);
                }
            } else {
                // データ保存フォルダの不在
                return string.Format("上位のデータ保存フォルダ({0})が見つかりません。フォルダ構成を確認してください。", Constant.ShinsuiCodeFolder.GetFolderNameSample().Replace('0', 'x'));
            }
        }

        /// <summary>
        /// 下位のフォルダ管理クラスインスタンスを生成する
        /// </summary>
        /// <returns>下位のフォルダ管理クラスインスタンス</returns>
        protected override List<DataManager> CreateSubManagers() {
            // Builds the list in a fixed order, CSV first and PDF second, which CheckFormat relies
            // on when it leaves the PDF manager out of the progress steps.
            List<DataManager> managers = new List<DataManager>();

            // 最大水深・浸水継続時間のCSVフォルダ
            CsvMaxAllManager csvMaxAllManager = DataManagerFactory.CsvMaxAllManagerFactory(Path.Combine(FolderPath, Constant.MaxAllFolder.Name));
            // The CSV manager is added only when the factory returns one for the combined path.
            if (csvMaxAllManager != null) {
                managers.Add(csvMaxAllManager);
            }

            // PDFフォルダ
            FolderPdfManager folderPdfManager = DataManagerFactory.FolderPdfManagerFactory(Path.Combine(FolderPath, Constant.PdfFolder.Name));
            // Added without a null check and placed last, so it is the manager that CheckFormat
            // skips when advancing progress.
            managers.Add(folderPdfManager);

            // 実行時キャンセルトークンの設定
            managers.ForEach(m => {
                // Because the children share this instance's CancelSource, one cancellation
                // reaches every child check.
                m.CancelSource = CancelSource;
            });

            // The returned managers have not yet been checked for folder existence; CheckFormat
            // does that before calling each one.
            return managers;
        }
    }

    /// <summary>
    /// 公表データ（高潮）管理クラス
    /// </summary>
    public class FolderOfficialTakashioManager : FolderOfficialManager {
        //--------------------------------------------------------------------
        // コンストラクタ
        //--------------------------------------------------------------------

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderOfficialTakashioManager(string folderPath) : base(folderPath) {
            // none.
        }

        //--------------------------------------------------------------------
        // 内部メソッド宣言
        //--------------------------------------------------------------------

        /// <summary>
        /// 上位までのフォルダ構成が存在するかチェック
        /// </summary>
        /// <returns>検証結果（問題が無い場合は"null"）</returns>
        public override string ValidateParentFolderStructure() {
            // parentName is the folder directly above; the next line takes the grandparent's name
            // the same way.
            string parentName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..")));
            string itselfName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..")));

            // A grandparent that is not a data-storage folder is reported before the scale folder
            // is looked at.
            if (Constant.ShinsuiCodeFolder.IsMatch(itselfName)) {
                // 確率規模L2フォルダから確認する
                if (Constant.WScaleL2Folder.IsMatch(parentName) || Constant.WScaleL1Folder.IsMatch(parentName)) {
                    // Storm surge accepts only parents matching WScaleL2Folder or WScaleL1Folder,
                    // so a WScaleL1dFolder parent is rejected.
                    return null;
                } else {
                    // 確率規模フォルダの不在
                    return string.Format("上位の確率規模フォルダ({0}|{1})が見つかりません。フォルダ構成を確認してください。", Constant.WScaleL2Folder.Name, Constant.WScaleL1Folder.Name);
                }
            } else {
                // データ保存フォルダの不在
                return string.Format("上位のデータ保存フォルダ({0})が見つかりません。フォルダ構成を確認してください。", Constant.ShinsuiCodeFolder.GetFolderNameSample().Replace('0', 'x'));
            }
        }

        /// <summary>
        /// 下位のフォルダ管理クラスインスタンスを生成する
        /// </summary>
        /// <returns>下位のフォルダ管理クラスインスタンス</returns>
        protected override List<DataManager> CreateSubManagers() {
            // Same CSV-then-PDF order as the other official variants.
            List<DataManager> managers = new List<DataManager>();

            // 最大水深・浸水継続時間のCSVフォルダ
            CsvMaxAllManager csvMaxAllManager = DataManagerFactory.CsvMaxAllManagerFactory(Path.Combine(FolderPath, Constant.MaxAllFolder.Name));
            // When the factory gives no CSV manager, PDF is left alone in the list, and
            // CheckFormat's increment becomes 100/1.
            if (csvMaxAllManager != null) {
                managers.Add(csvMaxAllManager);
            }

            // PDFフォルダ
            FolderPdfManager folderPdfManager = DataManagerFactory.FolderPdfManagerFactory(Path.Combine(FolderPath, Constant.PdfFolder.Name));
            // The PDF manager is appended whether or not a CSV manager was found.
            managers.Add(folderPdfManager);

            // 実行時キャンセルトークンの設定
            managers.ForEach(m => {
                // The children inherit this folder's CancelSource.
                m.CancelSource = CancelSource;
            });

            return managers;
        }
    }

    /// <summary>
    /// 公表データ（津波）管理クラス
    /// </summary>
    public class FolderOfficialTsunamiManager : FolderOfficialManager {
        //--------------------------------------------------------------------
        // コンストラクタ
        //--------------------------------------------------------------------

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderOfficialTsunamiManager(string folderPath) : base(folderPath) {
            // none.
        }

        //--------------------------------------------------------------------
        // 内部メソッド宣言
        //--------------------------------------------------------------------

        /// <summary>
        /// 上位までのフォルダ構成が存在するかチェック
        /// </summary>
        /// <returns>検証結果（問題が無い場合は"null"）</returns>
        public override string ValidateParentFolderStructure() {
            // The tsunami variant reads the parent and grandparent names exactly as the
            // storm-surge variant does.
            string parentName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..")));
            string itselfName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..")));

            // The data-storage folder two levels up must match before the scale folder is
            // considered.
            if (Constant.ShinsuiCodeFolder.IsMatch(itselfName)) {
                // 確率規模L2フォルダから確認する
                if (Constant.WScaleL2Folder.IsMatch(parentName) || Constant.WScaleL1Folder.IsMatch(parentName)) {
                    // Like storm surge, tsunami accepts only parents matching WScaleL2Folder or
                    // WScaleL1Folder.
                    return null;
                } else {
                    // 確率規模フォルダの不在
                    return string.Format("上位の確率規模フォルダ({0}|{1})が見つかりません。フォルダ構成を確認してください。", Constant.WScaleL2Folder.Name, Constant.WScaleL1Folder.Name);
                }
            } else {
                // データ保存フォルダの不在
                return string.Format("上位のデータ保存フォルダ({0})が見つかりません。フォルダ構成を確認してください。", Constant.ShinsuiCodeFolder.GetFolderNameSample().Replace('0', 'x'));
            }
        }

        /// <summary>
        /// 下位のフォルダ管理クラスインスタンスを生成する
        /// </summary>
        /// <returns>下位のフォルダ管理クラスインスタンス</returns>
        protected override List<DataManager> CreateSubManagers() {
            // Construction matches the storm-surge variant, with CSV first and PDF last.
            List<DataManager> managers = new List<DataManager>();

            // 最大水深・浸水継続時間のCSVフォルダ
            CsvMaxAllManager csvMaxAllManager = DataManagerFactory.CsvMaxAllManagerFactory(Path.Combine(FolderPath, Constant.MaxAllFolder.Name));
            // A null factory result leaves out the CSV folder entirely.
            if (csvMaxAllManager != null) {
                managers.Add(csvMaxAllManager);
            }

            // PDFフォルダ
            FolderPdfManager folderPdfManager = DataManagerFactory.FolderPdfManagerFactory(Path.Combine(FolderPath, Constant.PdfFolder.Name));
            // The PDF manager always ends the list.
            managers.Add(folderPdfManager);

            // 実行時キャンセルトークンの設定
            managers.ForEach(m => {
                // A cancellation on this folder's CancelSource also applies to both children.
                m.CancelSource = CancelSource;
            });

            return managers;
        }
    }
}
