/*
 * Recognizes one Kozui case folder: its name must fit the Kozui case pattern and the NetCDF file
 * named after it must exist inside. The remaining overrides tell the shared case-folder logic
 * which definition CSV and which checker classes to use.
 */
using System.IO;
using System.Text.RegularExpressions;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.Common;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 洪水フォルダの管理クラス
    /// </summary>
    internal class NcCaseKozuiManager : NcCaseManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="path">フォルダパス</param>
        public NcCaseKozuiManager(string path)
            : base( path)
        {
        }

        public override bool IsTargetFolder()
        {
            // GetFileNameWithoutExtension drops anything after the last dot, so a folder named
            // CASE001.old is tested as CASE001.
            string folderName = Path.GetFileNameWithoutExtension(FolderPath);

            // 条件:フォルダ名「CASEXXX」かつ「NetCdfファイル」が存在する
            if (!Regex.IsMatch(folderName, Constant.KozuiCaseFormat))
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
        /// The base CheckFormat joins this to the folder path and checks it before the NetCDF file.
        /// </summary>
        protected override string GetDefFileName()
        {
            return "BREAK_POINT.CSV";
        }

        protected override CsvCaseDefineFile GetCaseDefineFileInstance(string filePath)
        {
            return new CsvCaseDefineBreakpointFile(filePath);
        }

        protected override NcCaseFile GetNcCaseFileInstance(string filePath)
        {
            return new NcCaseKozuiFile(filePath);
        }
    }
}
