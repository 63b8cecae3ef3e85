/*
 * Handles the risk-map data folder inside a risk-map code folder. The folder is recognised by
 * name, provided it contains at least one of the main-section, other-section or all-section
 * subfolders or sits directly under a risk-map code folder. Its parent check accepts only the
 * second case. CreateSubManagers builds a river-class manager for each of those three subfolders
 * that exists, in that fixed order. Simple tiles and shape output both use only the Riskmap CSV
 * kind.
 */
using System.IO;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Common.GlobalValue;
using static SinsuiCore.BuisinessLogic.DataManager;
using static SinsuiCore.Common.Constant;

namespace SinsuiCore.BuisinessLogic {
    /// <summary>
    /// 水害リスクマップフォルダ管理クラス
    /// </summary>
    public class FolderRiskmapDataManager : FolderDataManager {
        //--------------------------------------------------------------------
        // コンストラクタ
        //--------------------------------------------------------------------

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderRiskmapDataManager(string folderPath) : base(folderPath) {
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
            // フォルダ１が"水害リスクマップフォルダ"の判定を行う
            if (!RiskmapDataFolder.IsMatch(FolderName)) {
                // A name mismatch rules the folder out before any disk access.
                return false;
            }

            // "水害リスクマップフォルダ"配下にマップフォルダが１つでも存在するかどうか
            string[] folders = { KasenClassMainFolder.Name, KasenClassOthersFolder.Name, KasenClassAllFolder.Name };
            // The first existing subfolder, checked in the order main, others, all, is enough to
            // accept the folder.
            foreach (var folder in folders) {
                if (Directory.Exists(Path.Combine(FolderPath, folder))) {
                    // Returns as soon as one section folder is found; the remaining ones are not
                    // checked.
                    return true;
                }
            }

            // 上記に該当しない場合は、単独フォルダ選択として直接実行された可能性もあるので、一つ上の階層のフォルダ名を判定基準とする
            string parentName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..")));
            // With none of the three subfolders present, the folder is still accepted when its
            // parent's name matches a risk-map code folder, which covers selecting this folder by
            // itself.
            return Constant.RiskmapCodeFolder.IsMatch(parentName);
        }

        /// <summary>
        /// 上位までのフォルダ構成が存在するかチェック
        /// </summary>
        /// <returns>検証結果（問題が無い場合は"null"）</returns>
        public override string ValidateParentFolderStructure() {
            // GetFullPath resolves ".." so that GetFileName gives the parent's actual name.
            string parentName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..")));

            // Unlike the other folder managers, only one level up is examined here.
            if (Constant.RiskmapCodeFolder.IsMatch(parentName)) {
                // Null means the parent structure is valid.
                return null;
            }

            // データ保存フォルダの不在
            return string.Format("上位のデータ保存フォルダ({0})が見つかりません。フォルダ構成を確認してください。", Constant.RiskmapCodeFolder.GetFolderNameSample().Replace('0', 'x'));
        }

        #region 簡易ハザードマップ生成/浸水域図生成関係処理

        /// <summary>
        /// 簡易ハザードマップに使用するCSV種類を取得する
        /// </summary>
        /// <returns>CSV種類</returns>
        public override CsvType[] GetSimpleTileCsvTypes() {
            // Only Riskmap CSVs feed simple tiles from this folder.
            return new CsvType[] { CsvType.Riskmap };
        }

        /// <summary>
        /// 浸水領域図生成に使用するCSV種類を取得する
        /// </summary>
        /// <returns>CSV種類</returns>
        public override CsvType[] GetShapeCsvTypes() {
            // Shape output likewise uses Riskmap CSVs alone.
            return new CsvType[] { CsvType.Riskmap };
        }

        #endregion

        //--------------------------------------------------------------------
        // 内部メソッド宣言
        //--------------------------------------------------------------------

        /// <summary>
        /// 下位のフォルダ管理クラスインスタンスを生成する
        /// </summary>
        /// <returns>下位のフォルダ管理クラスインスタンス</returns>
        protected override System.Collections.Generic.List<DataManager> CreateSubManagers() {
            // An empty list results when none of the three section folders exist.
            System.Collections.Generic.List<DataManager> managers = new System.Collections.Generic.List<DataManager>();

            // "主要区間"
            var folderPath = Path.Combine(FolderPath, KasenClassMainFolder.Name);
            // Each section folder is checked for existence before the factory is called, so
            // missing sections are skipped without error.
            if (Directory.Exists(folderPath)) {
                // 水害リスク情報図系
                FolderKasenClassManager folderRiskMapManager = DataManagerFactory.FolderKasenClassManagerFactory(folderPath);
                // A manager is added only when the factory returns one.
                if (folderRiskMapManager != null) {
                    managers.Add(folderRiskMapManager);
                }
            }

            // "主要区間以外"
            folderPath = Path.Combine(FolderPath, KasenClassOthersFolder.Name);
            // Same steps for the other-section folder, reusing folderPath.
            if (Directory.Exists(folderPath)) {
                // 水害リスク情報図系
                FolderKasenClassManager folderRiskMapManager = DataManagerFactory.FolderKasenClassManagerFactory(folderPath);
                if (folderRiskMapManager != null) {
                    managers.Add(folderRiskMapManager);
                }
            }

            // 全区間
            folderPath = Path.Combine(FolderPath, KasenClassAllFolder.Name);
            // The all-section folder comes last, so the list order is main, others, all.
            if (Directory.Exists(folderPath)) {
                // 水害リスク情報図系
                FolderKasenClassManager folderRiskMapManager = DataManagerFactory.FolderKasenClassManagerFactory(folderPath);
                if (folderRiskMapManager != null) {
                    managers.Add(folderRiskMapManager);
                }
            }

            // 実行時キャンセルトークンの設定
            managers.ForEach(m => {
                // Child managers share this folder's CancelSource.
                m.CancelSource = CancelSource;
            });

            // Returned managers always exist on disk, because each path was checked first.
            return managers;
        }

        /// <summary>
        /// 下位のサブフォルダ例を返却する
        /// </summary>
        /// <returns>サブフォルダ例</returns>
        protected override string GetSubFolderSample() {
            // Hint text naming the three accepted section folders, for messages about missing
            // subfolders.
            return string.Format("水害リスクマップフォルダ({0}|{1}|{2})が正しいか確認してください。", KasenClassMainFolder.Name, KasenClassOthersFolder.Name, KasenClassAllFolder.Name);
        }
    }
}
