/*
 * Specialises the code folder check for tsunami. The index is read as the Tsunami variant, shape
 * output also takes HighestWl CSVs, and the missing-subfolder hint lists the WScaleL2Folder and
 * WScaleL1Folder names. The other CSV-kind lists and all validation steps are inherited from
 * FolderShinsuiCodeManager.
 */
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.Common.GlobalValue;
using static SinsuiCore.Common.Constant;

namespace SinsuiCore.BuisinessLogic {
    /// <summary>
    /// 新水コードフォルダ管理クラス
    /// </summary>
    public class FolderShinsuiCodeTsunamiManager : FolderShinsuiCodeManager {
        //--------------------------------------------------------------------
        // コンストラクタ
        //--------------------------------------------------------------------

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderShinsuiCodeTsunamiManager(string folderPath) : base(folderPath) {
            // none.
        }

        //--------------------------------------------------------------------
        // 内部メソッド宣言
        //--------------------------------------------------------------------

        /// <summary>
        /// 全体管理用インデックスファイルインスタンスを生成する
        /// </summary>
        /// <param name="filePath">全体管理用インデックスファイルパス</param>
        /// <returns>全体管理用インデックスファイルインスタンス</returns>
        protected override CsvFolderIndexFile CreateFolderIndexFileInstance(string filePath) {
            // Supplies the Tsunami-format reader that the base validation uses to look up this
            // folder's name.
            return new CsvFolderIndexTsunamiFile(filePath);
        }

        #region 簡易ハザードマップ生成/等高線生成/タイル地図生成/浸水域図生成関係処理

        /// <summary>
        /// 浸水領域図生成に使用するCSV種類を取得する
        /// </summary>
        /// <returns>CSV種類</returns>
        public override CsvType[] GetShapeCsvTypes() {
            // Extends the base shape list (MaxAll, MaxAllTime, CaseDepth and CaseTime) with
            // HighestWl, the only kind added at this level.
            return new CsvType[] { CsvType.MaxAll, CsvType.MaxAllTime, CsvType.CaseDepth, CsvType.CaseTime, CsvType.HighestWl };
        }

        #endregion

        /// <summary>
        /// 下位のサブフォルダ例を返却する
        /// </summary>
        /// <returns>サブフォルダ例</returns>
        protected override string GetSubFolderSample() {
            // Uses the same two scale folder names as the Kouzui and Takashio hints.
            return string.Format("確率規模フォルダ({0}|{1})が正しいか確認してください。", WScaleL2Folder.Name, WScaleL1Folder.Name);
        }
    }
}
