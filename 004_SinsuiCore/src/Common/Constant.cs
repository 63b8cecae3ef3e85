using SinsuiCore.Config;
using SinsuiCore.Utility;
namespace SinsuiCore.Common {
    /// <summary>
    /// 定数定義クラス
    /// </summary>
    public class Constant {
        /// <summary>データフォルダ</summary>
        public const string DataFolder = @".\";
        /// <summary>アプリケーション名</summary>
        public static string ApplicationName { get { return string.Format("浸水想定区域図電子化ツール [{0}]", SinsuiConfig.Instance.Options.ApplicationSubName); } }
        /// <summary>数値形式検証正規表現</summary>
        public const string IntNumberFormat = @"^-?[0-9]*$";

        /// <summary>洪水ケース名検証正規表現</summary>
        public static readonly string KozuiCaseFormat = @"^BP" + "[0-9]{" + CaseDigit.KozuiMin.ToString() + "," + CaseDigit.KozuiMax.ToString() + "}$";
        
        /// <summary>浸水想定ケース名プレフィックス</summary>
        public class CasePrefix {
            /// <summary>洪水</summary>
            public const string Kozui = "BP";
        }
        /// <summary>ケース番号桁数</summary>
        public class CaseDigit {
            /// <summary>洪水最小</summary>
            public const int KozuiMin = 5;
            /// <summary>洪水最大</summary>
            public const int KozuiMax = 5;
        }
    }
}
