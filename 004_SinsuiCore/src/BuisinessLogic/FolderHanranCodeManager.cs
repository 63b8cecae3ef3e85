/*
 * Handles a folder that matches the HanranCodeFolder naming rule and whose children are scale
 * folders. ValidateFolderStructure can check the ancestors first. It then requires FolderIndex.CSV
 * in the parent folder, with this folder's name among the folders it lists, and finally validates
 * each child as FolderDataManager does. Children come from the immediate subdirectories that
 * DataManagerFactory.FolderWScaleManagerFactory turns into target managers. Format checking,
 * conversion and progress are inherited from FolderDataManager, and GetShapeCsvTypes lists four
 * shape kinds.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Common.GlobalValue;
using Constant = SinsuiCore.Common.Constant;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 氾濫コードフォルダ管理クラスです。
    /// </summary>
    public class FolderHanranCodeManager : FolderDataManager
    {
        /// <summary>
        /// FolderHanranCodeManagerクラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="folderPath">データ保存フォルダのパス</param>
        public FolderHanranCodeManager(string folderPath) : base(folderPath) { }

        #region 継承クラスで実装

        /// <summary>
        /// 処理対象のデータ保存フォルダであるかどうかを取得します。
        /// </summary>
        public override bool IsTargetFolder() => Constant.HanranCodeFolder.IsMatch(FolderName); // 氾濫コードフォルダの命名規約に合致した場合に対象

        /// <summary>
        /// データ保存フォルダの配下の整合性を検証します。
        /// </summary>
        /// <param name="isSelectFolder">フォルダが選択されたかどうか</param>
        /// <returns>検証結果</returns>
        public override FolderStructureResult ValidateFolderStructure(bool isSelectFolder)
        {
            // Only SinsuiToolException becomes an error result; other exceptions, such as an
            // IOException from listing subdirectories, leave the method.
            try
            {
                List<string> files = new List<string>();

                // 1．親階層のフォルダ名の検証
                if (isSelectFolder)
                {
                    string result = ValidateParentFolderStructure();
                    if (result != null)
                    {
                        return new FolderStructureResult { ErrorMessage = result };
                    }
                }

                // 2．フォルダインデックスファイルの存在チェック
                string folderIndexFilePath = GetFolderIndexCsvFilePath();
                // The index file sits beside this folder: for a folder at R/H it is
                // R/FolderIndex.CSV.
                if (!File.Exists(folderIndexFilePath))
                {
                    return new FolderStructureResult
                    { ErrorMessage = string.Format("全体管理用インデックスファイルが存在しません。[{0}]", folderIndexFilePath) };
                }

                // 3．フォルダインデックスファイルとの合致を検証
                if (!CreateFolderIndexFileInstance(folderIndexFilePath).LoadFolders().Contains(FolderName))
                {
                    // The index must list this folder's own name, so a folder whose name is not in
                    // the index fails here.
                    return new FolderStructureResult
                    { ErrorMessage = string.Format("全体管理用インデックスファイル({0})のフォルダ名とデータ保存フォルダ({1})が一致しません。[{2}]", "FolderIndex.CSV", FolderName, FolderPath) };
                }

                // 4．配下のフォルダについても検証を実施する
                var dataManagers = CreateSubManagers();
                // An empty list means that no subdirectory passed the filters in
                // CreateSubManagers, not necessarily that there are no subdirectories.
                if (dataManagers.Count == 0)
                {
                    return new FolderStructureResult
                    { ErrorMessage = string.Format("配下に対象フォルダが存在しません。{1}[{0}]", FolderPath, GetSubFolderSample()) };
                }
                foreach (var dataManager in dataManagers)
                {
                    if (!Directory.Exists(dataManager.FolderPath))
                    {
                        return new FolderStructureResult { ErrorMessage = string.Format("フォルダが存在しません。[{0}]", dataManager.FolderPath) };
                    }

                    // Passing false skips each child's own ancestor check, which CreateSubManagers
                    // has already required to pass.
                    FolderStructureResult result = dataManager.ValidateFolderStructure(false);
                    if (result.Result != ResultCode.OK)
                    {
                        return new FolderStructureResult { ErrorMessage = result.ErrorMessage };
                    }
                    if (result.Files != null)
                    {
                        // As in FolderDataManager, each child's files are prefixed with the child
                        // folder's name.
                        files.AddRange(result.Files.Select(f => Path.Combine(Path.GetFileName(dataManager.FolderPath), f)).ToList());
                    }
                }

                return new FolderStructureResult { Result = ResultCode.OK, Files = files };
            }
            catch (SinsuiToolException ex)
            {
                return new FolderStructureResult { ErrorMessage = ex.ErrorMessage };
            }
        }

        /// <summary>
        /// 氾濫コードフォルダで出力可能なシェープファイル種別を取得します。
        /// </summary>
        /// <returns>シェープファイル種別の配列</returns>
        public override CsvType[] GetShapeCsvTypes() => new CsvType[] { CsvType.MaxAll, 
                                                                        CsvType.MaxAllTime, 
                                                                        CsvType.CaseDepth, 
                                                                        CsvType.CaseTime };

        #endregion

        /// <summary>
        /// サブフォルダのデータ管理クラスを作成します。
        /// </summary>
        /// <returns>サブフォルダのデータ管理クラス</returns>
        protected override List<DataManager> CreateSubManagers()
        {
            List<DataManager> managers = new List<DataManager>();

            // Only the immediate subdirectories are listed; deeper folders are left to the
            // children.
            string[] directories = Directory.GetDirectories(FolderPath, "*", SearchOption.TopDirectoryOnly);
            if (directories != null)
            {
                foreach (string path in directories)
                {
                    var manager = DataManagerFactory.FolderWScaleManagerFactory(path);
                    // A directory becomes a child only if the factory returns a manager, its name
                    // fits the target rule and its own parent check returns null. Other
                    // directories are skipped without an error.
                    if (manager != null && manager.IsTargetFolder() && manager.ValidateParentFolderStructure() == null)
                    {
                        managers.Add(manager);
                    }
                }
            }

            // Sort uses DataManager's default ordering, so processing and progress follow that
            // order, not the order the file system returns.
            managers.Sort();
            // Every child shares this manager's CancelSource, so one cancellation reaches the
            // child operations as well.
            managers.ForEach(m => { m.CancelSource = CancelSource; });
            return managers;
        }

        /// <summary>
        /// 全体管理用インデックスファイルのパスを取得します。
        /// </summary>
        /// <returns>全体管理用インデックスファイルのパス</returns>
        private string GetFolderIndexCsvFilePath() => Path.GetFullPath(Path.Combine(FolderPath, "..", "FolderIndex.CSV"));

        /// <summary>
        /// 全体管理用インデックスファイルクラスのインスタンスを生成します。
        /// </summary>
        /// <param name="filePath">全体管理用インデックスファイルのパス</param>
        /// <returns></returns>
        private CsvFolderIndexFile CreateFolderIndexFileInstance(string filePath) => new CsvFolderIndexKouzuiFile(filePath);

        /// <summary>
        /// サブフォルダのサンプルを取得します。
        /// </summary>
        /// <returns></returns>
        protected override string GetSubFolderSample() => string.Format("確率規模フォルダ({0}|{1}|{2})が正しいか確認してください。", Constant.WScaleL2Folder.Name, Constant.WScaleL1Folder.Name, Constant.WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x'));
    }
}
