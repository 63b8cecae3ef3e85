/*
 * Checks a MAXALL.NC file against the max-all dimensions from NetCdfConverter and the variables
 * returned by GetMaxallVariables, and combines both result lists.
 */
using System.Collections.Generic;
using NetCdfLib.Entity;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Converter;
using SinsuiCore.Utility;

namespace SinsuiCore.BuisinessLogic.Files
{
    internal class NcMaxAllFile : NcFile
    {
        /// <summary>
        /// ファイル名
        /// </summary>
        public static string FileName = @"MAXALL.NC";

        public NcMaxAllFile(string filePath) : base(filePath)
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

            results.AddRange(CheckDimension(cdl, NetCdfConverter.MaxallDimensions()));

            results.AddRange(CheckVariable(cdl, GetMaxallVariables()));

            return results;
        }

        /// <summary>
        /// Public and virtual so the tsunami subclass can swap the variable list while the
        /// dimension list stays fixed.
        /// </summary>
        public virtual CdlVariable[] GetMaxallVariables()
        {
            return NetCdfConverter.MaxallVariables();
        }
    }
}
