/*
 * Handles one case folder holding a NetCDF file whose name is derived from the folder name.
 * ValidateFolderStructure requires that file to exist. CheckFormat checks a definition CSV and
 * then the NetCDF file, with the file name and checker classes supplied by overridable hooks
 * filled in per data kind. ConvertToCsv reports only the CDL read errors of a new converter.
 */
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Converter.NetCdf;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// CASE***フォルダからCSVファイルを抽出するクラス
    /// </summary>
    internal class NcCaseManager : NcDataManager
    {
        /// <summary>
        /// 選択されたデータ種別
        /// </summary>
        public override DataType SelectedDataType
        {
            // The Kozui, Naisui, Takashio and Tsunami subclasses do not override this, so all of
            // them report this data type.
            get { return DataType.NcBreakPoint; }
        }

        public NcCaseManager(string path)
            : base(path)
        {
        }

        public override FolderStructureResult ValidateFolderStructure()
        {
            // データの取込予定ファイル名(NetCDFファイル)
            string ncFileName;
            // A SinsuiToolException from building the NetCDF name becomes a failed result carrying
            // its message instead of propagating.
            try
            {
                ncFileName = NcCaseFile.GetFileName(GetBpName());
            }
            catch (SinsuiToolException e)
            {
                return new FolderStructureResult
                {
                    ErrorMessage = e.ErrorMessage
                };
            }
            string ncFilePath = Path.Combine(FolderPath, ncFileName);
            // Only the success path sets Result to Correct; each error result carries just a
            // message.
            if (!File.Exists(ncFilePath))
            {
                return new FolderStructureResult
                {
                    ErrorMessage = $"ファイルが存在しません。[{ncFilePath}]"
                };
            }

            return new FolderStructureResult
            {
                Result = FolderStructureResult.ResultCode.Correct,
                Files = new List<string> { ncFileName }
            };
        }

        /// <summary>
        /// Both checks always run and their results are concatenated, definition file first; a
        /// failing definition check does not stop the NetCDF check.
        /// </summary>
        public override List<FormatCheckResult> CheckFormat()
        {
            var result = new List<FormatCheckResult>();
            
            // データ定義ファイルのフォーマットチェック
            string defFilePath = Path.Combine(FolderPath, GetDefFileName());
            var defFileCheckResult = GetCaseDefineFileInstance(defFilePath).CheckFormat();
            result.AddRange( defFileCheckResult);

            // NetCdfファイルのフォーマットチェック
            string ncFileName = NcCaseFile.GetFileName(GetBpName());
            string ncFilePath = Path.Combine(FolderPath, ncFileName);
            var ncFileCheckResult = GetNcCaseFileInstance(ncFilePath).CheckFormat();
            result.AddRange(ncFileCheckResult);

            return result;
        }

        public override List<ConvertResult> ConvertToCsv()
        {
            var result = new List<ConvertResult>();

            string netCdfFilePath = Path.Combine( FolderPath, NcCaseFile.GetFileName(FolderName));
            // CSV output goes to the parent of the case folder, which is created if absent.
            string outputDir = Path.GetDirectoryName(FolderPath);
            string cdlFolder = GetCdlFolderPath();
            // CSVファイル格納フォルダの作成
            if (!Directory.Exists(outputDir))
            {
                Directory.CreateDirectory(outputDir);
            }

            var nc2MeshConverter = new NetCdf2Mesh(CancelSource);

            // CDLファイルの読み込みエラーのみ表示する
            result.AddRange(nc2MeshConverter.CdlReadError.Select(c =>
            {
                return CreateConvertResult(c.ErrorMessage, netCdfFilePath);
            }));
            return result;
        }

        /// <summary>
        /// Gives the last path segment, e.g. a folder ending in CASE001 gives CASE001, which
        /// NcCaseFile.GetFileName turns into the expected NetCDF name.
        /// </summary>
        private string GetBpName()
        {
            return Path.GetFileName(FolderPath);
        }

        /// <summary>
        /// Hooks overridden per data kind; the base defaults are an empty definition file name, a
        /// plain CsvCaseDefineFile and a null NetCDF checker.
        /// </summary>
        protected virtual string GetDefFileName()
        {
            return string.Empty;
        }

        protected virtual CsvCaseDefineFile GetCaseDefineFileInstance(string filePath)
        {
            return new CsvCaseDefineFile(filePath);
        }

        protected virtual NcCaseFile GetNcCaseFileInstance(string filePath)
        {
            return null;
        }
    }
}
