/*
 * Identifies Takashio dataset folders by looking at FolderPath's ancestors. GetDataFolderType
 * looks for a Shinsui or Takashio code folder two to three levels up. A Takashio match is reported
 * as DataFolderType.Hanran, so GetWScaleType handles it by reading only the parent.
 * ValidateParentFolderStructure returns null for one of three accepted layouts, or a Japanese
 * message naming the missing folder.
 */
using SinsuiCore.Common;
using System;
using System.IO;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 最大湛水深一括出力, 高潮対象
    /// </summary>
    public class CsvMaxAllTakashioManager : CsvMaxAllManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CsvMaxAllTakashioManager(string folderPath) : base(folderPath) { }

        /// <summary>
        /// Level 1 is skipped, since every accepted layout has a scale folder between FolderPath
        /// and the code folder. At levels 2 and 3, Shinsui is tried before Takashio, and the nearer
        /// level wins.
        /// </summary>
        protected override DataFolderType GetDataFolderType()
        {
            int shinsuiParentFolderCount = 2;
            int parentFolderMaxCount = 3;

            string currentFolderTmp = FolderPath;
            for (int currentFolderCount = 1; currentFolderCount <= parentFolderMaxCount; currentFolderCount++)
            {
                currentFolderTmp = Path.Combine(currentFolderTmp, "..");
                if (currentFolderCount >= shinsuiParentFolderCount)
                {
                    string currentFolderName = Path.GetFileName(Path.GetFullPath(currentFolderTmp));
                    if (Constant.ShinsuiCodeFolder.IsMatch(currentFolderName)) { return DataFolderType.Shinsui; }
                    // Takashio is returned as Hanran, which routes GetWScaleType to its Any/Free
                    // check on the parent.
                    if (Constant.TakashioCodeFolder.IsMatch(currentFolderName)) { return DataFolderType.Hanran; }
                }
            }
            return DataFolderType.Unknown;
        }

        /// <summary>
        /// For Shinsui, it searches levels 1 and 2 for L2 or L1, matching the code folder at level
        /// 2 or 3. For Hanran, only the parent is read. Any other case returns Unknown.
        /// </summary>
        protected override WScaleType GetWScaleType(DataFolderType dataFolderType)
        {
            if (dataFolderType == DataFolderType.Shinsui)
            {
                int wScaleParentFolderCount = 1;
                int parentFolderMaxCount = 2;

                string currentFolderTmp = FolderPath;
                for (int currentFolderCount = 1; currentFolderCount <= parentFolderMaxCount; currentFolderCount++)
                {
                    currentFolderTmp = Path.Combine(currentFolderTmp, "..");
                    if (currentFolderCount >= wScaleParentFolderCount)
                    {
                        string currentFolderName = Path.GetFileName(Path.GetFullPath(currentFolderTmp));
                        // L2 is tested before L1, so at a given level a name matching both
                        // patterns gives L2.
                        if (Constant.WScaleL2Folder.IsMatch(currentFolderName)) { return WScaleType.L2; }
                        if (Constant.WScaleL1Folder.IsMatch(currentFolderName)) { return WScaleType.L1; }
                    }
                }
            }
            else if (dataFolderType == DataFolderType.Hanran)
            {
                // A Takashio code folder is accepted only as the grandparent, so the scale folder
                // is always the direct parent.
                string wScaleParentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..")));
                if (Constant.WScaleAnyFolder.IsMatch(wScaleParentFolderName)) { return WScaleType.Any; }
                if (Constant.WScaleFreeFolder.IsMatch(wScaleParentFolderName)) { return WScaleType.Free; }
            }
            return WScaleType.Unknown;
        }

        protected override string GetDataTypeFolderNameSample() => $"{Constant.ShinsuiCodeFolder.GetFolderNameSample().Replace('0', 'x')}, {Constant.TakashioCodeFolder.GetFolderNameSample().Replace('0', 'x')}";

        /// <summary>
        /// Tries three layouts in order: Shinsui at level 2, Shinsui at level 3 with an official
        /// folder as parent, and Takashio at level 2. It returns at the first code-folder match, so
        /// a failed inner check gives that branch's message. Null means valid.
        /// </summary>
        public override string ValidateParentFolderStructure()
        {
            string parentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..")));
            string grandParentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..")));
            string greatGrandParentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..", "..")));

            if (Constant.ShinsuiCodeFolder.IsMatch(grandParentFolderName))
            {
                if (Constant.WScaleL2Folder.IsMatch(parentFolderName) || Constant.WScaleL1Folder.IsMatch(parentFolderName)) { return null; }
                else { return $"上位の確率規模フォルダ({Constant.WScaleL2Folder.Name}|{Constant.WScaleL1Folder.Name})が見つかりません。フォルダ構成を確認してください。"; }
            }
            else if (Constant.ShinsuiCodeFolder.IsMatch(greatGrandParentFolderName))
            {
                // In the deeper Shinsui layout, the scale folder is the grandparent and the parent
                // must be the official folder.
                if (Constant.WScaleL2Folder.IsMatch(grandParentFolderName) || Constant.WScaleL1Folder.IsMatch(grandParentFolderName))
                {
                    if (Constant.OfficialFolder.IsMatch(parentFolderName)) { return null; }
                    else { return $"上位の公表データフォルダ({Constant.OfficialFolder.Name})が見つかりません。フォルダ構成を確認してください。"; }
                }
                else { return $"上位の確率規模フォルダ({Constant.WScaleL2Folder.Name}|{Constant.WScaleL1Folder.Name})が見つかりません。フォルダ構成を確認してください。"; }
            }
            else if (Constant.TakashioCodeFolder.IsMatch(grandParentFolderName))
            {
                // Takashio accepts only an Any or Free scale folder as the parent, not L2 or L1.
                if (Constant.WScaleAnyFolder.IsMatch(parentFolderName) || Constant.WScaleFreeFolder.IsMatch(parentFolderName)) { return null; }
                else { return $"上位の確率規模、実績、その他計画フォルダ({Constant.WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x')}|半角英数12文字以内)が見つかりません。フォルダ構成を確認してください。"; }
            }
            else { return $"上位のデータ保存フォルダ({Constant.ShinsuiCodeFolder.GetFolderNameSample().Replace('0', 'x')}|{Constant.TakashioCodeFolder.GetFolderNameSample().Replace('0', 'x')})が見つかりません。フォルダ構成を確認してください。"; }
        }
    }
}
