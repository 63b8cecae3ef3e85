/*
 * Exception whose ToString prints a separate ErrorMessage on its own line ahead of the base
 * exception text.
 */
using System;

namespace MeshLib {
    public class MeshException : Exception {

        /// <summary>
        /// エラー内容を取得するか設定します。
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// 文字列に変換します。
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString() {
            var s = base.ToString();
            return string.Format("{0}\r\n{1}", this.ErrorMessage, s);
        }
    }
}
