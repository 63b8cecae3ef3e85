/*
 * Recognizes one Takashio case folder when its name fits the Takashio case pattern and the
 * matching NetCDF file exists. It also picks the typhoon-course definition CSV and the Takashio
 * checker classes used by the shared case-folder format check.
 */
using System.IO;
using System.Text.RegularExpressions;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.Common;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 高潮フォルダの管理クラス
    /// </summary>
    internal class NcCaseTakashioManager : NcCaseManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="path">フォルダパス</param>
        public NcCaseTakashioManager(string path)
            : base(path)
        {
        }

        public override bool IsTargetFolder()
        {
            // Anything after the last dot in the folder name is ignored for both the pattern test
            // and the NetCDF file lookup.
            string folderName = Path.GetFileNameWithoutExtension(FolderPath);

            // 条件:フォルダ名「CASEXXX」かつ「NetCdfファイル」が存在する
            if (!Regex.IsMatch(folderName, Constant.TakashioCaseFormat))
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
        /// Read from inside the case folder by the base CheckFormat, ahead of the NetCDF check.
        /// </summary>
        protected override string GetDefFileName()
        {
            return "TYPHOON_COURSE.CSV";
        }

        protected override CsvCaseDefineFile GetCaseDefineFileInstance(string filePath)
        {
            return new CsvCaseDefineTakashioFile(filePath);
        }

        protected override NcCaseFile GetNcCaseFileInstance(string filePath)
        {
            return new NcCaseTakashioFile(filePath);
        }
    }
}
