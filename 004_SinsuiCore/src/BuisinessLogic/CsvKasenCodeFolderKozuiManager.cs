/*
 * Flood variant of the river-code folder manager. It decides which sub-managers handle the
 * folder's subfolders and reads metadata with the flood metadata file type. The sub-managers are
 * created through DataManagerFactory and share this manager's CancelSource, so a cancel on this
 * manager reaches all of them.
 */
namespace SinsuiCore.BuisinessLogic
{
    #region using

    using Common;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using System.Data;
    using Conf = System.Configuration;
    using Config;
    using Converter;
    using Files;
    using Result;
    #endregion

    /// <summary>
    /// 氾濫シミュレーションフォルダ管理クラス<br/>
    /// 【公表】【リアルタイム破堤点】【時刻メッシュフォルダ】【検索機能用】
    /// </summary>
    class CsvKasenCodeFolderKozuiManager : CsvKasenCodeFolderManager
    {
        #region constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public CsvKasenCodeFolderKozuiManager(string folderPath)
            : base(folderPath)
        {
        }

        #endregion

        #region protected methods

        /// <summary>
        /// サブマネージャを生成する。
        /// </summary>
        /// <param name="folderPath">氾濫シミュレーションフォルダ</param>
        /// <param name="cases">破堤点開閉フォルダの一覧</param>
        /// <param name="mode">動作モード</param>
        /// <param name="merge">メッシュの出力時、連結かどうか（true:マージ対象、false: マージ対象外）</param>
        /// <returns>サブマネージャ</returns>
        /// <remaks>サブクラスでのオーバーライドを想定。
        /// 公表、リアルタイム研究会用は、MAXALL、OFFICIAL
        /// 検索機能用は、KENSAKU</remaks>
        protected override List<CsvDataManager> CreateSubManagers(string folderPath, List<string> cases, SinsuiMode mode, bool merge)
        {
            var managers = new List<CsvDataManager>();

            // OFFICIAL is always added first, whatever the merge flag is.
            managers.Add((CsvDataManager)DataManagerFactory.CsvOfficialFolderFactory(Path.Combine(folderPath, "OFFICIAL"), mode));
            if (!merge)
            {
                // When merge is true, the list holds only OFFICIAL. Example: cases BR1 and BR2
                // with merge false give OFFICIAL, MAXALL, BR1, BR2, KENSAKU in that order.
                managers.Add((CsvDataManager)DataManagerFactory.CsvMaxAllFactory(Path.Combine(folderPath, "MAXALL"), mode));
            }
            if (!merge && cases != null && cases.Count > 0)
            {
                // Case folders are added in list order. A null or empty list adds none.
                managers.AddRange(cases.Select((bp) => DataManagerFactory.CsvCaseFactory(Path.Combine(folderPath, bp), mode)));
            }
            if( !merge )
            {
                managers.Add((CsvDataManager)DataManagerFactory.CsvKensakuFactory(Path.Combine(folderPath, "KENSAKU"), mode));
            }

            // The cancel source is set after all managers are created, so every manager added
            // above gets it.
            managers.ForEach(m => m.CancelSource = this.CancelSource);

            return managers;
        }
        #endregion

        #region public methods

        /// <summary>
        /// フォルダ情報説明ファイルのインスタンスを生成する。
        /// </summary>
        /// <returns>フォルダ情報説明ファイルのインスタンス</returns>
        public override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            // This is the same flood metadata type that CsvCaseBreakPointManager uses, so both
            // read metadata the same way.
            return new CsvMetadataKozuiFile(filePath);
        }


        #endregion


    }
}
