/*
 * Adapts CsvKensakuManager to Naisui data: the factory overrides supply the Naisui station,
 * metadata and Mesh2Shape types, and the hierarchy check accepts two ancestor layouts. Under a
 * ShinsuiCodeFolder grandparent, the parent may be an L2, L1 or L1d scale folder. Under a
 * NaisuiCodeFolder grandparent, it may be the any-scale or free-name folder.
 */
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.Common;
using SinsuiCore.Converter;
using SinsuiCore.Converter.Mesh;
using System.IO;
using System.Threading;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 内水CSV[詳細フォルダ]処理クラス
    /// </summary>
    public class CsvKensakuNaisuiManager : CsvKensakuManager
    {
        #region コンストラクタ
        /// <summary>
        ///　コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public CsvKensakuNaisuiManager(string folderPath) : base(folderPath)
        {
        }
        #endregion

        #region abstractメソッド

        /// <summary>
        /// [WL_STATION.CSV]用のインスタンス作成
        /// </summary>
        /// <param name="filePath">WL STATIONファイルパス</param>
        /// <returns>[WL_STATION.CSV]用のインスタンス</returns>
        public override CsvWlStationFile CreateWlStationFileInstance(string filePath)
        {
            // Returns the Naisui station file type for the given path.
            return new CsvWlStationNaisuiFile(filePath);
        }

        /// <summary>
        /// [METADATA.CSV]用のインスタンス作成
        /// </summary>
        /// <param name="filePath">メタデータファイルパス</param>
        /// <returns>[METADATA.CSV]用のインスタンス</returns>
        protected override CsvMetadataFile CreateMetadataFileInstance(string filePath)
        {
            return new CsvMetadataNaisuiFile(filePath);
        }

        /// <summary>
        /// 親フォルダ構成検証
        /// </summary>
        /// <returns>null: OK, Not null: NG</returns>
        public override string ValidateParentFolderStructure()
        {
            // 1階層上/2階層上のフォルダを取得
            string parentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, @"..")));
            // GetFullPath resolves the ".." segments, so these hold the real parent and
            // grandparent names.
            string parentFolderName2 = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, @"..", "..")));

            // The grandparent picks the rule set; a grandparent matching neither code folder fails
            // at once, whatever the parent is.
            if (Constant.ShinsuiCodeFolder.IsMatch(parentFolderName2))
            {
                // 親フォルダが[Ｚ_シーン文字列]フォルダ
                if (Constant.WScaleL2Folder.IsMatch(parentFolderName) || Constant.WScaleL1Folder.IsMatch(parentFolderName) || Constant.WScaleL1dFolder.IsMatch(parentFolderName))
                {
                    // 親フォルダが[確率規模]フォルダ
                }
                else
                {
                    // The L1d scale folder is accepted here in addition to L2 and L1, and the
                    // message lists all three names.
                    return string.Format("上位の確率規模フォルダ({0}|{1}|{2})が見つかりません。フォルダ構成を確認してください。", Constant.WScaleL2Folder.Name, Constant.WScaleL1Folder.Name, Constant.WScaleL1dFolder.Name);
                }
            }
            else if (Constant.NaisuiCodeFolder.IsMatch(parentFolderName2))
            {
                // 親フォルダが[内水_コード値]フォルダ
                if (Constant.WScaleAnyFolder.IsMatch(parentFolderName) || Constant.WScaleFreeFolder.IsMatch(parentFolderName))
                {
                    // 親フォルダが[確率規模or実績or）その他計画]フォルダ
                }
                else
                {
                    // The second alternative in this message stands for the free-name folder
                    // accepted through WScaleFreeFolder.
                    return string.Format("上位の確率規模、実績、その他計画フォルダ({0}|半角英数12文字以内)が見つかりません。フォルダ構成を確認してください。", Constant.WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x'));
                }
            }
            else
            {
                return string.Format("上位のデータ保存フォルダ({0}|{1})が見つかりません。フォルダ構成を確認してください。", Constant.ShinsuiCodeFolder.GetFolderNameSample().Replace('0', 'x'), Constant.NaisuiCodeFolder.GetFolderNameSample().Replace('0', 'x'));
            }

            // 上記以外は検証OK
            return null;
        }

        /// <summary>
        /// メッシュCSVKML変換用のインスタンス作成
        /// </summary>
        /// <param name="cancel">中断判定</param>
        /// <returns>メッシュCSVKML変換用のインスタンス</returns>
        protected override Mesh2Shape CreateMesh2ShapeInstance(CancellationTokenSource cancel)
        {
            // Hands the manager's cancellation source to Mesh2ShapeNaisui, so conversion can be
            // stopped with it.
            return new Mesh2ShapeNaisui(cancel);
        }

        #endregion
    }
}
