/*
 * Adapts the shared NetCdf2Mesh conversion to storm surge. It supplies storm-surge metadata,
 * case-definition and water-level-station readers, and TYPHOON_COURSE.CSV as the case definition
 * file name. It also overrides the calculation-point conversion with an empty body, so that step
 * writes nothing for this variant.
 */
using System.Threading;
using NcLib;
using NetCdfLib.Entity;
using SinsuiCore.BuisinessLogic.Files;

namespace SinsuiCore.Converter.NetCdf
{
    /// <summary>
    /// NetCDFファイルからのメッシュ変換（高潮処理）
    /// </summary>
    internal class NetCdf2MeshTakashio : NetCdf2Mesh
    {
        public NetCdf2MeshTakashio(CancellationTokenSource cancel) : base(cancel) { }


        protected override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            return new CsvMetadataTakashioFile(filePath);
        }

        protected override CsvCaseDefineFile GetCaseDefineFileInstance(string filePath)
        {
            return new CsvCaseDefineTakashioFile(filePath);
        }

        protected override CsvWlStationFile GetWlStationFileInstance(string filePath)
        {
            return new CsvWlStationTakashioFile(filePath);
        }


        protected override string GetCaseDefFileName()
        {
            return "TYPHOON_COURSE.CSV";
        }

        /// <summary>
        /// ncファイルから計算点文件を生成する処理
        /// </summary>
        /// <param name="nc">Ncファイル</param>
        /// <param name="cdl">cdlファイル</param>
        /// <param name="csvPath">CSVファイルパス</param>
        protected override void ConvertDzoneNc(NcConverter nc, Cdl cdl, string csvPath)
        {
        }
    }
}
