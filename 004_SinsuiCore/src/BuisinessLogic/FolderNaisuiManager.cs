/*
 * Represents an inland-flooding data folder in the manager tree. It accepts a folder whose name
 * matches the inland pattern unless the same path also qualifies as an external-flooding scale
 * folder. It builds one child manager for each immediate subfolder that the office-code factory
 * recognises. The simple tile, contour and tile getters return null when their disabled flag is
 * set, so later output steps produce nothing of that kind. Child managers share this manager's
 * cancellation source, so cancelling the parent reaches every child.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Common.GlobalValue;
using Hnx8.ReadJEnc;
using static SinsuiCore.Common.Constant;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// フォルダのデータを管理するクラス（内水）
    /// </summary>
    public class FolderNaisuiManager : FolderDataManager
    {
        /// <summary>
        /// <see cref="FolderNaisuiManager" /> クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderNaisuiManager(string folderPath)
            : base(folderPath)
        {
        }

        /// <summary>
        /// 対象のフォルダかどうかを判定します。
        /// </summary>
        /// <returns>対象のフォルダの場合は true</returns>
        public override bool IsTargetFolder()
        {
            if (Constant.NaisuiFolder.IsMatch(FolderName))
            {
                // 外水の場合は除く
                var wscManager = DataManagerFactory.FolderWScaleManagerFactory(this.FolderPath);
                // A folder matching both patterns is left to the scale manager; when the factory
                // gives no scale manager, a name match alone is enough.
                return wscManager == null ? true : !wscManager.IsTargetFolder();
            }
            return false;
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
                CsvType.MaxAllTime
            };
        }

        /// <summary>
        /// 等値線作成対象のCSV種別を返します。
        /// </summary>
        /// <returns></returns>
        public override CsvType[] GetContourCsvTypes()
        {
            if (this.IsDisabledContour)
                return null;

            return new CsvType[]
            {
                CsvType.MaxAll,
                CsvType.MaxAllTime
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
                CsvType.CaseTime
            };
        }

        /// <summary>
        /// タイル作成対象のCSV種別を返します。
        /// </summary>
        /// <returns></returns>
        public override CsvType[] GetTileCsvTypes()
        {
            if (this.IsDisabledTile)
                return null;

            return new CsvType[]
            {
                CsvType.MaxAll,
                CsvType.MaxAllTime
            };
        }

        /// <summary>
        /// 子とするマネージャのリストを作成して返します。
        /// </summary>
        /// <returns></returns>
        protected override List<DataManager> CreateSubManagers()
        {
            var subManagers = new List<DataManager>();

            // Only direct children are listed; deeper levels are handled by the child managers
            // themselves.
            var folders = System.IO.Directory.GetDirectories(this.FolderPath, "*", System.IO.SearchOption.TopDirectoryOnly);
            if (folders != null)
            {
                // Sorting with the default string comparison gives a repeatable child order, so
                // processing and progress follow folder names rather than enumeration order.
                Array.Sort(folders);
                foreach (var f in folders)
                {
                    var manager = DataManagerFactory.FolderOfficeCodeManagerFactory(f);
                    // Subfolders the factory rejects, or that fail the office-code name test, are
                    // skipped silently.
                    if (manager != null && manager.IsTargetFolder())
                        subManagers.Add(manager);
                }
            }

            // The source is assigned after filtering, so it reaches every child that was kept.
            subManagers.ForEach(m => m.CancelSource = this.CancelSource);

            return subManagers;
        }

        /// <summary>
        /// 配下に対象フォルダが存在しない場合のエラーメッセージ用に、サブフォルダのサンプルを返します。
        /// </summary>
        /// <returns></returns>
        protected override string GetSubFolderSample()
        {
            // Appended to the error raised when no target folder exists underneath, pointing the
            // user at the organisation folders.
            return "組織フォルダが正しいか確認してください。";
        }
    }
}
