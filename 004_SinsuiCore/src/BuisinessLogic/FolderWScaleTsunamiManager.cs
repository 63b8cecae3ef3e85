/*
 * Decides whether a tsunami wave-scale folder should be processed, checks its structure and file
 * formats, and builds managers for the data folders beneath it. The folder's METADATA.CSV drives
 * the work: each folder name it lists becomes a case-folder manager, alongside managers for
 * fixed-name subfolders such as max-all, kensaku, arrival-time, wave-max, highest-WL and official.
 * The parent folder's name is matched against two code patterns to classify the folder as Shinsui,
 * Hanran or Unknown, and that type decides which children are created and which rules apply. The
 * CreateSub*Managers overrides each reread the metadata, rebuild the same child list and then
 * filter it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SinsuiCore.Common;
using SinsuiCore.Common.GlobalValue;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 津波WScaleフォルダ管理クラス
    /// </summary>
    public class FolderWScaleTsunamiManager : FolderWScaleManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">津波WScaleフォルダパス</param>
        public FolderWScaleTsunamiManager(string folderPath)
            : base(folderPath)
        {
            // Makes CheckFormat add one folder-level entry under this folder path that summarises
            // every info collected, including the children's.
            this.IsAddFolderResult = true;

            return;
        }

        /// <summary>
        /// 津波WScaleフォルダより現象のデータ保存フォルダ種別の取得
        /// </summary>
        /// <returns></returns>
        protected override DataFolderType GetDataFolderType()
        {
            // Combining with ".." and resolving through GetFullPath gives the parent directory,
            // and GetFileName takes its last segment, so "…\A\B" yields "A".
            string parentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(this.FolderPath, "..")));

            // 振幅の津波
            if (Constant.ShinsuiCodeFolder.IsMatch(parentFolderName))
            {
                // The Shinsui pattern is tested first, so a parent name that matches both patterns
                // is classified as Shinsui.
                return DataFolderType.Shinsui;
            }

            // 遡上の津波
            if (Constant.TsunamiCodeFolder.IsMatch(parentFolderName))
            {
                return DataFolderType.Hanran;
            }

            // Reached when the parent name matches neither code pattern.
            return DataFolderType.Unknown;
        }

        /// <summary>
        /// 配下フォルダ構成チェック
        /// </summary>
        /// <returns>true:対象フォルダ,false:対象外フォルダ</returns>
        public override bool IsTargetFolder()
        {
            // 振幅の津波(L2)
            if (Constant.WScaleL2Folder.IsMatch(this.FolderName))
            {
                // The L2, L1 and Any name patterns are accepted on the name alone, with no look at
                // the folder's contents.
                return true;
            }

            // 振幅の津波(L1)
            if (Constant.WScaleL1Folder.IsMatch(this.FolderName))
            {
                return true;
            }

            // 振幅の津波(任意)
            if (Constant.WScaleAnyFolder.IsMatch(this.FolderName))
            {
                return true;
            }

            // 振幅の津波(フリー)
            if (Constant.WScaleFreeFolder.IsMatch(this.FolderName))
            {
                // A Free-named folder needs evidence. All seven factories get this folder's own
                // path, not a subfolder's, so this asks whether the folder itself looks like one
                // of those data folders. Any factory may return null, which is why each check
                // below guards against it.
                CsvMaxAllManager csvMaxAllManager = DataManagerFactory.CsvMaxAllManagerFactory(this.FolderPath);
                CsvCaseManager csvCaseManager = DataManagerFactory.CsvCaseManagerFactory(this.FolderPath);
                CsvKensakuManager csvKensakuManager = DataManagerFactory.CsvKensakuManagerFactory(this.FolderPath);
                CsvTimelineManager csvTimelineManager = DataManagerFactory.CsvTimelineManagerFactory(this.FolderPath);
                CsvWaveMaxManager csvWaveMaxManager = DataManagerFactory.CsvWaveMaxManagerFactory(this.FolderPath);
                CsvHighestWlManager csvHighestWlManager = DataManagerFactory.CsvHighestWlManagerFactory(this.FolderPath);
                FolderOfficialManager folderOfficialManager = DataManagerFactory.FolderOfficialManagerFactory(this.FolderPath);

                if (csvMaxAllManager != null && csvMaxAllManager.IsTargetFolder())
                {
                    return true;
                }

                if (csvCaseManager != null && csvCaseManager.IsTargetFolder())
                {
                    return true;
                }

                if (csvKensakuManager != null && csvKensakuManager.IsTargetFolder())
                {
                    return true;
                }

                if (csvTimelineManager != null && csvTimelineManager.IsTargetFolder())
                {
                    return true;
                }

                if (csvWaveMaxManager != null && csvWaveMaxManager.IsTargetFolder())
                {
                    return true;
                }

                if (csvHighestWlManager != null && csvHighestWlManager.IsTargetFolder())
                {
                    return true;
                }

                if (folderOfficialManager != null && folderOfficialManager.IsTargetFolder())
                {
                    return true;
                }

                // Tests are tried in order and the first hit wins. After the manager tests come
                // METADATA.CSV in the folder itself, then the known fixed-name subfolders, then
                // case-named subfolders.
                if (File.Exists(Path.Combine(this.FolderPath, "METADATA.CSV")))
                {
                    return true;
                }

                // 指定されたディレクトリ中のサブディレクトリの中から、公式フォルダ名称が含まれる場合は処理対象とする
                if (Directory.Exists(Path.Combine(this.FolderPath, Constant.OfficialFolder.Name)))
                {
                    return true;
                }

                // 指定されたディレクトリ中のサブディレクトリの中から、最大水位フォルダ名称が含まれる場合は処理対象とする
                if (Directory.Exists(Path.Combine(this.FolderPath, Constant.MaxAllFolder.Name)))
                {
                    return true;
                }

                // 指定されたディレクトリ中のサブディレクトリの中から、波形が大きい時刻フォルダ名称が含まれる場合は処理対象とする
                if (Directory.Exists(Path.Combine(this.FolderPath, Constant.KensakuFolder.Name)))
                {
                    return true;
                }
                
                // 指定されたディレクトリ中のサブディレクトリの中から、到達時間フォルダ名称が含まれる場合は処理対象とする
                if (Directory.Exists(Path.Combine(this.FolderPath, Constant.ArrivalTimeFolder.Name)))
                {
                    return true;
                }
                
                // 指定されたディレクトリ中のサブディレクトリの中から、波形の時系列が含まれる場合は処理対象とする
                if (Directory.Exists(Path.Combine(this.FolderPath, Constant.TsunamiMaxFolder.Name)))
                {
                    return true;
                }
                
                // 指定されたディレクトリ中のサブディレクトリの中から、最高潮位フォルダ名称が含まれる場合は処理対象とする
                if (Directory.Exists(Path.Combine(this.FolderPath, Constant.HighestWlFolder.Name)))
                {
                    return true;
                }

                // 指定されたディレクトリ中のサブディレクトリの中から、ケース名称フォルダが含まれる場合は処理対象とする
                if (this.GetTargetSubFolderPaths(this.FolderPath, Constant.CaseTsunamiFolder.Format).Count > 0)
                {
                    // At least one subfolder whose name fits the case-folder format is enough.
                    return true;
                }

                // 遡上の津波配下の時
                string parentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(this.FolderPath, "..")));

                // 遡上の津波配下の時は、条件に合致しなくても処理対象とする
                if (Constant.TsunamiCodeFolder.IsMatch(parentFolderName))
                {
                    // Under a parent that matches the tsunami code, a Free folder is accepted even
                    // when none of the tests above matched.
                    return true;
                }
            }

            // Reached for names that match none of the four patterns, and for Free folders that
            // fail every test.
            return false;
        }

        /// <summary>
        /// 配下フォルダ構成エラーメッセージ取得
        /// </summary>
        /// <returns>エラーメッセージ</returns>
        public override string ValidateParentFolderStructure()
        {
            // Returns one of three kinds of value: string.Empty when the parent type and this
            // folder's name fit together, null when the parent is recognised but the name is the
            // wrong kind, and a message when the parent matches neither pattern.
            string parentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(this.FolderPath, "..")));

            // 振幅の津波
            if (Constant.ShinsuiCodeFolder.IsMatch(parentFolderName))
            {
                // A Shinsui parent accepts only Any or Free children.
                if (Constant.WScaleAnyFolder.IsMatch(this.FolderName) || Constant.WScaleFreeFolder.IsMatch(this.FolderName))
                {
                    return string.Empty;
                }

                return null;
            }

            // 遡上の津波
            if (Constant.TsunamiCodeFolder.IsMatch(parentFolderName))
            {
                // A tsunami-code parent accepts only L2 or L1 children.
                if (Constant.WScaleL2Folder.IsMatch(this.FolderName) || Constant.WScaleL1Folder.IsMatch(this.FolderName))
                {
                    return string.Empty;
                }

                return null;
            }

            // Each sample folder name has every '0' replaced by 'x' for display in the message.
            return string.Format("上位のデータ保存フォルダ({0}|{1})が見つかりません。フォルダ構成を確認してください。",
                Constant.ShinsuiCodeFolder.GetFolderNameSample().Replace('0', 'x'),
                Constant.TsunamiCodeFolder.GetFolderNameSample().Replace('0', 'x'));
        }

        /// <summary>
        /// 配下フォルダ構成チェック
        /// </summary>
        /// <returns>チェック結果</returns>
        public override FolderStructureResult ValidateFolderStructure(bool isSelectFolder)
        {
            try
            {
                List<string> files = new List<string>();

                // ここでMETADATAのチェックを行っておく
                if (isSelectFolder)
                {
                    // The parent check runs only when this folder is the one the user selected.
                    // This class validates its children with false, so they skip the check.
                    string parentValidateMessage = this.ValidateParentFolderStructure();

                    // Only an empty string lets validation continue; null or a message stops it
                    // with no OK code.
                    if (parentValidateMessage != string.Empty)
                    {
                        return new FolderStructureResult
                        {
                            ErrorMessage = parentValidateMessage,
                        };
                    }
                }

                string filePath = this.GetMetadataCsvFilePath();

                // A missing METADATA.CSV is a hard error, because the child list below depends on
                // it.
                if (!File.Exists(filePath))
                {
                    return new FolderStructureResult
                    {
                        ErrorMessage = string.Format("メタデータファイルが存在しません。[{0}]", filePath),
                    };
                }

                // The returned Files list starts with the metadata file. Children's files are
                // appended after it in manager order.
                files.Add(this.GetRelativeFilePath(filePath));

                // LoadFolders gives the folder names listed in the metadata. A SinsuiToolException
                // thrown while reading is turned into an error result by the catch at the end.
                List<string> folders = this.CreateMetadataFileInstance(filePath).LoadFolders();

                // 振幅の津波の場合、フォルダ説明が1件以上定義されている必要がある
                if (this.DataFolderType == DataFolderType.Shinsui && folders.Count == 0)
                {
                    // A Hanran folder may list no folders, because its children can still come
                    // from the fixed-name subfolders.
                    return new FolderStructureResult
                    {
                        ErrorMessage = string.Format("フォルダ説明({0}～)が定義されていません。[{1}]",
                            Constant.CaseTsunamiFolder.Prefix, filePath),
                    };
                }

                // 配下のフォルダチェックマネージャ生成
                List<DataManager> managers = this.CreateSubManagers(folders);

                // 最低1つは対象フォルダが存在する(津波WScaleフォルダの配下に対象フォルダ無しはあり得ない)
                if (managers.Count == 0)
                {
                    // The format puts the sample subfolder text ({1}) before the bracketed folder
                    // path ({0}).
                    return new FolderStructureResult
                    {
                        ErrorMessage = string.Format("配下に対象フォルダが存在しません。{1}[{0}]",
                            this.FolderPath, this.GetSubFolderSample()),
                    };
                }

                // 配下のフォルダ構成チェック
                foreach (DataManager manager in managers)
                {
                    // フォルダが存在しない時は構成エラーメッセージを返す
                    if (!Directory.Exists(manager.FolderPath))
                    {
                        // Managers are checked in creation order, and the first failure stops
                        // validation. For Shinsui the max-all and official managers are created
                        // even when their folders are absent, so a missing one is reported here.
                        return new FolderStructureResult
                        {
                            ErrorMessage = string.Format("フォルダが存在しません。[{0}]", manager.FolderPath),
                        };
                    }

                    // Passing false makes the child skip its own parent-folder check.
                    FolderStructureResult result = manager.ValidateFolderStructure(false);

                    if (result.Result != ResultCode.OK)
                    {
                        // Only the child's message is copied, so Result keeps its default rather
                        // than OK.
                        return new FolderStructureResult
                        {
                            ErrorMessage = result.ErrorMessage,
                        };
                    }
                    else
                    {
                        if (!ReferenceEquals(result.Files, null))
                        {
                            // Each child file path is prefixed with the child folder's last
                            // segment, so a child at "…\W\sub" reporting "x.csv" adds "sub\x.csv".
                            files.AddRange(result.Files.Select(f => Path.Combine(Path.GetFileName(manager.FolderPath), f)).ToList());
                        }
                    }
                }

                // OK is returned only after every child has passed.
                return new FolderStructureResult
                {
                    Result = ResultCode.OK,
                    Files = files,
                };
            }
            catch (SinsuiToolException ex)
            {
                // Only SinsuiToolException is turned into a result here. Any other exception
                // reaches the caller.
                return new FolderStructureResult
                {
                    ErrorMessage = ex.ErrorMessage,
                };
            }
        }

        /// <summary>
        /// フォーマットチェック実行
        /// </summary>
        /// <returns>チェック結果</returns>
        public override FormatCheckResult CheckFormat()
        {
            FormatCheckResult formatCheckResult = new FormatCheckResult();

            // 津波WS用METADATAインスタンス生成
            CsvMetadataFile csvMetadataTsunamiFile = this.CreateMetadataFileInstance(this.GetMetadataCsvFilePath());

            // フォーマットチェックを実行
            List<FormatCheckResultInfo> infos = csvMetadataTsunamiFile.CheckFormat();
            // The metadata file's own error count goes into the result along with its infos.
            formatCheckResult.AddInfos(infos, csvMetadataTsunamiFile.FormatCheckErrorCount);

            // データが存在しないかフォーマットチェックに失敗
            if (!this.IsOK(formatCheckResult.Infos))
            {
                // 津波WS用METADATAに、フォルダ構成NGを追加してエラー終了
                formatCheckResult.AddFolderNG(this.FolderPath);

                // Children are not checked when the metadata check fails, so their errors never
                // appear in this result.
                return formatCheckResult;
            }

            // メタデータより、津波WSフォルダ配下のフォルダ名称一覧を取得し、フォルダ名称一覧でマネージャを生成
            List<string> fineNames = csvMetadataTsunamiFile.Entity.Folders.Select(f => f.Name).ToList();
            // Folder names come from the entity parsed during CheckFormat, not from LoadFolders as
            // in the other methods. Names whose case manager does not report itself as a target
            // are dropped.
            List<DataManager> managers = this.CreateSubManagers(fineNames);

            try
            {
                // Children's progress events are forwarded through this manager. The finally block
                // detaches them again, even on cancellation or failure.
                managers.ForEach(m => { m.RaiseProgress += this.ProgressHandler; });

                double prog = 0.0;
                // Progress is split evenly: 4 managers give a step of 25, reported at 0, 25, 50
                // and 75. With no managers the step is positive infinity, but the loop never runs.
                double step = 100.0 / managers.Count;

                foreach (DataManager manager in managers)
                {
                    // Cancellation is checked before each child. An OperationCanceledException
                    // leaves the loop and returns the partial result without the folder summary.
                    this.ConfirmCancel();

                    this.SetProgInfo(manager.FolderPath, prog, step);
                    prog += step;

                    if (!Directory.Exists(manager.FolderPath))
                    {
                        // Unlike ValidateFolderStructure, a missing folder is recorded as NG and
                        // checking continues with the remaining children.
                        formatCheckResult.AddInfo(new FormatCheckResultInfo(ResultCode.NG,
                            string.Format("フォルダが存在しません。[{0}]", manager.FolderPath)));

                        continue;
                    }

                    // 格子タイプによって異なる、配下フォルダのフォーマットチェック
                    formatCheckResult.AddResult(manager.CheckFormat());
                }

                // サブフォルダのチェック結果を親フォルダに登録する必要があるかどうか
                if (this.IsAddFolderResult)
                {
                    // The summary uses every info gathered so far, including the metadata results
                    // and the children's.
                    formatCheckResult.AddFolder(this.FolderPath, formatCheckResult.Infos);
                }
            }
            catch (OperationCanceledException)
            {
                // do nothing
            }
            finally
            {
                managers.ForEach(m => { m.RaiseProgress -= this.ProgressHandler; });
            }

            return formatCheckResult;
        }

        /// <summary>
        /// SHPファイル作成を行うCSVファイル種別取得
        /// </summary>
        /// <returns>SHPファイル作成を行うCSVファイル種別配列</returns>
        public override CsvType[] GetShapeCsvTypes()
        {
            // These five CSV types are the ones passed on to SHP file creation.
            return new CsvType[]
            {
                CsvType.MaxAll,
                CsvType.MaxAllTime,
                CsvType.CaseDepth,
                CsvType.CaseTime,
                CsvType.HighestWl,
            };
        }

        /// <summary>
        /// 配下フォルダのマネージャ生成
        /// </summary>
        /// <param name="folders">配下フォルダ名称一覧</param>
        /// <returns>生成したマネージャ</returns>
        private List<DataManager> CreateSubManagers(List<string> folders)
        {
            // Managers are added in a fixed order: max-all, then case folders in metadata order,
            // then kensaku, arrival-time, wave-max, highest-WL and official. Validation and
            // progress follow this order.
            List<DataManager> managers = new List<DataManager>();

            // 最大水位フォルダのマネージャ生成
            string shpPathMaxAll = Path.Combine(this.FolderPath, Constant.MaxAllFolder.Name);

            // 津波WSが振幅の津波(shpPathMaxAllは存在しないフォルダ)か最大水位フォルダが存在する場合
            if (this.DataFolderType == DataFolderType.Shinsui || Directory.Exists(shpPathMaxAll))
            {
                // For Shinsui the max-all manager is created whether or not the folder exists. For
                // other types it is created only when the folder exists.
                CsvMaxAllManager maxAllManager = DataManagerFactory.CsvMaxAllManagerFactory(shpPathMaxAll);
                if (maxAllManager != null)
                {
                    managers.Add(maxAllManager);
                }
            }

            // ケースフォルダのマネージャ生成
            if (!ReferenceEquals(folders, null))
            {
                foreach (string folderName in folders)
                {
                    // A null folder list is tolerated and simply adds no case managers.
                    CsvCaseManager casenManager = DataManagerFactory.CsvCaseManagerFactory(Path.Combine(this.FolderPath, folderName));

                    if (!ReferenceEquals(casenManager, null) && casenManager.IsTargetFolder())
                    {
                        // A listed folder whose manager does not report itself as a target is
                        // silently left out, so no later check sees it.
                        managers.Add(casenManager);
                    }
                }
            }

            // 波形が大きい時刻フォルダのマネージャ生成
            string shpPathKensaku = Path.Combine(this.FolderPath, Constant.KensakuFolder.Name);
            if (Directory.Exists(shpPathKensaku))
            {
                CsvKensakuManager kensakuManager = DataManagerFactory.CsvKensakuManagerFactory(shpPathKensaku);
                if (kensakuManager != null)
                {
                    managers.Add(kensakuManager);
                }
            }

            // 到達時間フォルダのマネージャ生成
            string shpPathArrivalTime = Path.Combine(this.FolderPath, Constant.ArrivalTimeFolder.Name);
            if (Directory.Exists(shpPathArrivalTime))
            {
                CsvTimelineManager timelineManager = DataManagerFactory.CsvTimelineManagerFactory(shpPathArrivalTime);
                if (timelineManager != null)
                {
                    managers.Add(timelineManager);
                }
            }

            // 波数パラメータフォルダのマネージャ生成
            string shpPathTsunamiMax = Path.Combine(this.FolderPath, Constant.TsunamiMaxFolder.Name);
            if (Directory.Exists(shpPathTsunamiMax))
            {
                CsvWaveMaxManager waveMaxManager = DataManagerFactory.CsvWaveMaxManagerFactory(shpPathTsunamiMax);
                if (waveMaxManager != null)
                {
                    managers.Add(waveMaxManager);
                }
            }

            // 最高潮位フォルダのマネージャ生成
            string shpPathTideMax = Path.Combine(this.FolderPath, Constant.HighestWlFolder.Name);
            if (Directory.Exists(shpPathTideMax))
            {
                CsvHighestWlManager highestWlManager = DataManagerFactory.CsvHighestWlManagerFactory(shpPathTideMax);
                if (highestWlManager != null)
                {
                    managers.Add(highestWlManager);
                }
            }

            // 公式フォルダのマネージャ生成
            if (this.DataFolderType == DataFolderType.Shinsui)
            {
                // The official manager is added only for Shinsui, and without checking that its
                // folder exists.
                FolderOfficialManager officialManager = DataManagerFactory.FolderOfficialManagerFactory(Path.Combine(this.FolderPath, Constant.OfficialFolder.Name));

                if (officialManager != null)
                {
                    managers.Add(officialManager);
                }
            }

            // キャンセル通知トークンの登録
            managers.ForEach(m => m.CancelSource = this.CancelSource);

            // Every returned child shares this manager's CancelSource, which is assigned just
            // above, so one cancel reaches all of them.
            return managers;
        }

        /// <summary>
        /// 格子データチェックマネージャ配下の最速開始時刻マップCSVフォルダ表示用マネージャ生成
        /// </summary>
        /// <returns>最速開始時刻マップCSVフォルダ表示用マネージャ一覧</returns>
        protected override List<DataManager> CreateSubSimpleTileManagers()
        {
            // 配下のケース名称マネージャ生成用フォルダ一覧取得
            List<string> folders = this.CreateMetadataFileInstance(this.GetMetadataCsvFilePath()).LoadFolders();

            // 配下のフォルダチェックマネージャ生成
            List<DataManager> managers = this.CreateSubManagers(folders);

            // Each of these overrides rereads METADATA.CSV and rebuilds all children on every
            // call, then keeps those that report the matching target kind.
            return managers.Where(m => m.IsSimpleTileTarget()).ToList();
        }

        /// <summary>
        /// 格子データチェックマネージャ配下の等値線図CSVフォルダ表示用マネージャ生成
        /// </summary>
        /// <returns>等値線図CSVフォルダ表示用マネージャ一覧</returns>
        protected override List<DataManager> CreateSubContourManagers()
        {
            // 配下のケース名称マネージャ生成用フォルダ一覧取得
            List<string> folders = this.CreateMetadataFileInstance(this.GetMetadataCsvFilePath()).LoadFolders();

            // 配下のフォルダチェックマネージャ生成
            List<DataManager> managers = this.CreateSubManagers(folders);

            // Keeps the children that report themselves as contour targets.
            return managers.Where(m => m.IsContourTarget()).ToList();
        }

        /// <summary>
        /// 格子データチェックマネージャ配下のSHPフォルダ表示用マネージャ生成
        /// </summary>
        /// <returns>SHPフォルダ表示用マネージャ一覧</returns>
        protected override List<DataManager> CreateSubShapeManagers()
        {
            // 配下のケース名称マネージャ生成用フォルダ一覧取得
            List<string> folders = this.CreateMetadataFileInstance(this.GetMetadataCsvFilePath()).LoadFolders();

            // 配下のフォルダチェックマネージャ生成
            List<DataManager> managers = this.CreateSubManagers(folders);

            // Keeps the children that report themselves as shape targets.
            return managers.Where(m => m.IsShapeTarget()).ToList();
        }

        /// <summary>
        /// 格子データチェックマネージャ配下のタイル配置図フォルダ表示用マネージャ生成
        /// </summary>
        /// <returns>タイル配置図フォルダ表示用マネージャ一覧</returns>
        protected override List<DataManager> CreateSubTileManagers()
        {
            // 配下のケース名称マネージャ生成用フォルダ一覧取得
            List<string> folders = this.CreateMetadataFileInstance(this.GetMetadataCsvFilePath()).LoadFolders();

            // 配下のフォルダチェックマネージャ生成
            List<DataManager> managers = this.CreateSubManagers(folders);

            // Keeps the children that report themselves as tile targets.
            return managers.Where(m => m.IsTileTarget()).ToList();
        }

        /// <summary>
        /// 格子データチェックマネージャ配下のバッチ処理フォルダ表示用マネージャ生成
        /// </summary>
        /// <returns>バッチ処理フォルダ表示用マネージャ一覧</returns>
        protected override List<DataManager> CreateSubBatchManagers()
        {
            // 配下のケース名称マネージャ生成用フォルダ一覧取得
            List<string> folders = this.CreateMetadataFileInstance(this.GetMetadataCsvFilePath()).LoadFolders();

            // 配下のフォルダチェックマネージャ生成
            List<DataManager> managers = this.CreateSubManagers(folders);

            // The batch list is the union of the shape and tile targets. A child that is both
            // appears once.
            return managers.Where(m => m.IsShapeTarget() || m.IsTileTarget()).ToList();
        }
        
        /// <summary>
        /// 津波WScale配下のMETADATA.CSVファイルパス取得
        /// </summary>
        /// <returns>MetaDataCsvファイル格納パス</returns>
        private string GetMetadataCsvFilePath()
        {
            // The metadata file is always looked up directly in this folder under the fixed name
            // METADATA.CSV.
            return Path.Combine(this.FolderPath, "METADATA.CSV");
        }

        /// <summary>
        /// 指定されたファイルパスのMETADATA.CSVファイルインスタンス生成
        /// </summary>
        /// <param name="filePath">津波WS用METADATA.CSVファイル格納パス</param>
        /// <returns>津波WS用METADATA.CSVファイルインスタンス</returns>
        private CsvMetadataFile CreateMetadataFileInstance(string filePath)
        {
            // Returns the tsunami-specific metadata type through the base CsvMetadataFile type, so
            // the LoadFolders, CheckFormat and Entity calls above use its behaviour.
            return new CsvMetadataTsunamiFile(filePath);
        }
    }
}
