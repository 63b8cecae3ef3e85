/*
 * Handles the PDF subfolder of an OFFICIAL folder and recognises it when its upper-cased name is
 * PDF. Its structure check only requires at least one file directly inside. It reports no format
 * problems and no file list, and it opts out of batch conversion.
 */
using System.Collections.Generic;
using System.IO;
using SinsuiCore.BuisinessLogic.Result;
using static SinsuiCore.Common.GlobalValue;

namespace SinsuiCore.BuisinessLogic
{
    internal class CsvPdfFolderManager : CsvDataManager
    {
        public const string RootFolderName = "PDF";

        public CsvPdfFolderManager(string folderPath)
            : base(folderPath)
        {
        }

        public override Common.DataType SelectedDataType
        {
            get { return Common.DataType.None; }
        }

        public override bool IsTargetFolder()
        {
            var folderName = Path.GetFileName(FolderPath).ToUpper();
            if (!folderName.Equals(RootFolderName)) return false;

            return true;
        }

        public override FolderStructureResult ValidateFolderStructure()
        {
            // TopDirectoryOnly means files in nested folders do not count, so a folder that holds
            // only subfolders fails this check.
            var files = Directory.GetFiles(FolderPath, "*", SearchOption.TopDirectoryOnly);
            if (files == null || (files != null && files.Length == 0))
                return new FolderStructureResult { ErrorMessage = string.Format("配下にファイルが1つも存在しません。[{0}]", FolderPath) };

            return new FolderStructureResult { Result = FolderStructureResult.ResultCode.Correct };
        }

        public override List<FormatCheckResult> CheckFormat()
        {
            return new List<FormatCheckResult>();
        }

        public override bool IsBatchTarget()
        {
            return false;
        }
    }
}
