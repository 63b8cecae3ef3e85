/*
 * Adapts the WAVEMAX folder manager to Tsunami data by changing the folder name it recognizes, the
 * file-name pattern and the per-file checker class.
 */
using SinsuiCore.BuisinessLogic.Files;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// TSUNAMIMAXフォルダの管理クラス
    /// </summary>
    internal class CsvWavemaxTsunamiManager : CsvWavemaxManager
    {
        /// <summary>
        /// Switches recognition to an exact, case-sensitive match on TSUNAMIMAX instead of WAVEMAX.
        /// </summary>
        public override string RootFolderName => "TSUNAMIMAX";

        /// <summary>
        /// A name such as CASE001_TSUNAMIMAX.CSV fits this pattern, which is also quoted when no
        /// files are found.
        /// </summary>
        protected override string FileNameFormat => "CASE[0-9]{3}_TSUNAMIMAX.CSV";

        protected override string WaveMaxFileName => CsvWavemaxTsunamiFile.FileName;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="path">フォルダパス</param>
        public CsvWavemaxTsunamiManager(string path)
            : base( path)
        {
        }

        protected override CsvWavemaxFile GetWaveMaxFileInstance(string filePath)
        {
            return new CsvWavemaxTsunamiFile(filePath);
        }
    }
}
