/*
 * Shared base for the CSV folder managers. It converts absolute paths to folder-relative ones and
 * provides virtual factories for each CSV file type, which subclasses override to pick their own
 * parsers. It also keeps a per-folder ERROR_LOG.TXT. A format check clears the log with
 * ClearFormatCheckErrorLog, adds NG lines with WriteFormatCheckErrorLog, and reports its location
 * to users through GetErrorLogPath.
 */
namespace SinsuiCore.BuisinessLogic
{
    #region using

    using Common;
    using Files;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using Result;
    #endregion

    /// <summary>
    /// （メッシュ・時刻メッシュ用）CSVフォルダ管理クラス
    /// </summary>
    public class CsvDataManager : DataManager
    {
        #region const
        /// <summary>
        /// 形式チェックのエラー最大件数
        /// </summary>
        protected const int MaxFormatCheckErrorCount = 20;

        /// <summary>
        /// エラーログ
        /// </summary>
        const string ErrorLog = "ERROR_LOG.TXT";

        #endregion


        #region constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public CsvDataManager(string folderPath)
            : base(folderPath)
        {
        }

        #endregion

        #region public methods

        /// <summary>
        /// ファイルパスを相対パスに変換する。
        /// </summary>
        /// <param name="rootFolderPath">ルートフォルダパス</param>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>ルートからの相対パス</returns>
        protected static string RelativeFilePath(string rootFolderPath, string filePath)
        {
            // The path is shortened only when it starts with the root. The + 1 skips the separator
            // after the root. Example: root C:\d\BR1 and file C:\d\BR1\csv\a.csv give csv\a.csv. A
            // path outside the root is returned unchanged.
            if (filePath.IndexOf(rootFolderPath) == 0)
            {
                return filePath.Substring(rootFolderPath.Length + 1);
            }
            return filePath;
        }

        /// <summary>
        /// フォルダ説明ファイルのインスタンスを生成する。
        /// </summary>
        /// <returns>フォルダ説明ファイルのインスタンス</returns>
        public virtual CsvFolderIndexFile GetFolderIndexFileInstance(string filePath)
        {
            return new CsvFolderIndexFile(filePath);
        }

        /// <summary>
        /// フォルダ情報説明ファイルのインスタンスを生成する。
        /// </summary>
        /// <returns>フォルダ情報説明ファイルのインスタンス</returns>
        public virtual CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            return new CsvMetadataFile(filePath);
        }

        /// <summary>
        /// 時刻メッシュ定義ファイルのインスタンスを生成する。
        /// </summary>
        /// <returns>時刻メッシュ定義ファイルのインスタンス</returns>
        public virtual CsvCaseDefineFile CreateCsvCaseDefineFileInstance(string filePath)
        {
            return new CsvCaseDefineFile(filePath);
        }

        /// <summary>
        /// フォルダパスから時刻メッシュ定義ファイルのインスタンスを生成する。
        /// </summary>
        /// <returns>時刻メッシュ定義ファイルのインスタンス</returns>
        public virtual CsvCaseDefineFile CreateCsvCaseDefineFileInstanceByFolderPath(string folderPath)
        {
            // Returns null unless a subclass overrides it, so callers of this base version must
            // handle null.
            return null;
        }

        /// <summary>
        /// 浸水深分布ファイルのインスタンスを作成する。
        /// </summary>
        /// <returns>浸水深分布ファイルのインスタンス</returns>
        public virtual CsvCaseDepthFile CreateCsvDepthFileInstance(string filePath)
        {
            return new CsvCaseDepthFile(filePath);
        }

        /// <summary>
        /// 水位観測所ファイルのインスタンスを作成する。
        /// </summary>
        /// <returns>水位観測所ファイルのインスタンス</returns>
        public virtual CsvWlStationFile CreateWlStationFileInstance(string filePath)
        {
            return new CsvWlStationFile(filePath);
        }
        #endregion

        #region protected methods


        /// <summary>
        /// 形式チェックエラーログを初期化する
        /// </summary>
        protected void ClearFormatCheckErrorLog()
        {
            var path = Path.Combine(FolderPath, ErrorLog);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// エラーログのパスを取得する
        /// </summary>
        /// <returns>エラーログのパス</returns>
        protected string GetErrorLogPath()
        {
            return Path.Combine(FolderPath, ErrorLog);
        }

        /// <summary>
        /// 形式チェックエラーログを出力する
        /// </summary>
        /// <param name="results">結果リスト</param>
        protected void WriteFormatCheckErrorLog(List<FormatCheckResult> results)
        {
            long errorCount = 0;
            var logPath = GetErrorLogPath();
            // The file is opened in append mode so that several calls in one check add to the same
            // log. It is written in code page 932 (Shift_JIS).
            using (var errorLog = new StreamWriter(logPath, true, Encoding.GetEncoding(932)))
            {
                foreach (var result in results)
                {
                    if (result.Result != ResultCode.OK)
                    {
                        // Example: message X, path a.csv, LineNo 3, ColNo -1 give "X [a.csv] 行:3".
                        // An empty path and a negative line or column number are left out.
                        string errorMessage = string.Format("{0}{1}{2}{3}\r\n", result.Message, 
                            result.FilePath.Length != 0 ? " [" + result.FilePath + "]" : string.Empty, 
                            result.LineNo >= 0 ? " 行:" + result.LineNo.ToString() : string.Empty,
                            result.ColNo >= 0 ? " 列:" + result.ColNo.ToString() : string.Empty);
                        errorLog.Write(errorMessage);
                        errorCount++;
                    }
                }
            }
            // Opening the writer creates the file even when nothing is written. The file is
            // deleted only when it is still empty, so lines added by earlier calls are kept.
            if( errorCount == 0 && new FileInfo(logPath).Length == 0 )
            {
                File.Delete(logPath);
            }
        }
        #endregion
    }
}
