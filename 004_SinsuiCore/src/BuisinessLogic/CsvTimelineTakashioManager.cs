/*
 * Specializes the time series manager for the Takashio layout. It supplies the file name pattern,
 * the case number length and the concrete metadata and time series file classes that the base
 * class's validation and format checks call. It accepts a folder by its name only. It checks the
 * parent and grandparent names to confirm the folder sits under a scale folder inside either a
 * Shinsui code folder or a Takashio code folder.
 */
using System;
using System.IO;

using SinsuiCore.Common;
using SinsuiCore.BuisinessLogic.Files;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// TIMELINE_特定都市河川浸水被害対策法.CSV、各時系列CSVファイル、CHECKファイルに関する処理機能
    /// </summary>
    public class CsvTimelineTakashioManager : CsvTimelineManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">操作対象フォルダのフルパス</param>
        public CsvTimelineTakashioManager(string folderPath)
            : base(folderPath)
        {
        }

        /// <summary>
        /// 時系列CSVファイル名書式を返す
        /// </summary>
        protected override string FileNameFormat
        {
            // Uses the pattern defined on CsvTimelineTakashioFile, so the file list matches what
            // that class expects.
            get { return CsvTimelineTakashioFile.FileNameFormat; }
        }

        protected override int CaseNoLength
        {
            // The case number is the Takashio case folder prefix followed by its fixed number of
            // digits, and its total length is used to slice each file name.
            get { return Constant.CaseTakashioFolder.Prefix.Length + Constant.CaseTakashioFolder.NumDigits; }
        }

        /// <summary>
        /// 操作対象フォルダが対象フォルダかを判定する
        /// </summary>
        /// <returns>true:対象フォルダ、false:対象外</returns>
        public override bool IsTargetFolder()
        {
            // 対象フォルダ名かを判定
            return Constant.TimelineFolder.IsMatch(FolderName);
        }

        /// <summary>
        /// 操作対象フォルダの上位フォルダが正しい構成かを判定する
        /// </summary>
        /// <returns>nullの場合は、正しい構成の時。nullではない場合は、フォルダ構成が正しくない時のエラーメッセージ</returns>
        public override string ValidateParentFolderStructure()
        {
            // 上位フォルダのフォルダ名取得
            string folderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..")));

            // 上位2階層のフォルダ名取得
            string parentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..")));

            // 確率規模フォルダを判定
            if (Constant.ShinsuiCodeFolder.IsMatch(parentFolderName))
            {
                // Under a Shinsui code folder, the parent must be an L2 or L1 scale folder.
                if (!Constant.WScaleL2Folder.IsMatch(folderName) &&
                    !Constant.WScaleL1Folder.IsMatch(folderName))
                {
                    return string.Format("上位の確率規模フォルダ({0}|{1})が見つかりません。フォルダ構成を確認してください。", Constant.WScaleL2Folder.Name, Constant.WScaleL1Folder.Name);
                }
            }
            else if (Constant.TakashioCodeFolder.IsMatch(parentFolderName))
            {
                // Under a Takashio code folder, the parent must be an Any or Free folder.
                if (!Constant.WScaleAnyFolder.IsMatch(folderName) &&
                    !Constant.WScaleFreeFolder.IsMatch(folderName))
                {
                    return string.Format("上位の確率規模、実績、その他計画フォルダ({0}|半角英数12文字以内)が見つかりません。フォルダ構成を確認してください。",
                        Constant.WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x'));
                }
            }
            else
            {
                // Any other grandparent is rejected; the message shows sample names with '0'
                // replaced by 'x'.
                return string.Format("上位のデータ保存フォルダ({0}|{1})が見つかりません。フォルダ構成を確認してください。",
                    Constant.ShinsuiCodeFolder.GetFolderNameSample().Replace('0', 'x'), Constant.TakashioCodeFolder.GetFolderNameSample().Replace('0', 'x'));
            }

            // Reached only when the grandparent and parent form one of the two accepted pairs.
            return null;
        }

        /// <summary>
        /// METADATA.CSV処理クラスを生成する
        /// </summary>
        /// <param name="filePath">対象のファイルパス</param>
        /// <returns>METADATA.CSV処理クラス</returns>
        protected override CsvMetadataFile CreateMetadataFileInstance(string filePath)
        {
            // Supplies the reader whose folder list is compared with case numbers in the base
            // ValidateFolderStructure.
            return new CsvMetadataTakashioFile(filePath);
        }

        /// <summary>
        /// 時系列CSVファイルの処理クラスを生成する
        /// </summary>
        /// <param name="filePath">対象のファイルパス</param>
        /// <returns>時系列CSVファイルの処理クラス</returns>
        protected override CsvTimelineFile CreateTimelineFileInstance(string filePath)
        {
            return new CsvTimelineTakashioFile(filePath);
        }
    }
}
