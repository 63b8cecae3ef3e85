/*
 * Manages a scale-group folder of Takashio data. It decides whether a folder belongs to such a
 * group, checks that the folder sits under a Shinsui or Takashio code folder, and hands sub-folder
 * work to managers for MAXALL, case, Kensaku, timeline, WaveMAX and official sub-folders.
 * ValidateFolderStructure and CheckFormat both read METADATA.CSV first. They then build
 * sub-managers through CreateSubManagers from the folder names listed there, run each
 * sub-manager's check, and merge the results. The DataFolderType value decides which sub-folders
 * are required. Sub-managers share this instance's CancelSource, and during CheckFormat their
 * progress events are routed here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Common.Setting;
namespace SinsuiCore.BuisinessLogic {
  /// <summary>
  /// グループﾌｫﾙﾀﾞ(DurationScale_Takashio/DetailScale_Takashio)を取り扱うマネージャクラスです。
  /// </summary>
  public class FolderWScaleTakashioManager : FolderWScaleManager {
    public FolderWScaleTakashioManager(string folderPath) : base(folderPath) {
      // Enabling this makes CheckFormat append a summary entry for this group folder once its
      // sub-folder checks finish.
      this.IsAddFolderResult = true;
    }
    /// <summary>
    /// 対処フォルダ種別を取得します。
    /// </summary>
    /// <returns>対象フォルダ種別</returns>
    protected override DataFolderType GetDataFolderType() {
      // The parent name is read from the resolved full path, so a relative FolderPath or a
      // trailing separator still yields the real parent folder name.
      string parentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(this.FolderPath, "..")));
      if ( Constant.ShinsuiCodeFolder.IsMatch(parentFolderName) ) {
        return Common.DataFolderType.Shinsui;
      } else if ( Constant.TakashioCodeFolder.IsMatch(parentFolderName) ) {
        // A parent that matches the Takashio code folder is classed as Hanran. Any other parent
        // gives Unknown, so CreateSubManagers requires neither the MAXALL nor the official folder.
        return Common.DataFolderType.Hanran;
      } else {
        return Common.DataFolderType.Unknown;
      }
    }
    /// <summary>
    /// 対象のデータフォルダかをチェックします。
    /// </summary>
    /// <returns>true:対象、false:対象外</returns>
    public override bool IsTargetFolder() {
      // Fixed scale names are accepted by name alone. Only L2 and L1 are listed, so an L1d-style
      // name does not qualify here.
      if ( Constant.WScaleL2Folder.IsMatch(this.FolderName) ||
           Constant.WScaleL1Folder.IsMatch(this.FolderName) ||
           Constant.WScaleAnyFolder.IsMatch(this.FolderName) ) {
        return true;
      } else if ( Constant.WScaleFreeFolder.IsMatch(this.FolderName) ) {
        // For a free-scale name, each factory may return null, and the folder counts if any
        // non-null manager accepts this folder path itself.
        CsvMaxAllManager csvMaxAllManager = DataManagerFactory.CsvMaxAllManagerFactory(this.FolderPath);
        CsvCaseManager csvCaseManager = DataManagerFactory.CsvCaseManagerFactory(this.FolderPath);
        CsvKensakuManager csvKensakuManager = DataManagerFactory.CsvKensakuManagerFactory(this.FolderPath);
        CsvTimelineManager csvTimelineManager = DataManagerFactory.CsvTimelineManagerFactory(this.FolderPath);
        CsvWaveMaxManager csvWaveMaxManager = DataManagerFactory.CsvWaveMaxManagerFactory(this.FolderPath);
        FolderOfficialManager folderOfficialManager = DataManagerFactory.FolderOfficialManagerFactory(this.FolderPath);
        if ( (csvMaxAllManager != null && csvMaxAllManager.IsTargetFolder()) ||
          (csvCaseManager != null && csvCaseManager.IsTargetFolder()) ||
          (csvKensakuManager != null && csvKensakuManager.IsTargetFolder()) ||
          (csvTimelineManager != null && csvTimelineManager.IsTargetFolder()) ||
          (csvWaveMaxManager != null && csvWaveMaxManager.IsTargetFolder()) ||
          (folderOfficialManager != null && folderOfficialManager.IsTargetFolder()) ) {
          return true;
        }
        // Failing that, any one of these is enough: METADATA.CSV, an official, MAXALL, Kensaku,
        // timeline or WaveMAX sub-folder, or at least one sub-folder matching the Takashio case
        // pattern.
        if ( File.Exists(Path.Combine(this.FolderPath, "METADATA.CSV"))) {
          return true;
        }
        if ( Directory.Exists(Path.Combine(this.FolderPath, Constant.OfficialFolder.Name))) {
          return true;
        }
        if ( Directory.Exists(Path.Combine(this.FolderPath, Constant.MaxAllFolder.Name))) {
          return true;
        }
        if ( Directory.Exists(Path.Combine(this.FolderPath, Constant.KensakuFolder.Name))) {
          return true;
        }
        if ( Directory.Exists(Path.Combine(this.FolderPath, Constant.TimelineFolder.Name))) {
          return true;
        }
        if ( Directory.Exists(Path.Combine(this.FolderPath, Constant.WaveMaxFolder.Name))) {
          return true;
        }
        if ( this.GetTargetSubFolderPaths(this.FolderPath, Constant.CaseTakashioFolder.Format).Count > 0 ) {
          return true;
        }
        // As a last resort, a free-scale folder placed directly under a Takashio code folder is
        // accepted even when it holds nothing.
        string parentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(this.FolderPath, "..")));
        return Constant.TakashioCodeFolder.IsMatch(parentFolderName);
      } 
      // Reached only when the folder name matches none of the scale patterns.
      return false;
    }
    /// <summary>
    /// 上位のフォルダ構成をチェックします。
    /// </summary>
    /// <returns>正常フォルダ名:正常、null:異常</returns>
    public override string ValidateParentFolderStructure() {
      // Returns empty for a valid layout, null when the parent is recognized but this scale name
      // is not allowed under it, and a message when the parent is unrecognized; callers treat any
      // value other than empty as a stop.
      string parentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(this.FolderPath, "..")));
      if ( Constant.ShinsuiCodeFolder.IsMatch(parentFolderName) ) {
        // Under a Shinsui code folder, only the any-scale and free-scale names are allowed.
        if ( Constant.WScaleAnyFolder.IsMatch(this.FolderName) || Constant.WScaleFreeFolder.IsMatch(this.FolderName) ) {
          return string.Empty;
        } else {
          return null;
        }
      } else if ( Constant.TakashioCodeFolder.IsMatch(parentFolderName) ) {
        // Under a Takashio code folder, only the L2 and L1 scale names are allowed.
        if ( Constant.WScaleL2Folder.IsMatch(this.FolderName) || Constant.WScaleL1Folder.IsMatch(this.FolderName) ) {
          return string.Empty;
        } else {
          return null;
        }
      } else {
        // The sample folder names in the message show each '0' as 'x'.
        return string.Format("上位のデータ保存フォルダ({0}|{1})が見つかりません。フォルダ構成を確認してください。",
                  Constant.ShinsuiCodeFolder.GetFolderNameSample().Replace('0', 'x'),
                  Constant.TakashioCodeFolder.GetFolderNameSample().Replace('0', 'x'));
      }
    }
    /// <summary>
    /// フォルダ構成をチェックします。
    /// </summary>
    /// <param name="isSelectFolder">選択したフォルダかどうか</param>
    /// <returns>計算結果</returns>
    public override FolderStructureResult ValidateFolderStructure(bool isSelectFolder) {
      try {
        List<string> files = new List<string>();
        // The parent layout is checked only when the flag is set. This method passes false to its
        // own sub-managers, so they skip that check.
        if ( isSelectFolder ) {
          string errorMessage = this.ValidateParentFolderStructure();
          // Only an empty string lets validation continue; null or a message stops it with no OK
          // code.
          if ( errorMessage != string.Empty ) {
            return new FolderStructureResult {
              ErrorMessage = errorMessage,
            };
          }
        }
        string metadataFilePath = this.GetMetadataCsvFilePath();
        // A missing METADATA.CSV ends validation at once, before any sub-folder is looked at.
        if ( !File.Exists(metadataFilePath) ) {
          return new FolderStructureResult {
            ErrorMessage = string.Format("メタデータファイルが存在しません。[{0}]", metadataFilePath),
          };
        }
        // The metadata path is added first, so it heads the returned file list.
        files.Add(this.GetRelativeFilePath(metadataFilePath));
        // Any SinsuiToolException raised from here on, including from sub-managers, becomes an
        // error result in the catch below.
        List<string> folders = this.CreateMetadataFileInstance(metadataFilePath).LoadFolders();
        // A Shinsui group must list at least one case folder in its metadata. Other types may list
        // none and still pass if another sub-folder is present.
        if ( this.DataFolderType == Common.DataFolderType.Shinsui && folders.Count == 0 ) {
          return new FolderStructureResult {
            ErrorMessage = string.Format("フォルダ説明({0}～)が定義されていません。[{1}]",
                                         Constant.CaseTakashioFolder.Prefix, metadataFilePath),
          };
        }
        List<DataManager> subManagers = this.CreateSubManagers(folders);
        // Fails when no sub-folder of any kind was found, and adds a sample of the expected
        // sub-folder names to the message.
        if ( subManagers.Count == 0 ) {
          return new FolderStructureResult{
            ErrorMessage = string.Format("配下に対象フォルダが存在しません。{1}[{0}]", this.FolderPath, this.GetSubFolderSample()),
          };
        }
        // Stops at the first missing or failing sub-folder and returns its message without an OK
        // code.
        foreach ( DataManager manager in subManagers ) {
          if ( !Directory.Exists(manager.FolderPath) ) {
            return new FolderStructureResult {
              ErrorMessage = string.Format("フォルダが存在しません。[{0}]", manager.FolderPath),
            };
          }
          FolderStructureResult result = manager.ValidateFolderStructure(false);
          if ( result.Result != ResultCode.OK ) {
            return new FolderStructureResult {
              ErrorMessage = result.ErrorMessage,
            };
          }
          if ( result.Files != null ) {
            // Sub-manager paths are made relative to this folder by prefixing the sub-folder name.
            // For example, "data.csv" from sub-folder "Sub" becomes "Sub", a separator, then
            // "data.csv".
            files.AddRange(result.Files.Select(f => Path.Combine(Path.GetFileName(manager.FolderPath), f)).ToList());
          }
        }
        return new FolderStructureResult {
          Result = ResultCode.OK,
          Files = files,
        };
      } catch ( SinsuiToolException ex ) {
        // Result is left unset, so callers checking for OK see a failure.
        return new FolderStructureResult {
          ErrorMessage = ex.ErrorMessage,
        };
      }
    }
    /// <summary>
    /// ファイル、フォルダ構成、中身のフォーマットをチェックし、結果を返します。
    /// </summary>
    /// <returns>チェック結果</returns>
    public override FormatCheckResult CheckFormat() {
      FormatCheckResult result = new FormatCheckResult();
      // フォルダメタデータファイル
      CsvMetadataFile file = this.CreateMetadataFileInstance(this.GetMetadataCsvFilePath());
      // The metadata file is checked first. If its entries are not OK, the folder is marked NG and
      // no sub-folder is examined.
      List<FormatCheckResultInfo> infos = file.CheckFormat();
      result.AddInfos(infos, file.FormatCheckErrorCount);
      if ( !IsOK(result.Infos) ) {
        result.AddFolderNG(this.FolderPath);
        return result;
      }
      // サブフォルダ
      List<string> folders = file.Entity.Folders.Select(f => f.Name).ToList();
      // Case folder names come from the Entity of the same metadata instance that was just
      // checked, not from a second LoadFolders call.
      List<DataManager> subManagers =  this.CreateSubManagers(folders);
      try {
        // Every sub-manager's progress is forwarded to this instance. The finally block detaches
        // the handlers again, even after a cancellation.
        subManagers.ForEach(m => m.RaiseProgress += new DataManager.RaiseProgressCallback(this.ProgressHandler));
        double value = 0;
        // Each sub-folder gets an equal share of the 0–100 range. With 5 sub-managers the step is
        // 20, and the start values are 0, 20, 40, 60 and 80.
        double step = 100.0 / subManagers.Count;
        foreach ( DataManager subManager in subManagers ) {
          // Cancellation is checked before each sub-folder, so an already started sub-check runs
          // to its own end.
          this.ConfirmCancel();
          this.SetProgInfo(subManager.FolderPath, value, step);
          value += step;
          // フォルダの存在チェック
          if ( !Directory.Exists(subManager.FolderPath) ) {
            // A missing sub-folder is recorded as NG and checking moves on, unlike
            // ValidateFolderStructure, which stops there.
            result.AddInfo(new FormatCheckResultInfo(ResultCode.NG, string.Format("フォルダが存在しません。[{0}]", subManager.FolderPath)));
            continue;
          }
          result.AddResult(subManager.CheckFormat());
        }
        if ( this.IsAddFolderResult ) {
          // The summary is built from every collected info, including those merged in from
          // sub-managers.
          result.AddFolder(this.FolderPath, result.Infos);
        }
      } catch ( OperationCanceledException ) {
      } finally {
        // Removing a new delegate with the same target and method detaches the one added earlier.
        subManagers.ForEach(m => m.RaiseProgress -= new DataManager.RaiseProgressCallback(this.ProgressHandler));
      }
      // After an OperationCanceledException, the partly filled result is returned without the
      // folder summary entry.
      return result;
    }
    /// <summary>
    /// フォルダ管理対象のデータ管理クラスを作成します。
    /// </summary>
    /// <param name="folders">フォルダリスト</param>
    /// <returns>データ管理クラスリスト</returns>
    private List<DataManager> CreateSubManagers(List<string> folders) {
      List<DataManager> subManagers = new List<DataManager>();
      string path;
      // MAXALL
      path = Path.Combine(this.FolderPath, Constant.MaxAllFolder.Name);
      // A Shinsui group always gets a MAXALL manager when the factory returns one, even if the
      // folder is missing, so the validators' existence checks report it. Other types get one only
      // when the folder exists.
      if ( this.DataFolderType == DataFolderType.Shinsui || Directory.Exists(path)) {
        CsvMaxAllManager csvMaxAllManager = DataManagerFactory.CsvMaxAllManagerFactory(path);
        if ( csvMaxAllManager != null ) {
          subManagers.Add(csvMaxAllManager);
        }
      }
      // ケース
      if ( folders != null){
        foreach ( string folder in folders ) {
          CsvCaseManager caseManager = DataManagerFactory.CsvCaseManagerFactory(Path.Combine(this.FolderPath, folder));
          // Only listed case folders that their manager accepts are kept. Names the factory
          // rejects are skipped without a message.
          if ( caseManager != null && caseManager.IsTargetFolder() ) {
            subManagers.Add(caseManager);
          }
        }
      }
      // 検索用
      path = Path.Combine(this.FolderPath, Constant.KensakuFolder.Name);
      if ( Directory.Exists(path)) {
        CsvKensakuManager csvKensakuManager = DataManagerFactory.CsvKensakuManagerFactory(path);
        if ( csvKensakuManager != null ) {
          subManagers.Add(csvKensakuManager);
        }
      }
      // タイムライン
      path = Path.Combine(this.FolderPath, Constant.TimelineFolder.Name);
      // Timeline and WaveMAX managers are optional for every group type and are added only when
      // their folder exists.
      if ( Directory.Exists(path)) {
        CsvTimelineManager csvTimelineManager = DataManagerFactory.CsvTimelineManagerFactory(path);
        if ( csvTimelineManager != null ) {
          subManagers.Add(csvTimelineManager);
        }
      }
      // WaveMAX
      path = Path.Combine(this.FolderPath, Constant.WaveMaxFolder.Name);
      if ( Directory.Exists(path)) {
        CsvWaveMaxManager csvWaveMaxManager = DataManagerFactory.CsvWaveMaxManagerFactory(path);
        if ( csvWaveMaxManager != null ) {
          subManagers.Add(csvWaveMaxManager);
        }
      }
      // The official folder is added for Shinsui groups whether or not it exists, so its absence
      // surfaces in the existence checks.
      if ( this.DataFolderType == DataFolderType.Shinsui) {
        // オフィシャルフォルダ
        path = Path.Combine(this.FolderPath, Constant.OfficialFolder.Name);
        FolderOfficialManager folderOfficialManager = DataManagerFactory.FolderOfficialManagerFactory(path);
        if ( folderOfficialManager != null ) {
          subManagers.Add(folderOfficialManager);
        }
      }
      // Sub-managers share this manager's cancellation source, so cancelling here reaches them
      // too.
      subManagers.ForEach(m => m.CancelSource = this.CancelSource);
      return subManagers;
    }
    // 以下は参照専用クラスで使用するメソッド
    #region

    /// <summary>
    /// 簡易タイル対象のサブ管理クラスのリストを作成します。
    /// </summary>
    /// <returns>サブ管理クラスのリスト</returns>
    protected override List<DataManager> CreateSubSimpleTileManagers() {
      // Each reference-only builder reloads the folder list from METADATA.CSV and rebuilds the
      // whole sub-manager list. It then keeps only the sub-managers whose own target test passes.
      List<string> folders = this.CreateMetadataFileInstance(this.GetMetadataCsvFilePath()).LoadFolders();
      return this.CreateSubManagers(folders).Where(m => m.IsSimpleTileTarget()).ToList();
    }
    /// <summary>
    /// 等高線対象のサブ管理クラスのリストを作成します。
    /// </summary>
    /// <returns>サブ管理クラスのリスト</returns>
    protected override List<DataManager> CreateSubContourManagers() {
      List<string> folders = this.CreateMetadataFileInstance(this.GetMetadataCsvFilePath()).LoadFolders();
      return this.CreateSubManagers(folders).Where(m => m.IsContourTarget()).ToList();
    }
    /// <summary>
    /// シェープ対象のサブ管理クラスのリストを作成します。
    /// </summary>
    /// <returns>サブ管理クラスのリスト</returns>
    protected override List<DataManager> CreateSubShapeManagers() {
      List<string> folders = this.CreateMetadataFileInstance(this.GetMetadataCsvFilePath()).LoadFolders();
      return this.CreateSubManagers(folders).Where(m => m.IsShapeTarget()).ToList();
    }
    /// <summary>
    /// タイル対象のサブ管理クラスのリストを作成します。
    /// </summary>
    /// <returns>サブ管理クラスのリスト</returns>
    protected override List<DataManager> CreateSubTileManagers() {
      List<string> folders = this.CreateMetadataFileInstance(this.GetMetadataCsvFilePath()).LoadFolders();
      return this.CreateSubManagers(folders).Where(m => m.IsTileTarget()).ToList();
    }
    /// <summary>
    /// 属性付与対象のサブ管理クラスのリストを作成します。
    /// </summary>
    /// <returns>サブ管理クラスのリスト</returns>
    protected override List<DataManager> CreateSubBatchManagers() {
      List<string> folders = this.CreateMetadataFileInstance(this.GetMetadataCsvFilePath()).LoadFolders();
      // A sub-manager that is both a shape and a tile target is kept once.
      return this.CreateSubManagers(folders).Where(m => m.IsShapeTarget() || m.IsTileTarget()).ToList();
    }

    #endregion

    /// <summary>
    /// フォルダメタデータファイルパスを取得します。
    /// </summary>
    /// <returns>フォルダメタデータファイルパス</returns>
    private string GetMetadataCsvFilePath() {
      return Path.Combine(this.FolderPath, "METADATA.CSV");
    }
    /// <summary>
    /// フォルダメタデータファイルのインスタンスを作成する。
    /// </summary>
    /// <param name="filePath">ファイルパス</param>
    /// <returns>フォルダメタデータファイルのインスタンス</returns>
    private CsvMetadataFile CreateMetadataFileInstance(string filePath) {
      // The Takashio-specific metadata class decides how the folder list is read and
      // format-checked.
      return new CsvMetadataTakashioFile(filePath);
    }
  }
}
