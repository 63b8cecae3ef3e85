/*
 * Records an XML file's identity at check time, namely its upper-cased file name, size, last-write
 * time and the check version, plus a list of conversions made from it. One constructor reads these
 * values from a file on disk; the other takes values already stored.
 */
using System.Collections.Generic;
using System.IO;

namespace SinsuiCore.BuisinessLogic.Entities
{
    /// <summary>
    /// 最後に入力チェックしたXmlファイルの情報
    /// </summary>
    public class LastCheckedInfoEntity
    {
        /// <summary>
        /// Xmlファイル名(大文字)
        /// </summary>
        public string Name { get; set; } // 始めはパスで持っていたが、Computer名やルート構成が異なると

        // もし、ファイル存在しなかった場合の登録されているファイル情報再確認で不一致になるので、ファイル名のみで持つように修正

        /// <summary>
        /// チェックしたプログラムバージョン
        /// </summary>
        public int CheckVersion { get; set; }

        /// <summary>
        /// Xmlファイルのサイズ
        /// </summary>
        public long Length { get; set; }

        /// <summary>
        /// Xmlファイルの最終更新時間
        /// </summary>
        public long LastWrite { get; set; }

        /// <summary>
        /// 変換情報
        /// </summary>
        public List<LastConvertedInfoEntity> ConvertedInfos { get; set; } = new List<LastConvertedInfoEntity>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LastCheckedInfoEntity(string filePath, int checkVersion)
        {
            // FileInfo.Length throws FileNotFoundException if the path does not exist, so the file
            // must be present when this constructor runs.
            var file = new FileInfo(filePath);
            this.Name = file.Name.ToUpper();
            this.CheckVersion = checkVersion;
            this.Length = file.Length;
            // The local last-write DateTime is kept as the long from ToBinary, which
            // DateTime.FromBinary turns back into the same time.
            this.LastWrite = file.LastWriteTime.ToBinary();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LastCheckedInfoEntity(string name, int checkVersion, long length, long lastwrite)
        {
            // Upper-casing matches the first constructor, so names from either path compare the
            // same way; a null name throws.
            this.Name = name.ToUpper();
            this.CheckVersion = checkVersion;
            this.Length = length;
            this.LastWrite = lastwrite;
        }
    }
}
