/*
 * Supplies the tsunami versions of the case manager hooks: the case folder name test, the metadata
 * and case-definition file classes, the definition file name and the mesh converter. The parent
 * check looks at the parent and grandparent of the case folder only. The grandparent selects a
 * layout, and the parent must be one of that layout's scale folders. A null result means the chain
 * is accepted; otherwise the result is the message to show.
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
    /// <para>[クラス名] CSVケース管理クラス（津波）を定義します。</para>
    /// <para>[解  説] シミュレーションソフトが出力したケースファイルのCSVファイルを管理するクラスです。</para>
    /// 
    /// </summary>
    public class CsvCaseTsunamiManager : CsvCaseManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">ファイルパス</param>
        public CsvCaseTsunamiManager(string folderPath) : base(folderPath)
        { }

        /// <summary>
        /// 対象フォルダかどうかを判定する。
        /// </summary>
        /// <returns>true: 対象フォルダ、false 対象でないフォルダ。</returns>
        public override bool IsTargetFolder()
        {
            return Common.Constant.CaseTsunamiFolder.IsMatch(FolderName);
        }

        /// <summary>
        /// メタデータファイルのインスタンスを生成する
        /// </summary>
        /// <param name="filePath">CSVファイルパス</param>
        /// <returns></returns>
        protected override CsvMetadataFile CreateMetadataFileInstance(string filePath)
        {
            return new CsvMetadataTsunamiFile(filePath);
        }

        /// <summary>
        /// CSVケース定義ファイル名を取得する。
        /// </summary>
        /// <returns></returns>
        protected override string GetDefFileName()
        {
            // Mesh2ShapeTsunami returns this same name from GetCaseDefFileName, so the two values
            // must match.
            return "TSUNAMI_CASE.CSV";
        }

        /// <summary>
        /// ケース定義ファイルのインスタンスを生成する
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public override CsvCaseDefineFile CreateCsvCaseDefineFileInstance(string filePath)
        {
            return new CsvCaseDefineTsunamiFile(filePath);
        }

        /// <summary>
        /// 親フォルダの構成を確認し、結果を取得する。
        /// </summary>
        /// <returns>確認結果</returns>
        public override string ValidateParentFolderStructure()
        {
            // GetFullPath turns the ".." paths into absolute ones, so GetFileName yields the
            // parent's and grandparent's actual names.
            string parentFolderName1 = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..")));
            string parentFolderName2 = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, "..", "..")));
            // The first layout accepts only the two fixed scale names at the parent level.
            if (Common.Constant.ShinsuiCodeFolder.IsMatch(parentFolderName2))
            {
                if (Common.Constant.WScaleL2Folder.IsMatch(parentFolderName1) ||
                    Common.Constant.WScaleL1Folder.IsMatch(parentFolderName1))
                {
                    return null;
                }
                return string.Format("上位の確率規模フォルダ({0}|{1})が見つかりません。フォルダ構成を確認してください。", Common.Constant.WScaleL2Folder.Name, Common.Constant.WScaleL1Folder.Name);
            }
            else if (Common.Constant.TsunamiCodeFolder.IsMatch(parentFolderName2))
            {
                // The tsunami code layout accepts either the code-numbered scale pattern or a
                // free-form name. The message spells the free form out as up to 12 half-width
                // alphanumeric characters.
                if (Common.Constant.WScaleAnyFolder.IsMatch(parentFolderName1) ||
                    Common.Constant.WScaleFreeFolder.IsMatch(parentFolderName1))
                {
                    return null;
                }
                return string.Format("上位の確率規模、実績、その他計画フォルダ({0}|半角英数12文字以内)が見つかりません。フォルダ構成を確認してください。", Common.Constant.WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x'));
            }
            // Reached when the grandparent fits neither layout. Both code-folder samples are
            // listed with their digits shown as x.
            return string.Format("上位のデータ保存フォルダ({0}|{1})が見つかりません。フォルダ構成を確認してください。", Common.Constant.ShinsuiCodeFolder.GetFolderNameSample().Replace('0', 'x'), Common.Constant.TsunamiCodeFolder.GetFolderNameSample().Replace('0', 'x'));
        }

        /// <summary>
        /// メッシュデータ→Shapeファイルの変換インスタンスを取得する
        /// </summary>
        /// <param name="cancel">キャンセルインスタンス</param>
        /// <returns>Mesh2Shape</returns>
        protected override Mesh2Shape CreateMesh2ShapeInstance(CancellationTokenSource cancel)
        {
            return new Mesh2ShapeTsunami(cancel);
        }
    }
}
