/*
 * Checks a folder of WAVEMAX CSV files against METADATA.CSV in its parent folder, and checks the
 * contents of each file. Subclasses supply the file name format, the case-number length and the
 * factories for metadata and file objects. ValidateFolderStructure can check the ancestors first,
 * then requires the metadata file, at least one matching file, and each file's leading case number
 * in the metadata folder list. CheckFormat walks the same files, skips those recorded as OK in the
 * bin-tool checked-info file, and writes that record back at the end.
 */
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Constant = SinsuiCore.Common.Constant;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// WAVEMAXデータ管理クラスのスーパークラスです。
    /// </summary>
    public class CsvWaveMaxManager : CsvDataManager
    {
        /// <summary>
        /// CsvWaveMaxManagerクラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="folderPath">データ保存フォルダのパス</param>
        public CsvWaveMaxManager(string folderPath) : base(folderPath) { }

        /// <summary>
        /// ファイルの命名規約
        /// </summary>
        protected virtual string FileNameFormat => string.Empty;

        /// <summary>
        /// データ保存フォルダ名に含まれるケースNOの桁数
        /// </summary>
        protected virtual int CaseNoLength => 0;

        #region 継承クラスで実装

        /// <summary>
        /// データ保存フォルダの配下の整合性を検証します。
        /// </summary>
        /// <param name="isSelectFolder">フォルダが選択されたかどうか</param>
        /// <returns>検証結果</returns>
        public override FolderStructureResult ValidateFolderStructure(bool isSelectFolder)
        {
            // Only SinsuiToolException is turned into an error result; any other exception leaves
            // the method.
            try
            {
                List<string> files = new List<string>();

                // 1．親階層のフォルダ名の検証
                if (isSelectFolder)
                {
                    // A non-null string is the message for the user and ends validation at once.
                    string result = ValidateParentFolderStructure();
                    if (result != null)
                    {
                        return new FolderStructureResult { ErrorMessage = result };
                    }
                }

                // 2．メタデータファイルの存在チェック
                string metadataFilePath = GetMetadataCsvFilePath();
                // The metadata file is looked for one level up, beside this folder.
                if (!File.Exists(metadataFilePath))
                {
                    return new FolderStructureResult
                    { ErrorMessage = string.Format("メタデータファイルが存在しません。[{0}]", metadataFilePath) };
                }

                // 3．配下のフォルダ名の検証
                List<string> folders = CreateMetadataFileInstance(metadataFilePath).LoadFolders();
                // A file's case number is the first CaseNoLength characters of its name: with a
                // length of 5, ABCDE_1.csv gives ABCDE.
                int caseNoLength = CaseNoLength;
                var paths = GetTargetFilePaths(FolderPath, FileNameFormat);
                if (paths.Count == 0)
                {
                    return new FolderStructureResult
                    { ErrorMessage = string.Format("配下に対象ファイルが1つも存在しません。[{0}]", FolderPath) };
                }
                foreach (var path in paths)
                {
                    string caseNo = Path.GetFileName(path).Substring(0, caseNoLength);
                    if (!folders.Contains(caseNo))
                    {
                        // The first unmatched file stops the check, and later files are not
                        // examined.
                        return new FolderStructureResult { ErrorMessage = string.Format("{0}のフォルダ説明とケースNoが一致しません。[{1}]", "METADATA.CSV", path) };
                    }

                    // Paths are stored relative to this folder, and a parent FolderDataManager
                    // then prefixes them with this folder's name.
                    files.Add(GetRelativeFilePath(path));
                }

                return new FolderStructureResult { Result = ResultCode.OK, Files = files };
            }
            catch (SinsuiToolException ex)
            {
                return new FolderStructureResult { ErrorMessage = ex.ErrorMessage };
            }
        }

        /// <summary>
        /// ファイル中身の整合性を検証・修正します。
        /// </summary>
        /// <returns>検証結果</returns>
        public override FormatCheckResult CheckFormat()
        {
            var result = new FormatCheckResult();

            try
            {
                ClearFormatCheckErrorLog();

                NotifyProgress(FolderPath, 0);

                // Files recorded here as OK are skipped, and the record is saved only by Write
                // after the loop.
                BinToolCheckedInfoFile binCheckedFile = new BinToolCheckedInfoFile(FolderPath);
                var paths = GetTargetFilePaths(FolderPath, FileNameFormat);
                int fileCount = paths.Count;
                int fileProgressCount = 0;
                foreach (var path in paths)
                {
                    // A cancel exception jumps to the catch, which skips the remaining files and
                    // Write.
                    ConfirmCancel();
                    // Progress is an integer percentage: with 4 files it is 0, 25, 50 and 75, then
                    // 100 after the loop. An empty list never enters the loop, so no division by
                    // zero occurs.
                    NotifyProgress(path, 100 * fileProgressCount++ / fileCount);
                    if (!binCheckedFile.IsLastCheckOK(path, 0))
                    {
                        var file = CreateWavemaxFileInstance(path);
                        var results = file.CheckFormat();
                        // A passing file is recorded for later runs. A failing file is logged in
                        // full, while the result gets the list from GetLimitFormatCheckErrors.
                        if (IsOK(results))
                        {
                            result.AddInfos(results, file.FormatCheckErrorCount);
                            binCheckedFile.AddCheckOK(path, 0);
                        }
                        else
                        {
                            WriteFormatCheckErrorLog(results, file.FormatCheckErrorCount, path);
                            result.AddInfos(GetLimitFormatCheckErrors(results, file.FormatCheckErrorCount, path), file.FormatCheckErrorCount);
                        }
                    }
                    else
                    {
                        // A recorded file is not reopened and counts as one OK entry.
                        result.AddInfo(new FormatCheckResultInfo(ResultCode.OK, "正常", path));
                    }
                }

                NotifyProgress(null, 100);

                // WAVEMAXチェック完了ファイルを更新
                binCheckedFile.Write();
            }
            catch (OperationCanceledException)
            {
                // 処理中止
            }

            // After cancellation the result holds only the files handled so far.
            return result;
        }

        #endregion

        /// <summary>
        /// メタデータファイルのパスを取得します。
        /// </summary>
        /// <remarks>
        /// 基準ディレクトリは、データ保存フォルダです。
        /// </remarks>
        /// <returns></returns>
        protected string GetMetadataCsvFilePath() => Path.GetFullPath(Path.Combine(FolderPath, "..", "METADATA.CSV"));

        /// <summary>
        /// メタデータファイルクラスのインスタンスを生成します。
        /// </summary>
        /// <param name="filePath">メタデータファイルのパス</param>
        /// <returns></returns>
        protected virtual CsvMetadataFile CreateMetadataFileInstance(string filePath) => null;

        /// <summary>
        /// WAVEMAXファイルクラスのインスタンスを生成します。
        /// </summary>
        /// <param name="filePath">WAVEMAXファイルのパス</param>
        /// <returns></returns>
        protected virtual CsvWaveMaxFile CreateWavemaxFileInstance(string filePath) => null;
    }
}
