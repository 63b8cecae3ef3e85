/*
 * Manages a folder of per-case WAVEMAX CSV files. The folder is recognized by its exact name, and
 * its structure check simply lists the target files present. Format checking gives each file to a
 * checker from an overridable factory. Subclasses change the folder name, the file-name pattern
 * and the checker class, while listing and progress stay shared.
 */
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// WAVEMAXフォルダの管理クラス
    /// </summary>
    internal class CsvWavemaxManager : CsvDataManager
    {
        /// <summary>
        /// Compared case-sensitively with the last path segment in IsTargetFolder, so a folder
        /// named "wavemax" does not match.
        /// </summary>
        public virtual string RootFolderName => "WAVEMAX";

        public override DataType SelectedDataType
        {
            get { return DataType.CsvWavemax; }
        }

        protected virtual string WaveMaxFileName => string.Empty;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="path">フォルダパス</param>
        public CsvWavemaxManager(string path)
            : base(path)
        {

        }

        public override bool IsTargetFolder()
        {
            string folderName = Path.GetFileName(FolderPath);
            
            return RootFolderName.Equals(folderName);
        }

        /// <summary>
        /// Always reports Correct and lists only the bare file names; an empty folder gives an
        /// empty list here and is reported by CheckFormat instead.
        /// </summary>
        public override FolderStructureResult ValidateFolderStructure()
        {
            var files = new List<string>();
            foreach (var filePath in GetTargetFilePaths(FolderPath))
            {
                files.Add(Path.GetFileName(filePath));
            }
            
            return new FolderStructureResult
            {
                Result = FolderStructureResult.ResultCode.Correct,
                Files = files
            };
        }

        public override List<FormatCheckResult> CheckFormat()
        {
            var result = new List<FormatCheckResult>();

            var targetFiles = GetTargetFilePaths(FolderPath);
            // With no target files, a single NG result quoting the expected name pattern is
            // returned and nothing else is checked.
            if (!targetFiles.Any())
            {
                result.Add(new FormatCheckResult(Result.ResultCode.NG, $"ファイルが存在しません。[{FileNameFormat}]"));
                return result;
            }

            int progress = 0;
            foreach (var targetFile in targetFiles)
            {
                // Progress runs from 10 toward 100: with 4 files it reports 10, 32, 55, 77 (10 +
                // 90 * 0/4, 1/4, 2/4, 3/4, truncated); the float cast stops integer division from
                // giving 0 each time.
                NotifyProgress($"{targetFile}", (int)(10 + 90 * (progress++ / (float)targetFiles.Count)));

                // CSVフォーマットチェック
                var fileCheckResult = GetWaveMaxFileInstance(targetFile).CheckFormat();
                result.AddRange(fileCheckResult);
            }

            return result;
        }

        /// <summary>
        /// The base returns a plain CsvWavemaxFile; subclasses return their own type so CheckFormat
        /// applies their rules.
        /// </summary>
        protected virtual CsvWavemaxFile GetWaveMaxFileInstance(string filePath)
        {
            return new CsvWavemaxFile(filePath);
        }
    }
}
