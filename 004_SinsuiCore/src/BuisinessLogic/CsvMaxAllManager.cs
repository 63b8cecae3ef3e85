/*
 * Manages one MAXALL result folder. It checks that the maximum-depth CSV exists and, for the L2
 * scale, the time CSV as well, format-checks them, and turns them into simple check tiles, contour
 * CSVs, shapefiles and zoomed tile images. Each public operation opens the folder's
 * BinLastCheckedInfoFile, skips any source whose earlier check or conversion is already recorded
 * as OK, records new successes, and writes the record back only when something changed. The depth
 * CSV is always handled first; the time CSV follows only when GetScaleType returns L2. Each
 * converter gets ProgressHandler attached for its step and detached in finally, and a cancellation
 * ends a method quietly with the results gathered up to that point.
 */
namespace SinsuiCore.BuisinessLogic
{
    #region インポート
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using IO = System.IO;

    using Common;
    using BuisinessLogic.Entities;
    using BuisinessLogic.Files;
    using BuisinessLogic.Result;
    using BuisinessLogic.Convert;
    using Config;
    using Converter.Mesh;
    using Converter.Contour;
    using MeshLib;
    using MeshLib.Entity;
    using Utility;
    using Tile;
    using Tile.Entity;
    using LegendLib;
    #endregion

    /// <summary>
    /// CSV最大水深フォルダ管理クラス
    /// </summary>
    public class CsvMaxAllManager : CsvDataManager
    {
        #region クラス変数

        /// <summary>
        /// Compared with the upper-cased last segment of FolderPath, so folders named maxall or
        /// MaxAll also match. The constant itself must stay upper case, or no folder name could
        /// ever equal it.
        /// </summary>
        public const string RootFolderName = "MAXALL";
        // コンターフォルダ名
        public static string MaxAllContourFolderName = "MAXALL_CSV";
        // コンターファイル名
        public static string MaxAllContourFileName = "MAXALL_CONTOUR.csv";
        // 道路閉塞継続時間コンターファイル名
        public static string MaxAllTimeContourFileName = "MAXALL_TIME_CONTOUR.csv";

        // シェイプフォルダ名
        public static string ShapeFolderName = "MAXALL_SHAPE";
        // コンターシェイプファイル名
        public static string ShapeContourFileName = "MAXALL_CONTOUR";
        // 道路閉塞継続時間コンターシェイプファイル名
        public static string ShapeTimeContourFileName = "MAXALL_TIME_CONTOUR";
        // メッシュシェイプファイル名
        public static string ShapeMeshFileName = "MAXALL";

        #endregion

        #region プロパティ

        /// <summary>
        /// Always reports CsvMaxAll, whatever the folder actually contains.
        /// </summary>
        public override DataType SelectedDataType
        {
            get { return DataType.CsvMaxAll; }
        }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// Only forwards the path to CsvDataManager and declares no instance fields of its own.
        /// Every operation therefore re-reads the CSVs and the check record from disk.
        /// </summary>
        public CsvMaxAllManager(string folderPath) : base(folderPath)
        {
        }

        #endregion

        #region 基本

        #region 公開メソッド

        /// <summary>
        /// 管理対象のフォルダかを判定する
        /// </summary>
        /// <returns></returns>
        public override bool IsTargetFolder()
        {
            // GetFileName returns the last path segment. So D:\a\OFFICIAL\maxall matches, while
            // D:\a\MAXALL2 does not, and a path ending in a separator yields an empty name that
            // never matches.
            return IO.Path.GetFileName(FolderPath).ToUpper().Equals(RootFolderName);
        }

        /// <summary>
        /// 配下のファイルがTOOL出力の構成であるかを判定する
        /// </summary>
        /// <returns></returns>
        public override FolderStructureResult ValidateFolderStructure()
        {
            // Collects the required files found, as paths relative to FolderPath. The list is
            // returned only when every check below passes.
            var files = new List<string>();
            // A scale of None stops validation at once. The CSV folder and the L2 decision below
            // both depend on the scale.
            var scale = GetScaleType();
            if (ScaleType.None == scale)
            {
                return new FolderStructureResult()
                {
                    ErrorMessage = "確率規模フォルダが存在しません。",
                };
            }

            // The first missing item ends validation with that single message, so several problems
            // are reported one per call rather than all together.
            var csvFolder = GetCsvFolderPath(FolderPath);
            if (!IO.Directory.Exists(csvFolder))
            {
                return new FolderStructureResult()
                {
                    ErrorMessage = string.Format("フォルダが存在しません。[{0}]", csvFolder),
                };
            }

            // MaxAllファイルの存在チェック
            var maxAllFile = IO.Path.Combine(csvFolder, CsvMaxAllFile.FileName);
            // The depth CSV is required at every scale.
            if (!IO.File.Exists(maxAllFile))
            {
                return new FolderStructureResult()
                {
                    ErrorMessage = string.Format("ファイルが存在しません。[{0}]", maxAllFile),
                };
            }
            // Stored through the base helper RelativeFilePath, relative to FolderPath rather than
            // as an absolute path.
            files.Add(RelativeFilePath(FolderPath, maxAllFile));

            // MaxAllTimeファイルの存在チェック
            if (scale == ScaleType.L2)
            {
                // Only the L2 scale also requires the time CSV. For other scales, its presence or
                // absence is never looked at.
                var timeFile = IO.Path.Combine(csvFolder, CsvMaxAllTimeFile.FileName);
                if (!IO.File.Exists(timeFile))
                {
                    return new FolderStructureResult()
                    {
                        ErrorMessage = string.Format("ファイルが存在しません。[{0}]", timeFile),
                    };
                }
                files.Add(RelativeFilePath(FolderPath, timeFile));
            }

            // Result is set only on this success path. The error returns above leave it at its
            // default value and carry only ErrorMessage.
            return new FolderStructureResult()
            {
                Result = FolderStructureResult.ResultCode.Correct,
                Files = files,
            };
        }

