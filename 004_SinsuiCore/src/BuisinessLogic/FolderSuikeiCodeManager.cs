/*
 * Manages a folder whose name matches Constant.SuikeiCodeFolder. It reports which CSV types feed
 * the simple tile, contour, distribution map and tile outputs, and it builds child managers for
 * its subfolders. Each immediate subdirectory is passed to
 * DataManagerFactory.FolderOfficeCodeManagerFactory. A child is kept only if it accepts its own
 * folder name, and every kept child shares this manager's CancelSource. When an output's disabled
 * flag is set, the matching method returns null rather than an empty array, which marks that
 * output as not generated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SinsuiCore.BuisinessLogic.Farm;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Loader;
using SinsuiCore.BuisinessLogic.Otameshi;
using SinsuiCore.BuisinessLogic.Resource;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Common.DataModel;
using SinsuiCore.Common.GlobalValue;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 推計点コードフォルダ管理クラス
    /// </summary>
    public class FolderSuikeiCodeManager : FolderDataManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderSuikeiCodeManager(string folderPath) : base(folderPath)
        {
        }

        /// <summary>
        /// フォルダ名を判定します
        /// </summary>
        /// <returns>判定結果</returns>
        public override bool IsTargetFolder()
        {
            // Only the folder name is checked against the pattern; the folder's contents are not
            // inspected.
            return Constant.SuikeiCodeFolder.IsMatch(this.FolderName);
        }

        /// <summary>
        /// 簡易タイル用csv種類を返します
        /// </summary>
        /// <returns>簡易タイル用csv種類</returns>
        public override CsvType[] GetSimpleTileCsvTypes()
        {
            if(this.IsDisabledSimpleTile == true)
            {
                // 生成対象外
                return null;
            }

            // Riskmap is listed for simple tiles, but the contour and tile lists below do not
            // include it.
            return new CsvType[] { CsvType.MaxAll, CsvType.MaxAllTime, CsvType.Riskmap };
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
            // This method has no disabled-flag check, so it returns these five types on every
            // call.
            return new CsvType[] { CsvType.MaxAll, CsvType.MaxAllTime, CsvType.CaseDepth, CsvType.CaseTime, CsvType.Riskmap };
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

            // Only direct children are listed, so deeper directories never become sub-managers.
            var patterns = Directory.GetDirectories(this.FolderPath, "*", SearchOption.TopDirectoryOnly);
            if (patterns != null)
            {
                // Sorting the paths as strings puts the children in path order, because the list
                // is not sorted again after filtering.
                Array.Sort(patterns);
                foreach (var item in patterns)
                {
                    var subManager = DataManagerFactory.FolderOfficeCodeManagerFactory(item);
                    // Children are filtered only on their own folder name; unlike the code-folder
                    // managers, no ValidateParentFolderStructure check is made here.
                    if (subManager != null && subManager.IsTargetFolder() == true)
                    {
                        subManagers.Add(subManager);
                    }
                }
            }

            // The cancellation source is set after filtering, so only the children that were kept
            // receive it.
            subManagers.ForEach(m => m.CancelSource = CancelSource);

            return subManagers;
        }

        /// <summary>
        /// サブフォルダのサンプルを取得します
        /// </summary>
        /// <returns>サブフォルダのサンプル</returns>
        protected override string GetSubFolderSample()
        {
            // This hint is placed into error messages such as the empty-subfolder message that
            // callers build with GetSubFolderSample.
            return "組織フォルダが正しいか確認してください。";
        }
    }
}
