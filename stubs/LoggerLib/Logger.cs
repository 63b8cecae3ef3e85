// Stand-in for the outside library LoggerLib (not served by any registry):
// a level-filtered, thread-safe logger writing one dated text file per day into a folder.
using System;
using System.IO;
using System.Text;

namespace LoggerLib
{
    /// <summary>
    /// ログ出力レベル。値が小さいほど重大。None は何も出力しない。
    /// </summary>
    public enum LogLevel
    {
        /// <summary>出力しない</summary>
        None = 0,
        /// <summary>致命的エラー</summary>
        Fatal = 1,
        /// <summary>エラー</summary>
        Error = 2,
        /// <summary>警告</summary>
        WARNING = 3,
        /// <summary>情報</summary>
        Info = 4,
        /// <summary>デバッグ</summary>
        DEBUG = 5,
        /// <summary>トレース</summary>
        TRACE = 6,
    }

    /// <summary>
    /// ログファイル出力クラス。設定レベル以上に重大なメッセージだけを書き込みます。
    /// </summary>
    public class Logger
    {
        /// <summary>設定ファイルの文字列と照合するための全レベル一覧（重大な順）</summary>
        public static readonly LogLevel[] LogLevels = (LogLevel[])Enum.GetValues(typeof(LogLevel));

        private static readonly object SyncRoot = new object();

        private readonly string folder;

        private readonly LogLevel level;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folder">ログフォルダ</param>
        /// <param name="level">出力する最も詳細なレベル</param>
        public Logger(string folder, LogLevel level)
        {
            this.folder = folder;
            this.level = level;
        }

        /// <summary>
        /// メッセージを出力します。
        /// </summary>
        public void Write(LogLevel level, string message)
        {
            this.Write(level, message, null);
        }

        /// <summary>
        /// メッセージと例外を出力します。
        /// </summary>
        public void Write(LogLevel level, string message, Exception ex)
        {
            if (level == LogLevel.None || this.level == LogLevel.None || level > this.level)
            {
                return;
            }

            lock (SyncRoot)
            {
                try
                {
                    DateTime now = DateTime.Now;
                    var sb = new StringBuilder();
                    sb.AppendFormat("{0:yyyy/MM/dd HH:mm:ss.fff} [{1}] {2}", now, level, message);
                    if (ex != null)
                    {
                        sb.AppendLine();
                        sb.Append(ex.ToString());
                    }

                    Directory.CreateDirectory(this.folder);
                    string path = Path.Combine(this.folder, now.ToString("yyyyMMdd") + ".log");
                    File.AppendAllText(path, sb.ToString() + Environment.NewLine, Encoding.UTF8);
                }
                catch (IOException)
                {
                    // ログ出力の失敗で処理を止めない
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
