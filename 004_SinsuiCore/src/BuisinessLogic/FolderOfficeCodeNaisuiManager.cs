/*
 * Inland-side organisation folder manager. It accepts an organisation-code folder unless the same
 * path also qualifies as an external-flooding scale folder. It reads its children from the folder
 * index through the inland index reader, and maps each listed name to a ShinsuiCode child or,
 * failing that, a NaisuiCode child. All CSV-type getters are inherited from the base office-code
 * manager.
 */
using System.Collections.Generic;
using System.IO;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Common.GlobalValue;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 組織フォルダを管理するクラス（内水）
    /// </summary>
    public class FolderOfficeCodeNaisuiManager : FolderOfficeCodeManager
    {
        /// <summary>
        /// <see cref="FolderOfficeCodeNaisuiManager" /> クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderOfficeCodeNaisuiManager(string folderPath)
            : base(folderPath)
        {
        }

        /// <summary>
        /// 対象のフォルダかどうかを判定します。
        /// </summary>
        /// <returns>対象のフォルダの場合は true</returns>
        public override bool IsTargetFolder()
        {
            if (Constant.OfficeCodeFolder.IsMatch(FolderName))
            {
                // 外水の場合は除く
                var wscManager = DataManagerFactory.FolderWScaleManagerFactory(this.FolderPath);
                // When the factory gives no scale manager, the folder is kept as long as the name
                // matched.
                return wscManager == null ? true : !wscManager.IsTargetFolder();
            }
            return false;
        }


        /// <summary>
        /// 子とするマネージャのリストを作成して返します。
        /// </summary>
        /// <param name="folders"></param>
        /// <returns></returns>
        protected override List<DataManager> CreateSubManagers(List<string> folders)
        {
            var subManagers = new List<DataManager>();

            if (folders != null)
            {
                foreach (var folder in folders)
                {
                    var folderPath = Path.Combine(this.FolderPath, folder);
                    // ShinsuiCode is tried first, so a folder that both factories would accept
                    // becomes a ShinsuiCode child; names matching neither are dropped.
                    var manager = DataManagerFactory.FolderShinsuiCodeManagerFactory(folderPath);
                    if (manager != null && manager.IsTargetFolder())
                        subManagers.Add(manager);
                    else
                    {
                        var naisuiManager = DataManagerFactory.FolderNaisuiCodeManagerFactory(folderPath);
                        if (naisuiManager != null && naisuiManager.IsTargetFolder())
                            subManagers.Add(naisuiManager);
                    }
                }
            }

            subManagers.ForEach(m => m.CancelSource = this.CancelSource);

            return subManagers;
        }

        protected override CsvFolderIndexFile CreateFolderIndexFileInstance(string filePath)
        {
            // Determines the index format the base class reads from FolderIndex.CSV for inland
            // folders.
            return new CsvFolderIndexNaisuiFile(filePath);
        }
    }
}
