/*
 * Flood-side organisation folder manager. Its children come from the folder names listed in the
 * folder index CSV, which is read through the flood-specific index reader. Each name is tried
 * against three child kinds in a fixed order. Compared with the base office-code manager, it adds
 * risk-map output to simple tiles and shapes, while contour and tile types are inherited.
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
    /// 組織フォルダを管理するクラス（洪水）
    /// </summary>
    public class FolderOfficeCodeKouzuiManager : FolderOfficeCodeManager
    {
        /// <summary>
        /// <see cref="FolderOfficeCodeKouzuiManager" /> クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderOfficeCodeKouzuiManager(string folderPath)
            : base(folderPath)
        {
        }

        /// <summary>
        /// シンプルタイル作成対象のCSV種別を返します。
        /// </summary>
        /// <returns></returns>
        public override CsvType[] GetSimpleTileCsvTypes()
        {
            if (this.IsDisabledSimpleTile)
                return null;

            return new CsvType[]
            {
                CsvType.MaxAll,
                CsvType.MaxAllTime,
                CsvType.Riskmap
            };
        }

        /// <summary>
        /// シェープ作成対象のCSV種別を返します。
        /// </summary>
        public override CsvType[] GetShapeCsvTypes()
        {
            return new CsvType[]
            {
                CsvType.MaxAll,
                CsvType.MaxAllTime,
                CsvType.CaseDepth,
                CsvType.CaseTime,
                CsvType.Riskmap
            };
        }

        /// <summary>
        /// 子とするマネージャのリストを作成して返します。
        /// </summary>
        /// <param name="folders"></param>
        /// <returns></returns>
        protected override List<DataManager> CreateSubManagers(List<string> folders)
        {
            var subManagers = new List<DataManager>();

            // A null list yields an empty result, which the base validation reports as having no
            // target folders under this one.
            if (folders != null)
            {
                foreach (var folder in folders)
                {
                    // Index entries are names relative to this folder, so an entry "A" becomes
                    // FolderPath joined with "A".
                    var folderPath = Path.Combine(this.FolderPath, folder);
                    // Precedence is ShinsuiCode, then RiskmapCode, then HanranCode. The first
                    // manager that accepts the folder wins, and a folder that none accepts is
                    // dropped without error.
                    var manager = DataManagerFactory.FolderShinsuiCodeManagerFactory(folderPath);
                    if (manager != null && manager.IsTargetFolder())
                        subManagers.Add(manager);
                    else
                    {
                        var riskmapManager = DataManagerFactory.FolderRiskmapCodeManagerFactory(folderPath);
                        if (riskmapManager != null && riskmapManager.IsTargetFolder())
                            subManagers.Add(riskmapManager);
                        else
                        {
                            var hanranManager = DataManagerFactory.FolderHanranCodeManagerFactory(folderPath);
                            if (hanranManager != null && hanranManager.IsTargetFolder())
                                subManagers.Add(hanranManager);
                        }
                    }
                }
            }

            subManagers.ForEach(m => m.CancelSource = this.CancelSource);

            return subManagers;
        }

        protected override CsvFolderIndexFile CreateFolderIndexFileInstance(string filePath)
        {
            // The base class reads FolderIndex.CSV through the reader returned here, so this
            // choice fixes the index format used for flood folders.
            return new CsvFolderIndexKouzuiFile(filePath);
        }
    }
}
