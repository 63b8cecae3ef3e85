/*
 * Specialises the code folder check for storm surge. It reads FolderIndex.CSV with the Takashio
 * index variant and lists the WScaleL2Folder and WScaleL1Folder names in the missing-subfolder
 * hint. All checking steps are inherited.
 */
using SinsuiCore.BuisinessLogic.Files;
using static SinsuiCore.Common.Constant;

namespace SinsuiCore.BuisinessLogic {
    /// <summary>
    /// 新水コードフォルダ管理クラス
    /// </summary>
    public class FolderShinsuiCodeTakashioManager : FolderShinsuiCodeManager {
        //--------------------------------------------------------------------
        // コンストラクタ
        //--------------------------------------------------------------------

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderShinsuiCodeTakashioManager(string folderPath) : base(folderPath) {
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
            // Chooses the Takashio parsing of the index file for the base class's folder-name
            // check.
            return new CsvFolderIndexTakashioFile(filePath);
        }

        /// <summary>
        /// 下位のサブフォルダ例を返却する
        /// </summary>
        /// <returns>サブフォルダ例</returns>
        protected override string GetSubFolderSample() {
            // The hint names only the two scale folders that storm-surge official folders accept
            // as parents.
            return string.Format("確率規模フォルダ({0}|{1})が正しいか確認してください。", WScaleL2Folder.Name, WScaleL1Folder.Name);
        }
    }
}
