/*
 * Adapts CsvKensakuManager to tsunami detail folders, where each case is a CSV file whose name
 * starts with the CaseTsunamiFolder prefix and a fixed number of digits. ValidateFolderStructure
 * can first check the two ancestor folders. It then requires METADATA.CSV, the detail folder and
 * at least one case time file, and matches the files one to one, by case name, with the folder
 * entries listed in METADATA.CSV. CheckFormat walks the same files, skipping the full check for
 * files the BinToolCheckedInfoFile records as passed, and saves that record unless cancelled.
 * Mesh2ShapeTsunami is supplied as the converter.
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
    /// 津波CSV[詳細フォルダ]処理クラス
    /// </summary>
    public class CsvKensakuTsunamiManager : CsvKensakuManager
    {
        #region 定数宣言

        /// <summary>
        /// ケース時刻ファイル名パターン(置換え用文字列付き)
        /// </summary>
        private static string CaseTimeFileNameFormat
        {
            // Rebuilt on every read from the current Constant values.
            get
            {
                // Builds an anchored regex from the prefix, the digit count and
                // CaseTimeFileNameSuffix; the tripled braces emit a literal quantifier, so
                // NumDigits 3 gives [0-9]{3}. Prefix and suffix are inserted unescaped, so any
                // regex characters in them act as pattern syntax.
                return string.Format(@"^{0}[0-9]{{{1}}}{2}$"
                                   , Constant.CaseTsunamiFolder.Prefix
                                   , Constant.CaseTsunamiFolder.NumDigits
                                   , CaseTimeFileNameSuffix);
            }
        }
        #endregion

        #region コンストラクタ

        /// <summary>
        ///　コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public CsvKensakuTsunamiManager(string folderPath) : base(folderPath)
        {
        }

        #endregion

        #region abstractメソッド

        /// <summary>
        /// [METADATA.CSV]用のインスタンス作成
        /// </summary>
        /// <param name="filePath">メタデータファイルパス</param>
        /// <returns>[METADATA.CSV]用のインスタンス</returns>
        protected override CsvMetadataFile CreateMetadataFileInstance(string filePath)
        {
            // The METADATA.CSV file read in ValidateFolderStructure is loaded through this type.
            return new CsvMetadataTsunamiFile(filePath);
        }

        #endregion

        #region Overrideメソッド

        /// <summary>
        /// 親フォルダ構成検証
        /// </summary>
        /// <returns>null: OK, Not null: NG</returns>
        public override string ValidateParentFolderStructure()
        {
            // 1階層上/2階層上のフォルダを取得
            string parentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, @"..")));
            // GetFullPath resolves the ".." segments, so these are the actual parent and
            // grandparent names.
            string parentFolderName2 = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, @"..", "..")));

            // Same two layouts as CsvHighestWlManager: a ShinsuiCodeFolder grandparent with an L2
            // or L1 parent, or a TsunamiCodeFolder grandparent with an any-scale or free-name
            // parent.
            if (Constant.ShinsuiCodeFolder.IsMatch(parentFolderName2))
            {
                // 親フォルダが[Ｚ_シーン文字列]フォルダ
                if (Constant.WScaleL2Folder.IsMatch(parentFolderName) || Constant.WScaleL1Folder.IsMatch(parentFolderName))
                {
                    // 親フォルダが[確率規模]フォルダ
                }
                else
                {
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
                    return string.Format("上位の確率規模、実績、その他計画フォルダ({0}|半角英数12文字以内)が見つかりません。フォルダ構成を確認してください。", Constant.WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x'));
                }
            }
            else
            {
                // Any other grandparent is rejected without looking at the parent.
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
            // Checks stop at the first failure, in this order: ancestors (only when
            // isSelectFolder), METADATA.CSV, the detail folder, presence of case files, count
            // match, then each case name. A SinsuiToolException raised by any step becomes an
            // error result.
            try
            {
                // 対象ファイル
                List<string> files = new List<string>();

                // 親フォルダ構成検証
                if (isSelectFolder)
                {
                    string errorMessage = this.ValidateParentFolderStructure();
                    if (errorMessage != null)
                    {
                        return new FolderStructureResult()
                        {
                            ErrorMessage = errorMessage
                        };
                    }
                }

                //// [詳細]フォルダの検証

                // メタデータファイルパス取得
                string metaDataCsvFilePath = this.GetMetadataCsvFilePath();

                // [METADATA.CSV]ファイルが存在するか
                if (!File.Exists(metaDataCsvFilePath))
                {
                    // METADATA.CSV is required and loaded before the detail folder itself is
                    // checked.
                    return new FolderStructureResult()
                    {
                        ErrorMessage = string.Format("メタデータファイルが存在しません。[{0}]", metaDataCsvFilePath)
                    };
                }

                // フォルダ情報取得
                List<string> metadataFolders = this.CreateMetadataFileInstance(metaDataCsvFilePath).LoadFolders();

                // ケース時刻名接頭辞の長さ（プレフィックス＋数字）
                int caseNoPrefixLength = Constant.CaseTsunamiFolder.Prefix.Length + Constant.CaseTsunamiFolder.NumDigits;

                // [詳細]フォルダが存在するか
                string kensakuCsvFolderPath = this.GetKensakuCsvFolderPath();
                // caseNoPrefixLength above is the prefix length plus NumDigits, the length of the
                // case name at the start of each matching file name.
                if (!Directory.Exists(kensakuCsvFolderPath))
                {
                    return new FolderStructureResult()
                    {
                        ErrorMessage = string.Format("フォルダが存在しません。[{0}]", kensakuCsvFolderPath)
                    };
                }

                // ケース時刻ファイルを取得
                List<string> caseTimeFiles = this.GetTargetFilePaths(kensakuCsvFolderPath, CaseTimeFileNameFormat);
                // Having no matching files is an error of its own, reported before the count
                // comparison.
                if (caseTimeFiles.Count == 0)
                {
                    return new FolderStructureResult()
                    {
                        ErrorMessage = string.Format("配下に対象ファイルが1つも存在しません。[{0}]", kensakuCsvFolderPath)
                    };
                }

                // METADATA.CSVとケース数が一致しているか
                if (metadataFolders.Count == caseTimeFiles.Count)
                {
                    // Counts must match first. Then the first caseNoPrefixLength characters of
                    // each file name (for example 5 with a two-character prefix and NumDigits 3)
                    // must appear among the METADATA.CSV folder entries.
                    foreach (string caseTimeFilePath in caseTimeFiles)
                    {
                        // ケース時刻ファイル名からケース時刻名を取得
                        string caseTimeName = Path.GetFileName(caseTimeFilePath).Substring(0, caseNoPrefixLength);

                        // 内容が一致しているか
                        if (!metadataFolders.Contains(caseTimeName))
                        {
                            // Returned on the first unlisted case name; files gathered so far are
                            // discarded.
                            return new FolderStructureResult()
                            {
                                ErrorMessage = string.Format("{0}のフォルダ説明とケースNoが一致しません。[{1}]", "METADATA.CSV", caseTimeFilePath)
                            };
                        }

                        // Collected as relative paths and returned only if every case file passes.
                        files.Add(this.GetRelativeFilePath(caseTimeFilePath));
                    }
                }
                else
                {
                    // Reached when the metadata folder count and the case file count differ,
                    // whichever is larger.
                    return new FolderStructureResult()
                    {
                        ErrorMessage = string.Format("{0}のフォルダ説明と{1}のケースNoが一致しません。[{2}]", "METADATA.CSV", this.KensakuCsvFolderName, kensakuCsvFolderPath)
                    };
                }

                // Only this return sets Result to ResultCode.OK.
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
            // Declared outside the try so a cancellation still returns the entries gathered for
            // earlier case files.
            var result = new FormatCheckResult();
            try
            {
                // エラーログ初期化
                this.ClearFormatCheckErrorLog();

                // 進捗イベント通知(開始)
                this.NotifyProgress(this.GetKensakuCsvFolderPath(), 0);

                // CSVツールチェック済み情報ファイル取得
                BinToolCheckedInfoFile binToolCheckedInfoFile = new BinToolCheckedInfoFile(this.FolderPath);

                //// 津波・高潮氾濫詳細CSVチェックモード

                // ケース時刻ファイルを取得
                List<string> caseTimes = this.GetTargetFilePaths(this.GetKensakuCsvFolderPath(), CaseTimeFileNameFormat);
                // Progress is 100 * index / count with integer division, sent before each file: 4
                // files give 0, 25, 50 and 75, and 100 follows the loop. With no files the loop
                // body, and its division, never runs.
                int caseCount = caseTimes.Count;    // 進捗イベント通知用
                int currentCaseNoIndex = 0; // 進捗イベント通知用
                foreach (string caseTimeFilePath in caseTimes)
                {
                    // 中断判定
                    this.ConfirmCancel();

                    // 進捗イベント通知
                    this.NotifyProgress(caseTimeFilePath, 100 * currentCaseNoIndex++ / caseCount);

                    // ケース時刻CSVファイル取得
                    CsvCaseTimeFile caseTimeFile = new CsvCaseTimeFile(caseTimeFilePath);

                    // Files recorded as passed, keyed by path and index 0, skip the full check.
                    // They only get their representative mesh code appended before being counted
                    // as OK.
                    if (!binToolCheckedInfoFile.IsLastCheckOK(caseTimeFilePath, 0))
                    {
                        // フォーマットチェック
                        List<FormatCheckResultInfo> resultInfos = caseTimeFile.CheckFormat();
                        // Passing files are recorded so later runs take the shortcut. Failing
                        // files get the complete list logged, while the result receives a limited
                        // set of errors with the full count.
                        if (this.IsOK(resultInfos))
                        {
                            // チェックOK
                            result.AddInfos(resultInfos, caseTimeFile.FormatCheckErrorCount);
                            binToolCheckedInfoFile.AddCheckOK(caseTimeFilePath, 0);
                        }
                        else
                        {
                            // チェックNG
                            this.WriteFormatCheckErrorLog(resultInfos, caseTimeFile.FormatCheckErrorCount, caseTimeFilePath);
                            result.AddInfos(this.GetLimitFormatCheckErrors(resultInfos, caseTimeFile.FormatCheckErrorCount, caseTimeFilePath), caseTimeFile.FormatCheckErrorCount);
                        }
                    }
                    else
                    {
                        //// 代表点付加処理

                        // 代表点の格納対象メッシュを選択
                        caseTimeFile.AppendRepresentMeshcode<TimeMeshEntity>();

                        // チェック済みは正常とする
                        result.AddInfo(new FormatCheckResultInfo(ResultCode.OK, "正常", caseTimeFilePath));
                    }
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
            // Cancellation skips the Write call above, so checks passed during this run are not
            // saved.
            return result;
        }

        /// <summary>
        /// メッシュCSVKML変換用のインスタンス作成
        /// </summary>
        /// <param name="cancel">中断判定</param>
        /// <returns>メッシュCSVKML変換用のインスタンス</returns>
        protected override Mesh2Shape CreateMesh2ShapeInstance(CancellationTokenSource cancel)
        {
            // Same converter class as CsvHighestWlManager, bound to this manager's cancellation
            // source.
            return new Mesh2ShapeTsunami(cancel);
        }

        #endregion
    }
}