        /// <summary>
        /// ファイルを正規チェックする
        /// </summary>
        /// <returns></returns>
        public override List<FormatCheckResult> CheckFormat()
        {
            // Results accumulate across both files. If a cancel happens, the catch at the end
            // swallows the OperationCanceledException and the list is returned as it stood.
            var results = new List<FormatCheckResult>();
            try
            {
                // Runs before any WriteFormatCheckErrorLog call below, so the entries logged for
                // either file are written after the clear.
                ClearFormatCheckErrorLog();
                // スケールの取得
                var scale = GetScaleType();
                // CSVフォルダの存在チェック
                var csvFolder = GetCsvFolderPath(FolderPath);
                // Progress reports 0 for the folder, 10 for the depth CSV, 50 for the time CSV,
                // and finally 100 with a null name.
                NotifyProgress(string.Format("{0}", csvFolder), 0);
                // Unlike ValidateFolderStructure, a missing folder here becomes an NG
                // FormatCheckResult instead of an error message, and no file is examined.
                if (!IO.Directory.Exists(csvFolder))
                {
                    // CSVフォルダがなければ終了
                    results.Add(new FormatCheckResult(ResultCode.NG, string.Format("フォルダが存在しません。[{0}]", csvFolder)));
                    return results;
                }

                // 管理ファイルの読み込み
                var lastCheckInfo = new BinLastCheckedInfoFile(FolderPath);
                // Set only when a new pass is recorded, so the record file is rewritten only when
                // its content actually changes.
                var isChanged = false;

                // A cancel seen at this point surfaces as the OperationCanceledException caught at
                // the end of the method, skipping all later steps and the record write.
                ConfirmCancel(); // キャンセルされていないか確認

                // MaxAllファイルの正規性チェック
                var maxAllFile = IO.Path.Combine(csvFolder, CsvMaxAllFile.FileName);
                NotifyProgress(string.Format("{0}", maxAllFile), 10);
                // The same CsvMaxAllFile instance serves both branches: the full check runs on it,
                // and the cached branch calls AppendRepresentMeshcode on it.
                var maxAllCsv = new CsvMaxAllFile(maxAllFile);
                // When the record already holds a Format pass for this path, the full check is
                // skipped. In that case only AppendRepresentMeshcode runs with DepthMeshEntity,
                // and a single OK entry is reported. How a changed file is detected is up to
                // BinLastCheckedInfoFile.
                if (!lastCheckInfo.IsLastCheckedOK(maxAllFile, (int)CheckType.Format))
                {
                    // Returns a list of FormatCheckResult entries. IsOk judges the whole list to
                    // decide whether the file passed.
                    var ret = maxAllCsv.CheckFormat();
                    if (IsOk(ret))
                    {
                        // 正常
                        results.AddRange(ret);
                        // Remembering the pass means the next CheckFormat takes the cached branch
                        // for this file.
                        lastCheckInfo.AddCheckedOK(maxAllFile, (int)CheckType.Format);
                        isChanged = true;
                    }
                    else
                    {
                        // The log receives the complete list before truncation, so every error
                        // stays available there even though the display is cut.
                        WriteFormatCheckErrorLog(ret);
                        // エラー上位20件表示
                        if (ret.Count > 20)
                        {
                            // Keeps indexes 0 to 19 and appends one NG summary that names the log
                            // path. A list of 35 errors becomes 21 entries, while a list of
                            // exactly 20 is shown whole with no summary.
                            ret = ret.Where((R, idx) => idx < 20).ToList();
                            ret.Add(new FormatCheckResult(ResultCode.NG, string.Format("エラー上位{0}件表示。詳細はエラーログを確認してください。[{1}]", 20, GetErrorLogPath()), maxAllFile));
                        }
                        results.AddRange(ret);
                    }
                }
                else
                {
                    // 代表メッシュコードの付与(TOOLの出力したCSVは付与されているはず)
                    maxAllCsv.AppendRepresentMeshcode<DepthMeshEntity>();

                    // 正常
                    results.Add(new FormatCheckResult(ResultCode.OK, "正常", maxAllFile));
                }

                // MaxAllTimeファイルの正規性チェック
                if (scale == ScaleType.L2)
                {
                    // The time CSV is only considered at the L2 scale, as in
                    // ValidateFolderStructure.
                    ConfirmCancel(); // キャンセルされていないか確認
                    // MaxAllTimeファイルの読み込み
                    var maxAllTimeFile = IO.Path.Combine(csvFolder, CsvMaxAllTimeFile.FileName);
                    NotifyProgress(string.Format("{0}", maxAllTimeFile), 50);
                    // A missing time file adds an NG entry but does not stop the method, so the
                    // depth result stands and the record can still be written.
                    if (!IO.File.Exists(maxAllTimeFile))
                    {
                        results.Add(new FormatCheckResult(ResultCode.NG, "ファイルが存在しません。", maxAllTimeFile));
                    }
                    else
                    {
                        // Same cache-or-check pattern as the depth file; TimeMeshEntity selects
                        // the row type when the check is skipped.
                        var maxAllTimeCsv = new CsvMaxAllTimeFile(maxAllTimeFile);
                        // A recorded Format pass for the time path bypasses the full check,
                        // exactly as for the depth file.
                        if (!lastCheckInfo.IsLastCheckedOK(maxAllTimeFile, (int)CheckType.Format))
                        {
                            var ret = maxAllTimeCsv.CheckFormat();
                            if (IsOk(ret))
                            {
                                // 正常
                                results.AddRange(ret);
                                lastCheckInfo.AddCheckedOK(maxAllTimeFile, (int)CheckType.Format);
                                isChanged = true;
                            }
                            else
                            {
                                WriteFormatCheckErrorLog(ret);
                                // エラー上位20件表示
                                if (ret.Count > 20)
                                {
                                    // Same cut to the first 20 entries plus one summary line as
                                    // for the depth file; the full list has already gone to the
                                    // log.
                                    ret = ret.Where((R, idx) => idx < 20).ToList();
                                    ret.Add(new FormatCheckResult(ResultCode.NG, string.Format("エラー上位{0}件表示。詳細はエラーログを確認してください。[{1}]", 20, GetErrorLogPath()), maxAllTimeFile));
                                }
                                results.AddRange(ret);
                            }
                        }
                        else
                        {
                            // 代表メッシュコードの付与(TOOLの出力したCSVは付与されているはず)
                            maxAllTimeCsv.AppendRepresentMeshcode<TimeMeshEntity>();

                            // The cached path reports one OK entry, while the full check passes
                            // through its own result list.
                            results.Add(new FormatCheckResult(ResultCode.OK, "正常", maxAllTimeFile));
                        }
                    }
                }
                // 進捗情報のクリア
                NotifyProgress(null, 100);

                // Reached only when no cancel occurred. A cancel after one file passed therefore
                // leaves that pass unrecorded on disk for this run.
                if (isChanged)
                {
                    // 管理ファイルへの書出し
                    lastCheckInfo.Write();
                }
            }
            catch (OperationCanceledException)
            {
            }
            // On a cancel, this returns whatever entries were added before the cancel was raised.
            return results;
        }

