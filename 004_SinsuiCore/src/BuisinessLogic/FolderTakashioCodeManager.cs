/*
 * Manages a folder whose name matches Constant.TakashioCodeFolder and checks its layout before
 * import. ValidateFolderStructure runs its steps in order and stops at the first failure. If
 * asked, it first checks the parent folder. It then requires FolderIndex.CSV in the parent
 * directory and requires that file to list this folder's name. Next it needs at least one scale
 * sub-manager from CreateSubManagers, and it validates each one with isSelectFolder false. The
 * relative file lists from the children are merged, each prefixed with the child folder name. A
 * SinsuiToolException thrown anywhere inside becomes an error result; any other exception
 * propagates.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Resource;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Common.GlobalValue;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 高潮地点コードフォルダ管理クラス
    /// </summary>
    public class FolderTakashioCodeManager : FolderDataManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderTakashioCodeManager(string folderPath) : base(folderPath)
        {
        }

        /// <summary>
        /// フォルダ名を判定します
        /// </summary>
        /// <returns>判定結果</returns>
        public override bool IsTargetFolder()
        {
            return Constant.TakashioCodeFolder.IsMatch(this.FolderName);
        }

        /// <summary>
        /// フォルダ構成を検証します
        /// </summary>
        /// <param name="isSelectFolder">フォルダ構成の検証有無</param>
        /// <returns>フォルダ構成検証結果</returns>
        public override FolderStructureResult ValidateFolderStructure(bool isSelectFolder)
        {
            try
            {
                var fileList = new List<string>();

                // フォルダ構成の確認
                if (isSelectFolder == true)
                {
                    // A null result means the check passed. Any non-null string, including an
                    // empty one, is treated as a failure and returned as the error message.
                    var validateParentFolderResult = this.ValidateParentFolderStructure();
                    if (validateParentFolderResult != null)
                    {
                        return new FolderStructureResult { ErrorMessage = validateParentFolderResult };
                    }
                }

                // 全体管理用インデックスファイルが存在しない場合はエラー
                var folderIndexCsvFilePath = this.GetFolderIndexCsvFilePath();
                // The index path is resolved next to this folder, not inside it. For example, a
                // FolderPath of C:\d\P\ABC gives C:\d\P\FolderIndex.CSV.
                if (File.Exists(folderIndexCsvFilePath) == false)
                {
                    return new FolderStructureResult { ErrorMessage = $"全体管理用インデックスファイルが存在しません。[{folderIndexCsvFilePath}]" };
                }

                // 全体管理用インデックスファイルにフォルダ名が含まれていない場合はエラー
                var folderIndexFile = this.CreateFolderIndexFileInstance(folderIndexCsvFilePath);
                // The folder is accepted only if its own name is among the folder names loaded
                // from the index file.
                if (folderIndexFile.LoadFolders().Contains(this.FolderName) == false)
                {
                    return new FolderStructureResult { ErrorMessage = $"全体管理用インデックスファイル(FolderIndex.CSV)のフォルダ名とデータ保存フォルダ({this.FolderName})が一致しません。[{this.FolderPath}]" };
                }

                // 配下に対象フォルダが存在しない場合はエラー
                var subManagers = this.CreateSubManagers();
                // An empty child list is an error. The message carries the scale-folder naming
                // hint from GetSubFolderSample.
                if (subManagers.Count == 0)
                {
                    return new FolderStructureResult { ErrorMessage = $"配下に対象フォルダが存在しません。{this.GetSubFolderSample()}[{this.FolderPath}]" };
                }

                // 読込渡し図フォルダの構成を確認する
                foreach (var manager in subManagers)
                {
                    // Existence is checked again right before each child is validated, and a
                    // missing directory stops the whole validation.
                    if (Directory.Exists(manager.FolderPath) == false)
                    {
                        return new FolderStructureResult { ErrorMessage = $"フォルダが存在しません。[{manager.FolderPath}]" };
                    }

                    // The child is called with false, so it skips its own parent check;
                    // CreateSubManagers already required ValidateParentFolderStructure to return
                    // null.
                    var subResult = manager.ValidateFolderStructure(false);
                    if (subResult.Result != ResultCode.OK)
                    {
                        return new FolderStructureResult { ErrorMessage = subResult.ErrorMessage };
                    }

                    // 配下のファイルを取込対象ファイルリストに含める
                    if (subResult.Files != null)
                    {
                        // Child paths are made relative to this folder. For example, a child
                        // folder S that returns f.csv contributes S\f.csv.
                        fileList.AddRange(subResult.Files.Select(f => Path.Combine(Path.GetFileName(manager.FolderPath), f)).ToList());
                    }
                }

                // This is reached only after every child passed. Files holds the combined relative
                // paths, in the sorted order of the children.
                return new FolderStructureResult { Result = ResultCode.OK, Files = fileList };
            }
            catch (SinsuiToolException ex)
            {
                // Only SinsuiToolException is converted into a result; its message becomes
                // ErrorMessage.
                return new FolderStructureResult { ErrorMessage = ex.ErrorMessage };
            }
        }

        /// <summary>
        /// 分布図用csv種類を返します
        /// </summary>
        /// <returns>分布図用csv種類</returns>
        public override CsvType[] GetShapeCsvTypes()
        {
            // These are four types, without Riskmap or HighestWl.
            return new CsvType[] { CsvType.MaxAll, CsvType.MaxAllTime, CsvType.CaseDepth, CsvType.CaseTime };
        }

        /// <summary>
        /// サブフォルダマネージャを作成します
        /// </summary>
        /// <returns>サブフォルダマネージャ一覧</returns>
        protected override List<DataManager> CreateSubManagers()
        {
            var subManagers = new List<DataManager>();

            var patterns = Directory.GetDirectories(this.FolderPath, "*", SearchOption.TopDirectoryOnly);
            if (patterns != null)
            {
                foreach (var item in patterns)
                {
                    // A child is kept only if the factory returns a manager, that manager accepts
                    // its folder name, and its parent check returns null.
                    var subManager = DataManagerFactory.FolderWScaleManagerFactory(item);
                    if (subManager != null && subManager.IsTargetFolder() == true && subManager.ValidateParentFolderStructure() == null)
                    {
                        subManagers.Add(subManager);
                    }
                }
            }

            // List.Sort uses each element's IComparable. For FolderWScaleManager instances, this
            // orders the children by SortID, for example L2 folders before L1 folders before Any
            // folders.
            subManagers.Sort();

            // Every kept child shares this manager's cancellation source.
            subManagers.ForEach(m => m.CancelSource = CancelSource);

            return subManagers;
        }

        /// <summary>
        /// 全体管理用インデックスファイルパスを取得します
        /// </summary>
        /// <returns>全体管理用インデックスファイルパス</returns>
        private string GetFolderIndexCsvFilePath()
        {
            // GetFullPath collapses the ".." so that the file-existence check and the error
            // message show a normalized absolute path.
            return Path.GetFullPath(Path.Combine(this.FolderPath, "..", "FolderIndex.CSV"));
        }

        /// <summary>
        /// 全体管理用インデックスファイルのインスタンスを作成します
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>全体管理用インデックスファイルのインスタンス</returns>
        private CsvFolderIndexFile CreateFolderIndexFileInstance(string filePath)
        {
            // The storm-surge variant of the index file is used; its LoadFolders result is what
            // ValidateFolderStructure checks against.
            return new CsvFolderIndexTakashioFile(filePath);
        }

        /// <summary>
        /// サブフォルダのサンプルを取得します
        /// </summary>
        /// <returns>サブフォルダのサンプル</returns>
        protected override string GetSubFolderSample()
        {
            // Replace('0','x') turns every zero in the sample folder name into x, so the hint
            // shows a placeholder pattern.
            return $"確率規模、実績、その他計画フォルダ({Constant.WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x')}|半角英数12文字以内)が正しいか確認してください。";
        }
    }
}
