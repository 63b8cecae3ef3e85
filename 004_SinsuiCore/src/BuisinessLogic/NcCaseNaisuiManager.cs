/*
 * Recognizes one Naisui case folder by requiring a name that fits the Naisui case pattern and a
 * NetCDF file named after the folder. It also chooses the definition CSV and the checker classes
 * that the shared case-folder logic uses.
 */
using System.IO;
using System.Text.RegularExpressions;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.Common;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 内水破堤フォルダの管理クラス
    /// </summary>
    internal class NcCaseNaisuiManager : NcCaseManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="path">フォルダパス</param>
        public NcCaseNaisuiManager(string path)
            : base(path)
        {
        }

        public override bool IsTargetFolder()
        {
            // The name without any extension is used both for the pattern test and for building
            // the expected NetCDF file name.
            string folderName = Path.GetFileNameWithoutExtension(FolderPath);
            
            // 条件:フォルダ名「CASEXXX」かつ「NetCdfファイル」が存在する
            if (!Regex.IsMatch(folderName, Constant.NaisuiCaseFormat))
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
        /// Joined to the folder path by the base CheckFormat; it is checked before the NetCDF file
        /// and does not stop that check.
        /// </summary>
        protected override string GetDefFileName()
        {
            return "AREA.CSV";
        }

        protected override CsvCaseDefineFile GetCaseDefineFileInstance(string filePath)
        {
            return new CsvCaseDefineNaisuiFile(filePath);
        }

        protected override NcCaseFile GetNcCaseFileInstance(string filePath)
        {
            return new NcCaseNaisuiFile(filePath);
        }
    }
}
