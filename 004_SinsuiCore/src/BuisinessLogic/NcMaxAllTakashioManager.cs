/*
 * A MAXALL folder manager for Takashio data that differs from the base only in the class used to
 * check the time file; the value file keeps the base checker.
 */
using SinsuiCore.BuisinessLogic.Files;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 最大値ファイル(MAXALL)フォルダの管理クラス
    /// </summary>
    internal class NcMaxAllTakashioManager : NcMaxAllManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="path">フォルダパス</param>
        public NcMaxAllTakashioManager(string path)
            : base(path)
        {
        }

        public override NcMaxAllTimeFile GetNcMaxAllTimeFileInstance(string timeFilePath)
        {
            return new NcMaxAllTimeTakashioFile(timeFilePath);
        }
    }
}
