/*
 * Describes one conversion run: its type, program version, case subfolder, the legend files used
 * and the files produced. The params constructor reads legend details from disk, while the list
 * constructor takes entries already recorded; neither fills ConvertedFiles, which starts empty.
 */
using System.Collections.Generic;
using System.IO;

namespace SinsuiCore.BuisinessLogic.Entities
{
    /// <summary>
    /// 最後に変換したファイルの情報
    /// </summary>
    public class LastConvertedInfoEntity
    {
        /// <summary>
        /// 変換した種類
        /// </summary>
        public LastConvertedType ConvertedType { get; set; }

        /// <summary>
        /// 変換したプログラムバージョン
        /// </summary>
        public int Version { get; set; }

        /// <summary>
        /// 変換したケースフォルダ
        /// </summary>
        public string SubFolder { get; set; }

        /// <summary>
        /// 変換時の凡例ファイル情報
        /// </summary>
        public List<LastConvertedFileInfoEntity> LegendFiles { get; set; } = new List<LastConvertedFileInfoEntity>();

        /// <summary>
        /// 変換したファイル情報
        /// </summary>
        public List<LastConvertedFileInfoEntity> ConvertedFiles { get; set; } = new List<LastConvertedFileInfoEntity>();

        /// <summary>
        /// コンストラクタ(非固定長引数)
        /// </summary>
        public LastConvertedInfoEntity(LastConvertedType convertedType, int version, string subFolder, params string[] legendPaths)
        {
            this.ConvertedType = convertedType;
            this.Version = version;
            this.SubFolder = subFolder;

            // A null array is accepted and leaves LegendFiles empty.
            if (legendPaths != null)
            {
                foreach (var legendPath in legendPaths)
                {
                    // Null or empty paths are skipped, so ("a.txt", "", null) yields one entry; a
                    // repeated path is recorded twice.
                    if (!string.IsNullOrEmpty(legendPath))
                    {
                        var fileInfo = new System.IO.FileInfo(legendPath);
                        // Only the file name is kept, with size and ToBinary last-write time; a
                        // missing file throws FileNotFoundException when Length is read.
                        this.LegendFiles.Add(new LastConvertedFileInfoEntity(fileInfo.Name, fileInfo.Length, fileInfo.LastWriteTime.ToBinary()));
                    }
                }
            }
        }

        /// <summary>
        /// コンストラクタ(リスト)
        /// </summary>
        public LastConvertedInfoEntity(LastConvertedType convertedType, int version, string subFolder, List<LastConvertedFileInfoEntity> legendFiles)
        {
            this.ConvertedType = convertedType;
            this.Version = version;
            this.SubFolder = subFolder;
            // Copying into a new List means later adds or removes on the caller's list do not
            // change this one; a null list throws ArgumentNullException.
            this.LegendFiles = new List<LastConvertedFileInfoEntity>(legendFiles);
        }
    }
}
