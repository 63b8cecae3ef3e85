/*
 * Gives the folder managers inert defaults for every operation (no capability, no conversion),
 * together with the shared machinery that subclasses build on. Progress flows upward: a child's
 * RaiseProgress is wired to a parent's ProgressHandler, which maps the child's 0–100 value first
 * through the parent's offset and rate, then through a second batch offset and rate, and raises it
 * again through NotifyProgress. Cancellation goes through CancelSource and ConfirmCancel, and
 * result lists are built with the ConvertResult helpers. Path helpers locate METADATA.CSV, the
 * scale level and the _CSV folder relative to FolderPath.
 */
using MeshLib;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using static SinsuiCore.Common.GlobalValue;
using SinsuiCore.Converter;
using SinsuiCore.Converter.Mesh;
using SinsuiCore.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// データ管理クラス
    /// </summary>
    public class DataManager
    {
        #region 定数
        /// <summary>
        /// 変換完了メッセージフォーマット
        /// </summary>
        protected const string ConvertedMesageFormat = "{0}データへ変換しました。[{1}]";
        /// <summary>
        /// CSVフォルダ名後方文字列
        /// </summary>
        protected const string CsvFolderSuffix = @"_CSV";
        #endregion

        #region Delegate

        /// <summary>
        /// 進捗表示イベント
        /// </summary>
        /// <param name="msg">表示メッセージ</param>
        /// <param name="val">進捗値</param>
        public delegate void RaiseProgressCallback(string msg, int val);
        /// <summary>
        /// 進捗表示イベント
        /// </summary>
        public event RaiseProgressCallback RaiseProgress;

        #endregion

        #region プロパティ
        /// <summary>
        /// フォルダパスを取得または設定します。
        /// </summary>
        public string FolderPath { get; set; }

        /// <summary>
        /// フォルダ名を取得します。
        /// </summary>
        protected string FolderName
        {
            // Empty when FolderPath ends with a directory separator, because GetFileName then
            // finds no last segment.
            get { return System.IO.Path.GetFileName(this.FolderPath); }
        }

        /// <summary>
        /// データ種別プロパティ
        /// </summary>
        public virtual DataType SelectedDataType
        {
            get
            {
                // DataType.None stands until a subclass overrides this property.
                return DataType.None;
            }
        }

        /// <summary>
        /// キャンセルトークン
        /// </summary>
        public CancellationTokenSource CancelSource { get; set; }

        /// <summary>
        /// 出力モードプロパティ
        /// </summary>
        public FileSplitInfo.FileSplit OutputMode { get; set; }

        #endregion

        #region 型定義
        /// <summary>
        /// 進捗表示用の進捗率
        /// </summary>
        protected double progRate = 100.0;
        /// <summary>
        /// 進捗表示用のオフセット
        /// </summary>
        protected double progOffset = 0;
        /// <summary>
        /// 進捗表示用のバッチ通知用の進捗率
        /// </summary>
        protected double progBatchRate = 100.0;
        /// <summary>
        /// 進捗表示用のバッチ通知用のオフセット
        /// </summary>
        protected double progBatchOffset = 0;
        /// <summary>
        /// 進捗情報プレフィックス
        /// </summary>
        protected string progPrefix = "";

        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public DataManager(string folderPath)
        {
            this.FolderPath = folderPath;
        }
        #endregion

        #region 公開メソッド
        /// <summary>
        /// 対象のフォルダかを返します。
        /// </summary>
        /// <returns>対象フォルダ(true:対象/false:対象外)</returns>
        public virtual bool IsTargetFolder()
        {
            // Rejects every folder by default, so a manager claims a folder only when its subclass
            // overrides this method.
            return false;
        }

        /// <summary>
        /// メタデータファイルの絶対パスを返します。
        /// </summary>
        /// <returns>メタデータファイルの絶対パス</returns>
        protected string GetMetadataFileAbsPath()
        {
            // 事務所設定ファイルパスはカレントパスの「../」に設定する
            var metaDataFile = Path.Combine(this.FolderPath, "..", "METADATA.CSV");
            // The parent folder is tried first: for FolderPath "a/b/c", "a/b/METADATA.CSV" is
            // checked before "a/METADATA.CSV", and the first file that exists is returned as an
            // absolute path.
            if (File.Exists(metaDataFile))
            {
                return Path.GetFullPath(metaDataFile);
            }

            // 事務所設定ファイルパスはカレントパスの「../../」に設定する
            metaDataFile = Path.Combine(this.FolderPath, "..", "..", "METADATA.CSV");
            if (File.Exists(metaDataFile))
            {
                return Path.GetFullPath(metaDataFile);
            }

            // Null when neither location holds the file.
            return null;
        }

        /// <summary>
        /// スケール種別を取得する
        /// </summary>
        protected ScaleType GetScaleType()
        {
            // Looks two levels above FolderPath for a folder named exactly "W-L1" or "W-L2"
            // (ordinal, case-sensitive); for "x/W-L2/p/q" this first check already finds "W-L2"
            // and returns L2.
            var pathName = Path.GetFileName(Path.GetFullPath(Path.Combine(this.FolderPath, "..", "..")));
            if (pathName.Equals("W-L1"))
            {
                return ScaleType.L1;
            }
            else if (pathName.Equals("W-L2"))
            {
                return ScaleType.L2;
            }

            // Reached only when the two-level name matched neither, so a match two levels up
            // always wins over one three levels up.
            pathName = Path.GetFileName(Path.GetFullPath(Path.Combine(this.FolderPath, "..", "..", "..")));
            if (pathName.Equals("W-L1"))
            {
                return ScaleType.L1;
            }
            else if (pathName.Equals("W-L2"))
            {
                return ScaleType.L2;
            }

            // None when neither level carries either name.
            return ScaleType.None;
        }

        /// <summary>
        /// CSVフォルダパスを作成して返す
        /// </summary>
        /// <param name="path">元にするフォルダパス</param>
        /// <returns>CSVフォルダパス</returns>
        protected static string GetCsvFolderPath(string path)
        {
            // The CSV folder sits inside the given folder and repeats its name, e.g. "data/ABC"
            // gives "data/ABC/ABC_CSV".
            var folder = GetCsvFolderName(path);
            return Path.Combine(path, folder);
        }

        /// <summary>
        /// CSVフォルダ名を返す
        /// </summary>
        /// <param name="parentFolder">フォルダパス</param>
        /// <returns>CSVフォルダ名</returns>
        public static string GetCsvFolderName(string parentFolder)
        {
            return Path.GetFileName(parentFolder) + CsvFolderSuffix;
        }

        /// <summary>
        /// フォルダ構造チェック処理
        /// </summary>
        /// <returns>フォルダ構造チェック結果</returns>
        public virtual FolderStructureResult ValidateFolderStructure()
        {
            // The default result has Result NG through BaseResult and no message.
            return new FolderStructureResult();
        }

        /// <summary>
        /// フォーマットチェック処理
        /// </summary>
        /// <returns>フォーマットチェック結果</returns>
        public virtual List<FormatCheckResult> CheckFormat()
        {
            // The default returns null rather than an empty list.
            return null;
        }

        /// <summary>
        /// 簡易図化処理
        /// </summary>
        /// <returns>変換結果</returns>
        public virtual IEnumerable<ConvertResult> MakeSimpleTile()
        {
            return new List<ConvertResult>();
        }

        /// <summary>
        /// 簡易図化可能かを返します。
        /// </summary>
        /// <returns>簡易図可能(true:可能/false:不可能)</returns>
        public virtual bool IsSimpleTileTarget()
        {
            return false;
        }

        /// <summary>
        /// 等値線作成処理
        /// </summary>
        /// <returns>変換結果</returns>
        public virtual IEnumerable<ConvertResult> MakeContour()
        {
            return new List<ConvertResult>();
        }

        /// <summary>
        /// 等値線変換可能種別を返します。
        /// </summary>
        /// <returns>変換可能種別</returns>
        public virtual CsvTypes[] GetContourCsvTypes()
        {
            return null;
        }
        /// <summary>
        /// 等値線変換可能かを返します。
        /// </summary>
        /// <returns>等値線変換可能(true:変換可能/false:変換不可能)</returns>
        public virtual bool IsContourTarget()
        {
            // A manager counts as a contour target exactly when it lists at least one
            // contour-capable type; the default null gives false.
            var csvTypes = this.GetContourCsvTypes();
            return (csvTypes != null && csvTypes.Length != 0);
        }

        /// <summary>
        /// 等値線ファイル絶対パスを返します。
        /// </summary>
        protected virtual string CreateContourFilePath(string filePath, string meshcode)
        {
            // A null or empty mesh code leaves the path as given; otherwise the code is added to
            // the file name before the extension, e.g. "out/depth.shp" with "M1" becomes
            // "out/depth_M1.shp".
            if (string.IsNullOrEmpty(meshcode))
            {
                return filePath;
            }

            var dir = Path.GetDirectoryName(filePath);
            var filename = Path.GetFileNameWithoutExtension(filePath) + "_" + meshcode;
            var ext = Path.GetExtension(filePath);

            return Path.Combine(dir, filename + ext);
        }


        /// <summary>
        /// 分割情報（出力モード）を元にMeshcodeDimensionを返す
        /// </summary>
        protected MeshcodeDimension GetDimension(FileSplitInfo.FileSplit split, string meshcode)
        {
            // Second-level output is checked before third-level, so if FileSplitInfo reports both,
            // the result is Second; First is the fallback when it reports neither.
            if (FileSplitInfo.IsOutputMesh2(split, meshcode))
            {
                return MeshcodeDimension.Second;
            }
            if (FileSplitInfo.IsOutputMesh3(split, meshcode))
            {
                return MeshcodeDimension.Third;
            }
            return MeshcodeDimension.First;
        }


        /// <summary>
        /// 形状変換処理
        /// </summary>
        /// <returns>変換結果</returns>
        public virtual List<ConvertResult> ConvertToShape()
        {
            return new List<ConvertResult>();
        }
        /// <summary>
        /// 形状変換可能種別を返します。
        /// </summary>
        /// <returns>形状変換可能種別</returns>
        public virtual CsvTypes[] GetShapeCsvTypes()
        {
            return null;
        }
        /// <summary>
        /// 形状変換可能かを返します。
        /// </summary>
        /// <returns>形状変換可能(true:変換可能/false:変換不可能)</returns>
        public virtual bool IsShapeTarget()
        {
            var csvTypes = this.GetShapeCsvTypes();
            return (csvTypes != null && csvTypes.Length != 0);
        }
        /// <summary>
        /// 深浅測量が使われているかを返す(出力設定で使用)
        /// </summary>
        /// <returns>true:使われている/=false:使われていない</returns>
        public virtual bool IsShapeUseDepthLegend()
        {
            return true;
        }


        /// <summary>
        /// タイル変換処理
        /// </summary>
        /// <returns>変換結果</returns>
        public virtual List<ConvertResult> ConvertToTile()
        {
            return new List<ConvertResult>();
        }
        /// <summary>
        /// タイル変換可能種別を返します。
        /// </summary>
        /// <returns>タイル変換可能種別</returns>
        public virtual CsvTypes[] GetTileCsvTypes()
        {
            return null;
        }
        /// <summary>
        /// タイル変換可能かを返します。
        /// </summary>
        /// <returns>タイル変換可能(true:変換可能/false:変換不可能)</returns>
        public virtual bool IsTileTarget()
        {
            var csvTypes = this.GetTileCsvTypes();
            return (csvTypes != null && csvTypes.Length != 0);
        }

        /// <summary>
        /// 一括変換処理
        /// </summary>
        /// <returns>変換結果</returns>
        public virtual List<ConvertResult> ConvertBatch()
        {
            List<ConvertResult> results = new List<ConvertResult>();

            // With tile output the progress range is split in half: shape conversion maps its
            // 0–100 onto 0–50 and tile conversion onto 50–100. Without tiles, shape conversion
            // uses the full range. Shape always runs first, and its results come before the tile
            // results.
            if (IsTileTarget())
            {
                // タイルが変換対象の場合は進捗率を50%固定に
                SetProgBatchInfo(0, 50);
                results.AddRange(this.ConvertToShape());

                // Example: a tile value of 40 under a plain 0/100 slice becomes 50 + 50 × 0.40 =
                // 70 in the outer notification.
                SetProgBatchInfo(50, 50);
                results.AddRange(this.ConvertToTile());
            }
            else
            {
                // 形状のみの変換対象の場合は進捗率を100%可変に
                SetProgBatchInfo(0, 100);
                results.AddRange(this.ConvertToShape());
            }

            return results;
        }
        /// <summary>
        /// 一括変換可能かを返します。
        /// </summary>
        /// <returns>一括変換可能(true:変換可能/false:変換不可能)</returns>
        public virtual bool IsBatchTarget()
        {
            // Every manager is a batch target unless a subclass overrides this.
            return true;
        }

        #endregion

        #region 非公開メソッド

        /// <summary>
        /// 浅水深変換のインスタンスを返す
        /// </summary>
        /// <returns>浅水深変換のインスタンス</returns>
        protected virtual Mesh2Shape GetMesh2ShapeInstance()
        {
            // The converter is handed this manager's CancelSource, so it is given the same source
            // that ConfirmCancel checks.
            return new Mesh2Shape(this.CancelSource);
        }

        /// <summary>
        /// 変換結果NGインスタンスを返します
        /// </summary>
        /// <param name="msg">メッセージ</param>
        /// <param name="description">付加情報</param>
        /// <returns>変換結果NGインスタンス</returns>
        protected ConvertResult CreateConvertResultNG(string msg, string description)
        {
            // A null message yields a null entry instead of an NG result.
            if (msg == null)
            {
                return null;
            }

            return new ConvertResult()
            {
                Result = ResultCode.NG,
                Message = string.Format("{0}({1})", msg, description),
            };
        }
        /// <summary>
        /// CSVエラー変換結果NGインスタンスを返します。
        /// </summary>
        /// <param name="error">CSVエラー情報</param>
        /// <param name="description">付加情報</param>
        /// <returns>変換結果NGインスタンス</returns>
        protected ConvertResult CreateConvertResultNG(CsvReadError error, string description)
        {
            // Result is not set here, so it stays at the NG default from BaseResult; the CSV error
            // line is carried into ErrorLine.
            return new ConvertResult()
            {
                Message = string.Format("{0}({1})", error.ErrorMessage, description),
                ErrorLine = error.ErrorLine,
            };
        }

        /// <summary>
        /// 変換結果OKインスタンスを返します。
        /// </summary>
        /// <param name="msg">メッセージ</param>
        /// <returns>変換結果OKインスタンス</returns>
        protected ConvertResult CreateConvertResultOK(string msg)
        {
            // A null message yields null instead of an OK result.
            if (msg == null)
            {
                return null;
            }

            return new ConvertResult()
            {
                Result = ResultCode.OK,
                Message = msg,
            };
        }

        /// <summary>
        /// 変換結果OKインスタンスリストを返します。
        /// </summary>
        /// <param name="files">変換ファイルリスト</param>
        /// <param name="type">ファイル変換タイプ名</param>
        /// <returns>変換結果OKインスタンスリスト</returns>
        protected List<ConvertResult> CreateConvertResultsOK(List<string> files, string type)
        {
            // Makes one OK result per file with the message "{type}データへ変換しました。[{file}]", e.g. type
            // "Shape" and "a.shp" give "Shapeデータへ変換しました。[a.shp]"; an empty file list gives an
            // empty list.
            return files.Select(f => CreateConvertResultOK(string.Format(ConvertedMesageFormat, type, f))).ToList();
        }

        /// <summary>
        /// OK、NGが定義された結果クラスリスト内にNGが存在するかを返します。
        /// </summary>
        /// <typeparam name="T">OK、NGが定義された結果クラス</typeparam>
        /// <param name="results">OK、NGが定義された結果クラスリスト</param>
        /// <returns>成否(true:正常/false:異常)</returns>
        protected bool IsOk<T>(List<T> results) where T : BaseResult
        {
            // Any result that is not OK makes the whole list fail; an empty list counts as OK.
            if (results.Any(r => r.Result != ResultCode.OK))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 例外(キャンセル)を投げます。
        /// </summary>
        protected void ConfirmCancel()
        {
            // Throws OperationCanceledException once cancellation has been requested; with no
            // CancelSource it does nothing.
            this.CancelSource?.Token.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// 進捗情報を通知する
        /// </summary>
        /// <param name="msg">進捗メッセージ</param>
        /// <param name="val">進捗情報</param>
        protected void NotifyProgress(string msg, int val)
        {
            // With no subscriber the notification is dropped, so a top-level manager reports
            // nothing until someone subscribes.
            if (this.RaiseProgress == null)
            {
                return;
            }

            string strMsg = null;
            // A null message stays null and gets no prefix; otherwise a non-empty progPrefix is
            // bracketed in front of it, e.g. prefix "P" and "done" give "[P]done".
            if (msg != null)
            {
                strMsg = !string.IsNullOrEmpty(this.progPrefix) ? string.Format("[{0}]", this.progPrefix) : string.Empty;
                strMsg += msg;
            }

            // 親クラスへ通知
            this.RaiseProgress(strMsg, val);
        }

        /// <summary>
        /// 進捗表示ハンドラ
        /// </summary>
        /// <param name="msg">メッセージ</param>
        /// <param name="val">進捗率</param>
        protected void ProgressHandler(string msg, int val)
        {
            // 「事務所フォルダ内の全てのデータ変換完了-XX%」で通知
            var tmpVal = this.progOffset + ((this.progRate) * (val / 100.0));
            // Maps a child's percentage in two stages, first into this manager's slice and then
            // into the batch slice. Example: progOffset 34, progRate 33.33 and a child value of 50
            // give tmpVal ≈ 50.67; with batch offset 50 and rate 50 that becomes 50 + 50 × 0.5067
            // ≈ 75.3, which the cast truncates to 75.
            var retVal = (int)(this.progBatchOffset + ((this.progBatchRate) * (tmpVal / 100.0)));

            // 親クラスへ通知
            this.NotifyProgress(msg, retVal);
        }

        /// <summary>
        /// 小管理ごとの進捗情報オフセットを設定します。
        /// </summary>
        /// <param name="msg">進捗メッセージ</param>
        /// <param name="offset">進捗情報オフセット</param>
        /// <param name="rate">進捗率</param>
        protected void SetProgInfo(string msg, double offset, double rate)
        {
            // The offset is rounded up, so a slice starting at 33.33 begins at 34; reporting 0
            // right afterwards announces the start of the new slice to the listeners.
            this.progOffset = Math.Ceiling(offset);
            this.progRate = rate;
            this.ProgressHandler(msg, 0);
        }

        /// <summary>
        /// 小管理ごとの進捗情報オフセットを設定します。進捗率は変えません。
        /// </summary>
        /// <param name="msg">進捗メッセージ</param>
        /// <param name="offset">進捗情報オフセット</param>
        protected void SetProgInfo(string msg, double offset)
        {
            // Keeps the rate from the previous SetProgInfo call, or 100 after InitProgInfo.
            this.SetProgInfo(msg, offset, this.progRate);
        }

        /// <summary>
        /// 一括変換進捗情報オフセットを設定します。
        /// </summary>
        /// <param name="offset">一括変換進捗情報オフセット</param>
        /// <param name="rate">一括変換進捗率</param>
        protected void SetProgBatchInfo(double offset, double rate)
        {
            // Also rounded up, while the rate is stored as given; nothing is sent here, and the
            // new mapping applies from the next ProgressHandler call.
            this.progBatchOffset = Math.Ceiling(offset);
            this.progBatchRate = rate;
        }

        /// <summary>
        /// 進捗情報を初期化する
        /// </summary>
        public void InitProgInfo()
        {
            // Restores the identity mapping so child values pass through unchanged; progPrefix is
            // left as it is.
            this.progOffset = 0.0;
            this.progRate = 100.0;

            this.progBatchOffset = 0.0;
            this.progBatchRate = 100.0;
        }

        #endregion
    }
}
