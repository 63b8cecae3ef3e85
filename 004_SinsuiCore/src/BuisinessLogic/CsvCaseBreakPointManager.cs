/*
 * Handles breakpoint case folders, which are recognized by matching the folder name against a
 * configured pattern. It supplies the parts that the CsvCaseManager workflow leaves to subclasses:
 * the flood mesh-to-shape converter, the definition file name BREAK_POINT.CSV, the flood metadata
 * file type and the breakpoint definition file type. The inherited validation, format check and
 * conversion call these overrides, so they decide which files are read and how those files are
 * parsed.
 */
namespace SinsuiCore.BuisinessLogic
{
    #region using
    using Common;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;
    using Config;
    using Converter.Mesh;
    using Files;
    using LegendLib;
    using Converter;
    using Entities;
    using Result;
    #endregion

    /// <summary>
    /// 破堤点開閉フォルダ管理クラス
    /// </summary>
    class CsvCaseBreakPointManager : CsvCaseManager
    {
        #region constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public CsvCaseBreakPointManager(string folderPath)
            : base(folderPath)
        {
        }

        #endregion

        #region public methods

        /// <summary>
        /// 対象フォルダかの判定<br/>
        /// 対象：BR(数字)
        /// </summary>
        /// <returns>対象なら<c>true</c>、それ以外なら<c>false</c></returns>
        public override bool IsTargetFolder()
        {
            // Only the folder's own name is tested against the pattern, not its parent path, so a
            // case folder is accepted wherever it sits.
            return Regex.IsMatch(Path.GetFileName(FolderPath), SinsuiCore.Common.Constant.KozuiCaseFormat);
        }

        /// <summary>
        /// メッシュ⇒シェープ変換クラスインスタンスを取得する。
        /// </summary>
        /// <returns>メッシュ⇒シェープ変換クラスインスタンス</returns>
        protected override Mesh2Shape GetMesh2ShapeInstance()
        {
            // The converter gets this manager's CancelSource, so a cancel requested on the manager
            // also reaches the conversion started in ConvertToShape.
            return new Mesh2ShapeKozui(CancelSource);
        }

        /// <summary>
        /// デファイルファイル名を取得する。
        /// </summary>
        /// <returns></returns>
        protected override string GetDefFileName()
        {
            // ValidateFolderStructure and CheckFormat join this name with FolderPath. The
            // definition file must therefore sit directly in the case folder, not in its CSV
            // subfolder.
            return "BREAK_POINT.CSV";
        }

        /// <summary>
        /// フォルダ情報説明ファイルのインスタンスを生成する。
        /// </summary>
        /// <returns>フォルダ情報説明ファイルのインスタンス</returns>
        public override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            // ConvertToShape uses this type to look up this folder's description row.
            return new CsvMetadataKozuiFile(filePath);
        }

        /// <summary>
        /// 時刻メッシュ定義ファイルのインスタンスを生成する。
        /// </summary>
        /// <returns>時刻メッシュ定義ファイルのインスタンス</returns>
        public override CsvCaseDefineFile CreateCsvCaseDefineFileInstance(string filePath)
        {
            // The parser returned here is the one that lists the per-time CSV files that
            // validation and format checking walk through.
            return new CsvCaseDefineBreakpointFile(filePath);
        }

        /// <summary>
        /// フォルダパスから時刻メッシュ定義ファイルのインスタンスを生成する。
        /// </summary>
        /// <returns>時刻メッシュ定義ファイルのインスタンス</returns>
        public override CsvCaseDefineFile CreateCsvCaseDefineFileInstanceByFolderPath(string folderPath)
        {
            return CsvCaseDefineBreakpointFile.CreateInstanceByFolderPath(folderPath);
        }

        #endregion
    }
}
