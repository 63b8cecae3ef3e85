/*
 * Manages a case folder whose definition file lists per-time mesh CSV files.
 * ValidateFolderStructure confirms that the CSV folder, the definition file and every listed CSV
 * exist. CheckFormat parses the definition file, then checks each referenced depth file in time
 * order, using a last-checked record to skip files that already passed and an error log for
 * details. ConvertToShape finds this folder's row in the metadata file and passes it to a
 * mesh-to-shape converter. Subclasses supply the definition file name, converter and file types;
 * here IsTargetFolder returns false, so this class alone claims no folder.
 */
using Progress;

namespace SinsuiCore.BuisinessLogic
{
    #region using
    using Common;
    using Files;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Config;
    using Converter.Mesh;
    using Entities;
    using Result;
    using LegendLib;
    using Converter;
    using Convert;
    #endregion

    /// <summary>
    /// ケースフォルダ管理クラス
    /// </summary>
    public class CsvCaseManager : CsvDataManager
    {
        /// <summary>
        /// Subclasses that do not override this report CsvBreakPoint as their data type.
        /// </summary>
        public override DataType SelectedDataType
        {
            get
            {
                return DataType.CsvBreakPoint;
            }
        }


        #region constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public CsvCaseManager(string folderPath)
            : base(folderPath)
        {
        }

        #endregion

        #region public methods

        /// <summary>
        /// 対象フォルダかの判定
        /// 対象：TP(数字)、BP(数字)
        /// </summary>
        /// <returns>対象なら<c>true</c>、それ以外なら<c>false</c></returns>
        public override bool IsTargetFolder()
        {
            // Always false here, so only a subclass that overrides this method can claim a folder.
            return false;
        }