        /// <summary>
        /// 簡易タイルファイルを作成する
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<ConvertResult> MakeSimpleTile()
        {
            // One OK entry is added per file whose tiles exist or were created; empty data adds
            // none.
            var results = new List<ConvertResult>();
            try
            {
                // One Mesh2SimpleTile serves both files. ProgressHandler is attached and detached
                // separately around each file, so an exception in one step cannot leave it
                // subscribed.
                var converter = new Mesh2SimpleTile(CancelSource);
                // 管理情報
                var lastConvertInfo = new BinLastCheckedInfoFile(FolderPath);
                // 変更フラグ
                var isChanged = false;
                // スケールの取得
                var scale = GetScaleType();
                // prog is the running percentage and delta is each file's share: 100 when only the
                // depth CSV is processed, or 50 each when L2 adds the time CSV.
                var prog = 0d;
                var delta = scale == ScaleType.L2 ? 50 : 100;

                try
                {
                    // イベントハンドラ登録
                    converter.RaiseProgress += ProgressHandler;

                    // MaxAllファイルの変換
                    var maxAllPath = IO.Path.Combine(GetCsvFolderPath(FolderPath), CsvMaxAllFile.FileName);
                    // Shows the file name at the current percentage before deciding whether any
                    // work is needed.
                    SetProgInfo(maxAllPath, prog);
                    // 書出しファイルパス
                    var outPath = GetSimpleTileFolderPath(maxAllPath);

                    // A record matching the Format check, SimpleTile conversion and mesh output
                    // unit means the tiles already exist. The existing folder is reported without
                    // touching the CSV.
                    if (lastConvertInfo.IsLastConvertedOK(maxAllPath, (int)CheckType.Format, LastConvertedType.SimpleTile, (int)OutputUnit.Mesh))
                    {
                        // 進捗更新
                        SetProgInfo(null, prog, delta);
                        prog += delta;

                        // 作成済みフォルダパスの作成
                        results.Add(CreateConvertResultOK(string.Format("簡易タイルを作成しました。[{0}]", outPath)));
                    }
                    else
                    {
                        // Cancel is checked before loading the CSV, because loading and tile
                        // generation are the costly part.
                        ConfirmCancel(); // キャンセルされていないか確認

                        // 進捗更新
                        SetProgInfo(null, prog, delta);
                        // The whole share is added before conversion starts, so a later empty-data
                        // case needs no separate progress step.
                        prog += delta;

                        // Bundles what the converter needs: the tile type, the output folder from
                        // GetSimpleTileFolderPath, the depth tile meshes, and a LegendManager
                        // built from the configured flood-depth legends.
                        var info = new MeshTileInfo()
                        {
                            // タイルタイプ
                            Type = MeshTileType.MaxAll,
                            // タイル出力フォルダパス
                            OutputFolderPath = outPath,
                            // データメッシュ情報リスト
                            Meshs = new CsvMaxAllFile(maxAllPath).LoadFloodDepthTileMeshEntities(),
                            // 凡例テーブル
                            Legman = new LegendManager(SinsuiConfig.Instance.FloodDepthLegends),
                        };

                        // An empty CSV produces no tiles, no record entry and no result line. The
                        // step ends silently with progress already advanced.
                        if (info.Meshs.Count > 0)
                        {
                            MeshCodeInfo min;
                            MeshCodeInfo max;
                            // min and max are the extreme mesh codes of the loaded data and bound
                            // the area that ConvertMeshSimpleTile renders.
                            TileUtility.GetMinMaxMeshCodeInfo(info.Meshs, out min, out max);
                            // The returned file list is recorded together with the flood-depth
                            // legend CSV path under the SimpleTile kind.
                            var files =  converter.ConvertMeshSimpleTile(min, max, info);
                            // 作成完了
                            lastConvertInfo.AddConvertedOK(maxAllPath, (int)CheckType.Format, LastConvertedType.SimpleTile, (int)OutputUnit.Mesh, files, SinsuiConfig.Instance.FloodDepthLegendCsvPath);
                            isChanged = true;
                            results.Add(CreateConvertResultOK(string.Format("簡易タイルを作成しました。[{0}]", info.OutputFolderPath)));

                            // After TestLog.Memory receives the source path, the mesh list is
                            // cleared. The GC.Collect in finally can then reclaim the entries.
                            TestLog.Memory(maxAllPath);
                            info.Meshs.Clear();
                        }
                    }
                }
                finally
                {
                    // イベントハンドラ解除
                    converter.RaiseProgress -= ProgressHandler;

                    // Forcing a collection after each file keeps the previous file's large mesh
                    // list from lingering while the next one loads.
                    GC.Collect();
                }

                // L2タイルファイルの変換
                if (scale == ScaleType.L2)
                {
                    // The same converter instance is reused. The handler is attached again because
                    // the previous finally removed it.
                    try
                    {
                        // イベントハンドラ登録
                        converter.RaiseProgress += ProgressHandler;

                        // タイムファイルの変換
                        var timePath = IO.Path.Combine(GetCsvFolderPath(FolderPath), CsvMaxAllTimeFile.FileName);
                        // Progress continues from where the depth file left it, normally 50.
                        SetProgInfo(timePath, prog);
                        // 書出しファイルパス
                        var outPath = GetSimpleTileFolderPath(timePath);

                        // Same cache test as the depth file, keyed by the time CSV path.
                        if (lastConvertInfo.IsLastConvertedOK(timePath, (int)CheckType.Format, LastConvertedType.SimpleTile, (int)OutputUnit.Mesh))
                        {
                            // 進捗更新
                            SetProgInfo(null, prog, delta);
                            prog += delta;

                            // 作成済みフォルダパスの作成
                            results.Add(CreateConvertResultOK(string.Format("簡易タイルを作成しました。[{0}]", outPath)));
                        }
                        else
                        {
                            ConfirmCancel(); // キャンセルされていないか確認

                            // 進捗情報のクリア
                            SetProgInfo(null, prog, delta);
                            prog += delta;

                            // Time tiles load their meshes through
                            // LoadDrainContinueTime05TileMeshEntities and are coloured with the
                            // FloodTime legend instead of the depth legends.
                            var info = new MeshTileInfo()
                            {
                                // タイルタイプ
                                Type = MeshTileType.MaxAllTime,
                                // タイル出力フォルダパス
                                OutputFolderPath = outPath,
                                // データメッシュ情報リスト
                                Meshs = new CsvMaxAllTimeFile(timePath).LoadDrainContinueTime05TileMeshEntities(),
                                // 凡例テーブル
                                Legman = new LegendManager(SinsuiConfig.Instance.Legends[LegendType.FloodTime]),
                            };

                            // Empty time data is skipped the same way as empty depth data: no
                            // record and no result line.
                            if (info.Meshs.Count > 0)
                            {
                                MeshCodeInfo min;
                                MeshCodeInfo max;
                                TileUtility.GetMinMaxMeshCodeInfo(info.Meshs, out min, out max);
                                // The produced files are recorded with the FloodTime legend CSV
                                // path, not the depth legend path.
                                var files =  converter.ConvertMeshSimpleTile(min, max, info);
                                // 作成完了
                                lastConvertInfo.AddConvertedOK(timePath, (int)CheckType.Format, LastConvertedType.SimpleTile, (int)OutputUnit.Mesh, files, SinsuiConfig.Instance.LegendCsvPaths[LegendType.FloodTime]);
                                isChanged = true;
                                results.Add(CreateConvertResultOK(string.Format("簡易タイルを作成しました。[{0}]", info.OutputFolderPath)));

                                TestLog.Memory(timePath);
                                info.Meshs.Clear();
                            }
                        }
                    }
                    finally
                    {
                        // イベントハンドラ解除
                        converter.RaiseProgress -= ProgressHandler;

                        GC.Collect();
                    }
                }

                // A single write covers both files. Nothing is written if both were cached or
                // empty.
                if (isChanged)
                {
                    // 管理ファイルへの書出し
                    lastConvertInfo.Write();
                }
            }
            catch (OperationCanceledException)
            {
            }
            return results;
        }

