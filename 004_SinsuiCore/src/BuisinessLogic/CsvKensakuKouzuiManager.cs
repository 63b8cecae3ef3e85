/*
 * Adapts CsvKensakuManager to Kouzui data by choosing the Kouzui station, metadata and Mesh2Shape
 * types and by defining which three ancestor folders are acceptable. The factory overrides decide
 * which concrete classes handle a folder. The hierarchy check returns null for a valid layout, or
 * a message naming the folders it expected.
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
    /// 洪水CSV[詳細フォルダ]処理クラス
    /// </summary>
    public class CsvKensakuKouzuiManager : CsvKensakuManager
    {
        #region コンストラクタ

        /// <summary>
        ///　コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public CsvKensakuKouzuiManager(string folderPath) : base(folderPath)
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
            // Public, unlike the metadata factory, so callers outside the class hierarchy can also
            // obtain the station file object.
            return new CsvWlStationKouzuiFile(filePath);
        }

        /// <summary>
        /// [METADATA.CSV]用のインスタンス作成
        /// </summary>
        /// <param name="filePath">メタデータファイルパス</param>
        /// <returns>[METADATA.CSV]用のインスタンス</returns>
        protected override CsvMetadataFile CreateMetadataFileInstance(string filePath)
        {
            return new CsvMetadataKouzuiFile(filePath);
        }

        /// <summary>
        /// 親フォルダ構成検証
        /// </summary>
        /// <returns>null: OK, Not null: NG</returns>
        public override string ValidateParentFolderStructure()
        {
            // 1階層上/2階層上/3階層上のフォルダを取得
            string parentFolderName = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, @"..")));
            string parentFolderName2 = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, @"..", "..")));
            // This check looks three levels up: for X under R under S under C, parentFolderName is
            // R, parentFolderName2 is S and parentFolderName3 is C.
            string parentFolderName3 = Path.GetFileName(Path.GetFullPath(Path.Combine(FolderPath, @"..", "..", "..")));

            // The great-grandparent selects the rules. ShinsuiCodeFolder allows only L2 or L1
            // scale folders and a KasenCodeFolder parent. RiskmapCodeFolder also allows the
            // any-scale folder, plus a KasenSewerFolder parent. HanranCodeFolder allows all three
            // scale patterns but only a KasenCodeFolder parent. No branch accepts the free-name
            // scale folder.
            if (Constant.ShinsuiCodeFolder.IsMatch(parentFolderName3))
            {
                // 親フォルダが[Ｚ_シーン文字列]フォルダ
                if (Constant.WScaleL2Folder.IsMatch(parentFolderName2) || Constant.WScaleL1Folder.IsMatch(parentFolderName2))
                {
                    // 親フォルダが[確率規模]フォルダ
                    if (Constant.KasenCodeFolder.IsMatch(parentFolderName))
                    {
                        // 親フォルダが[河川_コード値]フォルダ
                    }
                    else
                    {
                        return string.Format("上位の河川フォルダ({0})が見つかりません。フォルダ構成を確認してください。", Constant.KasenCodeFolder.GetFolderNameSample().Replace('0', 'x'));
                    }
                }
                else
                {
                    // When both the scale folder and the parent are wrong, this scale error is the
                    // one returned, because the scale test wraps the parent test.
                    return string.Format("上位の確率規模フォルダ({0}|{1})が見つかりません。フォルダ構成を確認してください。", Constant.WScaleL2Folder.Name, Constant.WScaleL1Folder.Name);
                }
            }
            else if (Constant.RiskmapCodeFolder.IsMatch(parentFolderName3))
            {
                // 親フォルダが[水害リスクマップ_コード値]フォルダ
                if (Constant.WScaleL2Folder.IsMatch(parentFolderName2) || Constant.WScaleL1Folder.IsMatch(parentFolderName2) || Constant.WScaleAnyFolder.IsMatch(parentFolderName2))
                {
                    // 親フォルダが[確率規模or実績or）その他計画]フォルダ
                    if (Constant.KasenCodeFolder.IsMatch(parentFolderName) || Constant.KasenSewerFolder.IsMatch(parentFolderName))
                    {
                        // 親フォルダが[河川_コード値 or 下水道等_コード値]フォルダ
                    }
                    else
                    {
                        // Sample names in these messages show each '0' as 'x'.
                        return string.Format("上位の河川フォルダ({0})|下水道等フォルダ({1})が見つかりません。フォルダ構成を確認してください。", Constant.KasenCodeFolder.GetFolderNameSample().Replace('0', 'x'), Constant.KasenSewerFolder.GetFolderNameSample().Replace('0', 'x'));
                    }
                }
                else
                {
                    return string.Format("上位の確率規模フォルダ({0}|{1}|{2})が見つかりません。フォルダ構成を確認してください。", Constant.WScaleL2Folder.Name, Constant.WScaleL1Folder.Name, Constant.WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x'));
                }
            }
            else if (Constant.HanranCodeFolder.IsMatch(parentFolderName3))
            {
                // 親フォルダが[洪水_コード値]フォルダ
                if (Constant.WScaleL2Folder.IsMatch(parentFolderName2) || Constant.WScaleL1Folder.IsMatch(parentFolderName2) || Constant.WScaleAnyFolder.IsMatch(parentFolderName2))
                {
                    // 親フォルダが[確率規模or実績or）その他計画]フォルダ
                    if (Constant.KasenCodeFolder.IsMatch(parentFolderName))
                    {
                        // 親フォルダが[河川_コード値]フォルダ
                    }
                    else
                    {
                        return string.Format("上位の河川フォルダ({0})が見つかりません。フォルダ構成を確認してください。", Constant.KasenCodeFolder.GetFolderNameSample().Replace('0', 'x'));
                    }
                }
                else
                {
                    return string.Format("上位の確率規模フォルダ({0}|{1}|{2})が見つかりません。フォルダ構成を確認してください。", Constant.WScaleL2Folder.Name, Constant.WScaleL1Folder.Name, Constant.WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x'));
                }
            }
            else
            {
                // Any other great-grandparent fails here without the two lower levels being
                // examined.
                return string.Format("上位のデータ保存フォルダ({0}|{1}|{2})が見つかりません。フォルダ構成を確認してください。", Constant.ShinsuiCodeFolder.GetFolderNameSample().Replace('0', 'x'), Constant.RiskmapCodeFolder.GetFolderNameSample().Replace('0', 'x'), Constant.HanranCodeFolder.GetFolderNameSample().Replace('0', 'x'));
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
            // Gives Mesh2ShapeKozui the manager's cancellation source, so conversion stops
            // together with the manager.
            return new Mesh2ShapeKozui(cancel);
        }

        #endregion
    }
}
