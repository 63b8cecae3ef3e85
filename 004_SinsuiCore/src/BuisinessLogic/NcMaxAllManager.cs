/*
 * Handles the MAXALL subfolder, which must hold a value file and a time file under fixed names.
 * Recognition, structure validation and format checking each look for those two files, value file
 * first. Format checking builds the checkers through two overridable factories so the Takashio and
 * Tsunami variants can use their own classes. ConvertToCsv produces nothing for this folder.
 */
using System.Collections.Generic;
using System.IO;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 最大値ファイル(MAXALL)フォルダの管理クラス
    /// </summary>
    internal class NcMaxAllManager : NcDataManager
    {
        /// <summary>
        /// Used both to recognize the folder and, from NcCodeFolderManager, to build the MAXALL
        /// path beside the case folders.
        /// </summary>
        public const string RootFolderName = "MAXALL";

        /// <summary>
        /// 選択されたデータ種別
        /// </summary>
        public override DataType SelectedDataType
        {
            get { return DataType.NcMaxAll; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="path">フォルダパス</param>
        public NcMaxAllManager(string path)
            : base(path)
        {
        }

        /// <summary>
        /// Static so a path can be tested without creating a manager; the name compare is
        /// case-insensitive, so maxall and MaxAll both pass.
        /// </summary>
        public static bool IsMaxAll(string path)
        {
            // フォルダ名
            string folderName = Path.GetFileName(path);
            if (!RootFolderName.ToUpper().Equals(folderName.ToUpper()))
            {
                return false;
            }

            // 波形最大値ファイル
            if (!File.Exists(Path.Combine( path, NcMaxAllFile.FileName)))
            {
                return false;
            }

            // 波形最大時刻ファイル
            if (!File.Exists(Path.Combine(path, NcMaxAllTimeFile.FileName)))
            {
                return false;
            }

            return true;
        }

        public override bool IsTargetFolder()
        {
            return IsMaxAll(FolderPath);
        }

        /// <summary>
        /// Returns at the first missing file, so a folder lacking both reports only the value file;
        /// on success Files lists the two names, value file first.
        /// </summary>
        public override FolderStructureResult ValidateFolderStructure()
        {

            var files = new List<string>();

            // 波形ファイル波形最大値ファイル
            string waterLevelMaxFile = Path.Combine(FolderPath, NcMaxAllFile.FileName);
            if (!File.Exists(waterLevelMaxFile))
            {
                return new FolderStructureResult
                {
                    ErrorMessage = $"ファイルが存在しません。[{waterLevelMaxFile}]"
                };
            }
            files.Add(Path.GetFileName(waterLevelMaxFile));

            // 波形最大時刻ファイル
            string waterLevelMaxTimeFile = Path.Combine(FolderPath, NcMaxAllTimeFile.FileName);
            if (!File.Exists(waterLevelMaxTimeFile))
            {
                return new FolderStructureResult
                {
                    ErrorMessage = $"ファイルが存在しません。[{waterLevelMaxTimeFile}]"
                };
            }
            files.Add(Path.GetFileName(waterLevelMaxTimeFile));
            
            return new FolderStructureResult
            {
                Result = FolderStructureResult.ResultCode.Correct,
                Files = files
            };
        }

        /// <summary>
        /// Both checks run and their results are appended in order; the value-file check failing
        /// does not skip the time-file check.
        /// </summary>
        public override List<FormatCheckResult> CheckFormat()
        {
            var result = new List<FormatCheckResult>();

            // 波形最大値ファイルのフォーマットチェック
            string waterLevelMaxFile = Path.Combine(FolderPath, NcMaxAllFile.FileName);
            var waterLevelMaxFileCheckResult = GetNcMaxAllFileInstance(waterLevelMaxFile).CheckFormat();
            result.AddRange(waterLevelMaxFileCheckResult);

            // 波形最大時刻ファイルのフォーマットチェック
            string waterLevelMaxTimeFile = Path.Combine(FolderPath, NcMaxAllTimeFile.FileName);
            var waterLevelMaxTimeFileCheckResult = GetNcMaxAllTimeFileInstance(waterLevelMaxTimeFile).CheckFormat();
            result.AddRange(waterLevelMaxTimeFileCheckResult);
            
            return result;
        }

        /// <summary>
        /// Always returns an empty list.
        /// </summary>
        public override List<ConvertResult> ConvertToCsv()
        {
            var result = new List<ConvertResult>();

            return result;
        }
        
        /// <summary>
        /// Tsunami overrides this to check the value file with its own class; Takashio keeps the
        /// base one.
        /// </summary>
        public virtual NcMaxAllFile GetNcMaxAllFileInstance( string filePath)
        {
            return new NcMaxAllFile(filePath);
        }

        public virtual NcMaxAllTimeFile GetNcMaxAllTimeFileInstance(string timeFilePath)
        {
            return new NcMaxAllTimeFile(timeFilePath);
        }
    }
}
