/*
 * Manages a folder matching Constant.TsunamiFolder. It reports the CSV types used for simple tile,
 * contour, distribution map and tile output, and it creates child managers from coastal-code
 * subfolders. A name that the scale-folder factory also accepts is rejected, so the folder is left
 * to the scale manager. Every immediate subdirectory is tried with FolderKaiganCodeManagerFactory.
 * Children that accept their name are kept in sorted path order and share this manager's
 * CancelSource.
 */
using System.Collections.Generic;
using System.IO;
using SinsuiCore.Common;
using SinsuiCore.Common.GlobalValue;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 津波点フォルダ管理クラス
    /// </summary>
    public class FolderTsunamiManager : FolderDataManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderTsunamiManager(string folderPath) : base(folderPath)
        {
        }

        /// <summary>
        /// フォルダ名を判定します
        /// </summary>
        /// <returns>判定結果</returns>
        public override bool IsTargetFolder()
        {
            if (Constant.TsunamiFolder.IsMatch(this.FolderName))
            {
                // This folder's own path is handed to the scale factory, to see whether it is also
                // a scale folder.
                var subFolder = DataManagerFactory.FolderWScaleManagerFactory(this.FolderPath);
                // The result is true when no scale manager is produced, or when the manager
                // produced rejects the name. A match in both cases yields false.
                return subFolder == null || subFolder.IsTargetFolder() == false;
            }
            return false;
        }

        /// <summary>
        /// 簡易タイル用csv種類を返します
        /// </summary>
        /// <returns>簡易タイル用csv種類</returns>
        public override CsvType[] GetSimpleTileCsvTypes()
        {
            if (this.IsDisabledSimpleTile == true)
            {
                // 生成対象外
                return null;
            }

            // Simple tiles use the two maximum-value types only.
            return new CsvType[] { CsvType.MaxAll, CsvType.MaxAllTime };
        }

        /// <summary>
        /// 等値線用csv種類を返します
        /// </summary>
        /// <returns>等値線用csv種類</returns>
        public override CsvType[] GetContourCsvTypes()
        {
            if (this.IsDisabledContour == true)
            {
                // 生成対象外
                return null;
            }

            return new CsvType[] { CsvType.MaxAll, CsvType.MaxAllTime };
        }

        /// <summary>
        /// 分布図用csv種類を返します
        /// </summary>
        /// <returns>分布図用csv種類</returns>
        public override CsvType[] GetShapeCsvTypes()
        {
            // HighestWl is added for tsunami folders, and no disabled flag is checked, so all five
            // types are always returned.
            return new CsvType[] { CsvType.MaxAll, CsvType.MaxAllTime, CsvType.CaseDepth, CsvType.CaseTime, CsvType.HighestWl };
        }

        /// <summary>
        /// タイル用csv種類を返します
        /// </summary>
        /// <returns>タイル用csv種類</returns>
        public override CsvType[] GetTileCsvTypes()
        {
            if (this.IsDisabledTile == true)
            {
                // 生成対象外
                return null;
            }

            return new CsvType[] { CsvType.MaxAll, CsvType.MaxAllTime };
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
                // Sorting the paths before filtering gives the children a stable path order; the
                // list is not re-sorted afterwards.
                System.Array.Sort(patterns);
                foreach (var item in patterns)
                {
                    var subManager = DataManagerFactory.FolderKaiganCodeManagerFactory(item);
                    // Only the child's own name check is applied here; there is no
                    // parent-structure check.
                    if (subManager != null && subManager.IsTargetFolder() == true)
                    {
                        subManagers.Add(subManager);
                    }
                }
            }

            // The shared cancellation source reaches only the children that were kept.
            subManagers.ForEach(m => m.CancelSource = CancelSource);

            return subManagers;
        }

        /// <summary>
        /// サブフォルダのサンプルを取得します
        /// </summary>
        /// <returns>サブフォルダのサンプル</returns>
        protected override string GetSubFolderSample()
        {
            // The regional coast sample name appears unchanged, without the 0-to-x replacement.
            return $"地域海岸フォルダ({Constant.KaiganChiikiCodeFolder.GetFolderNameSample()})が正しいか確認してください。";
        }
    }
}
