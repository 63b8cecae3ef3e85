/*
 * Works out which kind of data folder and which scale folder sit above a tsunami max-overlay
 * folder by looking at the names of its ancestor folders, and checks that those ancestors form an
 * accepted layout. GetDataFolderType first chooses Shinsui or Hanran from the grandparent or
 * great-grandparent name. GetWScaleType then uses that choice to decide which ancestor names it
 * checks and which scale patterns it accepts. ValidateParentFolderStructure does the same kind of
 * check independently and returns an error message instead of a type. Every method reads only
 * FolderPath and the folder name patterns in Constant.
 */
using System;
using System.IO;

using SinsuiCore.Common;
using SinsuiCore.ProgressUtil;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Tile.Entity;
using SinsuiCore.Tile;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// TSUNAMI_最大値重合説明CSV、各最大値重合CSVファイル、CHECKファイルに関する処理機能
    /// </summary>
    public class CsvMaxAllTsunamiManager : CsvMaxAllManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">操作対象フォルダのフルパス</param>
        public CsvMaxAllTsunamiManager(string folderPath)
            : base(folderPath)
        {
        }

        /// <summary>
        /// 保存フォルダ種別情報を返す
        /// </summary>
        /// <returns>保存フォルダ種別情報</returns>
        protected override DataFolderType GetDataFolderType()
        {
            // Only levels 2 and 3 are tested, so the parent folder is never taken as the data
            // folder. For FolderPath A\B\C\D, level 1 gives C and is skipped, level 2 tests B and
            // level 3 tests A.
            int minLevel = 2;       // 除外する階層数
            int maxLevel = 3;

            // Each pass appends one more "..", so after pass n the path points n levels above
            // FolderPath.
            string targetFolderPath = FolderPath;
            for (int folderLevel = 1; folderLevel <= maxLevel; folderLevel++)
            {
                targetFolderPath = Path.Combine(targetFolderPath, "..");
                if (folderLevel >= minLevel)
                {
                    // GetFullPath collapses the ".." segments so that GetFileName returns the real
                    // ancestor name rather than "..".
                    string folderName = Path.GetFileName(Path.GetFullPath(targetFolderPath));
                    // At each level the Shinsui pattern is tried before the tsunami pattern, and
                    // the nearer ancestor is tested first, so the first match found wins. A
                    // tsunami code folder is reported as Hanran.
                    if (Constant.ShinsuiCodeFolder.IsMatch(folderName))
                    {
                        return DataFolderType.Shinsui;
                    }
                    else if (Constant.TsunamiCodeFolder.IsMatch(folderName))
                    {
                        return DataFolderType.Hanran;
                    }
                }
            }

            // Also reached when FolderPath has fewer than three ancestors that match, for example
            // near the root of a drive.
            return DataFolderType.Unknown;
        }

        /// <summary>
        /// 確率規模種別情報を返す
        /// </summary>
        /// <param name="dataFolderType">保存フォルダ種別情報</param>
        /// <returns>確率規模種別情報</returns>
        protected override WScaleType GetWScaleType(DataFolderType dataFolderType)
        {
            // The Shinsui layout allows the scale folder to be either the parent or the
            // grandparent, which matches the two depths GetDataFolderType accepts for the data
            // folder.
            if (dataFolderType == DataFolderType.Shinsui)
            {
                int minLevel = 1;       // 除外する階層数
                int maxLevel = 2;

                // Here minLevel is 1, so both the parent (level 1) and the grandparent (level 2)
                // are tested, and L2 is tried before L1 at each level.
                string targetFolderPath = FolderPath;
                for (int folderLevel = 1; folderLevel <= maxLevel; folderLevel++)
                {
                    targetFolderPath = Path.Combine(targetFolderPath, "..");
                    if (folderLevel >= minLevel)
                    {
                        string folderName = Path.GetFileName(Path.GetFullPath(targetFolderPath));
                        if (Constant.WScaleL2Folder.IsMatch(folderName))
                        {
                            return WScaleType.L2;
                        }
                        else if (Constant.WScaleL1Folder.IsMatch(folderName))
                        {
                            return WScaleType.L1;
                        }
                    }
                }
            }
            else if (dataFolderType == DataFolderType.Hanran)
            {
                // For Hanran only the direct parent can be the scale folder, and Any is tried
                // before Free.
                string folderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..")));
                if (Constant.WScaleAnyFolder.IsMatch(folderName))
                {
                    return WScaleType.Any;
                }
                else if (Constant.WScaleFreeFolder.IsMatch(folderName))
                {
                    return WScaleType.Free;
                }
            }

            // Returned when the data folder type is Unknown, or when no ancestor name matches the
            // scale patterns for the given type.
            return WScaleType.Unknown;
        }


        /// <summary>
        /// データ保存フォルダ名のサンプルを返す
        /// </summary>
        /// <returns>データ保存フォルダ名のサンプル</returns>
        protected override string GetDataTypeFolderNameSample()
        {
            // Each '0' in the sample names becomes 'x', so digit positions appear as placeholders
            // in the message built from this text.
            return string.Format("{0}, {1}", Constant.ShinsuiCodeFolder.GetFolderNameSample().Replace('0', 'x'),
                Constant.TsunamiCodeFolder.GetFolderNameSample().Replace('0', 'x'));
        }

        /// <summary>
        /// 最大値重合判定対象フォルダの上位フォルダが正しい構成かを判定する
        /// </summary>
        /// <returns>nullの場合は、正しい構成の時。nullではない場合は、フォルダ構成が正しくない時のエラーメッセージ</returns>
        public override string ValidateParentFolderStructure()
        {
            // These are the parent, grandparent and great-grandparent names. They cover the same
            // three levels that GetDataFolderType and GetWScaleType inspect.
            string folderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..")));
            string codeFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..")));
            string scaleFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..", "..")));

            // A Shinsui code folder as grandparent means the layout code\scale\target, so the
            // parent must be an L2 or L1 folder. This case is tested before the deeper one below.
            if (Constant.ShinsuiCodeFolder.IsMatch(codeFolderName))
            {
                if (!Constant.WScaleL2Folder.IsMatch(folderName) &&
                    !Constant.WScaleL1Folder.IsMatch(folderName))
                {
                    return string.Format("上位の確率規模フォルダ({0}|{1})が見つかりません。フォルダ構成を確認してください。", Constant.WScaleL2Folder.Name, Constant.WScaleL1Folder.Name);
                }
                return null;
            }
            else if (Constant.ShinsuiCodeFolder.IsMatch(scaleFolderName))
            {
                // With the Shinsui code folder one level higher, the layout is
                // code\scale\official\target. The grandparent must be a scale folder and the
                // parent must be the official data folder.
                if (!Constant.WScaleL2Folder.IsMatch(codeFolderName) &&
                    !Constant.WScaleL1Folder.IsMatch(codeFolderName))
                {
                    return string.Format("上位の確率規模フォルダ({0}|{1})が見つかりません。フォルダ構成を確認してください。", Constant.WScaleL2Folder.Name, Constant.WScaleL1Folder.Name);
                }
                else if (Constant.OfficialFolder.IsMatch(folderName))
                {
                    return null;
                }
                else
                {
                    return string.Format("上位の公表データフォルダ({0})が見つかりません。フォルダ構成を確認してください。", Constant.OfficialFolder.Name);
                }
            }

            else if (Constant.TsunamiCodeFolder.IsMatch(codeFolderName))
            {
                // A tsunami code folder as grandparent accepts only the code\scale\target layout,
                // with an Any or Free scale folder as parent.
                if (!Constant.WScaleAnyFolder.IsMatch(folderName) &&
                    !Constant.WScaleFreeFolder.IsMatch(folderName))
                {
                    return string.Format("上位の確率規模、実績、その他計画フォルダ({0}|半角英数12文字以内)が見つかりません。フォルダ構成を確認してください。",
                        Constant.WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x'));
                }
                return null;
            }

            // Reached when neither ancestor position holds a Shinsui or tsunami code folder.
            return string.Format("上位のデータ保存フォルダ({0}|{1})が見つかりません。フォルダ構成を確認してください。",
                        Constant.ShinsuiCodeFolder.GetFolderNameSample().Replace('0', 'x'), Constant.TsunamiCodeFolder.GetFolderNameSample().Replace('0', 'x'));
        }
    }
}
