/*
 * Recognizes one Tsunami case folder when its name fits the Tsunami case pattern and the NetCDF
 * file named after it exists. It also chooses the Tsunami definition CSV and checker classes used
 * by the shared case-folder format check.
 */
using System.IO;
using System.Text.RegularExpressions;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.Common;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 津波フォルダの管理クラス
    /// </summary>
    internal class NcCaseTsunamiManager : NcCaseManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="path">フォルダパス</param>
        public NcCaseTsunamiManager(string path)
            : base( path)
        {
        }

        public override bool IsTargetFolder()
        {
            // The extensionless folder name drives both tests, so the NetCDF file must be named
            // from it, not from the full segment.
            string folderName = Path.GetFileNameWithoutExtension(FolderPath);

            // 条件:フォルダ名「BPXXX」かつ「NetCdfファイル」が存在する
            if (!Regex.IsMatch(folderName, Constant.TsunamiCaseFormat))
            {
                return false;
            }
            if (!File.Exists(Path.Combine(FolderPath, NcCaseFile.GetFileName(folderName))))
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// The base CheckFormat combines this with the folder path and checks it first, then the
        /// NetCDF file.
        /// </summary>
        protected override string GetDefFileName()
        {
            return "TSUNAMI_CASE.CSV";
        }

        protected override CsvCaseDefineFile GetCaseDefineFileInstance(string filePath)
        {
            return new CsvCaseDefineTsunamiFile(filePath);
        }

        protected override NcCaseFile GetNcCaseFileInstance(string filePath)
        {
            return new NcCaseTsunamiFile(filePath);
        }
    }
}
