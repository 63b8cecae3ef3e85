using System.Text.RegularExpressions;

namespace SinsuiCore.Common
{
    /// <summary>
    /// <para>
    /// コードNoフォルダを定義します。
    /// </para>
    /// </summary>
    public class CodeNoFolder
    {
        /// <summary>
        /// 接頭辞を取得します。
        /// </summary>
        public string Prefix { get; }

        /// <summary>
        /// コードの桁数を取得します。
        /// </summary>
        public int NumDigits { get; }

        /// <summary>
        /// コードの書式を取得します。
        /// </summary>
        public string Format { get; }

        /// <summary>
        /// フォルダ名サンプルを取得します。
        /// </summary>
        private string FolderNameSample { get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="prefix">接頭辞</param>
        /// <param name="numDigits">コードの桁数</param>
        public CodeNoFolder(string prefix, int numDigits)
        {
            // A null prefix becomes empty, so the pattern and the sample never contain "null".
            Prefix = string.IsNullOrEmpty(prefix) ? string.Empty : prefix;
            NumDigits = numDigits;
            // This builds an anchored pattern; prefix "K" with 3 digits gives ^K[0-9]{3}$. The
            // prefix is inserted without escaping, so regex characters in it keep their meaning.
            Format = string.Format("^{0}[0-9]{{{1}}}$", Prefix, NumDigits);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="prefix">接頭辞</param>
        /// <param name="numDigits">コードの桁数</param>
        /// <param name="format">コードの書式（正規表現）</param>
        public CodeNoFolder(string prefix, int numDigits, string format)
        {
            Prefix = string.IsNullOrEmpty(prefix) ? string.Empty : prefix;
            NumDigits = numDigits;
            Format = format;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="format">コードの書式（正規表現）</param>
        /// <param name="folderNameSample">フォルダ名サンプル</param>
        public CodeNoFolder(string format, string folderNameSample)
        {
            // Here Prefix and NumDigits stay at their defaults, so the sample must be given
            // explicitly.
            Format = format;
            FolderNameSample = folderNameSample;
        }

        /// <summary>
        /// フォルダ名がマッチするかどうか
        /// </summary>
        /// <param name="name">フォルダ名</param>
        /// <returns>true: マッチ</returns>
        public bool IsMatch(string name)
        {
            // Both the name and the pattern are upper-cased, so the match ignores case, but this
            // also upper-cases escapes in the pattern such as \d.
            return Regex.IsMatch(name.ToUpper(), Format.ToUpper());
        }

        /// <summary>
        /// フォルダ名サンプルを取得する。
        /// </summary>
        /// <returns></returns>
        public string GetFolderNameSample()
        {
            if (string.IsNullOrEmpty(FolderNameSample))
            {
                // With no explicit sample, zeros stand in for the digits; prefix "K" with 3 digits
                // gives "K000", which callers turn into "Kxxx".
                return string.Format("{0}{1}", Prefix, string.Empty.PadLeft(NumDigits, '0'));
            }
            return FolderNameSample;
        }
    }
}
