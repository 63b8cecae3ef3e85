/*
 * Checks a PDF folder. The folder is recognised by its name, and its structure is valid when,
 * after an optional parent-folder check, it holds at least one file directly inside it.
 */
using System.IO;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Common.GlobalValue;

namespace SinsuiCore.BuisinessLogic {
    /// <summary>
    /// PDFフォルダ管理クラス
    /// </summary>
    public class FolderPdfManager : FolderDataManager {
        //--------------------------------------------------------------------
        // コンストラクタ
        //--------------------------------------------------------------------

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderPdfManager(string folderPath) : base(folderPath) {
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
            // Only the folder name decides recognition.
            return Constant.PdfFolder.IsMatch(FolderName);
        }

        /// <summary>
        /// フォルダ構成に誤りがないかチェックを行う
        /// </summary>
        /// <param name="isSelectFolder">対象フォルダ直接選択判定</param>
        /// <returns>実行結果</returns>
        public override FolderStructureResult ValidateFolderStructure(bool isSelectFolder) {
            // The parent chain is verified only when this folder was chosen directly; parent
            // managers call this method with false.
            if (isSelectFolder) {
                // 上位までのフォルダ構成が正しく存在するかチェック
                string msg = ValidateParentFolderStructure();
                // A non-null message from the parent check ends validation with that message.
                if (msg != null) {
                    return new FolderStructureResult {
                        ErrorMessage = msg,
                    };
                }
            }

            // 配下のファイル存在チェック
            string[] files = Directory.GetFiles(FolderPath, "*", SearchOption.TopDirectoryOnly);
            // Subfolders are not counted and no recursive search is made, so a folder holding only
            // subfolders fails here. Directory.GetFiles throws if FolderPath does not exist.
            if (files == null || files.Length == 0) {
                // フォルダ内にファイル（※）が1つも存在しません。
                // ※フォルダ内にフォルダのみ存在する場合は、該当なしと見做す
                return new FolderStructureResult {
                    ErrorMessage = string.Format("配下にファイルが1つも存在しません。[{0}]", FolderPath),
                };
            }

            // Success carries no Files list, so a parent that collects file names adds nothing for
            // this folder.
            return new FolderStructureResult { Result = ResultCode.OK };
        }
    }
}
