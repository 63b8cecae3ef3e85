/*
 * Manages one Kasen code folder. The constructor classifies it once: the grandparent folder's name
 * gives Shinsui, Riskmap, Hanran or Unknown, and its own name may match the merge pattern. Those
 * two fixed values decide whether METADATA.CSV is read, which child managers CreateSubManagers
 * builds, which CSV types each output step uses, and whether CheckFormat records a folder result.
 * ValidateFolderStructure and CheckFormat walk the same child list, calling
 * ValidateFolderStructure(false) or CheckFormat on each child. SortID lets a sorted list put code,
 * sewer and merge folders in that sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Common.GlobalValue;

namespace SinsuiCore.BuisinessLogic
{
	/// <summary>
	/// 水系（河川用)マネージャ	
	/// </summary>
	public class FolderKasenCodeManager : FolderDataManager, IComparable
	{
		/// <summary>
		/// データ保存フォルダ種類
		/// </summary>
		private DataFolderType DataFolderType { get; }

		/// <summary>
		/// 河川/下水道か
		/// </summary>
		public bool IsMerge { get; }

		/// <summary>
		/// ソート用ID
		/// </summary>
		private string SortID { get; }

		// ==========================================================================
		//
		//     ファクトリメソッドから利用すること
		//
		// ==========================================================================

		/// <summary>
		/// コンストラクタ(継承クラスから呼ぶ)
		/// </summary>
		/// <param name="folderPath">フォルダパス</param>
		public FolderKasenCodeManager(string folderPath) : base(folderPath)
		{
			// The base constructor has already set FolderPath and FolderName. DataFolderType and
			// IsMerge must be assigned before IsAddFolderResult, which reads both.
			DataFolderType = GetDataFolderType();
			IsMerge = Constant.KasenMergeFolder.IsMatch(FolderName);
			SortID = GetSortID();

			// 追加用の結果[河川/下水道][リスク]の場合は追加しない
			IsAddFolderResult = !(DataFolderType == DataFolderType.Riskmap && IsMerge);
		}

		/// <summary>
		/// データ保存フォルダの種類を取得
		/// </summary>
		/// <returns>データ保存フォルダ種類</returns>
		private DataFolderType GetDataFolderType()
		{
			// Combining ".." twice and normalising with GetFullPath gives the grandparent
			// directory. For a FolderPath ending in A\B\C, the name tested is A.
			string parentName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..")));

			// Patterns are tried in the order Shinsui, Riskmap, Hanran, and the first match wins.
			if (Constant.ShinsuiCodeFolder.IsMatch(parentName))
			{
				return DataFolderType.Shinsui;
			}

			if (Constant.RiskmapCodeFolder.IsMatch(parentName))
			{
				return DataFolderType.Riskmap;
			}

			if (Constant.HanranCodeFolder.IsMatch(parentName))
			{
				return DataFolderType.Hanran;
			}

			// Unknown is never tested for directly, so it falls into every "otherwise" branch
			// below. For example, it still reads METADATA.CSV, and it gets MaxAll only when that
			// folder exists.
			return DataFolderType.Unknown;
		}

		/// <summary>
		/// ソート用IDを取得
		/// </summary>
		/// <returns>ソート用ID</returns>
		private string GetSortID()
		{
			// The numeric prefix groups folders by kind before name. A code folder "1_X" sorts
			// ahead of a sewer folder "2_A" even though A precedes X.
			if (Constant.KasenCodeFolder.IsMatch(FolderName))
			{
				return $"1_{FolderName}";
			}

			if (Constant.KasenSewerFolder.IsMatch((FolderName)))
			{
				return $"2_{FolderName}";
			}

			if (Constant.KasenMergeFolder.IsMatch(FolderName))
			{
				return $"3_{FolderName}";
			}

			// A name matching none of the patterns gets an empty SortID, which compares lower than
			// any prefixed value, so such a manager sorts first.
			return string.Empty;
		}

		/// <summary>
		/// 対象フォルダかどうか
		/// </summary>
		/// <returns>対象であればtrue、対象でなければfalse</returns>
		public override bool IsTargetFolder()
		{
			// Any of the three patterns qualifies; the differences between them are handled later
			// through IsMerge and SortID.
			return (Constant.KasenCodeFolder.IsMatch(FolderName)
				|| Constant.KasenMergeFolder.IsMatch(FolderName)
				|| Constant.KasenSewerFolder.IsMatch(FolderName));
		}

		/// <summary>
		/// 親フォルダ構造チェック
		/// </summary>
		/// <returns>親フォルダ構造</returns>
		public override string ValidateParentFolderStructure()
		{
			// The parent must be a probability-scale folder and the grandparent a data-storage
			// folder. Which scale names are allowed depends on the grandparent's kind.
			string parentName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..")));
			string grandparentName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..")));

			// A null return means the structure is accepted; a non-empty string is the message
			// shown to the user.
			if (Constant.ShinsuiCodeFolder.IsMatch(grandparentName))
			{
				// Under Shinsui only the L2 and L1 scale folders are accepted. The Any-scale
				// pattern allowed under Riskmap and Hanran is rejected here.
				if (Constant.WScaleL2Folder.IsMatch(parentName)
					|| Constant.WScaleL1Folder.IsMatch(parentName))
				{
					// A sewer folder here returns string.Empty instead of null. A caller that
					// tests only for null, such as ValidateFolderStructure below, treats this as
					// not passing, with empty message text.
					if (Constant.KasenSewerFolder.IsMatch(FolderName))
					{
						// 特例：河川か下水道（河川|下水道）かどうか
						return string.Empty;
					}
				}
				else
				{
					return $"上位の確率規模フォルダ({Constant.WScaleL2Folder.Name}|{Constant.WScaleL1Folder.Name})が"
						   + "見つかりません。フォルダ構成を確認してください。";
				}
			}
			else if (Constant.RiskmapCodeFolder.IsMatch(grandparentName))
			{
				if (Constant.WScaleL2Folder.IsMatch(parentName)
					|| Constant.WScaleL1Folder.IsMatch(parentName)
					|| Constant.WScaleAnyFolder.IsMatch(parentName))
				{
					// Under Riskmap any of the three scale patterns passes, and there is no sewer
					// special case.
					return null;
				}
				else
				{
					// GetFolderNameSample with '0' replaced by 'x' turns a sample folder name into
					// a placeholder for the message.
					return $"上位の確率規模フォルダ({Constant.WScaleL2Folder.Name}|{Constant.WScaleL1Folder.Name}|"
						   + $"{Constant.WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x')})が"
						   + "見つかりません。フォルダ構成を確認してください。";
				}
			}
			else if (Constant.HanranCodeFolder.IsMatch(grandparentName))
			{
				if (Constant.WScaleL2Folder.IsMatch(parentName)
					|| Constant.WScaleL1Folder.IsMatch(parentName)
					|| Constant.WScaleAnyFolder.IsMatch(parentName))
				{
					if (Constant.KasenSewerFolder.IsMatch(FolderName))
					{
						// 特例：河川か下水道（河川|下水道）かどうか
						return string.Empty;
					}
				}
				else
				{
					return $"上位の確率規模フォルダ({Constant.WScaleL2Folder.Name}|{Constant.WScaleL1Folder.Name}|"
						   + $"{Constant.WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x')})が"
						   + "見つかりません。フォルダ構成を確認してください。";
				}
			}
			else
			{
				// A grandparent matching no data-storage pattern is rejected outright. This is the
				// same case in which the constructor sets DataFolderType to Unknown.
				return $"上位のデータ保存フォルダ("
					   + $"{Constant.ShinsuiCodeFolder.GetFolderNameSample().Replace('0', 'x')}"
					   + $"|{Constant.RiskmapCodeFolder.GetFolderNameSample().Replace('0', 'x')}"
					   + $"|{Constant.HanranCodeFolder.GetFolderNameSample().Replace('0', 'x')})が見つかりません。"
					   + "フォルダ構成を確認してください。";
			}

			// Reached when a Shinsui or Hanran parent is a valid scale folder and this folder is
			// not a sewer folder.
			return null;
		}

		/// <summary>
		/// フォルダ構造チェック
		/// </summary>
		/// <param name="isSelectFolder">ユーザーが選択したフォルダかどうか</param>
		/// <returns>チェック結果</returns>
		public override FolderStructureResult ValidateFolderStructure(bool isSelectFolder)
		{
			try
			{
				var retFiles = new List<string>();

				// Only a folder the user selected checks the levels above it. Recursive calls pass
				// false because the caller has already validated those levels.
				if (isSelectFolder)
				{
					// ユーザーが選択したフォルダなので、親フォルダをチェック
					var errorMessage = ValidateParentFolderStructure();
					if (errorMessage != null)
					{
						return new FolderStructureResult { ErrorMessage = errorMessage };
					}
				}

				List<string> subFolders = null;
				// Riskmap merge folders are not expected to have METADATA.CSV. For them subFolders
				// stays null, and CreateSubManagers builds only the class folders.
				if (DataFolderType != DataFolderType.Riskmap || !IsMerge)
				{
					// メタデータファイルが存在するか
					var metadataFilePath = GetMetadataCsvFilePath();
					if (!File.Exists(metadataFilePath))
					{
						return new FolderStructureResult
						       {
							       ErrorMessage = $"メタデータファイルが存在しません。[{metadataFilePath}]"
						       };
					}

					// The metadata path goes in through GetRelativeFilePath. Child entries below
					// are prefixed with the child folder name, so the list gains one directory
					// level per ancestor.
					retFiles.Add(GetRelativeFilePath(metadataFilePath));

					// メタデータファイルからフォルダ名のリストを取得
					subFolders = CreateMetadataFileInstance(metadataFilePath).LoadFolders();

					// フォルダの内容説明オプションがあるか
					if (DataFolderType == DataFolderType.Shinsui 
					  && !IsMerge 
					  && subFolders.Count == 0)
					{
						// Only a Shinsui non-merge folder must list case folders. Hanran or
						// Unknown folders with an empty list continue and can still pass through
						// their other children.
						return new FolderStructureResult
						{
							ErrorMessage = $"フォルダ説明({Constant.CaseKouzuiFolder.Prefix}～)が定義されていません。[{metadataFilePath}]",
						};
					}
				}

				// A null folder list is accepted and simply skips the case folders.
				var subManagers = CreateSubManagers(subFolders);
				if (subManagers.Count == 0)
				{
					// GetSubFolderSample supplies a hint only for Riskmap merge folders; otherwise
					// the message has no hint.
					return new FolderStructureResult
					{
						ErrorMessage = $"配下に対象フォルダが存在しません。{GetSubFolderSample()}[{FolderPath}]",
					};
				}

				// 配下のフォルダ構造をチェック
				foreach (var targetManager in subManagers)
				{
					// For Shinsui, the MaxAll and official managers are requested without an
					// existence check. A missing directory is therefore reported here rather than
					// skipped.
					if (!Directory.Exists(targetManager.FolderPath))
					{
						return new FolderStructureResult
						{ 
							ErrorMessage = $"フォルダが存在しません。[{targetManager.FolderPath}]",
						};
					}

					// 配下のフォルダ構造をチェック
					var subResult = targetManager.ValidateFolderStructure(false);
					// The first failing child ends validation. Later children are not checked, and
					// the files gathered so far are dropped.
					if (subResult.Result != ResultCode.OK)
					{
						return new FolderStructureResult { ErrorMessage = subResult.ErrorMessage };
					}

					// 戻りのファイル一覧を作成
					if (subResult.Files != null)
					{
						// Example: a child folder C returning "M.CSV" contributes "C\M.CSV", using
						// the platform separator through Path.Combine.
						retFiles.AddRange(subResult.Files
							.Select(f => Path.Combine(Path.GetFileName(targetManager.FolderPath), f))
							.ToList()
						);
					}
				}

				// 正常終了
				return new FolderStructureResult {
					Result = ResultCode.OK,
					Files = retFiles,
				};

			}
			catch (SinsuiToolException ste)
			{
				// A SinsuiToolException anywhere in the walk, including metadata loading, becomes
				// an error result. Other exception types propagate.
				return new FolderStructureResult { ErrorMessage = ste.ErrorMessage };
			}
		}

		/// <summary>
		/// フォーマットチェック、トレードオフチェック内容でエラー、警告がないかチェックする
		/// </summary>
		/// <returns></returns>
		public override FormatCheckResult CheckFormat()
		{
			var retResult = new FormatCheckResult();

			List<string> subFolders = null;

			// リスクマップ[河川/下水道]の場合はフォルダ配下の周期毎の最大包絡CSVを確認しない
			if (DataFolderType != DataFolderType.Riskmap || !IsMerge)
			{
				// メタデータファイルチェック
				var metaFile = CreateMetadataFileInstance(GetMetadataCsvFilePath());

				// Metadata is checked first because the case-folder list comes from it. If IsOK
				// rejects the collected infos, the folder is marked NG and no child is examined.
				var metaResult = metaFile.CheckFormat();

				// 上位へ戻す
				retResult.AddInfos(metaResult, metaFile.FormatCheckErrorCount);

				// フォーマットエラーがあった場合はここで返す
				if (!IsOK(retResult.Infos))
				{
					retResult.AddFolderNG(FolderPath);
					return retResult;
				}

				// フォルダ一覧を取得
				subFolders = metaFile.Entity.Folders.Select(f => f.Name).ToList();
			}

			// 配下のフォルダ内容をチェック
			var subManagers = CreateSubManagers(subFolders);

			// 解析の進捗率を制御 
			try
			{
				// イベント登録 
				subManagers.ForEach(m => { m.RaiseProgress += ProgressHandler; });

				// 進捗率：0%から100% 
				double rate = 0d;
				// Each child gets an equal share of 0 to 100 percent. With 4 children, per is 25
				// and the rates passed are 0, 25, 50 and 75. With no children the loop never runs,
				// so the infinite per from dividing by zero is never used.
				var per = 100d / subManagers.Count;
				foreach (var targetManager in subManagers)
				{

					// Cancellation is checked before each child. An OperationCanceledException
					// raised during the loop skips the remaining children and the folder entry,
					// and the partial result is returned.
					ConfirmCancel();
					SetProgInfo(targetManager.FolderPath, rate, per);
					rate += per;

					if (!Directory.Exists(targetManager.FolderPath))
					{
						retResult.AddInfo(new FormatCheckResultInfo(ResultCode.NG, $"フォルダが存在しません。[{targetManager.FolderPath}]"));
						// Unlike in ValidateFolderStructure, a missing child is recorded as NG and
						// the remaining children are still checked.
						continue;
					}
					else
					{
						// 配下のフォルダ構造をチェック
						retResult.AddResult(targetManager.CheckFormat());
					}
				}

				// 追加対象の場合はフォルダの結果を追加する
				if (IsAddFolderResult)
				{
					// The folder entry is built from all infos accumulated so far, metadata and
					// children included. Riskmap merge folders skip this because of the
					// constructor flag.
					retResult.AddFolder(FolderPath, retResult.Infos);
				}
			}
			catch (OperationCanceledException)
			{
				// キャンセル
			}
			finally
			{
				// イベント解除
				subManagers.ForEach(m => { m.RaiseProgress -= ProgressHandler; });
			}

			// By this point the finally block has detached ProgressHandler from every child,
			// whether the loop finished or was cancelled.
			return retResult;
		}

		/// <summary>
		/// 簡易タイル画像作成対象のCSVタイプを取得
		/// </summary>
		/// <returns>簡易タイル画像作成対象のCSVリスト</returns>
		public override CsvType[] GetSimpleTileCsvTypes()
		{
			// Shinsui gets both envelope CSVs and Riskmap merge gets only MaxAll. Every other
			// combination returns null rather than an empty array.
			if (DataFolderType == DataFolderType.Shinsui)
			{
				// -------------------------------------------------------------
				// 河川
				// -------------------------------------------------------------
				return new[] {
					// 演算済みのCSV（最大包絡<all>、全期間最大包絡<alltime>）
					CsvType.MaxAll,
					CsvType.MaxAllTime,
				};
			}
			else if (DataFolderType == DataFolderType.Riskmap && IsMerge)
			{
				// -------------------------------------------------------------
				// リスクマップ降雨別
				// -------------------------------------------------------------
				return new[] {
					// 演算済みのCSV（最大包絡<all>）
					CsvType.MaxAll,
				};
			}

			return null;
		}

		/// <summary>
		/// 面表示のCSVタイプを取得
		/// </summary>
		/// <returns>簡易タイル画像作成対象のCSVリスト</returns>
		public override CsvType[] GetContourCsvTypes()
		{
			// -------------------------------------------------------------
			// 河川の場合は最大包絡<all>と全期間最大包絡<alltime>を面表示
			// -------------------------------------------------------------
			if (DataFolderType == DataFolderType.Shinsui)
			{
				// Only Shinsui folders have contour types; any other kind returns null.
				return new[] {
					CsvType.MaxAll,
					CsvType.MaxAllTime
				};
			}

			return null;
		}

		/// <summary>
		/// 矩形解析対象のCSVタイプを取得
		/// </summary>
		/// <returns>簡易タイル画像作成対象のCSVリスト</returns>
		public override CsvType[] GetShapeCsvTypes()
		{
			// -------------------------------------------------------------
			// 種類に関係なく、河川の場合は最大包絡<all>と全期間最大包絡<alltime>を矩形解析
			// -------------------------------------------------------------
			if (IsMerge)
			{
				// Merge folders have no case folders, so only the two envelope types apply. Other
				// folders add the per-case depth and time types.
				return new[] {
					CsvType.MaxAll,
					CsvType.MaxAllTime,
				};
			}

			return new[] {
				CsvType.MaxAll,
				CsvType.MaxAllTime,
				CsvType.CaseDepth,
				CsvType.CaseTime,
			};
		}

		/// <summary>
		/// Tile画像作成対象のCSVタイプを取得
		/// </summary>
		/// <returns>簡易タイル画像作成対象のCSVリスト</returns>
		public override CsvType[] GetTileCsvTypes()
		{
			// -------------------------------------------------------------
			// 河川の場合は最大包絡<all>と全期間最大包絡<alltime>をタイル作成
			// -------------------------------------------------------------
			if (DataFolderType == DataFolderType.Shinsui)
			{
				// Same rule as for contours: only Shinsui returns tile types.
				return new[] {
					CsvType.MaxAll,
					CsvType.MaxAllTime
				};
			}

			return null;
		}

		/// <summary>
		/// サブフォルダのマネージャを作成する
		/// </summary>
		/// <param name="folders">フォルダ一覧</param>
		/// <returns>フォルダマネージャ一覧</returns>
		private List<DataManager> CreateSubManagers(List<string> folders)
		{
			// Children are added in a fixed order: MaxAll, case folders in metadata order, the
			// search folder, the official folder, then the class folders. Both checks walk them in
			// that order.
			var retList = new List<DataManager>();

			// MaxAll is built for non-merge folders and also for Hanran merge folders.
			if (!IsMerge || DataFolderType == DataFolderType.Hanran)
			{
				// 最大包絡（全格子）
				var path = Path.Combine(FolderPath, Constant.MaxAllFolder.Name);
				// For Shinsui, MaxAll is requested even if the directory is missing, so validation
				// later reports its absence. For other kinds it is optional.
				if (DataFolderType == DataFolderType.Shinsui
				    || Directory.Exists(path))
				{
					var manager = DataManagerFactory.CsvMaxAllManagerFactory(path);
					if (manager != null)
					{
						retList.Add(manager);
					}
				}
			}

			if (!IsMerge)
			{
				if (folders != null)
				{
					foreach (var folder in folders)
					{
						// A case manager is kept only when IsTargetFolder accepts its name, so
						// metadata entries with non-matching names are dropped without an error.
						var manager = DataManagerFactory.CsvCaseManagerFactory(Path.Combine(FolderPath, folder));
						if (manager != null && manager.IsTargetFolder())
						{
							retList.Add(manager);
						}
					}
				}

				// 検索表示用フォルダ 
				var searchPath = Path.Combine(FolderPath, Constant.KensakuFolder.Name);
				if (Directory.Exists(searchPath))
				{
					var manager = DataManagerFactory.CsvKensakuManagerFactory(searchPath);
					if (manager != null)
					{
						retList.Add(manager);
					}
				}
			}

			// The official folder is requested for every Shinsui folder, merge or not, without an
			// existence check.
			if (DataFolderType == DataFolderType.Shinsui)
			{
				// 特測
				var officialManager = DataManagerFactory.FolderOfficialManagerFactory(Path.Combine(FolderPath, Constant.OfficialFolder.Name));
				if (officialManager != null)
				{
					retList.Add(officialManager);
				}
			}

			// Riskmap merge folders hold only class folders. Each is optional and added only if
			// its directory exists.
			if (DataFolderType == DataFolderType.Riskmap && IsMerge)
			{
				// 多段階フォルダ[01]
				var mainPath = Path.Combine(FolderPath, Constant.KasenClassMainFolder.Name);
				if (Directory.Exists(mainPath))
				{
					var manager = DataManagerFactory.FolderKasenClassManagerFactory(mainPath);
					if (manager != null)
					{
						retList.Add(manager);
					}
				}

				// 多段階フォルダ[02]
				var subPath = Path.Combine(FolderPath, Constant.KasenClassSubFolder.Name);
				if (Directory.Exists(subPath))
				{
					var manager = DataManagerFactory.FolderKasenClassManagerFactory(subPath);
					if (manager != null)
					{
						retList.Add(manager);
					}
				}

				// 多段階フォルダ[03]
				var sewerPath = Path.Combine(FolderPath, Constant.KasenClassSewerFolder.Name);
				if (Directory.Exists(sewerPath))
				{
					var manager = DataManagerFactory.FolderKasenClassManagerFactory(sewerPath);
					if (manager != null)
					{
						retList.Add(manager);
					}
				}

				// 多段階フォルダ[04]
				var othersPath = Path.Combine(FolderPath, Constant.KasenClassOthersFolder.Name);
				if (Directory.Exists(othersPath))
				{
					var manager = DataManagerFactory.FolderKasenClassManagerFactory(othersPath);
					if (manager != null)
					{
						retList.Add(manager);
					}
				}

				// 多段階フォルダ[99]
				var allPath = Path.Combine(FolderPath, Constant.KasenClassAllFolder.Name);
				if (Directory.Exists(allPath))
				{
					var manager = DataManagerFactory.FolderKasenClassManagerFactory(allPath);
					if (manager != null)
					{
						retList.Add(manager);
					}
				}
			}

			// Every child shares this manager's CancelSource, so one cancellation reaches the
			// whole tree.
			retList.ForEach(m => { m.CancelSource = CancelSource; });

			return retList;
		}

		/// <summary>
		/// 簡易タイル作成対象子マネージャを作成する
		/// </summary>
		/// <returns>マネージャリスト</returns>
		protected override List<DataManager> CreateSubSimpleTileManagers()
		{
			List<string> folders = null;
			// Each CreateSub*Managers method re-reads METADATA.CSV on every call, skipping it for
			// Riskmap merge exactly as the checks do. It then filters the same child list.
			if (DataFolderType != DataFolderType.Riskmap || !IsMerge)
			{
				folders = CreateMetadataFileInstance(GetMetadataCsvFilePath()).LoadFolders();
			}

			return CreateSubManagers(folders).Where(m => m.IsSimpleTileTarget()).ToList();
		}

		/// <summary>
		/// 面表示対象子マネージャを作成する
		/// </summary>
		/// <returns>マネージャリスト</returns>
		protected override List<DataManager> CreateSubContourManagers()
		{
			List<string> folders = null;
			if (DataFolderType != DataFolderType.Riskmap || !IsMerge)
			{
				folders = CreateMetadataFileInstance(GetMetadataCsvFilePath()).LoadFolders();
			}

			return CreateSubManagers(folders).Where(m => m.IsContourTarget()).ToList();
		}

		/// <summary>
		/// 矩形解析対象子マネージャを作成する
		/// </summary>
		/// <returns>マネージャリスト</returns>
		protected override List<DataManager> CreateSubShapeManagers()
		{
			List<string> folders = null;
			if (DataFolderType != DataFolderType.Riskmap || !IsMerge)
			{
				folders = CreateMetadataFileInstance(GetMetadataCsvFilePath()).LoadFolders();
			}

			return CreateSubManagers(folders).Where(m => m.IsShapeTarget()).ToList();
		}

		/// <summary>
		/// Tile画像作成対象子マネージャを作成する
		/// </summary>
		/// <returns>マネージャリスト</returns>
		protected override List<DataManager> CreateSubTileManagers()
		{
			List<string> folders = null;
			if (DataFolderType != DataFolderType.Riskmap || !IsMerge)
			{
				folders = CreateMetadataFileInstance(GetMetadataCsvFilePath()).LoadFolders();
			}

			return CreateSubManagers(folders).Where(m => m.IsTileTarget()).ToList();
		}

        /// <summary>
        /// バッチ試算処理用対象子マネージャを作成する
        /// </summary>
        /// <returns>マネージャリスト</returns>
        protected override List<DataManager> CreateSubBatchManagers()
        {
            List<string> folders = null;
            if (DataFolderType != DataFolderType.Riskmap || !IsMerge)
            {
                folders = CreateMetadataFileInstance(GetMetadataCsvFilePath()).LoadFolders();
            }

            // Batch processing takes any child that is either a shape target or a tile target.
            return CreateSubManagers(folders).Where(m => m.IsShapeTarget() || m.IsTileTarget()).ToList();
        }

		/// <summary>
		/// メタデータCSVファイルパスを取得
		/// </summary>
		/// <returns>メタデータCSVファイルパス</returns>
		private string GetMetadataCsvFilePath()
		{
			return Path.Combine(FolderPath, "METADATA.CSV");
		}

		/// <summary>
		/// メタデータファイルのインスタンスを生成
		/// </summary>
		/// <param name="filePath">ファイルパス</param>
		/// <returns>メタデータファイルのインスタンス</returns>
		private CsvMetadataFile CreateMetadataFileInstance(string filePath)
		{
			// The CsvMetadataKouzuiFile format is used whatever the data folder kind.
			return new CsvMetadataKouzuiFile(filePath);
		}

		/// <summary>
		/// 比較メソッド
		/// </summary>
		/// <param name="obj">比較オブジェクト</param>
		/// <returns>ソート順位</returns>
		public int CompareTo(object obj)
		{
			// obj must be a FolderKasenCodeManager; any other type makes the cast throw
			// InvalidCastException. The SortID comparison uses string.CompareTo, which is
			// culture-sensitive.
			var target = (FolderKasenCodeManager) obj;

			return SortID.CompareTo(target.SortID);
		}

		/// <summary>
		/// サブフォルダ構成説明を取得
		/// </summary>
		/// <returns>サブフォルダ構成説明</returns>
		protected override string GetSubFolderSample()
		{
			// リスクマップ[降雨別]の場合は多段階フォルダの構成を説明する
			if (DataFolderType == DataFolderType.Riskmap && IsMerge)
			{
				// Lists the five class folder names so the user can see which children were
				// expected but not found.
				return $"多段階フォルダ({Constant.KasenClassMainFolder.Name}|{Constant.KasenClassSubFolder.Name}|"
				       + $"{Constant.KasenClassSewerFolder.Name}|{Constant.KasenClassOthersFolder.Name}|"
				       + $"{Constant.KasenClassAllFolder.Name})が正しいか確認してください。";
			}

			return string.Empty;
		}
	}
}
