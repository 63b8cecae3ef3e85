/*
 * Supplies the flood-specific pieces of a case folder manager: the test for a case folder name,
 * the metadata and case-definition file types, the definition file name, the mesh-to-shape
 * converter, and a check that the folders above the case form an accepted chain. The folder path
 * goes to the base class through the constructor, and FolderName and FolderPath are inherited from
 * it. Apart from the parent check, each override returns a fixed value or a new object.
 * ValidateParentFolderStructure returns null when the chain is accepted and otherwise a message
 * naming a missing level.
 */
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.Common;
using SinsuiCore.Converter.Mesh;
using System;
using System.IO;
using System.Threading;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 
    /// <para>[クラス名] CSVケース管理クラス（洪水）を定義します。</para>
    /// <para>[解  説] シミュレーションソフトが出力したケースファイルのCSVファイルを管理するクラスです。</para>
    /// 
    /// </summary>
    public class CsvCaseKouzuiManager : CsvCaseManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">ファイルパス</param>
        public CsvCaseKouzuiManager(string folderPath) : base(folderPath)
        { }

        /// <summary>
        /// 対象フォルダかどうかを判定する。
        /// </summary>
        /// <returns>true: 対象フォルダ、false 対象でないフォルダ。</returns>
        public override bool IsTargetFolder()
        {
            // Only the case folder's own name is tested here. The folders above it are checked
            // separately by ValidateParentFolderStructure, so a folder can pass here and still
            // fail there.
            return Common.Constant.CaseKouzuiFolder.IsMatch(FolderName);
        }

        /// <summary>
        /// メタデータファイルのインスタンスを生成する
        /// </summary>
        /// <param name="filePath">CSVファイルパス</param>
        /// <returns></returns>
        protected override CsvMetadataFile CreateMetadataFileInstance(string filePath)
        {
            // The case manager variants differ only in which concrete file classes, names and
            // converters they return.
            return new CsvMetadataKouzuiFile(filePath);
        }

        /// <summary>
        /// CSVケース定義ファイル名を取得する。
        /// </summary>
        /// <returns></returns>
        protected override string GetDefFileName()
        {
            // The file name is fixed for flood cases and returned as a literal.
            return "BREAK_POINT.CSV";
        }

        /// <summary>
        /// ケース定義ファイルのインスタンスを生成する
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public override CsvCaseDefineFile CreateCsvCaseDefineFileInstance(string filePath)
        {
            return new CsvCaseDefineKouzuiFile(filePath);
        }

        /// <summary>
        /// 親フォルダの構成を確認し、結果を取得する。
        /// </summary>
        /// <returns>確認結果</returns>
        public override string ValidateParentFolderStructure()
        {
            // Names one, two and three levels above the case folder. GetFullPath resolves the ".."
            // segments, so GetFileName returns a real folder name rather than "..". For a case at
            // ...\data\scale\river\case, name3 is the data folder, name2 the scale folder and
            // name1 the river folder.
            string parentFolderName1 = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..")));
            string parentFolderName2 = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..")));
            string parentFolderName3 = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..", "..")));
            // The great-grandparent selects one of three accepted layouts. The checks then run
            // downward, so when several levels are wrong the message names the highest one.
            if (Common.Constant.ShinsuiCodeFolder.IsMatch(parentFolderName3))
            {
                if (Common.Constant.WScaleL2Folder.IsMatch(parentFolderName2) ||
                    Common.Constant.WScaleL1Folder.IsMatch(parentFolderName2))
                {
                    if (Common.Constant.KasenCodeFolder.IsMatch(parentFolderName1))
                    {
                        return null;
                    }
                    else
                    {
                        // GetFolderNameSample gives an example name for the pattern, and replacing
                        // '0' with 'x' shows its digit positions as placeholders. For example, a
                        // prefix followed by three zeros prints as the prefix followed by xxx.
                        return string.Format("上位の河川フォルダ({0})が見つかりません。フォルダ構成を確認してください。", Common.Constant.KasenCodeFolder.GetFolderNameSample().Replace('0', 'x'));
                    }
                }
                else
                {
                    return string.Format("上位の確率規模フォルダ({0}|{1})が見つかりません。フォルダ構成を確認してください。", Common.Constant.WScaleL2Folder.Name, Common.Constant.WScaleL1Folder.Name);
                }
            }
            else if (Common.Constant.RiskmapCodeFolder.IsMatch(parentFolderName3))
            {
                // This layout also accepts the code-numbered scale folder. At the lowest level it
                // accepts the sewer folder as well as the river code folder.
                if (Common.Constant.WScaleL2Folder.IsMatch(parentFolderName2) ||
                    Common.Constant.WScaleL1Folder.IsMatch(parentFolderName2) ||
                    Common.Constant.WScaleAnyFolder.IsMatch(parentFolderName2))
                {
                    if (Common.Constant.KasenCodeFolder.IsMatch(parentFolderName1) ||
                        Common.Constant.KasenSewerFolder.IsMatch(parentFolderName1))
                    {
                        return null;
                    }
                    else
                    {
                        return string.Format("上位の河川フォルダ({0})|下水道等フォルダ({1})が見つかりません。フォルダ構成を確認してください。", Common.Constant.KasenCodeFolder.GetFolderNameSample().Replace('0', 'x'), Common.Constant.KasenSewerFolder.GetFolderNameSample().Replace('0', 'x'));
                    }
                }
                else
                {
                    return string.Format("上位の確率規模フォルダ({0}|{1}|{2})が見つかりません。フォルダ構成を確認してください。", Common.Constant.WScaleL2Folder.Name, Common.Constant.WScaleL1Folder.Name, Common.Constant.WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x'));
                }
            }
            else if (Common.Constant.HanranCodeFolder.IsMatch(parentFolderName3))
            {
                if (Common.Constant.WScaleL2Folder.IsMatch(parentFolderName2) ||
                    Common.Constant.WScaleL1Folder.IsMatch(parentFolderName2) ||
                    Common.Constant.WScaleAnyFolder.IsMatch(parentFolderName2))
                {
                    // This layout allows the same scale folders as the previous one, but only the
                    // river code folder is accepted at the lowest level.
                    if (Common.Constant.KasenCodeFolder.IsMatch(parentFolderName1))
                    {
                        return null;
                    }
                    else
                    {
                        return string.Format("上位の河川フォルダ({0})が見つかりません。フォルダ構成を確認してください。", Common.Constant.KasenCodeFolder.GetFolderNameSample().Replace('0', 'x'));
                    }
                }
                else
                {
                    return string.Format("上位の確率規模フォルダ({0}|{1}|{2})が見つかりません。フォルダ構成を確認してください。", Common.Constant.WScaleL2Folder.Name, Common.Constant.WScaleL1Folder.Name, Common.Constant.WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x'));
                }
            }
            // Reached when the great-grandparent matches none of the three data-folder patterns.
            // All three samples are listed, with digits shown as x.
            return string.Format("上位のデータ保存フォルダ({0}|{1}|{2})が見つかりません。フォルダ構成を確認してください。", Common.Constant.ShinsuiCodeFolder.GetFolderNameSample().Replace('0', 'x'), Common.Constant.RiskmapCodeFolder.GetFolderNameSample().Replace('0', 'x'), Common.Constant.HanranCodeFolder.GetFolderNameSample().Replace('0', 'x'));
        }

        /// <summary>
        /// メッシュデータ→Shapeファイルの変換インスタンスを取得する
        /// </summary>
        /// <param name="cancel">キャンセルインスタンス</param>
        /// <returns>Mesh2Shape</returns>
        protected override Mesh2Shape CreateMesh2ShapeInstance(CancellationTokenSource cancel)
        {
            return new Mesh2ShapeKozui(cancel);
        }
    }
}
