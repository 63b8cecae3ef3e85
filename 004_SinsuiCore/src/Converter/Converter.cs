/*
 * Base for the converters. It holds the cancellation source, the progress event and the error
 * lists filled while reading input. It reads contour and color files, names output folders and
 * mesh-split files, and finds contour files on disk. Subclasses call ConfirmCancel between steps
 * and NotifyProgress to report progress. After a read helper returns null, they inspect the
 * matching error list. The virtual factory methods let subclasses supply their own file readers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Converter.Contour;
using static SinsuiCore.Utility.FileSplitInfo;

namespace SinsuiCore.Converter
{
    public class Converter
    {
        #region const
        /// <summary>
        /// TIMEフォルダ名
        /// </summary>
        protected const string FolderIdTime = "TIME";

        /// <summary>
        /// MAXALLフォルダ名
        /// </summary>
        protected const string FolderIdMaxall = "MAXALL";

        /// <summary>
        /// MAXALL_TIMEフォルダ名
        /// </summary>
        protected const string FolderIdMaxallTime = "MAXALL_TIME";
        #endregion

        #region public
        /// <summary>
        /// 現在処理状態を通知する
        /// </summary>
        /// <param name="msg">処理状態</param>
        /// <param name="val"></param>
        public delegate void RaiseProgressCallback(string msg, int val);

        /// <summary>
        /// 現在処理状態を伝えるイベント(コールバック関数のアドレス)
        /// </summary>
        public event Converter.RaiseProgressCallback RaiseProgress;

        #endregion

        #region property

        /// <summary>
        /// 書き込み失敗ファイル
        /// </summary>
        public string WriteError;

        /// <summary>
        /// 出力対象ファイル
        /// </summary>
        public List<string> OutputFiles { get; set; } = new List<string>();

        /// <summary>
        /// キャンセル通知
        /// </summary>
        public CancellationTokenSource CancelSource { get; set; }

        /// <summary>
        /// メッシュファイル読み込みエラー
        /// </summary>
        public List<CsvReadError> MeshReadErrors { get; protected set; } = new List<CsvReadError>();

        /// <summary>
        /// コンターファイル読み込みエラー
        /// </summary>
        public List<CsvReadError> ContourReadError { get; protected set; } = new List<CsvReadError>();

        /// <summary>
        /// コンター色ファイル読み込みエラー
        /// </summary>
        public List<CsvReadError> ColorReadError { get; protected set; } = new List<CsvReadError>();
        #endregion

        /// <summary>
        /// The source may be null; ConfirmCancel then never cancels.
        /// </summary>
        public Converter(CancellationTokenSource cancel)
        {
            CancelSource = cancel;
        }

        #region protexted

        /// <summary>
        /// コンターファイル読み込み
        /// </summary>
        protected List<PolyLine> ReadContour(string filePath)
        {
            ContourReader reader = new ContourReader();
            var contour = reader.readContour(filePath);
            // Any reader error makes this return null, so callers must check before using the
            // result. The error list is replaced here, so only the latest contour file's errors
            // are kept.
            if(reader.Error.Any())
            {
                ContourReadError = reader.Error;
                return null;
            }
            return contour;
        }

        /// <summary>
        /// コンター色ファイル読み込み
        /// </summary>
        protected ColorReader ReadColor(string filePath)
        {
            ColorReader reader = new ColorReader();
            reader.readColor(filePath);
            // Unlike ReadContour, this appends, so color errors from several reads add up. On
            // error the reader is dropped and null is returned.
            if (reader.Errors.Any())
            {
                ColorReadError.AddRange(reader.Errors);
                return null;
            }
            return reader;
        }

        protected string GetCsvFolderName(string name)
        {
            // Example: "RUN" gives "RUN_CSV".
            return name + "_CSV";
        }

        /// <summary>
        /// ファイルチェック結果がOkか
        /// </summary>
        /// <param name="results">チェック結果</param>
        /// <returns>判定結果</returns>
        protected bool IsOk(List<FormatCheckResult> results)
        {
            // An empty list counts as OK.
            if (results.Any(c => c.Result != BuisinessLogic.Result.ResultCode.OK)) return false;
            else return true;
        }

        /// <summary>
        /// 読み込みエラーのエラー情報に変換
        /// </summary>
        /// <param name="src">読み込みエラー</param>
        /// <returns>エラー情報</returns>
        protected CsvReadError ConvertError(BuisinessLogic.Result.FormatCheckResult src)
        {
            return new CsvReadError() { ErrorMessage = src.Message, ErrorFile = src.FilePath, ErrorLine = src.LineNo, ErrorColumn = src.ColNo };
        }

        /// <summary>
        /// 呼び出し元に処理状態を通知する
        /// </summary>
        /// <param name="msg">処理状態</param>
        /// <param name="val"></param>
        protected void NotifyProgress(string msg, int val)
        {
            // Skips the call when no handler is attached, so progress reporting is optional.
            if (RaiseProgress == null) return;
            RaiseProgress(msg, val);
        }

        /// <summary>
        /// メタファイルインスタンス作成
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>メタファイルインスタンス</returns>
        protected virtual CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            return new CsvMetadataFile(filePath);
        }

        /// <summary>
        /// 条件ファイルインスタンス作成
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>条件ファイルインスタンス</returns>
        protected virtual CsvCaseDefineFile GetCaseDefineFileInstance(string filePath)
        {
            return new CsvCaseDefineFile(filePath);
        }

        /// <summary>
        /// 基準面水位条件ファイルインスタンス作成
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>基準面水位条件ファイル</returns>
        protected virtual CsvWlStationFile GetWlStationFileInstance(string filePath)
        {
            return new CsvWlStationFile(filePath);
        }

        /// <summary>
        /// 実行条件ファイルからファイル名を取得し、
        /// TIMファイル名を作成する
        /// </summary>
        /// <returns>実行条件ファイル名</returns>
        protected virtual string GetCaseDefFileName()
        {
            // The base returns an empty string; subclasses override it to supply a real name.
            return string.Empty;
        }

        /// <summary>
        /// メッシュコードと接頭辞から出力ファイル名(メッシュ分割出力)を作成する
        /// </summary>
        /// <param name="name">接頭辞</param>
        /// <param name="meshcode">メッシュコード</param>
        /// <returns></returns>
        protected virtual string MakeFileName(string name, string meshcode)
        {
            // Example: ("DEPTH", "533945") gives "DEPTH_533945". A null or empty mesh code leaves
            // the name as it is.
            string res = name;
            if (!string.IsNullOrEmpty(meshcode))
            {
                res += "_" + meshcode;
            }
            return res;
        }

        /// <summary>
        /// ステップ値を求める
        /// </summary>
        /// <param name="count">処理回数</param>
        /// <param name="rate">ステップ割合（％）</param>
        /// <returns>ステップ値</returns>
        protected double CalcStep(int count, int rate)
        {
            // Example: count 4 and rate 100 give 25.0 per step. This is double division, so a
            // count of 0 gives infinity rather than an exception.
            return (1d / count) * rate;
        }

        /// <summary>
        /// コンター出力対象ファイルを取得する
        /// </summary>
        /// <param name="contourFilePath">元コンターファイル</param>
        /// <param name="outputMode">コンター出力モード</param>
        /// <returns></returns>
        protected List<string> GetContourFiles(string contourFilePath, FileSplit outputMode)
        {
            string folder = Path.GetDirectoryName(contourFilePath);
            string fileName = Path.GetFileName(contourFilePath);
            string nameWithoutExtension = Path.GetFileNameWithoutExtension(contourFilePath);
            string extension = Path.GetExtension(contourFilePath);

            List<string> contourFiles = new List<string>();

            // A bare file name has no folder part, so this check fails and the list comes back
            // empty.
            if (Directory.Exists(folder))
            {
                // The wildcard finds the whole file and its split files in one listing; the checks
                // below then choose among them by mode.
                foreach (var file in Directory.GetFiles(folder, nameWithoutExtension + "*" + extension))
                {
                    if ((outputMode == FileSplit.Both) || (outputMode == FileSplit.Whole))
                    {
                        // Whole and Both keep the exact file. The continue stops the same file
                        // from being checked again as a split file.
                        if (fileName == Path.GetFileName(file))
                        {
                            contourFiles.Add(file);
                            continue;
                        }
                    }

                    // Example: for "depth.csv" in mode Both, both "depth.csv" and
                    // "depth_53394611.csv" are returned. Mode Whole returns only the first.
                    if (outputMode != FileSplit.Whole)
                    {
                        // Split files carry an underscore and a 6 to 8 digit mesh code. The
                        // pattern is unanchored; the name and extension are escaped so they
                        // match literally.
                        if (Regex.IsMatch(Path.GetFileName(file), Regex.Escape(nameWithoutExtension) + @"_[0-9]{6,8}" + Regex.Escape(extension)))
                        {
                            contourFiles.Add(file);
                        }
                    }
                }
            }

            return contourFiles;
        }
        #endregion

        #region private
        /// <summary>
        /// キャンセル判定
        /// </summary>
        protected void ConfirmCancel()
        {
            // Throws OperationCanceledException once cancellation is requested, ending the
            // conversion at the caller's next check.
            if (CancelSource != null)
            {
                CancelSource.Token.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// 対象フォルダを作成する
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        protected void CreateFolder(string folderPath)
        {
            if (Directory.Exists(folderPath)) return;
            Directory.CreateDirectory(folderPath);
        }
        #endregion
    }
}
