namespace SinsuiCore.BuisinessLogic.Entities
{
    /// <summary>
    /// 最後に変換したファイルの情報
    /// </summary>
    public class LastConvertedFileInfoEntity
    {
        /// <summary>
        /// ファイル名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// ファイルのサイズ
        /// </summary>
        public long Length { get; set; }

        /// <summary>
        /// ファイルの最終更新時間
        /// </summary>
        public long LastWrite { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LastConvertedFileInfoEntity(string name, long length, long lastwrite)
        {
            // The values are stored as given. Unlike the checked-file entity, the name is not
            // upper-cased.
            this.Name = name;
            this.Length = length;
            this.LastWrite = lastwrite;
        }
    }
}
