/*
 * Keeps a record of which input files have already passed a check and which converted outputs were
 * made from them. The record is stored as a gzip-compressed binary file named check_ok under the
 * root folder. The constructor loads that file into CheckedInfos. Lookups compare the stored size,
 * last-write value and logic versions with the current ones, and remove any stale record they
 * meet. The Add methods append or replace records in memory, and only Write puts the whole list
 * back on disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Compression;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.Config;
using System.Text.RegularExpressions;
using SinsuiCore.Utility;

namespace SinsuiCore.BuisinessLogic.Files
{
    /// <summary>
    /// チェック済みファイルの情報を保持する
    /// </summary>
    public class BinLastCheckedInfoFile
    {
        // ファイル名
        private const string FileName = "check_ok";
        // ファイル名領域サイズ
        private const int NameSize = 64;

        // 文字コード
        private static readonly Encoding Enc = Encoding.GetEncoding(932);

        // ルートフォルダ
        private string RootFolder {
            // RootFolder is set once by the constructor. It is the base for the check_ok path and
            // for turning converted-file paths into the relative sub-folder and file names that
            // are stored.
            get;
            set;
        }

        // バイナリバージョン
        public int BinVersion { get; } = 2;

        // チェック済み情報
        public List<LastCheckedInfoEntity> CheckedInfos { get; set; }  = new List<LastCheckedInfoEntity>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="rootFolder">ルートフォルダ</param>
        public BinLastCheckedInfoFile(string rootFolder)
        {
            // The root folder must be set before Read, because Read builds the file path from it.
            // Since loading happens here, a new instance already holds whatever the file
            // contained.
            RootFolder = rootFolder;
            Read();
        }

        /// <summary>
        /// ファイルを読み込む
        /// </summary>
        private void Read()
        {
            string chkInfoPath = Path.Combine(RootFolder, FileName);
            // A missing file is not an error: CheckedInfos simply stays empty. This is also the
            // state Write leaves behind when it deletes the file for an empty list.
            if (!File.Exists(chkInfoPath))
            {
                return;
            }
            {
                // Layout, with integers in BitConverter's machine byte order: int version, int
                // record count, then for each record a 64-byte name, int check version, long
                // length, long last-write and int conversion count. Each conversion holds an int
                // type, int version and int legend count, that many (64-byte name, long, long)
                // legend entries, a 64-byte sub-folder, an int file count and that many (64-byte
                // name, long, long) file entries. This must stay in step with Write, field for
                // field.
                try
                {
                    // The three buffers are reused for every field, so each value is converted
                    // right after ReadFully fills its buffer.
                    byte[] bytesInt = new byte[4];
                    byte[] bytesLong = new byte[8];
                    byte[] bytesName = new byte[NameSize];
                    using (FileStream fs = new FileStream(chkInfoPath, FileMode.Open, FileAccess.Read))
                    {
                        using (GZipStream gzs = new GZipStream(fs, CompressionMode.Decompress))
                        {
                            // バージョン
                            ReadFully(gzs, bytesInt);
                            // A file with any other format version is ignored. The early return
                            // leaves CheckedInfos empty because nothing has been added yet, and
                            // the next Write replaces the file in the current layout.
                            if (BitConverter.ToInt32(bytesInt, 0) != BinVersion)
                            {
                                return;
                            }

                            // 数
                            ReadFully(gzs, bytesInt);
                            int checkedInfoCount = BitConverter.ToInt32(bytesInt, 0);

                            // Counts come straight from the file and are not range-checked. A zero
                            // count yields no records and a negative one skips the loop.
                            for (int checkedInfoLoop = 0; checkedInfoLoop < checkedInfoCount; checkedInfoLoop++)
                            {
                                // パス
                                ReadFully(gzs, bytesName);
                                // Names are stored zero-padded to NameSize bytes, so trailing NUL
                                // characters are trimmed after decoding with code page 932. A name
                                // that filled all 64 bytes has no padding and decodes unchanged.
                                string checkedInfoName = Enc.GetString(bytesName).TrimEnd(new char[] { '\0' });

                                // チェックバージョン
                                ReadFully(gzs, bytesInt);
                                int checkVersion = BitConverter.ToInt32(bytesInt, 0);

                                // チェックファイルサイズ
                                ReadFully(gzs, bytesLong);
                                long checkLength = BitConverter.ToInt64(bytesLong, 0);

                                // チェックファイルラストライト
                                ReadFully(gzs, bytesLong);
                                // Length and last-write are kept as raw longs. The last-write is
                                // the DateTime.ToBinary value the Add methods store, and lookups
                                // compare it for exact equality.
                                long checkLastWrite = BitConverter.ToInt64(bytesLong, 0);

                                // チェック情報
                                LastCheckedInfoEntity checkedInfo = new LastCheckedInfoEntity(checkedInfoName, checkVersion, checkLength, checkLastWrite);

                                // 変換数
                                ReadFully(gzs, bytesInt);
                                int convertedInfoCount = BitConverter.ToInt32(bytesInt, 0);

                                // 変換情報
                                for (int convertedInfoLoop = 0; convertedInfoLoop < convertedInfoCount; convertedInfoLoop++)
                                {
                                    // 変換タイプ
                                    ReadFully(gzs, bytesInt);
                                    // Enum.ToObject accepts any integer, so an unknown type number
                                    // becomes an undefined LastConvertedType value instead of
                                    // failing.
                                    LastConvertedType convertedType = (LastConvertedType)Enum.ToObject(typeof(LastConvertedType), BitConverter.ToInt32(bytesInt, 0));

                                    // 変換バージョン
                                    ReadFully(gzs, bytesInt);
                                    int convertedVersion = BitConverter.ToInt32(bytesInt, 0);

                                    // 凡例ファイル数
                                    ReadFully(gzs, bytesInt);
                                    int legendCount = BitConverter.ToInt32(bytesInt, 0);

                                    // 変換凡例ファイル情報
                                    List<LastConvertedFileInfoEntity> legendFiles = new List<LastConvertedFileInfoEntity>();
                                    for (int legendLoop = 0; legendLoop < legendCount; legendLoop++)
                                    {
                                        // 変換凡例ファイル名
                                        ReadFully(gzs, bytesName);
                                        string convertedLegendName = Enc.GetString(bytesName).TrimEnd(new char[] { '\0' });

                                        // 変換凡例ファイルサイズ
                                        ReadFully(gzs, bytesLong);
                                        long convertedLegendLength = BitConverter.ToInt64(bytesLong, 0);

                                        // 変換凡例ファイルラストライト
                                        ReadFully(gzs, bytesLong);
                                        long convertedLegendLastWrite = BitConverter.ToInt64(bytesLong, 0);

                                        // Legend entries with an empty name are dropped here,
                                        // while the converted-file entries below are kept whatever
                                        // their name.
                                        if (!string.IsNullOrEmpty(convertedLegendName))
                                        {
                                            // 変換対応凡例情報
                                            legendFiles.Add(new LastConvertedFileInfoEntity(convertedLegendName, convertedLegendLength, convertedLegendLastWrite));
                                        }
                                    }

                                    // 変換サブフォルダ
                                    ReadFully(gzs, bytesName);
                                    // The sub-folder is read only after all legend entries,
                                    // matching the order in which Write emits them.
                                    string convertedSubFolder = Enc.GetString(bytesName).TrimEnd(new char[] { '\0' });

                                    // 変換情報
                                    LastConvertedInfoEntity converted = new LastConvertedInfoEntity(convertedType, convertedVersion, convertedSubFolder, legendFiles);

                                    // ファイル情報
                                    ReadFully(gzs, bytesInt);
                                    int convertedFileCount = BitConverter.ToInt32(bytesInt, 0);
                                    for (int convertedFileLoop = 0; convertedFileLoop < convertedFileCount; convertedFileLoop++)
                                    {
                                        // 変換ファイル名
                                        ReadFully(gzs, bytesName);
                                        string convertedFileName = Enc.GetString(bytesName).TrimEnd(new char[] { '\0' });

                                        // 変換ファイルサイズ
                                        ReadFully(gzs, bytesLong);
                                        long convertedFileLength = BitConverter.ToInt64(bytesLong, 0);

                                        // 変換ファイルラストライト
                                        ReadFully(gzs, bytesLong);
                                        long convertedFileLastWrite = BitConverter.ToInt64(bytesLong, 0);

                                        // 変換対応ファイル情報
                                        converted.ConvertedFiles.Add(new LastConvertedFileInfoEntity(convertedFileName, convertedFileLength, convertedFileLastWrite));
                                    }

                                    // 変換情報
                                    checkedInfo.ConvertedInfos.Add(converted);
                                }

                                // A record is added only after all its conversions have been read,
                                // so a failure partway through never leaves a half-built record in
                                // the list.
                                CheckedInfos.Add(checkedInfo);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure empties the list, including records already read completely.
                    // Examples are a truncated stream raising EndOfStreamException from ReadFully
                    // or an invalid gzip header. A damaged file therefore behaves like an absent
                    // one.
                    CheckedInfos.Clear();
                }
            }
        }

        /// <summary>
        /// Fills the whole buffer, looping because Stream.Read, and GZipStream in particular, may
        /// return fewer bytes than asked for. For an 8-byte buffer, a read of 3 followed by a read
        /// of 5 completes it.
        /// </summary>
        private static void ReadFully(Stream stream, byte[] buffer)
        {
            int offset = 0;
            while (offset < buffer.Length)
            {
                int read = stream.Read(buffer, offset, buffer.Length - offset);
                // A read of zero means the stream ended before the field was complete. The
                // exception is caught in Read, which then empties the list.
                if (read <= 0)
                {
                    throw new EndOfStreamException();
                }
                offset += read;
            }
        }

        /// <summary>
        /// ファイルに書き込む
        /// </summary>
        public void Write()
        {
            // Read rejects any file whose version field differs from BinVersion, so that value is
            // written first.
            string chkInfoPath = Path.Combine(RootFolder, FileName);

            // An empty list deletes the file instead of writing a header with a zero count, so the
            // next Read also finds nothing.
            if (CheckedInfos.Count == 0)
            {
                if (File.Exists(chkInfoPath))
                {
                    File.Delete(chkInfoPath);
                }
                return;
            }
            {
                // FileMode.Create truncates an existing file, so the whole list is rewritten on
                // every call.
                using (FileStream fs = new FileStream(chkInfoPath, FileMode.Create))
                {
                    // Disposing the gzip stream at the end of the using block flushes its last
                    // block before the file stream closes. The file is not complete on disk until
                    // then.
                    using (GZipStream gzs = new GZipStream(fs, CompressionLevel.Fastest))
                    {
                        // バージョン
                        gzs.Write(BitConverter.GetBytes(BinVersion), 0, 4);

                        // 数
                        gzs.Write(BitConverter.GetBytes(CheckedInfos.Count), 0, 4);

                        // チェック済み情報
                        foreach (LastCheckedInfoEntity checkedInfo in CheckedInfos)
                        {
                            // パス
                            byte[] namesChecked = Enc.GetBytes(checkedInfo.Name);
                            byte[] namesCheckedFile = new byte[NameSize];
                            // Copying into a fresh NameSize array zero-pads the name. The name
                            // must encode to at most 64 bytes in code page 932, since Array.Copy
                            // throws when the source is longer than the destination.
                            Array.Copy(namesChecked, namesCheckedFile, namesChecked.Length);
                            gzs.Write(namesCheckedFile, 0, namesCheckedFile.Length);

                            // チェックバージョン
                            gzs.Write(BitConverter.GetBytes(checkedInfo.CheckVersion), 0, 4);

                            // チェックファイルサイズ
                            gzs.Write(BitConverter.GetBytes(checkedInfo.Length), 0, 8);

                            // チェックファイルラストライト
                            gzs.Write(BitConverter.GetBytes(checkedInfo.LastWrite), 0, 8);

                            // 変換数
                            gzs.Write(BitConverter.GetBytes(checkedInfo.ConvertedInfos.Count), 0, 4);

                            // 変換情報
                            foreach (LastConvertedInfoEntity convertedInfo in checkedInfo.ConvertedInfos)
                            {
                                // 変換タイプ
                                gzs.Write(BitConverter.GetBytes((int)convertedInfo.ConvertedType), 0, 4);

                                // 変換バージョン
                                gzs.Write(BitConverter.GetBytes(convertedInfo.Version), 0, 4);

                                // 凡例ファイル数
                                gzs.Write(BitConverter.GetBytes(convertedInfo.LegendFiles.Count), 0, 4);

                                // 変換凡例ファイル情報
                                foreach (LastConvertedFileInfoEntity convertedFile in convertedInfo.LegendFiles)
                                {
                                    //  変換凡例ファイル名
                                    byte[] namesConvertedLegend = Enc.GetBytes(convertedFile.Name);
                                    byte[] namesConvertedLegendFile = new byte[NameSize];
                                    // Legend names use the same fixed 64-byte, zero-padded field
                                    // as the record name.
                                    Array.Copy(namesConvertedLegend, namesConvertedLegendFile, namesConvertedLegend.Length);
                                    gzs.Write(namesConvertedLegendFile, 0, namesConvertedLegendFile.Length);

                                    // 変換凡例ファイルサイズ
                                    gzs.Write(BitConverter.GetBytes(convertedFile.Length), 0, 8);

                                    // 変換凡例ファイルラストライト
                                    gzs.Write(BitConverter.GetBytes(convertedFile.LastWrite), 0, 8);
                                }

                                // 変換サブフォルダ
                                byte[] namesConvertedSubFolder = Enc.GetBytes(convertedInfo.SubFolder);
                                // The sub-folder goes after the legend list and before the file
                                // count, which is the order Read expects.
                                byte[] namesConvertedSubFolderFile = new byte[NameSize];
                                Array.Copy(namesConvertedSubFolder, namesConvertedSubFolderFile, namesConvertedSubFolder.Length);
                                gzs.Write(namesConvertedSubFolderFile, 0, namesConvertedSubFolderFile.Length);

                                // 変換後ファイル数
                                gzs.Write(BitConverter.GetBytes(convertedInfo.ConvertedFiles.Count), 0, 4);

                                // 変換ファイル情報
                                foreach (LastConvertedFileInfoEntity convertedFile in convertedInfo.ConvertedFiles)
                                {
                                    //  変換ファイル名
                                    byte[] namesConverted = Enc.GetBytes(convertedFile.Name);
                                    byte[] namesConvertedFile = new byte[NameSize];
                                    // Converted-file names are padded the same way; their Name
                                    // holds a path relative to the stored sub-folder.
                                    Array.Copy(namesConverted, namesConvertedFile, namesConverted.Length);
                                    gzs.Write(namesConvertedFile, 0, namesConvertedFile.Length);

                                    // 変換ファイルサイズ
                                    gzs.Write(BitConverter.GetBytes(convertedFile.Length), 0, 8);

                                    // 変換ファイルラストライト
                                    gzs.Write(BitConverter.GetBytes(convertedFile.LastWrite), 0, 8);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// チェック済みチェック
        /// </summary>
        /// <param name="filePath">検査予定ファイルパス</param>
        /// <param name="checkVersion">検査ロジックバージョン</param>
        /// <returns>チェック済みOK時は検査済み情報 /indexナシは null</returns>
        private LastCheckedInfoEntity FindLastCheckedOK(string filePath, int checkVersion)
        {
            // チェック済み情報無し時はNULL
            if (CheckedInfos.Count == 0)
            {
                // With nothing stored there is nothing to compare, so the target entity is not
                // built.
                return null;
            }

            // 検査予定ファイル
            LastCheckedInfoEntity checkedInfoTarget = new LastCheckedInfoEntity(filePath, checkVersion);

            // 検査済みファイルから検査予定と一致を検索
            for (int index = 0; index < CheckedInfos.Count; index++)
            {
                // 検査済み情報
                LastCheckedInfoEntity checkedInfo = CheckedInfos[index];

                // 検査済みと検査予定のファイル名同一時
                if (checkedInfo.Name.Equals(checkedInfoTarget.Name))
                {
                    // 検査済みと検査予定のファイル内容同一で無ければ検査済み情報を削除しNULLを返却
                    if (checkedInfo.CheckVersion != checkedInfoTarget.CheckVersion ||
                        checkedInfo.Length != checkedInfoTarget.Length ||
                        checkedInfo.LastWrite != checkedInfoTarget.LastWrite)
                    {
                        // Only the first record with the same name is examined. If its check
                        // version, length or last-write differ from the entity built from filePath
                        // and checkVersion, it is removed, so this lookup changes CheckedInfos and
                        // a later Write drops the record. Removing at index is harmless because
                        // the method returns right away.
                        CheckedInfos.RemoveAt(index);
                        return null;
                    }
                    // A full match returns the stored record itself, so callers that add
                    // conversions to it change the list in place.
                    return checkedInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// チェック済みチェック
        /// </summary>
        /// <param name="filePath">検査予定ファイルパス</param>
        /// <param name="checkVersion">検査ロジックバージョン</param>
        /// <returns>TRUE:チェック済み OK / FALSE:未検査または NG</returns>
        public bool IsLastCheckedOK(string filePath, int checkVersion)
        {
            // This shares FindLastCheckedOK's side effect: asking about a changed file removes its
            // old record, together with all its conversions.
            if (FindLastCheckedOK(filePath, checkVersion) == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// チェック済みチェック
        /// </summary>
        /// <param name="checkVersion">検査ロジックバージョン</param>
        public void AddCheckedOK(string filePath, int checkVersion)
        {
            // The record is appended without looking for an existing one with the same name.
            // Because lookups stop at the first name match, a second record for the same path is
            // reached only after the first has been removed.
            CheckedInfos.Add(new LastCheckedInfoEntity(filePath, checkVersion));
        }

        /// <summary>
        /// 変換済みチェック
        /// </summary>
        /// <param name="filePath">検査対象ファイルパス</param>
        /// <param name="checkVersion">検査ロジックバージョン</param>
        /// <param name="convertType">変換種別</param>
        /// <param name="convertVersion">変換ロジックバージョン</param>
        /// <returns>変換済みOK時は変換済みファイル /indexナシは NULL</returns>
        public List<string> GetLastConvertedOK(string filePath, int checkVersion, LastConvertedType convertType, int convertVersion)
        {
            // Every failure path returns a new empty list rather than null; IsLastConvertedOK
            // treats an empty list as not converted.
            List<string> result = new List<string>();

            // The check record must still be valid first. A changed input file removes its record,
            // and all its conversions go with it.
            LastCheckedInfoEntity checkedInfo = FindLastCheckedOK(filePath, checkVersion);

            // チェック済み情報無し時はNULL
            if (checkedInfo == null || checkedInfo.ConvertedInfos.Count == 0)
            {
                return new List<string>();
            }

            // 変換済みファイルから変換有無を検索
            for (int index = 0; index < checkedInfo.ConvertedInfos.Count; index++)
            {
                // 変換済み情報
                LastConvertedInfoEntity converted = checkedInfo.ConvertedInfos[index];

                // 変換済みと変換予定の変換種別同一時
                if (converted.ConvertedType == convertType)
                {
                    // 変換済みと変換予定の変換ロジックバージョン差異時は変換済み情報を削除しNULLを返却
                    if (converted.Version != convertVersion)
                    {
                        // Only the first conversion of the requested type is examined. A different
                        // conversion logic version discards that conversion and reports not
                        // converted.
                        checkedInfo.ConvertedInfos.RemoveAt(index);
                        return new List<string>();
                    }

                    // 変換済みと変換予定の変換凡例比較
                    bool legendIdentical = false;
                    // Each stored legend must match a configured legend CSV path by file name, and
                    // that file must still exist with the same length and last-write value. A
                    // stored legend whose name matches no configured path leaves legendIdentical
                    // false and also fails.
                    foreach (LastConvertedFileInfoEntity legendFile in converted.LegendFiles)
                    {
                        legendIdentical = false;
                        foreach (KeyValuePair<LegendLib.LegendType, string> defaultPath in SinsuiConfig.Instance.LegendCsvPaths)
                        {
                            // 変換済み凡例が既定のパスに存在している
                            if (Path.GetFileName(defaultPath.Value).Equals(legendFile.Name))
                            {
                                // 凡例ファイルが存在しない
                                if (!File.Exists(defaultPath.Value))
                                {
                                    // Each break in this block leaves legendIdentical false, which
                                    // fails the whole conversion below.
                                    break;
                                }

                                // 凡例ファイル情報取得
                                FileInfo legendFileInfo = new FileInfo(defaultPath.Value);

                                // ファイルサイズが変換済みと不一致
                                if (legendFileInfo.Length != legendFile.Length)
                                {
                                    break;
                                }

                                // ラストライト変換済みと不一致
                                if (legendFileInfo.LastWriteTime.ToBinary() != legendFile.LastWrite)
                                {
                                    break;
                                }

                                legendIdentical = true;
                                break;
                            }
                        }
                        // The && pairs bind before ||, so this reads as (FloodDepth1 legend and
                        // FloodDepth2 configured) or (FloodDepth2 legend and FloodDepth1
                        // configured). Output made with the other flood-depth legend counts as
                        // outdated even when its legend file is unchanged.
                        if (legendIdentical)
                        {
                            // 変換済み凡例が水深で変換設定の凡例と不一致場合チェックNG
                            if (legendFile.Name.Equals(Path.GetFileName(SinsuiConfig.Instance.LegendCsvPaths[LegendLib.LegendType.FloodDepth1])) &&
                                SinsuiConfig.Instance.FloodDepthLegendType == LegendLib.LegendType.FloodDepth2 ||
                                legendFile.Name.Equals(Path.GetFileName(SinsuiConfig.Instance.LegendCsvPaths[LegendLib.LegendType.FloodDepth2])) &&
                                SinsuiConfig.Instance.FloodDepthLegendType == LegendLib.LegendType.FloodDepth1)
                            {
                                legendIdentical = false;
                            }
                        }
                        if (!legendIdentical)
                        {
                            // One mismatched legend removes the conversion record and ends the
                            // lookup.
                            checkedInfo.ConvertedInfos.RemoveAt(index);
                            return new List<string>();
                        }
                    }

                    // 変換済みと変換予定の凡例同一となっているため変換済みと変換予定のファイル内容比較
                    legendIdentical = true;
                    // legendIdentical is reused here to mean every converted file is unchanged. It
                    // starts true, so an empty ConvertedFiles list passes, but result then stays
                    // empty and the caller still sees not converted.
                    foreach (LastConvertedFileInfoEntity convertedFile in converted.ConvertedFiles)
                    {
                        // ファイルパス
                        string subPath = Path.Combine(RootFolder, converted.SubFolder, convertedFile.Name);

                        // ファイルが存在しない
                        if (!File.Exists(subPath))
                        {
                            // A missing, resized or rewritten output file fails the conversion,
                            // and paths already collected in result are discarded with it.
                            legendIdentical = false;
                            break;
                        }

                        // ファイル情報取得
                        FileInfo subFileInfo = new FileInfo(subPath);

                        // ファイルサイズが変換済みと不一致
                        if (subFileInfo.Length != convertedFile.Length)
                        {
                            legendIdentical = false;
                            break;
                        }

                        // ラストライト変換済みと不一致
                        if (subFileInfo.LastWriteTime.ToBinary() != convertedFile.LastWrite)
                        {
                            legendIdentical = false;
                            break;
                        }

                        // Returned paths are rebuilt from RootFolder, the stored sub-folder and
                        // the stored name. For example, C:\work, out and a.tif give
                        // C:\work\out\a.tif.
                        result.Add(subPath);
                    }

                    // 変換済みと変換予定が不一致のとき変換済み情報を削除しNULLを返却
                    if (!legendIdentical)
                    {
                        // A failed file check removes the conversion record, so later lookups for
                        // this type find nothing until it is added again.
                        checkedInfo.ConvertedInfos.RemoveAt(index);
                    }

                    if (legendIdentical)
                    {
                        return result;
                    }
                    return new List<string>();
                }
            }

            // 変換情報無し
            return new List<string>();
        }
        /// <summary>
        /// 変換済みチェック
        /// </summary>
        /// <param name="filePath">検査対象ファイルパス</param>
        /// <param name="checkVersion">検査ロジックバージョン</param>
        /// <param name="convertType">変換種別</param>
        /// <param name="convertSplitType">変換種別(分割)</param>
        /// <param name="convertVersion">変換ロジックバージョン</param>
        /// <param name="outputMode">出力モード</param>
        /// <param name="representMeshcode">代表メッシュコード</param>
        /// <returns>変換済みOK時は変換済みファイル /indexナシは NULL</returns>
        public List<string> GetLastConvertedOK(string filePath, int checkVersion, LastConvertedType convertType, LastConvertedType convertSplitType, int convertVersion, FileSplitInfo.FileSplit outputMode, string representMeshcode)
        {
            List<string> result = new List<string>();

            // 狭隘メッシュ判定
            if (outputMode == FileSplitInfo.FileSplit.Both || outputMode == FileSplitInfo.FileSplit.Whole || outputMode == FileSplitInfo.FileSplit.Mesh2)
            {
                // A narrow mesh, as judged by FileSplitInfo.IsNarrowMesh on the representative
                // mesh code, turns Both, Whole and Mesh2 into Mesh3. Only the split conversion
                // type is then looked up; for example, Whole with a narrow mesh ends in the final
                // else branch.
                if (FileSplitInfo.IsNarrowMesh(representMeshcode))
                {
                    outputMode = FileSplitInfo.FileSplit.Mesh3;
                }
            }

            if (outputMode == FileSplitInfo.FileSplit.Both)
            {
                // Both needs the whole and the split conversions to be valid, and an empty list
                // from either gives an empty result. Both lookups always run, so each may remove
                // its own stale record.
                List<string> convertedOKList = GetLastConvertedOK(filePath, checkVersion, convertType, convertVersion);
                List<string> convertedOKSplitList = GetLastConvertedOK(filePath, checkVersion, convertSplitType, convertVersion);
                if (convertedOKList.Count > 0 && convertedOKSplitList.Count > 0)
                {
                    result.AddRange(convertedOKList);
                    result.AddRange(convertedOKSplitList);
                }
            }
            else if (outputMode == FileSplitInfo.FileSplit.Whole)
            {
                List<string> convertedOKList = GetLastConvertedOK(filePath, checkVersion, convertType, convertVersion);
                if (convertedOKList.Count > 0)
                {
                    result.AddRange(convertedOKList);
                }
            }
            else
            {
                // Mesh2, Mesh3 and any other mode look up only the split conversion type.
                List<string> convertedOKSplitList = GetLastConvertedOK(filePath, checkVersion, convertSplitType, convertVersion);
                if (convertedOKSplitList.Count > 0)
                {
                    result.AddRange(convertedOKSplitList);
                }
            }
            return result;
        }

        /// <summary>
        /// 変換済みチェック
        /// </summary>
        /// <param name="filePath">検査対象ファイルパス</param>
        /// <param name="checkVersion">検査ロジックバージョン</param>
        /// <param name="convertType">変換種別</param>
        /// <param name="convertVersion">変換ロジックバージョン</param>
        /// <returns>TRUE:変換済み OK / FALSE:未検査または変換NG</returns>
        public bool IsLastConvertedOK(string filePath, int checkVersion, LastConvertedType convertType, int convertVersion)
        {
            // True only when at least one unchanged output file was found; the lookup may remove
            // stale records as a side effect.
            List<string> convertedOKList = GetLastConvertedOK(filePath, checkVersion, convertType, convertVersion);
            if (convertedOKList == null || convertedOKList.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 変換済み検査の追加
        /// </summary>
        /// <param name="filePath">検査対象ファイルパス</param>
        /// <param name="checkVersion">検査ロジックバージョン</param>
        /// <param name="convertType">変換種別</param>
        /// <param name="convertVersion">変換ロジックバージョン</param>
        /// <param name="filePaths">変換後ファイルパス</param>
        /// <param name="legendPaths">変換後凡例パス</param>
        public void AddConvertedOK(string filePath, int checkVersion, LastConvertedType convertType, int convertVersion, List<string> filePaths, params string[] legendPaths)
        {
            // Nothing is recorded without output files, because the first path decides the stored
            // sub-folder.
            if (filePaths.Count == 0)
            {
                return;
            }

            // 検査済み情報検索
            LastCheckedInfoEntity checkedInfo = FindLastCheckedOK(filePath, checkVersion);

            // 検査済み情報無しの場合追加
            bool isAddChecked = false;
            // A missing or stale check record is replaced by a new one, since FindLastCheckedOK
            // has already removed any stale record. The new record is appended only at the end,
            // after the conversion is attached.
            if (checkedInfo == null)
            {
                checkedInfo = new LastCheckedInfoEntity(filePath, checkVersion);
                isAddChecked = true;
            }

            // ファイル格納ディレクトリ
            string subFolder = Path.GetDirectoryName(filePaths.First());

            // GetDirectoryName returns null for a root path, and in that case nothing is recorded.
            if (subFolder == null)
            {
                return;
            }

            // サブフォルダ
            string folder = string.Empty;

            // ルートフォルダの指示子判定
            if (subFolder.IndexOf(RootFolder) == 0)
            {
                // When the output directory starts with RootFolder, the root and the separator
                // after it are cut off. For example, root C:\work\case and directory
                // C:\work\case\out\tif give out\tif.
                folder = subFolder.Substring(RootFolder.Length + 1);
            }
            else
            {
                // Otherwise a relative path is built. Both paths are split at the separator and
                // the first differing position is found. One .. is added for each root part from
                // there on, followed by the remaining output parts. For example, C:\work\case and
                // C:\work\out\tif differ at index 2, giving ..\out\tif.
                string[] rootParts = RootFolder.Split(Path.DirectorySeparatorChar);
                string[] subParts = subFolder.Split(Path.DirectorySeparatorChar);

                int pos = -1;
                for (int index = 0, length = Math.Min(rootParts.Length, subParts.Length); index < length; index++)
                {
                    if (!rootParts[index].Equals(subParts[index]))
                    {
                        pos = index;
                        break;
                    }
                }

                for (int index = 0; index < rootParts.Length - pos; index++)
                {
                    folder = Path.Combine(folder, "..");
                }
                for (int index = pos; index < subParts.Length; index++)
                {
                    folder = Path.Combine(folder, subParts[index]);
                }
            }

            // 変換情報の重複を削除
            for (int index = 0; index < checkedInfo.ConvertedInfos.Count; index++)
            {
                // An earlier conversion of the same type is replaced; only the first one found is
                // removed.
                if (checkedInfo.ConvertedInfos[index].ConvertedType == convertType)
                {
                    checkedInfo.ConvertedInfos.RemoveAt(index);
                    break;
                }
            }
            // A contour conversion also clears the matching raster conversion: Contour removes
            // Raster, and ContourSplit removes RasterSplit.
            if (convertType == LastConvertedType.Contour || convertType == LastConvertedType.ContourSplit)
            {
                LastConvertedType searhType = convertType == LastConvertedType.Contour ? LastConvertedType.Raster : LastConvertedType.RasterSplit;
                for (int index = 0; index < checkedInfo.ConvertedInfos.Count; index++)
                {
                    if (checkedInfo.ConvertedInfos[index].ConvertedType == searhType)
                    {
                        checkedInfo.ConvertedInfos.RemoveAt(index);
                        break;
                    }
                }
            }

            // 変換情報
            LastConvertedInfoEntity converted = new LastConvertedInfoEntity(convertType, convertVersion, folder, legendPaths);

            // ファイル格納ディレクトリのフルパス
            string subFolderFull = Path.GetFullPath(Path.Combine(RootFolder, folder));

            // 変換後ファイル情報
            foreach (string file in filePaths)
            {
                FileInfo fileInfo = new FileInfo(file);
                // Stored names are relative to the full sub-folder path, cut by its length plus
                // one separator; for example, C:\work\case\out\tif\a.tif becomes a.tif. This
                // relies on every path in filePaths starting with that same full path, in the form
                // GetFullPath returns.
                string subFile = file.Substring(subFolderFull.Length + 1);
                // Length and the ToBinary last-write value are captured now, and
                // GetLastConvertedOK later demands exact equality with the file on disk.
                converted.ConvertedFiles.Add(new LastConvertedFileInfoEntity(subFile, fileInfo.Length, fileInfo.LastWriteTime.ToBinary()));
            }

            // 同じ変換情報追加
            checkedInfo.ConvertedInfos.Add(converted);

            // 検査済情報を新規追加の場合追加
            if (isAddChecked)
            {
                // All of these changes stay in memory until Write.
                CheckedInfos.Add(checkedInfo);
            }
        }
        /// <summary>
        /// 変換済み検査の追加(シェープファイル)
        /// </summary>
        /// <param name="filePath">検査対象ファイルパス</param>
        /// <param name="checkVersion">検査ロジックバージョン</param>
        /// <param name="shapeType">変換種別(シェープファイル)</param>
        /// <param name="shapeSplitType">変換種別(ブレークポイントシェープファイル)</param>
        /// <param name="convertVersion">変換ロジックバージョン</param>
        /// <param name="filePaths">変換後ファイルパス</param>
        /// <param name="legendPaths">変換後凡例パス</param>
        public void AddShapeConvertedOK(string filePath, int checkVersion, LastConvertedType shapeType, LastConvertedType shapeSplitType, int convertVersion, List<string> filePaths, params string[] legendPaths)
        {
            List<string> shapeFilePath = new List<string>();
            List<string> shapeBreakFilePath = new List<string>();
            // Paths are sorted by file name without extension, using case-sensitive patterns.
            // Names ending in _BREAKPOINT are left out entirely. Names ending in an underscore and
            // six to eight digits go to the split list, and all others go to the whole list. For
            // example, flood_53394512.shp goes to split, flood.dbf to whole, and
            // flood_BREAKPOINT.shp to neither.
            foreach (string path in filePaths)
            {
                // .PRJ .DBF等もありえて除き対象先頭に_BREAKPOINT/メッシュコードが無い/最終ディレクトリ名無し時は通常と判断
                if (!Regex.IsMatch(Path.GetFileNameWithoutExtension(path), @"_BREAKPOINT$"))
                {
                    if (Regex.IsMatch(Path.GetFileNameWithoutExtension(path), @"_[0-9]{6,8}$"))
                    {
                        shapeBreakFilePath.Add(path);
                    }
                    else
                    {
                        shapeFilePath.Add(path);
                    }
                }
            }
            // Each non-empty list is recorded as its own conversion type with the same legends.
            // The second call finds the check record that the first call added or reused.
            if (shapeFilePath.Count > 0)
            {
                AddConvertedOK(filePath, checkVersion, shapeType, convertVersion, shapeFilePath, legendPaths);
            }
            if (shapeBreakFilePath.Count > 0)
            {
                AddConvertedOK(filePath, checkVersion, shapeSplitType, convertVersion, shapeBreakFilePath, legendPaths);
            }
        }
        /// <summary>
        /// 変換済み検査の追加(地図タイル)
        /// </summary>
        /// <param name="filePath">検査対象ファイルパス</param>
        /// <param name="checkVersion">検査ロジックバージョン</param>
        /// <param name="convertType">変換種別</param>
        /// <param name="convertVersion">変換ロジックバージョン</param>
        /// <param name="filePaths">変換後ファイルパス</param>
        /// <param name="legendPath">変換後凡例パス</param>
        public void AddTileConvertedOK(string filePath, int checkVersion, LastConvertedType convertType, int convertVersion, List<string> filePaths, string legendPath)
        {
            // The same guard as in AddConvertedOK: without files there is no directory to record.
            if (filePaths.Count == 0)
            {
                return;
            }

            // 検査済み情報検索
            LastCheckedInfoEntity checkedInfo = FindLastCheckedOK(filePath, checkVersion);

            // 検査済み情報無しの場合追加
            bool isAddChecked = false;
            if (checkedInfo == null)
            {
                checkedInfo = new LastCheckedInfoEntity(filePath, checkVersion);
                isAddChecked = true;
            }

            // ファイル格納ルートディレクトリ
            string subFolder = Path.GetDirectoryName(filePaths.First());

            if (subFolder == null)
            {
                return;
            }

            // ファイル格納ディレクトリから二つ上のディレクトリまで戻る
            for (int index = 0; index < 2; index++)
            {
                // The directory of the first file is climbed twice, so tiles sit two levels below
                // the recorded folder. For example, C:\work\case\tile\15\29100\12900.png climbs to
                // C:\work\case\tile, stored as tile after cutting RootFolder and one separator. A
                // null on the way means the path is too shallow, and nothing is recorded.
                subFolder = Path.GetDirectoryName(subFolder);
                if (subFolder == null)
                {
                    return;
                }
            }

            // サブフォルダはルートから削除
            string folder = subFolder.Substring(RootFolder.Length + 1);

            // 変換情報
            LastConvertedInfoEntity converted = null;

            // 全変換済み
            bool isChenged = false;

            // Unlike AddConvertedOK, an existing conversion of the same type is kept and extended
            // rather than replaced. Its version, folder and legend stay as first recorded, and
            // repeated calls add files to it.
            foreach (LastConvertedInfoEntity convert in checkedInfo.ConvertedInfos)
            {
                if (convert.ConvertedType == convertType)
                {
                    converted = convert;
                    break;
                }
            }

            if (converted == null)
            {
                // Only a newly created conversion is appended below; an existing one is already in
                // the list and is changed in place.
                converted = new LastConvertedInfoEntity(convertType, convertVersion, folder, new string[] { legendPath });
                isChenged = true;
            }

            // ファイル格納ディレクトリのフルパス
            string subFolderFull = Path.GetFullPath(Path.Combine(RootFolder, folder));

            // 変換後ファイル情報
            foreach (string file in filePaths)
            {
                FileInfo fileInfo = new FileInfo(file);
                // FullName makes relative inputs absolute before the folder prefix is cut. For
                // example, with folder tile, C:\work\case\tile\15\29100\12900.png is stored as
                // 15\29100\12900.png.
                string subFile = fileInfo.FullName.Substring(subFolderFull.Length + 1);
                // There is no duplicate check, so adding the same tile twice stores it twice.
                converted.ConvertedFiles.Add(new LastConvertedFileInfoEntity(subFile, fileInfo.Length, fileInfo.LastWriteTime.ToBinary()));
            }

            // 変換変更あり
            if (isChenged)
            {
                checkedInfo.ConvertedInfos.Add(converted);
            }
        
            // 検査済情報を新規追加の場合追加
            if (isAddChecked)
            {
                // A brand-new check record joins the list only here, after its conversion is
                // attached.
                CheckedInfos.Add(checkedInfo);
            }
        }
    }
}
