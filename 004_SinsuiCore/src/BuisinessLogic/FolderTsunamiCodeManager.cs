/*
 * Manages a folder whose name matches Constant.TsunamiCodeFolder and validates its layout before
 * import. ValidateFolderStructure checks each condition in order and returns the first error. The
 * conditions are an optional parent check, an existing FolderIndex.CSV in the parent directory
 * that lists this folder's name, and at least one scale sub-manager. It then validates each child
 * without a parent check and collects the children's files as paths relative to this folder. A
 * SinsuiToolException becomes an error result; other exceptions are not caught.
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
    /// 津波地点コードフォルダ管理クラス
    /// </summary>
    public class FolderTsunamiCodeManager : FolderDataManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderTsunamiCodeManager(string folderPath) : base(folderPath)
        {
        }

        /// <summary>
        /// フォルダ名を判定します
        /// </summary>
        /// <returns>判定結果</returns>
        public override bool IsTargetFolder()
        {
            return Constant.TsunamiCodeFolder.IsMatch(this.FolderName);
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
                    // Success is signaled by null. An empty string is still non-null, so it fails
                    // here and becomes the error message.
                    var validateParentFolderResult = this.ValidateParentFolderStructure();
                    if (validateParentFolderResult != null)
                    {
                        return new FolderStructureResult { ErrorMessage = validateParentFolderResult };
                    }
                }

                // 全体管理用インデックスファイルが存在しない場合はエラー
                var folderIndexCsvFilePath = this.GetFolderIndexCsvFilePath();
                // The index file is looked for in the parent directory. For example, C:\d\P\ABC is
                // checked against C:\d\P\FolderIndex.CSV.
                if (File.Exists(folderIndexCsvFilePath) == false)
                {
                    return new FolderStructureResult { ErrorMessage = $"全体管理用インデックスファイルが存在しません。[{folderIndexCsvFilePath}]" };
                }

                // 全体管理用インデックスファイルにフォルダ名が含まれていない場合はエラー
                var folderIndexFile = this.CreateFolderIndexFileInstance(folderIndexCsvFilePath);
                // The folder passes only if its exact name appears among the folder names read
                // from the tsunami index file.
                if (folderIndexFile.LoadFolders().Contains(this.FolderName) == false)
                {
                    return new FolderStructureResult { ErrorMessage = $"全体管理用インデックスファイル(FolderIndex.CSV)のフォルダ名とデータ保存フォルダ({this.FolderName})が一致しません。[{this.FolderPath}]" };
                }

                // 配下に対象フォルダが存在しない場合はエラー
                var subManagers = this.CreateSubManagers();
                // With no qualifying scale subfolders, validation fails, and the message includes
                // the naming hint.
                if (subManagers.Count == 0)
                {
                    return new FolderStructureResult { ErrorMessage = $"配下に対象フォルダが存在しません。{this.GetSubFolderSample()}[{this.FolderPath}]" };
                }

                // 読込渡し図フォルダの構成を確認する
                foreach (var manager in subManagers)
                {
                    // The child directory's existence is confirmed again immediately before it is
                    // validated.
                    if (Directory.Exists(manager.FolderPath) == false)
                    {
                        return new FolderStructureResult { ErrorMessage = $"フォルダが存在しません。[{manager.FolderPath}]" };
                    }

                    // Passing false makes the child skip its parent check, which CreateSubManagers
                    // already required to pass.
                    var subResult = manager.ValidateFolderStructure(false);
                    if (subResult.Result != ResultCode.OK)
                    {
                        return new FolderStructureResult { ErrorMessage = subResult.ErrorMessage };
                    }

                    // 配下のファイルを取込対象ファイルリストに含める
                    if (subResult.Files != null)
                    {
                        // Each child file gets the child's folder name as a prefix. For example, a
                        // child S that returns f.csv becomes S\f.csv.
                        fileList.AddRange(subResult.Files.Select(f => Path.Combine(Path.GetFileName(manager.FolderPath), f)).ToList());
                    }
                }


                // On success, Files lists all the children's files, following the SortID order of
                // the children.
                return new FolderStructureResult { Result = ResultCode.OK, Files = fileList };
            }
            catch (SinsuiToolException ex)
            {
                // Errors from the tool's own exception type become results; anything else
                // propagates to the caller.
                return new FolderStructureResult { ErrorMessage = ex.ErrorMessage };
            }
        }

        /// <summary>
        /// 分布図用csv種類を返します
        /// </summary>
        /// <returns>分布図用csv種類</returns>
        public override CsvType[] GetShapeCsvTypes()
        {
            // Tsunami code folders add HighestWl to the four common distribution map types.
            return new CsvType[] { CsvType.MaxAll, CsvType.MaxAllTime, CsvType.CaseDepth, CsvType.CaseTime, CsvType.HighestWl };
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
                    // A scale manager is kept only if it exists, matches a scale-folder name, and
                    // its parent check returns null.
                    var subManager = DataManagerFactory.FolderWScaleManagerFactory(item);
                    if (subManager != null && subManager.IsTargetFolder() == true && subManager.ValidateParentFolderStructure() == null)
                    {
                        subManagers.Add(subManager);
                    }
                }
            }

            // The sort relies on IComparable. For FolderWScaleManager children, this means SortID
            // order, with L2 first and free-form names last.
            subManagers.Sort();

            // Every kept child receives the shared cancellation source.
            subManagers.ForEach(m => m.CancelSource = CancelSource);

            return subManagers;
        }

        /// <summary>
        /// 全体管理用インデックスファイルパスを取得します
        /// </summary>
        /// <returns>全体管理用インデックスファイルパス</returns>
        private string GetFolderIndexCsvFilePath()
        {
            // The ".." is resolved into an absolute path, so the existence check and the error
            // message show a normalized path.
            return Path.GetFullPath(Path.Combine(this.FolderPath, "..", "FolderIndex.CSV"));
        }

        /// <summary>
        /// 全体管理用インデックスファイルのインスタンスを作成します
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>全体管理用インデックスファイルのインスタンス</returns>
        private CsvFolderIndexFile CreateFolderIndexFileInstance(string filePath)
        {
            // The tsunami variant of the index file supplies the folder names checked in
            // ValidateFolderStructure.
            return new CsvFolderIndexTsunamiFile(filePath);
        }

        /// <summary>
        /// サブフォルダのサンプルを取得します
        /// </summary>
        /// <returns>サブフォルダのサンプル</returns>
        protected override string GetSubFolderSample()
        {
            // Zeros in the sample name are replaced by x to show the expected name pattern.
            return $"確率規模、実績、その他計画フォルダ({Constant.WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x')}|半角英数12文字以内)が正しいか確認してください。";
        }
    }
}
