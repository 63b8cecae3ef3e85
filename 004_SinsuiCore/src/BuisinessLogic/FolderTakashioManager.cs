/*
 * Manages a folder matching Constant.TakashioFolder. It reports the CSV types used for simple
 * tile, contour, distribution map and tile output, and builds child managers from its coastal-code
 * subfolders. IsTargetFolder rejects a name that the scale-folder factory would also accept, which
 * keeps this manager and a scale manager from claiming the same folder. Each subdirectory path
 * goes through FolderKaiganCodeManagerFactory. Children are kept in sorted path order and share
 * this manager's CancelSource.
 */
using System.Collections.Generic;
using System.IO;
using SinsuiCore.Common;
using SinsuiCore.Common.GlobalValue;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 高潮点フォルダ管理クラス
    /// </summary>
    public class FolderTakashioManager : FolderDataManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderTakashioManager(string folderPath) : base(folderPath)
        {
        }

        /// <summary>
        /// フォルダ名を判定します
        /// </summary>
        /// <returns>判定結果</returns>
        public override bool IsTargetFolder()
        {
            if (Constant.TakashioFolder.IsMatch(this.FolderName))
            {
                // The factory is given this folder's own path, not a child path, to test whether
                // the same folder is also a scale folder.
                var subFolder = DataManagerFactory.FolderWScaleManagerFactory(this.FolderPath);
                // The folder is accepted when the factory produces nothing, or when the scale
                // manager it produces rejects the name. If the name also fits a scale-folder
                // pattern, the result is false.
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

            // Simple tiles use only the two maximum-value types here; there is no Riskmap.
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
            // No disabled flag is checked, so these four types are always returned.
            return new CsvType[] { CsvType.MaxAll, CsvType.MaxAllTime, CsvType.CaseDepth, CsvType.CaseTime };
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
                // The directory paths are sorted here, and the managers list is not sorted
                // afterwards. Child order therefore follows the path strings.
                System.Array.Sort(patterns);
                foreach (var item in patterns)
                {
                    var subManager = DataManagerFactory.FolderKaiganCodeManagerFactory(item);
                    // Children are filtered on their own folder name only; no parent-structure
                    // check is made.
                    if (subManager != null && subManager.IsTargetFolder() == true)
                    {
                        subManagers.Add(subManager);
                    }
                }
            }

            // Only the children that passed the filter receive the shared cancellation source.
            subManagers.ForEach(m => m.CancelSource = CancelSource);

            return subManagers;
        }

        /// <summary>
        /// サブフォルダのサンプルを取得します
        /// </summary>
        /// <returns>サブフォルダのサンプル</returns>
        protected override string GetSubFolderSample()
        {
            // The coastal sample name is inserted as-is, without the 0-to-x replacement used by
            // the scale-folder hints.
            return $"水位周知海岸フォルダ({Constant.KaiganShuuchiCodeFolder.GetFolderNameSample()})が正しいか確認してください。";
        }
    }
}
