/*
 * Fills in the WAVEMAX base for takashio data. The file name format and case-number length come
 * from the takashio constants, and the factories create takashio metadata and file objects.
 * ValidateFolderStructure accepts two layouts of the folder's parent and grandparent, and for
 * anything else it returns a message naming the expected folders.
 */
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.Common;
using System;
using System.IO;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 高潮WAVEMAXデータ管理クラスです。
    /// </summary>
    public class CsvWaveMaxTakashioManager : CsvWaveMaxManager
    {
        /// <summary>
        /// CsvWaveMaxTakashioManagerクラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="folderPath">データ保存フォルダのパス</param>
        public CsvWaveMaxTakashioManager(string folderPath) : base(folderPath) { }

        /// <summary>
        /// ファイルの命名規約
        /// </summary>
        protected override string FileNameFormat => CsvWaveMaxTakashioFile.FileNameFormat;

        /// <summary>
        /// データ保存フォルダ名に含まれるケースNOの桁数
        /// </summary>
        protected override int CaseNoLength => Constant.CaseTakashioFolder.Prefix.Length + Constant.CaseTakashioFolder.NumDigits;

        #region 継承クラスで実装

        /// <summary>
        /// 処理対象のデータ保存フォルダであるかどうかを取得します。
        /// </summary>
        public override bool IsTargetFolder() => Constant.WaveMaxFolder.IsMatch(FolderName); // WAVEMAXフォルダの命名規約に合致した場合に対象

        /// <summary>
        /// データ保存フォルダの親フォルダの整合性を検証します。
        /// </summary>
        /// <returns>結果文字列</returns>
        public override string ValidateParentFolderStructure()
        {
            // GetFullPath resolves the '..' steps first. For a data folder at R/A/B/C this gives
            // B, and the next line gives A for the grandparent.
            string folderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..")));
            string superFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..")));
            // The grandparent decides which parent names are allowed: under a ShinsuiCodeFolder
            // only the L2 or L1 scale folders pass.
            if (Constant.ShinsuiCodeFolder.IsMatch(superFolderName))
            {
                if (Constant.WScaleL2Folder.IsMatch(folderName) || Constant.WScaleL1Folder.IsMatch(folderName))
                {
                    // Null means the layout is valid, and callers test for null, not for an empty
                    // string.
                    return null;
                }
                return string.Format("上位の確率規模フォルダ({0}|{1})が見つかりません。フォルダ構成を確認してください。", Constant.WScaleL2Folder.Name, Constant.WScaleL1Folder.Name);
            }
            else if (Constant.TakashioCodeFolder.IsMatch(superFolderName))
            {
                // Under a TakashioCodeFolder the parent passes if its name fits the WScaleAny or
                // the WScaleFree rule.
                if (Constant.WScaleAnyFolder.IsMatch(folderName) || Constant.WScaleFreeFolder.IsMatch(folderName))
                {
                    return null;
                }
                // The sample folder name is shown with each '0' replaced by 'x'.
                return string.Format("上位の確率規模、実績、その他計画フォルダ({0}|半角英数12文字以内)が見つかりません。フォルダ構成を確認してください。", Constant.WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x'));
            }
            else
            {
                // A grandparent that matches neither code folder fails, whatever the parent is
                // called.
                return string.Format("上位のデータ保存フォルダ({0}|{1})が見つかりません。フォルダ構成を確認してください。", Constant.ShinsuiCodeFolder.GetFolderNameSample().Replace('0', 'x'), Constant.TakashioCodeFolder.GetFolderNameSample().Replace('0', 'x'));
            }
        }

        #endregion

        /// <summary>
        /// メタデータファイルクラスのインスタンスを生成します。
        /// </summary>
        /// <param name="filePath">メタデータファイルのパス</param>
        /// <returns></returns>
        protected override CsvMetadataFile CreateMetadataFileInstance(string filePath) => new CsvMetadataTakashioFile(filePath);

        /// <summary>
        /// WAVEMAXファイルクラスのインスタンスを生成します。
        /// </summary>
        /// <param name="filePath">WAVEMAXファイルのパス</param>
        /// <returns></returns>
        protected override CsvWaveMaxFile CreateWavemaxFileInstance(string filePath) => new CsvWaveMaxTakashioFile(filePath);
    }
}