        /// <summary>
        /// 出力対象ファイル一覧を検証する。
        /// </summary>
        /// <returns>検証結果</returns>
        public override FolderStructureResult ValidateFolderStructure()
        {
            // A SinsuiToolException thrown while reading the definition file becomes an error
            // result; other exceptions propagate to the caller.
            try
            {
                // Paths are stored relative to FolderPath, with the definition file first and then
                // the listed CSVs in the order the file gives them.
                List<string> files = new List<string>();

                // CSVフォルダ取得
                string csvFolderPath = GetCsvFolderPath(FolderPath);

                // フォルダ検証
                if (!Directory.Exists(csvFolderPath))
                {
                    return new FolderStructureResult()
                    {
                        ErrorMessage = string.Format("フォルダが存在しません。[{0}]", csvFolderPath),
                    };
                }

                // ファイル検証
                string defineFilePath = Path.Combine(FolderPath, GetDefFileName());
                // The definition file is looked for in FolderPath itself, while the files it lists
                // are looked for in the CSV folder.
                if (!File.Exists(defineFilePath))
                {
                    return new FolderStructureResult()
                    {
                        ErrorMessage = string.Format("ファイルが存在しません。[{0}]", defineFilePath),
                    };
                }
                // Example: FolderPath C:\d\BR1 and definition file C:\d\BR1\BREAK_POINT.CSV give
                // BREAK_POINT.CSV.
                files.Add(RelativeFilePath(FolderPath, defineFilePath));

                var csvCaseDefineFile = CreateCsvCaseDefineFileInstance(defineFilePath);
                // The check stops at the first missing file, and the partly built file list is
                // dropped with it.
                foreach (var np in csvCaseDefineFile.LoadDataCsvList())
                {
                    // ファイル検証
                    var filePath = Path.Combine(csvFolderPath, np);
                    if (!File.Exists(filePath))
                    {
                        return new FolderStructureResult()
                        {
                            ErrorMessage = string.Format("ファイルが存在しません。[{0}]", filePath),
                        };
                    }
                    files.Add(RelativeFilePath(FolderPath, filePath));
                }

                // Correct is set only when the definition file and every file it lists exist.
                return new FolderStructureResult()
                {
                    Result = FolderStructureResult.ResultCode.Correct,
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
        /// フォルダ下のCSVファイルの各種フォーマットをチェックする。
        /// </summary>
        /// <returns>チェック結果</returns>
        public override List<FormatCheckResult> CheckFormat()
        {
            // Results from the definition file and from every case file are gathered here and
            // returned, even when the run is cancelled part way.
            var results = new List<FormatCheckResult>();

            try
            {
                // The log is cleared first because WriteFormatCheckErrorLog appends to it. After
                // this, the log holds errors from this run only.
                ClearFormatCheckErrorLog();

                // CSVフォルダ取得
                string csvFolderPath = GetCsvFolderPath(FolderPath);
                // 進捗表示（標準出力表示）
                NotifyProgress(string.Format("{0}", csvFolderPath), 0);

                // フォルダ検証
                if (!Directory.Exists(csvFolderPath))
                {
                    results.Add(new FormatCheckResult(ResultCode.NG,
                        string.Format("フォルダが存在しません。[{0}]", csvFolderPath)));
                    return results;
                }

                //バイナリチェック情報ファイルの読み込み
                var lastCheckedInfoFile = new BinLastCheckedInfoFile(FolderPath);
                // Set only when a file newly passes, so the last-checked record is rewritten only
                // when it has changed.
                bool bUpdated = false;

                // ファイル検証
                string defineFilePath = Path.Combine(FolderPath, GetDefFileName());

                // 進捗表示（標準出力表示）
                NotifyProgress(string.Format("{0}", defineFilePath), 10);

                var csvCaseDefineFile = CreateCsvCaseDefineFileInstance(defineFilePath);
                // The definition file's own results go into the output whether or not they pass;
                // its case list is used only if it passes.
                var formatResults = csvCaseDefineFile.CheckFormat();
                results.AddRange(formatResults);

                // エラーが一つもない場合は、次の検証を行う。
                if (IsOk(formatResults))
                {
                    // 時刻でソート
                    var ts = csvCaseDefineFile.Entity.Cases.OrderBy(c => c.Time);

                    // Counts processed cases for progress. Example: with 4 cases, the third file
                    // reports 10 + (int)(90 * 2 / 4) = 55, so case progress runs from 10 up to
                    // below 100, and 100 is sent after the loop.
                    float itmesCnt = 0f;

                    foreach (var t in ts)
                    {
                        // Cancellation is checked before each file, so a cancel takes effect
                        // between files rather than inside one.
                        ConfirmCancel();

                        // 時刻⇒メッシュ：csv読込
                        var filePath = Path.Combine(csvFolderPath, t.FileName);
                        // 進捗表示（標準出力表示）
                        NotifyProgress(string.Format("{0}", filePath), 10 + (int)(90.0f * (itmesCnt++ / csvCaseDefineFile.Entity.Cases.Count)));

                        // A missing case file is recorded as NG and the loop moves on, unlike
                        // ValidateFolderStructure, which stops at the first missing file.
                        if (!File.Exists(filePath))
                        {
                            results.Add(new FormatCheckResult(ResultCode.NG,
                                "ファイルが存在しません。", filePath));
                            continue;
                        }

                        // The file object is created before the skip test because both branches
                        // use it.
                        var depthFile = CreateCsvDepthFileInstance(filePath);

                        // Files recorded as passed are not parsed again; the record is keyed by
                        // the file path together with 0.
                        if (!lastCheckedInfoFile.IsLastCheckedOK(filePath, 0))
                        {
                            var caseFormatResults = depthFile.CheckFormat();
                            if (IsOk(caseFormatResults))
                            {
                                results.AddRange(caseFormatResults);

                                // Only a fully passing file is recorded, so a file with errors is
                                // checked again on the next run.
                                lastCheckedInfoFile.AddCheckedOK(filePath, 0);

                                bUpdated = true;
                            }
                            else
                            {
                                // The full error list goes to the log before the on-screen list is
                                // shortened.
                                WriteFormatCheckErrorLog(caseFormatResults);
                                // 20件以上の場合は20件に切り詰める
                                if (caseFormatResults.Count > MaxFormatCheckErrorCount)
                                {
                                    // Keeps indexes 0 to 19, then adds an NG note that points to
                                    // the log. Example: 35 errors become 20 entries plus the note,
                                    // 21 in all.
                                    caseFormatResults = caseFormatResults
                                        .Where((r, idx) => idx < MaxFormatCheckErrorCount).ToList();
                                    caseFormatResults.Add(new FormatCheckResult(ResultCode.NG, string.Format("エラー上位{0}件表示。詳細はエラーログを確認してください。[{1}]", MaxFormatCheckErrorCount, GetErrorLogPath()), filePath));
                                }

                                results.AddRange(caseFormatResults);
                            }
                        }
                        else
                        {
                            // A skipped file is only passed through AppendRepresentMeshcode and
                            // reported with a plain OK result.
                            depthFile.AppendRepresentMeshcode<DepthMeshEntity>();
                            results.Add(new FormatCheckResult(ResultCode.OK, "正常", filePath));
                        }
                    }
                }
                // 進捗表示（標準出力表示）
                NotifyProgress(null, 100);

                if (bUpdated)
                {
                    // The record is saved only after the whole loop, so a cancelled run does not
                    // save newly passed files.
                    lastCheckedInfoFile.Write();
                }
            }
            catch (System.OperationCanceledException)
            {
            }

            return results;
        }

        /// <summary>
        /// フォルダ下のCSVファイルをシェープファイルに変換する
        /// </summary>
        /// <returns>変換結果</returns>
        public override List<ConvertResult> ConvertToShape()
        {
            var results = new List<ConvertResult>();

            // Set before the conversion starts, so the progress reported during it carries the GIS
            // prefix.
            progPrefix = "GIS";

            try
            {

                // メタデータファイルの検証
                var path = GetMetadataFileAbsPath();
                var csvMetadataFile = GetMetadataFileInstance(path);
                // The outcome of this check is not inspected; the parsed Entity is used directly
                // below.
                csvMetadataFile.CheckFormat();

                // The names are compared in upper case, so case is ignored. SingleOrDefault throws
                // InvalidOperationException if more than one row matches.
                var folderEntity = csvMetadataFile.Entity.Folders.SingleOrDefault(b => b.Name.ToUpper() == FolderName.ToUpper());

                if (folderEntity == null)
                {
                    results.Add(new ConvertResult
                    {
                        Message = $"メタデータにフォルダ説明行がありません。[{FolderPath}]",
                    });
                    return results;
                }

                // The legend paths come from SinsuiConfig: the flood depth legend path and the
                // flow speed entry of LegendCsvPaths.
                var mcInfo = new MeshConvertInfo
                {
                    SourceFolder = FolderPath,
                    FloodDepthLegendPath = SinsuiConfig.Instance.FloodDepthLegendCsvPath,
                    FlowSpeedLegendPath = SinsuiConfig.Instance.LegendCsvPaths[LegendType.FlowSpeed]
                };


                var mesh2Shape = GetMesh2ShapeInstance();
                try
                {
                    // The handler is attached just for this conversion, and the finally block
                    // detaches it even when the conversion throws or is cancelled.
                    mesh2Shape.RaiseProgress += ProgressHandler;
                    // A return value of -1 means failure. The write error, colour-file errors and
                    // mesh-read errors are then turned into NG results, each tagged with its file.
                    if (mesh2Shape.ConvertShape(mcInfo.SourceFolder, folderEntity,
                        mcInfo.FlowSpeedLegendPath,
                        mcInfo.FloodDepthLegendPath,
                        OutputMode) == -1)
                    {
                        if (mesh2Shape.WriteError != null)
                        {
                            results.Add(CreateConvertResultNG(mesh2Shape.WriteError, mcInfo.SourceFolder));
                        }
                        results.AddRange(mesh2Shape.ColorReadError.Select(c => CreateConvertResultNG(c, c.ErrorFile)));
                        results.AddRange(mesh2Shape.MeshReadErrors.Select(c => CreateConvertResultNG(c, c.ErrorFile)));
                    }

                    // チェックの結果、問題がない場合は、出力ファイル一覧のパスを返す
                    if (IsOk(results))
                    {
                        // The output file list is added as OK results only when IsOk accepts what
                        // has been collected so far.
                        results.AddRange(CreateConvertResultsOK(mesh2Shape.OutputFiles, "GIS"));
                    }
                }
                finally
                {
                    mesh2Shape.RaiseProgress -= ProgressHandler;
                }
            }
            catch (System.OperationCanceledException)
            {
            }
            return results;
        }

        /// <summary>
        /// 出力対象のCSVの種類を取得する。
        /// </summary>
        /// <returns>出力対象のCSVの種類</returns>
        public override GlobalValue.CsvTypes[] GetShapeCsvTypes()
        {
            // Returns a one-element array whose only entry is left at the enum's default value.
            return new GlobalValue.CsvTypes[1];
        }

        #endregion

        #region protected methods

        /// <summary>
        /// デファイルファイル名を取得する。
        /// </summary>
        /// <returns></returns>
        protected virtual string GetDefFileName()
        {
            // Subclasses override this to name their definition file, which is read from
            // FolderPath.
            return string.Empty;
        }
        #endregion
    }
}
