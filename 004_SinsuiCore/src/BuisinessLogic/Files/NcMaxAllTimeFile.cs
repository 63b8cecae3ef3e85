/*
 * Checks a MAXALL_TIME.NC file in the same way, using the max-all-time dimensions and the
 * variables from GetMaxallTimeVariables. The storm-surge and tsunami subclasses override only that
 * variable list.
 */
using System.Collections.Generic;
using SinsuiCore.BuisinessLogic.Result;
using NetCdfLib.Entity;
using SinsuiCore.Converter;
using SinsuiCore.Utility;

namespace SinsuiCore.BuisinessLogic.Files
{
    internal class NcMaxAllTimeFile : NcFile
    {
        /// <summary>
        /// ファイル名
        /// </summary>
        public static string FileName = @"MAXALL_TIME.NC";

        public NcMaxAllTimeFile(string filePath) : base(filePath)
        {
        }

        /// <summary>
        /// ファイルフォーマットをチェックする
        /// </summary>
        /// <returns>チェック結果</returns>
        public override List<FormatCheckResult> CheckFormatFile(string filePath)
        {
            //読み込み
            var cdl = NetCdfUtil.ReadNcInfo(filePath);

            var results = new List<FormatCheckResult>();

            // Dimension results come first, then variable results, and both checks run regardless
            // of what the first one finds.
            results.AddRange(CheckDimension(cdl, NetCdfConverter.MaxallTimeDimensions()));

            results.AddRange(CheckVariable(cdl, GetMaxallTimeVariables()));

            return results;
        }

        public virtual CdlVariable[] GetMaxallTimeVariables()
        {
            return NetCdfConverter.MaxallTimeVariables(null);
        }
    }
}
