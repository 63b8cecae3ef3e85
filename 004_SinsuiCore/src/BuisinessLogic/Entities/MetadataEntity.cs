using System.Collections.Generic;

namespace SinsuiCore.BuisinessLogic.Entities
{
    /// <summary>
    /// Metadata for the output: the file identifier, bounding longitudes and latitudes, flood
    /// folders and extra items. FolderCount is set separately from Folders.Count.
    /// </summary>
    public class MetadataEntity
    {
        #region プロパティ

        /// <summary>
        /// ファイル識別子
        /// </summary>
        public string FileIdentifier { get; set; }

        /// <summary>
        /// 西側境界線経度
        /// </summary>
        public double IdentifierInfoWest { get; set; }

        /// <summary>
        /// 東側境界線経度
        /// </summary>
        public double IdentifierInfoEast { get; set; }

        /// <summary>
        /// 南側境界線緯度
        /// </summary>
        public double IdentifierInfoSouth { get; set; }

        /// <summary>
        /// 北側境界線緯度
        /// </summary>
        public double IdentifierInfoNorth { get; set; }

        /// <summary>
        /// 洪水別レイヤ数
        /// </summary>
        public int FolderCount { get; set; }

        /// <summary>
        /// 洪水フォルダ名称一覧
        /// </summary>
        public List<FolderEntity> Folders { get; set; } = new List<FolderEntity>();

        /// <summary>
        /// 追加情報リスト
        /// </summary>
        public List<MetaInfoEntity> Infos { get; set; } = new List<MetaInfoEntity>();

        #endregion
    }
}
