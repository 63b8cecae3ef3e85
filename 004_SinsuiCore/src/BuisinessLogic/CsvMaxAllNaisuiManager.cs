/*
 * Identifies Naisui dataset folders in the same way, but over shallower layouts. GetDataFolderType
 * looks for a Shinsui or Naisui code folder two to three levels up. A Naisui match is reported as
 * DataFolderType.Hanran, so GetWScaleType handles it in its Hanran branch by reading only the
 * parent. ValidateParentFolderStructure returns null for one of three accepted layouts, or a
 * Japanese message naming the missing folder.
 */
using SinsuiCore.Common;
using System;
using System.IO;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 最大湛水深一括出力, 内水対象
    /// </summary>
    public class CsvMaxAllNaisuiManager : CsvMaxAllManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CsvMaxAllNaisuiManager(string folderPath) : base(folderPath) { }

        /// <summary>
        /// Starts testing at level 2, since every accepted layout puts at least a scale folder
        /// between FolderPath and the code folder. Shinsui is tested before Naisui at each level,
        /// and the nearer level wins.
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
                    // A Naisui code folder maps to Hanran, which selects the Any/Free scale lookup
                    // below.
                    if (Constant.NaisuiCodeFolder.IsMatch(currentFolderName)) { return DataFolderType.Hanran; }
                }
            }
            return DataFolderType.Unknown;
        }

        /// <summary>
        /// For Shinsui, it searches levels 1 and 2, matching the two Shinsui layouts where the code
        /// folder is at level 2 or 3. For Hanran, it reads only the parent. Anything else returns
        /// Unknown.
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
                        // The order L2, L1, L1d decides which type wins if a name matches more
                        // than one pattern.
                        if (Constant.WScaleL2Folder.IsMatch(currentFolderName)) { return WScaleType.L2; }
                        if (Constant.WScaleL1Folder.IsMatch(currentFolderName)) { return WScaleType.L1; }
                        if (Constant.WScaleL1dFolder.IsMatch(currentFolderName)) { return WScaleType.L1d; }
                    }
                }
            }
            else if (dataFolderType == DataFolderType.Hanran)
            {
                // A Naisui code folder is accepted only as the grandparent, so the scale folder
                // must be the direct parent.
                string wScaleParentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..")));
                if (Constant.WScaleAnyFolder.IsMatch(wScaleParentFolderName)) { return WScaleType.Any; }
                if (Constant.WScaleFreeFolder.IsMatch(wScaleParentFolderName)) { return WScaleType.Free; }
            }
            return WScaleType.Unknown;
        }

        protected override string GetDataTypeFolderNameSample() => $"{Constant.ShinsuiCodeFolder.GetFolderNameSample().Replace('0', 'x')}, {Constant.NaisuiCodeFolder.GetFolderNameSample().Replace('0', 'x')}";

        /// <summary>
        /// Tries Shinsui at level 2, then Shinsui at level 3, then Naisui at level 2. The first
        /// code-folder match chooses which inner check runs and which message can come back. Null
        /// means the layout is valid.
        /// </summary>
        public override string ValidateParentFolderStructure()
        {
            string parentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..")));
            string grandParentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..")));
            string greatGrandParentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..", "..")));

            if (Constant.ShinsuiCodeFolder.IsMatch(grandParentFolderName))
            {
                if (Constant.WScaleL2Folder.IsMatch(parentFolderName) || Constant.WScaleL1Folder.IsMatch(parentFolderName) || Constant.WScaleL1dFolder.IsMatch(parentFolderName)) { return null; }
                else { return $"上位の確率規模フォルダ({Constant.WScaleL2Folder.Name}|{Constant.WScaleL1Folder.Name}|{Constant.WScaleL1dFolder.Name})が見つかりません。フォルダ構成を確認してください。"; }
            }
            else if (Constant.ShinsuiCodeFolder.IsMatch(greatGrandParentFolderName))
            {
                // Deeper Shinsui layout: the scale folder moves to the grandparent, and the parent
                // must be the official folder.
                if (Constant.WScaleL2Folder.IsMatch(grandParentFolderName) || Constant.WScaleL1Folder.IsMatch(grandParentFolderName) || Constant.WScaleL1dFolder.IsMatch(grandParentFolderName))
                {
                    if (Constant.OfficialFolder.IsMatch(parentFolderName)) { return null; }
                    else { return $"上位の公表データフォルダ({Constant.OfficialFolder.Name})が見つかりません。フォルダ構成を確認してください。"; }
                }
                else { return $"上位の確率規模フォルダ({Constant.WScaleL2Folder.Name}|{Constant.WScaleL1Folder.Name}|{Constant.WScaleL1dFolder.Name})が見つかりません。フォルダ構成を確認してください。"; }
            }
            else if (Constant.NaisuiCodeFolder.IsMatch(grandParentFolderName))
            {
                // The only Naisui layout accepts an Any or Free scale folder as the parent; L1, L2
                // and L1d are not accepted here.
                if (Constant.WScaleAnyFolder.IsMatch(parentFolderName) || Constant.WScaleFreeFolder.IsMatch(parentFolderName)) { return null; }
                else { return $"上位の確率規模、実績、その他計画フォルダ({Constant.WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x')}|半角英数12文字以内)が見つかりません。フォルダ構成を確認してください。"; }
            }
            else { return $"上位のデータ保存フォルダ({Constant.ShinsuiCodeFolder.GetFolderNameSample().Replace('0', 'x')}|{Constant.NaisuiCodeFolder.GetFolderNameSample().Replace('0', 'x')})が見つかりません。フォルダ構成を確認してください。"; }
        }
    }
}
