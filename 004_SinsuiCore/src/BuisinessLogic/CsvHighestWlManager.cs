/*
 * Validates, format-checks and converts to shapefiles the single HIGHESTWL.CSV file, which sits in
 * a subfolder named after the managed folder in upper case plus "_CSV". ValidateFolderStructure
 * can first check the two folder levels above. It then requires that subfolder and that file, and
 * reports the file as a relative path. CheckFormat and ConvertToShape each open a
 * BinToolCheckedInfoFile for FolderPath, skip work it records as already done, and write it back
 * at the end. Both catch OperationCanceledException and return whatever results were gathered up
 * to that point, leaving the record file unwritten.
 */
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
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
    /// 津波CSV[最大水位分布データ]処理クラス
    /// </summary>
    public class CsvHighestWlManager : CsvDataManager
    {
        #region 定数宣言

        /// <summary>津波_最大水位分布データ_格納フォルダ名の接尾辞</summary>
        private const string HighestWlCsvFolderNameSuffix = "_CSV";

        #endregion

        #region コンストラクタ

        /// <summary>
        ///　コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public CsvHighestWlManager(string folderPath) : base(folderPath)
        {
        }

        #endregion

        #region Overrideメソッド

        /// <summary>
        /// 解析対象フォルダ種類判定
        /// </summary>
        /// <returns>判定結果</returns>
        public override bool IsTargetFolder()
        {
            // True when the managed folder's own name, not its full path, matches the
            // HighestWlFolder pattern.
            return Constant.HighestWlFolder.IsMatch(FolderName);
        }

        /// <summary>
        /// 親フォルダ構成検証
        /// </summary>
        /// <returns>null: OK, Not null: NG</returns>
        public override string ValidateParentFolderStructure()
        {
            // 1階層上/2階層上のフォルダを取得
            string parentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, @"..")));
            // Path.GetFullPath resolves the ".." segments, so GetFileName returns real names: for
            // folder X under P under G, parentFolderName is P and parentFolderName2 is G.
            string parentFolderName2 = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, @"..", "..")));

            // The grandparent decides which parent names pass. Under a ShinsuiCodeFolder only the
            // L2 or L1 scale folders pass. Under a TsunamiCodeFolder the any-scale or free-name
            // folders pass. Any other grandparent fails.
            if (Constant.ShinsuiCodeFolder.IsMatch(parentFolderName2))
            {
                // 親フォルダが[Ｚ_シーン文字列]フォルダ
                if (Constant.WScaleL2Folder.IsMatch(parentFolderName) || Constant.WScaleL1Folder.IsMatch(parentFolderName))
                {
                    // 親フォルダが[確率規模]フォルダ
                }
                else
                {
                    // Failures are returned as text, not thrown, so callers treat any non-null
                    // string as the error message.
                    return string.Format("上位の確率規模フォルダ({0}|{1})が見つかりません。フォルダ構成を確認してください。", Constant.WScaleL2Folder.Name, Constant.WScaleL1Folder.Name);
                }
            }
            else if (Constant.TsunamiCodeFolder.IsMatch(parentFolderName2))
            {
                // 親フォルダが[津波_コード値]フォルダ
                if (Constant.WScaleAnyFolder.IsMatch(parentFolderName) || Constant.WScaleFreeFolder.IsMatch(parentFolderName))
                {
                    // 親フォルダが[確率規模or実績or）その他計画フォルダ
                }
                else
                {
                    // Folder-name samples in these messages have each '0' replaced by 'x', so the
                    // digits read as placeholders.
                    return string.Format("上位の確率規模、実績、その他計画フォルダ({0}|半角英数12文字以内)が見つかりません。フォルダ構成を確認してください。", Constant.WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x'));
                }
            }
            else
            {
                // Reached when the grandparent matches neither data folder pattern, whatever the
                // parent is called.
                return string.Format("上位のデータ保存フォルダ({0}|{1})が見つかりません。フォルダ構成を確認してください。", Constant.ShinsuiCodeFolder.GetFolderNameSample().Replace('0', 'x'), Constant.TsunamiCodeFolder.GetFolderNameSample().Replace('0', 'x'));
            }

            // 上記以外は検証OK
            return null;
        }

        /// <summary>
        /// フォルダ構成検証
        /// </summary>
        /// <param name="isSelectFolder">true:指定した親フォルダ, false:指定したフォルダ</param>
        /// <returns>検証結果</returns>
        public override FolderStructureResult ValidateFolderStructure(bool isSelectFolder)
        {
            // Checks run in order and the first failure is returned, so a missing subfolder is
            // reported before a missing file. Only SinsuiToolException is turned into an error
            // result; other exceptions propagate to the caller.
            try
            {
                // 対象ファイル
                List<string> files = new List<string>();

                // 親フォルダ構成検証
                if (isSelectFolder)
                {
                    // The ancestor hierarchy is checked only when the user picked a parent folder
                    // (isSelectFolder true); a directly chosen folder skips this step.
                    string errorMessage = this.ValidateParentFolderStructure();
                    if (errorMessage != null)
                    {
                        return new FolderStructureResult()
                        {
                            ErrorMessage = errorMessage
                        };
                    }
                }

                //// [最大水位分布データ]フォルダの検証

                // [最大水位_CSV]フォルダが存在するか
                string highestwlCsvFolderPath = this.GetHighestWlCsvFolderPath();
                // The subfolder name comes from FolderName in upper case, so a folder ...\abc must
                // contain ABC_CSV.
                if (!Directory.Exists(highestwlCsvFolderPath))
                {
                    return new FolderStructureResult()
                    {
                        ErrorMessage = string.Format("フォルダが存在しません。[{0}]", highestwlCsvFolderPath)
                    };
                }

                // [HIGHESTWL.CSV]ファイルが存在するか
                string highestwlCsvFilePath = this.GetHighestWlCsvFilePath();
                if (!File.Exists(highestwlCsvFilePath))
                {
                    return new FolderStructureResult()
                    {
                        ErrorMessage = string.Format("ファイルが存在しません。[{0}]", highestwlCsvFilePath)
                    };
                }
                // Files holds at most this one entry, stored as returned by GetRelativeFilePath
                // rather than as the absolute path checked above.
                files.Add(this.GetRelativeFilePath(highestwlCsvFilePath));

                // Only this return sets Result to ResultCode.OK; the error returns set just
                // ErrorMessage.
                return new FolderStructureResult()
                {
                    Result = ResultCode.OK,
                    Files = files
                };
            }
            catch (SinsuiToolException ex)
            {
                return new FolderStructureResult()
                {
                    ErrorMessage = ex.ErrorMessage
                };
            }
        }

        /// <summary>
        /// フォーマットチェック
        /// </summary>
        /// <returns>結果</returns>
        public override FormatCheckResult CheckFormat()
        {
            // Created outside the try so that a cancellation still returns the entries added
            // before it.
            var result = new FormatCheckResult();
            try
            {
                // エラーログ初期化
                this.ClearFormatCheckErrorLog();

                // 進捗イベント通知(開始)
                this.NotifyProgress(this.GetHighestWlCsvFolderPath(), 0);

                // CSVツールチェック済み情報ファイル取得
                BinToolCheckedInfoFile binToolCheckedInfoFile = new BinToolCheckedInfoFile(this.FolderPath);

                // 中断判定
                this.ConfirmCancel();

                //// 最大水位チェック

                // [HIGHESTWL.CSV]ファイル取得
                string highestWlCsvFilePath = this.GetHighestWlCsvFilePath();
                // Each call builds a fresh CsvHighestWlFile for the path; no instance is shared
                // with ConvertToShape.
                CsvHighestWlFile highestWlCsvFile = this.CreateHighestWlFileInstance(highestWlCsvFilePath);

                // 進捗イベント通知
                this.NotifyProgress(highestWlCsvFilePath, 0);

                // The checked-info file records files that passed before, keyed by path and index
                // 0. For a recorded file the full check is skipped; only the representative mesh
                // code is appended, and the file is reported as OK.
                if (!binToolCheckedInfoFile.IsLastCheckOK(highestWlCsvFilePath, 0))
                {
                    // フォーマットチェック
                    List<FormatCheckResultInfo> resultInfos = highestWlCsvFile.CheckFormat();
                    // Passing files are recorded with AddCheckOK, so the next run takes the
                    // shortcut branch. Failing files get the complete list written to the error
                    // log, while the result receives a limited set of errors together with the
                    // full error count.
                    if (this.IsOK(resultInfos))
                    {
                        // チェックOK
                        result.AddInfos(resultInfos, highestWlCsvFile.FormatCheckErrorCount);
                        binToolCheckedInfoFile.AddCheckOK(highestWlCsvFilePath, 0);
                    }
                    else
                    {
                        // チェックNG
                        this.WriteFormatCheckErrorLog(resultInfos, highestWlCsvFile.FormatCheckErrorCount, highestWlCsvFilePath);
                        result.AddInfos(this.GetLimitFormatCheckErrors(resultInfos, highestWlCsvFile.FormatCheckErrorCount, highestWlCsvFilePath), highestWlCsvFile.FormatCheckErrorCount);
                    }
                }
                else
                {
                    //// 代表点付加処理

                    // 代表点の格納対象メッシュを選択
                    highestWlCsvFile.AppendRepresentMeshcode<HighestWlMeshEntity>();

                    // チェック済みは正常とする
                    result.AddInfo(new FormatCheckResultInfo(ResultCode.OK, "正常", highestWlCsvFilePath));
                }

                // 進捗イベント通知
                this.NotifyProgress(null, 100);

                // CSVツールチェック済み情報ファイルを更新
                binToolCheckedInfoFile.Write();
            }
            catch (OperationCanceledException)
            {
                // 中断
            }
            // On cancellation the Write call above is skipped, so OK marks added during this run
            // are not saved.
            return result;
        }

        /// <summary>
        /// 生成対象のシェープCSV種類取得
        /// </summary>
        /// <returns>生成対象のシェープCSV種類（生成順）</returns>
        public override GlobalValue.CsvType[] GetShapeCsvTypes()
        {
            // Holds one entry, so HighestWl is the only shape CSV type generated for this folder.
            return new GlobalValue.CsvType[]
            {
                GlobalValue.CsvType.HighestWl,
            };
        }

        /// <summary>
        /// メッシュCSVKML変換用のインスタンス作成
        /// </summary>
        /// <param name="cancel">中断判定</param>
        /// <returns>メッシュCSVKML変換用のインスタンス</returns>
        private Mesh2Shape CreateMesh2ShapeInstance(CancellationTokenSource cancel)
        {
            // Uses the same Mesh2ShapeTsunami converter as CsvKensakuTsunamiManager, bound to the
            // manager's cancellation source.
            return new Mesh2ShapeTsunami(cancel);
        }

        /// <summary>
        /// Shape変換
        /// </summary>
        /// <returns>結果</returns>
        public override ConvertResult ConvertToShape()
        {
            // Accumulates OK and NG entries. It is returned as-is on cancellation, and stays empty
            // when no representative mesh code is found.
            var result = new ConvertResult();
            try
            {
                Mesh2Shape mesh2Shape = this.CreateMesh2ShapeInstance(this.CancelSource);

                // CSVツールチェック済み情報ファイル取得
                BinToolCheckedInfoFile binToolCheckedInfoFile = new BinToolCheckedInfoFile(this.FolderPath);

                this.progPrefix = "GIS";   // GIS処理であることの印

                try
                {
                    // Subscribed inside the inner try so the finally always unsubscribes. Removing
                    // a newly built delegate works because delegates to the same method and target
                    // compare equal.
                    mesh2Shape.RaiseProgress += new Converter.Converter.RaiseProgressCallback(this.ProgressHandler);

                    // [HIGHESTWL.CSV]ファイル取得
                    string highestWlCsvFilePath = this.GetHighestWlCsvFilePath();

                    // 中断判定
                    this.ConfirmCancel();

                    // 進捗イベント通知
                    this.NotifyProgress(highestWlCsvFilePath, 0);

                    // The representative mesh code taken from this file keys the conversion
                    // record; when it comes back null, nothing is converted or reported.
                    CsvHighestWlFile highestWlCsvFile = this.CreateHighestWlFileInstance(highestWlCsvFilePath);

                    // 代表メッシュの格納対象メッシュを取得
                    string representedMeshcode = highestWlCsvFile.GetRepresentMeshcode<HighestWlMeshEntity>();

                    //// 最大水位シェープ変換

                    if (representedMeshcode != null)
                    {
                        // 変換済みメッシュCSVの情報を取得
                        var dependenceFiles = binToolCheckedInfoFile.GetLastConvertOK(highestWlCsvFilePath,
                                                                                        0,
                                                                                        ToolConvertedType.Shape,
                                                                                        0,
                                                                                        this.OutputMode,
                                                                                        representedMeshcode);
                        // An empty list means no earlier conversion is recorded for this file,
                        // output mode and representative mesh code. The old output is then deleted
                        // and the conversion runs again.
                        if (dependenceFiles.Count == 0)
                        {
                            // 出力済みファイル削除
                            mesh2Shape.DeleteHighestwlShape(highestWlCsvFilePath,
                                                            this.FolderPath);

                            // 変換処理
                            if (mesh2Shape.ConvertHighestwlShape(highestWlCsvFilePath,
                                                                 this.FolderPath,
                                                                 this.OutputMode,
                                                                 representedMeshcode) == -1)
                            {
                                // 書き込みエラー
                                if (mesh2Shape.WriteError != null)
                                {
                                    // A return of -1 marks failure. The writer error, if present,
                                    // becomes an NG entry and no conversion record is added, so
                                    // the next run retries.
                                    result.AddInfo(this.CreateConvertResultNG(mesh2Shape.WriteError, highestWlCsvFilePath));
                                }

                                // メッシュCSV読み込みエラー
                                result.AddInfos(mesh2Shape.MeshReadErrors.Select(e =>
                                {
                                    // Each mesh read error is reported against the file it names
                                    // rather than against HIGHESTWL.CSV.
                                    return this.CreateConvertResultNG(e, e.ErrorFile);
                                }).ToList());
                            }
                            else
                            {
                                //  変換済み情報
                                binToolCheckedInfoFile.AddConvertShapeOK(highestWlCsvFilePath, 0, ToolConvertedType.Shape, 0, mesh2Shape.ShapeFiles);

                                // OK
                                result.AddInfos(this.CreateConvertResultsOK(mesh2Shape.OutputFiles, "GIS"));
                            }

                            TestLog.Memory(highestWlCsvFilePath);
                        }
                        else
                        {
                            // 変換済みの出力済みファイルリストを作成（シェープファイルは拡張子を無視）
                            List<string> outputFilePaths = new List<string>();
                            // Earlier output is reused. Each recorded path loses its extension and
                            // duplicates are dropped, so x.shp, x.shx and x.dbf in one folder
                            // collapse to a single entry x.
                            foreach (var item in dependenceFiles)
                            {
                                // 拡張子を無視したパスをOK判定としたパスに追加
                                string withoutExtPath = Path.Combine(Path.GetDirectoryName(item),
                                                                       Path.GetFileNameWithoutExtension(item));
                                if (!outputFilePaths.Contains(withoutExtPath))
                                {
                                    outputFilePaths.Add(withoutExtPath);
                                }
                            }
                            // OK
                            result.AddInfos(this.CreateConvertResultsOK(outputFilePaths, "GIS"));
                        }
                    }

                }
                finally
                {
                    // Runs on success, failure or cancellation, so the handler never stays
                    // attached to the converter; GC.Collect then follows every conversion attempt.
                    mesh2Shape.RaiseProgress -= new Converter.Converter.RaiseProgressCallback(this.ProgressHandler);

                    // ガベージコレクション実行
                    GC.Collect();
                }

                // CSVツールチェック済み情報ファイルを更新
                binToolCheckedInfoFile.Write();
            }
            catch (OperationCanceledException)
            {
                // 中断
            }
            // On cancellation the Write call above is skipped, so conversion records added in this
            // run are lost and that work is redone next time.
            return result;
        }

        #endregion

        #region privateメソッド

        /// <summary>
        /// [最大水位_CSV]フォルダパス取得
        /// </summary>
        /// <returns>[最大水位_CSV]フォルダパス</returns>
        private string GetHighestWlCsvFolderPath()
        {
            // Joins FolderPath, the upper-cased folder name and the suffix: for FolderPath ...\abc
            // the result is ...\abc\ABC_CSV.
            return Path.Combine(this.FolderPath, string.Format("{0}{1}", this.FolderName.ToUpper(), CsvHighestWlManager.HighestWlCsvFolderNameSuffix));
        }

        /// <summary>
        /// [HIGHESTWL.CSV]ファイルパス取得
        /// </summary>
        /// <returns>[HIGHESTWL.CSV]ファイルパス</returns>
        private string GetHighestWlCsvFilePath()
        {
            // Validation, format check and conversion all derive the file path here, so they
            // always look at the same file.
            return Path.Combine(this.GetHighestWlCsvFolderPath(), "HIGHESTWL.CSV");
        }

        /// <summary>
        /// [HIGHESTWL.CSV]用のインスタンス作成
        /// </summary>
        /// <param name="filePath">最大水位ファイルパス</param>
        /// <returns>[HIGHESTWL.CSV]用のインスタンス</returns>
        private CsvHighestWlFile CreateHighestWlFileInstance(string filePath)
        {
            // Each call creates a separate CsvHighestWlFile.
            return new CsvHighestWlFile(filePath);
        }

        #endregion
    }
}
