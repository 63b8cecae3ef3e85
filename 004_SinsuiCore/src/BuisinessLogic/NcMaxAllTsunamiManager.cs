/*
 * A MAXALL folder manager for Tsunami data that replaces both file checkers, so each file gets a
 * Tsunami-specific class while recognition and structure rules stay those of the base.
 */
using SinsuiCore.BuisinessLogic.Files;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 最大値ファイル(MAXALL)フォルダの管理クラス
    /// </summary>
    internal class NcMaxAllTsunamiManager : NcMaxAllManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="path">フォルダパス</param>
        public NcMaxAllTsunamiManager(string path)
            : base(path)
        {
        }

        /// <summary>
        /// Used by the base CheckFormat for the value file, which still has the base fixed name.
        /// </summary>
        public override NcMaxAllFile GetNcMaxAllFileInstance(string filePath)
        {
            return new NcMaxAllTsunamiFile(filePath);
        }

        public override NcMaxAllTimeFile GetNcMaxAllTimeFileInstance(string timeFilePath)
        {
            return new NcMaxAllTimeTsunamiFile(timeFilePath);
        }
    }
}