        /// <summary>
        /// 簡易タイル作成対象かを判定する
        /// </summary>
        /// <returns></returns>
        public override bool IsSimpleTileTarget()
        {
            // 親フォルダがOFFICIALフォルダで、その親が河川コードフォルダであること
            var parentPath = IO.Path.GetFullPath(IO.Path.Combine(FolderPath, ".."));
            // Requires the parent to exist and be named OFFICIAL in any letter case, and
            // CsvKasenCodeFolderManager must accept the grandparent. For D:\a\b\OFFICIAL\MAXALL
            // this tests D:\a\b\OFFICIAL, then D:\a\b.
            if (IO.Directory.Exists(parentPath) &&
                IO.Path.GetFileName(parentPath).ToUpper().Equals("OFFICIAL") &&
                new CsvKasenCodeFolderManager(IO.Path.GetFullPath(IO.Path.Combine(parentPath, ".."))).IsTargetFolder()
              )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 簡易タイルファイルの出力フォルダを生成する
        /// </summary>
        /// <param name="csvName"></param>
        /// <returns></returns>
        private string GetSimpleTileFolderPath(string csvName)
        {
            // Always yields CHECK_PNG, joined from two literals.
            var folderName = string.Format("{0}{1}", "CHECK", "_PNG");
            // Climbs two levels from FolderPath, and GetFullPath resolves the .. segments; the CSV
            // extension is dropped. For FolderPath D:\a\b\OFFICIAL\MAXALL and csvName X.csv, the
            // result is D:\a\b\CHECK\CHECK_PNG\X.
            return IO.Path.GetFullPath(
                        IO.Path.Combine(
                            FolderPath, "..", "..", "CHECK", folderName, IO.Path.GetFileNameWithoutExtension(csvName)
                        )
                    );
        }

        /// <summary>
        /// コンターデータファイルを作成する
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<ConvertResult> MakeContour()
        {
            // Collects one OK entry per contour file that was found in the record or newly
            // written.
            var results = new List<ConvertResult>();

            try
            {
                // ContourManager shares this manager's CancelSource, so a cancel request also
                // reaches the contour builder.
                var converter = new ContourManager()
                {
                    CancelSource = CancelSource
                };
                // 管理情報
                var lastConvertInfo = new BinLastCheckedInfoFile(FolderPath);
                // 変更フラグ
                var isChanged = false;
                // スケールの取得
                var scale = GetScaleType();
                // Same share scheme as MakeSimpleTile: 100 for the depth CSV alone, or 50 each
                // when L2 adds the time CSV.
                var prog = 0d;
                var delta = scale == ScaleType.L2 ? 50 : 100;

                try
                {
                    // イベントハンドラ登録
                    converter.RaiseProgress += ProgressHandler;

                    // MaxAllファイルの変換
                    var maxAllPath = IO.Path.Combine(GetCsvFolderPath(FolderPath), CsvMaxAllFile.FileName);
                    SetProgInfo(maxAllPath, prog);
                    // The depth CSV's representative mesh code, together with OutputMode, is
                    // passed both to the record lookup and to the grouping below.
                    var representMeshCode = new CsvMaxAllFile(maxAllPath).GetRepresentMeshcode<DepthMeshEntity>();
                    // 作成済みのコンターファイルパスを取得
                    var createdContourFiles = lastConvertInfo.GetLastConvertedOK(maxAllPath, (int)CheckType.Format,
                                                                                 LastConvertedType.Contour, LastConvertedType.ContourSplit,
                                                                                 (int)OutputUnit.Mesh, OutputMode, representMeshCode
                                                                                );
                    // Any recorded file of the Contour or ContourSplit kind counts as done. Each
                    // one is reported and the share is spread evenly, so 4 files with delta 50
                    // advance progress by 12.5 each.
                    if (createdContourFiles.Count > 0)
                    {
                        var d = 1d / createdContourFiles.Count * delta;
                        foreach (var file in createdContourFiles)
                        {
                            // NotifyProgress takes an int, so fractional progress is truncated;
                            // for example, 12.5 is shown as 12.
                            NotifyProgress(file, (int)prog);
                            prog += d;

                            // 作成済みフォルダパスの作成
                            results.Add(CreateConvertResultOK(string.Format("コンターファイルを作成しました。[{0}]", file)));
                        }
                    }
                    else
                    {
                        // グループごとにメッシュ情報を取得
                        var meshs = new CsvMaxAllFile(maxAllPath).LoadFloodDepthMeshEntitiesGroupByMeshcode(OutputMode, representMeshCode);

                        // Base path FolderPath\MAXALL_CSV\MAXALL_CONTOUR.csv.
                        // CreateContourFilePath derives each group's actual output file from it
                        // and the group key.
                        var contourFile = IO.Path.Combine(FolderPath, MaxAllContourFolderName, MaxAllContourFileName);
                        // 小数桁数
                        var precision = 3;
                        // CSVファイル
                        var csvs = new List<string>();
                        // Paths written in this run, collected so they can be recorded by kind
                        // after the loop.
                        var splitCsvs = new List<string>();

                        // Each group gets delta divided by the group count. With no groups, the
                        // double division gives infinity without throwing, and the loop body never
                        // runs.
                        var d = 1d / meshs.Count * delta;
                        foreach (var mesh in meshs)
                        {
                            // 書出しファイルパス
                            var outPath = CreateContourFilePath(contourFile, mesh.Key);

                            // Cancel is checked once per group, so at most one group's contours
                            // are built after a cancel request.
                            ConfirmCancel(); // キャンセルされていないか確認

                            NotifyProgress(outPath, (int)prog);
                            prog += d;

                            // メッシュコードの次元
                            var dimension = GetDimension(OutputMode, representMeshCode);
                            // Each group is contoured with the whole grouping passed alongside it
                            // and the flood-depth legends. GetDimension depends only on OutputMode
                            // and the representative code, so its value is the same for every
                            // group.
                            var contours = converter.Make(mesh.Value, meshs, dimension, SinsuiConfig.Instance.FloodDepthLegends);
                            // Depth contours are saved with 3 decimal places. The in-memory list
                            // is cleared right after saving to free it before the next group.
                            CsvContourFile.Save(outPath, contours, precision);
                            contours.Clear();

                            // 作成完了
                            results.Add(CreateConvertResultOK(string.Format("コンターファイルを作成しました。[{0}]", outPath)));
                            // An empty group key marks a single unsplit file, recorded as Contour.
                            // Any other key marks a per-mesh file, recorded as ContourSplit.
                            if (string.IsNullOrEmpty(mesh.Key))
                            {
                                csvs.Add(outPath);
                            }
                            else
                            {
                                splitCsvs.Add(outPath);
                            }
                        }

                        // Each kind is recorded separately with the flood-depth legend CSV path,
                        // and only if at least one file of that kind was written.
                        if (csvs.Count > 0)
                        {
                            lastConvertInfo.AddConvertedOK(maxAllPath, (int)CheckType.Format, LastConvertedType.Contour, (int)OutputUnit.Mesh, csvs, SinsuiConfig.Instance.FloodDepthLegendCsvPath);
                            isChanged = true;
                        }
                        if (splitCsvs.Count > 0)
                        {
                            lastConvertInfo.AddConvertedOK(maxAllPath, (int)CheckType.Format, LastConvertedType.ContourSplit, (int)OutputUnit.Mesh, splitCsvs, SinsuiConfig.Instance.FloodDepthLegendCsvPath);
                            isChanged = true;
                        }
                        TestLog.Memory(maxAllPath);
                        // The grouping and path lists are cleared before the finally's GC.Collect,
                        // so their contents can be reclaimed.
                        meshs.Clear();
                        csvs.Clear();
                        splitCsvs.Clear();
                    }
                }
                finally
                {
                    // イベントハンドラ解除
                    converter.RaiseProgress -= ProgressHandler;

                    GC.Collect();
                }

                // L2ファイルの変換
                if (scale == ScaleType.L2)
                {
                    // The handler is attached again for the time step, since the previous finally
                    // removed it.
                    try
                    {
                        // イベントハンドラ登録
                        converter.RaiseProgress += ProgressHandler;

                        // タイムファイルの変換
                        var timePath = IO.Path.Combine(GetCsvFolderPath(FolderPath), CsvMaxAllTimeFile.FileName);
                        SetProgInfo(timePath, prog);
                        // The time CSV has its own representative mesh code, read with
                        // TimeMeshEntity and used as that file's lookup and grouping key.
                        var representMeshCode = new CsvMaxAllTimeFile(timePath).GetRepresentMeshcode<TimeMeshEntity>();
                        // 作成済みのコンターファイルパスを取得
                        var createdContourFiles = lastConvertInfo.GetLastConvertedOK(timePath, (int)CheckType.Format,
                                                                                     LastConvertedType.Contour, LastConvertedType.ContourSplit,
                                                                                     (int)OutputUnit.Mesh, OutputMode, representMeshCode
                                                                                    );
                        // Recorded time contours are reported and spread over the share in the
                        // same way as the depth ones.
                        if (createdContourFiles.Count > 0)
                        {
                            var d = 1d / createdContourFiles.Count * delta;
                            foreach (var file in createdContourFiles)
                            {
                                NotifyProgress(file, (int)prog);
                                prog += d;

                                // 作成済みフォルダパスの作成
                                results.Add(CreateConvertResultOK(string.Format("コンターファイルを作成しました。[{0}]", file)));
                            }
                        }
                        else
                        {
                            // グループごとにメッシュ情報を取得
                            var meshs = new CsvMaxAllTimeFile(timePath).LoadDrainContinueTime05MeshEntitiesGroupByMeshcode(OutputMode, representMeshCode);

                            // Time contours go into the same MAXALL_CSV folder, with
                            // MaxAllTimeContourFileName as the base name.
                            var contourFile = IO.Path.Combine(FolderPath, MaxAllContourFolderName, MaxAllTimeContourFileName);
                            // 小数桁数
                            var precision = 0;
                            // CSVファイル
                            var csvs = new List<string>();
                            var splitCsvs = new List<string>();

                            // Same even split of the share per group, with the same behaviour when
                            // there are no groups.
                            var d = 1d / meshs.Count * delta;
                            foreach (var mesh in meshs)
                            {
                                // 書出しファイルパス
                                var outPath = CreateContourFilePath(contourFile, mesh.Key);

                                ConfirmCancel(); // キャンセルされていないか確認

                                NotifyProgress(outPath, (int)prog);
                                prog += d;

                                // メッシュコードの次元
                                var dimension = GetDimension(OutputMode, representMeshCode);
                                // Uses the FloodTime entry of the Legends table instead of the
                                // flood-depth legends.
                                var contours = converter.Make(mesh.Value, meshs, dimension, SinsuiConfig.Instance.Legends[LegendType.FloodTime]);
                                // Saved with 0 decimal places, so the time values are written as
                                // whole numbers, unlike the depth contours' 3.
                                CsvContourFile.Save(outPath, contours, precision);
                                contours.Clear();

                                // 作成完了
                                results.Add(CreateConvertResultOK(string.Format("コンターファイルを作成しました。[{0}]", outPath)));
                                // The same key rule splits the outputs into Contour and
                                // ContourSplit records.
                                if (string.IsNullOrEmpty(mesh.Key))
                                {
                                    csvs.Add(outPath);
                                }
                                else
                                {
                                    splitCsvs.Add(outPath);
                                }
                            }

                            if (csvs.Count > 0)
                            {
                                // Recorded against the time CSV path with the FloodTime legend CSV
                                // path.
                                lastConvertInfo.AddConvertedOK(timePath, (int)CheckType.Format, LastConvertedType.Contour, (int)OutputUnit.Mesh, csvs, SinsuiConfig.Instance.LegendCsvPaths[LegendType.FloodTime]);
                                isChanged = true;
                            }
                            if (splitCsvs.Count > 0)
                            {
                                lastConvertInfo.AddConvertedOK(timePath, (int)CheckType.Format, LastConvertedType.ContourSplit, (int)OutputUnit.Mesh, splitCsvs, SinsuiConfig.Instance.LegendCsvPaths[LegendType.FloodTime]);
                                isChanged = true;
                            }
                            TestLog.Memory(timePath);
                            meshs.Clear();
                            csvs.Clear();
                            splitCsvs.Clear();
                        }
                    }
                    finally
                    {
                        // イベントハンドラ解除
                        converter.RaiseProgress -= ProgressHandler;

                        GC.Collect();
                    }
                }

                // A single write covers both files, and only when new contour files were recorded.
                if (isChanged)
                {
                    // 管理ファイルへの書出し
                    lastConvertInfo.Write();
                }
            }
            catch (OperationCanceledException)
            {
            }
            return results;
        }

        /// <summary>
        /// コンターデータファイルを作成する対象のCSVタイプを取得する
        /// </summary>
        /// <returns></returns>
        public override GlobalValue.CsvTypes[] GetContourCsvTypes()
        {
            // The two CSV kinds that MakeContour handles, in the same depth-then-time order.
            return new GlobalValue.CsvTypes[] { GlobalValue.CsvTypes.Maxall, GlobalValue.CsvTypes.MaxallTime };
        }

        /// <summary>
        /// コンター作成対象かを判定する
        /// </summary>
        /// <returns></returns>
        public override bool IsContourTarget()
        {
            // 親フォルダがOFFICIALフォルダであること
            var parentPath = IO.Path.GetFullPath(IO.Path.Combine(FolderPath, ".."));
            // Only the parent name is checked here, so, unlike IsSimpleTileTarget, no particular
            // grandparent folder is required.
            if (IO.Directory.Exists(parentPath) &&
                IO.Path.GetFileName(parentPath).ToUpper().Equals("OFFICIAL")
               )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// ShapeFileに変換する
        /// </summary>
        /// <returns></returns>
        public override List<ConvertResult> ConvertToShape()
        {
            var results = new List<ConvertResult>();
            try
            {
                // Labels this run's progress through the inherited progPrefix, set before any
                // progress is reported.
                progPrefix = "GIS";
                // コンター作成対象かを確認
                var isMakeContour = IsContourTarget(); // 親フォルダがOFFICIAL
                // 管理ファイルの読み込み
                var lastConvertInfo = new BinLastCheckedInfoFile(FolderPath);
                // 変更フラグ
                var isChanged = false;
                // スケールの取得
                var scale = GetScaleType();
                // Integer progress here, unlike the double used elsewhere, since every share below
                // is a whole number.
                var prog = 0;
                // Shares depend on the number of steps: mesh shape, time shape for L2, and their
                // contour shapes when IsContourTarget holds. With contours and L2 there are four
                // steps of 25; with only one of the two extras, two steps of 50; with neither, one
                // step of 100.
                var delta = isMakeContour ? (scale == ScaleType.L2 ? 25 : 50): (scale == ScaleType.L2 ? 50 : 100);

                var csvFolder = GetCsvFolderPath(FolderPath);
                var maxAllFile = IO.Path.Combine(csvFolder, CsvMaxAllFile.FileName);
                // The FlowSpeed legend path is passed as the contour legend to ConvertMaxAllShape.
                // Both this path and the flood-depth legend path are stored with the record.
                var contourLegendFilePath = SinsuiConfig.Instance.LegendCsvPaths[LegendType.FlowSpeed];
                var floodDepthLegendFilePath = SinsuiConfig.Instance.FloodDepthLegendCsvPath;

                // メッシュ
                var converter = new Mesh2Shape(CancelSource);
                try
                {
                    // イベントハンドラ登録
                    converter.RaiseProgress += ProgressHandler;

                    // キャンセルされていないか確認
                    ConfirmCancel();
                    // Progress moves by the full share before the work starts. A step that is
                    // skipped, cached or failing still advances the bar.
                    SetProgInfo(maxAllFile, prog, delta);
                    prog += delta;

                    // A null representative code skips the whole step with no result entry; its
                    // share has already been counted.
                    var representMeshCode = new CsvMaxAllFile(maxAllFile).GetRepresentMeshcode<DepthMeshEntity>();
                    if (representMeshCode != null)
                    {
                        // 作成済みのシェープファイルパスを取得
                        var createdShapeFiles = lastConvertInfo.GetLastConvertedOK(maxAllFile, (int) CheckType.Format,
                                                                                   LastConvertedType.Shape, LastConvertedType.ShapeSplit,
                                                                                   (int) OutputUnit.Mesh, OutputMode, representMeshCode
                            );
                        // Cached files are reduced to directory plus name without extension. The
                        // several files of one shapefile, such as .shp, .shx and .dbf, then give a
                        // single entry: out\MAXALL.shp and out\MAXALL.dbf both become out\MAXALL.
                        if (createdShapeFiles.Count > 0)
                        {
                            var shapes = new List<string>();
                            foreach (var file in createdShapeFiles)
                            {
                                var name = IO.Path.Combine(IO.Path.GetDirectoryName(file), IO.Path.GetFileNameWithoutExtension(file));
                                if (!shapes.Contains(name))
                                {
                                    shapes.Add(name);
                                }
                            }

                            // The deduplicated names are reported as OK under the GIS label, with
                            // no conversion run.
                            results.AddRange(CreateConvertResultsOK(shapes, "GIS"));
                        }
                        else
                        {
                            // A return value of -1 marks failure. The write error, if any, and
                            // every colour and mesh read error are turned into NG results naming
                            // their files.
                            if (converter.ConvertMaxAllShape(maxAllFile, FolderPath, contourLegendFilePath, floodDepthLegendFilePath, OutputMode, representMeshCode) == -1)
                            {
                                if (converter.WriteError != null)
                                {
                                    results.Add(CreateConvertResultNG(converter.WriteError, maxAllFile));
                                }
                                results.AddRange(converter.ColorReadError.Select(c => CreateConvertResultNG(c, c.ErrorFile)));
                                results.AddRange(converter.MeshReadErrors.Select(c => CreateConvertResultNG(c, c.ErrorFile)));
                            }
                            // IsOk looks at the whole results list gathered so far in this method,
                            // not only at this step's entries.
                            if (IsOk(results))
                            {
                                // converter.ShapeFiles is what gets recorded, together with both
                                // legend paths, while converter.OutputFiles is what gets reported.
                                lastConvertInfo.AddShapeConvertedOK(maxAllFile, (int)CheckType.Format,
                                                                    LastConvertedType.Shape, LastConvertedType.ShapeSplit,
                                                                    (int)OutputUnit.Mesh, converter.ShapeFiles,
                                                                    new string[] { contourLegendFilePath, floodDepthLegendFilePath }
                                                                   );
                                isChanged = true;
                                results.AddRange(CreateConvertResultsOK(converter.OutputFiles, "GIS"));
                            }
                            TestLog.Memory(maxAllFile);
                        }
                    }
                }
                finally
                {
                    // イベントハンドラ解除
                    converter.RaiseProgress -= ProgressHandler;

                    GC.Collect();
                }

                // L2
                if (scale == ScaleType.L2)
                {
                    // The time step gets its own Mesh2Shape. The ShapeFiles, OutputFiles and error
                    // lists read below therefore belong to the time conversion alone.
                    var timePath = IO.Path.Combine(csvFolder, CsvMaxAllTimeFile.FileName);
                    var l2LegendFilePath = SinsuiConfig.Instance.LegendCsvPaths[LegendType.FloodTime];
                    var timeConverter = new Mesh2Shape(CancelSource);
                    try
                    {
                        // イベントハンドラ登録
                        timeConverter.RaiseProgress += ProgressHandler;

                        // キャンセルされていないか確認
                        ConfirmCancel();
                        // Same advance-first progress and cancel check as the mesh step.
                        SetProgInfo(timePath, prog, delta);
                        prog += delta;

                        // The time CSV's own representative code keys the lookup, and a null value
                        // skips this step silently.
                        var representMeshCode = new CsvMaxAllTimeFile(timePath).GetRepresentMeshcode<TimeMeshEntity>();
                        if (representMeshCode != null)
                        {
                            // 作成済みのシェープファイルパスを取得
                            var createdShapeFiles = lastConvertInfo.GetLastConvertedOK(timePath, (int)CheckType.Format,
                                                                                       LastConvertedType.Shape, LastConvertedType.ShapeSplit,
                                                                                       (int)OutputUnit.Mesh, OutputMode, representMeshCode
                                                                                      );
                            // Cached time shapes are deduplicated by base name, as for the depth
                            // file.
                            if (createdShapeFiles.Count > 0)
                            {
                                var shapes = new List<string>();
                                foreach (var file in createdShapeFiles)
                                {
                                    var name = IO.Path.Combine(IO.Path.GetDirectoryName(file), IO.Path.GetFileNameWithoutExtension(file));
                                    if (!shapes.Contains(name))
                                    {
                                        shapes.Add(name);
                                    }
                                }

                                results.AddRange(CreateConvertResultsOK(shapes, "GIS"));
                            }
                            else
                            {
                                // ConvertMaxAllTimeShape takes only the FloodTime legend path,
                                // which is also the only legend stored with the record.
                                if (timeConverter.ConvertMaxAllTimeShape(timePath, FolderPath, l2LegendFilePath, OutputMode, representMeshCode) == -1)
                                {
                                    if (timeConverter.WriteError != null)
                                    {
                                        results.Add(CreateConvertResultNG(timeConverter.WriteError, timePath));
                                    }
                                    results.AddRange(timeConverter.ColorReadError.Select(c => CreateConvertResultNG(c, c.ErrorFile)));
                                    results.AddRange(timeConverter.MeshReadErrors.Select(c => CreateConvertResultNG(c, c.ErrorFile)));
                                }
                                // Again judged on the whole results list, so NG entries from the
                                // depth step also keep this step from being recorded.
                                if (IsOk(results))
                                {
                                    lastConvertInfo.AddShapeConvertedOK(timePath, (int)CheckType.Format,
                                                                        LastConvertedType.Shape, LastConvertedType.ShapeSplit,
                                                                        (int)OutputUnit.Mesh, timeConverter.ShapeFiles,
                                                                        new string[] { l2LegendFilePath }
                                                                       );
                                    isChanged = true;
                                    results.AddRange(CreateConvertResultsOK(timeConverter.OutputFiles, "GIS"));
                                }
                                TestLog.Memory(timePath);
                            }
                        }
                    }
                    finally
                    {
                        // イベントハンドラ解除
                        timeConverter.RaiseProgress -= ProgressHandler;

                        GC.Collect();
                    }
                }

                // Contour shapes are made only when the parent is OFFICIAL. They read the contour
                // CSVs that MakeContour writes into MAXALL_CSV.
                if (isMakeContour)
                {
                    // Separate Contour2Shape instance, so its error and file lists hold only the
                    // depth contour conversion.
                    var contourConverter = new Contour2Shape(CancelSource);
                    // コンター
                    try
                    {
                        // イベントハンドラ登録
                        contourConverter.RaiseProgress += ProgressHandler;

                        // The source is FolderPath\MAXALL_CSV\MAXALL_CONTOUR.csv and the
                        // destination FolderPath\MAXALL_SHAPE\MAXALL_CONTOUR. The legend type
                        // comes from the configured flood-depth legend type.
                        var contourInfo = new ContourConvertInfo()
                        {
                            // コンターデータファイル
                            SourceFile = IO.Path.Combine(FolderPath, MaxAllContourFolderName, MaxAllContourFileName),
                            // シェイプファイル
                            DestFile = IO.Path.Combine(FolderPath, ShapeFolderName, ShapeContourFileName),
                            // 凡例ファイル
                            ContourLegendFilePath = SinsuiConfig.Instance.FloodDepthLegendCsvPath,
                            // 凡例タイプ
                            type = SinsuiConfig.Instance.FloodDepthLegendType,
                        };
                        // キャンセルされていないか確認
                        ConfirmCancel();
                        SetProgInfo(contourInfo.SourceFile, prog, delta);
                        prog += delta;

                        // The record entry is keyed by the depth CSV path, not the contour CSV,
                        // using the ContourShape and ContourShapeSplit kinds.
                        var representMeshCode = new CsvMaxAllFile(maxAllFile).GetRepresentMeshcode<DepthMeshEntity>();
                        if (representMeshCode != null)
                        {
                            // 作成済みのシェープファイルパスを取得
                            var createdShapeFiles = lastConvertInfo.GetLastConvertedOK(maxAllFile, (int)CheckType.Format,
                                                                                       LastConvertedType.ContourShape, LastConvertedType.ContourShapeSplit,
                                                                                       (int)OutputUnit.Mesh, OutputMode, representMeshCode
                                                                                      );
                            // Cached contour shapes are deduplicated by base name before
                            // reporting.
                            if (createdShapeFiles.Count > 0)
                            {
                                var shapes = new List<string>();
                                foreach (var file in createdShapeFiles)
                                {
                                    var name = IO.Path.Combine(IO.Path.GetDirectoryName(file), IO.Path.GetFileNameWithoutExtension(file));
                                    if (!shapes.Contains(name))
                                    {
                                        shapes.Add(name);
                                    }
                                }

                                results.AddRange(CreateConvertResultsOK(shapes, "GIS"));
                            }
                            else
                            {
                                // ConvertShape takes the legend type rather than a legend path.
                                // Its read errors come from ContourReadError instead of the mesh
                                // and colour lists.
                                if (contourConverter.ConvertShape(contourInfo.SourceFile, contourInfo.DestFile, contourInfo.type, OutputMode, representMeshCode) == -1)
                                {
                                    if (contourConverter.WriteError != null)
                                    {
                                        results.Add(CreateConvertResultNG(contourConverter.WriteError, contourInfo.SourceFile));
                                    }
                                    results.AddRange(contourConverter.ContourReadError.Select(c => CreateConvertResultNG(c, c.ErrorFile)));
                                }
                                if (IsOk(results))
                                {
                                    // Contour shape records are stored with a null legend list.
                                    lastConvertInfo.AddShapeConvertedOK(maxAllFile, (int)CheckType.Format,
                                                                        LastConvertedType.ContourShape, LastConvertedType.ContourShapeSplit,
                                                                        (int)OutputUnit.Mesh, contourConverter.ShapeFiles, null
                                                                       );
                                    isChanged = true;
                                    results.AddRange(CreateConvertResultsOK(contourConverter.OutputFiles, "GIS"));
                                }
                                TestLog.Memory(contourInfo.SourceFile);
                            }
                        }
                    }
                    finally
                    {
                        // イベントハンドラ解除
                        contourConverter.RaiseProgress -= ProgressHandler;

                        GC.Collect();
                    }

                    // L2
                    if (scale == ScaleType.L2)
                    {
                        // A fresh Contour2Shape for the time contours keeps its outputs apart from
                        // the depth contour conversion.
                        var contourConverter2 = new Contour2Shape(CancelSource);
                        try
                        {
                            // イベントハンドラ登録
                            contourConverter2.RaiseProgress += ProgressHandler;

                            // The source is FolderPath\MAXALL_CSV\MAXALL_TIME_CONTOUR.csv, the
                            // destination is MAXALL_SHAPE\MAXALL_TIME_CONTOUR, and the legend type
                            // is fixed to FloodTime.
                            var contourInfo = new ContourConvertInfo()
                            {
                                // コンターデータファイル
                                SourceFile = IO.Path.Combine(FolderPath, MaxAllContourFolderName, MaxAllTimeContourFileName),
                                // シェイプファイル
                                DestFile = IO.Path.Combine(FolderPath, ShapeFolderName, ShapeTimeContourFileName),
                                // 凡例ファイル
                                ContourLegendFilePath = SinsuiConfig.Instance.LegendCsvPaths[LegendType.FloodTime],
                                // 凡例タイプ
                                type = LegendType.FloodTime,
                            };
                            // キャンセルされていないか確認
                            ConfirmCancel();
                            SetProgInfo(contourInfo.SourceFile, prog, delta);
                            prog += delta;

                            // The time CSV path keys the record and supplies the representative
                            // code, as in the time mesh step.
                            var timePath = IO.Path.Combine(csvFolder, CsvMaxAllTimeFile.FileName);
                            var representMeshCode = new CsvMaxAllTimeFile(timePath).GetRepresentMeshcode<TimeMeshEntity>();
                            if (representMeshCode != null)
                            {
                                // 作成済みのシェープファイルパスを取得
                                var createdShapeFiles = lastConvertInfo.GetLastConvertedOK(timePath, (int)CheckType.Format,
                                                                                           LastConvertedType.ContourShape, LastConvertedType.ContourShapeSplit,
                                                                                           (int)OutputUnit.Mesh, OutputMode, representMeshCode
                                                                                          );
                                if (createdShapeFiles.Count > 0)
                                {
                                    var shapes = new List<string>();
                                    foreach (var file in createdShapeFiles)
                                    {
                                        var name = IO.Path.Combine(IO.Path.GetDirectoryName(file), IO.Path.GetFileNameWithoutExtension(file));
                                        if (!shapes.Contains(name))
                                        {
                                            shapes.Add(name);
                                        }
                                    }

                                    results.AddRange(CreateConvertResultsOK(shapes, "GIS"));
                                }
                                else
                                {
                                    // Failure again means a return value of -1, with the write
                                    // error and contour read errors reported as NG.
                                    if (contourConverter2.ConvertShape(contourInfo.SourceFile, contourInfo.DestFile, contourInfo.type, OutputMode, representMeshCode) == -1)
                                    {
                                        if (contourConverter2.WriteError != null)
                                        {
                                            results.Add(CreateConvertResultNG(contourConverter2.WriteError, contourInfo.SourceFile));
                                        }
                                        results.AddRange(contourConverter2.ContourReadError.Select(c => CreateConvertResultNG(c, c.ErrorFile)));
                                    }
                                    // Recorded under the time CSV path only if the whole results
                                    // list so far passes IsOk.
                                    if (IsOk(results))
                                    {
                                        lastConvertInfo.AddShapeConvertedOK(timePath, (int) CheckType.Format,
                                                                            LastConvertedType.ContourShape, LastConvertedType.ContourShapeSplit,
                                                                            (int) OutputUnit.Mesh, contourConverter2.ShapeFiles, null
                                            );
                                        isChanged = true;
                                        results.AddRange(CreateConvertResultsOK(contourConverter2.OutputFiles, "GIS"));
                                    }
                                    TestLog.Memory(contourInfo.SourceFile);
                                }
                            }
                        }
                        finally
                        {
                            // イベントハンドラ解除
                            contourConverter2.RaiseProgress -= ProgressHandler;

                            GC.Collect();
                        }
                    }
                }

                // A single write covers every step that produced new shapes in this run.
                if (isChanged)
                {
                    // 管理ファイルへの書出し
                    lastConvertInfo.Write();
                }
            }
            catch (OperationCanceledException)
            {
            }
            return results;
        }

        /// <summary>
        /// シェイプファイルに変換する対象のCSVタイプを取得する
        /// </summary>
        /// <returns></returns>
        public override GlobalValue.CsvTypes[] GetShapeCsvTypes()
        {
            // The two CSV kinds that ConvertToShape handles as mesh shapes.
            return new GlobalValue.CsvTypes[] { GlobalValue.CsvTypes.Maxall, GlobalValue.CsvTypes.MaxallTime };
        }

        /// <summary>
        /// タイル画像ファイルに変換する
        /// </summary>
        /// <returns></returns>
        public override List<ConvertResult> ConvertToTile()
        {
            var results = new List<ConvertResult>();
            try
            {
                // Labels this run's progress through the inherited progPrefix.
                progPrefix = "タイル";
                // タイル
                var converter = new Mesh2Tile(CancelSource);
                // Tiles go inside the managed folder, for example ...\MAXALL\MAXALL_PNG\<CSV name
                // without extension>. The folder's own name is used as written, without
                // upper-casing.
                var tilePath = IO.Path.Combine(FolderPath, string.Format("{0}{1}", IO.Path.GetFileName(FolderPath), "_PNG"));
                // 管理情報
                var lastConvertInfo = new BinLastCheckedInfoFile(FolderPath);
                // 変更フラグ
                var isChanged = false;
                // スケールの取得
                var scale = GetScaleType();
                var prog = 0d;
                // The zoom range handed to Mesh2TileTable. The levels actually iterated come from
                // table.MinZoom and table.MaxZoom.
                const int zMax = 17;
                const int zMin = 5;
                // Each file's share: 100 for the depth CSV alone, or 50 each when L2 adds the time
                // CSV.
                var delta = scale == ScaleType.L2 ? 50 : 100;

                var csvFolder = GetCsvFolderPath(FolderPath);
                try
                {
                    // イベントハンドラ登録
                    converter.RaiseProgress += ProgressHandler;

                    // MaxAllファイルの変換
                    var maxAllFile = IO.Path.Combine(csvFolder, CsvMaxAllFile.FileName);

                    // キャンセルされていないか確認
                    ConfirmCancel();
                    // Shows the file name with a zero share before the cache decision.
                    SetProgInfo(maxAllFile, prog, 0);

                    // A matching Tile record reports the expected folder without checking that it
                    // still exists on disk.
                    if (lastConvertInfo.IsLastConvertedOK(maxAllFile, (int)CheckType.Format, LastConvertedType.Tile, (int)OutputUnit.Mesh))
                    {
                        // 進捗情報のクリア
                        SetProgInfo(null, prog, delta);
                        prog += delta;

                        // TOOL出力情報を利用して作成済みフォルダパスを作成
                        var createPath = IO.Path.Combine(tilePath, IO.Path.GetFileNameWithoutExtension(maxAllFile));
                        results.Add(CreateConvertResultOK(string.Format("タイルデータへ変換しました。[{0}]", createPath)));
                    }
                    else
                    {
                        // The output folder is tilePath plus the CSV name without extension; depth
                        // meshes are coloured with the flood-depth legends.
                        var info = new MeshTileInfo()
                        {
                            // タイルタイプ
                            Type = MeshTileType.MaxAll,
                            // タイル出力フォルダパス
                            OutputFolderPath = IO.Path.Combine(tilePath, IO.Path.GetFileNameWithoutExtension(maxAllFile)),
                            // データメッシュ情報リスト
                            Meshs = new CsvMaxAllFile(maxAllFile).LoadFloodDepthTileMeshEntities(),
                            // 凡例テーブル
                            Legman = new LegendManager(SinsuiConfig.Instance.FloodDepthLegends),
                        };

                        // When meshes exist, the extreme mesh codes give the grid size in meshes
                        // along X and Y. The table turns that size into a per-zoom tile layout.
                        if (info.Meshs.Count > 0)
                        {
                            MeshCodeInfo min;
                            MeshCodeInfo max;
                            TileUtility.GetMinMaxMeshCodeInfo(info.Meshs, out min, out max);
                            int divCountX;
                            int divCountY;
                            MeshUtility.GetMeshCountXY(min, max, out divCountX, out divCountY);
                            var table = new Mesh2TileTable(zMin, zMax, min, divCountX, divCountY);
                            // The share per level doubles each time. With n levels, the first gets
                            // delta/2^n and the total is delta·(2^n−1)/2^n. With 13 levels from 5
                            // to 17 and delta 100, the first adds about 0.012, the last 50, and
                            // the total about 99.99.
                            var d = 1d / Math.Pow(2, table.MaxZoom - table.MinZoom + 1) * delta;
                            for (var i = table.MinZoom; i <= table.MaxZoom; i++)
                            {
                                ConfirmCancel(); // キャンセルされていないか確認

                                // 進捗情報のクリア
                                SetProgInfo(null, prog, d);
                                prog += d;
                                d *= 2;
                                // Each zoom level is converted from the minimum mesh code and that
                                // level's table entry, then recorded at once. The record reaches
                                // disk only through the Write at the end.
                                var files =  converter.ConvertMeshTile(min, table.Zoom[i], info);
                                // 作成完了
                                lastConvertInfo.AddTileConvertedOK(maxAllFile, (int)CheckType.Format, LastConvertedType.Tile, (int)OutputUnit.Mesh, files, SinsuiConfig.Instance.FloodDepthLegendCsvPath);
                                isChanged = true;
                            }
                            // One result line per file, not per zoom level.
                            results.Add(CreateConvertResultOK(string.Format("タイルデータへ変換しました。[{0}]", info.OutputFolderPath)));

                            TestLog.Memory(maxAllFile);
                            info.Meshs.Clear();
                        }
                        else
                        {
                            // 進捗情報のクリア
                            SetProgInfo(null, prog, delta);
                            // Empty data adds no result line but still moves progress by the whole
                            // share, since no per-level shares were added.
                            prog += delta;
                        }
                    }
                }
                finally
                {
                    // イベントハンドラ解除
                    converter.RaiseProgress -= ProgressHandler;

                    GC.Collect();
                }

                // L2
                if (scale == ScaleType.L2)
                {
                    // The converter and handler are reused for the time file, with the handler
                    // attached again.
                    try
                    {
                        // イベントハンドラ登録
                        converter.RaiseProgress += ProgressHandler;

                        // MaxAllTimeファイルの変換
                        var maxAllTimeFile = IO.Path.Combine(csvFolder, CsvMaxAllTimeFile.FileName);
                        // Unlike the depth file, the time file is tested for existence first. When
                        // it is missing, the step adds no result and no progress.
                        if (IO.File.Exists(maxAllTimeFile))
                        {
                            ConfirmCancel(); // キャンセルされていないか確認
                            SetProgInfo(maxAllTimeFile, prog, 0);

                            // A matching Tile record reports the expected folder for the time CSV
                            // without converting it.
                            if (lastConvertInfo.IsLastConvertedOK(maxAllTimeFile, (int)CheckType.Format, LastConvertedType.Tile, (int)OutputUnit.Mesh))
                            {
                                // 進捗情報のクリア
                                SetProgInfo(null, prog, delta);
                                prog += delta;

                                // TOOL出力情報を利用して作成済みフォルダパスを作成
                                var createPath = IO.Path.Combine(tilePath, IO.Path.GetFileNameWithoutExtension(maxAllTimeFile));
                                results.Add(CreateConvertResultOK(string.Format("タイルデータへ変換しました。[{0}]", createPath)));
                            }
                            else
                            {
                                // Time tiles use LoadDrainContinueTime05TileMeshEntities and the
                                // FloodTime legend.
                                var info = new MeshTileInfo()
                                {
                                    // タイルタイプ
                                    Type = MeshTileType.MaxAllTime,
                                    // タイル出力フォルダパス
                                    OutputFolderPath = IO.Path.Combine(tilePath, IO.Path.GetFileNameWithoutExtension(maxAllTimeFile)),
                                    // データメッシュ情報リスト
                                    Meshs = new CsvMaxAllTimeFile(maxAllTimeFile).LoadDrainContinueTime05TileMeshEntities(),
                                    // 凡例テーブル
                                    Legman = new LegendManager(SinsuiConfig.Instance.Legends[LegendType.FloodTime]),
                                };

                                if (info.Meshs.Count > 0)
                                {
                                    MeshCodeInfo min;
                                    MeshCodeInfo max;
                                    TileUtility.GetMinMaxMeshCodeInfo(info.Meshs, out min, out max);
                                    int divCountX;
                                    int divCountY;
                                    MeshUtility.GetMeshCountXY(min, max, out divCountX, out divCountY);
                                    var table = new Mesh2TileTable(zMin, zMax, min, divCountX, divCountY);
                                    // Same doubling share per zoom level as for the depth file.
                                    var d = 1d / Math.Pow(2, table.MaxZoom - table.MinZoom + 1) * delta;
                                    for (var i = table.MinZoom; i <= table.MaxZoom; i++)
                                    {
                                        ConfirmCancel(); // キャンセルされていないか確認

                                        // 進捗情報のクリア
                                        SetProgInfo(null, prog, d);
                                        prog += d;
                                        d *= 2;
                                        // Each level is recorded with the FloodTime legend CSV
                                        // path.
                                        var files =  converter.ConvertMeshTile(min, table.Zoom[i], info);
                                        // 作成完了
                                        lastConvertInfo.AddTileConvertedOK(maxAllTimeFile, (int)CheckType.Format, LastConvertedType.Tile, (int)OutputUnit.Mesh, files, SinsuiConfig.Instance.LegendCsvPaths[LegendType.FloodTime]);
                                        isChanged = true;
                                    }
                                    results.Add(CreateConvertResultOK(string.Format("タイルデータへ変換しました。[{0}]", info.OutputFolderPath)));

                                    TestLog.Memory(maxAllTimeFile);
                                    info.Meshs.Clear();
                                }
                                else
                                {
                                    // 進捗情報のクリア
                                    SetProgInfo(null, prog, delta);
                                    prog += delta;
                                }
                            }
                        }
                    }
                    finally
                    {
                        // イベントハンドラ解除
                        converter.RaiseProgress -= ProgressHandler;

                        GC.Collect();
                    }
                }

                // Written only when some zoom level was converted and no cancel occurred.
                if (isChanged)
                {
                    // 管理ファイルへの書出し
                    lastConvertInfo.Write();
                }
            }
            catch (OperationCanceledException)
            {
            }
            return results;
        }

        /// <summary>
        /// タイル画像に変換する対象のCSVタイプを取得する
        /// </summary>
        /// <returns></returns>
        public override GlobalValue.CsvTypes[] GetTileCsvTypes()
        {
            // The two CSV kinds that ConvertToTile handles.
            return new GlobalValue.CsvTypes[] { GlobalValue.CsvTypes.Maxall, GlobalValue.CsvTypes.MaxallTime };
        }

        /// <summary>
        /// タイル画像変換対象かを判定する
        /// </summary>
        /// <returns></returns>
        public override bool IsTileTarget()
        {
            // 親フォルダがOFFICIALフォルダであること
            var parentPath = IO.Path.GetFullPath(IO.Path.Combine(FolderPath, ".."));
            // Same parent-only rule as IsContourTarget: the parent must exist and be named
            // OFFICIAL in any letter case.
            if (IO.Directory.Exists(parentPath) &&
                IO.Path.GetFileName(parentPath).ToUpper().Equals("OFFICIAL")
               )
            {
                return true;
            }
            return false;
        }
        #endregion

        #endregion
    }
}
