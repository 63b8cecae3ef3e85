/*
 * Handles scale folders that sit under a flood, risk map or overflow data folder. The folder type
 * is decided once from the parent folder's name, and that type drives the CSV choices inherited
 * from FolderWScaleManager, the risk-map merge handling and the subfolder hint. CreateSubManagers
 * collects the river-code children that pass both their name check and their parent check. For
 * risk-map folders it also adds a merge child whenever none exists, then sorts the list and shares
 * CancelSource with every child.
 */
using System.Collections.Generic;
using System.IO;
using SinsuiCore.Common;
using SinsuiCore.Common.GlobalValue;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 洪水規模フォルダ管理クラス
    /// </summary>
    public class FolderWScaleKouzuiManager: FolderWScaleManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderWScaleKouzuiManager(string folderPath) : base(folderPath)
        {
        }

        /// <summary>
        /// データ保存フォルダの種類を取得します
        /// </summary>
        /// <returns>データ保存フォルダの種類</returns>
        protected override DataFolderType GetDataFolderType()
        {
            // This runs from the base constructor, before this class's constructor body, so it
            // uses only FolderPath. The parent name is the last segment of the normalized parent
            // path; for example, C:\d\P\S gives P. The checks are made in order, so Shinsui wins
            // if a name fits several patterns.
            var parentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(this.FolderPath, "..")));
            if (Constant.ShinsuiCodeFolder.IsMatch(parentFolderName))
            {
                return DataFolderType.Shinsui;
            }
            else if (Constant.RiskmapCodeFolder.IsMatch(parentFolderName))
            {
                return DataFolderType.Riskmap;
            }
            else if (Constant.HanranCodeFolder.IsMatch(parentFolderName))
            {
                return DataFolderType.Hanran;
            }

            return DataFolderType.Unknown;
        }

        /// <summary>
        /// フォルダ名を判定します
        /// </summary>
        /// <returns>判定結果</returns>
        public override bool IsTargetFolder()
        {
            // L1d and free-form names are not accepted here, even though the base SortID assigns
            // them ranks.
            return Constant.WScaleL2Folder.IsMatch(this.FolderName) ||
                   Constant.WScaleL1Folder.IsMatch(this.FolderName) ||
                   Constant.WScaleAnyFolder.IsMatch(this.FolderName);
        }

        /// <summary>
        /// 直上位のフォルダ構成を検証します
        /// </summary>
        /// <returns>フォルダ構成の検証結果</returns>
        public override string ValidateParentFolderStructure()
        {
            // This returns null for acceptance. Under a Shinsui parent, an Any-pattern folder
            // returns string.Empty, which is non-null, so callers that test for null reject it.
            var parentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(this.FolderPath, "..")));
            if (Constant.ShinsuiCodeFolder.IsMatch(parentFolderName))
            {
                if (Constant.WScaleAnyFolder.IsMatch(this.FolderName) == true)
                {
                    return string.Empty;
                }
                // 判定OK
                return null;
            }
            else if (Constant.RiskmapCodeFolder.IsMatch(parentFolderName))
            {
                // 判定OK
                return null;
            }
            else if (Constant.HanranCodeFolder.IsMatch(parentFolderName))
            {
                // 判定OK
                return null;
            }

            // A parent matching none of the three patterns produces this message, and its samples
            // show zeros as x.
            return $"上位のデータ保存フォルダ({Constant.ShinsuiCodeFolder.GetFolderNameSample().Replace('0', 'x')}|{Constant.RiskmapCodeFolder.GetFolderNameSample().Replace('0', 'x')}|{Constant.HanranCodeFolder.GetFolderNameSample().Replace('0', 'x')})が見つかりません。フォルダ構成を確認してください。";
        }

        /// <summary>
        /// サブフォルダマネージャを作成します
        /// </summary>
        /// <returns>サブフォルダマネージャ一覧</returns>
        protected override List<DataManager> CreateSubManagers()
        {
            var subManagers = new List<DataManager>();

            // This records whether any kept child reports IsMerge. Rejected children do not count.
            var isExistsMerge = false;
            var patterns = Directory.GetDirectories(this.FolderPath, "*", SearchOption.TopDirectoryOnly);
            if (patterns != null)
            {
                foreach (var item in patterns)
                {
                    var subManager = DataManagerFactory.FolderKasenCodeManagerFactory(item);
                    // A river child is kept only if it exists, accepts its name, and passes its
                    // own parent check.
                    if (subManager != null && subManager.IsTargetFolder() == true && subManager.ValidateParentFolderStructure() == null)
                    {
                        subManagers.Add(subManager);
                        if (subManager.IsMerge == true)
                        {
                            isExistsMerge = true;
                        }
                    }
                }
            }

            // リスクマップの場合は複数河川合成フォルダが存在しない場合は作成する
            if (this.DataFolderType == DataFolderType.Riskmap &&
                isExistsMerge == false)
            {
                // For a risk-map folder with no merge child, a manager for FolderPath plus the
                // merge folder name is added. It is added without a name check, a parent check, or
                // a check that the directory exists.
                var riskmapSubManager = DataManagerFactory.FolderKasenCodeManagerFactory(Path.Combine(this.FolderPath, Constant.KasenMergeFolder.Name));
                if (riskmapSubManager != null)
                {
                    subManagers.Add(riskmapSubManager);
                }
            }

            // List.Sort needs every element to implement IComparable, and otherwise throws
            // InvalidOperationException.
            subManagers.Sort();

            // The merge child added above receives the cancellation source too.
            subManagers.ForEach(m => m.CancelSource = CancelSource);

            return subManagers;
        }

        /// <summary>
        /// サブフォルダのサンプルを取得します
        /// </summary>
        /// <returns>サブフォルダのサンプル</returns>
        protected override string GetSubFolderSample()
        {
            // Shinsui and Hanran folders get the river and merge-folder hint. Riskmap and Unknown
            // get an empty hint.
            if (this.DataFolderType == DataFolderType.Shinsui ||
                this.DataFolderType == DataFolderType.Hanran)
            {
                return $"河川フォルダ({Constant.KasenCodeFolder.GetFolderNameSample().Replace('0', 'x')})|複数河川合成フォルダ({Constant.KasenMergeFolder.Name})が正しいか確認してください。";
            }

            return string.Empty;
        }
    }
}
