/*
 * Manages a Naisui code folder. It requires a FolderIndex.CSV in the parent directory that lists
 * this folder's name, then validates each probability-scale subfolder recursively and collects
 * their file lists. Child managers come from the direct subdirectories and are kept only when they
 * are target folders whose own parent check returns null. The kept managers are then sorted by
 * their own ordering. Of the CSV type lists, only the shape types are defined here.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Common.GlobalValue;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 内水マネージャ	
    /// </summary>
    public class FolderNaisuiCodeManager : FolderDataManager
    {
        // ==========================================================================
        //
        //     ファクトリメソッドから利用すること
        //
        // ==========================================================================

        /// <summary>
        /// コンストラクタ(継承クラスから呼ぶ)
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderNaisuiCodeManager(string folderPath) : base(folderPath)
        {
        }

        /// <summary>
        /// 対象フォルダかどうか
        /// </summary>
        /// <returns>対象であればtrue、対象でなければfalse</returns>
        public override bool IsTargetFolder()
        {
            return Constant.NaisuiCodeFolder.IsMatch(FolderName);
        }

        /// <summary>
        /// フォルダ構造チェック
        /// </summary>
        /// <param name="isSelectFolder">ユーザーが選択したフォルダかどうか</param>
        /// <returns>チェック結果</returns>
        public override FolderStructureResult ValidateFolderStructure(bool isSelectFolder)
        {
            try
            {
                var retFiles = new List<string>();

                // Only a folder the user selected checks its parents; recursive calls pass false.
                if (isSelectFolder)
                {
                    // ユーザーが選択したフォルダなので、親フォルダをチェック
                    var errorMessage = ValidateParentFolderStructure();
                    if (errorMessage != null)
                    {
                        return new FolderStructureResult { ErrorMessage = errorMessage };
                    }
                }

                // 全体管理用のcsvファイルが存在するか
                var folderIndexFilePath = GetFolderIndexCsvFilePath();
                // The index file sits beside this folder in the parent directory, so sibling
                // folders share it.
                if (!File.Exists(folderIndexFilePath))
                {
                    return new FolderStructureResult
                    {
                        ErrorMessage = $"全体管理用インデックスファイルが存在しません。[{folderIndexFilePath}]"
                    };
                }
                // 全体管理用のcsvファイルの内容と、作業フォルダがあっているか
                var folderIndexFolderNames = CreateFolderIndexFileInstance(folderIndexFilePath).LoadFolders();
                // The name must appear in the index exactly. Default string equality is
                // case-sensitive, so a name that differs only in case fails here.
                if (!folderIndexFolderNames.Contains(FolderName))
                {
                    return new FolderStructureResult
                    {
                        ErrorMessage = $"全体管理用インデックスファイル"
                                       + "(FolderIndex.CSV)"
                                       + $"のフォルダ名とデータ保存フォルダ({FolderName})が一致しません。"
                                       + $"[{FolderPath}]"
                    };
                }

                // CreateSubManagers has already dropped children that fail their own parent check,
                // so only accepted scale folders are validated below.
                var subManagers = CreateSubManagers();
                if (subManagers.Count == 0)
                {
                    return new FolderStructureResult
                    {
                        ErrorMessage = $"配下に対象フォルダが存在しません。{GetSubFolderSample()}[{FolderPath}]",
                    };
                }

                foreach (var targetManager in subManagers)
                {
                    if (!Directory.Exists(targetManager.FolderPath))
                    {
                        return new FolderStructureResult
                        {
                            ErrorMessage = $"フォルダが存在しません。[{targetManager.FolderPath}]",
                        };
                    }

                    // 配下のフォルダ構造をチェック
                    var subResult = targetManager.ValidateFolderStructure(false);
                    // The first failing child ends validation and discards the files collected so
                    // far.
                    if (subResult.Result != ResultCode.OK)
                    {
                        return new FolderStructureResult { ErrorMessage = subResult.ErrorMessage };
                    }

                    // 戻りのファイル一覧を作成
                    if (subResult.Files != null)
                    {
                        // Child file paths are prefixed with the child folder name; for example,
                        // child W returning "a.csv" gives "W\a.csv".
                        retFiles.AddRange(subResult.Files
                            .Select(f => Path.Combine(Path.GetFileName(targetManager.FolderPath), f))
                            .ToList()
                        );
                    }
                }

                // 正常終了
                return new FolderStructureResult
                {
                    Result = ResultCode.OK,
                    Files = retFiles,
                };

            }
            catch (SinsuiToolException ste)
            {
                // A SinsuiToolException raised during the walk becomes an error result; other
                // exception types propagate.
                return new FolderStructureResult { ErrorMessage = ste.ErrorMessage };
            }
        }

        /// <summary>
        /// 矩形解析対象のCSVタイプを取得
        /// </summary>
        /// <returns>簡易タイル画像作成対象のCSVリスト</returns>
        public override CsvType[] GetShapeCsvTypes()
        {
            // The same four types apply to every Naisui folder; there is no merge variant here.
            return new[] {
                CsvType.MaxAll,
                CsvType.MaxAllTime,
                CsvType.CaseDepth,
                CsvType.CaseTime
            };
        }

        /// <summary>
        /// サブフォルダのマネージャを作成する
        /// </summary>
        /// <returns>フォルダマネージャ一覧</returns>
        protected override List<DataManager> CreateSubManagers()
        {
            var retList = new List<DataManager>();

            // サブフォルダを順番に確認する
            var subDirs = Directory.GetDirectories(FolderPath, "*", SearchOption.TopDirectoryOnly);

            if (subDirs != null)
            {
                foreach (var path in subDirs)
                {
                    var manager = DataManagerFactory.FolderWScaleManagerFactory(path);
                    // The parent check must return exactly null. Any returned string, an empty one
                    // included, silently excludes the subdirectory.
                    if (manager != null && manager.IsTargetFolder() && manager.ValidateParentFolderStructure() == null)
                    {
                        retList.Add(manager);
                    }
                }
            }

            // List.Sort uses the default comparer, so the created managers must implement
            // IComparable, otherwise Sort throws InvalidOperationException. Unlike
            // FolderKouzuiManager, the order follows the managers rather than the paths.
            retList.Sort();
            // Children share this CancelSource, so a cancellation reaches them too.
            retList.ForEach(m => { m.CancelSource = CancelSource; });

            return retList;
        
        }

        /// <summary>
        /// 全体管理用CSVファイルパスを取得
        /// </summary>
        /// <returns>全体管理用CSVファイルパス</returns>
        private string GetFolderIndexCsvFilePath()
        {
            // GetFullPath removes the "..": for a FolderPath P\N the result is P\FolderIndex.CSV.
            return Path.GetFullPath(Path.Combine(FolderPath, "..", "FolderIndex.CSV"));
        }

        /// <summary>
        /// 全体管理用ファイルのインスタンスを生成
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>全体管理用ファイルのインスタンス</returns>
        private CsvFolderIndexFile CreateFolderIndexFileInstance(string filePath)
        {
            // The index is always read in the CsvFolderIndexNaisuiFile format.
            return new CsvFolderIndexNaisuiFile(filePath);
        }

        /// <summary>
        /// サブフォルダ構成説明を取得
        /// </summary>
        /// <returns>サブフォルダ構成説明</returns>
        protected override string GetSubFolderSample()
        {
            // The sample name with '0' replaced by 'x' shows the scale pattern as a placeholder
            // next to the free-form name rule.
            return $"確率規模、実績、その他計画フォルダ({Constant.WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x')}|半角英数12文字以内)が正しいか確認してください。";
        }
    }
}
