/*
 * Base manager for an organisation folder whose children are listed in a FolderIndex.CSV file
 * rather than discovered on disk. Validation and format checking both read that index and ask the
 * subclass hook to turn the names into child managers. They then delegate to each child in list
 * order; validation stops at the first error, while format checking collects every result. Format
 * checking also records whether any child takes part in simple tile, contour or tile output, and
 * those flags decide whether the CSV-type getters return null. The per-output child lists are
 * rebuilt from the index on each call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Common.GlobalValue;
using static SinsuiCore.Common.Constant;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 組織フォルダを管理するクラス
    /// </summary>
    public class FolderOfficeCodeManager : FolderDataManager
    {
        /// <summary>
        /// <see cref="FolderOfficeCodeManager" /> クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderOfficeCodeManager(string folderPath) : base(folderPath)
        {
        }

        /// <summary>
        /// 対象のフォルダかどうかを判定します。
        /// </summary>
        /// <returns>対象のフォルダの場合は true</returns>
        public override bool IsTargetFolder()
        {
            return Constant.OfficeCodeFolder.IsMatch(this.FolderName);
        }

        /// <summary>
        /// フォルダ構造を検証します。
        /// </summary>
        /// <param name="isSelectFolder">フォルダ選択ダイアログの対象フォルダかどうか</param>
        public override FolderStructureResult ValidateFolderStructure(bool isSelectFolder)
        {
            try
            {
                var files = new List<string>();

                // The parent-hierarchy check runs only for the folder the user picked; children
                // are validated with false, so ancestors are checked once.
                if (isSelectFolder)
                {
                    var parentFolderStructure = this.ValidateParentFolderStructure();
                    if (parentFolderStructure != null)
                        return new FolderStructureResult { ErrorMessage = parentFolderStructure };
                }

                var path = this.GetFolderIndexCsvFilePath();
                if (!File.Exists(path))
                    return new FolderStructureResult { ErrorMessage = $"全体管理用インデックスファイルが存在しません。[{path}]" };
                // The index file is recorded first, through the relative-path helper, ahead of any
                // child files.
                files.Add(this.GetRelativeFilePath(path));

                var subFolders = this.CreateFolderIndexFileInstance(path).LoadFolders();
                // An index with no folder names fails here, before any child lookup.
                if (subFolders.Count == 0)
                    return new FolderStructureResult { ErrorMessage = $"フォルダ名が定義されていません。[{path}]" };

                // Names that no child factory accepts are dropped, so an index naming only
                // unrecognised folders fails with the "no target folder" message plus the subclass
                // hint.
                var subManagers = this.CreateSubManagers(subFolders);
                if (subManagers.Count == 0)
                    return new FolderStructureResult { ErrorMessage = $"配下に対象フォルダが存在しません。{this.GetSubFolderSample()}[{this.FolderPath}]" };

                foreach (var manager in subManagers)
                {
                    // An index entry naming a folder that is absent on disk is an error, checked
                    // before the child validates itself.
                    if (!Directory.Exists(manager.FolderPath))
                        return new FolderStructureResult { ErrorMessage = $"フォルダが存在しません。[{manager.FolderPath}]" };

                    var result = manager.ValidateFolderStructure(false);
                    if (result.Result != ResultCode.OK)
                        return new FolderStructureResult { ErrorMessage = result.ErrorMessage };

                    // Child file paths are prefixed with the child's folder name, so child "A"
                    // reporting "x.csv" contributes "A" joined with "x.csv".
                    if (result.Files != null)
                        files.AddRange(result.Files.Select(f => Path.Combine(Path.GetFileName(manager.FolderPath), f)).ToList());
                }
                return new FolderStructureResult { Result = ResultCode.OK, Files = files };
            }
            catch (SinsuiToolException ex)
            {
                // Only SinsuiToolException is turned into an error result; any other exception
                // propagates to the caller.
                return new FolderStructureResult { ErrorMessage = ex.ErrorMessage };
            }
        }


        /// <summary>
        /// フォルダ名形式およびデータ形式の検査を行います。
        /// </summary>
        public override FormatCheckResult CheckFormat()
        {
            var result = new FormatCheckResult();

            var indexFile = this.CreateFolderIndexFileInstance(this.GetFolderIndexCsvFilePath());
            var idxResults = indexFile.CheckFormat();
            result.AddInfos(idxResults, indexFile.FormatCheckErrorCount);
            // When the index check reports a problem, children are not examined and only the index
            // results are returned.
            if (!this.IsOK(result.Infos))
                return result;

            // Folder names come from the parsed index entries here, while validation uses
            // LoadFolders; both feed the same subclass hook.
            var folders = indexFile.Entities.Select(idx => idx.FolderName).ToList();
            var subManagers = this.CreateSubManagers(folders);

            var progValue = 0.0;
            try
            {
                subManagers.ForEach(m => m.RaiseProgress += this.ProgressHandler);

                // Each child gets an equal share of the 0–100 progress range: with 4 children diff
                // is 25 and the children start at 0, 25, 50 and 75. With no children the loop
                // never runs.
                double diff = 100d / subManagers.Count;
                foreach (var manager in subManagers)
                {
                    // Cancellation is checked before each child starts.
                    this.ConfirmCancel();

                    this.SetProgInfo(manager.FolderPath, progValue, diff);
                    progValue += diff;

                    // A missing child folder is recorded as NG and the loop continues, unlike
                    // validation, which stops at the first error.
                    if (!Directory.Exists(manager.FolderPath))
                        result.AddInfo(new FormatCheckResultInfo(ResultCode.NG, $"フォルダが存在しません。[{manager.FolderPath}]"));
                    else
                        result.AddResult(manager.CheckFormat());
                }

                if (this.IsAddFolderResult)
                {
                    result.AddFolder(this.FolderPath, result.Infos);
                }

                // These flags are updated only when the loop finishes; if cancellation raises
                // OperationCanceledException, they keep their previous values.
                this.IsDisabledSimpleTile = !subManagers.Exists(m => m.IsSimpleTileTarget());
                this.IsDisabledContour = !subManagers.Exists(m => m.IsContourTarget());
                this.IsDisabledTile = !subManagers.Exists(m => m.IsTileTarget());

            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // Progress handlers are detached in every case, including cancellation, so
                // children stop forwarding progress to this manager.
                subManagers.ForEach(m => m.RaiseProgress -= this.ProgressHandler);
            }
            // After a cancellation, this result holds only the children checked so far.
            return result;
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
                CsvType.MaxAllTime,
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
                CsvType.MaxAllTime,
            };
        }

        /// <summary>
        /// 子とするマネージャのリストを作成して返します。
        /// </summary>
        /// <param name="folders"></param>
        /// <returns></returns>
        protected virtual List<DataManager> CreateSubManagers(List<string> folders)
        {
            // The base hook yields no children; the flood and inland subclasses override it to map
            // index names to managers.
            return new List<DataManager>();
        }

        protected override List<DataManager> CreateSubSimpleTileManagers()
        {
            // Each of these list builders re-reads the index file on every call and keeps only
            // children whose own target test passes; the batch list takes children targeted for
            // shape or tile output.
            var folders = this.CreateFolderIndexFileInstance(this.GetFolderIndexCsvFilePath()).LoadFolders();
            return this.CreateSubManagers(folders).Where(m => m.IsSimpleTileTarget()).ToList();
        }

        protected override List<DataManager> CreateSubContourManagers()
        {
            var folders = this.CreateFolderIndexFileInstance(this.GetFolderIndexCsvFilePath()).LoadFolders();
            return this.CreateSubManagers(folders).Where(m => m.IsContourTarget()).ToList();
        }

        protected override List<DataManager> CreateSubShapeManagers()
        {
            var folders = this.CreateFolderIndexFileInstance(this.GetFolderIndexCsvFilePath()).LoadFolders();
            return this.CreateSubManagers(folders).Where(m => m.IsShapeTarget()).ToList();
        }

        protected override List<DataManager> CreateSubTileManagers()
        {
            var folders = this.CreateFolderIndexFileInstance(this.GetFolderIndexCsvFilePath()).LoadFolders();
            return this.CreateSubManagers(folders).Where(m => m.IsTileTarget()).ToList();
        }

        protected override List<DataManager> CreateSubBatchManagers()
        {
            var folders = this.CreateFolderIndexFileInstance(this.GetFolderIndexCsvFilePath()).LoadFolders();
            return this.CreateSubManagers(folders).Where(m => m.IsShapeTarget() || m.IsTileTarget()).ToList();
        }

        private string GetFolderIndexCsvFilePath()
        {
            // The index file name is fixed and sits directly in the organisation folder.
            return Path.Combine(this.FolderPath, "FolderIndex.CSV");
        }

        protected virtual CsvFolderIndexFile CreateFolderIndexFileInstance(string filePath)
        {
            // Subclasses return the concrete index reader; this base version returns null.
            return null;
        }
    }
}
