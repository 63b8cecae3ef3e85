/*
 * Identifies the kind of Kouzui dataset folder by walking up from FolderPath and matching each
 * ancestor's name against the patterns in Constant. GetDataFolderType finds the data-storage code
 * folder three to five levels up. GetWScaleType takes such a type and searches for the
 * probability-scale folder only at the depths that type allows. ValidateParentFolderStructure
 * checks the whole ancestor chain: it returns null for any of six accepted layouts, or otherwise a
 * Japanese message naming the first expected folder that is missing. The methods read only
 * FolderPath and locals, and keep no other state between calls.
 */
using SinsuiCore.Common;
using System;
using System.IO;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 最大湛水深一括出力, 洪水対象
    /// </summary>
    public class CsvMaxAllKouzuiManager : CsvMaxAllManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CsvMaxAllKouzuiManager(string folderPath) : base(folderPath) { }

        /// <summary>
        /// Climbs one level per iteration and returns at the first match, so a nearer ancestor wins
        /// over a farther one. At each level, Shinsui is tested before Riskmap, and Riskmap before
        /// Hanran. If nothing matches at levels 3 to 5, the result is Unknown.
        /// </summary>
        protected override DataFolderType GetDataFolderType()
        {
            // Levels 1 and 2 are never tested, because in every layout
            // ValidateParentFolderStructure accepts, the code folder sits at level 3, 4 or 5.
            int shinsuiGrandParentFolderCount = 3;
            int parentFolderMaxCount = 5;

            string currentFolderTmp = FolderPath;
            for (int currentFolderCount = 1; currentFolderCount <= parentFolderMaxCount; currentFolderCount++)
            {
                // Adds one more ".." per iteration, so after iteration n the path names the n-th
                // ancestor; at n = 3 it is FolderPath\..\..\.. .
                currentFolderTmp = Path.Combine(currentFolderTmp, "..");
                if (currentFolderCount >= shinsuiGrandParentFolderCount)
                {
                    // GetFullPath collapses the ".." segments, so GetFileName returns the
                    // ancestor's real name rather than "..".
                    string currentFolderName = Path.GetFileName(Path.GetFullPath(currentFolderTmp));
                    if (Constant.ShinsuiCodeFolder.IsMatch(currentFolderName)) { return DataFolderType.Shinsui; }
                    if (Constant.RiskmapCodeFolder.IsMatch(currentFolderName)) { return DataFolderType.Riskmap; }
                    if (Constant.HanranCodeFolder.IsMatch(currentFolderName)) { return DataFolderType.Hanran; }
                }
            }
            // Also reached when the path has fewer than three real ancestors, because climbing
            // past the root names no matching folder.
            return DataFolderType.Unknown;
        }

        /// <summary>
        /// The search depth mirrors the layouts in ValidateParentFolderStructure, where the scale
        /// folder is one level below the code folder. That gives levels 2 to 3 for Shinsui, 2 to 4
        /// for Riskmap and exactly 2 for Hanran. Any other type, or no match, returns Unknown.
        /// </summary>
        protected override WScaleType GetWScaleType(DataFolderType dataFolderType)
        {
            if (dataFolderType == DataFolderType.Shinsui)
            {
                // Shinsui sits at level 3 or 4, so its scale folder is at level 2 or 3. For a path
                // S\W\K\F, where F is FolderPath and S the code folder, iteration 2 reaches W and
                // reads its name.
                int wScaleGrandParentFolderCount = 2;
                int parentFolderMaxCount = 3;

                string currentFolderTmp = FolderPath;
                for (int currentFolderCount = 1; currentFolderCount <= parentFolderMaxCount; currentFolderCount++)
                {
                    currentFolderTmp = Path.Combine(currentFolderTmp, "..");
                    if (currentFolderCount >= wScaleGrandParentFolderCount)
                    {
                        string currentFolderName = Path.GetFileName(Path.GetFullPath(currentFolderTmp));
                        // L2 is tried before L1 at each level, so a name matching both patterns
                        // yields L2, and a nearer level wins over a farther one.
                        if (Constant.WScaleL2Folder.IsMatch(currentFolderName)) { return WScaleType.L2; }
                        if (Constant.WScaleL1Folder.IsMatch(currentFolderName)) { return WScaleType.L1; }
                    }
                }
            }
            else if (dataFolderType == DataFolderType.Riskmap)
            {
                // Riskmap has a layout with the code folder at level 5, which puts the scale
                // folder at level 4. Riskmap also accepts the Any pattern, which Shinsui does not.
                int wScaleGrandParentFolderCount = 2;
                int parentFolderMaxCount = 4;

                string currentFolderTmp = FolderPath;
                for (int currentFolderCount = 1; currentFolderCount <= parentFolderMaxCount; currentFolderCount++)
                {
                    currentFolderTmp = Path.Combine(currentFolderTmp, "..");
                    if (currentFolderCount >= wScaleGrandParentFolderCount)
                    {
                        string currentFolderName = Path.GetFileName(Path.GetFullPath(currentFolderTmp));
                        if (Constant.WScaleL2Folder.IsMatch(currentFolderName)) { return WScaleType.L2; }
                        if (Constant.WScaleL1Folder.IsMatch(currentFolderName)) { return WScaleType.L1; }
                        if (Constant.WScaleAnyFolder.IsMatch(currentFolderName)) { return WScaleType.Any; }
                    }
                }
            }
            else if (dataFolderType == DataFolderType.Hanran)
            {
                // Hanran has a single accepted layout, with the scale folder as the grandparent,
                // so no loop is needed.
                string wScaleGrandParentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..")));
                if (Constant.WScaleL2Folder.IsMatch(wScaleGrandParentFolderName)) { return WScaleType.L2; }
                if (Constant.WScaleL1Folder.IsMatch(wScaleGrandParentFolderName)) { return WScaleType.L1; }
                if (Constant.WScaleAnyFolder.IsMatch(wScaleGrandParentFolderName)) { return WScaleType.Any; }
            }
            return WScaleType.Unknown;
        }

        /// <summary>
        /// Joins the sample names of the three code-folder patterns with commas, turning each '0'
        /// into 'x'. The error messages below show expected names in the same way.
        /// </summary>
        protected override string GetDataTypeFolderNameSample() => $"{Constant.ShinsuiCodeFolder.GetFolderNameSample().Replace('0', 'x')}, {Constant.RiskmapCodeFolder.GetFolderNameSample().Replace('0', 'x')}, {Constant.HanranCodeFolder.GetFolderNameSample().Replace('0', 'x')}";

        /// <summary>
        /// Tries the layouts in a fixed order and commits to the first branch whose code folder
        /// matches. For example, with a Shinsui match at level 3 but a wrong scale folder, it
        /// returns the scale-folder message, even if a deeper ancestor would fit another branch.
        /// </summary>
        public override string ValidateParentFolderStructure()
        {
            // All five ancestor names are resolved up front; only the branches for longer layouts
            // read the deeper ones.
            string parentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..")));
            string grandParentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..")));
            string greatGrandParentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..", "..")));
            string greatGreatGrandParentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..", "..", "..")));
            string greatGreatGreatGrandParentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..", "..", "..", "..")));

            // Shortest Shinsui layout: code folder, then an L2 or L1 scale folder, then a
            // river-code folder as the direct parent of FolderPath.
            if (Constant.ShinsuiCodeFolder.IsMatch(greatGrandParentFolderName))
            {
                if (Constant.WScaleL2Folder.IsMatch(grandParentFolderName) || Constant.WScaleL1Folder.IsMatch(grandParentFolderName))
                {
                    if (Constant.KasenCodeFolder.IsMatch(parentFolderName)) { return null; }
                    else { return $"上位の河川フォルダ({Constant.KasenCodeFolder.GetFolderNameSample().Replace('0', 'x')})が見つかりません。フォルダ構成を確認してください。"; }
                }
                else { return $"上位の確率規模フォルダ({Constant.WScaleL2Folder.Name}|{Constant.WScaleL1Folder.Name})が見つかりません。フォルダ構成を確認してください。"; }
            }
            else if (Constant.ShinsuiCodeFolder.IsMatch(greatGreatGrandParentFolderName))
            {
                // One level deeper than the layout above: the grandparent may be a river-code or
                // merge folder, and the parent must be the official folder.
                if (Constant.WScaleL2Folder.IsMatch(greatGrandParentFolderName) || Constant.WScaleL1Folder.IsMatch(greatGrandParentFolderName))
                {
                    if (Constant.KasenCodeFolder.IsMatch(grandParentFolderName) || Constant.KasenMergeFolder.IsMatch(grandParentFolderName))
                    {
                        if (Constant.OfficialFolder.IsMatch(parentFolderName)) { return null; }
                        else { return $"上位の公表データフォルダ({Constant.OfficialFolder.Name})が見つかりません。フォルダ構成を確認してください。"; }
                    }
                    else { return $"上位の河川フォルダ({Constant.KasenCodeFolder.GetFolderNameSample().Replace('0', 'x')})|複数河川合成フォルダ({Constant.KasenMergeFolder.Name})が見つかりません。フォルダ構成を確認してください。"; }
                }
                else { return $"上位の確率規模フォルダ({Constant.WScaleL2Folder.Name}|{Constant.WScaleL1Folder.Name})が見つかりません。フォルダ構成を確認してください。"; }
            }
            else if (Constant.RiskmapCodeFolder.IsMatch(greatGrandParentFolderName))
            {
                // Riskmap at level 3: the scale folder may also match Any, and the parent may be a
                // river-code folder or a sewer folder.
                if (Constant.WScaleL2Folder.IsMatch(grandParentFolderName) || Constant.WScaleL1Folder.IsMatch(grandParentFolderName) || Constant.WScaleAnyFolder.IsMatch(grandParentFolderName))
                {
                    if (Constant.KasenCodeFolder.IsMatch(parentFolderName) || Constant.KasenSewerFolder.IsMatch(parentFolderName)) { return null; }
                    else { return $"上位の河川フォルダ({Constant.KasenCodeFolder.GetFolderNameSample().Replace('0', 'x')})|下水道等フォルダ({Constant.KasenSewerFolder.GetFolderNameSample().Replace('0', 'x')})が見つかりません。フォルダ構成を確認してください。"; }
                }
                else { return $"上位の確率規模フォルダ({Constant.WScaleL2Folder.Name}|{Constant.WScaleL1Folder.Name}|{Constant.WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x')})が見つかりません。フォルダ構成を確認してください。"; }
            }
            else if (Constant.RiskmapCodeFolder.IsMatch(greatGreatGrandParentFolderName))
            {
                // Riskmap at level 4: the grandparent must be the merge folder, and the parent one
                // of the five class folders.
                if (Constant.WScaleL2Folder.IsMatch(greatGrandParentFolderName) || Constant.WScaleL1Folder.IsMatch(greatGrandParentFolderName) || Constant.WScaleAnyFolder.IsMatch(greatGrandParentFolderName))
                {
                    // Unlike the level-3 Riskmap layout, a river-code folder is not accepted here;
                    // only the merge folder passes.
                    if (Constant.KasenMergeFolder.IsMatch(grandParentFolderName))
                    {
                        if (Constant.KasenClassMainFolder.IsMatch(parentFolderName) || Constant.KasenClassSubFolder.IsMatch(parentFolderName) || Constant.KasenClassSewerFolder.IsMatch(parentFolderName) || Constant.KasenClassOthersFolder.IsMatch(parentFolderName) || Constant.KasenClassAllFolder.IsMatch(parentFolderName)) { return null; }
                        else { return $"上位の多段階フォルダ({Constant.KasenClassMainFolder.Name}|{Constant.KasenClassSubFolder.Name}|{Constant.KasenClassSewerFolder.Name}|{Constant.KasenClassOthersFolder.Name}|{Constant.KasenClassAllFolder.Name})が見つかりません。フォルダ構成を確認してください。"; }
                    }
                    else { return $"上位の複数河川合成フォルダ({Constant.KasenMergeFolder.Name})が見つかりません。フォルダ構成を確認してください。"; }
                }
                else { return $"上位の確率規模フォルダ({Constant.WScaleL2Folder.Name}|{Constant.WScaleL1Folder.Name}|{Constant.WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x')})が見つかりません。フォルダ構成を確認してください。"; }
            }
            else if (Constant.RiskmapCodeFolder.IsMatch(greatGreatGreatGrandParentFolderName))
            {
                // Riskmap at level 5: the same chain as the level-4 case, with an official folder
                // added as parent, which pushes each check up one level.
                if (Constant.WScaleL2Folder.IsMatch(greatGreatGrandParentFolderName) || Constant.WScaleL1Folder.IsMatch(greatGreatGrandParentFolderName) || Constant.WScaleAnyFolder.IsMatch(greatGreatGrandParentFolderName))
                {
                    if (Constant.KasenMergeFolder.IsMatch(greatGrandParentFolderName))
                    {
                        if (Constant.KasenClassMainFolder.IsMatch(grandParentFolderName) || Constant.KasenClassSubFolder.IsMatch(grandParentFolderName) || Constant.KasenClassSewerFolder.IsMatch(grandParentFolderName) || Constant.KasenClassOthersFolder.IsMatch(grandParentFolderName) || Constant.KasenClassAllFolder.IsMatch(grandParentFolderName))
                        {
                            if (Constant.OfficialFolder.IsMatch(parentFolderName)) { return null; }
                            else { return $"上位の公表データフォルダ({Constant.OfficialFolder.Name})が見つかりません。フォルダ構成を確認してください。"; }
                        }
                        else { return $"上位の多段階フォルダ({Constant.KasenClassMainFolder.Name}|{Constant.KasenClassSubFolder.Name}|{Constant.KasenClassSewerFolder.Name}|{Constant.KasenClassOthersFolder.Name}|{Constant.KasenClassAllFolder.Name})が見つかりません。フォルダ構成を確認してください。"; }
                    }
                    else { return $"上位の複数河川合成フォルダ({Constant.KasenMergeFolder.Name})が見つかりません。フォルダ構成を確認してください。"; }
                }
                else { return $"上位の確率規模フォルダ({Constant.WScaleL2Folder.Name}|{Constant.WScaleL1Folder.Name}|{Constant.WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x')})が見つかりません。フォルダ構成を確認してください。"; }
            }
            else if (Constant.HanranCodeFolder.IsMatch(greatGrandParentFolderName))
            {
                // Hanran at level 3: any of the three scale patterns, then a river-code or merge
                // folder as the direct parent.
                if (Constant.WScaleL2Folder.IsMatch(grandParentFolderName) || Constant.WScaleL1Folder.IsMatch(grandParentFolderName) || Constant.WScaleAnyFolder.IsMatch(grandParentFolderName))
                {
                    if (Constant.KasenCodeFolder.IsMatch(parentFolderName) || Constant.KasenMergeFolder.IsMatch(parentFolderName)) { return null; }
                    else { return $"上位の河川フォルダ({Constant.KasenCodeFolder.GetFolderNameSample().Replace('0', 'x')})|複数河川合成フォルダ({Constant.KasenMergeFolder.Name})が見つかりません。フォルダ構成を確認してください。"; }
                }
                else { return $"上位の確率規模フォルダ({Constant.WScaleL2Folder.Name}|{Constant.WScaleL1Folder.Name}|{Constant.WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x')})が見つかりません。フォルダ構成を確認してください。"; }
            }
            else { return $"上位のデータ保存フォルダ({Constant.ShinsuiCodeFolder.GetFolderNameSample().Replace('0', 'x')}|{Constant.RiskmapCodeFolder.GetFolderNameSample().Replace('0', 'x')}|{Constant.HanranCodeFolder.GetFolderNameSample().Replace('0', 'x')})が見つかりません。フォルダ構成を確認してください。"; }
        }
    }
}
