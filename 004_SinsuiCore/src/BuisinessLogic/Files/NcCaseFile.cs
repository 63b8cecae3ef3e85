/*
 * Checks a case NetCDF file by reading its header information and testing it against the expected
 * case dimensions and variables. Dimension problems are listed before variable problems.
 * Subclasses change only the variable list, through GetCaseVariables.
 */
using System.Collections.Generic;
using SinsuiCore.BuisinessLogic.Result;
using NetCdfLib.Entity;
using SinsuiCore.Converter;
using SinsuiCore.Converter.NetCdf;
using SinsuiCore.Utility;

namespace SinsuiCore.BuisinessLogic.Files
{
    internal class NcCaseFile : NcFile
    {
        public NcCaseFile(string filePath) : base(filePath)
        {
        }

        /// <summary>
        /// ケースファイル名を取得します
        /// </summary>
        /// <param name="bpName"></param>
        /// <returns></returns>
        public static string GetFileName(string bpName)
        {
            // Extension resolves to NcFile's ".NC" constant, so "A1" gives "A1.NC".
            return bpName + Extension;
        }

        /// <summary>
        /// ファイルフォーマットをチェックする
        /// </summary>
        /// <returns>チェック結果</returns>
        public override List<FormatCheckResult> CheckFormatFile(string filePath)
        {
            // 読み込み
            var cdl = NetCdfUtil.ReadNcInfo(filePath);

            var results = new List<FormatCheckResult>();

            // Both checks run regardless of what the first one finds, so a single call reports
            // every missing dimension and every bad variable together.
            results.AddRange(CheckDimension(cdl, NetCdfConverter.CaseDimensions()));

            results.AddRange(CheckVariable(cdl, GetCaseVariables()));

            return results;
        }

        /// <summary>
        /// Caseの定義
        /// </summary>
        /// <returns></returns>
        protected virtual CdlVariable[] GetCaseVariables()
        {
            // The converter is built here only to obtain the expected variable definitions.
            return new NetCdfConverter(null).CaseVariables(null);
        }
    }
}
