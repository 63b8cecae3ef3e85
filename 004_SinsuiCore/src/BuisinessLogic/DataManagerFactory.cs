/*
 * Chooses the manager for a selected folder by trying the folder kinds in a fixed order and
 * returning the first manager that accepts the folder through IsTargetFolder. Each per-kind
 * factory builds its manager only in Kozui mode and returns null otherwise, so in any other mode
 * Factory finds nothing and returns null. Because the first match wins, a folder that several
 * kinds would accept goes to the kind tried earliest, from CsvKozuiFolderManager down to the case
 * manager. Managers built for kinds that do not match are simply discarded.
 */
using SinsuiCore.Config;
using System.IO;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// データ管理クラス生成コンポーネント
    /// </summary>
    class DataManagerFactory
    {
        #region 公開メソッド

        /// <summary>
        /// データ管理クラスを返します。
        /// </summary>
        /// <param name="folderPath">検索フォルダ</param>
        /// <param name="mode">河川モード</param>
        /// <returns>データ管理クラスインスタンス</returns>
        public static DataManager Factory(string folderPath, SinsuiMode mode)
        {
            // 事務所フォルダに対応するマネージャーを作成
            if (!Directory.Exists(folderPath))
            {
                // A missing directory returns null before any manager is built.
                return null;
            }

            // The order matters: a folder accepted here is never offered to the later kinds.
            var kozuiManager = DataManagerFactory.CsvKozuiFolderFactory(folderPath, mode);
            if (kozuiManager != null && kozuiManager.IsTargetFolder())
            {
                return kozuiManager;
            }
            // A folder that the CsvKozuiFolderManager did not claim becomes a
            // CsvSuikeiCodeFolderManager here if its name matches that class's six-digit pattern.
            var suikeiManager = DataManagerFactory.CsvSuikeiCodeFolderFactory(folderPath, mode);
            if (suikeiManager != null && suikeiManager.IsTargetFolder())
            {
                return suikeiManager;
            }

            // 組織コード名フォルダ
            var officeManager = DataManagerFactory.CsvOfficeCodeFolderFactory(folderPath, mode);
            // This is the same manager type that CsvSuikeiCodeFolderManager builds for its
            // subfolders, so a single office folder can also be selected directly.
            if (officeManager != null && officeManager.IsTargetFolder())
            {
                return officeManager;
            }

            var shinsuiManager = DataManagerFactory.CsvShinsuiCodeFolderFactory(folderPath, mode);
            if (shinsuiManager != null && shinsuiManager.IsTargetFolder())
            {
                return shinsuiManager;
            }
            var scaleManager = DataManagerFactory.CsvScaleCodeFolderFactory(folderPath, mode);
            if (scaleManager != null && scaleManager.IsTargetFolder())
            {
                return scaleManager;
            }
            var kasenManager = DataManagerFactory.CsvKasenCodeFolderFactory(folderPath, mode);
            if (kasenManager != null && kasenManager.IsTargetFolder())
            {
                return kasenManager;
            }
            var openManager = DataManagerFactory.CsvOfficialFolderFactory(folderPath, mode);
            if (openManager != null && openManager.IsTargetFolder())
            {
                return openManager;
            }
            var kensakuManager = DataManagerFactory.CsvKensakuFactory(folderPath, mode);
            if (kensakuManager != null && kensakuManager.IsTargetFolder())
            {
                return kensakuManager;
            }

            // 全水系フォルダ
            var allManager = DataManagerFactory.CsvMaxAllFactory(folderPath, mode);
            if (allManager != null && allManager.IsTargetFolder())
            {
                return allManager;
            }
            var caseManager = DataManagerFactory.CsvCaseFactory(folderPath, mode);
            if (caseManager != null && caseManager.IsTargetFolder())
            {
                return caseManager;
            }

            // Null when no kind accepts the folder, which includes every mode other than Kozui.
            return null;
        }

        /// <summary>
        /// 洪水フォルダのマネージャを返します
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        /// <param name="mode">河川モード</param>
        /// <returns>洪水フォルダのマネージャ</returns>
        public static CsvKozuiFolderManager CsvKozuiFolderFactory(string folderPath, SinsuiMode mode)
        {
            // Only Kozui mode creates a manager, and every other mode gives null, which Factory
            // skips.
            switch (mode)
            {
                case SinsuiMode.Kozui:
                    return new CsvKozuiFolderManager(folderPath);
            }

            return null;
        }

        /// <summary>
        /// 水系コードフォルダのマネージャを返します
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        /// <param name="mode">河川モード</param>
        /// <returns>水系コードフォルダのマネージャ</returns>
        public static CsvSuikeiCodeFolderManager CsvSuikeiCodeFolderFactory(string folderPath, SinsuiMode mode)
        {
            switch (mode)
            {
                case SinsuiMode.Kozui:
                    // Same single-case switch as the flood folder factory; the manager is only
                    // constructed here, and whether it fits the folder is decided later by
                    // IsTargetFolder.
                    return new CsvSuikeiCodeFolderManager(folderPath);
            }

            return null;
        }

        /// <summary>
        /// 事務所コードフォルダのマネージャを返します
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        /// <param name="mode">河川モード</param>
        /// <returns>事務所コードフォルダのマネージャ</returns>
        public static CsvOfficeCodeFolderManager CsvOfficeCodeFolderFactory(string folderPath, SinsuiMode mode)
        {
            switch (mode)
            {
                case SinsuiMode.Kozui:
                    // CsvSuikeiCodeFolderManager.CreateSubManagers also calls this for each of its
                    // subfolders, passing the mode from the configuration options.
                    return new CsvOfficeCodeFolderManager(folderPath);
            }

            return null;
        }

        /// <summary>
        /// 深浅コードフォルダのマネージャを返します
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        /// <param name="mode">河川モード</param>
        /// <returns>深浅コードフォルダのマネージャ</returns>
        public static CsvShinsuiCodeFolderManager CsvShinsuiCodeFolderFactory(string folderPath, SinsuiMode mode)
        {
            switch (mode)
            {
                case SinsuiMode.Kozui:
                    // Construction alone never checks the folder; Factory still calls
                    // IsTargetFolder on the result.
                    return new CsvShinsuiCodeFolderManager(folderPath);
            }

            return null;
        }

        /// <summary>
        /// スケールコードフォルダのマネージャを返します
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        /// <param name="mode">河川モード</param>
        /// <returns>スケールコードフォルダのマネージャ</returns>
        public static CsvScaleCodeFolderManager CsvScaleCodeFolderFactory(string folderPath, SinsuiMode mode)
        {
            switch (mode)
            {
                case SinsuiMode.Kozui:
                    return new CsvScaleCodeFolderManager(folderPath);
            }

            return null;
        }

        /// <summary>
        /// 測線コードフォルダのマネージャを返します
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        /// <param name="mode">河川モード</param>
        /// <returns>測線コードフォルダのマネージャ</returns>
        public static CsvKasenCodeFolderManager CsvKasenCodeFolderFactory(string folderPath, SinsuiMode mode)
        {
            switch (mode)
            {
                case SinsuiMode.Kozui:
                    // Returns the Kozui-specific CsvKasenCodeFolderKozuiManager under the more
                    // general declared return type.
                    return new CsvKasenCodeFolderKozuiManager(folderPath);
            }

            return null;
        }

        /// <summary>
        /// オフィシャルフォルダのマネージャを返します
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        /// <param name="mode">河川モード</param>
        /// <returns>オフィシャルフォルダのマネージャ</returns>
        public static CsvOfficialFolderManager CsvOfficialFolderFactory(string folderPath, SinsuiMode mode)
        {
            switch (mode)
            {
                case SinsuiMode.Kozui:
                    return new CsvOfficialFolderManager(folderPath);
            }
            return null;
        }

        /// <summary>
        /// PDFフォルダのマネージャを返します
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        /// <param name="mode">河川モード</param>
        /// <returns>PDFフォルダのマネージャ</returns>
        public static CsvPdfFolderManager CsvPdfFactory(string folderPath, SinsuiMode mode)
        {
            switch (mode)
            {
                case SinsuiMode.Kozui:
                    return new CsvPdfFolderManager(folderPath);
            }
            return null;
        }

        /// <summary>
        /// 検索フォルダのマネージャを返します
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        /// <param name="mode">河川モード</param>
        /// <returns>検索フォルダのマネージャ</returns>
        public static CsvKensakuManager CsvKensakuFactory(string folderPath, SinsuiMode mode)
        {
            switch (mode)
            {
                case SinsuiMode.Kozui:
                    // Returns the Kozui-specific CsvKensakuKozuiManager under the
                    // CsvKensakuManager return type.
                    return new CsvKensakuKozuiManager(folderPath);
            }

            return null;
        }

        /// <summary>
        /// 全水系測量フォルダのマネージャを返します
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        /// <param name="mode">河川モード</param>
        /// <returns>全水系測量フォルダのマネージャ</returns>
        public static CsvMaxAllManager CsvMaxAllFactory(string folderPath, SinsuiMode mode)
        {
            switch (mode)
            {
                case SinsuiMode.Kozui:
                    // Returns CsvMaxAllKozuiManager; Factory tries this kind only after the search
                    // folder kind.
                    return new CsvMaxAllKozuiManager(folderPath);
            }

            return null;
        }

        /// <summary>
        /// ケース管理フォルダのマネージャを返します
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        /// <param name="mode">河川モード</param>
        /// <returns>ケース管理フォルダのマネージャ</returns>
        public static CsvCaseManager CsvCaseFactory(string folderPath, SinsuiMode mode)
        {
            switch (mode)
            {
                case SinsuiMode.Kozui:
                    // Case folders are served by CsvCaseBreakPointManager, and this is the last
                    // kind Factory tries.
                    return new CsvCaseBreakPointManager(folderPath);
            }

            return null;
        }

        #endregion
    }
}
