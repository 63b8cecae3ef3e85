/*
 * Manages a river-class folder that holds METADATA.CSV and child data folders. At construction,
 * the immediate parent folder's name decides whether this folder sits under a multi-river merge
 * folder or a risk-map data folder. That parent type then decides which sub-managers are created
 * and which CSV types are offered for simple tiles and shapes. Validation checks the parent chain,
 * then the metadata file, then each child in turn. Format checking reports the metadata result
 * first and then each child's result, adding a folder-level entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using static SinsuiCore.Common.Constant;
using static SinsuiCore.Common.GlobalValue;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 河川区分フォルダのデータ管理機能を表すクラスです。
    /// </summary>
    public class FolderKasenClassManager : FolderDataManager
    {
        /// <summary>
        /// 上位フォルダの種類を表す列挙型です。
        /// </summary>
        private enum ParentFolderType
        {
            /// <summary>
            /// 不明
            /// </summary>
            Unknown,

            /// <summary>
            /// 複数河川合成
            /// </summary>
            Merge,

            /// <summary>
            /// 水害リスクマップデータ
            /// </summary>
            Riskmap,
        }

        /// <summary>
        /// 上位フォルダの種類を取得します。
        /// </summary>
        private ParentFolderType ParentType { get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderKasenClassManager(string folderPath) : base(folderPath)
        {
            // This is computed once from the path string alone, so later renames of the parent are
            // not seen.
            ParentType = GetParentType();
            // Makes CheckFormat add this folder's own result entry.
            IsAddFolderResult = true;
        }

        /// <summary>
        /// 上位フォルダの種類を取得します。
        /// </summary>
        /// <returns>上位フォルダの種類</returns>
        private ParentFolderType GetParentType()
        {
            // For example, FolderPath "a/b/c" gives "b". The merge pattern is tested before the
            // risk-map pattern, so a name matching both counts as Merge.
            var parentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..")));
            if (KasenMergeFolder.IsMatch(parentFolderName)) { return ParentFolderType.Merge; }
            if (RiskmapDataFolder.IsMatch(parentFolderName)) { return ParentFolderType.Riskmap; }
            return ParentFolderType.Unknown;
        }

        public override bool IsTargetFolder()
        {
            // The folder is a target if its name matches any of the five river-class patterns.
            return (KasenClassMainFolder.IsMatch(FolderName) ||
                KasenClassSubFolder.IsMatch(FolderName) ||
                KasenClassSewerFolder.IsMatch(FolderName) ||
                KasenClassOthersFolder.IsMatch(FolderName) ||
                KasenClassAllFolder.IsMatch(FolderName));
        }

        /// <summary>
        /// Returns null when the layout is accepted and a message otherwise. It returns
        /// string.Empty for a sub or sewer folder directly under risk-map data, which
        /// ValidateFolderStructure treats as a failure because the value is non-null.
        /// </summary>
        public override string ValidateParentFolderStructure()
        {
            var parentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..")));
            var parentName2 = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..")));
            var parentName3 = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..", "..")));

            // Two layouts are accepted. One is data code, then scale, then merge, then this
            // folder, tested three levels up first. The other is data code, then risk-map data,
            // then this folder, tested two levels up.
            if (RiskmapCodeFolder.IsMatch(parentName3))
            {
                if ((WScaleL2Folder.IsMatch(parentName2)) ||
                    (WScaleL1Folder.IsMatch(parentName2)) ||
                    (WScaleAnyFolder.IsMatch(parentName2)))
                {
                    if (KasenMergeFolder.IsMatch(parentFolderName)) { return null; }
                    return $"上位の複数河川合成フォルダ({KasenMergeFolder.Name})が見つかりません。フォルダ構成を確認してください。";
                }
                else
                {
                    // Every '0' in the sample folder name is shown as 'x' in the message.
                    return $"上位の確率規模フォルダ({WScaleL2Folder.Name}|{WScaleL1Folder.Name}|{WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x')})が見つかりません。フォルダ構成を確認してください。";
                }
            }
            else if (RiskmapCodeFolder.IsMatch(parentName2))
            {
                if (RiskmapDataFolder.IsMatch(parentFolderName))
                {
                    if ((KasenClassSubFolder.IsMatch(FolderName)) || (KasenClassSewerFolder.IsMatch(FolderName)))
                    {
                        return string.Empty;
                    }
                    return null;
                }
                return $"上位の水害リスクマップフォルダ({RiskmapDataFolder.Name})が見つかりません。フォルダ構成を確認してください。";
            }
            // Reached when neither layout's data code folder is found two or three levels up.
            return $"上位のデータ保存フォルダ({RiskmapCodeFolder.GetFolderNameSample().Replace('0', 'x')})が見つかりません。フォルダ構成を確認してください。";
        }

        /// <summary>
        /// Follows the same flow as the coastal-code managers, but the children come from
        /// CreateSubManagers without reading a list from the metadata file.
        /// </summary>
        public override FolderStructureResult ValidateFolderStructure(bool isSelectFolder)
        {
            try
            {
                var files = new List<string>();

                if (isSelectFolder)
                {
                    var err = ValidateParentFolderStructure();
                    if (!(err is null)) { return new FolderStructureResult { ErrorMessage = err }; }
                }

                // メタデータファイル
                var path = GetMetadataCsvFilePath();
                // A missing metadata file fails before any child is examined.
                if (!File.Exists(path)) { return new FolderStructureResult { ErrorMessage = $"メタデータファイルが存在しません。[{path}]" }; }
                files.Add(GetRelativeFilePath(path));

                var folders = CreateMetadataFileInstance(path).LoadFolders();

                var submgrs = CreateSubManagers();
                // Empty when neither the max-all manager (merge parents only) nor the
                // official-data factory yields a manager.
                if (submgrs.Count == 0) { return new FolderStructureResult { ErrorMessage = $"配下に対象フォルダが存在しません。{GetSubFolderSample()}[{FolderPath}]" }; }
                foreach (var mgr in submgrs)
                {
                    if (!Directory.Exists(mgr.FolderPath)) { return new FolderStructureResult { ErrorMessage = $"フォルダが存在しません。[{mgr.FolderPath}]" }; }
                    var result = mgr.ValidateFolderStructure(false);
                    // The first child that fails ends validation with that child's message.
                    if (result.Result != ResultCode.OK) { return new FolderStructureResult { ErrorMessage = result.ErrorMessage }; }
                    if (!(result.Files is null))
                    {
                        files.AddRange(result.Files.Select(f =>
                        {
                            return Path.Combine(Path.GetFileName(mgr.FolderPath), f);
                        }).ToList());
                    }
                }
                return new FolderStructureResult { Result = ResultCode.OK, Files = files };
            }
            catch (SinsuiToolException e)
            {
                return new FolderStructureResult { ErrorMessage = e.ErrorMessage };
            }
        }

        public override FormatCheckResult CheckFormat()
        {
            var result = new FormatCheckResult();

            // 1. メタデータファイル
            var metadata = CreateMetadataFileInstance(GetMetadataCsvFilePath());
            var infos = metadata.CheckFormat();
            result.AddInfos(infos, metadata.FormatCheckErrorCount);
            // Unlike the coastal-code managers, this marks the folder as NG before returning.
            if (!IsOK(result.Infos)) { result.AddFolderNG(FolderPath); return result; }   // メタデータファイルが不正 ⇒ 終了

            // 2. sub managers
            var submgrs = CreateSubManagers();
            try
            {
                submgrs.ForEach(m => { m.RaiseProgress += ProgressHandler; });
                double curr = 0;
                // Each child gets an equal share of 100; with 2 children, they start at 0 and 50.
                double length = 100d / submgrs.Count;
                foreach (var m in submgrs)
                {
                    ConfirmCancel();
                    SetProgInfo(m.FolderPath, curr, length);
                    curr += length;

                    // A missing child folder is recorded as NG and does not stop the loop.
                    if (!Directory.Exists(m.FolderPath)) { result.AddInfo(new FormatCheckResultInfo(ResultCode.NG, $"フォルダが存在しません。[{m.FolderPath}]")); continue; }
                    result.AddResult(m.CheckFormat());
                }
                // The constructor sets this flag to true, so the folder entry is added unless the
                // flag is changed elsewhere.
                if (IsAddFolderResult) { result.AddFolder(FolderPath, result.Infos); }
            }
            catch (OperationCanceledException) { }
            finally
            {
                submgrs.ForEach(m => { m.RaiseProgress -= ProgressHandler; });
            }
            return result;
        }

        /// <summary>
        /// The type follows ParentType: Merge gives MaxAll, Riskmap gives Riskmap, and Unknown
        /// gives null.
        /// </summary>
        public override CsvType[] GetSimpleTileCsvTypes()
        {
            if (ParentType == ParentFolderType.Merge)
            {
                return new[] { CsvType.MaxAll };
            }
            else if (ParentType == ParentFolderType.Riskmap)
            {
                return new[] { CsvType.Riskmap };
            }
            return null;
        }

        /// <summary>
        /// The choice is the same as for simple tiles and depends only on ParentType.
        /// </summary>
        public override CsvType[] GetShapeCsvTypes()
        {
            if (ParentType == ParentFolderType.Merge)
            {
                return new[] { CsvType.MaxAll };
            }
            else if (ParentType == ParentFolderType.Riskmap)
            {
                return new[] { CsvType.Riskmap };
            }
            return null;
        }

        /// <summary>
        /// The max-all manager comes first and only under a merge parent whose max-all directory
        /// exists. The official-data path goes to its factory without an existence check, and a
        /// manager returned for a missing folder is reported by the Directory.Exists checks in
        /// ValidateFolderStructure and CheckFormat.
        /// </summary>
        protected override List<DataManager> CreateSubManagers()
        {
            var mgrs = new List<DataManager>();

            // 合成最大包絡データ
            if (ParentType == ParentFolderType.Merge)
            {
                var maxallPath = Path.Combine(FolderPath, MaxAllFolder.Name);
                if (Directory.Exists(maxallPath))
                {
                    var maxall = DataManagerFactory.CsvMaxAllManagerFactory(maxallPath);
                    if (!(maxall is null)) { mgrs.Add(maxall); }
                }
            }

            // 県公開データ
            var mgr = DataManagerFactory.FolderOfficialManagerFactory(Path.Combine(FolderPath, OfficialFolder.Name));
            if (!(mgr is null)) { mgrs.Add(mgr); }

            // Children share this manager's cancellation source, so cancelling here also reaches
            // them.
            mgrs.ForEach(m => { m.CancelSource = CancelSource; });
            return mgrs;
        }

        /// <summary>
        /// 上位フォルダのメタデータファイルのパスを取得します。
        /// </summary>
        /// <returns>上位フォルダのメタデータファイルのパス</returns>
        private string GetMetadataCsvFilePath()
        {
            return Path.Combine(FolderPath, "METADATA.CSV");
        }

        /// <summary>
        /// 上位フォルダのメタデータファイルのインスタンスを作成します。
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>上位フォルダのメタデータファイルのインスタンス</returns>
        private CsvMetadataFile CreateMetadataFileInstance(string filePath)
        {
            // The same metadata file type is used whatever the ParentType.
            return new CsvMetadataKouzuiFile(filePath);
        }
    }
}
