/*
 * Manages a results folder that holds METADATA.CSV and case subfolders, handing each operation to
 * sub-managers built by CreateSubManagers and the other CreateSub* methods; NetCDF conversion is
 * the exception and runs one converter over the whole folder. CheckFormat parses the metadata and
 * stores it in Meta, and the conversion, contour and confirmation paths read Meta.Folders, so Meta
 * must be set before they run. Each multi-manager operation attaches this object's ProgressHandler
 * to every sub-manager, gives each an equal progress share, ends quietly on
 * OperationCanceledException and detaches the handlers in finally. CreateSubManagers returns an
 * empty list here, so the sub-managers come only from an override.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Config;
using SinsuiCore.Converter;
using SinsuiCore.Converter.Mesh;
using SinsuiCore.Converter.NetCdf;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 河川モデルの計算結果フォルダのデータ管理クラス
    /// </summary>
    internal class CsvCodeFolderManager : CsvDataManager
    {
        #region プロパティ

        /// <summary>
        /// 処理対象のデータ種別
        /// </summary>
        public override DataType SelectedDataType
        {
            get
            {
                // Fixed value, independent of folder contents; derived classes get the same value
                // unless they override it.
                return DataType.CsvKasenCode;
            }
        }

        #endregion プロパティ

        #region フィールド

        /// <summary>メッセージ：サイズファイルが異なる場合→問い合わせ</summary>
        protected const string ConfirmMessage = "[{0}] と [{1}] のメッシュサイズが異なるため、[{2}] への変換はスキップします。\n続行しますか？";

        #endregion フィールド

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="path">フォルダパス</param>
        public CsvCodeFolderManager(string path) : base(path)
        {
        }

        #endregion コンストラクタ

        #region パブリックメソッド

        /// <summary>
        /// 管理対象のフォルダであるかを判定します。
        /// </summary>
        /// <returns>判定結果</returns>
        public override bool IsTargetFolder()
        {
            // メタデータファイルを保持しているか。
            var metaPath = Path.Combine(FolderPath, "METADATA.CSV");
            // Without METADATA.CSV the folder is rejected before any parsing is attempted.
            if (!File.Exists(metaPath))
            {
                return false;
            }

            try
            {
                // The reader comes from GetMetadataFileInstance, which derived managers can
                // replace to parse a model-specific layout.
                var meta = GetMetadataFileInstance(metaPath);
                var folders = meta.LoadFolders();

                // 処理選択データ種別のフォルダとして成立しているか。
                var managers = CreateSubManagers(FolderPath, null, folders, SinsuiConfig.Instance.Options.Mode);
                // Sub-managers get a null metadata entity at this stage. The first one whose
                // IsTargetFolder returns false rejects the whole folder, and an empty list leaves
                // the result true.
                foreach (var manager in managers)
                {
                    // データが妥当であるかを判定
                    if (!manager.IsTargetFolder())
                    {
                        return false;
                    }
                }
            }
            catch (SinsuiToolException)
            {
                // A SinsuiToolException while reading the metadata or building sub-managers counts
                // as "not a target" instead of propagating.
                return false;
            }

            return true;
        }

        /// <summary>
        /// データが妥当なファイルで構成されているかを判定します。
        /// </summary>
        /// <returns>判定結果</returns>
        public override FolderStructureResult ValidateFolderStructure()
        {
            try
            {
                // 全フォルダを対象に妥当なデータで構成されているかを確認
                var files = new List<string>();

                // メタデータファイルが存在しなかった場合→エラー
                var metaPath = Path.Combine(FolderPath, "METADATA.CSV");
                if (!File.Exists(metaPath))
                {
                    // Only ErrorMessage is filled, so Result is not Correct and Files stays unset.
                    return new FolderStructureResult
                    {
                        ErrorMessage = string.Format("メタデータファイルが存在しません。[{0}]", metaPath),
                    };
                }

                // メタファイル（=case名フォルダ選択ファイル）から、後続の処理に必要な情報を取得。
                var meta = GetMetadataFileInstance(metaPath);
                var folders = meta.LoadFolders();
                // Unlike IsTargetFolder, sub-managers receive the current Meta property, not the
                // entity the local meta object has just read.
                var managers = CreateSubManagers(FolderPath, Meta, folders, SinsuiConfig.Instance.Options.Mode);

                // Stops at the first failing folder and returns only that message. Files gathered
                // from earlier folders are discarded.
                foreach (var manager in managers)
                {
                    // フォルダが存在しない場合→エラー
                    if (!Directory.Exists(manager.FolderPath))
                    {
                        return new FolderStructureResult
                        {
                            ErrorMessage = string.Format("フォルダが存在しません。[{0}]", manager.FolderPath),
                        };
                    }

                    // 各フォルダ内が妥当である場合→出力対象
                    var result = manager.ValidateFolderStructure();
                    // A failed sub-check is rewrapped with just its message, so the sub-result's
                    // Files are not passed on.
                    if (result.Result != FolderStructureResult.ResultCode.Correct)
                    {
                        return new FolderStructureResult
                        {
                            ErrorMessage = result.ErrorMessage,
                        };
                    }

                    // Lists are concatenated in sub-manager order. For example, folder A with 2
                    // files and folder B with 3 files give a 5-entry list with A's entries first.
                    files.AddRange(result.Files);
                }

                return new FolderStructureResult
                {
                    Result = FolderStructureResult.ResultCode.Correct,
                    Files = files,
                };
            }
            catch (SinsuiToolException ex)
            {
                // Tool errors raised anywhere above become an error result instead of escaping to
                // the caller.
                return new FolderStructureResult
                {
                    ErrorMessage = ex.ErrorMessage,
                };
            }
        }

        /// <summary>
        /// データのフォーマットが妥当かを判定します。
        /// </summary>
        /// <returns>判定結果リスト</returns>
        public override List<FormatCheckResult> CheckFormat()
        {
            var list = new List<FormatCheckResult>();

            // メタデータファイルのフォーマットが正しくない場合はそれ以降の処理を終了
            var metaPath = Path.Combine(FolderPath, "METADATA.CSV");
            var meta = GetMetadataFileInstance(metaPath);
            var metaResult = meta.CheckFormat();
            list.AddRange(metaResult);
            // If IsOk rejects the metadata results, only those results are returned and no case
            // folder is examined.
            if (!IsOk(metaResult))
            {
                return list;
            }

            // Later operations such as ConvertToNetCdf, ConvertToShape and MakeContour read Meta,
            // so they depend on Meta being set, which this line does.
            Meta = meta.Entity;
            // Case names come from the parsed entity here rather than from LoadFolders as in the
            // two methods above.
            var managers = CreateSubManagers(FolderPath, Meta, meta.Entity.Folders.Select(bp => bp.Name).ToList(), SinsuiConfig.Instance.Options.Mode);

            try
            {
                // ハンドラを設定。
                managers.ForEach(m => m.RaiseProgress += this.ProgressHandler);

                var current = (double)0;
                // Each manager gets an equal share of 100. For example, 4 managers give 25.0, with
                // starting values of 0, 25, 50 and 75.
                var interval = 1.0 / managers.Count * 100;

                foreach (var manager in managers)
                {
                    // Checked before each folder. A cancellation that surfaces as
                    // OperationCanceledException leaves the remaining folders unchecked, and the
                    // partial list is still returned.
                    ConfirmCancel();

                    // 処理開始時に進捗値を更新
                    SetProgInfo(manager.FolderPath, current, interval);
                    // current is advanced after SetProgInfo, so the value reported is the start of
                    // this folder's share.
                    current += interval;

                    // 各フォルダが存在しない場合
                    if (!Directory.Exists(manager.FolderPath))
                    {
                        // A missing folder adds one NG result and the loop moves on, so results
                        // for the other folders are still collected.
                        list.Add(new FormatCheckResult(ResultCode.NG, string.Format("フォルダが存在しません。[{0}]", manager.FolderPath)));
                        continue;
                    }

                    var result = manager.CheckFormat();
                    list.AddRange(result);
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // ハンドラを削除。
                managers.ForEach(m => m.RaiseProgress -= this.ProgressHandler);
            }

            return list;
        }

        /// <summary>
        /// データをnetCDF（.nc）に変換します。
        /// </summary>
        /// <returns>判定結果</returns>
        public override List<ConvertResult> ConvertToNetCdf()
        {
            // 戻り値のリスト
            var ret = new List<ConvertResult>();

            // コンバータオブジェクトの生成
            var converter = GetMesh2NcInstance();

            // The handler is removed in finally, so the converter does not keep a reference to
            // this manager's ProgressHandler after an exception.
            try
            {
                // コンバータのプログレスイベントハンドラを設定。
                converter.RaiseProgress += this.ProgressHandler;

                // プログレス値を更新
                SetProgInfo(null, 0, 100);

                // DZONE.CSVのインスタンスを生成してフラグ情報を取得
                var dzoneFile = CreateDzoneFileInstance(string.Empty);

                // コンバータの処理メソッドを実行
                var sameMeshSizeDict = Meta.Folders.ToDictionary(f => f.Name.ToUpper(), f => IsSameMeshSizeCaseNc(f.Name));
                // The dictionary above has one entry per metadata folder, keyed by upper-cased
                // name; ToDictionary throws if two names differ only by case. In this class the
                // MAXALL flag is always true unless IsSameMeshSizeMaxallNc is overridden.
                var isSameMeshSizeMaxAll = IsSameMeshSizeMaxallNc();
                var isSameMeshSizeMaxallTime = IsSameMeshSizeMaxallTimeNc();

                // The whole folder and the CDL folder go to a single Convert call, together with
                // the DZONE flag masks and meanings. A return of -1 is treated as a write failure.
                if (converter.Convert(
                    FolderPath,
                    GetCdlFolderPath(),
                    dzoneFile.FlagMasks,
                    dzoneFile.FlagMeanings,
                    sameMeshSizeDict,
                    isSameMeshSizeMaxAll,
                    isSameMeshSizeMaxallTime) == -1)
                {
                    // 書き込みでエラーが発生→エラー出力してリターン
                    if (converter.WriteError != null)
                    {
                        // Only the write error, if present, is reported, and no output files or
                        // read errors are added. If WriteError is null the list comes back empty.
                        ret.Add(CreateConvertResult(converter.WriteError, FolderPath));
                    }

                    return ret;
                }

                // 戻り値用のリストに出力結果を追加
                ret.AddRange(CreateConvertResults(converter.OutputFiles, "NetCDF"));

                // 読み込んだファイル情報に問題があった場合は、エラーを追加
                ret.AddRange(converter.MeshReadErrors.Select(c => CreateConvertResult(c, FolderPath)));
                // Mesh read errors above are reported against the whole folder, while each
                // depth-colour error is reported against its own ErrorFile, after the successful
                // NetCDF outputs.
                ret.AddRange(converter.DepthColorReadErrors.Select(c => CreateConvertResult(c, c.ErrorFile)));
            }
            finally
            {
                // コンバータのプログレスイベントハンドラを削除。
                converter.RaiseProgress -= this.ProgressHandler;
            }

            return ret;
        }

        /// <summary>
        /// データをCSV（.csv）に変換します。
        /// </summary>
        /// <returns>判定結果</returns>
        /// <remarks>
        /// 河川モデル（＝CSV形式での変換非対応）はnullを返却します。
        /// </remarks>
        public override List<ConvertResult> ConvertToCsv()
        {
            // 非対応
            return null;
        }

        /// <summary>
        /// 精査表の作成を行います。
        /// </summary>
        /// <returns>作成成功/失敗リスト</returns>
        public override IEnumerable<MakeContourResult> MakeContour()
        {
            // 戻り値のリスト
            var ret = new List<MakeContourResult>();
            // Each contour sub-manager is paired with its contour count as a double for the
            // progress arithmetic. GetContourCount is called again here after
            // CreateSubContourManagers has already filtered on it.
            var subs = CreateSubContourManagers(FolderPath, Meta, SinsuiConfig.Instance.Options.Mode)
                .Select(m => new { Count = (double)m.GetContourCount(), Manager = m })
                .ToList();

            try
            {
                // マネージャごとの処理を順次実行
                subs.ForEach(m =>
                {
                    // マネージャのプログレスイベントハンドラを設定。
                    m.Manager.RaiseProgress += this.ProgressHandler;
                    // SelInfo is copied onto every sub-manager before any runs, so all of them use
                    // this manager's selection at the time of the call.
                    m.Manager.SelInfo = SelInfo;
                });

                var sum = subs.Sum(m => m.Count);
                var current = 0.0;
                // interval is 100 divided by the total contour count, and current grows by one
                // interval per sub-manager. For example, counts 1 and 3 give a sum of 4 and an
                // interval of 25.
                var interval = 1.0 / sum * 100;

                foreach (var sub in subs)
                {
                    // A cancellation between sub-managers keeps the contour results already added.
                    ConfirmCancel();

                    // 処理開始時に進捗値を更新
                    SetProgInfo(null, current, interval);
                    ret.AddRange(sub.Manager.MakeContour());
                    current += interval;
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // ハンドラを削除。
                subs.ForEach(m =>
                {
                    // Runs on cancellation as well, so no sub-manager keeps this handler.
                    m.Manager.RaiseProgress -= this.ProgressHandler;
                });
            }

            return ret;
        }

        /// <summary>
        /// データをshape（.shp）に変換します。
        /// </summary>
        /// <returns>判定結果</returns>
        public override List<ConvertResult> ConvertToShape()
        {
            // データ管理クラスを生成
            var managers = CreateSubManagers(FolderPath, Meta, Meta.Folders.Select(bp => bp.Name).ToList(), SinsuiConfig.Instance.Options.Mode);
            var ret = new List<ConvertResult>();

            try
            {
                // マネージャごとの処理を順次実行
                managers.ForEach(m =>
                {
                    // マネージャのプログレスイベントハンドラを設定。
                    m.RaiseProgress += this.ProgressHandler;
                    // OutputMode is passed down so each sub-manager converts with this manager's
                    // setting.
                    m.OutputMode = OutputMode;
                });

                var current = 0;
                // The share is truncated to an integer. For example, 3 managers give (int)33.33 =
                // 33, so starting values are 0, 33 and 66.
                var interval = (int)(1.0 / managers.Count * 100);

                for (var i = 0; i < managers.Count; i++)
                {
                    ConfirmCancel();

                    // 処理開始時に進捗値を更新
                    SetProgInfo(null, current, interval);

                    // Results are appended in the order of the managers list. Cancellation keeps
                    // whatever the earlier managers produced.
                    ret.AddRange(managers[i].ConvertToShape());
                    current += interval;
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // ハンドラを削除。
                managers.ForEach(m =>
                {
                    m.RaiseProgress -= this.ProgressHandler;
                });
            }

            return ret;
        }

        /// <summary>
        /// データをDxf（.dxf）に変換します。
        /// </summary>
        /// <returns>判定結果</returns>
        public override List<ConvertResult> ConvertToDxf()
        {
            // データ管理クラスを生成
            var managers = CreateSubManagers(FolderPath, Meta, Meta.Folders.Select(bp => bp.Name).ToList(), SinsuiConfig.Instance.Options.Mode);
            var ret = new List<ConvertResult>();

            try
            {
                // マネージャごとの処理を順次実行
                managers.ForEach(m =>
                {
                    // マネージャのプログレスイベントハンドラを設定。
                    m.RaiseProgress += this.ProgressHandler;
                });

                var current = 0;
                // Uses the same truncated share as ConvertToShape. Unlike there, OutputMode is not
                // copied to these sub-managers.
                var interval = (int)(1.0 / managers.Count * 100);

                for (var i = 0; i < managers.Count; i++)
                {
                    ConfirmCancel();

                    // 処理開始時に進捗値を更新
                    SetProgInfo(null, current, interval);

                    // Each sub-manager's Dxf results are appended in list order.
                    ret.AddRange(managers[i].ConvertToDxf());
                    current += interval;
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // ハンドラを削除。
                managers.ForEach(m =>
                {
                    m.RaiseProgress -= this.ProgressHandler;
                });
            }

            return ret;
        }

        /// <summary>
        /// データをKml（.kml）に変換します。
        /// </summary>
        /// <returns>判定結果</returns>
        public override List<ConvertResult> ConvertToKml()
        {
            // データ管理クラスを生成
            var managers = CreateSubKmlManagers(FolderPath, Meta, SinsuiConfig.Instance.Options.Mode);
            // The managers come from CreateSubKmlManagers, which means the fixed DZONE and MAXALL
            // subfolders rather than the case folders in Meta.
            var ret = new List<ConvertResult>();

            try
            {
                // マネージャごとの処理を順次実行
                managers.ForEach(m =>
                {
                    // マネージャのプログレスイベントハンドラを設定。
                    m.RaiseProgress += this.ProgressHandler;
                    // OutputMode is copied down as in ConvertToShape.
                    m.OutputMode = OutputMode;
                });

                var current = 0;
                var interval = (int)(1.0 / managers.Count * 100);

                for (var i = 0; i < managers.Count; i++)
                {
                    ConfirmCancel();

                    // 処理開始時に進捗値を更新
                    SetProgInfo(null, current, interval);

                    // Partial results survive a cancellation between managers.
                    ret.AddRange(managers[i].ConvertToKml());
                    current += interval;
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // ハンドラを削除。
                managers.ForEach(m =>
                {
                    m.RaiseProgress -= this.ProgressHandler;
                });
            }

            return ret;
        }

        /// <summary>
        /// CSVデータをnetCDF（.nc）/shape（.shp）/Dxf（.dxf）/精査表/Kml（.kml）の形式に変換（一括処理）する。
        /// </summary>
        /// <returns>判定結果</returns>
        public override List<ConvertResult> ConvertBatch()
        {
            // コンバータオブジェクトの生成
            var managers = CreateSubManagers(FolderPath, Meta, Meta.Folders.Select(bp => bp.Name).ToList(), SinsuiConfig.Instance.Options.Mode);
            var ret = new List<ConvertResult>();

            try
            {
                // 各マネージャのプログレスイベントハンドラを設定
                managers.ForEach(m =>
                {
                    m.RaiseProgress += this.ProgressHandler;
                    // Besides the handler, OutputMode is copied so each sub-manager's batch run
                    // follows this manager's output setting.
                    m.OutputMode = OutputMode;
                });

                var current = 0;
                // Integer share per manager, truncated as in ConvertToShape; for example, 4
                // managers give 25.
                var interval = (int)(1.0 / managers.Count * 100);

                for (var i = 0; i < managers.Count; i++)
                {
                    ConfirmCancel();

                    // 処理開始時に進捗値を更新
                    SetProgInfo(null, current, interval);

                    // Each sub-manager runs its own ConvertBatch, so which formats are produced is
                    // decided per sub-manager.
                    ret.AddRange(managers[i].ConvertBatch());
                    current += interval;
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // 各マネージャのプログレスイベントハンドラを削除
                managers.ForEach(m =>
                {
                    m.RaiseProgress -= this.ProgressHandler;
                });
            }

            return ret;
        }

        /// <summary>
        /// メッシュサイズの整合性を確認
        /// </summary>
        /// <returns>Result.Yesの場合、続行 / それ以外は中断。</returns>
        public override System.Windows.Forms.DialogResult ConfirmMeshSize4Nc()
        {
            // 差分がある場合は、確認問い合わせを行う。
            var diffFileNames = new List<string>(); // メッシュサイズが異なるcase名
            // Cases are the keys registered in GlobalValue for the DepthSpeed CSV type, not
            // Meta.Folders.
            foreach (var key in GlobalValue.GetCases(GlobalValue.CsvTypes.DepthSpeed).Keys)
            {
                if (!IsSameMeshSizeCaseNc(key))
                {
                    diffFileNames.Add(key);
                }
            }

            if (diffFileNames.Any())
            {
                // For mismatching cases A and B the three lines below give "A.CSV, B.CSV",
                // "A_TIME.CSV, B_TIME.CSV" and "A.NC, B.NC" for the message placeholders.
                Func<List<string>, string, string> suf = (diff, suffix) =>
                {
                    return string.Join(", ", diff.Select(c => c + suffix));
                };
                var names = suf(diffFileNames, ".CSV");
                var manames = suf(diffFileNames, "_TIME.CSV");
                var nnames = suf(diffFileNames, ".NC");

                // A single prompt covers every mismatching case. Any answer other than Yes ends
                // the check with No.
                if (System.Windows.Forms.MessageBox.Show(string.Format(ConfirmMessage, names, manames, nnames), Constant.ApplicationName, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.Yes)
                {
                    return System.Windows.Forms.DialogResult.No;
                }
            }

            // MAXALL.CSVとHIGHESTWL.CSVのサイズが違っていた場合
            if (!IsSameMeshSizeMaxallNc() && System.Windows.Forms.MessageBox.Show(string.Format(ConfirmMessage, "MAXALL.CSV", "HIGHESTWL.CSV", "MAXALL.NC"), Constant.ApplicationName, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.Yes)
            {
                return System.Windows.Forms.DialogResult.No;
            }

            // MAXALL_TIME.CSVとDZONE.CSVのサイズが違っていた場合
            if (!IsSameMeshSizeMaxallTimeNc() && System.Windows.Forms.MessageBox.Show(string.Format(ConfirmMessage, "MAXALL_TIME.CSV", "DZONE.CSV", "MAXALL_TIME.NC"), Constant.ApplicationName, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.Yes)
            {
                return System.Windows.Forms.DialogResult.No;
            }

            // The two checks above short-circuit, so a prompt appears only on a mismatch, and the
            // first declined prompt returns No without asking the rest. Yes means each mismatch
            // was accepted or none was found.
            return System.Windows.Forms.DialogResult.Yes;
        }

        /// <summary>
        /// case名ファイルに関するメッシュサイズの整合性を判定
        /// </summary>
        /// <param name="casename">case名</param>
        /// <returns>判定結果</returns>
        protected virtual bool IsSameMeshSizeCaseNc(string casename)
        {
            // A case is consistent when its DepthSpeed and Time meshes, both looked up by the same
            // case name, have the same size.
            return GlobalValue.IsSameSizeMesh(GlobalValue.CsvTypes.DepthSpeed, casename, GlobalValue.CsvTypes.Time, casename);
        }

        /// <summary>
        /// MAXALLに関するメッシュサイズの整合性を判定
        /// </summary>
        /// <returns>判定結果</returns>
        protected virtual bool IsSameMeshSizeMaxallNc()
        {
            // Always true in this class, so ConfirmMeshSize4Nc never shows the MAXALL prompt and
            // ConvertToNetCdf always receives true, unless a subclass overrides this.
            return true;
        }

        /// <summary>
        /// MAXALL_TIMEに関するメッシュサイズの整合性を判定
        /// </summary>
        /// <returns>判定結果</returns>
        protected virtual bool IsSameMeshSizeMaxallTimeNc()
        {
            // Compares the MaxallTime mesh with the Dzone mesh, matching the MAXALL_TIME.CSV and
            // DZONE.CSV prompt above.
            return GlobalValue.IsSameSizeMesh(GlobalValue.CsvTypes.MaxallTime, GlobalValue.CsvTypes.Dzone);
        }

        #endregion パブリックメソッド

        #region プロテクトメソッド

        /// <summary>
        /// DZONE、MAXALLのデータ管理クラスを生成します。
        /// </summary>
        /// <param name="folderPath">データ管理クラスで保持するフォルダパス</param>
        /// <param name="meta">メタデータ</param>
        /// <param name="mode">モード</param>
        /// <returns>データ管理クラス集</returns>
        protected virtual List<CsvDataManager> CreateSubKmlManagers(string folderPath, MetadataEntity meta, SinsuiMode mode)
        {
            // Uses the fixed DZONE and MAXALL subfolders of folderPath; meta is not used to choose
            // folders.
            var list = new List<CsvDataManager>()
            {
                DataManagerFactory.CsvDzoneFactory(Path.Combine(folderPath, "DZONE"), mode),
                DataManagerFactory.CsvMaxAllFactory(Path.Combine(folderPath, "MAXALL"), mode),
            };

            // Sets IsCheckMeta to false and gives each manager this meta and this manager's
            // CancelSource, so both share one cancellation source.
            list.ForEach(m => InitSubManagers(m, false, meta, CancelSource));

            return list;
        }

        /// <summary>
        /// cas名フォルダ、MAXALLフォルダのデータ管理クラスを生成します。
        /// </summary>
        /// <param name="folderPath">データ管理クラスで保持するフォルダパス</param>
        /// <param name="meta">メタデータ</param>
        /// <param name="mode">モード</param>
        /// <returns>データ管理クラス集</returns>
        protected virtual List<CsvDataManager> CreateSubCsv2NcManagers(string folderPath, MetadataEntity meta, SinsuiMode mode)
        {
            var list = new List<CsvDataManager>();

            // One case manager per metadata folder, then MAXALL. Unlike CreateSubKmlManagers,
            // these are not passed through InitSubManagers.
            list.AddRange(meta.Folders.Select(cs => DataManagerFactory.CsvCaseFactory(Path.Combine(folderPath, cs.Name), mode)));
            list.Add(DataManagerFactory.CsvMaxAllFactory(Path.Combine(folderPath, "MAXALL"), mode));

            return list;
        }

        /// <summary>
        /// 精査表に対応した、データ管理クラスを生成します。
        /// </summary>
        /// <param name="folderPath">データ管理クラスで保持するフォルダパス</param>
        /// <param name="meta">メタデータ</param>
        /// <param name="mode">モード</param>
        /// <returns>データ管理クラス集</returns>
        protected virtual List<CsvDataManager> CreateSubContourManagers(string folderPath, MetadataEntity meta, SinsuiMode mode)
        {
            // An empty case list is passed, and only managers that report at least one contour are
            // kept.
            return CreateSubManagers(folderPath, meta, new List<string>(), mode)
                .Where(m => m.GetContourCount() > 0)
                .ToList();
        }

        /// <summary>
        /// サブマネージャのリストを生成します。
        /// </summary>
        /// <param name="folderPath">データ管理クラスで保持するフォルダパス</param>
        /// <param name="meta">メタデータ</param>
        /// <param name="cases">Caseデータリスト</param>
        /// <param name="mode">モード</param>
        /// <returns>データ管理クラス集</returns>
        protected virtual List<CsvDataManager> CreateSubManagers(string folderPath, MetadataEntity meta, List<string> cases, SinsuiMode mode)
        {
            // With no override, every loop over sub-managers in this class runs zero times. In
            // that case IsTargetFolder returns true and ValidateFolderStructure returns Correct
            // with an empty file list.
            return new List<CsvDataManager>();
        }

        /// <summary>
        /// サブマネージャの初期化処理を実行します。
        /// </summary>
        /// <param name="manager">初期化対象のマネージャ</param>
        /// <param name="isCheckMeta">メタ情報確認実施フラグ</param>
        /// <param name="meta">メタデータ</param>
        /// <param name="cancelSource">キャンセルオブジェクト</param>
        protected static void InitSubManagers(CsvDataManager manager, bool isCheckMeta, MetadataEntity meta, System.Threading.CancellationTokenSource cancelSource)
        {
            // Plain assignments, so all managers given the same meta and cancelSource share those
            // objects.
            manager.IsCheckMeta = isCheckMeta;
            manager.Meta = meta;
            manager.CancelSource = cancelSource;
        }

        #endregion プロテクトメソッド
    }
}
