/*
 * Writes debug output to test.log in the working directory, but only after Init has turned test
 * mode on. Debug and Error add timestamped lines, and Memory adds a snapshot of three memory
 * figures. When test mode is off, every public call returns without touching the file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace SinsuiCore.Utility
{
    /// <summary>
    /// ログを表すクラス
    /// </summary>
    public class TestLog
    {
        /// <summary>
        /// テストログかどうか
        /// </summary>
        private static bool IsTest = false;

        /// <summary>
        /// ログを初期化します。
        /// </summary>
        /// <param name="test">テストログかどうか</param>
        public static void Init(bool test)
        {
            // ログファイル削除
            if (File.Exists("./test.log"))
            {
                // Any previous log is removed, so each run starts a fresh file, even when test
                // mode is being turned off.
                File.Delete("./test.log");
            }

            // Print and Memory check this flag on every call.
            IsTest = test;
        }

        /// <summary>
        /// 総メモリを記録します。
        /// </summary>
        /// <param name="message">メッセージ</param>
        public static void Memory(string message)
        {
            // Checked here as well as in Print, so that no process data is gathered while test
            // mode is off.
            if (!IsTest)
            {
                return;
            }

            Process proc = Process.GetCurrentProcess();     // 現在のプロセスを取得
            // Refresh updates the cached process figures so WorkingSet64 reflects the current
            // moment.
            proc.Refresh();                                 // 最新の状態に

            // Byte counts are divided by 1,048,576 to give megabytes with one decimal, so
            // 52,428,800 bytes prints as 50.0.
            TestLog.Print(TestLogLevel.DEBUG, string.Format(
                "{0} (Environment.WorkingSet={1}[MB], GC.GetTotalMemory={2}[MB], Process.WorkingSet64={3}[MB])",
                message,
                (Environment.WorkingSet / (1024.0 * 1024)).ToString("0.0"),
                (GC.GetTotalMemory(false) / (1024.0 * 1024)).ToString("0.0"),
                (proc.WorkingSet64 / (1024.0 * 1024)).ToString("0.0")),
                null);
        }

        /// <summary>
        /// DEBUGログを出力します。
        /// </summary>
        /// <param name="message">メッセージ</param>
        public static void Debug(string message)
        {
            TestLog.Print(TestLogLevel.DEBUG, message, null);
        }

        /// <summary>
        /// ERRORログを出力します。
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <param name="ex">例外</param>
        public static void Error(string message, Exception ex)
        {
            TestLog.Print(TestLogLevel.ERROR, message, ex);
        }

        /// <summary>
        /// ログを出力します。
        /// </summary>
        /// <param name="level">ログレベル</param>
        /// <param name="message">メッセージ</param>
        /// <param name="ex">エラーの場合、エラー内容を指定してください。</param>
        private static void Print(TestLogLevel level, string message, Exception ex)
        {
            if (!IsTest)
            {
                return;
            }

            DateTime now = DateTime.Now;

            // The timestamp uses local time with milliseconds.
            string timeStamp = now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            string levelText = string.Empty;
            // A level other than DEBUG or ERROR leaves the bracketed level text empty.
            switch (level)
            {
                case TestLogLevel.DEBUG:
                    levelText = "DEBUG";
                    break;
                case TestLogLevel.ERROR:
                    levelText = "ERROR";
                    break;
            }

            // ログメッセージ作成
            StringBuilder builder = new StringBuilder();
            builder.Append(timeStamp);
            builder.Append(" [").Append(levelText).Append("] ");
            builder.Append(message).Append("\r\n");

            // エラーの場合は例外、スタックトレースを追加
            if (ex != null)
            {
                // Exception.ToString adds the type, message and stack trace on the lines after the
                // message.
                builder.Append(ex.ToString()).Append("\r\n");
            }

            // 出力
            using (StreamWriter writer = new StreamWriter("./test.log", true, Encoding.Default))
            {
                // The file is opened in append mode for every call and closed again, so each entry
                // is flushed immediately.
                writer.Write(builder.ToString());
            }
        }
    }
}
