/*
 * Provides the Tsunami variants of the metadata file, DZONE file and the mesh-to-Shape,
 * mesh-to-Dxf and mesh-to-Kml converter classes by overriding the factory methods inherited from
 * CsvDzoneManager. The rest of the DZONE handling is inherited unchanged. Each converter is built
 * with this manager's CancelSource, so it shares the manager's cancellation source.
 */
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.Converter.Mesh;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// メッシュ（DZONE）を扱う津波氾濫モデルのデータ管理クラス
    /// </summary>
    internal class CsvDzoneTsunamiManager : CsvDzoneManager
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="path">フォルダパス</param>
        public CsvDzoneTsunamiManager(string path) : base(path)
        {
        }

        #endregion コンストラクタ

        #region パブリックメソッド

        /// <summary>
        /// メタデータファイルのファイルクラスの取得を行います。
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>メタデータファイルのファイルクラス</returns>
        public override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            // 津波氾濫モデルのメタデータファイルのファイルクラスを取得
            return new CsvMetadataTsunamiFile(filePath);
        }

        /// <summary>
        /// DZONEファイルのファイルクラスの取得を行います。
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>DZONEファイルのファイルクラス</returns>
        public override CsvDzoneFile CreateDzoneFileInstance(string filePath)
        {
            // Declared as CsvDzoneFile, so callers see the base type while the Tsunami subtype
            // handles the file at filePath.
            return new CsvDzoneTsunamiFile(filePath);
        }

        #endregion パブリックメソッド

        #region プロテクトメソッド

        /// <summary>
        /// 津波氾濫モデルをShape形式へ変換するための、Shape変換クラスを生成します。
        /// </summary>
        /// <returns>Shape変換クラス</returns>
        protected override Mesh2Shape GetMesh2ShapeInstance()
        {
            // A new converter is created on each call, and CancelSource is read at that moment, so
            // it should already be assigned, for example by InitSubManagers.
            return new Mesh2ShapeTsunami(this.CancelSource);
        }

        /// <summary>
        /// 津波
        /// 氾濫モデルをDxf形式へ変換するための、Dxf変換クラスを生成します。
        /// </summary>
        /// <returns>Dxf変換クラス</returns>
        protected override Mesh2Dxf GetMesh2DxfInstance()
        {
            // Same pattern as the Shape factory: a fresh Tsunami converter bound to the current
            // CancelSource.
            return new Mesh2DxfTsunami(this.CancelSource);
        }

        /// <summary>
        /// 津波モデルをKml形式へ変換するための、Kml生成クラスを生成します
        /// </summary>
        /// <returns>Kml生成クラス</returns>
        protected override Mesh2Kml GetMesh2KmlInstance()
        {
            // Returns a new instance each time, so no converter state carries over between Kml
            // runs.
            return new Mesh2KmlTsunami(this.CancelSource);
        }
        #endregion プロテクトメソッド
    }
}
