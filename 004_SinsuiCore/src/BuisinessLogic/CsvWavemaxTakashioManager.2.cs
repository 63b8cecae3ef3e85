/*
 * Adapts the WAVEMAX folder manager to Takashio data by supplying its own file-name pattern and
 * per-file checker class, leaving recognition and progress to the base.
 */
using SinsuiCore.BuisinessLogic.Files;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// WAVEMAXフォルダの管理クラス
    /// </summary>
    internal class CsvWavemaxTakashioManager : CsvWavemaxManager
    {
        protected override string WaveMaxFileName => CsvWavemaxTakashioFile.FileName;

        /// <summary>
        /// Shown in the NG message when no files are found; a name such as CASE001_WAVEMAX.CSV fits
        /// it.
        /// </summary>
        protected override string FileNameFormat => "CASE[0-9]{3}_WAVEMAX.CSV";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="path">フォルダパス</param>
        public CsvWavemaxTakashioManager(string path)
            : base( path)
        {
        }

        protected override CsvWavemaxFile GetWaveMaxFileInstance(string filePath)
        {
            return new CsvWavemaxTakashioFile(filePath);
        }
    }
}
