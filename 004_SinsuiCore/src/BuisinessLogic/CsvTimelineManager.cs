/*
 * Shared base for managing time series CSV folders. It checks that the case files in the folder
 * match the case list in METADATA.CSV one level up, and it checks each file's format. The file
 * name pattern, case number length and concrete metadata and time series file classes all come
 * from virtual members that subclasses override. ValidateFolderStructure and CheckFormat both call
 * these members, so they only work with a subclass that supplies them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using SinsuiCore.Common;
using SinsuiCore.ProgressUtil;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// TIMELINE_*.CSV、各時系列CSVファイル、CHECKファイルに関する処理機能
    /// </summary>
    public class CsvTimelineManager : CsvDataManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">操作対象フォルダのフルパス</param>
        public CsvTimelineManager(string folderPath)
            : base(folderPath)
        {
        }

        /// <summary>
        /// 時系列CSVファイル名書式を返す
        /// </summary>
        protected virtual string FileNameFormat
        {
            // The base returns an empty pattern; subclasses return their own file name format.
            get { return string.Empty; }
        }

        /// <summary>
        /// ケースNoの長さを返す
        /// </summary>
        protected virtual int CaseNoLength
        {
            // Number of leading characters of a file name that form its case number. It is 0 in
            // the base and overridden in subclasses.
            get { return 0; }
        }

        #region CsvFileManager クラスメソッド実装

        /// <summary>
        /// Checks the ancestor names only when the folder was selected directly. Then METADATA.CSV
        /// must exist in the parent folder, at least one file must match FileNameFormat, and every
        /// file's case number must appear in the metadata. Stops at the first failure.
        /// </summary>
        public override FolderStructureResult ValidateFolderStructure(bool isSelectFolder)
        {
            try
            {
                List<string> checkedFiles = new List<string>();

                // フォルダ選択時のみ上位フォルダをチェック
                if (isSelectFolder)
                {
                    string parentMessage = ValidateParentFolderStructure();
                    if (parentMessage != null)
                    {
                        return new FolderStructureResult() { ErrorMessage = parentMessage };
                    }
                }

                // METADATA.CSVチェック
                string metaCsvFilePath = GetMetadataCsvFilePath();
                // The metadata file is checked before any case file is listed.
                if (!File.Exists(metaCsvFilePath))
                {
                    return new FolderStructureResult() { ErrorMessage = string.Format("メタデータファイルが存在しません。[{0}]", metaCsvFilePath) };
                }

                // 時系列CSVファイル名書式判定
                var metaFiles = CreateMetadataFileInstance(metaCsvFilePath).LoadFolders();
                // The folder names loaded from metadata are compared with the first CaseNoLength
                // characters of each file name below.
                int caseNoLen = CaseNoLength;

                // 対象となる時系列CSVファイル一覧
                List<string> csvFiles = GetTargetFilePaths(FolderPath, FileNameFormat);
                // An empty folder is an error here, unlike CheckFormat, which just reports no
                // files.
                if (csvFiles.Count == 0)
                {
                    return new FolderStructureResult() { ErrorMessage = string.Format("配下に対象ファイルが1つも存在しません。[{0}]", FolderPath) };
                }
                foreach (var csvFile in csvFiles)
                {
                    // If CaseNoLength is 5, a file named ABCDE_1.CSV gives the case name ABCDE,
                    // which must be one of the names loaded from METADATA.CSV.
                    string caseName = Path.GetFileName(csvFile).Substring(0, caseNoLen);
                    if (!metaFiles.Contains(caseName))
                    {
                        return new FolderStructureResult() { ErrorMessage = string.Format("{0}のフォルダ説明とケースNoが一致しません。[{1}]", "METADATA.CSV", csvFile) };
                    }
                    checkedFiles.Add(GetRelativeFilePath(csvFile));
                }

                // Files holds the relative path of every matching file, in the order
                // GetTargetFilePaths returned them.
                return new FolderStructureResult() { Result = ResultCode.OK, Files = checkedFiles };
            }
            catch (SinsuiToolException ex)
            {
                return new FolderStructureResult() { ErrorMessage = ex.ErrorMessage };
            }
        }

        /// <summary>
        /// Checks the format of every file that matches FileNameFormat, skipping files already
        /// recorded as OK. Unlike the risk map pass, skipped files here get only an OK entry and no
        /// mesh data is loaded.
        /// </summary>
        public override FormatCheckResult CheckFormat()
        {
            FormatCheckResult formatCheckResult = new FormatCheckResult();
            try
            {
                // エラーログの消去
                ClearFormatCheckErrorLog();

                // フォルダの書式検査の開始を通知
                NotifyProgress(FolderPath, 0);

                // 各時系列CSVファイルの書式検査
                BinToolCheckedInfoFile checkedInfo = new BinToolCheckedInfoFile(FolderPath);
                // Lists the same files, using the same pattern, as ValidateFolderStructure.
                List<string> csvFiles = GetTargetFilePaths(FolderPath, FileNameFormat);
                int fileCount = csvFiles.Count();
                int i = 0;
                foreach (var csvFile in csvFiles)
                {
                    ConfirmCancel();
                    // The post-increment reports 0 for the first file. With 4 files the integer
                    // results are 0, 25, 50 and 75, then 100 after the loop.
                    NotifyProgress(csvFile, 100 * i++ / fileCount);

                    // Files recorded as passing under index 0 skip the full check.
                    if (!checkedInfo.IsLastCheckOK(csvFile, 0))
                    {
                        // 書式検査の実施
                        var timelineCsvFile = CreateTimelineFileInstance(csvFile);
                        var timelineCsvFileResults = timelineCsvFile.CheckFormat();
                        if (IsOK(timelineCsvFileResults))
                        {
                            formatCheckResult.AddInfos(timelineCsvFileResults, timelineCsvFile.FormatCheckErrorCount);
                            checkedInfo.AddCheckOK(csvFile, 0);
                        }
                        else
                        {
                            WriteFormatCheckErrorLog(timelineCsvFileResults, timelineCsvFile.FormatCheckErrorCount, csvFile);
                            formatCheckResult.AddInfos(GetLimitFormatCheckErrors(timelineCsvFileResults, timelineCsvFile.FormatCheckErrorCount, csvFile), timelineCsvFile.FormatCheckErrorCount);
                        }
                    }
                    else
                    {
                        // A skipped file is still reported as OK so the result lists every file.
                        formatCheckResult.AddInfo(new FormatCheckResultInfo(ResultCode.OK, "正常", csvFile));
                    }
                }

                // 書式検査の終了を通知
                NotifyProgress(null, 100);

                // Saves the records only if the loop was not cancelled.
                checkedInfo.Write();
            }
            catch (OperationCanceledException)
            {
            }
            return formatCheckResult;
        }
        #endregion CsvFileManager クラスメソッド実装

        /// <summary>
        /// METADATA.CSVのフルパスを返す
        /// </summary>
        /// <returns>METADATA.CSVのフルパス</returns>
        protected string GetMetadataCsvFilePath()
        {
            // METADATA.CSV sits in the parent of the managed folder, not inside it.
            return Path.GetFullPath(Path.Combine(FolderPath, "..", "METADATA.CSV"));
        }

        /// <summary>
        /// METADATA.CSV処理クラスを生成する
        /// </summary>
        /// <param name="filePath">対象のファイルパス</param>
        /// <returns>METADATA.CSV処理クラス</returns>
        protected virtual CsvMetadataFile CreateMetadataFileInstance(string filePath)
        {
            // The base returns null; subclasses return their own metadata reader, which
            // ValidateFolderStructure needs.
            return null;
        }

        /// <summary>
        /// 時系列CSVファイルの処理クラスを生成する
        /// </summary>
        /// <param name="filePath">対象のファイルパス</param>
        /// <returns>時系列CSVファイルの処理クラス</returns>
        protected virtual CsvTimelineFile CreateTimelineFileInstance(string filePath)
        {
            // The base returns null; subclasses return their own time series file checker, which
            // CheckFormat needs.
            return null;
        }
    }
}
