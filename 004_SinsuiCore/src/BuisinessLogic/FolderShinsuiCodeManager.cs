/*
 * Validates a data-storage code folder and its scale folders. ValidateFolderStructure runs its
 * checks in a fixed order: an optional parent check, then the existence of FolderIndex.CSV one
 * level up, then this folder's name in that index. It next requires at least one accepted scale
 * subfolder, then runs each scale folder's own validation, stopping at the first failure. The
 * index reader comes from the virtual CreateFolderIndexFileInstance, which the Kouzui, Naisui,
 * Takashio and Tsunami subclasses override. On success, the files reported by the scale folders
 * are returned prefixed with their subfolder names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Common.GlobalValue;
using static SinsuiCore.BuisinessLogic.DataManager;
using static SinsuiCore.Common.Constant;

namespace SinsuiCore.BuisinessLogic {
    /// <summary>
    /// 新水コードフォルダ管理クラス
    /// </summary>
    public class FolderShinsuiCodeManager : FolderDataManager {
        //--------------------------------------------------------------------
        // コンストラクタ
        //--------------------------------------------------------------------

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderShinsuiCodeManager(string folderPath) : base(folderPath) {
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
            // Recognition uses the folder name alone.
            return ShinsuiCodeFolder.IsMatch(FolderName);
        }

        /// <summary>
        /// フォルダ構成に誤りがないかチェックを行う
        /// </summary>
        /// <param name="isSelectFolder">対象フォルダ直接選択判定</param>
        /// <returns>実行結果</returns>
        public override FolderStructureResult ValidateFolderStructure(bool isSelectFolder) {
            // A SinsuiToolException from any step below becomes an error result with its message;
            // other exceptions are not caught.
            try {
                // Gathers child file paths, each made relative to this folder.
                List<string> files = new List<string>();

                // The parent structure is checked only when this folder was selected directly.
                if (isSelectFolder) {
                    // 上位までのフォルダ構成が正しく存在するかチェック
                    string msg = ValidateParentFolderStructure();
                    if (msg != null) {
                        return new FolderStructureResult {
                            ErrorMessage = msg,
                        };
                    }
                }

                // フォルダインデックスCSVの存在確認
                string path = GetFolderIndexCsvFilePath();
                // The index path is FolderPath/../FolderIndex.CSV resolved to a full path. If that
                // file is absent, the index and subfolder checks are skipped.
                if (!File.Exists(path)) {
                    // フォルダインデックスCSVファイルが存在しません。
                    return new FolderStructureResult {
                        ErrorMessage = string.Format("全体管理用インデックスファイルが存在しません。[{0}]", path),
                    };
                }

                // フォルダインデックスCSVの内容確認
                CsvFolderIndexFile index = CreateFolderIndexFileInstance(path);
                // The override decides how the index is parsed, and this folder's name must be
                // among the folders it lists.
                if (!index.LoadFolders().Contains(FolderName)) {
                    // フォルダインデックスの記載情報とフォルダが一致しません。
                    return new FolderStructureResult {
                        ErrorMessage = string.Format("全体管理用インデックスファイル({0})のフォルダ名とデータ保存フォルダ({1})が一致しません。[{2}]", "FolderIndex.CSV", FolderName, FolderPath),
                    };
                }

                // 下位のデータ管理クラスインスタンスを生成
                List<DataManager> managers = CreateSubManagers();
                // Zero managers means no subfolder passed the filters in CreateSubManagers; the
                // hint from GetSubFolderSample tells the user which scale folders are expected.
                if (managers.Count == 0) {
                    // 配下に該当フォルダがひとつも存在しません。
                    return new FolderStructureResult {
                        ErrorMessage = string.Format("配下に対象フォルダが存在しません。{1}[{0}]", FolderPath, GetSubFolderSample()),
                    };
                }

                // Children are checked in sorted order, and the loop returns at the first missing
                // folder or failed child.
                foreach (DataManager manager in managers) {
                    // サブフォルダの存在チェック
                    if (!Directory.Exists(manager.FolderPath)) {
                        // フォルダが存在しません。
                        return new FolderStructureResult {
                            ErrorMessage = string.Format("フォルダが存在しません。[{0}]", manager.FolderPath),
                        };
                    }

                    // サブフォルダ構成チェック
                    FolderStructureResult result = manager.ValidateFolderStructure(false);
                    // Any child result other than OK ends validation with the child's message.
                    if (result.Result != ResultCode.OK) {
                        // サブフォルダ構成チェックで異常あり
                        return new FolderStructureResult {
                            ErrorMessage = result.ErrorMessage,
                        };
                    }

                    if (result.Files != null) {
                        // For example, a child at .../X/L1 that reports b.csv adds L1 joined with
                        // b.csv.
                        files.AddRange(result.Files.Select(f => Path.Combine(Path.GetFileName(manager.FolderPath), f)).ToList());
                    }
                }

                // The OK result carries all collected files, which may be an empty list.
                return new FolderStructureResult { Result = ResultCode.OK, Files = files };

            } catch (SinsuiToolException ex) {
                // Index-reading and child errors become a plain error result here.
                return new FolderStructureResult {
                    ErrorMessage = ex.ErrorMessage,
                };
            }
        }

        #region 簡易ハザードマップ生成/等高線生成/タイル地図生成/浸水域図生成関係処理

        /// <summary>
        /// 簡易ハザードマップに使用するCSV種類を取得する
        /// </summary>
        /// <returns>CSV種類</returns>
        public override CsvType[] GetSimpleTileCsvTypes() {
            // Simple tiles, contours and tiles all draw on MaxAll and MaxAllTime.
            return new CsvType[] { CsvType.MaxAll, CsvType.MaxAllTime };
        }

        /// <summary>
        /// 等高線生成に使用するCSV種類を取得する
        /// </summary>
        /// <returns>CSV種類</returns>
        public override CsvType[] GetContourCsvTypes() {
            return new CsvType[] { CsvType.MaxAll, CsvType.MaxAllTime };
        }

        /// <summary>
        /// 浸水領域図生成に使用するCSV種類を取得する
        /// </summary>
        /// <returns>CSV種類</returns>
        public override CsvType[] GetShapeCsvTypes() {
            // Shape output adds the CaseDepth and CaseTime kinds; the Tsunami subclass adds one
            // more kind to this list.
            return new CsvType[] { CsvType.MaxAll, CsvType.MaxAllTime, CsvType.CaseDepth, CsvType.CaseTime };
        }

        /// <summary>
        /// タイル地図生成に使用するCSV種類を取得する
        /// </summary>
        /// <returns>CSV種類</returns>
        public override CsvType[] GetTileCsvTypes() {
            return new CsvType[] { CsvType.MaxAll, CsvType.MaxAllTime };
        }

        #endregion

        //--------------------------------------------------------------------
        // 内部メソッド宣言
        //--------------------------------------------------------------------

        /// <summary>
        /// 下位のフォルダ管理クラスインスタンスを生成する
        /// </summary>
        /// <returns>下位のフォルダ管理クラスインスタンス</returns>
        protected override List<DataManager> CreateSubManagers() {
            // Only scale-folder managers are built at this level, with no data or PDF manager.
            List<DataManager> managers = new List<DataManager>();

            // 確率規模フォルダ（下位までのチェックを行う）
            string[] folders = Directory.GetDirectories(FolderPath, "*", SearchOption.TopDirectoryOnly);
            if (folders != null) {
                foreach (string folder in folders) {
                    FolderWScaleManager manager = DataManagerFactory.FolderWScaleManagerFactory(folder);
                    // A subfolder becomes a child only if the factory returns a manager, its name
                    // is a scale-folder name and its parent check returns null. Anything else is
                    // ignored here, so a folder with no accepted subfolder is caught only by the
                    // count check in ValidateFolderStructure.
                    if (manager != null && manager.IsTargetFolder() && manager.ValidateParentFolderStructure() == null) {
                        managers.Add(manager);
                    }
                }
            }

            // ソートを行う
            managers.Sort();

            // 実行時キャンセルトークンの設定
            managers.ForEach(m => {
                // managers.Sort() above orders the children by DataManager's own comparison, which
                // fixes the order of validation and of the returned files. Every child then shares
                // this folder's CancelSource.
                m.CancelSource = CancelSource;
            });

            // The list can be empty; the caller turns that into an error message.
            return managers;
        }

        /// <summary>
        /// 全体管理用インデックスファイルのパスを取得する
        /// </summary>
        /// <returns>全体管理用インデックスファイルパス</returns>
        private string GetFolderIndexCsvFilePath() {
            // 一つ上の階層の全体管理用インデックスファイル
            return Path.GetFullPath(Path.Combine(FolderPath, "..", "FolderIndex.CSV"));
        }

        /// <summary>
        /// 全体管理用インデックスファイルインスタンスを生成する
        /// </summary>
        /// <param name="filePath">全体管理用インデックスファイルパス</param>
        /// <returns>全体管理用インデックスファイルインスタンス</returns>
        protected virtual CsvFolderIndexFile CreateFolderIndexFileInstance(string filePath) {
            // Returns no instance in this class; the Kouzui, Naisui, Takashio and Tsunami
            // subclasses each override this with their own index-file type, which
            // ValidateFolderStructure then reads.
            return null;
        }
    }
}
