using MeshLib;
using MeshLib.Entity;
using SinsuiCore.Common;

namespace SinsuiCore.Utility
{
    /// <summary>
    /// Decides which levels output files are grouped by, from a FileSplit flag value and the split
    /// count of the mesh code.
    /// </summary>
    public class FileSplitInfo
    {
        /// <summary>
        /// 全体のマスク
        /// </summary>
        private const int WholeMask = 1;

        /// <summary>
        /// 2次メッシュのマスク
        /// </summary>
        private const int Mesh2Mask = 2;

        /// <summary>
        /// 3次メッシュのマスク
        /// </summary>
        private const int Mesh3Mask = 4;

        /// <summary>
        /// 分割種別を表す列挙型
        /// </summary>
        public enum FileSplit
        {
            /// <summary>
            /// 全体
            /// </summary>
            Whole = WholeMask,

            /// <summary>
            /// 2次メッシュ
            /// </summary>
            Mesh2 = Mesh2Mask,

            /// <summary>
            /// 3次メッシュ
            /// </summary>
            Mesh3 = Mesh3Mask,

            /// <summary>
            /// 全体 ＆ 2次メッシュ
            /// </summary>
            Both = WholeMask | Mesh2Mask,
        }

        /// <summary>
        /// 狭域メッシュが大きい全体ファイルを出力するかどうか判断します。
        /// </summary>
        /// <param name="value">出力種別</param>
        /// <param name="meshcode">メッシュコード</param>
        /// <returns><c>true</c> 出力する</returns>
        public static bool IsOutputWhole(FileSplit value, string meshcode)
        {
            //広域メッシュにシンスイEXのタイル設定サイズの指定はない
            if (FileSplitInfo.IsNarrowMesh(meshcode))
                return false;

            // For meshes that are not narrow, whole output follows the Whole bit; Both has this
            // bit set.
            return FileSplitInfo.IsOutput(value, WholeMask);
        }

        /// <summary>
        /// 2次メッシュファイルを出力するかどうか判断します。
        /// </summary>
        /// <param name="value">出力種別</param>
        /// <param name="meshcode">メッシュコード</param>
        /// <returns><c>true</c> 出力する</returns>
        public static bool IsOutputMesh2(FileSplit value, string meshcode)
        {
            //全体出力はshmと同一階層のファイルに出力している
            //これは狭域メッシュで適用
            //広域メッシュは2次メッシュ毎に出力がルールのため、true
            if (FileSplitInfo.IsNarrowMesh(meshcode))
                return false;

            // For meshes that are not narrow, this follows the Mesh2 bit. Narrow meshes never get
            // 2nd-mesh files.
            return FileSplitInfo.IsOutput(value, Mesh2Mask);
        }

        /// <summary>
        /// 3次メッシュファイルを出力するかどうか判断します。
        /// </summary>
        /// <param name="value">出力種別</param>
        /// <param name="meshcode">メッシュコード</param>
        /// <returns><c>true</c> 出力する</returns>
        public static bool IsOutputMesh3(FileSplit value, string meshcode)
        {
            //広域メッシュは該当しない
            //OutputWholeで出力する
            if (FileSplitInfo.IsNarrowMesh(meshcode))
                return true;

            // Narrow meshes always get 3rd-mesh files and other meshes never do, whatever value
            // holds.
            return false;
        }

        /// <summary>
        /// 出力するファイルかどうか判定します。
        /// </summary>
        /// <param name="value">出力種別</param>
        /// <param name="mask">対象のマスク</param>
        /// <returns><c>true</c> 出力する</returns>
        private static bool IsOutput(FileSplit value, int mask)
        {
            // Bit test. For example, Both (3) & Mesh2 (2) = 2, so Both enables 2nd-mesh output,
            // while Mesh3 (4) & Whole (1) = 0.
            if ((value & (FileSplit)mask) == 0)
            {
                // 2次と3次がチェックされていない場合  もしくは
                // 2次と3次と全体に該当しない場合
                return false;
            }

            return true;
        }

        /// <summary>
        /// 狭域メッシュかどうかを返します。
        /// </summary>
        /// <returns>
        ///    <c>true</c> 狭域メッシュ
        /// </returns>
        public static bool IsNarrowMesh(string meshcode)
        {
            // A null or empty code counts as not narrow, so the flag value decides.
            if (string.IsNullOrEmpty(meshcode))
            {
                return false;
            }

            // A split count of up to 40 counts as not narrow; 41 or more counts as narrow.
            if (MeshUtility.GetSplitCount(meshcode) <= 40)
            {
                return false;
            }

            return true;
        }
    }
}
